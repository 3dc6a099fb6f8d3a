/*
 * Exposes static entry points that load the product database once, select an operator and a signed
 * customer, and then price or size heat exchangers and recovery systems from plain input records.
 * Initialize must run first: every other public call checks the shared dataManager and
 * dataProvider fields and throws InvalidOperationException while either is null. Each compute call
 * builds a new ProjectData and processes items in input order. For each item it validates,
 * calculates and costs it, then uses ValidateRequestedInputs to check that the requested options
 * survived. Once the loop has finished, the project is stored in ExecutionContext. The export
 * methods read back that stored project, and GetLastProjectValidationOutcomes reads the outcome
 * list that the latest non-empty compute call started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

using AlvaNix;
using QuareTro;

namespace ELTERIA.Interop
{
    public static class Managed
    {
        /// <summary>
        /// Name of the subfolder, below the working directory, that the static constructor searches
        /// first for assemblies that fail to load.
        /// </summary>
        private const string ELTERIA_DLL_SUBFOLDER = "ELTERIA";
        /// <summary>
        /// Format of the UTC timestamp that identifies each computed project: fifteen characters
        /// with a literal T between date and time, so two calls within the same second get the same
        /// identifier.
        /// </summary>
        private const string DATETIME_FILENAME_FORMAT = "yyyyMMddTHHmmss";

        /// <summary>
        /// Held only by Initialize; the other public methods read and write the shared state
        /// without taking it.
        /// </summary>
        private static readonly object objLock;

        /// <summary>
        /// Created by the first Initialize call and then kept; together with dataProvider, its null
        /// state is the guard every public method checks.
        /// </summary>
        private static BaseDataManager dataManager;
        /// <summary>
        /// Result of dataManager.LoadImmutableData, read for packing types, internal fluids,
        /// geometries, types, working positions and the software name and version.
        /// </summary>
        private static IDataProvider dataProvider;

        /// <summary>
        /// Runs once, before the first use of Managed: it sets the currency-rates address and
        /// installs an assembly resolver over DLL lists gathered at that moment.
        /// </summary>
        static Managed()
        {
            objLock = new object();
            // The daily currency rates come from the service a setting names; without one, only
            // the loopback is tried and the cached rates are read.
            BaseDataManager.CurrencyRatesUrl = Environment.GetEnvironmentVariable("ELTERIA_CURRENCY_RATES_URL") ?? "http://127.0.0.1:1/";

            // Both roots are resolved against the working directory at type initialization, so a
            // later change of directory does not move the search.
            string currHost = System.IO.Path.GetFullPath(".");
            string t1000Host = System.IO.Path.GetFullPath(System.IO.Path.Combine(".", ELTERIA_DLL_SUBFOLDER));
            
            // Each list is a recursive snapshot taken once, so DLLs copied in later are not found,
            // and a missing folder yields an empty list. Because the current folder is searched
            // with AllDirectories, files under the subfolder also appear a second time in this
            // list.
            var baseDlls = System.IO.Directory.Exists(currHost) ? System.IO.Directory.GetFiles(currHost, "*.dll", System.IO.SearchOption.AllDirectories) : new string[] { };
            var t1000Dlls = System.IO.Directory.Exists(t1000Host) ? System.IO.Directory.GetFiles(t1000Host, "*.dll", System.IO.SearchOption.AllDirectories) : new string[] { };

            // Missing assemblies are looked up among DLLs found at startup, first under the ELTERIA
            // subfolder and then anywhere under the current folder, matching the file name
            // case-insensitively; test framework requests always fall through to the default
            // loader.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                // Parsing the requested display name yields the simple name alone, so version,
                // culture and key play no part in the match.
                AssemblyName asmIdentity = new AssemblyName(args.Name);
                if (args.Name.Contains("TestFramework"))
                    return null;
                // The subfolder list comes first, so when both lists hold a file of the same name
                // the one under the subfolder wins; the first match ends the search.
                foreach (var asm in t1000Dlls.Concat(baseDlls))
                {
                    var name = System.IO.Path.GetFileNameWithoutExtension(asm);
                    // Both sides are upper-cased with the invariant culture, so a request whose
                    // simple name differs from the file name only in letter case still matches.
                    if (asmIdentity.Name.ToUpperInvariant() == name.ToUpperInvariant())
                        return Assembly.Load(AssemblyName.GetAssemblyName(asm));
                }
                // Returning null lets the runtime raise its usual load failure.
                return null;
            };
        }

        /// <summary>
        /// Loads the database on the first call, then reads the customer list and sets the default
        /// customer and operator. Later calls reuse the loaded data and only replace the defaults.
        /// The two argument checks run before the lock is taken.
        /// </summary>
        public static void Initialize(string operatorName, string operatorLastName, string operatorEmail, string selectedCustomerId, string jsonCustomersData)
        {
            if (selectedCustomerId == null) throw new ArgumentNullException("selectedCustomerId");
            if (jsonCustomersData == null) throw new ArgumentNullException("jsonCustomersData");

            lock (objLock)
            {
                // Checking inside the lock means concurrent first calls create the manager only
                // once.
                if (dataManager == null || dataProvider == null)
                {
                    // Fixed settings: no debug mode, the Ipc application type, ELTERIA.db under a
                    // Resources path, and no plugin folders.
                    dataManager = new SerializedDataManager(isDebugMode: false, applicationType: ApplicationTypes.Ipc, dbPath: "Resources", dbName: "ELTERIA.db", pluginsFolders: null);
                    dataProvider = dataManager.LoadImmutableData(null);
                }

                CustomerData customerData = null;

                // The as casts give null when the collections are not of these dictionary types;
                // either way the values go straight to each CustomerData record.
                var packingTypes = dataProvider.PackingTypes as IDictionary<PackingCode, PackingType>;
                var heImporterPlugins = dataManager.HeImporterPlugins as IDictionary<string, BaseHeImporterPlugin>;
                // Records are read in order, and each is built with signature checking on. The
                // first whose Id equals the requested one by ordinal string comparison is taken
                // and the rest are not read, so a duplicated id resolves to the earliest record.
                IDataReader dread = Utilities.GetCustomerDataReader(jsonCustomersData);
                while (dread.Read())
                {
                    var record = new CustomerData(dread, packingTypes, heImporterPlugins, enableSignCheck: true);
                    if (record.Id == selectedCustomerId)
                    {
                        customerData = record;
                        break;
                    }
                }

                // The customer must exist in the JSON and carry a valid signature; either failure
                // throws before the default is set, so the earlier default stays in force.
                if (customerData == null) throw new T1000Exception("CustomerNotFound") { Data = { { "CustomerName", selectedCustomerId } } };
                if (!customerData.IsSignValid) throw new T1000Exception("InvalidCustomerCertificate") { Data = { { "CustomerName", customerData.CustomerName } } };
                ExecutionContext.DefaultCustomerData = customerData;

                // Software name and DLL version come from the loaded system data rather than from
                // the caller.
                ExecutionContext.DefaultUserData = new UserData(operatorName, operatorLastName, operatorEmail, dataProvider.SystemData.SoftwareName, dataProvider.SystemData.DllVersion);
                // Assigned on every call, not only the first.
                ExcelInterop.USE_EXCEL_PRICE = false;
            }
        }

        /// <summary>
        /// Replaces ExecutionContext.UserData, the operator record the compute methods read, and
        /// leaves DefaultUserData as it is; only the initialization guard runs and no lock is
        /// taken.
        /// </summary>
        public static void SetUserDataLocal(string operatorName, string operatorLastName, string operatorEmail)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{nameof(Interop)} APIs must first be initialized with a call to {nameof(Initialize)}().");

            ExecutionContext.UserData = new UserData(operatorName, operatorLastName, operatorEmail, dataProvider.SystemData.SoftwareName, dataProvider.SystemData.DllVersion);
        }

        /// <summary>
        /// Picks a customer by the same rules as Initialize, but writes
        /// ExecutionContext.CustomerData, whose cost factor and cost reduction the compute methods
        /// use, instead of the default.
        /// </summary>
        public static void SetCustomerDataLocal(string selectedCustomerId, string jsonCustomersData)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{nameof(Interop)} APIs must first be initialized with a call to {nameof(Initialize)}().");

            CustomerData customerData = null;

            var packingTypes = dataProvider.PackingTypes as IDictionary<PackingCode, PackingType>;
            var heImporterPlugins = dataManager.HeImporterPlugins as IDictionary<string, BaseHeImporterPlugin>;
            IDataReader dread = Utilities.GetCustomerDataReader(jsonCustomersData);
            // Reading stops at the first record with a matching Id, so later duplicates are never
            // built.
            while (dread.Read())
            {
                var record = new CustomerData(dread, packingTypes, heImporterPlugins, enableSignCheck: true);
                if (record.Id == selectedCustomerId)
                {
                    customerData = record;
                    break;
                }
            }

            // Checked before it is set, so a refused record never replaces the customer in force.
            if (customerData == null) throw new T1000Exception("CustomerNotFound") { Data = { { "CustomerName", selectedCustomerId } } };
            if (!customerData.IsSignValid) throw new T1000Exception("InvalidCustomerCertificate") { Data = { { "CustomerName", customerData.CustomerName } } };
            ExecutionContext.CustomerData = customerData;
        }

        /// <summary>
        /// Prices each heat exchanger as given, without optimization, returning outputs in input
        /// order and the project total through projectPrice.
        /// </summary>
        public static HeatExchangerOutputs[] ComputePrice(HeatExchangerInputs[] hesInputs, out decimal projectPrice)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{nameof(Interop)} APIs must first be initialized with a call to {nameof(Initialize)}().");

            // An empty array returns zero and an empty result before anything is reset, so the
            // previous project and validation outcomes stay readable.
            if (hesInputs.Length == 0)
            {
                projectPrice = 0.0m;
                return new HeatExchangerOutputs[0];
            }

            // A new list for this call, to which one outcome set is appended per item as it is
            // validated; after a failure it holds the sets up to and including the failing item.
            ExecutionContext.ValidationOutcomes = new List<ICollection<ValidationOutcome>>();

            var userData = ExecutionContext.UserData;
            var customerData = ExecutionContext.CustomerData;
            var prDateTimeID = DateTime.UtcNow.ToString(DATETIME_FILENAME_FORMAT);
            // The customer's cost factor and cost reduction are fixed into the project here, so
            // whichever customer is in ExecutionContext at call time decides the price.
            var projectData = new ProjectData(prDateTimeID, userData, dataProvider, customerData, prDateTimeID, null, customerData.CostFactor, customerData.CostReduction);

            var rhes = new List<HeatExchangerOutputs>(hesInputs.Length);
            foreach (var hesInput in hesInputs)
            {
                // The SortedSet keeps outcomes in their own comparison order and keeps only one of
                // any that compare equal.
                ICollection<ValidationOutcome> outcome = new SortedSet<ValidationOutcome>();

                var heatExchanger = new HeatExchanger(projectData, dataProvider, hesInput, ProjectType.Price);
                // OrderLineId is read after AddHeatExchanger here, whereas the optimizing path
                // reads the count before adding.
                projectData.AddHeatExchanger(heatExchanger);
                heatExchanger.OrderLineId = projectData.HeatExchangers.Count();
                // Validation must pass before the PED and cost steps. On failure the message puts
                // each outcome on its own line as "Identifier: OutcomeCode", and the project built
                // so far is dropped because ExecutionContext.ProjectData is only set after the
                // loop.
                var validated = heatExchanger.Validate(outcome);
                ExecutionContext.ValidationOutcomes.Add(outcome);
                if (!validated) throw new HeatExchangerException(string.Join(Environment.NewLine, from v in outcome select v.Identifier + ": " + v.OutcomeCode));
                heatExchanger.ComputePed();
                heatExchanger.ComputeCost();

                // Runs after costing, so the finished exchanger rather than the raw input is
                // compared with the request; any mismatch throws and aborts the whole call.
                ValidateRequestedInputs(heatExchanger, hesInput);
                rhes.Add(heatExchanger.ToHeatExchangerOutputs());
            }

            ExecutionContext.ProjectData = projectData;

            // Read only after every item has been added and costed.
            projectPrice = projectData.TotalCost;
            return rhes.ToArray();
        }

        /// <summary>
        /// Converts wizard records into heat exchanger inputs and runs the optimizing path, giving
        /// each record its own optimization type; inputs and types stay aligned by index.
        /// </summary>
        public static HeatExchangerOutputs[] ComputeThermodynamicsWizard(WizardInputs[] wiInputs, out decimal projectPrice)
        {
            HeatExchangerInputs[] hesInputs = FromWizardInputs(wiInputs);
            var optimizationTypes = wiInputs.Select(v => v.OptimizationType).ToArray();
            return ComputeThermodynamicsInternal(hesInputs, optimizationTypes, out projectPrice);
        }

        /// <summary>
        /// Runs the optimizing path with OptimizeBySize for every item; for three inputs this
        /// builds a three-element array of that one value.
        /// </summary>
        public static HeatExchangerOutputs[] ComputeThermodynamics(HeatExchangerInputs[] hesInputs, out decimal projectPrice)
        {
            var optimizationTypes = Enumerable.Repeat(OptimizationType.OptimizeBySize, hesInputs.Length).ToArray();
            return ComputeThermodynamicsInternal(hesInputs, optimizationTypes, out projectPrice);
        }
        
        /// <summary>
        /// Builds one recovery system per input record from its supply and exhaust exchangers, then
        /// solves and costs it. Outputs are returned in input order, with the project total in
        /// projectPrice.
        /// </summary>
        public static RecoverySystemOutputs[] ComputeRecoverySystems(RecoverySystemInputs[] rssInputs, out decimal projectPrice)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            // As in the other compute methods, an empty array leaves the stored project and
            // outcomes untouched.
            if (rssInputs.Length == 0)
            {
                projectPrice = 0.0m;
                return new RecoverySystemOutputs[0];
            }

            ExecutionContext.ValidationOutcomes = new List<ICollection<ValidationOutcome>>();

            var userData = ExecutionContext.UserData;
            var customerData = ExecutionContext.CustomerData;
            var prDateTimeID = DateTime.UtcNow.ToString(DATETIME_FILENAME_FORMAT);
            var projectData = new ProjectData(prDateTimeID, userData, dataProvider, customerData, prDateTimeID, null, customerData.CostFactor, customerData.CostReduction);

            var rsOutputs = new RecoverySystemOutputs[rssInputs.Length];
            int outIdx = 0;
            foreach (var rsInputs in rssInputs)
            {
                ICollection<ValidationOutcome> outcome = new SortedSet<ValidationOutcome>();

                // The minimum efficiency is resolved with a 0.0 fallback, both for the constructor
                // and again for the MinEfficiency property set below.
                var recoverySystem = new RecoverySystem(projectData, dataProvider, minEfficiency: rsInputs.MinimumEfficiency.Resolve(0.0));

                // The first supply and exhaust the new system holds are the nodes beside which
                // every requested exchanger is attached in parallel; First() throws if the system
                // holds none.
                var supply = recoverySystem.Supplies.First().Key;
                var exhaust = recoverySystem.Exhausts.First().Key;
                // Maps each created exchanger instance back to its input record, for the
                // documentation, extras and packing steps and for the final comparison.
                var originalHeatExchangerInputs = new Dictionary<HeatExchanger, HeatExchangerInputs>();

                projectData.AddRecoverySystem(recoverySystem);
                recoverySystem.CalcGoal = rsInputs.CalculationGoal;
                recoverySystem.EfficiencyType = rsInputs.EfficiencyType;
                recoverySystem.MinEfficiency = rsInputs.MinimumEfficiency.Resolve(0.0);
                recoverySystem.IsVDI = rsInputs.RequiresVDI;
                // True as soon as any single supply or exhaust asks for it.
                recoverySystem.NeedsHighEffCircuitation = rsInputs.Supplies.Concat(rsInputs.Exhausts).Any(v => v.NeedsHighEffCircuitation);
                foreach (var supplyInput in rsInputs.Supplies)
                {
                    var heatExchanger = new HeatExchanger(projectData, dataProvider, supplyInput, ProjectType.Recovery) { Purpose = OperationalPurpose.Supply };
                    recoverySystem.AddParallelHeatExchanger(heatExchanger, supply);
                    originalHeatExchangerInputs.Add(heatExchanger, supplyInput);
                    // Group rows follow the exchanger's own row count, while the section count
                    // comes straight from the input.
                    recoverySystem.Graph[heatExchanger].GroupRowsCount = heatExchanger.RowsCount;
                    recoverySystem.Graph[heatExchanger].SectionsCount = supplyInput.SplitSectionsCount;
                }
                foreach (var exhaustInput in rsInputs.Exhausts)
                {
                    var heatExchanger = new HeatExchanger(projectData, dataProvider, exhaustInput, ProjectType.Recovery) { Purpose = OperationalPurpose.Exhaust };
                    recoverySystem.AddParallelHeatExchanger(heatExchanger, exhaust);
                    originalHeatExchangerInputs.Add(heatExchanger, exhaustInput);
                    recoverySystem.Graph[heatExchanger].GroupRowsCount = heatExchanger.RowsCount;
                    recoverySystem.Graph[heatExchanger].SectionsCount = exhaustInput.SplitSectionsCount;
                }
                // The starting nodes are removed only after all requested exchangers are attached
                // beside them.
                recoverySystem.RemoveParallelHeatExchanger(supply);
                recoverySystem.RemoveParallelHeatExchanger(exhaust);

                // The assembled system is validated as a whole; a failure throws the same
                // line-per-outcome message and leaves ExecutionContext.ProjectData unchanged.
                var validated = recoverySystem.Validate(outcome);
                ExecutionContext.ValidationOutcomes.Add(outcome);
                if (!validated) throw new HeatExchangerException(string.Join(Environment.NewLine, from v in outcome select v.Identifier + ": " + v.OutcomeCode));

                // Thermodynamics are solved first and the additional calculations second; the
                // constructive step for each exchanger and then the cost follow.
                recoverySystem.SolveThermodynamics(false, CancellationToken.None);
                recoverySystem.SolveAdditionalCalculations(CancellationToken.None, true);

                // Iterates every exchanger in the solved graph, not only those built from input
                // records.
                foreach (var heatExchanger in recoverySystem.Graph.Keys)
                {
                    HeatExchangerInputs originalInputs;
                    // On a miss TryGetValue leaves originalInputs null, so the Apply steps are
                    // skipped, the frame length and quote arguments below become NaN, and the norm
                    // argument becomes null.
                    if (originalHeatExchangerInputs.TryGetValue(heatExchanger, out originalInputs))
                    {
                        heatExchanger.ApplyInteropDocumentations(originalInputs);
                        heatExchanger.ApplyInteropExtras(originalInputs);
                        heatExchanger.ApplyInteropPacking(originalInputs);
                    }
                    // Unlike the thermodynamics path, the three leading dimensions are passed as
                    // zero here.
                    heatExchanger.ComputeConstructiveVariables(
                        0, 0, 0, true, 
                        false, false, false, false, 
                        false, false, false, false, 
                        false, false, false, false, 
                        false, false, false, false, 
                        false, false, false, false, 
                        false, false, originalInputs == null ? double.NaN : originalInputs.HeadersPlateFolderLength.Resolve(0.0), 
                               originalInputs == null ? double.NaN : originalInputs.QuoteM.Resolve(0.0), 
                               string.IsNullOrEmpty(originalInputs?.FrameNormCode) ? null : heatExchanger.FrameData.Norm);
                }

                // Costing comes only after every exchanger's constructive variables are set.
                recoverySystem.ComputeCost();

                // Only exchangers built from input records are compared with those records.
                foreach (var kvp in originalHeatExchangerInputs)
                    ValidateRequestedInputs(kvp.Key, kvp.Value);

                // outIdx follows input order, so output i belongs to input record i.
                rsOutputs[outIdx] = recoverySystem.ToRecoverySystemOutputs();
                outIdx++;
            }

            ExecutionContext.ProjectData = projectData;

            projectPrice = projectData.TotalCost;
            return rsOutputs;
        }

        /// <summary>
        /// Returns one array per processed item of the latest compute call, in processing order;
        /// when the list is null it returns an empty outer array.
        /// </summary>
        public static ValidationOutcome[][] GetLastProjectValidationOutcomes()
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            // Each inner array is a copy taken at this moment, so later changes to the sets do not
            // reach the caller.
            return (ExecutionContext.ValidationOutcomes != null ? ExecutionContext.ValidationOutcomes.Select(v => v.ToArray()).ToArray() : null) ?? new ValidationOutcome[0][];
        }
        
        /// <summary>
        /// Writes the project from the latest completed compute call through the data manager and
        /// reports whether there was one; false means nothing was written.
        /// </summary>
        public static bool ExportLastProjectToFile(string filePath)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            var projectData = ExecutionContext.ProjectData;
            if (projectData != null)
            {
                // The suffix test ignores case and has no dot, so "plant" becomes "plant.t1k"
                // while "plant.T1K" is left as is.
                if (!filePath.EndsWith("t1k", StringComparison.InvariantCultureIgnoreCase)) filePath += ".t1k";
                projectData.ExportToFile(dataManager, filePath);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Renders images for the stored project and hands them, with localized texts, to the
        /// report exporter; when no project is stored it returns false and writes nothing.
        /// </summary>
        public static bool ExportLastProjectReport(string filePath, string cultureName, bool useDetailedReport, bool generatePackingList, IDictionary<string, string> additionalText)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            CultureInfo cult;
            try
            {
                // An unknown culture name falls back to the invariant culture instead of failing.
                cult = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                cult = CultureInfo.InvariantCulture;
            }

            var projectData = ExecutionContext.ProjectData;
            // Builds a key-to-text map from the resources for that culture, falling back through
            // parent cultures; this happens even when no project is stored.
            var localizedResults = QuareTro.Properties.Resources.ResourceManager.GetResourceSet(cult, createIfNotExists: true, tryParents: true).Cast<DictionaryEntry>().ToDictionary(r => r.Key.ToString(), r => r.Value.ToString());

            if (projectData != null)
            {
                // Caller entries override resource texts with the same key and add any new keys.
                foreach (var kvp in additionalText)
                    localizedResults[kvp.Key] = kvp.Value;

                HeRenderer2D he2DRenderer = new HeRenderer2D();
                var he2DEvaporatorsGraphImages = new Dictionary<Guid, System.Drawing.Image>();
                var he2DCondensersGraphImages = new Dictionary<Guid, System.Drawing.Image>();
                // Only recovery systems whose status is Completed get a graph image.
                var rsGraphImages = RsRenderer2D.RenderRecoverySystemsGraph(projectData.RecoverySystems.Values.Where(v => v.CalculationStatus == CalculationStatus.Completed).ToArray()).ToDictionary(v => v.Key, v => v.Value);
                // One renderer is reused, so each exchanger is rendered and turned into a bitmap
                // before the next render. Images are keyed by exchanger Id, and Dictionary.Add
                // throws if two share one. The condenser map stays empty and is passed as is.
                foreach (var he in projectData.AllHeatExchangers)
                {
                    var he2DRenderInputs = He2DRenderInputs.Create(he);
                    he2DRenderer.Render(he2DRenderInputs);
                    he2DEvaporatorsGraphImages.Add(he.Id, he2DRenderer.ToBitmap());
                }
                ReportsExporter.Export(projectData, cult, ReportExportMode.Thermodynamic, localizedResults,
                                       filePath, null, useDetailedReport, generatePackingList, true, 
                                       rsGraphImages, he2DEvaporatorsGraphImages, he2DCondensersGraphImages);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by both thermodynamic entry points. Each input is validated, then a new exchanger
        /// is optimized from a copy of it and that result is finished and costed. Only the
        /// optimized exchanger is added to the project.
        /// </summary>
        private static HeatExchangerOutputs[] ComputeThermodynamicsInternal(HeatExchangerInputs[] hesInputs, OptimizationType[] optimizationTypes, out decimal projectPrice)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            if (hesInputs.Length == 0)
            {
                projectPrice = 0.0m;
                return new HeatExchangerOutputs[0];
            }

            ExecutionContext.ValidationOutcomes = new List<ICollection<ValidationOutcome>>();

            var userData = ExecutionContext.UserData;
            var customerData = ExecutionContext.CustomerData;
            var prDateTimeID = DateTime.UtcNow.ToString(DATETIME_FILENAME_FORMAT);
            var projectData = new ProjectData(prDateTimeID, userData, dataProvider, customerData, prDateTimeID, null, customerData.CostFactor, customerData.CostReduction);

            var rhes = new List<HeatExchangerOutputs>(hesInputs.Length);
            for (int i = 0; i < hesInputs.Length; i++)
            {
                var hesInput = hesInputs[i];

                ICollection<ValidationOutcome> outcome = new SortedSet<ValidationOutcome>();
                // Serves only to validate the input and resolve operating conditions; this
                // exchanger is never added to the project.
                var heatExchanger = new HeatExchanger(projectData, dataProvider, hesInput, ProjectType.SingleThermodynamic) { OrderLineId = projectData.HeatExchangers.Count() };
                var validated = heatExchanger.Validate(outcome);
                ExecutionContext.ValidationOutcomes.Add(outcome);
                if (!validated) throw new HeatExchangerException(string.Join(Environment.NewLine, from v in outcome select v.Identifier + ": " + v.OutcomeCode));

                // The optimizer filters its fins by the inputs' operating limits, so those left
                // unset (NaN) take the defaults the validated heat exchanger resolved.
                var optInput = (HeatExchangerInputs)hesInput.Clone();
                if (double.IsNaN(optInput.MinOperatingTemperature)) optInput.MinOperatingTemperature = heatExchanger.OperatingConditions.MinTemp;
                if (double.IsNaN(optInput.MaxOperatingTemperature)) optInput.MaxOperatingTemperature = heatExchanger.OperatingConditions.MaxTemp;
                if (double.IsNaN(optInput.MaxOperatingPressure)) optInput.MaxOperatingPressure = heatExchanger.OperatingConditions.MaxPressure;
                // optimizationTypes[i] pairs each input with its type by index, so the array must
                // be at least as long as hesInputs.
                var heatExchangerOptimized = OptimizerFactory.Create(projectData, optInput, optimizationTypes[i]).Optimize(false);
                heatExchangerOptimized.SolveAdditionalCalculations(CancellationToken.None);
                // The unmodified hesInput, not the clone, supplies documentation, extras and
                // packing, and later serves as the reference in ValidateRequestedInputs.
                heatExchangerOptimized.ApplyInteropDocumentations(hesInput);
                heatExchangerOptimized.ApplyInteropExtras(hesInput);
                heatExchangerOptimized.ApplyInteropPacking(hesInput);
                // The optimized exchanger's overall dimensions are passed in; frame length and
                // quote resolve with a 0.0 fallback, and a frame norm is passed only when the
                // input names one.
                heatExchangerOptimized.ComputeConstructiveVariables(heatExchangerOptimized.OverallLength, heatExchangerOptimized.OverallHeight, heatExchangerOptimized.OverallDepth, true,
                                                                    false, false, true, true,
                                                                    false, false, false, false,
                                                                    false, false, false, false,
                                                                    false, false, false, false,
                                                                    false, false, false, false,
                                                                    false, false, hesInput.HeadersPlateFolderLength.Resolve(0.0), hesInput.QuoteM.Resolve(0.0),
                                                                    string.IsNullOrEmpty(hesInput.FrameNormCode) ? null : heatExchangerOptimized.FrameData.Norm);
                heatExchangerOptimized.CalculationStatus = CalculationStatus.Calculated;
                validated = heatExchangerOptimized.Validate(outcome);
                // The outcome set was refilled by the Validate call above, and a failure found
                // after optimization throws; it also stays visible through
                // GetLastProjectValidationOutcomes because the same set was already added to the list.
                if (!validated) throw new HeatExchangerException(string.Join(Environment.NewLine, from v in outcome select v.Identifier + ": " + v.OutcomeCode));
                // Cost and project membership come after the second validation, so a rejected
                // result is never added to the project.
                heatExchangerOptimized.ComputeCost();
                projectData.AddHeatExchanger(heatExchangerOptimized);

                ValidateRequestedInputs(heatExchangerOptimized, hesInput);
                rhes.Add(heatExchangerOptimized.ToHeatExchangerOutputs());
            }

            ExecutionContext.ProjectData = projectData;

            projectPrice = projectData.TotalCost;
            return rhes.ToArray();
        }

        /// <summary>
        /// Compares the finished exchanger with the request field by field and throws a
        /// HeatExchangerException naming the first mismatch; it returns normally only when every
        /// check holds.
        /// </summary>
        private static void ValidateRequestedInputs(HeatExchanger heatExchanger, HeatExchangerInputs inputs)
        {
            // Joints and component criteria are checked first, by the exchanger's own methods.
            heatExchanger.ValidateInteropJoints(inputs);
            heatExchanger.ValidateInteropComponentCriteria(inputs);

            // If some parameters are set to 0 (not specified by the user) engine will use advanced logic: can't test here
            if ((inputs.HeadersPlateFolderLength > 0 && !AlvaNix.Utils.AreSimilar(heatExchanger.FrameData.HeadersPlateFolderLength, inputs.HeadersPlateFolderLength, 0.01, true, true)) ||
               (inputs.QuoteM > 0 && !AlvaNix.Utils.AreSimilar(heatExchanger.QuoteM, inputs.QuoteM, 0.01, true, true)))
                throw new HeatExchangerException("FrameQuotesNotPreserved");
            // ExtraCost must match exactly as a decimal, after resolving the requested value with
            // a 0.0 fallback.
            if (heatExchanger.ExtraCost != (decimal)inputs.ExtraCost.Resolve(0.0)) throw new HeatExchangerException("ExtraCostNotPreserved");
            // Packing type, single-packing flag and packing group must all match.
            if (heatExchanger.PackingType.Type != inputs.PackingType || heatExchanger.IsSinglePacking != inputs.IsSinglePacking || heatExchanger.PackingGroup != inputs.PackingGroup) throw new HeatExchangerException("PackingNotPreserved");
            if (heatExchanger.ExtraData.HasStainlessSteelLabel != inputs.HasStainlessSteelLabel || heatExchanger.ExtraData.IsConstructionAsPerSample != inputs.IsConstructionAsPerSample || heatExchanger.ExtraData.HasInspectionSocket != inputs.HasInspectionSocket) throw new HeatExchangerException("ExtrasNotPreserved");
            if (heatExchanger.ExtraData.HasMechanicalCalculations != inputs.HasMechanicalCalculations ||
                heatExchanger.ExtraData.HasMaterialCertification != inputs.HasMaterialCertification ||
                heatExchanger.ExtraData.HasOperatingManual != inputs.HasOperatingManual ||
                heatExchanger.ExtraData.HasWeldingBook != inputs.HasWeldingBook ||
                heatExchanger.ExtraData.HasDrawing2D != inputs.HasDrawing2D ||
                heatExchanger.ExtraData.HasDrawing3D != inputs.HasDrawing3D ||
                heatExchanger.ExtraData.HasQCP != inputs.HasQCP ||
                heatExchanger.ExtraData.HasAHRI410Certification != inputs.HasAHRI410Certification ||
                heatExchanger.ExtraData.HasOriginCertification != inputs.DeclarationOfEuropeanOriginPreference ||
                heatExchanger.ExtraData.HasOtherProcedures != inputs.HasOtherProcedures) throw new HeatExchangerException("DocumentationNotPreserved");
            // Vt, Pt and InspectionDays are compared exactly after resolving with a 0.0 fallback,
            // while Rt is compared directly.
            if (heatExchanger.ExtraData.Vt != inputs.Vt.Resolve(0.0)) throw new HeatExchangerException("InvalidVt");
            if (heatExchanger.ExtraData.Pt != inputs.Pt.Resolve(0.0)) throw new HeatExchangerException("InvalidPt");
            if (heatExchanger.ExtraData.Rt != inputs.Rt) throw new HeatExchangerException("InvalidRt");
            if (heatExchanger.ExtraData.InspectionDays != inputs.InspectionDays.Resolve(0.0)) throw new HeatExchangerException("InvalidInspectionDays");
            // The resistor count must equal the requested pair count exactly, zero included. When
            // pairs are requested, the geometry must support electric defrost and the fins must
            // not be bare tubes. The chosen resistor must also be among those filtered for the
            // finned length, fin thickness and pitch.
            if (heatExchanger.DefrostResistorsData.ResistorsCount != inputs.DefrostResistorPairsCount) throw new HeatExchangerException("InvalidDefrostResistorPairsCount");
            if (inputs.DefrostResistorPairsCount > 0 &&
                (!heatExchanger.Geometry.IsElectricDefrostSupported || heatExchanger.FinsData.HasBareTubes ||
                 !heatExchanger.FilterDefrostResistors(heatExchanger.FinnedLength, heatExchanger.FinsData.Fin.Thickness, heatExchanger.FinsData.FinPitch).Contains(heatExchanger.DefrostResistorsData.DefrostResistor)))
                throw new HeatExchangerException("DefrostResistorNotFound");

            // With None requested, the expected value is the coating's own applicability;
            // otherwise it is the request itself.
            if (heatExchanger.PolymericCoatedParts != (inputs.PolymericCoatedParts != CoatingApplicability.None ? inputs.PolymericCoatedParts : heatExchanger.PolymericCoating.Applicability)) throw new HeatExchangerException("InvalidPolymericCoatedParts");
            if (heatExchanger.MetallicCoatedParts != (inputs.MetallicCoatedParts != CoatingApplicability.None ? inputs.MetallicCoatedParts : heatExchanger.MetallicCoating.Applicability)) throw new HeatExchangerException("InvalidMetallicCoatedParts");
            // Every header must carry exactly that norm code, compared ordinally; a header with no
            // norm fails the check.
            if (!string.IsNullOrEmpty(inputs.HeadersNormCode) && heatExchanger.HeadersData.Any(header => !string.Equals(header.Norm?.Code, inputs.HeadersNormCode, StringComparison.Ordinal))) throw new HeatExchangerException("InvalidHeadersNormCode");
            if (!string.IsNullOrEmpty(inputs.ConnectionEndNormCode))
            {
                // With UseDefaultConnectionEnd the type comes from the defaults for the tube-side
                // fluid; a type of None skips the check.
                var cetype = inputs.UseDefaultConnectionEnd ? heatExchanger.Type.DefaultsForInternalFluid[heatExchanger.ThermodynamicData.TubesSide.Fluid].ConnectionEndType : inputs.ConnectionEndType;
                // Each header needs a connection end with a matching norm code, and its item must
                // list that norm; a counter flange, if present, must list it too.
                if (cetype != ConnectionEndType.None && heatExchanger.HeadersData.Any(header => !(header.ConnectionData.HasConnectionEnd && string.Equals(header.ConnectionData.ConnectionEndNorm?.Code, inputs.ConnectionEndNormCode, StringComparison.Ordinal) &&
                                                                                                 header.ConnectionData.ConnectionEnd.Item.Norms.Contains(header.ConnectionData.ConnectionEndNorm) &&
                                                                                                 (header.ConnectionData.CounterFlange == null || header.ConnectionData.CounterFlange.Norms.Contains(header.ConnectionData.ConnectionEndNorm))))) throw new HeatExchangerException("InvalidConnectionEndNormCode");
            }
            // Checked only when a tray type is set and its requested thickness is non-zero; a
            // missing tray counts as thickness 0.
            if (inputs.DripTrayType != DripTrayType.None && inputs.DripTrayThickness.Resolve(0.0) != 0.0) { if (!AlvaNix.Utils.AreSimilar(heatExchanger.FrameData.DripTray?.Thickness ?? 0.0, inputs.DripTrayThickness, 0.01, true, true)) throw new HeatExchangerException("DripTrayThicknessConflict"); }

            // Heating-coil-only types are checked on horizontal supports and other types on
            // intermediate trays; the error names whichever one was checked.
            var isHC = heatExchanger.Type.IsHeatingCoilOnly;
            int shCount = isHC ? heatExchanger.FrameData.HorizontalSupportsCount : heatExchanger.FrameData.IntermediateTraysCount;
            var shSheet = isHC ? heatExchanger.FrameData.HorizontalSupport : heatExchanger.FrameData.IntermediateTray;
            // The count is compared only when it is not automatic, but the sheet is checked
            // whenever the count is above zero, even with an automatic count.
            if ((!inputs.IsAutoHorizontalTraySupportsCount && shCount != inputs.HorizontalTraySupportsCount) || (shCount > 0 && !MatchesRequestedSupportSheet(shSheet, inputs.HorizontalTraySupportsThickness, inputs.HorizontalTraySupportsMaterialType))) throw new HeatExchangerException(isHC ? "HorizontalSupportNotFound" : "IntermediateTrayNotFound");
            if ((!inputs.IsAutoVerticalSupportsCount && heatExchanger.FrameData.VerticalSupportsCount != inputs.VerticalSupportsCount) || (heatExchanger.FrameData.VerticalSupportsCount > 0 && !MatchesRequestedSupportSheet(heatExchanger.FrameData.VerticalSupport, inputs.VerticalSupportsThickness, inputs.VerticalSupportsMaterialType))) throw new HeatExchangerException("VerticalSupportNotFound");
            // Corner stiffeners are checked only when requested, and then at least one must exist.
            if (inputs.HasCornerStiffeners && (heatExchanger.FrameData.CornerStiffenersCount == 0 || !MatchesRequestedSupportSheet(heatExchanger.FrameData.CornerStiffener, inputs.CornerStiffenersThickness, inputs.CornerStiffenersMaterialType))) throw new HeatExchangerException("CornerStiffenerNotFound");
        }

        /// <summary>
        /// A null sheet never matches, a thickness of NaN or 0 accepts any thickness, and
        /// MaterialType.None accepts any material; with thickness 0 and None, any non-null sheet
        /// matches.
        /// </summary>
        private static bool MatchesRequestedSupportSheet(StockMetalSheet sheet, double thickness, MaterialType material)
        {
            return sheet != null && (double.IsNaN(thickness) || thickness == 0 || AlvaNix.Utils.AreSimilar(sheet.Thickness, thickness, 0.01, true, true)) && (material == MaterialType.None || sheet.MaterialType == material);
        }

        /// <summary>
        /// Turns each wizard record into heat exchanger inputs, keeping length and order; an
        /// unknown fluid code in any record aborts the whole conversion.
        /// </summary>
        private static HeatExchangerInputs[] FromWizardInputs(WizardInputs[] wizardInputs)
        {
            if (dataManager == null || dataProvider == null) throw new InvalidOperationException($"{ nameof(Interop) } APIs must first be initialized with a call to { nameof(Initialize) }().");

            var rdata = new HeatExchangerInputs[wizardInputs.Length];            
            for (int i = 0; i < rdata.Length; i++)
            {
                var wiInput = wizardInputs[i];
                InternalVector internalFluid;
                // The fluid is looked up first because InferParameters needs it.
                if (!dataProvider.InternalFluids.TryGetValue(wiInput.InternalFluidCode, out internalFluid)) throw new T1000Exception("InvalidInternalFluid");
                
                OperatingConditions operatingConditions;
                HeatExchangerType type;
                WorkingPosition workingPosition;
                // Derives operating conditions, type and working position from the fins goal, the
                // four temperatures and the fluid; all three then feed the conversion below.
                HeatExchanger.InferParameters(dataProvider.Geometries, dataProvider.HeatExchangerTypes, dataProvider.WokingPositions, wiInput.FinsCalcGoal, wiInput.FinsInletTemp, wiInput.FinsOutletTemp, wiInput.TubesInletTemp, wiInput.TubesOutletTemp, internalFluid, out operatingConditions, out type, out workingPosition);

                rdata[i] = HeatExchangerInputs.FromWizardInputs(wiInput, type, operatingConditions, workingPosition);
            }
            return rdata;
        }
    }
}
