/*
 * Declares the shared enumerations for calculation modes, coil types, error and warning codes,
 * frame materials, and function and setting kinds, together with the static Constants class of
 * limits and allowed values. The static initializer fills Constants.cfg once from a JSON file
 * beside the assembly and falls back to a default TenantConfig when the file is absent. Numeric
 * enum values matter wherever codes are cast from integers, as CompactItem does with the result of
 * checkModel, so changing a value changes how an existing code is read.
 */
namespace BradeRio
{
    /// <summary>
    /// These are explicit values 0 to 2; CompactInputMapper sets COMPACT on the inputs it maps.
    /// </summary>
    public enum CALCULATION_MODES
    {
        NORMAL = 0,
        AVS = 1,
        COMPACT = 2
    }

    public enum CALCULATION_MODES_BY
    {
        NONE = 0,
        WATER_TEMP = 1,
        WATER_FLOW = 2,
        AIR_TEMP = 3
    }

    /// <summary>
    /// WATER_HEATER and WATER_COOLER take the implicit values 0 and 1. UNKNOWN is -1 and is what
    /// CompactItem reports when it has no model parts.
    /// </summary>
    public enum COIL_TYPES
    {
        WATER_HEATER, WATER_COOLER,
        UNKNOWN = -1
    }

    public enum COLLECTOR_TABLES
    {
        Coils3, Coils4
    }

    /// <summary>
    /// NO_ERRORS is 0, so a default-initialized ERRORS value reads as success. Casting an integer
    /// outside the listed values to this type does not throw; it just yields an unnamed value.
    /// </summary>
    public enum ERRORS
    {
        UNKNOWN_ERROR = -1,
        NO_ERRORS = 0,
        BAD_JSON_INPUT = 1,

        WATER_VELOCITY_TOO_HIGH = 2,
        WATER_VELOCITY_TOO_LOW = 3,
        TOO_LOW_PRESSURE_DROP = 4,
        TOO_HIGH_PRESSURE_DROP = 5,
        /// <summary>
        /// This code sits with the pressure-drop codes by meaning, though its value 16 is out of
        /// sequence with them.
        /// </summary>
        TOO_LOW_WATER_PRESSURE_DROP = 16,

        DATABASE_NOT_FOUND = 7,
        DLL_FILE_NOT_FOUND = 8,
        CLASS_NOT_FOUND = 9,
        METHOD_NOT_FOUND_FOR_DB = 10,
        METHOD_NOT_FOUND_FOR_EXECUTION = 11,

        INPUT_DIRECTORY_IS_INVALID = 12,
        FAILED_TO_LOAD_COIL_SETTINGS = 13,
        FAILED_TO_PREPARE_EXCEL_TEMPLATE = 14,
        /// <summary>
        /// CompactInputMapper.Map returns this when the model is not in the compact list or its
        /// coil type cannot be resolved.
        /// </summary>
        INVALID_COMPACT_COIL_CODE = 15,

        // 200 - 299 INCORRECT TAGS

        ACTION_NOT_FOUND = 200,

        MISSING_AIR_FLOW_RATE_TAG = 204,
        MISSING_AIR_SUPPLY_TEMPERATURE_TAG = 205,
        MISSING_SUPPLY_HUMIDITY_TAG = 206,
        MISSING_SUPPLY_WATER_TEMPERATURE_FLAG = 207,
        MISSING_INNER_HEIGHT = 210,

        MISSING_DESIRED_WATER_TEMPERATURE_AND_FLOW_RATE = 211,
        MISSING_DESIRED_AIR_TEMPERATURE_AND_CAPACITY = 221,

        MISSING_LENGTH_TAG = 222,
        MISSING_LENGTH_VALUE = 223,
        MISSING_HEIGHT_TAG = 224,
        MISSING_HEIGHT_VALUE = 225,

        INCORRECT_MODEL_FORMAT = 226,


        // 300 - 399 INCORRECT VALUES

