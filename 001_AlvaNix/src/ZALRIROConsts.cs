using System.Collections.Generic;

namespace AlvaNix
{
    /// <summary>
    /// These are const, so their values are compiled into callers, and callers must be rebuilt
    /// after a change.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Whether the data manager keeps a local cache of the reference database.
        /// </summary>
        public const bool USE_DB_CACHE = false;

        /// <summary>
        /// The PED categories a unit can take under each governing law.
        /// </summary>
        public static readonly IReadOnlyDictionary<GoverningLaws, IEnumerable<PedCategory>> PED_CATEGORIES_BY_GOVERNING_LAW =
            new Dictionary<GoverningLaws, IEnumerable<PedCategory>>
            {
                { GoverningLaws.None, new[] { PedCategory.NotApplicable } },
                { GoverningLaws.Asme, new[] { PedCategory.NotApplicable } },
                { GoverningLaws.Ped, new[] { PedCategory.Art4_3, PedCategory.ClassI, PedCategory.ClassII, PedCategory.ClassIII, PedCategory.ClassIV } },
                { GoverningLaws.Ped | GoverningLaws.Asme, new[] { PedCategory.Art4_3, PedCategory.ClassI, PedCategory.ClassII, PedCategory.ClassIII, PedCategory.ClassIV } },
                { GoverningLaws.ItModuleD, new[] { PedCategory.Art4_3, PedCategory.ClassI, PedCategory.ClassII, PedCategory.ClassIII, PedCategory.ClassIV } },
            };

        public const GeometryType DEFAULT_GEOMETRY = GeometryType.P40;

        public const GeometryType DEFAULT_BIPHASE_GEOMETRY = GeometryType.P25;
        public const HeatExchangerCode DEFAULT_HE_TYPE = HeatExchangerCode.Ac;
        public const string UNDEFINED_WORKING_POSITION = "00000000";
        public const string DEFAULT_THERM_WORKING_POSITION = "01110111"; // vertical tubes
        public const string DEFAULT_THERM_VAP_WORKING_POSITION = "01250011"; // vertical tubes
        public const GoverningLaws DEFAULT_GOVERNING_LAW = GoverningLaws.Ped;
        public const DesignCode DEFAULT_DESIGN_CODE = DesignCode.ManufacturerStd;
        public const PedCategory DEFAULT_PED_CATEGORY = PedCategory.Art4_3;
        public const PedApplication DEFAULT_PED_APPLICATION = PedApplication.HVACorRefr;
        public const decimal PRICE_VARIATION_TOLERANCE = 0.05m;
        public const decimal EXTRA_FIXED_PRICE_FOR_HIGH_EFF_CIRCS = 60.0m;
        public const decimal EXTRA_VARIABLE_PRICE_FOR_HIGH_EFF_CIRCS = 30.0m;
        public const bool DEFAULT_USTAMP = false;

        public const double DEFAULT_MIN_ERP_EFFICIENCY = 68.0;

        public const double REC_SYS_AIR_INLET_TEMP_MIN_RANGE = 3.0;
        public const double TUBES_TEMP_MIN_RANGE = 3.0;
        public const double MIN_TEMP_SAFETY_MARGIN = -10.0;
        public const double MAX_TEMP_SAFETY_MARGIN = 10.0;

        /// <summary>
        /// Vapors should have a maximum occupancy pressure that is at least 1 kPa greater than their saturation pressure at the maximum occupancy temperature.
        /// Source: "B31.5-2018 Refrigeration Piping and Heat Transfer Components"
        /// </summary>
        public const double VAP_MAX_PRESS_SAFETY_MARGIN = 1.0;

        public const double SUPERHEATED_WATER_DEFAULT_MAX_PRESS = 10.0;
        /// <summary>
        /// DEFAULT_MIN_TEMP and DEFAULT_MAX_TEMP are both 0, so the default range has zero width.
        /// </summary>
        public const double DEFAULT_MIN_TEMP = 0.0;
        public const double DEFAULT_MAX_TEMP = 0.0;
        public const double DEFAULT_MAX_PRESSURE = 16.0;
        public const double DEFAULT_TEST_PRESSURE = 42.0;
        public const double DEFAULT_CAPILLAR_LENGTH = 750.0;
        public const double DEFAULT_EVAPORATING_TEMP = 6.0;
        public const double DEFAULT_SUPERHEATING = 5.0;
        public const double DEFAULT_SUBCOOLING = 5.0;
        public const TestingMethod DEFAULT_TESTING_METHOD = TestingMethod.PneumaticWithDryAir;
        public const double DEFAULT_CONNECTION_LENGTH = 150.0;
        public const double DEFAULT_VENT_POSITION = 40.0;
        public const int MAX_GAS_CIRCUITS_COUNT = 8;
        public const int MAX_CONNECTIONS_PER_HEADER = 3;
        public const double DEFAULT_GLYCOL_PERC_BY_MASS = 25.0;

