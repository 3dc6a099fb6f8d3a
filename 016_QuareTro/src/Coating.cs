/*
 * Holds one coating's code, usage, temperature range, size limits, cost and heat-transfer
 * reduction factor, filled from the current row of a data reader. A shared instance, NONE, stands
 * for "no coating". Its lower bounds are negative infinity and its upper bounds positive infinity,
 * so it sets no numeric limit. Equality and hashing use only Code. Two coatings read from rows
 * with the same idItem are therefore equal even if their other columns differ.
 */
using System;
using System.Data;
using AlvaNix;
using static AlvaNix.Utils;

namespace QuareTro {
    [Serializable]
    public sealed class Coating {
        /// <summary>The No coating instance.</summary>
        public static readonly Coating NONE = new Coating();

        /// <summary>
        /// Read from the idItem column; it is the only value used by Equals, GetHashCode and the
        /// operators.
        /// </summary>
        public AlvaNix.CoatingType Code { get; }
        public ApplicationTypes Usage { get; }
        public CoatingApplicability Applicability { get; }
        public bool IsMetallic { get; }
        public double MinTemp { get; }
        public double MaxTemp { get; }
        public string Sign { get; }
        public double MaxFTA { get; }
        public double MaxFTB { get; }
        public double MaxS { get; }
        public double MaxWeight { get; }
        public double MaxFinDepth { get; }
        public double MinFinSpacing { get; }
        public decimal Cost { get; }
        public double HTReductFactor { get; }

        /// <summary>Empty constructor for the No coating instance.</summary>
        private Coating() {
            // Minimum bounds use negative infinity and maximum bounds positive infinity, so no
            // temperature, size or spacing value falls outside them; Cost and HTReductFactor are
            // zero.
            Code = CoatingType.NONE;
            Usage = ApplicationTypes.All;
            Applicability = CoatingApplicability.ALETTE;
            IsMetallic = false;
            MinTemp = Double.NegativeInfinity;
            MaxTemp = Double.PositiveInfinity;
            MaxFTA = Double.PositiveInfinity;
            MaxFTB = Double.PositiveInfinity;
            MaxS = Double.PositiveInfinity;
            MaxWeight = Double.PositiveInfinity;
            MaxFinDepth = Double.PositiveInfinity;
            MinFinSpacing = Double.NegativeInfinity;
            Cost = 0.0m;
            // With no row to supply a sign, the enum's name becomes the display text returned by
            // ToString.
            Sign = Code.ToString();
            HTReductFactor = 0;
        }

        /// <summary>
        /// Reads the row the reader is already on, so the caller must call Read first. Every named
        /// column must exist. The heat-transfer factor comes from the column HTReductionFactor,
        /// whose name differs from the property's.
        /// </summary>
        public Coating(IDataReader reader) {
            this.Code = Utils.ConvertTo<CoatingType>(reader["idItem"]);
            this.Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
            this.Applicability = Utils.ConvertTo<CoatingApplicability>(reader["Applicability"]);
            this.Sign = Utils.ConvertTo<string>(reader["Sign"]);
            this.IsMetallic = Utils.ConvertTo<bool>(reader["IsMetallic"]);
            this.MaxTemp = Utils.ConvertTo<double>(reader["MaxTemp"]);
            this.MinTemp = Utils.ConvertTo<double>(reader["MinTemp"]);
            this.MaxFTA = Utils.ConvertTo<double>(reader["MaxFTA"]);
            this.MaxFTB = Utils.ConvertTo<double>(reader["MaxFTB"]);
            this.MaxS = Utils.ConvertTo<double>(reader["MaxS"]);
            this.MaxWeight = Utils.ConvertTo<double>(reader["MaxWeight"]);
            this.MaxFinDepth = Utils.ConvertTo<double>(reader["MaxFinDepth"]);
            this.MinFinSpacing = Utils.ConvertTo<double>(reader["MinFinSpacing"]);
            this.Cost = Utils.ConvertTo<decimal>(reader["Cost"]);
            this.HTReductFactor = Utils.ConvertTo<double>(reader["HTReductionFactor"]);
        }

        public override string ToString() => Sign;

        /// <summary>
        /// A reference match returns true at once; otherwise two Coating objects match when their
        /// Code values are equal.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj) || 
                                                   obj is Coating coating && Code == coating.Code;

        public override int GetHashCode() => Code.GetHashCode();

        /// <summary>
        /// If a is null, the result is whether b is also null, so null == null is true. Otherwise
        /// Equals decides, and it returns false for a null b, so NONE == null is false.
        /// </summary>
        public static bool operator ==(Coating a, Coating b) => a?.Equals(b) ?? ReferenceEquals(b, null);

        public static bool operator !=(Coating a, Coating b) => !(a == b);
    }
}