        // incorrect required corrections
        INCORRECT_ROWS = 301,
        INCORRECT_FIN_PITCH = 302,
        INCORRECT_FLOWCYCLES = 303,
        INCORRECT_AIR_FLOW_RATE = 304,
        INCORRECT_SUPPLY_AIR_TEMPERATURE_1 = 305,
        INCORRECT_SUPPLY_HUMIDITY = 306,
        INCORRECT_SUPPLY_WATER_TEMPERATURE_1 = 307,
        INCORRECT_REQUESTED_WATER_TEMPERATURE = 308,
        INCORRECT_GLYCOL_CONCENTRATION = 309,

        // incorrect optional corrections

        INCORRECT_MAX_AIR_TEMP_DEVIATION_PLUS = 311,
        INCORRECT_MAX_AIR_TEMP_DEVIATION_MINUS = 312,
        INCORRECT_MAX_WATER_DEVIATION_CELCIUS = 313,
        INCORRECT_MAX_WATER_FLOW_VELOCITY = 314,
        INCORRECT_MAX_AIR_FLOW_VELOCITY = 315,

        // incorrect additional WH corrections

        INCORRECT_WATER_VOLUME_TYPE = 317,
        INCORRECT_DESIRED_WATER_VOLUME = 318,

        // incorrect additional WC corrections

        INCORRECT_REQUESTED_AIR_TEMPERATURE = 319,
        INCORRECT_DESIRED_CAPACITY = 320,

        // two tags are given instead of one

        INPUT_ONLY_DESIRED_CAPACITY_OR_AIR_TEMPERATURE = 321,
        INPUT_ONLY_INNER_OR_OUTTER_LENGTH = 322,
        INPUT_ONLY_INNER_OR_OUTTER_HEIGHT = 323,

        // incorrect geometry parameters error codes
        INCORRECT_LENGTH = 324,
        INCORRECT_HEIGHT = 325,

        INCORRECT_MODEL = 326,

        INCORRECT_WATER_CAPACITIES_1 = 327,
        INCORRECT_WATER_CAPACITIES_2 = 328,

        INCORRECT_SUPPLY_WATER_TEMPERATURE_2 = 330,

        INCORRECT_WATER_STEP = 331,
        INCORRECT_DISPLAY_PERCENTAGE = 332,
        INCORRECT_PLATE_THICKNESS = 333,

        INCORRECT_SUPPLY_WATER_TEMPERATURE_3 = 334,
        INCORRECT_SUPPLY_AIR_TEMPERATURE_2 = 335,

        INCORRECT_FRAME_MATERIAL = 336,

        // incorrect additional Water Cooler corrections

        WC_INCORRECT_SUPPLY_AIR_TEMPERATURE = 337,
        WC_INCORRECT_SUPPLY_WATER_TEMPERATURE = 338,
        WC_INCORRECT_DESIRED_WATER_TEMPERATURE = 339,
        WC_INCORRECT_DESIRED_AIR_TEMPERATURE = 340,
        WC_TOO_LOW_USED_WATER_MASS = 341,
        WC_INCORRECT_DESIRED_WATER_MUST_BE_LOWER_THEN_AIR = 342,

        INCORRECT_SUPPLY_WATER_TEMPERATURE_4 = 343,
        INCORRECT_SUPPLY_WATER_TEMPERATURE_5 = 344,
        LAMINAR_FLOW = 345,


        // incorrect required model tags
        INCORRECT_MODEL_LENGTH = 400,
        INCORRECT_MODEL_HEIGHT = 401,
        INCORRECT_MODEL_WIDTH = 402,
        INCORRECT_MODEL_ROWS = 403,
        INCORRECT_MODEL_TUBES = 404,
        INCORRECT_MODEL_FIN_PITCH = 405,
        INCORRECT_MODEL_FLOWCYCLES = 406,
        INCORRECT_MODEL_COLLECTOR_CONNECTION = 407,
        INCORRECT_MODEL_AIR_REMOVAL_CONNECTION = 408,
        INCORRECT_MODEL_DN_CONNECTION = 409,
        INCORRECT_MODEL_COIL_TYPE = 410,
        INCORRECT_MODEL_COLLECTOR_CONNECTION_FOR_1CYCLE = 411,

