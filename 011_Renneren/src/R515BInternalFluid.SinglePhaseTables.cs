using System;
using Renneren.Fluids.Internal;

namespace Renneren
{
	internal partial class R515BInternalFluid : BiphaseInternalFluid
	{
		/// <summary>
		/// Fills the single-phase tables from the shared corresponding-states model: one pressure
		/// line at the saturation pressure of each of -20..100 C, one piece per property (no offset
		/// boundaries), each a quartic in t through five points from 0.5 K off the saturation line.
		/// Superheated vapour starts from this fluid's saturated vapour and follows the model's
		/// virial density and cp at the line pressure (viscosity and conductivity as a dilute gas,
		/// T^0.8 and T^1.5); subcooled liquid takes this fluid's saturated liquid at t.
		/// </summary>
		static R515BInternalFluid()
		{
			var fluid = new R515BInternalFluid();
			var model = new Model();
			double[] lineTemperatures = { -20, 0, 20, 40, 60, 80, 100 };
			int n = lineTemperatures.Length;
			offsetBoundaries = new double[0];
			vaporGrid = new double[n, 2];
			liquidGrid = new double[n, 2];
			vaporSaturationTemperatures = new double[n];
			liquidSaturationTemperatures = new double[n];
			vaporOffsetLimits = new double[n];
			liquidOffsetLimits = new double[n];
			vaporSpecificHeatPieces = new[] { new double[n, 5] };
			vaporDensityPieces = new[] { new double[n, 5] };
			vaporThermalConductivityPieces = new[] { new double[n, 5] };
			vaporDynamicViscosityPieces = new[] { new double[n, 5] };
			liquidSpecificHeatPieces = new[] { new double[n, 5] };
			liquidDensityPieces = new[] { new double[n, 5] };
			liquidThermalConductivityPieces = new[] { new double[n, 5] };
			liquidDynamicViscosityPieces = new[] { new double[n, 5] };
			for (int i = 0; i < n; i++)
			{
				double p = fluid.GetVaporSatPressure(lineTemperatures[i]);
				double tDew = fluid.GetVaporSatTemperature(p), tBubble = fluid.GetLiquidSatTemperature(p);
				vaporGrid[i, 0] = liquidGrid[i, 0] = p;
				vaporGrid[i, 1] = vaporSaturationTemperatures[i] = tDew;
				liquidGrid[i, 1] = liquidSaturationTemperatures[i] = tBubble;
				vaporOffsetLimits[i] = 60.0;
				liquidOffsetLimits[i] = 30.0;
				double ratio(double t) => (t + 273.15) / (tDew + 273.15);
				Fit(vaporDensityPieces[0], i, tDew, vaporOffsetLimits[i], t => fluid.GetVaporDensity(tDew) * model.GetVaporDensity(p, t) / model.GetVaporDensity(p, tDew));
				Fit(vaporSpecificHeatPieces[0], i, tDew, vaporOffsetLimits[i], t => fluid.GetVaporSpecificHeat(tDew) * model.GetVaporSpecificHeat(p, t) / model.GetVaporSpecificHeat(p, tDew));
				Fit(vaporThermalConductivityPieces[0], i, tDew, vaporOffsetLimits[i], t => fluid.GetVaporThermalConductivity(tDew) * Math.Pow(ratio(t), 1.5));
				Fit(vaporDynamicViscosityPieces[0], i, tDew, vaporOffsetLimits[i], t => fluid.GetVaporDynamicViscosity(tDew) * Math.Pow(ratio(t), 0.8));
				Fit(liquidDensityPieces[0], i, tBubble, -liquidOffsetLimits[i], fluid.GetLiquidDensity);
				Fit(liquidSpecificHeatPieces[0], i, tBubble, -liquidOffsetLimits[i], fluid.GetLiquidSpecificHeat);
				Fit(liquidThermalConductivityPieces[0], i, tBubble, -liquidOffsetLimits[i], fluid.GetLiquidThermalConductivity);
				Fit(liquidDynamicViscosityPieces[0], i, tBubble, -liquidOffsetLimits[i], fluid.GetLiquidDynamicViscosity);
			}
		}

		/// <summary>
		/// Quartic in t through five points evenly spread from 0.5 K to |span| away from tSat
		/// (above for a positive span, below for a negative one), by Gaussian elimination.
		/// </summary>
		private static void Fit(double[,] coefficients, int row, double tSat, double span, Func<double, double> property)
		{
			var a = new double[5, 6];
			double start = Math.Sign(span) * 0.5;
			for (int k = 0; k < 5; k++)
			{
				double t = tSat + start + (span - start) * k / 4.0;
				for (int j = 0; j < 5; j++)
					a[k, j] = Math.Pow(t, j);
				a[k, 5] = property(t);
			}
			for (int c = 0; c < 5; c++)
			{
				int pivot = c;
				for (int r = c + 1; r < 5; r++)
					if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
				for (int j = 0; j < 6; j++)
					(a[c, j], a[pivot, j]) = (a[pivot, j], a[c, j]);
				for (int r = c + 1; r < 5; r++)
				{
					double f = a[r, c] / a[c, c];
					for (int j = c; j < 6; j++)
						a[r, j] -= f * a[c, j];
				}
			}
			for (int c = 4; c >= 0; c--)
			{
				double sum = a[c, 5];
				for (int j = c + 1; j < 5; j++)
					sum -= a[c, j] * coefficients[row, j];
				coefficients[row, c] = sum / a[c, c];
			}
		}

		/// <summary>
		/// R515B (R1234ze(E)/R227ea 91.1/8.9) in the shared model: molar mass and critical pressure
		/// as above, critical temperature 108.9 C, acentric factor 0.32; only its vapour density and
		/// cp at (p, t) are used.
		/// </summary>
		private sealed class Model : CorrespondingStatesInternalFluid
		{
			internal Model() : base(InternalFluidType.R515B, 117.48, 382.05, 3589421.5, 0.32, 880, 0, 1260, 0, 250e-6, 165e-6, 0.082, 0.070, 11.5e-6, 0.0118) { }
		}
	}
}
