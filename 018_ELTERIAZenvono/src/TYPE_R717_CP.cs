using System;
using System.Diagnostics;

namespace ELTERIA.Zenvono
{
#if false // this copy of the ammonia class gives negative density and conductivity: TYPE_R717_CP.FittedPolynomials.cs is built
    /// <summary>
    /// R717の熱物性定義
    ///     飽和状態以外での定義値：スパンロ線図(-35.5～100C)より作成
    ///     飽和状態での定義値：他文献(-40.1～70.1C)から作成
    /// </summary>
    internal class TYPE_R717_CP : AFLUID
    {
        /// <summary>
        /// Single shared instance. Saturation solves write to the static data object, which all
        /// callers share.
        /// </summary>
        internal static readonly TYPE_R717_CP R717_CP = new TYPE_R717_CP(FluidCategory.TPPS);

        /// <summary>
        /// Holds the read-only bounds and reference constants, plus a writable holder array used by
        /// the solvers.
        /// </summary>
        internal static readonly DATA_R717_CP D_R717_CP = new DATA_R717_CP();

        internal TYPE_R717_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// 気相体膨張係数
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            // Valid for absolute T only. T = 0 gives infinity.
            return 1.0 / T;
        }

        /// <summary>
        /// 液相体膨張係数
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double a = -1.157471E-02;
            double b = 9.169384E+00;
            double c = -6.025957E+02;

