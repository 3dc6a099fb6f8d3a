/*
 * Evaluates a fitted R515B property at a temperature offset from saturation, using pressure rows
 * from `grid` and per-row quartic polynomials. The static `offsetBoundaries` picks a polynomial
 * piece, then results from the two pressure rows around `p` are blended linearly. The pressure
 * scan expects column 0 of `grid` to be ascending.
 */
using System;

namespace Renneren
{
	internal partial class R515BInternalFluid : BiphaseInternalFluid
	{
		/// <summary>
		/// An offset up to `offsetBoundaries[k]` uses `pieces[k]`, and offsets past every boundary
		/// use `pieces[Length]`.
		/// </summary>
		private static readonly double[] offsetBoundaries;

		// Evaluate the liquid or vapor correlation at a temperature offset from
		// the saturation line and interpolate linearly between the two
		// neighbouring pressure lines.
		private static double EvaluatePieces(double p, double offset, bool vapor, double[][,] pieces, double[,] grid, double[] saturationTemperatures, double[] limits)
		{
			int numberOfPressures = grid.GetLength(0);
			if (double.IsNaN(p) || double.IsInfinity(p) || p <= 0.0 || p > grid[numberOfPressures - 1, 0])
			{
				throw new ArgumentOutOfRangeException("p", p, "Pressure is outside the R515B correlation range.");
			}
			if (double.IsNaN(offset) || double.IsInfinity(offset))
			{
				throw new ArgumentOutOfRangeException("offset");
			}

			int interval = 0;
			while (interval < numberOfPressures - 1 && grid[interval, 0] < p)
			{
				interval++;
			}
			// With pressures 1, 2, 3 and p = 2.5, interval is 2, giving rows 1 and 2. If p is at
			// or below the first pressure, rows 0 and 1 are used and `fraction` extrapolates.
			int lower = Math.Max(0, interval - 1);
			int upper = interval == 0 ? 1 : interval;
			// The offset must fit both rows, so the smaller limit applies, with a 1e-7 tolerance.
			if (offset > Math.Min(limits[lower], limits[upper]) + 1e-7)
			{
				throw new ArgumentOutOfRangeException("offset", offset, "Temperature is outside the fitted R515B single-phase range.");
			}
			int piece = 0;
			while (piece < offsetBoundaries.Length && offset > offsetBoundaries[piece])
			{
				piece++;
			}
			// Vapor lies above the saturation temperature and liquid below it.
			double direction = vapor ? 1.0 : -1.0;
			double lowerValue = EvaluatePolynomial(pieces[piece], lower, saturationTemperatures[lower] + direction * offset);
			double upperValue = EvaluatePolynomial(pieces[piece], upper, saturationTemperatures[upper] + direction * offset);
			double fraction = (p - grid[lower, 0]) / (grid[upper, 0] - grid[lower, 0]);
			return lowerValue + fraction * (upperValue - lowerValue);
		}

		private static double EvaluatePolynomial(double[,] coefficients, int row, double t)
		{
			// Horner form of c0 + c1·t + c2·t² + c3·t³ + c4·t⁴.
			return ((((coefficients[row, 4] * t + coefficients[row, 3]) * t + coefficients[row, 2]) * t + coefficients[row, 1]) * t + coefficients[row, 0]);
		}
	}
}
