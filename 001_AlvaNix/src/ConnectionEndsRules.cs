using System.Linq;

namespace AlvaNix
{
    /// <summary>
    /// This class encapsulates custom business rules for connections ends
    /// </summary>
    public static class ConnectionEndsRules
    {
        /// <summary>
        /// Get the connection ends material to use from parts params combination
        /// </summary>
        /// <param name="frameMaterialType"></param>
        /// <param name="headersMaterialType"></param>
        public static MaterialType GetDefaultConnectionEndsMaterial(
            MaterialType frameMaterialType,
            MaterialType headersMaterialType = MaterialType.Undefined)
        {
            // Stainless and carbon steel headers take priority, and their material is used
            // regardless of the frame.
            if (headersMaterialType == MaterialType.SS304L ||
                headersMaterialType == MaterialType.SS316L ||
                headersMaterialType == MaterialType.CarbonSteel)
            {
                return headersMaterialType;
            }

            switch (frameMaterialType)
            {
                case MaterialType.Copper:
                case MaterialType.AlMg:
                case MaterialType.CuFe2P:
                    return MaterialType.SS304L;

                case MaterialType.GalvanizedSteel:
                    return MaterialType.CarbonSteel;

                // Any frame material not listed, including Undefined, is passed through unchanged
                // as the connection material.
                default:
                    return frameMaterialType;
            }
        }
    }
}
