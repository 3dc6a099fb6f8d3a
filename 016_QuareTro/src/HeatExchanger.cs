/*
 * Holds the editable configuration of one heat exchanger as an observable model. The catalog
 * properties pass lookups straight through to the injected data provider. Most setters store
 * through SetField and then call Notify on the derived properties that read the same backing
 * field, so bound views refresh together. Finned height and depth are not stored on their own:
 * they come from Geometry together with the tube-per-row and row counts, so Geometry and
 * FinnedDimensions must be in place before any of those setters runs. Status is one flag set
 * shared by several boolean properties, and the cost, bend, leg and quote figures are delegated to
 * the PriceRules, TubeRules, FrameRules and HeaderRules helpers.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuareTro
{
    [Serializable]
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// Source of every catalog dictionary exposed below; the getters forward to it on each read
        /// instead of caching a copy.
        /// </summary>
        private readonly IDataProvider dataProvider;
        public IReadOnlyDictionary<GeometryType, Geometry> Geometries { get => dataProvider.Geometries; }
        public IReadOnlyDictionary<CoatingType, Coating> Coatings { get => dataProvider.Coatings; }
        public IReadOnlyDictionary<PackingCode, PackingType> PackingTypes { get => dataProvider.PackingTypes; }
        public IReadOnlyDictionary<HeatExchangerCode, HeatExchangerType> Types { get => dataProvider.HeatExchangerTypes; }
        public IReadOnlyDictionary<InternalVectorCode, InternalVector> InternalFluids { get => dataProvider.InternalFluids; }
        public IReadOnlyDictionary<ExternalVectorCode, ExternalVector> ExternalFluids { get => dataProvider.ExternalFluids; }
        public IReadOnlyDictionary<string, WorkingPosition> WorkingPositions { get => dataProvider.WokingPositions; }
        public IReadOnlyDictionary<string, StockMetalSheet> MetalSheets { get => dataProvider.MetalSheets; }
        public IReadOnlyDictionary<string, StockDropEliminator> DropEliminators { get => dataProvider.DropEliminators; }
        public IReadOnlyDictionary<string, StockDefrostResistor> DefrostResistors { get => dataProvider.DefrostResistors; }
        public dynamic Metadata { get; private set; }
        public string Creator { get; private set; }
        public string SoftwareName { get; private set; }
        public Version SoftwareVersion { get; private set; }
        public ProjectType ProjectType { get; private set; }
        public ProjectData Project { get; private set; }
        public Dimension OverallDimensions { get; private set; }
        public Dimension FinnedDimensions { get; private set; }
        public Guid Id { get; private set; }
        public Guid FirstVersionId { get; private set; }
        public int VersionNumber { get; private set; }
        public int MaxVersionNumber { get; private set; }
        /// <summary>
        /// Yields MaxVersionNumber values (at least one), starting at the smaller of 1 and
        /// VersionNumber; for example VersionNumber 3 and MaxVersionNumber 3 give 1, 2, 3.
        /// </summary>
        public IEnumerable<int> VersionNumbers => Enumerable.Range(Math.Min(1, VersionNumber), Math.Max(1, MaxVersionNumber));
        public Guid RecoverySystemId { get; private set; }
        public DateTime CreationDate { get; private set; }
        public DateTime FirstVersionCreationDate { get; private set; }
        public FinsData FinsData { get; private set; }
        public TubesData TubesData { get; private set; }
        public ThermodynamicData ThermodynamicData { get; private set; }
        public FrameData FrameData { get; private set; }
        public NormsData NormsData { get; private set; }
        public ExtraData ExtraData { get; private set; }
        public BillOfMaterialsData BillOfMaterialsData { get; private set; }
        public OperatingConditions OperatingConditions { get; private set; }
        public DropEliminatorData DropEliminatorData { get; private set; }
        public DefrostResistorsData DefrostResistorsData { get; private set; }
        public ObservableCollection<HeaderData> HeadersData { get; private set; }
        public ObservableCollection<GasCircuitData> GasCircuitsData { get; private set; }
        public ObservableCollection<WorkingPoint> AdditionalWorkingPoints { get; private set; }
        public DirtyStatus DirtyStatus { get; private set; }
        public bool IsExhaust => Purpose == OperationalPurpose.Exhaust;
        public bool IsSupply => Purpose == OperationalPurpose.Supply || Purpose == OperationalPurpose.SupplyFirstSection;
        /// <summary>
        /// True only for a coil that has been split and is one of the resulting sections, marked by
        /// a nonzero CoilSectionId.
        /// </summary>
        public bool IsCoilSplitted => CoilSectionsCount > 1 && CoilSectionId > 0;
        /// <summary>
        /// A coil can be split only while it is still whole (section id 0) and each section can get
        /// at least one tube row and one circuit; for example 4 sections with 12 tubes per row but
        /// 3 circuits is not splittable.
        /// </summary>
        public bool IsCoilSplittable => CoilSectionsCount > 1 && CoilSectionId == 0 && CoilSectionsCount <= TubesPerRowCount && CoilSectionsCount <= CircuitsCount;

        private string sign;
        private Geometry geometry;
        private WorkingPosition workingPosition;
        private PackingType packing;
        private HeatExchangerType type;
        private Coating polymericCoating;
        private Coating metallicCoating;
        private CircuitData circuitData;
        private BaseHeatExchangerValidator validator;
        private string reference;
        private string description;
        private string customerNotes;
        private ProjectStatus status;
        private decimal cost;
        private decimal extraCost;
        private decimal totalCost;
        private double weight;
        private double innerVolume;
        private int stackedSectionsCount;
        private int rowsCount;
        private int batchCount;
        private int circuitsCount;
        private int tubesPerRowCount;
        private int coilSectionsCount;
        private int coilSectionId;
        private int orderLineId;
        private bool useTubeAsHeader;
        private bool isManualHeadersSelection;
        private bool isManualGasCircuitsCount;
        private bool isSinglePacking;
        private int packingGroup;
        private DimensioningType dimensioningType;
        private OperationalPurpose purpose;
        private CalculationStatus calculationStatus;
        private PicklingTypes picklingType;
        private CoatingApplicability polymericCoatedParts;
        private CoatingApplicability metallicCoatedParts;
        private DateTime? deliveryDate;
        private bool isManualCircuitsCount;
        private double quoteX1;
        private double quoteX;
        private double quoteX2;
        private double quoteY1;
        private double quoteY;
        private double quoteY2;

        public DimensioningType DimensioningType { get => dimensioningType; set => SetField(ref dimensioningType, value); }
        public bool IsManualHeadersSelection { get => isManualHeadersSelection; set => SetField(ref isManualHeadersSelection, value); }
        public bool IsManualGasCircuitsCount { get => isManualGasCircuitsCount; set => SetField(ref isManualGasCircuitsCount, value); }
        public bool IsSinglePacking { get => isSinglePacking; set => SetField(ref isSinglePacking, value); }
        /// <summary>
        /// Negative groups are clamped to 0 before storing.
        /// </summary>
        public int PackingGroup { get => packingGroup; set => SetField(ref packingGroup, Math.Max(0, value)); }
        public WorkingPosition WorkingPosition { get => workingPosition; set => SetField(ref workingPosition, value); }
        public PackingType PackingType { get => packing; set => SetField(ref packing, value); }
        public HeatExchangerType Type { get => type; set => SetField(ref type, value); }
        public CircuitData CircuitData { get => circuitData; set => SetField(ref circuitData, value); }
        public bool UseTubeAsHeader { get => useTubeAsHeader; set => SetField(ref useTubeAsHeader, value); }
        /// <summary>
        /// The split flags depend on CircuitsCount, so they are re-announced after every change.
        /// </summary>
        public int CircuitsCount { get => circuitsCount; set { SetField(ref circuitsCount, value); Notify(nameof(IsCoilSplittable), nameof(IsCoilSplitted)); } }
        public bool IsManualCircuitsCount { get => isManualCircuitsCount; set => SetField(ref isManualCircuitsCount, value); }
        public int BatchCount { get => batchCount; set => SetField(ref batchCount, value); }
        /// <summary>
        /// The value is passed through Utilities.SanitizeString before it is stored and compared.
        /// </summary>
        public string Reference { get => reference; set => SetField(ref reference, Utilities.SanitizeString(value, true, true)); }
        public string Description { get => description; set => SetField(ref description, value); }
        public string CustomerNotes { get => customerNotes; set => SetField(ref customerNotes, value); }
        public BaseHeatExchangerValidator Validator { get => validator; set => SetField(ref validator, value); }
        public CoatingApplicability PolymericCoatedParts { get => polymericCoatedParts; set => SetField(ref polymericCoatedParts, value); }
        public CoatingApplicability MetallicCoatedParts { get => metallicCoatedParts; set => SetField(ref metallicCoatedParts, value); }
        /// <summary>
        /// IsSupply and IsExhaust both read Purpose, so both are notified here.
        /// </summary>
        public OperationalPurpose Purpose { get => purpose; set { SetField(ref purpose, value); Notify(nameof(IsSupply), nameof(IsExhaust)); } }
        public CalculationStatus CalculationStatus { get => calculationStatus; set { SetField(ref calculationStatus, value); Notify(nameof(IsCalculationDone), nameof(IsCalculationSuccessful)); } }
        public string Sign { get => sign; private set => SetField(ref sign, value); }
        public double Weight { get => weight; private set => SetField(ref weight, value); }
        public double InnerVolume { get => innerVolume; private set => SetField(ref innerVolume, value); }
        public decimal Cost { get => cost; private set => SetField(ref cost, value); }
        /// <summary>
        /// Every Is* flag property reads this one value, so a change to any bit notifies all of
        /// them at once.
        /// </summary>
        public ProjectStatus Status { get => status; private set { SetField(ref status, value); Notify(nameof(IsDeprecated), nameof(IsInvalid), nameof(IsValidated), nameof(IsLocked), nameof(IsUploaded), nameof(IsPriceLocked), nameof(IsClaim)); } }
        /// <summary>
        /// Keeps the stored total in step by adding only the difference: with totalCost 100 and
        /// extraCost 10, setting 15 gives a total of 105. It bypasses SetField, so both
        /// notifications are raised even when the value does not change.
        /// </summary>
        public decimal ExtraCost { get => extraCost; set { totalCost = totalCost - extraCost + value; extraCost = value; Notify(nameof(ExtraCost), nameof(TotalCost)); } }
        /// <summary>
        /// Integer division drops remainders, e.g. 12 tubes per row times 4 rows over 6 circuits
        /// gives 8; zero circuits yields 0 rather than dividing by zero.
        /// </summary>
        public int TubesPerCircuitCount => CircuitsCount > 0 ? TubesPerRowCount * RowsCount / CircuitsCount : 0;
        public bool HasBends
        {
            get
            {
                // Forwards the full tube, fin, law and layout context to TubeRules; a missing fin
                // is passed as MaterialType.NONE.
                return TubeRules.HasBends(geometry.Code, Type.Code, NormsData.GoverningLaws, NormsData.PedCategory, TubesData.Tube.MaterialType, FinsData.Fin?.MaterialType ?? MaterialType.NONE, FinnedLength, TubesData.Tube.Thickness, TubesPerRowCount, CircuitsCount, rowsCount, GetFedLinesCount(), WorkingPosition.HasOppositeHeaders);
            }
        }
        public bool HasLegs
        {
            get
            {
                var t = TubesData.Tube;
                // Bends and legs are decided separately by TubeRules, and only legs take the
                // current Weight into account.
                return TubeRules.HasLegs(Geometry.Code, t.Material.Type, t.Thickness, FinnedLength, TubesPerRowCount, CircuitsCount, Weight, RowsCount, WorkingPosition.HasOppositeHeaders);
            }
        }
        public bool HasCapillarSockets => Type.HasDistributors;
        public Coating PolymericCoating
        {
            get => polymericCoating;
            set
            {
                // Null and Coating.NONE pass the check because only a coating that reports
                // IsMetallic true is rejected.
                if (value != Coating.NONE && value?.IsMetallic == true)
                    throw new ArgumentException("Metallic coating is not allowed on polymer coating");
                SetField(ref polymericCoating, value);
            }
        }
        public Coating MetallicCoating
        {
            get => metallicCoating;
            set
            {
                // Mirror of the polymeric check: null and Coating.NONE are accepted, and a coating
                // reporting IsMetallic false is rejected.
                if (value != Coating.NONE && value?.IsMetallic == false)
                    throw new ArgumentException("Polymer coating is not allowed on metallic coating");
                SetField(ref metallicCoating, value);
            }
        }
        public DateTime? DeliveryDate
        {
            get => deliveryDate;
            set
            {
                // A changed date clears the Uploaded status flag before the new value is stored,
                // so the project reads as not uploaded again.
                if (DeliveryDate != value)
                    IsUploaded = false;
                SetField(ref deliveryDate, value);
            }
        }
        public IEnumerable<WorkingPoint> CustomWorkingPoints => AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Custom);
        public WorkingPoint ReversibleWorkingPoint
        {
            // Only the first RevMode point is returned; null when the list has none.
            get => AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.RevMode).FirstOrDefault();
            set
            {
                // Replaces rather than appends, so the list keeps at most one reversible point set
                // through this property.
                var param = ReversibleWorkingPoint;
                if (param != null)
                    AdditionalWorkingPoints.Remove(param);
                AdditionalWorkingPoints.Add(value);
            }
        }
        /// <summary>
        /// Clamped to at least 1, which keeps the division in InterlacedSectionsCount from ever
        /// being by zero.
        /// </summary>
        public int StackedSectionsCount { get => stackedSectionsCount; set => SetField(ref stackedSectionsCount, Math.Max(1, value)); }
        /// <summary>
        /// Rounds up and never drops below 1: 5 gas circuits over 2 stacked sections gives 3, and 0
        /// gas circuits gives 1.
        /// </summary>
        public int InterlacedSectionsCount => Math.Max(1, (int)Math.Ceiling(GasCircuitsCount / (double)StackedSectionsCount));
        public int OrderLineId
        {
            get => orderLineId;
            set
            {
                // Negative ids are clamped to 0; OrderLine is notified because its text embeds
                // this id.
                SetField(ref orderLineId, Math.Max(0, value));
                Notify(nameof(OrderLine));
            }
        }
        public decimal TotalCost
        {
            get
            {
                // With Excel pricing the total is recomputed from its parts; otherwise the value
                // last stored in totalCost is returned.
                if (ExcelInterop.USE_EXCEL_PRICE)
                    return Cost + ExtraCost;
                else
                    return totalCost;
            }
            set
            {
                // Splits the total back into Cost by removing the extra cost, then, outside Excel
                // pricing and with a positive customer factor, divides by the expected profit
                // factor so that Cost holds the pre-margin amount.
                Cost = value - ExtraCost;
                if (!ExcelInterop.USE_EXCEL_PRICE && Project.CustomerCostFactor > 0.0m)
                    Cost = Cost / PriceRules.GetExpectedProfitFactor(Project.CustomerCostFactor, FinnedLength, TubesData.Tube.Material.GroupType, NormsData.PedClassification.Category);
                SetField(ref totalCost, value);
            }
        }
        public bool IsUploaded
        {
            get => Status.HasFlag(ProjectStatus.Uploaded);
            internal set
            {
                // Sets or clears just one bit; the Status setter then notifies every flag
                // property.
                Status = value ? Status | ProjectStatus.Uploaded : Status & ~ProjectStatus.Uploaded;
                Notify(nameof(IsUploaded));
            }
        }
        public bool IsLocked
        {
            get => Status.HasFlag(ProjectStatus.T1000Locked);
            internal set
            {
                Status = value ? Status | ProjectStatus.T1000Locked : Status & ~ProjectStatus.T1000Locked;
                Notify(nameof(IsLocked));
            }
        }
        public bool IsPriceLocked
        {
            get => Status.HasFlag(ProjectStatus.PriceLocked);
            internal set
            {
                Status = value ? Status | ProjectStatus.PriceLocked : Status & ~ProjectStatus.PriceLocked;
                Notify(nameof(IsPriceLocked));
            }
        }
        public bool IsClaim
        {
            get => Status.HasFlag(ProjectStatus.Claim);
            internal set
            {
                Status = value ? Status | ProjectStatus.Claim : Status & ~ProjectStatus.Claim;
                Notify(nameof(IsClaim));
            }
        }
        /// <summary>
        /// Private setter: this flag changes only from inside the class or through IsDeprecated.
        /// </summary>
        public bool IsValidated
        {
            get => Status.HasFlag(ProjectStatus.Validated);
            private set
            {
                Status = value ? Status | ProjectStatus.Validated : Status & ~ProjectStatus.Validated;
                Notify(nameof(IsValidated));
            }
        }
        /// <summary>
        /// Also private, so this flag is changed only from inside the class.
        /// </summary>
        public bool IsInvalid
        {
            get => Status.HasFlag(ProjectStatus.Invalid);
            private set
            {
                Status = value ? Status | ProjectStatus.Invalid : Status & ~ProjectStatus.Invalid;
                Notify(nameof(IsInvalid));
            }
        }
        public bool IsDeprecated
        {
            get => Status.HasFlag(ProjectStatus.Deprecated);
            set
            {
                // Deprecating also marks the project validated, and un-deprecating clears both
                // bits together.
                Status = value ? Status | ProjectStatus.Deprecated | ProjectStatus.Validated : Status & ~ProjectStatus.Deprecated & ~ProjectStatus.Validated;
                Notify(nameof(IsDeprecated));
            }
        }
        /// <summary>
        /// The order line number is zero-padded to three digits, so id 7 becomes the project id
        /// followed by "-007".
        /// </summary>
        public string OrderLine => Project.Id + "-" + OrderLineId.ToString("D3");
        /// <summary>
        /// InletsData and OutletsData are lazy filters, so each count enumerates HeadersData again.
        /// </summary>
        public int InletsCount => InletsData.Count();
        public int OutletsCount => OutletsData.Count();
        public int GasCircuitsCount => GasCircuitsData.Count;
        public int CoilSectionsCount { get => coilSectionsCount; set { SetField(ref coilSectionsCount, value); Notify(nameof(IsCoilSplittable), nameof(IsCoilSplitted)); } }
        public int CoilSectionId { get => coilSectionId; set { SetField(ref coilSectionId, value); Notify(nameof(IsCoilSplittable), nameof(IsCoilSplitted)); } }
        public Geometry Geometry
        {
            get => geometry;
            set
            {
                geometry = value;
                // The field is assigned first because the FinnedHeight and FinnedDepth setters
                // call Geometry. Each one converts the current count into a dimension and back
                // into a count, which stores a dimension that fits the new geometry.
                FinnedHeight = Geometry.GetFinnedHeight(TubesPerRowCount);
                FinnedDepth = Geometry.GetFinnedDepth(RowsCount);
                Notify(nameof(Geometry));
            }
        }
        public int TubesPerRowCount
        {
            get => tubesPerRowCount;
            set
            {
                // FinnedDimensions is updated before the count is stored, so FinnedHeight already
                // reads the new value when the notifications fire.
                FinnedDimensions.Height = Geometry.GetFinnedHeight(value);
                SetField(ref tubesPerRowCount, value);
                Notify(nameof(FinnedHeight), nameof(IsCoilSplittable), nameof(IsCoilSplitted));
            }
        }
        public int RowsCount
        {
            get => rowsCount;
            set
            {
                // Same order as TubesPerRowCount: the depth is written first, then the row count
                // is stored and FinnedDepth is notified.
                FinnedDimensions.Depth = Geometry.GetFinnedDepth(value);
                SetField(ref rowsCount, value);
                Notify(nameof(FinnedDepth));
            }
        }
        public double FinnedLength { get => FinnedDimensions.Length; set => SetProperty(FinnedDimensions.Length, v => FinnedDimensions.Length = v, value); }
        /// <summary>
        /// Height is not stored directly; it is turned into a whole tubes-per-row count, and the
        /// TubesPerRowCount setter writes back the height that count produces.
        /// </summary>
        public double FinnedHeight { get => FinnedDimensions.Height; set => TubesPerRowCount = Geometry.GetTubesPerRow(value); }
        /// <summary>
        /// Depth works the same way as height, through Geometry.GetRows and the RowsCount setter.
        /// </summary>
        public double FinnedDepth { get => FinnedDimensions.Depth; set => RowsCount = Geometry.GetRows(value); }
        public double OverallLength { get => OverallDimensions.Length; set => SetProperty(OverallDimensions.Length, v => OverallDimensions.Length = v, value); }
        public double OverallHeight { get => OverallDimensions.Height; set => SetProperty(OverallDimensions.Height, v => OverallDimensions.Height = v, value); }
        public double OverallDepth { get => OverallDimensions.Depth; set => SetProperty(OverallDimensions.Depth, v => OverallDimensions.Depth = v, value); }
        public double HeadersHeight
        {
            get
            {
                // A single circuit uses the frame's headers plate folder length. Otherwise the
                // joint type picks the geometry's brazed or welded standard height, and an unknown
                // joint takes the larger of the two, counting a missing weld height as zero.
                if (CircuitsCount <= 1)
                    return FrameData.HeadersPlateFolderLength;
                else if (TubesData.LegHeaderJoint?.IsBrazed ?? false)
                    return Geometry.StdHeadersHeight;
                else if (TubesData.LegHeaderJoint?.IsWelded ?? false)
                    return Geometry.StdHeadersHeightWeld.Value;
                else
                    return Math.Max(Geometry.StdHeadersHeight, Geometry.StdHeadersHeightWeld.GetValueOrDefault());
            }
        }
        public double QuoteD
        {
            get
            {
                // Takes the widest distributor among both distributors of every gas circuit,
                // ignoring empty slots; with no distributor at all its diameter counts as 0.
                var distributor = GasCircuitsData.SelectMany(gc => new StockDistributor[] { gc.Distributor1.Item, gc.Distributor2.Item }).Where(d => d != null).OrderByDescending(d => d.OD).FirstOrDefault();
                // Max over HeadersData throws on an empty collection, so at least one header must
                // exist before this quote is read.
                var headerOd = HeadersData.Max(v => v.Header?.OD ?? 0.0);
                var distributorOd = distributor?.OD ?? 0.0;
                // Bend choice falls through in order: the explicitly chosen bend, then the
                // cheapest supported bend with the matching joint whose size is similar to the
                // tube pitch, then the geometry's default bend for this tube.
                var bend = TubesData.Bend ?? TubesData.Tube.SupportedBends.OrderBy(v => v.Item.Cost).FirstOrDefault(v => v.Joint == TubesData.BendTubeJoint && AlvaNix.Utils.AreSimilar(Geometry.TubePitch, v.Item.Size)).Item ?? Geometry.DefaultBends[TubesData.Tube];
                var hasCoverPlate = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;
                var coverBox = FrameData.CoverBoxType != CoverBoxType.NONE;
                var highEfficiency = CircuitData.IsHighEfficiencyCircuitation;
                var hasDripTray = FrameData.DripTrayType != DripTrayType.NONE;
                return FrameRules.GetQuoteD(headerOd, distributorOd, HeadersHeight, bend.StdHeight, hasCoverPlate, coverBox, hasDripTray, highEfficiency, CircuitsCount <= 1);
            }
        }
        public double QuoteM
        {
            // Sorting by IsInlet descending puts inlets first, so the length comes from the first
            // inlet header (or any header when there is none, 0 when empty) minus the space taken
            // by cover plates, cover box and drip tray.
            get => (HeadersData.OrderByDescending(v => v.IsInlet).FirstOrDefault()?.ConnectionData.Length ?? 0.0) - FrameRules.GetExtraCoversSize(FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate, FrameData.CoverBoxType != CoverBoxType.NONE, FrameData.DripTrayType != DripTrayType.NONE);
            set
            {
                var headersPlateFolder = FrameData.HeadersPlateFolderLength;
                var bottomFolder = FrameData.BottomFolderLength;
                // The ordering has no effect on Max; this is the largest header diameter across
                // all headers.
                var outerHeaderDiameter = HeadersData.OrderByDescending(v => v.IsInlet).Max(v => v.Header.OD);
                var opposite = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;
                // Each header gets its own connection length from HeaderRules so that all of them
                // reach the requested quote despite differing diameters and inlet or outlet side.
                foreach (var item in HeadersData)
                    item.ConnectionData.Length = HeaderRules.GetConnectionLength(value, FinnedLength, outerHeaderDiameter, item.Header.OD, headersPlateFolder, bottomFolder, item.IsInlet, opposite, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);
                Notify(nameof(QuoteM));
            }
        }
        public double QuoteX1 { get => quoteX1; set => SetField(ref quoteX1, value); }
        public double QuoteX { get => quoteX; set => SetField(ref quoteX, value); }
        public double QuoteX2 { get => quoteX2; set => SetField(ref quoteX2, value); }
        public double QuoteY1 { get => quoteY1; set => SetField(ref quoteY1, value); }
        public double QuoteY { get => quoteY; set => SetField(ref quoteY, value); }
        public double QuoteY2 { get => quoteY2; set => SetField(ref quoteY2, value); }
        /// <summary>
        /// Lazy iterators over HeadersData; they reflect the collection's contents at the moment
        /// they are enumerated.
        /// </summary>
        public IEnumerable<HeaderData> InletsData { get { foreach (var item in HeadersData) if (item.IsInlet) yield return item; } }
        public IEnumerable<HeaderData> OutletsData { get { foreach (var item in HeadersData) if (!item.IsInlet) yield return item; } }
        /// <summary>
        /// Both resistor figures scale with the current finned length and are recomputed on each
        /// read.
        /// </summary>
        public decimal DefrostResistorsCost => DefrostResistorsData.GetCost(FinnedLength);
        public double DefrostResistorsPowerConsumption => DefrostResistorsData.GetPowerConsumption(FinnedLength);
        public int BringBackFinsCount
        {
            get
            {
                // No bring-back fins when the frame rules exclude them for these fins and tube.
                if (!FrameData.HasBringBackFins(FinsData, TubesData.Tube))
                    return 0;
                // A fixed frame needs one per vertical support plus two, e.g. 3 supports give 5; a
                // floating frame always uses exactly 2.
                if (!FrameData.IsFrameFloating)
                    return FrameData.VerticalSupportsCount + 2;
                else
                    return 2;
            }
        }
        public decimal PolymericCoatingCost
        {
            get
            {
                // Outside Excel pricing the bill-of-materials coating cost is marked up by the
                // same expected profit factor used in TotalCost; with Excel pricing a fixed 0.1 is
                // returned.
                if (!ExcelInterop.USE_EXCEL_PRICE)
                    return PriceRules.GetExpectedProfitFactor(Project.CustomerCostFactor, FinnedLength, TubesData.Tube.MaterialGroup, NormsData.PedClassification.Category) * BillOfMaterialsData.PolymericCoatingCost;
                else
                    return 0.1m;
            }
        }
        public decimal PicklingCost { get => BillOfMaterialsData.PicklingCost; set => SetProperty(BillOfMaterialsData.PicklingCost, v => BillOfMaterialsData.PicklingCost = v, value); }
        /// <summary>
        /// Pickling is offered only for copper-group tubes; a missing tube yields false.
        /// </summary>
        public bool IsPicklingAvailable => TubesData.Tube?.MaterialGroup == MaterialGroupType.COPPER;
        public PicklingTypes PicklingType
        {
            get => picklingType;
            set
            {
                // Choosing no pickling resets its cost to zero before the type is stored.
                if (value == PicklingTypes.NONE)
                    PicklingCost = 0.0m;
                SetField(ref picklingType, value);
            }
        }
    }
}
