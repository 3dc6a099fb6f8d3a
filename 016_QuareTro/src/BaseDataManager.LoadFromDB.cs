/*
 * Loads the reference data and the saved heat exchanger and recovery system records behind
 * BaseDataManager. LoadImmutableData builds the IDataProvider from the encrypted on-disk cache
 * when it matches the current SystemData; otherwise it reads every lookup table in dependency
 * order and refreshes the cache. That provider is then passed into LoadHeatExchangerFromDB and
 * LoadRecoverySystemsFromDB, which turn query readers into HeatExchanger and RecoverySystem
 * objects. GetHeProjectType and TryGetHeatExchangerRemake are single-row lookups on the same heat
 * exchanger tables. All queries go through ExecQuery or ExecScalar with typed, named parameters.
 */
using AlvaNix;
using Microsoft.Msagl.Drawing;
using Newtonsoft.Json;
using SkiaSharp;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QuareTro {
    public abstract partial class BaseDataManager {
        /// <summary>
        /// Returns the provider holding the reference tables; selectedCustomer is passed on to
        /// customer loading on both the cache path and the full-load path. Exceptions from the
        /// cache read or write are only logged, but exceptions from the database loaders below are
        /// not caught and propagate to the caller.
        /// </summary>
        public virtual IDataProvider LoadImmutableData(string selectedCustomer = null) {
            // Importer plugins are loaded before either path, so a cache hit also has them
            // available.
            LoadHeImporterPlugins();

            IDataProvider dataProvider = null;
            // The cache is only tried when caching is enabled and the file already exists;
            // otherwise control falls straight to the full database load.
            if (UseDbCache && File.Exists(DB_CACHE_PATH)) {
                try {
                    // The file bytes are decrypted first and then deserialized; a wrong key, a
                    // truncated file or a changed type layout throws here and is caught below.
                    dataProvider = Utilities.Deserialize<IDataProvider>(Utilities.Decrypt(File.ReadAllBytes(DB_CACHE_PATH), "<cache-encryption-key>"));
                    // A cached provider is used only when its SystemData equals the current one;
                    // on a mismatch no exception is raised and the code falls through to a full
                    // reload, which then overwrites the cache file.
                    if (SystemData.Equals(dataProvider.SystemData)) {
                        // On a cache hit, customers are reloaded and the uncachable data is loaded
                        // into the deserialized provider instead of being taken from the file.
                        ReloadCustomers(dataProvider, selectedCustomer);
                        LoadUncachableData(dataProvider);
                        return dataProvider;
                    }
                } catch (Exception e) {
                    // Any cache failure is only logged to the console, and loading continues from
                    // the database as if no cache existed.
                    Console.WriteLine("CACHE READ ERROR: " + e.Message);
                }
            }

            // The association and compatibility sets loaded here are passed unchanged into several
            // of the stock item loaders further down.
            var normsAssociations = LoadNormsAssociations();
            var jointsCompatibility = LoadStockItemsJointsAssociations();
            var distributorsHeights = LoadDistributorsHeights();
            var materialCompatibilities = LoadMaterialsCompatibilities();
            // Each ToDictionary call throws ArgumentException on a duplicate key, so two rows with
            // the same key abort the whole load. Nothing here catches it.
            var transportTypes = LoadTransportTypes().ToDictionary(k => k.Type, k => k);
            var packingTypes = LoadPackingTypes().ToDictionary(k => k.Type, k => k);
            // Customers need the packing types dictionary, so packing types must be loaded first.
            var customers = LoadCustomers(packingTypes, selectedCustomer).ToDictionary(k => k.Id, k => k);
            var materials = LoadMaterials().ToDictionary(k => k.Type, k => k);
            var internalFluids = LoadInternalFluids().ToDictionary(k => k.Id, k => k);
            var externalFluids = LoadExternalFluids().ToDictionary(k => k.Id, k => k);
            // Per-type defaults depend on the internal fluids loaded just above.
            var defaultsForHEType = LoadDefaultsForHEType(internalFluids);
            var norms = LoadNorms().ToDictionary(k => k.Id, k => k);
            var workingPositions = LoadWorkingPositions().ToDictionary(k => k.Code, k => k);
            var coatingTypes = LoadCoatingTypes().ToDictionary(k => k.Code, k => k);
            var extraCosts = LoadExtraCosts().ToDictionary(k => k.Type, k => k);
            // Heat exchanger types need both fluid dictionaries and the per-type defaults, so
            // those three loads must come first.
            var heatExchangerTypes = LoadHeatExchangerTypes(externalFluids, internalFluids, defaultsForHEType).ToDictionary(k => k.Code, k => k);
            // This compatibility set is built from the heat exchanger types and is later consumed
            // by LoadConnectionEndTypes.
            var heConnEndCompatibility = LoadHeConnEndCompatibility(heatExchangerTypes);

            // The entries loaded here depend on materials and are keyed by Sign. They are passed
            // to every stock item loader below, so they must exist before any of them.
            var mois = LoadMOIs(materials).ToDictionary(k => k.Sign, k => k);

            // Stock items from here on are keyed by StockCode, and each type gets its own
            // dictionary, so the same code can appear in two different types without a clash.
            var fillerMetalTypes = LoadFillerMetalTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var genericItemsCodeTypes = LoadGenericItemsTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var looseItemsInfo = LoadLooseItemsInfo().ToDictionary(k => k.Code, k => k);
            var bendTypes = LoadBendTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var capillarTypes = LoadCapillarTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var capTypes = LoadCapTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var connectionEndTypes = LoadConnectionEndTypes(heConnEndCompatibility, materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var defrostResistorTypes = LoadDefrostResistorTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var distributorTypes = LoadDistributorTypes(materials, mois, norms, normsAssociations, distributorsHeights, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var dropEliminatorTypes = LoadDropEliminatorTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var metalSheets = LoadMetalSheetTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            // Fin types take the metal sheets dictionary, so LoadMetalSheetTypes must run before
            // this line.
            var finTypes = LoadFinTypes(materials, mois, norms, normsAssociations, metalSheets, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            // Tube types also depend on metal sheets, and their dictionary is needed by the legs
            // and capillary socket loaders that follow.
            var tubeTypes = LoadTubeTypes(materials, metalSheets, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var pipeTypes = LoadPipeTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var ventTypes = LoadVentTypes(materials, mois, norms, normsAssociations, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var legsTypes = LoadLegsTypes(materials, mois, norms, normsAssociations, tubeTypes, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            var capillarSocketTypes = LoadCapillarSocketsTypes(materials, mois, norms, normsAssociations, tubeTypes, materialCompatibilities).ToDictionary(k => k.StockCode, k => k);
            // Joints are keyed by WpsBps and are built from the filler metal types loaded earlier.
            var joints = LoadJoints(fillerMetalTypes).ToDictionary(k => k.WpsBps, k => k);
            // Geometry types combine fins, tubes, bends, legs and capillary sockets, so all five
            // dictionaries must already be complete.
            var geometryTypes = LoadGeometryTypes(finTypes, tubeTypes, bendTypes, legsTypes, capillarSocketTypes).ToDictionary(k => k.Code, k => k);
            // Machineries come last because they reference the geometry types as well as
            // materials, fins and tubes.
            var machineryInfo = LoadMachineries(geometryTypes, materials, finTypes, tubeTypes).ToDictionary(k => k.Sign, k => k);

            // Only the dictionaries passed here end up in the provider. The association and height
            // sets and the defaults serve as inputs to the loaders above; jointsCompatibility is
            // the only association set stored.
            dataProvider = new DBDataProvider(SystemData, customers,
                                              materials, internalFluids, externalFluids,
                                              norms, joints, workingPositions,
                                              coatingTypes, heatExchangerTypes,
                                              mois, fillerMetalTypes, genericItemsCodeTypes, bendTypes,
                                              capillarTypes, capTypes, connectionEndTypes, defrostResistorTypes,
                                              distributorTypes, dropEliminatorTypes, metalSheets, finTypes,
                                              pipeTypes, tubeTypes, legsTypes, capillarSocketTypes,
                                              ventTypes, geometryTypes,
                                              jointsCompatibility, packingTypes, extraCosts, machineryInfo, transportTypes, looseItemsInfo);
            // Uncachable data is added after the provider is built and before it is serialized,
            // matching the cache-hit path, which also calls this after deserializing.
            LoadUncachableData(dataProvider);

            // Writing the cache is best effort. A serialization, encryption or IO failure is
            // logged, and the freshly loaded provider is still returned.
            if (UseDbCache) {
                try {
                    byte[] bytes = Utilities.Encrypt(Utilities.Serialize(dataProvider), "<cache-encryption-key>");
                    File.WriteAllBytes(DB_CACHE_PATH, bytes);
                } catch (Exception e) {
                    Console.WriteLine("CACHE WRITE ERROR: " + e.Message);
                }
            }

            // Forces a blocking, compacting collection of all generations once the bulk load is
            // done; this runs only on the full-load path, not on a cache hit.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);

            return dataProvider;
        }

        /// <summary>
        /// Resolves the project type of one order line. If no version is given, the highest
        /// VersionNumber in the same first-version chain is used; unlike LoadHeatExchangerFromDB,
        /// deleted rows are not excluded from that maximum.
        /// </summary>
        public virtual ProjectType GetHeProjectType(string projectId, int rowId, int version=int.MaxValue) {
            // Row ids from 2000 up are answered without a query; for example, rowId 2000 or 2500
            // returns PriceList while 1999 goes to the database.
            if (rowId >= 2000) {
                return ProjectType.PriceList;
            }

            // The @VersionNumber parameter is passed below in both cases but only appears in the
            // SQL text when an explicit version was given.
            string verString = version != int.MaxValue ? "@VersionNumber" : $"(SELECT max(VersionNumber) FROM HE_HEAT_EXCHANGERS as T2 WHERE T1.IdFirstVersion = T2.IdFirstVersion)";
            // The scalar is converted with Invalid as the fallback. With TOP 1 and no ORDER BY, if
            // several rows match, which one supplies the type is not fixed.
            var projectType = ExecScalar($"SELECT TOP 1 ProjectType FROM HE_HEAT_EXCHANGERS as T1 WHERE T1.IdProject = @IdProject AND IdOrderLine = @IdOrderLine AND VersionNumber = {verString}",
                                         (typeof(string), "@IdProject", projectId),
                                         (typeof(int), "@IdOrderLine", rowId),
                                         (typeof(int), "@VersionNumber", version)).ConvertTo<ProjectType>(ProjectType.Invalid);
            // An Invalid result is turned into VersionNotFoundException, so callers get either a
            // real project type or an exception, never Invalid.
            if (projectType == ProjectType.Invalid) {
                throw new VersionNotFoundException($"No heat exchanger found mathing project {projectId}, row id {rowId} and version {version}");
            }
            return projectType;
        }

        /// <summary>
        /// Looks for an earlier ordered heat exchanger with the same customer and trimmed reference
        /// in a different project. It returns true and fills the outs from the newest match, or
        /// returns false with every out left at its default.
        /// </summary>
        public virtual bool TryGetHeatExchangerRemake(CustomerData customer, string reference, string currentPj, DateTime pjCreationDate,
                                                      out Guid heId, out int orderLineId, out string projectId, out string projectOrderCode, out string projectConfirmationCode, out DateTime creationDate) {
            // All outs are set before the query so that they hold defaults (empty Guid, 0, null,
            // DateTime.MinValue) whenever false is returned.
            heId = new Guid();
            orderLineId = 0;
            projectId = null;
            projectOrderCode = null;
            projectConfirmationCode = null;
            creationDate = new DateTime();

            // The creation date filter is strict, and only the date part of pjCreationDate is
            // compared. For example, a project created at 14:00 on some day only matches rows
            // created before midnight at the start of that day.
            const string SP_QUERY = "SELECT IdHeatExchanger, IdOrderLine, CreationDate, IdProject, ProjectOrderCode, ProjectConfirmationCode FROM HE_HEAT_EXCHANGERS_INFO_VIEW " +
                                    "WHERE IsOrder = 1 AND IdProject <> @IdProject AND IdCustomer = @IdCustomer AND Reference = @Reference " +
                                    "AND CreationDate < @CreationDate ORDER BY IsOrder DESC, CreationDate DESC";
            // reference is trimmed before binding, so it must not be null and surrounding spaces
            // do not affect the match.
            using (var reader = ExecQuery(SP_QUERY,
                                          (typeof(string), "@IdProject", currentPj),
                                          (typeof(string), "@IdCustomer", customer.Id),
                                          (typeof(string), "@Reference", reference.Trim()),
                                          (typeof(DateTime), "@CreationDate", pjCreationDate.Date))) {
                // Only the first row is read, which is the most recent match because of the
                // descending CreationDate ordering.
                if (reader.Read()) {
                    heId = reader["IdHeatExchanger"].ConvertTo<Guid>();
                    orderLineId = reader["IdOrderLine"].ConvertTo<int>();
                    projectId = reader["IdProject"].ConvertTo<string>();
                    projectOrderCode = reader["ProjectOrderCode"].ConvertTo<string>();
                    // An empty confirmation code falls back to the project id, so callers always
                    // get a non-empty code when the project id is set.
                    projectConfirmationCode = reader["ProjectConfirmationCode"].ConvertTo<string>() != "" ? reader["ProjectConfirmationCode"].ConvertTo<string>() : projectId;
                    creationDate = reader["CreationDate"].ConvertTo<DateTime>();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads one heat exchanger with all of its child tables, or returns null when no row
        /// matches. maxVersion is only passed through to the HeatExchanger constructor.
        /// </summary>
        public virtual HeatExchanger LoadHeatExchangerFromDB(ProjectData project, IDataProvider dataProvider, Guid firstVersionId,
                                                             int rowId, int version=int.MaxValue, int maxVersion=0,
                                                             ProjectStatus searchStatuses=ProjectStatus.None, bool includeDeprecated=false) {
            // The excluded status bits: with includeDeprecated only LogicallyDeleted rows are
            // skipped, otherwise both Deleted and LogicallyDeleted rows are skipped.
            long check = includeDeprecated ? (long)ProjectStatus.LogicallyDeleted : (long)ProjectStatus.Deleted | (long)ProjectStatus.LogicallyDeleted;
            long statuses = (long)searchStatuses;
            // A row must have none of the excluded bits and every bit in searchStatuses. When
            // searchStatuses has no bits, the second test is x & 0 = 0, which holds for every row.
            string statusesQuerySnippet = $"(({nameof(HeatExchanger.Status)} & {check} = 0) AND ({nameof(HeatExchanger.Status)} & {statuses} = {statuses}))";

            // When no version is given, the latest version of the same first-version chain is
            // used. Rows carrying any of the excluded bits are skipped here and do not count
            // toward the maximum.
            string verString = version != int.MaxValue ? "@VersionNumber" : $"(SELECT TOP(1) max(VersionNumber) FROM HE_HEAT_EXCHANGERS as T2 WHERE T1.IdFirstVersion = T2.IdFirstVersion AND (T2.Status & {check}) = 0)";
            // rowId -1 switches the lookup from project and order line to the first-version id.
            // All four parameters are still bound below, whichever branch is used. The THERM join
            // means a heat exchanger without a HE_THERMODYNAMICS row is never found.
            string SP_QUERY = "SELECT TOP(1) T1.IdHeatExchanger, Status, ProjectType, IdProject, IdFirstVersion, VersionNumber, IdOrderLine, BatchCount, Creator, SoftwareName, SoftwareVersion, CreationDate, Description, Reference, IdGeometry, IdWorkingPosition, IdType, IdCoating, IdPacking, IdCircuit, UseTubeAsHeader, CircuitsCount, StackedSectionsCount, GoverningLaws, PedCategory, DesignCode, PedApplication, IsUStamp, MinTemp, MaxTemp, MaxPressure, TestPressure, TestingMethod, OverallLength, OverallHeight, OverallDepth, FinnedLength, FinnedHeight, FinnedDepth, Cost, Weight, FinStockCode, FinPitch, IdFinNorm, HasBareTubes, TubeStockCode, IdTubeNorm, ShouldersStockCode, IdFrameNorm, CoverPlateStockCode, DripTrayStockCode, CoverBoxStockCode, HorizontalSupportStockCode, IntermediateTrayStockCode, DripTrayType, CoverBoxType, IntermediateTraysCount, HorizontalSupportsCount, HasInletSideCoverPlate, HasOutletSideCoverPlate, IsDuctExecution, HasExternalPlates, IsFrameAutoThickness, IsFrameAutoDepth, DefrostResistorStockCode, DefrostResistorsCount, DropEliminatorStockCode, DropEliminatorType, Vt, Pt, Rt, Ut, InspectionDays, HasMechanicalCalculations, HasMaterialCertification, HasWeldingBook, HasOtherProcedures, HasOperatingManual, HasQCP, HasStainlessSteelLabel, IsConstructionAsPerSample, HasInspectionSocket, HasDrawing2D, HasDrawing3D, HasAHRI410Certification, HasOriginCertification, BendStockCode, LegStockCode, CapillarSocketStockCode, BendTubeJoint, LegTubeJoint, LegHeaderJoint, CapillarSocketTubeJoint, CapillarSocketCapillarJoint, ExtraCost, VerticalSupportStockCode, CornerStiffenerStockCode, VerticalSupportsCount, CornerStiffenersCount, IdRecoverySystem, OperationalPurpose, HeadersPlateFolderLength, HeadersPlateCounterFolderLength, BendsPlateCounterFolderLength, TopFolderLength, TopCounterFolderLength, BottomFolderLength, BottomCounterFolderLength, IsHorizontalTraySupportAutoCount, IsVerticalSupportsAutoCount, PlatesStockCode, DimensioningType, Sign, IsManualHeadersSelection, IsManualGasCircuitsCount, TotalCost, IsContinuousFin, IsAutoOpConds, SupportedProductionCompanies, IsHighEfficiencyCircuitation, CustomerNotes, ComputedAssesmentTableNumber, ComputedPedTypology, ComputedPedCategory, PicklingCost, PicklingType, DeliveryDate, IsFrameFloating, FrameAssemblyType, CoilSectionsCount, CoilSectionId, IdInternalFluid, IdExternalFluid, FinsInletTemp, FinsInletHumidity, FinsWorkPressure, FinsOutletTemp, FinsCapacityDeclared, FinsDryAirFlowRate, FinsSafetyOnSurface, FinsSafetyOnCapacity, FinsFouling, TubesInletTemp, TubesOutletTemp, TubesPressureAtFluidInlet, TubesInputUnitFlowRate, TubesMassFlowRate, TubesFirstInput, TubesSecondInput, TubesFouling, TubesTemperatureForDensity, TubesMixtureConcentration, FinsInletHumidityType, FinsVolumTempCondition, FinsCapacityUnit, FinsDryAirFlowRateUnit, FinsCalcGoal, FinsCapacityTolerance, FinsTemperatureTolerance, TubesFlowRateUnit, TubesFirstInputType, TubesSecondInputType, TubesGlycolPercType, TubesFlowRateBasedOnVelocity, TubesMaxPressureDrop, FinsUnitWorkPressure, OutputFinsCapacity, OutputFinsCapacitySensible, OutputFinsOutletTemp, OutputFinsOutletHumidity, OutputFinsXOutCurrent, OutputFinsPressureDrop, OutputTubesPressureDrop, OutputFinsPressureDropDry, IdMetallicCoating, DropEliminatorFrameStockCode, CalculationStatus, IsSinglePacking, PackingGroup, Metadata, CoatedParts, MetallicCoatedParts, OutputFinsCondensate, TubesCondensingTemperature, TubesEvaporatingTemperature, TubesCondensingPressure, TubesEvaporatingPressure, TubesCapillarsPressureDrop, TubesSubcooling, TubesSuperheating, CapacityReserve, OutputTubesVaporVelocity, OutputTubesLiquidVelocity, OutputFreonPressureDropInC, OutputHeaderVaporVelocity, IsManualCircuitsCount, UserDefinedFluidProperties, " +
                                              "(SELECT CreationDate FROM HE_HEAT_EXCHANGERS T0 WHERE T0.IdHeatExchanger = T1.IdFirstVersion) as FirstVersionCreationDate " +
                                              "FROM HE_HEAT_EXCHANGERS as T1 JOIN HE_THERMODYNAMICS as THERM on T1.IdHeatExchanger = THERM.IdHeatExchanger " +
                                              $"WHERE {statusesQuerySnippet} AND " + (rowId == -1 ? "IdFirstVersion = @IdFirstVersion " : "IdOrderLine = @IdOrderLine AND IdProject = @IdProject ") +
                                              $"AND VersionNumber = {verString} " +
                                              "ORDER BY T1.CreationDate DESC";
            // The status masks are written straight into the SQL text as numbers, while ids and
            // the version go through parameters.
            using (var reader = ExecQuery(SP_QUERY,
                                          (typeof(string), "@IdProject", project.Id),
                                          (typeof(int), "@VersionNumber", version),
                                          (typeof(Guid), "@IdFirstVersion", firstVersionId),
                                          (typeof(int), "@IdOrderLine", rowId))) {
                // TOP(1) with descending CreationDate means that, if several rows still match, the
                // newest one is loaded.
                if (reader.Read()) {
                    var heIdString = Convert.ToString(reader["IdHeatExchanger"]);
                    // The six child readers are all keyed by the id of the row just read and are
                    // opened while the main reader is still positioned on that row.
                    using (var readerHeadersTable = ExecQuery("SELECT * FROM HE_HEADERS WHERE IdHeatExchanger = @IdHeatExchanger",
                                                              (typeof(Guid), "@IdHeatExchanger", heIdString)))
                    using (var readerCircuitsTable = ExecQuery("SELECT * FROM HE_GAS_CIRCUITS WHERE IdHeatExchanger = @IdHeatExchanger",
                                                              (typeof(Guid), "@IdHeatExchanger", heIdString)))
                    using (var readerWorkingPointsTable = ExecQuery("SELECT * from HE_WORKING_POINTS WHERE IdHeatExchanger = @IdHeatExchanger",
                                                                    (typeof(Guid), "@IdHeatExchanger", heIdString)))
                    using (var readerBillOfMaterialsTable = ExecQuery("SELECT * FROM HE_BOM_ITEMS WHERE IdHeatExchanger = @IdHeatExchanger",
                                                                    (typeof(Guid), "@IdHeatExchanger", heIdString)))
                    using (var readerJointsTable = ExecQuery("SELECT * FROM HE_BOM_JOINTS WHERE IdHeatExchanger = @IdHeatExchanger",
                                                             (typeof(Guid), "@IdHeatExchanger", heIdString)))
                    using (var readerManufacturingTable = ExecQuery("SELECT * FROM HE_BOM_MANUFACTURING WHERE IdHeatExchanger = @IdHeatExchanger",
                                                                   (typeof(Guid), "@IdHeatExchanger", heIdString))) {
                        // The constructor receives the main reader on its current row together
                        // with all child readers, and it must read everything it needs before the
                        // using blocks dispose them.
                        return new HeatExchanger(project, dataProvider, reader, readerHeadersTable, readerCircuitsTable,
                                                 readerWorkingPointsTable, readerBillOfMaterialsTable, readerJointsTable, readerManufacturingTable,
                                                 false, maxVersion);
                    }
                }
            }
            // Reached when the main query returns no row, so callers must handle null.
            return null;
        }


        /// <summary>
        /// Builds the latest version of each recovery system in the project, together with the heat
        /// exchangers attached to it. Results are ordered by creation date, oldest first.
        /// </summary>
        public virtual IEnumerable<RecoverySystem> LoadRecoverySystemsFromDB(ProjectData project, IDataProvider dataProvider) {
            var systemsList = new List<RecoverySystem>();

            long deletedCheck = (long)ProjectStatus.Deleted;
            // A chain is listed only when its newest row (by CreationDate) lacks the Deleted bit.
            // If that newest row is deleted, the whole system is left out rather than falling back
            // to an older version.
            string SP_QUERY = "SELECT IdRecoverySystem, IdProject, Description, MinEfficiency, EfficiencyType, IsVDI, CalcGoal, IdFirstVersion, Status, CreationDate, " +
                                    "SupplyOutTemperature, NeedsHighEffCircuitation, EfficiencyERP, EfficiencyERPUnbalanced, EfficiencyDesign, " +
                                    "(SELECT CreationDate FROM HE_RECOVERY_SYSTEMS T0 WHERE T0.IdRecoverySystem = T1.IdFirstVersion) as FirstVersionCreationDate FROM HE_RECOVERY_SYSTEMS AS T1 " +
                                    $"WHERE IdProject = @IdProject AND Status & {deletedCheck} = 0 AND CreationDate = (SELECT max(CreationDate) FROM HE_RECOVERY_SYSTEMS as T2 WHERE T1.IdFirstVersion = T2.IdFirstVersion) " +
                                    "ORDER BY CreationDate ASC";
            // Only the project id is bound; the Deleted mask is written into the SQL text.
            using (var reader = ExecQuery(SP_QUERY,
                                          (typeof(string), "@IdProject", project.Id))) {
                while (reader.Read()) {
                    var idString = Convert.ToString(reader["IdRecoverySystem"]);
                    // Heat exchangers of type Recovery are loaded per system id and keyed by their
                    // Id, so a duplicate Id throws ArgumentException and aborts the whole load.
                    Dictionary<Guid, HeatExchanger> heDict = LoadHeatExchangersFromDB(project, dataProvider, ProjectType.Recovery, Guid.Parse(idString)).ToDictionary(k => k.Id, k => k);
                    // Pivot rows for the system are read while the outer reader is still open on
                    // the same system row, and RecoverySystem consumes both readers before they
                    // are disposed.
                    using (var ressTable = ExecQuery("SELECT * FROM PIVOT_HE_RECOVERY_SYSTEMS WHERE IdRecoverySystem = @IdRecoverySystem",
                                                     (typeof(string), "@IdRecoverySystem", idString))) {
                        systemsList.Add(new RecoverySystem(project, reader, ressTable, heDict));
                    }
                }
            }

            // The list is copied to an array, so the caller gets a fixed set even though the
            // return type is IEnumerable; no matching rows gives an empty array.
            return systemsList.ToArray();
        }
    }
}