        // 1000 and onwards are warnings

        // warnings about pressure drop
        WARNING_AIR_PRESSURE_DROP_HIGHER_THEN_DESIRED = 1000,
        /// <summary>
        /// These warning values match the WARNINGS entries 1000, 1001, 1002, 1005, 1007 and 1008,
        /// so a warning converts between the two enums by number.
        /// </summary>
        WARNING_AIR_VELOCITY_HIGHER_THEN_DESIRED = 1001,

        WARNING_WATER_PRESSURE_DROP_HIGHER_THEN_DESIRED = 1002,
        WARNING_WATER_VELOCITY_HIGHER_THEN_DESIRED = 1003,

        WARNING_WATER_TEMP_HIGHER_OR_LOWER_THEN_DESIRED = 1004,

        // warnings for AVS
        WARNING_DESIRED_AIR_TEMPERATURE_NOT_REACHED = 1005,
        WARNING_DESIRED_WATER_TEMPERATURE_NOT_REACHED = 1006,
        WARNING_CAPACITY_GREATER_THEN_DESIRED = 1007,

        // warnings for Normal
        WARNING_CANNOT_REACH_DESIRED_CAPACITY = 1008,

        // 2000 and onwards are special cases

        INCORRECT_COIL_TYPE = 2000,
        INCORRECT_COLLECTOR_TYPE = 2001,
        INCORRECT_AIR_REMOVAL_CONNECTION_TYPE = 2002,

        INCORRECT_MIN_FIN_PITCH = 2003,
        INCORRECT_AIR_PRESSURE_DROP = 2004,
        INCORRECT_WATER_PRESSURE_DROP = 2005,

        INCORRECT_GLYCOL_TYPE = 2006,
        WC_CALCULATING_BY_CAPACITY_DISABLED = 2007,



        INCORRECT_REZERVE = 2008
    }

    public enum FRAME_MATERIAL_TYPES
    {
        /// <summary>
        /// UNKNOWN is -1, outside the 0 and 1 of the two materials.
        /// </summary>
        UNKNOWN = -1,
        ZYNC = 0,
        ALUZYNC = 1
    }

    public enum FUNCTION_TYPES
    {
        /// <summary>
        /// The implicit values run from 0 for READ to 7 for NOTIFY_STATE_CHANGE.
        /// </summary>
        READ, WRITE, CLEAR, LOGIN, LOGOUT, TRANSLATE, ASSIGN_EVENTS, NOTIFY_STATE_CHANGE
    }

    /// <summary>
    /// This enum is internal to this assembly. The two defaults use 0 and 1, while the heater
    /// variants sit at 1000 and 2000.
    /// </summary>
    internal enum SETTING_TYPES
    {
        WATER_HEATER_DEFAULT = 0,
        WATER_COOLER_DEFAULT = 1,
        WATER_HEATER_AVS = 1000,
        WATER_HEATER_MANUAL = 2000
    }

    /// <summary>
    /// Warning codes of the heater validator; the values are the ERRORS warning codes the cooler
    /// validator adds as numbers.
    /// </summary>
    public enum WARNINGS
    {
        MAX_AIR_PRESSURE_DROP_REACHED = 1000,
        MAX_INLET_AIR_VELOCITY_REACHED = 1001,
        MAX_WATER_PRESSURE_DROP_REACHED = 1002,
        LESS_OUTLET_AIR_TEMPERATURE_THAN_REQUESTED = 1005,
        MORE_CAPACITY_THAN_DESIRED = 1007,
        LESS_CAPACITY_THAN_DESIRED = 1008
    }

    /// <summary>
    /// Geometry and input limits (mm, m³/h) and the settings (cfg) of the services.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Loaded from tenant_config.json beside the assembly; without that file the defaults stay
        /// and cfg_loaded is false.
        /// </summary>
        public static TenantConfig cfg = LoadConfig();

