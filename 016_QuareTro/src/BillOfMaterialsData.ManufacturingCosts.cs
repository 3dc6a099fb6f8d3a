/*
 * Breaks the manufacturing rows of a bill of materials into read-only cost totals per component
 * group. Each total is computed on every read by filtering the shared manufacturing collection and
 * summing one money field. There are three families: TotalCost, LaborCost and MachineDepreciation.
 * They repeat the same filters, so a group's labor and total figures come from the same rows. Rows
 * are chosen by the runtime type of their stock item, sometimes narrowed by item subtype or
 * manufacturing phase. An empty collection, or a group with no matching rows, yields zero, since a
 * decimal Sum over nothing is zero.
 */
using AlvaNix;
using System;
using System.Linq;

namespace QuareTro
{
	public sealed partial class BillOfMaterialsData : ObservableObject
	{
		/// <summary>
		/// Drop eliminator cost joins two kinds of rows: dedicated drop eliminator items, and metal
		/// sheet rows whose subtype is the eliminator frame. Those sheet rows are counted here
		/// rather than in the tray, plate or box groups below.
		/// </summary>
		public decimal DropEliminatorManufacturingCost => manufacturing.Where(v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)).Sum(v => v.TotalCost);

		/// <summary>
		/// The is tests match a stock item type and any type derived from it, so a derived item
		/// also lands in its base type's group.
		/// </summary>
		public decimal BendsManufacturingCost => manufacturing.Where(v => v.StockItem is StockBend).Sum(v => v.TotalCost);

		public decimal LegsManufacturingCost => manufacturing.Where(v => v.StockItem is StockLeg).Sum(v => v.TotalCost);

		public decimal CapillarSocketsManufacturingCost => manufacturing.Where(v => v.StockItem is StockCapillarSocket).Sum(v => v.TotalCost);

		public decimal CapillarsManufacturingCost => manufacturing.Where(v => v.StockItem is StockCapillar).Sum(v => v.TotalCost);

		public decimal CapsManufacturingCost => manufacturing.Where(v => v.StockItem is StockCap).Sum(v => v.TotalCost);

		public decimal ConnectionEndsManufacturingCost => manufacturing.Where(v => v.StockItem is StockConnectionEnd).Sum(v => v.TotalCost);

		public decimal DefrostResistorsManufacturingCost => manufacturing.Where(v => v.StockItem is StockDefrostResistor).Sum(v => v.TotalCost);

		public decimal DistributorsManufacturingCost => manufacturing.Where(v => v.StockItem is StockDistributor).Sum(v => v.TotalCost);

		public decimal VentsManufacturingCost => manufacturing.Where(v => v.StockItem is StockVent).Sum(v => v.TotalCost);

		/// <summary>
		/// The exact type comparison keeps only rows whose stock item is the plain base type. Any
		/// derived item, such as a tube or a bend, is left out, so this generic figure does not
		/// overlap the typed groups.
		/// </summary>
		public decimal GenericsManufacturingCost => manufacturing.Where(v => v.StockItem.GetType() == typeof(StockItem)).Sum(v => v.TotalCost);

