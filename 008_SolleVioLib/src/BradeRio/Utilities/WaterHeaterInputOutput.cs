/*
 * Plain data classes that carry a water heater coil request, its per-coil results and warnings, in
 * two shapes: one with the calculator's internal field names (the DLL classes) and one with the
 * public names. ExecuteRequest deserialises the internal result JSON into WaterHeaterOutputDLL and
 * passes it to mapOutput. mapOutput copies the summary values and warnings, then converts each
 * ResultsDLL through mapResult into a Results, and the result is serialised again. Newtonsoft
 * matches JSON keys to these public fields by name, so the field names form the JSON contract on
 * both sides.
 */
using System;
using System.Collections.Generic;

namespace BradeRio.Utilities
{
    /// <summary>
    /// ExecuteRequest deserialises the whole request into this class, but the shown code reads only
    /// action from it.
    /// </summary>
    public class WaterHeaterInput
    {
        /// <summary>
        /// Compared with "getflowcycles", "getversion" and "gettubeposition" to decide whether the
        /// internal output is remapped or passed through as it is.
        /// </summary>
        public String action;
        public int finned_length;
        public int finned_height;
        public int outer_length;
        public int outer_height;
        public double inlet_water_temperature;
        public double inlet_air_temperature;
        public double inlet_air_humidity;
        public double air_flow_rate;
        public double desired_water_temperature;
        public double desired_air_temperature;
        public double desired_capacity;

    }

    /// <summary>
    /// Public view of one coil, filled only by mapResult in the shown code. Because mapResult
    /// overwrites every field it sets, the defaults below survive only when a Results is built some
    /// other way.
    /// </summary>
    public class Results
    {
        /// <summary>
        /// Copied from ResultsDLL.id.
        /// </summary>
        public int coil_id;
        public string model;
        /// <summary>
        /// A display string taken from display_capacity_string. The numeric ResultsDLL.capacity is
        /// not carried over.
        /// </summary>
        public string capacity;
        public int finned_length;
        public int finned_height;
        public int outer_length;
        public int outer_height;
        public int outer_width;
        /// <summary>
        /// These counts are ints here but doubles in ResultsDLL. mapResult casts them, which
        /// truncates toward zero: 3.9 becomes 3.
        /// </summary>
        public int rows;
        public int flow_cycles;
        public int tubes_per_row;
        public int total_tubes;
        public int nr_of_water_passes;
        public double fin_pitch;
        public double plate_area;
        public double coil_weight;
        public string connection_thread_size;
        public string connection_dn;
        public double outlet_water_temperature;
        public double water_usage_percent;
        public double inner_water_volume;
        public double water_pressure_drop;
        /// <summary>
        /// Taken from used_water_mass, with water_flow_rate_m3h taken from used_water_mass_m3h.
        /// </summary>
        public double water_flow_rate;
        public double water_flow_rate_m3h;
        public double water_velocity;
        public double water_heat_transmission_factor;

        public double outlet_air_temperature;
        public double outlet_air_relative_humidity;
        public double air_pressure_drop;
        public double air_pressure_drop_wet;
        public double air_velocity;
        public double air_heat_transmission_factor;

        public double wc_water_condensate;
        public double price;

        public double collector_plate_length;
        public double collector_bottom_plate_length;
        public double collector_side_plate_length;

        public int coil_left_length;

        /// <summary>
        /// The offsets are strings that start as "0". A ResultsDLL read from JSON without these
        /// keys keeps its own "0", and mapResult carries that value over.
        /// </summary>
        public string collector_tube_1_offset_width = "0";
        public string collector_tube_1_offset_height = "0";
        public string collector_tube_1_offset_length = "0";

        public string collector_tube_2_offset_width = "0";
        public string collector_tube_2_offset_height = "0";
        public string collector_tube_2_offset_length = "0";

        public string collector_tube_3_offset_width = "0";
        public string collector_tube_3_offset_height = "0";
        public string collector_tube_3_offset_length = "0";

        public string collector_tube_4_offset_width = "0";
        public string collector_tube_4_offset_height = "0";
        public string collector_tube_4_offset_length = "0";

