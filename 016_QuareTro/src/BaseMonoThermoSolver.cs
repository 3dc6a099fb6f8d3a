/*
 * Sizes a single-phase coil by iterating a thermal model until its result is accepted.
 * CompleteInputs turns the user's inputs into thermal properties and InitializeInputs seeds flow,
 * inlet temperature, headers, finned length and rows. ComputeHeatExchanger then rebuilds a
 * MonoCoilEngine each pass from the current HeatExchanger state and lets AcceptSolution choose the
 * next change: more circuits, more rows, wider headers, or a re-solved mass flow, inlet
 * temperature or design input. All steps share state by mutating HeatExchanger and TubesTherm, so
 * each new engine sees the changes made by the steps before it.
 */
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
   abstract class BaseMonoThermoSolver : BaseThermoSolver
   {
      protected const double MIN_MASS_FLOW_RATE_KG_S = 0.000001;

      /// <summary>
      /// Called by InitializeInputs right after SetInternalMassFlowRate and before headers, finned
      /// length and rows are set.
      /// </summary>
      protected abstract void SetInternalInletTemp();

      public BaseMonoThermoSolver(HeatExchanger he) : base(he) { }

      /// <summary>
      /// Hook run just before every RowsCount increment, with the action and outputs that caused
      /// it; the default does nothing.
      /// </summary>
      protected virtual void PrepareForIncreaseRows(SolverActions action, ThermoOutputs outputs) { }

      /// <summary>
      /// Each pass solves the coil from scratch, so any change made to HeatExchanger or TubesTherm
      /// in one pass takes effect in the next. The loop ends when AcceptSolution returns NoAction
      /// or the iteration cap is reached. The last solution computed is returned.
      /// </summary>
      protected override ThermoOutputs ComputeHeatExchanger()
      {
         MonoCoilEngine coil = default;
         ThermoOutputs solution = null;
         SolverActions action;
         int iterationCount = 0;
         InitializeInputs();
         AlvaNix.CircuitCombination newCircuits = default;
         while (iterationCount < MAX_SOLVER_ITERATIONS)
         {
            coil = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
            solution = coil.Solve();
            action = AcceptSolution(solution);
            if (action == SolverActions.NoAction)
            {
               break;
            }
            // Past 36 rows the search gives up instead of adding more rows.
            if (solution.RowsCount > 36)
            {
               throw new SolutionNotFoundException("CapacityTooHigh");
            }
            if (action.HasFlag(SolverActions.IncreaseTubeCircuits))
            {
               // The pressure-drop limit is scaled by 1000 before use. On success the new circuit
               // combination is applied and the coil is solved again.
               if (coil.TryOptimizeCircuitNumber(TubesTherm.MaxPressureDrop * 1000, ref newCircuits) == true)
               {
                  HeatExchanger.SetCircuit(newCircuits);
                  ++iterationCount;
                  continue;
               }
               // Optimization failed but still produced a combination: add a row and recompute the
               // circuits. With no combination at all, the header-diameter branch is forced
               // instead.
               if (newCircuits != null)
               {
                  PrepareForIncreaseRows(action, solution);
                  HeatExchanger.RowsCount++;
                  TrySetCircuitData();
                  ++iterationCount;
                  continue;
               }
               else
               {
                  action |= SolverActions.UpdateHeaderDiameter;
               }
            }
            // Because this is else-if, headers are resized only in passes that do not add a row.
            if (action.HasFlag(SolverActions.IncreaseRows))
            {
               PrepareForIncreaseRows(action, solution);
               HeatExchanger.RowsCount++;
               TrySetCircuitData();
               ++iterationCount;
               continue;
            }
            else if (action.HasFlag(SolverActions.UpdateHeaderDiameter))
            {
               try
               {
                  // The current largest header OD is passed as the minimum, so a resize can only
                  // keep or widen headers.
                  SetHeaders(
                     TubesTherm.MonophaseLiquidDensity,
                     TubesTherm.MonophaseLiquidDensity,
                     HeatExchanger.HeadersData.Max(h => h.Header.OD)
                     );
               }
               catch (SolutionNotFoundException)
               {
                  // SolutionNotFoundException passes through unchanged. Any other failure is
                  // reported as no header fitting the flow rate.
                  throw;
               }
               catch (Exception)
               {
                  throw new SolutionNotFoundException("NoHeadersFoundForFlowrate");
               }
            }
            // Reached in the same pass after a header resize, so the follow-up adjustments run on
            // the resized geometry.
            if (action.HasFlag(SolverActions.AdjustMassFlow))
            {
               solution = AdjustFluidMassFlowAction(solution);
               action = AcceptSolution(solution);
               if (action == SolverActions.NoAction)
               {
                  break;
               }
               if (action.HasFlag(SolverActions.IncreaseRows))
               {
                  PrepareForIncreaseRows(action, solution);
                  HeatExchanger.RowsCount++;
                  TrySetCircuitData();
                  continue;
               }
            }

            if (action.HasFlag(SolverActions.AdjustInletTemp))
            {
               solution = AdjustFluidInletTempAction(solution);
               action = AcceptSolution(solution);
               if (action == SolverActions.NoAction)
               {
                  break;
               }
               if (action.HasFlag(SolverActions.IncreaseRows))
               {
                  PrepareForIncreaseRows(action, solution);
                  HeatExchanger.RowsCount++;
                  TrySetCircuitData();
                  continue;
               }
            }

            // Equality, not HasFlag: this runs only when AdjustDesignInput is the sole flag left
            // in action.
            if (action == SolverActions.AdjustDesignInput)
            {
               solution = AdjustDesingInputAction(solution);
               action = AcceptSolution(solution);
               if (action == SolverActions.NoAction)
               {
                  break;
               }
               if (action.HasFlag(SolverActions.IncreaseRows))
               {
                  PrepareForIncreaseRows(action, solution);
                  HeatExchanger.RowsCount++;
                  TrySetCircuitData();
                  continue;
               }
            }

            ++iterationCount;
         }
         if (iterationCount >= MAX_SOLVER_ITERATIONS)
         {
            ThrowIfSolverDidNotConverge(iterationCount);
         }

         return solution;
      }

      /// <summary>
      /// The tolerance grows with cover plates, a cover box or a drip tray, and shrinks the length
      /// available for tubes.
      /// </summary>
      protected override void CompleteInputs()
      {
         var toleranceToAdd =
            AlvaNix.FrameRules.GetExtraCoversSize(
              HeatExchanger.FrameData.HasInletSideCoverPlate
              || HeatExchanger.FrameData.HasOutletSideCoverPlate,
              HeatExchanger.FrameData.CoverBoxType != 0,
              HeatExchanger.FrameData.DripTrayType != 0);

         //// Reconstruct tubes per row and finned length from the overall dimensions
         switch (HeatExchanger.DimensioningType)
         {
            // Tubes per row come from the height and from the overall length minus headers height
            // and tolerance. Finned length is set to NaN so that it is derived later.
            case DimensioningType.OverallLengthHeight:
               HeatExchanger.TubesPerRowCount = AlvaNix.FrameRules.GetTubesNumber(
                  HeatExchanger.OverallDimensions.Height,
                  HeatExchanger.OverallDimensions.Length - HeatExchanger.HeadersHeight - toleranceToAdd,
                  HeatExchanger.Geometry.TubePitch,
                  HeatExchanger.Weight,
                  HeatExchanger.FrameData.DripTrayType,
                  false);
               HeatExchanger.FinnedLength = double.NaN;
               break;
            case DimensioningType.OverallLengthOnly:
               HeatExchanger.FinnedLength = double.NaN;
               break;
            // Height-only keeps the user's finned length and derives only the tubes per row from
            // it.
            case DimensioningType.OverallHeightOnly:
               HeatExchanger.TubesPerRowCount = AlvaNix.FrameRules.GetTubesNumber(
                  HeatExchanger.OverallDimensions.Height,
                  HeatExchanger.FinnedLength,
                  HeatExchanger.Geometry.TubePitch,
                  HeatExchanger.Weight,
                  HeatExchanger.FrameData.DripTrayType,
                  false);
               break;
         }

         // Transpose InputsForThermal to Thermal model properties    
         switch (TubesTherm.FirstInputType)
         {
            case InputType.InletTemp:
               TubesTherm.InletTemp = TubesTherm.FirstInput;
               break;
            case InputType.OutletTemp:
               TubesTherm.OutletTempDesign = TubesTherm.FirstInput;
               break;
            default:
               break;
         }

         switch (TubesTherm.SecondInputType)
         {
            case InputType.OutletTemp:
               TubesTherm.OutletTempDesign = TubesTherm.SecondInput;
               break;
            // Mass and volume flow are both copied unconverted into MassFlowRate;
            // InputUnitFlowRate keeps the raw entry.
            case InputType.MassFlow:
            case InputType.VolumeFlow:
               TubesTherm.InputUnitFlowRate = TubesTherm.SecondInput;
               TubesTherm.MassFlowRate = TubesTherm.SecondInput;
               break;
            default:
               break;
         }

         // With an outlet temperature given, density uses the mean temperature, e.g. inlet 10 and
         // outlet 20 give 15. Otherwise it uses whichever single temperature is known.
         if (TubesTherm.SecondInputType == InputType.OutletTemp)
         {
            TubesTherm.TemperatureForDensity = (TubesTherm.InletTemp + TubesTherm.OutletTempDesign) / 2;
         }
         else if (TubesTherm.FirstInputType == InputType.InletTemp)
         {
            TubesTherm.TemperatureForDensity = TubesTherm.InletTemp;
         }
         else
         {
            TubesTherm.TemperatureForDensity = TubesTherm.OutletTempDesign;
         }
      }

      /// <summary>
      /// In manual header mode the inlet and outlet line counts both become the larger of
      /// InletsCount and OutletsCount, e.g. 2 inlets and 3 outlets give 3 each. Otherwise one line
      /// is used.
      /// </summary>
      protected void SetHeaders(double densityInlet, double densityOutlet, double minHeader = 0)
      {
         var lines = HeatExchanger.IsManualHeadersSelection ? Math.Max(HeatExchanger.InletsCount, HeatExchanger.OutletsCount) : 1;
         SetHeaders(densityInlet, densityOutlet, false, false, lines, lines, minHeader);
      }

      protected override AlvaNix.PipeHETypeUsage GetExcludedHETypeUsageForHeader()
      {
         return AlvaNix.PipeHETypeUsage.Mandrel;
      }
      
      protected override IReadOnlyCollection<double> GetExcludedHeaderDiameters()
      {
         return new double[] { 54, 80 }; // DN50 and DN65 cannot be used as headers with mono-geometry
      }

      /// <summary>
      /// The maximum number of fed lines depends on tube material, with copper assumed when no tube
      /// is set, and on whether the headers are opposite.
      /// </summary>
      protected virtual IEnumerable<AlvaNix.CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
      {
         var maxFedLines = AlvaNix.HeaderRules.GetMaximumFedLines(HeatExchanger.TubesData.Tube?.MaterialGroup ?? AlvaNix.MaterialGroupType.Copper,
            false,
            HeatExchanger.WorkingPosition.HasOppositeHeaders);

         // With a manual circuits count the sequence holds only the combination computed for that
         // count. The algorithmic branch returns every allowable combination for the row count.
         if (IsManualCircuitsCount)
         {
            //// (a) Manual select Circuits Count
            AlvaNix.CircuitRules.TryComputeCircuitData(rowsCount,
               HeatExchanger.TubesPerRowCount,
               HeatExchanger.CircuitsCount,
               maxFedLines,
               HeatExchanger.FinnedLength,
               double.PositiveInfinity,
               !HeatExchanger.WorkingPosition.HasOppositeHeaders,
               false,
               out var circuitData);
            return new[] { circuitData };
         }
         else
         {
            //// (b) Algorythm choice Circuits Count
            return GetAllowableCircuitsCombinations(rowsCount, maxFedLines, double.PositiveInfinity, false);
         }
      }

      /// <summary>
      /// Inlet density and viscosity come from the fluid at inlet pressure, converted from bar to
      /// Pa, and at TemperatureForDensity. They feed the pressure-drop solver over the allowable
      /// combinations.
      /// </summary>
      protected override bool TrySetCircuitData()
      {
         var fluidStateInlet = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetStateFromPressTemp(TubesTherm.PressureAtFluidInlet * AlvaNix.Utils.BAR_TO_PA, TubesTherm.TemperatureForDensity);
         var tubesAndFactorsCalculator = new MonoPressureDropSolver(GetAllowableCircuitsCombinations(HeatExchanger.RowsCount).ToList(), HeatExchanger.ToThermodynamicInputs(), fluidStateInlet.Density, fluidStateInlet.DynamicViscosity);
         bool canSearchHeadersDiameters = tubesAndFactorsCalculator.TryOptimizeCircuitNumber(TubesTherm.MaxPressureDrop * 1000, out var circuitData);

         // A combination that comes back is applied, with headers and finned length recomputed,
         // even when the return value is false. The caller reads the return value and the new
         // circuits separately.
         if (circuitData != null)
         {
            HeatExchanger.SetCircuit(circuitData);
            SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity);
            SetFinnedLength();
         }
         return canSearchHeadersDiameters;
      }

      /// <summary>
      /// Runs once before the solve loop. Mass flow and inlet temperature are set first, and the
      /// rows count is set last.
      /// </summary>
      protected override void InitializeInputs()
      {
         SetInternalMassFlowRate();
         SetInternalInletTemp();
         SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity);
         SetFinnedLength();
         SetRowsNumber();
      }

      /// <summary>
      /// Finds the inlet temperature that makes the computed outlet temperature equal the design
      /// outlet, using secant steps that start from the current inlet and the current inlet + 0.2.
      /// </summary>
      protected override ThermoOutputs AdjustFluidInletTempAction(ThermoOutputs outputs)
      {
         var initialGuess = TubesTherm.InletTemp;
         ThermoOutputs solutionOutputs = null;
         var result = AlvaNix.Utils.SecantSolver.Solve(
            d => OutletTempErrorOnInletTemp(d, out solutionOutputs),
            initialGuess,
            initialGuess + 0.2,
            0.001,
            30,
            200,
            3,
            30,
            20,
            1e-12,
            0
            );
         // solutionOutputs holds the outputs of the most recent residual evaluation. On failure
         // TubesTherm.InletTemp keeps the last trial value.
         if (result.Converged)
         {
            TubesTherm.InletTemp = result.FinalX;
            return solutionOutputs;
         }
         else
         {
            throw new ThermoException("ConvergenceMethodFailed");
         }
      }

      /// <summary>
      /// Residual for the secant search. It writes the trial inlet into TubesTherm before solving,
      /// e.g. a computed outlet of 18.5 against a design of 18 returns 0.5.
      /// </summary>
      private double OutletTempErrorOnInletTemp(double inletTemp, out ThermoOutputs outputs)
      {
         TubesTherm.InletTemp = inletTemp;
         var coil = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
         outputs = coil.Solve();
         return outputs.InternalOutletTemperature - TubesTherm.OutletTempDesign;
      }
   }
}
