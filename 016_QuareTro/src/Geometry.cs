using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// DBM13161
    /// Configurazione di batteria, costruttiva, esempio: tipo MCH M MO S, C 3T 41.
    /// Corrisponde (dovrebbe) a quanto rappresentato da LR-DEF sul codice originale per L4 TERMIN
    /// È da mappare perchè corrisponde a innumerevoli codici batteria
    /// </summary>
    [Serializable]
    public sealed class Geometry
    {
        /// <summary>
        /// Maximum VDI rows keyed by fin pitch; the comparer set at line 75 lets near-equal pitches
        /// hit the same entry, so lookups need not match the stored double bit for bit.
        /// </summary>
        private readonly Dictionary<double, int> maxVDIRows;

        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="reader">Original geometry reader</param>
        /// <param name="finPitchesReader">Fin pitches reader</param>
        /// <param name="finsCoefficientsReader">Fins coefficients reader</param>
        /// <param name="tubesCompatibilitiesReader">Tubes compatibilities reader</param>
        /// <param name="finsForGeometryReader">Fins reader</param>
        /// <param name="fins">Provides raw access to fins</param>
        /// <param name="tubes">Provides raw access to supported tubes</param>
        /// <param name="bends">Provides raw access to supported bends</param>
        /// <param name="legs">Provides raw access to supported legs</param>
        /// <param name="capillarSockets">Provides raw access to supported capillar sockets</param>
        public Geometry(
            IDataReader reader,
            IDataReader finPitchesReader,
            IDataReader finsCoefficientsReader,
            IDataReader tubesCompatibilitiesReader,
            IDataReader finsForGeometryReader,
            IDictionary<string, StockFin> fins,
            IDictionary<string, StockTube> tubes,
            IDictionary<string, StockBend> bends,
            IDictionary<string, StockLeg> legs,
            IDictionary<string, StockCapillarSocket> capillarSockets)
        {
            // The default fin and tube codes are read first and resolved at the end, because they
            // can only be matched once the compatible fins and tubes have been collected.
            string defaultFinStockCode = Utils.ConvertTo<string>(reader["DefaultFinStockCode"]);
            string defaultTubeStockCode = Utils.ConvertTo<string>(reader["DefaultTubeStockCode"]);

            // Hash sets drop duplicate rows from the child readers; SupportedFinPitches and the
            // other arrays built from them keep no particular order.
            ICollection<double> finPitches = new HashSet<double>();
            ICollection<FinsCoeff> finsCoefficients = new HashSet<FinsCoeff>();
            ICollection<StockTube> compatibleTubes = new HashSet<StockTube>();
            ICollection<StockFin> compatibleFins = new HashSet<StockFin>();
            Dictionary<StockTube, StockBend> defaultBends = new Dictionary<StockTube, StockBend>();
            Dictionary<StockTube, StockLeg> defaultLegs = new Dictionary<StockTube, StockLeg>();
            Dictionary<StockTube, StockCapillarSocket> defaultCapillarSockets = new Dictionary<StockTube, StockCapillarSocket>();

            Code = Utils.ConvertTo<GeometryType>(reader["IdGeometry"]);
            Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
            SupportedFinShapes = Utils.ConvertTo<FinsShapes>(reader["SupportedFinShapes"]);
            IsLinear = Utils.ConvertTo<bool>(reader["IsLinear"]);
            Name = Utils.ConvertTo<string>(reader["Name"]);
            TubeOD = Utils.ConvertTo<double>(reader["TubeOD"]);
            RowPitch = Utils.ConvertTo<double>(reader["RowPitch"]);
            TubePitch = Utils.ConvertTo<double>(reader["TubePitch"]);
            ConfettiODForFrame = Utils.ConvertTo<double>(reader["ConfettiODForFrame"]);
            ConfettiODForFins = Utils.ConvertTo<double>(reader["ConfettiODForFins"]);
            StdHeadersHeight = Utils.ConvertTo<double>(reader["StdHeadersHeight"]);
            MinHeadersHeight = Utils.ConvertTo<double>(reader["MinHeadersHeight"]);
            StdHeadersHeightWeld = Utils.ConvertTo<double?>(reader["StdHeadersHeightWeld"]);
            // A similarity comparer is used so GetMaxVDIAllowableRows works for pitches that came
            // out of arithmetic, not only for pitches read straight from the database.
            maxVDIRows = new Dictionary<double, int>(DoubleSimilarityComparer.Default);

            MaxComponentsTemperature = Utils.ConvertTo<double>(reader["MaxTempItems"]);
            MinComponentsTemperature = Utils.ConvertTo<double>(reader["MinTempItems"]);
            MaxComponentsPressure = Utils.ConvertTo<double>(reader["MaxPressItems"]);

            //Retrieves all supported fin pitches for this geometry
            while (finPitchesReader.Read())
            {
                var finPitch = Utils.ConvertTo<double>(finPitchesReader["FinPitch"]);

                finPitches.Add(finPitch);

                // If a pitch appears in several rows, the last row's MaxVDIRows wins.
                maxVDIRows[finPitch] = Utils.ConvertTo<int>(finPitchesReader["MaxVDIRows"]);
            }

            //Retrieves all fins coefficients for this geometry
            while (finsCoefficientsReader.Read())
            {
                finsCoefficients.Add(new FinsCoeff(finsCoefficientsReader));
            }

            //Retrieves all supported tubes and bends for this geometry
            while(tubesCompatibilitiesReader.Read())
            {
                // Every code in these rows must exist in the stock maps passed in; a missing code
                // throws KeyNotFoundException and the geometry is not built.
                StockTube tube = tubes[Utils.ConvertTo<string>(tubesCompatibilitiesReader["TubeStockCode"])];

                compatibleTubes.Add(tube);

                // Each compatible tube gets exactly one default bend, leg and capillar socket; a
                // later row for the same tube overwrites the earlier defaults.
                defaultBends[tube] = bends[Utils.ConvertTo<string>(tubesCompatibilitiesReader["DefaultBend"])];
                
                defaultLegs[tube] = legs[Utils.ConvertTo<string>(tubesCompatibilitiesReader["DefaultLeg"])];
                
                defaultCapillarSockets[tube] = capillarSockets[Utils.ConvertTo<string>(tubesCompatibilitiesReader["DefaultCapillarSocket"])];
            }

            // Fin rows go through the same map lookup, so an unknown fin stock code also aborts
            // construction.
            while(finsForGeometryReader.Read())
            {
                string finStockCode = Utils.ConvertTo<string>(finsForGeometryReader["FinStockCode"]);

                compatibleFins.Add(fins[finStockCode]);
            }

            // Starts empty and is filled later by SetGeometryCapabilities; until then
            // GetSupportedCollarTypes throws for any fin.
            PitchesForFin         = new Dictionary<StockFin, (double minFinPitch, double maxFinPitchWithCollar, double maxFinPitchWithStellar)>();
            SupportedFinPitches   = finPitches.ToImmutableArray();
            FinsCoefficients      = finsCoefficients.ToImmutableArray();
            SupportedTubes        = compatibleTubes.ToImmutableArray();
            SupportedFins         = compatibleFins.ToImmutableArray();
            // Null when the default code is not among the compatible fins or tubes read above.
            DefaultFin            = SupportedFins.FirstOrDefault(i => i.StockCode == defaultFinStockCode);
            DefaultTube           = SupportedTubes.FirstOrDefault(i => i.StockCode == defaultTubeStockCode);
            DefaultBends          = defaultBends;
            DefaultLegs           = defaultLegs;
            DefaultCapillarSockets  = defaultCapillarSockets;           
        }

        #region Properties

        public double MinComponentsTemperature { get; }

        public double MaxComponentsTemperature { get; }

        public double MaxComponentsPressure { get; }

        public double TubeOD { get; }

        public double RowPitch { get; }

        public double TubePitch { get; }

        public double HalfTubePitch => TubePitch / 2.0D;

        public bool IsElectricDefrostSupported { get; private set; }

        public double ConfettiODForFrame { get; }

        public double ConfettiODForFins { get; }

        public double StdHeadersHeight { get; }

        public double MinHeadersHeight { get; }

        /// <summary>
        /// 45018199 - Add new header sockets for 5/8" low fin multicolumn (L45) and 7/8" low fin multicolumn (L15) for L11A and L89
        /// </summary>
        public double? StdHeadersHeightWeld { get; }

        public bool IsLinear { get; }

        public string Name { get; }

        public IReadOnlyCollection<FinsCoeff> FinsCoefficients { get; }

        public IReadOnlyCollection<StockTube> SupportedTubes { get; }

        public IReadOnlyCollection<double> SupportedFinPitches { get; }

        public IReadOnlyCollection<StockFin> SupportedFins { get; }

        public GeometryType Code { get; }

        public ApplicationTypes Usage { get; }

        public FinsShapes SupportedFinShapes { get; }

        /// <summary>
        /// Default tube for this geometry
        /// </summary>
        public StockTube DefaultTube { get; }

        /// <summary>
        /// Default fin for this geometry
        /// </summary>
        public StockFin DefaultFin { get; }

        /// <summary>
        /// Default U-bends for this geometry
        /// </summary>
        public IReadOnlyDictionary<StockTube, StockBend> DefaultBends { get; }

        /// <summary>
        /// Default Y-legs for this geometry
        /// </summary>
        public IReadOnlyDictionary<StockTube, StockLeg> DefaultLegs { get; }

        /// <summary>
        /// DEC 45141747 - EASY CIRCUITI - Cut-off fluid inlets with remote sockets / Cut-off liquid inlets /Intestazioni a configurazione libera
        /// </summary>
        public IReadOnlyDictionary<StockTube, StockCapillarSocket> DefaultCapillarSockets { get; }

        /// <summary>
        /// Per fin: lowest pitch any press can make, and highest pitch with collar and with
        /// stellar, merged over all presses for this geometry.
        /// </summary>
        public IReadOnlyDictionary<StockFin, (double minFinPitch, double maxFinPitchWithCollar, double maxFinPitchWithStellar)> PitchesForFin { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the heat exchanger finned height estimate, given the number of tubes per row
        /// </summary>
        /// <param name="tubesPerRow">Tubes per row</param>
        /// <returns>Double</returns>
        public double GetFinnedHeight(int tubesPerRow) => TubePitch * tubesPerRow;

        /// <summary>
        /// Returns the heat exchanger finned depth, given the number of rows
        /// </summary>
        /// <param name="rowsCount">Number of rows</param>
        /// <returns>Double</returns>
        public double GetFinnedDepth(int rowsCount) => RowPitch * rowsCount;

        /// <summary>
        /// Retrieves an estimate of the tubes per row, given the finned height of the coil
        /// </summary>
        /// <param name="finnedHeight">Finned height</param>
        /// <returns>Integer</returns>
        public int GetTubesPerRow(double finnedHeight) => (int)Math.Round(finnedHeight / TubePitch);

        /// <summary>
        /// Retrieves the number of rows of the exchanger, given the finned depth
        /// </summary>
        /// <param name="finnedDepth">Finned depth</param>
        /// <returns>Integer</returns>
        public int GetRows(double finnedDepth) => (int)Math.Round(finnedDepth / RowPitch);

        /// <summary>
        /// Retrieves all fin pitches supported for a given fin geometry
        /// </summary>
        /// <param name="fin">Fin</param>
        /// <param name="projectType">Project type</param>
        /// <returns>IEnumerable instance</returns>
        public IEnumerable<double> GetFinPitchesForFin(StockFin fin, ProjectType? projectType = null)
        {
            IEnumerable<double> result = null;

            if (fin != null)
            {
                // Keeps only the geometry pitches that fall inside the fin's own pitch range.
                result = SupportedFinPitches.Where(v => v.IsBetween(fin.MinPitch, fin.MaxPitch));

                // Price-list projects skip the coefficient check, so they may offer pitches with
                // no fins coefficient for this fin shape.
                if (projectType != null && projectType != ProjectType.PriceList)
                {
                    result = result.Where(v => FinsCoefficients.Count(f => f.FinsPitch == v && f.FinsShape == fin.Shape) != 0);
                }
            }

            // A null fin yields an empty sequence, never null.
            return result ?? Enumerable.Empty<double>();
        }

        /// <summary>
        /// Retrives all supported fins for a given fin pitch
        /// </summary>
        /// <param name="finPitch">Fin pitch</param>
        /// <returns>IEnumerable instance</returns>
        public IEnumerable<StockFin> GetFinsForFinPitch(double finPitch) => SupportedFins.Where(sf => sf.MinPitch <= finPitch && finPitch <= sf.MaxPitch);

        public override string ToString() => Name;

        public override bool Equals(object obj)
        {
            Geometry geometry = obj as Geometry;

            // Two geometries are equal when their Code matches, so instances loaded separately
            // compare equal and hash alike.
            return geometry != null && (ReferenceEquals(this, geometry) || Code == geometry.Code);
        }

        public override int GetHashCode() => Code.GetHashCode();

        public FinCollarTypes GetSupportedCollarTypes(StockFin fin, double finPitch)
        {
            var result = FinCollarTypes.None;
            // Throws when the fin has no entry, i.e. no press for this geometry can make it.
            var maxPitchsForFin = PitchesForFin[fin];

            // Below the minimum no collar type is possible, whatever the two maxima say.
            if (finPitch < maxPitchsForFin.minFinPitch)
            {
                return FinCollarTypes.None;
            }

            // Flags combine: a pitch of 2.1 with collar max 2.5 and stellar max 2.0 gives
            // WithCollar only.
            result |= finPitch <= maxPitchsForFin.maxFinPitchWithCollar ? FinCollarTypes.WithCollar : FinCollarTypes.None;
            result |= finPitch <= maxPitchsForFin.maxFinPitchWithStellar ? FinCollarTypes.WithStellar : FinCollarTypes.None;

            return result;
        }
        
        /// <summary>
        /// Merges the presses' limits into PitchesForFin, widening each fin's range: minimum of the
        /// mins, maximum of the maxes. It must run before GetSupportedCollarTypes is used.
        /// </summary>
        internal void SetGeometryCapabilities(IEnumerable<FinPress> presses)
        {
            // The cast relies on the constructor having stored a mutable Dictionary behind the
            // read-only property.
            var tmpPitchesForFinCopy = (Dictionary<StockFin, (double minFinPitch, double maxFinPitchWithCollar, double maxFinPitchWithStellar)>)this.PitchesForFin;
            foreach (FinPress press in presses)
            {
                foreach (FinPressCapabilities capabiliities in press.Capabilities)
                {
                    // Uses the Code-based equality, so a capability tied to another instance of
                    // the same geometry still applies.
                    if (this == capabiliities.Geometry)
                    {
                        if (tmpPitchesForFinCopy.TryGetValue(capabiliities.StockFin, out var pitches))
                        {
                            var oldPitches = this.PitchesForFin[capabiliities.StockFin];
                            tmpPitchesForFinCopy[capabiliities.StockFin] = (Math.Min(oldPitches.minFinPitch, (capabiliities.MinFinPitch)), Math.Max(oldPitches.maxFinPitchWithCollar, (capabiliities.MaxFinPitchWithCollar)), Math.Max(oldPitches.maxFinPitchWithStellar, (capabiliities.MaxFinPitchWithStellar)));
                        }
                        else
                        {
                            tmpPitchesForFinCopy[capabiliities.StockFin] = (capabiliities.MinFinPitch, capabiliities.MaxFinPitchWithCollar, capabiliities.MaxFinPitchWithStellar);
                        }
                        // Electric defrost counts as supported once any matching capability allows
                        // it.
                        IsElectricDefrostSupported |= capabiliities.IsElectricDefrostSupported;

                    }
                }
            }
        }

        /// <summary>
        /// Throws for a pitch with no MaxVDIRows row, within the comparer's tolerance.
        /// </summary>
        public int GetMaxVDIAllowableRows(double finPitch) => maxVDIRows[finPitch];

        #endregion

        #region Operators

        public static bool operator ==(Geometry a, Geometry b)
        {
            if (a is null)
                return b is null;
            else
                return a.Equals(b);
        }

        public static bool operator !=(Geometry a, Geometry b)
        {
            return !(a == b);
        }

        #endregion
    }
}
