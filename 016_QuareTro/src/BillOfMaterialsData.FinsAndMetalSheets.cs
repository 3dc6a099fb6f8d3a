/*
 * Builds bill-of-materials rows for a heat exchanger's fins and sheet-metal frame parts, adding
 * stock rows to stockItems and machine or assembly rows to manufacturing. Each part-level
 * Compute…BOM method calls its …ItemBOM companion, which gets weight, cost and dimensions from
 * FrameData, adds the stock row and returns it. The caller then passes that row to the shared
 * cutting, bending and punching helpers, which read its gross weight and dimensions to choose a
 * worker count and a cutting perimeter. Both Length and Height must be set on the row, because the
 * helpers read them with .Value. Two writers dump the collected rows to tab-separated text files,
 * and a separate method intersects component availability flags.
 */
namespace QuareTro {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    using global::AlvaNix;

    public sealed partial class BillOfMaterialsData : ObservableObject {
        #region Public Interface

        /// <summary>
        /// Starts from ProductionCompanies.All and bitwise-ANDs in the Availability of each
        /// component, so the result holds only the companies shared by every part. An optional part
        /// that is absent adds All, which leaves the set unchanged.
        /// </summary>
        internal void ComputeSupportedProductionCompanies_OLD(HeatExchanger he) {
            var sup = ProductionCompanies.All;
            // Bare tubes have no fin stock, so the fin places no limit on the companies.
            sup &= he.FinsData.HasBareTubes ? ProductionCompanies.All : he.FinsData.Fin.Availability;
            sup &= he.FrameData.CornerStiffener?.Availability ?? ProductionCompanies.All;
            sup &= he.FrameData.HorizontalSupport?.Availability ?? ProductionCompanies.All;
            sup &= he.FrameData.VerticalSupport?.Availability ?? ProductionCompanies.All;
            sup &= he.FrameData.CoverBox?.Availability ?? ProductionCompanies.All;
            sup &= he.FrameData.Plates?.Availability ?? ProductionCompanies.All;
            // Every header adds its caps, header stock and connection parts. A cap without an item
            // adds All.
            foreach (var headerData in he.HeadersData) {
                sup &= headerData.BottomCap.HasItem ? headerData.BottomCap.Item.Availability : ProductionCompanies.All;
                sup &= headerData.TopCap.HasItem ? headerData.TopCap.Item.Availability : ProductionCompanies.All;
                sup &= headerData.Header.Availability;
                sup &= headerData.ConnectionData.Connection.Item.Availability;
                sup &= headerData.ConnectionData.CouplingConnectionEnd.Item?.Availability ?? ProductionCompanies.All;
                sup &= headerData.ConnectionData.ConnectionEnd.Item?.Availability ?? ProductionCompanies.All;
                sup &= headerData.ConnectionData.CounterFlange?.Availability ?? ProductionCompanies.All;
            }
            // Each gas circuit adds its capillary and first distributor. The second distributor is
            // optional.
            foreach (var gasCircData in he.GasCircuitsData) {
                sup &= gasCircData.Capillar.Availability;
                sup &= gasCircData.Distributor1.Item.Availability;
                sup &= gasCircData.Distributor2.Item?.Availability ?? ProductionCompanies.All;
            }
            // Replaces any earlier value instead of combining with it.
            this.SupportedProductionCompanies = sup;
        }

        /// <summary>
        /// Writes up to three CRLF-terminated sections: stock items, joints and manufacturing. A
        /// section is written only when its collection has entries. Each section has a title line,
        /// then a header row built from the Item2 names of the first row, then one tab-separated
        /// line per row built from the Item3 values. The header therefore matches the data only if
        /// every row yields its tuples in the same column order.
        /// </summary>
        public void ExportToTsv(string filePath) {
            var sb = new StringBuilder(10 * 1024);

            if (this.stockItems.Count > 0) {
                sb.Append("StockItems\r\n");
                // The pair sequence is enumerated twice: here for the header names, and again
                // below for the values.
                sb.Append(string.Join("\t", this.StockItemsToKeyValuePairs().First().Select(v => v.Item2)));
                sb.Append("\r\n");
                foreach (var kvps in this.StockItemsToKeyValuePairs()) {
                    // A null Item3 yields a null string, which string.Join writes as an empty
                    // field, so the column count stays the same.
                    sb.Append(string.Join("\t", kvps.Select(v => v.Item3?.ToString()))).Append("\r\n");
                }
            }
            if (this.joints.Count > 0) {
                // The leading CRLF leaves one blank line between this section and the one before
                // it.
                sb.Append("\r\nJoints\r\n");
                sb.Append(string.Join("\t", this.JointsToKeyValuePairs().First().Select(v => v.Item2)));
                sb.Append("\r\n");
                foreach (var kvps in this.JointsToKeyValuePairs()) {
                    sb.Append(string.Join("\t", kvps.Select(v => v.Item3?.ToString()))).Append("\r\n");
                }
            }
            if (this.manufacturing.Count > 0) {
                sb.Append("\r\nManufacturing\r\n");
                sb.Append(string.Join("\t", this.ManufPhasesToKeyValuePairs().First().Select(v => v.Item2)));
                sb.Append("\r\n");
                foreach (var kvps in this.ManufPhasesToKeyValuePairs()) {
                    sb.Append(string.Join("\t", kvps.Select(v => v.Item3?.ToString()))).Append("\r\n");
                }
            }
            // Replaces any existing file at the path.
            File.WriteAllText(filePath, sb.ToString());
        }

