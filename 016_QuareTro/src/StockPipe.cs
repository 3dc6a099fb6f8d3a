/*
 * Models a stock pipe read from one data-reader row, together with the parts it may be jointed to.
 * The constructor fills the dimensions and starts every compatibility list empty. The internal Set
 * methods then replace those lists from a shared association map keyed by this pipe's stock code,
 * resolving each (stockCode, jointSign) pair against a typed lookup and a joint lookup. Some Set
 * methods read lists held on other items, such as connection ends and legs, so those items must be
 * filled first for the derived entries to appear. The public lookup methods then filter the stored
 * lists by item, lazily.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Represents a possible pipe to be used.
    /// </summary>
    [Serializable]
    public class StockPipe : StockItem
    {
        /// <summary>
        /// Where should this pipe be used
        /// </summary>
        public PipeHETypeUsage HETypeUsage { get; }

        public bool IsTubeHeader { get; }

        /// <summary>
        /// This is the lenght of the pipe after the last joint to an header or a connection, that is completely round (no straight pipe).
        /// Its used to compute the required finned tube lenghts (including voids between headers and connections)
        /// </summary>
        public double ConvexClosureLength { get; }

        public double OD { get; }
        public double ODInch { get; }
        public double DN_PED { get; }
        public double Thickness { get; }

        public string Schedule { get; }

        public double MaxPressure { get; }

        /// <summary>
        /// Each Supported list stays an empty array until its Set method finds an entry for this
        /// stock code, and it is never null.
        /// </summary>
        public IReadOnlyCollection<JointedItem<StockCap>> SupportedCaps { get; private set; }

        public IReadOnlyCollection<JointedItem<StockConnectionEnd>> SupportedConnectionEnds { get; private set; }

        public IReadOnlyCollection<JointedItem<StockLeg>> SupportedLegs { get; private set; }

        public IReadOnlyCollection<JointedItem<StockVent>> SupportedVents { get; private set; }

        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedConnections { get; private set; }
        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedHeaders { get; private set; }

        public IReadOnlyCollection<StockTube> SupportedTubes { get; private set; }

        /// <summary>
        /// Returns the subset of SupportedConnectionEnd tht are final connection ends (used in tube only configurations)
        /// </summary>
        public IReadOnlyCollection<JointedItem<StockConnectionEnd>> SupportedFinalConnectionEnds { get; private set; }

        public StockPipe(IDataReader reader,
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> normAssociations,
            IEnumerable<(string, int)> stockCodeNormAss,
            IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            HETypeUsage = Utils.ConvertTo<PipeHETypeUsage>(reader["HETypeUsage"]);
            ConvexClosureLength = Utils.ConvertTo<double>(reader["ConvexClosureLength"]);
            OD = Utils.ConvertTo<double>(reader["OD"]);
            ODInch = Utils.ConvertTo<double>(reader["ODInch"]);
            DN_PED = Utils.ConvertTo<double>(reader["DN_PED"]);
            Thickness = Utils.ConvertTo<double>(reader["Thickness"]);
            MaxPressure = Utils.ConvertTo<double>(reader["MaxPressure"]);
            Schedule = Utils.ConvertTo<string>(reader["Schedule"]);

            // Derived only from OD: an OD of 17.2 makes the pipe a tube header, while 18 or more
            // does not.
            IsTubeHeader = (this.OD < 18);

            // init with naive default values
            SupportedCaps = Array.Empty<JointedItem<StockCap>>();
            SupportedConnectionEnds = Array.Empty<JointedItem<StockConnectionEnd>>();
            SupportedFinalConnectionEnds = Array.Empty<JointedItem<StockConnectionEnd>>();
            SupportedLegs = Array.Empty<JointedItem<StockLeg>>();
            SupportedConnections = Array.Empty<JointedItem<StockPipe>>();
            SupportedHeaders = Array.Empty<JointedItem<StockPipe>>();
            SupportedTubes = Array.Empty<StockTube>();
            SupportedVents = Array.Empty<JointedItem<StockVent>>();
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="cap"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockCap cap)
        {
            // Iterates lazily, yielding one joint for each stored entry whose item matches cap
            // under ==. No match gives an empty sequence, not an error, and the three overloads
            // below work the same way over their own lists.
            foreach (var jCap in SupportedCaps)
            {
                if (jCap.Item == cap)
                    yield return jCap.Joint;
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for specific items
        /// </summary>
        /// <param name="connEnd"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockConnectionEnd connEnd)
        {
            foreach (var jConnEnd in SupportedConnectionEnds)
            {
                if (jConnEnd.Item == connEnd)
                    yield return jConnEnd.Joint;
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
        /// <param name="connection"></param>
        /// <returns></returns>
        public IEnumerable<Joint> GetSupportedJoints(StockPipe connection)
        {
            foreach (var jConn in SupportedConnections)
            {
                if (jConn.Item == connection)
                    yield return jConn.Joint;
            }
        }

        /// <summary>
        /// Wrapper helper method to return the supported jointing types for a specific item
        /// </summary>
        /// <param name="tube"></param>
        /// <returns></returns>
        public IEnumerable<DoubleJointedItem<StockLeg>> GetSupportedLegs(StockTube tube)
        {
            // Because this is an iterator, the ArgumentException for a tube outside SupportedTubes
            // is thrown on the first enumeration, not when the method is called.
            if (!SupportedTubes.Contains(tube))
                throw new ArgumentException($"Tube {tube} cannot be jointed to the specified header.");

            foreach (var jLeg in SupportedLegs)
            {
                foreach (var sLeg in tube.SupportedLegs)
                {
                    // Yields each leg that both this pipe and the tube list, with this pipe's
                    // joint first and the tube's joint second. A leg listed under several joints
                    // on either side yields one result per pair.
                    if (jLeg.Item == sLeg.Item)
                        yield return new DoubleJointedItem<StockLeg>(jLeg.Item, jLeg.Joint, sLeg.Joint);
                }
            }
        }

        public override string ToString()
        {
            string strOD = "";
            string strODInch = "";

            // Below one inch, a single fraction symbol appears only for 0.25, 0.5, 0.625 or 0.75,
            // and any other value leaves the inch part blank. From one inch up, the whole inches
            // come first, then a quarter, half or three-quarter fraction. So ODInch 1.5 renders as
            // 1" ½, followed by OD, thickness and material sign, each separated by --.
            if ((int)(this.ODInch) < 1)
            {
                if (this.ODInch == 0.25)
                    strOD = "¼\"";
                else if (this.ODInch == 0.5)
                    strOD = "½\"";
                else if (this.ODInch == 0.625)
                    strOD = "⅝\"";
                else if (this.ODInch == 0.75)
                    strOD = "¾\"";
            }
            else
            {
                strOD = ((int)(this.ODInch)).ToString() + "\"";
                if (this.ODInch - (int)(this.ODInch) == 0.25)
                    strODInch = " ¼";
                else if (this.ODInch - (int)(this.ODInch) == 0.5)
                    strODInch = " ½";
                else if (this.ODInch - (int)(this.ODInch) == 0.75)
                    strODInch = " ¾";
            }

            return strOD + strODInch + " -- " + this.OD.ToString() + " -- " + this.Thickness.ToString() + " -- " + this.Material.Sign;
        }

        internal void SetSupportedCaps(IDictionary<string, StockCap> caps, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            // Stock codes absent from caps are skipped, which lets the same association map hold
            // entries for other item kinds. A joint sign absent from joints throws
            // KeyNotFoundException. With no entry for this stock code, the current list is left as
            // it is.
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocCaps))
            {
                var temp = new HashSet<JointedItem<StockCap>>();
                foreach (var _spec in assocCaps)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (caps.TryGetValue(stockCode, out var cap))
                        temp.Add(new JointedItem<StockCap>(cap, joints[jointSign]));
                }
                temp.TrimExcess();
                this.SupportedCaps = temp;
            }
        }

        internal void SetSupportedConnEnds(IDictionary<string, StockConnectionEnd> connEnds, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocConns))
            {
                var temp = new HashSet<JointedItem<StockConnectionEnd>>();
                foreach (var _spec in assocConns)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (connEnds.TryGetValue(stockCode, out var connEnd))
                    {
                        temp.Add(new JointedItem<StockConnectionEnd>(connEnd, joints[jointSign]));
                        if (connEnd.IsCoupling)
                        {
                            // A coupling also brings in every connection end already stored on it,
                            // so the coupling's own list must be set before this call.
                            temp.UnionWith(connEnd.SupportedConnectionEnds);
                        }
                    }
                }
                temp.TrimExcess();
                this.SupportedConnectionEnds = temp;
            }

            // Filters whatever SupportedConnectionEnds holds now, even when this call found no
            // entry. The final list is replaced only when at least one final end exists; otherwise
            // the earlier value stays.
            var tempFinal = new HashSet<JointedItem<StockConnectionEnd>>(SupportedConnectionEnds.Where(v => v.Item.IsFinal));
            if (tempFinal.Count > 0)
                this.SupportedFinalConnectionEnds = tempFinal;
        }

        internal void SetSupportedLegsAndTubes(IDictionary<string, StockLeg> legs, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocLeg))
            {
                var temp = new HashSet<JointedItem<StockLeg>>();
                foreach (var _spec in assocLeg)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (legs.TryGetValue(stockCode, out var leg))
                        temp.Add(new JointedItem<StockLeg>(leg, joints[jointSign]));
                }
                temp.TrimExcess();
                this.SupportedLegs = temp;
            }

            // Tubes are derived from the legs: every tube listed on any supported leg is collected
            // once, so the legs' tube lists must be filled before this runs. This block also runs
            // on legs kept from an earlier call when there is no entry now.
            if (this.SupportedLegs.Count > 0)
            {
                var tempTubes = new HashSet<StockTube>();
                foreach (var jLeg in SupportedLegs)
                {
                    foreach (var jTube in jLeg.Item.SupportedTubes)
                        tempTubes.Add(jTube.Item);
                }
                this.SupportedTubes = tempTubes;
            }

        }

        internal void SetSupportedConnAndHeaders(IDictionary<string, StockPipe> connections, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocPipe))
            {
                var tempConn = new HashSet<JointedItem<StockPipe>>();
                var tempHeads = new HashSet<JointedItem<StockPipe>>();
                foreach (var _spec in assocPipe)
                {
                    var stockCodeConn = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (connections.TryGetValue(stockCodeConn, out var conn))
                    {
                        // A partner no larger in both OD and thickness counts as a connection, and
                        // a partner with a greater OD or a greater thickness counts as a header.
                        // Against this pipe with OD 60 and thickness 3, a partner with OD 30 and
                        // thickness 2 is a connection, while OD 30 and thickness 4 makes it a
                        // header. Equal dimensions count as a connection.
                        if (this.OD >= conn.OD && this.Thickness >= conn.Thickness)
                            tempConn.Add(new JointedItem<StockPipe>(conn, joints[jointSign]));
                        else
                            tempHeads.Add(new JointedItem<StockPipe>(conn, joints[jointSign]));
                    }
                }
                tempConn.TrimExcess();
                // Both lists are replaced together, so when every associated partner falls in one
                // group, the other list ends up empty.
                this.SupportedHeaders = tempHeads;
                this.SupportedConnections = tempConn;
            }
        }

        internal void SetSupportedVents(IDictionary<string, StockVent> vents, IDictionary<string, Joint> joints, IDictionary<string, ISet<(string stockCode, string jointSign)>> jointsAssoc)
        {
            // Resolved like the other Set methods: unknown vent codes are skipped, unknown joint
            // signs throw, and a missing entry leaves the list unchanged.
            if (jointsAssoc.TryGetValue(this.StockCode, out var assocPipe))
            {
                var temp = new HashSet<JointedItem<StockVent>>();
                foreach (var _spec in assocPipe)
                {
                    var stockCode = _spec.stockCode;
                    var jointSign = _spec.jointSign;
                    if (vents.TryGetValue(stockCode, out var vent))
                        temp.Add(new JointedItem<StockVent>(vent, joints[jointSign]));
                }
                temp.TrimExcess();
                this.SupportedVents = temp;
            }
        }
    }
}
