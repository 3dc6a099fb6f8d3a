/*
 * Builds the text designation of a recuperator configuration from numeric option codes.
 * TornaSiglaRecuperatore is the entry point. It first turns the total length into a per-unit
 * length according to the by-pass and connection codes. It then joins the unit code from
 * SiglaRecuperatore, the accessory code from SiglaAccessori and the by-pass code from
 * Sigla_ByPass, and ends with a connection suffix carrying the unit count. The helpers map codes
 * to letters or digits by comparing them with ModConst constants, and a code that matches nothing
 * usually gives an empty fragment. The class keeps no fields, so calls have no required order.
 */
using System;

namespace RecuBox
{
    /// <summary>
    /// Stateless helpers. The ModConst constants are reached as object and converted here, so this
    /// code does not depend on their declared numeric type.
    /// </summary>
    internal static class ModSigla
    {
        /// <summary>
        /// Compares as doubles, so an int code matches a constant stored as any convertible numeric
        /// type. A fractional constant such as 2.5 never equals an int.
        /// </summary>
        private static bool Uguale(int valore, object costante)
        {
            return valore == Convert.ToDouble(costante);
        }

        /// <summary>
        /// Gives the double value of a constant, used for the ordered comparisons (greater than,
        /// less than) on codes.
        /// </summary>
        private static double Valore(object costante)
        {
            return Convert.ToDouble(costante);
        }

        /// <summary>
        /// Converts a constant to int so it can be assigned back into int codes such as CodByPass
        /// or PosAlb. Convert.ToInt32 rounds a fractional value instead of truncating it.
        /// </summary>
        private static int Intero(object costante)
        {
            return Convert.ToInt32(costante);
        }

        /// <summary>
        /// The length part of the designation is only the four-character form of L_Tot. For
        /// example, 400 gives "0400".
        /// </summary>
        public static string Sigla_LungExt(int ModCalc, int NumRec, double L_Tot)
        {
            string sLunghezza = Stringa_QuattroChar(L_Tot);
            return sLunghezza;
        }

        /// <summary>
        /// Pads with leading zeros by magnitude: 7 gives "0007", 45 gives "0045", 999 gives "0999",
        /// and 1234 or more is returned as is. Convert.ToString follows the current culture, so a
        /// fractional value keeps its decimal separator and comes out longer than four characters,
        /// e.g. 7.5 gives "0007.5" under a culture that uses ".".
        /// </summary>
        public static string Stringa_QuattroChar(double Valo)
        {
            string sValore;
            if (Valo < 10d)
                sValore = "000" + Convert.ToString(Valo);
            else if (Valo < 100d)
                sValore = "00" + Convert.ToString(Valo);
            else if (Valo < 1000d)
                sValore = "0" + Convert.ToString(Valo);
            else
                sValore = Convert.ToString(Valo);
            return sValore;
        }

        /// <summary>
        /// Three-character form of the same padding, used for the by-pass length: 5 gives "005", 42
        /// gives "042", and 120 or more is unchanged.
        /// </summary>
        public static string Stringa_TreChar(double Valo)
        {
            string sValore;
            if (Valo < 10d)
                sValore = "00" + Convert.ToString(Valo);
            else if (Valo < 100d)
                sValore = "0" + Convert.ToString(Valo);
            else
                sValore = Convert.ToString(Valo);
            return sValore;
        }

