/*
 * Defines the water-heater result type and its air, water and geometry subtypes, which follow the
 * cooler ones but carry fewer fields. The WaterHeaterResults constructor sets desired_capacity to
 * 0 and fills the inherited Air, Water and Geometry fields with the heater subtypes.
 */
using BradeRio.Calculations.DataObjects;

namespace BradeRio.Calculations.DataObjects.WaterHeater
{
    public class Air : BaseAir
    {
        public double heat_transmition_factor { get; set; }
    }

    public class Water : BaseWater
    {
        public double used_mass { get; set; }
        public double reynolds_number { get; set; }
        public double percentage_divided100 { get; set; }
        public double inner_volume { get; set; }
        public double heat_transmition_factor { get; set; }
    }

    public class Geometry : BaseGeometry
    {
        public double total_tubes { get; set; }
        public double plate_area { get; set; }
        public double coil_weight { get; set; }
        public int nr_of_water_passes { get; set; }
        public double plate_weight { get; set; }

        /// <summary>
        /// This is a plain setter, as is UpdatePlateWeigth below; each has the same effect as
        /// assigning the property directly.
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

    public class WaterHeaterResults : BaseResult
    {
        public double total_heat_transmition_factor { get; set; }
        public double percentage_capacity { get; set; }

        public WaterHeaterResults()
        {
            desired_capacity = 0;

            Air = new Air();
            Water = new Water();
            Geometry = new Geometry();
        }
    }
}
