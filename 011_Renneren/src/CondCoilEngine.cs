/*
 * Models a refrigerant condenser coil split into finite volumes. The constructor first solves one
 * lumped volume covering the whole coil. From it, it sets linear starting inlet states for air
 * temperature, humidity and refrigerant quality in each volume. Solve dispatches on flow
 * direction. Parallel flow marches once from the refrigerant boundary inlet. Counterflow
 * repeatedly sweeps the refrigerant from the last volume to the first, then relinks air states
 * between volumes with optional relaxation, until the mismatches between volumes fall within
 * tolerance or MAX_ITER sweeps pass. Each volume is solved in a helper that may split off an inlet
 * superheat zone and an outlet subcooling zone, while the overrides read and write the shared
 * qualityOut field.
 */
using AlvaNix;
using System;
using System.Linq;

namespace Renneren
{
    public sealed class CondCoilEngine : BiCoilEngine
    {
        /// <summary>
        /// A monophase volume whose inlet quality is at or below this is classed as subcooled.
        /// </summary>
        private const double MONOPHASE_QUALITY_TOLERANCE = 1e-4;
        /// <summary>
        /// A superheat zone covering this fraction of a volume's area or less is discarded, and the
        /// whole volume is treated as two-phase.
        /// </summary>
        private const double MINIMUM_ZONE_AREA_FRACTION = 0.02;
        /// <summary>
        /// Weights the humidity-ratio difference so that 0.001 kg/kg counts the same as one degree
        /// of temperature difference in the residual.
        /// </summary>
        private const double AIR_RESIDUAL_HUMIDITY_SCALE = 1000;
        /// <summary>
        /// Damping can only be switched on or off from this sweep onward, which lets the early
        /// sweeps move the air states freely.
        /// </summary>
        private const int AIR_DAMPING_START_ITERATION = 10;
        private const double AIR_TEMPERATURE_CONVERGENCE_TOLERANCE = 0.05;
        private const double AIR_HUMIDITY_RATIO_CONVERGENCE_TOLERANCE = 1e-7;
        /// <summary>
        /// Damping turns on when the residual grows by more than 2% over the previous sweep. For
        /// example, a previous residual of 2.0 and a current one of 2.05 exceeds 2.04, so damping
        /// starts.
        /// </summary>
        private const double AIR_DAMPING_ACTIVATION_RATIO = 1.02;
        /// <summary>
        /// Damping turns off again only when the residual falls below 95% of the previous one;
        /// between the two ratios the current setting is kept.
        /// </summary>
        private const double AIR_DAMPING_RECOVERY_RATIO = 0.95;

        /// <summary>
        /// Refrigerant superheat at the coil inlet; when positive, the boundary inlet is vapor
        /// above saturation temperature.
        /// </summary>
        private double SuperHeating { get; }

