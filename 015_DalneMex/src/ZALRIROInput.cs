/*
 * Holds request data in two classes made only of public string fields. One class is a per-coil
 * record. The other is a top-level record that holds lists of those coil records for the supply
 * and exhaust sides. Neither class has methods or checks, so numbers, flags and codes all travel
 * as text, and any parsing or validation is left to whatever reads the fields. Fields start as
 * empty strings, except a few preset values on the top-level record and its two lists, which start
 * null.
 */
using System.Collections.Generic;

namespace DalneMex
{
  /// <summary>
  /// Holds one coil's full specification. Every field starts as an empty string, so a reader never
  /// meets null here. Nothing in the class tells a field that was never set apart from one set to
  /// empty text.
  /// </summary>
  internal class DBMCoilInput
  {
    public string I_Reference = "";
    public string I_Notes = "";
    public string I_DeliveryDate = "";
    /// <summary>
    /// These fields exist only per coil: the top-level request has no user-defined fluid sign,
    /// delivery date, operational purpose or external fluid code of its own.
    /// </summary>
    public string I_UserDefinedFluidSign = "";
    public string I_BatchCount = "";
    public string I_GeometryType = "";
    public string I_HeatExchangerType = "";
    public string I_OperationalPurpose = "";
    public string I_InternalFluidCode = "";
    public string I_ExternalFluidCode = "";
    public string I_MinOperatingTemperature = "";
    public string I_MaxOperatingTemperature = "";
    public string I_MaxOperatingPressure = "";
    public string I_WorkingPositionType = "";
    public string I_HeadersOrientation = "";
    public string I_IsCounterFlow = "";
    public string I_IsTopInlet = "";
    public string I_RowsCount = "";
    public string I_CircuitsCount = "";
    /// <summary>
    /// This field has no counterpart on the top-level request.
    /// </summary>
    public string I_SplitSectionsCount = "";
    public string I_DimensioningType = "";
    public string I_FinnedLength = "";
    public string I_FinnedHeight = "";
    public string I_OverallLength = "";
    public string I_OverallHeight = "";
    public string I_TubesMaterialType = "";
    public string I_TubesThickness = "";
    public string I_HasBareTubes = "";
    public string I_FinsMaterialType = "";
    public string I_FinsShape = "";
    public string I_FinsThickness = "";
    public string I_FinsPitch = "";
    /// <summary>
    /// Flags like this one are strings, so the code that writes them and the code that reads them
    /// must agree on the text used for true and false.
    /// </summary>
    public string I_IsAutoFinsPitch = "";
    public string I_FrameMaterialType = "";
    public string I_IsFrameAutoDepth = "";
    public string I_IsFrameAutoThickness = "";
    public string I_IsDuctExecution = "";
    public string I_FrameThickness = "";
    public string I_FrameDepth = "";
    public string I_GasCircuitsCount = "";
    public string I_StackedSections = "";
    public string I_CapillarsOD = "";
    /// <summary>
    /// Capillary length and thickness, and the connection counts below, exist only per coil. The
    /// top-level request carries just the capillary outer diameter and the inlet and outlet counts,
    /// diameters and thicknesses.
    /// </summary>
    public string I_CapillarsLength = "";
    public string I_CapillarsThickness = "";
    public string I_HeadersMaterialType = "";
    public string I_InletsCount = "";
    public string I_InletsConnectionsCount = "";
    public string I_InletsOD = "";
    public string I_InletsThickness = "";
    public string I_OutletsCount = "";
    public string I_OutletsConnectionsCount = "";
    public string I_OutletsOD = "";
    public string I_OutletsThickness = "";
    public string I_UseDefaultConnectionEnd = "";
    public string I_ConnectionEndType = "";
    public string I_ConnectionEndMaterialType = "";
    public string I_FlangesPN = "";
    public string I_CounterFlangeType = "";
    public string I_IsAutoHorizontalTraySupportsCount = "";
    public string I_IsAutoVerticalSupportsCount = "";
    /// <summary>
    /// Corner stiffeners, support materials, drip tray, drop eliminator, cover box, coatings and
    /// pickling have no field on the top-level request. The two side cover plate flags do have one.
    /// </summary>
    public string I_HasCornerStiffeners = "";
    public string I_HorizontalTraySupportsCount = "";
    public string I_VerticalSupportsCount = "";
    public string I_HorizontalTraySupportsMaterialType = "";
    public string I_VerticalSupportsMaterialType = "";
    public string I_DripTrayType = "";
    public string I_DripTrayMaterialType = "";
    public string I_DropEliminatorType = "";
    public string I_DropEliminatorFrameMaterialType = "";
    public string I_DropEliminatorBladesMaterialType = "";
    public string I_CoverBoxType = "";
    public string I_CoverBoxMaterialType = "";
    public string I_HasInletSideCoverPlate = "";
    public string I_HasOutletSideCoverPlate = "";
    public string I_PolymericCoatingType = "";
    public string I_MetallicCoatingType = "";
    public string I_PicklingType = "";
    public string I_IsManualHeadersSelection = "";
    public string I_IsManualGasCircuitsCount = "";
    public string I_NeedsHighEffCircuitation = "";
    /// <summary>
    /// This count exists only on the coil. The top-level request has the manual-headers,
    /// manual-gas-circuits and high-efficiency flags above, but no circulations count.
    /// </summary>
    public string I_CirculationsCount = "";


