using System;
using System.Collections.Generic;

namespace QuareTro
{
    /// <summary>
    /// What the data source reports about itself (SYS_METADATA_VIEW) and which engine read it.
    /// Two instances are equal when they describe the same data, which is what lets a cached
    /// provider be reused.
    /// </summary>
    [Serializable]
    public sealed class SystemData : IEquatable<SystemData>
    {
        public string DbType { get; }
        public DateTime LastImmutableTablesUpdate { get; }
        public DateTime LastPriceUpdate { get; }
        public Version DbVersion { get; }
        public DateTime LastCurrencyRatesUpdate { get; set; }
        public string SoftwareName { get; }
        public Version DllVersion { get; }

        public SystemData(string dbType, DateTime lastImmutableTablesUpdate, DateTime lastPriceUpdate, Version dbVersion)
        {
            this.DbType = dbType;
            this.LastImmutableTablesUpdate = lastImmutableTablesUpdate;
            this.LastPriceUpdate = lastPriceUpdate;
            this.DbVersion = dbVersion;
            this.SoftwareName = typeof(SystemData).Assembly.GetName().Name;
            this.DllVersion = typeof(SystemData).Assembly.GetName().Version;
        }

        public bool Equals(SystemData other) => other != null
            && (this.DbType, this.LastImmutableTablesUpdate, this.LastPriceUpdate, this.DbVersion, this.DllVersion)
            == (other.DbType, other.LastImmutableTablesUpdate, other.LastPriceUpdate, other.DbVersion, other.DllVersion);

        public override bool Equals(object obj) => Equals(obj as SystemData);

        public override int GetHashCode() => (this.DbType, this.LastImmutableTablesUpdate, this.LastPriceUpdate, this.DbVersion, this.DllVersion).GetHashCode();

        public IEnumerable<(Type, string, object)> ToKeyValuePairs()
        {
            yield return (typeof(string), "DbType", DbType);
            yield return (typeof(DateTime), "LastImmutableTablesUpdate", LastImmutableTablesUpdate);
            yield return (typeof(DateTime), "LastPriceUpdate", LastPriceUpdate);
            yield return (typeof(string), "DbVersion", DbVersion?.ToString());
            yield return (typeof(DateTime), "LastCurrencyRatesUpdate", LastCurrencyRatesUpdate);
            yield return (typeof(string), "SoftwareName", SoftwareName);
            yield return (typeof(string), "DllVersion", DllVersion?.ToString());
        }
    }
}
