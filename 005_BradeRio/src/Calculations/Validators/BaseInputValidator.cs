/*
 * Checks a CalculationObject's input fields against fixed ranges, allowed lists and a glycol
 * freezing table, and collects ERRORS codes in a shared list instead of stopping at the first
 * problem. Validate runs the common checks in a fixed order, so the codes in the list follow that
 * call order. A derived class adds its own checks and reads the list through GetErrors. Some
 * checks also write back into Data, such as the fin pitch default. A zero in an optional numeric
 * field mostly means "not given" and skips that check.
 */
using System.Collections.Generic;
using System.Linq;

namespace BradeRio.Calculations.Validators
{
    public abstract class BaseInputValidator
    {
        /// <summary>
        /// Input object shared with derived validators; checks read it and a few write defaults
        /// into it, so the caller sees those changes after validation.
        /// </summary>
        protected CalculationObject Data;
        protected Handler Handler;
        /// <summary>
        /// Holds every failed check; duplicates are kept, so one field can add the same code twice.
        /// </summary>
        protected List<ERRORS> Errors;

        /// <summary>
        /// Each derived validator turns computed results into warning codes; the override holds the
        /// rules.
        /// </summary>
        public abstract List<int> CheckWarnings();

        /// <summary>
        /// Rows of {glycol concentration, lowest accepted inlet water temperature}. Column 0 is
        /// matched exactly against glycol_concentration and column 1 is the bound, so a
        /// concentration of 30 gives -15.74.
        /// </summary>
        private double[,] FREEZING = {{0,0}, {10,-3.626}, {15, -6.103}, {20, -8.931}, {25, -12.11}, {30, -15.74}, {35, -19.94}, {40, -24.79}, {45, -30.44}, {50, -37.1},{55,-44.53}, {60, -50.5}};
        /// <summary>
        /// Same layout as FREEZING, picked when glycol_type is "Propilen".
        /// </summary>
        private double[,] FREEZING_P = {{0, 0}, {10, -3.43}, {15, -5.298}, {20, -7.436}, {25, -9.984}, {30, -13.08}, {35, -16.86}, {40, -21.47}, {45, -27.04}, {50, -33.72}, {55, -41.64}, {60, -50.93}};
        public BaseInputValidator(CalculationObject d, Handler h)
        {
            Data = d;
            Handler = h;
            Errors = new List<ERRORS>();
        }

        public void PutError(ERRORS _e)
        {
            // Recreates the list if a derived class has nulled it, so adding never fails on a
            // missing list.
            if (Errors == null)
            {
                Errors = new List<ERRORS>();
            }

            Errors.Add(_e);
        }

        protected void ValidateInletWaterFreezingtemperature(double water_temp, ERRORS error)
        {
            // Any glycol type not listed below keeps the FREEZING table.
            double[,] f = FREEZING;
            switch (Data.glycol_type)
            {
                case "Etilen": f = FREEZING; break;
                case "Ethylen": f = FREEZING; break;
                case "Propilen": f = FREEZING_P; break;
            }

            // A concentration absent from the table matches no row and adds no error. With 30 and
            // "Etilen", water at -16 gives -16 < -15.74 and the error is added, while -15 passes.
            for (int i = 0; i < f.GetLength(0); i ++)
            {
                if (f[i, 0] == Data.glycol_concentration && water_temp < f[i, 1])
                {
                    PutError(error);
                }
            }
        }

        /// <summary>
        /// Runs every shared check even after earlier failures, so all problems are reported
        /// together. It returns false whatever the outcome; the override decides pass or fail from
        /// the error count.
        /// </summary>
        public virtual bool Validate()
        {
            ValidateCollectorConnectionType();
            ValidateCollectorAirRemovalConnection();
            ValidateHumidity();
            ValidateAirFlow();
            ValidateRows();
            ValidateFlowCycles();
            ValidateWaterFlowRate();
            ValidateGlycolPercentage();
            ValidateMinFinPitch();
            ValidateMaxAirTempDeviationPlus();
            ValidateMinAirTempDeviationMinus();
            ValidateMaxWaterDeviationCelcius();
            ValidateMaxWaterFlowVelocity();
            ValidateMaxAirFlowVelocity();
            ValidateWaterCapacities();
            ValidateWaterStep();
            ValidateAirPressureDrop();
            ValidateWaterPressureDrop();
            ValidatePlateThickness();
            ValidateGlycolType();
            ValidateWaterVolumeType();
            ValidateFrameMaterial();
            return false;
        }

