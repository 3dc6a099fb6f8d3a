/*
 * Turns a single fluid or gas property request into a 16-slot double array and passes it to the
 * array overloads of GetFluidProp and GetGasProp, which hand it to the native methods. The scalar
 * result is read back from element 0 of a one-element output array. Slot 0 holds the native fluid
 * or gas code and slot 11 holds the function choice. The meaning of slots 12 to 15 changes with
 * the function: each case packs its own arguments there. NaN marks an argument the caller did not
 * supply, so every required argument is checked for NaN before the native call. ZALRIRO2DLL
 * translates internal fluid codes to native codes.
 */
using System;
using System.Collections.Generic;
using AlvaNix;

namespace CyreLix
{
    /// <summary>
    /// Wrapper for external thermodynamic code
    /// </summary>
    public static partial class Thermodynamics
    {
        #region Private fields

        /// <summary>
        /// Object for locking critical methods in a thread-safe way
        /// </summary>
        private static readonly object calcLock = new object();

        /// <summary>
        /// Dictionary that associates an internal fluid code to one from external code
        /// </summary>
        private static readonly Dictionary<InternalVectorCode, DLLFluidCode> ZALRIRO2DLL = new Dictionary<InternalVectorCode, DLLFluidCode>()
        {
            { InternalVectorCode.EthilGlycol,       DLLFluidCode.WaterGlycol },     // 1
            { InternalVectorCode.PropilGlycol,      DLLFluidCode.WaterGlycol },     // 2
            { InternalVectorCode.ThermalOil,        DLLFluidCode.WaterGlycol },     // 3
            { InternalVectorCode.Brine,             DLLFluidCode.WaterGlycol },     // 5
            { InternalVectorCode.R407C,             DLLFluidCode.R407C },           // 6
            { InternalVectorCode.R134A,             DLLFluidCode.R134A },           // 7
            { InternalVectorCode.R410A,             DLLFluidCode.R410A },           // 8
            { InternalVectorCode.R404A,             DLLFluidCode.R404A },           // 9
            { InternalVectorCode.R22,               DLLFluidCode.R22 },             // 10
            { InternalVectorCode.R407F,             DLLFluidCode.R407F },           // 11
            { InternalVectorCode.Ammonia,           DLLFluidCode.R717 },            // 12
            { InternalVectorCode.Essotherm500,      DLLFluidCode.Essotherm500 },    // 13
            { InternalVectorCode.Therminol66,       DLLFluidCode.Therminol66 },     // 14
            { InternalVectorCode.TherminolD12,      DLLFluidCode.TherminolD12 },    // 15
            { InternalVectorCode.WaterAmmonia,      DLLFluidCode.WaterAmmonia },    // 16
            { InternalVectorCode.Therminol54,       DLLFluidCode.Therminol54 },     // 17
            { InternalVectorCode.VOID,              DLLFluidCode.Undefined },       // 18
            { InternalVectorCode.VOID2,             DLLFluidCode.Undefined },       // 19
            { InternalVectorCode.VOID3,             DLLFluidCode.Undefined },       // 20
            { InternalVectorCode.VOID4,             DLLFluidCode.Undefined },       // 21
        };

        #endregion

        #region Generic property methods

