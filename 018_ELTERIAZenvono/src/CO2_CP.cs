/*
 * Supplies CO2 properties for the AFLUID contract from fitted correlations: polynomials in T for
 * liquid, surface-tension and transport properties, P–T polynomials that correct ideal-gas forms
 * for vapour volume and entropy, and a power law for the saturation temperature. Derived
 * quantities reuse these: densities invert volumes, heat capacities take finite differences of
 * enthalpy, and Prandtl numbers combine mu, Cp and lambda. Pb and Pd invert the saturation power
 * law through FZero2.FZEROL2, passing the target temperature via the shared static holder array.
 * No result depends on X, and XL and XG report zero.
 */
using System;
using System.ComponentModel;
using ELTERIA;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Constants read through the static D_CO2_CP instance: Pmin and Pmax bound the pressure search
    /// in Pb and Pd, Pc is what Pcr returns, and s0, T0, P0, Rm and Cp0 anchor the ideal-gas parts
    /// of sG and vG.
    /// </summary>
    class DATA_CO2_CP
    {
        /// <summary>
        /// Carries arguments into the solver callbacks; slot 1 holds the target temperature that
        /// fx01L and fx01G read. It lives on a static instance, so every caller shares it.
        /// </summary>
        internal readonly double[] holder = new double[11];
        internal double Pmin = 1035.928687;
        internal double Pmax = 7008.435;
        internal double Tc = 304.1282;
        internal double Pc = 7377.3;
        internal double P0 = 1633.179318;
        internal double T0 = 297.224034;
        internal double s0 = 2171.986765;
        internal double Rm = 188.924058;
        internal double Cp0 = 983.254847;
    }


    class TYPE_CO2_CP : AFLUID
    {
        /// <summary>
        /// Single shared instance; the constants it reads live in D_CO2_CP.
        /// </summary>
        internal static readonly TYPE_CO2_CP CO2_CP = new TYPE_CO2_CP(FluidCategory.TPPS);
        internal static readonly DATA_CO2_CP D_CO2_CP = new DATA_CO2_CP();

        internal TYPE_CO2_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Finds the pressure at which Tb equals T. T must be written to holder[1] before the solve
        /// because fx01L reads it from there. The bracket starts with AX at Pmax and BX at Pmin,
        /// with their midpoint as the first guess and tolerances of 1e-12. The answer is read back
        /// from AX and kept only for status n of 1, 2 or 5; any other status returns -1. Example:
        /// Tb(1000) ≈ 233.0, so T = 233.0 should give about 1000.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            double RX0 = 1E-12;
            double RX1 = 1E-12;
            double AX = D_CO2_CP.Pmax;
            double BX = D_CO2_CP.Pmin;
            int n = 0;
            D_CO2_CP.holder[1] = T;
            FZero2.FZEROL2(this.fx01L, ref AX, ref BX, (AX + BX) / 2.0D, RX0, RX1, ref n);
            if (n == 1 || n == 2 || n == 5)
                return AX;
            else
                return -1.0D;
        }

        internal override double Pcr(double X)
        {
            return D_CO2_CP.Pc;
        }

        /// <summary>
        /// Same solve as Pb but through fx01G and with the bracket in Pmin..Pmax order; Td and Tb
        /// share one formula, so both seek the same pressure.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            int n = 0;
            double RX0 = 1E-12;
            double RX1 = 1E-12;
            double AX = D_CO2_CP.Pmin;
            double BX = D_CO2_CP.Pmax;
            D_CO2_CP.holder[1] = T;
            FZero2.FZEROL2(this.fx01G, ref AX, ref BX, (AX + BX) / 2.0D, RX0, RX1, ref n);
            if (n == 1 || n == 2 || n == 5)
                return AX;
            else
                return -1.0D;
        }

        /// <summary>
        /// Pr = mu*Cp/lambda from three separate fits; CpG itself makes two hG calls.
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            return this.muG(T, P, X) * this.CpG(T, P, X) / this.lamG(T, P, X);
        }

        internal override double PrL(double T, double P, double X)
        {
            return this.muL(T, P, X) * this.CpL(T, P, X) / this.lamL(T, P, X);
        }

        internal override double rhoG(double T, double P, double X)
        {
            return 1.0D / this.vG(T, P, X);
        }

        /// <summary>
        /// Liquid density as a sixth-degree polynomial in T alone, so pressure has no effect; vL is
        /// its reciprocal.
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            const double d1 = -2.510093E-08D;
            const double d2 = 3.928458E-05D;
            const double d3 = -0.02559485D;
            const double d4 = 8.885225D;
            const double d5 = -1733.323D;
            const double d6 = 180154.0D;
            const double d7 = -7792249.0D;
            return d1 * T * T * T * T * T * T + d2 * T * T * T * T * T + d3 * T * T * T * T + d4 * T * T * T + d5 * T * T + d6 * T + d7;
        }

        /// <summary>
        /// Ideal-gas entropy s0 + Cp0*ln(T/T0) - Rm*ln(P/P0), scaled by 1 + RV1, a P–T polynomial
        /// up to fourth total order. At T = T0 and P = P0 both logarithms vanish and the value is
        /// s0*(1 + RV1). T or P at or below zero makes Math.Log give NaN or negative infinity.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            const double S11 = 0.1123084;
            const double S21 = -9.49573E-05D;
            const double S12 = -0.0003506927D;
            const double S20 = -2.824412E-08D;
            const double S11_ = 4.096314E-07D;
            const double S02 = 9.853013E-08D;
            const double S30 = -1.253429E-12D;
            const double S21_ = 1.72663E-10D;
            const double S12_ = -3.840057E-10D;
            const double S40 = -3.162434E-17D;
            const double S31 = 4.892846E-15D;
            const double S22 = -2.856366E-13D;
            double RV1 = S11 + S21 * P + S12 * T + S20 * P * P + S11_ * P * T + S02 * T * T + S30 * P * P * P + S21_ * P * P * T + S12_ * P * T * T + S40 * P * P * P * P + S31 * P * P * P * T + S22 * P * P * T * T;
            return (D_CO2_CP.s0 + D_CO2_CP.Cp0 * Math.Log(T / D_CO2_CP.T0) - D_CO2_CP.Rm * Math.Log(P / D_CO2_CP.P0)) * (1.0D + RV1);
        }

        /// <summary>
        /// Surface tension as a fifth-degree polynomial in T only.
        /// </summary>
        internal override double sigma(double T, double X)
        {
            const double p1 = 2.020386E-12D;
            const double p2 = -2.596301E-09D;
            const double p3 = 1.336059E-06D;
            const double p4 = -0.0003435973D;
            const double p5 = 0.04388655D;
            const double p6 = -2.194931D;
            return p1 * T * T * T * T * T + p2 * T * T * T * T + p3 * T * T * T + p4 * T * T + p5 * T + p6;
        }

        /// <summary>
        /// Liquid entropy is a fifth-degree polynomial in T; P is not used.
        /// </summary>
        internal override double sL(double T, double P, double X)
        {
            const double s1 = 5.974541E-07D;
            const double s2 = -0.0007759556D;
            const double s3 = 0.4028467D;
            const double s4 = -104.4966D;
            const double s5 = 13551.0D;
            const double s6 = -702760.5D;
            return s1 * T * T * T * T * T + s2 * T * T * T * T + s3 * T * T * T + s4 * T * T + s5 * T + s6;
        }

        /// <summary>
        /// Saturation temperature n1*P^n2 + n3. Example: P = 1000 gives 1000^0.2600146 ≈ 6.026;
        /// times 17.36345 that is ≈ 104.64, and adding 128.3713 gives ≈ 233.0. Td uses the same
        /// constants.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            const double n1 = 17.36345D;
            const double n2 = 0.2600146D;
            const double n3 = 128.3713D;
            return n1 * Math.Pow(P, n2) + n3;
        }

        internal override double Td(double P, double X)
        {
            const double n1 = 17.36345D;
            const double n2 = 0.2600146D;
            const double n3 = 128.3713D;
            return n1 * Math.Pow(P, n2) + n3;
        }

        /// <summary>
        /// Specific volume as the ideal-gas value Rm*T/P times 1 + RV1 + RV2, a P–T polynomial up
        /// to fifth total order whose sum is split in two; RV2 holds the remaining fifth-order
        /// terms. P = 0 divides by zero.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            const double V11 = -1.071008D;
            const double V21 = -3.105976E-05D;
            const double V12 = 0.001385175D;
            const double V20 = -3.662023E-09D;
            const double V11_ = 4.473765E-07D;
            const double V02 = -1.056292E-05D;
            const double V30 = -1.772488E-13D;
            const double V21_ = 3.888934E-11D;
            const double V12_ = -2.422699E-09D;
            const double V03 = 3.993608E-08D;
            const double V40 = -4.091682E-18D;
            const double V31 = 1.259852E-15D;
            const double V22 = -1.378553E-13D;
            const double V13 = 5.826982E-12D;
            const double V04 = -7.490302E-11D;
            const double V50 = -3.950478E-23D;
            const double V41 = 1.482671E-20D;
            const double V32 = -2.244573E-18D;
            const double V23 = 1.630499E-16D;
            const double V14 = -5.24566E-15D;
            const double V05 = 5.578635E-14D;
            double RV1 = V11 + V21 * P + V12 * T + V20 * P * P + V11_ * P * T + V02 * T * T + V30 * P * P * P + V21_ * P * P * T + V12_ * P * T * T + V03 * T * T * T + V40 * System.Math.Pow(P, 4) + V31 * P * P * P * T + V22 * P * P * T * T + V13 * P * T * T * T + V04 * System.Math.Pow(T, 4) + V50 * System.Math.Pow(P, 5);
            double RV2 = V41 * System.Math.Pow(P, 4) * T + V32 * P * P * P * T * T + V23 * P * P * T * T * T + V14 * P * System.Math.Pow(T, 4) + V05 * System.Math.Pow(T, 5);
            return D_CO2_CP.Rm * T / P * (1.0D + RV1 + RV2);
        }

        internal override double vL(double T, double P, double X)
        {
            return 1.0D / this.rhoL(T, P, X);
        }

        /// <summary>
        /// Treated as a single component: both composition functions return zero for any T and P.
        /// </summary>
        internal override double XG(double T, double P)
        {
            return 0.0D;
        }

        internal override double XL(double T, double P)
        {
            return 0.0D;
        }

        /// <summary>
        /// Solver callback that is zero where Tb at trial pressure xP equals the temperature stored
        /// in holder[1].
        /// </summary>
        private void fx01L(ref double outVal, double xP)
        {
            outVal = this.Tb(xP, 0.0D) - D_CO2_CP.holder[1];
        }

        private void fx01G(ref double outVal, double xP)
        {
            outVal = this.Td(xP, 0.0D) - D_CO2_CP.holder[1];
        }

        /// <summary>
        /// Ideal-gas expansion coefficient 1/T, independent of P.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0D / T;
        }

        /// <summary>
        /// Reciprocal of a quadratic in T; the result is infinite where that quadratic is zero.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            const double z1 = -0.01254297D;
            const double z2 = 2.818197D;
            double z3 = 301.2051D;
            return 1.0D / (z1 * T * T + z2 * T + z3);
        }

        /// <summary>
        /// Forward difference of hG over a step of 1 in T, giving the secant slope between T and T
        /// + 1 rather than the exact derivative; CpL does the same with hL.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return this.hG(T + 1.0D, P, X) - this.hG(T, P, X);
        }

        internal override double CpL(double T, double P, double X)
        {
            return this.hL(T + 1.0D, P, X) - this.hL(T, P, X);
        }

        /// <summary>
        /// Vapour enthalpy as the constant h06 plus P–T terms up to fifth total order; for example,
        /// h15 multiplies T^5.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            const double h11 = -4528.481D;
            const double h12 = 143104.8D;
            const double h13 = -0.6086825D;
            const double h21 = 65.09059D;
            const double h02 = -1115.199D;
            const double h30 = -0.00003104010D;
            const double h22 = 0.006344788D;
            const double h12_ = -0.3502149D;
            const double h03 = 4.296583D;
            const double h31 = 0.0000001800847D;
            const double h23 = -0.00002146020D;
            const double h14 = 0.0008298066D;
            const double h05 = -0.008148651D;
            const double h40 = -0.0000000002609304D;
            const double h32 = 0.00000002370481D;
            const double h24 = -0.0000007286948D;
            const double h15 = 0.000006091941D;
            const double h06 = -6855563.0D;
            return h06 + h11 * P + h12 * T + h13 * P * P + h21 * P * T + h02 * T * T + h30 * P * P * P + h22 * P * P * T + h12_ * P * T * T + h03 * T * T * T + h31 * P * P * P * T + h23 * P * P * T * T + h14 * P * T * T * T + h05 * T * T * T * T + h40 * P * P * P * T * T + h32 * P * P * T * T * T + h24 * P * T * T * T * T + h15 * T * T * T * T * T;
        }

        /// <summary>
        /// Liquid enthalpy as a fifth-degree polynomial in T alone.
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            const double h05 = 0.0001857530D;
            const double h04 = -0.2411392D;
            const double h03 = 125.1292D;
            const double h02 = -32436.32D;
            double h01 = 4201762.0D;
            double h00 = -217616000.0D;
            return h05 * T * T * T * T * T + h04 * T * T * T * T + h03 * T * T * T + h02 * T * T + h01 * T + h00;
        }

        /// <summary>
        /// Linear mix by quality q: q = 0 gives hL, q = 1 gives hG, and q = 0.25 gives 0.75*hL +
        /// 0.25*hG. X is replaced by 0 in both calls.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return this.hL(T, P, 0.0D) * (1.0D - q) + this.hG(T, P, 0.0D) * q;
        }

        /// <summary>
        /// Vapour thermal conductivity as a sixth-degree polynomial in T; P and X are not used.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            const double l06 = 0.00000000001652907D;
            const double l05 = -0.00000002595482D;
            const double l04 = 0.00001696270D;
            const double l03 = -0.005905839D;
            const double l02 = 1.155305D;
            const double l01 = -120.3962D;
            double l00 = 5221.77D;
            return l06 * T * T * T * T * T * T + l05 * T * T * T * T * T + l04 * T * T * T * T + l03 * T * T * T + l02 * T * T + l01 * T + l00;
        }

        internal override double lamL(double T, double P, double X)
        {
            const double l05 = 0.0000000001949240D;
            const double l04 = -0.0000002549647D;
            const double l03 = 0.0001331715D;
            const double l02 = -0.03471849D;
            const double l01 = 4.516499D;
            double l00 = -234.2857D;
            return l05 * T * T * T * T * T + l04 * T * T * T * T + l03 * T * T * T + l02 * T * T + l01 * T + l00;
        }

        /// <summary>
        /// Viscosities, like the conductivities, depend on T only: sixth degree for vapour, fifth
        /// for liquid.
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            const double m06 = 0.000000000000001444613D;
            const double m05 = -0.000000000002262226D;
            const double m04 = 0.000000001474675D;
            const double m03 = -0.0000005121843D;
            const double m02 = 0.00009996277D;
            const double m01 = -0.01039435D;
            double m00 = 0.449876D;
            return m06 * T * T * T * T * T * T + m05 * T * T * T * T * T + m04 * T * T * T * T + m03 * T * T * T + m02 * T * T + m01 * T + m00;
        }

        internal override double muL(double T, double P, double X)
        {
            const double m05 = -0.00000000000008507559D;
            const double m04 = 0.0000000001112604D;
            const double m03 = -0.00000005827309D;
            const double m02 = 0.00001529333D;
            const double m01 = -0.002015006D;
            double m00 = 0.1070532D;
            return m05 * T * T * T * T * T + m04 * T * T * T * T + m03 * T * T * T + m02 * T * T + m01 * T + m00;
        }
    }
}
