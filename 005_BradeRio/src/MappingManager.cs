/*
 * Converts a CalculationObject into a SolleVioObject. Shared input fields are copied and a compact
 * collector connection code is built first. Then a coil-type-specific mapper appends one
 * Rezultataii per calculation result. Each mapper casts the results to its own result classes,
 * rounds values to fixed decimal places, copies geometry and collector tube offsets, and adds the
 * entry to obj.results. The heater and cooler mappers differ in a few fields: the cooler adds
 * condensate and wet air pressure drop, and the two round KVS and the water heat transmission
 * factor differently.
 */
using BradeRio.Calculations;
using System;

namespace BradeRio
{
    public class MappingManager
    {
        /// <summary>
        /// The default object is built before the coil type is checked, so an unknown type copies
        /// every field and only then throws. selected is passed on as the single result index to
        /// keep; -1 keeps all results.
        /// </summary>
        public SolleVioObject Map(CalculationObject data, COIL_TYPES coil_type = COIL_TYPES.WATER_HEATER, int selected = -1)
        {
            SolleVioObject sollevio_object = MapToSolleVioObjectDefault(data);
            switch (coil_type)
            {
                case COIL_TYPES.WATER_HEATER:
                    return new WaterHeaterMapper().Map(data, sollevio_object, selected);
                case COIL_TYPES.WATER_COOLER:
                    return new WaterCoolerMapper().Map(data, sollevio_object, selected);
                default:
                    throw new Exception("Cannot map to unknown type");
            }
        }

        /// <summary>
        /// The connection code is built from three parts in fixed order: side, then connection,
        /// then collector type. Each part is appended only if its value is recognised. For example,
        /// "Left" + "L1" + "T2" gives "LB2", and "Right" + "T" + "T4" gives "RT4". An unrecognised
        /// part is skipped silently, so an unknown side with "L2" and "T0" gives "A0".
        /// </summary>
        private SolleVioObject MapToSolleVioObjectDefault(CalculationObject res)
        {
            SolleVioObject obj = new SolleVioObject()
            {
                air_flow_rate = res.air_flow_rate,
                air_removal_connection_type = res.air_removal_connection_type,
            };

            string collector_connection_string = "";

            // These are the same "Right" and "Left" strings that
            // CollectorConnections.GetCollectorConnectionSide returns.
            if (res.collector_connection_side == "Right")
            {
                collector_connection_string = "R";
            } else if (res.collector_connection_side == "Left")
            {
                collector_connection_string = "L";
            }

            // The connection part uses letters rather than the original digits: "T" stays "T",
            // "L1" becomes "B" and "L2" becomes "A".
            if (res.collector_connection == "T")
            {
                collector_connection_string = collector_connection_string + "T";
            }else if (res.collector_connection == "L1")
            {
                collector_connection_string = collector_connection_string + "B";
            }else if (res.collector_connection == "L2")
            {
                collector_connection_string = collector_connection_string + "A";
            }

            // "T0" is handled here as well, although GetCollectorType only ever returns "T2" or
            // "T4".
            if (res.collector_type == "T0")
            {
                collector_connection_string = collector_connection_string + "0";
            }else if (res.collector_type == "T2")
            {
                collector_connection_string = collector_connection_string + "2";
            }
            else if (res.collector_type == "T4")
            {
                collector_connection_string = collector_connection_string + "4";
            }

            obj.collector_connection = collector_connection_string;

            // Every remaining field is copied one to one, with no rounding or validation.
            obj.density_type = res.density_type;
            obj.desired_capacity = res.desired_capacity;
            obj.desired_water_volume = res.desired_water_volume;
            obj.display_percentage = res.display_percentage;
            obj.extra_rows = res.extra_rows;
            obj.fin_pitch = res.fin_pitch;
            obj.flowcycles = res.flowcycles;
            obj.found_coil_count = res.found_coil_count;
            obj.frame_material = res.frame_material;
            obj.glycol_concentration = res.glycol_concentration;
            obj.glycol_type = res.glycol_type;
            obj.inner_height = res.inner_height;
            obj.inner_length = res.inner_length;
            obj.jfactor = res.jfactor;
            obj.max_air_flow_velocity = res.max_air_flow_velocity;
            obj.max_air_temperature_deviation_minus = res.max_air_temperature_deviation_minus;
            obj.max_air_temperature_deviation_plus = res.max_air_temperature_deviation_plus;
            obj.max_pressure_drop_air = res.max_pressure_drop_air;
            obj.max_pressure_drop_water = res.max_pressure_drop_water;
            obj.max_water_capacity_in = res.max_water_capacity_in;
            obj.max_water_deviation_celcius = res.max_water_deviation_celcius;
            obj.max_water_flow_velocity = res.max_water_flow_velocity;
            obj.max_water_temp_in = res.max_water_temp_in;
            obj.min_air_temp_in = res.min_air_temp_in;
            obj.min_fin_pitch = res.min_fin_pitch;
            obj.min_water_capacity_in = res.min_water_capacity_in;
            obj.model = res.model;
            obj.outter_height = res.outter_height;
            obj.outter_length = res.outter_length;
            obj.plate_thickness = res.plate_thickness;
            obj.recommended_capacity = res.recommended_capacity;
            obj.requested_air_temperature = res.requested_air_temperature;
            obj.requested_water_temperature = res.requested_water_temperature;
            obj.rows = res.rows;
            obj.selected_coil = res.selected_coil;
            obj.selected_coil_id = res.selected_coil_id;
            obj.supply_air_temperature = res.supply_air_temperature;
            obj.supply_humidity = res.supply_humidity;
            obj.supply_water_temperature = res.supply_water_temperature;
            obj.user_code = res.user_code;
            obj.username = res.username;
            obj.warnings = res.warnings;
            obj.water_loss_correction = res.water_loss_correction;
            obj.water_step = res.water_step;
            obj.water_volume_type = res.water_volume_type;
            obj.water_kpa_ignore = res.water_kpa_ignore;
            return obj;
        }
    }

