using System;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// Classe dei risultati della soluzione del modello di scambiatore
    /// </summary>
    public sealed class SolverResults
    {
        #region [ Common properties ]

        /// <summary> Identificativo dello scambiatore di calore </summary>
        public Guid IdHeatExchanger { get; }

        /// <summary>
        /// Valori termodinamici e capacità
        /// </summary>
        public ThermodynamicData ThermData { get; }

        /// <summary> Lunghezza effettiva alettata </summary>
        public double FinnedLength { get; }

        /// <summary> Numero di tubi totali </summary>
        public int TubesCount { get; }

        /// <summary> Numero di righe </summary>
        public int RowsCount { get; }

        /// <summary> Numero di Circuiti </summary>
        public int CircuitsCount { get; }

        /// <summary> Passo delle alette </summary> 
        public double FinsPitch { get; }

        /// <summary> Numero circuiti di mandata </summary> 
        public int InletsCount { get; internal set; }

        /// <summary> Numero circuiti di ritorno </summary> 
        public int OutletsCount { get; internal set; }

        /// <summary>
        /// Numero di circuiti complessivi del lato gas sulla sezione (utile per le SA micro)
        /// </summary>
        public int GasCircuitsCount { get; internal set; }

        /// <summary> Qualifica delle valvole del collettore di mandata </summary> 
        public StockPipe HeaderInlets { get; internal set; }

        /// <summary> Qualifica delle valvole del collettore di ritorno </summary> 
        public StockPipe HeaderOutlets { get; internal set; }

        /// <summary> Qualifica degli orifici del distributore </summary> 
        public StockDistributor Distributors { get; internal set; }

        /// <summary> Diametro esterno del capillare (m) </summary>
        public double CapillarsOD { get; internal set; }

        /// <summary> Spessore della parete del capillare (m) </summary>
        public double CapillarsThk { get; internal set; }

        /// <summary> Lunghezza del capillare (m) </summary>
        public double CapillarsLength { get; internal set; }

        /// <summary> Indica se il circuito è con scaldatura ad alta efficienza </summary>
        public bool IsHighEfficiencyCircuitation { get; }

        /// <summary> Info sull'esecuzione del solver </summary>
        public DllOutputInfo DllInfo { get; }

        #region [ convenience properties ]

        /// <summary> Valori termodinamici del lato aria </summary>
        public FinsThermodynamicData FinsTherm => ThermData.FinsSide;

        /// <summary> Valori termodinamici di mandata </summary>
        public TubesThermodynamicData TubesTherm => ThermData.TubesSide;

        #endregion
        #endregion [ Common properties ]

        #region [ construction ]

        /// <summary>
        /// Copies thermData, so later edits to the caller's instance do not reach these results.
        /// IdHeatExchanger is left at Guid.Empty by this constructor.
        /// </summary>
        public SolverResults(ThermodynamicData thermData, 
                             double finsPitch,
                             double finnedLength, 
                             int tubesCount, 
                             int rowsCount, 
                             int circuitsCount, 
                             bool isHighEffCirc, 
                             DllOutputInfo dllInfo)
        {
            // Copying also detaches the fins and tubes data and the depth arrays.
            ThermData = new ThermodynamicData(thermData);
            FinnedLength = finnedLength;
            FinsPitch = finsPitch;
            TubesCount = tubesCount;
            RowsCount = rowsCount;
            CircuitsCount = circuitsCount;
            DllInfo = dllInfo;
            IsHighEfficiencyCircuitation = isHighEffCirc;
        }

        /// <summary>
        /// Copy constructor. DllInfo, ThermData and ReversibleWP get new instances. The stock pipe
        /// and distributor values are assigned as they are.
        /// </summary>
        public SolverResults(SolverResults other)
        {
            IdHeatExchanger = other.IdHeatExchanger;

            DllInfo = new DllOutputInfo(other.DllInfo);

            ThermData = new ThermodynamicData(other.ThermData);
            // ReversibleWP is optional, so a null stays null instead of being copied.
            ReversibleWP = other.ReversibleWP != null ? new WorkingPoint(other.ReversibleWP) : null;

            FinnedLength = other.FinnedLength;
            FinsPitch = other.FinsPitch;
            TubesCount = other.TubesCount;
            RowsCount = other.RowsCount;
            CircuitsCount = other.CircuitsCount;
            HeaderInlets = other.HeaderInlets;
            HeaderOutlets = other.HeaderOutlets;
            InletsCount = other.InletsCount;
            OutletsCount = other.OutletsCount;
            GasCircuitsCount = other.GasCircuitsCount;
            CapillarsOD = other.CapillarsOD;
            CapillarsThk = other.CapillarsThk;
            CapillarsLength = other.CapillarsLength;
            Distributors = other.Distributors;

            IsHighEfficiencyCircuitation = other.IsHighEfficiencyCircuitation;
        }

        #endregion

        #region [ public methods ]

        /// <summary> Punto di lavoro reversibile (se disponibile) </summary>
        public WorkingPoint ReversibleWP { get; set; }

        /// <summary>
        /// A copy is not always equal to its source: the copy constructor gives ReversibleWP a new
        /// instance. ReversibleWP, the header and
        /// distributor values are compared with ==, so separately built working points can differ
        /// here even with the same content. The doubles use AreSimilar, except FinnedLength, which
        /// must match exactly.
        /// </summary>
        public override bool Equals(object obj) =>
                obj is SolverResults other && (ReferenceEquals(this, other) ||
                                                    IdHeatExchanger == other.IdHeatExchanger &&
                                                    DllInfo.Equals(other.DllInfo) &&
                                                    FinsTherm.Equals(other.FinsTherm) &&
                                                    TubesTherm.Equals(other.TubesTherm) &&
                                                    FinnedLength == other.FinnedLength &&
                                                    TubesCount == other.TubesCount &&
                                                    RowsCount == other.RowsCount &&
                                                    CircuitsCount == other.CircuitsCount &&
                                                    HeaderInlets == other.HeaderInlets &&
                                                    HeaderOutlets == other.HeaderOutlets &&
                                                    Distributors == other.Distributors &&
                                                    GasCircuitsCount == other.GasCircuitsCount &&
                                                    IsHighEfficiencyCircuitation == other.IsHighEfficiencyCircuitation &&
                                                    ReversibleWP == other.ReversibleWP &&
                                                    Utils.AreSimilar(CapillarsOD, other.CapillarsOD) &&
                                                    Utils.AreSimilar(CapillarsThk, other.CapillarsThk) &&
                                                    Utils.AreSimilar(CapillarsLength, other.CapillarsLength) &&
                                                    Utils.AreSimilar(FinsPitch, other.FinsPitch));

        /// <summary>
        /// Hashes only on IdHeatExchanger, which every pair that Equals accepts shares, so the hash
        /// stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => IdHeatExchanger.GetHashCode();

        #endregion
    }
}
