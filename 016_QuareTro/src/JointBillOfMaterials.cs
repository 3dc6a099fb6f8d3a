/*
 * Bill-of-materials line for a welded joint between two stock items, whose labor time and cost are
 * derived from the joint and the weld length. It is either computed from a joint or loaded from a
 * row, with the joint and the second item resolved through lookup dictionaries.
 */
namespace QuareTro
{
  using System;
  using System.Data;
  using System.Collections.Generic;

  using AlvaNix;

  [Serializable]
  public sealed class JointBillOfMaterials : BaseBillOfMaterials
  {
    public Joint Joint { get; }
    public StockItem SecondStockItem { get; }
    public double LaborTime { get; }
    public StockItemSubType SecondItemSubType { get; }
    public string SecondStockCode { get { return SecondStockItem.StockCode; } }
    public ProductionCompanies SecondCompanyAvailability { get { return SecondStockItem.Availability; } }
    public bool IsSecondOnStock { get { return SecondStockItem.IsOnStock; } }

    /// <summary>
    /// Passes the length as the base quantity and the first item's Cost.Value as the starting
    /// total. When joint.Speed is null, labor time, second item, joint and description keep their
    /// defaults, and TotalCost keeps the value from the base constructor.
    /// </summary>
    internal JointBillOfMaterials(StockItem stockItem, StockItemSubType itemSubType, Joint joint, StockItem secondStockItem, StockItemSubType secondItemSubType, double length, double extraLaborTime, decimal extraLaborCost) :
      base(stockItem, itemSubType, length, stockItem.Cost.Value)
    {
      if (joint.Speed != null)
      {
        this.LaborTime = joint.GetEffectiveTime(length) + extraLaborTime;
        // Time and cost come from the joint for this length, each increased by the extra amount
        // passed in.
        this.TotalCost = joint.GetEffectiveCost(length) + extraLaborCost;

        this.SecondStockItem = secondStockItem;
        this.SecondItemSubType = secondItemSubType;
        this.Joint = joint;

        // Shows the joint's WpsBps followed by both stock codes, for example X | A <-> B.
        this.Description = this.Joint.WpsBps + " | " + this.StockItem.StockCode + " <-> " + SecondStockItem.StockCode;
      }
    }

    internal JointBillOfMaterials(IDataReader reader, IReadOnlyDictionary<string, StockItem> stockItems, IReadOnlyDictionary<string, Joint> joints) : base(reader, stockItems)
    {
      // Both lookups throw if the row names a joint or a stock code that is missing from the
      // dictionaries.
      this.Joint = joints[reader["WpsBps"].ConvertTo<string>()];
      this.SecondStockItem = stockItems[reader["SecondStockCode"].ConvertTo<string>()];
      this.SecondItemSubType = reader["SecondItemSubType"].ConvertTo<StockItemSubType>();
      this.LaborTime = reader["LaborTime"].ConvertTo<double>();
    }

    public override string ToString()
    {
      return String.Format("{0}, Labor: {1}s", this.Description, this.LaborTime);
    }

    public override bool Equals(object obj)
    {
      JointBillOfMaterials other = (obj as JointBillOfMaterials);
      if (other == null)
        return false;

      return base.Equals(other) && Utils.AreSimilar(this.LaborTime, other.LaborTime, 0.01) && (this.Joint, this.SecondStockItem, SecondItemSubType).Equals((other.Joint, other.SecondStockItem, other.SecondItemSubType));
    }

    public override int GetHashCode()
    {
      // LaborTime is left out because Equals matches it by tolerance.
      return (base.GetHashCode(), this.Joint, SecondStockItem).GetHashCode();
    }
  }
}
