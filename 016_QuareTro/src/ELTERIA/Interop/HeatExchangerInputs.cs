/*
 * Holds the full set of coil selection inputs (general data, dimensions, materials, accessories
 * and fins-side and tubes-side thermodynamic data) in a class whose private fields are laid out
 * sequentially, so arrays of it can be read straight from native memory. Nearly all public
 * properties just wrap a field. The exceptions are DeliveryDate, which packs a date into an
 * integer, and WorkingPoints, which keeps its array reachable through a GCHandle stored as an
 * IntPtr beside a count. FromIntPtr turns native records into managed ones and swaps each record's
 * native working-point address for such a handle. The finalizer and Clone keep that handle from
 * leaking or being shared between instances. Instances can also be built from wizard answers plus
 * an inferred coil type, operating conditions and working position, or converted to and from JSON
 * arrays.
 */
using System;
using System.Runtime.InteropServices;
using ComponentModel = System.ComponentModel;
using QuareTro;
using Newtonsoft.Json;
using System.Threading;

namespace ELTERIA.Interop
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public sealed partial class HeatExchangerInputs : ICloneable
	{
		/// <summary>
		/// The number prefixes on the Category names keep the groups in numbered order wherever
		/// categories are sorted by name, so renaming a group without its prefix moves it in that
		/// order.
		/// </summary>
		[ComponentModel.Category("01- General Data")]
		public string Reference
		{
			get { return reference; }
			set { reference = value; }
		}

		[ComponentModel.Category("01- General Data")]
		public string Notes
		{
			get { return notes; }
			set { notes = value; }
		}

		[ComponentModel.Category("01- General Data")]
		public DateTime DeliveryDate
		{
			get
			{
				// The stored integer packs a date as year * 10000 + month * 100 + day. For year Y,
				// month M and day D, dividing by 10000 gives Y, the middle division and remainder
				// give M, and the last remainder gives D. Zero is the unset marker and maps back
				// to default(DateTime). A nonzero value whose pieces are out of range, such as a
				// month pair of 13, makes the DateTime constructor throw
				// ArgumentOutOfRangeException.
				if (deliveryDate != 0)
					return new DateTime(deliveryDate / 10000, (deliveryDate / 100) % 100, deliveryDate % 100);
				return default(DateTime);
			}
			set
			{
				// The time of day is dropped, so any moment read back comes out as midnight of
				// that day. default(DateTime) is stored as zero, the unset marker the getter
				// checks, rather than in its packed form 10101.
				deliveryDate = value == default(DateTime) ? 0 : value.Year * 10000 + value.Month * 100 + value.Day;
			}
		}

		/// <summary>
		/// Starts at 1 from the field initializer, and FromWizardInputs overwrites it with the
		/// wizard's count.
		/// </summary>
		[ComponentModel.Category("01- General Data")]
		public Int32 BatchCount
		{
			get { return batchCount; }
			set { batchCount = value; }
		}

		[ComponentModel.Category("01- General Data")]
		public AlvaNix.GeometryType GeometryType
		{
			get { return geometryType; }
			set { geometryType = value; }
		}

		/// <summary>
		/// Holds only the code of the inferred type passed to FromWizardInputs, or None when no
		/// type was inferred. The flags that steer that method (mono-phase, condensing, bi-phase,
		/// inlet headers, distributors) are read from the inferred object and are not kept here.
		/// </summary>
		[ComponentModel.Category("01- General Data")]
		public AlvaNix.HeatExchangerCode HeatExchangerType
		{
			get { return heatExchangerType; }
			set { heatExchangerType = value; }
		}

		[ComponentModel.Category("01- General Data")]
		public Models.OperationalPurpose OperationalPurpose
		{
			get { return operationalPurpose; }
			set { operationalPurpose = value; }
		}

		/// <summary>
		/// This and the next two operating limits start as NaN and stay NaN when FromWizardInputs
		/// gets no inferred operating conditions, so on that path NaN means no limit was supplied.
		/// </summary>
		[ComponentModel.Category("03- Operating Conditions")]
		public Double MinOperatingTemperature
		{
			get { return minOperatingTemperature; }
			set { minOperatingTemperature = value; }
		}

		[ComponentModel.Category("03- Operating Conditions")]
		public Double MaxOperatingTemperature
		{
			get { return maxOperatingTemperature; }
			set { maxOperatingTemperature = value; }
		}

		[ComponentModel.Category("03- Operating Conditions")]
		public Double MaxOperatingPressure
		{
			get { return maxOperatingPressure; }
			set { maxOperatingPressure = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Int32 RowsCount
		{
			get { return rowsCount; }
			set { rowsCount = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Int32 CircuitsCount
		{
			get { return circuitsCount; }
			set { circuitsCount = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Int32 SplitSectionsCount
		{
			get { return splitSectionsCount; }
			set { splitSectionsCount = value; }
		}

		/// <summary>
		/// Chooses which pair of length and height properties FromWizardInputs fills from the
		/// wizard's Length and Height, overall, finned or one of each, while the two not chosen
		/// stay at zero.
		/// </summary>
		[ComponentModel.Category("04- General Dimensions")]
		public DimensioningType DimensioningType
		{
			get { return dimensioningType; }
			set { dimensioningType = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Double FinnedLength
		{
			get { return finnedLength; }
			set { finnedLength = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Double FinnedHeight
		{
			get { return finnedHeight; }
			set { finnedHeight = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Double OverallLength
		{
			get { return overallLength; }
			set { overallLength = value; }
		}

		[ComponentModel.Category("04- General Dimensions")]
		public Double OverallHeight
		{
			get { return overallHeight; }
			set { overallHeight = value; }
		}

		[ComponentModel.Category("05- Fins")]
		public AlvaNix.MaterialType FinsMaterialType
		{
			get { return finsMaterialType; }
			set { finsMaterialType = value; }
		}

		[ComponentModel.Category("05- Fins")]
		public AlvaNix.FinsShapes FinsShape
		{
			get { return finsShape; }
			set { finsShape = value; }
		}

		[ComponentModel.Category("05- Fins")]
		public Double FinsThickness
		{
			get { return finsThickness; }
			set { finsThickness = value; }
		}

		[ComponentModel.Category("05- Fins")]
		public Boolean IsAutoFinsPitch
		{
			get { return isAutoFinsPitch; }
			set { isAutoFinsPitch = value; }
		}

		[ComponentModel.Category("05- Fins")]
		public Double FinsPitch
		{
			get { return finsPitch; }
			set { finsPitch = value; }
		}

		[ComponentModel.Category("06- Tubes")]
		public AlvaNix.MaterialType TubesMaterialType
		{
			get { return tubesMaterialType; }
			set { tubesMaterialType = value; }
		}

		[ComponentModel.Category("06- Tubes")]
		public Double TubesThickness
		{
			get { return tubesThickness; }
			set { tubesThickness = value; }
		}

		[ComponentModel.Category("06- Tubes")]
		public Boolean HasBareTubes
		{
			get { return hasBareTubes; }
			set { hasBareTubes = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public AlvaNix.MaterialType FrameMaterialType
		{
			get { return frameMaterialType; }
			set { frameMaterialType = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Boolean IsFrameAutoDepth
		{
			get { return isFrameAutoDepth; }
			set { isFrameAutoDepth = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Boolean IsFrameAutoThickness
		{
			get { return isFrameAutoThickness; }
			set { isFrameAutoThickness = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Boolean IsDuctExecution
		{
			get { return isDuctExecution; }
			set { isDuctExecution = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Double FrameThickness
		{
			get { return frameThickness; }
			set { frameThickness = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Double FrameDepth
		{
			get { return frameDepth; }
			set { frameDepth = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Double TopFolderLength
		{
			get { return topFolderLength; }
			set { topFolderLength = value; }
		}

		[ComponentModel.Category("07- Frame")]
		public Double BottomFolderLength
		{
			get { return bottomFolderLength; }
			set { bottomFolderLength = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Boolean IsManualHeadersSelection
		{
			get { return isManualHeadersSelection; }
			set { isManualHeadersSelection = value; }
		}

		/// <summary>
		/// FromWizardInputs derives this from the tubes material: AAM tubes get Copper headers, and
		/// any other tubes material is reused as is.
		/// </summary>
		[ComponentModel.Category("08- Manifolds")]
		public AlvaNix.MaterialType HeadersMaterialType
		{
			get { return headersMaterialType; }
			set { headersMaterialType = value; }
		}

		/// <summary>
		/// FromWizardInputs sets this and InletsConnectionsCount to 1 when the inferred type has
		/// inlet headers and to 0 otherwise, while it always sets OutletsCount and
		/// OutletsConnectionsCount to 1.
		/// </summary>
		[ComponentModel.Category("08- Manifolds")]
		public Int32 InletsCount
		{
			get { return inletsCount; }
			set { inletsCount = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Int32 InletsConnectionsCount
		{
			get { return inletsConnectionsCount; }
			set { inletsConnectionsCount = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Double InletsOD
		{
			get { return inletsOD; }
			set { inletsOD = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Double InletsThickness
		{
			get { return inletsThickness; }
			set { inletsThickness = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Int32 OutletsCount
		{
			get { return outletsCount; }
			set { outletsCount = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Int32 OutletsConnectionsCount
		{
			get { return outletsConnectionsCount; }
			set { outletsConnectionsCount = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Double OutletsOD
		{
			get { return outletsOD; }
			set { outletsOD = value; }
		}

		[ComponentModel.Category("08- Manifolds")]
		public Double OutletsThickness
		{
			get { return outletsThickness; }
			set { outletsThickness = value; }
		}

		[ComponentModel.Category("09- Gas Circuits")]
		public Boolean IsManualGasCircuitsCount
		{
			get { return isManualGasCircuitsCount; }
			set { isManualGasCircuitsCount = value; }
		}

		/// <summary>
		/// Filled from the wizard's interlaced circuits count only when the inferred type has
		/// distributors; otherwise, and when no type was inferred, it is 0.
		/// </summary>
		[ComponentModel.Category("09- Gas Circuits")]
		public Int32 GasCircuitsCount
		{
			get { return gasCircuitsCount; }
			set { gasCircuitsCount = value; }
		}

		[ComponentModel.Category("09- Gas Circuits")]
		public Int32 StackedSections
		{
			get { return stackedSections; }
			set { stackedSections = value; }
		}

		[ComponentModel.Category("09- Gas Circuits")]
		public Double CapillarsOD
		{
			get { return capillarsOD; }
			set { capillarsOD = value; }
		}

		[ComponentModel.Category("09- Gas Circuits")]
		public Double CapillarsLength
		{
			get { return capillarsLength; }
			set { capillarsLength = value; }
		}

		[ComponentModel.Category("09- Gas Circuits")]
		public Double CapillarsThickness
		{
			get { return capillarsThickness; }
			set { capillarsThickness = value; }
		}

		[ComponentModel.Category("10- Connection Ends")]
		public Boolean UseDefaultConnectionEnd
		{
			get { return useDefaultConnectionEnd; }
			set { useDefaultConnectionEnd = value; }
		}

		[ComponentModel.Category("10- Connection Ends")]
		public AlvaNix.ConnectionEndType ConnectionEndType
		{
			get { return connectionEndType; }
			set { connectionEndType = value; }
		}

		[ComponentModel.Category("10- Connection Ends")]
		public AlvaNix.MaterialType ConnectionEndMaterialType
		{
			get { return connectionEndMaterialType; }
			set { connectionEndMaterialType = value; }
		}

		[ComponentModel.Category("10- Connection Ends")]
		public Int32 FlangesPN
		{
			get { return flangesPN; }
			set { flangesPN = value; }
		}

		[ComponentModel.Category("10- Connection Ends")]
		public AlvaNix.ConnectionEndType CounterFlangeType
		{
			get { return counterFlangeType; }
			set { counterFlangeType = value; }
		}

		[ComponentModel.Category("11- Working Position")]
		public AlvaNix.WorkingPositionType WorkingPositionType
		{
			get { return workingPositionType; }
			set { workingPositionType = value; }
		}

		[ComponentModel.Category("11- Working Position")]
		public AlvaNix.WpHeadersOrientation HeadersOrientation
		{
			get { return headersOrientation; }
			set { headersOrientation = value; }
		}

		[ComponentModel.Category("11- Working Position")]
		public Boolean IsCounterFlow
		{
			get { return isCounterFlow; }
			set { isCounterFlow = value; }
		}

		[ComponentModel.Category("11- Working Position")]
		public Boolean IsTopInlet
		{
			get { return isTopInlet; }
			set { isTopInlet = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Boolean IsAutoHorizontalTraySupportsCount
		{
			get { return isAutoHorizontalTraySupportsCount; }
			set { isAutoHorizontalTraySupportsCount = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Boolean IsAutoVerticalSupportsCount
		{
			get { return isAutoVerticalSupportsCount; }
			set { isAutoVerticalSupportsCount = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Boolean HasCornerStiffeners
		{
			get { return hasCornerStiffeners; }
			set { hasCornerStiffeners = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public Int32 HorizontalTraySupportsCount
		{
			get { return horizontalTraySupportsCount; }
			set { horizontalTraySupportsCount = value; }
		}

		/// <summary>
		/// Number of vertical supports.
		/// </summary>
		[ComponentModel.Category("12- Intermediate Supports")]
		public Int32 VerticalSupportsCount
		{
			get { return verticalSupportsCount; }
			set { verticalSupportsCount = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public AlvaNix.MaterialType HorizontalTraySupportsMaterialType
		{
			get { return horizontalTraySupportsMaterialType; }
			set { horizontalTraySupportsMaterialType = value; }
		}

		[ComponentModel.Category("12- Intermediate Supports")]
		public AlvaNix.MaterialType VerticalSupportsMaterialType
		{
			get { return verticalSupportsMaterialType; }
			set { verticalSupportsMaterialType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.DripTrayType DripTrayType
		{
			get { return dripTrayType; }
			set { dripTrayType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.MaterialType DripTrayMaterialType
		{
			get { return dripTrayMaterialType; }
			set { dripTrayMaterialType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.DropEliminatorType DropEliminatorType
		{
			// FromWizardInputs picks Steel with GalvanizedSteel blades when the wizard asks for a
			// drop eliminator and None for both otherwise, and it never sets the eliminator's
			// frame material.
			get { return dropEliminatorType; }
			set { dropEliminatorType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.MaterialType DropEliminatorFrameMaterialType
		{
			get { return dropEliminatorFrameMaterialType; }
			set { dropEliminatorFrameMaterialType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.MaterialType DropEliminatorBladesMaterialType
		{
			get { return dropEliminatorBladesMaterialType; }
			set { dropEliminatorBladesMaterialType = value; }
		}

		/// <summary>
		/// A wizard request for cover boxes gives a Full box in the frame's material; without it
		/// both the type and the material are None.
		/// </summary>
		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.CoverBoxType CoverBoxType
		{
			get { return coverBoxType; }
			set { coverBoxType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public AlvaNix.MaterialType CoverBoxMaterialType
		{
			get { return coverBoxMaterialType; }
			set { coverBoxMaterialType = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public Boolean HasInletSideCoverPlate
		{
			get { return hasInletSideCoverPlate; }
			set { hasInletSideCoverPlate = value; }
		}

		[ComponentModel.Category("13- Accessories")]
		public Boolean HasOutletSideCoverPlate
		{
			get { return hasOutletSideCoverPlate; }
			set { hasOutletSideCoverPlate = value; }
		}

		[ComponentModel.Category("14- Coatings and Picklings")]
		public AlvaNix.CoatingType PolymericCoatingType
		{
			get { return polymericCoatingType; }
			set { polymericCoatingType = value; }
		}

		[ComponentModel.Category("14- Coatings and Picklings")]
		public AlvaNix.CoatingType MetallicCoatingType
		{
			get { return metallicCoatingType; }
			set { metallicCoatingType = value; }
		}

		[ComponentModel.Category("14- Coatings and Picklings")]
		public AlvaNix.PicklingTypes PicklingType
		{
			get { return picklingType; }
			set { picklingType = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Boolean NeedsHighEffCircuitation
		{
			get { return needsHighEffCircuitation; }
			set { needsHighEffCircuitation = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Boolean IsAdvancedMode
		{
			get { return isAdvancedMode; }
			set { isAdvancedMode = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Int32 CirculationsCount
		{
			get { return circulationsCount; }
			set { circulationsCount = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public AlvaNix.ExternalVectorCode ExternalFluidCode
		{
			get { return externalFluidCode; }
			set { externalFluidCode = value; }
		}

		/// <summary>
		/// The only fluid code taken from the wizard, since FromWizardInputs always sets
		/// ExternalFluidCode to Air.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public AlvaNix.InternalVectorCode InternalFluidCode
		{
			get { return internalFluidCode; }
			set { internalFluidCode = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public VolumTemperatureCondition FinsVolumTempCondition
		{
			get { return finsVolumTempCondition; }
			set { finsVolumTempCondition = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public AirFlowRateUnit FinsDryAirFlowRateUnit
		{
			get { return finsDryAirFlowRateUnit; }
			set { finsDryAirFlowRateUnit = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public HeCalculationGoal FinsCalcGoal
		{
			get { return finsCalcGoal; }
			set { finsCalcGoal = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsCapacityTolerance
		{
			get { return finsCapacityTolerance; }
			set { finsCapacityTolerance = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsTemperatureTolerance
		{
			get { return finsTemperatureTolerance; }
			set { finsTemperatureTolerance = value; }
		}

		/// <summary>
		/// Selects which tubes-side values define the calculation. FromWizardInputs uses InletTemp
		/// and OutletTemp for mono-phase coils and EvapCondTemp in every other case, including a
		/// missing inferred type, and leaves the second input at its default in those cases.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public InputType TubesFirstInputType
		{
			get { return tubesFirstInputType; }
			set { tubesFirstInputType = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public InputType TubesSecondInputType
		{
			get { return tubesSecondInputType; }
			set { tubesSecondInputType = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public GlycolPercType TubesGlycolPercType
		{
			get { return tubesGlycolPercType; }
			set { tubesGlycolPercType = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public TubesFlowRateUnit TubesFlowRateUnit
		{
			get { return tubesFlowRateUnit; }
			set { tubesFlowRateUnit = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public AirPressureUnit FinsWorkPressureUnit
		{
			get { return finsWorkPressureUnit; }
			set { finsWorkPressureUnit = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public HumidityInputType FinsInletHumidityType
		{
			get { return finsInletHumidityType; }
			set { finsInletHumidityType = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public CapacityUnit FinsCapacityUnit
		{
			get { return finsCapacityUnit; }
			set { finsCapacityUnit = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsInletTemp
		{
			get { return finsInletTemp; }
			set { finsInletTemp = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsInletHumidity
		{
			get { return finsInletHumidity; }
			set { finsInletHumidity = value; }
		}

		/// <summary>
		/// FromWizardInputs sets this to 101.325, one standard atmosphere in kPa, together with the
		/// kPa unit in FinsWorkPressureUnit, so the value and its unit have to be changed together.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsWorkPressure
		{
			get { return finsWorkPressure; }
			set { finsWorkPressure = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsDryAirFlowRate
		{
			get { return finsDryAirFlowRate; }
			set { finsDryAirFlowRate = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsSafetyOnSurface
		{
			get { return finsSafetyOnSurface; }
			set { finsSafetyOnSurface = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsSafetyOnCapacity
		{
			get { return finsSafetyOnCapacity; }
			set { finsSafetyOnCapacity = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsFouling
		{
			get { return finsFouling; }
			set { finsFouling = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsOutletTemp
		{
			get { return finsOutletTemp; }
			set { finsOutletTemp = value; }
		}

		/// <summary>
		/// Read in the unit held by FinsCapacityUnit, which FromWizardInputs sets to KW before
		/// copying the wizard's capacity here.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double FinsCapacity
		{
			get { return finsCapacity; }
			set { finsCapacity = value; }
		}

		// --- Water / refrigerant side ---

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesPressure
		{
			get { return tubesPressure; }
			set { tubesPressure = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesMaxPressureDrop
		{
			get { return tubesMaxPressureDrop; }
			set { tubesMaxPressureDrop = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesFouling
		{
			get { return tubesFouling; }
			set { tubesFouling = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesMixtureConcentration
		{
			get { return tubesMixtureConcentration; }
			set { tubesMixtureConcentration = value; }
		}

		/// <summary>
		/// FromWizardInputs writes the wizard's tubes inlet temperature here only for coils that
		/// are neither condensing nor bi-phase. For those coils the value goes to
		/// TubesCondensingTemperature or TubesEvaporatingTemperature instead, and this one stays
		/// NaN.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesInletTemp
		{
			get { return tubesInletTemp; }
			set { tubesInletTemp = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesOutletTemp
		{
			get { return tubesOutletTemp; }
			set { tubesOutletTemp = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesFlowRate
		{
			get { return tubesFlowRate; }
			set { tubesFlowRate = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesCondensingPressure
		{
			get { return tubesCondensingPressure; }
			set { tubesCondensingPressure = value; }
		}

		/// <summary>
		/// Besides a condensing coil's wizard inlet temperature, FromWizardInputs stores a fixed 45
		/// here for bi-phase coils that are not condensing.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesCondensingTemperature
		{
			get { return tubesCondensingTemperature; }
			set { tubesCondensingTemperature = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesEvaporatingPressure
		{
			get { return tubesEvaporatingPressure; }
			set { tubesEvaporatingPressure = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesEvaporatingTemperature
		{
			get { return tubesEvaporatingTemperature; }
			set { tubesEvaporatingTemperature = value; }
		}

		/// <summary>
		/// FromWizardInputs sets this and TubesSuperheating to 5.0 whenever the coil is not
		/// mono-phase; otherwise both remain NaN.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesSubcooling
		{
			get { return tubesSubcooling; }
			set { tubesSubcooling = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double TubesSuperheating
		{
			get { return tubesSuperheating; }
			set { tubesSuperheating = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public String UserDefinedFluidSign
		{
			get { return userDefinedFluidSign; }
			set { userDefinedFluidSign = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double UserDefinedReferenceTemperature
		{
			get { return userDefinedReferenceTemperature; }
			set { userDefinedReferenceTemperature = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double UserDefinedDensity
		{
			get { return userDefinedDensity; }
			set { userDefinedDensity = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double UserDefinedDynamicViscosity
		{
			get { return userDefinedDynamicViscosity; }
			set { userDefinedDynamicViscosity = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double UserDefinedSpecificHeat
		{
			get { return userDefinedSpecificHeat; }
			set { userDefinedSpecificHeat = value; }
		}

		[ComponentModel.Category("15- Thermodynamic Data")]
		public Double UserDefinedThermalConductivity
		{
			get { return userDefinedThermalConductivity; }
			set { userDefinedThermalConductivity = value; }
		}

		/// <summary>
		/// Array of operating conditions appliable to the same coil calculation.
		/// </summary>
		[ComponentModel.Category("15- Thermodynamic Data")]
		public WorkingPointInputs[] WorkingPoints
		{
			// The working points live in a managed array reached through a GCHandle whose IntPtr
			// is kept in nativeWorkingPoints, next to a count. A zero count or a zero pointer
			// yields a fresh empty array, so callers never get null. Otherwise the handle's target
			// is returned as is, so writing to its elements changes this instance's data, which
			// Clone relies on.
			get
			{
				if (workingPointsCount == 0 || nativeWorkingPoints == IntPtr.Zero)
					return new WorkingPointInputs[0];
				return (WorkingPointInputs[])GCHandle.FromIntPtr(nativeWorkingPoints).Target;
			}
			set
			{
				// The old handle is freed before a new one is allocated, so replacing the array
				// does not keep the previous one alive through a leaked handle. This assumes the
				// field already holds a handle and not a raw native address, which is the case
				// once FromIntPtr has finished with the record.
				if (nativeWorkingPoints != IntPtr.Zero)
				{
					GCHandle h = GCHandle.FromIntPtr(nativeWorkingPoints);
					if (h.IsAllocated)
						h.Free();
				}
				if (value != null)
				{
					// GCHandle.Alloc with no handle type makes a normal handle, which keeps the
					// array reachable without pinning it. An empty array still gets a handle, but
					// with a count of zero the getter returns a new empty array instead of it.
					nativeWorkingPoints = GCHandle.ToIntPtr(GCHandle.Alloc(value));
					workingPointsCount = value.Length;
				}
				else
				{
					// Null clears both fields, so the getter then gives the same empty result as
					// for a zero-length array.
					workingPointsCount = 0;
					nativeWorkingPoints = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Releases the handle held for the working points when the instance is collected; without
		/// this, the normal handle would keep the array alive for the life of the process.
		/// </summary>
		~HeatExchangerInputs()
		{
			// Interlocked.Exchange reads the pointer and leaves zero in one step, so the handle is
			// freed at most once even if another thread races on the field.
			IntPtr ptr = Interlocked.Exchange(ref nativeWorkingPoints, IntPtr.Zero);

			workingPointsCount = 0;

			// Performing a null check before freeing the GCHandle.
			if (ptr != IntPtr.Zero)
			{
				try
				{
					// Any exception from freeing is swallowed, because an exception escaping a
					// finalizer terminates the process.
					GCHandle.FromIntPtr(ptr).Free();
					return;
				}
				catch
				{
					return;
				}
			}
		}

		/// <summary>
		/// Reads count records laid back to back from nativeHes, each
		/// Marshal.SizeOf&lt;HeatExchangerInputs&gt;() bytes apart, so the caller's memory must
		/// match this class's sequential field layout exactly. With count 3 and size S, the records
		/// are read at offsets 0, S and 2S. The native memory is only read and never freed here, so
		/// it stays owned by the caller.
		/// </summary>
		public static HeatExchangerInputs[] FromIntPtr(IntPtr nativeHes, int count)
		{
			IntPtr currPtr = nativeHes;
			HeatExchangerInputs[] inputs = new HeatExchangerInputs[count];
			long intPtrSize = Marshal.SizeOf<HeatExchangerInputs>();
			long workingPointIntPtrSize = Marshal.SizeOf<WorkingPointInputs>(); ;
			for (int n = 0; n < inputs.Length; n++)
			{
				// Right after marshalling, nativeWorkingPoints holds the native address of this
				// record's working points and workingPointsCount their number, not a GCHandle. The
				// WorkingPoints property, Clone and the finalizer must not touch the record before
				// the swap below.
				inputs[n] = Marshal.PtrToStructure<HeatExchangerInputs>(currPtr);
				WorkingPointInputs[] workingPoints = new WorkingPointInputs[inputs[n].workingPointsCount];
				IntPtr workingPointIntPtr = inputs[n].nativeWorkingPoints;
				// Working points are read the same way, consecutive and
				// Marshal.SizeOf<WorkingPointInputs>() bytes apart; a count of zero skips the loop
				// and leaves an empty array.
				for (int nWp = 0; nWp < workingPoints.Length; ++nWp)
				{
					workingPoints[nWp] = Marshal.PtrToStructure<WorkingPointInputs>(workingPointIntPtr);
					workingPointIntPtr = new IntPtr(workingPointIntPtr.ToInt64() + workingPointIntPtrSize);
				}

				// Replacing the native address with a handle to the managed copy is what makes the
				// record usable by WorkingPoints, Clone and the finalizer. The native address
				// itself is not kept.
				inputs[n].nativeWorkingPoints = GCHandle.ToIntPtr(GCHandle.Alloc(workingPoints)); ;
				// Advancing through a 64-bit integer works the same for 32-bit and 64-bit
				// pointers.
				currPtr = new IntPtr(currPtr.ToInt64() + intPtrSize);
			}

			return inputs;
		}

		/// <summary>
		/// Returns a HeatExchangerInputs array starting from the respective JSON serialization.
		/// </summary>
		/// <param name="jsonString">The JSON serialization string.</param>
		/// <returns>The HeatExchangerInputs array</returns>
		public static HeatExchangerInputs[] FromJson(String jsonString)
		{
			// Json.NET fills the public properties through their setters, so WorkingPoints
			// allocates its handle and DeliveryDate packs its date just as in direct use. The same
			// float settings as ToJson are passed so both directions agree.
			return JsonConvert.DeserializeObject<HeatExchangerInputs[]>(jsonString, new JsonSerializerSettings
			{
				FloatFormatHandling = FloatFormatHandling.Symbol
			});
		}

		/// <summary>
		/// Returns the JSON serialization string of a HeatExchangerInputs array.
		/// </summary>
		/// <param name="heatExchangersInputs">The HeatExchangerInputs array.</param>
		/// <returns>The JSON serialization string</returns>
		public static String ToJson(HeatExchangerInputs[] heatExchangersInputs)
		{
			// FloatFormatHandling.Symbol writes NaN and infinities as bare NaN and Infinity
			// tokens. This matters because many doubles here default to NaN; Json.NET reads such
			// tokens back, but the output is not strict JSON.
			return JsonConvert.SerializeObject(heatExchangersInputs, new JsonSerializerSettings
			{
				FloatFormatHandling = FloatFormatHandling.Symbol
			});
		}

		/// <summary>
		/// Builds a new instance in two passes: first fixed choices that do not depend on the
		/// wizard, then values copied or derived from the wizard answers and the three inferred
		/// objects. Each inferred object may be null, and every read of one is guarded with a
		/// fallback such as None, NaN, false, 0 or Right. Properties not assigned here keep their
		/// field initializers.
		/// </summary>
		public static HeatExchangerInputs FromWizardInputs(WizardInputs wizardInputs, HeatExchangerType inferredHeType,
			OperatingConditions inferredOpConds, WorkingPosition inferredWorkingPos)
		{
			HeatExchangerInputs inputs = new HeatExchangerInputs();

			// specified
			{
				inputs.GeometryType = AlvaNix.GeometryType.None;
				inputs.FinsCapacityUnit = Models.CapacityUnit.KW;
				inputs.FinsVolumTempCondition = VolumTemperatureCondition.Standard;
				inputs.ExternalFluidCode = AlvaNix.ExternalVectorCode.Air;
				inputs.TubesGlycolPercType = Models.GlycolPercType.ByMass;
				inputs.OutletsCount = 1;
				inputs.OutletsConnectionsCount = 1;
				inputs.IsAutoFinsPitch = true;
				inputs.IsFrameAutoDepth = true;
				inputs.IsFrameAutoThickness = true;
				inputs.IsManualHeadersSelection = false;
				inputs.IsManualGasCircuitsCount = false;
				inputs.UseDefaultConnectionEnd = true;
				inputs.IsAutoHorizontalTraySupportsCount = true;
				inputs.IsAutoVerticalSupportsCount = true;
				inputs.FinsShape = AlvaNix.FinsShapes.InterlockedWavy;
				inputs.FinsWorkPressureUnit = Models.AirPressureUnit.kPa;
				inputs.FinsWorkPressure = 101.325;
				inputs.TubesPressure = 5;
				inputs.HeatExchangerType = inferredHeType != null ? inferredHeType.Code : AlvaNix.HeatExchangerCode.None;
			}

			// user
			{
				inputs.Reference = wizardInputs.Reference;
				inputs.BatchCount = wizardInputs.BatchCount;
				inputs.Notes = wizardInputs.Notes;
				inputs.FinsCalcGoal = wizardInputs.FinsCalcGoal;
				inputs.FinsInletTemp = wizardInputs.FinsInletTemp;
				inputs.FinsOutletTemp = wizardInputs.FinsOutletTemp;
				inputs.FinsCapacity = wizardInputs.FinsCapacity;
				inputs.FinsInletHumidity = wizardInputs.FinsInletHumidity;
				inputs.FinsInletHumidityType = wizardInputs.FinsInletHumidityType;
				inputs.FinsDryAirFlowRate = wizardInputs.FinsDryAirFlowRate;
				inputs.FinsDryAirFlowRateUnit = wizardInputs.FinsDryAirFlowRateUnit;
				inputs.InternalFluidCode = wizardInputs.InternalFluidCode;
				inputs.TubesOutletTemp = wizardInputs.TubesOutletTemp;
				inputs.TubesMaxPressureDrop = wizardInputs.TubesMaxPressureDrop;
				inputs.TubesMixtureConcentration = wizardInputs.TubesMixtureConcentration;

				// For a mono-phase coil the tubes side is defined by inlet and outlet
				// temperatures, so TubesSubcooling and TubesSuperheating stay NaN. For any other
				// coil, and also when inferredHeType is null, the first input becomes the
				// evaporating or condensing temperature with 5.0 of subcooling and superheating.
				if (inferredHeType != null && inferredHeType.IsMonoPhaseCoil)
				{
					inputs.TubesFirstInputType = Models.InputType.InletTemp;
					inputs.TubesSecondInputType = Models.InputType.OutletTemp;
				}
				else
				{
					inputs.TubesFirstInputType = Models.InputType.EvapCondTemp;
					inputs.TubesSubcooling = 5.0;
					inputs.TubesSuperheating = 5.0;
				}

				// The condensing test comes first, so a type flagged as both condensing and
				// bi-phase takes the condensing branch and gets no evaporating temperature. For
				// example, a bi-phase, non-condensing coil with a wizard tubes inlet of 7 gets
				// TubesEvaporatingTemperature 7 and TubesCondensingTemperature 45, while
				// TubesInletTemp stays NaN.
				if (inferredHeType != null && inferredHeType.IsCondensingCoil)
					inputs.TubesCondensingTemperature = wizardInputs.TubesInletTemp;
				else if (inferredHeType != null && inferredHeType.IsBiPhaseCoil)
				{
					inputs.TubesEvaporatingTemperature = wizardInputs.TubesInletTemp;
					inputs.TubesCondensingTemperature = 45;
				}
				else
					inputs.TubesInletTemp = wizardInputs.TubesInletTemp;

				// Without inferred operating conditions all three limits become NaN, matching
				// their field defaults.
				inputs.MinOperatingTemperature = inferredOpConds != null ? inferredOpConds.MinTemp : Double.NaN;
				inputs.MaxOperatingTemperature = inferredOpConds != null ? inferredOpConds.MaxTemp : Double.NaN;
				inputs.MaxOperatingPressure = inferredOpConds != null ? inferredOpConds.MaxPressure : Double.NaN;

				inputs.GasCircuitsCount = (inferredHeType != null && inferredHeType.HasDistributors) ? wizardInputs.InterlacedCircuitsCount : 0;
				inputs.InletsCount = (inferredHeType != null && inferredHeType.HasInletHeaders) ? 1 : 0;
				inputs.InletsConnectionsCount = (inferredHeType != null && inferredHeType.HasInletHeaders) ? 1 : 0;
				// Without an inferred working position the type is None, headers face Right, and
				// both IsTopInlet and IsCounterFlow are false, the last differing from the field's
				// default of true.
				inputs.WorkingPositionType = inferredWorkingPos != null ? inferredWorkingPos.Type : AlvaNix.WorkingPositionType.None;
				inputs.HeadersOrientation = inferredWorkingPos != null ? inferredWorkingPos.HeadersOrientation : AlvaNix.WpHeadersOrientation.Right;
				inputs.IsTopInlet = inferredWorkingPos != null ? inferredWorkingPos.IsTopInlet : false;
				inputs.IsCounterFlow = inferredWorkingPos != null ? inferredWorkingPos.IsCounterflow : false;
				inputs.DimensioningType = wizardInputs.DimensioningType;

				// Each dimensioning mode sends the wizard's Length and Height to one length
				// property and one height property, overall or finned, and the two not chosen stay
				// at 0. For example, OverallHeightOnly with Length 2000 and Height 800 gives
				// FinnedLength 2000 and OverallHeight 800. A mode not listed in the switch leaves
				// all four at 0.
				switch (wizardInputs.DimensioningType)
				{
					case DimensioningType.OverallLengthHeight:
						inputs.OverallLength = wizardInputs.Length;
						inputs.OverallHeight = wizardInputs.Height;
						break;
					case DimensioningType.FinnedLengthHeight:
						inputs.FinnedLength = wizardInputs.Length;
						inputs.FinnedHeight = wizardInputs.Height;
						break;
					case DimensioningType.OverallHeightOnly:
					{
						inputs.FinnedLength = wizardInputs.Length;
						inputs.OverallHeight = wizardInputs.Height;
						break;
					}
					case DimensioningType.OverallLengthOnly:
					{
						inputs.OverallLength = wizardInputs.Length;
						inputs.FinnedHeight = wizardInputs.Height;
						break;
					}
				}

				inputs.TubesMaterialType = wizardInputs.TubesMaterialType;
				// Reads back the tubes material assigned on the line above, so these two lines
				// must keep this order.
				inputs.HeadersMaterialType = inputs.TubesMaterialType == AlvaNix.MaterialType.AAM ? AlvaNix.MaterialType.Copper : inputs.TubesMaterialType;
				inputs.FinsMaterialType = wizardInputs.FinsMaterialType;
				inputs.FrameMaterialType = wizardInputs.FrameMaterialType;
				inputs.HasInletSideCoverPlate = wizardInputs.HasCoverPlates;
				inputs.HasOutletSideCoverPlate = wizardInputs.HasCoverPlates;
				inputs.CoverBoxType = wizardInputs.HasCoverBoxes ? AlvaNix.CoverBoxType.Full : AlvaNix.CoverBoxType.None;
				// Cover box material copies FrameMaterialType, which is assigned just above, so
				// that assignment has to come first.
				inputs.CoverBoxMaterialType = wizardInputs.HasCoverBoxes ? inputs.FrameMaterialType : AlvaNix.MaterialType.None;
				inputs.DropEliminatorType = wizardInputs.HasDropEliminator ? AlvaNix.DropEliminatorType.Steel : AlvaNix.DropEliminatorType.None;
				inputs.DropEliminatorBladesMaterialType = wizardInputs.HasDropEliminator ? AlvaNix.MaterialType.GalvanizedSteel : AlvaNix.MaterialType.None;
				inputs.DripTrayType = wizardInputs.DripTrayType;
				inputs.IsAutoFinsPitch = true;
				inputs.FinsPitch = wizardInputs.MinimumFinsPitch;
			}

			return inputs;
		}

		/// <summary>
		/// Produces an independent copy. MemberwiseClone copies every field, including the IntPtr
		/// of the working-points handle, so the clone's pointer is cleared before anything else.
		/// Otherwise both instances would refer to one handle, and whichever freed it first would
		/// leave the other pointing at a freed handle.
		/// </summary>
		public Object Clone()
		{
			HeatExchangerInputs clone = (HeatExchangerInputs)MemberwiseClone();

			// Clearing the pointer before the assignment below also stops the WorkingPoints setter
			// from freeing the source's handle through the copied IntPtr.
			clone.nativeWorkingPoints = IntPtr.Zero;
			clone.workingPointsCount = 0;
			// Assigning through the property gives the clone its own handle to a new array of the
			// same length. Because the getter returns that same array, the loop fills it in place.
			// A source with two working points yields a clone whose two entries come from each
			// point's own Clone.
			clone.WorkingPoints = new WorkingPointInputs[this.workingPointsCount];

			for (int n = 0; n < clone.WorkingPoints.Length; ++n)
			{
				// The source count read above fixes how many elements are copied, and each pass
				// reads the source array through its handle.
				clone.WorkingPoints[n] = (WorkingPointInputs)this.WorkingPoints[n].Clone();
			}

			return clone;
		}

		/// <summary>
		/// Fields are declared in the native record's order. With sequential layout, moving, adding
		/// or removing one, including the extras below, shifts every later offset and the size
		/// FromIntPtr steps by. Strings start empty rather than null, so a fresh instance
		/// serializes them as empty text, and CharSet.Unicode makes them marshal as UTF-16 strings.
		/// </summary>
		private string reference = "";
		private string notes = "";
		private string userDefinedFluidSign = "";
		/// <summary>
		/// Packed date as read and written by DeliveryDate; zero means no date.
		/// </summary>
		private int deliveryDate;
		private int batchCount = 1;
		private AlvaNix.GeometryType geometryType;
		private AlvaNix.HeatExchangerCode heatExchangerType;
		private Models.OperationalPurpose operationalPurpose;
		private double minOperatingTemperature = double.NaN;
		private double maxOperatingTemperature = double.NaN;
		private double maxOperatingPressure = double.NaN;
		private AlvaNix.WorkingPositionType workingPositionType;
		private AlvaNix.WpHeadersOrientation headersOrientation = AlvaNix.WpHeadersOrientation.Right;
		private bool isCounterFlow = true;
		private bool isTopInlet;
		private int rowsCount;
		private int circuitsCount;
		private int splitSectionsCount = 1;
		private DimensioningType dimensioningType;
		private double finnedLength;
		private double finnedHeight;
		private double overallLength;
		private double overallHeight;
		private AlvaNix.MaterialType tubesMaterialType;
		private double tubesThickness;
		private bool hasBareTubes;
		private AlvaNix.MaterialType finsMaterialType;
		private AlvaNix.FinsShapes finsShape;
		private double finsThickness;
		private double finsPitch;
		/// <summary>
		/// Like every bool field here, this marshals in the default Win32 BOOL form, which takes
		/// four bytes in the native record.
		/// </summary>
		private bool isAutoFinsPitch;
		private AlvaNix.MaterialType frameMaterialType;
		private bool isFrameAutoDepth = true;
		private bool isFrameAutoThickness = true;
		private bool isDuctExecution;
		private double frameThickness;
		private double frameDepth;
		private double topFolderLength;
		private double bottomFolderLength;
		private int gasCircuitsCount;
		private int stackedSections;
		private double capillarsOD;
		private double capillarsLength;
		private double capillarsThickness;
		private AlvaNix.MaterialType headersMaterialType;
		private int inletsCount;
		private int inletsConnectionsCount = 1;
		private double inletsOD;
		private double inletsThickness;
		private int outletsCount;
		private int outletsConnectionsCount = 1;
		private double outletsOD;
		private double outletsThickness;
		private bool useDefaultConnectionEnd = true;
		private AlvaNix.ConnectionEndType connectionEndType = AlvaNix.ConnectionEndType.None;
		private AlvaNix.MaterialType connectionEndMaterialType;
		private int flangesPN;
		private AlvaNix.ConnectionEndType counterFlangeType = AlvaNix.ConnectionEndType.None;
		private bool isAutoHorizontalTraySupportsCount = true;
		private bool isAutoVerticalSupportsCount = true;
		private bool hasCornerStiffeners;
		private int horizontalTraySupportsCount;
		private int verticalSupportsCount;
		private AlvaNix.MaterialType horizontalTraySupportsMaterialType;
		private AlvaNix.MaterialType verticalSupportsMaterialType;
		private AlvaNix.DripTrayType dripTrayType;
		private AlvaNix.MaterialType dripTrayMaterialType;
		private AlvaNix.DropEliminatorType dropEliminatorType;
		private AlvaNix.MaterialType dropEliminatorFrameMaterialType;
		private AlvaNix.MaterialType dropEliminatorBladesMaterialType;
		private AlvaNix.CoverBoxType coverBoxType;
		private AlvaNix.MaterialType coverBoxMaterialType;
		private bool hasInletSideCoverPlate;
		private bool hasOutletSideCoverPlate;
		private AlvaNix.CoatingType polymericCoatingType;
		private AlvaNix.CoatingType metallicCoatingType;
		private AlvaNix.PicklingTypes picklingType;
		private bool isAdvancedMode;
		private bool isManualHeadersSelection;
		private bool isManualGasCircuitsCount;
		private bool needsHighEffCircuitation;
		private int circulationsCount = 1;
		private AlvaNix.ExternalVectorCode externalFluidCode;
		private AlvaNix.InternalVectorCode internalFluidCode;
		private VolumTemperatureCondition finsVolumTempCondition = VolumTemperatureCondition.None;
		private AirFlowRateUnit finsDryAirFlowRateUnit;
		private HeCalculationGoal finsCalcGoal;
		private InputType tubesFirstInputType;
		private InputType tubesSecondInputType;
		private GlycolPercType tubesGlycolPercType;
		private TubesFlowRateUnit tubesFlowRateUnit;
		private AirPressureUnit finsWorkPressureUnit;
		private HumidityInputType finsInletHumidityType;
		private CapacityUnit finsCapacityUnit;
		private double finsInletTemp = double.NaN;
		private double finsInletHumidity = double.NaN;
		private double finsWorkPressure = double.NaN;
		private double finsDryAirFlowRate = double.NaN;
		private double finsSafetyOnSurface = double.NaN;
		private double finsSafetyOnCapacity = double.NaN;
		private double finsFouling = double.NaN;
		private double finsOutletTemp = double.NaN;
		private double finsCapacity = double.NaN;
		/// <summary>
		/// Default tolerances for the fins calculation; FromWizardInputs does not touch them, so
		/// wizard-built inputs always carry these values.
		/// </summary>
		private double finsCapacityTolerance = 0.05;
		private double finsTemperatureTolerance = 0.35;
		private double tubesPressure = double.NaN;
		private double tubesMaxPressureDrop = double.NaN;
		private double tubesFouling = double.NaN;
		private double tubesMixtureConcentration = double.NaN;
		private double tubesInletTemp = double.NaN;
		private double tubesOutletTemp = double.NaN;
		private double tubesFlowRate = double.NaN;
		private double tubesCondensingPressure = double.NaN;
		private double tubesCondensingTemperature = double.NaN;
		private double tubesEvaporatingPressure = double.NaN;
		private double tubesEvaporatingTemperature = double.NaN;
		private double tubesSubcooling = double.NaN;
		private double tubesSuperheating = double.NaN;
		/// <summary>
		/// User-defined fluid properties start at 0 rather than NaN, unlike most of the
		/// thermodynamic doubles above.
		/// </summary>
		private double userDefinedReferenceTemperature;
		private double userDefinedDensity;
		private double userDefinedDynamicViscosity;
		private double userDefinedSpecificHeat;
		private double userDefinedThermalConductivity;
		// Frame quotes and norms, extra cost and packing, documentations and extras, defrost
		// resistors, coated parts and support sheets requested through the interop (properties in
		// HeatExchangerInputs.Extras.cs). NaN and empty mean "not given"; PackingCode.NONE means the
		// customer's packing, as CustomerData reads it.
		private double headersPlateFolderLength = double.NaN;
		private double quoteM = double.NaN;
		private string frameNormCode = "";
		private string headersNormCode = "";
		private string connectionEndNormCode = "";
		private double extraCost = double.NaN;
		private AlvaNix.PackingCode packingType = AlvaNix.PackingCode.NONE;
		private bool isSinglePacking;
		private int packingGroup;
		private bool hasMechanicalCalculations;
		private bool hasMaterialCertification;
		private bool hasOperatingManual;
		private bool hasWeldingBook;
		private bool hasDrawing2D;
		private bool hasDrawing3D;
		private bool hasQCP;
		private bool hasAHRI410Certification;
		private bool declarationOfEuropeanOriginPreference;
		private bool hasOtherProcedures;
		private bool hasStainlessSteelLabel;
		private bool isConstructionAsPerSample;
		private bool hasInspectionSocket;
		private double vt = double.NaN;
		private double pt = double.NaN;
		private int rt;
		private double inspectionDays = double.NaN;
		private int defrostResistorPairsCount;
		private AlvaNix.CoatingApplicability polymericCoatedParts;
		private AlvaNix.CoatingApplicability metallicCoatedParts;
		private double dripTrayThickness = double.NaN;
		private double horizontalTraySupportsThickness = double.NaN;
		private double verticalSupportsThickness = double.NaN;
		private double cornerStiffenersThickness = double.NaN;
		private AlvaNix.MaterialType cornerStiffenersMaterialType;
		/// <summary>
		/// The count and pointer of the working points travel together in the native record. After
		/// marshalling they describe a native array. Once FromIntPtr or the WorkingPoints setter
		/// has run, the pointer is a GCHandle to a managed array, and the property, Clone and the
		/// finalizer all assume that form.
		/// </summary>
		private int workingPointsCount;
		private IntPtr nativeWorkingPoints = IntPtr.Zero;
	}
}
