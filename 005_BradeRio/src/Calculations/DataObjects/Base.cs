/*
 * Holds the results of a coil calculation. BaseResult groups an air side, a water side and a
 * geometry object with capacity, price, KVS and display values, and the cooler and heater result
 * classes derive from it and fill those three parts with their own subtypes. BaseGeometry stores
 * the coil model, its dimensions, rows, fin pitch, connections and four sets of collector tube
 * offsets. LoadCollectorTubes builds a TubePositionCalculator from the handler and passes this
 * geometry to it. BaseAir and BaseWater hold each medium's temperature, pressure drop, velocity
 * and display string.
 */
namespace BradeRio.Calculations.DataObjects
{
    /// <summary>
    /// Air, Water and Geometry are null until a derived constructor assigns them;
    /// WaterCoolerResults and WaterHeaterResults each set all three to their own subtypes.
    /// </summary>
    public  abstract class BaseResult
    {
        public BaseAir Air;
        public BaseWater Water;
        public BaseGeometry Geometry;
        public double capacity { get; set; }
        public double desired_capacity { get; set; }
        public double price { get; set; }
        public string display_capacity_string { get; set; }
        public double KVS;

        public double coil_water_volume { get; set; }

        /// <summary>
        /// Both overloads return the reference they are given, typed as BaseResult; the conversion
        /// is an implicit upcast, so the caller gets the same object back, not a copy.
        /// </summary>
        public BaseResult ToParent(WaterCooler.WaterCoolerResults item)
        {
            return item;
        }

        public BaseResult ToParent(WaterHeater.WaterHeaterResults item)
        {
            return item;
        }
    }

    public class BaseGeometry
    {
        public double collector_plate_length = 0;
        public double collector_bottom_plate_length = 0;
        public double collector_side_plate_length = 0;
        public int coil_left_length = 0;
        
        public string model { get; set; }
        public int inner_length { get; set; }
        public int inner_height { get; set; }
        public int outter_length { get; set; }
        public int outter_height { get; set; }
        public int outter_width { get; set; }
        public int rows { get; set; }
        public int flowcycles { get; set; }
        public double fin_pitch { get; set; }
        public int tubes_per_row { get; set; }
        public int tubes_per_row_all { get; set; }
        public string connection_inches { get; set; }
        public string connection_dn { get; set; }
        public double total_volume { get; set; }

        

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

        public BaseGeometry()
        {
            // The connection strings start empty rather than null, so code can call string methods
            // on them before a model sets them.
            connection_inches = "";
            connection_dn = "";
        }

        /// <summary>
        /// Creates a new TubePositionCalculator for each call and hands it this geometry instance
        /// through Calculate(this).
        /// </summary>
        public void LoadCollectorTubes(Handler handler, string collector_connection, string air_removal_connection_type, int coil_material)
        {
            TubePositionCalculator calculator = new TubePositionCalculator(handler);
            calculator.Calculate(this);
        }
    }

    public abstract class BaseAir
    {
        public double temperature { get; set; }
        public double pressure_drop { get; set; }
        public double velocity { get; set; }
        public double humidity { get; set; }
        public double reynolds_number { get; set; }
        public string display_string { get; set; }
    }

    public abstract class BaseWater
    {
        public double temperature { get; set; }
        public double pressure_drop { get; set; }
        public double velocity { get; set; }
        public double usage_percent { get; set; }
        public string display_string { get; set; }
        public double used_mass_m3h { get; set; }
    }
}
