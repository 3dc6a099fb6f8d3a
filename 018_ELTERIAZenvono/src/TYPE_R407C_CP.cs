using System;
using System.Diagnostics;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// R407Cの熱物性定義
    ///     飽和状態以外での定義値：スパンロ線図(-35.5～100C)より作成
    ///     飽和状態での定義値：他文献(-40.1～70.1C)から作成
    /// </summary>
    internal class TYPE_R407C_CP : AFLUID
    {
        /// <summary>
        /// Single shared instance. Its saturation solvers write to the static data object below, so
        /// all callers of this fluid share that scratch state.
        /// </summary>
        internal static readonly TYPE_R407C_CP R407C_CP = new TYPE_R407C_CP(FluidCategory.TPPS);

        /// <summary>
        /// Holds the solver bounds and the entropy and volume reference constants. The holder array
        /// here is rewritten by every Pb and Pd call.
        /// </summary>
        internal static readonly DATA_R407C_CP D_R407C_CP = new DATA_R407C_CP();

        internal TYPE_R407C_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// 気相体膨張係数
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            // Ideal-gas expansion coefficient. T must be absolute, since 1/T only holds in kelvin,
            // and T = 0 gives infinity.
            return 1.0 / T;
        }

        /// <summary>
        /// 液相体膨張係数
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            double a = -9.650471E-03;
            double b = 2.194043E+00;
            double c = 4.526098E+02;

            // The reciprocal of a quadratic in T. The result is infinite or changes sign wherever
            // the quadratic reaches zero.
            return 1.0 / (a * T * T + b * T + c);
        }

        /// <summary>
        /// 気相比熱
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            // Forward difference of hG over a 1 K step, so the value is the mean slope between T
            // and T + 1 rather than the slope at T.
            return hG(T + 1.0, P, X) - hG(T, P, X);
        }

        /// <summary>
        /// 液相比熱
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            // Same 1 K forward difference as CpG, applied to the liquid enthalpy.
            return hL(T + 1.0, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// 気相比エンタルピー0℃基準
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double a0 = 2.64090336800e+05;
            double a1 = -2.80378330000e+03;
            double a2 = -3.71101250100e+02;
            double a3 = -7.30583854600e-01;
            double a4 = 3.16563877700e+01;
            double a5 = 1.21349147400e+01;
            double a6 = -4.66085731700e-05;
            double a7 = 5.95235169100e-03;
            double a8 = -1.33556362600e-01;
            double a9 = -6.34245896900e-02;
            double a10 = 2.21162976100e-07;
            double a11 = -1.58565907600e-05;
            double a12 = 2.47307153300e-04;
            double a13 = 1.52467746900e-04;
            double a14 = -2.61066584100e-10;
            double a15 = 1.38374559100e-08;
            double a16 = -1.68872435800e-07;
            double a17 = -1.33760112000e-07;

            // Full two-variable polynomial in P and T, up to total degree five. The term order
            // must stay paired with a0 to a17 exactly as fitted.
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
            double a = 5.39064369400e-06;
            double b = -7.26027871400e-03;
            double c = 3.89787103200e+00;
            double d = -1.04096108000e+03;
            double e = 1.39458874000e+05;
            double f = -7.44498877400e+06;

            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// Linear mix by quality q: q = 0 gives hL and q = 1 gives hG. X is not passed through; 0.0
        /// is used instead. q outside 0 to 1 extrapolates.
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
            double a = 5.56200112200e-14;
            double b = -9.26470664300e-11;
            double c = 6.40340105800e-08;
            double d = -2.35007964200e-05;
            double e = 4.82963574700e-03;
            double f = -5.26843562900e-01;
            double g = 2.38321857500e+01;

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
            double a = -2.80155158000e-12;
            double b = 3.78247071200e-09;
            double c = -2.03599108000e-06;
            double d = 5.46452294100e-04;
            double e = -7.36268232600e-02;
            double f = 4.13220154100e+00;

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
            double a = 5.75880408000e-17;
            double b = -9.58870214000e-14;
            double c = 6.62623463200e-11;
            double d = -2.43192928200e-08;
            double e = 4.99864722200e-06;
            double f = -5.45447196700e-04;
            double g = 2.46882129500e-02;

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
            double a = -5.71702724000e-15;
            double b = 7.88896522300e-12;
            double c = -4.41431989600e-09;
            double d = 1.26834103400e-06;
            double e = -1.91427394200e-04;
            double f = 1.26037394400e-02;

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
            // Both bounds start as the ends of the fitted pressure range. The solver returns the
            // root through outVal.
            double outVal = D_R407C_CP.Pmax;
            double x2 = D_R407C_CP.Pmin;
            // The callback only receives a pressure, so the target temperature is passed through
            // holder[1]. This write must happen before FZEROL2 runs.
            D_R407C_CP.holder[1] = T;
            // The search starts at the midpoint of the bracket. With P = 1000, Tb = 27.522 × 5.341
            // + 145.0 ≈ 292 K, and because Tb rises with P, there is one root inside the bracket.
            FZero2.FZEROL2(fx01L, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            // Only solver codes 1, 2 and 5 are accepted as converged.
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R407C 飽和圧力計算 ERROR");
                // The value -1.0 is a failure marker, not a pressure, so callers must test for a
                // negative result.
                return -1.0;
            }
            return outVal;
        }

        internal override double Pcr(double X)
        {
            return D_R407C_CP.Pc;
        }

        /// <summary>
        /// 飽和圧力
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int ier = 0;
            double eps1 = 1.0E-12, eps2 = 1.0E-12;
            double outVal = D_R407C_CP.Pmax;
            double x2 = D_R407C_CP.Pmin;
            // Same scheme as Pb, but it solves against the dew-side fit Td through fx01G.
            D_R407C_CP.holder[1] = T;
            FZero2.FZEROL2(fx01G, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R407C 飽和圧力計算 ERROR");
                return -1.0;
            }
            return outVal;
        }

        /// <summary>
        /// 気相プラントル数
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            // Prandtl number mu·Cp/lam. Cp comes from the 1 K enthalpy difference, so its units
            // follow hG per kelvin.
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
            double a = -7.43294758800e-10;
            double b = 1.21369436300e-06;
            double c = -8.22079929500e-04;
            double d = 2.95549390600e-01;
            double e = -5.94712436900e+01;
            double f = 6.34720501400e+03;
            double g = -2.79022878000e+05;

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
            double b0 = 0.2329227000;
            double b1 = -0.0003007992;
            double b2 = -0.0012909674;
            double b3 = -3.678478e-08;
            double b4 = 1.573866e-06;
            double b5 = 1.832348e-06;
            double b6 = -1.572472e-13;
            double b7 = 1.25844e-10;
            double b8 = -2.124259e-09;
            double b9 = -2.488375e-17;
            double b10 = -2.33677e-16;
            double b11 = -7.321913e-14;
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

            // The ideal-gas reference entropy s0 + Cp0·ln(T/T0) − Rm·ln(P/P0) is scaled by (1 +
            // DELTS). T and P must be positive, because a log of zero or a negative number gives
            // -∞ or NaN. At T0 and P0 the reference term equals s0.
            return (D_R407C_CP.s0 + D_R407C_CP.Cp0 * Math.Log(T / D_R407C_CP.T0) - D_R407C_CP.Rm * Math.Log(P / D_R407C_CP.P0)) * (1.0 + DELTS);
        }

        /// <summary>
        /// 表面張力
        /// </summary>
        internal override double sigma(double T, double X)
        {
            double a = 9.09749051400e-14;
            double b = -1.19973835600e-10;
            double c = 6.34619465000e-08;
            double d = -1.66465404400e-05;
            double e = 1.99253824100e-03;
            double f = -5.59100313500e-02;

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
            double a = 1.48005434500e-08;
            double b = -2.00261192800e-05;
            double c = 1.08171601300e-02;
            double d = -2.91968004800e+00;
            double e = 3.99550449300e+02;
            double f = -2.17744053300e+04;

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
            double A = 27.52243679;
            double B = 0.24254079;
            double C = 145.00620316;

            // A·P^B + C, rising with P for P > 0. P = 0 gives C = 145.0. This monotonic form is
            // what lets the solver bracket a single root.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Td(double P, double X)
        {
            double A = 31.43232000;
            double B = 0.22708106;
            double C = 146.69698900;

            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 気相比容積
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double m0 = -1.01698725700e+00;
            double m1 = -3.30982049300e-05;
            double m2 = 3.11707404300e-04;
            double m3 = -7.78614211400e-09;
            double m4 = 4.00122544200e-07;
            double m5 = -2.13988932300e-06;
            double m6 = -6.46209599100e-13;
            double m7 = 6.99935862300e-11;
            double m8 = -1.83541365000e-09;
            double m9 = 7.27871861400e-09;
            double m10 = -2.37469030500e-17;
            double m11 = 3.88761554300e-15;
            double m12 = -2.10481957000e-13;
            double m13 = 3.76218021200e-12;
            double m14 = -1.22739589800e-11;
            double m15 = -3.05578590800e-22;
            double m16 = 7.14862373800e-20;
            double m17 = -5.85538124900e-18;
            double m18 = 2.11529069500e-16;
            double m19 = -2.89868144300e-15;
            double m20 = 8.21309384400e-15;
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

            // Ideal-gas volume Rm·T/P corrected by (1 + DELTV). P = 0 gives infinity, and P must
            // be in the same units used to fit the m coefficients.
            return D_R407C_CP.Rm * T / P * (1.0 + DELTV);
        }

        /// <summary>
        /// 液相比容積
        /// </summary>
        internal override double vL(double T, double P, double X)
        {
            // Liquid volume is the reciprocal of the fitted density, which is infinite where rhoL
            // is zero.
            return 1.0 / rhoL(T, P, X);
        }

        internal override double XG(double T, double P)
        {
            // The fluid is handled as a single component, so the composition is always 0.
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
            // Residual in kelvin. It is zero when the bubble-side fit at xP equals the requested
            // temperature.
            outVal = (Tb(xP, 0.0) - D_R407C_CP.holder[1]);
        }

        private void fx01G(ref double outVal, double xP)
        {
            outVal = (Td(xP, 0.0) - D_R407C_CP.holder[1]);
        }
    }

