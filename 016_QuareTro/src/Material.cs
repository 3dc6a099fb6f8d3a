/*
 * Describes a base material read from one data-reader row: its type, group, conductivity, density
 * and display sign. Identity is the MaterialType taken from the IdMaterial column. That lets order
 * records and machine capabilities resolve a material by type and use it inside dictionary keys.
 */
using System;
using System.Data;

using AlvaNix;

namespace QuareTro
{
    /// <summary>This class represents a base material employed for manufacturing.</summary>
    [Serializable]
    public sealed class Material
    {
        public MaterialType                      Type                    { get; }
        public MaterialGroupType                 GroupType               { get; }
        public double                            Conductivity            { get; }
        public double                            Density                 { get; }
        public string                            Sign                    { get; }
        public string                            Description             { get; }

        /// <summary>
        /// The reader must already be positioned on a row; columns are read by name.
        /// </summary>
        public Material(IDataReader reader)
        {
            Type                                = reader["IdMaterial"].ConvertTo<MaterialType>();
            GroupType                           = reader["MaterialGroup"].ConvertTo<MaterialGroupType>();
            Sign                                = reader["Sign"].ConvertTo<string>();
            Description                         = reader["Description"].ConvertTo<string>();
            Conductivity                        = reader["Conductivity"].ConvertTo<double>();
            Density                             = reader["Density"].ConvertTo<double>();
        }

        /// <summary>
        /// Only Type is compared, so two rows with the same IdMaterial but different figures count
        /// as equal.
        /// </summary>
        public override bool Equals(object obj) => obj is Material m && (ReferenceEquals(this, m) || Type == m.Type);
        public override int GetHashCode() => Type.GetHashCode();
        public override string ToString() => Sign;

        public static bool operator ==(Material a, Material b) => a is Material asMaterial ? asMaterial.Equals(b) : b is null;
        public static bool operator !=(Material a, Material b) => !(a == b);
    }
}
