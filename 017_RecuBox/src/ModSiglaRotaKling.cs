/*
 * Composes a second designation code, starting "RR", from twenty numeric fields held in one row of
 * a matrix. TornaSiglaRotaKling reads columns 0 to 19 of row kCalc in order and turns each into a
 * text piece. Small option numbers go through private mappers that return letters, columns 3 to 8
 * are written as numbers, and several columns hold character codes that TornaNumeroToChAscii turns
 * into digits. Most pieces end with "-" or "/", and the mappers return "X" for option values they
 * do not recognise.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace RecuBox
{
    internal static class ModSiglaRotaKling
    {
        /// <summary>
        /// Mtx needs at least 20 columns and kCalc must be a valid row index, or the array access
        /// throws. Columns 2, 10, 16, 18 and 19 add no separator, so column 2's "B" or "E" joins
        /// column 3's number, and so on. A row starting 1, 2, 1, 600 gives "RRU-K-B600-".
        /// </summary>
        public static string TornaSiglaRotaKling(int kCalc, double[,] Mtx)
        {
            string TornaSiglaRotaKling = default, Sg = default;
            var Trt = "-";
            var Tsl = "/";
            Sg = "";

            var S = "";
            TornaSiglaRotaKling = "RR";
            int I = 0;
            do
            {
                switch (I)
                {
                    case 0:
                        {
                            Sg = Torna_HT(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 1:
                        {
                            Sg = Torna_WT(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 2:
                        {
                            Sg = "B";
                            // Math.Round uses banker's rounding, so 2.5 rounds to 2 and gives "E".
                            // The checked cast throws OverflowException for NaN or values outside
                            // the int range, and every option mapper below converts the same way.
                            if (checked((int)Math.Round(Mtx[kCalc, I])) == 2) Sg = "E";
                            break;
                        }

                    case 3:
                        {
                            // Columns 3 to 7 are written with Conversions.ToString, so fractional
                            // values keep their decimals. Columns 3, 6 and 7 end with "-", and
                            // columns 4 and 5 with "/".
                            Sg = Conversions.ToString(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 4:
                        {
                            Sg = Conversions.ToString(Mtx[kCalc, I]) + Tsl;
                            break;
                        }

                    case 5:
                        {
                            Sg = Conversions.ToString(Mtx[kCalc, I]) + Tsl;
                            break;
                        }

                    case 6:
                        {
                            Sg = Conversions.ToString(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 7:
                        {
                            Sg = Conversions.ToString(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 8:
                        {
                            // Column 8 gets an "E" prefix and a "/" suffix, so 3 gives "E3/".
                            Sg = "E" + Conversions.ToString(Mtx[kCalc, I]) + Tsl;
                            break;
                        }

                    case 9:
                        {
                            // Columns 9 and 11 hold character codes. A value outside 48 to 57
                            // gives "", leaving only the "-".
                            S = TornaNumeroToChAscii(Mtx[kCalc, I]);
                            Sg = S + Trt;
                            break;
                        }

                    case 10:
                        {
                            // Column 10 has no separator, so its "I" piece runs straight into
                            // column 11's digit.
                            Sg = Torna_IN(Mtx[kCalc, I]);
                            break;
                        }

                    case 11:
                        {
                            S = TornaNumeroToChAscii(Mtx[kCalc, I]);
                            Sg = S + Trt;
                            break;
                        }

                    case 12:
                        {
                            Sg = Torna_PS(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 13:
                        {
                            // Columns 13 to 15 are also character codes, prefixed with "S", "R"
                            // and "T", so 49 in column 13 gives "S1-".
                            Sg = "S" + TornaNumeroToChAscii(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 14:
                        {
                            Sg = "R" + TornaNumeroToChAscii(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 15:
                        {
                            Sg = "T" + TornaNumeroToChAscii(Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 16:
                        {
                            // Columns 16 and 17 form one drive piece: the values 1 and 2 give "DG"
                            // + "V" + "-" = "DGV-".
                            Sg = Torna_Drive(0, Mtx[kCalc, I]);
                            break;
                        }

                    case 17:
                        {
                            Sg = Torna_Drive(1, Mtx[kCalc, I]) + Trt;
                            break;
                        }

                    case 18:
                        {
                            // Columns 18 and 19 form the cabling piece that ends the code, with no
                            // trailing separator: 1 and 1 give "C1G".
                            Sg = Torna_Cabling(0, Mtx[kCalc, I]);
                            break;
                        }

                    case 19:
                        {
                            Sg = Torna_Cabling(1, Mtx[kCalc, I]);
                            break;
                        }
                }

                TornaSiglaRotaKling = TornaSiglaRotaKling + Sg;
                I = checked(I + 1);
            }
            while (I <= 19);
            return TornaSiglaRotaKling;
        }

        /// <summary>
        /// Maps exact character codes 48 to 57 to the digits "0" to "9", so 53 gives "5". Any other
        /// value, including 5 or 53.4, gives "" because the tests use exact double equality.
        /// </summary>
        private static string TornaNumeroToChAscii(double k)
        {
            string TornaNumeroToChAscii = "";
            double o = k;
            var isCodeOfZero = o == 48d;
            if (isCodeOfZero == true)
                TornaNumeroToChAscii = "0";
            else if (o == 49d)
                TornaNumeroToChAscii = "1";
            else if (o == 50d)
                TornaNumeroToChAscii = "2";
            else if (o == 51d)
                TornaNumeroToChAscii = "3";
            else if (o == 52d)
                TornaNumeroToChAscii = "4";
            else if (o == 53d)
                TornaNumeroToChAscii = "5";
            else if (o == 54d)
                TornaNumeroToChAscii = "6";
            else if (o == 55d)
                TornaNumeroToChAscii = "7";
            else if (o == 56d)
                TornaNumeroToChAscii = "8";
            else if (o == 57d)
                TornaNumeroToChAscii = "9";
            return TornaNumeroToChAscii;
        }

        /// <summary>
        /// With kChiama 0, builds "C" plus 0, 1, P or L for values 0 to 3. Any other kChiama gives
        /// the second code: "0" or "G" for values 0 or 1. An unknown value replaces the whole piece
        /// with "X", not "CX".
        /// </summary>
        private static string Torna_Cabling(int kChiama, double k)
        {
            string Torna_Cabling = "";
            if (kChiama == 0)
            {
                Torna_Cabling = "C";
                switch (checked((int)Math.Round(k)))
                {
                    case 0:
                        {
                            Torna_Cabling = Torna_Cabling + "0";
                            break;
                        }

                    case 1:
                        {
                            Torna_Cabling = Torna_Cabling + "1";
                            break;
                        }

                    case 2:
                        {
                            Torna_Cabling = Torna_Cabling + "P";
                            break;
                        }

                    case 3:
                        {
                            Torna_Cabling = Torna_Cabling + "L";
                            break;
                        }

                    default:
                        {
                            Torna_Cabling = "X";
                            break;
                        }
                }
            }
            else
            {
                switch (checked((int)Math.Round(k)))
                {
                    case 0:
                        {
                            Torna_Cabling = Torna_Cabling + "0";
                            break;
                        }

                    case 1:
                        {
                            Torna_Cabling = Torna_Cabling + "G";
                            break;
                        }

                    default:
                        {
                            Torna_Cabling = "X";
                            break;
                        }
                }
            }

            return Torna_Cabling;
        }

        /// <summary>
        /// Same pattern as Torna_Cabling. kChiama 0 gives "D" plus 0, G or S for values 0 to 2. The
        /// other call gives 0, C, V, R or O for values 0 to 4. An unknown value gives "X" for the
        /// whole piece.
        /// </summary>
        private static string Torna_Drive(int kChiama, double k)
        {
            string Torna_Drive = "";
            if (kChiama == 0)
            {
                Torna_Drive = "D";
                switch (checked((int)Math.Round(k)))
                {
                    case 0:
                        {
                            Torna_Drive = Torna_Drive + "0";
                            break;
                        }

                    case 1:
                        {
                            Torna_Drive = Torna_Drive + "G";
                            break;
                        }

                    case 2:
                        {
                            Torna_Drive = Torna_Drive + "S";
                            break;
                        }

                    default:
                        {
                            Torna_Drive = "X";
                            break;
                        }
                }
            }
            else
            {
                switch (checked((int)Math.Round(k)))
                {
                    case 0:
                        {
                            Torna_Drive = Torna_Drive + "0";
                            break;
                        }

                    case 1:
                        {
                            Torna_Drive = Torna_Drive + "C";
                            break;
                        }

                    case 2:
                        {
                            Torna_Drive = Torna_Drive + "V";
                            break;
                        }

                    case 3:
                        {
                            Torna_Drive = Torna_Drive + "R";
                            break;
                        }

                    case 4:
                        {
                            Torna_Drive = Torna_Drive + "O";
                            break;
                        }

                    default:
                        {
                            Torna_Drive = "X";
                            break;
                        }
                }
            }

            return Torna_Drive;
        }

        /// <summary>
        /// Maps 1, 2 and 3 to "PN", "PS" and "PL"; any other rounded value gives "X".
        /// </summary>
        private static string Torna_PS(double k)
        {
            string Torna_PS = "";
            switch (checked((int)Math.Round(k)))
            {
                case 1:
                    {
                        Torna_PS = "PN";
                        break;
                    }

                case 2:
                    {
                        Torna_PS = "PS";
                        break;
                    }

                case 3:
                    {
                        Torna_PS = "PL";
                        break;
                    }

                default:
                    {
                        Torna_PS = "X";
                        break;
                    }
            }

            return Torna_PS;
        }

        /// <summary>
        /// "I" followed by the letters A to H for values 1 to 8, so 3 gives "IC". Other values give
        /// "X" with no "I".
        /// </summary>
        private static string Torna_IN(double k)
        {
            string Torna_IN = "I";
            switch (checked((int)Math.Round(k)))
            {
                case 1:
                    {
                        Torna_IN = Torna_IN + "A";
                        break;
                    }

                case 2:
                    {
                        Torna_IN = Torna_IN + "B";
                        break;
                    }

                case 3:
                    {
                        Torna_IN = Torna_IN + "C";
                        break;
                    }

                case 4:
                    {
                        Torna_IN = Torna_IN + "D";
                        break;
                    }

                case 5:
                    {
                        Torna_IN = Torna_IN + "E";
                        break;
                    }

                case 6:
                    {
                        Torna_IN = Torna_IN + "F";
                        break;
                    }

                case 7:
                    {
                        Torna_IN = Torna_IN + "G";
                        break;
                    }

                case 8:
                    {
                        Torna_IN = Torna_IN + "H";
                        break;
                    }

                default:
                    {
                        Torna_IN = "X";
                        break;
                    }
            }

            return Torna_IN;
        }

        /// <summary>
        /// Maps 1 to 4 to "P", "K", "E" and "N"; any other rounded value gives "X".
        /// </summary>
        private static string Torna_WT(double k)
        {
            string Torna_WT = "";
            switch (checked((int)Math.Round(k)))
            {
                case 1:
                    {
                        Torna_WT = "P";
                        break;
                    }

                case 2:
                    {
                        Torna_WT = "K";
                        break;
                    }

                case 3:
                    {
                        Torna_WT = "E";
                        break;
                    }

                case 4:
                    {
                        Torna_WT = "N";
                        break;
                    }

                default:
                    {
                        Torna_WT = "X";
                        break;
                    }
            }

            return Torna_WT;
        }

        /// <summary>
        /// Maps 1 to 3 to "U", "S" and "T"; other values give "X". Rounding happens first, so 1.4
        /// still gives "U".
        /// </summary>
        private static string Torna_HT(double k)
        {
            string Torna_HT = "";
            switch (checked((int)Math.Round(k)))
            {
                case 1:
                    {
                        Torna_HT = "U";
                        break;
                    }

                case 2:
                    {
                        Torna_HT = "S";
                        break;
                    }

                case 3:
                    {
                        Torna_HT = "T";
                        break;
                    }

                default:
                    {
                        Torna_HT = "X";
                        break;
                    }
            }

            return Torna_HT;
        }
    }
}
