/*
 * Validates inputs for a water cooler calculation and turns finished results into warning codes.
 * Validate clears the error list, runs the base checks, then the air and water temperature rules,
 * then geometry. When the model handler accepts the model code, the derived sizes, rows, flow
 * cycles and connections are copied into Data and the manual size checks are skipped. Otherwise
 * the inner or outer sizes entered by hand are checked. CheckWarnings compares the selected coil's
 * results with the limits in Data using small tolerances.
 */
using BradeRio.Calculations.DataObjects.WaterCooler;
using System;
using System.Collections.Generic;

namespace BradeRio.Calculations.Validators
{
    public class WaterCoolerInputValidator : BaseInputValidator
    {
        /// <summary>
        /// When false, a rejected model code is not reported, and geometry falls back to the sizes
        /// entered by hand.
        /// </summary>
        private bool show_model_error;
        public WaterCoolerInputValidator(CalculationObject d, Handler h, bool need_to_validate_model = false) : base(d, h)
        {
            this.show_model_error = need_to_validate_model;
        }
        public override List<int> CheckWarnings()
        {
            // With no results yet there is nothing to compare, so no warnings are returned.
            if (Data.Results.Count == 0)
            {
                return new List<int>();
            }
            List<int> result = new List<int>();
            // Only the result at selected_coil is checked.
            WaterCoolerResults res = Data.Results[Data.selected_coil] as WaterCoolerResults;
            Air air = res.Air as Air;
            // Both the dry and the wet air pressure drop are compared, each with a tolerance of
            // 0.005 above the limit.
            if ((air.pressure_drop - Data.max_pressure_drop_air > 0.005) || (air.pressure_drop_wet - Data.max_pressure_drop_air > 0.005))
            {
                result.Add((int)WARNINGS.MAX_AIR_PRESSURE_DROP_REACHED);
            }
            if (air.velocity > (Data.max_air_flow_velocity + 0.005))
            {
                result.Add((int)WARNINGS.MAX_INLET_AIR_VELOCITY_REACHED);
            }
            if (res.Water.velocity > (Data.max_water_flow_velocity + 0.005))
            {
                // Code 1003 is added as a raw number when water velocity exceeds its limit by more
                // than 0.005.
                result.Add(1003);
            }
            // The water limit is divided by 1000 before the comparison and the tolerance is
            // subtracted, so the warning fires slightly below the limit: a limit of 50 gives a
            // threshold of 0.045.
            if ((res.Water.pressure_drop) > (Data.max_pressure_drop_water / 1000 - 0.005))
            {
                result.Add((int)WARNINGS.MAX_WATER_PRESSURE_DROP_REACHED);
            }
            // The outlet water temperature is checked against the requested one when a temperature
            // was given or no water volume was set.
            if (Data.requested_water_temperature != 0 || Data.desired_water_volume == 0)
            {
                if (Math.Abs(res.Water.temperature - Data.requested_water_temperature) > Data.max_water_deviation_celcius)
                {
                    result.Add(1004);
                }
            }
            if (Data.display_percentage && res.percentage_capacity < 0)
            {
                result.Add(1008);
            }

            // Without a desired capacity, the outlet air must lie in a percentage band around the
            // requested temperature: a requested 20 with deviations of 5 and 5 gives a band of 19
            // to 21.
            if (Data.desired_capacity == 0)
            {
                double min = Data.requested_air_temperature * (1 - Data.max_air_temperature_deviation_minus / 100);
                double max = Data.requested_air_temperature * (1 + Data.max_air_temperature_deviation_plus / 100);
                if (res.Air.temperature > max || res.Air.temperature < min)
                {
                    result.Add(1008);
                }
            }
            else
            {
                // With a desired capacity, a shortfall beyond 0.01 always warns; with percentage
                // display on, any difference beyond 0.01 in either direction warns too. Code 1008
                // can appear more than once.
                if (res.capacity - Data.desired_capacity < -0.01)
                {
                    result.Add(1008);
                }
                else if (Data.display_percentage)
                {
                    if (Math.Abs(res.capacity - Data.desired_capacity) > 0.01)
                        result.Add(1008);
                }
            }

            return result;
        }

