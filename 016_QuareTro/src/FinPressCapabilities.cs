/*
 * Describes what a fin press can do for one pairing of geometry and fin stock, read from one row
 * of a data reader. The row's geometry type and fin stock code are resolved to shared Geometry and
 * StockFin objects through lookup dictionaries the caller passes in. The remaining columns give
 * pitch limits, the supported fin shapes and feature flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaNix;
using static AlvaNix.Utils;

namespace QuareTro {
    [Serializable]
    public sealed class FinPressCapabilities {
        public int RowsForHit { get; }
        public bool IsDoubleProgression { get; }
        public bool IsElectricDefrostSupported { get; }
        public double MinFinPitch { get; }
        public double MaxFinPitchWithCollar { get; }
        public double MaxFinPitchWithStellar { get; }
        public FinsShapes SupportedFinShapes { get; }
        public Geometry Geometry { get; }
        public StockFin StockFin { get; }
        
        public double MaxFinPitch { get; }

        public FinPressCapabilities(IDataReader reader, IDictionary<GeometryType, Geometry> geometryTypes, IDictionary<string, StockFin> stockFins) {
            var geoType = Utils.ConvertTo<GeometryType>(reader["IdGeometry"]);
            var stockFinCode = Utils.ConvertTo<string>(reader["FinStockCode"]);
            
            this.SupportedFinShapes = Utils.ConvertTo<FinsShapes>(reader["SupportedFinShapes"]);   
            this.RowsForHit = Utils.ConvertTo<int>(reader["RowsForHit"]);
            this.IsDoubleProgression = Utils.ConvertTo<bool>(reader["IsDoubleProgression"]);
            this.MinFinPitch = Utils.ConvertTo<double>(reader["MinFinPitch"]);
            this.MaxFinPitchWithCollar = Utils.ConvertTo<double>(reader["MaxFinPitchWithCollar"]);
            this.MaxFinPitchWithStellar = Utils.ConvertTo<double>(reader["MaxFinPitchWithStellar"]);
            this.IsElectricDefrostSupported =Utils.ConvertTo<bool>(reader["IsElectricDefrostSupported"]);
            // Takes the larger of the two limits; for example, 3.0 with collar and 2.5 with
            // stellar gives 3.0.
            this.MaxFinPitch = Math.Max(MaxFinPitchWithCollar, MaxFinPitchWithStellar);
            
            // The dictionary indexers throw KeyNotFoundException when a code has no entry, so both
            // dictionaries must already hold every code the rows use.
            Geometry = geometryTypes[geoType];
            StockFin = stockFins[stockFinCode];
        }
    }
}