        public CondCoilEngine(ThermoInputs inputs, int volumesCount, bool isFine = false) : base(inputs, volumesCount, isFine)
        {
            var externalDryMassflowrate = inputs.ExternalDryMassFlowrate;
            var internalMassFlowRate = InternalMassFlowRate;

            // Each volume gets an equal share of the fin, outer tube and inner tube areas.
            var areaFins = Geometry.AreaFins / volumesCount;
            var areaTubes = Geometry.AreaTubes / volumesCount;
            var areaTubesInner = Geometry.AreaTubesInner / volumesCount;
            SuperHeating = inputs.InternalSuperHeating;

            //external
            var externalInletFluidState = ExternalFluid
                .GetStateFromTemperature(inputs.ExternalInletTemperature, inputs.ExternalInletHumidityRatio, inputs.ExternalInletPressure);

            //internal
            double q = 1;
            // The starting guess for the refrigerant is saturated vapor (quality 1) at the
            // condensing pressure.
            var internalInletFluidState = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(inputs.InternalCondensingPressure, q);

            // The lumped volume uses index 0, the full coil areas and the full flow rates; it only
            // serves to produce the per-volume starting guesses.
            var globalVolume = new FiniteVolume(
                    0,
                    ProcessType.Condensation,
                    MonophaseType.Undefined,
                    InternalFluid.Category,
                    ExternalFluid,
                    externalInletFluidState,
                    InternalFluid,
                    internalInletFluidState,
                    Geometry.AreaFins,
                    Geometry.AreaTubes,
                    Geometry.AreaTubesInner,
                    inputs.ExternalDryMassFlowrate,
                    inputs.InternalMassFlowrate,
                    Geometry.FinnedLength);

            this.ComputeFiniteVolume(globalVolume);

            // The air change is spread evenly over the volumes. For example, with air at 35 in, 45
            // out and 10 volumes the step is -1, so volume 3 starts at 35 - (-1)*3 = 38.
            var delta_T_air = (globalVolume.AirInlet.Temperature - globalVolume.AirOutlet.Temperature) / volumesCount;
            var delta_w_air = (globalVolume.AirInlet.HumidityRatio - globalVolume.AirOutlet.HumidityRatio) / volumesCount;
            // For example, with an inlet quality of 1, an outlet quality of 0.2 and 4 volumes, the
            // step is 0.2 per volume.
            var delta_q_internal = (globalVolume.FluidInlet.Quality - globalVolume.FluidOutlet.Quality) / volumesCount;

            for (var i = 0; i < volumesCount; i++)
            {
                externalInletFluidState = ExternalFluid
                    .GetStateFromTemperature(inputs.ExternalInletTemperature - delta_T_air * i, inputs.ExternalInletHumidityRatio - delta_w_air * i, inputs.ExternalInletPressure);

                switch (Geometry.FlowDirection)
                {
                    // In parallel flow the refrigerant enters at index 0, so the guesses are 1,
                    // 0.8, 0.6 and 0.4 in the example above.
                    case FlowDirectionType.Parallel:
                        internalInletFluidState = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(inputs.InternalCondensingPressure, q - delta_q_internal * i);
                        break;
                    // In counterflow the refrigerant enters at the last index, so the same example
                    // gives 0.4, 0.6, 0.8 and 1 from index 0 upward.
                    case FlowDirectionType.Counter:
                        internalInletFluidState = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(inputs.InternalCondensingPressure, q - delta_q_internal * (volumesCount - i - 1));
                        break;
                    case FlowDirectionType.Undefined:
                    case FlowDirectionType.Cross:
                    default:
                        throw new NotImplementedException("Type of flow not implemented");
                }

                // Volume ids start at 1 because 0 belongs to the lumped volume.
                this.FiniteVolumes[i] = new FiniteVolume(
                    i + 1,
                    ProcessType.Condensation,
                    MonophaseType.Undefined,
                    InternalFluid.Category,
                    ExternalFluid,
                    externalInletFluidState,
                    InternalFluid,
                    internalInletFluidState,
                    areaFins,
                    areaTubes,
                    areaTubesInner,
                    externalDryMassflowrate,
                    internalMassFlowRate,
                    this.Geometry.FinnedLength);
            }
        }

        /// <summary>
        /// In two-phase volumes the mean state is taken at the mean of the inlet quality and the
        /// current qualityOut estimate, so its result depends on how recently qualityOut was
        /// updated.
        /// </summary>
        internal override void ComputeTubesSideHeatTransferCoeff(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                base.ComputeTubesSideHeatTransferCoeff(volume);
            }
            else
            {
                //lazy check is biphase heat trans and press drop TP
                if (this.InternalFluid is BiphaseInternalFluid iFluid)
                {
                    volume.FluidAverage = iFluid.GetStateFromPressQuality(volume.FluidInlet.Pressure, (this.qualityOut + volume.FluidInlet.Quality) / 2);

                    //Pressure drop VD TWO PHASE
                    var tubesVelocity = volume.MassFlowRateInternal / Geometry.Circuit.TotalCircuitsCount;

                    // The ratio of volume count to row count divides the per-tube drops. For
                    // example, 20 volumes over 4 rows gives 5. When the collection is empty the
                    // ratio is 1.
                    var ratioParallelCircuits = !FiniteVolumes.Any() ? 1 : (double)FiniteVolumes.Count() / Geometry.RowsCount;

                    //compute pressure drop on single tube, m*tk (lunghezza tk)
                    volume.TubesPressureDrop = Correlations.ComputePressDropTubeMullerSteinhagenHeck(volume.FluidInlet,
                            tubesVelocity, volume.FluidAverage.Quality, this.Geometry.Tube.ID, volume.FinnedLength * this.Geometry.Circuit.Type1CircuitTubesCount / this.Geometry.RowsCount) / ratioParallelCircuits;

                    // The bend radius is half the row pitch, and there are Type1CircuitTubesCount
                    // - 1 bends per circuit, shared over the rows.
                    var pressDropBends = Correlations.CalculateTwoPhaseBendPressureDrop(volume.FluidInlet, tubesVelocity, volume.FluidAverage.Quality, this.Geometry.Tube.ID, Geometry.RowsPitch / 2) *
                        (Geometry.Circuit.Type1CircuitTubesCount - 1) / Geometry.RowsCount / ratioParallelCircuits;
                    volume.BendsPressureDrop = pressDropBends;

                    // Two-phase volumes carry no leg pressure drop.
                    volume.LegsPressureDrop = 0;

                    // A drop larger than the inlet pressure would make the outlet pressure
                    // negative, so the calculation stops here.
                    if (volume.InternalPressureDrop > volume.FluidInlet.Pressure)
                        throw new ThermoException("PressureDropTooHigh");

                    //Heat transf coeff
                    var volumeQuality = (volume.FluidInlet.Quality + qualityOut) / 2;
                    volume.InternalHeatTransfCoeff = Correlations.ComputeHeatTransferBoilingShah2018(volume.FluidAverage, tubesVelocity, this.Geometry.Tube.ID, volumeQuality);
                }
            }
        }

