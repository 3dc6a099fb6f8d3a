/*
 * Builds and summarises a heat exchanger's bill of materials: stock items, joints and
 * manufacturing phases, each held in its own observable collection. A BOM can start empty from a
 * data provider, be filled from data-reader rows, or be copied from another instance. Compute
 * clears all three collections and refills them by running the component steps and then the
 * manufacturing steps in a fixed order. Its last step narrows the set of production companies that
 * can build the exchanger. The machine-time properties filter the manufacturing list by stock item
 * type, subtype and phase, and sum MachineTime on each read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {

        #region Properties
        /// <summary>
        /// Uses "is", so subclasses of StockTube count as well; an empty manufacturing list yields
        /// 0. The other type-based totals below work the same way.
        /// </summary>
        public double TubesManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockTube).Sum(v => v.MachineTime);
            }
        }

        public double FinsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockFin).Sum(v => v.MachineTime);
            }
        }

        public double FrameManufacturingMachineTime {
            get {
                // Counts frame metal-sheet entries in every phase, so the bending, punching and
                // cutting totals below are parts of this figure; frame entries in any other phase
                // count only here.
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v => v.MachineTime);
            }
        }

        public double FrameBendingManufacturingMachineTime {
            get {
                // Same filter as the frame total, narrowed to a single phase; the punching and
                // cutting totals follow the same pattern.
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.Bending).Sum(v => v.MachineTime);
            }
        }

        public double FramePunchingManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.Punching).Sum(v => v.MachineTime);
            }
        }

        public double FrameCuttingManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.Cutting).Sum(v => v.MachineTime);
            }
        }

        public double HeadersManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header).Sum(v => v.MachineTime);
            }
        }

        public double ConnectionsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Connection).Sum(v => v.MachineTime);
            }
        }

        public double DropEliminatorManufacturingMachineTime {
            get {
                // Combines two kinds of entry: any StockDropEliminator item, plus metal sheets
                // whose subtype is the eliminator frame.
                return manufacturing.Where(v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)).Sum(v => v.MachineTime);
            }
        }

        public double BendsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockBend).Sum(v => v.MachineTime);
            }
        }

        public double LegsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockLeg).Sum(v => v.MachineTime);
            }
        }

        public double CapillarSocketsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockCapillarSocket).Sum(v => v.MachineTime);
            }
        }

        public double CapillarsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockCapillar).Sum(v => v.MachineTime);
            }
        }

        public double CapsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockCap).Sum(v => v.MachineTime);
            }
        }

        public double ConnectionEndsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockConnectionEnd).Sum(v => v.MachineTime);
            }
        }

        public double DefrostResistorsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockDefrostResistor).Sum(v => v.MachineTime);
            }
        }

        public double DistributorsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockDistributor).Sum(v => v.MachineTime);
            }
        }

        public double VentsManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockVent).Sum(v => v.MachineTime);
            }
        }

        public double GenericsManufacturingMachineTime {
            get {
                // Compares the exact runtime type instead of using "is", so only plain StockItem
                // instances count; every subclass such as StockTube is left out here.
                return manufacturing.Where(v => v.StockItem.GetType() == typeof(StockItem)).Sum(v => v.MachineTime);
            }
        }

        public double DripTrayManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray).Sum(v => v.MachineTime);
            }
        }

        public double IntermediateTraysManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray).Sum(v => v.MachineTime);
            }
        }

        public double CornerStiffenersManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener).Sum(v => v.MachineTime);
            }
        }

        public double CoverPlatesManufacturingMachineTime {
            get {
                // Inner and outer cover plates are summed together; the cover boxes total below
                // likewise merges header and bend cover boxes.
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v => v.MachineTime);
            }
        }

        public double CoverBoxesManufacturingMachineTime {
            get {
                return manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v => v.MachineTime);
            }
        }

        public double TotalHeadersManufacturingMachineTime {
            get {
                // Adds seven category totals, so the manufacturing list is scanned once per
                // category on every read; legs, caps, capillaries, sockets and distributors are
                // grouped with the header time.
                return HeadersManufacturingMachineTime +
                LegsManufacturingMachineTime +
                ConnectionsManufacturingMachineTime +
                CapsManufacturingMachineTime +
                CapillarsManufacturingMachineTime +
                CapillarSocketsManufacturingMachineTime +
                DistributorsManufacturingMachineTime;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Takes the lookup data from the provider and starts with three empty collections;
        /// PicklingCost and SupportedProductionCompanies keep their default values.
        /// </summary>
        public BillOfMaterialsData(IDataProvider dataProvider)
        {
            this.ExtraCosts = dataProvider.ExtraCosts;
            this.GenericItems = dataProvider.GenericItems;
            this.JointTypes = dataProvider.Joints;
            this.Machineries = dataProvider.Machineries;
            this.stockItems = new System.Collections.ObjectModel.ObservableCollection<ItemBillOfMaterials>();
            this.joints = new System.Collections.ObjectModel.ObservableCollection<JointBillOfMaterials>();
            this.manufacturing = new System.Collections.ObjectModel.ObservableCollection<ManufacturingBillOfMaterials>();
        }

        /// <summary>
        /// Chains to the provider constructor first, so the collections exist before any rows are
        /// added. Each reader is read to its end in turn, and every row is converted with the
        /// provider's stock, joint and machinery lookups. heReader is not advanced here; its
        /// current row is read as it stands.
        /// </summary>
        public BillOfMaterialsData(IDataProvider dataProvider, IDataReader heReader, IDataReader itemsReader, IDataReader jointsReader, IDataReader manufReader) : this(dataProvider)
        {
            while (itemsReader.Read())
            {
                stockItems.Add(new ItemBillOfMaterials(itemsReader, dataProvider.StockItems));
            }
            while (jointsReader.Read())
            {
                joints.Add(new JointBillOfMaterials(jointsReader, dataProvider.StockItems, dataProvider.Joints));
            }
            while (manufReader.Read())
            {
                manufacturing.Add(new ManufacturingBillOfMaterials(manufReader, dataProvider.Machineries, dataProvider.StockItems));
            }
            try {
                // An exception while reading or converting this column, such as
                // IndexOutOfRangeException from the IDataReader indexer when the column is absent,
                // falls back to All.
                this.supportedProductionCompanies = Utils.ConvertTo(heReader["SupportedProductionCompanies"], ProductionCompanies.All);
            } catch (Exception) {
                this.supportedProductionCompanies = ProductionCompanies.All;
            }
        }

        /// <summary>
        /// Copy constructor. Creates a copy of the input object with its own item collections.
        /// </summary>
        public BillOfMaterialsData(BillOfMaterialsData other)
        {
            this.GenericItems = other.GenericItems;
            this.JointTypes = other.JointTypes;
            this.Machineries = other.Machineries;
            this.supportedProductionCompanies = other.supportedProductionCompanies;
            this.PicklingCost = other.PicklingCost;

            // New collections are created, so adding or removing entries on the copy does not
            // change the source's lists; the lookup data above is shared by reference.
            this.stockItems = new System.Collections.ObjectModel.ObservableCollection<ItemBillOfMaterials>(other.stockItems);
            this.joints = new System.Collections.ObjectModel.ObservableCollection<JointBillOfMaterials>(other.joints);
            this.manufacturing = new System.Collections.ObjectModel.ObservableCollection<ManufacturingBillOfMaterials>(other.manufacturing);
            this.ExtraCosts = other.ExtraCosts;
        }
        #endregion

        #region Object's methods

        public override string ToString()
        {
            // Joint cost is summed inline from each joint's TotalCost, while stock item,
            // manufacturing and total costs come from properties.
            return string.Format("StockItems: {0}€, Joints: {1}€, Manufacturing: {2}€, Total: {3}€, ProductionCompanies: {4}",
                                  StockItemsCost, joints.Sum(v => v.TotalCost), ManufacturingPhasesCost, TotalCost, SupportedProductionCompanies);
        }

        public override bool Equals(object obj)
        {
            var other = obj as BillOfMaterialsData;
            // The cheap count checks run first. Costs must match within 0.01, then each list is
            // compared as a set, which ignores order and multiplicity. For example, [A, A, B] and
            // [A, B, B] have equal counts and equal sets, so they compare equal when costs also
            // match. Set comparison relies on the element types' Equals and GetHashCode.
            return other != null &&
                   stockItems.Count == other.stockItems.Count &&
                   joints.Count == other.joints.Count &&
                   manufacturing.Count == other.manufacturing.Count &&
                   Utils.AreSimilar(this.TotalCost, other.TotalCost, 0.01M) &&
                   Utils.AreSimilar(this.PicklingCost, other.PicklingCost, 0.01M) &&
                   new System.Collections.Generic.HashSet<ItemBillOfMaterials>(this.StockItems).SetEquals(other.StockItems) &&
                   new System.Collections.Generic.HashSet<JointBillOfMaterials>(this.Joints).SetEquals(other.Joints) &&
                   new System.Collections.Generic.HashSet<ManufacturingBillOfMaterials>(this.Manufacturing).SetEquals(other.Manufacturing);
        }

        public override int GetHashCode()
        {
            // A constant hash keeps Equals and GetHashCode consistent, because equal objects share
            // a hash. Every instance lands in the same bucket of a hash-based collection.
            return 0;
        }

        /// <summary>
        /// Reinitializes the internal state of this object.
        /// </summary>
        public void Clear()
        {
            // Empties the three collections and sets the company flags to no company; PicklingCost
            // and the lookup data are left unchanged.
            stockItems.Clear();
            joints.Clear();
            manufacturing.Clear();
            SupportedProductionCompanies = 0;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// An iterator that yields one row per stock item, each an array of (column type, column
        /// name, value) triples. Enum subtypes are stored as int. Rows are built lazily, so
        /// changing StockItems during enumeration makes the collection enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.IEnumerable<(Type, string, object)[]> StockItemsToKeyValuePairs()
        {
            foreach (ItemBillOfMaterials item in StockItems) {
                yield return new(Type, string, object)[]
                {
                    (typeof(string), "StockCode", item.StockCode),
                    (typeof(int), "ItemSubType", (int)item.ItemSubType),
                    (typeof(int), "Quantity", item.Quantity),
                    (typeof(string), "Description", item.Description),
                    (typeof(decimal), "TotalCost", item.TotalCost),
                    (typeof(double), "TotalGrossWeight", item.TotalGrossWeight),
                    (typeof(double), "Length", item.Length),
                    (typeof(double), "Height", item.Height),
                };
            }
        }

        /// <summary>
        /// Same lazy row shape as the stock items. WpsBps is read through each joint's Joint
        /// reference, and both item subtypes are written as int.
        /// </summary>
        public System.Collections.Generic.IEnumerable<(Type, string, object)[]> JointsToKeyValuePairs()
        {
            foreach (JointBillOfMaterials joint in Joints) {
                yield return new(Type, string, object)[]
                {
                    (typeof(string), "StockCode", joint.StockCode),
                    (typeof(int), "ItemSubType", (int)joint.ItemSubType),
                    (typeof(double), "Quantity", joint.Quantity),
                    (typeof(string), "Description", joint.Description),
                    (typeof(string), "WpsBps", joint.Joint.WpsBps),
                    (typeof(string), "SecondStockCode", joint.SecondStockCode),
                    (typeof(double), "LaborTime", joint.LaborTime),
                    (typeof(int), "SecondItemSubType", (int)joint.SecondItemSubType),
                    (typeof(decimal), "TotalCost", joint.TotalCost)
                };
            }
        }

        public System.Collections.Generic.IEnumerable<(Type, string, object)[]> ManufPhasesToKeyValuePairs()
        {
            foreach (ManufacturingBillOfMaterials mfg in Manufacturing) {

                // MachinerySign is read through each entry's Machinery reference; Phase and
                // ItemSubType are written as int.
                yield return new(Type, string, object)[]
                {
                    (typeof(string), "StockCode", mfg.StockCode),
                    (typeof(string), "MachinerySign", mfg.Machinery.Sign),
                    (typeof(int), "ItemSubType", (int)mfg.ItemSubType),
                    (typeof(int), "Phase", (int)mfg.Phase),
                    (typeof(double), "Quantity", mfg.Quantity),
                    (typeof(string), "Description", mfg.Description),
                    (typeof(decimal), "LaborCost", mfg.LaborCost),
                    (typeof(decimal), "MachineDepreciation", mfg.MachineDepreciation),
                    (typeof(double), "MachineTime", mfg.MachineTime),
                    (typeof(double), "LaborTime", mfg.LaborTime),
                    (typeof(decimal), "TotalCost", mfg.TotalCost),
                };
            }
        }

        /// <summary>
        /// The collections are cleared first, so an unset geometry returns an empty BOM;
        /// SupportedProductionCompanies keeps its previous value in that case. Component steps run
        /// before manufacturing steps. Any failure is rethrown as BillOfMaterialsException with the
        /// original as its inner exception, and the collections keep whatever was added before the
        /// failure.
        /// </summary>
        public void Compute(HeatExchanger he)
        {
            // 1. Clear everything
            stockItems.Clear();
            manufacturing.Clear();
            joints.Clear();

            // Nothing to compute if geometry type is not set.
            if (he.Geometry.Code == GeometryType.NotSet) {
                return;
            }

            // 2. Compute bill of materials
            try {

                // Stock items
                ComputeFinsBOM(he);
                ComputeHeadersPlateBOM(he);
                ComputeBendsPlateBOM(he);
                ComputeTopShoulderBOM(he);
                ComputeBottomShoulderBOM(he);
                ComputeBringBackFinBOM(he);
                ComputeVerticalSupportsBOM(he);
                ComputeHorizontalSupportsBOM(he);
                ComputeIntermediateTraysBOM(he);
                ComputeCoverPlatesBOM(he);
                ComputeTubesBOM(he);
                ComputeBendsBOM(he);
                ComputeLegsBOM(he);
                ComputeHeadersBOM(he);
                ComputeGasCircuitsBOM(he);
                ComputePressureTestBOM(he);
                ComputeDripTrayBOM(he);
                ComputeDropEliminatorBOM(he);
                ComputeCoverBoxesBOM(he);
                ComputeDefrostResistorsBOM(he);
                ComputeMetallicCoatingsBOM(he);
                ComputePolymericCoatingsBOM(he);
                ComputeExtraBOM(he);
                ComputeDOCandNDEBOM(he);
                ComputeFloatingFramePartsBOM(he);

                // Joints
                ComputeCornersStiffenersBOM(he);

                // Pickling
                ComputePicklingBillOfMaterial(he);
                // Fins
                ComputeFinsManufBOM(he);
                ComputeTubesManufBOM(he);
                // Core Assembly
                ComputeCoreAssemblyManufBOM(he);
                ComputeHeadersManufBOM(he);
                ComputePressureTestManufBOM(he);
                ComputeVerticalSupportManufBOM(he);
                ComputeHorizontalSupportManufBOM(he);
                ComputeIntTrayManufBOM(he);
                ComputeOfficesManufBOM(he);
                ComputeDefrostResistorsManufBOM(he);
                ComputeFrameAssemblyMethodsManufBOM(he);
                ComputeCornersStiffenersManufBOM(he);
                // TotalManufacturingTime is read at this moment, after the steps above have run,
                // so moving this call or the general step changes the value passed in.
                ComputeHandlingManufBillOfMaterial(he, TotalManufacturingTime);
                ComputePackingManufBillOfMaterial(he.FinnedDimensions, he.PackingType);
                ComputeGeneralManufBillOfMaterial(TotalManufacturingTime);

                // Runs after every BOM step; it reads BillOfMaterialsComponents and the fin
                // presses to narrow the set of companies.
                ComputeSupportedProductionCompanies(he);
            } catch (Exception e) {
                throw new BillOfMaterialsException("BillOfMaterialError", e);
            }
        }

        private void ComputeSupportedProductionCompanies(HeatExchanger he)
        {
            // Starts from all companies, and each rule can only remove flags by AND-ing a mask.
            ProductionCompanies supportedCompanies = ProductionCompanies.All;
            // Cannot produce outside Germany if Asme Only
            if (he.NormsData.IsAsmeOnly)
                supportedCompanies &= ProductionCompanies.DE;
            // Cannot produce in Italy for PED category III or IV
            switch (he.NormsData.PedClassification.Category) {
            case PedCategory.I:
            case PedCategory.II:
                supportedCompanies &= ProductionCompanies.DE | ProductionCompanies.IT;
                break;
            case PedCategory.III:
            case PedCategory.IV:
                supportedCompanies &= ProductionCompanies.DE;
                break;
            }

            // Every non-fin component must be available at a company for that company to remain;
            // fins are checked separately below, through the fin presses.
            foreach (var item in BillOfMaterialsComponents.Where(v => v.StockItem.StockItemType != StockItemType.Fin)) {
                supportedCompanies &= item.CompanyAvailability;
            }

            if (!he.FinsData.HasBareTubes) {
                // Starts with no company, and each suitable press adds its own. If no press
                // qualifies, the final AND clears every company.
                ProductionCompanies finCompanies = default;
                StockFin fin = he.FinsData.Fin;
                // Only fin presses are kept; presses whose availability includes MT are excluded
                // from the fin check.
                FinPress[] finPresses = Machineries.Values
                    .Where(v => v is FinPress f && !f.Availability.HasFlag(ProductionCompanies.MT))
                    .Cast<FinPress>()
                    .ToArray();
                // Candidate fins are those the geometry offers for this pitch that match the
                // chosen fin's material and, per Utils.AreSimilar with a 0.01 tolerance, its
                // thickness.
                foreach (StockFin item in he.Geometry.GetFinsForFinPitch(he.FinsData.FinPitch).Where(v => v.Material == fin.Material && Utils.AreSimilar(v.Thickness, fin.Thickness, 0.01, true, true))) {
                    foreach (FinPress finPress in finPresses) {
                        var capabilities = finPress.GetCapabilities(he.Geometry, item);
                        // A null result means the press cannot make that fin. The pitch range is
                        // inclusive at both ends: a pitch of 2.1 fits a press rated 1.8 to 2.5,
                        // and that press's companies, such as IT, are added.
                        if (capabilities != null && 
                            capabilities.MinFinPitch <= he.FinsData.FinPitch && 
                            he.FinsData.FinPitch <= capabilities.MaxFinPitch)
                            finCompanies |= finPress.Availability;
                    }
                }
                // Bare-tube exchangers skip this block, so no fin press restriction applies to
                // them.
                supportedCompanies &= finCompanies;
            }

            // Assigned through the property once the whole intersection is done, rather than
            // updating it at each step.
            SupportedProductionCompanies = supportedCompanies;
        }
        #endregion
    }
}
