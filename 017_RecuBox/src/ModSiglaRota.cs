/*
 * Composes the designation code of a rotary recovery wheel from its options. TornaSiglaRota walks
 * segment indices 0 to 11, or 0 to 6 when there is no frame, and asks one private mapper per
 * segment for a short code. It joins the codes with spaces, except that the group code sticks to
 * the leading "R" and the frame type sticks to the frame material. Most mappers turn a
 * Mod_RotaConst option into letters, giving "X" or "XX" for unknown values, and several compare
 * the diameter with Mod_RotaConst.DIA_MAX_RECU. TornaSettoriRuota also reports the sector count
 * back through the caller's NumSettori.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace RecuBox
{
    internal static class ModSiglaRota
    {
        /// <summary>
        /// The result reads R&lt;group&gt; &lt;material&gt; &lt;diameter&gt; &lt;pitch&gt;
        /// &lt;sectors&gt; &lt;frame material&gt;&lt;frame type&gt;. When a frame exists it
        /// continues with &lt;drive&gt; &lt;height-width&gt; &lt;positions&gt; &lt;cabling&gt;
        /// &lt;belt&gt;. A mapper that returns "" still gets its leading space, so an empty cabling
        /// or belt code leaves a bare space in the text. NumSettori is written only in the branches
        /// of TornaSettoriRuota that compute a count; otherwise it keeps the caller's value.
        /// </summary>
        public static string TornaSiglaRota(int k_gruppo, int k_mate, double Dia, int k_passo, int kTel, int Mate_Tel, int Tel_TP, int kDrive, double AltExt, double LargExt, int PosInst, int PosMot, int PosFlussi, int kCablaggio, int kPurge, int Power_Belt, int NumRecu, int OpzSectorized, int ModoCalcolo, ref int NumSettori)
        {
            string TornaSiglaRota = default;
            string S = "";
            TornaSiglaRota = "";
            int I;
            int Ic_Max = 11;
            // Without a frame only segments 0 to 6 are emitted, so the code ends with the frame
            // type. For diameters up to DIA_MAX_RECU, SiglaTipoTelaio gives that type as "N".
            if (Operators.ConditionalCompareObjectEqual(kTel, Mod_RotaConst.NO_TELAIO, false))
                Ic_Max = 6;
            TornaSiglaRota = "R";
            int k;
            var loopTo = Ic_Max;
            for (I = 0; I <= loopTo; I++)
            {
                // k = 1 means the segment gets a leading space. Cases 0 and 6 reset it to 0 to
                // glue their code to the text before it.
                k = 1;
                switch (I)
                {
                    case 0:
                        {
                            S = ModSigla.SiglaGruppo(k_gruppo);
                            k = 0;
                            break;
                        }

                    case 1:
                        {
                            S = SiglaMateriale(k_mate, Dia);
                            break;
                        }

                    case 2:
                        {
                            // The diameter text comes from ModSigla.Stringa_QuattroChar, the same
                            // formatter TornaDimensioni uses for height and width.
                            S = ModSigla.Stringa_QuattroChar(Dia);
                            break;
                        }

                    case 3:
                        {
                            S = SiglaPasso(k_passo);
                            break;
                        }

                    case 4:
                        {
                            // NumSettori is passed on by reference, so the count chosen here
                            // reaches TornaSiglaRota's caller.
                            S = TornaSettoriRuota(OpzSectorized, Dia, ref NumSettori);
                            break;
                        }

                    case 5:
                        {
                            S = SiglaMatTelaio(Tel_TP, Mate_Tel, Dia);
                            break;
                        }

                    case 6:
                        {
                            S = SiglaTipoTelaio(OpzSectorized, Tel_TP, kTel, Dia);
                            k = 0;
                            break;
                        }

                    case 7:
                        {
                            S = SiglaDrive(kDrive);
                            break;
                        }

                    case 8:
                        {
                            S = TornaDimensioni(AltExt, LargExt);
                            break;
                        }

                    case 9:
                        {
                            S = TornaPosMotore_Flussi(PosInst, PosMot, PosFlussi, kPurge);
                            break;
                        }

                    case 10:
                        {
                            S = TornaMotoreCablato(kDrive, kCablaggio);
                            break;
                        }

                    case 11:
                        {
                            S = TornaPowerBelt(Power_Belt);
                            break;
                        }
                }

                if (k == 1)
                    S = " " + S;
                TornaSiglaRota = TornaSiglaRota + S;
            }

            // A calculation mode other than SINGOLO, or two recovery units, prefixes the whole
            // code with "2 x ", giving for example "2 x R...". OrObject evaluates both tests.
            if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectNotEqual(ModoCalcolo, ModConst.SINGOLO, false), NumRecu == 2)))
                TornaSiglaRota = "2 x " + TornaSiglaRota;
            return TornaSiglaRota;
        }

        /// <summary>
        /// Maps the belt option to "PP", "VB" or "PB". Any other value gives "", leaving only the
        /// separating space in the code.
        /// </summary>
        private static string TornaPowerBelt(int kPower)
        {
            string TornaPowerBelt = "";
            int k = kPower;
            if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.POWER_PP, false))
                TornaPowerBelt = "PP";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.POWER_VB, false))
                TornaPowerBelt = "VB";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.POWER_PB, false))
                TornaPowerBelt = "PB";
            else
                TornaPowerBelt = "";
            return TornaPowerBelt;
        }

        /// <summary>
        /// Empty unless opzCab is 1. Then the MINIMAX, EMOTRON, OJ and OJ_UL drives give "RC", and
        /// every other drive value gives "MC".
        /// </summary>
        private static string TornaMotoreCablato(int kDrive, int opzCab)
        {
            string TornaMotoreCablato = "";
            if (opzCab == 1)
            {
                int o = kDrive;
                if (Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.DU_MINIMAX, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.DU_EMOTRON, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.DU_OJ, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.DU_OJ_UL, false)))
                    TornaMotoreCablato = "RC";
                else
                    TornaMotoreCablato = "MC";
            }

            return TornaMotoreCablato;
        }

        /// <summary>
        /// Starts with "V", or "H" when Inst is 2, then appends the decimal text of PosMot and of
        /// the flow position. Without purge (purge 0), flow position 5 is written as 9 and 1 as 0.
        /// Inst 1, PosMot 2, PosFlussi 5 and purge 0 give "V29"; with purge 1 the same inputs give
        /// "V25".
        /// </summary>
        private static string TornaPosMotore_Flussi(int Inst, int PosMot, int PosFlussi, int purge)
        {
            string TornaPosMotore_Flussi = "";
            TornaPosMotore_Flussi = "V";
            if (Inst == 2)
                TornaPosMotore_Flussi = "H";
            int o = PosFlussi;
            if (purge == 0)
            {
                switch (PosFlussi)
                {
                    case 5:
                        {
                            o = 9;
                            break;
                        }

                    case 1:
                        {
                            o = 0;
                            break;
                        }

                    default:
                        {
                            o = PosFlussi;
                            break;
                        }
                }
            }

            TornaPosMotore_Flussi = TornaPosMotore_Flussi + Conversions.ToString(PosMot) + Conversions.ToString(o);
            return TornaPosMotore_Flussi;
        }

        /// <summary>
        /// Height and width are joined by "-", each formatted by ModSigla.Stringa_QuattroChar. A
        /// value of zero or below is written as "0000", so Alt 0 and Larg 0 give "0000-0000".
        /// </summary>
        private static string TornaDimensioni(double Alt, double Larg)
        {
            string TornaDimensioni = "";
            string g = "";
            if (Alt > 0d)
                TornaDimensioni = ModSigla.Stringa_QuattroChar(Alt);
            else
            {
                TornaDimensioni = "0000";
            }

            TornaDimensioni = TornaDimensioni + "-";
            if (Larg > 0d)
                g = ModSigla.Stringa_QuattroChar(Larg);
            else
            {
                g = "0000";
            }

            TornaDimensioni = TornaDimensioni + g;
            return TornaDimensioni;
        }

        /// <summary>
        /// One letter per drive constant, tested in order; a value that matches none gives "X".
        /// Drive constants also feed TornaMotoreCablato, which uses its own grouping.
        /// </summary>
        private static string SiglaDrive(int kDrive)
        {
            string SiglaDrive = "";
            int k = kDrive;
            if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_NONE, false))
                SiglaDrive = "N";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_CONST_RPM, false))
                SiglaDrive = "K";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_MINIMAX, false))
                SiglaDrive = "R";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_MOTOR_ONLY, false))
                SiglaDrive = "V";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_MONOFASE, false))
                SiglaDrive = "U";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_EMOTRON, false))
                SiglaDrive = "E";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_OJ, false))
                SiglaDrive = "J";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_MOTOR_ONLY_UL, false))
                SiglaDrive = "L";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.DU_OJ_UL, false))
                SiglaDrive = "O";
            else
                SiglaDrive = "X";
            return SiglaDrive;
        }

        /// <summary>
        /// Picks the frame-type letter. For diameters up to DIA_MAX_RECU it depends on the frame
        /// kind: "N" for no frame, "X" for any kind other than standard or TD, and for those two
        /// the sector option decides.
        /// </summary>
        private static string SiglaTipoTelaio(int OpzSet, int OpzTP, int kTel, double Dia)
        {
            string SiglaTipoTelaio = "";
            if (Operators.ConditionalCompareObjectLessEqual(Dia, Mod_RotaConst.DIA_MAX_RECU, false))
            {
                int o = kTel;
                if (Operators.ConditionalCompareObjectEqual(o, Mod_RotaConst.NO_TELAIO, false))
                    SiglaTipoTelaio = "N";
                else if (Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.TELAIO_STD, false)) || Conversions.ToBoolean(Operators.CompareObjectEqual(o, Mod_RotaConst.TELAIO_TD, false)))
                {
                    // An OpzSet up to ROTOR_SETT_NOMONTATO gives "P" when OpzTP is 1, else "R".
                    // ROTOR_SETT_MONTATO gives "W" or "U" the same way. Any other OpzSet gives
                    // "R".
                    if (Operators.ConditionalCompareObjectLessEqual(OpzSet, Mod_RotaConst.ROTOR_SETT_NOMONTATO, false))
                    {
                        if (OpzTP == 1)
                            SiglaTipoTelaio = "P";
                        else
                        {
                            SiglaTipoTelaio = "R";
                        }
                    }
                    else if (Operators.ConditionalCompareObjectEqual(OpzSet, Mod_RotaConst.ROTOR_SETT_MONTATO, false))
                    {
                        if (OpzTP == 1)
                            SiglaTipoTelaio = "W";
                        else
                        {
                            SiglaTipoTelaio = "U";
                        }
                    }
                    else
                    {
                        SiglaTipoTelaio = "R";
                    }
                }
                else
                    SiglaTipoTelaio = "X";
            }
            else if (Dia <= 3200d)
                SiglaTipoTelaio = "E";
            else if (Dia > 3200d)
                SiglaTipoTelaio = "A";
            else
            {
                SiglaTipoTelaio = "S";
            }

            return SiglaTipoTelaio;
        }

        /// <summary>
        /// Frame material: 0 gives "T" and 1 gives "V". These switch to "P" and "K" when the
        /// diameter exceeds DIA_MAX_RECU and OpzTP is 1. 2 gives "Z", 3 gives "I", and any other
        /// value "X".
        /// </summary>
        private static string SiglaMatTelaio(int OpzTP, int kMatTel, double Dia)
        {
            string SiglaMatTelaio = "";
            switch (kMatTel)
            {
                case 0:
                    {
                        SiglaMatTelaio = "T";
                        if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectGreater(Dia, Mod_RotaConst.DIA_MAX_RECU, false), OpzTP == 1)))
                            SiglaMatTelaio = "P";
                        break;
                    }

                case 1:
                    {
                        SiglaMatTelaio = "V";
                        if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectGreater(Dia, Mod_RotaConst.DIA_MAX_RECU, false), OpzTP == 1)))
                            SiglaMatTelaio = "K";
                        break;
                    }

                case 3:
                    {
                        SiglaMatTelaio = "I";
                        break;
                    }

                case 2:
                    {
                        SiglaMatTelaio = "Z";
                        break;
                    }

                default:
                    {
                        SiglaMatTelaio = "X";
                        break;
                    }
            }

            return SiglaMatTelaio;
        }

        /// <summary>
        /// Wheel material as a two-letter code. The AR material becomes "AZ" above DIA_MAX_RECU,
        /// the same code MATROTA_AZ gets, and an unknown material gives "XX".
        /// </summary>
        private static string SiglaMateriale(int kmat, double Dia)
        {
            string SiglaMateriale = "";
            int k = kmat;
            if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AL, false))
                SiglaMateriale = "AL";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AT, false))
                SiglaMateriale = "AT";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AR, false))
            {
                SiglaMateriale = "AR";
                if (Operators.ConditionalCompareObjectGreater(Dia, Mod_RotaConst.DIA_MAX_RECU, false))
                    SiglaMateriale = "AZ";
            }
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AZ, false))
                SiglaMateriale = "AZ";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AC, false))
                SiglaMateriale = "AC";
            else if (Operators.ConditionalCompareObjectEqual(k, Mod_RotaConst.MATROTA_AH, false))
                SiglaMateriale = "AH";
            else
                SiglaMateriale = "XX";
            return SiglaMateriale;
        }

        /// <summary>
        /// Pitch values 1 to 7 map to N, E, C, M, L, F and R in that order. Any other value gives
        /// the two-character "XX", unlike the single "X" of other mappers.
        /// </summary>
        private static string SiglaPasso(int kPasso)
        {
            string SiglaPasso = "";
            switch (kPasso)
            {
                case 1:
                    {
                        SiglaPasso = "N";
                        break;
                    }

                case 3:
                    {
                        SiglaPasso = "C";
                        break;
                    }

                case 2:
                    {
                        SiglaPasso = "E";
                        break;
                    }

                case 4:
                    {
                        SiglaPasso = "M";
                        break;
                    }

                case 5:
                    {
                        SiglaPasso = "L";
                        break;
                    }

                case 7:
                    {
                        SiglaPasso = "R";
                        break;
                    }

                case 6:
                    {
                        SiglaPasso = "F";
                        break;
                    }

                default:
                    {
                        SiglaPasso = "XX";
                        break;
                    }
            }

            return SiglaPasso;
        }

        /// <summary>
        /// Returns the sector text and sets NumSettori when a count is computed. Above DIA_MAX_RECU
        /// the diameter alone decides: up to 2920 gives 6, up to 3590 gives 8, and anything larger
        /// gives 12, so Dia 3000 gives "8".
        /// </summary>
        private static string TornaSettoriRuota(int OpzSet, double Dia, ref int NumSettori)
        {
            string TornaSettoriRuota = "1";
            if (Operators.ConditionalCompareObjectGreater(Dia, Mod_RotaConst.DIA_MAX_RECU, false))
            {
                if (Dia <= 2920d)
                    NumSettori = 6;
                else if (Dia <= 3590d)
                    NumSettori = 8;
                else
                {
                    NumSettori = 12;
                }

                TornaSettoriRuota = Conversions.ToString(NumSettori);
            }
            else
            {
                // Up to DIA_MAX_RECU, an OpzSet of at least ROTOR_SETT_NOMONTATO counts sectors by
                // diameter: below 1200 gives 1, up to 1951 gives 4, and larger gives 6.
                if (Operators.ConditionalCompareObjectGreaterEqual(OpzSet, Mod_RotaConst.ROTOR_SETT_NOMONTATO, false))
                {
                    if (Dia < 1200d)
                        NumSettori = 1;
                    else if (Dia <= 1951d)
                        NumSettori = 4;
                    else
                    {
                        NumSettori = 6;
                    }

                    TornaSettoriRuota = Conversions.ToString(NumSettori);
                }
                else
                {
                    // In the remaining case NumSettori is not touched. The text stays "1", or
                    // becomes "L" above 1950.
                    if (Dia > 1950d)
                        TornaSettoriRuota = "L";
                }
            }

            return TornaSettoriRuota;
        }
    }
}
