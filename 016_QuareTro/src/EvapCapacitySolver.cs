/*
 * Sizes an evaporator coil for a design capacity. SetInternalMassFlowRate turns the capacity into
 * a first refrigerant mass flow and keeps it in MassFlowateForCapacity, and SetRowsNumber fixes
 * the coil at one row. AcceptSolution checks each engine result against capacity, outlet quality
 * and superheat, then combines the needed actions as flags. AdjustFluidMassFlowAction runs a
 * secant search on the superheat error, and every trial overwrites the shared
 * TubesTherm.MassFlowRate. AdjustDesingInputAction rebuilds the air outlet state from the design
 * capacity and the slope of the last finite volume.
 */
using AlvaNix;
using static AlvaNix.Utils;
using Renneren;
using System;
using System.Linq;

namespace QuareTro
{
   internal class EvapCapacitySolver : BaseEvapThermoSolver
   {
      public double ToleranceOnCapacity { get; private set; }
      /// <summary>
      /// Design capacity in W with its sign flipped, the same cooled-air sign the mono solver uses.
      /// A design of 5 kW gives -5 * KW_TO_W.
      /// </summary>
      private double CapacityDesign => -1 * FinsTherm.CapacityDesign * KW_TO_W;
      /// <summary>
      /// Capacity-derived flow that AcceptSolution restores when the capacity falls short and the
      /// current flow has dropped below it.
      /// </summary>
      private double MassFlowateForCapacity { get; set; }

      public EvapCapacitySolver(HeatExchanger he) : base(he)
      {
         ToleranceOnCapacity = FinsTherm.CapacityTolerance;
      }

      protected override void SetInternalMassFlowRate()
      {
         // Refrigerant properties are taken at the evaporating pressure (bar converted to Pa) and
         // the inlet quality. Only the vapour latent heat and specific heat are used from this
         // state.
         InternalFluidState iState = ((BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass))
                                                   .GetStateFromPressQuality(TubesTherm.EvaporatingPressure * BAR_TO_PA,
                                                                             InletQuality);

         double latentHeat = iState.VaporLatentHeat;
         double fluidCp = iState.VaporSpecificHeat;

         // The capacity is passed here with a positive sign, unlike CapacityDesign. The helper's
         // per-second result is scaled by HOUR_TO_SECOND to the unit TubesTherm stores, and other
         // methods divide by the same factor to get back.
         TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityEvap(FinsTherm.CapacityDesign * KW_TO_W, InletQuality, OutletQualityGoal, latentHeat, TubesTherm.Superheating, fluidCp) * HOUR_TO_SECOND;

         MassFlowateForCapacity = TubesTherm.MassFlowRate;
      }

      protected override void SetRowsNumber()
      {
         // The evaporator capacity solver performs no row search and always uses one row.
         HeatExchanger.RowsCount = 1;
      }

      protected override SolverActions AcceptSolution(ThermoOutputs outputs)
      {
         SolverActions act = SolverActions.NoAction;

         // Capacity counts as short when the result is below design × (1 − tolerance). With a
         // design of 10 and a tolerance of 0.05 the threshold is 9.5, so a result of 9.2 triggers
         // AdjustOutletTemp.
         if (Math.Abs(FinsTherm.CapacityDesign * (1.0 - ToleranceOnCapacity)) > Math.Abs(outputs.Capacity))
         {
            act |= SolverActions.AdjustOutletTemp;
            if (outputs.InternalMassFlowRate < MassFlowateForCapacity)
            {
               TubesTherm.MassFlowRate = MassFlowateForCapacity;
            }
         }

         // With a goal of 1.0, the outlet quality must reach 0.99. Superheat must also be at least
         // the target, or the mass flow is adjusted.
         if(outputs.InternalOutletQuality < OutletQualityGoal * 0.99 || outputs.InternalSuperHeating < TubesTherm.Superheating)
         {
            act |= SolverActions.AdjustMassFlow;
         }

         // Flags are OR-ed together, so a single pass can request several adjustments.
         if (!Utils.AreSimilar(FinsTherm.CapacityDesign, outputs.Capacity))
         {
            act |= SolverActions.AdjustFluidInletTemp;
         }

         return act;
      }

      protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
      {
         outputs.SetEvapInternalState(true, TubesTherm.Superheating);

         // The air outlet enthalpy follows from the signed design capacity, the dry air flow per
         // second and the inlet enthalpy.
         double enthalpyOut = ThermoUtilities.GetOutletEnthalpy(CapacityDesign, FinsTherm.DryAirFlowRate / HOUR_TO_SECOND, FinsTherm.HIn);

         FiniteVolumeOutputs fvOutput = outputs.FiniteVolumesOutputs.Last();

         // The humidity ratio for that enthalpy is read off the line through the last finite
         // volume's air inlet and outlet points. The design state therefore follows the
         // dehumidification slope the engine found there.
         double humidityRatio = ThermoUtilities.GetHumRatioFromEnthSlopeDiagram(fvOutput.AirInlet.Enthalpy,
                                                                                fvOutput.AirInlet.HumidityRatio,
                                                                                fvOutput.AirOutlet.Enthalpy,
                                                                                fvOutput.AirOutlet.HumidityRatio,
                                                                                enthalpyOut);

         double temperature = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromEnthalpyHumRatio(enthalpyOut, humidityRatio, outputs.ExternalOutletPressure).Temperature;

         // The air specific heat is evaluated at the mean of the inlet and outlet temperatures and
         // humidity ratios.
         double fluidCp = ExternalFluids.Get(FinsTherm.Fluid.Id).GetStateFromTemperature(0.5 * (FinsTherm.InletTemp + temperature), 0.5 * (FinsTherm.XIn + humidityRatio), outputs.ExternalOutletPressure).SpecificHeat;

         // Condensed water is the drop in humidity ratio times the dry air flow in its stored
         // unit, without the per-second conversion.
         double deltaWater = (FinsTherm.XIn - humidityRatio) * FinsTherm.DryAirFlowRate;

         // This is the absolute gap between the design capacity and the value
         // ComputeCapacitySensible gives for the air temperature change, converted back to kW.
         double capacitySensible = Math.Abs(CapacityDesign - ThermoUtilities.ComputeCapacitySensible(FinsTherm.DryAirFlowRate / HOUR_TO_SECOND, FinsTherm.InletTemp, temperature, fluidCp)) / KW_TO_W;

         outputs.SetExternalOutletState(FinsTherm.CapacityDesign, capacitySensible, temperature, humidityRatio,
                                        enthalpyOut, outputs.ExternalOutletPressure, deltaWater);

         return outputs;
      }

      protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
      {
         if(outputs.InternalOutletQuality < OutletQualityGoal)
         {
            // The flow is scaled by the achieved quality rise over the needed rise. With an inlet
            // of 0.2, an outlet of 0.8 and a goal of 1.0, the factor is 0.6 / 0.8 = 0.75.
            TubesTherm.MassFlowRate *= (outputs.InternalOutletQuality - outputs.InternalInletQuality) / (OutletQualityGoal - outputs.InternalInletQuality);
         }

         double m1 = TubesTherm.MassFlowRate / HOUR_TO_SECOND;
         // Both conditions together mean m1 > 1. For m1 = 3 the second start is 2.9, while for m1
         // = 0.5 it is 0.475.
         double m2 = (m1 - 0.1 > 0.0 && 0.1 * m1 > 0.1) ? m1 - 0.1 : m1 * 0.95;

         ThermoOutputs outs = null;

         // The closure writes each trial's engine outputs into outs, so outs holds the outputs of
         // the last evaluation. Convergence is tested against a 0.1 tolerance on the superheat
         // error.
         var res = Utils.SecantSolver.Solve(
            (double d) => SuperHeatingErrorOnMassflow(d, out outs),
            m1, m2,
            0.1);

         if (res.Converged)
         {
            TubesTherm.MassFlowRate = res.FinalX * HOUR_TO_SECOND;

            return outs;
         }
         // On failure, TubesTherm.MassFlowRate keeps the value of the last trial.
         throw new ThermoException("ConvergenceMethodFailed");
      }
      private double SuperHeatingErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
      {
         // Each trial writes its flow into shared state, and the headers are reset before the
         // engine runs.
         TubesTherm.MassFlowRate = massFlowRate * HOUR_TO_SECOND;

         SetHeadersGasCircuits();

         // Engine type is not important here, the one with the highest weakness is enough (for performance)
         outputs = new EvapCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false).Solve();

         // The error is positive when superheat exceeds the target.
         return outputs.InternalSuperHeating - TubesTherm.Superheating;
      }
   }
}
