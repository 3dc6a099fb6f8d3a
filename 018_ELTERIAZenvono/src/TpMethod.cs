/*
 * Finds the temperature, and for the two-phase region the quality (0 liquid to 1 gas), at which a
 * fluid read from Common.pFLD reaches a target enthalpy at fixed pressure. The set-Tout methods
 * first store pressure, enthalpy and composition in static fields and compute bubble and dew
 * limits. They then choose a bracket and pass a residual callback to FZero1.fzerol1. The callback
 * reads those fields on every evaluation and returns the target enthalpy minus a model enthalpy.
 * GetTeq reuses the same pattern to find a temperature for a given quality. Because all of this
 * state is static, each call overwrites the fields left by the previous one.
 */
using System;

namespace ELTERIA.Zenvono
{
    internal static class TpMethod
    {
        /// <summary>
        /// Bubble and dew temperatures at the current pressure. They must be set before getCase or
        /// any callback runs.
        /// </summary>
        private static double Tbub;
        private static double Tdew;
        /// <summary>
        /// A target enthalpy below hbub is solved as liquid, one above hdew as gas, and anything
        /// between as two-phase.
        /// </summary>
        private static double hbub;
        private static double hdew;
        /// <summary>
        /// ae (1e-9) is passed in fzerol1's relative-tolerance slot, and ree (1e-7) in its
        /// absolute-tolerance slot.
        /// </summary>
        private static double ae;
        private static double ree;
        /// <summary>
        /// fzerol1 overwrites x0 or T0 with its root and moves the other bracket end. x and T are
        /// start guesses, used only if they lie strictly inside the bracket.
        /// </summary>
        private static double x0;
        private static double x1;
        private static double x;
        private static double T0;
        private static double T1;
        private static double T;
        /// <summary>
        /// f3LG and f5LG write q_out, XL_out and XG_out on every evaluation. After a solve these
        /// fields hold values from the last evaluation.
        /// </summary>
        private static double P_out;
        private static double q_out;
        private static double h_out;
        private static double X_out;
        private static double XL_out;
        private static double XG_out;
        private static double q_set;
        /// <summary>
        /// fzerol1 sets this to 1, 2 or 5 (normal, exact zero, or 500-evaluation limit) or to 3 or
        /// 4. Callers raise their flag only for 1, 2 or 5.
        /// </summary>
        private static int iflag;

        /// <summary>
        /// Forward-difference slope of hLG over dT at composition 0. The quality is moved to match
        /// T + dT. dT must be nonzero: dT = 0 gives NaN both here and in the final division.
        /// </summary>
        internal static double TPPS_CpLG(double T, double P, double q, double dT)
        {
            double Td = Common.pFLD.Td(P, 0);
            double Tb = Common.pFLD.Tb(P, 0);
            double q_out;
            // When the dew and bubble temperatures coincide, quality cannot be interpolated. At T
            // == Tb the quality steps by +1 or -1 with the sign of dT. Otherwise it is 1 above Tb,
            // 0 below Tb, and 0.5 exactly at Tb.
            if (Td == Tb)
            {
                if (T == Tb)
                {
                    q_out = q + dT / Math.Abs(dT);
                }
                else
                {
                    if (T + dT - Tb > 0)
                    {
                        q_out = 1;
                    }
                    else
                    {
                        if (T + dT - Tb < 0)
                        {
                            q_out = 0;
                        }
                        else
                        {
                            q_out = 0.5;
                        }
                    }
                }
            }
            else
            {
                // Quality is linear in temperature between Tb and Td. Example: Tb = 300, Td = 310
                // and T + dT = 305 give 0.5.
                q_out = (T + dT - Tb) / (Td - Tb);
            }

            // Clamping to [0, 1] makes a step past either limit saturate.
            q_out = Math.Max(0, Math.Min(1, q_out));

            return (Common.pFLD.hLG(T + dT, P, 0, q_out) - Common.pFLD.hLG(T, P, 0, q)) / dT;
        }

        internal static double TPBM_CpLG(double T, double P, double X, double dT)
        {
            // Forward difference at quality 0 for composition X. dT must be nonzero.
            return (Common.pFLD.hLG(T + dT, P, X, 0) - Common.pFLD.hLG(T, P, X, 0))/dT;
        }

