/*
 * Turns the parsed JSON request for a water cooler into a CalculationObject. The four desired
 * targets are read first, because they decide the calculation mode and which cooling fallbacks
 * apply. The inlet conditions, sizing limits and user fields follow, and bad values are recorded
 * in the shared ErrorManager. A value of -1 is treated throughout as "not given". Before
 * returning, the collector connection may be taken from the model code, and the height pair is
 * normalised by ConvertInnerOutterHeights.
 */
using BradeRio;
using BradeRio.Calculations;
using Newtonsoft.Json.Linq;
using System;

namespace SolleVioLib.JsonReaders
{
    /// <summary>
    /// This class is used with calculation to read custom data setted by the user
    /// </summary>
    class WaterCoolerReader : BaseReader
    {
        public WaterCoolerReader(JObject indata, ErrorManager error_manager) : base(error_manager)
        {
            this.input = indata;
        }
        public override CalculationObject Read(COIL_TYPES type)
        {
            // The targets are held in locals so the mode choice below can test each of them
            // against -1.
            CalculationObject data = new CalculationObject(type);
            // Reading data as double to check if users are typing valid values
            double desired_air_temperature = this.ReadDoubleField("desired_air_temperature", false, ERRORS.BAD_JSON_INPUT);
            double desired_water_temperature = this.ReadDoubleField("desired_water_temperature", false, ERRORS.BAD_JSON_INPUT);
            double desired_capacity = this.ReadDoubleField("desired_capacity", false, ERRORS.BAD_JSON_INPUT);
            double desired_water_flow_rate = this.ReadDoubleField("desired_water_flow_rate", false, ERRORS.BAD_JSON_INPUT);
            // If reading water_kpa_ignore throws anything, it is set to 0 instead of aborting the
            // whole read.
            try
            {
                data.water_kpa_ignore = this.ReadIntField("water_kpa_ignore", false, ERRORS.BAD_JSON_INPUT);
            }
            catch (Exception e)
            {
                data.water_kpa_ignore = 0;
            }

            data.SetCoilType(COIL_TYPES.WATER_COOLER);

            // These four inputs are read as required, so their error codes name the missing tag
            // rather than BAD_JSON_INPUT.
            data.SetAirFlowRate(this.ReadDoubleField("air_flow_rate", true, ERRORS.MISSING_AIR_FLOW_RATE_TAG));
            data.SetSupplyAirTemperature(this.ReadDoubleField("inlet_air_temperature", true, ERRORS.MISSING_AIR_SUPPLY_TEMPERATURE_TAG));
            data.SetHumdity(this.ReadDoubleField("inlet_air_humidity", true, ERRORS.MISSING_SUPPLY_HUMIDITY_TAG));
            data.SetSupplyWaterTemperature(this.ReadDoubleField("inlet_water_temperature", true, ERRORS.MISSING_SUPPLY_WATER_TEMPERATURE_FLAG));

            string frame_material_name = Utils.GetField(input, "frame_material");
            // Only the exact, case-sensitive text "ALUZYNC" maps to 1. Anything else, including an
            // absent field, maps to 0.
            data.SetFrameMaterial(frame_material_name == "ALUZYNC" ? 1 : 0);

            data.SetCalculationMode(this.ReadIntField("calculation_mode", false, ERRORS.BAD_JSON_INPUT));
            data.SetDesiredCapacity(desired_capacity);
            data.SetRequestedAirTemperature(desired_air_temperature);
            data.SetRequestedWaterTemperature(desired_water_temperature);
            data.SetDesiredWaterVolume(desired_water_flow_rate);
            // The model stays "" when convert_model throws, which sends the read into the no-model
            // branch below.
            string model = "";
            try
            {
                model = Utils.GetField(input, "model");
                model = convert_model(model);
            }
            catch (Exception e)
            {

            }
            if (model != "" || model == null)
            {
                // The three tests are mutually exclusive and give priority to flow rate, then
                // water temperature, then air temperature. For example, flow -1 with water
                // temperature 12 gives WATER_TEMP. If none of the three is given,
                // calculation_mode_by keeps whatever the object already holds.
                if (desired_water_flow_rate != -1)
                {
                    data.calculation_mode_by = CALCULATION_MODES_BY.WATER_FLOW;
                }

                if (desired_water_flow_rate == -1 && desired_water_temperature != -1)
                {
                    data.calculation_mode_by = CALCULATION_MODES_BY.WATER_TEMP;
                }
                if (desired_water_flow_rate == -1 && desired_water_temperature == -1 && desired_air_temperature != -1)
                {
                    data.calculation_mode_by = CALCULATION_MODES_BY.AIR_TEMP;
                }
                switch (data.calculation_mode_by)
                {
                    case CALCULATION_MODES_BY.WATER_TEMP:
                        // When the mode was picked just above, this check cannot fire. It only
                        // matters when calculation_mode_by already held WATER_TEMP.
                        if (desired_water_temperature == -1)
                        {
                            this.error_manager.Add(ERRORS.MISSING_DESIRED_WATER_TEMPERATURE_AND_FLOW_RATE);
                        }
                        if (desired_capacity == -1)
                        {
                            // A given air target is kept; otherwise the ternary falls back to the
                            // inlet air temperature minus 10.
                            data.requested_air_temperature = desired_air_temperature != -1 ? desired_air_temperature : (data.supply_air_temperature - 10);
                        }
                        break;
                    case CALCULATION_MODES_BY.WATER_FLOW:
                        if (desired_water_flow_rate == -1)
                        {
                            this.error_manager.Add(ERRORS.MISSING_DESIRED_WATER_TEMPERATURE_AND_FLOW_RATE);
                        }
                        // Each fallback fills only a target the request left at -1. With inlet air
                        // 27, the requested air becomes 17; with inlet water 7, the requested
                        // water becomes 12.
                        if (desired_capacity == -1 && desired_air_temperature == -1)
                        {
                            data.requested_air_temperature = (data.supply_air_temperature - 10);
                        }
                        if (desired_water_temperature == -1)
                        {
                            data.requested_water_temperature = (data.supply_water_temperature + 5);// we add 5 degrees hardcoded for inlet water temperature
                        }
                        break;
                    case CALCULATION_MODES_BY.AIR_TEMP:
                        if (desired_air_temperature == -1 && desired_capacity == -1)
                        {
                            this.error_manager.Add(ERRORS.MISSING_DESIRED_AIR_TEMPERATURE_AND_CAPACITY);
                        }
                        break;
                    // Reached when calculation_mode_by holds none of the three modes. Both target
                    // groups are then checked for at least one given value each.
                    default:
                        if (desired_air_temperature == -1 && desired_capacity == -1)
                        {
                            this.error_manager.Add(ERRORS.MISSING_DESIRED_AIR_TEMPERATURE_AND_CAPACITY);
                        }
                        if (desired_water_temperature == -1 && desired_water_flow_rate == -1)
                        {
                            this.error_manager.Add(ERRORS.MISSING_DESIRED_WATER_TEMPERATURE_AND_FLOW_RATE);
                        }
                        break;
                }
            }
            else
            {
                // Without a model, no mode is chosen and no fallbacks are filled. The requested
                // values are set again from the raw inputs, and each target pair still needs one
                // given value.
                data.SetRequestedAirTemperature(desired_air_temperature);
                data.SetRequestedWaterTemperature(desired_water_temperature);
                data.SetDesiredWaterVolume(desired_water_flow_rate);
                if (desired_air_temperature == -1 && desired_capacity == -1)
                {
                    this.error_manager.Add(ERRORS.MISSING_DESIRED_AIR_TEMPERATURE_AND_CAPACITY);
                }
                if (desired_water_temperature == -1 && desired_water_flow_rate == -1)
                {
                    this.error_manager.Add(ERRORS.MISSING_DESIRED_WATER_TEMPERATURE_AND_FLOW_RATE);
                }
            }
            data.SetRows(this.ReadIntField("rows", false, ERRORS.BAD_JSON_INPUT));
            // Kept in a local because the collector connection logic below depends on it.
            int flow_cycles = this.ReadIntField("flow_cycles", false, ERRORS.BAD_JSON_INPUT);
            data.SetFlowCycles(flow_cycles);
            data.SetFinPitch(this.ReadDoubleField("fin_pitch", false, ERRORS.BAD_JSON_INPUT));
            data.SetMinFinPitch(this.ReadDoubleField("min_fin_pitch", false, ERRORS.BAD_JSON_INPUT));
            data.SetGlycolConcentration(this.ReadIntField("glycol_concentration", false, ERRORS.BAD_JSON_INPUT));

            data.SetInnerHeight(this.ReadIntField("finned_height", false, ERRORS.BAD_JSON_INPUT));
            data.SetOutterHeight(this.ReadIntField("outer_height", false, ERRORS.BAD_JSON_INPUT));
            data.SetInnerLength(this.ReadIntField("finned_length", false, ERRORS.BAD_JSON_INPUT));
            data.SetOutterLength(this.ReadIntField("outer_length", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxAirTempDeviationPlus(this.ReadDoubleField("max_air_temperature_deviation_plus", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxAirTempDeviationMinus(this.ReadDoubleField("max_air_temperature_deviation_minus", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxWaterDeviationCelcius(this.ReadDoubleField("max_water_deviation_celcius", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxWaterFlowVelocity(this.ReadDoubleField("max_water_flow_velocity", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxAirflowVelocity(this.ReadDoubleField("max_air_flow_velocity", false, ERRORS.BAD_JSON_INPUT));
            data.SetMinWaterCapacityIn(this.ReadIntField("water_capacity_min", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxWaterCapacityIn(this.ReadIntField("water_capacity_max", false, ERRORS.BAD_JSON_INPUT));
            data.SetMinAirTempIn(this.ReadIntField("min_air_temp_in", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxWaterTempIn(this.ReadIntField("max_water_temp_in", false, ERRORS.BAD_JSON_INPUT));
            data.SetWaterStep(this.ReadDoubleField("water_step", false, ERRORS.BAD_JSON_INPUT));

            data.SetMaxPressureDropPA(this.ReadIntField("max_air_pressure_drop", false, ERRORS.BAD_JSON_INPUT));
            data.SetMaxPressureDropWaterKPA(this.ReadIntField("max_water_pressure_drop", false, ERRORS.BAD_JSON_INPUT));

            data.SetPlateThickness(this.ReadDoubleField("plate_thickness", false, ERRORS.BAD_JSON_INPUT));
            data.SetDensityType(Utils.GetField(input, "density_type"));
            data.SetGlycolType(Utils.GetField(input, "glycol_type"));
            data.SetUsername(Utils.GetField(input, "username"));
            data.SetUsercode(Utils.CreateMD5(Utils.GetField(input, "user_code")));

            data.SetAirRemovalConnectionType(Utils.GetField(input, "air_removal_connection_type"));

            data.SetWaterVolumeType(Utils.GetField(input, "water_flow_rate_units"));

            // When flow_cycles is zero or negative and the converted model has at least ten
            // dash-separated parts, the tenth part replaces the request's collector_connection.
            // For example, "A-B-C-D-E-F-G-H-I-J" gives "J". The result then goes through
            // convert_connection together with flow_cycles.
            string collector_connection = Utils.GetField(input, "collector_connection");
            if (flow_cycles <= 0)
            {
                if (model != null && model != "")
                {
                    string[] model_parse = model.Split('-');
                    if (model_parse.Length > 9)
                    {
                        collector_connection = model_parse[9];
                    }
                }
            }
            data.SetCollectorConnection(convert_connection(collector_connection, flow_cycles));

            // Stores the raw "model" field, not the converted string used above.
            data.SetModel(Utils.GetField(input, "model"));
            data.SetCalculationMode(this.ReadIntField("calculation_mode", false, ERRORS.BAD_JSON_INPUT));

            // ...But some coil in the website don't have finned and outer heigtht. This conver heights
            ConvertInnerOutterHeights(data);
            // bool.TryParse accepts only "true" or "false", in any letter case. Any other text,
            // including an empty field, leaves display percentage on.
            string percentage = Utils.GetField(input, "display_percentage");
            bool display_percentage = true;
            bool result = bool.TryParse(percentage, out display_percentage);
            if (result)
            {
                data.SetDisplayPercentage(display_percentage);
            }
            else
            {
                data.SetDisplayPercentage(true);
            }
            return data;
        }
        /// <summary>
        /// Fills in one of the two heights when only the other is present, keeping a 3-unit gap
        /// between them. With only finned length and outer height given (for example outer 600),
        /// inner becomes 597 and outer is cleared. With only finned height and outer length given,
        /// outer becomes inner + 3 and inner is cleared. Any other combination is left unchanged.
        /// </summary>
        private void ConvertInnerOutterHeights(CalculationObject data)
        {
            if (data.inner_height == 0 && data.inner_length != 0 && data.outter_height != 0 && data.outter_length == 0)
            {
                data.inner_height = data.outter_height - 3;
                data.outter_height = 0;
            }
            else if (data.inner_height != 0 && data.inner_length == 0 && data.outter_length != 0 && data.outter_height == 0)
            {
                data.outter_height = data.inner_height + 3;
                data.inner_height = 0;
            }
        }
    }
}
