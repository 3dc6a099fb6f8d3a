/*
 * Checks water-heater calculation inputs before a run and derives warnings from the chosen result
 * afterwards. Validate resets Errors, runs the base checks and then the air, water and geometry
 * groups, which add codes through PutError, and returns true only if no code was added.
 * ValidateGeometry asks the model handler about Data.model. When checkModel returns 0, it copies
 * the model's sizes, rows, fin pitch and connections into Data; otherwise it validates the
 * dimensions entered by the user. CheckWarnings compares the chosen result with the limits and
 * with either the desired capacity or the requested outlet air temperature.
 */
using BradeRio.Calculations.DataObjects.WaterHeater;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BradeRio.Calculations.Validators
{
    public class WaterHeaterInputValidator : BaseInputValidator
    {
        /// <summary>
        /// Off by default. In that case a nonzero checkModel code is not reported, and only the
        /// entered dimensions are checked.
        /// </summary>
        private bool show_model_error;
        public WaterHeaterInputValidator(CalculationObject d, Handler h, bool need_to_validate_model = false):base(d, h)
        {
            show_model_error = need_to_validate_model;
        }

        public override List<int> CheckWarnings()
        {
            // With no results there is nothing to compare. Otherwise Data.selected_coil must be a
            // valid index, and if that entry is not a WaterHeaterResults, the 'as' cast makes r
            // null.
            if (Data.Results.Count == 0)
            {
                return new List<int>();
            }

            List<int> result = new List<int>();
            WaterHeaterResults r = Data.Results[Data.selected_coil] as WaterHeaterResults;

            if (Data.max_pressure_drop_air < r.Air.pressure_drop)
                result.Add((int)WARNINGS.MAX_AIR_PRESSURE_DROP_REACHED);

            if (Data.max_air_flow_velocity < r.Air.velocity)
                result.Add((int)WARNINGS.MAX_INLET_AIR_VELOCITY_REACHED);

            // The water limit is divided by 1000 first, so a limit of 50000 is compared as 50 with
            // r.Water.pressure_drop.
            if ((Data.max_pressure_drop_water/1000.0) < r.Water.pressure_drop)
                result.Add((int)WARNINGS.MAX_WATER_PRESSURE_DROP_REACHED);

            // In percentage mode the capacity is read back from the first space-separated token of
            // the display string; if parsing fails displayedCapacity stays 0 and gives a "less capacity"
            // warning.
            if (Data.desired_capacity > 0 && Data.display_percentage)
            {
                // Only the text before the first space is parsed, using invariant culture, so a
                // decimal point is expected: "12.5 x" gives 12.5.
                string[] parts = r.display_capacity_string.Split(' ');
                double displayedCapacity = 0;

                Double.TryParse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out displayedCapacity);

                // When the two values are exactly equal, neither capacity warning is added.
                if (displayedCapacity > Data.desired_capacity)
                {
                    result.Add((int)WARNINGS.MORE_CAPACITY_THAN_DESIRED);
                }

                if (displayedCapacity <Data.desired_capacity)
                {
                    result.Add((int)WARNINGS.LESS_CAPACITY_THAN_DESIRED);
                }
            }

            // Outside percentage mode the numeric capacity is compared directly;
            // display_percentage keeps this path and the block above from both running.
            if (Data.desired_capacity > 0 && Data.display_percentage == false && r.capacity > Data.desired_capacity)
            {
                result.Add((int)WARNINGS.MORE_CAPACITY_THAN_DESIRED);
            }

            if (Data.desired_capacity > 0 && Data.display_percentage == false && r.capacity < Data.desired_capacity)
            {
                result.Add((int)WARNINGS.LESS_CAPACITY_THAN_DESIRED);
            }

            // When no capacity target is set, the requested outlet air temperature becomes the
            // goal.
            if (Data.desired_capacity == 0 && Data.display_percentage == false && r.Air.temperature < Data.requested_air_temperature)
            {
                result.Add((int)WARNINGS.LESS_OUTLET_AIR_TEMPERATURE_THAN_REQUESTED);
            }

            if (Data.desired_capacity == 0 && Data.display_percentage)
            {
                double outletTemperature = 0;
                // Here the whole air display string must parse as a number. If it fails,
                // outletTemperature stays 0 and any positive requested temperature adds the
                // warning.
                Double.TryParse(r.Air.display_string, NumberStyles.Number, CultureInfo.InvariantCulture, out outletTemperature);

                if (outletTemperature < Data.requested_air_temperature)
                {
                    result.Add((int)WARNINGS.LESS_OUTLET_AIR_TEMPERATURE_THAN_REQUESTED);
                }
            }

            // This check uses Results[0] rather than the selected coil. The deviation is the
            // percentage of that capacity compared against max_air_temperature_deviation_plus: a
            // capacity of 100 against a recommended 90 gives 10. Because of Math.Abs, a result
            // below the recommended value also adds MORE_CAPACITY_THAN_DESIRED. A capacity of 0
            // gives infinity, which adds the warning, unless the recommended value is also 0; that
            // gives NaN, and no warning is added.
            if (Data.desired_capacity == 0 
                && Data.display_percentage == false 
                && Math.Abs(((Data.Results[0].capacity - Data.recommended_capacity) / Data.Results[0].capacity) * 100.0)  > Data.max_air_temperature_deviation_plus)
            {
                result.Add((int)WARNINGS.MORE_CAPACITY_THAN_DESIRED);
            }


            return result;
        }

        public override bool Validate()
        {
            // Errors is recreated on every call so that codes from an earlier run do not carry
            // over. The return value then depends only on Errors.Count.
            Errors = new List<ERRORS>();

            base.Validate();
            ValidateAir();
            ValidateWater();
            ValidateGeometry();

            if (Errors.Count > 0)
            {
                return false;
            }

            return true;
        }

        private void ValidateGeometry()
        {
            // A result of 0 leads to copying the model's data below. A nonzero result is cast to
            // ERRORS when it is reported.
            int geometry_result = Handler.ModelHandler.checkModel(Data.model, CALCULATION_MODES.NORMAL, null);

            if (geometry_result != 0)
            {

                if (show_model_error)
                {
                    PutError((ERRORS)geometry_result);
                }

                // This stops on any existing error, including earlier air or water errors and not
                // only the model error, so the dimension checks are skipped whenever an earlier
                // group has failed.
                if (Errors.Count > 0)
                    return;
                
                ValidateInnerOutterAtSameTime();
                ValidateFinPitch();
                ValidateInnerHeight();
                ValidateOutterHeight();
                ValidateInnerLength();
                ValidateOutterLength();
                ValidateSize();
                return;
            }

            // The model stores fin pitch multiplied by ten, so a finpitchx10 of 25 becomes 2.5.
            Data.inner_height = Handler.ModelHandler.getInnerHeight(COIL_TYPES.WATER_HEATER);
            Data.inner_length = Handler.ModelHandler.getInnerLength();
            Data.rows = Handler.ModelHandler.GetCurrentModelParts().rows;
            Data.flowcycles = Handler.ModelHandler.GetCurrentModelParts().flowcycles;
            Data.fin_pitch = Handler.ModelHandler.GetCurrentModelParts().finpitchx10 / 10.0;
            Data.frame_material = Handler.ModelHandler.GetCurrentModelParts().frame_material;
            Data.air_removal_connection_type = Handler.ModelHandler.GetCurrentModelParts().nuorcon;
            Data.collector_connection = Handler.ModelHandler.GetCurrentModelParts().collectorcon;

            // Outer sizes are cleared so that the model's inner sizes are the only dimensions left
            // in Data.
            Data.outter_height = 0;
            Data.outter_length = 0;
        }

        private void ValidateAir()
        {
            ValidateAirFlow();
            ValidateHumidity();
            ValidateInletAirTemperature();
            ValidateDesiredAirTemperature();
        }

        private void ValidateWater()
        {
            ValidateInletWaterTemperature();
            ValidateDesiredWaterTemperature();
            ValidateGlycolPercentage();
            ValidateWaterFlowRate();

            // Passes the requested water temperature and its own error code to the freezing check
            // in the base class.
            ValidateInletWaterFreezingtemperature(Data.requested_water_temperature, ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_5);
        }

        private void ValidateSize()
        {
            // A value counts as missing only when both inner and outer are 0; either one being
            // nonzero is enough.
            if (Data.inner_length == 0 && Data.outter_length == 0)
            {
                PutError(ERRORS.MISSING_LENGTH_VALUE);
            }

            if (Data.inner_height == 0 && Data.outter_height == 0)
            {
                PutError(ERRORS.MISSING_INNER_HEIGHT);
            }
        }

        private void ValidateInletWaterTemperature()
        {
            // Below 10 percent glycol, the upper limit comes from settings (150 in the heater
            // templates); from 10 upward it is fixed at 100. A value of exactly -50 is rejected in
            // both cases.
            if (Data.glycol_concentration < 10)
            {
                if (Data.supply_water_temperature <= -50 || Data.supply_water_temperature > Data.max_water_temp_in)
                {
                    PutError(ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_1);
                }

                return;
            }

            if (Data.supply_water_temperature <= -50 || Data.supply_water_temperature > 100)
            {
                PutError(ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_2);
            }
        }

        private void ValidateDesiredWaterTemperature()
        {
            // The supply temperature must be strictly above requested_water_temperature. A
            // requested value of -50 or lower is rejected only when desired_water_volume is 0.
            if ((Data.supply_water_temperature <= Data.requested_water_temperature) || (Data.requested_water_temperature <= -50 && Data.desired_water_volume == 0 ))
            {
                PutError(ERRORS.INCORRECT_REQUESTED_WATER_TEMPERATURE);
            }
        }

        private void ValidateDesiredAirTemperature()
        {
            // A value of 0 marks either input as unset, so giving both is an error. The two checks
            // below apply only when working to an air temperature: outlet air must be above the
            // supply air and must not exceed the supply water temperature.
            if (Data.requested_air_temperature != 0 && Data.desired_capacity != 0)
            {
                PutError(ERRORS.INPUT_ONLY_DESIRED_CAPACITY_OR_AIR_TEMPERATURE);
            }

            if (Data.desired_capacity == 0 && Data.supply_air_temperature >= Data.requested_air_temperature)
            {
                PutError(ERRORS.INCORRECT_REQUESTED_AIR_TEMPERATURE);
            }

            if (Data.desired_capacity == 0 && Data.supply_water_temperature < Data.requested_air_temperature)
            {
                PutError(ERRORS.INCORRECT_SUPPLY_AIR_TEMPERATURE_2);
            }
        }

        private void ValidateInletAirTemperature()
        {
            // The upper limit is fixed at 100, and the lower limit comes from settings (-50 in the
            // heater templates); values equal to either limit pass.
            if (Data.supply_air_temperature > 100 || Data.supply_air_temperature < Data.min_air_temp_in)
            {
                PutError(ERRORS.INCORRECT_SUPPLY_AIR_TEMPERATURE_1);
            }
        }

        private void ValidateFinPitch()
        {
            // A value of 0 means no pitch was entered, so the check is skipped. Otherwise the
            // pitch times ten must round to between 18 and 60. Convert.ToInt32 rounds to the
            // nearest integer, so 2.54 becomes 25 and passes.
            if (Data.fin_pitch == 0)
            {
                return;
            }

            bool correctFinPitch = false;
            int finPitchValue = Convert.ToInt32(Data.fin_pitch * 10);

            for (int i = 18; i <= 60; i++)
            {
                if (finPitchValue == i)
                {
                    correctFinPitch = true;
                    break;
                }
            }

            if (!correctFinPitch)
            {
                PutError(ERRORS.INCORRECT_FIN_PITCH);
            }
        }

        private void ValidateInnerHeight()
        {
            if (Data.inner_height == 0)
            {
                return;
            }

            // A value of 0 means not entered; any other value must lie within the Constants
            // limits, inclusive.
            if (Data.inner_height < Constants.MIN_INNER_HEIGHT || Data.inner_height > Constants.MAX_INNER_HEIGHT)
            {
                PutError(ERRORS.INCORRECT_HEIGHT);
            }
        }

        private void ValidateOutterHeight()
        {
            if (Data.outter_height == 0)
            {
                return;
            }

            if (Data.outter_height < Constants.MIN_OUTTER_HEIGHT || Data.outter_height > Constants.MAX_OUTTER_HEIGHT)
            {
                PutError(ERRORS.INCORRECT_HEIGHT);
            }
        }

        private void ValidateInnerLength()
        {
            if (Data.inner_length == 0)
            {
                return;
            }

            // On this path Data.collector_connection is still the value the user entered, because
            // it is overwritten from the model only when checkModel returns 0.
            if ((Data.inner_length < Constants.MIN_INNER_HEIGHT) ||
                (Data.inner_length >
                Handler.ModelHandler.GetCollectorManager().GetHighestAllowedInnerLength(Data.collector_connection,
                                                                                        Constants.MAX_OUTTER_LENGTH,
                                                                                        Constants.EXTRA_LENGTH)))
            {
                PutError(ERRORS.INCORRECT_LENGTH);
            }
        }

        private void ValidateOutterLength()
        {
            if (Data.outter_length == 0)
            {
                return;
            }

            // This mirrors the inner-length check: the fixed constant is the maximum, and the
            // collector manager supplies the minimum for the entered connection.
            if (Data.outter_length > Constants.MAX_OUTTER_LENGTH ||
                Data.outter_length < Handler.ModelHandler.GetCollectorManager().GetLowestAllowedOutterLength(Data.collector_connection,
                                                Constants.MIN_INNER_LENGTH,
                                                Constants.EXTRA_LENGTH))
            {
                PutError(ERRORS.INCORRECT_LENGTH);
            }
        }
    }
}