        /// <summary>
        /// Every argument is a value copy, so the many reassignments below (L_Tot, NumApparecchi,
        /// CodByPass, PosAlb) stay local to this call. The order matters: the length is adjusted
        /// before the count is doubled, and the by-pass code is remapped before both the by-pass
        /// fragment and the connection letter read it.
        /// </summary>
        public static string TornaSiglaRecuperatore(int CodChiama, int ModDoppio, int ModCalc, int k_serie, int k_gruppo, int k_mate, int k_model, int k_temp, double L_Tot, int k_passo, int Nmoduli, int NumApparecchi, int OpzTV, int OpzXS, int OpzRF, string StrFianco, int OpzCD, int OpzCS, int OpzNS, int OpzSC, int CodByPass, double LB, int PosAlb, int SezAlb, int SporgAlb, int DiaAlb, int kMatBP, double Fia, double taglio, int TestH2O)
        {
            string sRecuperatore;
            string sAccessori;
            string sByPass = "";
            string sCollegamento = "";
            string sTipo = "";
            string sSigla;
            double LungApparecchio;

            // BF_BP removes the by-pass and side allowance of every unit from the total. With
            // L_Tot 1000, Fia 20, LB 100 and 2 units: 1000 - 240 = 760.
            if (Uguale(CodByPass, ModConst.BF_BP)) L_Tot -= (Fia + LB) * NumApparecchi;
            // BY_BP removes the by-pass lengths, then halves the rest. With L_Tot 1000, LB 100 and
            // 2 units: (1000 - 200) / 2 = 400.
            if (Uguale(CodByPass, ModConst.BY_BP)) L_Tot = (L_Tot - LB * NumApparecchi) / 2d;
            // Divides by the count before any BY_BP doubling. In the BY_BP example above this
            // gives 400 / 2 = 200 per unit. A zero count gives an infinite or NaN length rather
            // than an exception, because the division is done in double.
            LungApparecchio = L_Tot / NumApparecchi;
            // After the division, BY_BP doubles the count, so the example becomes 4 units. The
            // checked block throws OverflowException instead of wrapping if the doubled count
            // overflows int.
            if (Uguale(CodByPass, ModConst.BY_BP)) NumApparecchi = checked(NumApparecchi * 2);
            // In DUE_SERIE mode each designated unit covers two of the divided lengths, so 380
            // becomes 760.
            if (Uguale(ModCalc, ModConst.DUE_SERIE)) LungApparecchio *= 2d;
            // CodChiama 1 uses the whole adjusted total as the unit length. This discards both the
            // division and the DUE_SERIE doubling above.
            if (CodChiama == 1) LungApparecchio = L_Tot;
            // Any length that is not an exact even value, whether odd like 381 or fractional like
            // 380.5, is passed to ModServ.Round_PerDifetto. Even whole values such as 380 are
            // kept.
            if (LungApparecchio % 2d != 0d) LungApparecchio = ModServ.Round_PerDifetto(LungApparecchio);

            // Receives the possibly doubled count and the per-unit length, not the original total.
            sRecuperatore = SiglaRecuperatore(ModCalc, NumApparecchi, k_serie, k_gruppo, k_mate, k_model, k_temp, LungApparecchio, k_passo, Nmoduli, taglio);
            // Built independently of the by-pass settings; only k_serie is shared with the unit
            // part.
            sAccessori = SiglaAccessori(OpzTV, OpzXS, OpzRF, StrFianco, OpzCD, OpzCS, OpzNS, OpzSC, k_serie);

            // The test is numeric, so every code above NO_BP counts as having a by-pass. This
            // includes BF_BP and BY_BP, which are filtered out below.
            if (CodByPass > Valore(ModConst.NO_BP))
            {
                // With more than one unit, several by-pass codes are remapped to another code
                // before being encoded. The rest of this method, including the connection letter,
                // reads the remapped value.
                if (NumApparecchi > 1)
                {
                    // BC_BP becomes BP_BP with the pivot forced to POS_PB. The BP_BP test two
                    // lines below then sets the same position again.
                    if (Uguale(CodByPass, ModConst.BC_BP))
                    {
                        CodByPass = Intero(ModConst.BP_BP);
                        PosAlb = Intero(ModConst.POS_PB);
                    }
                    // BE_BP becomes BD_BP and BZ_BP becomes BS_BP. The pivot position is left
                    // unchanged.
                    if (Uguale(CodByPass, ModConst.BE_BP)) CodByPass = Intero(ModConst.BD_BP);
                    if (Uguale(CodByPass, ModConst.BZ_BP)) CodByPass = Intero(ModConst.BS_BP);
                    if (Uguale(CodByPass, ModConst.BP_BP)) PosAlb = Intero(ModConst.POS_PB);
                }
                // Only codes up to BK_BP produce a by-pass fragment. For integral constants this
                // is the same as CodByPass <= BK_BP. Larger codes leave sByPass empty.
                if (CodByPass < Valore(ModConst.BK_BP) + 1)
                {
                    // BF_BP and BY_BP affect only the length computation above and add no letters
                    // to the designation.
                    if (Uguale(CodByPass, ModConst.BF_BP) || Uguale(CodByPass, ModConst.BY_BP))
                        sByPass = "";
                    else
                        sByPass = Sigla_ByPass(k_serie, ModDoppio, CodByPass, LB, PosAlb, SezAlb, SporgAlb, DiaAlb, kMatBP);
                }
            }

            // Unit, accessories and by-pass follow in this fixed order. The accessory and by-pass
            // fragments carry their own leading spaces.
            sSigla = sRecuperatore + sAccessori + sByPass;

            // Only multi-unit configurations get a connection suffix. A single unit gets at most
            // the " T" below.
            if (NumApparecchi > 1)
            {
                // Uses the remapped code. A BZ_BP turned into BS_BP fails the strictly-greater
                // test and so ends as "X".
                if (CodByPass > Valore(ModConst.BS_BP) && !Uguale(CodByPass, ModConst.BF_BP) && !Uguale(CodByPass, ModConst.BY_BP))
                {
                    // Inside this block NumApparecchi is already greater than 1, so SINGOLO always
                    // yields "P" here.
                    if (Uguale(ModCalc, ModConst.SINGOLO))
                    {
                        if (NumApparecchi > 1) sTipo = "P";
                    }
                    else if (Uguale(ModCalc, ModConst.PARALLELO))
                        sTipo = "P";
                    else if (Uguale(ModCalc, ModConst.DUE_SERIE))
                        sTipo = "S";
                    else
                        sTipo = "X";
                }
                else
                {
                    // By-pass codes at or below BS_BP, or BF_BP and BY_BP, always give "X",
                    // whatever the calculation mode.
                    sTipo = "X";
                }
                // Letter followed by the count. For example, 4 units in PARALLELO mode with a
                // qualifying code give " P4".
                sCollegamento = " " + sTipo + NumApparecchi.ToString();
            }

            // Added regardless of the unit count, so a single unit can end with just " T".
            if (TestH2O == 1) sCollegamento += " T";
            // Trim removes the leading or trailing spaces left by empty fragments, such as a blank
            // StrFianco at the end. This happens before the connection suffix is joined, so the
            // suffix's own leading space survives.
            return sSigla.Trim(' ') + sCollegamento;
        }