        /// <summary>
        /// Produces a fixed-layout text dump of items, manufacturing and joints. Each section has a
        /// spaced-out title, a tab-separated header and one line per row. Unlike ExportToTsv, it
        /// writes all three sections even when a collection is empty, and it reads the public
        /// StockItems, Manufacturing and Joints properties.
        /// </summary>
        public void DebugPrintToFile(string filePath) {
            string header_I = "I T E M S :\r\n\r\n";
            string header_M = "M A N U F A C T U R I N G :\r\n\r\n";
            string header_J = "J O I N T S :\r\n\r\n";
            string headerI = "ITEM_TYPE\tDESCRIPTION\tSTOCK_CODE\tSTOCK_ITEM\tQUANTITY\tCOST_EACH\tCOST\tGROSS_WEIGHT\tCOMPANY\tQUANTITY\tHEIGHT\tLENGTH\r\n";
            // Each stock code is prefixed with an underscore before it is written.
            string stringI = string.Join("\r\n", this.StockItems.Select(v => $"{v.StockItem.StockItemType}\t{v.Description}\t_{v.StockCode}\t{v.StockItem}\t{v.Quantity}\t{v.CostEach}\t{v.TotalCost}\t{v.TotalGrossWeight}\t{v.CompanyAvailability}\t{v.Quantity}\t{v.Height}\t{v.Length}").ToArray());
            string headerM = "STOCK_CODE\tSTOCK_ITEM\tDESCRIPTION\tPHASE\tMACHINERY\tQUANTITY\tCOST\tCOST_EACH\r\n";
            string stringM = string.Join("\r\n", this.Manufacturing.Select(v => $"_{v.StockCode}\t{v.StockItem}\t{v.Description}\t{v.Phase}\t{v.Machinery}\t{v.Quantity}\t{v.TotalCost}\t{v.CostEach}").ToArray());
            string headerJ = "STOCK_CODE\tSTOCK_ITEM\tQUANTITY\tCOST\tCOST_EACH\r\n";
            string stringJ = string.Join("\r\n", this.Joints.Select(v => $"_{v.StockCode}\t{v.StockItem}\t{v.SecondStockItem}\t{v.Quantity}\t{v.TotalCost}\t{v.CostEach}").ToArray());
            // Sections are separated by three CRLFs. The final row has no trailing newline.
            string finalString = header_I + headerI + stringI + "\r\n\r\n\r\n" + header_M + headerM + stringM + "\r\n\r\n\r\n" + header_J + headerJ + stringJ;
            File.WriteAllText(filePath, finalString);
        }

        /// <summary>
        /// Adds a fin stock row only for finned exchangers. The quantity is the number of fins
        /// along the finned length, and cost and gross weight come from FinsData for the same
        /// finned dimensions and geometry.
        /// </summary>
        public void ComputeFinsBOM(HeatExchanger he) {
            if (!he.FinsData.HasBareTubes) {
                var finnedDims = he.FinnedDimensions;
                var grossWeight = he.FinsData.GetGrossWeight(finnedDims, he.Geometry);
                var finCost = he.FinsData.GetCost(finnedDims, he.Geometry);
                var finsCount = he.FinsData.GetFinsCount(finnedDims.Length);
                this.stockItems.Add(new ItemBillOfMaterials(he.FinsData.Fin, StockItemSubType.Undefined, finsCount, finCost, grossWeight, finnedDims.Length, finnedDims.Height));
            }
        }

