/*
 * Bill-of-materials line for a stock item that adds a gross weight and an optional length and
 * height to the base quantity and cost. It is built either from computed values or from a data
 * row. Equals adds tolerance-based comparisons of these values to the base comparison.
 */
namespace QuareTro
{
  using System;
  using System.Data;
  using System.Collections.Generic;

  using AlvaNix;

  [Serializable]
  public sealed class ItemBillOfMaterials : BaseBillOfMaterials
  {
    public double TotalGrossWeight { get; }
    /// <summary>
    /// Zero Quantity yields infinity or NaN, since the division is floating-point.
    /// </summary>
    public double GrossWeightEach { get { return this.TotalGrossWeight / this.Quantity; } }
    public double? Length { get; }
    public double? Height { get; }

    internal ItemBillOfMaterials(StockItem stockItem, StockItemSubType itemSubType, int quantity, decimal totalCost, double totalGrossWeight, double? length = null, double? height = null, string description = null) :
      base(stockItem, itemSubType, quantity, totalCost)
    {
      // A description passed in takes precedence; otherwise the stock item's description is used,
      // with " as " and the subtype appended unless the subtype is None.
      this.Description = description = description ?? this.StockItem.Description + (ItemSubType == StockItemSubType.None ? "" : String.Format(" as {0}", ItemSubType));
      this.TotalGrossWeight = totalGrossWeight;
      this.Length = length;
      this.Height = height;
    }

    internal ItemBillOfMaterials(IDataReader reader, IReadOnlyDictionary<string, StockItem> stockItems) : base(reader, stockItems)
    {
      this.TotalGrossWeight = reader["TotalGrossWeight"].ConvertTo<double>();
      this.Length = reader["Length"].ConvertTo<double?>();
      this.Height = reader["Height"].ConvertTo<double?>();
    }

    public override string ToString()
    {
      // Uses LengthxHeightmm when both are set, a single value in mm when only one is, and an
      // empty string otherwise.
      string size = (this.Length.HasValue && this.Height.HasValue) ? String.Format("{0}x{1}mm", this.Length, this.Height) :
                    (this.Length.HasValue ? String.Format("{0}mm", this.Length) :
                    (this.Height.HasValue ? String.Format("{0}mm", this.Height) : String.Empty));

      // The ##.## formats drop leading zeros, so a weight of 0.5 prints as .5 and a weight of 0
      // prints as nothing.
      return String.Format("{0} x{1} {2:##.##}Kg {3:##.##}€ {4}", Description, Quantity, TotalGrossWeight, TotalCost, size);
    }

    public override bool Equals(object obj)
    {
      ItemBillOfMaterials other = (obj as ItemBillOfMaterials);
      if (other == null)
        return false;

      // Sizes are compared by tolerance only when both sides have a value; otherwise both must be
      // null to match.
      return base.Equals(other) && Utils.AreSimilar(TotalGrossWeight, other.TotalGrossWeight, 0.01) && ((Length.HasValue && other.Length.HasValue) ? Utils.AreSimilar(Length.Value, other.Length.Value, 0.01) : Length == other.Length) && ((Height.HasValue && other.Height.HasValue) ? Utils.AreSimilar(Height.Value, other.Height.Value, 0.01) : Height == other.Height);
    }

    public override int GetHashCode()
    {
      // Uses only the base hash, because weight and sizes are matched by tolerance.
      return base.GetHashCode();
    }
  }
}