        /// <summary>
        /// This default of 130 is always replaced by ResultsDLL.pipe_length in mapResult, which has
        /// the same default.
        /// </summary>
        public double pipe_length = 130;
    }
    /// <summary>
    /// Both output shapes use this class, so mapOutput copies warnings across without converting
    /// them.
    /// </summary>
    public class Warnings
    {
        public int error_number;
        public string error_message;
    }
    /// <summary>
    /// Public result envelope serialised by ExecuteRequest.
    /// </summary>
    public class WaterHeaterOutput
    {
        /// <summary>
        /// mapOutput fills this from WaterHeaterOutputDLL.selected_coil.
        /// </summary>
        public int selected_coil_id;
        public int found_coil_count;
        public double recommended_capacity;
        public double plate_thickness;
        /// <summary>
        /// After mapOutput, results and warnings are never null; they are empty lists when the
        /// source had none.
        /// </summary>
        public List<Results> results;
        public List<Warnings> warnings;
    }

    /// <summary>
    /// Per-coil result as the internal JSON spells it. The names, including "outter" and
    /// "transmition", must match that JSON's keys, or the values silently stay at their defaults.
    /// </summary>
    public class ResultsDLL
    {
        public string display_air_string;
        public string display_water_string;
        public string display_capacity_string;
        public int id;
        /// <summary>
        /// Counts arrive as doubles and are cast to int in mapResult.
        /// </summary>
        public double rows;
        public double flowcycles;
        public double tubes_per_row;
        public double total_tubes;
        public int nr_of_water_passes;
        public double fin_pitch;

        public double water_usage_percent;

        public double capacity;

        public string model;


        public double air_temperature;
        public double air_pressure_drop;
        public double air_pressure_drop_wet;
        public double water_temperature;
        public double used_water_mass;
        public double used_water_mass_m3h;
        public double water_pressure_drop;
        public int inner_length;
        public int inner_height;
        /// <summary>
        /// Spelled to match the incoming JSON key and mapped onto outer_length, outer_height and
        /// outer_width.
        /// </summary>
        public int outter_length;
        public int outter_height;
        public int outter_width;
        public double plate_area;
        public double humidity_out;
        public double air_velocity;
        public double water_velocity;
        public double inner_water_volume;
        public double water_heat_transmition_factor;
        public double air_heat_transmition_factor;

        public string connection_inches;
        public string connection_dn;
        public double coil_weight;

        public double wc_water_condensate;
        public double price;

        public string collector_tube_1_offset_width = "0";
        public string collector_tube_1_offset_height = "0";
        public string collector_tube_1_offset_length = "0";

        public string collector_tube_2_offset_width = "0";
        public string collector_tube_2_offset_height = "0";
        public string collector_tube_2_offset_length = "0";

        public string collector_tube_3_offset_width = "0";
        public string collector_tube_3_offset_height = "0";
        public string collector_tube_3_offset_length = "0";

        public string collector_tube_4_offset_width = "0";
        public string collector_tube_4_offset_height = "0";
        public string collector_tube_4_offset_length = "0";
        public double pipe_length = 130;

        public double collector_plate_length;
        public double collector_bottom_plate_length;
        public double collector_side_plate_length;

        public int coil_left_length;

