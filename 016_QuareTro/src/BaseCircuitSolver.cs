/*
 * Groups the tubes of a heat-exchanger grid (rows by tube positions) into circuits and reports on
 * the result. The constructor stores the grid sizes and working position and builds
 * HePrimarySettings, which supplies the circuit-type counts and the tube grid used by the rest of
 * the class. SetStartHigh decides whether the first row is high from the inlet corner, the row
 * parity and the sector trials. In those trials SectorSubdivisionForOne and
 * SectorSubdivisionForZero walk the diagonals, and SectorSubdivisionTrial tries to split the tubes
 * crossed so far into type-1 and type-2 circuits, leaving the outcome in CircuitForSector.
 * CircuitsAutoGen reads HighRow in its Zeller check, then picks a generator, renumbers tubes and
 * counts overlong bends. SetHeaderTubesToExcel and GetBendsLenghts read finished circuits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.Json;

using AlvaNix;
using CyreLix;
using System.Text.Json.Serialization;

namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        /// <summary>
        /// Built once in the constructor; the circuit-type counts below and the Tubes grid and
        /// TubesList used by the generators all come from it.
        /// </summary>
        public DakarPrimarySettings HePrimarySettings { get; }
        private FrameData FrameMetalSheet { get; }
        private int HeadersNumber { get; }
        private int RowsNumber { get; set; }
        private int TubesNumber { get; set; }
        private HeatExchangerType HeType { get; }
        public Geometry Geometry { get; }
        private int CircuitsNumber { get; set; }
        private bool HighRow { get; set; }
        private double FrameHeight { get; set; }
        private double FrameWidth { get; set; }
        private double FrameShift { get; }
        private double FinnedLength { get; }
        public double finnedLength = 0;
        private bool Counterflow { get; }
        public WorkingPosition WpType { get; set; }
        private bool InvertRowOrder { get; }

        public int poweredLines = 0;

        /// <summary>
        /// These four read through HePrimarySettings on every access instead of keeping their own
        /// copy, so the sector code always sees the settings object's current values.
        /// </summary>
        private int CircuitsType1 { get => HePrimarySettings.CircuitsType1; }
        private int CircuitsType2 { get => HePrimarySettings.CircuitsType2; }
        private int TubesCircuitsType1 { get => HePrimarySettings.TubesCircuitsType1; }
        private int TubesCircuitsType2 { get => HePrimarySettings.TubesCircuitsType2; }
        private string Signature { get; set; }
        private int PoweredLines { get; set; }
        private SingleCircuitDAKAR CurrentCircuit { get; set; }

        [System.NonSerialized] public bool AdmitSecondRowClosure = false;
        [System.NonSerialized] public bool AvoidMirrorCompletely = false;
        [System.NonSerialized] public bool SuperSuperActivated = false;
        [System.NonSerialized] public bool AvoidSuperSuper = false;
        [System.NonSerialized] public bool AvoidMirrorInRifa = false;
        [System.NonSerialized] public SingleTubeDAKAR CurrentLastTube = null;
        [System.NonSerialized] public SingleTubeDAKAR CurrentLastTubeDynamicSelection = null;
        [System.NonSerialized] public bool DynamicTypeSelection = false;
        [System.NonSerialized] public double OlympicGames = 0;
        [System.NonSerialized] public SingleCircuitDAKAR currentCircuit = null;
        [System.NonSerialized] public bool SectorPriority = false;
        [System.NonSerialized] public bool FlyHigh = false;
        [System.NonSerialized] public bool MirrorPriority = false;
        [System.NonSerialized] public bool AvoidSuper = false;
        [System.NonSerialized] public bool CriticalDiagActivated = false;
        [System.NonSerialized] public bool DakarStraitActivated = false;
        [System.NonSerialized] public List<SingleTubeDAKAR> CriticalDiag = new List<SingleTubeDAKAR>();
        [System.NonSerialized] public bool MirrorFail = false;
        [System.NonSerialized] public bool PrankCircuitGenerated = false;
        [System.NonSerialized] public bool RifaInProgress = false;
        [System.NonSerialized] public int BendsTooLong = 0;
        [System.NonSerialized] public bool moreShortCircuits = false;
        [System.NonSerialized] public bool startWithType2 = false;
        [System.NonSerialized] public List<SingleTubeDAKAR>[] Diagonals = null;
        [System.NonSerialized] public List<SingleTubeDAKAR>[] diagDakarStrait = null;

        public List<SingleCircuitDAKAR> CircuitsData { get; set; }

        public int LastCircuitsToBeDeleted { get; set; }
        private int LastCircuitsDeleted { get; set; }

        public bool ShowCircuitOrderMsgBox = true;

        /// <summary>
        /// Only stores its arguments; no circuit or sector work happens here. Callers must run
        /// SetStartHigh and set CircuitsData before the methods that depend on them.
        /// </summary>
        public BaseCircuitSolver(Geometry geometry, HeatExchangerType heType, WorkingPosition wp, FrameData frameMetalSheet,
                                   string signature, int headersCount, int rowCount, int tubeCount, int circuitCount,
                                   bool counterflow, double frameHeight, double frameWidth, double frameShift, double finnedLength)
        {
            WpType = wp;
            Geometry = geometry;
            HeType = heType;
            RowsNumber = rowCount;
            TubesNumber = tubeCount;
            CircuitsNumber = circuitCount;
            Counterflow = counterflow;
            HeadersNumber = headersCount;
            FrameMetalSheet = frameMetalSheet;
            FrameHeight = frameHeight;
            FrameWidth = frameWidth;
            FrameShift = frameShift;
            FinnedLength = finnedLength;
            Signature = signature;
            // Built last because it takes the row, tube and circuit counts from the properties
            // just assigned; the orientation is passed as its integer value.
            HePrimarySettings = new DakarPrimarySettings(heType, Geometry, RowsNumber, TubesNumber, CircuitsNumber, FrameMetalSheet, (int)wp.Orientation, WpType);
        }

        /// <summary>
        /// Collects the header-end tube of every circuit into four groups, one per header row, and
        /// shifts each group's Y so that its lowest tube sits at 0. For example, with 6 rows and a
        /// position other than LF or LR, any configuration other than Pos1 gives rows 6, 5, 4 and 3
        /// for groups 0 to 3. A circuit whose end tube lies in none of these rows is left out.
        /// CircuitsData must already be set.
        /// </summary>
        public List<SingleTubeDAKAR>[] SetHeaderTubesToExcel(int HeaderConfiguration)
        {
            int[] headerRow = new int[4];
            double? minY = 0.0;

            // For LF and LR the rows counted from 1 come with Pos3; for every other position they
            // come with Pos1. Otherwise the four rows are counted down from the last row.
            if (WpType.Type != WorkingPositionType.LF && WpType.Type != WorkingPositionType.LR)
            {
                headerRow[0] = HeaderConfiguration == (int)HeaderConfigurationType.Pos1 ? 1 : RowsNumber;
                headerRow[1] = HeaderConfiguration == (int)HeaderConfigurationType.Pos1 ? 2 : RowsNumber - 1;
                headerRow[2] = HeaderConfiguration == (int)HeaderConfigurationType.Pos1 ? 3 : RowsNumber - 2;
                headerRow[3] = HeaderConfiguration == (int)HeaderConfigurationType.Pos1 ? 4 : RowsNumber - 3;
            }
            else
            {
                headerRow[0] = HeaderConfiguration == (int)HeaderConfigurationType.Pos3 ? 1 : RowsNumber;
                headerRow[1] = HeaderConfiguration == (int)HeaderConfigurationType.Pos3 ? 2 : RowsNumber - 1;
                headerRow[2] = HeaderConfiguration == (int)HeaderConfigurationType.Pos3 ? 3 : RowsNumber - 2;
                headerRow[3] = HeaderConfiguration == (int)HeaderConfigurationType.Pos3 ? 4 : RowsNumber - 3;
            }

            var headerTubes = new List<SingleTubeDAKAR>[4];
            for (int i = 0; i < headerTubes.Length; i++)
            {
                headerTubes[i] = new List<SingleTubeDAKAR>();
            }

            // With Pos3 the header is at each circuit's first tube; in every other configuration
            // it is at the last tube.
            if (HeaderConfiguration == (int)HeaderConfigurationType.Pos3)
            {
                foreach (var circuit in CircuitsData)
                {
                    for (int i = 0; i < headerRow.Length; i++)
                    {
                        if (circuit.TubeSingleCircuit[0].RowPosition == headerRow[i])
                        {
                            // A new tube object is added, so the Y shift further down changes
                            // these objects and not the tubes held by the circuit.
                            headerTubes[i].Add(new SingleTubeDAKAR(circuit.TubeSingleCircuit[0]));
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (var circuit in CircuitsData)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (circuit.TubeSingleCircuit.Last().RowPosition == headerRow[i])
                        {
                            headerTubes[i].Add(new SingleTubeDAKAR(circuit.TubeSingleCircuit.Last()));
                            break;
                        }
                    }
                }
            }

            // The loop stops at the first empty group, so any group after it keeps its raw Y
            // values.
            for (int i = 0; i < headerTubes.Length; i++)
            {
                if (headerTubes[i].Count() <= 0)
                    break;
                headerTubes[i] = headerTubes[i].OrderBy(o => o.Y).ToList();
                // Because minY is reset to 0 here, the test below always passes and minY takes the
                // first Y after sorting, which is the smallest. For example, Y values 120, 150 and
                // 180 become 0, 30 and 60.
                minY = 0.0;
                if (headerTubes[i][0].Y < minY || minY == 0.0)
                {
                    minY = headerTubes[i][0].Y;
                }

                foreach (var tube in headerTubes[i])
                {
                    tube.Y -= ((double)minY);
                }
            }
            return headerTubes;
        }

        /// <summary>
        /// Adds bend lengths to frontBends and backBends as tallies of distinct lengths. Each step
        /// between consecutive tubes of a circuit is one bend, and the bends of a circuit go back,
        /// front, back and so on. The caller owns both lists, and existing entries are added to,
        /// not replaced. Null or empty circuit lists and circuits without tubes are skipped.
        /// </summary>
        public void GetBendsLenghts(List<SingleCircuitDAKAR> circuits, List<Bend> frontBends, List<Bend> backBends)
        {
            if (circuits == null || circuits.Count == 0)
                return;
            double _length = 0.0;
            double dY = 0.0;
            bool frontSide = false;
            foreach (var circuit in circuits)
            {
                if (circuit.TubeSingleCircuit == null || circuit.TubeSingleCircuit.Count == 0)
                    continue;

                // Reset for each circuit, so the first bend of every circuit is counted on the
                // back side.
                frontSide = false;
                for (int i = 1; i < circuit.TubeSingleCircuit.Count; i++)
                {
                    double dX = circuit.TubeSingleCircuit[i].X - circuit.TubeSingleCircuit[i - 1].X;
                    dY = circuit.TubeSingleCircuit[i].Y - circuit.TubeSingleCircuit[i - 1].Y;
                    // The straight-line centre distance between the two tubes is taken as the bend
                    // length.
                    double _temp = Math.Sqrt(dX * dX + dY * dY);

                    // Rounds to a half step using the fractional part: below 0.3 the value is cut
                    // down, from 0.3 up to 0.5 it goes to .5, and from 0.5 up it goes to the next
                    // integer. Examples: 25.2 gives 25, 25.4 gives 25.5 and 25.7 gives 26.
                    double _diff = _temp - (int)_temp;
                    if (Math.Round(_diff, 6) == 0.0)
                        _length = (int)_temp;
                    else if (_diff < 0.3)
                        _length = (int)_temp;
                    else if (_diff < 0.5)
                        _length = (int)_temp + 0.5;
                    else
                        _length = (int)_temp + 1;

                    // Bends of equal rounded length share one Bend entry whose Counter is raised;
                    // a new length adds an entry with a count of 1.
                    int index = -1;
                    if (!frontSide)
                    {
                        index = backBends.FindIndex(b => b.Length == _length);
                        if (index > -1)
                            backBends[index].Counter++;
                        else
                            backBends.Add(new Bend(1, _length));
                    }
                    else
                    {
                        index = frontBends.FindIndex(b => b.Length == _length);
                        if (index > -1)
                            frontBends[index].Counter++;
                        else
                            frontBends.Add(new Bend(1, _length));
                    }
                    frontSide = !frontSide;
                }
            }
        }
        /// <summary>
        /// Kept privately here and copied onto the helper solver in GenHeatExchangerSupport.
        /// </summary>
        private int NotNourishedTopRowsNumber { get; set; }
        private int NotNourishedBottomRowsNumber { get; set; }
        private int NotNourishedMiddleRowsNumber { get; set; }
        private int NotNourishedUntilRowsNumber { get; set; }

        [System.NonSerialized] public int tubesExcludedNotNurished = 0;
        [System.NonSerialized] public double NotNourishedMinY;
        [System.NonSerialized] public double NotNourishedMaxY;

        /**
         * @brief Calcola, se possibile, i 2 settori corrisponenti alle 2 righe alte
         * @return bool l'eccezione viene trovata (true) o meno (false)
         */
        public bool GetExceptionAndCalcSector(ref bool sectionFoundForHighRow)
        {
            bool isLinear = Geometry.IsLinear;

            int progressiveNumber = 0; //contantore di tubi
            // Used only by SetStartHigh. It tries the subdivision that suits a high first row for
            // this row parity (ForZero for even, ForOne for odd), then the other one.
            // sectionFoundForHighRow reports which one gave the sector. The loop limit is half the
            // rows rounded up plus half the tubes: for 4 rows and 10 tubes it is 2 + 5 = 7
            // diagonals.
            int fixedCycles = (int)Math.Ceiling(RowsNumber / 2.0) + TubesNumber / 2;
            // Even rows: the high-row case is the ForZero walk, which uses even-length diagonals.
            if (RowsNumber % 2 == 0) //schema pari
            {
                ProgressiveTubeForSector = 0;
                // On success, slot [0,1] is turned from the progressive count into that count
                // minus one, and [1,1] is cleared.
                if (SectorSubdivisionForZero(ref progressiveNumber, fixedCycles) == true)
                {
                    CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                    CircuitForSector[1, 1] = 0;
                    sectionFoundForHighRow = true;
                    return true;
                }
                else if (CircuitForSector[0, 0] + CircuitForSector[1, 0] > 0)
                {
                    CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                    CircuitForSector[1, 1] = 0;
                    sectionFoundForHighRow = true;
                    return false;
                }
                else
                {
                    // Starts the other walk from zero so that nothing from the failed high-row
                    // attempt is carried over.
                    ProgressiveTubeForSector = 0;
                    progressiveNumber = 0;
                    if (SectorSubdivisionForOne(ref progressiveNumber,
                                                fixedCycles) == true)
                    {
                        // The walk has just stored ProgressiveTubeForSector in [0,1], so this test
                        // asks whether the sector reached only one full-height diagonal; that case
                        // keeps the count minus one and sets [1,1] to 1, and any other case uses
                        // the count minus two.
                        if (CircuitForSector[0, 1] == 1)
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                            CircuitForSector[1, 1] = 1;
                        }
                        else
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 2;
                            CircuitForSector[1, 1] = 0;
                        }
                        sectionFoundForHighRow = false;
                        return true;
                    }
                }
            }
            else //schema dispari
            {
                // Odd rows: the roles swap, so the high-row case is the ForOne walk over
                // odd-length diagonals.
                ProgressiveTubeForSector = 0;
                if (SectorSubdivisionForOne(ref progressiveNumber, fixedCycles) == true)
                {
                    CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                    CircuitForSector[1, 1] = 0;
                    sectionFoundForHighRow = true;
                    return true;
                }
                else
                {
                    // The low-row fallback for odd rows is the ForZero walk.
                    ProgressiveTubeForSector = 0;
                    progressiveNumber = 0;
                    if (SectorSubdivisionForZero(ref progressiveNumber,
                                                 fixedCycles) == true)
                    {
                        // Here the test is whether the sector holds exactly one type-2 circuit.
                        if (CircuitForSector[1, 0] == 1)
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                            CircuitForSector[1, 1] = 1;
                        }
                        else
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 2;
                            CircuitForSector[1, 1] = 0;
                        }
                        sectionFoundForHighRow = false;
                        return true;
                    }
                }
            }
            // Reached when neither walk finds a sector; CircuitForSector is then left with the
            // zeroed counts of the last failed trial.
            return false;
        }

        private int[,] DiagonalEndOfSector { get; set; }
        [System.NonSerialized] private int[,] circuitForSector;
        /// <summary>
        /// A 2 by 2 table created on first read. Column 0 holds circuit counts: [0,0] for type 1
        /// and [1,0] for type 2. Column 1 starts as the type tag (1 or 2) set by
        /// SectorSubdivisionTrial, then the walks and callers overwrite [0,1] with the progressive
        /// diagonal count and [1,1] with 0 or 1.
        /// </summary>
        private int[,] CircuitForSector
        {
            get
            {
                if (circuitForSector == null)
                    circuitForSector = new int[2, 2];
                return circuitForSector;
            }
            set => circuitForSector = value;
        }
        /// <summary>
        /// The number of diagonals in the sector whose length reaches the full row count or close
        /// to it, as counted by the walks below.
        /// </summary>
        [System.NonSerialized] public int ProgressiveTubeForSector;
        /// <summary>
        /// The total tubes on the short diagonals that form the triangular corner before the
        /// diagonals reach full height.
        /// </summary>
        [System.NonSerialized] public int TubeInTriangSector;
        [System.NonSerialized] public SingleTubeDAKAR TubeEndOfSector;
        [System.NonSerialized] public double HeightFin;
        [System.NonSerialized] public double WidthFin;

        /// <summary>
        /// Recomputes CircuitForSector for a start row already chosen. It runs only the one walk
        /// that matches forHighRow and the row parity, with the same adjustments to [0,1] and [1,1]
        /// as GetExceptionAndCalcSector. SetStartHigh calls it last, so its result replaces
        /// whatever the exception check left behind.
        /// </summary>
        public void CalcSector(bool forHighRow)
        {
            //inizializza i parametri
            CircuitForSector = new int[2, 2];

            //Se non è possibile creare un circuito di tipo folded ritorna senza avere definito il settore
            //numero di circuiti del tipo 2
            if (CircuitsType2 > 0)
            {
                // A folded sector needs the circuit type in use to have at least one tube per row.
                // When it has fewer, the table stays all zero and no sector is defined.
                if (TubesCircuitsType2 < RowsNumber) return;
            }
            else
            {
                if (TubesCircuitsType1 < RowsNumber) return;
            }

            // SUBDIVISIONE IN SETTORI
            int progressiveNumber = 0; //contantore di tubi
            // The fixed cycle count below matches the one in GetExceptionAndCalcSector, so both
            // methods walk the same diagonals.
            ProgressiveTubeForSector = 0;
            // nDiaf è il numero di tubi massimo da diagonale
            int fixedCycles = (int)Math.Ceiling(RowsNumber / 2.0) + TubesNumber / 2;
            // Even rows with a high start use ForZero, and with a low start use ForOne; odd rows
            // do the reverse.
            if (RowsNumber % 2 == 0)
            {
                if (forHighRow)
                {
                    if (SectorSubdivisionForZero(ref progressiveNumber, fixedCycles) == true)
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                        CircuitForSector[1, 1] = 0;
                    }
                    if (CircuitForSector[0, 0] + CircuitForSector[1, 0] > 0)
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                        CircuitForSector[1, 1] = 0;
                        return;
                    }
                }
                else if (SectorSubdivisionForOne(ref progressiveNumber, fixedCycles) == true)
                {
                    // As in GetExceptionAndCalcSector, [0,1] equal to 1 means a single qualifying
                    // diagonal, which keeps the count minus one and sets [1,1] to 1.
                    if (CircuitForSector[0, 1] == 1)
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                        CircuitForSector[1, 1] = 1;
                        return;
                    }
                    else
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector - 2;
                        CircuitForSector[1, 1] = 0;
                        return;
                    }
                }
            }
            else
            {
                // For odd rows with a high start only ForOne is tried; if it fails the table is
                // left as that walk ended.
                if (forHighRow)
                {
                    if (SectorSubdivisionForOne(ref progressiveNumber, fixedCycles) == true)
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                        CircuitForSector[1, 1] = 0;
                        return;
                    }
                }
                else
                {
                    if (SectorSubdivisionForZero(ref progressiveNumber, fixedCycles) == true)
                    {
                        // One type-2 circuit in the sector selects the minus-one form; any other
                        // count uses minus two.
                        if (CircuitForSector[1, 0] == 1)
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 1;
                            CircuitForSector[1, 1] = 1;
                            return;
                        }
                        else
                        {
                            CircuitForSector[0, 1] = ProgressiveTubeForSector - 2;
                            CircuitForSector[1, 1] = 0;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks diagonals of odd length 1, 3, 5 and so on, capped at the row count. It adds each
        /// diagonal's tubes to progressiveNumber, and once at least half the rows' worth of
        /// diagonals have been added it asks SectorSubdivisionTrial whether that many tubes split
        /// into whole circuits. The incoming value of progressiveNumber is discarded. For 4 rows
        /// the lengths are 1, 3, 4, 4, and the running totals 1, 4, 8, 12 are tried from the second
        /// diagonal on.
        /// </summary>
        private bool SectorSubdivisionForOne(ref int progressiveNumber, int n)
        {
            TubeInTriangSector = 0;
            progressiveNumber = 0;
            ProgressiveTubeForSector = 0;

            for (int i = 0; i < n; i++)
            {
                // Diagonal i holds 2i+1 tubes until that passes the row count; after that every
                // diagonal is full height.
                int diagonalTubes = Math.Min(RowsNumber, 2 * i + 1); //righe di 2*i+1 tubi
                // Counts diagonals at full height or one short of it. With 4 rows that is every
                // diagonal from the second (3 tubes) on.
                if (diagonalTubes >= RowsNumber - 1)
                    ProgressiveTubeForSector += 1; //conta il numero progressivo di tubi per settore
                // Only diagonals no longer than the row count add to the triangular corner: with 4
                // rows, 1 + 3 = 4 tubes.
                if (2 * i + 1 < RowsNumber + 1)
                    TubeInTriangSector += diagonalTubes;

                progressiveNumber += diagonalTubes; //conta i tubi
                // Trials start at diagonal index rows/2 - 1. Earlier diagonals hold too few tubes
                // to close a sector.
                if (i >= RowsNumber / 2 - 1)
                {
                    bool sectionFound = SectorSubdivisionTrial(progressiveNumber);
                    if (sectionFound)
                    {
                        if (RowsNumber % 2 == 0)
                        {
                            // With even rows, a sector whose type-1 or type-2 count doubled
                            // exceeds what is available is refused, as the sector must fit twice.
                            if (CircuitForSector[0, 0] * 2 > CircuitsType1 || CircuitForSector[1, 0] * 2 > CircuitsType2)
                                sectionFound = false;
                        }
                        if (sectionFound)
                        {
                            // A sector needs at least as many qualifying diagonals as circuits, or
                            // half as many when there are more circuits than tubes.
                            if (CircuitsNumber > TubesNumber)
                            {
                                if (ProgressiveTubeForSector < (CircuitForSector[0, 0] + CircuitForSector[1, 0]) / 2.0)
                                    sectionFound = false;
                            }
                            else
                            {
                                if (ProgressiveTubeForSector < (CircuitForSector[0, 0] + CircuitForSector[1, 0]))
                                    sectionFound = false;
                            }
                        }
                    }
                    if (sectionFound)
                    {
                        // On success only [0,1] is rewritten, with the diagonal count; the circuit
                        // counts from the trial stay in column 0.
                        CircuitForSector[0, 1] = ProgressiveTubeForSector;
                        return true;
                    }
                    else
                    {
                        // A refused trial clears the counts so the next, longer diagonal is tried
                        // from a clean table.
                        CircuitForSector[0, 0] = 0;
                        CircuitForSector[1, 0] = 0;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same walk as SectorSubdivisionForOne, but with even diagonal lengths 2, 4, 6 and so on,
        /// and without the doubled-count check for even rows. For 4 rows the lengths are 2, 4, 4
        /// with running totals 2, 6, 10, and trials start at the second diagonal.
        /// </summary>
        private bool SectorSubdivisionForZero(ref int progressiveNumber, int n)
        {
            TubeInTriangSector = 0;
            progressiveNumber = 0;
            ProgressiveTubeForSector = 0;

            for (int i = 0; i < n; i++)
            {
                int diagonalTubes = Math.Min(RowsNumber, 2 * (i + 1));
                // Only diagonals at exactly full height are counted here, unlike the one-short
                // rule of the odd walk.
                if (diagonalTubes == RowsNumber)
                    ProgressiveTubeForSector += 1;
                // The corner takes diagonals up to the row count: with 4 rows, 2 + 4 = 6 tubes.
                if (2 * (i + 1) <= RowsNumber)
                    TubeInTriangSector += diagonalTubes;

                progressiveNumber += diagonalTubes;

                if (i >= RowsNumber / 2 - 1)
                {
                    bool sectionFound = SectorSubdivisionTrial(progressiveNumber);
                    if (sectionFound)
                    {
                        if (sectionFound)
                        {
                            // Same diagonal-count requirement as in the odd walk.
                            if (CircuitsNumber > TubesNumber)
                            {
                                if (ProgressiveTubeForSector < (CircuitForSector[0, 0] + CircuitForSector[1, 0]) / 2.0)
                                    sectionFound = false;
                            }
                            else
                            {
                                if (ProgressiveTubeForSector < (CircuitForSector[0, 0] + CircuitForSector[1, 0]))
                                    sectionFound = false;
                            }
                        }
                    }
                    if (sectionFound)
                    {
                        CircuitForSector[0, 1] = ProgressiveTubeForSector;
                        return true;
                    }
                    else
                    {
                        CircuitForSector[0, 0] = 0;
                        CircuitForSector[1, 0] = 0;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries to split progressiveNumber tubes into whole circuits: type-1 circuits of
        /// TubesCircuitsType1 tubes (at most CircuitsType1) and type-2 circuits of
        /// TubesCircuitsType2 tubes (at most CircuitsType2). It always starts from a fresh table
        /// and returns true with the counts in column 0 and the type tags in column 1.
        /// TubesCircuitsType1 must be non-zero because it is divided by.
        /// </summary>
        private bool SectorSubdivisionTrial(int progressiveNumber)
        {
            //caso con messimo numero di tubi per circuito 1
            if (progressiveNumber < TubesCircuitsType1)
                return false;

            int circuitsFixedType;
            // First try: as many type-1 circuits as fit, capped at the available count;
            // circuitsFixedType is the number of tubes left over.
            int rest = progressiveNumber / TubesCircuitsType1;
            if (rest > CircuitsType1)
                rest = CircuitsType1;
            circuitsFixedType = progressiveNumber - rest * TubesCircuitsType1;
            CircuitForSector = new int[2, 2];
            // An exact fit uses type-1 circuits only.
            if (circuitsFixedType == 0)
            {
                CircuitForSector[0, 0] = rest;
                CircuitForSector[0, 1] = 1;
                return true;
            }
            if (TubesCircuitsType2 != 0)
            {
                // The leftover is accepted if it is a whole number of type-2 circuits (fewer than
                // CircuitsType2), or if it is shorter than one type-2 circuit, even, and at most
                // twice CircuitsType2. Example: T1=6, C1=4, T2=4, C2=2 and 16 tubes leaves 4
                // tubes, which is one type-2 circuit.
                if (((circuitsFixedType >= TubesCircuitsType2) && (circuitsFixedType % TubesCircuitsType2 == 0) && (circuitsFixedType / TubesCircuitsType2 < CircuitsType2)) || ((circuitsFixedType < TubesCircuitsType2) && (circuitsFixedType % 2 == 0) && (circuitsFixedType / 2 <= CircuitsType2)))
                {
                    // Also requires room for more than one type-1 circuit in the total.
                    if (progressiveNumber / TubesCircuitsType1 > 1)
                    {
                        if (circuitsFixedType >= TubesCircuitsType2)
                            CircuitForSector[1, 0] = circuitsFixedType / TubesCircuitsType2;
                        else
                            CircuitForSector[1, 0] = circuitsFixedType / 2;
                        CircuitForSector[1, 1] = 2;
                        // Type-1 count is recomputed from what remains after the type-2 tubes, by
                        // integer division; in the example (16 - 4) / 6 = 2 type-1 circuits.
                        CircuitForSector[0, 0] = (progressiveNumber - CircuitForSector[1, 0] * TubesCircuitsType2) / TubesCircuitsType1;
                        CircuitForSector[0, 1] = 1;
                        return true;
                    }
                }
            }
            // Second try: fill with type-2 circuits first, capped at CircuitsType2, and check the
            // leftover the same way.
            if (TubesCircuitsType2 != 0)
            {
                rest = progressiveNumber / TubesCircuitsType2;
                if (rest > CircuitsType2)
                    rest = CircuitsType2;
                circuitsFixedType = progressiveNumber - rest * TubesCircuitsType2;

                // An exact fit uses type-2 circuits only; the type-1 slots stay zero.
                if (circuitsFixedType == 0)
                {
                    if (CircuitForSector == null)
                        CircuitForSector = new int[2, 2];
                    CircuitForSector[1, 0] = progressiveNumber / TubesCircuitsType2;
                    CircuitForSector[1, 1] = 2;
                    return true;
                }
                else
                {
                    // Otherwise the leftover must be a whole number of type-1 circuits, fewer than
                    // CircuitsType1.
                    if ((circuitsFixedType % TubesCircuitsType1 == 0) && (circuitsFixedType / TubesCircuitsType1 < CircuitsType1))
                    {
                        CircuitForSector[0, 0] = circuitsFixedType / TubesCircuitsType1;
                        CircuitForSector[0, 1] = 1;
                        CircuitForSector[1, 0] = rest;
                        CircuitForSector[1, 1] = 2;
                        return true;
                    }
                }
            }
            return false;
        }

        /**
        * @brief Analizza la struttura dello scambiatore per definire l'impostazione in termini di riga alta/bassa
        * @return L'opzione di impostazione selezionata, tra le eccezioni e irridolvibili
        */
        public bool SetStartHigh()
        {
            // Returns whether the first row is high and stores it in HighRow. It returns false
            // without computing anything when HeType is null, any count is zero or below, or
            // WpType is null.
            bool isEvenRows = false;
            if (RowsNumber % 2 == 0)
                isEvenRows = true;

            bool startRowIsHigh = false;
            if (HeType != null && RowsNumber > 0 && TubesNumber > 0 && CircuitsNumber > 0)
            {
                // cond1 holds for an even row count that is a multiple of 4 when tubes equal
                // circuits, for example 8 rows with 12 tubes and 12 circuits.
                bool cond1 = isEvenRows && TubesNumber == CircuitsNumber && (((double)RowsNumber / 2.0) % 2.0 == 0.0);

                bool cond2 = false;
                bool sectionFoundForHighRow = false;
                // The sector exception is checked only when the two defined circuit types account
                // for every circuit.
                if ((CircuitsType1 + CircuitsType2) == CircuitsNumber)    //ci sono solo circuiti definiti
                {
                    cond2 = GetExceptionAndCalcSector(ref sectionFoundForHighRow); //calcola, anche le eccezioni
                }

                if (WpType == null)
                    return false;

                // With c = cond1 or cond2: inlet at X=0 and Y=0 gives HighRow = !c; X=0 with Y not
                // 0 gives c. For other X, Y=0 gives c for even rows and !c for odd rows, and Y not
                // 0 gives the reverse.
                if (WpType.XInlet == 0)
                {
                    if (WpType.YInlet == 0)
                    {
                        if (cond1 || cond2)
                            HighRow = false;
                        else
                            HighRow = true;
                    }
                    else
                    {
                        if (cond1 || cond2)
                            HighRow = true;
                        else
                            HighRow = false;
                    }
                }
                else
                {
                    if (WpType.YInlet == 0)
                    {
                        if (isEvenRows)
                        {
                            if (cond1 || cond2)
                                HighRow = true;
                            else
                                HighRow = false;
                        }
                        else   //caso righe dispari
                        {
                            if (cond1 || cond2)
                                HighRow = false;
                            else
                                HighRow = true;
                        }
                    }
                    else
                    {
                        if (isEvenRows)
                        {
                            if (cond1 || cond2)
                                HighRow = false;
                            else
                                HighRow = true;
                        }
                        else   //caso righe dispari
                        {
                            if (cond1 || cond2)
                                HighRow = true;
                            else
                                HighRow = false;
                        }
                    }
                }

                // InvertRowOrder flips the choice; the sector computed next then follows the
                // flipped value.
                if (InvertRowOrder)
                    HighRow = !HighRow;

                //Qui richiama per settare meglio i settori dei circuiti nel caso quindi ce ne siano di tipo 1/2 nello schema.
                CalcSector(HighRow);
                // CalcSector has just rebuilt CircuitForSector for the final HighRow, which
                // replaces what GetExceptionAndCalcSector left there.
                startRowIsHigh = HighRow;
            }
            return startRowIsHigh;
        }

        /// <summary>
        /// Prepares a helper solver for the LF working position. It copies sector priority, the
        /// not-nourished row counts and the frame size onto the helper, then mirrors the helper's
        /// closed tubes top to bottom, and returns the result of running SetHeForAutoGen on this
        /// instance.
        /// </summary>
        public bool GenHeatExchangerSupport(BaseCircuitSolver heSupport)
        {
            heSupport.SectorPriority = this.SectorPriority;
            heSupport.NotNourishedBottomRowsNumber = NotNourishedBottomRowsNumber;
            heSupport.NotNourishedTopRowsNumber = NotNourishedTopRowsNumber;
            heSupport.NotNourishedMiddleRowsNumber = NotNourishedMiddleRowsNumber;
            heSupport.NotNourishedUntilRowsNumber = NotNourishedUntilRowsNumber;
            heSupport.FrameHeight = FrameHeight;
            heSupport.FrameWidth = FrameWidth;

            // FindAll takes the set of closed tubes before any change, so tubes closed inside the
            // loop are not revisited.
            foreach (var item in heSupport.HePrimarySettings.TubesList.FindAll(td => td.Closed == true))
            {
                // Row r maps to row rows+1-r at the same tube position; with 5 rows, row 2 maps to
                // row 4. The mirrored tube must exist, because the result of Find is used
                // directly.
                heSupport.HePrimarySettings.TubesList.Find(td => td.TubePosition == item.TubePosition && td.RowPosition == heSupport.RowsNumber + 1 - item.RowPosition).Closed = true;
                // The middle row of an odd row count maps to itself, so it stays closed instead of
                // being reopened.
                if (heSupport.RowsNumber + 1 - item.RowPosition != item.RowPosition)
                    item.Closed = false;
            }
            if (SetHeForAutoGen() == false)
                return false;
            return true;
        }

        /// <summary>
        /// Builds the circuit list and records its quality in OlympicGames and BendsTooLong. It
        /// tries the Zeller generator when the settings allow it, folded third-row circuits when
        /// one circuit cannot make a full pass, and otherwise the main generator with a fallback.
        /// When the list holds exactly CircuitsNumber circuits, it then corrects their order and
        /// numbers their tubes. Instance flags such as PrankCircuitGenerated and
        /// SuperSuperActivated are changed as side effects.
        /// </summary>
        public List<SingleCircuitDAKAR> CircuitsAutoGen(bool generatePrank, bool testWithoutTimeOut)
        {
            List<SingleCircuitDAKAR> result = new List<SingleCircuitDAKAR>();
            SuperSuperActivated = false;
            bool generateBrute = false;
            bool generateFoldedCircuits = false;
            bool enoughToGenerate = false;

            // Zeller is dropped when there are fewer tubes than circuits (integer division gives
            // 0), for CF with a low start, and for LF with a high start and even rows; dropping it
            // also clears the flag in the settings. CircuitsNumber must be non-zero here.
            if (HePrimarySettings.Zeller)
                if ((TubesNumber / CircuitsNumber < 1) || (WpType.Type == WorkingPositionType.CF && !HighRow) || ((WpType.Type == WorkingPositionType.LF && HighRow) && RowsNumber % 2 == 0))
                {
                    enoughToGenerate = false;
                    HePrimarySettings.Zeller = false;
                }
                else
                {
                    enoughToGenerate = true;
                }

            // When Zeller runs, the folded and main branches below are skipped, even if Zeller
            // returns no circuits.
            if (enoughToGenerate)
            {
                try
                {
                    BaseCircuitSolver heSupport;
                    // LF is generated on an upside-down helper, and the circuits are then mapped
                    // back onto this solver's tube grid.
                    if (WpType.Type == WorkingPositionType.LF)
                    {
                        heSupport = new BaseCircuitSolver(Geometry, HeType, WpType, FrameMetalSheet, Signature, HeadersNumber, RowsNumber, TubesNumber, CircuitsNumber, Counterflow, FrameHeight, FrameWidth, FrameShift, FinnedLength);
                        if (GenHeatExchangerSupport(heSupport))
                        {
                            heSupport.CircuitsData = heSupport.CircuitsAutoGenZeller();

                            foreach (var heSupportCirc in heSupport.CircuitsData)
                            {
                                var circ = new SingleCircuitDAKAR
                                {
                                    TubeSingleCircuit = new List<SingleTubeDAKAR>()
                                };
                                foreach (var tube in heSupportCirc.TubeSingleCircuit)
                                {
                                    // Tubes grid indices are zero-based, with tube position first;
                                    // row r of the helper becomes index rows-r, which is row
                                    // rows+1-r. With 4 rows, helper row 1 maps to row 4.
                                    circ.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tube.TubePosition - 1, RowsNumber - tube.RowPosition]);
                                }
                                result.Add(circ);
                            }
                        }
                    }
                    else
                    {
                        // Positions other than LF generate directly with a high first row.
                        HighRow = true;
                        result = CircuitsAutoGenZeller();
                    }
                }
                catch (Exception)
                {
                    // A failed Zeller run clears allocation and closed marks on every tube before
                    // the fallback generator works on the same grid.
                    foreach (var tube in (HePrimarySettings.Tubes))
                    {
                        tube.IsAllocated = false;
                        tube.Closed = false;
                    }
                    PrankCircuitGenerated = true;
                    generatePrank = true;
                    result = PrankCircuitsAutoGen();
                }
            }
            else if (CircuitsType2 > 0 && TubesCircuitsType2 < RowsNumber / 2 + 1)
            {
                //ci sono circuiti di tipo 2 e non si riesce a fare neanche un giro
                generateFoldedCircuits = true;
                // The integer half of the rows is used: with 6 rows, type-2 circuits of fewer than
                // 4 tubes are folded.
                result = CircuitsAutoGenThirdRow(generateFoldedCircuits);
            }
            else if ((TubesCircuitsType1 <= (int)(RowsNumber / 2.0) && RowsNumber % 2 != 0) || (TubesCircuitsType1 < (int)(RowsNumber / 2.0) && RowsNumber % 2 == 0))
            {
                // Type-1 circuits too short for half the rows are folded: for 5 rows that means up
                // to 2 tubes, and for 6 rows fewer than 3.
                generateFoldedCircuits = true;
                result = CircuitsAutoGenThirdRow(generateFoldedCircuits);
            }

            // Reached only when neither Zeller nor folding produced the list.
            if ((!generateFoldedCircuits && !enoughToGenerate))
            {
                if (generateBrute)
                {
                    PrankCircuitGenerated = true;
                    generatePrank = true;
                }
                else
                {
                    // With testWithoutTimeOut the main generator runs on the calling thread with
                    // no time limit, and an exception only raises the fallback flag.
                    if (testWithoutTimeOut)
                        try
                        {
                            result = CircuitsAutoGenMain();
                        }
                        catch (Exception)
                        {
                            PrankCircuitGenerated = true;
                        }
                    else
                        try
                        {
                            // The main generator runs on its own thread, and the caller waits at
                            // most 100 ms. If it runs longer, the thread is aborted and waited for,
                            // and result keeps whatever it assigned by then, which may be the
                            // initial empty list.
                            ManualResetEvent wait = new ManualResetEvent(false);
                            Thread t = new Thread(() =>
                            {
                                PrankCircuitGenerated = false;
                                try
                                {
                                    result = CircuitsAutoGenMain();
                                }
                                catch (Exception)
                                {
                                    PrankCircuitGenerated = true;
                                }
                                wait.Set();
                            });
                            t.Start();
                            // WaitOne returns false when the 100 ms pass before the thread
                            // signals.
                            if (!wait.WaitOne(100))
                            {
                                try { t.Abort(); t.Join(); } catch (Exception) { }
                            }
                        }
                        catch (Exception)
                        {
                            PrankCircuitGenerated = true;
                        }
                    // EvaluatePrank receives whichever list the main generator produced; with a
                    // timeout this can be the empty starting list.
                    EvaluatePrank(result);
                }
                // The fallback list replaces the result only when the caller asked for it, and
                // OlympicGames is then set to -1000 rather than scored by GamesStarted.
                if (PrankCircuitGenerated && generatePrank)
                {
                    result = PrankCircuitsAutoGen();
                    OlympicGames = -1000;
                }
                else
                    OlympicGames = GamesStarted(result);
            }
            //Controlla la soluzione nel caso sia valida in termine di fill in
            if (result.Count == CircuitsNumber)
            {
                // One flag is shared by all CorrectCircuitOrder calls, so each call can see what
                // the earlier ones set.
                bool msgBoxShow = false;
                foreach (var r in result)
                {
                    CorrectCircuitOrder(r, ref msgBoxShow);
                }

                // Tube ids restart at 0 inside each circuit and follow the tube order left by the
                // order correction.
                for (int i = 0; i < CircuitsNumber; i++)
                {
                    int id = 0;
                    foreach (var tube in result[i].TubeSingleCircuit)
                        tube.IdTube = id++;
                }
            }

            // Bends are measured even when the circuit count did not match; an empty result leaves
            // both lists empty and BendsTooLong at 0.
            var bendForward = new List<Bend>();
            var bendBack = new List<Bend>();
            GetBendsLenghts(result, bendForward, bendBack);
            // Counts distinct rounded lengths, not individual bends, that exceed twice the row
            // pitch, summed over the front and back sides.
            BendsTooLong = (bendForward.FindAll(b => b.Length > Geometry.RowPitch * 2).Count) + (bendBack.FindAll(b => b.Length > Geometry.RowPitch * 2).Count);

            return result;
        }
    }
}