        /// <summary>
        /// 1 atm is equal to 101.325 kPa
        /// </summary>
        public const double DEFAULT_WORK_PRESSURE_IN_KPA = 101.325;

        /// <summary>
        /// 67/100 = 0.67 and 150/100 = 1.5, written as percentage quotients and folded at compile
        /// time.
        /// </summary>
        public const double MIN_ERP_FLOW_RATE_RATIO = 67.0 / 100.0;
        public const double MAX_ERP_FLOW_RATE_RATIO = 150.0 / 100.0;
        public const double DEFAULT_FLOATING_POINT_THRESHOLD = 0.001;
        /// <summary>
        /// Metric and imperial minimums are separate values: 0.75 in is 19.05 mm, not the 20 mm
        /// below.
        /// </summary>
        public const double MIN_HEADER_DIAM_INCHES_FOR_CIRCS = 3.0 / 4.0;
        public const double MIN_HEADER_DIAM_MM_FOR_CIRCS = 20.0;
        public const int DEFAULT_NR_FINITE_VOLUME = 1; // Used in VBA excel module
        public const double LENGTH_TINNING_COST_EXTRA_COEFF = 1.3; // Extra coefficient used in tinning cost calculation to take into account the lengths of the headers
        public const double HEIGHT_TINNING_COST_EXTRA_COEFF = 2.0; // Extra coefficient used in tinning cost calculation to take into account the heights of the headers
        public const double SUPERHEATED_WATER_THRESHOLD_TEMP = 110.0; // Threshold temperature after which the water becomes a superheated liquid

        /// <summary>
        /// Limit in which the face velocity of the coils used on Reverse Condenser air driers becomes important
        /// </summary>
        public const double REV_COND_LIQUID_VEL_LIMIT = 4.0;

        /// <summary>
        /// Minimum face air velocity for all of the heat exchangers
        /// </summary>
        public const double MIN_FACE_AIR_VELOCITY = 1.0;

        /// <summary>
        /// The maximum velocity is 3.5 m/s (the same for Aluminium and copper tubes), Hot coils with out-of-limit velocity results are excluded from the results
        /// </summary>
        public const double MAX_FACE_AIR_VELOCITY_HOT = 3.5;

        /// <summary>
        /// The maximum velocity is 3 m/s (the same for Aluminium and copper tubes), Cold coils with out-of-limit velocity results are excluded from the results
        /// </summary>
        public const double MAX_FACE_AIR_VELOCITY_COLD = 3.0;

        /// <summary>
        /// Threshold for capacity aggregate calculation
        /// </summary>
        public const double SC_SH_REGRESSION_LIMIT = 60.0;

        public const double COVER_PLATE_FOLDER = 15.0;
        public const double MIN_COVER_PLATE_THK = 1.5;
        public const double MIN_DROP_ELIM_FRAME_THK = 1.5;
        public const double MINIMUM_GALVANIZED_FIN_PITCH = 4.0;

        #region Time

        /// <summary>
        /// Speed in meters per minute at which the machine operator should cut and place cover plates onto the coil
        /// </summary>
        public const double COVER_BOXES_SEALANT_APPLICATION_SPEED = 5.0;

        #endregion

        #region Tubes nesting/Core Support
        public const double DEFAULT_PATELETTAS_LENGTH = 20.0; // (mm) 
        public const double DEFAULT_RIVETER_DIAM = 40.0; // (mm) 
        public const double DEFAULT_EXPANSION_TOOL_DIAM = 40.0; // (mm) 
        public const double DEFAULT_VERTICAL_SUPP_EXTRA_DEPTH = 50.0; // (mm)
        public const double DEFAULT_VERTICAL_SUPP_VERT_FOLDERS_LEN = 30.0; // (mm)
        public const double DEFAULT_VERTICAL_SUPP_HORIZ_FOLDERS_LEN = 15.0; // (mm)
        public const double DEFAULT_FLOAT_VERTICAL_SUPP_HEIGHT = 80.0; // (mm)
        public const double DEFAULT_FLOAT_VERTICAL_SUPP_FOLDER = 40.0; // (mm)
        public const double DEFAULT_FLOAT_VERTICAL_SUPP_COUNTER_FOLDER = 15.0; // (mm)
        public const double DEFAULT_FLOAT_ANGULAR_HEIGHT = 40.0; // (mm)
        public const double DEFAULT_FLOAT_ANGULAR_FOLDER = 20.0; // (mm)
        public const double DEFAULT_INTERMEDIATE_TRAY_HEIGHT = 25.0; // (mm)
        public const double DEFAULT_HORIZONTAL_SUPP_HEIGHT = 25.0; // (mm)
        public const double DEFAULT_HORIZONTAL_SUPP_VERT_FOLDERS_LEN = 15.0; // (mm)
        public const double DEFAULT_HORIZONTAL_SUPP_HORIZ_FOLDERS_LEN = 15.0; // (mm)
        public const double DEFAULT_CORNER_STIFFENER_HEIGHT = 30.0; // (mm)
        public const double DEFAULT_CORNER_STIFFENER_LENGTH = 200.0; // (mm)
        public const double DEFAULT_CORNER_STIFFENER_PATELETTAS_LEN = 25.0; // (mm)
        #endregion

