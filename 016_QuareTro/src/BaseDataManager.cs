/*
 * Central data access for the application, including projects, heat exchangers, customers,
 * cultures and project patchers. A lazily built singleton chooses between a SQL Server manager and
 * a serialized-file manager, using static flags that are locked once that instance exists. The
 * base constructor reflects over the concrete subclass to collect methods marked as project
 * patchers and sorts them by start version. It also builds the list of UI cultures from the
 * language folders found beside the executable. Project files are JSON documents, optionally
 * compressed. Customers live both in the data provider's dictionary and in a shared customers.json
 * that import and removal rewrite in full.
 */
namespace QuareTro {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using AlvaNix;
    using QuareTro.Properties;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    
    public abstract partial class BaseDataManager {
        /// <summary>
        /// Created on the first read of Default; once it is non-null, every Default* setter throws,
        /// so all settings must be in place before that first read.
        /// </summary>
        private static BaseDataManager defaultInstance;
        private static bool defaultUseExternalDb;
        private static bool defaultCanSaveOnDb;
        /// <summary>
        /// Patchers sorted by startVersion, with end versions checked in the constructor to be
        /// non-decreasing in that order.
        /// </summary>
        private readonly (Version startVersion, Version endVersion, Action<JObject> patchFunction)[] projectPatchers;

        public abstract string DbType { get; }
        public abstract string ConnectionString { get; }
        public abstract IEnumerable<LooseItemInfo> LoadLooseItemsInfo();

        /// <summary>
        /// Each element of namedParams is one row, given as (parameter type, parameter name, value)
        /// tuples; the transaction comes from BeginTransaction.
        /// </summary>
        protected abstract int BulkInsert(IDbTransaction transaction, string table, IEnumerable<(Type type, string param, dynamic val)[]> namedParams);
        protected abstract IDbTransaction BeginTransaction(string transactionName = null, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted);

        /// <summary>
        /// The same guard appears on all three setters: changing a flag after the singleton exists
        /// would not affect the instance already built, so it throws instead.
        /// </summary>
        public static bool DefaultEnableDebugMode {
            get => defaultEnableDebugMode;
            set {
                if (defaultInstance == null) {
                    defaultEnableDebugMode = value;
                }
                else {
                    throw new InvalidOperationException("Cannot change debug mode once the singleton instance has been instantiated.");
                }
            }
        }

        public static bool DefaultUseExternalDb {
            get => defaultUseExternalDb;
            set {
                if (defaultInstance == null) {
                    defaultUseExternalDb = value;
                }
                else {
                    throw new InvalidOperationException("Cannot change database once the singleton instance has been instantiated.");
                }
            }
        }

        public static bool DefaultCanSaveOnDb {
            get => defaultCanSaveOnDb;
            set {
                if (defaultInstance == null) {
                    defaultCanSaveOnDb = value;
                }
                else {
                    throw new InvalidOperationException("Cannot change database save mode once the singleton instance has been instantiated.");
                }
            }
        }

        /// <summary>
        /// The first access builds the instance from the current Default* flags and later accesses
        /// return it unchanged. Because the beta-features constant is false, both branches get
        /// ApplicationTypes.ELTERIA.
        /// </summary>
        public static BaseDataManager Default {

            get {
                if (defaultInstance == null) {
                    var isDebugMode = DefaultEnableDebugMode;
                    var useCaching = Consts.USE_DB_CACHE;
                    const Boolean ENABLE_ELTERIA_HVAC_BETA_FEATURES = false;
                    // One plugin search path points to Resources\Plugins next to the executing
                    // assembly, resolved from its CodeBase URI to a local path.
                    var pluginFolders = new String[] { "", Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), ".\\Resources\\Plugins\\") };

                    if (DefaultUseExternalDb) {
                        String sqlUsername;
                        String sqlPassword;
                        String sqlHost;
                        String sqlDatabase;

                        if (DefaultEnableDebugMode) {
                            sqlUsername = "";
                            sqlPassword = "";
                            sqlHost = "";
                            sqlDatabase = "";
                            isDebugMode = true;
                        }
                        else { //Change SQL-Server datas for the production enviorment here
                            sqlUsername = "";
                            sqlPassword = "";
                            sqlHost = "";
                            sqlDatabase = "";
                            isDebugMode = false;
                        }

                        // Only the SQL Server branch passes the caching and save-on-db flags; the
                        // serialized manager is built without them.
                        defaultInstance = new SQLServerDataManager(isDebugMode, useCaching, DefaultCanSaveOnDb, 
                            ENABLE_ELTERIA_HVAC_BETA_FEATURES ? ApplicationTypes.T1000HVAC : ApplicationTypes.ELTERIA, 
                            sqlUsername, sqlPassword, sqlHost, sqlDatabase, pluginFolders);
                    } else {
                        const String DB_PATH = "Resources";
                        var dbName = "ELTERIA.db";

                        // Adds the extension only when the name lacks it, so "ELTERIA" would
                        // become "ELTERIA.db", while "ELTERIA.db" is kept as is.
                        if (!dbName.ToLower().EndsWith("db".ToLower())) {
                            dbName += ".db";
                        }

                        defaultInstance = new SerializedDataManager(isDebugMode,
                            ENABLE_ELTERIA_HVAC_BETA_FEATURES ? ApplicationTypes.T1000HVAC : ApplicationTypes.ELTERIA,
                            DB_PATH, dbName, pluginFolders);
                    }
                }

