/*
 * Holds one tube-expansion capability row. It records the geometry, tube material and tube
 * thickness it applies to, how many tubes are handled at once, the StartTime and LamTime values
 * and the accepted tube-length range.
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
    /// <summary>This class represents TubeExpander capabilities</summary>
    [Serializable]
    public sealed class TubeExpanderCapabilities
    {
        public Geometry                          Geometry                { get; }
        public Material                          TubeMaterial            { get; }
        /// <summary>
        /// Stored as read; TubeExpander rounds it to three decimals only when building and querying
        /// its key.
        /// </summary>
        public double                            TubeThickness           { get; }
        public int                               ConcurrentTubesCount    { get; }
        public double                            StartTime               { get; }
        public double                            LamTime                 { get; }
        /// <summary>
        /// MinTubeLength and MaxTubeLength are inclusive bounds checked by
        /// TubeExpander.GetCapabilities.
        /// </summary>
        public double                            MinTubeLength           { get; }
        public double                            MaxTubeLength           { get; }

        /// <summary>
        /// Geometry and material codes are resolved through the supplied maps, so both must be keys
        /// there. The reader must already be on a row.
        /// </summary>
        public TubeExpanderCapabilities(IDataReader reader, IDictionary<GeometryType, Geometry> geometryTypes, IDictionary<MaterialType, Material> materials)
        {
            var                                  material               = reader["TubeMaterial"].ConvertTo<MaterialType>();
            var                                  geometry               = reader["IdGeometry"].ConvertTo<GeometryType>();

            Geometry                            = geometryTypes[geometry];
            TubeMaterial                        = materials[material];
            ConcurrentTubesCount                = reader["ConcurrentTubesCount"].ConvertTo<int>();
            TubeThickness                       = reader["TubeThickness"].ConvertTo<double>();
            StartTime                           = reader["StartTime"].ConvertTo<double>();
            LamTime                             = reader["LamTime"].ConvertTo<double>();
            MinTubeLength                       = reader["MinTubeLength"].ConvertTo<double>();
            MaxTubeLength                       = reader["MaxTubeLength"].ConvertTo<double>();
        }
    }
}
