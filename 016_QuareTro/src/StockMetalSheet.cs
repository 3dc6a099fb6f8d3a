/*
 * Metal sheet stock item that reads usability, collar flag, thickness, maximum length and width,
 * minimum counter folder and default folder and counter folder lengths from one data reader row,
 * on top of the base fields. Fins take their bring-back fin from a map of these sheets, so sheets
 * are built before fins. Its text form is the material sign followed by the thickness in
 * millimetres.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using static AlvaNix.Utils;

namespace QuareTro
{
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
            this.Usability = Utils.ConvertTo<MetalSheetUsabilities>(reader["Usability"]);
            // The column is named HasCollars while the property is HasCollar.
            this.HasCollar = Utils.ConvertTo<Boolean>(reader["HasCollars"]);
            this.Thickness = Utils.ConvertTo<double>(reader["Thickness"]);
            this.MaxLength = Utils.ConvertTo<double>(reader["MaxLength"]);
            this.MaxWidth = Utils.ConvertTo<double>(reader["MaxWidth"]);
            this.MinCounterFolder = Utils.ConvertTo<double>(reader["MinCounterFolder"]);
            // Default folder and counter folder lengths for headers plate, bends plate, top and
            // bottom, each converted to double from its row column.
            this.DefaultHeadersPlateCounterFolderLength = Utils.ConvertTo<double>(reader["DefaultHeadersPlateCounterFolderLength"]);
            this.DefaultBendsPlateCounterFolderLength = Utils.ConvertTo<double>(reader["DefaultBendsPlateCounterFolderLength"]);
            this.DefaultTopFolderLength = Utils.ConvertTo<double>(reader["DefaultTopFolderLength"]);
            this.DefaultTopCounterFolderLength = Utils.ConvertTo<double>(reader["DefaultTopCounterFolderLength"]);
            this.DefaultBottomFolderLength = Utils.ConvertTo<double>(reader["DefaultBottomFolderLength"]);
            this.DefaultBottomCounterFolderLength = Utils.ConvertTo<double>(reader["DefaultBottomCounterFolderLength"]);
            this.DefaultHeadersPlateFolderLength = Utils.ConvertTo<double>(reader["DefaultBottomFolderLength"]);
        }

        /// <summary>
        /// Same format as StockFin: the material sign, a space, then the thickness with "mm"
        /// appended, so a thickness of 1.5 appears as "1.5mm".
        /// </summary>
        public override string ToString() => $"{this.Material.Sign} {this.Thickness}mm";
    }
}