#if false // R410A's constants: the R407C data is DATA_R407C_CP.cs
    /// <summary>
    /// R407Cのデータ定義
    /// </summary>
    internal class DATA_R407C_CP
    {
        /// <summary>
        /// Scratch storage for the solver. Only index 1 is used in this class.
        /// </summary>
        internal readonly double[] holder = new double[11];

        /// <summary>
        /// 圧力の下限値
        /// </summary>
        internal double Pmin = 58.32067100;

        /// <summary>
        /// 圧力の上限値
        /// </summary>
        internal double Pmax = 4656.14000000;

        /// <summary>
        /// 計算のスタート値：温度[K]
        /// </summary>
        internal double Tc = 344.49400;

        /// <summary>
        /// 計算のスタート値：圧力[kPa]
        /// </summary>
        internal double Pc = 4901.20000000;

        /// <summary>
        /// 状態量算出における基準線補正
        ///     P0 : 基準線算出時の基準点圧力（飽和液-0℃）　単位 [kPa]
        ///     T0 : 基準線算出時の基準点温度　単位 [K]
        ///     s0 : 基準線算出時の基準線エントロピー　単位 [kJ/kg・K]
        ///     Rm : ガス定数（＝８３１４．３／分子量）　単位 [J/(kg・K)]
        ///     Cp0 : 定圧比熱（基準線上の値）　単位 [J/(kg・K)]
        /// </summary>
        internal double P0 = 518.1026040;
        /// <summary>
        /// Reference point for the ideal-gas entropy term in sG. Rm is also the gas constant used
        /// in vG.
        /// </summary>
        internal double T0 = 310.2864300;
        internal double s0 = 2000.3683990;
        internal double Rm = 114.5474430;
        internal double Cp0 = 903.7575340;
    }
#endif

}
