/*
 * Gathers the inputs of one coil selection, the limits for the search and the list of results.
 * setInputParameters copies the dialog values and converts a water volume given in l/s to m3/h. It
 * also pins the water capacity range to 100 when a volume is given, and computes
 * recommended_capacity from air density, flow and temperature difference. setExtraParameters
 * depends on it having run first, since its guard reads desired_water_volume and the pinned
 * maximum. GetSelectedCoil reads results by the selected_coil index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public class SolleVioObject
    {
        // Selection dialog data
        public int frame_material;
        public double air_flow_rate;

        public double supply_air_temperature;
        public double supply_humidity;
        public double requested_air_temperature;

        public double supply_water_temperature;
        public double requested_water_temperature;

        public int glycol_concentration;
        public string glycol_type = "";
        public double inner_length, inner_height, outter_length, outter_height;

        public double desired_capacity;
        public double desired_water_volume;

        public string air_removal_connection_type = "";

        /// <summary>
        /// The field keeps the input unit even after setInputParameters converts the volume to
        /// m3/h.
        /// </summary>
        public string water_volume_type = "l/s";
        public string collector_connection = "X";

        public double max_air_temperature_deviation_plus;
        public double max_air_temperature_deviation_minus;

        public double max_water_deviation_celcius;

        public string density_type = "Standart";
        public int rows;
        public int flowcycles;
        public double fin_pitch;
        /// <summary>
        /// Starting value only; setInputParameters replaces it with its argument.
        /// </summary>
        public double min_fin_pitch = 1.8;

        /// <summary>
        /// Default lower bound; setInputParameters sets it to its argument, or to 100 when a water
        /// volume is given.
        /// </summary>
        public int min_water_capacity_in = 80;
        public double max_water_flow_velocity;
        public double max_air_flow_velocity;

        // Extra
        public int max_water_capacity_in = 120;
        public int min_air_temp_in = -50;
        public int max_water_temp_in = 150;
        public double water_step = 5;
        public double jfactor = 1;
        public double water_loss_correction = 1.4;
        public int extra_rows;
        public int max_pressure_drop_air = 250;
        public int max_pressure_drop_water = 50;
        public string model = "";
        public string username = "";
        public string user_code = "";
        public double plate_thickness = 0.2;

        // Program data

        public int selected_coil;
        public int selected_coil_id;
        public int found_coil_count;
        public List<Errors> warnings;
        public bool display_percentage;

        public double recommended_capacity;
        public int water_kpa_ignore;
        public List<Rezultataii> results;

        public SolleVioObject()
        {
            // results starts empty, so GetSelectedCoil returns null until results are added.
            this.results = new List<Rezultataii>();
            this.warnings = new List<Errors>();
            this.warnings.Add(new Errors(0, ""));
        }

        public void setInputParameters(
            double air_flow_rate, 
            double supply_air_temperature, 
            double supply_humidity, 
            double requested_air_temperature, 
            double supply_water_temperature,
            double requested_water_temperature, 
            int glycol_concentration, 
            string glycol_type, 
            string air_removal_connection_type,
            double inner_length, 
            double inner_height, 
            double outter_length, 
            double outter_height, 
            double desired_capacity, 
            double desired_water_volume, 
            string water_volume_type, 
            string collector_connection, 
            double max_air_temperature_deviation_plus, 
            double max_air_temperature_deviation_minus, 
            double max_water_deviation_celcius, 
            double max_water_flow_velocity,
            double max_air_flow_velocity, 
            int rows, 
            int flowcycles, 
            double fin_pitch, 
            string density_type, 
            double min_fin_pitch, 
            int min_water_capacity_in, 
            bool display_percentage,
            string user_code, 
            string username,
            int water_kpa_ignore
            )
        {
            this.air_flow_rate = air_flow_rate;
            this.supply_air_temperature = supply_air_temperature;
            this.supply_humidity = supply_humidity;
            this.requested_air_temperature = requested_air_temperature;

            this.supply_water_temperature = supply_water_temperature;
            this.requested_water_temperature = requested_water_temperature;

            this.glycol_concentration = glycol_concentration;
            this.glycol_type = glycol_type;
            this.air_removal_connection_type = air_removal_connection_type;

            this.inner_length = inner_length;
            this.inner_height = inner_height;
            this.outter_length = outter_length;
            this.outter_height = outter_height;

            this.desired_capacity = desired_capacity;
            this.min_water_capacity_in = min_water_capacity_in;
            this.water_volume_type = water_volume_type;

            // Converts only a nonzero l/s value, multiplying by 3.6: 2 l/s becomes 7.2 m3/h. Any
            // other unit string is stored unchanged.
            if (water_volume_type.Equals("l/s") && desired_water_volume != 0)
            {
                this.desired_water_volume = desired_water_volume*3.6; //l/s to m3/h
            }
            else
            {
                this.desired_water_volume = desired_water_volume;
            }

			// Tests the argument, not the converted field, so any positive volume in either unit
			// pins both capacity bounds to 100.
			if(desired_water_volume > 0)
			{
                this.min_water_capacity_in = 100;
                this.max_water_capacity_in = 100;
			}
            this.collector_connection = collector_connection;

            this.max_air_temperature_deviation_plus = max_air_temperature_deviation_plus;
            this.max_air_temperature_deviation_minus = max_air_temperature_deviation_minus;

            this.max_water_deviation_celcius = max_water_deviation_celcius;
            this.max_water_flow_velocity = max_water_flow_velocity;
            this.max_air_flow_velocity = max_air_flow_velocity;
            this.rows = rows;
            this.flowcycles = flowcycles;
            this.fin_pitch = fin_pitch;
            this.density_type = density_type;
            this.min_fin_pitch = min_fin_pitch;
            this.display_percentage = display_percentage;
            // Runs after the supply values, air flow and density_type are assigned above, because
            // GaliaPaskaiciuoti reads those fields.
            this.recommended_capacity = this.GaliaPaskaiciuoti();
            this.user_code = user_code;
            this.username = username;
            this.water_kpa_ignore = water_kpa_ignore;
        }

        public void setExtraParameters(int max_water_capacity_in, int min_air_temp_in, int max_water_temp_in, double water_step, double jfactor, double water_loss_correction, int extra_rows, int max_pressure_drop_air, int max_pressure_drop_water)
        {
			// Leaves the maximum at 100 once setInputParameters has pinned it for a given water
			// volume; otherwise takes the argument.
			if(this.max_water_capacity_in != 100 && desired_water_volume <= 0)
			{
                this.max_water_capacity_in = max_water_capacity_in;
            }
            this.min_air_temp_in = min_air_temp_in;
            this.max_water_temp_in = max_water_temp_in;
            this.water_step = water_step;
            this.jfactor = jfactor;
            this.water_loss_correction = water_loss_correction;
            this.extra_rows = extra_rows;
            this.max_pressure_drop_air = max_pressure_drop_air;
            this.max_pressure_drop_water = max_pressure_drop_water;
        }

        public Rezultataii GetSelectedCoil()
        {
            // Returns null for an empty list or any selected_coil outside 0..Count-1, instead of
            // throwing.
            if (this.results.Count == 0 || this.selected_coil < 0 || this.selected_coil >= this.results.Count)
            {
                return null;
            }
            else
            {
                return this.results[this.selected_coil];
            }
        }

        double RO21(double RHi, double T2i)
        {
            // With "Standart" density, the supply humidity and temperature are ignored and 1.2 is
            // used.
            if (this.density_type == "Standart")
            {
                return 1.2;
            }
            else
            {
                // Otherwise density depends on humidity and temperature: at T2i = 0 the exponent
                // is 0 and Math.Pow gives 1, so RHi 50 yields (352.987 - 40.215) / 273.15, about
                // 1.145.
                double calc = 7.5 * T2i / (T2i + 237.3);
                return (352.987 - 0.8043 * RHi * Math.Pow(10, calc)) / (T2i + 273.15);
            }
        }

        double GaliaPaskaiciuoti()
        {
            // Density times air_flow_rate / 3600, times 1005, times the requested minus the supply
            // temperature, divided by 1000 and rounded to two places. Example with Standart
            // density, flow 3600, supply 0 and requested 20: 1.2 * 1 * 1005 * 20 / 1000 = 24.12. A
            // requested temperature below supply gives a negative value.
            return Utils.RoundToDecimal(this.RO21(this.supply_humidity, this.supply_air_temperature) * this.air_flow_rate / 3600 * 1005 * (this.requested_air_temperature - this.supply_air_temperature) / 1000, 2);
        }
    }
}
