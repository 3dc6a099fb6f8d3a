/*
 * Builds the tube path of one circuit over a grid of tubes and rows.
 * SuperWonderfulDrawingHorizontalHe gathers free tubes from the shared Diagonals lists until it
 * has enough of them, reaching from rows 0–2 to the last row. It trims the surplus from the far
 * diagonals, then walks row by row, appending one tube per step to sc.TubeSingleCircuit and
 * marking it allocated. It repeats the walk with recorded choices flipped when the path ends
 * stepping back. FiveCandidates picks a single next tube from five neighbours of the previous
 * position, scoring them through RemainigTubes, and returns the choice through the ref parameters
 * tubeP, rowP and rowInc. Both methods read and write IsAllocated on the shared tube objects, so
 * tubes taken here are seen as taken by every later IsAllocated check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        #region DakarCircuitAlgorithm

        /// <summary>
        /// Expects sc.TubeSingleCircuit to already hold the circuit's first tube, which every pass
        /// keeps and grows by up to currentNumberTubesCircuit - 1 tubes. tubeToDo and countDone
        /// survive across passes: the first pass records choices, later passes flip them one at a
        /// time.
        /// </summary>
        private void SuperWonderfulDrawingHorizontalHe(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, int indexCurrentCircuit, int tubePPrec, int rowPPrec)
        {
            // True on rebuild passes; it enables flipping a recorded choice and stops new choices
            // from being recorded.
            bool wantSimile = false;
            int countDone = 0;
            List<SingleTubeDAKAR> tubeToDo = new List<SingleTubeDAKAR>();
            do
            {
                List<SingleTubeDAKAR> diagonalSub = new List<SingleTubeDAKAR>();
                bool done = false;
                // Per-diagonal cap on tubes taken. Example: RowsNumber 4 and 3 tubes gives 3 / (4
                // / 2) = 1.5, truncated to 1; with more tubes than rows the cap is RowsNumber.
                double maxRowOperating = currentNumberTubesCircuit > RowsNumber ?
                                         RowsNumber :
                                         Math.Min(Math.Truncate((double)currentNumberTubesCircuit / (RowsNumber / 2)), RowsNumber);

                int indDiag = 0;
                int rowOperating = 0;
                bool compatUp = false;
                bool compatDown = false;
                // Keeps taking diagonals until there are enough free tubes for the rest of the
                // circuit and the set reaches both a row at or below 2 and the last row; indDiag
                // ends one past the last diagonal taken.
                while (diagonalSub.Count < currentNumberTubesCircuit - 1 || !compatUp || !compatDown)
                {
                    for (int i = 0; i < Diagonals[indDiag].Count; i++)
                    {
                        if (!Diagonals[indDiag][i].IsAllocated)
                        {
                            // The cap is lifted for diagonals whose first tube has TubePosition
                            // above 1.
                            if (rowOperating < maxRowOperating || Diagonals[indDiag][0].TubePosition > 1)
                            {
                                diagonalSub.Add(Diagonals[indDiag][i]);
                                rowOperating++;
                                if (Diagonals[indDiag][i].RowPosition <= 2)
                                {
                                    compatUp = true;
                                }

                                if (Diagonals[indDiag][i].RowPosition >= RowsNumber - 1)
                                {
                                    compatDown = true;
                                }
                            }
                        }
                        else
                        {
                            // The circuit's own start tube uses up one place of the cap on its
                            // diagonal.
                            if (Diagonals[indDiag][i] == sc.TubeSingleCircuit[0])
                            {
                                rowOperating++;
                            }
                        }
                    }

                    indDiag++;
                    rowOperating = 0;
                }

                // The last diagonal taken is the first one trimmed.
                CriticalDiag = Diagonals[indDiag - 1];
                int directionManualWayOut = 1;
                // Surplus over the tubes still needed; e.g. 7 collected for a 5-tube circuit gives
                // 7 - 5 + 1 = 3 tubes to drop.
                int currentSize = diagonalSub.Count - currentNumberTubesCircuit + 1;
                List<SingleTubeDAKAR> tubeTreated = new List<SingleTubeDAKAR>();
                List<SingleTubeDAKAR> possibleTubes = new List<SingleTubeDAKAR>();
                int currentDiagonal = 0;
                int currentInsertedTubes = 0;
                int currentDiagonalIndex = 1;
                int remainingTubes = currentSize;
                // Trims the surplus walking back through the taken diagonals, removing free tubes
                // from the end of each; the loop also stops when no diagonal is left.
                while (tubeTreated.Count < currentSize)
                {
                    int y = 0;
                    currentInsertedTubes = 0;
                    remainingTubes = currentSize - tubeTreated.Count;
                    // Tubes of this diagonal already allocated, start tube excluded, count against
                    // how much of it may be trimmed.
                    currentDiagonal = Diagonals[indDiag - currentDiagonalIndex].Where(td => td.IsAllocated && sc.TubeSingleCircuit[0] != td).Count();
                    maxRowOperating = Diagonals[indDiag - currentDiagonalIndex].Count < maxRowOperating ?
                                      Diagonals[indDiag - currentDiagonalIndex].Count :
                                      maxRowOperating;
                    int runOut = 0;
                    while (currentInsertedTubes < remainingTubes && CriticalDiag.Count - 1 - y >= 0)
                    {
                        // Stops trimming this diagonal once it would leave two or fewer of its
                        // places, unless the grid has two rows or fewer.
                        if (CriticalDiag.Count - currentInsertedTubes - currentDiagonal <= 2 &&
                            RowsNumber > 2)
                        {
                            break;
                        }

                        // Each try begins runOut places from the end, so the scan starts one place
                        // further in than the previous try.
                        y = runOut;
                        while (CriticalDiag.Count - 1 - y >= 0)
                        {
                            if (!CriticalDiag[CriticalDiag.Count - 1 - y].IsAllocated)
                            {
                                if (tubeTreated.Where(td => td == CriticalDiag[CriticalDiag.Count - 1 - y]).Count() == 0)
                                {
                                    // A free tube whose inner neighbour is allocated is kept,
                                    // ending this try without removing anything.
                                    if (CriticalDiag.Count - 1 - y - 1 >= 0 && CriticalDiag[CriticalDiag.Count - 1 - y - 1].IsAllocated)
                                    {
                                        break;
                                    }

                                    tubeTreated.Add(CriticalDiag[CriticalDiag.Count - 1 - y]);
                                    currentInsertedTubes++;
                                    break;
                                }
                            }
                            y++;
                        }
                        runOut++;
                    }

                    currentDiagonalIndex++;
                    if (indDiag - currentDiagonalIndex < 0)
                    {
                        break;
                    }

                    CriticalDiag = Diagonals[indDiag - currentDiagonalIndex];
                }

                for (int k = 0; k < tubeTreated.Count; k++)
                {
                    diagonalSub.Remove(tubeTreated[k]);
                }

                // Real Drawing
                int progressiveRowPos = 0;
                _ = diagonalSub.OrderByDescending(td => td.Y).ToList()[0].Y;

                // Draws the remaining tubes row by row from row 0, one tube per step, from the
                // trimmed set.
                for (int i = 0; i < currentNumberTubesCircuit - 1; i++)
                {
                    List<SingleTubeDAKAR> temp = diagonalSub.FindAll(td => !td.IsAllocated &&
                                                                          td.RowPosition == progressiveRowPos &&
                                                                          td != sc.TubeSingleCircuit[0]);

                    // When the current row offers nothing, moves on through the following rows;
                    // this refetch takes every tube of the row, allocated or not, start tube
                    // included.
                    while (temp.Count == 0 && progressiveRowPos < RowsNumber)
                    {
                        progressiveRowPos++;
                        temp = diagonalSub.FindAll(td => td.RowPosition == progressiveRowPos);
                    }

                    // Running out of rows returns with the circuit holding fewer tubes than asked.
                    if (temp == null || temp.Count <= 0)
                    {
                        return;
                    }

                    // Sorted by Y, so temp[0] has the lowest Y and temp.Last() the highest.
                    temp = temp.OrderBy(td => td.Y).ToList();
                    // On the same row as the last tube, only its free neighbours at TubePosition
                    // ±1 qualify, highest Y first.
                    if (progressiveRowPos == sc.TubeSingleCircuit.Last().RowPosition)
                    {
                        possibleTubes = temp.FindAll(td => !td.IsAllocated &&
                                        (td.TubePosition == sc.TubeSingleCircuit.Last().TubePosition + 1 ||
                                        td.TubePosition == sc.TubeSingleCircuit.Last().TubePosition - 1)).OrderByDescending(td => td.Y).ToList();
                    }
                    else
                    {
                        // Row change: heading up in Y after two tubes on one row takes the highest
                        // Y; heading up otherwise takes the lowest; heading down after two tubes
                        // on one row takes the lowest; heading down otherwise takes the highest.
                        if (directionManualWayOut == 1 &&
                            sc.TubeSingleCircuit.Count - 2 >= 0 &&
                            sc.TubeSingleCircuit.Last().RowPosition == sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 2].RowPosition)
                        {
                            possibleTubes.Add(temp.Last());
                        }
                        else if (directionManualWayOut == 1 ||
                                 (directionManualWayOut == -1 &&
                                  sc.TubeSingleCircuit.Count - 2 >= 0 &&
                                  sc.TubeSingleCircuit.Last().RowPosition == sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 2].RowPosition))
                        {
                            possibleTubes.Add(temp[0]);
                        }
                        else
                        {
                            possibleTubes.Add(temp.Last());
                        }
                    }

                    // No same-row neighbour: takes whichever end of the row is nearer in Y to the
                    // last tube, the highest-Y end on a tie.
                    if (possibleTubes.Count == 0)
                    {
                        if (Math.Abs(temp.Last().Y - sc.TubeSingleCircuit.Last().Y) >
                            Math.Abs(temp[0].Y - sc.TubeSingleCircuit.Last().Y))
                        {
                            possibleTubes.Add(temp[0]);
                        }
                        else
                        {
                            possibleTubes.Add(temp.Last());
                        }
                    }

                    if (progressiveRowPos > sc.TubeSingleCircuit.Last().RowPosition &&
                        possibleTubes.Count > 1 &&
                        directionManualWayOut != 1)
                    {
                        possibleTubes[0] = possibleTubes[1];
                    }

                    // Leaving the middle row of an even row count may keep the path on that row,
                    // by taking the free neighbour at TubePosition + 1 when the circuit count is
                    // odd, the candidate is more than one TubePosition from the start tube and the
                    // last TubePosition is odd.
                    if (RowsNumber % 2 == 0 &&
                        sc.TubeSingleCircuit.Last().RowPosition == RowsNumber / 2 &&
                        possibleTubes[0].RowPosition > sc.TubeSingleCircuit.Last().RowPosition)
                    {
                        if (sc.TubeSingleCircuit.Count % 2 != 0 &&
                            Math.Abs(possibleTubes[0].TubePosition - sc.TubeSingleCircuit[0].TubePosition) > 1 &&
                            HePrimarySettings.TubesList.Where(td => !td.IsAllocated &&
                                                                    td.TubePosition == sc.TubeSingleCircuit.Last().TubePosition + 1 &&
                                                                    td.RowPosition == sc.TubeSingleCircuit.Last().RowPosition).Count() > 0 &&
                            sc.TubeSingleCircuit.Last().TubePosition % 2 != 0)
                        {
                            // Single requires exactly one matching tube; diagonalSub loses its
                            // last tube in exchange.
                            temp.Add(HePrimarySettings.TubesList.Where(td => !td.IsAllocated &&
                                                                             td.TubePosition == sc.TubeSingleCircuit.Last().TubePosition + 1 &&
                                                                             td.RowPosition == sc.TubeSingleCircuit.Last().RowPosition).Single());
                            diagonalSub.Remove(diagonalSub.Last());
                            possibleTubes[0] = temp.Last();
                        }
                        else if (RowsNumber / 2 % 2 == 0)
                        {
                            possibleTubes[0] = temp.FindAll(td => !td.IsAllocated).OrderByDescending(td => td.Y).ToList()[0];
                        }
                        else
                        {
                            possibleTubes[0] = temp.FindAll(td => !td.IsAllocated).OrderBy(td => td.Y).ToList()[0];
                        }
                    }

                    // On a rebuild pass, the next recorded choice, in order, is swapped for the
                    // other tube of its row, at most once per pass; Single needs temp to hold
                    // exactly one other tube.
                    if (wantSimile && tubeToDo[countDone] == possibleTubes[0] && !done)
                    {
                        possibleTubes[0] = temp.Where(td => td != possibleTubes[0]).Single();
                        countDone++;
                        done = true;
                    }

                    // First pass only: records each row change that had exactly two options, to be
                    // flipped on later passes.
                    if (progressiveRowPos > sc.TubeSingleCircuit.Last().RowPosition &&
                        temp.Count() == 2 &&
                        !wantSimile)
                    {
                        tubeToDo.Add(possibleTubes[0]);
                    }

                    // Records whether Y fell on this step, which steers the next row change.
                    if (possibleTubes[0].Y < sc.TubeSingleCircuit.Last().Y)
                    {
                        directionManualWayOut = -1;
                    }
                    else
                    {
                        directionManualWayOut = 1;
                    }

                    // Allocation is set at once so the same tube cannot be picked again later in
                    // this pass.
                    sc.TubeSingleCircuit.Add(possibleTubes[0]);
                    possibleTubes[0].IsAllocated = true;
                    diagonalSub.Remove(possibleTubes[0]);
                    possibleTubes.Clear();
                }

                // Needs at least two tubes in the circuit. A circuit whose last step lowers
                // TubePosition ends going backwards and triggers a rebuild while recorded choices
                // remain unflipped.
                if (countDone < tubeToDo.Count &&
                    sc.TubeSingleCircuit.Last().TubePosition <
                    sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 2].TubePosition)
                {
                    wantSimile = true;
                    SingleTubeDAKAR first = sc.TubeSingleCircuit[0];
                    foreach (SingleTubeDAKAR item in sc.TubeSingleCircuit)
                    {
                        item.IsAllocated = false;
                    }

                    sc.TubeSingleCircuit.Clear();
                    first.IsAllocated = true;
                    sc.TubeSingleCircuit.Add(first);
                }
                else
                {
                    wantSimile = false;
                }
            } while (wantSimile == true);
        }

        /// <summary>
        /// Chooses the next tube after (tubePPrec, rowPPrec) and writes it to tubeP and rowP;
        /// rowInc is rewritten on the scoring path and the fixed-order fallback, and left as is
        /// when candidate 0 is taken at once.
        /// </summary>
        private void FiveCandidates(SingleCircuitDAKAR sc, ref int rowInc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP, int currentNumberTubesCircuit, int currentCircuitIndex)
        {
            int tubesCircuit = sc.TubeSingleCircuit.Count();
            int nrTubesRemainigForCircuit = currentNumberTubesCircuit - tubesCircuit;
            bool candidateAvailable = false;
            // Filled from RemainigTubes: [0] the candidate index, [1] a count compared with the
            // tubes still needed, [2] and [3] the chosen tube and row, with a negative [2] meaning
            // no choice.
            int[] remaining = new int[4];
            // candidate 0 = Up, 
            // candidate 1 = Right, 
            // candidate 2 = Left, 
            // candidate 3 = Bottom, 
            // candidate 4 = Side
            int[,] currentCandidates = new int[5, 2];
            // Candidate 0, two rows along rowInc in the same tube, is taken immediately when free,
            // skipping all scoring.
            if (rowPPrec + 2 * rowInc >= 0 && rowPPrec + 2 * rowInc <= RowsNumber - 1 && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + 2 * rowInc].IsAllocated)
            {
                currentCandidates[0, 0] = tubePPrec;
                currentCandidates[0, 1] = rowPPrec + 2 * rowInc;
                candidateAvailable = true;
                tubeP = currentCandidates[0, 0];
                rowP = currentCandidates[0, 1];
                return;
            }
            else
            {
                currentCandidates[0, 1] = currentCandidates[0, 0] = -1;
            }

            // Candidates 1 and 2 lie one row along and one row against rowInc, both at the tube
            // given by GetNextTube; an unusable candidate holds -1 in both slots.
            if (rowPPrec + rowInc <= RowsNumber - 1)
            {
                currentCandidates[1, 1] = rowPPrec + rowInc;
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);
                if (tubeP >= 0 && tubeP < TubesNumber && !HePrimarySettings.Tubes[tubeP, currentCandidates[1, 1]].IsAllocated)
                {
                    currentCandidates[1, 0] = tubeP;
                    candidateAvailable = true;
                }
                else
                {
                    currentCandidates[1, 1] = currentCandidates[1, 0] = -1;
                }
            }
            else
            {
                currentCandidates[1, 1] = currentCandidates[1, 0] = -1;
            }

            if (rowPPrec - rowInc >= 0 && rowPPrec - rowInc <= RowsNumber - 1)
            {
                currentCandidates[2, 1] = rowPPrec - rowInc;
                tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);
                if (tubeP >= 0 && tubeP < TubesNumber && !HePrimarySettings.Tubes[tubeP, currentCandidates[2, 1]].IsAllocated)
                {
                    currentCandidates[2, 0] = tubeP;
                    candidateAvailable = true;
                }
                else
                {
                    currentCandidates[2, 1] = currentCandidates[2, 0] = -1;
                }
            }
            else
            {
                currentCandidates[2, 1] = currentCandidates[2, 0] = -1;
            }

            // Candidate 3 stays on the same row, one step along tubeInc.
            if (tubePPrec + tubeInc >= 0 && tubePPrec + tubeInc <= TubesNumber - 1 &&
                !HePrimarySettings.Tubes[tubePPrec + tubeInc, rowPPrec].IsAllocated)
            {
                currentCandidates[3, 1] = rowPPrec;
                currentCandidates[3, 0] = tubePPrec + tubeInc;
                candidateAvailable = true;
            }
            else
            {
                currentCandidates[3, 1] = currentCandidates[3, 0] = -1;
            }


            // Candidate 4 lies two rows against rowInc in the same tube.
            if (rowPPrec - 2 * rowInc >= 0 &&
                !HePrimarySettings.Tubes[tubePPrec, rowPPrec - 2 * rowInc].IsAllocated)
            {
                currentCandidates[4, 0] = tubePPrec;
                currentCandidates[4, 1] = rowPPrec - 2 * rowInc;
                candidateAvailable = true;
            }
            else
            {
                currentCandidates[4, 1] = currentCandidates[4, 0] = -1;
            }

            if (!candidateAvailable)
            {
                return;
            }

            int[] outTube = OutTubePosition(sc, tubeInc);
            int currentIndex = 0;
            remaining[2] = -1;
            // Tube the circuit returns to: the dynamic selection if set, otherwise with Zeller the
            // free, open last-row tube with the highest Y; that lookup throws if no such tube
            // exists.
            SingleTubeDAKAR returnInTube = CurrentLastTube;
            if (CurrentLastTubeDynamicSelection != null)
            {
                returnInTube = CurrentLastTubeDynamicSelection;
            }
            else if (HePrimarySettings.Zeller)
            {
                returnInTube = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && !td.Closed &&
                                       td.RowPosition >= RowsNumber - 1).OrderBy(td => td.Y).Last();
            }

            bool eureka = false;
            // With both one-row moves open, no two-row move, and TubesExcludedNotNurished zero,
            // candidate 2 may be preferred (eureka).
            if (currentCandidates[2, 0] >= 0 && currentCandidates[1, 0] >= 0 && currentCandidates[0, 0] < 0 &&
                HePrimarySettings.TubesExcludedNotNurished == 0)
            {
                // Looks one tube further when candidate 2 shares the previous tube position.
                int tPos = currentCandidates[2, 0] == tubePPrec ?
                           currentCandidates[2, 0] + 1 :
                           currentCandidates[2, 0];
                int rPos = currentCandidates[2, 1];
                SingleTubeDAKAR current = HePrimarySettings.Tubes[tubePPrec, rowPPrec];
                // Preferred when the spot is past the last tube, or both rows beside it are taken
                // or outside the grid.
                if (tPos > TubesNumber - 1 ||
                    ((rPos + 1 > RowsNumber - 1 || HePrimarySettings.Tubes[tPos, rPos + 1].IsAllocated) && (rPos - 1 < 0 || HePrimarySettings.Tubes[tPos, rPos - 1].IsAllocated)))
                {
                    eureka = true;
                }
                else if (currentCircuitIndex == CircuitsNumber - 1 && returnInTube.TubePosition == TubesNumber &&
                         currentCandidates[4, 0] < 0 &&
                         (returnInTube.Y - current.Y) / (Geometry.TubePitch / 2.0) % 2 != 0)
                {
                    eureka = true;
                }
                else if (currentCircuitIndex == CircuitsNumber - 1 &&
                         currentCandidates[2, 1] + 4 < RowsNumber &&
                         !HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1] + 4].IsAllocated)
                {
                    eureka = true;
                }

                if (eureka)
                {
                    // Preference dropped near the top rows when free tubes in rows 0 to 2, less
                    // one, are fewer than the circuits left; e.g. 3 free with 3 circuits left
                    // gives 2 < 3.
                    if (currentCandidates[2, 1] <= 1)
                    {
                        if (HePrimarySettings.TubesList.FindAll(tds => !tds.IsAllocated &&
                                                tds.RowPosition <= 2).Count() - 1 < CircuitsNumber - currentCircuitIndex)
                        {
                            eureka = false;
                        }
                    }
                }

                if (eureka)
                {
                    // Scores candidate 2; with PrawnWalk the choice is forced to candidate 2
                    // whatever the scoring returned.
                    remaining = RemainigTubes(tubeInc, rowInc, outTube[0], outTube[1],
                    currentCandidates[2, 0], currentCandidates[2, 1], nrTubesRemainigForCircuit, 2, false);
                    if (sc.PrawnWalk)
                    {
                        remaining[2] = currentCandidates[2, 0];
                        remaining[3] = currentCandidates[2, 1];
                    }

                    remaining[0] = 2;
                }
            }

            // When RifaInProgress is false and only candidates 2 and 3 are open, the circuit is
            // two tubes short, circuits are fewer than twice the tubes and candidate 3 lies on a
            // row no later than RowsNumber - 3, candidate 2 is discarded.
            if (!RifaInProgress && currentCandidates[2, 0] >= 0 && currentCandidates[3, 0] >= 0 &&
                currentCandidates[0, 0] < 0 && currentCandidates[1, 0] < 0 &&
                sc.TubeSingleCircuit.Count == currentNumberTubesCircuit - 2 && CircuitsNumber < TubesNumber * 2 &&
                currentCandidates[3, 1] <= RowsNumber - 3)
            {
                currentCandidates[2, 0] = -1;
            }
            // Remove states
            while (remaining[2] < 0 && currentIndex <= 4)
            {
                if (currentCandidates[currentIndex, 0] >= 0 &&
                    !HePrimarySettings.Tubes[currentCandidates[currentIndex, 0], currentCandidates[currentIndex, 1]].IsAllocated)
                {
                    remaining = RemainigTubes(tubeInc, rowInc, outTube[0], outTube[1],
                    currentCandidates[currentIndex, 0], currentCandidates[currentIndex, 1], nrTubesRemainigForCircuit,
                    currentIndex, false);
                    remaining[0] = currentIndex;
                    if (!HePrimarySettings.Zeller)
                    {
                        // Without Zeller, a short result from candidate 1 or 2 is rejected when
                        // the last tube sits one row and one tube past outTube, unless
                        // remaining[4] is -3.
                        if (remaining[1] < nrTubesRemainigForCircuit &&
                            CurrentLastTube.RowPosition - 1 == outTube[0] &&
                            CurrentLastTube.TubePosition - 1 == outTube[1] &&
                            (currentIndex == 1 || currentIndex == 2) &&
                            remaining[4] != -3)
                        {
                            remaining[2] = -1;
                        }

                        // Candidate 2 is rejected while any free tube has lower Y and a higher
                        // row.
                        if (currentIndex == 2 &&
                            HePrimarySettings.TubesList.Find(td => !td.IsAllocated &&
                            td.Y < HePrimarySettings.Tubes[currentCandidates[currentIndex, 0], currentCandidates[currentIndex, 1]].Y &&
                            td.RowPosition > HePrimarySettings.Tubes[currentCandidates[currentIndex, 0], currentCandidates[currentIndex, 1]].RowPosition) != null)
                        {
                            remaining[2] = -1;
                        }
                    }

                    if (currentCandidates[0, 0] >= 0)
                    {
                        remaining[2] = currentCandidates[0, 0];
                        remaining[3] = currentCandidates[0, 1];
                    }
                    else
                    {
                        // A choice one tube and one row before the return tube is rejected when
                        // remaining[1] + 1 falls short of the tubes still needed; tube 0 is exempt
                        // because of the > 0 test.
                        if (remaining[2] > 0 && remaining[2] == returnInTube.TubePosition - 1 &&
                            remaining[3] == returnInTube.RowPosition - 1 &&
                            remaining[1] + 1 < nrTubesRemainigForCircuit)
                        {
                            remaining[2] = -1;
                        }
                    }
                }

                currentIndex++;
            }

            if (remaining[2] >= 0)
            {
                tubeP = remaining[2];
                rowP = remaining[3];
                // With XAir 0, reaching the last row or choosing candidate 1, 3 or 4 sets rowInc
                // to -1, else 1; otherwise row 0 or candidates 0 and 1 give -1, else 1.
                if (WpType.XAir == 0)
                {
                    if (rowP == RowsNumber - 1)
                    {
                        rowInc = -1;
                    }
                    else if (remaining[0] == 4 || remaining[0] == 3 || remaining[0] == 1)
                    {
                        rowInc = -1;
                    }
                    else
                    {
                        rowInc = 1;
                    }
                }
                else
                {
                    if (rowP == 0)
                    {
                        rowInc = -1;
                    }
                    else
                    {
                        if (remaining[0] == 0 || remaining[0] == 1)
                        {
                            rowInc = -1;
                        }
                        else
                        {
                            rowInc = 1;
                        }
                    }
                }

                // A PrawnWalk step spent on the preferred candidate clears the flag.
                if (sc.PrawnWalk & eureka)
                {
                    sc.PrawnWalk = false;
                }

                return;
            }

            // No scored choice: takes the first free candidate in the order 0, 1, 3, 2, 4 with
            // rowInc reset to 1; candidate 2 stays out if discarded above.
            int[] applicationFollow = new int[5] { 0, 1, 3, 2, 4 };
            rowInc = 1;
            for (int i = 0; i < 5; i++)
            {
                if (currentCandidates[applicationFollow[i], 0] >= 0 &&
                    !HePrimarySettings.Tubes[currentCandidates[applicationFollow[i], 0], currentCandidates[applicationFollow[i], 1]].IsAllocated)
                {
                    tubeP = currentCandidates[applicationFollow[i], 0];
                    rowP = currentCandidates[applicationFollow[i], 1];
                    return;
                }
            }

            // Else Beyond retreat
            rowP = rowPPrec;
            tubeP = tubePPrec;
        }
        #endregion
    }
}
