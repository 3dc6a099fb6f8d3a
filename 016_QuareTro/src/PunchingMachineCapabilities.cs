/*
 * Holds one punching capability row. It records the geometry, sheet material and sheet thickness
 * it applies to, how many holes one hit produces and how long a hit takes.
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
    /// <summary>This class represents punching machine capabilities</summary>
    [Serializable]
    public sealed class PunchingMachineCapabilities
    {
        public Geometry                          Geometry                { get; }
        public Material                          MetalSheetMaterial      { get; }
        /// <summary>
        /// Stored as read; PunchingMachine rounds it to two decimals only when building and
        /// querying its key.
        /// </summary>
        public double                            MetalSheetThickness     { get; }
        public int                               HolesPerHit             { get; }
        public double                            HitTime                 { get; }

        /// <summary>
        /// Geometry and material are read as enum codes and resolved through the supplied maps, so
        /// both codes must be keys there. The reader must already be on a row.
        /// </summary>
        public PunchingMachineCapabilities(IDataReader reader, IDictionary<GeometryType, Geometry> geometryTypes,
                                                                              IDictionary<MaterialType, Material> materials)
        {
            var                                  material               = reader["MetalSheetMaterial"].ConvertTo<MaterialType>();
            var                                  geometry               = reader["IdGeometry"].ConvertTo<GeometryType>();

            Geometry                            = geometryTypes[geometry];
            MetalSheetMaterial                  = materials[material];
            MetalSheetThickness                 = reader["MetalSheetThickness"].ConvertTo<double>();
            HolesPerHit                         = reader["HolesPerHit"].ConvertTo<int>();
            HitTime                             = reader["HitTime"].ConvertTo<double>();
        }
    }
}
