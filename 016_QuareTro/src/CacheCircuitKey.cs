/*
 * Equality key built from a working-point code, row, tube and circuit counts, geometry type and a
 * high-efficiency flag. Two keys are equal only when all six fields match, and the hash is built
 * from the same six, so equal keys always hash alike in hash-based collections.
 */
using AlvaNix;
using System;

namespace QuareTro
{
    [Serializable]
    public struct CacheCircuitKey : IEquatable<CacheCircuitKey>
    {
        public readonly string wpCode;
        public readonly int rowsCount;
        public readonly int tubesCount;
        public readonly int circuitsCount;
        public GeometryType geometryType;
        public readonly bool isHighEfficiency;

        public CacheCircuitKey(string wpCode, int rowsCount, int tubesCount, int circuitsCount, GeometryType geometryType, bool isHighEfficiency)
        {
            this.wpCode = wpCode;
            this.rowsCount = rowsCount;
            this.tubesCount = tubesCount;
            this.circuitsCount = circuitsCount;
            this.geometryType = geometryType;
            this.isHighEfficiency = isHighEfficiency;
        }

        public bool Equals(CacheCircuitKey that)
        {
            // Strings are compared by value with ==, so two keys with null codes count as equal
            // when the other fields also match.
            return wpCode == that.wpCode &&
                rowsCount == that.rowsCount && tubesCount == that.tubesCount && circuitsCount == that.circuitsCount &&  
                geometryType == that.geometryType && isHighEfficiency == that.isHighEfficiency;
        }

        public override int GetHashCode()
        {
            // The value tuple combines the hashes of all six fields, which keeps the hash
            // consistent with Equals.
            return (wpCode, rowsCount, tubesCount, circuitsCount, geometryType, isHighEfficiency).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is CacheCircuitKey that && Equals(that);
        }

        public static bool operator ==(CacheCircuitKey a, CacheCircuitKey b) => a.Equals(b);
        public static bool operator !=(CacheCircuitKey a, CacheCircuitKey b) => !(a == b);
    }
}
