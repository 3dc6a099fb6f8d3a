/*
 * Builds lists of tube circuits over a coil's tube grid. HePrimarySettings.Tubes is indexed [tube,
 * row], and each tube's 1-based TubePosition and RowPosition are turned into those 0-based
 * indexes. Each entry point clears IsAllocated on every tube and picks the circuit type with fewer
 * tubes per circuit, or type 1 when type 2 is zero, for its first filler call. In the third-row
 * path, SetCurrentTypeOfCircuitsThirdRow calls SetCircuitThirdRow once per circuit.
 * SetNextStartThirdRow places each circuit's first tube, and FiveCandidatesThirdRow, checked by
 * RemainigTubesThirdRow, places the rest. All of them share the tubes' IsAllocated flags and
 * Diagonal lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Circuit solver for He/Air coils
    /// </summary>
    public partial class BaseCircuitSolver
    {
        /// <summary>
        /// Horizzonal circuits generation for He arrangement (ex TDAKAR25 He)
        /// </summary>
        /// <returns></returns>
        public List<SingleCircuitDAKAR> CircuitsAutoGenOrizzontalHe()
        {
            List<SingleCircuitDAKAR> circs = new List<SingleCircuitDAKAR>();
            int rowPosPrec = -1;
            int tubePosPrec = -1;
            int rowInitial = 0;
            int tubeInitial = -1;
            bool SecondRowInversion = false;
            var check = false;
            // The allocation flags are cleared before the start tube is read, so an earlier run
            // does not affect it. Tubes are ordered by Y, then X.
            foreach (var td in HePrimarySettings.Tubes)
            {
                td.IsAllocated = false;
            }
            // Every tube is free at this point, so the start is the tube with the lowest Y, ties
            // going to the lowest X; an empty tube list makes the [0] index throw.
            var tubeStart = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated).OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
            rowInitial = tubeStart[0].RowPosition - 1;
            tubeInitial = tubeStart[0].TubePosition - 1;
            LastCircuitsToBeDeleted = 0;

            var rowInc = 1;
            var tubeInc = 1;
            var sectorCircuitsAlreadyDone = 0;

            int diagonalsNumber;

            // Integer division keeps the count whole. For TubesNumber 10 and RowsNumber 4 this
            // gives 11 diagonals with HighRow and 12 without; for RowsNumber 5 it gives 10 + 2 =
            // 12.
            if (RowsNumber % 2 == 0)
            {
                if (HighRow)
                {
                    diagonalsNumber = TubesNumber + RowsNumber / 2 - 1;
                }
                else
                {
                    diagonalsNumber = TubesNumber + RowsNumber / 2;
                }
            }
            else
            {
                diagonalsNumber = TubesNumber + RowsNumber / 2;
            }


            // Diagonal is set back to null on every tube so the init loop below can tell which
            // tubes are not yet on any diagonal.
            Diagonals = new List<SingleTubeDAKAR>[diagonalsNumber];
            foreach (var td in HePrimarySettings.TubesList)
            {
                td.IsAllocated = false;
                td.Diagonal = null;
            }
            var halfTubePitch = Geometry.TubePitch / 2;

            // Init diagonals 
            for (int i = 0; i < diagonalsNumber; i++)
            {
                var diagList = new List<SingleTubeDAKAR>();
                // Each diagonal starts at the unassigned tube with the lowest Y, ties going to the
                // highest X. If every tube is already assigned before diagonalsNumber lists are
                // built, the [0] index throws.
                var tdTemp = HePrimarySettings.TubesList.FindAll(td => td.Diagonal == null).OrderBy(td => td.Y).ThenByDescending(td => td.X).ToList()[0];
                tdTemp.Diagonal = diagList;
                while (tdTemp != null)
                {
                    diagList.Add(tdTemp);
                    // The next tube on a diagonal is the one exactly half a tube pitch further in
                    // Y and one row pitch further in X. The Find matches coordinates by equality,
                    // and a null result ends the diagonal.
                    tdTemp = HePrimarySettings.TubesList.Find(td => td.Y == tdTemp.Y + halfTubePitch && td.X == tdTemp.X + Geometry.RowPitch);
                    if (tdTemp == null)
                    {
                        break;
                    }
                    else
                    {
                        tdTemp.Diagonal = diagList;
                    }
                }
                // The tube list, not a copy, is stored, so Diagonals[i] and each member tube's
                // Diagonal refer to the same list.
                Diagonals[i] = diagList;

            }


            DynamicTypeSelection = false;

            int currentNumberTubesCircuit = 0;
            int CurrentTypeCircuit = 0;


            // The type with fewer tubes per circuit goes first. For example, with
            // TubesCircuitsType1 6 and TubesCircuitsType2 4, the 4-tube type is built first. If
            // type 2 is zero, type 1 is always used.
            if (TubesCircuitsType1 < TubesCircuitsType2 || TubesCircuitsType2 == 0)
            {

                currentNumberTubesCircuit = TubesCircuitsType1;
                CurrentTypeCircuit = CircuitsType1;

            }
            else
            {
                currentNumberTubesCircuit = TubesCircuitsType2;
                CurrentTypeCircuit = CircuitsType2;

            }
            // rowPosPrec, tubePosPrec, rowInitial, tubeInitial and sectorCircuitsAlreadyDone are
            // passed by ref, so the second pass continues from wherever the first pass left them.
            SetCurrentTypeOfCircuitsHorizzontalHe(currentNumberTubesCircuit, CurrentTypeCircuit, 0, ref rowPosPrec, ref tubePosPrec, ref rowInitial, ref tubeInitial, rowInc, tubeInc, circs, ref sectorCircuitsAlreadyDone, false, SecondRowInversion, check);

            
            // Switches to the type not used above: after a first pass on type 2, this selects type
            // 1, and the other way round.
            currentNumberTubesCircuit = currentNumberTubesCircuit == TubesCircuitsType1 ? TubesCircuitsType2 : TubesCircuitsType1;
            CurrentTypeCircuit = CurrentTypeCircuit == CircuitsType1 ? CircuitsType2 : CircuitsType1;

            // The second pass runs only when the other type asks for at least one circuit.
            if (CurrentTypeCircuit > 0)
            {
                SetCurrentTypeOfCircuitsHorizzontalHe(currentNumberTubesCircuit, CurrentTypeCircuit, 1, ref rowPosPrec, ref tubePosPrec, ref rowInitial, ref tubeInitial, rowInc, tubeInc, circs, ref sectorCircuitsAlreadyDone, true, SecondRowInversion, check);
            }
            return circs;
        }
        /// <summary>
        /// Horizzonal circuits generation for He arrangement (ex TDAKAR25 He con Terza Fila)
        /// </summary>
        /// <returns></returns>
        public List<SingleCircuitDAKAR> CircuitsAutoGenThirdRow(bool thirdRowActivated)
        {

            List<SingleCircuitDAKAR> circs = new List<SingleCircuitDAKAR>();
            int rowPosPrec = -1;
            int tubePosPrec = -1;
            int rowInitial = 0;
            int tubeInitial = -1;
            bool SecondRowInversion = false;
            var check = false;
            // Unlike the He path, the start tube is read before the flags are cleared below, so it
            // reflects whatever allocation was left from an earlier run.
            var tubeStart = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated).OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
            rowInitial = tubeStart[0].RowPosition - 1;
            tubeInitial = tubeStart[0].TubePosition - 1;
            LastCircuitsToBeDeleted = 0;
            var rowInc = 1;
            var tubeInc = 1;
            var sectorCircuitsAlreadyDone = 0;

            foreach (var td in HePrimarySettings.Tubes)
            {
                td.IsAllocated = false;
            }
            DynamicTypeSelection = false;

            int currentNumberTubesCircuit = 0;
            int CurrentTypeCircuit = 0;
            // The first series below fills indexes 0 to TubesNumber - 1, leaving one slot more
            // than the number of tube columns.
            Diagonals = new List<SingleTubeDAKAR>[TubesNumber + 1];

            if (RowsNumber % 2 == 0)
            {
                DakarStraitDiags();
            }
            var halfTubePitch = Geometry.TubePitch / 2;

            // Init diagonals Prima serie
            for (var i = 0; i < TubesNumber; i++)
            {
                var diagList = new List<SingleTubeDAKAR>();
                // Each first-series diagonal starts at row 0 of tube column i. It follows the same
                // half-pitch-in-Y, row-pitch-in-X step used in the He path.
                var tdTemp = HePrimarySettings.Tubes[i, 0];
                tdTemp.Diagonal = diagList;
                while (tdTemp != null)
                {
                    diagList.Add(tdTemp);
                    tdTemp = HePrimarySettings.TubesList.Find(td => td.Y == tdTemp.Y + halfTubePitch && td.X == tdTemp.X + Geometry.RowPitch);
                    if (tdTemp == null)
                    {
                        break;
                    }
                    else
                    {
                        tdTemp.Diagonal = diagList;
                    }
                }
                Diagonals[i] = diagList;

            }

            // 1) if HighRow = true, add the seconds diagonals for the circuits DX and SX (first and last) from  

            var startingRootSecondDiag = HighRow ? 2 : 1;
            // Second-series diagonals start at rows startingRootSecondDiag, startingRootSecondDiag
            // + step, and so on. For RowsNumber 6 on a non-linear geometry this gives rows 1, 3,
            // 5, or rows 2, 4 when HighRow is set.
            var step = Geometry.IsLinear ? 1 : 2;
            // Second diagonals init 'diagonals seconde file TDA' Array 

            for (var i = startingRootSecondDiag; i < RowsNumber; i += step)
            {
                var diagListSecRow = new List<SingleTubeDAKAR>();
                // A second-series diagonal starts at tube column 0 of row i and is not stored in
                // Diagonals. It is reached only through its tubes' Diagonal field, which replaces
                // any first-series link those tubes had.
                var tdTemp = HePrimarySettings.Tubes[0, i];
                tdTemp.Diagonal = diagListSecRow;
                while (tdTemp != null)
                {
                    diagListSecRow.Add(tdTemp);
                    tdTemp = HePrimarySettings.TubesList.Find(td => td.Y == tdTemp.Y + halfTubePitch && td.X == tdTemp.X + Geometry.RowPitch);
                    if (tdTemp == null)
                    {
                        break;
                    }
                    else
                    {
                        tdTemp.Diagonal = diagListSecRow;
                    }
                }
            }
            // Same smaller-type-first choice as in the He path.
            if (TubesCircuitsType1 < TubesCircuitsType2 || TubesCircuitsType2 == 0)
            {

                currentNumberTubesCircuit = TubesCircuitsType1;
                CurrentTypeCircuit = CircuitsType1;

            }
            else
            {
                currentNumberTubesCircuit = TubesCircuitsType2;
                CurrentTypeCircuit = CircuitsType2;

            }
            // The first type is laid out by the third-row filler in this file. The other type,
            // below, goes through SetCurrentTypeOfCircuits, which also receives thirdRowActivated.
            SetCurrentTypeOfCircuitsThirdRow(currentNumberTubesCircuit, CurrentTypeCircuit, 0, ref rowPosPrec, ref tubePosPrec, ref rowInitial, ref tubeInitial, rowInc, tubeInc, circs, ref sectorCircuitsAlreadyDone, false, SecondRowInversion, check);
            currentNumberTubesCircuit = currentNumberTubesCircuit == TubesCircuitsType1 ? TubesCircuitsType2 : TubesCircuitsType1;
            CurrentTypeCircuit = CurrentTypeCircuit == CircuitsType1 ? CircuitsType2 : CircuitsType1;
            if (CurrentTypeCircuit > 0)
            {
                SetCurrentTypeOfCircuits(currentNumberTubesCircuit, CurrentTypeCircuit, ref rowPosPrec, ref tubePosPrec, ref rowInitial, ref tubeInitial, rowInc, tubeInc, circs, ref sectorCircuitsAlreadyDone, true, SecondRowInversion, thirdRowActivated);
            }

            return circs;
        }
        /// <summary>
        /// Imposta la prossima candidata per il circuito alla terza fila
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="rowIncrPrinc"></param>
        /// <param name="rowIncLoc"></param>
        /// <param name="tubeInc"></param>
        /// <param name="rowPPrec"></param>
        /// <param name="tubePPrec"></param>
        /// <param name="rowP"></param>
        /// <param name="tubeP"></param>
        /// <param name="currentCircuitIndex"></param>
        /// <param name="currentNumberTubesCircuit"></param>
        /// <param name="skipWanderfulWall"></param>
        /// <param name="isInSectorDown"></param>
        /// <param name="isInSectorUp"></param>
        /// <param name="last"></param>
        private void SetNextThirdRow(SingleCircuitDAKAR sc, int rowIncrPrinc, ref int rowIncLoc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP, int currentCircuitIndex, int currentNumberTubesCircuit, bool skipWanderfulWall, bool isInSectorDown, bool isInSectorUp, bool last)
        {
            // For a linear geometry, rowP and tubeP are returned unchanged, so the caller
            // reports the circuit as not closed.
            if (!Geometry.IsLinear)
                FiveCandidatesThirdRow(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentNumberTubesCircuit, currentCircuitIndex);

            else
                return;
        }
        /// <summary>
        /// Determina i 5 possibili candidati per la successiva 
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="rowInc"></param>
        /// <param name="tubeInc"></param>
        /// <param name="rowPPrec"></param>
        /// <param name="tubePPrec"></param>
        /// <param name="rowP"></param>
        /// <param name="tubeP"></param>
        /// <param name="currentNumberTubesCircuit"></param>
        /// <param name="currentCircuitIndex"></param>
        private void FiveCandidatesThirdRow(SingleCircuitDAKAR sc, ref int rowInc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP, int currentNumberTubesCircuit, int currentCircuitIndex)
        {
            // tubiRimasti counts the tubes still to place after this step. With a 6-tube circuit
            // and 5 tubes placed it is 1, which marks the final tube.
            var placedTubes = sc.TubeSingleCircuit.Count();
            var tubiRimasti = currentNumberTubesCircuit - placedTubes;

            bool isLastTube = tubiRimasti == 1;
            // newTubingPosNoRef is replaced by the array that RemainigTubesThirdRow returns.
            // newTubingPos holds one row per candidate: [k, 0] is the tube index, [k, 1] is the
            // row index, and -1 in both marks a rejected candidate.
            int[] newTubingPosNoRef = new int[4]; //IDTube, NumberTubes, bestTubeP, bestRowP - bestTubeP and bestRowPos return by the function RemainigTubes
            int[,] newTubingPos = new int[5, 2];


            // candidate 1: top sx
            if ((rowPPrec + rowInc * 2) >= 0 && (rowPPrec + rowInc * 2) <= RowsNumber - 1 && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + rowInc * 2].IsAllocated)
            {

                // Candidate 1 keeps the previous tube column and moves two rows in the rowInc
                // direction. It is kept only if that row is inside the grid and the tube there is
                // free.
                newTubingPos[0, 0] = tubePPrec;
                newTubingPos[0, 1] = rowPPrec + rowInc * 2;
                // newTubingPos[1, 1] has not been filled yet and is still 0 here. The candidate is
                // taken at once, with rowInc reset to 1, when its tube column is the last one
                // (TubesNumber - 1) or when the first test holds.
                if (((newTubingPos[1, 1] >= (RowsNumber - 2)) && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2] != null && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2].IsAllocated == true) || newTubingPos[0, 0] == TubesNumber - 1)
                {
                    tubeP = newTubingPos[0, 0];
                    rowP = newTubingPos[0, 1];
                    rowInc = 1;
                    return;

                }
            }
            else
            {
                newTubingPos[0, 0] = newTubingPos[0, 1] = -1;
            }

            // candidate 2: left     
            if (rowPPrec - rowInc >= 0)
            {
                // Candidate 2 moves one row against rowInc. Its tube column comes from
                // GetNextTube, and tubeP is used as scratch space until a final choice is written.
                newTubingPos[1, 1] = rowPPrec - rowInc;
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if ((tubeP >= 0) && (tubeP < TubesNumber) && !HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1]].IsAllocated)
                {
                    newTubingPos[1, 0] = tubeP;
                    // Taken at once when the tube two rows further, in the same tube column,
                    // exists and is already allocated, and that row is below RowsNumber - 2.
                    if (newTubingPos[1, 1] < (RowsNumber - 2) && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2] != null && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2].IsAllocated == true)
                    {
                        tubeP = newTubingPos[1, 0];
                        rowP = newTubingPos[1, 1];
                        rowInc = 1;
                        return;

                    }
                }
                else
                {
                    newTubingPos[1, 0] = newTubingPos[1, 1] = -1;
                }
            }
            else
            {
                newTubingPos[1, 0] = newTubingPos[1, 1] = -1;
            }

            //candidate 3: 
            if ((rowPPrec + (rowInc)) <= RowsNumber - 1)
            {
                // Candidate 3 moves one row in the rowInc direction, again with the tube column
                // from GetNextTube.
                newTubingPos[2, 1] = rowPPrec + (rowInc);
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if ((tubeP >= 0) && (tubeP < TubesNumber) && !HePrimarySettings.Tubes[tubeP, newTubingPos[2, 1]].IsAllocated)
                {
                    newTubingPos[2, 0] = tubeP;
                    // The early-accept test reuses candidate 2's row index (newTubingPos[1, 1])
                    // together with this candidate's tube column.
                    if (newTubingPos[1, 1] < (RowsNumber - 2) && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2] != null && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2].IsAllocated == true)
                    {
                        tubeP = newTubingPos[2, 0];
                        rowP = newTubingPos[2, 1];
                        rowInc = 1;
                        return;

                    }
                }
                else
                {
                    newTubingPos[2, 0] = newTubingPos[2, 1] = -1;
                }
            }
            else
            {
                newTubingPos[2, 0] = newTubingPos[2, 1] = -1;
            }
            // nuova medalità


            //candidate 4: 
            if ((rowPPrec + (3 * rowInc)) <= RowsNumber - 1)
            {
                // Candidate 4 jumps three rows. Candidates 4 and 5 can be taken at once only for
                // the final tube; otherwise they wait for the checks below.
                newTubingPos[3, 1] = rowPPrec + (3 * rowInc);
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if ((tubeP >= 0) && (tubeP < TubesNumber) && !HePrimarySettings.Tubes[tubeP, newTubingPos[3, 1]].IsAllocated)
                {
                    newTubingPos[3, 0] = tubeP;
                    if (isLastTube)
                    {
                        if (newTubingPos[1, 1] < (RowsNumber - 2) && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2] != null && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2].IsAllocated == true)
                        {
                            tubeP = newTubingPos[3, 0];
                            rowP = newTubingPos[3, 1];
                            rowInc = 1;
                            return;

                        }
                    }         
                }
                else
                {
                    newTubingPos[3, 0] = newTubingPos[3, 1] = -1;

                }
            }
            else
            {
                newTubingPos[3, 0] = newTubingPos[3, 1] = -1;
            }
          
            // Candidate 5 jumps five rows and follows the same rules as candidate 4.
            if ((rowPPrec + (5 * rowInc)) <= RowsNumber - 1)
            {
                newTubingPos[4, 1] = rowPPrec + (5 * rowInc);
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if ((tubeP >= 0) && (tubeP < TubesNumber) && !HePrimarySettings.Tubes[tubeP, newTubingPos[4, 1]].IsAllocated)
                {                    
                    newTubingPos[4, 0] = tubeP;
                    if (isLastTube)
                    {
                        if (newTubingPos[1, 1] < (RowsNumber - 2) && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2] != null && HePrimarySettings.Tubes[tubeP, newTubingPos[1, 1] + 2].IsAllocated == true)
                        {
                            tubeP = newTubingPos[4, 0];
                            rowP = newTubingPos[4, 1];
                            rowInc = 1;
                            return;

                        }
                    }
                }
                else
                {
                    newTubingPos[4, 0] = newTubingPos[4, 1] = -1;

                }
            }
            else
            {
                newTubingPos[4, 0] = newTubingPos[4, 1] = -1;

            }

            // valuto i tubi rimanenti di ciascuna delle configurazioni
            var count = 0;
            // -1 in slot 2 means that no candidate has yet passed the RemainigTubesThirdRow check.
            newTubingPosNoRef[2] = -1;

            if (isLastTube)
            {
                // For the final tube, the candidates are set aside. The choice is the free tube
                // with RowPosition of at least RowsNumber - 1 (the last two rows, 1-based) and Y
                // no lower than the previous tube, lowest Y first, then highest X. An empty result
                // makes the [0] index throw.
                var tubePrec = HePrimarySettings.Tubes[tubePPrec, rowPPrec];
                var finalAreaTubes = HePrimarySettings.TubesList.FindAll(tds => !tds.IsAllocated && tds.Y >= tubePrec.Y && !(tds.RowPosition < RowsNumber - 1)).OrderBy(td => td.Y).ThenByDescending(td => td.X).ToList();
                tubeP = finalAreaTubes[0].TubePosition - 1;
                rowP = finalAreaTubes[0].RowPosition - 1;
                return;
            }

            // Candidates are tried in order 1 to 5 until one reports a forward path short enough
            // for the tubes still to place.
            while (newTubingPosNoRef[2] < 0 && count <= 4)
            {
                if ((newTubingPos[count, 0] >= 0) && (HePrimarySettings.Tubes[newTubingPos[count, 0], newTubingPos[count, 1]].IsAllocated == false))
                {
                    newTubingPosNoRef = RemainigTubesThirdRow(tubeInc, rowInc, newTubingPos[count, 0], newTubingPos[count, 1], tubiRimasti, count);
                    // Slot 0 records which candidate produced the accepted result.
                    newTubingPosNoRef[0] = count;
                }

                count++;
            }
            // A passing candidate sets tubeP and rowP from slots 2 and 3. rowInc becomes 1 when
            // WpType.XAir is 0 and -1 otherwise.
            if ((newTubingPosNoRef[2] >= 0))
            {
                // candidato tampone remainingTubes trovato
                tubeP = newTubingPosNoRef[2];
                rowP = newTubingPosNoRef[3];
                if (WpType.XAir == 0)
                    rowInc = 1;
                else
                    rowInc = -1;
                return;
            }
            // non sono rimasti candidati remainingTubes
            var tuboToSelect = new int[] { 0, 1, 3, 2, 4 };

            // With no candidate passing the remaining-tubes check, the first free candidate is
            // taken in the order 1, 2, 4, 3, 5, and the direction is reset to 1.
            rowInc = 1;
            for (var i = 0; i < 5; i++)
            {
                if ((newTubingPos[tuboToSelect[i], 0] >= 0) && (HePrimarySettings.Tubes[newTubingPos[tuboToSelect[i], 0], newTubingPos[tuboToSelect[i], 1]].IsAllocated == false))
                {
                    tubeP = newTubingPos[tuboToSelect[i], 0];
                    rowP = newTubingPos[tuboToSelect[i], 1];
                    return;
                }
            }

            // se non ho trovato nessun tubo disponibile accerto che le positions resistano la valore originari
            rowP = rowPPrec;
            // Restoring the previous position is how a dead end is reported. SetCircuitThirdRow
            // sees the unchanged position and throws CircuitNotClosedException.
            tubeP = tubePPrec;

        }
      
        /* valuta la tipologia del circuito corrente, restituisce le positions degli eventuali tubi rimanenti e del tubo dal quale è necessario
        aver inizio per completar ein 4 tubi*/
        public int[] RemainigTubesThirdRow(int tubeInc, int rowIncLoc, int tubePos, int rowPos, int tubiRimasti, int idCurrentCandidate)
        {
            // Result layout: [1] is the number of tubes the walk counted, [2] and [3] are the
            // candidate's tube and row when the walk fits in tubiRimasti (else [2] stays -1), and
            // [4] is the candidate id. [0] is left for the caller to fill.
            int[] newTubingPosNoRef = new int[5];
            newTubingPosNoRef[4] = idCurrentCandidate;
            newTubingPosNoRef[2] = -1;
            List<SingleTubeDAKAR> temp = new List<SingleTubeDAKAR>();
            SingleTubeDAKAR newTubeLast = new SingleTubeDAKAR();
            // The walk reads tubes but never changes IsAllocated, so it can be run once per
            // candidate without side effects.
            temp.Add(HePrimarySettings.Tubes[tubePos, rowPos]);
            newTubeLast = HePrimarySettings.Tubes[tubePos, rowPos];

            while (newTubeLast.RowPosition < RowsNumber - 1)
            {

                // Each step looks at free tubes at or beyond the current tube in both X and Y,
                // lowest Y first, then lowest X. An empty set ends the walk.
                var ntTemp = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && td != newTubeLast && td.X >= newTubeLast.X && td.Y >= newTubeLast.Y).OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
                if (ntTemp.Count > 0)
                {
                    // A tube is counted only when its row is not the one directly after the last
                    // counted tube's row. So a walk that moves one row at a time counts only its
                    // starting tube.
                    if (ntTemp[0].RowPosition != temp.Last().RowPosition + 1)
                    {
                        // A tube is skipped when the next one lies two rows further on and the
                        // tube's rounded Y differs from the last counted tube's rounded Y.
                        if ((ntTemp.Count > 1 && ntTemp[0].RowPosition == ntTemp[1].RowPosition - 2 && (int)Math.Round(ntTemp[0].Y) != (int)Math.Round(temp.Last().Y)))
                        {
                            //scarto il ntTemp[0]
                        }
                        else
                        {
                            temp.Add(ntTemp[0]);
                            newTubeLast = ntTemp[0];
                        }

                    }
                    // The walk advances to the nearest tube whether or not that tube was counted,
                    // so every iteration moves forward.
                    newTubeLast = ntTemp[0];
                    // The walk stops on reaching the last row (RowPosition equals RowsNumber), or
                    // the second-to-last row when the next tube lies higher in Y. The loop
                    // condition also stops it once the current tube reaches the last two rows.
                    if (ntTemp[0].RowPosition == RowsNumber || (ntTemp[0].RowPosition == RowsNumber - 1 && ntTemp.Count > 1 && ntTemp[1].Y > ntTemp[0].Y))
                    {
                        break;
                    }
                }
                else
                    break;
            }
            newTubingPosNoRef[1] = temp.Count;
            // A candidate passes when its walk count fits the tubes still to place. For example, 2
            // counted tubes with tubiRimasti 3 passes, and 4 would not.
            if (newTubingPosNoRef[1] <= tubiRimasti)
            {
                newTubingPosNoRef[2] = tubePos;
                newTubingPosNoRef[3] = rowPos;
            }
            return newTubingPosNoRef;
        }
        /// <summary>
        /// Configura i circuiti della tipolgia specificata in input e li inserisce nella lista "circs" 
        /// </summary>
        /// <param name="TubesCircuitTypeCurrent"></param>
        /// <param name="CircuitsTypeCurrent"></param>
        /// <param name="CircuitsTypeNext"></param>
        /// <param name="rowPosPrec"></param>
        /// <param name="tubePosPrec"></param>
        /// <param name="rowPos"></param>
        /// <param name="tubePos"></param>
        /// <param name="rowIncr"></param>
        /// <param name="tubeIncr"></param>
        /// <param name="circs"></param>
        /// <param name="sectorCircuitsAlreadyDone"></param>
        /// <param name="drawingCircuitInSector"></param>
        /// <param name="MirrorPrec"></param>
        /// <param name="check"></param>

        private void SetCurrentTypeOfCircuitsThirdRow(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, int CircuitsTypeNext, ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs, ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, bool MirrorPrec, bool check)
        {
            int circsCount = 0;
            // Circuits of this size made by an earlier call are added to the target, so the loop
            // target counts only new circuits.
            var CircuitsMode = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

            // CurrentCircuit is shared state. If it holds fewer tubes than TubesCircuitsType1,
            // every tube after its first is set free again; the first tube stays allocated.
            if (CurrentCircuit != null && CurrentCircuit.TubeSingleCircuit != null && CurrentCircuit.TubeSingleCircuit.Count < TubesCircuitsType1)
            {
                // delete a circuit if needed
                for (int i = 1; i < CurrentCircuit.TubeSingleCircuit.Count; i++)
                {
                    CurrentCircuit.TubeSingleCircuit[i].IsAllocated = false;
                }
            }

            // circsCount is recounted from circs on each pass, and each call below either adds one
            // circuit or throws.
            while (circsCount < (CircuitsTypeCurrent + CircuitsMode))
            {
                // per TDAKAR - [TDAKAR25c , TDAKAR27]
                circsCount = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

                // When building type 1, the method returns as soon as CircuitsType1 circuits of
                // that size exist. For example, with CircuitsType1 5 and no earlier circuits, five
                // circuits are added, then the sixth pass returns.
                if (TubesCircuitTypeCurrent == TubesCircuitsType1)
                {

                    if (circsCount == CircuitsType1)
                        return;
                }
                else if (CircuitsType2 > 0)
                {
                    // For the other size, the loop stops at CircuitsType2 circuits, but only when
                    // CircuitsType2 is positive.
                    if (circsCount == CircuitsType2)
                        break;
                }

                // Every new circuit goes into circs, so the recount on the next pass sees it.
                SetCircuitThirdRow(TubesCircuitTypeCurrent, CircuitsTypeCurrent, CircuitsTypeNext, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos, rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector, MirrorPrec);
            }
        }
        /// <summary>
        /// Configura il singolo circuito
        /// </summary>
        /// <param name="TubesCircuitTypeCurrent"></param>
        /// <param name="CircuitsTypeCurrent"></param>
        /// <param name="CircuitsTypeNext"></param>
        /// <param name="rowPosPrec"></param>
        /// <param name="tubePosPrec"></param>
        /// <param name="rowPos"></param>
        /// <param name="tubePos"></param>
        /// <param name="rowIncr"></param>
        /// <param name="tubeIncr"></param>
        /// <param name="circs"></param>
        /// <param name="sectorCircuitsAlreadyDone"></param>
        /// <param name="drawingCircuitInSector"></param>
        /// <param name="MirrorPrec"></param>
        private void SetCircuitThirdRow(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, int CircuitsTypeNext, ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs, ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, bool MirrorPrec)
        {
            // rowIncTemp is passed by ref, so a direction change made by FiveCandidatesThirdRow
            // carries over to the next tube of this circuit. rowIncr itself stays the same for the
            // next circuit.
            var rowIncTemp = rowIncr; //variazione --> Riga precedente
            var CurrentCircuitTemp = new SingleCircuitDAKAR() { TubeSingleCircuit = new List<SingleTubeDAKAR>() };
            if (circs.Count > 0)
            {
                //ultimo circuito
                var last = circs.Count - 1;
                // Once any circuit exists, the start comes from SetNextStartThirdRow. That method
                // picks among the free tubes in the first three rows.
                SetNextStartThirdRow(circs[last].TubeSingleCircuit[0], rowIncr, tubeIncr, ref rowPos, ref tubePos, TubesCircuitTypeCurrent);
            }
            else
            {
                // al primo giro le position le estraggo dal primo tubo libero
                var firstFreeTube = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated).OrderBy(td => td.Y).ThenBy(td => td.X).ToList()[0];
                // On the first circuit, the start is the free tube with the lowest Y, then the
                // lowest X.
                tubePos = firstFreeTube.TubePosition - 1;
                rowPos = firstFreeTube.RowPosition - 1;
            }

            // imposto il tubo e lo aggiungo al circuito corrente(CurrentCircuitTemp)
            HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
            CurrentCircuitTemp.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);

            // The start becomes the previous position that the first candidate search begins from.
            rowPosPrec = rowPos;
            tubePosPrec = tubePos;

            // A circuit of N tubes needs N - 1 further steps after its start tube; for example, a
            // 6-tube circuit needs 5.
            for (var i = 0; i < (TubesCircuitTypeCurrent - 1); i++)
            {
                // calcolo il tubo successivo e lo aggiungo al circuito corrente(currentCircuit)
                CurrentCircuitTemp.Algorithm = "THIRD_ROW";
                // On return, rowPos and tubePos hold either the chosen tube or, at a dead end, the
                // unchanged previous position.
                SetNextThirdRow(CurrentCircuitTemp, rowIncr, ref rowIncTemp, tubeIncr, rowPosPrec, tubePosPrec, ref rowPos, ref tubePos, circs.Count, TubesCircuitTypeCurrent, true, CurrentCircuitTemp.IsInSectorDown, CurrentCircuitTemp.IsInSectorUp, false);
                // An unchanged position means no next tube was found, as in SetCircuit.
                if (rowPosPrec == rowPos && tubePosPrec == tubePos)
                    throw new CircuitNotClosedException();
                CurrentCircuitTemp.AlgorithmEnum = CircuitGenType.THIRD_ROW;
                // Each tube is marked allocated before the next search, so later candidates and
                // remaining-tube walks skip it.
                HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
                CurrentCircuitTemp.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);

                rowPosPrec = rowPos;
                tubePosPrec = tubePos;
            }

            // A circuit is added only when it is complete. If the exception is thrown, the tubes
            // already allocated stay allocated and the partial circuit is dropped.
            circs.Add(CurrentCircuitTemp);

        }
        /// <summary>
        /// Aggiorna i riferimenti per iniziare la circuitazione su una nuova tubazione senza ripetere una condizione su BordoSx/BordoDx (skipWanderFul)
        /// </summary>
        /// <param name="previousStart"></param>
        /// <param name="rowIncr"></param>
        /// <param name="tubeIncr"></param>
        /// <param name="rowP"></param>
        /// <param name="tubeP"></param>
        /// <param name="numTubesForCircuits"></param>
        private void SetNextStartThirdRow(SingleTubeDAKAR previousStart, int rowIncr, int tubeIncr, ref int rowP, ref int tubeP, int numTubesForCircuits)
        {
            // Slot 2 starts at -1, the same "nothing passed" marker that RemainigTubesThirdRow
            // uses.
            var newTubingPosNoRef = new int[4] { 0, 0, -1, 0 }; //IDTube, NumberTubes, bestTubeP, bestRowP - bestTubeP and bestRowPos return by the function RemainigTubes
            var vect = new int[3, 2];
            var trovato = false;

            // Only free tubes with RowPosition up to 3 can start a circuit; nt[0] is the lowest in
            // Y. An empty list makes the [0] index throw.
            var nt = HePrimarySettings.TubesList.FindAll(tds => !tds.IsAllocated && !(tds.RowPosition > 3)).OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
            vect[0, 0] = nt[0].TubePosition - 1;
            vect[0, 1] = nt[0].RowPosition - 1;
            // When a second free tube shares the lowest Y exactly, both are tried as starts.
            // Otherwise the single lowest tube is used directly.
            if (nt.Count > 1 && nt[1].Y == nt[0].Y)
            {
                vect[1, 0] = nt[1].TubePosition - 1;
                vect[1, 1] = nt[1].RowPosition - 1;
                trovato = false;
            }
            else
            {
                trovato = true;
            }

            if (trovato == false)
            {
                // The circuit size is passed as the remaining-tube limit. The first of the two
                // starts whose walk fits the size wins, and the loop stops once slot 2 is set.
                for (var i = 0; (i < 2 && newTubingPosNoRef[2] == -1); i++)
                {
                    newTubingPosNoRef = RemainigTubesThirdRow(tubeIncr, rowIncr, vect[i, 0], vect[i, 1], numTubesForCircuits, i);
                }

                // va sotto il muretto
                rowP = newTubingPosNoRef[2] >= 0 ? newTubingPosNoRef[3] : vect[0, 1];
                // If neither start passes, the lowest tube is used anyway. The chosen tube is
                // marked allocated by SetCircuitThirdRow, not here.
                tubeP = newTubingPosNoRef[2] >= 0 ? newTubingPosNoRef[2] : vect[0, 0];

            }
            else
            {
                rowP = vect[0, 1];
                tubeP = vect[0, 0];
            }
        }

        #region ZELLER ALGO
        /// <summary>
        /// Picks a start from tubes that are neither allocated nor Closed, clears IsAllocated on
        /// every tube, and passes only the smaller circuit type to SetCurrentTypeOfCircuitsAlverio.
        /// No second type is passed afterwards.
        /// </summary>
        public List<SingleCircuitDAKAR> CircuitsAutoGenZeller()
        {
            List<SingleCircuitDAKAR> circs = new List<SingleCircuitDAKAR>();
            int rowPosPrec = -1;
            int tubePosPrec = -1;
            int rowInitial = 0;
            int tubeInitial = -1;

            // The start is read before the flags are cleared, so tubes allocated by an earlier run
            // are still excluded; Closed tubes are always excluded.
            var tubeStart = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && !td.Closed).OrderBy(td => td.Y).ThenBy(td => td.X).ToList()[0];
            rowInitial = tubeStart.RowPosition - 1;
            tubeInitial = tubeStart.TubePosition - 1;
            var rowInc = 1;
            var tubeInc = 1;

            foreach (var td in HePrimarySettings.Tubes)
            {
                td.IsAllocated = false;
            }
            int currentNumberTubesCircuit = 0;
            int CurrentTypeCircuit = 0;

            // Same smaller-type-first rule as the other entry points, or type 1 when type 2 is
            // zero.
            if (TubesCircuitsType1 < TubesCircuitsType2 || TubesCircuitsType2 == 0)
            {

                currentNumberTubesCircuit = TubesCircuitsType1;
                CurrentTypeCircuit = CircuitsType1;
            }
            else
            {
                currentNumberTubesCircuit = TubesCircuitsType2;
                CurrentTypeCircuit = CircuitsType2;
            }

            SetCurrentTypeOfCircuitsAlverio(currentNumberTubesCircuit, CurrentTypeCircuit, 0, ref rowPosPrec, ref tubePosPrec, ref rowInitial, ref tubeInitial, rowInc, tubeInc, circs);
            return circs;
        }
        #endregion
    }
}