        /// <summary>
        /// Copies field by field into a new Results, renaming where the two classes differ: id
        /// becomes coil_id, air_temperature becomes outlet_air_temperature, water_temperature
        /// becomes outlet_water_temperature, used_water_mass becomes water_flow_rate, inner_*
        /// becomes finned_*, humidity_out becomes outlet_air_relative_humidity, and
        /// connection_inches becomes connection_thread_size. display_air_string,
        /// display_water_string and the numeric capacity are not copied. A field added to both
        /// classes must also be added here, or it stays at its default. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static Results mapResult(ResultsDLL dll)
        {
            Results result = new Results
            {
                coil_id = dll.id,
                model = dll.model,
                capacity = dll.display_capacity_string,
                rows = (int)dll.rows,
                flow_cycles = (int)dll.flowcycles,
                tubes_per_row = (int)dll.tubes_per_row,
                total_tubes = (int)dll.total_tubes,
                nr_of_water_passes = dll.nr_of_water_passes,
                fin_pitch = dll.fin_pitch,
                water_usage_percent = dll.water_usage_percent,
                outlet_air_temperature = dll.air_temperature,
                air_pressure_drop = dll.air_pressure_drop,
                air_pressure_drop_wet = dll.air_pressure_drop_wet,
                outlet_water_temperature = dll.water_temperature,
                water_flow_rate = dll.used_water_mass,
                water_flow_rate_m3h = dll.used_water_mass_m3h,
                water_pressure_drop = dll.water_pressure_drop,
                finned_length = dll.inner_length,
                finned_height = dll.inner_height,
                outer_length = dll.outter_length,
                outer_height = dll.outter_height,
                outer_width = dll.outter_width,
                plate_area = dll.plate_area,
                outlet_air_relative_humidity = dll.humidity_out,
                air_velocity = dll.air_velocity,
                water_velocity = dll.water_velocity,
                inner_water_volume = dll.inner_water_volume,
                water_heat_transmission_factor = dll.water_heat_transmition_factor,
                air_heat_transmission_factor = dll.air_heat_transmition_factor,
                connection_thread_size = dll.connection_inches,
                connection_dn = dll.connection_dn,
                coil_weight = dll.coil_weight,
                wc_water_condensate = dll.wc_water_condensate,
                price = dll.price,
                collector_tube_1_offset_width = dll.collector_tube_1_offset_width,
                collector_tube_1_offset_height = dll.collector_tube_1_offset_height,
                collector_tube_1_offset_length = dll.collector_tube_1_offset_length,
                collector_tube_2_offset_width = dll.collector_tube_2_offset_width,
                collector_tube_2_offset_height = dll.collector_tube_2_offset_height,
                collector_tube_2_offset_length = dll.collector_tube_2_offset_length,
                collector_tube_3_offset_width = dll.collector_tube_3_offset_width,
                collector_tube_3_offset_height = dll.collector_tube_3_offset_height,
                collector_tube_3_offset_length = dll.collector_tube_3_offset_length,
                collector_tube_4_offset_width = dll.collector_tube_4_offset_width,
                collector_tube_4_offset_height = dll.collector_tube_4_offset_height,
                collector_tube_4_offset_length = dll.collector_tube_4_offset_length,
                pipe_length = dll.pipe_length,
                collector_plate_length = dll.collector_plate_length,
                collector_bottom_plate_length = dll.collector_bottom_plate_length,
                collector_side_plate_length = dll.collector_side_plate_length,
                coil_left_length = dll.coil_left_length
            };
            return result;
        }
    }
    /// <summary>
    /// Shape of the JSON written by ExecuteRequestDLL. When that JSON is an error object {"error":
    /// ...}, only error gets a value.
    /// </summary>
    public class WaterHeaterOutputDLL
    {
        public string model;
        public int selected_coil;
        public int selected_coil_id;
        public int found_coil_count;
        public double recommended_capacity;
        public double plate_thickness;
        public List<ResultsDLL> results;
        public List<Warnings> warnings;
        /// <summary>
        /// ExecuteRequest checks this field. A non-empty value means the internal JSON is returned
        /// unchanged instead of being mapped.
        /// </summary>
        public string error;

        /// <summary>
        /// Builds a fresh WaterHeaterOutput from the scalar fields, the warnings and the mapped
        /// results. A null output argument throws NullReferenceException.
        /// </summary>
        public static WaterHeaterOutput mapOutput(WaterHeaterOutputDLL output)
        {
            WaterHeaterOutput new_output = new WaterHeaterOutput();
            // The source is selected_coil, not the selected_coil_id field of this class.
            new_output.selected_coil_id = output.selected_coil;
            new_output.found_coil_count = output.found_coil_count;
            new_output.recommended_capacity = output.recommended_capacity;
            new_output.plate_thickness = output.plate_thickness;

            // Both lists are created before the null checks, so the serialised output always holds
            // arrays, empty if the source had none.
            new_output.warnings = new List<Warnings>();
            new_output.results = new List<Results>();

            if (output.warnings != null)
            {
                // Adds the same Warnings objects, not copies.
                new_output.warnings.AddRange(output.warnings);
            }

            if (output.results != null)
            {
                foreach (var result in output.results)
                {
                    // Each entry goes through mapResult in order, so the mapped list keeps the
                    // internal order.
                    Results r = ResultsDLL.mapResult(result);
                    new_output.results.Add(r);
                }
            }

            return new_output;
        }
    }
}
