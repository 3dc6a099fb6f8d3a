/*
 * Solves a reversible coil as two clones of one heat exchanger, one typed as evaporator and one as
 * condenser, each re-solved through ThermoSolverFactory. InitializeInputs gives the condenser its
 * working point, size and headers from the evaporator and solves both sides. Solve then alternates
 * two corrections until both sides agree: it lifts the side with fewer circuits to the other's
 * count, and it raises surface safety on the side with fewer rows. If condenser vapour velocity is
 * low, Solve retries once with a changed evaporator fluid. Evaporator results go back to the
 * original exchanger, and condenser results go into its ReversibleWorkingPoint.
 */
using AlvaNix;
using Renneren;
using System;
using System.Linq;

namespace QuareTro
{
    class RevThermoSolver : BaseThermoSolver
    {
        /// <summary>
        /// Amount added per rows-balancing pass to one side's SafetyOnSurface, and added to or
        /// taken from RevSafetyMargin.
        /// </summary>
        const int SAFETY_INCREMENT_STEP = 5;
        /// <summary>
        /// Cap shared by the circuits loop in Solve and the rows loop in BalanceRowsToMatch.
        /// </summary>
        const int MAX_REV_BALANCING_ITERATIONS = 100;

        protected HeatExchanger HeatExchangerCond { get; }
        protected HeatExchanger HeatExchangerEvap { get; }
        protected WorkingPoint ReversibleWP { get; }

        /// <summary>
        /// Both sides start from the given exchanger and differ only by Type; ReversibleWP holds
        /// its condenser-mode working point, which receives the results at the end.
        /// </summary>
        public RevThermoSolver(HeatExchanger he) : base(he)
        {
            HeatExchangerEvap = HeatExchanger.Clone();
            HeatExchangerCond = HeatExchanger.Clone();

            HeatExchangerEvap.Type = HeatExchanger.Types[HeatExchangerCode.CondReversibleEvap];
            HeatExchangerCond.Type = HeatExchanger.Types[HeatExchangerCode.CondReversible];
            ReversibleWP = HeatExchanger.ReversibleWorkingPoint;
        }

        internal override void Solve()
        {
            InitializeInputs();

            var tries = 0;
            // Each pass gives the side with fewer circuits the other side's count as a manual
            // value and re-solves it. Rows are then rebalanced, and that can change circuits
            // again, hence the loop; e.g. evaporator 8 and condenser 6 sets the condenser to 8.
            while (HeatExchangerEvap.CircuitsCount != HeatExchangerCond.CircuitsCount)
            {
                if (tries >= MAX_REV_BALANCING_ITERATIONS)
                {
                    // After 100 passes, non-convergence is reported with the pass count.
                    ThrowIfSolverLoopDidNotConverge("reversible circuits balancing", tries);
                }

                if (HeatExchangerEvap.CircuitsCount > HeatExchangerCond.CircuitsCount)
                {
                    HeatExchangerCond.IsManualCircuitsCount = true;
                    HeatExchangerCond.CircuitsCount = HeatExchangerEvap.CircuitsCount;
                    ThermoSolverFactory.Create(HeatExchangerCond).Solve();
                }
                else
                {
                    HeatExchangerEvap.IsManualCircuitsCount = true;
                    HeatExchangerEvap.CircuitsCount = HeatExchangerCond.CircuitsCount;
                    ThermoSolverFactory.Create(HeatExchangerEvap).Solve();
                }
                BalanceRowsToMatch();

                tries++;
            }

            // Snapshots of the balanced pair let the code fall back to them if the retry below is
            // rejected.
            var hexClone = HeatExchangerEvap.Clone();
            var condClone = HeatExchangerCond.Clone();
            if (HeatExchangerCond.ThermodynamicData.TubesSide.TubesVaporVelocity < 4)
            {
                HeatExchangerEvap.ThermodynamicData.TubesSide.Fluid = new InternalVector(HeatExchangerEvap.ThermodynamicData.TubesSide.Fluid, 1.5, 1);
                ThermoSolverFactory.Create(HeatExchangerEvap).Solve();

                // The retry is rejected if it adds evaporator rows or leaves the circuit count
                // unchanged. In that case the snapshots, not the retried clones, supply the final
                // results.
                if (HeatExchangerEvap.RowsCount > hexClone.RowsCount ||
                    HeatExchangerEvap.CircuitsCount == hexClone.CircuitsCount)
                {
                    HeatExchanger.CopySolverResultsFrom(hexClone);
                    ReversibleWP.SetResults(condClone.ThermodynamicData.FinsSide, condClone.ThermodynamicData.TubesSide, -100);
                    HeatExchanger.ReversibleWorkingPoint = ReversibleWP;
                    HeatExchanger.CalculationStatus = CalculationStatus.Completed;
                    return;
                }

                // An accepted retry changed the evaporator's circuits, so the condenser is forced
                // to match them and the rows are rebalanced.
                HeatExchangerCond.IsManualCircuitsCount = true;
                HeatExchangerCond.CircuitsCount = HeatExchangerEvap.CircuitsCount;
                ThermoSolverFactory.Create(HeatExchangerCond).Solve();

                BalanceRowsToMatch();
            }

            // Evaporator results become the coil's main results, and the condenser's fins and
            // tubes sides are stored in the reversible working point.
            HeatExchanger.CopySolverResultsFrom(HeatExchangerEvap);
            ReversibleWP.SetResults(HeatExchangerCond.ThermodynamicData.FinsSide, HeatExchangerCond.ThermodynamicData.TubesSide, -100);
            HeatExchanger.ReversibleWorkingPoint = ReversibleWP;

            HeatExchanger.CalculationStatus = CalculationStatus.Completed;
        }