        public List<ERRORS> GetErrors()
        {
            return Errors;
        }

        protected void ValidateDesiredCapacity()
        {
            if (Data.desired_capacity < 0)
            {
                PutError(ERRORS.INCORRECT_DESIRED_CAPACITY);
            }
        }

        protected void ValidateFrameMaterial()
        {
            if (Data.frame_material != 0 && Data.frame_material != 1)
            {
                PutError(ERRORS.INCORRECT_FRAME_MATERIAL);
            }
        }

        protected void ValidateRows()
        {
            // Zero means rows were not given, so the range check is skipped.
            if (Data.rows == 0)
            {
                return;
            }
            if (Data.rows < Constants.MIN_ROWS || Data.rows > Constants.MAX_ROWS)
            {
                PutError(ERRORS.INCORRECT_ROWS);
            }
        }

        protected void ValidateGlycolPercentage()
        {
            // Zero means no glycol, which skips both checks.
            if (Data.glycol_concentration == 0)
            {
                return;
            }
            // "Etanol" is accepted only at 35. Any other value adds this error, and a value that
            // is also off the 10..60 grid adds it a second time below.
            if (Data.glycol_type == "Etanol" && Data.glycol_concentration != 35)
            {
                PutError(ERRORS.INCORRECT_GLYCOL_CONCENTRATION);
            }
            bool find = false;
            // Accepted concentrations are 10, 15, ... 60 in steps of 5, compared exactly, so 12.5
            // fails.
            for (int i = 10; i <= 60; i = i + 5)
            {
                if (Data.glycol_concentration == i)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                PutError(ERRORS.INCORRECT_GLYCOL_CONCENTRATION);
            }
        }

        protected void ValidateFlowCycles()
        {
            // Zero means not given, as with rows.
            if (Data.flowcycles == 0)
            {
                return;
            }
            if (Data.flowcycles < Constants.MIN_FLOWCYCLES || Data.flowcycles > Constants.MAX_FLOWCYCLES)
            {
                PutError(ERRORS.INCORRECT_FLOWCYCLES);
            }
        }

        protected void ValidateWaterFlowRate()
        {
            if (Data.desired_water_volume < 0)
            {
                PutError(ERRORS.INCORRECT_DESIRED_WATER_VOLUME);
            }
        }

        protected void ValidateInnerOutterAtSameTime()
        {
            // Only one of each inner/outer pair may be set; both non-zero is an error, while one
            // or neither passes.
            if(Data.inner_length != 0 && Data.outter_length != 0)
            {
                PutError(ERRORS.INPUT_ONLY_INNER_OR_OUTTER_LENGTH);
            }
            if (Data.inner_height != 0 && Data.outter_height != 0)
            {
                PutError(ERRORS.INPUT_ONLY_INNER_OR_OUTTER_HEIGHT);
            }
        }
        #region REQUIRED INPUTS
        protected void ValidateCollectorConnectionType()
        {
            // Membership tests against the allowed lists use exact comparison, so case and spacing
            // must match.
            if (!CollectorConnections.ALLOWED_COLLECTOR_CONNECTIONS.Contains(Data.collector_connection))
            {
                PutError(ERRORS.INCORRECT_COLLECTOR_TYPE);
            }
        }
        protected void ValidateCollectorAirRemovalConnection()
        {
            if (!CollectorConnections.ALLOWED_AIR_REMOVAL_CONNECTIONS.Contains(Data.air_removal_connection_type))
            {
                PutError(ERRORS.INCORRECT_AIR_REMOVAL_CONNECTION_TYPE);
            }
        }

        protected void ValidateHumidity()
        {
            // Relative humidity must lie within 0 to 100 inclusive.
            if (Data.supply_humidity < 0 || Data.supply_humidity > 100)
            {
                PutError(ERRORS.INCORRECT_SUPPLY_HUMIDITY);
            }
        }

        protected void ValidateAirFlow()
        {
            if (Data.air_flow_rate < Constants.MIN_AIR_FLOW_RATE)
            {
                PutError(ERRORS.INCORRECT_AIR_FLOW_RATE);
            }
        }
        #endregion

