/*
 * Sizes a single-phase coil to a design capacity. A missing mass flow or inlet temperature comes
 * from a capacity balance, and rows are then added one at a time until circuits fit and the
 * capacity is reached. AcceptSolution turns pressure-drop, capacity and temperature mismatches
 * into combined action flags. AdjustFluidMassFlowAction runs a secant search on mass flow to hit
 * the design outlet temperature. AdjustDesingInputAction writes fluid and air outlet states
 * derived from the design capacity instead of the engine result, and every trial mutates the
 * shared TubesTherm and HeatExchanger state.
 */
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using static AlvaNix.Utils;

namespace QuareTro
{
   internal class MonoCapacitySolver : BaseMonoThermoSolver
   {
      // + if heated or - if cooled (negative power)
      private double CapacityDesign => (HeatExchanger.ThermodynamicData.IsFinHeated ? 1.0 : -1.0) * FinsTherm.CapacityDesign * KW_TO_W;
      /// <summary>
      /// Fraction of the design capacity the result may fall short by, read once from FinsTherm.
      /// </summary>
      public double ToleranceOnCapacity { get; private set; }

      public MonoCapacitySolver(HeatExchanger he) : base(he)
      {
         ToleranceOnCapacity = FinsTherm.CapacityTolerance;
      }

      protected override void SetInternalMassFlowRate()
      {
         // A mass flow given as input is kept as it is.
         if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
         {
            return;
         }

         // The specific heat is taken at the inlet pressure and the mean of the inlet and design
         // outlet temperatures.
         double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                       .GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa, (TubesTherm.OutletTempDesign + TubesTherm.InletTemp) / 2.0, 0.0);

         // The negated capacity gives the fluid side the opposite sign of the air side.
         TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityMono(-CapacityDesign,
                                                                                    TubesTherm.InletTemp,
                                                                                    TubesTherm.OutletTempDesign,
                                                                                    fluidCp) * HOUR_TO_SECOND;
      }
      protected override void SetInternalInletTemp()
      {
         // When the outlet temperature is the first input, the inlet temperature is left
         // unchanged. Otherwise it is derived from the capacity, the flow and the design outlet
         // temperature.
         if (TubesTherm.FirstInputType == InputType.OutletTemp)
         {
            return;
         }

         double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                       .GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa, TubesTherm.OutletTempDesign, 0.0);

