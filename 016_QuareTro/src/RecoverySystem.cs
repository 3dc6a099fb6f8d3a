/*
 * Models a heat-recovery system as a directed graph of supply and exhaust heat exchangers: each
 * Graph key's RsGraphData holds its position, sub-position, child set, group rows and section
 * count. A root is an exchanger reached from an exchanger of the other purpose, and same-purpose
 * children after a root form a series chain. The system is loaded from database readers or created
 * as one supply and one exhaust linked to each other, and is written back through key/value tuples
 * or JSON. Calculations run on a copy made by CreateWorkingCopy. Phase 1 collapses series chains,
 * folds parallel roots into equivalent exchangers, runs RecoverySystemSolver and splits chains
 * again. Phase 2 solves extra working points on a rating-mode copy, and results are then copied
 * back onto this instance.
 */
using AlvaNix;
using CyreLix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ELTERIA.Interop;

namespace QuareTro
{
    /// <summary>
    /// Equality and hash code use only Id, so a working copy made by CreateWorkingCopy without a
    /// new Id compares equal to its source even when its graph holds different exchanger objects.
    /// </summary>
    [Serializable]
    public sealed class RecoverySystem : ObservableObject
    {
        private bool isVDI;
        private string description;
        private double efficiency;
        private double erpEfficiency;
        private double minEfficiency;
        private ProjectStatus status;
        private RsCalculationGoal calcGoal;
        private HeatExchanger equivalentSupply;
        private HeatExchanger equivalentExhaust;
        private RecoverySystemValidator validator;
        /// <summary>
        /// Each key's RsGraphData.Children is the set of exchangers it links to. A supply or
        /// exhaust chain ends by linking to the roots of the other purpose, so the graph is cyclic,
        /// and the new-system constructor builds a two-node cycle. Most methods that walk parents
        /// scan every entry, because parents are not stored.
        /// </summary>
        private IDictionary<HeatExchanger, RsGraphData> graph;
        private double erpUnbalancedEfficiency;
        private double supplyOutTemperature;
        private EfficiencyType efficiencyType;
        /// <summary>
        /// Positions currently taken by supply roots. GetNewGraphPosition reserves the lowest free
        /// positive number here, and RemoveHeatExchanger frees a root's number. Series members
        /// reuse their root's position and are never added separately.
        /// </summary>
        private SortedSet<int> supplyPositionCounter;
        private SortedSet<int> exhaustPositionCounter;
        #region Properties

        #region Serializable and Properties

        /// <summary>
        /// Get-only, so it is written only by the constructors; MemberwiseClone in
        /// CreateWorkingCopy carries it into copies unchanged.
        /// </summary>
        public DateTime FirstVersionCreationDate { get; }

        public ProjectData Project { get; private set; }

        public Guid Id { get; private set; }

        public Guid FirstVersionId { get; private set; }

        public DateTime CreationDate { get; private set; }

        /// <summary>
        /// The private setter raises change notification. GetResultsFromWorkingCopy replaces the
        /// whole dictionary, so references to the old exchanger keys held elsewhere stop being part
        /// of this system.
        /// </summary>
        public IDictionary<HeatExchanger, RsGraphData> Graph
        {
            get => graph;
            private set => SetField(ref graph, value);
        }

        #endregion

        #region Non Serializable Properties

        public double MinEfficiency
        {
            get => minEfficiency;
            set => SetField(ref minEfficiency, value);
        }

        public double SupplyOutTemperature
        {
            get => supplyOutTemperature;
            set => SetField(ref supplyOutTemperature, value);
        }

        public EfficiencyType EfficiencyType
        {
            get => efficiencyType;
            set => SetField(ref efficiencyType, value);
        }

        public bool IsVDI
        {
            get => isVDI;
            set => SetField(ref isVDI, value);
        }

        public string Description
        {
            get => description;
            set => SetField(ref description, value);
        }

        public RsCalculationGoal CalcGoal
        {
            get => calcGoal;
            set => SetField(ref calcGoal, value);
        }

        public RecoverySystemValidator Validator
        {
            get => validator;
            set => SetField(ref validator, value);
        }

        public HeatExchanger EquivalentSupply
        {
            get => equivalentSupply;
            private set => SetField(ref equivalentSupply, value);
        }

        public HeatExchanger EquivalentExhaust
        {
            get => equivalentExhaust;
            private set => SetField(ref equivalentExhaust, value);
        }

        /// <summary>
        /// Every Is* flag property reads its bit from Status, so the setter notifies all of them
        /// for any change, whichever bit moved.
        /// </summary>
        public ProjectStatus Status
        {
            get => status;
            private set
            {
                SetField(ref status, value);
                Notify(
                    nameof(IsDeprecated),
                    nameof(IsInvalid),
                    nameof(IsValidated),
                    nameof(IsLocked),
                    nameof(IsUploaded),
                    nameof(IsPriceLocked)
                );
            }
        }

        /// <summary>
        /// Only exchangers that are validated and neither deprecated nor invalid add to the cost.
        /// An empty graph or one with no qualifying exchanger gives 0.
        /// </summary>
        public decimal TotalCost => Graph.Keys
            .Where(v => !v.IsDeprecated && !v.IsInvalid && v.IsValidated)
            .Sum(v => v.TotalCost);

        /// <summary>
        /// Any status other than the two running ones counts as done, including Canceled, Failed
        /// and the RunningPhase1Canceled/RunningPhase2Canceled values set by
        /// CancelAsyncCalculation.
        /// </summary>
        public bool IsCalculationDone =>
            CalculationStatus != CalculationStatus.RunningPhase1 &&
            CalculationStatus != CalculationStatus.RunningPhase2;

        public bool IsCalculationSuccessful => CalculationStatus == CalculationStatus.Completed;

        /// <summary>
        /// Enumerable.Min over doubles throws InvalidOperationException when FindRoots returns
        /// nothing, as it does for an empty graph; MaxDesignTemperature behaves the same way.
        /// </summary>
        public double MinDesignTemperature => FindRoots().Min(v => v.ThermodynamicData.FinsSide.InletTemp);

        public double MaxDesignTemperature => FindRoots().Max(v => v.ThermodynamicData.FinsSide.InletTemp);

        public int RootSuppliesCount => FindRoots().Count(v => v.IsSupply);

        public int RootExhaustsCount => FindRoots().Count(v => v.IsExhaust);

        /// <summary>
        /// Taken as the highest version among all exchangers; Max throws on an empty graph.
        /// </summary>
        public int VersionNumber => Graph.Max(v => v.Key.VersionNumber);

        public IEnumerable<KeyValuePair<HeatExchanger, RsGraphData>> Supplies =>
            Graph.Where(v => v.Key.IsSupply);

        public IEnumerable<KeyValuePair<HeatExchanger, RsGraphData>> Exhausts =>
            Graph.Where(v => v.Key.IsExhaust);

        /// <summary>
        /// The getter trusts the first exchanger as representative, and the setter writes the value
        /// into every exchanger, which keeps them uniform as long as changes go through this
        /// property.
        /// </summary>
        public int BatchCount
        {
            get => Graph.Keys.First().BatchCount;
            set
            {
                foreach (var he in Graph.Keys)
                {
                    he.BatchCount = value;
                }
            }
        }

        /// <summary>
        /// The status is stored on the exchangers, not on the system. Reading needs at least one
        /// exchanger, because First throws on an empty graph. Writing fans out to every current
        /// key, so after Graph is swapped the status must be written again to reach the new
        /// exchangers.
        /// </summary>
        public CalculationStatus CalculationStatus
        {
            get => Graph.Keys.First().CalculationStatus;
            private set
            {
                foreach (var he in Graph.Keys)
                {
                    he.CalculationStatus = value;
                }
                Notify(nameof(CalculationStatus));
                Notify(nameof(IsCalculationDone), nameof(IsCalculationSuccessful));
            }
        }

        public double Efficiency
        {
            get => efficiency;
            set => SetField(ref efficiency, value);
        }

        public double ERPEfficiency
        {
            get => erpEfficiency;
            set => SetField(ref erpEfficiency, value);
        }

        public double ERPUnbalancedEfficiency
        {
            get => erpUnbalancedEfficiency;
            set => SetField(ref erpUnbalancedEfficiency, value);
        }

        /// <summary>
        /// True only when supply exceeds exhaust and Utils.AreSimilar with 0.1 does not call the
        /// two rates similar; an exhaust surplus always gives false.
        /// </summary>
        public bool AreUnbalancedAirFlowRatesERP =>
            (AirFlowRateSupply > AirFlowRateExhaust) && !Utils.AreSimilar(AirFlowRateSupply, AirFlowRateExhaust, 0.1);

        /// <summary>
        /// Only root supplies are summed, so a series chain contributes its root's dry air flow
        /// once rather than once per member; AirFlowRateExhaust does the same for exhaust roots.
        /// </summary>
        public double AirFlowRateSupply =>
            Supplies
                .Where(v => IsRoot(v.Key))
                .Select(k => k.Key.ThermodynamicData.FinsSide.DryAirFlowRate)
                .Sum();

        public double AirFlowRateExhaust =>
            Exhausts
                .Where(v => IsRoot(v.Key))
                .Select(k => k.Key.ThermodynamicData.FinsSide.DryAirFlowRate)
                .Sum();

        public bool NeedsHighEffCircuitation { get; set; }

        public bool IsValidated
        {
            get => Status.HasFlag(ProjectStatus.Validated);
            private set
            {
                Status = value ? Status | ProjectStatus.Validated : Status & ~ProjectStatus.Validated;
                Notify(nameof(IsValidated));
            }
        }

        public bool IsUploaded
        {
            get => Status.HasFlag(ProjectStatus.Uploaded);
            private set
            {
                Status = value ? Status | ProjectStatus.Uploaded : Status & ~ProjectStatus.Uploaded;
            }
        }

        public bool IsLocked
        {
            get => Status.HasFlag(ProjectStatus.T1000Locked);
            private set
            {
                Status = value ? Status | ProjectStatus.T1000Locked : Status & ~ProjectStatus.T1000Locked;
                Notify(nameof(IsLocked));
            }
        }