        /// <summary>
        /// flag stays 0 unless fzerol1 returns 1, 2 or 5. It then names the region that was solved:
        /// 1 liquid, 2 two-phase, 3 gas.
        /// </summary>
        internal static void TPPSsetTout(double Qex, double T_i, double h_o, double P_o, out double T_o, out double q_o,out int flag)
        {
            flag = 0;
            ae = 0.000000001;
            ree = 0.0000001;
            P_out = P_o;
            h_out = h_o;
            Tdew = Common.pFLD.Td(P_o, 1);
            Tbub = Common.pFLD.Tb(P_o, 1);
            //Compute the phase
            hdew = Common.pFLD.hG(Tdew, P_o, 0);
            hbub = Common.pFLD.hL(Tbub, P_o, 0);
            // Must run after Tdew and Tbub are set, because getCase compares against them.
            int case_Q = getCase(T_i, Qex);

            if (h_o < hbub)
            {
                // Case 6 searches the 50 below T_i. Case 5 searches from T_i up to at most Tbub.
                // Other cases search the 50 below Tbub. Example: T_i = 280 and Tbub = 300 in case
                // 5 give [280, 300].
                if (case_Q == 6)
                {
                    T1 = T_i;
                    T0 = T_i - 50;
                }
                else
                {
                    if (case_Q == 5)
                    {
                        T1 = Math.Min(T_i + 50, Tbub);
                        T0 = T_i;
                    }
                    else
                    {
                        T1 = Tbub;
                        T0 = Tbub - 50;
                    }
                }
                T = 0.5 * (T0 + T1);

                q_o = 0;
                FZero1.fzerol1(f2L, ref T0, ref T1, T, ae, ree, ref iflag);
                if (iflag == 1 || iflag == 2 || iflag == 5)
                {
                    flag = 1;
                }
                // T_o is taken from T0 whatever the solver reported, so flag is the only sign of
                // success.
                T_o = T0;

            }
            else
            {
                if (h_o > hdew)
                {
                    if (case_Q == 1)
                    {
                        T0 = T_i;
                        T1 = T_i + 50;
                    }
                    else
                    {
                        if (case_Q == 2)
                        {
                            // Case 2 searches from T_i down to at most Tdew. Example: T_i = 320
                            // and Tdew = 310 give [310, 320].
                            T0 = Math.Max(T_i - 50, Tdew);
                            T1 = T_i;
                        }
                        else
                        {
                            T0 = Tdew;
                            T1 = Tdew + 50;
                        }
                    }

                    T = 0.5 * (T0 + T1);

                    q_o = 1;
                    FZero1.fzerol1(f2G, ref T0, ref T1, T, ae, ree, ref iflag);
                    if (iflag == 1 || iflag == 2 || iflag == 5)
                    {
                        flag = 3;
                    }
                    T_o = T0;
                }
                else
                {
                    // Two-phase: the solve is over quality in [0, 1], and f1LG maps quality
                    // linearly to a temperature.
                    x0 = 0;
                    x1 = 1;
                    x = 0.5;
                    FZero1.fzerol1(f1LG, ref x0, ref x1, x, ae, ree, ref iflag);
                    if (iflag == 1 || iflag == 2 || iflag == 5)
                    {
                        flag = 2;
                    }
                    q_o = x0;
                    // T_o uses the same linear map as f1LG. Example: Tbub = 300, Tdew = 310 and x0
                    // = 0.25 give 302.5.
                    T_o = Tbub * (1 - x0) + Tdew * x0;
                }
            }
        }

        /// <summary>
        /// Same structure as TPPSsetTout, but X_i is passed to the property calls. In the two-phase
        /// region it solves for temperature, and f3LG derives the phase compositions and the
        /// quality.
        /// </summary>
        internal static void TPBMsetTout(double Qex, double T_i, double X_i, double h_o, double P_o, out double T_o, out double XL_o, out double XG_o, out double q_o, out int flag)
        {
            flag = 0;
            ae = 0.000000001;
            ree = 0.0000001;
            P_out = P_o;
            h_out = h_o;
            X_out = X_i;
            Tdew = Common.pFLD.Td(P_o, X_i);
            Tbub = Common.pFLD.Tb(P_o, X_i);
            //Compute the phase
            hdew = Common.pFLD.hG(Tdew, P_o, X_i);
            hbub = Common.pFLD.hL(Tbub, P_o, X_i);
            int case_Q = getCase(T_i, Qex);

            if (h_o < hbub)
            {
                if (case_Q == 6)
                {
                    T1 = T_i;
                    T0 = T_i - 50;
                }
                else
                {
                    if (case_Q == 5)
                    {
                        T1 = Math.Min(T_i + 50, Tbub);
                        T0 = T_i;
                    }
                    else
                    {
                        T1 = Tbub;
                        T0 = Tbub - 50;
                    }
                }
                T = 0.5 * (T0 + T1);

                q_o = 0;
                FZero1.fzerol1(f4L, ref T0, ref T1, T, ae, ree, ref iflag);
                if (iflag == 1 || iflag == 2 || iflag == 5)
                {
                    flag = 1;
                }
                T_o = T0;
                XL_o = X_i;
                XG_o = X_i;
            }
            else
            {
                if (h_o > hdew)
                {
                    if (case_Q == 1)
                    {
                        T0 = T_i;
                        T1 = T_i + 50;
                    }
                    else
                    {
                        if (case_Q == 2)
                        {
                            T0 = Math.Max(T_i - 50, Tdew);
                            T1 = T_i;
                        }
                        else
                        {
                            T0 = Tdew;
                            T1 = Tdew + 50;
                        }
                    }
                    T = 0.5 * (T0 + T1);

                    q_o = 1;
                    FZero1.fzerol1(f4G, ref T0, ref T1, T, ae, ree, ref iflag);
                    if (iflag == 1 || iflag == 2 || iflag == 5)
                    {
                        flag = 3;
                    }
                    T_o = T0;
                    XL_o = X_i;
                    XG_o = X_i;
                }
                else
                {
                    // Each bracket end is moved inward by 1e-12, so the callback is never
                    // evaluated exactly at Tbub or Tdew.
                    T0 = Tbub + 0.000000000001;
                    T1 = Tdew - 0.000000000001;
                    T = 0.5 * (T0 + T1);
                    FZero1.fzerol1(f3LG, ref T0, ref T1, T, ae, ree, ref iflag);
                    if (iflag == 1 || iflag == 2 || iflag == 5)
                    {
                        flag = 2;
                    }
                    T_o = T0;
                    // These outputs come from the callback's last evaluation, not from a
                    // recomputation at T0.
                    q_o = q_out;
                    XL_o = XL_out;
                    XG_o = XG_out;
                }
            }
        }

