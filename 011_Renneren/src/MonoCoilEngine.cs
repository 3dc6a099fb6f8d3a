using System;
using System.Linq;
using AlvaNix;

namespace Renneren
{
    /// <summary>
    /// Simulates the thermal behavior of a monophase coil.
    /// </summary>
    public class MonoCoilEngine : BaseCoilEngine
    {
        #region Const fields
        /// <summary>
        /// This caps the number of full sweeps over the volumes before Solve throws.
        /// </summary>
        private const int MAX_ITER = 150;
        /// <summary>
        /// For this many initial sweeps the counterflow inlet takes the downstream outlet as is;
        /// after that it is averaged with the previous inlet.
        /// </summary>
        private const int DIRECT_PROPAGATION_ITERATIONS = 15;
        #endregion Const fields

        /// <summary>
        /// Gets or sets the pressure drop solver.
        /// </summary>
        protected MonoPressureDropSolver PressureDropSolver { get; set; }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MonoCoilEngine"/> class.
        /// Internal use only.
        /// </summary>
        /// <param name="inputs">The inputs.</param>
        /// <param name="volumesCount">The finite volume counts.</param>
        /// <param name="isFine">Whether to use the fine computation.</param>
        public MonoCoilEngine(ThermoInputs inputs, int volumesCount, bool isFine = false) : base(inputs, volumesCount, isFine)
        {
            // Every volume receives the full external and internal mass flows, because the flows
            // pass through the volumes in series; only the areas are divided among volumes.
            var massPortionFins = inputs.ExternalDryMassFlowrate;
            var massPortionTubes = InternalMassFlowRate;
            var finArea = Geometry.AreaFins / volumesCount;
            var tubeArea = Geometry.AreaTubes / volumesCount;
            var tubeIntArea = Geometry.AreaTubesInner / volumesCount;
            var externFluidState = ExternalFluid.GetStateFromTemperature(inputs.ExternalInletTemperature, inputs.ExternalInletHumidityRatio, inputs.ExternalInletPressure);
            var internalFluidState = InternalFluid.GetStateFromPressTemp(inputs.InternalInletPressure, inputs.InternalInletTemperature);
            // This single volume spans the whole coil and is numbered 0. It is solved once only to
            // estimate overall inlet-outlet differences for seeding; the real volumes are numbered
            // from 1.
            var approxFinVolume = new FiniteVolume(0, ProcessType.Monophase, MonophaseType.Monophase, InternalFluid.Category, ExternalFluid, externFluidState, InternalFluid,
                internalFluidState, Geometry.AreaFins, Geometry.AreaTubes, Geometry.AreaTubesInner, inputs.ExternalDryMassFlowrate, inputs.InternalMassFlowrate, Geometry.FinnedLength);
            ComputeFiniteVolume(approxFinVolume);

            // Finite volumes initialization.
            double tAirDelta = (approxFinVolume.AirInlet.Temperature - approxFinVolume.AirOutlet.Temperature) / volumesCount;
            double ωAirDelta = (approxFinVolume.AirInlet.HumidityRatio - approxFinVolume.AirOutlet.HumidityRatio) / volumesCount;
            double TfluidDelta = (approxFinVolume.FluidInlet.Temperature - approxFinVolume.FluidOutlet.Temperature) / volumesCount;
            for (int i = 0; i < volumesCount; i++)
            {
                // Compute air and fluid inlet thermodynamic state for the current volume
                externFluidState = ExternalFluid.GetStateFromTemperature(inputs.ExternalInletTemperature - tAirDelta * i, inputs.ExternalInletHumidityRatio - ωAirDelta * i,
                                                                            inputs.ExternalInletPressure);
                switch (Geometry.FlowDirection)
                {
                    case FlowDirectionType.Parallel:
                        internalFluidState = InternalFluid.GetStateFromPressTemp(inputs.InternalInletPressure, inputs.InternalInletTemperature - TfluidDelta * i);  // Parallel flow
                        break;
                    case FlowDirectionType.Counter:
                        // In counterflow the last volume gets the fluid inlet temperature, because
                        // fluid enters at the opposite end from the air.
                        internalFluidState = InternalFluid.GetStateFromPressTemp(inputs.InternalInletPressure, inputs.InternalInletTemperature - TfluidDelta * (volumesCount - i - 1)); // Countercurrent flow
                        break;
                    default:
                        throw new NotImplementedException("Type of flow not implemented");
                }
                // Instance finite volume
                FiniteVolumes[i] = new FiniteVolume(i + 1, ProcessType.Monophase, MonophaseType.Monophase, InternalFluid.Category, ExternalFluid, externFluidState, InternalFluid, internalFluidState,
                                                            finArea, tubeArea, tubeIntArea, massPortionFins, massPortionTubes, Geometry.FinnedLength);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Solves the heat exchange coil checking convergency and returns the thermal outputs.
        /// </summary>
        public override ThermoOutputs Solve()
        {
            var delta = 10.0;
            var iter = 0;
            var converged = false;
            for (iter = 0; iter < MAX_ITER; iter++)
            {
                // Reset each sweep, so only the current sweep's mismatch decides convergence.
                delta = 0;
                for (int i = 0; i < FiniteVolumes.Count(); i++)
                {
                    // The outlet pressure of one finite volume it the inlet pressure of the following one
                    if (i != 0)
                    {
                        // Volume 0 keeps the coil air inlet; every other volume takes the full
                        // state from its upstream neighbour.
                        FiniteVolumes[i].AirInlet = new ExternalFluidState(FiniteVolumes[i - 1].AirOutlet);
                    }

                    // Finite volume thermodynamic conditions of the analyzed section
                    var tempFlue = (FiniteVolumes[i].AirInlet.Temperature + FiniteVolumes[i].AirOutlet.Temperature) / 2.0;
                    var humRat = (FiniteVolumes[i].AirInlet.HumidityRatio + FiniteVolumes[i].AirOutlet.HumidityRatio) / 2.0;
                    var presFlue = (FiniteVolumes[i].AirInlet.Pressure + FiniteVolumes[i].AirOutlet.Pressure) / 2.0;
                    FiniteVolumes[i].AirAverage = ExternalFluid.GetStateFromTemperature(tempFlue, humRat, presFlue);

                    switch (Geometry.FlowDirection)
                    {
                        case FlowDirectionType.Parallel:
                            if (i != 0)
                            {
                                FiniteVolumes[i].FluidInlet = new InternalFluidState(FiniteVolumes[i - 1].FluidOutlet);
                            }
                            break;
                        case FlowDirectionType.Counter:
                            if (i != FiniteVolumes.Count() - 1)
                            {
                                // Volume i + 1 has not been recomputed yet in this forward sweep,
                                // so this is its outlet from the previous sweep.
                                var updatedFluidInlet = new InternalFluidState(FiniteVolumes[i + 1].FluidOutlet);
                                // We want to be extra conservative in the first iterations. Therefore, we just directly propagate the inlet state
                                FiniteVolumes[i].FluidInlet = iter < DIRECT_PROPAGATION_ITERATIONS ? updatedFluidInlet : InternalFluidState.Average(FiniteVolumes[i].FluidInlet, updatedFluidInlet);
                            }
                            break;
                        default:
                            throw new NotImplementedException("Type of flow not implemented");
                    }

                    FiniteVolumes[i].FluidAverage = InternalFluidState.Average(FiniteVolumes[i].FluidInlet, FiniteVolumes[i].FluidOutlet);
                    FiniteVolumes[i].Clear();

                    // Internal fluid thermodynamic routine
                    ComputeFiniteVolume(FiniteVolumes[i]);

                    // Only counterflow accumulates a mismatch. Parallel flow is chained exactly in
                    // one forward pass, so delta stays 0 and the first sweep converges.
                    if (Geometry.FlowDirection == FlowDirectionType.Counter)
                    {
                        if (i > 0)
                        {
                            // This compares the inlet set earlier from volume i's old outlet with
                            // volume i's newly computed outlet.
                            delta += Math.Abs(FiniteVolumes[i - 1].FluidInlet.Temperature - FiniteVolumes[i].FluidOutlet.Temperature);
                        }
                    }
                }

                // The tolerance applies to the sum of temperature mismatches over all interfaces,
                // not to each one.
                if (delta <= 0.1)
                {
                    converged = true;
                    break;
                }
            }

            if (!converged)
            {
                throw new Exception("Core not convergent");
            }

            // Pressure drop computation
            InternalFluidState averageState = InternalFluidState.Average(FiniteVolumes.First().FluidAverage, FiniteVolumes.Last().FluidAverage);
            PressureDropSolver = new MonoPressureDropSolver(Geometry, averageState.Density, averageState.DynamicViscosity, InternalMassFlowRate);
            PressureDropSolver.Solve(Geometry.Circuit);
            return ToThermoOutputs();
        }

        /// <summary>
        /// Tries to optimize the circuit number in order to comply with the pressure drop limitation.
        /// </summary>
        /// <param name="maxPressDrop">Maximum allowed internal pressure drop.</param>
        /// <param name="solution">Best circuit configuration in terms of pressure drops. Null if not found.</param>
        /// <returns>Whether a solution can be found with the maximum pressure drop limitation. False if the approximated algorithm did not find any compliant solution.</returns>
        public bool TryOptimizeCircuitNumber(double maxPressDrop, ref CircuitCombination solution)
        {
            // Solve must run first; until then PressureDropSolver is null and this call throws.
            return PressureDropSolver.TryOptimizeCircuitNumber(maxPressDrop, out solution);
        }

        /// <summary>
        /// Computes the internal pressure drop for a given circuit configuration.
        /// </summary>
        public double GetInternalPressureDrop(CircuitCombination circuit)
        {
            // This overwrites the solver's stored drops, so later outputs report this circuit
            // instead of Geometry.Circuit. It also requires Solve to have run.
            PressureDropSolver.Solve(circuit);
            return PressureDropSolver.TotalPressureDrop;
        }

        internal override void SetPressureDropToOutput(ThermoOutputs outputs)
        {
            // Drops are divided by 1000 and read as zero when Solve has not run.
            outputs.TubesPressureDrop = PressureDropSolver == null ? 0 : PressureDropSolver.TubesPressureDrop / 1000.0;
            outputs.LegsPressureDrop = PressureDropSolver == null ? 0 : PressureDropSolver.LegsPressureDrop / 1000.0;
            outputs.BendsPressureDrop = PressureDropSolver == null ? 0 : PressureDropSolver.BendsPressureDrop / 1000.0;
            outputs.HeadersPressureDrop = PressureDropSolver == null ? 0 : PressureDropSolver.HeadersPressureDrop / 1000.0;
            outputs.ConnectionsPressureDrop = PressureDropSolver == null ? 0 : PressureDropSolver.ConnectionsPressureDrop / 1000.0;
        }
        #endregion
    }
}
