/*
 * Loads exchange vector records from a data reader: the abstract base reads the shared Sign and
 * Description columns, and the external subclass adds its Id, usage, flue-gas flag and four molar
 * fractions. Subclasses must supply Equals and GetHashCode. The base equality operators go through
 * that Equals, so comparing vectors with == follows each subclass's rule rather than reference
 * identity.
 */
using AlvaNix;
using System;
using System.Data;

namespace QuareTro
{
    /// <summary>
    /// Represents either an internal or an external exchange vector in a collection
    /// </summary>
    [Serializable]
    public abstract class ExchangeVector // interface might not be an option, binary serialization is impossible with interface
    {
        public abstract override bool Equals(object that);
        public abstract override int GetHashCode();

        public string Sign { get; }
        public string Description { get; }

        public ExchangeVector(IDataReader reader)
        {
            Sign = Utils.ConvertTo<string>(reader["Sign"]);
            Description = Utils.ConvertTo<string>(reader["Description"]);
        }

        /// <summary>
        /// Copy constructor for subclasses that copies the two shared text values; passing a null
        /// other throws NullReferenceException.
        /// </summary>
        public ExchangeVector(ExchangeVector other)
        {
            Sign = other.Sign;
            Description = other.Description;
        }

        public override string ToString()
        {
            return Sign;
        }
        public static bool operator ==(ExchangeVector a, ExchangeVector b)
        {
            // A null left side equals only another null. Otherwise the left side's Equals decides,
            // so a non-null vector compared with null gives false through Equals.
            if (a is null)
                return b is null;

            return a.Equals(b);
        }


        public static bool operator !=(ExchangeVector a, ExchangeVector b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Represents an external exchange vector
    /// </summary>
    [Serializable]
    public sealed class ExternalVector : ExchangeVector
    {
        public ExternalVectorCode Id { get; }
        public bool IsFlueGas { get; }
        public double MolarFractionO2 { get; }
        public double MolarFractionN2 { get; }
        public double MolarFractionCO2 { get; }
        public double MolarFractionH2O { get; }
        public ApplicationTypes Usage { get; }

        public ExternalVector(IDataReader reader)
            : base(reader)
        {
            Id = Utils.ConvertTo<ExternalVectorCode>(reader["IdFluid"]);
            Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
            IsFlueGas = Utils.ConvertTo<bool>(reader["IsFlueGas"]);
            MolarFractionO2 = Utils.ConvertTo<double>(reader["MolarFractionO2"]);
            MolarFractionN2 = Utils.ConvertTo<double>(reader["MolarFractionN2"]);
            MolarFractionCO2 = Utils.ConvertTo<double>(reader["MolarFractionCO2"]);
            MolarFractionH2O = Utils.ConvertTo<double>(reader["MolarFractionH2O"]);
        }

        public override bool Equals(object obj)
        {
            var o = obj as ExternalVector;
            if (o is null) return false;

            // Two external vectors are equal when they share the same Id, even if Sign,
            // Description or the fractions differ. A null argument or another type gives false.
            return ReferenceEquals(this, o) || (this.Id == o.Id);
        }

        public override int GetHashCode()
        {
            // Derived from Id alone, so vectors that Equals treats as equal always hash the same.
            return (int)this.Id;
        }
    }
}
