namespace AlvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Contains the methods that implement the business rules/logic about headers.
    /// </summary>
    public static class HeaderRules
    {
        /// <summary>
        /// Gets the maximum height of a single header, per heat exchanger type.
        /// </summary>
        public static readonly Dictionary<HeatExchangerCode, double> MAX_SINGLE_HEADER_HEIGTH = new Dictionary<HeatExchangerCode, double>
        {
            { HeatExchangerCode.Ar, 2500 },
            { HeatExchangerCode.Ac, 2500 },
            { HeatExchangerCode.As, 2100 },
            { HeatExchangerCode.Vap, 2100 },
        };

        /// <summary>
        /// Returns the best (i.e. the smallest) ID that lets the fluid move at the proper speed through the headers. 
        /// </summary>
        /// <remarks>
        /// - Header velocity is the velocity of the fluid through the header, and hence the header's sizing.
        /// - Internally, <paramref name="volumetricFlowRate"/> is the supporting variable holding a value that is related to a whole customer specification
        ///   that is calculated outside of this business rules library.
        /// - Equation 9c.1.
        /// </remarks>
        /// <param name="availableIDs">The list of available header tube IDs.</param>
        /// <param name="heTypeIndex">The heat exchanger type.</param>
        /// <param name="material">The header's material>.</param>
        /// <param name="minHeadersCount">The minimum number of headers.</param>
        /// <param name="volumetricFlowRate">The volumetric flow rate.</param>
        /// <param name="fluidSpecificGravity">The specific gravity of the fluid.</param>
        /// <param name="isVapor">A flag informing if the fluid is a vapor or not.</param>
        /// <param name="internalDiam">When this method returns, the header's internal diameter, if the proper ID has been found; 0 otherwise.</param>
        /// <param name="headersCount">When this method returns, the header's count (it might be different from the input, if the proper ID hasn't been found).</param>
        /// <param name="vaporDensity">If the fluid is a vapor, the vapor density. Ignored otherwise.</param>
        /// <param name="vaporPressure">If the fluid is a vapor, the vapor pressure. Ignored otherwise.</param>
        /// <returns><c>true</c> if an appropriate ID has been found; <c>false</c> otherwise.</returns>
        public static bool TryGetMinimumHeaderID(IEnumerable<double> availableIDs, HeatExchangerCode heTypeIndex, MaterialType material, int minHeadersCount, double volumetricFlowRate, double fluidSpecificGravity, bool isVapor, out double internalDiam, out int headersCount, double vaporDensity = double.NaN, double vaporPressure = double.NaN)
        {
            double velocity = -1;

            // There is no longer specialized headers for different Tinned Copper grades!
            material = material == MaterialType.TinnedCopper || material == MaterialType.CuFe2P ? MaterialType.Copper : material;

            // SS316L is sized with the SS304L velocities; this folding must happen before the
            // material check below, or SS316L would throw.
            material = material == MaterialType.SS316L ? MaterialType.SS304L : material;

            // COND, REV and the second direct expansion heating coil are remapped to ED here, so
            // their later cases in the type switch are never reached with the original value.
            heTypeIndex = heTypeIndex == HeatExchangerCode.Cond || heTypeIndex == HeatExchangerCode.Rev || heTypeIndex == HeatExchangerCode.DX_HTD_COIL_B ? HeatExchangerCode.Ed : heTypeIndex;

            // This only rejects materials that have no header velocity; any material not listed
            // throws before a velocity is chosen.
            switch (material)
            {
                case MaterialType.Copper:
                case MaterialType.CarbonSteel:
                case MaterialType.SS304L:
                case MaterialType.CuNi9010:
                case MaterialType.Titanium:
                    break;

                default: throw new InvalidOperationException(string.Format("Unsupported material type: {0}", material));

            }

            // Velocity stays at -1 for a type with no case here (for example Re with an unlisted
            // material, or Oil with Titanium), and the search below then returns false without
            // throwing.
            switch (heTypeIndex)
            {
                case HeatExchangerCode.Ar:
                    switch (material)
                    {
                        case MaterialType.Copper:
                            velocity = 2.4;
                            break;
                        case MaterialType.CarbonSteel:
                        case MaterialType.SS304L:
                        case MaterialType.CuNi9010:
                        case MaterialType.Titanium:
                            velocity = 2.6;
                            break;
                        default:
                            break;
                    }

                    break;

                case HeatExchangerCode.Ac:
                case HeatExchangerCode.Re:
                    switch (material)
                    {
                        case MaterialType.Copper:
                            velocity = 1.6;
                            break;
                        case MaterialType.CarbonSteel:
                        case MaterialType.SS304L:
                        case MaterialType.CuNi9010:
                        case MaterialType.Titanium:
                            velocity = 2.2;
                            break;
                        default:
                            break;
                    }

                    break;

                case HeatExchangerCode.As:
                    switch (material)
                    {
                        case MaterialType.Copper:
                            velocity = 1.0;
                            break;
                        case MaterialType.CarbonSteel:
                        case MaterialType.SS304L:
                        case MaterialType.CuNi9010:
                        case MaterialType.Titanium:
                            velocity = 1.5;
                            break;
                        default:
                            break;
                    }

                    break;

                case HeatExchangerCode.Oil:
                    switch (material)
                    {
                        case MaterialType.Copper:
                            velocity = 1.6;
                            break;
                        case MaterialType.CarbonSteel:
                            velocity = 2.5;
                            break;
                        case MaterialType.SS304L:
                            velocity = 3.0;
                            break;
                        case MaterialType.CuNi9010:
                            velocity = 2.0;
                            break;
                        default:
                            break;
                    }

                    break;

                // For Vap the velocity does not depend on material, and the specific gravity is
                // forced to 1.
                case HeatExchangerCode.Vap:
                    if (isVapor)
                    {
                        velocity = 25;
                    }
                    else
                    {
                        velocity = 1.5;
                    }

                    fluidSpecificGravity = 1.0;

                    break;

                case HeatExchangerCode.Cond: 
                case HeatExchangerCode.Ed:   
                case HeatExchangerCode.Ep:
                    // Velocity is derived from the vapor density and pressure. When these are left
                    // as NaN, the velocity is NaN, which fails the velocity > 0 test, so no ID is
                    // found.
                    velocity = Math.Pow(5 - (0.6 * Math.Log(vaporDensity)), 2.0) / (1.0 + (2.3 / Math.Pow(vaporPressure, 2)));
                    // Specific gravity is forced to 1 because the density is already included in
                    // the velocity.
                    fluidSpecificGravity = 1.0;
                    break;
                    
                case HeatExchangerCode.Undefined:
                case HeatExchangerCode.Hp:
                case HeatExchangerCode.Ns:
                case HeatExchangerCode.Rev:
                    throw new InvalidOperationException(string.Format("Unsupported heat exchanger type: {0}", heTypeIndex));
            }

            double originalVolumetricFlowRate = volumetricFlowRate;
            double curID = 0;
            // Starts one below the minimum, because the loop increments the count after each try.
            // The first pass therefore divides the flow by minHeadersCount.
            headersCount = minHeadersCount - 1;
            // The search only runs with a positive velocity and at least one nonzero ID; otherwise
            // the headers count stays at minHeadersCount - 1 and the method returns false.
            bool canFit = velocity > 0 && availableIDs.Any((diam) => !diam.Equals(0));
            while (canFit && curID.Equals(0))
            {
                // Flow is split evenly over the current number of headers, so each further pass
                // adds one header until some ID can carry its share.
                volumetricFlowRate = originalVolumetricFlowRate / (headersCount + 1);
                // Picks the first ID in list order, not the smallest. The list must therefore be
                // sorted ascending for the result to be the minimum ID. The diameter is in mm,
                // converted to a radius in metres, and the capacity is multiplied by 3600 for each
                // hour.
                curID = availableIDs.FirstOrDefault((diam) =>
                    ((velocity * Math.PI * 3600 * Math.Pow(diam / 1000 / 2, 2) / Math.Sqrt(fluidSpecificGravity)) >= volumetricFlowRate));
                // This increment runs even on the pass that finds an ID, so on exit headersCount
                // equals the number of headers the flow was split over.
                ++headersCount;
            }

            internalDiam = curID;
            // A zero ID in the list is treated the same as "not found".
            return !curID.Equals(0);
        }

        /// <summary>
        /// Returns the geometrical data of the salami-type joint that the ZALRIRO uses to fasten the circuit's "ritorni a 180°" with the headers.
        /// </summary>
        /// <param name="pipeOD">The pipe's OD.</param>
        /// <returns>The ellyps' circumference, the base surface, and the non-weldable lenght.</returns>
        public static (double ellypsCircum, double baseSurf, double nonWeldableLength) GetSalamiJointCircumference(double pipeOD)
        {
            // Semi-axis of the ellyps.
            double a = pipeOD / 2;
            // The second semi-axis is sqrt(2) times the first, which gives the elliptical cut of a
            // pipe meeting at 45 degrees. Example: OD 20 gives a = 10 and b ≈ 14.14.
            double b = a * Math.Pow(2.0, 0.5);

            // Circumference of the ellyps.
            double ellypsCircum = 2 * Math.PI * Math.Sqrt((Math.Pow(a, 2) + Math.Pow(b, 2)) / 2);
            double baseSurf = Math.PI * a * b;

            double nonWeldableLength = pipeOD * Math.PI;
            return (ellypsCircum, baseSurf, nonWeldableLength);
        }

        /// <summary>
        /// Checks the maximum number of fed lines based on the parameters.
        /// </summary>
        /// <param name="tubesMaterialGroup">The tubes' material group.</param>
        /// <param name="isSteamCoil">A flag informing if the heat exchanger is a steam coil.</param>
        /// <param name="hasOppositeHeaders">A flag informing if the heat exchanger heas two headers on the opposite sides.</param>
        /// <returns>The maximum number of fed lines allowed.</returns>
        public static int GetMaximumFedLines(MaterialGroupType tubesMaterialGroup, bool isSteamCoil, bool hasOppositeHeaders)
        {
            switch (tubesMaterialGroup)
            {
                case MaterialGroupType.TinnedCopper:
                case MaterialGroupType.Copper:
                    // For copper, only a steam coil with opposite headers is limited to 3; all
                    // other cases allow 4.
                    return isSteamCoil && hasOppositeHeaders ? 3 : 4;
                case MaterialGroupType.CuNi:
                    if (isSteamCoil)
                    {
                        // For a CuNi steam coil, opposite headers allow more lines (3) than a
                        // single-side layout does (2).
                        return hasOppositeHeaders ? 3 : 2;
                    }
                    else
                    {
                        return 4;
                    }
                case MaterialGroupType.StainlessSteel:
                case MaterialGroupType.CarbonSteel:
                case MaterialGroupType.Titanium:
                case MaterialGroupType.GalvanizedSteel:
                    return hasOppositeHeaders ? 3 : 2;
                default:
                    // A material group not listed allows zero fed lines.
                    return 0;
            }
        }

        /// <summary>
        /// Returns the nominal number of fed lines (a.k.a. "riduzioni di collegamento" or "the small connection tube on the headers").
        /// </summary>
        /// <param name="circuitsCount">The number of circuits.</param>
        /// <param name="tubesPerRowCount">The number of tubes per row.</param>
        /// <param name="headersCount">The number of headers.</param>
        /// <param name="stackedSectionsCount">The number of stacked sections.</param>
        /// <returns>The nominal number of fed lines.</returns>
        public static int GetFedLinesPerHeader(int circuitsCount, int tubesPerRowCount, int headersCount, int stackedSectionsCount)
        {
            // Fed lines across all stacked sections are split over the headers and rounded up.
            // Example: 12 circuits × 1 section / (4 tubes × 2 headers) = 1.5, which rounds to 2.
            return (int)Math.Ceiling((double)circuitsCount * stackedSectionsCount / ((double)tubesPerRowCount * headersCount));
        }

        /// <summary>
        /// Returns the minimum diameter of the header tube to be used in order to meet ASME's maximum number of fed lines per-header specification.
        /// </summary>
        /// <param name="headerMaterialGroup">The header's material's specs group.</param>
        /// <param name="numFedLines">The number of fed tubes linked toi the header.</param>
        /// <returns>The minimum diameter of the header tube.</returns>
        public static double GetMinDiameterForFedLines(MaterialGroupType headerMaterialGroup, int numFedLines)
        {
            switch (headerMaterialGroup)
            {
                case MaterialGroupType.TinnedCopper:
                case MaterialGroupType.Copper:
                    // A count outside 1 to 4 returns 0, so callers cannot tell "not allowed" apart
                    // from a zero diameter.
                    if (numFedLines == 1)
                    {
                        return 0.75;
                    }
                    else if (numFedLines == 2)
                    {
                        return 1.25;
                    }
                    else if (numFedLines == 3)
                    {
                        return 2.5;
                    }
                    else if (numFedLines == 4)
                    {
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }

                case MaterialGroupType.CarbonSteel:
                case MaterialGroupType.StainlessSteel:
                case MaterialGroupType.CuNi:
                case MaterialGroupType.Titanium:
                case MaterialGroupType.GalvanizedSteel:
                    // Non-copper groups support at most 3 fed lines; 4 or more returns 0.
                    if (numFedLines == 1)
                    {
                        return 1;
                    }
                    else if (numFedLines == 2)
                    {
                        return 2;
                    }
                    else if (numFedLines == 3)
                    {
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the length of the header's tube that is not included in the <see cref="FrameRules.GetBatteryFinsSize(double)"/>.
        /// </summary>
        /// <param name="quoteM">The 'Quote M' component of the connections' length.</param>
        /// <param name="finnedLength">The fin's length.</param>
        /// <param name="biggestInletOD">The biggest inlet OD.</param>
        /// <param name="headerOD">The header's OD.</param>
        /// <param name="bottomFolderLength">The length of the bottom folder.</param>
        /// <param name="headerHeight">The header's height.</param>
        /// <param name="isInlet">A flag informing if the component being evaluated is the inlet header.</param>
        /// <param name="hasCoverPlates">A flag informing if the heat exchanger has cover plates.</param>
        /// <param name="headersOrientation">The orientation (i.e. coplanar vs slanted) of the heat exchanger. Only makes sense with "Alette" models.</param>
        /// <param name="coverBoxType">The type of <see cref="CoverBoxType"/>.</param>
        /// <param name="dripTrayType">The type of <see cref="DripTrayType"/>.</param>
        /// <returns>The connections' length.</returns>
        public static double GetConnectionLength(double quoteM, double finnedLength, double biggestInletOD, double headerOD, double headerHeight, double bottomFolderLength, bool isInlet, bool hasCoverPlates, WpHeadersOrientation headersOrientation, CoverBoxType coverBoxType, DripTrayType dripTrayType)
        {
            double resultingLength = quoteM;
            // Any nonzero cover box or drip tray enum value counts as present.
            double extraCoversSize = FrameRules.GetExtraCoversSize(hasCoverPlates, coverBoxType != 0, dripTrayType != 0);

            // Only the outlet header of a sloped-tube layout gets the extra run; every other case
            // is quoteM plus the cover extras.
            if (headersOrientation == WpHeadersOrientation.SlopedTubes && !isInlet)
            {
                // The header located on the opposite side is sloped towards the bottom, so the calculation changes.
                resultingLength += bottomFolderLength + headerOD + finnedLength + (headerHeight * 2) + biggestInletOD;
            }

            resultingLength += extraCoversSize;

            return resultingLength;
        }
    }
}
