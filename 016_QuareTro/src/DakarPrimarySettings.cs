/*
 * Lays out the tubes of a finned coil as a grid of TubesNumber tubes per row by RowsNumber rows,
 * either in line or staggered by half a pitch, and derives the fin outline, its offset inside a
 * frame, and the split of tubes into parallel circuits. The constructor stores the counts and
 * calls GenerateGeometry, which fills Tubes and TubesList and then marks closed tubes through
 * SetClosedTubesInRows. CalcTubesInCircuits is a separate call that first subtracts the tubes
 * counted by SetTubesExcludedNotNurished. The NotNourished* counts take effect only if they are
 * set before those calls. When no frame height is set and a header diameter is known, the frame
 * width and shift come from DakarGetFrameDepth, which calls DakarGetXInteraxis twice.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro {

    /// <summary>
    /// Holds both input counts and values computed from them, so the order of calls decides which
    /// outputs are current.
    /// </summary>
    [Serializable]
    public sealed class DakarPrimarySettings {

        //disegno richiesto dai disegnatori
        const double MIN_HEADERS_DISTANCE = 10;

        /// <summary>
        /// A value of 0 means no frame height is fixed. GenerateGeometry then may compute
        /// FrameWidth and FrameShift. A non-zero value must enclose the fin, or GenerateGeometry
        /// returns false.
        /// </summary>
        public double FrameHeight { get; set; }
        public double FrameWidth { get; set; }
        /// <summary>
        /// Added to the centred x offset of the fin, moving every tube and fin corner sideways by
        /// the same amount.
        /// </summary>
        public double FrameShift { get; set; }

        /// <summary>
        /// Recomputed on every GenerateGeometry call before the frame check, even when that call
        /// later returns false.
        /// </summary>
        public double HeightFin { get; set; }
        public double WidthFin { get; set; }
        /// <summary>
        /// Four corners in this order: (FrameX, FrameY), (FrameX, FrameY + HeightFin), (FrameX +
        /// WidthFin, FrameY + HeightFin), (FrameX + WidthFin, FrameY).
        /// </summary>
        public DakarPoint[] FinPoints { get; set; }

        public bool Zeller { get; set; }
        /// <summary>
        /// In a staggered layout, false lifts the first row by half a tube pitch and true lifts the
        /// second row instead. It also sets which level size the odd-row exclusion count starts
        /// with.
        /// </summary>
        public bool HighRow { get; set; }
        /// <summary>
        /// Forces CalcTubesInCircuits onto the single-circuit-size path even for the
        /// DAKAR_ZEFF_PLUS group.
        /// </summary>
        public bool IsOnlyType1 { get; set; }

        #region Old R421A
        private int RowsNumber { get; set; }
        private int TubesNumber { get; set; }
        /// <summary>
        /// May be lowered by CalcTubesInCircuits so that every circuit can receive enough tubes.
        /// </summary>
        private int CircuitsNumber { get; set; }
        /// <summary>
        /// When positive and FrameHeight is 0, GenerateGeometry computes the frame. The value is
        /// passed as the inlet header or distributor diameter.
        /// </summary>
        private int GetODDistrOrHeader { get; set; }
        private int GetBiggerOutHeaderOD { get; set; }

        /// <summary>
        /// Only the sum of its horizontal supports and intermediate trays is read, and only to
        /// decide whether the frame has horizontal supports.
        /// </summary>
        private FrameData FrameMetalSheet { get; set; }

        /// <summary>
        /// HasOppositeHeaders selects the parity rule for tubes per circuit: odd when true, even
        /// when false.
        /// </summary>
        private WorkingPosition WpType { get; set; }
        private HeatExchangerType HeatExcType { get; set; }

        /// <summary>
        /// A value of 2 is passed to the frame calculation as vertical air flow.
        /// </summary>
        private int Orientation { get; set; }

        /// <summary>
        /// Flattened from Tubes in row-major order, so all rows of tube 1 come first, then all rows
        /// of tube 2, and so on.
        /// </summary>
        public List<SingleTubeDAKAR> TubesList { get; set; }
        /// <summary>
        /// Indexed [tube, row] from 0, while each SingleTubeDAKAR carries 1-based positions.
        /// </summary>
        public SingleTubeDAKAR[,] Tubes { get; set; }

        /// <summary>
        /// Outputs of CalcTubesInCircuits: CircuitsType1 * TubesCircuitsType1 + CircuitsType2 *
        /// TubesCircuitsType2 tubes are assigned.
        /// </summary>
        public int CircuitsType1 { get; set; }
        public int CircuitsType2 { get; set; }
        public int TubesCircuitsType1 { get; set; }
        public int TubesCircuitsType2 { get; set; }
        public int TubesExcludedNotNurished { get; set; }

        /// <summary>
        /// Counted in horizontal tube levels from the low-Y side (Top) and from the high-Y side
        /// (Bottom). Middle is the 1-based tube position where an inner band starts, and Until sets
        /// its extent.
        /// </summary>
        public int NotNourishedBottomRowsNumber { get; set; }
        public int NotNourishedTopRowsNumber { get; set; }
        public int NotNourishedUntilRowsNumber { get; set; }
        public int NotNourishedMiddleRowsNumber { get; set; }
        /// <summary>
        /// Tubes at or below NotNourishedMinY, or at or above NotNourishedMaxY, are closed unless
        /// they are allocated.
        /// </summary>
        public double NotNourishedMinY { get; set; }
        public double NotNourishedMaxY { get; set; }
        #endregion

        /// <summary>
        /// Constructor of a PrimarySettings object of type Dakar
        /// </summary>
        public DakarPrimarySettings(HeatExchangerType heatExc, Geometry geometry, int rowNumber, int tubesNumber, int circuitNumber, FrameData frame, int orientation, WorkingPosition wpType) {
            // These fields must be set before GenerateGeometry runs, because it reads them all.
            HeatExcType = heatExc;
            RowsNumber = rowNumber;
            TubesNumber = tubesNumber;
            CircuitsNumber = circuitNumber;
            FrameMetalSheet = frame;
            Orientation = orientation;
            WpType = wpType;
            TubesList = new List<SingleTubeDAKAR>();

            // Tubes is still null here, so nothing from a previous layout is carried over.
            // FrameHeight is 0, so the frame branch is evaluated. The boolean result is not
            // checked.
            GenerateGeometry(geometry, false, true);
            TubesList = Tubes.Cast<SingleTubeDAKAR>().ToList();
        }

        /// <summary>
        /// Splits the given number of tubes in a given number of parallel circuits. 
        /// Calculates the number of tubes per type of circuit and sets the final number of circuits created.
        /// </summary>
        /// <returns>sets Circuitstype1 and Circuitstype2 number (number of circuits of 1st and 2nd type),
        /// TubesCircuitsType1 and TubesCircuitsType2 (respectively number of tubes per circuit type).
        /// </returns>
        public bool CalcTubesInCircuits(Geometry geometry) {
            // Counts every tube in the grid, e.g. 10 tubes per row * 4 rows = 40.
            int TubesNumberTot = TubesNumber * RowsNumber; // Number of tubes in the settings

            // Must run before the clamping below, so that the circuit limits use only the tubes
            // that are fed.
            SetTubesExcludedNotNurished(geometry);
            TubesNumberTot -= TubesExcludedNotNurished;

            // Clamps the circuit count. It is at least 1. With opposite headers a circuit may hold
            // a single tube. Otherwise each circuit needs at least two tubes, e.g. 40 tubes with
            // 25 requested gives 20 circuits.
            if (CircuitsNumber < 1)
                CircuitsNumber = 1;
            else if (WpType.HasOppositeHeaders) {
                if (CircuitsNumber > TubesNumberTot)
                    CircuitsNumber = TubesNumberTot;
            } else {
                if (CircuitsNumber > TubesNumberTot / 2)
                    CircuitsNumber = TubesNumberTot / 2;
            }

            // Single-size path: every circuit gets the same tube count, and leftover tubes are not
            // assigned to any circuit.
            if (HeatExcType.Group != HeatExchangerGroup.DAKAR_ZEFF_PLUS || IsOnlyType1) {
                CircuitsType2 = 0;
                CircuitsType1 = CircuitsNumber;

                TubesCircuitsType2 = 0;
                // Integer division drops the remainder, e.g. 40 tubes / 6 circuits = 6.
                TubesCircuitsType1 = TubesNumberTot / CircuitsNumber;

                // Opposite headers need an odd tube count per circuit. An even count is replaced
                // by the neighbour, one above or one below, that leaves fewer tubes over, and ties
                // go to the smaller one.
                if (WpType.HasOppositeHeaders) {
                    if (TubesCircuitsType1 % 2 == 0) {
                        //Se il numero è pari
                        int TubesCircuitsType1_mag = TubesCircuitsType1 + 1;
                        int TubesCircuitsType1_min = TubesCircuitsType1 - 1;

                        // The larger size may not fit all circuits, so its leftover is based on as
                        // many circuits as fit. For 40 tubes and 6 circuits: size 7 fits 5
                        // circuits and leaves 5, size 5 leaves 10, so 7 is chosen.
                        int TubesRimanenti_MAG = TubesNumberTot - TubesCircuitsType1_mag * Math.Min(CircuitsNumber, TubesNumberTot / TubesCircuitsType1_mag);
                        int TubesRimanenti_MIN = TubesNumberTot - TubesCircuitsType1_min * CircuitsNumber;

                        if (TubesRimanenti_MAG < TubesRimanenti_MIN)
                            TubesCircuitsType1 = TubesCircuitsType1_mag;
                        else TubesCircuitsType1 = TubesCircuitsType1_min;
                    }
                }
                //Controllo che il numero di circuiti sia pari in caso di ingressi allla stessa altezza,
                //in caso di ingressi opposti dev'essere dispari
                else {
                    // Same-side headers need an even count. For 42 tubes and 6 circuits the count
                    // 7 becomes 8, which leaves 42 - 8*5 = 2, rather than 6, which leaves 6.
                    if (TubesCircuitsType1 % 2 != 0) {
                        //Se il numero è dispari
                        int TubesCircuitsType1_mag = TubesCircuitsType1 + 1;
                        int TubesCircuitsType1_min = TubesCircuitsType1 - 1;

                        int TubesRimanenti_MAG = TubesNumberTot - TubesCircuitsType1_mag * Math.Min(CircuitsNumber, TubesNumberTot / TubesCircuitsType1_mag);
                        int TubesRimanenti_MIN = TubesNumberTot - TubesCircuitsType1_min * CircuitsNumber;

                        if (TubesRimanenti_MAG < TubesRimanenti_MIN)
                            TubesCircuitsType1 = TubesCircuitsType1_mag;
                        else TubesCircuitsType1 = TubesCircuitsType1_min;
                    }
                }
                // Only as many circuits as the chosen size allows are kept. In the 40-tube example
                // this is min(6, 40/7) = 5 circuits of 7 tubes.
                CircuitsType1 = Math.Min(CircuitsNumber, TubesNumberTot / TubesCircuitsType1);

            } else {
                // Two-size path: type 2 circuits hold two tubes more than type 1, so that all
                // tubes are used while parity is kept.
                TubesCircuitsType1 = TubesNumberTot / CircuitsNumber;
                TubesCircuitsType2 = 0;

                //CONTROLLo CHE IL NUMERO DI TUBI PER CIRCUITO SU CIRCUITO NON SIA DISPARI
                if (WpType.HasOppositeHeaders) {
                    // Opposite headers: type 1 is made odd by dropping one tube, and type 2 is two
                    // tubes larger, so it stays odd.
                    if (TubesCircuitsType1 % 2 == 0) {
                        TubesCircuitsType1--;
                        TubesCircuitsType2 = TubesCircuitsType1 + 2;
                    } else {
                        TubesCircuitsType2 = TubesCircuitsType1 + 2;
                    }

                } else {
                    // Same-side headers: type 1 is made even, and type 2 follows at plus two.
                    if (TubesCircuitsType1 % 2 == 0) {
                        TubesCircuitsType2 = TubesCircuitsType1 + 2;
                    } else {
                        TubesCircuitsType1--;

                        TubesCircuitsType2 = TubesCircuitsType1 + 2;
                    }
                }

                // Each type 2 circuit absorbs two of the tubes left over after every circuit is
                // given type 1. For 40 tubes, 6 circuits and same-side headers: size 6, leftover
                // 4, so 2 circuits of 8 and 4 of 6, which makes 40.
                CircuitsType2 = (TubesNumberTot - TubesCircuitsType1 * CircuitsNumber) / (TubesCircuitsType2 - TubesCircuitsType1);
                CircuitsType1 = CircuitsNumber - CircuitsType2;
                // With no type 2 circuits, their size is cleared so it cannot be read as
                // meaningful.
                if (CircuitsType2 == 0)
                    TubesCircuitsType2 = 0;
            }
            // Returns true on every path. Results are read from the properties.
            return true;
        }

        /// <summary>
        /// Creates the list of Tubes, contained in the primary dispositions (and also the list of closed tubes)
        /// </summary>
        public bool GenerateGeometry(Geometry geometry, bool closedTubesDefault, bool includeFrame) {
            List<SingleTubeDAKAR> TubesListClosed = new List<SingleTubeDAKAR>();
            if (Tubes != null) {
                TubesListClosed = TubesList.FindAll(T => T.Closed);
            }

            // These running coordinates carry over between loop passes: X grows row by row, and Y
            // grows tube by tube within a row.
            double CalculatedX = 0.0;
            double CalculatedY = 0.0;

            double deltaRowX = geometry.RowPitch;
            double deltaTubesY = geometry.TubePitch;

            double HalfDeltaY = geometry.TubePitch / 2;
            double HalfDeltaX = geometry.RowPitch / 2;

            // Margin between the fin edge and the nearest tube centre: half a pitch for in-line
            // tubes, a quarter pitch when staggered.
            double TubeYfinitura = geometry.TubePitch / 2;
            if (!geometry.IsLinear)
                TubeYfinitura = geometry.TubePitch / 4;


            double FrameX = 0.0;
            double FrameY = 0.0;
            HeightFin = 0;
            WidthFin = 0;
            // With a tube pitch of 25 and 10 tubes, in line: 2*12.5 + 9*25 = 250. Staggered:
            // 2*6.25 + 225 plus the half pitch added below, also 250. In both cases the height
            // equals TubesNumber * TubePitch.
            HeightFin = (2 * TubeYfinitura) + ((TubesNumber - 1) * geometry.TubePitch); //delibera (runner 3)
            // The lifted row reaches half a pitch further, so the staggered fin is taller by that
            // amount.
            if (!geometry.IsLinear)
                HeightFin += HalfDeltaY;
            // Equals RowsNumber * RowPitch, with each row centred in its own pitch.
            WidthFin = 2 * (HalfDeltaX) + ((RowsNumber - 1) * geometry.RowPitch);
            DakarPoint OrigineFin,
                FinPoint1,
                FinPoint2,
                FinPoint3;
            //FrameHeight si reimposta a 0 solo se vengono cambiati i parametri delle proprietà primarie che sono

            if (FrameHeight == 0) {
                // Only the first and third tuple elements are used. On this path
                // DakarGetFrameDepth returns FrameDepthW and then the second value of its minimum
                // DakarGetXInteraxis call, each truncated to int.
                if (GetODDistrOrHeader > 0) {
                    (double FrameWidth, double FrameHeightW, double shift, double counterFolderDepth) DimensionsDakar =
                        DakarGetFrameDepth( //th
                        false,
                        RowsNumber,
                        geometry.RowPitch,
                        TubesNumber,
                        CircuitsNumber,
                        GetODDistrOrHeader,
                        GetBiggerOutHeaderOD, // no grussit
                        1, //no grussit
                        1.5,//no grussit                                
                        Orientation == 2, //angolo false
                        12, //no grussit
                        20,//no grussit
                        20,//no grussit
                        40,//no grussit
                        20,//no grussit
                        FrameMetalSheet.HorizontalSupportsCount + FrameMetalSheet.IntermediateTraysCount != 0,
                        0,//no grussit
                        0,//no grussit
                        0,//no grussit
                        0,//no grussit
                        false,//no grussit
                        false);//no grussit

                    // FrameHeight stays 0, so later calls take this branch again instead of the
                    // fit check.
                    FrameHeight = 0;
                    FrameWidth = (int)DimensionsDakar.FrameWidth;
                    FrameShift = (int)DimensionsDakar.shift;
                }

            } else //frame height != da 0
              if (FrameHeight < HeightFin || FrameWidth < WidthFin + Math.Abs(FrameShift))
                return false;



            // A fresh array is allocated, so earlier tube objects and their Closed flags are
            // dropped from Tubes.
            Tubes = new SingleTubeDAKAR[TubesNumber, RowsNumber];

            if (includeFrame) {
                // Centres the fin in the frame and then applies the shift, e.g. width 300, fin
                // 100, shift 10 gives an x offset of 110.
                FrameX = (FrameWidth - WidthFin) / 2 + FrameShift;
                FrameY = (FrameHeight - HeightFin) / 2;
            }


            // Moving the first-tube origin by the frame offset places every later coordinate in
            // frame space.
            HalfDeltaX += FrameX;
            TubeYfinitura += FrameY;

            for (int Row = 0; Row < RowsNumber; Row++) {
                if (Row == 0) {
                    CalculatedX = HalfDeltaX;
                    for (int Tube = 0; Tube < TubesNumber; Tube++) {
                        // Staggered with HighRow false: the first row starts half a pitch higher.
                        // With pitch 25 and no frame, its Y values are 18.75, 43.75, and so on,
                        // and the second row's are 6.25, 31.25, and so on.
                        if (!HighRow && !geometry.IsLinear) {
                            if (Tube == 0) {
                                CalculatedY = TubeYfinitura + HalfDeltaY;
                            } else {
                                CalculatedY += deltaTubesY;
                            }
                        } else {
                            if (Tube == 0) {
                                CalculatedY = TubeYfinitura;
                            } else {
                                CalculatedY += deltaTubesY;
                            }
                        }
                        Tubes[Tube, Row] = new SingleTubeDAKAR(CalculatedX, CalculatedY, Tube + 1, Row + 1, closedTubesDefault);
                    }
                } else {
                    // Each later row sits one row pitch to the right of the one before.
                    CalculatedX += deltaRowX;
                    if (geometry.IsLinear) {
                        // if the heatExc is linear each tube in a row has the same y coordinate of the tube in the precedent row
                        for (int Tube = 0; Tube < TubesNumber; Tube++)
                            Tubes[Tube, Row] = new SingleTubeDAKAR(CalculatedX, Tubes[Tube, Row - 1].Y, Tube + 1, Row + 1, closedTubesDefault);
                    } else if (Row == 1) {
                        // el tube in the second row has a different y coordinate than the tube in the first row

                        for (int Tube = 0; Tube < TubesNumber; Tube++) {
                            // The second row takes the opposite offset to the first, which
                            // produces the staggered pattern.
                            if (HighRow) {
                                if (Tube == 0) {
                                    CalculatedY = TubeYfinitura + HalfDeltaY;
                                } else {
                                    CalculatedY += deltaTubesY;
                                }
                            } else {
                                if (Tube == 0) {
                                    CalculatedY = TubeYfinitura;
                                } else {
                                    CalculatedY += deltaTubesY;
                                }
                            }
                            Tubes[Tube, Row] = new SingleTubeDAKAR(CalculatedX, CalculatedY, Tube + 1, Row + 1, closedTubesDefault);
                        }
                    } else {
                        // the tube in any other row has ht same y coordinate of the tube in the previous previous row
                        // ex: the third tube in the fifth row is on the same y of the third tube in the third row.                         
                        for (int Tube = 0; Tube < TubesNumber; Tube++)
                            Tubes[Tube, Row] = new SingleTubeDAKAR(CalculatedX, Tubes[Tube, Row - 2].Y, Tube + 1, Row + 1, closedTubesDefault);
                    }
                }
            }

            // Must follow tube placement, because the closing limits are read from the Y values of
            // the first two rows.
            SetClosedTubesInRows(geometry);

            // Corners use the frame offset only, without the tube margins added above.
            OrigineFin = new DakarPoint(FrameX, FrameY);
            FinPoint1 = new DakarPoint(FrameX, FrameY + HeightFin);
            FinPoint2 = new DakarPoint(FrameX + WidthFin, FrameY + HeightFin);
            FinPoint3 = new DakarPoint(FrameX + WidthFin, FrameY);
            FinPoints = new DakarPoint[4];
            FinPoints[0] = new DakarPoint(OrigineFin.X, OrigineFin.Y);
            FinPoints[1] = new DakarPoint(FinPoint1.X, FinPoint1.Y);
            FinPoints[2] = new DakarPoint(FinPoint2.X, FinPoint2.Y);
            FinPoints[3] = new DakarPoint(FinPoint3.X, FinPoint3.Y);

            // Rebuilds the flat list so that it refers to the new tube objects.
            TubesList = Tubes.Cast<SingleTubeDAKAR>().ToList();
            TubesListClosed = TubesList.FindAll(T => T.Closed);
            return true;
        }

        /// <summary>
        /// Sets the value of TubesExcludedNotNurished (the number of tubes in the D&S not Nourished) based on the TubesNotNurished number passed as arg
        /// </summary>
        private void SetTubesExcludedNotNurished(Geometry geometry) {
            // Reset first, so an early return leaves 0 rather than a stale count.
            TubesExcludedNotNurished = 0;

            // NotNourishedUntilRowsNumber is not part of this test, so it alone excludes nothing.
            if ((NotNourishedBottomRowsNumber == 0) && (NotNourishedTopRowsNumber == 0) && (NotNourishedMiddleRowsNumber == 0) || geometry is null)
                return;

            // In line or with one row, each excluded level spans every row, e.g. 4 rows with 1 top
            // and 2 bottom levels excludes 12 tubes. The middle band is not counted here.
            if (geometry.IsLinear || RowsNumber == 1) {
                TubesExcludedNotNurished = RowsNumber * (NotNourishedTopRowsNumber + NotNourishedBottomRowsNumber);
                return;
            }

            // With an even row count, every half-pitch level holds half the rows. For 4 rows with
            // top 1 and bottom 1 this gives 4; adding Until 2 gives 4*(1+1+3)/2 = 10.
            if (RowsNumber % 2 == 0) {
                if (NotNourishedUntilRowsNumber > 0) {
                    TubesExcludedNotNurished = (RowsNumber * (NotNourishedTopRowsNumber + NotNourishedBottomRowsNumber +
                                                              (NotNourishedUntilRowsNumber + 1))) / 2;
                }
                else TubesExcludedNotNurished = ((RowsNumber * (NotNourishedTopRowsNumber + NotNourishedBottomRowsNumber)) / 2);
                return;
            }

            //i tubi FINALI fanno numero DISPARI, i tubi "ALTI" e "BASSI" sono presi separatamente
            bool HighTubeOrLowTubeIsNext = !HighRow;

            // With an odd row count, levels alternate between RowsNumber/2 and RowsNumber/2 + 1
            // tubes, e.g. 2 and 3 for 5 rows.
            int HighTubeOrLowTube = RowsNumber / 2;
            int HighTubeOrLowTube1 = HighTubeOrLowTube + 1;

            // The top levels start from the low-Y side. With HighRow false the lowest level is
            // formed by the rows that are not lifted, which is the smaller group. For 5 rows and 2
            // top levels: 2 + 3 = 5.
            if (NotNourishedTopRowsNumber > 0) {
                for (int i = 0; i < NotNourishedTopRowsNumber; i++) {
                    // (HighTubeOrLowTubeIsNext) vuol dire che il prossimo tubo "n" preso (escleduto) è il tubo "n+1" ovvero quello LOW
                    TubesExcludedNotNurished += HighTubeOrLowTubeIsNext ? HighTubeOrLowTube : HighTubeOrLowTube1;
                    HighTubeOrLowTubeIsNext = !HighTubeOrLowTubeIsNext;
                }
            }

            // The bottom levels start from the high-Y side, so the starting size is the opposite
            // of the top one. For 5 rows and HighRow false, the first bottom level counts 3.
            HighTubeOrLowTubeIsNext = HighRow;
            if (NotNourishedBottomRowsNumber > 0) {
                for (int i = 0; i < NotNourishedBottomRowsNumber; i++) {
                    TubesExcludedNotNurished += HighTubeOrLowTubeIsNext ? HighTubeOrLowTube : HighTubeOrLowTube1;
                    HighTubeOrLowTubeIsNext = !HighTubeOrLowTubeIsNext;
                }
            }

            // The middle band counts Until + 1 levels, alternating sizes in the same way as the
            // top count.
            HighTubeOrLowTubeIsNext = !HighRow;
            if (NotNourishedUntilRowsNumber != 0) {
                for (int i = 0; i < NotNourishedUntilRowsNumber + 1; i++) {
                    TubesExcludedNotNurished += HighTubeOrLowTubeIsNext ? HighTubeOrLowTube : HighTubeOrLowTube1;
                    HighTubeOrLowTubeIsNext = !HighTubeOrLowTubeIsNext;
                }
            }
        }


        /// <summary>
        /// Marks tubes of the current grid as closed inside the not-nourished bands. Tubes are only
        /// ever set to closed here, never reopened.
        /// </summary>
        private void SetClosedTubesInRows(Geometry geometry) {
            if ((NotNourishedBottomRowsNumber == 0) && (NotNourishedTopRowsNumber == 0) && (NotNourishedMiddleRowsNumber == 0) || geometry is null || Tubes is null) {
                return;
            }

            if (geometry.IsLinear || RowsNumber == 1) {
                // In line, each level is one pitch apart. With first Y 12.5, pitch 25 and top 2,
                // MinY is 37.5, which closes the tubes at 12.5 and 37.5. A count of 0 puts the
                // limit one pitch outside the grid, so nothing is closed on that side.
                NotNourishedMinY = Tubes[0, 0].Y + (geometry.TubePitch * (NotNourishedTopRowsNumber - 1));
                NotNourishedMaxY = Tubes[TubesNumber - 1, 0].Y - (geometry.TubePitch * (NotNourishedBottomRowsNumber - 1));
            } else {
                // Staggered levels are half a pitch apart across the first two rows. With Y 6.25
                // and 18.75, pitch 25 and top 3, MinY is 31.25, which closes three levels.
                NotNourishedMinY = Math.Min(Tubes[0, 0].Y, Tubes[0, 1].Y) + ((geometry.TubePitch / 2) * (NotNourishedTopRowsNumber - 1));
                NotNourishedMaxY = Math.Max(Tubes[TubesNumber - 1, 0].Y, Tubes[TubesNumber - 1, 1].Y) - ((geometry.TubePitch / 2) * (NotNourishedBottomRowsNumber - 1));
            }

            foreach (SingleTubeDAKAR tube in Tubes) {
                if (tube.Y <= NotNourishedMinY || tube.Y >= NotNourishedMaxY)
                    if (!tube.IsAllocated)
                        tube.Closed = true;

                // The middle band covers tube positions from Middle to Middle + Until/2, and these
                // tubes are closed even when they are allocated.
                if (NotNourishedMiddleRowsNumber != 0) {
                    if (tube.TubePosition >= NotNourishedMiddleRowsNumber && tube.TubePosition <= (NotNourishedMiddleRowsNumber + (NotNourishedUntilRowsNumber / 2))) {
                        // When Until is even, the last position of the band is closed only at or
                        // below the lower of its two Y values in the first two rows, so half of
                        // that position stays open. Math.Min(1, RowsNumber - 1) keeps the index
                        // valid for a single row.
                        if ((NotNourishedUntilRowsNumber + 1) % 2 != 0) {
                            if (tube.Y <= Math.Min(Tubes[NotNourishedMiddleRowsNumber + NotNourishedUntilRowsNumber / 2 - 1, 0].Y, Tubes[NotNourishedMiddleRowsNumber + (NotNourishedUntilRowsNumber / 2) - 1, Math.Min(1, RowsNumber - 1)].Y))
                                tube.Closed = true;
                        } else {
                            tube.Closed = true; // in questo caso non è necessario il doppio check if ( Math.Abs(NotNourishedMiddleRowsNumber - NotNourishedUntilRowsNumber) == 1 || NotNourishedMiddleRowsNumber == NotNourishedUntilRowsNumber)
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Computes frame depth figures from the header and clearance dimensions. The full result
        /// is (FrameDepthW, OriginalShift, maxInterAxis, counterFolderLength), read by position.
        /// The getMinimum result is (folderLength, minInterAxis, minShift, halfExtraDepth).
        /// </summary>
        static (double FrameWidth, double FrameHeighth, double shift, double counterFolderDepth) DakarGetFrameDepth(//TH: returns minimum Heigth and length defined by external user to put in victory
                                                                                                                   bool getMinimum,
                                                                                                                   int rowsCount,
                                                                                                                   double rowPitch,
                                                                                                                   int tubesPerRowCount,
                                                                                                                   int circuitsNumber,
                                                                                                                   double inletHeadDistrOD,
                                                                                                                   double outletHeaderOD,
                                                                                                                   int interlacedCircuitsCount,
                                                                                                                   double frameThickness,
                                                                                                                   bool isVerticalAirFlow,
                                                                                                                   double counterFolderLength,
                                                                                                                   double dropEliminatorExtraDepth,
                                                                                                                   double patelettasLength,
                                                                                                                   double expansionToolDiam,
                                                                                                                   double riveredDiam,
                                                                                                                   bool hasHorizontalSupports,
                                                                                                                   double distributorsOd,//th Distr and capillars diam added, no gussitt
                                                                                                                   double capillarsOd,
                                                                                                                   int numFedLines,
                                                                                                                   int counterDistributor,
                                                                                                                   bool isWelded,
                                                                                                                   bool hasHighEffCircuitation) {
            // Each value below takes the largest of several clearances, so adding a feature can
            // only keep the depth the same or make it deeper.
            double FrameDepthW, maxInterAxis, maxProcessAxis, OriginalShift, folderLength;

            // With counter distributors, the depth is built from the distributor and header
            // diameters only. The minimum request then returns all zeros.
            if (counterDistributor > 0) {
                // Capillary diameters up to 5 take the smaller clearance.
                double clearance = capillarsOd <= 5 ? 30 : 35;

                FrameDepthW = distributorsOd + clearance + 40 + outletHeaderOD + 20;
                OriginalShift = ((outletHeaderOD + distributorsOd + clearance + 40) / 2);
                maxInterAxis = 0;
                folderLength = counterFolderLength;

                if (getMinimum)
                    return (0, 0, 0, 0);

                return (FrameDepthW, OriginalShift, maxInterAxis, folderLength);
            }

            // Each step keeps the larger of the previous width and a new requirement. The barrette
            // variants use the support-aware width only when horizontal supports exist.
            double riveredRadius = riveredDiam / 2,
                rowsAxis = rowPitch * rowsCount,
                expDia = expansionToolDiam - rowPitch > 0 ? rowsAxis + (expansionToolDiam - rowPitch) + 4 + (2 * frameThickness) : rowsAxis + 3 + (2 * frameThickness),
                flangiaDist = isWelded ? Math.Max(expDia, rowsAxis + (2 * (58 - (rowPitch / 2)))) : expDia,
                paterale = Math.Max(flangiaDist, (2 * ((riveredRadius) + (patelettasLength / 2) + 2)) + rowsAxis),
                barrette = hasHorizontalSupports ? paterale : flangiaDist,
                counterFolder = flangiaDist + (2 * counterFolderLength),
                paterales = Math.Max(counterFolder, (2 * counterFolderLength) + paterale),
                barrettes = hasHorizontalSupports ? paterales : counterFolder;

            (var frameWLength, double OSHIFT, _) =
                DakarGetXInteraxis(false, rowsCount, rowPitch, tubesPerRowCount, circuitsNumber, inletHeadDistrOD, outletHeaderOD, interlacedCircuitsCount, isVerticalAirFlow, hasHighEffCircuitation, numFedLines);

            (var frameWMinimumLength, var OSHIFTMIN, _) =
                DakarGetXInteraxis(true, rowsCount, rowPitch, tubesPerRowCount, circuitsNumber, inletHeadDistrOD, outletHeaderOD, interlacedCircuitsCount, isVerticalAirFlow, hasHighEffCircuitation, numFedLines);

            // The minimum and full header spacings both feed the depth, so both DakarGetXInteraxis
            // calls are needed.
            double proceMinLow;
            // With several interlaced circuits, DakarGetXInteraxis returns -1, so the else branch
            // sizes the depth from the header diameters times the circuit count.
            if ((interlacedCircuitsCount == 1) && (frameWMinimumLength != 0)) {
                maxProcessAxis = Math.Max(frameWMinimumLength + (0.5 * (inletHeadDistrOD + outletHeaderOD)) + 20, rowsCount * rowPitch);
                proceMinLow = frameWLength != 0 ? Math.Max(frameWLength + (0.5 * (inletHeadDistrOD + outletHeaderOD)) + 20, rowsCount * rowPitch) : maxProcessAxis;

            } else maxProcessAxis = proceMinLow = Math.Max((inletHeadDistrOD + outletHeaderOD) * interlacedCircuitsCount + 2 * (interlacedCircuitsCount - 1) * 15 + 40, rowsCount * rowPitch);

            // Both depths are passed through Utils.RoundToMultiple with step 5 after the drop
            // eliminator depth is added.
            FrameDepthW = Utils.RoundToMultiple(Math.Max(barrettes, maxProcessAxis) + dropEliminatorExtraDepth, 5);
            folderLength = Utils.RoundToMultiple(Math.Max(barrette, proceMinLow) + dropEliminatorExtraDepth, 5);
            OriginalShift = frameWMinimumLength;
            maxInterAxis = OSHIFTMIN;

            double minInterAxis, minShift;
            // The minimum spacing is used when the rounded folder length already covers
            // maxProcessAxis. Otherwise the full spacing is used.
            if (folderLength >= maxProcessAxis) {
                minInterAxis = frameWMinimumLength;
                minShift = OSHIFTMIN;
            } else {
                minInterAxis = frameWLength;
                minShift = OSHIFT;
            }

            // Extra depth beyond the flange distance is split evenly over both sides and rounded
            // to whole units. It is never negative.
            double extraDepth = Math.Max(0, folderLength - flangiaDist);
            double halfExtraDepth = Math.Round(extraDepth / 2, 0);

            if (getMinimum)
                return (folderLength, minInterAxis, minShift, halfExtraDepth);

            return (FrameDepthW, OriginalShift, maxInterAxis, counterFolderLength);
        }

        /// <summary>
        /// Chooses header spacing as (x, y, x): x is a horizontal distance, and y is a level offset
        /// in multiples of half a tube pitch, or -1 or 0 when the minimum header distance itself is
        /// used. getMinimum selects the smaller acceptable level.
        /// </summary>
        static (double xInteraxis, double yInteraxis, double tempMaxInterAxis) DakarGetXInteraxis(//TH: modified release 5.0
                                                                                              bool getMinimum,
                                                                                              int rowsCount,
                                                                                              double rowsPitch,
                                                                                              int tubesPerRowCount,
                                                                                              int circuitsCount,
                                                                                              double inletHeaderOuterDiameter,
                                                                                              double outletHeaderOuterDiameter,
                                                                                              int interlacedCircuitsCount = 1,
                                                                                              bool isVerticalAirFlow = false,
                                                                                              bool isHighEfficiencyCircuitation = false,
                                                                                              int fedLinesCount = 0) {
            double headersLine;

            // Minimum centre distance between headers: mean diameter plus MIN_HEADERS_DISTANCE.
            // For diameters 28 and 22 this is 35.
            double distrInterasseMinimo = 0.5 * (inletHeaderOuterDiameter + outletHeaderOuterDiameter) + MIN_HEADERS_DISTANCE;
            double maxRipDiam = Math.Max(inletHeaderOuterDiameter, outletHeaderOuterDiameter);

            double tempMaxInterAxis = rowsPitch * rowsCount;//temporaneo    

            // Without a user value, fed lines are circuits per tube row rounded up, e.g. 12
            // circuits with 10 tubes gives 2.
            double fedLines = fedLinesCount == 0 ? (int)Math.Ceiling((double)circuitsCount / tubesPerRowCount) : fedLinesCount;//fedLinesCount definita da utente, altrimenti di default

            if (interlacedCircuitsCount > 1) // (calcoloA ZERO) in to cambia solo l'ultimo valore
                return (-1, 0, -1);

            // A single circuit spans all rows when the row count is even or the air flow is
            // vertical, otherwise one row fewer. With pitch 25, both 4 and 5 rows give 75.
            if (circuitsCount == 1) {
                if (rowsCount == 1)                                         //circuito unico singola fila
                    return (0, 1, 0);

                double dyn1 = 0;
                if (isVerticalAirFlow || rowsCount % 2 == 0)                //circuito unico fila doppia o aria verticale
                    dyn1 = (rowsCount - 1) * rowsPitch;
                else                                                        //circuito unico fila multipla dispari
                    dyn1 = (rowsCount - 2) * rowsPitch;

                return (dyn1, 1, dyn1);

            }

            if (isVerticalAirFlow || isHighEfficiencyCircuitation) {
                double dyn2 = 0;

                //added this if, previously was assumed that distrInterasseMinimo > maxRipDiam but it is not always true
                if ((rowsCount - 1) * rowsPitch >= maxRipDiam + MIN_HEADERS_DISTANCE) {
                    dyn2 = (rowsCount - 1) * rowsPitch;

                    return (dyn2, 1, dyn2);
                }

                dyn2 = maxRipDiam + MIN_HEADERS_DISTANCE;

                return (dyn2, 0, dyn2);
            }

            List<(double xInterasse, double yInterasse)> listInterasseFileRiduzione = new List<(double xInterasse, double yInterasse)>();

            // Candidates drop one row at a time, with x = remaining rows * pitch and y = half of
            // (dropped rows + 1). The loop stops below the minimum distance or above level 3. For
            // 6 rows, pitch 25 and minimum 35 the candidates are (125, 1), (100, 1.5), (75, 2) and
            // (50, 2.5).
            for (int index = 1; index < rowsCount; index++) {
                if (!((rowsCount - index) * rowsPitch >= distrInterasseMinimo) || !(0.5 * (index + 1) <= 3))
                    break;

                listInterasseFileRiduzione.Add(((rowsCount - index) * rowsPitch, 0.5 * (index + 1)));
            }

            // If the last level is below 3, the minimum distance is appended as a fallback, e.g.
            // (35, -1).
            if (listInterasseFileRiduzione.Count != 0 && listInterasseFileRiduzione.Last().yInterasse < 3)
                listInterasseFileRiduzione.Add((distrInterasseMinimo, (rowsCount > 1 ? -1 : 0)));

            double minHeadersLine; double maxHeadersLine;

            // More fed lines raise the lowest accepted level, while the highest stays 3.
            if (fedLines == 1) {
                minHeadersLine = 1.5; maxHeadersLine = 3;
            } else if (fedLines == 2 || fedLines == 3) {
                minHeadersLine = 2; maxHeadersLine = 3;
            } else {
                minHeadersLine = 2.5; maxHeadersLine = 3;
            }

            // Find returns (0, 0) when no candidate has the exact level, and the last candidate is
            // then used. In the 6-row example the minimum request gives x 100, and the full
            // request gives the fallback 35.
            if (listInterasseFileRiduzione.Count != 0) {
                headersLine = getMinimum ? minHeadersLine : maxHeadersLine;

                (double xInteraxis, double yInterasse) = listInterasseFileRiduzione.Find(v => v.yInterasse == headersLine);

                if (xInteraxis == 0 && yInterasse == 0)
                    (xInteraxis, yInterasse) = listInterasseFileRiduzione.Last();

                return (xInteraxis, yInterasse, xInteraxis);

            } else return (distrInterasseMinimo, tempMaxInterAxis - distrInterasseMinimo, distrInterasseMinimo);
        }
    }
}
