/*
 * Computes thermophysical properties for external and internal fluids by delegating to the
 * Renneren fluid library. ExternalFluidMapper turns the application's external fluid codes into
 * Renneren fluid types. FluidPropertiesCalculator is the public entry point: each Calculate method
 * validates its inputs, converts pressure from bar to pascal, gets the fluid from the library, and
 * packs the library's answers into ExternalFluidPropertiesResult, an InternalFluidState, or
 * BiphaseFluidPropertiesResult. The IsSupported methods try the same lookups and turn the expected
 * exceptions into false, so callers can filter fluid choices first. No state is kept between
 * calls.
 */
using System;
using AlvaNix;
using Renneren;

namespace QuareTro {
    internal static class ExternalFluidMapper {
        /// <summary>
        /// Maps each listed external code to a Renneren fluid type. Both ethylene glycol codes
        /// throw NotSupportedException. Any other unlisted value, including
        /// ExternalVectorCode.None, falls to ArgumentOutOfRangeException.
        /// </summary>
        internal static ExternalFluidType ToRennerenType(ExternalVectorCode fluidCode) {
            switch (fluidCode) {
                case ExternalVectorCode.Air:
                    return ExternalFluidType.DryAir;
                case ExternalVectorCode.Water:
                    return ExternalFluidType.Water;
                case ExternalVectorCode.Exhaust:
                    return ExternalFluidType.Incondensable;
                case ExternalVectorCode.AirEthilenGlycol30p:
                case ExternalVectorCode.AirEthilenGlycol50p:
                    throw new NotSupportedException(string.Format("External fluid '{0}' is not supported by RENNEREN.", fluidCode));
                default:
                    throw new ArgumentOutOfRangeException("fluidCode", fluidCode, "Unknown external fluid code.");
            }
        }

        /// <summary>
        /// Resolves the fluid object through ExternalFluids.Get, so unmapped codes fail with the
        /// same exceptions as ToRennerenType.
        /// </summary>
        internal static BaseExternalFluid Get(ExternalVectorCode fluidCode) {
            return ExternalFluids.Get(ToRennerenType(fluidCode));
        }
    }

    /// <summary>
    /// Immutable result returned by CalculateExternal. Saturation pressure has already been divided
    /// by 1000 and the saturation humidity ratio multiplied by 1000, while State keeps the
    /// library's own units.
    /// </summary>
    public sealed class ExternalFluidPropertiesResult {
        public ExternalFluidState State {
            get;
        }

        public double WetBulbTemperature {
            get;
        }

        public double SaturationPressureKiloPascal {
            get;
        }

        public double SaturationHumidityRatioGrams {
            get;
        }

        /// <summary>
        /// The state holds relative humidity as a fraction, so 0.45 is reported as 45.
        /// </summary>
        public double RelativeHumidityPercent => State.RelativeHumidity * 100.0;

        internal ExternalFluidPropertiesResult(ExternalFluidState state, double wetBulbTemperature,
                                               double saturationPressureKiloPascal,
                                               double saturationHumidityRatioGrams) {
            State = state;
            WetBulbTemperature = wetBulbTemperature;
            SaturationPressureKiloPascal = saturationPressureKiloPascal;
            SaturationHumidityRatioGrams = saturationHumidityRatioGrams;
        }
    }

    /// <summary>
    /// Result of CalculateBiphase. The saturation temperatures and both saturated end states are
    /// always filled, but CalculatedState is null when StateKind is SaturationRegion, so readers
    /// must check StateKind before using it.
    /// </summary>
    public sealed class BiphaseFluidPropertiesResult {
        public double LiquidSaturationTemperature {
            get;
        }

        public double VaporSaturationTemperature {
            get;
        }

        public InternalFluidState SaturatedLiquid {
            get;
        }

        public InternalFluidState SaturatedVapor {
            get;
        }

        public InternalFluidState CalculatedState {
            get;
        }

        public BiphaseStateKind StateKind {
            get;
        }

