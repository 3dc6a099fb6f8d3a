/*
 * Computes a heat exchanger's derived values: its price, weight, pressure-equipment
 * classification, default bend, leg and capillary socket parts, and required documentation.
 * ComputeCost takes one of two pricing paths. One is a spreadsheet price plus surcharges, and the
 * other is a bill-of-materials total times a profit factor. Both guard against expired prices,
 * locks and unvalidated data by writing a 0.1 placeholder or leaving values alone. ComputePed
 * stores NormsData.PedClassification, which ComputeCost reads for its profit factor, so it should
 * run before pricing. The three ComputeDefaultJointed methods share one pattern: keep or pick a
 * joint from the filtered supported set, then choose the cheapest part that fits both sides.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// The guards run in a fixed order: expired price, then lock, then price lock, then
        /// validation. Each guard returns early, so the order decides which outcome wins; for
        /// example, a locked item with an expired price still gets the 0.1 placeholder.
        /// </summary>
        public void ComputeCost()
        {
            // Becomes true only when a bill-of-materials computation has failed and the older
            // fallback has already run. The outer catch then leaves Cost and TotalCost as they are
            // instead of overwriting them with the placeholder before it rethrows.
            bool isCostFromExcel = false;
            try
            {
                #region Sign check restriction

                if (Project.Customer.IsSignCheckEnabled && Project.Customer.IsPriceExpired)
                {
                    // Both values are set to the 0.1 placeholder, which the outer catch and the
                    // validation guard also use.
                    TotalCost = 0.1m;
                    Cost = 0.1m;
                    return;
                }

                #endregion

                #region Locked
                if (IsLocked)
                {
                    // A locked item keeps its stored costs and only raises a change notification
                    // for TotalCost.
                    Notify("TotalCost");
                    return;
                }

                if (IsPriceLocked)
                {
                    try
                    {
                        // With the price locked, the bill of materials is recomputed but Cost and
                        // TotalCost are not reassigned. If the computation throws, the fallback
                        // runs, the flag keeps the prices, and the exception still propagates.
                        BillOfMaterialsData.Compute(this);
                    }
                    catch (Exception)
                    {
                        BillOfMaterialsData.ComputeSupportedProductionCompanies_OLD(this);
                        isCostFromExcel = true;
                        throw;
                    }
                    return;
                }
                #endregion

                #region Incomplete
                if (!IsValidated)
                {
                    // Unvalidated data never reaches either pricing path, so both values get the
                    // placeholder.
                    TotalCost = 0.1m;
                    Cost = 0.1m;
                    return;
                }
                #endregion
                //set excel compute
                if (ExcelInterop.USE_EXCEL_PRICE && Project.CustomerCostFactor != 0)
                {
                    // This spreadsheet branch runs only when spreadsheet pricing is switched on
                    // and the customer cost factor is nonzero; otherwise the bill-of-materials
                    // branch at the end is used.
                    var fd = FinsData;
                    var td = TubesData;
                    var fe = FrameData;
                    var ihd = InletsData.FirstOrDefault();
                    var ohd = OutletsData.FirstOrDefault();
                    // The first inlet is used as the reference header, or the first outlet when
                    // there are no inlets. The inlet and outlet diameters passed later each fall
                    // back to this header's diameter.
                    var hd = ihd ?? ohd;
                    var gd = GasCircuitsData.FirstOrDefault();
                    // Pricing is skipped entirely when rows, circuits or tubes per row is zero, or
                    // when plates are missing. In that case Cost keeps its previous value, but
                    // TotalCost is still notified below.
                    if (this.RowsCount != 0 && this.CircuitsCount != 0 && this.TubesPerRowCount != 0 && this.FrameData.Plates != null)
                    {
                        // Each gas circuit contributes one entry per distributor: two when it has
                        // a second distributor, otherwise one. For example, three circuits with
                        // two distributors each give 6 entries, which is allowed, while four such
                        // circuits give 8 and throw.
                        var disList = new List<(int, int)>();
                        foreach (var gc in this.GasCircuitsData)
                        {
                            if (gc.Distributor2.HasItem)
                            {
                                disList.Add((gc.Distributor1.Item.CapillarHolesCount, (int)gc.Capillar.OD));
                                disList.Add((gc.Distributor2.Item.CapillarHolesCount, (int)gc.Capillar.OD));
                            }
                            else
                            {
                                disList.Add((gc.Distributor1.Item.CapillarHolesCount, (int)gc.Capillar.OD));
                            }
                        }
                        if (disList.Count > 6)
                        {
                            // Because the flag is still false here, the outer catch replaces both
                            // costs with the placeholder.
                            throw new Exception("More than 6 distributors: " + disList.Count);
                        }
                        // The missing-part defaults are: PN 16 for an absent connection end or
                        // counter flange, aluminum for an absent counter flange or tray, and
                        // capillary diameter 5 when there are no gas circuits. The count argument
                        // is the largest of the inlet, outlet and gas circuit counts.
                        var (price, pricing) = ExcelInterop.GetPrice(this.Type.Code, this.Geometry.Code, this.RowsCount, this.TubesPerRowCount, this.CircuitsCount,
                            this.FinnedDimensions.Length, this.OverallDimensions.Depth,
                            fd.Fin == null ? MaterialType.Unknown : fd.Fin.MaterialType,
                            fd.Fin == null ? 0 : fd.Fin.Thickness,
                            fd.Fin == null ? 0 : fd.FinPitch,
                            td.Tube.MaterialType, td.Tube.Thickness,
                            fe.Plates.MaterialType, Math.Max(fe.Plates.Thickness, fe.Shoulders.Thickness),
                            hd.Header.MaterialType, ihd?.Header.OD ?? hd.Header.OD, ohd?.Header.OD ?? hd.Header.OD,
                            hd?.ConnectionData.ConnectionEnd.Item == null ? ConnectionEndType.Unknown : hd.ConnectionData.ConnectionEnd.Item.Type,
                            hd?.ConnectionData.ConnectionEnd.Item == null ? 16 : hd.ConnectionData.ConnectionEnd.Item.PN,
                            hd?.ConnectionData.ConnectionEnd.Item == null ? hd.Header.MaterialType : hd.ConnectionData.ConnectionEnd.Item.MaterialType,
                            hd?.ConnectionData.CounterFlange == null ? ConnectionEndType.Unknown : hd.ConnectionData.CounterFlange.Type,
                            hd?.ConnectionData.CounterFlange == null ? 16 : hd.ConnectionData.CounterFlange.PN,
                            hd?.ConnectionData.CounterFlange == null ? MaterialType.Aluminum : hd.ConnectionData.CounterFlange.MaterialType,
                            fe.DripTrayType, fe.DripTray == null ? MaterialType.Aluminum : fe.DripTray.MaterialType,
                            fe.IntermediateTraysCount != 0, fe.IntermediateTray == null ? MaterialType.Aluminum : fe.IntermediateTray.MaterialType,
                            fe.IntermediateTraysCount,
                            this.DropEliminatorData.Type, this.DropEliminatorData.Frame?.MaterialType ?? MaterialType.Unknown,
                            this.FrameData.CoverBoxType,
                            this.BatchCount, this.Project.CustomerCostFactor,
                            Math.Max(this.InletsCount, Math.Max(this.OutletsCount, this.GasCircuitsCount)),
                            (int)(this.GasCircuitsCount > 0 ? this.GasCircuitsData.First().Capillar.OD : 5),
                            this.WorkingPosition, this.FrameData.IsFrameFloating,
                            this.MetallicCoating.Code == CoatingType.COPPER, this.MetallicCoating.Code == CoatingType.TIN);
                        // The total builds up in the lowercase cost field, not the Cost property,
                        // and is published to Cost once, in the finally block below.
                        cost = price;

                        // The first entry of the returned pricing array is taken as the pickling
                        // cost. It is cleared and left out of the total when pickling is None or
                        // NoPricing.
                        PicklingCost = pricing[0];
                        if (this.PicklingType == PicklingTypes.None || PicklingType == PicklingTypes.NoPricing)
                        {
                            PicklingCost = 0;
                        }
                        else
                        {
                            cost += this.PicklingCost;
                        }

                        //count factor
                        decimal factor = PriceRules.GetExpectedProfitFactor(Project.CustomerCostFactor, FinnedLength, this.TubesData.Tube.Material.GroupType, this.NormsData.PedClassification.Category);

                        //high efficiency circuitation surcharge
                        if (this.CircuitData is not null && this.CircuitData.IsHighEfficiencyCircuitation)
                        {
                            // The high-efficiency surcharge is not scaled by the profit factor. It
                            // is 60 plus 30 for each pair of rows beyond the first: 1 or 2 rows
                            // give 60, and 5 rows give ceil(2.5)=3, so 60+30*2=120.
                            cost += Math.Round(60.0m + 30.0m * (int)(Math.Ceiling(RowsCount / 2d) - 1));
                        }

                        //add defrost resistors excel additional cost
                        if (DefrostResistorsData.HasResistors)
                        {
                            // This add-on and the drop eliminator, coating and galvanizing add-ons
                            // below are each multiplied by the profit factor and rounded
                            // separately before being added.
                            cost += Math.Round(this.DefrostResistorsCost * factor);
                        }

                        //add drip eliminator cost
                        if (DropEliminatorData.DropEliminator != null && DropEliminatorData.DropEliminator.MaterialGroup != MaterialGroupType.PVC && !DropEliminatorData.DropEliminator.IsOnStock)
                        {
                            // Drop eliminators made of PVC or kept on stock add nothing here.
                            cost += Math.Round(this.DropEliminatorData.GetCost(FinnedLength, FinnedHeight) * factor);
                        }

                        //polymeric coating
                        cost += Math.Round(CoatingRules.GetCoatingCost(FinnedLength, FinnedHeight, FinnedDepth, FinsData.FinPitch, OverallDepth,
                            this.PolymericCoating.Cost, this.PolymericCoating.Code, this.PolymericCoatedParts, FinsData.Fin?.MaterialGroup ?? MaterialGroupType.Unknown) * factor);

                        //BOM can change total price from excel
                        try
                        {
                            // The bill of materials is computed after the spreadsheet price so its
                            // galvanizing cost can be added. The finally block still publishes the
                            // partial total if it throws, and the flag then stops the outer catch
                            // from replacing it.
                            BillOfMaterialsData.Compute(this);
                            if (this.MetallicCoating != Coating.NONE && this.MetallicCoating.Code == CoatingType.HOT_DIP_GALVANIZED)
                            {
                                cost += Math.Round(this.BillOfMaterialsData.MetallicCoatingCost * factor);
                            }
                        }
                        catch (Exception)
                        {
                            BillOfMaterialsData.ComputeSupportedProductionCompanies_OLD(this);
                            isCostFromExcel = true;
                            throw;
                        }
                        finally
                        {
                            Cost = cost;
                        }

                        //apply ped cat 2 rounding
                        if (this.NormsData.PedCategory == PedCategory.II)
                        {
                            // PED category II scales the published Cost by 1.1 and rounds it, for
                            // example 1000 becomes 1100. This runs only when no exception was
                            // raised above.
                            Cost = Math.Round(Cost * 1.1m);
                        }
                    }
                    // On this path only the notification is raised; TotalCost is not assigned.
                    Notify("TotalCost");
                }
                else
                {
                    BillOfMaterialsData.Compute(this);
                    // On the bill-of-materials path, Cost is the bill's total. TotalCost is that
                    // total times the profit factor, rounded, plus ExtraCost added after rounding:
                    // Cost 200 with factor 1.35 gives 270 + ExtraCost.
                    this.Cost = this.BillOfMaterialsData.TotalCost;
                    Notify("PicklingCost", "PolymericCoatingCost");
                    this.TotalCost = Math.Round(Cost * PriceRules.GetExpectedProfitFactor(Project.CustomerCostFactor, FinnedLength, this.TubesData.Tube.Material.GroupType, this.NormsData.PedClassification.Category)) + this.ExtraCost;
                }
            }
            catch (Exception)
            {
                // Every failure is rethrown. The placeholder replaces the costs only when no
                // fallback computation has run.
                if (!isCostFromExcel)
                {
                    TotalCost = 0.1m;
                    Cost = 0.1m;
                }
                throw;
            }

        }

        /// <summary>
        /// Sums component weights, but only when the geometry lists a default bend for the selected
        /// tube. Otherwise Weight keeps its previous value.
        /// </summary>
        public void ComputeWeight()
        {
            double weight = default;
            if (this.Geometry.DefaultBends.TryGetValue(this.TubesData.Tube, out StockBend bend))
            {
                weight += this.FinsData.GetWeight(this.Geometry, this.FinnedDimensions);
                // The tube count is tubes per row times rows, and the fed circuits are summed over
                // all gas circuits.
                weight += this.TubesData.GetWeight(this.TubesPerRowCount * this.RowsCount, this.CircuitsCount, this.GasCircuitsData.Select(v => v.FedCircuitsCount).Sum(), this.FinnedLength);
                weight += this.FrameData.GetWeight(this.RowsCount, this.TubesPerRowCount, this.TubesData.Tube, bend, this.FinnedDimensions, this.OverallDimensions,
                    this.Geometry, this.FinsData, this.QuoteD, this.HeadersHeight, this.WorkingPosition.HasOppositeHeaders);
                weight += this.DropEliminatorData.GetWeight(this.FinnedLength, this.FinnedHeight);
                weight += this.DefrostResistorsData.GetWeight(this.FinnedLength);
                foreach (var header in this.HeadersData)
                {
                    weight += header.GetWeight();
                }
                foreach (var gasCircuit in this.GasCircuitsData)
                {
                    weight += gasCircuit.GetWeight();
                }
                // A copper metallic coating adds 25% to the total weight, so 80 becomes 100.
                if (this.MetallicCoating.Code == AlvaNix.CoatingType.COPPER)
                {
                    weight *= 1.25;
                }
                this.Weight = weight;
            }
        }

        /// <summary>
        /// Works out the largest single circuit volume and the volume of the widest header, then
        /// hands them to the norms for classification.
        /// </summary>
        public void ComputePed()
        {
            var headerInventory = this.HeadersData.Where(v => v.Header != null).Select(v => v.Header.DN_PED);
            // The largest DN among headers that exist, or 0 when there are none.
            double maxHeaderDN = headerInventory.Count() > 0 ? headerInventory.Max() : 0;
            double maxHeaderVolume = 0;
            double maxCircuitVolume = 0;
            // Tubes are split evenly over circuits with integer division. For example, 12 tubes
            // per row times 4 rows is 48 tubes; with 5 circuits that gives 9 per circuit and a
            // remainder of 3. A circuit count of zero gives 0 for both.
            int tubesPerSubCircuit = this.CircuitsCount != 0 ? (this.TubesPerRowCount * this.RowsCount) / this.CircuitsCount : 0;
            int remainingTubes = this.CircuitsCount != 0 ? (this.TubesPerRowCount * this.RowsCount) % this.CircuitsCount : 0;
            // InnerVolume is assigned first because the non-distributor branch divides it.
            this.InnerVolume = GetInnerVolume();

            var maxMaker = this.HeadersData.Where(v => v.Header != null).OrderByDescending(v => v.Header.DN_PED).FirstOrDefault();
            // The volume comes from the header with the largest DN, which is not necessarily the
            // one with the largest volume.
            maxHeaderVolume = maxMaker?.GetHeaderInnerVolume() ?? 0;

            if (Type.HasDistributors)
            {
                foreach (var gasCircuit in this.GasCircuitsData)
                {
                    // Each gas circuit's volume is its own plus the tubes of its fed circuits,
                    // with capillary holes counted from both distributors. Only the largest of
                    // these is kept.
                    maxCircuitVolume = Math.Max(maxCircuitVolume, gasCircuit.GetInnerVolume() + TubesData.GetInnerVolume(gasCircuit.FedCircuitsCount * tubesPerSubCircuit, this.CircuitsCount,
                        (gasCircuit.Distributor1.Item?.CapillarHolesCount ?? 0) + (gasCircuit.Distributor2.Item?.CapillarHolesCount ?? 0), this.FinnedLength));
                }
                // The largest outlet volume is always added, and the largest inlet volume only
                // when there are inlets.
                maxCircuitVolume += this.OutletsData.Max(v => v.GetInnerVolume());
                if (this.InletsCount != 0)
                {
                    maxCircuitVolume += this.InletsData.Max(v => v.GetInnerVolume());
                }
            }
            else
            {
                // Without distributors, the total inner volume is split evenly across inlets.
                maxCircuitVolume = InnerVolume / InletsCount;
                //add tubes size of max circuit
                if (remainingTubes >= 2)
                {
                    // When the tube remainder is at least 2, two more tubes' volume is added so
                    // that the uneven, larger circuit is covered.
                    maxCircuitVolume += this.TubesData.GetInnerVolume(2, 1, 0, this.FinnedLength);
                }

            }
            // The result replaces PedClassification, which ComputeCost reads through its profit
            // factor.
            this.NormsData.PedClassification = this.NormsData.ComputePed(this.OperatingConditions, this.ThermodynamicData.TubesSide.Fluid, this.ThermodynamicData.FinsSide.Fluid, maxCircuitVolume, maxHeaderVolume, maxHeaderDN);
        }

        /// <summary>
        /// Exchangers with bends get a joint and the cheapest matching bend; those without have
        /// both cleared.
        /// </summary>
        public void ComputeDefaultJointedBends()
        {
            if (this.HasBends)
            {
                // The preferred joint type depends only on whether the exchanger type code is _2G.
                var defBendJointType = AlvaNix.TubeRules.GetJointType(this.Type.Code == HeatExchangerCode._2G);
                var tube = this.TubesData.Tube;
                var tubePitch = this.Geometry.TubePitch;
                //compute bend tube joints
                var supportedBendTubeJoints = this.TubesData.Tube.SupportedBends.SelectManyDistinct(v => v.Item.GetSupportedJoints(tube)).FilterBy(this.NormsData, this.OperatingConditions).ToArray();

                // A joint already stored is offered first; otherwise the first supported joint of
                // the preferred type is used. The first supported joint is passed as the fallback
                // for GetIfContains.
                var defBendTubeJoint = this.TubesData.BendTubeJoint ?? supportedBendTubeJoints.FirstOrDefault(v => v.Type == defBendJointType);
                this.TubesData.BendTubeJoint = Utilities.GetIfContains(supportedBendTubeJoints, defBendTubeJoint, supportedBendTubeJoints.FirstOrDefault());

                // Picks the cheapest supported bend that uses the chosen joint and whose size
                // matches the tube pitch, compared with tolerance 0.01.
                this.TubesData.Bend = this.TubesData.Tube.SupportedBends.OrderBy(v => v.Item.Cost).FirstOrDefault(v => v.Joint == this.TubesData.BendTubeJoint && AlvaNix.Utils.AreSimilar(tubePitch, v.Item.Size, 0.01, true, true)).Item;
            }
            else
            {
                this.TubesData.BendTubeJoint = null;
                this.TubesData.Bend = null;
            }
        }

        public void ComputeDefaultJointedLegs()
        {
            // Only the first header is considered; with no header, all leg selections are cleared.
            var header = this.HeadersData.FirstOrDefault()?.Header;

            if (header != null)
            {
                var defLegJointType = AlvaNix.TubeRules.GetJointType(this.Type.Code == HeatExchangerCode._2G);
                var tube = this.TubesData.Tube;
                //compute leg tube joints
                var supportedLegTubeJoints = header.SupportedLegs.SelectManyDistinct(v => v.Item.GetSupportedJoints(tube)).FilterBy(this.NormsData, this.OperatingConditions).ToArray();

                //compute leg header joints
                var supportedLegHeaderJoints = this.TubesData.Tube.SupportedLegs.SelectManyDistinct(v => v.Item.GetSupportedJoints(header)).FilterBy(this.NormsData, this.OperatingConditions).ToArray();

                // A stored joint takes priority over the preferred joint type, as for bends.
                var defLegTubeJoint = this.TubesData.LegTubeJoint ?? supportedLegTubeJoints.FirstOrDefault(v => v.Type == defLegJointType);
                var defLegHeaderJoint = this.TubesData.LegHeaderJoint ?? supportedLegHeaderJoints.FirstOrDefault(v => v.Type == defLegJointType);

                // Each of the two joints is checked against its own filtered set, with that set's
                // first element as the fallback.
                this.TubesData.LegTubeJoint = Utilities.GetIfContains(supportedLegTubeJoints, defLegTubeJoint, supportedLegTubeJoints.FirstOrDefault());
                this.TubesData.LegHeaderJoint = Utilities.GetIfContains(supportedLegHeaderJoints, defLegHeaderJoint, supportedLegHeaderJoints.FirstOrDefault());

                //leg tube supported legs
                var legTubeLegs = tube.SupportedLegs
                    .Where(v => v.Joint == this.TubesData.LegTubeJoint)
                    .Select(v => v.Item);
                //leg header supported legs
                var legHeaderLegs = header.SupportedLegs
                    .Where(v => v.Joint == this.TubesData.LegHeaderJoint)
                    .Select(v => v.Item);

                //get common legs
                var commonLegs = legTubeLegs.Intersect(legHeaderLegs);

                //select min cost
                this.TubesData.Leg = commonLegs.OrderBy(v => v.Cost).FirstOrDefault(v => this.OperatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, double.PositiveInfinity));
            }
            else
            {
                this.TubesData.LegTubeJoint = null;
                this.TubesData.LegHeaderJoint = null;
                this.TubesData.Leg = null;
            }
        }
        public void ComputeDefaultJointedCapillarSockets()
        {
            // Sockets are chosen against the capillary of the first gas circuit only.
            var capillar = this.GasCircuitsData.FirstOrDefault()?.Capillar;
            // All three conditions must hold; otherwise the socket and both of its joints are
            // cleared.
            if (this.HasCapillarSockets && capillar is not null && this.GasCircuitsCount > 0)
            {
                var defCapillarSocketJointType = AlvaNix.TubeRules.GetJointType(this.Type.Code == HeatExchangerCode._2G);
                var tube = this.TubesData.Tube;
                //compute capillar socket tube joints
                var supportedCapillarSocketTubeJoints = capillar.SupportedCapillarSockets.SelectManyDistinct(v => v.Item.GetSupportedJoints(tube)).FilterBy(this.NormsData, this.OperatingConditions).ToArray();

                //compute capillar socket capillar joints
                var supportedCapillarSocketCapillarJoints = this.TubesData.Tube.SupportedCapillarSockets.SelectManyDistinct(v => v.Item.GetSupportedJoints(capillar)).FilterBy(this.NormsData, this.OperatingConditions).ToArray();

                var defLegTubeJoint = this.TubesData.CapillarSocketTubeJoint ?? supportedCapillarSocketTubeJoints.FirstOrDefault(v => v.Type == defCapillarSocketJointType);
                var defLegHeaderJoint = this.TubesData.CapillarSocketCapillarJoint ?? supportedCapillarSocketCapillarJoints.FirstOrDefault(v => v.Type == defCapillarSocketJointType);

                // The same keep-or-fallback selection as for legs, applied to the tube side and
                // the capillary side.
                this.TubesData.CapillarSocketTubeJoint = Utilities.GetIfContains(supportedCapillarSocketTubeJoints, defLegTubeJoint, supportedCapillarSocketTubeJoints.FirstOrDefault());
                this.TubesData.CapillarSocketCapillarJoint = Utilities.GetIfContains(supportedCapillarSocketCapillarJoints, defLegHeaderJoint, supportedCapillarSocketCapillarJoints.FirstOrDefault());

                //tube supported capillar sockets
                var legTubeLegs = tube.SupportedCapillarSockets
                    .Where(v => v.Joint == this.TubesData.CapillarSocketTubeJoint)
                    .Select(v => v.Item);
                //capillar supported capillar sockets
                var legHeaderLegs = capillar.SupportedCapillarSockets
                    .Where(v => v.Joint == this.TubesData.CapillarSocketCapillarJoint)
                    .Select(v => v.Item);

                //get common capillar sockets
                var commonLegs = legTubeLegs.Intersect(legHeaderLegs);

                //select min cost
                this.TubesData.CapillarSocket = commonLegs.OrderBy(v => v.Cost).FirstOrDefault(v => this.OperatingConditions.AllowsParameters(v.MinTemp, v.MaxTemp, double.PositiveInfinity));
            }
            else
            {
                this.TubesData.CapillarSocketTubeJoint = null;
                this.TubesData.CapillarSocketCapillarJoint = null;
                this.TubesData.CapillarSocket = null;
            }
        }

        public void ComputeDefaultDocumentations()
        {
            // ASME turns on the U stamp and all eight documents listed below.
            if (this.NormsData.IsAsme)
            {
                this.NormsData.IsUStamp = true;
                this.ExtraData.HasMaterialCertification = true;
                this.ExtraData.HasWeldingBook = true;
                this.ExtraData.HasDrawing2D = true;
                this.ExtraData.HasOperatingManual = true;
                this.ExtraData.HasQCP = true;
                this.ExtraData.HasStainlessSteelLabel = true;
                this.ExtraData.HasMechanicalCalculations = true;

            }
            else
            {
                this.NormsData.IsUStamp = false;
                // Categories above II turn on six documents. The lower branch turns off five of
                // them and leaves HasDrawing2D at its earlier value.
                if (this.NormsData.PedCategory > PedCategory.II)
                {
                    this.ExtraData.HasMaterialCertification = true;
                    this.ExtraData.HasWeldingBook = true;
                    this.ExtraData.HasDrawing2D = true;
                    this.ExtraData.HasQCP = true;
                    this.ExtraData.HasStainlessSteelLabel = true;
                    this.ExtraData.HasMechanicalCalculations = true;
                }
                else
                {
                    this.ExtraData.HasMaterialCertification = false;
                    this.ExtraData.HasWeldingBook = false;
                    this.ExtraData.HasQCP = false;
                    this.ExtraData.HasStainlessSteelLabel = false;
                    this.ExtraData.HasMechanicalCalculations = false;
                }
                // An operating manual is required for any category above None.
                this.ExtraData.HasOperatingManual = this.NormsData.PedCategory > PedCategory.None;
            }
        }
    }
}
