/*
 * Translates pipe sizes between inch strings and DN codes through two parallel arrays matched by
 * position.
 */
using System;

namespace BradeRio
{
    public static class DiameterConverter
    {
        /// <summary>
        /// Both arrays must keep the same length and order; for example, index 2 pairs "1" with
        /// "DN25".
        /// </summary>
        private static readonly string[] inches = new[] { "1/2", "3/4", "1", "1 1/4", "1 1/2", "2", "3" };
        private static readonly string[] dns = new[] { "DN15", "DN20", "DN25", "DN32", "DN40", "DN50", "DN80" };

        public static string ToInches(string dn)
        {
            // Matching is exact, so "dn15" or "DN 15" is not found and throws.
            var index = Array.IndexOf(dns, dn);
            if (index >= 0)
                return inches[index];
            throw new Exception("Failed to recognise DN value");
        }

        public static string ToDN(string inch)
        {
            var index = Array.IndexOf(inches, inch);
            if (index >= 0)
                return dns[index];
            throw new Exception("Failed to recognise inches value");
        }
    }
}
