/*
 * Models a capillar socket stock item whose OD and thickness are not stored but read through the
 * tube it was made from. It also keeps its weight, volume and height. The tube and capillar
 * compatibility lists start empty and are filled by the internal setters from the
 * joint-association map. The capillar side reads this socket's SupportedTubes to build its own
 * tube set, so SetSupportedTubes should run before that step.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro
{
    [Serializable]
    public class StockCapillarSocket : StockItem
    {
        public StockTube OriginatingTube { get; }
        public double Weight { get; }
        public double Volume { get; }
        public double Height { get; }

        /// <summary>
        /// OD and Thickness always reflect the originating tube's current values, so two sockets
        /// from one tube report identical dimensions.
        /// </summary>
        public double OD => OriginatingTube.OD;
        public double Thickness => OriginatingTube.Thickness;

        public IReadOnlyCollection<JointedItem<StockTube>> SupportedTubes { get; private set; }
        public IReadOnlyCollection<JointedItem<StockCapillar>> SupportedCapillars { get; private set; }

        public StockCapillarSocket(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<string, StockTube> tubes, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            // The tube indexer throws KeyNotFoundException when the row names a tube stock code
            // not yet loaded, so tubes must be built before sockets.
            OriginatingTube = tubes[reader["OriginatingTubeStockCode"].ConvertTo<string>()];
            Weight = reader["Weight"].ConvertTo<double>();
            Volume = reader["Volume"].ConvertTo<double>();
            Height = reader["Height"].ConvertTo<double>();

            SupportedTubes = Array.Empty<JointedItem<StockTube>>();
            SupportedCapillars = Array.Empty<JointedItem<StockCapillar>>();
        }

        public IEnumerable<Joint> GetSupportedJoints(StockTube tube)
        {
            // A null tube yields an empty sequence rather than comparing entries against null.
            if (tube == null)
                yield break;
            foreach (var jointedTube in SupportedTubes)
                if (jointedTube.Item == tube)
                    yield return jointedTube.Joint;
        }

        public IEnumerable<Joint> GetSupportedJoints(StockCapillar capillar)
        {
            if (capillar == null)
                yield break;
            foreach (var jointedCapillar in SupportedCapillars)
                if (jointedCapillar.Item == capillar)
                    yield return jointedCapillar.Joint;
        }

        /// <summary>
        /// A tube code not present in tubes is ignored, while an unknown joint code throws.
        /// Duplicate (tube, joint) pairs collapse in the HashSet according to JointedItem's
        /// equality.
        /// </summary>
        internal void SetSupportedTubes(IDictionary<string, StockTube> tubes,
                                        IDictionary<string, Joint> joints,
                                        IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(StockCode, out var suppTubesJoints))
            {
                var tls = new HashSet<JointedItem<StockTube>>();
                foreach (var (tubeStockCode, jointCode) in suppTubesJoints)
                    if (tubes.TryGetValue(tubeStockCode, out var tube))
                        tls.Add(new JointedItem<StockTube>(tube, joints[jointCode]));
                tls.TrimExcess();
                SupportedTubes = tls;
            }
        }

        /// <summary>
        /// Same resolution rule as SetSupportedTubes, applied to capillars. Without a map entry for
        /// StockCode, SupportedCapillars stays empty.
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
