/*
 * Supplies one fluid's properties as fitted correlations. Liquid transport properties, density,
 * enthalpy, entropy and surface tension are polynomials in temperature alone. Gas volume, enthalpy
 * and entropy are polynomials in both pressure and temperature. Saturation temperature is a power
 * law of pressure, and Pb and Pd invert that law with the FZero2 root finder, passing the target
 * temperature through holder[1] of the shared static data object. Heat capacities are enthalpy
 * differences over one unit of T, and Prandtl numbers build on them, so any edit to hL, hG, mu or
 * lam flows into CpL, CpG, PrL and PrG.
 */
using System;

namespace ELTERIA.Zenvono
{
	#region PATTERN
	internal class TYPE_R717_CP : AFLUID
	{
		#region PUBLIC
		internal TYPE_R717_CP(FluidCategory Category) { this.Category = Category; }
		/// <summary>
		/// One shared instance is built with category TPPS; D_R717_CP is likewise static, so its
		/// holder array is shared by every caller of Pb and Pd.
		/// </summary>
		internal readonly static TYPE_R717_CP R717_CP = new TYPE_R717_CP(FluidCategory.TPPS);
		internal readonly static DATA_R717_CP D_R717_CP = new DATA_R717_CP();
		#endregion
		#region ABSTRACT passantes
		#region transporte etc
		/// <summary>
		/// Fifth-degree polynomial in T written as explicit powers; P and X are ignored.
		/// </summary>
		internal override double lamL(double T, double P, double X)
		{
			double a = 2.250024e-12;
			double b = -3.395103e-09;
			double c = 2.015985e-06;
			double d = -0.0005853038;
			double e = 0.07960729;
			double f = -3.123178;

			return (a * T * T * T * T * T + b * T * T * T * T + c * T * T * T + d * T * T + e * T + f);
		}

		/// <summary>
		/// Sixth-degree polynomial in T only, although it describes the gas side; P is ignored.
		/// </summary>
		internal override double lamG(double T, double P, double X)
		{
			double a = 1.636074e-13;
			double b = -2.886383e-10;
			double c = 2.10416e-07;
			double d = -8.110211e-05;
			double e = 0.0174266;
			double f = -1.978686;
			double g = 92.74481;

			return (a * T * T * T * T * T * T + b * T * T * T * T * T + c * T * T * T * T + d * T * T * T + e * T * T + f * T + g);
		}

		internal override double muL(double T, double P, double X)
		{
			double a = -5.162473e-15;
			double b = 8.493703e-12;
			double c = -5.599996e-09;
			double d = 1.854042e-06;
			double e = -0.000309924;
			double f = 0.0211889;

			return (a * T * T * T * T * T + b * T * T * T * T + c * T * T * T + d * T * T + e * T + f);
		}

		internal override double muG(double T, double P, double X)
		{
			double a = 7.289915e-18;
			double b = -1.279925e-14;
			double c = 9.293927e-12;
			double d = -3.570809e-09;
			double e = 7.653087e-07;
			double f = - 8.669389e-05;
			double g = 0.004059099;

			return (a * T * T * T * T * T * T + b * T * T * T * T * T + c * T * T * T * T + d * T * T * T + e * T * T + f * T + g);
		}

		/// <summary>
		/// Forward difference hL(T+1) - hL(T), which is the mean slope of hL over [T, T+1] rather
		/// than the slope at T; for a linear hL with slope 4000 it returns exactly 4000.
		/// </summary>
		internal override double CpL(double T, double P, double X)
		{
			return (this.hL(T + 1.0, P, X) - this.hL(T, P, X));
		}

		internal override double CpG(double T, double P, double X)
		{
			return (this.hG(T + 1.0, P, X) - this.hG(T, P, X));
		}

		/// <summary>
		/// Divides by lamL, so a conductivity of zero gives an infinite or NaN result under IEEE
		/// arithmetic instead of an exception.
		/// </summary>
		internal override double PrL(double T, double P, double X)
		{
			return ((this.muL(T, P, X) * this.CpL(T, P, X)) / this.lamL(T, P, X));
		}