                return defaultInstance;
            }
        }

        public ApplicationTypes ApplicationType { get; }
        public Boolean UseDbCache { get; }
        public Boolean UseExternalDb { get; }
        public Boolean CanSaveOnDb { get; }
        public String DbPath { get; }
        public String DbName { get; }
        public String Username { get; }
        public String Password { get; }
        public String ProjectUploadUrl { get; set; }
        public String[] PluginsFolders { get; }
        public IReadOnlyDictionary<String, BaseHeImporterPlugin> HeImporterPlugins { get; private set; }
        public IReadOnlyDictionary<String, CultureInfo> CultureInfos { get; }
        /// <summary>
        /// A fixed folder under the machine-wide Common Documents, shared by every user; import and
        /// removal rewrite this file in full.
        /// </summary>
        public String CustomersFilePath {
            get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "9222B68E-D2B0-4A80-A6FC-3EC016F8E267", "customers.json");
        }
        protected SystemData SystemData { get; private set; }
        public Boolean IsDebugMode { get; }
        public Boolean IsPluginSystemEnabled { get; }

        protected BaseDataManager(Boolean isDebugMode, Boolean useDbCache, Boolean useExternalDb, Boolean canSaveOnDb, ApplicationTypes applicationType,
            String dbPath, String dbName, String username, String password, String[] pluginsFolders) {
            Directory.CreateDirectory(ELTERIA_TEMP_PATH);

            // Plugins are off for T1000Standard or when no folders are given; PluginsFolders then
            // stays null.
            this.IsPluginSystemEnabled = (applicationType != ApplicationTypes.T1000Standard && pluginsFolders.Length != 0);
            if (this.IsPluginSystemEnabled) {
                this.PluginsFolders = pluginsFolders;
            }

            this.IsDebugMode = isDebugMode;
            // Caching is turned off whenever a debugger is attached, even if it was requested.
            this.UseDbCache = useDbCache && !Debugger.IsAttached;
            this.UseExternalDb = useExternalDb;
            this.CanSaveOnDb = canSaveOnDb;
            this.ApplicationType = applicationType;
            this.DbPath = dbPath;
            this.DbName = dbName;
            this.Username = username;
            this.Password = password;
            this.ProjectUploadUrl = "";

            // Starts as a SystemData named "None" with the current UTC times and an empty Version.
            this.SystemData = new SystemData("None", DateTime.UtcNow, DateTime.UtcNow, new Version());

            //SETUP THE PROJECT'S PATCHERS
            ProjectPatcherAttribute projectPatcherAttribute;
            var cultures = new Dictionary<string, CultureInfo>();
            var projectPatchers = new List<(Version startVersion, Version endVersion, Action<JObject> patchFunction)>();
            // GetType() is the concrete subclass, so patchers declared there, private ones
            // included, are found. A marked method must fit Action<JObject>, or CreateDelegate
            // throws.
            foreach (var method in GetType().GetRuntimeMethods()) {
                projectPatcherAttribute = method.GetCustomAttribute<ProjectPatcherAttribute>(false);

                if (projectPatcherAttribute != null) {
                    projectPatchers.Add((projectPatcherAttribute.startVersion, projectPatcherAttribute.endVersion, 
                                         (Action<JObject>)Delegate.CreateDelegate(typeof(Action<JObject>), this, method)));
                }
            }
            this.projectPatchers = projectPatchers.Count > 0 ? projectPatchers.OrderBy(v => v.startVersion).ToArray() : new (Version startVersion, Version endVersion, Action<JObject> patchFunction)[0];
            // After sorting by start, each end must not exceed the next one's end. For example,
            // [1.0–2.0] followed by [1.5–1.8] throws because 2.0 > 1.8.
            for (Int32 i = 0; i < this.projectPatchers.Length - 1; i++) {
                if (this.projectPatchers[i].endVersion > this.projectPatchers[i + 1].endVersion) {
                    throw new ArgumentException("endVersion overlap");
                }
            }
            //SETUP THE CULTURES INFO
            foreach (var cultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures).Where(cultureInfo => Directory.Exists(Path.Combine(EXE_LOCATION, cultureInfo.Name)))) {
                // The invariant culture has "ivl" as its three-letter name. It is cloned because
                // shared culture objects may be read-only, and the clone is listed as "English".
                if (cultureInfo.ThreeLetterISOLanguageName == "ivl") {
                    //Use the current culture's number and datetime formatting for the invariant (English) language
                    var usCultureInfo = Thread.CurrentThread.CurrentCulture;
                    var clonedCultureInfo = cultureInfo.Clone() as CultureInfo; //Cast to CultureInfo because Clone() returns an object
                    clonedCultureInfo.DateTimeFormat = usCultureInfo.DateTimeFormat;
                    clonedCultureInfo.NumberFormat = usCultureInfo.NumberFormat;

                    cultures.Add("English", clonedCultureInfo);
                } else {
                    cultures.Add(cultureInfo.DisplayName, cultureInfo);
                }
            }

            this.CultureInfos = cultures;
        }

        /// <summary>
        /// Opens the original project, reloads one order line's heat exchanger and clones it into
        /// the current project as a single-unit remake. Returns null if either the project or the
        /// exchanger cannot be loaded.
        /// </summary>
        public HeatExchanger LoadHeatExchangerRemakeFromDB(ProjectData currentProject, string originalProjectId, int orderLineId, string orderCode, string confirmationCode, ProjectType projectOpenMode, CultureInfo culture) {
            // The Excel-price flag is restored before each return, so callers see the same value
            // afterwards whatever the loading did to it.
            var savedUsePriceEx = ExcelInterop.USE_EXCEL_PRICE;

            if (this.TryOpenProject(originalProjectId, default, currentProject.CurrentUser, currentProject.DataProvider, projectOpenMode, out var originalProject)) {
                var clonedHeatExchanger = this.LoadHeatExchangerFromDB(originalProject, currentProject.DataProvider, default, orderLineId, Int32.MaxValue, 0, ProjectStatus.Validated, false);

                if (clonedHeatExchanger != null) {
                    clonedHeatExchanger = clonedHeatExchanger.CloneAndReassignToProject(currentProject, ProjectType.None);
                    clonedHeatExchanger.BatchCount = 1; //Set as 1 unit for the remake
                    clonedHeatExchanger.DeliveryDate = currentProject.DefaultDeliveryDate; //Set as the current project's default delivery date

                    //Pseudo replace of the notes (strip the previous reorder/remake notes)
                    var anchorIndex = clonedHeatExchanger.CustomerNotes.LastIndexOf("\u200B\r\n");
                    if (clonedHeatExchanger.CustomerNotes.StartsWith("\u200B") && anchorIndex > 0) {
                        clonedHeatExchanger.CustomerNotes = clonedHeatExchanger.CustomerNotes.Remove(0, Math.Min(clonedHeatExchanger.CustomerNotes.Length, anchorIndex + 3));
                    }
                    // The localized RemakeNotes template gets {0} the order code, {1} the
                    // confirmation code and {2} the line id. It is wrapped in the same markers, so
                    // a later remake can strip it again.
                    var resSet = Resources.ResourceManager.GetResourceSet(culture, true, true);
                    clonedHeatExchanger.CustomerNotes = "\u200B" + resSet.GetString("RemakeNotes").Replace("{0}", orderCode).Replace("{1}", confirmationCode).Replace("{2}", orderLineId.ToString()) +
                        "\u200B\r\n" + clonedHeatExchanger.CustomerNotes;

                    ExcelInterop.USE_EXCEL_PRICE = savedUsePriceEx;
                    return clonedHeatExchanger;
                }
            }

            ExcelInterop.USE_EXCEL_PRICE = savedUsePriceEx;
            return null;
        }
        public IEnumerable<HeatExchanger> LoadHeatExchangersFromDB(ProjectData project, IDataProvider dataProvider, ProjectType projectType, Guid recoverySystemId = default) {
            return this.LoadHeatExchangersFromDB(new[] { project }, dataProvider, projectType, recoverySystemId);
        }
        public ProjectData LoadProjectFromFile(string filePath, UserData currentUser, IDataProvider dataProvider, bool loadSparseHeatExchangers, bool loadRecoverySystems, bool loadLooseItems) {
            return this.LoadProjectFromRawData(File.ReadAllBytes(filePath), currentUser, dataProvider, loadSparseHeatExchangers, loadRecoverySystems, loadLooseItems);
        }
        public ProjectData OpenOrCreateProject(String projectId, DateTime? defaultDeliveryDate, UserData currentUser, IDataProvider dataProvider,
                                            String customerId, String description, ProjectType projectOpenMode, out Boolean isNewProject) {
            isNewProject = !this.TryOpenProject(projectId, defaultDeliveryDate, currentUser, dataProvider, projectOpenMode, out var project);

            if (isNewProject) {
                project = this.CreateProject(projectId, defaultDeliveryDate, currentUser, dataProvider, customerId, description);
            }

            return project;
        }
        /// <summary>
        /// Uncompressed output is the JSON text itself; compressed output is the UTF-8 bytes passed
        /// through Utilities.Zip.
        /// </summary>
        public void SaveProjectToFile(ProjectData project, String filePath, Boolean useCompression = false) {
            Stopwatch stopWatch = Stopwatch.StartNew();

            var json = project.ToJsonString();
            var byteContent = Encoding.UTF8.GetBytes(json);

            if (useCompression) {
                File.WriteAllBytes(filePath, Utilities.Zip(byteContent));
            } else {
                File.WriteAllText(filePath, json);
            }

            stopWatch.Stop();
        }
        public void UploadProjectToPortal() {

            // Launches the URL through the shell, which opens it in the default handler; a null or
            // blank URL does nothing.
            if (ProjectUploadUrl != null && ProjectUploadUrl.Trim() != "") {
                Process.Start(new ProcessStartInfo(ProjectUploadUrl) { UseShellExecute = true });
            }
        }
        public void ReloadProjectWithDifferentType(ProjectType currentProjectType) {
            var commandLineArgs = Environment.GetCommandLineArgs();

            if (commandLineArgs.Length >= 2) {
                var url = commandLineArgs[1];
                if (currentProjectType == ProjectType.PriceList) {
                    url = Regex.Replace(url, Regex.Escape("ELTERIA://p"), "ELTERIA://t", RegexOptions.IgnoreCase);
                }else if (currentProjectType == ProjectType.ThermCalc) {
                    url = Regex.Replace(url, Regex.Escape("ELTERIA://t"), "ELTERIA://p", RegexOptions.IgnoreCase);
                } else {
                    return;
                }

                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }
        /// <summary>
        /// Rebuilds customers.json from the existing entries plus the new file's entries and
        /// returns how many new customers were imported.
        /// </summary>
        public Int32 ImportCustomersFromFile(String newCustomersFilePath, IDataProvider dataProvider) {
            var oldCustomersData = (IDictionary<String, CustomerData>)dataProvider.Customers;
            var oldCustomers = File.Exists(CustomersFilePath) ? JObject.Parse(File.ReadAllText(CustomersFilePath))["CustomersData"].ToObject<IEnumerable<IDictionary<String, Object>>>() : Enumerable.Empty<IDictionary<String, Object>>();
            var newCustomers = JObject.Parse(File.ReadAllText(newCustomersFilePath))["CustomersData"].ToObject<IEnumerable<IDictionary<String, Object>>>();
            var oldCustomersDataReader = new DictionaryDataReader(oldCustomers);
            var newCustomersDataReader = new DictionaryDataReader(newCustomers);

            var sb = new StringBuilder(4096);
            var count = 0;
            sb.Append("{\"CustomersData\":[");

            // Existing customers that fail their signature check are dropped from the rewritten
            // file without an error.
            while (oldCustomersDataReader.Read()) {
                var customerData = new CustomerData(oldCustomersDataReader, (IDictionary<PackingCode, PackingType>)dataProvider.PackingTypes, (IDictionary<String, BaseHeImporterPlugin>)HeImporterPlugins, true);

                if (!customerData.IsSignCheckEnabled || customerData.IsSignValid) {
                    sb.AppendAsJson(customerData.ToKeyValuePairs()).Append(',');
                }
            }
            while (newCustomersDataReader.Read()) {
                var customerData = new CustomerData(newCustomersDataReader, (IDictionary<PackingCode, PackingType>)dataProvider.PackingTypes, (IDictionary<String, BaseHeImporterPlugin>)HeImporterPlugins, true);

                // A new customer that fails its signature check aborts the import before the file
                // is written. However, earlier new customers may already be in the provider
                // dictionary.
                if (customerData.IsSignCheckEnabled && !customerData.IsSignValid) {
                    throw new T1000Exception("InvalidCustomerCertificate") { Data = { ["CustomerName"] = customerData.CustomerName } };
                }

                sb.AppendAsJson(customerData.ToKeyValuePairs()).Append(',');

                // With an external database, the in-memory dictionary is left as it is and only
                // the local file changes.
                if (!this.UseExternalDb) {
                    oldCustomersData[customerData.Id] = customerData;
                }

                count++;
            }

            // Removes the trailing comma left by the last entry. If there are no entries, the last
            // character is '[' and the result is {"CustomersData":[]}.
            if (sb[sb.Length - 1] == ',') {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append("]}");

            Directory.CreateDirectory(Path.GetDirectoryName(this.CustomersFilePath));
            File.WriteAllText(this.CustomersFilePath, sb.ToString());

            return count;
        }
        /// <summary>
        /// Replaces the provider's customer dictionary with freshly loaded customers and returns
        /// the resulting count.
        /// </summary>
        public Int32 ReloadCustomers(IDataProvider dataProvider, String customerId) {
            var packingTypes = (IDictionary<PackingCode, PackingType>)dataProvider.PackingTypes;
            var customersDictionary = (IDictionary<String, CustomerData>)dataProvider.Customers;
            var customers = this.LoadCustomers(packingTypes, customerId);

            customersDictionary.Clear();
            // Customers loaded without a plugin get the importer plugin registered under their own
            // id, or null if there is none.
            foreach (var customer in customers.Where(v => v.HeImporterPlugin == null)) {
                customer.HeImporterPlugin = this.HeImporterPlugins.TryGetValue(customer.Id, out var plugin) ? plugin : null;
            }

            foreach (var customer in customers) {
                customersDictionary[customer.Id] = customer;
            }

            return customersDictionary.Count;
        }
        public Boolean RemoveCustomer(IDataProvider dataProvider, String customerId) {
            // With an external database nothing is touched, and false is returned.
            if (this.UseExternalDb) return false; //shouldn't try to remove customer from db!

            var customersDictionary = (IDictionary<String, CustomerData>)dataProvider.Customers;

            if (File.Exists(CustomersFilePath)) {
                var oldCustomers = JObject.Parse(File.ReadAllText(CustomersFilePath))["CustomersData"].ToObject<JArray>();
                var newCustomers = new JArray();

                // Entries are matched on their "IdCustomer" field, and every entry with that id is
                // dropped from the file.
                foreach (var jsonObj in oldCustomers.Where(dict => (String)dict["IdCustomer"] != customerId)) {
                    newCustomers.Add(jsonObj);
                }

                var jsonContent = new JObject() { ["CustomersData"] = new JArray(newCustomers) };

                File.WriteAllText(CustomersFilePath, jsonContent.ToString());
            }

            // The file is rewritten even when the id is missing from the dictionary, so false can
            // come back after the file has already changed.
            return customersDictionary.Remove(customerId);
        }
        /// <summary>
        /// Expects a root JSON object with Project, HeatExchangers, RecoverySystems and LooseItems
        /// sections. Only the sections selected by the flags are imported into the project.
        /// </summary>
        ProjectData LoadProjectFromRawData(Byte[] rawData, UserData currentUser, IDataProvider dataProvider, Boolean loadSparseHeatExchangers, Boolean loadRecoverySystems, Boolean loadLooseItems) {
            var json = LoadJsonProjectFromRawData(rawData);

            var projectJsonObj = (JObject)json["Project"];
            var heJsonObj = (JArray)json["HeatExchangers"];
            var rsysJsonObj = (JArray)json["RecoverySystems"];
            var liJsonObj = (JArray)json["LooseItems"];

            var projectDataReader = new DictionaryDataReader(projectJsonObj.ToObject<IDictionary<String, Object>>());
            ProjectData project;

            // The reader must be advanced onto its single row before ProjectData reads fields from
            // it.
            projectDataReader.Read();
            project = new ProjectData(default(DateTime?), currentUser, EMPTY_SET, projectDataReader, dataProvider);

            if (loadSparseHeatExchangers) {
                var heatExchangers = this.ImportHeatExchangersFromJson(project, heJsonObj, dataProvider, false);

                project.LoadHeatExchangers(heatExchangers);
            }

            if (loadRecoverySystems) {
                var recoverySystems = this.ImportRecoverySystemsFromJson(project, rsysJsonObj, dataProvider, false);

                project.LoadRecoverySystems(recoverySystems);
            }

            if (loadLooseItems) {
                var looseItems = this.ImportLooseItemsFromJson(project, liJsonObj);
                project.LoadLooseItems(looseItems);
            }

            return project;
        }
    }
}
