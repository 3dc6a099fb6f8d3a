using System;
using AlvaNix;

namespace Renneren
{
    public static class ThermoUtilities
    {
        public const double MIN_LIQUID_FEED_ORIFICE_DIAMETER = 2.5;
        /// <summary>
        /// Return an estimated value of the internal fluid mass flow rate, based on the current effectiveness
        /// and on the temperature difference between the external inlet and the average internal temperature.
        /// </summary>
        /// <param name="externalMassFlow">Mass flow [kg/s]</param>
        /// <param name="externalInletTemp">Air inlet temperature [C]</param>
        /// <param name="internalInletTemp">Internal inlet temperature [C]</param>
        /// <param name="internalOutletTemp">Internal outlet temperature [C]</param>
        /// <param name="internalSpecificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        /// <param name="externalSpecificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        /// <param name="effectivenessGuess">Effectiveness</param>
        /// <returns>The estimated value of the internal fluid mass flow rate at tubes when only sensible heat transfer takes place</returns>
        public static double GetEstimatedTubesMassflowMono(double externalMassFlow, double externalInletTemp, double internalInletTemp, double internalOutletTemp, double internalSpecificHeat, double externalSpecificHeat, double effectivenessGuess)
        {
            // The temperature change is used as an absolute value, so heating and cooling are
            // handled the same way.
            var addedTemp = Math.Abs(internalOutletTemp - internalInletTemp);
            var avgInternalTemp = (internalInletTemp + internalOutletTemp) / 2.0;
            var absTempDiff = Math.Abs(externalInletTemp - avgInternalTemp);
            // The 1e-6 floor on specific heat prevents dividing by zero.
            var fluidSpecHeat = Math.Max(1E-6, internalSpecificHeat);
            var consideredEffectiveness = Math.Max(0.0, Math.Min(1.0, effectivenessGuess));
            if (externalMassFlow <= 0.0 || externalSpecificHeat <= 0.0)
            {
                return 0.0;
            }
            // If the internal temperature change is below 0.1 K, the temperature ratio is dropped
            // to avoid a huge result, and the flow falls back to effectiveness times the
            // capacity-rate ratio.
            if (addedTemp < 0.1)
            {
                return Math.Abs(consideredEffectiveness * externalMassFlow * externalSpecificHeat / fluidSpecHeat);
            }
            // From eff·ṁa·cpa·|Ta−Tavg| = ṁi·cpi·ΔTi. For example, 0.5·2·1000·10/(4000·5) gives
            // 0.5 kg/s.
            return Math.Abs(consideredEffectiveness * externalMassFlow * externalSpecificHeat * absTempDiff / (fluidSpecHeat * addedTemp));
        }
        /// <summary>
        /// Return the value of the mass flow rate used to achive the provided required capacity
        /// </summary>
        /// <param name="requiredCapacity">Target value of capacity [kW]</param>
        /// <param name="internalInletTemp">Inlet temperature of internal fluid [C]</param>
        /// <param name="internalOutletTemp">Outlet temperature of internal fluid [C]</param>
        /// <param name="internalSpecificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        public static double GetTubesMassflowFromCapacityMono(double requiredCapacity, double internalInletTemp, double internalOutletTemp, double internalSpecificHeat) 
            => requiredCapacity / ( internalSpecificHeat * (internalOutletTemp - internalInletTemp));
        /// <summary>
        /// The capacity is split between evaporation across the quality change and vapour
        /// superheat.
        /// </summary>
        public static double GetTubesMassflowFromCapacityEvap(double requiredCapacity, double inletQuality, double outletQuality, double latentHeatEvaporation, double superHeating, double vaporSpecificHeat) 
            => requiredCapacity / (latentHeatEvaporation * (outletQuality - inletQuality) + superHeating * vaporSpecificHeat);
        public static double GetEstimatedLiquidFeedOrificeDiameter(double totalMassFlowRate, int circuitsCount, double liquidDensity, double heatExchangerPressureDrop, double hydrostaticPressureDifference = 0.0, double pressureDropRatio = 3.0, double dischargeCoefficient = 0.61)
            => GetEstimatedLiquidFeedOrificeDiameter(totalMassFlowRate, circuitsCount, liquidDensity, heatExchangerPressureDrop, out double orificePressDrop, hydrostaticPressureDifference, pressureDropRatio, dischargeCoefficient);
        /// <summary>
        /// Returns 0 and an orifice drop of 0 for any non-positive, NaN or infinite input, so
        /// callers have to treat 0 as "no estimate".
        /// </summary>
        public static double GetEstimatedLiquidFeedOrificeDiameter(double totalMassFlowRate, int circuitsCount, double liquidDensity, double heatExchangerPressureDrop, out double orificePressureDrop, double hydrostaticPressureDifference = 0.0, double pressureDropRatio = 3.0, double dischargeCoefficient = 0.61)
        {
            orificePressureDrop = 0.0;
            if (totalMassFlowRate <= 0.0 || double.IsNaN(totalMassFlowRate) || double.IsInfinity(totalMassFlowRate) ||
                circuitsCount <= 0 ||
                liquidDensity <= 0.0 || double.IsNaN(liquidDensity) || double.IsInfinity(liquidDensity) ||
                heatExchangerPressureDrop <= 0.0 || double.IsNaN(heatExchangerPressureDrop) || double.IsInfinity(heatExchangerPressureDrop) ||
                hydrostaticPressureDifference < 0.0 || double.IsNaN(hydrostaticPressureDifference) || double.IsInfinity(hydrostaticPressureDifference) ||
                pressureDropRatio <= 0.0 || double.IsNaN(pressureDropRatio) || double.IsInfinity(pressureDropRatio) ||
                dischargeCoefficient <= 0.0 || double.IsNaN(dischargeCoefficient) || double.IsInfinity(dischargeCoefficient))
            {
                return 0.0;
            }
            // Volumetric flow per circuit, scaled by 1E6 (m³ to cm³).
            var massFlowPerCircuitCC = totalMassFlowRate / liquidDensity / circuitsCount * 1E6;
            // The orifice is sized to take pressureDropRatio times the coil drop, plus any static
            // head.
            orificePressureDrop = heatExchangerPressureDrop * pressureDropRatio + hydrostaticPressureDifference;
            // Diameter goes as √(Q/Cd)·(ρ/Δp)^¼. Doubling the flow per circuit widens the orifice
            // by √2.
            return Math.Sqrt(massFlowPerCircuitCC / dischargeCoefficient) * Math.Pow(liquidDensity / orificePressureDrop, 0.25);
        }
        /// <summary>
        /// Assumes full condensation plus superheat on the way in and subcooling on the way out.
        /// </summary>
        public static double GetTubesMassflowFromCapacityCond(double requiredCapacity, double latentHeatEvaporation, double superHeating, double subCooling, double vaporSpecificHeat, double liquidSpecificHeat)
            => requiredCapacity / (latentHeatEvaporation + superHeating * vaporSpecificHeat + subCooling * liquidSpecificHeat);
        /// <summary>
        /// Return an estimated value of the inlet temperature of the internal fluid, based on the current effectiveness
        /// and on the minimum heat capacity rate between external and internal fluid.
        /// Subcooling is not considered, or rather it is assumed it is included into the final effectiveness
        /// </summary>
        /// <param name="externalMassFlow">Mass flow [kg/s]</param>
        /// <param name="externalInletTemp">Air inlet temperature [C]</param>
        /// <param name="internalMassFlow">Mass flow [kg/s]</param>
        /// <param name="internalOutletTemp">Internal outlet temperature [C]</param>
        /// <param name="internalSpecificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        /// <param name="externalSpecificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        /// <param name="effectivenessGuess">Effectiveness</param>
        /// <returns>The estimated value of the internal fluid inlet temperature at tubes when only sensible heat transfer takes place</returns>
        public static double GetEstimatedTubesInletTempMono(double externalMassFlow, double externalInletTemp, double internalMassFlow, double internalOutletTemp, double internalSpecificHeat, double externalSpecificHeat, double effectivenessGuess)
        {
            // The 1e-6 floors keep the capacity rates positive, so a zero flow never divides by
            // zero.
            var mCpExternal = Math.Max(1e-6, externalMassFlow * externalSpecificHeat);
            var mCpInternal = Math.Max(1e-6, internalMassFlow * internalSpecificHeat);
            var mCpmin = Math.Min(mCpExternal, mCpInternal);
            var consideredEffectiveness = Math.Max(0.0, Math.Min(1.0, effectivenessGuess));
            var tempDiff = externalInletTemp - internalOutletTemp;
            var deltaTInt = consideredEffectiveness * mCpmin * Math.Abs(tempDiff) / mCpInternal;
            // The internal fluid moves toward the external temperature, so the inlet is placed on
            // the opposite side of the outlet.
            return internalOutletTemp - Math.Sign(tempDiff) * deltaTInt;
        }
        /// <summary>
        /// Return the value of internal inlet temperature needed to achive the provided required capacity
        /// </summary>
        /// <param name="requiredCapacity">Target value of capacity [kW]</param>
        /// <param name="internalMassFlow">Mass flow [kg/s]</param>
        /// <param name="internalOutletTemp">Outlet temperature of internal fluid [C]</param>
        /// <param name="internalSpecificHeat">Specific heat at constant pressure of internal fluid [J/(kg * K)]</param>
        public static double GetTubesInletTempFromCapacityMono(double requiredCapacity, double internalMassFlow, double internalOutletTemp, double internalSpecificHeat) 
            => internalOutletTemp - requiredCapacity / (internalMassFlow * internalSpecificHeat);
        public static double GetTubesOutletTempFromCapacityMono(double requiredCapacity, double internalMassFlow, double internalInletTemp, double internalSpecificHeat) 
            => internalInletTemp + requiredCapacity / (internalMassFlow * internalSpecificHeat);

