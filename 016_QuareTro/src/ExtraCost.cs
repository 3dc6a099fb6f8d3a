/*
 * Holds one extra-cost row read from a data reader; Equals, GetHashCode and both operators compare
 * it as a value over all four fields.
 */
namespace QuareTro
{
  using System;
  using System.Data;
  using AlvaNix;

  [Serializable]
  public sealed class ExtraCost
  {
    public ExtraCostType Type { get; }
    public string Description { get; }
    public decimal Cost { get; }
    public int AppliedToQuantity { get; }

    /// <summary>
    /// Reads the four columns from the current row, none of them optional.
    /// </summary>
    public ExtraCost(IDataReader reader)
    {
      this.Type = reader["IdExtraCost"].ConvertTo<ExtraCostType>();
      this.Description = reader["Description"].ConvertTo<string>();
      this.Cost = reader["Cost"].ConvertTo<decimal>();
      this.AppliedToQuantity = reader["AppliedToQuantity"].ConvertTo<int>();
    }

    public override string ToString()
    {
      return this.Description;
    }

    public override bool Equals(object obj)
    {
      ExtraCost other = obj as ExtraCost;
      if (other == null)
        return false;

      // Tuple equality compares Type, Description, Cost and AppliedToQuantity, so two rows that
      // differ only in quantity are distinct.
      return (this.Type, this.Description, this.Cost, this.AppliedToQuantity).Equals((other.Type, other.Description, other.Cost, other.AppliedToQuantity));
    }

    public override int GetHashCode()
    {
      return (this.Type, this.Description, this.Cost, this.AppliedToQuantity).GetHashCode();
    }

    public static bool operator ==(ExtraCost a, ExtraCost b)
    {
      return (a is null) ? b is null : a.Equals(b);
    }

    public static bool operator !=(ExtraCost a, ExtraCost b)
    {
      return !(a == b);
    }
  }
}