            // The reciprocal of a quadratic in T, undefined where the quadratic is zero.
            return 1.0 / (a * T * T + b * T + c);
        }

        /// <summary>
        /// 気相比熱
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            // Mean slope of hG between T and T + 1 K.
            return hG(T + 1.0, P, X) - hG(T, P, X);
        }

        /// <summary>
        /// 液相比熱
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            // Mean slope of hL between T and T + 1 K.
            return hL(T + 1.0, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// 気相比エンタルピー0℃基準
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double a0 = 1.47928338700e+06;
            double a1 = -9.62617991500e+04;
            double a2 = 2.24527563800e+03;
            double a3 = 2.67678526200e+01;
            double a4 = -3.53292890200e+02;
            double a5 = 1.27687153300e+01;
            double a6 = 3.97025221700e-03;
            double a7 = -4.04647186600e-02;
            double a8 = -5.25412262900e-02;
            double a9 = 4.17830069300e-02;
            double a10 = -3.25782964600e-06;
            double a11 = -3.92069743500e-05;
            double a12 = 1.92074396400e-04;
            double a13 = -9.28031942700e-05;
            double a14 = 4.92987344600e-09;
            double a15 = 5.57324649400e-09;
            double a16 = -5.65109709000e-06;
            double a17 = 3.34533061400e-06;

            // Polynomial in P and T up to total degree five. Each coefficient is tied to its term.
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
            double a = 1.20544929300e-05;
            double b = -1.55552489300e-02;
            double c = 5.57585553500e+00;
            double d = 0.00000000000e+00;
            double e = 0.00000000000e+00;
            double f = 0.00000000000e+00;

            // Uses only T^9, T^7 and T^6, because d, e and f are zero. The result is therefore 0
            // at T = 0, and at T near 300 the large powers need full double precision.
            return a * T * T * T * T * T * T * T * T * T +
            b * T * T * T * T * T * T * T +
            c * T * T * T * T * T * T +
            d * T * T * T * T * T +
            e * T * T * T * T +
            f;
        }

        /// <summary>
        /// Quality blend: q = 0 gives hL and q = 1 gives hG. X is passed as 0.0.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return (hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q);
        }

        /// <summary>
        /// 気相熱伝導率
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double a = -3.69733127000e-14;
            double b = 1.58632688000e-10;
            double c = -1.05668281400e-07;
            double d = 3.62015108100e-05;
            double e = -7.86907169400e-03;
            double f = 9.88210747800e-01;
            double g = -5.58324392300e+01;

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
            double g;

            g = -4.17272424300e-14 * T * T * T * T * T * T
                        + 6.04741360800e-10 * T * T * T * T * T
                        - 3.72370253200e-07 * T * T * T * T
                        + 1.26781744500e-04 * T * T * T
                        - 2.51236707800e-02 * T * T
                        + 2.85365850700e+00 * T
                        - 1.42737061000e+02;

            return g;
        }

        /// <summary>
        /// 気相粘度
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            double a = -5.53718456600e-17;
            double b = 2.29618026100e-13;
            double c = -1.44036616800e-10;
            double d = 4.59691536000e-08;
            double e = -8.38911732800e-06;
            double f = 6.81193922000e-04;
            double g = 1.72039326800e-02;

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
            double a = -7.93540070000e-15;
            double b = 1.04039879600e-10;
            double c = -4.59965413200e-08;
            double d = 8.51362284700e-06;
            double e = -7.58196249900e-04;
            double f = 2.57217882500e-02;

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
            // The bracket covers 12.18 to 10766.35, a much wider span than for the other fluids.
            double outVal = D_R717_CP.Pmax;
            double x2 = D_R717_CP.Pmin;
            // Must be stored before the solve, because fx01L reads the target temperature from
            // holder[1].
            D_R717_CP.holder[1] = T;
            // The search starts at the midpoint. For example, Tb(1000) = 35.188 × 3.645 + 186.34 ≈
            // 314.6 K.
            FZero2.FZEROL2(fx01L, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            // Codes 1, 2 and 5 are treated as converged.
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R717 飽和圧力計算 ERROR");
                // Failure marker. Callers must test for a negative result.
                return -1.0;
            }
            return outVal;
        }

        internal override double Pcr(double X)
        {
            return D_R717_CP.Pc;
        }

        /// <summary>
        /// 飽和圧力
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int ier = 0;
            double eps1 = 1.0E-12, eps2 = 1.0E-12;
            double outVal = D_R717_CP.Pmax;
            double x2 = D_R717_CP.Pmin;
            // Dew-side solve using Td.
            D_R717_CP.holder[1] = T;
            FZero2.FZEROL2(fx01G, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R717 飽和圧力計算 ERROR");
                return -1.0;
            }
            return outVal;
        }

        /// <summary>
        /// 気相プラントル数
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            // mu·Cp/lam, with Cp taken from the 1 K enthalpy difference.
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        /// <summary>
        /// 液相プラントル数
        /// </summary>
        internal override double PrL(double T, double P, double X)
        {
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// 気相密度
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        /// <summary>
        /// 液相密度
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            double a = 2.31866586200e-10;
            double b = -1.41472391200e-06;
            double c = 3.57201385100e-03;
            double d = -4.75743878100e+00;
            double e = 3.12464862800e+03;
            double f = -7.52368990800e+05;

            return a * T * T * T * T * T * T +
            b * T * T * T * T * T +
            c * T * T * T * T +
            d * T * T * T +
            e * T * T +
            f * T;
        }

        /// <summary>
        /// 気相エントロピー0℃基準
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            double b0 = 0.1006945000;
            double b1 = 0.0001977265;
            double b2 = -0.0007372467;
            double b3 = 0.0000000688;
            double b4 = -0.0000034850;
            double b5 = 0.0000017171;
            double b6 = -0.0000000059;
            double b7 = 0.0000000016;
            double b8 = -0.0000000011;
            double b9 = -0.0000000000001878;
            double b10 = -0.0000000000000015;
            double b11 = -0.0000000000003713;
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

            // The ideal-gas reference entropy scaled by (1 + DELTS). T and P must be positive. At
            // T0 and P0 the reference term equals s0.
            return (D_R717_CP.s0 + D_R717_CP.Cp0 * Math.Log(T / D_R717_CP.T0) - D_R717_CP.Rm * Math.Log(P / D_R717_CP.P0)) * (1.0 + DELTS);
        }

        /// <summary>
        /// 表面張力
        /// </summary>
        internal override double sigma(double T, double X)
        {
            double a = -1.04663159000e-12;
            double b = 5.16163257000e-09;
            double c = -1.04897354500e-05;
            double d = 1.10876778100e-02;
            double e = -7.02481099200e+00;
            double f = 2.93054201400e+03;
            double g = -8.43324024600e+05;

            return a * T * T * T * T * T * T +
            b * T * T * T * T * T +
            c * T * T * T * T +
            d * T * T * T +
            e * T * T +
            f * T +
            g;
        }

        /// <summary>
        /// 液相エントロピー0℃基準
        /// </summary>
        internal override double sL(double T, double P, double X)
        {
            double a = 1.97965978100e-12;
            double b = -5.89441406700e-09;
            double c = 6.98368050100e-06;
            double d = -4.41530483000e-03;
            double e = 1.36746570100e+00;
            double f = 0.00000000000e+00;

            // Powers from T^4 to T^9, with no constant because f is zero, so T = 0 gives 0.
            return a * T * T * T * T * T * T * T * T * T +
            b * T * T * T * T * T * T * T +
            c * T * T * T * T * T * T +
            d * T * T * T * T * T +
            e * T * T * T * T +
            f;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Tb(double P, double X)
        {
            double A = 35.18781250;
            double B = 0.18722679;
            double C = 186.33940000;

            // Rises with P for P > 0, giving a single root in the bracket. P = 0 gives C = 186.34.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Td(double P, double X)
        {
            double A = 35.47150000;
            double B = 0.18644145;
            double C = 186.09960000;

            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 気相比容積
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double m0 = -1.00194339100e+00;
            double m1 = -2.17239331800e-05;
            double m2 = 1.81913752700e-04;
            double m3 = 7.77697949800e-09;
            double m4 = 2.41777976300e-07;
            double m5 = -1.82283328400e-06;
            double m6 = -2.33950421400e-13;
            double m7 = 3.62045469500e-11;
            double m8 = -8.70238758700e-10;
            double m9 = 5.27189014800e-09;
            double m10 = 5.65467566200e-18;
            double m11 = 3.09611305800e-16;
            double m12 = -1.76124270900e-14;
            double m13 = 3.20739862800e-13;
            double m14 = -1.56590151700e-12;
            double m15 = 6.39906691300e-24;
            double m16 = -5.88280402300e-21;
            double m17 = 1.79522615900e-19;
            double m18 = 1.30166505400e-17;
            double m19 = -1.07096190800e-16;
            double m20 = 5.06217952500e-16;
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

            // Ideal-gas volume times (1 + DELTV). P = 0 gives infinity.
            return D_R717_CP.Rm * T / P * (1.0 + DELTV);
        }

        /// <summary>
        /// 液相比容積
        /// </summary>
        internal override double vL(double T, double P, double X)
        {
            // Reciprocal of the fitted liquid density.
            return 1.0 / rhoL(T, P, X);
        }

        internal override double XG(double T, double P)
        {
            // Single component, so the composition is always 0.
            return 0.0;
        }

        internal override double XL(double T, double P)
        {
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
            // Residual in kelvin, zero where Tb(xP) equals the requested temperature.
            outVal = (Tb(xP, 0.0) - D_R717_CP.holder[1]);
        }

        private void fx01G(ref double outVal, double xP)
        {
            outVal = (Td(xP, 0.0) - D_R717_CP.holder[1]);
        }
    }
#endif

    /// <summary>
    /// R717のデータ定義
    /// </summary>
    internal class DATA_R717_CP
    {
        /// <summary>
        /// Solver scratch storage. Only index 1 is used in this class.
        /// </summary>
        internal readonly double[] holder = new double[11];

        /// <summary>
        /// 圧力の下限値
        /// </summary>
        internal readonly double Pmin = 12.18244600;

        /// <summary>
        /// 圧力の上限値
        /// </summary>
        internal readonly double Pmax = 10766.35000000;

        /// <summary>
        /// 計算のスタート値：温度[K]
        /// </summary>
        internal readonly double Tc = 405.4;

        /// <summary>
        /// 計算のスタート値：圧力[kPa]
        /// </summary>
        internal readonly double Pc = 11333.0000000;

        /// <summary>
        /// 状態量算出における基準線補正
        ///     P0 : 基準線算出時の基準点圧力（飽和液-0℃）　単位 [kPa]
        ///     T0 : 基準線算出時の基準点温度　単位 [K]
        ///     s0 : 基準線算出時の基準線エントロピー　単位 [kJ/kg・K]
        ///     Rm : ガス定数（＝８３１４．３０／分子量）　単位 [J/(kg・K)]
        ///     Cp0 : 定圧比熱（基準線上の値）　単位 [J/(kg・K)]
        /// </summary>
        internal readonly double P0 = 1087.5992020;
        /// <summary>
        /// Reference state for the entropy term. Rm is also the gas constant used in vG.
        /// </summary>
        internal readonly double T0 = 350.7944410;
        internal readonly double s0 = 6190.4900170;
        internal readonly double Rm = 488.2175020;
        internal readonly double Cp0 = 2561.8441970;
    }

}
