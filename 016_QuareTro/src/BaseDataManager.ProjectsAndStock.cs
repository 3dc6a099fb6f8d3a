/*
 * Loads projects, their heat exchangers and loose items, customers and catalog stock types from
 * the database, and writes projects back in one transaction. Most loaders are lazy iterators: a
 * query runs only when the caller starts enumerating, and each row becomes a domain object built
 * straight from the open reader. CreateProject and SaveProjectToDB share one rule: the in-memory
 * LastModificationDate must equal the stored one, so both reread it after writing. LoadCustomers
 * is the only loader that reads everything at once, and it can fall back to a JSON file or an
 * empty source.
 */
using AlvaNix;
using CyreLix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace QuareTro
{
    public abstract partial class BaseDataManager
        {
        /// <summary>
        /// Lazily yields the newest version of each heat exchanger belonging to the given projects,
        /// with its child rows already queried. Because this is an iterator, nothing runs,
        /// including building the dictionary, until the first MoveNext. If projects is empty,
        /// nothing is yielded and no query runs. Two projects with the same Id make ToDictionary
        /// throw.
        /// </summary>
        public virtual IEnumerable<HeatExchanger> LoadHeatExchangersFromDB(IEnumerable<ProjectData> projects, IDataProvider dataProvider, ProjectType projectType, Guid recoverySystemId = default)
            {
            var sb = new StringBuilder();
            var queryParams = new List<(Type, string, object)>();
            // Maps each row's IdProject back to the ProjectData passed in; a returned IdProject
            // must be one of the keys, or the lookup further down throws.
            var projectsMap = projects.ToDictionary(v => v.Id);
            // A row is skipped when this bit is set in its Status; for example, Status 3 gives 3 &
            // 2 = 2 and is excluded, while Status 1 gives 0 and is loaded.
            var activeFlag = 2L;
            var i = 0;

            if (projectsMap.Count > 0)
                {
                foreach (var project in projects)
                    {
                    // Builds one placeholder per project for the IN list. For two projects the
                    // text becomes "@IdPrj0,@IdPrj1," before the trailing comma is dropped.
                    _ = sb.Append("@IdPrj").Append(i).Append(',');
                    queryParams.Add((typeof(string), $"IdPrj{i}", project.Id));
                    i++;
                    }

                // Drops the trailing comma. This is only valid because the Count check guarantees
                // at least one placeholder was appended.
                _ = --sb.Length;

                // Both parameters are always added, but the query text refers to them only when
                // the matching filter below is switched on.
                queryParams.Add((typeof(int), "@ProjectType", projectType));
                queryParams.Add((typeof(string), "@IdRecoverySystem", recoverySystemId.ToString()));

                // The correlated subquery keeps only the row with the latest CreationDate among
                // rows sharing an IdFirstVersion, so one row per version chain is returned. Each
                // row also carries the first version's creation date. The join with
                // HE_THERMODYNAMICS drops heat exchangers that have no thermodynamics row. With
                // ProjectType.Other there is no type filter, and the recovery-system filter
                // applies only to ProjectType.Recovery.
                var reader = ExecQuery($@"SELECT T1.IdHeatExchanger, Status, ProjectType, IdProject, IdFirstVersion, VersionNumber, IdOrderLine, BatchCount, Creator, SoftwareName, SoftwareVersion, CreationDate, Description, Reference, IdGeometry, IdWorkingPosition, IdType, IdCoating, IdPacking, IdCircuit, UseTubeAsHeader, CircuitsCount, StackedSectionsCount, GoverningLaws, PedCategory, DesignCode, PedApplication, IsUStamp, MinTemp, MaxTemp, MaxPressure, TestPressure, TestingMethod, OverallLength, OverallHeight, OverallDepth, FinnedLength, FinnedHeight, FinnedDepth, Cost, Weight, FinStockCode, FinPitch, IdFinNorm, HasBareTubes, TubeStockCode, IdTubeNorm, ShouldersStockCode, IdFrameNorm, CoverPlateStockCode, DripTrayStockCode, CoverBoxStockCode, HorizontalSupportStockCode, IntermediateTrayStockCode, DripTrayType, CoverBoxType, IntermediateTraysCount, HorizontalSupportsCount, HasInletSideCoverPlate, HasOutletSideCoverPlate, IsDuctExecution, HasExternalPlates, IsFrameAutoThickness, IsFrameAutoDepth, DefrostResistorStockCode, DefrostResistorsCount, DropEliminatorStockCode, DropEliminatorType, Vt, Pt, Rt, Ut, InspectionDays, HasMechanicalCalculations, HasMaterialCertification, HasWeldingBook, HasOtherProcedures, HasOperatingManual, HasQCP, HasStainlessSteelLabel, IsConstructionAsPerSample, HasInspectionSocket, HasDrawing2D, HasDrawing3D, HasAHRI410Certification, HasOriginCertification, BendStockCode, LegStockCode, CapillarSocketStockCode, BendTubeJoint, LegTubeJoint, LegHeaderJoint, CapillarSocketTubeJoint, CapillarSocketCapillarJoint, ExtraCost, VerticalSupportStockCode, CornerStiffenerStockCode, VerticalSupportsCount, CornerStiffenersCount, IdRecoverySystem, OperationalPurpose, HeadersPlateFolderLength, HeadersPlateCounterFolderLength, BendsPlateCounterFolderLength, TopFolderLength, TopCounterFolderLength, BottomFolderLength, BottomCounterFolderLength, IsHorizontalTraySupportAutoCount, IsVerticalSupportsAutoCount, PlatesStockCode, DimensioningType, Sign, IsManualHeadersSelection, IsManualGasCircuitsCount, TotalCost, IsContinuousFin, IsAutoOpConds, SupportedProductionCompanies, IsHighEfficiencyCircuitation, CustomerNotes, ComputedAssesmentTableNumber, ComputedPedTypology, ComputedPedCategory, PicklingCost, PicklingType, DeliveryDate, IsFrameFloating, FrameAssemblyType, CoilSectionsCount, CoilSectionId, IdInternalFluid, IdExternalFluid, FinsInletTemp, FinsInletHumidity, FinsWorkPressure, FinsOutletTemp, FinsCapacityDeclared, FinsDryAirFlowRate, FinsSafetyOnSurface, FinsSafetyOnCapacity, FinsFouling, TubesInletTemp, TubesOutletTemp, TubesPressureAtFluidInlet, TubesInputUnitFlowRate, TubesMassFlowRate, TubesFirstInput, TubesSecondInput, TubesFouling, TubesTemperatureForDensity, TubesMixtureConcentration, FinsInletHumidityType, FinsVolumTempCondition, FinsCapacityUnit, FinsDryAirFlowRateUnit, FinsCalcGoal, FinsCapacityTolerance, FinsTemperatureTolerance, TubesFlowRateUnit, TubesFirstInputType, TubesSecondInputType, TubesGlycolPercType, TubesFlowRateBasedOnVelocity, TubesMaxPressureDrop, FinsUnitWorkPressure, OutputFinsCapacity, OutputFinsCapacitySensible, OutputFinsOutletTemp, OutputFinsOutletHumidity, OutputFinsXOutCurrent, OutputFinsPressureDrop, OutputTubesPressureDrop, OutputFinsPressureDropDry, IdMetallicCoating, DropEliminatorFrameStockCode, CalculationStatus, IsSinglePacking, PackingGroup, Metadata, CoatedParts, MetallicCoatedParts, OutputFinsCondensate, TubesCondensingTemperature, TubesEvaporatingTemperature, TubesCondensingPressure, TubesEvaporatingPressure, TubesCapillarsPressureDrop, TubesSubcooling, TubesSuperheating, CapacityReserve, OutputTubesVaporVelocity, OutputTubesLiquidVelocity, OutputFreonPressureDropInC, OutputHeaderVaporVelocity, IsManualCircuitsCount, UserDefinedFluidProperties, (SELECT CreationDate FROM HE_HEAT_EXCHANGERS T0 WHERE T0.IdHeatExchanger = T1.IdFirstVersion) as FirstVersionCreationDate FROM HE_HEAT_EXCHANGERS as T1 JOIN HE_THERMODYNAMICS as THERM on T1.IdHeatExchanger = THERM.IdHeatExchanger " +
                    $"WHERE IdProject IN ({sb}) AND CreationDate = (SELECT max(CreationDate) FROM HE_HEAT_EXCHANGERS as T2 WHERE T1.IdFirstVersion = T2.IdFirstVersion) AND Status & {activeFlag} = 0 " +
                    $"{(projectType != ProjectType.Other ? "AND ProjectType = @ProjectType" : "")} " +
                    $"{(projectType == ProjectType.Recovery ? "AND IdRecoverySystem = @IdRecoverySystem" : "")} " +
                    $"ORDER BY CreationDate ASC", queryParams.ToArray());

                // For each main row, six separate child queries run while the main reader is still
                // open. The HeatExchanger constructor receives all of them together with the
                // current row.
                while (reader.Read())
                    {
                    var idHeatExchanger = Convert.ToString(reader["IdHeatExchanger"]);
                    var projectName = Convert.ToString(reader["IdProject"]);

                    IDataReader headers = ExecQuery("SELECT * FROM HE_HEADERS WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    IDataReader gasCircuits = ExecQuery("SELECT * FROM HE_GAS_CIRCUITS WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    IDataReader workingPoints = ExecQuery("SELECT * from HE_WORKING_POINTS WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    IDataReader bom = ExecQuery("SELECT * FROM HE_BOM_ITEMS WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    IDataReader bomJoints = ExecQuery("SELECT * FROM HE_BOM_JOINTS WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    IDataReader bomManufacturing = ExecQuery("SELECT * FROM HE_BOM_MANUFACTURING WHERE IdHeatExchanger = @IdHeatExchanger",
                        (typeof(Guid), "@IdHeatExchanger", idHeatExchanger));
                    // The heat exchanger is attached to the ProjectData whose Id matches the row's
                    // IdProject.
                    var hex = new HeatExchanger(projectsMap[projectName], dataProvider, reader, headers, gasCircuits, workingPoints, bom, bomJoints, bomManufacturing);

                    yield return hex;
                    }
                }
            }

        /// <summary>
        /// Lazily yields the project's loose items, one LooseItem per row.
        /// </summary>
        public virtual IEnumerable<LooseItem> LoadLooseItemsFromDB(ProjectData project)
            {
            // Used as a bit mask, so any row with bit 1 or bit 2 set in Status is skipped; for
            // example Status 4 gives 4 & 3 = 0 and is loaded, while Status 2 is excluded.
            var noLoadFlag = 3;

            IDataReader looseItemsReader = ExecQuery($"SELECT * FROM HE_LOOSE_ITEMS WHERE IdProject = @IdProject " +
                $"AND Status & @noLoadFlag = 0",
                (typeof(string), "@IdProject", project.Id),
                (typeof(int), "@noLoadFlag", noLoadFlag));

            while (looseItemsReader.Read())
                {
                yield return new LooseItem(looseItemsReader);
                }
            }

        /// <summary>
        /// Looks up a single project row and builds ProjectData from it. It returns false, leaving
        /// project null, when no row exists.
        /// </summary>
        public virtual bool TryOpenProject(string projectId, DateTime? defaultDeliveryDate, UserData currentUser, IDataProvider dataProvider, ProjectType projectOpenMode, out ProjectData project)
            {
            project = null;

            IDataReader rdr = ExecQuery("SELECT * FROM BIZ_PROJECTS WHERE IdProject = @IdProject", (typeof(string), "@IdProject", projectId));
            // Runs before the project row is read, so the data on other project types already in
            // use can go into the ProjectData constructor.
            var otherTypesUsedRows = GetOtherProjectTypesUsedRows(projectId, projectOpenMode);

            if (rdr.Read())
                {
                project = new ProjectData(defaultDeliveryDate, currentUser, otherTypesUsedRows, rdr, dataProvider);
                return true;
                }

            return false;
            }

        /// <summary>
        /// Builds a new project from the customer's cost factor and cost reduction. It is inserted
        /// into the database only when CanSaveOnDb is true; otherwise the object is returned
        /// unsaved.
        /// </summary>
        public virtual ProjectData CreateProject(string projectId, DateTime? defaultDeliveryDate, UserData creator, IDataProvider dataProvider, string idCustomer, string description)
            {
            var customer = dataProvider.Customers[idCustomer];
            var project = new ProjectData(projectId, creator, dataProvider, customer, description, defaultDeliveryDate, customer.CostFactor, customer.CostReduction);

            if (CanSaveOnDb)
                {
                var keyValues = project.ToKeyValuePairs(true);
                var affected = Insert("BIZ_PROJECTS", keyValues, null);

                // Exactly one inserted row is expected; any other count aborts with an
                // IOException.
                if (affected != 1)
                    throw new IOException($"Error inserting project {project}");

                // Rereads the stored timestamp so the in-memory value matches the database.
                // SaveProjectToDB compares these two values and would reject the next save if they
                // differed.
                project.LastModificationDate = ExecScalar("SELECT LastModificationDate from BIZ_PROJECTS WHERE IdProject=@IdProject",
                    (typeof(string), "IdProject", project.Id)).ConvertTo<DateTime>();
                }

            return project;
            }

        /// <summary>
        /// Saves the project row, its heat exchangers, loose items and recovery systems in one
        /// ReadCommitted transaction. The save uses optimistic concurrency on LastModificationDate.
        /// Any exception rolls back the whole save, restores the in-memory timestamp and is
        /// rethrown.
        /// </summary>
        public virtual void SaveProjectToDB(ProjectData project)
            {
            Stopwatch stopwatch = Stopwatch.StartNew();

            IDbTransaction transaction = BeginTransaction("saveProject", IsolationLevel.ReadCommitted);
            var result = true;
            var hexSaved = 0;
            var recSaved = 0;
            // Kept so the timestamp can be restored if the save fails partway, after it has been
            // overwritten below.
            var lastModificationDate = project.LastModificationDate;

            try
                {
                var actualLastModificationDateOnDb = ExecScalar(transaction, "SELECT LastModificationDate from BIZ_PROJECTS WHERE IdProject = @IdProject",
                    (typeof(string), "IdProject", project.Id)).ConvertTo<DateTime>();

                // A stored timestamp that differs from the one loaded means another session
                // changed the project since it was read, so the save stops before anything is
                // written.
                if (project.LastModificationDate != actualLastModificationDateOnDb)
                    {
                    throw new T1000Exception("ProjectModifiedExternally");
                    }

                Update(table: "BIZ_PROJECTS",
                                where: "IdProject = @IdProject",
                                namedParams: project.ToKeyValuePairs(includeCreatorData: true),
                                transaction: transaction);

                // Read back inside the same transaction so the project carries the stored
                // timestamp after the update. If the transaction rolls back, the catch block
                // undoes this.
                project.LastModificationDate = ExecScalar(transaction, "SELECT LastModificationDate from BIZ_PROJECTS WHERE IdProject = @IdProject",
                    (typeof(string), "IdProject", project.Id)).ConvertTo<DateTime>();

                // Saves heat exchangers sorted by order line. Within an order line, deprecated
                // ones come first (true sorts before false when descending), then older before
                // newer. A heat exchanger counts as saved only when SaveHeatExchangerToDB returns
                // true.
                foreach (var hex in project.HeatExchangers.Values.OrderBy(v => v.OrderLine).ThenByDescending(v => v.IsDeprecated).ThenBy(v => v.CreationDate))
                    {
                    var hexRes = SaveHeatExchangerToDB(hex, transaction);

                    if (hexRes)
                        hexSaved++;
                    }

                if (result)
                {
                    var excludeStatus = 22;
                    // Every existing loose item row of the project whose Status is not already
                    // this value is set to it. The current in-memory loose items are then
                    // bulk-inserted as new rows.
                    this.ExecNonQuery(transaction, $"UPDATE HE_LOOSE_ITEMS set Status=@Status where IdProject=@IdProject and Status <> @Status", (typeof(int), "Status", excludeStatus), (typeof(string), "IdProject", project.Id));
                    // Puts IdProject in second position in each item's column list: for pairs (A,
                    // B, C) the inserted row becomes (A, IdProject, B, C).
                    this.BulkInsert(transaction, "HE_LOOSE_ITEMS", project.LooseItems.Values.Select(v => v.ToKeyValuePairs().Take(1).Append((typeof(string), "IdProject", project.Id)).Concat(v.ToKeyValuePairs().Skip(1)).ToArray()));
                }

                // Recovery systems are saved oldest first, in the same transaction as everything
                // else.
                foreach (var rec in project.RecoverySystems.Values.OrderBy(v => v.CreationDate))
                    {
                    var recRes = this.SaveRecoverySystemToDB(rec, transaction);

                    if (recRes)
                        recSaved++;
                    }

                // Commits only while the transaction still has a connection; the rollback in the
                // catch block uses the same check.
                if (transaction?.Connection != null)
                    transaction.Commit();
                }
            catch
                {
                // Puts back the timestamp read before the save, so a retry compares against the
                // value still stored in the database.
                project.LastModificationDate = lastModificationDate;

                if (transaction?.Connection != null)
                    transaction.Rollback();

                throw;
                }

            stopwatch.Stop();
            }
        /// <summary>
        /// Returns customers from one of three sources. With an external database it reads a view,
        /// filtered to one customer when selectedCustomer is not blank. Otherwise it reads the
        /// CustomersData array of the local JSON file, or uses an empty source when that file is
        /// missing. Unlike the other loaders, it reads everything before returning.
        /// </summary>
        protected virtual IEnumerable<CustomerData> LoadCustomers(IDictionary<PackingCode, PackingType> packings, string selectedCustomer)
            {
            var idToCustomer = new Dictionary<string, CustomerData>();
            IDataReader reader;

            if (this.UseExternalDb)
                {
                reader = this.ExecQuery("SELECT * FROM BIZ_CUSTOMERS_VIEW " +
                    $"{(string.IsNullOrWhiteSpace(selectedCustomer) ? "" : "WHERE IdCustomer = @IdCustomer")}",
                    (typeof(string), "@IdCustomer", selectedCustomer));
                }
            else if (File.Exists(this.CustomersFilePath))
                {
                // Each JSON object in CustomersData becomes one row. DictionaryDataReader exposes
                // these rows through the same IDataReader interface that the database path uses.
                var src = JObject.Parse(File.ReadAllText(this.CustomersFilePath))["CustomersData"].ToObject<IEnumerable<IDictionary<string, object>>>();
                reader = new DictionaryDataReader(src);
                }
            else reader = new DictionaryDataReader(Enumerable.Empty<Dictionary<string, object>>());

            while (reader.Read())
                {
                // The sign check is enabled only for customers that do not come from the external
                // database, that is, those from the file or the empty source.
                var customer = new CustomerData(reader, packings, (IDictionary<String, BaseHeImporterPlugin>)HeImporterPlugins, enableSignCheck: !this.UseExternalDb);

                // Customers that fail an enabled sign check are dropped without notice. When two
                // rows share an Id, the later one replaces the earlier.
                if (!customer.IsSignCheckEnabled || customer.IsSignValid)
                    {
                    idToCustomer[customer.Id] = customer;
                    }
                }

            return idToCustomer.Values;
            }

        /// <summary>
        /// Lazily yields every row of ASM_MATERIALS as a Material, with no filter.
        /// </summary>
        protected virtual IEnumerable<Material> LoadMaterials()
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM ASM_MATERIALS");

            while (reader.Read())
                yield return new Material(reader);
            }

        /// <summary>
        /// Each order-information row is resolved against the supplied materials dictionary while
        /// it is built.
        /// </summary>
        protected virtual IEnumerable<MaterialOrderInformation> LoadMOIs(IDictionary<MaterialType, Material> materials)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM BIZ_MOI");

            while (reader.Read())
                yield return new MaterialOrderInformation(reader, materials);
            }

        /// <summary>
        /// All the stock loaders below share one pattern: they query a view, keep rows for the
        /// current application type, and build one object per row using the shared lookup tables.
        /// They are lazy, so each query runs only when enumeration starts.
        /// </summary>
        protected virtual IEnumerable<StockItem> LoadGenericItemsTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            // A row is kept only when every bit of ApplicationType is also set in Usage; for
            // example, ApplicationType 2 with Usage 3 gives 3 & 2 = 2 and is kept, while Usage 1
            // gives 0 and is dropped.
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_GENERIC_ITEMS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockItem(reader, materials, mois, normAssociations, norms, materialsAssociations);
            }

        protected virtual IEnumerable<StockFillerMetal> LoadFillerMetalTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_FILLER_METALS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockFillerMetal(reader, materials, mois, norms, normAssociations, materialsAssociations);
            }

        protected virtual IEnumerable<StockBend> LoadBendTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_BENDS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockBend(reader, materials, mois, norms, normAssociations, materialsAssociations);
            }

        protected virtual IEnumerable<StockCapillar> LoadCapillarTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_CAPILLARS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockCapillar(reader, materials, mois, norms, normAssociations, materialsAssociations);
            }

        protected virtual IEnumerable<StockCap> LoadCapTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_CAPS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockCap(reader, materials, mois, norms, normAssociations, materialsAssociations);
            }

        /// <summary>
        /// Unlike the other stock loaders, this one also receives the heat exchanger types each
        /// connection end supports, and passes them into each StockConnectionEnd.
        /// </summary>
        protected virtual IEnumerable<StockConnectionEnd> LoadConnectionEndTypes(
            IDictionary<ConnectionEndType, ISet<HeatExchangerType>> connEndSupportedHeTypes,
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_CONNECTION_ENDS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockConnectionEnd(reader, connEndSupportedHeTypes, materials, mois, norms, normAssociations, materialsAssociations);
            }

        protected virtual IEnumerable<StockDefrostResistor> LoadDefrostResistorTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_DEFROST_RESISTORS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                {
                // Runs one extra query per resistor row, matching BIZ_DEFROST_RESISTORS_PRICES on
                // the row's Type column. The result is handed to the StockDefrostResistor
                // constructor while the outer reader is still open.
                IDataReader lengths = this.ExecQuery("select * from BIZ_DEFROST_RESISTORS_PRICES where ResistorType = @Type",
                    (typeof(int), "@Type", reader["Type"]));

                yield return new StockDefrostResistor(reader, lengths, materials, mois, norms, normAssociations, materialsAssociations);
                }
            }

        /// <summary>
        /// The distributor heights table is passed through to each StockDistributor alongside the
        /// shared lookup tables.
        /// </summary>
        protected virtual IEnumerable<StockDistributor> LoadDistributorTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<double, IDictionary<int, double>> distribHeights,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_DISTRIBUTORS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockDistributor(reader, materials, mois, norms, normAssociations, distribHeights, materialsAssociations);
            }

        protected virtual IEnumerable<StockDropEliminator> LoadDropEliminatorTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_DROP_ELIMINATORS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockDropEliminator(reader, materials, mois, norms, normAssociations, materialsAssociations);
            }

        /// <summary>
        /// Fins also receive the metal sheet types, so each StockFin can be resolved against them
        /// when it is built.
        /// </summary>
        protected virtual IEnumerable<StockFin> LoadFinTypes(
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> norms,
            IEnumerable<(string code, int normId)> normAssociations,
            IDictionary<string, StockMetalSheet> metalSheetTypes,
            IDictionary<(StockItemType type, MaterialType material), IDictionary<StockItemType, ISet<MaterialType>>> materialsAssociations)
            {
            IDataReader reader = this.ExecQuery("SELECT * FROM STOCK_FINS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)this.ApplicationType));

            while (reader.Read())
                yield return new StockFin(reader, materials, mois, norms, normAssociations, metalSheetTypes, materialsAssociations);
            }
        }
    }
