/*
 * Holds the program's reference catalogue (customers, materials, fluids, norms, joints, stock
 * parts, packing, costs, machinery, transport) as read-only dictionaries and offers keyword search
 * over stock items and loose items. The internal constructor takes mutable dictionaries and
 * exposes each one through a read-only view. It then merges every stock category into one
 * StockItems map and wires the cross-references between entries: replacements, which parts fit
 * together through joints, drop-eliminator combinations, and fin-press capabilities for geometries
 * and fins. Steps that look items up in the merged map run only after that map is complete. The
 * two search methods read the maps without changing them.
 */
using AlvaNix;
using Renneren;

namespace QuareTro
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Read access to the catalogue; every member is a getter or a search except CurrencyRates, which
  /// callers can also replace.
  /// </summary>
  public interface IDataProvider
  {
    public SystemData SystemData { get; }

    public IReadOnlyDictionary<string, CustomerData> Customers { get; }

    public IReadOnlyDictionary<MaterialType, Material> Materials { get; }

    public IReadOnlyDictionary<HeatExchangerCode, HeatExchangerType> HeatExchangerTypes { get; }

    public IReadOnlyDictionary<GeometryType, Geometry> Geometries { get; }

    public IReadOnlyDictionary<CoatingType, Coating> Coatings { get; }

    public IReadOnlyDictionary<string, WorkingPosition> WokingPositions { get; }

    public IReadOnlyDictionary<InternalVectorCode, InternalVector> InternalFluids { get; }

    public IReadOnlyDictionary<ExternalVectorCode, ExternalVector> ExternalFluids { get; }

    public IReadOnlyDictionary<int, ProductNorm> ProductNorms { get; }

    public IReadOnlyDictionary<string, Joint> Joints { get; }

    public IReadOnlyDictionary<string, MaterialOrderInformation> MOIs { get; }

    public IReadOnlyDictionary<string, StockItem> GenericItems { get; }

    public IReadOnlyDictionary<string, StockFillerMetal> FillerMetals { get; }

    public IReadOnlyDictionary<string, StockBend> Bends { get; }

    public IReadOnlyDictionary<string, StockCap> Caps { get; }

    public IReadOnlyDictionary<string, StockCapillar> Capillars { get; }

    public IReadOnlyDictionary<string, StockConnectionEnd> ConnectionEnds { get; }

    public IReadOnlyDictionary<string, StockDefrostResistor> DefrostResistors { get; }

    public IReadOnlyDictionary<string, StockDistributor> Distributors { get; }

    public IReadOnlyDictionary<string, StockDropEliminator> DropEliminators { get; }

    public IReadOnlyDictionary<string, StockMetalSheet> MetalSheets { get; }

    public IReadOnlyDictionary<string, StockFin> Fins { get; }

    public IReadOnlyDictionary<string, StockPipe> Pipes { get; }

    public IReadOnlyDictionary<string, StockTube> Tubes { get; }

    public IReadOnlyDictionary<string, StockLeg> Legs { get; }

    public IReadOnlyDictionary<string, StockCapillarSocket> CapillarSockets { get; }

    public IReadOnlyDictionary<string, StockVent> Vents { get; }

    public IReadOnlyDictionary<string, StockItem> StockItems { get; }

    public IReadOnlyDictionary<string, LooseItemInfo> LooseItemsInfo { get; }

    public IEnumerable<LooseItemInfo> SearchLooseItemsInfo(string keyword);

    public IEnumerable<StockItem> SearchStockItems(string keyword, DateTime searchValidityTime);

    public IReadOnlyDictionary<PackingCode, PackingType> PackingTypes { get; }

    public IReadOnlyDictionary<ExtraCostType, ExtraCost> ExtraCosts { get; }

    public IReadOnlyDictionary<string, BaseMachinery> Machineries { get; }

    public IReadOnlyDictionary<TransportCode, TransportType> TransportTypes { get; }

    /// <summary>
    /// The only member with a setter, so a caller can swap in a whole new rate map after
    /// construction.
    /// </summary>
    public IReadOnlyDictionary<string, decimal> CurrencyRates { get; set; }
  }

  /// <summary>
  /// Built once by its constructor; afterwards only CurrencyRates can be reassigned through the
  /// class's own members.
  /// </summary>
  [Serializable]
  public sealed class DBDataProvider : IDataProvider
  {
    public SystemData SystemData { get; }

    public IReadOnlyDictionary<string, CustomerData> Customers { get; }

    public IReadOnlyDictionary<MaterialType, Material> Materials { get; }

    public IReadOnlyDictionary<HeatExchangerCode, HeatExchangerType> HeatExchangerTypes { get; }

    public IReadOnlyDictionary<GeometryType, Geometry> Geometries { get; }

    public IReadOnlyDictionary<CoatingType, Coating> Coatings { get; }

    public IReadOnlyDictionary<string, WorkingPosition> WokingPositions { get; }

    public IReadOnlyDictionary<InternalVectorCode, InternalVector> InternalFluids { get; }

    public IReadOnlyDictionary<ExternalVectorCode, ExternalVector> ExternalFluids { get; }

    public IReadOnlyDictionary<int, ProductNorm> ProductNorms { get; }

    public IReadOnlyDictionary<string, Joint> Joints { get; }

    public IReadOnlyDictionary<string, MaterialOrderInformation> MOIs { get; }

    public IReadOnlyDictionary<string, StockItem> GenericItems { get; }

    public IReadOnlyDictionary<string, StockFillerMetal> FillerMetals { get; }

    public IReadOnlyDictionary<string, StockBend> Bends { get; }

    public IReadOnlyDictionary<string, StockCap> Caps { get; }

    public IReadOnlyDictionary<string, StockCapillar> Capillars { get; }

    public IReadOnlyDictionary<string, StockConnectionEnd> ConnectionEnds { get; }

    public IReadOnlyDictionary<string, StockDefrostResistor> DefrostResistors { get; }

    public IReadOnlyDictionary<string, StockDistributor> Distributors { get; }

    public IReadOnlyDictionary<string, StockDropEliminator> DropEliminators { get; }

    public IReadOnlyDictionary<string, StockMetalSheet> MetalSheets { get; }

    public IReadOnlyDictionary<string, StockFin> Fins { get; }

    public IReadOnlyDictionary<string, StockPipe> Pipes { get; }

    public IReadOnlyDictionary<string, StockTube> Tubes { get; }

    public IReadOnlyDictionary<string, StockLeg> Legs { get; }

    public IReadOnlyDictionary<string, StockCapillarSocket> CapillarSockets { get; }

    public IReadOnlyDictionary<string, StockVent> Vents { get; }

    /// <summary>
    /// Union of all stock categories keyed by stock code; it is the same dictionary object the
    /// constructor fills, so lookups here see parts of every category.
    /// </summary>
    public IReadOnlyDictionary<string, StockItem> StockItems { get; }

    public IReadOnlyDictionary<string, LooseItemInfo> LooseItemsInfo { get; }

    public IReadOnlyDictionary<PackingCode, PackingType> PackingTypes { get; }

    public IReadOnlyDictionary<ExtraCostType, ExtraCost> ExtraCosts { get; }

    public IReadOnlyDictionary<string, BaseMachinery> Machineries { get; }

    public IReadOnlyDictionary<TransportCode, TransportType> TransportTypes { get; }

    public IReadOnlyDictionary<string, decimal> CurrencyRates { get; set; }

    /// <summary>
    /// Each argument is cast, not copied, to IReadOnlyDictionary, so the cast succeeds only if the
    /// concrete object implements both interfaces, and an object that doesn't throws
    /// InvalidCastException here. Because a reference cast keeps the same object, later changes the
    /// caller makes to these dictionaries show through the properties. The order of the steps below
    /// matters, because replacement and combination lookups need the merged map to be full first.
    /// </summary>
    internal DBDataProvider(SystemData systemData, IDictionary<string, CustomerData> customers, IDictionary<MaterialType, Material> materials, IDictionary<InternalVectorCode, InternalVector> intFluids, IDictionary<ExternalVectorCode, ExternalVector> extFluids, IDictionary<int, ProductNorm> norms, IDictionary<string, Joint> joints, IDictionary<string, WorkingPosition> workingPos, IDictionary<CoatingType, Coating> coatings, IDictionary<HeatExchangerCode, HeatExchangerType> heTypes, IDictionary<string, MaterialOrderInformation> mois, IDictionary<string, StockFillerMetal> stockFillerMetals, IDictionary<string, StockItem> stockGenericItems, IDictionary<string, StockBend> bends, IDictionary<string, StockCapillar> capillars, IDictionary<string, StockCap> caps, IDictionary<string, StockConnectionEnd> connEnd, IDictionary<string, StockDefrostResistor> def, IDictionary<string, StockDistributor> distributors, IDictionary<string, StockDropEliminator> dropElim, IDictionary<string, StockMetalSheet> metalSheets, IDictionary<string, StockFin> fins, IDictionary<string, StockPipe> pipes, IDictionary<string, StockTube> tubes, IDictionary<string, StockLeg> legs, IDictionary<string, StockCapillarSocket> capillarSockets, IDictionary<string, StockVent> vents, IDictionary<GeometryType, Geometry> geomTypes, IDictionary<string, ISet<(string, string)>> stockJointsAssoc, IDictionary<PackingCode, PackingType> packingTypes, IDictionary<ExtraCostType, ExtraCost> extraCosts, IDictionary<string, BaseMachinery> machineries, IDictionary<TransportCode, TransportType> transportTypes, IDictionary<string, LooseItemInfo> looseItemsInfo)
    {
      // 1024 is only an initial capacity; the dictionary grows if the categories hold more
      // entries.
      var stockItems = new Dictionary<string, StockItem>(1024);

      this.SystemData = systemData;
      this.Customers = (IReadOnlyDictionary<string, CustomerData>)customers;
      this.HeatExchangerTypes = (IReadOnlyDictionary<HeatExchangerCode, HeatExchangerType>)heTypes;
      this.Materials = (IReadOnlyDictionary<MaterialType, Material>)materials;
      this.Geometries = (IReadOnlyDictionary<GeometryType, Geometry>)geomTypes;
      this.Coatings = (IReadOnlyDictionary<CoatingType, Coating>)coatings;
      this.InternalFluids = (IReadOnlyDictionary<InternalVectorCode, InternalVector>)intFluids;
      this.ExternalFluids = (IReadOnlyDictionary<ExternalVectorCode, ExternalVector>)extFluids;
      this.ProductNorms = (IReadOnlyDictionary<int, ProductNorm>)norms;
      this.Joints = (IReadOnlyDictionary<string, Joint>)joints;
      this.WokingPositions = (IReadOnlyDictionary<string, WorkingPosition>)workingPos;
      this.MOIs = (IReadOnlyDictionary<string, MaterialOrderInformation>)mois;
      this.GenericItems = (IReadOnlyDictionary<string, StockItem>)stockGenericItems;
      this.FillerMetals = (IReadOnlyDictionary<string, StockFillerMetal>)stockFillerMetals;
      this.Bends = (IReadOnlyDictionary<string, StockBend>)bends;
      this.Capillars = (IReadOnlyDictionary<string, StockCapillar>)capillars;
      this.Caps = (IReadOnlyDictionary<string, StockCap>)caps;
      this.ConnectionEnds = (IReadOnlyDictionary<string, StockConnectionEnd>)connEnd;
      this.DefrostResistors = (IReadOnlyDictionary<string, StockDefrostResistor>)def;
      this.Distributors = (IReadOnlyDictionary<string, StockDistributor>)distributors;
      this.DropEliminators = (IReadOnlyDictionary<string, StockDropEliminator>)dropElim;
      this.MetalSheets = (IReadOnlyDictionary<string, StockMetalSheet>)metalSheets;
      this.Fins = (IReadOnlyDictionary<string, StockFin>)fins;
      this.Pipes = (IReadOnlyDictionary<string, StockPipe>)pipes;
      this.Tubes = (IReadOnlyDictionary<string, StockTube>)tubes;
      this.Legs = (IReadOnlyDictionary<string, StockLeg>)legs;
      this.CapillarSockets = (IReadOnlyDictionary<string, StockCapillarSocket>)capillarSockets;
      this.Vents = (IReadOnlyDictionary<string, StockVent>)vents;
      this.PackingTypes = (IReadOnlyDictionary<PackingCode, PackingType>)packingTypes;
      this.ExtraCosts = (IReadOnlyDictionary<ExtraCostType, ExtraCost>)extraCosts;
      this.Machineries = (IReadOnlyDictionary<string, BaseMachinery>)machineries;
      this.TransportTypes = (IReadOnlyDictionary<TransportCode, TransportType>)transportTypes;
      this.LooseItemsInfo = (IReadOnlyDictionary<string, LooseItemInfo>)looseItemsInfo;

      // Assigned while still empty; the loops below fill this same object, so the property ends up
      // holding every merged entry.
      this.StockItems = stockItems;

      // Rates are not a constructor input; they start empty until a caller assigns a map.
      this.CurrencyRates = new Dictionary<string, decimal>();

      // Merging uses the indexer rather than Add, so a stock code present in two categories does
      // not throw. The later loop wins instead: a code found in both GenericItems and Vents ends
      // up mapped to the Vents item.
      foreach (var item in this.GenericItems)
        stockItems[item.Key] = item.Value;

      foreach (var s in this.FillerMetals)
        stockItems[s.Key] = s.Value;

      foreach (var s in this.Bends)
        stockItems[s.Key] = s.Value;

      foreach (var s in this.Capillars)
        stockItems[s.Key] = s.Value;

      foreach (var c in this.Caps)
        stockItems[c.Key] = c.Value;

      foreach (var e in this.ConnectionEnds)
        stockItems[e.Key] = e.Value;

      foreach (var d in this.DefrostResistors)
        stockItems[d.Key] = d.Value;

      foreach (var i in this.Distributors)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.DropEliminators)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.MetalSheets)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.Fins)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.Pipes)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.Tubes)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.Legs)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.CapillarSockets)
        stockItems[i.Key] = i.Value;

      foreach (var i in this.Vents)
        stockItems[i.Key] = i.Value;

      // Replacements are resolved only after the merge, so an item of one category can be linked
      // to a replacement from any other category.
      foreach (var stock in this.GenericItems.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.FillerMetals.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Bends.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Capillars.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Caps.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.ConnectionEnds.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.DefrostResistors.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Distributors.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.DropEliminators.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.MetalSheets.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Fins.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Pipes.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Tubes.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Legs.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.CapillarSockets.Values)
        stock.SetReplacement(stockItems);

      foreach (var stock in this.Vents.Values)
        stock.SetReplacement(stockItems);

      // Compatibility wiring: each call receives the target category's raw dictionary plus all
      // joints and stockJointsAssoc, which is keyed by string and holds sets of string pairs.
      // These calls run after the replacement step, and each category is wired against the
      // specific category it connects to. For example, pipes are wired to caps, connection ends,
      // legs and tubes, other pipes, and vents.
      foreach (var stock in this.ConnectionEnds.Values)
        stock.SetSupportedHeaders(pipes, joints, stockJointsAssoc);

      foreach (var stock in this.ConnectionEnds.Values)
        stock.SetSupportedConnEnds(connEnd, joints, stockJointsAssoc);

      foreach (var stock in this.Pipes.Values)
        stock.SetSupportedCaps(caps, joints, stockJointsAssoc);

      foreach (var stock in this.Pipes.Values)
        stock.SetSupportedConnEnds(connEnd, joints, stockJointsAssoc);

      foreach (var stock in this.Pipes.Values)
        stock.SetSupportedLegsAndTubes(legs, joints, stockJointsAssoc);

      foreach (var stock in this.Pipes.Values)
        stock.SetSupportedConnAndHeaders(pipes, joints, stockJointsAssoc);

      foreach (var stock in this.Pipes.Values)
        stock.SetSupportedVents(vents, joints, stockJointsAssoc);

      // Tubes are wired from both sides. Bends, legs and capillar sockets record the tubes they
      // accept, and each tube records its legs, bends and capillar sockets in the calls below.
      foreach (var stock in this.Bends.Values)
        stock.SetSupportedTubes(tubes, joints, stockJointsAssoc);

      foreach (var stock in this.Legs.Values)
        stock.SetSupportedTubes(tubes, joints, stockJointsAssoc);

      foreach (var stock in this.Legs.Values)
        stock.SetSupportedHeaders(pipes, joints, stockJointsAssoc);

      foreach (var stock in this.CapillarSockets.Values)
        stock.SetSupportedCapillars(capillars, joints, stockJointsAssoc);

      foreach (var stock in this.CapillarSockets.Values)
        stock.SetSupportedTubes(tubes, joints, stockJointsAssoc);

      foreach (var stock in this.Tubes.Values)
        stock.SetSupportedLegsAndHeaders(legs, joints, stockJointsAssoc);

      foreach (var stock in this.Tubes.Values)
        stock.SetSupportedBends(bends, joints, stockJointsAssoc);

      foreach (var stock in this.Tubes.Values)
        stock.SetSupportedCapillarSocketsAndCapillars(capillarSockets, joints, stockJointsAssoc);

      // Capillars are linked to capillar sockets, tubes and distributors, and distributors are
      // linked back to capillars in the next step.
      foreach (var stock in this.Capillars.Values)
        stock.SetSupportedCapillarSocketsAndTubes(capillarSockets, joints, stockJointsAssoc);

      foreach (var stock in this.Capillars.Values)
        stock.SetSupportedDistributors(distributors, joints, stockJointsAssoc);

      foreach (var stock in this.Distributors.Values)
        stock.SetSupportedCapillars(capillars, joints, stockJointsAssoc);

      foreach (var stock in this.Caps.Values)
        stock.SetSupportedHeaders(pipes, joints, stockJointsAssoc);

      foreach (var stock in this.Vents.Values)
        stock.SetSupportedConnections(pipes, joints, stockJointsAssoc);

      // Unlike the joint-based wiring, drop eliminators receive the whole merged stock map, so a
      // combination can refer to a part of any category.
      foreach (var stock in this.DropEliminators.Values)
        stock.SetSupportedComb(stockItems);

      // Takes the machineries whose phase type is the fin-press phase, then casts them to
      // FinPress. The query is deferred: it runs again each time it is enumerated, and if a
      // matching entry is not a FinPress it throws InvalidCastException at enumeration, not here.
      var finpress = machineries.Values.Where(t => t.PhaseType == ManufacturingPhaseType.ET_DX_FIN_PRESS).Cast<FinPress>();

      // Every geometry gets the same fin-press sequence and works out its own capabilities from
      // it.
      foreach (var geo in this.Geometries.Values)
        geo.SetGeometryCapabilities(finpress);

      // Flattens the capabilities of all fin presses; a fin named by several capabilities gets
      // SetFinShape called once for each, in enumeration order.
      foreach (var geoCaps in finpress.SelectMany(t => t.Capabilities))
      {
        // The indexer throws KeyNotFoundException if a capability names a fin code that is not in
        // Fins.
        this.Fins[geoCaps.StockFin.StockCode].SetFinShape(geoCaps.SupportedFinShapes);
      }
    }


    /// <summary>
    /// The keyword is lower-cased with invariant rules, trimmed, and split on space, hyphen,
    /// underscore and slash, with empty pieces dropped. Input whose trimmed length is under 3, or
    /// that has no tokens, gives an empty result: "a/" has length 2 and returns nothing, while
    /// "ab-c" passes with tokens "ab" and "c". A null keyword throws NullReferenceException.
    /// </summary>
    public IEnumerable<LooseItemInfo> SearchLooseItemsInfo(string keyword)
    {
      keyword = keyword.ToLowerInvariant().Trim();
      var keywords = keyword.Split(new[] { ' ', '-', '_', '/' }, StringSplitOptions.RemoveEmptyEntries);

      if (keywords.Length == 0 || keyword.Length < 3)
        return Enumerable.Empty<LooseItemInfo>();

      // Lazy filter over the live dictionary: nothing is evaluated until the caller enumerates,
      // and each enumeration re-reads the current values.
      return this.LooseItemsInfo.Values.Where(v =>
      {
        string description = v.Description.ToLower().Trim();

        // There are two ways to match. Either the code starts with the whole lower-cased keyword,
        // including separators, or the lowered description contains every token in any order. For
        // "Fin 0.1 Alu", the tokens "fin", "0.1" and "alu" all have to appear somewhere in the
        // description. Codes are compared as stored, so a code with upper-case letters cannot
        // match by prefix.
        return v.Code.StartsWith(keyword) || keywords.All(n => description.Contains(n));
      });
    }

    /// <summary>
    /// Same tokenizing and minimum-length rule as SearchLooseItemsInfo, applied to the merged
    /// StockItems map. searchValidityTime decides which deprecated items are still searchable.
    /// </summary>
    public IEnumerable<StockItem> SearchStockItems(string keyword, DateTime searchValidityTime)
    {
      keyword = keyword.ToLowerInvariant().Trim();
      var keywords = keyword.Split(new[] { ' ', '-', '_', '/' }, StringSplitOptions.RemoveEmptyEntries);

      if (keywords.Length == 0 || keyword.Length < 3)
        return Enumerable.Empty<StockItem>();

      // Deferred like the loose-item search, so it reads StockItems as they stand when the result
      // is enumerated.
      return this.StockItems.Values.Where(v =>
      {
        string description = v.Description.ToLower().Trim();

        // Fake items never match. An item with no deprecation date is always eligible. A dated
        // item is eligible only if its date is strictly after searchValidityTime, so an item
        // deprecated exactly at that time is excluded.
        if (!v.IsFake && (!v.DeprecationDate.HasValue || v.DeprecationDate > searchValidityTime))
          return v.StockCode.StartsWith(keyword) || keywords.All(n => description.Contains(n));

        return false;
      });
    }
  }
}
