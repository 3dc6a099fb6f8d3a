/*
 * Holds one customer's commercial terms, read from a data row, and checks whether a subset of
 * those terms carries a valid RSA signature. The reader constructor maps columns to read-only
 * properties, treats several columns as optional, and attaches an importer plugin looked up by
 * customer Id. ToKeyValuePairs writes the same column names back out. The signature check runs on
 * the first read of IsSignValid and its result is cached. Equals, GetHashCode and both operators
 * treat the customer Id alone as identity.
 */
namespace QuareTro
{
  using System;
  using System.Data;
  using System.Collections.Generic;

  using AlvaNix;
  using System.Text;
  using System.Security.Cryptography;
  using System.Globalization;

  /// <summary>
  /// The plugin and the cached signature result are excluded from serialization, so a deserialized
  /// copy has a null HeImporterPlugin until it is reassigned, and its IsSignValid runs the check
  /// again.
  /// </summary>
  [Serializable]
  public sealed class CustomerData
  {
    [NonSerialized]
    private BaseHeImporterPlugin _heImporterPlugin;

    /// <summary>
    /// Null means not yet verified; VerifyCertificate stores true or false here.
    /// </summary>
    [NonSerialized]
    private bool? _isSignValid;

    private readonly decimal _costFactor;
    private readonly decimal _costReduction;

    private readonly DateTime _priceExpirationDate;
    private readonly DateTime _validityExpirationDate;

    /// <summary>
    /// Placeholder with no signature and MinValue expiration dates, so IsSigned is false and both
    /// expiry flags are true.
    /// </summary>
    public static readonly CustomerData DUMMY = new CustomerData();
    /// <summary>
    /// An IssueDate at or after this UTC instant makes VerifyCertificate append IssueDate and
    /// HasUnlockedCostFactor to the signed text.
    /// </summary>
    private static readonly DateTime CERTIFICATE_V2_DATE = new DateTime(2026, 3, 5, 0, 0, 0, DateTimeKind.Utc);

    public string Id { get; }
    public string CustomerName { get; }
    public string PaymentType { get; }
    public PackingType Packing { get; }
    public string WarrantyType { get; }
    public PackingPressurizationType PackingPressurizationType { get; }
    public bool IsPackingHeatTreated { get; }
    public decimal CostFactor { get { return _costFactor; } }
    public decimal CostReduction { get { return _costReduction; } }
    public string OfferValidity { get; }
    public string GoodsRendered { get; }
    public string Delivery { get; }
    public string Reference { get; }
    public string Notes { get; }
    public ProductionCompanies ReferenceCompanies { get; }
    public BaseHeImporterPlugin HeImporterPlugin { get { return _heImporterPlugin; } internal set { _heImporterPlugin = value; } }

    /// <summary>
    /// Reuses the cached result when one is present; otherwise VerifyCertificate runs and stores
    /// it, so later reads skip the RSA check.
    /// </summary>
    public bool IsSignValid { get { return this._isSignValid ?? this.VerifyCertificate(); } }
    public bool IsSigned => !String.IsNullOrWhiteSpace(CertificateSign);
    /// <summary>
    /// A date left at its default of MinValue counts as expired from the start.
    /// </summary>
    public bool IsPriceExpired => DateTime.UtcNow >= PriceExpirationDate;
    public bool IsValidityExpired => DateTime.UtcNow >= ValidityExpirationDate;
    public bool IsCEE { get; }
    public bool HasUnlockedCostFactor { get; }
    
    internal string CertificateSign { get; }
    internal DateTime IssueDate { get; }

    internal DateTime PriceExpirationDate { get { return _priceExpirationDate; } }
    internal DateTime ValidityExpirationDate { get { return _validityExpirationDate; } }

    internal bool IsSignCheckEnabled { get; }

    private CustomerData()
    {
      this.Id = "DUMMY";
      this.CustomerName = "Dummy";
      this.ReferenceCompanies = ProductionCompanies.Nessuna;
      this.PaymentType = "None";
      this.WarrantyType = "None";
      this.Packing = PackingType.NONE;
      this.PackingPressurizationType = PackingPressurizationType.None;
      this.IsPackingHeatTreated = false;
      this._costFactor = 0;
      this._costReduction = 0;
      this.OfferValidity = "None";
      this.GoodsRendered = "None";
      this.Delivery = "None";
      this.Reference = "None";
      this.Notes = "";

      this.IsCEE = false;
      this.HasUnlockedCostFactor = false;

      this.IssueDate = DateTime.UtcNow;
      this._priceExpirationDate = DateTime.MinValue;
      this._validityExpirationDate = DateTime.MinValue;
      this.CertificateSign = "";

      this.HeImporterPlugin = null;
      this.IsSignCheckEnabled = false;
    }