        /// <summary>
        /// Adds one fin-press row whose operation count is the number of press hits. First it
        /// counts the fin rows to be pressed, which depends on whether the fin is continuous and on
        /// how many rows the press makes per hit. Then it divides that count by the rows covered
        /// per hit. Nothing is added for bare tubes.
        /// </summary>
        public void ComputeFinsManufBOM(HeatExchanger he) {
            var fd = he.FinsData;
            var geom = he.Geometry;
            var batchCount = he.BatchCount;
            var rowsCount = he.RowsCount;
            var tubesPerRowCount = he.TubesPerRowCount;
            var finnedLength = he.FinnedLength;
            if (!fd.HasBareTubes) {
                var
                    fp = (FinPress)Machineries["ACME Fin Press"];
                var fpcap = fp.GetCapabilities(geom, fd.Fin);
                int rowsPerFin;
                // Non-continuous fins: each tube position on each fin counts as a row, so rows ×
                // tubes per row × fin count.
                if (!fd.IsContinuousFin) {
                    rowsPerFin = rowsCount * tubesPerRowCount * fd.GetFinsCount(finnedLength);
                }
                else if (fpcap.RowsForHit % he.RowsCount == 0) {
                    rowsPerFin = rowsCount * tubesPerRowCount * fd.GetFinsCount(finnedLength);
                }
                else {
                    // Integer division, floored at 1. Example: RowsForHit 4 and 3 rows give 4 % 3
                    // = 1, so this branch runs and finsPerRow = 1.
                    int finsPerRow = Math.Max(fpcap.RowsForHit / he.RowsCount, 1);
                    // Uses how many row pitches fit across the fin width, truncated, instead of
                    // the row count. Example: width 100, pitch 25, 20 tubes per row, 500 fins,
                    // finsPerRow 1 gives 4 × 20 × 500 / 1 = 40000. The arithmetic is integer, left
                    // to right.
                    rowsPerFin = (int)(fd.Fin.Width / geom.RowPitch) * tubesPerRowCount * fd.GetFinsCount(finnedLength) / finsPerRow;
                }
                // Divides in double, because of the 2.0 or 1.0 factor. A double-progression press
                // covers twice the rows per hit. Example: 40000 / (4 × 2) = 5000 hits. Math.Round
                // rounds midpoints to even by default, so 2.5 becomes 2.
                int hitsCount = (int)Math.Round(rowsPerFin / (fpcap.RowsForHit * (fpcap.IsDoubleProgression ? 2.0 : 1.0)));
                // The hit count goes in the argument position where the sheet-metal helpers put a
                // cutting perimeter.
                this.manufacturing.Add(new ManufacturingBillOfMaterials(fd.Fin, fp, StockItemSubType.Undefined, batchCount, 1, 1, hitsCount, 1, 1, 0.0, 0.0));
            }
        }

        /// <summary>
        /// Any single criterion is enough: weight above 25, or either side above 3000. The
        /// comparisons are strict, so exactly 25.0 or 3000.0 still means one worker. Callers pass
        /// the row's Height as the width.
        /// </summary>
        public bool IsAnotherWorkerRequired(double weight, double length, double width) {
            return weight > 25.0 || length > 3000.0 || width > 3000.0;
        }

        /// <summary>
        /// Adds a shear row for a sheet-metal part. The part's quantity goes into both quantity
        /// arguments, and the operation value is the part's outer perimeter.
        /// </summary>
        public void ComputeMetalSheetsCuttingManufBOM(ItemBillOfMaterials metalSheetBOM, StockItem stockItem, StockItemSubType stockItemSubType, int batchCount, int quantity) {
            // This key contains a trailing space, so the registered name must match character for
            // character.
            var ss = this.Machineries["ACME Metal sheets Shear "];
            var workers_count = this.IsAnotherWorkerRequired(metalSheetBOM.TotalGrossWeight,
                                                                metalSheetBOM.Length.Value,
                                                                metalSheetBOM.Height.Value) ? 2 : 1;
            // The (int) cast truncates toward zero. Example: 1200 × 450.5 gives 2 × 1650.5 = 3301.
            // Length and Height are nullable, and .Value throws InvalidOperationException if
            // either is missing.
            var cutting_perimeter = (int)(2.0 * (metalSheetBOM.Length.Value + metalSheetBOM.Height.Value));
            var metalSheetCuttingBOM = new ManufacturingBillOfMaterials(
                stockItem,
                ss,
                stockItemSubType,
                batchCount,
                quantity,
                quantity,
                cutting_perimeter,
                ss.ConcurrentOperationsCount,
                workers_count,
                0.0,
                0.0);
            this.manufacturing.Add(metalSheetCuttingBOM);
        }

        /// <summary>
        /// Adds a bending row whose operation count is parts × folds. Example: 3 vertical supports
        /// with 4 folds give 12 bends. The perimeter is 0, and bending_time is passed as a fixed
        /// time.
        /// </summary>
        public void ComputeMetalSheetsBendingManufBOM(ItemBillOfMaterials metalSheetBOM, StockItem stockItem, StockItemSubType stockItemSubType, int batchCount, int quantity, int numberOfFolds) {
            var workers_count = this.IsAnotherWorkerRequired(metalSheetBOM.TotalGrossWeight,
                                                                metalSheetBOM.Length.Value,
                                                                metalSheetBOM.Height.Value) ? 2 : 1;
            var bend = this.Machineries["ACME Metal sheets bending"];
            // This is a constant, not scaled here. Scaling with the part count comes through the
            // quantity × numberOfFolds argument.
            double bending_time = 20.0;
            var metalSheetBendingBOM = new ManufacturingBillOfMaterials(
                stockItem,
                bend,
                stockItemSubType,
                batchCount,
                quantity,
                quantity * numberOfFolds,
                0.0,
                bend.ConcurrentOperationsCount,
                workers_count,
                0.0,
                bending_time);
            this.manufacturing.Add(metalSheetBendingBOM);
        }

