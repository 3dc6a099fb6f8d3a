/*
 * Builds a heat exchanger from database rows: the main reader, already positioned on one record,
 * supplies scalar columns, a JSON metadata blob and the inputs for each sub-data object, while
 * separate readers supply header, gas circuit and working point rows. Columns go through
 * Utils.ConvertTo, often with a fallback for missing values. Metadata is parsed first so its three
 * per-depth arrays can reach ThermodynamicData. Assignment order matters: ProjectType before
 * WorkingPosition, Geometry before row and tube counts, TubesData before headers and gas circuits.
 * ComputePed runs last, once every collection is filled.
 */
using AlvaNix;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// heReader is never advanced here, so the caller must already have moved it onto a row;
        /// the other readers are read to their end. unlockHeatExchanger can only clear IsLocked,
        /// never set it.
        /// </summary>
        public HeatExchanger(ProjectData project,
            IDataProvider dataProvider,
            IDataReader heReader,
            IDataReader headersReader,
            IDataReader gasCircuitsReader,
            IDataReader workingPointsReader,
            IDataReader itemsBOMReader,
            IDataReader jointsBOMReader,
            IDataReader manufBOMReader,
            bool unlockHeatExchanger = false,
            int maxVersionNumber = 0)
        {
            // These raw values feed the two Dimension objects, and the finned depth and height
            // also feed the geometry's row and tube counts.
            double overallLength = Utils.ConvertTo<double>(heReader["OverallLength"]);
            double overallHeight = Utils.ConvertTo<double>(heReader["OverallHeight"]);
            double overallDepth = Utils.ConvertTo<double>(heReader["OverallDepth"]);

            double finnedLength = Utils.ConvertTo<double>(heReader["FinnedLength"]);
            double finnedHeight = Utils.ConvertTo<double>(heReader["FinnedHeight"]);
            double finnedDepth = Utils.ConvertTo<double>(heReader["FinnedDepth"]);

            // A missing Metadata column falls back to "{}", so parsing still succeeds; on the
            // dynamic JObject an absent property reads as null, which the three checks below turn
            // into empty arrays.
            dynamic metadataJson = JObject.Parse(Utils.ConvertTo<string>(heReader["Metadata"], "{}"));
            (double capacity, double coldGasInletTemperature, double totalPressureDrop)[] capacityOnDepthValues;
            if (metadataJson.CapacityOnDepthValues == null)
                capacityOnDepthValues = Array.Empty<(double, double, double)>();
            else
                capacityOnDepthValues = ((JToken)metadataJson.CapacityOnDepthValues).ToObject<(double, double, double)[]>();
            (double averageDeltaT, double hotGasInletTemperature, double hotGasOutletTemperature)[] temperaturesOnDepthValues;
            if (metadataJson.TemperaturesOnDepthValues == null)
                temperaturesOnDepthValues = Array.Empty<(double, double, double)>();
            else
                temperaturesOnDepthValues = ((JToken)metadataJson.TemperaturesOnDepthValues).ToObject<(double, double, double)[]>();
            (double outletVapourQuality, double refrigerantInsideTheCoilPressureDrop, double airPressureDrop)[] qualityOnDepthValues;
            if (metadataJson.QualityOnDepthValues == null)
                qualityOnDepthValues = Array.Empty<(double, double, double)>();
            else
                qualityOnDepthValues = ((JToken)metadataJson.QualityOnDepthValues).ToObject<(double, double, double)[]>();

            // A missing recovery system id becomes Guid.Empty rather than failing.
            RecoverySystemId = Utils.ConvertTo<Guid>(heReader["IdRecoverySystem"], Guid.Empty);

            this.dataProvider = dataProvider;

            OverallDimensions = new Dimension(overallLength, overallHeight, overallDepth);
            FinnedDimensions = new Dimension(finnedLength, finnedHeight, finnedDepth);

            HeadersData = new ObservableCollection<HeaderData>();
            GasCircuitsData = new ObservableCollection<GasCircuitData>();

            AdditionalWorkingPoints = new ObservableCollection<WorkingPoint>();

            Metadata = metadataJson;

            Id = Utils.ConvertTo<Guid>(heReader["IdHeatExchanger"]);
            FirstVersionId = Utils.ConvertTo<Guid>(heReader["IdFirstVersion"]);
            VersionNumber = Utils.ConvertTo<int>(heReader["VersionNumber"]);
            // The stored maximum never falls below this record's own version: passing 0 with
            // VersionNumber 3 gives 3, and passing 5 gives 5.
            MaxVersionNumber = Math.Max(maxVersionNumber, VersionNumber);
            BatchCount = Utils.ConvertTo<int>(heReader["BatchCount"]);
            OrderLineId = Utils.ConvertTo<int>(heReader["IdOrderLine"]);
            Project = project;
            Creator = Utils.ConvertTo<string>(heReader["Creator"]);
            SoftwareName = Utils.ConvertTo<string>(heReader["SoftwareName"]);
            SoftwareVersion = Version.Parse(Utils.ConvertTo<string>(heReader["SoftwareVersion"], "0.0.0.0"));
            ProjectType = Utils.ConvertTo<ProjectType>(heReader["ProjectType"]);
            Purpose = Utils.ConvertTo<OperationalPurpose>(heReader["OperationalPurpose"]);
            // Geometry must be assigned here because RowsCount and TubesPerRowCount below are
            // computed from it.
            Geometry = Geometries[Utils.ConvertTo<GeometryType>(heReader["IdGeometry"])];
            Type = Types[Utils.ConvertTo<HeatExchangerCode>(heReader["IdType"])];
            PackingType = PackingTypes[Utils.ConvertTo<PackingCode>(heReader["IdPacking"], (PackingCode)17)];
            MetallicCoating = Coatings[Utils.ConvertTo<CoatingType>(heReader["IdMetallicCoating"], default(CoatingType))];
            PolymericCoating = Coatings[Utils.ConvertTo<CoatingType>(heReader["IdCoating"], default(CoatingType))];
            PolymericCoatedParts = Utils.ConvertTo<CoatingApplicability>(heReader["CoatedParts"]);
            MetallicCoatedParts = Utils.ConvertTo<CoatingApplicability>(heReader["MetallicCoatedParts"]);
            // The fallback key depends on ProjectType, which is why ProjectType is read first.
            WorkingPosition = WorkingPositions[Utils.ConvertTo<string>(heReader["IdWorkingPosition"],
                ProjectType == ProjectType.ThermCalc || ProjectType == ProjectType.Recovery ? "01110111" : "00000000")];
            CreationDate = Utils.ConvertTo<DateTime>(heReader["CreationDate"], DateTime.Today);
            // With neither date present, both CreationDate and FirstVersionCreationDate end up as
            // today's date.
            FirstVersionCreationDate = Utils.ConvertTo<DateTime>(heReader["FirstVersionCreationDate"], CreationDate);
            DeliveryDate = Utils.ConvertTo<DateTime?>(heReader["DeliveryDate"]);
            StackedSectionsCount = Utils.ConvertTo<int>(heReader["StackedSectionsCount"]);
            // Rows and tubes per row are derived from the finned depth and height through the
            // geometry rather than read from columns.
            RowsCount = Geometry.GetRows(finnedDepth);
            TubesPerRowCount = Geometry.GetTubesPerRow(finnedHeight);
            CircuitsCount = Utils.ConvertTo<int>(heReader["CircuitsCount"]);
            IsManualCircuitsCount = Utils.ConvertTo<bool>(heReader["IsManualCircuitsCount"]);
            CoilSectionsCount = Utils.ConvertTo<int>(heReader["CoilSectionsCount"]);
            CoilSectionId = Utils.ConvertTo<int>(heReader["CoilSectionId"]);
            UseTubeAsHeader = Utils.ConvertTo<bool>(heReader["UseTubeAsHeader"]);
            Reference = Utils.ConvertTo<string>(heReader["Reference"]);
            Description = Utils.ConvertTo<string>(heReader["Description"]);
            CustomerNotes = Utils.ConvertTo<string>(heReader["CustomerNotes"], string.Empty);
            Sign = Utils.ConvertTo<string>(heReader["Sign"]);
            Weight = Utils.ConvertTo<double>(heReader["Weight"]);
            DimensioningType = Utils.ConvertTo<DimensioningType>(heReader["DimensioningType"]);
            IsManualHeadersSelection = Utils.ConvertTo<bool>(heReader["IsManualHeadersSelection"]);
            IsManualGasCircuitsCount = Utils.ConvertTo<bool>(heReader["IsManualGasCircuitsCount"]);
            IsSinglePacking = Utils.ConvertTo<bool>(heReader["IsSinglePacking"], true);
            PackingGroup = Utils.ConvertTo<int>(heReader["PackingGroup"], 0);
            Status = Utils.ConvertTo<ProjectStatus>(heReader["Status"]);
            CalculationStatus = Utils.ConvertTo<CalculationStatus>(heReader["CalculationStatus"], CalculationStatus.NotRunning);
            // These backing fields are assigned directly, so any logic in the matching property
            // setters is bypassed while loading.
            cost = Utils.ConvertTo<decimal>(heReader["Cost"]);
            extraCost = Utils.ConvertTo<decimal>(heReader["ExtraCost"]);
            totalCost = Utils.ConvertTo<decimal>(heReader["TotalCost"]);

            CircuitCombination circuitCombination;

            // A circuit combination is only computed for a completed calculation; any other status
            // passes CircuitCombination.EMPTY to CircuitData.
            if (CalculationStatus == CalculationStatus.Completed)
            {
                // The out value is used whatever the call returns; the two flags come from the
                // working position and the coil type.
                CircuitRules.TryComputeCircuitData(RowsCount, TubesPerRowCount, CircuitsCount, 4, FinnedLength, double.PositiveInfinity, !WorkingPosition.HasOppositeHeaders, Type.IsBiPhaseCoil, out circuitCombination);
            }
            else
            {
                circuitCombination = CircuitCombination.EMPTY;
            }

            Validator = HeValidatorsFactory.GetInstance(ProjectType);
            // Each sub-object reads its own columns from the same current heReader row, and those
            // that query data use the provider stored earlier.
            CircuitData = new CircuitData(heReader, circuitCombination);
            NormsData = new NormsData(heReader);
            OperatingConditions = new OperatingConditions(heReader);
            FinsData = new FinsData(this.dataProvider, heReader);
            // Project.CreationDate is dereferenced here and in the loops below, so project must
            // not be null.
            TubesData = new TubesData(this.dataProvider, heReader, Project.CreationDate);
            FrameData = new FrameData(this.dataProvider, heReader);
            DefrostResistorsData = new DefrostResistorsData(this.dataProvider, heReader);
            DropEliminatorData = new DropEliminatorData(this.dataProvider, heReader);
            ExtraData = new ExtraData(heReader, this.dataProvider.ExtraCosts);
            BillOfMaterialsData = new BillOfMaterialsData(this.dataProvider, heReader, itemsBOMReader, jointsBOMReader, manufBOMReader);
            // The three per-depth arrays from metadata are handed over here, empty when their JSON
            // entries were absent.
            ThermodynamicData = new ThermodynamicData(this.dataProvider, heReader, capacityOnDepthValues, temperaturesOnDepthValues, qualityOnDepthValues);

            PicklingType = Utils.ConvertTo<PicklingTypes>(heReader["PicklingType"], PicklingTypes.Automatic);
            PicklingCost = Utils.ConvertTo<decimal>(heReader["PicklingCost"], 0.0m);

            // Guaranteeing a HighlightedValues object means later code can add entries without
            // checking for null.
            if (Metadata.HighlightedValues == null)
                Metadata.HighlightedValues = new JObject();

            if (unlockHeatExchanger)
                IsLocked = false;

            // Each header row is built against TubesData, which must already exist; a reader with
            // no rows leaves the collection empty.
            while (headersReader.Read())
            {
                HeadersData.Add(new HeaderData(TubesData, this.dataProvider, headersReader, Project.CreationDate));
            }

            // Gas circuit rows follow the same pattern as headers and also depend on TubesData.
            while (gasCircuitsReader.Read())
            {
                GasCircuitsData.Add(new GasCircuitData(TubesData, this.dataProvider, gasCircuitsReader, Project.CreationDate));
            }

            // Working points need only their own reader row, with no provider or tube data.
            while (workingPointsReader.Read())
            {
                AdditionalWorkingPoints.Add(new WorkingPoint(workingPointsReader));
            }

            // ComputePed comes last, after every field and all three collections are filled.
            ComputePed();
        }
    }
}
