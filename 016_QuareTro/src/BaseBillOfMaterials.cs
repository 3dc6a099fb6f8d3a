/*
 * Holds one bill-of-materials line: a stock item, its sub-type, a quantity and a total cost. It is
 * built either from explicit values or from a data-reader row whose stock code is resolved against
 * a preloaded map of stock items. Per-unit cost, availability, stock flag and stock code are
 * worked out on each read rather than stored. Two lines are equal when item, sub-type and quantity
 * match and Utils.AreSimilar accepts their total costs at threshold 0.01, so Description never
 * affects equality.
 */
using System;
using System.Data;
using System.Collections.Generic;

using AlvaNix;

using Renneren;

namespace QuareTro
{
    /// <summary>This class expose a complete list of items need to build a part of the heat exchanger.</summary>
    [Serializable]
    public abstract class BaseBillOfMaterials
    {
        public StockItem                         StockItem               { get; }
        public string                            Description             { get; protected set; }
        public StockItemSubType                  ItemSubType             { get; }
        public double                            Quantity                { get; }
        public decimal                           TotalCost               { get; protected set; }
        /// <summary>
        /// Divides on every read, so a Quantity of zero makes this throw DivideByZeroException;
        /// TotalCost 12 and Quantity 4 give 3.
        /// </summary>
        public decimal                           CostEach                => TotalCost / (decimal)Quantity;
        public ProductionCompanies               CompanyAvailability     => StockItem.Availability;
        public bool                              IsOnStock               => StockItem.IsOnStock;
        public string                            StockCode               => StockItem.StockCode;

        /// <summary>
        /// Leaves Description null, so ToString returns null unless a derived class assigns it
        /// through the protected setter.
        /// </summary>
        internal BaseBillOfMaterials(StockItem stockItem, StockItemSubType itemSubType, double quantity, decimal totalCost)
        {
            StockItem                            = stockItem;
            ItemSubType                          = itemSubType;
            Quantity                             = quantity;
            TotalCost                            = totalCost;
        }

        internal BaseBillOfMaterials(IDataReader reader, IReadOnlyDictionary<string, StockItem> stockItems)
        {
            // The reader must already be on a row, and its StockCode value must be a key of
            // stockItems or the lookup fails.
            StockItem                            = stockItems[reader["StockCode"].ConvertTo<string>()];
            ItemSubType                          = reader["ItemSubType"].ConvertTo<StockItemSubType>();
            // Read as double, so a fractional quantity taken from a record is kept, matching
            // the property type.
            Quantity                             = reader["Quantity"].ConvertTo<double>();
            TotalCost                            = reader["TotalCost"].ConvertTo<decimal>();
            Description                          = reader["Description"].ConvertTo<string>();
        }

        public override string ToString()  => Description;

        public override bool Equals(object obj)
        {
            return obj is BaseBillOfMaterials items && (ReferenceEquals(this, items) || (StockItem, ItemSubType, Quantity).Equals((items.StockItem, items.ItemSubType, items.Quantity)) &&
                                                                                         Utils.AreSimilar(TotalCost, items.TotalCost, threshold: 0.01m));
        }
        /// <summary>
        /// Hashes quantity and cost truncated toward zero to int, so 2.7 becomes 2.
        /// </summary>
        public override int GetHashCode() => (StockItem, ItemSubType, (int)Quantity, (int)TotalCost).GetHashCode();

        /// <summary>
        /// A non-null left side defers to Equals; a null left side is equal only to a null right
        /// side.
        /// </summary>
        public static bool operator ==(BaseBillOfMaterials a, BaseBillOfMaterials b) => a is BaseBillOfMaterials asItems ? asItems.Equals(b) : b is null;
        public static bool operator !=(BaseBillOfMaterials a, BaseBillOfMaterials b) => !(a == b);
    }
}
