using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Thermodynamic solver for mono coil simple control
    /// </summary>
    internal class MonoTempLatentSolver : BaseMonoThermoSolver
    {
        #region Internal members

        // maximum mass flow rate if final air temp must be fixed
        // used in P/Q = 0,23  or  T'-T'' = f(P/Q)
        // T' : inlet temperature, T'' = final air requested temperature
        private double InternalMassFlowRateMax { get; }

        // minimum mass flow rate if final air temp must be fixed
        // used in P/Q = 0,23  or  T'-T'' = f(P/Q)
        // T' : inlet temperature, T'' = final air requested temperature
        private double InternalMassFlowRateMin { get; }

        // internal inlet temperature min in C
        // used in P/Q = 0,23  or  T'-T'' = f(P/Q)
        // T' = final air requested temperature, T'' = initial liquid temp
        // if final air temp requested is not fixed, there is no limit on initial liquid temperature 
        private double InternalInletTempMin { get; }

        // internal inlet temperature max in C
        // used in P/Q = 0,23  or  T'-T'' = f(P/Q)
        // T' = final air requested temperature, T'' = initial liquid temp
        // if final air temp requested is not fixed, there is no limit on initial liquid temperature 
        private double InternalInletTempMax { get; }

        // specific heat CP of the fluid, specify Tin to limit fagging iterations number
        public double InternalSpecificHeat { get; }

        //to be set to metter by metter
        public double HumidityPrevision { set; get; }

        public double ToleranceOnCapacity { get; private set; }//% da FinsTherm
        public double ToleranceOnTemperature { get; private set; }//in °C da FinsTherm

        #endregion

        //--------------------------------------------------------------------------------------------------------------------

        #region Constructors

        /// <summary>
        /// Thermodynamic solver constructor for mono coil simple control
        /// </summary>
        /// <param name="he">heat exchanger to be sized</param>
        public MonoTempLatentSolver(HeatExchanger he) : base(he)
        {
            //c'è bisogno di mediare varie temperature a caso per ricavare una specific heat

            BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);
            // Cp is taken at the mean of the liquid inlet and design outlet temperatures. It
            // serves as one fixed value for every flow and inlet-temperature estimate, which
            // avoids a property lookup on each iteration.
            InternalSpecificHeat = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa, (TubesTherm.OutletTempDesign + TubesTherm.InletTemp) / 2, 0.0);
            // Humidity bounds at the saturation line: the design air outlet temperature gives the
            // driest possible outlet air, and the liquid inlet temperature gives the other bound.
            // Both are capped at the air inlet humidity, because the coil cannot add moisture.
            double xStarWorst_toCalculateMinMass = Math.Min(ext.GetSaturationHumidity(FinsTherm.OutletTempDesign, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);
            double xStarBest_toCalculateMaxMass = Math.Min(ext.GetSaturationHumidity(TubesTherm.InletTemp, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);
            // The worst and best names cross over on purpose: each enthalpy pairs the design
            // outlet temperature with the humidity bound that gives the smaller or larger duty, so
            // the two powers bracket the real load.
            double hOutWorst_toCalculateMinMass = ext.GetEnthalpy(FinsTherm.OutletTempDesign, xStarBest_toCalculateMaxMass, FinsTherm.WorkPressure * 1000);
            double hOutBest_toCalculateMaxMass = ext.GetEnthalpy(FinsTherm.OutletTempDesign, xStarWorst_toCalculateMinMass, FinsTherm.WorkPressure * 1000); 
            
            // Dry-air flow is given per hour, so dividing by 3600 gives kg/s; multiplied by the
            // enthalpy drop, this gives the duty in W. Abs keeps the sign convention out of the
            // bracket.
            double powerToExchange_toCalculateMinMass = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (hOutWorst_toCalculateMinMass - FinsTherm.HIn));
            double powerToExchange_toCalculateMaxMass = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (hOutBest_toCalculateMaxMass - FinsTherm.HIn));

            // NaN marks the limits that do not apply to the current input mode; only the pair that
            // matches the unknown variable is filled in below.
            InternalInletTempMin = double.NaN;
            InternalInletTempMax = double.NaN;
            InternalMassFlowRateMax = double.NaN;
            InternalMassFlowRateMin = double.NaN;

            // The liquid outlet temperature is fixed, so the flow rate is the unknown: the smaller
            // duty gives the maximum flow, widened by 10%, and the larger duty gives the minimum
            // flow, narrowed by 10%.
            if (TubesTherm.SecondInputType == InputType.OutletTemp)
            {
                InternalMassFlowRateMax = ThermoUtilities.GetTubesMassflowFromCapacityMono(powerToExchange_toCalculateMinMass, TubesTherm.InletTemp, TubesTherm.OutletTempDesign, InternalSpecificHeat) * 1.1;
                InternalMassFlowRateMin = ThermoUtilities.GetTubesMassflowFromCapacityMono(powerToExchange_toCalculateMaxMass, TubesTherm.InletTemp, TubesTherm.OutletTempDesign, InternalSpecificHeat) * 0.9;
            }
            else if (TubesTherm.FirstInputType == InputType.OutletTemp)
            {
                double inletTempFromMaxPower = ThermoUtilities.GetTubesInletTempFromCapacityMono(powerToExchange_toCalculateMaxMass, TubesTherm.MassFlowRate / 3600, TubesTherm.OutletTempDesign, InternalSpecificHeat);
                double inletTempFromMinPower = ThermoUtilities.GetTubesInletTempFromCapacityMono(powerToExchange_toCalculateMinMass, TubesTherm.MassFlowRate / 3600, TubesTherm.OutletTempDesign, InternalSpecificHeat);
                InternalInletTempMin = inletTempFromMaxPower - Math.Abs(inletTempFromMaxPower) * 0.1;          
                InternalInletTempMax = inletTempFromMinPower + Math.Abs(inletTempFromMinPower) * 0.1;
            }

            else
            {
                // Both inputs are fixed, so each bracket collapses to a single value and the flow
                // is stored in kg/s.
                InternalInletTempMin = InternalInletTempMax = TubesTherm.InletTemp;
                InternalMassFlowRateMax = InternalMassFlowRateMin = TubesTherm.MassFlowRate / 3600;
            }          
            ToleranceOnCapacity = FinsTherm.CapacityTolerance;
            ToleranceOnTemperature = FinsTherm.TemperatureTolerance;
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------------------

        #region Internal methods

        /// <summary>
        /// Set a reasonable initial internal (fluid) mass flow rate
        /// The fluid subsystem mass flow rate in Kg/s
        /// </summary>
        protected override void SetInternalMassFlowRate()
        {
            // A flow rate given by the user is kept; only a computed flow is seeded from the lower
            // bound.
            if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
            {
                return;
            }
            TubesTherm.MassFlowRate = InternalMassFlowRateMin * 3600;
        }

        /// <summary>
        /// Set a reasonable initial internal inlet temperature
        /// in °C
        /// </summary>
        protected override void SetInternalInletTemp()
        {
            if (TubesTherm.FirstInputType == InputType.InletTemp)
            {
                return;
            }
            TubesTherm.InletTemp = InternalInletTempMin;
        }


        /// <summary>
        /// Set a reasonable initial internal rows number
        /// </summary>
        protected override void SetRowsNumber()
        {
            // One row is added at a time, starting from a single row, until the air outlet
            // temperature and the predicted duty are both met. The row count is capped at 36.
            if (TubesTherm.SecondInputType == InputType.OutletTemp)
            {
                HeatExchanger.RowsCount = 1;
                ThermoOutputs outputs;
                BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);
                double xInFin = Math.Min(ext.GetSaturationHumidity(FinsTherm.OutletTempDesign, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);
                double xInTube = Math.Min(ext.GetSaturationHumidity(TubesTherm.InletTemp, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);
                //Comincio col minimo mass flow rate
                bool bfind = false;
                int iterations = 0;
                TubesTherm.MassFlowRate = InternalMassFlowRateMin * 3600;

                // The first reference point pairs the design air outlet temperature with the mean
                // of the two humidity bounds, so the first slope estimate has two points to use.
                double temperature1 = FinsTherm.OutletTempDesign;
                double humidity1 = (xInTube + xInFin) / 2;
                do
                {
                    // When no valid circuit layout exists for this row count, more rows are tried
                    // instead. The iteration counter does not grow on this path, so only the
                    // 36-row cap ends it.
                    if (!TrySetCircuitData())
                    {
                        bfind = false;
                        this.HeatExchanger.RowsCount++;
                        continue;
                    }
                    //Set the number of rows and mass flow rate and solve
                    bfind = true;
                    var engine = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
                    outputs = engine.Solve();

                    //Check, if the outlet temperature is reached, with the minimum mass flow rate
                    // If not, add a row
                    double temperature2 = outputs.ExternalOutletTemperature;
                    double humidity2 = outputs.ExternalOutletHumidityRatio;

                    double diffTemperature = temperature2 - temperature1;

                    // if humidity is under control, there is no need to try a new guess
                    if (humidity2 >= FinsTherm.XIn)
                    {
                        HumidityPrevision = Math.Min(FinsTherm.XIn, Math.Max(0, humidity2));
                    }
                    else if (Math.Abs(diffTemperature) > 1e-9)
                    {
                        // if FinsTherm.OutletTempDEsign is the answer
                        bool bIsInside = FinsTherm.OutletTempDesign >= Math.Min(temperature1, temperature2) && FinsTherm.OutletTempDesign <= Math.Max(temperature1, temperature2);
                        // Slope of outlet humidity against outlet temperature between the last two
                        // engine runs, in kg/kg per °C. For example, humidities 0.010 and 0.009 at
                        // 14 °C and 13 °C give l = 0.001, so a 12 °C target predicts 0.009 + 0.8 *
                        // 0.001 * (12 - 13) = 0.0082.
                        double l = (humidity2 - humidity1) / diffTemperature;
                        // Interpolates when the design temperature lies between the two runs;
                        // otherwise it extrapolates from the latest run, damped by 0.8 so that a
                        // far target does not overshoot the humidity guess.
                        HumidityPrevision = bIsInside ? humidity1 + l * (FinsTherm.OutletTempDesign - temperature1) : humidity2 + 0.8 * l * (FinsTherm.OutletTempDesign - temperature2);
                        // Caps the guess just below saturation at the design outlet temperature,
                        // so the air can never be predicted to leave wetter than saturated.
                        HumidityPrevision = Math.Min(0.999 * xInFin, HumidityPrevision);
                        // Keeps the predicted humidity at or below both the inlet humidity and the
                        // higher of the two measured humidities, so a guess never adds moisture to
                        // the air.
                        HumidityPrevision = Math.Min(HumidityPrevision, Math.Min(FinsTherm.XIn, Math.Max(humidity1, humidity2)));

                    }
                    else
                    {
                        HumidityPrevision = Math.Min(0.999 * xInFin, Math.Min(FinsTherm.XIn, humidity2));
                    }

                    // A negative humidity guess while the air is still warmer than the target
                    // means the extrapolation has failed; one more row is added and the guess is
                    // retried with the newest point.
                    if (HumidityPrevision < 0 && FinsTherm.OutletTempDesign < temperature2)
                    {
                        this.HeatExchanger.RowsCount++;
                        temperature1 = temperature2;
                        humidity1 = humidity2;
                        iterations++;
                        continue;
                    }

                    double hOut = ext.GetEnthalpy(FinsTherm.OutletTempDesign, HumidityPrevision, FinsTherm.WorkPressure * 1000);

                    double powerToExchange = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (hOut - FinsTherm.HIn));//el power già exchanged è dentro l'engine power of dhvac in thermo outputs

                    bool rowAdded = false;
                    // The capacity check compares engine capacity in kW (times 1000) against the
                    // predicted duty in W. A row is added only when the air is still warmer than
                    // the design temperature, so a coil that is already too cold never gains rows.
                    if (FinsTherm.OutletTempDesign + ToleranceOnTemperature < outputs.ExternalOutletTemperature || Math.Abs(outputs.Capacity * 1000) < Math.Abs(powerToExchange) * (1 - ToleranceOnCapacity))// la potenza è già stata scambiata è il fatto che il fluido è scambiato la dice tutta. 
                    {
                        if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                        {
                            this.HeatExchanger.RowsCount++;
                            rowAdded = true;
                        }
                    }

                    // The loop stops only when no row was added in this pass and the outlet
                    // humidity has settled, changing by less than 0.1% relative. If humidity2 is
                    // 0, the division gives infinity or NaN and the test fails, so the loop goes
                    // on.
                    if (!rowAdded && Math.Abs(humidity1 - humidity2) / humidity2 < 1E-3)
                    {
                        // Before leaving the loop, the flow is set to carry the predicted air-side
                        // power between the liquid inlet and design outlet temperatures, and the
                        // headers are resized for that flow.
                        TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityMono(powerToExchange, TubesTherm.InletTemp, TubesTherm.OutletTempDesign, InternalSpecificHeat) * 3600;
                        SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity, 0);
                        break;
                    }
                    
                    //Not reached: need to decrease mass flow rate, The rows number will be reset to dafault on next engine solver execution
                    TubesTherm.MassFlowRate = ThermoUtilities.GetTubesMassflowFromCapacityMono(powerToExchange, TubesTherm.InletTemp, TubesTherm.OutletTempDesign, InternalSpecificHeat) * 3600;
                    SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity, 0);

                    temperature1 = temperature2;

                    humidity1 = humidity2;

                    iterations++;
                } while (this.HeatExchanger.RowsCount < 36 && iterations < MAX_SOLVER_ITERATIONS);

                if (iterations >= MAX_SOLVER_ITERATIONS)
                {
                    ThrowIfSolverLoopDidNotConverge("mono temp latent row search", iterations);
                }
                // A false bfind means the last pass found no valid circuit layout for any row
                // count it tried.
                if (!bfind)
                {
                    throw new SolutionNotFoundException("PressureDropTooHigh");
                }
            }

            else if (TubesTherm.FirstInputType == InputType.OutletTemp)
            {
                //Nel caso di OutletResult Temperature uso lo stesso metodo del caso OutletResult Temperature = False
                //ma con la portata istanziata direttamente alla massima, trattando la temperature di entrata come un OutletResult
                // e il risultato come una attesa tipo outlet testing. ossia se temperature è maggiore di quella target -> ciclo
                HeatExchanger.RowsCount = 1;
                ThermoOutputs outputs;
                BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);
                double xInFin = Math.Min(ext.GetSaturationHumidity(FinsTherm.OutletTempDesign, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);
                double xInTube = Math.Min(ext.GetSaturationHumidity(InternalInletTempMin, FinsTherm.WorkPressure * 1000), FinsTherm.XIn);

                bool bfind = false;
                int iterations = 0;
                // The search starts from the lowest allowed inlet temperature, at the fixed liquid
                // flow.
                TubesTherm.InletTemp = InternalInletTempMin;
                double temperature1 = FinsTherm.OutletTempDesign;
                double humidity1 = (xInTube + xInFin) / 2;

                do
                {
                    if (!TrySetCircuitData())
                    {
                        bfind = false;
                        this.HeatExchanger.RowsCount++;
                        continue;
                    }
                    //Set the number of rows and mass flow rate and solve
                    bfind = true;
                    var engine = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
                    outputs = engine.Solve();

                    //Check, if the outlet temperature is reached, with the minimum mass flow rate
                    // If not, add a row
                    double temperature2 = outputs.ExternalOutletTemperature;
                    double humidity2 = outputs.ExternalOutletHumidityRatio;

                    double diffTemperature = temperature2 - temperature1;

                    // if humidity is under control, there is no need to try a new guess
                    if (humidity2 >= FinsTherm.XIn)
                    {
                        HumidityPrevision = Math.Min(FinsTherm.XIn, Math.Max(0, humidity2));
                    }
                    else if (Math.Abs(diffTemperature) > 1e-9)
                    {
                        // if FinsTherm.OutletTempDEsign is the answer
                        bool bIsInside = FinsTherm.OutletTempDesign >= Math.Min(temperature1, temperature2) && FinsTherm.OutletTempDesign <= Math.Max(temperature1, temperature2);
                        double l = (humidity2 - humidity1) / diffTemperature;
                        HumidityPrevision = bIsInside ? humidity1 + l * (FinsTherm.OutletTempDesign - temperature1) : humidity2 + 0.8 * l * (FinsTherm.OutletTempDesign - temperature2);
                        HumidityPrevision = Math.Min(0.999 * xInFin, HumidityPrevision);
                        HumidityPrevision = Math.Min(HumidityPrevision, Math.Min(FinsTherm.XIn, Math.Max(humidity1, humidity2)));

                    }
                    else
                    {
                        HumidityPrevision = Math.Min(0.999 * xInFin, Math.Min(FinsTherm.XIn, humidity2));
                    }

                    if (HumidityPrevision < 0 && FinsTherm.OutletTempDesign < temperature2)
                    {
                        this.HeatExchanger.RowsCount++;
                        temperature1 = temperature2;
                        humidity1 = humidity2;
                        iterations++;
                        continue;
                    }

                    double hOut = ext.GetEnthalpy(FinsTherm.OutletTempDesign, HumidityPrevision, FinsTherm.WorkPressure * 1000);

                    double powerToExchange = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (hOut - FinsTherm.HIn));//el power già exchanged è dentro l'engine power of dhvac in thermo outputs

                    if (FinsTherm.OutletTempDesign + ToleranceOnTemperature < outputs.ExternalOutletTemperature || Math.Abs(outputs.Capacity * 1000) < Math.Abs(powerToExchange) * (1 - ToleranceOnCapacity))// la potenza è già stata scambiata è il fatto che il fluido è scambiato la dice tutta. 
                    {
                        if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                        {
                            this.HeatExchanger.RowsCount++;
                            temperature1 = temperature2;

                            humidity1 = humidity2;

                            iterations++;
                            continue;
                        }

                    }                    

                    // Cp is looked up at the liquid design outlet temperature here, not at the
                    // mean used for the bracket.
                    double tubesCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(TubesTherm.PressureAtFluidInletInPa, TubesTherm.OutletTempDesign, 0.0);
                    double targetTubesInletTemp = ThermoUtilities.GetTubesInletTempFromCapacityMono(powerToExchange, TubesTherm.MassFlowRate / 3600, TubesTherm.OutletTempDesign, tubesCp);
                    // The new inlet temperature is clamped into the bracket set in the
                    // constructor.
                    targetTubesInletTemp = Math.Max(InternalInletTempMin, Math.Min(InternalInletTempMax, targetTubesInletTemp));

                    // The search is treated as converged once the inlet temperature moves by no
                    // more than the 0.05 tolerance between passes.
                    if (Utils.AreSimilar(TubesTherm.InletTemp, targetTubesInletTemp, 0.05))
                    {
                        TubesTherm.InletTemp = targetTubesInletTemp;
                        break;
                    }

                    TubesTherm.InletTemp = targetTubesInletTemp;

                    temperature1 = temperature2;

                    humidity1 = humidity2;

                    iterations++;
                } while (this.HeatExchanger.RowsCount < 36 && iterations < MAX_SOLVER_ITERATIONS);

                if (iterations >= MAX_SOLVER_ITERATIONS)
                {
                    ThrowIfSolverLoopDidNotConverge("mono temp latent row search (inlet temp)", iterations);
                }
                if (!bfind)
                {
                    throw new SolutionNotFoundException("PressureDropTooHigh");
                }
            }

            else
            {
                HeatExchanger.RowsCount = 1;
                ThermoOutputs outputs;
                BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);

                bool bfind = false;
                int iterations = 0;
                do
                {
                    if (!TrySetCircuitData())
                    {
                        bfind = false;
                        this.HeatExchanger.RowsCount++;
                        continue;
                    }
                    //Set the number of rows and mass flow rate and solve                  
                    bfind = true;
                    var engine = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
                    outputs = engine.Solve();
                    HumidityPrevision = outputs.ExternalOutletHumidityRatio;

                    // With both liquid inputs fixed, only rows are searched: the first row count
                    // that brings the air within tolerance of the design temperature is accepted.
                    if (FinsTherm.OutletTempDesign + ToleranceOnTemperature >= outputs.ExternalOutletTemperature)
                    {
                        break;
                    }
                    this.HeatExchanger.RowsCount++;
                    iterations++;

                } while (this.HeatExchanger.RowsCount < 36 && iterations < MAX_SOLVER_ITERATIONS);

                if (iterations >= MAX_SOLVER_ITERATIONS)
                {
                    ThrowIfSolverLoopDidNotConverge("mono temp latent row search (inlet temp)", iterations);
                }
                if (!bfind)
                {
                    throw new SolutionNotFoundException("PressureDropTooHigh");
                }
            }
        }

        /// <summary>
        /// Find the possibile circuits combination 
        /// </summary>
        /// <param name="rowsCount">The number of rows</param>
        /// <returns>The possible circuits</returns>
        protected override IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
        {
            List<CircuitCombination> circuitsCombinations = base.GetAllowableCircuitsCombinations(rowsCount).ToList();

            if (circuitsCombinations.Count() == 0)
                throw new ThermodynamicException("InvalidCircuit");
            return circuitsCombinations;
        }


        /// <summary>
        /// Needed actions for increase rows numbers
        /// </summary>
        /// <param name="action">action to do</param>
        /// <param name="outputs">thermodynamic outputs</param>
        protected override void PrepareForIncreaseRows(SolverActions action, ThermoOutputs outputs)
        {
            if (TubesTherm.SecondInputType == InputType.OutletTemp)
            {
                if (TubesTherm.MassFlowRate > InternalMassFlowRateMax * 3600 || TubesTherm.MassFlowRate < InternalMassFlowRateMin * 3600)
                {
                    TubesTherm.MassFlowRate = InternalMassFlowRateMin * 3600;
                }
            }
            else if (TubesTherm.FirstInputType == InputType.OutletTemp)
            {
                if (TubesTherm.InletTemp > InternalInletTempMax || TubesTherm.InletTemp < InternalInletTempMin)
                {
                    TubesTherm.InletTemp = InternalInletTempMin;// in caso nn si parta da un punto di minima
                }
            }
        }

        /// <summary>
        /// Check if the actual solution is ok
        /// </summary>
        /// <param name="outputs">the actual thermodynamic outputs</param>
        /// <returns></returns>
        protected override SolverActions AcceptSolution(ThermoOutputs outputs)
        {
            var actions = SolverActions.Default;

            // A piping pressure drop at or above the limit asks for more circuits. The internal
            // drop is checked only when the piping drop passes, and it asks for fewer circuits.
            // Both are skipped when the circuit count is set by hand.
            if (!IsManualCircuitsCount && TubesTherm.MaxPressureDrop <= outputs.TotalPipingPressureDrop)
            {
                actions |= SolverActions.IncreaseIterationCircuits;
            }
            else if (!IsManualCircuitsCount && TubesTherm.MaxPressureDrop < outputs.InternalTotalPressureDrop)
            {
                actions |= SolverActions.DecreaseCircuits;
            }

            BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);
            double hOut = ext.GetEnthalpy(FinsTherm.OutletTempDesign, HumidityPrevision, FinsTherm.WorkPressure * 1000);

            double powerToExchange = Math.Abs(FinsTherm.DryAirFlowRate / 3600 * (hOut - FinsTherm.HIn));

            if (FinsTherm.OutletTempDesign + ToleranceOnTemperature < outputs.ExternalOutletTemperature || Math.Abs(powerToExchange) * (1 - ToleranceOnCapacity) > Math.Abs(outputs.Capacity * 1000))
            {
                if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                {
                    actions |= SolverActions.IncreaseRows;
                }
            }

            // A liquid that leaves colder than its design outlet temperature asks for a flow
            // adjustment.
            if (TubesTherm.OutletTempDesign > outputs.InternalOutletTemperature)
            {
                actions |= SolverActions.AdjustFluidMassFlow;
            }

            if (!Utils.AreSimilar(FinsTherm.OutletTempDesign, outputs.ExternalOutletTemperature, 0.01))
            {
                actions |= SolverActions.AdjustFluidMassFlow;
            }

            // A flow outside the bracket, widened by MIN_MASS_FLOW_RATE_KG_S, asks for more rows
            // instead of more flow.
            if (TubesTherm.MassFlowRate > InternalMassFlowRateMax * 3600 + MIN_MASS_FLOW_RATE_KG_S || TubesTherm.MassFlowRate < InternalMassFlowRateMin * 3600 - MIN_MASS_FLOW_RATE_KG_S)
            {
                actions |= SolverActions.IncreaseRows;
            }

            return actions;
        }

        /// <summary>
        /// Execute the action adjust fluid mass flow
        /// </summary>
        /// <param name="outputs">The actual thermodynamic outputs</param>
        /// <returns>The new adjusted thermodynamic outputs</returns>
        protected override ThermoOutputs AdjustFluidMassFlowAction(ThermoOutputs outputs)
        {
            // Each attempt widens the secant bracket around the current flow: +10%, then
            // -25%/+50%, then -50%/+100%. The temperature tolerance doubles after each failure,
            // from 0.001 to 0.002 to 0.004.
            double currentMassFlowRate = ClampMassFlowRate(TubesTherm.MassFlowRate / 3600);
            double toleranceOnTemp = 1e-3;
            for (int attempt = 0; attempt < 3; attempt++)
            {
                double lowerMassFlowRate;
                double upperMassFlowRate;
                if (attempt == 0)
                {
                    lowerMassFlowRate = currentMassFlowRate;
                    upperMassFlowRate = ClampMassFlowRate(currentMassFlowRate * 1.1);
                }
                else if (attempt == 1)
                {
                    lowerMassFlowRate = ClampMassFlowRate(currentMassFlowRate * 0.75);
                    upperMassFlowRate = ClampMassFlowRate(currentMassFlowRate * 1.5);
                }
                else
                {
                    lowerMassFlowRate = ClampMassFlowRate(currentMassFlowRate * 0.5);
                    upperMassFlowRate = ClampMassFlowRate(currentMassFlowRate * 2.0);
                }

                try
                {
                    ThermoOutputs solvedOutputs = null;
                    var solverResult = Utils.SecantSolver.Solve(
                        massFlowRate => OutletTempErrorOnMassflow(ClampMassFlowRate(massFlowRate), out solvedOutputs),
                        lowerMassFlowRate,
                        upperMassFlowRate,
                        toleranceOnTemp,
                        30,
                        200,
                        3,
                        30,
                        20,
                        1E-12,
                        0.0);

                    if (solverResult.Converged)
                    {
                        TubesTherm.MassFlowRate = ClampMassFlowRate(solverResult.FinalX) * 3600;
                        return solvedOutputs;
                    }
                }
                catch (ThermodynamicException)
                {
                }
                catch (ThermoException ex) when (IsConvergenceMethodFailure(ex) || IsPressureDropTooHighException(ex))
                {
                }

                toleranceOnTemp *= 2;
            }

            throw new ThermoException("ConvergenceMethodFailed");
        }

        /// <summary>
        /// Returns the liquid outlet temperature error for a given flow in kg/s. This changes
        /// TubesTherm.MassFlowRate and the headers as a side effect, so the last call leaves the
        /// coil in the state that was evaluated.
        /// </summary>
        protected double OutletTempErrorOnMassflow(double massFlowRate, out ThermoOutputs outputs)
        {
            TubesTherm.MassFlowRate = ClampMassFlowRate(massFlowRate) * 3600;
            SetHeaders(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseLiquidDensity, 0);
            MonoCoilEngine engine = new MonoCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false);
            outputs = engine.Solve();
            return outputs.InternalOutletTemperature - TubesTherm.OutletTempDesign;
        }

        /// <summary>
        /// A lower bound only; there is no upper clamp here.
        /// </summary>
        private double ClampMassFlowRate(double massFlowRate)
        {
            return Math.Max(MIN_MASS_FLOW_RATE_KG_S, massFlowRate);
        }

        private bool IsConvergenceMethodFailure(Exception ex)
        {
            // Walks the inner-exception chain, because the failure message may be wrapped by the
            // solver.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (string.Equals(current.Message, "ConvergenceMethodFailed", StringComparison.Ordinal) ||
                    (current.Message != null && current.Message.StartsWith("ConvergenceMethodFailed", StringComparison.Ordinal)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Execute the action adjust design input
        /// </summary>
        /// <param name="outputs">The actual thermodynamic outputs</param>
        /// <returns>The new adjusted thermodynamic outputs</returns>
        protected override ThermoOutputs AdjustDesingInputAction(ThermoOutputs outputs)
        {
            double hIn;

            // if the input is a fluid flow rate we can adjust it easily
            // otherwise we have to assume that it is correct and modify on the output value
            if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
            {
                FiniteVolumeOutputs last = outputs.FiniteVolumesOutputs.Last();
                double humRatio = ThermoUtilities.GetHumRatioFromTempSlopeDiagram(last.AirInlet.Temperature, last.AirInlet.HumidityRatio, last.AirOutlet.Temperature, last.AirOutlet.HumidityRatio, FinsTherm.OutletTempDesign);
                BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);
                double hOut = ext.GetStateFromTemperature(FinsTherm.OutletTempDesign, humRatio, outputs.ExternalOutletPressure).Enthalpy;                

                // need to change flow cause change in yield 
                hIn = (FinsTherm.DryAirFlowRate / 3600) * (hOut - FinsTherm.HIn);
                double averagehumairCp = ext.GetStateFromTemperature(0.5 * (FinsTherm.InletTemp + FinsTherm.OutletTempDesign), 0.5 * (FinsTherm.XIn + humRatio), outputs.ExternalOutletPressure).SpecificHeat;

                // Sensible capacity is reported only when moisture is removed. Otherwise it is 0.
                double deltaHum = (FinsTherm.XIn - humRatio) * FinsTherm.DryAirFlowRate;
                double sensibleCapacity = deltaHum > 0 ? Math.Abs(hIn - ThermoUtilities.ComputeCapacitySensible(FinsTherm.DryAirFlowRate / 3600, FinsTherm.InletTemp, FinsTherm.OutletTempDesign, averagehumairCp)) / 1000 : 0;

                outputs.SetExternalOutletState(Math.Abs(hIn) / 1000, sensibleCapacity, FinsTherm.OutletTempDesign, humRatio, hOut, outputs.ExternalOutletPressure, deltaHum);

                // need to change cause change in coldFluid temp
                bool inletTempIsFirstInput = TubesTherm.FirstInputType == InputType.InletTemp;
                double startingTemp = inletTempIsFirstInput ? outputs.InternalInletTemperature : TubesTherm.OutletTempDesign;
                double finalTemp = inletTempIsFirstInput ? outputs.InternalOutletTemperature : outputs.InternalInletTemperature;

                int fluidCpIterations = 0;
                double temp;
                // Fixed-point loop on liquid Cp, because Cp depends on the mean temperature it
                // helps compute; it stops when the temperature changes by no more than 0.001
                // between passes.
                do
                {
                    temp = finalTemp;
                    double tubesCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(outputs.ExternalOutletPressure, (startingTemp + finalTemp) / 2, 0.0);
                    // The sign flips with the unknown: when the inlet is fixed, the outlet is
                    // found from the inlet; otherwise the inlet is found backward from the design
                    // outlet.
                    finalTemp = ThermoUtilities.GetTubesOutletTempFromCapacityMono((inletTempIsFirstInput ? 1 : -1) * -(hIn), outputs.InternalMassFlowRate / 3600, startingTemp, tubesCp);
                    fluidCpIterations++;
                } while (!Utils.AreSimilar(temp, finalTemp, 0.001) && fluidCpIterations < MAX_SOLVER_ITERATIONS);

                if (fluidCpIterations >= MAX_SOLVER_ITERATIONS)
                {
                    ThrowIfSolverLoopDidNotConverge("mono temp latent internal temperature adjustment", fluidCpIterations);
                }

                double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(outputs.InternalOutletPressure, finalTemp, 0.0);

                if (inletTempIsFirstInput)
                {
                    // outlet temp as output       
                    outputs.SetMonoInternalState(false, finalTemp, finalTemp * fluidCp);
                }
                else
                {
                    // inlet temperature as output
                    double coldFluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(outputs.InternalOutletPressure, startingTemp, 0.0);
                    outputs.SetMonoInternalState(true, finalTemp, finalTemp * fluidCp);
                    outputs.SetMonoInternalState(false, startingTemp, startingTemp * coldFluidCp);
                }
            }
            else
            {
                //manualcontrol
                // here both the input values are fluids -->
                //capacity difference is not influenced in this case
                BaseExternalFluid ext = ExternalFluids.Get(FinsTherm.Fluid.Id);

                double hOut = ext.GetStateFromTemperature(FinsTherm.OutletTempDesign, HumidityPrevision, outputs.ExternalOutletPressure).Enthalpy;
                //need to change flow cause change in yield
                hIn = (FinsTherm.DryAirFlowRate / 3600) * (hOut - FinsTherm.HIn);

                // check capacity
                if (outputs.ExternalOutletTemperature > FinsTherm.OutletTempDesign + ToleranceOnTemperature || Math.Abs(hIn) * (1 - ToleranceOnCapacity) > Math.Abs(outputs.Capacity * 1000))
                {
                    if (FinsTherm.OutletTempDesign < outputs.ExternalOutletTemperature)
                        return outputs;
                }

                double averagehumairCp = ext.GetStateFromTemperature(0.5 * (FinsTherm.InletTemp + FinsTherm.OutletTempDesign), 0.5 * (FinsTherm.XIn + HumidityPrevision), outputs.ExternalOutletPressure).SpecificHeat;

                double deltaHum = (FinsTherm.XIn - HumidityPrevision) * FinsTherm.DryAirFlowRate;
                double sensibleCapacity = deltaHum > 0 ? Math.Abs(hIn - ThermoUtilities.ComputeCapacitySensible(FinsTherm.DryAirFlowRate / 3600, FinsTherm.InletTemp, FinsTherm.OutletTempDesign, averagehumairCp)) / 1000 : 0;

                //tanto per non perdere tempo lo faccio anche qui
                double fluidCp = InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties).GetSpecificHeat(outputs.ExternalOutletPressure, TubesTherm.OutletTempDesign, 0.0);

                outputs.SetMonoInternalState(false, TubesTherm.OutletTempDesign, TubesTherm.OutletTempDesign * fluidCp);
                outputs.SetExternalOutletState(Math.Abs(hIn) / 1000, sensibleCapacity, FinsTherm.OutletTempDesign, HumidityPrevision, hOut, outputs.ExternalOutletPressure, deltaHum);

            }
            return outputs;
        }

        #endregion

    }
}
