/*
 * Models a finned tube stock item read from one data-reader row, with its expanded diameter,
 * length limits, fin flags and the metal sheets it refers to by stock code. As with pipes, the
 * constructor leaves every compatibility list empty, and the internal Set methods fill them from a
 * shared association map keyed by this tube's stock code. Headers and capillars are not listed
 * directly but derived through the legs and capillar sockets, so those parts' own lists must be
 * set before the tube's. The public lookups filter the stored lists lazily and check membership
 * before pairing joints.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Represents a possible finned tube to be used.
    /// </summary>
    [Serializable]
    public class StockTube : StockItem
    {
        /// <summary>
        /// Where should this pipe be used
        /// </summary>
        public PipeHETypeUsage HETypeUsage { get; }

        public double OD { get; }
        public double ODAfterExpansion { get; }
        public double Thickness { get; }
        public double MaxLength { get; }
        public double MaxPressure { get; }
        public double Shortening { get; }
        public double ExtraLength { get; }
        public bool NeedsBringBackFin { get; }
        public bool SupportsBareTubes { get; }
        public bool IsRifled { get; }
        public bool IsCoil { get; }
        public StockMetalSheet BareTubesBringBackFin { get; }
        public bool HasBareTubesBringBackFin
        {
            // True only when the constructor resolved a bring-back fin sheet from a non-null stock
            // code.
            get { return BareTubesBringBackFin != null; }
        }

        public IReadOnlyCollection<JointedItem<StockLeg>> SupportedLegs { get; private set; }

        public IReadOnlyCollection<JointedItem<StockBend>> SupportedBends { get; private set; }

        public IReadOnlyCollection<JointedItem<StockCapillarSocket>> SupportedCapillarSockets { get; private set; }

        /// <summary>
        /// Each entry pairs a header with two joints: first the joint stored on the connecting
        /// leg's header entry, then the tube's own joint to that leg.
        /// </summary>
        public IReadOnlyCollection<DoubleJointedItem<StockPipe>> SupportedHeaders { get; private set; }
        public IReadOnlyCollection<DoubleJointedItem<StockCapillar>> SupportedCapillars { get; private set; }

        public StockMetalSheet DefaultFrameMetalSheet { get; }

        /// <summary>
        /// Wall thickness is taken off both sides, so OD 16 with thickness 0.5 gives 15. The
        /// expanded variant uses ODAfterExpansion the same way, so 16.4 gives 15.4.
        /// </summary>
        public double InnerDiam { get { return this.OD - (2 * this.Thickness); } }
        public double InnerDiamAfterExpansion { get { return this.ODAfterExpansion - (2 * this.Thickness); } }

        public StockTube(IDataReader reader,
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, StockMetalSheet> metalSheets,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> normAssociations,
            IEnumerable<(string, int)> stockCodeNormAss,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            var frameStockCode = Utils.ConvertTo<string>(reader["DefaultFrameStockCode"]);
            var bareTubesBFStockCode = Utils.ConvertTo<string>(reader["BareTubesBringBackFin"]);

            this.HETypeUsage = Utils.ConvertTo<PipeHETypeUsage>(reader["HETypeUsage"]);
            this.OD = Utils.ConvertTo<double>(reader["OD"]);
            this.ODAfterExpansion = Utils.ConvertTo<double>(reader["ODAfterExpansion"]);
            this.Thickness = Utils.ConvertTo<double>(reader["Thickness"]);
            this.MaxLength = Utils.ConvertTo<double>(reader["MaxLength"]);
            this.MaxPressure = Utils.ConvertTo<double>(reader["MaxPressure"]);
            this.Shortening = Utils.ConvertTo<double>(reader["Shortening"]);
            this.ExtraLength = Utils.ConvertTo<double>(reader["ExtraLength"]);
            this.NeedsBringBackFin = Utils.ConvertTo<bool>(reader["NeedsBringBackFin"]);
            this.SupportsBareTubes = Utils.ConvertTo<bool>(reader["SupportsBareTubes"]);
            this.IsRifled = Utils.ConvertTo<bool>(reader["IsRifled"]);
            this.IsCoil = Utils.ConvertTo<bool>(reader["IsCoil"]);

            // Both sheets are looked up by stock code. The frame code must exist in metalSheets or
            // the dictionary throws, while a null bring-back code leaves BareTubesBringBackFin
            // null without a lookup.
            DefaultFrameMetalSheet = metalSheets[frameStockCode];
            BareTubesBringBackFin = bareTubesBFStockCode == null ? null : metalSheets[bareTubesBFStockCode];

            // init with naive default values
            this.SupportedLegs = Array.Empty<JointedItem<StockLeg>>();
            this.SupportedBends = Array.Empty<JointedItem<StockBend>>();
            this.SupportedCapillarSockets = Array.Empty<JointedItem<StockCapillarSocket>>();
            this.SupportedHeaders = Array.Empty<DoubleJointedItem<StockPipe>>();
            this.SupportedCapillars = Array.Empty<DoubleJointedItem<StockCapillar>>();
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="capillarSocket"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockCapillarSocket capillarSocket)
        {
            // Lazily yields the joint of each stored entry whose socket equals the argument under
            // ==. The leg and bend overloads follow the same pattern, and all yield nothing when
            // there is no match.
            foreach (var jCapillarSocket in SupportedCapillarSockets)
            {
                if (jCapillarSocket.Item == capillarSocket)
                    yield return jCapillarSocket.Joint;
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="leg"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockLeg leg)
        {
            foreach (var jLeg in SupportedLegs)
            {
                if (jLeg.Item == leg)
                    yield return jLeg.Joint;
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="bend"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockBend bend)
        {
            foreach (var jBend in SupportedBends)
            {
                if (jBend.Item == bend)
                    yield return jBend.Joint;
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for a specific item
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public IEnumerable<DoubleJointedItem<StockLeg>> GetSupportedLegs(StockPipe header)
        {
            // The check runs on the first enumeration, and a header outside SupportedHeaders
            // raises ArgumentException.
            if (!SupportedHeaders.Select(v => v.Item).Contains(header))
                throw new ArgumentException($"Header {header} cannot be jointed to the specified tube.");

            foreach (var jLeg in header.SupportedLegs)
            {
                foreach (var sLeg in SupportedLegs)
                {
                    // Yields the legs common to this tube and the header, with the tube's joint
                    // first and the header's joint second. This is the reverse of the order
                    // StockPipe.GetSupportedLegs uses.
                    if (jLeg.Item == sLeg.Item)
                        yield return new DoubleJointedItem<StockLeg>(sLeg.Item, sLeg.Joint, jLeg.Joint);
                }
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for a specific item
        /// </summary>
        /// <param name="capillar"></param>
        /// <returns></returns>
        public IEnumerable<DoubleJointedItem<StockCapillarSocket>> GetSupportedCapillarSockets(StockCapillar capillar)
        {
            // Shaped like the leg lookup: the SupportedCapillars membership test happens on the
            // first enumeration, and matching sockets carry this tube's joint first, then the
            // capillar's.
            if (!SupportedCapillars.Select(v => v.Item).Contains(capillar))
                throw new ArgumentException($"Capillar {capillar} cannot be jointed to the specified tube.");

            foreach (var jCapillarSocket in capillar.SupportedCapillarSockets)
            {
                foreach (var sCapillarSocket in SupportedCapillarSockets)
                {
                    if (jCapillarSocket.Item == sCapillarSocket.Item)
                        yield return new DoubleJointedItem<StockCapillarSocket>(sCapillarSocket.Item, sCapillarSocket.Joint, jCapillarSocket.Joint);
                }
            }
        }

        internal void SetSupportedLegsAndHeaders(IDictionary<string, StockLeg> legs, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            // Unknown leg codes are skipped and an unknown joint sign throws KeyNotFoundException.
            // With no entry for this stock code, the previous leg list stays.
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocLeg))
            {
                var templegs = new HashSet<JointedItem<StockLeg>>();
                foreach (var _spec in assocLeg)
                {
                    var stockCodeLeg = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (legs.TryGetValue(stockCodeLeg, out var leg))
                        templegs.Add(new JointedItem<StockLeg>(leg, joints[jointSign]));
                }
                templegs.TrimExcess();
                this.SupportedLegs = templegs;
            }

            // Headers come from every leg now held, including legs kept from an earlier call. Each
            // header a leg supports is added with that leg's header joint and this tube's joint to
            // the leg, so entries are recorded per leg and joint pair.
            if (this.SupportedLegs.Count > 0)
            {
                var tempHeaders = new HashSet<DoubleJointedItem<StockPipe>>();
                foreach (var jLeg in SupportedLegs)
                {
                    foreach (var jHeader in jLeg.Item.SupportedHeaders)
                        tempHeaders.Add(new DoubleJointedItem<StockPipe>(jHeader.Item, jHeader.Joint, jLeg.Joint));
                }
                this.SupportedHeaders = tempHeaders;
            }

        }

        internal void SetSupportedCapillarSocketsAndCapillars(IDictionary<string, StockCapillarSocket> capillarSockets, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocCapillarSocket))
            {
                var temp = new HashSet<JointedItem<StockCapillarSocket>>();
                foreach (var _spec in assocCapillarSocket)
                {
                    var stockCodeCapillarSocket = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    // Besides the dictionary lookup, the item's StockItemType must be
                    // CapillarSocket, so entries of another type in the same dictionary are
                    // ignored.
                    if (capillarSockets.TryGetValue(stockCodeCapillarSocket, out var capillarSocket) && capillarSocket.StockItemType == StockItemType.CapillarSocket)
                        temp.Add(new JointedItem<StockCapillarSocket>(capillarSocket, joints[jointSign]));
                }
                temp.TrimExcess();
                this.SupportedCapillarSockets = temp;
            }

            // Capillars are derived through the sockets, storing the socket's capillar joint
            // followed by this tube's socket joint. The sockets' capillar lists must be set
            // beforehand.
            if (this.SupportedCapillarSockets.Count > 0)
            {
                var tempCapillars = new HashSet<DoubleJointedItem<StockCapillar>>();
                foreach (var jCapillarSocket in SupportedCapillarSockets)
                {
                    foreach (var jCapillar in jCapillarSocket.Item.SupportedCapillars)
                        tempCapillars.Add(new DoubleJointedItem<StockCapillar>(jCapillar.Item, jCapillar.Joint, jCapillarSocket.Joint));
                }
                this.SupportedCapillars = tempCapillars;
            }
        }

        internal void SetSupportedBends(IDictionary<string, StockBend> bends, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            // Bends are resolved the same way as legs, but nothing is derived from them.
            if (jointsAssoc.TryGetValue(StockCode, out var assocBend))
            {
                var temp = new HashSet<JointedItem<StockBend>>();
                foreach (var _spec in assocBend)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (bends.TryGetValue(stockCode, out var bend))
                        temp.Add(new JointedItem<StockBend>(bend, joints[jointSign]));
                }
                temp.TrimExcess();
                SupportedBends = temp;
            }
        }

        public override string ToString()
        {
            // Shows the expanded OD rather than the nominal one. For ODAfterExpansion 16.4 and
            // thickness 0.5, the material sign is followed by 16.4x0.5mm.
            return this.Material.Sign + " " +
                   this.ODAfterExpansion.ToString() + "x" +
                   this.Thickness.ToString() + "mm";
        }
    }
}