        /// <summary>
        /// Joins series and group with no separator, then material, model, temperature range,
        /// four-digit length, pitch and version, each after one space. Unmatched codes leave an
        /// empty field but keep its space, so the caller's Trim matters only at the ends.
        /// </summary>
        public static string SiglaRecuperatore(int ModCalc, int NumRec, int k_serie, int k_gruppo, int k_mate, int k_model, int k_temp, double L_Tot, int k_passo, int Nmoduli, double taglio)
        {
            string sSigla;
            // A series-B model numerically above MOD_B06 with pitch PASSO_R is encoded as series A
            // with pitch PASSO_C. Its group, material, temperature and length stay as given.
            if (Uguale(k_serie, ModConst.SERIE_B) && k_model > Valore(ModConst.MOD_B06) && Uguale(k_passo, ModConst.PASSO_R))
            {
                sSigla = SiglaSerie(Intero(ModConst.SERIE_A));
                sSigla += SiglaGruppo(k_gruppo);
                sSigla = sSigla + " " + SiglaMateriale(k_mate);
                // In that case k_model is looked up in the series-A table through SiglaModelloA. A
                // value with no match there leaves the model field empty.
                sSigla = sSigla + " " + SiglaModello(Intero(ModConst.SERIE_A), k_mate, k_model, taglio);
                sSigla = sSigla + " " + SiglaCampoTemp(k_temp);
                sSigla = sSigla + " " + Sigla_LungExt(ModCalc, NumRec, L_Tot);
                sSigla = sSigla + " " + Sigla_Passo(Intero(ModConst.PASSO_C));
            }
            else
            {
                sSigla = SiglaSerie(k_serie);
                sSigla += SiglaGruppo(k_gruppo);
                sSigla = sSigla + " " + SiglaMateriale(k_mate);
                sSigla = sSigla + " " + SiglaModello(k_serie, k_mate, k_model, taglio);
                sSigla = sSigla + " " + SiglaCampoTemp(k_temp);
                sSigla = sSigla + " " + Sigla_LungExt(ModCalc, NumRec, L_Tot);
                sSigla = sSigla + " " + Sigla_Passo(k_passo);
            }
            // NumModuli 0 or less gives "1", so the version field is never empty.
            sSigla = sSigla + " " + SiglaVersione(Nmoduli);
            // The suffix is glued to the version with no space. For example, series B, GR_ITALIA,
            // MATE_AL, MOD_B07, TEMP_N, length 400, PASSO_C and 0 modules give "BI AL 07 N 0400 C
            // 1Z". The remapped PASSO_R branch never reaches this suffix.
            if (Uguale(k_serie, ModConst.SERIE_B) && !Uguale(k_passo, ModConst.PASSO_R))
            {
                if (Uguale(k_model, ModConst.MOD_B07) || Uguale(k_model, ModConst.MOD_B14)) sSigla += "Z";
            }
            return sSigla;
        }

        /// <summary>
        /// Each selected option adds a space and its two letters, in a fixed order: telecontrol,
        /// XS, RF, side, CD, CS, NS, then the SC code.
        /// </summary>
        public static string SiglaAccessori(int OpzTV, int OpzXS, int OpzRF, string StrFianco, int OpzCD, int OpzCS, int OpzNS, int OpzSC, int k_serie)
        {
            string sAccessori;
            // Computed before the other options but appended last.
            string sCodiceSC = TornaCodiceSC(k_serie, OpzSC);

            // Only one of TV, TA or TW can appear. Any other OpzTV value adds nothing.
            if (Uguale(OpzTV, ModConst.TEL_TV))
                sAccessori = " TV";
            else if (Uguale(OpzTV, ModConst.TEL_TA))
                sAccessori = " TA";
            else if (Uguale(OpzTV, ModConst.TEL_TW))
                sAccessori = " TW";
            else
                sAccessori = "";

            if (Uguale(OpzXS, ModConst.OP_SI)) sAccessori += " XS";
            if (Uguale(OpzRF, ModConst.OP_SI)) sAccessori += " RF";
            // The side string is always appended after a space, even when it is empty. This leaves
            // a trailing space that the caller's Trim removes only if nothing follows it.
            sAccessori = sAccessori + " " + StrFianco;

            // The CD option is derived only from the side string, so the OpzCD argument never
            // changes the result. For example, StrFianco "AZ" gives " AZ CD", and "AL" gives "
            // AL".
            if (StrFianco == "AZ" || StrFianco == "AR")
                OpzCD = Intero(ModConst.OP_SI);
            else
                OpzCD = Intero(ModConst.OP_NO);

            if (Uguale(OpzCD, ModConst.OP_SI)) sAccessori += " CD";
            if (Uguale(OpzCS, ModConst.OP_SI)) sAccessori += " CS";
            if (Uguale(OpzNS, ModConst.OP_SI)) sAccessori += " NS";
            // For example, TEL_TA, XS selected, StrFianco "AZ" and OpzSC 2 give " TA XS AZ CD DC".
            sAccessori += sCodiceSC;
            return sAccessori;
        }

        /// <summary>
        /// Maps the SC option to a three-character fragment with a leading space. Values outside 0
        /// to 6 give an empty string.
        /// </summary>
        public static string TornaCodiceSC(int k_serie, int OpzSC)
        {
            string sCodice = "";
            switch (OpzSC)
            {
                // Option 0 depends on the series: series F gets " SM" and every other series gets
                // " SC".
                case 0:
                    if (Uguale(k_serie, ModConst.SERIE_F))
                        sCodice = " SM";
                    else
                        sCodice = " SC";
                    break;
                // The options pair up: 1 and 4, 2 and 5, and 3 and 6 give the same codes.
                case 1:
                case 4:
                    sCodice = " SC";
                    break;
                case 2:
                case 5:
                    sCodice = " DC";
                    break;
                case 3:
                case 6:
                    sCodice = " SV";
                    break;
            }
            return sCodice;
        }

