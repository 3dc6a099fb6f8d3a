/*
 * Provides the settings overrides for a manual water-cooler calculation. Load writes only the
 * water deviation, the outlet air deviations, the water volume range and the minimum water
 * velocity and pressure drop. Every other CalculationObject field keeps its value, so those other
 * fields must already be set, for example by WaterCoolerDefault.
 */
namespace BradeRio.Calculations.SettingTemplates
{
    class WaterCoolerManualCalculationSettings
    {
        public const double water_step = 0.5;

        public const int water_volume_min = 1;
        public const int water_volume_max = 10000;

        public const double water_deviation = 0.01;

        public const double max_outlet_air_deviation_plus = 10;
        public const double max_outlet_air_deviation_minus = 10;

        public const double min_water_velocity = 0;
        public const double min_water_pressure_drop = 0;

        public void Load(CalculationObject target)
        {
            target.max_water_deviation_celcius = water_deviation;

            target.max_air_temperature_deviation_plus = max_outlet_air_deviation_plus;
            target.max_air_temperature_deviation_minus = max_outlet_air_deviation_minus;

            target.min_water_capacity_in = water_volume_min;
            target.max_water_capacity_in = water_volume_max;

            target.min_water_flow_velocity = min_water_velocity;
            target.min_water_pressure_drop_kpa = min_water_pressure_drop;

        }


    }
}
