/*
 * Defines the water-cooler result type and the cooler-specific air, water and geometry subtypes.
 * The WaterCoolerResults constructor creates one of each, so the inherited Air, Water and Geometry
 * fields hold cooler objects from the start. The air side adds inlet and outlet specific volume,
 * absolute humidity and a wet pressure drop. The result itself adds sensible and latent capacity,
 * enthalpies, dew point and wet thermometer temperatures, the bisect_ values and the found flags.
 */
using BradeRio.Calculations.DataObjects;

namespace BradeRio.Calculations.DataObjects.WaterCooler
{
    public class Air : BaseAir
    {
        public double fume_exit { get; set; }
        public double pressure_drop_wet { get; set; }

        public double specific_volume_in { get; set; }
        public double specific_volume_out { get; set; }

        public double humidity_in_absolute_kgkg { get; set; }
        public double humidity_out_absolute_kgkg { get; set; }
        public double humidity_out_absolute { get; set; }

        public double heat_transmition_factor { get; set; }

    }

    public class Water : BaseWater
    {
        public double used_mass { get; set; }
        public double reynolds_number { get; set; }
        public double percentage_divided100 { get; set; }

        public double heat_transmition_factor { get; set; }
        public double used_mass_proc { get; set; }
    }

    public class Geometry : BaseGeometry
    {
        public double total_tubes { get; set; }
        public double coil_weight { get; set; }
        public double plate_area { get; set; }
        public int nr_of_water_passes { get; set; }
        public double plate_weight { get; set; }
        /// <summary>
        /// UpdatePlateArea and UpdatePlateWeigth simply set their property, so calling one has the
        /// same effect as assigning the property directly.
        /// </summary>
        public void UpdatePlateArea(double _val)
        {
            plate_area = _val;
        }

        public void UpdatePlateWeigth(double _val)
        {
            plate_weight = _val;
        }

        public Geometry()
        {
            connection_inches = "";
            connection_dn = "";
        }
    }

    public class WaterCoolerResults : BaseResult
    {
        public double capacity_sensible { get; set; }
        public double capacity_latent { get; set; }
        public double percentage_capacity { get; set; }
        public double entalpy_in { get; set; }
        public double entalpy_out { get; set; }
        public double dew_point_temperature_in { get; set; }
        public double dew_point_temperature_out { get; set; }
        public double wet_termometer_temperature_in { get; set; }
        public double wet_termometer_temperature_out { get; set; }

        public double bisect_RHO11 { get; set; }
        public double bisect_RIBA2 { get; set; }
        public double bisect_IESKOMAWET { get; set; }
        public double bisect_RH_OUT1 { get; set; }
        public double bisect_RIBINE { get; set; }

        public double total_heat_transmition_factor { get; set; }
        public bool found { get; set; }
        public bool max_found { get; set; }

        /// <summary>
        /// The base fields are declared as BaseAir, BaseWater and BaseGeometry, so the cooler-only
        /// members are reachable only after casting to the WaterCooler subtypes.
        /// </summary>
        public WaterCoolerResults()
        {
            Air = new Air();
            Water = new Water();
            Geometry = new Geometry();
        }
    }
}
