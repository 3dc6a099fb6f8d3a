/*
 * Supplies R134a properties for the AFLUID contract from fitted correlations with the same
 * structure as the CO2 model. These are polynomials in T for liquid, surface-tension and transport
 * properties, P–T polynomial corrections to ideal-gas forms for vapour volume and entropy, and a
 * power law for the saturation temperature that Pb and Pd invert with FZero2.FZEROL2. The target
 * temperature reaches the solver callbacks through holder[1] of the static D_R134a_CP instance,
 * written just before each solve. Densities, heat capacities, Prandtl numbers and the two-phase
 * enthalpy are built from the other methods, and no result depends on X.
 */
using System;
using System.ComponentModel;
using ELTERIA;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Constants read through D_R134a_CP: Pmin..Pmax brackets the pressure solves, Pc is what Pcr
    /// reports, and s0, T0, P0, Rm and Cp0 set the reference state of sG and the ideal-gas factor
    /// of vG.
    /// </summary>
    class DATA_R134a_CP
    {
        /// <summary>
        /// Only slot 1 is used here, carrying the temperature into fx01L and fx01G.
        /// </summary>
        internal readonly double[] holder = new double[11];
        internal double Pmin = 0.779128;
        internal double Pmax = 3856.316;
        internal double Tc = 374.21;
        internal double Pc = 4059.28;
        internal double P0 = 386.332815;
        internal double T0 = 331.052708;
        internal double s0 = 1874.319422;
        internal double Rm = 81.488856;
        internal double Cp0 = 938.136831;
    }


    class TYPE_R134a_CP : AFLUID
    {
        /// <summary>
        /// Shared singleton; all its methods read constants from the static D_R134a_CP.
        /// </summary>
        internal static readonly TYPE_R134a_CP R134a_CP = new TYPE_R134a_CP(FluidCategory.TPPS);
        internal static readonly DATA_R134a_CP D_R134a_CP = new DATA_R134a_CP();

        internal TYPE_R134a_CP(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Solves Tb(P) = T for P, starting with AX at Pmax and BX at Pmin, their midpoint as guess
        /// and tolerances of 1e-12. The non-short-circuit | gives the same outcome as || here.
        /// Statuses 1, 2 and 5 return AX and any other returns -1, so callers must treat -1 as
        /// failure, not as a pressure. Example: T ≈ 313.2 should give P ≈ 1000.
        /// </summary>
        internal override double Pb(double T, double X)
        {
            const double RX0 = 1E-12;
            const double RX1 = 1E-12;
            double AX = D_R134a_CP.Pmax;
            double BX = D_R134a_CP.Pmin;
            int n = 0;
            D_R134a_CP.holder[1] = T;
            FZero2.FZEROL2(fx01L, ref AX, ref BX, (AX + BX) / 2.0, RX0, RX1, ref n);
            if (n == 1 | n == 2 | n == 5)
                return AX;
            else
                return -1.0;
        }

        internal override double Pcr(double X)
        {
            return D_R134a_CP.Pc;
        }

        /// <summary>
        /// Mirror of Pb through fx01G with the bracket ordered Pmin..Pmax; Td equals Tb, so the
        /// root sought is the same.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            const double RX0 = 1E-12;
            const double RX1 = 1E-12;
            double AX = D_R134a_CP.Pmin;
            double BX = D_R134a_CP.Pmax;
            int n = 0;
            D_R134a_CP.holder[1] = T;
            FZero2.FZEROL2(fx01G, ref AX, ref BX, (AX + BX) / 2.0, RX0, RX1, ref n);
            if (n == 1 | n == 2 | n == 5)
                return AX;
            else
                return -1.0;
        }

        /// <summary>
        /// Combines three separate fits; CpG adds two hG evaluations per call.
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
            return 1.0 / this.vG(T, P, X);
        }

        /// <summary>
        /// Liquid density as a sixth-degree polynomial in T through Math.Pow; pressure has no
        /// effect, and vL is its reciprocal.
        /// </summary>
        internal override double rhoL(double T, double P, double X)
        {
            double d1 = -2.827579E-10D;
            double d2 = 4.551065E-07D;
            double d3 = -0.0003026352D;
            double d4 = 0.1063219D;
            double d5 = -20.79936D;
            double d6 = 2144.15D;
            double d7 = -89228.05D;
            return d1 * System.Math.Pow(T, 6.0) + d2 * System.Math.Pow(T, 5.0) + d3 * System.Math.Pow(T, 4.0) 
                + d4 * System.Math.Pow(T, 3.0) + d5 * System.Math.Pow(T, 2.0) + d6 * T + d7;
        }

        /// <summary>
        /// Ideal-gas entropy referenced to s0 at (T0, P0), multiplied by 1 + RV1. Example: at T =
        /// 331.052708 and P = 386.332815 the logarithms are zero and the value reduces to s0*(1 +
        /// RV1) with RV1 taken there. Non-positive T or P makes the logarithm NaN or negative
        /// infinity.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            const double S11 = 0.2946268D;
            const double S21 = -0.0003181475D;
            const double S12 = -0.001711918D;
            const double S20 = -6.145915E-08D;
            const double S11_ = 1.785454E-06D;
            const double S02 = 2.535143E-06D;
            const double S30 = 2.271451E-12D;
            const double S21_ = 1.824724E-10D;
            const double S12_ = -2.636045E-09D;
            const double S40 = 2.982325E-16D;
            const double S31 = -1.477853E-14D;
            const double S22 = 6.425229E-15D;
            double RV1 = S11 + S21 * P + S12 * T + S20 * P * P + S11_ * P * T + S02 * T * T + S30 * P * P * P + 
                S21_ * P * P * T + S12_ * P * T * T + S40 * P * P * P * P + S31 * P * P * P * T + S22 * P * P * T * T;
            return (D_R134a_CP.s0 + D_R134a_CP.Cp0 * System.Math.Log(T / D_R134a_CP.T0) - 
                D_R134a_CP.Rm * System.Math.Log(P / D_R134a_CP.P0)) * (1.0 + RV1);
        }

        /// <summary>
        /// Surface tension as a fifth-degree polynomial in T; despite their names, the coefficients
        /// carry no pressure dependence.
        /// </summary>
        internal override double sigma(double T, double X)
        {
            const double P11 = 4.283553E-14D;
            const double P21 = -5.485415E-11D;
            const double P12 = 2.813505E-08D;
            const double P20 = -7.06711E-06D;
            const double P11_ = 0.0007026610D;
            const double P02 = 0.01361715D;
            return P11 * System.Math.Pow(T, 5.0) + P21 * System.Math.Pow(T, 4.0) + P12 * System.Math.Pow(T, 
                3.0) + P20 * System.Math.Pow(T, 2.0) + P11_ * T + P02;
        }

        /// <summary>
        /// Liquid entropy from a fifth-degree polynomial in T; P is not used.
        /// </summary>
        internal override double sL(double T, double P, double X)
        {
            const double s1 = 5.270608E-09D;
            const double s2 = -6.990076E-06D;
            const double s3 = 0.003695649D;
            const double s4 = -0.9783394D;
            const double s5 = 135.3285D;
            const double s6 = -7389.168D;
            return s1 * System.Math.Pow(T, 5.0) + s2 * System.Math.Pow(T, 4.0) + s3 * 
                T * T * T + s4 * T * T + s5 * T + s6;
        }

        /// <summary>
        /// Power-law saturation temperature. Example: P = 1000 gives 1000^0.2122164 ≈ 4.332; times
        /// 40.04696 that is ≈ 173.47, and adding 139.736 gives ≈ 313.2. A negative P makes Math.Pow
        /// return NaN.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            return 40.04696 * Math.Pow(P, 0.2122164) + 139.736;
        }

        /// <summary>
        /// Identical to Tb, so dew and bubble temperatures agree at every P.
        /// </summary>
        internal override double Td(double P, double X)
        {
            return 40.04696 * Math.Pow(P, 0.2122164) + 139.736;
        }

        /// <summary>
        /// Rm*T/P scaled by 1 + RV1 + RV2, a P–T polynomial up to fifth total order, with RV2
        /// holding the fifth-order cross terms and T^5. V11 ≈ -0.9998 nearly cancels the 1, so the
        /// P and T terms carry most of the factor.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            const double V11 = -0.9997571;
            const double V21 = -2.577955E-05;
            const double V12 = 1.267629E-05;
            const double V20 = -8.169103E-09;
            const double V11_ = 2.904143E-07;
            const double V02 = -8.217867E-08;
            const double V30 = -8.03827E-13;
            const double V21_ = 6.919307E-11;
            const double V12_ = -1.244220E-09;
            const double V03 = 2.581594E-10;
            const double V40 = -3.201906E-17;
            const double V31 = 4.526706E-15;
            const double V22 = -1.955634E-13;
            const double V13 = 2.382102E-12;
            const double V04 = -3.929284E-13;
            const double V50 = -4.760483E-22;
            const double V41 = 9.10314E-20;
            const double V32 = -6.379080E-18;
            const double V23 = 1.842847E-16;
            const double V14 = -1.712347E-15;
            const double V05 = 2.314523E-16;
            double RV1 = V11 + V21 * P + V12 * T + V20 * System.Math.Pow(P, 2.0) + V11_ * P * T + V02 * System.Math.Pow(T, 2.0) + V30 * System.Math.Pow(P, 3.0) + V21_ * System.Math.Pow(P, 2.0) * T + V12_ * P * System.Math.Pow(T, 2.0) + V03 * System.Math.Pow(T, 3.0) + V40 * System.Math.Pow(P, 4.0) + V31 * System.Math.Pow(P, 3.0) * T + V22 * System.Math.Pow(P, 2.0) * System.Math.Pow(T, 2.0) + V13 * P * System.Math.Pow(T, 3.0) + V04 * System.Math.Pow(T, 4.0) + V50 * System.Math.Pow(P, 5.0);
            double RV2 = V41 * System.Math.Pow(P, 4.0) * T + V32 * System.Math.Pow(P, 3.0) * System.Math.Pow(T, 2.0) + V23 * System.Math.Pow(P, 2.0) * System.Math.Pow(T, 3.0) + V14 * P * System.Math.Pow(T, 4.0) + V05 * System.Math.Pow(T, 5.0);
            return D_R134a_CP.Rm * T / P * (1.0 + RV1 + RV2);
        }

        internal override double vL(double T, double P, double X)
        {
            return 1.0 / this.rhoL(T, P, X);
        }

        /// <summary>
        /// Single component: both phase compositions are zero for any T and P.
        /// </summary>
        internal override double XG(double T, double P)
        {
            return 0.0;
        }

        internal override double XL(double T, double P)
        {
            return 0.0;
        }

        /// <summary>
        /// Callback for Pb: Tb at the trial pressure minus the target temperature in holder[1];
        /// fx01G does the same with Td for Pd.
        /// </summary>
        private void fx01L(ref double outVal, double xP)
        {
            outVal = this.Tb(xP, 0.0) - D_R134a_CP.holder[1];
        }

        private void fx01G(ref double outVal, double xP)
        {
            outVal = this.Td(xP, 0.0) - D_R134a_CP.holder[1];
        }

        /// <summary>
        /// Ideal-gas expansion coefficient 1/T; P and X do not enter.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T;
        }

        /// <summary>
        /// Reciprocal of a quadratic in T, infinite where the quadratic is zero.
        /// </summary>
        internal override double betaL(double T, double P, double X)
        {
            const double z1 = -0.008671598;
            const double z2 = 1.793483;
            double z3 = 544.0797;
            return 1.0 / (z1 * T * T + z2 * T + z3);
        }

        /// <summary>
        /// Change in hG over a unit step from T to T + 1; for a curved hG this is the secant slope,
        /// not the tangent at T. CpL does the same with hL.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return this.hG(T + 1.0, P, X) - this.hG(T, P, X);
        }

        internal override double CpL(double T, double P, double X)
        {
            return this.hL(T + 1.0, P, X) - this.hL(T, P, X);
        }

        /// <summary>
        /// Vapour enthalpy as h06 plus P–T terms up to fifth total order.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            const double h11 = -2343.429;
            const double h12 = -5069.864;
            const double h13 = -0.805456;
            const double h21 = 25.40185;
            const double h02 = 42.48064;
            const double h30 = -0.00006135586;
            const double h22 = 0.006295249;
            const double h12_ = -0.1024964;
            const double h03 = -0.1583618;
            const double h31 = 0.0000002773603;
            const double h23 = -0.00001602870;
            const double h14 = 0.0001803680;
            const double h05 = 0.0002959123;
            const double h40 = -0.0000000003113402;
            const double h32 = 0.00000001332043;
            const double h24 = -0.0000001160612;
            const double h15 = -0.0000002167422;
            const double h06 = 531125.3;
            return h06 + h11 * P + h12 * T + h13 * P * P + h21 * P * T + h02 * T * T + h30 * P * P * P + 
                h22 * P * P * T + h12_ * P * T * T + h03 * T * T * T + h31 * P * P * P * T + h23 * P * P * T * T + h14 * 
                P * T * T * T + h05 * T * T * T * T + h40 * P * P * P * T * T + h32 * P * P * T * T * T + h24 * P 
                * T * T * T * T + h15 * T * T * T * T * T;
        }

        /// <summary>
        /// Liquid enthalpy as a fifth-degree polynomial in T alone.
        /// </summary>
        internal override double hL(double T, double P, double X)
        {
            const double h05 = 0.000001986426D;
            const double h04 = -0.002606124D;
            const double h03 = 1.356527D;
            const double h02 = -348.6467D;
            double h01 = 45355.04D;
            double h00 = -2334510.0D;
            return h05 * T * T * T * T * T + h04 * T * T * T * T + h03 * T * T * T + h02 * T * 
                T + h01 * T + h00;
        }

        /// <summary>
        /// Quality-weighted mix at the same T and P: q = 0.5 gives the mean of hL and hG, and q
        /// outside 0..1 extrapolates linearly.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            return this.hL(T, P, 0.0) * (1.0 - q) + this.hG(T, P, 0.0) * q;
        }

        /// <summary>
        /// Vapour conductivity as a sixth-degree polynomial in T; the liquid fit below is fifth
        /// degree.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            const double l06 = 0.0000000000000571051100D;
            const double l05 = -0.0000000000922549700D;
            const double l04 = 0.0000000615287600D;
            const double l03 = -0.0000216711500D;
            const double l02 = 0.004248722D;
            const double l01 = -0.4392641D;
            double l00 = 18.69672D;
            return l06 * T * T * T * T * T * T + l05 * T * T * T * T * T + l04 * T * T * T * T 
                + l03 * T * T * T + l02 * T * T + l01 * T + l00;
        }

        internal override double lamL(double T, double P, double X)
        {
            const double l05 = 0.000000000001113244D;
            const double l04 = -0.000000001497284D;
            const double l03 = 0.000000791663700D;
            const double l02 = -0.000205028D;
            const double l01 = 0.02545091D;
            double l00 = -1.054299D;
            return l05 * T * T * T * T * T + l04 * T * T * T * T + l03 * T * T * T + l02 * T * T 
                + l01 * T + l00;
        }

        /// <summary>
        /// Vapour viscosity, sixth degree in T; P and X do not enter.
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            const double m06 = 0.0000000000000000153193800D;
            const double m05 = -0.00000000000002469736D;
            const double m04 = 0.0000000000164440300D;
            const double m03 = -0.0000000057838140D;
            const double m02 = 0.000001132618D;
            const double m01 = -0.0001169602D;
            double m00 = 0.004977389D;
            return m06 * T * T * T * T * T * T + m05 * T * T * T * T * T + m04 * T * T * T * T 
                + m03 * T * T * T + m02 * T * T + m01 * T + m00;
        }

        /// <summary>
        /// Liquid viscosity, fifth degree in T only.
        /// </summary>
        internal override double muL(double T, double P, double X)
        {
            const double m05 = -0.00000000000003252401D;
            const double m04 = 0.0000000000492390700D;
            const double m03 = -0.0000000297616800D;
            const double m02 = 0.0000089923340D;
            const double m01 = -0.001362909D;
            double m00 = 0.08351513D;
            return m05 * T * T * T * T * T + m04 * T * T * T * T + m03 * T * T * T + m02 
                * T * T + m01 * T + m00;
        }
    }
}