        /// <summary>
        /// Read from the saturated-vapor state at quality 1, not computed from the difference
        /// between the two end-state enthalpies.
        /// </summary>
        public double LatentHeat => SaturatedVapor.VaporLatentHeat;

        public double SaturatedLiquidEnthalpy => SaturatedLiquid.Enthalpy;

        public double SaturatedVaporEnthalpy => SaturatedVapor.Enthalpy;

        internal BiphaseFluidPropertiesResult(double liquidSaturationTemperature,
                                              double vaporSaturationTemperature,
                                              InternalFluidState saturatedLiquid,
                                              InternalFluidState saturatedVapor,
                                              InternalFluidState calculatedState,
                                              BiphaseStateKind stateKind) {
            LiquidSaturationTemperature = liquidSaturationTemperature;
            VaporSaturationTemperature = vaporSaturationTemperature;
            SaturatedLiquid = saturatedLiquid;
            SaturatedVapor = saturatedVapor;
            CalculatedState = calculatedState;
            StateKind = stateKind;
        }
    }

    public static class FluidPropertiesCalculator {
        /// <summary>
        /// Factor from bar to pascal used by every Calculate method; for example, 2.5 bar becomes
        /// 250000 Pa.
        /// </summary>
        private const double PASCAL_PER_BAR = 100000.0;

        /// <summary>
        /// None is rejected at once. Otherwise the lookup is tried, and ArgumentException
        /// (including the ArgumentOutOfRangeException for unknown codes), InvalidOperationException
        /// and NotSupportedException (the glycol codes) become false. Any other exception still
        /// propagates.
        /// </summary>
        public static bool IsExternalFluidSupported(ExternalVectorCode fluidCode) {
            if (fluidCode == ExternalVectorCode.None) {
                return false;
            }

            try {
                ExternalFluidMapper.Get(fluidCode);
                return true;
            } catch (Exception exception) when (exception is ArgumentException ||
                                                exception is InvalidOperationException ||
                                                exception is NotSupportedException) {
                return false;
            }
        }

        /// <summary>
        /// None and UserDefined are reported as unsupported without calling the library.
        /// </summary>
        public static bool IsInternalFluidSupported(InternalVectorCode fluidCode) {
            if (fluidCode == InternalVectorCode.None ||
                fluidCode == InternalVectorCode.UserDefined) {
                return false;
            }

            try {
                // Probes with a zero mixture percentage and a null third argument, the same
                // arguments CalculateBiphase uses.
                InternalFluids.Get(fluidCode, 0.0, null);
                return true;
            } catch (Exception exception) when (exception is ArgumentException ||
                                                exception is InvalidOperationException ||
                                                exception is NotImplementedException ||
                                                exception is NotSupportedException) {
                return false;
            }
        }

