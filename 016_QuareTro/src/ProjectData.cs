/*
 * Holds one quotation project: its header fields from the database or the caller, and three
 * dictionaries of heat exchangers, recovery systems and loose items, each keyed by the item's
 * FirstVersionId. Cost setters raise change notifications for TotalCost, which sums only
 * validated, valid, non-deprecated items and then adds the flat extras. The reader constructor
 * loads only the header and leaves the dictionaries empty, so the Load methods must follow to fill
 * them. Save, export and import calls are handed to a BaseDataManager. ToKeyValuePairs and
 * ToJsonString flatten the project for storage and transfer, and share a process-wide price flag
 * with ExcelInterop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlvaNix;
using Renneren;
using Utils = AlvaNix.Utils;
using Resources = QuareTro.Languages;

namespace QuareTro
{
    [Serializable]
    public sealed class ProjectData : ObservableObject
    {
        private decimal extraCost;
        private decimal extraTransportCost;
        private decimal extraPackingCost;
        private decimal costReduction;
        private decimal customerCostFactor;
        private DateTime lastModificationDate;

        public string Id { get; }
        public CustomerData Customer { get; }
        public DateTime CreationDate { get; }
        public string SoftwareName { get; }
        public Version SoftwareVersion { get; }
        public IDataProvider DataProvider { get; }
        public string Description { get; }
        public decimal CustomerCostReduction { get; }
        public string Creator { get; }
        public UserData CurrentUser { get; }
        public DateTime? DefaultDeliveryDate { get; }
        /// <summary>
        /// Rows held by other project types. An empty set is the default for new projects; the
        /// reader constructor takes the caller's set.
        /// </summary>
        public IImmutableSet<ProjectLinePlaceholder> OtherProjectTypesUsedRows { get; }
        /// <summary>
        /// The three dictionaries are keyed by FirstVersionId, so a project holds at most one
        /// version per item. They are replaced only by the constructors and CloneProjectHeader.
        /// </summary>
        public IDictionary<Guid, LooseItem> LooseItems { get; private set; }
        public IDictionary<Guid, HeatExchanger> HeatExchangers { get; private set; }
        public IDictionary<Guid, RecoverySystem> RecoverySystems { get; private set; }

        public DateTime LastModificationDate
        {
            get => lastModificationDate;
            internal set
            {
                SetField(ref lastModificationDate, value);
            }
        }


        public decimal ExtraCost
        {
            get => extraCost;
            set 
            { 
                SetField(ref extraCost, value);
                // TotalCost depends on this value, so its listeners are told as well.
                Notify(nameof(TotalCost));
            }
        }

        public decimal ExtraTransportCost
        {
            get => extraTransportCost;
            set 
            { 
                SetField(ref extraTransportCost, value);
                Notify(nameof(TotalCost));
            }
        }

        // Detta är packing fee och sätts till 0 för nya projekt.
        public decimal ExtraPackingCost
        {
            get => extraPackingCost;
            set 
            { 
                SetField(ref extraPackingCost, value);
                Notify(nameof(TotalCost));
            }
        }

        public decimal CostReduction
        {
            get => costReduction;
            set 
            { 
                SetField(ref costReduction, value);
                Notify(nameof(TotalCost));
            }
        }

        public decimal CustomerCostFactor
        { 
            get => customerCostFactor;
            set
            {
                SetField(ref customerCostFactor, value);
                // Each exchanger's cost depends on this factor, so every one is recomputed first.
                // This includes exchangers nested inside recovery systems, and deprecated or
                // invalid ones.
                foreach (var he in AllHeatExchangers)
                    he.ComputeCost();
                Notify(nameof(TotalCost));
            }
        }

        public BusinessType BusinessType
        {
            get
            {
                // The kind of business is read from the project id prefix, ignoring case: "of123"
                // is an Offer and "OD9" is an Order. Any other prefix is Undefined.
                if (Id.StartsWith("OF", StringComparison.InvariantCultureIgnoreCase))
                    return BusinessType.Offer;
                if (Id.StartsWith("OD", StringComparison.InvariantCultureIgnoreCase))
                    return BusinessType.Order;
                return BusinessType.Undefined;
            }
        }

        /// <summary>
        /// Standalone exchangers plus every exchanger that is a key in a recovery system's Graph.
        /// No filtering by state is done here.
        /// </summary>
        public IEnumerable<HeatExchanger> AllHeatExchangers =>
            HeatExchangers.Values.Concat(RecoverySystems.Values.SelectMany(v => v.Graph.Keys));

        /// <summary>
        /// The CostReduction percent applies only to exchangers and recovery systems. Extras and
        /// loose items are added after it. For example, an exchanger at 1000 × batch 2 plus a
        /// system at 500 × batch 1 gives 2500; with a 10% reduction that becomes 2250; extras of
        /// 100 + 50 + 0 bring it to 2400; loose items at 20 × 3 bring it to 2460.
        /// </summary>
        public decimal TotalCost => (
            (from v in HeatExchangers.Values where !v.IsDeprecated && !v.IsInvalid && v.IsValidated select v.TotalCost * v.BatchCount).Sum() +
            (from v in RecoverySystems.Values where !v.IsDeprecated && !v.IsInvalid && v.IsValidated select v.TotalCost * v.BatchCount).Sum()
            ) * (1 - CostReduction / 100) + 
            ExtraCost + ExtraTransportCost + ExtraPackingCost +
            (from v in LooseItems.Values where !v.IsDeprecated && !v.IsInvalid && v.IsValidated select v.UnitPrice * (decimal)v.Quantity).Sum()
            ;

        /// <summary>
        /// Builds a new, unsaved project. The extra costs and the reduction start at zero, and the
        /// creator, software name and version are taken from the current user.
        /// </summary>
        public ProjectData(string projectId, UserData currentUser, IDataProvider dataProvider, 
            CustomerData customer, string description,
            DateTime? defaultDeliveryDate, decimal customerCostFactor, decimal customerCostReduction)
        {
            Id = projectId;
            Description = description;
            DataProvider = dataProvider;
            Customer = customer;
            CostReduction = 0.0M;
            ExtraTransportCost = 0.0M;
            ExtraPackingCost = 0.0M;
            ExtraCost = 0.0M;
            // The backing field is written directly because the setter walks AllHeatExchangers.
            // The dictionaries are still null at this point, so the setter would throw a
            // NullReferenceException.
            this.customerCostFactor = customerCostFactor;
            CustomerCostReduction = customerCostReduction;
            CurrentUser = currentUser;
            Creator = currentUser.ToString();
            SoftwareName = currentUser.SoftwareName;
            SoftwareVersion = currentUser.SoftwareVersion;
            DefaultDeliveryDate = defaultDeliveryDate;
            CreationDate = DateTime.UtcNow;
            // default is DateTime.MinValue, which marks a project that has not been modified yet.
            LastModificationDate = default;
            OtherProjectTypesUsedRows = ImmutableHashSet<ProjectLinePlaceholder>.Empty;
            LooseItems = new Dictionary<Guid, LooseItem>();
            HeatExchangers = new Dictionary<Guid, HeatExchanger>();
            RecoverySystems = new Dictionary<Guid, RecoverySystem>();

            // This check runs last, after every member is set. An expired customer is rejected
            // only when sign checking is enabled for that customer.
            if (Customer.IsSignCheckEnabled && Customer.IsValidityExpired)
                throw new T1000Exception(nameof(Resources.T1000Resource.ExpiredCustomer));
        }

        /// <summary>
        /// Loads only the header from the current reader row. The item dictionaries start empty and
        /// are filled later through the Load methods.
        /// </summary>
        public ProjectData(DateTime? defaultDeliveryDate, UserData currentUser, IImmutableSet<ProjectLinePlaceholder> otherProjectTypesUsedRows, IDataReader reader, IDataProvider dataProvider)
        {
            var customerId = Utils.ConvertTo<string>(reader["IdCustomer"]);
            Id = Utils.ConvertTo<string>(reader["IdProject"]);
            // Older rows may lack the date columns. A missing creation date falls back to now, and
            // a missing modification date falls back to the creation date.
            CreationDate = Utils.HasColumn(reader, "CreationDate") ? Utils.ConvertTo<DateTime>(reader["CreationDate"]) : DateTime.UtcNow;
            LastModificationDate = Utils.HasColumn(reader, "LastModificationDate") ? Utils.ConvertTo<DateTime>(reader["LastModificationDate"]) : CreationDate;
            Description = Utils.ConvertTo<string>(reader["Description"]);
            ExtraCost = Utils.ConvertTo<decimal>(reader["ExtraCost"]);
            ExtraTransportCost = Utils.ConvertTo<decimal>(reader["ExtraTransportCost"]);
            ExtraPackingCost = Utils.ConvertTo<decimal>(reader["ExtraPackingCost"]);
            CostReduction = Utils.ConvertTo<decimal>(reader["CostReduction"]);
            // The field is set directly for the same reason as in the other constructor: the
            // dictionaries are not created yet.
            customerCostFactor = Utils.ConvertTo<decimal>(reader["CustomerCostFactor"]);
            CustomerCostReduction = Utils.ConvertTo<decimal>(reader["CustomerCostReduction"]);
            Creator = Utils.ConvertTo<string>(reader["Creator"]);
            // Empty stored values fall back to a fixed default name and to version 0.0.0.0.
            SoftwareName = Utils.ConvertTo(reader["SoftwareName"], "ELTERIA");
            SoftwareVersion = new Version(Utils.ConvertTo(reader["SoftwareVersion"], "0.0.0.0"));
            CurrentUser = currentUser;
            DataProvider = dataProvider;
            DefaultDeliveryDate = defaultDeliveryDate;
            OtherProjectTypesUsedRows = otherProjectTypesUsedRows;
            
            // The customer id must exist in the provider's customer table. Otherwise loading stops
            // with CustomerNotFound.
            if (!DataProvider.Customers.TryGetValue(customerId, out var customer))
                throw new T1000Exception(nameof(Resources.T1000Resource.CustomerNotFound));
            Customer = customer;

            LooseItems = new Dictionary<Guid, LooseItem>();
            HeatExchangers = new Dictionary<Guid, HeatExchanger>();
            RecoverySystems = new Dictionary<Guid, RecoverySystem>();


            // This writes a static flag, so loading any project changes the price source for the
            // whole process. The stored column holds its inverse, which ToKeyValuePairs writes
            // back.
            ExcelInterop.USE_EXCEL_PRICE = !Utils.ConvertTo<bool>(reader["UseBOMPrices"]);

            if (Customer.IsSignCheckEnabled && Customer.IsValidityExpired)
                throw new T1000Exception(nameof(Resources.T1000Resource.ExpiredCustomer));
        }


        /// <summary>
        /// Returns the line after the highest of the existing ids and the starting line. With ids
        /// {3, 7} and a start of 0 it returns 8; with a start of 10 it returns 11; with no ids it
        /// returns start + 1. It throws only when that highest value is negative.
        /// </summary>
        public static int GetNextHeatExchangerOrderLine(IEnumerable<int> orderLineIds, int startingOrderLine = 0)
        {
            if (orderLineIds.Count() == 0)
                return startingOrderLine + 1;
            var max = Math.Max(startingOrderLine, orderLineIds.Max());
            if (max < 0)
                throw new HeatExchangerException(nameof(Resources.T1000Resource.OrderLineIDLessThanHeMin));
            return max + 1;
        }

        /// <summary>
        /// Loose item order lines begin at 2000. With no items the result is 2000 itself, not 2001.
        /// If existing items peak below 2000, the call throws instead of numbering them.
        /// </summary>
        public static int GetNextLooseItemOrderLine(IEnumerable<LooseItem> items)
        {
            if (items.Count() == 0)
                return 2000;
            var max = items.Max(v => v.OrderLineId);
            if (max < 2000)
                throw new HeatExchangerException(nameof(Resources.T1000Resource.OrderLineIDLessThanLooseItemsMin));
            return max + 1;
        }

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone shares Customer, DataProvider,
        /// CurrentUser and the placeholder set with this project. Only the three dictionaries are
        /// replaced with empty ones, so items loaded into the clone do not reach this project.
        /// </summary>
        public ProjectData CloneProjectHeader()
        {
            var project = (ProjectData)MemberwiseClone();
            project.LooseItems = new Dictionary<Guid, LooseItem>();
            project.HeatExchangers = new Dictionary<Guid, HeatExchanger>();
            project.RecoverySystems = new Dictionary<Guid, RecoverySystem>();
            return project;
        }

        /// <summary>
        /// Deprecated recovery systems are skipped here, as are deprecated exchangers in
        /// LoadHeatExchangers. Loose items are loaded whatever their state.
        /// </summary>
        public void LoadRecoverySystems(IEnumerable<RecoverySystem> recoverySystems)
        {
            foreach (var rs in recoverySystems)
                if (!rs.IsDeprecated)
                    AddRecoverySystem(rs);
        }

        public void LoadHeatExchangers(IEnumerable<HeatExchanger> heatExchangers)
        {

            foreach (var he in heatExchangers)
            {

                if (!he.IsDeprecated)
                {

                    AddHeatExchanger(he);
                }

            }
        }

        public void LoadLooseItems(IEnumerable<LooseItem> looseItems)
        {
            foreach (var li in looseItems)
                AddLooseItem(li);
        }

        public void AddHeatExchanger(HeatExchanger he)
        {

            // The indexer overwrites an existing entry with the same FirstVersionId instead of
            // throwing, so adding a newer version replaces the older one.
            HeatExchangers[he.FirstVersionId] = he;
            Notify(nameof(HeatExchangers));
        }

        public void AddRecoverySystem(RecoverySystem rs)
        {

            RecoverySystems[rs.FirstVersionId] = rs;
            Notify(nameof(RecoverySystems));
        }

        public void AddLooseItem(LooseItem li)
        {

            LooseItems[li.FirstVersionId] = li;
            Notify(nameof(LooseItems));
        }

        /// <summary>
        /// These lookups return null for an unknown id instead of throwing.
        /// </summary>
        public HeatExchanger GetHeatExchanger(Guid firstVersionId) =>
            HeatExchangers.TryGetValue(firstVersionId, out var he)
            ? he
            : null; 

        public RecoverySystem GetRecoverySystem(Guid firstVersionId) =>
            RecoverySystems.TryGetValue(firstVersionId, out var rs)
            ? rs
            : null;

        public LooseItem GetLooseItem(Guid id) =>
            LooseItems.TryGetValue(id, out var li)
            ? li
            : null;

        /// <summary>
        /// Starts a standalone exchanger with an empty Guid and an undefined code, at the order
        /// line the caller supplies.
        /// </summary>
        public HeatExchanger CreateNewHeatExchanger(ProjectType projectType, int nextOrderLineId) =>
            new HeatExchanger(this, Guid.Empty, DataProvider, projectType, OperationalPurpose.Standalone, HeatExchangerCode.Undefined, nextOrderLineId);

        public RecoverySystem CreateNewRecoverySystem() =>
            new RecoverySystem(this, DataProvider, 68d);

        public LooseItem CreateNewLooseItem(LooseItemInfo looseItemInfo, int orderLineId, DateTime? deliveryDate) =>
            new LooseItem(looseItemInfo, orderLineId, deliveryDate);

        /// <summary>
        /// Ids are gathered into lists before any removal, because removing entries while
        /// enumerating Values would throw InvalidOperationException. A single notification then
        /// covers all three collections.
        /// </summary>
        public void RemoveDeprecatedElements()
        {
            var deprecatedIdsHE = HeatExchangers.Values.Where(v => v.IsDeprecated).Select(v => v.FirstVersionId).ToList();
            var deprecatedIdsRS = RecoverySystems.Values.Where(v => v.IsDeprecated).Select(v => v.FirstVersionId).ToList();
            var deprecatedIdsLI = LooseItems.Values.Where(v => v.IsDeprecated).Select(v => v.FirstVersionId).ToList();

            foreach (var id in deprecatedIdsHE)
                HeatExchangers.Remove(id);

            foreach (var id in deprecatedIdsRS)
                RecoverySystems.Remove(id);

            foreach (var id in deprecatedIdsLI)
                LooseItems.Remove(id);

            Notify(nameof(HeatExchangers), nameof(RecoverySystems), nameof(LooseItems));
        }

        #region Saving and sending

        public void Save(BaseDataManager dataManager) => dataManager.SaveProjectToDB(this);

        /// <summary>
        /// Exports a copy that holds the given items, not the ones in this project, and this
        /// project is left unchanged. A null or empty line array exports every exchanger; otherwise
        /// only exchangers whose OrderLineId is listed are kept. Loading into the clone also drops
        /// deprecated exchangers and systems.
        /// </summary>
        public void SaveClone(string filePath, BaseDataManager dataManager, IEnumerable<RecoverySystem> recoverySystems, IEnumerable<HeatExchanger> heatExchangers, IEnumerable<LooseItem> looseItems, int[] heatExchangerLinesToExport = null)
        {
            var projectClone = CloneProjectHeader();

            if (heatExchangerLinesToExport != null && heatExchangerLinesToExport.Length > 0)
            {
                var exportableHeLines = new HashSet<int>(heatExchangerLinesToExport);
                heatExchangers = heatExchangers.Where(v => exportableHeLines.Contains(v.OrderLineId));
            }

            projectClone.LoadHeatExchangers(heatExchangers);
            projectClone.LoadRecoverySystems(recoverySystems);
            projectClone.LoadLooseItems(looseItems);
            projectClone.ExportToFile(dataManager, filePath);
        }

        public void ExportToFile(BaseDataManager dataManager, string filePath)
        {
            dataManager.SaveProjectToFile(this, filePath, false);
        }

        /// <summary>
        /// The imported exchangers are renumbered one after another from nextOrderLineId: starting
        /// at 5, three exchangers get 5, 6 and 7. They are returned to the caller and not added to
        /// this project.
        /// </summary>
        public IEnumerable<HeatExchanger> ImportHeatExchangersFromBase64Url(BaseDataManager dataManager, string base64HeatExchangers, int nextOrderLineId)
        {
            var heatExchangers = dataManager.ImportHeatExchangersFromBase64Url(this, base64HeatExchangers, DataProvider);
            foreach (var v in heatExchangers)
                v.OrderLineId = nextOrderLineId++;
            return heatExchangers;
        }

        public IEnumerable<HeatExchanger> ImportHeatExchangersFromString(BaseDataManager dataManager, string heParamsString, bool useInternalParser, int nextOrderLineId, ProjectType projectType)
        {
            var heatExchangers = dataManager.ImportHeatExchangersFromString(this, heParamsString, DataProvider, useInternalParser, projectType);
            foreach (var v in heatExchangers)
                v.OrderLineId = nextOrderLineId++;
            return heatExchangers;
        }

        public IEnumerable<HeatExchanger> ImportHeatExchangersFromFile(BaseDataManager dataManager, string filePath, int nextOrderLineId, ProjectType projectType = ProjectType.None, bool importAsTemplate = false)
        {

            var heatExchangers = dataManager.ImportHeatExchangersFromFile(this, filePath, DataProvider, projectType);
            foreach (var v in heatExchangers)
            {
                v.OrderLineId = nextOrderLineId++;
                // A template import resets each exchanger to a batch of one.
                if (importAsTemplate)
                    v.BatchCount = 1;
            }
            return heatExchangers;
        }

        public IEnumerable<HeatExchanger> ImportHeatExchangersFromRawData(BaseDataManager dataManager, byte[] rawData, int nextOrderLineId, ProjectType projectType = ProjectType.None)
        {
            var heatExchangers = dataManager.ImportHeatExchangersFromRawData(this, rawData, DataProvider, projectType);
            foreach (var v in heatExchangers)
                v.OrderLineId = nextOrderLineId++;
            return heatExchangers;
        }

        public IEnumerable<RecoverySystem> ImportRecoverySystemsFromFile(BaseDataManager dataManager, string filePath) =>
            dataManager.ImportRecoverySystemsFromFile(this, filePath, DataProvider);

        public IEnumerable<RecoverySystem> ImportRecoverySystemsFromRawData(BaseDataManager dataManager, byte[] rawData) =>
            dataManager.ImportRecoverySystemsFromRawData(this, rawData, DataProvider);

        public IEnumerable<LooseItem> ImportLooseItemsFromFile(BaseDataManager dataManager, string filePath) =>
            dataManager.ImportLooseItemsFromFile(this, filePath);

        public IEnumerable<LooseItem> ImportLooseItemsFromRawData(BaseDataManager dataManager, byte[] rawData) =>
            dataManager.ImportLooseItemsFromRawData(this, rawData);

        #endregion

        /// <summary>
        /// Column names match those the reader constructor reads, apart from the two date columns,
        /// which are not emitted. Creator is blanked unless includeCreatorData is set.
        /// </summary>
        public IEnumerable<(Type, string, object)> ToKeyValuePairs(bool includeCreatorData)
        {
            yield return (typeof(string), "IdProject", Id);
            yield return (typeof(string), "Creator", includeCreatorData ? Creator : "");
            yield return (typeof(string), "IdCustomer", Customer.Id);
            yield return (typeof(string), "Description", Description);
            yield return (typeof(decimal), "ExtraTransportCost", ExtraTransportCost);
            yield return (typeof(decimal), "ExtraPackingCost", ExtraPackingCost);
            yield return (typeof(decimal), "ExtraCost", ExtraCost);
            yield return (typeof(decimal), "CostReduction", CostReduction);
            yield return (typeof(decimal), "CustomerCostFactor", CustomerCostFactor);
            yield return (typeof(decimal), "CustomerCostReduction", CustomerCostReduction);
            yield return (typeof(string), "SoftwareName", SoftwareName);
            yield return (typeof(string), "SoftwareVersion", SoftwareVersion.ToString());
            yield return (typeof(bool), "UseBOMPrices", !ExcelInterop.USE_EXCEL_PRICE);
        }

        public string ToJsonString()
        {
            // 0x10000 is only the starting capacity; the builder grows as needed.
            var sb = new StringBuilder(0x10000);
            sb.Append('{');

            sb.Append("\"SystemData\":");
            Utilities.AppendAsJson(sb, DataProvider.SystemData.ToKeyValuePairs()).Append(',');

            sb.Append("\"Project\":");
            Utilities.AppendAsJson(sb, ToKeyValuePairs(false)).Append(',');
            
            sb.Append("\"HeatExchangers\":[");
            // Each element is followed by a comma. If the last character is still '[' the list was
            // empty and is closed; otherwise the trailing comma is overwritten, so "[a,b," becomes
            // "[a,b]". The same pattern closes the two lists below.
            foreach (var he in HeatExchangers.Values.OrderBy(v => v.OrderLine).ThenBy(v => v.CreationDate))
                sb.Append(he.ToJsonString()).Append(',');
            if (sb[sb.Length - 1] == '[') sb.Append(']');
            else sb[sb.Length - 1] = ']';
            sb.Append(',');

            sb.Append("\"RecoverySystems\":[");
            // Recovery systems have no order line in this ordering and are sorted by creation date
            // alone.
            foreach (var rs in RecoverySystems.Values.OrderBy(v => v.CreationDate))
                sb.Append(rs.ToJsonString()).Append(',');
            if (sb[sb.Length - 1] == '[') sb.Append(']');
            else sb[sb.Length - 1] = ']';
            sb.Append(',');

            sb.Append("\"LooseItems\":[");
            foreach (var li in LooseItems.Values.OrderBy(v => v.OrderLineId))
                sb.Append(li.ToJsonString()).Append(',');
            if (sb[sb.Length - 1] == '[') sb.Append(']');
            else sb[sb.Length - 1] = ']';

            sb.Append('}');

            return sb.ToString();
        }

        public override string ToString() => Description;
        public override int GetHashCode() => 0;
        /// <summary>
        /// Equality compares only Id. The constant hash code keeps equal projects in the same
        /// bucket whatever else differs.
        /// </summary>
        public override bool Equals(object obj) => obj is ProjectData other && Id == other.Id;
        /// <summary>
        /// Divides the factor by 1.95, truncates to three decimals, formats the result and drops
        /// its first two characters. A factor of 0.975 gives 0.5, formatted "0.500", which yields
        /// "500"; a factor of 1.95 yields "000".
        /// </summary>
        internal string GetCostFactorCode() => ((Math.Truncate((double)CustomerCostFactor / 1.95 * 1000) / 1000)).ToString("0.000").Substring(2);
    }
}
