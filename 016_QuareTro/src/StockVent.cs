/*
 * Models a vent stock item read from one data-reader row, with its type, outer and hole diameters,
 * projection, and the pipes it can be jointed to. The connection list starts empty, and
 * SetSupportedConnections fills it from the shared association map keyed by this vent's stock
 * code, resolving each pair against the pipe and joint lookups.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro
{
    /// <summary>
    /// Represents a possible vent to be used.
    /// </summary>
    [Serializable]
    public class StockVent : StockItem
    {
        public VentType Type { get; }
        public double OD { get; }
        public double HoleD { get; }
        public double Projection { get; }

        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedConnections { get; private set; }

        public StockVent(IDataReader reader,
                          IDictionary<MaterialType, Material> materials,
                          IDictionary<string, MaterialOrderInformation> mois,
                          IDictionary<int, ProductNorm> normAssociations,
                          IEnumerable<(string, int)> stockCodeNormAss,
                          IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            Type = Utils.ConvertTo<VentType>(reader["VentType"]);
            OD = Utils.ConvertTo<double>(reader["OD"]);
            HoleD = Utils.ConvertTo<double>(reader["HoleD"]);
            Projection = Utils.ConvertTo<double>(reader["Projection"]);

            // init with naive default values
            SupportedConnections = Array.Empty<JointedItem<StockPipe>>();
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockPipe connection)
        {
            // A null pipe ends the lazy sequence at once, so callers get an empty result instead
            // of a comparison against null.
            if (connection == null)
                yield break;

            foreach (var jConn in SupportedConnections)
            {
                if (jConn.Item == connection)
                    yield return jConn.Joint;
            }
        }

        internal void SetSupportedConnections(IDictionary<string, StockPipe> connections, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            // Pipe codes not in connections are skipped, and a joint sign not in joints throws
            // KeyNotFoundException. Without an entry for this stock code, the list keeps its
            // current value, which is empty by default. This list is kept apart from the pipe's
            // own SupportedVents, which the pipe's own Set method fills.
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocPipe))
            {
                var temp = new HashSet<JointedItem<StockPipe>>();
                foreach (var _spec in assocPipe)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (connections.TryGetValue(stockCode, out var conn))
                        temp.Add(new JointedItem<StockPipe>(conn, joints[jointSign]));
                }
                temp.TrimExcess();
                this.SupportedConnections = temp;
            }
        }
    }
}
