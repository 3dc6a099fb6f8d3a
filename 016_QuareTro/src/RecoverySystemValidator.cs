/*
 * Checks a recovery system, a graph of heat exchangers with supply and exhaust roots, and adds
 * error and warning outcomes to a collection the caller supplies. Validate checks the roots
 * against the calculation goal, then the tubes-side fluid, efficiency and air flow balance. It
 * also lets each heat exchanger validate itself, then compares the inlet air temperatures of
 * supply and exhaust roots. ValidateWorkingPointGroup repeats that temperature comparison for each
 * additional working point, pairing supply and exhaust points by GroupId. Both methods return true
 * only when the shared collection holds no Error outcome, including any added before the call, so
 * warnings alone still pass.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    [Serializable]
    public sealed class RecoverySystemValidator
    {
        static private RecoverySystemValidator instance;

        /// <summary>
        /// Instance creates the validator on its first read and returns that same object
        /// afterwards; the private constructor leaves no other way to obtain one.
        /// </summary>
        static public RecoverySystemValidator Instance
        {
            get
            {
                if (instance == null) { instance = new RecoverySystemValidator(); }
                return instance;
            }
        }

        private RecoverySystemValidator() { }

        /// <summary>
        /// Checks for Rs errors, returning False if any error is found
        /// (see returned outcomes), exhaust air and intake air.
        /// </summary>
        /// <param name="rs">Rs to check.</param>
        /// <param name="outcomes">Outcome list to be enriched.</param>
        /// <returns></returns>
        public bool Validate(RecoverySystem rs, ICollection<ValidationOutcome> outcomes)
        {
            // validate each HE
            HeatExchanger[] roots;
            // hes holds every heat exchanger in the graph, roots included; some checks below run
            // over all of them and others filter to roots. outcomes must not be null, since Add is
            // called on it directly.
            HeatExchanger[] hes = rs.Graph.Keys.ToArray();

            // prepare a short description to view as related to every error
            string rsDescShort = string.IsNullOrWhiteSpace(rs.Description) ? "RecSys" : rs.Description[..Math.Min(10, rs.Description.Length)];
            // A blank description becomes "RecSys" and one of up to 10 characters is kept whole; a
            // longer one such as "ABCDEFGHIJKL" is first cut to "ABCDEFGHIJ", then to
            // "ABCDEFG...", so the label never exceeds 10 characters.
            rsDescShort = !string.IsNullOrWhiteSpace(rs.Description) && rs.Description.Length > 10 ? rsDescShort[..7] + "..." : rsDescShort;

            #region Basic checks for valid Rs
            // Rating goal: each root needs positive rows and sections, and no more sections than
            // rows, reported under the graph entry Id rather than the short description.
            // Temperature goal: root inlet air must sit at least 3 degrees from the target supply
            // outlet temperature.
            roots = rs.FindRoots().ToArray();

            foreach (HeatExchanger he in roots)
            {
                if (rs.CalcGoal == RsCalculationGoal.Rating)
                {
                    if (rs.Graph[he].GroupRowsCount <= 0) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRowsZero", rs.Graph[he].Id)); }
                    if (rs.Graph[he].SectionsCount <= 0) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationSectionsZero", rs.Graph[he].Id)); }
                    if (rs.Graph[he].SectionsCount > rs.Graph[he].GroupRowsCount) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationSectionsGreaterThanRows", rs.Graph[he].Id)); }
                }
                else if (rs.CalcGoal == RsCalculationGoal.Temperature)
                {
                    if (he.Purpose == OperationalPurpose.Supply)
                    {
                        // With SupplyOutTemperature 20, a supply root inlet of 18 is above 17 and
                        // fails, while 16 passes.
                        if (he.ThermodynamicData.FinsSide.InletTemp > rs.SupplyOutTemperature - 3.0)
                        {
                            outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOutletTempSupplyOutOfRange", rsDescShort));
                        }
                    }
                    else if (he.Purpose == OperationalPurpose.Exhaust)
                    {
                        // With SupplyOutTemperature 20, an exhaust root inlet of 22 is below 23
                        // and fails, while 24 passes.
                        if (he.ThermodynamicData.FinsSide.InletTemp < rs.SupplyOutTemperature + 3.0)
                        {
                            outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOutletTempSupplyOutOfRange", rsDescShort));
                        }
                    }
                }

            }

            // Only root heat exchangers need a positive tubes-side maximum pressure drop; one root
            // at zero or below adds a single error.
            if (hes.Where(v => rs.IsRoot(v)).Select(he => he.ThermodynamicData.TubesSide.MaxPressureDrop).Any(v => v <= 0.0))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationIntFluidPressureDropZero", rsDescShort));
            }

            // Mixture checks run when any heat exchanger's tubes-side fluid is not a plain liquid.
            // If any of them names a glycol for calculations, the messages use the glycol keys
            // instead of the generic mixture keys.
            if (hes.Select(he => he.ThermodynamicData.TubesSide.Fluid.MixingType).Any(v => v != MixingType.Liquid))
            {
                bool glycolExpected = hes.Select(he => he.ThermodynamicData.TubesSide.Fluid.IdGlycolForCalculations).Any(v => v != 0);
                // A zero concentration on any heat exchanger gives a warning only, and the range
                // checks below are then skipped.
                if (hes.Select(he => he.ThermodynamicData.TubesSide.MixtureConcentration).Any(v => v == 0))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, glycolExpected ? "ValidationGlycolPercZero" : "ValidationMixturePercZero", rsDescShort));
                }
                else
                {
                    // The 0 to 60 bound applies only when every tubes-side fluid is glycol;
                    // otherwise the wider 0 to 95 bound is used, so 70 fails for all-glycol fluids
                    // but passes for a mix.
                    if (!hes.Select(he => he.ThermodynamicData.TubesSide.MixtureConcentration).All(v => v.IsBetween(0.0, 60.0, 0.01))
                        && hes.Select(he => he.ThermodynamicData.TubesSide.Fluid.Id).All(v => v == InternalVectorCode.Glycol))
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, glycolExpected ? "ValidationGlycolPercOutOfRange" : "ValidationMixturePercOutOfRange", rsDescShort));
                    }
                    else if (!hes.Select(he => he.ThermodynamicData.TubesSide.MixtureConcentration).All(v => v.IsBetween(0.0, 95.0, 0.01)))
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, glycolExpected ? "ValidationGlycolPercOutOfRange" : "ValidationMixturePercOutOfRange", rsDescShort));
                    }
                }
            }

            // Goal-specific checks: Efficiency needs MinEfficiency above 0 and at most 100, Rating
            // needs a positive tubes-side flow rate on every heat exchanger, and Temperature
            // allows at most one root supply.
            if (rs.CalcGoal == RsCalculationGoal.Efficiency)
            {
                if (rs.MinEfficiency <= 0.0 || rs.MinEfficiency > 100.0)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationEfficiencyOutOfRange", rsDescShort));
                }
            }
            else if (rs.CalcGoal == RsCalculationGoal.Rating)
            {
                if (hes.Select(he => he.ThermodynamicData.TubesSide.InputUnitFlowRate).Any(v => v <= 0))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationIntFluidFlowRateZero", rsDescShort));
                }
            }
            else if (rs.CalcGoal == RsCalculationGoal.Temperature)
            {
                if (rs.RootSuppliesCount > 1)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTempModeSuppliesCount", rsDescShort));
                }
            }

            foreach (var kvp in rs.Graph)
            {
                // Each heat exchanger adds its own outcomes; the Id of its graph entry is passed
                // as a delegate and is read only when an outcome needs it.
                kvp.Key.Validate(outcomes, () => kvp.Value.Id);
            }

            // if the design goal is to reach a min Efficiency required by EC 2018/1253 then
            // we raise a warning if the Rs is not compliant with the standard but the compliance is not mandatory
            if (rs.CalcGoal == RsCalculationGoal.Efficiency && (rs.EfficiencyType == EfficiencyType.None || rs.EfficiencyType == EfficiencyType.ERP_EN13053))
            {
                // For example, MinEfficiency 65 gives the warning and 68 does not.
                if (rs.MinEfficiency < 68.0)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationERPNotCompliant", rsDescShort));
                }
            }

            // now check for AF-flow rates ratio (between sum of supply and sum of exhaust AF flow rates)
            // we just need the Root HEs
            double sumSupAF = rs.Supplies.Where(v => rs.IsRoot(v.Key)).Sum(k => k.Key.ThermodynamicData.FinsSide.DryAirFlowRate),
                   sumExhAF = rs.Exhausts.Where(v => rs.IsRoot(v.Key)).Sum(k => k.Key.ThermodynamicData.FinsSide.DryAirFlowRate);
            // The ratio is the total dry air flow of supply roots over that of exhaust roots: 3000
            // over 4000 gives 0.75, which is accepted, while 2000 over 4000 gives 0.5, an error
            // when an efficiency type is set.
            double sumRatio = sumSupAF / sumExhAF;

            // EC 1253/2018 - only on ERP
            if (rs.EfficiencyType != EfficiencyType.None && !sumRatio.IsBetween(0.67, 1.50, 0.001))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationERPAirFlowRateOutOfRange", rsDescShort));
            }

            // Valida la temperatura di mandata aria di rinnovo e di espulsione aria di ricircolo
            double[] supInTemp = rs.Supplies.Where(v => rs.IsRoot(v.Key)).Select(k => k.Key.ThermodynamicData.FinsSide.InletTemp).ToArray();
            double[] exhInTemp = rs.Exhausts.Where(v => rs.IsRoot(v.Key)).Select(k => k.Key.ThermodynamicData.FinsSide.InletTemp).ToArray();

            // The first supply and the first exhaust root inlet temperatures are the reference
            // pair; their order decides which side every other pair is expected to be warmer on.
            double lowestSupAFTempInAllSuRoots = supInTemp[0];
            double lowestExhAFTempInAllExRoots = exhInTemp[0];
            bool closeTempErr = false;
            bool incTempErr = false;
            // Every supply inlet is compared with every exhaust inlet. break leaves only the inner
            // loop, so the flags only accumulate across supply roots.
            foreach (double supTemp in supInTemp)
            {
                foreach (double exhTemp in exhInTemp)
                {
                    if (Utils.AreSimilar(exhTemp, supTemp, 3.0, true, true))
                    {
                        closeTempErr = true;
                        break;
                    }
                    // With a reference pair of supply 10 and exhaust 22, a later pair of supply 25
                    // and exhaust 20 reverses the order and sets incTempErr.
                    if (lowestSupAFTempInAllSuRoots < lowestExhAFTempInAllExRoots && supTemp > exhTemp)
                    {
                        incTempErr = true;
                        break;
                    }
                    if (lowestSupAFTempInAllSuRoots > lowestExhAFTempInAllExRoots && supTemp < exhTemp)
                    {
                        incTempErr = true;
                        break;
                    }
                }
            }
            // Each flag adds at most one outcome, however many pairs failed.
            if (closeTempErr) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirInletTempTooClose", rsDescShort)); }
            if (incTempErr) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirInletTempsConsistent", rsDescShort)); }
            #endregion

            // no outcome or only warnings
            return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }

        /// <summary>
        /// Checks the additional working points of root heat exchangers: each root first validates
        /// its own points, then supply and exhaust points sharing a GroupId are compared for close
        /// or reversed inlet temperatures.
        /// </summary>
        public bool ValidateWorkingPointGroup(RecoverySystem rs, ICollection<ValidationOutcome> outcomes)
        {
            string wpname = null;
            var roots = rs.FindRootsGraphData();

            foreach (var kvp in roots)
            {
                kvp.Key.ValidateWorkingPoints(outcomes, () => kvp.Value.Id);
            }

            // here we check for working points too close between supply and exhaust or inconsistents
            var supWPs = roots.Where(v => v.Key.IsSupply).Select(v => v.Key.AdditionalWorkingPoints);
            // supWPs and exhWPs are deferred LINQ queries, so exhWPs is evaluated again for each
            // supply working point in the loops below.
            var exhWPs = roots.Where(v => v.Key.IsExhaust).Select(v => v.Key.AdditionalWorkingPoints);

            var lowestSupTempInAllSuRoots = 0.0;
            var lowestExhTempInAllExRoots = 0.0;
            foreach (IEnumerable<WorkingPoint> supWPwgroup in supWPs)
            {
                foreach (WorkingPoint wpRefSu in supWPwgroup)
                {
                    // The flags and reference temperatures are reset for each supply working
                    // point, so every supply point is judged on its own and gets its own outcomes.
                    bool firstSupRoot = true;
                    bool closeTempErr = false;
                    bool incTempErr = false;

                    foreach (IEnumerable<WorkingPoint> exhWPwgroup in exhWPs)
                    {
                        // FirstOrDefault on a reference type gives null when an exhaust root has
                        // no point with this GroupId; such an exhaust root is skipped.
                        var wpRefEx = exhWPwgroup.FirstOrDefault(w => w.GroupId == wpRefSu.GroupId);
                        // An exhaust root with no point in this group is skipped, so a supply
                        // point whose group has no exhaust match adds nothing.
                        if (wpRefEx == null) { continue; }

                        // checks also for suspect airs temperatures not considering WP commons (Cooling/Heating) and inconsistency between suWPs and exWPs
                        if (wpRefSu.Type == WorkingPointType.Custom && Utils.AreSimilar(wpRefEx.InletTemperature, wpRefSu.InletTemperature, 3.0, true, true))
                        {
                            closeTempErr = true;
                            break;
                        }
                        // The first matching exhaust point, together with this supply point, sets
                        // the reference order; that pair can never fail the reversal test against
                        // itself.
                        if (firstSupRoot)
                        {
                            lowestSupTempInAllSuRoots = wpRefSu.InletTemperature;
                            lowestExhTempInAllExRoots = wpRefEx.InletTemperature;
                            firstSupRoot = false;
                        }
                        if (wpRefSu.Type == WorkingPointType.Custom)
                        {
                            // With a supply point at 30 and a first matched exhaust point at 25, a
                            // second exhaust root at 32 reverses the order and sets incTempErr.
                            if (wpRefSu.InletTemperature < wpRefEx.InletTemperature && lowestSupTempInAllSuRoots > lowestExhTempInAllExRoots)
                            {
                                incTempErr = true;
                                break;
                            }
                            if (wpRefSu.InletTemperature > wpRefEx.InletTemperature && lowestSupTempInAllSuRoots < lowestExhTempInAllExRoots)
                            {
                                incTempErr = true;
                                break;
                            }
                        }
                    }

                    // Outcomes for a working point are labelled with its supply inlet temperature,
                    // for example "WP: 30.00°C".
                    wpname = $"WP: {wpRefSu.InletTemperature:0.00}°C";
                    if (closeTempErr) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirInletTempTooClose", wpname)); }
                    if (incTempErr) { outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirInletTempsConsistent", wpname)); }
                }
            }

            return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }
    }
}
