/*
 * Works out per-category totals for a bill of materials: gross weights from stockItems, joint
 * costs from joints and manufacturing costs from manufacturing. Each property filters one of those
 * collections by the runtime type of the entry's StockItem and, for metal sheets and pipes, also
 * by ItemSubType, then sums one field. Every value except PicklingCost is recomputed on each read,
 * so it always reflects the current contents of the collections. A category with no matching
 * entries sums to zero.
 */
using System;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        #region Properties

        /// <summary>
        /// The is check also matches subclasses, so any type derived from StockFin is counted here
        /// as a fin.
        /// </summary>
        public double FinsItemWeight => stockItems.Where(v=>v.StockItem is StockFin).Sum(v=>v.TotalGrossWeight);
        /// <summary>
        /// Only metal sheets whose ItemSubType is in FRAME_ITEM_SUB_TYPES count as frame. Other
        /// sheet sub-types are picked up by the specific tray, stiffener, cover and eliminator
        /// properties below.
        /// </summary>
        public double FrameItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v=>v.TotalGrossWeight);
        public double HeadersItemWeight => stockItems.Where(v=>v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header).Sum(v=>v.TotalGrossWeight);
        public double ConnectionsItemWeight => stockItems.Where(v=>v.StockItem is StockPipe && v.ItemSubType==StockItemSubType.Pipe_Connection).Sum(v=>v.TotalGrossWeight);
        /// <summary>
        /// Joins two kinds of entry into one category: eliminator items of any sub-type, plus metal
        /// sheets of the eliminator-frame sub-type. For example, a 12.5 kg eliminator and a 3 kg
        /// sheet frame give 15.5.
        /// </summary>
        public double DropEliminatorItemWeight => stockItems.Where(
                v => v.StockItem is StockDropEliminator
                    || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)
            )
            .Sum(v => v.TotalGrossWeight);
        public double BendsItemWeight => stockItems.Where(v=>v.StockItem is StockBend).Sum(v=>v.TotalGrossWeight);
        public double LegsItemWeight => stockItems.Where(v=>v.StockItem is StockLeg).Sum(v=>v.TotalGrossWeight);
        public double CapillarSocketsItemWeight => stockItems.Where(v=>v.StockItem is StockCapillarSocket).Sum(v=>v.TotalGrossWeight);
        public double CapillarsItemWeight => stockItems.Where(v=>v.StockItem is StockCapillar).Sum(v=>v.TotalGrossWeight);
        public double CapsItemWeight => stockItems.Where(v=>v.StockItem is StockCap).Sum(v=>v.TotalGrossWeight);
        public double ConnectionEndsItemWeight => stockItems.Where(v=>v.StockItem is StockConnectionEnd).Sum(v=>v.TotalGrossWeight);
        public double DefrostResistorsItemWeight => stockItems.Where(v=>v.StockItem is StockDefrostResistor).Sum(v=>v.TotalGrossWeight);
        public double DistributorsItemWeight => stockItems.Where(v=>v.StockItem is StockDistributor).Sum(v=>v.TotalGrossWeight);
        public double VentsItemWeight => stockItems.Where(v=>v.StockItem is StockVent).Sum(v=>v.TotalGrossWeight);
        /// <summary>
        /// Uses exact type equality rather than is, so only plain StockItem instances count and
        /// subclasses such as StockFin are excluded. GetType throws on a null StockItem, whereas
        /// the is checks in the other properties just yield false.
        /// </summary>
        public double GenericsItemWeight => stockItems.Where(v=>v.StockItem.GetType() == typeof(StockItem)).Sum(v=>v.TotalGrossWeight);
        public double DripTrayItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_BottomTray).Sum(v=>v.TotalGrossWeight);
        public double IntermediateTraysItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_IntermediateTray).Sum(v=>v.TotalGrossWeight);
        public double CornerStiffenersItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_CornerStiffener).Sum(v=>v.TotalGrossWeight);
        /// <summary>
        /// Inner and outer cover plates are summed together. Likewise, headers and bends cover
        /// boxes are combined on the next line.
        /// </summary>
        public double CoverPlatesItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && (v.ItemSubType ==StockItemSubType.MetalSheet_InnerCoverPlate ||v.ItemSubType==StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v=>v.TotalGrossWeight);
        public double CoverBoxesItemWeight => stockItems.Where(v=>v.StockItem is StockMetalSheet && (v.ItemSubType ==StockItemSubType.MetalSheet_HeadersCoverBox ||v.ItemSubType==StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v=>v.TotalGrossWeight);
        public double FillerMetalItemWeight => stockItems.Where(v=>v.StockItem is StockFillerMetal).Sum(v=>v.TotalGrossWeight);

        /// <summary>
        /// Groups the header assembly as the sum of six categories; connection ends, vents and the
        /// rest are not part of it. For example, 10 + 4 + 1 + 0.5 + 0.2 + 2 gives 17.7.
        /// </summary>
        public double TotalHeadersItemWeight => HeadersItemWeight + ConnectionsItemWeight + CapsItemWeight + CapillarsItemWeight + CapillarSocketsItemWeight+DistributorsItemWeight;

        /// <summary>
        /// Joint costs apply the same type and sub-type filters as the weights above, but to the
        /// joints collection, and sum TotalCost as decimal.
        /// </summary>
        public decimal TubesJointsCost => joints.Where(v=>v.StockItem is StockTube).Sum(v=>v.TotalCost);
        public decimal FinsJointsCost => joints.Where(v=>v.StockItem is StockFin).Sum(v=>v.TotalCost);
        public decimal FrameJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v=>v.TotalCost);
        public decimal HeadersJointsCost => joints.Where(v=>v.StockItem is StockPipe && v.ItemSubType==StockItemSubType.Pipe_Header).Sum(v=>v.TotalCost);
        public decimal ConnectionsJointsCost => joints.Where(v=>v.StockItem is StockPipe && v.ItemSubType==StockItemSubType.Pipe_Connection).Sum(v=>v.TotalCost);
        public decimal DropEliminatorJointsCost =>
            joints.Where(
                    v => v.StockItem is StockDropEliminator
                         || (v.StockItem is StockMetalSheet &&
                             v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)
                )
                .Sum(v => v.TotalCost);
        public decimal BendsJointsCost => joints.Where(v=>v.StockItem is StockBend).Sum(v=>v.TotalCost);
        public decimal LegsJointsCost => joints.Where(v=>v.StockItem is StockLeg).Sum(v=>v.TotalCost);
        public decimal CapillarSocketsJointsCost => joints.Where(v=>v.StockItem is StockCapillarSocket).Sum(v=>v.TotalCost);
        public decimal CapillarsJointsCost => joints.Where(v=>v.StockItem is StockCapillar).Sum(v=>v.TotalCost);
        public decimal CapsJointsCost => joints.Where(v=>v.StockItem is StockCap).Sum(v=>v.TotalCost);
        public decimal ConnectionEndsJointsCost => joints.Where(v=>v.StockItem is StockConnectionEnd).Sum(v=>v.TotalCost);
        public decimal DefrostResistorsJointsCost => joints.Where(v=>v.StockItem is StockDefrostResistor).Sum(v=>v.TotalCost);
        public decimal DistributorsJointsCost => joints.Where(v=>v.StockItem is StockDistributor).Sum(v=>v.TotalCost);
        public decimal VentsJointsCost => joints.Where(v=>v.StockItem is StockVent).Sum(v=>v.TotalCost);
        /// <summary>
        /// The exact-type rule from GenericsItemWeight applies here too, so joints on derived stock
        /// types never count as generic.
        /// </summary>
        public decimal GenericsJointsCost => joints.Where(v=>v.StockItem.GetType() == typeof(StockItem)).Sum(v=>v.TotalCost);
        public decimal DripTrayJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_BottomTray).Sum(v=>v.TotalCost);
        public decimal IntermediateTraysJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_IntermediateTray).Sum(v=>v.TotalCost);
        public decimal CornerStiffenersJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && v.ItemSubType==StockItemSubType.MetalSheet_CornerStiffener).Sum(v=>v.TotalCost);
        public decimal CoverPlatesJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && (v.ItemSubType ==StockItemSubType.MetalSheet_InnerCoverPlate ||v.ItemSubType==StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v=>v.TotalCost);
        public decimal CoverBoxesJointsCost => joints.Where(v=>v.StockItem is StockMetalSheet && (v.ItemSubType ==StockItemSubType.MetalSheet_HeadersCoverBox ||v.ItemSubType==StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v=>v.TotalCost);

        /// <summary>
        /// Unlike every other value here, this one is stored rather than derived, and it can be set
        /// only from inside the assembly.
        /// </summary>
        public decimal PicklingCost { get; internal set; }

        public decimal TubesManufacturingCost => manufacturing.Where(v=>v.StockItem is StockTube).Sum(v=>v.TotalCost);
        public decimal FinsManufacturingCost => manufacturing.Where(v=>v.StockItem is StockFin).Sum(v=>v.TotalCost);
        /// <summary>
        /// Covers frame sheet entries in every manufacturing phase. The next three properties split
        /// this by bending, punching and cutting, so entries in any other phase appear only in this
        /// total. For example, bending 40, punching 25 and cutting 15 alongside a 15 from another
        /// phase give a total of 95, not 80.
        /// </summary>
        public decimal FrameManufacturingCost => manufacturing.Where(v=>v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v=>v.TotalCost);
        public decimal FrameBendingManufacturingCost => manufacturing.Where(v=>v.StockItem is StockMetalSheet  && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.MetalSheet_Bending).Sum(v=>v.TotalCost);
        public decimal FramePunchingManufacturingCost => manufacturing.Where(v=>v.StockItem is StockMetalSheet  && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.MetalSheet_Punching).Sum(v=>v.TotalCost);
        public decimal FrameCuttingManufacturingCost => manufacturing.Where(v=>v.StockItem is StockMetalSheet  && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.MetalSheet_Cutting).Sum(v=>v.TotalCost);
        /// <summary>
        /// Header and connection manufacturing costs are told apart only by the pipe's ItemSubType,
        /// the same split used by the header and connection weights and joint costs.
        /// </summary>
        public decimal HeadersManufacturingCost => manufacturing.Where(v=>v.StockItem is StockPipe && v.ItemSubType==StockItemSubType.Pipe_Header).Sum(v=>v.TotalCost);
        public decimal ConnectionsManufacturingCost => manufacturing.Where(v=>v.StockItem is StockPipe && v.ItemSubType==StockItemSubType.Pipe_Connection).Sum(v=>v.TotalCost);

        #endregion
    }
}
