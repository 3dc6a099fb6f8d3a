/*
 * Represents a fluid with constant properties. Density, dynamic viscosity, specific heat and
 * thermal conductivity are fixed at construction, from raw values or from a
 * UserDefinedFluidProperties, and returned unchanged for any p, t and x. Only enthalpy depends on
 * temperature.
 */
using System;

namespace Renneren {

    class UserDefinedInternalFluid : MonoPhaseInternalFluid {
        private readonly double density;
        private readonly double dynamicViscosity;
        private readonly double specificHeat;
        private readonly double thermalConductivity;

        public UserDefinedInternalFluid(double density, double dynamicViscosity, double specificHeat, double thermalConductivity)
            : base(InternalFluidCategory.Monophase, InternalFluidType.UserDefined, 0) {
            this.density = density;
            this.dynamicViscosity = dynamicViscosity;
            this.specificHeat = specificHeat;
            this.thermalConductivity = thermalConductivity;
        }

        /// <summary>
        /// Copies four values at construction. Sign and ReferenceTemperature are not kept, and
        /// later changes to userDefProp do not reach this fluid.
        /// </summary>
        public UserDefinedInternalFluid(UserDefinedFluidProperties userDefProp)
        : base(InternalFluidCategory.Monophase, InternalFluidType.UserDefined, 0) {
            this.density = userDefProp.Density;
            this.dynamicViscosity = userDefProp.DynamicViscosity;
            this.specificHeat = userDefProp.SpecificHeat;
            this.thermalConductivity = userDefProp.ThermalConductivity;

        }

        #region Public Properties

        /// <summary>
        /// No real bounds: ±9999, as for sea water.
        /// </summary>
        public override double MinTemperature {
            get { return -9999; }
        }

        public override double MaxTemperature {
            get { return 9999; }
        }

        public override double GetDensity(double p = Double.NaN, double t = Double.NaN, double x = Double.NaN) {
            return density;
        }

        public override double GetDynamicViscosity(double p = Double.NaN, double t = Double.NaN, double x = Double.NaN) {
            return dynamicViscosity;
        }

        public override double GetEnthalpy(double p = Double.NaN, double t = Double.NaN, double x = Double.NaN) {
            // Enthalpy is linear in t and zero at t = 0, e.g. cp = 4180 and t = 20 give 83600.
            // When t is omitted it defaults to NaN, and so does the result.
            return GetSpecificHeat(p, t, x) * t;
        }

        public override double GetSpecificHeat(double p = Double.NaN, double t = Double.NaN, double x = Double.NaN) {
            return specificHeat;
        }

        public override double GetThermalConductivity(double p = Double.NaN, double t = Double.NaN, double x = Double.NaN) {
            return thermalConductivity;
        }
        #endregion
    }
}
