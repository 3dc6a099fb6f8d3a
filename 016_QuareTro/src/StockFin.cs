/*
 * Fin stock item that reads thickness, width and pitch range from the row. It resolves an optional
 * bring-back fin from already built metal sheets, so sheets must be loaded before fins. Shape
 * starts empty and is set afterwards through SetFinShape, which allows only one shape flag.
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
    public class StockFin : StockItem
    {
        public double MinPitch { get; }
        public double MaxPitch { get; }
        public double Width { get; }
        public double Thickness { get; }
        public StockMetalSheet BringBackFin { get; }
        public FinsShapes Shape { get; private set; }


        public StockFin(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<string, StockMetalSheet> metalSheets, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            var bringBackFinStockCode = Utils.ConvertTo<string>(reader["BringBackFinStockCode"]);
            this.Thickness = Utils.ConvertTo<double>(reader["Thickness"]);
            this.Width = Utils.ConvertTo<double>(reader["Width"]);
            this.MinPitch = Utils.ConvertTo<double>(reader["MinPitch"]);
            this.MaxPitch = Utils.ConvertTo<double>(reader["MaxPitch"]);
            // A non-null code missing from metalSheets throws KeyNotFoundException; a null code
            // leaves BringBackFin null.
            this.BringBackFin = bringBackFinStockCode is not null ? metalSheets[bringBackFinStockCode] : null;
        }

        public override string ToString() => $"{this.Material.Sign} {this.Thickness}mm";

        /// <summary>
        /// Flags are OR-ed into Shape, so setting the same shape again is harmless. Adding a
        /// second, different flag leaves both bits set in Shape and then throws ArgumentException.
        /// </summary>
        public void SetFinShape(FinsShapes finShape)
        {
            this.Shape |= finShape;
            if (Utilities.CountBits((int)this.Shape) > 1)
            {
                throw new ArgumentException("More than one fins shapes selected");
            }
        }
    }
}
