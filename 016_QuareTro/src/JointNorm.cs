/*
 * Describes the welding norm, governing laws, maximum PED category and design code of a joint; it
 * is read from one row and compared as a value over all four fields.
 */
namespace QuareTro
{
  using System;
  using System.Data;

  using AlvaNix;

  [Serializable]
  public sealed class JointNorm
  {
    public WeldingNorm WeldingNorm { get; }
    public GoverningLaws GoverningLaws { get; }
    public PedCategory MaxPedCategory { get; }
    public DesignCode DesignCode { get; }

    public JointNorm(IDataReader reader)
    {
      this.WeldingNorm = reader["WeldingNorm"].ConvertTo<WeldingNorm>();
      this.GoverningLaws = reader["GoverningLaws"].ConvertTo<GoverningLaws>();
      this.MaxPedCategory = reader["MaxPedCategory"].ConvertTo<PedCategory>();
      this.DesignCode = reader["DesignCode"].ConvertTo<DesignCode>();
    }

    public override string ToString()
    {
      // Joins the four values with spaces.
      return String.Format("{0} {1} {2} {3}", this.WeldingNorm, this.GoverningLaws, this.MaxPedCategory, this.DesignCode);
    }

    public override bool Equals(object obj)
    {
      JointNorm other = (obj as JointNorm);
      if (other == null)
        return false;

      // All four fields must match for two norms to be equal.
      return (this.WeldingNorm, this.GoverningLaws, this.MaxPedCategory, this.DesignCode).Equals((other.WeldingNorm, other.GoverningLaws, other.MaxPedCategory, other.DesignCode));
    }

    public override int GetHashCode()
    {
      // Hashes the same four fields that Equals compares, so equal norms share a hash.
      return (WeldingNorm, GoverningLaws, MaxPedCategory, DesignCode).GetHashCode();
    }

    public static bool operator ==(JointNorm a, JointNorm b)
    {
      return (a is null) ? b is null : a.Equals(b);
    }

    public static bool operator !=(JointNorm a, JointNorm b)
    {
      return !(a == b);
    }
  }
}
