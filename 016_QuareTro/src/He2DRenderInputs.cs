/*
 * Flattens a HeatExchanger model into one object of init-only values for 2D rendering. These cover
 * the orientation flags, counts, materials, draw switches, connection diameters and their labels,
 * interaxis distances, and header heights. Create reads the model in one pass into locals, derives
 * the flags from those locals, and returns a single object initializer. A null exchanger yields an
 * instance holding only default values. Missing parts reached through nullable chains fall back to
 * MaterialType.Undefined, zero or false, and those fallbacks in turn switch off the matching Draw
 * flags. The interaxis distances are delegated to the frame data's X and Y interaxis methods.
 */
using AlvaNix;
using System.Linq;

namespace QuareTro
{
    public sealed class He2DRenderInputs
    {
        /// <summary>
        /// The total drawing height shared out among stacked sections. With 4 sections each one
        /// gets 820 / 4 = 205.
        /// </summary>
        private const float HEADERS_SPAN_HEIGHT = 820f;

        /// <summary>
        /// Defaults to Same, so the instance returned for a null exchanger agrees with how Create
        /// maps the Deprecated value.
        /// </summary>
        public WpHeadersOrientation HeadersOrientation { get; init; } = WpHeadersOrientation.Same;
        public WpOrientation Orientation { get; init; }
        public bool IsSameFacing { get; init; }
        public bool IsOppositeInletFront { get; init; }
        public bool IsOppositeInletBack { get; init; }
        public bool IsSlopedTubes { get; init; }
        public bool IsVerticalTubes { get; init; }
        public bool IsFrontHorizontal { get; init; }
        public bool HasOppositeHeaders { get; init; }
        public bool IsTopInlet { get; init; }
        public bool IsCounterflow { get; init; }
        /// <summary>
        /// Compared against zero in Create to decide which cover plate sits behind the air flow.
        /// </summary>
        public int XAir { get; init; }
        public int XInlet { get; init; }
        public int YInlet { get; init; }
        public int StackedSectionsCount { get; init; }
        public int InterlacedSectionsCount { get; init; }
        public int CircuitsCount { get; init; }
        public int InletsCount { get; init; }
        public int OutletsCount { get; init; }
        public int GasCircuitsCount { get; init; }
        public int TubesPerRowCount { get; init; }
        public int RowsCount { get; init; }
        public bool HasExternalPlates { get; init; }
        public bool HasCoverPlates { get; init; }
        public bool HasInletSideCoverPlate { get; init; }
        public bool HasOutletSideCoverPlate { get; init; }
        public bool HasCoverBox { get; init; }
        public CoverBoxType CoverBoxType { get; init; }
        public DripTrayType DripTrayType { get; init; }
        public bool HasDripTray { get; init; }
        public MaterialType FrameMaterial { get; init; }
        public MaterialType PlatesMaterial { get; init; }
        public MaterialType ShouldersMaterial { get; init; }
        public MaterialType TubesMaterial { get; init; }
        public MaterialType FinsMaterial { get; init; }
        public MaterialType HeaderMaterial { get; init; }
        public MaterialType ConnectionEndMaterial { get; init; }
        public MaterialType DistributorMaterial { get; init; }
        public MaterialType CoverPlateMaterial { get; init; }
        public MaterialType CoverBoxMaterial { get; init; }
        public MaterialType DripTrayMaterial { get; init; }
        public MaterialType DropEliminatorMaterial { get; init; }
        public bool DrawTubeHeaders { get; init; }
        public bool DrawVents { get; init; }
        public bool DrawInletConnections { get; init; }
        public bool DrawOutletConnections { get; init; }
        public bool DrawDistributors { get; init; }
        public bool DrawDropEliminator { get; init; }
        public bool DrawFins { get; init; }
        public bool DrawDefrostResistors { get; init; }
        public ConnectionOrientation ConnectionsOrientation { get; init; }
        public ConnectionEndType ConnectionEndType { get; init; }
        public bool HasConnectionEnd { get; init; }
        public bool HasAnyConnectionEnd { get; init; }
        public int ConnectionCount { get; init; }
        public int InletConnectionCount { get; init; }
        public int OutletConnectionCount { get; init; }
        public bool IsInletXLeftOrBottom { get; init; }
        public bool IsInletYUpOrLeft { get; init; }
        public bool IsInletBack { get; init; }
        public bool IsOutletBack { get; init; }
        public bool InletConnectionEndIsCustom { get; init; }
        public bool OutletConnectionEndIsCustom { get; init; }
        /// <summary>
        /// The X1, X, X2, Y1, Y and Y2 interaxis distances are always filled in. The matching Has
        /// flags decide which of them apply to the current coil.
        /// </summary>
        public double X1 { get; init; }
        public double X { get; init; }
        public double X2 { get; init; }
        public double Y1 { get; init; }
        public double Y { get; init; }
        public double Y2 { get; init; }
        public bool HasX { get; init; }
        public bool HasX1 { get; init; }
        public bool HasX2 { get; init; }
        public bool HasYs { get; init; }
        public bool HasY1 { get; init; }
        public bool HasY2 { get; init; }
        public double InletOD { get; init; }
        public double OutletOD { get; init; }
        public double DistributorOD { get; init; }
        /// <summary>
        /// Starts as an empty string, so the OD labels are never null, even on the default
        /// instance.
        /// </summary>
        public string InletODText { get; init; } = string.Empty;
        public string OutletODText { get; init; } = string.Empty;
        /// <summary>
        /// Set to the same value as StackedSectionsHeight: the span height divided by the number of
        /// stacked sections, or 0 when there are none.
        /// </summary>
        public float HeadersHeight { get; init; }
        public float StackedSectionsHeight { get; init; }
        public HeatExchangerGroup TypeGroup { get; init; }
        public HeatExchangerCode TypeCode { get; init; }
        public bool IsMonoPhaseCoil { get; init; }
        public bool IsBiPhaseCoil { get; init; }
        public double OverallDepth { get; init; }
        public double OverallLength { get; init; }
        public double OverallHeight { get; init; }
        public double FinnedLength { get; init; }
        public double FinnedHeight { get; init; }
        public double QuoteM { get; init; }
        public double QuoteD { get; init; }
        public int IntermediateTraysCount { get; init; }
        public int HorizontalSupportsCount { get; init; }
        public int VerticalSupportsCount { get; init; }
        public int CornerStiffenersCount { get; init; }
        public MaterialType IntermediateTrayMaterial { get; init; }
        public MaterialType HorizontalSupportMaterial { get; init; }
        public MaterialType VerticalSupportMaterial { get; init; }
        public MaterialType CornerStiffenerMaterial { get; init; }
        public DropEliminatorType DropEliminatorType { get; init; }
        public double TopFolderLength { get; init; }
        public double BottomFolderLength { get; init; }
        public double HeadersPlateFolderLength { get; init; }
        public double BottomBendStdHeight { get; init; }
        public int HeadersCount { get; init; }
        public bool HasTwoSidesHeaders { get; init; }
        public bool HasTopHeaderLeft { get; init; }
        public bool InletCoverPlateIsBehindAirFlow { get; init; }
        public bool OutletCoverPlateIsBehindAirFlow { get; init; }

