/*
 * Sizes an evaporator to reach a design air outlet temperature while predicting how much moisture
 * the coil removes. The constructor brackets the refrigerant flow between flows derived from the
 * highest and lowest plausible capacities. SetRowsNumber adds rows one at a time from a single
 * row, running EvapCoilEngine. After each run it updates HumidityPrevision by interpolating or
 * extrapolating outlet humidity against outlet temperature, and resets the mass flow to what the
 * implied capacity needs. AcceptSolution and AdjustDesingInputAction later read the same
 * HumidityPrevision, so SetRowsNumber must run before them. The mass-flow step is a secant search
 * on superheat.
 */
using Renneren;
using System;
using System.Linq;
using QuareTro.Algorithms;
using static AlvaNix.Utils;

namespace QuareTro.Algorithms.Thermodynamics.Solvers
{
    internal class EvapTempLatentSolver : BaseEvapThermoSolver
    {
        #region Properties

        private double InternalMassFlowRateMax { get; }

        //This variable imposes the stopping criteria on the capacity "Hcapacity" - "(Tsa-Tsb)/1.25 - 0.02" (in DIP Fortran algorithm).
        public double HumidityPrevision { get; set; }

        public double ToleranceOnCapacity { get; private set; }

        //Temperature tolerance for stoping criteria on capacity. 
        public double ToleranceOnTemperature { get; private set; }

        public double LatentHeatEvaporation { get; }

        public double VaporSpecHeat { get; }

        private double InternalMassFlowRateMin { get; }

        #endregion

        #region Constructor

        public EvapTempLatentSolver(HeatExchanger he) : base(he)
        {
            BaseExternalFluid fluE = ExternalFluids.Get(FinsTherm.Fluid.Id);
            BiphaseInternalFluid fluI = (BiphaseInternalFluid)InternalFluids.Get(
                TubesTherm.Fluid.Id,
                TubesTherm.MixtureConcentrationByMass);

            // Initial Humidity Ratio (lg/kg)
            double xBAOutMaxCapa = Math.Min(
                fluE.GetSaturationHumidity(FinsTherm.OutletTempDesign, FinsTherm.WorkPressure * 1000),
                FinsTherm.XIn);

            double xBAOutMinCapa = Math.Min(
                fluE.GetSaturationHumidity(TubesTherm.InletTemp, FinsTherm.WorkPressure * 1000),
                FinsTherm.XIn);

            // end enthalpy J/kg
            double HExtOutMaxCapa = fluE.GetEnthalpy(FinsTherm.OutletTempDesign, xBAOutMinCapa, FinsTherm.WorkPressure * 1000);
            // The max-capacity enthalpy pairs with the humidity at the tube inlet temperature, and
            // the min-capacity enthalpy with the humidity at the design outlet temperature.
            double HExtOutMinCapa = fluE.GetEnthalpy(FinsTherm.OutletTempDesign, xBAOutMaxCapa, FinsTherm.WorkPressure * 1000);

            // Capacity W
            double capaMax = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (HExtOutMaxCapa - FinsTherm.HIn));
            double capaMin = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (HExtOutMinCapa - FinsTherm.HIn));

            // Latent heat and vapour specific heat are taken once, at the evaporating pressure and
            // the inlet quality, and reused by every flow-from-capacity conversion below.
            InternalFluidState refState = fluI.GetStateFromPressQuality(TubesTherm.EvaporatingPressure * 1e5, InletQuality);
            LatentHeatEvaporation = refState.VaporLatentHeat;
            VaporSpecHeat = refState.VaporSpecificHeat;

            // The flow bracket is widened by 10% above the maximum and 10% below the minimum.
            InternalMassFlowRateMax = ThermoUtilities.GetTubesMassflowFromCapacityEvap(
                capaMax,
                InletQuality,
                OutletQualityGoal,
                LatentHeatEvaporation,
                TubesTherm.Superheating,
                VaporSpecHeat) * 1.1;

            InternalMassFlowRateMin = ThermoUtilities.GetTubesMassflowFromCapacityEvap(
                capaMin,
                InletQuality,
                OutletQualityGoal,
                LatentHeatEvaporation,
                TubesTherm.Superheating,
                VaporSpecHeat) * 0.9;

