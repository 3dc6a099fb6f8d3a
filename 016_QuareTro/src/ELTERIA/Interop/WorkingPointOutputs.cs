/*
 * Holds an immutable snapshot of a working point's computed results, copied field by field from a
 * QuareTro.WorkingPoint when it is constructed and then exposed only through read-only properties.
 * The constructor is internal, so code outside this assembly can read these values but cannot
 * create them. Every property carries the same Category attribute, so a component-model property
 * grid shows them together under one heading. The Serializable and sequential-layout attributes
 * apply to the private fields, so the order in which they are declared is the order used for
 * layout.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ELTERIA.Interop
{
    /// <summary>
    /// Sequential layout follows the declaration order of the fields below, so reordering, adding
    /// or removing a field changes the marshalled layout. Serializable means that all thirteen
    /// private readonly fields are captured by serialization.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public sealed class WorkingPointOutputs
    {
        /// <summary>
        /// Every field is readonly and is assigned only in the constructor, so an instance never
        /// changes after it is built.
        /// </summary>
        private readonly double outletAirTemp;
        private readonly double outletRelHumidity;
        private readonly double capacity;
        private readonly double capacitySens;
        private readonly double liquidInletTemp;
        private readonly double liquidOutletTemp;
        private readonly double liquidFlowRate;
        private readonly double airPressureDrop;
        private readonly double liquidPressureDrop;
        private readonly double efficiency;
        private readonly double liquidCondTemp;
        private readonly double liquidCondPress;
        private readonly double revSafetyMargin;

        /// <summary>
        /// The shared category string sets the group heading a property grid shows, and the leading
        /// number sets where that group sorts among others.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double OutletAirTemp => outletAirTemp;

        [Category("01- Thermodynamic Data")]
        public double OutletRelHumidity => outletRelHumidity;

        [Category("01- Thermodynamic Data")]
        public double Capacity => capacity;

        [Category("01- Thermodynamic Data")]
        public double CapacitySens => capacitySens;

        [Category("01- Thermodynamic Data")]
        public double LiquidInletTemp => liquidInletTemp;

        [Category("01- Thermodynamic Data")]
        public double LiquidOutletTemp => liquidOutletTemp;

        [Category("01- Thermodynamic Data")]
        public double LiquidFlowRate => liquidFlowRate;

        [Category("01- Thermodynamic Data")]
        public double AirPressureDrop => airPressureDrop;

        [Category("01- Thermodynamic Data")]
        public double LiquidPressureDrop => liquidPressureDrop;

        [Category("01- Thermodynamic Data")]
        public double Efficiency => efficiency;

        [Category("01- Thermodynamic Data")]
        public double LiquidCondTemp => liquidCondTemp;

        [Category("01- Thermodynamic Data")]
        public double LiquidCondPress => liquidCondPress;

        [Category("01- Thermodynamic Data")]
        public double RevSafetyMargin => revSafetyMargin;

        /// <summary>
        /// Copies each double from the working point. Doubles are value types, so later changes to
        /// the source working point do not reach this snapshot.
        /// </summary>
        internal WorkingPointOutputs(QuareTro.WorkingPoint wp)
        {
            outletAirTemp = wp.OutletAirTemp;
            outletRelHumidity = wp.OutletRelHumidity;
            capacity = wp.Capacity;
            capacitySens = wp.CapacitySens;
            liquidInletTemp = wp.LiquidInletTemp;
            liquidOutletTemp = wp.LiquidOutletTemp;
            liquidFlowRate = wp.LiquidFlowRate;
            airPressureDrop = wp.AirPressureDrop;
            liquidPressureDrop = wp.LiquidPressureDrop;
            efficiency = wp.Efficiency;
            liquidCondTemp = wp.LiquidCondTemp;
            liquidCondPress = wp.LiquidCondPress;
            revSafetyMargin = wp.RevSafetyMargin;
        }
    }
}