        /// <summary>
        /// The result always begins with a space, so NO_BP gives a lone " " that the caller's Trim
        /// can strip when it is at the end.
        /// </summary>
        public static string Sigla_ByPass(int k_serie, int ModDoppio, int CodByPass, double LB, int PosAlb, int SezAlb, int SporgAlb, int DiaAlb, int kMatBP)
        {
            string sParte;
            string sByPass;
            if (Uguale(CodByPass, ModConst.NO_BP))
            {
                sByPass = "";
            }
            else if (Uguale(CodByPass, ModConst.BS_BP) || Uguale(CodByPass, ModConst.BZ_BP))
            {
                // Straight by-pass types BS_BP and BZ_BP use "00" in place of the pivot letters
                // and are encoded with material index 0. The material letter therefore comes from
                // whichever ALL_ constant equals 0, or from the default "B".
                sByPass = "00";
                sParte = DescriByPass(CodByPass, 0, LB);
                sByPass += sParte;
            }
            else
            {
                // Other types give pivot position letter, then shaft characteristic letter, then
                // the type and length part. For example, position POS_PB, characteristic "D", type
                // BP_BP, material ALL_VERNICIATO and LB 150 give " BDVP150".
                sParte = TornoStrPosPerno(PosAlb);
                sByPass = sParte;
                sParte = TornoStrCarPerno(SezAlb, SporgAlb, DiaAlb);
                sByPass += sParte;
                sParte = DescriByPass(CodByPass, kMatBP, LB);
                sByPass += sParte;
            }
            return " " + sByPass;
        }

        /// <summary>
        /// Returns material letter, then type letter, then the three-digit length, e.g. "VP150". An
        /// unmatched type leaves only the material letter before the length.
        /// </summary>
        public static string DescriByPass(int CodByPass, int kMatBP, double LB)
        {
            string sTipo = "";
            string sLunghezza;

            if (Uguale(CodByPass, ModConst.BS_BP)) sTipo = "S";
            else if (Uguale(CodByPass, ModConst.BP_BP)) sTipo = "P";
            else if (Uguale(CodByPass, ModConst.BC_BP)) sTipo = "C";
            else if (Uguale(CodByPass, ModConst.BZ_BP)) sTipo = "Z";
            else if (Uguale(CodByPass, ModConst.BD_BP)) sTipo = "D";
            else if (Uguale(CodByPass, ModConst.BE_BP)) sTipo = "E";
            else if (Uguale(CodByPass, ModConst.BN_BP)) sTipo = "N";
            else if (Uguale(CodByPass, ModConst.BA_BP)) sTipo = "A";
            else if (Uguale(CodByPass, ModConst.BB_BP)) sTipo = "B";
            else if (Uguale(CodByPass, ModConst.BR_BP)) sTipo = "R";
            else if (Uguale(CodByPass, ModConst.BI_BP)) sTipo = "I";
            else if (Uguale(CodByPass, ModConst.BG_BP)) sTipo = "G";
            else if (Uguale(CodByPass, ModConst.BT_BP)) sTipo = "T";
            else if (Uguale(CodByPass, ModConst.BH_BP)) sTipo = "H";
            else if (Uguale(CodByPass, ModConst.BK_BP)) sTipo = "K";

            // The material letter is placed in front of the type with a leading space, which the
            // Trim below removes. Any unmatched material defaults to "B", the same as ALLUMINIO.
            if (Uguale(kMatBP, ModConst.ALLUMINIO)) sTipo = " B" + sTipo;
            else if (Uguale(kMatBP, ModConst.ALL_VERNICIATO)) sTipo = " V" + sTipo;
            else if (Uguale(kMatBP, ModConst.ALL_NOPP)) sTipo = " F" + sTipo;
            else if (Uguale(kMatBP, ModConst.ALL_VERNICIATO_NOPP)) sTipo = " Z" + sTipo;
            else if (Uguale(kMatBP, ModConst.ALL_ATEX)) sTipo = " A" + sTipo;
            else sTipo = " B" + sTipo;

            // A fractional LB keeps its decimals here, so the length part can be longer than three
            // characters.
            sLunghezza = Stringa_TreChar(LB);
            return sTipo.Trim(' ') + sLunghezza;
        }

        /// <summary>
        /// Any position not in the table falls back to "A", the same letter as POS_PA.
        /// </summary>
        public static string TornoStrPosPerno(int PosPerno)
        {
            string sPosizione;
            if (Uguale(PosPerno, ModConst.POS_PA)) sPosizione = "A";
            else if (Uguale(PosPerno, ModConst.POS_PB)) sPosizione = "B";
            else if (Uguale(PosPerno, ModConst.POS_PC)) sPosizione = "C";
            else if (Uguale(PosPerno, ModConst.POS_PD)) sPosizione = "D";
            else if (Uguale(PosPerno, ModConst.POS_PE)) sPosizione = "E";
            else if (Uguale(PosPerno, ModConst.POS_PF)) sPosizione = "F";
            else if (Uguale(PosPerno, ModConst.POS_PG)) sPosizione = "G";
            else if (Uguale(PosPerno, ModConst.POS_PH)) sPosizione = "H";
            else if (Uguale(PosPerno, ModConst.POS_PI)) sPosizione = "I";
            else if (Uguale(PosPerno, ModConst.POS_PL)) sPosizione = "L";
            else sPosizione = "A";
            return sPosizione;
        }