    /// <summary>
    /// Reads the reader's current row and throws if packings has no entry for the resolved packing
    /// code. Columns guarded by HasColumn may be absent: a missing date falls back to MinValue, a
    /// missing CertificateSign to null (so IsSigned is false), and a missing HasUnlockedCostFactor
    /// to false.
    /// </summary>
    public CustomerData(IDataReader reader, IDictionary<PackingCode, PackingType> packings, IDictionary<string, BaseHeImporterPlugin> importerPlugins, bool enableSignCheck)
    {
      PackingCode id = reader["IdPackingType"].ConvertTo<PackingCode>();
      id = id == PackingCode.NONE ? PackingCode.NoInspectionDocument : id;

      this.Id = reader["IdCustomer"].ConvertTo<string>();
      this.CustomerName = reader["CustomerName"].ConvertTo<string>();
      this.ReferenceCompanies = reader["ReferenceCompanies"].ConvertTo<ProductionCompanies>();
      this.PaymentType = reader["PaymentType"].ConvertTo<string>();
      this.WarrantyType = reader["WarrantyType"].ConvertTo<string>();
      this.Packing = packings[id];
      this.PackingPressurizationType = reader["PackingPressurizationType"].ConvertTo<PackingPressurizationType>();
      this.IsPackingHeatTreated = reader["IsPackingHeatTreated"].ConvertTo<bool>();
      this._costFactor = reader["CostFactor"].ConvertTo<decimal>();
      this._costReduction = reader["CostReduction"].ConvertTo<decimal>();
      this.OfferValidity = reader["OfferValidity"].ConvertTo<string>();
      this.GoodsRendered = reader["GoodsRendered"].ConvertTo<string>();
      this.Delivery = reader["Delivery"].ConvertTo<string>();
      this.Reference = reader["Reference"].ConvertTo<string>();
      this.Notes = reader["Notes"].ConvertTo<string>();

      this.IsCEE = reader["IsCEE"].ConvertTo<bool>();
      this.HasUnlockedCostFactor = reader.HasColumn("HasUnlockedCostFactor") ? reader["HasUnlockedCostFactor"].ConvertTo<bool>() : false;

      this.IssueDate = reader.HasColumn("IssueDate") ? reader["IssueDate"].ConvertTo<DateTime>() : default;
      this._priceExpirationDate = reader.HasColumn("PriceExpirationDate") ? reader["PriceExpirationDate"].ConvertTo<DateTime>() : default;
      this._validityExpirationDate = reader.HasColumn("ValidityExpirationDate") ? reader["ValidityExpirationDate"].ConvertTo<DateTime>() : default;
      this.CertificateSign = reader.HasColumn("CertificateSign") ? reader["CertificateSign"].ConvertTo<string>() : null;

      BaseHeImporterPlugin heImporterPlugin;
      // A customer with no entry in importerPlugins gets a null plugin rather than an exception.
      this.HeImporterPlugin = importerPlugins.TryGetValue(this.Id, out heImporterPlugin) ? heImporterPlugin : null;
      this.IsSignCheckEnabled = enableSignCheck;
    }

    /// <summary>
    /// Yields each column's type, name and value, using the same column names the reader
    /// constructor reads. IdPackingType comes from Packing.Type, so for a row loaded with NONE it
    /// reflects the packing substituted at load time. IsSignCheckEnabled and the plugin are not
    /// yielded.
    /// </summary>
    public IEnumerable<(Type, string columnName, object value)> ToKeyValuePairs()
    {
      yield return (typeof(String), "IdCustomer", Id);
      yield return (typeof(String), "CustomerName", CustomerName);
      yield return (typeof(Int32), "ReferenceCompanies", (int)ReferenceCompanies);
      yield return (typeof(String), "PaymentType", PaymentType);
      yield return (typeof(String), "WarrantyType", WarrantyType);
      yield return (typeof(Int32), "IdPackingType", (int)Packing.Type);
      yield return (typeof(Int32), "PackingPressurizationType", (int)PackingPressurizationType);
      yield return (typeof(Boolean), "IsPackingHeatTreated", IsPackingHeatTreated);
      yield return (typeof(decimal), "CostFactor", CostFactor);
      yield return (typeof(decimal), "CostReduction", CostReduction);
      yield return (typeof(String), "OfferValidity", OfferValidity);
      yield return (typeof(String), "GoodsRendered", GoodsRendered);
      yield return (typeof(String), "Delivery", Delivery);
      yield return (typeof(String), "Reference", Reference);
      yield return (typeof(String), "Notes", Notes);
      yield return (typeof(DateTime), "IssueDate", IssueDate);
      yield return (typeof(DateTime), "PriceExpirationDate", PriceExpirationDate);
      yield return (typeof(DateTime), "ValidityExpirationDate", ValidityExpirationDate);
      yield return (typeof(String), "CertificateSign", CertificateSign);
      yield return (typeof(Boolean), "IsCEE", IsCEE);
      yield return (typeof(Boolean), "HasUnlockedCostFactor", HasUnlockedCostFactor);
    }

