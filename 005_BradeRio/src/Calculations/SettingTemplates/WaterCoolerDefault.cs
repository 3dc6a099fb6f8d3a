/*
 * Holds the default settings for the water-cooler calculation. All values are private constants,
 * and Load copies them onto a CalculationObject one field at a time. Besides the shared limits,
 * this profile also sets jfactor_wet, a third water loss correction, use_altitude,
 * atmospheric_pressure, daugiklis, rodiklis, what_is_n, TEFFF and the galia_constant values, none
 * of which the heater templates touch. Load only assigns, so any settings field it does not list
 * keeps the value it already had.
 */
using BradeRio.Calculations;

namespace BradeRio.Calculations.SettingTemplates
{
    public class WaterCoolerDefault
    {
        private const string density_type = "Standart";

        /// <summary>
        /// display_percentage becomes CalculationObject.display_percentage, the flag that makes
        /// WaterHeaterInputValidator read capacity and outlet temperature back from display
        /// strings.
        /// </summary>
        private const bool use_altitude = true;
        private const bool display_percentage = true;

        private const double min_fin_pitch = 2;

        private const int max_pressure_drop_air = 300;
        private const int max_pressure_drop_water = 50000;


        private const double max_air_flow_velocity = 4;
        private const double max_water_flow_velocity = 2;

        private const int min_water_capacity_in = 5;
        private const int max_water_capacity_in = 500;
        private const double water_step = 1;
        
        private const double jfactor = 0.7;
        private const double jfactor_wet = 0;

        private const double max_water_deviation_celcius = 0.5;
        private const double max_air_temperature_deviation_minus = 30;
        private const double max_air_temperature_deviation_plus = 0;

        private const double water_loss_correction = 1.6;
        private const double water_loss_correction_two = 0.12;
        private const double water_loss_currection_three = 0.15;

        private const double air_temperature_rezerve = 0;

        private const double daugiklis = 0;
        private const double daugiklis_dry = 1.4;

        private const double atmospheric_pressure = 1013.25;
        private const double rodiklis = 0;
        private const double what_is_n = 1.3;

        private const double EFFF = 8;
        private const double galia_constant = 1;
        private const double galia_constant2 = 0.98;


        /// <summary>
        /// Overwrites every listed field without checks. If a manual-calculation template runs
        /// after this, its deviation and water-capacity values win; if it runs before, this method
        /// replaces them.
        /// </summary>
        public void Load(CalculationObject settings)
        {
            settings.max_water_deviation_celcius = max_water_deviation_celcius;

            settings.min_fin_pitch = min_fin_pitch;

            settings.max_air_flow_velocity = max_air_flow_velocity;
            settings.max_water_flow_velocity = max_water_flow_velocity;
            settings.max_pressure_drop_air = max_pressure_drop_air;
            settings.max_pressure_drop_water = max_pressure_drop_water;

            settings.min_water_capacity_in = min_water_capacity_in;
            settings.max_water_capacity_in = max_water_capacity_in;
            settings.water_step = water_step;

            settings.jfactor = jfactor;
            settings.jfactor_wet = jfactor_wet;

            settings.max_air_temperature_deviation_minus = max_air_temperature_deviation_minus;
            settings.max_air_temperature_deviation_plus = max_air_temperature_deviation_plus;


            settings.water_loss_correction = water_loss_correction;
            settings.water_loss_correction_two = water_loss_correction_two;
            settings.water_loss_currection_three = water_loss_currection_three;

            settings.air_temperature_rezerve = air_temperature_rezerve;

            settings.daugiklis = daugiklis;
            settings.daugiklis_dry = daugiklis_dry;

            settings.atmospheric_pressure = atmospheric_pressure;
            settings.rodiklis = rodiklis;
            settings.what_is_n = what_is_n;
            settings.use_altitude = use_altitude;
            settings.density_type = density_type;

            settings.display_percentage = display_percentage;

            // The constant named EFFF is stored in the settings field TEFFF.
            settings.TEFFF = EFFF;
            settings.galia_constant = galia_constant;
            settings.galia_constant_2 = galia_constant2;
        }



    }
}
