/*
 * Builds the frame, cover plate, corner stiffener, drip tray, drop eliminator and defrost resistor
 * part of a heat exchanger's bill of materials. Each Compute method reads sizes, counts and stock
 * choices from the HeatExchanger and appends entries to the shared stockItems, manufacturing and
 * joints collections without clearing them first. Material pieces are created as
 * ItemBillOfMaterials. Their cutting, bending and punching work is recorded through the
 * sheet-metal helpers, which receive the item together with the batch count. Labour comes from
 * named Machineries entries and joints from JointTypes. Times are kept in seconds and become cost
 * by dividing by 3600 (or Utils.HOUR_TO_SECOND) and multiplying by the hourly labour rate.
 */
using AlvaNix;
using Renneren;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Drawing;
using System;
using System.Drawing.Printing;
using System.Linq;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        #region TOP BOTTOM COIL FRAMES

        /// <summary>
        /// Builds one cover plate. Its weight, cost and cut size all come from the frame data for
        /// the same finned height and QuoteD, so the three stay consistent. The item is appended to
        /// stockItems and also returned to the caller.
        /// </summary>
        public ItemBillOfMaterials ComputeCoverPlateItemBOM(HeatExchanger he, bool isInletSide)
        {
            // Only the sub type depends on the side. The sizing calls below never see isInletSide,
            // so inlet and outlet plates come out with identical weight, cost and size.
            var subType = isInletSide ? StockItemSubType.CoverPlate_InletSide : StockItemSubType.CoverPlate_OutletSide;
            double grossWeight = he.FrameData.GetCoverPlateGrossWeight(he.FinnedHeight, he.QuoteD);
            decimal cost = he.FrameData.GetCoverPlateCost(he.FinnedHeight, he.QuoteD);
            var dim = he.FrameData.GetCoverPlateDimensions(he.FinnedHeight, he.QuoteD);
            // The ! on CoverPlate only silences the nullable warning, so a null cover plate would
            // reach the constructor unchanged.
            var item = new ItemBillOfMaterials(he.FrameData.CoverPlate!, subType, 1, cost, grossWeight, dim.Length, dim.Height);
            stockItems.Add(item);
            return item;
        }

        /// <summary>
        /// Adds the floating frame's vertical supports and angulars, with their cut, bend and punch
        /// work, plus one bench assembly entry. When IsFrameFloating is false the method adds
        /// nothing.
        /// </summary>
        public void ComputeFloatingFramePartsBOM(HeatExchanger he)
        {
            if (he.FrameData.IsFrameFloating)
            {
                // assemble the supports for the floating frame
                int supportsCount = he.FrameData.VerticalSupportsCount * 2;
                // Example: VerticalSupportsCount 3 gives 6 supports, two per position, and 6*2+4+2
                // = 18 angulars. That is two angulars per support plus six more, so even with no
                // supports there are still 6 angulars.
                int angularsCount = supportsCount * 2 + 4 + 2;
                double grossWeight = he.FrameData.GetVerticalSupportsGrossWeight(he.FinnedDimensions);
                // Support cost is their gross weight times the plate stock's unit cost, plus a
                // flat 10 per support. For example, 6 supports add 60 on top of the material.
                // Plates and its Cost are dereferenced without any check here.
                decimal cost = (decimal)grossWeight * he.FrameData.Plates!.Cost!.Value + 10m * supportsCount;
                var supportsDim = he.FrameData.GetVerticalSupportDimensions(he.FinnedDimensions);
                // and also the angulars
                var angularsDim = he.FrameData.GetFloatingFrameAngularDimensions(he.FinnedDimensions);
                double angularsGrossWeight = he.FrameData.GetFloatingFrameAngularsGrossWeight(he.FinnedDimensions);
                decimal angularsCost = he.FrameData.GetFloatingFrameAngularsCost(he.FinnedDimensions);
                //
                var benchMachinery = Machineries["ACME Cores Assembly Desk"];
                // A fixed two hours, in seconds, for completing the angulars, independent of how
                // many pieces there are.
                double tComplAnggls = 2 * 60 * 60;
                // Five minutes per piece. With 6 supports and 18 angulars this is 300*24 = 7200 s,
                // so 14400 s in total. The assembly entry charges 2 × 14400/3600 = 8 hours at the
                // bench's labour rate.
                double tAssemblyTime = 300 * (supportsCount + angularsCount);
                //
                var supportsItem = new ItemBillOfMaterials(he.FrameData.Plates, StockItemSubType.MetalSheet_SupportsForFloat, supportsCount, cost, grossWeight, supportsDim.Length, supportsDim.Height);
                stockItems.Add(supportsItem);
                // Only the cutting and bending bookings are guarded by the count. The supports
                // item is added to stockItems just above regardless, so a zero count still leaves
                // a zero-quantity line.
                if (supportsCount > 0)
                {
                    ComputeMetalSheetsCuttingManufBOM(supportsItem, supportsItem.StockItem, StockItemSubType.MetalSheet_SupportsForFloat, he.BatchCount, supportsCount);
                    ComputeMetalSheetsBendingManufBOM(supportsItem, supportsItem.StockItem, StockItemSubType.MetalSheet_SupportsForFloat, he.BatchCount, supportsCount, 4);
                }
                //
                var angularsItem = new ItemBillOfMaterials(he.FrameData.Plates, StockItemSubType.MetalSheet_AngularsForFloat, angularsCount, angularsCost, angularsGrossWeight, angularsDim.Length, angularsDim.Height);
                stockItems.Add(angularsItem);
                // Angulars need no guard because angularsCount is at least 6, so their cutting,
                // bending and punching are always booked.
                ComputeMetalSheetsCuttingManufBOM(angularsItem, angularsItem.StockItem, StockItemSubType.MetalSheet_AngularsForFloat, he.BatchCount, angularsCount);
                ComputeMetalSheetsBendingManufBOM(angularsItem, angularsItem.StockItem, StockItemSubType.MetalSheet_AngularsForFloat, he.BatchCount, angularsCount, 1);
                // Each angular is punched once every 80 mm of its length, truncated, so short
                // angulars give zero punches.
                ComputeMetalSheetsPunchingManufBOM(he.Geometry, angularsItem, he.FrameData.Plates.Thickness, angularsItem.StockItem, StockItemSubType.MetalSheet_AngularsForFloat, he.BatchCount, angularsCount, 1, (int)(angularsItem.Length!.Value / 80));
                //
                manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.Plates, benchMachinery, StockItemSubType.MetalSheet_AngularsForFloat, ManufacturingPhaseType.FrameAssembly, 1, 0, 0m, tComplAnggls + tAssemblyTime, 2m * (decimal)(tComplAnggls + tAssemblyTime) / 3600m * (decimal)benchMachinery.LaborHourlyRate));
            }
        }

        /// <summary>
        /// Adds joint material for the frame's assembly style. Only CrossedForest produces an
        /// entry; the other listed styles and any unlisted value leave all collections unchanged.
        /// </summary>
        public void ComputeFrameAssemblyMethodsManufBOM(HeatExchanger he)
        {
            // The labour entry is looked up before the switch, so the key must resolve even for
            // styles that never use it.
            var humanWorker = Machineries["ACME Labour only"];
            switch (he.FrameData.AssemblyType)
            {
                case FrameAssemblyType.Rolled:
                    {
                        break;
                    }
                case FrameAssemblyType.Gasket:
                    {
                        break;
                    }
                case FrameAssemblyType.InternalAssembly:
                    {
                        break;
                    }
                case FrameAssemblyType.CrossedForest:
                    {
                        var jointType = JointTypes["Universal Joint for sheets"];
                        // Top edge joint: two runs, each the overall depth plus two
                        // folder-and-counter-folder legs. With depth 400, TopFolderLength 20 and
                        // TopCounterFolderLength 10 this gives 2*(400+2*30) = 920.
                        double jointsLength = 2 * (he.OverallDepth + 2 * (he.FrameData.TopFolderLength + he.FrameData.TopCounterFolderLength));
                        // The bottom edge is added the same way with the bottom folder lengths.
                        // With the same numbers the total becomes 1840.
                        jointsLength += 2 * (he.OverallDepth + 2 * (he.FrameData.BottomFolderLength + he.FrameData.BottomCounterFolderLength));
                        // A fixed 900 s to close the joint, however long it is. The cost converts
                        // it to hours with Utils.HOUR_TO_SECOND and multiplies by the labour rate.
                        double tChiusuraGiuntGuarn = 900;
                        // The joint links the headers-plate sheet to the top-shoulder sheet. Both
                        // Plates and Shoulders are taken with ! and are not checked here.
                        joints.Add(new JointBillOfMaterials(he.FrameData.Plates!, StockItemSubType.MetalSheet_HeadersPlate, jointType, he.FrameData.Shoulders!, StockItemSubType.MetalSheet_TopShoulder, jointsLength, tChiusuraGiuntGuarn, (decimal)(tChiusuraGiuntGuarn / Utils.HOUR_TO_SECOND) * (decimal)humanWorker.LaborHourlyRate));
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        #endregion

        #region CORNER STIFFENERS

        /// <summary>
        /// Adds one stock line covering all corner stiffeners when any are configured. Cost is the
        /// frame data's stiffener cost plus 4 per piece, so 4 stiffeners add 16. No length or
        /// height is passed.
        /// </summary>
        public void ComputeCornersStiffenersBOM(HeatExchanger he)
        {
            if (he.FrameData.CornerStiffenersCount > 0)
            {
                var item = new ItemBillOfMaterials(he.FrameData.CornerStiffener!, StockItemSubType.MetalSheet_CornerStiffener, he.FrameData.CornerStiffenersCount, he.FrameData.GetCornerStiffenersCost() + 4 * he.FrameData.CornerStiffenersCount, he.FrameData.GetCornerStiffenersGrossWeight());
                stockItems.Add(item);
            }
        }

        /// <summary>
        /// Install time is 300 s per stiffener, doubled for every assembly type except Rolled. Four
        /// stiffeners give 1200 s when rolled and 2400 s otherwise. The cost turns those seconds
        /// into hours at the labour rate.
        /// </summary>
        public void ComputeCornersStiffenersManufBOM(HeatExchanger he)
        {
            if (he.FrameData.CornerStiffenersCount > 0)
            {
                var machinery = Machineries["ACME Labour only"];
                int tSingleOp = 300;
                double tInstallStiff = he.FrameData.CornerStiffenersCount * tSingleOp * (he.FrameData.AssemblyType == FrameAssemblyType.Rolled ? 1 : 2);
                manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CornerStiffener!, machinery, StockItemSubType.MetalSheet_CornerStiffener, ManufacturingPhaseType.FrameAssembly, he.FrameData.CornerStiffenersCount, 0, 0m, tInstallStiff, (decimal)tInstallStiff / 3600 * (decimal)machinery.LaborHourlyRate));
            }
        }

        #endregion

        #region DRIP TRAY

        /// <summary>
        /// Builds drip tray parts for the configured tray type. Nothing is added when there is no
        /// DripTray stock item, or when the type is Dvt_AndFrames or any value not listed.
        /// </summary>
        public void ComputeDripTrayBOM(HeatExchanger he)
        {
            if (he.FrameData.DripTray != null)
            {
                var humanWorker = Machineries["ACME Labour only"];
                // The bend comes from the tube data, falling back to the geometry's default bend
                // for the selected tube, so DefaultBends must hold that tube. The bend's StdHeight
                // lengthens the slats in the half and quarter level-1 trays.
                var bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
                switch (he.FrameData.DripTrayType)
                {
                    case DripTrayType.Dvt_AndFrames:
                        {
                            break;
                        }
                    case DripTrayType.FullDrip_Level3:
                        {
                            // The full tray is one sheet 20 longer than the unit and 140 deeper
                            // (10 + 130). For example, 3000 × 600 overall gives a 3020 × 740
                            // sheet.
                            Dimension dim = new(he.OverallLength + 20, he.OverallDepth + 10 + 130, 0);
                            double grossWeight = he.FrameData.GetDripTrayGrossWeight(dim.Length, dim.Height, 0, 0, 0, 0);
                            decimal cost = he.FrameData.GetDripTrayCost(dim.Length, dim.Height, 0, 0, 0, 0);

                            var itemDripTray = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, cost, grossWeight, dim.Length, dim.Height);
                            // The cutting and bending helpers are handed the item before it is
                            // added to stockItems.
                            ComputeMetalSheetsCuttingManufBOM(itemDripTray, itemDripTray.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemDripTray, itemDripTray.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 4);
                            stockItems.Add(itemDripTray);

                            // A single labour entry of 30 minutes (1800 s) covers the whole full
                            // tray.
                            manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.DripTray, humanWorker, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 0, 1, 0, 1, 1, 30 * 60, 0));
                            break;
                        }
                    // The half tray is made of four kinds of part: a bent pan, a folded sheet, a
                    // punched strip and a pair of slats. Each part gets its own cut and bend
                    // bookings.
                    case DripTrayType.HalfDrip_Level2:
                        {
                            // Assembly time is 2400 s for finned lengths up to 1500 and grows in
                            // proportion beyond that. For example, 3000 gives 4800 s.
                            var supportsTime = 2400 * Math.Max(1, he.FinnedLength / 1500);
                            var jointType = JointTypes["Universal Joint for sheets"];
                            // The bent pan spans the finned length and is 106 deeper than the unit
                            // (76 + 30).
                            Dimension dimBent = new(he.FinnedLength, he.OverallDepth + 76 + 30, 0);
                            // The folded sheet is 100 longer than the unit (20 + 90 - 10) and 54
                            // deeper (-60 + 114).
                            Dimension dimFolded = new(he.OverallLength + 20 + 90 - 10, he.OverallDepth - 60 + 114, 0);
                            // The punched strip is 150 wide and 5 shorter than the finned length.
                            Dimension dimPunch = new(he.FinnedLength - 5, 150, 0);
                            // The slats run the finned length plus the headers height and the
                            // bend's standard height, at 69 wide.
                            Dimension dimSlat = new(he.FinnedLength + he.HeadersHeight + bend.StdHeight, 69, 0);
                            //
                            double grossWeightBent = he.FrameData.GetDripTrayPartGrossWeight(dimBent);
                            double grossWeightFolded = he.FrameData.GetDripTrayPartGrossWeight(dimFolded);
                            double grossWeightPunch = he.FrameData.GetDripTrayPartGrossWeight(dimPunch);
                            // Slat weight and cost are doubled because two slats are bought,
                            // matching the quantity 2 on the slat item and the count 2 in its cut
                            // and bend bookings.
                            double grossWeightSlat = he.FrameData.GetDripTrayPartGrossWeight(dimSlat) * 2;
                            //
                            decimal costBent = he.FrameData.GetDripTrayPartCost(dimBent);
                            decimal costFolded = he.FrameData.GetDripTrayPartCost(dimFolded);
                            decimal costPunch = he.FrameData.GetDripTrayPartCost(dimPunch);
                            decimal costSlat = he.FrameData.GetDripTrayPartCost(dimSlat) * 2;
                            //
                            var itemDvtrayBent = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costBent, grossWeightBent, dimBent.Length, dimBent.Height);
                            stockItems.Add(itemDvtrayBent);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtrayBent, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            // The four parts pass different final bending values: 6 for the bent
                            // pan, 4 for the folded sheet, 2 for the strip and 2 for the slats.
                            ComputeMetalSheetsBendingManufBOM(itemDvtrayBent, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 6);
                            //
                            var itemDvtrayFlat = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costFolded, grossWeightFolded, dimFolded.Length, dimFolded.Height);
                            stockItems.Add(itemDvtrayFlat);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtrayFlat, itemDvtrayFlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemDvtrayFlat, itemDvtrayFlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 4);
                            //
                            var itemDvtraySpecial = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costPunch, grossWeightPunch, dimPunch.Length, dimPunch.Height);
                            stockItems.Add(itemDvtraySpecial);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtraySpecial, itemDvtraySpecial.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemDvtraySpecial, itemDvtraySpecial.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 2);
                            // Punching is booked once every 30 mm of finned length, truncated, so
                            // 1800 gives 60. Thickness is taken with ! and not checked.
                            ComputeMetalSheetsPunchingManufBOM(he.Geometry, itemDvtraySpecial, he.FrameData.DripTray.Thickness!, itemDvtraySpecial.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 1, (int)(he.FinnedLength / 30)); // each 30mm
                            //
                            var itemDvtraySlat = new ItemBillOfMaterials(he.FrameData.DripTray, StockItemSubType.MetalSheet_BottomTray, 2, costSlat, grossWeightSlat, dimSlat.Length, dimSlat.Height);
                            stockItems.Add(itemDvtraySlat);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtraySlat, itemDvtraySlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2);
                            ComputeMetalSheetsBendingManufBOM(itemDvtraySlat, itemDvtraySlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2, 2);
                            //
                            manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.DripTray, humanWorker, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 0, 1, 0, 1, 1, supportsTime, 0));
                            // The joint runs along both short sides of the bent pan (2 × its
                            // height) with zero time and zero cost. Both of its ends point at the
                            // bent pan's stock item.
                            joints.Add(new JointBillOfMaterials(itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, jointType, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, 2 * dimBent.Height, 0, 0));
                            break;
                        }
                    // This tray mirrors the half tray without the punched strip. The bent pan is
                    // 120 deeper, the folded sheet is 110 longer and gets 6 bends instead of 4,
                    // and the slats are 66 wide.
                    case DripTrayType.QuarterDrip_Level1:
                        {
                            var supportsTime = 2400 * Math.Max(1, he.FinnedLength / 1500);
                            var jointType = JointTypes["Universal Joint for sheets"];
                            Dimension dimBent = new(he.FinnedLength, he.OverallDepth + 120, 0);
                            Dimension dimFolded = new(he.OverallLength + 20 + 90, he.OverallDepth - 60 + 114, 0);
                            Dimension dimSlat = new(he.FinnedLength + he.HeadersHeight + bend.StdHeight, 66, 0);
                            //
                            double grossWeightBent = he.FrameData.GetDripTrayPartGrossWeight(dimBent);
                            double grossWeightFolded = he.FrameData.GetDripTrayPartGrossWeight(dimFolded);
                            double grossWeightSlat = he.FrameData.GetDripTrayPartGrossWeight(dimSlat) * 2;
                            //
                            decimal costBent = he.FrameData.GetDripTrayPartCost(dimBent);
                            decimal costFolded = he.FrameData.GetDripTrayPartCost(dimFolded);
                            decimal costSlat = he.FrameData.GetDripTrayPartCost(dimSlat) * 2;
                            //
                            var itemDvtrayBent = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costBent, grossWeightBent, dimBent.Length, dimBent.Height);
                            stockItems.Add(itemDvtrayBent);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtrayBent, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemDvtrayBent, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 6);
                            //
                            var itemDvtrayFlat = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costFolded, grossWeightFolded, dimFolded.Length, dimFolded.Height);
                            stockItems.Add(itemDvtrayFlat);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtrayFlat, itemDvtrayFlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemDvtrayFlat, itemDvtrayFlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 6);
                            //
                            var itemDvtraySlat = new ItemBillOfMaterials(he.FrameData.DripTray, StockItemSubType.MetalSheet_BottomTray, 2, costSlat, grossWeightSlat, dimSlat.Length, dimSlat.Height);
                            stockItems.Add(itemDvtraySlat);
                            ComputeMetalSheetsCuttingManufBOM(itemDvtraySlat, itemDvtraySlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2);
                            ComputeMetalSheetsBendingManufBOM(itemDvtraySlat, itemDvtraySlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2, 2);
                            //
                            manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.DripTray, humanWorker, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 0, 1, 0, 1, 1, supportsTime, 0));
                            joints.Add(new JointBillOfMaterials(itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, jointType, itemDvtrayBent.StockItem, StockItemSubType.MetalSheet_BottomTray, 2 * dimBent.Height, 0, 0));
                            break;
                        }
                    // This tray is built from an accordion of small bent pieces plus two short
                    // slats, two long slats and one guide, and adds no joint entry. Unlike the
                    // other variants, it does not use the bend height.
                    case DripTrayType.QuarterDrip_Level2:
                        {
                            // Each accordion piece spans the finned height plus 10, by 165. The
                            // slats and the guide add the top and bottom folder lengths to their
                            // run.
                            Dimension dimBent = new(he.FinnedHeight + 10, 165, 0);
                            Dimension dimSmallSlat = new(he.FinnedHeight + he.FrameData.BottomFolderLength + he.FrameData.TopFolderLength, 210, 0);
                            Dimension dimLargerSlat = new(he.FinnedLength + he.FrameData.BottomFolderLength + he.FrameData.TopFolderLength, 210, 0);
                            Dimension dimGuide = new(he.FinnedLength + he.FrameData.BottomFolderLength + he.FrameData.TopFolderLength, 190, 0);
                            //
                            var supportsTime = 2400 * Math.Max(1, he.FinnedLength / 1500);
                            // One accordion piece per 60 mm of finned length, so 1800 gives 30
                            // pieces. The accordion's weight and cost below are multiplied by this
                            // count.
                            int qtyDvtrayBent = (int)Math.Ceiling(he.FinnedLength / 60);
                            // 
                            double grossWeightBent = he.FrameData.GetDripTrayPartGrossWeight(dimBent) * qtyDvtrayBent;
                            double grossWeightSmallSlat = he.FrameData.GetDripTrayPartGrossWeight(dimSmallSlat) * 2;
                            double grossWeightLargerSlat = he.FrameData.GetDripTrayPartGrossWeight(dimLargerSlat) * 2;
                            double grossWeightGuides = he.FrameData.GetDripTrayPartGrossWeight(dimGuide);
                            //
                            decimal costAccordion = he.FrameData.GetDripTrayPartCost(dimBent) * qtyDvtrayBent;
                            decimal costSmallSlat = he.FrameData.GetDripTrayPartCost(dimSmallSlat) * 2;
                            decimal costLargeSlat = he.FrameData.GetDripTrayPartCost(dimLargerSlat) * 2;
                            decimal costGuides = he.FrameData.GetDripTrayPartCost(dimGuide);
                            //
                            var itemAccordionBent = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, qtyDvtrayBent, costAccordion, grossWeightBent, dimBent.Length, dimBent.Height);
                            ComputeMetalSheetsCuttingManufBOM(itemAccordionBent, itemAccordionBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, qtyDvtrayBent);
                            ComputeMetalSheetsBendingManufBOM(itemAccordionBent, itemAccordionBent.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, qtyDvtrayBent, 1);
                            //
                            var itemSmallSlat = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 2, costSmallSlat, grossWeightSmallSlat, dimSmallSlat.Length, dimSmallSlat.Height);
                            ComputeMetalSheetsCuttingManufBOM(itemSmallSlat, itemSmallSlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2);
                            ComputeMetalSheetsBendingManufBOM(itemSmallSlat, itemSmallSlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2, 1);
                            //
                            var itemLargerSlat = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 2, costLargeSlat, grossWeightLargerSlat, dimLargerSlat.Length, dimLargerSlat.Height);
                            ComputeMetalSheetsCuttingManufBOM(itemLargerSlat, itemLargerSlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2);
                            ComputeMetalSheetsBendingManufBOM(itemLargerSlat, itemLargerSlat.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 2, 1);
                            //
                            var itemGuide = new ItemBillOfMaterials(he.FrameData.DripTray!, StockItemSubType.MetalSheet_BottomTray, 1, costGuides, grossWeightGuides, dimGuide.Length, dimGuide.Height);
                            ComputeMetalSheetsCuttingManufBOM(itemGuide, itemGuide.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1);
                            ComputeMetalSheetsBendingManufBOM(itemGuide, itemGuide.StockItem, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 1, 2);
                            //
                            stockItems.Add(itemAccordionBent);
                            stockItems.Add(itemSmallSlat);
                            stockItems.Add(itemLargerSlat);
                            stockItems.Add(itemGuide);
                            //
                            manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.DripTray, humanWorker, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 0, qtyDvtrayBent, 0.0, 1, 1, 0, 180));
                            manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.DripTray, humanWorker, StockItemSubType.MetalSheet_BottomTray, he.BatchCount, 0, 1, 0.0, 1, 1, supportsTime, 0));
                            break;
                        }
                }
            }
        }

        #endregion

        #region DROP ELIMINATOR

        /// <summary>
        /// Adds drop eliminator parts and work. Nothing happens when Type is None or no eliminator
        /// is chosen. The section and blade counts are computed once from the finned size and
        /// shared by every branch.
        /// </summary>
        public void ComputeDropEliminatorBOM(HeatExchanger he)
        {
            StockDropEliminator? eliminator = he.DropEliminatorData.DropEliminator;
            if (he.DropEliminatorData.Type != DropEliminatorType.None && eliminator != null)
            {
                var humanWorker = Machineries["ACME Labour only"];
                StockMetalSheet? frameSheetMetal = he.DropEliminatorData.Frame;
                //
                int verticalSections = eliminator.GetVerticalSections(he.FinnedHeight);
                int horizontalSections = eliminator.GetHorizontalSections(he.FinnedLength);
                int bladesCount = eliminator.GetBladesCount(he.FinnedLength, verticalSections);
                int totalSections = eliminator.GetTotalSectionsCount(he.FinnedLength, he.FinnedHeight);

                switch (he.DropEliminatorData.Type)
                {
                    case DropEliminatorType.Standard:
                    case DropEliminatorType.V:
                        {
                            // A stocked eliminator is built here from blades, optional combs and
                            // frame pieces. Otherwise it is bought as one priced unit.
                            if (eliminator.IsOnStock)
                            {
                                double single_op_time;
                                if (he.DropEliminatorData.Type == DropEliminatorType.Standard)
                                {
                                    // Standard costs 80 minutes per section, plus 30 s per blade
                                    // when there is a comb. With 40 blades and 2 sections that is
                                    // 1200 + 9600 = 10800 s, or 9600 s without a comb. V uses 30
                                    // minutes per section instead.
                                    single_op_time = eliminator.Comb != null ? bladesCount * 30 + totalSections * 80 * 60 : totalSections * 80 * 60;
                                }
                                else
                                {
                                    single_op_time = eliminator.Comb != null ? bladesCount * 30 + totalSections * 30 * 60 : totalSections * 30 * 60;
                                }

                                // Combs, and the saw work that cuts the blades, are booked only
                                // when the eliminator has a comb.
                                if (eliminator.Comb != null)
                                {
                                    stockItems.Add(GetDropEliminatorCombsBOM(he.DropEliminatorData, he.FinnedLength, he.FinnedHeight));
                                    manufacturing.Add(GetDropEliminatorBladesCuttingBOM(he, bladesCount));
                                }
                                //
                                Dimension dimFramePart = he.DropEliminatorData.GetFrameSectionPartDimensions(he.FinnedHeight, verticalSections);
                                // Vertical frame pieces are sized from the finned height split
                                // across the vertical sections, with two pieces per section.
                                // Quantity, weight and cost therefore all scale by
                                // totalSections*2; for example, 3 sections give 6 pieces.
                                double grossWeightFramePart = he.DropEliminatorData.GetFrameSectionPartGrossWeight(he.FinnedHeight, verticalSections) * totalSections * 2;
                                decimal costFramePart = he.DropEliminatorData.GetFrameSectionPartCost(he.FinnedHeight, verticalSections) * totalSections * 2;
                                // The item receives frameSheetMetal as it is, while the cutting
                                // and bending calls take it with !, so a Frame sheet is expected
                                // in this branch.
                                var itemFramePartVertSections = new ItemBillOfMaterials(frameSheetMetal, StockItemSubType.MetalSheet_EliminatorFrame, totalSections * 2, costFramePart, grossWeightFramePart, dimFramePart.Length, dimFramePart.Height);
                                ComputeMetalSheetsCuttingManufBOM(itemFramePartVertSections, frameSheetMetal!, StockItemSubType.MetalSheet_EliminatorFrame, he.BatchCount, totalSections * 2);
                                ComputeMetalSheetsBendingManufBOM(itemFramePartVertSections, frameSheetMetal!, StockItemSubType.MetalSheet_EliminatorFrame, he.BatchCount, totalSections * 2, 2);
                                //
                                Dimension dimFrameSectPart = he.DropEliminatorData.GetFrameSectionPartDimensions(he.FinnedLength, horizontalSections);
                                double grossWeightFrameSectPart = he.DropEliminatorData.GetFrameSectionPartWeight(he.FinnedLength, horizontalSections) * totalSections * 2;
                                decimal costFrameSectPart = he.DropEliminatorData.GetFrameSectionPartCost(he.FinnedLength, horizontalSections) * totalSections * 2;
                                var itemFramePartHorSections = new ItemBillOfMaterials(frameSheetMetal, StockItemSubType.MetalSheet_EliminatorFrame, totalSections * 2, costFrameSectPart, grossWeightFrameSectPart, dimFrameSectPart.Length, dimFrameSectPart.Height);
                                ComputeMetalSheetsCuttingManufBOM(itemFramePartHorSections, frameSheetMetal!, StockItemSubType.MetalSheet_EliminatorFrame, he.BatchCount, totalSections * 2);
                                ComputeMetalSheetsBendingManufBOM(itemFramePartHorSections, frameSheetMetal!, StockItemSubType.MetalSheet_EliminatorFrame, he.BatchCount, totalSections * 2, 2);
                                // Punching is booked once every 30 mm of the horizontal piece's
                                // length, truncated, so a 900 mm piece gives 30. The count passed
                                // here is totalSections rather than the item's totalSections*2.
                                ComputeMetalSheetsPunchingManufBOM(he.Geometry, itemFramePartHorSections, frameSheetMetal!.Thickness!, itemFramePartHorSections.StockItem, StockItemSubType.MetalSheet_EliminatorFrame, he.BatchCount, totalSections, 1, (int)(dimFrameSectPart.Length / 30)); // every 30mm
                                //
                                manufacturing.Add(new ManufacturingBillOfMaterials(eliminator, humanWorker, StockItemSubType.Undefined, he.BatchCount, 0, 1, 0, 1, 1, single_op_time, 0));
                                stockItems.Add(GetDropEliminatorBladesBOM(he.DropEliminatorData, he.FinnedLength, he.FinnedHeight));
                                stockItems.Add(itemFramePartVertSections);
                                stockItems.Add(itemFramePartHorSections);
                            }
                            else
                            {
                                // A bought eliminator gets a single stock line with quantity 1,
                                // priced and weighed by the eliminator data for the finned size,
                                // and no manufacturing entry.
                                decimal cost2 = he.DropEliminatorData.GetCost(he.FinnedLength, he.FinnedHeight);
                                stockItems.Add(new ItemBillOfMaterials(eliminator, StockItemSubType.Undefined, 1, cost2, he.DropEliminatorData.GetWeight(he.FinnedLength, he.FinnedHeight)));
                            }
                            break;
                        }
                    // DoublePaddle ignores IsOnStock and has no frame pieces. It always uses 30
                    // minutes per section, plus 30 s per blade when there is a comb.
                    case DropEliminatorType.DoublePaddle:
                        {
                            double single_op_time = eliminator.Comb != null ? bladesCount * 30 + totalSections * 30 * 60 : totalSections * 30 * 60;
                            if (eliminator.Comb != null)
                            {
                                stockItems.Add(GetDropEliminatorCombsBOM(he.DropEliminatorData, he.FinnedLength, he.FinnedHeight));
                                manufacturing.Add(GetDropEliminatorBladesCuttingBOM(he, bladesCount));
                            }
                            manufacturing.Add(new ManufacturingBillOfMaterials(eliminator, humanWorker, StockItemSubType.Undefined, he.BatchCount, 0, 1, 0, 1, 1, single_op_time, 0));
                            stockItems.Add(GetDropEliminatorBladesBOM(he.DropEliminatorData, he.FinnedLength, he.FinnedHeight));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds one stock line for all blades. It recomputes the vertical sections and blade
        /// count the same way ComputeDropEliminatorBOM does, so both agree for the same finned
        /// size. The blade length is recorded as the finned height, with height 0.
        /// </summary>
        public ItemBillOfMaterials GetDropEliminatorBladesBOM(DropEliminatorData dropElimData, double finnedLength, double finnedHeight)
        {
            var verticalSections = dropElimData.DropEliminator.GetVerticalSections(finnedHeight);
            var bladesCount = dropElimData.DropEliminator.GetBladesCount(finnedLength, verticalSections);

            double bladesGrossWeight = dropElimData.GetBladesWeight(finnedLength, finnedHeight);
            decimal bladesCost = dropElimData.GetBladesCost(finnedLength, finnedHeight);

            return new ItemBillOfMaterials(dropElimData.DropEliminator, StockItemSubType.Undefined, bladesCount, bladesCost, bladesGrossWeight, finnedHeight, 0);
        }

        /// <summary>
        /// Builds one stock line for all combs, with count, cost and weight from the eliminator
        /// data. Comb is taken with !, and every caller shown checks Comb for null before calling.
        /// </summary>
        public ItemBillOfMaterials GetDropEliminatorCombsBOM(DropEliminatorData dropElimData, double finnedLength, double finnedHeight)
        {
            int combsCount = dropElimData.GetCombsCount(finnedLength, finnedHeight);
            decimal combsCost = dropElimData.GetCombsCost(finnedLength, finnedHeight);
            double combsGrossWeight = dropElimData.GetCombsWeight(finnedLength, finnedHeight);

            return new ItemBillOfMaterials(dropElimData.DropEliminator.Comb!, StockItemSubType.Undefined, combsCount, combsCost, combsGrossWeight);
        }

        /// <summary>
        /// Builds the saw cutting entry. The blades are divided across the saw's concurrent
        /// operations, so 40 blades on a saw running 4 at once give 10. The final timing value is
        /// 60*2 = 120.
        /// </summary>
        public ManufacturingBillOfMaterials GetDropEliminatorBladesCuttingBOM(HeatExchanger he, int bladesCount)
        {
            var humanWorker = Machineries["ACME Elimin Blades Saw"];
            return new ManufacturingBillOfMaterials(he.DropEliminatorData.DropEliminator!, humanWorker, StockItemSubType.Undefined, he.BatchCount, bladesCount / humanWorker.ConcurrentOperationsCount, bladesCount, 0, humanWorker.ConcurrentOperationsCount, 1, 0, 60 * 2);
        }

        #endregion

        #region DEFROST RESISTORS

        /// <summary>
        /// Adds the resistors stock line when resistors are present. Weight and cost depend on the
        /// finned length, the quantity is QuantityToBuy, and each length is the finned length plus
        /// 10.
        /// </summary>
        public void ComputeDefrostResistorsBOM(HeatExchanger he)
        {
            if (he.DefrostResistorsData.HasResistors)
            {
                double defrostGrossWeight = he.DefrostResistorsData.GetWeight(he.FinnedLength);
                decimal defrostCost = he.DefrostResistorsData.GetCost(he.FinnedLength);
                int boughtQty = he.DefrostResistorsData.QuantityToBuy;
                var itemBOM = new ItemBillOfMaterials(he.DefrostResistorsData.DefrostResistor, StockItemSubType.Undefined, boughtQty, defrostCost, defrostGrossWeight, he.FinnedLength + 10);
                stockItems.Add(itemBOM);
            }
        }

        /// <summary>
        /// Setup takes 240 s plus 1 s per 10 mm of finned length, for each resistor. For example,
        /// 2000 mm and 3 resistors give (240+200)*3 = 1320 s.
        /// </summary>
        public void ComputeDefrostResistorsManufBOM(HeatExchanger he)
        {
            if (he.DefrostResistorsData.HasResistors)
            {
                var humanWorker = Machineries["ACME Labour only"];
                double tDefrostSetup = (240 + he.FinnedLength / 10.0) * he.DefrostResistorsData.ResistorsCount;
                manufacturing.Add(new ManufacturingBillOfMaterials(he.DefrostResistorsData.DefrostResistor, humanWorker, StockItemSubType.Undefined, he.BatchCount, 0, he.DefrostResistors.Count, 0, humanWorker.ConcurrentOperationsCount, 1, 0, tDefrostSetup));
            }
        }

        #endregion
    }
}