            ToleranceOnCapacity = FinsTherm.CapacityTolerance;
            ToleranceOnTemperature = FinsTherm.TemperatureTolerance;
        }
        #endregion

        protected override void SetInternalMassFlowRate()
        {
            // The starting flow is the lower bound, stored per hour.
            TubesTherm.MassFlowRate = InternalMassFlowRateMin * 3600;
        }
        //Fortran SearchMinRows (find the appropriate number of rows to achieve the 
        //desired capacity (Temperature for evaporator) within the design specification)
        protected override void SetRowsNumber()
        {
            // The lower humidity bound here uses the evaporating temperature, not the tube inlet
            // temperature used in the constructor.
            HeatExchanger.RowsCount = 1;
            ThermoOutputs outputs;
            BaseExternalFluid fluE = ExternalFluids.Get(FinsTherm.Fluid.Id);

            // Initial Humidity Ratio (lg/kg)
            double xBAOutMaxCapa = Math.Min(
                fluE.GetSaturationHumidity(FinsTherm.OutletTempDesign, FinsTherm.WorkPressure * 1000),
                FinsTherm.XIn);

            double xBAOutMinCapa = Math.Min(
                fluE.GetSaturationHumidity(TubesTherm.EvaporatingTemperature, FinsTherm.WorkPressure * 1000),
                FinsTherm.XIn);

            bool success = false;
            int cntIterations = 0;

            // intial iteration with min al capacity must overshoot the external outlet temp
            TubesTherm.MassFlowRate = InternalMassFlowRateMin * 3600;
            // Seeding the previous point with the design temperature and the middle humidity gives
            // the first slope estimate a reference point.
            double lastExtOutTemp = FinsTherm.OutletTempDesign;
            double lastHumidRatio = (xBAOutMinCapa + xBAOutMaxCapa) / 2;

            // Row changes made on the skip paths for circuits or engine failures do not advance
            // cntIterations, so those paths are bounded only by the 36-row limit.
            while (HeatExchanger.RowsCount < 36 && cntIterations < MAX_SOLVER_ITERATIONS)
            {
                // A row count with no valid circuit combination is skipped, and success is marked
                // false in case this turns out to be the last count tried.
                if (!TrySetCircuitData())
                {
                    success = false;
                    HeatExchanger.RowsCount++;
                    continue;
                }

                success = true;

                try
                {
                    outputs = new EvapCoilEngine(
                        HeatExchanger.ToThermodynamicInputs(),
                        FiniteVolumesCount,
                        false).Solve();
                }
                catch (Exception)
                {
                    // Any engine exception moves on to the next row count and leaves the flow and
                    // previous point unchanged.
                    success = false;
                    HeatExchanger.RowsCount++;
                    continue;
                }

                double exOutTemp = outputs.ExternalOutletTemperature;
                double exOutHumid = outputs.ExternalOutletHumidityRatio;

                double dtexOut = exOutTemp - lastExtOutTemp;

                // With no dehumidification (outlet humidity at or above XIn), the prediction is
                // XIn, as long as XIn is not negative.
                if (exOutHumid >= FinsTherm.XIn)
                    HumidityPrevision = Math.Min(FinsTherm.XIn, Math.Max(0, exOutHumid));
                else
                {
                    if (Math.Abs(dtexOut) > 1E-9)
                    {
                        // If the design temperature lies between the last and the current outlet
                        // temperatures, humidity is interpolated from the last point; otherwise it
                        // is extrapolated from the current point with the slope damped by 0.8. For
                        // last (20, 0.010), current (14, 0.008) and design 16, the result is
                        // 0.00867; for design 12 it is 0.00747.
                        bool leftBoundary = FinsTherm.OutletTempDesign >= Math.Min(lastExtOutTemp, exOutTemp)
                            && FinsTherm.OutletTempDesign <= Math.Max(lastExtOutTemp, exOutTemp);
                        double slopePrevision = (exOutHumid - lastHumidRatio) / dtexOut;
                        HumidityPrevision = leftBoundary
                            ? (lastHumidRatio + slopePrevision * (FinsTherm.OutletTempDesign - lastExtOutTemp))
                            : (exOutHumid + 0.8 * slopePrevision * (FinsTherm.OutletTempDesign - exOutTemp));
                        // Apparently, DIP5 forces the humidity prediction between ambient humidity and highest humidty possible.
                        // Otherwise, the top or bottom of the coil would not be equally loaded
                        HumidityPrevision = Math.Min(0.999 * xBAOutMaxCapa, HumidityPrevision);
                        // The prediction is also kept at or below both XIn and the higher of the
                        // two measured outlet humidities.
                        HumidityPrevision = Math.Min(HumidityPrevision, Math.Min(FinsTherm.XIn, Math.Max(lastHumidRatio, exOutHumid)));
                    }
                    else
                        HumidityPrevision = Math.Min(0.999 * xBAOutMaxCapa, Math.Min(FinsTherm.XIn, exOutHumid));
                }

                // skip the iteration
                if (HumidityPrevision < 0 && FinsTherm.OutletTempDesign < exOutTemp)
                {
                    // A negative prediction with the outlet still above design adds a row without
                    // recomputing the flow, and counts as an iteration.
                    HeatExchanger.RowsCount++;
                    lastExtOutTemp = exOutTemp;
                    lastHumidRatio = exOutHumid;
                    cntIterations++;
                    continue;
                }

                // capC is the capacity needed to reach the design outlet temperature at the
                // predicted humidity.
                double HExtOutC = fluE.GetEnthalpy(FinsTherm.OutletTempDesign, HumidityPrevision, FinsTherm.WorkPressure * 1000);
                double capC = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (HExtOutC - FinsTherm.HIn));

                bool rowAdded = false;
                // A row is added only when the outlet is above design, and it is either more than
                // the temperature tolerance too warm or short of capC by more than the capacity
                // fraction. With a tolerance of 0.05 and capC of 10,000 W, 9.4 kW is short because
                // 9,400 < 9,500.
                if (FinsTherm.OutletTempDesign + ToleranceOnTemperature < outputs.ExternalOutletTemperature
                        || Math.Abs(outputs.Capacity * 1000) < Math.Abs(capC) * (1d - ToleranceOnCapacity))
                {
                    if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                    {
                        HeatExchanger.RowsCount++;
                        rowAdded = true;
                    }
                }

                // Condition to leave if
                if (!rowAdded && Math.Abs(lastHumidRatio - exOutHumid) / exOutHumid < 0.001)
                {
                    // The loop exits once no row was added and outlet humidity moved less than
                    // 0.1% relative to the previous run; the final flow is the one capC needs.
                    TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityEvap(
                        capC,
                        InletQuality,
                        OutletQualityGoal,
                        LatentHeatEvaporation,
                        TubesTherm.Superheating,
                        VaporSpecHeat) * 3600;
                    break;
                }

                // Otherwise the flow is reset to what capC needs and the loop runs again, with the
                // same rows if none was added.
                TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityEvap(
                        capC,
                        InletQuality,
                        OutletQualityGoal,
                        LatentHeatEvaporation,
                        TubesTherm.Superheating,
                        VaporSpecHeat) * 3600;

                lastExtOutTemp = exOutTemp;
                lastHumidRatio = exOutHumid;
                cntIterations++;
            }

            // Reaching the iteration limit is reported before the success check.
            if (cntIterations >= MAX_SOLVER_ITERATIONS)
                ThrowIfSolverLoopDidNotConverge("evap temp latent row search", cntIterations);

            // Reached only if the last row count tried had no valid circuits or the engine failed on it.
            if (!success)
                throw new SolutionNotFoundException("PressureDropTooHigh");
        }

        /// <summary>
        /// Flags combine: IncreaseRow uses the same test as the row search, OptimizeMassflow is set
        /// when outlet quality is below 99% of the goal or superheat is short, and AdjustExtOut is
        /// set when the outlet temperature misses the design value within 0.01.
        /// </summary>
        protected override SolverActions AcceptSolution(ThermoOutputs outputs)
        {
            SolverActions action = SolverActions.Accept;

            BaseExternalFluid fluE = ExternalFluids.Get(FinsTherm.Fluid.Id);

            double HExtOutC = fluE.GetEnthalpy(FinsTherm.OutletTempDesign, HumidityPrevision, FinsTherm.WorkPressure * 1000);
            double capC = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (HExtOutC - FinsTherm.HIn));

            if (FinsTherm.OutletTempDesign + ToleranceOnTemperature < outputs.ExternalOutletTemperature
                    || Math.Abs(capC) * (1 - ToleranceOnCapacity) > Math.Abs(outputs.Capacity * 1000))
            {
                if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                {
                    action |= SolverActions.IncreaseRow;
                }
            }

            if (outputs.InternalOutletQuality < OutletQualityGoal * 0.99 || outputs.InternalSuperHeating < TubesTherm.Superheating)
            {
                action |= SolverActions.OptimizeMassflow;
            }

            if (!AlvaNix.Utils.AreSimilar(FinsTherm.OutletTempDesign, outputs.ExternalOutletTemperature, 0.01))
            {
                action |= SolverActions.AdjustExtOut;
            }

            return action;
        }

        // DIP adjusts the moist HOut while maintaining the dry bulb out
        protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
        {
            double QHExtC;
            double capCC;
            // The predicted humidity from the row search is used as the outlet humidity; enthalpy
            // is evaluated at the design temperature and the engine's outlet pressure.
            double xBAOutMaxCapa = HumidityPrevision;
            double HExtOutC = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromTemperature(
                FinsTherm.OutletTempDesign,
                xBAOutMaxCapa,
                outputs.ExternalOutletPressure).Enthalpy;

            QHExtC = FinsTherm.DryAirFlowRate / 3600 * (HExtOutC - FinsTherm.HIn);

            // Specific heat is taken at the mean of the inlet and design outlet temperatures and
            // the mean of the inlet and predicted humidities.
            capCC = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromTemperature(
                0.5 * (FinsTherm.InletTemp + FinsTherm.OutletTempDesign),
                0.5 * (FinsTherm.XIn + xBAOutMaxCapa),
                outputs.ExternalOutletPressure).SpecificHeat;

            double latentHeat = (FinsTherm.XIn - xBAOutMaxCapa) * FinsTherm.DryAirFlowRate;

            // When humidity falls (latentHeat > 0), sensibleHeat is the magnitude of the gap
            // between the total enthalpy flow and ComputeCapacitySensible, divided by 1000;
            // without dehumidification it is 0.
            double sensibleHeat =  latentHeat > 0
                ? Math.Abs(QHExtC - ThermoUtilities.ComputeCapacitySensible(
                    FinsTherm.DryAirFlowRate / 3600,
                    FinsTherm.InletTemp,
                    FinsTherm.OutletTempDesign,
                    capCC)) / 1000
                : 0;

            // The outlet state is overwritten so that it sits exactly at the design temperature
            // and predicted humidity, with the capacity taken from QHExtC in place of the engine's
            // value.
            outputs.SetExternalOutletState(Math.Abs(QHExtC) / 1000, sensibleHeat,
                FinsTherm.OutletTempDesign, xBAOutMaxCapa, HExtOutC, outputs.ExternalOutletPressure, latentHeat);

            //evap
            outputs.SetEvapInternalState(true, TubesTherm.Superheating);

            return outputs;
        }

        protected override ThermoOutputs AdjustFluidInletTempAction(ThermoOutputs outputs)
        {
            // Evaporator sizing here never adjusts the fluid inlet temperature.
            throw new NotSupportedException();
        }

        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            // A short outlet quality scales the flow by the achieved quality rise over the
            // required rise. With inlet 0.2, goal 1.0 and outlet 0.6, the factor is 0.4 / 0.8 =
            // 0.5, so 1000 kg/h becomes 500 kg/h.
            if (outputs.InternalOutletQuality < OutletQualityGoal)
                TubesTherm.MassFlowRate *= 
                    (outputs.InternalOutletQuality - outputs.InternalInletQuality)
                    / (OutletQualityGoal - outputs.InternalInletQuality);

            var massFlowRate = TubesTherm.MassFlowRate / 3600;
            // The second secant point is 0.1 below the flow above 1 per second, and 95% of it
            // otherwise. Engine exceptions here are not caught and propagate to the caller.
            var startingPoint = massFlowRate - 0.1 > 0 && 0.1 * massFlowRate > 0.1 ? massFlowRate - 0.1 : massFlowRate * 0.95;
            ThermoOutputs outs = null;

            var result = SecantSolver.Solve(d => SuperHeatingErrorOnMassflow(d, out outs), massFlowRate, startingPoint);
            
            if (result.Converged)
            {
                TubesTherm.MassFlowRate = result.FinalX * 3600;
                return outs;
            }

            throw new ThermoException("ConvergenceMethodFailed");
        }

        /// <summary>
        /// Returns achieved minus required superheat. Gas-circuit headers are resized for each
        /// trial flow, and the last trial flow stays in MassFlowRate.
        /// </summary>
        private double SuperHeatingErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
        {
            TubesTherm.MassFlowRate = massFlowRate * 3600;
            SetHeadersGasCircuits();

            var engine = new EvapCoilEngine(
                HeatExchanger.ToThermodynamicInputs(),
                FiniteVolumesCount,
                false);

            outputs = engine.Solve();

            return outputs.InternalSuperHeating - TubesTherm.Superheating;
        }
    }
}
