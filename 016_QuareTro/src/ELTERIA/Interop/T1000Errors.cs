/*
 * Defines a fixed catalogue of error codes, each a string key paired with a numeric ID under
 * matching constant names. IDs are grouped by thousands: 1 to 6 for generic order and customer
 * errors, 1001 upward for heat exchangers, 2001 for fins, 3001 for tubes, 4001 for the frame, 5001
 * for headers, 6001 for gas circuits and 9001 for the thermal engine, with 0 for an unknown error.
 * Nothing here maps a key to its ID, so the pairing rests only on the names.
 */
namespace ELTERIA.Interop
{
	/// <summary>
	/// Every member is a const, so its value is copied into each assembly that references it when
	/// that assembly is compiled. Changing a value therefore takes effect only after those
	/// assemblies are rebuilt too. No two IDs in the class are equal, and no two string keys are
	/// equal. A new error needs both a key and an ID, with the ID taken as the next free number in
	/// its block.
	/// </summary>
	public static class T1000Errors
	{
		#region Very generic errors

		/// <summary>
		/// Generic errors use IDs 1 to 6, below every category block. Only UNKNOWN_ID sits lower,
		/// at 0.
		/// </summary>
		public const string ELTERIA_CUSTOMER_NOT_FOUND = "CustomerNotFound";
		public const int ELTERIA_CUSTOMER_NOT_FOUND_ID = 1;

		public const string ELTERIA_PROJECT_MODIFIED_EXTERNALLY = "ProjectModifiedExternally";
		public const int ELTERIA_PROJECT_MODIFIED_EXTERNALLY_ID = 2;

		public const string ELTERIA_EXPIRED_CUSTOMER = "ExpiredCustomer";
		public const int ELTERIA_EXPIRED_CUSTOMER_ID = 3;

		public const string ELTERIA_INVALID_CUSTOMER_CERTIFICATE = "InvalidCustomerCertificate";
		public const int ELTERIA_INVALID_CUSTOMER_CERTIFICATE_ID = 4;

		/// <summary>
		/// The string key does not always repeat the constant name: here HE_ORDER_ID_LESS_THAN
		/// carries "OrderLineIDLessThanHeMin". Code that matches on the string must use the key as
		/// written, not a form built from the constant name.
		/// </summary>
		public const string ELTERIA_HE_ORDER_ID_LESS_THAN = "OrderLineIDLessThanHeMin";
		public const int ELTERIA_HE_ORDER_ID_LESS_THAN_ID = 5;

		/// <summary>
		/// Counterpart of the entry above, with the same name pattern and a different string key
		/// and ID.
		/// </summary>
		public const string ELTERIA_LOOSE_ITEM_ORDER_ID_LESS_THAN = "OrderLineIDLessThanLooseItemsMin";
		public const int ELTERIA_LOOSE_ITEM_ORDER_ID_LESS_THAN_ID = 6;

		#endregion

		#region HeatExchanger Errors 

		/// <summary>
		/// Heat exchanger errors run from 1001 to 1018 with no gaps, so the next free ID in this
		/// block is 1019.
		/// </summary>
		public const string HE_BARE_TUBES_INVALID_SIGN = "InconsistentSignForBareTubes";
		public const int HE_BARE_TUBES_INVALID_SIGN_ID = 1001;

		public const string HE_INVALID_BATCH_COUNT = "InvalidBatchCount";
		public const int HE_INVALID_BATCH_COUNT_ID = 1002;

		/// <summary>
		/// The key "InvalidTubesPerRowCount" is more specific than the name HE_INVALID_TUBES_COUNT,
		/// and it is the key that callers see.
		/// </summary>
		public const string HE_INVALID_TUBES_COUNT = "InvalidTubesPerRowCount";
		public const int HE_INVALID_TUBES_COUNT_ID = 1003;

		public const string HE_INVALID_ROWS_COUNT = "InvalidRowsCount";
		public const int HE_INVALID_ROWS_COUNT_ID = 1004;

		public const string HE_INVALID_CIRCUITS_COUNT = "InvalidCircuitsCount";
		public const int HE_INVALID_CIRCUITS_COUNT_ID = 1005;

		public const string HE_INVALID_SIGN = "InvalidSign";
		public const int HE_INVALID_SIGN_ID = 1006;

