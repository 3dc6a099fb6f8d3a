/*
 * Models a connection-end stock item (flange, valve, coupling and similar), reading its
 * dimensions, pressure rating, schedule and thread standard from a data-reader row. The
 * heat-exchanger types it supports come from a per-type lookup. Coupling and final-use flags are
 * derived from the end type, and they decide which list the joint-association partners land in
 * during SetSupportedConnEnds. For flanges, the same call also scans every loaded end for matching
 * counter flanges. SetSupportedHeaders separately links the end to header pipes. The lookup
 * methods filter these lists to return joints or the pipe-side jointed ends.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QuareTro
{
    [Serializable]
    public class StockConnectionEnd : StockItem
    {
        public ConnectionEndGroup Group { get; }
        public ConnectionEndType Type { get; }
        public ThreadStandard ThreadStandard { get; }
        public int PN { get; }
        public double OD { get; }
        public double ODmm { get; }
        public double Thickness { get; }
        public double MaxPressure { get; }
        public string Schedule { get; }
        public double Volume { get; }
        public double Weight { get; }
        public bool IsCouplingOnly { get; }
        public bool IsCoupling { get; }
        public bool IsFinalOnly { get; }
        public bool IsFinal { get; }
        public IReadOnlyCollection<HeatExchangerType> SupportedHeTypes { get; }

        public IReadOnlyCollection<JointedItem<StockConnectionEnd>> SupportedConnectionEnds { get; private set; }
        public IReadOnlyCollection<JointedItem<StockConnectionEnd>> SupportedCouplings { get; private set; }
        public IReadOnlyCollection<StockConnectionEnd> SupportedCounterFlanges { get; private set; }
        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedHeaders { get; private set; }

        public StockConnectionEnd(IDataReader reader,
                                  IDictionary<ConnectionEndType, ISet<HeatExchangerType>> connEndSupportedHeTypes,
                                  IDictionary<MaterialType, Material> materials,
                                  IDictionary<string, MaterialOrderInformation> mois,
                                  IDictionary<int, ProductNorm> normAssociations,
                                  IEnumerable<(string, int)> stockCodeNormAss,
                                  IDictionary<(StockItemType, MaterialType), IDictionary<StockItemType, ISet<MaterialType>>> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            Group = reader["ConnectionEndGroup"].ConvertTo<ConnectionEndGroup>();
            Type = reader["ConnectionEndType"].ConvertTo<ConnectionEndType>();
            ThreadStandard = reader["ThreadStandard"].ConvertTo<ThreadStandard>();
            PN = reader["PN"].ConvertTo<int>();
            OD = reader["OD"].ConvertTo<double>();
            ODmm = reader["ODmm"].ConvertTo<double>();
            Thickness = reader["Thickness"].ConvertTo<double>();
            Volume = reader["Volume"].ConvertTo<double>();
            Weight = reader["Weight"].ConvertTo<double>();
            MaxPressure = reader["MaxPressure"].ConvertTo<double>();
            Schedule = reader["Schedule"].ConvertTo<string>();

            // The indexer throws when Type has no entry. The as cast yields null if the stored set
            // does not also implement IReadOnlyCollection.
            SupportedHeTypes = connEndSupportedHeTypes[Type] as IReadOnlyCollection<HeatExchangerType>;

            // The flags are complementary: IsFinalOnly is true whenever the type is not a
            // coupling, and IsFinal is true unless it is coupling-only. For example, a type that
            // is a coupling but not coupling-only gets IsFinalOnly false and IsFinal true.
            IsCouplingOnly = Type.IsCouplingOnly();
            IsCoupling = Type.IsCoupling();
            IsFinalOnly = !IsCoupling;
            IsFinal = !IsCouplingOnly;

            SupportedHeaders = Array.Empty<JointedItem<StockPipe>>();
            SupportedCouplings = Array.Empty<JointedItem<StockConnectionEnd>>();
            SupportedConnectionEnds = Array.Empty<JointedItem<StockConnectionEnd>>();
            SupportedCounterFlanges = Array.Empty<StockConnectionEnd>();
        }

        public IEnumerable<Joint> GetSupportedJoints(StockConnectionEnd connEnd)
        {
            foreach (var cce in SupportedCouplings)
                if (cce.Item == connEnd)
                    yield return cce.Joint;
        }

        public IEnumerable<Joint> GetSupportedJoints(StockPipe header)
        {
            foreach (var h in SupportedHeaders)
                if (h.Item == header)
                    yield return h.Joint;
        }

        /// <summary>
        /// For each coupling this end accepts, returns the pipe's own jointed entries for that same
        /// coupling. The joints yielded are therefore the pipe-side ones, not this end's.
        /// </summary>
        public IEnumerable<JointedItem<StockConnectionEnd>> GetCouplingConnectionEnds(StockPipe connection)
        {
            foreach (var cce in SupportedCouplings)
                foreach (var tce_joint in connection.SupportedConnectionEnds.Where(v => v.Item == cce.Item))
                    yield return tce_joint;
        }

        internal void SetSupportedConnEnds(IDictionary<string, StockConnectionEnd> connEnds,
                                           IDictionary<string, Joint> joints,
                                           IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(StockCode, out var suppConnEndsCCsJoints))
            {
                var connectionEnds = new HashSet<JointedItem<StockConnectionEnd>>(); // Connection Ends
                var couplings = new HashSet<JointedItem<StockConnectionEnd>>(); // Couplings
                // Partners go into only one of the two sets. A coupling end records them as
                // connection ends, and any other end records them as couplings.
                foreach (var (connOrCoupStockCode, jointCode) in suppConnEndsCCsJoints)
                    if (connEnds.TryGetValue(connOrCoupStockCode, out var connEnd))
                        if (IsCoupling)
                            connectionEnds.Add(new JointedItem<StockConnectionEnd>(connEnd, joints[jointCode]));
                        else
                            couplings.Add(new JointedItem<StockConnectionEnd>(connEnd, joints[jointCode]));
                // Collections are replaced only when non-empty, so an end with no partners of a
                // kind keeps its empty array.
                if (connectionEnds.Count > 0)
                {
                    connectionEnds.TrimExcess();
                    SupportedConnectionEnds = connectionEnds;
                }
                if (couplings.Count > 0)
                {
                    couplings.TrimExcess();
                    // Descending on a boolean puts couplings of the same Material as this end
                    // before others. Among equal keys the sort is stable, keeping HashSet
                    // enumeration order.
                    SupportedCouplings = couplings.OrderByDescending(v => v.Item.Material == Material).ToArray();
                }
            }
            // Counter flanges are computed from all loaded ends, independent of the association
            // map, and only for ends in the Flanges group.
            if (Group == ConnectionEndGroup.Flanges)
            {
                // With no norms, FirstOrDefault gives the default value. Only FF-type candidates
                // or candidates whose first norm is also the default can then match.
                var flangeNorm = Norms.FirstOrDefault();
                // A candidate must match PN and OD exactly and belong to the Flanges or Valves
                // group. It must also cover this end's temperature range and maximum pressure.
                // This end meets its own criteria, so it is included whenever it is present in
                // connEnds.
                SupportedCounterFlanges = new HashSet<StockConnectionEnd>(connEnds.Values.Where(v => v.PN == PN &&
                                                                     v.OD == OD &&
                                                                     (v.Group == ConnectionEndGroup.Flanges || v.Group == ConnectionEndGroup.Valves)
                                                                     && (v.Type == ConnectionEndType.FF || v.Norms.FirstOrDefault() == flangeNorm) &&
                                                                     v.MaxTemp >= MaxTemp && v.MinTemp <= MinTemp && v.MaxPressure >= MaxPressure));
            }
        }

        /// <summary>
        /// Unknown pipe codes are skipped and unknown joint codes throw. Without a map entry for
        /// StockCode, SupportedHeaders stays empty.
        /// </summary>
        internal void SetSupportedHeaders(IDictionary<string, StockPipe> headers,
                                          IDictionary<string, Joint> joints,
                                          IDictionary<string, ISet<(string, string)>> jointsAssoc)
        {
            if (jointsAssoc.TryGetValue(StockCode, out var suppConnEndsCCsJoints))
            {
                var supportedHeaders = new HashSet<JointedItem<StockPipe>>();
                foreach (var (pipeStockCode, jointCode) in suppConnEndsCCsJoints)
                    if (headers.TryGetValue(pipeStockCode, out var pipe))
                        supportedHeaders.Add(new JointedItem<StockPipe>(pipe, joints[jointCode]));
                supportedHeaders.TrimExcess();
                SupportedHeaders = supportedHeaders;
            }
        }
    }
}
