using AlvaNix;

namespace CyreLix
{
    /// <summary>
    /// Wrapper for external thermodynamic code
    /// </summary>
    public static partial class Thermodynamics
    {
        #region Public methods

        /// <summary>
        /// Coil calculation
        /// </summary>
        /// <param name="input"></param>
        /// <param name="inputVar"></param>
        /// <param name="inputCircuits"></param>
        /// <param name="output"></param>
        public static void SetCalcCoil(double[] input, double[] inputVar, int[] inputCircuits, double[] output)
        {
            // SetCoil must run before CalCoil. Holding calcLock across both calls keeps another
            // SetCalcCoil call from running between them.
            lock (calcLock)
            {
                ELTERIA.Zenvono.Methods.SetCoil(input);
                ELTERIA.Zenvono.Methods.CalCoil(inputVar, inputCircuits, output);
            }
        }

        /// <summary>
        /// Thin wrapper for C++ methods. To be used only if you know exactly which fields of the arrays you must use
        /// </summary>
        /// <param name="input">Unmanaged array that contains all the needed parameters</param>
        /// <param name="output">Unmanaged array that will be filled with calculated values</param>
        public static void GetFluidProp(double[] input, double[] output)
        {
            {
                // Calls the native routine directly with no validation and no lock. The caller
                // must supply the 16-slot layout and an output array with at least one element.
                ELTERIA.Zenvono.Methods.GetFldProp(input, output);
            }
        }

        /// <summary>
        /// Thin wrapper for C++ methods. To be used only if you know exactly which fields of the arrays you must use
        /// </summary>
        /// <param name="input">Unmanaged array that contains all the needed parameters</param>
        /// <param name="output">Unmanaged array that will be filled with calculated values</param>
        public static void GetGasProp(double[] input, double[] output)
        {
            {
                // Same contract as the fluid overload: raw layout, no checks, no lock.
                ELTERIA.Zenvono.Methods.GetGasProp(input, output);
            }
        }

