/*
 * Rates a single-phase coil of given geometry against a design outlet temperature. A missing mass
 * flow or inlet temperature is first estimated with an effectiveness guess based on row count.
 * Circuits are taken as given when a count is known, and otherwise found by the base search. When
 * the outlet temperature misses, the mass flow is found by testing candidate flows around the
 * current one to pick starting points, then running a secant search up to five times with a
 * widening tolerance and spread. Engine failures inside trials count as a bad candidate.
 * ToleranceOnConvergence is shared between that search and AcceptSolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using static AlvaNix.Utils;
using Renneren;

namespace QuareTro
{
   internal class MonoRatingSolver : BaseMonoThermoSolver
   {
      /// <summary>
      /// Multipliers of the current flow that give trial flows below and above it.
      /// </summary>
      private static readonly double[] MASS_FLOW_GUESS_FACTORS = new double[]
      {
         0.5,
         0.75,
         1.5,
         2.0,
      };

      /// <summary>
      /// Circuits count as fixed when a nonzero count is set or the count is manual.
      /// </summary>
      private bool IsCircuitsGiven => HeatExchanger.CircuitsCount != 0 || IsManualCircuitsCount;
      /// <summary>
      /// This is 0 until AdjustFluidMassFlowAction first sets it. It then keeps the last doubled
      /// value, which AcceptSolution uses.
      /// </summary>
      private double ToleranceOnConvergence { get; set; }

      public MonoRatingSolver(HeatExchanger he) : base(he)
      {

      }

      protected override void SetInternalMassFlowRate()
      {
         if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
         {
            return;
         }

         // The specific heat is taken at the mean of the inlet and design outlet temperatures.
         double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id,
                                             TubesTherm.MixtureConcentrationByMass,
                                             TubesTherm.UserDefinedFluidProperties)
                                       .GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa,
                                                        (TubesTherm.OutletTempDesign + TubesTherm.InletTemp) / 2.0, 0.0);

         // The air specific heat is taken at the inlet temperature, humidity and working pressure.
         double air = ExternalFluids.Get(FinsTherm.Fluid.Id).GetSpecificHeat(FinsTherm.InletTemp, FinsTherm.InletHumidity, FinsTherm.WorkPressure);

         double eff = GetInitialMonoEffectivenessGuess();

         // The estimate combines the air flow, both temperatures, both specific heats and the
         // effectiveness guess.
         TubesTherm.MassFlowRate = ThermoUtilities.GetEstimatedTubesMassflowMono(FinsTherm.DryAirFlowRate / HOUR_TO_SECOND,
                                                                                 FinsTherm.InletTemp,
                                                                                 TubesTherm.InletTemp,
                                                                                 TubesTherm.OutletTempDesign, fluidCp, air, eff) * HOUR_TO_SECOND;
      }
      protected override void SetInternalInletTemp()
      {
         // A given inlet temperature is kept; only an outlet-temperature input needs a first guess.
         if (TubesTherm.FirstInputType == InputType.InletTemp)
         {
            return;
         }

         double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                       .GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa, TubesTherm.OutletTempDesign, 0.0);

         double air = ExternalFluids.Get(FinsTherm.Fluid.Id).GetSpecificHeat(FinsTherm.InletTemp, FinsTherm.InletHumidity, FinsTherm.WorkPressure);

         double eff = GetInitialMonoEffectivenessGuess();

         TubesTherm.InletTemp = ThermoUtilities.GetEstimatedTubesInletTempMono(FinsTherm.DryAirFlowRate / HOUR_TO_SECOND,
                                                                               FinsTherm.InletTemp,
                                                                               TubesTherm.MassFlowRate / HOUR_TO_SECOND,
                                                                               TubesTherm.OutletTempDesign, fluidCp, air, eff);
      }
      private double GetInitialMonoEffectivenessGuess()
      {
         // One row gives 0.5, four rows give 0.65, and six or more are clamped to 0.75. A row
         // count of 0 gives 0.45, which is raised to 0.5.
         double eff = 0.5 + 0.05 * (HeatExchanger.RowsCount - 1);
         return Math.Max(0.5, Math.Min(0.75, eff));
      }
      protected override void SetRowsNumber()
      {
         // Rating keeps the given row count and sets only the circuits for it.
         TrySetCircuitData();
      }
      protected override bool TrySetCircuitData()
      {
         if (IsCircuitsGiven)
         {
            var combos = GetAllowableCircuitsCombinations(HeatExchanger.RowsCount).ToList();

            // The first allowable combination whose total circuit count equals the given count is
            // applied.
            HeatExchanger.SetCircuit(combos.First(v => v.TotalCircuitsCount == HeatExchanger.CircuitsCount));

            SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity);

            return true;
         }
         return base.TrySetCircuitData();
      }
      protected override SolverActions AcceptSolution(ThermoOutputs outputs)
      {
         SolverActions action = SolverActions.NoAction;

         // These are the same pressure-drop rules as in sizing, skipped whenever circuits are
         // fixed.
         if (!IsCircuitsGiven && TubesTherm.MaxPressureDrop < outputs.TotalPipingPressureDrop)
         {
            action |= SolverActions.AdjustTubesCircuits;
         }
         else if (!IsCircuitsGiven && TubesTherm.MaxPressureDrop < outputs.InternalTotalPressureDrop)
         {
            action |= SolverActions.AdjustFluidMassFlow;
         }

         // When flow is not an input, a temperature miss adjusts the mass flow. Otherwise, an
         // outlet-temperature input adjusts the inlet temperature.
         if (!EnumsHelper.IsFlowRate(TubesTherm.SecondInputType) && !Utils.AreSimilar(TubesTherm.OutletTempDesign, outputs.InternalOutletTemperature, ToleranceOnConvergence))
         {
            action |= SolverActions.AdjustMassFlow;
         }
         else if (TubesTherm.FirstInputType == InputType.OutletTemp && !Utils.AreSimilar(TubesTherm.OutletTempDesign, outputs.InternalOutletTemperature, ToleranceOnConvergence))
         {
            action |= SolverActions.AdjustInletTemp;
         }

         return action;
      }
      protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
      {
         // The current flow is converted to per second and raised to the minimum if needed.
         double initialMassFlowRate = ClampMassFlowRate(TubesTherm.MassFlowRate / HOUR_TO_SECOND);

         // If the current flow already lands within 0.01 of the target outlet temperature, it is
         // accepted without a search.
         if (TryEvaluateMassFlowCandidate(initialMassFlowRate, out ThermoOutputs initialOutputs, out double initialError)
            && Utils.AreSimilar(initialError, 0.0, 0.01))
         {
            TubesTherm.MassFlowRate = initialMassFlowRate * HOUR_TO_SECOND;

            return initialOutputs;
         }

         if (!TryFindMassFlowSolverGuesses(initialMassFlowRate, out double firstGuess, out double secondGuess))
         {
            throw new ThermoException("ConvergenceMethodFailed");
         }

         // The tolerance is reset each call, because a previous call may have left it doubled.
         ToleranceOnConvergence = 0.001;

         // Five attempts run with tolerances of 0.001, 0.002, 0.004, 0.008 and 0.016. After each
         // failure the start points are widened.
         for (int i = 0; i < 5; i++)
         {
            try
            {
               ThermoOutputs outs = null;

               var res = Utils.SecantSolver.Solve((double d) => OutletTempErrorOnMassflow(ClampMassFlowRate(d), out outs),
                                             firstGuess,
                                             secondGuess,
                                             ToleranceOnConvergence);

               if (res.Converged)
               {
                  TubesTherm.MassFlowRate = ClampMassFlowRate(res.FinalX) * HOUR_TO_SECOND;

                  return outs;
               }
            }
            catch (ThermodynamicException)
            {
            }
            catch (ThermoException ex) when (IsConvergenceMethodFailure(ex) || IsPressureDropTooHighException(ex))
            {
            }

            ToleranceOnConvergence *= 2.0;
            ExpandMassFlowSolverGuesses(ref firstGuess, ref secondGuess);
         }

         throw new ThermodynamicException("ConvergenceMethodFailed");
      }

      private bool TryFindMassFlowSolverGuesses(double initialGuess, out double firstGuess, out double secondGuess)
      {
         // Each entry pairs a trial flow with its outlet temperature error.
         var candidates = new List<KeyValuePair<double, double>>();

         foreach (var factor in MASS_FLOW_GUESS_FACTORS)
         {
            double candidateMassFlow = ClampMassFlowRate(initialGuess * factor);

            // Clamping can map several factors to the minimum flow, and near-equal flows are
            // evaluated only once.
            if (candidates.Any(v => Utils.AreSimilar(v.Key, candidateMassFlow, 0.01)))
            {
               continue;
            }

            if (TryEvaluateMassFlowCandidate(candidateMassFlow, out _, out double error))
            {
               candidates.Add(new KeyValuePair<double, double>(candidateMassFlow, error));
            }
         }

         // A secant search needs two distinct start points.
         if (candidates.Count < 2)
         {
            firstGuess = double.NaN;
            secondGuess = double.NaN;

            return false;
         }

         candidates = candidates.OrderBy(v => v.Key).ToList();

         // After sorting by flow, the first neighbouring pair whose errors change sign, or that
         // includes a near-zero error, brackets the root. For flows 1, 1.5, 3 and 4 with errors
         // +2, +0.5, −1 and −3, the pair is 1.5 and 3.
         for (int i = 0; i < candidates.Count - 1; i++)
         {
            if (!Utils.AreSimilar(candidates[i].Value, 0.0, 0.01)
               && !Utils.AreSimilar(candidates[i + 1].Value, 0.0, 0.01)
               && Math.Sign(candidates[i].Value) == Math.Sign(candidates[i + 1].Value))
            {
               continue;
            }

            firstGuess = candidates[i].Key;
            secondGuess = candidates[i + 1].Key;

            return true;
         }

         // Both guesses are on the same small-error side. Using the closest errors avoids starting the Secant solver
         // from two candidates calculated at the same flow rate.
         var orderedByError = candidates.OrderBy(v => Math.Abs(v.Value)).Take(2).OrderBy(v => v.Key).ToList();

         // The two lowest-error flows are rejected if they are too close to start from.
         if (orderedByError.Count < 2 || Utils.AreSimilar(orderedByError[0].Key, orderedByError[1].Key, 0.01))
         {
            firstGuess = double.NaN;
            secondGuess = double.NaN;

            return false;
         }

         firstGuess = orderedByError[0].Key;
         secondGuess = orderedByError[1].Key;

         return true;
      }

      private bool TryEvaluateMassFlowCandidate(double massFlowRate, out ThermoOutputs outputs, out double error)
      {
         try
         {
            error = OutletTempErrorOnMassflow(massFlowRate, out outputs);

            // An error that is NaN or infinite makes the candidate unusable, as a caught failure
            // does.
            if (double.IsNaN(error) || double.IsInfinity(error))
            {
               outputs = null;
               error = double.NaN;

               return false;
            }

            return true;
         }
         catch (ThermodynamicException)
         {
            outputs = null;
            error = double.NaN;

            return false;
         }
         catch (ThermoException ex) when (IsConvergenceMethodFailure(ex) || IsPressureDropTooHighException(ex))
         {
            outputs = null;
            error = double.NaN;

            return false;
         }
      }

      private void ExpandMassFlowSolverGuesses(ref double firstGuess, ref double secondGuess)
      {
         // The lower guess is halved and the upper doubled, so 2 and 3 become 1 and 6.
         double low = Math.Min(firstGuess, secondGuess);
         double high = Math.Max(firstGuess, secondGuess);

         low = ClampMassFlowRate(low * 0.5);
         high = ClampMassFlowRate(high * 2.0);

         if (Utils.AreSimilar(low, high, 0.01))
         {
            // If both guesses clamp to the minimum, the upper one becomes 1.5 times that minimum.
            high = ClampMassFlowRate(low * 1.5);
         }

         firstGuess = low;
         secondGuess = high;
      }

      private double ClampMassFlowRate(double massFlowRate)
      {
         // Only a lower bound is applied, with no upper limit.
         return Math.Max(MIN_MASS_FLOW_RATE_KG_S, massFlowRate);
      }

      private bool IsConvergenceMethodFailure(Exception ex)
      {
         // The whole inner-exception chain is walked, so a wrapped convergence failure is still
         // recognised.
         for (var current = ex; current != null; current = current.InnerException)
         {
            if (string.Equals(current.Message, "ConvergenceMethodFailed", StringComparison.Ordinal)
               || (current.Message != null && current.Message.StartsWith("ConvergenceMethodFailed", StringComparison.Ordinal)))
            {
               return true;
            }
         }

         return false;
      }

      private double OutletTempErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
      {
         // The flow is clamped again because the secant search may propose values below the
         // minimum.
         TubesTherm.MassFlowRate = ClampMassFlowRate(massFlowRate) * HOUR_TO_SECOND;

         SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity);

         // Engine type is not important here, the one with the highest weakness is enough (for performance)
         outputs = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false).Solve();

         return outputs.InternalOutletTemperature - TubesTherm.OutletTempDesign;
      }

      protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
      {
         // Rating keeps the engine's outputs as they are and derives no design state.
         return outputs;
      }
   }
}