        /// <summary>
        /// As a const, it is fixed at compile time and available to LoadConfig wherever it is
        /// declared relative to cfg.
        /// </summary>
        public const string CONFIG_FILE = "tenant_config.json";

        /// <summary>
        /// Runs once, in the type initializer of Constants, before cfg is first used. An exception
        /// thrown here, such as a JsonReaderException from malformed JSON, surfaces as a
        /// TypeInitializationException when cfg or the static readonly arrays are accessed.
        /// </summary>
        private static TenantConfig LoadConfig()
        {
            // Assembly.Location gives the loaded assembly file, so the config is looked up in that
            // directory rather than the process's current directory.
            string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Constants).Assembly.Location), CONFIG_FILE);
            if (!System.IO.File.Exists(path))
            {
                return new TenantConfig();
            }
            TenantConfig config = Newtonsoft.Json.JsonConvert.DeserializeObject<TenantConfig>(System.IO.File.ReadAllText(path));
            // This is set after deserializing, so any cfg_loaded value in the file itself is
            // overwritten with true.
            config.cfg_loaded = true;
            return config;
        }

        public const int EXTRA_LENGTH = 35;

        public const int MIN_ROWS = 1;
        public const int MAX_ROWS = 12;
        public const int MIN_FLOWCYCLES = 1;
        public const int MAX_FLOWCYCLES = 140;

        /// <summary>
        /// Each outer height limit is the matching inner limit plus 3: 200 gives 203, and 1500
        /// gives 1503.
        /// </summary>
        public const int MIN_INNER_HEIGHT = 200;
        public const int MAX_INNER_HEIGHT = 1500;
        public const int MIN_OUTTER_HEIGHT = 203;
        public const int MAX_OUTTER_HEIGHT = 1503;
        public const int MIN_INNER_LENGTH = 200;
        public const int MAX_OUTTER_LENGTH = 3000;

        public const double MIN_AIR_FLOW_RATE = 100;

        /// <summary>
        /// CompactItemManager.GetCurrentlySelectedItemModel returns this when no item is selected.
        /// </summary>
        public const string EMPTY_MODEL_STRING = "";

        /// <summary>
        /// These are the four allowed plate thicknesses. Readonly fixes only the array reference,
        /// so the elements themselves can still be reassigned.
        /// </summary>
        public static readonly double[] ALLOWED_PLATE_THICKNESS = new double[] { 0.1, 0.12, 0.15, 0.2 };

        /// <summary>
        /// Heater pitches run from 1.8 to 6 in steps of 0.1, giving 43 values. A pitch built as
        /// finpitchx10 / 10.0, such as 23 / 10.0, gives the same double as the literal 2.3 here.
        /// </summary>
        public static readonly double[] ALLOWED_FIN_PITCH_WH = new double[] { 1.8, 1.9, 2, 2.1, 2.2, 2.3, 2.4, 2.5, 2.6, 2.7, 2.8, 2.9, 3, 3.1, 3.2, 3.3, 3.4, 3.5, 3.6, 3.7, 3.8, 3.9, 4, 4.1, 4.2, 4.3, 4.4, 4.5, 4.6, 4.7, 4.8, 4.9, 5, 5.1, 5.2, 5.3, 5.4, 5.5, 5.6, 5.7, 5.8, 5.9, 6 };

        /// <summary>
        /// Cooler pitches start higher, at 2, and run to 6 in steps of 0.1, giving 41 values.
        /// </summary>
        public static readonly double[] ALLOWED_FIN_PITCH_WC = new double[] { 2, 2.1, 2.2, 2.3, 2.4, 2.5, 2.6, 2.7, 2.8, 2.9, 3, 3.1, 3.2, 3.3, 3.4, 3.5, 3.6, 3.7, 3.8, 3.9, 4, 4.1, 4.2, 4.3, 4.4, 4.5, 4.6, 4.7, 4.8, 4.9, 5, 5.1, 5.2, 5.3, 5.4, 5.5, 5.6, 5.7, 5.8, 5.9, 6 };
    }
}
