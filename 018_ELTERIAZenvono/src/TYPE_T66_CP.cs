/*
 * Supplies one liquid's properties as temperature polynomials for enthalpy, conductivity, density,
 * entropy and viscosity, with viscosity split into two ranges. Every gas-side value, surface
 * tension and saturation pressure returns a fixed constant. Bubble and dew temperatures are both
 * 273.15 whatever the pressure. CpL and PrL are built from hL, muL and lamL, so editing those fits
 * changes the heat capacity and Prandtl number too. DATA_T66_CP carries its own temperature limits
 * and holder array separately from the other fluids.
 */
namespace ELTERIA.Zenvono
{
	#region patern
	internal class TYPE_T66_CP : AFLUID
	{
		#region PUBLIC
		internal TYPE_T66_CP(FluidCategory category) { Category = category; }
		internal readonly static TYPE_T66_CP T66_CP = new TYPE_T66_CP(FluidCategory.SPPS);
		internal readonly static DATA_T66_CP D_T66_CP = new DATA_T66_CP();
		#endregion
		#region ABSTRACT passante
		internal override double betaG(double T, double P, double X) { return 1.0 / T; }
		internal override double betaL(double T, double P, double X) { return 0.0005; }
		/// <summary>
		/// hG is constant, so this is always 0 and PrG evaluates to 0.
		/// </summary>
		internal override double CpG(double T, double P, double X) { return hG(T + 1.0, P, X) - hG(T, P, X); }
		/// <summary>
		/// Forward difference of the quintic hL over one unit of T.
		/// </summary>
		internal override double CpL(double T, double P, double X) { return hL(T + 1.0, P, X) - hL(T, P, X); }
		internal override double hG(double T, double P, double X) { return 1.0; }
		internal override double hL(double T, double P, double X) {
			double a = -0.00000000004230883; double b = 0.0000003475657; double c = -0.0002438763;
			double d = 1.749221; double e = 566.1026; double f = -312688.3;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double hLG(double T, double P, double X, double q)
		{ return hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q; }
		internal override double lamG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Quintic in T whose two highest coefficients are near 1e-24 to 1e-28, so the lower-order
		/// terms dominate over the liquid range.
		/// </summary>
		internal override double lamL(double T, double P, double X) {
			double a = -4.903373e-28; double b = +1.156905e-24;
			double c = +1.361587e-11; double d = -0.0000001762916;
			double e = +0.00006274885; double f = 0.1139842;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double muG(double T, double P, double X) { return 1.0; }
		internal override double muL(double T, double P, double X) {
			double a, b, c, d, e;
			// Branches at 50 + 273.15 = 323.15. Below it a quintic is used; at 323.15 and above a
			// sixth-degree polynomial is used. Both results are multiplied by 0.001, so the fits
			// are in units a thousand times smaller than the value returned.
			if (T < 50.0 + 273.15)
			{
				double f = 1.3888334139688724e+08; a = -2.295108046925629e+06; b = 15166.584850637955;
				c = -50.09596142784335; d = 0.08270613871353619; e = -0.00005459763622056577;
				// f is the constant term here despite the letter order.
				return 0.001 * (f + a * T + b * (T * T) + c * (T * T * T) + d * (T * T * T * T) + e * (T * T * T * T * T));
			}
			else {
				double f = 12277.671347484298; a = -150.01324707732562; b = 0.7594629882709596;
				c = -0.0020379197773521514; d = 0.0000030560108018217407; e = -0.0000000024278533686467743;
				double g = 7.983006623352761e-13;
				return 0.001 * (f + a * T + b * (T * T) + c * (T * T * T) + d * (T * T * T * T) + e * (T * T * T * T * T) + g * (T * T * T * T * T * T));
			}
		}
		internal override double Pb(double T, double X) { return 100000.0; }
		internal override double Pcr(double X) { return 100000.0; }
		internal override double Pd(double T, double X) { return 100000.0; }
		internal override double PrG(double T, double P, double X) { return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X); }
		/// <summary>
		/// Prandtl number from the piecewise muL, the differenced CpL and lamL; a zero lamL gives
		/// an infinite or NaN result.
		/// </summary>
		internal override double PrL(double T, double P, double X) { return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X); }
		internal override double rhoG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Sixth-degree polynomial with g as the constant term; the top three coefficients are
		/// tiny, so the cubic part dominates.
		/// </summary>
		internal override double rhoL(double T, double P, double X) {
			double a = -1.826858e-25; double b = +4.941878e-22;
			double c = -5.499821e-19; double d = -0.0000007434511;
			double e = +0.0006938379; double f = -0.882522; double g = 1226.233;
			return a * (T * T * T * T * T * T) + b * (T * T * T * T * T) + c * (T * T * T * T) + d * (T * T * T) + e * (T * T) + f * T + g;
		}
		internal override double sG(double T, double P, double X) { return 1.0; }
		internal override double sigma(double T, double X) { return 0.001; }
		internal override double sL(double T, double P, double X) {
			double a = 7.146522e-12; double b = -2.024065e-08; double c = 2.437459e-05; double d = -0.01602205;
			double e = 10.21417; double f = -2097.396;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		/// <summary>
		/// Tb and Td both evaluate to 273.15.
		/// </summary>
		internal override double Tb(double P, double X) { return 0.0 + 273.15; }
		internal override double Td(double P, double X) { return 0.0 + 273.15; }
		internal override double vG(double T, double P, double X) { return 1.0; }
		internal override double vL(double T, double P, double X) { return 1.0 / this.rhoL(T, P, X); }
		internal override double XG(double T, double P) { return 0.0; }
		internal override double XL(double T, double P) { return 0.0; }
		#endregion
	}
	#endregion
	#region DATA
	internal class DATA_T66_CP
	{
		#region PUBLIC
		internal readonly double[] holder = new double[11];
		/// <summary>
		/// Tmin is 275.8815 and Tmax evaluates to 646.6185.
		/// </summary>
		internal readonly double Tmin = 275.8815, Tmax = 373.4685 + 273.15;
		#endregion
	}
	#endregion
}