        /// <summary>
        /// Calculates Cp of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Cp in [J/kgK]
        /// </returns>
        public static double GetGasCp(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Arguments are positional after gasId: temperature, pressure, humidity ratio,
            // relative humidity, enthalpy, then the four composition amounts. Unused inputs are
            // passed as NaN.
            return GetGasProp(ExtVectPropertyId.Cp, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates mu of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// mu in [Pa*s]
        /// </returns>
        public static double GetGasMu(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Same argument order as GetGasCp; only the selector differs.
            return GetGasProp(ExtVectPropertyId.mu, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates lambda of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// lambda in [W/(m*K)]
        /// </returns>
        public static double GetGasLam(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Same argument order as GetGasCp; only the selector differs.
            return GetGasProp(ExtVectPropertyId.lam, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates Pr of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Pr - adimensional
        /// </returns>
        public static double GetGasPr(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Same argument order as GetGasCp; only the selector differs.
            return GetGasProp(ExtVectPropertyId.Pr, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates rho of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// rho - [kg/m3]
        /// </returns>
        public static double GetGasRho(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Same argument order as GetGasCp; only the selector differs.
            return GetGasProp(ExtVectPropertyId.rho, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates beta of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// beta
        /// </returns>
        public static double GetGasBeta(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Same argument order as GetGasCp; only the selector differs.
            return GetGasProp(ExtVectPropertyId.beta, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates absolute humidity ratio in kg/kg of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="relHumidityAdim">Rel humidity adimensional</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// absolute humidity ratio in [kg/kg]
        /// </returns>
        public static double GetGasXofTPr(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double relHumidityAdim,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // relHumidityAdim goes in the fourth slot; humidity ratio is NaN because it is the
            // unknown.
            return GetGasProp(ExtVectPropertyId.XofTPr, gasId, temperatureInK, pressureInkPa, double.NaN, relHumidityAdim, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates rho of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// rho - [kg/m3]
        /// </returns>
        public static double GetGasRofTPX(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Uses the rofTPX selector, not rho. The inputs are identical, but the native function
            // chosen differs.
            return GetGasProp(ExtVectPropertyId.rofTPX, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates derivative of enthalpy of the gas with respect to temperature
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Ddh/Dt - [J/kg/K]
        /// </returns>
        public static double GetGasDhsdT(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Humidity ratio is not an input for dhsdT, so NaN is passed and slot 14 stays 0.
            return GetGasProp(ExtVectPropertyId.dhsdT, gasId, temperatureInK, pressureInkPa, double.NaN, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates total enthalpy of gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Not used, but kept here to maintain internal coherence</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in kg/kg</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Enthalpy in J/kg
        /// </returns>
        public static double GetGasHG(ExternalVectorCode gasId, double temperatureInK, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // pressureInkPa is forwarded, but the hG case overwrites slot 13 with 0, so it has no
            // effect on the result.
            return GetGasProp(ExtVectPropertyId.hG, gasId, temperatureInK, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates Tdp of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Temperature in [K]
        /// </returns>
        public static double GetGasTdp(ExternalVectorCode gasId, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Temperature is NaN here because it is the quantity returned.
            return GetGasProp(ExtVectPropertyId.Tdp, gasId, double.NaN, pressureInkPa, humidityRatioInkgOverkg, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates Temperature of the gas given enthalpy
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="enthalpyInJOverkg">Enthalpy in [J/kg]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in [kg/kg]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Temperature in [K]
        /// </returns>
        public static double GetGasTofhPX(ExternalVectorCode gasId, double enthalpyInJOverkg, double pressureInkPa, double humidityRatioInkgOverkg,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Enthalpy goes in the fifth positional argument, after the relative humidity slot,
            // not next to pressure.
            return GetGasProp(ExtVectPropertyId.TofhPX, gasId, double.NaN, pressureInkPa, humidityRatioInkgOverkg, double.NaN, enthalpyInJOverkg, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates Temperature of the gas given enthalpy
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="enthalpyInJOverkg">Enthalpy in [J/kg]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// Temperature in [K]
        /// </returns>
        public static double GetGasTofhsP(ExternalVectorCode gasId, double enthalpyInJOverkg, double pressureInkPa,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // Only enthalpy and pressure are supplied; humidity ratio is NaN and slot 14 stays 0.
            return GetGasProp(ExtVectPropertyId.TofhsP, gasId, double.NaN, pressureInkPa, double.NaN, double.NaN, enthalpyInJOverkg, nO2, nN2, nCO2, nH2O);
        }

        /// <summary>
        /// Calculates hfg of the gas
        /// </summary>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) [mol/kg]</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) [mol/kg]</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) [mol/kg]</param>
        /// <returns>
        /// hfg
        /// </returns>
        public static double GetGasHfg(ExternalVectorCode gasId,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // No state arguments. For flue gas the four composition amounts are still required by
            // the check in GetGasProp.
            return GetGasProp(ExtVectPropertyId.hfg, gasId, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, nO2, nN2, nCO2, nH2O);
        }

        #region Fluids methods

        /// <summary>
        /// Calculates liquid Cp of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// Cp in [J/kgK]
        /// </returns>
        public static double GetFluidCpL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Positional order after fluidId: temperature, pressure, valX, heat flux, glycol
            // volume percentage. Heat flux is NaN for every function except hLG.
            return GetFluidProp(IntVectPropertyId.CpL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour Cp of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// Cp in [J/kgK]
        /// </returns>
        public static double GetFluidCpG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // The glycol check uses the fluid family, not the phase. A glycol with valX > 0 still
            // needs glycolVolPerc for vapour properties.
            return GetFluidProp(IntVectPropertyId.CpG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid mu of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// mu in [Pa*s]
        /// </returns>
        public static double GetFluidMuL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.muL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour mu of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// mu in [Pa*s]
        /// </returns>
        public static double GetFluidMuG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.muG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid lambda of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// lambda in [W/(m*K)]
        /// </returns>
        public static double GetFluidLamL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.lamL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour lambda of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// lambda in [W/(m*K)]
        /// </returns>
        public static double GetFluidLamG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.lamG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid Pr of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// Pr
        /// </returns>
        public static double GetFluidPrL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.PrL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour Pr of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// Pr
        /// </returns>
        public static double GetFluidPrG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.PrG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid rho of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// rho in [kg/m3]
        /// </returns>
        public static double GetFluidRhoL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.rhoL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour rho of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// rho_g in [kg/m3]
        /// </returns>
        public static double GetFluidRhoG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.rhoG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid beta of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// beta in [1/K]
        /// </returns>
        public static double GetFluidBetaL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.betaL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour beta of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// beta_g in [1/K]
        /// </returns>
        public static double GetFluidBetaG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.betaG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid enthalpy of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// h in [J/kg]
        /// </returns>
        public static double GetFluidHL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.hL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour enthalpy of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// h_g in [J/kg]
        /// </returns>
        public static double GetFluidHG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.hG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates h_LG of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="q">Heat flux in [W/m2]</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// h_LG in [J/kg]
        /// </returns>
        public static double GetFluidHLG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX, double q,
            double glycolVolPerc = double.NaN)
        {
            // This is the only wrapper that forwards q. The hLG case rejects NaN for q, so a heat
            // flux is always required.
            return GetFluidProp(IntVectPropertyId.hLG, fluidId, temperatureInK, pressureInkPa, valX, q, glycolVolPerc);
        }

        /// <summary>
        /// Calculates X_L of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// X_L
        /// </returns>
        public static double GetFluidXL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa,
            double glycolVolPerc = double.NaN)
        {
            // valX is passed as NaN, so the glycol check at the top of GetFluidProp never fires
            // for this call.
            return GetFluidProp(IntVectPropertyId.XL, fluidId, temperatureInK, pressureInkPa, double.NaN, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates X_G of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// X_G
        /// </returns>
        public static double GetFluidXG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa,
            double glycolVolPerc = double.NaN)
        {
            // Same as GetFluidXL: valX is NaN, and only temperature and pressure are packed.
            return GetFluidProp(IntVectPropertyId.XG, fluidId, temperatureInK, pressureInkPa, double.NaN, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid entropy of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// s in [J/kg/K]
        /// </returns>
        public static double GetFluidSL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.sL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour entropy of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// s_g in [J/kg/K]
        /// </returns>
        public static double GetFluidSG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.sG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates liquid specific volume of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// v in m3/kg
        /// </returns>
        public static double GetFluidVL(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.vL, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates vapour specific volume of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// v_g in [m3/kg]
        /// </returns>
        public static double GetFluidVG(InternalVectorCode fluidId, double temperatureInK, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same argument order as GetFluidCpL; only the selector differs.
            return GetFluidProp(IntVectPropertyId.vG, fluidId, temperatureInK, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates T_b of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// T_b in [K]
        /// </returns>
        public static double GetFluidTb(InternalVectorCode fluidId, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Temperature is NaN because it is the result; pressure and valX go to slots 12 and
            // 13.
            return GetFluidProp(IntVectPropertyId.Tb, fluidId, double.NaN, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates T_d of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="pressureInkPa">Pressure in [kPa]</param>
        /// <param name="valX">Quality factor</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// T_d in [K]
        /// </returns>
        public static double GetFluidTd(InternalVectorCode fluidId, double pressureInkPa, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same packing as GetFluidTb with the Td selector.
            return GetFluidProp(IntVectPropertyId.Td, fluidId, double.NaN, pressureInkPa, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates P_b of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// P_b
        /// </returns>
        public static double GetFluidPb(InternalVectorCode fluidId, double temperatureInK, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Pressure is NaN because it is the result; temperature and valX go to slots 12 and
            // 13.
            return GetFluidProp(IntVectPropertyId.Pb, fluidId, temperatureInK, double.NaN, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates P_d of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// P_d
        /// </returns>
        public static double GetFluidPd(InternalVectorCode fluidId, double temperatureInK, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Same packing as GetFluidPb with the Pd selector.
            return GetFluidProp(IntVectPropertyId.Pd, fluidId, temperatureInK, double.NaN, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates sigma of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in [K]</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// Sigma
        /// </returns>
        public static double GetFluidSigma(InternalVectorCode fluidId, double temperatureInK, double valX,
            double glycolVolPerc = double.NaN)
        {
            // sigma shares the Pb and Pd packing: temperature and valX only.
            return GetFluidProp(IntVectPropertyId.sigma, fluidId, temperatureInK, double.NaN, valX, double.NaN, glycolVolPerc);
        }

        /// <summary>
        /// Calculates P_cr of the fluid
        /// </summary>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="valX">Glycol x factor or quality</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycol and brine[%]</param>
        /// <returns>
        /// P_cr
        /// </returns>
        public static double GetFluidPcr(InternalVectorCode fluidId, double valX,
            double glycolVolPerc = double.NaN)
        {
            // Only valX reaches the routine, in slot 12. For glycols, valX > 0 still requires
            // glycolVolPerc.
            return GetFluidProp(IntVectPropertyId.Pcr, fluidId, double.NaN, double.NaN, valX, double.NaN, glycolVolPerc);
        }

        #endregion

        #endregion
    }
}
