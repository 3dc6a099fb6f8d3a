/*
 * Computes moist-air properties from closed-form expressions in temperature T and humidity ratio
 * X, with algebraic inverses where they exist. Dew point and the temperature for a saturated
 * enthalpy have no closed form, so Tdp and TofhsP pass the bracket P_Tmin..P_Tmax to
 * FZero2.FZEROL2 with an error callback. The callbacks receive only T, so each solver first stores
 * its inputs in tmp1 and tmp2. Air and MoistAir differ only in Category.
 */
using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Gas model for humid or dry air
    /// </summary>
    internal sealed class TYPE_AIR : AGAS
    {

        /// <summary>
        /// Index 0 is unused. Pws reads C[1]..C[7] below 273.15 and C[8]..C[13] otherwise.
        /// </summary>
        private static readonly double[] C = new double[] { double.NaN, -5674.5359, 6.3925247, -0.009677843, 6.2215701E-07, 2.0747825E-09, -9.484024E-13, 4.1635019, -5800.2206, 1.3914993, -0.048640239, 0.000041764768, -1.4452093E-08, 6.5459673 };
        private static readonly double P_Tmin = 250.0;
        private static readonly double P_Tmax = 373.0;

        /// <summary>
        /// Callback scratch: P and X for Tdp, hs and P for TofhsP.
        /// </summary>
        private double tmp1;
        private double tmp2;

        internal TYPE_AIR(GasCategory Category)
        {
            this.Category = Category;
        }

        private void ErrTdp(ref double err, double T)
        {
            // Relative humidity at the trial T; the error is zero where it reaches 1.
            double Psat = this.rofTPX(T, tmp1, tmp2);
            err = 1.0 - Psat;
        }

        private void ErrTofhsP(ref double err, double T)
        {
            // Saturated humidity ratio (r = 1) at the trial T, so the error vanishes where
            // saturated enthalpy equals hs.
            double XX = this.XofTPr(T, tmp2, 1.0);
            double hh = this.hG(T, tmp2, XX);
            err = hh - tmp1;
        }

        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T;
        }

        internal override double CpG(double T, double P, double X)
        {
            // Forward difference over 0.01, scaled by 100. Because hG is linear in T, this gives
            // 1006 + 1850·X.
            return 100.0 * (this.hG(T + 0.01, P, X) - this.hG(T, P, X));
        }

        internal override double dhsdT(double T, double P)
        {
            // Central difference over ±1 along saturation. X is recomputed at each end because the
            // saturated X changes with T.
            double XX = this.XofTPr(T + 1.0, P, 1.0);
            double XX2 = this.XofTPr(T - 1.0, P, 1.0);
            return (this.hG(T + 1.0, P, XX) - this.hG(T - 1.0, P, XX2)) / 2.0;
        }

        internal override double getTmax()
        {
            return TYPE_AIR.P_Tmax;
        }

        internal override double getTmin()
        {
            return TYPE_AIR.P_Tmin;
        }

        internal override double hfg()
        {
            return 2501000.0;
        }

        internal override double hG(double T, double P, double X)
        {
            // Example: T = 293.15 and X = 0.01 give 20120 + 0.01·2538000 = 45500.
            return 1006.0 * (T - 273.15) + X * (2501000.0 + 1850.0 * (T - 273.15));
        }

        internal override double lamG(double T, double P, double X)
        {
            return 0.001 * (0.0751 * (T - 273.15) + 24.262);
        }

        internal override double muG(double T, double P, double X)
        {
            return 1.0E-06 * (0.0487 * (T - 273.15) + 17.132);
        }

        internal override double PrG(double T, double P, double X)
        {
            return this.muG(T, P, X) * this.CpG(T, P, X) / this.lamG(T, P, X);
        }

        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / this.vG(T, P, X);
        }

        internal double vG(double T, double P, double X)
        {
            return 0.2871 * T * (1.0 + 1.6078 * X) / P / (1.0 + X);
        }

        internal override double rofTPX(double T, double P, double X)
        {
            // X·P/(0.62198 + X) is the vapour partial pressure, divided here by saturation
            // pressure. XofTPr inverts this exactly.
            return X * P / (0.62198 + X) / this.Pws(T);
        }

        internal double Pws(double T)
        {
            if (T < 273.15)
            {
                return 0.001 * Math.Exp(TYPE_AIR.C[1] / T + TYPE_AIR.C[2] + TYPE_AIR.C[3] * T + TYPE_AIR.C[4] * T * T + TYPE_AIR.C[5] * T * T * T + TYPE_AIR.C[6] * T * T * T * T + TYPE_AIR.C[7] * Math.Log(T));
            }
            return 0.001 * Math.Exp(TYPE_AIR.C[8] / T + TYPE_AIR.C[9] + TYPE_AIR.C[10] * T + TYPE_AIR.C[11] * T * T + TYPE_AIR.C[12] * T * T * T + TYPE_AIR.C[13] * Math.Log(T));
        }

        internal override double Tdp(double P, double X)
        {
            double t1 = TYPE_AIR.P_Tmin;
            double t2 = TYPE_AIR.P_Tmax;
            double t3 = 0.5 * (TYPE_AIR.P_Tmin + TYPE_AIR.P_Tmax);
            this.tmp1 = P;
            this.tmp2 = X;
            int num = default;
            FZero2.FZero2fn fzero2fn = new FZero2.FZero2fn(this.ErrTdp);
            // The result is whatever FZEROL2 leaves in t1. num is passed by reference and not read
            // afterward.
            FZero2.FZEROL2(fzero2fn, ref t1, ref t2, t3, 1E-05, 1E-05, ref num);
            return t1;
        }

        internal override double TofhPX(double h, double P, double X)
        {
            // Inverts hG. For example, 45500 at X = 0.01 gives 273.15 + 20490/1024.5 = 293.15.
            return 273.15 + (h - X * 2501.0 * 1000.0) / (1006.0 + X * 1850.0);
        }

        internal override double TofhsP(double hs, double P)
        {
            this.tmp1 = hs;
            this.tmp2 = P;
            double t1 = TYPE_AIR.P_Tmin;
            double t2 = TYPE_AIR.P_Tmax;
            double t3 = 0.5 * (TYPE_AIR.P_Tmin + TYPE_AIR.P_Tmax);
            int num = default;
            FZero2.FZero2fn fzero2fn = new FZero2.FZero2fn(this.ErrTofhsP);
            FZero2.FZEROL2(fzero2fn, ref t1, ref t2, t3, 0.001, 0.001, ref num);
            return t1;
        }

        internal override double XofTPh(double T, double P, double h)
        {
            // Solves hG for X at a fixed T; P is unused.
            return (h - 1006.0 * (T - 273.15)) / (2501000.0 + 1850.0 * (T - 273.15));
        }

        internal override double XofTPr(double T, double P, double r)
        {
            double num = r * this.Pws(T);
            // Requires r·Pws(T) < P; otherwise the denominator is zero or negative.
            return 0.62198 * num / (P - num);
        }

        internal static readonly TYPE_AIR Air = new TYPE_AIR(GasCategory.DRYGAS);
        internal static readonly TYPE_AIR MoistAir = new TYPE_AIR(GasCategory.WETGAS);
    }
}
