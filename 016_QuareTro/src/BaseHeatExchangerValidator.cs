/*
 * Checks one heat exchanger configuration against rules on dimensions, materials, coatings, frame,
 * piping, gas circuits, transport size and stock items, and records each finding as a
 * ValidationOutcome with an Error, Warning or Info code. The caller supplies the collection to
 * append to and an optional delegate that names the exchanger; the delegate is invoked for each
 * outcome added, except a few fixed Info messages near the end, so a null delegate yields outcomes
 * with a null identifier. Validate runs every rule in a fixed sequence without stopping at the
 * first failure, and ValidateWorkingPoints applies separate checks to each additional working
 * point. Both return true only when the whole collection, including anything it held before the
 * call, contains no Error outcome, so calling both on one collection makes the second result
 * reflect errors from the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using System.Dynamic;
using QuareTro;
using Newtonsoft.Json;
using System.Data.Common;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// Holds no state of its own; both validation methods are virtual, so a derived validator can
    /// replace either rule set while reusing the same outcome collection and return convention.
    /// </summary>
    [Serializable]
    public abstract class BaseHeatExchangerValidator
    {
        #region Validating & Off-Validating
        /// <summary>
        /// Only appends to outcomes and never clears or removes entries. Rules are independent: a
        /// failing rule does not skip later ones, so one configuration can yield several errors at
        /// once. Rules that read optional parts guard them with null checks or HasBareTubes, but
        /// the main parts (project, frame plates, shoulders, coatings) are read directly.
        /// </summary>
        public virtual bool Validate(HeatExchanger he, ICollection<ValidationOutcome> outcomes,
            Func<string> heIdentifierGetter)
        {
            // Materialised once into an array because the stock items are enumerated twice at the
            // end, by the deprecation rule and by the stock-availability rule.
            var allItems = he.GetStockItems().ToArray();
            double weight = he.Weight;
            // With an alternative grid drop eliminator in the inlet or in both positions, its
            // weight is taken off the local copy. Only the Etam weight rule below reads this
            // reduced value; the frame thickness and folder length rules pass he.Weight unchanged.
            if (he.DropEliminatorData.Type == DropEliminatorType.AlternativeGridInInlet ||
                he.DropEliminatorData.Type == DropEliminatorType.AlternativeGridInBoth)
            {
                weight -= he.DropEliminatorData.GetWeight(he.FinnedLength, he.FinnedHeight);
            }

            // Zero and negative batch counts are both errors.
            if (he.BatchCount <= 0)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationBatchCountZero",
                    heIdentifierGetter?.Invoke()));
            }

            // A delivery date in the past, compared with local DateTime.Now, gives a warning; an
            // unset date gives no warning here.
            if (he.DeliveryDate.HasValue && he.DeliveryDate < DateTime.Now)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "InvalidDeliveryDate",
                    heIdentifierGetter?.Invoke()));
            }
            else if (he.Project.DefaultDeliveryDate != null && he.DeliveryDate == null)
            {
                // Reached only when the exchanger has no delivery date but the project has a
                // default; the project default date is passed as an extra argument to the outcome.
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "DeliveryDateSetToNull",
                    heIdentifierGetter?.Invoke(),
                    he.Project.DefaultDeliveryDate));
            }

            // Each dimensioning mode checks only the inputs it relies on; any other
            // DimensioningType value adds no dimension errors. Zero and negative values are
            // treated alike.
            switch (he.DimensioningType)
            {
                case DimensioningType.FinnedLengthHeight:
                    if (he.TubesPerRowCount <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTubesZero",
                            heIdentifierGetter?.Invoke()));
                    }

                    if (he.FinnedLength <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationFinnedLengthZero",
                            heIdentifierGetter?.Invoke()));
                    }

                    break;
                case DimensioningType.OverallLengthHeight:
                    if (he.OverallHeight <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallHeightZero",
                            heIdentifierGetter?.Invoke()));
                    }

                    if (he.OverallLength <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallLengthZero",
                            heIdentifierGetter?.Invoke()));
                    }

                    // In the three overall-dimension modes a dry air flow rate given in
                    // MeterPerSec is an error, whereas the FinnedLengthHeight mode accepts it.
                    if (he.ThermodynamicData.FinsSide.DryAirFlowRateUnit == AirFlowRateUnit.MeterPerSec)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallMeterPerSecDryAir",
                            heIdentifierGetter?.Invoke()));
                    }

                    break;
                case DimensioningType.OverallLengthOnly:
                    if (he.TubesPerRowCount <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTubesZero",
                            heIdentifierGetter?.Invoke()));
                    }


                    if (he.OverallLength <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallLengthZero",
                            heIdentifierGetter?.Invoke()));
                    }
                    if (he.ThermodynamicData.FinsSide.DryAirFlowRateUnit == AirFlowRateUnit.MeterPerSec)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallMeterPerSecDryAir",
                            heIdentifierGetter?.Invoke()));
                    }

                    break;
                case DimensioningType.OverallHeightOnly:
                    if (he.FinnedLength <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationFinnedLengthZero",
                            heIdentifierGetter?.Invoke()));
                    }

                    if (he.OverallHeight <= 0)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallHeightZero",
                            heIdentifierGetter?.Invoke()));
                    }
                    if (he.ThermodynamicData.FinsSide.DryAirFlowRateUnit == AirFlowRateUnit.MeterPerSec)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationOverallMeterPerSecDryAir",
                            heIdentifierGetter?.Invoke()));
                    }
                    break;
            }

            // A floating frame with Etag coating is an error on its own, and the same
            // configuration can still add the material error from the next block.
            if (he.FrameData.IsFrameFloating && he.MetallicCoating.Code == CoatingType.Etag)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "GalvanizationOnFloatingFrame",
                    heIdentifierGetter?.Invoke()));
            }

            // Only one metallic coating branch runs because of the else-if chain. FinTinning and
            // TubeTinning carry their material test in the branch condition, so a FinTinning coil
            // with copper fins falls through and the TubeTinning test then fails on the coating
            // code, adding nothing.
            if (he.MetallicCoating.Code == CoatingType.Etag)
            {
                // Etag needs every listed part in Corten; one mismatch gives a single error. Fins
                // are skipped for bare-tube units or when no fin is chosen, optional frame parts
                // are skipped when null, headers are skipped when null, and connection ends are
                // only checked when present and not custom.
                if ((!he.FinsData.HasBareTubes && he.FinsData.Fin != null && he.FinsData.Fin.MaterialType != MaterialType.Corten)
                    || he.TubesData.Tube.MaterialType != MaterialType.Corten
                    || he.FrameData.Plates.MaterialType != MaterialType.Corten
                    || he.FrameData.Shoulders.MaterialType != MaterialType.Corten
                    || (he.FrameData.CoverPlate != null &&
                        he.FrameData.CoverPlate.MaterialType != MaterialType.Corten)
                    || (he.FrameData.CoverBox != null && he.FrameData.CoverBox.MaterialType != MaterialType.Corten)
                    || (he.FrameData.IntermediateTray != null &&
                        he.FrameData.IntermediateTray.MaterialType != MaterialType.Corten)
                    || (he.FrameData.HorizontalSupport != null &&
                        he.FrameData.HorizontalSupport.MaterialType != MaterialType.Corten)
                    || (he.FrameData.VerticalSupport != null &&
                        he.FrameData.VerticalSupport.MaterialType != MaterialType.Corten)
                    || (he.HeadersData.Any(v => v.Header != null && v.Header.MaterialType != MaterialType.Corten))
                    || (he.GasCircuitsData.Any(v => v.Capillar.MaterialType != MaterialType.Corten))
                    || he.HeadersData.Any(v =>
                        v.ConnectionData.ConnectionEnd.HasItem &&
                        !v.ConnectionData.ConnectionEnd.Item.IsCustom &&
                        v.ConnectionData.ConnectionEnd.Item.MaterialType != MaterialType.Corten)
                    || (he.FrameData.CornerStiffener != null &&
                        he.FrameData.CornerStiffener.MaterialType != MaterialType.Corten))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "GalvanizationOnNonCsCoil",
                        heIdentifierGetter?.Invoke()));
                }
            }
            else if (he.MetallicCoating.Code == CoatingType.Etam)
            {
                // Same part list as the Etag rule but tested by MaterialGroup against Copper, and
                // without the connection-end test.
                if ((!he.FinsData.HasBareTubes && he.FinsData.Fin != null && he.FinsData.Fin.MaterialGroup != MaterialGroupType.Copper)
                    || he.TubesData.Tube.MaterialGroup != MaterialGroupType.Copper
                    || he.FrameData.Plates.MaterialGroup != MaterialGroupType.Copper
                    || he.FrameData.Shoulders.MaterialGroup != MaterialGroupType.Copper
                    || (he.FrameData.CoverPlate != null &&
                        he.FrameData.CoverPlate.MaterialGroup != MaterialGroupType.Copper)
                    || (he.FrameData.CoverBox != null &&
                        he.FrameData.CoverBox.MaterialGroup != MaterialGroupType.Copper)
                    || (he.FrameData.IntermediateTray != null &&
                        he.FrameData.IntermediateTray.MaterialGroup != MaterialGroupType.Copper)
                    || (he.FrameData.HorizontalSupport != null &&
                        he.FrameData.HorizontalSupport.MaterialGroup != MaterialGroupType.Copper)
                    || (he.FrameData.VerticalSupport != null &&
                        he.FrameData.VerticalSupport.MaterialGroup != MaterialGroupType.Copper)
                    || (he.HeadersData.Any(v => v.Header != null && v.Header.MaterialGroup != MaterialGroupType.Copper))
                    || (he.GasCircuitsData.Any(v => v.Capillar.MaterialGroup != MaterialGroupType.Copper))
                    || (he.FrameData.CornerStiffener != null
                        && he.FrameData.CornerStiffener.MaterialGroup != MaterialGroupType.Copper))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "EtamOnNonCuCoil",
                        heIdentifierGetter?.Invoke()));
                }
            }
            else if (he.MetallicCoating.Code == CoatingType.FinblockTinning)
            {
                // Finblock tinning only concerns the fins (when present) and the tubes, not the
                // frame or headers.
                if ((!he.FinsData.HasBareTubes && he.FinsData.Fin != null && he.FinsData.Fin.MaterialGroup != MaterialGroupType.Copper)
                    || he.TubesData.Tube.MaterialGroup != MaterialGroupType.Copper)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "FinBlockTinningOnNonCuCoil",
                        heIdentifierGetter?.Invoke()));
                }
            }
            else if (he.MetallicCoating.Code == CoatingType.FinTinning &&
                !he.FinsData.HasBareTubes && he.FinsData.Fin != null && he.FinsData.Fin.MaterialGroup != MaterialGroupType.Copper)
            {
                // Only fins are checked; bare-tube coils or coils with no fin selected never
                // trigger this.
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "FinTinningOnNonCuCoil",
                    heIdentifierGetter?.Invoke()));
            }
            else if (he.MetallicCoating.Code == CoatingType.TubeTinning &&
                he.TubesData.Tube.MaterialGroup != MaterialGroupType.Copper)
            {
                // Only the tube material group is checked.
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "TubeTinningOnNonCuCoil",
                    heIdentifierGetter?.Invoke()));
            }

            // Uses the weight reduced by the drop eliminator. Example: OverallHeight 1300,
            // he.Weight 350 and an inlet grid weighing 60 give 290, so no error; without the grid
            // 350 > 300 adds it. Both limits are strict, so exactly 1200 or 300 passes.
            if (he.MetallicCoating.Code == CoatingType.Etam &&
                he.OverallHeight > 1200 &&
                weight > 300)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "EtamWeightTooHigh",
                    heIdentifierGetter?.Invoke()));
            }


            // These pricing warnings appear only when ExcelInterop.USE_EXCEL_PRICE is set, and at
            // most one of the three is added because the first matching branch wins.
            if (he.PicklingType != PicklingTypes.None && ExcelInterop.USE_EXCEL_PRICE)
            {
                // HasFlag lets any combination containing the Internal bit hit this branch, which
                // then hides the two stainless steel warnings.
                if (he.PicklingType.HasFlag(PicklingTypes.Internal))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "Internal pickling is not considered for the price.",
                        heIdentifierGetter?.Invoke()));
                }
                else if (he.IsFullStainlessSteel && he.PicklingType != PicklingTypes.Global)
                {
                    // For full stainless steel coils any pickling value other than exactly Global
                    // warns, including combinations that contain the Global bit.
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "Full Inox Coils always considers acid bath pickling for price.",
                        heIdentifierGetter?.Invoke()));
                }
                else if (!he.IsFullStainlessSteel && he.IsPicklingAvailable &&
                    he.FrameData.Shoulders.MaterialGroup == MaterialGroupType.StainlessSteel &&
                    he.PicklingType != PicklingTypes.AfterWelding)
                {
                    // Applies to coils that are not fully stainless but have stainless shoulders
                    // and pickling available, when the choice differs from AfterWelding.
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "Inox tubes and frame always considers local pickling on welds for price.",
                        heIdentifierGetter?.Invoke()));
                }
            }

            // Independent of the pricing mode above, so a Global pickling can produce both a
            // pricing warning and this Info.
            if (he.PicklingType.HasFlag(PicklingTypes.Global))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "PicklingInfoPurchaseStage",
                    heIdentifierGetter?.Invoke()));
            }

            if (he.PolymericCoating.Code == CoatingType.BlyGoldSecondary ||
                he.PolymericCoating.Code == CoatingType.BlyCu)
            {
                // Depth above 250 or fin pitch above 2.5 warns; the equal values pass.
                if (he.FinnedDepth > 250 || he.FinsData.FinPitch > 2.5)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "BlygoldWarning1",
                        heIdentifierGetter?.Invoke()));
                }
            }

            if (he.PolymericCoating.Code == CoatingType.BlyCu ||
                he.PolymericCoating.Code == CoatingType.BlyDec ||
                he.PolymericCoating.Code == CoatingType.BlyGoldMain ||
                he.PolymericCoating.Code == CoatingType.BlyGoldSecondary)
            {
                // All four Bly coatings are rejected on fins whose material is already epoxy,
                // polyester or hydrophilic aluminium; bare-tube coils and coils with no fin skip
                // the rule.
                if (!he.FinsData.HasBareTubes && he.FinsData.Fin != null && (he.FinsData.Fin.MaterialType == MaterialType.EpoxyAluminum
                    || he.FinsData.Fin.MaterialType == MaterialType.PolyesterAluminum
                    || he.FinsData.Fin.MaterialType == MaterialType.HydrophilicAluminum))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CoatingError1",
                        heIdentifierGetter?.Invoke()));
                }
            }


            var framePartsMaterial = he.FrameData.Plates.MaterialType;
            // Only the first header is looked at. With no headers, or a null first header, the
            // value falls back to the enum's zero value, which then goes through the comparisons
            // below like any other material. The frame material is likewise taken from the plates
            // alone.
            var headerMaterial = he.HeadersData.FirstOrDefault()?.Header?.MaterialType ?? 0;

            if (he.PolymericCoating.Code == CoatingType.None)
            {
                // Copper tubes with Corten headers warn unless both the HeadersAndTubes and Tubes
                // flags are set; missing either one is enough. When this warns the frame
                // recommendation below is not evaluated.
                if (he.TubesData.Tube?.MaterialType == MaterialType.Copper && headerMaterial == MaterialType.Corten &&
                    (!he.PolymericCoatedParts.HasFlag(CoatingApplicability.HeadersAndTubes) ||
                     !he.PolymericCoatedParts.HasFlag(CoatingApplicability.Tubes)))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "NoCoatingButRecommended1",
                        heIdentifierGetter?.Invoke()));
                }
                else if (framePartsMaterial == MaterialType.Corten &&
                    he.FrameData.AssemblyType == FrameAssemblyType.Casing &&
                    he.FrameData.CoverBoxType == CoverBoxType.Temporary)
                {
                    // For a Corten casing frame with a temporary cover box, both the Frame and
                    // Tubes flags must be set to avoid the warning.
                    if (!he.PolymericCoatedParts.HasFlag(CoatingApplicability.Frame) ||
                        !he.PolymericCoatedParts.HasFlag(CoatingApplicability.Tubes))
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "NoCoatingButRecommended2",
                            heIdentifierGetter?.Invoke()));
                    }
                }
            }

            if (he.PolymericCoating.Code == CoatingType.Painting)
            {
                // Plain painting accepts six header materials; a coated header of any other type,
                // including the zero fallback from above, is an error. Headers not marked as
                // coated are not checked.
                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.HeadersAndTubes) &&
                    headerMaterial != MaterialType.Corten &&
                    headerMaterial != MaterialType.Galvanized && headerMaterial != MaterialType.Copper &&
                    headerMaterial != MaterialType.StainlessSteel && headerMaterial != MaterialType.Polymeric &&
                    headerMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartHeadersError",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.Frame) &&
                    framePartsMaterial != MaterialType.Corten &&
                    framePartsMaterial != MaterialType.Galvanized && framePartsMaterial != MaterialType.Copper &&
                    framePartsMaterial != MaterialType.StainlessSteel && framePartsMaterial != MaterialType.Polymeric &&
                    framePartsMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartFrameError",
                        heIdentifierGetter?.Invoke()));
                }
            }
            else if (he.PolymericCoating.Code == CoatingType.EpoxyPainting)
            {
                // Epoxy and polyurethane painting share a narrower list of three accepted
                // materials (Corten, Galvanized, Aluminum), so a copper or stainless header that
                // plain painting accepts is an error here.
                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.HeadersAndTubes) &&
                    headerMaterial != MaterialType.Corten && headerMaterial != MaterialType.Galvanized &&
                    headerMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartHeadersError",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.Frame) &&
                    framePartsMaterial != MaterialType.Corten && framePartsMaterial != MaterialType.Galvanized &&
                    framePartsMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartFrameError",
                        heIdentifierGetter?.Invoke()));
                }
            }
            else if (he.PolymericCoating.Code == CoatingType.PolyurethanePainting)
            {
                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.HeadersAndTubes) &&
                    headerMaterial != MaterialType.Corten && headerMaterial != MaterialType.Galvanized &&
                    headerMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartHeadersError",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.PolymericCoatedParts.HasFlag(CoatingApplicability.Frame) &&
                    framePartsMaterial != MaterialType.Corten && framePartsMaterial != MaterialType.Galvanized &&
                    framePartsMaterial != MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "PaintingPartFrameError",
                        heIdentifierGetter?.Invoke()));
                }
            }
            // For order projects any polymeric or metallic coating adds one Info, regardless of
            // which one.
            if (he.Project.BusinessType == BusinessType.Order)
            {
                if (he.PolymericCoating.Code != CoatingType.None || he.MetallicCoating.Code != CoatingType.None)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "CoatingInfoPurchaseStage",
                        heIdentifierGetter?.Invoke()));
                }
            }
            // Depends on CoatingRules.IsDoubleTinned for the finned depth; this Info can be added
            // alongside the coating Info above.
            if (he.Project.BusinessType == BusinessType.Order &&
                he.MetallicCoating.Code == CoatingType.Etam &&
                CoatingRules.IsDoubleTinned(he.FinnedDepth))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "EtamWithDoublePhase",
                heIdentifierGetter?.Invoke()));
            }

            // A coil that is neither bare-tube nor has a fin selected is an error; bare-tube coils
            // skip the whole fin block.
            if (!he.FinsData.HasBareTubes && he.FinsData.Fin == null)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationNoFinsFound",
                    heIdentifierGetter?.Invoke()));
            }
            else if (!he.FinsData.HasBareTubes)
            {
                // Width the rows need, compared with the fin width for continuous fins. Example:
                // RowPitch 25 and 6 rows give 150; a fin 125 wide fails and reports floor(125 /
                // 25) = 5 as the maximum count, together with the geometry.
                var collarPitchWidth = he.Geometry.RowPitch * he.RowsCount;
                var finWidth = he.FinsData.Fin.Width;
                // Integer count of row pitches that fit inside one fin width, passed to the
                // outcome as an argument; it is computed even when no error is added.
                int maxJointsCount = (int)Math.Floor(finWidth / he.Geometry.RowPitch);
                if (he.FinsData.IsContinuousFin && collarPitchWidth > finWidth)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ContinousFinNotFound",
                        heIdentifierGetter?.Invoke(), maxJointsCount, he.Geometry));
                }
            }

            //============START CUSTOM RULE============
            if (he.TubesData.Tube != null)
            {
                // Needs the tube material, so it only runs when a tube is chosen. Both returned
                // minima are combined by taking the larger one.
                var (minThicknessStd, minThicknessHeight) = he.FrameData.GetMinimumFrameThickness(
                    he.TubesData.Tube.Material.Type, he.Weight, he.FinnedLength, he.RowsCount);
                // Frames with automatic thickness are skipped. Example: minima 1.5 and 2.0 require
                // at least 2.0, so plates of 1.8 warn and 2.0 passes.
                if (!he.FrameData.IsFrameAutoThickness && he.FrameData.Plates.Thickness < Math.Max(minThicknessStd, minThicknessHeight))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "FrameThicknessTooSmallManual",
                        heIdentifierGetter?.Invoke()));
                }
            }
            //============END CUSTOM RULE============

            if (he.TubesData.Tube == null)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationNoTubesFound",
                    heIdentifierGetter?.Invoke()));
            }
            else
            {
                // The effective length, derived from the finned length by the tubes data, must not
                // exceed the tube's maximum; both values are passed to the outcome so the message
                // can show them.
                double tubesEffectiveLength = he.TubesData.GetTubesEffectiveLength(he.FinnedLength);
                double tubesMaxLength = he.TubesData.Tube.MaxLength;
                if (tubesEffectiveLength > he.TubesData.Tube.MaxLength)
                {
                    outcomes.Add(new ValidationOutcome(
                        ValidationOutcomeCode.Error,
                        "ValidationTubesTooLong",
                        heIdentifierGetter?.Invoke(),
                        tubesEffectiveLength,
                        tubesMaxLength));
                }
            }

            // One error covers both cases, an empty header list and any header slot without a
            // chosen header.
            if (he.HeadersData.Count == 0 || he.HeadersData.Any(v => v.Header == null))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationNoHeadersFound",
                    heIdentifierGetter?.Invoke()));
            }


            //============START CUSTOM RULE============
            var (minLengthStd, minLengthHeight) = he.FrameData.GetMinimumShouldersFoldersLength(he.DimensioningType,
                he.OverallHeight, he.FinnedHeight, he.FinnedLength, he.Weight,
                he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._20_Horizontal,
                (he.OutletsData ?? Enumerable.Empty<HeaderData>()).Select(h => h.Header?.OD ?? 0).DefaultIfEmpty(0).Max());
            // The top folder is compared with the first minimum and the bottom folder with the
            // second. The largest outlet header OD is passed in; it is 0 when OutletsData is null
            // or empty or its headers are null, and the horizontal-orientation flag is passed as a
            // bool.
            if (he.FrameData.TopFolderLength < minLengthStd || he.FrameData.BottomFolderLength < minLengthHeight)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ShouldersFolderTooSmall",
                    heIdentifierGetter?.Invoke()));
            }
            //============END CUSTOM RULE============


            if (he.OperatingConditions.MaxPressure > 13.7)
            {
                // Runs only when MaxPressure is above 13.7. A stainless steel flange rated PN 16
                // on any header adds one warning; headers with no connection end item do not
                // match.
                foreach (var connData in he.HeadersData)
                {
                    if (connData.ConnectionData.ConnectionEnd.Item?.Type == ConnectionEndType.Flange &&
                        connData.ConnectionData.ConnectionEnd.Item?.MaterialGroup == MaterialGroupType.StainlessSteel &&
                        connData.ConnectionData.ConnectionEnd.Item?.PN == 16)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "FlangePN16Pressure",
                            heIdentifierGetter?.Invoke()));
                        // Stops at the first match, so several PN 16 flanges still give a single
                        // warning.
                        break;
                    }
                }
            }

            //===================START CUSTOM RULE=======================
            if (he.Type.HasDistributors && he.GasCircuitsCount == 0 && he.IsManualGasCircuitsCount)
            {
                // Only fires for types with distributors when the circuit count was entered
                // manually as zero; an automatic zero count passes.
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "NoGasCircuits", heIdentifierGetter?.Invoke()));
            }
            //===================END CUSTOM RULE=======================

            var transportType = he.Project?.DataProvider.TransportTypes[TransportCode.Normal9300x2500x2900];
            // A null project leaves the lookup null and the transport check is skipped. Exceeding
            // any one of the three maxima gives one warning.
            if (transportType != null)
            {
                if (he.OverallLength > transportType.MaxLength ||
                    he.OverallHeight > transportType.MaxHeight ||
                    he.OverallDepth > transportType.MaxDepth)
                {
                    outcomes.Add(new ValidationOutcome(
                        ValidationOutcomeCode.Warning,
                        "TransportTypeNonStandard",
                        heIdentifierGetter?.Invoke()));
                }
            }

            if (he.GasCircuitsCount > 0)
            {
                // The limit 8 is also passed to the outcome for the message; automatic counts are
                // not limited here.
                if (he.IsManualGasCircuitsCount &&
                    he.GasCircuitsCount > 8)
                {
                    outcomes.Add(new ValidationOutcome(
                        ValidationOutcomeCode.Error,
                        "TooManyGasCircuits",
                        heIdentifierGetter?.Invoke(),
                        8));
                }

                // Accepted capillary lengths run from 550 to 2400 inclusive; one circuit out of
                // range is enough, and each side adds at most one error.
                if (he.GasCircuitsData.Any(v => v.CapillarsLength > 2400))
                {
                    outcomes.Add(new ValidationOutcome(
                        ValidationOutcomeCode.Error,
                        "CapillarsTooLong",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.GasCircuitsData.Any(v => v.CapillarsLength < 550))
                {
                    outcomes.Add(new ValidationOutcome(
                        ValidationOutcomeCode.Error,
                        "CapillarsTooShort",
                        heIdentifierGetter?.Invoke()));
                }

                foreach (var gcdata in he.GasCircuitsData)
                {
                    // A missing distributor counts as zero holes. Example: 12 holes on the first
                    // distributor, none on the second and 14 fed circuits give 12 < 14, an error.
                    if ((gcdata.Distributor1.Item?.CapillarHolesCount ?? 0) + (gcdata.Distributor2.Item?.CapillarHolesCount ?? 0) <
                        gcdata.FedCircuitsCount)
                    {
                        outcomes.Add(new ValidationOutcome(
                            ValidationOutcomeCode.Error,
                            "FedCircuitsMismatch",
                            heIdentifierGetter?.Invoke()));
                        // Only the first mismatching circuit is reported.
                        break;
                    }
                }
            }

            //============START CUSTOM RULE============
            if (he.Type.Code == HeatExchangerCode.CondenserExtended)
            {
                // Length limits depend on header orientation: 2400 vertical, 4000 horizontal, 1500
                // straight on top. Other orientations are never flagged.
                if ((he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._30_Vertical && he.FinnedLength > 2400) ||
                    (he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._20_Horizontal && he.FinnedLength > 4000) ||
                    (he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._11_10_Straight_on_top && he.FinnedLength > 1500))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationFinnedLengthTooHigh",
                        heIdentifierGetter?.Invoke()));
                }

                // Height limits are 3000 vertical and 2400 for the other two listed orientations;
                // like the length rule, only CondenserExtended types are checked.
                if ((he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._30_Vertical && he.FinnedHeight > 3000) ||
                    (he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._20_Horizontal && he.FinnedHeight > 2400) ||
                    (he.WorkingPosition.HeadersOrientation == WpHeadersOrientation._11_10_Straight_on_top && he.FinnedHeight > 2400))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationFinnedHeightTooHigh",
                        heIdentifierGetter?.Invoke()));
                }
            }
            //============END CUSTOM RULE============

            //============START CUSTOM RULE============
            foreach (var headerData in he.HeadersData)
            {
                // One warning no matter how many headers have custom connection ends.
                if (headerData.ConnectionData.ConnectionEnd.Item?.IsCustom == true)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "CustomConnectionEndNotPriced",
                        heIdentifierGetter?.Invoke()));
                    break;
                }
            }

            if (he.PolymericCoating.Code == CoatingType.Cataphoresis ||
                he.PolymericCoating.Code == CoatingType.Electrofin)
            {
                outcomes.Add(new ValidationOutcome(
                    ValidationOutcomeCode.Warning,
                    "NOT IMPLEMENTED: Cataphoresis or Electrofin coatings not priced",
                    heIdentifierGetter?.Invoke()));
            }

            // This group of pricing warnings is added only when ExcelInterop.USE_EXCEL_PRICE is
            // set. Each adds at most one warning except the grooved connection check, which has no
            // break and adds one per matching header.
            if (ExcelInterop.USE_EXCEL_PRICE)
            {
                if (he.FrameData.CoverBoxType != CoverBoxType.None)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: CoverBoxes will price is implemented always assuming frame material and thickness",
                        heIdentifierGetter?.Invoke()));
                }

                // More than one tray and exactly one tray of non-1.5 thickness give different
                // warnings; with no trays neither is added.
                if (he.FrameData.IntermediateTraysCount > 1)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Only 1 intermediate tray of thickness 1.5mm will be priced",
                        heIdentifierGetter?.Invoke()));
                }
                else if(he.FrameData.IntermediateTraysCount == 1 && he.FrameData.IntermediateTray.Thickness != 1.5)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: On Intermediate trays the thickness will be priced as if equals to 1.5mm",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.FrameData.VerticalSupportsCount > 0 ||
                    he.FrameData.HorizontalSupportsCount > 0 ||
                    he.FrameData.CornerStiffenersCount > 0)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Vertical, Horizontal and Corner supports are not priced.",
                        heIdentifierGetter?.Invoke()));
                }

                if (he.ExtraData.InspectionDays > 0 ||
                    he.ExtraData.Vt > 0 ||
                    he.ExtraData.Pt > 0 ||
                    he.ExtraData.Rt > 0 ||
                    he.ExtraData.Ut > 0)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Testing and Inspections not priced", heIdentifierGetter?.Invoke()));
                }

                if (he.ExtraData.HasMaterialCertification ||
                    he.ExtraData.HasWeldingBook ||
                    he.ExtraData.HasQCP ||
                    he.ExtraData.HasOtherProcedures ||
                    he.ExtraData.HasDrawing3D || he.ExtraData.HasMechanicalCalculations)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Documentations are not priced", heIdentifierGetter?.Invoke()));
                }

                if (he.ExtraData.HasStainlessSteelLabel)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Stainless label not priced",
                        heIdentifierGetter?.Invoke()));
                }

                // The type pattern only matches stock connection ends, so other kinds of
                // connection end item never trigger this warning.
                foreach (var connData in he.HeadersData)
                {
                    if (connData.ConnectionData.ConnectionEnd.Item is StockConnectionEnd end && end.Type == ConnectionEndType.Grooved)
                    {
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                            "NOT IMPLEMENTED: Grooved connections not priced", heIdentifierGetter?.Invoke()));
                    }
                }

                if (!he.FinsData.HasBareTubes && he.FinsData.IsContinuousFin)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                        "NOT IMPLEMENTED: Continuous fins", heIdentifierGetter?.Invoke()));
                }
            }
            //============END CUSTOM RULE============

            if (he.FrameData.DripTrayType == DripTrayType.Removible)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning,
                    "NOT IMPLEMENTED: Removable drip tray not priced and not considered in weight",
                    heIdentifierGetter?.Invoke()));
            }

            // Items deprecated after the project was created give a warning; items whose
            // deprecation date is on or before the creation date give an error. The date is
            // formatted with ToShortDateString, so its text follows the current culture.
            foreach (var item in allItems.Where(v => v.DeprecationDate != null))
            {
                // Comparison is strict, so a project created exactly on the deprecation date gets
                // the error.
                if (he.Project.CreationDate < item.DeprecationDate)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "WarningItemDeprecation",
                        heIdentifierGetter?.Invoke(),
                        item.Description, item.DeprecationDate.Value.ToShortDateString()));
                }
                else
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorItemDeprecation",
                        heIdentifierGetter?.Invoke(),
                        item.Description, item.DeprecationDate.Value.ToShortDateString()));
                }
            }

            // One Info per item that is neither fake, custom nor on stock, carrying its stock code
            // and description; duplicates in the item list give duplicate outcomes.
            foreach (var item in allItems.Where(v => !v.IsFake && !v.IsCustom && !v.IsOnStock))
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "ItemNotInStock",
                    heIdentifierGetter?.Invoke(),
                    item.StockCode, item.Description));
            }


            // These fixed dimension combinations add Info only, so they never change the returned
            // result. They pass a fixed text in the place other outcomes use for the identifier,
            // and never call the getter.
            if (he.TubesPerRowCount == 42 && he.CircuitsCount == 42)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info,
                    "You found the answer: 42!"
                    , "EASTER EGG"
                ));
            }
            else if (he.TubesPerRowCount == 25 && he.RowsCount == 10 && he.FinnedLength == 1985)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info,
                    "Roads? Where we’re going, we don’t need roads."
                    , "Outta time!"
                ));
            }
            else
            {
                // Checked only when neither combination above matches. The conditions
                // short-circuit in order, so the tube material is read only after the customer,
                // row, length, tube, pitch and circuit tests pass, and a null project makes the
                // first test false.
                if(he.Project?.Customer.Id == "4033" && he.RowsCount == 2 && he.FinnedLength == 1400
                    && he.TubesPerRowCount == 36 && he.FinsData.FinPitch == 2.0d && he.CircuitsCount == 18
                    && he.TubesData.Tube.MaterialType == MaterialType.Copper && he.FinsData.Fin is StockFin fin && fin.MaterialType == MaterialType.Aluminum)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info,
                    "Hi " + he.Project.Creator + "\r\nThe coils are very important for me" + ""
                    , "NORTHWIND COILS SAYS:"
                    ));
                }
                else if (he.TubesPerRowCount == 14 && he.RowsCount == 3 && he.FinnedLength == 1592
                         && he.CircuitsCount == 6)
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info,
                        "Men may come, and men may go… but Pi goes on forever!"
                        , "....5358979323846..."
                    ));
                }
            }

            // An empty collection gives true; errors already present from before the call give
            // false.
            return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }

        /// <summary>
        /// Checks only the additional working points; an empty list adds nothing and the result
        /// then reflects whatever the collection already holds. Each point can add up to two
        /// errors, so several bad points give repeated outcomes with the same code.
        /// </summary>
        public virtual bool ValidateWorkingPoints(HeatExchanger he, ICollection<ValidationOutcome> outcomes,
           Func<string> heIdentifierGetter)
        {

            // Every point is checked independently and all findings are collected; the loop does
            // not stop at the first error.
            foreach (var wp in he.AdditionalWorkingPoints)
            {
                //============START CUSTOM RULE============
                if (!Utils.IsBetween(wp.InletRelHumidity, 0, 100, 1e-4))
                {
                    // The range check passes 0, 100 and the tolerance 1e-4 to Utils.IsBetween; a
                    // humidity it rejects gives one error per point.
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRelHumidityOutOfRange",
                        heIdentifierGetter?.Invoke()));
                }
                //============END CUSTOM RULE============

                if (he.Type.Group == HeatExchangerGroup.AirCooler 
                    && Utils.AreSimilar(wp.InletTemperature, wp.LiquidInletTemp, 3, true, true))
                {
                    // Only air coolers are checked; the air inlet and liquid inlet temperatures
                    // are compared by Utils.AreSimilar with the arguments 3, true, true, and a
                    // match is an error.
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirInletTempTooClose",
                        heIdentifierGetter?.Invoke()));
                }
            }

            // Same rule as Validate: any Error anywhere in the collection makes this false, even
            // one added by an earlier Validate call.
            return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }
        #endregion
    }
}