        /// <summary>
        /// General method for calculating property of the fluid from id
        /// </summary>
        /// <param name="funcType">Restricted vector code id for the function to apply</param>
        /// <param name="fluidId">Restricted vector code</param>
        /// <param name="temperature">Temperature [K]</param>
        /// <param name="pressure">Pressure [kPa]</param>
        /// <param name="valX">Quality or concentration</param>
        /// <param name="q">Heat flux [W/m2]</param>
        /// <param name="glycolVolPerc">Percentage by volume for glycols and brine [%]</param>
        public static double GetFluidProp(IntVectPropertyId funcType, InternalVectorCode fluidId,
            double temperature = double.NaN, double pressure = double.NaN, double valX = double.NaN,
            double q = double.NaN, double glycolVolPerc = double.NaN)
        {
            // Any fluid code not present in ZALRIRO2DLL makes this indexer throw
            // KeyNotFoundException before any validation runs. Ethylene glycol, propylene glycol,
            // thermal oil and brine all share the WaterGlycol native code and are told apart only
            // by the model id in slot 1.
            var f = ZALRIRO2DLL[fluidId];

            // A NaN valX fails the comparison with 0, and so does a valX of exactly 0, so neither
            // needs a glycol percentage. Example: PropilGlycol with valX 0.3 and glycolVolPerc
            // left at NaN throws here.
            if (f == DLLFluidCode.WaterGlycol && valX > 0 && double.IsNaN(glycolVolPerc))
            {
                throw new ArgumentException("Glycole percentage by volume must be specified if fluidId is 1 (water) and X > 0.0.");
            }

            // Slots that no case writes stay 0. For fluids this means slots 3 to 10 are always 0.
            double[] sourceData = new double[16];
            double[] propertyValue = new double[] { 0 };
            sourceData[0] = (int)f;                                                 // int variable fluidId            (0)
            // Ethylene glycol and brine both get modelId 0, the same value as every refrigerant
            // and oil other than ThermalOil. ThermalOil gets 1 and PropilGlycol gets 2.
            sourceData[1] = fluidId == InternalVectorCode.ThermalOil ? 1 :          // int variable modelId            (1)
                (fluidId == InternalVectorCode.PropilGlycol ? 2 : 0);
            // For non-glycol fluids this slot usually carries NaN, because NaN is the default of
            // glycolVolPerc.
            sourceData[2] = glycolVolPerc;                                          // double variable volFrac         (2)

            sourceData[11] = (int)funcType;                                         // int variable functionChoice     (11)

            // A funcType with no matching case leaves slots 12 to 15 at 0 and still reaches the
            // native call. Every listed case throws on a NaN required argument before anything is
            // sent. The checks run in slot order, so a missing temperature is reported before a
            // missing pressure.
            switch (funcType)
            {
                case IntVectPropertyId.CpL:
                case IntVectPropertyId.CpG:
                case IntVectPropertyId.muL:
                case IntVectPropertyId.muG:
                case IntVectPropertyId.lamL:
                case IntVectPropertyId.lamG:
                case IntVectPropertyId.PrL:
                case IntVectPropertyId.PrG:
                case IntVectPropertyId.rhoL:
                case IntVectPropertyId.rhoG:
                case IntVectPropertyId.betaL:
                case IntVectPropertyId.betaG:
                case IntVectPropertyId.hL:
                case IntVectPropertyId.hG:
                case IntVectPropertyId.sL:
                case IntVectPropertyId.sG:
                case IntVectPropertyId.vL:
                case IntVectPropertyId.vG:
                    sourceData[12] = !double.IsNaN(temperature) ? temperature : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressure) ? pressure : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[14] = !double.IsNaN(valX) ? valX : throw new ArgumentException("Parameter valX must be set");
                    break;

                // hLG is the only fluid function that reads the heat flux. It stores q in slot 15.
                case IntVectPropertyId.hLG:
                    sourceData[12] = !double.IsNaN(temperature) ? temperature : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressure) ? pressure : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[14] = !double.IsNaN(valX) ? valX : throw new ArgumentException("Parameter valX must be set");
                    sourceData[15] = !double.IsNaN(q) ? q : throw new ArgumentException("Parameter q must be set");
                    break;

                // XL and XG ignore valX, so slot 14 stays 0 even when a value is passed.
                case IntVectPropertyId.XL:
                case IntVectPropertyId.XG:
                    sourceData[12] = !double.IsNaN(temperature) ? temperature : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressure) ? pressure : throw new ArgumentException("Parameter pressure must be set");
                    break;

                // Here pressure moves down to slot 12 and valX to slot 13. Example:
                // GetFluidTb(R134A, 500, 0) sends [12]=500 and [13]=0, and the temperature
                // argument is never read.
                case IntVectPropertyId.Tb:
                case IntVectPropertyId.Td:
                    sourceData[12] = !double.IsNaN(pressure) ? pressure : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[13] = !double.IsNaN(valX) ? valX : throw new ArgumentException("Parameter valX must be set");
                    break;