        /// <summary>
        /// Turns the shaft data into a letter via an index and back again. The callee takes the
        /// diameter before the protrusion, hence the argument swap in the call.
        /// </summary>
        public static string TornoStrCarPerno(int SezAlb, int SporgAlb, int DiaAlb)
        {
            int Indice;
            string sCaratteristica = "";
            // An index of 0, the value left for an unmatched characteristic, gives a letter only
            // if some SDS_ constant equals 0. Otherwise the result is empty.
            Indice = TornoIndex_CarAlbero(SezAlb, DiaAlb, SporgAlb);

            if (Uguale(Indice, ModConst.SDS_PA)) sCaratteristica = "A";
            else if (Uguale(Indice, ModConst.SDS_PB)) sCaratteristica = "B";
            else if (Uguale(Indice, ModConst.SDS_PC)) sCaratteristica = "C";
            else if (Uguale(Indice, ModConst.SDS_PD)) sCaratteristica = "D";
            else if (Uguale(Indice, ModConst.SDS_PE)) sCaratteristica = "E";
            else if (Uguale(Indice, ModConst.SDS_PF)) sCaratteristica = "F";
            else if (Uguale(Indice, ModConst.SDS_PG)) sCaratteristica = "G";
            else if (Uguale(Indice, ModConst.SDS_PH)) sCaratteristica = "H";
            else if (Uguale(Indice, ModConst.SDS_PM)) sCaratteristica = "M";
            else if (Uguale(Indice, ModConst.SDS_PL)) sCaratteristica = "L";
            else if (Uguale(Indice, ModConst.SDS_PN)) sCaratteristica = "N";
            else if (Uguale(Indice, ModConst.SDS_PO)) sCaratteristica = "O";
            else if (Uguale(Indice, ModConst.SDS_PP)) sCaratteristica = "P";
            else if (Uguale(Indice, ModConst.SDS_PR)) sCaratteristica = "R";
            else if (Uguale(Indice, ModConst.SDS_PS)) sCaratteristica = "S";
            return sCaratteristica;
        }

        /// <summary>
        /// Maps the characteristic letter to its SDS_ index constant. Letters without a case,
        /// including an empty string, leave the index at 0.
        /// </summary>
        public static int TornoIndex_CarAlbero(int sezAlbero, int kDiaAlbero, int kSporgAlbero)
        {
            int Indice = 0;
            string sCaratteristica = CaratteristicheAlbero(sezAlbero, kDiaAlbero, kSporgAlbero);
            switch (sCaratteristica)
            {
                case "A": Indice = Intero(ModConst.SDS_PA); break;
                case "B": Indice = Intero(ModConst.SDS_PB); break;
                case "C": Indice = Intero(ModConst.SDS_PC); break;
                case "D": Indice = Intero(ModConst.SDS_PD); break;
                case "E": Indice = Intero(ModConst.SDS_PE); break;
                case "F": Indice = Intero(ModConst.SDS_PF); break;
                case "G": Indice = Intero(ModConst.SDS_PG); break;
                case "H": Indice = Intero(ModConst.SDS_PH); break;
                case "M": Indice = Intero(ModConst.SDS_PM); break;
                case "L": Indice = Intero(ModConst.SDS_PL); break;
                case "N": Indice = Intero(ModConst.SDS_PN); break;
                case "O": Indice = Intero(ModConst.SDS_PO); break;
                case "P": Indice = Intero(ModConst.SDS_PP); break;
                case "R": Indice = Intero(ModConst.SDS_PR); break;
                case "S": Indice = Intero(ModConst.SDS_PS); break;
            }
            return Indice;
        }

        /// <summary>
        /// Square shafts use the protrusion and diameter table. Round shafts use the 12 table for
        /// DIA_12 and the 16 table for every other diameter. Any other section gives an empty
        /// string.
        /// </summary>
        public static string CaratteristicheAlbero(int sezAlbero, int kDiaAlbero, int kSporgAlbero)
        {
            string sCaratteristica = "";
            if (Uguale(sezAlbero, ModConst.P_QUADRO))
            {
                sCaratteristica = TornaSporgAlberoQuadro(kSporgAlbero, kDiaAlbero);
            }
            else if (Uguale(sezAlbero, ModConst.P_TONDO))
            {
                if (Uguale(kDiaAlbero, ModConst.DIA_12))
                    sCaratteristica = TornaSporgAlberoT12(kSporgAlbero);
                else
                    sCaratteristica = TornaSporgAlberoT16(kSporgAlbero);
            }
            return sCaratteristica;
        }

