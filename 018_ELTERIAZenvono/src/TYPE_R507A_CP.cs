/*
 * Provides fitted-correlation properties for one refrigerant through the AFLUID overrides, backed
 * by a single shared instance and a static data object. Liquid, transport and surface-tension
 * values are polynomials in T. Gas enthalpy, entropy and volume combine P and T, and Cp, Prandtl
 * number, gas density and liquid volume are derived from these fits. Pb and Pd store the target
 * temperature in holder[1], then let FZero2.FZEROL2 search the Pmin–Pmax bracket for the pressure
 * whose fitted saturation temperature matches. No formula reads the composition argument X.
 */
using System;
using System.Diagnostics;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// R507Aの熱物性定義
    ///     飽和状態以外での定義値：スパンロ線図(-35.5～100C)より作成
    ///     飽和状態での定義値：他文献(-40.1～70.1C)から作成
    /// </summary>
    internal class TYPE_R507A_CP : AFLUID
    {
        /// <summary>
        /// The shared instance. Pb and Pd on it use the static D_R507A_CP, so all callers share one
        /// holder array.
        /// </summary>
        internal static readonly TYPE_R507A_CP R507A_CP = new TYPE_R507A_CP(FluidCategory.TPPS);

        /// <summary>
        /// Read by sG, vG, Pcr and both solvers. The holder array inside it is rewritten by every
        /// Pb and Pd call.
        /// </summary>
        internal static readonly DATA_R507A_CP D_R507A_CP = new DATA_R507A_CP();

        internal TYPE_R507A_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// 気相体膨張係数
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            // Ideal-gas form. T must be absolute, and T = 0 gives infinity.
            return 1.0 / T;
        }

        /// <summary>
        /// 液相体膨張係数
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double a = -1.097494E-02;
            double b = 2.650729E+00;
            double c = 3.823180E+02;

            // Reciprocal of a quadratic in T. The result is infinite and changes sign wherever
            // a·T² + b·T + c passes through zero.
            return 1.0 / (a * T * T + b * T + c);
        }

        /// <summary>
        /// 気相比熱
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            // Forward difference of hG over 1 K. It is the mean slope between T and T + 1, not the
            // slope at T.
            return hG(T + 1.0, P, X) - hG(T, P, X);
        }

        /// <summary>
        /// 液相比熱
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            // Liquid counterpart. Since hL ignores P, the result depends on T alone.
            return hL(T + 1.0, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// 気相比エンタルピー0℃基準
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            // Eighteen coefficients, one per monomial in P and T up to total degree five, without
            // P⁴, P⁴·T or P⁵. Reordering the terms would break the pairing with the fit.
            double a0 = 1.98482567900e+05;
            double a1 = -2.58411226400e+03;
            double a2 = 3.12479942800e+02;
            double a3 = -8.88990525900e-01;
            double a4 = 3.08946846900e+01;
            double a5 = 5.11973506100e+00;
            double a6 = -7.83315597800e-05;
            double a7 = 7.66876282700e-03;
            double a8 = -1.38036235300e-01;
            double a9 = -3.34504168200e-02;
            double a10 = 3.89524829200e-07;
            double a11 = -2.15806018700e-05;
            double a12 = 2.70526046300e-04;
            double a13 = 9.65978717400e-05;
            double a14 = -4.81996152700e-10;
            double a15 = 1.98646130500e-08;
            double a16 = -1.95396769500e-07;
            double a17 = -9.63571331000e-08;

            // At T near 300, T⁵ ≈ 2.4e12, so even the smallest coefficients change the result
            // noticeably.
            return
            a0 +
            a1 * P +
            a2 * T +
            a3 * P * P +
            a4 * P * T +
            a5 * T * T +
            a6 * P * P * P +
            a7 * P * P * T +
            a8 * P * T * T +
            a9 * T * T * T +
            a10 * P * P * P * T +
            a11 * P * P * T * T +
            a12 * P * T * T * T +
            a13 * T * T * T * T +
            a14 * P * P * P * T * T +
            a15 * P * P * T * T * T +
            a16 * P * T * T * T * T +
            a17 * T * T * T * T * T;
        }

        /// <summary>
        /// 液相比エンタルピー0℃基準
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            // Fifth-degree fit in T only. P and X have no effect.
            double a = 7.50869878600e-06;
            double b = -9.89180326200e-03;
            double c = 5.19684986100e+00;
            double d = -1.35908163000e+03;
            double e = 1.78018814600e+05;
            double f = -9.28687730800e+06;

            // At T ≈ 300 the d·T² term is about 1.2e8 in size while f is about -9.3e6, so the
            // enthalpy is a small remainder of large cancelling terms.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        internal override double hLG(double T, double P, double X, double q)
        {
            // Blends the phases by quality, with X passed as 0.0. For example, q = 0.5 gives the
            // plain average of hL and hG, and q beyond 0 to 1 extrapolates.
            return (hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q);
        }

        /// <summary>
        /// 気相熱伝導率
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double a = 5.60584144000e-14;
            double b = -8.94717087200e-11;
            double c = 5.92747602100e-08;
            double d = -2.08593722600e-05;
            double e = 4.11194833600e-03;
            double f = -4.30404113200e-01;
            double g = 1.86886310500e+01;

            // Sixth-degree polynomial in T. P does not appear, so the value is fixed along any
            // isotherm.
            return a * T * T * T * T * T * T +
            b * T * T * T * T * T +
            c * T * T * T * T +
            d * T * T * T +
            e * T * T +
            f * T +
            g;
        }

        /// <summary>
        /// 液相熱伝導率
        /// </summary>
        internal override double lamL(double T, double P, double X)
        {
            double a = -3.59587010400e-12;
            double b = 4.74804464300e-09;
            double c = -2.50084975200e-06;
            double d = 6.57046536500e-04;
            double e = -8.65219022800e-02;
            double f = 4.68934094100e+00;

            // Fifth-degree fit in T only. PrL divides by it, so a zero gives an infinite liquid
            // Prandtl number.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// 気相粘度
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            double a = 8.62151490900e-17;
            double b = -1.37721618800e-13;
            double c = 9.13163155100e-11;
            double d = -3.21620718500e-08;
            double e = 6.34525479800e-06;
            double f = -6.64759987700e-04;
            double g = 2.88949140400e-02;

            // Sixth-degree fit in T alone, one factor of PrG.
            return a * T * T * T * T * T * T +
            b * T * T * T * T * T +
            c * T * T * T * T +
            d * T * T * T +
            e * T * T +
            f * T +
            g;
        }

        /// <summary>
        /// 液相粘度
        /// </summary>
        internal override double muL(double T, double P, double X)
        {
            double a = -9.86154063200e-15;
            double b = 1.32485068200e-11;
            double c = -7.18299798000e-09;
            double d = 1.98488220100e-06;
            double e = -2.84673664100e-04;
            double f = 1.74793065900e-02;

            // Fifth-degree fit in T alone, one factor of PrL.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// 飽和圧力
        /// </summary>
        internal override double Pb(double T, double X)
        {
            int ier = 0;
            double eps1 = 1.0E-12, eps2 = 1.0E-12;
            // The two bounds start as the fitted pressure limits. The solver returns the root
            // through outVal.
            double outVal = D_R507A_CP.Pmax;
            double x2 = D_R507A_CP.Pmin;
            // This write has to precede the solve, because fx01L reads the target temperature from
            // holder[1] and would otherwise use the value left by an earlier call.
            D_R507A_CP.holder[1] = T;
            // Starts at the midpoint, (3519.655 + 46.466) / 2 ≈ 1783.06. Tb runs from about 211.7
            // K at Pmin to about 341.4 K at Pmax, so a requested T outside that range has no root
            // in the bracket.
            FZero2.FZEROL2(fx01L, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            // Codes 1, 2 and 5 are taken as converged, and anything else is logged.
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R507A 飽和圧力計算 ERROR");
                // A negative value signals failure, so callers must test the sign before treating
                // the result as a pressure.
                return -1.0;
            }
            return outVal;
        }

        internal override double Pcr(double X)
        {
            // Returns Pc for any X. At 3704.9 it lies above Pmax, outside the bracket searched by
            // Pb and Pd.
            return D_R507A_CP.Pc;
        }

        /// <summary>
        /// 飽和圧力
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int ier = 0;
            double eps1 = 1.0E-12, eps2 = 1.0E-12;
            double outVal = D_R507A_CP.Pmax;
            double x2 = D_R507A_CP.Pmin;
            // Same scheme as Pb, but the residual goes through fx01G and the dew-side fit Td.
            D_R507A_CP.holder[1] = T;
            FZero2.FZEROL2(fx01G, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R507A 飽和圧力計算 ERROR");
                return -1.0;
            }
            return outVal;
        }

        /// <summary>
        /// 気相プラントル数
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            // mu·Cp/lam. Cp comes from CpG's 1 K enthalpy difference, so this result depends on P
            // through hG.
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        /// <summary>
        /// 液相プラントル数
        /// </summary>
        internal override double PrL(double T, double P, double X)
        {
            // Liquid version. Every factor is a function of T only.
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// 気相密度
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            // Reciprocal of vG. P = 0 makes vG infinite and this 0.
            return 1.0 / vG(T, P, X);
        }

        /// <summary>
        /// 液相密度
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            // Sixth-degree fit in T alone, also the source of vL through its reciprocal.
            double a = -1.31737640600e-09;
            double b = 2.10179071800e-06;
            double c = -1.39201004100e-03;
            double d = 4.89732047600e-01;
            double e = -9.65165311100e+01;
            double f = 1.00992460900e+04;
            double g = -4.36718640800e+05;

            return a * T * T * T * T * T * T +
            b * T * T * T * T * T +
            c * T * T * T * T +
            d * T * T * T +
            e * T * T +
            f * T +
            g;
        }

        /// <summary>
        /// 気相エントロピー0℃基準
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            // Twelve coefficients: every P^i·T^j up to total degree three except T³, plus P⁴, P³·T
            // and P²·T².
            double b0 = 0.2660852300;
            double b1 = -0.0003514582;
            double b2 = -0.0015806485;
            double b3 = -4.946343e-08;
            double b4 = 1.968472e-06;
            double b5 = 2.397142e-06;
            double b6 = -1.150416e-13;
            double b7 = 1.640907e-10;
            double b8 = -2.857751e-09;
            double b9 = 3.842002e-17;
            double b10 = -3.233286e-15;
            double b11 = -5.24197e-14;
            double DELTS;

            DELTS = b0 +
            b1 * P +
            b2 * T +
            b3 * P * P +
            b4 * P * T +
            b5 * T * T +
            b6 * P * P * P +
            b7 * P * P * T +
            b8 * P * T * T +
            b9 * P * P * P * P +
            b10 * P * P * P * T +
            b11 * P * P * T * T;

            // s0 + Cp0·ln(T/T0) − Rm·ln(P/P0) is scaled by (1 + DELTS). At T0 and P0 the
            // logarithms are zero, leaving s0·(1 + DELTS). T or P at or below zero gives -∞ or
            // NaN.
            return (D_R507A_CP.s0 + D_R507A_CP.Cp0 * Math.Log(T / D_R507A_CP.T0) - D_R507A_CP.Rm * Math.Log(P / D_R507A_CP.P0)) * (1.0 + DELTS);
        }

        /// <summary>
        /// 表面張力
        /// </summary>
        internal override double sigma(double T, double X)
        {
            double a = 1.41982100300e-13;
            double b = -1.83689398600e-10;
            double c = 9.52645376400e-08;
            double d = -2.45478606500e-05;
            double e = 2.97896297600e-03;
            double f = -1.09595198900e-01;

            // Fifth-degree fit in T. There is no pressure argument, and X is unused.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// 液相エントロピー0℃基準
        /// </summary>
        internal override double sL(double T, double P, double X)
        {
            double a = 2.13324008800e-08;
            double b = -2.81920569000e-05;
            double c = 1.48720814700e-02;
            double d = -3.91774056800e+00;
            double e = 5.20886725500e+02;
            double f = -2.75642293900e+04;

            // Fifth-degree fit in T only. P is ignored here, while sG depends on both T and P.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Tb(double P, double X)
        {
            double A = 28.39234259;
            double B = 0.23964250;
            double C = 140.45079919;

            // A·P^B + C grows with P for P > 0. Example: P = 1000 gives 1000^0.2396 ≈ 5.2351, so T
            // ≈ 28.3923 × 5.2351 + 140.451 ≈ 289.09 K.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Td(double P, double X)
        {
            double A = 28.45073653;
            double B = 0.23947453;
            double C = 140.34367577;

            // At P = 1000 this gives about 28.4507 × 5.2291 + 140.344 ≈ 289.11 K, a few hundredths
            // of a kelvin above Tb, so Pd and Pb nearly coincide there.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 気相比容積
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            // Twenty-one coefficients, one for each monomial P^i·T^j with total degree up to five.
            double m0 = -1.02205813600e+00;
            double m1 = -4.30640424500e-05;
            double m2 = 4.18190804300e-04;
            double m3 = -1.28958931900e-08;
            double m4 = 5.54044941800e-07;
            double m5 = -3.00507011900e-06;
            double m6 = -1.40983404500e-12;
            double m7 = 1.22964485700e-10;
            double m8 = -2.70016385800e-09;
            double m9 = 1.06995525300e-08;
            double m10 = -6.78590502800e-17;
            double m11 = 8.96206528500e-15;
            double m12 = -3.91875840000e-13;
            double m13 = 5.87151237400e-12;
            double m14 = -1.88851281800e-11;
            double m15 = -1.17810689600e-21;
            double m16 = 2.16184560400e-19;
            double m17 = -1.42618072600e-17;
            double m18 = 4.17029605500e-16;
            double m19 = -4.79301696800e-15;
            double m20 = 1.32258194300e-14;
            double DELTV;

            DELTV = m0 +
            m1 * P +
            m2 * T +
            m3 * P * P +
            m4 * P * T +
            m5 * T * T +
            m6 * P * P * P +
            m7 * P * P * T +
            m8 * P * T * T +
            m9 * T * T * T +
            m10 * P * P * P * P +
            m11 * P * P * P * T +
            m12 * P * P * T * T +
            m13 * P * T * T * T +
            m14 * T * T * T * T +
            m15 * P * P * P * P * P +
            m16 * P * P * P * P * T +
            m17 * P * P * P * T * T +
            m18 * P * P * T * T * T +
            m19 * P * T * T * T * T +
            m20 * T * T * T * T * T;

            // Ideal-gas Rm·T/P times (1 + DELTV). With 1 + m0 ≈ -0.022, the P and T terms carry
            // almost all of the correction. P = 0 gives infinity.
            return D_R507A_CP.Rm * T / P * (1.0 + DELTV);
        }

        /// <summary>
        /// 液相比容積
        /// </summary>
        internal override double vL(double T, double P, double X)
        {
            // Reciprocal of rhoL, infinite wherever the density fit is zero.
            return 1.0 / rhoL(T, P, X);
        }

        internal override double XG(double T, double P)
        {
            // Vapour composition is 0 for every T and P.
            return 0.0;
        }

        internal override double XL(double T, double P)
        {
            // Liquid composition is 0 too, consistent with the 0.0 the methods pass for X.
            return 0.0;
        }

        /// <summary>
        /// 飽和圧力計算時関数
        /// each variables
        //  outVal:
        //      double (I/O)
        //      最終的に真値となるようなxPの値を導く関数の値
        //      （つまり、outVal = 0.0 が目標となる）
        //  xP:
        //      double (I/O)
        //      xP ：飽和圧力[MPa]
        //  holder[]:
        //      double (Input)
        //      他の状態量を保持するための配列
        //      holder[1] = xT : 飽和温度
        /// </summary>
        private void fx01L(ref double outVal, double xP)
        {
            // Residual in kelvin. Because Tb rises with P, it is negative below the root and
            // positive above it.
            outVal = (Tb(xP, 0.0) - D_R507A_CP.holder[1]);
        }

        private void fx01G(ref double outVal, double xP)
        {
            // Dew-side residual through Td, reading the same holder[1] slot.
            outVal = (Td(xP, 0.0) - D_R507A_CP.holder[1]);
        }
    }

    /// <summary>
    /// R507Aのデータ定義
    /// </summary>
    internal class DATA_R507A_CP
    {
        /// <summary>
        /// Eleven entries, with only index 1 used by this code. The readonly applies to the
        /// reference, not to the contents.
        /// </summary>
        internal readonly double[] holder = new double[11];

        /// <summary>
        /// 圧力の下限値
        /// </summary>
        internal double Pmin = 46.46598600;

        /// <summary>
        /// 圧力の上限値
        /// </summary>
        internal double Pmax = 3519.65500000;

        /// <summary>
        /// 計算のスタート値：温度[K]
        /// </summary>
        internal double Tc = 343.76500;

        /// <summary>
        /// 計算のスタート値：圧力[kPa]
        /// </summary>
        internal double Pc = 3704.90000000;

        /// <summary>
        /// 状態量算出における基準線補正
        ///     P0 : 基準線算出時の基準点圧力（飽和液-0℃）　単位 [kPa]
        ///     T0 : 基準線算出時の基準点温度　単位 [K]
        ///     s0 : 基準線算出時の基準線エントロピー　単位 [kJ/kg・K]
        ///     Rm : ガス定数（＝８３１４．３／分子量）　単位 [J/(kg・K)]
        ///     Cp0 : 定圧比熱（基準線上の値）　単位 [J/(kg・K)]
        /// </summary>
        internal double P0 = 393.7848870;
        /// <summary>
        /// Writable reference constants. Rm also scales vG, so a change here moves vG, rhoG and sG
        /// together.
        /// </summary>
        internal double T0 = 309.3569860;
        internal double s0 = 1761.1009480;
        internal double Rm = 84.1041800;
        internal double Cp0 = 928.3956030;
    }

}
