/*
 * Builds and scores tube circuits on a grid of tubes indexed as Tubes[tube, row] with zero-based
 * indices, while each tube's RowPosition and TubePosition are one-based. GamesStarted rates a
 * finished set of circuits, and ManageChangeType can undo the last circuit and rebuild it with the
 * other tube count. SetNextStart picks where the next circuit begins. SetNext sends each step to
 * WonderfulWall, JumpOrNot or FiveCandidates. WonderfulWall uses OutTubePosition and RemainigTubes
 * to accept a candidate only if the circuit can still close, and SuperWonderfulWall rebuilds a
 * failing circuit from a tube list, retrying its recorded critical choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        #region METHODS

        /// <summary>
        /// The value of the current disposition of tubes in circuits.
        /// </summary>
        private double GamesStarted(List<SingleCircuitDAKAR> circs)
        {
            // The result adds a 1000 bonus for mirror symmetry to the sum of CircuitScore over all
            // circuits, so a mirrored layout outranks any layout without that bonus unless the
            // summed scores differ by more than 1000.
            double TotScore = 0;

            // The symmetry bonus is only checked when the row count is even.
            if (this.RowsNumber % 2 == 0)
            {
                bool mirrorWorkingPosition = true;
                if (circs != null && circs.Count > 0)
                {

                    foreach (var circ in circs)
                    {
                        // The out values are zero-based, so the +1 below turns them into the
                        // one-based positions stored on the tubes.
                        GetMirrorPosition(circ.TubeSingleCircuit[0], out int mirrorPositionRow, out int mirrorPositionTube);

                        // The mirror must be matched by some circuit's last tube: its TubePosition
                        // is compared with the first out value plus one and its RowPosition with
                        // the second plus one. A single circuit without such a partner cancels the
                        // bonus.
                        if (circs.Find(scd => scd.TubeSingleCircuit[scd.TubeSingleCircuit.Count - 1].TubePosition == mirrorPositionRow + 1 && scd.TubeSingleCircuit[scd.TubeSingleCircuit.Count - 1].RowPosition == mirrorPositionTube + 1) == null)
                        {
                            mirrorWorkingPosition = false;
                            break;
                        }
                    }

                    if (mirrorWorkingPosition)
                    {
                        // Reached only if every circuit found a partner, and never for an empty or
                        // null list.
                        TotScore += 1000;
                    }
                }

            }

            for (int i = 0; i < circs.Count; i++)
            {
                TotScore += CircuitScore(circs[i]);
            }

            return TotScore;
        }

        /// <summary>
        /// Control algorithm for switching to a configuration with circuits of type two.
        /// </summary>
        private bool ManageChangeType(int TubesCircuitTypeCurrent, ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<SingleCircuitDAKAR> circs, ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, bool MirrorPrec, ref bool changeType)
        {
            // Set only when the last circuit was actually removed and rebuilt, and returned to the
            // caller.
            bool actuChang = false;

            if (changeType)
            {
                // The conditional yields 2 exactly when the current length equals
                // TubesCircuitsType1, so this branch switches a type-one circuit to type two.
                if ((TubesCircuitTypeCurrent == TubesCircuitsType1 ? 2 : 1) == 2)
                {
                    // A swap is made only while fewer circuits than CircuitsType2 have the
                    // type-two length, so the quota is never exceeded.
                    if (circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitsType2).Count < CircuitsType2)
                    {
                        // The tubes of the last circuit are released before it is dropped, so that
                        // SetCircuit can use them again.
                        foreach (var item in circs.Last().TubeSingleCircuit)
                        {
                            item.IsAllocated = false;
                        }

                        circs.RemoveAt(circs.Count - 1);
                        actuChang = true;

                        // CurrentCircuit is only cleared when a type-one circuit is longer than
                        // half the rows, rounded up. For example, with 5 rows the limit is 3, so a
                        // type-one length of 4 clears it.
                        if (TubesCircuitsType1 > Math.Ceiling((double)RowsNumber / 2))
                        {
                            CurrentCircuit = null;
                        }

                        SetCircuit(TubesCircuitsType2, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos, rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector, ref changeType);

                        // The rebuilt circuit must have exactly the type-two length, otherwise
                        // CircuitNotClosedException is thrown.
                        if (CurrentCircuit.TubeSingleCircuit.Count != TubesCircuitsType2)
                        {
                            throw new CircuitNotClosedException();
                        }
                    }
                }
                else if (circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitsType1).Count < CircuitsType1)
                {
                    foreach (var item in circs.Last().TubeSingleCircuit)
                    {
                        item.IsAllocated = false;
                    }

                    circs.RemoveAt(circs.Count - 1);
                    actuChang = true;
                    CurrentCircuit = null;
                    SetCircuit(TubesCircuitsType1, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos, rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector, ref changeType);

                    // This check is looser than the one above: a rebuilt circuit of either length
                    // is accepted.
                    if (CurrentCircuit.TubeSingleCircuit.Count != TubesCircuitsType1 && CurrentCircuit.TubeSingleCircuit.Count != TubesCircuitsType2)
                    {
                        throw new CircuitNotClosedException();
                    }
                }
            }

            if (actuChang)
            {
                // The "_CT" suffix marks the rebuilt circuit's algorithm tag, so a changed circuit
                // can be told apart later.
                circs.Last().Algorithm += "_CT";
            }

            return actuChang;
        }

        /// <summary>
        /// Refresh the initial positions for the new circuit construction.
        /// </summary>
        private void SetNextStart(SingleTubeDAKAR previousStart, int rowIncr, int tubeIncr, ref int rowP, ref int tubeP)
        {
            // Any exception while walking the grid, such as an index that leaves the array, is
            // caught by the fallback below.
            try
            {
                rowP = 0;
                // The search starts in row 0 at the zero-based column of the previous circuit's
                // start tube.
                tubeP = previousStart.TubePosition - 1;

                // The loop is left through its breaks. It moves sideways by tubeIncr across
                // allocated tubes and steps into the next row when that row has room.
                while ((tubeP) + tubeIncr < TubesNumber - 1 || (tubeP) + tubeIncr > -1 || HePrimarySettings.Tubes[tubeP, rowP].IsAllocated)
                {
                    // With a single row, the walk just skips allocated tubes along row 0 until it
                    // finds a free one.
                    if (this.RowsNumber == 1)
                    {
                        if (HePrimarySettings.Tubes[tubeP, rowP].IsAllocated)
                        {
                            tubeP = (tubeP) + tubeIncr;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A free tube at the current position is itself the start.
                        if (!HePrimarySettings.Tubes[tubeP, rowP].IsAllocated)
                        {
                            break;
                        }

                        // When row 1 at this column is taken, the walk moves to the next column.
                        // Otherwise it steps one row by rowIncr and stops.
                        if (HePrimarySettings.Tubes[tubeP, (rowP) + 1].IsAllocated)
                        {
                            tubeP = (tubeP) + tubeIncr;
                        }
                        else
                        {
                            rowP = (rowP) + rowIncr;
                            break;
                        }

                        // This checks whether the next row is at the edge or already used, or the
                        // current tube has become free.
                        if (rowP + rowIncr == RowsNumber - 1 || rowP + rowIncr == -1 || HePrimarySettings.Tubes[tubeP, rowP + rowIncr].IsAllocated || !HePrimarySettings.Tubes[tubeP, rowP].IsAllocated)
                        {
                            // When not in HighRow mode and the tube one row over is still free,
                            // the start moves into that row.
                            if (!HePrimarySettings.Tubes[tubeP, rowP + rowIncr].IsAllocated && !HighRow)
                            {
                                rowP = rowP + rowIncr;
                                break;
                            }

                            // If the current tube is still allocated, the loop goes on to the next
                            // column. Otherwise that free tube becomes the start.
                            if (HePrimarySettings.Tubes[tubeP, rowP].IsAllocated)
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            rowP = (rowP) + rowIncr;
                            break;
                        }
                    }
                }

                // PoweredLines only grows, to the one-based row count that the chosen start
                // reaches.
                if (rowP + 1 >= this.PoweredLines)
                {
                    this.PoweredLines = rowP + 1;
                }
            }
            catch (Exception)
            {
                // The fallback takes the free tube with the lowest Y, then lowest X, in the first
                // two one-based rows, converted to zero-based indices.
                var list = HePrimarySettings.TubesList.FindAll(tds => !tds.IsAllocated && tds.RowPosition <= 2).OrderBy(tds => tds.Y).ThenBy(tds => tds.X).ToList();
                if (list[0] != null)
                {
                    rowP = list[0].RowPosition - 1;
                    tubeP = list[0].TubePosition - 1;
                }
            }
        }

        /// <summary>
        /// Main algorithm of power supply (it defines the type of next step and the potential candidates for the circuits construction).
        /// </summary>
        private void SetNext(SingleCircuitDAKAR sc, int rowIncrPrinc, ref int rowIncLoc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP, int currentCircuitIndex, int currentNumberTubesCircuit, bool skipWanderfulWall, bool isInSectorDown, bool isInSectorUp, bool last)
        {
            // For linear geometry nothing is changed, so rowP and tubeP keep the values the caller
            // passed.
            if (!this.Geometry.IsLinear)
            {
                // The wall logic is used when DakarStraitActivated is set, when the local and main
                // row steps cancel (such as 1 and -1), or when the circuit lacks exactly three
                // tubes and skipWanderfulWall is set.
                if (DakarStraitActivated || rowIncLoc + rowIncrPrinc == 0 ||
                    (sc.TubeSingleCircuit.Count == (currentNumberTubesCircuit) - 3 && skipWanderfulWall))
                {
                    if (skipWanderfulWall)
                    {
                        // Skipping the wall forces the row step downward before JumpOrNot places
                        // the tube.
                        rowIncLoc = -1;
                        JumpOrNot(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentNumberTubesCircuit, currentCircuitIndex, skipWanderfulWall, isInSectorDown);
                    }
                    else
                    {
                        WonderfulWall(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentCircuitIndex, currentNumberTubesCircuit, isInSectorDown, isInSectorUp);
                    }
                }
                else
                {
                    // In every other case the choice is made among the FiveCandidates options.
                    FiveCandidates(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentNumberTubesCircuit, currentCircuitIndex);
                }
            }
        }

        /// <summary>
        /// Determination of the based virtual position for the next if "JumpOrNot" instance not return "true".
        /// </summary>
        private int GetNextTube(int tubeInc, int rowPPrec, int tubePPrec)
        {
            int tube = 0;

            // Row parity decides whether the tube stays in the previous column or moves by
            // tubeInc, and HighRow swaps which parity moves.
            if (!this.HighRow)
            {
                if (rowPPrec % 2 != 0)
                {
                    tube = tubePPrec;
                }
                else
                {
                    // A move past TubesNumber leaves tube at 0. For example, with 10 tubes,
                    // tubeInc 1 and a previous column of 10, the sum is 11, so the result is 0.
                    if ((tubePPrec + tubeInc <= TubesNumber))
                    {
                        tube = tubePPrec + tubeInc;
                    }
                }
            }
            else
            {
                if (rowPPrec % 2 == 0)
                {
                    tube = tubePPrec;
                }
                else
                {
                    if ((tubePPrec + tubeInc <= TubesNumber))
                    {

                        tube = tubePPrec + tubeInc;
                    }
                }
            }

            // A column that lands exactly on TubesNumber is clamped to the last column. For
            // example, 9 + 1 = 10 becomes 9.
            if (tube >= TubesNumber)
            {
                tube = TubesNumber - 1;
            }

            return tube;
        }

        /// <summary>
        /// Conventional first tube coordinates (works like tube unallocated with 0.0 XSI coordinates).
        /// 
        /// 0 array position is for row position in the reactor-sector,
        /// 1 array position is for tube position in the reactor-sector.
        /// </summary>
        public int[] OutTubePosition(SingleCircuitDAKAR sc, int tubeInc)
        {
            int[] position = new int[2];
            position[0] = this.WpType.XAir == 0 ? RowsNumber - 1 : 0;

            // With second-row closure, free tubes in the last two one-based rows count as exits.
            // Otherwise only the last row counts.
            if (this.AdmitSecondRowClosure)
            {
                var tubeOutList = new List<SingleTubeDAKAR>();

                // The exit is the free candidate with the lowest Y. If no candidate is free,
                // indexing the empty list throws.
                tubeOutList = this.HePrimarySettings.TubesList.FindAll(td => td.RowPosition >= RowsNumber - 1 && !td.IsAllocated).OrderBy(td => td.Y).ToList();
                position[0] = tubeOutList[0].RowPosition - 1;
                // One-based positions are turned into zero-based indices for the returned pair.
                position[1] = tubeOutList[0].TubePosition - 1;

                return position;
            }
            else
            {
                var tubeOutList = new List<SingleTubeDAKAR>();

                tubeOutList = this.HePrimarySettings.TubesList.FindAll(td => td.RowPosition >= RowsNumber && !td.IsAllocated).OrderBy(td => td.Y).ToList();

                position[0] = tubeOutList[0].RowPosition - 1;
                position[1] = tubeOutList[0].TubePosition - 1;

                return position;
            }
        }

        /// <summary>
        /// Method useful to eval the number of tubes left for closure if a specified tube is allocated. Returns a 5 items array: item 1 is the
        /// number of tubes needed to reach the exit, items 2 and 3 are the tube and row positions when closure is possible (item 2 is -1 otherwise),
        /// item 4 is the candidate id.
        /// </summary>
        public int[] RemainigTubes(int tubeInc, int rowIncLoc, int rowOut, int tubeOut, int tubePos, int rowPos, int tubiRimasti, int idCurrentCandidate, bool skipWanderfulWall)
        {
            // Index 4 echoes the candidate id, and index 2 stays -1 unless closure turns out to be
            // reachable.
            int[] outVal = new int[5];
            outVal[4] = idCurrentCandidate;
            outVal[2] = -1;
            // The walk starts from the candidate tube itself, so it is counted in the total.
            List<SingleTubeDAKAR> remainingTubes = new List<SingleTubeDAKAR>() { this.HePrimarySettings.Tubes[tubePos, rowPos] };

            // It keeps going until the last tube collected lies in one of the last two one-based
            // rows.
            while (remainingTubes.Last().RowPosition < RowsNumber - 1)
            {
                // Each step takes the nearest free tube that is not behind the last one in X or Y,
                // with lowest Y first and then lowest X.
                var rimasti = HePrimarySettings.TubesList.FindAll(td =>
                                                            !td.IsAllocated &&
                                                            td != remainingTubes.Last() &&
                                                            td.X >= remainingTubes.Last().X &&
                                                            td.Y >= remainingTubes.Last().Y)
                                                            .OrderBy(td => td.Y)
                                                            .ThenBy(td => td.X).ToList();

                if (rimasti != null && rimasti.Count > 0)
                {
                    remainingTubes.Add(rimasti[0]);

                    // Reaching the last one-based row, or the tube the circuit must end on
                    // (CurrentLastTube), ends the walk early.
                    if (rimasti[0].RowPosition == RowsNumber || rimasti[0] == this.CurrentLastTube)
                    {
                        break;
                    }
                }
                else
                {
                    // When no tube lies ahead, the walk stops with whatever path it has, which can
                    // still satisfy the budget.
                    break;
                }
            }

            outVal[1] = remainingTubes.Count;

            // Closure counts as possible when the path needs no more tubes than remain. For
            // example, a path of 4 tubes fits a budget of 5, so indices 2 and 3 receive the
            // candidate's tube and row.
            if (outVal[1] <= tubiRimasti)
            {
                outVal[2] = tubePos;
                outVal[3] = rowPos;
            }

            return outVal;
        }

        /// <summary>
        /// General purpose procedure to find right diagonals when drawing WonderfulWall.
        /// </summary>
        private void WonderfulWall(SingleCircuitDAKAR sc, ref int rowIncLoc, int tubeInc, int rowPPrec, int tubePPrec, ref int rowP, ref int tubeP, int currentCircuitIndex, int currentNumberTubesCircuit, bool isInSectorDown, bool isInSectorUp)
        {
            int[] realOut;
            int TubeOnCurrentCircuit = sc.TubeSingleCircuit.Count();
            // This is the number of tubes the circuit still needs. It is the budget that every
            // RemainigTubes check below tests against.
            int tubiRimastiCand = currentNumberTubesCircuit - TubeOnCurrentCircuit;

            // The first choice is the same column two rows back. It is accepted without a closure
            // check, but row 0 is excluded by the strict > 0 test.
            if ((RowsNumber - 1 >= rowPPrec - 2 * rowIncLoc) && rowPPrec - 2 * rowIncLoc > 0 && !HePrimarySettings.Tubes[tubePPrec, rowPPrec - 2 * rowIncLoc].IsAllocated)
            {
                rowP = rowPPrec - 2 * rowIncLoc;
                tubeP = tubePPrec;
                return;
            }
            else if ((rowPPrec + 2 * rowIncLoc >= 0) && (rowPPrec + 2 * rowIncLoc <= RowsNumber - 1) && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + 2 * rowIncLoc].IsAllocated)
            {
                // While filling the triangular sector with the first circuit, the diagonal is
                // fixed to the first column where this case applies. The move is then allowed only
                // while the column stays at or left of that diagonal's zero-based tube in the
                // target row.
                if (((currentNumberTubesCircuit - sc.TubeSingleCircuit.Count) <= TubeInTriangSector) && currentCircuitIndex == 0)
                {
                    if (sc.DiagonalForTriangolIndex == -1)
                    {
                        sc.DiagonalForTriangolIndex = tubePPrec;
                    }

                    if (tubePPrec <= Diagonals[sc.DiagonalForTriangolIndex][rowPPrec + 2 * rowIncLoc].TubePosition - 1)
                    {
                        rowP = rowPPrec + 2 * rowIncLoc;
                        tubeP = tubePPrec;
                        realOut = OutTubePosition(sc, tubeInc);
                        // RemainigTubes returns -1 at index 2 when the exit cannot be reached
                        // within the budget, and the move is then dropped.
                        bool rimasti = RemainigTubes(tubeInc, rowIncLoc, realOut[0], realOut[1], tubeP, rowP, tubiRimastiCand, 1, false)[2] >= 0;
                        if (rimasti) { return; }
                    }

                }
                else if (isInSectorUp && sc.TubeSingleCircuit[0].TubePosition == 1 && currentNumberTubesCircuit < TubeInTriangSector)
                {
                    if (rowPPrec + 2 * rowIncLoc == sc.DiagonalCouple[rowPPrec + 2 * rowIncLoc, 0] && tubePPrec <= sc.DiagonalCouple[rowPPrec + 2 * rowIncLoc, 1])
                    {
                        rowP = rowPPrec + 2 * rowIncLoc;
                        tubeP = tubePPrec;
                        realOut = OutTubePosition(sc, tubeInc);
                        bool rimasti = RemainigTubes(tubeInc, rowIncLoc, realOut[0], realOut[1], tubeP, rowP, tubiRimastiCand, 1, false)[2] >= 0;
                        if (rimasti) { return; }
                    }
                }
                else
                {
                    if (sc.DiagonalForTriangolIndex == -1)
                    {
                        // Here a is the tube count of the remaining rows, capped at twice the row
                        // count. For example, with 4 rows and a previous row of 2, a = min(8, 5) =
                        // 5.
                        var a = Math.Min(2 * RowsNumber, 2 * (RowsNumber - rowPPrec) + 1);
                        var b = currentNumberTubesCircuit - sc.TubeSingleCircuit.Count;

                        // Both tests hold only when b equals a, so the move is taken when the
                        // tubes left exactly fill the remaining rows. With a = 5, only b = 5
                        // passes.
                        if (a % b == 0 && b >= a)
                        {
                            if (((rowPPrec + 2 * rowIncLoc >= 0) && (rowPPrec + 2 * rowIncLoc <= RowsNumber - 1)) && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + 2 * rowIncLoc].IsAllocated)
                            {
                                rowP = rowPPrec + 2 * rowIncLoc;
                                tubeP = tubePPrec;
                                realOut = OutTubePosition(sc, tubeInc);
                                bool rimasti = RemainigTubes(tubeInc, rowIncLoc, realOut[0], realOut[1], tubeP, rowP, tubiRimastiCand, 1, false)[2] >= 0;
                                if (rimasti) { return; }
                            }
                        }
                        else if (rowPPrec + 2 * rowIncLoc == sc.DiagonalCouple[rowPPrec + 2 * rowIncLoc, 0] && (decimal)tubePPrec < Math.Round(((decimal)currentNumberTubesCircuit / (decimal)RowsNumber), MidpointRounding.AwayFromZero) + sc.DiagonalCouple[rowPPrec + 2 * rowIncLoc, 1])
                        {
                            // In the upper sector, a short circuit must also stay within
                            // DiagonalEndOfSector when that table exists.
                            if (!isInSectorUp || currentNumberTubesCircuit > TubeInTriangSector || DiagonalEndOfSector == null || tubePPrec <= DiagonalEndOfSector[rowPPrec + 2 * rowIncLoc, 1])
                            {
                                rowP = rowPPrec + 2 * rowIncLoc;
                                tubeP = tubePPrec;
                                realOut = OutTubePosition(sc, tubeInc);
                                bool rimasti = RemainigTubes(tubeInc, rowIncLoc, realOut[0], realOut[1], tubeP, rowP, tubiRimastiCand, 1, false)[2] >= 0;
                                if (rimasti) { return; }
                            }
                        }
                    }
                }
            }

            // In the lower sector, no single-row moves are tried: the step is forced downward and
            // JumpOrNot decides.
            if (isInSectorDown)
            {
                rowIncLoc = -1;
                JumpOrNot(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentNumberTubesCircuit, currentCircuitIndex, false, isInSectorDown);
                return;
            }

            // Near the end of the circuit, single-row steps are tried: first one row back in the
            // column from GetNextTube, without a closure check.
            if ((rowPPrec - rowIncLoc <= RowsNumber - 1) && !isInSectorDown && (currentNumberTubesCircuit - sc.TubeSingleCircuit.Count) < TubeInTriangSector)
            {
                int momTub = GetNextTube(tubeInc, rowPPrec, tubePPrec);

                if (!HePrimarySettings.Tubes[momTub, rowPPrec - rowIncLoc].IsAllocated)
                {
                    tubeP = momTub;
                    rowP = rowPPrec - rowIncLoc;
                    return;
                }
                else if ((rowPPrec + rowIncLoc >= 0) && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + rowIncLoc].IsAllocated)
                {
                    tubeP = tubePPrec;
                    rowP = rowPPrec + rowIncLoc;

                    realOut = OutTubePosition(sc, tubeInc);

                    bool rimasti = RemainigTubes(tubeInc, rowIncLoc, realOut[0], realOut[1], tubeP, rowP, tubiRimastiCand, 1, false)[2] >= 0;

                    if (rimasti)
                    {
                        return;
                    }
                }
            }

            // When nothing was accepted, JumpOrNot chooses with skipping disabled. Because rowP
            // and tubeP are ref parameters, a rejected candidate written above may still be in
            // them when this runs.
            JumpOrNot(sc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec, ref rowP, ref tubeP, currentNumberTubesCircuit, currentCircuitIndex, false, isInSectorDown);
        }
        
        /// <summary>
        /// This procedure react when wonderful wall algorithm is about to fail.
        /// </summary>
        private void SuperWonderfulWall(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, int indexCurrentCircuit, bool avoidSuperSuper, ref List<SingleTubeDAKAR> tubes, ref SingleTubeDAKAR lastTubeAdded)
        {
            List<SingleTubeDAKAR> diagTubes = new List<SingleTubeDAKAR>();
            List<SingleTubeDAKAR> criticalChoices = new List<SingleTubeDAKAR>();
            bool ok = false;
            bool diagFinded = false;

            // The SSW attempt runs unless the caller opts out, and it works on a copy so that the
            // caller's tubes stay intact until it succeeds.
            if (!avoidSuperSuper)
            {
                sc.Algorithm = "SSW";
                sc.AlgorithmEnum = CircuitGenType.SSW;

                ok = true;
                SuperSuperActivated = true;

                List<SingleTubeDAKAR> localTubList = new List<SingleTubeDAKAR>();

                localTubList.AddRange(tubes);

                //When ((distTubFound) % Geometry.HalfTubePitch) != 0 it is possible that the last tube
                //of the previous circuit is not allocated so it can be possible that the next tube related
                //to the distance modulus HalfTubePich will be powered out of any possible power supply.
                //The first analog alternative special case is checked by this code.
                if ((int)(((this.CurrentLastTube.Y)
                                    - (sc.TubeSingleCircuit[0].Y)) / this.Geometry.HalfTubePitch) % 2 != 0)
                {
                    // The diagonal search is only considered for the last two circuits and when
                    // the caller supplied tubes.
                    if (indexCurrentCircuit >= CircuitsNumber - 2 && tubes.Count > 0)
                    {
                        List<SingleTubeDAKAR> freeDiagTubes = new List<SingleTubeDAKAR>();

                        foreach (var tdDiag in this.CurrentLastTube.Diagonal)
                        {
                            // This gathers free tubes lying below each tube of the last tube's
                            // diagonal, in the same row.
                            freeDiagTubes.AddRange(HePrimarySettings.TubesList
                                .FindAll(td => !td.IsAllocated && td.Y < tdDiag.Y && td.RowPosition == tdDiag.RowPosition));
                        }

                        // Too many such tubes rule the diagonal out. For example, a 10-tube
                        // circuit allows at most 13 of them.
                        if (freeDiagTubes.Count > currentNumberTubesCircuit * 1.3)
                        {
                            diagFinded = false;
                        }
                        else
                        {
                            diagFinded = true;
                        }
                    }
                }

                if (diagFinded)
                {
                    SuperSuperWonderfulFinding(sc, currentNumberTubesCircuit, indexCurrentCircuit, ref localTubList, lastTubeAdded, diagTubes, true);

                }

                // This compares the caller's original list with the length less one, since the
                // local list may have changed above.
                if (tubes.Count < currentNumberTubesCircuit - 1)
                {
                    //Hypothetical wonderful wall too big: supersuper failing.
                    if (!diagFinded || localTubList == null || localTubList.Count < currentNumberTubesCircuit - 1 || !localTubList.Contains(CurrentLastTube))
                    {
                        localTubList.Clear();
                        localTubList.AddRange(tubes);

                        SuperSuperWonderfulFinding(sc, currentNumberTubesCircuit, indexCurrentCircuit, ref localTubList, lastTubeAdded, diagTubes, false);
                    }
                }

                tubes.Clear();
                // The caller's list now holds the SSW result.
                tubes.AddRange(localTubList);//local implementation of tubes variable.
            }

            // If the list is still short, this falls back to the SW search, which replaces the
            // caller's list reference.
            if (tubes == null || tubes.Count() < currentNumberTubesCircuit - 1)
            {
                sc.Algorithm = "SW";
                sc.AlgorithmEnum = CircuitGenType.SW;

                if (ok)//If supersuper is activated and failed, then deactivate it.
                {
                    // The flag is cleared only if this call set it, so a flag set elsewhere is
                    // left as it was.
                    this.SuperSuperActivated = false;
                }

                tubes = SuperWonderfulFinding(sc, currentNumberTubesCircuit, indexCurrentCircuit, diagTubes);
            }

            if (FlyHigh || CriticalDiagActivated)
            {
                // The last planned tube (highest Y, then X) is swapped for the lowest free tube on
                // its diagonal that lies below CurrentLastTube and is not already planned. An
                // empty list makes this indexing throw.
                SingleTubeDAKAR tdLastR = tubes.OrderByDescending(td => td.Y).ThenByDescending(td => td.X).ToList()[0];
                List<SingleTubeDAKAR> lastDiag = tdLastR.Diagonal.FindAll(td => !td.IsAllocated && td.Y < CurrentLastTube.Y).OrderBy(td => td.Y).ToList();

                for (int i = 0; i < lastDiag.Count; i++)
                {
                    if (!tubes.Contains(lastDiag[i]))
                    {
                        tubes.Add(lastDiag[i]);
                        tubes.Remove(tdLastR);
                        break;
                    }
                }
            }

            List<SingleTubeDAKAR> retryTubes = new List<SingleTubeDAKAR>();
            // The snapshot is taken before drawing, so retries start from the planned tubes rather
            // than from what the first drawing consumed.
            retryTubes.AddRange(tubes);

            try
            {
                SuperWonderfulDrawing(sc, currentNumberTubesCircuit, indexCurrentCircuit, tubes, ref criticalChoices, true, diagFinded);
            }
            catch (Exception)
            {
            }
            finally
            {
                // A retry is needed when the circuit is short or does not end in the last two
                // one-based rows.
                if (sc.TubeSingleCircuit.Count < currentNumberTubesCircuit || sc.TubeSingleCircuit.Last().RowPosition < RowsNumber - 1)
                {
                    if (criticalChoices.Count > 0)
                    {
                        // Each retry undoes one more critical choice, newest first. The loop ends
                        // on the first drawing that does not throw, or when no choices are left.
                        while (criticalChoices.Count > 0)
                        {
                            try
                            {
                                SuperWonderfulDrawing(sc, currentNumberTubesCircuit, indexCurrentCircuit, retryTubes, ref criticalChoices, false, diagFinded);
                                break;
                            }
                            catch (Exception)
                            {
                                // Every tube except the circuit's first is released and returned
                                // to the retry pool. The i-- keeps the index on the element
                                // shifted into the removed slot.
                                for (int i = 1; i < sc.TubeSingleCircuit.Count; i++)
                                {
                                    sc.TubeSingleCircuit[i].IsAllocated = false;
                                    retryTubes.Add(sc.TubeSingleCircuit[i]);
                                    sc.TubeSingleCircuit.RemoveAt(i);
                                    i--;
                                }

                                criticalChoices.RemoveAt(criticalChoices.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        #endregion METHODS
    }
}