        protected override void InitializeInputs()
        {
            // Condenser fin pitch is fixed to the evaporator's so both sides keep one fin
            // geometry.
            HeatExchangerCond.FinsData.FinPitch = HeatExchangerEvap.FinsData.FinPitch;
            HeatExchangerCond.FinsData.IsAutoFinsPitch = false;

            // Air-side inlet, goal and design targets come from the reversible working point, and
            // humidity is always taken as relative.
            HeatExchangerCond.ThermodynamicData.FinsSide.InletTemp = ReversibleWP.InletTemperature;
            HeatExchangerCond.ThermodynamicData.FinsSide.InletHumidity = ReversibleWP.InletRelHumidity;
            HeatExchangerCond.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;
            HeatExchangerCond.ThermodynamicData.FinsSide.CalcGoal = ReversibleWP.CalcGoal;
            HeatExchangerCond.ThermodynamicData.FinsSide.CapacityDesign = ReversibleWP.Capacity;
            HeatExchangerCond.ThermodynamicData.FinsSide.OutletTempDesign = ReversibleWP.OutletAirTemp;

            // Only the value matching FirstInputType is set, either temperature or pressure; the
            // other is zeroed.
            HeatExchangerCond.ThermodynamicData.TubesSide.CondensingTemperature = (HeatExchangerCond.ThermodynamicData.TubesSide.FirstInputType == InputType.EvapCondTemp) ?
                                                                                    ReversibleWP.LiquidCondTemp : 0.0;
            HeatExchangerCond.ThermodynamicData.TubesSide.CondensingPressure = (HeatExchangerCond.ThermodynamicData.TubesSide.FirstInputType == InputType.EvapCondPress) ?
                                                                               ReversibleWP.LiquidCondPress : 0.0;

            HeatExchangerCond.ThermodynamicData.TubesSide.Subcooling = ReversibleWP.LiquidSubcooling;
            HeatExchangerCond.ThermodynamicData.TubesSide.Superheating = ReversibleWP.LiquidSuperheating;

            // Takes the first listed working position whose inlet side and flow direction are
            // inverted from the evaporator's. FirstOrDefault yields the default if none match.
            var wp = HeatExchangerEvap.WorkingPosition;
            HeatExchangerCond.WorkingPosition = HeatExchangerCond.FilterWorkingPositions(!wp.IsTopInlet,
                                                                                         !wp.IsCounterflow,
                                                                                         wp.Type,
                                                                                         null,
                                                                                         wp.HeadersOrientation,
                                                                                         wp.IsForThermodynamics).FirstOrDefault();

            // The evaporator is solved first so its finned length, height, rows and circuits exist
            // to copy.
            ThermoSolverFactory.Create(HeatExchangerEvap).Solve();
            HeatExchangerCond.DimensioningType = DimensioningType.FinnedLengthHeight;
            HeatExchangerCond.FinnedLength = HeatExchangerEvap.FinnedLength;
            HeatExchangerCond.FinnedHeight = HeatExchangerEvap.FinnedHeight;

            // Rating copies rows and circuits from the evaporator; other goals leave the condenser
            // to choose its own circuits count.
            if (HeatExchangerCond.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Rating)
            {
                HeatExchangerCond.RowsCount = HeatExchangerEvap.RowsCount;
                HeatExchangerCond.CircuitsCount = HeatExchangerEvap.CircuitsCount;
            }
            else
            {
                HeatExchangerCond.IsManualCircuitsCount = false;
            }

            // Fin pitch is copied again because the evaporator has been solved since the first
            // copy.
            HeatExchangerCond.FinsData.FinPitch = HeatExchangerEvap.FinsData.FinPitch;
            HeatExchangerCond.FinsData.IsAutoFinsPitch = false;

            // The condenser's headers are replaced by copies of the evaporator's made with
            // CopyAndSwapInOut.
            var crossHeaders = HeatExchangerEvap.HeadersData.Select(v => v.CopyAndSwapInOut()).ToArray();
            HeatExchangerCond.HeadersData.Clear();
            foreach (var header in crossHeaders)
            {
                HeatExchangerCond.HeadersData.Add(header);
            }

            ThermoSolverFactory.Create(HeatExchangerCond).Solve();
        }
        /// <summary>
        /// Grows the side with fewer rows by adding surface safety and re-solving it.
        /// RevSafetyMargin rises for condenser steps and falls for evaporator steps, so it holds
        /// their net difference. E.g. evaporator 4 rows and condenser 3 rows gives condenser safety
        /// +5 and margin +5.
        /// </summary>
        private void BalanceRowsToMatch()
        {
            var num = 0;
            while (HeatExchangerEvap.RowsCount != HeatExchangerCond.RowsCount)
            {
                if (num >= MAX_REV_BALANCING_ITERATIONS)
                {
                    ThrowIfSolverLoopDidNotConverge("reversible rows balancing", num);
                }

                if (HeatExchangerEvap.RowsCount > HeatExchangerCond.RowsCount)
                {
                    HeatExchangerCond.ThermodynamicData.FinsSide.SafetyOnSurface += SAFETY_INCREMENT_STEP;
                    ReversibleWP.RevSafetyMargin += SAFETY_INCREMENT_STEP;
                    ThermoSolverFactory.Create(HeatExchangerCond).Solve();
                }
                else
                {
                    HeatExchangerEvap.ThermodynamicData.FinsSide.SafetyOnSurface += SAFETY_INCREMENT_STEP;
                    ReversibleWP.RevSafetyMargin -= SAFETY_INCREMENT_STEP;
                    ThermoSolverFactory.Create(HeatExchangerEvap).Solve();
                }
                num++;
            }
        }

        /// <summary>
        /// Nothing to complete, since InitializeInputs already sets both sides.
        /// </summary>
        protected override void CompleteInputs()
        {
        }

        // The reversible coil is solved by its evaporator and condenser solvers (Solve above), so
        // the single-coil steps below are never taken on it.
        protected override ThermoOutputs ComputeHeatExchanger() => throw new NotSupportedException();
        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs) => throw new NotSupportedException();
        protected override void SetRowsNumber() => throw new NotSupportedException();
        protected override void SetInternalMassFlowRate() => throw new NotSupportedException();
        protected override bool TrySetCircuitData() => throw new NotSupportedException();
        protected override SolverActions AcceptSolution(ThermoOutputs outputs) => throw new NotSupportedException();
        protected override PipeHETypeUsage GetExcludedHETypeUsageForHeader() => throw new NotSupportedException();
    }
}