        #region Trays
        /// <summary>
        /// Height of the coil frame orthogonal to the air flow direction
        /// </summary>
        public const double DEFAULT_FLAT_TRAY_HEIGHT = 65.0; // (mm)

        /// <summary>
        /// Fret metal plate except the ones that are used to stabilize the refrigerant tubes
        /// </summary>
        public const double DEFAULT_FLAT_TRAY_EXTRA_LENGTH = 20.0; // (mm)

        /// <summary>
        /// Fret metal plate except the ones that are used to stabilize the refrigerant tubes
        /// </summary>
        public const double DEFAULT_FLAT_TRAY_EXTRA_HEIGHT = 10.0; // (mm)
        public const double FLAT_TRAY_ASM_EXTRA_TIME = 1800.0; // (s) Assembly extra time 30 minutes for matrix frame assembly

        public const double DEFAULT_SLOPEDTRAY_INTERNALTRAY_HEIGHT = 15.0;
        public const double DEFAULT_SLOPEDTRAY_OUTERTRAY_HEIGHT = 45.0;
        public const double DEFAULT_SLOPEDTRAY_OUTERTRAY_FOLDER = 12.0;
        public const double DEFAULT_SLOPEDTRAY_FINS_SUPPORT = 150.0;

        public const double DEFAULT_DUCT_TRAY_INTERNALTRAY_HEIGHT = 15.0;
        public const double DEFAULT_DUCT_TRAY_OUTERTRAY_HEIGHT = 45.0;
        public const double DEFAULT_DUCT_TRAY_OUTERTRAY_FOLDER = 12.0;
        public const double DEFAULT_DUCT_TRAY_FINS_SUPPORT = 150.0;

        public const double DEFAULT_CHEVRON_TRAY_HEIGHT = 150.0;
        public const double DEFAULT_CHEVRON_TRAY_BLADES_HEIGHT = 165.0;
        public const double DEFAULT_CHEVRON_TRAY_BLADES_PITCH = 60.0;
        public const double DEFAULT_CHEVRON_TRAY_FRAME_FOLDER = 30.0;
        public const double CHEVRON_BLADES_ASSEMBLY_TIME = 3 * 60.0; // (s) 3 minutes

        public const double DEFAULT_BLADES_FOR_ELIMIN_COMB = 9.0;
        public const double DEFAULT_DISTANCE_IN_HEIGHT_COMB = 1000.0;

        public const double DEFAULT_ELIMIN_FRAME_HEIGHT = 40.0;
        public const double DEFROST_RESISTORS_EXTRA_LENGTH = 5.0;

        #region Tooling

