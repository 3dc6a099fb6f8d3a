/*
 * Holds one row of default design values for a heat exchanger type, read column by column from a
 * data reader when the object is constructed. The internal fluid is not read directly: the reader
 * gives a fluid code, and the constructor looks that code up in the dictionary the caller passes
 * in. Every public property is get-only, so an instance keeps its values after construction.
 * Identity rests on the private rule id alone, so two instances with the same IdRule compare equal
 * even when their other values differ.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AlvaNix;
namespace QuareTro
{
    [Serializable]
    public sealed class HeTypeDefaults
    {
        #region fields
        /// <summary>
        /// The only value used by Equals and GetHashCode, and the only column not exposed as a
        /// property.
        /// </summary>
        private readonly int idRule;
        #endregion

        #region properties
        public HeatExchangerCode HeatExchangerCode { get; }
        public InternalVector InternalFluid { get; }
        public ConnectionEndType ConnectionEndType { get; }
        public VentType VentType { get; }
        public double MinTemp { get; }
        public double MaxTemp { get; }
        public double MaxAllowedPressure { get; }
        public double TestPressure { get; }
        #endregion

        #region ctor
        public HeTypeDefaults(IDataReader reader, IDictionary<InternalVectorCode, InternalVector> internalFluids)
        {
            idRule = reader["IdRule"].ConvertTo<int>();
            HeatExchangerCode = reader["IdHeatExchType"].ConvertTo<HeatExchangerCode>();
            // The dictionary indexer throws KeyNotFoundException when the fluid code in the row
            // has no entry, so the caller's dictionary must already hold every fluid the rows
            // refer to.
            InternalFluid = internalFluids[reader["IdIntFluid"].ConvertTo<InternalVectorCode>()];
            ConnectionEndType = reader["IdConnEndType"].ConvertTo<ConnectionEndType>();
            VentType = reader["VentType"].ConvertTo<VentType>();
            MinTemp = reader["MinOpTemp"].ConvertTo<double>();
            MaxTemp = reader["MaxOpTemp"].ConvertTo<double>();
            MaxAllowedPressure = reader["MaxAllowedPressure"].ConvertTo<double>();
            TestPressure = reader["TestPressure"].ConvertTo<double>();
        }
        #endregion

        #region object override
        public override string ToString()
        {
            // The rule id is left out, so two unequal instances can print the same text.
            return $"{HeatExchangerCode}, {InternalFluid}, {ConnectionEndType}, {VentType}, {MinTemp}, {MaxTemp}, {MaxAllowedPressure}, {TestPressure}";
        }
        public override bool Equals(object obj)
        {
            return
                obj is HeTypeDefaults defaults
                && idRule == defaults.idRule;
        }
        public override int GetHashCode()
        {
            // Hashing on the same id that Equals compares keeps equal instances in the same hash
            // bucket.
            return idRule;
        }
        #endregion

        #region operators
        public static bool operator ==(HeTypeDefaults a, HeTypeDefaults b)
        {
            // A null left side yields true only when the right side is also null; otherwise Equals
            // runs, and it returns false for a null right side because the type pattern fails.
            return a?.Equals(b) ?? b is null;
        }
        public static bool operator !=(HeTypeDefaults a, HeTypeDefaults b)
        {
            return !(a == b);
        }
        #endregion
    }
}
