/*
 * Sizes a condensing coil. CompleteInputs works out tubes per row from the dimensioning mode and
 * fills in the missing saturation temperature or pressure. ComputeHeatExchanger then runs
 * CondCoilEngine in a loop and uses the flags from AcceptSolution to add rows, retune the
 * refrigerant mass flow or adjust the design outputs. Every row change goes through
 * TrySetCircuitData, which picks circuits with CondPressureDropSolver and then re-sizes the
 * headers and finned length, so these stay matched to RowsCount. Mass-flow tuning runs a secant
 * search on outlet subcooling and calls SetHeaders at each trial flow. All steps share state by
 * changing HeatExchanger and TubesTherm in place.
 */
using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;
using static AlvaNix.Utils;
using static AlvaNix.CircuitRules;
using static AlvaNix.FrameRules;
using static AlvaNix.HeaderRules;

namespace QuareTro.Algorithms.Thermodynamics.Solvers
{
    internal abstract class BaseCondThermoSolver : BaseThermoSolver
    {
        /// <summary>
        /// A coil counts as a steam coil only when its type code is THS; this changes the maximum
        /// fed lines, the allowed circuits and the excluded header diameters.
        /// </summary>
        private bool IsSteamCoil => HeatExchanger.Type.Code == HeatExchangerCode.THS;

        public BaseCondThermoSolver(HeatExchanger he) : base(he) { }

        #region Overrides

        protected override void CompleteInputs()
        {
            // Any cover plate, any cover box or any drip tray adds extra size, which is taken off
            // the overall length in the OverallLengthHeight case.
            double extraCoverSize = GetExtraCoversSize(
                HeatExchanger.FrameData.HasInletSideCoverPlate || HeatExchanger.FrameData.HasOutletSideCoverPlate,
                HeatExchanger.FrameData.CoverBoxType != CoverBoxType.None,
                HeatExchanger.FrameData.DripTrayType != DripTrayType.None);
            switch (HeatExchanger.DimensioningType)
            {
                case DimensioningType.OverallLengthHeight:
                    // The length left for tubes is the overall length minus the header height and
                    // the extra cover size. The outlet header OD is the largest outlet OD; it is 0
                    // when OutletsData is null (through ?? 0) or empty (through DefaultIfEmpty).
                    HeatExchanger.TubesPerRowCount = GetTubesNumber(
                        HeatExchanger.OverallDimensions.Height,
                        HeatExchanger.OverallDimensions.Length - HeatExchanger.HeadersHeight - extraCoverSize,
                        HeatExchanger.Geometry.TubePitch,
                        HeatExchanger.Weight,
                        HeatExchanger.FrameData.DripTrayType,
                        HeatExchanger.WorkingPosition.HeadersOrientation != WpHeadersOrientation.Overhead,
                        HeatExchanger.OutletsData?.Select(h => h.Header.OD).DefaultIfEmpty(0).Max() ?? 0);
                    // FinnedLength is cleared to NaN here; SetFinnedLength sets it again from
                    // InitializeInputs and TrySetCircuitData.
                    HeatExchanger.FinnedLength = double.NaN;
                    break;

                case DimensioningType.OverallLengthOnly:
                    HeatExchanger.FinnedLength = double.NaN;
                    break;

                // With only the height given, the user's FinnedLength is passed as the length,
                // with no header or cover deduction.
                case DimensioningType.OverallHeightOnly:
                    HeatExchanger.TubesPerRowCount = GetTubesNumber(
                        HeatExchanger.OverallDimensions.Height,
                        HeatExchanger.FinnedLength,
                        HeatExchanger.Geometry.TubePitch,
                        HeatExchanger.Weight,
                        HeatExchanger.FrameData.DripTrayType,
                        HeatExchanger.WorkingPosition.HeadersOrientation != WpHeadersOrientation.Overhead, //Bottom headerorientation is overhead
                        HeatExchanger.OutletsData?.Select(h => h.Header.OD).DefaultIfEmpty(0).Max() ?? 0);
                    break;

                case DimensioningType.FinnedLengthHeight:
                default:
                    break;
            }

            // The cast throws if the fluid is not two-phase, because the saturation lookups below
            // need a BiphaseInternalFluid.
            BiphaseInternalFluid refri = (BiphaseInternalFluid)InternalFluids.Get(
            TubesTherm.Fluid.Id,
            TubesTherm.MixtureConcentrationByMass,
            TubesTherm.UserDefinedFluidProperties);

            //Set the work pressure.
            if (TubesTherm.FirstInputType == InputType.EvapCondTemp)
            {
                // Saturation pressures come back in Pa and are stored divided by 1e5, so 1,500,000
                // Pa is stored as 15. The evaporating side is filled only for evaporator-group
                // coils and is 0 otherwise.
                TubesTherm.EvaporatingPressure = (HeatExchanger.Type.Group == HeatExchangerGroup.Evaporator) ?
                    refri.GetVaporSatPressure(TubesTherm.EvaporatingTemperature) / 1e5 : 0;
                TubesTherm.CondensingPressure = refri.GetVaporSatPressure(TubesTherm.CondensingTemperature) / 1e5;
            }
            else if (TubesTherm.FirstInputType == InputType.EvapCondPress)
            {
                // This is the reverse case: stored pressures are multiplied by 1e5 before the
                // lookup. The evaporating temperature is 0 for coils that are not evaporators.
                TubesTherm.EvaporatingTemperature = (HeatExchanger.Type.Group == HeatExchangerGroup.Evaporator) ?
                    refri.GetVaporSatTemperature(TubesTherm.EvaporatingPressure * 1e5) : 0;
                TubesTherm.CondensingTemperature = refri.GetVaporSatTemperature(TubesTherm.CondensingPressure * 1e5);
            }

            //Necessary for external fluids properties
            TubesTherm.TemperatureForDensity = TubesTherm.CondensingTemperature;
            // The condensing pressure and temperature serve as the reference state for
            // fluid-property lookups downstream.
            TubesTherm.PressureAtFluidInlet = TubesTherm.CondensingPressure;
        }