        internal override double GetInternalTemperatureForCapacity(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                return base.GetInternalTemperatureForCapacity(volume);
            }
            else
            {
                // In two-phase flow the inlet temperature is the saturation temperature, and it
                // serves as the refrigerant temperature for the capacity.
                return volume.FluidInlet.Temperature;
            }
        }

        internal override bool UpdateOutletQualityGuess(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                return base.UpdateOutletQualityGuess(volume);
            }

            var prev_qualityOut = qualityOut;
            // Only the capacity left after removing any inlet and outlet monophase zones condenses
            // refrigerant.
            var subCooledCapacity = volume.Capacity - (volume.InletMonophaseZone?.Capacity ?? 0) - (volume.OutletMonophaseZone?.Capacity ?? 0);
            // Converts that capacity into a quality drop through the latent heat. For example,
            // with capacity 500, flow 0.01 and latent heat 200000, the drop is 0.25, so an inlet
            // quality of 0.9 gives 0.65; results below zero are clamped to 0.
            var newQualityOut = Math.Max(0, volume.FluidInlet.Quality - (Math.Abs(subCooledCapacity) / volume.MassFlowRateInternal / volume.FluidAverage.VaporLatentHeat));
            qualityOut = newQualityOut;
            // Reports convergence when the estimate moves by less than 1e-3, or when the old and
            // new estimates are both essentially fully condensed.
            return Math.Abs(newQualityOut - prev_qualityOut) < OUTLET_QUALITY_TOLERANCE ||
                (prev_qualityOut <= OUTLET_QUALITY_TOLERANCE && newQualityOut <= OUTLET_QUALITY_TOLERANCE);

        }

        internal override void InitializeSpecificInputs(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                base.InitializeSpecificInputs(volume);
            }
            else
            {
                // The first estimate sits just below the inlet quality so that the first
                // mean-quality state lies inside the two-phase region; it never goes below 0.
                qualityOut = Math.Max(volume.FluidInlet.Quality - 0.005, 0);
            }
        }

        internal override void SetPressureDropToOutput(ThermoOutputs outputs)
        {
            // The piping solver works on one state: the average of the mean states of the first
            // and last volumes.
            var fluidState1 = InternalFluidState.Average(FiniteVolumes.First().FluidAverage, FiniteVolumes.Last().FluidAverage);
            var pressDrop = new CondPressureDropSolver(Geometry, InternalMassFlowRate);
            pressDrop.SolvePiping(fluidState1);

            // Headers and connections drops are divided by 1e3 before they are written to the
            // outputs.
            outputs.HeadersPressureDrop = pressDrop.HeadersPressureDrop / 1e3;
            outputs.ConnectionsPressureDrop = pressDrop.ConnectionsPressureDrop / 1e3;
        }

        internal override void ComputeTubesSideOutput(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                // The outlet temperature comes from the volume capacity and the mean specific
                // heat; it is used as-is for subcooling and clamped for superheat.
                var finalFluidTemp = Correlations.ComputeInternalOutletTemp(volume.MassFlowRateInternal, volume.Capacity, volume.FluidInlet.Temperature, volume.FluidAverage.SpecificHeat);

                if (volume.MonophaseType == MonophaseType.Subcooling)
                {
                    // A subcooled volume holds only liquid, so the vapor velocity is NaN, and the
                    // outlet is fixed at quality 0 at the reduced pressure.
                    volume.VelocityVaporInternal = double.NaN;
                    volume.VelocityLiquidInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, volume.FluidAverage.LiquidDensity, Geometry.Circuit.TotalCircuitsCount);
                    volume.FluidOutlet = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressTempQual(volume.FluidInlet.Pressure - volume.InternalPressureDrop, finalFluidTemp, 0);
                    volume.SubCooling = volume.FluidInlet.Temperature - volume.FluidOutlet.Temperature;
                }
                else if (volume.MonophaseType == MonophaseType.Superheating)
                {
                    //check outlet temperature consistency
                    finalFluidTemp = Math.Max(finalFluidTemp, volume.FluidInlet.VaporTemperature);
                    // The superheat branch mirrors the subcooled one, with vapor only and an
                    // outlet fixed at quality 1.
                    volume.VelocityVaporInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, volume.FluidAverage.VaporDensity, Geometry.Circuit.TotalCircuitsCount);
                    volume.VelocityLiquidInternal = double.NaN;
                    volume.FluidOutlet = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressTempQual(volume.FluidInlet.Pressure - volume.InternalPressureDrop, finalFluidTemp, 1);
                    volume.SuperHeating = volume.FluidInlet.Temperature - volume.FluidOutlet.Temperature;
                }
            }
            else
            {
                //biphase
                var subCooledCapacity = volume.Capacity - (volume.InletMonophaseZone?.Capacity ?? 0) - (volume.OutletMonophaseZone?.Capacity ?? 0);
                // Recomputes qualityOut with the same rule as UpdateOutletQualityGuess, so the
                // stored estimate matches the outlet state set next.
                qualityOut = Math.Max(0, volume.FluidInlet.Quality - (Math.Abs(subCooledCapacity) / volume.MassFlowRateInternal / volume.FluidAverage.VaporLatentHeat));
                volume.FluidOutlet = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(volume.FluidInlet.Pressure - volume.InternalPressureDrop, qualityOut);

                volume.VelocityVaporInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, volume.FluidAverage.VaporDensity, Geometry.Circuit.TotalCircuitsCount);
                volume.VelocityLiquidInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, volume.FluidAverage.LiquidDensity, Geometry.Circuit.TotalCircuitsCount);
                volume.TemperatureDropInternal = volume.FluidInlet.Temperature - volume.FluidOutlet.Temperature;
            }
        }

        /// <summary>
        /// Parallel solving always succeeds; only a counterflow run that does not converge within
        /// MAX_ITER sweeps reaches the exception.
        /// </summary>
        public override ThermoOutputs Solve()
        {
            ThermoOutputs fallbackOutputs;
            if (TrySolveRefrigerantPrimaryFallback(out fallbackOutputs))
            {
                return fallbackOutputs;
            }

            throw new Exception("Core not convergent");
        }

        /// <summary>
        /// Cross and undefined flow directions throw here as well as in the constructor.
        /// </summary>
        private bool TrySolveRefrigerantPrimaryFallback(out ThermoOutputs outputs)
        {
            outputs = null;

            switch (Geometry.FlowDirection)
            {
                case FlowDirectionType.Parallel:
                    return TrySolveParallelDirectFallback(out outputs);
                case FlowDirectionType.Counter:
                    return TrySolveCounterRefrigerantPrimaryFallback(out outputs);
                case FlowDirectionType.Undefined:
                case FlowDirectionType.Cross:
                default:
                    throw new NotImplementedException("Type of flow not implemented");
            }
        }

        /// <summary>
        /// Both streams advance toward higher indices, so every inlet is known when its volume is
        /// solved and a single pass is enough. Volume 0 keeps the air inlet set by the constructor;
        /// each later volume gets copies of the previous outlets, so changes to one volume's states
        /// do not alias another's.
        /// </summary>
        private bool TrySolveParallelDirectFallback(out ThermoOutputs outputs)
        {
            outputs = null;

            for (int i = 0; i < this.FiniteVolumes.Length; i++)
            {
                if (i == 0)
                {
                    FiniteVolumes[i].FluidInlet = GetCondenserBoundaryFluidInlet();
                }
                else
                {
                    FiniteVolumes[i].AirInlet = new ExternalFluidState(FiniteVolumes[i - 1].AirOutlet);
                    FiniteVolumes[i].FluidInlet = new InternalFluidState(FiniteVolumes[i - 1].FluidOutlet);
                }

                this.ComputeCondensationVolumeInCurrentState(i);
            }

            outputs = ToThermoOutputs();
            return true;
        }

        /// <summary>
        /// The refrigerant runs from the last volume to the first while the air runs from the first
        /// to the last. Each sweep therefore solves the refrigerant using the air inlets from the
        /// previous sweep, then relinks the air states for the next sweep.
        /// </summary>
        private bool TrySolveCounterRefrigerantPrimaryFallback(out ThermoOutputs outputs)
        {
            outputs = null;

            // The residual starts infinite, and damping decisions wait until
            // AIR_DAMPING_START_ITERATION, so the first sweeps always relink the air without
            // relaxation.
            var total_residual = double.PositiveInfinity;
            var dampingEnabled = false;
            for (int global_iter = 0; global_iter < MAX_ITER; global_iter++)
            {
                for (int i = this.FiniteVolumes.Length - 1; i >= 0; i--)
                {
                    if (i == this.FiniteVolumes.Length - 1)
                    {
                        this.FiniteVolumes[i].FluidInlet = this.GetCondenserBoundaryFluidInlet();
                    }
                    else
                    {
                        this.FiniteVolumes[i].FluidInlet = new InternalFluidState(this.FiniteVolumes[i + 1].FluidOutlet);
                    }

                    this.ComputeCondensationVolumeInCurrentState(i);
                }


                var previous_total_residual = total_residual;
                var convergenceState = this.ComputeAirConvergenceState();
                total_residual = convergenceState.TotalResidual;

                // Convergence is tested before the air is relinked, so the returned outputs come
                // from a sweep whose air links already agree within tolerance.
                if (IsAirConverged(convergenceState))
                {
                    outputs = ToThermoOutputs();
                    return true;
                }

                if (!double.IsNaN(previous_total_residual) && global_iter >= AIR_DAMPING_START_ITERATION)
                {
                    if (total_residual > previous_total_residual * AIR_DAMPING_ACTIVATION_RATIO)
                    {
                        dampingEnabled = true;
                    }
                    else if (dampingEnabled && total_residual < previous_total_residual * AIR_DAMPING_RECOVERY_RATIO)
                    {
                        dampingEnabled = false;
                    }
                }

                // A relaxation of 1 copies each previous air outlet directly; once damping is on,
                // the step shrinks as the sweep count grows.
                var relaxation = dampingEnabled ? this.GetCounterFallbackAirRelaxation(global_iter) : 1;
                // Volume 0 is skipped because its air inlet is the fixed coil inlet.
                for (int i = 1; i < this.FiniteVolumes.Length; i++)
                {
                    var airInletFluidState = this.FiniteVolumes[i - 1].AirOutlet;
                    this.FiniteVolumes[i].AirInlet = this.GetRelaxedAirInlet(this.FiniteVolumes[i].AirInlet, airInletFluidState, relaxation);
                }
            }

            // Reached after MAX_ITER sweeps without the air links agreeing.
            return false;
        }

        /// <summary>
        /// Returns saturated vapor at the condensing pressure, or vapor SuperHeating degrees above
        /// that saturation temperature when SuperHeating is positive.
        /// </summary>
        private InternalFluidState GetCondenserBoundaryFluidInlet()
        {
            var saturatedVapourState = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(this.condensingPress, 1);
            if (this.SuperHeating > 0)
            {
                return this.InternalFluid.GetStateFromPressTemp(this.condensingPress, saturatedVapourState.VaporTemperature + this.SuperHeating);
            }

            return saturatedVapourState;
        }

        private double ComputeAirInletResidual(ExternalFluidState current, ExternalFluidState target)
        {
            // For example, a temperature gap of 0.2 and a humidity gap of 0.0003 give 0.2 + 0.3 =
            // 0.5.
            return Math.Abs(target.Temperature - current.Temperature) +
                   AIR_RESIDUAL_HUMIDITY_SCALE * Math.Abs(target.HumidityRatio - current.HumidityRatio);
        }

        /// <summary>
        /// Compares each volume's air inlet with the previous volume's air outlet. With a single
        /// volume there is no pair, all values stay zero, and the run converges on the first sweep.
        /// </summary>
        private AirConvergenceState ComputeAirConvergenceState()
        {
            var convergenceState = new AirConvergenceState();
            for (int i = 1; i < this.FiniteVolumes.Length; i++)
            {
                var airInletFluidState = this.FiniteVolumes[i - 1].AirOutlet;
                var airOutletFluidState = this.FiniteVolumes[i].AirInlet;
                var temperatureError = Math.Abs(airInletFluidState.Temperature - airOutletFluidState.Temperature);
                var humidityRatioError = Math.Abs(airInletFluidState.HumidityRatio - airOutletFluidState.HumidityRatio);

                convergenceState.TotalResidual += this.ComputeAirInletResidual(airOutletFluidState, airInletFluidState);
                convergenceState.MaxTemperatureError = Math.Max(convergenceState.MaxTemperatureError, temperatureError);
                convergenceState.MaxHumidityRatioError = Math.Max(convergenceState.MaxHumidityRatioError, humidityRatioError);
            }

            return convergenceState;
        }

        /// <summary>
        /// Both the largest temperature gap and the largest humidity gap must be within tolerance;
        /// the summed residual only drives damping.
        /// </summary>
        private bool IsAirConverged(AirConvergenceState convergenceState)
        {
            return convergenceState.MaxTemperatureError <= AIR_TEMPERATURE_CONVERGENCE_TOLERANCE &&
                   convergenceState.MaxHumidityRatioError <= AIR_HUMIDITY_RATIO_CONVERGENCE_TOLERANCE;
        }

        /// <summary>
        /// Relaxation is 0.6 before sweep 30, 0.35 from 30 to 59, and 0.2 from 60 onward.
        /// </summary>
        private double GetCounterFallbackAirRelaxation(int iteration)
        {
            if (iteration >= 60)
            {
                return 0.2;
            }

            if (iteration >= 30)
            {
                return 0.35;
            }

            return 0.6;
        }

        /// <summary>
        /// Moves temperature and humidity ratio a fraction of the way toward the target and
        /// rebuilds the state at the target pressure. For example, from 40 toward 42 with
        /// relaxation 0.35 the result is 40.7.
        /// </summary>
        private ExternalFluidState GetRelaxedAirInlet(ExternalFluidState current, ExternalFluidState target, double relaxation)
        {
            if (relaxation >= 1)
            {
                return new ExternalFluidState(target);
            }

            var temperature = current.Temperature + relaxation * (target.Temperature - current.Temperature);
            var humidityRatio = current.HumidityRatio + relaxation * (target.HumidityRatio - current.HumidityRatio);
            return ExternalFluid.GetStateFromTemperature(temperature, humidityRatio, target.Pressure);
        }

        /// <summary>
        /// Rebuilds the mean air and refrigerant states from the volume's current inlet and outlet
        /// guesses, then solves the volume. It then splits off an inlet superheat zone, an outlet
        /// subcooling zone, or both, and solves the volume again when its inlet state changes.
        /// </summary>
        private void ComputeCondensationVolumeInCurrentState(int i)
        {
            // AIR STATE
            var avgTemp = (this.FiniteVolumes[i].AirInlet.Temperature + this.FiniteVolumes[i].AirOutlet.Temperature) / 2;
            var avgHumRatio = (this.FiniteVolumes[i].AirInlet.HumidityRatio + this.FiniteVolumes[i].AirOutlet.HumidityRatio) / 2;
            var avgPressure = (this.FiniteVolumes[i].AirInlet.Pressure + this.FiniteVolumes[i].AirOutlet.Pressure) / 2;
            this.FiniteVolumes[i].AirAverage = this.ExternalFluid.GetStateFromTemperature(avgTemp, avgHumRatio, avgPressure);


            // REFRIGERANT STATE
            var avgRefrPress = (this.FiniteVolumes[i].FluidInlet.Pressure + this.FiniteVolumes[i].FluidOutlet.Pressure) / 2;
            // A monophase volume is classed by inlet quality: 1e-4 or below is subcooled, 0.9999
            // or above is superheated. In between, it is subcooled unless the inlet is hotter than
            // the saturation temperature.
            if (this.FiniteVolumes[i].IsMonophaseOnly)
            {
                this.FiniteVolumes[i].AreaFraction = 1;
                var avgRefrTemp = (this.FiniteVolumes[i].FluidInlet.Temperature + this.FiniteVolumes[i].FluidOutlet.Temperature) / 2;
                this.FiniteVolumes[i].FluidAverage = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressTemp(avgRefrPress, avgRefrTemp);
                if (this.FiniteVolumes[i].FluidInlet.Quality <= MONOPHASE_QUALITY_TOLERANCE)
                {
                    this.FiniteVolumes[i].MonophaseType = MonophaseType.Subcooling;
                }
                else if (this.FiniteVolumes[i].FluidInlet.Quality >= 0.9999)
                {
                    this.FiniteVolumes[i].MonophaseType = MonophaseType.Superheating;
                }
                else
                {
                    if (this.FiniteVolumes[i].FluidInlet.Temperature > this.FiniteVolumes[i].FluidInlet.VaporTemperature)
                    {
                        this.FiniteVolumes[i].MonophaseType = MonophaseType.Superheating;
                    }
                    else
                    {
                        this.FiniteVolumes[i].MonophaseType = MonophaseType.Subcooling;
                    }
                }
            }
            else
            {
                // A two-phase volume takes its mean state at the mean of inlet and outlet quality.
                this.FiniteVolumes[i].MonophaseType = MonophaseType.Undefined;
                var avgQuality = (this.FiniteVolumes[i].FluidInlet.Quality + this.FiniteVolumes[i].FluidOutlet.Quality) / 2;
                this.FiniteVolumes[i].FluidAverage = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(avgRefrPress, avgQuality);
            }

            this.FiniteVolumes[i].Clear();
            this.ComputeFiniteVolume(this.FiniteVolumes[i]);

            #region Super Heat Case
            // Sensible heat needed to bring the inlet vapor down to saturation. For example, 10 K
            // of superheat, a flow of 0.01 and a specific heat of 1000 give 100.
            var SuperHeatCapacity = (this.FiniteVolumes[i].FluidInlet.Temperature - this.FiniteVolumes[i].FluidInlet.VaporTemperature) * this.FiniteVolumes[i].MassFlowRateInternal * this.FiniteVolumes[i].FluidAverage.SpecificHeat;

            // A zone is considered only when the boundary has superheat, the inlet is still vapor,
            // and the volume exchanges more than the superheat needs.
            if (SuperHeating > 0 &&
                AlvaNix.Utils.AreSimilar(FiniteVolumes[i].FluidInlet.Quality, 1, 1e-5) &&
                FiniteVolumes[i].Capacity > SuperHeatCapacity)
            {
                // Dividing by capacity per external area gives the area the superheat needs. The
                // resulting fraction equals SuperHeatCapacity/|Capacity|; for example, 100 out of
                // 400 gives 0.25.
                double maxVolumeCapacity = Math.Abs(FiniteVolumes[i].Capacity) / FiniteVolumes[i].AreaExchangeExternal;

                double externalZoneHFlux = SuperHeatCapacity / maxVolumeCapacity;
                var superHeatAreaFraction = Math.Min(1, externalZoneHFlux / FiniteVolumes[i].AreaExchangeExternal);
                if (superHeatAreaFraction > MINIMUM_ZONE_AREA_FRACTION && superHeatAreaFraction < 0.98)
                {
                    // The two-phase part keeps the remaining share of the area. The new inlet
                    // zone's results are scaled by the superheat share, its superheat is measured
                    // from its own inlet, and the two-phase part restarts from saturated vapor.
                    this.FiniteVolumes[i].AreaFraction = 1 - superHeatAreaFraction;
                    this.FiniteVolumes[i].SetCondSuperHeatZone();
                    this.FiniteVolumes[i].InletMonophaseZone.ScaleZoneExtensiveResults(superHeatAreaFraction);
                    this.FiniteVolumes[i].InletMonophaseZone.SuperHeating = FiniteVolumes[i].InletMonophaseZone.FluidInlet.Temperature - FiniteVolumes[i].InletMonophaseZone.FluidInlet.VaporTemperature;
                    this.FiniteVolumes[i].SuperHeating = 0;
                    this.FiniteVolumes[i].FluidInlet = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(this.condensingPress, 1);
                    // The zone hands saturated vapor to the two-phase part, so its outlet is a
                    // copy of the new two-phase inlet.
                    this.FiniteVolumes[i].InletMonophaseZone.FluidOutlet = new InternalFluidState(FiniteVolumes[i].FluidInlet);

                    var avgRefrQuality = (this.FiniteVolumes[i].FluidInlet.Quality + this.FiniteVolumes[i].FluidOutlet.Quality) / 2;
                    this.FiniteVolumes[i].FluidAverage = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(avgRefrPress, avgRefrQuality);

                    this.ComputeFiniteVolume(this.FiniteVolumes[i]);

                } // La zona superheat č troppo piccola anche per il sottoraffreddamento (massimo sarebbe 97.8%), uso tutto con la biphase
                else if (superHeatAreaFraction <= MINIMUM_ZONE_AREA_FRACTION) // La regione di superheat č troppo piccola devo azzerarla, nell'ipotesi errata di essere sottoraffreddato. 
                {
                    // The superheat is dropped: the inlet is reset to saturated vapor and the
                    // whole area is solved as two-phase.
                    this.FiniteVolumes[i].AreaFraction = 1;
                    this.FiniteVolumes[i].MonophaseType = MonophaseType.Undefined;

                    this.FiniteVolumes[i].ClearInletMonophaseZone();

                    this.FiniteVolumes[i].FluidInlet = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(this.condensingPress, 1);
                    var avgRefrQuality = (this.FiniteVolumes[i].FluidInlet.Quality + this.FiniteVolumes[i].FluidOutlet.Quality) / 2;
                    this.FiniteVolumes[i].FluidAverage = ((BiphaseInternalFluid)this.InternalFluid).GetStateFromPressQuality(avgRefrPress, avgRefrQuality);

                    this.ComputeFiniteVolume(this.FiniteVolumes[i]);

                }
                else
                {
                    // Reached when the superheat would cover 98% of the area or more; the zone is
                    // cleared and the first solve is kept.
                    this.FiniteVolumes[i].ClearInletMonophaseZone();
                }
            }
            else
            {
                this.FiniteVolumes[i].ClearInletMonophaseZone();
            }
            #endregion

            #region Subcooling Case
            // Checked for two-phase volumes whose refrigerant leaves fully condensed, because the
            // remaining capacity can then subcool the liquid.
            if (AlvaNix.Utils.AreSimilar(this.FiniteVolumes[i].FluidOutlet.Quality, 0, 1e-5) && !this.FiniteVolumes[i].IsMonophaseOnly)
            {
                // Latent heat released between inlet and outlet quality, compared with the
                // capacity left after any superheat zone.
                var subCoolingCapacity = (this.FiniteVolumes[i].FluidInlet.Quality - this.FiniteVolumes[i].FluidOutlet.Quality) * this.FiniteVolumes[i].MassFlowRateInternal * this.FiniteVolumes[i].FluidAverage.VaporLatentHeat;
                var condensingCapacity = this.FiniteVolumes[i].Capacity - (this.FiniteVolumes[i].InletMonophaseZone?.Capacity ?? 0);
                if (Math.Abs(subCoolingCapacity) < Math.Abs(condensingCapacity)) //solo in questo caso č necessario correggere
                {
                    double maxbiphaseCapacity = Math.Abs(condensingCapacity) / FiniteVolumes[i].AreaExchangeExternal;

                    double externalZoneHFlux = subCoolingCapacity / maxbiphaseCapacity;
                    // The two-phase area shrinks by the latent share of the condensing capacity.
                    // For example, 300 against 400 gives 0.75. It multiplies any earlier superheat
                    // split, so 0.75 after a 0.75 split leaves 0.5625.
                    var newAreaFraction = Math.Min(1, externalZoneHFlux / FiniteVolumes[i].AreaExchangeExternal);
                    this.FiniteVolumes[i].AreaFraction *= newAreaFraction;
                    this.FiniteVolumes[i].ScaleZoneExtensiveResults(newAreaFraction);
                    this.FiniteVolumes[i].SetCondSubCoolZone();
                    // Only the new outlet zone is solved here; the two-phase results were scaled
                    // in place just above.
                    this.ComputeFiniteVolume(this.FiniteVolumes[i].OutletMonophaseZone);
                }
            }
            else
            {
                // Any outlet subcooling zone left from an earlier solve is removed, including for
                // monophase volumes.
                this.FiniteVolumes[i].ClearOutletMonophaseZone();
            }
            #endregion
        }

        /// <summary>
        /// Results of one counterflow sweep: the summed weighted residual and the largest
        /// temperature and humidity gaps between neighbouring volumes, all starting at zero.
        /// </summary>
        private sealed class AirConvergenceState
        {
            internal double TotalResidual { get; set; }
            internal double MaxTemperatureError { get; set; }
            internal double MaxHumidityRatioError { get; set; }
        }
    }
}