        /// <summary>
        /// Projects the x-coordinate at the design y-value along the straight line
        /// through the input state (yIn,xIn) and the current output state (yOutCurrent,xOutCurrent)
        /// </summary>
        private static double ProjectHumRatioFromSlope(
            double yIn, double xIn,
            double yOutCurrent, double xOutCurrent,
            double yOutDesign)
        {
            // If the current outlet sits at the inlet's y-value, the line is undefined, so the
            // current x is returned unchanged.
            var denominator = yIn - yOutCurrent;
            if (Math.Abs(denominator) < 1e-9)
                return xOutCurrent;

            // Linear interpolation or extrapolation along the line. With yIn=50, xIn=10, yOut=40,
            // xOut=8 and a design value of 45, x is 9.
            return xIn + (xOutCurrent - xIn) * (yIn - yOutDesign) / denominator;
        }

        /// <summary>
        /// In the enthalpy-humidity chart, assuming a constant enthalpy variation (hOutDesign), 
        /// return the value of moist air humidity ratio along a straight line with a slope given by the current outlet state,
        /// starting from the moist air inlet state.
        /// </summary>
        /// <param name="hIn">Enthalpy of inlet mass [kJ/(kg of dry air)]</param>
        /// <param name="xIn">Humidity ratio of inlet mass [kg (of H2O) / kg (of dry air)]</param>
        /// <param name="hOutCurrent">Enthalpy of outlet mass resultant from heat transfer operation [kJ/(kg of dry air)]</param>
        /// <param name="xOutCurrent">Humidity ratio of outlet mass resultant from heat transfer operation [kg (of H2O) / kg (of dry air)]</param>
        /// <param name="hOutDesign">Target/design enthalpy of outlet mass (only indicative) [kJ/(kg of dry air)]</param>
        /// <returns>Humidity ratio [kg (of H2O) / kg (of dry air)]</returns>
        public static double GetHumRatioFromEnthSlopeDiagram(double hIn, double xIn, double hOutCurrent, double xOutCurrent, double hOutDesign)
        => ProjectHumRatioFromSlope(hIn, xIn, hOutCurrent, xOutCurrent, hOutDesign);