        /// <summary>
        /// SetHeaders runs after SetInternalMassFlowRate, and finned length and rows come last.
        /// Later changes to mass flow or rows repeat SetHeaders and SetFinnedLength in the same
        /// way.
        /// </summary>
        protected override void InitializeInputs()
        {
            SetInternalMassFlowRate();
            SetHeaders();
            SetFinnedLength();
            SetRowsNumber();
        }

        /// <summary>
        /// Each pass builds fresh ThermoInputs from HeatExchanger, so a change to rows, circuits or
        /// mass flow made in the previous pass takes effect on the next solve.
        /// </summary>
        protected override ThermoOutputs ComputeHeatExchanger()
        {
            ThermoOutputs outputs = null;
            SolverActions action;

            int cnt = 0;
            InitializeInputs();
            while (cnt < MAX_SOLVER_ITERATIONS)
            {
                try
                {
                    outputs = new CondCoilEngine(
                        HeatExchanger.ToThermodynamicInputs(),
                        FiniteVolumesCount,
                        false
                    ).Solve();
                }
                catch (Exception ex)
                {
                    // The subclass decides whether an engine failure is recoverable. If it is, one
                    // row is added and circuits are re-chosen whether or not TrySetCircuitData
                    // succeeds, and the attempt counts as an iteration.
                    if (OnExceptionCoreContinue(ex))
                    {
                        HeatExchanger.RowsCount++;
                        TrySetCircuitData();
                        cnt++;
                        continue;
                    }
                    else
                        throw;
                }

                // AcceptSolution returns combinable flags; only a result equal to Accept alone
                // ends the loop.
                action = AcceptSolution(outputs);
                if (action == SolverActions.Accept)
                    break;

                // This caps the coil at 36 rows. It is the bound that stops the row-adding
                // branches, because those branches do not advance cnt.
                if (outputs.RowsCount > 36)
                    throw new SolutionNotFoundException("CapacityTooHigh");

                if (action.HasFlag(SolverActions.IncreaseRow))
                {
                    // Rows are added until a row count has a valid circuit combination or manual
                    // circuits are in use.
                    do
                    {
                        HeatExchanger.RowsCount++;
                    } while (!TrySetCircuitData());
                }
                else
                {
                    // The mass flow is retuned first. The flags are then re-read, because the new
                    // flow can clear or change the other needs.
                    if (action.HasFlag(SolverActions.OptimizeMassflow))
                    {
                        outputs = AdjustFluidMassFlowAction(outputs);
                        action = AcceptSolution(outputs);
                        if (action == SolverActions.Accept)
                            break;
                        else if (action.HasFlag(SolverActions.IncreaseRow))
                        {
                            do
                            {
                                HeatExchanger.RowsCount++;
                            } while (!TrySetCircuitData());

                            // continue skips cnt++, so this path is bounded by the 36-row check
                            // rather than by MAX_SOLVER_ITERATIONS.
                            continue;
                        }
                    }

                    // Equality (not HasFlag) means the design outputs are adjusted only when
                    // AdjustExtOut is the only flag left after the mass-flow step.
                    if (action == SolverActions.AdjustExtOut)
                    {
                        outputs = AdjustDesingInputAction(outputs);
                        action = AcceptSolution(outputs);
                        if (action == SolverActions.Accept)
                            break;
                    }

                    cnt++;
                }
            }

            // The loop can only end with cnt at the limit when no attempt was accepted, so this
            // reports non-convergence.
            if (cnt >= MAX_SOLVER_ITERATIONS)
                ThrowIfSolverDidNotConverge(cnt);

            return outputs;
        }

