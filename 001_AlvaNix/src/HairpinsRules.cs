using System;

namespace AlvaNix
{
    public static class HairpinsRules
    {
        /// <summary>
        /// Compute the hairpin tube's length.
        /// </summary>
        /// <param name="finnedLength">The finned length of the placer, in mm.</param>
        /// <param name="frameThk">The frame thickness of the placer, in mm.</param>
        /// <param name="shortening">The shortening value. When not 0, shorten the hairpins, in pulling and pushing mode.</param>
        /// <param name="isPullingMode">Whether the placer is in pulling mode or not (pushing mode).</param>
        /// <param name="FTH_FTHE">The FTH or FTHE repère.</param>
        /// <param name="BOD">The BOD repère.</param>
        /// <param name="hairpinSize">The hairpin diameter.</param>
        /// <param name="tubeOD">The tube OD.</param>
        /// <param name="expanderFTB">The expander FTB, for pushing mode.</param>
        /// <returns>The hairpin tubes length, in mm.</returns>
        public static double GetHairpinLength(double finnedLength, double frameThk,
            double shortening, bool isPullingMode, double FTH_FTHE, double BOD,
            double hairpinSize, double tubeOD, double expanderFTB)
        {
            // Shortening is zero when there is no shortening. In order to decrease the size, we have to multiply it by the inverse factor.
            var shorteningFactor = 1 / (1 - shortening);

            if (isPullingMode)
            {
                // The straight length is rounded first, then scaled; the bend correction shrinks
                // as the factor grows and is zero without shortening.
                return Math.Round(Math.Round(finnedLength + 2 * frameThk + FTH_FTHE + BOD) * shorteningFactor + 0.5 * (1 - shorteningFactor) * (hairpinSize + tubeOD));
            }
            else
            {
                // In pushing mode the expander FTB replaces BOD, and half the hairpin plus tube
                // diameter is always added, not scaled.
                return Math.Round(Math.Round(finnedLength + 2 * frameThk + FTH_FTHE + expanderFTB) * shorteningFactor + 0.5 * (hairpinSize + tubeOD));
            }
        }

        /// <summary>
        /// Compute the hairpin tube's length, in pushing or pulling mode.
        /// </summary>
        /// <param name="hasHairpins">Whether the radiator has hairpins or not.</param>
        /// <param name="finnedLength">The finned length of the placer, in mm.</param>
        /// <param name="frameThk">The frame thickness of the placer, in mm.</param>
        /// <param name="shortening">The shortening value. When not 0, shorten the hairpins, in pulling and pushing mode.</param>
        /// <param name="isPullingMode">Whether the placer is in pulling mode or not (pushing mode).</param>
        /// <param name="FTH_FTHE">The FTH or FTHE repère.</param>
        /// <param name="BOD">The BOD repère.</param>
        /// <param name="hairpinSize">The hairpin diameter.</param>
        /// <param name="tubeOD">The tube OD.</param>
        /// <param name="expanderFTB">The expander FTB, for pushing mode.</param>
        /// <param name="HLam">The HLam repère, to use when no hairpins.</param>
        /// <returns>The hairpin tubes length.</returns>
        public static double GetHairpinTubeLength(bool hasHairpins, double finnedLength, double frameThk,
            double shortening, bool isPullingMode, double FTH_FTHE, double BOD,
            double hairpinSize, double tubeOD, double expanderFTB, double HLam)
        {
            // Shortening is zero when there is no shortening. In order to decrease the size, we have to multiply it by the inverse factor.
            var shorteningFactor = 1 / (1 - shortening);

            if (hasHairpins)
            {
                if (isPullingMode)
                {
                    // Two straight legs scaled by the shortening plus a half-circle bend of the
                    // hairpin diameter.
                    return Math.Round(Math.Round(finnedLength + 2 * frameThk + FTH_FTHE + BOD - 0.5 * (hairpinSize + tubeOD)) * 2 * shorteningFactor + Math.PI / 2 * hairpinSize);
                }
                else
                {
                    return Math.Round(Math.Round(finnedLength + 2 * frameThk + FTH_FTHE + expanderFTB) * 2 * shorteningFactor + Math.PI / 2 * hairpinSize);
                }
            }
            else
            {
                // Without hairpins the straight tube uses HLam in place of BOD or FTB and has no
                // bend allowance.
                return Math.Round((finnedLength + 2 * frameThk + HLam + FTH_FTHE) * shorteningFactor);
            }
        }
    }
}
