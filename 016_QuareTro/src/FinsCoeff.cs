/*
 * Holds an immutable, serializable set of geometry code, row count, fin pitch and fin shape, plus
 * four dry and four wet coefficients. It is filled either from a data reader row by column name or
 * by the internal constructor, which CreateWith uses to copy an instance with some coefficients
 * replaced. Equals, GetHashCode, == and != all work on the same twelve values.
 */
using System.Data;
using AlvaNix;



namespace QuareTro
{

  [System.Serializable]
  public sealed class FinsCoeff
  {
    public GeometryType GeometryCode { get; }
    public int RowsNum { get; }
    public FinsShapes FinsShape { get; }
    public double FinsPitch { get; }
    public double Adry { get; }
    public double Bdry { get; }
    public double Cdry { get; }
    public double Ddry { get; }
    public double Awet { get; }
    public double Bwet { get; }
    public double Cwet { get; }
    public double Dwet { get; }


    /// <summary>
    /// Reads every property from the reader's current row by column name; GeometryCode comes from
    /// the IdGeometry column.
    /// </summary>
    public FinsCoeff(IDataReader reader)
    {
      GeometryCode = Utils.ConvertTo<GeometryType>(reader["IdGeometry"]);
      RowsNum = Utils.ConvertTo<int>(reader["RowsNum"]);
      FinsPitch = Utils.ConvertTo<double>(reader["FinsPitch"]);
      FinsShape = Utils.ConvertTo<FinsShapes>(reader["FinsShape"]);
      Adry = Utils.ConvertTo<double>(reader["Adry"]);
      Bdry = Utils.ConvertTo<double>(reader["Bdry"]);
      Cdry = Utils.ConvertTo<double>(reader["Cdry"]);
      Ddry = Utils.ConvertTo<double>(reader["Ddry"]);
      Awet = Utils.ConvertTo<double>(reader["Awet"]);
      Bwet = Utils.ConvertTo<double>(reader["Bwet"]);
      Cwet = Utils.ConvertTo<double>(reader["Cwet"]);
      Dwet = Utils.ConvertTo<double>(reader["Dwet"]);
    }

    internal FinsCoeff(GeometryType geometryCode, int rowsNum, double finsPitch, FinsShapes finsShape, double aDry, double bDry, double cDry, double dDry, double aWet, double bWet, double cWet, double dWet)
    {
      GeometryCode = geometryCode;
      RowsNum = rowsNum;
      FinsPitch = finsPitch;
      FinsShape = finsShape;
      Adry = aDry;
      Bdry = bDry;
      Cdry = cDry;
      Ddry = dDry;
      Awet = aWet;
      Bwet = bWet;
      Cwet = cWet;
      Dwet = dWet;
    }


    public override string ToString()
    {
      return $"Rows:{RowsNum}, FinsPitch:{FinsPitch}, Adry:{Adry}, Bdry:{Bdry}, Cdry:{Cdry}, Ddry:{Ddry}, Awet:{Awet}, Bwet:{Bwet}, Cwet:{Cwet}, Dwet:{Dwet}";
    }


    public override bool Equals(object obj)
    {
      var k = obj as FinsCoeff;
      // Casting to object turns these checks into reference comparisons, so they do not call the
      // overloaded == operator, which itself calls Equals.
      if ((k as object) != null)
      {
        // A different instance is compared value by value through tuple equality; the same
        // instance returns true at once.
        if ((this as object) != (k as object))
          return (GeometryCode, RowsNum, FinsPitch, FinsShape, Adry, Bdry, Cdry, (Ddry, Awet, Bwet, Cwet, Dwet))
            .Equals((k.GeometryCode, k.RowsNum, k.FinsPitch, k.FinsShape, k.Adry, k.Bdry, k.Cdry, (k.Ddry, k.Awet, k.Bwet, k.Cwet, k.Dwet)));
        else return true;
      }
      else return false;
    }


    public override int GetHashCode()
    {
      // Hashes the same twelve values that Equals compares, so equal instances give equal hash
      // codes.
      return (GeometryCode, RowsNum, FinsShape, FinsPitch, Adry, Bdry, Cdry, (Ddry, Awet, Bwet, Cwet, Dwet)).GetHashCode();
    }

    /// <summary>
    /// GeometryCode, RowsNum, FinsPitch and FinsShape are always copied, and each null argument
    /// keeps this instance's value, so CreateWith(Bwet: 0.5) changes only Bwet.
    /// </summary>
    public FinsCoeff CreateWith(double? Adry = null, double? Bdry = null, double? Cdry = null, double? Ddry = null, double? Awet = null, double? Bwet = null, double? Cwet = null, double? Dwet = null)
    {
      return new FinsCoeff(GeometryCode, RowsNum, FinsPitch, FinsShape,
        Adry.HasValue ? Adry.Value : this.Adry,
        Bdry.HasValue ? Bdry.Value : this.Bdry,
        Cdry.HasValue ? Cdry.Value : this.Cdry,
        Ddry.HasValue ? Ddry.Value : this.Ddry,
        Awet.HasValue ? Awet.Value : this.Awet,
        Bwet.HasValue ? Bwet.Value : this.Bwet,
        Cwet.HasValue ? Cwet.Value : this.Cwet,
        Dwet.HasValue ? Dwet.Value : this.Dwet);
    }

    public static bool operator ==(FinsCoeff a, FinsCoeff b)
    {
      // Two nulls are equal, and a null left side against a non-null right side is not; otherwise
      // Equals decides, and it returns false for a null right side.
      return (a as object) != null ? a.Equals(b) : (b as object) == null;
    }

    public static bool operator !=(FinsCoeff a, FinsCoeff b)
    {
      return !(a == b);
    }
  }
}
