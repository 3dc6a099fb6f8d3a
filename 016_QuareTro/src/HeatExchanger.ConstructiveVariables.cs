/*
 * Derives a heat exchanger's constructive data from its current design, builds deep working
 * copies, prepares duplicates and upload flags, and works out design operating conditions.
 * ComputeConstructiveVariables runs a fixed sequence of steps, each switched off by its own skip
 * flag, and later steps read what earlier ones wrote: the stacked sections count feeds capillary
 * and header lengths, distributors feed the depth, and the overall depth feeds the X interaxis.
 * Overall size, shoulder and plate thickness and weight depend on one another, so they are
 * recomputed together in a loop of at most five passes until weight and both thicknesses stop
 * changing. GetDesignOperatingConditions turns the tube-side inputs into saturation values and
 * hands them to OperatingConditionsRules.
 */
using AlvaNix;
using Renneren;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace QuareTro {

    public partial class HeatExchanger : ObservableObject {
        /// <summary>
        /// Each skip flag turns off exactly one step, and the rest still run in the order below.
        /// overallLength and overallHeight are used only when they are above 0 and the dimensioning
        /// type includes that dimension. frameDepth is used only when it is above 0 and the frame
        /// depth is not automatic. In every other case the minimum or automatic value is computed
        /// instead.
        /// </summary>
        public void ComputeConstructiveVariables(double overallLength = 0, double overallHeight = 0, double frameDepth = 0, bool skipDefaultDocumentations = false, bool skipShouldersFoldersLength = false, bool skipHeadersLength = false, bool skipDistributorHoles = false, bool skipCapillarsLength = false, bool skipCircuitsConfiguration = false, bool skipHorizontalTraySupports = false, bool skipVerticalSupports = false, bool skipOverallLength = false, bool skipOverallHeight = false, bool skipOverallDepth = false, bool skipInteraxis = false, bool skipPed = false, bool skipWeight = false, bool skipFrameThickness = false, bool skipCoatings = false, bool skipPicklings = false, bool skipCost = false, bool skipSign = false, bool skipDefaultBends = false, bool skipDefaultLegs = false, bool skipDefaultCapillarSockets = false, bool skipCornerStiffeners = false, double headersPlateFolderLength = double.NaN, double quoteM = double.NaN, ProductNorm frameNorm = null) {
            if (!skipDefaultDocumentations) {
                ComputeDefaultDocumentations();
            }

            // A requested plate folder length, quote M or frame norm is kept; 0 or NaN leaves the
            // engine's own.
            if (headersPlateFolderLength > 0) {
                FrameData.HeadersPlateFolderLength = headersPlateFolderLength;
            }

            if (frameNorm != null) {
                FrameData.Norm = frameNorm;
            }

            // Unlike the two values above, QuoteM is always overwritten. NaN fails the "> 0" test
            // just as 0 or a negative value does, so each of these gives 150 and discards any
            // earlier QuoteM.
            QuoteM = quoteM > 0 ? quoteM : 150;

            if (!skipDefaultBends) {
                ComputeDefaultJointedBends();
            }

            if (!skipDefaultLegs) {
                ComputeDefaultJointedLegs();
            }

            if (!skipDefaultCapillarSockets) {
                ComputeDefaultJointedCapillarSockets();
            }

            if (!skipCircuitsConfiguration) {
                // Capillary and header lengths below read StackedSectionsCount. When this step is
                // skipped, they use whatever value it already held.
                StackedSectionsCount = GetStackedSectionsCount();
            }

            if (!skipDistributorHoles && GasCircuitsCount > 0) {
                // Circuits are spread as evenly as possible, with the remainder going one each to
                // the first gas circuits. For example, 10 circuits over 3 gas circuits gives
                // normalValue 3 and rest 1, so the circuits are fed 4, 3 and 3, and rest keeps
                // decreasing below 0 without effect. The GasCircuitsCount > 0 guard keeps DivRem
                // from dividing by zero.
                var normalValue = Math.DivRem(CircuitsCount, GasCircuitsCount, out var rest);

                foreach (var item in GasCircuitsData) {
                    item.FedCircuitsCount = normalValue + (rest > 0 ? 1 : 0);

                    // A gas circuit with no capillary searches for distributors with OD 0. The
                    // pair is chosen for the fed count just assigned, so that count must be set
                    // first.
                    var (distributor1, distributor2) = item.FindDistributorsPair(NormsData, OperatingConditions, item.Capillar?.OD ?? 0, item.FedCircuitsCount);

                    item.Distributor1 = distributor1;
                    item.Distributor2 = distributor2;

                    rest--;
                }
            }

            if (!skipCapillarsLength) {
                foreach (var item in GasCircuitsData) {
                    item.CapillarsLength = item.GetCapillarsLength(FinnedHeight, StackedSectionsCount);
                }
            }

            if (!skipHeadersLength) {
                // The plate folder length includes any override applied above. The bottom folder
                // length is the value it held before the sizing loop further down recomputes it.
                var platesFolderLength = FrameData.HeadersPlateFolderLength;
                var bottomFolderLength = FrameData.BottomFolderLength;
                // An inlet without a header counts as OD 0. With no inlets the result is 0, which
                // keeps Max from running on an empty sequence.
                var inletsMaxOD = InletsCount > 0 ? InletsData.Max(v => v.Header?.OD ?? 0) : 0;
                var hasCaps = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;

                foreach (var item in HeadersData) {
                    item.Length = item.GetHeaderLength(FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount);

                    item.ConnectionData.Length = HeaderRules.GetConnectionLength(QuoteM, FinnedLength, inletsMaxOD, item.Header.OD, platesFolderLength, bottomFolderLength, item.IsInlet, hasCaps, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);
                }
            }

            // This reset runs even when the support steps are skipped. A heating coil loses its
            // intermediate trays and any other type loses its horizontal supports, so only one of
            // the two kinds is kept.
            if (Type.IsHeatingCoil) {
                FrameData.IntermediateTraysCount = 0;
                FrameData.IntermediateTray = null;
            } else {
                FrameData.HorizontalSupportsCount = 0;
                FrameData.HorizontalSupport = null;
            }

            // Only an automatic count is recomputed. A type that is only a heating coil gets
            // horizontal supports, and every other type gets intermediate trays.
            if (!skipHorizontalTraySupports && FrameData.IsHorizontalTraySupportAutoCount) {
                if (Type.IsHeatingCoilOnly) {
                    FrameData.HorizontalSupportsCount = FrameData.GetHorizontalSupportsOrTraysCount(FinnedHeight);

                    if (FrameData.HorizontalSupportsCount > 0) {
                        // The material already chosen for the support is kept when there is one,
                        // and otherwise the plate material is used. FirstOrDefault leaves the
                        // support null if no sheet matches.
                        var prevMaterial = FrameData.HorizontalSupport != null ? FrameData.HorizontalSupport.Material : FrameData.Plates.Material;

                        FrameData.HorizontalSupport = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, prevMaterial, FrameData.Plates.Thickness).FirstOrDefault();
                    }
                } else {
                    FrameData.IntermediateTraysCount = FrameData.GetHorizontalSupportsOrTraysCount(FinnedHeight);

                    if (FrameData.IntermediateTraysCount > 0) {
                        // When no tray exists yet, the fallback material comes from the second
                        // item of the default-trays rule for the plate material type. It is looked
                        // up in the data provider's material table.
                        var fallbackMaterialType = FrameRules.GetDefaultTraysMaterial(FrameData.Plates.MaterialType).Item2;
                        var prevMaterial = FrameData.IntermediateTray != null ? FrameData.IntermediateTray.Material : dataProvider.Materials[fallbackMaterialType];

                        FrameData.IntermediateTray = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, prevMaterial, FrameData.Plates.Thickness).FirstOrDefault();
                    }
                }
            }

            if (!skipVerticalSupports && FrameData.IsVerticalSupportsAutoCount) {
                FrameData.VerticalSupportsCount = FrameData.GetVerticalSupportsCount(FinnedLength, RowsCount, FinsData.HasBareTubes, Geometry);

                if (FrameData.VerticalSupportsCount > 0) {
                    var prevMaterial = FrameData.VerticalSupport != null ? FrameData.VerticalSupport.Material : FrameData.Plates.Material;

                    FrameData.VerticalSupport = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, prevMaterial, FrameData.Plates.Thickness).FirstOrDefault();
                }
            }

            // Stiffeners are recomputed only if the frame already has some. Their count comes from
            // the vertical supports count set just above, so this step must follow that one.
            if (!skipCornerStiffeners && FrameData.CornerStiffenersCount > 0) {
                FrameData.CornerStiffenersCount = FrameRules.GetCornerStiffenersCount(FrameData.VerticalSupportsCount);

                var prevMaterial = FrameData.CornerStiffener != null ? FrameData.CornerStiffener.Material : FrameData.Plates.Material;

                FrameData.CornerStiffener = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, prevMaterial, FrameData.Plates.Thickness).FirstOrDefault();
            }

            if (!skipPed) {
                ComputePed();
            }

            // This is the largest capillary OD over the first distributors. A gas circuit without
            // a first distributor contributes 0.
            var ggMaxDistributorODcapillar = GasCircuitsCount == 0 ? 0 : GasCircuitsData.Max(v => {
                if (v.Distributor1.HasItem) {
                    return v.Distributor1.Item.ODcapillar;
                }

                return 0;
            });

            var dropEliminatorExtraDepth = DropEliminatorData.Type == DropEliminatorType.None ? 0 : DropEliminatorData.DropEliminator.ExtraDepth;
            var headersDataMaxOD = HeadersData.Count == 0 ? 0 : HeadersData.Max(v => v.Header.OD);
            // This is the largest OD over both distributors of every gas circuit.
            // DefaultIfEmpty(0) gives 0 when no distributor is set, where Max would otherwise
            // throw.
            var gasCircuitsDataMaxOD = GasCircuitsCount == 0 ? 0 : GasCircuitsData.Where(v => v.Distributor1.HasItem).Select(v => v.Distributor1.Item.OD).Concat(GasCircuitsData.Where(v => v.Distributor2.HasItem).Select(v => v.Distributor2.Item.OD)).DefaultIfEmpty(0).Max();

            // Titanium tubes set this flag, which is passed to the automatic depth computation.
            var noFinsOrTubesOnLeftSide = TubesData.Tube.MaterialType == MaterialType.Titanium;
            var hasInterlacedTubes = GasCircuitsData.Any(v => v.Distributor2.HasItem);
            var prevWeight = 0d;
            var prevPlatesThk = 0d;
            var prevShouldersThk = 0d;

            // The loop runs only if at least one of the dimension, thickness or weight steps is
            // enabled.
            if (!skipOverallLength || !skipOverallHeight || !skipOverallDepth || !skipFrameThickness || !skipWeight) {
                // Thickness is chosen from weight and weight is recomputed from the new frame, so
                // the passes repeat until the values settle. The check uses exact equality of the
                // doubles and stops on the first pass whose weight, plate thickness and shoulder
                // thickness all equal the previous pass. Five passes is the upper limit even if
                // the values never settle.
                for (int i = 0; i < 5; i++) {
                    if (prevWeight == Weight && prevPlatesThk == (FrameData.Plates?.Thickness ?? 0) && prevShouldersThk == (FrameData.Shoulders?.Thickness ?? 0)) {
                        break;
                    }

                    prevWeight = Weight;
                    prevPlatesThk = FrameData.Plates?.Thickness ?? 0;
                    prevShouldersThk = FrameData.Shoulders?.Thickness ?? 0;

                    if (!skipOverallLength) {
                        if (EnumsHelper.HasOverallLength(DimensioningType) && overallLength > 0) {
                            OverallLength = overallLength;
                        } else {
                            OverallLength = GetMinOverallLength();
                        }
                    }

                    if (!skipOverallHeight) {
                        if (EnumsHelper.HasOverallHeight(DimensioningType) && overallHeight > 0) {
                            OverallHeight = overallHeight;
                        } else {
                            OverallHeight = GetMinOverallHeight();
                        }
                    }

                    if (!skipOverallDepth) {
                        // A requested depth is never allowed below the finned depth plus the drop
                        // eliminator's extra depth. For example, a request of 300 with a finned
                        // depth of 330 and an extra depth of 20 gives 350.
                        if (!FrameData.IsFrameAutoDepth && frameDepth > 0) {
                            var dropEliminatorExtraWidth = DropEliminatorData.DropEliminator?.ExtraDepth ?? 0;

                            OverallDepth = Math.Max(frameDepth, Geometry.GetFinnedDepth(RowsCount) + dropEliminatorExtraWidth);
                        } else {
                            OverallDepth = FrameData.GetOverallDepth(Geometry, WorkingPosition, RowsCount, headersDataMaxOD, gasCircuitsDataMaxOD, dropEliminatorExtraDepth, ggMaxDistributorODcapillar, noFinsOrTubesOnLeftSide, InterlacedSectionsCount, hasInterlacedTubes);
                        }
                    }

                    if (!skipShouldersFoldersLength) {
                        if (EnumsHelper.HasOverallHeight(DimensioningType)) {
                            // The weight used here comes from the previous pass, or from the state
                            // before the call on the first pass. The largest outlet header OD is 0
                            // when there are no outlets.
                            var (topFolderLength, bottomFolderLength) = FrameData.GetStandardShouldersFoldersLength(DimensioningType, OverallHeight, FinnedHeight, FinnedLength, Weight, WorkingPosition.HeadersOrientation == WpHeadersOrientation.InletsOutletsTopLeft, (OutletsData ?? Enumerable.Empty<HeaderData>()).Select(h => h.Header.OD).DefaultIfEmpty(0).Max());

                            FrameData.TopFolderLength = topFolderLength;
                            FrameData.BottomFolderLength = bottomFolderLength;
                        }
                    }

                    if (!skipFrameThickness && FrameData.IsFrameAutoThickness) {
                        // The minimum thicknesses come from the tube material type, the current
                        // weight, the finned length and the rows count.
                        var (shouldersThk, platesThk) = FrameData.GetMinimumFrameThickness(TubesData.Tube.Material.Type, Weight, FinnedLength, RowsCount);

                        // The thickest sheet available in the current material is passed below as
                        // the fallback to FirstOr. The method throws if the filter finds no sheet
                        // at all.
                        var minShoulders = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Shoulders, FrameData.Shoulders.Material).OrderByDescending(v => v.Thickness).FirstOrDefault() ?? throw new HeatExchangerException("NoShouldersFound");

                        var minPlates = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Plates, FrameData.Plates.Material).OrderByDescending(v => v.Thickness).FirstOrDefault() ?? throw new HeatExchangerException("NoPlatesFound");

                        // The first filtered sheet that is at least as thick as the minimum is
                        // taken, and minShoulders is the fallback. A thickness change here makes
                        // the next pass run.
                        FrameData.Shoulders = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Shoulders, FrameData.Shoulders.Material).FirstOr(v => v.Thickness >= shouldersThk, minShoulders);

                        FrameData.Plates = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.Plates, FrameData.Plates.Material).FirstOr(v => v.Thickness >= platesThk, minPlates);

                        if (FrameData.DripTray != null) {
                            // The drip tray is sized against the plate minimum, using the support
                            // usabilities. It throws "NoPlatesFound" if no such sheet exists.
                            var minDripTray = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, FrameData.DripTray.Material).OrderByDescending(v => v.Thickness).FirstOrDefault() ?? throw new HeatExchangerException("NoPlatesFound");

                            FrameData.DripTray = FilterMetalSheets(TubesData.Tube.Material, MetalSheetUsabilities.VerticalSupport | MetalSheetUsabilities.HorizontalSupport, FrameData.DripTray.Material).FirstOr(v => v.Thickness >= platesThk, minDripTray);
                        }
                    }

                    if (!skipWeight) {
                        // Weight is refreshed last, so the next pass compares it with the value
                        // saved at that pass's start.
                        ComputeWeight();
                    }
                }
            }

            // A default is chosen only while pickling is still None, so a chosen type is never
            // replaced. It uses the shoulder material group as the loop left it.
            if (!skipPicklings && PicklingType == PicklingTypes.None) {
                PicklingType = PicklingRules.GetDefaultPicklingType(IsFullStainlessSteel, TubesData.Tube.MaterialGroup, FrameData.Shoulders.MaterialGroup);
            }

            if (!skipInteraxis) {
                // A missing header counts as OD 0. No inlets or no outlets gives 0.
                var inletsMaxUsageODs = InletsCount == 0 ? 0 : InletsData.Select(v => v.Header == null ? 0 : v.Header.OD).Max();
                var outletsMaxUsageODs = OutletsCount == 0 ? 0 : OutletsData.Select(v => v.Header == null ? 0 : v.Header.OD).Max();
                var expectedFedLinesCount = GasCircuitRules.GetEstimatedFedLinesCount(CircuitsCount, TubesPerRowCount, RowsCount);

                // The X interaxis depends on OverallDepth from the loop above, so this step must
                // follow it.
                var (quoteX1, quoteX, quoteX2) = FrameData.GetXInteraxis(false, Geometry, WorkingPosition, OverallDepth, dropEliminatorExtraDepth, RowsCount, TubesPerRowCount, InterlacedSectionsCount, CircuitsCount, expectedFedLinesCount, inletsMaxUsageODs, outletsMaxUsageODs, false);

                var (quoteY1, quoteY, quoteY2) = FrameData.GetYInteraxis(false, Geometry, WorkingPosition, RowsCount, TubesPerRowCount, CircuitsCount, inletsMaxUsageODs, outletsMaxUsageODs);

                QuoteX1 = quoteX1;
                QuoteX = quoteX;
                QuoteX2 = quoteX2;

                QuoteY1 = quoteY1;
                QuoteY = quoteY;
                QuoteY2 = quoteY2;
            }

            if (!skipSign) {
                // The sign is computed last, after every other value has been updated.
                ComputeSign();
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field by reference. The copy then gets a new id, creation
        /// time, project, purpose and creator data taken from the project's current user, so
        /// project must not be null. Each data object is rebuilt through its copy constructor so
        /// that edits to the copy do not reach this instance.
        /// </summary>
        private HeatExchanger CreateWorkingCopy(Guid recoverySystemId, ProjectData project, ProjectType projectType, OperationalPurpose purpose) {
            var result = (HeatExchanger)MemberwiseClone();

            result.Id = Guid.NewGuid();
            result.CreationDate = DateTime.UtcNow;
            result.RecoverySystemId = recoverySystemId;
            result.ProjectType = projectType;
            result.Project = project;
            result.Purpose = purpose;
            result.Creator = project.CurrentUser.ToString();
            result.SoftwareName = project.CurrentUser.SoftwareName;
            result.SoftwareVersion = project.CurrentUser.SoftwareVersion;

            result.FinnedDimensions = new Dimension(FinnedDimensions);
            result.OverallDimensions = new Dimension(OverallDimensions);
            result.NormsData = new NormsData(NormsData);
            result.OperatingConditions = new OperatingConditions(OperatingConditions);
            result.CircuitData = new CircuitData(CircuitData);
            result.FinsData = new FinsData(FinsData);
            result.TubesData = new TubesData(TubesData);
            result.FrameData = new FrameData(FrameData);
            result.DefrostResistorsData = new DefrostResistorsData(DefrostResistorsData);
            result.DropEliminatorData = new DropEliminatorData(DropEliminatorData);
            result.ExtraData = new ExtraData(ExtraData);
            result.BillOfMaterialsData = new BillOfMaterialsData(BillOfMaterialsData);
            result.ThermodynamicData = new ThermodynamicData(ThermodynamicData);
            // The cloned list references would otherwise point to this instance's lists, so fresh
            // lists are created and filled below.
            result.HeadersData = [];
            result.GasCircuitsData = [];
            result.AdditionalWorkingPoints = [];
            result.Metadata = ((JObject)Metadata).DeepClone();

            foreach (var item in HeadersData) {
                // Headers and gas circuits are rebuilt against the copy's TubesData, not the
                // original's.
                result.HeadersData.Add(new HeaderData(item, result.TubesData));
            }

            foreach (var item in GasCircuitsData) {
                result.GasCircuitsData.Add(new GasCircuitData(item, result.TubesData));
            }

            foreach (var item in AdditionalWorkingPoints) {
                result.AdditionalWorkingPoints.Add(new WorkingPoint(item));
            }

            return result;
        }

        /// <summary>
        /// Starts from Clone() and resets the version and the state flags. The result is a single
        /// unvalidated, unlocked, unsigned item with no reference, attached to the given order
        /// line.
        /// </summary>
        public HeatExchanger Duplicate(int orderLineId) {
            var copy = Clone();

            copy.ResetVersion(0, false, false, false, false);

            copy.BatchCount = 1;
            copy.Reference = string.Empty;
            copy.IsValidated = false;
            copy.IsUploaded = false;
            copy.IsLocked = false;
            copy.IsPriceLocked = false;
            copy.IsClaim = false;
            copy.Sign = string.Empty;
            copy.OrderLineId = orderLineId;

            return copy;
        }

        /// <summary>
        /// Only a validated exchanger is marked as uploaded. Otherwise IsUploaded is left unchanged
        /// and is not cleared.
        /// </summary>
        public void PrepareForUpload() {
            if (IsValidated) {
                IsUploaded = true;
            }
        }

        /// <summary>
        /// With useFluidDefaults the limits start from the fluid's defaults. Without it, the
        /// temperatures start at 0 and the maximum pressure is at least the saturation pressure
        /// rounded up. The out flags are set by the rules call at the end.
        /// </summary>
        public (double minTemp, double maxTemp, double maxPress) GetDesignOperatingConditions(out bool minTempOutOfRange, out bool maxTempOutOfRange, out bool maxPressOutOfRange, bool useFluidDefaults = true) {
            var defaults = Type.DefaultsForInternalFluid[ThermodynamicData.TubesSide.Fluid];

            var minTemp = useFluidDefaults ? defaults.MinTemp : 0;
            var maxTemp = useFluidDefaults ? defaults.MaxTemp : 0;
            var maxPress = 0d;

            var compMinTemp = Geometry.MinComponentsTemperature;
            var compMaxTemp = Geometry.MaxComponentsTemperature;
            var maxOperatingPress = Geometry.MaxComponentsPressure;

            var finsSide = ThermodynamicData.FinsSide;
            var tubesSide = ThermodynamicData.TubesSide;

            // This is true when the fins-side calculation goal is temperature.
            var calcGoal = finsSide.CalcGoal == HeCalculationGoal.Temperature;
            var finsSideInletTemp = finsSide.InletTemp;
            var finsSideOutletTemp = finsSide.OutletTempDesign;

            var firstInputIsTemp = tubesSide.FirstInputType.IsTemperature();
            var secondInputIsTemp = tubesSide.SecondInputType.IsTemperature();
            var firstInputIsEvapCondPress = tubesSide.FirstInputType == InputType.EvapCondPress;
            var firstInputIsEvapCondTemp = tubesSide.FirstInputType == InputType.EvapCondTemp;
            var firstInput = tubesSide.FirstInput;
            var secondInput = tubesSide.SecondInput;

            var group = Type.Group;
            var isBiPhaseCoil = Type.IsBiPhaseCoil;
            var isCondensingHeater = Type.Code == HeatExchangerCode.CondensingHeater;

            var constSat = 0d;
            var saturationTemperature = 0d;
            var saturationPressure = 0d;

            // Pressures are held in bar and converted to Pa for the fluid lookup. A pressure of 0
            // or less leaves the saturation temperature at 0. Evaporating heaters use the vapour
            // saturation curve and all other groups use the liquid curve.
            if (firstInputIsEvapCondPress) {
                var fluid = (BiphaseInternalFluid)Renneren.InternalFluids.Get(tubesSide.Fluid.Id, 0, tubesSide.UserDefinedFluidProperties);

                if (group == HeatExchangerGroup.EvaporatingHeater) {
                    saturationTemperature = tubesSide.EvaporatingPressure > 0 ? fluid.GetVaporSatTemperature(tubesSide.EvaporatingPressure * Utils.BAR_TO_PA) : 0;
                    saturationPressure = tubesSide.EvaporatingPressure;
                } else {
                    saturationTemperature = tubesSide.CondensingPressure > 0 ? fluid.GetLiquidSatTemperature(tubesSide.CondensingPressure * Utils.BAR_TO_PA) : 0;
                    saturationPressure = tubesSide.CondensingPressure;
                }
            } else if (firstInputIsEvapCondTemp) {
                var fluid = (BiphaseInternalFluid)Renneren.InternalFluids.Get(tubesSide.Fluid.Id, 0, tubesSide.UserDefinedFluidProperties);

                if (group == HeatExchangerGroup.EvaporatingHeater) {
                    saturationTemperature = tubesSide.EvaporatingTemperature;
                    saturationPressure = fluid.GetVaporSatPressure(tubesSide.EvaporatingTemperature) / Utils.BAR_TO_PA;
                } else {
                    saturationTemperature = tubesSide.CondensingTemperature;
                    saturationPressure = fluid.GetVaporSatPressure(tubesSide.CondensingTemperature) / Utils.BAR_TO_PA;
                }
            }

            // For R744 the saturation pressure is replaced by the one at the highest tube-side
            // input that is a temperature. It starts from 0, so if neither input is a temperature
            // the pressure is taken at 0, and the result is clamped at 0.
            if (tubesSide.Fluid.Id == InternalVectorCode.R744) {
                var t = 0d;

                if (firstInputIsTemp) {
                    t = Math.Max(t, firstInput);
                }

                if (secondInputIsTemp) {
                    t = Math.Max(t, secondInput);
                }

                var ifTmp = (BiphaseInternalFluid)Renneren.InternalFluids.Get(InternalFluidType.R744, 0, tubesSide.UserDefinedFluidProperties);

                saturationPressure = Math.Max(0, ifTmp.GetVaporSatPressure(t) / Utils.BAR_TO_PA);
            }

            // An explicit maximum pressure is used only for mono-phase coils. Otherwise, with
            // useFluidDefaults false, the larger value wins: a default of 16 bar and a saturation
            // pressure of 42.3 bar give 43.
            if (Type.IsMonoPhaseCoil && !double.IsNaN(OperatingConditions.MaxPressure)) {
                maxPress = OperatingConditions.MaxPressure;
            } else {
                if (useFluidDefaults) {
                    maxPress = defaults.MaxAllowedPressure;
                } else {
                    maxPress = Math.Max(defaults.MaxAllowedPressure, Math.Ceiling(saturationPressure));
                }
            }

            // Only condensing heaters get a constant saturation pressure, in bar. It is taken
            // directly from a pressure input or derived from the condensing temperature.
            if (isCondensingHeater) {
                if (firstInputIsEvapCondPress) {
                    constSat = tubesSide.CondensingPressure;
                } else {
                    // The condensing temperature is converted through the tube-side fluid.
                    var fluid = (BiphaseInternalFluid)Renneren.InternalFluids.Get(tubesSide.Fluid.Id, 0, tubesSide.UserDefinedFluidProperties);

                    constSat = fluid.GetVaporSatPressure(tubesSide.CondensingTemperature) / Utils.BAR_TO_PA;
                }
            }

            // Subcooling is subtracted except for evaporating heaters, and superheating is always
            // added. For example, a saturation temperature of 40 with subcooling 3 and
            // superheating 5 gives mixedBP 37 and all 45.
            var mixedBP = saturationTemperature - (group == HeatExchangerGroup.EvaporatingHeater ? 0 : tubesSide.Subcooling);
            var all = saturationTemperature + tubesSide.Superheating;

            return OperatingConditionsRules.GetOperatingConditionsFromInputs(minTemp, maxTemp, maxPress, compMinTemp, compMaxTemp, maxOperatingPress, calcGoal, finsSideInletTemp, finsSideOutletTemp, firstInputIsTemp, firstInput, secondInputIsTemp, secondInput, isBiPhaseCoil, mixedBP, all, isCondensingHeater, constSat, out minTempOutOfRange, out maxTempOutOfRange, out maxPressOutOfRange);
        }
    }
}
