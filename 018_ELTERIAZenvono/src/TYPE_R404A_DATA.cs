/*
 * Declares the constant block DATA_R404A_CP and an AFLUID subclass TYPE_R404A_CP whose static
 * instance R404A_CP evaluates fitted correlations in T and P. Every method ignores its X argument,
 * and XG and XL return zero. The base fits are polynomials in T, or in P and T, plus the power
 * laws Tb and Td; the rest derive from them. CpG and CpL are 1 K differences of hG and hL, PrG and
 * PrL combine mu, Cp and lam, rhoG and vL are reciprocals, and hLG blends hL and hG. Tb and Td
 * carry separate coefficients. Pb and Pd invert them through FZero2.FZEROL2, with the target
 * temperature placed in holder[1], so for the same T they generally return different pressures.
 */
using System;

namespace ELTERIA.Zenvono
{
    class DATA_R404A_CP
    {
        /// <summary>
        /// Search bounds for Pb and Pd; the solver starts at their midpoint, (3548.06 +
        /// 45.298375)/2 ≈ 1796.679. Over this span Tb runs from about 211.7 to 342.8.
        /// </summary>
        internal double Pmin = 45.298375;	//kPa
        internal double Pmax = 3548.06;  //kPa
        internal double Tc = 345.27;	//K
        /// <summary>
        /// Pcr returns this value for any X.
        /// </summary>
        internal double Pc = 3734.8;		//kPa
        /// <summary>
        /// Pb and Pd store the target temperature at index 1 before each solve.
        /// </summary>
        internal readonly double[] holder = new double[11];
        /// <summary>
        /// Reference point for sG. At T = 310.713087 and P = 395.574537 its logarithms vanish,
        /// leaving s0·(1 + burec).
        /// </summary>
        internal double P0 = 395.574537;
        internal double T0 = 310.713087;
        internal double s0 = 1776.08409;
        /// <summary>
        /// Rm scales vG's Rm·T/P and the ln(P/P0) term of sG; Cp0 scales ln(T/T0).
        /// </summary>
        internal double Rm = 85.185946;
        internal double Cp0 = 936.683475;
    }

    class TYPE_R404A_CP : AFLUID
    {
        /// <summary>
        /// Shared instance, created before D_R404A_CP in textual order, so the constructor must not
        /// read the data block.
        /// </summary>
        internal static readonly TYPE_R404A_CP R404A_CP = new TYPE_R404A_CP(FluidCategory.TPPS);

        internal static readonly DATA_R404A_CP D_R404A_CP = new DATA_R404A_CP();

        internal TYPE_R404A_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Returns 1/T for any P; T = 320 gives 0.003125.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T;
        }