        /// <summary>
        /// Most protrusions map to one letter. Two have diameter exceptions: SPORG_P100 with DIA_08
        /// gives "P" instead of "B", and SPORG_P200 with DIA_15 gives "R" instead of "D". Unlisted
        /// protrusions give an empty string.
        /// </summary>
        public static string TornaSporgAlberoQuadro(int kSporgAlbero, int kDiaAlbero)
        {
            string sSporgenza = "";
            if (Uguale(kSporgAlbero, ModConst.SPORG_P60))
            {
                sSporgenza = "A";
            }
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P100))
            {
                sSporgenza = "B";
                if (Uguale(kDiaAlbero, ModConst.DIA_08)) sSporgenza = "P";
            }
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P150))
            {
                sSporgenza = "C";
            }
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P200))
            {
                sSporgenza = "D";
                if (Uguale(kDiaAlbero, ModConst.DIA_15)) sSporgenza = "R";
            }
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P250))
            {
                sSporgenza = "E";
            }
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P180))
            {
                sSporgenza = "S";
            }
            return sSporgenza;
        }

        /// <summary>
        /// Round 12 shafts have their own letters per protrusion. Any protrusion not listed gives
        /// an empty string.
        /// </summary>
        public static string TornaSporgAlberoT12(int kSporgAlbero)
        {
            string sSporgenza = "";
            if (Uguale(kSporgAlbero, ModConst.SPORG_P60)) sSporgenza = "F";
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P90)) sSporgenza = "N";
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P100)) sSporgenza = "G";
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P150)) sSporgenza = "H";
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P200)) sSporgenza = "I";
            else if (Uguale(kSporgAlbero, ModConst.SPORG_P250)) sSporgenza = "L";
            return sSporgenza;
        }

        /// <summary>
        /// Both branches give "M", so every round shaft that is not DIA_12 has characteristic "M"
        /// whatever its protrusion.
        /// </summary>
        public static string TornaSporgAlberoT16(int kSporgAlbero)
        {
            string sSporgenza;
            if (Uguale(kSporgAlbero, ModConst.SPORG_P100))
                sSporgenza = "M";
            else
                sSporgenza = "M";
            return sSporgenza;
        }

        /// <summary>
        /// Series D and L get a letter here but have no model table in SiglaModello, so their model
        /// field stays empty.
        /// </summary>
        public static string SiglaSerie(int k_serie)
        {
            string sSerie = "";
            if (Uguale(k_serie, ModConst.SERIE_F)) sSerie = "F";
            else if (Uguale(k_serie, ModConst.SERIE_B)) sSerie = "B";
            else if (Uguale(k_serie, ModConst.SERIE_D)) sSerie = "D";
            else if (Uguale(k_serie, ModConst.SERIE_A)) sSerie = "A";
            else if (Uguale(k_serie, ModConst.SERIE_L)) sSerie = "L";
            else if (Uguale(k_serie, ModConst.SERIE_E)) sSerie = "E";
            else if (Uguale(k_serie, ModConst.SERIE_X)) sSerie = "X";
            return sSerie;
        }

        public static string SiglaVersione(int NumModuli)
        {
            string sVersione = "1";
            if (NumModuli > 0) sVersione = NumModuli.ToString();
            return sVersione;
        }

        /// <summary>
        /// Several group codes share a letter: the two French groups give "F", the Danish ones "K",
        /// the Norwegian and Swedish ones "N" and "S", GR_GERMANIA_NEW and GR_SVIZZERA_NEW give
        /// "G", and GR_CANADA_EURO gives "C". A code that matches nothing gives an empty string.
        /// </summary>
        public static string SiglaGruppo(int k_gruppo)
        {
            string sGruppo = "";
            if (Uguale(k_gruppo, ModConst.GR_ITALIA)) sGruppo = "I";
            else if (Uguale(k_gruppo, ModConst.GR_INGHILTERRA)) sGruppo = "U";
            else if (Uguale(k_gruppo, ModConst.GR_CANADA)) sGruppo = "C";
            else if (Uguale(k_gruppo, ModConst.GR_GERMANIA)) sGruppo = "G";
            else if (Uguale(k_gruppo, ModConst.GR_AUSTRIA)) sGruppo = "A";
            else if (Uguale(k_gruppo, ModConst.GR_SVIZZERA)) sGruppo = "H";
            else if (Uguale(k_gruppo, ModConst.GR_FRANCIA_PD) || Uguale(k_gruppo, ModConst.GR_FRANCIA_SOLVIRIA)) sGruppo = "F";
            else if (Uguale(k_gruppo, ModConst.GR_DANIMARCA) || Uguale(k_gruppo, ModConst.GR_DANIMARCA_EURO)) sGruppo = "K";
            else if (Uguale(k_gruppo, ModConst.GR_NORVEGIA_AGENTE) || Uguale(k_gruppo, ModConst.GR_NORVEGIA_CLIENTI) || Uguale(k_gruppo, ModConst.GR_NORVEGIA_EURO)) sGruppo = "N";
            else if (Uguale(k_gruppo, ModConst.GR_SVEZIA_AGENTE) || Uguale(k_gruppo, ModConst.GR_SVEZIA_CLIENTI) || Uguale(k_gruppo, ModConst.GR_SVEZIA_EURO)) sGruppo = "S";
            else if (Uguale(k_gruppo, ModConst.GR_FINLANDIA)) sGruppo = "D";
            else if (Uguale(k_gruppo, ModConst.GR_OLANDA)) sGruppo = "O";
            else if (Uguale(k_gruppo, ModConst.GR_SPAGNA)) sGruppo = "E";
            else if (Uguale(k_gruppo, ModConst.GR_GERMANIA_NEW) || Uguale(k_gruppo, ModConst.GR_SVIZZERA_NEW)) sGruppo = "G";
            else if (Uguale(k_gruppo, ModConst.GR_CANADA_EURO)) sGruppo = "C";
            else if (Uguale(k_gruppo, ModConst.GR_POLONIA)) sGruppo = "W";
            else if (Uguale(k_gruppo, ModConst.GR_TURCHIA)) sGruppo = "T";
            else if (Uguale(k_gruppo, ModConst.GR_NEW_ENGLAND)) sGruppo = "M";
            else if (Uguale(k_gruppo, ModConst.GR_IRELAND)) sGruppo = "R";
            else if (Uguale(k_gruppo, ModConst.GR_TURCHIA_NEW)) sGruppo = "Q";
            else if (Uguale(k_gruppo, ModConst.GR_RUSSIA)) sGruppo = "Z";
            return sGruppo;
        }

        /// <summary>
        /// Only three materials are encoded. Any other k_mate leaves the material field empty.
        /// </summary>
        public static string SiglaMateriale(int k_mate)
        {
            string sMateriale = "";
            if (Uguale(k_mate, ModConst.MATE_AL)) sMateriale = "AL";
            else if (Uguale(k_mate, ModConst.MATE_AC)) sMateriale = "AC";
            else if (Uguale(k_mate, ModConst.MATE_AB)) sMateriale = "AB";
            return sMateriale;
        }

        /// <summary>
        /// Each series has its own model table. k_serie picks which table reads k_model, so the
        /// same k_model can give different digits for different series.
        /// </summary>
        public static string SiglaModello(int k_serie, int k_mate, int k_model, double taglio)
        {
            string sModello = "";
            if (Uguale(k_serie, ModConst.SERIE_F)) sModello = SiglaModelloF(k_model);
            else if (Uguale(k_serie, ModConst.SERIE_B)) sModello = SiglaModelloB(k_model);
            else if (Uguale(k_serie, ModConst.SERIE_A)) sModello = SiglaModelloA(k_model);
            else if (Uguale(k_serie, ModConst.SERIE_E)) sModello = SiglaModelloE(k_model, taglio);
            else if (Uguale(k_serie, ModConst.SERIE_X)) sModello = SiglaModelloX(k_model);
            return sModello;
        }

        /// <summary>
        /// Two-digit model codes for series F. An unmatched model gives an empty string.
        /// </summary>
        public static string SiglaModelloF(int k_model)
        {
            string sModello = "";
            if (Uguale(k_model, ModConst.MOD_F04)) sModello = "04";
            else if (Uguale(k_model, ModConst.MOD_F05)) sModello = "05";
            else if (Uguale(k_model, ModConst.MOD_F06)) sModello = "06";
            else if (Uguale(k_model, ModConst.MOD_F07)) sModello = "07";
            else if (Uguale(k_model, ModConst.MOD_F08)) sModello = "08";
            else if (Uguale(k_model, ModConst.MOD_F09)) sModello = "09";
            else if (Uguale(k_model, ModConst.MOD_F10)) sModello = "10";
            else if (Uguale(k_model, ModConst.MOD_F12)) sModello = "12";
            else if (Uguale(k_model, ModConst.MOD_F14)) sModello = "14";
            else if (Uguale(k_model, ModConst.MOD_F16)) sModello = "16";
            else if (Uguale(k_model, ModConst.MOD_F18)) sModello = "18";
            else if (Uguale(k_model, ModConst.MOD_F20)) sModello = "20";
            else if (Uguale(k_model, ModConst.MOD_F24)) sModello = "24";
            else if (Uguale(k_model, ModConst.MOD_F27)) sModello = "27";
            else if (Uguale(k_model, ModConst.MOD_F30)) sModello = "30";
            else if (Uguale(k_model, ModConst.MOD_F36)) sModello = "36";
            return sModello;
        }

        /// <summary>
        /// The half-size models MOD_B75 and MOD_B85 are encoded as "75" and "85", sitting between
        /// "07"/"08" and "08"/"09" in the lookup order.
        /// </summary>
        public static string SiglaModelloB(int k_model)
        {
            string sModello = "";
            if (Uguale(k_model, ModConst.MOD_B01)) sModello = "01";
            else if (Uguale(k_model, ModConst.MOD_B02)) sModello = "02";
            else if (Uguale(k_model, ModConst.MOD_B03)) sModello = "03";
            else if (Uguale(k_model, ModConst.MOD_B04)) sModello = "04";
            else if (Uguale(k_model, ModConst.MOD_B05)) sModello = "05";
            else if (Uguale(k_model, ModConst.MOD_B06)) sModello = "06";
            else if (Uguale(k_model, ModConst.MOD_B07)) sModello = "07";
            else if (Uguale(k_model, ModConst.MOD_B75)) sModello = "75";
            else if (Uguale(k_model, ModConst.MOD_B08)) sModello = "08";
            else if (Uguale(k_model, ModConst.MOD_B85)) sModello = "85";
            else if (Uguale(k_model, ModConst.MOD_B09)) sModello = "09";
            else if (Uguale(k_model, ModConst.MOD_B10)) sModello = "10";
            else if (Uguale(k_model, ModConst.MOD_B12)) sModello = "12";
            else if (Uguale(k_model, ModConst.MOD_B14)) sModello = "14";
            else if (Uguale(k_model, ModConst.MOD_B15)) sModello = "15";
            else if (Uguale(k_model, ModConst.MOD_B16)) sModello = "16";
            else if (Uguale(k_model, ModConst.MOD_B17)) sModello = "17";
            else if (Uguale(k_model, ModConst.MOD_B18)) sModello = "18";
            else if (Uguale(k_model, ModConst.MOD_B20)) sModello = "20";
            else if (Uguale(k_model, ModConst.MOD_B24)) sModello = "24";
            return sModello;
        }

        /// <summary>
        /// Two-digit model codes for series X. An unmatched model gives an empty string.
        /// </summary>
        public static string SiglaModelloX(int k_model)
        {
            string sModello = "";
            if (Uguale(k_model, ModConst.MOD_X07)) sModello = "07";
            else if (Uguale(k_model, ModConst.MOD_X08)) sModello = "08";
            else if (Uguale(k_model, ModConst.MOD_X09)) sModello = "09";
            else if (Uguale(k_model, ModConst.MOD_X10)) sModello = "10";
            else if (Uguale(k_model, ModConst.MOD_X11)) sModello = "11";
            else if (Uguale(k_model, ModConst.MOD_X12)) sModello = "12";
            else if (Uguale(k_model, ModConst.MOD_X14)) sModello = "14";
            else if (Uguale(k_model, ModConst.MOD_X16)) sModello = "16";
            else if (Uguale(k_model, ModConst.MOD_X18)) sModello = "18";
            else if (Uguale(k_model, ModConst.MOD_X20)) sModello = "20";
            else if (Uguale(k_model, ModConst.MOD_X22)) sModello = "22";
            else if (Uguale(k_model, ModConst.MOD_X24)) sModello = "24";
            return sModello;
        }

        /// <summary>
        /// Also used for series-B models that SiglaRecuperatore re-encodes as series A.
        /// </summary>
        public static string SiglaModelloA(int k_model)
        {
            string sModello = "";
            if (Uguale(k_model, ModConst.MOD_A03)) sModello = "03";
            else if (Uguale(k_model, ModConst.MOD_A04)) sModello = "04";
            else if (Uguale(k_model, ModConst.MOD_A05)) sModello = "05";
            else if (Uguale(k_model, ModConst.MOD_A06)) sModello = "06";
            else if (Uguale(k_model, ModConst.MOD_A07)) sModello = "07";
            else if (Uguale(k_model, ModConst.MOD_A75)) sModello = "75";
            else if (Uguale(k_model, ModConst.MOD_A08)) sModello = "08";
            else if (Uguale(k_model, ModConst.MOD_A85)) sModello = "85";
            else if (Uguale(k_model, ModConst.MOD_A09)) sModello = "09";
            else if (Uguale(k_model, ModConst.MOD_A10)) sModello = "10";
            else if (Uguale(k_model, ModConst.MOD_A12)) sModello = "12";
            else if (Uguale(k_model, ModConst.MOD_A14)) sModello = "14";
            else if (Uguale(k_model, ModConst.MOD_A15)) sModello = "15";
            else if (Uguale(k_model, ModConst.MOD_A16)) sModello = "16";
            else if (Uguale(k_model, ModConst.MOD_A17)) sModello = "17";
            else if (Uguale(k_model, ModConst.MOD_A18)) sModello = "18";
            else if (Uguale(k_model, ModConst.MOD_A20)) sModello = "20";
            else if (Uguale(k_model, ModConst.MOD_A24)) sModello = "24";
            return sModello;
        }

        /// <summary>
        /// Returns a four-character code. The paired models choose their variant by taglio: above
        /// 200 gives the first form, so taglio 250 with MOD_E0806_07 gives "0806", and 200 or less
        /// gives "0807". The MOD_B14 constant is matched here and gives "1413".
        /// </summary>
        public static string SiglaModelloE(int k_model, double taglio)
        {
            string sModello = "";
            if (Uguale(k_model, ModConst.MOD_E0706))
            {
                sModello = "0706";
            }
            else if (Uguale(k_model, ModConst.MOD_E0806_07))
            {
                if (taglio > 200d) sModello = "0806"; else sModello = "0807";
            }
            else if (Uguale(k_model, ModConst.MOD_E0907_08))
            {
                if (taglio > 200d) sModello = "0907"; else sModello = "0908";
            }
            else if (Uguale(k_model, ModConst.MOD_E1008_09))
            {
                if (taglio > 200d) sModello = "1008"; else sModello = "1009";
            }
            else if (Uguale(k_model, ModConst.MOD_E1210_11))
            {
                if (taglio > 200d) sModello = "1210"; else sModello = "1211";
            }
            else if (Uguale(k_model, ModConst.MOD_B14))
            {
                sModello = "1413";
            }
            else if (Uguale(k_model, ModConst.MOD_E12XM))
            {
                sModello = "12XM";
            }
            else if (Uguale(k_model, ModConst.MOD_E14XM))
            {
                sModello = "14XM";
            }
            else if (Uguale(k_model, ModConst.MOD_E16XM))
            {
                sModello = "16XM";
            }
            else if (Uguale(k_model, ModConst.MOD_E20XM))
            {
                sModello = "20XM";
            }
            return sModello;
        }

        /// <summary>
        /// Several pitch constants use letters that differ from their names: PASSO_CC gives "N",
        /// PASSO_CCC "S", PASSO_LL "W" and PASSO_LLL "F". An unmatched pitch gives an empty string.
        /// </summary>
        public static string Sigla_Passo(int P)
        {
            string sPasso = "";
            if (Uguale(P, ModConst.PASSO_C)) sPasso = "C";
            else if (Uguale(P, ModConst.PASSO_M)) sPasso = "M";
            else if (Uguale(P, ModConst.PASSO_L)) sPasso = "L";
            else if (Uguale(P, ModConst.PASSO_CC)) sPasso = "N";
            else if (Uguale(P, ModConst.PASSO_CCC)) sPasso = "S";
            else if (Uguale(P, ModConst.PASSO_LL)) sPasso = "W";
            else if (Uguale(P, ModConst.PASSO_LLL)) sPasso = "F";
            else if (Uguale(P, ModConst.PASSO_R)) sPasso = "R";
            else if (Uguale(P, ModConst.PASSO_U)) sPasso = "U";
            else if (Uguale(P, ModConst.PASSO_T)) sPasso = "T";
            else if (Uguale(P, ModConst.PASSO_X)) sPasso = "X";
            else if (Uguale(P, ModConst.PASSO_E)) sPasso = "E";
            return sPasso;
        }

        /// <summary>
        /// Single-letter temperature range. An unmatched code leaves the field empty.
        /// </summary>
        public static string SiglaCampoTemp(int k_temp)
        {
            string sTemperatura = "";
            if (Uguale(k_temp, ModConst.TEMP_N)) sTemperatura = "N";
            else if (Uguale(k_temp, ModConst.TEMP_D)) sTemperatura = "D";
            else if (Uguale(k_temp, ModConst.TEMP_V)) sTemperatura = "V";
            else if (Uguale(k_temp, ModConst.TEMP_X)) sTemperatura = "X";
            return sTemperatura;
        }
    }
}
