/*
 * Holds one customer record read from a data row. The internal constructor copies fourteen named
 * columns from the reader's current record into get-only properties, converting each to its
 * declared type through Utils.ConvertTo. After construction nothing can change the values.
 */
using System;
using System.Data;
using AlvaNix;

namespace QuareTro {
    [Serializable()]
    public sealed class CustomerCertificateData {
        #region properties

        public string IdCustomer { get; }

        public string CustomerName { get; }

        public string ReferenceCompanies { get; }

        public string PaymentType { get; }

        public string WarrantyType { get; }

        public int IdPackingType { get; }

        public int PackingPressurizationType { get; }

        public bool IsPackingHeatTreated { get; }

        public decimal CostFactor { get; }

        public decimal CostReduction { get; }

        public string OfferValidity { get; }

        public string GoodsRendered { get; }

        public string Delivery { get; }

        public string Reference { get; }

        #endregion
        #region constructor

        /// <summary>
        /// Reads from the reader's current row, so the caller must have moved the reader onto a row
        /// before calling. Column names must match the indexer keys exactly. Because the
        /// constructor is internal, only code in this assembly can create instances.
        /// </summary>
        internal CustomerCertificateData(IDataReader reader) {
            IdCustomer = Utils.ConvertTo<string>(reader["IdCustomer"]);
            CustomerName = Utils.ConvertTo<string>(reader["CustomerName"]);
            ReferenceCompanies = Utils.ConvertTo<string>(reader["ReferenceCompanies"]);
            PaymentType = Utils.ConvertTo<string>(reader["PaymentType"]);
            WarrantyType = Utils.ConvertTo<string>(reader["WarrantyType"]);
            IdPackingType = Utils.ConvertTo<int>(reader["IdPackingType"]);
            PackingPressurizationType = Utils.ConvertTo<int>(reader["PackingPressurizationType"]);
            IsPackingHeatTreated = Utils.ConvertTo<bool>(reader["IsPackingHeatTreated"]);
            CostFactor = Utils.ConvertTo<decimal>(reader["CostFactor"]);
            CostReduction = Utils.ConvertTo<decimal>(reader["CostReduction"]);
            OfferValidity = Utils.ConvertTo<string>(reader["OfferValidity"]);
            GoodsRendered = Utils.ConvertTo<string>(reader["GoodsRendered"]);
            Delivery = Utils.ConvertTo<string>(reader["Delivery"]);
            Reference = Utils.ConvertTo<string>(reader["Reference"]);
        }

        #endregion
    }
}
