/*
 * Builds the bill of materials for a HeatExchanger's cover boxes, tubes, metallic and polymeric
 * coatings, and headers. Each Compute method reads the exchanger, derives counts, lengths, costs
 * and weights, and appends entries to the shared stockItems, manufacturing and joints collections;
 * ComputeFillerBOM adds filler entries for welded or brazed joints. None of these methods clears
 * those collections, so calling one twice appends its entries twice. Machines, joint types and
 * generic items are looked up by name or key. ComputeTubesBOM and ComputeTubesManufBOM each make
 * the same hairpin-or-straight decision, and the material entries and the operation entries depend
 * on them agreeing.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using Newtonsoft.Json;

using AlvaNix;
using Renneren;

using SkiaSharp;
using System.Drawing;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        #region COVER
        /// <summary>
        /// Adds two sheet-metal cover boxes to the stock items, one on the headers side and one on
        /// the bends side, each with its own cutting and bending operations. It then adds extra
        /// labour, and for PedFitted also joints and filler, according to CoverBoxType.
        /// </summary>
        public void ComputeCoverBoxesBOM(HeatExchanger he)
        {
            // Both guards return before anything is added. A type other than None still needs a
            // CoverBox sheet item, because every entry below is built from it.
            if (he.FrameData.CoverBoxType == CoverBoxType.None) return;
            if (he.FrameData.CoverBox == null) return;

            // Every manual welding, flanging or folding operation in the switch below is charged
            // to this one machinery entry.
            BaseMachinery labour = Machineries["ACME Labour only"];

            // An explicit bend on TubesData wins; otherwise the geometry's default bend for the
            // selected tube is used. Only the bends-side box takes the bend and HasOppositeHeaders
            // into its dimensions, weight and cost.
            StockBend bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
            Dimension headersLD = he.FrameData.GetHeadersCoverBoxDimensions(he.OverallDepth, he.FinnedHeight, he.QuoteD);
            Dimension bendsLD = he.FrameData.GetBendsCoverBoxDimensions(he.OverallDepth, he.FinnedHeight, he.QuoteD, he.WorkingPosition.HasOppositeHeaders, bend);

            // Weights and costs come from the same FrameData rules and the same inputs as the
            // dimensions above, so all three stay consistent for each box.
            double headersWeight = he.FrameData.GetHeadersCoverBoxGrossWeight(he.OverallDepth, he.FinnedHeight, he.QuoteD);
            double bendsWeight = he.FrameData.GetBendsCoverBoxGrossWeight(he.OverallDepth, he.FinnedHeight, he.QuoteD, he.WorkingPosition.HasOppositeHeaders, bend);

            decimal headersCost = he.FrameData.GetHeadersCoverBoxCost(he.OverallDepth, he.FinnedHeight, he.QuoteD);
            decimal bendsCost = he.FrameData.GetBendsCoverBoxCost(he.OverallDepth, he.FinnedHeight, he.QuoteD, he.WorkingPosition.HasOppositeHeaders, bend);

            // Each box is a single item with quantity 1. Its length and height come from the
            // Dimension computed for that side, and its cost and weight from the values above.
            ItemBillOfMaterials hcoverBomItem = new ItemBillOfMaterials(
                he.FrameData.CoverBox, StockItemSubType.MetalSheet_HeadersCoverBox, 1,
                headersCost, headersWeight, headersLD.Length, headersLD.Height, null);

            // Cutting comes first and bending second for each box, both scaled by BatchCount. The
            // same pattern is repeated for the bends box below.
            ComputeMetalSheetsCuttingManufBOM(hcoverBomItem, hcoverBomItem.StockItem, StockItemSubType.MetalSheet_HeadersCoverBox, he.BatchCount, 1);
            ComputeMetalSheetsBendingManufBOM(hcoverBomItem, hcoverBomItem.StockItem, StockItemSubType.MetalSheet_HeadersCoverBox, he.BatchCount, 1, 6);

            ItemBillOfMaterials bcoverBomItem = new ItemBillOfMaterials(
                he.FrameData.CoverBox, StockItemSubType.MetalSheet_BendsCoverBox, 1,
                bendsCost, bendsWeight, bendsLD.Length, bendsLD.Height, null);

            ComputeMetalSheetsCuttingManufBOM(bcoverBomItem, bcoverBomItem.StockItem, StockItemSubType.MetalSheet_BendsCoverBox, he.BatchCount, 1);
            ComputeMetalSheetsBendingManufBOM(bcoverBomItem, bcoverBomItem.StockItem, StockItemSubType.MetalSheet_BendsCoverBox, he.BatchCount, 1, 6);


            // Both boxes are added whatever the CoverBoxType, so the switch only adds work on top
            // of the cutting and bending.
            stockItems.Add(hcoverBomItem);
            stockItems.Add(bcoverBomItem);

            // Each case adds one labour entry per box, with the same time for both boxes. Only
            // PedFitted also records joints and filler.
            switch (he.FrameData.CoverBoxType)
            {
                //only when plates are present
                case CoverBoxType.PedFitted:
                    // The joint type is looked up by name. Its ThicknessForRun sets how many
                    // passes the weld length below is multiplied by.
                    Joint joint = JointTypes["Universal Joint for sheets"];
                    // The time grows with FinnedHeight in steps of 1000 and never drops below
                    // 2400. For example, FinnedHeight 3000 gives 2400 × 3 = 7200, and any height
                    // up to 1000 gives 2400.
                    double labourTime = 2400/*time to weld bend sheet plate*/ * Math.Max(1, he.FinnedHeight / 1000);
                    // Length plus height of the headers box is multiplied by the pass count
                    // ceil(Thickness / ThicknessForRun), which is at least 1. For example, 800 +
                    // 1200 with thickness 1.5 and run 1 gives 2000 × 2 = 4000. Both joints below
                    // reuse this headers-side figure.
                    double jointLength = (headersLD.Length + headersLD.Height) *
                        Math.Max(1, Math.Ceiling((he.FrameData.CoverBox.Thickness) / joint.ThicknessForRun/*welding passes*/));
                    //weld bends sheet to plate
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_BendsCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        labourTime, 0/*setup time*/));
                    //weld headers sheet to plate
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_HeadersCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        labourTime, 0/*setup time*/));
                    //fillers
                    ComputeFillerBOM(jointLength / Math.PI, he.FrameData.CoverBox.Thickness, joint, 2);

                    // The filler call above passes jointLength / π in the slot that other calls
                    // fill with an outside diameter, so π times that argument equals jointLength;
                    // its count 2 stands for the two sheets. This joint pairs the bends box with
                    // the bends plate, and the next pairs the headers box with the headers plate.
                    joints.Add(new JointBillOfMaterials(bcoverBomItem.StockItem, StockItemSubType.MetalSheet_BendsCoverBox,
                        joint, he.FrameData.Plates, StockItemSubType.MetalSheet_BendsPlate, jointLength, 0, 0));

                    joints.Add(new JointBillOfMaterials(hcoverBomItem.StockItem, StockItemSubType.MetalSheet_HeadersCoverBox,
                        joint, he.FrameData.Plates, StockItemSubType.MetalSheet_HeadersPlate, jointLength, 0, 0));
                    break;
                //only when plates are present

                case CoverBoxType.PedFlanged:
                    // The fixed 1200 is increased by 2 × (Length + Height) / 5 of the headers box,
                    // with at least 1 added. For example, 800 and 1200 give 1200 + 800 = 2000.
                    double flangingTime = 1200/*time to flange the cover sheet to stit the plate*/
                        + Math.Max(1, 2 * (headersLD.Length + headersLD.Height) / 5);/*average welding linear speed*/
                    //flange/press cover boxes sheets to plates
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_BendsCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        flangingTime, 0/*setup time*/));
                    // The same flanging time is charged for the headers box. This case records no
                    // joints or filler.
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_HeadersCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        flangingTime, 0/*setup time*/));
                    break;
                //only when plates are present

                case CoverBoxType.Compact:
                    // The time grows with FinnedHeight in steps of 1500 and has a floor of 1200.
                    // For example, FinnedHeight 3000 gives 1200 × 2 = 2400.
                    double marginTime = 1200/*time to fold the cover sheet margins*/*Math.Max(1, he.FinnedHeight / 1500);
                        //fold cover boxes sheets
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_BendsCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        marginTime, 0/*setup time*/));
                    // Both boxes are charged the same folding time. As with flanging, no joints or
                    // filler are recorded.
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.FrameData.CoverBox,
                        labour, StockItemSubType.MetalSheet_HeadersCoverBox, he.BatchCount, 0, 1, 0, 1, 1,
                        marginTime, 0/*setup time*/));
                    break;
                // Any other cover type leaves only the cutting and bending entries added above.
                default:
                    break;
            }
        }

        #endregion

        #region TUBES
        /// <summary>
        /// Chooses between hairpins and straight tubes, adds one tube stock item with its count and
        /// total length, then adds joints for bends, capillary couplings and legs. Filler is added
        /// for the bend and leg joints only.
        /// </summary>
        public void ComputeTubesBOM(HeatExchanger he)
        {
            //tubes  
            StockItemSubType type;
            // These short locals feed the hairpin rule in the same order as the call in
            // ComputeTubesManufBOM. Change both calls together, or the material list and the
            // machining entries will describe different tubes.
            var g = he.Geometry.Code;
            var tm = he.TubesData.Tube.MaterialType;
            var fm = he.FinsData.HasBareTubes ? MaterialType.Undefined : he.FinsData.Fin.MaterialType;
            var c = he.NormsData.PedClassification.Category;
            var l = he.NormsData.GoverningLaws;
            var ct = he.Type.Code;
            var finnedLength = he.FinnedLength;
            var ttk = he.TubesData.Tube.Thickness;
            var tpr = he.TubesPerRowCount;
            var rc = he.RowsCount;
            var flc = he.GetFedLinesCount();

            bool hairpins = TubeRules.AreHairpinsSupportedEverywhere(g, tm, ttk, l, c, fm, finnedLength, tpr, he.CircuitsCount, false, rc, flc, ct);

            // Sums FedCircuitsCount over all gas circuits; with no gas circuits both this and the
            // coupling joints below are zero.
            int couplingsCount = he.GasCircuitsData.Sum(v => v.FedCircuitsCount);
            // This is the same leg rule that ComputeHeadersBOM uses to share legs out among
            // headers.
            int legsCount = TubeRules.GetLegsCount(he.CircuitsCount, couplingsCount);

            // The rule's result is doubled. Because it is given the hairpin flag and
            // HasOppositeHeaders, it can return 0, and in that case no bend joints are added.
            int bendsCount = 2 * TubeRules.GetBendsCount(he.TubesPerRowCount * he.RowsCount, he.CircuitsCount, hairpins, he.WorkingPosition.HasOppositeHeaders);

            bool hl = he.HasLegs;
            // This is the same bend selection as for the cover boxes, and here it supplies the
            // hairpin straight length and the bend joint partner.
            StockBend bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];

            int tubesCount; double tubesLength;
            if (hairpins)
            {
                type = StockItemSubType.Tube_Hairpin;
                // One hairpin takes the place of two straight tubes, and an odd total is rounded
                // down. For example, 25 tubes give 12 hairpins.
                tubesCount = (int)Math.Floor(he.TubesPerRowCount * he.RowsCount / 2.0);
                // The straight length of each hairpin depends on the plate thickness and the bend
                // size as well as FinnedLength, geometry and the tube and fin materials.
                tubesLength = TubeRules.GetHairpinsStraightLength(he.FrameData.Plates.Thickness, bend.Size, he.FinnedLength, g, tm, fm);
            }
            else
            {
                type = StockItemSubType.Tube_Straight;
                // Straight tubes are counted one per tube position, and each has the effective
                // length derived from FinnedLength.
                tubesCount = he.TubesPerRowCount * he.RowsCount;
                tubesLength = he.TubesData.GetTubesEffectiveLength(he.FinnedLength);
            }

            // Without legs, each tube is lengthened by HeadersHeight minus the tube's ExtraLength.
            // When the tubes per circuit come to less than 1.5, it is lengthened by the same
            // amount a second time. For example, 4 rows × 6 tubes over 24 circuits gives 1, so
            // both additions apply.
            if (!hl)
            {
                tubesLength += he.HeadersHeight -
                    he.TubesData.Tube.ExtraLength;
                if((he.RowsCount * he.TubesPerRowCount / he.CircuitsCount) < 1.5)
                    tubesLength += he.HeadersHeight -
                    he.TubesData.Tube.ExtraLength;
            }

            //add in stock items
            double grossWeight = he.TubesData.GetTubesGrossWeight(tubesCount, tubesLength);
            // Cost and gross weight come from the tube count and the per-tube length. The stock
            // entry records the total length, tubesLength × tubesCount.
            decimal cost = he.TubesData.GetTubesCost(tubesCount, tubesLength);
            stockItems.Add(new ItemBillOfMaterials(he.TubesData.Tube, type, tubesCount, cost, grossWeight, tubesLength * tubesCount, null, null));

            //bend joints - only if hairpins
            if (bendsCount > 0)
            {
                // There is one filler and one joint per bend, sized by the tube's OD and
                // thickness. The joint links the tube subtype (hairpin or straight) to the bend
                // item.
                ComputeFillerBOM(he.TubesData.Tube.OD, he.TubesData.Tube.Thickness, he.TubesData.BendTubeJoint, bendsCount);
                joints.Add(new JointBillOfMaterials(he.TubesData.Tube, type, he.TubesData.BendTubeJoint, bend, 
                    StockItemSubType.Undefined, bendsCount, 0, decimal.Zero));
            }
            //coupling joints
            if (couplingsCount > 0)
            {
                // No filler is computed for capillary sockets. The tube subtype is put on the
                // socket side of the joint, and the tube side is Undefined.
                joints.Add(new JointBillOfMaterials(he.TubesData.Tube, StockItemSubType.Undefined, he.TubesData.CapillarSocketTubeJoint,
                    he.TubesData.CapillarSocket, type, couplingsCount, 0, decimal.Zero));
            }
            //legs X joints - only if legs are present
            if (legsCount > 0 && hl)
            {
                // Leg joints need both a positive leg count and HasLegs. The filler uses the
                // tube's OD and thickness, not the leg's.
                ComputeFillerBOM(he.TubesData.Tube.OD, he.TubesData.Tube.Thickness, he.TubesData.LegTubeJoint, legsCount);
                joints.Add(new JointBillOfMaterials(he.TubesData.Tube, type, he.TubesData.LegTubeJoint,
                    he.TubesData.Leg, StockItemSubType.Undefined, legsCount, 0, decimal.Zero));
            }
        }

        /// <summary>
        /// Adds the machining steps for the tubes: cutting or hairpin making, bending, expanding
        /// and spot facing. Each machine is chosen from the hairpin decision, whether the tube
        /// stock is a coil, and whether the automatic machines report capabilities for this tube.
        /// </summary>
        public void ComputeTubesManufBOM(HeatExchanger he)
        {
            StockTube tube = he.TubesData.Tube;

            GeometryType g = he.Geometry.Code;
            MaterialType tm = tube.MaterialType;
            MaterialType fm = he.FinsData.HasBareTubes ? MaterialType.Undefined : he.FinsData.Fin.MaterialType;
            PedCategory c = he.NormsData.PedClassification.Category;
            GoverningLaws l = he.NormsData.GoverningLaws;
            HeatExchangerCode ct = he.Type.Code;

            var ttk = tube.Thickness;
            var tpr = he.TubesPerRowCount;
            var rc = he.RowsCount;
            int flc = he.GetFedLinesCount();
            bool coil = tube.IsCoil;

            // This must match the decision in ComputeTubesBOM. Otherwise the cut and bent items
            // will not match the stock tubes.
            bool hairpins = TubeRules.AreHairpinsSupportedEverywhere(g, tm, ttk, l, c, fm, he.FinnedLength, tpr, he.CircuitsCount, false, rc, flc, ct);

            //cutters
            BaseMachinery autoTubeCutter = Machineries["ACME Auto Tube Cutter"];
            // These casts throw InvalidCastException if the named entry is not of the expected
            // machine type.
            HairpinsMaker hairpinMaker = (HairpinsMaker)Machineries["ACME Hairpins Maker"];
            HairpinsMaker hairpinMakeCut = (HairpinsMaker)Machineries["ACME Hairpins Make&Cut"];
            BaseMachinery manualTubeCutter = Machineries["ACME Manual Tubes Cutter"];
            BaseMachinery tpSpots = Machineries["ACME Tubes Spot Facing"];
            TubeExpander tubeExpander = (TubeExpander)Machineries["ACME Manual Tube Expander"];
            TubeExpander autoTubeExpander = (TubeExpander)Machineries["ACME Auto Tube Expander"];

            // The length checked for auto expansion is (FinnedLength + 2 × ExtraLength) ×
            // Shortening. A null result means the auto expander cannot take this tube, and the
            // manual expander is used below.
            var tubeExpanderCapabilities = autoTubeExpander.GetCapabilities(he.Geometry, tube.Material, tube.Thickness, (he.FinnedLength + 2*tube.ExtraLength) * tube.Shortening);
            var hairpinMakerCapabilites = hairpinMaker.GetCapabilities(he.Geometry, tube, he.NormsData.PedClassification.Category, he.NormsData.GoverningLaws);
            var hairpinMakeCutCapabilites = hairpinMakeCut.GetCapabilities(he.Geometry, tube, he.NormsData.PedClassification.Category, he.NormsData.GoverningLaws);
            // Auto cutting needs the make-and-cut machine both to return capabilities for this
            // geometry, tube and norms, and to report IsAutoCutting.
            bool useAutoCut = (hairpinMakeCutCapabilites != null) && (hairpinMakeCutCapabilites.IsAutoCutting);
            bool useAutoExpander = tubeExpanderCapabilities != null;
            int opsDivisor = 1;//3-cut1k-10h;3a-cut4k-9h;1-cut2k-10h;1a-cut8k-9h
            // opsDivisor starts at 1 and is reassigned by each cutting branch. The value left
            // after cutting is also passed to the hairpin bending entry.
            int tubesCount; int opsCount;

            //hairpins and straight cuttings
            if (hairpins)
            {
                // Here an odd tube count rounds up, so 25 tubes give 13 hairpins.
                tubesCount = (int)Math.Ceiling(he.TubesPerRowCount * he.RowsCount / 2.0);
                var bend = he.TubesData.Bend ?? he.Geometry.DefaultBends[he.TubesData.Tube];
                double tubesHairpinsLength = TubeRules.GetHairpinsStraightLength(he.FrameData.Plates.Thickness, bend.Size, he.FinnedLength, g, tm, fm);

                // On the auto-cut path a single entry covers both making and cutting the hairpins,
                // so no separate bending entry is added.
                if (useAutoCut)
                {
                    double hairpinGenericTime = 6;//sec
                    //cuts hairpins using hairpin maker + chamferer
                    manufacturing.Add(new ManufacturingBillOfMaterials(tube, hairpinMakeCut,
                        StockItemSubType.Tube_Hairpin, he.BatchCount, 1, tubesCount, tubesHairpinsLength,
                        hairpinMakeCutCapabilites.ConcurrentHairpinsCount, opsDivisor,
                        0/*save draws*/, hairpinGenericTime));
                }
                else
                {
                    // Coil stock is cut on the auto cutter. Its draw time is derived from metres
                    // of tube: for example, 100 hairpins of 3000 mm give 300 m, 300 / 350 ≈ 0.857
                    // draws, and 0.857 × 1200 s ≈ 1029 s passed as saveDraws.
                    if (coil)
                    {
                        double cutterGenericTime = 6;//sec
                        if (he.TubesData.Tube.MaterialGroup == MaterialGroupType.Bronze
                            || he.TubesData.Tube.MaterialGroup == MaterialGroupType.Copper
                            || he.TubesData.Tube.MaterialGroup == MaterialGroupType.Nickel)
                        {
                            // Bronze, copper and nickel groups take three times the generic
                            // cutting time, which is 18 s instead of 6.
                            cutterGenericTime *= 3;
                        }

                        double negotiableOpsCount = (tubesHairpinsLength / 1000) * tubesCount;//m
                        double drawSpeed = 350;//m/h

                        double drawsCount = (negotiableOpsCount / drawSpeed);
                        double drawTime = 60 * 20;//20 minutes
                        var saveDraws = drawsCount * drawTime;

                        // In this branch opsDivisor is forced to 1 and is passed in two argument
                        // slots.
                        opsDivisor = 1;
                        //cuts spools/saves using auto tube cutter machine
                        manufacturing.Add(new ManufacturingBillOfMaterials(tube, autoTubeCutter,
                            StockItemSubType.Tube_Hairpin, he.BatchCount, opsDivisor, tubesCount, tubesHairpinsLength,
                            autoTubeCutter.ConcurrentOperationsCount, opsDivisor,
                            saveDraws, cutterGenericTime));
                    }
                    else
                    {
                        // Tubes with an effective length over 4000 get a divisor of 2. The
                        // operation count is an integer division of the tube count by the cutter's
                        // concurrent count; for example, 13 tubes with 4 concurrent give 3.
                        opsDivisor = he.TubesData.GetTubesEffectiveLength(he.FinnedLength) > 4000 ? 2 : 1;
                        opsCount = tubesCount / manualTubeCutter.ConcurrentOperationsCount;
                        //cuts tubes into hairpins using man truncating machine
                        manufacturing.Add(new ManufacturingBillOfMaterials(tube, manualTubeCutter,
                            StockItemSubType.Tube_Hairpin, he.BatchCount, opsCount, tubesCount, 1,
                            manualTubeCutter.ConcurrentOperationsCount, opsDivisor,
                            0, 0));
                    }
                    // After either cutting path the hairpin maker bends the tubes. The operation
                    // count again truncates, so 13 hairpins with 2 concurrent give 6.
                    opsCount = tubesCount / hairpinMakerCapabilites.ConcurrentHairpinsCount;
                    double bendingTime = 8;
                    //bend tubes into hairpins using hairpin maker
                    manufacturing.Add(new ManufacturingBillOfMaterials(tube, hairpinMaker,
                        StockItemSubType.Tube_Hairpin, he.BatchCount, opsCount, tubesCount, tubesHairpinsLength,
                        hairpinMakerCapabilites.ConcurrentHairpinsCount, opsDivisor,
                        0/*save draws*/, bendingTime));
                }
            }
            else
            {
                // Straight tubes are cut one per tube position. Coil or bar stock selects the auto
                // or manual cutter.
                tubesCount = he.TubesPerRowCount * he.RowsCount;
                //cut tubes
                if (coil)
                {
                    // Coil straight tubes use the same over-4000 divisor rule, and a single
                    // operation with the 6 s generic time.
                    opsDivisor = he.TubesData.GetTubesEffectiveLength(he.FinnedLength) > 4000 ? 2 : 1;

                    double cutterGenericTime = 6;//sec
                    //cuts spools/saves using auto tube cutter machine
                    manufacturing.Add(new ManufacturingBillOfMaterials(tube, autoTubeCutter,
                        StockItemSubType.Tube_Straight, he.BatchCount, 1, tubesCount, he.TubesData.GetTubesEffectiveLength(he.FinnedLength), 
                        autoTubeCutter.ConcurrentOperationsCount, opsDivisor,
                        0, cutterGenericTime));
                }
                else
                {
                    // The manual cutter uses the same divisor rule and a truncated operation
                    // count.
                    opsDivisor = he.TubesData.GetTubesEffectiveLength(he.FinnedLength) > 4000 ? 2 : 1;
                    opsCount = tubesCount / manualTubeCutter.ConcurrentOperationsCount;
                    //cuts straight tubes using man truncating machine
                    manufacturing.Add(new ManufacturingBillOfMaterials(tube, manualTubeCutter,
                        StockItemSubType.Tube_Straight, he.BatchCount, opsCount, tubesCount, tube.OD * tube.Thickness,
                        manualTubeCutter.ConcurrentOperationsCount, opsDivisor,
                        0, 0));
                }
            }

            // Only the part of FinnedLength beyond 2000 is passed as extra expansion length. For
            // example, 3200 gives 1200, and anything up to 2000 gives 0.
            var tuboLen = he.FinnedLength;
            var genericExpLen = tuboLen > 2000 ? tuboLen - 2000 : 0;
            var expLen = he.TubesData.GetTubesEffectiveLength(he.FinnedLength);

            // Every tube position is expanded. The auto expander uses the concurrency and LamTime
            // from its capabilities.
            if (useAutoExpander)
            {
                //expand tubes using auto tube expander machine
                manufacturing.Add(new ManufacturingBillOfMaterials(tube, autoTubeExpander,
                    StockItemSubType.Undefined, he.BatchCount, 1, he.TubesPerRowCount * he.RowsCount, expLen,
                    tubeExpanderCapabilities.ConcurrentTubesCount, 1,
                    genericExpLen, tubeExpanderCapabilities.LamTime));
            }
            else
            {
                // The manual expander uses its own concurrent count and a fixed time of 3 in place
                // of LamTime.
                double hand = 3;
                //expand tubes using manual tube expander machine
                manufacturing.Add(new ManufacturingBillOfMaterials(tube, tubeExpander,
                    StockItemSubType.Undefined, he.BatchCount, 1, he.TubesPerRowCount * he.RowsCount, expLen,
                    tubeExpander.ConcurrentOperationsCount, 1,
                    genericExpLen, hand));
            }

            //add tube spot facing
            if (useAutoExpander || useAutoCut)
            {
                // When either automatic machine is used, spot facing is added only for tubes that
                // are neither copper nor aluminium and thicker than 0.6. sfOps is TubesPerRowCount
                // × RowsCount for hairpins and twice that for straight tubes; for example, 24
                // tubes give 24 or 48.
                if ((tube.Material.Type != MaterialType.Copper) && (tube.Material.Type != MaterialType.Aluminum) && (tube.Thickness > 0.6))
                {
                    double spotFacingGenericTime = 10;
                    var sfOps = hairpins ? he.TubesPerRowCount * he.RowsCount : he.TubesPerRowCount * he.RowsCount * 2;
                    manufacturing.Add(new ManufacturingBillOfMaterials(tube, tpSpots,
                        StockItemSubType.Undefined, he.BatchCount, 1, sfOps, 0,
                        tpSpots.ConcurrentOperationsCount, tpSpots.OperatorsCount,
                        0/*save draws*/, spotFacingGenericTime));
                }
            }
            else
            {
                // Without automatic machines spot facing is always added, for twice the tube
                // positions whether hairpins or not. It takes 3 for copper or aluminium and 10
                // otherwise.
                double spotFacingTime = (tube.Material.Type == MaterialType.Copper) || (tube.Material.Type == MaterialType.Aluminum) ? 3 : 10;
                manufacturing.Add(new ManufacturingBillOfMaterials(tube, tpSpots,
                    StockItemSubType.Undefined, he.BatchCount, 1, he.TubesPerRowCount * he.RowsCount * 2, 0,
                    tpSpots.ConcurrentOperationsCount, tpSpots.OperatorsCount,
                    0/*save draws*/, spotFacingTime));
            }
        }
        #endregion

        #region COATINGS
        /// <summary>
        /// Adds one coating stock item priced by coating code. Only AutoBrasier gives it a weight.
        /// Any code not listed in the switch keeps the starting cost of 0.1.
        /// </summary>
        public void ComputeMetallicCoatingsBOM(HeatExchanger he)
        {
            if (he.MetallicCoating.Code != CoatingType.None)
            {
                decimal cost = 0.1m;
                // tubesCost and finsCost hold the values returned by GetWeight; the cases below
                // multiply them by the coating's per-unit cost.
                double kg = 0;

                //tubes
                double tubesCost = he.TubesData.GetWeight(he.RowsCount * he.TubesPerRowCount, 0, 0,
                    he.FinnedLength);

                //fins
                double finsCost = he.FinsData.GetWeight(he.Geometry, he.FinnedDimensions);

                // Each factor switches at a fixed threshold. Length and width use 1.3 at 1580 or
                // more, and height uses 2 at 1200 or more; for example, OverallHeight 1250 doubles
                // the painting cost.
                double genericLengthFactor = he.FinnedLength >= 1580 ? 1.3 : 1;
                double genericWidthFactor = he.OverallLength >= 1580 ? 1.3 : 1;
                double genericHeightFactor = he.OverallHeight >= 1200 ? 2 : 1;
                //coating data
                var oxyCoatingItem = GenericItems["0990030000002"];
                // The additional charge is 160 spread over the batch, with 50 as the floor. For
                // example, BatchCount 2 gives 80 and BatchCount 4 gives 50.
                var oxyAdditionalCost = (decimal)Math.Max(160 / he.BatchCount, 50);
                //compute cost
                switch (he.MetallicCoating.Code)
                {
                    case CoatingType.Painting:
                        // Painting uses the exchanger's whole weight scaled by the width and
                        // height factors. For example, Weight 100 with OverallLength 1600 and
                        // OverallHeight 1000 gives 130 × cost + extra.
                        cost = (decimal)(he.Weight * genericWidthFactor * genericHeightFactor) * he.MetallicCoating.Cost + oxyAdditionalCost;
                        // When FinnedDepth calls for double tinning, a second charge priced from
                        // the DoubleTinned coating is added, and the additional charge is applied
                        // a second time.
                        if (CoatingRules.IsDoubleTinned(he.FinnedDepth) == true)
                        {
                            cost += (decimal)((finsCost + tubesCost) * genericLengthFactor) * he.Coatings[CoatingType.DoubleTinned].Cost + oxyAdditionalCost;
                        }
                        kg = 0;
                        break;
                    case CoatingType.Tubes:
                        cost = (decimal)tubesCost * he.MetallicCoating.Cost + oxyAdditionalCost;
                        kg = 0;
                        break;
                    case CoatingType.Fins:
                        cost = (decimal)finsCost * he.MetallicCoating.Cost + oxyAdditionalCost;
                        kg = 0;
                        break;
                    case CoatingType.DoubleTinned:
                        // Fin and tube weights are priced first, and then the length factor is
                        // applied.
                        cost = (decimal)(finsCost + tubesCost) * he.MetallicCoating.Cost * (decimal)genericLengthFactor + oxyAdditionalCost;
                        kg = 0;
                        break;
                    // AutoBrasier is priced on the whole weight, and it is the only case that
                    // records a weight: a quarter of it, so Weight 200 gives 50.
                    case CoatingType.AutoBrasier:
                        cost = (decimal)he.Weight * he.MetallicCoating.Cost + oxyAdditionalCost;
                        kg = he.Weight * 0.25;
                        break;
                }
                //add in stock items
                stockItems.Add(new ItemBillOfMaterials(oxyCoatingItem, StockItemSubType.Other_MetallicCoating, 1, cost, kg, null, null, null));
            }
        }

        /// <summary>
        /// Adds one polymeric coating item whose cost comes entirely from
        /// CoatingRules.GetCoatingCost, with a weight of 0. It uses the same generic item key as
        /// the metallic coating; the subtype tells the two apart.
        /// </summary>
        public void ComputePolymericCoatingsBOM(HeatExchanger he)
        {
            if (he.PolymericCoating.Code != CoatingType.None)
            {
                //coating data
                var pdmsCoatingItem = GenericItems["0990030000002"];

                // With bare tubes Fin can be null, and the fin material group then falls back to
                // Undefined.
                var cost = CoatingRules.GetCoatingCost(he.FinnedLength, he.FinnedHeight, he.FinnedDepth, he.FinsData.FinPitch,
                    he.OverallDepth, he.PolymericCoating.Cost, he.PolymericCoating.Code, he.PolymericCoatedParts,
                    he.FinsData.Fin?.MaterialGroup ?? MaterialGroupType.Undefined);

                //add in stock items
                stockItems.Add(new ItemBillOfMaterials(pdmsCoatingItem, StockItemSubType.Other_PolymericCoating, 1, cost, 0, null, null, null));
            }
        }
        #endregion
        
        #region HEADERS
        /// <summary>
        /// For each header, adds its connections. Non-tube headers also get the header pipe, a
        /// share of the legs with their joints, and the connection joint. Every header then gets
        /// connection ends, vents, counter flanges, and end caps for non-tube headers.
        /// </summary>
        public void ComputeHeadersBOM(HeatExchanger he)
        {
            int feedingCircuitsCount = he.GasCircuitsData.Select(v => v.FedCircuitsCount).Sum();
            // This is the same leg rule as in ComputeTubesBOM, so both methods count the same
            // legs.
            int legsCount = TubeRules.GetLegsCount(he.CircuitsCount, feedingCircuitsCount);

            // This counts only the non-tube headers, which are the ones that decrement it, so the
            // divisor stays at least 1 while a non-tube header remains.
            int headersLeftCount = he.HeadersData.Count(h => !h.Header.IsTubeHeader);
            foreach (HeaderData headerData in he.HeadersData)
            {
                if (headerData.Header.IsTubeHeader)
                {
                    // A tube header contributes only its connection item here. It takes no leg
                    // share and gets no caps below.
                    stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.Connection.Item, StockItemSubType.Pipe_Connection,
                        headerData.ConnectionData.Count, headerData.ConnectionData.GetConnectionsCost(),
                        headerData.ConnectionData.GetConnectionsGrossWeight(), headerData.ConnectionData.Length, null, null));
                }
                else
                {
                    // The header pipe is one item of the header's length, followed by its
                    // connections in the given count.
                    stockItems.Add(new ItemBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                        1, headerData.GetHeaderCost(), headerData.GetHeaderGrossWeight(), headerData.Length, null, null));
                    stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.Connection.Item, StockItemSubType.Pipe_Connection,
                        headerData.ConnectionData.Count, headerData.ConnectionData.GetConnectionsCost(),
                        headerData.ConnectionData.GetConnectionsGrossWeight(), headerData.ConnectionData.Length, null, null));

                    int legCount;
                    // Each non-tube header takes the remaining legs divided by the remaining
                    // headers, rounded up. For example, 10 legs over 3 headers gives 4, then 6
                    // over 2 gives 3, then 3 over 1 gives 3.
                    if ((legsCount % headersLeftCount) == 0)
                    {
                        legCount = (1 * (legsCount / headersLeftCount));
                    }
                    else
                    {
                        legCount = legsCount / headersLeftCount + 1;
                    }

                    // Taking each share from the running total keeps the shares summing to the
                    // original leg count.
                    legsCount -= legCount;
                    headersLeftCount--;

                    //legs OR tubes joints X header
                    ComputeFillerBOM(he.TubesData.Leg.OD, he.TubesData.Leg.Thickness, he.TubesData.LegHeaderJoint, legCount);
                    // This rule, not he.HasLegs, decides whether the header is joined to the leg
                    // item or directly to the tube. The filler above is sized by the leg in both
                    // cases.
                    if (TubeRules.HasLegs(he.Geometry.Code, he.TubesData.Tube.MaterialType, he.TubesData.Tube.Thickness, he.FinnedLength, he.TubesPerRowCount, he.CircuitsCount, he.Weight, he.RowsCount, he.WorkingPosition.HasOppositeHeaders))
                    {
                        joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                            he.TubesData.LegHeaderJoint, he.TubesData.Leg, StockItemSubType.Undefined, legCount, 0, decimal.Zero));
                    }
                    else
                    {
                        joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                            he.TubesData.LegHeaderJoint, he.TubesData.Tube, StockItemSubType.Undefined, legCount, 0, decimal.Zero));
                    }

                    //connections joints X header
                    ComputeFillerBOM(headerData.Header.OD, headerData.Header.Thickness, headerData.ConnectionData.Connection.Joint, 1);
                    // Filler is counted once per header, but the joint count is the number of
                    // connections.
                    joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                        headerData.ConnectionData.Connection.Joint, headerData.ConnectionData.Connection.Item,
                        StockItemSubType.Pipe_Connection, headerData.ConnectionData.Count, 0, decimal.Zero));
                }


                //connection ends
                if (headerData.ConnectionData.HasConnectionEnd == true)
                {
                    // Connection ends are counted per connection, priced and weighed from
                    // ConnectionData.
                    stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.ConnectionEnd.Item, StockItemSubType.Undefined,
                        headerData.ConnectionData.Count, headerData.ConnectionData.GetConnectionEndsCost(),
                        headerData.ConnectionData.GetConnectionEndsWeight(), null, null, null));

                    // Without a coupling end, each connection gets filler and a joint to its end.
                    // With a coupling end, the coupling is added as stock and two single joints
                    // are recorded, connection to coupling and coupling to end, with no filler.
                    if (headerData.ConnectionData.HasCouplingConnectionEnd == false)
                    {
                        ComputeFillerBOM(headerData.ConnectionData.Connection.Item.OD, headerData.ConnectionData.Connection.Item.Thickness,
                            headerData.ConnectionData.ConnectionEnd.Joint, headerData.ConnectionData.Count);
                        joints.Add(new JointBillOfMaterials(headerData.ConnectionData.Connection.Item, StockItemSubType.Pipe_Connection,
                            headerData.ConnectionData.ConnectionEnd.Joint, headerData.ConnectionData.ConnectionEnd.Item,
                            StockItemSubType.Undefined, headerData.ConnectionData.Count, 0, decimal.Zero));
                    }
                    else
                    {
                        stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.CouplingConnectionEnd.Item, StockItemSubType.Undefined,
                            headerData.ConnectionData.Count, headerData.ConnectionData.GetCouplingConnectionEndsCost(),
                            headerData.ConnectionData.GetCouplingConnectionEndsWeight(), null, null, null));

                        joints.Add(new JointBillOfMaterials(headerData.ConnectionData.Connection.Item, StockItemSubType.Pipe_Connection,
                            headerData.ConnectionData.CouplingConnectionEnd.Joint, headerData.ConnectionData.CouplingConnectionEnd.Item,
                            StockItemSubType.Undefined, 1/*no uncertainty*/, 0, decimal.Zero));

                        joints.Add(new JointBillOfMaterials(headerData.ConnectionData.CouplingConnectionEnd.Item, StockItemSubType.Undefined,
                            headerData.ConnectionData.ConnectionEnd.Joint, headerData.ConnectionData.ConnectionEnd.Item, StockItemSubType.Undefined,
                            1/*no uncertanty*/, 0, decimal.Zero));
                    }
                }

                //vents
                if (headerData.ConnectionData.HasVent == true)
                {
                    // Vents are counted per connection, but only one vent joint and no filler are
                    // recorded.
                    stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.Vent.Item, StockItemSubType.Undefined,
                        headerData.ConnectionData.Count, headerData.ConnectionData.GetVentsCost(),
                        headerData.ConnectionData.GetVentsWeight(), null, null, null));

                    joints.Add(new JointBillOfMaterials(headerData.ConnectionData.Connection.Item, StockItemSubType.Pipe_Connection,
                            headerData.ConnectionData.Vent.Joint, headerData.ConnectionData.Vent.Item, StockItemSubType.Undefined,
                            1/*no uncertainty*/, 0, decimal.Zero));
                }

                //counter flanges
                if (headerData.ConnectionData.HasCounterFlange == true)
                {
                    // Counter flanges are stock only. Their cost and weight are the unit values
                    // multiplied by the connection count, and no joint is recorded.
                    stockItems.Add(new ItemBillOfMaterials(headerData.ConnectionData.CounterFlange, StockItemSubType.Undefined,
                        headerData.ConnectionData.Count, headerData.ConnectionData.CounterFlange.Cost.Value * headerData.ConnectionData.Count,
                        headerData.ConnectionData.CounterFlange.Weight * headerData.ConnectionData.Count, null, null, null));
                }

                //caps X header
                if (headerData.Header.IsTubeHeader == false)
                {
                    // With a threaded connection at most one cap is added: the bottom cap when an
                    // inlet meets a top-inlet position or an outlet meets a non-top one, otherwise
                    // the top cap if present. A null Joint makes this test false and falls through
                    // to the branch that adds both caps.
                    if (headerData.ConnectionData.Connection.Joint?.Configuration == JointConfiguration.Threaded)
                    {
                        //with caps
                        if (headerData.BottomCap.HasItem == true &&
                            ((headerData.IsInlet && he.WorkingPosition.IsTopInlet) ||
                            (headerData.IsInlet == false && he.WorkingPosition.IsTopInlet == false)))
                        {
                            stockItems.Add(new ItemBillOfMaterials(headerData.BottomCap.Item, StockItemSubType.Undefined,
                                1, headerData.GetBottomCapCost(), headerData.GetBottomCapWeight(), null, null, null));
                            ComputeFillerBOM(headerData.Header.OD, headerData.Header.Thickness, headerData.BottomCap.Joint, 1);
                            joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                                headerData.BottomCap.Joint, headerData.BottomCap.Item,
                                StockItemSubType.Undefined, 1/*no uncertainty*/, 0/*no joint efficiency*/, decimal.Zero));
                        }
                        else if (headerData.TopCap.HasItem == true)
                        {
                            stockItems.Add(new ItemBillOfMaterials(headerData.TopCap.Item, StockItemSubType.Undefined,
                                1, headerData.GetTopCapCost(), headerData.GetTopCapWeight(), null, null, null));
                            ComputeFillerBOM(headerData.Header.OD, headerData.Header.Thickness, headerData.TopCap.Joint, 1);
                            joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                                headerData.TopCap.Joint, headerData.TopCap.Item,
                                StockItemSubType.Undefined, 1/*no uncertainty*/, 0/*no joint efficiency*/, decimal.Zero));
                        }
                    }
                    else
                    {
                        // For connections that are not threaded, each cap that has an item is
                        // added with its own filler and joint, so a header can get both.
                        if (headerData.TopCap.HasItem == true)
                        {
                            stockItems.Add(new ItemBillOfMaterials(headerData.TopCap.Item, StockItemSubType.Undefined,
                                1, headerData.GetTopCapCost(), headerData.GetTopCapWeight(), null, null, null));
                            ComputeFillerBOM(headerData.Header.OD, headerData.Header.Thickness, headerData.TopCap.Joint, 1);
                            joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                                headerData.TopCap.Joint, headerData.TopCap.Item,
                                StockItemSubType.Undefined, 1/*no uncertainty*/, 0/*no joint efficiency*/, decimal.Zero));
                        }
                        if (headerData.BottomCap.HasItem == true)
                        {
                            stockItems.Add(new ItemBillOfMaterials(headerData.BottomCap.Item, StockItemSubType.Undefined,
                                1, headerData.GetBottomCapCost(), headerData.GetBottomCapWeight(), null, null, null));
                            ComputeFillerBOM(headerData.Header.OD, headerData.Header.Thickness, headerData.BottomCap.Joint, 1);
                            joints.Add(new JointBillOfMaterials(headerData.Header, StockItemSubType.Pipe_Header,
                                headerData.BottomCap.Joint, headerData.BottomCap.Item,
                                StockItemSubType.Undefined, 1/*no uncertainty*/, 0/*no joint efficiency*/, decimal.Zero));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