    /// <summary>
    /// Performance inputs for the fins side and the tubes side. Unit, tolerance and input-type
    /// fields sit beside the values they qualify, such as I_FinsDryAirFlowRate and
    /// I_FinsDryAirFlowRateUnit. The class itself does nothing to keep such pairs consistent.
    /// </summary>
    public string I_FinsVolumTempCondition = "";
    public string I_FinsDryAirFlowRateUnit = "";
    public string I_FinsCalcGoal = "";
    public string I_FinsCapacityTolerance = "";
    public string I_FinsTemperatureTolerance = "";
    /// <summary>
    /// Of this block, only the condensing and evaporating pressures also appear on the top-level
    /// request; the rest are coil-only.
    /// </summary>
    public string I_TubesFirstInputType = "";
    public string I_TubesSecondInputType = "";
    public string I_TubesGlycolPercType = "";
    public string I_TubesFlowRateUnit = "";
    public string I_FinsWorkPressureUnit = "";
    public string I_FinsInletHumidityType = "";
    public string I_FinsCapacityUnit = "";
    public string I_FinsInletTemp = "";
    public string I_FinsInletHumidity = "";
    public string I_FinsWorkPressure = "";
    public string I_FinsDryAirFlowRate = "";
    public string I_FinsSafetyOnSurface = "";
    public string I_FinsSafetyOnCapacity = "";
    public string I_FinsFouling = "";
    public string I_FinsOutletTemp = "";
    public string I_FinsCapacity = "";
    public string I_TubesPressure = "";
    public string I_TubesMaxPressureDrop = "";
    public string I_TubesFouling = "";
    public string I_TubesMixtureConcentration = "";
    public string I_TubesInletTemp = "";
    public string I_TubesOutletTemp = "";
    public string I_TubesFlowRate = "";
    public string I_TubesCondensingPressure = "";
    public string I_TubesCondensingTemperature = "";
    public string I_TubesEvaporatingPressure = "";
    public string I_TubesEvaporatingTemperature = "";
    public string I_TubesSubcooling = "";
    public string I_TubesSuperheating = "";

    /// <summary>
    /// Fluid properties, stored as text like every other field. They exist only per coil and are
    /// kept apart from I_UserDefinedFluidSign.
    /// </summary>
    public string I_UserDefinedReferenceTemperature = "";
    public string I_UserDefinedDensity = "";
    public string I_UserDefinedDynamicViscosity = "";
    public string I_UserDefinedSpecificHeat = "";
    public string I_UserDefinedThermalConductivity = "";
  }

