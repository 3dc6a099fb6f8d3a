/*
 * Rates a condenser of given geometry. It builds the single circuit combination that the heat
 * exchanger's circuit count allows and starts from a refrigerant flow set by a vapour velocity
 * limit. It accepts a result only when the outlet is liquid and the subcooling matches the target.
 * No exception lets the core continue.
 */
using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using QuareTro;
using QuareTro.Algorithms.Thermodynamics.Solvers;

namespace ELTERIA
{
    /// <summary>Solver that checks of rating internal pressure and temperature</summary>
    internal class CondRatingSolver : BaseCondThermoSolver
    {
        private bool IsCircuitsGiven => HeatExchanger.CircuitsCount != 0;

        #region Constructors

        /// <summary>Initializes a new <see cref="CondRatingSolver"/></summary>
        public CondRatingSolver(HeatExchanger he) : base(he) { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Yields exactly one combination, for the requested rows and the heat exchanger's own
        /// circuit count, allowing balanced circuits only.
        /// </summary>
        protected override IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
        {
            // Copper is the material group whenever the tube is null.
            var maxTubesPerCircuit = HeaderRules.GetMaximumFedLines(HeatExchanger.TubesData.Tube?.MaterialGroup ?? MaterialGroupType.Copper,
                                                                    false,
                                                                    HeatExchanger.WorkingPosition.HasOppositeHeaders);
            // The header-side flag is the inverse of HasOppositeHeaders.
            CircuitRules.TryComputeCircuitData(
                rowsCount,
                HeatExchanger.TubesPerRowCount,
                HeatExchanger.CircuitsCount,
                maxTubesPerCircuit,
                HeatExchanger.FinnedLength,
                double.PositiveInfinity,
                isSameSideHeaders: !HeatExchanger.WorkingPosition.HasOppositeHeaders,
                isBalancedCircuitsOnly: true,
                out var combination);
            yield return combination;
        }

        /// <inheritdoc />
        protected override void SetInternalMassFlowRate()
        {
            var state = (BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties);
            // Saturated vapour density (quality 1.0) at the condensing pressure, converted from
            // bar to Pa by ×100000.
            var fluidDensity = state.GetDensity(TubesTherm.CondensingPressure * 100000, TubesTherm.CondensingTemperature, 1.0);
            // The velocity used is 80% of the fluid's maximum vapour velocity for condensing.
            var circuitMassLoad = TubesTherm.Fluid.MaxTubeVaporVelocityCond * 0.8;
            // The inner diameter is divided by 2000, turning millimetres into a radius in metres.
            // Flow = velocity × tube area × density × circuits × 3600 gives kg/h; for an 8 mm tube
            // the area is about 5.03e-5 m².
            TubesTherm.MassFlowRate = circuitMassLoad * Math.Pow(HeatExchanger.TubesData.Tube.InnerDiamAfterExpansion / 2000, 2) * Math.PI *
                                      fluidDensity * HeatExchanger.CircuitsCount * 3600;
        }

        /// <inheritdoc />
        protected override void SetRowsNumber()
        {
            TrySetCircuitData();
        }

        /// <inheritdoc />
        protected override SolverActions AcceptSolution(ThermoOutputs outputs)
        {
            var action = SolverActions.None;

            // Asks for a higher condensing temperature when the outlet quality is above 0.01 or
            // the subcooling is more than 0.1 away from the target.
            if (outputs.InternalOutletQuality > 0.01 || !Utils.AreSimilar(outputs.InternalSubCooling, TubesTherm.Subcooling, 0.1))
                action |= SolverActions.IncCondensingTemp;

            return action;
        }

        protected override bool OnExceptionCoreContinue(Exception ex)
        {
            return false;
        }

        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            return base.AdjustFluidMassFlowAction(outputs);
        }

        #endregion Methods
    }
}
