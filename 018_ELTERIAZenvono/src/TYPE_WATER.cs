/*
 * Computes liquid properties of water from temperature, optionally blended with one of two glycol
 * mixtures chosen by the shared static D_WATER settings. Each liquid method converts T to Celsius,
 * scales it, and evaluates a polynomial for pure water. When D_WATER.GlycolCode is 1 or 2 and
 * D_WATER.VolX is positive, the same method replaces or blends that result with double-exponential
 * fits stored per volume fraction in the tables at the end of the class. Gas, phase-boundary and
 * enthalpy/entropy overrides return fixed constants, and PrL combines muL, CpL and lamL.
 */
using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// The AFLUID overrides ignore P and X for the liquid properties. Composition comes only from
    /// the static D_WATER, so the result of every call depends on the values D_WATER holds at that
    /// moment.
    /// </summary>
    internal class TYPE_WATER : AFLUID
    {
        /// <summary>
        /// Shared instance built with FluidCategory.SPPS. Any other category needs a separate
        /// instance created through the constructor.
        /// </summary>
        internal static readonly TYPE_WATER Water = new TYPE_WATER(FluidCategory.SPPS);

        /// <summary>
        /// Static and shared by all TYPE_WATER instances. Changing GlycolCode or VolX on it changes
        /// the results of CpL, lamL, muL and rhoL everywhere at once, but not betaL.
        /// </summary>
        internal static readonly DATA_WATER D_WATER = new DATA_WATER();

        /// <summary>
        /// Only stores the category. The coefficient tables are static, so every instance computes
        /// the same values.
        /// </summary>
        internal TYPE_WATER(FluidCategory category)
        {
            Category = category;
        }

        /// <summary>
        /// Gas-phase value is fixed at 0 for any input.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Only this liquid property has no glycol blending, so it always describes pure water
        /// whatever D_WATER holds.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double TK = T;
            double TCI;
            // T is taken as Kelvin. Celsius is scaled by 100 here, while the other liquid methods
            // scale by 200, so their coefficients are not interchangeable.
            TCI = (TK - 273.15) / 100d;
            double B;
            // Fifth-order polynomial in TCI. At 0 °C (TCI = 0) it gives -0.0654. At 100 °C (TCI =
            // 1) the terms sum to 0.0846 - 0.5551 + 1.4773 - 1.8842 + 1.6786 - 0.0654 = 0.7358.
            B = 0.0846 * TCI * TCI * TCI * TCI * TCI - 0.5551 * TCI * TCI * TCI * TCI + 1.4773 * TCI * TCI * TCI - 1.8842 * TCI * TCI + 1.6786 * TCI - 0.0654;
            return B;
        }

        /// <summary>
        /// Gas-phase value is fixed at 0 for any input.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Starts from a pure-water polynomial. If a glycol mixture is active, it interpolates
        /// linearly in VolX between fitted curves on the 10..60 grid. Below the first grid point it
        /// blends between pure water and the 10 curve.
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            double TK = T;
            double TCI;
            TCI = (TK - 273.15) / 200d;
            double DW;
            // Pure-water baseline. At 0 °C, TCI = 0 and DW = 1000 * 4.2136 = 4213.6.
            DW = 1000d * (0.682 * TCI * TCI * TCI * TCI - 1.2039 * TCI * TCI * TCI + 1.1693 * TCI * TCI - 0.3631 * TCI + 4.2136);
            double C1, C2, C3, X4;
            int N, NN;
            // A GlycolCode other than 1 or 2, or a VolX of zero or less, skips both branches and
            // returns the pure-water polynomial unchanged.
            if (D_WATER.GlycolCode == 1 && D_WATER.VolX > 0)
            {
                // C2 is the first grid fraction and C3 the grid step. The segment index below is
                // found arithmetically from these, so the V table must stay evenly spaced from
                // V[1] upward.
                C2 = CpL_AEG_V[1];
                double XMax = CpL_AEG_V[11];
                C3 = CpL_AEG_V[2] - CpL_AEG_V[1];
                // Clamping to V[11] keeps N at most 11. At VolX = 60 or more: N = (int)(50/5) + 1
                // = 11 and X4 = 0, so the result is exactly the row-11 fit.
                C1 = Math.Min(XMax, D_WATER.VolX);
                // Below the first grid point, N = 0 marks pure water as the lower end of the
                // blend. VolX = 6 gives X4 = 0.6, so the result is 0.4 * water + 0.6 * row-1 fit.
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    // Truncation picks the segment whose lower grid point is V[N]. VolX = 27 gives
                    // N = (int)(17/5) + 1 = 4, so V[4] = 25 and X4 = (27 - 25)/5 = 0.4,
                    // interpolating 60% of the 25 row and 40% of the 30 row. A VolX of exactly 15
                    // gives N = 2 and X4 = 0, which is the 15 row itself.
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - CpL_AEG_V[N]) / C3;
                }
                NN = N + 1;
                // The tables have indices 0..11, so NN = 12 (the clamped top case) would be out of
                // range. There X4 is 0, so setting C1 to 0 removes the upper term without changing
                // the result.
                if (NN <= 11)
                {
                    C1 = CpL_AEG_A[NN] * Math.Exp(CpL_AEG_B[NN] * TK) + CpL_AEG_C[NN] * Math.Exp(CpL_AEG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                // Only when N > 0 is the lower end a fitted row. For N = 0 the lower end stays the
                // pure-water value, which is why slot 0 of every table (NaN) is never read.
                if (N > 0)
                {
                    DW = CpL_AEG_A[N] * Math.Exp(CpL_AEG_B[N] * TK) + CpL_AEG_C[N] * Math.Exp(CpL_AEG_D[N] * TK);
                }
                // Linear blend over the segment. X4 runs from 0 at the lower grid point toward 1
                // at the upper one.
                DW = DW * (1d - X4) + C1 * X4;
            }
            else if (D_WATER.GlycolCode == 2 && D_WATER.VolX > 0)
            {
                // Same lookup and blend as the GlycolCode 1 branch, reading the _APG tables
                // instead of the _AEG tables.
                C2 = CpL_APG_V[1];
                double XMax = CpL_APG_V[11];
                C3 = CpL_APG_V[2] - CpL_APG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - CpL_APG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = CpL_APG_A[NN] * Math.Exp(CpL_APG_B[NN] * TK) + CpL_APG_C[NN] * Math.Exp(CpL_APG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    DW = CpL_APG_A[N] * Math.Exp(CpL_APG_B[N] * TK) + CpL_APG_C[N] * Math.Exp(CpL_APG_D[N] * TK);
                }
                DW = DW * (1d - X4) + C1 * X4;
            }
            return DW;
        }

        /// <summary>
        /// Enthalpy values here and in hL and hLG are fixed at 1 whatever the temperature,
        /// pressure, composition or quality.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            return 1d;
        }

        internal override double hL(double T, double P, double X)
        {
            return 1d;
        }

        internal override double hLG(double T, double P, double X, double q)
        {
            return 1d;
        }

        /// <summary>
        /// Gas-phase value is fixed at 0 for any input.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Same structure as CpL: a pure-water polynomial, optionally replaced or blended through
        /// the lamL tables by D_WATER's glycol setting.
        /// </summary>
        internal override double lamL(double T, double P, double X)
        {
            double TK = T;
            double TCI;
            double DK;
            TCI = (TK - 273.15) / 200d;
            // Cubic in TCI = Celsius/200. At 0 °C it gives 0.001 * 559.44 = 0.55944.
            DK = 0.001 * (143.09 * ((TCI) * (TCI) * (TCI)) - 485.02 * ((TCI) * (TCI)) + 446.63 * TCI + 559.44);
            double C1, C2, C3, X4;
            int N, NN;
            // Segment search, clamping and the NN and N guards follow the CpL scheme. For example,
            // VolX = 27 blends 60% of the 25 row with 40% of the 30 row.
            if (D_WATER.GlycolCode == 1 && D_WATER.VolX > 0)
            {
                C2 = lamL_AEG_V[1];
                double XMax = lamL_AEG_V[11];
                C3 = lamL_AEG_V[2] - lamL_AEG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - lamL_AEG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = lamL_AEG_A[NN] * Math.Exp(lamL_AEG_B[NN] * TK) + lamL_AEG_C[NN] * Math.Exp(lamL_AEG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    DK = lamL_AEG_A[N] * Math.Exp(lamL_AEG_B[N] * TK) + lamL_AEG_C[N] * Math.Exp(lamL_AEG_D[N] * TK);
                }
                DK = DK * (1d - X4) + C1 * X4;
            }
            else if (D_WATER.GlycolCode == 2 && D_WATER.VolX > 0)
            {
                // Same lookup as above, using the lamL_APG tables for GlycolCode 2.
                C2 = lamL_APG_V[1];
                double XMax = lamL_APG_V[11];
                C3 = lamL_APG_V[2] - lamL_APG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - lamL_APG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = lamL_APG_A[NN] * Math.Exp(lamL_APG_B[NN] * TK) + lamL_APG_C[NN] * Math.Exp(lamL_APG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    DK = lamL_APG_A[N] * Math.Exp(lamL_APG_B[N] * TK) + lamL_APG_C[N] * Math.Exp(lamL_APG_D[N] * TK);
                }
                DK = DK * (1d - X4) + C1 * X4;
            }
            return DK;

        }

        /// <summary>
        /// Gas-phase value is fixed at 0 for any input.
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Same structure as CpL: a pure-water quartic, optionally replaced or blended through the
        /// muL tables by D_WATER's glycol setting.
        /// </summary>
        internal override double muL(double T, double P, double X)
        {
            double TK = T;
            double TCI;
            double EW;
            TCI = (TK - 273.15) / 200d;
            // Scaled by 1e-6. At 0 °C only the constant term remains, giving 0.001716.
            EW = 0.000001 * (8300.1 * ((TCI) * (TCI) * (TCI) * (TCI)) - 21188d * ((TCI) * (TCI) * (TCI)) + 19863d * ((TCI) * (TCI)) - 8525.4 * TCI + 1716d);
            double C1, C2, C3, X4;
            int N, NN;
            // Segment search, clamping and blending as in CpL. VolX at or above 60 yields the
            // row-11 fit alone.
            if (D_WATER.GlycolCode == 1 && D_WATER.VolX > 0)
            {
                C2 = muL_AEG_V[1];
                double XMax = muL_AEG_V[11];
                C3 = muL_AEG_V[2] - muL_AEG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - muL_AEG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = muL_AEG_A[NN] * Math.Exp(muL_AEG_B[NN] * TK) + muL_AEG_C[NN] * Math.Exp(muL_AEG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    EW = muL_AEG_A[N] * Math.Exp(muL_AEG_B[N] * TK) + muL_AEG_C[N] * Math.Exp(muL_AEG_D[N] * TK);
                }
                EW = EW * (1d - X4) + C1 * X4;
            }
            else if (D_WATER.GlycolCode == 2 && D_WATER.VolX > 0)
            {
                // Same lookup as above, using the muL_APG tables for GlycolCode 2.
                C2 = muL_APG_V[1];
                double XMax = muL_APG_V[11];
                C3 = muL_APG_V[2] - muL_APG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - muL_APG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = muL_APG_A[NN] * Math.Exp(muL_APG_B[NN] * TK) + muL_APG_C[NN] * Math.Exp(muL_APG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    EW = muL_APG_A[N] * Math.Exp(muL_APG_B[N] * TK) + muL_APG_C[N] * Math.Exp(muL_APG_D[N] * TK);
                }
                EW = EW * (1d - X4) + C1 * X4;
            }
            return EW;
        }

        /// <summary>
        /// Fixed at 100.0 for any temperature and composition, as is Pd below.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            return 100.0;
        }

        /// <summary>
        /// Fixed at 9999 for any composition.
        /// </summary>
        internal override double Pcr(double X)
        {
            return 9999;
        }

        internal override double Pd(double T, double X)
        {
            return 100.0;
        }

        internal override double PrG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Each of the three calls reads D_WATER separately, so D_WATER must not change between
        /// them for the result to describe one mixture. A lamL of 0 would make the division give an
        /// infinite or NaN result.
        /// </summary>
        internal override double PrL(double T, double P, double X)
        {
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// Gas-phase value is fixed at 0 for any input.
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            return 0d;
        }

        /// <summary>
        /// Same structure as CpL: a pure-water quadratic, optionally replaced or blended through
        /// the rhoL tables by D_WATER's glycol setting.
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            double TK = T;
            double TCI;
            double GW;
            TCI = (TK - 273.15) / 200d;
            // At 0 °C this gives 1002.5. At 100 °C, TCI = 0.5, so -25.585 - 18.2265 + 1002.5 =
            // 958.6885.
            GW = -102.34 * TCI * TCI - 36.453 * TCI + 1002.5;
            double C1, C2, C3, X4;
            int N, NN;
            // Segment search, clamping and blending as in CpL. VolX = 6 gives 0.4 * water + 0.6 *
            // row-1 fit.
            if (D_WATER.GlycolCode == 1 && D_WATER.VolX > 0)
            {
                C2 = rhoL_AEG_V[1];
                double XMax = rhoL_AEG_V[11];
                C3 = rhoL_AEG_V[2] - rhoL_AEG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - rhoL_AEG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = rhoL_AEG_A[NN] * Math.Exp(rhoL_AEG_B[NN] * TK) + rhoL_AEG_C[NN] * Math.Exp(rhoL_AEG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    GW = rhoL_AEG_A[N] * Math.Exp(rhoL_AEG_B[N] * TK) + rhoL_AEG_C[N] * Math.Exp(rhoL_AEG_D[N] * TK);
                }
                GW = GW * (1d - X4) + C1 * X4;
            }
            else if (D_WATER.GlycolCode == 2 && D_WATER.VolX > 0)
            {
                // Same lookup as above, using the rhoL_APG tables for GlycolCode 2.
                C2 = rhoL_APG_V[1];
                double XMax = rhoL_APG_V[11];
                C3 = rhoL_APG_V[2] - rhoL_APG_V[1];
                C1 = Math.Min(XMax, D_WATER.VolX);
                if (C1 <= C2)
                {
                    N = 0;
                    X4 = C1 / C2;
                }
                else
                {
                    N = (int)((C1 - C2) / C3) + 1;
                    X4 = (C1 - rhoL_APG_V[N]) / C3;
                }
                NN = N + 1;
                if (NN <= 11)
                {
                    C1 = rhoL_APG_A[NN] * Math.Exp(rhoL_APG_B[NN] * TK) + rhoL_APG_C[NN] * Math.Exp(rhoL_APG_D[NN] * TK);
                }
                else
                {
                    C1 = 0;
                }
                if (N > 0)
                {
                    GW = rhoL_APG_A[N] * Math.Exp(rhoL_APG_B[N] * TK) + rhoL_APG_C[N] * Math.Exp(rhoL_APG_D[N] * TK);
                }
                GW = GW * (1d - X4) + C1 * X4;
            }
            return GW;
        }

        /// <summary>
        /// Entropy values here and in sL are fixed at 1 whatever the inputs.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            return 1d;
        }

        /// <summary>
        /// Fixed at 0 for any temperature and composition.
        /// </summary>
        internal override double sigma(double T, double X)
        {
            return 0d;
        }

        internal override double sL(double T, double P, double X)
        {
            return 1d;
        }

        /// <summary>
        /// Returns 273.15 whatever the pressure and composition, as does Td below.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            return 273.15;
        }

        internal override double Td(double P, double X)
        {
            return 273.15;
        }

        /// <summary>
        /// Specific volumes here and in vL are fixed at 1 and are not derived from rhoL.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            return 1d;
        }

        internal override double vL(double T, double P, double X)
        {
            return 1d;
        }

        /// <summary>
        /// Both phase compositions, here and in XL, are fixed at 0 whatever T and P.
        /// </summary>
        internal override double XG(double T, double P)
        {
            return 0d;
        }

        internal override double XL(double T, double P)
        {
            return 0d;
        }

        #region Dimension
        /// <summary>
        /// Each property and mixture has five parallel arrays. Row i fits A[i]*exp(B[i]*TK) +
        /// C[i]*exp(D[i]*TK) at the fraction V[i], with TK in Kelvin. Index 0 is a NaN placeholder
        /// so that rows are numbered 1..11. All five arrays of a set must keep the same length and
        /// row order.
        /// </summary>
        private static readonly double[] CpL_AEG_A = { double.NaN, -704.338, -187.0493, -220.6955, -365.5894, -649.9688, -1115.62, -1702.525, -2114.5, -2129.313, -1939.074, -1751.948 };
        private static readonly double[] CpL_AEG_B = { double.NaN, -0.01969398, -0.00890586, -0.004879991, -0.002910737, -0.001830151, -0.00121594, -0.0008926914, -0.0007866513, -0.000846971, -0.001014317, -0.001238427 };
        private static readonly double[] CpL_AEG_C = { double.NaN, 3506.127, 3389.461, 3312.352, 3312.761, 3444.188, 3752.79, 4179.135, 4426.597, 4272.369, 3908.349, 3543.238 };
        private static readonly double[] CpL_AEG_D = { double.NaN, 0.0004273494, 0.000486788, 0.0005285939, 0.000545143, 0.0005320109, 0.0004950736, 0.0004572486, 0.0004526674, 0.0004965039, 0.0005730238, 0.0006622025 };
        /// <summary>
        /// Evenly spaced grid of 10 to 60 in steps of 5. The lookup derives row numbers from V[1],
        /// V[2] - V[1] and V[11], so any change must keep the spacing uniform and the top value in
        /// slot 11.
        /// </summary>
        private static readonly double[] CpL_AEG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Several middle rows pair very large A and C values of opposite sign with B and D near
        /// zero. The two terms largely cancel, so coefficients must be kept at full printed
        /// precision.
        /// </summary>
        private static readonly double[] CpL_APG_A = { double.NaN, -340.0048, -188.0358, -254.271, -2049.447, -963140.2, -3.615155e+06, 6.28833e+08, 3.675935e+07, -2847.467, -1312.886, -1020.465 };
        private static readonly double[] CpL_APG_B = { double.NaN, -0.01244843, -0.007352354, -0.003193926, -0.0004961889, 8.600232e-06, 9.556353e-06, 6.607146e-06, 1.999638e-06, -0.000641042, -0.001547491, -0.002344735 };
        private static readonly double[] CpL_APG_C = { double.NaN, 3663.874, 3567.711, 3559.415, 5237.718, 966185.4, 3.618049e+06, -6.288302e+08, -3.675678e+07, 5242.582, 3514.707, 3017.9 };
        private static readonly double[] CpL_APG_D = { double.NaN, 0.0003699371, 0.0004313097, 0.0004591713, 0.0002794589, 1.139899e-05, 1.037969e-05, 6.601944e-06, 1.90249e-06, 0.0003981135, 0.000665715, 0.0008323344 };
        private static readonly double[] CpL_APG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Fit coefficients for the lamL blend under GlycolCode 1, laid out the same way as the CpL
        /// tables.
        /// </summary>
        private static readonly double[] lamL_AEG_A = { double.NaN, 130.0769, -6.835118, -43.59632, -417.7108, -20.21832, -444.6887, -26.69405, 18.76585, -3.835251, -13.33631, -1.016727 };
        private static readonly double[] lamL_AEG_B = { double.NaN, -0.003818696, -0.004712706, -0.003812255, -0.003628512, -0.00372214, -0.003435307, -0.003432932, -0.003058329, -0.003775341, -0.003126824, -0.007763901 };
        private static readonly double[] lamL_AEG_C = { double.NaN, -131.6893, 5.370658, 42.34551, 416.6223, 19.27967, 443.8928, 26.0301, -19.307, 3.392899, 12.99, 0.5271753 };
        private static readonly double[] lamL_AEG_D = { double.NaN, -0.003904803, -0.002986408, -0.003596, -0.003608391, -0.003339211, -0.003420093, -0.003204846, -0.003337151, -0.002462096, -0.002811505, -0.0005099343 };
        private static readonly double[] lamL_AEG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Fit coefficients for the lamL blend under GlycolCode 2.
        /// </summary>
        private static readonly double[] lamL_APG_A = { double.NaN, -32.33926, -8.923634, -55.76507, -29.31649, -8.907529, -2.472439, -19.14627, -19.1847, 99.78062, -63.51338, -1.220621 };
        private static readonly double[] lamL_APG_B = { double.NaN, -0.004116996, -0.004592124, -0.003948956, -0.003976491, -0.004278216, -0.006354982, -0.00383606, -0.003743198, -0.003479228, -0.003484496, -0.006181988 };
        private static readonly double[] lamL_APG_C = { double.NaN, 30.68656, 7.421059, 54.45013, 28.15846, 7.89253, 1.436777, 18.42329, 18.59413, -100.245, 63.14905, 0.8614049 };
        private static readonly double[] lamL_APG_D = { double.NaN, -0.003751621, -0.003277075, -0.003773064, -0.00366858, -0.00331483, -0.001966928, -0.003490884, -0.00343885, -0.00352959, -0.003414034, -0.001690813 };
        private static readonly double[] lamL_APG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Fit coefficients for the muL blend under GlycolCode 1. Rows 1 and 2 share the same B and
        /// D exponents.
        /// </summary>
        private static readonly double[] muL_AEG_A = { double.NaN, 74.62102, 99.04111, 1686.449, 3185.094, 4047.018, 106449.5, 97764.74, 1.673929e+06, 7.987178e+06, 1.085664e+07, 1.411863e+07 };
        private static readonly double[] muL_AEG_B = { double.NaN, -0.04013348, -0.04013348, -0.05104022, -0.05262531, -0.05209286, -0.06416602, -0.06282921, -0.07364711, -0.07934545, -0.07983581, -0.07997618 };
        private static readonly double[] muL_AEG_C = { double.NaN, 0.007975985, 0.008901808, 0.07742379, 0.1258039, 0.05527943, 0.1264736, 0.2697144, 0.9419847, 1.726914, 2.942417, 6.008872 };
        private static readonly double[] muL_AEG_D = { double.NaN, -0.008594308, -0.008594308, -0.01432032, -0.01560944, -0.01295687, -0.01457306, -0.01691362, -0.02002392, -0.0213285, -0.02270013, -0.02456473 };
        private static readonly double[] muL_AEG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Fit coefficients for the muL blend under GlycolCode 2. A grows to the order of 1e10 at
        /// high fractions, with B falling accordingly.
        /// </summary>
        private static readonly double[] muL_APG_A = { double.NaN, 108.3516, 1807.744, 3341.714, 7178.515, 112088.8, 417323.3, 1.573386e+07, 2.836958e+08, 3.795497e+09, 1.318938e+10, 4.249784e+10 };
        private static readonly double[] muL_APG_B = { double.NaN, -0.04013348, -0.05038525, -0.0511247, -0.05224903, -0.06173182, -0.06524298, -0.07856858, -0.08908557, -0.09875831, -0.1027431, -0.1061254 };
        private static readonly double[] muL_APG_C = { double.NaN, 0.007666501, 0.04138481, 0.02852221, 0.006109242, 0.1447299, 0.0996383, 2.837819, 10.16177, 86.53654, 265.7716, 999.5241 };
        private static readonly double[] muL_APG_D = { double.NaN, -0.008594308, -0.01275681, -0.01146865, -0.006700107, -0.01552514, -0.01399355, -0.02341318, -0.02647726, -0.032739, -0.03584637, -0.03954665 };
        private static readonly double[] muL_APG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// In every row, A and C are nearly opposite and B is close to D. The density comes from
        /// the small difference of two large terms, so even tiny edits to one coefficient move the
        /// result sharply.
        /// </summary>
        private static readonly double[] rhoL_AEG_A = { double.NaN, -9.704786e+06, 3.405211e+07, -1.639742e+08, 6.35261e+07, -3.246077e+08, 2.920961e+07, -6.596393e+06, 1.168371e+06, -3.230199e+07, -2.36213e+07, 6.471096e+07 };
        private static readonly double[] rhoL_AEG_B = { double.NaN, -0.002697887, -0.00269608, -0.002693169, -0.002688921, -0.002683516, -0.002676398, -0.002667991, -0.002654392, -0.002650343, -0.002658471, -0.002667526 };
        private static readonly double[] rhoL_AEG_C = { double.NaN, 9.705458e+06, -3.405143e+07, 1.639749e+08, -6.352539e+07, 3.246085e+08, -2.920886e+07, 6.597163e+06, -1.167581e+06, 3.23028e+07, 2.362211e+07, -6.471014e+07 };
        private static readonly double[] rhoL_AEG_D = { double.NaN, -0.002697338, -0.002696237, -0.002693136, -0.002689005, -0.002683499, -0.002676579, -0.002667191, -0.002658872, -0.002650182, -0.002658249, -0.002667608 };
        private static readonly double[] rhoL_AEG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

        /// <summary>
        /// Fit coefficients for the rhoL blend under GlycolCode 2. These rely on the same
        /// near-cancellation of the two exponential terms, so they must stay exactly paired.
        /// </summary>
        private static readonly double[] rhoL_APG_A = { double.NaN, -1.623529e+07, 2.313393e+07, -1.610991e+07, -1.08936e+07, 7.89354e+06, 4.151598e+07, -2.969638e+06, 1.281482e+07, -8.890789e+07, -8.91658e+07, 1.545858e+07 };
        private static readonly double[] rhoL_APG_B = { double.NaN, -0.002741783, -0.002781241, -0.002815748, -0.002844341, -0.002866343, -0.002883213, -0.002894554, -0.002897072, -0.002894156, -0.002907624, -0.002923445 };
        private static readonly double[] rhoL_APG_C = { double.NaN, 1.623595e+07, -2.313326e+07, 1.611058e+07, 1.089428e+07, -7.892853e+06, -4.151528e+07, 2.970352e+06, -1.281409e+07, 8.890864e+07, 8.916656e+07, -1.545781e+07 };
        private static readonly double[] rhoL_APG_D = { double.NaN, -0.002741448, -0.002781481, -0.002815397, -0.002843815, -0.002867076, -0.002883353, -0.002892593, -0.002897524, -0.002894092, -0.002907559, -0.00292382 };
        private static readonly double[] rhoL_APG_V = { double.NaN, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };
        #endregion
    }
}