		public const string HE_INVALID_GEOMETRY = "InvalidGeometry";
		public const int HE_INVALID_GEOMETRY_ID = 1007;

		public const string HE_INVALID_TYPE = "InvalidHeatExchangerType";
		public const int HE_INVALID_TYPE_ID = 1008;

		/// <summary>
		/// The name says "invalid" while the key says "ReferenceMissing". The constant name and the
		/// string key are separate values, and either can be changed alone.
		/// </summary>
		public const string HE_INVALID_REFERENCE = "ReferenceMissing";
		public const int HE_INVALID_REFERENCE_ID = 1009;

		public const string HE_CONNECTED_TO_ITSELF = "HeatExchangerConnectedToItself";
		public const int HE_CONNECTED_TO_ITSELF_ID = 1010;

		public const string HE_NOT_IN_RECOVERY_SYSTEM = "HeatExchangerNotInRecoverySystem";
		public const int HE_NOT_IN_RECOVERY_SYSTEM_ID = 1011;

		public const string HE_NOT_SUPPLY_OR_EXHAUST = "HeatExchangerNotSupplyOrExhaust";
		public const int HE_NOT_SUPPLY_OR_EXHAUST_ID = 1012;

		public const string HE_INVALID_CIRCUIT = "InvalidCircuit";
		public const int HE_INVALID_CIRCUIT_ID = 1013;

		public const string HE_BILL_OF_MATERIALS_ERROR = "BillOfMaterialError";
		public const int HE_BILL_OF_MATERIALS_ERROR_ID = 1014;

        /// <summary>
        /// This entry and the rest of the block use a different indentation from the lines above.
        /// The values follow the same 1001-based numbering.
        /// </summary>
        public const string HE_WORKING_POSITION_NOT_FOUND = "WorkingPositionNotFound";
        public const int HE_WORKING_POSITION_NOT_FOUND_ID = 1015;

        public const string HE_INVALID_TESTING_METHOD = "InvalidTestingMethod";
        public const int HE_INVALID_TESTING_METHOD_ID = 1016;

        public const string HE_INVALID_POLYMERIC_COATING = "InvalidPolymericCoating";
        public const int HE_INVALID_POLYMERIC_COATING_ID = 1017;

        public const string HE_INVALID_METALLIC_COATING = "InvalidMetallicCoating";
        public const int HE_INVALID_METALLIC_COATING_ID = 1018;

        #endregion

        #region Fins Errors 

        /// <summary>
        /// Fins errors take the 2001 to 2004 range.
        /// </summary>
        public const string FINS_INVALID_MATERIAL = "InvalidFinsMaterial";
		public const int FINS_INVALID_MATERIAL_ID = 2001;

		public const string FINS_INVALID_PITCH = "InvalidFinsPitch";
		/// <summary>
		/// The numeric partner of FINS_INVALID_PITCH is named FINS_INVALID_PITCH_ID_ID, so code
		/// that refers to this ID must use that exact name.
		/// </summary>
		public const int FINS_INVALID_PITCH_ID_ID = 2002;

		public const string FINS_INVALID_THICKNESS = "InvalidFinsThickness";
		public const int FINS_INVALID_THICKNESS_ID = 2003;

		public const string FINS_NOT_FOUND = "NoFinsFound";
		public const int FINS_NOT_FOUND_ID = 2004;

		#endregion

		#region Tubes Errors 

		/// <summary>
		/// Tubes errors take the 3001 to 3004 range.
		/// </summary>
		public const string TUBES_INVALID_MATERIAL = "InvalidTubesMaterial";
		public const int TUBES_INVALID_MATERIAL_ID = 3001;

		public const string TUBES_INVALID_THICKNESS = "InvalidTubesThickness";
		public const int TUBES_INVALID_THICKNESS_ID = 3002;

		public const string TUBES_NOT_FOUND = "NoTubesFound";
		public const int TUBES_NOT_FOUND_ID = 3003;

		/// <summary>
		/// The key reports a missing norm ("NoTubeNormFound") while the constant name says
		/// "invalid".
		/// </summary>
		public const string TUBES_INVALID_NORM = "NoTubeNormFound";
		public const int TUBES_INVALID_NORM_ID = 3004;

		#endregion

		#region Frame Errors