        /// <summary>
        /// Builds the render inputs from the exchanger. Every value is computed into a local first
        /// and assigned exactly once in the closing initializer.
        /// </summary>
        public static He2DRenderInputs Create(HeatExchanger he)
        {
            // With no exchanger, every bool is false, every count and distance is zero, every
            // material holds its enum default, and both OD labels are empty.
            if (he == null)
            {
                return new He2DRenderInputs();
            }

            // Deprecated is treated as Same, so the six orientation flags below always test a
            // current value. At most one of those six flags can be true.
            WpHeadersOrientation headersOrientation = he.WorkingPosition.HeadersOrientation == WpHeadersOrientation.Deprecated
                ? WpHeadersOrientation.Same
                : he.WorkingPosition.HeadersOrientation;
            WpOrientation orientation = he.WorkingPosition.Orientation;
            bool isSameFacing = headersOrientation == WpHeadersOrientation.Same;
            bool isOppositeInletFront = headersOrientation == WpHeadersOrientation.OppositeInletFront;
            bool isOppositeInletBack = headersOrientation == WpHeadersOrientation.OppositeInletBack;
            bool isSlopedTubes = headersOrientation == WpHeadersOrientation.SlopedTubes;
            bool isVerticalTubes = headersOrientation == WpHeadersOrientation.VerticalTubes;
            bool isFrontHorizontal = headersOrientation == WpHeadersOrientation.FrontHorizontal;
            bool hasOppositeHeaders = he.WorkingPosition.HasOppositeHeaders;
            bool isTopInlet = he.WorkingPosition.IsTopInlet;
            bool isCounterflow = he.WorkingPosition.IsCounterflow;
            int xAir = he.WorkingPosition.XAir;
            int xInlet = he.WorkingPosition.XInlet;
            int yInlet = he.WorkingPosition.YInlet;
            int stackedSectionsCount = he.StackedSectionsCount;
            int interlacedSectionsCount = he.InterlacedSectionsCount;
            int circuitsCount = he.CircuitsCount;
            int inletsCount = he.InletsCount;
            int outletsCount = he.OutletsCount;
            int gasCircuitsCount = he.GasCircuitsCount;
            int tubesPerRowCount = he.TubesPerRowCount;
            int rowsCount = he.RowsCount;
            HeatExchangerGroup typeGroup = he.Type.Group;
            HeatExchangerCode typeCode = he.Type.Code;
            bool isMonoPhaseCoil = he.Type.IsMonoPhaseCoil;
            bool isBiPhaseCoil = he.Type.IsBiPhaseCoil;
            double overallDepth = he.OverallDepth;
            double overallLength = he.OverallLength;
            double overallHeight = he.OverallHeight;
            double finnedLength = he.FinnedLength;
            double finnedHeight = he.FinnedHeight;
            double quoteM = he.QuoteM;
            double quoteD = he.QuoteD;
            bool hasExternalPlates = he.FrameData.HasExternalPlates;
            bool hasCoverPlates = he.FrameData.HasCoverPlates;
            bool hasInletSideCoverPlate = he.FrameData.HasInletSideCoverPlate;
            bool hasOutletSideCoverPlate = he.FrameData.HasOutletSideCoverPlate;
            CoverBoxType coverBoxType = he.FrameData.CoverBoxType;
            bool hasCoverBox = coverBoxType != CoverBoxType.None;
            DripTrayType dripTrayType = he.FrameData.DripTrayType;
            bool hasDripTray = dripTrayType != DripTrayType.None;
            // Only the first header, the first inlet and the first outlet are consulted. Each is
            // null when its list is empty.
            Models.HeaderData headerData = he.HeadersData.FirstOrDefault();
            Models.HeaderData inletHeaderData = he.InletsData.FirstOrDefault();
            Models.HeaderData outletHeaderData = he.OutletsData.FirstOrDefault();
            // Connection details come from the first inlet, or failing that the first outlet, or
            // failing that the first header. This one source drives the connection orientation,
            // the connection-end type and material, the connection count, and the header material.
            Models.HeaderData connectionSourceHeaderData = inletHeaderData ?? outletHeaderData ?? headerData;
            ConnectionData inletConnectionData = connectionSourceHeaderData?.ConnectionData;
            GasCircuitData gasCircuitData = he.GasCircuitsData.FirstOrDefault();
            // Unlike the fallback source above, these two values come strictly from the inlet list
            // and the outlet list. They feed HasAnyConnectionEnd, the Custom checks and the OD
            // labels.
            ConnectionData inletConnectDistData = he.InletsData.Select(v => v.ConnectionData).FirstOrDefault();
            ConnectionData outletConnectDistData = he.OutletsData.Select(v => v.ConnectionData).FirstOrDefault();
            MaterialType frameMaterial = he.FrameData.Shoulders.MaterialType;
            MaterialType platesMaterial = he.FrameData.Plates.MaterialType;
            MaterialType shouldersMaterial = he.FrameData.Shoulders.MaterialType;
            // When no tube or fin is selected, the material is Undefined, and Undefined is never
            // used as a real material.
            MaterialType tubesMaterial = he.TubesData.Tube?.MaterialType ?? MaterialType.Undefined;
            MaterialType finsMaterial = he.FinsData.Fin?.MaterialType ?? MaterialType.Undefined;
            MaterialType headerMaterial = connectionSourceHeaderData?.Header?.MaterialType ?? MaterialType.Undefined;
            MaterialType connectionEndMaterial = inletConnectionData?.ConnectionEnd.Item?.MaterialType ?? MaterialType.Undefined;
            MaterialType distributorMaterial = gasCircuitData?.Distributor1.Item?.MaterialType ?? MaterialType.Undefined;
            // The cover plate, cover box and drip tray objects are read only when their presence
            // flag is set. Otherwise the material is Undefined without touching those objects.
            MaterialType coverPlateMaterial = hasCoverPlates ? he.FrameData.CoverPlate.MaterialType : MaterialType.Undefined;
            MaterialType coverBoxMaterial = hasCoverBox ? he.FrameData.CoverBox.MaterialType : MaterialType.Undefined;
            MaterialType dripTrayMaterial = hasDripTray ? he.FrameData.DripTray.MaterialType : MaterialType.Undefined;
            // With no drop eliminator the material is Undefined. Otherwise the frame's material is
            // used when a frame exists, and the drop eliminator item's own material is used when
            // it does not.
            MaterialType dropEliminatorMaterial =
                he.DropEliminatorData.Type == DropEliminatorType.None
                    ? MaterialType.Undefined
                    : he.DropEliminatorData.Frame?.MaterialType ?? he.DropEliminatorData.DropEliminator.MaterialType;
            int intermediateTraysCount = he.FrameData.IntermediateTraysCount;
            int horizontalSupportsCount = he.FrameData.HorizontalSupportsCount;
            int verticalSupportsCount = he.FrameData.VerticalSupportsCount;
            int cornerStiffenersCount = he.FrameData.CornerStiffenersCount;
            MaterialType intermediateTrayMaterial = he.FrameData.IntermediateTray?.MaterialType ?? MaterialType.Undefined;
            MaterialType horizontalSupportMaterial = he.FrameData.HorizontalSupport?.MaterialType ?? MaterialType.Undefined;
            MaterialType verticalSupportMaterial = he.FrameData.VerticalSupport?.MaterialType ?? MaterialType.Undefined;
            MaterialType cornerStiffenerMaterial = he.FrameData.CornerStiffener?.MaterialType ?? MaterialType.Undefined;
            DropEliminatorType dropEliminatorType = he.DropEliminatorData.Type;
            double topFolderLength = he.FrameData.TopFolderLength;
            double bottomFolderLength = he.FrameData.BottomFolderLength;
            double headersPlateFolderLength = he.FrameData.HeadersPlateFolderLength;
            // With no connection source at all, the orientation is the enum default, the end type
            // is None, and HasConnectionEnd and ConnectionCount are false and 0.
            ConnectionOrientation connectionsOrientation = inletConnectionData?.Orientation ?? default(ConnectionOrientation);
            ConnectionEndType connectionEndType = inletConnectionData?.ConnectionEnd.Item?.Type ?? ConnectionEndType.None;
            bool hasConnectionEnd = inletConnectionData?.HasConnectionEnd ?? false;
            // True when either the first inlet's connection or the first outlet's connection has
            // an end.
            bool hasAnyConnectionEnd = inletConnectDistData?.HasConnectionEnd == true || (outletConnectDistData?.HasConnectionEnd ?? false);
            int connectionCount = inletConnectionData?.Count ?? 0;
            int inletConnectionCount = inletHeaderData?.ConnectionData.Count ?? 0;
            int outletConnectionCount = outletHeaderData?.ConnectionData.Count ?? 0;
            // The expected XInlet is 0 for a bare-tube exchanger with no inlets that is not
            // counterflow, and 1 in every other case. Example: a finned coil with XInlet 1 gives
            // true. A bare-tube coil with no inlets and no counterflow gives true only when XInlet
            // is 0.
            bool isInletXLeftOrBottom = xInlet == ((typeGroup == HeatExchangerGroup.BareTube && inletsCount == 0 && !isCounterflow) ? 0 : 1);
            // True when YInlet is 0, or always for a bare-tube exchanger that has no inlets.
            bool isInletYUpOrLeft = yInlet == 0 || (typeGroup == HeatExchangerGroup.BareTube && inletsCount == 0);
            // The inlet is drawn at the back for OppositeInletBack and the outlet is drawn at the
            // back for OppositeInletFront. For every other orientation, both stay at the front.
            bool isInletBack = isOppositeInletBack;
            bool isOutletBack = isOppositeInletFront;
            // Tube headers are drawn only when all three conditions hold: the project is not a
            // ThermCalc project or its calculation has completed, the circuit count equals the
            // outlet count, and the source header is a tube header. Example: 8 circuits with 4
            // outlets gives false.
            bool drawTubeHeaders = (he.ProjectType != ProjectType.ThermCalc || he.CalculationStatus == CalculationStatus.Completed) && circuitsCount == outletsCount && (connectionSourceHeaderData?.Header?.IsTubeHeader ?? false);
            bool drawVents = isMonoPhaseCoil;
            // Inlet and outlet connections are drawn only when they exist and the header material
            // resolved to something other than Undefined.
            bool drawInletConnections = inletsCount > 0 && headerMaterial != MaterialType.Undefined;
            bool drawOutletConnections = outletsCount > 0 && headerMaterial != MaterialType.Undefined;
            // Distributors are drawn only when gas circuits exist and the first gas circuit's
            // Distributor1 has a material.
            bool drawDistributors = gasCircuitsCount > 0 && distributorMaterial != MaterialType.Undefined;
            bool drawDropEliminator = dropEliminatorType != DropEliminatorType.None;
            bool drawFins = !he.FinsData.HasBareTubes;
            bool drawDefrostResistors = he.DefrostResistorsData.HasResistors;
            bool inletConnectionEndIsCustom = inletConnectDistData?.ConnectionEnd.Item?.Type == ConnectionEndType.Custom;
            bool outletConnectionEndIsCustom = outletConnectDistData?.ConnectionEnd.Item?.Type == ConnectionEndType.Custom;
            // The largest header OD among the inlets, with inlets that have no header counted as
            // 0. When InletsCount is 0, the result is 0 and Max is never evaluated. The outlet and
            // distributor diameters follow the same pattern, the distributor using Distributor1's
            // ODconn.
            double inletOD = inletsCount == 0 ? 0d : he.InletsData.Max(v => v.Header == null ? 0d : v.Header.OD);
            double outletOD = outletsCount == 0 ? 0d : he.OutletsData.Max(v => v.Header == null ? 0d : v.Header.OD);
            double distributorOD = gasCircuitsCount == 0 ? 0d : he.GasCircuitsData.Max(v => v.Distributor1.Item == null ? 0d : v.Distributor1.Item.ODconn);
            // When the first inlet's connection end has an item, the label is formatted with units
            // from its type, group, design code, norm and OD. Otherwise it is the plain number
            // formatted by interpolation in the current culture, so 28.0 becomes "28". The outlet
            // label below works the same way.
            string inletODText = inletConnectDistData?.ConnectionEnd.HasItem == true
                ? Utilities.FormatODWithUOM(
                    inletConnectDistData.ConnectionEnd.Item.Type,
                    inletConnectDistData.ConnectionEnd.Item.Group,
                    he.NormsData.DesignCode,
                    inletConnectDistData.ConnectionEndNorm,
                    inletConnectDistData.ConnectionEnd.Item.OD,
                    true)
                : $"{inletOD}";
            string outletODText = outletConnectDistData?.ConnectionEnd.HasItem == true
                ? Utilities.FormatODWithUOM(
                    outletConnectDistData.ConnectionEnd.Item.Type,
                    outletConnectDistData.ConnectionEnd.Item.Group,
                    he.NormsData.DesignCode,
                    outletConnectDistData.ConnectionEndNorm,
                    outletConnectDistData.ConnectionEnd.Item.OD,
                    true)
                : $"{outletOD}";

            // The drop eliminator's extra depth, or 0 when there is none, is passed to the X
            // interaxis calculation as added thickness.
            var dropEliminatorData = he.DropEliminatorData;
            double dropEliminatorThickness = dropEliminatorData.Type == DropEliminatorType.None ? 0d : dropEliminatorData.DropEliminator.ExtraDepth;
            // The estimated number of fed lines is derived from the circuit, tubes-per-row and row
            // counts and is used only by the X interaxis call. Both interaxis calls return three
            // distances each, which are stored whether or not the Has flags later mark them as
            // relevant.
            int fedLinesCount = GasCircuitRules.GetEstimatedFedLinesCount(circuitsCount, tubesPerRowCount, rowsCount);
            (double x1, double x, double x2) = he.FrameData.GetXInteraxis(
                false,
                he.Geometry,
                he.WorkingPosition,
                overallDepth,
                dropEliminatorThickness,
                rowsCount,
                tubesPerRowCount,
                interlacedSectionsCount,
                circuitsCount,
                fedLinesCount,
                inletOD,
                outletOD,
                false);
            (double y1, double y, double y2) = he.FrameData.GetYInteraxis(
                false,
                he.Geometry,
                he.WorkingPosition,
                rowsCount,
                tubesPerRowCount,
                circuitsCount,
                inletOD,
                outletOD);
            // The same span is split over stacked sections, so 2 sections give 410 each. Zero
            // sections give 0 instead of the infinity that float division by zero would produce.
            float headersHeight = stackedSectionsCount > 0
                ? HEADERS_SPAN_HEIGHT / stackedSectionsCount
                : 0f;
            // Uses exactly the same formula as headersHeight, so the two values are always equal.
            float stackedSectionsHeight = stackedSectionsCount > 0
                ? HEADERS_SPAN_HEIGHT / stackedSectionsCount
                : 0f;
            // Counts every header, not only the inlets or outlets, and is used by hasX to spot the
            // two-header case.
            int headersCount = he.HeadersData.Count;
            // Headers sit on both sides for OppositeInletFront, OppositeInletBack and SlopedTubes.
            bool hasTwoSidesHeaders = isOppositeInletFront || isOppositeInletBack || isSlopedTubes;
            // Example: a top inlet with 3 inlets and SameFacing gives true. A bottom inlet with
            // OppositeInletFront gives false. A top inlet with OppositeInletBack gives false even
            // when inlets exist.
            bool hasTopHeaderLeft = (inletsCount > 0 && isTopInlet && !isOppositeInletBack) || (!isTopInlet && !isOppositeInletFront);
            // Stays null when no tube is selected, so BottomBendStdHeight falls to 0.
            StockBend tubeBendData = null;
            // Chooses a bend in three steps. First it takes the explicitly set Bend. Failing that,
            // it takes the cheapest supported bend whose joint matches and whose size is similar
            // to the tube pitch within 0.01. Failing that, it takes the geometry's default bend
            // for this tube.
            if (he.TubesData.Tube != null)
            {
                // If no supported bend matches, FirstOrDefault gives an empty JointedItem whose
                // Item is null, so the default-bend fallback applies.
                tubeBendData = he.TubesData.Bend
                               ?? he.TubesData.Tube.SupportedBends
                                   .OrderBy(v => v.Item.Cost)
                                   .FirstOrDefault(v =>
                                       v.Joint == he.TubesData.BendTubeJoint &&
                                       AlvaNix.Utils.AreSimilar(he.Geometry.TubePitch, v.Item.Size, 0.01, true, true)).Item
                               ?? he.Geometry.DefaultBends[he.TubesData.Tube];
            }
            double bottomBendStdHeight = tubeBendData?.StdHeight ?? 0d;
            // Example: a mono-phase coil with OppositeInletFront and 2 headers gives false, while
            // the same coil with 3 headers gives true. Any vertical or sloped-tube layout, and any
            // non-mono-phase coil, gives false.
            bool hasX = isMonoPhaseCoil && !(isVerticalTubes || isSlopedTubes) && (headersCount != 2 || isSameFacing);
            // X1 and X2 apply to every mono-phase coil, whatever the orientation or header count.
            bool hasX1 = isMonoPhaseCoil;
            bool hasX2 = isMonoPhaseCoil;
            // The Y distances apply only to coils that are not bi-phase and whose headers face the
            // same way.
            bool hasYs = !isBiPhaseCoil && isSameFacing;
            // Example: a top inlet with both inlets and outlets sets both Y1 (from the inlets) and
            // Y2 (from the outlets). With a bottom inlet the roles swap: Y1 comes from the outlets
            // and Y2 from the inlets.
            bool hasY1 = hasYs && ((inletsCount > 0 && isTopInlet) || (outletsCount > 0 && !isTopInlet));
            bool hasY2 = hasYs && ((inletsCount > 0 && !isTopInlet) || (outletsCount > 0 && isTopInlet));
            // Exactly one cover plate is behind the air flow: the inlet one when XAir is 0, and
            // the outlet one otherwise.
            bool inletCoverPlateIsBehindAirFlow = xAir == 0;
            bool outletCoverPlateIsBehindAirFlow = xAir != 0;

            // Each init-only property is assigned from its local here, so every derived value is
            // fixed for the life of the instance.
            return new He2DRenderInputs
            {
                HeadersOrientation = headersOrientation,
                Orientation = orientation,
                IsSameFacing = isSameFacing,
                IsOppositeInletFront = isOppositeInletFront,
                IsOppositeInletBack = isOppositeInletBack,
                IsSlopedTubes = isSlopedTubes,
                IsVerticalTubes = isVerticalTubes,
                IsFrontHorizontal = isFrontHorizontal,
                HasOppositeHeaders = hasOppositeHeaders,
                IsTopInlet = isTopInlet,
                IsCounterflow = isCounterflow,
                XAir = xAir,
                XInlet = xInlet,
                YInlet = yInlet,
                StackedSectionsCount = stackedSectionsCount,
                InterlacedSectionsCount = interlacedSectionsCount,
                CircuitsCount = circuitsCount,
                InletsCount = inletsCount,
                OutletsCount = outletsCount,
                GasCircuitsCount = gasCircuitsCount,
                TubesPerRowCount = tubesPerRowCount,
                RowsCount = rowsCount,
                HasExternalPlates = hasExternalPlates,
                HasCoverPlates = hasCoverPlates,
                HasInletSideCoverPlate = hasInletSideCoverPlate,
                HasOutletSideCoverPlate = hasOutletSideCoverPlate,
                HasCoverBox = hasCoverBox,
                CoverBoxType = coverBoxType,
                DripTrayType = dripTrayType,
                HasDripTray = hasDripTray,
                FrameMaterial = frameMaterial,
                PlatesMaterial = platesMaterial,
                ShouldersMaterial = shouldersMaterial,
                TubesMaterial = tubesMaterial,
                FinsMaterial = finsMaterial,
                HeaderMaterial = headerMaterial,
                ConnectionEndMaterial = connectionEndMaterial,
                DistributorMaterial = distributorMaterial,
                CoverPlateMaterial = coverPlateMaterial,
                CoverBoxMaterial = coverBoxMaterial,
                DripTrayMaterial = dripTrayMaterial,
                DropEliminatorMaterial = dropEliminatorMaterial,
                DrawTubeHeaders = drawTubeHeaders,
                DrawVents = drawVents,
                DrawInletConnections = drawInletConnections,
                DrawOutletConnections = drawOutletConnections,
                DrawDistributors = drawDistributors,
                DrawDropEliminator = drawDropEliminator,
                DrawFins = drawFins,
                DrawDefrostResistors = drawDefrostResistors,
                ConnectionsOrientation = connectionsOrientation,
                ConnectionEndType = connectionEndType,
                HasConnectionEnd = hasConnectionEnd,
                HasAnyConnectionEnd = hasAnyConnectionEnd,
                ConnectionCount = connectionCount,
                InletConnectionCount = inletConnectionCount,
                OutletConnectionCount = outletConnectionCount,
                IsInletXLeftOrBottom = isInletXLeftOrBottom,
                IsInletYUpOrLeft = isInletYUpOrLeft,
                IsInletBack = isInletBack,
                IsOutletBack = isOutletBack,
                InletConnectionEndIsCustom = inletConnectionEndIsCustom,
                OutletConnectionEndIsCustom = outletConnectionEndIsCustom,
                X1 = x1,
                X = x,
                X2 = x2,
                Y1 = y1,
                Y = y,
                Y2 = y2,
                HasX = hasX,
                HasX1 = hasX1,
                HasX2 = hasX2,
                HasYs = hasYs,
                HasY1 = hasY1,
                HasY2 = hasY2,
                InletOD = inletOD,
                OutletOD = outletOD,
                DistributorOD = distributorOD,
                InletODText = inletODText,
                OutletODText = outletODText,
                HeadersHeight = headersHeight,
                StackedSectionsHeight = stackedSectionsHeight,
                TypeGroup = typeGroup,
                TypeCode = typeCode,
                IsMonoPhaseCoil = isMonoPhaseCoil,
                IsBiPhaseCoil = isBiPhaseCoil,
                OverallDepth = overallDepth,
                OverallLength = overallLength,
                OverallHeight = overallHeight,
                FinnedLength = finnedLength,
                FinnedHeight = finnedHeight,
                QuoteM = quoteM,
                QuoteD = quoteD,
                IntermediateTraysCount = intermediateTraysCount,
                HorizontalSupportsCount = horizontalSupportsCount,
                VerticalSupportsCount = verticalSupportsCount,
                CornerStiffenersCount = cornerStiffenersCount,
                IntermediateTrayMaterial = intermediateTrayMaterial,
                HorizontalSupportMaterial = horizontalSupportMaterial,
                VerticalSupportMaterial = verticalSupportMaterial,
                CornerStiffenerMaterial = cornerStiffenerMaterial,
                DropEliminatorType = dropEliminatorType,
                TopFolderLength = topFolderLength,
                BottomFolderLength = bottomFolderLength,
                HeadersPlateFolderLength = headersPlateFolderLength,
                BottomBendStdHeight = bottomBendStdHeight,
                HeadersCount = headersCount,
                HasTwoSidesHeaders = hasTwoSidesHeaders,
                HasTopHeaderLeft = hasTopHeaderLeft,
                InletCoverPlateIsBehindAirFlow = inletCoverPlateIsBehindAirFlow,
                OutletCoverPlateIsBehindAirFlow = outletCoverPlateIsBehindAirFlow
            };
        }
    }
}
