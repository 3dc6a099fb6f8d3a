/*
 * Supplies one liquid's properties as temperature fits for enthalpy, conductivity, density and
 * entropy, with viscosity split into three ranges. Gas-side members, surface tension and
 * saturation pressures return fixed constants, and Tb and Td are both 273.15. CpL is the enthalpy
 * difference over one unit of T, and PrL combines it with muL and lamL, so edits to those fits
 * flow into both. DATA_TD12_CP holds a temperature range and an eleven-slot holder array.
 */
namespace ELTERIA.Zenvono
{
	#region patern
	internal class TYPE_TD12_CP : AFLUID
	{
		#region PUBLIC
		internal TYPE_TD12_CP(FluidCategory category) { Category = category; }
		internal readonly static TYPE_TD12_CP TD12_CP = new TYPE_TD12_CP(FluidCategory.SPPS);
		internal readonly static DATA_TD12_CP D_TD12_CP = new DATA_TD12_CP();
		#endregion
		#region ABSTRACT passante
		internal override double betaG(double T, double P, double X) { return 1.0 / T; }
		internal override double betaL(double T, double P, double X) { return 0.0005; }
		/// <summary>
		/// hG is the constant 1.0, so this difference is always 0 and PrG becomes 0.
		/// </summary>
		internal override double CpG(double T, double P, double X) { return hG(T + 1.0, P, X) - hG(T, P, X); }
		internal override double CpL(double T, double P, double X) { return hL(T + 1.0, P, X) - hL(T, P, X); }
		internal override double hG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Quintic enthalpy fit; CpL differences it and hLG blends it.
		/// </summary>
		internal override double hL(double T, double P, double X) {
			double a = -0.0000000004241277; double b = +0.000001277550; double c = -0.0007644199;
			double d = 2.069026; double e = 963.9696; double f = -449748.6;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double hLG(double T, double P, double X, double q)
		{ return hL(T, P, 0.0) * (1.0 - q) + hG(T, P, 0.0) * q; }
		internal override double lamG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Quintic whose two highest coefficients are tiny, so it behaves almost like a cubic.
		/// </summary>
		internal override double lamL(double T, double P, double X) {
			double a = 9.779703e-28; double b = -1.533178e-24;
			double c = 4.555712e-12; double d = -0.00000016556720; double e = -0.00005841743;
			double f = 0.1412101;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		internal override double muG(double T, double P, double X) { return 1.0; }
		internal override double muL(double T, double P, double X) {
			// Three ranges with inclusive upper bounds: T at or below 223.15 uses a quintic, T
			// above that up to and including 313.15 uses a seventh-degree polynomial, and anything
			// higher uses a quintic. For example, T = 223.15 falls in the first branch and T =
			// 313.15 in the second. Every branch scales its result by 0.001.
			double a, b, c, d, e, f;
			if (T <= -50.0 + 273.15) 
			{
				// g is the constant term in each branch; a to e (and f, gg in the middle branch)
				// multiply rising powers of T.
				double g = 6.292776229458778e+07;
				a = -1.5390007827292548e+06; b = 15046.723732679762; c = -73.50934090171548;
				d = 0.17944192519441665; e = -0.00017509005111724106;
				return 0.001 * (g + a * T + b * (T * T) + c * (T * T * T) + d * (T * T * T * T) + e * (T * T * T * T * T));
			}
			else if (T <= 40.0 + 273.15) 
			{
				double g = -10770.252557055268;
				a = 276.2838128720148; b = -2.461831881178295; c = 0.008207975675281462; d = 0.000006328348048407258;
				e = -0.00000011722867553995847; f = 2.9548896979602046e-10; 
				double gg = -0.0000000000002467731049653153;
				// gg multiplies T to the seventh power, the highest power used in this file.
				return 0.001 * (g + a * T + b * (T * T) + c * (T * T * T) + d * (T * T * T * T) + e * (T * T * T * T * T) + f * (T * T * T * T * T * T) + gg * (T * T * T * T * T * T * T));

			}
			else 
			{
				double g = 77.02753477130736;
				a = -0.8221875826542445; b = 0.0035782687344153505; c = -0.000007861987585631903;
				d = 0.000000008678233508383054; e = -0.0000000000038394290068699585;
				return 0.001 * (g + a * T + b * (T * T) + c * (T * T * T) + d * (T * T * T * T) + e * (T * T * T * T * T));
			}
		}
		internal override double Pb(double T, double X) { return 100000.0; }
		internal override double Pcr(double X) { return 100000.0; }
		internal override double Pd(double T, double X) { return 100000.0; }
		internal override double PrG(double T, double P, double X) { return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X); }
		/// <summary>
		/// Prandtl number from the piecewise viscosity, the differenced enthalpy and lamL.
		/// </summary>
		internal override double PrL(double T, double P, double X) { return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X); }
		internal override double rhoG(double T, double P, double X) { return 1.0; }
		/// <summary>
		/// Sixth-degree density polynomial with g as the constant term.
		/// </summary>
		internal override double rhoL(double T, double P, double X) {
			double a = -1.004375e-25; double b = 1.835337e-22;
			double c = -1.33818e-19; double d = -1.549811e-06;
			double e = 0.001053752; double f = -0.9298085; double g = 983.5111;
			return a * (T * T * T * T * T * T) + b * (T * T * T * T * T) + c * (T * T * T * T) + d * (T * T * T) + e * (T * T) + f * T + g;
		}
		internal override double sG(double T, double P, double X) { return 1.0; }
		internal override double sigma(double T, double X) { return 0.001; }
		/// <summary>
		/// Quintic entropy fit with this fluid's own coefficients.
		/// </summary>
		internal override double sL(double T, double P, double X) {
			double a = 0.00000000005683298; double b = -0.0000001194622; double c = 0.0001056627;
			double d = -0.05117445; double e = 19.84005; double f = -3320.9;
			return a * (T * T * T * T * T) + b * (T * T * T * T) + c * (T * T * T) + d * (T * T) + e * T + f;
		}
		/// <summary>
		/// Both phase-change temperatures evaluate to 273.15, whatever the pressure.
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
	internal class DATA_TD12_CP
	{
		#region PUBLIC
		internal readonly double[] holder = new double[11];
		/// <summary>
		/// Tmin is 190.0315 and Tmax is 498.1185, a wider span than the other liquids in this set.
		/// </summary>
		internal readonly double Tmin = 190.0315, Tmax = 498.1185;
		#endregion
	}
	#endregion
}
