/*
 * Supplies one liquid's properties as temperature polynomials and exponential fits for enthalpy,
 * conductivity, density, entropy and viscosity. Every gas-side value, heat of phase, surface
 * tension and saturation pressure returns a fixed constant. CpL and PrL derive from hL, muL and
 * lamL, so changing those fits changes the heat capacity and Prandtl number as well. DATA_T54_CP
 * holds a temperature range and an eleven-slot array that no method in this file reads.
 */
using System;

namespace ELTERIA.Zenvono
{
	#region patern
	internal class TYPE_T54_CP : AFLUID
	{
		#region PUBLIC
		internal TYPE_T54_CP(FluidCategory category) { Category = category; }
		/// <summary>
		/// One shared static instance with category SPPS.
		/// </summary>
		internal readonly static TYPE_T54_CP T54_CP = new TYPE_T54_CP(FluidCategory.SPPS);
		internal readonly static DATA_T54_CP D_T54_CP = new DATA_T54_CP();
		#endregion
		#region ABSTRACT passante
		internal override double betaG(double T, double P, double X) { return 1.0 / T; }
		internal override double betaL(double T, double P, double X) { return 0.0005; }
		/// <summary>
		/// Because hG is the constant 1.0, this difference is always 0, which makes PrG equal 1*0/1
		/// = 0.
		/// </summary>
		internal override double CpG(double T, double P, double X) { return hG(T + 1.0, P, X) - hG(T, P, X); }
		/// <summary>
		/// Mean slope of the quartic hL over [T, T+1].
		/// </summary>
		internal override double CpL(double T, double P, double X) { return hL(T + 1.0, P, X) - hL(T, P, X); }
		internal override double hG(double T, double P, double X) { return 1.0; }
		internal override double hL(double T, double P, double X) {
			double a = -6.418955031539759e-07, b = 0.0010718928565656735, c = 1.1081340854820525, d = 1048.422844063754;
			double e = -355407.20281393774;
			return a * (T * T * T * T) + b * (T * T * T) + c * (T * T) + d * (T) + e;
		}
		internal override double hLG(double T, double P, double X, double q) 
		{ return hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q; }
		internal override double lamG(double T, double P, double X) { return 1.0; }
		internal override double lamL(double T, double P, double X) {
			double a = 5.242756632591763e-13;  double b = -8.265960521360387e-10; double c = 4.780251994297699e-07;
			double d = -0.0002368336993770628; double e = 0.17370490568678368;
			return a * (T * T * T * T) + b * (T * T * T) + c * (T * T) + d * (T) + e;
		}
		internal override double muG(double T, double P, double X) { return 1.0; }
		internal override double muL(double T, double P, double X) {
			// The split lies at 100 + 273.15 = 373.15. Below it, viscosity is a sum of three
			// decaying exponentials. At 373.15 and above, the strict comparison selects the
			// quartic.
			if (T < 100.0 + 273.15)
			{
				double a = 35.6814, b = -0.0253623, c = 9.5349e+20, d = -0.198872, e = 9.119e+08, f = -0.0837309;
				return a * Math.Exp(b * T) + c * Math.Exp(d * T) + e * Math.Exp(f * T);
			}
			else {
				double a = 0.268453608229597, b = -0.00205880174303429, c = 5.96539225733112e-06;
				double d = -7.70764079270605e-09, e = 3.73853839726917e-12;
				return e * (T * T * T * T) + d * (T * T * T) + c * (T * T) + b * T + a;
			}
		}
		internal override double Pb(double T, double X) { return 100000.0; }
		internal override double Pcr(double X) { return 100000.0; }
		internal override double Pd(double T, double X) { return 100000.0; }
		internal override double PrG(double T, double P, double X) { return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X); }
		internal override double PrL(double T, double P, double X) { return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X); }
		internal override double rhoG(double T, double P, double X) { return 1.0; }
		internal override double rhoL(double T, double P, double X)
		{
			double a = 1067.1176772961837, b = -0.6218494022162553, c = -0.0003828405074983222, d = 0.0000011280898699718357;
			// The quartic's leading coefficient is written inline rather than held in a variable.
			return -0.0000000011641315014254146 * (T * T * T * T) + d * (T * T * T) + c * (T * T) + b * T + a;
		}
		internal override double sG(double T, double P, double X) { return 1.0; }
		internal override double sigma(double T, double X) { return 0.001; }
		internal override double sL(double T, double P, double X)
		{
			double a = 7.146522e-12; double b = -2.024065e-08; double c = 2.437459e-05; double d = -0.01602205; double e = 10.21417;
			double f = -2097.396;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		/// <summary>
		/// Fixed bubble temperature 624.15, independent of pressure.
		/// </summary>
		internal override double Tb(double P, double X) { return 624.15; }
		/// <summary>
		/// Evaluates to 273.15, so dew temperature lies far below bubble temperature.
		/// </summary>
		internal override double Td(double P, double X) { return 00.0 + 273.15; }
		internal override double vG(double T, double P, double X) { return 1.0; }
		internal override double vL(double T, double P, double X) { return 1.0 / this.rhoL(T, P, X); }
		internal override double XG(double T, double P) { return 0.0; }
		internal override double XL(double T, double P) { return 0.0; }
		#endregion
	}
	#endregion
	#region DATA
	internal class DATA_T54_CP
	{
		#region PUBLIC
		internal readonly double[] holder = new double[11];
		/// <summary>
		/// Tmax evaluates to 373.4685 + 273.15 = 646.6185.
		/// </summary>
		internal readonly double Tmin = 265.7815, Tmax = 373.4685 + 273.15;
		#endregion
	}
	#endregion
}
