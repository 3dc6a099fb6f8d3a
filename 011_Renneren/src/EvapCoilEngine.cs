/*
 * Models an evaporator coil as a chain of finite volumes: air runs from volume 0 to the last one,
 * and the refrigerant runs the same way (parallel) or the reverse way (counter). The constructor
 * sizes one whole-coil volume to seed per-volume air and refrigerant states. Solve then sweeps the
 * volumes until the refrigerant states match, with a relaxed counter-flow fallback if they don't.
 * The overrides handle the two-phase and superheated refrigerant side inside each volume, and they
 * pass the outlet quality guess along through the shared qualityOut field. EvapPressureDropSolver
 * then sizes the circuit, header, connection and capillary pressure drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;

namespace Renneren
{
    /// <summary>
    /// Evaporating coil engine. Each volume can hold a two-phase zone and, when its outlet reaches
    /// saturated vapour, a superheated outlet zone.
    /// </summary>
    public sealed class EvapCoilEngine : BiCoilEngine
    {
        /// <summary>
        /// Largest air inlet temperature mismatch between neighbouring volumes that the
        /// counter-flow fallback accepts as converged.
        /// </summary>
        private const double FALLBACK_AIR_TEMPERATURE_TOLERANCE = 0.05;
        /// <summary>
        /// Largest air humidity ratio mismatch between neighbouring volumes that the counter-flow
        /// fallback accepts as converged.
        /// </summary>
        private const double FALLBACK_AIR_HUMIDITY_RATIO_TOLERANCE = 2e-5;

        /// <summary>
        /// Built and run by SetPressureDropToOutput; it holds the last header, connection and
        /// capillary results.
        /// </summary>
        private EvapPressureDropSolver PressureDropSolver { get; set; }
        /// <summary>
        /// Refrigerant quality entering the coil: zero for a pumped evaporator, otherwise from the
        /// condensing-side state. The counter-flow fallback reuses it as the fixed inlet quality.
        /// </summary>
        private double InletQuality { get; }
        /// <summary>
        /// When true, inlet quality is zero, header inlet and outlet states are passed to the
        /// pressure-drop solver, and capillaries are not sized.
        /// </summary>
        private bool IsPumpedEvaporator { get; }

        public EvapCoilEngine(ThermoInputs inputs, int volumesCount, bool isFine = false)
            : base(inputs, volumesCount, isFine)
        {
            // Per-volume flow rates and areas below split the coil evenly, so each of the
            // volumesCount volumes gets an equal share of fin, outer tube and inner tube area.
            IsPumpedEvaporator = inputs.IsPumpedEvaporator;
            var flowAir = inputs.ExternalDryMassFlowrate;
            var flowRef = InternalMassFlowRate;
            var afins = Geometry.AreaFins / volumesCount;
            var atubes = Geometry.AreaTubes / volumesCount;
            var atubesi = Geometry.AreaTubesInner / volumesCount;

            var inletAir = ExternalFluid.GetStateFromTemperature(inputs.ExternalInletTemperature,
                inputs.ExternalInletHumidityRatio, inputs.ExternalInletPressure);
            // A pumped evaporator gets liquid at zero quality; otherwise the inlet quality comes
            // from the evaporating pressure, condensing pressure and subcooling.
            var inletQuality = inputs.IsPumpedEvaporator
                ? 0.0
                : ((BiphaseInternalFluid)InternalFluid).CalculateInletQuality(inputs.InternalEvaporatingPressure,
                    inputs.InternalCondensingPressure, inputs.InternalSubcooling);
            InletQuality = inletQuality;
            var inletFluid = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(inputs.InternalEvaporatingPressure, inletQuality);

            // A single volume spanning the whole coil is solved once, only to estimate the overall
            // air and refrigerant changes used to seed the real volumes.
            var firstVolume = new FiniteVolume(0, ProcessType.Evaporation, MonophaseType.Undefined,
                InternalFluid.Category, ExternalFluid, inletAir, InternalFluid, inletFluid,
                Geometry.AreaFins, Geometry.AreaTubes, Geometry.AreaTubesInner, inputs.ExternalDryMassFlowrate,
                inputs.InternalMassFlowrate, Geometry.FinnedLength);
            ComputeFiniteVolume(firstVolume);

            // Even per-volume steps of the whole-coil changes. Example: with 4 volumes, a 10 K air
            // drop gives tempSplit 2.5, so volume 2 starts at inlet temperature minus 5.
            var tempSplit = (firstVolume.AirInlet.Temperature - firstVolume.AirOutlet.Temperature) /
                            volumesCount;
            var humSplit = (firstVolume.AirInlet.HumidityRatio - firstVolume.AirOutlet.HumidityRatio) /
                               volumesCount;
            // Quality rises through an evaporator, so qSplit is negative. Example: inlet quality
            // 0.2, outlet 0.6 and 4 volumes give qSplit -0.1, so subtracting it raises the quality
            // volume by volume.
            var qSplit = (firstVolume.FluidInlet.Quality - firstVolume.FluidOutlet.Quality) / volumesCount;
            // Each volume is credited with an equal share of the whole-coil refrigerant pressure
            // drop.
            var pSplit = firstVolume.InternalPressureDrop / volumesCount;
            // Air states are seeded in the air flow order, and each volume's refrigerant inlet is
            // seeded with the quality it would have at its place along the refrigerant path.
            for (var i = 0; i < volumesCount; i++)
            {
                inletAir =
                    ExternalFluid.GetStateFromTemperature(inputs.ExternalInletTemperature - tempSplit * i,
                        inputs.ExternalInletHumidityRatio - humSplit * i,
                        inputs.ExternalInletPressure);
                switch (Geometry.FlowDirection)
                {
                    // Parallel: volume i's inlet quality grows with i. Example from above: volume
                    // 2 starts at 0.2 + 0.2 = 0.4.
                    case FlowDirectionType.Parallel:
                        inletFluid = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(
                            inputs.InternalEvaporatingPressure + pSplit * (volumesCount - i - 1),
                            inletQuality - qSplit * i);
                        break;
                    // Counter: the refrigerant enters at the last volume, so volume N-1 gets the
                    // coil inlet quality and volume 0 the most evaporated one. Example: N = 4,
                    // volume 0 gets 0.2 + 0.3 = 0.5.
                    case FlowDirectionType.Counter:
                        inletFluid = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(
                            inputs.InternalEvaporatingPressure + pSplit * (volumesCount - i - 1),
                            inletQuality - qSplit * (volumesCount - i - 1));
                        break;
                    case FlowDirectionType.Undefined:
                    case FlowDirectionType.Cross:
                    default:
                        throw new NotImplementedException("Type of flow not implemented");
                }

                // Per-volume objects use the divided areas and are numbered from 1, since index 0
                // was used by the whole-coil volume.
                FiniteVolumes[i] = new FiniteVolume(i + 1, ProcessType.Evaporation, MonophaseType.Undefined,
                    InternalFluid.Category, ExternalFluid, inletAir, InternalFluid, inletFluid,
                    afins, atubes, atubesi, flowAir, flowRef, Geometry.FinnedLength);
            }
        }

        /// <summary>
        /// Gauss-Seidel style sweeps in air order. Air inlets always come from the previous
        /// volume's outlet, and refrigerant inlets come from the upstream neighbour. The sweeps
        /// repeat until the counter-flow refrigerant residuals fall under tolerance, or MAX_ITER is
        /// reached.
        /// </summary>
        public override ThermoOutputs Solve()
        {
            // Start values above any tolerance, so the error message has values even if no sweep
            // runs.
            var refQualityError = 10.0;
            var refTemperatureError = 10.0;
            var iter = 0;
            var convergent = false;
            for (iter = 0; iter < MAX_ITER; iter++)
            {
                // Residuals are summed from scratch each sweep.
                refQualityError = 0.0;
                refTemperatureError = 0.0;
                for (var i = 0; i < FiniteVolumes.Count(); i++)
                {
                    if (i != 0)
                    {
                        // A copy of the previous outlet is taken, so later changes to the upstream
                        // volume do not alias this inlet.
                        FiniteVolumes[i].AirInlet = new ExternalFluidState(FiniteVolumes[i - 1].AirOutlet);
                    }

                    switch (Geometry.FlowDirection)
                    {
                        case FlowDirectionType.Parallel:
                            if (i != 0)
                            {
                                FiniteVolumes[i].FluidInlet = new InternalFluidState(FiniteVolumes[i - 1].FluidOutlet);
                            }
                            else
                            {
                                // The refrigerant entry volume is raised to the evaporation
                                // pressure plus the sum of all current volume drops, keeping its
                                // own current quality, so the coil exit lands near
                                // evaporationPress.
                                var propertyDrop = FiniteVolumes.Sum(v => v.InternalPressureDrop);
                                FiniteVolumes[i].FluidInlet =
                                    ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(evaporationPress + propertyDrop,
                                        FiniteVolumes[i].FluidInlet.Quality);
                            }

                            break;
                        case FlowDirectionType.Counter:
                            // In counter flow the refrigerant enters at the last volume, so every
                            // other volume takes its inlet from volume i+1, which this sweep has
                            // not yet recomputed.
                            if (i != FiniteVolumes.Count() - 1)
                            {
                                FiniteVolumes[i].FluidInlet = new InternalFluidState(FiniteVolumes[i + 1].FluidOutlet);
                            }
                            else
                            {
                                var propertyDrop = FiniteVolumes.Sum(v => v.InternalPressureDrop);
                                FiniteVolumes[i].FluidInlet =
                                    ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(evaporationPress + propertyDrop,
                                        FiniteVolumes[i].FluidInlet.Quality);
                            }

                            break;
                        case FlowDirectionType.Undefined:
                        case FlowDirectionType.Cross:
                        default:
                            throw new NotImplementedException("Type of flow not implemented");
                    }

                    // The residual is only measured in counter flow and for i > 0: volume i-1 took
                    // its inlet from volume i's outlet before volume i was recomputed, so the gap
                    // shows how far the lagged coupling is from consistent.
                    ComputeEvaporationVolumeInCurrentState(i);
                    if (Geometry.FlowDirection != FlowDirectionType.Counter || i <= 0)
                    {
                        continue;
                    }

                    // Volumes with superheated vapour leaving are compared by temperature, because
                    // quality stays at 1 there. Two-phase volumes are compared by quality.
                    if (FiniteVolumes[i].IsMonophaseOnly || FiniteVolumes[i].OutletMonophaseZone != null)
                    {
                        refTemperatureError += Math.Abs(FiniteVolumes[i - 1].FluidInlet.Temperature -
                                                        FiniteVolumes[i].FluidOutlet.Temperature);
                    }
                    else
                    {
                        refQualityError += Math.Abs(FiniteVolumes[i - 1].FluidInlet.Quality -
                                                    FiniteVolumes[i].FluidOutlet.Quality);
                    }
                }

                // Check Convergence
                if (refQualityError > OUTLET_QUALITY_TOLERANCE || refTemperatureError > 0.5)
                {
                    continue;
                }

                if (Geometry.FlowDirection == FlowDirectionType.Parallel && iter < 3)
                {
                    continue;
                }

                convergent = true;
                break;
            }

            // Non-convergence is first retried with the counter-flow fallback. It returns false
            // for parallel flow, which then throws with the last residuals.
            if (!convergent)
            {
                if (TrySolveCounterRefrigerantPrimaryFallback(out var fallbackResults))
                {
                    return fallbackResults;
                }

                throw new Exception("Core not convergent: " +
                                    $"quality residual {refQualityError:G17}, " +
                                    $"temperature residual {refTemperatureError:G17}, " +
                                    $"mass flow {InternalMassFlowRate:G17} kg/s.");
            }

            return ToThermoOutputs();
        }

        /// <summary>
        /// Counter-flow fallback that flips the coupling. Each pass sweeps the refrigerant backward
        /// from the last volume, so every refrigerant inlet comes from an already-updated outlet.
        /// The air inlets are then moved toward the upstream outlets with under-relaxation. It
        /// succeeds when the air mismatches are within the fallback tolerances, and gives up after
        /// MAX_ITER passes.
        /// </summary>
        private bool TrySolveCounterRefrigerantPrimaryFallback(out ThermoOutputs outputs)
        {
            outputs = null;
            if (Geometry.FlowDirection != FlowDirectionType.Counter)
            {
                return false;
            }

            for (var relaxationPass = 0; relaxationPass < MAX_ITER; relaxationPass++)
            {
                for (var backwardIndex = FiniteVolumes.Length - 1; backwardIndex >= 0; backwardIndex--)
                {
                    // The refrigerant entry volume gets the fixed InletQuality at the evaporation
                    // pressure plus the total volume drop. Solve, by contrast, keeps the volume's
                    // current quality.
                    if (backwardIndex == FiniteVolumes.Length - 1)
                    {
                        var propertyDrop = FiniteVolumes.Sum(v => v.InternalPressureDrop);
                        FiniteVolumes[backwardIndex].FluidInlet =
                            ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(evaporationPress + propertyDrop, InletQuality);
                    }
                    else
                    {
                        FiniteVolumes[backwardIndex].FluidInlet =
                            new InternalFluidState(FiniteVolumes[backwardIndex + 1].FluidOutlet);
                    }

                    // Air inlets are left untouched during the backward sweep; they are reconciled
                    // in the mismatch and relaxation steps below.
                    ComputeEvaporationVolumeInCurrentState(backwardIndex);
                }

                // Mismatches are the largest gap over all neighbour pairs, not a sum, so a single
                // bad pair blocks acceptance.
                var tempMismatch = 0.0;
                var humidityMismatch = 0.0;
                for (var index = 1; index < FiniteVolumes.Length; index++)
                {
                    var inlet = FiniteVolumes[index].AirInlet;
                    var incoming = FiniteVolumes[index - 1].AirOutlet;
                    tempMismatch = Math.Max(tempMismatch, Math.Abs(incoming.Temperature - inlet.Temperature));
                    humidityMismatch = Math.Max(humidityMismatch, Math.Abs(incoming.HumidityRatio - inlet.HumidityRatio));
                }

                if (tempMismatch <= FALLBACK_AIR_TEMPERATURE_TOLERANCE &&
                    humidityMismatch <= FALLBACK_AIR_HUMIDITY_RATIO_TOLERANCE)
                {
                    outputs = ToThermoOutputs();
                    return true;
                }

                // Lagging air inlet update under-relaxation, stronger in later passes.
                var relax = relaxationPass >= 60 ? 0.2 : relaxationPass >= 30 ? 0.35 : 0.6;
                for (var index = 1; index < FiniteVolumes.Length; index++)
                {
                    var inlet = FiniteVolumes[index].AirInlet;
                    var incoming = FiniteVolumes[index - 1].AirOutlet;
                    var damped = inlet.Temperature + relax * (incoming.Temperature - inlet.Temperature);
                    var dampedHum = inlet.HumidityRatio + relax * (incoming.HumidityRatio - inlet.HumidityRatio);
                    // The pressure comes from the upstream outlet without relaxation; only
                    // temperature and humidity ratio are damped.
                    FiniteVolumes[index].AirInlet =
                        ExternalFluid.GetStateFromTemperature(damped, dampedHum, incoming.Pressure);
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves one volume from its current inlet and outlet states. The average states are
        /// rebuilt from the previous outlets before the volume is cleared and recomputed.
        /// Afterwards an outlet at saturated vapour either splits the volume into two-phase and
        /// superheated zones or clears any earlier superheat zone.
        /// </summary>
        private void ComputeEvaporationVolumeInCurrentState(int i)
        {
            var volume = FiniteVolumes[i];
            // Inlet -> Outlet Process
            var averageTemperature = (volume.AirInlet.Temperature + volume.AirOutlet.Temperature) / 2.0;
            var averageMoistureRatio = (volume.AirInlet.HumidityRatio + volume.AirOutlet.HumidityRatio) / 2.0;
            var averagePressure = (volume.AirInlet.Pressure + volume.AirOutlet.Pressure) / 2.0;
            // The air average is the arithmetic mean of inlet and outlet temperature, humidity
            // ratio and pressure, and is used as the property state for the next computation.
            volume.AirAverage = ExternalFluid.GetStateFromTemperature(averageTemperature,
                averageMoistureRatio, averagePressure);

            var averagePres = (volume.FluidInlet.Pressure + volume.FluidOutlet.Pressure) / 2.0;
            if (volume.IsMonophaseOnly)
            {
                // A single-phase volume uses its whole area. Its average refrigerant state comes
                // from the mean pressure and temperature, because quality is not meaningful there.
                volume.AreaFraction = 1;
                var averageTemp = (volume.FluidInlet.Temperature + volume.FluidOutlet.Temperature) / 2.0;
                volume.FluidAverage = InternalFluid.GetStateFromPressTemp(averagePres, averageTemp);
            }
            else
            {
                var averageQuality = (volume.FluidInlet.Quality + volume.FluidOutlet.Quality) / 2.0;
                volume.FluidAverage = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(averagePres, averageQuality);
            }

            // Clearing before ComputeFiniteVolume drops results from the previous pass while
            // keeping the averages just set.
            volume.Clear();
            ComputeFiniteVolume(volume);

            // If exit quality reaches saturated vapour then split between two phase and superheated zones
            if (volume.FluidOutlet.Quality.AreSimilar(1.0, 1e-5) && !volume.IsMonophaseOnly)
            {
                // Capacity the two-phase part can actually absorb: remaining quality times mass
                // flow times latent heat.
                var calculatedCapacity = (volume.FluidOutlet.Quality - volume.FluidInlet.Quality) *
                                         volume.MassFlowRateInternal *
                                         volume.FluidAverage.VaporLatentHeat;
                // Only if the full volume capacity exceeds that amount is the rest given to a
                // superheated zone.
                if (Math.Abs(calculatedCapacity) < Math.Abs(volume.Capacity))
                {
                    // Capacity per unit external area; dividing the two-phase capacity by it gives
                    // the area the two-phase part needs. Example: Q 1000 W over 2 m² gives 500
                    // W/m². A 600 W two-phase share then needs 1.2 m², so the area fraction is
                    // 0.6.
                    var totalResistanceRightPhase = Math.Abs(volume.Capacity) / volume.AreaExchangeExternal;
                    var totalResistanceLeftPhase = calculatedCapacity / totalResistanceRightPhase;
                    var areaFraction = Math.Min(1.0, totalResistanceLeftPhase / volume.AreaExchangeExternal);
                    volume.AreaFraction = areaFraction;
                    // Results are scaled to the two-phase fraction before the superheat zone is
                    // created and solved on the remaining area.
                    volume.ScaleZoneExtensiveResults(areaFraction);
                    volume.SetEvapSuperHeatZone();
                    ComputeFiniteVolume(volume.OutletMonophaseZone);
                }
            }
            else
            {
                // Otherwise any superheat zone from an earlier pass is removed, so the volume
                // capacity is not double counted.
                volume.ClearOutletMonophaseZone();
            }
        }

        /// <summary>
        /// Two-phase tube-side model. It builds the average state from the guessed qualityOut,
        /// computes circuit-scaled tube and bend pressure drops, moves the average and outlet
        /// states to the dropped pressures, then blends Shah Nusselt values at inlet and outlet
        /// into the internal heat transfer coefficient.
        /// </summary>
        internal override void ComputeTubesSideHeatTransferCoeff(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                base.ComputeTubesSideHeatTransferCoeff(volume);
                return;
            }

            // Without a two-phase fluid model the two-phase coefficients are left unchanged.
            if (!(InternalFluid is BiphaseInternalFluid biphaseInternalFluid))
            {
                return;
            }

            volume.FluidAverage = biphaseInternalFluid.GetStateFromPressQuality(
                volume.FluidInlet.Pressure, (qualityOut + volume.FluidInlet.Quality) / 2);

            // Capacity implied by the guessed outlet quality; it feeds the massFlux value below.
            var capacity = (qualityOut - volume.FluidInlet.Quality) *
                           volume.MassFlowRateInternal *
                           volume.FluidAverage.VaporLatentHeat;

            var massFlowRatePerCircuit = volume.MassFlowRateInternal / Geometry.Circuit.TotalCircuitsCount;
            // Correction for discretisation: the drop is divided by volumes per row. Example: 6
            // volumes over 3 rows give 2, halving each volume's share, because each volume already
            // covers a fraction of the finned length.
            var smallerCircuitCorrection = 1.0;
            if (FiniteVolumes.Count() != 0)
            {
                smallerCircuitCorrection =
                    (double)FiniteVolumes.Count() / Geometry.RowsCount;
            }
            // Tube length per volume is the volume's finned length times Type1CircuitTubesCount
            // divided by the row count, with per-circuit mass flow.
            volume.TubesPressureDrop = Correlations.ComputePressDropTubeMullerSteinhagenHeck(volume.FluidInlet,
                massFlowRatePerCircuit,
                volume.FluidAverage.Quality, Geometry.Tube.ID,
                volume.FinnedLength * Geometry.Circuit.Type1CircuitTubesCount / Geometry.RowsCount) / smallerCircuitCorrection;
            // One bend fewer than tubes per circuit, spread over the rows, with a bend radius of
            // half the row pitch.
            volume.BendsPressureDrop = Correlations.CalculateTwoPhaseBendPressureDrop(volume.FluidInlet,
                massFlowRatePerCircuit,
                volume.FluidAverage.Quality, Geometry.Tube.ID,
                Geometry.RowsPitch / 2) * (Geometry.Circuit.Type1CircuitTubesCount - 1) / Geometry.RowsCount / smallerCircuitCorrection;
            volume.LegsPressureDrop = 0;
            // Guard against a drop that would push the outlet pressure below zero.
            if (volume.InternalPressureDrop > volume.FluidInlet.Pressure)
            {
                throw new ThermoException("PressureDropTooHigh");
            }

            var massFlux = capacity / (volume.AreaTubes * Geometry.Tube.ID / Geometry.TubeDc);
            // Average and outlet states are recomputed at the half and full pressure drop, so the
            // saturation temperatures follow the falling pressure.
            volume.FluidAverage = biphaseInternalFluid.GetStateFromPressQuality(
                volume.FluidInlet.Pressure - volume.InternalPressureDrop / 2.0,
                (qualityOut + volume.FluidInlet.Quality) / 2);
            volume.FluidOutlet = biphaseInternalFluid.GetStateFromPressQuality(
                volume.FluidInlet.Pressure - volume.InternalPressureDrop,
                qualityOut);
            var nussIn = Correlations.ComputeNusseltShah2022(true, InternalFluid.Type == InternalFluidType.CO2,
                volume.FluidInlet, massFlux,
                massFlowRatePerCircuit, Geometry.Tube.ID);
            var nussOut = Correlations.ComputeNusseltShah2022(true, InternalFluid.Type == InternalFluidType.CO2,
                volume.FluidOutlet, massFlux,
                massFlowRatePerCircuit, Geometry.Tube.ID);
            double nussTransition;
            // Above quality 0.9 the outlet Nusselt is blended with a single-phase vapour
            // correlation. The weight f is 1 at 0.9 and 0 at 1.0. Example: at 0.95, f = 0.5 and
            // the two count equally.
            if (qualityOut > 0.9) // Transition between within two-phase and pure vapour
            {
                volume.VelocityVaporInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal,
                    volume.FluidAverage.VaporDensity, Geometry.Circuit.TotalCircuitsCount);
                (var nussDet,
                    volume.InternalFlowType) = Correlations.ComputeNusselt(Geometry.Tube.ID,
                    volume.VelocityVaporInternal, volume.FluidOutlet.VaporDensity,
                    volume.FluidOutlet.VaporDynamicViscosity, volume.FluidOutlet.VaporSpecificHeat,
                    volume.FluidOutlet.VaporThermalConductivity, volume.FinnedLength, Geometry.Tube.Rugosity);
                var f = (1 - qualityOut) / 0.1;
                nussTransition = f * nussOut + (1 - f) * nussDet;
            }
            else
            {
                nussTransition = nussOut;
            }

            // The volume Nusselt is the mean of the inlet value and the blended outlet value. The
            // coefficient uses the liquid thermal conductivity.
            volume.Nusselt = 0.5 * (nussIn + nussTransition);
            volume.InternalHeatTransfCoeff = Correlations.ComputeInternalHeatTransfCoeff(volume.Nusselt,
                volume.FluidAverage.LiquidThermalConductivity, Geometry.Tube.ID);
        }

        /// <summary>
        /// Turns the volume capacity into an outlet state. A single-phase volume gets a superheated
        /// outlet temperature. A two-phase volume gets its outlet quality from the capacity not
        /// taken by the superheat zone, and that quality is also stored in qualityOut.
        /// </summary>
        internal override void ComputeTubesSideOutput(FiniteVolume volume)
        {
            //Update outlet enthalpy and temperature
            if (volume.IsMonophaseOnly)
            {
                // Single phase: the outlet temperature comes from capacity, mass flow and specific
                // heat. The state is built at the dropped pressure with quality 1, and the
                // temperature rise is stored as the superheat.
                var newOutputTemp = Correlations.ComputeInternalOutletTemp(volume.MassFlowRateInternal,
                    volume.Capacity,
                    volume.FluidInlet.Temperature,
                    volume.FluidAverage.SpecificHeat);
                volume.FluidOutlet = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressTempQual(
                    volume.FluidInlet.Pressure - volume.InternalPressureDrop,
                    newOutputTemp, 1.0);
                volume.SuperHeating = volume.FluidOutlet.Temperature -
                                      volume.FluidInlet.Temperature;
                volume.VelocityVaporInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal,
                    volume.FluidAverage.VaporDensity, Geometry.Circuit.TotalCircuitsCount);
                // No liquid is present, so the liquid velocity is marked NaN.
                volume.VelocityLiquidInternal = double.NaN;
                return;
            }

            // Capacity of the superheat zone is removed first, so only the two-phase share raises
            // quality.
            var bulkCapacity = volume.Capacity - (volume.OutletMonophaseZone?.Capacity ?? 0.0);

            // Example: inlet quality 0.3, 500 W bulk, 0.01 kg/s and 200000 J/kg latent heat give
            // 0.3 + 0.25 = 0.55. The result is capped at 1.
            qualityOut = Math.Min(1, volume.FluidInlet.Quality + Math.Abs(bulkCapacity) /
                volume.MassFlowRateInternal /
                volume.FluidAverage.VaporLatentHeat);
            volume.FluidOutlet = ((BiphaseInternalFluid)InternalFluid).GetStateFromPressQuality(
                volume.FluidInlet.Pressure - volume.InternalPressureDrop,
                qualityOut);
            volume.VelocityVaporInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal,
                volume.FluidAverage.VaporDensity, Geometry.Circuit.TotalCircuitsCount);
            volume.VelocityLiquidInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal,
                volume.FluidAverage.LiquidDensity, Geometry.Circuit.TotalCircuitsCount);
            volume.TemperatureDropInternal = volume.FluidInlet.Temperature - volume.FluidOutlet.Temperature;
        }

        /// <summary>
        /// Recomputes qualityOut from the latest capacity and reports convergence when it moved
        /// less than OUTLET_QUALITY_TOLERANCE, or when both the old and new values exceed
        /// SATURATED_VAPOR_QUALITY_THRESHOLD.
        /// </summary>
        internal override bool UpdateOutletQualityGuess(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                return base.UpdateOutletQualityGuess(volume);
            }

            var prevQualityOut = qualityOut;
            // Unlike ComputeTubesSideOutput, this uses the whole volume capacity, including any
            // superheat zone share.
            var newQualityOut = Math.Min(1,
                volume.FluidInlet.Quality +
                Math.Abs(volume.Capacity) / volume.MassFlowRateInternal / volume.FluidAverage.VaporLatentHeat);
            qualityOut = newQualityOut;
            return Math.Abs(newQualityOut - prevQualityOut) < OUTLET_QUALITY_TOLERANCE ||
                   (prevQualityOut > SATURATED_VAPOR_QUALITY_THRESHOLD && newQualityOut > SATURATED_VAPOR_QUALITY_THRESHOLD);
        }

        /// <summary>
        /// Seeds the two-phase outlet quality guess just above the inlet. Example: an inlet at
        /// 0.998 is capped to 1.
        /// </summary>
        internal override void InitializeSpecificInputs(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                base.InitializeSpecificInputs(volume);
                return;
            }

            qualityOut = Math.Min(volume.FluidInlet.Quality + 0.005, 1);
        }

        /// <summary>
        /// Runs a new pressure-drop solver on the average of the first and last volume states and
        /// copies the header, connection and capillary results into the outputs.
        /// </summary>
        internal override void SetPressureDropToOutput(ThermoOutputs outputs)
        {
            var refrigerantState = InternalFluidState.Average(FiniteVolumes.First().FluidAverage,
                FiniteVolumes.Last().FluidAverage);
            InternalFluidState headerInletState = null;
            InternalFluidState headerOutletState = null;
            // Only pumped evaporators pass real header states; otherwise SolvePiping sizes the
            // outlet from vapour properties and skips the inlet header.
            if (IsPumpedEvaporator)
            {
                // The refrigerant entry volume is the first one in parallel flow and the last one
                // in counter flow; the exit volume is the opposite end.
                var inletVolume = Geometry.FlowDirection == FlowDirectionType.Parallel ? FiniteVolumes.First() : FiniteVolumes.Last();
                var outletVolume = Geometry.FlowDirection == FlowDirectionType.Parallel ? FiniteVolumes.Last() : FiniteVolumes.First();
                headerInletState = inletVolume.FluidInlet;
                headerOutletState = outletVolume.FluidOutlet;
            }

            // Evaporation and condensing pressures are divided by 100000 before they reach the
            // solver.
            PressureDropSolver =
                new EvapPressureDropSolver(Geometry, InternalMassFlowRate, evaporationPress / 100000.0, condensingPress / 100000.0);

            // Capillaries are sized only when the evaporator is not pumped.
            PressureDropSolver.Solve(refrigerantState, InletQuality, Geometry.Circuit, Geometry.CapillarsInfo, Geometry.MinCapillarsLength, !IsPumpedEvaporator,
                headerInletState, headerOutletState);

            // Header and connection drops are divided by 1000; the capillary values are copied
            // unchanged.
            outputs.HeadersPressureDrop = PressureDropSolver.HeadersPressureDrop / 1000.0;
            outputs.ConnectionsPressureDrop = PressureDropSolver.ConnectionsPressureDrop / 1000.0;
            outputs.CapillarsPressureDrop = PressureDropSolver.CapillarsPressureDrop;
            outputs.CapillarsOD = PressureDropSolver.CapillarsOD;
            outputs.CapillarsThk = PressureDropSolver.CapillarsThk;
            outputs.CapillarsLength = PressureDropSolver.CapillarsLength;
        }

        /// <summary>
        /// For a two-phase volume the outlet temperature is used as the refrigerant temperature in
        /// the capacity calculation.
        /// </summary>
        internal override double GetInternalTemperatureForCapacity(FiniteVolume volume)
        {
            if (volume.IsMonophaseOnly)
            {
                return base.GetInternalTemperatureForCapacity(volume);
            }

            return volume.FluidOutlet.Temperature;
        }
    }

    /// <summary>
    /// Circuit and piping pressure-drop calculator for an evaporator. Tube and bend drops come from
    /// a per-circuit two-phase flow. Header and connection drops come from single-phase velocity
    /// and Reynolds number. Capillary sizing is delegated to ThermoUtilities.TryOptimizeCapillars.
    /// </summary>
    public class EvapPressureDropSolver
    {
        internal double MassFlowRate { get; }
        internal double RowsPitch { get; }
        internal double RowsCount { get; }
        internal double TubeID { get; }
        internal double TubeLength { get; }
        internal double InletsCount { get; }
        internal double OutletsCount { get; }
        internal double InletsConnCount { get; }
        internal double OutletsConnCount { get; }
        internal double InletHeaderInternalSection { get; }
        internal double InletHeaderID { get; }
        internal double InletHeaderLength { get; }
        internal double InletHeaderRugosity { get; }
        internal double InletConnectionID { get; }
        internal double InletConnectionLength { get; }
        internal double InletConnectionRugosity { get; }
        internal double OutletHeaderInternalSection { get; }
        internal double OutletHeaderID { get; }
        internal double OutletHeaderLength { get; }
        internal double OutletHeaderRugosity { get; }
        internal double OutletConnectionID { get; }
        internal double OutletConnectionLength { get; }
        internal double OutletConnectionRugosity { get; }
        internal double EvaporationPressure { get; }
        internal double CondensationPressure { get; }
        /// <summary>
        /// Candidate circuit layouts, tried in enumeration order by TryOptimizeCircuitNumber.
        /// </summary>
        internal IEnumerable<CircuitCombination> PossibleCircs { get; }
        /// <summary>
        /// Set by ComputeCircuitPressureDrop each time a circuit is evaluated, so the values
        /// reflect the last circuit tried.
        /// </summary>
        internal double TubesPressureDrop { get; private set; }
        internal double BendsPressureDrop { get; private set; }
        internal double HeadersPressureDrop { get; private set; }
        internal double ConnectionsPressureDrop { get; private set; }
        internal double InletHeaderPressureDrop { get; private set; }
        internal double OutletHeaderPressureDrop { get; private set; }
        internal double InletConnectionPressureDrop { get; private set; }
        internal double OutletConnectionPressureDrop { get; private set; }
        internal double CapillarsPressureDrop { get; private set; }
        internal double CapillarsLength { get; private set; }
        internal double CapillarsOD { get; private set; }
        internal double CapillarsThk { get; private set; }
        /// <summary>
        /// Total of tube, bend, header and connection drops. Capillary drop is not included.
        /// </summary>
        internal double TotalPressureDrop => TubesPressureDrop + BendsPressureDrop + HeadersPressureDrop + ConnectionsPressureDrop;

        /// <summary>
        /// Builds the solver from raw inputs. Inner diameters are OD minus twice the wall
        /// thickness, and sections are πd²/4. Connections reuse the header diameter and roughness.
        /// </summary>
        public EvapPressureDropSolver(
            IEnumerable<CircuitCombination> possibleCircs,
            ThermoInputs ti, double evapPress, double condPress)
        {
            // Example: OD 22 and thickness 1 give ID 20 and a section of 100π.
            double ID(double od, double th) => od - 2.0 * th;
            double Area(double id) => Math.PI * id * id / 4.0;

            PossibleCircs = possibleCircs;
            MassFlowRate = ti.InternalMassFlowrate;
            RowsPitch = ti.RowsPitch;
            RowsCount = ti.RowsCount;
            TubeID = ti.TubeOD - 2.0 * ti.TubeThickness;
            TubeLength = ti.FinnedLength;
            InletsCount = ti.InletsCount;
            OutletsCount = ti.OutletsCount;
            InletsConnCount = ti.InletsConnCount;
            OutletsConnCount = ti.OutletsConnCount;
            EvaporationPressure = evapPress;
            CondensationPressure = condPress;

            InletHeaderRugosity = ti.InletHeaderRugosity;
            InletHeaderID = ID(ti.InletHeaderOD, ti.InletHeaderThickness);
            InletHeaderInternalSection = Area(InletHeaderID);
            InletHeaderLength = ti.InletHeaderLength;
            InletConnectionLength = ti.InletConnectionLength;
            InletConnectionID = InletHeaderID;
            InletConnectionRugosity = ti.InletHeaderRugosity;

            OutletHeaderRugosity = ti.OutletHeaderRugosity;
            OutletHeaderID = ID(ti.OutletHeaderOD, ti.OutletHeaderThickness);
            OutletHeaderInternalSection = Area(OutletHeaderID);
            OutletHeaderLength = ti.OutletHeaderLength;
            OutletConnectionLength = ti.OutletConnectionLength;
            OutletConnectionID = OutletHeaderID;
            OutletConnectionRugosity = ti.OutletHeaderRugosity;
        }

        /// <summary>
        /// Builds the solver from an already resolved coil geometry, taking header and connection
        /// values directly from it.
        /// </summary>
        internal EvapPressureDropSolver(
            GeometryCoil geometry, double massFlowRate,
            double evapPress, double condPress)
        {
            PossibleCircs = geometry.PossibleCircs;
            MassFlowRate = massFlowRate;
            RowsPitch = geometry.RowsPitch;
            RowsCount = geometry.RowsCount;
            TubeID = geometry.Tube.ID;
            TubeLength = geometry.Tube.Length;
            EvaporationPressure = evapPress;
            CondensationPressure = condPress;

            InletsCount = geometry.InletsCount;
            OutletsCount = geometry.OutletsCount;
            InletsConnCount = geometry.InletsConnCount;
            OutletsConnCount = geometry.OutletsConnCount;

            InletHeaderInternalSection = geometry.InletHeader.InternalSection;
            InletHeaderID = geometry.InletHeader.ID;
            InletHeaderLength = geometry.InletHeader.Length;
            InletHeaderRugosity = geometry.InletHeader.Rugosity;

            InletConnectionID = geometry.InletConnection.ID;
            InletConnectionLength = geometry.InletConnection.Length;
            InletConnectionRugosity = geometry.InletConnection.Rugosity;

            OutletHeaderInternalSection = geometry.OutletHeader.InternalSection;
            OutletHeaderID = geometry.OutletHeader.ID;
            OutletHeaderLength = geometry.OutletHeader.Length;
            OutletHeaderRugosity = geometry.OutletHeader.Rugosity;

            OutletConnectionID = geometry.OutletConnection.ID;
            OutletConnectionLength = geometry.OutletConnection.Length;
            OutletConnectionRugosity = geometry.OutletConnection.Rugosity;
        }

        /// <summary>
        /// Picks the first candidate circuit whose tube and bend drop is below maxPressDrop and,
        /// when capillaries are used, also succeeds in capillary sizing. If none qualifies, the
        /// last candidate is returned with its capillaries sized anyway, and the method returns
        /// false.
        /// </summary>
        public bool TryOptimizeCircuitNumber(
            (double OD, double thk)[] capillarsInfo, double maxPressDrop,
            double minCapillarsLength,
            double inletQuality, InternalFluidState refrigerantState,
            out CircuitCombination solution, bool hasCapillaries = true)
        {
            var capillarsPressDrop = 0.0;
            foreach (var circuit in PossibleCircs)
            {
                // This call also overwrites TubesPressureDrop and BendsPressureDrop for the
                // circuit being tried.
                capillarsPressDrop = ComputeCircuitPressureDrop(refrigerantState, circuit);
                if (capillarsPressDrop < maxPressDrop)
                {
                    if (!hasCapillaries)
                    {
                        solution = circuit;
                        return true;
                    }
                    // The capillary target drop is the circuit drop divided by 100000, with
                    // lengths searched from minCapillarsLength up to 200 more.
                    if (ThermoUtilities.TryOptimizeCapillars(refrigerantState.FluidType,
                        EvaporationPressure, CondensationPressure,
                        capillarsPressDrop / 100000.0, minCapillarsLength,
                        minCapillarsLength + 200.0, MassFlowRate, circuit.TotalCircuitsCount, inletQuality, capillarsInfo, out var length,
                        out var od, out var thk, out var percErr))
                    {
                        // Here the error value is stored as returned. Solve stores it multiplied
                        // by 100.
                        CapillarsPressureDrop = percErr;
                        CapillarsOD = od;
                        CapillarsThk = thk;
                        CapillarsLength = length;
                        solution = circuit;
                        return true;
                    }
                }
            }

            // Fallback: the last candidate. capillarsPressDrop still holds the drop of the last
            // circuit evaluated in the loop.
            solution = PossibleCircs.LastOrDefault();
            if (!hasCapillaries)
            {
                return false;
            }
            ThermoUtilities.TryOptimizeCapillars(refrigerantState.FluidType,
                EvaporationPressure, CondensationPressure,
                capillarsPressDrop / 100000.0, minCapillarsLength,
                minCapillarsLength + 200.0, MassFlowRate, solution.TotalCircuitsCount, inletQuality, capillarsInfo, out var length2,
                out var od2, out var thk2, out var percErr2);
            CapillarsPressureDrop = percErr2;
            CapillarsOD = od2;
            CapillarsThk = thk2;
            CapillarsLength = length2;
            return false;
        }

        /// <summary>
        /// Splits the mass flow evenly over the circuit count. Tube drop uses tube length times
        /// tubes per circuit; bend drop uses one bend fewer than tubes. Both results are stored and
        /// their sum is returned.
        /// </summary>
        private double ComputeCircuitPressureDrop(
            InternalFluidState refState, CircuitCombination circuit)
        {
            var circuitFlow = MassFlowRate / circuit.TotalCircuitsCount;
            TubesPressureDrop = Correlations.ComputePressDropTubeMullerSteinhagenHeck(refState, circuitFlow,
                refState.Quality, TubeID, TubeLength * circuit.Type1CircuitTubesCount);
            BendsPressureDrop = Correlations.CalculateTwoPhaseBendPressureDrop(refState, circuitFlow,
                refState.Quality, TubeID, RowsPitch / 2.0) * (circuit.Type1CircuitTubesCount - 1.0);
            return TubesPressureDrop + BendsPressureDrop;
        }

        /// <summary>
        /// Evaluates one given circuit. It computes the tube and bend drop, then the header and
        /// connection drops, then optionally sizes capillaries against the circuit drop.
        /// </summary>
        internal void Solve(
            InternalFluidState refrigerantState,
            double inletQuality, CircuitCombination circuit,
            (double OD, double thk)[] capillarsInfo,
            double minCapillarsLength,
            bool hasCapillars = true,
            InternalFluidState inletHeaderState = null,
            InternalFluidState outletHeaderState = null)
        {
            var capillarsPressDrop = ComputeCircuitPressureDrop(refrigerantState, circuit);
            SolvePiping(refrigerantState, inletHeaderState, outletHeaderState);
            if (!hasCapillars)
            {
                return;
            }
            ThermoUtilities.TryOptimizeCapillars(
                refrigerantState.FluidType,
                EvaporationPressure, CondensationPressure,
                capillarsPressDrop / 100000.0, minCapillarsLength,
                minCapillarsLength + 200.0, MassFlowRate, circuit.TotalCircuitsCount, inletQuality, capillarsInfo, out var length,
                out var od, out var thk, out var percErr);
            // The returned error is scaled by 100 here.
            CapillarsPressureDrop = percErr * 100.0;
            CapillarsThk = thk;
            CapillarsOD = od;
            CapillarsLength = length;
        }

        /// <summary>
        /// Outlet header and connections are always sized when counts are positive; without a state
        /// they fall back to refrigerant vapour properties. The inlet side is sized only when an
        /// inlet state is given; otherwise its drops keep their earlier value, which is zero on a
        /// new instance.
        /// </summary>
        private void SolvePiping(
            InternalFluidState refrigerantState,
            InternalFluidState inletHeaderState,
            InternalFluidState outletHeaderState)
        {
            if (OutletsCount > 0 && OutletsConnCount > 0)
            {
                var rho = outletHeaderState?.Density ?? refrigerantState.VaporDensity;
                var mu = outletHeaderState?.DynamicViscosity ?? refrigerantState.VaporDynamicViscosity;
                // Mass flow is divided over the header section times the connection count. The
                // Reynolds number uses the header ID.
                var velocity = MassFlowRate / rho / (OutletHeaderInternalSection * OutletsConnCount);
                var reynolds = rho * velocity * OutletHeaderID / mu;
                OutletHeaderPressureDrop = Correlations.ComputeStraightTubePressureDrop(OutletsCount, OutletHeaderLength, OutletHeaderID,
                    OutletHeaderRugosity, velocity, reynolds, rho);
                OutletConnectionPressureDrop = Correlations.ComputeBranchConnection(OutletsConnCount, OutletConnectionLength, OutletConnectionID,
                    OutletConnectionRugosity, velocity, reynolds, rho);
            }

            if (inletHeaderState != null && InletsCount > 0 && InletsConnCount > 0)
            {
                var rho = inletHeaderState.Density;
                var mu = inletHeaderState.DynamicViscosity;
                var velocity = MassFlowRate / rho / (InletHeaderInternalSection * InletsConnCount);
                var reynolds = rho * velocity * InletHeaderID / mu;
                InletHeaderPressureDrop = Correlations.ComputeStraightTubePressureDrop(InletsCount, InletHeaderLength, InletHeaderID,
                    InletHeaderRugosity, velocity, reynolds, rho);
                InletConnectionPressureDrop = Correlations.ComputeBranchConnection(InletsConnCount, InletConnectionLength, InletConnectionID,
                    InletConnectionRugosity, velocity, reynolds, rho);
            }
            // Totals are summed from both sides whether or not each side was recomputed in this
            // call.
            HeadersPressureDrop = InletHeaderPressureDrop + OutletHeaderPressureDrop;
            ConnectionsPressureDrop = InletConnectionPressureDrop + OutletConnectionPressureDrop;

        }
    }
}