        /// <summary>
        /// Reciprocal of a quadratic in T. At T = 250 the denominator is -676.753 + 650.540 +
        /// 389.012 ≈ 362.8, so the result is about 0.002756.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double coef_a = -1.08280500E-02;
            double coef_b = 2.60215800E+00;
            double coef_c = 3.89011600E+02;
            return 1.0 / (coef_a * T * T + coef_b * T + coef_c);
        }

        /// <summary>
        /// Computes hG(T + 1) - hG(T) at fixed P, a forward difference whose 1 K step removes the
        /// division.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return hG(T + 1, P, X) - hG(T, P, X);
        }

        internal override double CpL(double T, double P, double X)
        {
            return hL(T + 1, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// Eighteen-term polynomial in P and T up to total degree five, without pure P^4, P^4·T or
        /// P^5 terms.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double coef_a1 = 2.10564300E+05;
            double coef_a2 = -2.61506100E+03;
            double coef_a3 = 1.24994300E+02;
            double coef_a4 = -8.88475100E-01;
            double coef_a5 = 3.10798400E+01;
            double coef_a6 = 6.60589700E+00;
            double coef_a7 = -7.72101600E-05;
            double coef_a8 = 7.62328700E-03;
            double coef_a9 = -1.38052000E-01;
            double coef_a10 = -3.89982500E-02;
            double coef_a11 = 3.82160800E-07;
            double coef_a12 = -2.13405800E-05;
            double coef_a13 = 2.68988700E-04;
            double coef_a14 = 1.06480200E-04;
            double coef_a15 = -4.70661600E-10;
            double coef_a16 = 1.95423300E-08;
            double coef_a17 = -1.93159700E-07;
            double coef_a18 = -1.03013000E-07;

            return coef_a1
                + coef_a2 * P
                + coef_a3 * T
                + coef_a4 * P * P
                + coef_a5 * P * T
                + coef_a6 * T * T
                + coef_a7 * P * P * P
                + coef_a8 * P * P * T
                + coef_a9 * P * T * T
                + coef_a10 * T * T * T
                + coef_a11 * P * P * P * T
                + coef_a12 * P * P * T * T
                + coef_a13 * P * T * T * T
                + coef_a14 * T * T * T * T
                + coef_a15 * P * P * P * T * T
                + coef_a16 * P * P * T * T * T
                + coef_a17 * P * T * T * T * T
                + coef_a18 * T * T * T * T * T;
        }

        /// <summary>
        /// Fifth-degree polynomial in T alone, so CpL and PrL ignore P.
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            double coef_a1 = 7.14144900E-06;
            double coef_a2 = -9.42768100E-03;
            double coef_a3 = 4.96345000E+00;
            double coef_a4 = -1.30072100E+03;
            double coef_a5 = 1.70774000E+05;
            double coef_a6 = -8.93088600E+06;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Linear blend: q = 0 returns hL, q = 1 returns hG, and q = 0.5 returns their mean. q is
        /// not clamped, and both calls pass X as 0.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return hL(T, P, 0) * (1 - q) + hG(T, P, 0) * q;
        }

        /// <summary>
        /// A sixth-degree polynomial in T only; lamL, muG, muL, rhoL, sL and sigma likewise depend
        /// on T alone.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double coef_a1 = 5.73398700E-14;
            double coef_a2 = -9.19201300E-11;
            double coef_a3 = 6.11648300E-08;
            double coef_a4 = -2.16190200E-05;
            double coef_a5 = 4.28036700E-03;
            double coef_a6 = -4.49994600E-01;
            double coef_a7 = 1.96247900E+01;
            return coef_a1 * T * T * T * T * T * T
                + coef_a2 * T * T * T * T * T
                + coef_a3 * T * T * T * T
                + coef_a4 * T * T * T
                + coef_a5 * T * T
                + coef_a6 * T
                + coef_a7;
        }

        internal override double lamL(double T, double P, double X)
        {
            double coef_a1 = -3.56774400E-12;
            double coef_a2 = 4.71757400E-09;
            double coef_a3 = -2.48808700E-06;
            double coef_a4 = 6.54269800E-04;
            double coef_a5 = -8.61243600E-02;
            double coef_a6 = 4.65616400E+00;
            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double muG(double T, double P, double X)
        {
            double coef_a1 = 8.56830900E-17;
            double coef_a2 = -1.37446700E-13;
            double coef_a3 = 9.15132900E-11;
            double coef_a4 = -3.23648400E-08;
            double coef_a5 = 6.41163400E-06;
            double coef_a6 = -6.74500200E-04;
            double coef_a7 = 2.94417400E-02;
            return coef_a1 * T * T * T * T * T * T
                + coef_a2 * T * T * T * T * T
                + coef_a3 * T * T * T * T
                + coef_a4 * T * T * T
                + coef_a5 * T * T
                + coef_a6 * T
                + coef_a7;
        }

        internal override double muL(double T, double P, double X)
        {
            double coef_a1 = -8.03437900E-15;
            double coef_a2 = 1.08113000E-11;
            double coef_a3 = -5.86222600E-09;
            double coef_a4 = 1.61732200E-06;
            double coef_a5 = -2.31479100E-04;
            double coef_a6 = 1.42397300E-02;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Inverts Tb by searching [Pmin, Pmax] for the P where fx01L is zero. Targets outside
        /// about 211.7 to 342.8 have no root in that range. A status k other than 1, 2 or 5 gives
        /// -1.0.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            int k = 0;
            double errx = 1.0e-12;  //input error tolerance for x
            double erry = 1.0e-12;  //input error tolerance for ymin
            double xright = D_R404A_CP.Pmax;  //input upper limit
            double x = D_R404A_CP.Pmin;    //input lower limit

            // Written before the solve, because fx01L receives only the trial pressure.
            D_R404A_CP.holder[1] = T;

            // The answer is read from xright, the first ref argument. The bounds are local copies,
            // so the data block is left unchanged.
            FZero2.FZEROL2(fx01L, ref xright, ref x, (xright + x) / 2, errx, erry, ref k);
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return xright;
        }

        internal override double Pcr(double X)
        {
            return D_R404A_CP.Pc;
        }

        /// <summary>
        /// Inverts Td with fx01G in the same way, also reading the answer from xright. Near P =
        /// 1000, Td sits above Tb (about 290.3 against 289.9), so for a given T Pd comes out lower
        /// than Pb.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int k = 0;
            double errx = 1.0e-12;   //input error tolerance for x
            double erry = 1.0e-12;   //input error tolerance for ymin
            double x = D_R404A_CP.Pmin;     //input lower limit
            double xright = D_R404A_CP.Pmax;  //input upper limit

            D_R404A_CP.holder[1] = T;

            FZero2.FZEROL2(fx01G, ref xright, ref x, (xright + x) / 2, errx, erry, ref k);
            // Accepts k of 1, 2 or 5; otherwise -1.0 signals no result.
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return xright;
        }

        /// <summary>
        /// Computes muG·CpG/lamG; P matters only through CpG.
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        internal override double PrL(double T, double P, double X)
        {
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// Reciprocal of vG, equal to P / (Rm·T·(1 + burec)).
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        internal override double rhoL(double T, double P, double X)
        {
            double coef_a1 = -1.19864500E-09;
            double coef_a2 = 1.91665600E-06;
            double coef_a3 = -1.27218700E-03;
            double coef_a4 = 4.48533500E-01;
            double coef_a5 = -8.85802100E+01;
            double coef_a6 = 9.28715600E+03;
            double coef_a7 = -4.02245100E+05;

            return coef_a1 * T * T * T * T * T * T
                + coef_a2 * T * T * T * T * T
                + coef_a3 * T * T * T * T
                + coef_a4 * T * T * T
                + coef_a5 * T * T
                + coef_a6 * T
                + coef_a7;
        }

        /// <summary>
        /// Log form around T0, P0, times 1 + burec, a twelve-term polynomial in P and T up to total
        /// degree four.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            double coef_a1 = 2.67882300E-01;
            double coef_a2 = -3.53710400E-04;
            double coef_a3 = -1.58435500E-03;
            double coef_a4 = -4.87798200E-08;
            double coef_a5 = 1.97297100E-06;
            double coef_a6 = 2.39227900E-06;
            double coef_a7 = -1.63857800E-14;
            double coef_a8 = 1.59361600E-10;
            double coef_a9 = -2.85211700E-09;
            double coef_a10 = 3.98152200E-17;
            double coef_a11 = -3.45605100E-15;
            double coef_a12 = -4.62375400E-14;

            double burec = coef_a1
                + coef_a2 * P
                + coef_a3 * T
                + coef_a4 * P * P
                + coef_a5 * P * T
                + coef_a6 * T * T
                + coef_a7 * P * P * P
                + coef_a8 * P * P * T
                + coef_a9 * P * T * T
                + coef_a10 * P * P * P * P
                + coef_a11 * P * P * P * T
                + coef_a12 * P * P * T * T;

            // Requires positive T and P: Math.Log gives negative infinity at zero and NaN for
            // negative values.
            return (D_R404A_CP.s0 + D_R404A_CP.Cp0 * Math.Log(T / D_R404A_CP.T0) - D_R404A_CP.Rm * Math.Log(P / D_R404A_CP.P0)) * (1 + burec);

        }

        internal override double sigma(double T, double X)
        {
            double coef_a1 = 1.37044200E-13;
            double coef_a2 = -1.77709600E-10;
            double coef_a3 = 9.23734600E-08;
            double coef_a4 = -2.38533100E-05;
            double coef_a5 = 2.89616900E-03;
            double coef_a6 = -1.05478800E-01;
            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double sL(double T, double P, double X)
        {
            double coef_a1 = 2.02051700E-08;
            double coef_a2 = -2.67637500E-05;
            double coef_a3 = 1.41522300E-02;
            double coef_a4 = -3.73751600E+00;
            double coef_a5 = 4.98525800E+02;
            double coef_a6 = -2.64697100E+04;
            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Power law a·P^b + c. For P = 1000: 1000^0.2396741 ≈ 5.2363, times 28.51388 ≈ 149.31,
        /// plus 140.5848 gives about 289.9. It increases with P since a and b are positive.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            double coef_a1 = 28.51388;
            double coef_a2 = 0.2396741;
            double coef_a3 = 140.5848;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }

        /// <summary>
        /// Has its own coefficients. At P = 1000: 1000^0.2397709 ≈ 5.2398, times 28.33978 ≈ 148.49,
        /// plus 141.8282 gives about 290.3, about 0.4 above Tb.
        /// </summary>
        internal override double Td(double P, double X)
        {
            double coef_a1 = 28.33978;
            double coef_a2 = 0.2397709;
            double coef_a3 = 141.8282;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }

        /// <summary>
        /// Computes Rm·T/P times 1 + burec. burec is the constant alfa plus twenty terms spanning
        /// every monomial in P and T up to total degree five.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double burec;
            double alfa = -1.02167400E+00;
            double coef_a1 = -4.25620000E-05;
            double coef_a2 = 4.09328000E-04;
            double coef_a3 = -1.26177300E-08;
            double coef_a4 = 5.44463400E-07;
            double coef_a5 = -2.92779100E-06;
            double coef_a6 = -1.36339000E-12;
            double coef_a7 = 1.19668400E-10;
            double coef_a8 = -2.63874900E-09;
            double coef_a9 = 1.03764600E-08;
            double coef_a10 = -6.46735400E-17;
            double coef_a11 = 8.61884000E-15;
            double coef_a12 = -3.79333600E-13;
            double coef_a13 = 5.70679800E-12;
            double coef_a14 = -1.82310100E-11;
            double coef_a15 = -1.10267600E-21;
            double coef_a16 = 2.04836800E-19;
            double coef_a17 = -1.36393000E-17;
            double coef_a18 = 4.01524200E-16;
            double coef_a19 = -4.63365300E-15;
            double coef_a20 = 1.27095200E-14;

            burec = alfa
                + coef_a1 * P
                + coef_a2 * T
                + coef_a3 * P * P
                + coef_a4 * P * T
                + coef_a5 * T * T
                + coef_a6 * P * P * P
                + coef_a7 * P * P * T
                + coef_a8 * P * T * T
                + coef_a9 * T * T * T
                + coef_a10 * P * P * P * P
                + coef_a11 * P * P * P * T
                + coef_a12 * P * P * T * T
                + coef_a13 * P * T * T * T
                + coef_a14 * T * T * T * T
                + coef_a15 * P * P * P * P * P
                + coef_a16 * P * P * P * P * T
                + coef_a17 * P * P * P * T * T
                + coef_a18 * P * P * T * T * T
                + coef_a19 * P * T * T * T * T
                + coef_a20 * T * T * T * T * T;

            // P = 0 gives infinity or NaN, which rhoG then inverts.
            return D_R404A_CP.Rm * T / P * (1 + burec);
        }

        internal override double vL(double T, double P, double X)
        {
            return 1.0 / rhoL(T, P, X);
        }

        /// <summary>
        /// XG and XL both return 0.
        /// </summary>
        internal override double XG(double T, double P)
        {
            return 0;
        }

        internal override double XL(double T, double P)
        {
            return 0;
        }

        /// <summary>
        /// Residual for Pb: Tb(xP) minus holder[1], zero at the answer.
        /// </summary>
        void fx01L(ref double outVal, double xP)
        {
            outVal = Tb(xP, 0.0) - D_R404A_CP.holder[1];
        }

        /// <summary>
        /// Residual for Pd: Td(xP) minus holder[1]. Its root differs from that of fx01L because Td
        /// and Tb differ.
        /// </summary>
        void fx01G(ref double outVal, double xP)
        {
            outVal = Td(xP, 0.0) - D_R404A_CP.holder[1];
        }
    }

}
