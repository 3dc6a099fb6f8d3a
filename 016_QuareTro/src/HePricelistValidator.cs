/*
 * Validates a heat exchanger for pricelist use by running the base checks and then adding Error,
 * Warning and Info outcomes to the caller's collection. Its checks cover frame thickness, order
 * line, rows and circuits, packing, working position, testing method, PED category, header layout
 * and connection norms. The boolean result is fixed after those checks: it is false if the base
 * failed or if any Error is anywhere in the collection, including outcomes placed there before the
 * call. A price drift check against a recosted clone and the origin certification checks run
 * afterwards and only add warnings.
 */
using System;
using System.Linq;
using AlvaNix;
using CyreLix;
using Renneren;
using System.Collections.Generic;

namespace QuareTro
{
    /// <summary>
    /// Checks the specified heat exchanger, considering the pricelist requirements (i.e. the heat exchanger has all
    /// required fields filled etc.), including checks for fields which cannot be null while creating a pricelist
    /// (e.g. row_line_id).
    /// </summary>
    public sealed class HePricelistValidator : BaseHeatExchangerValidator
    {
        #region Attributes

        /// <summary>
        /// Created on the first read of Instance, and the private constructor leaves that property
        /// as the only way to get one.
        /// </summary>
        private static HePricelistValidator instance;
        #endregion

        #region Public properties

        public static HePricelistValidator Instance
        {
            get
            {
                if (instance == null)
                    instance = new HePricelistValidator();
                return instance;
            }
        }
        #endregion

        #region Constructor

        private HePricelistValidator() { }
        #endregion

        #region Public methods

        public override bool Validate(HeatExchanger he, ICollection<ValidationOutcome> outcomes, Func<string> heIdentifierGetter)
        {
            // Base outcomes go into the same collection, so they count toward the Error scan and
            // the empty-collection test further down.
            bool result = base.Validate(he, outcomes, heIdentifierGetter);

            #region Frame General Size Validation

            (double minShoulderThickness, double minPlateThickness) = he.FrameData.GetMinimumFrameThickness(he.TubesData.Tube.Material.Type, he.Weight, he.FinnedLength, he.RowsCount);

            // The minimum thicknesses come from tube material, weight, finned length and rows, but
            // they are enforced only when frame thickness is automatic. A plate or shoulder below
            // its minimum raises the error.
            if (he.FrameData.IsFrameAutoThickness)
            {
                if (he.FrameData.Plates.Thickness < minPlateThickness || he.FrameData.Shoulders.Thickness < minShoulderThickness)
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "FrameThicknessTooSmallAuto",
                        heIdentifierGetter?.Invoke()));
            }
            #endregion

            #region Extra data Validation

