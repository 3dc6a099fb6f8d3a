/*
 * Builds the bill of materials and manufacturing entries for a heat exchanger's gas circuits,
 * headers, core assembly, pressure testing, extras and documentation or inspection work. Each
 * method reads one HeatExchanger and only appends to the shared stockItems, joints and
 * manufacturing collections, so calling a method twice adds its entries twice. Machineries and
 * generic stock items are looked up by string key in the Machineries and GenericItems
 * dictionaries. Times, counts and costs are derived from geometry (finned length, rows, tubes per
 * row, circuits), materials and norm classification. The gas circuit method also relies on
 * ComputeFillerBOM for filler material at each brazed joint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AlvaNix;
using CyreLix;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        //     Compute gas circuits bill of materials
        public void ComputeGasCircuitsBOM(HeatExchanger he)
        {
            //     inizio sezione codice BOM
            foreach (GasCircuitData gc in he.GasCircuitsData)
            {
                // The upstream distributor adds one distributor item plus, for each of its
                // capillary holes, two joints. The first joins distributor to capillary and the
                // second joins capillary to the tube-side capillary socket. Each joint gets its
                // own ComputeFillerBOM call with the same hole count.
                if (gc.Distributor1.HasItem)
                {
                    //     distributore di monte
                    stockItems.Add(new ItemBillOfMaterials(gc.Distributor1.Item, StockItemSubType.Undefined, 1, gc.Distributor1.Item.Cost.Value, gc.Distributor1.Item.Weight));
                    //     riempitore per cap1
                    ComputeFillerBOM(gc.Capillar.OD, gc.Capillar.Thickness, gc.Distributor1.Joint, gc.Distributor1.Item.CapillarHolesCount);
                    //     giunto per cap 1
                    joints.Add(new JointBillOfMaterials(gc.Distributor1.Item, StockItemSubType.Undefined, gc.Distributor1.Joint, gc.Capillar, StockItemSubType.Undefined, gc.Distributor1.Item.CapillarHolesCount, 270, 0));
                    //     riempitore per cap2
                    ComputeFillerBOM(gc.Capillar.OD, gc.Capillar.Thickness, he.TubesData.CapillarSocketCapillarJoint, gc.Distributor1.Item.CapillarHolesCount);
                    //     giunto per cap 2
                    joints.Add(new JointBillOfMaterials(gc.Capillar, StockItemSubType.Undefined, he.TubesData.CapillarSocketCapillarJoint, he.TubesData.CapillarSocket, StockItemSubType.Undefined, gc.Distributor1.Item.CapillarHolesCount, 0, 0));
                }
                // The downstream distributor mirrors the upstream block exactly, using its own
                // joint and hole count, so a circuit with both distributors gets four joint
                // entries and four filler calls.
                if (gc.Distributor2.HasItem)
                {
                    //     distributore di valle
                    stockItems.Add(new ItemBillOfMaterials(gc.Distributor2.Item, StockItemSubType.Undefined, 1, gc.Distributor2.Item.Cost.Value, gc.Distributor2.Item.Weight));
                    //     riempitore per cap1
                    ComputeFillerBOM(gc.Capillar.OD, gc.Capillar.Thickness, gc.Distributor2.Joint, gc.Distributor2.Item.CapillarHolesCount);
                    //     giunto per cap 1
                    joints.Add(new JointBillOfMaterials(gc.Distributor2.Item, StockItemSubType.Undefined, gc.Distributor2.Joint, gc.Capillar, StockItemSubType.Undefined, gc.Distributor2.Item.CapillarHolesCount, 270, 0));
                    //     riempitore per cap2
                    ComputeFillerBOM(gc.Capillar.OD, gc.Capillar.Thickness, he.TubesData.CapillarSocketCapillarJoint, gc.Distributor2.Item.CapillarHolesCount);
                    //     giunto per cap 2
                    joints.Add(new JointBillOfMaterials(gc.Capillar, StockItemSubType.Undefined, he.TubesData.CapillarSocketCapillarJoint, he.TubesData.CapillarSocket, StockItemSubType.Undefined, gc.Distributor2.Item.CapillarHolesCount, 0, 0));
                }
                // One capillary entry per circuit, added once even when both distributors exist.
                // The quantity prefers Distributor2's hole count, then Distributor1's, then 0. For
                // example, with only Distributor1 present and 6 holes, the quantity is 6.
                if (gc.Distributor1.HasItem || gc.Distributor2.HasItem)
                {
                    //     capillari
                    stockItems.Add(new ItemBillOfMaterials(gc.Capillar, StockItemSubType.Undefined,
                        gc.Distributor2.Item?.CapillarHolesCount ?? gc.Distributor1.Item?.CapillarHolesCount ?? 0,
                        gc.GetCapillarsCost(), gc.GetCapillarsWeight(), gc.CapillarsLength));
                }
            }
            // Sits outside the circuit loop, so capillary sockets are added once per heat
            // exchanger, not once per gas circuit.
            if (he.GasCircuitsCount > 0)
            {
                // Quantity is CircuitsCount and cost is the unit cost times that count; for
                // example, 8 circuits at a unit cost of 2.5 give a total of 20. Weight is passed
                // as the unit weight.
                stockItems.Add(new ItemBillOfMaterials(he.TubesData.CapillarSocket, StockItemSubType.Undefined, he.CircuitsCount,
                    he.TubesData.CapillarSocket.Cost.Value * he.CircuitsCount, he.TubesData.CapillarSocket.Weight));
            }
        }
        //     Compute headers manufacturing bill of materials
        public void ComputeHeadersManufBOM(HeatExchanger he)
        {
            //     machineries
            BaseMachinery hdrDrillingMach = Machineries["ACME Headers Drilling"];
            // Machinery entries are fetched by name from the Machineries dictionary; every name
            // used below must exist there before this method runs.
            BaseMachinery pipeSawMach = Machineries["ACME Pipes Saw"];
            BaseMachinery legsMakerMach = Machineries["ACME Legs Maker"];
            BaseMachinery labourMach = Machineries["ACME Labour only"];
            BaseMachinery endsClosingMach = Machineries["ACME Ends Closing Machine"];

            // Computed once and used both inside the header loop (leg labour per header) and after
            // it (tooling changes for the whole unit).
            bool hasLegs = AlvaNix.TubeRules.HasLegs(he.Geometry.Code, he.TubesData.Tube.MaterialType, he.TubesData.Tube.Thickness,
                he.FinnedLength, he.TubesPerRowCount, he.CircuitsCount, he.Weight, he.RowsCount, he.WorkingPosition.HasOppositeHeaders);
            //     for each header
            foreach (HeaderData hd in he.HeadersData)
            {
                // Headers made from a non-tube pipe get one saw cut each. The cut size parameter
                // is thickness times OD, for example 2 × 42 = 84.
                if (!hd.Header.IsTubeHeader)
                {
                    manufacturing.Add(new ManufacturingBillOfMaterials(hd.Header, pipeSawMach, StockItemSubType.Pipe_Header,
                        he.BatchCount, 1, 1, hd.Header.Thickness * hd.Header.OD, pipeSawMach.ConcurrentOperationsCount,
                        1, 0.0, 0.0));
                }
                // Each header connection is also sawn, with quantity and operation count both
                // equal to the connection count.
                if (hd.ConnectionData.Count > 0)
                {
                    manufacturing.Add(new ManufacturingBillOfMaterials(hd.ConnectionData.Connection.Item, pipeSawMach, StockItemSubType.Pipe_Connection,
                        he.BatchCount, hd.ConnectionData.Count, hd.ConnectionData.Count, hd.ConnectionData.Connection.Item.Thickness * hd.ConnectionData.Connection.Item.OD,
                        pipeSawMach.ConcurrentOperationsCount, 1, 0.0, 0.0));
                }
                // Drilling, end closing and leg work below apply only to pipe headers, not to tube
                // headers.
                if (!hd.Header.IsTubeHeader)
                {
                    //     machining codes and times
                    int holesCountCode = (hd.Header.MaterialGroup == MaterialGroupType.Aluminium || hd.Header.MaterialType == MaterialType.Admiralty_Brass ? 1 : 3);
                    // Integer division of circuits by the header's inlets or outlets, for example
                    // 12 circuits and 3 inlets give 4 holes; a zero inlets or outlets count would
                    // throw DivideByZeroException here.
                    int circKind = he.CircuitsCount / (hd.IsInlet ? he.InletsCount : he.OutletsCount);
                    // Aluminium or Admiralty brass headers use a factor of 1, all others 3. For
                    // example, a 2 mm wall gives 2 for aluminium and 6 for copper.
                    double holesDiameter = hd.Header.Thickness * holesCountCode;
                    // Setup time for the drilling operation, passed as the last argument together
                    // with circKind as the operation count.
                    double setupTime = 5.0;
                    //     come aggregate e come singolo tipo?
                    manufacturing.Add(new ManufacturingBillOfMaterials(hd.Header, hdrDrillingMach, StockItemSubType.Pipe_Header,
                        he.BatchCount, 1, circKind, holesDiameter, hdrDrillingMach.ConcurrentOperationsCount,
                        1, 0.0, setupTime));
                    //     ribordatura
                    double countersinkingTime = 40;
                    // Counts the cap ends sealed by O-ring, 0 to 2 (top and bottom). Only these
                    // need the end-closing operation, each charged with countersinkingTime.
                    int holeWorksCount = hd.TopCap.Joint.Technology == JointTechnology.O_ring ? 1 : 0;
                    holeWorksCount += hd.BottomCap.Joint.Technology == JointTechnology.O_ring ? 1 : 0;
                    if (holeWorksCount > 0)
                    {
                        manufacturing.Add(new ManufacturingBillOfMaterials(hd.Header, endsClosingMach,
                            StockItemSubType.Pipe_Header, he.BatchCount, 1, holeWorksCount, 1, endsClosingMach.ConcurrentOperationsCount,
                            1, 0.0, countersinkingTime));
                    }

                    // Leg labour is added once per pipe header, so a unit with an inlet and an
                    // outlet header gets two leg labour entries.
                    if (hasLegs)
                    {
                        //     machining codes and times
                        int legMaterialTypeCode = he.TubesData.Leg.MaterialType == MaterialType.AISI304 || he.TubesData.Leg.MaterialType == MaterialType.AISI316 || he.TubesData.Leg.MaterialType == MaterialType.Admiralty_Brass ? 1 : 2;
                        // Stainless (AISI304/316) and Admiralty brass legs use code 1, others 2.
                        // Fewer than 20 holes on at most one fed line is a flat 120 × code, for
                        // example 240 for code 2. Otherwise the time is circKind × 6 × fed lines ×
                        // code, for example 24 × 6 × 2 × 2 = 576.
                        double legTime = circKind < 20.0 && he.GetFedLinesCount() <= 1 ? 120 * legMaterialTypeCode : circKind * 6.0 * he.GetFedLinesCount() * legMaterialTypeCode;
                        //     come aggregate e come singolo tipo?
                        manufacturing.Add(new ManufacturingBillOfMaterials(he.TubesData.Leg, labourMach, StockItemSubType.Undefined, he.BatchCount, 1, 1, 1, labourMach.ConcurrentOperationsCount, 1, 0, legTime));
                    }
                }
            }


            //     cambiare opposite headers per pitch
            if (hasLegs & he.CircuitsCount > 1)
            {
                //     macxhining codes and times
                int toolingChangeCount = he.InletsCount == 0 ? he.CircuitsCount : he.CircuitsCount * 2;
                // The legs maker operation, with a fixed time of 10, applies only to AISI304,
                // AISI316 or Admiralty brass tubes. The branding labour below applies to every
                // tube material.
                if (he.TubesData.Tube.MaterialType == MaterialType.AISI304 || he.TubesData.Tube.MaterialType == MaterialType.Admiralty_Brass || he.TubesData.Tube.MaterialType == MaterialType.AISI316)
                {
                    manufacturing.Add(new ManufacturingBillOfMaterials(he.TubesData.Leg, legsMakerMach, StockItemSubType.Undefined, he.BatchCount, 1, toolingChangeCount, 0, legsMakerMach.ConcurrentOperationsCount,
                        1, 0, 10));
                }
                double brandingTime = 3.0;
                manufacturing.Add(new ManufacturingBillOfMaterials(he.TubesData.Leg, labourMach, StockItemSubType.Undefined, he.BatchCount, 1, toolingChangeCount, 0, labourMach.ConcurrentOperationsCount,
                    1, 0, brandingTime));
            }
            //     capillari
            foreach (GasCircuitData gc in he.GasCircuitsData)
            {
                // Each gas circuit with at least one distributor adds a capillary saw cut, with
                // setup 30, and a bending labour entry. Both use CircuitsCount as the operation
                // count, so several gas circuits repeat these entries.
                if (gc.Distributor1.HasItem || gc.Distributor2.HasItem)
                {
                    manufacturing.Add(new ManufacturingBillOfMaterials(gc.Capillar, pipeSawMach, StockItemSubType.Undefined,
                        he.BatchCount, 1, he.CircuitsCount, gc.Capillar.Thickness, pipeSawMach.ConcurrentOperationsCount,
                        1, 0.0, 30));
                    double bendingTime = 20.00;
                    manufacturing.Add(new ManufacturingBillOfMaterials(gc.Capillar, labourMach, StockItemSubType.Undefined,
                        he.BatchCount, 1, he.CircuitsCount, 0, 1,
                        1, 0.0, bendingTime));

                }
            }

        }

        //     Compute core assembly manufacturing bill of materials
        public void ComputeCoreAssemblyManufBOM(HeatExchanger he)
        {
            //     machineries
            BaseMachinery coreAssmblDesk = this.Machineries["ACME Cores Assembly Desk"];

            //     is hairpinning supported?
            bool isHairpinningSupported = AlvaNix.TubeRules.AreHairpinsSupportedEverywhere(he.Geometry.Code,
                he.TubesData.Tube.MaterialType,
                he.TubesData.Tube.Thickness,
                he.NormsData.GoverningLaws,
                he.NormsData.PedClassification.Category,
                he.FinsData.HasBareTubes ? MaterialType.Undefined : he.FinsData.Fin.MaterialType,
                he.FinnedLength,
                he.TubesPerRowCount,
                he.CircuitsCount,
                false,
                he.RowsCount,
                he.GetFedLinesCount(),
                he.Type.Code);
            //     hairpinning duration
            int dimensionalTimeCode = he.FinnedLength > 5000.0 && he.TubesData.Tube.Material.Type != MaterialType.Admiralty_Brass && he.TubesData.Tube.Material.Type != MaterialType.AISI304 && he.TubesData.Tube.Material.Type != MaterialType.AISI316 ? 2 : 1;
            //     time includes: cores outer coating, tube expansion, tube bending, expanded tubes inspection
            double bendingTime = he.FinnedLength < 3000.0 ? 0 : 3600.0 + 480.0 * (he.FinnedLength - 3000.0) / 1000.0;
            // Six minutes (360 s) per intermediate tray or horizontal support, for example 2 trays
            // and 1 support give 1080.
            double standsAssemblyTime = (he.FrameData.IntermediateTraysCount + he.FrameData.HorizontalSupportsCount) * 6 * 60;
            // A base of 420 plus 240 per 1000 beyond 1500, clamped at zero, plus bending and
            // stands time. For example, length 5000 with 3 supports gives 420 + 840 + 4560 + 1080
            // = 6900.
            double cutAndLoadTime = 420.0 + Math.Max(0, 240.0 * (he.FinnedLength - 1500.0) / 1000.0) + (bendingTime + standsAssemblyTime);
            // Per-piece time grows with length to the power 1.8, for example 1000 gives 11 and
            // 5000 gives about 28.1.
            double bendingTimePerPiece = 10 + Math.Pow(he.FinnedLength / 1000.0, 1.8);
            if (isHairpinningSupported)
            {
                // Hairpinned pieces take 20% longer each, for example about 28.1 becomes about
                // 33.7 at length 5000, but there are only half as many of them below.
                bendingTimePerPiece *= 1.2;
            }
            // With hairpins each bend serves two tubes, so 3 rows of 7 tubes give ceil(21 / 2) =
            // 11 instead of 21.
            int tubesBendingCount = isHairpinningSupported ? (int)Math.Ceiling(he.RowsCount * he.TubesPerRowCount / 2.0) : he.RowsCount * he.TubesPerRowCount;
            StockItemSubType machineConstraint = isHairpinningSupported ? StockItemSubType.Tube_Bending_STX_suitable : StockItemSubType.Tube_Bending;
            manufacturing.Add(new ManufacturingBillOfMaterials(he.TubesData.Tube, coreAssmblDesk, machineConstraint, he.BatchCount,
                1, tubesBendingCount, 0, 1,
                dimensionalTimeCode, cutAndLoadTime, bendingTimePerPiece));
        }

        //     Compute bill of materials for pressure testing
        public void ComputePressureTestBOM(HeatExchanger he)
        {
            // Test gas is consumed only for pressure testing; other testing methods add no stock
            // item here.
            if (he.OperatingConditions.TestingMethod == TestingMethod.Pressure)
            {
                StockItem testingGas = GenericItems["2990030000001"];
                // Converts TestPressure linearly by 100 / 87.06555; ComputePressureTestManufBOM
                // uses the same conversion.
                double testPressureInBar = 100 * he.OperatingConditions.TestPressure / 87.06555;
                double gasVelocity = he.NormsData.PedClassification.Category == PedCategory.IV || he.NormsData.PedClassification.Category == PedCategory.V || he.NormsData.IsUStamp || he.ExtraData.InspectionDays > 0 ? 4.0 : 2.0; // mT/s the slower the better it is for cross contamination
                // Waste inflates the consumption, and inner volume is divided by 1000 before
                // scaling by pressure. For example, waste 0.1, velocity 2, volume 50 and 20 bar
                // give 1.1 × 2 × 0.05 × 20 = 2.2. Cost is unit cost times that weight, or zero if
                // the cost is null.
                double testGasWeight = (1.0 + testingGas.Waste) * gasVelocity * he.InnerVolume / 1000.0 * testPressureInBar;
                stockItems.Add(new ItemBillOfMaterials(testingGas, StockItemSubType.Undefined, 1, testingGas.Cost.GetValueOrDefault() * (decimal)testGasWeight, testGasWeight));
            }
        }

        //     Compute manufacturing bill of materials for pressure testing
        public void ComputePressureTestManufBOM(HeatExchanger he)
        {
            StockItem testingGas = GenericItems["0990030000001"];
            // Tank count rises under the stricter conditions (PED IV or V, U stamp or any
            // inspection days): 3 for hydrostatic and 4 otherwise. Without those conditions it is
            // 1 for hydrostatic and 2 otherwise.
            int numberOfPTTanks =
                he.NormsData.PedClassification.Category == AlvaNix.PedCategory.IV || he.NormsData.PedClassification.Category == AlvaNix.PedCategory.V || he.NormsData.IsUStamp || he.ExtraData.InspectionDays > 0 ?
                (he.OperatingConditions.TestingMethod == TestingMethod.Hydrostatic ?
                3 :
                4) :
               (he.OperatingConditions.TestingMethod == TestingMethod.Hydrostatic ?
                1 :
                2);
            // Sums connection counts over all headers; with no headers the count is 0.
            int testingNozzlesCount = he.HeadersData.Select(v => v.ConnectionData.Count).Sum(); //dico il numero totale di collegamenti
            BaseMachinery bubbleAirMachine = Machineries["ACME Bubble Test"];
            // True for every tube material except AISI304, AISI316 and Admiralty brass; such tubes
            // force two test cycles below.
            bool isTough = he.TubesData.Tube.MaterialType != MaterialType.AISI304 && he.TubesData.Tube.MaterialType != MaterialType.AISI316 && he.TubesData.Tube.MaterialType != MaterialType.Admiralty_Brass;
            double testPressureInBar = 100.0 * he.OperatingConditions.TestPressure / 87.06555;
            // Same volume-times-pressure scaling as the test gas weight, without waste or
            // velocity.
            double testingVolume = he.InnerVolume / 1000 * testPressureInBar;//InnerVolume in lt
            // Stays zero for finned lengths up to 4000.
            double testingWorkingTime = 0.0;
            if (he.FinnedLength > 4000.0 && he.FinnedLength <= 9000.0)
            {
                // Between 4000 and 9000, 720 per 1000 beyond 4000 with a floor of one unit. For
                // example, 4500 gives 720 and 6500 gives 1800.
                testingWorkingTime = Math.Max((he.FinnedLength - 4000.0) / 1000.0, 1) * 720.0;
            }
            else if (he.FinnedLength > 9000.0)
            {
                // Lengths over 9000 get a flat 10800.
                testingWorkingTime = 10800.0;
            }
            double preparationTime = 0.0;
            // Two cycles if the tube material is tough, the finned length exceeds 4000 or the
            // weight exceeds 1000; otherwise one.
            int cyclesCount = isTough || he.FinnedLength > 4000.0 || he.Weight > 1000 ? 2 : 1;
            manufacturing.Add(new ManufacturingBillOfMaterials(testingGas, bubbleAirMachine,
                StockItemSubType.Undefined, 1, testingNozzlesCount, numberOfPTTanks, testingVolume,
                1, cyclesCount,
                testingWorkingTime, preparationTime));
            // A hydrostatic test adds a second entry on top of the bubble test, sized by raw inner
            // volume with one tank and one cycle.
            if (he.OperatingConditions.TestingMethod == TestingMethod.Hydrostatic)
            {
                BaseMachinery hydroTestsMachine = Machineries["ACME Hydro Test"];
                manufacturing.Add(new ManufacturingBillOfMaterials(testingGas, hydroTestsMachine,
                    StockItemSubType.Undefined, 1, testingNozzlesCount, 1, he.InnerVolume,
                1, 1,
                0, 0));
            }

        }
        //     BOM EXTRA
        public void ComputeExtraBOM(HeatExchanger he)
        {
            //     stainless steel label
            if (he.ExtraData.HasStainlessSteelLabel)
            {
                // Quantity is 1 and weight 0; Cost.Value throws InvalidOperationException if the
                // item has no cost.
                StockItem stainlessSteelLabel = GenericItems["0990030000007"];//STAINLESS STEEL CAPTION
                stockItems.Add(new ItemBillOfMaterials(stainlessSteelLabel, StockItemSubType.Other_StainlessSteelLabel, 1, stainlessSteelLabel.Cost.Value, 0));
            }
            //     inspection socket
            if (he.ExtraData.HasInspectionSocket)
            {
                // The stock item only carries the entry; the price and description come from the
                // InspectionSocket extra cost, not from the item's own cost.
                StockItem socketWeldingRod = GenericItems["0990030000001"];//GENERIC MATERIAL
                ExtraCost inspectionSocket = he.Project.DataProvider.ExtraCosts[ExtraCostType.InspectionSocket];
                stockItems.Add(new ItemBillOfMaterials(socketWeldingRod, StockItemSubType.Other_SensorSocket, 1, inspectionSocket.Cost, 0, null, null, inspectionSocket.Description));
            }
        }
        //     BOM DOC & NDE Design Order Corrections and Non Destructive Exams
        public void ComputeDOCandNDEBOM(HeatExchanger he)
        {
            // Every documentation and inspection entry below uses this same generic item. Only the
            // machinery (technical or quality office), the phase type and the cost differ.
            StockItem letterWork = GenericItems["0990030000001"];
            BaseMachinery techniciansOfficeMachine = Machineries["ACME Technical Office"];
            BaseMachinery officerOfficeMachine = Machineries["ACME Quality Office"];
            // Counts two nodes per tube plus two per circuit, for example 3 rows × 8 tubes and 4
            // circuits give 48 + 8 = 56. It is used only for penetrant testing.
            double circuitsNodesCount = he.RowsCount * he.TubesPerRowCount * 2 + 2 * he.CircuitsCount;
            if (he.ExtraData.Vt > 0)
            {
                ExtraCost visualTest = he.Project.DataProvider.ExtraCosts[ExtraCostType.VT];
                // Vt is divided by 100 and rounded up, then grouped by AppliedToQuantity and
                // rounded up again. For example, Vt 150 with AppliedToQuantity 1 costs 2 × the
                // unit cost.
                decimal cost = visualTest.Cost * (decimal)(Math.Ceiling(Math.Ceiling(he.ExtraData.Vt / 100.0) / visualTest.AppliedToQuantity));
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined, ManufacturingPhaseType.Visual_Tests, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.Pt > 0)
            {
                ExtraCost penetrantTest = he.Project.DataProvider.ExtraCosts[ExtraCostType.PT];
                // Applies the Pt share to the node count, then groups by AppliedToQuantity. For
                // example, 56 nodes at Pt 10 give ceil(5.6) = 6, and with AppliedToQuantity 4 that
                // gives ceil(1.5) = 2 tests.
                int ptCount = (int)(Math.Ceiling(Math.Ceiling(circuitsNodesCount * he.ExtraData.Pt / 100.0) / penetrantTest.AppliedToQuantity));
                decimal cost = penetrantTest.Cost * ptCount;
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined, ManufacturingPhaseType.Penetrant_Tests, ptCount, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.Rt > 0)
            {
                // Radiographic cost scales directly with Rt, with no rounding or grouping.
                decimal cost = he.Project.DataProvider.ExtraCosts[ExtraCostType.RT].Cost * he.ExtraData.Rt;
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Radiographic_or_Ultrasonic_Tests, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.InspectionDays > 0)
            {
                // One unit cost per inspection day.
                decimal cost = he.Project.DataProvider.ExtraCosts[ExtraCostType.InspectionDay].Cost * (decimal)he.ExtraData.InspectionDays;
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Third_Party_Inspection, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasMaterialCertification)
            {
                ExtraCost materialCertification = he.Project.DataProvider.ExtraCosts[ExtraCostType.MaterialsCertificates];
                // Certification and document costs go through ComputeExtraCostsForPiece with the
                // batch count and AppliedToQuantity, rather than the direct multiplication used
                // for the tests above.
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(materialCertification.Cost,
                        he.BatchCount, materialCertification.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Certificates_of_Materials_emission, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasQCP)
            {
                ExtraCost qcp = he.Project.DataProvider.ExtraCosts[ExtraCostType.QCP];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(qcp.Cost,
                        he.BatchCount, qcp.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.QCP_definition, 1, 1, 0.0m, 1, cost));
            }
            // Welding book, mechanical calculations and other procedures are charged to the
            // technical office; the remaining documents go to the quality office.
            if (he.ExtraData.HasWeldingBook)
            {
                ExtraCost weldingBook = he.Project.DataProvider.ExtraCosts[ExtraCostType.WeldingBook];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(weldingBook.Cost,
                        he.BatchCount, weldingBook.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, techniciansOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Prequalification_Dossiers, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasMechanicalCalculations)
            {
                ExtraCost mechanicalCalculations = he.Project.DataProvider.ExtraCosts[ExtraCostType.MechanicalCalculations];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(mechanicalCalculations.Cost,
                        he.BatchCount, mechanicalCalculations.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, techniciansOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Sealings_Calculation_Report, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasOperatingManual)
            {
                ExtraCost operatingManual = he.Project.DataProvider.ExtraCosts[ExtraCostType.OperatingManual];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(operatingManual.Cost,
                        he.BatchCount, operatingManual.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Serial_Number_Cards, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasOtherProcedures)
            {
                ExtraCost otherProcedures = he.Project.DataProvider.ExtraCosts[ExtraCostType.OtherProcedures];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(otherProcedures.Cost,
                        he.BatchCount, otherProcedures.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, techniciansOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Generic_Documents_Production, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasDrawing2D)
            {
                ExtraCost drawing2D = he.Project.DataProvider.ExtraCosts[ExtraCostType.Drawing2D];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(drawing2D.Cost,
                        he.BatchCount, drawing2D.AppliedToQuantity);
                // Only the 2D drawing is skipped when its computed cost is zero; every other flag
                // adds an entry even at zero cost.
                if (cost != 0)
                {
                    manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Drawings_2D, 1, 1, 0.0m, 1, cost));
                }
            }
            if (he.ExtraData.HasDrawing3D)
            {
                ExtraCost drawing3D = he.Project.DataProvider.ExtraCosts[ExtraCostType.Drawing3D];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(drawing3D.Cost,
                        he.BatchCount, drawing3D.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.Drawings_3D, 1, 1, 0.0m, 1, cost));
            }
            if (he.ExtraData.HasAHRI410Certification)
            {
                ExtraCost ahriCertification = he.Project.DataProvider.ExtraCosts[ExtraCostType.AHRI410Certification];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(ahriCertification.Cost,
                        he.BatchCount, ahriCertification.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.AHRI_certification_dossiers, 1, 1, 0.0m, 1, cost));
            }
            // The origin certificate is added under the same phase type as the AHRI certification,
            // so both appear under that phase when both flags are set.
            if (he.ExtraData.HasOriginCertification)
            {
                ExtraCost originCertification = he.Project.DataProvider.ExtraCosts[ExtraCostType.MaterialsOriginCertification];
                decimal cost = AlvaNix.PriceRules.ComputeExtraCostsForPiece(originCertification.Cost,
                        he.BatchCount, originCertification.AppliedToQuantity);
                manufacturing.Add(new ManufacturingBillOfMaterials(letterWork, officerOfficeMachine, StockItemSubType.Undefined,
                    ManufacturingPhaseType.AHRI_certification_dossiers, 1, 1, 0.0m, 1, cost));
            }
        }
    }
}
