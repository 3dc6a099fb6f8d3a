/*
 * Builds circuits through a grid of tubes indexed as Tubes[tube, row], where each tube's
 * RowPosition and TubePosition are one-based and the array indices are zero-based.
 * SetCurrentTypeOfCircuitsHorizzontalHe repeatedly calls SetCircuitHorizontalHe, which takes the
 * first free tube in the two lowest row positions and hands a new circuit to SetNextHorizontalHe.
 * JumpOrNot chooses each next tube among five neighbouring candidates and sets the row direction
 * for the following step. DakarStraitDiags precomputes diagonal tube chains, and DakarStrait scans
 * them to tell whether enough free tubes remain near the diagonals for the circuits still to
 * build. DiagonAlley maps a tube to one tube per row along its diagonal. Shared state includes the
 * tubes' IsAllocated flags, CurrentCircuit, DakarStraitActivated and diagDakarStrait, so
 * DakarStraitDiags must run before DakarStrait.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        /// <summary>
        /// Chooses the next tube for circuit sc from five candidates around the zero-based previous
        /// position (tubePPrec, rowPPrec): 0 is the same tube two rows against rowInc, 1 the same
        /// tube two rows along rowInc, 2 the GetNextTube tube one row along rowInc, 3 that tube one
        /// row against it, and 4 the tube tubeInc away in the same row. The choice goes to tubeP
        /// and rowP. rowInc is updated only when the choice comes through the RemainigTubes checks
        /// or the final fallback.
        /// </summary>
        private void JumpOrNot(SingleCircuitDAKAR sc, ref int rowInc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP,
            int currentNumberTubesCircuit, int currentCircuitIndex, bool skipWanderfulWall, bool isInSectorDown)
        {
            int circuitLength = (sc.TubeSingleCircuit).Count();
            // Tubes this circuit still lacks; for example, a 12-tube circuit already holding 9
            // tubes gives 3.
            int TubesToBeAllocated = currentNumberTubesCircuit - circuitLength;

            // Layout used throughout: [0] the candidate index, [1] the count from RemainigTubes
            // compared with TubesToBeAllocated, [2] and [3] the chosen tube and row indices with
            // [2] below zero meaning nothing chosen, and [4] a marker tested against -3.
            int[] CurrentCheckGoingOut = new int[4];
            // Each row holds one candidate as {tube index, row index}; -1 in both marks a
            // candidate that is out of range, already allocated or discarded.
            int[,] currentCandidates = new int[5, 2];
            int[] busySlot = new int[2];
            var Check = false;

            // Candidate 0 is taken at once when its row is inside the grid and the tube is free;
            // no other candidate is looked at and rowInc is kept. Example: rowPPrec 4 with rowInc
            // 1 gives row 2 on the same tube.
            currentCandidates[0, 1] = rowPPrec - 2 * rowInc;
            if (rowPPrec - 2 * rowInc >= 0 && rowPPrec - 2 * rowInc <= RowsNumber - 1 && !HePrimarySettings.Tubes[tubePPrec, currentCandidates[0, 1]].IsAllocated)
            {
                currentCandidates[0, 0] = tubePPrec;
                Check = true;
                tubeP = currentCandidates[0, 0];
                rowP = currentCandidates[0, 1];
                return;
            }

            // From here on candidate 0 is always -1, so every later test of currentCandidates[0,
            // 0] < 0 holds.
            currentCandidates[0, 1] = -1;
            currentCandidates[0, 0] = -1;

            currentCandidates[1, 0] = tubePPrec;
            currentCandidates[1, 1] = rowPPrec + 2 * rowInc;
            if (rowPPrec + 2 * rowInc >= 0 && rowPPrec + 2 * rowInc <= RowsNumber - 1 && !HePrimarySettings.Tubes[tubePPrec, currentCandidates[1, 1]].IsAllocated)

            {
                currentCandidates[1, 0] = tubePPrec;
                Check = true;
            }
            else
            {
                currentCandidates[1, 1] = -1;
                currentCandidates[1, 0] = -1;
            }

            // Candidate 2's tube index comes from GetNextTube; a result of TubesNumber or more, or
            // an allocated tube, discards the candidate.
            if (rowPPrec + rowInc >= 0 && rowPPrec + rowInc <= RowsNumber - 1)
            {
                currentCandidates[2, 1] = rowPPrec + rowInc;
                currentCandidates[2, 0] = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if (currentCandidates[2, 0] >= TubesNumber || HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1]].IsAllocated)
                {
                    currentCandidates[2, 1] = -1;
                    currentCandidates[2, 0] = -1;
                }
                else
                {
                    // While DakarStraitActivated is set, candidate 2 is taken directly if no
                    // earlier such choice is recorded or the recorded one has a smaller Y. The
                    // flag is then cleared, so this shortcut covers a single step, and rowInc is
                    // left as it was.
                    if (DakarStraitActivated)
                    {
                        if (sc.LastChooseTwo == null ||
                            sc.LastChooseTwo != null && sc.LastChooseTwo.Y < HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1]].Y)
                        {
                            tubeP = currentCandidates[2, 0];
                            rowP = currentCandidates[2, 1];
                            sc.LastChooseTwo = HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1]];
                            DakarStraitActivated = false;

                            return;
                        }
                    }

                    Check = true;
                }
            }
            else
            {
                currentCandidates[2, 1] = -1;
                currentCandidates[2, 0] = -1;
            }

            // Candidate 3 uses the same GetNextTube result as candidate 2, but one row against
            // rowInc.
            if (rowPPrec - rowInc >= 0 && rowPPrec - rowInc <= RowsNumber - 1)
            {
                currentCandidates[3, 1] = rowPPrec - rowInc;
                currentCandidates[3, 0] = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if (currentCandidates[3, 0] >= TubesNumber || HePrimarySettings.Tubes[currentCandidates[3, 0], currentCandidates[3, 1]].IsAllocated)
                {
                    currentCandidates[3, 1] = -1;
                    currentCandidates[3, 0] = -1;
                }
                else
                {
                    Check = true;
                }
            }
            else
            {
                currentCandidates[3, 1] = -1;
                currentCandidates[3, 0] = -1;
            }

            // Candidate 4 steps tubeInc along the same row, bounded by 0 and TubesNumber - 1.
            if (tubePPrec + tubeInc >= 0 && tubePPrec + tubeInc <= TubesNumber - 1 && !HePrimarySettings.Tubes[tubePPrec + tubeInc, rowPPrec].IsAllocated)
            {
                currentCandidates[4, 1] = rowPPrec;
                currentCandidates[4, 0] = tubePPrec + tubeInc;
                Check = true;
            }
            else
            {
                currentCandidates[4, 1] = -1;
                currentCandidates[4, 0] = -1;
            }

            // With no usable candidate the method returns without touching tubeP, rowP or rowInc.
            if (!Check)
                return;

            // busySlot is read as {row index, tube index}; a negative tube index means there is no
            // slot.
            busySlot = OutTubePosition(sc, tubeInc);
            var currentIndex = 0;
            CurrentCheckGoingOut[2] = -1;
            var ch = false;
            // Reference tube for the checks below: the dynamic selection if set; otherwise, in
            // Zeller mode, the free, not closed tube with the largest Y among row positions
            // RowsNumber - 1 and above; otherwise CurrentLastTube.
            var currentTube = CurrentLastTube;
            if (CurrentLastTubeDynamicSelection != null)
                currentTube = CurrentLastTubeDynamicSelection;
            else if (HePrimarySettings.Zeller)
                currentTube = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && !td.Closed && !(td.RowPosition < RowsNumber - 1)).OrderBy(td => td.Y).LastOrDefault();
            // The busy slot tube replaces currentTube only when the slot exists and either
            // currentTube is null or the slot lies at a smaller Y than currentTube.
            var nextTube = busySlot[1] < 0 || currentTube != null && currentTube.Y <= HePrimarySettings.Tubes[busySlot[1], busySlot[0]].Y
                ? currentTube
                : HePrimarySettings.Tubes[busySlot[1], busySlot[0]];
            // Candidate 2 is tried ahead of the priority loop when candidate 1 is unavailable and
            // TubesExcludedNotNurished is zero. The RemainigTubes result is kept in
            // CurrentCheckGoingOut even when the tests below do not set ch.
            if (currentCandidates[2, 0] >= 0 && currentCandidates[1, 0] < 0 && currentCandidates[0, 0] < 0 && HePrimarySettings.TubesExcludedNotNurished == 0)
            {
                CurrentCheckGoingOut = RemainigTubes(tubeInc, rowInc, nextTube.RowPosition - 1, nextTube.TubePosition - 1, currentCandidates[2, 0],
                    currentCandidates[2, 1], TubesToBeAllocated, 2, skipWanderfulWall);
                // Candidate 2 is forced as the choice only if RemainigTubes reports exactly the
                // number of missing tubes and the candidate's Y is at least nextTube's Y minus
                // half a tube pitch.
                if (CurrentCheckGoingOut[1] == TubesToBeAllocated && HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1]].Y >= nextTube.Y - Geometry.HalfTubePitch)
                {
                    //Il primo controllo verifica il termine di un settore di piastra con 5 file e il penultimo circuito è di tipo 4
                    //Quindi verifica se la spina al centro è migliore da chiudere così facendo o spostandosi di una spina e poi chiudendo il circuito
                    if (currentCircuitIndex == CircuitsNumber - 2 && TubesToBeAllocated == 2 && RowsNumber > 5)
                    {
                        // Candidate 2 is discarded when tube tubePPrec + 1 is free at rows
                        // rowPPrec - 1 and rowPPrec - 2, and candidate 2's tube is free at its row
                        // index minus 2.
                        if (tubePPrec + 1 < TubesNumber && !HePrimarySettings.Tubes[tubePPrec + 1, rowPPrec - 1].IsAllocated && !HePrimarySettings.Tubes[tubePPrec + 1, rowPPrec - 2].IsAllocated &&
                            !HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1] - 2].IsAllocated)
                        {
                            ch = false;
                            CurrentCheckGoingOut[2] = -1;
                            currentCandidates[2, 1] = -1;
                            currentCandidates[2, 0] = -1;
                        }
                        else
                            ch = true;
                    }
                    else
                        ch = true;
                }

                // When accepted, candidate 2 becomes the choice with its own indices, which also
                // skips the priority loop.
                if (ch)
                {
                    CurrentCheckGoingOut[2] = currentCandidates[2, 0];
                    CurrentCheckGoingOut[3] = currentCandidates[2, 1];
                    CurrentCheckGoingOut[0] = 2;
                }
            }

            // Default order for the loop below.
            var priority = new[] { 0, 1, 2, 3, 4 };

            if (CurrentCheckGoingOut[2] < 0)
            {
                // On the last circuit, with candidate 1 unavailable and candidates 2 and 3 valid
                // (2 not in row 0), candidate 2 is chosen directly. If another free tube lies
                // within RowPitch of it in X, with Y at most half a tube pitch above it (any lower
                // Y counts), candidate 3 is chosen instead. Neither path consults RemainigTubes.
                if (currentCircuitIndex == CircuitsNumber - 1 && currentCandidates[0, 0] < 0 && currentCandidates[1, 0] < 0 && currentCandidates[3, 0] >= 0 && currentCandidates[2, 1] > 0)
                {
                    var tdTemp = HePrimarySettings.Tubes[currentCandidates[2, 0], currentCandidates[2, 1]];
                    var tdTemp2 = HePrimarySettings.Tubes[currentCandidates[3, 0], currentCandidates[3, 1]];

                    var nearbyFreeTube = HePrimarySettings.TubesList.Find(td => !td.IsAllocated && td != tdTemp2 && td != tdTemp && td.Y - tdTemp.Y <= Geometry.HalfTubePitch &&
                        Math.Abs(td.X - tdTemp.X) <= Geometry.RowPitch);
                    if (nearbyFreeTube == null)
                    {
                        CurrentCheckGoingOut[0] = 2;
                        CurrentCheckGoingOut[2] = currentCandidates[2, 0];
                        CurrentCheckGoingOut[3] = currentCandidates[2, 1];
                    }
                    else
                    {
                        CurrentCheckGoingOut[0] = 3;
                        CurrentCheckGoingOut[2] = currentCandidates[3, 0];
                        CurrentCheckGoingOut[3] = currentCandidates[3, 1];
                    }
                }
                else if (currentCandidates[0, 0] < 0 && currentCandidates[1, 0] < 0 && currentCandidates[3, 0] >= 0 && currentCandidates[2, 1] > 0 && currentCandidates[3, 1] >= RowsNumber - 2 &&
                         tubePPrec == CurrentLastTube.TubePosition - 2 && TubesToBeAllocated > 4)
                {
                    CurrentCheckGoingOut[0] = 3;
                    CurrentCheckGoingOut[2] = currentCandidates[3, 0];
                    CurrentCheckGoingOut[3] = currentCandidates[3, 1];
                }
                else if (currentCircuitIndex != CircuitsNumber - 1 && (skipWanderfulWall || isInSectorDown) && currentCandidates[2, 0] != -1 && currentCandidates[3, 0] != -1 && TubesToBeAllocated > 2)
                {
                    if (HighRow && RowsNumber % 2 == 0)
                    {
                        if (currentCandidates[3, 0] != TubesNumber - 1 || currentCandidates[3, 1] != RowsNumber - 1)
                            priority = new[] { 0, 1, 3, 2, 4 };
                    }
                    else
                    {
                        if (!HighRow && RowsNumber % 2 != 0 && (currentCandidates[3, 0] != TubesNumber - 1 || currentCandidates[3, 1] != RowsNumber - 1))
                        {
                            priority = new[] { 0, 1, 3, 2, 4 };
                        }
                    }
                }
            }

            // Tries candidates in priority order until one survives. Each RemainigTubes call
            // replaces the result array, so a rejection only needs to reset [2] to -1.
            while (CurrentCheckGoingOut[2] < 0 && currentIndex <= 4)
            {
                if (currentCandidates[priority[currentIndex], 0] >= 0 && !HePrimarySettings.Tubes[currentCandidates[priority[currentIndex], 0], currentCandidates[priority[currentIndex], 1]].IsAllocated)
                {
                    CurrentCheckGoingOut = RemainigTubes(tubeInc, rowInc, nextTube.RowPosition - 1, nextTube.TubePosition - 1, currentCandidates[priority[currentIndex], 0],
                        currentCandidates[priority[currentIndex], 1], TubesToBeAllocated, priority[currentIndex], skipWanderfulWall);

                    // The following filters apply only outside Zeller mode.
                    if (!HePrimarySettings.Zeller)
                    {
                        // When RemainigTubes reports fewer tubes than are missing and nextTube
                        // sits at CurrentLastTube's position, candidates 1 and 2 are rejected
                        // unless marker [4] is -3.
                        if (CurrentCheckGoingOut[1] < TubesToBeAllocated && CurrentLastTube.RowPosition - 1 == nextTube.RowPosition - 1 &&
                            CurrentLastTube.TubePosition - 1 == nextTube.TubePosition - 1)
                            if (priority[currentIndex] == 1 || priority[currentIndex] == 2)
                            {
                                if (CurrentCheckGoingOut[4] != -3)
                                    CurrentCheckGoingOut[2] = -1;
                            }

                        // Candidate 2 is rejected whenever any free tube has a smaller Y but a
                        // higher RowPosition than it.
                        if (priority[currentIndex] == 2 && HePrimarySettings.TubesList.Find(td => !td.IsAllocated && td.Y < HePrimarySettings.Tubes[currentCandidates[priority[currentIndex], 0],
                                currentCandidates[priority[currentIndex], 1]].Y && td.RowPosition > HePrimarySettings.Tubes[currentCandidates[priority[currentIndex], 0], currentCandidates[priority[currentIndex], 1]].RowPosition) != null)
                            CurrentCheckGoingOut[2] = -1;
                        // With one tube missing and RemainigTubes reporting exactly one, candidate
                        // 2 under skipWanderfulWall is forced as the choice with its own indices,
                        // overriding what RemainigTubes put in [2] and [3].
                        if (TubesToBeAllocated == 1 && CurrentCheckGoingOut[1] == TubesToBeAllocated)
                        {
                            if (priority[currentIndex] != 0 && priority[currentIndex] != 3 && priority[currentIndex] != 4)
                            {
                                if (skipWanderfulWall)
                                {
                                    if (priority[currentIndex] == 2)
                                    {
                                        CurrentCheckGoingOut[2] = currentCandidates[priority[currentIndex], 0];
                                        CurrentCheckGoingOut[3] = currentCandidates[priority[currentIndex], 1];
                                    }
                                }
                            }
                        }
                    }

                    // Rejects the candidate when the busy slot is the very reference tube and
                    // RemainigTubes counts fewer than the tubes still missing (the same value as
                    // TubesToBeAllocated); the candidate 0 test is always true here.
                    if (currentCandidates[0, 0] < 0 && busySlot[1] >= 0 && ReferenceEquals(HePrimarySettings.Tubes[busySlot[1], busySlot[0]], currentTube) && CurrentCheckGoingOut[1] < currentNumberTubesCircuit - sc.TubeSingleCircuit.Count)
                        CurrentCheckGoingOut[2] = -1;
                    // [0] records the candidate index even for a rejected candidate; only the
                    // accepted one's value is used afterwards.
                    CurrentCheckGoingOut[0] = priority[currentIndex];
                    
                    // A choice landing on the reference tube is rejected when RemainigTubes counts
                    // more tubes than are missing; because of the [2] > 0 test, tube index 0 is
                    // never rejected here.
                    if(CurrentCheckGoingOut[2] > 0 && CurrentCheckGoingOut[2] == (currentTube.TubePosition - 1) && CurrentCheckGoingOut[3] == (currentTube.RowPosition - 1)
                        && CurrentCheckGoingOut[1] > TubesToBeAllocated)
                    {
                        CurrentCheckGoingOut[2] = -1;
                    }
                }

                currentIndex++;
            }

            // A candidate was accepted. rowInc is then set from the candidate index,
            // skipWanderfulWall, the down-sector flag, whether this is the last circuit, and
            // WpType.XAir.
            if (CurrentCheckGoingOut[2] >= 0)
            {
                tubeP = CurrentCheckGoingOut[2];
                rowP = CurrentCheckGoingOut[3];
                // With XAir 0, row 0 forces rowInc 1. Under skipWanderfulWall, the last circuit
                // outside the down sector gives 1 after candidate 0 or 3, and -1 otherwise.
                // Without it, the down sector or candidate 1 or 2 gives -1, and anything else
                // gives 1. Example: no skip, outside the down sector, candidate 4 at row 3 gives
                // 1.
                if (WpType.XAir == 0)
                {
                    if (rowP == 0)
                    {
                        rowInc = 1;
                        return;
                    }

                    if (skipWanderfulWall)
                    {
                        if (currentCircuitIndex == CircuitsNumber - 1 && !isInSectorDown)
                        {
                            if (CurrentCheckGoingOut[0] is 0 or 3)
                            {
                                rowInc = 1;
                                return;
                            }
                        }

                        rowInc = -1;
                    }
                    else
                    {
                        if (isInSectorDown)
                        {
                            rowInc = -1;
                        }
                        else
                        {
                            if (CurrentCheckGoingOut[0] is 1 or 2)
                            {
                                rowInc = -1;
                            }
                            else
                            {
                                rowInc = 1;
                            }
                        }
                    }
                }
                else
                {
                    // With any other XAir, the last circuit under skipWanderfulWall outside the
                    // down sector gives -1 after candidate 0 or 3. Otherwise the last row forces
                    // 1, candidates 0 and 3 give -1, and the rest give 1.
                    if (skipWanderfulWall && currentCircuitIndex == CircuitsNumber - 1 && !isInSectorDown)
                    {
                        if (CurrentCheckGoingOut[0] is 0 or 3)
                        {
                            rowInc = -1;
                            return;
                        }
                    }

                    if (rowP == RowsNumber - 1)
                    {
                        rowInc = 1;
                    }
                    else
                    {
                        if (CurrentCheckGoingOut[0] is 0 or 3)
                        {
                            rowInc = -1;
                        }
                        else
                        {
                            rowInc = 1;
                        }
                    }
                }

                return;
            }

            // Fallback when every candidate failed the checks: rowInc becomes 1, and the first
            // free candidate in a fixed order is taken without consulting RemainigTubes.
            rowInc = 1;
            priority = new[] { 0, 3, 2, 4, 1 };

            // When the circuit lacks exactly one tube, candidate 4 moves ahead of 2; for example,
            // a 10-tube circuit holding 9 tubes uses the order 0, 3, 4, 2, 1.
            if (sc.TubeSingleCircuit.Count == currentNumberTubesCircuit - 1)
            {
                priority = new[] { 0, 3, 4, 2, 1 };
            }

            for (var index = 0; index < 5; index++)
            {
                if (currentCandidates[priority[index], 0] >=  0 && !HePrimarySettings.Tubes[currentCandidates[priority[index], 0], currentCandidates[priority[index], 1]].IsAllocated)
                {
                    tubeP = currentCandidates[priority[index], 0];
                    rowP = currentCandidates[priority[index], 1];
                    return;
                }
            }

            // No free candidate remains, so the position stays at tubePPrec and rowPPrec and the
            // caller sees no movement.
            rowP = rowPPrec;
            tubeP = tubePPrec;
        }

        /// <summary>
        /// Fills diagDakarStrait with diagonal chains of tubes. The first RowsNumber / 2 chains
        /// start on tube 0 at even row indices (odd ones without HighRow). The rest start on the
        /// last row of each tube, beginning at tube 1 without HighRow. Each chain steps to the tube
        /// one row position lower whose Y is larger by half a tube pitch, stopping at row position
        /// 1 or when no match exists. Example: 4 rows and 3 tubes with HighRow give 5 chains,
        /// starting at tube 0 rows 0 and 2, then at row 3 of tubes 0, 1 and 2.
        /// </summary>
        public void DakarStraitDiags()
        {
            diagDakarStrait = new List<SingleTubeDAKAR>[TubesNumber + RowsNumber / 2];

            // Without HighRow the last tube gets no chain of its own, so the array is one entry
            // shorter, matching the break in the second loop.
            if (!HighRow)
                diagDakarStrait = new List<SingleTubeDAKAR>[TubesNumber + RowsNumber / 2 - 1];

            for (var j = 0; j < RowsNumber / 2; j++)
            {
                var diagtemp = new List<SingleTubeDAKAR>();

                if (HighRow)
                {
                    diagtemp.Add(HePrimarySettings.Tubes[0, j * 2]);
                }
                else
                {
                    diagtemp.Add(HePrimarySettings.Tubes[0, j * 2 + 1]);
                }

                // diagtemp[i] is always the tube added last, since each pass either appends one
                // tube or breaks.
                for (var i = 0; i < RowsNumber; i++)
                {
                    if (diagtemp[i].RowPosition <= 1)
                        break;

                    var newdiag = HePrimarySettings.TubesList.Find(td => td.RowPosition == diagtemp[i].RowPosition - 1 && td.Y == diagtemp[i].Y + Geometry.HalfTubePitch);
                    if (newdiag == null)
                        break;
                    diagtemp.Add(newdiag);
                }

                diagDakarStrait[j] = diagtemp;
            }

            // This loop steps by TubePitch / 2 computed here, while the first uses
            // Geometry.HalfTubePitch; both match Y by exact equality.
            var halfTubePitch = Geometry.TubePitch / 2;
            for (var j = 0; j < TubesNumber; j++)
            {
                var temp = new List<SingleTubeDAKAR>();

                if (HighRow)
                {
                    temp.Add(HePrimarySettings.Tubes[j, RowsNumber - 1]);
                }
                else
                {
                    if (j + 1 == TubesNumber)
                        break;
                    temp.Add(HePrimarySettings.Tubes[j + 1, RowsNumber - 1]);
                }

                for (var i = 0; i < RowsNumber; i++)
                {
                    if (temp[i].RowPosition <= 1)
                        break;

                    var newdiag = HePrimarySettings.TubesList.Find(td => td.Y == temp[i].Y + halfTubePitch && td.RowPosition == temp[i].RowPosition - 1);
                    if (newdiag == null)
                        break;
                    temp.Add(newdiag);
                }

                // Chains of the second family are stored after the RowsNumber / 2 chains of the
                // first.
                diagDakarStrait[RowsNumber / 2 + j] = temp;
            }
        }

        /// <summary>
        /// Walks the diagonals in order and returns true as soon as the free tubes on one diagonal
        /// plus the counted tubes beyond it are fewer than CircuitsNumber - circs.Count. After the
        /// diagonal holding the current circuit's last tube it stops and returns false.
        /// </summary>
        public bool DakarStrait(SingleCircuitDAKAR currentCircuit, List<SingleCircuitDAKAR> circs)
        {
            // Despite its name, this is the number of circuits not yet in circs; for example, 8
            // circuits with 5 built gives 3.
            var TubesToBeAllocated = CircuitsNumber - circs.Count;

            for (var i = 0; i < diagDakarStrait.Count(); i++)
            {
                var freeInDiagonal = diagDakarStrait[i].FindAll(td => !td.IsAllocated).Count();
                int numFree;
                // A diagonal of more than one tube whose last tube is taken while others on it are
                // still free gets no credit for tubes beyond it.
                if (diagDakarStrait[i].Count() > 1 && diagDakarStrait[i].Last().IsAllocated && freeInDiagonal != 0)
                {
                    numFree = 0;
                }
                else
                {
                    // Otherwise, free tubes count when their Y exceeds that of the diagonal's last
                    // tube and their RowPosition is at most one above it.
                    numFree = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && td.Y > diagDakarStrait[i].Last().Y && !(td.RowPosition > diagDakarStrait[i].Last().RowPosition + 1)).Count();
                }
                
                // Example: 1 free tube on the diagonal plus 1 beyond it, against 3 remaining,
                // gives true.
                if (freeInDiagonal + numFree < TubesToBeAllocated)
                    return true;

                if (diagDakarStrait[i].Find(td => td == currentCircuit.TubeSingleCircuit.Last()) != null)
                    break;
            }

            return false;
        }

        /// <summary>
        /// Stores in sc.DiagonalCouple the diagonal traced from the circuit's first tube.
        /// </summary>
        private void DiagonAlley(SingleCircuitDAKAR sc)
        {
            sc.DiagonalCouple = DiagonAlley(sc.TubeSingleCircuit[0]);
        }

        /// <summary>
        /// Returns one entry per row index as {row index, tube index}, tracing a zig-zag diagonal
        /// through td. It steps from td's row down to row 0 and then up to the last row, and the
        /// tube index changes on every other step, depending on row parity and HighRow.
        /// </summary>
        private int[,] DiagonAlley(SingleTubeDAKAR td)
        {
            var Candidates_Primo_Tentativo_Accoppiamento_Diagonale = new int[RowsNumber, 2];
            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[td.RowPosition - 1, 0] = td.RowPosition - 1;
            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[td.RowPosition - 1, 1] = td.TubePosition - 1;

            // With HighRow, stepping down from one-based row k to index k - 2 lowers the tube
            // index by 1 (clamped at 0) when k - 1 is even, and keeps it when k - 1 is odd;
            // stepping up mirrors this. Example: td at row index 2, tube index 1 gives tube
            // indices 0, 0, 1, 1, 2 for rows 0 to 4.
            if (HighRow)
            {
                if (td.RowPosition > 1)
                {
                    for (var k = td.RowPosition; k > 1; k--)
                    {
                        if ((k - 1) % 2 == 0)

                        {
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] - 1;
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1] - 1;
                            if (Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] == -1)
                                Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] = 0;
                            if (Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] == -1)
                                Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = 0;
                        }
                        else
                        {
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] - 1;
                            if (Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] == -1)
                                Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = 0;

                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1];
                        }
                    }
                }


                for (var k = td.RowPosition; k < RowsNumber; k++)
                {
                    if ((k - 1) % 2 == 0)
                    {
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] + 1;
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1];
                    }
                    else
                    {
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] + 1;
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1] + 1;
                    }
                }
            }
            else
            {
                // Without HighRow the parity is reversed: the tube index drops on steps where k -
                // 1 is odd.
                if (td.RowPosition > 1)
                {
                    for (var k = td.RowPosition; k > 1; k--)
                    {
                        if ((k - 1) % 2 != 0)

                        {
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] - 1;
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1] - 1;
                        }
                        else
                        {
                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] - 1;
                            if (Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] == -1)
                                Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 0] = 0;

                            Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 2, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1];
                        }
                    }
                }


                for (var k = td.RowPosition; k < RowsNumber; k++)
                {
                    if ((k - 1) % 2 != 0)
                    {
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] + 1;
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1];
                    }
                    else
                    {
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 0] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 0] + 1;
                        Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k, 1] = Candidates_Primo_Tentativo_Accoppiamento_Diagonale[k - 1, 1] + 1;
                    }
                }
            }

            return Candidates_Primo_Tentativo_Accoppiamento_Diagonale;
        }

        /// <summary>
        /// Outside linear geometry, finds the tube whose one-based positions match (rowPPrec + 1,
        /// tubePPrec + 1), adds it to the circuit, marks it allocated and hands the circuit to
        /// SuperWonderfulDrawingHorizontalHe; with linear geometry nothing is added.
        /// </summary>
        private void SetNextHorizontalHe(SingleCircuitDAKAR sc, int rowIncrPrinc, ref int rowIncLoc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP,
            int currentCircuitIndex, int currentNumberTubesCircuit, bool skipWanderfulWall, bool isInSectorDown, bool isInSectorUp, bool last)
        {
            if (!Geometry.IsLinear)
            {
                sc.TubeSingleCircuit.Add(HePrimarySettings.TubesList.Find(td => td.RowPosition == rowPPrec + 1 && td.TubePosition == tubePPrec + 1));
                // Index 0 is the tube just added, because SetCircuitHorizontalHe calls this with
                // an empty tube list.
                sc.TubeSingleCircuit[0].IsAllocated = true;

                SuperWonderfulDrawingHorizontalHe(sc, currentNumberTubesCircuit, currentCircuitIndex, tubePPrec, rowPPrec);
            }
        }

        /// <summary>
        /// Builds circuits of one tube length until CircuitsTypeCurrent more of them exist beyond
        /// those already present. It stops early when the type's total target is met or all
        /// CircuitsNumber circuits exist. Example: with 2 circuits of this length already present
        /// and CircuitsTypeCurrent 3, the loop runs until 5 exist.
        /// </summary>
        private void SetCurrentTypeOfCircuitsHorizzontalHe(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, int CircuitsTypeNext,
            ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs,
            ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, bool MirrorPrec, bool check)
        {
            var counter = 0;
            var x = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

            // A CurrentCircuit shorter than TubesCircuitsType1, such as one SetCircuitHorizontalHe
            // kept when drawing threw, has every tube but its first released; the first stays
            // allocated.
            if (CurrentCircuit != null && CurrentCircuit.TubeSingleCircuit != null && CurrentCircuit.TubeSingleCircuit.Count < TubesCircuitsType1)
            {
                for (int i = 1; i < CurrentCircuit.TubeSingleCircuit.Count; i++)
                {
                    CurrentCircuit.TubeSingleCircuit[i].IsAllocated = false;
                }
            }

            var theoryCircuitTubes = TubesCircuitTypeCurrent;
            while (counter < CircuitsTypeCurrent + x)
            {
                // The count is refreshed on each pass because SetCircuitHorizontalHe and AddMirror
                // change circs.
                counter = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);
                // Type 1 stops at CircuitsType1, and any other length stops at CircuitsType2 when
                // that is positive; both compare the total count, not only the circuits added in
                // this call.
                if (TubesCircuitTypeCurrent == TubesCircuitsType1)
                    if (counter == CircuitsType1)
                        break;
                if (CircuitsType2 > 0 && TubesCircuitTypeCurrent != TubesCircuitsType1)
                    if (counter == CircuitsType2)
                        break;

                //Si creano i circuiti del tipo corrente
                SetCircuitHorizontalHe(TubesCircuitTypeCurrent, CircuitsTypeCurrent, CircuitsTypeNext, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos, rowIncr, tubeIncr,
                    circs);
                // Once circs holds CircuitsNumber circuits, the loop ends without adding a mirror.
                if (circs.Count == CircuitsNumber)
                {
                    break;
                }

                // AddMirror receives counter and MirrorPrec by ref, so its changes feed straight
                // into the loop condition.
                counter = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

                // Circuito speculare a se stesso per: Mandata-Ritorno e Ritorno-Mandata
                AddMirror(circs, false, ref MirrorPrec, ref counter, theoryCircuitTubes);
            }
        }

        /// <summary>
        /// Creates one circuit starting from the free tube with the lowest RowPosition among
        /// positions 1 and 2, ties broken by smallest Y, and appends it to circs. rowPosPrec and
        /// tubePosPrec are set to that tube's zero-based indices.
        /// </summary>
        private void SetCircuitHorizontalHe(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, int CircuitsTypeNext,
        ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs)
        {
            var rowIncrPrinc = rowIncr;
            var sc = new SingleCircuitDAKAR { TubeSingleCircuit = new List<SingleTubeDAKAR>() };

            var freeStartTubes = HePrimarySettings.TubesList
                .FindAll(tds => !tds.IsAllocated && !(tds.RowPosition > 2))
                .OrderBy(td => td.RowPosition).ThenBy(td => td.Y).ToList();
            
            // If no free tube is left in those rows, indexing the empty list throws before
            // CurrentCircuit changes.
            rowPosPrec = freeStartTubes[0].RowPosition - 1;
            tubePosPrec = freeStartTubes[0].TubePosition - 1;

            try
            {
                sc.Algorithm = "Vert_Air_Flow";

                // skipWanderfulWall is always true here, and the sector flags are read from the
                // freshly created circuit; rowIncrPrinc starts equal to rowIncr and is passed by
                // ref.
                SetNextHorizontalHe(sc, rowIncr, ref rowIncrPrinc, tubeIncr, rowPosPrec, tubePosPrec, ref rowPos, ref tubePos, circs.Count, TubesCircuitTypeCurrent, skipWanderfulWall: true,
                sc.IsInSectorDown, sc.IsInSectorUp, false);

                sc.AlgorithmEnum = CircuitGenType.VERTICALAIRFLOW;
            }
            catch (Exception)
            {
                // On failure the partial circuit becomes CurrentCircuit before rethrowing, so the
                // next SetCurrentTypeOfCircuitsHorizzontalHe call can release its tubes; it is not
                // added to circs.
                CurrentCircuit = sc;
                throw;
            }

            CurrentCircuit = sc;
            circs.Add(sc);

            // The circuit is already in circs and is CurrentCircuit when this throws, so a circuit
            // matching neither type length stays in the list.
            if (sc.TubeSingleCircuit.Count != TubesCircuitsType1 && sc.TubeSingleCircuit.Count != TubesCircuitsType2)
            {
                throw new CircuitNotClosedException();
            }
        }
    }
}
