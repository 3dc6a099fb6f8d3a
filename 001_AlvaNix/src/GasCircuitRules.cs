namespace AlvaNix
{
    using System;

    /// <summary>
    /// Contains the methods that implement the business rules/logic about gas side circuits.
    /// </summary>
    public static class GasCircuitRules
    {
        /// <summary>
        /// Returns the length of the capillars based on the parameters passed.
        /// </summary>
        /// <param name="odCapillar">OD of the capillars.</param>
        /// <param name="finnedHeight">Height of the finned bank.</param>
        /// <param name="stackedCircuitsCount">Number of circuits stacked.</param>
        /// <returns>The capillars length.</returns>
        public static double GetCapillarsLength(double odCapillar, double finnedHeight, int stackedCircuitsCount)
        {
            // Height per stacked circuit; a stackedCircuitsCount of zero gives infinity, so the
            // result is then infinite rather than an exception.
            double circuitHeight = finnedHeight / stackedCircuitsCount;
            double lengthFactor = circuitHeight <= 1620 ? 0.5 : 0.667;
            double extraLength = odCapillar <= 6 ? 200 : 250;
            // Length is at least 550 and is rounded up to a multiple of 50. Example: height 3000
            // over 2 circuits gives 1500, times 0.5 plus 200 for a 6 mm OD gives 950.
            return Math.Ceiling(Math.Round(Math.Max(550, circuitHeight * lengthFactor + extraLength)) / 50) * 50;
        }

        /// <summary>
        /// Returns the nominal number of fed lines (a.k.a. "riduzioni di collegamento" or "the small connection tube on the headers").
        /// </summary>
        /// <param name="circuitsCount">The number of circuits.</param>
        /// <param name="tubesPerRowCount">The number of tubes per row.</param>
        /// <param name="rowsCount">The number of rows.</param>
        /// <returns>The number of fed lines.</returns>
        public static int GetEstimatedFedLinesCount(int circuitsCount, int tubesPerRowCount, int rowsCount)
        {
            // Circuits per tube row, rounded up, and capped by the total tube count. Example: 10
            // circuits over 4 tubes per row gives 3 fed lines.
            return (int)Math.Min(Math.Ceiling((double)circuitsCount / tubesPerRowCount), rowsCount * tubesPerRowCount);
        }
    }
}
