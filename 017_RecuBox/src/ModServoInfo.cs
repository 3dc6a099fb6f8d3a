/*
 * Produces the certification payload strings for a quoted unit and decides which AHRI label
 * applies. TornaStringaComposta and TornaStringaCompostaRota build a fixed certification list, add
 * an optional HY code from TornaHY and the caller's AHRI string, and wrap the list with the
 * currency name in a small JSON object. TornaAHRI reads the shared ModInterfaccia.dataInp inputs
 * and runs Check_AHRI on the exhaust and renewal inlet conditions of the first calculation and,
 * when needed, the second. It returns "AHRI1", "AHRI2" or "". Check_AHRI relies on the
 * psychrometric helpers at the end, where B_WBdaUR searches for the wet bulb through B_EntalpiaWB
 * and B_XdaWB.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace RecuBox
{
    internal static class ModServoInfo
    {
        /// <summary>
        /// Builds the wheel variant of the payload: the fixed list, then StrAHRI only when it is
        /// non-empty. For StrAHRI "AHRI1" the certifications value is "EUROVENT_AARE,TUV,AHRI1",
        /// and for an empty StrAHRI it ends at ",TUV". The currency name comes from
        /// ModServ.NomeValutaCPQ and is inserted as returned.
        /// </summary>
        public static string TornaStringaCompostaRota(int CodVAluta, string StrAHRI)
        {
            string TornaStringaCompostaRota = default;
            string Stringa = "";
            string S;
            string Valuta = ModServ.NomeValutaCPQ(CodVAluta);
            {
                S = "EUROVENT_AARE";
                Stringa += S;
                S = ",TUV";
                Stringa += S;
            }

            // The leading comma joins the code to the list. A binary comparison against "" skips
            // only an empty value, and VB string comparison treats null as empty, so null is
            // skipped as well.
            if (Operators.CompareString(StrAHRI, "", false) != 0)
            {
                S = "," + StrAHRI;
                Stringa += S;
            }

            string Cert = Stringa;
            TornaStringaCompostaRota = "{\"currency\": \"" + Valuta + "\", \"certifications\": \"" + Cert + "\"}";
            return TornaStringaCompostaRota;
        }

        /// <summary>
        /// Same payload as TornaStringaCompostaRota, with a different first code and an optional
        /// ",HY_REC_P" placed between ",TUV" and the AHRI string. With HY true and StrAHRI "AHRI2"
        /// the list is "EUROVENTT_AAHE,TUV,HY_REC_P,AHRI2".
        /// </summary>
        public static string TornaStringaComposta(int CodVAluta, int kSerie, int Tel_TV, int OpzSig, string StrAHRI)
        {
            string TornaStringaComposta = default;
            string Stringa = "";
            string S;
            string Valuta = ModServ.NomeValutaCPQ(CodVAluta);
            {
                S = "EUROVENTT_AAHE";
                Stringa += S;
                S = ",TUV";
                Stringa += S;
            }

            bool Iny;
            // Arguments are passed by position: kSerie fills TornaHY's Tel_TV, Tel_TV fills Fia
            // and OpzSig fills RangeTemp.
            Iny = TornaHY(kSerie, Tel_TV, OpzSig);
            if (Iny == true)
            {
                S = ",HY_REC_P";
                Stringa += S;
            }

            if (Operators.CompareString(StrAHRI, "", false) != 0)
            {
                S = "," + StrAHRI;
                Stringa += S;
            }

            string Cert = Stringa;
            TornaStringaComposta = "{\"currency\": \"" + Valuta + "\", \"certifications\": \"" + Cert + "\"}";
            return TornaStringaComposta;
        }

        /// <summary>
        /// True only when both conditions hold: Tel_TV is 1 or Fia equals ModConst.k_FIANCO_AZ, and
        /// RangeTemp equals ModConst.TEMP_N. The tests go through late-bound VB operators on boxed
        /// values. Any exception they raise is recorded in ProjectData and turned into false.
        /// </summary>
        public static bool TornaHY(int Tel_TV, int Fia, int RangeTemp)
        {
            bool TornaHY;
            bool HY = false;
            try
            {
                if (Conversions.ToBoolean(Operators.OrObject(Tel_TV == 1, Operators.CompareObjectEqual(Fia, ModConst.k_FIANCO_AZ, false))))
                {
                    if (Operators.ConditionalCompareObjectEqual(RangeTemp, ModConst.TEMP_N, false))
                        HY = true;
                }

                TornaHY = HY;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                var ex1 = ex;
                TornaHY = false;
                ProjectData.ClearProjectError();
            }

            return TornaHY;
        }

        /// <summary>
        /// Returns "" when dataInp.UtenteUsa is 0. Otherwise the answer starts as "AHRI2" and
        /// becomes "AHRI1" when both inlet states of one calculation pass Check_AHRI. The first
        /// calculation is enough only when dataInp.NoCalSecond is 0. If NoCalSecond is non-zero, or
        /// the first renewal check fails, the second calculation is tried. If the first exhaust
        /// check fails, "AHRI2" stays and the second calculation is never tried.
        /// </summary>
        public static string TornaAHRI()
        {
            string TornaAHRI = "";
            var Check1_OK = default(bool);
            var Check2_OK = default(bool);
            bool inOk;
            Check1_OK = false;
            Check2_OK = false;
            inOk = false;
            double qAr = default, qAe = default;
            if (ModInterfaccia.dataInp.UtenteUsa != 0)
            {
                TornaAHRI = "AHRI2";
                {
                    var withBlock = ModInterfaccia.dataInp;
                    // qAr and qAe are passed by reference to AdeguoPortataStd for the first
                    // calculation, then used as the flow pair in both checks of that calculation.
                    ModServ.AdeguoPortataStd(Conversions.ToInteger(ModConst.PRIMO_CALCOLO), withBlock.iPmmHg, ref qAr, ref qAe);
                    inOk = Check_AHRI(withBlock.TempAriaEspulsaIN, withBlock.UmidRelEspulsaIN, qAr, qAe, withBlock.iPmmHg);
                }

                if (inOk == true)
                {
                    {
                        var withBlock1 = ModInterfaccia.dataInp;
                        Check2_OK = Check_AHRI(withBlock1.TempAriaRinnovoIN, withBlock1.UmidRelRinnovoIN, qAr, qAe, withBlock1.iPmmHg);
                    }

                    // The & evaluates both sides. With NoCalSecond non-zero, even a passing first
                    // calculation is not enough and the second one decides.
                    if (Check2_OK == true & ModInterfaccia.dataInp.NoCalSecond == 0)
                        TornaAHRI = "AHRI1";
                    else
                    {
                        {
                            var withBlock = ModInterfaccia.dataInp;
                            // The flows are requested again for the second calculation before its
                            // checks, replacing the first-calculation values.
                            ModServ.AdeguoPortataStd(Conversions.ToInteger(ModConst.SECONDO_CALCOLO), withBlock.iPmmHg, ref qAr, ref qAe);
                            inOk = Check_AHRI(withBlock.SecondTempAriaEspulsaIN, withBlock.SecondUmidRelEspulsaIN, qAr, qAe, withBlock.iPmmHg);
                        }

                        if (inOk == true)
                        {
                            {
                                var withBlock1 = ModInterfaccia.dataInp;
                                Check1_OK = Check_AHRI(withBlock1.SecondTempAriaRinnovoIN, withBlock1.SecondUmidRelRinnovoIN, qAr, qAe, withBlock1.iPmmHg);
                            }

                            if (Check1_OK == true)
                                TornaAHRI = "AHRI1";
                        }
                    }
                }
            }

            return TornaAHRI;
        }

        /// <summary>
        /// Validates one inlet state against fixed limits: T from 1.67 to 48.9, UR (a percentage)
        /// up to 95, wet bulb up to 26.7, humidity ratio at least 0.0014, and flow ratio Qar/Qae
        /// from 0.8 to 1.25. Patm is divided by 760 and UR by 100 before the psychrometric calls.
        /// Any exception gives false.
        /// </summary>
        public static bool Check_AHRI(double T, double UR, double Qar, double Qae, double Patm)
        {
            bool Check_AHRI;
            try
            {
                bool OkAHRI;
                double xo, WB, Entalp, QArOut;
                OkAHRI = true;
                xo = 0.0d;
                WB = 0.0d;
                Entalp = 0.0d;
                QArOut = 0.0d;
                xo = ModServ.B_Calc_X(Patm / 760d, T, UR / 100.0d);
                Entalp = B_EntalpiaX(T, xo);
                WB = B_WBdaUR(Patm / 760d, T, Entalp);
                // Double division does not throw: a Qae of 0 with a positive Qar gives positive
                // infinity, which fails the 1.25 limit. Qar 1100 with Qae 1000 gives 1.1 and
                // passes; 1300 with 1000 gives 1.3 and fails.
                QArOut = Qar / Qae;
                if (T < 1.67d | T > 48.9d | UR > 95 | WB > 26.7d | xo < 0.0014d | QArOut > 1.25d | QArOut < 0.8d)
                    OkAHRI = false;
                else
                {
                    OkAHRI = true;
                }

                Check_AHRI = OkAHRI;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                var ex1 = ex;
                Check_AHRI = false;
                ProjectData.ClearProjectError();
            }

            return Check_AHRI;
        }

        /// <summary>
        /// Finds the wet bulb whose enthalpy, from B_EntalpiaWB, matches HJ by stepping down from
        /// the dry bulb. The step shrinks tenfold on each of six passes. Each pass tries up to ten
        /// points, stops at the first point whose enthalpy falls below HJ, then backs up one step
        /// before refining. For DB 20 the first step is (20+100)*0.1 = 12 and the last is 0.00012.
        /// </summary>
        public static double B_WBdaUR(double Pat, double DB, double HJ)
        {
            double s;
            int I, k;
            double P, L;
            double WB = DB;
            s = Math.Abs(DB) + 100d;
            for (I = 1; I <= 6; I++)
            {
                s = s * 0.1d;
                for (k = 1; k <= 10; k++)
                {
                    WB = WB - s;
                    P = ModServ.B_PressioneVapore(WB);
                    // Points whose vapour pressure is not below Pat are passed over, which keeps
                    // Pat - wB positive in B_XdaWB.
                    if (P < Pat)
                    {
                        L = B_EntalpiaWB(Pat, DB, WB);
                        if (L < HJ)
                        {
                            break;
                        }
                    }
                }

                WB = WB + s;
            }

            // After the last pass WB sits one final step above the lowest point tried, so
            // subtracting s returns that point.
            return WB - s;
        }

        /// <summary>
        /// Enthalpy at dry bulb DB for the humidity ratio that B_XdaWB derives from the wet bulb.
        /// It is combined the same way as in B_EntalpiaX.
        /// </summary>
        public static double B_EntalpiaWB(double Pat, double DB, double WB)
        {
            double B_EntalpiaWB;
            double x, HDB, HLDB;
            x = B_XdaWB(Pat, DB, WB);
            HDB = B_EntalpiaAria(DB);
            HLDB = B_EntalpiaAcqua(DB);
            B_EntalpiaWB = HDB + x * HLDB;
            return B_EntalpiaWB;
        }

        /// <summary>
        /// Moist-air enthalpy is 0.24*TS plus X times the vapour term 0.435*TS + 597.35. For TS 20
        /// and X 0.01 that is 4.8 + 0.01*606.05 = 10.8605.
        /// </summary>
        public static double B_EntalpiaX(double TS, double X)
        {
            double B_EntalpiaX;
            double Hv, Hl;
            Hv = B_EntalpiaAria(TS);
            Hl = B_EntalpiaAcqua(TS);
            B_EntalpiaX = Hv + X * Hl;
            return B_EntalpiaX;
        }

        public static double B_EntalpiaAria(double TS)
        {
            double B_EntalpiaAria;
            B_EntalpiaAria = 0.24d * TS;
            return B_EntalpiaAria;
        }

        public static double B_EntalpiaAcqua(double T)
        {
            double B_EntalpiaAcqua;
            B_EntalpiaAcqua = 0.435d * T + 597.35d;
            return B_EntalpiaAcqua;
        }

        /// <summary>
        /// Humidity ratio from dry and wet bulb. cerca is 0.622*pw/(Pat-pw), with pw taken from
        /// ModServ.B_PressioneVapore at WB, so Pat must be in that function's pressure unit. The
        /// result is (cerca*(Hlwb-HWB) - (HDB-Hv)) / (HLDB-HWB).
        /// </summary>
        public static double B_XdaWB(double Pat, double DB, double WB)
        {
            double B_XdaWB;
            double dB, wB, cerca;
            dB = ModServ.B_PressioneVapore(DB);
            wB = ModServ.B_PressioneVapore(WB);
            cerca = 0.622d * wB / (Pat - wB);
            double HDB = B_EntalpiaAria(DB);
            double HLDB = B_EntalpiaAcqua(DB);
            double Hv = B_EntalpiaAria(WB);
            double Hlwb = B_EntalpiaAcqua(WB);
            double HWB = 0.99967d * WB + 0.06451d;
            B_XdaWB = cerca * (Hlwb - HWB) / (HLDB - HWB) - (HDB - Hv) / (HLDB - HWB);
            return B_XdaWB;
        }
    }
}
