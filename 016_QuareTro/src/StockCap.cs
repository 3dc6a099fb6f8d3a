/*
 * Describes a cap stock item: the base constructor reads shared stock data, and this one reads the
 * cap's type and dimensions and derives its inner volume once. The headers the cap fits, each with
 * its joint, start empty and are filled by SetSupportedHeaders from code-keyed lookups.
 * GetSupportedJoints then lists the joints paired with a given header.
 */
using System;
using System.Data;
using System.Collections.Generic;
using AlvaNix;
using StockItemsAssociations = System.Collections.Generic.IDictionary<QuareTro.StockItemType, System.Collections.Generic.ISet<AlvaNix.MaterialType>>;

#pragma warning disable CS1591

// ReSharper disable once CheckNamespace
namespace QuareTro
{
    [Serializable]
    public class StockCap : StockItem
    {
        public double Weight { get; }
        public double Height { get; }
        public double CylHeight { get; }
        public double OD { get; }
        public double SchThk { get; }
        public CapType Type { get; }

        public IReadOnlyCollection<JointedItem<StockPipe>> SupportedHeaders { get; private set; }

        public double Volume { get; }

        public StockCap(
            IDataReader reader,
            IDictionary<MaterialType, Material> materials,
            IDictionary<string, MaterialOrderInformation> mois,
            IDictionary<int, ProductNorm> normAssociations,
            IEnumerable<(string Code, int NormId)> stockCodeNormAss,
            IDictionary<(StockItemType, MaterialType), StockItemsAssociations> materialsCompatibilities)
            : base(reader, materials, mois, stockCodeNormAss, normAssociations, materialsCompatibilities)
        {
            #region Mandatory properties
            Type = reader["CapType"].ConvertTo<CapType>();
            CylHeight = reader["CylHeight"].ConvertTo<double>();
            Height = reader["Height"].ConvertTo<double>();
            Weight = reader["Weight"].ConvertTo<double>();
            OD = reader["OD"].ConvertTo<double>();
            SchThk = reader["SchThk"].ConvertTo<double>();
            // Dividing by 1,000,000 turns cubic millimetres into cubic decimetres when the
            // dimensions are in millimetres.
            const double ratio = 1_000_000.0;
            // The radius takes the full schedule thickness off each side of the OD.
            var radius = (OD - 2.0 * SchThk) / 2.0;
            var coneHeight = Height - CylHeight;
            var cylinder = radius * radius * Math.PI * CylHeight;
            // This equals two thirds of pi times the radius squared times the end height, the
            // volume of a half ellipsoid. Example: OD 100, SchThk 5, Height 60 and CylHeight 40
            // give radius 45 and end height 20. The cylinder is 81000π ≈ 254469, the end is 27000π
            // ≈ 84823, and Volume ≈ 0.339.
            var cone = (4 * Math.PI * radius * radius * (coneHeight / 2)) / 3;
            Volume = (cylinder + cone) / ratio;
            #endregion

            SupportedHeaders = Array.Empty<JointedItem<StockPipe>>();
        }

        #region Computations

        /// <returns> The fittings compatible with the given item. </returns>
        public IEnumerable<Joint> GetSupportedJoints(StockPipe header)
        {
            // Every pair whose item equals header yields its joint, lazily on enumeration, so
            // nothing is returned before SetSupportedHeaders has filled the collection.
            foreach (var tuple in SupportedHeaders)
            {
                if (tuple.Item == header)
                    yield return tuple.Joint;
            }
        }

        #endregion
        #region Supported Stock Items

        internal void SetSupportedHeaders(IDictionary<string, StockPipe> headers, IDictionary<string, Joint> joints,
                                          IDictionary<string, ISet<(string TubeCode, string JointCode)>> jointsAssoc)
        {
            // MultiMapping the results from SQL 
            if (jointsAssoc.TryGetValue(StockCode, out var assocSet))
            {
                // The set keeps each header and joint pair once. Header codes missing from headers
                // are skipped, but a missing joint code makes the joints indexer throw. Without an
                // entry for StockCode, the previous collection stays.
                var supportedHeaders = new HashSet<JointedItem<StockPipe>>();
                foreach (var (headerCode, jointCode) in assocSet)
                {
                    if (!headers.TryGetValue(headerCode, out StockPipe tube))
                        continue;
                    supportedHeaders.Add(new JointedItem<StockPipe>(tube, joints[jointCode]));
                }
                #region TrimExcess
                supportedHeaders.TrimExcess();
                #endregion
                SupportedHeaders = supportedHeaders;
            }
        }
        #endregion
    }
}
