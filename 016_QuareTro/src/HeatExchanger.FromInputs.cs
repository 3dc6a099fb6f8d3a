/*
 * Builds a complete heat exchanger from one flat set of request inputs. Each requested code is
 * checked against the provider's materials or this instance's lookup tables, and the first code
 * that cannot be resolved raises HeatExchangerException with a short key. The work runs in stages:
 * settle the materials, copy the thermodynamic inputs, derive the operating conditions, then pick
 * tubes, fins, frame sheets, gas circuits, headers, supports, drop eliminator, cover parts and
 * coatings, usually taking the first match of a catalog filter. Later stages read earlier results:
 * the chosen tube's material feeds every sheet filter, the operating conditions feed header and
 * capillar filtering, and the plates' thickness is the fallback for supports. It ends by computing
 * constructive variables and applying documentation, extras and packing from the request.
 */
using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using ELTERIA.Interop;
using Material = QuareTro.Material;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// The chained constructor receives only the project, the provider and the heat exchanger
        /// type, and everything else is filled from heParams here. Members such as Type,
        /// Geometries, NormsData or the fluid tables are read before this body assigns them, so
        /// their values come from that chained call or from field initialisers.
        /// </summary>
        public HeatExchanger(ProjectData project, IDataProvider dataProvider, HeatExchangerInputs heParams, ProjectType projectType) : this(project, dataProvider, heParams.HeatExchangerType)
        {
            // Materials the request must name are looked up with TryGetValue and fail with a
            // specific key. Materials that have a rule-based default are read with the indexer
            // first and then replaced only when the request names something other than UNDEFINED.
            IReadOnlyDictionary<MaterialType, Material> materials = dataProvider.Materials;

            // Only the three panel codes count as collectors. The flag is read once, when choosing
            // the horizontal tray material below.
            bool isCollectorType = heParams.HeatExchangerType == HeatExchangerCode.SOLAR_THERMAL_PANEL || heParams.HeatExchangerType == HeatExchangerCode.ANTI_ICE_PANEL || heParams.HeatExchangerType == HeatExchangerCode.RADIANT_PANEL;

            (MaterialType defaultMainSheetMaterialType, MaterialType defaultHorizontalTraySupportsMaterialType) = FrameRules.GetDefaultTraysMaterial(heParams.FrameMaterialType);
            // The connection-end default depends on both the frame and the header material, so a
            // request that changes only the header material can still change the default
            // connection end.
            MaterialType defaultConnectionEndMaterialType = ConnectionEndsRules.GetDefaultConnectionEndsMaterial(heParams.FrameMaterialType, heParams.HeadersMaterialType);

            if (!materials.TryGetValue(heParams.TubesMaterialType, out Material tubesMaterial))
                throw new HeatExchangerException("InvalidTubesMaterial");

            // Fins material stays null for bare-tube exchangers, because the lookup is skipped
            // entirely when HasBareTubes is true.
            Material finsMaterial = null;
            if (!heParams.HasBareTubes && !materials.TryGetValue(heParams.FinsMaterialType, out finsMaterial))
                throw new HeatExchangerException("InvalidFinsMaterial");
            if (!materials.TryGetValue(heParams.FrameMaterialType, out Material frameMaterial))
                throw new HeatExchangerException("InvalidFrameMaterial");

            // An UNDEFINED header material means the headers use the tubes' material. Any other
            // value must exist in the materials table.
            Material headersMaterial = tubesMaterial;
            if (heParams.HeadersMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.HeadersMaterialType, out headersMaterial))
                throw new HeatExchangerException("InvalidHeaderMaterial");

            // The default is read with the indexer, so it is taken before the request is checked.
            // A requested material replaces it only if the lookup succeeds; otherwise the
            // constructor throws.
            Material connectionEndMaterial = materials[defaultConnectionEndMaterialType];
            if (heParams.ConnectionEndMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.ConnectionEndMaterialType, out connectionEndMaterial))
                throw new HeatExchangerException("InvalidConnectionEndMaterial");

            // The drip tray's default is the main-sheet material from FrameRules, and the
            // horizontal tray supports below use the second value from the same call.
            Material dripTrayMaterial = materials[defaultMainSheetMaterialType];
            if (heParams.DripTrayMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.DripTrayMaterialType, out dripTrayMaterial))
                throw new HeatExchangerException("InvalidSupportMaterial");

            Material horizontalTraySupportMaterial = materials[defaultHorizontalTraySupportsMaterialType];
            if (heParams.HorizontalTraySupportsMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.HorizontalTraySupportsMaterialType, out horizontalTraySupportMaterial))
                throw new HeatExchangerException("InvalidSupportMaterial");

            // Vertical supports default to the frame material, not to a rule-based default like
            // the trays.
            Material verticalSupportMaterial = frameMaterial;
            if (heParams.VerticalSupportsMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.VerticalSupportsMaterialType, out verticalSupportMaterial))
                throw new HeatExchangerException("InvalidSupportMaterial");

            // Corner stiffeners follow the vertical support material, whether that came from the
            // user or from the frame default, unless a corner stiffener material is requested.
            Material cornerStiffenerMaterial = verticalSupportMaterial;

            // Cover boxes also default to the frame material unless the request names another one.
            Material coverBoxMaterial = frameMaterial;
            if (heParams.CoverBoxMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.CoverBoxMaterialType, out coverBoxMaterial))
                throw new HeatExchangerException("InvalidCoverBoxMaterial");

            // The blades material stays null when the request leaves it UNDEFINED, and that null
            // is what the drop eliminator filters receive later.
            Material dropEliminatorBladesMaterial = null;
            if (heParams.DropEliminatorBladesMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.DropEliminatorBladesMaterialType, out dropEliminatorBladesMaterial))
                throw new HeatExchangerException("InvalidDropElimBladesMaterial");

            if (heParams.DropEliminatorFrameMaterialType != MaterialType.UNDEFINED && !materials.TryGetValue(heParams.DropEliminatorFrameMaterialType, out _))
                throw new HeatExchangerException("InvalidDropElimMaterial");

            // Collector panels always get frame-material trays, and so does any request that
            // leaves the tray-support material UNDEFINED. Only a non-collector with an explicit
            // material uses horizontalTraySupportMaterial. Example: a radiant panel with a
            // requested stainless tray material still uses the frame material here.
            Material horizontalTraysMaterial = isCollectorType || heParams.HorizontalTraySupportsMaterialType == MaterialType.UNDEFINED ? frameMaterial : horizontalTraySupportMaterial;

            // INPUTS
            Reference = heParams.Reference;
            BatchCount = heParams.BatchCount;
            // Any year before 1700 is treated as "no date given", which includes a default
            // DateTime (year 1), and the project's default delivery date is used instead.
            DeliveryDate = heParams.DeliveryDate.Year < 1700 ? project.DefaultDeliveryDate : heParams.DeliveryDate;

            if (!Geometries.TryGetValue(heParams.GeometryType, out Geometry geometry))
                throw new HeatExchangerException("InvalidGeometry");
            Geometry = geometry;

            CustomerNotes = heParams.Notes;

            ProjectType = projectType;
            // The validator instance depends only on the project type, which is assigned on the
            // line just above it.
            Validator = HeValidatorsFactory.GetInstance(projectType);

            Purpose = heParams.OperationalPurpose;

            // A nested conditional. UNDEFINED selects the type's default internal fluid. Any other
            // code must be in InternalFluids, or InvalidInternalFluid is thrown from inside the
            // expression. The external fluid on the next line follows the same pattern.
            ThermodynamicData.TubesSide.Fluid = heParams.InternalFluidCode != InternalVectorCode.UNDEFINED ? !InternalFluids.TryGetValue(heParams.InternalFluidCode, out InternalVector internalFluid) ? throw new HeatExchangerException("InvalidInternalFluid") : internalFluid : Type.DefaultIntFluid;
            ThermodynamicData.FinsSide.Fluid = heParams.ExternalFluidCode != ExternalVectorCode.UNDEFINED ? !ExternalFluids.TryGetValue(heParams.ExternalFluidCode, out ExternalVector externalFluid) ? throw new HeatExchangerException("InvalidExternalFluid") : externalFluid : Type.DefaultExtFluid;

            // Type defaults are keyed by the fluid resolved just above, so this line must stay
            // after the fluid assignment. The defaults supply the minimum test pressure and the
            // default connection end type later on.
            HeTypeDefaults defaults = Type.DefaultsForInternalFluid[ThermodynamicData.TubesSide.Fluid];

            // An empty filter result aborts construction. Otherwise the first method is the
            // fallback choice.
            var testingMethods = FilterTestingMethods();
            if (!testingMethods.Any())
                throw new HeatExchangerException("InvalidTestingMethod");
            var firstTestingMethod = testingMethods.First();
            // Exchangers with distributors ask for GAS_N2 from the filtered list, with the first
            // method passed as the fallback. Other exchangers simply take the first method.
            OperatingConditions.TestingMethod = Type.HasDistributors ? testingMethods.GetIfContains(TestingMethod.GAS_N2, firstTestingMethod) : firstTestingMethod;

            ThermodynamicData.TubesSide.UserDefinedFluidProperties = new UserDefinedFluidProperties(heParams.UserDefinedFluidSign, heParams.UserDefinedReferenceTemperature, heParams.UserDefinedDensity, heParams.UserDefinedDynamicViscosity, heParams.UserDefinedSpecificHeat, heParams.UserDefinedThermalConductivity);

            ThermodynamicData.IsAdvancedMode = heParams.IsAdvancedMode;

            // Both circuit flags are set from the same request value, so they always start out
            // equal.
            CircuitData.Zeller = heParams.NeedsHighEffCircuitation;
            CircuitData.IsHighEfficiencyCircuitation = heParams.NeedsHighEffCircuitation;
            IsManualHeadersSelection = heParams.IsManualHeadersSelection;

            ThermodynamicData.TubesSide.CirculationsCount = heParams.CirculationsCount;

            ThermodynamicData.FinsSide.VolumTempCondition = heParams.FinsVolumTempCondition;
            ThermodynamicData.FinsSide.DryAirFlowRateUnit = heParams.FinsDryAirFlowRateUnit;
            ThermodynamicData.FinsSide.CalcGoal = heParams.FinsCalcGoal;
            ThermodynamicData.FinsSide.CapacityTolerance = heParams.FinsCapacityTolerance;
            ThermodynamicData.FinsSide.TemperatureTolerance = heParams.FinsTemperatureTolerance;

            ThermodynamicData.TubesSide.FirstInputType = heParams.TubesFirstInputType;
            ThermodynamicData.TubesSide.SecondInputType = heParams.TubesSecondInputType;
            ThermodynamicData.TubesSide.GlycolPercType = heParams.TubesGlycolPercType;
            ThermodynamicData.TubesSide.FlowRateInputUoM = heParams.TubesFlowRateUnit;
            ThermodynamicData.FinsSide.WorkPressureUnit = heParams.FinsWorkPressureUnit;
            ThermodynamicData.FinsSide.InletHumidityType = heParams.FinsInletHumidityType;
            ThermodynamicData.FinsSide.CapacityUnit = heParams.FinsCapacityUnit;

            // Every numeric input in this block maps NaN to 0, so an absent value reaches the
            // thermodynamic data as zero rather than as NaN.
            ThermodynamicData.FinsSide.InletTemp = double.IsNaN(heParams.FinsInletTemp) ? 0 : heParams.FinsInletTemp;
            ThermodynamicData.FinsSide.InletHumidity = double.IsNaN(heParams.FinsInletHumidity) ? 0 : heParams.FinsInletHumidity;
            ThermodynamicData.FinsSide.WorkPressureInput = double.IsNaN(heParams.FinsWorkPressure) ? 0 : heParams.FinsWorkPressure;
            // The dry air flow is converted using the request's finned length and height directly,
            // because FinnedLength and FinnedHeight on this object are only assigned further down.
            ThermodynamicData.FinsSide.DryAirFlowRate = double.IsNaN(heParams.FinsDryAirFlowRate) ? 0 : ThermodynamicData.FinsSide.UoMDryFlowRateToMass(heParams.FinsDryAirFlowRate, heParams.FinnedLength, heParams.FinnedHeight);
            ThermodynamicData.FinsSide.SafetyOnSurface = double.IsNaN(heParams.FinsSafetyOnSurface) ? 0 : heParams.FinsSafetyOnSurface;
            ThermodynamicData.FinsSide.SafetyOnCapacity = double.IsNaN(heParams.FinsSafetyOnCapacity) ? 0 : heParams.FinsSafetyOnCapacity;
            ThermodynamicData.FinsSide.Fouling = double.IsNaN(heParams.FinsFouling) ? 0 : heParams.FinsFouling;
            ThermodynamicData.FinsSide.OutletTempDesign = double.IsNaN(heParams.FinsOutletTemp) ? 0 : heParams.FinsOutletTemp;
            ThermodynamicData.FinsSide.CapacityDesign = double.IsNaN(heParams.FinsCapacity) ? 0 : heParams.FinsCapacity;

            ThermodynamicData.TubesSide.PressureAtFluidInlet = double.IsNaN(heParams.TubesPressure) ? 0 : heParams.TubesPressure;
            ThermodynamicData.TubesSide.MaxPressureDrop = double.IsNaN(heParams.TubesMaxPressureDrop) ? 0 : heParams.TubesMaxPressureDrop;
            ThermodynamicData.TubesSide.Fouling = double.IsNaN(heParams.TubesFouling) ? 0 : heParams.TubesFouling;
            ThermodynamicData.TubesSide.MixtureConcentration = double.IsNaN(heParams.TubesMixtureConcentration) ? 0 : heParams.TubesMixtureConcentration;
            ThermodynamicData.TubesSide.InletTemp = double.IsNaN(heParams.TubesInletTemp) ? 0 : heParams.TubesInletTemp;
            ThermodynamicData.TubesSide.OutletTempDesign = double.IsNaN(heParams.TubesOutletTemp) ? 0 : heParams.TubesOutletTemp;
            ThermodynamicData.TubesSide.InputUnitFlowRate = double.IsNaN(heParams.TubesFlowRate) ? 0 : heParams.TubesFlowRate;
            ThermodynamicData.TubesSide.CondensingPressure = double.IsNaN(heParams.TubesCondensingPressure) ? 0 : heParams.TubesCondensingPressure;
            ThermodynamicData.TubesSide.CondensingTemperature = double.IsNaN(heParams.TubesCondensingTemperature) ? 0 : heParams.TubesCondensingTemperature;
            ThermodynamicData.TubesSide.EvaporatingPressure = double.IsNaN(heParams.TubesEvaporatingPressure) ? 0 : heParams.TubesEvaporatingPressure;
            ThermodynamicData.TubesSide.EvaporatingTemperature = double.IsNaN(heParams.TubesEvaporatingTemperature) ? 0 : heParams.TubesEvaporatingTemperature;
            ThermodynamicData.TubesSide.Subcooling = double.IsNaN(heParams.TubesSubcooling) ? 0 : heParams.TubesSubcooling;
            ThermodynamicData.TubesSide.Superheating = double.IsNaN(heParams.TubesSuperheating) ? 0 : heParams.TubesSuperheating;

            // For single-phase coils, the first and second inputs are copied from whichever
            // request field their input type names, again with NaN becoming 0. Example:
            // FirstInputType FlowRate and SecondInputType InletTemp give FirstInput =
            // TubesFlowRate and SecondInput = TubesInletTemp. Any other input type throws
            // ThermodynamicException.
            if (Type.IsMonoPhaseCoil)
            {
                switch (heParams.TubesFirstInputType)
                {
                    case InputType.InletTemp:
                        ThermodynamicData.TubesSide.FirstInput = double.IsNaN(heParams.TubesInletTemp) ? 0 : heParams.TubesInletTemp;
                        break;
                    case InputType.OutletTemp:
                        ThermodynamicData.TubesSide.FirstInput = double.IsNaN(heParams.TubesOutletTemp) ? 0 : heParams.TubesOutletTemp;
                        break;
                    case InputType.FlowRate:
                        ThermodynamicData.TubesSide.FirstInput = double.IsNaN(heParams.TubesFlowRate) ? 0 : heParams.TubesFlowRate;
                        break;
                    default:
                        throw new ThermodynamicException("InvalidFirstInput");
                }

                switch (heParams.TubesSecondInputType)
                {
                    case InputType.InletTemp:
                        ThermodynamicData.TubesSide.SecondInput = double.IsNaN(heParams.TubesInletTemp) ? 0 : heParams.TubesInletTemp;
                        break;
                    case InputType.OutletTemp:
                        ThermodynamicData.TubesSide.SecondInput = double.IsNaN(heParams.TubesOutletTemp) ? 0 : heParams.TubesOutletTemp;
                        break;
                    case InputType.FlowRate:
                        ThermodynamicData.TubesSide.SecondInput = double.IsNaN(heParams.TubesFlowRate) ? 0 : heParams.TubesFlowRate;
                        break;
                    default:
                        throw new ThermodynamicException("InvalidSecondInput");
                }
            }
            else if (Type.IsBiPhaseCoil)
            {
                // For two-phase coils, the chosen input type overwrites the condensing value, and
                // the evaporating value too, with the request value as given. The evaporating
                // value is kept only for the DXA_COOLING and DXA_HOT_GAS groups and is set to 0
                // for the rest. Other input types leave the values from the block above unchanged.
                switch (heParams.TubesFirstInputType)
                {
                    case InputType.EvapCondTemp:
                        ThermodynamicData.TubesSide.CondensingTemperature = heParams.TubesCondensingTemperature;
                        ThermodynamicData.TubesSide.EvaporatingTemperature = Type.Group == HeatExchangerGroup.DXA_COOLING || Type.Group == HeatExchangerGroup.DXA_HOT_GAS ? heParams.TubesEvaporatingTemperature : 0;
                        break;
                    case InputType.EvapCondPress:
                        ThermodynamicData.TubesSide.CondensingPressure = heParams.TubesCondensingPressure;
                        ThermodynamicData.TubesSide.EvaporatingPressure = Type.Group == HeatExchangerGroup.DXA_COOLING || Type.Group == HeatExchangerGroup.DXA_HOT_GAS ? heParams.TubesEvaporatingPressure : 0;
                        break;
                }

                ThermodynamicData.TubesSide.Subcooling = double.IsNaN(heParams.TubesSubcooling) ? 0 : heParams.TubesSubcooling;
                ThermodynamicData.TubesSide.Superheating = double.IsNaN(heParams.TubesSuperheating) ? 0 : heParams.TubesSuperheating;
            }

            // Each requested working point becomes a new WorkingPoint appended to
            // AdditionalWorkingPoints, keeping the request's order.
            foreach (WorkingPointInputs wp in heParams.WorkingPoints)
                AdditionalWorkingPoints.Add(new WorkingPoint(wp));

            // Design conditions are computed once the fluids, the thermodynamic inputs and the
            // working points are in place. Only their minimum temperature, maximum temperature and
            // maximum pressure are used, and only as fallbacks for NaN request values.
            var designOperatingConditions = GetDesignOperatingConditions(out _, out _, out _, true);
            double defaultMinOperatingTemperature = designOperatingConditions.minTemp;
            double defaultMaxOperatingTemperature = designOperatingConditions.maxTemp;
            double defaultMaxOperatingPressure = designOperatingConditions.maxPress;

            OperatingConditions.MinTemp = double.IsNaN(heParams.MinOperatingTemperature) ? defaultMinOperatingTemperature : heParams.MinOperatingTemperature;
            OperatingConditions.MaxTemp = double.IsNaN(heParams.MaxOperatingTemperature) ? defaultMaxOperatingTemperature : heParams.MaxOperatingTemperature;
            OperatingConditions.MaxPressure = double.IsNaN(heParams.MaxOperatingPressure) ? defaultMaxOperatingPressure : heParams.MaxOperatingPressure;

            // The test pressure is the larger of the type default and the rule minimum derived
            // from the final maximum pressure. Example: a default of 30 and a rule minimum of 25
            // give 30.
            OperatingConditions.TestPressure = Math.Max(defaults.TestPressure, OperatingConditionsRules.GetMinimumTestingPressure(OperatingConditions.MaxPressure));

            // ThermCalc and Recovery projects pass true to the working-position filter, and every
            // other project type passes null.
            bool? onlyCanNotUseNonStockItems = (ProjectType == ProjectType.ThermCalc || ProjectType == ProjectType.Recovery) ? true : null;
            IEnumerable<WorkingPosition> AllowedWorkingPositions = FilterWorkingPositions(heParams.IsTopInlet, heParams.IsCounterFlow, heParams.WorkingPositionType, heParams.InletsCount > 0, heParams.HeadersOrientation, onlyCanNotUseNonStockItems);

            // A defined working position is preferred. When only UNDEFINED entries are allowed,
            // the first of them is used. When the filtered set is empty, WorkingPositionNotFound
            // is thrown.
            WorkingPosition = AllowedWorkingPositions.FirstOrDefault(v => v != WorkingPosition.UNDEFINED) ?? AllowedWorkingPositions.FirstOrDefault() ?? throw new HeatExchangerException("WorkingPositionNotFound");
            RowsCount = heParams.RowsCount;

            CircuitsCount = heParams.CircuitsCount;
            // A positive circuit count marks the count as manual, and 0 leaves it to be computed.
            IsManualCircuitsCount = heParams.CircuitsCount > 0;

            DimensioningType = heParams.DimensioningType;
            FinnedLength = double.IsNaN(heParams.FinnedLength) ? 0 : heParams.FinnedLength;
            FinnedHeight = double.IsNaN(heParams.FinnedHeight) ? 0 : heParams.FinnedHeight;
            CoilSectionsCount = 1;
            CoilSectionId = 0;

            FinsData.HasBareTubes = heParams.HasBareTubes;

            // A zero thickness is passed as null, so the filter gets no requested thickness. The
            // same zero-to-null step is used for fin, capillar, inlet and outlet sizes below.
            TubesData.Tube = FilterTubes(heParams.HasBareTubes, tubesMaterial, heParams.TubesThickness == 0 ? null : heParams.TubesThickness).FirstOrDefault() ?? throw new HeatExchangerException("NoTubesFound");
            // The tube norm is the first one compatible with NormsData, and it is required.
            TubesData.Norm = TubesData.Tube.GetCompatibleNorms(NormsData).FirstOrDefault() ?? throw new HeatExchangerException("NoTubeNormFound");
            // The bend joint uses the geometry's default bend for the chosen tube. It is filtered
            // by norms and operating conditions and may stay null, since no exception follows the
            // FirstOrDefault.
            TubesData.BendTubeJoint = HeComponentsFilters.FilterBy(TubesData.Tube.GetSupportedJoints(Geometry.DefaultBends[TubesData.Tube]), NormsData, OperatingConditions).FirstOrDefault();

            if (!heParams.HasBareTubes)
            {
                FilterFins(TubesData.Tube.Material, false, heParams.FinsShape, null, finsMaterial, heParams.FinsThickness == 0 ? null : heParams.FinsThickness).SelectMany(v => Geometry.GetFinPitchesForFin(v, ProjectType)).Distinct();
                FinsData.IsAutoFinsPitch = heParams.IsAutoFinsPitch;
                double? finsPitch = default;
                // With automatic pitch, finsPitch stays null and the fin filter receives no pitch.
                // A manual pitch must be greater than 0 or InvalidFinsPitch is thrown.
                if (!FinsData.IsAutoFinsPitch)
                {
                    finsPitch = heParams.FinsPitch;
                    FinsData.FinPitch = finsPitch.Value > 0 ? finsPitch.Value : throw new HeatExchangerException("InvalidFinsPitch");
                }

                // The fin must exist, but its norm may remain null when no compatible norm is
                // found.
                FinsData.Fin = FilterFins(tubesMaterial, FinsData.HasBareTubes, heParams.FinsShape, finsPitch, finsMaterial, heParams.FinsThickness == 0 ? null : heParams.FinsThickness).FirstOrDefault() ?? throw new HeatExchangerException("NoFinsFound");
                FinsData.Norm = FinsData.Fin.GetCompatibleNorms(NormsData, true).FirstOrDefault();
            }

            // Plates and shoulders use the same filter arguments apart from usability. Automatic
            // frame thickness passes null so the filter gets no requested thickness.
            FrameData.Plates = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Plates, frameMaterial, heParams.IsFrameAutoThickness ? null : heParams.FrameThickness).FirstOrDefault() ?? throw new HeatExchangerException("NoPlatesFound");
            FrameData.Shoulders = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Shoulders, frameMaterial, heParams.IsFrameAutoThickness ? null : heParams.FrameThickness).FirstOrDefault() ?? throw new HeatExchangerException("NoShouldersFound");
            // Without a requested code, the frame norm is the first compatible one. With a code,
            // it must match one of those same compatible norms.
            FrameData.Norm = FrameData.Shoulders.GetCompatibleNorms(NormsData, true).FirstOrDefault() ?? throw new HeatExchangerException("NoFrameNormFound");
            // A requested frame norm must be one of the compatible norms.
            if (!string.IsNullOrEmpty(heParams.FrameNormCode))
                FrameData.Norm = FrameData.Shoulders.GetCompatibleNorms(NormsData, true).FirstOrDefault(v => v.Code == heParams.FrameNormCode) ?? throw new HeatExchangerException("InvalidFrameNormCode");

            FrameData.IsFrameAutoDepth = heParams.IsFrameAutoDepth;
            FrameData.IsFrameAutoThickness = heParams.IsFrameAutoThickness;
            FrameData.IsDuctExecution = heParams.IsDuctExecution;

            if (heParams.DripTrayType != DripTrayType.NOT_PRESENT)
            {
                FrameData.DripTrayType = heParams.DripTrayType;
                // The drip tray uses the requested thickness only when it resolves above 0.
                // Otherwise it matches the plates' thickness. With no drip tray,
                // FrameData.DripTrayType is not touched.
                FrameData.DripTray = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Supports, dripTrayMaterial, heParams.DripTrayThickness.Resolve(0.0) > 0 ? heParams.DripTrayThickness : FrameData.Plates.Thickness).FirstOrDefault() ??
                    throw new HeatExchangerException("DripTrayNotFound");
            }

            // Standard folder lengths take the dimensions and weight as they stand at this point.
            // They also take a flag for a single-circuit INLET_TOP_HORIZONTAL position and the
            // largest outlet header OD, which is 0 when there are no outlets.
            var (defaultTopFolderLength, defaultBottomFolderLength) = FrameData.GetStandardShouldersFoldersLength(DimensioningType, OverallHeight, FinnedHeight, FinnedLength,
                                                                      Weight,
                                                                      WorkingPosition.HeadersOrientation == WpHeadersOrientation.INLET_TOP_HORIZONTAL
                                                                  &&
                                                                  CircuitsCount == 1,
                                                                      OutletsData?.Select(h => h.Header.OD).DefaultIfEmpty(0).Max() ?? 0);

            // Dimensioning types with an overall height always use the standard folder lengths.
            // Otherwise a requested length is used only when it is positive. The bottom folder
            // follows the same rule.
            FrameData.TopFolderLength = EnumsHelper.HasOverallHeight(DimensioningType) || heParams.TopFolderLength <= 0 ? defaultTopFolderLength : heParams.TopFolderLength;
            FrameData.BottomFolderLength = EnumsHelper.HasOverallHeight(DimensioningType) || heParams.BottomFolderLength <= 0 ? defaultBottomFolderLength : heParams.BottomFolderLength;

            IsManualGasCircuitsCount = heParams.IsManualGasCircuitsCount;

            if (heParams.GasCircuitsCount > 0)
            {
                // Circuits are spread as evenly as possible across gas circuits, with the first
                // `remainder` gas circuits each feeding one more. Example: 10 circuits and 3 gas
                // circuits give 3 remainder 1, so the fed counts are 4, 3 and 3. Because
                // `remainder` keeps decreasing, it goes negative after the extra circuits are
                // handed out.
                int tubesPerCircuit = Math.DivRem(CircuitsCount, heParams.GasCircuitsCount, out int remainder);

                // Capillars use the tubes' material when at least one capillar in that material
                // passes the tube-level filter. Otherwise they fall back to the header material.
                Material materialForCapillars = TubesData.FilterCapillars(NormsData, OperatingConditions, tubesMaterial).Any() ? tubesMaterial : headersMaterial;
                for (int iterator = 0; iterator < heParams.GasCircuitsCount; iterator++)
                {

                    GasCircuitData gasCircuitData = AddGasCircuit();
                    gasCircuitData.FedCircuitsCount = tubesPerCircuit + (remainder > 0 ? 1 : 0);
                    remainder--;
                    // Capillars in stock are ranked first. The top candidate must carry an item,
                    // or NoCapillarsFound is thrown.
                    gasCircuitData.Capillar = gasCircuitData.FilterCapillars(NormsData, OperatingConditions, materialForCapillars, heParams.CapillarsOD == 0 ? null : heParams.CapillarsOD, heParams.CapillarsThickness == 0 ? null : heParams.CapillarsThickness).OrderByDescending(c => c.Item.IsOnStock).FirstOrDefault().Item ?? throw new HeatExchangerException("NoCapillarsFound");
                    (JointedItem<StockDistributor> distributor1, JointedItem<StockDistributor> distributor2) = gasCircuitData.FindDistributorsPair(NormsData, OperatingConditions, gasCircuitData.Capillar.OD, gasCircuitData.FedCircuitsCount);
                    // Only the first distributor of the pair is required. The second is stored as
                    // returned, even when it holds no value.
                    if (!(distributor1 != default))
                        throw new HeatExchangerException("NoDistributorFound");
                    gasCircuitData.Distributor1 = distributor1;
                    gasCircuitData.Distributor2 = distributor2;
                }
            }

            if (heParams.InletsCount > 0)
            {
                HeaderData headerData = AddInlet();
                double? inletsOD = heParams.InletsOD == 0 ? null : heParams.InletsOD;
                double? inletsThickness = heParams.InletsThickness == 0 ? null : heParams.InletsThickness;
                // Inlets and outlets both use the type default connection end when the request
                // asks for it, and the requested type otherwise.
                ConnectionEndType connectionEndType = heParams.UseDefaultConnectionEnd ? defaults.ConnectionEndType : heParams.ConnectionEndType;

                // Header candidates are filtered by type, norms, operating conditions, header
                // material, circuit count and the optional OD and thickness. The first candidate
                // must carry an item.
                headerData.Header = TubesData.FilterHeaders(Type, NormsData, OperatingConditions, headersMaterial, circuitsCount: CircuitsCount, od: inletsOD, thickness: inletsThickness).FirstOrDefault().Item ?? throw new HeatExchangerException("NoHeaderFound");
                headerData.ConnectionData.Count = heParams.InletsConnectionsCount;

                // Both caps are the supported cap with the lowest joint cost, so top and bottom
                // always get the same cap.
                headerData.TopCap = headerData.Header.SupportedCaps.OrderBy(v => v.Joint.Cost).FirstOrDefault();
                headerData.BottomCap = headerData.Header.SupportedCaps.OrderBy(v => v.Joint.Cost).FirstOrDefault();

                headerData.Length = headerData.GetHeaderLength(FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount);
                // With no requested header norm code, any compatible norm passes and the first one
                // is taken. With a code, only a norm with that code is accepted.
                headerData.Norm = headerData.Header.GetCompatibleNorms(NormsData).FirstOrDefault(v => string.IsNullOrEmpty(heParams.HeadersNormCode) || v.Code == heParams.HeadersNormCode) ?? throw new HeatExchangerException("NoInletHeaderNormFound");

                // Sorting descending on a boolean puts ALIGNED joints first. Example: candidates
                // [angled, aligned] yield the aligned one, and when none is aligned the filter's
                // first candidate is kept.
                headerData.ConnectionData.Connection = headerData.FilterConnections(NormsData, OperatingConditions, headerData.Norm, inletsOD, headerData.Header.Thickness).ToList().OrderByDescending(v => v.Joint.Configuration == JointConfiguration.ALIGNED).FirstOrDefault();

                if (!headerData.ConnectionData.Connection.HasItem)
                    throw new HeatExchangerException("NoConnectionsFound");

                // A flange PN is passed only when it is above 1. If the requested connection end
                // type finds nothing, one retry uses the same type with its alternative joint. The
                // result may still be empty after that.
                JointedItem<StockConnectionEnd> connectionEnd = headerData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, Type, connectionEndType, connectionEndMaterial, pn: heParams.FlangesPN > 1 ? heParams.FlangesPN : null).FirstOrDefault();
                if (connectionEnd == default)
                    connectionEnd = headerData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, Type, AlvaNix.EnumsHelper.GetConnectionEndTypeWithAlternativeJoint(connectionEndType), connectionEndMaterial, pn: heParams.FlangesPN > 1 ? heParams.FlangesPN : null).FirstOrDefault();

                headerData.ConnectionData.ConnectionEnd = connectionEnd;
                headerData.ConnectionData.CouplingConnectionEnd = connectionEnd.Item == null ? default : connectionEnd.Item.GetCouplingConnectionEnds(headerData.Header).FirstOrDefault();
                // Because ?? binds tighter than ?:, an empty connection end gives a null norm
                // without throwing. A present connection end throws InvalidConnectionEndNorm when
                // no compatible norm matches the requested code.
                headerData.ConnectionData.ConnectionEndNorm = connectionEnd.Item == null ? null : connectionEnd.Item.GetCompatibleNorms(NormsData).FirstOrDefault(v => string.IsNullOrEmpty(heParams.ConnectionEndNormCode) || v.Code == heParams.ConnectionEndNormCode) ?? throw new HeatExchangerException("InvalidConnectionEndNorm");

                if (heParams.CounterFlangeType != ConnectionEndType.NO_COUNTERFLANGE)
                {
                    // A counter flange is filtered only when one is requested, and then it must be
                    // found.
                    headerData.ConnectionData.CounterFlange = headerData.ConnectionData.FilterCounterFlanges(NormsData, OperatingConditions, Type, heParams.CounterFlangeType, connectionEndMaterial).FirstOrDefault() ?? throw new HeatExchangerException("NoInletCounterFlangeFound");
                }

                // Extra inlets are copies built from the first one, each with its own length and
                // connection count. Example: InletsCount 3 adds two copies, giving three inlet
                // headers in total.
                for (int i = 1; i < heParams.InletsCount; i++)
                {
                    HeaderData newInletHeader = new HeaderData(headerData, TubesData);
                    newInletHeader.Length = newInletHeader.GetHeaderLength(FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount);
                    newInletHeader.ConnectionData.Count = heParams.InletsConnectionsCount;
                    HeadersData.Add(newInletHeader);
                }

                double headersPlateFolderLength = FrameData.HeadersPlateFolderLength;
                double bottomFolderLength = FrameData.BottomFolderLength;
                // The largest inlet OD is 0 when there are no inlets. Connection lengths are then
                // computed for every header in HeadersData, not only for the ones just added.
                double inletsMaxOD = InletsCount > 0 ? InletsData.Max(v => v.Header?.OD) ?? 0 : 0;
                bool hasCoverBoxOrDrip = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;

                foreach (HeaderData header in HeadersData)
                {
                    header.ConnectionData.Length = HeaderRules.GetConnectionLength(QuoteM, FinnedLength, inletsMaxOD, header.Header.OD, headersPlateFolderLength, bottomFolderLength,
                        header.IsInlet, hasCoverBoxOrDrip, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);
                }
            }

            // Outlets repeat the inlet sequence: header, caps, length, norm, connection,
            // connection end with its fallback, optional counter flange, and copies.
            if (heParams.OutletsCount > 0)
            {
                HeaderData headerData = AddOutlet();

                double? outletsOD = heParams.OutletsOD == 0 ? null : heParams.OutletsOD;
                double? outletsThickness = heParams.OutletsThickness == 0 ? null : heParams.OutletsThickness;
                ConnectionEndType connectionEndType = heParams.UseDefaultConnectionEnd ? defaults.ConnectionEndType : heParams.ConnectionEndType;

                headerData.Header = TubesData.FilterHeaders(Type, NormsData, OperatingConditions, headersMaterial, circuitsCount: CircuitsCount, od: outletsOD, thickness: outletsThickness).FirstOrDefault().Item ?? throw new HeatExchangerException("NoHeaderFound");
                headerData.ConnectionData.Count = heParams.OutletsConnectionsCount;

                headerData.TopCap = headerData.Header.SupportedCaps.OrderBy(v => v.Joint.Cost).FirstOrDefault();
                headerData.BottomCap = headerData.Header.SupportedCaps.OrderBy(v => v.Joint.Cost).FirstOrDefault();

                headerData.Length = headerData.GetHeaderLength(FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount);

                headerData.Norm = headerData.Header.GetCompatibleNorms(NormsData).FirstOrDefault(v => string.IsNullOrEmpty(heParams.HeadersNormCode) || v.Code == heParams.HeadersNormCode) ?? throw new HeatExchangerException("NoOutletNormFound");

                headerData.ConnectionData.Connection = headerData.FilterConnections(NormsData, OperatingConditions, headerData.Norm,
                                                                                    outletsOD, headerData.Header.Thickness).ToList().OrderByDescending(v => v.Joint.Configuration == JointConfiguration.ALIGNED).FirstOrDefault();

                if (!headerData.ConnectionData.Connection.HasItem)
                    throw new HeatExchangerException("NoConnectionsFound");

                JointedItem<StockConnectionEnd> connectionEnd = headerData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, Type, connectionEndType, connectionEndMaterial, pn: heParams.FlangesPN > 1 ? heParams.FlangesPN : null).FirstOrDefault();
                if (connectionEnd == default)
                    connectionEnd = headerData.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, Type, AlvaNix.EnumsHelper.GetConnectionEndTypeWithAlternativeJoint(connectionEndType), connectionEndMaterial, pn: heParams.FlangesPN > 1 ? heParams.FlangesPN : null).FirstOrDefault();

                headerData.ConnectionData.ConnectionEnd = connectionEnd;
                headerData.ConnectionData.CouplingConnectionEnd = connectionEnd.Item == null ? default : connectionEnd.Item.GetCouplingConnectionEnds(headerData.Header).FirstOrDefault();
                headerData.ConnectionData.ConnectionEndNorm = connectionEnd.Item == null ? null : connectionEnd.Item.GetCompatibleNorms(NormsData).FirstOrDefault(v => string.IsNullOrEmpty(heParams.ConnectionEndNormCode) || v.Code == heParams.ConnectionEndNormCode) ?? throw new HeatExchangerException("InvalidConnectionEndNorm");

                if (heParams.CounterFlangeType != ConnectionEndType.NO_COUNTERFLANGE)
                {
                    headerData.ConnectionData.CounterFlange = headerData.ConnectionData.FilterCounterFlanges(NormsData, OperatingConditions, Type, heParams.CounterFlangeType, connectionEndMaterial).FirstOrDefault() ?? throw new HeatExchangerException("NoOutletCounterFlangeFound");
                }

                for (int i = 1; i < heParams.OutletsCount; i++)
                {
                    HeaderData newOutletHeader = new HeaderData(headerData, TubesData);
                    newOutletHeader.Length = newOutletHeader.GetHeaderLength(FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount);
                    newOutletHeader.ConnectionData.Count = heParams.OutletsConnectionsCount;
                    HeadersData.Add(newOutletHeader);
                }

                double headersPlateFolderLength = FrameData.HeadersPlateFolderLength;
                double bottomFolderLength = FrameData.BottomFolderLength;
                // By this stage the inlets already exist, so the outlet connection lengths use the
                // real inlet maximum OD. The loop also recomputes the inlet lengths with the same
                // inputs.
                double inletsMaxOD = InletsCount > 0 ? InletsData.Max(v => v.Header?.OD) ?? 0 : 0;
                bool hasCoverBoxOrDrip = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;

                foreach (HeaderData header in HeadersData)
                {
                    header.ConnectionData.Length = HeaderRules.GetConnectionLength(QuoteM, FinnedLength, inletsMaxOD, header.Header.OD, headersPlateFolderLength, bottomFolderLength,
                        header.IsInlet, hasCoverBoxOrDrip, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);
                }
            }

            // The leg-header joint is filtered against the first header in HeadersData. If the
            // request asked for neither inlets nor outlets, NoHeaderFound is thrown here.
            TubesData.LegHeaderJoint = TubesData.FilterLegHeaderJoint((HeadersData.FirstOrDefault() ?? throw new HeatExchangerException("NoHeaderFound")).Header, NormsData, OperatingConditions).FirstOrDefault();

            // A stacked-section count of 0 is computed, and any other value is used as given.
            StackedSectionsCount = heParams.StackedSections == 0 ? GetStackedSectionsCount() : heParams.StackedSections;

            foreach (GasCircuitData gasCircuitData in GasCircuitsData)
            {
                // Capillar lengths are set after the stacked-section count above, because the
                // computed length depends on it. A positive requested length overrides the
                // computed one for every gas circuit.
                gasCircuitData.CapillarsLength = heParams.CapillarsLength > 0 ? heParams.CapillarsLength : gasCircuitData.GetCapillarsLength(FinnedHeight, StackedSectionsCount);
            }

            FrameData.IsVerticalSupportsAutoCount = heParams.IsAutoVerticalSupportsCount;
            FrameData.IsHorizontalTraySupportAutoCount = heParams.IsAutoHorizontalTraySupportsCount;

            FrameData.VerticalSupportsCount = heParams.IsAutoVerticalSupportsCount ? FrameData.GetVerticalSupportsCount(FinnedLength, RowsCount, FinsData.HasBareTubes, Geometry) : heParams.VerticalSupportsCount;
            // One tray count feeds two fields. A heating-coil-only type gets it as horizontal
            // supports with no intermediate trays, and every other type gets the reverse.
            int traysCount = heParams.IsAutoHorizontalTraySupportsCount ? FrameData.GetHorizontalSupportsOrTraysCount(FinnedHeight) : heParams.HorizontalTraySupportsCount;

            FrameData.HorizontalSupportsCount = Type.IsHeatingCoilOnly ? traysCount : 0;
            FrameData.IntermediateTraysCount = Type.IsHeatingCoilOnly ? 0 : traysCount;
            // Corner stiffeners exist only when HasCornerStiffeners is exactly true. Their count
            // is derived from the vertical supports count.
            FrameData.CornerStiffenersCount = heParams.HasCornerStiffeners == true ? FrameRules.GetCornerStiffenersCount(FrameData.VerticalSupportsCount) : 0;

            // Each support sheet is filtered only when its count is positive. A thickness that
            // does not resolve above 0 falls back to the plates' thickness.
            if (FrameData.VerticalSupportsCount > 0)
                FrameData.VerticalSupport =
                    FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Supports,
                                      verticalSupportMaterial, heParams.VerticalSupportsThickness.Resolve(0.0) > 0 ? heParams.VerticalSupportsThickness : FrameData.Plates.Thickness)
                .FirstOrDefault() ?? throw new HeatExchangerException("VerticalSupportNotFound");

            // Horizontal supports take horizontalTraysMaterial, which may be the frame material.
            // Intermediate trays below take horizontalTraySupportMaterial.
            if (FrameData.HorizontalSupportsCount > 0)
                FrameData.HorizontalSupport =
                    FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Supports,
                                      horizontalTraysMaterial, heParams.HorizontalTraySupportsThickness.Resolve(0.0) > 0 ? heParams.HorizontalTraySupportsThickness : FrameData.Plates.Thickness)
                .FirstOrDefault() ?? throw new HeatExchangerException("HorizontalSupportNotFound");

            if (FrameData.IntermediateTraysCount > 0)
                FrameData.IntermediateTray =
                    FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Supports,
                                      horizontalTraySupportMaterial, heParams.HorizontalTraySupportsThickness.Resolve(0.0) > 0 ? heParams.HorizontalTraySupportsThickness : FrameData.Plates.Thickness)
                .FirstOrDefault() ?? throw new HeatExchangerException("IntermediateTrayNotFound");

            // A requested corner stiffener material replaces the vertical support one.
            if (heParams.CornerStiffenersMaterialType != MaterialType.None && !materials.TryGetValue(heParams.CornerStiffenersMaterialType, out cornerStiffenerMaterial))
                throw new HeatExchangerException("InvalidSupportMaterial");
            // The corner stiffener material is read only after the request override just above, so
            // a requested material takes effect here.
            if (FrameData.CornerStiffenersCount > 0)
                FrameData.CornerStiffener =
                    FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Supports,
                                      cornerStiffenerMaterial, heParams.CornerStiffenersThickness.Resolve(0.0) > 0 ? heParams.CornerStiffenersThickness : FrameData.Plates.Thickness)
                .FirstOrDefault() ?? throw new HeatExchangerException("CornerStiffenerNotFound");

            if (heParams.DropEliminatorType != DropEliminatorType.NOT_PRESENT)
            {
                DropEliminatorData.Type = heParams.DropEliminatorType;
                // The drop eliminator and its frame are both filtered with the blades material,
                // which is null when none was requested. The eliminator must be found, but the
                // frame may stay null.
                DropEliminatorData.DropEliminator = FilterDropEliminators(heParams.DropEliminatorType, dropEliminatorBladesMaterial).FirstOrDefault() ??
                    throw new HeatExchangerException("DropEliminatorNotFound");
                DropEliminatorData.Frame = FilterDropEliminatorFrames(heParams.DropEliminatorType, dropEliminatorBladesMaterial).FirstOrDefault();
            }

            if (heParams.CoverBoxType != CoverBoxType.NOT_PRESENT)
            {
                FrameData.CoverBoxType = heParams.CoverBoxType;
                // The cover box always takes the shoulders' thickness. No thickness is read from
                // the request.
                FrameData.CoverBox = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.CoverBox,
                                                       coverBoxMaterial, FrameData.Shoulders.Thickness)
                    .FirstOrDefault() ?? throw new HeatExchangerException("CoverBoxNotFound");
            }

            FrameData.HasInletSideCoverPlate = heParams.HasInletSideCoverPlate;
            FrameData.HasOutletSideCoverPlate = heParams.HasOutletSideCoverPlate;
            // The cover plate is left null unless at least one side asks for it. When it is
            // needed, it reuses the shoulders' material and thickness.
            FrameData.CoverPlate = !heParams.HasInletSideCoverPlate && !heParams.HasOutletSideCoverPlate ? null :
                FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Shoulders, FrameData.Shoulders.Material, FrameData.Shoulders.Thickness).FirstOrDefault() ??
                    throw new HeatExchangerException("CoverPlateNotFound");

            // Both coatings must exist in Coatings. The parts each one covers are then copied from
            // its Applicability.
            if (!Coatings.TryGetValue(heParams.PolymericCoatingType, out Coating polymericCoating))
                throw new HeatExchangerException("InvalidPolymericCoating");
            PolymericCoating = polymericCoating;

            if (!Coatings.TryGetValue(heParams.MetallicCoatingType, out Coating metallicCoating))
                throw new HeatExchangerException("InvalidMetallicCoating");
            MetallicCoating = metallicCoating;

            PolymericCoatedParts = PolymericCoating.Applicability;
            MetallicCoatedParts = MetallicCoating.Applicability;

            PicklingType = heParams.PicklingType;
            // Overall dimensions, the headers plate folder length and QuoteM are passed on, with
            // both lengths given as Resolve(0.0). The frame norm is passed only when the request
            // named a frame norm code, and null otherwise.
            ComputeConstructiveVariables(heParams.OverallLength, heParams.OverallHeight, heParams.FrameDepth, headersPlateFolderLength: heParams.HeadersPlateFolderLength.Resolve(0.0), quoteM: heParams.QuoteM.Resolve(0.0), frameNorm: string.IsNullOrEmpty(heParams.FrameNormCode) ? null : FrameData.Norm);
            // The request carries no PED category: the heat exchanger is made for the category it
            // is classified in.
            NormsData.PedCategory = NormsData.PedClassification.Category;
            // What the request asks beyond the coil is applied over the defaults just computed.
            ApplyInteropDocumentations(heParams);
            // Extras and packing are applied last, after documentation, over the fully built
            // exchanger.
            ApplyInteropExtras(heParams);
            ApplyInteropPacking(heParams);
        }
    }
}
