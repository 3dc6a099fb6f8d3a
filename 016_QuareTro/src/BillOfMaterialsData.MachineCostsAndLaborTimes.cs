/*
 * Computes machine-depreciation costs and labor times for each component group of the bill of
 * materials. Each property filters the shared manufacturing collection by the stock item's runtime
 * type, its ItemSubType and, for frame work, its manufacturing Phase. It then sums
 * MachineDepreciation as decimal or LaborTime as double. Every property is expression-bodied, so
 * each read re-runs its query over the current rows, nothing is cached and no call order is
 * needed. An empty or unmatched collection yields zero. The two header totals add seven of the
 * group properties, so editing a group filter also changes those totals.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace QuareTro
{
    public sealed partial class BillOfMaterialsData : ObservableObject
    {
        /// <summary>
        /// Restricts to frame metal-sheet rows in the punching phase. A row whose subtype is in
        /// FRAME_ITEM_SUB_TYPES but whose Phase is any other value is not counted here.
        /// </summary>
        public decimal FramePunchingManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
            && v.Phase == AlvaNix.ManufacturingPhaseType.Frame_Punching
        ).Sum(v => v.MachineDepreciation);
        /// <summary>
        /// Same frame filter as punching, narrowed to the cutting phase instead.
        /// </summary>
        public decimal FrameCuttingManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
            && v.Phase == AlvaNix.ManufacturingPhaseType.Frame_Cutting
        ).Sum(v => v.MachineDepreciation);

        /// <summary>
        /// Pipes are split by subtype: header pipes are summed here and connection pipes in the
        /// next property. A pipe with any other subtype falls into neither sum.
        /// </summary>
        public decimal HeadersManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header
        ).Sum(v => v.MachineDepreciation);
        public decimal ConnectionsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Connection
        ).Sum(v => v.MachineDepreciation);

        /// <summary>
        /// Combines two kinds of row: every drop-eliminator item regardless of subtype, plus metal
        /// sheets marked as eliminator frames. Example: depreciations of 3.5 on a drop eliminator
        /// row and 1.25 on an eliminator-frame sheet give 4.75.
        /// </summary>
        public decimal DropEliminatorManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)
        ).Sum(v => v.MachineDepreciation);
        /// <summary>
        /// This group and the type-only groups after it filter on type alone. `is` also matches
        /// rows whose stock item is a subclass of the named type, and the subtype is ignored.
        /// </summary>
        public decimal BendsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockBend
        ).Sum(v => v.MachineDepreciation);
        public decimal LegsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockLeg
        ).Sum(v => v.MachineDepreciation);
        public decimal CapillarSocketsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockCapillarSocket
        ).Sum(v => v.MachineDepreciation);
        public decimal CapillarsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockCapillar
        ).Sum(v => v.MachineDepreciation);
        public decimal CapsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockCap
        ).Sum(v => v.MachineDepreciation);
        public decimal ConnectionEndsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockConnectionEnd
        ).Sum(v => v.MachineDepreciation);
        public decimal DefrostResistorsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockDefrostResistor
        ).Sum(v => v.MachineDepreciation);
        public decimal DistributorsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockDistributor
        ).Sum(v => v.MachineDepreciation);
        public decimal VentsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockVent
        ).Sum(v => v.MachineDepreciation);
        /// <summary>
        /// Uses exact type equality rather than `is`, so only rows whose stock item is the plain
        /// StockItem type count and every subclass is excluded. Unlike the `is` tests, which are
        /// false for a null StockItem, GetType() throws on a null StockItem.
        /// </summary>
        public decimal GenericsManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem.GetType() == typeof(StockItem)
        ).Sum(v => v.MachineDepreciation);
        /// <summary>
        /// Metal-sheet trays are split by subtype: bottom trays are summed here and intermediate
        /// trays in the next property.
        /// </summary>
        public decimal DripTrayManufacturingMachineCost => manufacturing.Where(
            v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray
        ).Sum(v => v.MachineDepreciation);

        public decimal IntermediateTraysManufacturingMachineCost => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray)
            .Sum(v => v.MachineDepreciation);

        public decimal CornerStiffenersManufacturingMachineCost => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener)
            .Sum(v => v.MachineDepreciation);

        /// <summary>
        /// Inner and outer cover plates are pooled into one figure. The cover-box property below
        /// pools headers and bends boxes in the same way.
        /// </summary>
        public decimal CoverPlatesManufacturingMachineCost => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate))
            .Sum(v => v.MachineDepreciation);

        public decimal CoverBoxesManufacturingMachineCost => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox))
            .Sum(v => v.MachineDepreciation);

        /// <summary>
        /// Adds headers, legs, connections, caps, capillars, capillar sockets and distributors.
        /// Bends, vents, connection ends and defrost resistors are not part of this total. Each
        /// term runs its own query, so one read makes seven passes over the collection.
        /// </summary>
        public decimal TotalHeadersManufacturingMachineCost => HeadersManufacturingMachineCost + LegsManufacturingMachineCost + ConnectionsManufacturingMachineCost + CapsManufacturingMachineCost + CapillarsManufacturingMachineCost + CapillarSocketsManufacturingMachineCost + DistributorsManufacturingMachineCost;

        /// <summary>
        /// The labor-time properties use the same filters as the machine costs but sum LaborTime as
        /// double. They cannot be added to the decimal costs without an explicit conversion.
        /// </summary>
        public double TubesManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockTube
        ).Sum(v => v.LaborTime);
        public double FinsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockFin
        ).Sum(v => v.LaborTime);
        /// <summary>
        /// Takes frame sheets in every phase. Example: rows of bending 2.0, punching 1.5, cutting
        /// 0.5 and one row in another phase at 1.0 give 5.0 here. The three phase-specific
        /// properties below add up to only 4.0.
        /// </summary>
        public double FrameManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
        ).Sum(v => v.LaborTime);
        /// <summary>
        /// Same frame filter narrowed to the bending phase. The two properties that follow do the
        /// same for punching and cutting.
        /// </summary>
        public double FrameBendingManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
            && v.Phase == AlvaNix.ManufacturingPhaseType.Frame_Bending
        ).Sum(v => v.LaborTime);
        public double FramePunchingManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
            && v.Phase == AlvaNix.ManufacturingPhaseType.Frame_Punching
        ).Sum(v => v.LaborTime);
        public double FrameCuttingManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockMetalSheet
            && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)
            && v.Phase == AlvaNix.ManufacturingPhaseType.Frame_Cutting
        ).Sum(v => v.LaborTime);
        public double HeadersManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header
        ).Sum(v => v.LaborTime);
        public double ConnectionsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Connection
        ).Sum(v => v.LaborTime);
        /// <summary>
        /// Same two-part filter as the drop-eliminator machine cost: every drop-eliminator item
        /// plus eliminator-frame metal sheets.
        /// </summary>
        public double DropEliminatorManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)
        ).Sum(v => v.LaborTime);
        public double BendsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockBend
        ).Sum(v => v.LaborTime);
        public double LegsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockLeg
        ).Sum(v => v.LaborTime);
        public double CapillarSocketsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockCapillarSocket
        ).Sum(v => v.LaborTime);
        public double CapillarsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockCapillar
        ).Sum(v => v.LaborTime);
        public double CapsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockCap
        ).Sum(v => v.LaborTime);
        public double ConnectionEndsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockConnectionEnd
        ).Sum(v => v.LaborTime);
        public double DefrostResistorsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockDefrostResistor
        ).Sum(v => v.LaborTime);
        public double DistributorsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockDistributor
        ).Sum(v => v.LaborTime);
        public double VentsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockVent
        ).Sum(v => v.LaborTime);
        /// <summary>
        /// Exact-type test as for the generic machine cost, so subclasses of StockItem are excluded
        /// here too.
        /// </summary>
        public double GenericsManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem.GetType() == typeof(StockItem)
        ).Sum(v => v.LaborTime);
        public double DripTrayManufacturingLaborTime => manufacturing.Where(
            v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray
        ).Sum(v => v.LaborTime);
        public double IntermediateTraysManufacturingLaborTime => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray)
            .Sum(v => v.LaborTime);
        public double CornerStiffenersManufacturingLaborTime => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener)
            .Sum(v => v.LaborTime);
        /// <summary>
        /// Pools inner and outer cover plates, matching the cover-plate machine-cost filter.
        /// </summary>
        public double CoverPlatesManufacturingLaborTime => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate))
            .Sum(v => v.LaborTime);

        public double CoverBoxesManufacturingLaborTime => manufacturing
            .Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox))
            .Sum(v => v.LaborTime);

        /// <summary>
        /// Lists the same seven groups as TotalHeadersManufacturingMachineCost, so the time and
        /// cost totals describe the same parts. Adding a group to one total without the other makes
        /// them cover different parts.
        /// </summary>
        public double TotalHeadersManufacturingLaborTime => HeadersManufacturingLaborTime + LegsManufacturingLaborTime + ConnectionsManufacturingLaborTime + CapsManufacturingLaborTime + CapillarsManufacturingLaborTime + CapillarSocketsManufacturingLaborTime + DistributorsManufacturingLaborTime;
    }
}
