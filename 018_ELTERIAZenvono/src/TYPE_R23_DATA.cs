/*
 * Pairs a constant block, DATA_R23_CP, with an AFLUID subclass, TYPE_R23_CP, whose static instance
 * R23_CP evaluates fitted correlations in T and P. No method reads its X argument, and XG and XL
 * return zero. The correlations are polynomials or power laws, and derived values call them: CpG
 * and CpL difference hG and hL over 1 K, PrG and PrL combine mu, Cp and lam, rhoG and vL are
 * reciprocals, and hLG blends hL and hG. Pb and Pd invert the Tb and Td power laws with
 * FZero2.FZEROL2, after storing the target temperature in D_R23_CP.holder[1] for the fx01
 * callbacks to read.
 */
using System;

namespace ELTERIA.Zenvono
{
    class DATA_R23_CP
    {
        /// <summary>
        /// Pmin and Pmax bound the Pb and Pd search. Their midpoint, (4590.4 + 0.116082)/2 =
        /// 2295.258041, is the solver's starting value.
        /// </summary>
        internal double Pmin = 0.116082;	//kPa
        internal double Pmax = 4590.4;  //kPa
        internal double Tc = 299.293;	//K
        /// <summary>
        /// Pcr returns this value for any X.
        /// </summary>
        internal double Pc = 4832;		//kPa
        /// <summary>
        /// Scratch slots. Pb and Pd write the target temperature to index 1 before calling the
        /// solver.
        /// </summary>
        internal readonly double[] holder = new double[11];
        /// <summary>
        /// Reference point for sG. At T = 272.120819 and P = 459.144474 both logarithms vanish,
        /// leaving s0 times 1 + burec.
        /// </summary>
        internal double P0 = 459.144474;
        internal double T0 = 272.120819;
        internal double s0 = 1808.771369;
        /// <summary>
        /// Rm multiplies the ln(P/P0) term in sG and the leading Rm·T/P of vG; Cp0 multiplies
        /// ln(T/T0) in sG.
        /// </summary>
        internal double Rm = 118.754675;
        internal double Cp0 = 749.651124;
    }

    class TYPE_R23_CP : AFLUID
    {
        /// <summary>
        /// Shared instance. It is initialized before D_R23_CP in textual order, so the constructor
        /// must not use the data block.
        /// </summary>
        internal static readonly TYPE_R23_CP R23_CP = new TYPE_R23_CP(FluidCategory.TPPS);

        internal static readonly DATA_R23_CP D_R23_CP = new DATA_R23_CP();

        internal TYPE_R23_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Returns 1/T regardless of P; T = 250 gives 0.004.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T;
        }