    class WaterCoolerMapper
    {
        /// <summary>
        /// Walks every result but keeps only index optimal unless it is -1. An index outside the
        /// range adds nothing and returns obj with the entries it already had. rez.id stores the
        /// position in res.Results, so a single picked result keeps its original index rather than
        /// 0.
        /// </summary>
        public SolleVioObject Map(CalculationObject res, SolleVioObject obj, int optimal = -1)
        {
            for (int i = 0; i < res.Results.Count; i++)
            {
                if (optimal == -1 || i == optimal)
                {
                    Rezultataii rez = new Rezultataii();
                    // Each entry must be a WaterCoolerResults with matching Air, Water and
                    // Geometry types. The as casts give null for any other type, and the member
                    // reads that follow then throw.
                    Calculations.DataObjects.WaterCooler.WaterCoolerResults result = res.Results[i] as Calculations.DataObjects.WaterCooler.WaterCoolerResults;
                    Calculations.DataObjects.WaterCooler.Air air_results = result.Air as Calculations.DataObjects.WaterCooler.Air;
                    Calculations.DataObjects.WaterCooler.Water water_results = result.Water as Calculations.DataObjects.WaterCooler.Water;
                    Calculations.DataObjects.WaterCooler.Geometry geometry_results = result.Geometry as Calculations.DataObjects.WaterCooler.Geometry;

                    rez.display_air_string = result.Air.display_string;
                    rez.display_capacity_string = result.display_capacity_string;
                    rez.display_water_string = result.Water.display_string;
                    rez.percentage_capacity = result.percentage_capacity;
                    rez.capacity = Utils.RoundToDecimal(result.capacity, 2);
                    rez.desired_capacity = result.desired_capacity;
                    rez.air_heat_transmition_factor = Utils.RoundToDecimal(air_results.heat_transmition_factor, 2);
                    // With display_percentage set, air_temperature takes the air display string's
                    // numeric value, parsed with the current culture. For example, "18.5" gives
                    // 18.5. If the string does not parse, the raw temperature rounded to 5
                    // decimals is used instead, which is also the value used when percentages are
                    // off.
                    if (obj.display_percentage)
                    {
                        double displayed_air_temperature;
                        if (double.TryParse(result.Air.display_string, out displayed_air_temperature))
                        {
                            rez.air_temperature = displayed_air_temperature;
                        }
                        else
                        {
                            rez.air_temperature = Utils.RoundToDecimal(air_results.temperature, 5);
                        }
                    }
                    else
                    {
                        rez.air_temperature = Utils.RoundToDecimal(air_results.temperature, 5);
                    }
                    rez.air_velocity = Utils.RoundToDecimal(air_results.velocity, 2);
                    rez.coil_weight = Utils.RoundToDecimal(geometry_results.coil_weight, 2);
                    rez.connection_dn = geometry_results.connection_dn;
                    rez.connection_inches = geometry_results.connection_inches;
                    rez.fin_pitch = geometry_results.fin_pitch;
                    rez.flowcycles = geometry_results.flowcycles;
                    rez.humidity_out = Utils.RoundToDecimal(air_results.humidity, 2);
                    rez.id = i;
                    rez.inner_height = geometry_results.inner_height;
                    rez.inner_length = geometry_results.inner_length;
                    rez.inner_water_volume = Utils.RoundToDecimal(result.coil_water_volume, 3);
                    rez.KVS = Utils.RoundToDecimal(result.KVS, 2);
                    rez.model = geometry_results.model;
                    rez.nr_of_water_passes = geometry_results.nr_of_water_passes;
                    rez.outter_height = geometry_results.outter_height;
                    rez.outter_length = geometry_results.outter_length;
                    rez.outter_width = geometry_results.outter_width;
                    rez.plate_area = Utils.RoundToDecimal(geometry_results.plate_area, 2);
                    rez.price = Utils.RoundToDecimal(result.price, 2);
                    // Reynolds numbers and pressure drops are rounded to whole numbers with
                    // Math.Round, which by default rounds midpoints to even, so 2.5 becomes 2 and
                    // 3.5 becomes 4.
                    rez.reynolds_number_air = Math.Round(air_results.reynolds_number);
                    rez.reynolds_number_water = Math.Round(water_results.reynolds_number);
                    rez.rows = geometry_results.rows;
                    rez.total_heat_transmition_factor = Utils.RoundToDecimal(result.total_heat_transmition_factor, 2);
                    rez.total_tubes = geometry_results.total_tubes;
                    rez.tubes_per_row = geometry_results.tubes_per_row;
                    // used_water_mass is the m3h value divided by 3.6 and rounded to 3 decimals;
                    // 7.2 gives 2.0.
                    rez.used_water_mass = Utils.RoundToDecimal(water_results.used_mass_m3h / 3.6, 3);
                    rez.used_water_mass_m3h = Utils.RoundToDecimal(water_results.used_mass_m3h, 3);
                    rez.water_heat_transmition_factor = Utils.RoundToDecimal(water_results.heat_transmition_factor, 2);
                    rez.water_percentage_divided100 = water_results.percentage_divided100;
                    rez.water_pressure_drop = Utils.RoundToDecimal(water_results.pressure_drop, 2);
                    rez.water_temperature = Utils.RoundToDecimal(water_results.temperature, 1);
                    rez.water_usage_percent = water_results.usage_percent;
                    rez.water_velocity = Utils.RoundToDecimal(water_results.velocity, 2);
                    // These two fields exist only on the cooler side: condensate is rounded to 4
                    // decimals and the wet air pressure drop to a whole number.
                    rez.wc_water_condensate = Utils.RoundToDecimal(air_results.fume_exit, 4);
                    rez.air_pressure_drop = Math.Round(air_results.pressure_drop);
                    rez.air_pressure_drop_wet = Math.Round(air_results.pressure_drop_wet);

                    // Collector plate lengths, the four tube offsets, pipe length and coil left
                    // length are copied without rounding, so geometry values reach the output at
                    // full precision.
                    rez.collector_side_plate_length = geometry_results.collector_side_plate_length;
                    rez.collector_bottom_plate_length = geometry_results.collector_bottom_plate_length;
                    rez.collector_plate_length = geometry_results.collector_plate_length;
                    rez.collector_tube_1_offset_height = geometry_results.collector_tube_1_offset_height;
                    rez.collector_tube_1_offset_length = geometry_results.collector_tube_1_offset_length;
                    rez.collector_tube_1_offset_width = geometry_results.collector_tube_1_offset_width;
                    rez.collector_tube_2_offset_height = geometry_results.collector_tube_2_offset_height;
                    rez.collector_tube_2_offset_length = geometry_results.collector_tube_2_offset_length;
                    rez.collector_tube_2_offset_width = geometry_results.collector_tube_2_offset_width;
                    rez.collector_tube_3_offset_height = geometry_results.collector_tube_3_offset_height;
                    rez.collector_tube_3_offset_length = geometry_results.collector_tube_3_offset_length;
                    rez.collector_tube_3_offset_width = geometry_results.collector_tube_3_offset_width;
                    rez.collector_tube_4_offset_height = geometry_results.collector_tube_4_offset_height;
                    rez.collector_tube_4_offset_length = geometry_results.collector_tube_4_offset_length;
                    rez.collector_tube_4_offset_width = geometry_results.collector_tube_4_offset_width;
                    rez.pipe_length = geometry_results.pipe_length;
                    rez.coil_left_length = geometry_results.coil_left_length;

                    obj.results.Add(rez);
                }
            }
            return obj;
        }
    }