            // An order line id of zero is treated as missing and counts as an error.
            if (he.OrderLineId == 0)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "RowLineIdZero",
                heIdentifierGetter?.Invoke()));
            #endregion

            #region Mandatory data

            if (he.RowsCount <= 0)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRowsZero",
                    heIdentifierGetter?.Invoke()));

            if (he.CircuitsCount <= 0)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCircuitsZero",
                    heIdentifierGetter?.Invoke()));
            #endregion

            #region Packing

            // A packing that differs from the customer's default is reported only as Info and does
            // not change the result.
            if (he.PackingType != he.Project.Customer.Packing)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "ValidationPackingNotDefault",
                    heIdentifierGetter?.Invoke()));
            #endregion

            #region Check calculation correctness

            // Runs only while the collection is still empty, so any earlier outcome, even the
            // packing Info, skips it. It then raises an Error for zero finned volume, or for a
            // validated exchanger whose total cost is zero. That Error's identifier argument is
            // fixed text rather than the getter's value.
            if (outcomes.Count == 0 && (he.FinnedDimensions.Volume == 0 ||
                 (he.IsValidated && he.TotalCost == (decimal)0)))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error,
                    "Internal binding error. Please report it to the R&D department.", "INTERNAL ERROR"));
            }
            #endregion

            #region Undefined working position

            if (he.WorkingPosition == WorkingPosition.UNDEFINED)
            {
                // Orders and Fake exchangers require a defined working position, while other
                // business types get only a warning.
                if (he.Project.BusinessType == BusinessType.Order || he.Type.Code == HeatExchangerCode.Fake)
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "UndefinedWorkingPosition", heIdentifierGetter?.Invoke()));
                else
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "UndefinedWorkingPosition",
                        heIdentifierGetter?.Invoke()));
            }
            #endregion

            #region Testing method

            if (he.OperatingConditions.TestingMethod == TestingMethod.PublicFlooding ||
                he.OperatingConditions.TestingMethod == TestingMethod.PrivateFlooding)
            {
                // Flooding tests check the overall size. If the tank cannot take the exchanger, a
                // size-exceeded warning is added; otherwise a positive cmMinimumDeltaX is passed
                // as an extra formatter argument in its own warning.
                if (!OperatingConditionsRules.CanUseImmersionTankTest(he.OverallLength, he.OverallHeight, he.OverallDepth, out int cmMinimumDeltaX))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ImmersionTestSizeExceededWarning",
                        heIdentifierGetter?.Invoke()));
                }
                else
                {
                    if (cmMinimumDeltaX > 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ImmersionTestSizeWarning",
                            heIdentifierGetter?.Invoke(), cmMinimumDeltaX));
                    }
                }
            }
            else if (he.OperatingConditions.TestingMethod == TestingMethod.Hydraulic)
            {
                // Hydraulic testing warns only for the outdoor unit, seawater and finned radiator
                // groups. Other groups and other testing methods add nothing.
                if (he.Type.Group == HeatExchangerGroup.OutdoorUnit ||
                    he.Type.Group == HeatExchangerGroup.Seawater ||
                    he.Type.Group == HeatExchangerGroup.FinedRadiator)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "HydraulicTestOnExpCond",
                        heIdentifierGetter?.Invoke()));
                }
            }
            #endregion

            #region PED Classification and Category

            // Raises an Error when the stored and classified categories differ and at least one of
            // them is above NoDirectives. If they differ while both are at or below NoDirectives,
            // only a warning is added.
            if ((he.NormsData.PedClassification.Category > PEDRule.NoDirectives || he.NormsData.PedCategory > PEDRule.NoDirectives)
                && he.NormsData.PedCategory != he.NormsData.PedClassification.Category)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationPEDNotCorresponding",
                    heIdentifierGetter?.Invoke()));
            }
            else if (he.NormsData.PedCategory != he.NormsData.PedClassification.Category)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationPEDNotCorresponding",
                    heIdentifierGetter?.Invoke()));
            }
            #endregion

            #region Working position / CMG compatibility
            int maxFedLines = HeaderRules.GetMaximumFedLines(he.TubesData.Tube.MaterialGroup, he.Type.Code == HeatExchangerCode.Fake, he.WorkingPosition.HasOppositeHeaders);

            // With horizontal headers or horizontal inlets, the position is invalid if there is
            // more than one tube per circuit or more rows than maxFedLines times inlets. For
            // example, 2 fed lines and 3 inlets allow 6 rows, and 7 rows raise the error.
            if ((he.WorkingPosition.HeadersOrientation == WpHeadersOrientation.HorizontalInlets ||
                 he.WorkingPosition.HeadersOrientation == WpHeadersOrientation.Horizontal) &&
                (he.TubesPerCircuitCount > 1 || he.RowsCount > maxFedLines * he.InletsCount))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidWorkingPosition",
                    heIdentifierGetter?.Invoke()));
            }
            #endregion


            #region NPT Connections needed
            // Only the first header is examined. When there are no headers, no connection end item
            // or a non-flange end, nothing is added.
            var firstHeader = he.HeadersData.FirstOrDefault();

            if (firstHeader != null)
            {
                var connectionEnd = firstHeader.ConnectionData.ConnectionEnd;

                if (connectionEnd.Item != null)
                {
                    if (connectionEnd.Item.Group == ConnectionEndGroup.Flange)
                    {
                        if (connectionEnd.Item.Norms.Any(v => v.IsAsmeOnly))
                        {
                            outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "NPTConnectionsNeeded",
                            heIdentifierGetter?.Invoke()));
                        }

                    }
                }
            }
            #endregion

            // Computed before the price and certification sections, which add only warnings, so
            // the returned value does not depend on them.
            bool outcome = result && outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);

            #region Variation between stock price input for target price

            // The comparison runs only for a passing exchanger whose total cost is positive and
            // locked.
            if (outcome && he.TotalCost > 0.0m && he.IsPriceLocked)
            {
                // The clone is given the dummy validator and validated into a throwaway list with
                // no identifier getter. It is then unlocked, price-unlocked and recosted to give
                // the reference price.
                var refHe = he.Clone();
                refHe.Validator = HeDummyValidator.Instance;
                refHe.Validate(new List<ValidationOutcome>(), null);

                refHe.Unlock();
                refHe.UnlockPrice();
                refHe.ComputeCost();

                // Relative drift of at least 5%, e.g. 1050 locked against 1000 reference gives
                // 0.05 and warns; a zero reference cost skips the comparison.
                if (refHe.TotalCost != 0.0m && Math.Abs(1.0m - he.TotalCost / refHe.TotalCost) >= 0.05m)
                {
                    // If prices were updated after the first version was created, the drift is
                    // reported as a stock price variation. Otherwise the warning carries the 5%
                    // threshold and the reference cost as formatter arguments.
                    if (he.Project.DataProvider.SystemData.LastPriceUpdate > he.FirstVersionCreationDate)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "StockPricesVariation",
                            heIdentifierGetter?.Invoke()));
                    }
                    else
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "PriceVariationTooHigh",
                            heIdentifierGetter?.Invoke(), 5.00m, refHe.TotalCost));
                    }
                }
            }
            
            #endregion

            #region Origin certification

            // Applies only when origin certification is requested. A tube or fin without a
            // certificate of origin adds a warning, and a null tube or fin is skipped.
            if (he.ExtraData.HasOriginCertification)
            {
                if (he.TubesData.Tube != null && !he.TubesData.Tube.HasCertificateOfOrigin)
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "MaterialTubesNotCertified",
                    heIdentifierGetter?.Invoke()));
                if (he.FinsData.Fin != null && !he.FinsData.Fin.HasCertificateOfOrigin)
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "MaterialFinsNotCertified",
                    heIdentifierGetter?.Invoke()));
            }

            #endregion

            return outcome;
        }
        #endregion
    }
}
