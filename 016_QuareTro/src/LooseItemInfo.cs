/*
 * Holds a code and a description, built directly or from the Code and Description columns of a
 * data reader row. Identity rests on Code alone: two instances with the same code are equal and
 * hash alike, whatever their descriptions.
 */
using System;
using System.Data;
using AlvaNix;

#pragma warning disable CS1591 // Documentation commentaire XML manquant

namespace QuareTro
{
    [Serializable]
    public sealed class LooseItemInfo
    {
        public string Code { get; }

        public string Description { get; }
        
        public LooseItemInfo(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public LooseItemInfo(IDataReader reader)
        {
            Code = reader["Code"].ConvertTo<string>();
            Description = reader["Description"].ConvertTo<string>();
        }

        public override string ToString() => $"{Code} - {Description}";

        #region Comparisons
        public override bool Equals(object obj)
        {
            return obj is LooseItemInfo that && (ReferenceEquals(this, that) || Code == that.Code);
        }

        public override int GetHashCode() => Code.GetHashCode();

        public static bool operator ==(LooseItemInfo a, LooseItemInfo b)
            => a?.Equals(b) ?? ReferenceEquals(b, null);
        public static bool operator !=(LooseItemInfo a, LooseItemInfo b) => !(a == b);
        #endregion
    }
}
