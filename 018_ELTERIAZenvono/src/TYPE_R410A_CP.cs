/*
 * Computes refrigerant properties from fitted correlations behind the AFLUID overrides. Most
 * liquid and transport properties are polynomials in T alone, while gas enthalpy, gas entropy and
 * gas volume also depend on P. Cp, the Prandtl numbers, gas density and liquid volume are derived
 * by calling those fits. Saturation pressure comes from inverting the saturation-temperature fits
 * with FZero2.FZEROL2. The target temperature reaches the residual callbacks through holder[1] of
 * the shared static data object, so it has to be written before each solve. No formula uses the
 * composition argument X.
 */
using System;
using System.Diagnostics;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// R410Aの熱物性定義
    ///     飽和状態以外での定義値：スパンロ線図(-35.5～100C)より作成
    ///     飽和状態での定義値：他文献(-40.1～70.1C)から作成
    /// </summary>
    internal class TYPE_R410A_CP : AFLUID
    {
        /// <summary>
        /// The one instance other code uses. Its Pb and Pd calls all write into the same static
        /// D_R410A_CP, so every caller shares that solver state.
        /// </summary>
        internal static readonly TYPE_R410A_CP R410A_CP = new TYPE_R410A_CP(FluidCategory.TPPS);

        /// <summary>
        /// Created once per class and read by sG, vG, Pcr and both saturation solvers. Its holder
        /// contents are overwritten by each Pb and Pd call.
        /// </summary>
        internal static readonly DATA_R410A_CP D_R410A_CP = new DATA_R410A_CP();

        internal TYPE_R410A_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// 気相体膨張係数
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            // Ideal-gas expansion coefficient with P ignored. T has to be absolute, and T = 0
            // yields infinity.
            return 1.0 / T;
        }

        /// <summary>
        /// 液相体膨張係数
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            // The reciprocal of a·T² + b·T + c is returned. Where that quadratic reaches zero, the
            // result becomes infinite and then flips sign.
            double a = -1.008624E-02;
            double b = 2.195767E+00;
            double c = 4.359880E+02;

            return 1.0 / (a * T * T + b * T + c);
        }

        /// <summary>
        /// 気相比熱
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            // Enthalpy change across a 1 K step. The value is the mean slope from T to T + 1 K, in
            // hG units per kelvin, rather than the tangent at T.
            return hG(T + 1.0, P, X) - hG(T, P, X);
        }

        /// <summary>
        /// 液相比熱
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            // Same forward difference on the liquid fit. Because hL depends only on T, P has no
            // effect here.
            return hL(T + 1.0, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// 気相比エンタルピー0℃基準
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            // Eighteen coefficients for monomials in P and T up to total degree five. P⁴, P⁴·T and
            // P⁵ are absent. Each coefficient stays tied to its term in the return expression.
            double a0 = 1.12131577900e+05;
            double a1 = -3.27417945700e+03;
            double a2 = 2.50213787300e+03;
            double a3 = -7.70196530700e-01;
            double a4 = 3.86091942500e+01;
            double a5 = -5.84716828200e+00;
            double a6 = -4.66463542200e-05;
            double a7 = 6.56844763600e-03;
            double a8 = -1.70223273500e-01;
            double a9 = -1.13739832600e-02;
            double a10 = 2.31404229800e-07;
            double a11 = -1.83141339900e-05;
            double a12 = 3.29746508500e-04;
            double a13 = 8.58523884600e-05;
            double a14 = -2.85618174700e-10;
            double a15 = 1.67289409900e-08;
            double a16 = -2.35867516600e-07;
            double a17 = -1.07621701800e-07;

            // With T near 300, T⁵ is about 2.4e12, so even the tiny high-order coefficients shift
            // the result by large amounts.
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
            // Fifth-degree polynomial in T only. P and X are unused, so the liquid enthalpy is a
            // function of temperature alone.
            double a = 1.12479466400e-05;
            double b = -1.48732952600e-02;
            double c = 7.84108640100e+00;
            double d = -2.05787964600e+03;
            double e = 2.70064140700e+05;
            double f = -1.41353478500e+07;

            // Near T = 300 the d·T² term alone is about 1.9e8 in size, so the result comes from
            // heavy cancellation and coefficient digits must not be trimmed.
            return a * T * T * T * T * T +
            b * T * T * T * T +
            c * T * T * T +
            d * T * T +
            e * T +
            f;
        }

        /// <summary>
        /// Quality-weighted mix with X replaced by 0.0. For example, q = 0.25 gives 0.75·hL +
        /// 0.25·hG, and q outside 0 to 1 extrapolates beyond either phase.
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
            double a = 5.81056325400e-14;
            double b = -9.29449773200e-11;
            double c = 6.17033899900e-08;
            double d = -2.17560883300e-05;
            double e = 4.29651432700e-03;
            double f = -4.50496520400e-01;
            double g = 1.95928042900e+01;

            // Sixth-degree polynomial in T with no P term, so gas conductivity is the same at
            // every pressure for a given T.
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
            double a = -6.05216477600e-12;
            double b = 8.00753652600e-09;
            double c = -4.22334950500e-06;
            double d = 1.10945297900e-03;
            double e = -1.45702087100e-01;
            double f = 7.82276208400e+00;

            // Fifth-degree fit in T only. PrL divides by this value, so a zero here makes the
            // liquid Prandtl number infinite.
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
            double a = 9.16288187900e-17;
            double b = -1.46572536900e-13;
            double c = 9.73000271600e-11;
            double d = -3.43052537400e-08;
            double e = 6.77445051800e-06;
            double f = -7.10342873800e-04;
            double g = 3.09013979500e-02;

            // Sixth-degree fit in T alone, used as a factor in PrG.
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
            double a = -8.31680266800e-15;
            double b = 1.11066181300e-11;
            double c = -5.93738885900e-09;
            double d = 1.59968479400e-06;
            double e = -2.20935719900e-04;
            double f = 1.29810844600e-02;

            // Fifth-degree fit in T alone, used as a factor in PrL.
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
            // outVal and x2 start as the upper and lower pressure bounds. After the solve, outVal
            // holds the root that is returned.
            double outVal = D_R410A_CP.Pmax;
            double x2 = D_R410A_CP.Pmin;
            // fx01L receives only a pressure, so the target temperature is placed in holder[1].
            // Without this write first, the residual would compare against whatever temperature
            // the previous solve left there.
            D_R410A_CP.holder[1] = T;
            // The search starts at the bracket midpoint, (4656.14 + 58.32067) / 2 ≈ 2357.23. Tb
            // rises from about 211.7 K at Pmin to about 342.0 K at Pmax, so a T outside that span
            // has no root between the bounds.
            FZero2.FZEROL2(fx01L, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            // Only codes 1, 2 and 5 count as success. Any other code is written to the debug
            // output.
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R410A 飽和圧力計算 ERROR");
                // -1.0 marks failure, not a pressure, so callers have to check for a negative
                // value before using it.
                return -1.0;
            }
            return outVal;
        }

        internal override double Pcr(double X)
        {
            // Returns the stored Pc whatever X is. At 4901.2 it lies above Pmax, outside the range
            // Pb and Pd search.
            return D_R410A_CP.Pc;
        }

        /// <summary>
        /// 飽和圧力
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int ier = 0;
            double eps1 = 1.0E-12, eps2 = 1.0E-12;
            double outVal = D_R410A_CP.Pmax;
            double x2 = D_R410A_CP.Pmin;
            // Dew-side counterpart of Pb. It uses the same bounds, midpoint start and holder[1]
            // handoff, but the residual runs through Td via fx01G.
            D_R410A_CP.holder[1] = T;
            FZero2.FZEROL2(fx01G, ref outVal, ref x2, (outVal + x2) / 2.0,
                           eps1, eps2, ref ier);
            if (ier != 1 && ier != 2 && ier != 5)
            {
                Debug.WriteLine("R410A 飽和圧力計算 ERROR");
                return -1.0;
            }
            return outVal;
        }

        /// <summary>
        /// 気相プラントル数
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            // mu·Cp/lam, where Cp is the 1 K enthalpy difference from CpG. That costs two hG
            // evaluations plus the two T-only fits.
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        /// <summary>
        /// 液相プラントル数
        /// </summary>
        internal override double PrL(double T, double P, double X)
        {
            // Built the same way as PrG, but all three inputs depend on T only.
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// 気相密度
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            // Reciprocal of vG. An infinite vG, as at P = 0, gives 0, and a zero correction factor
            // in vG gives infinity.
            return 1.0 / vG(T, P, X);
        }

        /// <summary>
        /// 液相密度
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            double a = -1.57921785400e-09;
            double b = 2.52648256700e-06;
            double c = -1.67752192200e-03;
            double d = 5.91570772200e-01;
            double e = -1.16843812200e+02;
            double f = 1.22520699500e+04;
            double g = -5.31210459800e+05;

            // Around T = 300 single terms reach about 1e7 in size, far above the final density, so
            // every coefficient digit matters.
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
            // Twelve correction coefficients: every P^i·T^j up to total degree three except T³,
            // plus P⁴, P³·T and P²·T².
            double b0 = 0.1919842000;
            double b1 = -0.0003266386;
            double b2 = -0.0010339969;
            double b3 = -3.181243e-08;
            double b4 = 1.722754e-06;
            double b5 = 1.427308e-06;
            double b6 = -4.159115e-13;
            double b7 = 1.126044e-10;
            double b8 = -2.31274e-09;
            double b9 = -7.141552e-17;
            double b10 = 2.0775e-15;
            double b11 = -8.473485e-14;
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

            // At T = T0 and P = P0 both logarithms vanish, so the ideal-gas part is s0 times (1 +
            // DELTS). A non-positive T or P makes a logarithm -∞ or NaN.
            return (D_R410A_CP.s0 + D_R410A_CP.Cp0 * Math.Log(T / D_R410A_CP.T0) - D_R410A_CP.Rm * Math.Log(P / D_R410A_CP.P0)) * (1.0 + DELTS);
        }

        /// <summary>
        /// 表面張力
        /// </summary>
        internal override double sigma(double T, double X)
        {
            double a = 1.59974753200e-13;
            double b = -2.07153432600e-10;
            double c = 1.07533726400e-07;
            double d = -2.77335231800e-05;
            double e = 3.36273278800e-03;
            double f = -1.22132171100e-01;

            // Fifth-degree fit in T only. The method takes no pressure, and X is ignored.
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
            double a = 3.21244688500e-08;
            double b = -4.26104431600e-05;
            double c = 2.25504134400e-02;
            double d = -5.95533221700e+00;
            double e = 7.90870701700e+02;
            double f = -4.19136737700e+04;

            // Fifth-degree fit in T only, unlike sG, which also varies with P.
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
            double A = 27.42076804;
            double B = 0.23649522;
            double C = 139.94675535;

            // A·P^B + C increases for P > 0 because A and B are positive. Example: P = 1000 gives
            // 1000^0.2365 ≈ 5.1226, so T ≈ 27.4208 × 5.1226 + 139.947 ≈ 280.4 K.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 飽和温度
        /// </summary>
        internal override double Td(double P, double X)
        {
            double A = 27.58313675;
            double B = 0.23596648;
            double C = 139.73802427;

            // Same form with its own constants. At P = 1000 it gives about 27.5831 × 5.1039 +
            // 139.738 ≈ 280.5 K, slightly above Tb, so near that pressure Pd returns less than Pb
            // for the same T.
            return A * Math.Pow(P, B) + C;
        }

        /// <summary>
        /// 気相比容積
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            // Twenty-one coefficients covering every monomial P^i·T^j with total degree up to
            // five.
            double m0 = -1.02077690200e+00;
            double m1 = -3.41794994700e-05;
            double m2 = 3.92428560900e-04;
            double m3 = -7.39110145900e-09;
            double m4 = 4.32111630000e-07;
            double m5 = -2.80147288000e-06;
            double m6 = -5.80894527200e-13;
            double m7 = 6.95497409900e-11;
            double m8 = -2.07114086500e-09;
            double m9 = 9.90942414200e-09;
            double m10 = -2.07027561300e-17;
            double m11 = 3.66553169200e-15;
            double m12 = -2.18922571500e-13;
            double m13 = 4.43428959900e-12;
            double m14 = -1.73779319300e-11;
            double m15 = -2.61481893900e-22;
            double m16 = 6.53742350200e-20;
            double m17 = -5.78972455200e-18;
            double m18 = 2.30295002900e-16;
            double m19 = -3.56804387100e-15;
            double m20 = 1.20938782700e-14;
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

            // Rm·T/P is scaled by (1 + DELTV). Since 1 + m0 ≈ -0.021, the P and T terms decide
            // nearly all of that factor. P = 0 gives an infinite volume.
            return D_R410A_CP.Rm * T / P * (1.0 + DELTV);
        }

        /// <summary>
        /// 液相比容積
        /// </summary>
        internal override double vL(double T, double P, double X)
        {
            // Reciprocal of rhoL. P and X are forwarded but do not change it.
            return 1.0 / rhoL(T, P, X);
        }

        internal override double XG(double T, double P)
        {
            // Vapour composition is reported as 0 for any T and P.
            return 0.0;
        }

        internal override double XL(double T, double P)
        {
            // Liquid composition is likewise 0, matching the 0.0 passed for X in hLG and the
            // callbacks.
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
            // Residual in kelvin. It is positive when xP is above the saturation pressure for the
            // requested temperature, negative below it, and zero at the root.
            outVal = (Tb(xP, 0.0) - D_R410A_CP.holder[1]);
        }

        private void fx01G(ref double outVal, double xP)
        {
            // Dew-side residual with the same sign behaviour, using Td and the same holder[1]
            // slot.
            outVal = (Td(xP, 0.0) - D_R410A_CP.holder[1]);
        }
    }

    /// <summary>
    /// R410Aのデータ定義
    /// </summary>
    internal class DATA_R410A_CP
    {
        /// <summary>
        /// Eleven slots, of which only index 1 is used here. The array reference is readonly, but
        /// its contents change on every saturation solve.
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
        /// These constants are writable fields. Rm also scales vG, so changing it shifts vG, rhoG
        /// and sG together.
        /// </summary>
        internal double T0 = 310.2864300;
        internal double s0 = 2000.3683990;
        internal double Rm = 114.5474430;
        internal double Cp0 = 903.7575340;
    }

}
