namespace AlvaNix
{
    using System;

    /// <summary>
    /// Contains the methods that implement the business rules/logic about operating conditions.
    /// </summary>
    public static class OperatingConditionsRules
    {
        /// <summary>
        /// Returns the required testing pressure, given the working pressure.
        /// </summary>
        /// <remarks>
        /// Testing pressure is the pressure to test the heat exchanger best since the heat exchanger is tested before being delivered to the customer.
        /// </remarks>
        /// <param name="workingPressure">The working pressure.</param>
        /// <returns>The required testing pressure.</returns>
        public static double GetMinimumTestingPressure(double workingPressure)
        {
            // Test pressure is 10% above working pressure; for example, 20 gives 22.
            return workingPressure * 1.1;
        }

        /// <summary>
        /// Returns a flag informing if the immersion tank testing is applicable.
        /// </summary>
        /// <param name="fta">The tank width and length (the first one of the pair, not necessarily the biggest).</param>
        /// <param name="ftb">The tank width and length (the second one of the pair, not necessarily the biggest).</param>
        /// <param name="ftc">The tank height.</param>
        /// <param name="exceedingDimensions">The criterias met by the tank which do not allow for the immersion test to be considered.</param>
        /// <returns><c>true</c> if the immersion testing is possible; <c>false</c> otherwise.</returns>
        public static bool CanUseImmersionTankTest(double fta, double ftb, double ftc, out int exceedingDimensions)
        {
            const double TANK_LENGTH = 9800;
            const double TANK_WIDTH = 2700;

            // Min and max make the tank orientation-independent, in the same way as the
            // exchanger's own footprint below.
            double tankWidth = Math.Min(TANK_LENGTH, TANK_WIDTH);
            double tankLength = Math.Max(TANK_LENGTH, TANK_WIDTH);

            double hcWidth = Math.Min(fta, ftb);
            double hcLength = Math.Max(fta, ftb);

            // inizialmente metto tutti i controlli in posizione 0 poi ne vado ad attribuire uno per volta alla variabile
            exceedingDimensions = 0;
            // Each of the three checks adds one to the count; the count does not identify which
            // dimension exceeded.
            if (ftc > 750)
            {
                ++exceedingDimensions;
            }

            if (hcWidth > tankWidth)
            {
                ++exceedingDimensions;
            }

            if (hcLength > tankLength)
            {
                ++exceedingDimensions;
            }

            // The exchanger is rejected when both plan dimensions exceed the tank, whatever its
            // height.
            if (exceedingDimensions == 3 || (hcLength > tankLength && hcWidth > tankWidth))
            {
                return false;
            }
            else
            {
                // A height over 1500 is always rejected. A height over 750 is rejected only when
                // one plan dimension also exceeds the tank.
                if (ftc > 1500 || (ftc > 750 && exceedingDimensions >= 2))
                {
                    return false;
                }
                else
                {
                    // A single plan dimension may exceed the tank, but only up to 1.8 times. For
                    // length, that limit is 17640.
                    if (hcLength > 1.8 * tankLength || hcWidth > 1.8 * tankWidth)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the usable operating condition range to use given the user's input and the maximum range allowed.
        /// </summary>
        /// <param name="defMinTemp">The lower temperature.</param>
        /// <param name="defMaxTemp">The upper temperature.</param>
        /// <param name="defMaxPress">The upper pressure.</param>
        /// <param name="matMinTemp">The minimum temperature value allowed.</param>
        /// <param name="matMaxTemp">The maximum temperature value allowed.</param>
        /// <param name="matMaxPress">The maximum pressure allowed.</param>
        /// <param name="isTemperatureGoal">A flag informing if the heat transfer goal is a temperature goal.</param>
        /// <param name="finsInletTemp">The minimum temperature value. Used to calculate the lower temperature range.</param>
        /// <param name="finsOutletTemp">The minimum temperature value. Used to calculate the lower temperature range.</param>
        /// <param name="isTubesFirstInputTemp">A flag informing if the tubes' first input for the heat transfer specifications are a temperature.</param>
        /// <param name="tubesFirstInput">Temperature value. Used to calculate the lower temperature range.</param>
        /// <param name="isTubesSecondInputTemp">A flag informing if the tubes' second input for the heat transfer specifications are a temperature.</param>
        /// <param name="tubesSecondInput">Temperature value. Used to calculate the lower temperature range.</param>
        /// <param name="isTubesFirstInputBiphase">A flag informing if the tubes' first input for the heat transfer specifications are a biphase.</param>
        /// <param name="minEvapCondTemp"> Temperature value. Used to calculate the minimum lower temperature range in case of biphase fluid.</param>
        /// <param name="maxEvapCondTemp"> Temperature value. Used to calculate the maximum higher temperature range in case of biphase fluid.</param>
        /// <param name="isVapType">A flag informing if the fluid type is on of the vapor type (used for pressure values).</param>
        /// <param name="condensingPress">The condensing pressure.</param>
        /// <param name="minTempOutOfRange">When this method returns, it contains the resulting flag informing if the transfer conditions are out of range.</param>
        /// <param name="maxTempOutOfRange">When this method returns, it contains the resulting flag informing if the transfer conditions are out of range.</param>
        /// <param name="maxPressOutOfRange">When this method returns, it contains the resulting flag informing if the transfer conditions are out of range.</param>
        public static (double minTemp, double maxTemp, double maxPress) GetOperatingConditionsFromInputs(double defMinTemp, double defMaxTemp, double defMaxPress, double matMinTemp, double matMaxTemp, double matMaxPress, bool isTemperatureGoal, double finsInletTemp, double finsOutletTemp, bool isTubesFirstInputTemp, double tubesFirstInput, bool isTubesSecondInputTemp, double tubesSecondInput, bool isTubesFirstInputBiphase, double minEvapCondTemp, double maxEvapCondTemp, bool isVapType, double condensingPress, out bool minTempOutOfRange, out bool maxTempOutOfRange, out bool maxPressOutOfRange)
        {
            // The range starts from the fins' inlet temperature, and each active input then widens
            // it.
            double minTempResult = finsInletTemp;
            double maxTempResult = finsInletTemp;
            double maxPressResult = defMaxPress;
            minTempOutOfRange = false;
            maxTempOutOfRange = false;
            maxPressOutOfRange = false;

            if (isTemperatureGoal)
            {
                minTempResult = Math.Min(minTempResult, finsOutletTemp);
                maxTempResult = Math.Max(maxTempResult, finsOutletTemp);
            }

            if (isTubesFirstInputTemp)
            {
                minTempResult = Math.Min(minTempResult, tubesFirstInput);
                maxTempResult = Math.Max(maxTempResult, tubesFirstInput);
            }
            else if (isTubesFirstInputBiphase)
            {
                minTempResult = Math.Min(minTempResult, minEvapCondTemp);
                maxTempResult = Math.Max(maxTempResult, maxEvapCondTemp);
            }

            if (isTubesSecondInputTemp)
            {
                minTempResult = Math.Min(minTempResult, tubesSecondInput);
                maxTempResult = Math.Max(maxTempResult, tubesSecondInput);
            }

            // Above 110 degrees the condensing pressure becomes a lower bound for the pressure.
            if (maxTempResult > 110)
            {
                maxPressResult = Math.Max(maxPressResult, condensingPress);
            }

            // For vapor types this replaces any earlier pressure, including the default, with the
            // condensing pressure rounded up plus 1.
            if (isVapType)
            {
                maxPressResult = Math.Ceiling(condensingPress) + 1;
            }

            // The span is widened to a multiple of 5 with 10 of margin, and it never gets narrower
            // than the defaults. Example: a minimum of 13 becomes 10 - 10 = 0.
            minTempResult = Math.Min(Utils.FloorToMultiple(minTempResult, 5) - 10, defMinTemp);
            maxTempResult = Math.Max(Utils.CeilingToMultiple(maxTempResult, 5) + 10, defMaxTemp);

            // The minimum and the maximum are checked independently. A range that is out on both
            // ends reports both.
            if (minTempResult < matMinTemp)
            {
                minTempOutOfRange = true;
                minTempResult = matMinTemp;
            }

            if (maxTempResult > matMaxTemp)
            {
                maxTempOutOfRange = true;
                maxTempResult = matMaxTemp;
            }

            if (maxPressResult > matMaxPress)
            {
                maxPressOutOfRange = true;
                maxPressResult = matMaxPress;
            }

            return (minTempResult, maxTempResult, maxPressResult);
        }
    }
}
