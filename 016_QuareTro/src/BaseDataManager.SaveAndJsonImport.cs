/*
 * Writes heat exchangers and recovery systems inside a transaction the caller supplies, loads
 * compatibility and lookup tables into in-memory dictionaries, finds importer plugins in DLL
 * folders, refreshes currency rates in the background, and rebuilds exchangers, recovery systems
 * and loose items from JSON project data. Saving a recovery system first marks the exchangers of
 * its previously stored version as invalidated. It then writes its own row, each graph exchanger
 * through SaveHeatExchangerToDB, and finally the pivot rows. Every JSON import goes through
 * LoadJsonProjectFromRawData, which unzips if needed and runs the version patchers before any item
 * is built. Three of the loaders keep only rows whose Usage bit mask contains every bit of
 * ApplicationType.
 */
using AlvaNix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuareTro
{
    public abstract partial class BaseDataManager
    {
        /// <summary>
        /// Implementazione per convertire un oggetto di tipo <see cref="HeatExchanger"/>
        /// nel database secondo una transazione <see cref="IDbTransaction"/>.
        /// </summary>
        protected virtual bool SaveHeatExchangerToDB(HeatExchanger he, IDbTransaction trans)
        {
            // The id is turned into a string once and added as the IdHeatExchanger column of every
            // child row, with typeof(Guid) as its declared type.
            string heGuidStr = he.Id.ToString();
            // Only MinorChange and NewRevision write rows; any other status returns false and
            // executes nothing on the transaction.
            if (he.DirtyStatus == DirtyStatus.MinorChange || he.DirtyStatus == DirtyStatus.NewRevision)
            {
                // The parent row goes in before any of the child rows that carry its id.
                Insert("HE_HEAT_EXCHANGERS", he.ToKeyValuePairs(true), trans);

                // Each header row gets IdHeatExchanger prepended as its first column; an empty
                // collection yields no rows.
                BulkInsert(trans, "HE_HEADERS", he.HeadersData.Select(v =>
                v.ToKeyValuePairs().Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));

                BulkInsert(trans, "HE_GAS_CIRCUITS", he.GasCircuitsData.Select(v =>
                v.ToKeyValuePairs().Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));

                BulkInsert(trans, "HE_WORKING_POINTS", he.AdditionalWorkingPoints.Select(v =>
                v.ToKeyValuePairs().Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));

                // se l'heat exchanger è deprecato
                // si salvano le informazioni essenziali minimali (che per ora è solo il flag
                // di deprecato e la linea d'ordine da riutilizzare).
                if (!he.IsDeprecated)
                {
                    // The bill-of-materials helpers already return one key-value array per row, so
                    // the id is prepended to each array directly.
                    BulkInsert(trans, "HE_BOM_ITEMS", he.BillOfMaterialsData.StockItemsToKeyValuePairs()
                        .Select(v => v.Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));

                    BulkInsert(trans, "HE_BOM_JOINTS", he.BillOfMaterialsData.JointsToKeyValuePairs()
                        .Select(v => v.Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));

                    BulkInsert(trans, "HE_BOM_MANUFACTURING", he.BillOfMaterialsData.ManufPhasesToKeyValuePairs()
                        .Select(v => v.Prepend((typeof(Guid), "IdHeatExchanger", heGuidStr)).ToArray()));
                }

                // Thermodynamics is a single row; its id column is appended at the end rather than
                // prepended, and the flag given to ToKeyValuePairs is true only for Recovery
                // projects.
                Insert("HE_THERMODYNAMICS", he.ThermodynamicData.ToKeyValuePairs(he.ProjectType == ProjectType.Recovery)
                    .Append((typeof(Guid), "IdHeatExchanger", heGuidStr)), trans);

                // Reached only after every insert has returned; if an insert throws, the status is
                // left as it was and the exception goes to the caller, who owns the transaction.
                he.UpdateStatusOnSave();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Implementazione per convertire un oggetto di tipo <see cref="RecoverySystem"/>
        /// nel database secondo una transazione <see cref="IDbTransaction"/>.
        /// </summary>
        protected virtual bool SaveRecoverySystemToDB(RecoverySystem rs, IDbTransaction trans)
        {
            if (rs.DirtyStatus == DirtyStatus.NewRevision || rs.DirtyStatus == DirtyStatus.MinorChange)
            {
                // invalido il precedente grafo
                ExecNonQuery(trans, $"UPDATE HE_HEAT_EXCHANGERS set Status = Status | {(int)(ProjectStatus.Invalidated)} where IdRecoverySystem = " +
                    $"(select IdRecoverySystem from HE_RECOVERY_SYSTEMS hrs where IdFirstVersion = @IdFirstVersionRSS AND " +
                    $"CreationDate = (select MAX(CreationDate) from HE_RECOVERY_SYSTEMS hrs2 where hrs2.IdFirstVersion = @IdFirstVersionRSS))",
                    (typeof(string), "IdFirstVersionRSS", rs.FirstVersionId));

                // The UPDATE above runs before this insert, so its MAX(CreationDate) subquery can
                // only match a row that was stored earlier with the same FirstVersionId; OR-ing in
                // the Invalidated bit keeps the other status bits of those exchangers.
                Insert("HE_RECOVERY_SYSTEMS", rs.ToKeyValuePairs(), trans);

                // A deprecated recovery system stores only its own row, with no exchangers and no
                // graph pivots, and UpdateStatusOnSave is not reached for it.
                if (rs.Status.HasFlag(ProjectStatus.Deprecated))
                {
                    return true;
                }

                // Every graph exchanger is aligned to the highest version number among them; for
                // example, versions 2, 3 and 3 give 3 for all three.
                int versionNumber = rs.Graph.Keys.SelectDistinct(v => v.VersionNumber).Max();
                // Exchangers are saved by order line, with ties broken by creation date.
                IEnumerable<HeatExchanger> heatExchangers = rs.Graph.Keys.OrderBy(v => v.OrderLine).ThenBy(v => v.CreationDate);
                foreach (var he in heatExchangers)
                {
                    he.ResetVersion(versionNumber, true, false, false, false); // le rev. num. in graphs devono essere coerenti (le revisioni diverse dell'HE in grafo sono gestiti dal nuovo RS in creazione)
                    // The return value is ignored, so an exchanger whose status is neither
                    // MinorChange nor NewRevision adds no rows and the loop continues.
                    SaveHeatExchangerToDB(he, trans); // salvo ogni HE del grafo
                }

                // Pivot rows are written after the exchanger rows, one insert per connection.
                foreach (var connection in rs.GraphToKeyValuePairs())
                {
                    Insert("PIVOT_HE_RECOVERY_SYSTEMS", connection, trans);
                }

                rs.UpdateStatusOnSave();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads stock-code and norm-id pairs for the current application into a list that keeps
        /// duplicates and row order. With ApplicationType 1, a Usage of 3 passes (3 &amp; 1 = 1)
        /// and a Usage of 2 does not (2 &amp; 1 = 0).
        /// </summary>
        protected virtual ICollection<(string StockCode, int JointNormId)> LoadNormsAssociations()
        {
            List<(string, int)> associations = new List<(string, int)>();
            var reader = ExecQuery("SELECT * FROM PIVOT_ASSOCIATION_STOCK_ITEMS_NORMS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                    (typeof(int), "@ApplicationType", (int)ApplicationType));
            while (reader.Read())
            {
                (string, int) v = new(
                        reader["StockCode"].ConvertTo<string>(),
                        reader["idNorm"].ConvertTo<int>()
                    );
                associations.Add(v);
            }
            return associations;
        }

        /// <summary>
        /// Builds a symmetric map: each row (first, second, joint) records (second, joint) under
        /// first and (first, joint) under second, so a lookup works from either piece. For example,
        /// row (A, B, W) gives A → {(B, W)} and B → {(A, W)}; repeated rows collapse in the sets.
        /// </summary>
        protected virtual IDictionary<string, ISet<(string stockCode, string adapterCode)>> LoadStockItemsJointsAssociations()
        {
            Dictionary<string, ISet<(string, string)>> associations
                = new Dictionary<string, ISet<(string, string)>>();
            var reader = ExecQuery("SELECT * FROM PIVOT_COMPATIBILITY_STOCK_ITEMS_JOINTS_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)ApplicationType));
            while (reader.Read())
            {
                string idPieceFirst = reader["FirstStockCode"].ConvertTo<string>(),
                    idPieceSecond = reader["SecondStockCode"].ConvertTo<string>(),
                    jointType = reader["JointWpsBps"].ConvertTo<string>();
                (string, string, string) customer = new(idPieceFirst, idPieceSecond, jointType);
                if (!associations.TryGetValue(customer.Item1, out ISet<(string, string)> piece))
                {
                    piece = new HashSet<(string, string)>();
                    associations.Add(customer.Item1, piece);
                }

                piece.Add(new (customer.Item2, customer.Item3));

                // The second lookup reuses the variable piece and creates a set for the second
                // code on first sight, as was done for the first code.
                if (!associations.TryGetValue(customer.Item2, out piece))
                {
                    piece = new HashSet<(string, string)>();
                    associations.Add(customer.Item2, piece);
                }
                piece.Add(new (customer.Item1, customer.Item3));

            }
            return associations;
        }

        /// <summary>
        /// Carico le associazioni <see cref="MaterialType"/> materiali tra StockItemTypes (different types of components of BS). Ad ogni
        /// pezzo <see cref="StockItem"/> posso associare un tipo <see cref="StockItemType"/> e
        /// ad ogni tipo componente carico un nuovo tipo di materiale <see cref="MaterialType"/>.<para/>
        /// Questo nuovo Material Type permette una verifica uno-a-uno dove, avendo uno StockItemType + Material Type 
        /// posso ottenere quali StockItems appartenenti a quel tipo di MaterialType posso usare.
        /// </summary>
        protected virtual IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> LoadMaterialsCompatibilities()
        {
            // Unlike the view-based loaders, this reads the whole table with no ApplicationType
            // filter.
            var reader = ExecQuery("SELECT * FROM PIVOT_COMPATIBILITY_STOCK_ITEM_TYPES_MATERIALS");
            var materialTypeCustomers
                = new Dictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>>();

            while (reader.Read())
            {
                StockItemType firstItemType = reader["FirstStockItemType"].ConvertTo<StockItemType>(),
                    secondItemType = reader["SecondStockItemType"].ConvertTo<StockItemType>();
                MaterialType firstMatType = reader["FirstMaterialType"].ConvertTo<MaterialType>(),
                    secondMatType = reader["SecondMaterialType"].ConvertTo<MaterialType>();

                // itero per metterli uno prima come chiave poi valore, e poi il contrario
                // ad esempio (FlangeA, MaterialA) - FlangeB è come (FlangeB, MaterialA) - FlangeA
                for (int i = 0; i < 2; i++)
                {
                    // On the second pass the current row's two sides are swapped. A row (Flange,
                    // M1, Pipe, M2) first stores M2 under [(Flange, M1)][Pipe], then M1 under
                    // [(Pipe, M2)][Flange].
                    if (i == 1)
                    {
                        (StockItemType, MaterialType) cache = (firstItemType, firstMatType);
                        (firstItemType, firstMatType) = (secondItemType, secondMatType);
                        (secondItemType, secondMatType) = cache;
                    }
                    (StockItemType, MaterialType) outerKey = (firstItemType, firstMatType);
                    // Outer and inner entries are created on first use, and a repeated row only
                    // re-adds into a HashSet, so it leaves no duplicate.
                    if (!materialTypeCustomers.TryGetValue(outerKey, out IDictionary<StockItemType, ISet<MaterialType>> innerValue))
                    {
                        innerValue = new Dictionary<StockItemType, ISet<MaterialType>>();
                        materialTypeCustomers.Add(outerKey, innerValue);
                    }
                    if (!innerValue.TryGetValue(secondItemType, out ISet<MaterialType> secondMatTypes))
                    {
                        secondMatTypes = new HashSet<MaterialType>();
                        innerValue.Add(secondItemType, secondMatTypes);
                    }
                    secondMatTypes.Add(secondMatType);
                }
            }

            return materialTypeCustomers;
        }

        /// <summary>
        /// End types that appear in the view are limited to the exchanger types listed there.
        /// heTypes must contain every IdHEType the view returns, or the indexer below throws
        /// KeyNotFoundException.
        /// </summary>
        protected virtual IDictionary<ConnectionEndType, ISet<HeatExchangerType>> LoadHeConnEndCompatibility(IDictionary<HeatExchangerCode, HeatExchangerType> heTypes)
        {
            IDictionary<ConnectionEndType, ISet<HeatExchangerType>> endTypesTable = new Dictionary<ConnectionEndType, ISet<HeatExchangerType>>();
            IDataReader reader = ExecQuery("SELECT * FROM PIVOT_COMPATIBILITY_CONNECTIONS_HETYPES_VIEW WHERE Usage & @ApplicationType = @ApplicationType",
                (typeof(int), "@ApplicationType", (int)ApplicationType));
            while (reader.Read())
            {
                HeatExchangerCode heCode = reader["IdHEType"].ConvertTo<HeatExchangerCode>();
                ConnectionEndType heEndType = reader["ConnectionEndType"].ConvertTo<ConnectionEndType>();
                if (!endTypesTable.TryGetValue(heEndType, out ISet<HeatExchangerType> heTypesAllowed))
                {
                    heTypesAllowed = new HashSet<HeatExchangerType>();
                    endTypesTable.Add(heEndType, heTypesAllowed);
                }
                heTypesAllowed.Add(heTypes[heCode]);
            }
            // A connection end type with no rows is treated as unrestricted: if an enum value
            // never appears in the view, its set becomes a copy of all of heTypes.Values.
            foreach (ConnectionEndType heEndType in Enum.GetValues(typeof(ConnectionEndType)))
            {
                if (!endTypesTable.ContainsKey(heEndType))
                {
                    endTypesTable.Add(heEndType, new HashSet<HeatExchangerType>(heTypes.Values));
                }
            }
            return endTypesTable;
        }

        /// <summary>
        /// Outer keys are capillary outer diameters, compared with DoubleSimilarityComparer.Default
        /// rather than the default double comparer. Each inner map goes from fed-lines count to
        /// height. A repeated diameter reuses its inner map, while a repeated lines count under one
        /// diameter makes Add throw.
        /// </summary>
        protected virtual IDictionary<double, IDictionary<int, double>> LoadDistributorsHeights()
        {
            IDictionary<double, IDictionary<int, double>> data
                = new Dictionary<double, IDictionary<int, double>>(DoubleSimilarityComparer.Default);
            var reader = ExecQuery("SELECT * FROM ASM_DISTRIBUTORS_HEIGHT");
            while (reader.Read())
            {
                (double ODInCap, int LinesFed, double height) rec = (reader["ODCapillars"].ConvertTo<double>(),
                reader["FedLinesCount"].ConvertTo<int>(), reader["Height"].ConvertTo<double>());
                if (!data.TryGetValue(rec.ODInCap, out IDictionary<int, double> heightById))
                {
                    heightById = new Dictionary<int, double>();
                    data[rec.ODInCap] = heightById;
                }
                heightById.Add(rec.LinesFed, rec.height);
            }
            return data;
        }

        protected void LoadHeImporterPlugins()
        {
            // Both branches assign HeImporterPlugins; when plugins are disabled it becomes an
            // empty dictionary.
            if (IsPluginSystemEnabled)
            {
                Dictionary<string, BaseHeImporterPlugin> importers = new Dictionary<string, BaseHeImporterPlugin>();
                foreach (string path in PluginsFolders)
                {
                    string bshPath = Path.Combine(path, IMPORTER_PLUGINS_FOLDER);
                    // A plugin folder without the importer subfolder is skipped instead of
                    // failing.
                    string[] dlls = Directory.Exists(bshPath) ? Directory.GetFiles(bshPath, "*.dll") : Array.Empty<string>();
                    foreach (string dll in dlls)
                    {
                        // The try covers one DLL at a time: a bad assembly, a type-load failure or
                        // a customer id already registered is logged, and the loop moves on to the
                        // next DLL while keeping the plugins already added.
                        try
                        {
                            // Carica l'assemblea in memoria e trova la classe che estende Plugin
                            foreach (Type type in Assembly.Load(File.ReadAllBytes(dll)).GetTypes().Where(v => v.IsSubclassOf(typeof(BaseHeImporterPlugin))))
                            {
                                // Only types with a public parameterless constructor are used;
                                // loading the assembly from a byte array above leaves the DLL file
                                // itself unlocked.
                                ConstructorInfo constructor;
                                // cerca il contructor senza parametri
                                if ((constructor = type.GetConstructor(Type.EmptyTypes)) != null)
                                {
                                    BaseHeImporterPlugin plugin = (BaseHeImporterPlugin)constructor.Invoke(Array.Empty<object>());
                                    // A plugin that declares no customer ids is discarded. Each id
                                    // gets its own instance: the first id reuses the instance just
                                    // built, and a new one is constructed for every further id,
                                    // each given its customer id and SystemData before it is
                                    // registered.
                                    if (plugin.CustomerIds.Length > 0)
                                    {
                                        plugin.SetInstanceCustomerId(plugin.CustomerIds[0]);
                                        plugin.SetSystemData(SystemData);
                                        // Add throws when the id is already in the dictionary, and
                                        // the catch below then ends loading for this DLL.
                                        importers.Add(plugin.CustomerIds[0], plugin);

                                        foreach (string customer in plugin.CustomerIds.Skip(1))
                                        {
                                            plugin = (BaseHeImporterPlugin)constructor.Invoke(Array.Empty<object>());
                                            plugin.SetInstanceCustomerId(customer);
                                            plugin.SetSystemData(SystemData);
                                            importers.Add(customer, plugin);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Plugin load failed: " + e.Message);
                        }
                    }
                }
                // The dictionary is published only after every folder has been scanned.
                HeImporterPlugins = importers;
            }
            else
            {
                HeImporterPlugins = new Dictionary<string, BaseHeImporterPlugin>();
            }
        }

        /// <summary>
        /// Where the daily currency rates are downloaded from; a run without that service points
        /// it elsewhere (tests use a loopback address).
        /// </summary>
        public static string CurrencyRatesUrl { get; set; } = "https://api.apilayer.com/exchangerates_data/latest?apikey=YOUR_API_KEY";

        /// <summary>
        /// Returns at once while the work runs on the thread pool. dataProvider.CurrencyRates gets
        /// a new empty dictionary straight away, which is filled in place once the rates are
        /// parsed; if anything fails it stays empty, because the outer catch swallows every
        /// exception.
        /// </summary>
        protected void LoadCurrencyExchangeRatesAsync(IDataProvider dataProvider)
        {
            Task.Run(async () =>
            {
                var currencyRates = new Dictionary<string, decimal>();
                dataProvider.CurrencyRates = currencyRates;
                try
                {
                    // The cache counts as fresh when its last UTC write falls on the same day of
                    // the year as now; a file written at 23:50 UTC is downloaded again after
                    // midnight UTC.
                    string rawData;
                    // se il file non esiste o se è più vecchio di un giorno ne scarica una nuova copia
                    if (!File.Exists(CURRENCIES_CACHE_PATH) || File.GetLastWriteTimeUtc(CURRENCIES_CACHE_PATH).DayOfYear != DateTime.UtcNow.DayOfYear)
                    {
                        try
                        {
                            using var wc = new WebClient();
                            rawData = await wc.DownloadStringTaskAsync(CurrencyRatesUrl);
                        }
                        catch (WebException)
                        {
                            // When the download fails, the cached copy is used even though it is
                            // old; if no cache file exists, ReadAllText throws and the outer catch
                            // absorbs it.
                            rawData = File.ReadAllText(CURRENCIES_CACHE_PATH);
                        }
                    }
                    else
                    {
                        rawData = File.ReadAllText(CURRENCIES_CACHE_PATH);
                    }

                    // The JSON must hold a "rates" object mapping currency codes to decimals and a
                    // "date" value; if either is missing, parsing throws and no rates are added.
                    JObject data = JObject.Parse(rawData);
                    foreach (var kv in data["rates"].ToObject<Dictionary<string, decimal>>())
                    {
                        currencyRates.Add(kv.Key, kv.Value);
                    }
                    // The cache is rewritten only after the rates have parsed, so a response that
                    // cannot be parsed never replaces it. When the data came from the cache, it is
                    // written back unchanged, which also moves its write time to now.
                    File.WriteAllText(CURRENCIES_CACHE_PATH, rawData);
                    dataProvider.SystemData.LastCurrencyRatesUpdate = data["date"].ToObject<DateTime>();
                }
                catch
                { }
            });
        }

        /// <summary>
        /// Each array element must carry HeatExchanger, Thermodynamics, Headers, GasCircuits,
        /// WorkingPoints, BomItems, BomJoints and BomManufacturing; the result keeps the JSON
        /// order.
        /// </summary>
        private IEnumerable<HeatExchanger> ImportHeatExchangersFromJson(ProjectData project, JArray jsonHeatExchangers,
            IDataProvider dataProvider, bool isImportFromProject)
        {
            HeatExchanger[] heatExchangers = new HeatExchanger[jsonHeatExchangers.Count];
            int i = 0;
            foreach (var jsonHeatExchanger in jsonHeatExchangers)
            {
                IDictionary<string, object> heatExchanger = jsonHeatExchanger["HeatExchanger"].ToObject<IDictionary<string, object>>();
                IDictionary<string, object> thermodynamics = jsonHeatExchanger["Thermodynamics"].ToObject<IDictionary<string, object>>();
                if (isImportFromProject)
                {
                    // A project import gives each exchanger a new Guid, so the copy does not reuse
                    // the stored id.
                    heatExchanger["IdHeatExchanger"] = Guid.NewGuid();
                }
                // The exchanger and thermodynamics fields are merged into one row, and a key
                // present in both makes ToDictionary throw ArgumentException.
                IDataReader dataHe = new DictionaryDataReader(heatExchanger.Concat(thermodynamics).ToDictionary(s => s.Key, s => s.Value));
                IDataReader headers = new DictionaryDataReader(jsonHeatExchanger["Headers"].ToObject<IEnumerable<IDictionary<string, object>>>());
                IDataReader gasCircuits = new DictionaryDataReader(jsonHeatExchanger["GasCircuits"].ToObject<IEnumerable<IDictionary<string, object>>>());
                IDataReader additionalWorkingPoints = new DictionaryDataReader(jsonHeatExchanger["WorkingPoints"].ToObject<IEnumerable<IDictionary<string, object>>>());
                IDataReader billOfMaterialsItems = new DictionaryDataReader(jsonHeatExchanger["BomItems"].ToObject<IEnumerable<IDictionary<string, object>>>());
                IDataReader billOfMaterialsJoints = new DictionaryDataReader(jsonHeatExchanger["BomJoints"].ToObject<IEnumerable<IDictionary<string, object>>>());
                IDataReader billOfMaterialsPhases = new DictionaryDataReader(jsonHeatExchanger["BomManufacturing"].ToObject<IEnumerable<IDictionary<string, object>>>());
                // Only the main reader is moved to its single row before the constructor; the
                // child readers are passed on unread.
                dataHe.Read();
                HeatExchanger heatExcanger = new HeatExchanger(project, dataProvider, dataHe, headers, gasCircuits, additionalWorkingPoints,
                    billOfMaterialsItems, billOfMaterialsJoints, billOfMaterialsPhases, true, 0);
                if (isImportFromProject)
                {
                    // Project imports reset the version and invalidate the exchanger, and every
                    // imported exchanger is marked as not uploaded.
                    heatExcanger.ResetVersion(0, false, true, true, false);
                    heatExcanger.Invalidate();
                }
                heatExcanger.IsUploaded = false;
                heatExchangers[i++] = heatExcanger;
            }
            return heatExchangers;
        }

        private IEnumerable<RecoverySystem> ImportRecoverySystemsFromJson(ProjectData project, JArray jsonRecoverySystems,
            IDataProvider dataProvider, bool isImportFromProject)
        {
            RecoverySystem[] recoverySystems = new RecoverySystem[jsonRecoverySystems.Count];
            int i = 0;
            foreach (var jsonRecoverySystem in jsonRecoverySystems)
            {
                IDataReader recoverySystem = new DictionaryDataReader(jsonRecoverySystem["RecoverySystem"].ToObject<IDictionary<string, object>>());
                IDataReader connections = new DictionaryDataReader(jsonRecoverySystem["GraphConnections"].ToObject<IEnumerable<IDictionary<string, object>>>());
                // Nested exchangers are imported with isImportFromProject false, so they keep
                // their stored ids, which are the keys of the dictionary passed to the
                // constructor. Two exchangers with the same id make ToDictionary throw.
                IDictionary<Guid, HeatExchanger> heatExchangers = ImportHeatExchangersFromJson(project, (JArray)jsonRecoverySystem["HeatExchangers"], dataProvider, false)
                        .ToDictionary(k => k.Id);
                recoverySystem.Read();
                RecoverySystem recoverySys = new RecoverySystem(project, recoverySystem, connections, heatExchangers);
                if (isImportFromProject)
                {
                    // For project imports, the system built from stored data is cloned, and only
                    // the clone is version-reset, invalidated and returned.
                    recoverySys = recoverySys.Clone();
                    recoverySys.ResetVersion();
                    recoverySys.Invalidate();
                }
                recoverySystems[i++] = recoverySys;
            }
            return recoverySystems;
        }

        internal IEnumerable<RecoverySystem> ImportRecoverySystemsFromRawData(ProjectData project,
            byte[] rawData, IDataProvider dataProvider)
        {
            // Recovery systems from raw data are always treated as a project import, so their
            // versions are reset and they are invalidated.
            var jObj = LoadJsonProjectFromRawData(rawData);
            JArray jsonRecoverySystems = (JArray)jObj["RecoverySystems"];
            return ImportRecoverySystemsFromJson(project, jsonRecoverySystems, dataProvider, true);
        }

        internal IEnumerable<LooseItem> ImportLooseItemsFromFile(ProjectData project,
            string filePath)
        {
            // Reads the whole file into memory and hands the bytes to the raw-data path.
            return ImportLooseItemsFromRawData(project, File.ReadAllBytes(filePath));
        }

        internal IEnumerable<LooseItem> ImportLooseItemsFromRawData(ProjectData project,
                        byte[] rawData)
        {
            var jObj = LoadJsonProjectFromRawData(rawData);
            JArray jsonLooseItems = (JArray)jObj["LooseItems"];
            return ImportLooseItemsFromJson(project, jsonLooseItems);
        }

        private IEnumerable<LooseItem> ImportLooseItemsFromJson(ProjectData project, JArray jsonLooseItems)
        {
            int i = 0;
            LooseItem[] looseItems = new LooseItem[jsonLooseItems.Count];
            // The array becomes one reader with a row per element; each Read moves to the next
            // element, and the LooseItem constructor reads the current row, filling slots in JSON
            // order.
            IDataReader looseItemsReader = new DictionaryDataReader(jsonLooseItems.ToObject<IEnumerable<IDictionary<string, object>>>());
            while (looseItemsReader.Read())
            {
                looseItems[i] = new LooseItem(looseItemsReader);
                i++;
            }
            return looseItems;
        }

        private JObject LoadJsonProjectFromRawData(byte[] data)
        {
            string rawString;
            // Zipped input is unpacked first; either way the bytes are decoded as UTF-8, and
            // patching is done before returning, so every importer sees the current layout.
            if (Utilities.IsZipped(data))
            {
                rawString = Encoding.UTF8.GetString(Utilities.Unzip(data));
            }
            else
            {
                rawString = Encoding.UTF8.GetString(data);
            }
            var jsonProjects = JObject.Parse(rawString);
            PatchJsonToCurrentVersion(jsonProjects);
            return jsonProjects;
        }

        private void PatchJsonToCurrentVersion(JObject projectJson)
        {
            // DllVersion is converted to Version through dynamic. Every patcher whose first
            // version is not lower than the project version runs, in projectPatchers order, and
            // after each one DllVersion is overwritten with the patcher's second version. The
            // filter always compares against the original projectVersion, so with version 1.2
            // patchers at 1.2 or higher run and one at 1.1 is skipped.
            Version projectVersion = (dynamic)projectJson["SystemData"]["DllVersion"];
            foreach (var (toVersion, fromVersion, patcher) in
                projectPatchers.Where(v => projectVersion <= v.Item1)
                )
            {
                patcher(projectJson);
                projectJson["SystemData"]["DllVersion"] = new JValue(fromVersion.ToString());
            }
        }


        private void LoadUncachableData(IDataProvider dataProvider)
        {
            // Only currency rates are loaded here, and this call returns before they arrive.
            LoadCurrencyExchangeRatesAsync(dataProvider);
        }
    }
}
