using System;
using System.Collections.Generic;
using AlvaNix;

namespace Renneren
{
    /// <summary>
    /// Class which helps to compute j factors, starting from some geometrical data.
    /// </summary>
    internal static class JFactor
    {
        /// <summary>
        /// Validates parameters for Wang correlations. Source: Wang1996.
        /// </summary>
        /// <param name="reynoldsNumber">Reynolds number</param>
        /// <param name="finPitch">Fin pitch [m]</param>
        /// <param name="rows">Number of rows</param>
        /// <param name="tubeOD">Tube outer diameter [m]</param>
        /// <param name="tubesPitch">Tubes pitch [m]</param>
        /// <param name="rowsPitch">Rows pitch [m]</param>
        /// <returns>Whether all the parameters of the function are in the ranges defined by the paper</returns>
        public static (bool areValid, List<string> messages) ValidateParametersWang1996(double reynoldsNumber, double finPitch, int rows, double tubeOD, double tubesPitch, double rowsPitch)
        {
            // Every out-of-range parameter adds its own message instead of stopping at the first;
            // an empty list means valid.
            List<string> messages = new List<string>();
            if (reynoldsNumber < 300 || reynoldsNumber > 8000)
            {
                messages.Add($"Air side Reynolds number out of range (300 - 8000)");
            }
            // Lengths arrive in metres, so the millimetre limits are divided by 1000. All bounds
            // are inclusive.
            if (tubeOD < 7.0 / 1000.0 || tubeOD > 19.51 / 1000.0)
            {
                messages.Add("Tubes outer diameter out of range (7 - 19.51 mm)");
            }
            if (finPitch < 1.07 / 1000.0 || finPitch > 8.5 / 1000.0)
            {
                messages.Add($"Fin spacing out of range (1.07 - 8.5 mm)");
            }
            if (rows < 1 || rows > 8)
            {
                messages.Add($"Number of rows out of range (1 - 8)");
            }
            if (tubesPitch < 20.35 / 1000.0 || tubesPitch > 50.73 / 1000.0)
            {
                messages.Add($"Tubes pitch out of range (20.35 - 50.73 mm)");
            }
            if (rowsPitch < 12.70 / 1000.0 || rowsPitch > 44.09 / 1000.0)
            {
                messages.Add($"Rows pitch out of range (12.7 - 44.09 mm)");
            }
            return (messages.Count == 0, messages);
        }

        /// <summary>
        /// Computes j factors by using one of the possible methods.
        /// </summary>
        /// <param name="method">Selected method.</param>
        /// <param name="geometry">Geometry of the coil.</param>
        /// <param name="reynolds">Resulting Reynolds number [-].</param>
        /// <param name="jFactorDry">Dry side j factor [-].</param>
        /// <param name="jFactorWet">Wet side j factor [-].</param>
        /// <returns>Whether the computation was successful. False if some outputs are null.</returns>
        public static bool ComputeJFactors(JFactorMethod method, GeometryCoil geometry, double reynolds,
                                           out double jFactorDry, out double jFactorWet)
        {
            // Both outputs start at zero so every return path leaves them assigned.
            jFactorDry = 0.0;
            jFactorWet = 0.0;
            switch (method)
            {
                // The empirical path always reports success; only the Wang path can return false.
                case JFactorMethod.Empirical:
                    // suggested j factor in DRY conditions
                    jFactorDry = Correlations.ComputeJFactorEmpirical(reynolds, geometry.FinsCoeff.ADry, geometry.FinsCoeff.BDry);
                    // suggested j factor in WET conditions
                    if (Utils.AreSimilar(geometry.FinsCoeff.AWet, 0.0, 0.00001) && Utils.AreSimilar(geometry.FinsCoeff.BWet, 0.0, 0.00001))
                    {
                        // if AWet and BWet are both 0, then no empirical coefficients seem to be available. In that case we assume the wet FAir transfer coefficient equal to 70% of the dry one ("typical behaviour")
                        jFactorWet = 0.7 * jFactorDry;
                    }
                    else
                    {
                        // use the provided empirical coefficients
                        jFactorWet = Correlations.ComputeJFactorEmpirical(reynolds, geometry.FinsCoeff.AWet, geometry.FinsCoeff.BWet);
                    }
                    break;

                case JFactorMethod.Wang1996:
                    // The success flag and both factors come straight from the correlation.
                    return Correlations.ComputeJFactorWang1996(geometry, reynolds, out jFactorDry, out jFactorWet);

                default:
                    // Any method other than Empirical and Wang1996 throws rather than returning
                    // false.
                    throw new NotImplementedException();
            }
            return true;
        }
    }
}