        public override bool Validate()
        {
            // Reset so that errors from an earlier run do not carry over. The base return value is
            // ignored, and the result depends only on the final error count.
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
            int validation_result = Handler.ModelHandler.checkModel(Data.model, CALCULATION_MODES.NORMAL);
            if (validation_result == 0)
            {                
                // On an accepted model, the handler's derived values overwrite the user's entries,
                // and the outer sizes are cleared, leaving only the inner sizes set.
                Data.inner_height = Handler.ModelHandler.getInnerHeight(COIL_TYPES.WATER_COOLER);
                Data.inner_length = Handler.ModelHandler.getInnerLength();

                Data.rows = Handler.ModelHandler.GetCurrentModelParts().rows;
                Data.flowcycles = Handler.ModelHandler.GetCurrentModelParts().flowcycles;
                // The pitch is stored in tenths in the model parts, so 25 becomes 2.5.
                Data.fin_pitch = Handler.ModelHandler.GetCurrentModelParts().finpitchx10 / 10.0;
                Data.frame_material = Handler.ModelHandler.GetCurrentModelParts().frame_material;
                Data.air_removal_connection_type = Handler.ModelHandler.GetCurrentModelParts().nuorcon;
                Data.collector_connection = Handler.ModelHandler.GetCurrentModelParts().collectorcon;

                Data.outter_height = 0;
                Data.outter_length = 0;
                return;
            }
            else
            {
                if (show_model_error)
                {
                    Errors.Add((ERRORS)validation_result);
                }
            }
            // With the model rejected, any earlier error, including the model error when it is
            // shown, skips all the manual geometry checks.
            if (Errors.Count > 0)
            {
                return;
            }
            ValidateInnerOutterAtSameTime();
            ValidateFinPitch();
            ValidateRezerve();
            ValidateInnerHeight();
            ValidateOutterHeight();
            ValidateInnerLength();
            ValidateOutterLength();
            IsGeometryMissing();
        }

        private void ValidateAir()
        {
            ValidateInletAirTemperature();
            ValidateDesiredAirTemperature();
        }
        private void ValidateWater()
        {
            ValidateInletWaterTemperature();
            ValidateDesiredWaterTemperature();
            ValidateInletWaterFreezingtemperature(Data.supply_water_temperature, ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_4);
        }

        private void IsGeometryMissing()
        {
            // All four sizes at zero means that no geometry was entered by hand.
            if (Data.inner_length == 0 && Data.outter_length == 0 && Data.inner_height == 0 && Data.outter_height == 0)
            {
                Errors.Add(ERRORS.MISSING_LENGTH_VALUE);
            }
        }

        private void ValidateInletWaterTemperature()
        {
            // Below 10% glycol, the upper limit is max_water_temp_in; with more glycol it is 100.
            // Values at or below -50 fail in both cases.
            if (Data.glycol_concentration < 10)
            {
                if (Data.supply_water_temperature <= -50 || Data.supply_water_temperature > Data.max_water_temp_in)
                {
                    Errors.Add(ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_1);
                }
            }
            else
            {
                if (Data.supply_water_temperature <= -50 || Data.supply_water_temperature > 100)
                {
                    Errors.Add(ERRORS.INCORRECT_SUPPLY_WATER_TEMPERATURE_2);
                }
            }
        }

        private void ValidateDesiredWaterTemperature()
        {
            // For a cooler, the water must warm up and the air must cool down. The first two rules
            // apply only when the water is sized by temperature rather than volume, and the third
            // only when the air target is a temperature rather than a capacity.
            if (Data.supply_water_temperature > Data.requested_water_temperature && Data.desired_water_volume == 0)
            {
                Errors.Add(ERRORS.WC_INCORRECT_SUPPLY_WATER_TEMPERATURE);
            }

            if (Data.requested_water_temperature > Data.supply_air_temperature && Data.desired_water_volume == 0)
            {
                Errors.Add(ERRORS.WC_INCORRECT_DESIRED_WATER_TEMPERATURE);
            }

            if (Data.requested_air_temperature < Data.supply_water_temperature && Data.desired_capacity == 0)
            {
                Errors.Add(ERRORS.WC_INCORRECT_DESIRED_AIR_TEMPERATURE);
            }
        }