		/// <summary>
		/// Frame errors form the largest block, 4001 to 4022 without gaps. Material errors and
		/// not-found errors for the frame parts are mixed in one sequence.
		/// </summary>
		public const string FRAME_PLATES_NOT_FOUND = "NoPlatesFound";
		public const int FRAME_PLATES_NOT_FOUND_ID = 4001;

		public const string FRAME_SHOULDERS_NOT_FOUND = "NoShouldersFound";
		public const int FRAME_SHOULDERS_NOT_FOUND_ID = 4002;

		public const string FRAME_INVALID_COVER_SHEET = "InvalidCoverSheetCode";
		public const int FRAME_INVALID_COVER_SHEET_ID = 4003;

		public const string FRAME_INVALID_FINNED_LENGTH = "InvalidFinnedLength";
		public const int FRAME_INVALID_FINNED_LENGTH_ID = 4004;

		public const string FRAME_INVALID_DEPTH = "InvalidFrameDepth";
		public const int FRAME_INVALID_DEPTH_ID = 4005;

		public const string FRAME_INVALID_MATERIAL = "InvalidFrameMaterial";
		public const int FRAME_INVALID_MATERIAL_ID = 4006;

		public const string FRAME_INVALID_THICKNESS = "InvalidFrameThickess";
		public const int FRAME_INVALID_THICKNESS_ID = 4007;

		public const string FRAME_INVALID_NORM = "NoFrameNormFound";
		public const int FRAME_INVALID_NORM_ID = 4008;

		public const string FRAME_INVALID_DRIP_TRAY_MATERIAL = "InvalidDripTrayMaterial";
		public const int FRAME_INVALID_DRIP_TRAY_MATERIAL_ID = 4009;

		public const string FRAME_INVALID_SUPPORT_MATERIAL = "InvalidSupportMaterial";
		public const int FRAME_INVALID_SUPPORT_MATERIAL_ID = 4010;

		public const string FRAME_INVALID_COVER_BOX_MATERIAL = "InvalidCoverBoxMaterial";
		public const int FRAME_INVALID_COVER_BOX_MATERIAL_ID = 4011;

		public const string FRAME_INVALID_COVER_PLATE_MATERIAL = "InvalidCoverPlateMaterial";
		public const int FRAME_INVALID_COVER_PLATE_MATERIAL_ID = 4012;

		public const string FRAME_INVALID_DROP_ELIM_MATERIAL = "InvalidDropElimMaterial";
		public const int FRAME_INVALID_DROP_ELIM_MATERIAL_ID = 4013;

		public const string FRAME_INVALID_DROP_ELIM_BLADES_MATERIAL = "InvalidDropElimBladesMaterial";
		public const int FRAME_INVALID_DROP_ELIM_BLADES_MATERIAL_ID = 4014;

		/// <summary>
		/// From here to the end of the block, each key reports a frame part that was not found. The
		/// material errors for the same parts sit just above.
		/// </summary>
		public const string FRAME_DRIP_TRAY_NOT_FOUND = "DripTrayNotFound";
		public const int FRAME_DRIP_TRAY_NOT_FOUND_ID = 4015;

		public const string FRAME_DROP_ELIM_NOT_FOUND = "DropEliminatorNotFound";
		public const int FRAME_DROP_ELIM_NOT_FOUND_ID = 4016;

		public const string FRAME_COVER_PLATE_NOT_FOUND = "CoverPlateNotFound";
		public const int FRAME_COVER_PLATE_NOT_FOUND_ID = 4017;

		public const string FRAME_COVER_BOX_NOT_FOUND = "CoverBoxNotFound";
		public const int FRAME_COVER_BOX_NOT_FOUND_ID = 4018;

		public const string FRAME_VERTICAL_SUPPORT_NOT_FOUND = "VerticalSupportNotFound";
		public const int FRAME_VERTICAL_SUPPORT_NOT_FOUND_ID = 4019;

		public const string FRAME_HORIZONTAL_SUPPORT_NOT_FOUND = "HorizontalSupportNotFound";
		public const int FRAME_HORIZONTAL_SUPPORT_NOT_FOUND_ID = 4020;

		public const string FRAME_INTERMEDIATE_TRAY_NOT_FOUND = "IntermediateTrayNotFound";
		public const int FRAME_INTERMEDIATE_TRAY_NOT_FOUND_ID = 4021;

		public const string FRAME_CORNER_STIFFENER_NOT_FOUND = "CornerStiffenerNotFound";
		public const int FRAME_CORNER_STIFFENER_NOT_FOUND_ID = 4022;