		public decimal DripTrayManufacturingCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray).Sum(v => v.TotalCost);

		public decimal IntermediateTraysManufacturingCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray).Sum(v => v.TotalCost);

		public decimal CornerStiffenersManufacturingCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener).Sum(v => v.TotalCost);

		/// <summary>
		/// Cover plates add the inner and outer plate subtypes together. The two tests are joined
		/// by or, so a row with either subtype counts once.
		/// </summary>
		public decimal CoverPlatesManufacturingCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v => v.TotalCost);

		public decimal CoverBoxesManufacturingCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v => v.TotalCost);

		/// <summary>
		/// The header assembly total adds seven group sums. For example, headers 100, legs 20, caps
		/// 5 and the rest zero gives 125. Connection ends, bends, vents and defrost resistors are
		/// not part of it.
		/// </summary>
		public decimal TotalHeadersManufacturingCost => HeadersManufacturingCost + LegsManufacturingCost + ConnectionsManufacturingCost + CapsManufacturingCost + CapillarsManufacturingCost + CapillarSocketsManufacturingCost + DistributorsManufacturingCost;

		/// <summary>
		/// The labor family uses the same filters as the total cost properties above but sums only
		/// each row's labor share.
		/// </summary>
		public decimal TubesManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockTube).Sum(v => v.LaborCost);

		public decimal FinsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockFin).Sum(v => v.LaborCost);

		/// <summary>
		/// Frame rows are metal sheets whose subtype is in the frame subtype set. The
		/// phase-specific properties below narrow this same selection to one phase each, so each of
		/// them is a part of this figure.
		/// </summary>
		public decimal FrameManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v => v.LaborCost);

		/// <summary>
		/// Frame rows in a phase other than bending, punching or cutting still count toward the
		/// whole frame labor above, but toward none of the three phase figures.
		/// </summary>
		public decimal FrameBendingManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.FrameBending).Sum(v => v.LaborCost);

		public decimal FramePunchingManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.FramePunching).Sum(v => v.LaborCost);

		public decimal FrameCuttingManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.FrameCutting).Sum(v => v.LaborCost);

		public decimal HeadersManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Header).Sum(v => v.LaborCost);

		public decimal ConnectionsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockPipe && v.ItemSubType == StockItemSubType.Pipe_Connection).Sum(v => v.LaborCost);

		public decimal DropEliminatorManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockDropEliminator || (v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_EliminatorFrame)).Sum(v => v.LaborCost);

		public decimal BendsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockBend).Sum(v => v.LaborCost);

		public decimal LegsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockLeg).Sum(v => v.LaborCost);

		public decimal CapillarSocketsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockCapillarSocket).Sum(v => v.LaborCost);

		public decimal CapillarsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockCapillar).Sum(v => v.LaborCost);

		public decimal CapsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockCap).Sum(v => v.LaborCost);

		public decimal ConnectionEndsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockConnectionEnd).Sum(v => v.LaborCost);

		public decimal DefrostResistorsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockDefrostResistor).Sum(v => v.LaborCost);

		public decimal DistributorsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockDistributor).Sum(v => v.LaborCost);

		public decimal VentsManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockVent).Sum(v => v.LaborCost);

		public decimal GenericsManufacturingLaborCost => manufacturing.Where(v => v.StockItem.GetType() == typeof(StockItem)).Sum(v => v.LaborCost);

		public decimal DripTrayManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_BottomTray).Sum(v => v.LaborCost);

		public decimal IntermediateTraysManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_IntermediateTray).Sum(v => v.LaborCost);

		public decimal CornerStiffenersManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && v.ItemSubType == StockItemSubType.MetalSheet_CornerStiffener).Sum(v => v.LaborCost);

		public decimal CoverPlatesManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_InnerCoverPlate || v.ItemSubType == StockItemSubType.MetalSheet_OuterCoverPlate)).Sum(v => v.LaborCost);

		public decimal CoverBoxesManufacturingLaborCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && (v.ItemSubType == StockItemSubType.MetalSheet_HeadersCoverBox || v.ItemSubType == StockItemSubType.MetalSheet_BendsCoverBox)).Sum(v => v.LaborCost);

		/// <summary>
		/// Mirrors the header total above with labor figures, drawn from the same seven groups.
		/// </summary>
		public decimal TotalHeadersManufacturingLaborCost => HeadersManufacturingLaborCost + LegsManufacturingLaborCost + ConnectionsManufacturingLaborCost + CapsManufacturingLaborCost + CapillarsManufacturingLaborCost + CapillarSocketsManufacturingLaborCost + DistributorsManufacturingLaborCost;

		/// <summary>
		/// The machine family sums each row's depreciation share instead of a cost. Only tube, fin
		/// and frame groups have a machine figure here.
		/// </summary>
		public decimal TubesManufacturingMachineCost => manufacturing.Where(v => v.StockItem is StockTube).Sum(v => v.MachineDepreciation);

		public decimal FinsManufacturingMachineCost => manufacturing.Where(v => v.StockItem is StockFin).Sum(v => v.MachineDepreciation);

		public decimal FrameManufacturingMachineCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType)).Sum(v => v.MachineDepreciation);

		/// <summary>
		/// Bending-phase machine depreciation is a subset of the frame machine figure above and
		/// uses the same subtype and phase test as the bending labor property.
		/// </summary>
		public decimal FrameBendingManufacturingMachineCost => manufacturing.Where(v => v.StockItem is StockMetalSheet && FRAME_ITEM_SUB_TYPES.Contains(v.ItemSubType) && v.Phase == ManufacturingPhaseType.FrameBending).Sum(v => v.MachineDepreciation);
	}
}
