/*
 * Evaluates fitted correlations for one fluid through the static instance R22_CP, overriding
 * AFLUID's property methods with closed-form polynomials or power laws in T and P. No method reads
 * its X argument, and XG and XL return zero. Derived methods call the base fits: CpG and CpL
 * difference hG and hL, PrG and PrL combine mu, Cp and lam, rhoG inverts vG, vL inverts rhoL, and
 * hLG blends hL and hG. Pb and Pd invert Tb and Td with FZero2.FZEROL2. Before each search they
 * write the target temperature into the shared D_R22_CP.holder[1], which the callbacks fx01L and
 * fx01G read.
 */
using System;

namespace ELTERIA.Zenvono
{
    class TYPE_R22_CP : AFLUID
    {

        /// <summary>
        /// Shared instance. Static initializers run in textual order, so this constructor runs
        /// before D_R22_CP is assigned and must not read it.
        /// </summary>
        internal static readonly TYPE_R22_CP R22_CP = new TYPE_R22_CP(FluidCategory.TPPS);

        /// <summary>
        /// Constant block shared by all calls. Pmin and Pmax bound the Pb and Pd search, and Pcr
        /// returns Pc. P0, T0, s0, Rm and Cp0 feed sG, and Rm also scales vG. holder[1] passes the
        /// target temperature to the callbacks.
        /// </summary>
        internal static readonly DATA_R22_CP D_R22_CP = new DATA_R22_CP();

        internal TYPE_R22_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Returns 1/T whatever P is: T = 300 gives about 0.003333, and T = 0 gives infinity.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T;
        }