		#endregion

		#region Header Errors 

		/// <summary>
		/// Header errors take the 5001 to 5015 range.
		/// </summary>
		public const string HEADER_INVALID_MATERIAL = "InvalidHeaderMaterial";
		public const int HEADER_INVALID_MATERIAL_ID = 5001;

		public const string HEADER_INVALID_THICKNESS = "InvalidHeaderThickness";
		public const int HEADER_INVALID_THICKNESS_ID = 5002;

		/// <summary>
		/// Here the string constant itself ends in _ID and holds the key "InvalidConnEndCode". Its
		/// number is the separate HEADER_INVALID_CONN_END_ID_ID, 5003.
		/// </summary>
		public const string HEADER_INVALID_CONN_END_ID = "InvalidConnEndCode";
		public const int HEADER_INVALID_CONN_END_ID_ID = 5003;

		public const string HEADER_INVALID_INLETS_COUNT = "InvalidInletsCount";
		public const int HEADER_INVALID_INLETS_COUNT_ID = 5004;

		public const string HEADER_INVALID_INLETS_OD = "InvalidInletsOD";
		public const int HEADER_INVALID_INLETS_OD_ID = 5005;

		public const string HEADER_INVALID_OUTLETS_COUNT = "InvalidOutletsCount";
		public const int HEADER_INVALID_OUTLETS_COUNT_ID = 5006;

		public const string HEADER_INVALID_OUTLETS_OD = "InvalidOutletsOD";
		public const int HEADER_INVALID_OUTLETS_OD_ID = 5007;

		/// <summary>
		/// The constant is named as an invalid flange, while its key reports that no inlet counter
		/// flange was found. The outlet entries below use the same pattern.
		/// </summary>
		public const string HEADER_INVALID_INLET_COUNTER_FLANGE = "NoInletCounterFlangeFound";
		public const int HEADER_INVALID_INLET_COUNTER_FLANGE_ID = 5008;

		public const string HEADER_INVALID_INLET_NORM = "NoInletHeaderNormFound";
		public const int HEADER_INVALID_INLET_NORM_ID = 5009;

		public const string HEADER_INVALID_OUTLET_COUNTER_FLANGE = "NoOutletCounterFlangeFound";
		public const int HEADER_INVALID_OUTLET_COUNTER_FLANGE_ID = 5010;

		public const string HEADER_INVALID_OUTLET_NORM = "NoOutletNormFound";
		public const int HEADER_INVALID_OUTLET_NORM_ID = 5011;

		public const string HEADER_NOT_FOUND = "NoHeaderFound";
		public const int HEADER_NOT_FOUND_ID = 5012;

		public const string HEADER_CONNECTION_NOT_FOUND = "NoConnectionsFound";
		public const int HEADER_CONNECTION_NOT_FOUND_ID = 5013;

		/// <summary>
		/// The names spell INVALD, and the keys read "InvalidConnectionEnd...". Anything referring
		/// to these entries must use the constant names exactly as declared.
		/// </summary>
		public const string HEADER_INVALD_CONN_END_MATERIAL = "InvalidConnectionEndMaterial";
		public const int HEADER_INVALD_CONN_END_MATERIAL_ID = 5014;

		public const string HEADER_INVALD_CONN_END_NORM = "InvalidConnectionEndNorm";
		public const int HEADER_INVALD_CONN_END_NORM_ID = 5015;


		#endregion

		#region Gas Circuits Errors

		/// <summary>
		/// Gas circuit errors take the 6001 to 6004 range. The key "InvalidGasCircuitsCount"
		/// differs from the heat exchanger's "InvalidCircuitsCount" at 1005.
		/// </summary>
		public const string GAS_INVALID_DISTRIB_HOLES_COUNT = "InvalidDistribHolesCount";
		public const int GAS_INVALID_DISTRIB_HOLES_COUNT_ID = 6001;

		public const string GAS_INVALID_CIRCUITS_COUNT = "InvalidGasCircuitsCount";
		public const int GAS_INVALID_CIRCUITS_COUNT_ID = 6002;

		public const string GAS_NO_CAPILLARS_FOUND = "NoCapillarsFound";
		public const int GAS_NO_CAPILLARS_FOUND_ID = 6003;