        public static ExternalFluidPropertiesResult CalculateExternal(ExternalVectorCode fluidCode,
                                                                      double pressureBar,
                                                                      double temperature,
                                                                      HumidityInputType humidityInputType,
                                                                      double humidityInput) {
            // All numeric inputs are checked before the fluid lookup, so a NaN or infinite value
            // fails with ArgumentOutOfRangeException even when the fluid code is unsupported.
            ValidatePressure(pressureBar);
            ValidateFinite(temperature, "temperature");
            ValidateFinite(humidityInput, "humidityInput");

            BaseExternalFluid fluid = ExternalFluidMapper.Get(fluidCode);
            double pressurePa = pressureBar * PASCAL_PER_BAR;
            // Computed once and used twice: as the upper bound for the derived humidity ratio,
            // and, scaled by 1000, in the result.
            double saturationHumidityRatio = fluid.GetSaturationHumidity(temperature, pressurePa);
            double humidityRatio;

            switch (humidityInputType) {
                case HumidityInputType.RelHumidity:
                    // Relative humidity arrives as a percentage from 0 to 100 inclusive and is
                    // passed to the library as a fraction, so 45 becomes 0.45.
                    if (humidityInput < 0.0 || humidityInput > 100.0) {
                        throw new ArgumentOutOfRangeException("humidityInput", "Relative humidity must be between 0 and 100%.");
                    }

                    humidityRatio = fluid.GetHumRatioFromRelHumidity(
                        temperature,
                        humidityInput / 100.0,
                        pressurePa);
                    break;
                case HumidityInputType.HumidityRatio:
                    // This input uses the same scale as SaturationHumidityRatioGrams and is
                    // divided by 1000, so 8 becomes 0.008. It has no range check here; only the
                    // saturation bound below checks it.
                    humidityRatio = humidityInput / 1000.0;
                    break;
                case HumidityInputType.DewPointTemp:
                    // A dew point equal to the dry-bulb temperature is allowed and describes
                    // saturated air; only a higher dew point is rejected.
                    if (humidityInput > temperature) {
                        throw new ArgumentOutOfRangeException("humidityInput", "Dew point temperature cannot exceed dry-bulb temperature.");
                    }

                    humidityRatio = fluid.GetHumRatioFromDewPointTemp(humidityInput, pressurePa);
                    break;
                case HumidityInputType.WetBulbTemp:
                    // Same rule as for the dew point: a wet bulb equal to the dry bulb passes.
                    if (humidityInput > temperature) {
                        throw new ArgumentOutOfRangeException("humidityInput", "Wet-bulb temperature cannot exceed dry-bulb temperature.");
                    }

                    humidityRatio = fluid.GetHumRatioFromWetBulbTemp(temperature, humidityInput, pressurePa);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("humidityInputType", humidityInputType, "Unknown humidity input type.");
            }

            // The factor 1.00000001 lets a ratio that equals saturation apart from rounding pass;
            // with a saturation of 0.02 the limit is 0.0200000002. A negative ratio from any input
            // path is rejected here as well.
            if (humidityRatio < 0.0 || humidityRatio > saturationHumidityRatio * 1.00000001) {
                throw new ArgumentOutOfRangeException("humidityInput", "Humidity is outside the valid range for the selected temperature and pressure.");
            }

            // State and wet-bulb temperature are evaluated at the validated ratio, while
            // saturation pressure depends on temperature alone.
            return new ExternalFluidPropertiesResult(
                fluid.GetStateFromTemperature(temperature, humidityRatio, pressurePa),
                fluid.GetWetBulbTemperature(temperature, humidityRatio, pressurePa),
                fluid.GetSaturationPressure(temperature) / 1000.0,
                saturationHumidityRatio * 1000.0);
        }

        /// <summary>
        /// The mixture percentage is checked before the fluid is built. Temperature is checked only
        /// afterwards, because its limits come from the fluid's MinTemperature and MaxTemperature.
        /// </summary>
        public static InternalFluidState CalculateMonophase(InternalVectorCode fluidCode,
                                                            double pressureBar,
                                                            double temperature,
                                                            double mixturePercentageByMass) {
            ValidatePressure(pressureBar);
            ValidateFinite(temperature, "temperature");
            ValidateMixturePercentage(fluidCode, mixturePercentageByMass);

            BaseInternalFluid fluid = InternalFluids.Get(
                fluidCode,
                mixturePercentageByMass,
                null);

            // Biphase fluids are refused here and must go through CalculateBiphase instead.
            if (fluid is BiphaseInternalFluid) {
                throw new ArgumentException("The selected fluid is not monophase.", "fluidCode");
            }

            ValidateTemperature(fluid, temperature);

            return fluid.GetStateFromPressTemp(
                pressureBar * PASCAL_PER_BAR,
                temperature);
        }