        private void ValidateDesiredAirTemperature()
        {
            // The air target is either a capacity or an outlet temperature, not both. With no
            // capacity, the supply air must be strictly warmer than the requested outlet
            // temperature.
            if (Data.requested_air_temperature != 0 && Data.desired_capacity != 0)
            {
                Errors.Add(ERRORS.INPUT_ONLY_DESIRED_CAPACITY_OR_AIR_TEMPERATURE);
            }
            if (Data.desired_capacity == 0 && Data.supply_air_temperature <= Data.requested_air_temperature)
            {
                Errors.Add(ERRORS.WC_INCORRECT_SUPPLY_AIR_TEMPERATURE);
            }
        }

        private void ValidateInletAirTemperature()
        {
            // Accepted inlet air runs from min_air_temp_in to 100 inclusive.
            if (Data.supply_air_temperature > 100 || Data.supply_air_temperature < Data.min_air_temp_in)
            {
                Errors.Add(ERRORS.INCORRECT_SUPPLY_AIR_TEMPERATURE_1);
            }
        }

        private void ValidateFinPitch()
        {
            // Zero means the pitch is not given. Otherwise the truncated tenths must be 20 to 60
            // (2.0 to 6.0), which is narrower than the base minimum fin pitch range that starts at
            // 1.8.
            if (Data.fin_pitch == 0)
            {
                return;
            }
            bool find = false;
            int pitch = (int)(Data.fin_pitch * 10);
            for (int i = 20; i <= 60; i++)
            {
                if (pitch == i)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                Errors.Add(ERRORS.INCORRECT_FIN_PITCH);
            }
        }

        private void ValidateRezerve()
        {
            // The reserve may not exceed the allowed downward deviation of the air temperature.
            if (Data.air_temperature_rezerve > Data.max_air_temperature_deviation_minus)
            {
                Errors.Add(ERRORS.INCORRECT_REZERVE);
            }
        }

        private void ValidateInnerHeight()
        {
            // Zero means not given. A set height also needs its matching length, and both errors
            // can be added in one call.
            if (Data.inner_height == 0)
            {
                return;
            }
            if (Data.inner_height < Constants.MIN_INNER_HEIGHT || Data.inner_height > Constants.MAX_INNER_HEIGHT)
            {
                Errors.Add(ERRORS.INCORRECT_HEIGHT);
            }

            if (Data.inner_height > 0 && Data.inner_length == 0)
            {
                Errors.Add(ERRORS.INCORRECT_LENGTH);
            }
        }

        private void ValidateOutterHeight()
        {
            // Same rules as the inner height, using the outer limits.
            if (Data.outter_height == 0)
            {
                return;
            }
            if (Data.outter_height < Constants.MIN_OUTTER_HEIGHT || Data.outter_height > Constants.MAX_OUTTER_HEIGHT)
            {
                Errors.Add(ERRORS.INCORRECT_HEIGHT);
            }
            if (Data.outter_height > 0 && Data.outter_length == 0)
            {
                Errors.Add(ERRORS.INCORRECT_LENGTH);
            }
        }

        private void ValidateInnerLength()
        {
            if (Data.inner_length == 0)
            {
                return;
            }
            // The length ceiling depends on the collector connection through the collector
            // manager. On a range failure the method returns early, so the missing-height check is
            // skipped.
            if (Data.inner_length < Constants.MIN_INNER_HEIGHT || Data.inner_length > Handler.ModelHandler.GetCollectorManager().GetHighestAllowedInnerLength(Data.collector_connection, Constants.MAX_OUTTER_LENGTH, Constants.EXTRA_LENGTH))
            {
                Errors.Add(ERRORS.INCORRECT_LENGTH);
                return;
            }
            if (Data.inner_length > 0 && Data.inner_height == 0)
            {
                Errors.Add(ERRORS.INCORRECT_HEIGHT);
            }
        }

        private void ValidateOutterLength()
        {
            if (Data.outter_length == 0)
            {
                return;
            }
            // Follows the inner length rules, with the fixed ceiling MAX_OUTTER_LENGTH and a floor
            // from the collector manager that depends on the connection.
            if (Data.outter_length > Constants.MAX_OUTTER_LENGTH || Data.outter_length < Handler.ModelHandler.GetCollectorManager().GetLowestAllowedOutterLength(Data.collector_connection, Constants.MIN_INNER_LENGTH, Constants.EXTRA_LENGTH))
            {
                Errors.Add(ERRORS.INCORRECT_LENGTH);
                return;
            }
            if (Data.outter_length > 0 && Data.outter_height == 0)
            {
                Errors.Add(ERRORS.INCORRECT_HEIGHT);
            }
        }
    }
}