		internal override double PrG(double T, double P, double X)
		{
			return ((this.muG(T, P, X) * this.CpG(T, P, X)) / this.lamG(T, P, X));
		}
		#endregion

		#region otras passantes
		internal override double rhoL(double T, double P, double X)
		{
			double a = -8.482297e-11;
			double b = 1.489826e-07;
			double c = -0.0001082528;
			double d = 0.04162248;
			double e = -8.928459;
			double f = 1011.693;
			double g = -46496.95;

			return (a * T * T * T * T * T * T + b * T * T * T * T * T + c * T * T * T * T + d * T * T * T + e * T * T + f * T + g);
		}

		/// <summary>
		/// Reciprocal of vG, so gas density picks up the same pressure and temperature dependence
		/// as the volume surface.
		/// </summary>
		internal override double rhoG(double T, double P, double X)
		{
			return(1.0 / this.vG(T, P, X));
		}

		internal override double betaL(double T, double P, double X)
		{
			double a = -0.004574944;
			double b = -0.3897061;
			double c = 914.918;

			// Reciprocal of a quadratic in T; P and X do not enter.
			return (1.0 / (a * T * T + b * T + c));
		}

		internal override double betaG(double T, double P, double X)
		{
			// Ideal-gas form 1/T, independent of pressure.
			return(1.0 / T);
		}
		#endregion
		#endregion

		#region ABSTRACT tipo TYPE_X
		/// <summary>
		/// Power law c*P^a + b; for P = 1 it gives 31.11723 + 151.2754 = 182.39263, and for P = 0
		/// it gives b. A negative P makes Math.Pow return NaN because the exponent is fractional.
		/// </summary>
		internal override double Tb(double P, double X)
		{
			double a = 0.2247011;
			double b = 151.2754;
			double c = 31.11723;
			return (c * (Math.Pow(P, a)) + b);
		}

		/// <summary>
		/// Uses the same curve and coefficients as Tb, so bubble and dew temperatures coincide and
		/// Pb and Pd invert one function.
		/// </summary>
		internal override double Td(double P, double X)
		{
			double a = 0.2247011;
			double b = 151.2754;
			double c = 31.11723;
			return (c * (Math.Pow(P, a)) + b);
		}

		/// <summary>
		/// Solves Tb(P) = T for P with FZEROL2 on fx01L. The bracket ends start at Pmax and Pmin
		/// and the first guess is their midpoint. The pressure left in P is returned, unless the
		/// solver flag is anything other than 1, 2 or 5, in which case -1 is returned.
		/// </summary>
		internal override double Pb(double T, double X)
		{
			Double xNS, P, Err1, Err2;
			int iFlag = 0;
			Err1 = 1e-12;
			Err2 = 1e-12;

			P = TYPE_R717_CP.D_R717_CP.Pmax;
			xNS = TYPE_R717_CP.D_R717_CP.Pmin;
			// fx01L reads the target temperature from this slot because the solver delegate passes
			// only the pressure, so the slot must be written before the solver call.
			TYPE_R717_CP.D_R717_CP.holder[1] = T;
			FZero2.FZEROL2(new FZero2.FZero2fn(fx01L), ref P, ref xNS, (P + xNS) / 2.0, Err1, Err2, ref iFlag);
			if ((iFlag != 1) & (iFlag != 2) & (iFlag != 5)) return -1;
			return P;
		}