        /// <summary>
        /// Reciprocal of a quadratic in T. At T = 300 the denominator is -739.509 + 430.637 +
        /// 592.626 = 283.754, so the result is about 0.003524.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double coef_a = -8.216762E-03;
            double coef_b = 1.435455E+00;
            double coef_c = 5.926261E+02;
            return 1.0 / (coef_a * T * T + coef_b * T + coef_c);
        }

        /// <summary>
        /// Forward difference of hG over a 1 K step at fixed P, so no division is needed. The value
        /// is the change from T to T + 1, not the slope at T itself.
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
        /// Eighteen-term polynomial in P and T up to total degree five; the pure P^4, P^4·T and P^5
        /// terms are absent. CpG, PrG and hLG all build on it.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double coef_a1 = 5.38479700E+05;
            double coef_a2 = -1.52155500E+03;
            double coef_a3 = -4.71412200E+03;
            double coef_a4 = -4.72286300E-01;
            double coef_a5 = 1.67050700E+01;
            double coef_a6 = 4.04738500E+01;
            double coef_a7 = -3.18456800E-05;
            double coef_a8 = 3.74145900E-03;
            double coef_a9 = -6.81581100E-02;
            double coef_a10 = -1.56073500E-01;
            double coef_a11 = 1.44133200E-07;
            double coef_a12 = -9.61351200E-06;
            double coef_a13 = 1.20611800E-04;
            double coef_a14 = 2.99430700E-04;
            double coef_a15 = -1.61800500E-10;
            double coef_a16 = 8.03070400E-09;
            double coef_a17 = -7.74268500E-08;
            double coef_a18 = -2.24815200E-07;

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
        /// Fifth-degree polynomial in T only. P and X are not read, so CpL and PrL do not vary with
        /// P either.
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            double coef_a1 = 2.84777900E-06;
            double coef_a2 = -3.77950700E-03;
            double coef_a3 = 1.99512200E+00;
            double coef_a4 = -5.22256900E+02;
            double coef_a5 = 6.87678200E+04;
            double coef_a6 = -3.56878400E+06;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Linear blend by weight q at one T and P: q = 0 gives hL, q = 1 gives hG, and q = 0.25
        /// gives 0.75·hL + 0.25·hG. q is not clamped, so values outside 0 to 1 extrapolate. Both
        /// calls pass X as 0.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return hL(T, P, 0) * (1 - q) + hG(T, P, 0) * q;
        }

        /// <summary>
        /// lamG, lamL, muG, muL, rhoL, sL and sigma are all single-variable polynomials in T of
        /// degree five or six, evaluated as expanded powers.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double coef_a1 = 7.32280400E-14;
            double coef_a2 = -1.18584100E-10;
            double coef_a3 = 7.94257100E-08;
            double coef_a4 = -2.81551500E-05;
            double coef_a5 = 5.56983200E-03;
            double coef_a6 = -5.82876200E-01;
            double coef_a7 = 2.52077000E+01;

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
            double coef_a1 = 1.43716200E-12;
            double coef_a2 = -1.95038300E-09;
            double coef_a3 = 1.04441000E-06;
            double coef_a4 = -2.75643100E-04;
            double coef_a5 = 3.53755600E-02;
            double coef_a6 = -1.61416100E+00;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double muG(double T, double P, double X)
        {
            double coef_a1 = 1.63914500E-17;
            double coef_a2 = -2.64864800E-14;
            double coef_a3 = 1.77073700E-11;
            double coef_a4 = -6.26699500E-09;
            double coef_a5 = 1.23805400E-06;
            double coef_a6 = -1.29363900E-04;
            double coef_a7 = 5.59040400E-03;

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
            double coef_a1 = -7.91539900E-15;
            double coef_a2 = 1.19251800E-11;
            double coef_a3 = -7.21529500E-09;
            double coef_a4 = 2.20026000E-06;
            double coef_a5 = -3.40855600E-04;
            double coef_a6 = 2.18110300E-02;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Searches [Pmin, Pmax] with FZero2.FZEROL2 for the P at which fx01L is zero, that is,
        /// where Tb(P) equals T. Returns -1.0 unless the status k comes back as 1, 2 or 5, so
        /// callers must test for that sentinel.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            int k = 0;
            double errx = 1.0e-12;  //input error tolerance for x
            double erry = 1.0e-12;  //input error tolerance for ymin
            double xright = D_R22_CP.Pmax;  //input upper limit
            // Local copies of the data bounds. They are passed by ref and the answer is read back
            // from xright, while Pmin and Pmax themselves stay unchanged.
            double x = D_R22_CP.Pmin;    //input lower limit

            // Must come before the solver call: fx01L receives only the trial pressure, so it
            // reads the target temperature from this slot.
            D_R22_CP.holder[1] = T;

            // xright sits in the first ref slot and is returned. The start value is the midpoint
            // of the bounds, and both tolerances are 1e-12.
            FZero2.FZEROL2(fx01L, ref xright, ref x, (xright + x) / 2, errx, erry, ref k);
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return xright;
        }
        internal override double Pcr(double X)
        {
            return D_R22_CP.Pc;
        }
        /// <summary>
        /// Same search as Pb but with fx01G and Td. Returns the value left in x when k is 1, 2 or
        /// 5, and -1.0 otherwise.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            double erry = 1.0e-12;   //input error tolerance for ymin
            double errx = 1.0e-12;   //input error tolerance for x
            double x = D_R22_CP.Pmin;     //input lower limit
            double xright = D_R22_CP.Pmax;  //input upper limit
            int k = 0;

            D_R22_CP.holder[1] = T;

            // Here x takes the first ref slot and becomes the result, and the tolerances arrive as
            // erry then errx. Both are 1e-12, so that order changes nothing.
            FZero2.FZEROL2(fx01G, ref x, ref xright, (x + xright) / 2, erry, errx, ref k);
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return x;
        }

        internal override double PrG(double T, double P, double X)
        {
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        internal override double PrL(double T, double P, double X)
        {
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        internal override double rhoL(double T, double P, double X)
        {
            double coef_a1 = -3.49345300E-10;
            double coef_a2 = 5.62972800E-07;
            double coef_a3 = -3.75484400E-04;
            double coef_a4 = 1.32594700E-01;
            double coef_a5 = -2.61395600E+01;
            double coef_a6 = 2.72448000E+03;
            double coef_a7 = -1.15586700E+05;

            return coef_a1 * T * T * T * T * T * T
                + coef_a2 * T * T * T * T * T
                + coef_a3 * T * T * T * T
                + coef_a4 * T * T * T
                + coef_a5 * T * T
                + coef_a6 * T
                + coef_a7;
        }

        /// <summary>
        /// Reference log form s0 + Cp0·ln(T/T0) - Rm·ln(P/P0), scaled by 1 + burec, where burec is
        /// a twelve-term polynomial in P and T up to total degree four.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            double coef_a1 = 1.86881600E-01;
            double coef_a2 = -2.08221400E-04;
            double coef_a3 = -1.05270300E-03;
            double coef_a4 = -4.09801500E-08;
            double coef_a5 = 1.10384000E-06;
            double coef_a6 = 1.52717000E-06;
            double coef_a7 = -4.59089000E-13;
            double coef_a8 = 1.56316900E-10;
            double coef_a9 = -1.53877600E-09;
            double coef_a10 = 1.70747100E-18;
            double coef_a11 = -1.72415100E-16;
            double coef_a12 = -1.16734200E-13;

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

            // At T = T0 and P = P0 both logs are zero, and the result is s0·(1 + burec). Math.Log
            // gives negative infinity at zero and NaN for negative input, so T and P must be
            // positive.
            return (D_R22_CP.s0 + D_R22_CP.Cp0 * Math.Log(T / D_R22_CP.T0) - D_R22_CP.Rm * Math.Log(P / D_R22_CP.P0)) * (1 + burec);

        }

        internal override double sigma(double T, double X)
        {
            double coef_a1 = 6.92452800E-14;
            double coef_a2 = -8.96037300E-11;
            double coef_a3 = 4.64807300E-08;
            double coef_a4 = -1.19293600E-05;
            double coef_a5 = 1.33878400E-03;
            double coef_a6 = -1.75925400E-02;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double sL(double T, double P, double X)
        {
            double coef_a1 = 7.69114200E-09;
            double coef_a2 = -1.02924400E-05;
            double coef_a3 = 5.49341000E-03;
            double coef_a4 = -1.46561900E+00;
            double coef_a5 = 2.00325200E+02;
            double coef_a6 = -1.07218600E+04;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Power law a·P^b + c. For P = 1000: 1000^0.2368941 ≈ 5.1367, times 30.25496 ≈ 155.41,
        /// plus 141.5018 gives about 296.9. With a and b positive it rises with P, so fx01L has at
        /// most one root. P = 0 returns c, and negative P returns NaN.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            double coef_a1 = 3.02549600000000E+01;
            double coef_a2 = 2.36894100000000E-01;
            double coef_a3 = 1.41501800000000E+02;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }

        /// <summary>
        /// Same coefficients as Tb, so Td(P) equals Tb(P) and Pd seeks the same root as Pb.
        /// </summary>
        internal override double Td(double P, double X)
        {
            double coef_a1 = 3.02549600000000E+01;
            double coef_a2 = 2.36894100000000E-01;
            double coef_a3 = 1.41501800000000E+02;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }

        /// <summary>
        /// Computes Rm·T/P times 1 + burec. burec is a full polynomial in P and T up to total
        /// degree five: the constant alfa plus twenty coefficients.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double burec;
            double alfa, coef_a1, coef_a2, coef_a3, coef_a4, coef_a5, coef_a6, coef_a7, coef_a8, coef_a9;
            double coef_a10, coef_a11, coef_a12, coef_a13, coef_a14, coef_a15, coef_a16, coef_a17, coef_a18, coef_a19, coef_a20;

            alfa = -1.00480800E+00;
            coef_a1 = -2.12150200E-05;
            coef_a2 = 1.04912100E-04;
            coef_a3 = -5.73893900E-09;
            coef_a4 = 2.54261000E-07;
            coef_a5 = -7.47657100E-07;
            coef_a6 = -5.19677500E-13;
            coef_a7 = 5.13453900E-11;
            coef_a8 = -1.16131100E-09;
            coef_a9 = 2.63064500E-09;
            coef_a10 = -1.99377400E-17;
            coef_a11 = 3.09994600E-15;
            coef_a12 = -1.53686600E-13;
            coef_a13 = 2.37435900E-12;
            coef_a14 = -4.57462800E-12;
            coef_a15 = -2.87083700E-22;
            coef_a16 = 6.00839500E-20;
            coef_a17 = -4.63667200E-18;
            coef_a18 = 1.53746300E-16;
            coef_a19 = -1.82598900E-15;
            coef_a20 = 3.14842300E-15;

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

            // P = 0 gives infinity or NaN under double division, and rhoG then inverts that value.
            return D_R22_CP.Rm * T / P * (1 + burec);
        }

        internal override double vL(double T, double P, double X)
        {
            return 1.0 / rhoL(T, P, X);
        }

        /// <summary>
        /// XG and XL return 0 for every T and P.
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
        /// Residual for Pb: Tb at trial pressure xP minus the target in holder[1]. It is zero at
        /// the answer and positive above it, since Tb increases with P.
        /// </summary>
        void fx01L(ref double outVal, double xP)
        {
            outVal = Tb(xP, 0.0) - D_R22_CP.holder[1];
        }

        /// <summary>
        /// Residual for Pd in the same form, using Td. Because Td equals Tb here, its root matches
        /// that of fx01L.
        /// </summary>
        void fx01G(ref double outVal, double xP)
        {
            outVal = Td(xP, 0.0) - D_R22_CP.holder[1];
        }
    }

}
