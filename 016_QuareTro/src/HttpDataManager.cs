/*
 * Implements the base data manager on top of a remote HTTP JSON service instead of a database
 * connection. The constructor validates and normalizes the base URL, configures the owned
 * HttpClient, and probes the service once, which can also fill SystemData. Most overrides send one
 * named request through Post and turn the unwrapped result into domain objects. On a cache miss,
 * LoadImmutableData downloads every immutable table at once and keeps it in immutableTables while
 * the base loader runs its queries. Those queries reach ExecQuery and are answered from the
 * downloaded rows. Every other SQL primitive throws NotSupportedException.
 */
namespace QuareTro
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using AlvaNix;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Data manager whose named data methods are executed by the ELTERIA WebInterop API
    /// instead of raw SQL.
    /// </summary>
    public sealed class HttpDataManager : BaseDataManager, IDisposable
    {
        /// <summary>
        /// Owned by this instance and released in Dispose, or in the constructor if the status
        /// probe fails. Its BaseAddress ends with a slash, so every route passed to Post and
        /// GetAsync is resolved as a child path.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// Non-null only while LoadImmutableData is inside base.LoadImmutableData on the download
        /// path. While it is set, ExecQuery and LoadLooseItemsInfo answer from memory. Table names
        /// and the column names inside each row are both matched case-insensitively.
        /// </summary>
        private IReadOnlyDictionary<string, Dictionary<string, object>[]> immutableTables;

        /// <summary>
        /// Holds the normalized absolute base URL, which always ends with exactly one slash.
        /// </summary>
        public override string ConnectionString { get; }

        public override string DbType { get; }

        /// <summary>
        /// Creates its own HttpClient with the default handler, so Dispose releases the whole
        /// network stack.
        /// </summary>
        public HttpDataManager(
            bool isDebugMode,
            bool canSaveOnDb,
            ApplicationTypes applicationType,
            string baseUrl,
            string[] pluginsFolders)
            : this(isDebugMode, canSaveOnDb, applicationType, baseUrl, pluginsFolders, new HttpClient())
        {
        }

        /// <summary>
        /// A null handler is rejected while the arguments are evaluated, before the base
        /// constructor runs. The client built on the handler disposes it when the client is
        /// disposed.
        /// </summary>
        public HttpDataManager(
            bool isDebugMode,
            bool canSaveOnDb,
            ApplicationTypes applicationType,
            string baseUrl,
            string[] pluginsFolders,
            HttpMessageHandler httpMessageHandler)
            : this(
                isDebugMode,
                canSaveOnDb,
                applicationType,
                baseUrl,
                pluginsFolders,
                new HttpClient(httpMessageHandler ?? throw new ArgumentNullException(nameof(httpMessageHandler))))
        {
        }

        /// <summary>
        /// The URL goes to the base constructor before it is checked, and a null plugin folder list
        /// becomes an empty array. Only the HttpClient-based connection is set up here.
        /// </summary>
        private HttpDataManager(
            bool isDebugMode,
            bool canSaveOnDb,
            ApplicationTypes applicationType,
            string baseUrl,
            string[] pluginsFolders,
            HttpClient httpClient)
            : base(
                isDebugMode,
                Consts.USE_DB_CACHE,
                true,
                canSaveOnDb,
                applicationType,
                baseUrl,
                string.Empty,
                string.Empty,
                string.Empty,
                pluginsFolders ?? Array.Empty<string>())
        {
            if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri webInteropUri)
                || (webInteropUri.Scheme != Uri.UriSchemeHttp && webInteropUri.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException("A valid absolute WebInterop URL is required.", nameof(baseUrl));
            }

            webInteropUri = new Uri(webInteropUri.AbsoluteUri.TrimEnd('/') + "/", UriKind.Absolute);
            this.ConnectionString = webInteropUri.AbsoluteUri;
            this.DbType = "Http";

            this.httpClient = httpClient;
            this.httpClient.BaseAddress = webInteropUri;
            // The timeout applies to every request, including the single immutable-table download.
            this.httpClient.Timeout = TimeSpan.FromMinutes(5);

            // The constructor fails fast on a failed probe. The caller never receives the
            // instance, so the client has to be disposed here or it would never be disposed.
            if (!this.TestConnection())
            {
                this.httpClient.Dispose();
                throw new IOException("Unable to establish a connection with ELTERIA WebInterop.");
            }
        }

        public override IDataProvider LoadImmutableData(string selectedCustomer = null)
        {
            // Plugins must be loaded first, because both the customer constructors and
            // AttachImporterPlugins look them up by customer id.
            this.LoadHeImporterPlugins();

            IDataProvider dataProvider;
            // Cache hit: no tables are downloaded. Customers are still refreshed from the service,
            // the uncachable data is loaded, and each customer's plugin is attached to the cached
            // provider.
            if (TryLoadImmutableDataFromCache(out dataProvider))
            {
                this.ReloadCustomers(dataProvider, selectedCustomer);
                this.LoadUncachableData(dataProvider);
                this.AttachImporterPlugins(dataProvider.Customers.Values);
                return dataProvider;
            }

            // Cache miss: one request returns every immutable table, keyed by view or table name.
            var response = this.Post<LoadImmutableDataRequest, ImmutableDataResponse>(
                "ELTERIA/LoadImmutableData",
                new LoadImmutableDataRequest { SelectedCustomer = selectedCustomer });

            if (response.Tables == null)
            {
                throw new IOException("WebInterop returned no immutable data tables.");
            }

            // Rows are copied into case-insensitive dictionaries, so a lookup such as "IDCUSTOMER"
            // in FilterEquals finds the "IdCustomer" column.
            this.immutableTables = response.Tables.ToDictionary(
                table => table.Key,
                table => table.Value.Select(row => new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase)).ToArray(),
                StringComparer.OrdinalIgnoreCase);

            try
            {
                // The base loader issues its usual queries, which are served from immutableTables
                // by ExecQuery and LoadLooseItemsInfo. SystemData is then replaced with the one
                // built by the loaded provider.
                dataProvider = base.LoadImmutableData(selectedCustomer);
                this.SystemData = dataProvider.SystemData;
                this.AttachImporterPlugins(dataProvider.Customers.Values);
                return dataProvider;
            }
            finally
            {
                // Cleared even when loading throws. Afterwards ExecQuery refuses queries again and
                // LoadLooseItemsInfo goes back to the network.
                this.immutableTables = null;
            }
        }

        public override int ReloadCustomers(IDataProvider dataProvider, string customerId)
        {
            // The full customer list is fetched before the dictionary is cleared, so a failed
            // request leaves the existing customers untouched.
            var customers = this.LoadCustomersData(dataProvider, customerId).ToArray();

            IDictionary<string, CustomerData> customersDictionary = dataProvider.Customers;
            customersDictionary.Clear();
            foreach (var customer in customers)
            {
                // Assigning by id means that, for duplicate ids, the last customer wins. The
                // returned count is the number of distinct ids.
                customersDictionary[customer.Id] = customer;
            }

            return customersDictionary.Count;
        }

        public override IEnumerable<CustomerData> LoadCustomersData(
            IDataProvider dataProvider,
            string customerId = null)
        {
            var response = this.Post<CustomerRequest, CustomersDataResponse>(
                "ELTERIA/ReloadCustomers",
                new CustomerRequest { CustomerId = customerId });

            // Each customer is built against the provider's packing types, so the provider must
            // already have them loaded.
            IDictionary<PackingCode, PackingType> packings = dataProvider.PackingTypes;
            List<CustomerData> result = new List<CustomerData>();

            // The serialized customer payload is exposed as a data reader, and each row becomes
            // one CustomerData.
            using (IDataReader reader = Utilities.GetCustomerDataReader(response.CustomersData))
            {
                while (reader.Read())
                {
                    result.Add(new CustomerData(
                        reader,
                        packings,
                        this.HeImporterPlugins,
                        false));
                }
            }

            // Plugins are attached here too, so callers of LoadCustomersData get customers with
            // plugins even without going through ReloadCustomers.
            this.AttachImporterPlugins(result);
            return result;
        }

        public override IEnumerable<LooseItemInfo> LoadLooseItemsInfo()
        {
            // During an immutable load the stock-items view already present in memory is used,
            // which avoids a second request.
            if (this.immutableTables != null
                && this.immutableTables.TryGetValue("AS400_STOCK_ITEMS_VIEW", out Dictionary<string, object>[] rows))
            {
                return ReadLooseItemsInfo(rows);
            }

            var response = this.Post<object, JsonDataResponse>("ELTERIA/LoadLooseItemsInfo", new { });
            // The result is a JSON string whose "Rows" array holds one object per item. If "Rows"
            // is missing or is not an array, the method returns an empty list.
            JObject looseItems = JObject.Parse(response.Data);
            return ReadLooseItemsInfo((looseItems["Rows"] as JArray)?.ToObject<IEnumerable<IDictionary<string, object>>>() ?? Array.Empty<IDictionary<string, object>>());
        }

        public override ProjectType GetHeProjectType(
            string projectId,
            int rowId,
            int version = int.MaxValue)
        {
            // The default version of int.MaxValue is sent as-is. The service returns the project
            // type directly, unwrapped from the envelope.
            return this.Post<GetHeProjectTypeRequest, ProjectType>(
                "ELTERIA/GetHeProjectType",
                new GetHeProjectTypeRequest { ProjectId = projectId, RowId = rowId, Version = version });
        }

        public override bool TryGetHeatExchangerRemake(
            CustomerData customer,
            string reference,
            string currentPj,
            DateTime pjCreationDate,
            out Guid heId,
            out int orderLineId,
            out string projectId,
            out string projectOrderCode,
            out string projectConfirmationCode,
            out DateTime creationDate)
        {
            var response = this.Post<TryGetHeatExchangerRemakeRequest, TryGetHeatExchangerRemakeResponse>(
                "ELTERIA/TryGetHeatExchangerRemake",
                new TryGetHeatExchangerRemakeRequest
                {
                    CustomerId = customer.Id,
                    Reference = reference,
                    CurrentProjectId = currentPj,
                    ProjectCreationDate = pjCreationDate
                });

            // The out values are copied from the response whether or not anything was found, so
            // callers must test the return value before using them.
            heId = response.HeatExchangerId;
            orderLineId = response.OrderLineId;
            projectId = response.ProjectId;
            projectOrderCode = response.ProjectOrderCode;
            projectConfirmationCode = response.ProjectConfirmationCode;
            creationDate = response.CreationDate;
            return response.Found;
        }

        public override HeatExchanger LoadHeatExchangerFromDB(
            ProjectData project,
            IDataProvider dataProvider,
            Guid firstVersionId,
            int rowId,
            int version = int.MaxValue,
            int maxVersion = 0,
            ProjectStatus searchStatuses = ProjectStatus.None,
            bool includeDeprecated = false)
        {
            // The project context is always sent with ProjectType.None, whatever the project's
            // open mode is.
            var response = this.Post<LoadHeatExchangerRequest, ProjectDataResponse>(
                "ELTERIA/LoadHeatExchanger",
                new LoadHeatExchangerRequest
                {
                    Project = CreateProjectContext(project, ProjectType.None),
                    FirstVersionId = firstVersionId,
                    RowId = rowId,
                    Version = version,
                    MaxVersion = maxVersion,
                    SearchStatuses = searchStatuses,
                    IncludeDeprecated = includeDeprecated
                });

            if (!response.Found)
            {
                // A not-found result returns null instead of throwing.
                return null;
            }

            // The payload must contain a "HeatExchangers" array. SingleOrDefault throws if the
            // import yields more than one exchanger, and returns null if it yields none.
            JArray heatExchangers = (JArray)JObject.Parse(response.ProjectData)["HeatExchangers"];
            return this.ImportHeatExchangersFromJson(project, heatExchangers, dataProvider, false, false, false, maxVersion).SingleOrDefault();
        }

        public override IEnumerable<HeatExchanger> LoadHeatExchangersFromDB(
            IEnumerable<ProjectData> projects,
            IDataProvider dataProvider,
            ProjectType projectType,
            Guid recoverySystemId = default)
        {
            // The projects are materialized once, because the sequence is used both to build the
            // request and to build the lookup below.
            ProjectData[] loadedProjects = projects.ToArray();

            var response = this.Post<LoadHeatExchangersRequest, ProjectsDataResponse>(
                "ELTERIA/LoadHeatExchangers",
                new LoadHeatExchangersRequest
                {
                    Projects = loadedProjects.Select(project => CreateProjectContext(project, projectType)).ToArray(),
                    ProjectType = projectType,
                    RecoverySystemId = recoverySystemId
                });

            // Duplicate project ids, compared case-insensitively, make ToDictionary throw before
            // any payload is imported.
            Dictionary<string, ProjectData> projectsById = loadedProjects.ToDictionary(project => project.Id, StringComparer.OrdinalIgnoreCase);
            List<HeatExchanger> heatExchangers = new List<HeatExchanger>();

            foreach (var payload in response.Projects)
            {
                // Payloads for projects that were not asked for are skipped silently.
                if (!projectsById.TryGetValue(payload.ProjectId, out ProjectData project))
                {
                    continue;
                }

                JArray projectHeatExchangers = (JArray)JObject.Parse(payload.ProjectData)["HeatExchangers"];
                // The import runs with a max version of 0, unlike the single-exchanger load, which
                // passes its caller's maxVersion.
                heatExchangers.AddRange(this.ImportHeatExchangersFromJson(project, projectHeatExchangers, dataProvider, false, false, false, 0));
            }

            return heatExchangers;
        }

        public override IEnumerable<RecoverySystem> LoadRecoverySystemsFromDB(
            ProjectData project,
            IDataProvider dataProvider)
        {
            // Unlike the heat exchanger load, there is no Found check here. The payload is
            // expected to contain a "RecoverySystems" array.
            var response = this.Post<ProjectContextRequest, ProjectDataResponse>(
                "ELTERIA/LoadRecoverySystems",
                CreateProjectContext(project, ProjectType.Recovery));

            JArray recoverySystems = (JArray)JObject.Parse(response.ProjectData)["RecoverySystems"];
            return this.ImportRecoverySystemsFromJson(project, recoverySystems, dataProvider, false, false, false);
        }

        public override IEnumerable<LooseItem> LoadLooseItemsFromDB(ProjectData project)
        {
            var response = this.Post<ProjectContextRequest, ProjectDataResponse>(
                "ELTERIA/LoadLooseItems",
                CreateProjectContext(project, ProjectType.None));

            // The "LooseItems" array from the project payload is handed to the shared JSON
            // importer.
            JArray looseItems = (JArray)JObject.Parse(response.ProjectData)["LooseItems"];
            return this.ImportLooseItemsFromJson(project, looseItems);
        }

        public override bool TryOpenProject(
            string projectId,
            DateTime? defaultDeliveryDate,
            UserData currentUser,
            IDataProvider dataProvider,
            ProjectType projectOpenMode,
            out ProjectData project,
            PackingCode? defaultPackingCode = null)
        {
            // Only the id and the open mode are sent. The delivery date and packing code defaults
            // are applied locally while the returned JSON is deserialized.
            var response = this.Post<ProjectContextRequest, ProjectDataResponse>(
                "ELTERIA/TryOpenProject",
                new ProjectContextRequest { ProjectId = projectId, ProjectOpenMode = projectOpenMode });

            // When the project is not found, the out parameter is null and the method returns
            // false.
            project = response.Found
                ? this.LoadProjectFromSerializedData(response.ProjectData, currentUser, dataProvider, false, false, false, true, defaultDeliveryDate, defaultPackingCode)
                : null;

            return response.Found;
        }

        public override ProjectData CreateProject(
            string projectId,
            DateTime? defaultDeliveryDate,
            UserData creator,
            IDataProvider dataProvider,
            string idCustomer,
            string description,
            PackingCode? defaultPackingCode = null)
        {
            // The packing code is never sent; it only affects local deserialization. UseBOMPrices
            // is the opposite of the Excel price flag.
            var response = this.Post<CreateProjectRequest, ProjectDataResponse>(
                "ELTERIA/CreateProject",
                new CreateProjectRequest
                {
                    ProjectId = projectId,
                    DefaultDeliveryDate = defaultDeliveryDate,
                    Creator = creator,
                    CustomerId = idCustomer,
                    Description = description,
                    UseBOMPrices = !ExcelInterop.USE_EXCEL_PRICE
                });

            return this.LoadProjectFromSerializedData(response.ProjectData, creator, dataProvider, false, false, false, true, defaultDeliveryDate, defaultPackingCode);
        }

        public override ProjectData OpenOrCreateProject(
            string projectId,
            DateTime? defaultDeliveryDate,
            UserData currentUser,
            IDataProvider dataProvider,
            string customerId,
            string description,
            ProjectType projectOpenMode,
            out bool isNewProject,
            PackingCode? defaultPackingCode = null)
        {
            var response = this.Post<OpenOrCreateProjectRequest, ProjectDataResponse>(
                "ELTERIA/OpenOrCreateProject",
                new OpenOrCreateProjectRequest
                {
                    ProjectId = projectId,
                    DefaultDeliveryDate = defaultDeliveryDate,
                    CurrentUser = currentUser,
                    CustomerId = customerId,
                    Description = description,
                    ProjectOpenMode = projectOpenMode,
                    UseBOMPrices = !ExcelInterop.USE_EXCEL_PRICE
                });

            // The service decides whether the project was created, and that flag is passed back to
            // the caller.
            isNewProject = response.IsNew;
            return this.LoadProjectFromSerializedData(response.ProjectData, currentUser, dataProvider, false, false, false, true, defaultDeliveryDate, defaultPackingCode);
        }

        public override void SaveProjectToDB(ProjectData project)
        {
            // The full detailed JSON is sent along with the per-item dirty status. Heat exchangers
            // also send their highest version number, which recovery systems do not have.
            var response = this.Post<SaveProjectRequest, SaveProjectResponse>(
                "ELTERIA/SaveProject",
                new SaveProjectRequest
                {
                    ProjectId = project.Id,
                    ProjectData = project.ToJsonString(exportDetailed: true, exportSaveStatus: true),
                    LastModificationDate = project.LastModificationDate,
                    HeatExchangersSaveState = project.HeatExchangers.Values
                        .Select(heatExchanger => new ProjectSaveState
                        {
                            Id = heatExchanger.Id,
                            DirtyStatus = heatExchanger.DirtyStatus,
                            MaxVersionNumber = heatExchanger.MaxVersionNumber
                        })
                        .ToArray(),
                    RecoverySystemsSaveState = project.RecoverySystems.Values
                        .Select(recoverySystem => new ProjectSaveState
                        {
                            Id = recoverySystem.Id,
                            DirtyStatus = recoverySystem.DirtyStatus
                        })
                        .ToArray()
                });

            // Local dirty flags change only after Post returns; Post throws on any failure, so a
            // failed save keeps the flags for a retry. The server's modification date replaces the
            // local one and is sent with the next save. A "ProjectModifiedExternally" error
            // surfaces as T1000Exception.
            ApplySaveState(project);
            project.LastModificationDate = response.LastModificationDate;
        }

        public override decimal GetCurrentCustomerCostFactor(string customerId)
        {
            // The result is deserialized straight into a decimal. If the envelope has no result,
            // Newtonsoft leaves the default of 0.
            return this.Post<CustomerRequest, decimal>(
                "ELTERIA/GetCurrentCustomerCostFactor",
                new CustomerRequest { CustomerId = customerId });
        }

        public override IImmutableSet<ProjectLinePlaceholder> GetOtherProjectTypesUsedRows(
            string projectId,
            ProjectType projectType)
        {
            var response = this.Post<GetOtherProjectTypesUsedRowsRequest, ProjectLinePlaceholderResponse[]>(
                "ELTERIA/GetOtherProjectTypesUsedRows",
                new GetOtherProjectTypesUsedRowsRequest
                {
                    ProjectId = projectId,
                    ProjectType = projectType
                });

            // Each row is turned into a placeholder. ToImmutableHashSet removes rows that compare
            // equal under ProjectLinePlaceholder's equality.
            return response.Select(row => new ProjectLinePlaceholder(
                row.OrderLineId,
                row.VersionNumber,
                row.BatchCount,
                row.Reference,
                row.Sign))
                .ToImmutableHashSet();
        }

        /// <summary>
        /// The probe sends a GET to "CheckStatus" relative to the base URL. Any exception, such as
        /// a network error, a timeout or invalid JSON, returns false instead of propagating.
        /// </summary>
        protected override bool TestConnection()
        {
            try
            {
                using HttpResponseMessage response = this.httpClient.GetAsync("CheckStatus").GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                string content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                JObject root = JObject.Parse(content);
                // The property names "result", "dbVersion", "dbType" and the two dates are all
                // matched case-insensitively.
                JObject result = root.GetValue("result", StringComparison.OrdinalIgnoreCase) as JObject;

                string dbVersion = result?.GetValue("dbVersion", StringComparison.OrdinalIgnoreCase)?.ToString();
                string dbType = result?.GetValue("dbType", StringComparison.OrdinalIgnoreCase)?.ToString();
                JToken immutableTablesDate = result?.GetValue("lastImmutableTablesUpdate", StringComparison.OrdinalIgnoreCase);
                JToken priceTablesDate = result?.GetValue("lastPriceUpdate", StringComparison.OrdinalIgnoreCase);

                // SystemData is set only when the version parses and both dates are present.
                // Otherwise the probe still succeeds and SystemData keeps its previous value. A
                // missing dbType falls back to "MsSql".
                if (Version.TryParse(dbVersion, out Version systemVersion)
                    && immutableTablesDate != null
                    && priceTablesDate != null)
                {
                    this.SystemData = new SystemData(
                        dbType ?? "MsSql",
                        immutableTablesDate.ToObject<DateTime>(),
                        priceTablesDate.ToObject<DateTime>(),
                        systemVersion);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        protected override int BulkInsert(
            IDbTransaction transaction,
            string table,
            IEnumerable<(Type sqlType, string name, object value)[]> rows)
        {
            throw SqlNotSupported();
        }

        protected override IDbTransaction BeginTransaction(
            string transactionName = null,
            IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            throw SqlNotSupported();
        }

        protected override IDataReader ExecQuery(
            IDbTransaction transaction,
            string query,
            params (Type sqlType, string name, object value)[] namedParams)
        {
            // Queries are served only outside a transaction and only while an immutable download
            // is in progress. All other calls throw.
            if (transaction != null || this.immutableTables == null)
            {
                throw SqlNotSupported();
            }

            // The table is picked by finding a known name inside the query text, trying longer
            // names first. For example, with keys "ITEMS" and "ITEMS_VIEW", a query on ITEMS_VIEW
            // matches the longer key instead of the prefix it contains.
            string tableName = this.immutableTables.Keys
                .OrderByDescending(value => value.Length)
                .FirstOrDefault(value => query.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);

            if (tableName == null || !this.immutableTables.TryGetValue(tableName, out Dictionary<string, object>[] rows))
            {
                // If no known name appears in the query, it throws, and the message includes the
                // query text.
                throw new NotSupportedException($"Immutable HTTP data does not contain a result for '{query}'.");
            }

            // The filters are deferred LINQ and run when the reader is read. The reader exposes
            // the rows through the same interface the base loader uses for database results.
            IEnumerable<Dictionary<string, object>> filteredRows = FilterImmutableRows(tableName, query, rows, namedParams);
            return new DictionaryDataReader(filteredRows.Cast<IDictionary<string, object>>());
        }

        protected override int ExecNonQuery(
            IDbTransaction transaction,
            string query,
            params (Type sqlType, string name, object value)[] namedParams)
        {
            throw SqlNotSupported();
        }

        protected override object ExecScalar(
            IDbTransaction transaction,
            string query,
            params (Type sqlType, string name, object value)[] namedParams)
        {
            throw SqlNotSupported();
        }

        public void Dispose()
        {
            // Disposing the client also disposes a handler passed to the public constructor.
            this.httpClient.Dispose();
        }

        private TResponse Post<TRequest, TResponse>(string route, TRequest request)
        {
            // The request is serialized with Newtonsoft default settings. The call blocks the
            // calling thread until the response arrives.
            string json = JsonConvert.SerializeObject(request);
            using StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = this.httpClient.PostAsync(route, content).GetAwaiter().GetResult();
            // The body is read before the status is checked, so an error payload can be parsed for
            // its message.
            string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            if (!response.IsSuccessStatusCode)
            {
                ApiErrorResponse error = JsonConvert.DeserializeObject<ApiErrorResponse>(body);
                // The message is taken from Error, then Detail, then Title, and then the HTTP
                // reason phrase, stopping at the first non-null value. An empty string counts as a
                // value and stops the chain.
                string message = error?.Error ?? error?.Detail ?? error?.Title ?? response.ReasonPhrase;
                // Only an exact, case-sensitive match becomes T1000Exception. Every other failure
                // is an IOException that carries the route and the numeric status code.
                if (string.Equals(message, "ProjectModifiedExternally", StringComparison.Ordinal))
                {
                    throw new T1000Exception(message);
                }
                throw new IOException($"WebInterop request '{route}' failed ({(int)response.StatusCode}): {message}");
            }

            // A successful body must be an object with a result property, matched
            // case-insensitively. A body such as "null" throws IOException. A missing result
            // yields default(TResponse).
            ApiEnvelope<TResponse> envelope = JsonConvert.DeserializeObject<ApiEnvelope<TResponse>>(body);
            if (envelope == null)
            {
                throw new IOException($"WebInterop request '{route}' returned an invalid response.");
            }

            return envelope.Result;
        }

        private void AttachImporterPlugins(IEnumerable<CustomerData> customers)
        {
            foreach (CustomerData customer in customers)
            {
                // Customers without a registered plugin get null, so a plugin from an earlier load
                // does not stay attached.
                customer.HeImporterPlugin = this.HeImporterPlugins.TryGetValue(customer.Id, out BaseHeImporterPlugin plugin)
                    ? plugin
                    : null;
            }
        }

        private static ProjectContextRequest CreateProjectContext(ProjectData project, ProjectType projectOpenMode)
        {
            // Only the id and the open mode are sent. The rest of the project state stays local.
            return new ProjectContextRequest
            {
                ProjectId = project.Id,
                ProjectOpenMode = projectOpenMode
            };
        }

        /// <summary>
        /// Clears the dirty state locally after a successful save.
        /// </summary>
        private static void ApplySaveState(ProjectData project)
        {
            foreach (HeatExchanger heatExchanger in project.HeatExchangers.Values)
            {
                // Only MinorChange and NewRevision exchangers are marked as saved here.
                if (heatExchanger.DirtyStatus == DirtyStatus.MinorChange || heatExchanger.DirtyStatus == DirtyStatus.NewRevision)
                {
                    heatExchanger.UpdateStatusOnSave();
                }
            }

            foreach (RecoverySystem recoverySystem in project.RecoverySystems.Values)
            {
                // Deprecated recovery systems, and those with any other dirty status, are left
                // unchanged.
                if ((recoverySystem.DirtyStatus == DirtyStatus.NewRevision || recoverySystem.DirtyStatus == DirtyStatus.MinorChange) && !recoverySystem.IsDeprecated)
                {
                    // All exchangers in the graph are aligned to their highest version. For
                    // example, versions 2, 3 and 3 give a maximum of 3. An empty graph makes Max
                    // throw.
                    int maxVersion = recoverySystem.Graph.Keys.Select(heatExchanger => heatExchanger.VersionNumber).Distinct().Max();

                    // The exchangers are reset in order line order, then by creation date, and
                    // each is marked as saved after its reset. The system itself is marked last.
                    foreach (HeatExchanger heatExchanger in recoverySystem.Graph.Keys
                        .OrderBy(value => value.OrderLine)
                        .ThenBy(value => value.CreationDate))
                    {
                        heatExchanger.ResetVersion(maxVersion, true);
                        heatExchanger.UpdateStatusOnSave();
                    }

                    recoverySystem.UpdateStatusOnSave();
                }
            }
        }

        private static NotSupportedException SqlNotSupported()
        {
            return new NotSupportedException("HttpDataManager executes named ELTERIA requests and cannot execute raw SQL.");
        }

        private static IEnumerable<LooseItemInfo> ReadLooseItemsInfo(IEnumerable<IDictionary<string, object>> rows)
        {
            // The list is filled before returning, so the reader is disposed only after every row
            // has been read.
            List<LooseItemInfo> result = new List<LooseItemInfo>();
            using IDataReader reader = new DictionaryDataReader(rows);

            while (reader.Read())
            {
                result.Add(new LooseItemInfo(reader));
            }

            return result;
        }

        private static IEnumerable<Dictionary<string, object>> FilterImmutableRows(
            string tableName,
            string query,
            IEnumerable<Dictionary<string, object>> rows,
            IEnumerable<(Type sqlType, string name, object value)> namedParams)
        {
            // A leading "@" is stripped, so "@IdCustomer" and "IdCustomer" are the same key. Two
            // parameters that are identical after stripping make ToDictionary throw.
            Dictionary<string, object> parameters = namedParams.ToDictionary(
                value => value.name.TrimStart('@'),
                value => value.value,
                StringComparer.OrdinalIgnoreCase);

            IEnumerable<Dictionary<string, object>> result = rows;

            // A blank or null IdCustomer means no filter, so every customer row is returned.
            if (tableName.Equals("BIZ_CUSTOMERS_VIEW", StringComparison.OrdinalIgnoreCase)
                && TryGetParameter(parameters, "IdCustomer", out object idCustomer)
                && !string.IsNullOrWhiteSpace(Convert.ToString(UnwrapValue(idCustomer))))
            {
                result = FilterEquals(result, "IdCustomer", idCustomer);
            }

            // The query parameter "Type" is compared against the "ResistorType" column.
            if (tableName.Equals("BIZ_DEFROST_RESISTORS_PRICES", StringComparison.OrdinalIgnoreCase)
                && TryGetParameter(parameters, "Type", out object resistorType))
            {
                result = FilterEquals(result, "ResistorType", resistorType);
            }

            // The same IdMachinery parameter maps to a different id column for each capability
            // view. Other tables ignore it.
            if (TryGetParameter(parameters, "IdMachinery", out object idMachinery))
            {
                switch (tableName)
                {
                    case "PIVOT_CAPABILITIES_FIN_PRESSES_VIEW":
                        result = FilterEquals(result, "IdFinPress", idMachinery);
                        break;
                    case "PIVOT_CAPABILITIES_TUBE_EXPANDERS_VIEW":
                        result = FilterEquals(result, "IdTubeExpander", idMachinery);
                        break;
                    case "PIVOT_CAPABILITIES_HAIRPIN_MAKERS_VIEW":
                        result = FilterEquals(result, "IdHairpinMaker", idMachinery);
                        break;
                    case "PIVOT_CAPABILITIES_PUNCHING_MACHINES_VIEW":
                        result = FilterEquals(result, "IdPunchingMachine", idMachinery);
                        break;
                }
            }

            if (tableName.Equals("BIZ_JOINTS_NORMS", StringComparison.OrdinalIgnoreCase)
                && TryGetParameter(parameters, "WpsBps", out object wpsBps))
            {
                result = FilterEquals(result, "WpsBps", wpsBps);
            }

            // IdGeometry filters any table that receives it. The exception is THERM_COEFF_FINS
            // with -1, which keeps all rows.
            if (TryGetParameter(parameters, "IdGeometry", out object idGeometry))
            {
                bool allGeometries = tableName.Equals("THERM_COEFF_FINS", StringComparison.OrdinalIgnoreCase)
                    && Convert.ToInt32(UnwrapValue(idGeometry)) == -1;

                if (!allGeometries)
                {
                    result = FilterEquals(result, "IdGeometry", idGeometry);
                }
            }

            // Emulates DISTINCT FinStockCode by keeping the first row for each code, compared
            // case-insensitively. For example, "ab" and "AB" collapse to one row.
            if (tableName.Equals("PIVOT_CAPABILITIES_FIN_PRESSES_VIEW", StringComparison.OrdinalIgnoreCase)
                && query.IndexOf("distinct FinStockCode", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                result = result
                    .GroupBy(row => Convert.ToString(UnwrapValue(row["FinStockCode"])), StringComparer.OrdinalIgnoreCase)
                    .Select(group => group.First());
            }

            return result;
        }

        private static IEnumerable<Dictionary<string, object>> FilterEquals(
            IEnumerable<Dictionary<string, object>> rows,
            string columnName,
            object expected)
        {
            // The expected value is unwrapped once instead of once per row. Rows that lack the
            // column are excluded.
            object normalizedExpected = UnwrapValue(expected);
            return rows.Where(row => row.TryGetValue(columnName, out object value) && ValuesEqual(UnwrapValue(value), normalizedExpected));
        }

        private static bool ValuesEqual(object left, object right)
        {
            // Null and DBNull count as the same value. A null on only one side never matches.
            if (left == null || left is DBNull || right == null || right is DBNull)
            {
                return (left == null || left is DBNull) && (right == null || right is DBNull);
            }

            // If either side is a string, both are compared as case-insensitive text. For example,
            // the integer 5 matches "5", and "abc" matches "ABC".
            if (left is string || right is string)
            {
                return string.Equals(Convert.ToString(left), Convert.ToString(right), StringComparison.OrdinalIgnoreCase);
            }

            try
            {
                // Numbers are compared as decimals, so int 1, long 1 and double 1.0 are all equal,
                // and true also equals 1.
                return Convert.ToDecimal(left) == Convert.ToDecimal(right);
            }
            catch
            {
                // Types that Convert.ToDecimal rejects, such as Guid, fall back to object
                // equality.
                return Equals(left, right);
            }
        }

        private static object UnwrapValue(object value)
        {
            // A JValue is replaced with the raw CLR value it wraps. Every other value is returned
            // unchanged.
            return value is JValue jsonValue ? jsonValue.Value : value;
        }

        private static bool TryGetParameter(
            IReadOnlyDictionary<string, object> parameters,
            string name,
            out object value)
        {
            // Stripping "@" matches the way the parameter dictionary keys were built.
            return parameters.TryGetValue(name.TrimStart('@'), out value);
        }

        /// <summary>
        /// The shape of every successful body: the payload sits under a single result property.
        /// </summary>
        private sealed class ApiEnvelope<T>
        {
            public T Result { get; set; }
        }

        /// <summary>
        /// The error fields are read in this order when a request fails.
        /// </summary>
        private sealed class ApiErrorResponse
        {
            public string Error { get; set; }
            public string Detail { get; set; }
            public string Title { get; set; }
        }
    }
}
