/*
 * Describes a bend stock item: the base constructor reads shared stock data from a reader row, and
 * this one adds the bend's physical measures. The set of tubes the bend fits, each with a joint,
 * starts empty. SetSupportedTubes fills it afterwards from code-keyed lookups, so
 * GetSupportedJoints returns nothing until that call has run for this bend.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AlvaNix;
using StockItemsAssociations = System.Collections.Generic.IDictionary<QuareTro.StockItemType, System.Collections.Generic.ISet<AlvaNix.MaterialType>>;

#pragma warning disable CS1591

namespace QuareTro
{
    [Serializable]
    public class StockBend : StockItem
    {
        public double Tolerance { get; }
        public double Volume { get; }
        public double Weight { get; }
        public double Thickness { get; }
        public double Size { get; }
        public double StdHeight { get; }
        public double MinHeight { get; }

        public IReadOnlyCollection<JointedItem<StockTube>> SupportedTubes { get; private set; }

        public StockBend(IDataReader reader,
                          IDictionary<MaterialType, Material> materials,
                          IDictionary<string, MaterialOrderInformation> mois,
                          IDictionary<int, ProductNorm> normAssociations,
                          IEnumerable<(string Code, int NormId)> stockCodeNormAss,
                          IDictionary<(StockItemType, MaterialType), StockItemsAssociations> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            #region Mandatory properties
            Weight = reader["Weight"].ConvertTo<double>();
            Thickness = reader["Thickness"].ConvertTo<double>();
            Size = reader["Size"].ConvertTo<double>();
            Tolerance = reader["Tolerance"].ConvertTo<double>();
            Volume = reader["Volume"].ConvertTo<double>();
            MinHeight = reader["minHeight"].ConvertTo<double>();
            StdHeight = reader["stdHeight"].ConvertTo<double>();
            #endregion

            // An empty collection rather than null lets GetSupportedJoints iterate before
            // SetSupportedTubes runs. It also stays in place when the association table has no
            // entry for this bend.
            SupportedTubes = Array.Empty<JointedItem<StockTube>>();
        }

        /// <returns> The fittings compatible with the given item. </returns>
        public IEnumerable<Joint> GetSupportedJoints(StockTube tube)
        {
            // A null tube yields an empty sequence; otherwise every pair whose item equals the
            // tube yields its joint, lazily on enumeration.
            if (tube == null)
                yield break;
            foreach (var tuple in SupportedTubes)
            {
                if (tuple.Item == tube)
                    yield return tuple.Joint;
            }
        }

        internal void SetSupportedTubes(IDictionary<string, StockTube> tubes, IDictionary<string, Joint> joints,
                                            IDictionary<string, ISet<(string TubeCode, string JointCode)>> jointsAssoc)
        {
            // MultiMapping the results from SQL 
            if (jointsAssoc.TryGetValue(StockCode, out var assocSet))
            {
                // The set drops repeated tube and joint pairs, so a pair listed twice in assocSet
                // is kept once.
                var supportedTubes = new HashSet<JointedItem<StockTube>>();
                foreach (var (tubeCode, jointCode) in assocSet)
                {
                    // Tube codes absent from tubes are skipped, whereas a joint code absent from
                    // joints makes the indexer throw.
                    if (!tubes.TryGetValue(tubeCode, out StockTube tube))
                        continue;
                    supportedTubes.Add(new JointedItem<StockTube>(tube, joints[jointCode]));
                }
                #region TrimExcess
                supportedTubes.TrimExcess();
                #endregion
                SupportedTubes = supportedTubes;
            }
        }
    }
}