        /// <summary>
        /// In the temperature-humdity chart, assuming a constant sensible heat variation (using constant value of specific heat at constant pressure), 
        /// return the value of moist air humidity ratio along a straight line with a slope given by the current outlet state,
        /// starting from the moist air inlet state.
        /// </summary>
        /// <param name="tIn">Temperature of inlet mass [C]</param>
        /// <param name="xIn">Humidity ratio of inlet mass [kg (of H2O) / kg (of dry air)]</param>
        /// <param name="tOutCurrent">Temperature of outlet mass resultant from heat transfer operation [C]</param>
        /// <param name="xOutCurrent">Humidity ratio of outlet mass [kg (of H2O) / kg (of dry air)]</param>
        /// <param name="tOutDesign">Target/design temperature of outlet mass (only indicative) [C]</param>
        /// <returns>Humidity ratio [kg (of H2O) / kg (of dry air)]</returns>
        public static double GetHumRatioFromTempSlopeDiagram(double tIn, double xIn, double tOutCurrent, double xOutCurrent, double tOutDesign)
        => ProjectHumRatioFromSlope(tIn, xIn, tOutCurrent, xOutCurrent, tOutDesign);

        /// <summary>
        /// From a given capacity, return the outlet value of internal fluid enthalpy
        /// </summary>
        /// <param name="capacity">Capacity transfered [W]</param>
        /// <param name="massFlowRate">Mass flow rate [kg/s]</param>
        /// <param name="inletEnthalpy">Inlet enthalpy value [J/kg]</param>
        /// <returns>Outlet enthalpy value [J/kg]</returns>
        public static double GetOutletEnthalpy(double capacity, double massFlowRate, double inletEnthalpy) 
            => inletEnthalpy + capacity / (massFlowRate);
        /// <summary>
        /// Return value of sensible heat transfered
        /// </summary>
        /// <param name="dryAirFlowRate">Dry air mass flow rate [kg/s]</param>
        /// <param name="inletTemp">Air inlet temperature [C]</param>
        /// <param name="outletTemp">Air outlet temperature [C]</param>
        /// <param name="specificHeat">Specific heat at constant pressure [J/(kg * K)]</param>
        public static double ComputeCapacitySensible(double dryAirFlowRate, double inletTemp, double outletTemp, double specificHeat) 
            => (outletTemp - inletTemp) * specificHeat * dryAirFlowRate;
        public static bool TryOptimizeCapillars(InternalVectorCode refrCode, double evapPress, double condPress, double pressDropHe, double minCapillarsLength, double maxCapillarsLength, double massFlowRate, int circuitsCount, double vaporQuality, (double CapillarsOD, double CapillarsThk)[] capillarsInfo, out double capillarsLength, out double capillarsOD, out double capillarsThickness, out double capillarsPressureDrop)
            => TryOptimizeCapillars(InternalFluids.ToInternalFluidType(refrCode), evapPress, condPress, pressDropHe, minCapillarsLength, maxCapillarsLength, massFlowRate, circuitsCount, vaporQuality, capillarsInfo, out capillarsLength, out capillarsOD, out capillarsThickness, out capillarsPressureDrop);
        public static bool TryOptimizeCapillars(
            InternalFluidType refrCode,
            double evapPress,
            double condPress,
            double pressDropHe,
            double minCapillarsLength,
            double maxCapillarsLength,
            double massFlowRate,
            int circuitsCount,
            double vaporQuality,
            (double CapillarsOD, double CapillarsThk)[] capillarsInfo,
            out double capillarsLength,
            out double capillarsOD,
            out double capillarsThickness,
            out double capillarsPressureDrop)
        {
            // Pressures are in bar and are converted to Pa here; dimensions are in mm and are
            // converted to m in the correlation call.
            var state = ((BiphaseInternalFluid)InternalFluids.Get(refrCode, 0))
                .GetStateFromPressQuality(evapPress * 100000.0, vaporQuality);
            var liqDynVisc = state.LiquidDynamicViscosity;
            var vapDynVisc = state.VaporDynamicViscosity;
            var liqDens = state.LiquidDensity;
            var vapDens = state.VaporDensity;
            var specificVol = vaporQuality / vapDens + (1 - vaporQuality) / liqDens;
            // If the maximum length is below the minimum, it is raised to the minimum, so each
            // size is tried at least once.
            maxCapillarsLength = Math.Max(maxCapillarsLength, minCapillarsLength);
            // The target window is at least three times the coil drop, with an upper bound of 5
            // times the drop clamped between 1 and 2 bar.
            var minReqPressDrop = pressDropHe * 3.0;
            var subCoolingRecoveryMinThreshold = pressDropHe * 1.5;
            var actualPressDrop = 0.0;
            var subCoolingRecoveryThreshold = Math.Max(Math.Min(pressDropHe * 5.0, 2.0), 1.0);
            capillarsLength = double.NaN;
            capillarsOD = double.NaN;
            capillarsThickness = double.NaN;
            capillarsPressureDrop = double.NaN;
            // Sizes are tried in the given order, with length rising in 50 mm steps. The outputs
            // always keep the last pair and length tried, even on failure.
            foreach (var (odc, thkc) in capillarsInfo)
            {
                for (var length = minCapillarsLength; length <= maxCapillarsLength; length += 50.0)
                {
                    double capillarsInternalDiameter = odc - 2 * thkc;
                    actualPressDrop = Correlations.ComputePressDropTubeMullerSteinhagenHeck(state, massFlowRate / circuitsCount, vaporQuality, capillarsInternalDiameter / 1000.0, length / 1000.0) / 100000.0;
                    capillarsLength = length;
                    capillarsOD = odc;
                    capillarsThickness = thkc;
                    capillarsPressureDrop = actualPressDrop;
                    // Accepts the first combination whose drop falls inside the window.
                    if (actualPressDrop >= minReqPressDrop && actualPressDrop <= subCoolingRecoveryThreshold)
                    {
                        return true;
                    }
                    else if (actualPressDrop > subCoolingRecoveryThreshold)
                    {
                        // assumes largest diameter has enough pressure drop
                        break;
                    }
                }
                // Even at full length this size gives too little drop, and smaller sizes are not
                // tried, so false is returned with the last result.
                if (actualPressDrop < minReqPressDrop)
                {
                    return false; // no need to look for lower diameters
                }
            }
            // After all sizes are used up, a relaxed lower bound of 1.5 times the coil drop
            // decides success. An empty capillarsInfo leaves the drop at 0 and gives false.
            return actualPressDrop >= subCoolingRecoveryMinThreshold && actualPressDrop <= subCoolingRecoveryThreshold;
        }

