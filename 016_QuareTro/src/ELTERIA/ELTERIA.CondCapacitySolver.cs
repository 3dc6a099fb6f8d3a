/*
 * Sizes a condenser coil so that it meets a design capacity. SetInternalMassFlowRate computes the
 * refrigerant flow that the design capacity needs at the condensing pressure and stores it in
 * MassFlowRateForCapacity, which stays zero until that method has run. AcceptSolution combines
 * flags with bitwise OR, and it raises the working flow back up to the stored value when capacity
 * falls short by more than the tolerance. AdjustDesingInputAction replaces the external outlet
 * state with one derived from the design capacity. SetRowsNumber fixes one row, and a
 * pressure-drop exception or a manual circuits count lets the core go on.
 */
using AlvaNix;
using Renneren;
using System;
using QuareTro;
using QuareTro.Algorithms.Thermodynamics.Solvers;

namespace ELTERIA
{
    /// <summary>Solver that calculates automatically the internal mass flowrate and temperatures to match a capacity goal</summary>
    internal class CondCapacitySolver : BaseCondThermoSolver
    {
        #region Properties

        /// <summary>
        /// If output capacity is lower of this percent of tolerance on capacity
        /// internal temperatures are increase to meet the capacity goal
        /// </summary>
        private double ToleranceOnCapacity { get; }

        /// <summary>Capacity Goal of this solver</summary>
        private double CapacityDesign => FinsTherm.CapacityDesign * 1000.0;

        /// <summary>
        /// Mass flowrate calculated to match the capacity goal
        /// This value is used to check if internal temperatures can be updated
        /// If working mass flow is greater of value calculated on internal temeratures
        /// Internal temperatures are updated to match the target capacity
        /// </summary>
        private double MassFlowRateForCapacity { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>Initializes a new <see cref="CondCapacitySolver"/></summary>
        public CondCapacitySolver(HeatExchanger he) : base(he)
        {
            // The tolerance is read once here, so later changes to FinsTherm.CapacityTolerance are
            // not seen by this solver.
            ToleranceOnCapacity = FinsTherm.CapacityTolerance;
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc />
        protected override SolverActions AcceptSolution(ThermoOutputs outputs)
        {
            var action = SolverActions.None;

            // Compares magnitudes in CapacityDesign's own units, without the ×1000 used by the
            // CapacityDesign property. With a design of 10 and a tolerance of 0.05 the threshold
            // is 9.5, so an output of 9 triggers this branch.
            if (Math.Abs(FinsTherm.CapacityDesign * (1 - ToleranceOnCapacity)) > Math.Abs(outputs.Capacity))
            {
                action |= SolverActions.IncMassflow;
                // The flow is only raised here, never lowered, so the design flow acts as a floor.
                if (outputs.InternalMassFlowRate < MassFlowRateForCapacity)
                    TubesTherm.MassFlowRate = MassFlowRateForCapacity;
            }

            // Quality above 0.01 means vapour is still leaving the tubes, and subcooling more than
            // 0.1 under the target is also too little condensing; either one asks for a higher
            // condensing temperature.
            if (outputs.InternalOutletQuality > 0.01 ||
                outputs.InternalSubCooling < TubesTherm.Subcooling - 0.1) action |= SolverActions.IncCondensingTemp;
            // Set whenever capacity differs from the design by more than AreSimilar's 0.01, in
            // either direction, so it can appear together with IncMassflow.
            if (!Utils.AreSimilar(FinsTherm.CapacityDesign, outputs.Capacity, 0.01)) action |= SolverActions.DecMassflow;

            return action;
        }

        /// <inheritdoc />
        protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
        {
            outputs.SetEvapInternalState(false, TubesTherm.Subcooling);
            // The design capacity in watts (the property's ×1000) and the dry air flow per second
            // (/3600) give the air outlet enthalpy, starting from the inlet enthalpy HIn.
            var newOutputEnthalpy = ThermoUtilities.GetOutletEnthalpy(CapacityDesign,
                                                                      FinsTherm.DryAirFlowRate / 3600,
                                                                      FinsTherm.HIn);
            // The outlet temperature is looked up at the inlet humidity ratio XIn, so the air is
            // treated as keeping its moisture.
            var newOutputTemperature = ExternalFluids.Get(FinsTherm.Fluid.Id)
                                                     .GetStateFromEnthalpyHumRatio(newOutputEnthalpy,
                                                                                   FinsTherm.XIn,
                                                                                   outputs.ExternalOutletPressure)
                                                     .Temperature;
            // The capacity is passed here in CapacityDesign's unscaled units, while the enthalpy
            // above was computed from the ×1000 value.
            outputs.SetExternalOutletState(FinsTherm.CapacityDesign,
                                           0,
                                           newOutputTemperature,
                                           FinsTherm.XIn,
                                           newOutputEnthalpy,
                                           outputs.ExternalOutletPressure, 0);
            return outputs;
        }

        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            return base.AdjustFluidMassFlowAction(outputs);
        }

        /// <inheritdoc />
        protected override void SetInternalMassFlowRate()
        {
            // Saturated vapour (quality 1) at the condensing pressure, which is converted from bar
            // by Utils.OneBar, supplies the latent heat and both specific heats.
            var state = ((BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, 
                TubesTherm.MixtureConcentrationByMass,
                TubesTherm.UserDefinedFluidProperties)).GetStateFromPressQuality(TubesTherm.CondensingPressure * Utils.OneBar, 1);
            var UsableEnthalpyVapFluid = state.VaporLatentHeat;
            var TheDesuperheatingCpVapFluid = state.VaporSpecificHeat;
            var GetCpSubcoolingLiquid = state.LiquidSpecificHeat;
            // The capacity goes in ×1000 and the result is multiplied by 3600, so MassFlowRate is
            // stored per hour.
            TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityCond(FinsTherm.CapacityDesign * 1000, 
                                                                      UsableEnthalpyVapFluid, 
                                                                      TubesTherm.Superheating, 
                                                                      TubesTherm.Subcooling,
                                                                      TheDesuperheatingCpVapFluid, 
                                                                      GetCpSubcoolingLiquid) * 3600d;
            // This value is the floor that AcceptSolution restores when capacity is short.
            MassFlowRateForCapacity = TubesTherm.MassFlowRate;
        }

        /// <inheritdoc />
        protected override void SetRowsNumber()
        {
            // The row count is forced to one before the circuit data is set from it.
            HeatExchanger.RowsCount = 1;
            TrySetCircuitData();
        }

        protected override bool OnExceptionCoreContinue(Exception ex)
        {
            // Returns true, letting the core go on, for pressure-drop-too-high exceptions or when
            // the circuit count was set manually; every other exception returns false.
            if (IsPressureDropTooHighException(ex)
                || IsManualCircuitsCount)
                return true;
            return false;
        }

        #endregion Methods
    }
}