        public bool IsPriceLocked
        {
            get => Status.HasFlag(ProjectStatus.PriceLocked);
            private set
            {
                Status = value ? Status | ProjectStatus.PriceLocked : Status & ~ProjectStatus.PriceLocked;
                Notify(nameof(IsPriceLocked));
            }
        }

        public bool IsInvalid
        {
            get => Status.HasFlag(ProjectStatus.Invalid);
            private set
            {
                Status = value ? Status | ProjectStatus.Invalid : Status & ~ProjectStatus.Invalid;
                Notify(nameof(IsInvalid));
            }
        }

        /// <summary>
        /// Deprecation drags the Validated bit along both ways. Setting true sets both bits.
        /// Setting false clears both, so a system that was Validated loses that bit too.
        /// </summary>
        public bool IsDeprecated
        {
            get => Status.HasFlag(ProjectStatus.Deprecated);
            set
            {
                Status = value ?
                    Status | ProjectStatus.Deprecated | ProjectStatus.Validated :
                    Status & ~(ProjectStatus.Deprecated | ProjectStatus.Validated);
                Notify(nameof(IsDeprecated));
            }
        }

        public DirtyStatus DirtyStatus { get; private set; }

        /// <summary>
        /// Absolute values are taken per side before averaging, so opposite-signed capacities do
        /// not cancel. Example: supplies summing to 40 and exhausts to -42 give 0.5 × (40 + 42) =
        /// 41. Every supply and exhaust is summed, not only roots.
        /// </summary>
        public double TotalCapacity =>
            0.5 * (Math.Abs(Supplies.Sum(v => v.Key.ThermodynamicData.FinsSide.CapacityDesign)) +
            Math.Abs(Exhausts.Sum(v => v.Key.ThermodynamicData.FinsSide.CapacityDesign)));

        /// <summary>
        /// Only exhaust roots are counted, so each exhaust chain's tube flow enters once.
        /// ParallelSum copies this total onto the equivalent exchanger in rating mode, together
        /// with TotalFluidFlowRateInputUoM.
        /// </summary>
        public double TotalFluidMassFlowRate =>
            FindRoots()
                .Where(v => v.IsExhaust)
                .Sum(v => v.ThermodynamicData.TubesSide.MassFlowRate);

        public double TotalFluidFlowRateInputUoM =>
            FindRoots()
                .Where(v => v.IsExhaust)
                .Sum(v => v.ThermodynamicData.TubesSide.InputUnitFlowRate);

        /// <summary>
        /// Unlike the flow totals, this sums the tube-side pressure drop of every exchanger, chain
        /// members included.
        /// </summary>
        public double TotalPressureDrop => Graph.Keys.Sum(v => v.ThermodynamicData.TubesSide.PressureDrop);

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs from a Database resultset the Recovery System.
        /// </summary>
        /// <param name="project">The assigned project.</param>
        /// <param name="reader">The resultset to read.</param>
        /// <param name="rsAssocsReader">The resultset of the connections between the Heat Exchangers.</param>
        /// <param name="heatExchangers">The Heat Exchangers of the Recovery System by their Id.</param>
        public RecoverySystem(ProjectData project, IDataReader reader, IDataReader rsAssocsReader, IDictionary<Guid, HeatExchanger> heatExchangers)
        {
            // Properties are assigned before Graph exists, and the Status setter only raises
            // notifications. CalculationStatus is not assigned here because it lives on the loaded
            // exchangers.
            Project = project;
            Validator = RecoverySystemValidator.Instance;
            Id = reader[@"IdRecoverySystem"].ConvertTo<Guid>();
            FirstVersionId = reader["IdFirstVersion"].ConvertTo<Guid>();
            CreationDate = reader["CreationDate"].ConvertTo<DateTime>();
            // CreationDate is passed to ConvertTo as the default, so a record without a usable
            // first-version date takes its own creation date.
            FirstVersionCreationDate = reader["FirstVersionCreationDate"].ConvertTo<DateTime>(CreationDate);
            Status = reader["Status"].ConvertTo<ProjectStatus>();
            Description = reader["Description"].ConvertTo<string>();
            MinEfficiency = reader["MinEfficiency"].ConvertTo<double>();
            SupplyOutTemperature = reader["SupplyOutTemperature"].ConvertTo<double>();
            EfficiencyType = reader["EfficiencyType"].ConvertTo<EfficiencyType>();
            IsVDI = reader["IsVDI"].ConvertTo<bool>();
            // Defaults passed to ConvertTo: true for NeedsHighEffCircuitation, and 0 for the three
            // efficiencies read below, for records that do not carry those columns.
            NeedsHighEffCircuitation = reader["NeedsHighEffCircuitation"].ConvertTo(true);
            CalcGoal = reader["CalcGoal"].ConvertTo<RsCalculationGoal>();
            ERPEfficiency = reader["EfficiencyERP"].ConvertTo(0d);
            ERPUnbalancedEfficiency = reader["EfficiencyERPUnbalanced"].ConvertTo(0d);
            Efficiency = reader["EfficiencyDesign"].ConvertTo(0.0);
            Graph = new ObservableDictionary<HeatExchanger, RsGraphData>();
            supplyPositionCounter = new SortedSet<int>();
            exhaustPositionCounter = new SortedSet<int>();
            // Each association row is one parent→child edge. A parent's RsGraphData is created
            // from the first row that names it, with that row's position and GroupRowsCount, and
            // later rows for the same parent only add children. An exchanger that appears only as
            // a child never becomes a Graph key.
            while (rsAssocsReader.Read())
            {
                var parentHeId = rsAssocsReader[@"IdParentHeatExchanger"].ConvertTo<Guid>();
                var childHeId = rsAssocsReader[@"IdChildHeatExchanger"].ConvertTo<Guid>();
                var parentHeGraphPosition = rsAssocsReader["ParentHeGraphPosition"].ConvertTo<int>();
                // The dictionary indexer throws KeyNotFoundException when a row names an exchanger
                // id that is not in heatExchangers.
                var parentHe = heatExchangers[parentHeId];
                var childHe = heatExchangers[childHeId];

                if (!Graph.TryGetValue(parentHe, out var gd))
                {
                    // Sub-position 1 is provisional; UpdateGraphData at the end renumbers each
                    // chain and sets its SectionsCount, neither of which is stored in the
                    // association rows.
                    gd = new RsGraphData(parentHeGraphPosition, 1, new HashSet<HeatExchanger>(),
                        parentHe.IsExhaust, rsAssocsReader["GroupRowsCount"].ConvertTo(0));
                    Graph[parentHe] = gd;

                    // Series members carry their root's position. The SortedSet ignores the
                    // repeated value, so each chain reserves a single position.
                    if (parentHe.IsSupply)
                    {
                        supplyPositionCounter.Add(parentHeGraphPosition);
                    }
                    else if (parentHe.IsExhaust)
                    {
                        exhaustPositionCounter.Add(parentHeGraphPosition);
                    }
                }

                gd.Children.Add(childHe);
            }
            // Must run after every edge is read, because sub-positions and section counts come
            // from walking whole chains from their roots.
            UpdateGraphData();
        }




