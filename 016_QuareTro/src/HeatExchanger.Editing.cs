/*
 * Builds a new heat exchanger with defaults, edits its inlet headers, outlet headers and gas
 * circuits, and manages its validation, revision and copy state. The private constructor fills
 * each section from the project, the customer and the type and geometry tables, so the object is
 * complete before any editing call. New headers and gas circuits copy the last entry of their kind
 * when one exists, and every add or remove raises a change notification for bindings.
 * CheckIfModified compares against an earlier revision in stages and records the outcome in
 * DirtyStatus. Clone, CloneAndReassignToProject, CloneForRecoverySystem and Split produce copies
 * through CreateWorkingCopy.
 */
using AlvaNix;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// Only reachable from inside the class; the order of assignments matters, because
        /// NormsData, Geometry and Type must exist before the fins, tubes, frame,
        /// operating-condition and thermodynamic sections that read them.
        /// </summary>
        private HeatExchanger(ProjectData project, IDataProvider dataProvider, HeatExchangerCode type)
        {
            this.dataProvider = dataProvider;
            Project = project;
            RecoverySystemId = Guid.Empty;
            OverallDimensions = new Dimension(0, 0, 0);
            FinnedDimensions = new Dimension(0, 0, 0);
            HeadersData = new ObservableCollection<HeaderData>();
            GasCircuitsData = new ObservableCollection<GasCircuitData>();
            AdditionalWorkingPoints = new ObservableCollection<WorkingPoint>();
            Metadata = new JObject();
            Id = Guid.NewGuid();
            Creator = project.CurrentUser.ToString();
            SoftwareName = project.CurrentUser.SoftwareName;
            SoftwareVersion = project.CurrentUser.SoftwareVersion;
            // A new exchanger starts its own revision chain, so its first-version id equals its
            // own id; CheckIfModified refuses to compare exchangers whose FirstVersionId differs.
            FirstVersionId = Id;
            Status = ProjectStatus.None;
            DirtyStatus = DirtyStatus.NotChecked;
            VersionNumber = 0;
            MaxVersionNumber = 0;
            BatchCount = 1;
            CoilSectionsCount = 1;
            CoilSectionId = 0;
            // Geometry is taken from the Geometries table before FinsData, TubesData and
            // FrameData, which use its default fin, tube and frame sheet.
            Geometry = Geometries[(GeometryType)1];
            // A type code missing from the Types table stops construction with a
            // HeatExchangerException instead of leaving Type unset.
            if (!Types.TryGetValue(type, out var heType))
                throw new HeatExchangerException("InvalidHeatExchangerType");
            Type = heType;
            WorkingPosition = WorkingPosition.UNDEFINED;
            PolymericCoating = Coating.NONE;
            MetallicCoating = Coating.NONE;
            PolymericCoatedParts = CoatingApplicability.NONE;
            MetallicCoatedParts = CoatingApplicability.NONE;
            // Packing defaults to the customer's packing, and the delivery date below defaults to
            // the project's default date.
            PackingType = Project.Customer.Packing;
            CircuitData = new CircuitData();
            CreationDate = DateTime.UtcNow;
            FirstVersionCreationDate = CreationDate;
            DeliveryDate = project.DefaultDeliveryDate;
            StackedSectionsCount = 1;
            RowsCount = 0;
            TubesPerRowCount = 0;
            CircuitsCount = 0;
            UseTubeAsHeader = false;
            Reference = string.Empty;
            Description = string.Empty;
            CustomerNotes = string.Empty;
            Sign = string.Empty;
            // Defaults for the type's default internal fluid supply the minimum and maximum
            // temperatures, the maximum allowed pressure and the test pressure passed to
            // OperatingConditions.
            var he = Type.DefaultsForInternalFluid[Type.DefaultIntFluid];
            // The flag is false only for price-list projects and true for every other project
            // type.
            var tradeMinCalcPressure = ProjectType != ProjectType.PriceList;
            // Norms start undefined apart from the governing law; the fin and frame materials
            // below pick the first norm compatible with these, and FirstOrDefault gives the
            // default value when none is compatible.
            NormsData = new NormsData(GoverningLaws.PED, PedCategory.Undefined, DesignCode.NONE, PedApplication.A, false);
            OperatingConditions = new OperatingConditions(he.MinTemp, he.MaxTemp, he.MaxAllowedPressure, he.TestPressure, tradeMinCalcPressure, TestingMethod.Water);
            FinsData = new FinsData(Geometry.DefaultFin, Geometry.DefaultFin.MinPitch, Geometry.DefaultFin.GetCompatibleNorms(NormsData).FirstOrDefault());
            TubesData = new TubesData(NormsData, Geometry, Project.CreationDate);
            FrameData = new FrameData(Geometry.DefaultTube.DefaultFrameMetalSheet, Geometry.DefaultTube.DefaultFrameMetalSheet.GetCompatibleNorms(NormsData).FirstOrDefault());
            DefrostResistorsData = new DefrostResistorsData();
            DropEliminatorData = new DropEliminatorData();
            BillOfMaterialsData = new BillOfMaterialsData(this.dataProvider);
            ThermodynamicData = new ThermodynamicData(Type, Type.DefaultExtFluid);
            // Origin certification is switched on exactly when the customer's IsCEE flag is false.
            ExtraData = new ExtraData(this.dataProvider.ExtraCosts) { HasOriginCertification = !Project.Customer.IsCEE };

            // The fins side solves for temperature, while the tubes side is given its inlet and
            // outlet temperatures, with fixed starting values for pressure, evaporating
            // temperature, superheating and subcooling.
            ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Temperature;
            ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            ThermodynamicData.TubesSide.SecondInputType = InputType.OutletTemp;
            ThermodynamicData.TubesSide.PressureAtFluidInlet = 3;
            ThermodynamicData.TubesSide.EvaporatingTemperature = 6;
            ThermodynamicData.TubesSide.Superheating = 5;
            ThermodynamicData.TubesSide.Subcooling = 5;
            // Metadata starts with an empty highlight object, a zero minimum fin pitch and empty
            // arrays of value triples for the depth series.
            Metadata.HighlightedValues = new JObject();
            Metadata.MinFinPitch = 0d;
            Metadata.TemperaturesOnDepthValues = JToken.FromObject(new (double, double, double)[0]);
            Metadata.CapacityOnDepthValues = JToken.FromObject(new (double, double, double)[0]);
        }
        #region Public methods
        /// <summary>
        /// Adds an inlet header and sizes its connection; the new inlet copies the last inlet when
        /// there is one, otherwise it is built from the type, norms, operating conditions, circuit
        /// count and finned dimensions, with the inlet flag set to true.
        /// </summary>
        public HeaderData AddInlet()
        {
            var lastInlet = InletsData.LastOrDefault();
            var inlet = lastInlet != null ? new HeaderData(lastInlet, TubesData) : new HeaderData(Type, NormsData, OperatingConditions, TubesData, CircuitsCount, true, FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount, Project.CreationDate);
            // The inlet is added before sizing, so InletsData and the largest-diameter lookup
            // below already include it.
            HeadersData.Add(inlet);

            double plateFolderLength = FrameData.HeadersPlateFolderLength;
            double bottomFolderLength = FrameData.BottomFolderLength;
            // Takes the largest outer diameter among the inlets rather than a sum; for inlets of
            // 42 and 54 the value is 54.
            double totalInletsSize = InletsCount == 0 ? 0 : InletsData.Max(v => v.Header.OD);
            bool hasCoverPlate = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;
            // The connection length depends on the frame folders, the cover plate, the header
            // orientation, the cover box and the drip tray, so changing any of these later does
            // not update lengths already set here.
            inlet.ConnectionData.Length = HeaderRules.GetConnectionLength(QuoteM, FinnedLength, totalInletsSize, inlet.Header.OD, plateFolderLength, bottomFolderLength, inlet.IsInlet, hasCoverPlate, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);

            // Update bindings.
            Notify(nameof(InletsCount));
            return inlet;
        }
        /// <summary>
        /// Mirrors AddInlet for outlets, passing false as the inlet flag when no earlier outlet
        /// exists to copy.
        /// </summary>
        public HeaderData AddOutlet()
        {
            var lastOutlet = OutletsData.LastOrDefault();
            var outlet = lastOutlet != null ? new HeaderData(lastOutlet, TubesData) : new HeaderData(Type, NormsData, OperatingConditions, TubesData, CircuitsCount, false, FinnedDimensions, WorkingPosition.HeadersOrientation, StackedSectionsCount, Project.CreationDate);
            HeadersData.Add(outlet);

            double plateFolderLength = FrameData.HeadersPlateFolderLength;
            double bottomFolderLength = FrameData.BottomFolderLength;
            // The size passed to the length rule is the largest inlet diameter, as in AddInlet,
            // together with the outlet's own diameter.
            double totalInletsSize = InletsCount == 0 ? 0 : InletsData.Max(v => v.Header.OD);
            bool hasCoverPlate = FrameData.HasInletSideCoverPlate || FrameData.HasOutletSideCoverPlate;
            outlet.ConnectionData.Length = HeaderRules.GetConnectionLength(QuoteM, FinnedLength, totalInletsSize, outlet.Header.OD, plateFolderLength, bottomFolderLength, outlet.IsInlet, hasCoverPlate, WorkingPosition.HeadersOrientation, FrameData.CoverBoxType, FrameData.DripTrayType);

            // Update bindings.
            Notify(nameof(OutletsCount));
            return outlet;
        }
        /// <summary>
        /// The first gas circuit is built from norms, operating conditions and tubes with the fixed
        /// value 750; later ones copy the last gas circuit with the current tubes data.
        /// </summary>
        public GasCircuitData AddGasCircuit()
        {
            var gasCircuit = GasCircuitsCount == 0
                ? new GasCircuitData(NormsData, OperatingConditions, TubesData, 750, Project.CreationDate)
                : new GasCircuitData(GasCircuitsData.Last(), TubesData);
            GasCircuitsData.Add(gasCircuit);

            // Update bindings.
            Notify(nameof(GasCircuitsCount));
            return gasCircuit;
        }
        /// <summary>
        /// Removes a given header after checking it is an inlet; removing a header that is not in
        /// the list changes nothing but still notifies.
        /// </summary>
        public void RemoveInlet(HeaderData inlet)
        {
            if (!inlet.IsInlet) throw new InvalidOperationException("Selected header is not an inlet.");
            HeadersData.Remove(inlet);

            // Update bindings.
            Notify(nameof(InletsCount));
        }
        /// <summary>
        /// The index counts inlets only, skipping outlets in the shared HeadersData list; for
        /// headers [inlet, outlet, inlet], index 1 removes position 2. An index past the last inlet
        /// removes nothing.
        /// </summary>
        public void RemoveInletAt(int inletIndex)
        {
            int currInletIndex = 0;
            for (int i = 0; i < HeadersData.Count; i++)
            {
                if (HeadersData[i].IsInlet)
                {
                    if (currInletIndex == inletIndex)
                    {
                        HeadersData.RemoveAt(i);
                        break;
                    }
                    else currInletIndex++;
                }
            }

            // Update bindings.
            Notify(nameof(InletsCount));
        }
        /// <summary>
        /// Same as RemoveInlet, but throws when the header is an inlet.
        /// </summary>
        public void RemoveOutlet(HeaderData outlet)
        {
            if (outlet.IsInlet) throw new InvalidOperationException("Selected header is not an outlet.");
            HeadersData.Remove(outlet);

            // Update bindings.
            Notify(nameof(OutletsCount));
        }
        /// <summary>
        /// The index counts outlets only; for headers [inlet, outlet, inlet, outlet], index 1
        /// removes position 3.
        /// </summary>
        public void RemoveOutletAt(int outletIndex)
        {
            int currOutletIndex = 0;
            for (int i = 0; i < HeadersData.Count; i++)
            {
                if (!HeadersData[i].IsInlet)
                {
                    if (currOutletIndex == outletIndex)
                    {
                        HeadersData.RemoveAt(i);
                        break;
                    }
                    else currOutletIndex++;
                }
            }

            // Update bindings.
            Notify(nameof(OutletsCount));
        }
        public void RemoveGasCircuit(GasCircuitData gasCircuit)
        {
            GasCircuitsData.Remove(gasCircuit);

            // Update bindings.
            Notify(nameof(GasCircuitsData));
        }
        /// <summary>
        /// Unlike the header methods, an index out of range throws from RemoveAt.
        /// </summary>
        public void RemoveGasCircuitAt(int gasCircuitIndex)
        {
            GasCircuitsData.RemoveAt(gasCircuitIndex);

            // Update bindings.
            Notify(nameof(GasCircuitsData));
        }
        /// <summary>
        /// Keeps CircuitsCount equal to the total circuit count of the chosen combination.
        /// </summary>
        public void SetCircuit(CircuitCombination circuit)
        {
            CircuitData.SetCircuit(circuit);
            CircuitsCount = circuit.TotalCircuitsCount;
        }
        /// <summary>
        /// IsValidated and IsInvalid are always set as opposites; the sign is computed only when
        /// validation succeeds, and outcomes collects the messages either way.
        /// </summary>
        public bool Validate(ICollection<ValidationOutcome> outcomes, Func<string>? heIdentifierGetter = null)
        {
            IsValidated = Validator.Validate(this, outcomes, heIdentifierGetter);
            IsInvalid = !IsValidated;
            if (IsValidated)
            {
                ComputeSign();
                ComputeSign();
            }
            return IsValidated;
        }
        public void Unlock() => IsLocked = false;
        public void UnlockPrice() => IsPriceLocked = false;
        /// <summary>
        /// Clears what depends on a completed validation: bill of materials, sign, validated and
        /// uploaded flags, and the calculation status.
        /// </summary>
        public void Invalidate()
        {
            BillOfMaterialsData.Clear();
            Sign = string.Empty;
            IsValidated = false;
            IsUploaded = false;
            CalculationStatus = CalculationStatus.NotRunning;
        }
        public bool ValidateWorkingPoints(ICollection<ValidationOutcome> outcomes, Func<string>? heIdentifierGetter = null) => Validator.ValidateWorkingPoints(this, outcomes, heIdentifierGetter);
        /// <summary>
        /// Returns true when this exchanger differs from an earlier revision of the same chain; a
        /// null original counts as a new revision.
        /// </summary>
        public bool CheckIfModified(HeatExchanger? original)
        {
            if (original == null)
            {
                DirtyStatus = DirtyStatus.NewRevision;
                return true;
            }
            if (FirstVersionId != original.FirstVersionId) throw new ArgumentException("The specified Heat Exchanger is not a revision of the current one.");
            // Full equality ends the check early as not dirty.
            if (Equals(original))
            {
                DirtyStatus = DirtyStatus.NotDirty;
                return false;
            }
            // Differences in this first group (costs within a 0.01 tolerance via Utils.AreSimilar,
            // geometry, type, counts, the data sections, and thermodynamics together with a deep
            // JSON comparison of Metadata) require a new revision.
            bool isDirty = BatchCount != original.BatchCount ||
                OrderLineId != original.OrderLineId ||
                !Utils.AreSimilar(Cost, original.Cost, 0.01m) ||
                !Utils.AreSimilar(ExtraCost, original.ExtraCost, 0.01m) ||
                !Geometry.Equals(original.Geometry) ||
                !Type.Equals(original.Type) ||
                !WorkingPosition.Equals(original.WorkingPosition) ||
                !PolymericCoating.Equals(original.PolymericCoating) ||
                !MetallicCoating.Equals(original.MetallicCoating) ||
                !PolymericCoatedParts.Equals(original.PolymericCoatedParts) ||
                !MetallicCoatedParts.Equals(original.MetallicCoatedParts) ||
                !PackingType.Equals(original.PackingType) ||
                Project != original.Project ||
                ProjectType != original.ProjectType ||
                Purpose != original.Purpose ||
                StackedSectionsCount != original.StackedSectionsCount ||
                RowsCount != original.RowsCount ||
                TubesPerRowCount != original.TubesPerRowCount ||
                CircuitsCount != original.CircuitsCount ||
                HeadersData.Count != original.HeadersData.Count ||
                GasCircuitsCount != original.GasCircuitsCount ||
                UseTubeAsHeader != original.UseTubeAsHeader ||
                DimensioningType != original.DimensioningType ||
                PicklingType != original.PicklingType ||
                !CircuitData.Equals(original.CircuitData) ||
                !FinnedDimensions.Equals(original.FinnedDimensions) ||
                !OverallDimensions.Equals(original.OverallDimensions) ||
                !NormsData.Equals(original.NormsData) ||
                !OperatingConditions.Equals(original.OperatingConditions) ||
                !FinsData.Equals(original.FinsData) ||
                !TubesData.Equals(original.TubesData) ||
                !FrameData.Equals(original.FrameData) ||
                !DefrostResistorsData.Equals(original.DefrostResistorsData) ||
                !DropEliminatorData.Equals(original.DropEliminatorData) ||
                !ExtraData.CheckIfSameRevision(original.ExtraData) ||
                !BillOfMaterialsData.Equals(original.BillOfMaterialsData) ||
                !(ThermodynamicData.Equals(original.ThermodynamicData) && Newtonsoft.Json.Linq.JToken.DeepEquals(Metadata, original.Metadata));
            if (isDirty)
            {
                DirtyStatus = DirtyStatus.NewRevision;
                return true;
            }

            // Safe to index the original here, because equal header counts were checked above;
            // headers are compared pairwise by position, so the same headers in a different order
            // count as changed.
            for (int i = 0; i < HeadersData.Count; i++) if (!HeadersData[i].Equals(original.HeadersData[i]))
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    return true;
                }
            // Gas circuits are compared by position as well, after their counts were found equal
            // above.
            for (int i = 0; i < GasCircuitsCount; i++) if (!GasCircuitsData[i].Equals(original.GasCircuitsData[i]))
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    return true;
                }
            // This second group covers descriptive, status, packing and manual-selection fields,
            // plus the working-point count; a difference here is marked NotDirtyRevision instead
            // of NewRevision, yet the method still returns true.
            isDirty = SoftwareName != original.SoftwareName ||
                SoftwareVersion != original.SoftwareVersion ||
                Description != original.Description ||
                CustomerNotes != original.CustomerNotes ||
                Reference != original.Reference ||
                DeliveryDate != original.DeliveryDate ||
                CoilSectionsCount != original.CoilSectionsCount ||
                CoilSectionId != original.CoilSectionId ||
                Status != original.Status ||
                IsManualHeadersSelection != original.IsManualHeadersSelection ||
                IsManualGasCircuitsCount != original.IsManualGasCircuitsCount ||
                IsManualCircuitsCount != original.IsManualCircuitsCount ||
                IsSinglePacking != original.IsSinglePacking ||
                PackingGroup != original.PackingGroup ||
                ExtraData.HasDrawing2D != original.ExtraData.HasDrawing2D ||
                AdditionalWorkingPoints.Count != original.AdditionalWorkingPoints.Count;
            if (!isDirty)
            {
                // Working points are compared pairwise only when their counts match, which the
                // group above ensures when isDirty is false.
                for (int i = 0; i < AdditionalWorkingPoints.Count; i++) if (!AdditionalWorkingPoints[i].Equals(original.AdditionalWorkingPoints[i]))
                    {
                        isDirty = true;
                        break;
                    }
            }
            DirtyStatus = isDirty ? DirtyStatus.NotDirtyRevision : DirtyStatus.NotDirty;
            return isDirty;
        }
        /// <summary>
        /// Copies the exchanger into another project with no recovery system id; an explicit
        /// override wins, a Recovery project type becomes ThermCalc, and any other type is kept.
        /// </summary>
        public HeatExchanger CloneAndReassignToProject(ProjectData newProject, 
            ProjectType projectTypeOverrride = ProjectType.None)
        {
            ProjectType newType;
            if (projectTypeOverrride != ProjectType.None) newType = projectTypeOverrride;
            else if (ProjectType == ProjectType.Recovery) newType = ProjectType.ThermCalc;
            else newType = ProjectType;
            var cloneHE = CreateWorkingCopy(default, newProject, newType, Purpose);
            // The backing field is written directly when the copy has no delivery date, using the
            // new project's default.
            if (!cloneHE.DeliveryDate.HasValue) cloneHE.deliveryDate = newProject.DefaultDeliveryDate;
            cloneHE.ResetVersion(0, false, false, false, true);
            return cloneHE;
        }
        /// <summary>
        /// Keeps the recovery system id, project, project type and purpose of this exchanger.
        /// </summary>
        public HeatExchanger Clone() => CreateWorkingCopy(RecoverySystemId, Project, ProjectType, Purpose);
        /// <summary>
        /// Splits a multi-section coil into one exchanger per section, with this instance reused as
        /// section 1; with one section or fewer it returns only itself, unchanged.
        /// </summary>
        public HeatExchanger[] Split(int[] sectionsWithConnEnds)
        {
            if (CoilSectionsCount <= 1) return new[] { this };
            var connEnds = new HashSet<int>(sectionsWithConnEnds);
            var heSections = new HeatExchanger[CoilSectionsCount];
            var count = CoilSectionsCount;
            var tubesPerRow = TubesPerRowCount;
            var circuits = CircuitsCount;
            var height = OverallHeight;
            // Totals are captured before any section is changed, since this instance is itself
            // edited in the loop below.
            var costPerSection = TotalCost / count;
            heSections[0] = this;
            for (int i = 1; i < heSections.Length; i++)
            {
                // Clones are taken from this exchanger before its counts are divided, so each
                // clone starts from the full-size values; the outcomes list of each validation is
                // discarded.
                heSections[i] = Clone();
                heSections[i].Validate(new List<ValidationOutcome>());
            }
            // Integer division; the first section takes the remainder, so for 25 tubes per row and
            // 3 sections, sections 2 and 3 get 8 each and section 1 gets 25 - 16 = 9.
            var tubesPerRowSection = tubesPerRow / count;
            var circuitsSection = circuits / count;
            for (int i = 0; i < heSections.Length; i++)
            {
                var he = heSections[i];
                he.IsUploaded = false;
                he.DirtyStatus = DirtyStatus.NewRevision;
                if (i > 0)
                {
                    // Each later section becomes a new revision chain of its own, with an order
                    // line id offset by its position.
                    he.OrderLineId += i;
                    he.FirstVersionId = he.Id;
                    he.VersionNumber = 0;
                    he.MaxVersionNumber = 0;
                    he.CreationDate = DateTime.UtcNow;
                    he.TubesPerRowCount = tubesPerRowSection;
                    he.CircuitsCount = circuitsSection;
                }
                else
                {
                    he.TubesPerRowCount = tubesPerRow - tubesPerRowSection * (count - 1);
                    he.CircuitsCount = circuits - circuitsSection * (count - 1);
                }
                // Height and header lengths are divided evenly and rounded to whole units, so for
                // example 1000 over 3 sections gives 333 each.
                he.OverallHeight = Math.Round(height / count, MidpointRounding.AwayFromZero);
                he.CoilSectionId = i + 1;
                he.ExtraCost = 0;
                // Appends the section number and total to the reference, giving for example " -
                // [2/3]".
                he.Reference += $" - [{he.CoilSectionId}/{count}]";
                foreach (var header in he.HeadersData)
                {
                    // Connection ends, coupling ends, counter flanges and their norms are kept
                    // only on sections whose 1-based id appears in sectionsWithConnEnds.
                    if (!connEnds.Contains(he.CoilSectionId))
                    {
                        header.ConnectionData.ConnectionEnd = default;
                        header.ConnectionData.CouplingConnectionEnd = default;
                        header.ConnectionData.CounterFlange = null;
                        header.ConnectionData.ConnectionEndNorm = null;
                    }
                    header.Length = Math.Round(header.Length / count, MidpointRounding.AwayFromZero);
                }
                he.ComputeWeight();
                he.ComputeCost();
                he.ComputeSign();
                // ExtraCost was zeroed before recomputing, then set to the rounded gap between the
                // equal share of the original total cost and the section's new total.
                he.ExtraCost = Math.Round(costPerSection - he.TotalCost, MidpointRounding.AwayFromZero);
            }
            return heSections;
        }
        #endregion
        #region Internal methods
        /// <summary>
        /// Keeps this exchanger's project type and purpose but links the copy to the given recovery
        /// system and project.
        /// </summary>
        internal HeatExchanger CloneForRecoverySystem(Guid recoverySystemId, ProjectData project) => CreateWorkingCopy(recoverySystemId, project, ProjectType, Purpose);
        #endregion
    }
}
