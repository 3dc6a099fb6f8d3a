/*
 * Holds the accepted value strings for each frost protection type, plus the accepted type names.
 */
namespace BradeRio
{
    public class FrostProtection
    {
        /// <summary>
        /// Each of these lists begins with an empty string, so a blank value counts as allowed.
        /// </summary>
        public static readonly string[] ALLOWED_ETILEN = new string[] { "", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60" };
        public static readonly string[] ALLOWED_PROPILEN = new string[] { "", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60" };
        public static readonly string[] ALLOWED_ETANOL = new string[] { "", "35" };
        public static readonly string[] FROST_PROTECTION_TYPES = new string[] { "Etilen", "Ethylen", "Propilen", "Etanol" };
    }
}
