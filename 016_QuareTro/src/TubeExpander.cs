/*
 * Extends the machine record with tube-expansion capabilities keyed by geometry, tube material and
 * tube thickness rounded to three decimals. A lookup rounds the requested thickness the same way.
 * It then also requires the tube length to fall inside the matched row's range.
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
    /// <summary>This class exposes information for a tube expander.</summary>
    [Serializable]
    public sealed class TubeExpander : BaseMachinery
    {
        private readonly Dictionary<(Geometry, Material, double), TubeExpanderCapabilities>
                                                 capabilitiesMap;

        public IEnumerable<TubeExpanderCapabilities>
                                                 Capabilities            => capabilitiesMap.Values;

        public TubeExpander(IDataReader reader, IDataReader capabilitiesReader, IDictionary<GeometryType,  Geometry> geometryTypes,
                                                                                   IDictionary<MaterialType, Material> materials) : base(reader)
        {
            capabilitiesMap                     = new Dictionary<(Geometry, Material, double), TubeExpanderCapabilities>();

            while (capabilitiesReader.Read())
            {
                var                              caps                   = new TubeExpanderCapabilities(capabilitiesReader, geometryTypes, materials);
                // Rows sharing a key overwrite each other, so the length range of the last one
                // read is the only range checked.
                capabilitiesMap[(caps.Geometry, caps.TubeMaterial, Math.Round(caps.TubeThickness, 3))] = caps;
            }
        }

        public TubeExpanderCapabilities GetCapabilities(Geometry geometry, Material tubeMaterial, double tubeThickness, double tubeLength)
        {
            tubeThickness                        = Math.Round(tubeThickness, 3);
            // Both length bounds are inclusive: for a range of 500 to 3000, length 3000 matches
            // and 3000.1 returns null. Thickness 0.7004 is looked up as 0.7.
            return capabilitiesMap.TryGetValue((geometry, tubeMaterial, tubeThickness), out var caps) && caps.MinTubeLength <= tubeLength &&
                                                                                                          caps.MaxTubeLength >= tubeLength ? caps : null;
        }
    }
}