        /// <summary>
        /// Adds a punching-machine row. It estimates the punching time from a hole count and uses a
        /// perimeter that includes the tube pattern. Callers that pass 0 for tubesPerRowCount, or
        /// for both counts, get only the fixed holes.
        /// </summary>
        public void ComputeMetalSheetsPunchingManufBOM(Geometry geometry, ItemBillOfMaterials metalSheetBOM, double metalSheetThk, StockItem stockItem, StockItemSubType stockItemSubType, int batchCount, int quantity, int rowsCount, int tubesPerRowCount) {
            var workers_count = this.IsAnotherWorkerRequired(metalSheetBOM.TotalGrossWeight,
                                                                metalSheetBOM.Length.Value,
                                                                metalSheetBOM.Height.Value) ? 2 : 1;
            var pm = (PunchingMachine)this.Machineries["ACME Punching Machine"];
            var pmc = pm.GetCapabilities(geometry, stockItem.Material, metalSheetThk);
            // Holes are one per tube position, plus 4, plus 2 per row. Example: 4 rows × 20 tubes
            // gives 80 + 4 + 8 = 92 holes. Shoulders pass 0 tubes, which leaves 4 + 8 = 12. Trays
            // and horizontal supports pass 0 and 0, which leaves 4.
            var punching_time = (rowsCount * tubesPerRowCount + 4 + 2 * rowsCount) / pmc.HolesPerHit * pmc.HitTime;
            // The outer perimeter plus one tube pitch per tube position. Example: 1200 × 450, 80
            // tubes, pitch 25 gives 3300 + 2000 = 5300. Here Length and Height are added as
            // nullable values, without .Value.
            var cutting_perimeter = 2.0 * (metalSheetBOM.Length + metalSheetBOM.Height) + rowsCount * tubesPerRowCount * geometry.TubePitch;
            var metalSheetPunchingBOM = new ManufacturingBillOfMaterials(
                stockItem,
                pm,
                stockItemSubType,
                batchCount,
                quantity,
                quantity,
                (int)cutting_perimeter,
                pm.ConcurrentOperationsCount,
                workers_count,
                punching_time,
                0.0);
            this.manufacturing.Add(metalSheetPunchingBOM);
        }

        /// <summary>
        /// For the headers plate: gets its dimensions, adds the stock row, then adds cutting,
        /// bending (4 folds) and punching. Punching uses the Plates thickness and the full row and
        /// tube grid. The item row must be created first, because all three helpers read it.
        /// </summary>
        public void ComputeHeadersPlateBOM(HeatExchanger he) {
            var headersPlateDimensions = he.FrameData.GetHeadersPlateDimensions(he.OverallDimensions, he.FinnedDimensions);
            var headersPlateBOM = this.ComputeHeadersPlateItemBOM(headersPlateDimensions, he.FrameData, he.OverallDimensions, he.FinnedDimensions);
            this.ComputeMetalSheetsCuttingManufBOM(headersPlateBOM, headersPlateBOM.StockItem, StockItemSubType.MetalSheet_HeadersPlate, he.BatchCount, 1);
            this.ComputeMetalSheetsBendingManufBOM(headersPlateBOM, headersPlateBOM.StockItem, StockItemSubType.MetalSheet_HeadersPlate, he.BatchCount, 1, 4);
            this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, headersPlateBOM, he.FrameData.Plates.Thickness, headersPlateBOM.StockItem, StockItemSubType.MetalSheet_HeadersPlate, he.BatchCount, 1, he.RowsCount, he.TubesPerRowCount);
        }

        /// <summary>
        /// Always one plate. Weight and cost come from FrameData using the overall and finned
        /// dimensions, and the row is appended to stockItems before it is returned.
        /// </summary>
        public ItemBillOfMaterials ComputeHeadersPlateItemBOM(Dimension headersPlateDimensions, FrameData frameData, Dimension overallDimensions, Dimension finnedDimensions) {
            double weight = frameData.GetHeadersPlateGrossWeight(overallDimensions, finnedDimensions);
            decimal cost = frameData.GetHeadersPlateCost(overallDimensions, finnedDimensions);
            var headersPlateBOM = new ItemBillOfMaterials(frameData.Plates, StockItemSubType.MetalSheet_HeadersPlate, 1, cost, weight, headersPlateDimensions.Length, headersPlateDimensions.Height);
            this.stockItems.Add(headersPlateBOM);
            return headersPlateBOM;
        }

