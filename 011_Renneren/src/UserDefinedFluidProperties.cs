/*
 * Holds a mutable set of fluid values under a label (Sign): reference temperature, density,
 * dynamic viscosity, specific heat and thermal conductivity. Instances can be copied field by
 * field, written as a flat JSON object, and compared by value through Equals and the == and !=
 * operators. UserDefinedInternalFluid reads four of these values when it is built from one.
 */
using System;
using System.Text;

namespace Renneren {
    public sealed class UserDefinedFluidProperties {
        private string sign;
        private double referenceTemperature;
        private double density;
        private double dynamicViscosity;
        private double specificHeat;
        private double thermalConductivity;

        public UserDefinedFluidProperties(string sign, double referenceTemperature, double density, double dynamicViscosity, double specificHeat, double thermalConductivity) {
            this.sign = sign;
            this.referenceTemperature = referenceTemperature;
            this.density = density;
            this.dynamicViscosity = dynamicViscosity;
            this.specificHeat = specificHeat;
            this.thermalConductivity = thermalConductivity;
        }

        /// <summary>
        /// Copies all six fields, so later setter calls on either object do not affect the other. A
        /// null other throws NullReferenceException.
        /// </summary>
        public UserDefinedFluidProperties(UserDefinedFluidProperties other) {
            sign = other.sign;
            referenceTemperature = other.referenceTemperature;
            density = other.density;
            dynamicViscosity = other.dynamicViscosity;
            specificHeat = other.specificHeat;
            thermalConductivity = other.thermalConductivity;
        }

        #region Properties

        public String Sign {
            get { return sign; }
            set { sign = value; }
        }

        public double Density {
            get { return density; }
            set { density = value; }
        }

        public double ReferenceTemperature {
            get { return referenceTemperature; }
            set { referenceTemperature = value; }
        }

        public double DynamicViscosity {
            get { return dynamicViscosity; }
            set { dynamicViscosity = value; }
        }

        public double SpecificHeat {
            get { return specificHeat; }
            set { specificHeat = value; }
        }

        public double ThermalConductivity {
            get { return thermalConductivity; }
            set { thermalConductivity = value; }
        }

        #endregion Properties

        /// <summary>
        /// Builds the JSON by hand. Numbers use the invariant culture, so the decimal separator is
        /// always '.': a density of 998.2 is written 998.2 even under a comma locale. Sign is
        /// wrapped in quotes as it stands, and a null Sign concatenates as an empty string.
        /// </summary>
        public string ToJsonString() {
            var sb = new StringBuilder();
            sb.Append('{');
            sb.Append("\"Sign\":");
            sb.Append("\"" + Sign + "\"");
            sb.Append(",\"Density\":");
            sb.Append(Density.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",\"ReferenceTemperature\":");
            sb.Append(ReferenceTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",\"DynamicViscosity\":");
            sb.Append(DynamicViscosity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",\"SpecificHeat\":");
            sb.Append(SpecificHeat.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(",\"ThermalConductivity\":");
            sb.Append(ThermalConductivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append('}');
            return sb.ToString();
        }

        #region Overrides

        /// <summary>
        /// Value equality over all six fields. Doubles compare with ==, so a NaN in any field makes
        /// an instance unequal even to itself.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as UserDefinedFluidProperties;
            return other != null &&
                   sign == other.sign &&
                   referenceTemperature == other.referenceTemperature &&
                   density == other.density &&
                   dynamicViscosity == other.dynamicViscosity &&
                   specificHeat == other.specificHeat &&
                   thermalConductivity == other.thermalConductivity;
        }

        public override int GetHashCode() {
            // A constant hash keeps equal instances hashing alike even though every field is
            // mutable. Hashed collections then tell entries apart only through Equals.
            return 0;
        }

        /// <summary>
        /// Returns only the label, so instances that differ only in their values print the same.
        /// </summary>
        public override string ToString() {
            return sign;
        }

        #endregion Overrides

        #region Operators

        public static bool operator ==(UserDefinedFluidProperties a, UserDefinedFluidProperties b) {
            // Two nulls are equal. A null and a non-null are not: a non-null left side defers to
            // Equals, which returns false for null, and a null left side returns true only when b
            // is null.
            return a is not null ? a.Equals(b) : b is null;
        }

        public static bool operator !=(UserDefinedFluidProperties a, UserDefinedFluidProperties b) {
            return !(a == b);
        }

        #endregion Operators
    }
}