         TubesTherm.InletTemp = ThermoUtilities.GetTubesInletTempFromCapacityMono(-CapacityDesign,
                                                                                  TubesTherm.MassFlowRate / HOUR_TO_SECOND,
                                                                                  TubesTherm.OutletTempDesign,
                                                                                  fluidCp);
      }
      protected override void SetRowsNumber()
      {
         // Rows start at 0 and are incremented before each pass, so the first engine run uses one
         // row.
         HeatExchanger.RowsCount = 0;

         bool convergedRowsNumber = false;

         // The loop makes 37 passes, allowing up to 37 rows.
         for (int i = 0; i <= 36; i++)
         {
            HeatExchanger.RowsCount++;

            bool convergedCircuitsCount = TrySetCircuitData();

            // A row count whose circuits cannot be set is skipped, and the next count is tried.
            if (!convergedCircuitsCount)
            {
               convergedRowsNumber = false;
               continue;
            }
            convergedRowsNumber = true;

            // Engine type is not important here, the one with the highest weakness is enough (for performance)
            ThermoOutputs outp = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false).Solve();
            // The search stops at the first row count that reaches design × (1 − tolerance). With
            // 20 kW and 0.05, that means at least 19 kW.
            if (Math.Abs(outp.Capacity * KW_TO_W) >= Math.Abs(CapacityDesign) * (1.0 - ToleranceOnCapacity))
            {
               return;
            }
         }

         // Only a failed circuit setup on the last row throws. If circuits fit but the capacity is
         // never reached, the method returns with 37 rows.
         if (!convergedRowsNumber)
         {
            throw new SolutionNotFoundException("PressureDropTooHigh");
         }
      }
      protected override IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
      {
         var outp = base.GetAllowableCircuitsCombinations(rowsCount).ToList();

         // An empty list raises an exception here, so callers always receive at least one
         // combination.
         if (outp.Count() == 0)
         {
            throw new ThermodynamicException("InvalidCircuit");
         }
         return outp;
      }


      protected override SolverActions AcceptSolution(ThermoOutputs outputs)
      {
         SolverActions action = SolverActions.NoAction;

         // Circuit changes take priority when the piping drop is too high. Only when it is not
         // does the internal drop ask for a mass-flow change. Both checks are skipped for a manual
         // circuit count.
         if (!IsManualCircuitsCount && TubesTherm.MaxPressureDrop < outputs.TotalPipingPressureDrop)
         {
            action |= SolverActions.AdjustTubesCircuits;
         }
         else if (!IsManualCircuitsCount && TubesTherm.MaxPressureDrop < outputs.InternalTotalPressureDrop)
         {
            action |= SolverActions.AdjustFluidMassFlow;
         }

         // This is the same shortfall test as in SetRowsNumber, done in W.
         if (Math.Abs(CapacityDesign) * (1.0 - ToleranceOnCapacity) > Math.Abs(outputs.Capacity * KW_TO_W))
         {
            action |= SolverActions.AdjustOutletTemp;
         }

         // Only an outlet-temperature input is held to the design outlet value.
         if (TubesTherm.FirstInputType == InputType.OutletTemp && !Utils.AreSimilar(TubesTherm.OutletTempDesign, outputs.InternalOutletTemperature))
         {
            action |= SolverActions.AdjustInletTemp;
         }

         if (!Utils.AreSimilar(FinsTherm.CapacityDesign, outputs.Capacity))
         {
            action |= SolverActions.AdjustFluidInletTemp;
         }
         return action;
      }

      protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
      {
         // The secant search starts at the current flow and at 5% above it, with a 0.001 tolerance
         // on the outlet temperature error.
         double m1 = TubesTherm.MassFlowRate / HOUR_TO_SECOND;
         
         ThermoOutputs outs = null;

         var res = Utils.SecantSolver.Solve(
            (double d) => OutletTempErrorOnMassflow(d, out outs),
            m1, m1 * 1.05, 0.001);

         if (res.Converged)
         {
            TubesTherm.MassFlowRate = res.FinalX * HOUR_TO_SECOND;
            return outs;
         }
         throw new ThermoException("ConvergenceMethodFailed");
      }

      protected double OutletTempErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
      {
         TubesTherm.MassFlowRate = massFlowRate * HOUR_TO_SECOND;

         // Headers are set with the liquid density for both arguments.
         SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity);

         // Engine type is not important here, the one with the highest weakness is enough (for performance)
         outputs = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false).Solve();

         // The error is positive when the fluid leaves warmer than the design outlet.
         return outputs.InternalOutletTemperature - TubesTherm.OutletTempDesign;
      }



      protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
      {
         if(EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
         {
            // isItune marks an inlet-temperature input. In that case the outlet is solved from the
            // inlet; otherwise the roles swap and the loop solves the inlet from the given outlet.
            bool isItune = TubesTherm.FirstInputType == InputType.InletTemp;

            double inTemp = isItune ? outputs.InternalInletTemperature : outputs.InternalOutletTemperature;
            double outTemp = isItune ? outputs.InternalOutletTemperature : outputs.InternalInletTemperature;
            
            double initialTemp;

            double fluidCp;
            // This is a fixed-point loop. The specific heat at the mean temperature gives a new
            // end temperature, which changes the mean, and it repeats until two successive values
            // agree.
            do
            {
               initialTemp = outTemp;

               fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                       .GetSpecificHeat(outputs.ExternalOutletPressure, (inTemp + outTemp) / 2.0, 0.0);

               // The capacity sign is flipped for an inlet input, so both directions of the
               // balance use the same helper.
               outTemp = ThermoUtilities.GetTubesOutletTempFromCapacityMono((isItune ? -1 : 1) * CapacityDesign,
                                                                            outputs.InternalMassFlowRate / HOUR_TO_SECOND,
                                                                            inTemp,
                                                                            fluidCp);
            } while (!Utils.AreSimilar(initialTemp, outTemp));

            double outCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                         .GetSpecificHeat(outputs.ExternalOutletPressure, outTemp, 0.0);

            if(isItune)
            {
               // The flag passed here depends on which end was solved. The second value is the
               // temperature times the specific heat at that end.
               outputs.SetMonoInternalState(false, outTemp, outTemp * outCp);
            }
            else
            {
               outputs.SetMonoInternalState(true, outTemp, outTemp * outCp);
            }
         }
         else
         {
            // In this branch the flow was derived from capacity, so the design outlet temperature
            // is used directly.
            double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties)
                                           .GetSpecificHeat(outputs.ExternalOutletPressure, TubesTherm.OutletTempDesign, 0.0);

            outputs.SetMonoInternalState(false, TubesTherm.OutletTempDesign, TubesTherm.OutletTempDesign * fluidCp);
         }

         double enthalpyOut = ThermoUtilities.GetOutletEnthalpy(CapacityDesign, FinsTherm.DryAirFlowRate / HOUR_TO_SECOND, FinsTherm.HIn);

         FiniteVolumeOutputs fvOutput = outputs.FiniteVolumesOutputs.Last();

         // The humidity ratio is clamped between 0 and the inlet value, so the design outlet air
         // never gains moisture or goes negative.
         double humRatio = Math.Max(0.0, Math.Min(FinsTherm.XIn, ThermoUtilities.GetHumRatioFromEnthSlopeDiagram(fvOutput.AirInlet.Enthalpy,
                                                                                fvOutput.AirInlet.HumidityRatio,
                                                                                fvOutput.AirOutlet.Enthalpy,
                                                                                fvOutput.AirOutlet.HumidityRatio,
                                                                                enthalpyOut)));

         double temperature = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromEnthalpyHumRatio(enthalpyOut, humRatio, outputs.ExternalOutletPressure).Temperature;

         double fluidCpOut = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromTemperature(0.5 * (FinsTherm.InletTemp + temperature), 0.5 * (FinsTherm.XIn + humRatio), outputs.ExternalOutletPressure).SpecificHeat;

         double deltaWater = (FinsTherm.XIn - humRatio) * FinsTherm.DryAirFlowRate;

         // The sensible figure is 0 for heated fins or when condensate is within 1e-5. Otherwise
         // it is computed as in the evaporator solver.
         double capacitySensible = HeatExchanger.ThermodynamicData.IsFinHeated || Utils.AreSimilar(deltaWater, 0.0, 0.00001) ? 0.0 :  Math.Abs(CapacityDesign - ThermoUtilities.ComputeCapacitySensible(FinsTherm.DryAirFlowRate / HOUR_TO_SECOND, FinsTherm.InletTemp, temperature, fluidCpOut)) / KW_TO_W;

         outputs.SetExternalOutletState(FinsTherm.CapacityDesign, capacitySensible, temperature, humRatio,
                                        enthalpyOut, outputs.ExternalOutletPressure, deltaWater);

         return outputs;
      }
   }
}
