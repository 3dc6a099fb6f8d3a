using System;
using System.Collections.Generic;
using System.Data;
using AlvaNix;

namespace QuareTro {
    [Serializable]
    public sealed class FinPress : BaseMachinery {
        #region Properties

        /// <summary>
        /// Capabilities of the Fin Press, in terms of sizing, types of fin stock and types of fin, for the current configuration.
        /// </summary>
        /// <remarks>Other currently not implemented instances for different configurations can be present in the full list.</remarks>
        public IEnumerable<FinPressCapabilities> Capabilities => capabilitiesMap.Values;

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by geometry and stock fin; a later reader row for the same pair overwrites the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<(Geometry, StockFin), FinPressCapabilities> capabilitiesMap;

        #endregion

        #region ctor

        public FinPress(IDataReader reader, IDataReader capabilitiesReader, IDictionary<GeometryType, Geometry> geometryTypes, IDictionary<string, StockFin> stockFins) : base(reader) {
            capabilitiesMap = new Dictionary<(Geometry, StockFin), FinPressCapabilities>();
            while (capabilitiesReader.Read()) {
                FinPressCapabilities capp = new FinPressCapabilities(capabilitiesReader, geometryTypes,stockFins);
                capabilitiesMap[(capp.Geometry, capp.StockFin)] = capp;
            }
        }

        #endregion

        #region Methods

        public FinPressCapabilities GetCapabilities(Geometry geometryType, StockFin stockFin) {
            if (capabilitiesMap.TryGetValue((geometryType, stockFin), out FinPressCapabilities value)) return value;
            // Null signals that this press cannot produce the combination.
            return null;
        }
        #endregion
    }
}
