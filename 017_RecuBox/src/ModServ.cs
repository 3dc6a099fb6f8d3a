/*
 * Collects shared service routines used around the calculator object ModInterfaccia.IPLTCalc. One
 * group does psychrometric work: it turns altitude or pressure into the other, computes vapour
 * pressure, humidity ratio and moist-air density, and converts flows between actual volumetric and
 * mass-based forms. Lookup helpers turn customer, currency, transport, flank, shaft, damper and
 * delivery codes into values or strings. Most methods read the shared input record
 * ModInterfaccia.dataInp and read or write calculator properties, so calculator state carries from
 * one call to the next instead of being passed along. ControlloInput screens the input record
 * before a calculation, and RicalcoloEstate reruns every result row for the second case after
 * SetValori_SecondoCalc has loaded its flows.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace RecuBox
{
    internal static class ModServ
    {
        /// <summary>
        /// Flow limits for ControlloInput, which rejects the smaller standard flow below
        /// PORTATA_MIN_SH and the larger one above PORTATA_MAX_SH, so 30 and 330000 themselves
        /// pass. Every field in this class is boxed as object, which is why comparisons against
        /// them go through the late-bound Operators and Conversions helpers.
        /// </summary>
        public static object PORTATA_MIN_SH = 30;
        public static object PORTATA_MAX_SH = 330000;
        /// <summary>
        /// Temperature ceilings. ControlloInput uses TEMP_LIMITE_V for CALC_PIASTRE and
        /// TEMP_LIMITE_ROTA for any other calculation type, and rejects a hotter inlet strictly
        /// above the limit. TornaRangeTemp uses TEMP_LIMITE_N and TEMP_LIMITE_D as inclusive upper
        /// bounds of its first two bands.
        /// </summary>
        public static object TEMP_LIMITE_ROTA = 75;
        public static object TEMP_LIMITE_N = 90;
        public static object TEMP_LIMITE_D = 150;
        public static object TEMP_LIMITE_V = 200;
        /// <summary>
        /// Numeric failure codes. ControlloInput hands them back through CodErr, and SeleVeri
        /// writes two of them as text into CodError. The numbers only say which rule failed. They
        /// are public and writable, so a change here changes the code every caller receives.
        /// </summary>
        public static object ERR_NO_CALC = 1000;
        public static object ERR_NO_PASW = 1001;
        public static object ERR_SERIE_NOINPUT = 1002;
        public static object ERR_PARALLELO_NOINPUT = 1003;
        public static object ERRINPUT_RANGE_TEMP = 1004;
        /// <summary>
        /// Codes in this block come from the CALC_PIASTRE checks of ControlloInput (XS, NS, shaft
        /// shape, damper material, temperature range, humidity) and from the Calc_IEC restriction
        /// on SERIE_E.
        /// </summary>
        public static object ERR_COD_SERIE = 3000;
        public static object ERR_SERIE_MATE = 3001;
        public static object ERR_SERIE_MODE = 3002;
        public static object ERR_SERIE_PASSO = 3003;
        public static object ERR_SERIE_TEMP = 3004;
        public static object ERR_SERIE_SERR = 3005;
        public static object ERR_MOD_PASSO = 3006;
        public static object ERR_MOD_FIANCO = 3007;
        public static object ERR_MOD_SERR = 3008;
        public static object ERR_SERR_MAT = 3009;
        public static object ERR_SERR_PERNO = 3010;
        public static object ERR_PERNO_FORMA = 3011;
        public static object ERR_LUNG_BP = 3012;
        public static object ERR_XS = 3013;
        public static object ERR_NS = 3014;
        public static object ERR_BP_EXP_PLASTIC = 3015;
        public static object ERR_MATE_TEL = 3016;
        public static object ERR_SERR_MAT_RANGE_TEMP = 3017;
        public static object ERR_SPED = 3018;
        public static object ERR_UMIDITA = 3019;
        /// <summary>
        /// ERRINPUT_PORTATE covers both the lower and the upper flow bound, and ERR_TEMP_MAX covers
        /// the inlet temperature ceiling. The 4000 block reports the pressure and altitude range
        /// checks.
        /// </summary>
        public static object ERRINPUT_PORTATE = 1116;
        public static object ERR_TEMP_MAX = 1075;
        public static object ERRINPUT_DELTA_PMAX = 4001;
        public static object ERRINPUT_PRESSIONE = 4002;
        public static object ERRINPUT_ALTITUDO = 4003;
        /// <summary>
        /// In this class these codes are raised only by the CALC_ROTA branch of ControlloInput and
        /// by its helpers TornoSePassoCorretto and ControlloDiaRotore.
        /// </summary>
        public static object ERR_RPM = 1112;
        public static object ERR_PASSO_FISSO = 1114;
        public static object ERR_COD_PASSO = 1115;
        public static object ERR_DIA = 1113;
        public static object ERRINPUT_POWERBELT = 1118;
        public static object ERRINPUT_TEL_TV = 1119;
        public static object ERRINPUT_DIME_MODO_CALC = 1120;
        public static object ERRINPUT_POS_DRIVE = 1121;
        public static object ERRINPUT_SETTORIZZATA = 1122;
        public static object ERRINPUT_TEL_TP = 1123;
        public static object ERRINPUT_DP_FIX = 1124;
        public static object ERR_RECO_MAT_RUOTA = 1201;

        public static string Definisci_VersioniDll(int codChiamata)
        {
            string strValoVers;
            System.Diagnostics.FileVersionInfo fi;
            string strPath, strPath_temp, strDllName;
            string strPathRecu = My.MyProject.Application.Info.DirectoryPath;

            strValoVers = "";
            strDllName = "";
            strPath_temp = strPathRecu;

            try
            {
                switch (codChiamata)
                {
                    case 0:
                        strDllName = "\\RecuRotaLib.dll";
                        break;
                    case 1:
                        strDllName = "\\RecuBox.dll";
                        break;
                    case 2:
                        strDllName = "\\PLT_Calc.dll";
                        break;
                    case 3:
                        strDllName = "\\RENNERO_CPQ.dll";
                        break;
                }

                // Each name starts with a backslash, so plain concatenation builds the full path.
                // An unlisted codChiamata leaves strDllName empty, so strPath is the directory
                // itself; File.Exists is false for a directory and the result is "#".
                strPath = strPath_temp + strDllName;
                if (!(System.IO.File.Exists(strPath)))
                {
                    strValoVers = "#";
                }
                else
                {
                    fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strPath);
                    // FileVersion is null when the file has no version resource. The exception
                    // that follows is swallowed by the catch, and the method returns the empty
                    // string it started with.
                    strValoVers = fi.FileVersion.Split(' ')[0].ToString();
                }
            }
            catch (Exception ex)
            {
            }

            return strValoVers;
        }

        /// <summary>
        /// Pads a number to at least two characters with a leading zero: 7 becomes "07", 42 stays
        /// "42" and 123 keeps three digits. Any value below 10 is padded, so -3 becomes "0-3".
        /// </summary>
        public static string TornaDueCaratteri(int k)
        {
            string vb = "";


            if (k < 10)
            {
                vb = "0" + Conversions.ToString(k);
            }
            else
            {
                vb = Conversions.ToString(k);
            }

            return vb;
        }

        public static string TornaVerPLT()
        {
            int i, k;
            string vb = "";

            for (i = 0; i <= 3; i++)
            {
                k = ModInterfaccia.IPLTCalc.get_Versione_Plt_Calc((short)i);
                if (i == 0)
                {
                    vb = TornaDueCaratteri(k);
                }
                else
                {
                    vb = vb + "." + TornaDueCaratteri(k);
                }
            }

            return vb;
        }

        /// <summary>
        /// Remaps a sealing code when SeTest is 1: codes 1, 2 and 3 become 4, 5 and 6, and any
        /// other code, 0 included, becomes 4. For any other SeTest the code comes back unchanged.
        /// </summary>
        public static int AdeguoCodiceSigillatura(int kSig, int SeTest)
        {
            int i;
            i = kSig;
            if (SeTest == 1)
            {
                switch (kSig)
                {
                    case 1:
                        i = 4;
                        break;
                    case 2:
                        i = 5;
                        break;
                    case 3:
                        i = 6;
                        break;
                    default:
                        i = 4;
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Converts in one direction chosen by Code. With DATA_H, valueIn is an altitude in metres
        /// and the result is the pressure in mbar. With a pressure code, valueIn is first scaled to
        /// pascals and the result is the matching altitude in metres, found by the HaDaPress
        /// search.
        /// </summary>
        public static object AltitudePressAmb(int Code, double valueIn)
        {
            double valu = 0;
            double Pamb = 0;
            double k;

            if (Operators.ConditionalCompareObjectEqual(Code, ModConst.DATA_H, false))
            {
                k = valueIn;
                // PressDaH works in pascals, so dividing by 100 gives mbar: 0 m returns 1013.25
                // and 1000 m about 898.7.
                valu = Conversions.ToDouble(Operators.DivideObject(ModServ.PressDaH(k), 100));
            }
            else
            {
                // The multipliers turn the input into pascals: 100 per mbar, 133.322 per mmHg and
                // 101325 per atmosphere, while DATA_Pp is taken as pascals already. A Code
                // matching none of them leaves Pamb at 0, and the search then runs to its upper
                // end of about 7000 m.
                if (Operators.ConditionalCompareObjectEqual(Code, ModConst.DATA_Pb, false))
                    Pamb = valueIn * 100d;
                else if (Operators.ConditionalCompareObjectEqual(Code, ModConst.DATA_Pm, false))
                    Pamb = valueIn * 133.322d;
                else if (Operators.ConditionalCompareObjectEqual(Code, ModConst.DATA_Pp, false))
                    Pamb = valueIn;
                else if (Operators.ConditionalCompareObjectEqual(Code, ModConst.DATA_Pa, false))
                    Pamb = valueIn * 101325d;

                valu = Conversions.ToDouble(HaDaPress(Pamb));
            }

            return valu;
        }

        /// <summary>
        /// Inverts PressDaH with a digit-by-digit search; it relies on pressure falling as altitude
        /// rises. Six passes use steps of 800, 80, 8, 0.8, 0.08 and 0.008 m. Each pass climbs at
        /// most ten steps until the pressure first drops below Pamb, then steps back one so the
        /// next, finer pass starts just below the crossing. The reachable range is about -1000 to
        /// 7000 m, and the result is one finest step above the last point whose pressure was still
        /// at least Pamb.
        /// </summary>
        private static object HaDaPress(double Pamb)
        {
            object DaHaPress = 0;
            int i, k;
            double h;
            // Starting at -1000 with d at 8000 makes the first division give 800-metre steps, the
            // first of them at -200 m.
            double dh = -1000;
            double d = 8000;


            for (i = 0; i <= 5; i++)
            {
                d = d / 10;
                for (k = 0; k <= 9; k++)
                {
                    dh = dh + d;
                    h = Conversions.ToDouble(PressDaH(dh));
                    // For Pamb of 89875 Pa the first pass tries -200, 600 and 1400 m, stops at
                    // 1400 because its pressure is lower, and steps back to 600. The 80-metre pass
                    // then stops at 1000 m, whose 89874.6 Pa is just below, and steps back to 920.
                    if (h < Pamb)
                    {
                        break;
                    }
                }
                // When no step crossed, this leaves dh nine steps above where the pass began, so
                // the next pass keeps climbing from there.
                dh = dh - d;
            }

            DaHaPress = dh + d;
            return DaHaPress;
        }

        /// <summary>
        /// Ambient pressure in pascals at altitude Ha in metres, from the standard-atmosphere power
        /// law: 101325 Pa at 0 m and about 89875 Pa at 1000 m. Above about 44300 m the base turns
        /// negative and Math.Pow returns NaN.
        /// </summary>
        public static object PressDaH(double Ha)
        {
            double espo;
            double PressAmb;

            espo = 1 - 2.25577 * System.Math.Pow(10, -5) * Ha;
            PressAmb = 101325 * System.Math.Pow(espo, 5.2559);

            return PressAmb;
        }

        /// <summary>
        /// Settles the ambient pressure from the input record and stores it in dataInp.iPmmHg in
        /// mmHg. A nonzero Altitudine wins and the pressure is derived from it. Otherwise a nonzero
        /// Patm in mbar is used and the altitude is derived from it. When both are zero, the
        /// pressure at 0 m is used. Pmbar and Altitu return the pair in mbar and metres, and the
        /// value Altitu held on entry is discarded.
        /// </summary>
        public static double SetPressAmb(ref double Pmbar, ref double Altitu)
        {
            int i;

            Altitu = ModInterfaccia.dataInp.Altitudine;

            if (Altitu != 0)
            {
                i = Conversions.ToInteger(ModConst.DATA_H);
                Pmbar = Conversions.ToDouble(AltitudePressAmb(i, Altitu));
            }
            else
            {
                Pmbar = ModInterfaccia.dataInp.Patm;
                if (Pmbar == 0)
                {
                    i = Conversions.ToInteger(ModConst.DATA_H);
                    Pmbar = Conversions.ToDouble(AltitudePressAmb(i, Altitu));
                }
                else
                {
                    i = Conversions.ToInteger(ModConst.DATA_Pb);
                    Altitu = Conversions.ToDouble(AltitudePressAmb(i, Pmbar));
                }
            }

            // iPmmHg keeps the unrounded value, 760.002 for 1013.25 mbar. Only the returned copy
            // is rounded, so 0 m returns 760.
            ModInterfaccia.dataInp.iPmmHg = mbar_to_mmHg(Pmbar);

            return System.Math.Round(ModInterfaccia.dataInp.iPmmHg);
        }

        /// <summary>
        /// Scales mmHg to mbar with 133.322 Pa per mmHg: 760 mmHg gives about 1013.25 mbar.
        /// </summary>
        private static double mmHg_to_mbar(double Pressione)
        {
            return Pressione * 133.322d / 100d;
        }

        /// <summary>
        /// Inverse of mmHg_to_mbar: 1013.25 mbar gives about 760.0 mmHg.
        /// </summary>
        private static double mbar_to_mmHg(double Pressione)
        {
            return Pressione * 100d / 133.322d;
        }

        /// <summary>
        /// Converts a volumetric flow Q into the mass-based form used by the calculator. Every
        /// matched branch divides by GST. The three standard modes multiply by their ModConst
        /// constant. PORTATA_EFFETTIVA uses the moist-air density at pressure Pr in mmHg,
        /// temperature TS and relative humidity UR in percent. PORTATA_NORMALE uses dry air at 1
        /// atm and 0 °C, and PORTATA_PESO only divides. The result is narrowed to float.
        /// </summary>
        public static float Qstandard(double Q, double Pr, double TS, double UR, int AIR_MODE)
        {
            double valu = default, PesoRela, PesoSpec, k;

            if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_STD_12, false))
            {
                valu = Conversions.ToDouble(Operators.DivideObject(Operators.MultiplyObject(Q, ModConst.P_STD_12), ModConst.GST));
            }
            else if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_STD_1225, false))
            {
                valu = Conversions.ToDouble(Operators.DivideObject(Operators.MultiplyObject(Q, ModConst.P_STD_1225), ModConst.GST));
            }
            else if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_STD_115, false))
            {
                valu = Conversions.ToDouble(Operators.DivideObject(Operators.MultiplyObject(Q, ModConst.P_STD_115), ModConst.GST));
            }
            else if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_EFFETTIVA, false))
            {
                // Pr / 760 turns mmHg into atmospheres, the unit PesoSpecTempUr and
                // B_PressioneVapore work in, and UR / 100 turns percent into a fraction. At 760
                // mmHg, 20 °C and 50 % the density is about 1.19, and Q is multiplied by it before
                // the GST division.
                PesoRela = Pr / 760;
                PesoSpec = TS;
                k = Q;
                PesoSpec = PesoSpecTempUr(PesoRela, PesoSpec, UR / 100d);
                k = Conversions.ToDouble(Operators.DivideObject(k * PesoSpec, ModConst.GST));
                valu = k;
            }
            else if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_NORMALE, false))
            {
                // PesoSpecTempUr(1, 0, 0) gives the dry-air density at 1 atm and 0 °C: 1 /
                // (0.00283 × 273) ≈ 1.294.
                PesoSpec = PesoSpecTempUr(1, 0, 0);
                valu = Conversions.ToDouble(Operators.MultiplyObject(Q, Operators.DivideObject(PesoSpec, ModConst.GST)));
            }
            else if (Operators.ConditionalCompareObjectEqual(AIR_MODE, ModConst.PORTATA_PESO, false))
            {
                valu = Conversions.ToDouble(Operators.DivideObject(Q, ModConst.GST));
            }

            // An AIR_MODE that matches no branch leaves valu at 0, so the method returns 0.
            return Convert.ToSingle(valu);
        }

        /// <summary>
        /// Inverse of the PORTATA_EFFETTIVA branch of Qstandard: it multiplies the mass-based flow
        /// by GST and divides by the moist-air density at Pr mmHg, TS and UR percent. Feeding
        /// Qstandard's result back with the same arguments therefore returns Q, apart from float
        /// rounding. RicalcoloEstate uses it for actual inlet and outlet flows.
        /// </summary>
        public static double Qeff_Da_Qs(double Q, double Pr, double TS, double UR)
        {
            double k, valu;
            double PesoRela = Pr / 760;
            double PesoSpec = TS;

            k = Q;
            //Calcolo Peso specifico in funzione di temperatura e umidità relativa.
            PesoSpec = PesoSpecTempUr(PesoRela, PesoSpec, UR / 100);
            //Converto la portata in Q effettiva  [m3/h]
            valu = Conversions.ToDouble(Operators.DivideObject(Operators.MultiplyObject(k, ModConst.GST), PesoSpec));

            return valu;
        }

        /// <summary>
        /// Humidity ratio from the saturation pressure at TS and the relative humidity UR as a
        /// fraction. Pat must be in atmospheres, the unit B_PressioneVapore returns. At Pat 1, 20
        /// °C and UR 0.5: 0.622 × 0.01154 / (1 − 0.01154) ≈ 0.00726. The denominator reaches zero
        /// when the vapour partial pressure equals Pat; WetBulbRelHumidityErr tests for this before
        /// calling.
        /// </summary>
        public static double B_Calc_X(double Pat, double TS, double UR)
        {
            double PvsPatm;

            PvsPatm = B_PressioneVapore(TS);
            return 0.622 * PvsPatm * UR / (Pat - PvsPatm * UR);
        }

        /// <summary>
        /// Saturation vapour pressure in atmospheres at TS °C, from three base-10 correlations: one
        /// for TS ≤ 0, one for 0 &lt; TS &lt; 100 and a power series for TS ≥ 100. At 20 °C it
        /// returns about 0.0231 atm.
        /// </summary>
        public static double B_PressioneVapore(double TS)
        {
            double[] a = new double[9];
            double TTemp, ssig, PvsPatm = 0;
            int i;
            double reducedInverseTemp;


            // 273.16 K here is the triple-point reference used by the correlations. reducedInverseTemp is the
            // reduced inverse temperature.
            TTemp = TS + 273.16;
            reducedInverseTemp = 273.16 / TTemp;

            //temperatura di rugiada TV: -100 <= t < 0
            if (TS <= 0)
            {
                // At or below 0 °C: log10 p = a1(θ − 1) − a2·log10 θ + a3(1 − 1/θ) − a4, with θ
                // the reduced inverse temperature. At 0 °C θ is 1, every term but a4 vanishes, and
                // the result is 10^−2.2196 ≈ 0.00603 atm.
                double a1 = -9.09694;
                double a2 = 3.56654;
                double a3 = 0.876817;
                double a4 = 2.2195983;

                double cc1 = a1 * (reducedInverseTemp - 1);
                // Dividing a natural logarithm by 2.30259, which is ln 10, turns it into a base-10
                // logarithm; the same step appears in the branch above 0 °C.
                double cc2 = cc1 - a2 * System.Math.Log(reducedInverseTemp) / 2.30259d;
                double cc3 = cc2 + a3 * (1 - 1 / reducedInverseTemp);
                double cc4 = cc3 - a4;

                PvsPatm = System.Math.Pow(10, cc4);
            }
            else
            {
                // Always true here, since TS ≤ 0 was handled above.
                if (TS > 0)
                {
                    if (TS < 100)
                    {
                        // Between 0 and 100 °C, correction terms are added to a1(1 − θ) and the
                        // sum again ends with −a7, so just above 0 °C the result also starts near
                        // 0.00603 atm. At 20 °C cc5 ≈ −1.6368 and the result is about 0.0231 atm.
                        double a1 = 10.7959;
                        double a2 = 5.02808;
                        double a3 = 1.50474;
                        double a4 = -8.29692;
                        double a5 = 0.42873;
                        double a6 = 4.76955;

                        double a7 = 2.2195983;

                        double cc1 = a1 * (1 - reducedInverseTemp);
                        double cc2 = cc1 + a2 * System.Math.Log(reducedInverseTemp) / 2.30259;
                        double cc3 = cc2 + a3 * 0.0001 * (1 - System.Math.Pow(10, a4 * (1 / reducedInverseTemp - 1)));
                        double cc4 = cc3 + a5 * 0.001 * (System.Math.Pow(10, a6 * (1 - reducedInverseTemp)) - 1);
                        double cc5 = cc4 - a7;

                        PvsPatm = System.Math.Pow(10, cc5);
                    }
                    else
                    {
                        // From 100 °C upward, a polynomial in (0.65 − 0.01·TS) with coefficients
                        // a[1] to a[8] is summed, since the loop runs from 1 to 8.
                        a[1] = -741.924;
                        a[2] = -29.721;
                        a[3] = -11.5529;
                        a[4] = -0.868564;
                        a[5] = 0.10941;
                        a[6] = 0.439993;
                        a[7] = 0.252066;
                        a[8] = 0.0521868;
                        double seriesSum = 0;
                        for (i = 1; i <= 8; i++)
                        {
                            double power;
                            int h;

                            h = i - 1;
                            // The first term gets power 1 outright; for i ≥ 2 the base is raised
                            // to i − 1. At TS = 65 the base is 0 and only a[1] is left.
                            if (i == 1) power = 1; else power = System.Math.Pow((0.65 - 0.01 * TS), h);
                            seriesSum = seriesSum + a[i] * power;
                        }
                        // ssig scales the series by (374.136 − TS) / TTemp, so at TS = 374.136 it
                        // is 0 and the result is exactly 217.99.
                        ssig = 0.01 / TTemp * (374.136 - TS) * seriesSum;
                        PvsPatm = 217.99 * System.Math.Exp(ssig);
                    }
                }
            }
            return PvsPatm;
        }

        /// <summary>
        /// Moist-air density from Pat in atmospheres, TS in °C and UR as a fraction. The specific
        /// volume is 0.00283·(TS + 273)/Pat·(1 + X/0.622), and the method returns its inverse. At 1
        /// atm, 20 °C and 0.5 this is 1 / (0.82919 × 1.01168) ≈ 1.192.
        /// </summary>
        public static double PesoSpecTempUr(double Pat, double TS, double UR)
        {
            double XrecT, Va, Pspe;

            XrecT = ModServ.B_Calc_X(Pat, TS, UR);
            Va = 0.00283 * (TS + 273) / Pat * (1 + XrecT / 0.622);
            Pspe = 1 / Va;
            return Pspe;
        }

        /// <summary>
        /// Lowers the F-series discount factor Sc_F_SL1 by 15 % for models up to MOD_F16 and by 5 %
        /// above, for the customer codes accepted by SeClieZensara only. Each call multiplies
        /// again, so it must run once per customer load.
        /// </summary>
        public static void AdeguoScontiZensara(int kModel, int kSerie)
        {
            if (SeClieZensara(ModInterfaccia.CliePass.NumeMktArch))
            {
                if (Operators.ConditionalCompareObjectEqual(kSerie, ModConst.SERIE_F, false))
                {
                    if (Operators.ConditionalCompareObjectLessEqual(kModel, ModConst.MOD_F16, false))
                        ModInterfaccia.CliePass.Sc_F_SL1 = ModInterfaccia.CliePass.Sc_F_SL1 * 0.85d;
                    else
                        ModInterfaccia.CliePass.Sc_F_SL1 = ModInterfaccia.CliePass.Sc_F_SL1 * 0.95d;
                }
            }
        }

        /// <summary>
        /// True only for the four customer codes listed. The same group drives the discount scaling
        /// in AdeguoScontiZensara and collapses to a single mode in ScontiDedicati.
        /// </summary>
        private static System.Boolean SeClieZensara(int CodClie)
        {
            bool ser;

            if (Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_ZENSARA_SPA, false)
                || Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_EUR_APPARATEBAU, false)
                || Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_EUR_MILANO, false)
                || Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_EUR_SUISSE, false))
                ser = true;
            else
                ser = false;
            return ser;
        }

        /// <summary>
        /// Maps the customer code to the special-discount mode passed to the calculator. Every code
        /// in the SeClieZensara group collapses to COD_ZENSARA_SPA, and unknown customers get 0.
        /// </summary>
        public static void ScontiDedicati(int CodClie)
        {
            int discountMode = 0;

            if (Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_GARVEMEX, false))
            {
                discountMode = Conversions.ToInteger(ModConst.COD_GARVEMEX);
            }
            else
            {
                if (Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_FENTARIO, false))
                {
                    discountMode = Conversions.ToInteger(ModConst.COD_FENTARIO);
                }
                else
                {
                    if (Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_FAST, false))
                    {
                        discountMode = Conversions.ToInteger(ModConst.COD_FAST);
                    }
                    else if (Operators.ConditionalCompareObjectEqual(CodClie, ModConst.COD_PELVORA, false))
                    {
                        discountMode = Conversions.ToInteger(ModConst.COD_PELVORA);
                    }
                    else if (SeClieZensara(CodClie))
                        discountMode = Conversions.ToInteger(ModConst.COD_ZENSARA_SPA);
                    else
                    {
                        discountMode = 0;
                    }
                }
            }


            // ScMo is written on every call, so a customer outside the special list resets it to 0
            // instead of keeping an earlier customer's mode.
            ModInterfaccia.IPLTCalc.ScMo = (short)discountMode;
        }

        /// <summary>
        /// Returns the flank code from the option flags in fixed precedence: OpzAE gives 3, else
        /// OpzAR gives 2, else OpzAZ gives 1, else 0. Only a flag equal to 1 counts, so with both
        /// OpzAR and OpzAZ set the result is 2.
        /// </summary>
        public static int FiancoDefinito()
        {
            int i;
            if (ModInterfaccia.dataInp.OpzAE == 1)
                i = 3;
            else
            {
                if (ModInterfaccia.dataInp.OpzAR == 1)
                    i = 2;
                else
                {
                    if (ModInterfaccia.dataInp.OpzAZ == 1)
                        i = 1;
                    else
                    {
                        i = 0;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Normalises the shaft options in place. A square shaft keeps DIA_08 only when it is
        /// already chosen and is otherwise forced to DIA_12. A round shaft has its overhang capped
        /// at SPORG_P150. For any other AlberoQuadro both ref values come back unchanged.
        /// </summary>
        public static void SceltaOpzioniAlbero(int AlberoQuadro, ref int DiamAlbero, ref int SporgeAlbero)
        {
            if (Operators.ConditionalCompareObjectEqual(AlberoQuadro, ModConst.P_QUADRO, false))
            {
                if (Operators.ConditionalCompareObjectEqual(DiamAlbero, ModConst.DIA_08, false))
                    DiamAlbero = Conversions.ToInteger(ModConst.DIA_08);
                else
                    DiamAlbero = Conversions.ToInteger(ModConst.DIA_12);
            }
            else
            {
                if (Operators.ConditionalCompareObjectEqual(AlberoQuadro, ModConst.P_TONDO, false))
                {
                    if (Operators.ConditionalCompareObjectGreater(SporgeAlbero, ModConst.SPORG_P150, false))
                        SporgeAlbero = Conversions.ToInteger(ModConst.SPORG_P150);
                }
            }
        }

        /// <summary>
        /// Chooses between a check of a fully specified unit and a free selection. VERIFICA is
        /// returned only when the series is above ALL_SERIE, both external height and length are
        /// positive, and the step is above PASSO_LIBERO; anything less falls back to SELEZIONE.
        /// </summary>
        public static int SeleVeri(ref string CodError)
        {

            CodError = "";
            int i = Conversions.ToInteger(ModConst.SELEZIONE);
            if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.Serie, ModConst.ALL_SERIE, false))
            {
                if (ModInterfaccia.dataInp.AltezzaEsterna > 0)
                {
                    if (ModInterfaccia.dataInp.LunghezzaEsterna > 0)
                    {
                        if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.Passo, ModConst.PASSO_LIBERO, false))
                        {
                            i = Conversions.ToInteger(ModConst.VERIFICA);
                        }
                    }
                }
            }

            // In a mode above SINGOLO with the SELEZIONE result, CodError receives the number of
            // ERR_PARALLELO_NOINPUT or ERR_SERIE_NOINPUT as text, such as "1003". Other modes
            // leave CodError empty. The return value is the same either way, so the error shows
            // only in CodError.
            if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.ModoCalcolo, ModConst.SINGOLO, false))
            {
                if (Operators.ConditionalCompareObjectEqual(i, ModConst.SELEZIONE, false))
                {
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.PARALLELO, false))
                        CodError = Conversions.ToString(ERR_PARALLELO_NOINPUT);

                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.DUE_SERIE, false))
                    {
                        CodError = Conversions.ToString(ERR_SERIE_NOINPUT);
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Says whether a model and step count as the Z variant. MOD_B06 qualifies only with
        /// PASSO_L, PASSO_LL or PASSO_LLL. Each of the fourteen other listed models qualifies with
        /// any step. Otherwise only model code 3 qualifies, and only when SeModulare equals OP_SI.
        /// </summary>
        public static bool Is_SerieZ(int kModello, int kPasso, int SeModulare)
        {
            bool ser;

            if (Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B06, false))
            {
                if (Operators.ConditionalCompareObjectEqual(kPasso, ModConst.PASSO_L, false)
                    || Operators.ConditionalCompareObjectEqual(kPasso, ModConst.PASSO_LL, false)
                    || Operators.ConditionalCompareObjectEqual(kPasso, ModConst.PASSO_LLL, false))
                    ser = true;
                else
                    ser = false;
            }
            else
            {
                if (Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B07, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B08, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B09, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B10, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B12, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B14, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B16, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B18, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B20, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B24, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B75, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B85, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B15, false)
                    || Operators.ConditionalCompareObjectEqual(kModello, ModConst.MOD_B17, false))
                    ser = true;
                else
                {
                    ser = false;
                    if (Operators.ConditionalCompareObjectEqual(SeModulare, ModConst.OP_SI, false))
                        if (kModello == 3)
                            ser = true;
                }
            }
            return ser;
        }

        /// <summary>
        /// Number of units for the mode in dataInp.ModoCalcolo. The calculator's NrApparecchi is
        /// consulted only when the external length was chosen and the mode is DUE_SERIE, or the
        /// mode is SINGOLO with SeVe equal to VERIFICA. The parallel modes, the other SINGOLO cases
        /// and the SERIE_Modu series return 1. A mode outside the listed ones returns 0.
        /// </summary>
        public static int TornoNrApp(int k_serie, int SeVe)
        {
            int valu = default;

            if (Operators.ConditionalCompareObjectNotEqual(k_serie, ModConst.SERIE_Modu, false))
            {
                int modo = ModInterfaccia.dataInp.ModoCalcolo;

                if (Operators.ConditionalCompareObjectEqual(modo, ModConst.SINGOLO, false))
                {
                    if (Operators.ConditionalCompareObjectEqual(SeVe, ModConst.VERIFICA, false))
                    {
                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.TipoLunghezzaScelta, ModConst.LUNG_EXT, false))
                        {
                            // NrApparecchi is passed ModelloScelto and CodiceDelPassoScelto as
                            // they currently stand on the calculator, so those must already hold
                            // this unit's values. The flank argument is always k_FIANCO_AE,
                            // whatever the user chose.
                            valu = ModInterfaccia.IPLTCalc.NrApparecchi((short)k_serie, (short)ModInterfaccia.dataInp.materiale, ModInterfaccia.IPLTCalc.ModelloScelto,
                                                                         ModInterfaccia.IPLTCalc.CodiceDelPassoScelto, (short)ModInterfaccia.dataInp.TipoByPass,
                                                                         (short)ModInterfaccia.dataInp.OpzAZ, (short)ModInterfaccia.dataInp.OpzRF, (short)ModInterfaccia.dataInp.OpzXS, Conversions.ToShort(ModConst.k_FIANCO_AE),
                                                                         ModInterfaccia.dataInp.LunghezzaEsterna);
                        }
                        else
                        {
                            valu = 1;
                        }
                    }
                    else
                    {
                        valu = 1;
                    }
                }
                else if (Operators.ConditionalCompareObjectEqual(modo, ModConst.DUE_SERIE, false))
                {
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.TipoLunghezzaScelta, ModConst.LUNG_EXT, false))
                    {
                        valu = ModInterfaccia.IPLTCalc.NrApparecchi((short)k_serie, (short)ModInterfaccia.dataInp.materiale, ModInterfaccia.IPLTCalc.ModelloScelto,
                                                                     ModInterfaccia.IPLTCalc.CodiceDelPassoScelto, (short)ModInterfaccia.dataInp.TipoByPass,
                                                                     (short)ModInterfaccia.dataInp.OpzAZ, (short)ModInterfaccia.dataInp.OpzRF, (short)ModInterfaccia.dataInp.OpzXS, Conversions.ToShort(ModConst.k_FIANCO_AE),
                                                                     ModInterfaccia.dataInp.LunghezzaEsterna);
                    }
                    else
                    {
                        valu = 1;
                    }
                }
                else
                {
                    if (Operators.ConditionalCompareObjectEqual(modo, ModConst.PARALLELO, false)
                        || Operators.ConditionalCompareObjectEqual(modo, ModConst.CALC_RINN_SERIE_PARALLELO, false)
                        || Operators.ConditionalCompareObjectEqual(modo, ModConst.CALC_EXP_SERIE_PARALLELO, false))
                    {
                        valu = 1;
                    }
                }
            }
            else
            {
                valu = 1;
            }

            return valu;
        }
        public static string TornaDescriResa(string strResa)
        {
            int i;
            string strValoResa;

            // Strings.Asc reads the code of the first character and throws on an empty string, so
            // strResa must hold at least one character.
            i = Strings.Asc(strResa);

            strValoResa = "";
            if (i != 0)
            {
                string kResa = mdlFunctions.DB.TornaDescrizioneSped(strResa);
            }

            return strValoResa;
        }

        /// <summary>
        /// Maps a currency code to its name. Codes 6 and 16 both give CHF, and every unlisted code,
        /// 0 included, falls back to EUR.
        /// </summary>
        public static string NomeValutaCPQ(int k_valuta)
        {
            string nome = "";

            switch (k_valuta)
            {
                case 2:
                    nome = "GBP";
                    break;
                case 3:
                    nome = "USD";
                    break;
                case 6:
                case 16:
                    nome = "CHF";
                    break;
                case 8:
                    nome = "Dek";
                    break;
                case 9:
                    nome = "Nok";
                    break;
                case 10:
                    nome = "Sek";
                    break;
                default:
                    nome = "EUR";
                    break;
            }


            return nome;
        }


        /// <summary>
        /// Fixed exchange factor per currency code. Only codes 2 and 3 differ from 1, at 0.9 and
        /// 1.25. Codes 8, 9 and 10, which NomeValutaCPQ names, fall to the default of 1.
        /// </summary>
        public static double TornaCambioRota(int k_valuta)
        {
            double numMat = default;
            switch (k_valuta)
            {
                case 2:
                    numMat = 0.9;
                    break;
                case 3:
                    numMat = 1.25;
                    break;
                case 6:
                case 16:
                    numMat = 1;
                    break;
                default:
                    // Euro
                    numMat = 1;
                    break;

            }

            return numMat;
        }

        /// <summary>
        /// Same code table as TornaCambioRota with other factors: code 2 gives 0.85 and code 3
        /// gives 1.12, against 0.9 and 1.25 there. All other codes give 1.
        /// </summary>
        public static double TornaCambio(int k_valuta)
        {
            double numMat = default;
            switch (k_valuta)
            {
                case 2:
                    numMat = 0.85;
                    break;
                case 3:
                    numMat = 1.12;
                    break;
                case 6:
                case 16:
                    numMat = 1;
                    break;
                default:
                    // Euro
                    numMat = 1;
                    break;

            }

            return numMat;
        }

        /// <summary>
        /// Transport surcharge fraction for a customer group, applied only when kTrasporto is 1;
        /// any other kTrasporto returns 0. Conversion.Int first rounds kGr down, so 5.9 selects
        /// group 5 and −0.5 selects −1.
        /// </summary>
        public static double TornaFattoreTrasporto(int kTrasporto, double kGr)
        {
            double valu = 0;
            int kgr = (int)Microsoft.VisualBasic.Conversion.Int(kGr);

            if (kTrasporto == 1)
            {
                // Gruppi Fat. Trasp.
                if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_ITALIA, false))
                    valu = .03d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_INGHILTERRA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SVEZIA_AGENTE, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_IRELAND, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_NEW_ENGLAND, false))
                    valu = .122d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_CANADA, false))
                    valu = .307d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_GERMANIA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_AUSTRIA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SVIZZERA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_OLANDA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_GERMANIA_NEW, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SVIZZERA_NEW, false))
                    valu = .092d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_FRANCIA_PD, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_FRANCIA_SOLVIRIA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_NORVEGIA_AGENTE, false))
                    valu = .093d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_DANIMARCA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_NORVEGIA_CLIENTI, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SVEZIA_CLIENTI, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_DANIMARCA_EURO, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_FINLANDIA, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_NORVEGIA_EURO, false)
                         || Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SVEZIA_EURO, false))
                    valu = .118d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_SPAGNA, false))
                    valu = .058d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_CANADA_EURO, false))
                    valu = .307d;
                else if (Operators.ConditionalCompareObjectEqual(kgr, ModConst.GR_POLONIA, false))
                    valu = .08d;
                else
                    valu = 0; // Per le rese F.A.S. e quando tutti gli sconti sono in una voce unica
            }

            return valu;
        }

        /// <summary>
        /// Drops the fractional part by cutting the text form at the first "." and parsing the rest
        /// with Val. So 12.7 gives 12 and −3.7 gives −3, which truncates toward zero. Where the
        /// culture writes a comma instead, Val stops at the comma and the result is the same.
        /// </summary>
        public static double Round_PerDifetto(double Valo)
        {
            int i;
            string s1;

            s1 = Conversions.ToString(Valo);
            i = Strings.InStr(1, s1, ".", CompareMethod.Binary);

            if (i > 0)
                s1 = Strings.Left(s1, i - 1);


            return Microsoft.VisualBasic.Conversion.Val(s1);
        }

        /// <summary>
        /// Chooses the flank to apply. Model MOD_F09 of SERIE_F is always forced to k_FIANCO_AE.
        /// Otherwise a customer flank above k_FIANCO_LIBERO replaces the calculated one only when
        /// it is higher: FiaClie 3 with FiaSelected 1 gives 3, and FiaClie 1 with FiaSelected 3
        /// keeps 3. A free customer flank keeps FiaSelected.
        /// </summary>
        public static int AdeguaFianco(int FiaClie, int FiaSelected, int kSerie, int kMod)
        {
            int valu = FiaSelected;

            if (Operators.ConditionalCompareObjectEqual(kSerie, ModConst.SERIE_F, false))
            {
                if (Operators.ConditionalCompareObjectEqual(kMod, ModConst.MOD_F09, false))
                    return Conversions.ToInteger(ModConst.k_FIANCO_AE);
            }

            if (Operators.ConditionalCompareObjectGreater(FiaClie, ModConst.k_FIANCO_LIBERO, false))
            {
                if (FiaClie <= FiaSelected)
                    valu = FiaSelected;
                else
                    valu = FiaClie;
            }
            return valu;
        }

        /// <summary>
        /// Adjusts the two cover options in place to fit the flank string. "AZ" sets CD to 1 only
        /// when CS is 0, "AR" forces CD to 1 and CS to 0, "AE" clears both, and any other string
        /// leaves them as passed.
        /// </summary>
        public static void SceltaOpzioniCopritesta(string StrFianco, ref int OpzCpt_CD, ref int OpzCpt_CS)
        {
            if (StrFianco == "AZ")
            {
                if (OpzCpt_CS == 0)
                    OpzCpt_CD = 1;
            }

            if (StrFianco == "AR")
            {
                OpzCpt_CD = 1;
                OpzCpt_CS = 0;
            }

            if (StrFianco == "AE")
            {
                OpzCpt_CD = 0;
                OpzCpt_CS = 0;
            }

        }

        /// <summary>
        /// Builds the two-letter flank code. AZ and AR are fixed strings. For k_FIANCO_AE the first
        /// letter follows k_SpedModuli (0 A, 1 N, 2 I) and the second is E.
        /// </summary>
        public static string SiglaFianco(int k_SpedModuli, int k_serie, int k_fianco)
        {
            string valu = "";

            if (Operators.ConditionalCompareObjectEqual(k_fianco, ModConst.k_FIANCO_AZ, false))
                valu = "AZ";
            else if (Operators.ConditionalCompareObjectEqual(k_fianco, ModConst.k_FIANCO_AR, false))
                valu = "AR";
            else if (Operators.ConditionalCompareObjectEqual(k_fianco, ModConst.k_FIANCO_AE, false))
            {
                switch (k_SpedModuli)
                {
                    case 0:
                        valu = "AE";
                        break;
                    case 1:
                        valu = "NE";
                        break;
                    case 2:
                        valu = "IE";
                        break;
                }
            }

            // With OpzAF equal to OP_SI, the second letter becomes F for the AE flank. A
            // k_SpedModuli outside 0..2 matches no case and leaves the earlier value, which is
            // empty for AE.
            if (Operators.ConditionalCompareObjectEqual(k_fianco, ModConst.k_FIANCO_AE, false) && Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.OpzAF, ModConst.OP_SI, false))
            {
                switch (k_SpedModuli)
                {
                    case 0:
                        valu = "AF";
                        break;
                    case 1:
                        valu = "NF";
                        break;
                    case 2:
                        valu = "IF";
                        break;
                }
            }

            // In SERIE_A this override ignores the flank, so SERIE_A with flank AZ, OpzAF set and
            // k_SpedModuli 1 gives "NF".
            if (Operators.ConditionalCompareObjectEqual(k_serie, ModConst.SERIE_A, false) && Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.OpzAF, ModConst.OP_SI, false))
            {
                switch (k_SpedModuli)
                {
                    case 0:
                        valu = "AF";
                        break;
                    case 1:
                        valu = "NF";
                        break;
                    case 2:
                        valu = "IF";
                        break;
                }
            }

            return valu;
        }

        /// <summary>
        /// Turns a DPM_ code into its numeric limit. Each branch returns the number in the
        /// constant's name, and an unmatched code returns 0.
        /// </summary>
        public static double TornaDP_Massima(int k_PDifmax)
        {
            double valu = default;

            if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1000, false))
                valu = 1000d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1200, false))
                valu = 1200d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_2000, false))
                valu = 2000d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_2500, false))
                valu = 2500d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_4500, false))
                valu = 4500d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1500, false))
                valu = 1500d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1600, false))
                valu = 1600d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1800, false))
                valu = 1800d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_1700, false))
                valu = 1700d;
            else if (Operators.ConditionalCompareObjectEqual(k_PDifmax, ModConst.DPM_3000, false))
                valu = 3000d;

            return valu;
        }

        /// <summary>
        /// Delivery time from the options in priority order. A damper material above ALL_VERNICIATO
        /// gives 20. Otherwise a bypass type strictly between BS_BP and BF_BP, other than BZ_BP,
        /// gives 15. Otherwise OpzXS gives 14, and otherwise extra sealing on SERIE_F gives 12; the
        /// base is 10. The first match wins, so a unit with both XS and extra sealing gets 14.
        /// </summary>
        public static double TempoConsegna(int Serie)
        {
            double valu = 10d;
            if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.CodiceMaterialeSerranda, ModConst.ALL_VERNICIATO, false))
                valu = 20d;
            else
            {
                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.TipoByPass, ModConst.BS_BP, false)
                    && Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.TipoByPass, ModConst.BZ_BP, false)
                    && Operators.ConditionalCompareObjectLess(ModInterfaccia.dataInp.TipoByPass, ModConst.BF_BP, false))
                    valu = 15d;
                else
                {
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.OpzXS, ModConst.OP_SI, false))
                        valu = 14d;
                    else
                    {
                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.SigillaturaSuppl, ModConst.OP_SI, false) && Operators.ConditionalCompareObjectEqual(Serie, ModConst.SERIE_F, false))
                            valu = 12d;
                    }
                }
            }
            return valu;
        }

        /// <summary>
        /// Gross weight: net weight plus an area term and a perimeter term. Dimensions are turned
        /// from mm into m, then 2·H·L·5.86 + 5·(H + L)·0.84 is added. For 1000 × 2000 mm and a net
        /// weight of 100: 23.44 + 12.6 + 100 = 136.04.
        /// </summary>
        public static object calc_PesoLordo(double pesoNetto, double Altezza, double Lungh)
        {
            double valu;
            double pesoBase = 0d;
            double pesoSup = 5.86d;
            double pesoPerim = 0.84d;

            Altezza = (Altezza / 1000d);
            Lungh = Lungh / 1000d;

            valu = ((2d * (Altezza * Lungh) * (pesoBase + pesoSup)) + (5d * ((Altezza + Lungh) * pesoPerim)));

            return (valu + pesoNetto);
        }

        /// <summary>
        /// Actuator count for the whole order. The bypass types in the first list get none. Other
        /// types get 1, 2 or 3 per unit by height: up to 1300, above 1300 and below 2415, then from
        /// 2415 up. Types above BY_BP get twice that. The per-unit count is multiplied by nrRec.
        /// Height 2000, a type above BY_BP and 3 units give 2 × 2 × 3 = 12.
        /// </summary>
        public static double NrAttuatori(double Altezza, int nrRec, int kserie)
        {
            double valu = default;
            int k;

            k = ModInterfaccia.dataInp.TipoByPass;

            if (Operators.ConditionalCompareObjectEqual(k, ModConst.NO_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BS_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BZ_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BA_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BB_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BX_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BF_BP, false)
                || Operators.ConditionalCompareObjectEqual(k, ModConst.BY_BP, false))
            {
                valu = 0;
            }
            else
            {
                if (Altezza > 1300 & Altezza < 2415)
                    valu = 2;
                else if (Altezza >= 2415)
                    valu = 3;
                else
                    valu = 1;

                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.TipoByPass, ModConst.BY_BP, false))
                    valu = valu * 2;
            }


            // In DUE_SERIE the product is halved and stays a double, so 1 per unit with 3 units
            // gives 1.5.
            if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.DUE_SERIE, false))
                valu = (valu * nrRec);
            else
                valu = ((valu * nrRec) / 2d);

            // SERIE_E overrides everything above, including the zero for bypass types without
            // actuators and the multiplication by nrRec.
            if (Operators.ConditionalCompareObjectEqual(kserie, ModConst.SERIE_E, false))
                valu = 1;

            return valu;
        }

        /// <summary>
        /// Torque class from the net face area of one section. Heights above 1300 and below 2415
        /// are halved, except in SERIE_E, and heights above 2415 are divided by three. Then 80 mm
        /// of height and 60 mm of length are removed and the area is taken in m². Height 2000 and
        /// length 1500 outside SERIE_E give 920 × 1440 mm = 1.3248 m², which falls in the ≤ 1.5
        /// band and returns 8.
        /// </summary>
        public static double ValoreTorque(double Altezza, double LuExt, int kserie)
        {
            if ((Altezza > 1300 & Altezza < 2415) && Operators.ConditionalCompareObjectNotEqual(kserie, ModConst.SERIE_E, false))
                Altezza = Altezza / 2;

            if (Altezza > 2415)
                Altezza = Altezza / 3;

            Altezza = Altezza - 80;
            LuExt = LuExt - 60;

            double torque;
            double alt = Altezza;
            double lung = LuExt;
            double sup = alt * lung;
            sup = sup * 0.000001d;
            // The tests are nested, so the innermost one that passes decides: ≤ 0.8 m² gives 4, ≤
            // 1.3 gives 5, ≤ 1.5 gives 8, ≤ 2.7 gives 10, ≤ 4.2 gives 15 and ≤ 6 gives 30. An area
            // above 6 m² keeps 0.
            torque = 0;


            // INIZIO DEL PRONTO SOCORSO
            if (sup <= 6d)
            {
                torque = 30;

                if (sup <= 4.2d)
                {
                    torque = 15;

                    if (sup <= 2.7d)
                    {
                        torque = 10;

                        if (sup <= 1.5d)
                        {
                            torque = 8;

                            if (sup <= 1.3d)
                            {
                                torque = 5;

                                if (sup <= 0.8d)
                                    torque = 4;
                            }
                        }
                    }
                }
            }// FINE DEL PRONTO SOCORSO

            return torque;
        }

        /// <summary>
        /// Runs the calculator's DefrostBP for one geometry, returns its flow, and passes the
        /// calculator's MixTemperature back through MixTemp. Series X, and series B models that
        /// Is_SerieZ accepts, are sent to the calculator as SERIE_Z. Is_SerieZ is called with OP_NO
        /// here, so the modular model 3 case is never remapped. Series, model and step are written
        /// to the calculator before DefrostBP is called.
        /// </summary>
        public static double SetNoFrostQBP(int I, int k_serie, int k_modello, int k_passo, double LuAl, double Taglio, ref double MixTemp)
        {
            int kSerieCalc = k_serie;
            double valu;
            double qDefrost;
            // Taglio is reset first, so a value left by an earlier SERIE_E call cannot carry into
            // another series; only SERIE_E sets it again below.
            ModInterfaccia.IPLTCalc.Taglio = 0;

            if (Operators.ConditionalCompareObjectEqual(k_serie, ModConst.SERIE_B, false))
                if (Is_SerieZ(k_modello, k_passo, Conversions.ToInteger(ModConst.OP_NO)) == true)
                    kSerieCalc = Conversions.ToInteger(ModConst.SERIE_Z);

            if (Operators.ConditionalCompareObjectEqual(k_serie, ModConst.SERIE_X, false))
                kSerieCalc = Conversions.ToInteger(ModConst.SERIE_Z);

            if (Operators.ConditionalCompareObjectEqual(k_serie, ModConst.SERIE_E, false))
                ModInterfaccia.IPLTCalc.Taglio = Taglio;

            ModInterfaccia.IPLTCalc.SerieScelta = (short)kSerieCalc;
            ModInterfaccia.IPLTCalc.ModelloScelto = (short)k_modello;
            ModInterfaccia.IPLTCalc.CodiceDelPassoScelto = (short)k_passo;

            qDefrost = ModInterfaccia.IPLTCalc.DefrostBP(LuAl, ModInterfaccia.dataInp.iQar, ModInterfaccia.dataInp.iQae);
            MixTemp = ModInterfaccia.IPLTCalc.MixTemperature;
            valu = qDefrost;

            // Only the series is put back to the caller's k_serie; model, step and Taglio stay as
            // set here.
            ModInterfaccia.IPLTCalc.SerieScelta = (short)(k_serie);

            return valu;
        }

        /// <summary>
        /// Second pass over NumCalc result rows already in dOut. Each row's series, step, model,
        /// unit count, flank and lengths are read from the first-pass columns and pushed into the
        /// calculator by SetGeo_SecondoCalc. The row is then run through Selezione, and the
        /// calculator's outputs are copied into the SecondOUT columns of the same row, in place.
        /// dOut must therefore already be sized for both sets of columns.
        /// </summary>
        public static void RicalcoloEstate(int NumCalc, ref double[,] dOut)
        {
            int kSerie, kPasso, kMod, nRecup, kFianco, risSel;
            double luAle, luTot, luBp, taglio, pAmb = default, tOut;
            int j;

            // Loads the second-case flows, inlet temperatures and humidities into the calculator
            // once. The loop changes only geometry, so these values hold for every row.
            SetValori_SecondoCalc();

            // For the whole pass Selezione runs in VERIFICA mode, checking the geometry taken from
            // each row.
            ModInterfaccia.IPLTCalc.SelezioneVerifica = Conversions.ToShort(ModConst.VERIFICA);

            for (j = 0; j <= NumCalc - 1; j++)
            {
                // The output matrix stores codes as doubles, so they are rounded back to integers
                // before they reach the calculator.
                kSerie = (int)System.Math.Round(dOut[j, Conversions.ToInteger(ModConst.OUTCodSerie)]);
                kPasso = (int)System.Math.Round(dOut[j, Conversions.ToInteger(ModConst.OUTCodSpacing)]);
                kMod = (int)System.Math.Round(dOut[j, Conversions.ToInteger(ModConst.OUTkModello)]);
                nRecup = (int)System.Math.Round(dOut[j, Conversions.ToInteger(ModConst.OUTNumeroRecup)]);
                kFianco = (int)System.Math.Round(dOut[j, Conversions.ToInteger(ModConst.OUTFiancoSelected)]);
                luAle = dOut[j, Conversions.ToInteger(ModConst.OUTLunghAlettata)];
                luTot = dOut[j, Conversions.ToInteger(ModConst.OUTLunghTotale)];
                luBp = dOut[j, Conversions.ToInteger(ModConst.OUTLunghByPass)];
                taglio = dOut[j, Conversions.ToInteger(ModConst.OUT_TaglioE)];

                SetGeo_SecondoCalc(kSerie, kPasso, kMod, nRecup, kFianco, luAle, luTot, luBp, taglio);



                risSel = ModInterfaccia.IPLTCalc.Selezione();

                // Every output is read at index 0 of the calculator's arrays, the slot filled by
                // the single geometry just run.
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDPespulsa)] = ModInterfaccia.IPLTCalc.get_DPaEspulsa(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDPrinnovo)] = ModInterfaccia.IPLTCalc.get_DPaRinnovo(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDryEta)] = ModInterfaccia.IPLTCalc.get_EtaDry(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDryRappTemp)] = ModInterfaccia.IPLTCalc.get_RTdry(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTPotenza)] = ModInterfaccia.IPLTCalc.get_Potenza(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTRappTemp)] = ModInterfaccia.IPLTCalc.get_TemperatureRatio(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTRendimento)] = ModInterfaccia.IPLTCalc.get_Rendimento(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTTempAriaEspulsa)] = ModInterfaccia.IPLTCalc.get_TempEspulsaOut(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTTempAriaRinnovo)] = ModInterfaccia.IPLTCalc.get_TempRinnovoOut(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTUmidRelEspulsa)] = ModInterfaccia.IPLTCalc.get_UReEspulsaOut(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTUmidRelRinnovo)] = ModInterfaccia.IPLTCalc.get_UReRinnovoOut(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTVelocitaEspulsa)] = ModInterfaccia.IPLTCalc.get_VelocitaFrontaleEspulsa(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTVelocitaRinnovo)] = ModInterfaccia.IPLTCalc.get_VelocitaFrontaleRinnovo(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTCondensaE)] = ModInterfaccia.IPLTCalc.get_DxEspulsa(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTCondensaR)] = ModInterfaccia.IPLTCalc.get_DxRinnovo(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDPr_std)] = ModInterfaccia.IPLTCalc.get_DPr_std(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTDPe_std)] = ModInterfaccia.IPLTCalc.get_DPe_std(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUT_DryEta_EN13053)] = ModInterfaccia.IPLTCalc.get_CalcCOP_DryEta(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUT_DryEta_bal_designT)] = ModInterfaccia.IPLTCalc.get_Calc_DryEta_bal_designT(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTEtaWet_QarDesignT)] = ModInterfaccia.IPLTCalc.get_Eta_wet_Qar_bal_designT(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTPercSupBrinRinnovo)] = ModInterfaccia.IPLTCalc.get_PercentFrostRinnovo(0);
                dOut[j, Conversions.ToInteger(ModConst.SecondOUTPercSupBrinEspulsa)] = ModInterfaccia.IPLTCalc.get_PercentFrostEspulsa(0);

                dOut[j, Conversions.ToInteger(ModConst.SecondOUT_Qr)] = ModInterfaccia.IPLTCalc.PortataAriaRinnovo;
                dOut[j, Conversions.ToInteger(ModConst.SecondOUT_Qe)] = ModInterfaccia.IPLTCalc.PortataAriaEspulsa;

                // With Lung_Matrix 1, four more flow forms are stored: mass flows, as the
                // calculator flow times GST, and the actual volumetric flows at inlet and outlet.
                if (ModInterfaccia.dataInp.Lung_Matrix == 1)
                {
                    double qRin = ModInterfaccia.IPLTCalc.PortataAriaRinnovo;
                    double qEsp = ModInterfaccia.IPLTCalc.PortataAriaEspulsa;
                    dOut[j, Conversions.ToInteger(ModConst.SecondOUTQs_mass)] = Conversions.ToDouble(Operators.MultiplyObject(qRin, ModConst.GST));
                    dOut[j, Conversions.ToInteger(ModConst.SecondOUTQe_mass)] = Conversions.ToDouble(Operators.MultiplyObject(qEsp, ModConst.GST));

                    // For flow types other than actual, the ambient pressure is recomputed.
                    // SetPressAmb reads the altitude from dataInp rather than from its argument,
                    // writes the pressure in mbar back into PressioneAtmosferica, and returns
                    // whole mmHg, the unit Qeff_Da_Qs expects.
                    if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.TipoPortata, ModConst.PORTATA_EFFETTIVA, false))
                    {
                        double altitudine = ModInterfaccia.IPLTCalc.AltitudineSulMare;
                        {
                            PLT_CALCLib.Piastre withBlock = ModInterfaccia.IPLTCalc;
                            double argPressioneAtmosferica = withBlock.PressioneAtmosferica;
                            pAmb = ModServ.SetPressAmb(ref argPressioneAtmosferica, ref altitudine);
                            withBlock.PressioneAtmosferica = argPressioneAtmosferica;
                        }

                        dOut[j, Conversions.ToInteger(ModConst.SecondOUTQs_inlet_actual)] = ModServ.Qeff_Da_Qs(qRin, pAmb, ModInterfaccia.dataInp.SecondTempAriaRinnovoIN, ModInterfaccia.dataInp.SecondUmidRelRinnovoIN);
                        dOut[j, Conversions.ToInteger(ModConst.SecondOUTQe_inlet_actual)] = ModServ.Qeff_Da_Qs(qEsp, pAmb, ModInterfaccia.dataInp.SecondTempAriaEspulsaIN, ModInterfaccia.dataInp.SecondUmidRelEspulsaIN);
                    }
                    else
                    {
                        // Actual flows need no conversion at the inlet. pAmb still takes the
                        // stored mmHg, so the outlet conversions below use the same pressure.
                        pAmb = ModInterfaccia.dataInp.iPmmHg;
                        dOut[j, Conversions.ToInteger(ModConst.SecondOUTQs_inlet_actual)] = qRin;
                        dOut[j, Conversions.ToInteger(ModConst.SecondOUTQe_inlet_actual)] = qEsp;
                    }

                    // Outlet flows are converted at the outlet temperature and humidity stored a
                    // few lines above, so those columns must be filled before this point.
                    tOut = dOut[j, Conversions.ToInteger(ModConst.SecondOUTTempAriaRinnovo)];
                    double urOut = dOut[j, Conversions.ToInteger(ModConst.SecondOUTUmidRelRinnovo)];
                    dOut[j, Conversions.ToInteger(ModConst.SecondOUTQs_outlet_actual)] = ModServ.Qeff_Da_Qs(qRin, pAmb, tOut, urOut);
                    tOut = dOut[j, Conversions.ToInteger(ModConst.SecondOUTTempAriaEspulsa)];
                    urOut = dOut[j, Conversions.ToInteger(ModConst.SecondOUTUmidRelEspulsa)];
                    dOut[j, Conversions.ToInteger(ModConst.SecondOUTQe_outlet_actual)] = ModServ.Qeff_Da_Qs(qEsp, pAmb, tOut, urOut);
                }
            }
        }

        /// <summary>
        /// Prepares the calculator for the second case. The flows are converted by AdeguoPortataStd
        /// with the SECONDO_CALCOLO code at the stored pressure iPmmHg, and the second inlet
        /// temperatures and humidities are copied. iPmmHg must already hold the pressure, as
        /// SetPressAmb leaves it.
        /// </summary>
        public static void SetValori_SecondoCalc()
        {
            double Qr = default, Qe = default;

            AdeguoPortataStd(Conversions.ToInteger(ModConst.SECONDO_CALCOLO), ModInterfaccia.dataInp.iPmmHg, ref Qr, ref Qe);

            ModInterfaccia.IPLTCalc.PortataAriaRinnovo = Qr;
            ModInterfaccia.IPLTCalc.PortataAriaEspulsa = Qe;
            ModInterfaccia.IPLTCalc.TempInAriaRinnovo = ModInterfaccia.dataInp.SecondTempAriaRinnovoIN;
            ModInterfaccia.IPLTCalc.UmidRelRinnovoIN = ModInterfaccia.dataInp.SecondUmidRelRinnovoIN;
            ModInterfaccia.IPLTCalc.TempInAriaEspulsa = ModInterfaccia.dataInp.SecondTempAriaEspulsaIN;
            ModInterfaccia.IPLTCalc.UmidRelEspulsaIn = ModInterfaccia.dataInp.SecondUmidRelEspulsaIN;
        }

        /// <summary>
        /// Fills Qr and Qe with calculator-ready flows. CodChiama 0 takes the standard first-case
        /// inputs, and 1 takes the Second* inputs. Any other code leaves every input at 0, which
        /// gives zero flows. PmmHg is in mmHg, as Qstandard expects.
        /// </summary>
        public static void AdeguoPortataStd(int CodChiama, double PmmHg, ref double Qr, ref double Qe)
        {
            double tQr = default, tQe = default, TAriaRin = default, TAriaEsp = default, tUmRr = default, tUmRe = default;

            switch (CodChiama)
            {
                case 0:
                    tQr = ModInterfaccia.dataInp.PortataAriaRinnovoStd;
                    tQe = ModInterfaccia.dataInp.PortataAriaEspulsaStd;
                    TAriaRin = ModInterfaccia.dataInp.TempAriaRinnovoIN;
                    TAriaEsp = ModInterfaccia.dataInp.TempAriaEspulsaIN;
                    tUmRr = ModInterfaccia.dataInp.UmidRelRinnovoIN;
                    tUmRe = ModInterfaccia.dataInp.UmidRelEspulsaIN;
                    break;
                case 1:
                    tQr = ModInterfaccia.dataInp.SecondPortataAriaRinnovo;
                    tQe = ModInterfaccia.dataInp.SecondPortataAriaEspulsa;
                    TAriaRin = ModInterfaccia.dataInp.SecondTempAriaRinnovoIN;
                    TAriaEsp = ModInterfaccia.dataInp.SecondTempAriaEspulsaIN;
                    tUmRr = ModInterfaccia.dataInp.SecondUmidRelRinnovoIN;
                    tUmRe = ModInterfaccia.dataInp.SecondUmidRelEspulsaIN;
                    break;
            }

            // When the Password field equals the fixed literal, the flows pass through
            // unconverted. Otherwise Qstandard converts them according to dataInp.TipoPortata.
            if (ModInterfaccia.dataInp.Password != "PASSWORD_PLACEHOLDER")
            {
                Qr = (double)ModServ.Qstandard(tQr, PmmHg, TAriaRin, tUmRr, ModInterfaccia.dataInp.TipoPortata);
                Qe = (double)ModServ.Qstandard(tQe, PmmHg, TAriaEsp, tUmRe, ModInterfaccia.dataInp.TipoPortata);
            }
            else
            {
                Qr = tQr;
                Qe = tQe;
            }
        }

        /// <summary>
        /// Writes one result row's geometry into the shared calculator. The AZ option is on only
        /// for the AZ flank. DUE_SERIE uses the total length with one unit per series. Otherwise
        /// several units run as PARALLELO on the finned length LuAle, and a single unit runs on the
        /// total length in the mode from dataInp. SERIE_B may be remapped to SERIE_Z, and only
        /// SERIE_E keeps taglio.
        /// </summary>
        private static void SetGeo_SecondoCalc(int kserie, int kpasso, int kMod, int NumRecup, int fiaSelected, double LuAle, double LTot, double LBp, double taglio)
        {
            if (Operators.ConditionalCompareObjectEqual(fiaSelected, ModConst.k_FIANCO_AZ, false))
                ModInterfaccia.IPLTCalc.OpzioneAZ = Conversions.ToShort(ModConst.OP_SI);
            else
                ModInterfaccia.IPLTCalc.OpzioneAZ = Conversions.ToShort(ModConst.OP_NO);


            ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = (short)fiaSelected;
            ModInterfaccia.IPLTCalc.SerieScelta = (short)kserie;
            ModInterfaccia.IPLTCalc.CodiceDelPassoScelto = (short)kpasso;
            ModInterfaccia.IPLTCalc.ModelloScelto = (short)kMod;

            // This tests the calculator's current ModoCalcolo, which the other branch rewrites to
            // PARALLELO or to dataInp.ModoCalcolo. The mode left by one row therefore takes part
            // in the decision for the next.
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.ModoCalcolo, ModConst.DUE_SERIE, false))
            {
                ModInterfaccia.IPLTCalc.TipoLunghezzaScelta = Conversions.ToShort(ModConst.LUNG_EXT);
                ModInterfaccia.IPLTCalc.LunghezzaScelta = LTot;
                ModInterfaccia.IPLTCalc.ModoCalcolo = ModInterfaccia.IPLTCalc.ModoCalcolo;
                ModInterfaccia.IPLTCalc.NumeroApparecchiInSerie = 1;
            }
            else
            {
                ModInterfaccia.IPLTCalc.NumeroApparecchiInSerie = (short)NumRecup;

                if (NumRecup > 1)
                {
                    ModInterfaccia.IPLTCalc.TipoLunghezzaScelta = Conversions.ToShort(ModConst.LUNG_ALE);
                    ModInterfaccia.IPLTCalc.LunghezzaScelta = LuAle;
                    ModInterfaccia.IPLTCalc.ModoCalcolo = Conversions.ToShort(ModConst.PARALLELO);
                }
                else
                {
                    ModInterfaccia.IPLTCalc.TipoLunghezzaScelta = Conversions.ToShort(ModConst.LUNG_EXT);
                    ModInterfaccia.IPLTCalc.LunghezzaScelta = LTot;
                    ModInterfaccia.IPLTCalc.ModoCalcolo = (short)ModInterfaccia.dataInp.ModoCalcolo;
                }
            }

            ModInterfaccia.IPLTCalc.DataLunghezzaByPass = LBp;
            // The Z remap uses the calculator's ApparecchiModulari as the modular flag and runs
            // after SerieScelta is written. The calculator sees SERIE_Z for those models while the
            // dOut row keeps the B code.
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SerieScelta, ModConst.SERIE_B, false))
            {
                int i = ModInterfaccia.IPLTCalc.ApparecchiModulari;
                if (Is_SerieZ(kMod, kpasso, i))
                    ModInterfaccia.IPLTCalc.SerieScelta = Conversions.ToShort(ModConst.SERIE_Z);
            }
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SerieScelta, ModConst.SERIE_E, false))
                ModInterfaccia.IPLTCalc.Taglio = taglio;
            else
                ModInterfaccia.IPLTCalc.Taglio = 0;
        }

        /// <summary>
        /// Decides whether the second case should run, and checks only when NoCalSecond is 1. Cod
        /// becomes 1 when SecondPortataAriaRinnovo is not positive and 2 when
        /// SecondPortataAriaEspulsa is not positive; when both fail, the later test wins. The
        /// result is true only when Cod stays 0. With any other NoCalSecond the result is false and
        /// Cod is left untouched.
        /// </summary>
        public static bool GoSecondoCalcolo(ref int Cod)
        {
            bool ser = false;

            if (ModInterfaccia.dataInp.NoCalSecond == 1)
            {
                ser = true;
                Cod = 0;
                if (ModInterfaccia.dataInp.SecondPortataAriaRinnovo <= 0)
                    Cod = 1;
                if (ModInterfaccia.dataInp.SecondPortataAriaEspulsa <= 0)
                    Cod = 2;

                if (Cod > 0)
                    ser = false;
            }

            return ser;
        }

        /// <summary>
        /// Writes one timestamped text log under DirLog, creating the folder if needed. It dumps
        /// ten string inputs and ninety numeric inputs. When CodErr is between 1 and 899, it treats
        /// CodErr as the number of result rows and writes ten strings and 101 numbers for each. Any
        /// other CodErr is written alone as sOut[0,0]. Each array must be at least that large, or
        /// the indexing throws.
        /// </summary>
        public static  void ScrivoLog(string DirLog, int CodErr, string[] ssInp, double[] ddInp, double[,] ddOut, string[,] ssOut)
        {
            string kKenFile, StrVale;
            int i, j;
            string StrValo;
            bool If_SeErr;

            if (((CodErr > 0) & (CodErr < 900)))
                If_SeErr = true;
            else
                If_SeErr = false;

            StrValo = "";

            // The file name carries the time to the second, so two calls within the same second
            // target the same file, and File.Create below truncates it.
            StrVale = Strings.Format(DateAndTime.Now, "yyMMdd_hhmmss");
            string kk = DirLog;
            
            if (!(System.IO.Directory.Exists(kk)))
                System.IO.Directory.CreateDirectory(kk);

            kKenFile = kk + "\\RecuBox_" + StrVale + ".txt";
            // Creating and closing the file first makes sure it exists and is empty before it is
            // opened in Append mode.
            System.IO.FileStream ffff = System.IO.File.Create(kKenFile);
            ffff.Close();
            FileSystem.FileOpen(1, kKenFile, OpenMode.Append, OpenAccess.Default, OpenShare.Default, -1);

            for (i = 0; i <= 9; i++)
            {
                StrValo = "sInp[" + Conversions.ToString(i) + "] = " + ssInp[i];
                FileSystem.PrintLine(1, StrValo);
            }

            for (i = 0; i <= 89; i++)
            {
                StrValo = "dInp[" + Conversions.ToString(i) + "] = " + Conversions.ToString(ddInp[i]);
                FileSystem.PrintLine(1, StrValo);
            }

            if (If_SeErr)
            {
                // With CodErr 3, rows 0 to 2 of ssOut and ddOut are written, 111 lines per row.
                for (j = 0; j <= CodErr - 1; j++)
                {
                    for (i = 0; i <= 9; i++)
                    {
                        StrValo = "sOut[" + Conversions.ToString(j) + "," + Conversions.ToString(i) + "] = " + ssOut[j, i];
                        FileSystem.PrintLine(1, StrValo);
                    }

                    for (i = 0; i <= 100; i++)
                    {
                        StrValo = "dOut[" + Conversions.ToString(j) + "," + Conversions.ToString(i) + "] = " + Conversions.ToString(ddOut[j, i]);
                        FileSystem.PrintLine(1, StrValo);
                    }
                }
            }
            else
            {
                StrValo = "sOut[0,0] = " + Conversions.ToString(CodErr);
                FileSystem.PrintLine(1, StrValo);
            }
            FileSystem.FileClose(1);
        }


        /// <summary>
        /// Older semicolon-separated log in the application directory. It writes four lines: input
        /// headers, input values, output headers and output values, built by the Matrice* helpers.
        /// The file is created empty before the first line and reopened in Append mode for each
        /// line. Only the first result row of dOut and sOut is logged.
        /// </summary>
        public static void ScrivoLog_old(int CodErr, double[,] dOut, string[,] sOut)
        {
            string strIntestaInp, strIntestaOut, strValoInp, strValoOut, strFile, strData;
            int riga;
            string strRiga = "";
            string strDir;

            strIntestaInp = "";
            strIntestaOut = "";
            strValoInp = "";
            strValoOut = "";

            strData = Strings.Format(DateAndTime.Now, "ddmmyy_hmm");
            strDir = My.MyProject.Application.Info.DirectoryPath;
            strFile = strDir + "\\Log" + strData + ".txt";

            MatriceInput(ref strIntestaInp);
            MatriceValoInput(ref strValoInp);
            MatriceOutput(ref strIntestaOut);
            MatriceValoOutput(CodErr, dOut, sOut, ref strValoOut);

            for (riga = 0; riga <= 3; riga++)
            {
                switch (riga)
                {
                    case 0:
                        strRiga = strIntestaInp;
                        break;
                    case 1:
                        strRiga = strValoInp;
                        break;
                    case 2:
                        strRiga = strIntestaOut;
                        break;
                    case 3:
                        strRiga = strValoOut;
                        break;
                }

                if (riga == 0)
                {
                    System.IO.FileStream ff1 = System.IO.File.Create(strFile);
                    ff1.Close();
                }

                FileSystem.FileOpen(1, strFile, OpenMode.Append, OpenAccess.Default, OpenShare.Default, -1);
                FileSystem.PrintLine(1, strRiga);
                FileSystem.FileClose(new int[] { 1 });
            }
        }

        /// <summary>
        /// Turns 40 input fields, indexes 0 to 39, into one semicolon-separated line with no
        /// trailing separator. Each position lines up by index with the header of the same index in
        /// MatriceInput. The last two fields are a fixed tag and the application version.
        /// </summary>
        public static void MatriceValoInput(ref string StrInp)
        {
            string[] a = new string[41];

            a[0] = Conversions.ToString(ModInterfaccia.dataInp.PortataAriaRinnovoStd);
            a[1] = Conversions.ToString(ModInterfaccia.dataInp.TempAriaRinnovoIN);
            a[2] = Conversions.ToString(ModInterfaccia.dataInp.UmidRelRinnovoIN);
            a[3] = Conversions.ToString(ModInterfaccia.dataInp.PortataAriaEspulsaStd);
            a[4] = Conversions.ToString(ModInterfaccia.dataInp.TempAriaEspulsaIN);
            a[5] = Conversions.ToString(ModInterfaccia.dataInp.UmidRelEspulsaIN);
            a[6] = Conversions.ToString(ModInterfaccia.dataInp.ModoCalcolo);
            a[7] = Conversions.ToString(ModInterfaccia.dataInp.NumeroApparecchiInSerie);
            a[8] = Conversions.ToString(ModInterfaccia.dataInp.Patm);
            a[9] = Conversions.ToString(ModInterfaccia.dataInp.Altitudine);
            a[10] = Conversions.ToString(ModInterfaccia.dataInp.Serie);
            a[11] = Conversions.ToString(ModInterfaccia.dataInp.CodeTempRange);
            a[12] = Conversions.ToString(ModInterfaccia.dataInp.materiale);
            a[13] = Conversions.ToString(ModInterfaccia.dataInp.DPmax);
            a[14] = Conversions.ToString(ModInterfaccia.dataInp.RendimentoMin);
            a[15] = Conversions.ToString(ModInterfaccia.dataInp.TipoRendimentoMinimo);
            a[16] = Conversions.ToString(ModInterfaccia.dataInp.AltezzaEsterna);
            a[17] = Conversions.ToString(ModInterfaccia.dataInp.LunghezzaEsterna);
            a[18] = Conversions.ToString(ModInterfaccia.dataInp.Passo);
            a[19] = Conversions.ToString(ModInterfaccia.dataInp.SigillaturaSuppl);
            a[20] = Conversions.ToString(ModInterfaccia.dataInp.OpzAZ);
            a[21] = Conversions.ToString(ModInterfaccia.dataInp.OpzAR);
            a[22] = Conversions.ToString(ModInterfaccia.dataInp.OpzAE);
            a[23] = Conversions.ToString(ModInterfaccia.dataInp.OpzCD);
            a[24] = Conversions.ToString(ModInterfaccia.dataInp.OpzCS);
            a[25] = Conversions.ToString(ModInterfaccia.dataInp.OpzNS);
            a[26] = Conversions.ToString(ModInterfaccia.dataInp.OpzRF);
            a[27] = Conversions.ToString(ModInterfaccia.dataInp.OpzTV);
            a[28] = Conversions.ToString(ModInterfaccia.dataInp.OpzXS);
            a[29] = Conversions.ToString(ModInterfaccia.dataInp.TipoByPass);
            a[30] = Conversions.ToString(ModInterfaccia.dataInp.LunghezzaByPass);
            a[31] = Conversions.ToString(ModInterfaccia.dataInp.LatoBypass);
            a[32] = Conversions.ToString(ModInterfaccia.dataInp.PosizioneAlbero);
            a[33] = Conversions.ToString(ModInterfaccia.dataInp.SporgenzaAlbero);
            a[34] = Conversions.ToString(ModInterfaccia.dataInp.SezioneAlbero);
            a[35] = Conversions.ToString(ModInterfaccia.dataInp.LatoBypass);
            a[36] = Conversions.ToString(ModInterfaccia.dataInp.CodiceMaterialeSerranda);
            a[37] = ModInterfaccia.dataInp.Password;
            a[38] = "PLTXX";
            a[39] = My.MyProject.Application.Info.Version.ToString();

            // Works like joining a[0] to a[39] with ";". The first field starts the string, so
            // whatever StrInp held on entry is replaced, and only the last field is added without
            // a separator.
            for (int i = 0; i <= 39; i++)
            {
                if (i == 0)
                    StrInp = a[0] + ";";
                else
                {
                    if (i != 39)
                        StrInp = StrInp + a[i] + ";";
                    else
                        StrInp = StrInp + a[i];
                }
            }
        }

        /// <summary>
        /// Turns the first result row into one line of 30 fields: CodErr, 28 numbers taken from row
        /// 0 of dOut by their ModConst column codes, and the string in sOut[0,0]. The fields line
        /// up by index with the headers of MatriceOutput.
        /// </summary>
        public static void MatriceValoOutput(int CodErr, double[,] dOut, string[,] sOut, ref string StrValoOut)
        {
            string[] a = new string[31];

            a[0] = Conversions.ToString(CodErr);
            a[1] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTSingDoppio)]);
            a[2] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTPrezzo)]);
            a[3] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTPotenza)]);
            a[4] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTRendimento)]);
            a[5] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTDryEta)]);
            a[6] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTRappTemp)]);
            a[7] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTDryRappTemp)]);
            a[8] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTBrinaStartTemp)]);
            a[9] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)]);
            a[10] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTUmidRelRinnovo)]);
            a[11] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTVelocitaRinnovo)]);
            a[12] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTDPrinnovo)]);
            a[13] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTCondensaRinnovo)]);
            a[14] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OutPercSupBrinRinnovo)]);
            a[15] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTTempAriaEspulsa)]);
            a[16] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTUmidRelEspulsa)]);
            a[17] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTVelocitaEspulsa)]);
            a[18] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTDPespulsa)]);
            a[19] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTCondensaEspulsa)]);
            a[20] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OutPercSupBrinEspulsa)]);
            a[21] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTAltezzaRecup)]);
            a[22] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTLunghAlettata)]);
            a[23] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTLunghByPass)]);
            a[24] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTLunghTotale)]);
            a[25] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTPeso)]);
            a[26] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTEfEnergetica)]);
            a[27] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTClasseRecu)]);
            a[28] = Conversions.ToString(dOut[0, Conversions.ToInteger(ModConst.OUTDP_Max)]);
            a[29] = sOut[0, 0];


            for (int i = 0; i <= 29; i++)
            {
                if (i == 0)
                    StrValoOut = a[0] + ";";
                else
                {
                    if (i != 29)
                        StrValoOut = StrValoOut + a[i] + ";";
                    else
                        StrValoOut = StrValoOut + a[i];
                }
            }
        }

        /// <summary>
        /// Header line for MatriceValoInput: 40 names in the same index order, joined with ";" and
        /// no trailing separator.
        /// </summary>
        public static void MatriceInput(ref string StrInp)
        {

            string[] a = new string[41];

            a[0] = "Portata_Rin";
            a[1] = "Temp_Rin";
            a[2] = "Umid_Rin";
            a[3] = "Portata_Exp";
            a[4] = "Temp_Exp";
            a[5] = "Umid_Exp";
            a[6] = "ModoCalc";
            a[7] = "Num_Parallelo";
            a[8] = "Pressione";
            a[9] = "Altitudine";
            a[10] = "Serie";
            a[11] = "Campo di Temperatura";
            a[12] = "materiale";
            a[13] = "DP_Max";
            a[14] = "Rendimento_Min";
            a[15] = "Tipo_Rendimento";
            a[16] = "Altezza";
            a[17] = "Lunghezza";
            a[18] = "Passo";
            a[19] = "Opz_SC";
            a[20] = "Opz_AZ";
            a[21] = "Opz_AR";
            a[22] = "Opz_AE";
            a[23] = "Opz_CD";
            a[24] = "Opz_CS";
            a[25] = "Opz_NS";
            a[26] = "Opz_RF";
            a[27] = "Opz_TV";
            a[28] = "Opz_XS";
            a[29] = "Tipo_ByPass";
            a[30] = "Lunghezza_BP";
            a[31] = "Lato_BP";
            a[32] = "Pos_Albero";
            a[33] = "Sporg_Albero";
            a[34] = "Sez_Albero";
            a[35] = "LatoDia_Albero";
            a[36] = "Mat_Serr";
            a[37] = "PassWord";
            a[38] = "RelePLT";
            a[39] = "ReleRecamB";

            for (int i = 0; i <= 39; i++)
            {
                if (i == 0)
                    StrInp = a[0] + ";";
                else
                {
                    if (i != 39)
                        StrInp = StrInp + a[i] + ";";
                    else
                        StrInp = StrInp + a[i];
                }
            }
        }

        /// <summary>
        /// Header line for MatriceValoOutput: 30 names lined up by index with its fields; the first
        /// one labels the CodErr value.
        /// </summary>
        public static  void MatriceOutput(ref string StrOut)
        {
            string[] a = new string[41];

            a[0] = "NumRecu";
            a[1] = "Sing_Doppio";
            a[2] = "Prezzo";
            a[3] = "Pot";
            a[4] = "Rend";
            a[5] = "RendSecco";
            a[6] = "Rap_Temp";
            a[7] = "Rap_TempSecco";
            a[8] = "TempInitBrina";
            a[9] = "TempRin";
            a[10] = "UmidRin";
            a[11] = "VeloRin";
            a[12] = "DpRin";
            a[13] = "CondensaRin";
            a[14] = "SupBrinataRin";
            a[15] = "TempExp";
            a[16] = "UmidExp";
            a[17] = "VeloExp";
            a[18] = "DpExp";
            a[19] = "CondensaExp";
            a[20] = "SupBrinataExp";
            a[21] = "Altezza";
            a[22] = "LungAle";
            a[23] = "LungByPass";
            a[24] = "LungTotale";
            a[25] = "PesoLordo";
            a[26] = "EffEnergetica";
            a[27] = "Classe";
            a[28] = "DeltaMax";
            a[29] = "Sigla";

            for (int i = 0; i <= 29; i++)
            {
                if (i == 0)
                    StrOut = a[0] + ";";
                else
                {
                    if (i != 29)
                        StrOut = StrOut + a[i] + ";";
                    else
                        StrOut = StrOut + a[i];
                }
            }
        }

        /// <summary>
        /// Screens the input record before a calculation and stops at the first rule that fails,
        /// returning false with that rule's code in CodErr; true with CodErr 0 means every rule
        /// passed. The order is: inlet temperature ceiling, flow range, pressure or altitude range,
        /// the IEC series restriction, then the CALC_ROTA checks on diameter, step, speed and
        /// options. Last come the CALC_PIASTRE checks on options, humidity, damper and series
        /// material.
        /// </summary>
        public static bool ControlloInput(int TipoCalc, ref int CodErr)
        {
            bool valo = true;

            double Ta = default, Te = default;
            int n;

            CodErr = 0;

            // The ceiling depends on the calculation type and is compared with the hotter inlet.
            // Under CALC_ROTA, inlets of 80 and 20 fail because 80 exceeds 75, while exactly 75
            // passes.
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                n = Conversions.ToInteger(TEMP_LIMITE_V);
            else
            {
                n = Conversions.ToInteger(TEMP_LIMITE_ROTA);
            }

            Ta = ModInterfaccia.dataInp.TempAriaRinnovoIN;
            Te = ModInterfaccia.dataInp.TempAriaEspulsaIN;
            if (System.Math.Max(Ta, Te) > n)
            {
                CodErr = Conversions.ToInteger(ERR_TEMP_MAX);
                valo = false;
            }
            else
            {
                // The second-case inlet temperatures are held to the same ceiling, but only when
                // NoCalSecond is 1.
                if (ModInterfaccia.dataInp.NoCalSecond == 1)
                {
                    Ta = ModInterfaccia.dataInp.SecondTempAriaRinnovoIN;
                    Te = ModInterfaccia.dataInp.SecondTempAriaEspulsaIN;
                    if (System.Math.Max(Ta, Te) > n)
                    {
                        CodErr = Conversions.ToInteger(ERR_TEMP_MAX);
                        valo = false;
                        return valo;
                    }
                }


                // Ta and Te are reused for the flows here. The smaller must reach PORTATA_MIN_SH
                // and the larger must not exceed PORTATA_MAX_SH; both failures report
                // ERRINPUT_PORTATE.
                Ta = ModInterfaccia.dataInp.PortataAriaRinnovoStd;
                Te = ModInterfaccia.dataInp.PortataAriaEspulsaStd;
                if (Operators.ConditionalCompareObjectLess(System.Math.Min(Ta, Te), PORTATA_MIN_SH, false))
                {
                    CodErr = Conversions.ToInteger(ERRINPUT_PORTATE);
                    valo = false;
                }
                else
                {
                    if (Operators.ConditionalCompareObjectGreater(System.Math.Max(Ta, Te), PORTATA_MAX_SH, false))
                    {
                        CodErr = Conversions.ToInteger(ERRINPUT_PORTATE);
                        valo = false;
                    }
                    else
                    {
                        if (ModInterfaccia.dataInp.NoCalSecond == 1)
                        {
                            Ta = ModInterfaccia.dataInp.PortataAriaRinnovoStd;
                            Te = ModInterfaccia.dataInp.PortataAriaEspulsaStd;
                            if (Operators.ConditionalCompareObjectLess(System.Math.Min(Ta, Te), PORTATA_MIN_SH, false))
                            {
                                CodErr = Conversions.ToInteger(ERRINPUT_PORTATE);
                                valo = false;
                                return valo;
                            }
                            if (Operators.ConditionalCompareObjectGreater(System.Math.Max(Ta, Te), PORTATA_MAX_SH, false))
                            {
                                CodErr = Conversions.ToInteger(ERRINPUT_PORTATE);
                                valo = false;
                                return valo;
                            }
                        }


                        // Patm 0 means the pressure comes from the altitude, so the altitude must
                        // lie within −700 to 4200 m. A nonzero Patm, read in mbar as SetPressAmb
                        // does, must lie within 600 to 1100. The bounds themselves pass.
                        if (ModInterfaccia.dataInp.Patm == 0)
                        {
                            if (ModInterfaccia.dataInp.Altitudine > 4200d | ModInterfaccia.dataInp.Altitudine < -700d)
                            {
                                CodErr = Conversions.ToInteger(ERRINPUT_PRESSIONE);
                                valo = false;
                                return valo;
                            }
                        }
                        else
                        {
                            if (ModInterfaccia.dataInp.Patm < 600 | ModInterfaccia.dataInp.Patm > 1100)
                            {
                                CodErr = Conversions.ToInteger(ERRINPUT_ALTITUDO);
                                valo = false;
                                return valo;
                            }
                        }


                        // SERIE_E is refused when Calc_IEC is 1.
                        if (ModInterfaccia.dataInp.Calc_IEC == 1)
                            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.Serie, ModConst.SERIE_E, false))
                            {
                                CodErr = Conversions.ToInteger(ERR_COD_SERIE);
                                valo = false;
                                return valo;
                            }

                        // CALC_ROTA checks. A zero diameter is accepted only in SINGOLO mode. The
                        // step must be one that TornoSePassoCorretto accepts, step 10 is refused
                        // once a diameter is given, and the diameter itself must then pass
                        // ControlloDiaRotore.
                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_ROTA, false))
                        {
                            if (ModInterfaccia.dataInp.dia_mm == 0)
                                if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.SINGOLO, false))
                                {
                                    CodErr = Conversions.ToInteger(ERRINPUT_DIME_MODO_CALC);
                                    valo = false;
                                    return valo;
                                }

                            valo = TornoSePassoCorretto(ref CodErr);
                            if (!valo)
                                return valo;

                            if (ModInterfaccia.dataInp.dia_mm > 0)
                                if (ModInterfaccia.dataInp.passo_rota == 10)
                                {
                                    CodErr = Conversions.ToInteger(ERR_PASSO_FISSO);
                                    valo = false;
                                    return valo;
                                }

                            valo = ControlloDiaRotore(ref CodErr);
                            if (!valo) return valo;

                            // With Opz_RuotaSettorized set, a given diameter must be above 1200;
                            // 1200 or less is refused.
                            if (ModInterfaccia.dataInp.Opz_RuotaSettorized == 1 & ModInterfaccia.dataInp.dia_mm > 0d)
                                if (ModInterfaccia.dataInp.dia_mm <= 1200d)
                                {
                                    CodErr = Conversions.ToInteger(ERRINPUT_SETTORIZZATA);
                                    valo = false;
                                    return valo;
                                }

                            // RPM 0 means no speed was given and skips the check; otherwise 5 to
                            // 20 inclusive is accepted.
                            if (ModInterfaccia.dataInp.RPM != 0)
                                if (ModInterfaccia.dataInp.RPM < 5 | ModInterfaccia.dataInp.RPM > 20)
                                {
                                    CodErr = Conversions.ToInteger(ERR_RPM);
                                    valo = false;
                                    return valo;
                                }

                            // Diameters above DIA_MAX_RECU carry extra limits: PowerBelt at most
                            // POWER_STD, no MATROTA_AR material, no kMatTel above 0, no Tel_TP
                            // above 3000, and a posFlussi among the ten codes 101, 111 and so on
                            // up to 191.
                            if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.dia_mm, Mod_RotaConst.DIA_MAX_RECU, false))
                            {
                                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.PowerBelt, Mod_RotaConst.POWER_STD, false))
                                {
                                    CodErr = Conversions.ToInteger(ERRINPUT_POWERBELT);
                                    valo = false;
                                    return valo;
                                }
                                if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.mate_rota, Mod_RotaConst.MATROTA_AR, false))
                                {
                                    CodErr = Conversions.ToInteger(ERR_RECO_MAT_RUOTA);
                                    valo = false;
                                    return valo;
                                }

                                if (ModInterfaccia.dataInp.kMatTel > 0)
                                {
                                    CodErr = Conversions.ToInteger(ERRINPUT_TEL_TV);
                                    valo = false;
                                    return valo;
                                }

                                if (ModInterfaccia.dataInp.dia_mm > 3000d)
                                    if (ModInterfaccia.dataInp.Tel_TP == 1)
                                    {
                                        CodErr = Conversions.ToInteger(ERRINPUT_TEL_TP);
                                        valo = false;
                                        return valo;
                                    }

                                switch (ModInterfaccia.dataInp.posFlussi)
                                {
                                    case 101:
                                    case 111:
                                    case 121:
                                    case 131:
                                    case 141:
                                    case 151:
                                    case 161:
                                    case 171:
                                    case 181:
                                    case 191:
                                        valo = true;
                                        break;
                                    default:
                                        CodErr = Conversions.ToInteger(ERRINPUT_POS_DRIVE);
                                        valo = false;
                                        return valo;
                                }
                            }

                            // DP_Fix must lie within −500 to 500 inclusive, whatever the diameter.
                            if (ModInterfaccia.dataInp.DP_Fix < -500d | ModInterfaccia.dataInp.DP_Fix > 500d)
                            {
                                CodErr = Conversions.ToInteger(ERRINPUT_DP_FIX);
                                valo = false;
                                return valo;
                            }
                        }

                        // CALC_PIASTRE checks. n is reused as the hotter inlet temperature rounded
                        // to a whole number, so 90.4 rounds to 90 and still passes the OpzNS
                        // limit, while 90.6 fails.
                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                        {
                            Ta = ModInterfaccia.dataInp.TempAriaRinnovoIN;
                            Te = ModInterfaccia.dataInp.TempAriaEspulsaIN;
                            n = (int)System.Math.Round(System.Math.Max(Ta, Te));



                            if (ModInterfaccia.dataInp.OpzNS == 1)
                                if (n > 90)
                                {
                                    CodErr = Conversions.ToInteger(ERR_NS);
                                    valo = false;
                                    return valo;
                                }

                            // OpzXS is accepted only for SERIE_F or ALL_SERIE.
                            if (ModInterfaccia.dataInp.OpzXS == 1)
                                if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.Serie, ModConst.SERIE_F, false) && Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.Serie, ModConst.ALL_SERIE, false))
                                {
                                    CodErr = Conversions.ToInteger(ERR_XS);
                                    valo = false;
                                    return valo;
                                }
                            string sValoError = "";
                            // The negated conversion turns true into −1 and false into 0, so n ==
                            // 0 means the humidity check failed.
                            n = -(ControlloInputAriaUmida(ref ModInterfaccia.dataInp, ref sValoError) ? 1 : 0);
                            if (n == 0)
                            {
                                CodErr = Conversions.ToInteger(ERR_UMIDITA);
                                valo = false;

                            }
                            else
                            {
                                // For bypass types from BP_BP upward with a damper material above
                                // ALL_VERNICIATO, the shape string from ModSigla.TornoStrCarPerno
                                // must be "R" for positions POS_PA and POS_PB and "S" for any
                                // other position. Types BC_BP and BE_BP are then refused outright
                                // with ERR_SERR_MAT.
                                if (Operators.ConditionalCompareObjectGreaterEqual(ModInterfaccia.dataInp.TipoByPass, ModConst.BP_BP, false))
                                    if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.CodiceMaterialeSerranda, ModConst.ALL_VERNICIATO, false))
                                    {
                                        string strPerno = ModSigla.TornoStrCarPerno(ModInterfaccia.dataInp.SezioneAlbero, ModInterfaccia.dataInp.SporgenzaAlbero, ModInterfaccia.dataInp.DiametroAlbero);
                                        int by = ModInterfaccia.dataInp.PosizioneAlbero;

                                        if (Operators.ConditionalCompareObjectEqual(by, ModConst.POS_PA, false) || Operators.ConditionalCompareObjectEqual(by, ModConst.POS_PB, false))
                                        {
                                            if (strPerno != "R")
                                            {
                                                CodErr = Conversions.ToInteger(ERR_PERNO_FORMA);
                                                valo = false;
                                                return valo;
                                            }
                                        }
                                        else
                                        {
                                            if (strPerno != "S")
                                            {
                                                CodErr = Conversions.ToInteger(ERR_PERNO_FORMA);
                                                valo = false;
                                                return valo;
                                            }
                                        }

                                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.TipoByPass, ModConst.BC_BP, false) || Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.TipoByPass, ModConst.BE_BP, false))
                                        {
                                            CodErr = Conversions.ToInteger(ERR_SERR_MAT);
                                            valo = false;
                                            return valo;
                                        }
                                    }

                                // Above the TEMP_N range, SerrandaPerRangeTemp refuses the
                                // ALL_VERNICIATO and ALLUMINIO materials unless the type is NO_BP,
                                // BS_BP or BZ_BP.
                                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.CodeTempRange, ModConst.TEMP_N, false))
                                    if (!SerrandaPerRangeTemp((int)(ModInterfaccia.dataInp.TipoByPass), (int)(ModInterfaccia.dataInp.CodiceMaterialeSerranda)))
                                    {
                                        CodErr = Conversions.ToInteger(ERR_SERR_MAT_RANGE_TEMP);
                                        valo = false;
                                        return valo;
                                    }

                                // SERIE_X accepts only materials up to MATE_AL. This last check
                                // sets the code without returning early, since nothing follows it.
                                if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.Serie, ModConst.SERIE_X, false))
                                    if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.materiale, ModConst.MATE_AL, false))
                                    {
                                        CodErr = Conversions.ToInteger(ERR_SERIE_MATE);
                                        valo = false;
                                    }


                            }
                        }
                    }
                }
            }
            return valo;
        }

        /// <summary>
        /// Checks each inlet state for impossible humidity at the pressure in atm. Patm = 0 takes
        /// the pressure from the altitude. The second-case states are checked when NoCalSecond
        /// is 0, the opposite flag value to ControlloInput's second-case checks.
        /// </summary>
        public static bool ControlloInputAriaUmida(ref ModInterfaccia.t_inputData inp, ref string sValoError)
        {
            bool valo = true;
            double PatmAtm;
            int ab;

            // Patm is in mbar; dividing by 1013.25 gives atmospheres, the unit
            // WetBulbRelHumidityErr works in, so 1013.25 mbar gives 1. With Patm 0 the mbar value
            // computed from the altitude is divided the same way.
            PatmAtm = inp.Patm / 1013.25;
            if (inp.Patm == 0)
                PatmAtm = Conversions.ToDouble(AltitudePressAmb(Conversions.ToInteger(ModConst.DATA_H), inp.Altitudine)) / 1013.25;

            // The Rinnovo inlet is tested before the Espulsa inlet. The first state that fails
            // stops the checks, and its message stays in sValoError.
            ab = WetBulbRelHumidityErr(PatmAtm, inp.TempAriaRinnovoIN, inp.UmidRelRinnovoIN, ref sValoError);
            if (ab > 0)
                valo = false;
            else
            {
                ab = WetBulbRelHumidityErr(PatmAtm, inp.TempAriaEspulsaIN, inp.UmidRelEspulsaIN, ref sValoError);
                if (ab > 0)
                    valo = false;
                else
                {
                    if (inp.NoCalSecond == 0)
                    {
                        ab = WetBulbRelHumidityErr(PatmAtm, inp.SecondTempAriaRinnovoIN, inp.SecondUmidRelRinnovoIN, ref sValoError);
                        if (ab > 0)
                        {
                            valo = false;
                            return valo;
                        }

                        ab = WetBulbRelHumidityErr(PatmAtm, inp.SecondTempAriaEspulsaIN, inp.SecondUmidRelEspulsaIN, ref sValoError);
                        if (ab > 0)
                        {
                            valo = false;
                            return valo;
                        }
                    }
                    valo = true;
                }
            }

            return valo;
        }

        /// <summary>
        /// Checks one air state. It returns 0 when the state is possible; otherwise it returns the
        /// highest acceptable relative humidity in whole percent and writes the same limit into
        /// VaStr as "Max …%". UR above 100 returns 100. Otherwise the state fails when the vapour
        /// partial pressure would reach Pat or the humidity ratio would exceed 0.4, and the limit
        /// is the UR that gives exactly 0.4.
        /// </summary>
        public static int WetBulbRelHumidityErr(double Pat, double DB, double UR, ref string VaStr)
        {
            int valu = 0;
            double xRel = 0;
            double pVap, urMax, xMax;

            if (UR > 100d)
            {
                urMax = 100d;
                VaStr = "Max " + Strings.Format(urMax, "##.0") + " %";
                valu = (int)System.Math.Round(urMax);
            }
            else
            {
                xMax = 0.4d;
                pVap = B_PressioneVapore(DB);
                // B_Calc_X is called only while the partial pressure is below Pat; at or above it
                // the denominator would be zero or negative.
                if (pVap * UR / 100d < Pat)
                    xRel = B_Calc_X(Pat, DB, UR / 100d);

                if ((pVap * UR / 100d >= Pat) | (xRel > xMax))
                {
                    // Solving X = 0.622·p / (Pat − p) for X = 0.4 gives p = 0.4·Pat / 1.022, and
                    // dividing by pVap gives the humidity. At 1 atm and 80 °C pVap is about 0.468
                    // atm, so the limit is about 83.7 %, and a UR of 90 is refused with 84.
                    urMax = xMax * Pat / (pVap * (0.622d + xMax)) * 100d;
                    VaStr = "Max " + Strings.Format(urMax, "##.0") + " %";
                    valu = (int)System.Math.Round(urMax);
                }
            }
            return valu;
        }

        /// <summary>
        /// Says whether a damper type and material suit the raised temperature ranges. NO_BP, BS_BP
        /// and BZ_BP always pass; any other type fails only with ALL_VERNICIATO or ALLUMINIO.
        /// </summary>
        private static bool SerrandaPerRangeTemp(int TipoBp, int kMatBp)
        {
            bool ser;

            if (Operators.ConditionalCompareObjectEqual(TipoBp, ModConst.NO_BP, false) || Operators.ConditionalCompareObjectEqual(TipoBp, ModConst.BS_BP, false) || Operators.ConditionalCompareObjectEqual(TipoBp, ModConst.BZ_BP, false))
                ser = true;
            else
            {
                if (Operators.ConditionalCompareObjectEqual(kMatBp, ModConst.ALL_VERNICIATO, false) || Operators.ConditionalCompareObjectEqual(kMatBp, ModConst.ALLUMINIO, false))
                    ser = false;
                else
                    ser = true;
            }
            return ser;
        }

        /// <summary>
        /// Puts the hotter of two temperatures into a range code: up to TEMP_LIMITE_N (90) gives
        /// TEMP_N, up to TEMP_LIMITE_D (150) gives TEMP_D, and anything hotter gives TEMP_V.
        /// Temperatures of 120 and 60 therefore give TEMP_D.
        /// </summary>
        private static int TornaRangeTemp(double Temp_r, double Temp_e)
        {
            int valu;
            double t;


            t = System.Math.Max(Temp_r, Temp_e);
            if (Operators.ConditionalCompareObjectLessEqual(t, TEMP_LIMITE_N, false))
                valu = Conversions.ToInteger(ModConst.TEMP_N);
            else
            {
                if (Operators.ConditionalCompareObjectLessEqual(t, TEMP_LIMITE_D, false))
                    valu = Conversions.ToInteger(ModConst.TEMP_D);
                else
                {
                    valu = Conversions.ToInteger(ModConst.TEMP_V);
                }
            }
            return valu;
        }

        /// <summary>
        /// Validates a given diameter; 0 or a negative value skips every test and passes. A
        /// diameter above DIA_MAX or below DIA_MIN fails. Up to DIA_MAX_RECU the last two digits
        /// must be "00" or "50" unless CliePass.Perm_1 is set, so a value ending in 50 passes and
        /// one ending in 30 fails. Above DIA_MAX_RECU they must be "00". Failures return false with
        /// ERR_DIA.
        /// </summary>
        private static bool ControlloDiaRotore(ref int Err)
        {
            bool ser;
            string s1, s2;
            bool OKDiame = false;
            ser = true;
            Err = 0;
            s1 = "";

            if (ModInterfaccia.dataInp.dia_mm > 0)
                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.dia_mm, Mod_RotaConst.DIA_MAX, false))
                {
                    ser = false;
                    Err = Conversions.ToInteger(ERR_DIA);
                }
                else
                {
                    s2 = Conversions.ToString(ModInterfaccia.dataInp.dia_mm);
                    // The digits are taken from the text form of dia_mm, so a value with a
                    // fractional part ends in other characters and never matches.
                    s1 = Strings.Trim(Strings.Right(s2, 2));
                    if (Operators.ConditionalCompareObjectGreaterEqual(ModInterfaccia.dataInp.dia_mm, Mod_RotaConst.DIA_MIN, false))
                    {
                        if (Operators.ConditionalCompareObjectLessEqual(ModInterfaccia.dataInp.dia_mm, Mod_RotaConst.DIA_MAX_RECU, false))
                            if (ModInterfaccia.CliePass.Perm_1 == false)
                            {
                                if (s1 == "00" | s1 == "50")
                                    OKDiame = true;
                            }
                            else
                                OKDiame = true;

                        if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.dia_mm, Mod_RotaConst.DIA_MAX_RECU, false))
                            if (OKDiame == false)
                                if (s1 == "00")
                                    OKDiame = true;
                    }

                    if (OKDiame == false)
                    {
                        Err = Conversions.ToInteger(ERR_DIA);
                        ser = OKDiame;
                    }
                }
            return ser;
        }

        /// <summary>
        /// Accepts only passo_rota values 1, 2, 3, 4, 5, 7 and 10, with 7 allowed only for material
        /// MATROTA_AZ; any other value fails with ERR_COD_PASSO. The loop stops at the first match,
        /// so the material test runs only for the matched value.
        /// </summary>
        private static bool TornoSePassoCorretto(ref int Err)
        {
            bool ser;
            int i, valPasso = default;
            bool OKPasso = false;
            ser = true;
            Err = 0;

            for (i = 0; i <= 6; i++)
            {
                switch (i)
                {
                    case 0:
                        valPasso = 1;
                        break;
                    case 1:
                        valPasso = 2;
                        break;
                    case 2:
                        valPasso = 3;
                        break;
                    case 3:
                        valPasso = 4;
                        break;
                    case 4:
                        valPasso = 5;
                        break;
                    case 5:
                        valPasso = 7;
                        break;
                    case 6:
                        valPasso = 10;
                        break;
                }

                if (ModInterfaccia.dataInp.passo_rota == valPasso)
                {
                    OKPasso = true;
                    if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.mate_rota, Mod_RotaConst.MATROTA_AZ, false))
                        if (ModInterfaccia.dataInp.passo_rota == 7)
                            OKPasso = false;

                    break;
                }
            }

            if (OKPasso == false)
            {
                Err = Conversions.ToInteger(ERR_COD_PASSO);
                ser = OKPasso;
            }

            return ser;

        }

    }

}
