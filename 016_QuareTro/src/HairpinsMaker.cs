/*
 * Reads hairpin-machine capability rows at construction and groups them by geometry and stock
 * tube, so later queries only scan the rows for one pair. Each row becomes a
 * HairpinsMakerCapabilities object, which resolves its geometry and tube through the maps passed
 * in. GetCapabilities then narrows the rows for that pair by pressure-equipment category and
 * governing laws. The tuple key compares geometries with Geometry.Equals, which matches on Code,
 * so an equal geometry with a different instance finds the same entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    [Serializable]
    public sealed class HairpinsMaker : BaseMachinery
    {
        /// <summary>
        /// Each list holds every row read for its pair, in reader order; no pair maps to an empty
        /// list.
        /// </summary>
        private readonly IDictionary<(Geometry geometry, StockTube stockTube), ICollection<HairpinsMakerCapabilities>> capabilitiesMap;

        public HairpinsMaker(
            IDataReader reader,
            IDataReader capabilitiesReader,
            IDictionary<GeometryType, Geometry> geometryTypes,
            IDictionary<string, StockTube> stockTubes) : base(reader)
        {
            capabilitiesMap = new Dictionary<(Geometry geometry, StockTube stockTube), ICollection<HairpinsMakerCapabilities>>();

            // Reads all remaining rows, so the reader is exhausted when the constructor returns.
            while(capabilitiesReader.Read())
            {
                var capabilities = new HairpinsMakerCapabilities(capabilitiesReader, geometryTypes, stockTubes);

                // The first row for a pair creates and stores the list, and later rows for that
                // pair append to that same instance.
                if(!capabilitiesMap.TryGetValue((capabilities.Geometry, capabilities.StockTube), out var capabilitiesList))
                {
                    capabilitiesList = new List<HairpinsMakerCapabilities>();

                    capabilitiesMap[(capabilities.Geometry, capabilities.StockTube)] = capabilitiesList;
                }

                capabilitiesList.Add(capabilities);
            }
        }

        /// <summary>
        /// Gets the full list of tubes supported for hairpinning
        /// </summary>
        public IEnumerable<HairpinsMakerCapabilities> Capabilities => capabilitiesMap.Values.SelectMany(v => v);

        public HairpinsMakerCapabilities GetCapabilities(Geometry geometry, StockTube stockTube, PedCategory pedCategory, GoverningLaws governingLaws)
        {
            // Returns null when the pair is unknown or no row matches. A row matches when its
            // category is at least the requested one and its laws contain every flag requested.
            // SingleOrDefault throws if two rows match, for example two rows of different
            // categories that are both at or above the request.
            return capabilitiesMap.TryGetValue((geometry, stockTube), out var list)
                ? list.SingleOrDefault(v => v.PedCategory >= pedCategory && v.GoverningLaws.HasFlag(governingLaws))
                : null;
        }
    }

    [Serializable]
    public sealed class HairpinsMakerCapabilities
    {
        public HairpinsMakerCapabilities(
            IDataReader reader,
            IDictionary<GeometryType, Geometry> geometryTypes,
            IDictionary<string, StockTube> stockTubes)
        {
            // Throws KeyNotFoundException when the row's geometry or tube code is missing from the
            // given maps.
            Geometry = geometryTypes[reader["IdGeometry"].ConvertTo<GeometryType>()];
            StockTube = stockTubes[reader["TubeStockCode"].ConvertTo<string>()];

            GoverningLaws = reader["GoverningLaws"].ConvertTo<GoverningLaws>();
            PedCategory = reader["PedCategory"].ConvertTo<PedCategory>();
            MaxHairpinLength = reader["MaxHairpinLength"].ConvertTo<double>();
            MaxTubeLength = reader["MaxTubeLength"].ConvertTo<double>();
            MaxFedLinesCount = reader["MaxFedLinesCount"].ConvertTo<int>();
            ConcurrentHairpinsCount = reader["ConcurrentHairpinsCount"].ConvertTo<int>();
            NeedsHeatTreatment = reader["NeedsHeatTreatment"].ConvertTo<bool>();
            IsAutoCutting = reader["IsAutoCutting"].ConvertTo<bool>();
            WorkingMode = reader["WorkingMode"].ConvertTo<HairpinMakerWorkingMode>();
        }

        public Geometry Geometry { get; }

        public StockTube StockTube { get; }

        public PedCategory PedCategory { get; }

        public GoverningLaws GoverningLaws { get; }

        public bool NeedsHeatTreatment { get; }

        public int MaxFedLinesCount { get; }

        public double MaxHairpinLength { get; }

        public double MaxTubeLength { get; }

        public int ConcurrentHairpinsCount { get; }

        public bool IsAutoCutting { get; }

        public HairpinMakerWorkingMode WorkingMode { get; }
    }
}
