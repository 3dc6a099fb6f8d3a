/*
 * Extends the machine record with a table of punching capabilities, each keyed by geometry, sheet
 * material and sheet thickness rounded to two decimals. The constructor reads the machine row
 * through the base class and then drains the capabilities reader. GetCapabilities rounds its
 * thickness the same way before the lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;

using AlvaNix;

namespace QuareTro
{
    /// <remarks>
    /// Relationships:
    /// [MACHINERY]-{1}--{*}-[MACHINERY_CAPABILITIES]
    /// </remarks>
    /// <summary>This class exposes information for a punching machine.</summary>
    [Serializable]
    public sealed class PunchingMachine : BaseMachinery
    {
        /// <summary>
        /// A later row with the same key replaces an earlier one, so only one capability per
        /// combination survives.
        /// </summary>
        private readonly Dictionary<(Geometry, Material, double), PunchingMachineCapabilities>
                                                 capabilitiesMap;

        public IEnumerable<PunchingMachineCapabilities>
                                                 Capabilities            => capabilitiesMap.Values;

        public PunchingMachine(IDataReader reader, IDataReader capabilitiesReader, IDictionary<GeometryType, Geometry> geometryTypes,
                                                                                          IDictionary<MaterialType, Material> materials) : base(reader)
        {
            capabilitiesMap                     = new Dictionary<(Geometry, Material, double), PunchingMachineCapabilities>();

            while (capabilitiesReader.Read())
            {
                var                              caps                   = new PunchingMachineCapabilities(capabilitiesReader, geometryTypes, materials);
                capabilitiesMap[(caps.Geometry, caps.MetalSheetMaterial, Math.Round(caps.MetalSheetThickness, 2))]
                                                 = caps;
            }
        }

        public PunchingMachineCapabilities GetCapabilities(Geometry geometry, Material metalSheetMaterial, double metalSheetThickness)
        {
            // Rounding here matches the stored keys, so 1.499 becomes 1.5 and finds a row stored
            // as 1.50. A combination with no row returns null.
            metalSheetThickness                  = Math.Round(metalSheetThickness, 2);
            return capabilitiesMap.TryGetValue((geometry, metalSheetMaterial, metalSheetThickness), out var caps) ? caps : null;
        }
    }
}
