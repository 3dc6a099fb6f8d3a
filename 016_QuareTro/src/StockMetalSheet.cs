using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using static AlvaNix.Utils;

namespace QuareTro
{
    /// <summary>
    /// Metal sheet stock with folder length defaults read from the row.
    /// </summary>
    [Serializable]
    public class StockMetalSheet : StockItem
    {
        public MetalSheetUsabilities Usability { get; }
        public Boolean HasCollar { get; }
        public double MinCounterFolder { get; }
        public double Thickness { get; }
        public double MaxLength { get; }
        public double MaxWidth { get; }
        public double DefaultHeadersPlateCounterFolderLength { get; }
        public double DefaultBendsPlateCounterFolderLength { get; }
        public double DefaultTopFolderLength { get; }
        public double DefaultTopCounterFolderLength { get; }
        public double DefaultBottomFolderLength { get; }
        public double DefaultBottomCounterFolderLength { get; }
        public double DefaultHeadersPlateFolderLength { get; }

        public StockMetalSheet(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            this.Usability = ConvertTo<MetalSheetUsabilities>(reader["Usability"]);
            // The column name is plural while the property name is singular.
            this.HasCollar = ConvertTo<Boolean>(reader["HasCollars"]);
            this.Thickness = ConvertTo<double>(reader["Thickness"]);
            this.MaxLength = ConvertTo<double>(reader["MaxLength"]);
            this.MaxWidth = ConvertTo<double>(reader["MaxWidth"]);
            this.MinCounterFolder = ConvertTo<double>(reader["MinCounterFolder"]);
            this.DefaultHeadersPlateCounterFolderLength = ConvertTo<double>(reader["DefaultHeadersPlateCounterFolderLength"]);
            this.DefaultBendsPlateCounterFolderLength = ConvertTo<double>(reader["DefaultBendsPlateCounterFolderLength"]);
            this.DefaultTopFolderLength = ConvertTo<double>(reader["DefaultTopFolderLength"]);
            this.DefaultTopCounterFolderLength = ConvertTo<double>(reader["DefaultTopCounterFolderLength"]);
            this.DefaultBottomFolderLength = ConvertTo<double>(reader["DefaultBottomFolderLength"]);
            this.DefaultBottomCounterFolderLength = ConvertTo<double>(reader["DefaultBottomCounterFolderLength"]);
            // Reads the DefaultBottomFolderLength column, so it carries the same value as
            // DefaultBottomFolderLength.
            this.DefaultHeadersPlateFolderLength = ConvertTo<double>(reader["DefaultBottomFolderLength"]);
        }

        /// <summary>
        /// Displays material sign and thickness in millimetres, the same format as StockFin.
        /// </summary>
        public override string ToString() => $"{this.Material.Sign} {this.Thickness}mm";
    }
}