		public const string GAS_NO_DISTRIBUTOR_FOUND = "NoDistributorFound";
		public const int GAS_NO_DISTRIBUTOR_FOUND_ID = 6004;



		#endregion

		#region Thermo Errors

		/// <summary>
		/// Thermal engine errors start at 9001, leaving the 7000 and 8000 ranges empty. They run
		/// without gaps to 9017.
		/// </summary>
		public const string THERMO_ENGINE_ERROR = "ThermoEngineError";
		public const int THERMO_ENGINE_ERROR_ID = 9001;

		public const string THERMO_HEADERS_TOO_SMALL = "ThermoHeadersTooSmall";
		public const int THERMO_HEADERS_TOO_SMALL_ID = 9002;

		public const string THERMO_HEADERS_VELOCITY_TOO_HIGH = "ThermoHeadersVelocityTooHigh";
		public const int THERMO_HEADERS_VELOCITY_TOO_HIGH_ID = 9003;

		public const string THERMO_TEMP_BELOW_FREEZING_POINT = "FluidTempBelowFreezingPoint";
		public const int THERMO_TEMP_BELOW_FREEZING_POINT_ID = 9004;

		public const string THERMO_CAPACITY_TOO_HIGH = "CapacityTooHigh";
		public const int THERMO_CAPACITY_TOO_HIGH_ID = 9005;

		public const string THERMO_ENGINE_TOO_MANY_ITERATIONS = "TooManyEngineIterations";
		public const int THERMO_ENGINE_TOO_MANY_ITERATIONS_ID = 9006;

		public const string THERMO_NO_HEADERS_FOUND_FOR_FLOWRATE = "NoHeadersFoundForFlowrate";
		public const int THERMO_NO_HEADERS_FOUND_FOR_FLOWRATE_ID = 9007;

		public const string THERMO_SOLUTION_NOT_FOUND = "SolutionNotFound";
		public const int THERMO_SOLUTION_NOT_FOUND_ID = 9008;

		public const string THERMO_CALC_GOAL_NOT_SET = "CalcGoalNotSet";
		public const int THERMO_CALC_GOAL_NOT_SET_ID = 9009;

		/// <summary>
		/// The key abbreviates the name differently ("AirFlowNotInErpRange"), so a search by key
		/// finds it and a search by the constant's wording may not.
		/// </summary>
		public const string THERMO_AIR_FLOW_RATE_NOT_IN_ERP = "AirFlowNotInErpRange";
		public const int THERMO_AIR_FLOW_RATE_NOT_IN_ERP_ID = 9010;

		public const string THERMO_EFF_TYPE_NOT_EXPECTED = "EfficiencyTypeNotExpected";
		public const int THERMO_EFF_TYPE_NOT_EXPECTED_ID = 9011;

		public const string THERMO_HE_ROWS_PROBLEMS = "HeRowsProblems";
		public const int THERMO_HE_ROWS_PROBLEMS_ID = 9012;

		public const string THERMO_INVALID_INTERNAL_FLUID = "InvalidInternalFluid";
		public const int THERMO_INVALID_INTERNAL_FLUID_ID = 9013;

		public const string THERMO_INVALID_EXTERNAL_FLUID = "InvalidExternalFluid";
		public const int THERMO_INVALID_EXTERNAL_FLUID_ID = 9014;

		/// <summary>
		/// The first-input and second-input errors use consecutive IDs, 9015 and 9016.
		/// </summary>
		public const string THERMO_INVALID_FIRST_INPUT = "InvalidFirstInput";
		public const int THERMO_INVALID_FIRST_INPUT_ID = 9015;

		public const string THERMO_INVALID_SECOND_INPUT = "InvalidSecondInput";
		public const int THERMO_INVALID_SECOND_INPUT_ID = 9016;

		public const string THERMO_PRESSURE_DROP_TOO_HIGH = "PressureDropTooHigh";
		public const int THERMO_PRESSURE_DROP_TOO_HIGH_ID = 9017;



		#endregion
		/// <summary>
		/// UNKNOWN sits outside every region. Its key "UnknownError" is a fallback string distinct
		/// from every other key.
		/// </summary>
		public const string UNKNOWN = "UnknownError";

		/// <summary>
		/// The ID 0 lies below every category range, so it cannot collide with any numbered error.
		/// A check of whether an ID is at least 1 separates known codes from this one.
		/// </summary>
		public const int UNKNOWN_ID = 0;
	}
}