  /// <summary>
  /// The top-level request. Most geometry and material fields repeat those of DBMCoilInput
  /// under the same names, and the per-coil data sits in I_Supplies and I_Exhausts.
  /// </summary>
  internal class DBMInput
  {
    /// <summary>
    /// Unlike the coil record, the command, debug flag, operator identity and customer id start
    /// with preset non-empty text. A request built without any assignments still carries these
    /// values.
    /// </summary>
    public string I_Command = "INIT";
    public string I_Debug = "0";
    public string I_OperatorName = "John";
    public string I_OperatorLastName = "Doe";
    public string I_OperatorEmail = "JohnDoe@company.example";
    public string I_CustomerId = "1";
    /// <summary>
    /// Customer data is held as one string, and this class neither parses nor checks it.
    /// </summary>
    public string I_CustomersJsonData = "";
    public string I_BatchCount = "";
    public string I_GeometryType = "";
    public string I_HeatExchangerType = "";
    public string I_InternalFluidCode = "";
    public string I_MinOperatingTemperature = "";
    public string I_MaxOperatingTemperature = "";
    public string I_MaxOperatingPressure = "";
    public string I_WorkingPositionType = "";
    public string I_HeadersOrientation = "";
    public string I_IsCounterFlow = "";
    public string I_IsTopInlet = "";
    public string I_RowsCount = "";
    public string I_CircuitsCount = "";
    public string I_DimensioningType = "";
    public string I_FinnedLength = "";
    public string I_FinnedHeight = "";
    public string I_OverallLength = "";
    public string I_OverallHeight = "";
    public string I_TubesMaterialType = "";
    public string I_TubesThickness = "";
    public string I_HasBareTubes = "";
    public string I_FinsMaterialType = "";
    public string I_FinsShape = "";
    public string I_FinsThickness = "";
    public string I_FinsPitch = "";
    public string I_FrameMaterialType = "";
    public string I_IsFrameAutoDepth = "";
    public string I_IsFrameAutoThickness = "";
    public string I_IsDuctExecution = "";
    public string I_FrameThickness = "";
    public string I_FrameDepth = "";
    public string I_GasCircuitsCount = "";
    public string I_StackedSections = "";
    public string I_CapillarsOD = "";
    public string I_HeadersMaterialType = "";
    public string I_InletsCount = "";
    public string I_InletsOD = "";
    public string I_InletsThickness = "";
    public string I_OutletsCount = "";
    public string I_OutletsOD = "";
    public string I_OutletsThickness = "";
    public string I_UseDefaultConnectionEnd = "";
    public string I_ConnectionEndType = "";
    public string I_ConnectionEndMaterialType = "";
    public string I_FlangesPN = "";
    public string I_CounterFlangeType = "";
    public string I_IsAutoHorizontalTraySupportsCount = "";
    public string I_IsAutoVerticalSupportsCount = "";
    public string I_HorizontalTraySupportsCount = "";
    public string I_VerticalSupportsCount = "";
    public string I_HasInletSideCoverPlate = "";
    public string I_HasOutletSideCoverPlate = "";
    public string I_IsManualHeadersSelection = "";
    public string I_IsManualGasCircuitsCount = "";
    public string I_NeedsHighEffCircuitation = "";
    /// <summary>
    /// The refrigerant state (bar) a priced DX coil or condenser reports its header velocities at.
    /// </summary>
    public string I_TubesCondensingPressure = "";
    public string I_TubesEvaporatingPressure = "";
    public string I_Reference = "";
    public string I_Notes = "";
    /// <summary>
    /// These request-wide goal and efficiency fields have no per-coil counterpart. The coil
    /// record's nearest field, I_FinsCalcGoal, has a different name, so no value is shared between
    /// the two by name.
    /// </summary>
    public string I_CalculationGoal = "";
    public string I_EfficiencyType = "";
    public string I_MinimumEfficiency = "";
    public string I_RequiresVDI = "";

    /// <summary>
    /// Both lists start null, not empty. Code must create them before adding coils and must check
    /// for null before looping over them.
    /// </summary>
    public List<DBMCoilInput> I_Supplies = null;
    public List<DBMCoilInput> I_Exhausts = null;

    /// <summary>
    /// Held as plain text; nothing in the class checks that it names a usable path.
    /// </summary>
    public string I_ExportProjectPath = "";
  }
}