        protected override bool TrySetCircuitData()
        {
            //Select the circuits combination that minimize to pressure drop.
            BiphaseInternalFluid refri = (BiphaseInternalFluid)InternalFluids.Get(
                TubesTherm.Fluid.Id,
                TubesTherm.MixtureConcentrationByMass,
                TubesTherm.UserDefinedFluidProperties);
            // Circuits are optimised against a mid two-phase state (quality 0.5) at the condensing
            // pressure, converted from stored bar-scale to Pa.
            InternalFluidState refState = refri.GetStateFromPressQuality(TubesTherm.CondensingPressure * 1e5, 0.5);

            ThermoInputs inputs = HeatExchanger.ToThermodynamicInputs();

            var pressureDropSolver = new CondPressureDropSolver(GetAllowableCircuitsCombinations(HeatExchanger.RowsCount).ToList(), inputs);

            bool minFound = pressureDropSolver.TryOptimizeCircuitNumber(
                HeatExchanger.ThermodynamicData.TubesSide.Fluid.MaxTubeVaporVelocityCond,
                refState,
                out CircuitCombination optimalResult);
            // The returned combination is applied even when no minimum was found; headers and
            // finned length are then recomputed for it before the result is reported.
            HeatExchanger.SetCircuit(optimalResult);
            SetHeaders();
            SetFinnedLength();

            // Manual circuits count as success even without an optimum, which lets the row-adding
            // loops in ComputeHeatExchanger exit.
            return minFound || HeatExchanger.IsManualCircuitsCount;
        }

        /// <summary>
        /// Three cases apply. Manual circuits yield the single combination built from the current
        /// counts. Steam coils keep only combinations with one tube per type-1 circuit when headers
        /// are opposite, and two otherwise; they throw InvalidCircuit if none qualify. Any other
        /// coil gets every combination the base method allows.
        /// </summary>
        protected virtual IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
        {
            int maximumFedLines = GetMaximumFedLines(HeatExchanger.TubesData.Tube?.MaterialGroup ?? MaterialGroupType.P, IsSteamCoil, HeatExchanger.WorkingPosition.HasOppositeHeaders);
            if (IsManualCircuitsCount)
            {
                TryComputeCircuitData(
                    rowsCount,
                    HeatExchanger.TubesPerRowCount,
                    HeatExchanger.CircuitsCount,
                    maximumFedLines,
                    HeatExchanger.FinnedLength,
                    double.PositiveInfinity,
                    !HeatExchanger.WorkingPosition.HasOppositeHeaders,
                    true,
                    out CircuitCombination chosenCombination);
                return new[] { chosenCombination };
            }
            else if (IsSteamCoil)
            {
                var maxTubesPerCirc = HeatExchanger.WorkingPosition.HasOppositeHeaders ? 1 : 2;
                var allowableCircuits = GetAllowableCircuitsCombinations(
                    rowsCount,
                    maximumFedLines,
                    double.PositiveInfinity,
                    true).Where(c => c.Type1CircuitTubesCount == maxTubesPerCirc);

                // The filter is lazy, so Count() enumerates it here and ToList in
                // TrySetCircuitData enumerates it again.
                if (allowableCircuits.Count() > 0)
                    return allowableCircuits;

                throw new SolutionNotFoundException("InvalidCircuit");
            }

            return GetAllowableCircuitsCombinations(rowsCount, maximumFedLines, double.PositiveInfinity, true);
        }
        #endregion

        #region Private

        private void SetHeaders()
        {
            // The inlet uses the vapour density and the outlet the liquid density, matching
            // refrigerant that enters as vapour and leaves as liquid.
            SetHeaders(
                TubesTherm.MonophaseVaporDensity,
                TubesTherm.MonophaseLiquidDensity);
        }

        protected void SetHeaders(double densityInlet, double densityOutlet, double minHeader = 0)
        {
            // One inlet and one outlet are used unless the headers are chosen manually, in which
            // case the user's counts are kept.
            var inletsCount = HeatExchanger.IsManualHeadersSelection ? HeatExchanger.InletsCount : 1;
            var outletsCount = HeatExchanger.IsManualHeadersSelection ? HeatExchanger.OutletsCount : 1;
            SetHeaders(densityInlet, densityOutlet, true, true, inletsCount, outletsCount, minHeader);
        }

        /// <summary>
        /// No header type usage is excluded for condensing coils.
        /// </summary>
        protected override PipeHETypeUsage GetExcludedHETypeUsageForHeader()
        {
            return PipeHETypeUsage.None;
        }