                // Temperature stays in slot 12, but valX moves to slot 13, the slot that holds
                // pressure for the property functions above.
                case IntVectPropertyId.Pb:
                case IntVectPropertyId.Pd:
                case IntVectPropertyId.sigma:
                    sourceData[12] = !double.IsNaN(temperature) ? temperature : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(valX) ? valX : throw new ArgumentException("Parameter valX must be set");
                    break;
                // Pcr depends only on valX, which the native side reads from slot 12.
                case IntVectPropertyId.Pcr:
                    sourceData[12] = !double.IsNaN(valX) ? valX : throw new ArgumentException("Parameter valX must be set");
                    break;
            }

            // Two double[] arguments select the array overload in the other partial file. That
            // overload forwards to the native GetFldProp without taking calcLock.
            GetFluidProp(sourceData, propertyValue);

            // The value is whatever the native call wrote. If it writes nothing, the initial 0 is
            // returned.
            return propertyValue[0];
        }

        /// <summary>
        /// General method for calculating property of the gas from id
        /// </summary>
        /// <param name="funcType">Restricted vector code id for the function to apply</param>
        /// <param name="gasId">Restricted vector code</param>
        /// <param name="temperatureInK">Temperature in  degrees K</param>
        /// <param name="pressureInkPa">Pressure in  kPa</param>
        /// <param name="humidityRatioInkgOverkg">Humidity ratio in kg/kg</param>
        /// <param name="relHumidityAdim">Rel humidity adimensional</param>
        /// <param name="enthalpyInJOverkg">Enthalpy J/kg</param>
        /// <param name="nO2">Specific amount of Oxygen (only if gasId is 3) (mol/kg)</param>
        /// <param name="nN2">Specific amount of Nitrogen (only if gasId is 3) (mol/kg)</param>
        /// <param name="nCO2">Specific amount of Carbon Dioxide (only if gasId is 3) (mol/kg)</param>
        /// <param name="nH2O">Specific amount of Water (only if gasId is 3) (mol/kg)</param>
        public static double GetGasProp(ExtVectPropertyId funcType, ExternalVectorCode gasId,
            double temperatureInK = double.NaN, double pressureInkPa = double.NaN, double humidityRatioInkgOverkg = double.NaN,
            double relHumidityAdim = double.NaN, double enthalpyInJOverkg = double.NaN,
            double nO2 = double.NaN, double nN2 = double.NaN, double nCO2 = double.NaN, double nH2O = double.NaN)
        {
            // For gases other than flue gas, the four amounts are not checked. They pass through
            // into slots 1 to 4, as NaN when left at their defaults.
            if (gasId == ExternalVectorCode.FlueGas && (double.IsNaN(nO2) || double.IsNaN(nN2) || double.IsNaN(nCO2) || double.IsNaN(nH2O)))
            {
                throw new ArgumentException("nO2, nN2, nCO2 and nH2O parameters must be specified if gasId is 3 (flue gas)");
            }

            // Slots 5 to 10 are never written and reach the native side as 0.
            double[] sourceData = new double[16];
            double[] propertyValue = new double[] { 0 };
            sourceData[0] = (int)gasId;                                             // int variable fluidId            (0)
            sourceData[1] = nO2;                                                    // if gasId = 3                    (1)
            sourceData[2] = nN2;                                                    // if gasId = 3                    (2)
            sourceData[3] = nCO2;                                                   // if gasId = 3                    (3)
            sourceData[4] = nH2O;                                                   // if gasId = 3                    (4)

            sourceData[11] = (int)funcType;                                         // int variable functionChoice     (11)

            // As with fluids, an unlisted funcType still reaches the native call with slots 12 to
            // 15 at 0.
            switch (funcType)
            {
                case ExtVectPropertyId.Cp:
                case ExtVectPropertyId.mu:
                case ExtVectPropertyId.lam:
                case ExtVectPropertyId.Pr:
                case ExtVectPropertyId.rho:
                case ExtVectPropertyId.beta:
                case ExtVectPropertyId.rofTPX:
                    // rofTPX uses the same temperature, pressure and humidity-ratio layout as the
                    // transport properties.
                    sourceData[12] = !double.IsNaN(temperatureInK) ? temperatureInK : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[14] = !double.IsNaN(humidityRatioInkgOverkg) ? humidityRatioInkgOverkg : throw new ArgumentException("Parameter humidityRatio must be set");
                    break;

                case ExtVectPropertyId.hG:
                    sourceData[12] = !double.IsNaN(temperatureInK) ? temperatureInK : throw new ArgumentException("Parameter temperature must be set");
                    // Enthalpy ignores the pressure argument: slot 13 is forced to 0, and a NaN
                    // pressure passes without error.
                    sourceData[13] = 0;
                    sourceData[14] = !double.IsNaN(humidityRatioInkgOverkg) ? humidityRatioInkgOverkg : throw new ArgumentException("Parameter humidityRatio must be set");
                    break;

                case ExtVectPropertyId.XofTPr:
                    sourceData[12] = !double.IsNaN(temperatureInK) ? temperatureInK : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    // Relative humidity goes into slot 14, the slot that carries the humidity
                    // ratio for the other functions. Only funcType tells the native side which one
                    // it is.
                    sourceData[14] = !double.IsNaN(relHumidityAdim) ? relHumidityAdim : throw new ArgumentException("Parameter relHumidity must be set");
                    break;

                case ExtVectPropertyId.XofTPh:
                    sourceData[12] = !double.IsNaN(temperatureInK) ? temperatureInK : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    // Enthalpy also lands in slot 14 for XofTPh.
                    sourceData[14] = !double.IsNaN(enthalpyInJOverkg) ? enthalpyInJOverkg : throw new ArgumentException("Parameter enthalpy must be set");
                    break;

                // Only temperature and pressure are sent, so slot 14 stays 0.
                case ExtVectPropertyId.dhsdT:
                    sourceData[12] = !double.IsNaN(temperatureInK) ? temperatureInK : throw new ArgumentException("Parameter temperature must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    break;

                // Dew point has no temperature input, so pressure moves down to slot 12 and the
                // humidity ratio to slot 13.
                case ExtVectPropertyId.Tdp:
                    sourceData[12] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[13] = !double.IsNaN(humidityRatioInkgOverkg) ? humidityRatioInkgOverkg : throw new ArgumentException("Parameter humidityRatio must be set");
                    break;

                case ExtVectPropertyId.TofhPX:
                    // Enthalpy takes slot 12, the slot that holds temperature for most other
                    // functions. Example: TofhPX with h=50000, P=101.325 and X=0.01 sends
                    // [12]=50000, [13]=101.325 and [14]=0.01.
                    sourceData[12] = !double.IsNaN(enthalpyInJOverkg) ? enthalpyInJOverkg : throw new ArgumentException("Parameter enthalpy must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    sourceData[14] = !double.IsNaN(humidityRatioInkgOverkg) ? humidityRatioInkgOverkg : throw new ArgumentException("Parameter humidityRatio must be set");
                    break;

                case ExtVectPropertyId.TofhsP:
                    sourceData[12] = !double.IsNaN(enthalpyInJOverkg) ? enthalpyInJOverkg : throw new ArgumentException("Parameter enthalpy must be set");
                    sourceData[13] = !double.IsNaN(pressureInkPa) ? pressureInkPa : throw new ArgumentException("Parameter pressure must be set");
                    break;

                // hfg sends only the gas code, the composition slots and the function choice.
                case ExtVectPropertyId.hfg:
                    break;
            }

            // This resolves to the array overload in the other partial file, which forwards to the
            // native GetGasProp with no lock.
            GetGasProp(sourceData, propertyValue);

            return propertyValue[0];
        }
        #endregion
    }
}
