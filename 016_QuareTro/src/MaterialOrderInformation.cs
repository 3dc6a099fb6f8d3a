/*
 * Links an order sign, read from the MOI column, to a material resolved from a preloaded map by
 * the row's MaterialType column. The sign alone defines equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Data;

using AlvaNix;

namespace QuareTro
{
    [Serializable]
    public sealed class MaterialOrderInformation
    {
        public string                            Sign                    { get; }
        public Material                          Material                { get; }

        public MaterialOrderInformation(IDataReader reader, IDictionary<MaterialType, Material> materials)
        {
            var materialType = reader["MaterialType"].ConvertTo<MaterialType>();
            Sign = reader["MOI"].ConvertTo<string>();
            // The type read from the row must be a key of materials or the lookup fails.
            Material = materials[materialType];
        }

        public override bool Equals(object obj) => obj is MaterialOrderInformation m && (ReferenceEquals(this, m) || Sign == m.Sign);
        public override int GetHashCode() => Sign.GetHashCode();
        public override string ToString() => Sign;

        public static bool operator ==(MaterialOrderInformation a, MaterialOrderInformation b) => a is MaterialOrderInformation asMaterial ? asMaterial.Equals(b) : b is null;
        public static bool operator !=(MaterialOrderInformation a, MaterialOrderInformation b) => !(a == b);
    }
}