        /// <summary>
        /// Follows the headers-plate sequence, but the plate size, weight and cost also depend on
        /// the bend. The tube data's own bend is used when set; otherwise the geometry's default
        /// bend for the selected tube.
        /// </summary>
        public void ComputeBendsPlateBOM(HeatExchanger he) {
            var bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
            var bendsPlateDimensions = he.FrameData.GetBendsPlateDimensions(bend, he.OverallDimensions, he.FinnedDimensions);
            var bendsPlateBOM = this.ComputeBendsPlateItemBOM(bendsPlateDimensions, bend, he.FrameData, he.OverallDimensions, he.FinnedDimensions);
            this.ComputeMetalSheetsCuttingManufBOM(bendsPlateBOM, bendsPlateBOM.StockItem, StockItemSubType.MetalSheet_BendsPlate, he.BatchCount, 1);
            this.ComputeMetalSheetsBendingManufBOM(bendsPlateBOM, bendsPlateBOM.StockItem, StockItemSubType.MetalSheet_BendsPlate, he.BatchCount, 1, 4);
            this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, bendsPlateBOM, he.FrameData.Plates.Thickness, bendsPlateBOM.StockItem, StockItemSubType.MetalSheet_BendsPlate, he.BatchCount, 1, he.RowsCount, he.TubesPerRowCount);
        }

        /// <summary>
        /// Quantity is 1. The bend goes to both the weight and cost lookups, and the row uses the
        /// Plates stock, as the headers plate does.
        /// </summary>
        public ItemBillOfMaterials ComputeBendsPlateItemBOM(Dimension bendsPlateDimensions, StockBend bend, FrameData frameData, Dimension overallDimensions, Dimension finnedDimensions) {
            double weight = frameData.GetBendsPlateGrossWeight(bend, overallDimensions, finnedDimensions);
            decimal cost = frameData.GetBendsPlateCost(bend, overallDimensions, finnedDimensions);
            var bendsPlateBOM = new ItemBillOfMaterials(frameData.Plates, StockItemSubType.MetalSheet_BendsPlate, 1, cost, weight, bendsPlateDimensions.Length, bendsPlateDimensions.Height);
            this.stockItems.Add(bendsPlateBOM);
            return bendsPlateBOM;
        }

        /// <summary>
        /// The top shoulder uses the frame's top folder and counter-folder lengths for its
        /// dimensions. It is punched with rows only: 0 tubes per row, so holes = 4 + 2 × rows.
        /// </summary>
        public void ComputeTopShoulderBOM(HeatExchanger he) {
            var bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
            var topShoulderDimensions = he.FrameData.GetShoulderDimensions(bend, he.OverallDimensions, he.FinnedDimensions, he.FrameData.TopFolderLength, he.FrameData.TopCounterFolderLength);
            var topShoulderBOM = this.ComputeTopShoulderItemBOM(topShoulderDimensions, he.FrameData, bend, he.OverallDimensions, he.FinnedDimensions);
            this.ComputeMetalSheetsCuttingManufBOM(topShoulderBOM, topShoulderBOM.StockItem, StockItemSubType.MetalSheet_TopShoulder, he.BatchCount, 1);
            this.ComputeMetalSheetsBendingManufBOM(topShoulderBOM, topShoulderBOM.StockItem, StockItemSubType.MetalSheet_TopShoulder, he.BatchCount, 1, 4);
            this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, topShoulderBOM, he.FrameData.Shoulders.Thickness, topShoulderBOM.StockItem, StockItemSubType.MetalSheet_TopShoulder, he.BatchCount, 1, he.RowsCount, 0);
        }

        /// <summary>
        /// Adds one Shoulders stock row.
        /// </summary>
        public ItemBillOfMaterials ComputeTopShoulderItemBOM(Dimension topShoulderDimensions, FrameData frameData, StockBend bend, Dimension overallDimensions, Dimension finnedDimensions) {
            double weight = frameData.GetShoulderGrossWeight(bend, overallDimensions, finnedDimensions, frameData.TopFolderLength, frameData.TopCounterFolderLength);
            // The cost uses the Shoulders stock's default top folder lengths, while the weight
            // above uses the frame's current ones.
            decimal cost = frameData.GetShoulderCost(bend, overallDimensions, finnedDimensions, frameData.Shoulders.DefaultTopFolderLength, frameData.Shoulders.DefaultTopCounterFolderLength);
            var topShoulderBOM = new ItemBillOfMaterials(frameData.Shoulders, StockItemSubType.MetalSheet_TopShoulder, 1, cost, weight, topShoulderDimensions.Length, topShoulderDimensions.Height);
            this.stockItems.Add(topShoulderBOM);
            return topShoulderBOM;
        }

        /// <summary>
        /// Mirrors the top shoulder, using the bottom folder lengths and the BottomShoulder
        /// subtype.
        /// </summary>
        public void ComputeBottomShoulderBOM(HeatExchanger he) {
            var bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
            var bottomShoulderDimensions = new Dimension(he.FrameData.GetShoulderDimensions(bend, he.OverallDimensions, he.FinnedDimensions, he.FrameData.BottomFolderLength, he.FrameData.BottomCounterFolderLength));
            var bottomShoulderBOM = this.ComputeBottomShoulderItemBOM(bottomShoulderDimensions, he.FrameData, bend, he.OverallDimensions, he.FinnedDimensions);
            this.ComputeMetalSheetsCuttingManufBOM(bottomShoulderBOM, bottomShoulderBOM.StockItem, StockItemSubType.MetalSheet_BottomShoulder, he.BatchCount, 1);
            this.ComputeMetalSheetsBendingManufBOM(bottomShoulderBOM, bottomShoulderBOM.StockItem, StockItemSubType.MetalSheet_BottomShoulder, he.BatchCount, 1, 4);
            this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, bottomShoulderBOM, he.FrameData.Shoulders.Thickness, bottomShoulderBOM.StockItem, StockItemSubType.MetalSheet_BottomShoulder, he.BatchCount, 1, he.RowsCount, 0);
        }

        public ItemBillOfMaterials ComputeBottomShoulderItemBOM(Dimension bottomShoulderDimensions, FrameData frameData, StockBend bend, Dimension overallDimensions, Dimension finnedDimensions) {
            double weight = frameData.GetShoulderGrossWeight(bend, overallDimensions, finnedDimensions, frameData.BottomFolderLength, frameData.BottomCounterFolderLength);
            // As for the top shoulder, the cost uses the stock's default bottom folder lengths and
            // the weight uses the frame's own.
            decimal cost = frameData.GetShoulderCost(bend, overallDimensions, finnedDimensions, frameData.Shoulders.DefaultBottomFolderLength, frameData.Shoulders.DefaultBottomCounterFolderLength);
            var bottomShoulderBOM = new ItemBillOfMaterials(frameData.Shoulders, StockItemSubType.MetalSheet_BottomShoulder, 1, cost, weight, bottomShoulderDimensions.Length, bottomShoulderDimensions.Height);
            this.stockItems.Add(bottomShoulderBOM);
            return bottomShoulderBOM;
        }

        /// <summary>
        /// Runs only when the frame says bring-back fins apply for this fin and tube. These parts
        /// are cut and punched but not bent. The manufacturing quantity is he.BringBackFinsCount.
        /// </summary>
        public void ComputeBringBackFinBOM(HeatExchanger he) {
            if (he.FrameData.HasBringBackFins(he.FinsData, he.TubesData.Tube)) {
                var bringBackFinDimensions = he.FrameData.GetBringBackFinDimensions(he.FinnedDimensions, he.FinsData, he.TubesData.Tube);
                var bringBackFinBOM = this.ComputeBringBackFinItemBOM(bringBackFinDimensions, he.FrameData, he.FinnedDimensions, he.FinsData, he.TubesData.Tube);
                this.ComputeMetalSheetsCuttingManufBOM(bringBackFinBOM, bringBackFinBOM.StockItem, StockItemSubType.MetalSheet_BringBackFin, he.BatchCount, he.BringBackFinsCount);
                // The punching thickness comes from the bring-back fin stock chosen for this fin
                // and tube, not from Plates.
                this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, bringBackFinBOM, he.FrameData.GetBringBackFin(he.FinsData, he.TubesData.Tube).Thickness, bringBackFinBOM.StockItem, StockItemSubType.MetalSheet_BringBackFin, he.BatchCount, he.BringBackFinsCount, he.RowsCount, he.TubesPerRowCount);
            }
        }

        public ItemBillOfMaterials ComputeBringBackFinItemBOM(Dimension bringBackFinDimensions, FrameData frameData, Dimension finnedDimensions, FinsData finsData, StockTube tube) {
            double weight = frameData.GetBringBackFinsGrossWeight(finnedDimensions, finsData, tube);
            decimal cost = frameData.GetBringBackFinsCost(finnedDimensions, finsData, tube);
            // The stock-row quantity is computed as 2 + VerticalSupportsCount. Example: 3 vertical
            // supports give 5. This is independent of the BringBackFinsCount used for the
            // manufacturing rows.
            var bringBackFinBOM = new ItemBillOfMaterials(frameData.GetBringBackFin(finsData, tube), StockItemSubType.MetalSheet_BringBackFin, 2 + frameData.VerticalSupportsCount, cost, weight, bringBackFinDimensions.Length, bringBackFinDimensions.Height);
            this.stockItems.Add(bringBackFinBOM);
            return bringBackFinBOM;
        }

        /// <summary>
        /// Skipped when there are no vertical supports or when the frame is floating. Each support
        /// is cut, bent with 4 folds and punched with the full tube grid.
        /// </summary>
        public void ComputeVerticalSupportsBOM(HeatExchanger he) {
            if (he.FrameData.VerticalSupportsCount > 0 && !he.FrameData.IsFrameFloating) {
                var verticalSupportBOM = this.ComputeVerticalSupportsItemBOM(he.FrameData, he.FinnedDimensions);
                this.ComputeMetalSheetsCuttingManufBOM(verticalSupportBOM, verticalSupportBOM.StockItem, StockItemSubType.MetalSheet_VerticalSupport, he.BatchCount, he.FrameData.VerticalSupportsCount);
                this.ComputeMetalSheetsBendingManufBOM(verticalSupportBOM, verticalSupportBOM.StockItem, StockItemSubType.MetalSheet_VerticalSupport, he.BatchCount, he.FrameData.VerticalSupportsCount, 4);
                this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, verticalSupportBOM, he.FrameData.VerticalSupport.Thickness, verticalSupportBOM.StockItem, StockItemSubType.MetalSheet_VerticalSupport, he.BatchCount, he.FrameData.VerticalSupportsCount, he.RowsCount, he.TubesPerRowCount);
            }
        }

        /// <summary>
        /// Quantity is VerticalSupportsCount. Weight, cost and dimensions all derive from the
        /// finned dimensions.
        /// </summary>
        public ItemBillOfMaterials ComputeVerticalSupportsItemBOM(FrameData frameData, Dimension finnedDimensions) {
            double weight = frameData.GetVerticalSupportsGrossWeight(finnedDimensions);
            decimal cost = frameData.GetVerticalSupportsCost(finnedDimensions);
            var vertSuppDims = frameData.GetVerticalSupportDimensions(finnedDimensions);
            var verticalSupportBOM = new ItemBillOfMaterials(frameData.VerticalSupport, StockItemSubType.MetalSheet_VerticalSupport, frameData.VerticalSupportsCount, cost, weight, vertSuppDims.Length, vertSuppDims.Height);
            this.stockItems.Add(verticalSupportBOM);
            return verticalSupportBOM;
        }

        /// <summary>
        /// Adds an assembly-desk mounting row with a fixed 240.0 time, one operation per support
        /// and one worker. This check does not look at IsFrameFloating, unlike the one for the
        /// vertical-support stock rows.
        /// </summary>
        public void ComputeVerticalSupportManufBOM(HeatExchanger he) {
            if (he.FrameData.VerticalSupport != null && he.FrameData.VerticalSupportsCount > 0) {
                var desk = this.Machineries["ACME Cores Assembly Desk"];
                double mounting_time = 240.0;
                var metalSheetBendingBOM = new ManufacturingBillOfMaterials(
                    he.FrameData.VerticalSupport,
                    desk,
                    StockItemSubType.MetalSheet_VerticalSupport,
                    he.BatchCount,
                    0,
                    he.FrameData.VerticalSupportsCount,
                    0.0,
                    1,
                    1.0,
                    0.0,
                    mounting_time);
                this.manufacturing.Add(metalSheetBendingBOM);
            }
        }

        /// <summary>
        /// Runs whenever an intermediate tray stock is set, sized from the finned length and the
        /// overall depth. Trays get 2 folds, and punching passes 0 rows and 0 tubes, so only the
        /// fixed 4 holes count.
        /// </summary>
        public void ComputeIntermediateTraysBOM(HeatExchanger he) {
            if (he.FrameData.IntermediateTray != null) {
                var intermediateTrayBOM = this.ComputeIntermediateTraysItemBOM(he.FrameData, he.FinnedLength, he.OverallDepth);
                this.ComputeMetalSheetsCuttingManufBOM(intermediateTrayBOM, intermediateTrayBOM.StockItem, StockItemSubType.MetalSheet_IntermediateTray, he.BatchCount, he.FrameData.IntermediateTraysCount);
                this.ComputeMetalSheetsBendingManufBOM(intermediateTrayBOM, intermediateTrayBOM.StockItem, StockItemSubType.MetalSheet_IntermediateTray, he.BatchCount, he.FrameData.IntermediateTraysCount, 2);
                this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, intermediateTrayBOM, he.FrameData.IntermediateTray.Thickness, intermediateTrayBOM.StockItem, StockItemSubType.MetalSheet_IntermediateTray, he.BatchCount, he.FrameData.IntermediateTraysCount, 0, 0);
            }
        }

        public ItemBillOfMaterials ComputeIntermediateTraysItemBOM(FrameData frameData, double finnedLength, double frameDepth) {
            double weight = frameData.GetIntermediateTraysGrossWeight(finnedLength, frameDepth);
            decimal cost = frameData.GetIntermediateTraysCost(finnedLength, frameDepth);
            var intTrayDims = frameData.GetIntermediateTrayDimensions(finnedLength, frameDepth);
            // Height and Length are passed in the reverse order from the other parts, so the row's
            // Length holds the tray dimension's Height. The helpers' perimeter and worker checks
            // read them in that order.
            var IntermediateTrayBOM = new ItemBillOfMaterials(frameData.IntermediateTray, StockItemSubType.MetalSheet_IntermediateTray, frameData.IntermediateTraysCount, cost, weight, intTrayDims.Height, intTrayDims.Length);
            this.stockItems.Add(IntermediateTrayBOM);
            return IntermediateTrayBOM;
        }

        /// <summary>
        /// Mounting time grows in steps of 400 per started 2000 of finned length. Example: 4000
        /// gives 2 steps, 800. Exactly 2000 gives 400. Two workers are assigned.
        /// </summary>
        public void ComputeIntTrayManufBOM(HeatExchanger he) {
            if (he.FrameData.IntermediateTray != null && he.FrameData.IntermediateTraysCount > 0) {
                var desk = this.Machineries["ACME Cores Assembly Desk"];
                double mounting_time = 400.0 * Math.Ceiling(he.FinnedLength / 2000);
                var metalSheetBendingBOM = new ManufacturingBillOfMaterials(
                    he.FrameData.IntermediateTray,
                    desk,
                    StockItemSubType.MetalSheet_IntermediateTray,
                    he.BatchCount,
                    0,
                    he.FrameData.IntermediateTraysCount,
                    0.0,
                    1,
                    2.0,
                    0.0,
                    mounting_time);
                this.manufacturing.Add(metalSheetBendingBOM);
            }
        }

        /// <summary>
        /// Horizontal supports are counted in pairs: 2 × HorizontalSupportsCount for cutting, for
        /// bending with 2 folds, and for punching with no tube holes.
        /// </summary>
        public void ComputeHorizontalSupportsBOM(HeatExchanger he) {
            if (he.FrameData.HorizontalSupport != null) {
                var horizontalSupportBOM = this.ComputeHorizontalSupportsItemBOM(he.FrameData, he.FinnedDimensions);
                this.ComputeMetalSheetsCuttingManufBOM(horizontalSupportBOM, horizontalSupportBOM.StockItem, StockItemSubType.MetalSheet_HorizontalSupport, he.BatchCount, 2 * he.FrameData.HorizontalSupportsCount);
                this.ComputeMetalSheetsBendingManufBOM(horizontalSupportBOM, horizontalSupportBOM.StockItem, StockItemSubType.MetalSheet_HorizontalSupport, he.BatchCount, 2 * he.FrameData.HorizontalSupportsCount, 2);
                this.ComputeMetalSheetsPunchingManufBOM(he.Geometry, horizontalSupportBOM, he.FrameData.HorizontalSupport.Thickness, horizontalSupportBOM.StockItem, StockItemSubType.MetalSheet_HorizontalSupport, he.BatchCount, 2 * he.FrameData.HorizontalSupportsCount, 0, 0);
            }
        }

        /// <summary>
        /// Only the length of the passed dimensions is used. The caller passes the finned
        /// dimensions. The stock quantity is doubled, as in the manufacturing rows.
        /// </summary>
        public ItemBillOfMaterials ComputeHorizontalSupportsItemBOM(FrameData frameData, Dimension platesDimensions) {
            int quantity = 2 * frameData.HorizontalSupportsCount;
            double weight = frameData.GetHorizontalSupportsGrossWeight(platesDimensions.Length);
            decimal cost = frameData.GetHorizontalSupportsCost(platesDimensions.Length);
            var hSuppDims = frameData.GetHorizontalSupportDimensions(platesDimensions.Length);
            var intTrayBOM = new ItemBillOfMaterials(frameData.HorizontalSupport, StockItemSubType.MetalSheet_HorizontalSupport, quantity, cost, weight, hSuppDims.Length, hSuppDims.Height);
            this.stockItems.Add(intTrayBOM);
            return intTrayBOM;
        }

        /// <summary>
        /// The mounting row uses HorizontalSupportsCount without doubling, with a fixed 300.0 time
        /// and two workers.
        /// </summary>
        public void ComputeHorizontalSupportManufBOM(HeatExchanger he) {
            if (he.FrameData.HorizontalSupport != null && he.FrameData.HorizontalSupportsCount > 0) {
                var desk = this.Machineries["ACME Cores Assembly Desk"];
                double mounting_time = 300.0;
                var metalSheetBendingBOM = new ManufacturingBillOfMaterials(
                    he.FrameData.HorizontalSupport,
                    desk,
                    StockItemSubType.MetalSheet_HorizontalSupport,
                    he.BatchCount,
                    0,
                    he.FrameData.HorizontalSupportsCount,
                    0.0,
                    1,
                    2.0,
                    0.0,
                    mounting_time);
                this.manufacturing.Add(metalSheetBendingBOM);
            }
        }

        /// <summary>
        /// The inlet and outlet sides are handled independently, so zero, one or two plates may be
        /// added. Each is cut and bent with a single fold, and neither is punched. The inlet branch
        /// passes true and is tagged InnerCoverPlate. The outlet branch passes false and is tagged
        /// OuterCoverPlate.
        /// </summary>
        public void ComputeCoverPlatesBOM(HeatExchanger he) {
            if (he.FrameData.HasInletSideCoverPlate) {
                var coverPlateBOM = this.ComputeCoverPlateItemBOM(he, true);
                this.ComputeMetalSheetsCuttingManufBOM(coverPlateBOM, coverPlateBOM.StockItem, StockItemSubType.MetalSheet_InnerCoverPlate, he.BatchCount, 1);
                this.ComputeMetalSheetsBendingManufBOM(coverPlateBOM, coverPlateBOM.StockItem, StockItemSubType.MetalSheet_InnerCoverPlate, he.BatchCount, 1, 1);
            }
            if (he.FrameData.HasOutletSideCoverPlate) {
                var coverPlateBOM = this.ComputeCoverPlateItemBOM(he, false);
                this.ComputeMetalSheetsCuttingManufBOM(coverPlateBOM, coverPlateBOM.StockItem, StockItemSubType.MetalSheet_OuterCoverPlate, he.BatchCount, 1);
                this.ComputeMetalSheetsBendingManufBOM(coverPlateBOM, coverPlateBOM.StockItem, StockItemSubType.MetalSheet_OuterCoverPlate, he.BatchCount, 1, 1);
            }
        }
        #endregion
    }
}
