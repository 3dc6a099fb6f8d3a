/*
 * Rates an evaporator of given geometry. It builds one circuit combination, starts from a flow
 * based on saturated-liquid density, and accepts a result only when the outlet quality reaches the
 * goal and the superheat matches. AdjustFluidMassFlowAction first scales the flow by a quality
 * ratio. It then runs a secant search on per-second flow, where each residual comes from a freshly
 * built EvapCoilEngine. It makes up to four rounds before throwing. Every trial writes
 * TubesTherm.MassFlowRate, so the property holds the last trial flow.
 */
using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using QuareTro;

namespace ELTERIA
{
    /// <summary>Solver that checks of rating internal pressure and temperature</summary>
    internal class EvapRatingSolver : BaseEvapThermoSolver
    {
        #region Constructors

        /// <summary>Initializes a new <see cref="EvapRatingSolver"/></summary>
        public EvapRatingSolver(HeatExchanger he) : base(he) { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Yields exactly one combination, for the requested rows and the heat exchanger's circuit
        /// count, allowing balanced circuits only; copper is used when the tube is null.
        /// </summary>
        protected override IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
        {
            var maxTubesPerCircuit = HeaderRules.GetMaximumFedLines(HeatExchanger.TubesData.Tube?.MaterialGroup ?? MaterialGroupType.Copper,
                                                                    false,
                                                                    HeatExchanger.WorkingPosition.HasOppositeHeaders);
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
            // Saturated liquid density (quality 0.0) at the evaporating pressure, converted from
            // bar to Pa.
            var fluidDensity = state.GetDensity(TubesTherm.EvaporatingPressure * 100000, TubesTherm.EvaporatingTemperature, 0.0);
            // A fixed 0.2 takes the place of the condenser's fraction of the maximum vapour
            // velocity in the same flow formula.
            var circuitMassLoad = 0.2;
            TubesTherm.MassFlowRate = circuitMassLoad * Math.Pow(HeatExchanger.TubesData.Tube.InnerDiamAfterExpansion / 2000, 2) * Math.PI *
                                      fluidDensity * HeatExchanger.CircuitsCount * 3600;
        }

        /// <inheritdoc />
        protected override void SetRowsNumber()
        {
        }

        /// <inheritdoc />
        protected override SolverActions AcceptSolution(ThermoOutputs outputs)
        {
            var action = SolverActions.None;
            // Asks for a higher evaporating temperature when the outlet quality is more than 1%
            // below the goal or the superheat is more than 0.1 away from the target.
            if (outputs.InternalOutletQuality < OutletQualityGoal * 0.99 ||
                !Utils.AreSimilar(outputs.InternalSuperHeating, TubesTherm.Superheating, 0.1))
                action |= SolverActions.IncEvaporatingTemp;

            return action;
        }

        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            // At most four rounds are made; a failed round passes its last evaluated outputs to
            // the next round's scaling.
            for (int i = 0; i < 4; i++)
            {
                // Example: with an inlet quality of 0.2, an outlet of 0.6 and a goal of 1.0, the
                // factor is 0.4/0.8 = 0.5, so the flow is halved.
                if (outputs.InternalOutletQuality < OutletQualityGoal)
                    TubesTherm.MassFlowRate *= (outputs.InternalOutletQuality - outputs.InternalInletQuality) / (OutletQualityGoal - outputs.InternalInletQuality);

                // The secant works on kg/s, so the per-hour flow is divided by 3600.
                var initialMassFlow = TubesTherm.MassFlowRate / 3600.0;
                // The second guess is 0.1 lower only when the flow exceeds 1 kg/s, otherwise 5%
                // lower: 2.0 gives 1.9, while 0.5 gives 0.475.
                var secondGuess = initialMassFlow - 0.1 > 0 && 0.1 * initialMassFlow > 0.1 ? initialMassFlow - 0.1 : initialMassFlow * 0.95;
                ThermoOutputs outs = null;

                // The secant works on per-second flow, and its residual is the superheat error. A
                // trial flow whose pressure drop is too high is not evaluable, so the secant
                // shortens its step instead of ending the search.
                var solverResult = Utils.SecantSolver.Solve(
                    (double x, out double error) =>
                    {
                        try
                        {
                            error = SuperHeatingErrorOnMassflow(x, out outs);
                            return true;
                        }
                        catch (ThermoException ex) when (IsPressureDropTooHighException(ex))
                        {
                            error = double.NaN;
                            return false;
                        }
                    },
                    initialMassFlow,
                    secondGuess,
                    0.1,
                    30,
                    200,
                    3,
                    30,
                    20,
                    1E-12,
                    0.0
                );

                if (solverResult.Converged)
                {
                    // The converged flow is stored back per hour, and the outputs returned are
                    // those of the last evaluation the solver ran.
                    TubesTherm.MassFlowRate = solverResult.FinalX * 3600.0;
                    return outs;
                }
                else
                    outputs = outs;
            }

            // Reached only after four rounds have all failed to converge.
            throw new ThermoException("ConvergenceMethodFailed");
        }

        private double SuperHeatingErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
        {
            // The trial flow is written per hour before the headers are set, so the header setup
            // and ToThermodynamicInputs both see it.
            TubesTherm.MassFlowRate = massFlowRate * 3600.0;
            SetHeadersGasCircuits();

            // A fresh engine is built from the current heat exchanger inputs on every evaluation; a
            // counter-flow core that does not converge is retried once with twice the volumes.
            var inputs = HeatExchanger.ToThermodynamicInputs();
            outputs = BaseCoilEngine.SolveRefined(n => new EvapCoilEngine(inputs, n), FiniteVolumesCount).outputs;
            // A positive value means more superheat than the target.
            return outputs.InternalSuperHeating - TubesTherm.Superheating;
        }

        #endregion Methods
    }
}