        /// <summary>
        /// The residual is zero when the quality-weighted mix of hL and hG, at the interpolated
        /// temperature, equals h_out.
        /// </summary>
        static void f1LG(ref double e, double x)
        {
            double T = Tbub * (1 - x) + Tdew * x;
            e = h_out - (Common.pFLD.hL(T, P_out, 0) * (1 - x) + Common.pFLD.hG(T, P_out, 0) * x);
        }

        static void f2L(ref double e, double Tx)
        {
            e = h_out - Common.pFLD.hL(Tx, P_out, 0);
        }

        static void f2G(ref double e, double Tx)
        {
            e = h_out - Common.pFLD.hG(Tx, P_out, 0);
        }

        /// <summary>
        /// Quality comes from the lever rule. Example: XL = 0.2, XG = 0.8 and X_out = 0.5 give 0.5.
        /// If XG equals XL the quality is not finite.
        /// </summary>
        static void f3LG(ref double e, double Tx)
        {
            XL_out = Common.pFLD.XL(Tx, P_out);
            XG_out = Common.pFLD.XG(Tx, P_out);

            q_out = (X_out - XL_out) / (XG_out - XL_out);

            //Heat balance
            e = h_out - (Common.pFLD.hL(Tx, P_out, XL_out) * (1 - q_out) + Common.pFLD.hG(Tx, P_out, XG_out) * q_out);
        }

        static void f4L(ref double e, double Tx)
        {
            e = h_out - Common.pFLD.hL(Tx, P_out, X_out);
        }
        static void f4G(ref double e, double Tx)
        {
            e = h_out - Common.pFLD.hG(Tx, P_out, X_out);
        }

        /// <summary>
        /// Returns 1 or 2 above Tdew, 5 or 6 below Tbub, and 3 or 4 from Tbub to Tdew inclusive.
        /// The odd code means Qex &lt;= 0, the even code Qex &gt; 0.
        /// </summary>
        internal static int getCase(double T_inp, double Qex)
        {
            if (T_inp > Tdew)
            {
                if (Qex <= 0)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                if (T_inp < Tbub)
                {
                    if (Qex <= 0)
                    {
                        return 5;
                    }
                    else
                    {
                        return 6;
                    }
                }
                else
                {
                    if (Qex <= 0)
                    {
                        return 3;
                    }
                    else
                    {
                        return 4;
                    }
                }
            }
        }

        /// <summary>
        /// For TPPS, temperature is interpolated linearly: q = 0.3 between 300 and 310 gives 303.
        /// For TPBM, f5LG is solved for the temperature. Any other category returns 0.
        /// </summary>
        internal static double GetTeq(double P, double X, double q)
        {
            if (Common.pFLD.Category == FluidCategory.TPPS)
            {
                Tbub = Common.pFLD.Tb(P, 0);
                Tdew = Common.pFLD.Td(P, 0);
                return Tbub + q * (Tdew - Tbub);
            }
            else
            {
                if (Common.pFLD.Category == FluidCategory.TPBM)
                {
                    ae = 0.000000001;
                    ree = 0.0000001;

                    Tbub = Common.pFLD.Tb(P, X);
                    Tdew = Common.pFLD.Td(P, X);
                    X_out = X;

                    P_out = P;
                    q_set = q;
                    T0 = Tbub + 0.000000000001;
                    T1 = Tdew - 0.000000000001;
                    T = 0.5 * (T0 + T1);
                    // This local variable hides the static iflag, and its status is not returned,
                    // so the caller cannot see whether the solve converged.
                    int iflag = 0;
                    FZero1.fzerol1(f5LG, ref T0, ref T1, T, ae, ree, ref iflag);
                    return T0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Zero when the lever-rule quality equals q_set. As a side effect it updates XL_out,
        /// XG_out and q_out.
        /// </summary>
        private static void f5LG(ref double e, double Tx)
        {
            XL_out = Common.pFLD.XL(Tx, P_out);
            XG_out = Common.pFLD.XG(Tx, P_out);

            q_out = (X_out - XL_out) / (XG_out - XL_out);

            e = q_out - q_set;
        }
    }
}
