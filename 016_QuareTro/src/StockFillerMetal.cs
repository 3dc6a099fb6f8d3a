/*
 * Filler metal stock item with no fields beyond the base ones read from the row; only its text
 * form differs from the base, giving description and material.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using QuareTro;

namespace QuareTro
{
    [Serializable]
    public class StockFillerMetal : StockItem
    {
        public StockFillerMetal(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
        }

        /// <summary>
        /// Uses the Material's own string form after the description, instead of the base
        /// stock-code form.
        /// </summary>
        public override string ToString() => $"{this.Description} - {this.Material}";
    }
}