        /// <summary>
        /// Newton iteration on the pressure drop so that the Zilio-Longo length matches the given
        /// length. It starts from 0, so the correlation must be defined at zero drop. The input
        /// condensing pressure, viscosities and densities pass straight through.
        /// </summary>
        public static double CalculatePressureDrop(double length, double evapPress, double condPress, double pressDropHe, double massFlowRateInKgS, int circuitsCount, double capillarsInternalDiameter, double liquidViscosity, double vaporViscosity, double vaporQuality, double liquidDensity, double vaporDensity, double specificVolume, double tolerance = 1E-6, int maxIterations = 100)
        {
            // Define the objective function whose root we want to find
            System.Func<double, double> objectiveFunction = (pressDrop) =>
                Correlations.GetCapillarsLengthZilioLongo(evapPress, condPress, pressDropHe, pressDrop, massFlowRateInKgS, circuitsCount, capillarsInternalDiameter, liquidViscosity, vaporViscosity, vaporQuality, specificVolume) - length;

            System.Func<double, double> derivativeFunction = (pressDrop) =>
            {
                var h = 1e-6;
                // Forward-difference slope with a step of 1e-6. A flat slope divides by zero and
                // produces NaN, which never meets the tolerance.
                return (objectiveFunction.Invoke(pressDrop + h) - objectiveFunction.Invoke(pressDrop)) / h;
            };
            // Initial guess for pressDrop
            var pressDropGuess = 0d;
            // Perform iteration
            for (var iteration = 0; iteration < maxIterations; iteration++)
            {
                var functionValue = objectiveFunction.Invoke(pressDropGuess);
                var derivativeValue = derivativeFunction.Invoke(pressDropGuess);
                if (Math.Abs(functionValue) < tolerance) // Check for convergence
                    return pressDropGuess;
                // Update pressDropGuess using Newton-Raphson formula
                pressDropGuess = pressDropGuess - functionValue / derivativeValue;
            }

            // Throws once maxIterations pass without meeting the tolerance.
            throw new Exception("La soluzione non è convergente");
        }
        /// <summary>
        /// Wet bulb temperature calculation
        /// </summary>
        /// <param name="tempDryBulb">Air temperature</param>
        /// <param name="relHumPerc">Relative humidity in percentage</param>
        /// <returns>Wet bulb temperature</returns>
        public static double GetWetBulbTemperature(double tempDryBulb, double relHumPerc)
            => tempDryBulb * Math.Atan(0.151977 * Math.Pow(relHumPerc + 8.313659, 0.5)) + Math.Atan(tempDryBulb + relHumPerc) - Math.Atan(relHumPerc - 1.676331) + 0.00391838 * Math.Pow(relHumPerc, 1.5) * Math.Atan(0.023101 * relHumPerc) - 4.686035;
        /// <summary>
        /// Water-glycol freezing point
        /// </summary>
        /// <param name="massFraction">Mass fraction [-]</param>
        /// <param name="mixture">AmbWat, EthWat, PropWat</param>
        /// <returns>Freezing point [C]</returns>
        public static double GetFreezingPointWaterGlycol(double massFraction, InternalVectorCode mixture)
        {
            // Mass fraction is used on the 0–100 scale of the polynomial fits. Glypnol is a fixed
            // value, and unlisted mixtures give NaN.
            switch (mixture)
            {
                case InternalVectorCode.Water:
                    return 0.0;
                case InternalVectorCode.WatEth:
                    return -4.98490372E-9 * Math.Pow(massFraction, 6) +
                            8.962949389E-7 * Math.Pow(massFraction, 5) -
                            6.15792920900E-5 * Math.Pow(massFraction, 4) +
                            1.81599580400E-3 * Math.Pow(massFraction, 3) -
                            2.807623409E-2 * Math.Pow(massFraction, 2) -
                            1.455357369E-1 * massFraction + 5.7042150660E-2;
                case InternalVectorCode.WatProp:
                    return -3.94012021700E-9 * Math.Pow(massFraction, 6) +
                        9.98635614700E-7 * Math.Pow(massFraction, 5) -
                        8.7228459710E-5 * Math.Pow(massFraction, 4) +
                        3.23803309900E-3 * Math.Pow(massFraction, 3) -
                        5.798607704E-2 * Math.Pow(massFraction, 2) +
                        1.159980473E-2 * massFraction - 6.207585393E-2;
                case InternalVectorCode.WatEg:
                    return -1.279961826E-14 * Math.Pow(massFraction, 10) +
                        6.09267517800E-12 * Math.Pow(massFraction, 9) -
                        1.21378323600E-9 * Math.Pow(massFraction, 8) +
                        1.30487606800E-7 * Math.Pow(massFraction, 7) -
                        8.09991787700E-6 * Math.Pow(massFraction, 6) +
                        2.84883385300E-4 * Math.Pow(massFraction, 5) -
                        4.99216974900E-3 * Math.Pow(massFraction, 4) +
                        2.48827911300E-2 * Math.Pow(massFraction, 3) +
                        1.934711269E-1 * Math.Pow(massFraction, 2) -
                        2.368634517 * massFraction + 2.944849313E-1;
                case InternalVectorCode.Glypnol:
                    return -2.0;
                default:
                    return double.NaN;
            }
        }
        /// <summary>
        /// Get saturation pressure of water depending on temperature
        /// </summary>
        /// <remarks> Wexler 1976 </remarks>
        /// <param name="TinK">Temperature in [K]</param>
        /// <returns>pressure in [kPa]</returns>
        public static double GetMoistAirPSat_inKpa(double TinK)
        {
            var x = new double[13] { -5674.5359, 6.3925247, -0.009677843, 0.00000062215701, 0.0000000020747825, -0.0000000000009484024, 4.1635019, -5800.2206, 1.3914993, -0.048640239, 0.000041764768, -0.000000014452093, 6.5459673 };
            double Psat_inKpa;
            // 273.15 K is the switch point: one coefficient set is used for vapour over ice and
            // the other for vapour over water.
            if (TinK < 273.15)
            {
                // The fitted value is in Pa, and the 0.001 factor converts it to kPa.
                Psat_inKpa = 0.001 * Math.Exp(x[0] / TinK + x[1] + x[2] * TinK + x[3] * TinK * TinK + x[4] * TinK * TinK * TinK + x[5] * TinK * TinK * TinK * TinK + x[6] * Math.Log(TinK));
            }
            else
            {
                Psat_inKpa = 0.001 * Math.Exp(x[7] / TinK + x[8] + x[9] * TinK + x[10] * TinK * TinK + x[11] * TinK * TinK * TinK + x[12] * Math.Log(TinK));
            }
            return Psat_inKpa;
        }
        /// <summary>
        /// Get saturation temperature of water depending on pressure
        /// </summary>
        /// <remarks>From: Arrhenius pg.37 (Magnus-Tetens, Hardy 1999)</remarks>
        /// <param name="pinkPa">pressure in kPa</param>
        /// <returns>temperature in celsius</returns>
        public static double GetMoisAirTsatCelsius(double pinkPa)
        {
            double TsatCelsius;
            var x = Math.Log(pinkPa);
            var a = 6.54;
            var b = 14.526;
            var c = 0.7389;
            var d = 0.09486;
            var e = 0.4569;

            TsatCelsius = a + b * x + c * x * x + d * Math.Pow(x, 3) + e * Math.Pow(pinkPa, 0.1984);
            // If the first fit gives a sub-zero temperature, a second fit replaces it.
            if (TsatCelsius < 0)
            {
                TsatCelsius = 6.09 + 12.608 * x + 0.4989 * x * x;
            }
            return TsatCelsius;
        }
    }
}
