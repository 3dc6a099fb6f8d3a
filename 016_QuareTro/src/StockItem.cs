/*
 * Base stock item built from one data reader row. It resolves material, order information and
 * product norms through lookup maps supplied by the loader, and keeps the compatibility table for
 * its own type and material pair. Identity is the stock code: Equals, GetHashCode, == and != all
 * compare StockCode. Replacement is resolved in a second pass by SetReplacement, once every item
 * exists, by walking the superseded-by chain. Compatibility and norm queries read only data fixed
 * at construction.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static AlvaNix.Utils;

namespace QuareTro
{
    [Serializable]
    public class StockItem
    {
        /// <summary>
        /// Every MaterialType value, returned when an item has no compatibility data so that it
        /// accepts any material.
        /// </summary>
        private static readonly IReadOnlyCollection<MaterialType> FULL_MATERIALS_SET = new HashSet<MaterialType>(Enum.GetValues(typeof(MaterialType)).Cast<MaterialType>());

        private readonly string supersededBy;
        /// <summary>
        /// Null when the compatibility table has no entry for this item's type and material pair.
        /// </summary>
        private readonly IDictionary<StockItemType, ISet<MaterialType>> supportedMaterials;

        public string StockCode { get; }
        public string Description { get; }
        public ProductionCompanies Availability { get; }
        public double MinTemp { get; }
        public double MaxTemp { get; }
        public double Waste { get; }
        public decimal? Cost { get; }
        public Material Material { get; }
        public MaterialType MaterialType => this.Material.Type;
        public MaterialGroupType MaterialGroup => this.Material.GroupType;
        public StockItemType StockItemType { get; }
        public IReadOnlyCollection<ProductNorm> Norms { get; }
        public MaterialOrderInformation MOI { get; }
        public ApplicationTypes Usage { get; }
        public StockItem Replacement { get; private set; }
        public DateTime? DeprecationDate { get; }
        public Boolean IsOnStock { get; }
        public Boolean IsFake => this.StockItemType == StockItemType.Fake;
        public Boolean IsDeprecated => this.DeprecationDate.HasValue;
        public Boolean IsCustom { get; }
        public Boolean HasCertificateOfOrigin { get; }

        internal StockItem(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<int, ProductNorm> productNorms, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
        {
            var listNorms = new HashSet<ProductNorm>();
            MaterialType materialType = Utils.ConvertTo<MaterialType>(reader["MaterialType"]);
            string moiCode = Utils.ConvertTo<string>(reader["MOI"]);
            var stockCode = Utils.ConvertTo<string>(reader["StockCode"]);
            this.StockCode = stockCode;
            // The type comes from the stock code itself, from the two characters starting at index
            // 1. A code shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException.
            this.StockItemType = Utils.ConvertTo<StockItemType>(stockCode.Substring(1, 2));
            this.Availability = Utils.ConvertTo<ProductionCompanies>(reader["CompanyAvailability"]);
            this.Description = Utils.ConvertTo<string>(reader["Description"]);
            this.MinTemp = Utils.ConvertTo<double>(reader["MinTemp"]);
            this.MaxTemp = Utils.ConvertTo<double>(reader["MaxTemp"]);
            this.Waste = Utils.ConvertTo<double>(reader["Waste"]);
            this.Cost = Utils.ConvertTo<decimal?>(reader["Cost"]);
            this.Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
            this.IsCustom = Utils.ConvertTo<Boolean>(reader["IsCustom"]);
            this.IsOnStock = Utils.ConvertTo<Boolean>(reader["IsOnStock"]);
            this.HasCertificateOfOrigin = Utils.ConvertTo<Boolean>(reader["HasCertificateOfOrigin"]);
            this.DeprecationDate = Utils.ConvertTo<DateTime?>(reader["DeprecationDate"]);
            this.supersededBy = Utils.ConvertTo<string>(reader["SupersededBy"]);
            // A missing material or order code throws KeyNotFoundException from the dictionary
            // indexer, aborting construction.
            this.Material = materials[materialType];
            this.MOI = mois[moiCode];
            // Every pair whose first element equals this stock code adds its norm. The HashSet
            // drops repeats, and an id missing from productNorms throws.
            foreach ((var st, var id) in stockCodeNormAss.Where(stn => stn.Item1 == this.StockCode))
            {
                listNorms.Add(productNorms[id]);
            }
            this.Norms = listNorms;
            if (materialsCompatibilities.TryGetValue((this.StockItemType, this.Material.Type), out var itemMaterialCompatibilities))
            {
                this.supportedMaterials = itemMaterialCompatibilities;
            }
        }

        public override string ToString() => $"{this.StockCode} - {this.Description}";

        public override bool Equals(object obj) => obj is StockItem other && (ReferenceEquals(this, other) || this.StockCode == other.StockCode);

        public override int GetHashCode() => this.StockCode?.GetHashCode() ?? 0;

        /// <summary>
        /// There are three outcomes. With no table at all, the full material set is returned. With
        /// a table that has an entry for stockItemType, that set is returned. With a table that
        /// lacks it, an empty array is returned, so nothing is compatible.
        /// </summary>
        public IReadOnlyCollection<MaterialType> GetCompatibleMaterials(StockItemType stockItemType)
        {
            // backwards compatibility (if no compatibility data found for a specific stock item)
            if (this.supportedMaterials is null)
            {
                return FULL_MATERIALS_SET;
            }
            if (this.supportedMaterials.TryGetValue(stockItemType, out var materials))
            {
                return (IReadOnlyCollection<MaterialType>)materials;
            }
            return Array.Empty<MaterialType>();
        }

        public Boolean HasCompatibleMaterials(StockItemType stockItemType, MaterialType materialType) => this.GetCompatibleMaterials(stockItemType).Contains(materialType);

        /// <summary>
        /// Narrows the norms through the FilterBy extension, using the governing laws, design code,
        /// PED category and U-stamp flag from normsData; ignorePed is passed through.
        /// </summary>
        public IEnumerable<ProductNorm> GetCompatibleNorms(NormsData normsData, Boolean ignorePed = false)
            => this.Norms.FilterBy(ignorePed, normsData.GoverningLaws, normsData.DesignCode, normsData.PedCategory, normsData.IsUStamp);

        public Boolean HasMatchingNorm(NormsData normsData, Boolean ignorePed = false) => this.GetCompatibleNorms(normsData, ignorePed).Any();

        /// <summary>
        /// Follows supersededBy links to the end of the chain: if A is superseded by B and B by C,
        /// A's Replacement becomes C. Every hop must be a different item of the same StockItemType,
        /// or ArgumentException is thrown. An empty supersededBy sets Replacement to null.
        /// </summary>
        internal void SetReplacement(IDictionary<string, StockItem> items)
        {
            StockItem replacement = null;
            string rStockCode = this.supersededBy;
            // Rejects a second call once a replacement is already set for an item that has a
            // superseded-by code.
            if (!String.IsNullOrEmpty(this.supersededBy) && this.Replacement != null)
            {
                throw new InvalidOperationException("Cannot change replacement item once it has been set.");
            }
            while (!String.IsNullOrEmpty(rStockCode))
            {
                replacement = items[rStockCode];
                // Uses the overloaded ==, so any item with the same stock code counts as itself.
                if (this == replacement)
                {
                    throw new ArgumentException($"Stock item {this.StockCode} cannot be replaced with itself.");
                }
                if (this.StockItemType != replacement.StockItemType)
                {
                    throw new ArgumentException($"Replacement item {replacement.StockCode} must be of type {this.StockItemType}, the same as the deprecated item {this.StockCode}.");
                }
                rStockCode = replacement.supersededBy;
            }
            this.Replacement = replacement;
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise Equals decides by stock code.
        /// </summary>
        public static Boolean operator ==(StockItem a, StockItem b)
        {
            if (a is not null)
            {
                return a.Equals(b);
            }
            return b is null;
        }

        public static Boolean operator !=(StockItem a, StockItem b) => !(a == b);
    }
}