    class WaterHeaterMapper
    {
        /// <summary>
        /// Uses the same selection rule as the cooler mapper: -1 keeps every result, any other
        /// value keeps only that index, and rez.id keeps the original position.
        /// </summary>
        public SolleVioObject Map(CalculationObject res, SolleVioObject obj, int optimal = -1)
        {
            for (int i = 0; i < res.Results.Count; i++)
            {
                if (optimal == -1 || i == optimal)
                {
                    Rezultataii rez = new Rezultataii();
                    // Each entry must be a WaterHeaterResults; the as casts give null for other
                    // types, and the reads that follow then throw.
                    Calculations.DataObjects.WaterHeater.WaterHeaterResults result = res.Results[i] as Calculations.DataObjects.WaterHeater.WaterHeaterResults;
                    Calculations.DataObjects.WaterHeater.Air air_results = result.Air as Calculations.DataObjects.WaterHeater.Air;
                    Calculations.DataObjects.WaterHeater.Water water_results = result.Water as Calculations.DataObjects.WaterHeater.Water;
                    Calculations.DataObjects.WaterHeater.Geometry geometry_results = result.Geometry as Calculations.DataObjects.WaterHeater.Geometry;

                    rez.display_air_string = result.Air.display_string;
                    rez.display_capacity_string = result.display_capacity_string;
                    rez.display_water_string = result.Water.display_string;
                    rez.percentage_capacity = result.percentage_capacity;
                    rez.capacity = Utils.RoundToDecimal(result.capacity, 2);
                    rez.desired_capacity = result.desired_capacity;
                    rez.air_heat_transmition_factor = Utils.RoundToDecimal(air_results.heat_transmition_factor, 2);
                    // The heater sets the dry air pressure drop here and has no wet drop or
                    // condensate field.
                    rez.air_pressure_drop = Math.Round(air_results.pressure_drop);
                    if (obj.display_percentage)
                    {
                        double displayed_air_temperature;
                        if (double.TryParse(result.Air.display_string, out displayed_air_temperature))
                        {
                            rez.air_temperature = displayed_air_temperature;
                        }
                        else
                        {
                            rez.air_temperature = Utils.RoundToDecimal(air_results.temperature, 5);
                        }
                    }
                    else
                    {
                        rez.air_temperature = Utils.RoundToDecimal(air_results.temperature, 5);
                    }
                    rez.air_velocity = Utils.RoundToDecimal(air_results.velocity, 2);
                    rez.coil_weight = Utils.RoundToDecimal(geometry_results.coil_weight, 2);
                    rez.connection_dn = geometry_results.connection_dn;
                    rez.connection_inches = geometry_results.connection_inches;
                    rez.display_air_string = result.Air.display_string;
                    rez.display_capacity_string = result.display_capacity_string;
                    rez.display_water_string = result.Water.display_string;
                    rez.fin_pitch = geometry_results.fin_pitch;
                    rez.flowcycles = geometry_results.flowcycles;
                    rez.humidity_out = Utils.RoundToDecimal(air_results.humidity, 2);
                    rez.id = i;
                    rez.inner_height = geometry_results.inner_height;
                    rez.inner_length = geometry_results.inner_length;
                    // The heater takes inner water volume from the water results, whereas the
                    // cooler reads it from the top-level coil_water_volume.
                    rez.inner_water_volume = Utils.RoundToDecimal(water_results.inner_volume, 3);
                    // KVS is kept to 3 decimals here, one more than the cooler keeps.
                    rez.KVS = Utils.RoundToDecimal(result.KVS, 3);
                    rez.model = geometry_results.model;
                    rez.nr_of_water_passes = geometry_results.nr_of_water_passes;
                    rez.outter_height = geometry_results.outter_height;
                    rez.outter_length = geometry_results.outter_length;
                    rez.outter_width = geometry_results.outter_width;
                    rez.plate_area = Utils.RoundToDecimal(geometry_results.plate_area, 2);
                    rez.price = Utils.RoundToDecimal(result.price, 2);
                    rez.reynolds_number_air = Math.Round(air_results.reynolds_number);
                    rez.reynolds_number_water = Math.Round(water_results.reynolds_number);
                    rez.rows = geometry_results.rows;
                    rez.total_heat_transmition_factor = Utils.RoundToDecimal(result.total_heat_transmition_factor, 2);
                    rez.total_tubes = geometry_results.total_tubes;
                    rez.tubes_per_row = geometry_results.tubes_per_row;
                    rez.used_water_mass = Utils.RoundToDecimal(water_results.used_mass_m3h / 3.6, 3);
                    rez.used_water_mass_m3h = Utils.RoundToDecimal(water_results.used_mass_m3h, 3);
                    // The water heat transmission factor is rounded to a whole number here, while
                    // the cooler keeps 2 decimals.
                    rez.water_heat_transmition_factor = Math.Round(water_results.heat_transmition_factor);
                    rez.water_percentage_divided100 = water_results.percentage_divided100;
                    rez.water_pressure_drop = Utils.RoundToDecimal(water_results.pressure_drop, 2);
                    rez.water_temperature = Utils.RoundToDecimal(water_results.temperature, 1);
                    rez.water_usage_percent = water_results.usage_percent;
                    rez.water_velocity = Utils.RoundToDecimal(water_results.velocity, 2);

                    rez.collector_side_plate_length = geometry_results.collector_side_plate_length;
                    rez.collector_bottom_plate_length = geometry_results.collector_bottom_plate_length;
                    rez.collector_plate_length = geometry_results.collector_plate_length;
                    rez.collector_tube_1_offset_height = geometry_results.collector_tube_1_offset_height;
                    rez.collector_tube_1_offset_length = geometry_results.collector_tube_1_offset_length;
                    rez.collector_tube_1_offset_width = geometry_results.collector_tube_1_offset_width;
                    rez.collector_tube_2_offset_height = geometry_results.collector_tube_2_offset_height;
                    rez.collector_tube_2_offset_length = geometry_results.collector_tube_2_offset_length;
                    rez.collector_tube_2_offset_width = geometry_results.collector_tube_2_offset_width;
                    rez.collector_tube_3_offset_height = geometry_results.collector_tube_3_offset_height;
                    rez.collector_tube_3_offset_length = geometry_results.collector_tube_3_offset_length;
                    rez.collector_tube_3_offset_width = geometry_results.collector_tube_3_offset_width;
                    rez.collector_tube_4_offset_height = geometry_results.collector_tube_4_offset_height;
                    rez.collector_tube_4_offset_length = geometry_results.collector_tube_4_offset_length;
                    rez.collector_tube_4_offset_width = geometry_results.collector_tube_4_offset_width;
                    rez.pipe_length = geometry_results.pipe_length;
                    rez.coil_left_length = geometry_results.coil_left_length;

                    obj.results.Add(rez);
                }
            }
            return obj;
        }
    }
}
