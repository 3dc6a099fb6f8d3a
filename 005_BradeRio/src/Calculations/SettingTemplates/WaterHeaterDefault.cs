/*
 * Holds the standard water-heater settings. Load copies private constants onto a
 * CalculationObject, covering fin pitch, air and water velocity limits, the inlet water capacity
 * range and step, temperature bounds, jfactor, water loss corrections, extra rows, pressure drop
 * limits and deviation tolerances. Fields it does not list keep their previous values.
 */
namespace BradeRio.Calculations.SettingTemplates
{
    public class WaterHeaterDefault
    {

        private const string density_type = "Standart";

        private const double min_fin_pitch = 1.8;

        private const int max_air_flow_velocity = 4;

        /// <summary>
        /// Inlet water capacity is limited to 80 through 120 here, compared with 1 through 300 in
        /// WaterHeaterAVS.
        /// </summary>
        private const int min_water_capacity_in = 80;
        private const int max_water_capacity_in = 120;
        private const double max_water_flow_velocity = 1.6;
        private const double water_step = 1;

        private const int min_air_temp_in = -50;
        private const int max_water_temp_in = 150;

        private const double jfactor = 0.8;

        private const double water_loss_correction    = 2;
        private const double water_loss_correction_two    = 0.06;

        private const int extra_rows = 0;

        private const int max_pressure_drop_air = 250;
        /// <summary>
        /// CheckWarnings divides this limit by 1000 before comparing it with the result's water
        /// pressure drop, so 50000 acts as a limit of 50 there.
        /// </summary>
        private const int max_pressure_drop_water = 50000;


        private const double max_air_temperature_deviation_minus = 0;
        /// <summary>
        /// With 30 here, the capacity-deviation warning fires when the first result differs from
        /// the recommended capacity by more than 30 percent of itself. For example, 100 against 65
        /// gives 35 percent.
        /// </summary>
        private const double max_air_temperature_deviation_plus = 30;

        private const double max_water_deviation_celcius = 0.1;

        private const double min_water_pressure_drop_kpa = 0.03;

        private const double min_water_flow_velocity = 0;



        public void Load(CalculationObject settings)
        {
            settings.density_type = density_type;

            settings.min_fin_pitch = min_fin_pitch;

            settings.max_air_flow_velocity = max_air_flow_velocity;

            settings.min_water_capacity_in = min_water_capacity_in;
            settings.max_water_capacity_in = max_water_capacity_in;
            settings.max_water_flow_velocity = max_water_flow_velocity;
            settings.water_step = water_step;

            settings.min_air_temp_in = min_air_temp_in;
            settings.max_water_temp_in = max_water_temp_in;

            settings.jfactor = jfactor;

            settings.water_loss_correction = water_loss_correction;
            settings.water_loss_correction_two = water_loss_correction_two;

            settings.extra_rows = extra_rows;

            settings.max_pressure_drop_air = max_pressure_drop_air;
            settings.max_pressure_drop_water = max_pressure_drop_water;

            settings.max_air_temperature_deviation_minus = max_air_temperature_deviation_minus;
            settings.max_air_temperature_deviation_plus = max_air_temperature_deviation_plus;
            settings.max_water_deviation_celcius = max_water_deviation_celcius;
            settings.min_water_pressure_drop_kpa = min_water_pressure_drop_kpa;

            settings.min_water_flow_velocity = min_water_flow_velocity;
        }


    }
}
