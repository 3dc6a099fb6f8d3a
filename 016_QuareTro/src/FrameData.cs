/*
 * Holds the chosen configuration of a heat-exchanger frame and turns it into sheet sizes, volumes,
 * weights and costs. The configuration covers the stock metal sheets used for plates, shoulders,
 * supports, trays, cover plates and cover boxes, plus their counts, flags and folder lengths.
 * Every settable property writes through SetField of ObservableObject, and the Plates and
 * Shoulders setters also rewrite the folder lengths, so each constructor assigns the stored
 * lengths last. For most parts a Dimensions method sizes the flat sheet, Volume and Weight apply
 * thickness and material density, GrossWeight adds the sheet's waste share, and Cost multiplies
 * gross weight by the sheet's unit cost. GetWeight and GetCost add up all parts, GetStockItems and
 * ReplaceExpiredStockItems list or swap the sheets in use, and rules needing wider product data
 * are delegated to FrameRules.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro
{
    /// <summary>
    /// Instances are mutable, compared field by field in Equals, and duplicated by the
    /// FrameData(FrameData) constructor, which copies references, so a copy and its source share
    /// the same sheet and norm objects.
    /// </summary>
    [Serializable]
    public class FrameData : ObservableObject
    {
        /// <summary>
        /// Backing fields for the properties below; writes should go through the properties so that
        /// SetField runs and, for plates and shoulders, the folder lengths follow the newly set
        /// sheet.
        /// </summary>
        private ProductNorm norm;
        /// <summary>
        /// Sheet for the shoulders; setting it through Shoulders fills the top and bottom folder
        /// lengths that are still zero.
        /// </summary>
        private StockMetalSheet shoulders;
        /// <summary>
        /// Sheet for the headers and bends plates; setting it through Plates replaces the headers
        /// and bends folder lengths with this sheet's defaults.
        /// </summary>
        private StockMetalSheet plates;
        /// <summary>
        /// After loading from a data reader this can be the same object as plates, when no cover
        /// plate stock code is stored but a cover plate flag is set.
        /// </summary>
        private StockMetalSheet coverPlate;
        private StockMetalSheet dripTray;
        private StockMetalSheet coverBox;
        private StockMetalSheet intermediateTray;
        private StockMetalSheet horizontalSupport;
        private StockMetalSheet verticalSupport;
        private StockMetalSheet cornerStiffener;

        private FrameAssemblyType assemblyType;
        /// <summary>
        /// DripTrayType.None means no drip tray: the DripTray sheet is then not loaded, not listed
        /// as a stock item, and every drip tray calculation returns 0.
        /// </summary>
        private DripTrayType dripTrayType;
        /// <summary>
        /// CoverBoxType.NoCoverBox plays the same role for cover boxes as DripTrayType.None does
        /// for drip trays, and GetOverallDepth passes whether it differs from NoCoverBox.
        /// </summary>
        private CoverBoxType coverBoxType;

        /// <summary>
        /// Folder lengths of the headers and bends plates; the Plates setter sets all three to the
        /// new sheet's defaults, or to 0 when the sheet is null, overwriting earlier values.
        /// </summary>
        private double headersPlateFolderLength;
        private double headersPlateCounterFolderLength;
        private double bendsPlateCounterFolderLength;

        /// <summary>
        /// Folder lengths of the shoulders; the Shoulders setter fills only those still at 0 and
        /// clears all four when the sheet is null. Top and bottom lengths also add to the height of
        /// plates, cover plates and cover boxes and to several drip tray parts.
        /// </summary>
        private double topFolderLength;
        private double topCounterFolderLength;
        private double bottomFolderLength;
        private double bottomCounterFolderLength;

        /// <summary>
        /// Counts of the optional parts; a count of 0 leaves the matching sheet null when loading
        /// from data, hides it from GetStockItems and ReplaceExpiredStockItems, and makes the
        /// count-multiplied volumes zero.
        /// </summary>
        private int intermediateTraysCount;
        private int horizontalSupportsCount;
        private int verticalSupportsCount;
        private int cornerStiffenersCount;
        /// <summary>
        /// Either flag makes HasCoverPlates true; both together make CoverPlatesCount 2, which
        /// scales the per-plate cover weight and cost in GetWeight and GetCost.
        /// </summary>
        private bool hasInletSideCoverPlate;
        private bool hasOutletSideCoverPlate;
        private bool hasExternalPlates;
        private bool isDuctExecution;
        /// <summary>
        /// IsFrameFloating changes several calculations: GetBringBackFin returns null, vertical
        /// supports get a fixed 190 length and a doubled count, and the floating angulars get a
        /// nonzero size and weight.
        /// </summary>
        private bool isFrameFloating;
        /// <summary>
        /// The four auto flags are stored, loaded, copied and compared in this class, but none of
        /// its calculations branch on them.
        /// </summary>
        private bool isFrameAutoThickness;
        private bool isFrameAutoDepth;
        private bool isHorizontalTraySupportAutoCount;
        private bool isVerticalSupportsAutoCount;

        /// <summary>
        /// Derived from the two side flags and backed by no field, so the side setters announce its
        /// change themselves.
        /// </summary>
        public bool HasCoverPlates => HasInletSideCoverPlate || HasOutletSideCoverPlate;
        /// <summary>
        /// Counts sides with a cover plate: inlet and outlet both true gives 2, exactly one of them
        /// gives 1 through HasCoverPlates, neither gives 0.
        /// </summary>
        public int CoverPlatesCount => HasInletSideCoverPlate && HasOutletSideCoverPlate ? 2 : ((HasCoverPlates) ? 1 : 0);

        /// <summary>
        /// Number of intermediate trays; it multiplies the tray volume, and at 0 the tray sheet is
        /// neither loaded from data nor listed as a stock item.
        /// </summary>
        public int IntermediateTraysCount
        {
            get => intermediateTraysCount;
            set => SetField(ref intermediateTraysCount, value);
        }

        /// <summary>
        /// GetStockItems and ReplaceExpiredStockItems gate the horizontal support on this count,
        /// while the volume, weight and cost methods gate on the HorizontalSupport sheet being
        /// non-null and then multiply by this count.
        /// </summary>
        public int HorizontalSupportsCount
        {
            get => horizontalSupportsCount;
            set => SetField(ref horizontalSupportsCount, value);
        }

        /// <summary>
        /// Besides multiplying the vertical support volume, this count raises the number of
        /// bring-back fins on a non-floating frame to 2 plus this count.
        /// </summary>
        public int VerticalSupportsCount
        {
            get => verticalSupportsCount;
            set => SetField(ref verticalSupportsCount, value);
        }

        /// <summary>
        /// At 0, GetCornerStiffenersVolume, Weight, GrossWeight and Cost all return 0 without
        /// reading the CornerStiffener sheet; above 0 that sheet must be set.
        /// </summary>
        public int CornerStiffenersCount
        {
            get => cornerStiffenersCount;
            set => SetField(ref cornerStiffenersCount, value);
        }

        /// <summary>
        /// Null means no horizontal support as far as the volume, weight and cost methods are
        /// concerned, whatever HorizontalSupportsCount says.
        /// </summary>
        public StockMetalSheet HorizontalSupport
        {
            get => horizontalSupport;
            set => SetField(ref horizontalSupport, value);
        }

        /// <summary>
        /// Null makes every vertical support calculation return 0; GetVerticalSupportDimensions
        /// also checks only this reference, not the count.
        /// </summary>
        public StockMetalSheet VerticalSupport
        {
            get => verticalSupport;
            set => SetField(ref verticalSupport, value);
        }

        /// <summary>
        /// Read only when CornerStiffenersCount is above 0, so with a positive count it must be set
        /// before any corner stiffener method runs.
        /// </summary>
        public StockMetalSheet CornerStiffener
        {
            get => cornerStiffener;
            set => SetField(ref cornerStiffener, value);
        }

        /// <summary>
        /// Intermediate tray methods check this reference, then read the same sheet through the
        /// intermediateTray field, so both always agree.
        /// </summary>
        public StockMetalSheet IntermediateTray
        {
            get => intermediateTray;
            set => SetField(ref intermediateTray, value);
        }

        /// <summary>
        /// Drip tray methods require both a DripTrayType other than None and this sheet to be
        /// non-null.
        /// </summary>
        public StockMetalSheet DripTray
        {
            get => dripTray;
            set => SetField(ref dripTray, value);
        }

        /// <summary>
        /// Cover box methods require both a CoverBoxType other than NoCoverBox and this sheet to be
        /// non-null, for the headers side and the bends side alike.
        /// </summary>
        public StockMetalSheet CoverBox
        {
            get => coverBox;
            set => SetField(ref coverBox, value);
        }

        /// <summary>
        /// Cover plate methods require at least one side flag and this sheet; the same sheet serves
        /// both sides.
        /// </summary>
        public StockMetalSheet CoverPlate
        {
            get => coverPlate;
            set => SetField(ref coverPlate, value);
        }

        /// <summary>
        /// Null when the data row has no norm id; in this class it is only shown by ToString and
        /// compared by Equals.
        /// </summary>
        public ProductNorm Norm
        {
            get => norm;
            set => SetField(ref norm, value);
        }

        /// <summary>
        /// Set to WithFolders by the sheet constructor and otherwise only loaded, copied and
        /// compared here; no calculation in this class reads it.
        /// </summary>
        public FrameAssemblyType AssemblyType
        {
            get => assemblyType;
            set => SetField(ref assemblyType, value);
        }

        /// <summary>
        /// The type of the drip tray to use on the frame.
        /// </summary>
        public DripTrayType DripTrayType
        {
            get => dripTrayType;
            set => SetField(ref dripTrayType, value);
        }

        /// <summary>
        /// The type of the cover box to use on the frame.
        /// </summary>
        public CoverBoxType CoverBoxType
        {
            get => coverBoxType;
            set => SetField(ref coverBoxType, value);
        }

        /// <summary>
        /// Whether the heat exchanger has (at least) a cover plate on its inlet side, protecting the rows
        /// from dirt stuck on the external MP fins that may cause malfunctioning during high-pressure cleaning.
        /// </summary>
        public bool HasInletSideCoverPlate
        {
            get => hasInletSideCoverPlate;
            set
            {
                // Notify follows SetField because HasCoverPlates has no field of its own, so
                // listeners bound to it learn of the change only from this explicit call.
                SetField(ref hasInletSideCoverPlate, value);
                Notify(nameof(HasCoverPlates));
            }
        }

        /// <summary>
        /// Whether the heat exchanger has (at least) a cover plate on its outlet side, protecting the rows
        /// from dirt stuck on the external MP fins that may cause malfunctioning during high-pressure cleaning.
        /// </summary>
        public bool HasOutletSideCoverPlate
        {
            get => hasOutletSideCoverPlate;
            set
            {
                // Same as the inlet side: HasCoverPlates and CoverPlatesCount both depend on this
                // flag.
                SetField(ref hasOutletSideCoverPlate, value);
                Notify(nameof(HasCoverPlates));
            }
        }

        public bool IsFrameFloating
        {
            get => isFrameFloating;
            set => SetField(ref isFrameFloating, value);
        }

        public bool IsDuctExecution
        {
            get => isDuctExecution;
            set => SetField(ref isDuctExecution, value);
        }

        public bool HasExternalPlates
        {
            get => hasExternalPlates;
            set => SetField(ref hasExternalPlates, value);
        }

        /// <summary>
        /// Whether the frame thickness is set manually by the user or updated automatically.
        /// </summary>
        public bool IsFrameAutoThickness
        {
            get => isFrameAutoThickness;
            set => SetField(ref isFrameAutoThickness, value);
        }

        /// <summary>
        /// Whether the frame depth is set manually by the user or updated automatically.
        /// </summary>
        public bool IsFrameAutoDepth
        {
            get => isFrameAutoDepth;
            set => SetField(ref isFrameAutoDepth, value);
        }

        /// <summary>
        /// Whether the count of the horizontal tray supports is set manually by the user or updated automatically.
        /// </summary>
        public bool IsHorizontalTraySupportAutoCount
        {
            get => isHorizontalTraySupportAutoCount;
            set => SetField(ref isHorizontalTraySupportAutoCount, value);
        }

        /// <summary>
        /// Whether the count of the vertical supports is set manually by the user or updated automatically.
        /// </summary>
        public bool IsVerticalSupportsAutoCount
        {
            get => isVerticalSupportsAutoCount;
            set => SetField(ref isVerticalSupportsAutoCount, value);
        }

        /// <summary>
        /// The length of the headers plate folders, in millimeters.
        /// </summary>
        public double HeadersPlateFolderLength
        {
            get => headersPlateFolderLength;
            set => SetField(ref headersPlateFolderLength, value);
        }

        /// <summary>
        /// The length of the headers plate counter-folders, in millimeters.
        /// </summary>
        public double HeadersPlateCounterFolderLength
        {
            get => headersPlateCounterFolderLength;
            set => SetField(ref headersPlateCounterFolderLength, value);
        }

        /// <summary>
        /// The length of the top folders, in millimeters.
        /// </summary>
        public double TopFolderLength
        {
            get => topFolderLength;
            set => SetField(ref topFolderLength, value);
        }

        /// <summary>
        /// The length of the top counter-folders, in millimeters.
        /// </summary>
        public double TopCounterFolderLength
        {
            get => topCounterFolderLength;
            set => SetField(ref topCounterFolderLength, value);
        }

        /// <summary>
        /// The length of the bottom folders, in millimeters.
        /// </summary>
        public double BottomFolderLength
        {
            get => bottomFolderLength;
            set => SetField(ref bottomFolderLength, value);
        }

        /// <summary>
        /// The length of the bottom counter-folders, in millimeters.
        /// </summary>
        public double BottomCounterFolderLength
        {
            get => bottomCounterFolderLength;
            set => SetField(ref bottomCounterFolderLength, value);
        }

        /// <summary>
        /// The length of the bends plate counter-folders, in millimeters.
        /// </summary>
        public double BendsPlateCounterFolderLength
        {
            get => bendsPlateCounterFolderLength;
            set => SetField(ref bendsPlateCounterFolderLength, value);
        }

        public StockMetalSheet Plates
        {
            get => plates;
            // Setting a sheet always overwrites the three plate folder lengths, so manual values
            // for them do not survive a change of plate sheet.
            set
            {
                SetField(ref plates, value);
                // A null sheet sets the lengths to 0; for example a sheet with defaults 20, 10 and
                // 15 sets headers folder 20, headers counter-folder 10 and bends counter-folder
                // 15.
                HeadersPlateFolderLength = value != null ? value.DefaultHeadersPlateFolderLength : 0;
                HeadersPlateCounterFolderLength = value != null ? value.DefaultHeadersPlateCounterFolderLength : 0;
                BendsPlateCounterFolderLength = value != null ? value.DefaultBendsPlateCounterFolderLength : 0;
            }
        }

        public StockMetalSheet Shoulders
        {
            get => shoulders;
            set
            {
                SetField(ref shoulders, value);
                // A null sheet clears all four top and bottom lengths, which means a later
                // non-null sheet will fill all four with its defaults.
                if (value == null)
                {
                    TopFolderLength = 0;
                    TopCounterFolderLength = 0;
                    BottomFolderLength = 0;
                    BottomCounterFolderLength = 0;
                }
                else
                {
                    // Only zero lengths take the sheet's defaults; a top folder already at 25
                    // stays 25 when a sheet with default 30 is set, but a top folder at 0 becomes
                    // 30.
                    TopFolderLength = TopFolderLength == 0 ? value.DefaultTopFolderLength : TopFolderLength;
                    TopCounterFolderLength = TopCounterFolderLength == 0 ? value.DefaultTopCounterFolderLength : TopCounterFolderLength;
                    BottomFolderLength = BottomFolderLength == 0 ? value.DefaultBottomFolderLength : BottomFolderLength;
                    BottomCounterFolderLength = BottomCounterFolderLength == 0 ? value.DefaultBottomCounterFolderLength : BottomCounterFolderLength;
                }
            }
        }

        /// <summary>
        /// Builds a new frame where one sheet serves as both shoulders and plates, with no optional
        /// parts, no cover plates, external plates on and all auto flags on. The sheet is
        /// dereferenced, so it must not be null.
        /// </summary>
        public FrameData(StockMetalSheet stockMetalSheet, ProductNorm norm)
        {
            // When Shoulders is set the lengths are still 0, so the setter fills them with the
            // sheet's defaults; the explicit length assignments at the end set the same default
            // values again.
            Shoulders = stockMetalSheet;
            Plates = stockMetalSheet;
            Norm = norm;
            AssemblyType = FrameAssemblyType.WithFolders;
            DripTrayType = DripTrayType.None;
            CoverBoxType = CoverBoxType.NoCoverBox;
            IntermediateTraysCount = 0;
            HorizontalSupportsCount = 0;
            VerticalSupportsCount = 0;
            CornerStiffenersCount = 0;
            CoverPlate = null;
            DripTray = null;
            CoverBox = null;
            IntermediateTray = null;
            HorizontalSupport = null;
            VerticalSupport = null;
            CornerStiffener = null;
            HasInletSideCoverPlate = false;
            HasOutletSideCoverPlate = false;
            IsFrameFloating = false;
            IsDuctExecution = false;
            HasExternalPlates = true;
            IsFrameAutoThickness = true;
            IsFrameAutoDepth = true;
            IsHorizontalTraySupportAutoCount = true;
            IsVerticalSupportsAutoCount = true;
            // These assignments come after Shoulders and Plates because both setters write the
            // folder lengths; moving them above the setters would let the setters decide the
            // values.
            HeadersPlateFolderLength = stockMetalSheet.DefaultHeadersPlateFolderLength;
            HeadersPlateCounterFolderLength = stockMetalSheet.DefaultHeadersPlateCounterFolderLength;
            BendsPlateCounterFolderLength = stockMetalSheet.DefaultBendsPlateCounterFolderLength;
            TopFolderLength = stockMetalSheet.DefaultTopFolderLength;
            TopCounterFolderLength = stockMetalSheet.DefaultTopCounterFolderLength;
            BottomFolderLength = stockMetalSheet.DefaultBottomFolderLength;
            BottomCounterFolderLength = stockMetalSheet.DefaultBottomCounterFolderLength;
        }

        /// <summary>
        /// Loads a frame from the current row of a data reader, using the provider's sheet and norm
        /// lookups. Sheets for optional parts are looked up only when the row's type, count or
        /// flags say the part exists, so their stock code columns are read only in that case.
        /// </summary>
        public FrameData(IDataProvider dataProvider, IDataReader heReader)
        {
            // A null norm id leads to a null Norm instead of a lookup in ProductNorms.
            var normId = heReader["IdFrameNorm"].ConvertTo<int?>();
            var coverPlateStockCode = heReader["CoverPlateStockCode"].ConvertTo<string>();

            // Shoulders and Plates are set first, and their setters fill the folder lengths from
            // the sheets' defaults; the stored lengths read at the end then replace those values.
            Shoulders = dataProvider.MetalSheets[heReader["ShouldersStockCode"].ConvertTo<string>()];
            Plates = dataProvider.MetalSheets[heReader["PlatesStockCode"].ConvertTo<string>()];
            Norm = normId == null ? null : dataProvider.ProductNorms[normId.Value];
            AssemblyType = heReader["FrameAssemblyType"].ConvertTo<FrameAssemblyType>();
            DripTrayType = heReader["DripTrayType"].ConvertTo<DripTrayType>();
            CoverBoxType = heReader["CoverBoxType"].ConvertTo<CoverBoxType>();
            // The counts and types must be read before the optional sheets below, because each
            // sheet lookup is chosen by them.
            IntermediateTraysCount = heReader["IntermediateTraysCount"].ConvertTo<int>();
            HorizontalSupportsCount = heReader["HorizontalSupportsCount"].ConvertTo<int>();
            VerticalSupportsCount = heReader["VerticalSupportsCount"].ConvertTo<int>();
            CornerStiffenersCount = heReader["CornerStiffenersCount"].ConvertTo<int>();

            HasInletSideCoverPlate = heReader["HasInletSideCoverPlate"].ConvertTo<bool>();
            HasOutletSideCoverPlate = heReader["HasOutletSideCoverPlate"].ConvertTo<bool>();
            // With neither side flagged the cover plate is null; with a flag but an empty stock
            // code it falls back to the Plates sheet itself, otherwise the stored code is looked
            // up.
            CoverPlate = !HasInletSideCoverPlate && !HasOutletSideCoverPlate ? null : string.IsNullOrEmpty(coverPlateStockCode) ? Plates : dataProvider.MetalSheets[coverPlateStockCode];
            // Each optional sheet follows the same pattern: no part (type None or NoCoverBox, or
            // count 0) gives null, otherwise the stock code column is looked up in MetalSheets.
            DripTray = DripTrayType == DripTrayType.None ? null : dataProvider.MetalSheets[heReader["DripTrayStockCode"].ConvertTo<string>()];
            CoverBox = CoverBoxType == CoverBoxType.NoCoverBox ? null : dataProvider.MetalSheets[heReader["CoverBoxStockCode"].ConvertTo<string>()];
            IntermediateTray = IntermediateTraysCount == 0 ? null : dataProvider.MetalSheets[heReader["IntermediateTrayStockCode"].ConvertTo<string>()];
            HorizontalSupport = HorizontalSupportsCount == 0 ? null : dataProvider.MetalSheets[heReader["HorizontalSupportStockCode"].ConvertTo<string>()];
            VerticalSupport = VerticalSupportsCount == 0 ? null : dataProvider.MetalSheets[heReader["VerticalSupportStockCode"].ConvertTo<string>()];
            CornerStiffener = CornerStiffenersCount == 0 ? null : dataProvider.MetalSheets[heReader["CornerStiffenerStockCode"].ConvertTo<string>()];
            IsDuctExecution = heReader["IsDuctExecution"].ConvertTo<bool>();
            HasExternalPlates = heReader["HasExternalPlates"].ConvertTo<bool>();
            IsFrameFloating = heReader["IsFrameFloating"].ConvertTo<bool>();

            IsFrameAutoThickness = heReader["IsFrameAutoThickness"].ConvertTo<bool>();
            IsFrameAutoDepth = heReader["IsFrameAutoDepth"].ConvertTo<bool>();
            IsHorizontalTraySupportAutoCount = heReader["IsHorizontalTraySupportAutoCount"].ConvertTo<bool>();
            IsVerticalSupportsAutoCount = heReader["IsVerticalSupportsAutoCount"].ConvertTo<bool>();

            // Stored lengths are applied last so that they win over the defaults written by the
            // Plates and Shoulders setters above.
            HeadersPlateFolderLength = heReader["HeadersPlateFolderLength"].ConvertTo<double>();
            HeadersPlateCounterFolderLength = heReader["HeadersPlateCounterFolderLength"].ConvertTo<double>();
            BendsPlateCounterFolderLength = heReader["BendsPlateCounterFolderLength"].ConvertTo<double>();

            TopFolderLength = heReader["TopFolderLength"].ConvertTo<double>();
            TopCounterFolderLength = heReader["TopCounterFolderLength"].ConvertTo<double>();
            BottomFolderLength = heReader["BottomFolderLength"].ConvertTo<double>();
            BottomCounterFolderLength = heReader["BottomCounterFolderLength"].ConvertTo<double>();
        }

        /// <summary>
        /// Copies every setting of another frame; sheets and norm are shared references, so the
        /// copy's sheets are the same objects as the source's.
        /// </summary>
        public FrameData(FrameData other)
        {
            // At this point the copy's lengths are still 0, so the Shoulders and Plates setters
            // write the sheets' defaults, which the length copies at the end then overwrite.
            Shoulders = other.Shoulders;
            Plates = other.Plates;
            Norm = other.Norm;
            AssemblyType = other.AssemblyType;
            DripTrayType = other.DripTrayType;
            CoverBoxType = other.CoverBoxType;
            IntermediateTraysCount = other.IntermediateTraysCount;
            HorizontalSupportsCount = other.HorizontalSupportsCount;
            VerticalSupportsCount = other.VerticalSupportsCount;
            CornerStiffenersCount = other.CornerStiffenersCount;
            CoverPlate = other.CoverPlate;
            DripTray = other.DripTray;
            CoverBox = other.CoverBox;
            IntermediateTray = other.IntermediateTray;
            HorizontalSupport = other.HorizontalSupport;
            VerticalSupport = other.VerticalSupport;
            CornerStiffener = other.CornerStiffener;
            HasInletSideCoverPlate = other.HasInletSideCoverPlate;
            HasOutletSideCoverPlate = other.HasOutletSideCoverPlate;
            IsDuctExecution = other.IsDuctExecution;
            HasExternalPlates = other.HasExternalPlates;
            IsFrameFloating = other.IsFrameFloating;
            IsFrameAutoThickness = other.IsFrameAutoThickness;
            IsFrameAutoDepth = other.IsFrameAutoDepth;
            IsHorizontalTraySupportAutoCount = other.IsHorizontalTraySupportAutoCount;
            IsVerticalSupportsAutoCount = other.IsVerticalSupportsAutoCount;
            // Copying the lengths after the sheets keeps the source's manual values; copying them
            // earlier would let the Plates setter reset the three plate lengths.
            HeadersPlateFolderLength = other.HeadersPlateFolderLength;
            HeadersPlateCounterFolderLength = other.HeadersPlateCounterFolderLength;
            BendsPlateCounterFolderLength = other.BendsPlateCounterFolderLength;
            TopFolderLength = other.TopFolderLength;
            TopCounterFolderLength = other.TopCounterFolderLength;
            BottomFolderLength = other.BottomFolderLength;
            BottomCounterFolderLength = other.BottomCounterFolderLength;
        }

        /// <summary>
        /// Short description listing the shoulders sheet, norm, drip tray and cover box types, the
        /// intermediate tray count and the three support sheets.
        /// </summary>
        public override string ToString()
        {
            return $"{Shoulders} - Norm: {Norm} - DripTray: {DripTrayType} - CoverBoxes: {CoverBoxType} - IntermediateTraysAndSupports: {IntermediateTraysCount} | {HorizontalSupport} | {VerticalSupport} | {CornerStiffener}";
        }

        /// <summary>
        /// Two frames are equal when every sheet, type, count, flag and folder length matches. The
        /// part sheets are compared first with object.Equals, which treats two nulls as equal, and
        /// only then the two large value tuples.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FrameData other)
            {
                // Returns early for the same instance, skipping the field-by-field comparison.
                if (ReferenceEquals(this, other))
                    return true;

                if (Equals(CoverPlate, other.CoverPlate) && Equals(DripTray, other.DripTray) && Equals(CoverBox, other.CoverBox) &&
                    Equals(HorizontalSupport, other.HorizontalSupport) && Equals(VerticalSupport, other.VerticalSupport) &&
                    Equals(CornerStiffener, other.CornerStiffener) && Equals(IntermediateTray, other.IntermediateTray))
                {
                    // Each tuple element is compared with its type's default equality, so doubles
                    // must match exactly: folder lengths of 30 and 30.0000001 make the frames
                    // unequal.
                    return (Shoulders, Plates, AssemblyType, DripTrayType, CoverBoxType, IntermediateTraysCount, HorizontalSupportsCount, VerticalSupportsCount, CornerStiffenersCount, HasInletSideCoverPlate, HasOutletSideCoverPlate, IsDuctExecution, HasExternalPlates, IsFrameAutoThickness, IsFrameAutoDepth, Norm)
                    .Equals((other.Shoulders, other.Plates, other.AssemblyType, other.DripTrayType, other.CoverBoxType, other.IntermediateTraysCount, other.HorizontalSupportsCount, other.VerticalSupportsCount, other.CornerStiffenersCount, other.HasInletSideCoverPlate, other.HasOutletSideCoverPlate, other.IsDuctExecution, other.HasExternalPlates, other.IsFrameAutoThickness, other.IsFrameAutoDepth, other.Norm)) &&
                    (HeadersPlateFolderLength, HeadersPlateCounterFolderLength, BendsPlateCounterFolderLength, TopFolderLength, TopCounterFolderLength, BottomFolderLength, BottomCounterFolderLength, IsHorizontalTraySupportAutoCount, IsVerticalSupportsAutoCount, IsFrameFloating)
                    .Equals((other.HeadersPlateFolderLength, other.HeadersPlateCounterFolderLength, other.BendsPlateCounterFolderLength, other.TopFolderLength, other.TopCounterFolderLength, other.BottomFolderLength, other.BottomCounterFolderLength, other.IsHorizontalTraySupportAutoCount, other.IsVerticalSupportsAutoCount, other.IsFrameFloating));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the same value for every instance, so frames that Equals calls equal always
        /// share a hash code even after their mutable fields change; hashed collections then tell
        /// frames apart only through Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Lazily lists the stock items the frame uses, in a fixed order. Plates and Shoulders are
        /// always yielded, even when null or when both are the same sheet; optional parts appear
        /// only when their count, type or cover plate count says they exist, and the bring-back fin
        /// last when one applies.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems(FinsData finsData, StockTube stockTube)
        {
            yield return Plates;
            yield return Shoulders;
            if (HorizontalSupportsCount > 0)
                yield return HorizontalSupport;
            if (VerticalSupportsCount > 0)
                yield return VerticalSupport;
            if (CornerStiffenersCount > 0)
                yield return CornerStiffener;
            if (IntermediateTraysCount > 0)
                yield return IntermediateTray;
            if (DripTrayType != DripTrayType.None)
                yield return DripTray;
            if (CoverBoxType != CoverBoxType.NoCoverBox)
                yield return CoverBox;
            if (CoverPlatesCount > 0)
                yield return CoverPlate;
            // finsData and stockTube are used only here, through HasBringBackFins and
            // GetBringBackFin, and only when the enumeration reaches this point.
            if (HasBringBackFins(finsData, stockTube))
                yield return GetBringBackFin(finsData, stockTube);
        }

        /// <summary>
        /// Lazily swaps each sheet that is deprecated on or before the project date and has a
        /// replacement, yielding the old and new sheet before each swap. The swap runs when the
        /// caller asks for the next element, so stopping enumeration early leaves the last yielded
        /// sheet and all later ones unchanged.
        /// </summary>
        public IEnumerable<(StockItem Deprecated, StockItem Replacement)> ReplaceExpiredStockItems(DateTime prjDate)
        {
            // Plates and Shoulders are dereferenced without a null check, so both must be set;
            // optional parts are checked only when their count or type says they exist.
            if (Plates.IsDeprecated && Plates.DeprecationDate <= prjDate && Plates.Replacement != null)
            {
                yield return (Plates, Plates.Replacement);
                // Setting Plates through the property resets the headers and bends folder lengths
                // to the replacement sheet's defaults; the cast throws InvalidCastException if the
                // replacement is not a StockMetalSheet.
                Plates = (StockMetalSheet)Plates.Replacement;
            }
            if (Shoulders.IsDeprecated && Shoulders.DeprecationDate <= prjDate && Shoulders.Replacement != null)
            {
                yield return (Shoulders, Shoulders.Replacement);
                // Setting Shoulders keeps any nonzero top and bottom folder lengths, so the
                // replacement's defaults only fill lengths that are 0.
                Shoulders = (StockMetalSheet)Shoulders.Replacement;
            }
            if (HorizontalSupportsCount > 0 && HorizontalSupport.IsDeprecated && HorizontalSupport.DeprecationDate <= prjDate && HorizontalSupport.Replacement != null)
            {
                yield return (HorizontalSupport, HorizontalSupport.Replacement);
                HorizontalSupport = (StockMetalSheet)HorizontalSupport.Replacement;
            }
            if (VerticalSupportsCount > 0 && VerticalSupport.IsDeprecated && VerticalSupport.DeprecationDate <= prjDate && VerticalSupport.Replacement != null)
            {
                yield return (VerticalSupport, VerticalSupport.Replacement);
                VerticalSupport = (StockMetalSheet)VerticalSupport.Replacement;
            }
            if (CornerStiffenersCount > 0 && CornerStiffener.IsDeprecated && CornerStiffener.DeprecationDate <= prjDate && CornerStiffener.Replacement != null)
            {
                yield return (CornerStiffener, CornerStiffener.Replacement);
                CornerStiffener = (StockMetalSheet)CornerStiffener.Replacement;
            }
            if (IntermediateTraysCount > 0 && IntermediateTray.IsDeprecated && IntermediateTray.DeprecationDate <= prjDate && IntermediateTray.Replacement != null)
            {
                yield return (IntermediateTray, IntermediateTray.Replacement);
                IntermediateTray = (StockMetalSheet)IntermediateTray.Replacement;
            }
            if (DripTrayType != DripTrayType.None && DripTray.IsDeprecated && DripTray.DeprecationDate <= prjDate && DripTray.Replacement != null)
            {
                yield return (DripTray, DripTray.Replacement);
                DripTray = (StockMetalSheet)DripTray.Replacement;
            }
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox.IsDeprecated && CoverBox.DeprecationDate <= prjDate && CoverBox.Replacement != null)
            {
                yield return (CoverBox, CoverBox.Replacement);
                CoverBox = (StockMetalSheet)CoverBox.Replacement;
            }
            // CoverPlate is checked on its own even when it is the same object as Plates, so a
            // shared sheet already replaced as Plates is replaced here too.
            if (CoverPlatesCount > 0 && CoverPlate.IsDeprecated && CoverPlate.DeprecationDate <= prjDate && CoverPlate.Replacement != null)
            {
                yield return (CoverPlate, CoverPlate.Replacement);
                CoverPlate = (StockMetalSheet)CoverPlate.Replacement;
            }
        }

        /// <summary>
        /// Returns the flat size of a headers plate, or an empty Dimension when Plates is null.
        /// Width is depth plus both folder and counter-folder pairs: depth 300, folder 20 and
        /// counter-folder 10 give 300 + 30 * 2 = 360.
        /// </summary>
        public Dimension GetHeadersPlateDimensions(Dimension overallDimensions, Dimension finnedDimensions, double overrideTopFolderLength = 0, double overrideBottomFolderLength = 0)
        {
            if (Plates != null)
            {
                // An override of 0 or less means no override, so the stored TopFolderLength and
                // BottomFolderLength are used.
                double usedTopFolderLength = overrideTopFolderLength > 0 ? overrideTopFolderLength : TopFolderLength;
                double usedBottomFolderLength = overrideBottomFolderLength > 0 ? overrideBottomFolderLength : BottomFolderLength;
                // With external plates the height is finned height plus both folders, for example
                // 500 + 30 + 30 = 560; without them it is finned height plus 20 on each side, 540.
                double usedHeight = HasExternalPlates ? finnedDimensions.Height + usedTopFolderLength + usedBottomFolderLength : finnedDimensions.Height + 2 * 20;
                return new(
                    overallDimensions.Depth + (HeadersPlateFolderLength + HeadersPlateCounterFolderLength) * 2,
                    usedHeight,
                    0
                );
            }
            return new();
        }

        /// <summary>
        /// Gross weight of one headers plate without subtracting tube holes, including waste. An
        /// AreaA of 200,000 and thickness 2 give volume 0.4; density 7,850 gives 3.14; a waste
        /// share of 0.05 adds 0.157, for 3.297.
        /// </summary>
        public double GetHeadersPlateGrossWeight(Dimension overallDimensions, Dimension finnedDimensions, double overrideTopFolderLength = 0, double overrideBottomFolderLength = 0)
        {
            if (Plates != null)
            {
                var dimensions = GetHeadersPlateDimensions(overallDimensions, finnedDimensions, overrideTopFolderLength, overrideBottomFolderLength);
                // Dividing the area-times-thickness product by 1,000,000 and then the density
                // product by 1,000 gives the same scale as the other Volume and Weight methods in
                // this class.
                var volume = dimensions.AreaA * Plates.Thickness / 1_000_000;
                var weight = volume * Plates.Material.Density / 1_000;
                var waste = weight * Plates.Waste;
                return weight + waste;
            }
            return 0;
        }

        /// <summary>
        /// Net volume of one headers plate: sheet volume minus one hole per tube. Returns 0 when
        /// Plates or the tube is null; geometry is read only when the plate has a collar.
        /// </summary>
        public double GetHeadersPlateVolume(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension overallDimensions, Dimension finnedDimensions, Geometry geometry)
        {
            if (Plates != null && tube != null)
            {
                // The hole diameter is the collar diameter from geometry when the plate has a
                // collar, otherwise the expanded tube OD. OD 10 gives 25π ≈ 78.54, thickness 1.5
                // gives 117.81, and 4 rows of 20 tubes give 9,424.8.
                var tubeArea = (Math.Pow(
                    (Plates.HasCollar ? geometry.ConfettiODForFrame : tube.ODAfterExpansion) / 2, 2) * Math.PI) * // tube area (aka hole area)
                    Plates.Thickness * rowsCount * tubesPerRowCount;

                // Calls GetHeadersPlateDimensions without overrides, so the stored top and bottom
                // folder lengths set the height here.
                return (GetHeadersPlateDimensions(overallDimensions, finnedDimensions).AreaA * Plates.Thickness - tubeArea) / 1000000;
            }
            return 0;
        }

        /// <summary>
        /// Net weight of one headers plate, with holes removed and no waste added; this is the
        /// figure GetWeight adds.
        /// </summary>
        public double GetHeadersPlateWeight(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension overallDimensions, Dimension finnedDimensions, Geometry geometry)
        {
            if (Plates != null && tube != null)
            {
                var volume = GetHeadersPlateVolume(rowsCount, tubesPerRowCount, tube, overallDimensions, finnedDimensions, geometry);
                return volume * Plates.Material.Density / 1_000;
            }
            return 0;
        }

        /// <summary>
        /// Cost of one headers plate: gross weight times the plate's unit cost. Shoulders must be
        /// set, and Cost.Value throws InvalidOperationException when the plate sheet has no cost.
        /// </summary>
        public decimal GetHeadersPlateCost(Dimension overallDimensions, Dimension finnedDimensions)
        {
            if (Plates != null)
            {
                // Using the folders length of the shoulders because the side folders of the plate are useless, they are just to adapt to the thickness and to the counter-folders when welding.
                return (decimal)GetHeadersPlateGrossWeight(overallDimensions, finnedDimensions, Shoulders.DefaultTopFolderLength, Shoulders.DefaultBottomFolderLength) * Plates.Cost!.Value;
            }
            return 0.0m;
        }

        /// <summary>
        /// Flat size of a bends plate, built like the headers plate but with the bend height in the
        /// width: StdHeight 40, counter-folder 10 and depth 300 give (40 + 10) * 2 + 300 = 400. The
        /// bend is dereferenced, so it must not be null when Plates is set.
        /// </summary>
        public Dimension GetBendsPlateDimensions(StockBend bend, Dimension overallDimensions, Dimension finnedDimensions, double overrideTopFolderLength = 0, double overrideBottomFolderLength = 0)
        {
            if (Plates != null)
            {
                // An override of 0 or less falls back to the stored folder length, as for the
                // headers plate.
                double usedTopFolderLength = overrideTopFolderLength > 0 ? overrideTopFolderLength : TopFolderLength;
                double usedBottomFolderLength = overrideBottomFolderLength > 0 ? overrideBottomFolderLength : BottomFolderLength;
                double usedHeight = HasExternalPlates ? finnedDimensions.Height + usedTopFolderLength + usedBottomFolderLength : finnedDimensions.Height + 2 * 20;
                return new(
                    (bend.StdHeight + BendsPlateCounterFolderLength) * 2 + overallDimensions.Depth,
                    usedHeight,
                    0
                );
            }

            return new();
        }

        /// <summary>
        /// Gross weight of one bends plate including waste, with no holes subtracted; 0 when Plates
        /// or bend is null.
        /// </summary>
        public double GetBendsPlateGrossWeight(StockBend bend, Dimension overallDimensions, Dimension finnedDimensions, double overrideTopFolderLength = 0, double overrideBottomFolderLength = 0)
        {
            if (Plates != null && bend != null)
            {
                var dimensions = GetBendsPlateDimensions(bend, overallDimensions, finnedDimensions, overrideTopFolderLength, overrideBottomFolderLength);
                var volume = dimensions.AreaA * Plates.Thickness / 1_000_000;
                var weight = volume * Plates.Material.Density / 1_000;
                var waste = weight * Plates.Waste;
                return weight + waste;
            }
            return 0;
        }

        /// <summary>
        /// Net volume of one bends plate, removing one hole per tube in the same way as
        /// GetHeadersPlateVolume and always using the stored folder lengths.
        /// </summary>
        public double GetBendsPlateVolume(int rowsCount, int tubesPerRowCount, StockTube tube, StockBend bend, Dimension overallDimensions, Dimension finnedDimensions, Geometry geometry)
        {
            if (Plates != null && tube != null && bend != null)
            {
                var tubeArea = (Math.Pow(
                    (Plates.HasCollar ? geometry.ConfettiODForFrame : tube.ODAfterExpansion) / 2, 2) * Math.PI) * // tube area (aka hole area)
                    Plates.Thickness * rowsCount * tubesPerRowCount;

                return (GetBendsPlateDimensions(bend, overallDimensions, finnedDimensions).AreaA * Plates.Thickness - tubeArea) / 1000000;
            }
            return 0;
        }

        /// <summary>
        /// Net weight of one bends plate, without waste; returns 0 when Plates, tube or bend is
        /// missing.
        /// </summary>
        public double GetBendsPlateWeight(int rowsCount, int tubesPerRowCount, StockTube tube, StockBend bend, Dimension overallDimensions, Dimension finnedDimensions, Geometry geometry)
        {
            if (Plates != null && tube != null && bend != null)
            {
                var volume = GetBendsPlateVolume(rowsCount, tubesPerRowCount, tube, bend, overallDimensions, finnedDimensions, geometry);
                return volume * Plates.Material.Density / 1_000;
            }
            return 0;
        }

        /// <summary>
        /// Cost of one bends plate, using the shoulders' default folder lengths for its height as
        /// the headers plate cost does; Shoulders must be set and the plate sheet must have a cost.
        /// </summary>
        public decimal GetBendsPlateCost(StockBend bend, Dimension overallDimensions, Dimension finnedDimensions)
        {
            if (Plates != null && bend != null)
            {
                return (decimal)GetBendsPlateGrossWeight(bend, overallDimensions, finnedDimensions, Shoulders.DefaultTopFolderLength, Shoulders.DefaultBottomFolderLength) * Plates.Cost!.Value;
            }

            return 0;
        }

        /// <summary>
        /// Picks the bring-back fin sheet, or null when none applies. A fin applies only on a
        /// non-floating frame with plates whose tube needs one and whose plates have no collar; the
        /// else belongs to the inner if, so bare tubes take the tube's own fin and finned coils the
        /// fin's.
        /// </summary>
        public StockMetalSheet GetBringBackFin(FinsData finsData, StockTube tube)
        {
            // Short-circuit order matters: on a floating frame or without plates, tube and
            // finsData are never read, so they may be null then; otherwise both must be set.
            if (!IsFrameFloating && Plates != null && tube.NeedsBringBackFin && !Plates.HasCollar)
                if (!finsData.HasBareTubes)
                    return finsData.Fin?.BringBackFin;
                else
                    return tube.BareTubesBringBackFin;
            return null;
        }

        /// <summary>
        /// True exactly when GetBringBackFin returns a sheet, which includes the case where a
        /// finned coil has no Fin or a Fin without a bring-back fin.
        /// </summary>
        public bool HasBringBackFins(FinsData finsData, StockTube tube)
        {
            return GetBringBackFin(finsData, tube) != null;
        }

        /// <summary>
        /// Sets the first component to 0 and the other two to finned height and depth plus 10 each:
        /// height 500 and depth 200 give 510 and 210. Empty when no bring-back fin applies.
        /// </summary>
        public Dimension GetBringBackFinDimensions(Dimension finnedDimensions, FinsData finsData, StockTube tube)
        {
            if (HasBringBackFins(finsData, tube))
                return new(0, finnedDimensions.Height + 10, finnedDimensions.Depth + 10);

            return new();
        }

        /// <summary>
        /// Gross weight of all bring-back fins with waste, with no holes subtracted. Each fin's
        /// weight is multiplied by 2 plus VerticalSupportsCount on a non-floating frame, so 3
        /// vertical supports give 5 fins.
        /// </summary>
        public double GetBringBackFinsGrossWeight(Dimension finnedDimensions, FinsData finsData, StockTube tube)
        {
            if (HasBringBackFins(finsData, tube))
            {
                var stockMetalSheet = GetBringBackFin(finsData, tube);
                var dimensions = GetBringBackFinDimensions(finnedDimensions, finsData, tube);
                // Uses AreaC of the fin's dimensions, the area spanned by its second and third
                // components, since the first is 0.
                var volume = dimensions.AreaC * stockMetalSheet.Thickness / 1_000_000;
                var weight = volume * stockMetalSheet.Material.Density / 1_000;
                var waste = weight * stockMetalSheet.Waste;
                // The quantity is doubled if the frame is floating because the angulars have their own bring back fins.
                return (weight + waste) * (IsFrameFloating ? 2 : 2 + VerticalSupportsCount);
            }
            return 0;
        }

        /// <summary>
        /// Net volume of all bring-back fins: one fin's area times the fin's thickness, minus a
        /// hole per tube of that thickness, scaled to the fin count. Plates is read for its collar
        /// flag, so it must be set.
        /// </summary>
        public double GetBringBackFinsVolume(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension finnedDimensions, Geometry geometry, FinsData finsData)
        {
            if (tube != null && HasBringBackFins(finsData, tube))
            {
                // The hole area uses the fin sheet's thickness, not the plate's, since the holes
                // pass through the fin.
                var tubeArea = (Math.Pow(
                    (Plates.HasCollar ? geometry.ConfettiODForFrame : tube.ODAfterExpansion) / 2, 2) * Math.PI) * // tube area (aka hole area)
                    GetBringBackFin(finsData, tube).Thickness * rowsCount * tubesPerRowCount;

                return ((GetBringBackFinDimensions(finnedDimensions, finsData, tube).AreaC) *
                        GetBringBackFin(finsData, tube).Thickness - tubeArea) / 1_000_000 * (IsFrameFloating ? 2 : 2 + VerticalSupportsCount);
            }

            return 0;
        }

        /// <summary>
        /// Net weight of all bring-back fins using the fin sheet's density; 0 without a tube or
        /// without a fin.
        /// </summary>
        public double GetBringBackFinsWeight(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension finnedDimensions, Geometry geometry, FinsData finsData)
        {
            if (tube != null && HasBringBackFins(finsData, tube))
            {
                var volume = GetBringBackFinsVolume(rowsCount, tubesPerRowCount, tube, finnedDimensions, geometry, finsData);
                return volume * GetBringBackFin(finsData, tube).Material.Density / 1_000;
            }
            return 0;
        }

        /// <summary>
        /// Cost of all bring-back fins from their gross weight and the fin sheet's unit cost; the
        /// fin sheet must have a cost.
        /// </summary>
        public decimal GetBringBackFinsCost(Dimension finnedDimensions, FinsData finsData, StockTube tube)
        {
            // Each hairpin has two bring back fins, one on each side.
            if (HasBringBackFins(finsData, tube))
                return (decimal)GetBringBackFinsGrossWeight(finnedDimensions, finsData, tube) * GetBringBackFin(finsData, tube).Cost!.Value;

            return 0;
        }

        /// <summary>
        /// Flat size of one shoulder, given the folder and counter-folder lengths for the side
        /// being sized. Returns an empty Dimension when Shoulders or bend is null; otherwise Plates
        /// is read and must be set.
        /// </summary>
        public Dimension GetShoulderDimensions(StockBend bend, Dimension framesize, Dimension finnedDimensions, double folderLength, double counterFolderLength)
        {
            if (Shoulders != null && bend != null)
            {
                // With external plates the length is finned length plus 20 per side, 1000 gives
                // 1040; without them it adds the plate's default headers folder and the bend
                // height, 1000 + 20 + 40 = 1060.
                var usedLength = HasExternalPlates ? finnedDimensions.Length + 2 * 20 : finnedDimensions.Length + Plates.DefaultHeadersPlateFolderLength + bend.StdHeight;
                // Both folder pairs plus the frame depth: folder 30 and counter-folder 15 with
                // depth 300 give 45 * 2 + 300 = 390.
                var usedHeight = (folderLength + counterFolderLength) * 2 + framesize.Depth;
                return new(
                    usedLength,
                    usedHeight,
                    0
                );
            }
            return new();
        }

        /// <summary>
        /// Gross weight of one shoulder including waste; GetWeight and GetCost call it once for the
        /// top and once for the bottom.
        /// </summary>
        public double GetShoulderGrossWeight(StockBend bend, Dimension framesize, Dimension finnedDimensions, double folderLength, double counterFolderLength)
        {
            if (Shoulders != null && bend != null)
            {
                var dimensions = GetShoulderDimensions(bend, framesize, finnedDimensions, folderLength, counterFolderLength);
                var volume = dimensions.AreaA * Shoulders.Thickness / 1_000_000;
                var weight = volume * Shoulders.Material.Density / 1_000;
                var waste = weight * Shoulders.Waste;
                return weight + waste;
            }
            return 0;
        }

        /// <summary>
        /// Cost of one shoulder from its gross weight and the shoulder sheet's unit cost; the sheet
        /// must have a cost.
        /// </summary>
        public decimal GetShoulderCost(StockBend bend, Dimension framesize, Dimension finnedDimensions, double folderLength, double counterFolderLength)
        {
            if (Shoulders != null && bend != null)
            {
                return (decimal)GetShoulderGrossWeight(bend, framesize, finnedDimensions, folderLength, counterFolderLength) * Shoulders.Cost!.Value;
            }
            return 0.0m;
        }
        /// <summary>
        /// Size of the angulars of a floating frame: the length runs around the finned face, (1000
        /// + 500) * 2 = 3000, and the height is fixed at 60. Empty when the frame is not floating.
        /// </summary>
        public Dimension GetFloatingFrameAngularDimensions(Dimension finnedDimensions)
        {
            if (IsFrameFloating)
            {
                var length = (finnedDimensions.Length + finnedDimensions.Height) * 2;
                var height = 60;
                return new(
                    length,
                    height,
                    0
                );
            }

            return new();
        }

        public double GetFloatingFrameAngularsVolume(Dimension finnedDimensions)
        {
            if (IsFrameFloating)
            {
                // Counts two angulars, using the Plates sheet's thickness; Plates must be set on a
                // floating frame.
                return (2 * GetFloatingFrameAngularDimensions(finnedDimensions).AreaA * Plates.Thickness) / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of both angulars with the Plates material density; 0 for a non-floating
        /// frame.
        /// </summary>
        public double GetFloatingFrameAngularsWeight(Dimension finnedDimensions)
        {
            if (IsFrameFloating)
            {
                var volume = GetFloatingFrameAngularsVolume(finnedDimensions);
                return volume * Plates.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the Plates waste share to the angulars' net weight.
        /// </summary>
        public double GetFloatingFrameAngularsGrossWeight(Dimension finnedDimensions)
        {
            if (IsFrameFloating)
            {
                return GetFloatingFrameAngularsWeight(finnedDimensions) * (1 + Plates.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Angular cost uses the Plates unit cost, since the angulars are made from the plate
        /// sheet.
        /// </summary>
        public decimal GetFloatingFrameAngularsCost(Dimension finnedDimensions)
        {
            if (IsFrameFloating)
            {
                return (decimal)GetFloatingFrameAngularsGrossWeight(finnedDimensions) * Plates.Cost!.Value;
            }

            return 0;
        }

        /// <summary>
        /// Size of one vertical support, or empty when there is no VerticalSupport sheet. The
        /// height is finned height plus 30 in both cases.
        /// </summary>
        public Dimension GetVerticalSupportDimensions(Dimension finnedDimensions)
        {
            if (VerticalSupport != null)
            {
                double insideLength, insideHeight;

                if (IsFrameFloating)
                {
                    // On a floating frame the length is fixed; otherwise it follows the finned
                    // depth, for example 200 + 50 + 60 = 310.
                    insideLength = 190;
                    insideHeight = finnedDimensions.Height + 30;
                }
                else
                {
                    insideLength = finnedDimensions.Depth + 50 + 60; // Added 30mm bends + 30mm downbends = 60mm because we have two slots of 50mm at max
                    insideHeight = finnedDimensions.Height + 30;
                }

                return new(
                    insideLength,
                    insideHeight,
                    0
                );
            }

            return new();
        }

        /// <summary>
        /// Net volume of all vertical supports. A floating frame does not need a tube; otherwise
        /// the tube must be set and holes and slots are accounted for.
        /// </summary>
        public double GetVerticalSupportsVolume(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension finnedDimensions)
        {
            if (VerticalSupport != null && (tube != null || IsFrameFloating))
            {
                var thickness = VerticalSupport.Thickness;
                var dimensions = GetVerticalSupportDimensions(finnedDimensions);

                if (IsFrameFloating)
                {
                    // Floating supports have no tube holes and count twice: area times thickness
                    // per support, times the count, times 2.
                    return dimensions.AreaA * thickness / 1_000_000 * VerticalSupportsCount * 2;
                }

                // Only reached on a non-floating frame, where the guard above has ensured the tube
                // is set.
                var tubeRadius = tube.ODAfterExpansion / 2;
                var mainVolume = dimensions.AreaA * thickness;
                var tubeVolume = (tubeRadius * tubeRadius) * Math.PI * thickness * rowsCount * tubesPerRowCount;
                // Adds two slots along the finned depth: depth 200 and thickness 2 give 200 * 15 *
                // 2 * 2 = 12,000 before the division by 1,000,000.
                var slotsVolume = (finnedDimensions.Depth * 15 * thickness) * 2; // 15mm slots at max (capillar.op lines)
                return (mainVolume - tubeVolume + slotsVolume) / 1_000_000 * VerticalSupportsCount;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of all vertical supports; the same tube rule as the volume applies.
        /// </summary>
        public double GetVerticalSupportsWeight(int rowsCount, int tubesPerRowCount, StockTube tube, Dimension finnedDimensions)
        {
            if (VerticalSupport != null && (tube != null || IsFrameFloating))
            {
                var volume = GetVerticalSupportsVolume(rowsCount, tubesPerRowCount, tube, finnedDimensions);
                return volume * VerticalSupport.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Gross weight of all vertical supports including waste. The floating case goes through
        /// the net weight with a null tube, which the floating guard allows.
        /// </summary>
        public double GetVerticalSupportsGrossWeight(Dimension finnedDimensions)
        {
            if (VerticalSupport != null)
            {
                if (IsFrameFloating)
                    return GetVerticalSupportsWeight(0, 0, null, finnedDimensions) * (1 + VerticalSupport.Waste);

                // The non-floating case sizes the full rectangle directly, without subtracting
                // holes or adding slots, and its repeated length and height must be kept in step
                // with GetVerticalSupportDimensions.
                var length = finnedDimensions.Depth + 50 + 60; // Added 30mm bends + 30mm downbends = 60mm because we have two slots of 50mm at max
                var height = finnedDimensions.Height + 30;
                // Dividing once by 1,000,000,000 here matches the 1,000,000 and 1,000 divisions of
                // the Volume and Weight methods.
                var volume = length * height * VerticalSupport.Thickness / 1_000_000_000;
                var weight = volume * VerticalSupport.Material.Density;
                var waste = weight * VerticalSupport.Waste;
                return (weight + waste) * VerticalSupportsCount;
            }

            return 0;
        }

        /// <summary>
        /// Cost of all vertical supports from their gross weight; the VerticalSupport sheet must
        /// have a cost.
        /// </summary>
        public decimal GetVerticalSupportsCost(Dimension finnedDimensions)
        {
            if (VerticalSupport != null)
            {
                return (decimal)GetVerticalSupportsGrossWeight(finnedDimensions) * VerticalSupport.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Size of one horizontal support: finned length plus 30 by a fixed height of 55, so 1000
        /// gives 1030 by 55. Empty when there is no HorizontalSupport sheet.
        /// </summary>
        public Dimension GetHorizontalSupportDimensions(double finnedLength)
        {
            if (HorizontalSupport != null)
            {
                double height = 55;

                return new(
                    finnedLength + 30,
                    height,
                    0
                );
            }

            return new();
        }

        public double GetHorizontalSupportsVolume(double finnedLength)
        {
            if (HorizontalSupport != null)
            {
                // Counts two pieces per horizontal support, then multiplies by
                // HorizontalSupportsCount, so a count of 0 gives 0 even with a sheet set.
                return 2 * GetHorizontalSupportDimensions(finnedLength).AreaA * HorizontalSupport.Thickness * HorizontalSupportsCount / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of all horizontal supports with the sheet's material density.
        /// </summary>
        public double GetHorizontalSupportsWeight(double finnedLength)
        {
            if (HorizontalSupport != null)
            {
                var volume = GetHorizontalSupportsVolume(finnedLength);
                return volume * HorizontalSupport.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the HorizontalSupport waste share to the net weight.
        /// </summary>
        public double GetHorizontalSupportsGrossWeight(double finnedLength)
        {
            if (HorizontalSupport != null)
            {
                return GetHorizontalSupportsWeight(finnedLength) * (1 + HorizontalSupport.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Cost of all horizontal supports; the sheet must have a cost.
        /// </summary>
        public decimal GetHorizontalSupportsCost(double finnedLength)
        {
            if (HorizontalSupport != null)
            {
                return (decimal)GetHorizontalSupportsGrossWeight(finnedLength) * HorizontalSupport.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Per stiffener the face area is 5,100 from the formula plus 1,250 from the two small
        /// faces, 6,350 times thickness; thickness 2 and 4 stiffeners give 12,700 * 4 / 1,000,000 =
        /// 0.0508.
        /// </summary>
        public double GetCornerStiffenersVolume()
        {
            if (CornerStiffenersCount > 0)
            {
                // Formula: A = (b+B)*h/2, where b = 140, B = 200 and h = 30.
                var A = (200.0 + 140.0) * 30.0 / 2.0 * CornerStiffener.Thickness;
                // This stiffener is composed of two right triangles and one rectangle, may be useful for the volume or the cost.
                var area = 625 * CornerStiffener.Thickness * 2; // 2 small rectangular faces.
                return (A + area) * CornerStiffenersCount / 1_000_000;
            }
            return 0;
        }

        /// <summary>
        /// Net weight of all corner stiffeners; 0 when the count is 0, otherwise CornerStiffener
        /// must be set.
        /// </summary>
        public double GetCornerStiffenersWeight()
        {
            if (CornerStiffenersCount > 0)
            {
                return GetCornerStiffenersVolume() * CornerStiffener.Material.Density / 1_000;
            }
            return 0;
        }

        /// <summary>
        /// Gross weight of all corner stiffeners, computed from a fixed area constant times
        /// thickness and density rather than from GetCornerStiffenersVolume, so changing the volume
        /// formula does not change this result.
        /// </summary>
        public double GetCornerStiffenersGrossWeight()
        {
            if (CornerStiffenersCount > 0)
            {
                var volume = 15380.1225 * CornerStiffener.Thickness * CornerStiffener.Material.Density / 1_000_000_000;
                var waste = volume * CornerStiffener.Waste;
                return (waste + volume) * CornerStiffenersCount;
            }
            return 0;
        }

        /// <summary>
        /// Cost of all corner stiffeners from the gross weight above and the stiffener sheet's unit
        /// cost.
        /// </summary>
        public decimal GetCornerStiffenersCost()
        {
            if (CornerStiffenersCount > 0)
            {
                return (decimal)GetCornerStiffenersGrossWeight() * CornerStiffener.Cost!.Value;
            }
            return 0;
        }

        /// <summary>
        /// Volume of one drip tray piece whose flat size the caller passes in; the drip tray
        /// methods below build each piece with it.
        /// </summary>
        public double GetDripTrayPartVolume(Dimension metalSheetDimension)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return metalSheetDimension.AreaA * DripTray.Thickness / 1_000_000;
            }
            return 0;
        }

        /// <summary>
        /// Net weight of one drip tray piece with the DripTray material density.
        /// </summary>
        public double GetDripTrayPartWeight(Dimension metalSheetDimension)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return GetDripTrayPartVolume(metalSheetDimension) * DripTray.Material.Density / 1_000;
            }
            return 0;
        }

        /// <summary>
        /// Adds the DripTray waste share to one piece's weight.
        /// </summary>
        public double GetDripTrayPartGrossWeight(Dimension metalSheetDimension)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return GetDripTrayPartWeight(metalSheetDimension) * (1 + DripTray.Waste);
            }
            return 0;
        }

        /// <summary>
        /// Cost of one drip tray piece; the DripTray sheet must have a cost.
        /// </summary>
        public decimal GetDripTrayPartCost(Dimension metalSheetDimension)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return (decimal)GetDripTrayPartGrossWeight(metalSheetDimension) * DripTray.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Net weight of the whole drip tray, adding up the pieces of the chosen type. Every
        /// optional length argument defaults to 0, so callers of types 2, 3 and 5 must pass the
        /// finned and header values for the piece sizes to make sense.
        /// </summary>
        public double GetDripTrayWeight(double overallLength, double overallDepth, double finnedLength = 0, double finnedHeight = 0, double headersHeight = 0, double stdBendsHeight = 0)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                DripTrayType dripTrayType = DripTrayType;

                // A type with no case here, and Type4, yields 0.
                switch (dripTrayType)
                {
                    case DripTrayType.Type1:
                        // A single piece: overall length 1200 and depth 300 give a sheet of 1220
                        // by 440.
                        return GetDripTrayPartWeight(new(overallLength + 20, overallDepth + 10 + 130));
                    case DripTrayType.Type2:
                        // Type2 adds four pieces; its first piece uses the top folder length, so
                        // it depends on the current shoulder folders.
                        return GetDripTrayPartWeight(new(finnedLength, overallDepth + 2 * (TopFolderLength - 7) + 30)) +
                            GetDripTrayPartWeight(new(overallLength + 20 + 90 - 10, overallDepth - 60 + 114)) +
                            GetDripTrayPartWeight(new(finnedLength - 5, 150)) +
                            GetDripTrayPartWeight(new(finnedLength + headersHeight + stdBendsHeight, 69));
                    case DripTrayType.Type3:
                        return GetDripTrayPartWeight(new(finnedLength, overallDepth + 120)) +
                            GetDripTrayPartWeight(new(overallLength + 20 + 90, overallDepth - 60 + 114)) +
                            GetDripTrayPartWeight(new(finnedLength + headersHeight + stdBendsHeight, 66));
                    case DripTrayType.Type5:
                        // One small plate per started 60 of finned length: 1000 / 60 = 16.67,
                        // rounded up to 17 plates.
                        int foldedUnitsCount = (int)Math.Ceiling(finnedLength / 60);
                        return GetDripTrayPartWeight(new(finnedLength + 10, 165)) * foldedUnitsCount + // 165 it is the depth of the small plate
                               GetDripTrayPartWeight(new(finnedHeight + BottomFolderLength + TopFolderLength, 210)) + // # it is the length (triangle face)
                               GetDripTrayPartWeight(new(finnedLength + BottomFolderLength + TopFolderLength, 210)) + // # it is the length (hypotenuse)
                               GetDripTrayPartWeight(new(finnedLength + BottomFolderLength + TopFolderLength, 190)); // It is the length (bottom)
                    case DripTrayType.Type4:
                        return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds the DripTray waste share to the summed net weight of all pieces.
        /// </summary>
        public double GetDripTrayGrossWeight(double overallLength, double overallDepth, double finnedLength = 0, double finnedHeight = 0, double headersHeight = 0, double stdBendsHeight = 0)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return GetDripTrayWeight(overallLength, overallDepth, finnedLength, finnedHeight, headersHeight, stdBendsHeight) * (1 + DripTray.Waste);
            }
            return 0;
        }

        /// <summary>
        /// Cost of the whole drip tray from its gross weight and the DripTray unit cost.
        /// </summary>
        public decimal GetDripTrayCost(double overallLength, double overallDepth, double finnedLength = 0, double finnedHeight = 0, double headersHeight = 0, double stdBendsHeight = 0)
        {
            if (DripTrayType != DripTrayType.None && DripTray != null)
            {
                return (decimal)GetDripTrayGrossWeight(overallLength, overallDepth, finnedLength, finnedHeight, headersHeight, stdBendsHeight) * DripTray.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Size of one intermediate tray: finned length plus 40 by frame depth plus 50, so 1000 and
        /// 300 give 1040 by 350. Empty when no tray sheet is set.
        /// </summary>
        public Dimension GetIntermediateTrayDimensions(double finnedLength, double frameDepth)
        {
            if (intermediateTray != null)
            {
                double height = 50 + frameDepth; // 40mm folders + 10mm depth
                return new(
                    finnedLength + 40,
                    height,
                    0
                );
            }

            return new();
        }

        /// <summary>
        /// Volume of all intermediate trays: one tray's area times thickness times
        /// IntermediateTraysCount.
        /// </summary>
        public double GetIntermediateTraysVolume(double finnedLength, double frameDepth)
        {
            if (IntermediateTray != null)
            {
                return GetIntermediateTrayDimensions(finnedLength, frameDepth).AreaA * intermediateTray.Thickness * IntermediateTraysCount / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of all intermediate trays with the tray sheet's density.
        /// </summary>
        public double GetIntermediateTraysWeight(double finnedLength, double frameDepth)
        {
            if (IntermediateTray != null)
            {
                var volume = GetIntermediateTraysVolume(finnedLength, frameDepth);
                return volume * IntermediateTray.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the tray sheet's waste share to the net weight.
        /// </summary>
        public double GetIntermediateTraysGrossWeight(double finnedLength, double frameDepth)
        {
            if (IntermediateTray != null)
            {
                return GetIntermediateTraysWeight(finnedLength, frameDepth) * (1 + IntermediateTray.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Cost of all intermediate trays; the tray sheet must have a cost.
        /// </summary>
        public decimal GetIntermediateTraysCost(double finnedLength, double frameDepth)
        {
            if (IntermediateTray != null)
            {
                return (decimal)GetIntermediateTraysGrossWeight(finnedLength, frameDepth) * intermediateTray.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Size of a single cover plate: sizeD plus 15 by finned height plus both shoulder folders,
        /// so 100 and 500 with folders 30 and 30 give 115 by 560. Empty without a flagged side or
        /// without a CoverPlate sheet.
        /// </summary>
        public Dimension GetCoverPlateDimensions(double finnedHeight, double sizeD)
        {
            if (HasInletSideCoverPlate || HasOutletSideCoverPlate)
                if (CoverPlate != null)
                    return new(
                        sizeD + 15,
                        finnedHeight + TopFolderLength + BottomFolderLength,
                        0
                    );
            return new();
        }

        /// <summary>
        /// Volume of one cover plate only; GetWeight and GetCost multiply by CoverPlatesCount to
        /// cover both sides.
        /// </summary>
        public double GetCoverPlateVolume(double finnedHeight, double sizeD)
        {
            if (CoverPlatesCount > 0 && CoverPlate != null)
            {
                return GetCoverPlateDimensions(finnedHeight, sizeD).AreaA * coverPlate.Thickness / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of one cover plate with the cover plate sheet's density.
        /// </summary>
        public double GetCoverPlateWeight(double finnedHeight, double sizeD)
        {
            if (CoverPlatesCount > 0 && CoverPlate != null)
            {
                var volume = GetCoverPlateVolume(finnedHeight, sizeD);
                return volume * coverPlate.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the cover plate sheet's waste share to one plate's net weight.
        /// </summary>
        public double GetCoverPlateGrossWeight(double finnedHeight, double sizeD)
        {
            if (CoverPlatesCount > 0 && CoverPlate != null)
            {
                return GetCoverPlateWeight(finnedHeight, sizeD) * (1 + coverPlate.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Cost of one cover plate; the CoverPlate sheet must have a cost.
        /// </summary>
        public decimal GetCoverPlateCost(double finnedHeight, double sizeD)
        {
            if (CoverPlatesCount > 0 && CoverPlate != null)
            {
                return (decimal)GetCoverPlateGrossWeight(finnedHeight, sizeD) * coverPlate.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Size of the headers cover box: overall depth plus quoteD on both sides plus 100, and
        /// height finned height plus both folders minus 5. Depth 300 and quoteD 50 give 500; height
        /// 500 with folders 30 and 30 gives 555.
        /// </summary>
        public Dimension GetHeadersCoverBoxDimensions(double overallDepth, double finnedHeight, double quoteD)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return new(
                    (overallDepth + 2 * quoteD + 20) + 80,
                    finnedHeight + bottomFolderLength + topFolderLength - 5,
                    0
                    );
            }

            return new();
        }

        /// <summary>
        /// Volume of the headers cover box, one box with the CoverBox sheet's thickness.
        /// </summary>
        public double GetHeadersCoverBoxesVolume(double overallDepth, double finnedHeight, double quoteD)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return GetHeadersCoverBoxDimensions(overallDepth, finnedHeight, quoteD).AreaA * coverBox.Thickness / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of the headers cover box with the CoverBox material density.
        /// </summary>
        public double GetHeadersCoverBoxWeight(double overallDepth, double finnedHeight, double quoteD)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                var volume = GetHeadersCoverBoxesVolume(overallDepth, finnedHeight, quoteD);
                return volume * coverBox.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the CoverBox waste share to the headers box weight.
        /// </summary>
        public double GetHeadersCoverBoxGrossWeight(double overallDepth, double finnedHeight, double quoteD)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return GetHeadersCoverBoxWeight(overallDepth, finnedHeight, quoteD) * (1 + coverBox.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Cost of the headers cover box; the CoverBox sheet must have a cost.
        /// </summary>
        public decimal GetHeadersCoverBoxCost(double overallDepth, double finnedHeight, double quoteD)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return (decimal)GetHeadersCoverBoxGrossWeight(overallDepth, finnedHeight, quoteD) * coverBox.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Size of the cover box on the bends side. When headers sit on the opposite side this box
        /// takes the headers box size; otherwise it uses the bend height in place of quoteD, so the
        /// bend must then be set.
        /// </summary>
        public Dimension GetBendsCoverBoxDimensions(double overallDepth, double finnedHeight, double quoteD, bool headersOnTheOppositeSide, StockBend bend)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                if (headersOnTheOppositeSide)
                    return GetHeadersCoverBoxDimensions(overallDepth, finnedHeight, quoteD);
                return new(
                    (overallDepth + 2 * bend.StdHeight + 20) + 80,
                    finnedHeight + bottomFolderLength + topFolderLength - 5,
                    0
                    );
            }

            return new();
        }

        /// <summary>
        /// Volume of the bends-side cover box, sized by GetBendsCoverBoxDimensions.
        /// </summary>
        public double GetBendsCoverBoxVolume(double overallDepth, double finnedHeight, double quoteD, bool headersOnTheOppositeSide, StockBend bend)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return GetBendsCoverBoxDimensions(overallDepth, finnedHeight, quoteD, headersOnTheOppositeSide, bend).AreaA * coverBox.Thickness / 1_000_000;
            }

            return 0;
        }

        /// <summary>
        /// Net weight of the bends-side cover box.
        /// </summary>
        public double GetBendsCoverBoxWeight(double overallDepth, double finnedHeight, double quoteD, bool headersOnTheOppositeSide, StockBend bend)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                var volume = GetBendsCoverBoxVolume(overallDepth, finnedHeight, quoteD, headersOnTheOppositeSide, bend);
                return volume * coverBox.Material.Density / 1_000;
            }

            return 0;
        }

        /// <summary>
        /// Adds the CoverBox waste share to the bends-side box weight.
        /// </summary>
        public double GetBendsCoverBoxGrossWeight(double overallDepth, double finnedHeight, double quoteD, bool headersOnTheOppositeSide, StockBend bend)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return GetBendsCoverBoxWeight(overallDepth, finnedHeight, quoteD, headersOnTheOppositeSide, bend) * (1 + coverBox.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Cost of the bends-side cover box from its gross weight and the CoverBox unit cost.
        /// </summary>
        public decimal GetBendsCoverBoxCost(double overallDepth, double finnedHeight, double quoteD, bool headersOnTheOppositeSide, StockBend bend)
        {
            if (CoverBoxType != CoverBoxType.NoCoverBox && CoverBox != null)
            {
                return (decimal)GetBendsCoverBoxGrossWeight(overallDepth, finnedHeight, quoteD, headersOnTheOppositeSide, bend) * coverBox.Cost.Value;
            }
            return 0;
        }

        /// <summary>
        /// Total frame weight, the sum of every part's weight. bend and Shoulders are dereferenced
        /// directly, so both must be set; optional parts add 0 when absent. Plates, supports,
        /// trays, cover plates, cover boxes, fins and angulars add net weights, while the two
        /// shoulders add gross weights with waste.
        /// </summary>
        public double GetWeight(int rowsCount, int tubesPerRowCount, StockTube tube, StockBend bend, Dimension finnedDimensions, Dimension overallDimensions, Geometry geometry, FinsData finsData, double quoteD, double headersHeight, bool hasHeadersOnTheOppositeSides)
        {
            double result = 0;
            var plateFinnedLength = finnedDimensions.Length + HeadersPlateFolderLength + bend.StdHeight;
            var plateFinnedHeight = finnedDimensions.Height + TopFolderLength + BottomFolderLength;
            // When calculating the volume and the weight of the shoulders, there is no difference between the folders of the plate and the folders of the shoulders, so they can be replaced by each other.
            var usedTopPlateFolderLength = Shoulders.DefaultTopFolderLength;
            var usedTopPlateCounterFolderLength = Shoulders.DefaultTopCounterFolderLength;
            var usedBottomPlateFolderLength = Shoulders.DefaultBottomFolderLength;
            var usedBottomPlateCounterFolderLength = Shoulders.DefaultBottomCounterFolderLength;

            // Carries the overall depth as its Depth, which the plate and shoulder methods below
            // read to size their sheets.
            var plateDimensions = new Dimension(plateFinnedLength, plateFinnedHeight, overallDimensions.Depth);

            // The plate weights are net, with the tube holes removed, and use the stored folder
            // lengths, not the shoulders' defaults.
            result += GetHeadersPlateWeight(rowsCount, tubesPerRowCount, tube, plateDimensions, finnedDimensions, geometry);
            result += GetBendsPlateWeight(rowsCount, tubesPerRowCount, tube, bend, plateDimensions, finnedDimensions, geometry);
            // Called once with the top folder pair and once with the bottom pair, since each
            // shoulder is sized by its own folders.
            result += GetShoulderGrossWeight(bend, plateDimensions, finnedDimensions, usedTopPlateFolderLength, usedTopPlateCounterFolderLength);
            result += GetShoulderGrossWeight(bend, plateDimensions, finnedDimensions, usedBottomPlateFolderLength, usedBottomPlateCounterFolderLength);
            result += GetHorizontalSupportsWeight(finnedDimensions.Length);
            result += GetVerticalSupportsWeight(rowsCount, tubesPerRowCount, tube, finnedDimensions);
            result += GetCornerStiffenersWeight();
            result += GetDripTrayWeight(overallDimensions.Length, overallDimensions.Depth, finnedDimensions.Length, finnedDimensions.Height, headersHeight, bend.StdHeight);
            result += GetIntermediateTraysWeight(finnedDimensions.Length, overallDimensions.Depth);
            // The cover plate methods work per plate, so the count turns one plate into the plates
            // on both sides.
            result += GetCoverPlateWeight(finnedDimensions.Height, quoteD) * CoverPlatesCount;
            result += GetHeadersCoverBoxWeight(overallDimensions.Depth, finnedDimensions.Height, quoteD);
            result += GetBendsCoverBoxWeight(overallDimensions.Depth, finnedDimensions.Height, quoteD, hasHeadersOnTheOppositeSides, bend);
            result += GetBringBackFinsWeight(rowsCount, tubesPerRowCount, tube, finnedDimensions, geometry, finsData);
            result += GetFloatingFrameAngularsWeight(finnedDimensions);

            return result;
        }

        /// <summary>
        /// Total frame cost, summing each part's cost from its gross weight, waste included. bend
        /// and Shoulders must be set; optional parts add 0 when absent, and every present part's
        /// sheet must have a cost.
        /// </summary>
        public decimal GetCost(FinsData finsData, StockTube tube, StockBend bend, Dimension finnedDimensions, Dimension overallDimensions, double quoteD, double headersHeight,bool hasHeadersOnTheOppositeSides)
        {
            decimal result = 0;
            var usedTopPlateFolderLength = Shoulders.DefaultTopFolderLength;
            var usedTopPlateCounterFolderLength = Shoulders.DefaultTopCounterFolderLength;
            var usedBottomPlateFolderLength = Shoulders.DefaultBottomFolderLength;
            var usedBottomPlateCounterFolderLength = Shoulders.DefaultBottomCounterFolderLength;

            // The plate costs take their height from the shoulders' default folder lengths, as
            // GetHeadersPlateCost and GetBendsPlateCost do internally.
            result += GetHeadersPlateCost(overallDimensions, finnedDimensions);
            result += GetBendsPlateCost(bend, overallDimensions, finnedDimensions);
            // Shoulders are sized here from overallDimensions directly, whose Depth sets the
            // shoulder height.
            result += GetShoulderCost(bend, overallDimensions, finnedDimensions, usedTopPlateFolderLength, usedTopPlateCounterFolderLength);
            result += GetShoulderCost(bend, overallDimensions, finnedDimensions, usedBottomPlateFolderLength, usedBottomPlateCounterFolderLength);
            result += GetHorizontalSupportsCost(finnedDimensions.Length);
            result += GetVerticalSupportsCost(finnedDimensions);
            result += GetCornerStiffenersCost();
            result += GetDripTrayCost(overallDimensions.Length, overallDimensions.Depth, finnedDimensions.Length, finnedDimensions.Height, bend.StdHeight, headersHeight);
            result += GetIntermediateTraysCost(finnedDimensions.Length, overallDimensions.Depth);
            // As in GetWeight, the per-plate cover cost is scaled by the number of flagged sides.
            result += GetCoverPlateCost(finnedDimensions.Height, quoteD) * CoverPlatesCount;
            result += GetHeadersCoverBoxCost(overallDimensions.Depth, finnedDimensions.Height, quoteD);
            result += GetBendsCoverBoxCost(overallDimensions.Depth, finnedDimensions.Height, quoteD, hasHeadersOnTheOppositeSides, bend);
            result += GetBringBackFinsCost(finnedDimensions, finsData, tube);
            result += GetFloatingFrameAngularsCost(finnedDimensions);

            return result;
        }

        /// <summary>
        /// Asks FrameRules for the minimum shoulder and plate thicknesses for the current sheet
        /// materials; the plate minimum also depends on the tube material. Returns (0, 0) when
        /// either sheet is missing.
        /// </summary>
        public (double minShouldersThickness, double minPlatesThickness) GetMinimumFrameThickness(MaterialType tubesMaterial, double coilWeight, double finnedLength, int rowsCount)
        {
            var minShouldersThickness = 0.0;
            var minPlatesThickness = 0.0;

            if (Shoulders != null && Plates != null)
            {
                minShouldersThickness = FrameRules.GetMinimumShouldersThickness(Shoulders.MaterialType, coilWeight, finnedLength, rowsCount);
                minPlatesThickness = FrameRules.GetMinimumPlatesThickness(tubesMaterial, Plates.MaterialType, coilWeight, finnedLength, rowsCount);
            }

            return (minShouldersThickness, minPlatesThickness);
        }

        /// <summary>
        /// Overall frame depth from FrameRules, or 0 when geometry, working position, Shoulders or
        /// Plates is null; of this frame's own state only whether a cover box is fitted is passed
        /// on.
        /// </summary>
        public double GetOverallDepth(Geometry geometry, WorkingPosition workingPosition, int rowsCount, double maxHeaderOD, double maxDistributorOD, double dropEliminatorExtraDepth, double capillarsOd, bool isBrassDistributor, int interlacedCircuitsCount, bool hasDoubleDistributor)
        {
            if (geometry != null && workingPosition != null && Shoulders != null && Plates != null)
            {
                return FrameRules.GetOverallDepth(
                    rowsCount,
                    geometry.RowPitch,
                    maxHeaderOD,
                    maxDistributorOD,
                    dropEliminatorExtraDepth,
                    capillarsOd,
                    isBrassDistributor,
                    interlacedCircuitsCount,
                    hasDoubleDistributor,
                    CoverBoxType != CoverBoxType.NoCoverBox
                );
            }

            return 0;
        }

        /// <summary>
        /// Overall depth by the FrameRules.GetOverallDepth_NEW rule, fed with this frame's thicker
        /// sheet, headers counter-folder and whether any intermediate tray or horizontal support is
        /// present. Returns 0 when geometry, working position or either sheet is null.
        /// </summary>
        public double GetOverallDepth_NEW(Geometry geometry, WorkingPosition workingPosition, int rowsCount, int tubesPerRowCount, int interlacedCircuitsCount, int circuitsCount, double biggestInletOD, double biggestOutletOD, double biggestDistribOd, double capillarsOd, double dropEliminatorExtraDepth, bool areTubesWelded, bool hasHighEfficiencyCircuitation)
        {
            if (geometry != null && workingPosition != null && Shoulders != null && Plates != null)
            {
                // The thicker of the two sheets is passed: shoulders 2 and plates 1.5 give 2.
                var maxThickness = Math.Max(Shoulders.Thickness, Plates.Thickness);
                // Only the horizontal opposite-headers orientation counts as opposite headers
                // here.
                var hasOppositeHeaders = workingPosition.Orientation == WpOrientation.Horiz_opp_head;
                // True as soon as either count is positive, for example 0 trays and 2 horizontal
                // supports.
                var hasIntermediatePlateOrSupport = IntermediateTraysCount + HorizontalSupportsCount > 0;

                return FrameRules.GetOverallDepth_NEW(
                    false,
                    rowsCount,
                    geometry.RowPitch,
                    tubesPerRowCount,
                    circuitsCount,
                    biggestInletOD,
                    biggestOutletOD,
                    interlacedCircuitsCount,
                    maxThickness,
                    hasOppositeHeaders,
                    HeadersPlateCounterFolderLength,
                    dropEliminatorExtraDepth,
                    20,
                    40,
                    40,
                    hasIntermediatePlateOrSupport,
                    biggestDistribOd,
                    capillarsOd,
                    0,
                    0,
                    areTubesWelded,
                    hasHighEfficiencyCircuitation
                );
            }

            return 0;
        }

        /// <summary>
        /// Minimum, standard and maximum X interaxis from FrameRules, each rounded to a whole
        /// number; (0, 0, 0) when geometry or working position is null. Only the horizontal
        /// same-headers orientation sets the orientation flag passed on.
        /// </summary>
        public (double xMinMargin, double xStdMargin, double xMaxMargin) GetXInteraxis(
            bool getMinimum,
            Geometry geometry,
            WorkingPosition workingPosition,
            double frameDepth,
            double dropElimExtraDepth,
            int rowsCount,
            int tubesPerRowCount,
            int interlacedCircuitsCount,
            int circuitsCount,
            int fedLinesCount,
            double biggestInletOD,
            double biggestOutletOD,
            bool isHighEfficiencyCircuitation)
        {
            if (geometry != null && workingPosition != null)
            {
                var (xMinInteraxis, xStdInteraxis, xMaxInteraxis) = FrameRules.GetXInteraxis(getMinimum,
                                                                                         frameDepth,
                                                                                         dropElimExtraDepth,
                                                                                         rowsCount,
                                                                                         geometry.RowPitch,
                                                                                         tubesPerRowCount,
                                                                                         circuitsCount,
                                                                                         biggestInletOD,
                                                                                         biggestOutletOD,
                                                                                         interlacedCircuitsCount,
                                                                                         workingPosition.Orientation == WpOrientation.Horiz_same_head,
                                                                                         isHighEfficiencyCircuitation,
                                                                                         fedLinesCount);

                // Math.Round without a mode rounds midpoints to the even neighbour, so 12.5
                // becomes 12 and 13.5 becomes 14.
                return (Math.Round(xMinInteraxis), Math.Round(xStdInteraxis), Math.Round(xMaxInteraxis));
            }

            return (0.0, 0.0, 0.0);
        }

        /// <summary>
        /// Minimum, standard and maximum Y interaxis from FrameRules, using the geometry code and
        /// tube pitch, the inlet side and the current top and bottom folder lengths, each rounded
        /// to a whole number; (0, 0, 0) when geometry or working position is null.
        /// </summary>
        public (double yMinMargin, double yStdMargin, double yMaxMargin) GetYInteraxis(bool getMinimum, Geometry geometry, WorkingPosition workingPosition, int rowsCount, int tubesPerRowCount, int circuitsCount, double biggestInletOD, double biggestOutletOD)
        {
            if (geometry != null && workingPosition != null)
            {
                var (yMinInteraxis, yStdInteraxis, yMaxInteraxis) = FrameRules.GetYInteraxis(
                    getMinimum,
                    geometry.Code,
                    rowsCount,
                    tubesPerRowCount,
                    circuitsCount,
                    geometry.TubePitch,
                    biggestInletOD,
                    biggestOutletOD,
                    workingPosition.IsTopInlet,
                    TopFolderLength,
                    BottomFolderLength
                );

                return (Math.Round(yMinInteraxis), Math.Round(yStdInteraxis), Math.Round(yMaxInteraxis));
            }

            return (0.0, 0.0, 0.0);
        }

        /// <summary>
        /// Standard top and bottom shoulder folder lengths. FrameRules gives rule lengths for the
        /// current drip tray type; when an overall height is given, the remaining height is split
        /// between top and bottom, otherwise each side takes the larger of the shoulders' default
        /// and the rule length.
        /// </summary>
        public (double topFolderLength, double bottomFolderLength) GetStandardShouldersFoldersLength(DimensioningType dimensioningType, double overallHeight, double finnedHeight, double finnedLength, double weight, bool isInclinedPack, double returingPipeOD)
        {
            var (topFoldersLength, bottomFoldersLength) = FrameRules.GetShouldersFoldersLength(finnedLength, weight, DripTrayType, isInclinedPack, returingPipeOD);

            // The overall-height branch runs only when the dimensioning type includes an overall
            // height and that height is positive.
            if (EnumsHelper.HasOverallHeight(dimensioningType) && overallHeight > 0)
            {
                // Overall 600, finned 500 and rule lengths 30 and 40 leave 30, so each side gets
                // 15 more: (45, 55). An odd remainder of 31 gives 15.5, floored to 15 on top and
                // ceiled to 16 at the bottom, so the sum still fills the height exactly.
                var foldersLength = (overallHeight - finnedHeight - topFoldersLength - bottomFoldersLength) / 2;
                return (topFoldersLength + Math.Floor(foldersLength), bottomFoldersLength + Math.Ceiling(foldersLength));
            }

            // Shoulders must be set here: defaults 35 and 25 against rule lengths 30 and 40 give
            // (35, 40).
            return (Math.Max(Shoulders.DefaultTopFolderLength, topFoldersLength), Math.Max(Shoulders.DefaultBottomFolderLength, bottomFoldersLength));
        }

        /// <summary>
        /// Same as GetStandardShouldersFoldersLength except that, without an overall height, it
        /// returns the bare rule lengths without comparing them to the shoulders' defaults, so
        /// Shoulders is never read.
        /// </summary>
        public (double minTopFolderLength, double minBottomFolderLength) GetMinimumShouldersFoldersLength(DimensioningType dimensioningType, double overallHeight, double finnedHeight, double finnedLength, double weight, bool isInclinedPack, double returingPipeOD)
        {
            var (topFoldersLength, bottomFoldersLength) = FrameRules.GetShouldersFoldersLength(finnedLength, weight, DripTrayType, isInclinedPack, returingPipeOD);

            if (EnumsHelper.HasOverallHeight(dimensioningType) && overallHeight > 0)
            {
                var foldersLength = (overallHeight - finnedHeight - topFoldersLength - bottomFoldersLength) / 2;
                return (topFoldersLength + Math.Floor(foldersLength), bottomFoldersLength + Math.Ceiling(foldersLength));
            }

            return (topFoldersLength, bottomFoldersLength);
        }

        /// <summary>
        /// Suggested count of horizontal supports or trays for the given finned height, taken from
        /// FrameRules.
        /// </summary>
        public int GetHorizontalSupportsOrTraysCount(double finnedHeight)
        {
            return FrameRules.GetHorizontalSupportsOrTraysCount(finnedHeight);
        }

        /// <summary>
        /// Suggested vertical support count from FrameRules, passing whether the frame is floating;
        /// geometry is dereferenced, so it must not be null.
        /// </summary>
        public int GetVerticalSupportsCount(double finnedLength, int rowsCount, bool hasBareTubes, Geometry geometry)
        {
            return FrameRules.GetVerticalSupportsCount(finnedLength, rowsCount, hasBareTubes, IsFrameFloating, geometry.Code);
        }
    }
}