    public override string ToString()
    {
      return CustomerName;
    }

    /// <summary>
    /// Customers with the same Id are equal whatever their other fields hold; ReferenceEquals only
    /// short-circuits the case of the same instance.
    /// </summary>
    public override bool Equals(object obj)
    {
      CustomerData other = (obj as CustomerData);
      if (other == null)
        return false;

      return ReferenceEquals(this, other) || Id == other.Id;
    }

    /// <summary>
    /// Hashes only Id, which matches what Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
      return Id.GetHashCode();
    }

    // Prime/resolve the certificate sign status
    private bool VerifyCertificate()
    {
      // Starts as false, so an unsigned customer caches false without any cryptographic check.
      bool isSignValid = false;

      if (this.IsSigned)
      {
        Byte[] sign, signedData;
        string data;

        StringBuilder sb = new StringBuilder(256);
        // Builds the signed text as tab-separated fields in a fixed order, so changing any field,
        // the order or a format makes existing signatures fail. Cost values use three decimals
        // with a comma turned into a dot, so 1.5 becomes 1.500 under both dot and comma cultures.
        // CustomerName, WarrantyType, Delivery, Reference, Notes, IsCEE and ReferenceCompanies are
        // not covered.
        sb.Append(this.Id)
          .Append('\t').Append(this.PaymentType)
          .Append('\t').Append((int)this.Packing.Type)
          .Append('\t').Append((int)this.PackingPressurizationType)
          .Append('\t').Append(this.IsPackingHeatTreated)
          .Append('\t').Append(this.CostFactor.ToString("0.000").Replace(',', '.'))
          .Append('\t').Append(this.CostReduction.ToString("0.000").Replace(',', '.'))
          .Append('\t').Append(this.OfferValidity)
          .Append('\t').Append(this.PriceExpirationDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture))
          .Append('\t').Append(this.ValidityExpirationDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture))
          .Append('\t').Append(this.GoodsRendered);

        // Certificates issued from CERTIFICATE_V2_DATE onward sign two more fields; older
        // certificates are checked against the shorter text.
        if (this.IssueDate >= CERTIFICATE_V2_DATE)
        {
          sb.Append('\t').Append(this.IssueDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture))
            .Append('\t').Append(this.HasUnlockedCostFactor);
        }

        // Upper-casing makes the text fields match regardless of case and turns booleans into TRUE
        // or FALSE.
        data = sb.ToString().ToUpperInvariant();

        using (RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider())
        {
          // Only a modulus and an exponent are loaded, so this provider can verify signatures but
          // not create them.
          RSAalg.FromXmlString("<RSAKeyValue><Modulus>2EnbGtdeWWJTaytK2j0WZW+0XHUOZejUBKzbyWNDd8+F2XLUe+u0qS51IE1u10BDxeUwFt/WY0qvoIf19uyttoYzareo6SvEp1ivxPFfVQOgFs5h1MD6+VrFFlOqCUuq6P0pxNN9fte6cJ0ZGMITRmsd+b+mz/M98E+8mOmUwW5ywSxcOZCr00HmP0dKoGepyq1tN7es1GStuVhWQYnT3Rb2XwuO+3tQ6EkpQSdne6XyH6/sjSX2sjLr00D7jAnkMRjQAJ1rDoIJFv5cOOUuIaEsoCV4c7UPoddibJ/5NtG86Or84P8Bk5+jJmxU5Pq+M3+LTaw308bob8Zhrxtl4Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");

          // A CertificateSign that is not valid Base64 throws FormatException here, and no result
          // is cached.
          sign = Convert.FromBase64String(this.CertificateSign);
          signedData = Encoding.UTF8.GetBytes(data);

          // Hashes the UTF-8 bytes with SHA-512 and checks the PKCS#1 v1.5 signature against them.
          isSignValid = RSAalg.VerifyData(signedData, sign, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
        }
      }

      this._isSignValid = isSignValid;

      return isSignValid;
    }

    /// <summary>
    /// A null left side equals only a null right side; otherwise Equals decides, and it returns
    /// false for a null right side.
    /// </summary>
    public static bool operator ==(CustomerData a, CustomerData b)
    {
      return (a is null) ? b is null : a.Equals(b);
    }

    public static bool operator !=(CustomerData a, CustomerData b)
    {
      return !(a == b);
    }
  }
}
