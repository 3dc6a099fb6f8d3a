/*
 * Holds, as a plain mutable set of properties, everything one coil calculation needs: tube and fin
 * geometry, circuiting, tube, bend, leg, header and capillary sizes, and the inlet state of the
 * external and internal fluids. No member checks its value or ties one setting to another, so a
 * caller must fill the set in consistently before use. HeadersCount and ConnectionsCount are the
 * only computed members, each a sum of an inlet count and an outlet count.
 */
using AlvaNix;
using System.Collections.Generic;

namespace Renneren
{
    public sealed class ThermoInputs
    {
        public TubesArrangement Configuration { get; set; }
        public FlowDirectionType FlowDirection { get; set; }
        public double FinnedLength { get; set; }
        public double TubesPitch { get; set; }
        public int TubesPerRowCount { get; set; }
        public int RowsCount { get; set; }
        public double RowsPitch { get; set; }
        public double SafetyOnsurface { get; set; }
        public IEnumerable<CircuitCombination> PossibleCircs { get; set; }
        public CircuitCombination Circuit { get; set; }
        public bool IsHighEfficiencyCircuit { get; set; }
        /// <summary>
        /// Recomputed on every read and has no setter, so it follows later changes to InletsCount
        /// or OutletsCount; for example 2 inlets and 1 outlet give 3.
        /// </summary>
        public int HeadersCount => InletsCount + OutletsCount;
        public int InletsCount { get; set; }
        public int OutletsCount { get; set; }
        /// <summary>
        /// Same pattern as HeadersCount but over connection counts, so 1 inlet connection and 1
        /// outlet connection give 2.
        /// </summary>
        public int ConnectionsCount => InletsConnCount + OutletsConnCount;
        public int InletsConnCount { get; set; }
        public int OutletsConnCount { get; set; }
        public bool HasCollar { get; set; }
        public bool IsBareTubes { get; set; }
        public bool IsAdvancedMode { get; set; }
        public double ADry { get; set; }
        public double BDry { get; set; }
        public double CDry { get; set; }
        public double DDry { get; set; }
        public double AWet { get; set; }
        public double BWet { get; set; }
        public double CWet { get; set; }
        public double DWet { get; set; }
        public double FinThickness { get; set; }
        public double FinPitch { get; set; }
        public double FinConductivity { get; set; }
        public FinsShape FinsShape { get; set; }
        public JFactorMethod JFactorMethod { get; set; }
        public double TubeOD { get; set; }
        public double TubeThickness { get; set; }
        public double TubeConductivity { get; set; }
        public double TubeRugosity { get; set; }
        public double BendThickness { get; set; }
        public double BendRugosity { get; set; }
        public double LegThickness { get; set; }
        public double LegRugosity { get; set; }
        public double InletHeaderOD { get; set; }
        public double InletHeaderThickness { get; set; }
        public double InletHeaderConductivity { get; set; }
        public double InletHeaderRugosity { get; set; }
        public double InletHeaderLength { get; set; }
        public double InletConnectionLength { get; set; }
        public double OutletHeaderOD { get; set; }
        public double OutletHeaderThickness { get; set; }
        public double OutletHeaderConductivity { get; set; }
        public double OutletHeaderRugosity { get; set; }
        public double OutletHeaderLength { get; set; }
        public double OutletConnectionLength { get; set; }
        /// <summary>
        /// Each entry pairs an outer diameter with a wall thickness.
        /// ThermoUtilities.TryOptimizeCapillars takes an array of this shape, walks it in order and
        /// uses diameter minus twice the thickness as the bore, so entry order decides which size
        /// it tries first.
        /// </summary>
        public (double CapillarsOD, double CapillarsThk)[] CapillarsInfo { get; set; }
        /// <summary>
        /// TryOptimizeCapillars starts its length search at a minimum of this kind and steps up by
        /// 50, raising its maximum to the minimum when the maximum is smaller.
        /// </summary>
        public double MinCapillarsLength { get; set; }
        public ExternalFluidType ExternalFluid { get; set; }
        public double ExternalInletPressure { get; set; }
        public double ExternalInletTemperature { get; set; }
        public double ExternalInletHumidityRatio { get; set; }
        public double ExternalDryMassFlowrate { get; set; }
        public double ExternalFoulingFactor { get; set; }
        public InternalFluidType InternalFluid { get; set; }
        public double InternalFluidFraction { get; set; }
        public UserDefinedFluidProperties InternalUserDefFluidProp { get; set; }
        public double InternalInletPressure { get; set; }
        public double InternalInletTemperature { get; set; }
        public double InternalMassFlowrate { get; set; }
        public double InternalGlycolRatio { get; set; }
        public double InternalFoulingFactor { get; set; }
        public double InternalCondensingPressure { get; set; }
        public double InternalEvaporatingPressure { get; set; }
        public double InternalSubcooling { get; set; }
        public double InternalSuperHeating { get; set; }
        public bool IsPumpedEvaporator { get; set; }
    }
}