        /// <summary>
        /// Steam coils get their own set of excluded diameters; all other coils share the second
        /// set.
        /// </summary>
        protected override IReadOnlyCollection<double> GetExcludedHeaderDiameters()
        {
            if (IsSteamCoil)
                return new double[] { 54, 80 };

            return new[] { 60, 88.9, 48 };
        }

        /// <summary>
        /// Up to 4 attempts to find a mass flow that gives the required subcooling. If the outlet
        /// still holds vapour (quality above 0.001), the flow is first set to what the coil's
        /// capacity can desuperheat, condense and subcool, and re-solved. Without superheat and
        /// subcooling this is about the flow cut by the outlet quality: quality 0.2 on 1000 kg/h gives
        /// 800 kg/h.
        /// </summary>
        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            // Each attempt either redirects a coil with vapour at the outlet, or runs a secant
            // search; if the search fails, it lowers the flow and retries.
            for (int cnt = 0; cnt < 4; cnt++)
            {
                // When outputs is null the lifted comparison is false, so a null result from a
                // failed attempt goes straight to the secant search.
                if (outputs?.InternalOutletQuality > 1E-3)
                {
                    var sat = ((BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)).GetStateFromPressQuality(TubesTherm.CondensingPressure * 1e5, 1);
                    // The capacity is multiplied by 1000 before the call, and the returned flow by
                    // 3600 into the per-hour unit that MassFlowRate is stored in. Headers are
                    // resized before the re-solve.
                    TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityCond(Math.Abs(outputs.Capacity) * 1000, sat.VaporLatentHeat, TubesTherm.Superheating, TubesTherm.Subcooling, sat.VaporSpecificHeat, sat.LiquidSpecificHeat) * 3600;
                    SetHeaders();
                    return new CondCoilEngine(
                        HeatExchanger.ToThermodynamicInputs(),
                        FiniteVolumesCount,
                        false).Solve();
                }

                var massFlowRate = TubesTherm.MassFlowRate / 3600;
                // The second secant point is 0.1 below the flow only when the flow exceeds 1 per
                // second; otherwise it is 80% of it. For 7200 kg/h (2 kg/s) it is 1.9, and for
                // 1000 kg/h (0.278 kg/s) it is 0.222.
                var startingPoint = massFlowRate - 0.1 > 0 && 0.1 * massFlowRate > 0.1 ? massFlowRate - 0.1 : massFlowRate * 0.8;
                ThermoOutputs outs = null;

                // outs is captured and overwritten by every evaluation, so after the call it holds
                // the outputs of the last point tried. Pressure-drop failures return false so the
                // solver can treat the point as invalid; any other exception propagates.
                var result = SecantSolver.Solve((double d, out double error) => {
                    try
                    {
                        error = SubCoolingErrorOnMassflow(d, out outs);
                        return true;
                    }
                    catch (ThermoException ex) when (IsPressureDropTooHigh(ex)) //PressureDropTooHigh
                    {
                        error = double.NaN;
                        outs = null;
                        return false;
                    }
                }, massFlowRate, startingPoint);

                if (result.Converged)
                {
                    TubesTherm.MassFlowRate = result.FinalX * 3600;
                    return outs;
                }
                // If the search fails, the flow is divided by 1.5 (900 becomes 600 kg/h) and the
                // next attempt starts from the last outputs, which are null if the last point
                // failed.
                TubesTherm.MassFlowRate /= 1.5;
                outputs = outs;
            }

            throw new ThermoException("ConvergenceMethodFailed");
        }

        private bool IsPressureDropTooHigh(ThermoException ex)
        {
            // Every string property of the exception's runtime type is read through reflection; a
            // value equal to PressureDropTooHigh on any of them marks the failure as recoverable.
            foreach (var p in ex.GetType().GetProperties())
                if (p.PropertyType == typeof(string) && p.GetValue(ex) is string exType && exType == "PressureDropTooHigh")
                    return true;

            return false;
        }

        /// <summary>
        /// Returns achieved minus required subcooling, so the secant root is the flow that gives
        /// exactly the target. As a side effect, it leaves MassFlowRate and the headers set to the
        /// last trial flow.
        /// </summary>
        private double SubCoolingErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
        {
            TubesTherm.MassFlowRate = massFlowRate * 3600;
            SetHeaders();

            var engine = new CondCoilEngine(
                HeatExchanger.ToThermodynamicInputs(),
                FiniteVolumesCount,
                false);

            outputs = engine.Solve();

            return outputs.InternalSubCooling - TubesTherm.Subcooling;
        }
        #endregion

        #region Abstract

        /// <summary>
        /// Returning true makes ComputeHeatExchanger add a row and retry; returning false rethrows
        /// the exception.
        /// </summary>
        protected abstract bool OnExceptionCoreContinue(Exception ex);
        #endregion
    }
}
