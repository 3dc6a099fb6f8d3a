/*
 * Chooses a thermodynamic solver from the heat exchanger's type code and the fins-side calculation
 * goal. Each coil family maps the Rating goal to a rating solver. A Temperature goal with non-zero
 * inlet RH goes to a latent solver where one exists; for mono coils this also requires that the
 * coil is not fin-heated. Any other Temperature goal is turned into a design capacity written onto
 * FinsSide before a capacity solver is returned, so Create changes its input. Reversible heat
 * pumps get RevThermoSolver, and any other code throws.
 */
using System;
using AlvaNix;
using ELTERIA;
using QuareTro;
using QuareTro.Algorithms.Thermodynamics.Solvers;

namespace Renneren
{
    /// <summary>Factory to create the ThermoSolver based on the HeatExchanger Type</summary>
    public static class ThermoSolverFactory
    {
        #region Methods

        /// <summary>Creates a new instance of <see cref="BaseThermoSolver"/></summary>
        /// <param name="he">The heat exchanger</param>
        internal static BaseThermoSolver Create(HeatExchanger he)
        {
            switch (he.Type.Code)
            {
                case HeatExchangerCode.AIR_HTD_COIL:
                case HeatExchangerCode.AIR_CHW_COIL:
                case HeatExchangerCode.AIR_HGW_COIL:
                case HeatExchangerCode.AIR_5050_COIL:
                case HeatExchangerCode.WTR_CHW_COIL:
                    if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Rating)
                        return new MonoRatingSolver(he);
                    // The latent solver is used only for coils that are not fin-heated and whose
                    // inlet RH is not similar to zero.
                    if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature &&
                        !he.ThermodynamicData.IsFinHeated &&
                        !Utils.AreSimilar(he.ThermodynamicData.FinsSide.RHIn, 0))
                        return new MonoTempLatentSolver(he);
                    else
                    {
                        // Reached for the Capacity goal and for Temperature goals with dry inlet
                        // air or fin heating; only the Temperature case needs a capacity derived
                        // here.
                        if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature)
                        {
                            // The outlet enthalpy at the design temperature is taken at the inlet
                            // humidity ratio and the working pressure.
                            var outputEnthalpy = ExternalFluids.Get(he.ThermodynamicData.FinsSide.Fluid.Id).GetStateFromTemperature(
                                                     he.ThermodynamicData.FinsSide.OutletTempDesign, 
                                                     he.ThermodynamicData.FinsSide.XIn, 
                                                     he.ThermodynamicData.FinsSide.WorkPressure).Enthalpy;
                            // Dry air flow per second times the enthalpy drop, divided by 1000.
                            // Example: a flow of 3600 gives 1 per second, and HIn 50000 with
                            // outlet 40000 gives 10, which capacity solvers such as
                            // CondCapacitySolver later multiply by 1000. Abs makes heating and
                            // cooling both positive.
                            he.ThermodynamicData.FinsSide.CapacityDesign = Math.Abs(he.ThermodynamicData.FinsSide.DryAirFlowRate / 3600 * 
                                                                                    (he.ThermodynamicData.FinsSide.HIn - outputEnthalpy) /
                                                                                    1000);
                        }
                        return new MonoCapacitySolver(he);
                    }
                case HeatExchangerCode.DX_CLG_COIL_A:
                    if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Rating)
                        return new EvapRatingSolver(he);
                    else if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature && !Utils.AreSimilar(he.ThermodynamicData.FinsSide.RHIn, 0))
                        return new EvapTempLatentSolver(he);
                    else
                    {
                        if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature)
                        {
                            var outputEnthalpy = ExternalFluids.Get(he.ThermodynamicData.FinsSide.Fluid.Id).GetStateFromTemperature(
                                he.ThermodynamicData.FinsSide.OutletTempDesign,
                                he.ThermodynamicData.FinsSide.XIn,
                                he.ThermodynamicData.FinsSide.WorkPressure).Enthalpy;
                            // The same dry-air enthalpy conversion as for mono coils, used before
                            // returning EvapCapacitySolver.
                            he.ThermodynamicData.FinsSide.CapacityDesign = Math.Abs(he.ThermodynamicData.FinsSide.DryAirFlowRate / 3600 *
                                                                                    (he.ThermodynamicData.FinsSide.HIn - outputEnthalpy) /
                                                                                    1000);
                        }
                        return new EvapCapacitySolver(he);
                    }
                // DX heating coils have no latent branch, so every Temperature goal is converted
                // to a capacity.
                case HeatExchangerCode.DX_HTD_COIL_A:
                case HeatExchangerCode.DX_HTD_COIL_B:
                    if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Rating)
                        return new CondRatingSolver(he);
                    else
                    {
                        if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature)
                        {
                            var outputEnthalpy = ExternalFluids.Get(he.ThermodynamicData.FinsSide.Fluid.Id).GetStateFromTemperature(
                                he.ThermodynamicData.FinsSide.OutletTempDesign,
                                he.ThermodynamicData.FinsSide.XIn,
                                he.ThermodynamicData.FinsSide.WorkPressure).Enthalpy;
                            he.ThermodynamicData.FinsSide.CapacityDesign = Math.Abs(he.ThermodynamicData.FinsSide.DryAirFlowRate / 3600 *
                                                                                    (he.ThermodynamicData.FinsSide.HIn - outputEnthalpy) /
                                                                                    1000);
                        }
                        return new CondCapacitySolver(he);
                    }
                case HeatExchangerCode.REVERSIBLE_HP:
                    return new RevThermoSolver(he);
                default:
                    // Unhandled type codes throw, with the code's name as the message.
                    throw new NotImplementedException(he.Type.Code.ToString());
            }
        }

        #endregion Methods
    }
}