		/// <summary>
		/// Same search as Pb, but with the bracket ends swapped (Pmin first) and with fx01G, which
		/// evaluates Td.
		/// </summary>
		internal override double Pd(double T, double X)
		{
			Double xNS, P, Err1, Err2;
			int iFlag = 0;
			Err1 = 1e-12;
			Err2 = 1e-12;

			P = TYPE_R717_CP.D_R717_CP.Pmin;
			xNS = TYPE_R717_CP.D_R717_CP.Pmax;
			TYPE_R717_CP.D_R717_CP.holder[1] = T;
			FZero2.FZEROL2(new FZero2.FZero2fn(fx01G), ref P, ref xNS, (P + xNS) / 2.0, Err1, Err2, ref iFlag);
			if ((iFlag != 1) & (iFlag != 2) & (iFlag != 5)) return -1;
			return P;
		}

		internal override double vL(double T, double P, double X)
		{
			return 1.0 / this.rhoL(T, P, X);
		}

		/// <summary>
		/// Ideal-gas volume Rm*T/P scaled by (1 + MIR), where MIR is a full bivariate polynomial in
		/// P and T up to total degree five; P = 0 divides by zero.
		/// </summary>
		internal override double vG(double T, double P, double X)
		{
			double K = -1.001399;
			var A = -1.157441e-05;
			var B = +3.864074e-05;
			var C = -1.319233e-09;
			var D = +1.227872e-07;
			var E = -2.445532e-07;
			var F = -4.746120e-14;
			var G = +1.050333e-11;
			var H = -4.952491e-10;
			var I = +7.614729e-10;
			var J = -6.948577e-19;
			var L = +2.513845e-16;
			var M = -2.792960e-14;
			var N = +8.932361e-13;
			var O = -1.168255e-12;
			var Ca = -3.712094e-24;
			var Cb = +1.852199e-21;
			var Cc = -3.333090e-19;
			var Cd = +2.478342e-17;
			var Ce = -6.055521e-16;
			var Cf = +7.074562e-16;

			double MIR = K + A * P + B * T + C * P * P + D * P * T + E * T * T + F * P * P * P + G * P * P * T + 
				H * P * T * T + I * T * T * T + J * P * P * P * P + L * P * P * P * T + M * P * P * T * T + 
				N * P * T * T * T + O * T * T * T * T + Ca * P * P * P * P * P + Cb * P * P * P * P * T + 
				Cc * P * P * P * T * T + Cd * P * P * T * T * T + Ce * P * T * T * T * T + Cf * T * T * T * T * T;

			return (TYPE_R717_CP.D_R717_CP.Rm * T / P * (1.0 + MIR));

		}

		/// <summary>
		/// Fifth-degree polynomial in T; liquid enthalpy does not depend on pressure here.
		/// </summary>
		internal override double hL(double T, double P, double X)
		{
			double a = 8.269192e-06;
			double b = -0.01184668;
			double c = 6.737752;
			double d = -1896.902;
			double e = 268393.8;
			double f = -1.538164e07;

			return (a * T * T * T * T * T + b * T * T * T * T + c * T * T * T + d * T * T + e * T + f);

		}

		/// <summary>
		/// Eighteen-term polynomial of total degree up to five in P and T; P appears at most cubed,
		/// while T reaches the fifth power.
		/// </summary>
		internal override double hG(double T, double P, double X)
		{
			double a = 3.269209e+06;
			double b = -5971.985;
			double c = -37951.47;
			double d = -0.7404002;
			double e = 59.21364;
			double f = 288.6486;
			double g = -1.956332e-05;
			double h = 0.005325728;
			double i = -0.2183436;
			double j = -1.023164;
			double k = 8.161604e-08;
			double l = -1.247603e-05;
			double m = 0.0003505268;
			double n = 0.001776809;
			double o = -8.455560e-11;
			double p = 9.535931e-09;
			double q = -2.051678e-07;
			double r = -1.205501e-06;

			return ( a + b * P + c * T + d * P * P + e * P * T + f * T * T + g * P * P * P + h * P * P * T + i * P * T * T + j * T * T * T + k * P * P * P * T + l * P * P * T * T + m * P * T * T * T + n * T * T * T * T + o * P * P * P * T * T + p * P * P * T * T * T + q * P * T * T * T * T + r * T * T * T * T * T);
		}