        /// <summary>
        /// Always requests the fluid with a zero mixture percentage, so this method takes no
        /// mixture input. A code that resolves to a non-biphase fluid is rejected with
        /// ArgumentException.
        /// </summary>
        public static BiphaseFluidPropertiesResult CalculateBiphase(InternalVectorCode fluidCode,
                                                                    double pressureBar,
                                                                    double temperature) {
            ValidatePressure(pressureBar);
            ValidateFinite(temperature, "temperature");

            BiphaseInternalFluid fluid = InternalFluids.Get(fluidCode, 0.0, null) as BiphaseInternalFluid;

            if (fluid == null) {
                throw new ArgumentException("The selected fluid is not biphase.", "fluidCode");
            }

            ValidateTemperature(fluid, temperature);

            double pressurePa = pressureBar * PASCAL_PER_BAR;
            // Both saturation temperatures come from the same pressure, and the two end states are
            // taken at quality 0 and 1, wherever the input temperature lies.
            double liquidSaturationTemperature = fluid.GetLiquidSatTemperature(pressurePa);
            double vaporSaturationTemperature = fluid.GetVaporSatTemperature(pressurePa);
            InternalFluidState saturatedLiquid = fluid.GetStateFromPressQuality(pressurePa, 0.0);
            InternalFluidState saturatedVapor = fluid.GetStateFromPressQuality(pressurePa, 1.0);
            InternalFluidState calculatedState = null;
            BiphaseStateKind stateKind;

            // Classifies the temperature against the two saturation temperatures. With liquid at
            // 10 and vapor at 15, an input of 8 gives SubcooledLiquid, 20 gives SuperheatedVapor,
            // and 10, 12 or 15 give SaturationRegion. In that region no single state is computed,
            // because pressure and temperature alone do not fix the quality.
            if (temperature < liquidSaturationTemperature) {
                stateKind = BiphaseStateKind.SubcooledLiquid;
                calculatedState = fluid.GetStateFromPressTemp(pressurePa, temperature);
            } else if (temperature > vaporSaturationTemperature) {
                stateKind = BiphaseStateKind.SuperheatedVapor;
                calculatedState = fluid.GetStateFromPressTemp(pressurePa, temperature);
            } else {
                stateKind = BiphaseStateKind.SaturationRegion;
            }

            return new BiphaseFluidPropertiesResult(
                liquidSaturationTemperature,
                vaporSaturationTemperature,
                saturatedLiquid,
                saturatedVapor,
                calculatedState,
                stateKind);
        }

        /// <summary>
        /// Rejects non-finite values first, then zero and negative pressures, before the bar value
        /// is converted to pascals and passed to the library.
        /// </summary>
        private static void ValidatePressure(double pressureBar) {
            ValidateFinite(pressureBar, "pressureBar");

            if (pressureBar <= 0.0) {
                throw new ArgumentOutOfRangeException("pressureBar", "Pressure must be greater than zero.");
            }
        }

        private static void ValidateTemperature(BaseInternalFluid fluid, double temperature) {
            // Both bounds are inclusive and come from the fluid itself; the message shows them
            // with up to two decimals.
            if (temperature < fluid.MinTemperature || temperature > fluid.MaxTemperature) {
                throw new ArgumentOutOfRangeException(
                    "temperature",
                    string.Format(
                        "Temperature must be between {0:0.##} and {1:0.##} °C.",
                        fluid.MinTemperature,
                        fluid.MaxTemperature));
            }
        }

        private static void ValidateMixturePercentage(InternalVectorCode fluidCode,
                                                      double mixturePercentageByMass) {
            ValidateFinite(mixturePercentageByMass, "mixturePercentageByMass");

            // Ethylene is capped at 60% by mass and every other code, including non-mixtures, at
            // 95%. Zero and both caps are inclusive.
            double maximumPercentage = fluidCode == InternalVectorCode.Ethylene ? 60.0 : 95.0;

            if (mixturePercentageByMass < 0.0 || mixturePercentageByMass > maximumPercentage) {
                throw new ArgumentOutOfRangeException(
                    "mixturePercentageByMass",
                    string.Format(
                        "Mixture percentage must be between 0 and {0:0}% by mass.",
                        maximumPercentage));
            }
        }

        /// <summary>
        /// Needed because NaN fails every comparison, so it would pass the range checks that follow
        /// each call.
        /// </summary>
        private static void ValidateFinite(double value, string parameterName) {
            if (double.IsNaN(value) || double.IsInfinity(value)) {
                throw new ArgumentOutOfRangeException(parameterName, "The value must be finite.");
            }
        }
    }
}
