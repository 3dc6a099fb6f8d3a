/*
 * Sizes a wooden packing (pallet, crate or box) around a set of items, then builds its component
 * list, weight and cost. Compute runs the whole pipeline in order. Reset clears every derived
 * value and each item's WidthIndex and HeightIndex. Validate checks the item mix. Organize groups
 * items into side-by-side columns of stacked items, kept in packingMap. PackingRules turns that
 * map into internal and external dimensions. Finally a method chosen by PackingCode lays out each
 * face through TryComputeFace and ComputeSimpleFace. A failed Compute leaves the object reset with
 * IsComputed false, and errors are appended as ValidationOutcome entries to the caller's
 * collection.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using AlvaNix;

namespace QuareTro;

/// <summary>
/// Mutable packing result tied to one PackingType. Its public derived values describe the last
/// successful Compute. After any failure they are all back at their Reset defaults.
/// </summary>
[Serializable]
public sealed class Package
{
    /// <summary>
    /// Owned list of the items. The constructor copies the caller's sequence with ToList, so
    /// membership changes only through TryAdd and Remove. The ItemToPack objects themselves are
    /// shared references, and Reset and Organize write their WidthIndex and HeightIndex.
    /// </summary>
    private readonly List<ItemToPack> items;
    /// <summary>
    /// Columns built by Organize, one inner array per side-by-side position. After
    /// CompareBottomToTop sorting, index 0 of each inner array is the bottom item. Reset sets it to
    /// empty.
    /// </summary>
    private ImmutableArray<ImmutableArray<ItemToPack>> packingMap;
    public PackingType PackingType { get; }
    /// <summary>
    /// Each read copies the list into a new array and wraps it without a second copy, so the caller
    /// gets a snapshot that later TryAdd or Remove calls do not change.
    /// </summary>
    public ImmutableArray<ItemToPack> Items => ImmutableCollectionsMarshal.AsImmutableArray(this.items.ToArray());
    public int ItemsCount => this.items.Count;
    /// <summary>
    /// Number of columns. This is 0 whenever packingMap is empty, which is the case after Reset or
    /// a failed Compute.
    /// </summary>
    public int SideBySideItems => this.packingMap.Length;
    /// <summary>
    /// Height in items of the tallest column. Because Enumerable.Max throws
    /// InvalidOperationException on an empty sequence, reading this while packingMap is empty
    /// throws.
    /// </summary>
    public int MaxStackedItems => this.packingMap.Max((ImmutableArray<ItemToPack> v) => v.Length);

    /// <summary>
    /// Members of each face. Pallets fill only BottomComponents. Crates and boxes fill bottom, top,
    /// front, back, left and right. The Free packing code leaves all of them empty.
    /// </summary>
    public ImmutableArray<PackingComponent> BottomComponents { get; private set; }
    public ImmutableArray<PackingComponent> TopComponents { get; private set; }
    public ImmutableArray<PackingComponent> FrontComponents { get; private set; }
    public ImmutableArray<PackingComponent> BackComponents { get; private set; }
    public ImmutableArray<PackingComponent> LeftComponents { get; private set; }
    public ImmutableArray<PackingComponent> RightComponents { get; private set; }
    public ImmutableArray<PackingComponent> MiscComponents { get; private set; }

    /// <summary>
    /// Set to true only as the last step of a successful Compute. TryAdd and Remove clear it first,
    /// so with autoCompute false it stays false while the other values still describe the previous
    /// layout.
    /// </summary>
    public bool IsComputed { get; private set; } // Indicates whether the package has been computed

    /// <summary>
    /// Dimensions come from PackingRules, called with the longest item, the tallest column, the
    /// summed column widths and the packing code. Bottom, top and side faces are then laid out from
    /// the external values.
    /// </summary>
    public double InternalLength { get; private set; }
    public double InternalHeight { get; private set; }
    public double InternalWidth { get; private set; }
    public double ExternalLength { get; private set; }
    public double ExternalHeight { get; private set; }
    public double ExternalWidth { get; private set; }
    /// <summary>
    /// Spacing from PackingRules. It depends only on whether any item has up connections and
    /// whether any column holds more than one item.
    /// </summary>
    public double StackedItemsSpacing { get; private set; }
    public double ItemsWeight { get; private set; }
    public double TotalWeight { get; private set; }
    public double ComponentsWeight { get; private set; }
    public decimal Cost { get; private set; }
    public int SlatsCount { get; private set; }
    public int SkidsCount { get; private set; }
    public int ShimsCount { get; private set; }
    /// <summary>
    /// Per-face layout results from TryComputeFace or ComputeSimpleFace. For each face: slat pitch,
    /// gap between cross members, overhang along the member length, and overhang across it. Faces a
    /// packing type does not build stay 0.
    /// </summary>
    public double BottomSlatsPitch { get; private set; }
    public double BottomSkidsGap { get; private set; }
    public double BottomLongitudinalOverhang { get; private set; }
    public double BottomLatitudinalOverhang { get; private set; }
    public double TopSlatsPitch { get; private set; }
    public double TopSlatsGap { get; private set; }
    public double TopLongitudinalOverhang { get; private set; }
    public double TopLatitudinalOverhang { get; private set; }
    public double FrontSlatsPitch { get; private set; }
    public double FrontSlatsGap { get; private set; }
    public double FrontLongitudinalOverhang { get; private set; }
    public double FrontLatitudinalOverhang { get; private set; }
    public double BackSlatsPitch { get; private set; }
    public double BackSlatsGap { get; private set; }
    public double BackLongitudinalOverhang { get; private set; }
    public double BackLatitudinalOverhang { get; private set; }
    public double LeftSlatsPitch { get; private set; }
    public double LeftSlatsGap { get; private set; }
    public double LeftLongitudinalOverhang { get; private set; }
    public double LeftLatitudinalOverhang { get; private set; }
    public double RightSlatsPitch { get; private set; }
    public double RightSlatsGap { get; private set; }
    public double RightLongitudinalOverhang { get; private set; }
    public double RightLatitudinalOverhang { get; private set; }
    /// <summary>
    /// Derived layout values set at the end of each face method. Each is a face pitch, gap or
    /// overhang, sometimes offset by the 100 mm member width or by 25.
    /// </summary>
    public double QuoteN { get; private set; }
    public double QuoteM { get; private set; }
    public double QuoteP { get; private set; }
    public double QuoteX { get; private set; }
    public double QuoteY { get; private set; }
    public double QuoteZ { get; private set; }

    /// <summary>
    /// Reset is required here and not only for zeroing. A default ImmutableArray cannot be
    /// enumerated, so without it GetComponents and the Concat chain would throw on a fresh package.
    /// The package starts uncomputed even when items are supplied.
    /// </summary>
    public Package(IEnumerable<ItemToPack> items, PackingType packingType)
    {
        this.items = items.ToList();
        this.PackingType = packingType;
        this.Reset();
    }

    /// <summary>
    /// Starts with no items; items are added later through TryAdd.
    /// </summary>
    public Package(PackingType packingType) : this(Array.Empty<ItemToPack>(), packingType) { }

    /// <summary>
    /// Appends the item and, when autoCompute is true, recomputes the whole package. On failure the
    /// item is taken off again and the previous layout is rebuilt. Returns true when the item stays
    /// in. With autoCompute false it always returns true and leaves IsComputed false, so the caller
    /// must call Compute later.
    /// </summary>
    public bool TryAdd(ItemToPack item, ICollection<ValidationOutcome> outcomes, bool autoCompute = true)
    {
        // Reset the package before adding a new item
        this.IsComputed = false;

        // Add the item to the package
        this.items.Add(item);

        // If autoCompute is false, return true without computing the package
        if (!autoCompute)
        {
            // No check runs on this path, so an item that cannot be packed is still accepted here.
            return true;
        }

        // Try to compute the package with the new item
        if (this.Compute(outcomes))
        {
            // The new item fits, and the package now reflects the full item list.
            return true;
        }

        // If the computation fails, remove the last added item
        this.items.RemoveAt(this.items.Count - 1);

        // If there are remaining items, compute the package with them
        if (this.items.Count > 0)
        {
            // Recompute the remaining items with a throwaway outcome list. This restores their
            // layout without adding their messages to the caller's collection, which keeps only
            // the reasons the new item was refused.
            this.Compute(new List<ValidationOutcome>());
        }
        else
        {
            // Compute on an empty list would report ErrorNoItems, so an empty package is just
            // reset instead.
            this.Reset();
        }

        // Item rejected; the item list is back to its state before the call.
        return false;
    }

    /// <summary>
    /// Removes the first item equal to the given one and, when autoCompute is true, recomputes with
    /// the items left. The return value only says whether something was removed. Recompute errors
    /// go to a discarded list, so a failed recompute shows only as IsComputed false.
    /// </summary>
    public bool Remove(ItemToPack item, bool autoCompute = true)
    {
        // Reset the package before removing the item
        this.IsComputed = false;

        // Remove the item
        var removed = this.items.Remove(item);

        // If autoCompute is false, return without computing the package
        if (!autoCompute)
        {
            // Nothing is recomputed, so the old derived values stay while IsComputed is false.
            return removed;
        }

        // A recompute runs even when nothing was removed.
        if (this.items.Count > 0)
        {
            // A recompute that fails here leaves the package reset, and its outcomes are dropped.
            this.Compute(new List<ValidationOutcome>());
        }
        else
        {
            // Reset avoids the ErrorNoItems outcome that Compute gives for an empty list.
            this.Reset();
        }

        return removed;
    }

    /// <summary>
    /// Full pipeline: reset, validate, organize into columns, size through PackingRules, lay out
    /// faces for the packing code, then total the components. Returns false and leaves the package
    /// reset on any failure, with the reasons appended to outcomes. The steps must stay in this
    /// order because GetMaxHeight and GetTotalWidth read the packingMap that Organize writes.
    /// </summary>
    public bool Compute(ICollection<ValidationOutcome> outcomes)
    {
        // Reset the package before computing
        this.Reset();

        // Validate
        if (!this.Validate(outcomes))
        {
            // Reset already ran and Validate sets nothing, so there is nothing to undo.
            return false;
        }

        // Organize items into side-by-side columns of stacked items
        if (!this.Organize(outcomes))
        {
            // Organize stores packingMap even when it reports errors, so the package is reset
            // again to clear it.
            this.Reset();
            return false;
        }
        
        // A package with no items cannot be sized.
        if (this.items.Count == 0)
        {
            // Organize returns true at once for an empty list, so the empty case is caught only
            // here, after both checks pass.
            outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorNoItems", this.PackingType.ToString()));
            return false;
        }

        // Example: items of 12.5 and 7.5 give an ItemsWeight of 20, which PackingRules uses for
        // internal and external length.
        this.ItemsWeight = this.items.Sum((ItemToPack v) => v.Weight);
        // GetMaxLength reads the items directly. GetMaxHeight is the largest summed column height
        // and GetTotalWidth is the sum of each column's widest item; both read packingMap.
        var maxPkgLength = this.GetMaxLength();
        var maxPkgHeight = this.GetMaxHeight();
        var totalPkgWidth = this.GetTotalWidth();
        // The package counts as holding heat exchangers if any single item has one of these three
        // types.
        var isHx = this.items.Any((ItemToPack v) =>
            v.Type == HeatExchangerCode.LongitudinalHairpin || v.Type == HeatExchangerCode.TransverseHairpin ||
            v.Type == HeatExchangerCode.Wrapper);
        // True when at least one column stacks two or more items. This flag changes the height
        // rules and the stacked spacing.
        var packageHasMoreThanOneStackedItem =
            this.packingMap.Any((ImmutableArray<ItemToPack> v) => v.Length > 1);
        // These four counts split the items by square connections and external treatment, so
        // together they always add up to the item count.
        var freeIndividualItemPckgCount = this.items.Count((ItemToPack v) => !v.HasSquareConnections && !v.HasExternalTreatment);
        var freeIndividualTreatedPckgCount = this.items.Count((ItemToPack v) => !v.HasSquareConnections && v.HasExternalTreatment);
        var squareIndPckgCount = this.items.Count((ItemToPack v) => v.HasSquareConnections && !v.HasExternalTreatment);
        var boltedBothPckgCount = this.items.Count((ItemToPack v) => v.HasSquareConnections && v.HasExternalTreatment);
        var payloadOnTop = this.items.Any((ItemToPack v) => v.HasUpConnections);
        var useEuroPallet = this.items.Any((ItemToPack v) => v.UseEuroPallet);
        // Lowered skids are forced when the tallest column's summed item height exceeds 2600, or
        // when any item asks for them.
        var useLoweredSkid = maxPkgHeight > 2600.0 || this.items.Any((ItemToPack v) => v.UseLoweredSkid);
        var packingCode = this.PackingType.Type;
        // Internal and external sizes must be set before the face methods run, because each face
        // method reads ExternalLength, ExternalWidth, ExternalHeight and InternalWidth.
        this.InternalLength = PackingRules.GetInternalLength(maxPkgLength, this.ItemsWeight, isHx, packingCode);
        this.InternalHeight = PackingRules.GetInternalHeight(maxPkgHeight, payloadOnTop, packingCode, packageHasMoreThanOneStackedItem);
        this.InternalWidth = PackingRules.GetInternalWidth(totalPkgWidth, freeIndividualItemPckgCount, freeIndividualTreatedPckgCount, squareIndPckgCount, boltedBothPckgCount, packingCode);
        this.ExternalLength = PackingRules.GetExternalLength(maxPkgLength, this.ItemsWeight, isHx, packingCode, useEuroPallet);
        this.ExternalHeight = PackingRules.GetExternalHeight(maxPkgHeight, payloadOnTop, packageHasMoreThanOneStackedItem, useLoweredSkid, packingCode, useEuroPallet);
        this.ExternalWidth = PackingRules.GetExternalWidth(totalPkgWidth, freeIndividualItemPckgCount, freeIndividualTreatedPckgCount, squareIndPckgCount, boltedBothPckgCount, packingCode, useEuroPallet);
        this.StackedItemsSpacing = PackingRules.GetStackedItemsSpacing(payloadOnTop, packageHasMoreThanOneStackedItem);
        
        // Several codes share a layout. Heat-treated and reinforced heat-treated crates use the
        // crate layouts, every box variant and CeSawCrate use the wooden box layout, and Free
        // succeeds with no components. An unknown code throws ArgumentOutOfRangeException instead
        // of returning false.
        var computationSuccess = packingCode switch
        {
            PackingCode.Pallet => this.ComputePallet(useLoweredSkid, outcomes),
            PackingCode.ReinforcedPallet => this.ComputeReinforcedPallet(useLoweredSkid, outcomes),
            PackingCode.WoodenCrate => this.ComputeWoodenCrate(useLoweredSkid, outcomes),
            PackingCode.HeatTreatedWoodenCrate => this.ComputeHeatTreatedWoodenCrate(useLoweredSkid, outcomes),
            PackingCode.ReinforcedWoodenCrate => this.ComputeReinforcedWoodenCrate(useLoweredSkid, outcomes),
            PackingCode.WoodenBox => this.ComputeWoodenBox(useLoweredSkid, outcomes),
            PackingCode.HeatTreatedWoodenBox => this.ComputeHeatTreatedWoodenBox(useLoweredSkid, outcomes),
            PackingCode.WatertightWoodenBox => this.ComputeWatertightWoodenBox(useLoweredSkid, outcomes),
            PackingCode.WoodenBoxWithScrews => this.ComputeWoodenBoxWithScrews(useLoweredSkid, outcomes),
            PackingCode.ReinforcedHeatTreatedWoodenCrate => this.ComputeReinforcedHeatTreatedWoodenCrate(useLoweredSkid, outcomes),
            PackingCode.CeSawCrate => this.ComputeWoodenBox(useLoweredSkid, outcomes),
            PackingCode.Free => true,
            _ => throw new ArgumentOutOfRangeException(packingCode.ToString())
        };

        // A face layout failed after dimensions were set; Reset clears those dimensions along with
        // any partly written face values.
        if (!computationSuccess)
        {
            this.Reset();
            return false;
        }

        // Totals run over every face in GetComponents order. Each component adds its weight and
        // its volume times the PackingType cost, whatever its type.
        var componentsWeight = 0.0;
        int slatsCount = 0, crossSlatsCount = 0, skidsCount = 0, loweredSkidsCount = 0, shimsCount = 0;
        decimal cost = 0;
        foreach (var component in this.GetComponents())
        {
            componentsWeight += component.Weight;

            switch (component.ComponentType)
            {
                case ComponentType.Slat:
                    slatsCount++;
                    break;
                case ComponentType.CrossSlat:
                    crossSlatsCount++;
                    break;
                case ComponentType.Skid:
                    skidsCount++;
                    break;
                case ComponentType.LoweredSkid:
                    loweredSkidsCount++;
                    break;
                case ComponentType.Shim:
                    shimsCount++;
                    break;
            }

            // Example: a component of volume 0.02 with a PackingType cost of 300 adds 6 to the
            // cost. The volume is converted from double to decimal first.
            cost += (decimal)component.Volume * this.PackingType.Cost;
        }

        // Slats and cross slats are reported together, and so are skids and lowered skids. Shims
        // are counted only when a face method added them.
        this.SlatsCount = slatsCount + crossSlatsCount;
        this.SkidsCount = skidsCount + loweredSkidsCount;
        this.ShimsCount = shimsCount;
        this.ComponentsWeight = componentsWeight;
        // The total weight is the items plus all face components.
        this.TotalWeight = this.ComponentsWeight + this.ItemsWeight;
        this.Cost = cost;

        // Reached only after every step succeeded.
        this.IsComputed = true;
        return true;
    }

    /// <summary>
    /// Chains the seven face arrays in a fixed order. It relies on each array being non-default,
    /// which the constructor's Reset guarantees.
    /// </summary>
    public IEnumerable<PackingComponent> GetComponents() => this.BottomComponents
        .Concat(this.TopComponents)
        .Concat(this.FrontComponents)
        .Concat(this.BackComponents)
        .Concat(this.LeftComponents)
        .Concat(this.RightComponents)
        .Concat(this.MiscComponents);

    /// <summary>
    /// Restores every derived value to zero or empty, including packingMap and IsComputed. Compute
    /// calls it first and again on failure, so a failed run never leaves a partial layout visible.
    /// </summary>
    private void Reset()
    {
        this.BottomComponents = ImmutableArray<PackingComponent>.Empty;
        this.TopComponents = ImmutableArray<PackingComponent>.Empty;
        this.FrontComponents = ImmutableArray<PackingComponent>.Empty;
        this.BackComponents = ImmutableArray<PackingComponent>.Empty;
        this.LeftComponents = ImmutableArray<PackingComponent>.Empty;
        this.RightComponents = ImmutableArray<PackingComponent>.Empty;
        this.MiscComponents = ImmutableArray<PackingComponent>.Empty;
        this.packingMap = ImmutableArray<ImmutableArray<ItemToPack>>.Empty;
        this.IsComputed = false;
        InternalLength = 0.0;
        InternalHeight = 0.0;
        InternalWidth = 0.0;
        ExternalLength = 0.0;
        ExternalHeight = 0.0;
        ExternalWidth = 0.0;
        StackedItemsSpacing = 0.0;
        ItemsWeight = 0.0;
        TotalWeight = 0.0;
        ComponentsWeight = 0.0;
        Cost = 0.0M;
        SlatsCount = 0;
        SkidsCount = 0;
        ShimsCount = 0;
        BottomSlatsPitch = 0.0;
        BottomSkidsGap = 0.0;
        BottomLongitudinalOverhang = 0.0;
        BottomLatitudinalOverhang = 0.0;
        TopSlatsPitch = 0.0;
        TopSlatsGap = 0.0;
        TopLongitudinalOverhang = 0.0;
        TopLatitudinalOverhang = 0.0;
        FrontSlatsPitch = 0.0;
        FrontSlatsGap = 0.0;
        FrontLongitudinalOverhang = 0.0;
        FrontLatitudinalOverhang = 0.0;
        BackSlatsPitch = 0.0;
        BackSlatsGap = 0.0;
        BackLongitudinalOverhang = 0.0;
        BackLatitudinalOverhang = 0.0;
        LeftSlatsPitch = 0.0;
        LeftSlatsGap = 0.0;
        LeftLongitudinalOverhang = 0.0;
        LeftLatitudinalOverhang = 0.0;
        RightSlatsPitch = 0.0;
        RightSlatsGap = 0.0;
        RightLongitudinalOverhang = 0.0;
        RightLatitudinalOverhang = 0.0;
        QuoteM = 0.0;
        QuoteN = 0.0;
        QuoteP = 0.0;
        QuoteX = 0.0;
        QuoteY = 0.0;
        QuoteZ = 0.0;

        // Item indices are also cleared, because the items are shared objects that Organize wrote
        // during an earlier run.
        foreach (var item in this.items)
        {
            item.WidthIndex = 0;
            item.HeightIndex = 0;
        }
    }

    /// <summary>
    /// Checks rules on the item mix that apply before any layout. Each failed rule adds one error
    /// outcome listing all item ids. Returns true when none fires, which includes the empty list.
    /// </summary>
    private bool Validate(ICollection<ValidationOutcome> outcomes)
    {
        var localOutcomes = new HashSet<ValidationOutcome>();

        // Check that all the items have the same packing group
        if (this.items.GroupBy((ItemToPack v) => v.PackingGroup).Count() > 1)
        {
            // Grouping by PackingGroup gives more than one group exactly when at least two items
            // differ.
            localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorMoreThanOnePackingGroup", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
        }

        // Check that single packing consists in a single item
        if (this.items.Count > 1)
        {
            // A single-packing item can only be packed alone; this fires only when the package
            // holds two or more items.
            if (this.items.Any((ItemToPack v) => v.IsSinglePacking))
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorSinglePackingRequiresSingleItem", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }
        }

        // Check that all the items have the same StackingMode to avoid incorrect package heights
        var noneStackingModeItemsCount = this.items.Count(i => i.StackingMode == PackingStackingMode.None);
        // The check fails only on a mix: a package made entirely of items with StackingMode None,
        // or with none of them, passes.
        if (noneStackingModeItemsCount > 0 && noneStackingModeItemsCount != this.items.Count)
        {
            localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorItemsWithIncompatibleStackingMode", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
        }

        // Outcomes are collected in a HashSet first, so outcomes equal under ValidationOutcome's
        // equality are passed on once.
        foreach (var outcome in localOutcomes)
        {
            outcomes.Add(outcome);
        }

        // Every outcome added above is an Error, so this is false as soon as any rule fired.
        return localOutcomes.All((ValidationOutcome v) => v.Outcome != ValidationOutcomeCode.Error);
    }

    /// <summary>
    /// Lays out the bottom face only: slats along the length, resting on full-width skids. The
    /// bottom face is built from the external size with no side overhang. Max slat pitch is 200,
    /// and the skid gap runs from 550 to 800. For 1200 by 800 this gives 5 slats at pitch 175 and 2
    /// skids 550 apart with 225 overhang each end.
    /// </summary>
    private bool ComputePallet(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // Check constraints
        if (!PackingRules.CheckConstraintsPallet(this.ExternalLength, this.ExternalWidth, this.ItemsWeight, out var constraintsErrors))
        {
            // Each constraint error from PackingRules becomes one outcome tagged with the packing
            // type and all item ids.
            foreach (var error in constraintsErrors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            return false;
        }

        // The pallet has no shims, and skid type follows useLoweredSkid.
        var outerLength = this.ExternalLength;
        var outerWidth = this.ExternalWidth;
        var materialDensity = this.PackingType.MaterialDensity;
        var rMax_BottomLa = 200d; // Max slats pitch
        var rMin_BottomLg = 550d; // Min skids gap
        var rMax_BottomLg = 800d; // Max skids gap
        var rMin_BottomOl = 50d; // Min lo overhang
        var rMax_BottomOl = 250d; // Max lo overhang
        var bottomOt = 0.0; // Required
        if (!TryComputeFace(outerLength, outerWidth, materialDensity, rMax_BottomLa, rMin_BottomLg, rMax_BottomLg, rMin_BottomOl, rMax_BottomOl, bottomOt, false, useLoweredSkid, false, out var bottomLa, out var bottomLg, out var bottomOl, out var bottomComps, outcomes))
        {
            return false;
        }

        // Set
        this.BottomSlatsPitch = bottomLa;
        this.BottomSkidsGap = bottomLg;
        this.BottomLongitudinalOverhang = bottomOl;
        this.BottomLatitudinalOverhang = bottomOt;
        this.BottomComponents = ImmutableCollectionsMarshal.AsImmutableArray(bottomComps.ToArray());
        this.QuoteM = 0.0;
        // No front face is computed for pallets, so this reads the 0 that Reset left in
        // FrontLongitudinalOverhang.
        this.QuoteN = this.FrontLongitudinalOverhang;
        this.QuoteP = this.BottomSlatsPitch;
        this.QuoteX = this.BottomLongitudinalOverhang;
        this.QuoteY = 0.0;
        // Example: a skid gap of 550 gives a QuoteZ of 650.
        this.QuoteZ = this.BottomSkidsGap + 100.0; // Skid width (100) in middle

        return true;
    }

    /// <summary>
    /// Same layout as ComputePallet, with its own constraint check. It uses a max slat pitch of
    /// 100, so TryComputeFace lays the slats edge to edge.
    /// </summary>
    private bool ComputeReinforcedPallet(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // Check constraints
        if (!PackingRules.CheckConstraintsReinforcedPallet(this.ExternalLength, this.ExternalWidth, this.ItemsWeight, out var constraintsErrors))
        {
            foreach (var error in constraintsErrors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            return false;
        }

        var outerLength = this.ExternalLength;
        var outerWidth = this.ExternalWidth;
        var materialDensity = this.PackingType.MaterialDensity;
        // A pitch cap of 100 equals the slat width, which sends TryComputeFace to the rounded
        // slat-count branch with a fixed pitch of 100.
        var rMax_BottomLa = 100d; // Max slats pitch
        var rMin_BottomLg = 550d; // Min skids gap
        var rMax_BottomLg = 800d; // Max skids gap
        var rMin_BottomOl = 50d; // Min lo overhang
        var rMax_BottomOl = 250d; // Max lo overhang
        var bottomOt = 0.0; // Required
        if (!TryComputeFace(outerLength, outerWidth, materialDensity, rMax_BottomLa, rMin_BottomLg, rMax_BottomLg, rMin_BottomOl, rMax_BottomOl, bottomOt, false, useLoweredSkid, false, out var bottomLa, out var bottomLg, out var bottomOl, out var bottomComps, outcomes))
        {
            return false;
        }

        // Set
        this.BottomSlatsPitch = bottomLa;
        this.BottomSkidsGap = bottomLg;
        this.BottomLongitudinalOverhang = bottomOl;
        this.BottomLatitudinalOverhang = bottomOt;
        this.BottomComponents = ImmutableCollectionsMarshal.AsImmutableArray(bottomComps.ToArray());
        this.QuoteM = 0.0;
        this.QuoteN = this.FrontLongitudinalOverhang;
        this.QuoteP = this.BottomSlatsPitch;
        this.QuoteX = this.BottomLongitudinalOverhang;
        this.QuoteY = 0.0;
        this.QuoteZ = this.BottomSkidsGap + 100.0; // Skid width (100) in middle

        return true;
    }

    /// <summary>
    /// Builds all six faces of a crate. Bottom and top are built on the external footprint less 50.
    /// Front and back are built on the external length by the external height less 20. Left and
    /// right come from ComputeSimpleFace, using counts taken from the top and front faces. Any
    /// TryComputeFace failure returns false at once, and Compute then resets.
    /// </summary>
    private bool ComputeWoodenCrate(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // Check constraints
        if (!PackingRules.CheckConstraintsCrate(this.ExternalLength, this.ExternalHeight, this.InternalWidth, this.ItemsWeight, this.items.Count, out var constraintsErrors))
        {
            foreach (var error in constraintsErrors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            return false;
        }

        var materialDensity = this.PackingType.MaterialDensity;
        // The reduced footprint is used for both bottom and top faces.
        var sideOuterLength = this.ExternalLength - 50; // Not the same length for lat and bot
        var sideOuterWidth = this.ExternalWidth - 50;   // Not the same width for lat and bot
        // Bottom and top share these limits: pitch up to 300, cross gap 350 to 500, and overhang
        // 50 to 250.
        var bSidesRMax_PbLa = 300.0; // Max side pitch
        var bSidesRMin_BLg = 350.0; // Min bottom side gap
        var bSidesRMax_BLg = 500.0; // Max bottom side gap
        var bSidesRMin_BOl = 50.0; // Min bottom side overhang
        var bSidesRMax_BOl = 250.0; // Max bottom side overhang
        var bSidesBOt = 0.0; // Required bottom side overhang
        // The bottom uses skids or lowered skids and, only in this crate layout, adds shims
        // between slats over each skid.
        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bSidesRMax_PbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, false, useLoweredSkid, true, out var bBottomLa, out var bBottomLg, out var bBottomOl, out var bottomComps, outcomes))
        {
            return false;
        }

        // The top passes true for the slat option, so its cross members are CrossSlats instead of
        // skids, and it adds no shims.
        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bSidesRMax_PbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, true, useLoweredSkid, false, out var bTopLa, out var bTopLg, out var bTopOl, out var topComps, outcomes))
        {
            return false;
        }

        // Front and back span the external length across the external height less 20.
        var latOuterLength = this.ExternalLength;
        var latOuterWidth = this.ExternalHeight - 20;   // Not the same widht for lat and bot
        var latRMax_PbLa = 500.0; // Max lat pitch
        var latRMin_BLg = 350.0; // Min bottom lat gap
        var latRMax_BLg = 500.0; // Max bottom lat gap
        var latRMin_BOl = 75.0; // Min bottom lat overhang
        var latRMax_BOl = 275.0; // Max bottom lat overhang
        // Side overhang at each edge of the front and back: (75 + 100 - 20) / 2 = 77.5 with normal
        // skids, or (75 + 50 - 20) / 2 = 52.5 with lowered skids.
        var latBOt = (75.0 + (useLoweredSkid ? 50 : 100) - 20) / 2.0; // Var bottom lat overhang
        // Back and front get identical arguments and so identical layouts. Example with length
        // 1200, height 900 and normal skids: usable width 880 - 155 = 725 gives 3 slats at pitch
        // 312.5. Three cross slats are placed 350 apart with 100 overhang.
        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pBackLa, out var pBackLg, out var pBackOl, out var backComps, outcomes))
        {
            return false;
        }

        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pFrontLa, out var pFrontLg, out var pFrontOl, out var frontComps, outcomes))
        {
            return false;
        }


        // Temporal latitudinal components using slats
        var rMax_PbLa = this.ExternalHeight - (useLoweredSkid ? 50 : 100) - 25; // Max pitch
        // The left and right faces are not fitted by TryComputeFace. ComputeSimpleFace only
        // spreads a given number of members. Its length is the external height less the skid
        // height and 25, and its width is the internal width. It reuses the top's slat pitch and a
        // gap of the front pitch less 100.
        var rCenter_BLw = this.InternalWidth; // Center width
        var rMax_BLg = pFrontLa - 100; // Max gap
        // Despite the names, the left count is the number of Slat members in the top face, and the
        // right count is the number of Slat members in the front face. ComputeSimpleFace uses them
        // as slat and cross slat counts.
        var leftSlatsCount = topComps.Count(v => v.ComponentType == ComponentType.Slat);
        var rightSlatsCount = frontComps.Count(v => v.ComponentType == ComponentType.Slat);
        // Left and right get the same inputs, so both faces come out the same.
        var pLeftComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pLeftOl, out var pLeftOt);
        var pRightComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pRightOl, out var pRightOt);

        // Set
        this.BottomSlatsPitch = bBottomLa;
        // The results are written only after all four TryComputeFace calls succeed, so a failure
        // above leaves these properties untouched until Compute resets.
        this.BottomSkidsGap = bBottomLg;
        this.BottomLongitudinalOverhang = bBottomOl;
        this.BottomLatitudinalOverhang = bSidesBOt;
        this.BottomComponents = ImmutableCollectionsMarshal.AsImmutableArray(bottomComps.ToArray());
        this.TopSlatsPitch = bTopLa;
        this.TopSlatsGap = bTopLg;
        this.TopLongitudinalOverhang = bTopOl;
        this.TopLatitudinalOverhang = bSidesBOt;
        this.TopComponents = ImmutableCollectionsMarshal.AsImmutableArray(topComps.ToArray());
        // The side faces report the top pitch and the gap passed to ComputeSimpleFace, not values
        // computed for them.
        this.LeftSlatsPitch = bTopLa;
        this.LeftSlatsGap = rMax_BLg;
        this.LeftLongitudinalOverhang = pLeftOl;
        this.LeftLatitudinalOverhang = pLeftOt;
        this.LeftComponents = ImmutableCollectionsMarshal.AsImmutableArray(pLeftComps.ToArray());
        this.RightSlatsPitch = bTopLa;
        this.RightSlatsGap = rMax_BLg;
        this.RightLongitudinalOverhang = pRightOl;
        this.RightLatitudinalOverhang = pRightOt;
        this.RightComponents = ImmutableCollectionsMarshal.AsImmutableArray(pRightComps.ToArray());
        this.BackSlatsPitch = pBackLa;
        this.BackSlatsGap = pBackLg;
        this.BackLongitudinalOverhang = pBackOl;
        this.BackLatitudinalOverhang = latBOt;
        this.BackComponents = ImmutableCollectionsMarshal.AsImmutableArray(backComps.ToArray());
        this.FrontSlatsPitch = pFrontLa;
        this.FrontSlatsGap = pFrontLg;
        this.FrontLongitudinalOverhang = pFrontOl;
        this.FrontLatitudinalOverhang = latBOt;
        this.FrontComponents = ImmutableCollectionsMarshal.AsImmutableArray(frontComps.ToArray());
        // Example: a top pitch of 312.5 gives a QuoteM of 287.5. A gap of 212.5 gives a QuoteY of
        // 312.5.
        this.QuoteM = this.LeftSlatsPitch - 25.0;
        this.QuoteN = this.FrontLongitudinalOverhang;
        this.QuoteP = this.TopSlatsPitch;
        this.QuoteX = this.TopLongitudinalOverhang;
        this.QuoteY = this.LeftSlatsGap + 100.0;
        this.QuoteZ = this.BottomSkidsGap + 100.0; // Skid width (100) in middle

        return true;
    }

    /// <summary>
    /// Same layout as ComputeWoodenCrate with a reinforced constraint check. Differences: the
    /// bottom pitch is capped at 100, so its slats lie edge to edge; the top is capped at 300; and
    /// no shims are added to the bottom.
    /// </summary>
    private bool ComputeReinforcedWoodenCrate(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // Check constraints
        if (!PackingRules.CheckConstraintsReinforcedCrate(this.ExternalLength, this.ExternalHeight, this.InternalWidth, this.ItemsWeight, this.items.Count, out var constraintsErrors))
        {
            foreach (var error in constraintsErrors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            return false;
        }

        var materialDensity = this.PackingType.MaterialDensity;
        var sideOuterLength = this.ExternalLength - 50; // Not the same length for lat and bot
        var sideOuterWidth = this.ExternalWidth - 50;   // Not the same width for lat and bot
        // The bottom and top differ only in the pitch cap; the gap and overhang limits are shared.
        var bBottomRMax_PbLa = 100.0; // Max bottom pitch
        var bBottomRMax_TbLa = 300.0; // Max top pitch
        var bSidesRMin_BLg = 350.0; // Min bottom sides gap
        var bSidesRMax_BLg = 500.0; // Max bottom sides gap
        var bSidesRMin_BOl = 50.0; // Min bottom sides overhang
        var bSidesRMax_BOl = 250.0; // Max bottom sides overhang
        var bSidesBOt = 0.0; // Required bottom sides overhang
        // No shims are added here, unlike the plain crate, so a pitch of exactly 100 does not
        // fail.
        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bBottomRMax_PbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, false, useLoweredSkid, false, out var bBottomLa, out var bBottomLg, out var bBottomOl, out var bottomComps, outcomes))
        {
            return false;
        }

        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bBottomRMax_TbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, true, useLoweredSkid, false, out var bTopLa, out var bTopLg, out var bTopOl, out var topComps, outcomes))
        {
            return false;
        }

        var latOuterLength = this.ExternalLength;
        var latOuterWidth = this.ExternalHeight - 20;   // Not the same widht for lat and bot
        var latRMax_PbLa = 500.0; // Max lat pitch
        var latRMin_BLg = 350.0; // Min bottom lat gap
        var latRMax_BLg = 500.0; // Max bottom lat gap
        var latRMin_BOl = 75.0; // Min bottom lat overhang
        var latRMax_BOl = 275.0; // Max bottom lat overhang
        var latBOt = (75.0 + (useLoweredSkid ? 50 : 100) - 20) / 2.0; // Var bottom lat overhang
        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pBackLa, out var pBackLg, out var pBackOl, out var backComps, outcomes))
        {
            return false;
        }

        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pFrontLa, out var pFrontLg, out var pFrontOl, out var frontComps, outcomes))
        {
            return false;
        }


        // Temporal latitudinal components using slats
        var rMax_PbLa = this.ExternalHeight - (useLoweredSkid ? 50 : 100) - 25; // Max pitch
        var rCenter_BLw = this.InternalWidth; // Center width
        var rMax_BLg = pFrontLa - 100; // Max gap
        var leftSlatsCount = topComps.Count(v => v.ComponentType == ComponentType.Slat);
        var rightSlatsCount = frontComps.Count(v => v.ComponentType == ComponentType.Slat);
        var pLeftComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pLeftOl, out var pLeftOt);
        var pRightComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pRightOl, out var pRightOt);

        // Set
        this.BottomSlatsPitch = bBottomLa;
        this.BottomSkidsGap = bBottomLg;
        this.BottomLongitudinalOverhang = bBottomOl;
        this.BottomLatitudinalOverhang = bSidesBOt;
        this.BottomComponents = ImmutableCollectionsMarshal.AsImmutableArray(bottomComps.ToArray());
        this.TopSlatsPitch = bTopLa;
        this.TopSlatsGap = bTopLg;
        this.TopLongitudinalOverhang = bTopOl;
        this.TopLatitudinalOverhang = bSidesBOt;
        this.TopComponents = ImmutableCollectionsMarshal.AsImmutableArray(topComps.ToArray());
        this.LeftSlatsPitch = bTopLa;
        this.LeftSlatsGap = rMax_BLg;
        this.LeftLongitudinalOverhang = pLeftOl;
        this.LeftLatitudinalOverhang = pLeftOt;
        this.LeftComponents = ImmutableCollectionsMarshal.AsImmutableArray(pLeftComps.ToArray());
        this.RightSlatsPitch = bTopLa;
        this.RightSlatsGap = rMax_BLg;
        this.RightLongitudinalOverhang = pRightOl;
        this.RightLatitudinalOverhang = pRightOt;
        this.RightComponents = ImmutableCollectionsMarshal.AsImmutableArray(pRightComps.ToArray());
        this.BackSlatsPitch = pBackLa;
        this.BackSlatsGap = pBackLg;
        this.BackLongitudinalOverhang = pBackOl;
        this.BackLatitudinalOverhang = latBOt;
        this.BackComponents = ImmutableCollectionsMarshal.AsImmutableArray(backComps.ToArray());
        this.FrontSlatsPitch = pFrontLa;
        this.FrontSlatsGap = pFrontLg;
        this.FrontLongitudinalOverhang = pFrontOl;
        this.FrontLatitudinalOverhang = latBOt;
        this.FrontComponents = ImmutableCollectionsMarshal.AsImmutableArray(frontComps.ToArray());
        this.QuoteM = this.LeftSlatsPitch - 25.0;
        this.QuoteN = this.FrontLongitudinalOverhang;
        this.QuoteP = this.TopSlatsPitch;
        this.QuoteX = this.TopLongitudinalOverhang;
        this.QuoteY = this.LeftSlatsGap + 100.0;
        this.QuoteZ = this.BottomSkidsGap + 100.0; // Skid width (100) in middle

        return true;
    }

    /// <summary>
    /// Same six-face layout as the crates. Every TryComputeFace call is capped at pitch 100, so
    /// bottom, top, front and back all use edge-to-edge slats. The count is the usable width over
    /// 100, rounded. No shims are added.
    /// </summary>
    private bool ComputeWoodenBox(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // Check constraints
        if (!PackingRules.CheckConstraintsBox(this.ExternalLength, this.ExternalHeight, this.InternalWidth, this.ItemsWeight, this.items.Count, out var constraintsErrors))
        {
            foreach (var error in constraintsErrors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            return false;
        }

        var materialDensity = this.PackingType.MaterialDensity;
        var sideOuterLength = this.ExternalLength - 50; // Not the same length for lat and bot
        var sideOuterWidth = this.ExternalWidth - 50;   // Not the same width for lat and bot
        // One cap of 100 covers both bottom and top.
        var bSidesRMax_PbLa = 100.0; // Max side pitch
        var bSidesRMin_BLg = 350.0; // Min bottom side gap
        var bSidesRMax_BLg = 500.0; // Max bottom side gap
        var bSidesRMin_BOl = 50.0; // Min bottom side overhang
        var bSidesRMax_BOl = 250.0; // Max bottom side overhang
        var bSidesBOt = 0.0; // Required bottom side overhang
        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bSidesRMax_PbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, false, useLoweredSkid, false, out var bBottomLa, out var bBottomLg, out var bBottomOl, out var bottomComps, outcomes))
        {
            return false;
        }

        if (!TryComputeFace(sideOuterLength, sideOuterWidth, materialDensity, bSidesRMax_PbLa, bSidesRMin_BLg, bSidesRMax_BLg, bSidesRMin_BOl, bSidesRMax_BOl, bSidesBOt, true, useLoweredSkid, false, out var bTopLa, out var bTopLg, out var bTopOl, out var topComps, outcomes))
        {
            return false;
        }

        var latOuterLength = this.ExternalLength;
        var latOuterWidth = this.ExternalHeight - 20;   // Not the same widht for lat and bot
        // The front and back are also capped at 100, where crates allow 500.
        var latRMax_PbLa = 100.0; // Max lat pitch
        var latRMin_BLg = 350.0; // Min bottom lat gap
        var latRMax_BLg = 500.0; // Max bottom lat gap
        var latRMin_BOl = 75.0; // Min bottom lat overhang
        var latRMax_BOl = 275.0; // Max bottom lat overhang
        var latBOt = (75.0 + (useLoweredSkid ? 50 : 100) - 20) / 2.0; // Var bottom lat overhang
        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pBackLa, out var pBackLg, out var pBackOl, out var backComps, outcomes))
        {
            return false;
        }

        if (!TryComputeFace(latOuterLength, latOuterWidth, materialDensity, latRMax_PbLa, latRMin_BLg, latRMax_BLg, latRMin_BOl, latRMax_BOl, latBOt, true, useLoweredSkid, false, out var pFrontLa, out var pFrontLg, out var pFrontOl, out var frontComps, outcomes))
        {
            return false;
        }


        // Temporal latitudinal components using slats
        var rMax_PbLa = this.ExternalHeight - (useLoweredSkid ? 50 : 100) - 25; // Max pitch
        var rCenter_BLw = this.InternalWidth; // Center width
        var rMax_BLg = pFrontLa - 100; // Max gap
        var leftSlatsCount = topComps.Count(v => v.ComponentType == ComponentType.Slat);
        var rightSlatsCount = frontComps.Count(v => v.ComponentType == ComponentType.Slat);
        var pLeftComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pLeftOl, out var pLeftOt);
        var pRightComps = ComputeSimpleFace(rMax_PbLa, rCenter_BLw, materialDensity, leftSlatsCount, rightSlatsCount, bTopLa, rMax_BLg, out var pRightOl, out var pRightOt);

        // Set
        this.BottomSlatsPitch = bBottomLa;
        this.BottomSkidsGap = bBottomLg;
        this.BottomLongitudinalOverhang = bBottomOl;
        this.BottomLatitudinalOverhang = bSidesBOt;
        this.BottomComponents = ImmutableCollectionsMarshal.AsImmutableArray(bottomComps.ToArray());
        this.TopSlatsPitch = bTopLa;
        this.TopSlatsGap = bTopLg;
        this.TopLongitudinalOverhang = bTopOl;
        this.TopLatitudinalOverhang = bSidesBOt;
        this.TopComponents = ImmutableCollectionsMarshal.AsImmutableArray(topComps.ToArray());
        this.LeftSlatsPitch = bTopLa;
        this.LeftSlatsGap = rMax_BLg;
        this.LeftLongitudinalOverhang = pLeftOl;
        this.LeftLatitudinalOverhang = pLeftOt;
        this.LeftComponents = ImmutableCollectionsMarshal.AsImmutableArray(pLeftComps.ToArray());
        this.RightSlatsPitch = bTopLa;
        this.RightSlatsGap = rMax_BLg;
        this.RightLongitudinalOverhang = pRightOl;
        this.RightLatitudinalOverhang = pRightOt;
        this.RightComponents = ImmutableCollectionsMarshal.AsImmutableArray(pRightComps.ToArray());
        this.BackSlatsPitch = pBackLa;
        this.BackSlatsGap = pBackLg;
        this.BackLongitudinalOverhang = pBackOl;
        this.BackLatitudinalOverhang = latBOt;
        this.BackComponents = ImmutableCollectionsMarshal.AsImmutableArray(backComps.ToArray());
        this.FrontSlatsPitch = pFrontLa;
        this.FrontSlatsGap = pFrontLg;
        this.FrontLongitudinalOverhang = pFrontOl;
        this.FrontLatitudinalOverhang = latBOt;
        this.FrontComponents = ImmutableCollectionsMarshal.AsImmutableArray(frontComps.ToArray());
        this.QuoteM = this.LeftSlatsPitch - 25.0;
        this.QuoteN = this.FrontLongitudinalOverhang;
        this.QuoteP = this.TopSlatsPitch;
        this.QuoteX = this.TopLongitudinalOverhang;
        this.QuoteY = this.LeftSlatsGap + 100.0;
        this.QuoteZ = this.BottomSkidsGap + 100.0; // Skid width (100) in middle

        return true;
    }

    private bool ComputeHeatTreatedWoodenCrate(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // The heat-treated crate has the same geometry as the plain crate.
        return this.ComputeWoodenCrate(useLoweredSkid, outcomes);
    }

    private bool ComputeWatertightWoodenBox(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // The watertight box has the same geometry as the wooden box.
        return this.ComputeWoodenBox(useLoweredSkid, outcomes);
    }

    private bool ComputeHeatTreatedWoodenBox(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // The heat-treated box has the same geometry as the wooden box.
        return this.ComputeWoodenBox(useLoweredSkid, outcomes);
    }

    private bool ComputeWoodenBoxWithScrews(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // The box with screws has the same geometry as the wooden box.
        return this.ComputeWoodenBox(useLoweredSkid, outcomes);
    }

    private bool ComputeReinforcedHeatTreatedWoodenCrate(bool useLoweredSkid, ICollection<ValidationOutcome> outcomes)
    {
        // The reinforced heat-treated crate has the same geometry as the reinforced crate.
        return this.ComputeReinforcedWoodenCrate(useLoweredSkid, outcomes);
    }
    /// <summary>
    /// Greedily places items into side-by-side columns of stacked items. It splits columns when
    /// heights differ too much, orders items within and across columns, and writes WidthIndex and
    /// HeightIndex onto each item. It then checks grouping and stacking limits. Returns true only
    /// when no outcome was raised, but packingMap is stored either way.
    /// </summary>
    private bool Organize(ICollection<ValidationOutcome> outcomes)
    {
        var localOutcomes = new HashSet<ValidationOutcome>();

        // An empty list is not an error here; Compute reports it after this returns.
        if (this.items is not { Count: > 0 })
            return true;

        // Columns: each inner list = one side-by-side position, top of list is the "top" of the stack
        var sortedItems = this.items
            .OrderByDescending(i => i.Length)
            .ThenByDescending(i => i.Height)
            .ThenByDescending(i => i.Weight)
            .ToArray();

        // Items are processed longest first, then tallest, then heaviest. Each joins the best
        // existing column it may stack on, or starts a new one.
        var columns = new List<List<ItemToPack>>();

        foreach (var item in sortedItems)
        {
            // An item with StackingMode None always gets a column of its own. CanStackOnColumn
            // also keeps other items off that column.
            if (item.StackingMode == PackingStackingMode.None)
            {
                columns.Add(new List<ItemToPack>(1) { item });
                continue;
            }

            // A return of -1 means no column passed CanStackOnColumn, so the item starts a new
            // column.
            var colIdx = this.FindBestColumnToStackOn(item, columns);
            if (colIdx == -1)
            {
                columns.Add(new List<ItemToPack>(1) { item });
            }
            else
            {
                columns[colIdx].Add(item);
            }
        }

        // Ensure all side-by-side columns can meet the grouping constraints by splitting columns
        if (columns.Count > 1 && !NormalizeColumnsForGrouping(columns))
        {
            // Normalizing splits tall columns until the column height spread is at most 300. It
            // fails on a length spread over 300 or a column that cannot be split. Later checks
            // still run, and the error is kept alongside them.
            localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorGroupingColumnsNotSatisfiable", this.PackingType.ToString(), this.items.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
        }

        // Order each column bottom-up (strongest first)
        foreach (var col in columns)
        {
            // After sorting, index 0 is the heaviest item, and ties go to taller, then longer.
            // HeightIndex 0 is therefore the bottom.
            col.Sort(CompareBottomToTop);
        }

        // Order columns left-to-right (longest footprint first, then height then weight)
        columns = columns
            .OrderByDescending(ColumnFootprintLength)
            .ThenByDescending(ColumnInternalHeight)
            .ThenByDescending(ColumnTotalWeight)
            .ToList();

        // Assign indices
        for (var wi = 0; wi < columns.Count; wi++)
        {
            // Columns were reordered by longest item, then internal height, then total weight.
            // WidthIndex 0 is the longest column, and HeightIndex counts up from the bottom.
            for (var hi = 0; hi < columns[wi].Count; hi++)
            {
                columns[wi][hi].WidthIndex = wi;
                columns[wi][hi].HeightIndex = hi;
            }
        }

        // Item-vs-item grouping limits
        if (columns.Count > 1)
        {
            // With two or more columns, the lengths and heights of all items may each differ by at
            // most 300, whichever column the items are in.
            var minL = this.items.Min((i) => i.Length);
            var maxL = this.items.Max((i) => i.Length);
            var minH = this.items.Min((i) => i.Height);
            var maxH = this.items.Max((i) => i.Height);

            if (maxL - minL > 300)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorGroupingLengthToleranceExceeded", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            if (maxH - minH > 300)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorGroupingHeightToleranceExceeded", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }
        }

        // Column-vs-column grouping limits
        if (columns.Count > 1)
        {
            // The deltas compare columns: the spread of their longest items and of their internal
            // heights, including the 25 spacing.
            var (dL, dH) = GetColumnGroupingDeltas(columns);

            if (dL > 300)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorGroupingColumnsLengthToleranceExceeded", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            if (dH > 300)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorGroupingColumnsHeightToleranceExceeded", this.PackingType.ToString(), this.items.Select((ItemToPack v) => v.Id).Select(v => (object)v).ToList().ToArray()));
            }
        }

        // Stacking limits apply only to columns holding two or more items, and each breach lists
        // only that column's item ids.
        for (var wi = 0; wi < columns.Count; wi++)
        {
            var col = columns[wi];
            if (col.Count <= 1)
            {
                continue;
            }

            // A column may hold two items unless every item in it is Maximize, which allows any
            // count.
            var maxLayers = GetMaxLayersForColumn(col);

            if (col.Count > maxLayers)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorStackingTooManyLayers", this.PackingType.ToString(), col.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            // Stacking rules: >20kg never stacked; max 100mm L diff, 0mm H diff; total <= 1100mm
            if (col.Any(i => i.Weight > 20))
            {
                // No stacked item may weigh more than 20.
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorStackingWeightTooHigh", this.PackingType.ToString(), col.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            var minLY = col.Min(i => i.Length);
            var maxLY = col.Max(i => i.Length);
            if (maxLY - minLY > 100)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorStackingLengthToleranceExceeded", this.PackingType.ToString(), col.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

            var minY = col.Min(i => i.Height);
            var maxY = col.Max(i => i.Height);
            // Heights within a column must match to within 0.001, which CanStackOnColumn also
            // requires.
            if (maxY - minY > 0.001)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorStackingHeightToleranceExceeded", this.PackingType.ToString(), col.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
            }

           // Example: two stacked items of height 500 give 500 + 500 + 25 = 1025, within the 1100
           // limit. A third item would make it 1550.
           var colIntH = ColumnInternalHeight(col);
            if (colIntH > 1100)
            {
                localOutcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorStackingInternalHeightTooHigh", this.PackingType.ToString(), col.Select(v => v.Id).Select(v => (object)v).ToList().ToArray()));
            }
        }

        foreach (var outcome in localOutcomes)
        {
            outcomes.Add(outcome);
        }

        // The map is stored even on failure, and Compute resets it.
        this.packingMap = ImmutableCollectionsMarshal.AsImmutableArray(columns.Select(v => v.ToImmutableArray()).ToArray());

        // Every outcome here is an error, so any entry means failure.
        return localOutcomes.Count == 0;
    }

    /// <summary>
    /// Only called after Compute has ruled out an empty list, since Max throws on an empty
    /// sequence.
    /// </summary>
    private double GetMaxLength()
        => this.items.Max((v) => v.Length);

    /// <summary>
    /// Tallest column as the plain sum of its item heights. The 25 spacing added by
    /// ColumnInternalHeight is not part of this value. Returns 0 for an empty map.
    /// </summary>
    private double GetMaxHeight()
    {
        var max = 0.0;
        foreach (var wItems in this.packingMap)
        {
            max = Math.Max(max, wItems.Sum((v) => v.Height));
        }

        return max;
    }

    /// <summary>
    /// Columns stand side by side, so the total width adds each column's widest item. Example:
    /// columns with widths {400, 380} and {500} give 900.
    /// </summary>
    private double GetTotalWidth()
    {
        var sum = 0.0;
        foreach (var rows in this.packingMap)
        {
            sum += rows.Max((v) => v.Width);
        }

        return sum;
    }
    /// <summary>
    /// Spreads a given number of 100-wide members centered on a face, with no fitting or checks.
    /// The overhangs are whatever length and width remain. Slats span the length and are counted
    /// across the width; cross slats span the width and are counted along the length. Always
    /// succeeds.
    /// </summary>
    public static PackingComponent[] ComputeSimpleFace(
        double length, double width, double materialDensity,
        int slatsCount, int crossSlatsCount,
        double slatsPitch, double crossSlatsGap,
        out double lonOverhang, out double latOverhang)
    {
        // The width of each member along the direction they are spaced in.
        const int dBottomXcPatchLength = 100;

        // --- Lateral (across member lengths)
        double dBottomXr = slatsCount <= 0 ? 0.0 : dBottomXcPatchLength + (slatsCount - 1) * slatsPitch;
        // Example: 4 slats at pitch 250 cover 100 + 3 * 250 = 850. A width of 1000 then leaves 75
        // on each side. With no slats the overhang is half the width.
        latOverhang = (width - dBottomXr) / 2.0;

        // --- Longitudinal (along member lengths)
        double xr = crossSlatsCount <= 0 ? 0.0 : (crossSlatsCount * dBottomXcPatchLength) + (crossSlatsCount - 1) * crossSlatsGap;
        // Example: 3 cross slats with gap 200 cover 300 + 400 = 700. A length of 1000 leaves 150
        // at each end.
        lonOverhang = (length - xr) / 2.0;

        // Slats come first, then cross slats; the order decides the component order within the
        // face.
        var comps = new List<PackingComponent>(slatsCount + crossSlatsCount);

        // SlatS spans LENGTH
        for (int i = 0; i < slatsCount; i++)
            comps.Add(new PackingComponent(ComponentType.Slat, length, materialDensity));

        // CrossSlats span WIDTH
        for (int i = 0; i < crossSlatsCount; i++)
            comps.Add(new PackingComponent(ComponentType.CrossSlat, width, materialDensity));

        return comps.ToArray();
    }

    /// <summary>
    /// Fits one face. Slats run along the length and are spaced across the width less both side
    /// overhangs. Cross members span the width and are spaced along the length to fit the gap and
    /// overhang ranges. Optional shims go between slats. Returns false and appends an error outcome
    /// when the inputs are inconsistent or no layout fits. The out values are then zero and
    /// components is empty.
    /// </summary>
    public static bool TryComputeFace(double length, double width, double materialDensity, double maxLatPitch, double minLonGap, double maxLonGap,
        double minLonOverhang, double maxLonOverhang, double latOverhang, bool useSlatInsteadOfSkid, bool hasLoweredSkid, bool addShims,
        out double effectiveSlatsPitch, out double skidsGap, out double lonOverhang, out PackingComponent[] components, ICollection<ValidationOutcome> outcomes)
    {
        // Every slat and cross member is treated as 100 wide.
        const double slatsWidth = 100;
        var components_ = new List<PackingComponent>();
        var errors = new List<string>();

        // --- Geometry (no mutation of inputs) ---
        int slatsCount;
        // The slats must fit in the width left after one side overhang at each edge.
        var widthEffective = width - 2.0 * latOverhang;

        // Safe defaults
        lonOverhang = 0;

        // --- Shared validations ---
        skidsGap = 0;
        // These checks gather every input problem before failing, so one call can report several
        // errors.
        if (maxLatPitch < 0)
        {
            errors.Add("ErrorInvalidLatPitch");
        }

        if (minLonGap < 0 || maxLonGap < minLonGap)
        {
            errors.Add("ErrorInvalidLonGapRange");
        }

        if (minLonOverhang < 0 || maxLonOverhang < minLonOverhang)
        {
            errors.Add("ErrorInvalidLonOverhangRange");
        }

        if (latOverhang < 0)
        {
            errors.Add("ErrorInvalidLatOverhang");
        }

        // Example: a width of 150 with a side overhang of 77.5 leaves -5, which fails here.
        if (widthEffective <= 0)
        {
            errors.Add("ErrorNoFeasibleLatOverhang");
        }

        // On failure skidsGap stays at 0 from just above.
        if (errors.Count > 0)
        {
            effectiveSlatsPitch = 0;
            lonOverhang = 0;
            components = Array.Empty<PackingComponent>();
            foreach (var error in errors)
            {
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, error, ""));
            }

            return false;
        }

        // --- Slats layout (lateral) ---
        if (widthEffective <= slatsWidth)
        {
            // One slat fills a usable width of 100 or less. The pitch is then 100, which means
            // edge to edge.
            slatsCount = 1;
            effectiveSlatsPitch = slatsWidth;
        }
        else if (maxLatPitch <= slatsWidth)
        {
            // A pitch cap of 100 or less means slats lie edge to edge, and the count is the usable
            // width over 100, rounded. Example: 730 gives 7 slats. A width of 750 is a midpoint,
            // which Math.Round takes to the even 8.
            slatsCount = (int)Math.Round(widthEffective / slatsWidth);
            effectiveSlatsPitch = slatsWidth;
        }
        else
        {
            // Fewest slats whose spacing stays within the cap, with the pitch then stretched to
            // span the usable width exactly. Example: 725 with a cap of 500 gives ceil(625 / 500)
            // + 1 = 3 slats at pitch 312.5.
            slatsCount = (int)Math.Ceiling((widthEffective - slatsWidth) / maxLatPitch) + 1;
            effectiveSlatsPitch = (widthEffective - slatsWidth) / (slatsCount - 1.0);

            // A narrow width can force a pitch below the slat width. Example: 150 with a cap of
            // 200 gives 2 slats at pitch 50, which is rejected.
            if (effectiveSlatsPitch < slatsWidth)
            {
                effectiveSlatsPitch = 0.0;
                components = Array.Empty<PackingComponent>();
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorSlatsPitchLessThanSlatsWidth", ""));
                return false;
            }
        }

        // Each slat runs the full face length.
        for (int i = 0; i < slatsCount; i++)
        {
            components_.Add(new PackingComponent(ComponentType.Slat, length, materialDensity));
        }

        // --- Cross-members type (per-variant) ---
        ComponentType crossMemberType;
        double memberWidth;

        // Top and side faces use cross slats. Bottom faces use skids, or lowered skids when
        // requested.
        if (useSlatInsteadOfSkid)
        {
            crossMemberType = ComponentType.CrossSlat;
            memberWidth = slatsWidth;
        }
        else
        {
            // Lowered skid = 100x50 (lengthwise 100mm), Normal skid = 100x100 (lengthwise 100mm)
            crossMemberType = hasLoweredSkid ? ComponentType.LoweredSkid : ComponentType.Skid;
            memberWidth = hasLoweredSkid ? 100 : 100;
        }

        // --- Cross-members layout (longitudinal) ---
        int skidsCount;
        {
            // use floor to avoid producing zero/negative divisors
            var minCount = (int)Math.Floor((length - 2.0 * minLonOverhang + minLonGap) / (memberWidth + minLonGap));
            // With n members at the minimum gap and minimum overhang, the length needed is n*w +
            // (n-1)*gap + 2*overhang. Solving for n gives the largest count that can fit. The
            // search starts there but never below 2, so n - 1 is never zero.
            minCount = Math.Max(2, minCount);

            skidsCount = -1; // found count
            // Trying from the most members down, the first count whose gap range is non-empty
            // wins.
            for (var n = minCount; n >= 2; n--)
            {
                // These are the gaps that would leave exactly the maximum and the minimum end
                // overhang for this count. Larger overhangs mean smaller gaps.
                var rawAtMax = (length - n * memberWidth - 2.0 * maxLonOverhang) / (n - 1);
                var rawAtMin = (length - n * memberWidth - 2.0 * minLonOverhang) / (n - 1);

                // The allowed gap is the overlap of the configured range with the gaps that keep
                // the overhang in range.
                var gapLow = Math.Max(minLonGap, rawAtMax);
                var gapHigh = Math.Min(maxLonGap, rawAtMin);

                if (gapLow > gapHigh)
                    continue;

                skidsCount = n;
                // Example: length 1200 with gap 350 to 500 and overhang 75 to 275 starts at n = 3.
                // The raw gaps are 175 and 375, so the range is 350 to 375. The layout takes gap
                // 350 with 100 overhang each end.
                skidsGap = gapLow; // uniform spacing; pick the smallest feasible gap
                var occ = skidsCount * memberWidth + (skidsCount - 1) * skidsGap;
                // The smallest gap leaves the largest overhang still within the allowed range.
                lonOverhang = (length - occ) / 2.0;
                break;
            }

            // No count of 2 or more fits the range, for example when the length is too short for
            // two members at the minimum gap.
            if (skidsCount < 0)
            {
                effectiveSlatsPitch = 0;
                components = Array.Empty<PackingComponent>();
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorNoFeasibleTransverseLayout", ""));
                return false;
            }
        }

        // Each cross member spans the full face width.
        for (int i = 0; i < skidsCount; i++)
        {
            components_.Add(new PackingComponent(crossMemberType, width, materialDensity));
        }

        // --- Shims accounting (strict) ---
        if (addShims)
        {
            // A shim fills the space between two neighbouring slats, less 5. A pitch of 175 gives
            // shims 70 wide.
            var shimWidth = effectiveSlatsPitch - slatsWidth - 5;
            // Edge-to-edge slats at pitch 100 give -5, so any shimmed face whose usable width
            // gives pitch 100 fails here.
            if (shimWidth < 0)
            {
                effectiveSlatsPitch = 0;
                skidsGap = 0;
                lonOverhang = 0;
                components = Array.Empty<PackingComponent>();
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ErrorNoSpaceForShims", ""));
                return false;
            }

            // A pitch of exactly 105 gives a zero width, and the face succeeds with no shims.
            if (shimWidth > 0)
            {
                // One shim per slat gap over each cross member. Example: 5 slats on 2 skids give 2
                // * 4 = 8 shims.
                var shimCount = skidsCount * (slatsCount - 1);
                for (int i = 0; i < shimCount; i++)
                {
                    components_.Add(new PackingComponent(ComponentType.Shim, shimWidth, materialDensity));
                }
            }
        }

        components = components_.ToArray();

        return true;
    }

    /// <summary>
    /// Picks the column that keeps the package most even if the item is stacked there. Any column
    /// height spread over 300 is penalized far more than a length spread over 300. The smallest
    /// resulting stack height breaks ties. Returns -1 when no column may take the item.
    /// </summary>
    private int FindBestColumnToStackOn(ItemToPack item, List<List<ItemToPack>> columns)
    {
        var bestIdx = -1;
        var bestScore = double.PositiveInfinity;

        for (var e = 0; e < columns.Count; e++)
        {
            var col = columns[e];

            if (!this.CanStackOnColumn(item, col))
            {
                continue;
            }

            // Tentatively add and evaluate dimension differences across the entire set of columns
            col.Add(item);
            // The item is added only for this measurement and removed at once, so the columns are
            // unchanged between candidates.
            var (dLTry, dHTry) = GetColumnGroupingDeltas(columns);
            col.RemoveAt(col.Count - 1);

            // Anything over 300mm is heavily penalized to enforce the global constraint
            var dLp = Math.Max(0.0, dLTry - 300.0);
            var dHp = Math.Max(0.0, dHTry - 300.0);

            // Small tie-breaker: prefer shorter stacks to reduce overall height
            var colIntH = ColumnInternalHeight(col) + item.Height + 25; // 25 is the spacing between two stacked items

            // Example: a column whose stack would make the height spread 350 scores at least 50 *
            // 1,000,000. A column that keeps both spreads within 300 scores just its new height,
            // such as 925, and is chosen.
            var score = dHp * 1_000_000 + dLp * 10_000 + colIntH;

            // A strict comparison keeps the earliest column on equal scores.
            if (score < bestScore)
            {
                bestScore = score;
                bestIdx = e;
            }
        }

        return bestIdx;
    }

    /// <summary>
    /// Stacking rules for one item on an existing column. Neither the item nor any column member
    /// may be StackingMode None, and the layer limit must hold. No item may weigh more than 20. All
    /// lengths must be within 100, and all heights must be equal. The column's internal height
    /// after adding must stay within 1100.
    /// </summary>
    private bool CanStackOnColumn(ItemToPack item, List<ItemToPack> col)
    {
        if (item.StackingMode == PackingStackingMode.None)
        {
            return false;
        }

        if (col.Any(i => i.StackingMode == PackingStackingMode.None))
        {
            return false;
        }

        // The limit is 2 layers unless the item and every item in the column are Maximize.
        var maxLayersAfter = GetMaxLayersForColumnAfterAdd(col, item);

        if (col.Count + 1 > maxLayersAfter)
        {
            return false;
        }

        // Weight constraints
        if (item.Weight > 20)
        {
            // Either the incoming item or any item already stacked over 20 blocks stacking.
            return false;
        }

        if (col.Any(i => i.Weight > 20))
        {
            return false;
        }

        // Length/height difference vs bottom item
        var minL = Math.Min(item.Length, col.Min(i => i.Length));
        // Compared across the whole column plus the item, not only the bottom item.
        var maxL = Math.Max(item.Length, col.Max(i => i.Length));
        if (maxL - minL > 100.0)
        {
            return false;
        }

        // A tolerance of 0.001 allows only floating-point noise.
        var minH = Math.Min(item.Height, col.Min(i => i.Height));
        var maxH = Math.Max(item.Height, col.Max(i => i.Height));

        // Require the same height (this removes shims but keeps constraints simpler)
        if (maxH - minH > 0.001)
        {
            return false;
        }

        // Internal height constraint
        if (ColumnInternalHeight(col) + item.Height + 25 > 1100.0)
        {
            // Example: a column of one 500-high item plus another 500 reaches 1025, which is
            // allowed. A third would reach 1550.
            return false;
        }

        return true;
    }

    /// <summary>
    /// The layer limit if the item joined the column: 1 when any is None, unlimited when all are
    /// Maximize, 2 otherwise.
    /// </summary>
    private int GetMaxLayersForColumnAfterAdd(List<ItemToPack> col, ItemToPack item)
    {
        if (item.StackingMode == PackingStackingMode.None)
        {
            return 1;
        }

        if (col.Any(i => i.StackingMode == PackingStackingMode.None))
        {
            return 1;
        }

        // A single non-Maximize item on either side caps the column at 2.
        if (item.StackingMode != PackingStackingMode.Maximize || !col.All(i => i.StackingMode == PackingStackingMode.Maximize))
        {
            return 2;
        }

        return int.MaxValue;
    }

    /// <summary>
    /// The same rule as GetMaxLayersForColumnAfterAdd applied to an existing column. It is used to
    /// check the final columns and the candidate splits.
    /// </summary>
    private int GetMaxLayersForColumn(List<ItemToPack> col)
    {
        if (col.Any((i) => i.StackingMode == PackingStackingMode.None))
        {
            return 1;
        }

        if (col.All((i) => i.StackingMode == PackingStackingMode.Maximize))
        {
            return int.MaxValue;
        }

        return 2;
    }

    /// <summary>
    /// Repeatedly splits the tallest column until the column height spread is at most 300. A length
    /// spread over 300 returns false at once. So do a tallest column of one item and a column with
    /// no valid split. Each split adds a column, and the loop is capped at 10000 tries.
    /// </summary>
    private bool NormalizeColumnsForGrouping(List<List<ItemToPack>> columns)
    {
        if (columns.Count <= 1)
        {
            return true;
        }

        // We try to reduce BOTH global deltas below 300mm by splitting the specific 
        // column that is currently causing the largest global delta.
        // We iterate a limited number of times to avoid infinite loops.
        for (var attempt = 0; attempt < 10000; attempt++)
        {
            // Deltas are recomputed on every try because each split changes the set of columns.
            var (dLTry, dHTry) = GetColumnGroupingDeltas(columns);

            // Splitting only shortens stacks and never changes a column's longest item, so a
            // length spread over 300 cannot be reduced here.
            if (dLTry > 300.0)
            {
                // Footprint tolerance cannot be fixed by stacking (stacking only adds height).
                // It must be handled by the main loop bringing different lengths together (it does not here).
                return false;
            }

            if (dHTry <= 300.0)
            {
                return true; // Success!
            }

            // Height delta is > 300. Find the tallest column and try to split it into two.
            var tallestIdx = IndexOfTallestColumn(columns);
            // The tallest column holds one item, so splitting cannot lower the largest height.
            if (tallestIdx < 0 || columns[tallestIdx].Count <= 1)
            {
                return false; // Cannot split a single item column
            }

            // Example: columns {300, 300, 300} at 950 and {300} give a spread of 650. One split
            // leaves 625 tallest. A second split gives all columns 300 and a spread of 0.
            if (!TrySplitColumnBest(columns, tallestIdx))
            {
                // The tallest column could not be split safely (e.g. it violates rules).
                return false;
            }
        }

        // If we reach here, the heights are still > 300 after 10000 iterations
        return false;
    }

    /// <summary>
    /// Tries each way of moving the last k items of a column into a new column. Splits that break
    /// the layer limits are skipped. The rest are scored with the same penalties as
    /// FindBestColumnToStackOn, with the height spread as the tie-breaker. Applies the best split
    /// in place and returns false when none is allowed.
    /// </summary>
    private bool TrySplitColumnBest(List<List<ItemToPack>> columns, int idxToSplit)
    {
        var colToSplit = columns[idxToSplit];
        var count = colToSplit.Count;
        if (count <= 1)
        {
            return false;
        }

        var bestScore = double.PositiveInfinity;
        var bestSplitK = -1; // k = number of items moved to the new column

        // Try all valid split points
        for (var k = 1; k < count; k++)
        {
            // splitIdx items stay in the column and k move to the new column.
            var splitIdx = count - k;
            var moved = count - splitIdx;

            // Both parts are copies, so the original list is untouched until the chosen split is
            // applied.
            var currentCol = colToSplit.GetRange(0, splitIdx);
            var newCol = colToSplit.GetRange(splitIdx, moved);

            var maxLayersCurrent = GetMaxLayersForColumn(currentCol);
            var maxLayersNew = GetMaxLayersForColumn(newCol);
            // A part may be skipped only when it still exceeds its own layer limit. An example is
            // a part with more than 2 items that are not all Maximize.
            if (currentCol.Count > maxLayersCurrent || newCol.Count > maxLayersNew)
            {
                continue;
            }

            // Evaluate
            columns[idxToSplit] = currentCol;
            // The split is placed into the real column list for scoring and undone right after.
            columns.Add(newCol);

            var (dLTry, dHTry) = GetColumnGroupingDeltas(columns);

            var dLp = Math.Max(0.0, dLTry - 300.0);
            var dHp = Math.Max(0.0, dHTry - 300.0);

            // The height spread breaks ties among splits that are already within both limits.
            var score = dHp * 1_000_000 + dLp * 10_000 + dHTry;

            // Restores the original column object so the next candidate starts from the same
            // state.
            columns.RemoveAt(columns.Count - 1);
            columns[idxToSplit] = colToSplit;

            // A strict comparison keeps the smallest k on equal scores.
            if (score < bestScore)
            {
                bestScore = score;
                bestSplitK = k;
            }
        }

        if (bestSplitK < 0)
        {
            return false;
        }

        // Apply the chosen split
        var bestSplitIdx = count - bestSplitK;
        // The original column list loses its top items in place, so the reference held in columns
        // stays valid.
        var bestMoved = count - bestSplitIdx;
        var movedCol = colToSplit.GetRange(bestSplitIdx, bestMoved);
        // The moved items are appended as a new last column.
        colToSplit.RemoveRange(bestSplitIdx, bestMoved);
        columns.Add(movedCol);

        return true;
    }

    /// <summary>
    /// Returns the first column with the greatest internal height, or -1 for an empty list.
    /// </summary>
    private int IndexOfTallestColumn(List<List<ItemToPack>> columns)
    {
        int best = -1;
        double bestH = double.NegativeInfinity;
        for (int e = 0; e < columns.Count; e++)
        {
            var h = ColumnInternalHeight(columns[e]);
            if (h > bestH)
            {
                bestH = h;
                best = e;
            }
        }
        return best;
    }

    /// <summary>
    /// Spreads between the longest and shortest column footprints, and the tallest and lowest
    /// internal heights. Returns zeros for zero or one column, so a single column never breaks a
    /// grouping limit.
    /// </summary>
    private (double deltaLength, double deltaHeight) GetColumnGroupingDeltas(List<List<ItemToPack>> columns)
    {
        if (columns.Count <= 1)
        {
            return (0, 0);
        }

        var minL = double.PositiveInfinity;
        var maxL = double.NegativeInfinity;
        var minH = double.PositiveInfinity;
        var maxH = double.NegativeInfinity;

        foreach (var col in columns)
        {
            var footL = ColumnFootprintLength(col);
            var intH = ColumnInternalHeight(col);

            if (footL < minL)
            {
                minL = footL;
            }

            if (footL > maxL)
            {
                maxL = footL;
            }

            if (intH < minH)
            {
                minH = intH;
            }

            if (intH > maxH)
            {
                maxH = intH;
            }
        }

        // Example: columns with footprint 1200 and 1000 and internal heights 825 and 400 give
        // (200, 425).
        return (maxL - minL, maxH - minH);

    }

    /// <summary>
    /// Footprint length of a column is its longest item.
    /// </summary>
    private static double ColumnFootprintLength(List<ItemToPack> col)
        => col.Max((i) => i.Length);

    /// <summary>
    /// Item heights plus 25 between each pair of neighbours. Example: two items of 400 give 825.
    /// </summary>
    private static double ColumnInternalHeight(List<ItemToPack> col)
        => col.Sum((i) => i.Height) + (col.Count - 1) * 25;

    /// <summary>
    /// Used only as the last tie-breaker when ordering columns.
    /// </summary>
    private static double ColumnTotalWeight(List<ItemToPack> col)
        => col.Sum((i) => i.Weight);

    /// <summary>
    /// Sort order for items within a column, bottom first: heavier items first, then taller, then
    /// longer. Equal items compare as 0 and keep no guaranteed order.
    /// </summary>
    private static int CompareBottomToTop(ItemToPack a, ItemToPack b)
    {
        // Bottom = strongest / heaviest / biggest base
        int cmp = b.Weight.CompareTo(a.Weight);
        if (cmp != 0)
        {
            return cmp;
        }

        cmp = b.Height.CompareTo(a.Height);
        if (cmp != 0)
        {
            return cmp;
        }

        cmp = b.Length.CompareTo(a.Length);

        return cmp;
    }
}
