/*
 * Supplies one liquid's properties as temperature fits: quintic enthalpy and entropy, quintic
 * conductivity, sixth-degree density and a two-exponential viscosity. Gas-side members, surface
 * tension and saturation pressures return fixed constants, and both phase-change temperatures are
 * 273.15. Heat capacity and Prandtl number come from hL, muL and lamL, so edits to those fits
 * change them as well. DATA_T72_CP holds this fluid's temperature range and holder array.
 */
using System;

namespace ELTERIA.Zenvono
{
	#region patern
	internal class TYPE_T72_CP : AFLUID
	{
		#region PUBLIC
		internal TYPE_T72_CP(FluidCategory category) { Category = category; }
		internal readonly static TYPE_T72_CP T72_CP = new TYPE_T72_CP(FluidCategory.SPPS);
		internal readonly static DATA_T72_CP D_T72_CP = new DATA_T72_CP();
		#endregion
		#region ABSTRACT passante
		internal override double betaG(double T, double P, double X) { return 1.0 / T; }
		internal override double betaL(double T, double P, double X) { return 0.0005; }
		/// <summary>
		/// With hG fixed at 1.0 this difference is always 0, so PrG is 0.
		/// </summary>
		internal override double CpG(double T, double P, double X) { return hG(T + 1.0, P, X) - hG(T, P, X); }
		/// <summary>
		/// Mean slope of hL between T and T+1.
		/// </summary>
		internal override double CpL(double T, double P, double X) { return hL(T + 1.0, P, X) - hL(T, P, X); }
		internal override double hG(double T, double P, double X) { return 1.0; }
		internal override double hL(double T, double P, double X) {
			double a = -0.00000000003770672; double b = +0.00000009073637; double c = -0.00008058722;
			double d = 1.389344; double e = 750.6902; double f = -338088.7;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double hLG(double T, double P, double X, double q)
		{ return hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q; }
		internal override double lamG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// The two leading coefficients are near 1e-24 to 1e-28, so the result is essentially a
		/// cubic.
		/// </summary>
		internal override double lamL(double T, double P, double X) {
			double a = 6.369149e-28; double b = -1.302481e-24;
			double c = -1.669404e-12; double d = 0.000000002253531;
			double e = -0.0001223257000; double f = 0.1752847;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double muG(double T, double P, double X) { return 1.0; }
		internal override double muL(double T, double P, double X) {
			// One formula covers all temperatures: a*e^(bT) + c*e^(dT). The steep first term, with
			// a near 6e15 and b near -0.143, dominates at low T, and the slower second term
			// dominates as T rises.
			double a = 5.994375e15;
			double b = -0.1433419;
			double c = 7.570215;
			double d = -0.02271507;
			return a * Math.Exp(b * T) + c * Math.Exp(d * T);
		}
		internal override double Pb(double T, double X) { return 100000.0; }
		internal override double Pcr(double X) { return 100000.0; }
		internal override double Pd(double T, double X) { return 100000.0; }
		internal override double PrG(double T, double P, double X) { return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X); }
		/// <summary>
		/// Combines muL, CpL and lamL; any change to the viscosity or enthalpy fit changes this
		/// value.
		/// </summary>
		internal override double PrL(double T, double P, double X) { return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X); }
		internal override double rhoG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Sixth-degree polynomial with g as the constant; the highest terms have coefficients
		/// below 1e-18.
		/// </summary>
		internal override double rhoL(double T, double P, double X) {
			double a = -6.511474e-26; double b = +1.731036e-22;
			double c = -1.882675e-19; double d = -0.0000001189303;
			double e = +0.0001760508; double f = -0.9896157; double g = 1357.181;
			return a * (T * T * T * T * T * T) + b * (T * T * T * T * T) + c * (T * T * T * T) + d * (T * T * T) + e * (T * T) + f * T + g;
		}
		internal override double sG(double T, double P, double X) { return 1.0; }
		internal override double sigma(double T, double X) { return 0.001; }
		/// <summary>
		/// Quintic entropy fit with its own coefficients.
		/// </summary>
		internal override double sL(double T, double P, double X) {
			double a = 9.957159e-12; double b = -2.80536e-08; double c = 3.304026e-05; double d = -0.02145621;
			double e = 11.8164; double f = -2266.791;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		/// <summary>
		/// Tb and Td both evaluate to 273.15, whatever the pressure.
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
	internal class DATA_T72_CP
	{
		#region PUBLIC
		internal readonly double[] holder = new double[11];
		/// <summary>
		/// Tmin is 265.7815 and Tmax evaluates to 646.6185.
		/// </summary>
		internal readonly double Tmin = 265.7815, Tmax = 373.4685 + 273.15;
		#endregion
	}
	#endregion
}
