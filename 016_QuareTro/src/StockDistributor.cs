/*
 * Models a refrigerant distributor stock item with its connection and capillar diameters, hole
 * count and physical data. At construction it picks, from a table keyed by capillar OD, the height
 * to use for each count of fed lines. Capillar compatibility starts empty and is filled by
 * SetSupportedCapillars from the joint-association map, after which GetSupportedJoints filters it
 * for a given capillar.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro
{
    [Serializable]
    public class StockDistributor : StockItem
    {
        /// <summary>
        /// Maps a fed-lines count to a height, taken from the row of the shared table matching this
        /// distributor's ODcapillar.
        /// </summary>
        private readonly IDictionary<int, double> distribHeights;

        public double ODconn { get; }
        public double ODcapillar { get; }
        public double OD { get; }
        public double Weight { get; }
        public double Volume { get; }
        public double Length { get; }
        public int CapillarHolesCount { get; }

        public IReadOnlyCollection<JointedItem<StockCapillar>> SupportedCapillars { get; private set; }

        public StockDistributor(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<double, IDictionary<int, double>> distribHeights, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            CapillarHolesCount = reader["CapillarHolesCount"].ConvertTo<int>();
            OD = reader["OD"].ConvertTo<double>();
            ODcapillar = reader["ODcapillar"].ConvertTo<double>();
            ODconn = reader["ODconn"].ConvertTo<double>();
            Length = reader["Length"].ConvertTo<double>();
            Weight = reader["Weight"].ConvertTo<double>();
            Volume = reader["Volume"].ConvertTo<double>();

            SupportedCapillars = Array.Empty<JointedItem<StockCapillar>>();

            // The lookup needs an exact double key equal to ODcapillar. A missing key throws
            // KeyNotFoundException during construction.
            this.distribHeights = distribHeights[ODcapillar];
        }

        /// <summary>
        /// Renders the OD and the hole count twice. For example, OD 12.7 with 6 holes gives
        /// "12.7-6x6".
        /// </summary>
        public override string ToString() => $"{OD}-{CapillarHolesCount}x{CapillarHolesCount}";

        /// <summary>
        /// An unknown fed-lines count returns 0 instead of throwing, so callers cannot tell a
        /// missing entry from a stored zero height.
        /// </summary>
        public double GetHeightFromFedLines(int fedLinesCount)
        {
            if (!distribHeights.TryGetValue(fedLinesCount, out var height))
                return 0;
            return height;
        }

        public IEnumerable<Joint> GetSupportedJoints(StockCapillar capillar)
        {
            foreach (var jointedCapillar in SupportedCapillars)
                if (jointedCapillar.Item == capillar)
                    yield return jointedCapillar.Joint;
        }

        /// <summary>
        /// Unknown capillar codes are skipped and unknown joint codes throw. Without a map entry
        /// for StockCode, SupportedCapillars stays empty.
        /// </summary>
        internal void SetSupportedCapillars(IDictionary<string, StockCapillar> capillars,
                                            IDictionary<string, Joint> joints,
                                            IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(StockCode, out var suppCapillarsJoints))
            {
                var tls = new HashSet<JointedItem<StockCapillar>>();
                foreach (var (capillarStockCode, jointCode) in suppCapillarsJoints)
                    if (capillars.TryGetValue(capillarStockCode, out var capillar))
                        tls.Add(new JointedItem<StockCapillar>(capillar, joints[jointCode]));
                tls.TrimExcess();
                SupportedCapillars = tls;
            }
        }
    }
}
