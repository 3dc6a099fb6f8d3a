/*
 * Holds the bill of materials of one product as three observable lists (stock items, joints and
 * manufacturing phases) and derives every cost, time and weight figure from them on demand. Each
 * total is a LINQ sum over the lists and is recomputed on every read, so figures reflect the
 * current contents without any caching or refresh step. Category costs add an item share, a joint
 * share and a manufacturing share. The item shares pick stock items by the runtime type of their
 * StockItem and by ItemSubType, while the service costs pick manufacturing entries by Phase.
 * Alongside the lists the class exposes read-only lookup tables and a production-company setting
 * stored through the base class's SetField.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuareTro
{
    [Serializable]
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        /// <summary>
        /// The three list references are readonly, so the collections are never replaced and only
        /// their contents change; the public properties hand them out as plain IEnumerable.
        /// </summary>
        private readonly ObservableCollection<ItemBillOfMaterials> stockItems;
        private readonly ObservableCollection<JointBillOfMaterials> joints;
        private readonly ObservableCollection<ManufacturingBillOfMaterials> manufacturing;

        /// <summary>
        /// Backing field for SupportedProductionCompanies; within this code it is written only
        /// through that property's setter.
        /// </summary>
        private ProductionCompanies supportedProductionCompanies;

        #region Public properties

        /// <summary>
        /// True only when all three lists are empty; for example, 0 stock items, 0 joints and 2
        /// phases add up to 2, so the result is false.
        /// </summary>
        public bool IsEmpty => stockItems.Count + joints.Count + manufacturing.Count == 0;

        /// <summary>
        /// Get-only properties, so they can be assigned only during construction; callers get
        /// read-only dictionary views.
        /// </summary>
        public IReadOnlyDictionary<string, BaseMachinery> Machineries { get; }

        public IReadOnlyDictionary<ExtraCostType, ExtraCost> ExtraCosts { get; }

        public IReadOnlyDictionary<string, StockItem> GenericItems { get; }

        public IReadOnlyDictionary<string, Joint> JointTypes { get; }

        public IEnumerable<JointBillOfMaterials> Joints => joints;

        public IEnumerable<ItemBillOfMaterials> StockItems => stockItems;

        public IEnumerable<ManufacturingBillOfMaterials> Manufacturing => manufacturing;

        /// <summary>
        /// Sum over an empty sequence yields 0, so each total is 0 rather than failing when its
        /// list is empty; every read walks the list again.
        /// </summary>
        public decimal StockItemsCost => StockItems.Sum(v => v.TotalCost);

        public decimal JointsCost => Joints.Sum(v => v.TotalCost);

        public decimal ManufacturingPhasesCost => Manufacturing.Sum(v => v.TotalCost);

        /// <summary>
        /// These break manufacturing down by LaborCost and MachineDepreciation; TotalCost below
        /// uses only the three TotalCost sums and does not add these again.
        /// </summary>
        public decimal TotalLaborCost => Manufacturing.Sum(v => v.LaborCost);

        public decimal TotalMachineriesDepreciationCost => Manufacturing.Sum(v => v.MachineDepreciation);

        /// <summary>
        /// Example: items 100, joints 20 and phases 30 give 150.
        /// </summary>
        public decimal TotalCost => StockItemsCost + JointsCost + ManufacturingPhasesCost;

        /// <summary>
        /// Every joint counts here, unlike TotalManufacturingTime, which leaves out one phase.
        /// </summary>
        public double JointsTime => Joints.Sum(v => v.LaborTime);

        /// <summary>
        /// Resting-material phases are skipped; for example, phases with labor times 2.0 and 1.5
        /// plus a resting phase of 12.0 give 3.5.
        /// </summary>
        public double TotalManufacturingTime => Manufacturing.Where(v => v.Phase != ManufacturingPhaseType.RestingMaterial).Sum(v => v.LaborTime);

        /// <summary>
        /// Production company chosen for that condenser. This discriminator different
        /// prices for the same article and discounts depending on the customer.
        /// </summary>
        public ProductionCompanies SupportedProductionCompanies
        {
            get => supportedProductionCompanies;
            // Goes through the base class's SetField instead of assigning the field, so the
            // ObservableObject base handles every change.
            set => SetField(ref supportedProductionCompanies, value);
        }

        /// <summary>
        /// Concat&lt;BaseBillOfMaterials&gt; widens the stock-item sequence to the common base type
        /// so that joints and phases can follow. The result is lazy, reads the lists when
        /// enumerated, and is ordered items, then joints, then phases.
        /// </summary>
        public IEnumerable<BaseBillOfMaterials> BillOfMaterialsComponents => StockItems.Concat<BaseBillOfMaterials>(Joints).Concat(Manufacturing);

        #region Categories

        /// <summary>
        /// Each category cost adds three shares: stock items of that kind, plus the joints and the
        /// manufacturing for it. Example: tube items 500, tube joints 40 and tube manufacturing 60
        /// give a TubesCost of 600.
        /// </summary>
        public decimal TubesCost => TubesItemCost + TubesJointsCost + TubesManufacturingCost;

        public decimal FinsCost => FinsItemCost + FinsJointsCost + FinsManufacturingCost;

        public decimal FrameCost => FrameItemCost + FrameJointsCost + FrameManufacturingCost;

        public decimal HeadersCost => HeadersItemCost + HeadersJointsCost + HeadersManufacturingCost;

        public decimal ConnectionsCost => ConnectionsItemCost + ConnectionsJointsCost + ConnectionsManufacturingCost;

        public decimal DropEliminatorCost => DropEliminatorItemCost + DropEliminatorJointsCost + DropEliminatorManufacturingCost;

        public decimal BendsCost => BendsItemCost + BendsJointsCost + BendsManufacturingCost;

        public decimal LegsCost => LegsItemCost + LegsJointsCost + LegsManufacturingCost;

        public decimal CapillarSocketsCost => CapillarSocketsItemCost + CapillarSocketsJointsCost + CapillarSocketsManufacturingCost;

        public decimal CapillarsCost => CapillarsItemCost + CapillarsJointsCost + CapillarsManufacturingCost;

        public decimal CapsCost => CapsItemCost + CapsJointsCost + CapsManufacturingCost;

        public decimal ConnectionEndsCost => ConnectionEndsItemCost + ConnectionEndsJointsCost + ConnectionEndsManufacturingCost;

        public decimal DefrostResistorsCost => DefrostResistorsItemCost + DefrostResistorsJointsCost + DefrostResistorsManufacturingCost;

        public decimal DistributorsCost => DistributorsItemCost + DistributorsJointsCost + DistributorsManufacturingCost;

        public decimal VentsCost => VentsItemCost + VentsJointsCost + VentsManufacturingCost;

        public decimal GenericsCost => GenericsItemCost + GenericsJointsCost + GenericsManufacturingCost;

        public decimal DripTrayCost => DripTrayItemCost + DripTrayJointsCost + DripTrayManufacturingCost;

        public decimal IntermediateTrayCost => IntermediateTraysItemCost + IntermediateTraysJointsCost + IntermediateTraysManufacturingCost;

        public decimal CornerStiffenersCost => CornerStiffenersItemCost + CornerStiffenersJointsCost + CornerStiffenersManufacturingCost;

        public decimal CoverPlatesCost => CoverPlatesItemCost + CoverPlatesJointsCost + CoverPlatesManufacturingCost;

        public decimal CoverBoxesCost => CoverBoxesItemCost + CoverBoxesJointsCost + CoverBoxesManufacturingCost;

        /// <summary>
        /// This is a work-around, not a definitive solution. Stock items have a product subtype
        /// so that can be used to differentiate them from other stock items. Manufacturing phases
        /// have not multiple types, so the preferred way would be creating new product type and
        /// subtype for those.
        /// </summary>
        #region Employee types

        public decimal InspectionSocketCost => stockItems.Where(v => v.ItemSubType == StockItemSubType.Other_SensorSocket).Sum(v => v.TotalCost);

        /// <summary>
        /// These stock-item costs filter on ItemSubType alone, with no check on the StockItem type,
        /// so any item carrying the subtype counts.
        /// </summary>
        public decimal CustomLabelCost => stockItems.Where(v => v.ItemSubType == StockItemSubType.Other_StainlessSteelLabel).Sum(v => v.TotalCost);

        public decimal PolymericCoatingCost => stockItems.Where(v => v.ItemSubType == StockItemSubType.Other_PolymericCoating).Sum(v => v.TotalCost);

        public decimal MetallicCoatingCost => stockItems.Where(v => v.ItemSubType == StockItemSubType.Other_MetallicCoating).Sum(v => v.TotalCost);

        /// <summary>
        /// Service costs select manufacturing entries by Phase; several entries with the same phase
        /// are summed, and no match gives 0.
        /// </summary>
        public decimal VtCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.VtPresence).Sum(v => v.TotalCost);

        public decimal PtCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.PtPresence).Sum(v => v.TotalCost);

        public decimal RtCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.RtPresence).Sum(v => v.TotalCost);

        public decimal InspectionDaysCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.InspectionTime).Sum(v => v.TotalCost);

        public decimal MaterialsCertificateCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.CertificateMaterials).Sum(v => v.TotalCost);

        public decimal MechanicalCalculationCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.MechanicalCalculation).Sum(v => v.TotalCost);

        public decimal QCPCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.QCP).Sum(v => v.TotalCost);

        public decimal OperatingManualCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.OperatingManual).Sum(v => v.TotalCost);

        public decimal WeldingBookCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.WeldingBook).Sum(v => v.TotalCost);

        public decimal OtherProceduresCost => Manufacturing.Where(v => v.Phase == ManufacturingPhaseType.OtherProceduresPresence).Sum(v => v.TotalCost);
        #endregion

        #endregion
        #region Article kinds

        /// <summary>
        /// The `is` test matches the named type and any subclass of it, and it is false for a null
        /// StockItem.
        /// </summary>
        public decimal TubesItemCost => stockItems.Where(v => v.StockItem is StockTube).Sum(v => v.TotalCost);

        public decimal FinsItemCost => stockItems.Where(v => v.StockItem is StockFin).Sum(v => v.TotalCost);

        /// <summary>
        /// Only metal sheets whose subtype is in FRAME_ITEM_SUB_TYPES count; metal sheets with the
        /// tray, stiffener, cover and eliminator-frame subtypes are summed by their own properties
        /// below.
        /// </summary>
        public decimal FrameItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v => v.TotalCost);

        public decimal HeadersItemCost => stockItems.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header).Sum(v => v.TotalCost);

        public decimal ConnectionsItemCost => stockItems.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Connection).Sum(v => v.TotalCost);

        /// <summary>
        /// Both dedicated drop-eliminator items and metal sheets of the eliminator-frame subtype
        /// land in this one figure.
        /// </summary>
        public decimal DropEliminatorItemCost => stockItems.Where(v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)).Sum(v => v.TotalCost);

        public decimal BendsItemCost => stockItems.Where(v => v.StockItem is StockBend).Sum(v => v.TotalCost);

        public decimal LegsItemCost => stockItems.Where(v => v.StockItem is StockLeg).Sum(v => v.TotalCost);

        public decimal CapillarSocketsItemCost => stockItems.Where(v => v.StockItem is StockCapillarSocket).Sum(v => v.TotalCost);

        public decimal CapillarsItemCost => stockItems.Where(v => v.StockItem is StockCapillar).Sum(v => v.TotalCost);

        public decimal CapsItemCost => stockItems.Where(v => v.StockItem is StockCap).Sum(v => v.TotalCost);

        public decimal ConnectionEndsItemCost => stockItems.Where(v => v.StockItem is StockConnectionEnd).Sum(v => v.TotalCost);

        public decimal DefrostResistorsItemCost => stockItems.Where(v => v.StockItem is StockDefrostResistor).Sum(v => v.TotalCost);

        public decimal DistributorsItemCost => stockItems.Where(v => v.StockItem is StockDistributor).Sum(v => v.TotalCost);

        public decimal VentsItemCost => stockItems.Where(v => v.StockItem is StockVent).Sum(v => v.TotalCost);

        /// <summary>
        /// Uses an exact type comparison instead of `is`, so only items whose StockItem is a plain
        /// StockItem count; any subclass such as StockTube is left out.
        /// </summary>
        public decimal GenericsItemCost => stockItems.Where(v => v.StockItem.GetType() == typeof(StockItem)).Sum(v => v.TotalCost);

        public decimal DripTrayItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray).Sum(v => v.TotalCost);

        public decimal IntermediateTraysItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray).Sum(v => v.TotalCost);

        public decimal CornerStiffenersItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener).Sum(v => v.TotalCost);

        /// <summary>
        /// Inner and outer cover plates are summed together; the next property joins the two
        /// cover-box subtypes in the same way.
        /// </summary>
        public decimal CoverPlatesItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v => v.TotalCost);

        public decimal CoverBoxesItemCost => stockItems.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v => v.TotalCost);

        public decimal FillerMetalItemCost => stockItems.Where(v => v.StockItem is StockFillerMetal).Sum(v => v.TotalCost);

        /// <summary>
        /// Covers item costs only, with no joints or manufacturing, summed across six pipe-side
        /// kinds. Example: headers 80, connections 30, caps 10, capillars 5, sockets 3 and
        /// distributors 12 give 140.
        /// </summary>
        public decimal TotalHeadersItemCost => HeadersItemCost + ConnectionsItemCost + CapsItemCost + CapillarsItemCost + CapillarSocketsItemCost + DistributorsItemCost;

        #endregion

        /// <summary>
        /// A double sum of TotalGrossWeight over the same tube items that TubesItemCost selects.
        /// </summary>
        public double TubesItemWeight => stockItems.Where(v => v.StockItem is StockTube).Sum(v => v.TotalGrossWeight);
        #endregion
    }
}
