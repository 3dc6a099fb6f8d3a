/*
 * Treats two doubles as equal when they round to the same value at Decimals places, and hashes the
 * rounded value so that equal pairs share a hash code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace AlvaNix
{
    [Serializable]
    public sealed class DoubleSimilarityComparer : IEqualityComparer<double>
    {
        /// <summary>
        /// Shared instance: 1.234 and 1.226 both round to 1.23 and match. Setting Decimals on it
        /// affects every user of Default.
        /// </summary>
        public static DoubleSimilarityComparer Default { get; } = new DoubleSimilarityComparer(2);

        public int Decimals { get; set; }

        public DoubleSimilarityComparer(int decimals)
        {
            Decimals = decimals;
        }

        public bool Equals(double d1, double d2)
        {
            return Math.Round(d1, Decimals) == Math.Round(d2, Decimals);
        }

        public int GetHashCode(double d)
        {
            return Math.Round(d, Decimals).GetHashCode();
        }
    }
}
