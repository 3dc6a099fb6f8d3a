using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// ProductNorm is a constant object which aims at enabling easier working with ASME and EN norms
    /// regarding pressure vessels.
    /// </summary>
    [Serializable]
    public sealed class ProductNorm
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductNorm"/> class.
        /// </summary>
        /// <param name="reader">The IDataReader from which to extract the data.</param>
        public ProductNorm(IDataReader reader)
        {
            Id = Utils.ConvertTo<int>(reader["IdNorm"]);
            Code = Utils.ConvertTo<string>(reader["NormCode"]);
            // Flags enums: a norm may fall under several legal regimes and design codes at once.
            GoverningLaws = Utils.ConvertTo<GoverningLaws>(reader["GoverningLaws"]);
            PedCategory = Utils.ConvertTo<PedCategory>(reader["PedCategory"]);
            DesignCode = Utils.ConvertTo<DesignCode>(reader["DesignCode"]);
        }

        #endregion constructors

        #region properties

        #region public properties

        public int Id { get; }
        public string Code { get; }
        public GoverningLaws GoverningLaws { get; }
        public PedCategory PedCategory { get; }
        public DesignCode DesignCode { get; }

        public bool IsPED => GoverningLaws.HasFlag(GoverningLaws.Ped);

        /// <summary>
        /// Gets a value indicating whether this instance is using ASME Code.
        /// </summary>
        /// <value><c>true</c> if this instance is asme; otherwise, <c>false</c>.</value>
        public bool IsAsme => DesignCode.HasFlag(DesignCode.Asme);

        /// <summary>
        /// Gets a value indicating whether this instance is using EN Code.
        /// </summary>
        /// <value><c>true</c> if this instance is en; otherwise, <c>false</c>.</value>
        public bool IsEn => DesignCode.HasFlag(DesignCode.En);
        /// <summary>
        /// True when at least one of the two codes is present, including when both are.
        /// </summary>
        public bool IsAsmeOrEn => IsAsme || IsEn;


        public bool IsEnOnly => IsEn && !IsAsme;
        public bool IsAsmeOnly => IsAsme && !IsEn;

        #endregion public properties

        #endregion properties

        #region public methods

        public override string ToString() => Code;

        /// <summary>
        /// Norms are identified only by Code; Id and the other fields are not compared.
        /// </summary>
        public override bool Equals(object obj) => obj is ProductNorm norm && (ReferenceEquals(this, norm) || Code == norm.Code);

        /// <summary>
        /// Code must not be null, otherwise hashing throws.
        /// </summary>
        public override int GetHashCode() => Code.GetHashCode();

        public static bool operator ==(ProductNorm a, ProductNorm b)
        {
            // Two nulls are equal; a null and a non-null norm are not.
            return a?.Equals(b) ?? b is null;
        }

        public static bool operator !=(ProductNorm a, ProductNorm b) => !(a == b);

        #endregion public methods
    }
}
