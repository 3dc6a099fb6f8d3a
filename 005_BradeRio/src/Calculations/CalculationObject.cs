/*
 * Holds one calculation's inputs, tuning settings and results as public fields. The constructor
 * creates empty Results and warnings lists, then has SettingsProvider write the defaults for the
 * coil type; callers then adjust fields through setters. Most numeric setters treat -1 as "no
 * value" and keep the current value, and string setters mostly ignore empty strings, so defaults
 * survive unset inputs. The calculation fills Results and selected_coil, GetSelectedCoil reads
 * them back with bounds checks, and Save writes the whole object as indented JSON with type names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using BradeRio.Calculations.DataObjects;

namespace BradeRio.Calculations
{


    public class CalculationObject
    {
        #region Externally set data

        /// <summary>
        /// LoadSettings and CalculationManager.Calculate both overwrite this with the type passed
        /// to them.
        /// </summary>
        public COIL_TYPES coil_type;
        #region External minimum values (database and ui)
        public string model = "";
        public CALCULATION_MODES calculation_mode;
        public int frame_material;
        public double air_flow_rate;
        public double supply_air_temperature;
        public double supply_humidity;
        public CALCULATION_MODES_BY calculation_mode_by;
        public double requested_air_temperature;
        public double supply_water_temperature;
        public double requested_water_temperature;
        public string username = "";
        public string user_code = "";
        public int glycol_concentration;
        public string glycol_type = "Etilen";
        public double inner_length;
        public double inner_height;
        public double outter_length;
        public double outter_height;
        public string air_removal_connection_type = "X";
        public string water_volume_type = "l/s";
        public string collector_type = "T2";
        public string collector_connection = "T";
        public string collector_connection_side = "Right";
        public double input_inner_length;
        public double input_inner_height;
        public double input_outter_height;
        public double input_outter_length;
        #endregion

        #region External other variables (settings in db or config file)
        public double desired_capacity;
        public double desired_water_volume;
        public double max_air_temperature_deviation_plus = 30;
        public double max_air_temperature_deviation_minus;
        public double max_water_deviation_celcius = 2.0;
        public double min_water_flow_velocity;
        public double max_water_flow_velocity = 1.6;
        public double air_temperature_rezerve = 2.0;
        public double min_water_pressure_drop_kpa = 0.03;
        public double max_air_flow_velocity = 3;
        #endregion
        #endregion

        #region External user inputs
        public int rows;
        public int flowcycles;
        public double fin_pitch;
        #endregion

        #region Calculation processed variables
        public int extra_rows;
        /// <summary>
        /// An index into Results, not an id; GetSelectedCoil treats a negative or out-of-range
        /// value as no selection.
        /// </summary>
        public int selected_coil;
        public int selected_coil_id;
        public int found_coil_count;
        /// <summary>
        /// SettingsProvider appends an Errors entry with code 13 here when no settings template
        /// matches.
        /// </summary>
        public List<Errors> warnings;
        public string outlet_priority = "Water outlet";
        public string density_type = "Standard";
        public bool display_percentage;
        public double min_fin_pitch = 1.8;
        public int min_water_capacity_in = 80;
        public int max_water_capacity_in = 120;
        public double water_step = 5;
        public int min_air_temp_in = -50;
        public int max_water_temp_in = 150;
        public double jfactor = 1.0;
        public double water_loss_correction = 2.0;
        public double water_loss_correction_two = 0.06;
        public double water_loss_currection_three = 0.4;
        public double recommended_capacity;
        public int max_pressure_drop_air = 250;
        public int max_pressure_drop_water = 30000;
        public int stog;
        public double plate_thickness = 0.2;
        public double jfactor_wet = 0.9;
        public double daugiklis = 0.6;
        public double what_is_n = 2.9;
        public double daugiklis_dry = 1.6;
        public double rodiklis = 0.28;
        public double TEFFF = 6.0;
        public double galia_constant = 1;
        public double galia_constant_2;
        public bool use_altitude = true;
        public double altitude_Z;
        public double atmospheric_pressure = 1013.25;
        public int water_kpa_ignore;

        /// <summary>
        /// CalculationManager.Calculate clears this list before each run, and selected_coil indexes
        /// into it.
        /// </summary>
        public List<BaseResult> Results;
        #endregion

        #region Initiation
        public CalculationObject(COIL_TYPES ctype = COIL_TYPES.WATER_HEATER)
        {
            // Both lists must exist before LoadSettings, because a settings type with no template
            // makes SettingsProvider add to warnings.
            Results = new List<BaseResult>();
            warnings = new List<Errors>();
            LoadSettings(ctype);
        }
        #endregion

        #region Setting stuff
        public void LoadSettings(COIL_TYPES ctype)
        {
            // coil_type is set before loading because SettingsProvider chooses the template from
            // it together with calculation_mode.
            coil_type = ctype;
            SettingsProvider provider = new SettingsProvider();
            provider.LoadSettingsOnTarget(this);
        }

        public void ForceSettingsIfNeeded()
        {
            // Outside AVS mode settings are kept as they are, so values already on the object are not
            // overwritten by defaults.
            if (calculation_mode != CALCULATION_MODES.AVS)
            {
                return; // no need
            }

            // In AVS mode the provider is run again; for a water heater it picks the AVS template,
            // which replaces whatever fields that template's Load sets.
            SettingsProvider provider = new SettingsProvider();
            provider.LoadSettingsOnTarget(this);
        }
        #endregion

        #region Functions


        public bool IsManualCalculationActive()
        {
            // All three must be positive; a zero or negative value in any one of them turns manual
            // calculation off.
            return fin_pitch > 0 && rows > 0 && flowcycles > 0;
        }

        public void Save(string path)
        {
            // I/O failures while opening or writing the file are caught and discarded, so Save
            // returns normally even when nothing was written; other exceptions still propagate.
            try
            {
                // An empty path writes nothing and returns without error.
                if (path != "")
                {
                    using (StreamWriter sw = new StreamWriter(path))
                    {

                        JsonSerializerSettings settings = new JsonSerializerSettings {
                            TypeNameHandling = TypeNameHandling.Auto,
                            Formatting = Newtonsoft.Json.Formatting.Indented
                        };

                        // Passing typeof(object) as the declared type makes Json.NET's Auto mode
                        // write the root's type name. BaseResult subclasses inside Results also
                        // get type names, so they can be read back as their concrete types.
                        string serialized = JsonConvert.SerializeObject(this, typeof(object), settings);

                        sw.Write(serialized);
                        sw.Close();
                    }
                }
            }
            catch (IOException) { }

        }

        /// <summary>
        /// False after a run whose chosen coil was discarded, since CalculationManager.GetResults
        /// can empty the list.
        /// </summary>
        public bool HasResults()
        {
            return Results.Count > 0;
        }

        #endregion
        #region Setters
        public void SetRows(int row)
        {
            // Like most setters below, this skips the update when given -1, the shared "no value"
            // input, so the current value stays.
            if (IsValidValue(row))
            {
                rows = row;
            }
        }
        public void SetFlowCycles(int flowcycle)
        {
            if (IsValidValue(flowcycle))
            {
                flowcycles = flowcycle;
            }
        }
        public void SetFinPitch(double val)
        {
            if (IsValidValue(val))
            {
                fin_pitch = val;
            }
        }
        public void SetMinFinPitch(double val)
        {
            if (IsValidValue(val))
            {
                min_fin_pitch = val;
            }
        }
        public void SetGlycolConcentration(int val)
        {
            if (IsValidValue(val))
            {
                glycol_concentration = val;
            }
        }
        public void SetInnerLength(int val)
        {
            if (IsValidValue(val))
            {
                inner_length = val;
            }
        }
        public void SetInnerHeight(int val)
        {
            if (IsValidValue(val))
            {
                inner_height = val;
            }
        }
        public void SetOutterLength(int val)
        {
            if (IsValidValue(val))
            {
                outter_length = val;
            }
        }
        public void SetOutterHeight(int val)
        {
            if (IsValidValue(val))
            {
                outter_height = val;
            }
        }
        public void SetDensityType(string val)
        {
            // Empty strings are ignored so the field keeps its default. SetUsername, SetUsercode
            // and SetModel below store any value, empty included.
            if(val != "")
            {
                density_type = val;
            }
        }
        public void SetGlycolType(string val)
        {
            if (val != "")
            {
                glycol_type = val;
            }
        }

        public void SetUsername(string val)
        {
            username = val;
        }

        public void SetUsercode(string val)
        {
            user_code = val;
        }

        public void SetAirRemovalConnectionType(string val)
        {
            if(val != "")
            {
                air_removal_connection_type = val;
            }
        }
        public void SetWaterVolumeType(string val)
        {
            if (val != "")
            {
                water_volume_type = val;
            }
        }
        public void SetCollectorConnection(string val)
        {
            // Expects three characters: side, connection and collector type. For example, "LB4"
            // sets Left, L1 and T4, and "RT0" sets Right, T and T0. A character outside the listed
            // ones leaves its field unchanged, and any other length changes nothing.
            if (val.Length == 3)
            {
                if (val[0] == 'R')
                {
                    collector_connection_side = "Right";
                }
                else if (val[0] == 'L')
                {
                    collector_connection_side = "Left";
                }

                if (val[1] == 'T')
                {
                    collector_connection = "T";
                }
                else if (val[1] == 'B')
                {
                    collector_connection = "L1";
                }
                else if (val[1] == 'A')
                {
                    collector_connection = "L2";
                }

                if (val[2] == '0')
                {
                    collector_type = "T0";
                }
                else if (val[2] == '2')
                {
                    collector_type = "T2";
                }
                else if (val[2] == '4')
                {
                    collector_type = "T4";
                }
            }
        }
        public void SetMaxAirTempDeviationPlus(double val)
        {
            if (IsValidValue(val))
            {
                max_air_temperature_deviation_plus = val;
            }
        }
        public void SetMaxAirTempDeviationMinus(double val)
        {
            if (IsValidValue(val))
            {
                max_air_temperature_deviation_minus = val;
            }
        }
        public void SetMaxWaterDeviationCelcius(double val)
        {
            if (IsValidValue(val))
            {
                max_water_deviation_celcius = val;
            }
        }
        public void SetMaxWaterFlowVelocity(double val)
        {
            if (IsValidValue(val))
            {
                max_water_flow_velocity = val;
            }
        }
        public void SetMaxAirflowVelocity(double val)
        {
            if (IsValidValue(val))
            {
                max_air_flow_velocity = val;
            }
        }
        public void SetMinWaterCapacityIn(int val)
        {
            if (IsValidValue(val))
            {
                min_water_capacity_in = val;
            }
        }
        public void SetMaxWaterCapacityIn(int val)
        {
            if (IsValidValue(val))
            {
                max_water_capacity_in = val;
            }
        }
        public void SetMinAirTempIn(int val)
        {
            if (IsValidValue(val))
            {
                min_air_temp_in = val;
            }
        }
        public void SetMaxWaterTempIn(int val)
        {
            if (IsValidValue(val))
            {
                max_water_temp_in = val;
            }
        }
        public void SetWaterStep(double val)
        {
            if (IsValidValue(val))
            {
                water_step = val;
            }
        }
        public void SetModel(string mod)
        {
            model = mod;
        }
        public void SetMaxPressureDropPA(int val)
        {
            if (IsValidValue(val))
            {
                max_pressure_drop_air = val;
            }
        }
        public void SetMaxPressureDropWaterKPA(int val)
        {
            if (IsValidValue(val))
            {
                // The kPa input is stored multiplied by 1000, e.g. 30 becomes 30000, the default;
                // -1 is skipped before the multiplication.
                max_pressure_drop_water = (val * 1000);
            }
        }
        public void SetDisplayPercentage(bool val)
        {
            display_percentage = val;
        }
        public void SetPlateThickness(double val)
        {
            if (IsValidValue(val))
            {
                plate_thickness = val;
            }
        }
        /// <summary>
        /// Because of the -1 check, a requested temperature of exactly -1 cannot be set here;
        /// SetRequestedWaterTemperature behaves the same.
        /// </summary>
        public void SetRequestedAirTemperature(double val)
        {
            if (IsValidValue(val))
            {
                requested_air_temperature = val;
            }
        }
        public void SetRequestedWaterTemperature(double val)
        {
            if (IsValidValue(val))
            {
                requested_water_temperature = val;
            }
        }
        public void SetDesiredCapacity(double val)
        {
            if (IsValidValue(val))
            {
                desired_capacity = val;
            }
        }
        public void SetDesiredWaterVolume(double val)
        {
            if (IsValidValue(val))
            {
                desired_water_volume = val;
            }
        }
        public void SetCoilType(COIL_TYPES val)
        {
            coil_type = val;
        }
        public void SetAirFlowRate(double val)
        {
            if (IsValidValue(val))
            {
                air_flow_rate = val;
            }
        }
        public void SetSupplyAirTemperature(double val)
        {
            // This setter has no -1 check, so -1 is stored as a temperature;
            // SetSupplyWaterTemperature below behaves the same.
            supply_air_temperature = val;
        }
        public void SetHumdity(double val)
        {
            if (IsValidValue(val))
            {
                supply_humidity = val;
            }
        }
        public void SetSupplyWaterTemperature(double val)
        {
            supply_water_temperature = val;
        }
        public void SetFrameMaterial(int val)
        {
            if (IsValidValue(val))
            {
                frame_material = val;
            }
        }
        public void SetCalculationMode(int val)
        {
            if (IsValidValue(val))
            {
                // The int is cast without a range check, so any value other than -1 is stored even
                // if it matches no CALCULATION_MODES member.
                calculation_mode = (CALCULATION_MODES)val;
            }
        }
        #endregion
        #region Setter Helpers
        private bool IsValidValue(double val)
        {
            // The comparison is exact: values such as -2 or -1.5 pass and are stored.
            return val != -1;
        }
        #endregion

        public BaseResult GetSelectedCoil()
        {
            // An empty list, a negative index or an index past the end all return null rather than
            // throwing.
            if (Results.Count == 0 || selected_coil < 0 || selected_coil >= Results.Count)
            {
                return null;
            }

            return Results[selected_coil];
        }

        public string GetSelectedCoilModel()
        {
            BaseResult selected = GetSelectedCoil();
            if (selected != null)
            {
                return selected.Geometry.model;
            }

            // Returns "" when GetSelectedCoil finds no valid selection.
            return "";
        }
    }
}
