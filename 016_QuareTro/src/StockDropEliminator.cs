/*
 * Drop eliminator stock item that reads blade geometry, size limits, air-side data and a comb
 * reference from one data reader row, on top of the base stock item fields. It then sizes an
 * eliminator for a finned area. The comb is resolved in a later pass: the constructor keeps only
 * its stock code, and SetSupportedComb must run once all stock items exist. The sizing methods
 * chain together: section counts come from dividing the finned height and length by MaxHeight and
 * MaxLength, their product is the total, and blade length and count build on these.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using QuareTro;
using static AlvaNix.Utils;

namespace QuareTro
{
    [Serializable]
    public class StockDropEliminator : StockItem
    {
        /// <summary>
        /// Held until SetSupportedComb can look it up in the full item map.
        /// </summary>
        private readonly string combStockCode;

        public int Folders { get; }
        public double Pitch { get; }
        public double ExtraDepth { get; }
        public Boolean IsRemovable { get; }
        public AirSidePressureDropCurveType AirSidePressureDropCurveType { get; }
        public double MaxAirSpeed { get; }
        public double BladeThickness { get; }
        public double BladeWeight { get; }
        public double MaxHeight { get; }
        public double MaxLength { get; }
        public StockItem Comb { get; private set; }

        public StockDropEliminator(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            this.combStockCode = Utils.ConvertTo<string>(reader["CombStockCode"]);
            this.IsRemovable = Utils.ConvertTo<Boolean>(reader["IsRemovable"]);
            this.Folders = Utils.ConvertTo<int>(reader["Folders"]);
            this.Pitch = Utils.ConvertTo<double>(reader["Pitch"]);
            this.ExtraDepth = Utils.ConvertTo<double>(reader["ExtraDepth"]);
            this.AirSidePressureDropCurveType = Utils.ConvertTo<AirSidePressureDropCurveType>(reader["AirSidePressureDropCurveId"]);
            this.MaxAirSpeed = Utils.ConvertTo<double>(reader["MaxAirSpeed"]);
            this.BladeThickness = Utils.ConvertTo<double>(reader["BladeThickness"]);
            this.BladeWeight = Utils.ConvertTo<double>(reader["BladeWeight"]);
            this.MaxHeight = Utils.ConvertTo<double>(reader["MaxHeight"]);
            this.MaxLength = Utils.ConvertTo<double>(reader["MaxLength"]);
        }

        /// <summary>
        /// Rounds up so no section is taller than MaxHeight: a finned height of 2500 with MaxHeight
        /// 1000 gives Ceiling(2.5) = 3 sections.
        /// </summary>
        public int GetVerticalSections(double finnedHeight) => (int)Math.Ceiling(finnedHeight / this.MaxHeight);

        public int GetHorizontalSections(double finnedLength) => (int)Math.Ceiling(finnedLength / this.MaxLength);

        /// <summary>
        /// Spreads the height evenly over the vertical sections and rounds up: 2500 over 3 sections
        /// is 833.33, returned as 834.
        /// </summary>
        public double GetBladesLength(double finnedHeight)
        {
            int verticalSections = this.GetVerticalSections(finnedHeight);
            return (int)Math.Ceiling(finnedHeight / verticalSections);
        }

        public int GetTotalSectionsCount(double finnedLength, double finnedHeight)
        {
            int verticalSections = this.GetVerticalSections(finnedHeight);
            int horizontalSections = this.GetHorizontalSections(finnedLength);
            return verticalSections * horizontalSections;
        }

        /// <summary>
        /// Blades per section is finned length over Pitch, truncated toward zero, times the section
        /// count: length 1000, pitch 30 and 6 sections give 33 × 6 = 198.
        /// </summary>
        public int GetBladesCount(double finnedLength, int sectionsCount) => (int)(finnedLength / this.Pitch) * sectionsCount;

        /// <summary>
        /// A code missing from stockItems throws KeyNotFoundException; a null code leaves Comb
        /// null.
        /// </summary>
        internal void SetSupportedComb(IDictionary<string, StockItem> stockItems)
        {
            if (combStockCode != null)
            {
                this.Comb = stockItems[combStockCode];
            }
        }
    }
}