        /// <summary>
        /// Creates a new Recovery System.
        /// </summary>
        public RecoverySystem(ProjectData project, IDataProvider dataProvider, double minEfficiency)
        {
            Project = project;
            Id = Guid.NewGuid();
            FirstVersionId = Id;
            CreationDate = DateTime.UtcNow;
            FirstVersionCreationDate = CreationDate;
            Status = ProjectStatus.None;
            // Built from local time as day-of-year, hour, minute, then seconds immediately
            // followed by the tenths-of-second digit. With 9 seconds and 380 ms the last part is
            // "93", so the text is not zero-padded and can collide across different times.
            Description =
                $@"{DateTime.Now.DayOfYear}-{DateTime.Now.Hour}-{DateTime.Now.Minute}-{DateTime.Now.Second}{DateTime.Now.Millisecond / 100}";
            MinEfficiency = minEfficiency;
            EfficiencyType = EfficiencyType.ERP;
            IsVDI = false;
            NeedsHighEffCircuitation = true;
            CalcGoal = RsCalculationGoal.Efficiency;
            Validator = RecoverySystemValidator.Instance;
            Graph = new ObservableDictionary<HeatExchanger, RsGraphData>();
            supplyPositionCounter = new SortedSet<int>();
            exhaustPositionCounter = new SortedSet<int>();

            // For a Recovery System at least one Supply and one Exhaust Heat Exchangers are required.
            var supply = new HeatExchanger(
                Project, Id, dataProvider, ProjectType.Recovery,
                OperationalPurpose.Supply, HeatExchangerCode.Water, 0);
            var exhaust = new HeatExchanger
            (
                Project, Id, dataProvider, ProjectType.Recovery,
                OperationalPurpose.Exhaust, HeatExchangerCode.Water, 0
            );

            // AddHeatExchanger reserves position 1 on each side, since both counters start empty.
            AddHeatExchanger(supply);
            AddHeatExchanger(exhaust);
            // The first call links exhaust→supply and supply→exhaust, so each exchanger is the
            // other's only root. The second call re-adds the same links, and the HashSet child
            // sets ignore duplicates.
            AddConnections(supply, new []{ exhaust }, new []{ exhaust });
            AddConnections(exhaust, new[]{ supply }, new[]{ supply });
            foreach (var he in Graph.Keys)
            {
                // Set some fixed and constant parameter at project level.
                he.NormsData.GoverningLaws = GoverningLaws.ItModuleD;
                he.NormsData.DesignCode = DesignCode.PED;
                he.NormsData.PedApplication = PedApplication.GasHeating;
                he.NormsData.PedTypology = PedTypology.Facility;
                he.NormsData.PedCategory = PedCategory.Art4Sec3;
                he.ThermodynamicData.TubesSide.GlycolPercType = GlycolPercType.ByMass;
                he.ThermodynamicData.TubesSide.MixtureConcentration = 25.0;
            }
            // Set only after the graph is filled, because the setter writes the status into every
            // exchanger present at that moment.
            CalculationStatus = CalculationStatus.NotRunning;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pairs from all exchangers are gathered in a HashSet, so a pair reported by more than one
        /// exchanger is returned once, under the tuple's equality.
        /// </summary>
        public IEnumerable<(StockItem Old, StockItem New)> ReplaceExpiredStockItems()
        {
            var all = new HashSet<(StockItem Old, StockItem New)>();
            foreach (var he in Graph.Keys)
            {
                foreach (var x in he.ReplaceExpiredStockItems())
                {
                    all.Add(x);
                }
            }
            return all;
        }

        public void ComputeEquivalentSupply()
        {
            EquivalentSupply = GetEquivalent(OperationalPurpose.Supply);
        }

        public void ComputeEquivalentExhaust()
        {
            EquivalentExhaust = GetEquivalent(OperationalPurpose.Exhaust);
        }

        public void ComputeCost()
        {
            foreach (var he in Graph.Keys)
            {
                he.ComputeCost();
            }
        }

        /// <summary>
        /// The copy starts with no connections. Its maximum tube pressure drop is multiplied by the
        /// sibling's section count, so with 20 and SectionsCount 3 the new exchanger gets 60. The
        /// copy is then attached in parallel through the overload below.
        /// </summary>
        public HeatExchanger AddParallelHeatExchanger(HeatExchanger sibling)
        {
            var he = sibling.Duplicate(0);
            he.ThermodynamicData.TubesSide.MaxPressureDrop *= Graph[sibling].SectionsCount;
            AddParallelHeatExchanger(he, sibling);
            return he;
        }

        /// <summary>
        /// The new exchanger gets the sibling's parents and children, and it gets a fresh position
        /// from GetNewGraphPosition because no override is passed. It also gets the sibling's
        /// GroupRowsCount, so both parallel branches start rating with the same rows.
        /// </summary>
        public void AddParallelHeatExchanger(HeatExchanger he, HeatExchanger sibling)
        {
            var parentCd = Graph[sibling];
            var parents = FindParents(sibling);
            AddHeatExchanger(he);
            AddConnections(he, parents, parentCd.Children);
            Graph[he].GroupRowsCount = parentCd.GroupRowsCount;
        }

        /// <summary>
        /// Passing true frees the exchanger's position when it is a root; its parents are relinked
        /// by RemoveConnections.
        /// </summary>
        public void RemoveParallelHeatExchanger(HeatExchanger heatExchanger)
        {
            RemoveHeatExchanger(heatExchanger, true);
        }

        /// <summary>
        /// Single throws when any root has no working point with that group id, or more than one.
        /// </summary>
        public void RemoveWorkingPointsByGroupId(int workingPointGroupId)
        {
            foreach (var root in FindRoots())
            {
                root.AdditionalWorkingPoints.Remove(root.AdditionalWorkingPoints
                    .Single(v => v.GroupId == workingPointGroupId));
            }
        }

        /// <summary>
        /// Column names and conversions mirror what the reader constructor consumes: Guids are
        /// written as strings and enums as ints. FirstVersionCreationDate is not among the pairs.
        /// </summary>
        public IEnumerable<(Type Type, string, object Value)> ToKeyValuePairs()
        {
            yield return (typeof(Guid), @"IdRecoverySystem", Id.ToString());
            yield return (typeof(Guid), @"IdFirstVersion", FirstVersionId.ToString());
            yield return (typeof(string), @"IdProject", Project.Id);
            yield return (typeof(DateTime), @"CreationDate", CreationDate);
            yield return (typeof(string), @"Description", Description);
            yield return (typeof(double), @"MinEfficiency", MinEfficiency);
            yield return (typeof(double), @"SupplyOutTemperature", SupplyOutTemperature);
            yield return (typeof(int), @"EfficiencyType", (int)EfficiencyType);
            yield return (typeof(bool), @"IsVDI", IsVDI);
            yield return (typeof(bool), @"NeedsHighEffCircuitation", NeedsHighEffCircuitation);
            yield return (typeof(int), @"CalcGoal", (int)CalcGoal);
            yield return (typeof(int), @"Status", (int)Status);
            yield return (typeof(double), @"EfficiencyERP", ERPEfficiency);
            yield return (typeof(double), @"EfficiencyERPUnbalanced", ERPUnbalancedEfficiency);
            yield return (typeof(double), @"EfficiencyDesign", Efficiency);
        }

        /// <summary>
        /// One row per edge, matching the association rows read by the constructor. Sub-positions
        /// and section counts are not written, because UpdateGraphData rebuilds them on load. An
        /// exchanger with no children produces no row.
        /// </summary>
        public IEnumerable<IEnumerable<(Type Type, string, object Value)>> GraphToKeyValuePairs()
        {
            var rsIdStr = Id.ToString();
            foreach (var parent in Graph)
            {
                foreach (var child in parent.Value.Children)
                {
                    yield return new []
                    {
                        (typeof(Guid),   @"IdRecoverySystem", (object)rsIdStr),
                        (typeof(Guid),   @"IdParentHeatExchanger", parent.Key.Id.ToString()),
                        (typeof(Guid),   @"IdChildHeatExchanger", child.Id.ToString()),
                        (typeof(int),    @"ParentHeGraphPosition", parent.Value.Position),
                        (typeof(int),    @"GroupRowsCount", parent.Value.GroupRowsCount),
                    };
                }
            }
        }

        /// <summary>
        /// The solve runs on a copy on the thread pool, so this instance's graph is not changed
        /// while the solver works. ResetWorkingPoints runs before the copy is made, so the copy
        /// inherits the reduced point lists.
        /// </summary>
        public async Task<CalculationStatus> AsyncSolveThermodynamics(CancellationToken token)
        {
            CalculationStatus = CalculationStatus.RunningPhase1;
            ResetWorkingPoints();
            var workingCopy = CreateWorkingCopy(false, Project);
            var task = Task.Run(() => workingCopy.SolveThermodynamics(false, token), token);
            try
            {
                await task;
                // If CancelAsyncCalculation ran meanwhile (RunningPhase1Canceled) or the token
                // fired, the copy's results are dropped and this instance keeps its old graph and
                // the canceled status.
                if (CalculationStatus != CalculationStatus.Canceled &&
                    CalculationStatus != CalculationStatus.RunningPhase1Canceled &&
                    !token.IsCancellationRequested)
                {
                    if (workingCopy.CalculationStatus == CalculationStatus.Completed)
                    {
                        GetResultsFromWorkingCopy(workingCopy);
                    }
                    // Assigned after GetResultsFromWorkingCopy has swapped in the copy's graph, so
                    // the status is written onto the new exchangers that now belong to this
                    // system.
                    CalculationStatus = workingCopy.CalculationStatus;
                }
                return CalculationStatus;
            }
            catch
            {
                // Any exception from the awaited task lands here. That includes
                // ThermodynamicException, after which the copy reports Failed, and a
                // TaskCanceledException when the token was already canceled before the task
                // started. The copy's status is mirrored before rethrowing.
                CalculationStatus = workingCopy.CalculationStatus;
                throw;
            }
        }

        /// <summary>
        /// Unlike phase 1, the copy's results are applied from a finally block.
        /// SolveAdditionalCalculations sets Completed before rethrowing a ThermodynamicException,
        /// so the working points computed before a failing custom point are still copied back, and
        /// then the exception propagates.
        /// </summary>
        public async Task<CalculationStatus> AsyncSolveAdditionalCalculations(CancellationToken token, bool customWpOnly)
        {
            CalculationStatus = CalculationStatus.RunningPhase2;
            var workingCopy = CreateWorkingCopy(false, Project);
            try
            {
                await Task.Run(() => workingCopy.SolveAdditionalCalculations(token, customWpOnly), token);
            }
            finally
            {
                if (CalculationStatus != CalculationStatus.Canceled &&
                    CalculationStatus != CalculationStatus.RunningPhase2Canceled &&
                    !token.IsCancellationRequested)
                {
                    if (workingCopy.CalculationStatus == CalculationStatus.Completed)
                    {
                        GetAdditionalResultsFromWorkingCopy(workingCopy);
                    }
                    CalculationStatus = workingCopy.CalculationStatus;
                }
            }
            return CalculationStatus;
        }

        /// <summary>
        /// Only the status changes. The running task is not stopped unless its token is canceled
        /// separately, but the async methods see the canceled status when the task ends and discard
        /// its results. Example: RunningPhase2 becomes RunningPhase2Canceled; any other not-done
        /// status becomes RunningPhase1Canceled.
        /// </summary>
        public void CancelAsyncCalculation()
        {
            if (!IsCalculationDone)
            {
                CalculationStatus = CalculationStatus == CalculationStatus.RunningPhase2 ?
                    CalculationStatus.RunningPhase2Canceled :
                    CalculationStatus.RunningPhase1Canceled;
            }
        }

        public void SolveThermodynamics(bool isForWorkingPoint, CancellationToken token)
        {
            try
            {
                IDictionary<HeatExchanger, IEnumerable<HeatExchanger>> seriesHElist =
                    new Dictionary<HeatExchanger, IEnumerable<HeatExchanger>>();
                CalculationStatus = CalculationStatus.RunningPhase1;

                // Each chain is collapsed into its root, which receives the summed maximum
                // pressure drop. After this, every remaining key is a root whose children have the
                // other purpose, and GetEquivalent depends on that shape.
                RemoveSeriesFromGraph();
                // Outside rating mode the tube mass flows are zeroed for the solver to determine.
                // In rating mode each exchanger's rows are restored from its stored GroupRowsCount
                // instead.
                if (CalcGoal != RsCalculationGoal.Rating)
                {
                    ClearTubesMassFlowrate();
                }
                else
                {
                    SetHeRowsFromGroup(isForWorkingPoint);
                }
                ComputeEquivalentSupply();
                ComputeEquivalentExhaust();

                var solver = new RecoverySystemSolver(token,
                    EquivalentSupply, EquivalentExhaust, RootSuppliesCount, RootExhaustsCount, CalcGoal,
                    MinEfficiency, SupplyOutTemperature, EfficiencyType, NeedsHighEffCircuitation, isForWorkingPoint);

                solver.GetConfiguration();
                solver.SplitParellelResult(Supplies, solver.ResultSupply, isForWorkingPoint, false);
                solver.SplitParellelResult(Exhausts, solver.ResultExhaust, isForWorkingPoint, false);
                solver.SystemConvergenceOnWaterTemp(Supplies.Select(v => v.Key), Exhausts.Select(v => v.Key), 0.005);

                // Solver efficiencies are fractions scaled to percent. The ERP values are
                // recomputed only when an ERP type is set, so on working-point copies, where
                // EfficiencyType is None, they keep their previous values.
                Efficiency = 100 * solver.GetRecoverySystemEfficiency();
                if (EfficiencyType != EfficiencyType.None)
                {
                    ERPEfficiency = 100 * solver.GetRecoverySystemERPEfficiency();
                    ERPUnbalancedEfficiency = 100 * solver.GetRecoverySystemERPUnblanacedEfficiency();
                }

                // The solved rows are written back as GroupRowsCount, which the next rating run
                // reads through SetHeRowsFromGroup and which AddSeriesHeatExchangers and
                // CalculateSubPositions copy to chain members.
                foreach (var kvp in Graph)
                {
                    kvp.Value.GroupRowsCount = kvp.Key.RowsCount;
                }

                // Splits are gathered into seriesHElist and applied after both loops, so Graph is
                // not changed while its keys are being enumerated. In the VDI case a split is kept
                // only when the solver returns more than one exchanger.
                if (IsVDI && (CalcGoal == RsCalculationGoal.Efficiency))
                {
                    foreach (var vKey in Graph.Keys)
                    {
                        //If isVDI is true and calculationGoal is efficiency the sections of every Graph[vKey] is set to 1
                        //so the Series count is lowest as possible
                        var group = solver.SplitSeriesHeatExchanger(vKey, NeedsHighEffCircuitation, 0);
                        if (group.Count() > 1)
                        {
                            seriesHElist[vKey] = group;
                        }
                    }
                }
                else if (CalcGoal == RsCalculationGoal.Rating)
                {
                    // In rating mode the stored SectionsCount decides the split. A root with
                    // SectionsCount 1, as SolveAdditionalCalculations forces on its copy, stays a
                    // single exchanger.
                    foreach (var vKey in Graph.Keys)
                    {
                        if (Graph[vKey].SectionsCount > 1)
                        {
                            var group = solver.SplitSeriesHeatExchanger(vKey, NeedsHighEffCircuitation, Graph[vKey].SectionsCount);
                            seriesHElist[vKey] = group;
                        }
                    }
                }
                foreach (var kvp in seriesHElist)
                {
                    AddSeriesHeatExchangers(kvp.Key, kvp.Value);
                }

                // Renumbers the sub-positions of the rebuilt chains and records each chain's
                // length as its root's SectionsCount, before the status is set to Completed.
                UpdateGraphData();
                CalculationStatus = CalculationStatus.Completed;
            }
            catch (OperationCanceledException)
            {
                CalculationStatus = CalculationStatus.Canceled;
            }
            catch (ThermodynamicException)
            {
                CalculationStatus = CalculationStatus.Failed;
                throw;
            }
        }

        public void SolveAdditionalCalculations(CancellationToken token, bool customWpOnly)
        {
            try
            {
                CalculationStatus = CalculationStatus.RunningPhase2;
                // Fixed points depend on EquivalentSupply and EquivalentExhaust, so a phase 1
                // solve must already have set them on this instance.
                if (!customWpOnly)
                {
                    this.SetFixedWorkingPoints();
                }

                // Roots of this instance are kept for removing failed points. The copy keeps the
                // same Id and is switched to rating, non-VDI and no ERP, so each working point is
                // a rating run with no series splitting beyond SectionsCount 1.
                var originalRoots = FindRoots();
                var rsWP = CreateWorkingCopy(false, Project);
                rsWP.calcGoal = RsCalculationGoal.Rating;
                rsWP.IsVDI = false;
                rsWP.EfficiencyType = EfficiencyType.None;
                var roots = rsWP.FindRoots();
                var invalidOutcomes = new SortedSet<ValidationOutcome>();
                ValidateWorkingPoints(invalidOutcomes);
                // The reference list comes from the copy's first root supply. In custom-only mode
                // just the points not yet calculated are solved.
                var wps = (customWpOnly) ?
                    rsWP.Supplies.First(v => rsWP.IsRoot(v.Key)).Key.AdditionalWorkingPoints.Where(v => !v.IsCalculated) :
                    rsWP.Supplies.First(v => rsWP.IsRoot(v.Key)).Key.AdditionalWorkingPoints;
                // For each reference point, every root of the copy takes the inlet conditions of
                // its own point with the same GroupId. A root without such a point yields null
                // from FirstOrDefault and fails on the next line. The current mass flow is reused
                // as the input flow in kilograms per hour, so the tube flow stays fixed while air
                // conditions change.
                foreach (WorkingPoint wpRef in wps)
                {
                    foreach (var root in roots)
                    {
                        var wp = root.AdditionalWorkingPoints.FirstOrDefault(w => w.GroupId == wpRef.GroupId);
                        root.ThermodynamicData.FinsSide.InletTemp = wp.InletTemperature;
                        root.ThermodynamicData.FinsSide.InletHumidity = wp.InletRelHumidity;
                        root.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;
                        root.ThermodynamicData.TubesSide.InputUnitFlowRate = root.ThermodynamicData.TubesSide.MassFlowRate;
                        root.ThermodynamicData.TubesSide.FlowRateInputUoM = TubesFlowRateUnit.KgPerHour;
                        rsWP.Graph[root].SectionsCount = 1;
                    }
                    try
                    {
                        // This is a rating run of the copy with isForWorkingPoint true, so circuit
                        // counts survive SetHeRowsFromGroup. The roots gathered above stay keys of
                        // the copy because SectionsCount 1 prevents splitting.
                        rsWP.SolveThermodynamics(true, token);
                    }
                    catch (ThermodynamicException e)
                    {
                        // A failing point is removed from this instance's roots, not from the
                        // copy. A custom point turns the failure into
                        // WorkingPointNotComputableException and ends the loop; any other point is
                        // skipped silently.
                        foreach (var root in originalRoots)
                        {
                            var wp = root.AdditionalWorkingPoints.FirstOrDefault(w => w.GroupId == wpRef.GroupId);
                            root.AdditionalWorkingPoints.Remove(wp);
                        }
                        if (wpRef.Type == WorkingPointType.Custom)
                        {
                            throw new WorkingPointNotComputableException(e.Message);
                        }
                        continue;
                    }

                    // Each copy root is mapped back to this instance's exchanger by matching
                    // RsGraphData.Id, and receives the copy's fins and tubes results with the
                    // copy's overall efficiency.
                    foreach (var he in roots)
                    {
                        var wp = Graph.FirstOrDefault(v => v.Value.Id == rsWP.Graph[he].Id)
                            .Key.AdditionalWorkingPoints
                            .FirstOrDefault(w => w.GroupId == wpRef.GroupId);
                        wp.SetResults(he.ThermodynamicData.FinsSide, he.ThermodynamicData.TubesSide, rsWP.Efficiency);
                    }
                }
                if (!customWpOnly)
                {
                    CalculateAntiFreezingPoint(token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ThermodynamicException)
            {
                CalculationStatus = CalculationStatus.Completed;
                throw;
            }
            CalculationStatus = CalculationStatus.Completed;
        }

        /// <summary>
        /// Returns the Recovery System in Anet JSON string format.
        /// </summary>
        public string ToJsonString()
        {
            // Each array is written with a trailing comma per item, and the last comma is then
            // overwritten with ']'. When an array has no items the last character is still '[', so
            // ']' is appended instead, giving "[]".
            var sb = new StringBuilder(65536);
            sb.Append('{');

            sb.Append(@"""RecoverySystem"":");
            sb.AppendAsJson(ToKeyValuePairs());
            sb.Append(',');

            sb.Append(@"""HeatExchangers"":[");
            // Exchangers are written ordered by OrderLine and then CreationDate, so the output
            // order does not depend on dictionary order.
            foreach (var he in Graph.Keys.OrderBy(v => v.OrderLine).ThenBy(v => v.CreationDate))
            {
                sb.Append(he.ToJsonString()).Append(',');
            }
            if (sb[sb.Length - 1] == '[')
            {
                sb.Append(']');
            }
            else
            {
                sb[sb.Length - 1] = ']';
            }
            sb.Append(',');

            sb.Append(@"""GraphConnections"":[");
            foreach (var graphs in GraphToKeyValuePairs())
            {
                sb.AppendAsJson(graphs).Append(',');
            }
            if (sb[sb.Length - 1] == '[')
            {
                sb.Append(']');
            }
            else
            {
                sb[sb.Length - 1] = ']';
            }
            sb.Append('}');

            return sb.ToString();
        }

        /// <summary>
        /// Every supply and exhaust is included, chain members as well as roots.
        /// </summary>
        public RecoverySystemInputs ToRecoverySystemInputs()
        {
            return new RecoverySystemInputs()
            {
                CalculationGoal = CalcGoal,
                EfficiencyType = EfficiencyType,
                MinimumEfficiency = MinEfficiency,
                RequiresVDI = IsVDI,
                Supplies = Supplies.Select(v => v.Key.ToHeatExchangerInputs()).ToArray(),
                Exhausts = Exhausts.Select(v => v.Key.ToHeatExchangerInputs()).ToArray(),
            };
        }

        public RecoverySystemOutputs ToRecoverySystemOutputs()
        {
            return new RecoverySystemOutputs(this);
        }

        #region Utility

        /// <summary>
        /// Return a string representation of the Recovery System.
        /// </summary>
        /// <returns>The string representation of the Recovery System.</returns>
        public override string ToString()
        {
            return Id.ToString();
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is RecoverySystem other && Id == other.Id;
        }

        /// <summary>
        /// An exchanger is a root when walking up through same-purpose parents ends at itself.
        /// </summary>
        public bool IsRoot(HeatExchanger he)
        {
            return FindRoot(he) == he;
        }

        /// <summary>
        /// A root is any child of an exchanger with the other purpose. For E→S1→S2→E, S1 is a root
        /// because its parent is E, and E is a root because its parent S2 is a supply, while S2 is
        /// not. Distinct drops roots reached from several parents, and the result is an array so
        /// callers can change Graph while iterating it.
        /// </summary>
        public IEnumerable<HeatExchanger> FindRoots()
        {
            return Graph
                .SelectMany(kvp => kvp.Value.Children
                    .Where(v => (v.IsSupply && kvp.Key.IsExhaust) || (v.IsExhaust && kvp.Key.IsSupply)))
                .Distinct()
                .ToArray();
        }

        public IEnumerable<KeyValuePair<HeatExchanger, RsGraphData>> FindRootsGraphData()
        {
            foreach (var r in FindRoots())
            {
                yield return new KeyValuePair<HeatExchanger, RsGraphData>(r, Graph[r]);
            }
        }

        /// <summary>
        /// Walks up parent links until the next parent has the other purpose, and returns the last
        /// same-purpose exchanger. For E→S1→S2, FindRoot(S2) returns S1 and FindRoot(S1) returns
        /// S1. When several parents exist, the first key found in enumeration whose children
        /// contain the exchanger is followed.
        /// </summary>
        public HeatExchanger FindRoot(HeatExchanger child)
        {
            var parent = child;
            while (parent.Purpose == child.Purpose)
            {
                foreach (var vKey in Graph.Keys) { if (Graph[vKey].Children.Contains(child)) { child = parent; parent = vKey; break; } }
            }
            return child;
        }

        public KeyValuePair<HeatExchanger, RsGraphData> FindRootGraphData(HeatExchanger child)
        {
            var he = FindRoot(child);
            var cd = Graph[he];
            return new KeyValuePair<HeatExchanger, RsGraphData>(he, cd);
        }

        public HeatExchanger GetHeatExchangerById(Guid guid)
        {
            return Graph.Keys.FirstOrDefault(v => v.Id == guid);
        }

        /// <summary>
        /// Starts at the root and follows the child while the current member has exactly one child
        /// with the same purpose. For S1→S2→E the group is [S1, S2]. A member with two children
        /// ends the group even if they share its purpose.
        /// </summary>
        public ICollection<HeatExchanger> GetSequentialGroup(HeatExchanger he)
        {
            var root = FindRoot(he);
            var group = new List<HeatExchanger>();
            group.Add(root);
            for (var heNext = Graph[root].Children;
                 heNext.Count == 1 && heNext.First().Purpose == root.Purpose;
                 heNext = Graph[heNext.First()].Children)
            {
                group.Add(heNext.First());
            }
            return group.ToArray();
        }

        /// <summary>
        /// An id not in the graph gives an empty array rather than an exception.
        /// </summary>
        public ICollection<HeatExchanger> GetSequentialGroup(Guid heatExchangerId)
        {
            var he = Graph.Keys.Where(v => v.Id == heatExchangerId).FirstOrDefault();
            if (he != null)
            {
                return GetSequentialGroup(he);
            }
            return new HeatExchanger[0];
        }

        /// <summary>
        /// Validation sets the Validated and Invalid bits as opposites. A failed validation also
        /// marks the calculation Failed on every exchanger.
        /// </summary>
        public bool Validate(ICollection<ValidationOutcome> outcomes)
        {
            IsValidated = Validator.Validate(this, outcomes);
            IsInvalid = !IsValidated;
            if (IsInvalid)
            {
                CalculationStatus = CalculationStatus.Failed;
            }
            return IsValidated;
        }

        /// <summary>
        /// Only the Validated bit is cleared; an Invalid bit set earlier stays set.
        /// </summary>
        public void Invalidate()
        {
            IsValidated = false;
            CalculationStatus = CalculationStatus.NotRunning;
        }

        public bool ValidateWorkingPoints(ICollection<ValidationOutcome> outcomes)
        {
            return Validator.ValidateWorkingPointGroup(this, outcomes);
        }

        /// <summary>
        /// The root, first in the group, takes the sum of all members' maximum pressure drops, so a
        /// 10 + 10 chain leaves a root with 20. Each member is then removed, and RemoveConnections
        /// relinks the member's parent to its children. The group is an array, so removals do not
        /// disturb the loop.
        /// </summary>
        public void RemoveSeriesFromMember(HeatExchanger member, bool removeAlsoRoot)
        {
            var group = GetSequentialGroup(member);
            group.First().ThermodynamicData.TubesSide.MaxPressureDrop = group.Sum(v => v.ThermodynamicData.TubesSide.MaxPressureDrop);
            foreach (var he in group.Skip(1).ToArray())
            {
                RemoveParallelHeatExchanger(he);
            }
            if (removeAlsoRoot)
            {
                RemoveParallelHeatExchanger(group.First());
            }
        }

        /// <summary>
        /// Nothing happens unless the system is validated; then the Uploaded bit is set and each
        /// exchanger is prepared.
        /// </summary>
        public void PrepareForUpload()
        {
            if (IsValidated)
            {
                IsUploaded = true;
                foreach (var he in Graph.Keys)
                {
                    he.PrepareForUpload();
                }
            }
        }

        /// <summary>
        /// The copy gets a new Id, and ResetVersion then makes it the first version of its own
        /// lineage.
        /// </summary>
        public RecoverySystem CloneAndReassignToProject(ProjectData newProject)
        {
            var n = CreateWorkingCopy(true, newProject);
            n.ResetVersion();
            return n;
        }

        public RecoverySystem Clone()
        {
            return CreateWorkingCopy(true, Project);
        }

        /// <summary>
        /// MemberwiseClone shares every field first. The position sets are then copied so
        /// reservations on the copy do not touch the source, and every exchanger, including the
        /// equivalents, is cloned. Child sets are rebuilt through newHesByOldHe, so the copy's
        /// edges point only at its own clones. FirstVersionId is never changed here, which
        /// GetResultsFromWorkingCopy checks.
        /// </summary>
        private RecoverySystem CreateWorkingCopy(bool generateNewId, ProjectData project)
        {
            HashSet<HeatExchanger> hes;
            var newHesByOldHe = new Dictionary<HeatExchanger, HeatExchanger>();
            var newGraph = new Dictionary<HeatExchanger, RsGraphData>(Graph.Count);

            // Initial shallow copy.
            var n = (RecoverySystem)MemberwiseClone();
            n.supplyPositionCounter = new SortedSet<int>(supplyPositionCounter);
            n.exhaustPositionCounter = new SortedSet<int>(exhaustPositionCounter);

            // Then change what's different.
            if (generateNewId)
            {
                n.Id = Guid.NewGuid();
            }

            n.Project = project;
            // CreationDate is reset even when the Id is kept, so working copies always carry the
            // time they were made.
            n.CreationDate = DateTime.UtcNow;
            n.EquivalentSupply = n.EquivalentSupply?.CloneForRecoverySystem(n.Id, n.Project);
            n.EquivalentExhaust = n.EquivalentExhaust?.CloneForRecoverySystem(n.Id, n.Project);
            foreach (var he in Graph.Keys)
            {
                newHesByOldHe.Add(he, he.CloneForRecoverySystem(n.Id, n.Project));
            }

            foreach (var cd in Graph)
            {
                hes = new HashSet<HeatExchanger>();
                foreach (var child in cd.Value.Children)
                {
                    hes.Add(newHesByOldHe[child]);
                }
                // Position, sub-position, group rows and section count are carried over
                // explicitly; the purpose flag is taken from the original key.
                newGraph.Add(newHesByOldHe[cd.Key],
                new RsGraphData(
                    cd.Value.Position,
                    cd.Value.SubPosition,
                    hes,
                    cd.Key.IsExhaust,
                    cd.Value.GroupRowsCount,
                    cd.Value.SectionsCount));
            }
            n.Graph = new ObservableDictionary<HeatExchanger, RsGraphData>(newGraph);
            return n;
        }

        /// <summary>
        /// The copy starts a new lineage with one batch, a fresh timestamp description, and the
        /// Validated, Uploaded, T1000Locked and PriceLocked bits cleared. Deprecated and Invalid
        /// bits from the source are kept.
        /// </summary>
        public RecoverySystem Duplicate()
        {
            var newRS = Clone();
            newRS.ResetVersion();
            newRS.BatchCount = 1;
            newRS.Description = $@"{DateTime.Now.DayOfYear}-{DateTime.Now.Hour}-{DateTime.Now.Minute}-{DateTime.Now.Second}{DateTime.Now.Millisecond / 100}";
            newRS.IsValidated = false;
            newRS.IsUploaded = false;
            newRS.IsLocked = false;
            newRS.IsPriceLocked = false;
            return newRS;
        }

        /// <summary>
        /// Determine if the specified Recovery System has modified any property.
        /// </summary>
        /// <param name="original">The original Recovery System to compare to.</param>
        /// <returns>True if the Recovery System has been modified.</returns>
        public bool CheckIfModified(RecoverySystem original)
        {
            // A null original counts as modified; an original from another lineage throws, because
            // revisions are compared only within one FirstVersionId.
            var modified = false;
            if (original is null)
            {
                modified = true;
            }
            else
            {
                if (FirstVersionId != original.FirstVersionId)
                {
                    throw new ArgumentException(@"The specified Heat Exchanger is not a revision of the current one.");
                }

                // In the most cases it is the same recovery system, so just no changes.
                if (Equals(original))
                {
                    modified = false;
                }
                else if (Graph.Count == original.Graph.Count)
                {
                    // If any of the members has been modified then treat as a new revision.
                    modified |= Project != original.Project;
                    modified |= Description != original.Description;
                    modified |= EfficiencyType != original.EfficiencyType;
                    modified |= IsVDI != original.IsVDI;
                    modified |= IsCalculationDone != original.IsCalculationDone;
                    modified |= CalcGoal != original.CalcGoal;
                    modified |= Status != original.Status;
                    modified |= RootSuppliesCount != original.RootSuppliesCount;
                    modified |= RootExhaustsCount != original.RootExhaustsCount;

                    // These sets are compared by their contents.
                    modified |= !supplyPositionCounter.SetEquals(original.supplyPositionCounter);
                    modified |= !exhaustPositionCounter.SetEquals(original.exhaustPositionCounter);

                    modified |= (NeedsHighEffCircuitation != original.NeedsHighEffCircuitation);
                    // As exception, some double properties are compared with a certain degree of tollerance.
                    modified |= !MinEfficiency.AreSimilar(original.MinEfficiency, 0.01);
                    modified |= !SupplyOutTemperature.AreSimilar(original.SupplyOutTemperature, 0.01);
                    modified |= !Efficiency.AreSimilar(original.Efficiency, 0.01);
                    modified |= !ERPEfficiency.AreSimilar(original.ERPEfficiency, 0.01);
                    modified |= !ERPUnbalancedEfficiency.AreSimilar(original.ERPUnbalancedEfficiency, 0.01);

                    // Or any of the HeatExchanger has changed.
                    if (!modified)
                    {
                        var thisGraph = Graph.OrderBy(v => v.Key.FirstVersionId);
                        var origGraph = original.Graph.OrderBy(v => v.Key.FirstVersionId);
                        // Exchangers of both graphs are paired after sorting by FirstVersionId.
                        // The counts are already known to match, so Zip pairs every exchanger, and
                        // the loop stops at the first pair whose exchanger or graph data differs.
                        foreach (var k in thisGraph.Zip(origGraph, (thisKvp, originalKvp) => new { thisKvp, originalKvp }))
                        {
                            modified |= k.thisKvp.Key.CheckIfModified(k.originalKvp.Key);
                            modified |= k.thisKvp.Value.CheckIfModified(k.originalKvp.Value);
                            if (modified) { break; }
                        }
                    }
                }
                else
                {
                    modified = true;
                }
            }

            // The system's DirtyStatus is the most severe status among its exchangers, each
            // re-evaluated against a null original. One MinorChange among NotDirty exchangers
            // gives MinorChange, and any NewRevision wins. When nothing changed the set stays
            // empty and the result is NotDirty.
            var dirtyStatuses = new HashSet<DirtyStatus>();
            if (modified)
            {
                foreach (var he in Graph.Keys)
                {
                    he.CheckIfModified(null);
                    dirtyStatuses.Add(he.DirtyStatus);
                }
            }

            DirtyStatus = dirtyStatuses.Contains(DirtyStatus.NewRevision) ? DirtyStatus.NewRevision
                : dirtyStatuses.Contains(DirtyStatus.MinorChange) ? DirtyStatus.MinorChange
                : DirtyStatus.NotDirty;

            return modified;
        }

        /// <summary>
        /// Replaces he with the chain hes. For parents {E}, he = S with children {E}, and hes =
        /// [S1, S2], the result is E→S1→S2→E with S removed. Every chain member takes he's position
        /// and GroupRowsCount, so no new position is reserved.
        /// </summary>
        private void AddSeriesHeatExchangers(HeatExchanger he, IEnumerable<HeatExchanger> hes)
        {
            var children = new List<HeatExchanger>(Graph[he].Children);
            var p = new List<HeatExchanger>();
            var first = hes.First();
            var parents = FindParents(he);
            var parent = he;

            if (!(first.IsSupply || first.IsExhaust))
            {
                throw new ArgumentException("Heat exchanger can only be supply or exhaust.");
            }

            // he's children are detached first, so the chain's last member can take them over
            // without he still pointing at them.
            RemoveChildren(he, children);
            var gr = Graph[he].GroupRowsCount;
            var gp = Graph[he].Position;
            foreach (var h in hes)
            {
                AddHeatExchanger(h, gr, gp);
                p.Clear();
                p.Add(h);
                // Each step hangs the next member under the previous one; parents is reused as a
                // one-item list holding that previous member.
                AddConnections(parent, parents, p);
                parents.Clear();
                parents.Add(parent);
                parent = h;
            }
            AddConnections(parent, parents, children);
            // Removing he without freeing its position relinks its old parents to the first
            // member, because RemoveConnections hands on children of the same purpose; that first
            // member becomes the new root.
            RemoveHeatExchanger(he, false);
            CalculateSubPositions(first);
        }

        /// <summary>
        /// A position is freed only for roots, because series members share their root's position
        /// and removing one must not release it while the chain remains.
        /// </summary>
        private void RemoveHeatExchanger(HeatExchanger heatExchanger, bool updatePositions)
        {
            var graphData = Graph[heatExchanger];
            if (updatePositions)
            {
                if (heatExchanger.IsSupply)
                {
                    if (IsRoot(heatExchanger))
                    {
                        supplyPositionCounter.Remove(graphData.Position);
                    }
                }
                else if (heatExchanger.IsExhaust)
                {
                    if (IsRoot(heatExchanger))
                    {
                        exhaustPositionCounter.Remove(graphData.Position);
                    }
                }
                else
                {
                    throw new ArgumentException("In a Recovery System an HeatExchanger purpose can only be Supply or Exhaust.");
                }
            }
            RemoveConnections(heatExchanger);
            Graph.Remove(heatExchanger);
        }

        private void ClearTubesMassFlowrate()
        {
            foreach (var he in Graph)
            {
                he.Key.ThermodynamicData.TubesSide.MassFlowRate = 0;
            }
        }

        /// <summary>
        /// Rows come from the stored group rows. Circuits are reset to 0 only for a design rating
        /// run, so working-point runs keep the circuit count the design run produced.
        /// </summary>
        private void SetHeRowsFromGroup(bool isForWorkingPoint)
        {
            foreach (var vKey in Graph)
            {
                vKey.Key.RowsCount = vKey.Value.GroupRowsCount;
                if (!isForWorkingPoint)
                {
                    vKey.Key.CircuitsCount = 0;
                }
            }
        }

        /// <summary>
        /// Only custom working points survive; they are re-added as CloneInputs(-1) copies, and
        /// every other point type is dropped from every root.
        /// </summary>
        private void ResetWorkingPoints()
        {
            var roots = FindRoots();

            foreach (var root in roots)
            {
                var customWPs =
                    root.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Custom).ToArray();
                root.AdditionalWorkingPoints.Clear();
                foreach (var customWp in customWPs)
                {

                    root.AdditionalWorkingPoints.Add(customWp.CloneInputs(-1));
                }
            }
        }

        private void SetFixedWorkingPoints()
        {
            // The coldest target is the equivalent supply inlet rounded down to a multiple of 10
            // and capped at -10. An inlet of -13.4 gives -20; an inlet of 2 gives 0, capped to
            // -10.
            double supplyAirAmbientTemperature = Math.Min(-10.0, Math.Floor((EquivalentSupply.ThermodynamicData.FinsSide.InletTemp) / 10.0) * 10);
            double exhaustAirAmbientTemperature = EquivalentExhaust.ThermodynamicData.FinsSide.InletTemp;
            double[] supplyOutTemps = new double[] { supplyAirAmbientTemperature, -5.0, 0.0, 5.0 };
            // Group numbering continues after the highest custom GroupId on the first supply in
            // the graph, or starts from 0 when it has none.
            var groupId = Supplies.First().Key.AdditionalWorkingPoints.Count(v => v.Type == WorkingPointType.Custom) > 0 ?
                          Supplies.First().Key.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Custom).Max(v => v.GroupId) : 0;
            // Existing Fixed points are removed from every root before new ones are generated, so
            // repeated runs do not accumulate them.
            foreach (var root in FindRoots())
            {
                var customWPs =
                    root.AdditionalWorkingPoints.Where(v => v.Type != WorkingPointType.Fixed).ToArray();
                root.AdditionalWorkingPoints.Clear();
                foreach (var customWp in customWPs)
                {
                    root.AdditionalWorkingPoints.Add(customWp);
                }
            }

            // WP fixed are calculate only when airOut temperature is greater than or equal 5° and higher than airIn supply temp
            if (EquivalentExhaust.ThermodynamicData.FinsSide.InletTemp >= 5.0 && EquivalentExhaust.ThermodynamicData.FinsSide.InletTemp >= EquivalentSupply.ThermodynamicData.FinsSide.InletTemp)
            {
                //max n°4 fixed WPs calculated
                for (int i = 0; i <= 3; i++)
                {
                    groupId++;
                    foreach (var root in FindRoots())
                    {
                        double inletTemperature, inletRelHumidity;
                        // This test does not depend on the root, so a group is either given to all
                        // roots or to none. With an exhaust inlet of 7 the targets -20, -5 and 0
                        // pass, since 7 is at least target + 3, and 5 stops the search, giving
                        // three groups.
                        if (exhaustAirAmbientTemperature < supplyOutTemps[i] + 3.0)
                        {
                            //searching stops if supplyOutTemp - exhaustIn <3, the temperature would be too low and not realistic
                            return;
                        }
                        // Supply roots get the target temperature at 80% relative humidity, and
                        // exhaust roots keep their own inlet temperature and humidity.
                        if (root.IsSupply)
                        {
                            inletTemperature = supplyOutTemps[i];
                            inletRelHumidity = 80.0;
                        }
                        else
                        {
                            inletTemperature = root.ThermodynamicData.FinsSide.InletTemp;
                            inletRelHumidity = root.ThermodynamicData.FinsSide.RHIn;
                        }
                        root.AdditionalWorkingPoints.Add(new WorkingPoint(groupId, WorkingPointType.Fixed, inletTemperature, inletRelHumidity));
                    }
                }
            }
        }

        private void CalculateAntiFreezingPoint(CancellationToken token)
        {
            // The copy supplies the solver inputs, and its equivalents come from this instance's
            // phase 1 results. Exchangers of the copy receive the split results, so this
            // instance's exchangers are not overwritten.
            var rsAF = CreateWorkingCopy(false, Project);
            var groupId = 0;
            // The new group follows the highest GroupId of any point on the first supply, fixed
            // and custom alike, so the anti-freezing group sorts after them.
            groupId = Supplies.First().Key.AdditionalWorkingPoints.Count() > 0 ?
                             Supplies.First().Key.AdditionalWorkingPoints.Max(v => v.GroupId) : 0;
            groupId++;
            // Earlier AntiFreezing points are removed from every root before a new one may be
            // added.
            foreach (var root in FindRoots())
            {
                var customWPs =
                     root.AdditionalWorkingPoints.Where(v => v.Type != WorkingPointType.AntiFreezing).ToArray();
                root.AdditionalWorkingPoints.Clear();
                foreach (var customWp in customWPs)
                {
                    root.AdditionalWorkingPoints.Add(customWp);
                }
            }

            // WP AntiFreezing is calculate only when airOut temperature is greater than or equal 5° and higher than airIn supply temp
            if (EquivalentExhaust.ThermodynamicData.FinsSide.InletTemp >= 5.0 && EquivalentExhaust.ThermodynamicData.FinsSide.InletTemp >= EquivalentSupply.ThermodynamicData.FinsSide.InletTemp)
            {
                var solver = new RecoverySystemSolver(token,
                    rsAF.EquivalentSupply, rsAF.EquivalentExhaust, rsAF.RootSuppliesCount, rsAF.RootExhaustsCount, rsAF.CalcGoal,
                    rsAF.MinEfficiency, rsAF.SupplyOutTemperature, rsAF.EfficiencyType, rsAF.NeedsHighEffCircuitation, true);

                // The solver's fraction is scaled to percent; NaN means no anti-freezing point
                // exists, and then no point is added.
                double eff = 100 * solver.CalculateAntiFreezingPoint(out var resSupply, out var resExhaust);
                if (!double.IsNaN(eff))
                {
                    solver.SplitParellelResult(rsAF.Supplies, resSupply, true, true);
                    solver.SplitParellelResult(rsAF.Exhausts, resExhaust, true, true);
                    solver.SystemConvergenceOnWaterTemp(rsAF.Supplies.Select(v => v.Key), rsAF.Exhausts.Select(v => v.Key), 0.005);
                    foreach (var root in rsAF.FindRoots())
                    {
                        var wP = new WorkingPoint(
                            groupId,
                           WorkingPointType.AntiFreezing,
                           root.ThermodynamicData.FinsSide.InletTemp,
                           root.ThermodynamicData.FinsSide.InletHumidity);
                        wP.SetResults(root.ThermodynamicData.FinsSide, root.ThermodynamicData.TubesSide, eff);
                        // Each copy root is mapped back to this instance's exchanger by
                        // RsGraphData.Id, and the new point is attached there with its inlet
                        // conditions and results.
                        var he = Graph.FirstOrDefault(v => v.Value.Id == rsAF.Graph[root].Id).Key;
                        he.AdditionalWorkingPoints.Add(wP);
                    }
                }
                else
                {
                    foreach (var root in FindRoots())
                    {
                        var customWPs =
                            root.AdditionalWorkingPoints.Where(v => v.Type != WorkingPointType.AntiFreezing).ToArray();
                        root.AdditionalWorkingPoints.Clear();
                        foreach (var customWp in customWPs)
                        {
                            root.AdditionalWorkingPoints.Add(customWp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a copy from the same lineage is accepted. Its efficiencies, equivalent exchangers
        /// and whole graph are adopted, so this instance's exchangers become the copy's clones.
        /// </summary>
        private void GetResultsFromWorkingCopy(RecoverySystem workingCopy)
        {
            if (FirstVersionId != workingCopy.FirstVersionId)
            {
                throw new ArgumentException("The target Recovery System is not a working copy of the orginal.");
            }
            Efficiency = workingCopy.efficiency;
            ERPEfficiency = workingCopy.erpEfficiency;
            ERPUnbalancedEfficiency = workingCopy.ERPUnbalancedEfficiency;
            EquivalentSupply = workingCopy.EquivalentSupply;
            EquivalentExhaust = workingCopy.EquivalentExhaust;
            Graph = workingCopy.Graph;
        }

        /// <summary>
        /// Roots are matched by FirstVersionId, and each matched exchanger's point list is replaced
        /// wholesale by the copy's list.
        /// </summary>
        private void GetAdditionalResultsFromWorkingCopy(RecoverySystem workingCopy)
        {
            foreach (var root in workingCopy.FindRoots())
            {
                var parentHe = Graph.Keys.FirstOrDefault(v => v.FirstVersionId == root.FirstVersionId);
                parentHe.AdditionalWorkingPoints.Clear();
                foreach (var wp in root.AdditionalWorkingPoints)
                {
                    parentHe.AdditionalWorkingPoints.Add(wp);
                }
            }
        }

        /// <summary>
        /// Roots are listed first because CalculateSubPositions assigns new values into Graph.
        /// SectionsCount is set after it, because it replaces the root's RsGraphData with one built
        /// without a sections argument. A chain S1→S2→S3 gets sub-positions 1, 2 and 3 and
        /// SectionsCount 3.
        /// </summary>
        private void UpdateGraphData()
        {
            foreach (var root in Graph.Keys.Where(v => IsRoot(v)).ToList())
            {
                CalculateSubPositions(root);
                Graph[root].SectionsCount = GetSequentialGroup(root).Count();
            }
        }

        private void AddHeatExchanger(HeatExchanger heatExchanger, int groupRows = 0, int overridePosition = -1)
        {
            // A duplicate throws before any position is reserved.
            if (Graph.ContainsKey(heatExchanger))
            {
                throw new ArgumentException("Heat Exchanger already in the Recovery System.");
            }

            // Only a positive override is used as given; otherwise the lowest free position is
            // reserved. An override is not added to the counters, which suits chain members that
            // share their root's position.
            var newGraphPosition = overridePosition > 0 ?
                overridePosition : GetNewGraphPosition(heatExchanger);

            Graph[heatExchanger] = new RsGraphData(
                newGraphPosition, 1, new HashSet<HeatExchanger>(), heatExchanger.IsExhaust, groupRows);
        }

        /// <summary>
        /// Inserts heatExchanger between previousHes and nextHes. Each previous exchanger gains it
        /// as a child and loses any direct link to the next ones, and it then links to all of them.
        /// Example: A→C with AddConnections(B, [A], [C]) gives A→B→C.
        /// </summary>
        private void AddConnections(HeatExchanger heatExchanger,
            IEnumerable<HeatExchanger> previousHes, IEnumerable<HeatExchanger> nextHes)
        {
            if (!Graph.ContainsKey(heatExchanger))
            {
                throw new HeatExchangerException(@"HeatExchangerNotInRecoverySystem");
            }

            ICollection<HeatExchanger> children;

            foreach (var previousHe in previousHes)
            {
                children = Graph[previousHe].Children;
                children.Add(heatExchanger);

                foreach (var nextHe in nextHes)
                {
                    if (heatExchanger == previousHe || heatExchanger == nextHe)
                    {
                        throw new HeatExchangerException(@"HeatExchangerConnectedToItself");
                    }
                    children.Remove(nextHe);
                }
            }

            children = Graph[heatExchanger].Children;
            foreach (var nextHe in nextHes)
            {
                children.Add(nextHe);
            }
        }

        /// <summary>
        /// Each parent drops the exchanger. The parent inherits its children only when the parent
        /// or one of the children shares its purpose. Removing S2 from S1→S2→E gives S1→E, while
        /// removing a root whose parent and children are all of the other purpose leaves no bridge.
        /// The removed exchanger's own child set is emptied last.
        /// </summary>
        private void RemoveConnections(HeatExchanger heatExchanger)
        {
            if (!Graph.ContainsKey(heatExchanger))
            {
                throw new HeatExchangerException(@"HeatExchangerNotInRecoverySystem");
            }

            ICollection<HeatExchanger> children;

            var nextHes = Graph[heatExchanger].Children;
            foreach (var previousHe in FindParents(heatExchanger))
            {
                children = Graph[previousHe].Children;
                children.Remove(heatExchanger);

                if (nextHes.Any(v => v.Purpose == heatExchanger.Purpose)
                    || previousHe.Purpose == heatExchanger.Purpose)
                {
                    foreach (var nextHe in nextHes)
                    {
                        children.Add(nextHe);
                    }
                }
            }
            Graph[heatExchanger].Children.Clear();
        }

        private void RemoveChildren(HeatExchanger heatExchanger, IEnumerable<HeatExchanger> children)
        {
            if (!Graph.ContainsKey(heatExchanger))
            {
                throw new HeatExchangerException(@"HeatExchangerNotInRecoverySystem");
            }

            foreach (var child in children)
            {
                Graph[heatExchanger].Children.Remove(child);
            }
        }

        /// <summary>
        /// Starting from the first exchanger of the other purpose, first-child links are followed
        /// until one of the requested purpose appears. retval holds the last exchanger before that
        /// step, and its children are the roots folded into the equivalent. Example: E with
        /// children S1 and S2 gives the equivalent supply of S1 and S2 combined.
        /// </summary>
        private HeatExchanger GetEquivalent(OperationalPurpose purp)
        {
            HeatExchanger retval = null;
            for (var he = Graph.Where(v => v.Key.Purpose != purp).First().Key; he.Purpose != purp; he = Graph[he].Children.First())
            {
                retval = he;
            }
            return GetEquivalentRecursive(Graph[retval].Children, purp);
        }

        private void RemoveSeriesFromGraph()
        {
            foreach (var root in FindRoots())
            {
                RemoveSeriesFromMember(root, false);
                root.FrameData.IsFrameAutoDepth = true;
            }
        }

        internal void UpdateStatusOnSave()
        {
            DirtyStatus = DirtyStatus.NotDirty;
        }

        /// <summary>
        /// Makes this system the first version of its own lineage, marks it NewRevision and resets
        /// every exchanger, including the equivalents, to version 0.
        /// </summary>
        public void ResetVersion()
        {
            FirstVersionId = Id;
            CreationDate = DateTime.UtcNow;
            DirtyStatus = DirtyStatus.NewRevision;
            foreach (var he in Graph.Keys)
            {
                he.ResetVersion(0, false, false, false, false);
            }
            EquivalentSupply?.ResetVersion(0, false, false, false, false);
            EquivalentExhaust?.ResetVersion(0, false, false, false, false);
        }

        /// <summary>
        /// With one exchanger whose first child has the other purpose, a duplicate of it is the
        /// equivalent. Otherwise the exchangers are folded with ParallelSum, which duplicates the
        /// first one to seed the result. After RemoveSeriesFromGraph every root's children have the
        /// other purpose, so only these two paths run during a solve.
        /// </summary>
        private HeatExchanger GetEquivalentRecursive(IEnumerable<HeatExchanger> hes, OperationalPurpose purp)
        {
            HeatExchanger equivalent = null;
            IEnumerable<HeatExchanger> children;
            var first = Graph[hes.First()].Children.First();
            if (hes.Count() == 1 && first.Purpose != purp)
            {
                return hes.First().Duplicate(0);
            }
            foreach (var he in hes)
            {
                if (first.Purpose == purp)
                {
                    children = Graph[he].Children;
                    equivalent = SeriesSum(he, GetEquivalentRecursive(children, purp));
                }
                equivalent = ParallelSum(equivalent, he);
            }
            return equivalent;
        }

        private HeatExchanger SeriesSum(HeatExchanger first, HeatExchanger second)
        {
            Console.WriteLine(second);
            return first;
        }

        /// <summary>
        /// The first exchanger is duplicated as the accumulator, and the second is added to it. Air
        /// flows add, face area is kept per dimensioning type, inlet air is mixed by mass, and
        /// maximum tube pressure drops add. A null first returns a duplicate of the second, which
        /// seeds the fold in GetEquivalentRecursive.
        /// </summary>
        private HeatExchanger ParallelSum(HeatExchanger first, HeatExchanger second)
        {
            if (first == null)
            {
                return second.Duplicate(0);
            }
            var sum = first.Duplicate(0);

            double inTemp, inRelHum, finnedHeight, overLen, overHeight, totLen;

            // DryAirFlowRateEquivalent
            sum.ThermodynamicData.FinsSide.DryAirFlowRate =
                first.ThermodynamicData.FinsSide.DryAirFlowRate + second.ThermodynamicData.FinsSide.DryAirFlowRate;
            // FinnedHeight/FinnedLength calc
            switch (first.DimensioningType)
            {
                case DimensioningType.FinnedLengthHeight:
                    // Finned face areas add, the wider tube count is kept, and the length is the
                    // area over tubes × pitch. Example: areas 0.5 and 0.3 with 20 tubes at pitch
                    // 0.025 give 0.8 / 0.5 = 1.6.
                    finnedHeight = first.FinnedHeight * first.FinnedLength + second.FinnedHeight * second.FinnedLength;
                    //we assume both heat exchangers have the same tube pitch
                    sum.TubesPerRowCount = Math.Max(first.TubesPerRowCount, second.TubesPerRowCount);
                    totLen = sum.TubesPerRowCount * sum.Geometry.TubePitch;
                    sum.FinnedLength = finnedHeight / totLen;
                    break;
                case DimensioningType.OverallLengthHeight:
                    // Overall areas add, the taller height is kept, and the length is the total
                    // area over that height, so 2 × 1 plus 1 × 0.5 gives height 1 and length 2.5.
                    overLen = first.OverallLength * first.OverallHeight + second.OverallLength * second.OverallHeight;
                    sum.OverallHeight = Math.Max(first.OverallHeight, second.OverallHeight);
                    sum.OverallLength = overLen / sum.OverallHeight;
                    break;
                case DimensioningType.OverallLengthOnly:
                    overHeight = first.OverallLength * first.FinnedHeight + second.OverallLength * second.FinnedHeight;
                    //we assume both heat exchangers have the same tube pitch
                    sum.TubesPerRowCount = Math.Max(first.TubesPerRowCount, second.TubesPerRowCount);
                    totLen = sum.TubesPerRowCount * sum.Geometry.TubePitch;
                    sum.OverallLength = overHeight / totLen;
                    break;
                case DimensioningType.OverallHeightOnly:
                    overLen = first.OverallHeight * first.FinnedLength + second.OverallHeight * second.FinnedLength;
                    sum.OverallHeight = Math.Max(first.OverallHeight, second.OverallHeight);
                    sum.FinnedLength = overLen / sum.OverallHeight;
                    break;
            }
            // TempInEquivalent Calc
            var enthalpy = GetEnthalpy(first.ThermodynamicData.FinsSide, first.ThermodynamicData.FinsSide.InletTemp, first.ThermodynamicData.FinsSide.XIn);
            // Both enthalpies use the first exchanger's fluid description. The mixed temperature
            // and humidity ratio come from mass-weighted averages of enthalpy and humidity ratio,
            // and InletHumidity is then derived through GetGasRofTPX scaled by 100.
            var enthalpyRef = GetEnthalpy(first.ThermodynamicData.FinsSide, second.ThermodynamicData.FinsSide.InletTemp, second.ThermodynamicData.FinsSide.XIn);
            (inTemp, inRelHum) = GetMixingProperties(first.ThermodynamicData.FinsSide, first.ThermodynamicData.FinsSide.DryAirFlowRate, enthalpy, first.ThermodynamicData.FinsSide.XIn,
                                                       second.ThermodynamicData.FinsSide.DryAirFlowRate, enthalpyRef, second.ThermodynamicData.FinsSide.XIn);
            sum.ThermodynamicData.FinsSide.InletTemp = inTemp;
            sum.ThermodynamicData.FinsSide.InletHumidity = Thermodynamics.GetGasRofTPX(sum.ThermodynamicData.FinsSide.Fluid.Id, sum.ThermodynamicData.FinsSide.InletTemp + Constants.KELVIN, first.ThermodynamicData.FinsSide.WorkPressure, inRelHum) * 100;
            sum.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;

            if (CalcGoal == RsCalculationGoal.Rating)
            {
                // In rating mode the equivalent carries the whole system's exhaust-root tube flow.
                // Rows are averaged by air flow and rounded half to even: rows 4 at flow 1 and 6
                // at flow 3 give 22 / 4 = 5.5, which rounds to 6.
                sum.ThermodynamicData.TubesSide.MassFlowRate = TotalFluidMassFlowRate;
                sum.ThermodynamicData.TubesSide.InputUnitFlowRate = TotalFluidFlowRateInputUoM;
                sum.RowsCount = (int)Math.Round((first.RowsCount * first.ThermodynamicData.FinsSide.DryAirFlowRate +
                            second.RowsCount * second.ThermodynamicData.FinsSide.DryAirFlowRate) / sum.ThermodynamicData.FinsSide.DryAirFlowRate);
            }
            // Tubes sum always series sum
            sum.ThermodynamicData.TubesSide.MaxPressureDrop += second.ThermodynamicData.TubesSide.MaxPressureDrop;
            return sum;
        }

        /// <summary>
        /// Converts Celsius to Kelvin for the library call; both calls in ParallelSum use the
        /// default pressure, while GetMixingProperties passes the work pressure.
        /// </summary>
        private double GetEnthalpy(FinsThermodynamicData fspd, double tempInC, double humidityRatio, double pressure = 101.325)
        {
            return Thermodynamics.GetGasHG(fspd.Fluid.Id, tempInC + Constants.KELVIN, pressure, humidityRatio,
                fspd.Fluid.MolarFractionO2, fspd.Fluid.MolarFractionN2,
                fspd.Fluid.MolarFractionCO2, fspd.Fluid.MolarFractionH2O);
        }

        /// <summary>
        /// Mass-weighted mean, for example 2 at 40 and 1 at 10 give 90 / 3 = 30. Zero total flow
        /// divides by zero and yields NaN for equal zero flows; GetMixingAbsoluteHumidity behaves
        /// the same way.
        /// </summary>
        private double GetMixingEnthalpy(double massFlow1, double enthalpy1, double massFlow2, double enthalpy2)
        {
            return (massFlow1 * enthalpy1 + massFlow2 * enthalpy2) / (massFlow1 + massFlow2);
        }

        private double GetMixingAbsoluteHumidity(double massFlow1, double humidity1, double massFlow2, double humidity2)
        {
            return (massFlow1 * humidity1 + massFlow2 * humidity2) / (massFlow1 + massFlow2);
        }

        /// <summary>
        /// Returns the mixed temperature in Celsius and the mixed humidity ratio; the temperature
        /// is found from the mixed enthalpy at the exchanger's work pressure.
        /// </summary>
        private (double InletTemperature, double HumidityRatio) GetMixingProperties(FinsThermodynamicData fspd, double massFlow1, double enthalpy1, double humidity1,
                                                                double massFlow2, double enthalpy2, double humidity2)
        {
            var sumHumidity = GetMixingAbsoluteHumidity(massFlow1, humidity1, massFlow2, humidity2);
            var gasT = Thermodynamics.GetGasTofhPX(
               fspd.Fluid.Id,
               GetMixingEnthalpy(
                   massFlow1, enthalpy1,
                   massFlow2, enthalpy2),
               fspd.WorkPressure,
               sumHumidity,
               fspd.Fluid.MolarFractionO2,
               fspd.Fluid.MolarFractionN2,
               fspd.Fluid.MolarFractionCO2,
               fspd.Fluid.MolarFractionH2O) - Constants.KELVIN;

            return (gasT, sumHumidity);
        }

        /// <summary>
        /// Reserves and returns the lowest positive number missing from the purpose's set. {1, 2,
        /// 4} gives 3; {1, 2, 3} gives 4. Any purpose other than supply or exhaust throws before
        /// anything is reserved.
        /// </summary>
        private int GetNewGraphPosition(HeatExchanger he)
        {
            var counter = 1;
            SortedSet<int> positionCounter;
            if (he.IsSupply)
            {
                positionCounter = supplyPositionCounter;
            }
            else if (he.IsExhaust)
            {
                positionCounter = exhaustPositionCounter;
            }
            else
            {
                throw new ArgumentException("In a Recovery System an HeatExchanger purpose can only be Supply or Exhaust.");
            }
            for (; counter <= positionCounter.Count; counter++)
            {
                if (!positionCounter.Contains(counter))
                {
                    positionCounter.Add(counter);
                    return counter;
                }
            }
            positionCounter.Add(counter);
            return counter;
        }

        /// <summary>
        /// Every member of the chain is given a new RsGraphData with the root's position and
        /// GroupRowsCount, consecutive sub-positions from 1, and its own children. Values such as
        /// SectionsCount that are not passed to this constructor are not carried over.
        /// </summary>
        private void CalculateSubPositions(HeatExchanger he)
        {
            var rootHe = FindRoot(he);
            RsGraphData graphData;
            var subPosition = 1;
            var group = GetSequentialGroup(rootHe);
            foreach (var groudHe in group)
            {
                graphData = Graph[groudHe];
                graphData = new RsGraphData(Graph[rootHe].Position, subPosition++, graphData.Children, groudHe.IsExhaust, Graph[rootHe].GroupRowsCount);
                Graph[groudHe] = graphData;
            }
        }

        /// <summary>
        /// Scans every entry, because parents are not stored. The list is new on each call, which
        /// lets AddSeriesHeatExchangers clear and reuse it.
        /// </summary>
        private ICollection<HeatExchanger> FindParents(HeatExchanger child)
        {
            var p = new List<HeatExchanger>();
            foreach (var kvp in Graph)
            {
                if (kvp.Value.Children.Contains(child))
                {
                    p.Add(kvp.Key);
                }
            }

            return p;
        }
        #endregion

        #endregion
    }
}