        #region OPTIONAL INPUTS
        protected void ValidateMinFinPitch()
        {
            // The pitch is compared in truncated tenths: 1.85 becomes 18 and passes, while
            // anything under 0.1 truncates to 0.
            int pitch = (int)(Data.min_fin_pitch * 10);
            if (pitch == 0)
            {
                // A missing pitch is written back as the 1.8 default and accepted without further
                // checks.
                Data.min_fin_pitch = 1.8;
                return;
            }
            bool find = false;
            // Accepted tenths are 18 to 60, which means pitches from 1.8 up to 6.0 after
            // truncation.
            for (int i = 18; i < 61; i++)
            {
                if (pitch == i)
                {
                    find = true;
                }
            }
            if (!find)
            {
                PutError(ERRORS.INCORRECT_MIN_FIN_PITCH);
            }
           
        }

        protected void ValidateMaxAirTempDeviationPlus()
        {
            if (Data.max_air_temperature_deviation_plus < 0)
            {
                PutError(ERRORS.INCORRECT_MAX_AIR_TEMP_DEVIATION_PLUS);
            }
        }

        protected void ValidateMinAirTempDeviationMinus()
        {
            if (Data.max_air_temperature_deviation_minus < 0)
            {
                PutError(ERRORS.INCORRECT_MAX_AIR_TEMP_DEVIATION_MINUS);
            }
        }

        protected void ValidateMaxWaterDeviationCelcius()
        {
            if (Data.max_water_deviation_celcius < 0)
            {
                PutError(ERRORS.INCORRECT_MAX_WATER_DEVIATION_CELCIUS);
            }
        }

        protected void ValidateMaxWaterFlowVelocity()
        {
            // The maximum must be positive and strictly above the minimum, so equal limits fail.
            if (Data.max_water_flow_velocity <= 0 || Data.max_water_flow_velocity <= Data.min_water_flow_velocity)
            {
                PutError(ERRORS.INCORRECT_MAX_WATER_FLOW_VELOCITY);
            }
        }

        protected void ValidateMaxAirFlowVelocity()
        {
            if (Data.max_air_flow_velocity <= 0)
            {
                PutError(ERRORS.INCORRECT_MAX_AIR_FLOW_VELOCITY);
            }
        }

        protected void ValidateWaterCapacities()
        {
            // Both limits must be positive. The second test allows equal limits, and both codes
            // can be added in one call.
            if (Data.max_water_capacity_in <= 0 || Data.min_water_capacity_in <= 0)
            {
                PutError(ERRORS.INCORRECT_WATER_CAPACITIES_1);
            }
            if (Data.max_water_capacity_in < Data.min_water_capacity_in)
            {
                PutError(ERRORS.INCORRECT_WATER_CAPACITIES_2);
            }
            
        }

        protected void ValidateWaterStep()
        {
            if (Data.water_step <= 0)
            {
                PutError(ERRORS.INCORRECT_WATER_STEP);
            }
        }
        #endregion
        
        protected void ValidateAirPressureDrop()
        {
            if (Data.max_pressure_drop_air <= 0)
            {
                PutError(ERRORS.INCORRECT_AIR_PRESSURE_DROP);
            }
            
        }
        protected void ValidateWaterPressureDrop()
        {
            if (Data.max_pressure_drop_water <= 0)
            {
                PutError(ERRORS.INCORRECT_WATER_PRESSURE_DROP);
            }
        }

        protected void ValidatePlateThickness()
        {
            // Array.IndexOf uses exact equality, so the thickness must match an allowed entry
            // exactly.
            if (System.Array.IndexOf(Constants.ALLOWED_PLATE_THICKNESS, Data.plate_thickness) == -1)
            {
                PutError(ERRORS.INCORRECT_PLATE_THICKNESS);
            }
        }

        protected void ValidateGlycolType()
        {
            if (!FrostProtection.FROST_PROTECTION_TYPES.Contains(Data.glycol_type))
            {
                PutError(ERRORS.INCORRECT_GLYCOL_TYPE);
            }
        }
        protected void ValidateWaterVolumeType()
        {
            // Only these two unit strings are accepted, compared case-sensitively.
            if (Data.water_volume_type != "l/s" && Data.water_volume_type != "m3/h")
            {
                PutError(ERRORS.INCORRECT_WATER_VOLUME_TYPE);
            }
        }
    }
}
