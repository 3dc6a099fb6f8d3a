namespace BradeRio
{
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
    /// WATER_HEATER is 0 and WATER_COOLER is 1 by position; inserting a member before them changes
    /// those numbers.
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
    /// Values are reported to callers as numbers, so existing values must not be renumbered. Ranges
    /// mark the kind: 200 to 299 are missing or wrong tags, 300 to 399 wrong values, 400 to 411
    /// wrong model tags, 1000 onward warnings rather than failures, and 2000 onward special cases.
    /// Not every slot is used, and TOO_LOW_WATER_PRESSURE_DROP takes 16 outside its group, so a new
    /// member needs an explicit, unused value.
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
        /// Listed beside the pressure checks but numbered after INVALID_COMPACT_COIL_CODE, so 16 is
        /// taken.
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
        INCORRECT_MODEL_TYPE = 410,
        INCORRECT_MODEL_COLLECTOR_CONNECTION_FOR_1CYCLE = 411,

        // 1000 and onwards are warnings

        // warnings about pressure drop
        WARNING_AIR_PRESSURE_DROP_HIGHER_THEN_DESIRED = 1000,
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
        UNKNOWN = -1,
        ZYNC = 0,
        ALUZYNC = 1
    }

    public enum FUNCTION_TYPES
    {
        READ, WRITE, CLEAR, LOGIN, LOGOUT, TRANSLATE, ASSIGN_EVENTS, NOTIFY_STATE_CHANGE
    }

    /// <summary>
    /// The setting kinds are spaced as 0, 1, 1000 and 2000, so they are not consecutive and cannot
    /// be used as array indexes.
    /// </summary>
    internal enum SETTING_TYPES
    {
        WATER_HEATER_DEFAULT = 0,
        WATER_COOLER_DEFAULT = 1,
        WATER_HEATER_AVS = 1000,
        WATER_HEATER_MANUAL = 2000
    }
}
