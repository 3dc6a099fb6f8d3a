/*
 * Flattens a heat exchanger into an ordered sequence of (declared type, key, value) tuples and
 * assembles a JSON document from that sequence and its child collections. ToKeyValuePairs is a
 * lazy iterator. It first copies three depth series from ThermodynamicData into Metadata, then
 * yields every scalar, code and stock code, ending with the serialized Metadata. ToJsonString
 * writes the outer object by hand with the sections HeatExchanger, Headers, GasCircuits, three
 * empty Bom arrays, WorkingPoints and Thermodynamics. It hands each tuple sequence to AppendAsJson
 * and closes each array by overwriting its trailing comma.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// Being an iterator, nothing here runs until the caller enumerates, and every enumeration
        /// runs the whole body again, including the Metadata writes and the GetNewVersionNumber
        /// call. The Type element is the declared column type, not the runtime type of Value. Guid
        /// entries carry strings, and several int entries carry null.
        /// </summary>
        public IEnumerable<(Type Type, string? Key, object? Value)> ToKeyValuePairs(bool includeCreatorData)
        {
            // These assignments run before the first tuple is yielded, so the Metadata entry
            // emitted last always contains snapshots of the depth series taken at the start of
            // this enumeration.
            Metadata.TemperaturesOnDepthValues = JToken.FromObject(ThermodynamicData.TemperaturesOnDepthValues);
            Metadata.CapacityOnDepthValues = JToken.FromObject(ThermodynamicData.CapacityOnDepthValues);
            Metadata.QualityOnDepthValues = JToken.FromObject(ThermodynamicData.QualityOnDepthValues);

            yield return (typeof(Guid), "IdHeatExchanger", Id.ToString());
            yield return (typeof(int), "ProjectType", (int)ProjectType);
            // An unset recovery system (Guid.Empty) is emitted as null rather than as the all-zero
            // Guid string.
            yield return (typeof(Guid), "IdRecoverySystem", RecoverySystemId == Guid.Empty ? null : RecoverySystemId.ToString());
            // With includeCreatorData false the value is an empty string, not null. With true it
            // is Creator, or Project.CurrentUser.ToString() when Creator is null. ToJsonString
            // always passes false.
            yield return (typeof(string), "Creator", includeCreatorData ? Creator ?? Project.CurrentUser.ToString() : "");
            yield return (typeof(string), "SoftwareName", SoftwareName ?? Project.CurrentUser.SoftwareName);
            yield return (typeof(string), "SoftwareVersion", SoftwareVersion.ToString() == "0.0.0.0" ? Project.CurrentUser.SoftwareVersion.ToString() : SoftwareVersion.ToString());
            yield return (typeof(DateTime), "CreationDate", CreationDate);
            yield return (typeof(DateTime), "DeliveryDate", DeliveryDate);
            yield return (typeof(int), "OperationalPurpose", (int)Purpose);
            yield return (typeof(string), "IdProject", Project.Id);
            yield return (typeof(Guid), "IdFirstVersion", FirstVersionId.ToString());
            // The value is computed by GetNewVersionNumber at the moment enumeration reaches this
            // entry, rather than read from a stored field.
            yield return (typeof(int), "VersionNumber", GetNewVersionNumber());
            yield return (typeof(int), "BatchCount", BatchCount);
            yield return (typeof(int), "IdOrderLine", OrderLineId);
            yield return (typeof(string), "Reference", Reference);
            yield return (typeof(string), "Description", Description);
            yield return (typeof(string), "CustomerNotes", CustomerNotes);
            yield return (typeof(string), "Sign", Sign);
            yield return (typeof(int), "SupportedProductionCompanies", (int)BillOfMaterialsData.SupportedProductionCompanies);
            yield return (typeof(int), "IdGeometry", (int)Geometry.Code);
            // WorkingPosition.UNDEFINED maps to null; every other position is emitted as its Code.
            yield return (typeof(string), "IdWorkingPosition", WorkingPosition == WorkingPosition.UNDEFINED ? null : WorkingPosition.Code);
            yield return (typeof(int), "IdType", (int)Type.Code);
            // The (int?) cast gives the conditional a common nullable type, so NO_COATING becomes
            // null and any other coating its numeric code. The same pattern follows for the
            // polymeric coating and the packing type.
            yield return (typeof(int), "IdMetallicCoating", MetallicCoating.Code == AlvaNix.CoatingType.NO_COATING ? null : (int?)MetallicCoating.Code);
            yield return (typeof(int), "IdCoating", PolymericCoating.Code == AlvaNix.CoatingType.NO_COATING ? null : (int?)PolymericCoating.Code);
            // The key "CoatedParts" carries the polymeric count, pairing with "IdCoating" above,
            // while the metallic count has its own "MetallicCoatedParts" key.
            yield return (typeof(int), "CoatedParts", PolymericCoatedParts);
            yield return (typeof(int), "MetallicCoatedParts", MetallicCoatedParts);
            yield return (typeof(int), "IdPacking", this.PackingType.Type == AlvaNix.PackingCode.NONE ? null : (int?)this.PackingType.Type);
            yield return (typeof(bool), "UseTubeAsHeader", UseTubeAsHeader);
            yield return (typeof(int), "CircuitsCount", CircuitsCount);
            yield return (typeof(int), "IsManualCircuitsCount", IsManualCircuitsCount);
            yield return (typeof(int), "StackedSectionsCount", StackedSectionsCount);
            yield return (typeof(int), "CoilSectionsCount", CoilSectionsCount);
            yield return (typeof(int), "CoilSectionId", CoilSectionId);
            yield return (typeof(int), "GoverningLaws", (int)NormsData.GoverningLaws);
            yield return (typeof(int), "PedCategory", (int)NormsData.PedCategory);
            yield return (typeof(int), "DesignCode", (int)NormsData.DesignCode);
            yield return (typeof(int), "PedApplication", (int)NormsData.PedApplication);
            // These three Computed entries come from NormsData.PedClassification, separate from
            // the PedCategory chosen on the line above.
            yield return (typeof(int), "ComputedAssesmentTableNumber", (int)NormsData.PedClassification.AssesmentTable);
            yield return (typeof(int), "ComputedPedTypology", ((int)NormsData.PedClassification.Typology));
            yield return (typeof(int), "ComputedPedCategory", ((int)NormsData.PedClassification.Category));
            yield return (typeof(bool), "IsUStamp", NormsData.IsUStamp);
            yield return (typeof(bool), "IsAutoOpConds", OperatingConditions.IsAuto);
            yield return (typeof(double), "MinTemp", OperatingConditions.MinTemp);
            yield return (typeof(double), "MaxTemp", OperatingConditions.MaxTemp);
            yield return (typeof(double), "MaxPressure", OperatingConditions.MaxPressure);
            yield return (typeof(double), "TestPressure", OperatingConditions.TestPressure);
            yield return (typeof(int), "TestingMethod", ((int)OperatingConditions.TestingMethod));
            yield return (typeof(bool), "IsHighEfficiencyCircuitation", CircuitData.IsHighEfficiencyCircuitation);
            yield return (typeof(int), "DimensioningType", ((int)DimensioningType));
            yield return (typeof(bool), "IsManualHeadersSelection", IsManualHeadersSelection);
            yield return (typeof(bool), "IsManualGasCircuitsCount", IsManualGasCircuitsCount);
            yield return (typeof(bool), "IsSinglePacking", IsSinglePacking);
            yield return (typeof(int), "PackingGroup", PackingGroup);
            yield return (typeof(double), "OverallLength", OverallLength);
            yield return (typeof(double), "OverallHeight", OverallHeight);
            yield return (typeof(double), "OverallDepth", OverallDepth);
            yield return (typeof(double), "FinnedLength", FinnedLength);
            yield return (typeof(double), "FinnedHeight", FinnedHeight);
            yield return (typeof(double), "FinnedDepth", FinnedDepth);
            yield return (typeof(decimal), "Cost", Cost);
            yield return (typeof(decimal), "ExtraCost", ExtraCost);
            yield return (typeof(decimal), "TotalCost", TotalCost);
            yield return (typeof(double), "Weight", Weight);
            yield return (typeof(double), "InnerVolume", InnerVolume);
            // Optional parts use ?. so a missing part yields a null stock code or a null norm id
            // (an int? under typeof(int)) instead of failing.
            yield return (typeof(string), "FinStockCode", FinsData.Fin?.StockCode);
            yield return (typeof(double), "FinPitch", FinsData.FinPitch);
            yield return (typeof(int), "IdFinNorm", FinsData.Norm?.Id);
            yield return (typeof(bool), "HasBareTubes", FinsData.HasBareTubes);
            yield return (typeof(bool), "IsContinuousFin", FinsData.IsContinuousFin);
            yield return (typeof(bool), "IsAutoFinsPitch", FinsData.IsAutoFinsPitch);
            // Tube is dereferenced without ?. so a null Tube throws NullReferenceException here,
            // after the earlier tuples have already been handed to the caller. The same holds for
            // Shoulders and Plates below.
            yield return (typeof(string), "TubeStockCode", TubesData.Tube.StockCode);
            yield return (typeof(int), "IdTubeNorm", TubesData.Norm?.Id);
            yield return (typeof(string), "BendStockCode", TubesData.Bend?.StockCode);
            yield return (typeof(string), "LegStockCode", TubesData.Leg?.StockCode);
            yield return (typeof(string), "CapillarSocketStockCode", TubesData.CapillarSocket?.StockCode);
            // Joint entries carry the joint's WpsBps string, or null when that joint is absent.
            yield return (typeof(string), "BendTubeJoint", TubesData.BendTubeJoint?.WpsBps);
            yield return (typeof(string), "LegHeaderJoint", TubesData.LegHeaderJoint?.WpsBps);
            yield return (typeof(string), "LegTubeJoint", TubesData.LegTubeJoint?.WpsBps);
            yield return (typeof(string), "CapillarSocketCapillarJoint",TubesData.CapillarSocketCapillarJoint?.WpsBps);
            yield return (typeof(string), "CapillarSocketTubeJoint", TubesData.CapillarSocketTubeJoint?.WpsBps);
            // Shoulders and Plates must be set, unlike the optional frame parts that follow.
            yield return (typeof(string), "ShouldersStockCode", FrameData.Shoulders.StockCode);
            yield return (typeof(string), "PlatesStockCode", FrameData.Plates.StockCode);
            yield return (typeof(int), "IdFrameNorm", FrameData.Norm?.Id);
            yield return (typeof(string), "CoverPlateStockCode", FrameData.CoverPlate?.StockCode);
            yield return (typeof(string), "DripTrayStockCode", FrameData.DripTray?.StockCode);
            yield return (typeof(string), "CoverBoxStockCode", FrameData.CoverBox?.StockCode);
            yield return (typeof(string), "HorizontalSupportStockCode", FrameData.HorizontalSupport?.StockCode);
            yield return (typeof(string), "VerticalSupportStockCode", FrameData.VerticalSupport?.StockCode);
            yield return (typeof(string), "CornerStiffenerStockCode", FrameData.CornerStiffener?.StockCode);
            yield return (typeof(string), "IntermediateTrayStockCode", FrameData.IntermediateTray?.StockCode);
            yield return (typeof(int), "FrameAssemblyType", (int)FrameData.AssemblyType);
            yield return (typeof(int), "DripTrayType", (int)FrameData.DripTrayType);
            yield return (typeof(int), "CoverBoxType", (int)FrameData.CoverBoxType);
            yield return (typeof(int), "IntermediateTraysCount", FrameData.IntermediateTraysCount);
            yield return (typeof(int), "HorizontalSupportsCount", FrameData.HorizontalSupportsCount);
            yield return (typeof(int), "VerticalSupportsCount", FrameData.VerticalSupportsCount);
            yield return (typeof(int), "CornerStiffenersCount", FrameData.CornerStiffenersCount);
            yield return (typeof(bool), "HasInletSideCoverPlate", FrameData.HasInletSideCoverPlate);
            yield return (typeof(bool), "HasOutletSideCoverPlate", FrameData.HasOutletSideCoverPlate);
            yield return (typeof(bool), "HasExternalPlates", FrameData.HasExternalPlates);
            yield return (typeof(bool), "IsDuctExecution", FrameData.IsDuctExecution);
            yield return (typeof(bool), "IsFrameFloating", FrameData.IsFrameFloating);
            yield return (typeof(bool), "IsFrameAutoThickness", FrameData.IsFrameAutoThickness);
            yield return (typeof(bool), "IsFrameAutoDepth", FrameData.IsFrameAutoDepth);
            yield return (typeof(bool), "IsHorizontalTraySupportAutoCount", FrameData.IsHorizontalTraySupportAutoCount);
            yield return (typeof(bool), "IsVerticalSupportsAutoCount", FrameData.IsVerticalSupportsAutoCount);
            yield return (typeof(double), "HeadersPlateFolderLength", FrameData.HeadersPlateFolderLength);
            yield return (typeof(double), "HeadersPlateCounterFolderLength", FrameData.HeadersPlateCounterFolderLength);
            yield return (typeof(double), "BendsPlateCounterFolderLength", FrameData.BendsPlateCounterFolderLength);
            yield return (typeof(double), "TopFolderLength", FrameData.TopFolderLength);
            yield return (typeof(double), "TopCounterFolderLength", FrameData.TopCounterFolderLength);
            yield return (typeof(double), "BottomFolderLength", FrameData.BottomFolderLength);
            yield return (typeof(double), "BottomCounterFolderLength", FrameData.BottomCounterFolderLength);
            // A missing resistor gives a null stock code, but the count is still emitted as
            // stored.
            yield return (typeof(string), "DefrostResistorStockCode", DefrostResistorsData.DefrostResistor?.StockCode);
            yield return (typeof(int), "DefrostResistorsCount", DefrostResistorsData.ResistorsCount);
            yield return (typeof(string), "DropEliminatorStockCode", DropEliminatorData.DropEliminator?.StockCode);
            yield return (typeof(string), "DropEliminatorFrameStockCode", DropEliminatorData.Frame?.StockCode);
            yield return (typeof(int), "DropEliminatorType", (int)DropEliminatorData.Type);
            yield return (typeof(int), "Status", (int)Status);
            yield return (typeof(double), "Vt", ExtraData.Vt);
            yield return (typeof(double), "Pt", ExtraData.Pt);
            yield return (typeof(double), "Rt", ExtraData.Rt);
            yield return (typeof(double), "Ut", ExtraData.Ut);
            yield return (typeof(bool), "HasStainlessSteelLabel", ExtraData.HasStainlessSteelLabel);
            yield return (typeof(bool), "IsConstructionAsPerSample", ExtraData.IsConstructionAsPerSample);
            yield return (typeof(bool), "HasInspectionSocket", ExtraData.HasInspectionSocket);
            yield return (typeof(double), "InspectionDays", ExtraData.InspectionDays);
            yield return (typeof(bool), "HasMechanicalCalculations", ExtraData.HasMechanicalCalculations);
            yield return (typeof(bool), "HasMaterialCertification", ExtraData.HasMaterialCertification);
            yield return (typeof(bool), "HasWeldingBook", ExtraData.HasWeldingBook);
            yield return (typeof(bool), "HasOtherProcedures", ExtraData.HasOtherProcedures);
            yield return (typeof(bool), "HasOperatingManual", ExtraData.HasOperatingManual);
            yield return (typeof(bool), "HasQCP", ExtraData.HasQCP);
            yield return (typeof(bool), "HasDrawing2D", ExtraData.HasDrawing2D);
            yield return (typeof(bool), "HasDrawing3D", ExtraData.HasDrawing3D);
            yield return (typeof(bool), "HasAHRI410Certification", ExtraData.HasAHRI410Certification);
            yield return (typeof(bool), "HasOriginCertification", ExtraData.HasOriginCertification);
            // nameof ties these keys to the property names, so renaming a property also changes
            // the emitted key.
            yield return (typeof(int), nameof(PicklingType), (int)PicklingType);
            yield return (typeof(decimal), nameof(PicklingCost), PicklingCost);
            yield return (typeof(int), nameof(CalculationStatus), CalculationStatus);
            // Metadata is cast to JObject and emitted as its text form, which Newtonsoft indents
            // by default. A Metadata that is not a JObject throws InvalidCastException here, at
            // the very end of enumeration.
            yield return (typeof(string), "Metadata", ((JObject)Metadata).ToString());
        }
       
        /// <summary>
        /// Builds the JSON text by string concatenation instead of a serializer. The creator is
        /// always blanked because includeCreatorData is false, and the Thermodynamics flag depends
        /// on ProjectType.
        /// </summary>
        public string ToJsonString()
        {
            // The 65536-character starting capacity only sizes the buffer; StringBuilder grows
            // past it when the document is larger.
            StringBuilder sbHeatExchanger = new StringBuilder(65536);
            sbHeatExchanger.Append('{');

            sbHeatExchanger.Append("\"HeatExchanger\":");
            // Enumerating here triggers the Metadata refresh and the GetNewVersionNumber call
            // described above. The comma separates this member from "Headers".
            sbHeatExchanger.AppendAsJson(ToKeyValuePairs(includeCreatorData: false)).Append(',');

            sbHeatExchanger.Append("\"Headers\":[");
            // Each header object is followed by a comma, so after the loop the text ends in either
            // '[' (no headers) or ','.
            foreach (HeaderData h in HeadersData)
                sbHeatExchanger.AppendAsJson(h.ToKeyValuePairs()).Append(',');

            // Closes the array without a trailing comma. With no headers the text ends "[" and
            // gets "]" appended, giving []. With two headers it ends "[{...},{...}," and the final
            // comma is overwritten, giving "[{...},{...}]".
            if (sbHeatExchanger[sbHeatExchanger.Length - 1] == '[')
                sbHeatExchanger.Append(']');
            else
                sbHeatExchanger[sbHeatExchanger.Length - 1] = ']';
            // Separator before the next member. The same three-step pattern (open, loop with
            // commas, close by overwrite) repeats for each array.
            sbHeatExchanger.Append(',');

            sbHeatExchanger.Append("\"GasCircuits\":[");
            foreach (GasCircuitData g in GasCircuitsData)
                sbHeatExchanger.AppendAsJson(g.ToKeyValuePairs()).Append(',');

            // Same closing rule as for Headers: an empty GasCircuitsData gives [], otherwise the
            // last comma becomes ']'.
            if (sbHeatExchanger[sbHeatExchanger.Length - 1] == '[')
                sbHeatExchanger.Append(']');
            else
                sbHeatExchanger[sbHeatExchanger.Length - 1] = ']';
            sbHeatExchanger.Append(',');

            // The three bill-of-materials arrays are always written empty, with the trailing comma
            // already included.
            sbHeatExchanger.Append("\"BomItems\":[],\"BomJoints\":[],\"BomManufacturing\":[],");

            sbHeatExchanger.Append("\"WorkingPoints\":[");
            // The source collection is AdditionalWorkingPoints, emitted under the key
            // "WorkingPoints".
            foreach (WorkingPoint w in AdditionalWorkingPoints)
                sbHeatExchanger.AppendAsJson(w.ToKeyValuePairs()).Append(',');

            // Same closing rule: no working points gives [], otherwise the final comma is
            // replaced.
            if (sbHeatExchanger[sbHeatExchanger.Length - 1] == '[')
                sbHeatExchanger.Append(']');
            else
                sbHeatExchanger[sbHeatExchanger.Length - 1] = ']';
            sbHeatExchanger.Append(',');

            sbHeatExchanger.Append("\"Thermodynamics\":");
            // Passes true only for Recovery projects. No comma follows, because this is the last
            // member of the outer object.
            sbHeatExchanger.AppendAsJson(ThermodynamicData.ToKeyValuePairs(ProjectType == ProjectType.Recovery));

            // Closes the outer object opened at the start, completing a single JSON object with
            // six sections.
            sbHeatExchanger.Append('}');
            return sbHeatExchanger.ToString();
        }
    }
}