		/// <summary>
		/// Linear blend weighted by q: q = 0 gives hL, q = 1 gives hG, and q = 0.25 gives 0.75*hL +
		/// 0.25*hG. q is not clamped, and X is replaced by 0 in both calls.
		/// </summary>
		internal override double hLG(double T, double P, double X, double q)
		{
			double hl = this.hL(T, P, 0);
			double hg = this.hG(T, P, 0);

			return (hl * (1.0 - q) + hg * q);
		}

		internal override double sL(double T, double P, double X)
		{
			double a = 1.959618e-08;
			double b = -2.820015e-05;
			double c = 0.01615877;
			double d = -4.624397;
			double e = 679.8305;
			double f = -41325.55;

			return (a * T * T * T * T * T + b * T * T * T * T + c * T * T * T + d * T * T + e * T + f);

		}

		/// <summary>
		/// Ideal-gas entropy s0 + Cp0*ln(T/T0) - Rm*ln(P/P0) scaled by (1 + MIR), with MIR a
		/// polynomial up to degree four. At T = T0 and P = P0 both logarithms vanish, leaving s0*(1
		/// + MIR). A P of zero or below makes the logarithm non-finite.
		/// </summary>
		internal override double sG(double T, double P, double X)
		{
			double K = 0.1302886;
			var A = -1.910721e-04;
			var B = -5.024198e-04;
			var C = -1.603099e-08;
			var D = +8.787858e-07;
			var E = +4.742401e-07;
			var F = -7.968720e-14;
			var G = +5.787064e-11;
			var H = -1.033015e-09;
			var I = -4.262704e-18;
			var J = +2.860363e-16;
			var L = -5.024572e-14;

			double MIR = K + A * P + B * T + C * P * P + D * P * T + E * T * T + F * P * P * P + G * P * P * T + 
			H * P * T * T + I * P * P * P * P + J * P * P * P * T + L * P * P * T * T;

			return (TYPE_R717_CP.D_R717_CP.s0 + TYPE_R717_CP.D_R717_CP.Cp0 * Math.Log(T / TYPE_R717_CP.D_R717_CP.T0) - TYPE_R717_CP.D_R717_CP.Rm * Math.Log(P / TYPE_R717_CP.D_R717_CP.P0)) * (1.0 + MIR);
		}

		/// <summary>
		/// Composition is reported as zero for both phases at every state.
		/// </summary>
		internal override double XL(double T, double P)
		{
			return 0;
		}

		internal override double XG(double T, double P)
		{
			return 0;
		}

		/// <summary>
		/// Residual in the shape the FZero2fn delegate expects, written through the ref argument;
		/// it is zero where the power-law temperature at pressure xP equals holder[1].
		/// </summary>
		private void fx01L(ref double outVal, double xP)
		{
			outVal = Tb(xP, 0.0) - TYPE_R717_CP.D_R717_CP.holder[1];
		}

		private void fx01G(ref double outVal, double xP)
		{
			outVal = Td(xP, 0.0) - TYPE_R717_CP.D_R717_CP.holder[1];
		}
		#endregion
		#region PARTICULAR // double = double, double
		#region sigma, Pcr
		/// <summary>
		/// Fifth-degree polynomial in T; the composition argument is ignored.
		/// </summary>
		internal override double sigma(double T, double X)
		{
			double a = 6.457393e-14;
			double b = -9.608656e-11;
			double c = 5.81262e-08;
			double d = -1.769944e-05;
			double e = 0.002459746;
			double f = -0.07292672;

			return (a * T * T * T * T * T + b * T * T * T * T + c * T * T * T + d * T * T + e * T + f);
		}

		/// <summary>
		/// Critical pressure is a fixed value from the data object, whatever X is.
		/// </summary>
		internal override double Pcr(double X)
		{
			return TYPE_R717_CP.D_R717_CP.Pc;
		}
		#endregion
		#endregion
	}
	#endregion
}
