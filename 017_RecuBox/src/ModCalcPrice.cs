/*
 * Parses two kinds of product code strings, prices them and reports a status code.
 * CalcPrezzoPiastra splits a code into fixed fields and option groups, rebuilds the code through
 * ModSigla.TornaSiglaRecuperatore and prices it with a fresh Piastre object held in
 * ModInterfaccia.IPLTCalc; the discount helpers also write ScMo into that object before it is
 * cleared. CalcPrezzoRotativo follows the same parse, rebuild and compare pattern through
 * TornoValoriFissiRuota, the motor decoders and ModSiglaRota.TornaSiglaRota, then prices from the
 * cost returned by ModInterfaccia_Rota.GeoRotaNew. In both paths a price is computed only when the
 * rebuilt code, with its spaces removed, equals the input code ignoring case. Discount factors
 * come from the caller's d_sc array when d_sc[InfoCalc] is 9999, and from ModInterfaccia.CliePass
 * otherwise.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Caching;
using Microsoft.VisualBasic;
using PLT_CALCLib;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace RecuBox
{
    /// <summary>
    /// Apart from its constants, the class keeps no state of its own. The shared state its methods
    /// touch is ModInterfaccia.IPLTCalc, which CalcPrezzoPiastra sets and clears, and
    /// ModInterfaccia.CliePass, which the discount helpers read.
    /// </summary>
    internal static class ModCalcPrice
    {
        //'Now there are several constants that identify the different train configurations.
        public const int MOD_PLT06 = 3;
        /// <summary>
        /// The MOD_PLT values run consecutively from 3 (MOD_PLT06) to 16 (MOD_PLT36).
        /// CodModello_PLTCalcLib returns them for series F. The discount selectors compare kMod
        /// against them as plain numbers, so they also line up with the B/A/X ranks; for example,
        /// MOD_PLT10 equals 7, the B/A/X rank of model code "07".
        /// </summary>
        public const int MOD_PLT07 = 4;
        public const int MOD_PLT08 = 5;
        public const int MOD_PLT09 = 6;
        public const int MOD_PLT10 = 7;
        public const int MOD_PLT12 = 8;
        public const int MOD_PLT14 = 9;
        public const int MOD_PLT16 = 10;
        public const int MOD_PLT18 = 11;
        public const int MOD_PLT20 = 12;
        public const int MOD_PLT24 = 13;
        public const int MOD_PLT27 = 14;
        public const int MOD_PLT30 = 15;
        public const int MOD_PLT36 = 16;

        //Indici dell'array degli sconti
        public const int Cod_clie = 0;
        /// <summary>
        /// These are positions in the d_sc array, and the selectors read d_sc[Sc_...] directly.
        /// d_sc must therefore be long enough for the highest index reached, which is 25 (Sc_X_SL3)
        /// on the series 14 path of ScontoForDll_Clie. Position 0 is rounded and compared with 3519
        /// in ScontoForDll_Clie.
        /// </summary>
        public const int CodGruppo = 1;
        public const int CodValuta = 2;
        public const int Multi = 3;
        public const int Sc_F_SL1 = 4;
        public const int Sc_F_SL2 = 5;
        public const int Sc_F_SL3 = 6;
        public const int Sc_Z_SL1 = 7;
        public const int Sc_Z_SL2 = 8;
        public const int Sc_Z_SL3 = 9;
        public const int Sc_A_SL1 = 10;
        public const int Sc_B_SL1 = 11;
        public const int Sc_E_SL1 = 12;
        public const int Sc_E_SL2 = 13;
        public const int Sc_E_SL3 = 14;
        public const int Sc_WR_SL1 = 15;
        public const int Sc_WR_SL2 = 16;
        public const int Sc_WS_SL1 = 17;
        public const int Sc_WS_SL2 = 18;
        public const int Sc_WA_SL1 = 19;
        public const int Sc_WA_SL2 = 20;
        /// <summary>
        /// A d_sc[InfoCalc] value of 9999 switches both CalcPrezzoPiastra and
        /// SetValoriCommercialiNew from ModInterfaccia.CliePass to the d_sc values.
        /// CodByPass_PLTCalcLib also reuses Sc_WA_SL2, InfoCalc, Trasporto and Sc_X_SL1 to Sc_X_SL3
        /// as bypass codes 20 to 25, so renumbering these constants changes k_BpDll too.
        /// </summary>
        public const int InfoCalc = 21;
        public const int Trasporto = 22;
        /// <summary>
        /// The three Sc_X columns are read only for price series 14 (series letter X), with the
        /// column chosen by model rank.
        /// </summary>
        public const int Sc_X_SL1 = 23;
        public const int Sc_X_SL2 = 24;
        public const int Sc_X_SL3 = 25;

        /// <summary>
        /// Returns 0 on success with dPrice set. Returns 1 when the fixed fields fail to parse, 3
        /// when the leftover option text has a length other than 0, 2, 7 or 9, and 5 when the
        /// rebuilt code differs from sSigla. sOut is written only on results 0 and 5, and dPrice is
        /// left untouched on any non-zero result. NumGr, MyMolt, f_trsp and f_cambio go straight to
        /// PriceCalc.
        /// </summary>
        public static int CalcPrezzoPiastra(string sSigla, int NumGr, double MyMolt, double[] d_sc, double f_trsp, double f_cambio, 
            ref double dPrice, ref string sOut)
        {
            //Prima Pulisco l'oggetto calcolatore
            ModInterfaccia.IPLTCalc = (Piastre)(Activator.CreateInstance(typeof(Piastre)));

            int iRet;
            int kMat = 0, kMod = 0, kSerie = 0, kSerieForPrice = 0;
            double LungExt = 0;
            int kPasso = 0, kTemp = 0, nrModuli = 0;
            string sModello, sSiglaOpz;
            double TaglioAperto;
            int iArr, iOpzPremuto_0, iOpzSimm_12, iNrCl;
            int iMotCablato;
            int OpzCpt;
            int Serianda, OptAF;
            int OptZAvanzato;
            int OptCS, OptCD, OptNS, OptSC, OptCnew;
            int k_BpDll;
            double kPrezzo;
            int iInfo, iCompare, T_H2O = 0;
            string sIntermedia, sSiglaEnd;
            int SiglaLocale;
            int kDia, kSporg, k_Mat, kPosPerno, kSezPerno;
            double LungBP;
            int ModSingoloDoppio = 0;
            bool bMy;
            string StrBody;

            iArr = 0;
            iOpzPremuto_0 = 0;
            iOpzSimm_12 = 0;
            iNrCl = 0;
            iMotCablato = 0;
            Serianda = 0;
            OptAF = 0;
            OpzCpt = 0;
            OptZAvanzato = 0;
            OptCS = 0;
            OptCD = 0;
            OptNS = 0;
            OptSC = 0;

            iRet = 0;
            StrBody = "";
            sModello = "";
            sSiglaOpz = "";
            iInfo = 0;
            iCompare = 0;

            SiglaLocale = 1;
            TaglioAperto = 0;
            k_Mat = 0;
            kPosPerno = 0;
            kSezPerno = 0;
            kDia = 0;
            kSporg = 0;
            LungBP = 0;
            
            sSiglaEnd = "";
            sIntermedia = "";
            k_BpDll = 0;
            OptCnew = 0;

            // Fills kMat, kMod, kSerie, kSerieForPrice, LungExt, kPasso, kTemp, nrModuli, sModello
            // and ModSingoloDoppio, and puts everything after the module digit into sSiglaOpz. A
            // false result here ends the call with result 1.
            bMy = TornoValoriFissi(sSigla, ref kMat, ref kMod, ref kSerie, ref kSerieForPrice, ref LungExt, ref kPasso, ref kTemp, ref nrModuli, ref sModello, ref sSiglaOpz, ref ModSingoloDoppio);

            //'Se sigla Ok:
            if (bMy)
            {
                //'Decodifico tutte le opzioni addizionali
                TornoOpzioniTel_Fia(sSiglaOpz, ref iOpzPremuto_0, ref OptZAvanzato, ref OpzCpt, ref OptAF, ref StrBody, ref sSiglaEnd);
                // TornoOpzioniTel_Fia filled its outputs by position. StrBody got the text after
                // the two-letter side code, sSiglaEnd got that side code, and OpzCpt got the side
                // type. This call parses StrBody for the C block, NS, SC/DC/SV/SM and trailing T
                // options, then writes whatever is left back into sSiglaOpz. That leftover is what
                // the length switch below inspects.
                TornoOpzioniCpt_Sig(StrBody, OpzCpt, ref OptCS, ref OptCD, ref OptNS, ref OptSC, ref sSiglaOpz, ref T_H2O);

                // The leftover length selects the decoder: 2 is an installation code, 7 a bypass
                // code, and 9 a bypass code followed by an installation code. A length of 0 runs
                // neither, leaving k_BpDll, k_Mat, LungBP and iNrCl at 0 and SiglaLocale at 1. For
                // example, "ABVS250P3" is split into "ABVS250" and "P3".
                iInfo = Strings.Len(sSiglaOpz);
                if (iInfo > 0)
                {
                    switch (iInfo)
                    {
                        case 7:
                            CodByPass_PLTCalcLib(sSiglaOpz, ref k_BpDll, ref k_Mat, ref LungBP, ref kPosPerno, ref kSezPerno, ref kDia, ref kSporg);
                            break;
                        case 2:
                            // CodInst_PLTCalcLib fills its outputs by position. iNrCl receives the
                            // installation type, SiglaLocale the unit count, and OptCnew the value
                            // derived from the count.
                            CodInst_PLTCalcLib(sSiglaOpz, ref iNrCl, ref SiglaLocale, ref OptCnew);
                            break;
                        case 9:
                            sIntermedia = Strings.Left(sSiglaOpz, 7);
                            CodByPass_PLTCalcLib(sIntermedia, ref k_BpDll, ref k_Mat, ref LungBP, ref kPosPerno, ref kSezPerno, ref kDia, ref kSporg);
                            sIntermedia = Strings.Right(sSiglaOpz, 2);
                            CodInst_PLTCalcLib(sIntermedia, ref iNrCl, ref SiglaLocale, ref OptCnew);
                            break;
                        default:
                            // Any other length is rejected with result 3 before the code is
                            // rebuilt, so sOut keeps the value the caller passed in.
                            iRet = 3;
                            bMy = false;
                            break;
                    }
                }

                if (bMy)
                {
                    // k_Mat here is the bypass material from CodByPass_PLTCalcLib, not kMat from
                    // the fixed fields; it stays 0 when no bypass code is present.
                    ModInterfaccia.IPLTCalc.SerrandaVerniciata = System.Convert.ToInt16(k_Mat);
                    ModInterfaccia.IPLTCalc.Opz_AF = 0;
                    // OpzCpt is the side type from TornoOpzioniTel_Fia, and 4 comes from the side
                    // codes AF, NF and IF. OptAF holds the XS flag and is passed on separately.
                    if (OpzCpt == 4) ModInterfaccia.IPLTCalc.Opz_AF = 1;

                    // kSerie 12 is series letter E. It is the only series with a four-character
                    // model field, so it is the only one whose models can appear in
                    // DefiniscoTipoTaglio's list. Every other series gets Taglio 0, and
                    // TaglioAperto stays 0.
                    if (kSerie == 12)
                    {
                        //'Definisco il tipo di taglio per il confronto su 12XM
                        ModInterfaccia.IPLTCalc.Taglio = DefiniscoTipoTaglio(sModello);
                        TaglioAperto = DefiniscoTipoTaglio(sModello);
                    }
                    else
                        ModInterfaccia.IPLTCalc.Taglio = 0;

                    // Rebuilds the code from the decoded values, so the comparison below confirms
                    // every field was read the way the generator writes it. Any option that was
                    // skipped or decoded differently shows up as a mismatch with result 5.
                    sOut = ModSigla.TornaSiglaRecuperatore(1, ModSingoloDoppio, OptCnew, kSerie, NumGr, kMat, kMod, kTemp, LungExt, kPasso, nrModuli, SiglaLocale, iOpzPremuto_0, OptAF, iOpzSimm_12, sSiglaEnd, OptCD, OptCS, OptNS, OptSC, k_BpDll, LungBP, kPosPerno, kSezPerno, kSporg, kDia, k_Mat, OpzCpt, TaglioAperto, T_H2O);

                    //'Verifico Siglatura
                    StrBody = ToglieSpazi(sOut);

                    // Spaces are removed only from the rebuilt code, and CompareMethod.Text
                    // ignores case. A lower-case input can therefore still match, but an input
                    // containing spaces cannot match and gives 5.
                    iCompare = Strings.StrComp(StrBody, sSigla, Microsoft.VisualBasic.CompareMethod.Text);

                    if (iCompare != 0) 
                    {
                        iRet = 5;
                    }
                    else
                    {
                        // The discount helper also sets IPLTCalc.ScMo, so it must run before
                        // PriceCalc reads the object. kSerieForPrice, not kSerie, selects the
                        // discount column, which is why series B codes can use the series 3
                        // columns.
                        if (d_sc[InfoCalc] == 9999)
                        {
                            kPrezzo = ScontoForDll_Clie(kSerieForPrice, kMod, d_sc);
                        }
                        else
                        {
                            kPrezzo = ScontoForDll(kSerieForPrice, kMod);
                        }

                        // Every integer argument goes through Convert.ToInt16, which throws
                        // OverflowException outside -32768 to 32767. On every path iArr,
                        // iOpzSimm_12, iMotCablato and Serianda are still 0 here. kPrezzo carries
                        // the discount factor picked above.
                        dPrice = (ModInterfaccia.IPLTCalc.PriceCalc(Convert.ToInt16(NumGr), Convert.ToInt16(kMat), Convert.ToInt16(kSerieForPrice), Convert.ToInt16(iArr), Convert.ToInt16(kMod), Convert.ToInt16(kPasso), Convert.ToInt16(kTemp), Convert.ToInt16(nrModuli), Convert.ToInt16(OptSC), Convert.ToInt16(iOpzPremuto_0), Convert.ToInt16(iOpzSimm_12), Convert.ToInt16(OptAF), Convert.ToInt16(iMotCablato), Convert.ToInt16(OptZAvanzato), Convert.ToInt16(Serianda), Convert.ToInt16(OptCS), Convert.ToInt16(OptNS), Convert.ToInt16(k_BpDll), LungBP, kPrezzo, MyMolt, LungExt, Convert.ToInt16(OpzCpt), Convert.ToInt16(iNrCl), Convert.ToInt16(SiglaLocale), f_trsp, f_cambio));
                    }
                }
            } else
            {
                // Result 1 means the fixed fields did not parse; no option decoding or pricing is
                // attempted.
                iRet = 1;
            } 
            
            //'Pulisco la dll di calcolo
            ModInterfaccia.IPLTCalc = null;

            return iRet;
        }

        /// <summary>
        /// Returns 230 for the listed model strings and 134 for anything else, including null and
        /// the two-character models of other series. CalcPrezzoPiastra calls it only for series 12,
        /// and the value feeds both IPLTCalc.Taglio and the TaglioAperto argument of the code
        /// generator.
        /// </summary>
        public static double DefiniscoTipoTaglio(string str)
        {
            double iRet = 134;

            switch (str)
            {
                case "0806":
                case "0907":
                case "1008":
                case "1210":
                case "12XM":
                case "14XM":
                case "16XM":
                case "20XM":
                    iRet = 230;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Picks the discount factor from d_sc by price series and model rank; series without a
        /// case give 1. It also resets IPLTCalc.ScMo, so ModInterfaccia.IPLTCalc must be set before
        /// this is called.
        /// </summary>
        public static double ScontoForDll_Clie(int MySerie_dll, int MyMod_dll, double[] d_sc)
        {
            double iRet = 0;
            double xSc;
            switch (MySerie_dll)
            {
                case 1:
                    xSc = d_sc[Sc_F_SL1];
                    break;
                case 12:
                    xSc = d_sc[Sc_E_SL1];
                    // kMod values at or above ModConst.MOD_E12XM switch from the first E column to
                    // the second.
                    if (MyMod_dll >= Convert.ToDouble(ModConst.MOD_E12XM)) xSc = d_sc[Sc_E_SL2];
                    break;
                case 2:
                    xSc = d_sc[Sc_B_SL1];
                    break;
                case 10:
                    xSc = d_sc[Sc_A_SL1];
                    break;
                case 3:
                    xSc = d_sc[Sc_Z_SL1];
                    // Series 3 is reached through kSerieForPrice for B codes. Ranks 6 and below
                    // (model codes 03 to 06 in the B/A/X table) take the B column, and higher
                    // ranks the Z column. For example, B "06" with pitch letter L gives
                    // kSerieForPrice 3 and kMod 6, so Sc_B_SL1 is used.
                    if (MyMod_dll <= MOD_PLT09) xSc = d_sc[Sc_B_SL1];
                    break;
                case 14:
                    // Series 14 uses B/A/X ranks, so MOD_PLT10, MOD_PLT14 and MOD_PLT18 are the
                    // values 7, 9 and 11, which are model codes 07, 08 and 09. MOD_PLT20,
                    // MOD_PLT24 and MOD_PLT27 are 12, 13 and 14, which are codes 10, 11 and 12.
                    // Every other rank, for example 22 for code 24, takes the third column.
                    switch (MyMod_dll)
                    {
                        case MOD_PLT10: 
                        case MOD_PLT14: 
                        case MOD_PLT18:
                            xSc = d_sc[Sc_X_SL1];
                            break;
                        case MOD_PLT20: 
                        case MOD_PLT24: 
                        case MOD_PLT27:
                            xSc = d_sc[Sc_X_SL2];
                            break;
                        default:
                            xSc = d_sc[Sc_X_SL3];
                            break;
                        
                    }
                    break;
                // Price series 0 and any other value without a case give a factor of 1.
                default:
                    xSc = 1;
                    break;
            }
            iRet = xSc;
            // ScMo is cleared first and set only when d_sc[Cod_clie], rounded to an integer,
            // equals 3519. Any other value leaves ScMo at 0.
            ModInterfaccia.IPLTCalc.ScMo = 0;
            if (Convert.ToInt32(Math.Round(d_sc[0])) == 3519)
                ModInterfaccia.IPLTCalc.ScMo = Convert.ToInt16(Math.Round(d_sc[0]));
            return iRet;
        }

        /// <summary>
        /// Uses the same column choice as ScontoForDll_Clie but reads the factors from
        /// ModInterfaccia.CliePass, and derives ScMo from CliePass.NumeMktArch. Both
        /// ModInterfaccia.CliePass and ModInterfaccia.IPLTCalc must be set before calling.
        /// </summary>
        public static double ScontoForDll(int MySerie_dll, int MyMod_dll)
        {
            double iRet = 0;
            double xSc;
            switch (MySerie_dll)
            {
                case 1:
                    xSc = ModInterfaccia.CliePass.Sc_F_SL1;
                    break;
                case 12:
                    xSc = ModInterfaccia.CliePass.Sc_E_SL1;
                    if (MyMod_dll >= Convert.ToDouble(ModConst.MOD_E12XM)) xSc = ModInterfaccia.CliePass.Sc_E_SL2;
                    break;
                case 2:
                    xSc = ModInterfaccia.CliePass.Sc_B_SL1;
                    break;
                case 10:
                    xSc = ModInterfaccia.CliePass.Sc_A_SL1;
                    break;
                case 3:
                    xSc = ModInterfaccia.CliePass.Sc_Z_SL1;
                    if (MyMod_dll <= MOD_PLT09) xSc = ModInterfaccia.CliePass.Sc_B_SL1;
                    break;
                case 14:
                    switch (MyMod_dll)
                    {
                        case MOD_PLT10: 
                        case MOD_PLT14: 
                        case MOD_PLT18:
                            xSc = ModInterfaccia.CliePass.Sc_X_SL1;
                            break;
                        case MOD_PLT20: 
                        case MOD_PLT24: 
                        case MOD_PLT27:
                            xSc = ModInterfaccia.CliePass.Sc_X_SL2;
                            break;
                        default:
                            xSc = ModInterfaccia.CliePass.Sc_X_SL3;
                            break;
                        
                    }
                    break;
                default:
                    xSc = 1;
                    break;
            }
            iRet = xSc;

            // The values 493, 3519 and 3801 are passed through as they are. 501, 594, 1553 and
            // 3141 all map to 594, and any other value gives 0.
            switch (ModInterfaccia.CliePass.NumeMktArch)
            {
                case 493:
                case 3519:
                case 3801:
                    ModInterfaccia.IPLTCalc.ScMo = Convert.ToInt16(ModInterfaccia.CliePass.NumeMktArch);
                    break;
                case 501:
                case 594:
                case 1553:
                case 3141:
                    ModInterfaccia.IPLTCalc.ScMo = 594;
                    break;
                
                default:
                    ModInterfaccia.IPLTCalc.ScMo = 0;
                    break;
            }

            return iRet;
        }

        /// <summary>
        /// Decodes a two-character installation code. The first letter gives the type: X 1, S 2, P
        /// 3, Z 4, anything else 0. The last character gives the unit count. Examples: "P3" gives
        /// type 3, count 3 and mCalc 1; "S2" gives type 2, count 2 and mCalc 2; "X1" leaves mCalc
        /// at 0.
        /// </summary>
        private static void CodInst_PLTCalcLib(string sSiglaOpz, ref int TipoInstallazione, ref int NrUnita, ref int mCalc)
        {
            string Pos;
            string Sp;

            mCalc = 0;
            NrUnita = 1;

            Pos = Strings.Left(sSiglaOpz, 1);

            switch (Pos)
            {
                case "X":
                    TipoInstallazione = 1;
                    break;
                case "S":
                    TipoInstallazione = 2;
                    break;
                case "P":
                    TipoInstallazione = 3;
                    break;
                case "Z":
                    TipoInstallazione = 4;
                    break;
                default:
                    TipoInstallazione = 0;
                    break;
            }
            Sp = Strings.Right(sSiglaOpz, 1);
            // Conversion.Val reads a non-digit as 0, so "XA" gives a count of 0 and leaves mCalc
            // at 0. Only a count above 1 sets mCalc.
            NrUnita = Convert.ToInt32(Math.Round(Conversion.Val(Sp)));
            if (NrUnita > 1)
            {
                mCalc = 2;
                if (TipoInstallazione == 3) mCalc = 1;
            }
        }

        /// <summary>
        /// Decodes a seven-character bypass code: characters 1-2 go to Identifica_CarAlbero,
        /// character 3 gives k_Mat, character 4 gives k_BpDll, and characters 5-7 give LungBP.
        /// Example: "ABVS250" gives kPosPerno POS_PA, kSezPerno P_QUADRO, kDia DIA_12, kSporg
        /// SPORG_P100, k_Mat 1, k_BpDll 1 and LungBP 250.
        /// </summary>
        private static void CodByPass_PLTCalcLib(string sSiglaOpz, ref int k_BpDll, ref int k_Mat, ref double LungBP, ref int kPosPerno, ref int kSezPerno, ref int kDia, ref int kSporg)
        {
            string StrCode;
            string tmp;
            string tmp2;

            StrCode = Strings.Left(sSiglaOpz, 2);
            kSezPerno = Identifica_CarAlbero(StrCode, ref kPosPerno, ref kDia, ref kSporg);

            // tmp keeps the last five characters, so StrCode becomes characters 3 and 4 of the
            // seven-character code. In the nine-character case the caller passes only the leftmost
            // seven, so the same layout applies.
            tmp = Strings.Right(sSiglaOpz, 5);
            StrCode = Strings.Left(tmp, 2);
            tmp2 = Strings.Left(StrCode, 1);
            
            switch (tmp2)
            {
                case "B":
                    k_Mat = 0;
                    break;
                case "V":
                    k_Mat = 1;
                    break;
                case "F":
                    k_Mat = 2;
                    break;
                case "Z":
                    k_Mat = 3;
                    break;
                case "A":
                    k_Mat = 4;
                    break;
                default:
                    k_Mat = 0;
                    break;
            }
            tmp2 = Strings.Right(StrCode, 1);
            tmp = Strings.Right(tmp, 3);
            // Conversion.Val stops at the first character it cannot read, so "2X0" gives 2 and a
            // non-numeric tail gives 0 rather than an exception.
            LungBP = Conversion.Val(tmp);
            
            switch (tmp2)
            {
                case "S":
                    k_BpDll = 1;
                    break;
                case "P":
                    k_BpDll = 2;
                    break;
                case "D":
                    k_BpDll = 5;
                    break;
                case "C":
                    k_BpDll = 3;
                    break;
                case "E":
                    k_BpDll = 6;
                    break;
                case "N":
                    k_BpDll = 7;
                    break;
                case "Z":
                    k_BpDll = 4;
                    break;
                // Letters R, I, G, T, H and K map to 20 through 25 by way of the d_sc index
                // constants. Unknown letters give 0.
                case "R":
                    k_BpDll = Sc_WA_SL2;
                    break;
                case "I":
                    k_BpDll = InfoCalc;
                    break;
                case "G":
                    k_BpDll = Trasporto;
                    break;
                case "T":
                    k_BpDll = Sc_X_SL1;
                    break;
                case "H":
                    k_BpDll = Sc_X_SL2;
                    break;
                case "K":
                    k_BpDll = Sc_X_SL3;
                    break;
                default:
                    k_BpDll = 0;
                    break;

            }
        }

        /// <summary>
        /// Reads the option text in a fixed order. First comes an optional two-character block
        /// starting with C: CS or CD sets a flag, and any other C block is dropped anyway. Then
        /// comes an optional NS, then a two-letter SC/DC/SV/SM block, with a trailing T checked at
        /// the end. What follows the two-letter block is returned in sSiglaEnd. Example: "CDSVX2T"
        /// gives MyOptCD 1, T_H2O 1, MyOptSC 6 and sSiglaEnd "X2".
        /// </summary>
        private static void TornoOpzioniCpt_Sig(string sSiglaOpz, int TipoFia, ref int MyOptCS, ref int MyOptCD, ref int MyOptNS, ref int MyOptSC, ref string sSiglaEnd, ref int T_H2O)
        {
            MyOptCS = 0;
            MyOptCD = 0;
            MyOptNS = 0;
            MyOptSC = 0;
            sSiglaEnd = "";

            int iInfo;
            string MyStrEnd;
            string kApp;
            T_H2O = 0;
            iInfo = Strings.Len(sSiglaOpz);

            kApp = Strings.Left(sSiglaOpz, 1);
            // TipoFia is accepted but not read; only the text itself steers the decoding.
            if (Strings.Equals(kApp, "C"))
            {
                kApp = Strings.Left(sSiglaOpz, 2);
                switch (kApp)
                {
                    case "CS":
                        MyOptCS = 1;
                        break;
                    case "CD":
                        MyOptCD = 1;
                        break;
                    default: 
                        break;
                }
                // Strings.Right throws ArgumentException on a negative length, so a lone "C"
                // cannot be parsed here. A two-character "CS" leaves an empty string.
                sSiglaOpz = Strings.Right(sSiglaOpz, iInfo - 2);
                iInfo = Strings.Len(sSiglaOpz);
            }

            kApp = Strings.Left(sSiglaOpz, 2);

            if (Strings.Equals(kApp, "NS"))
            {
                MyOptNS = 1;
                sSiglaOpz = Strings.Right(sSiglaOpz, iInfo - 2);
                iInfo = Strings.Len(sSiglaOpz);
            }
            // kApp is taken before the trailing T is removed, so in "SCT" the block is still "SC"
            // and MyOptSC becomes the T variant 4.
            kApp = Strings.Left(sSiglaOpz, 2);
            MyStrEnd = Strings.Right(sSiglaOpz, 1);
            if (Strings.Equals(MyStrEnd, "T"))
            {
                T_H2O = 1;
                sSiglaOpz = Strings.Left(sSiglaOpz, iInfo - 1);
                iInfo = Strings.Len(sSiglaOpz);
            }

            // SC, DC and SV give 1, 2 and 3, or 4, 5 and 6 when a trailing T was found. SM and
            // unknown blocks give 0, although T_H2O still reports the T.
            switch (kApp)
            {
                case "SC":
                    MyOptSC = 1;
                    if (T_H2O == 1) MyOptSC = 4;
                    break;
                case "DC":
                    MyOptSC = 2;
                    if (T_H2O == 1) MyOptSC = 5;
                    break;
                case "SV":
                    MyOptSC = 3;
                    if (T_H2O == 1) MyOptSC = 6;
                    break;
                case "SM":
                    MyOptSC = 0;
                    break;
                default: 
                    break;
            }

            // The first two characters are dropped whether or not they matched a block. The text
            // must still be at least two characters long at this point, or Strings.Right throws.
            // CalcPrezzoPiastra measures this leftover to choose the bypass and installation
            // decoders.
            sSiglaEnd = Strings.Right(sSiglaOpz, iInfo - 2);
        }

        /// <summary>
        /// Reads the front of the option text in order. First comes an optional T block: TV or TA,
        /// with any other T-pair taken as TEL_TW and TEL_LZ used when there is no T block. Next
        /// comes an optional XS, then a two-letter side code whose type is returned in TipoFia.
        /// Example: "TVXSAFSC" gives MyOptTV TEL_TV, MyOptXS 1, TipoFia 4, StrFianco "AF" and
        /// sSiglaEnd "SC".
        /// </summary>
        private static void TornoOpzioniTel_Fia(string sSiglaOpz, ref int MyOptTV, ref int MyOptAZ , ref int TipoFia , ref int MyOptXS , ref string sSiglaEnd, ref string StrFianco)
        {
            ////'Alimentazione e Tipo Fianco
            MyOptTV = Convert.ToInt32(ModConst.TEL_LZ);
            MyOptAZ = 0;
            TipoFia = 0;
            MyOptXS = 0;
            sSiglaEnd = "";
            StrFianco = "";
            int iInfo = Strings.Len(sSiglaOpz);
            string kApp = Strings.Left(sSiglaOpz, 1);
            // These Binary comparisons are case-sensitive, like the string switches below, unlike
            // the final code comparison in CalcPrezzoPiastra.
            if (Strings.StrComp(kApp, "T", Microsoft.VisualBasic.CompareMethod.Binary) == 0)
            {
                if (Strings.StrComp(Strings.Left(sSiglaOpz, 2), "TV", Microsoft.VisualBasic.CompareMethod.Binary) == 0) MyOptTV = Convert.ToInt32(ModConst.TEL_TV);
                else if (Strings.StrComp(Strings.Left(sSiglaOpz, 2), "TA", Microsoft.VisualBasic.CompareMethod.Binary) == 0) MyOptTV = Convert.ToInt32(ModConst.TEL_TA);
                else MyOptTV = Convert.ToInt32(ModConst.TEL_TW);
                sSiglaOpz = Strings.Right(sSiglaOpz, iInfo - 2);
                iInfo = Strings.Len(sSiglaOpz);
            }
            // XS is recognised only at the start of the text or directly after the T block.
            kApp = Strings.Left(sSiglaOpz, 2);
            if (Strings.StrComp(kApp, "XS", Microsoft.VisualBasic.CompareMethod.Binary) == 0)
            {
                MyOptXS = 1;
                sSiglaOpz = Strings.Right(sSiglaOpz, iInfo - 2);
                iInfo = Strings.Len(sSiglaOpz);
            }
            // The side code is always taken from the next two characters. Only AZ sets MyOptAZ. An
            // unknown pair leaves TipoFia at 0 but is still consumed by the Right call below.
            StrFianco = Strings.Left(sSiglaOpz, 2);
            switch  (StrFianco)
            {
                case "AZ":
                    MyOptAZ = 1;
                    TipoFia = 1;
                    break;
                case "AR":
                    TipoFia = 2;
                    break;
                case "AE":
                case "NE":
                case "IE":
                    TipoFia = 3;
                    break;
                case "AF":
                case "NF":
                case "IF":
                    TipoFia = 4;
                    break;
                default: 
                    break;
            }
            // As in TornoOpzioniTel_Fia's partner, the remaining text must have at least two
            // characters, or Strings.Right throws ArgumentException.
            sSiglaEnd = Strings.Right(sSiglaOpz, iInfo - 2);
        }

        /// <summary>
        /// This overload reads the motor option tail. Any occurrence of "RC" or "MC" sets
        /// MotCablato to 1; otherwise the caller's value is kept. The last two characters choose
        /// OpzCinghia. Example: "MCPP" gives MotCablato 1 and OpzCinghia 1, while "MC" alone gives
        /// OpzCinghia 0.
        /// </summary>
        private static void TornoValoriMot_Casing(string sSigla, ref int MotCablato , ref int OpzCinghia)
        {
            int i, k, iInfo, iMotcsaing;
            iInfo = Strings.Len(sSigla);
            i = Strings.InStr(sSigla, "RC", Microsoft.VisualBasic.CompareMethod.Binary);
            k = Strings.InStr(sSigla, "MC", Microsoft.VisualBasic.CompareMethod.Binary);
            iMotcsaing = 0;
            if (i > 0 | k > 0)
            {
                MotCablato = 1;
                iMotcsaing = 1;
            }

            //'Definisco le cinghie
            if (iMotcsaing == 1 & iInfo == 2) OpzCinghia = 0;
            else
            {

                // PP, VB and PB give 1, 2 and 3. Anything else gives 0, whether or not a marker
                // was found.
                switch (Strings.Right(sSigla, 2))
                {
                    case "PP":
                        OpzCinghia = 1;
                        break;
                    case "VB":
                        OpzCinghia = 2;
                        break;
                    case "PB":
                        OpzCinghia = 3;
                        break;
                    default:
                        OpzCinghia = 0;
                        break;
                }
            }

        }

        /// <summary>
        /// Returns 0 with dPrice set. Returns 3 when the fixed fields or the motor block fail to
        /// parse, and 5 when the rebuilt code differs from sSigla. sOut is emptied first and holds
        /// the rebuilt code only once parsing succeeds. dMulti, kcambio and kTrasporto enter only
        /// the final formula, NumRec is used both there and by the code generator, and
        /// CodiceCliente goes only to GeoRotaNew.
        /// </summary>
        public static int CalcPrezzoRotativo(int NumRec, int CodiceCliente, string sSigla, int CodGrup, double dMulti, double[] d_sc, double kTrasporto, double kcambio, ref double dPrice, ref string sOut)
        {
            int MateLib = 0, PasForRuo = 0, NrSettori = 0, MateTel = 0, TipoTel = 0, SeTP = 0, kTipoTel = 0, nMateriale = 0, OptAzgro, nStrutture = 0, kTipoRotore, nTipoLam = 0, LamOpzioni = 0, OpzCinghia = 0, TipoRotore = 0;
            double Dia = 0, Hd = 0, Lung = 0;
            double nHeightCharge = 0, nLargeCharge = 0, JMot = 0, JMotTot = 0, cost_mot = 0, KtMotRot = 0, cost_str = 0, cost_stot, cost_stot2, Sconto;
            int iMot = 0;
            string sSiglaMot;
            string StrOpz;
            bool kbool;

            int Progetto = 0;
            int Arivera = 0;

            int iReturn, iInfo, kk = 0;
            int iCompare;

            bool bMy;

            sOut = "";
            iReturn = 0;
            OptAzgro = 0;
            kTipoRotore = 0;
            kk = 0;
            iCompare = 0;
            sSiglaMot = "";
            StrOpz = "";

            bMy = true;

            // Fills MateLib, Dia, PasForRuo, NrSettori, MateTel, SeTP, TipoTel and TipoRotore, and
            // returns the text after the frame letter in sSiglaMot. An empty tail means no motor
            // block, which leaves kTipoTel, Hd, Lung and iMot at 0.
            bMy = TornoValoriFissiRuota(sSigla, ref MateLib, ref Dia, ref PasForRuo, ref NrSettori, ref MateTel, ref SeTP, ref TipoTel, ref TipoRotore, ref sSiglaMot);
                
            //Se sigla Ok:
            if (bMy)
            {
                // sSiglaMot goes in by value and comes back through the ref parameter as the text
                // past the 13-character motor block. The second decoder below therefore sees only
                // that option tail.
                if (sSiglaMot != "")
                {
                    //Decodifico la sigla motore
                    bMy = TornoValoriMot_Casing(sSiglaMot, ref kTipoTel, ref Hd, ref Lung, ref iMot, ref sSiglaMot);
                }

                // The motor decoder returns false when Hd or Lung is non-numeric or not above 0,
                // which gives result 3.
                if (bMy)
                {
                    if (sSiglaMot != "")
                    {
                        //Cerco se ci sono opzioni per il Motore
                        TornoValoriMot_Casing(sSiglaMot, ref OptAzgro, ref OpzCinghia);
                    }


                    // Splits iMot, the three-digit position code from TornaCodicePosizione, into
                    // its digits; a missing digit reads as 0. Example: iMot 221 gives nMateriale
                    // 2, nStrutture and LamOpzioni both 2, and nTipoLam 1. iMot 0 gives all zeros.
                    int forin = 1;
                    do
                    {
                        StrOpz = Strings.Mid(Convert.ToString(iMot), forin, 1);
                        switch (forin)
                        {
                            case 1:
                                nMateriale = Convert.ToInt32(Math.Round(Conversion.Val(StrOpz)));
                                break;
                            case 2:
                                //Casing in Lamiera elettrozincata x3 e Verniciata xRAL *nota Azgro 
                                nStrutture = Convert.ToInt32(Math.Round(Conversion.Val(StrOpz)));
                                LamOpzioni = Convert.ToInt32(Math.Round(Conversion.Val(StrOpz)));
                                break;
                            case 3:
                                //'Razionalizzazione ' Cinghia
                                nTipoLam = Convert.ToInt32(Math.Round(Conversion.Val(StrOpz)));
                                break;

                        }
                        forin = forin + 1;
                    } while (!(forin > 3));
                    // kTipoRotore takes TipoRotore only for multi-sector codes and stays 0
                    // otherwise. kTipoRotore goes to the code generator, while GeoRotaNew later
                    // receives TipoRotore.
                    if (NrSettori > 1) kTipoRotore = TipoRotore;

                    // NrSettori is passed by ref, so its value may come back changed. kk is 0 on
                    // every path.
                    sOut = ModSiglaRota.TornaSiglaRota(CodGrup, MateLib, Dia, PasForRuo, TipoTel, MateTel, SeTP, kTipoTel, Hd, Lung, nMateriale, nTipoLam, nStrutture, OptAzgro, LamOpzioni, OpzCinghia, NumRec, kTipoRotore, kk, ref NrSettori);

                    StrOpz = ToglieSpazi(sOut);

                    // This is the same check as in CalcPrezzoPiastra: spaces are stripped only
                    // from the rebuilt code, and case is ignored.
                    iCompare = Strings.StrComp(StrOpz, sSigla, Microsoft.VisualBasic.CompareMethod.Text);

                    if (iCompare != 0)
                    {
                        iReturn = 5;
                    }
                    else
                    {
                        // Hd and Lung are cleared only when both equal Dia + 100. For example, Dia
                        // 700 with Hd and Lung both 800 sends 0 and 0 to GeoRotaNew, while Hd 800
                        // and Lung 900 are kept.
                        kbool = (Hd != Lung) || (Hd != Dia + 100);
                        if (!kbool)
                        {
                            Hd = 0;
                            Lung = 0;
                        }

                        // Pitch letter R decodes to 7 and is rebuilt as 7 in the code comparison
                        // above. GeoRotaNew, however, receives 4, the same value as pitch letter
                        // M.
                        if (PasForRuo == 7)
                        {
                            PasForRuo = 4;
                        }

                        // Of GeoRotaNew's outputs, only cost_mot feeds the price here.
                        iInfo = ModInterfaccia_Rota.GeoRotaNew(CodiceCliente, TipoRotore, Dia, MateLib, PasForRuo, TipoTel, MateTel, SeTP, kTipoTel, OptAzgro, iMot, Hd, Lung, OpzCinghia, ref nHeightCharge, ref nLargeCharge, ref JMot, ref JMotTot, ref cost_mot, ref KtMotRot, ref cost_str, ref Arivera, ref Progetto);

                        // Sconto is the discount factor chosen by material and diameter, taken
                        // from d_sc or from ModInterfaccia.CliePass.
                        Sconto = SetValoriCommercialiNew(MateLib, Dia, d_sc);

                        // Worked example: cost_mot 100, Sconto 0.5 and dMulti 1 give 100 × 0.5 ×
                        // 5.48 × 1 = 274. With kcambio 1 and kTrasporto 0.05, the next line gives
                        // 274 × 1.05 = 287.7.
                        cost_stot = cost_mot * Sconto * 5.48 * dMulti;

                        cost_stot2 = cost_stot * kcambio * (1 + kTrasporto);

                        // Math.Round rounds to the nearest whole number before the quantity is
                        // applied, with exact halves going to the even neighbour. So 287.7 becomes
                        // 288, and NumRec 2 gives 576.
                        dPrice = Math.Round(cost_stot2) * NumRec;
                    }
                }
                else
                {
                    iReturn = 3;
                }
            }
            else
            {
                // TornoValoriFissiRuota returns false only for a non-numeric diameter field, which
                // also gives result 3.
                iReturn = 3;
            }
            
            return iReturn;
        }

        /// <summary>
        /// Chooses the discount factor for CalcPrezzoRotativo. Materials equal to MATROTA_AL or
        /// MATROTA_AT use the first WR/WS column, and all others use the second. A diameter above
        /// DIA_MAX_RECU switches from the WR entry to the WS entry. The values come from d_sc when
        /// d_sc[InfoCalc] is 9999, and from ModInterfaccia.CliePass otherwise.
        /// </summary>
        private static double SetValoriCommercialiNew(int MateLib, double Dia, double[] d_sc)
        {
            double iRet;
            int kObj = MateLib;
            bool kObj2;
            if (d_sc[InfoCalc] == 9999)
            {
                kObj2 = (kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AL) || kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AT));   //Alluminio
                if (kObj2) {
                    iRet = d_sc[Sc_WR_SL1];
                    if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = d_sc[Sc_WS_SL1];
                }
                else
                {
                    kObj2 = kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AR);
                    if (kObj2)
                    {
                        iRet = d_sc[Sc_WR_SL2];
                        if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = d_sc[Sc_WS_SL2];
                    }
                    else
                    {
                        // Materials other than those tested above take the same second-column
                        // entries as MATROTA_AR.
                        iRet = d_sc[Sc_WR_SL2];
                        if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = d_sc[Sc_WS_SL2];
                    }
                }
            }
            else
            {
                // The CliePass branch makes the same decisions, reading the same-named fields
                // instead of d_sc positions.
                kObj = MateLib;
                kObj2 = (kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AL) || kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AT));   //Alluminio
                if (kObj2)
                {
                    iRet = ModInterfaccia.CliePass.Sc_WR_SL1;
                    if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = ModInterfaccia.CliePass.Sc_WS_SL1;
                }
                else
                {
                    kObj2 = kObj == Convert.ToDouble(Mod_RotaConst.MATROTA_AR);
                    if (kObj2)
                    {
                        iRet = ModInterfaccia.CliePass.Sc_WR_SL2;
                        if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = ModInterfaccia.CliePass.Sc_WS_SL2;
                    }
                    else
                    {
                        iRet = ModInterfaccia.CliePass.Sc_WR_SL2;
                        if (Dia > Convert.ToDouble(Mod_RotaConst.DIA_MAX_RECU)) iRet = ModInterfaccia.CliePass.Sc_WS_SL2;
                    }
                }
            }
            return iRet;
        }

        /// <summary>
        /// Maps the two-letter material field to 1 through 5. An unknown field gives 0 and does not
        /// by itself make TornoValoriFissiRuota return false.
        /// </summary>
        private static int TornaMateriale(string str)
        {
            int iRet;
            switch (str)
            {
                case "AL":
                    iRet = 1;
                    break;
                case "AR":
                    iRet = 2;
                    break;
                case "AT":
                    iRet = 3;
                    break;
                case "AZ":
                    iRet = 4;
                    break;
                case "AC":
                    iRet = 5;
                    break;
                default:
                    iRet = 0;
                    break;
            }
            return iRet;
        }

        private static int TornakMatTel(string str)
        {
            int iRet;
            switch (str)
            {
                case "T":
                    iRet = 0;
                    break;
                case "V":
                    iRet = 1;
                    break;
                case "Z":
                    iRet = 2;
                    break;
                case "I":
                case "X":
                    iRet = 3;
                    break;
                default:
                    iRet = 0;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// No letter maps to 6. R gives 7, which CalcPrezzoRotativo turns into 4 before calling
        /// GeoRotaNew. Unknown letters give 0.
        /// </summary>
        private static int TornakPassoRota(string str)
        {
            int iRet;
            switch (str)
            {
                case "N":
                    iRet = 1;
                    break;
                case "E":
                    iRet = 2;
                    break;
                case "C":
                    iRet = 3;
                    break;
                case "M":
                    iRet = 4;
                    break;
                case "L":
                    iRet = 5;
                    break;
                case "R":
                    iRet = 7;
                    break;
                default:
                    iRet = 0;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// R and U give types 1 and 2; P and W give the same types with SeTP set to 1. N and
        /// unknown letters both give 0.
        /// </summary>
        private static int TornaTipoTel(string str, ref int SeTP)
        {
            int iRet;
            SeTP = 0;

            switch (str)
            {
                case "R":
                    iRet = 1;
                    break;
                case "P":
                    iRet = 1;
                    SeTP = 1;
                    break;
                case "N":
                    iRet = 0;
                    break;
                case "U":
                    iRet = 2;
                    break;
                case "W":
                    iRet = 2;
                    SeTP = 1;
                    break;
                default:
                    iRet = 0;
                    break;

            }
            return iRet;
        }

        /// <summary>
        /// Decodes a motor block laid out as a drive character, a four-digit Hd, one unchecked
        /// character, a four-digit Lung, and a three-character position code. When the first
        /// character is a digit there is no drive letter, and each field starts one place earlier.
        /// Example: "K0800-0900H12PP" gives kDrive 1, H_mm 800, L_mm 900, TipoPosiz 221 and
        /// sSiglaOpz "PP".
        /// </summary>
        public static bool TornoValoriMot_Casing(string sSigla, ref int kDrive, ref double H_mm, ref double L_mm, ref int TipoPosiz, ref string sSiglaOpz)
        {
            bool iRet = true;
            bool NoMot = false;
            int pos1 ;
            int pos2 ;
            int pos7 ;
            int pos11 ;
            string tmp;

            sSiglaOpz = "";
            int iInfo = Strings.Len(sSigla);
            pos1 = 1;
            pos2 = 2;
            pos7 = 7;
            pos11 = 11;
            tmp = Strings.Mid(sSigla, pos1, 1);
            kDrive = TornaCodDrive(tmp, ref NoMot);
            // Without a drive letter, Hd starts at position 1, Lung at 6, and the position code at
            // 10.
            if (NoMot)
            {
                pos2 = 1;
                pos7 = 6;
                pos11 = 10;
            }
            tmp = Strings.Mid(sSigla, pos2, 4);
            // Information.IsNumeric also accepts forms such as " 800" or "8e02", which
            // Conversion.Val reads as 800.
            if (Information.IsNumeric (tmp)) H_mm = Conversion.Val(tmp); else return false ;
            tmp = Strings.Mid(sSigla, pos7, 4);
            if (Information.IsNumeric(tmp)) L_mm = Conversion.Val(tmp); else return false;
            // Zero or negative sizes make the method return false, after H_mm and L_mm have
            // already been written.
            if ((H_mm <= 0) | (L_mm <= 0)) return false ;
            tmp = Strings.Mid(sSigla, pos11, 3);
            TipoPosiz = TornaCodicePosizione(tmp);
            // A block of 13 characters or fewer leaves sSiglaOpz empty, as it was cleared at the
            // top.
            if (iInfo > 13) sSiglaOpz = Strings.Right(sSigla, iInfo - 13);
            return iRet;
        }

        /// <summary>
        /// Builds a three-digit number from the position code. The first digit is 2 when the first
        /// character is H and 1 otherwise, followed by the last character, then the middle one.
        /// Example: "H12" gives "221", so 221. "V3A" gives "1A3", which Conversion.Val reads as 1
        /// because it stops at A.
        /// </summary>
        public static int TornaCodicePosizione(string sInst)
        {
            string sCode1 = "1";
            string StrCod;
            int iRet_p;
            string iPiedi = Strings.Left(sInst, 1);
            if (Strings.StrComp(iPiedi, "H", Microsoft.VisualBasic.CompareMethod.Binary) == 0) sCode1 = "2";
            string sCode2 = Strings.Right(sInst, 1);
            string sCode3 = Strings.Mid(sInst, 2, 1);
            StrCod = sCode1 + sCode2 + sCode3;
            iRet_p = Convert.ToInt32(Math.Round(Conversion.Val(StrCod)));
            return iRet_p;
        }

        /// <summary>
        /// A numeric first character means there is no drive letter: the code is 0, and NoMot tells
        /// TornoValoriMot_Casing to shift its field positions. K, R, V, U, E, J, L and O give 1
        /// through 8. Any other letter also gives 0, but without the shift.
        /// </summary>
        public static int TornaCodDrive(string sDrive, ref bool NoMot)
        {
            int iRet;
            NoMot = false;
            if (Information.IsNumeric(sDrive)) {
                iRet = 0;
                NoMot = true;
            }
            else
            {
                switch (sDrive)
                {
                    case "K":
                        iRet = 1;
                        break;
                    case "R":
                        iRet = 2;
                        break;
                    case "V":
                        iRet = 3;
                        break;
                    case "U":
                        iRet = 4;
                        break;
                    case "E":
                        iRet = 5;
                        break;
                    case "J":
                        iRet = 6;
                        break;
                    case "L":
                        iRet = 7;
                        break;
                    case "O":
                        iRet = 8;
                        break;
                    default:
                        iRet = 0;
                        break;

                }
            }
            return iRet;
        }

        /// <summary>
        /// Decodes the fixed part of a rotary code. Positions 3-4 hold the material, 5-8 the
        /// diameter, 9 the pitch, 10 the sector count, 11 the frame material and 12 the frame type;
        /// everything after that becomes sSiglaMot. Only a non-numeric diameter returns false;
        /// other unknown letters decode to 0.
        /// </summary>
        public static bool TornoValoriFissiRuota(string sSigla, ref int kMat, ref double Dia_mm, ref int PassoForLib, ref int NrSettori, ref int kMatTel, ref int TelTP, ref int TipoTelaio, ref int TipoRotore, ref string sSiglaMot)
        {
            bool iRet = true;

            int comma ;
            int posMat ;
            int posLung ;
            int posPasso ;
            int posSettori;
            int posMaxSettori ;
            int posMatTel ;

            string kApp;
            string sApp;
            int iInfo;
            
            iInfo = Strings.Len(sSigla);

            kMat = 0;
            Dia_mm = 0;
            PassoForLib = 0;
            NrSettori = 0;
            kMatTel = 0;
            TelTP = 0;
            TipoTelaio = 0;
            TipoRotore = 0;
            //'Pos
            posMat = 3;
            posLung = 5;
            posPasso = 9;
            posMaxSettori = 10 ;
            posSettori = 11;
            posMatTel = 12;
            
            //'Tolgo il comma se diametro Maggiore di 3600
            comma = 0;
            //'Materiale
            kApp = Strings.Mid(sSigla, posMat, 2);
            kMat = TornaMateriale(kApp);

            kApp = Strings.Mid(sSigla, posLung, 4);
            if (Information.IsNumeric(kApp)) Dia_mm = Conversion.Val(kApp); else return false;
            
            kApp = Strings.Mid(sSigla, posPasso, 1);
            PassoForLib = TornakPassoRota(kApp);
            // A diameter of 3600 or more widens the sector field to two characters and moves the
            // two later fields one place right. Example: characters 3 to 12 reading AL0800N2TR
            // give kMat 1, Dia_mm 800, PassoForLib 1, NrSettori 2, kMatTel 0, TipoTelaio 1 and
            // TipoRotore 1.
            if (Dia_mm >= 3600) comma = 1;

            //'Numero Settori
            kApp = Strings.Mid(sSigla, posMaxSettori, 1 + comma);
            // A non-numeric sector field leaves NrSettori at 0 without failing. With comma set to
            // 1, "12" at positions 10-11 gives 12 sectors.
            if (Information.IsNumeric(kApp)) NrSettori = Convert.ToInt32(Math.Round(Conversion.Val(kApp)));

            kApp = Strings.Mid(sSigla, posSettori + comma, 1);
            kMatTel = TornakMatTel(kApp);

            sApp = Strings.Mid(sSigla, posMatTel + comma, 1);
            TipoTelaio = TornaTipoTel(sApp, ref TelTP);
            // Multi-sector codes get rotor type 1, or 2 when the frame letter is U or W.
            // Single-sector codes keep 0.
            if (NrSettori > 1)
            {
                TipoRotore = 1;
                if (sApp == "U" | sApp == "W") TipoRotore = 2;
            }

            iInfo = Strings.Len(sSigla);
            // Strings.Right throws ArgumentException if the code is shorter than 12 characters, or
            // 13 when comma is 1. A code of exactly that length gives an empty sSiglaMot, which
            // CalcPrezzoRotativo treats as having no motor block.
            sSiglaMot = Strings.Right(sSigla, iInfo - (posMatTel + comma));
            return iRet;
        }

        /// <summary>
        /// Removes every space by cutting out the first one repeatedly, for example "AB C D" → "ABC
        /// D" → "ABCD". Tabs and other whitespace are kept. A null input comes back as null,
        /// because InStr finds nothing in it and the loop ends at once.
        /// </summary>
        public static string ToglieSpazi(string str)
        {
            int iInfo, i;
            string xStr = str;
            string sAppoggio ;
            do
            {
                iInfo = Strings.Len(xStr);
                i = Strings.InStr(xStr, " ", Microsoft.VisualBasic.CompareMethod.Binary);
                if (i > 0)
                {
                    // Left keeps the i-1 characters before the space and Right keeps the iInfo-i
                    // characters after it, so each pass shortens the string by exactly one.
                    sAppoggio = Strings.Left(xStr, i - 1) + Strings.Right(xStr, iInfo - i);
                    xStr = sAppoggio;
                }
            } while (!(i <= 0));
            return xStr;

        }

        /// <summary>
        /// Decodes the fixed part of a code for CalcPrezzoPiastra. Character 1 is the series
        /// letter. Characters 3-4 must be AL, AC or AB, or the method returns false. Next come the
        /// model, a temperature letter, a four-digit LungExt, a pitch letter and a module digit.
        /// Everything after that digit is returned in sSiglaOpz. Example: an F code with "AL",
        /// "10", "N", "0600", "C", "2" at positions 3 to 13 gives kMat 1, kTemp 0, LungExt 600,
        /// kPasso 1, kSerie 1, kMod MOD_PLT10 and nrModuli 2.
        /// </summary>
        public static bool TornoValoriFissi(string sSigla, ref int kMat, ref int kMod, ref int kSerie, ref int kSerieForPrice, ref double LungExt, ref int kPasso, ref int kTemp, ref int nrModuli, ref string sModel, ref string sSiglaOpz, ref int SingoloDoppio) 
        {
            int iInfo, iMat, k;

            string kChar ;

            string codSigla, StrDmtr, StrPasso, StrTempe, StrNrMod;

            bool bVai;

            bVai = true;

            kMat = 0;
            kMod = 0;
            kSerie = 0;
            LungExt = 0;
            kPasso = 0;
            kTemp = 0;
            iMat = 0;

            kChar = Strings.Left(sSigla, 1);
            //'Materiale Profilo
            codSigla = Strings.Mid(sSigla, 3, 2);
            // kSerieForPrice, nrModuli, sModel, sSiglaOpz and SingoloDoppio are not reset at the
            // top. Callers should use them only when the method returns true.
            switch (codSigla) {
            case "AL":
                kMat = 1;
                break;
            case "AC":
                kMat = 2;
                break;
            case "AB":
                kMat = 3;
                break;
            default:
                bVai = false;
                break;
            }

            if (bVai) {

                if (kChar == "E") iMat = 2;

                int iPoslung, iPosMod, iPosNrMod, iPosPasso, iPosTemp, iLungMod;

                //'Poszioni
                iPosMod = 5;
                // For a non-E code the positions are: model 5-6, temperature 7, LungExt 8-11,
                // pitch 12 and module digit 13. Series E has a four-character model, so they
                // become 5-8, 9, 10-13, 14 and 15.
                iPosPasso = 12 + iMat;
                iPoslung = 8 + iMat;
                iLungMod = 2 + iMat;
                iPosTemp = 7 + iMat;
                iPosNrMod = 13 + iMat;

                //'Model
                StrDmtr = Strings.Mid(sSigla, iPosMod, iLungMod);
                sModel = StrDmtr;

                //'Passo tra moduli
                StrTempe = Strings.Mid(sSigla, iPosPasso, 1);

                //'Temperatura
                StrPasso = Strings.Mid(sSigla, iPosTemp, 1);

                //'Lung. Esterna
                LungExt = Conversion.Val(Strings.Mid(sSigla, iPoslung, 4));

                // StrTempe holds the character at iPosPasso and goes to TornaPasso_PLT. StrPasso
                // holds the character at iPosTemp and goes to TornaTemp_PLT.
                kPasso = TornaPasso_PLT(StrTempe);
                kTemp = TornaTemp_PLT(StrPasso);

                //'Serie
                kSerie = TornakSerie_PLT(kChar, StrDmtr, kPasso, ref kSerieForPrice);
                // An unknown series letter gives kSerie 0, and an unlisted model gives kMod 0.
                // Either one ends the parse with false.
                if (kSerie > 0) {
                    //'ModSerie
                    kMod = CodModello_PLTCalcLib(kChar, StrDmtr, ref SingoloDoppio);
                    if (kMod == 0) bVai = false;
                    else {

                        // Series A models ranked above MOD_PLT10 (7), which are codes 75 and later
                        // in the B/A/X table, switch to series 2 with price series 3. kPasso is
                        // forced to 8, whatever pitch letter the code had.
                        if (Strings.Equals(kChar, "A"))
                            if (kMod > MOD_PLT10) {
                                kPasso = 8;
                                kSerie = 2;
                                kSerieForPrice = 3;
                            }

                        //'NrMod
                        StrNrMod = Strings.Mid(sSigla, iPosNrMod, 1);
                        // A non-digit module character fails the parse, and 0 is read as one
                        // module.
                        if (Information.IsNumeric(StrNrMod)) {
                            nrModuli = Convert.ToInt32(Math.Round(Conversion.Val(StrNrMod)));
                            if (nrModuli == 0) nrModuli = 1;
                            //'Opzioni
                            iInfo = Strings.Len(sSigla);
                            // k counts the characters after the module digit; for example, it is 2
                            // for a 15-character non-E code. A code ending at the module digit
                            // gives an empty sSiglaOpz. A shorter code has already failed, because
                            // Mid returned an empty string to IsNumeric.
                            k = iInfo - iPosNrMod;
                            sSiglaOpz = Strings.Right(sSigla, k);
                        } else {
                            bVai = false;
                        }
                    }
                } else {
                    bVai = false;
                }

            }

            return bVai;
        }

        /// <summary>
        /// Returns the same side type numbers as the switch in TornoOpzioniTel_Fia: AZ 1, AR 2,
        /// AE/NE/IE 3, AF/NF/IF 4, and anything else 0.
        /// </summary>
        public static int Torna_Fianco(string sFia, int optAZ)
        {
            int iRet = 0;
            optAZ = 0;
            switch (sFia)
            {
                case "AZ":
                    optAZ = 1;
                    iRet = 1;
                    break;
                case "AR":
                    iRet = 2;
                    break;
                case "AE":
                case "NE":
                case "IE":
                    iRet = 3;
                    break;
                case "AF":
                case "NF":
                case "IF":
                    iRet = 4;
                    break;
                default: 
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Pitch letters map to 1 through 12: C 1, M 2, L 3, S 4, N 5, W 6, F 7, R 8, U 9, X 10, T
        /// 11, E 12. An unknown letter gives 0 without failing the parse. TornakSerie_PLT tests for
        /// 3, 6 and 7, which are L, W and F.
        /// </summary>
        public static int TornaPasso_PLT(string sPasso)
        {
            int iRet = 0;
            switch (sPasso)
            {
                case "S":
                    iRet = 4;
                    break;
                case "N":
                    iRet = 5;
                    break;
                case "C":
                    iRet = 1;
                    break;
                case "M":
                    iRet = 2;
                    break;
                case "L":
                    iRet = 3;
                    break;
                case "W":
                    iRet = 6;
                    break;
                case "F":
                    iRet = 7;
                    break;
                case "R":
                    iRet = 8;
                    break;
                case "U":
                    iRet = 9;
                    break;
                case "X":
                    iRet = 10;
                    break;
                case "T":
                    iRet = 11;
                    break;
                case "E":
                    iRet = 12;
                    break;
                default: 
                    break;
            }
            return iRet;

        }

        /// <summary>
        /// D, V, X and Y give 1 through 4. N and unknown letters both give 0.
        /// </summary>
        public static int TornaTemp_PLT(string sTemp)
        {
            int iRet = 0;
            switch (sTemp)
            {
                case "N":
                    iRet = 0;
                    break;
                case "D":
                    iRet = 1;
                    break;
                case "V":
                    iRet = 2;
                    break;
                case "X":
                    iRet = 3;
                    break;
                case "Y":
                    iRet = 4;
                    break;
                default: 
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Returns kSerie and sets kSerieprice; the two differ only for series B. Models 03-05
        /// price as 2, model 06 prices as 3 only with pitch values 3, 6 or 7, and any other model
        /// prices as 3. F, A, E and X give 1, 10, 12 and 14 for both, and anything else gives 0,
        /// which TornoValoriFissi treats as failure.
        /// </summary>
        public static int TornakSerie_PLT(string strSerie, string strMod, int kPasso, ref int kSerieprice)
        {
            int iRet = 0;
            switch (strSerie)
            {
                case "F":
                    iRet = 1;
                    kSerieprice = iRet;
                    break;
                case "B":
                    switch  (strMod) {
                        case "03":
                        case "04":
                        case "05":
                            iRet = 2;
                            kSerieprice = iRet;
                            break;
                        case "06":
                            switch  (kPasso) {
                                case 3:
                                case 6:
                                case 7:
                                    iRet = 2;
                                    kSerieprice = 3;
                                    break;
                                default:
                                    iRet = 2;
                                    kSerieprice = iRet;
                                    break;
                            }
                            break;
                        default:
                            iRet = 2;
                            kSerieprice = 3;
                            break;
                    }
                    break;
                case "A":
                    iRet = 10;
                    kSerieprice = iRet;
                    break;
                case "E":
                    iRet = 12;
                    kSerieprice = iRet;
                    break;
                case "X":
                    iRet = 14;
                    kSerieprice = iRet;
                    break;
                default: 
                    iRet = 0;
                    kSerieprice = iRet;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Decodes a two-character shaft code. The first letter picks kPosPerno, falling back to
        /// POS_PA for unknown letters. The second letter picks the return value, kDia and kSporg
        /// together, and an unknown second letter sets all three to 0. Example: "CM" gives POS_PC,
        /// P_TONDO, DIA_16 and SPORG_P100.
        /// </summary>
        public static int Identifica_CarAlbero(string StrCode, ref int kPosPerno, ref int kDia, ref int kSporg)
        {
            int iRet;
            //'Tipo Perno
            string kSuf, kPrf;

            kPrf = Strings.Left(StrCode, 1);
            kSuf = Strings.Right(StrCode, 1);

            switch (kPrf)
            {
                case "A":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PA);
                    break;
                case "B":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PB);
                    break;
                case "C":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PC);
                    break;
                case "D":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PD);
                    break;
                case "E":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PE);
                    break;
                case "F":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PF);
                    break;
                case "G":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PG);
                    break;
                case "H":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PH);
                    break;
                case "I":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PI);
                    break;
                case "L":
                    kPosPerno = Convert.ToInt32(ModConst.POS_PL);
                    break;
                default:
                    kPosPerno = Convert.ToInt32(ModConst.POS_PA);
                    break;
            }
            // A to E and F, G, H, I, L each run through SPORG_P60, P100, P150, P200 and P250 with
            // DIA_12; the two groups differ only in the returned constant. M, N, P, R and S each
            // have their own combination.
            switch (kSuf)
            {
                case "A":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P60);
                    break;
                case "B":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P100);
                    break;
                case "C":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P150);
                    break;
                case "D":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P200);
                    break;
                case "E":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P250);
                    break;
                case "F":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P60);
                    break;
                case "G":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P100);
                    break;
                case "H":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P150);
                    break;
                case "I":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P200);
                    break;
                case "L":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P250);
                    break;
                case "M":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_16);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P100);
                    break;
                case "N":
                    iRet = Convert.ToInt32(ModConst.P_TONDO);
                    kDia = Convert.ToInt32(ModConst.DIA_12);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P90);
                    break;
                case "P":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_08);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P100);
                    break;
                case "R":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_15);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P200);
                    break;
                case "S":
                    iRet = Convert.ToInt32(ModConst.P_QUADRO);
                    kDia = Convert.ToInt32(ModConst.DIA_15);
                    kSporg = Convert.ToInt32(ModConst.SPORG_P180);
                    break;
                default:
                    iRet = 0;
                    kDia = 0;
                    kSporg = 0;
                    break;
            }

            return iRet;
        }

        /// <summary>
        /// Maps the model field to a rank for the given series and sets ModSingoloDoppio. For F,
        /// codes 14-24 give 1 and codes 27-36 give 2. For B, A and X, codes 14-24 give 1. For E,
        /// the XM codes give 1. All other codes give 0, and an unlisted code returns rank 0, which
        /// TornoValoriFissi treats as failure.
        /// </summary>
        public static int CodModello_PLTCalcLib(string sSerie, string sMod, ref int ModSingoloDoppio)
        {

            int iRet = 0;
            ModSingoloDoppio = 0;

            // Series F uses the MOD_PLT constants, so its ranks run from 4 to 16 for codes 07 to
            // 36.
            switch (sSerie) {
                case "F":
                    switch (sMod)
                    {
                        case "07":
                            iRet = MOD_PLT07;
                            break;
                        case "08":
                            iRet = MOD_PLT08;
                            break;
                        case "09":
                            iRet = MOD_PLT09;
                            break;
                        case "10":
                            iRet = MOD_PLT10;
                            break;
                        case "12":
                            iRet = MOD_PLT12;
                            break;
                        case "14":
                            iRet = MOD_PLT14;
                            ModSingoloDoppio = 1;
                            break;
                        case "16":
                            iRet = MOD_PLT16;
                            ModSingoloDoppio = 1;
                            break;
                        case "18":
                            iRet = MOD_PLT18;
                            ModSingoloDoppio = 1;
                            break;
                        case "20":
                            iRet = MOD_PLT20;
                            ModSingoloDoppio = 1;
                            break;
                        case "24":
                            iRet = MOD_PLT24;
                            ModSingoloDoppio = 1;
                            break;
                        case "27":
                            iRet = MOD_PLT27;
                            ModSingoloDoppio = 2;
                            break;
                        case "30":
                            iRet = MOD_PLT30;
                            ModSingoloDoppio = 2;
                            break;
                        case "36":
                            iRet = MOD_PLT36;
                            ModSingoloDoppio = 2;
                            break;
                        default:
                            break;
                    }

                    break;
                // B, A and X share one table whose ranks run from 3 to 22 in size order. "75" sits
                // between 07 and 08, and "85" between 08 and 09. A rank is therefore not the code
                // number; for example, "10" has rank 12.
                case "B":
                case "A":
                case "X":
                    switch (sMod)
                    {
                        case "03":
                            iRet = 3;
                            break;
                        case "04":
                            iRet = 4;
                            break;
                        case "05":
                            iRet = 5;
                            break;
                        case "06":
                            iRet = 6;
                            break;
                        case "07":
                            iRet = 7;
                            break;
                        case "75":
                            iRet = 8;
                            break;
                        case "08":
                            iRet = 9;
                            break;
                        case "85":
                            iRet = 10;
                            break;
                        case "09":
                            iRet = 11;
                            break;
                        case "10":
                            iRet = 12;
                            break;
                        case "11":
                            iRet = 13;
                            break;
                        case "12":
                            iRet = 14;
                            break;
                        case "14":
                            iRet = 15;
                            ModSingoloDoppio = 1;
                            break;
                        case "15":
                            iRet = 16;
                            ModSingoloDoppio = 1;
                            break;
                        case "16":
                            iRet = 17;
                            ModSingoloDoppio = 1;
                            break;
                        case "17":
                            iRet = 18;
                            ModSingoloDoppio = 1;
                            break;
                        case "18":
                            iRet = 19;
                            ModSingoloDoppio = 1;
                            break;
                        case "20":
                            iRet = 20;
                            ModSingoloDoppio = 1;
                            break;
                        case "22":
                            iRet = 21;
                            ModSingoloDoppio = 1;
                            break;
                        case "24":
                            iRet = 22;
                            ModSingoloDoppio = 1;
                            break;
                        default:
                            break;
                    }
                    break;
                // E model codes are four characters long, and two neighbouring codes can share one
                // ModConst rank; for example, "0806" and "0807" both give MOD_E0806_07.
                case "E":
                    switch  (sMod) {
                        case "0706":
                            iRet = Convert.ToInt32(ModConst.MOD_E0706);
                            break;
                        case "0806":
                        case "0807":
                            iRet = Convert.ToInt32(ModConst.MOD_E0806_07);
                            break;
                        case "0907":
                        case "0908":
                            iRet = Convert.ToInt32(ModConst.MOD_E0907_08);
                            break;
                        case "1008":
                        case "1009":
                            iRet = Convert.ToInt32(ModConst.MOD_E1008_09);
                            break;
                        case "1210":
                        case "1211":
                            iRet = Convert.ToInt32(ModConst.MOD_E1210_11);
                            break;
                        case "12XM":
                            iRet = Convert.ToInt32(ModConst.MOD_E12XM);
                            ModSingoloDoppio = 1;
                            break;
                        case "14XM":
                            iRet = Convert.ToInt32(ModConst.MOD_E14XM);
                            ModSingoloDoppio = 1;
                            break;
                        case "16XM":
                            iRet = Convert.ToInt32(ModConst.MOD_E16XM);
                            ModSingoloDoppio = 1;
                            break;
                        case "20XM":
                            iRet = Convert.ToInt32(ModConst.MOD_E20XM);
                            ModSingoloDoppio = 1;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    iRet = 0;
                    break;
            }
            return iRet;
        }
    }
}