        /// <summary>
        /// These are text identifiers, so any match against them depends on exact case and spacing.
        /// </summary>
        public const string PRESS_FOR_PRICES = "ACME Fin Press";
        public const string AUTOMATIC_TUBE_EXPANDER_FOR_PRICES = "ACME Auto Tube Expander";
        public const string MANUAL_TUBE_EXPANDER_FOR_PRICES = "ACME Manual Tube Expander";
        public const string HAIRPINS_MAKER_FOR_PRICES = "ACME Hairpins Maker";
        public const string HAIRPINS_MAKER_CUTTER_FOR_PRICES = "ACME Hairpins Make&Cut";
        public const string MANUAL_TUBE_CUTTER_FOR_PRICES = "ACME Manual Tubes Cutter";
        public const string AUTOMATIC_TUBE_CUTTER_FOR_PRICES = "ACME Auto Tube Cutter";
        public const string PUNCHING_MACHINE_FOR_PRICES = "ACME Punching Machine";
        /// <summary>
        /// The trailing space is part of this value.
        /// </summary>
        public const string SHEAR_FOR_PRICES = "ACME Metal sheets Shear ";
        public const string BENDING_MACHINE_FOR_PRICES = "ACME Metal sheets bending";
        public const string HEADERS_DRILLING_FOR_PRICES = "ACME Headers Drilling";
        public const string PIPES_SAW_FOR_PRICES = "ACME Pipes Saw";
        public const string ELIMIN_BLADES_SAW_FOR_PRICES = "ACME Elimin Blades Saw";
        public const string LABOUR_FOR_PRICES = "ACME Labour only";
        public const string LEGS_MAKER_FOR_PRICES = "ACME Legs Maker";
        public const string ENDS_CLOSING_MACHINE_FOR_PRICES = "ACME Ends Closing Machine";
        public const string CORES_ASSEMBLY_DESK_FOR_PRICES = "ACME Cores Assembly Desk";
        public const string BUBBLE_PRESSURE_TEST_FOR_PRICES = "ACME Bubble Test";
        public const string HYDRAULIC_PRESSURE_TEST_FOR_PRICES = "ACME Hydro Test";
        public const string TECHNICAL_OFFICE_FOR_PRICES = "ACME Technical Office";
        public const string QUALITY_OFFICE_FOR_PRICES = "ACME Quality Office";
        public const string ADMIN_OFFICE_FOR_PRICES = "ACME Administration Office";
        public const string BACK_OFFICE_FOR_PRICES = "ACME Back Office";
        public const string HANDLING = "ACME Handling";
        public const string PACKING_TOOLS = "ACME Packing";
        public const string TUBES_SPOT_FACER_FOR_PRICES = "ACME Tubes Spot Facing";
        #endregion

        #region Test machines
        // Test Machines

        public const double MIN_CAPILLARS_LENGTH = 550;
        /// <summary>
        /// The range is 550 to 2400, and DEFAULT_CAPILLAR_LENGTH (750) lies inside it.
        /// </summary>
        public const double MAX_CAPILLARS_LENGTH = 2400;
        public const double MAX_AIR_TEST_PRESSURE = 29.0; // Max air test pressure
        public const double MAX_NITROGEN_TEST_PRESSURE = 50.0; // Max nitrogen test pressure

        public const double TEST_TANK_LENGTH = 9800.0;
        public const double TEST_TANK_HEIGHT = 2700.0;
        public const double TEST_TANK_DEPTH = 750.0;

        public const double STANDARD_TRUCK_MAX_LENGTH = 13600.0;
        public const double STANDARD_TRUCK_MAX_HEIGHT = 2600.0;
        public const double STANDARD_TRUCK_MAX_DEPTH = 2440.0;
        #endregion

        /// <summary>
        /// Declared inside the Trays region, which stays open around Tooling and Test machines and
        /// closes after this line.
        /// </summary>
        public const string GENERAL_COST = "ACME General Costs";
        #endregion

        #region Tolerances/Thresholds

        /// <summary>
        /// Capacity tolerances are fractions (0.05 default, 0.15 max), while temperature tolerances
        /// are plain values (0.35 default, 1.5 max).
        /// </summary>
        public const double DEFAULT_CAPACITY_TOLERANCE = 5.0 / 100.0;
        public const double DEFAULT_TEMPERATURE_TOLERANCE = 0.35;
        public const double MAX_CAPACITY_TOLERANCE = 15.0 / 100.0;
        public const double MAX_TEMPERATURE_TOLERANCE = 1.5;

        #endregion

        #region Others constants
        public const double HANDLING_TIME = 0.1; // Handling time coefficient K

        /// <summary>
        /// Codes are strings, not numbers, so the leading zeros are significant in any comparison.
        /// </summary>
        public const string HEAT_EXCHANGER = "0990030000001";
        public const string COATING = "0990030000002";
        public const string FLUIDS_FOR_PRESSURE_TESTING = "2990030000002";
        public const string NITROGEN_STOCK_CODE = "2990030000001";

        /// <summary>
        /// At 293.15 K, R·T = 0.297 × 293.15 ≈ 87.07 kJ/kg. By the ideal gas law, m = p·V / (R·T).
        /// </summary>
        public const double NITROGEN_GAS_CONST = 0.297; // N2 gas constant in kJ/(kg.K)
        public const double TEST_TEMPERATURE_K = 293.15; // Fixed 20°C absolute temperature

        public const string STAINLESS_NAMEPLATE = "0990030000007";
        public const string EXTRA = "0990030000020"; // Extra hours worked
        public const double TRANSPORT_FOR_COAT_PICKL = 120.0; // Transport time constant in seconds for coating and pickling
        #endregion
    }
}
