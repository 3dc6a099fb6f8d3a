/*
 * Keeps a mutable list of error kinds for one coil calculation, seeded in the constructor with a
 * preset chosen by coil type. The water heater preset holds three kinds and the water cooler
 * preset holds five, and both share the two velocity checks. Callers then add or remove kinds.
 * GetErrors hands back the same list object, so changes made through it or through Add and Remove
 * are seen by every holder.
 */
using System;
using System.Collections.Generic;

namespace BradeRio.Calculations
{
    public class CalculationErrorManager
    {
        List<ERRORS> errors;

        public CalculationErrorManager(COIL_TYPES coil_type = COIL_TYPES.WATER_HEATER)
        {
            switch (coil_type)
            {
                case COIL_TYPES.WATER_HEATER:
                    LoadWaterHeater();
                    break;
                case COIL_TYPES.WATER_COOLER:
                    LoadWaterCooler();
                    break;
                default:
                    // Any other coil type would leave the list unset, so construction fails here
                    // instead.
                    throw new Exception("Unknown coil type");
            }
   
        }
        public void Add(ERRORS error)
        {
            errors.Add(error);
        }

        public void Remove(ERRORS error)
        {
            // Only the first matching entry is removed, while Add accepts duplicates.
            errors.Remove(error);
        }

        public List<ERRORS> GetErrors()
        {
            return errors;
        }

        private void LoadWaterCooler()
        {
            errors = new List<ERRORS>();
            errors.Add(ERRORS.WATER_VELOCITY_TOO_HIGH);
            errors.Add(ERRORS.WATER_VELOCITY_TOO_LOW);
            errors.Add(ERRORS.TOO_HIGH_PRESSURE_DROP);
            errors.Add(ERRORS.TOO_LOW_WATER_PRESSURE_DROP);
            errors.Add(ERRORS.WC_TOO_LOW_USED_WATER_MASS);
        }
        private void LoadWaterHeater()
        {
            errors = new List<ERRORS>();
            errors.Add(ERRORS.WATER_VELOCITY_TOO_HIGH);
            errors.Add(ERRORS.WATER_VELOCITY_TOO_LOW);
            errors.Add(ERRORS.TOO_LOW_WATER_PRESSURE_DROP);
        }
    }
}
