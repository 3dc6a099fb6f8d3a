/*
 * Models a capillar stock item built from one data-reader row, keeping its outer diameter and wall
 * thickness and the sockets, distributors and tubes it can be jointed to. The constructor leaves
 * these compatibility collections empty. The internal setters fill them later by resolving stock
 * codes from a joint-association map against dictionaries of already-built items.
 * SetSupportedCapillarSocketsAndTubes derives the tube set from each socket's own SupportedTubes,
 * so sockets need their tubes assigned first. The public lookups then filter these collections by
 * comparing items with ==.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuareTro
{
    [Serializable]
    public class StockCapillar : StockItem
    {
        public double OD { get; }
        public double Thickness { get; }

        /// <summary>
        /// Each entry pairs a compatible socket with the joint used to attach it. A socket with
        /// several joints appears once per joint.
        /// </summary>
        public IReadOnlyCollection<JointedItem<StockCapillarSocket>> SupportedCapillarSockets { get; private set; }
        public IReadOnlyCollection<JointedItem<StockDistributor>> SupportedDistributors { get; private set; }
        /// <summary>
        /// Holds plain tubes without joints, because they are reached indirectly through the
        /// supported sockets.
        /// </summary>
        public IReadOnlyCollection<StockTube> SupportedTubes { get; private set; }

        public StockCapillar(IDataReader reader, IDictionary<MaterialType, Material> materials, IDictionary<string, MaterialOrderInformation> mois, IDictionary<int, ProductNorm> normAssociations, IEnumerable<(string, int)> stockCodeNormAss, IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            OD = reader["OD"].ConvertTo<double>();
            Thickness = reader["Thickness"].ConvertTo<double>();

            // Empty collections let the lookups and the Count check in the setter run safely
            // before any setter has been called.
            SupportedCapillarSockets = Array.Empty<JointedItem<StockCapillarSocket>>();
            SupportedDistributors = Array.Empty<JointedItem<StockDistributor>>();
            SupportedTubes = Array.Empty<StockTube>();
        }

        public IEnumerable<Joint> GetSupportedJoints(StockCapillarSocket capillarSocket)
        {
            foreach (var jointedCapillarSocket in SupportedCapillarSockets)
                if (jointedCapillarSocket.Item == capillarSocket)
                    yield return jointedCapillarSocket.Joint;
        }

        public IEnumerable<Joint> GetSupportedJoints(StockDistributor distributor)
        {
            foreach (var jointedDistributor in SupportedDistributors)
                if (jointedDistributor.Item == distributor)
                    yield return jointedDistributor.Joint;
        }

        /// <summary>
        /// Pairs each socket that both this capillar and the tube accept, yielding the socket with
        /// the tube-side joint first and the capillar-side joint second. Because this is an
        /// iterator, the ArgumentException for an unsupported tube is raised when enumeration
        /// starts, not at the call.
        /// </summary>
        public IEnumerable<DoubleJointedItem<StockCapillarSocket>> GetSupportedCapillarSockets(StockTube tube)
        {
            if (!SupportedTubes.Contains(tube))
                throw new ArgumentException($"Tube {tube} cannot be jointed to the specified capillar.");
            foreach (var tube2CapillarSocketJoint in SupportedCapillarSockets)
                foreach (var capillarSocket in tube.SupportedCapillarSockets)
                    if (tube2CapillarSocketJoint.Item == capillarSocket.Item)
                        yield return new DoubleJointedItem<StockCapillarSocket>(capillarSocket.Item,
                                                                                capillarSocket.Joint,
                                                                                tube2CapillarSocketJoint.Joint);
        }

        internal void SetSupportedCapillarSocketsAndTubes(IDictionary<string, StockCapillarSocket> capillarSockets,
                                                          IDictionary<string, Joint> joints,
                                                          IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            // When the map has no entry for this StockCode, the current collection (initially
            // empty) is kept.
            if (jointsAssoc.TryGetValue(StockCode, out var suppCapillarSocketsJoints))
            {
                var tls = new HashSet<JointedItem<StockCapillarSocket>>();
                // Socket codes missing from capillarSockets are skipped silently, but a joint code
                // missing from joints makes the indexer throw KeyNotFoundException.
                foreach (var (capillarSocketStockCode, jointCode) in suppCapillarSocketsJoints)
                    if (capillarSockets.TryGetValue(capillarSocketStockCode, out var capSocket))
                        tls.Add(new JointedItem<StockCapillarSocket>(capSocket, joints[jointCode]));
                tls.TrimExcess();
                SupportedCapillarSockets = tls;
            }

            // Tubes are recomputed only when sockets exist, as the union of every socket's
            // supported tubes. The HashSet keeps a tube reached through two sockets only once.
            if (SupportedCapillarSockets.Count > 0)
            {
                var suppTubes = new HashSet<StockTube>();
                foreach (var capillar_socket_joint in SupportedCapillarSockets)
                    foreach (var tube_joint in capillar_socket_joint.Item.SupportedTubes)
                        suppTubes.Add(tube_joint.Item);
                SupportedTubes = suppTubes;
            }
        }

        /// <summary>
        /// Resolves distributor partners the same way as the socket setter: unknown distributor
        /// codes are skipped and unknown joint codes throw.
        /// </summary>
        internal void SetSupportedDistributors(IDictionary<string, StockDistributor> distributors,
                                               IDictionary<string, Joint> joints,
                                               IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(StockCode, out var suppDistribsJoints))
            {
                var tls = new HashSet<JointedItem<StockDistributor>>();
                foreach (var (distribStockCode, jointCode) in suppDistribsJoints)
                    if (distributors.TryGetValue(distribStockCode, out var distrib))
                        tls.Add(new JointedItem<StockDistributor>(distrib, joints[jointCode]));
                tls.TrimExcess();
                SupportedDistributors = tls;
            }
        }
    }
}
