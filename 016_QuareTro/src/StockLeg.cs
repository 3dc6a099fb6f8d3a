/*
 * Leg stock item made from a tube that must already be in the tube map; diameter and wall
 * thickness come from that tube. The tubes and headers a leg joins to start empty. A later pass
 * fills them through SetSupportedTubes and SetSupportedHeaders, from a joint association map keyed
 * by the leg's stock code. GetSupportedJoints then lists the joints recorded for one tube or
 * header.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using static AlvaNix.Utils;

namespace QuareTro
{
    [Serializable]
    public class StockLeg : StockItem
    {
        public StockTube OriginatingTube { get; }
        public double Weight { get; }
        public double Volume { get; }
        public double StraightSectionHeight { get; }
        public double OverallHeight { get; }
        public double OD => this.OriginatingTube.OD;
        public double Thickness => this.OriginatingTube.Thickness;
        public IReadOnlyCollection<JointedItem<StockTube>> SupportedTubes { get; private set; }
        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedHeaders { get; private set; }

        public StockLeg(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<string, StockTube> tubes, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            // A code missing from tubes throws KeyNotFoundException.
            this.OriginatingTube = tubes[Utils.ConvertTo<string>(reader["OriginatingTubeStockCode"])];
            this.Weight = Utils.ConvertTo<double>(reader["Weight"]);
            this.Volume = Utils.ConvertTo<double>(reader["Volume"]);
            this.StraightSectionHeight = Utils.ConvertTo<double>(reader["StraightSectionHeight"]);
            this.OverallHeight = Utils.ConvertTo<double>(reader["OverallHeight"]);
            // Keeps both lists non-null for legs that never get an association entry.
            this.SupportedTubes = Array.Empty<JointedItem<StockTube>>();
            this.SupportedHeaders = Array.Empty<JointedItem<StockPipe>>();
        }

        /// <summary>
        /// Lazy iterator, so nothing runs until it is enumerated. A null tube yields nothing.
        /// Otherwise it yields each recorded joint whose tube equals this one by stock code,
        /// through ==, so a tube paired with several joints gives several results.
        /// </summary>
        public IEnumerable<Joint> GetSupportedJoints(StockTube tube)
        {
            if (tube is null)
            {
                yield break;
            }
            foreach (var jointedItem in SupportedTubes)
            {
                if (jointedItem.Item == tube)
                {
                    yield return jointedItem.Joint;
                }
            }
        }

        /// <summary>
        /// Same rules as the tube overload, over SupportedHeaders.
        /// </summary>
        public IEnumerable<Joint> GetSupportedJoints(StockPipe header)
        {
            if (header is null)
            {
                yield break;
            }
            foreach (var jointedItem in SupportedHeaders)
            {
                if (jointedItem.Item == header)
                {
                    yield return jointedItem.Joint;
                }
            }
        }

        /// <summary>
        /// Each association pair is a tube stock code and a joint code. Pairs whose tube is not in
        /// tubes are skipped, but a joint code missing from joints throws KeyNotFoundException.
        /// Without an entry for this leg, the list stays as it was.
        /// </summary>
        internal void SetSupportedTubes(IDictionary<string, StockTube> tubes, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var jointedTubes))
            {
                var tempTubes = new HashSet<JointedItem<StockTube>>();
                foreach ((var tubeStockCode, var jointCode) in jointedTubes)
                {
                    if (tubes.TryGetValue(tubeStockCode, out var tube))
                    {
                        tempTubes.Add(new JointedItem<StockTube>(tube, joints[jointCode]));
                    }
                }
                // Shrinks capacity to the count, since the set is kept for the item's lifetime.
                tempTubes.TrimExcess();
                this.SupportedTubes = tempTubes;
            }
        }

        /// <summary>
        /// Same rules as SetSupportedTubes, with header codes looked up in headers.
        /// </summary>
        internal void SetSupportedHeaders(IDictionary<string, StockPipe> headers, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var jointedHeaders))
            {
                var tempHeaders = new HashSet<JointedItem<StockPipe>>();
                foreach ((var headerStockCode, var jointCode) in jointedHeaders)
                {
                    if (headers.TryGetValue(headerStockCode, out var header))
                    {
                        tempHeaders.Add(new JointedItem<StockPipe>(header, joints[jointCode]));
                    }
                }
                tempHeaders.TrimExcess();
                this.SupportedHeaders = tempHeaders;
            }
        }
    }
}