        /// <summary>
        /// Reciprocal of a quadratic in T. At T = 250 the denominator is -562.123 + 228.444 +
        /// 534.678 ≈ 201.0, giving about 0.004975.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double coef_a = -8.993964E-03;
            double coef_b = 9.137776E-01;
            double coef_c = 5.346783E+02;
            return 1.0 / (coef_a * T * T + coef_b * T + coef_c);
        }

        /// <summary>
        /// Difference of hG between T + 1 and T at fixed P; the 1 K step makes a division
        /// unnecessary.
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
        /// Eighteen-term polynomial in P and T with terms up to total degree five; the pure P^4,
        /// P^4·T and P^5 terms are absent.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double coef_a1 = 3.36799400E+05;
            double coef_a2 = -2.02828300E+03;
            double coef_a3 = -2.23066500E+03;
            double coef_a4 = -5.13970200E-01;
            double coef_a5 = 2.69922000E+01;
            double coef_a6 = 2.72025300E+01;
            double coef_a7 = -3.35486200E-05;
            double coef_a8 = 4.97587500E-03;
            double coef_a9 = -1.34511100E-01;
            double coef_a10 = -1.32951900E-01;
            double coef_a11 = 1.87902800E-07;
            double coef_a12 = -1.57164500E-05;
            double coef_a13 = 2.94260500E-04;
            double coef_a14 = 3.21850500E-04;
            double coef_a15 = -2.61392300E-10;
            double coef_a16 = 1.62259100E-08;
            double coef_a17 = -2.37197200E-07;
            double coef_a18 = -3.01548700E-07;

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
        /// Fifth-degree polynomial in T only, so CpL, and therefore PrL, do not change with P.
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            double coef_a1 = 5.04341300E-06;
            double coef_a2 = -5.12360800E-03;
            double coef_a3 = 2.05926200E+00;
            double coef_a4 = -4.07306400E+02;
            double coef_a5 = 4.06994000E+04;
            double coef_a6 = -1.64245400E+06;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Weights by q: q = 0.4 gives 0.6·hL + 0.4·hG. q is used as given, without clamping, and X
        /// is passed as 0.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return hL(T, P, 0) * (1 - q) + hG(T, P, 0) * q;
        }

        /// <summary>
        /// A polynomial in T alone, here of degree six; lamL, muG, muL, rhoL, sL and sigma likewise
        /// depend on T only.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double coef_a1 = 5.41067300E-14;
            double coef_a2 = -6.79589100E-11;
            double coef_a3 = 3.51514300E-08;
            double coef_a4 = -9.57012000E-06;
            double coef_a5 = 1.44441100E-03;
            double coef_a6 = -1.14354900E-01;
            double coef_a7 = 3.70572700E+00;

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
            double coef_a1 = -4.26100900E-12;
            double coef_a2 = 4.65586300E-09;
            double coef_a3 = -2.05053900E-06;
            double coef_a4 = 4.57451600E-04;
            double coef_a5 = -5.26221700E-02;
            double coef_a6 = 2.67249300E+00;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double muG(double T, double P, double X)
        {
            double coef_a1 = 3.80782800E-17;
            double coef_a2 = -4.78066200E-14;
            double coef_a3 = 2.47155800E-11;
            double coef_a4 = -6.72640300E-09;
            double coef_a5 = 1.01492500E-06;
            double coef_a6 = -8.03132400E-05;
            double coef_a7 = 2.60299700E-03;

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
            double coef_a1 = -5.33334200E-14;
            double coef_a2 = 6.38271300E-11;
            double coef_a3 = -3.05150100E-08;
            double coef_a4 = 7.29975000E-06;
            double coef_a5 = -8.77731000E-04;
            double coef_a6 = 4.28844000E-02;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Looks for the P in [Pmin, Pmax] at which fx01L is zero, that is, where Tb(P) = T.
        /// Tb(Pmin) ≈ 123.4 and Tb(Pmax) ≈ 296.0, so only T within roughly that span has a root in
        /// the range. Any status other than 1, 2 or 5 returns -1.0.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            int k = 0;
            double errx = 1.0e-12;  //input error tolerance for x
            double erry = 1.0e-12;  //input error tolerance for ymin
            double xright = D_R23_CP.Pmax;  //input upper limit
            double x = D_R23_CP.Pmin;    //input lower limit

            // Set before the solver runs, because fx01L receives only the trial pressure and reads
            // the target from here.
            D_R23_CP.holder[1] = T;

            // The result is taken from xright, the first ref argument. Both bounds are locals, so
            // the data block's Pmin and Pmax are not changed.
            FZero2.FZEROL2(fx01L, ref xright, ref x, (xright + x) / 2, errx, erry, ref k);
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return xright;
        }
        internal override double Pcr(double X)
        {
            return D_R23_CP.Pc;
        }

        /// <summary>
        /// Same search as Pb but with fx01G; like Pb, it reads the answer from xright, the first
        /// ref argument.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int k = 0;
            double errx = 1.0e-12;   //input error tolerance for x
            double erry = 1.0e-12;   //input error tolerance for ymin
            double x = D_R23_CP.Pmin;     //input lower limit
            double xright = D_R23_CP.Pmax;  //input upper limit

            D_R23_CP.holder[1] = T;

            FZero2.FZEROL2(fx01G, ref xright, ref x, (xright + x) / 2, errx, erry, ref k);
            // k of 1, 2 or 5 is accepted. Anything else yields -1.0, which callers must treat as
            // no result.
            if (k != 1 && k != 2 && k != 5) return -1.0;
            return xright;
        }

        /// <summary>
        /// Computes muG·CpG/lamG at one T and P; P enters only through CpG.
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
        /// Reciprocal of vG, equal to P / (Rm·T·(1 + burek)).
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        internal override double rhoL(double T, double P, double X)
        {
            double coef_a1 = -8.15438500E-10;
            double coef_a2 = 1.02115300E-06;
            double coef_a3 = -5.26906300E-04;
            double coef_a4 = 1.43159400E-01;
            double coef_a5 = -2.15712200E+01;
            double coef_a6 = 1.70305300E+03;
            double coef_a7 = -5.31565300E+04;

            return coef_a1 * T * T * T * T * T * T
                + coef_a2 * T * T * T * T * T
                + coef_a3 * T * T * T * T
                + coef_a4 * T * T * T
                + coef_a5 * T * T
                + coef_a6 * T
                + coef_a7;
        }

        /// <summary>
        /// Log form around the reference point T0, P0, scaled by 1 + burec, a twelve-term
        /// polynomial in P and T up to total degree four.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            double coef_a1 = 1.70094000E-01;
            double coef_a2 = -2.78858700E-04;
            double coef_a3 = -1.09054600E-03;
            double coef_a4 = -4.41505600E-08;
            double coef_a5 = 1.70194700E-06;
            double coef_a6 = 1.80834200E-06;
            double coef_a7 = 3.81096500E-13;
            double coef_a8 = 1.83366200E-10;
            double coef_a9 = -2.68464500E-09;
            double coef_a10 = -4.84940200E-17;
            double coef_a11 = -1.13757900E-15;
            double coef_a12 = -1.49246300E-13;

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

            // T and P must be positive: Math.Log returns negative infinity at zero and NaN below
            // it.
            return (D_R23_CP.s0 + D_R23_CP.Cp0 * Math.Log(T / D_R23_CP.T0) - D_R23_CP.Rm * Math.Log(P / D_R23_CP.P0)) * (1 + burec);

        }

        internal override double sigma(double T, double X)
        {
            double coef_a1 = 1.55566500E-13;
            double coef_a2 = -1.53172100E-10;
            double coef_a3 = 6.04188000E-08;
            double coef_a4 = -1.17902200E-05;
            double coef_a5 = 9.36095400E-04;
            double coef_a6 = 1.15106600E-02;
            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        internal override double sL(double T, double P, double X)
        {
            double coef_a1 = 1.68826800E-08;
            double coef_a2 = -1.74132900E-05;
            double coef_a3 = 7.15258400E-03;
            double coef_a4 = -1.47059900E+00;
            double coef_a5 = 1.58422600E+02;
            double coef_a6 = -7.05631000E+03;

            return coef_a1 * T * T * T * T * T
                + coef_a2 * T * T * T * T
                + coef_a3 * T * T * T
                + coef_a4 * T * T
                + coef_a5 * T
                + coef_a6;
        }

        /// <summary>
        /// Power law a·P^b + c. For P = 1000: 1000^0.2045065 ≈ 4.1070, times 34.76403 ≈ 142.77,
        /// plus 100.981 gives about 243.8. Positive a and b make it increasing in P, so fx01L has
        /// at most one root.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            double coef_a1 = 3.47640300000000E+01;
            double coef_a2 = 2.04506500000000E-01;
            double coef_a3 = 1.00981000000000E+02;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }
        /// <summary>
        /// Same coefficients as Tb, so Pd and Pb look for the same pressure.
        /// </summary>
        internal override double Td(double P, double X)
        {
            double coef_a1 = 3.47640300000000E+01;
            double coef_a2 = 2.04506500000000E-01;
            double coef_a3 = 1.00981000000000E+02;
            return coef_a1 * Math.Pow(P, coef_a2) + coef_a3;
        }

        /// <summary>
        /// Computes Rm·T/P times 1 + burek. burek is the constant alfa plus twenty terms covering
        /// every monomial in P and T up to total degree five.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double alfa = -9.99139200E-01;
            double coef_a1 = -1.59992000E-05;
            double coef_a2 = 2.77607400E-06;
            double coef_a3 = -3.79343400E-09;
            double coef_a4 = 2.13982600E-07;
            double coef_a5 = -2.07679800E-08;
            double coef_a6 = -2.86364300E-13;
            double coef_a7 = 3.84980400E-11;
            double coef_a8 = -1.09108100E-09;
            double coef_a9 = 7.27883900E-11;
            double coef_a10 = -9.80365800E-18;
            double coef_a11 = 1.96508400E-15;
            double coef_a12 = -1.30587100E-13;
            double coef_a13 = 2.48988100E-12;
            double coef_a14 = -1.18470400E-13;
            double coef_a15 = -1.31271900E-22;
            double coef_a16 = 3.42923000E-20;
            double coef_a17 = -3.37770100E-18;
            double coef_a18 = 1.47931400E-16;
            double coef_a19 = -2.13601000E-15;
            double coef_a20 = 7.00570200E-17;
            double burek = alfa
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

            // P = 0 gives infinity or NaN, which passes straight into rhoG.
            return D_R23_CP.Rm * T / P * (1 + burek);
        }

        internal override double vL(double T, double P, double X)
        {
            return 1.0 / rhoL(T, P, X);
        }

        /// <summary>
        /// XG and XL return 0 for any input.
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
        /// Residual for Pb: Tb(xP) minus the target in holder[1]. It is zero at the answer and
        /// positive at higher pressures.
        /// </summary>
        void fx01L(ref double outVal, double xP)
        {
            outVal = Tb(xP, 0.0) - D_R23_CP.holder[1];
        }

        /// <summary>
        /// Residual for Pd, using Td. It equals fx01L here because Td and Tb match.
        /// </summary>
        void fx01G(ref double outVal, double xP)
        {
            outVal = Td(xP, 0.0) - D_R23_CP.holder[1];
        }
    }

}
