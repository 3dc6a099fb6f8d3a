/*
 * Holds one calculated coil result: counts, sizes, thermal and hydraulic figures, price and
 * display texts, plus text offsets for up to four collector tubes. The long constructor copies its
 * arguments by position, then derives the water usage percentage and the number of water passes
 * from them. The empty constructor sets only the display texts and KVS. Both constructors leave
 * KVS at 99999 and the display texts empty.
 */
namespace BradeRio
{
    public class Rezultataii
    {
        public int id { get; set; }
        public double rows { get; set; }
        public double flowcycles { get; set; }
        public double fin_pitch { get; set; }
        public string connection_inches { get; set; }
        public string connection_dn { get; set; }
        /// <summary>
        /// These four collector and coil values, and the tube offsets below, are public fields
        /// rather than properties; the long constructor leaves them at their defaults.
        /// </summary>
        public double collector_plate_length;
        public double collector_bottom_plate_length;
        public double collector_side_plate_length;
        public int coil_left_length;
        public double capacity { get; set; }
        public double desired_capacity { get; set; }
        public double price { get; set; }
        public double tubes_per_row { get; set; }
        public double total_tubes { get; set; }
        public int nr_of_water_passes { get; set; }
        public double water_percentage_divided100 { get; set; }
        public double water_usage_percent { get; set; }

        public double plate_area { get; set; }
        public double inner_water_volume { get; set; }
        public double total_heat_transmition_factor { get; set; }
        public double water_heat_transmition_factor { get; set; }
        public double air_heat_transmition_factor { get; set; }
        public string display_air_string { get; set; }
        public string display_water_string { get; set; }
        public string display_capacity_string { get; set; }
        public double percentage_capacity { get; set; }
        public double coil_weight { get; set; }
        public double KVS { get; set; }

        public double air_temperature { get; set; }
        public double air_pressure_drop { get; set; }
        public double air_pressure_drop_wet { get; set; }
        public double air_velocity { get; set; }
        public double humidity_out { get; set; }
        public double reynolds_number_air { get; set; }

        public double water_temperature { get; set; }
        public double used_water_mass { get; set; }
        public double water_pressure_drop { get; set; }
        public double used_water_mass_m3h { get; set; }
        public double water_velocity { get; set; }

        public double reynolds_number_water { get; set; }
        public double wc_water_condensate { get; set; }
        public string model { get; set; }
        public int inner_length { get; set; }
        public int inner_height { get; set; }
        public int outter_length { get; set; }
        public int outter_height { get; set; }
        public int outter_width { get; set; }
        /// <summary>
        /// Offsets are stored as text and start as "0", so a tube never given a position reads as
        /// zero offset.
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
        /// Stays 130 unless a caller overwrites it; neither constructor sets it.
        /// </summary>
        public double pipe_length = 130;

        /// <summary>
        /// Leaves every numeric property at 0 apart from KVS.
        /// </summary>
        public Rezultataii()
        {
            KVS = 99999;
            display_air_string = "";
            display_water_string = "";
            display_capacity_string = "";
        }

        /// <summary>
        /// Arguments are matched by position, not name: eiles goes to rows, ratai to flowcycles,
        /// vamzd to tubes_per_row, tar to fin_pitch, koeff to water_percentage_divided100, gautgal
        /// to capacity, pavv to model and kainaa to price, while tubes near the end fills
        /// total_tubes.
        /// </summary>
        public Rezultataii(int id, double eiles, double ratai, double vamzd, double tar, double gautaoro, double gautavand, double mase, double vandsleg, double orosleg, double koeff, double gautgal, string pavv, double kainaa, int inner_length, int inner_height, int outter_length, int outter_height, int outter_width, double plate_area, double humidity_out, double air_velocity, double water_velocity, double inner_water_volume, double reynolds_number_air, double reynolds_number_water, double total_heat_transmition_factor, double water_heat_transmition_factor, double air_heat_transmition_factor, string connection_inches, string connection_dn, double tubes, double used_water_mass_m3h)
        {
            this.id = id;
            this.rows = eiles;
            this.flowcycles = ratai;
            this.tubes_per_row = vamzd;
            this.fin_pitch = tar;
            this.air_temperature = gautaoro;
            this.water_temperature = gautavand;
            this.used_water_mass = mase;
            this.water_pressure_drop = vandsleg;
            this.air_pressure_drop = orosleg;
            this.water_percentage_divided100 = koeff;
            this.capacity = gautgal;
            this.model = pavv;
            this.price = kainaa;
            this.inner_length = inner_length;
            this.inner_height = inner_height;
            this.outter_length = outter_length;
            this.outter_height = outter_height;
            this.outter_width = outter_width;
            this.plate_area = plate_area;
            this.humidity_out = humidity_out;
            this.air_velocity = air_velocity;
            this.water_velocity = water_velocity;
            this.inner_water_volume = inner_water_volume;
            this.reynolds_number_air = reynolds_number_air;
            this.reynolds_number_water = reynolds_number_water;
            this.total_heat_transmition_factor = total_heat_transmition_factor;
            this.water_heat_transmition_factor = water_heat_transmition_factor;
            this.air_heat_transmition_factor = air_heat_transmition_factor;
            this.connection_inches = connection_inches;
            this.connection_dn = connection_dn;
            this.total_tubes = tubes;
            this.used_water_mass_m3h = used_water_mass_m3h;

			// Scales the fraction to a percentage and truncates through int: 0.857 becomes 85.7,
			// then 85.
			this.water_usage_percent = (int)(this.water_percentage_divided100 * 100);
			// Runs after total_tubes and flowcycles are assigned above; the quotient is truncated,
			// so 48 tubes over 4 gives 12, and 50 over 4 gives 12 as well.
			this.nr_of_water_passes = (int)(this.total_tubes / this.flowcycles);
			this.display_air_string = "";
			this.display_water_string = "";
			this.display_capacity_string = "";
            this.KVS = 99999;
        }
    }
}
