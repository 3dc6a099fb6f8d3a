/*
 * Builds the office, bend, leg, pickling, handling, packing, general-cost and filler cost lines
 * for a heat exchanger. Purchased or charged items go into stockItems as ItemBillOfMaterials, and
 * time-priced phases go into manufacturing as ManufacturingBillOfMaterials. Every time-priced
 * entry follows one pattern: the time is multiplied by PriceRules.MachineryAmortisation of a
 * machinery looked up by key, and labor is LaborHourlyRate times the time divided by
 * Utils.HOUR_TO_SECOND. Items, machineries and extra costs are all fetched by key from
 * GenericItems, Machineries and the project's DataProvider. No method here clears a list, so
 * calling one twice appends its entries twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// Contiene todos los datos asociados a las listas de material
    /// </summary>
    public sealed partial class BillOfMaterialsData: ObservableObject
    {
        #region Public Methods
        /// <summary>
        /// Computes the office's final BOM.
        /// </summary>
        /// <param name="he">heat exchanger.</param>
        public void ComputeOfficesManufBOM(HeatExchanger he)
        {
            // Every office entry below is booked against this generic item. The PED item is used
            // only for the single certification cost line.
            StockItem generic = GenericItems["0990030000001"];
            StockItem PED = GenericItems["0990030000020"];

            // Starts at zero and stays zero unless the PED category branch or the U stamp branch
            // adds certification costs. The line is added to the BOM even when it stays zero.
            decimal extraCostAsmeCertificationTotal = 0.0M;

            // The finned length, in mm, drives the per-piece office time factor below.
            var he_FinnedLength_mm = he.FinnedLength;
            // Computing Technical Office Time:
            var techHoursRate = (0.300 + (he_FinnedLength_mm - 300) * 0.45945945945945945946E-3);//HrPerPieza
            // The factor rises linearly from 0.3 at 300 mm to 2.0 at 4000 mm, since 1.7 / 3700
            // equals the slope constant, and is clamped outside that range. For example, 1000 mm
            // gives 0.3 + 700 × 0.000459 ≈ 0.62.
            techHoursRate = Math.Max(0.3, Math.Min(2.0, techHoursRate));
            // Times are built in seconds, as minutes × 60 or hours × 60 × 60, and spread over the
            // batch. For example, batch 10 and factor 0.62 give 1800 / 10 × 0.62 ≈ 112 s.
            var technicalOfficeTime = 30 * 60.0 / he.BatchCount * techHoursRate;
            var qualityOfficeTime = 06 * 60.0 / he.BatchCount * techHoursRate;//6 min for each quality control performed
            // Administration time is a fixed 400 s per batch, scaled by the same length factor.
            var administrationOfficeTime = 400.0 / he.BatchCount * techHoursRate;

            // Back office time is 12 minutes per batch, split as the existing comment states,
            // scaled by the length factor.
            var backOfficeTime = (08 + 04) * 60 / he.BatchCount * techHoursRate;//8 to zip + 4 to seal

            if (he.ExtraData.IsConstructionAsPerSample)
            {
                // Like the other additions, these 3 hours are divided by the batch size, so the
                // sample-construction time is spread over the pieces.
                technicalOfficeTime += 3 * 60 * 60.0 / he.BatchCount;
            }

            // A floating frame adds 2 hours per batch to technical time.
            if (he.FrameData.IsFrameFloating)
            {
                technicalOfficeTime += 2.0 * 60 * 60 / he.BatchCount;
            }

            // Computing Frame parts office extra time:
            if (he.FrameData.VerticalSupportsCount > 0)
            {
                // Each vertical support adds 10 minutes per batch. The same rule applies to
                // horizontal supports and intermediate trays below.
                technicalOfficeTime += (he.FrameData.VerticalSupportsCount * 10) * 60 / he.BatchCount;
            }

            if (he.FrameData.HorizontalSupportsCount > 0)
            {
                technicalOfficeTime += (he.FrameData.HorizontalSupportsCount * 10) * 60 / he.BatchCount;
            }

            if (he.FrameData.IntermediateTraysCount > 0)
            {
                technicalOfficeTime += (he.FrameData.IntermediateTraysCount * 10) * 60 / he.BatchCount;
            }

            // Computing Drop Trayextra time:
            if (he.FrameData.DripTrayType != DripTrayType.None)
            {
                // A partial drip tray costs 30 minutes per batch. Any other drip tray type that is
                // not None costs 10 minutes.
                technicalOfficeTime += he.FrameData.DripTrayType == DripTrayType.Partial ? 30.0 * 60.0 / (double)he.BatchCount : 10.0 * 60.0 / (double)he.BatchCount;
            }

            // Computing Drop Eliminators office extra time:
            if (he.DropEliminatorData.Type != DropEliminatorType.None)
            {
                // Drop eliminators add 10 minutes per batch for each intermediate tray, counting
                // at least one even when there are no trays.
                technicalOfficeTime += (10 * 60.0) / he.BatchCount * Math.Max(1, he.FrameData.IntermediateTraysCount);
            }

            // Computing Cover Box office extra time:
            if (he.FrameData.CoverBoxType != CoverBoxType.None)
            {
                // Any cover box type other than None adds a flat 10 minutes per batch.
                technicalOfficeTime += 10 * 60.0 / he.BatchCount;
            }

            // Computing Pressure Design Code office extra time:
            if (he.NormsData.IsPed || he.NormsData.IsAsme || he.NormsData.IsEn)
            {
                if (he.NormsData.PedClassification.Category == PedCategory.I)
                {
                    technicalOfficeTime += 10 * 60.0 / he.BatchCount;
                }
                else if (he.NormsData.PedClassification.Category == PedCategory.II)
                {
                    technicalOfficeTime += (60 * 60.0) / he.BatchCount;
                    qualityOfficeTime += 10 * 60.0 / he.BatchCount;
                }
                else if (he.NormsData.PedClassification.Category > PedCategory.II)
                {
                    technicalOfficeTime += (8 * 60 * 60.0) / he.BatchCount;
                    qualityOfficeTime += (4 * 60 * 60.0) / he.BatchCount;
                    //costo proyecto certificacion PED
                    decimal PED_ProjectApproval = he.Project.DataProvider.ExtraCosts[ExtraCostType.PEDProjectApproval].Cost / he.BatchCount;
                    // Project approval is divided evenly over the batch, while inspection cost is
                    // spread by PriceRules.ComputeExtraCostsForPiece using the cost's
                    // AppliedToQuantity.
                    decimal PED_InspectionPrice = PriceRules.ComputeExtraCostsForPiece(he.Project.DataProvider.ExtraCosts[ExtraCostType.PEDInspection].Cost,
                            he.BatchCount,
                            he.Project.DataProvider.ExtraCosts[ExtraCostType.PEDInspection].AppliedToQuantity);

                    // The category III/IV certificate cost is taken whole and is not divided by
                    // the batch count.
                    decimal PED_CertificateCat_III_IV = he.Project.DataProvider.ExtraCosts[ExtraCostType.PEDCertificateCat_III_IV].Cost;
                    // This is a plain assignment, which works because it is the first contribution
                    // to the total. The U stamp costs below are added on top of it.
                    extraCostAsmeCertificationTotal = PED_ProjectApproval + PED_InspectionPrice + PED_CertificateCat_III_IV;
                }
            }

            // Computing ASME Certificate office extra time:
            if (he.NormsData.IsAsme)
            {
                // The category is compared by its integer value here and in the U stamp lines, not
                // by enum member as in the branch above.
                if ((int)he.NormsData.PedClassification.Category < 3)
                {
                    if (he.NormsData.IsUStamp == false)
                    {
                        // For ASME without a U stamp at the lower categories, 8 h technical and 4
                        // h quality are added per batch.
                        technicalOfficeTime += (8 * 60 * 60.0) / he.BatchCount;
                        qualityOfficeTime += (4 * 60 * 60.0) / he.BatchCount;
                    }
                }

                if (he.NormsData.IsUStamp) //+-20h more for the U stamp certification
                {
                    // With a U stamp, technical time is 8 h at category value ≤ 2 and 4 h above
                    // it. Quality time is 16 h or 12 h by the same test.
                    technicalOfficeTime += (int)he.NormsData.PedClassification.Category <= 2 ? 8 * 60 * 60.0 / he.BatchCount : 4 * 60 * 60 / he.BatchCount;
                    qualityOfficeTime += (int)he.NormsData.PedClassification.Category <= 2 ? 16 * 60 * 60.0 / he.BatchCount : 12 * 60 * 60 / he.BatchCount;

                    //costo proyecto certificacion PED
                    decimal ASME_U_Stamp_ProjectApproval = he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_StampProjectApproval].Cost / he.BatchCount;

                    // Both inspection costs are spread per piece the same way as the PED
                    // inspection, from their own AppliedToQuantity.
                    decimal ASME_U_Stamp_IntermInspec_Price = PriceRules.ComputeExtraCostsForPiece(he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_StampIntermInspec].Cost, he.BatchCount, he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_StampIntermInspec].AppliedToQuantity);//costo de inspección proporcional a la cantidad
                    decimal ASME_U_Stamp_FinalInpsection_Price = PriceRules.ComputeExtraCostsForPiece(he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_StampFinalInpsection].Cost, he.BatchCount, he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_StampFinalInpsection].AppliedToQuantity);// costo de inspección proporcional a la cantidad

                    // ass is the nameplate-after-coating cost, which applies only when a polymeric
                    // coating is set.
                    decimal ass = 0M;
                    if (he.PolymericCoating != Coating.NONE)
                    {
                        // When the cost covers more than one piece, it is charged once per started
                        // group and shared over the batch. For example, cost 300, group 5 and
                        // batch 12 give ceil(2.4) = 3, so 300 × 3 / 12 = 75 per piece. Otherwise
                        // the full cost applies to each piece.
                        ass = he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_Stamp_NameplateAfterCoating].AppliedToQuantity > 1
                            ? he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_Stamp_NameplateAfterCoating].Cost * (decimal)Math.Ceiling((decimal)he.BatchCount / (decimal)he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_Stamp_NameplateAfterCoating].AppliedToQuantity) / (decimal)he.BatchCount
                            : he.Project.DataProvider.ExtraCosts[ExtraCostType.ASME_U_Stamp_NameplateAfterCoating].Cost;
                    }

                    // Adds to whatever the PED branch set, so PED and U stamp costs accumulate
                    // into one line.
                    extraCostAsmeCertificationTotal += ASME_U_Stamp_ProjectApproval + ASME_U_Stamp_IntermInspec_Price + ASME_U_Stamp_FinalInpsection_Price + ass;
                }
            }

            // BOM:
            stockItems.Add(new ItemBillOfMaterials(PED, StockItemSubType.Undefined, 1, extraCostAsmeCertificationTotal, 0.0, null, null, "PED ASME Certification"));

            // Each office uses its own machinery's amortisation rate and labor rate. Labor divides
            // the time by Utils.HOUR_TO_SECOND because the times above are in seconds.
            var m = Machineries["ACME Technical Office"];
            var technicalOfficeHoursPrice = (decimal)technicalOfficeTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost, m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            // The time is passed twice, once beside the amortised price and once beside the labor
            // cost.
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined, ManufacturingPhaseType.TechnicalOfficeHours, 1, technicalOfficeTime, technicalOfficeHoursPrice, technicalOfficeTime, (decimal)(m.LaborHourlyRate * technicalOfficeTime / Utils.HOUR_TO_SECOND)));

            // Quality office time includes the base 6 minutes plus any PED and ASME additions.
            m = Machineries["ACME Quality Office"];
            var qualityOfficeHoursPrice = (decimal)qualityOfficeTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost, m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined, ManufacturingPhaseType.QualityOfficeHours, 1, qualityOfficeTime, qualityOfficeHoursPrice, qualityOfficeTime, (decimal)(m.LaborHourlyRate * qualityOfficeTime / Utils.HOUR_TO_SECOND)));

            // Administration time has no additions beyond the base formula.
            m = Machineries["ACME Administration Office"];
            var administrationOfficeHoursPrice = (decimal)administrationOfficeTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost, m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined, ManufacturingPhaseType.AdministrationOfficeHours, 1, administrationOfficeTime, administrationOfficeHoursPrice, administrationOfficeTime, (decimal)(m.LaborHourlyRate * administrationOfficeTime / Utils.HOUR_TO_SECOND)));

            // Back office time is priced the same way as the other office times.
            m = Machineries["ACME Back Office"];
            var backOfficeHoursPrice = (decimal)backOfficeTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost, m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined, ManufacturingPhaseType.BackOfficeHours, 1, backOfficeTime, backOfficeHoursPrice, backOfficeTime, (decimal)(m.LaborHourlyRate * backOfficeTime / Utils.HOUR_TO_SECOND)));
        }

        /// <summary>
        /// Computes the bends BOM.
        /// </summary>
        /// <param name="he">heat exchanger.</param>
        public void ComputeBendsBOM(HeatExchanger he)
        {
            // Gathers the geometry, material, norm and size inputs needed to decide whether
            // hairpins are supported everywhere.
            var geometryType = he.Geometry.Code;
            var tubeMaterialType = he.TubesData.Tube.MaterialType;
            // Bare tubes have no fin, so MaterialType.None is passed in place of a fin material.
            var finMaterialType = he.FinsData.HasBareTubes ? MaterialType.None : he.FinsData.Fin.MaterialType;
            var category = he.NormsData.PedClassification.Category;
            var governingLaw = he.NormsData.GoverningLaws;
            var hexCode = he.Type.Code;

            var finnedLength = he.FinnedLength;
            var tubeThickness = he.TubesData.Tube.Thickness;
            var tubesPerRowCount = he.TubesPerRowCount;
            var rowsCount = he.RowsCount;
            var fedLinesCount = he.GetFedLinesCount();

            var totalTubesCount = tubesPerRowCount * rowsCount;
            // The same flag drives the count, the weight and the cost below, so all three stay
            // consistent with each other.
            var hairpinsSupportedEverywhere = TubeRules.AreHairpinsSupportedEverywhere(geometryType, tubeMaterialType, tubeThickness, governingLaw, category, finMaterialType, finnedLength, tubesPerRowCount, he.CircuitsCount, false, rowsCount, fedLinesCount, hexCode);

            var bc = TubeRules.GetBendsCount(totalTubesCount, he.CircuitsCount, hairpinsSupportedEverywhere, he.WorkingPosition.HasOppositeHeaders);
            // Weight is computed from the fed line count, while the count and the cost use
            // CircuitsCount.
            var bgw = he.TubesData.GetBendsGrossWeight(totalTubesCount, fedLinesCount, hairpinsSupportedEverywhere, he.WorkingPosition.HasOppositeHeaders);
            var bp = he.TubesData.GetBendsCost(totalTubesCount, he.CircuitsCount, hairpinsSupportedEverywhere, he.WorkingPosition.HasOppositeHeaders);

            // Nothing is added when the rules yield zero bends.
            if (bc > 0)
            {
                // Adds a single line with quantity bc, cost bp and gross weight bgw, using the
                // tube data's bend item.
                stockItems.Add(new ItemBillOfMaterials(he.TubesData.Bend, StockItemSubType.Undefined, bc, bp, bgw, null, null));
            }
        }

        /// <summary>
        /// Computes the legs BOM.
        /// </summary>
        /// <param name="he">heat exchanger.</param>
        public void ComputeLegsBOM(HeatExchanger he)
        {
            // Sums the fed circuits across all gas circuits. An empty collection yields 0.
            var fedCircuitsCount = he.GasCircuitsData.Select(v => v.FedCircuitsCount).Sum();
            var lc = TubeRules.GetLegsCount(he.CircuitsCount, fedCircuitsCount);
            var hasLegs = TubeRules.HasLegs(he.Geometry.Code, he.TubesData.Tube.MaterialType, he.TubesData.Tube.Thickness, he.FinnedLength, he.TubesPerRowCount, he.CircuitsCount, he.Weight, he.RowsCount, he.WorkingPosition.HasOppositeHeaders);

            // A leg line is added only when the count is positive and the rules say the exchanger
            // has legs. Both sides are evaluated here.
            if (lc > 0 & hasLegs)
            {
                // Weight and cost both derive from the same leg count.
                var lgw = he.TubesData.GetLegsGrossWeight(lc);
                var lp = he.TubesData.GetLegsCost(lc);
                stockItems.Add(new ItemBillOfMaterials(he.TubesData.Leg, StockItemSubType.Undefined,
                                                       lc, lp, lgw, null, null));
            }
        }

        /// <summary>
        /// Compute the Pickling charges.
        /// </summary>
        /// <param name="he">Heat Exchanger.</param>
        public void ComputePicklingBillOfMaterial(HeatExchanger he)
        {
            // Every pickling line is booked against this generic item, with the matching extra
            // cost's description as its label.
            StockItem generic = GenericItems["0990030000001"];

            var totalTubesCount = he.RowsCount * he.TubesPerRowCount;

            var finMaterialType = he.FinsData.HasBareTubes ? MaterialType.None : he.FinsData.Fin.MaterialType;
            var geometryType = he.Geometry.Code;
            var tubeMaterialType = he.TubesData.Tube.Material.Type;
            var tubeThickness = he.TubesData.Tube.Thickness;
            var governingLaw = he.NormsData.GoverningLaws;

            // Repeats the hairpin support test from ComputeBendsBOM so the bend count here matches
            // the one in the bends BOM.
            var hairpinsSupportedEverywhere = TubeRules.AreHairpinsSupportedEverywhere(geometryType, tubeMaterialType,
                                                                tubeThickness, governingLaw, he.NormsData.PedClassification.Category, finMaterialType,
                                                                he.FinnedLength, he.TubesPerRowCount, he.CircuitsCount, false,
                                                                he.RowsCount, he.GetFedLinesCount(), he.Type.Code);

            var bc = TubeRules.GetBendsCount(totalTubesCount, he.CircuitsCount, hairpinsSupportedEverywhere, he.WorkingPosition.HasOppositeHeaders);
            // lc counts the joints to pickle, two per bend or circuit. For example, 20 bends and 4
            // circuits give 2 × 24 = 48.
            var lc = 2 * (bc + he.CircuitsCount);

            // All five extra costs are looked up before the switch, whichever case is taken.
            ExtraCost LocalPickling = he.Project.DataProvider.ExtraCosts[ExtraCostType.LocalPickling];
            ExtraCost PicklingInAcidBath = he.Project.DataProvider.ExtraCosts[ExtraCostType.PicklingInAcidBath];
            ExtraCost InternalPickling = he.Project.DataProvider.ExtraCosts[ExtraCostType.InternalPickling];
            ExtraCost LocalInternalPickling = he.Project.DataProvider.ExtraCosts[ExtraCostType.LocalInternalPickling];
            ExtraCost InternalBathPickling = he.Project.DataProvider.ExtraCosts[ExtraCostType.InternalBathPickling];

            // Only the five priced cases add a line and set PicklingCost. None, InnerBath and any
            // other value leave both stockItems and PicklingCost untouched.
            switch (he.PicklingType)
            {
                case PicklingTypes.Outer:
                    // Local outer pickling is priced per joint, and the line's quantity is the
                    // joint count lc.
                    var outerPicklingPrice = LocalPickling.Cost * lc;

                    stockItems.Add(new ItemBillOfMaterials(generic, StockItemSubType.Undefined,
                                                           lc, outerPicklingPrice, 0.0, null, null, LocalPickling.Description));
                    // Set property
                    PicklingCost = outerPicklingPrice;
                    break;

                case PicklingTypes.OuterBath:
                    // Bath pickling is priced by exchanger weight, plus a fixed 120 shared over
                    // the batch. For example, a batch of 4 adds 30.
                    var totalOuterBath = PicklingInAcidBath.Cost * (decimal)he.Weight + 120.0M / he.BatchCount;

                    stockItems.Add(new ItemBillOfMaterials(generic, StockItemSubType.Undefined,
                                                           1, totalOuterBath, 0.0, null, null, PicklingInAcidBath.Description));
                    // Set property
                    PicklingCost = totalOuterBath;
                    break;

                case PicklingTypes.Inner:
                    // Internal pickling is priced by inner volume, plus the same 120 / BatchCount.
                    var totalInternalPickling = InternalPickling.Cost * (decimal)he.InnerVolume + 120.0M / he.BatchCount;

                    stockItems.Add(new ItemBillOfMaterials(generic, StockItemSubType.Undefined,
                                                           1, totalInternalPickling, 0.0, null, null, InternalPickling.Description));
                    // Set property
                    PicklingCost = totalInternalPickling;
                    break;

                case PicklingTypes.OuterInner:
                    // Combines local outer pickling per joint with internal pickling by volume,
                    // but adds the fixed 120 / BatchCount only once.
                    var totalOuterInner = LocalPickling.Cost * lc + InternalPickling.Cost * (decimal)he.InnerVolume + 120.0M / he.BatchCount;

                    // Uses the LocalInternalPickling description, although its prices come from
                    // LocalPickling and InternalPickling.
                    stockItems.Add(new ItemBillOfMaterials(generic, StockItemSubType.Undefined,
                                                           1, totalOuterInner, 0.0, null, null, LocalInternalPickling.Description));
                    // Set property
                    PicklingCost = totalOuterInner;
                    break;

                case PicklingTypes.OuterBathInner:
                    // Combines bath pickling by weight with internal pickling by volume, plus one
                    // fixed 120 / BatchCount.
                    var totalOuterBathInner = PicklingInAcidBath.Cost * (decimal)he.Weight + InternalPickling.Cost * (decimal)he.InnerVolume + 120.0M / he.BatchCount;

                    // Uses the InternalBathPickling description as the label for the combined
                    // price.
                    stockItems.Add(new ItemBillOfMaterials(generic, StockItemSubType.Undefined,
                                                           1, totalOuterBathInner, 0.0, null, null, InternalBathPickling.Description));
                    // Set property
                    PicklingCost = totalOuterBathInner;
                    break;

                case PicklingTypes.None:
                case PicklingTypes.InnerBath:
                default:
                    break;
            }
        }


        /// <summary>
        /// Computes the Handling BOM.
        /// </summary>
        /// <param name="he">heat exchanger.</param>
        /// <param name="productionTime">The production time.</param>
        public void ComputeHandlingManufBillOfMaterial(HeatExchanger he, double productionTime)
        {
            StockItem generic = GenericItems["0990030000001"];

            // extraTime is a factor applied to productionTime, not an absolute time. It starts at
            // 0.1 and grows with length, weight and tube material.
            var extraTime = .1;// Adds .1 hr of handling per unit.

            if (he.FinnedLength > 4000)
            {
                // Adds 0.01 for each started metre beyond 4000 mm. For example, 5500 mm gives
                // ceil(1.5) = 2, which adds 0.02.
                extraTime += (Math.Ceiling((he.FinnedLength - 4000) / 1000) / 100);
            }

            if (he.Weight > 2000)
            {
                extraTime += 0.05;
            }

            // Copper, iron and steel tube groups add 0.15. For example, a 5500 mm copper unit over
            // 2000 kg gets 0.1 + 0.02 + 0.05 + 0.15 = 0.32.
            if (he.TubesData.Tube.MaterialGroup == MaterialGroupType.Copper
             || he.TubesData.Tube.MaterialGroup == MaterialGroupType.Iron
             || he.TubesData.Tube.MaterialGroup == MaterialGroupType.Steel)
            {
                extraTime += 0.15;
            }

            // The handling time is a fraction of the caller's production time, so it shares that
            // time's unit.
            var proTime = productionTime * extraTime;
            var m = Machineries["ACME Handling"];
            // Priced like the office entries, with the handling machinery's amortisation and labor
            // rate.
            var handlingHoursPrice = (decimal)proTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost,
                                         m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);

            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined,
                                                               ManufacturingPhaseType.HandlingHours, 1, proTime, handlingHoursPrice, proTime, (decimal)(m.LaborHourlyRate * proTime / Utils.HOUR_TO_SECOND)));
        }

        /// <summary>
        /// Computes the Packing BOM.
        /// </summary>
        /// <param name="finnedDimensions">The finned dimensions.</param>
        /// <param name="packingType">Type of the packing.</param>
        public void ComputePackingManufBillOfMaterial(Dimension finnedDimensions, PackingType packingType)
        {
            StockItem generic = GenericItems["0990030000001"];

            // Base packing time is 240 plus 180 per whole metre of finned length, with the
            // division truncated. For example, 2500 mm gives 240 + 2 × 180 = 600.
            var packingTime = 240 + (int)(finnedDimensions.Length / 1000) * 180;
            double addExtraTime = 0;
            // Every listed packing code sets the same factor of 2. Any code not listed leaves it
            // at 0, so no extra per-metre time is added.
            switch (packingType.Type)
            {
                case PackingCode.AluminumSheet:
                    addExtraTime = 2;
                    break;
                case PackingCode.BubbleWrap:
                    addExtraTime = 2;
                    break;
                case PackingCode.ColdWeatherPack:
                    addExtraTime = 2;
                    break;
                case PackingCode.DesiccantSaches:
                    addExtraTime = 2;
                    break;
                case PackingCode.EndProtectors:
                    addExtraTime = 2;
                    break;
                case PackingCode.Pallet:
                    addExtraTime = 2;
                    break;
                case PackingCode.Skid:
                    addExtraTime = 2;
                    break;
                case PackingCode.SkidWithSacking:
                    addExtraTime = 2;
                    break;
                case PackingCode.SpecialPackaging:
                    addExtraTime = 2;
                    break;
                case PackingCode.Wood:
                    addExtraTime = 2;
                    break;
                case PackingCode.WoodenFramePacking:
                    addExtraTime = 2;
                    break;
            }
            // Adds a fixed 360 plus the factor times the per-metre part. For 2500 mm with a listed
            // code this is 360 + 2 × 360 + 600 = 1680, or 960 without one.
            var totalPackingTime = (6 * 60) + (addExtraTime * ((int)(finnedDimensions.Length / 1000) * 180)) + packingTime;
            var m = Machineries["ACME Packing"];
            // Priced like the other phases, using the packing machinery.
            var packingHoursPrice = (decimal)totalPackingTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost,
                                         m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined,
                                                               ManufacturingPhaseType.PackingHours, 1, totalPackingTime, packingHoursPrice, totalPackingTime, (decimal)(m.LaborHourlyRate * totalPackingTime / Utils.HOUR_TO_SECOND)));
        }

        /// <summary>
        /// Computes the General BOM.
        /// </summary>
        /// <param name="productionTime">The production time.</param>
        public void ComputeGeneralManufBillOfMaterial(double productionTime)
        {
            StockItem generic = GenericItems["0990030000001"];

            // General costs are charged over the whole production time, at the general costs
            // machinery's amortisation rate.
            var m = Machineries["ACME General Costs"];
            var general_Costs_Price_PP = (decimal)productionTime * PriceRules.MachineryAmortisation(m.Cost, m.ResidualValue, m.OperatingLife, m.Interest, m.Power, m.ElectricalCost,
                                     m.YearlyMaintenanceCost, m.YearlyWorkDays, m.DailyWorkHours);
            // Unlike the other phases, this one passes 0.0 instead of repeating the time as the
            // second time argument. Labor is still computed from productionTime.
            manufacturing.Add(new ManufacturingBillOfMaterials(generic, m, StockItemSubType.Undefined,
                                                               ManufacturingPhaseType.GeneralCostsHours, 1, productionTime, general_Costs_Price_PP,
                                                               0.0, (decimal)(m.LaborHourlyRate * productionTime / Utils.HOUR_TO_SECOND)));
        }

        /// <summary>
        /// Computes the filler BOM.
        /// </summary>
        /// <param name="pipeOD">The pipe od in MM.</param>
        /// <param name="pipeThk">The pipe thickness in MM.</param>
        /// <param name="joint">The joint.</param>
        /// <param name="quantity">The quantity.</param>
        public void ComputeFillerBOM(double pipeOD, double pipeThk, Joint joint, int quantity)
        {
            // Stays 0 for any technology, joint type or configuration not matched below, so the
            // line is still added with zero cost and zero weight.
            double massByJoint = 0.0;

            // Converts the millimetre inputs to metres, which the constants and density formulas
            // below expect.
            pipeOD /= 1000.0;
            pipeThk /= 1000.0;

            if (joint.Technology == JointTechnology.Furnace)
            {
                if (joint.Type == JointType.JointByFlange)
                {
                    // Both constants are in metres: a 0.15 mm added layer and a 10 mm flange
                    // height.
                    var flangeThk = 0.00015;// Flanges are 6 thousandths, so we need a layer of 3 thousadths more
                    var flangeHeight = 0.010;// Flanges height is 10mm.

                    // Small pipes, up to 16.45 mm, use a count-based estimate instead of the ring
                    // volume formula.
                    if (pipeOD <= 0.01645)
                    {
                        // Works on the diameter in mm again. For 12 mm, π × 12 / 2 / 5 ≈ 3.77,
                        // which rounds to 4, minus 1 gives 3, then 3 / 1000 = 0.003. Math.Round
                        // uses banker's rounding by default, so exact halves go to the even
                        // integer.
                        massByJoint = (Math.Round((Math.PI * pipeOD * 1000.0) / 2.0 / 5.0, 0) - 1.0) / 1000.0;
                    }
                    else
                    {
                        // For larger pipes, the flange layer is a ring of thickness flangeThk and
                        // height flangeHeight, multiplied by the filler density.
                        massByJoint = Math.PI * (Math.Pow(pipeOD + (2.0 * flangeThk), 2) - Math.Pow(pipeOD, 2)) * flangeHeight * joint.FillerMetal.Material.Density;
                    }
                }

                // Add filler material to salami joints assuming that all
                // the joints are similar in size.
                if (joint.Type == JointType.JointBySalami)
                {
                    if (joint.Configuration == JointConfiguration.Butt ||
                        joint.Configuration == JointConfiguration.Combined)
                    {
                        // Butt and combined salami joints take the difference between the outer
                        // and inner elliptical circumferences, times twice the wall thickness plus
                        // 1.5 mm, times density.
                        massByJoint = ((HeaderRules.GetSalamiJointCircumference(pipeOD).ellypsCircum - HeaderRules.GetSalamiJointCircumference(pipeOD - (2.0 * pipeThk)).ellypsCircum) *
                                       ((2.0 * pipeThk) + 0.0015))
                                          * joint.FillerMetal.Material.Density;
                    }
                    else if (joint.Configuration == JointConfiguration.Laped)
                    {
                        // Lapped salami joints use the annular area of the pipe wall times twice
                        // the wall thickness, times density.
                        massByJoint = Math.PI *
                                      (Math.Pow(pipeOD / 2, 2) - Math.Pow((pipeOD - (2.0 * pipeThk)) / 2, 2))
                                      * (2.0 * pipeThk)
                                      * joint.FillerMetal.Material.Density;
                    }
                }
            }

            if (joint.Technology == JointTechnology.Orbital)
            {
                // Orbital sleeve joints follow the same shapes as salami joints, but with the
                // thickness term scaled by 1.5 plus a 1.5 mm layer.
                if (joint.Type == JointType.JointBySleeve)
                {
                    var flangeThk = 0.0015;

                    if (joint.Configuration == JointConfiguration.Butt ||
                        joint.Configuration == JointConfiguration.Combined)
                    {
                        massByJoint = ((HeaderRules.GetSalamiJointCircumference(pipeOD).ellypsCircum - HeaderRules.GetSalamiJointCircumference(pipeOD - (2.0 * pipeThk)).ellypsCircum) *
                                       ((2.0 * pipeThk * 1.5) + flangeThk))
                                          * joint.FillerMetal.Material.Density;
                    }
                    else if (joint.Configuration == JointConfiguration.Laped)
                    {
                        massByJoint = Math.PI *
                                      (Math.Pow(pipeOD / 2, 2) - Math.Pow((pipeOD - (2.0 * pipeThk)) / 2, 2))
                                      * (2.0 * pipeThk * 1.5 + flangeThk)
                                      * joint.FillerMetal.Material.Density;
                    }
                    else
                    {
                        // Any other sleeve configuration gets no filler.
                        massByJoint = 0.0;
                    }
                }

                // Add filler material to hole plug joints assuming that all
                // the joints are similar in size.
                if (joint.Type == JointType.HolePlug)
                {
                    // Hole plugs use circumference × thickness² / 2, with a floor of 0.003 so
                    // small pipes still get a minimum amount.
                    massByJoint = Math.Max(HeaderRules.GetSalamiJointCircumference(pipeOD).ellypsCircum * Math.Pow(pipeThk, 2.0) / 2.0, 3E-3);
                }
            }

            // Cost includes the filler's waste factor, while the recorded weight, quantity ×
            // massByJoint, does not. A null filler cost counts as 0.
            stockItems.Add(new ItemBillOfMaterials(joint.FillerMetal, StockItemSubType.Undefined, 1,
                                                   joint.FillerMetal.Cost.GetValueOrDefault() * (decimal)(massByJoint * quantity * (1.0 + joint.FillerMetal.Waste)),
                                                   quantity * massByJoint));
        }
        #endregion


        /// <summary>
        /// Frames the item sub types.
        /// </summary>
        private static readonly HashSet<StockItemSubType> FRAME_ITEM_SUB_TYPES = new HashSet<StockItemSubType>()
        {
            StockItemSubType.MetalSheet_HeadersPlate,
            StockItemSubType.MetalSheet_BendsPlate,
            StockItemSubType.MetalSheet_TopShoulder,
            StockItemSubType.MetalSheet_BottomShoulder,
            StockItemSubType.MetalSheet_BringBackFin,
            StockItemSubType.MetalSheet_HorizontalSupport,
            StockItemSubType.MetalSheet_VerticalSupport,
            StockItemSubType.MetalSheet_CornerStiffener,
            StockItemSubType.MetalSheet_AngularsForFloat,
            StockItemSubType.MetalSheet_SupportsForFloat
        };
    }
}
