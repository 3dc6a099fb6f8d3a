/*
 * Builds Alverio circuits on the shared tube grid HePrimarySettings.Tubes, which is indexed [tube,
 * row] from 0, so each index is one less than the tube's 1-based TubePosition or RowPosition.
 * SetCurrentTypeOfCircuitsAlverio calls SetCircuitAlverio once per circuit. SetCircuitAlverio
 * picks a start tube and then asks SetNextAlverio for each following tube; CandidateAlverio steps
 * in when a proposed tube is taken or closed. Each tube is marked IsAllocated as it joins a
 * circuit, and that flag on the shared grid is what keeps circuits from overlapping. Two circuit
 * sizes (TubesCircuitsType1/2, counts CircuitsType1/2) are built, and the current size is swapped
 * through ref parameters once its count is reached. CorrectCircuitOrder orients a finished circuit
 * against the inlet side, and the GetString methods print circuits as 1-based tube/row pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static QuareTro.DakarPrimarySettings;
using System.Runtime.CompilerServices;

namespace QuareTro
{
    /// <summary>
    /// Moduo che calcola eventuali circuiti di un <see cref="DakarPrimarySettings"/>
    /// Tratto da CircuitSolverMN
    /// </summary>
    public partial class BaseCircuitSolver
    {
        #region Prop

        /// <summary>
        /// Holds a single settable Cancel flag.
        /// </summary>
        private class Token
        {
            public bool Cancel { get; set; }
        }
        #endregion
     
        /// <summary>
        /// Builds circuits until circs holds CircuitsTypeCurrent circuits of
        /// TubesCircuitTypeCurrent tubes; circs is the output list, and the ref row/tube positions
        /// are updated by each build and handed to the next one.
        /// </summary>
        private void SetCurrentTypeOfCircuitsAlverio(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, int CircuitsTypeNext,
                               ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos,
                               int rowIncr, int tubeIncr, List<QuareTro.SingleCircuitDAKAR> circs)
        {
            int icpCircTypeCount = 0;

            int countType1 = Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

            // A CurrentCircuit shorter than TubesCircuitsType1 has every tube but its first
            // released, so those tubes can be chosen again while its first tube stays allocated.
            if (CurrentCircuit != null && CurrentCircuit.TubeSingleCircuit != null && CurrentCircuit.TubeSingleCircuit.Count < TubesCircuitsType1)
            {
                for (int i = 1; i < CurrentCircuit.TubeSingleCircuit.Count; i++)
                {
                    CurrentCircuit.TubeSingleCircuit[i].IsAllocated = false;
                }
            }

            // Circuits of the current size are recounted after each build, because
            // SetCircuitAlverio adds to circs and may switch the current size through its ref
            // parameters.
            while (Math.Max(0, circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count) < CircuitsTypeCurrent)
            {
                // icpCircTypeCount is not changed inside this loop, so with it at 0 the type-1
                // test stops the loop at once only when CircuitsType1 is 0.
                if (TubesCircuitTypeCurrent == this.TubesCircuitsType1)
                {
                    if (icpCircTypeCount == this.CircuitsType1)
                        break;
                }
                else
                {
                    if (this.CircuitsType2 > 0 && icpCircTypeCount == this.CircuitsType2)
                        break;
                }

                int circnum2 = TubesCircuitTypeCurrent != this.TubesCircuitsType1 ? this.CircuitsType1 : this.CircuitsType2;
                int circnum3 = TubesCircuitTypeCurrent != this.TubesCircuitsType1 ? this.CircuitsType2 : this.CircuitsType1;
                int tubecircuitsTypeNext = TubesCircuitTypeCurrent == this.TubesCircuitsType1 ?
                            this.TubesCircuitsType2 : this.TubesCircuitsType1;

                var circsNext = circs.FindAll(c => c.TubeSingleCircuit.Count == tubecircuitsTypeNext).Count;

                // Each call appends one circuit to circs or throws, and a throw ends the whole
                // loop.
                SetCircuitAlverio(ref TubesCircuitTypeCurrent, ref CircuitsTypeCurrent, CircuitsTypeNext,
                        ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos,
                        rowIncr, tubeIncr, circs);

            }

        }

        /// <summary>
        /// Builds one circuit of TubesCircuitTypeCurrent tubes, allocating each tube as it is
        /// added, appends it to circs and, once that size's count is reached, switches the current
        /// size and count through the ref parameters.
        /// </summary>
        private void SetCircuitAlverio(ref int TubesCircuitTypeCurrent, ref int CircuitsTypeCurrent, int CircuitsTypeNext,
                                   ref int rowPosPrec, ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr, List<QuareTro.SingleCircuitDAKAR> circs)
        {
            int rowIncrLocal = rowIncr;
            int tubesInCurrentCircuit = TubesCircuitTypeCurrent;
            var circuitsCount = CircuitsNumber;
            int circCounter = circs.Count;
            int maxCounter = 200;
            var tubesCurrCircList = new List<SingleTubeDAKAR>();
            SingleCircuitDAKAR sc = new SingleCircuitDAKAR() { TubeSingleCircuit = new List<SingleTubeDAKAR>() };

            // Later circuits start from a position that SetNextStart derives from the first tube
            // of the last circuit built.
            if (circs.Count > 0)
            {
                SetNextStart(circs[circs.Count - 1].TubeSingleCircuit[0], rowIncr, tubeIncr, ref rowPos, ref tubePos);
            }
            else
            {
                // The first circuit starts at the free, open tube with the lowest Y, ties broken
                // by the lowest X; if no such tube exists, indexing [0] throws.
                var tubesShuffle = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && !td.Closed);
                var tubesOrdered = tubesShuffle.OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
                SingleTubeDAKAR firstTube = tubesOrdered[0];
                // TubePosition and RowPosition are 1-based while Tubes is indexed from 0, hence
                // the minus one.
                tubePos = firstTube.TubePosition - 1;
                rowPos = firstTube.RowPosition - 1;
            }
            // The start is marked before the walk so the checks in SetNextAlverio see it as taken.
            HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
            sc.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);

            var tubeListCoilMap = new List<SingleTubeDAKAR>();
            SingleTubeDAKAR singleTube = new SingleTubeDAKAR();

            // The Prec positions always hold the last tube added; SetNextAlverio proposes the next
            // tube relative to them.
            rowPosPrec = rowPos;
            tubePosPrec = tubePos;

            // Integer division: 10 tubes over 4 rows gives 2 tubes per row, passed on as the
            // per-row target for tubesBusyAfterJump.
            int tubesPerRow = (TubesCircuitTypeCurrent / RowsNumber);
            int odd = (tubesInCurrentCircuit - tubesPerRow * RowsNumber) / 2;
            int sectoJump = 0;

            // The start is already in, so size - 1 steps give a circuit of exactly
            // TubesCircuitTypeCurrent tubes; sectoJump is the reference row, kept across steps and
            // starting at 0 for each circuit, and circs.Count is passed both as the circuit index
            // and as circCounter.
            for (int i = 0; i < TubesCircuitTypeCurrent - 1; i++)
            {
                sc.Algorithm = "Alverio";
                SetNextAlverio(sc, rowIncr, ref rowIncrLocal, tubeIncr, rowPosPrec, tubePosPrec,
                         ref rowPos, ref tubePos,
                         circs.Count, TubesCircuitTypeCurrent, tubesPerRow, ref sectoJump, circCounter);

                sc.AlgorithmEnum = CircuitGenType.ALVERIO;

                // A proposed tube that is already taken aborts the build; tubes added to sc before
                // it stay allocated, and sc is not added to circs.
                if (HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated)
                {
                    throw new Exception();
                }
                HePrimarySettings.Tubes[tubePos, rowPos].IsAllocated = true;
                sc.TubeSingleCircuit.Add(HePrimarySettings.Tubes[tubePos, rowPos]);

                rowPosPrec = rowPos;
                tubePosPrec = tubePos;
            } // end for circuit tube number

            // The circuit must end in one of the two highest-index rows: with RowsNumber 4, a last
            // RowPosition of 1 or 2 throws, while 3 or 4 passes.
            if (sc.TubeSingleCircuit.Last().RowPosition < RowsNumber - 1)
            {
                throw new Exception(); // attenzione!!!
            }

            circs.Add(sc);
            // Counted with the size captured before any swap, so the comparison uses the size this
            // circuit was built with.
            int circsCurrSizeCount = circs.FindAll(td => td.TubeSingleCircuit.Count == tubesInCurrentCircuit).Count;
            // Which size comes next is decided by comparing the circuit count with CircuitsType1,
            // not the tube count.
            if (circsCurrSizeCount == CircuitsTypeCurrent)
            {
                if (CircuitsTypeCurrent == CircuitsType1)
                {
                    CircuitsTypeCurrent = CircuitsType2; TubesCircuitTypeCurrent = TubesCircuitsType2;
                }
                else
                {
                    CircuitsTypeCurrent = CircuitsType1; TubesCircuitTypeCurrent = TubesCircuitsType1;
                }
                List<SingleTubeDAKAR> tubesBottomBusy = HePrimarySettings.TubesList.FindAll(tds => !tds.IsAllocated && tds.RowPosition <= 3).OrderBy(td => td.Y).ThenBy(td => td.X).ToList();
            }
        }

        // elenca le righe di tubi di HP
        private void SetNextAlverio(SingleCircuitDAKAR sc, int rowIncrPrinc, ref int rowIncLoc, int tubeInc, int rowPPrec, int tubePPrec,
                           ref int rowP, ref int tubeP, int currentCircuitIndex, int currentNumberTubesCircuit, double tubesForRow, ref int rowR, int indexCircuit)
        {
            // Proposes the next tube for a circuit by writing tubeP and rowP; rowR is the
            // reference row the walk returns to, and only some branches move it. The branches are
            // tried in order and the first that applies wins.
            int tubesBusyAfterJump = 0;
            int rowRTemp = rowR;
            // GetNextTube's result is kept in TubePnextTube because tubeP is overwritten by later
            // branches.
            int TubePnextTube = tubeP = GetNextTube(tubeInc, rowPPrec, tubePPrec);  // tubo dopo quello attuale
            // When there is more than one circuit and this is the last one, SetNext proposes the
            // tube, which is then refined here.
            if (CircuitsNumber != 1 && indexCircuit + 1 == CircuitsNumber)
            {
                // This skips only the case where the previous tube is the last in an odd-index row
                // and the row two further is missing or taken.
                if (tubePPrec != TubesNumber - 1 || rowPPrec % 2 == 0 ||
                        (rowPPrec + 2 < RowsNumber && !HePrimarySettings.Tubes[tubePPrec, rowPPrec + 2].IsAllocated))
                {
                    SetNext(sc, rowIncrPrinc, ref rowIncLoc, tubeInc, rowPPrec, tubePPrec,
                                     ref rowP, ref tubeP, currentCircuitIndex, currentNumberTubesCircuit, true, true, false, false);
                    int rowTemp = rowP;
                    int tubeTemp = tubeP;
                    // RowPosition < rowPPrec + 1 keeps rows with a lower index than the previous
                    // one, and Y must lie between the previous tube and SetNext's proposal; the
                    // lowest Y then the highest X wins, otherwise SetNext's proposal stands.
                    List<SingleTubeDAKAR> rowL = HePrimarySettings.TubesList.FindAll(td => td.RowPosition < rowPPrec + 1 && td.Y >= HePrimarySettings.Tubes[tubePPrec, rowPPrec].Y && td.Y <= HePrimarySettings.Tubes[tubeTemp, rowTemp].Y && !td.IsAllocated && !td.Closed)
                                              .OrderBy(td => td.Y).ThenByDescending(td => td.X).ToList();
                    if (rowL.Count() > 0)
                    {
                        tubeP = rowL[0].TubePosition - 1;
                        rowP = rowL[0].RowPosition - 1;
                    }
                    // Returning here bypasses the taken/closed check at the end, so an allocated
                    // tube would only be caught by the exception in SetCircuitAlverio.
                    return;
                }
            }
            // If the next row is taken just before the next tube, the walk moves to the next row
            // at the same tube index, provided that tube is free and open and the row after is
            // either missing or taken at TubePnextTube.
            if (TubePnextTube > 0 && rowPPrec + 1 < RowsNumber && HePrimarySettings.Tubes[TubePnextTube - 1, rowPPrec + 1].IsAllocated)
            {
                if (rowPPrec + 2 >= RowsNumber)
                {
                    if (!HePrimarySettings.Tubes[tubeP, rowPPrec + 1].IsAllocated && !HePrimarySettings.Tubes[tubeP, rowPPrec + 1].Closed)
                    {
                        rowP = rowR = rowPPrec + 1;
                        return;
                    }
                }
                else if (HePrimarySettings.Tubes[TubePnextTube, rowPPrec + 2].IsAllocated && !HePrimarySettings.Tubes[tubeP, rowPPrec + 1].IsAllocated && !HePrimarySettings.Tubes[tubeP, rowPPrec + 1].Closed)
                {
                    rowP = rowR = rowPPrec + 1;
                    return;
                }

            }

            // Counts circuit tubes already on the row past rowR while still on rowR, or on rowR
            // itself otherwise, to compare against tubesForRow.
            if (sc.TubeSingleCircuit.Count > 0)
            {
                if (rowPPrec == rowR)
                    tubesBusyAfterJump = sc.TubeSingleCircuit.FindAll(td => td.IsAllocated && td.RowPosition - 1 == rowRTemp + 1).Count;
                else
                    tubesBusyAfterJump = sc.TubeSingleCircuit.FindAll(td => td.IsAllocated && td.RowPosition - 1 == rowRTemp).Count;
            }

            // Reaching the last tube of an odd-index row restarts from the free, open tube with
            // the lowest Y, and the row moves by one; an empty candidate list throws at index 0.
            if (tubePPrec == TubesNumber - 1 && rowPPrec % 2 != 0)
            {
                var candidates = HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && !td.Closed).OrderBy(td => td.Y).ToList();


                tubeP = candidates[0].TubePosition - 1;

                // With HighRow, rowPPrec 1 goes to row 2 if Tubes[tubeP, 2] is free, otherwise to
                // row 0.
                if (HighRow)
                {
                    if ((rowPPrec + 1) % 2 == 0 && rowPPrec + 1 < RowsNumber && !HePrimarySettings.Tubes[tubeP, rowPPrec + 1].IsAllocated)
                        rowP = rowR = rowPPrec + 1;
                    else
                        rowP = rowR = rowPPrec - 1;
                }
                else
                {
                    // rowPPrec is odd here, so rowPPrec + 1 is even: for rowPPrec 3 the test fails
                    // and the row becomes 2.
                    if ((rowPPrec + 1) % 2 != 0 && rowPPrec + 1 < RowsNumber)
                        rowP = rowR = rowPPrec + 1;
                    else
                        rowP = rowR = rowPPrec - 1;
                }
            }
            else if (tubesBusyAfterJump < tubesForRow || (rowPPrec == RowsNumber - 1 && sc.TubeSingleCircuit.Count < currentNumberTubesCircuit))
            {
                // While still on the reference row, the walk either steps one tube along it or
                // moves to a neighbouring row without changing rowR, so the step after returns to
                // rowR.
                if (rowPPrec == rowR)
                {
                    // With an odd number of tubes left on the last row, the walk stays in the row
                    // if enough tubes lie ahead: 6 tubes, 3 placed, previous tube index 2,
                    // TubesNumber 8 gives 3 < 5, so tube 3 on the same row; otherwise it moves up
                    // to rowR - 1 at the tube from GetNextTube.
                    if ((currentNumberTubesCircuit - sc.TubeSingleCircuit.Count) % 2 != 0 && rowPPrec == RowsNumber - 1)
                    {
                        if ((tubePPrec + 1 < TubesNumber) && (currentNumberTubesCircuit - sc.TubeSingleCircuit.Count < TubesNumber - (tubePPrec + 1)))
                        {
                            rowP = rowR;
                            tubeP = tubePPrec + 1;
                        }
                        else
                        {
                            rowP = rowR - 1;
                        }
                    }
                    else if (rowPPrec == RowsNumber - 1 || HePrimarySettings.Tubes[tubeP, rowR + 1].IsAllocated)
                    {
                        // On the last row, or when the next-index row is taken, the walk goes to
                        // rowR - 1 if there is no tube further along or that row is free there;
                        // otherwise it steps one tube along rowR.
                        if (tubePPrec + 1 >= TubesNumber || (rowR - 1 >= 0 && !HePrimarySettings.Tubes[tubeP, rowR - 1].IsAllocated))
                        {
                            rowP = rowR - 1;
                        }
                        else
                        {
                            rowP = rowR;
                            tubeP = tubePPrec + 1;
                        }
                    }
                    else
                    {
                        // rowR + 1 exists here, because the last-row case was handled above.
                        rowP = rowR + 1;
                    }
                }
                else
                {
                    // Away from the reference row, the next tube returns to rowR at the tube from
                    // GetNextTube.
                    rowP = rowR;
                }
            }

            else if (rowPPrec > 0 && HePrimarySettings.Tubes[TubePnextTube, rowPPrec + 1].IsAllocated) // salta una riga
            {
                // With the row quota met and the next-index row taken at the next tube, the
                // reference row itself moves down one.
                rowP = rowR = rowPPrec - 1;
            }
            else
            {
                // Otherwise the reference row advances by one.
                rowP = rowR = rowPPrec + 1;   // la riga passa al successivo dove è possibile
            }

            // From the third circuit on (at least two already in circs), a free tube with the same
            // Y two rows further is preferred: for rowP 1 that is RowPosition 4, index 3; Find
            // returns the first such tube in TubesList order.
            if (indexCircuit > 1 && indexCircuit < CircuitsNumber) // selezione della prima posizione buona tubo/row !
            {
                rowRTemp = rowP;
                SingleTubeDAKAR candidate = HePrimarySettings.TubesList.Find(td => !td.IsAllocated &&
                                td.Y == HePrimarySettings.Tubes[TubePnextTube, rowRTemp].Y && td.RowPosition == HePrimarySettings.Tubes[TubePnextTube, rowRTemp].RowPosition + 2);
                if (candidate != null)
                {
                    rowP = candidate.RowPosition - 1;
                    tubeP = candidate.TubePosition - 1;
                }
            }

            // A proposed tube that is taken or closed is replaced through CandidateAlverio, which
            // never looks at more than one alternative.
            if (HePrimarySettings.Tubes[tubeP, rowP].IsAllocated || HePrimarySettings.Tubes[tubeP, rowP].Closed)
            {
                // forza il tubo successivo ad essere libero!
                CandidateAlverio(ref tubeP, ref rowP, ref rowR, rowPPrec, tubePPrec);
            }

        }

        /// <summary>
        /// Tries the row on the other side of the previous tube first and otherwise moves one tube
        /// along in the previous row. Neither choice is checked again here, so a taken tube
        /// surfaces as the exception in SetCircuitAlverio.
        /// </summary>
        private void CandidateAlverio(ref int tubeP, ref int rowP, ref int rowR, int rowPPrec, int tubePPrec)
        {
            // Only the move to the other row updates rowR; stepping along the previous row leaves
            // it. The other row is tested for IsAllocated only, not Closed.
            if (rowP < rowPPrec)
            {
                if (rowPPrec + 1 < RowsNumber && !HePrimarySettings.Tubes[tubeP, rowPPrec + 1].IsAllocated)
                {
                    rowP = rowR = rowPPrec + 1;
                }
                else
                {
                    rowP = rowPPrec;
                    tubeP = tubePPrec + 1;
                }
            }
            else
            {
                if (rowPPrec - 1 >= 0 && !HePrimarySettings.Tubes[tubeP, rowPPrec - 1].IsAllocated)
                {
                    rowP = rowR = rowPPrec - 1;
                }
                else
                {
                    rowP = rowPPrec;
                    tubeP = tubePPrec + 1;
                }
            }
        }

        /// <summary>
        /// Ordina i tubi in un solo verso. Se il verso è contrario ai parametri, questo viene invertito.
        /// </summary>
        /// <param name="controlOrder">Se con la posizione dell'inlet le posisioni in riga risulti (x)orientata nel non giusto verso</param>
        /// <returns></returns>
        public bool CorrectCircuitOrder(SingleCircuitDAKAR sc, ref bool controlOrder)
        {
            // Returns true only when the circuit was reversed; controlOrder is only ever set to
            // true, so its starting value must come from the caller. Circuits of 0 or 1 tubes are
            // left as they are and return false.
            var correct = false;
            if (sc.TubeSingleCircuit.Count > 1)
            {
                // With one row, YInlet 0 wants TubePosition to rise from first to last tube, any
                // other YInlet wants it to fall; e.g. positions 5..2 with YInlet 0 are reversed to
                // 2..5.
                if (RowsNumber == 1)
                {
                    if (this.WpType.YInlet == 0) //left
                    {
                        if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                        {
                            sc.TubeSingleCircuit.Reverse();
                            correct = true;
                        }
                    }
                    else
                    {
                        if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                        {
                            sc.TubeSingleCircuit.Reverse();
                            correct = true;
                        }

                    }
                }
                else
                {
                    // With XInlet 0, RowPosition should rise from first to last tube.
                    if (this.WpType.XInlet == 0) // top
                    {
                        if (sc.TubeSingleCircuit[0].RowPosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition)
                        {
                            sc.TubeSingleCircuit.Reverse();

                            // After reversing, controlOrder flags tube positions that run against
                            // the YInlet side: rows 4..1 with tubes 2..5 become rows 1..4 with
                            // tubes 5..2, and 5 > 2 sets it when YInlet is 0.
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }

                            }

                            correct = true;
                        }
                        else if (sc.TubeSingleCircuit[0].RowPosition == sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition)
                        {
                            // When the circuit starts and ends on the same row, only TubePosition
                            // decides, as in the one-row case.
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    sc.TubeSingleCircuit.Reverse();
                                    correct = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    sc.TubeSingleCircuit.Reverse();
                                    correct = true;
                                }

                            }
                        }
                        else
                        {
                            // Rows already rise, so nothing is reversed and only the tube
                            // direction is checked.
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }

                            }

                        }
                    }
                    else // bottom
                    {
                        // With any other XInlet, RowPosition should fall from first to last tube;
                        // otherwise the checks mirror the XInlet 0 case.
                        if (sc.TubeSingleCircuit[0].RowPosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition)
                        {
                            sc.TubeSingleCircuit.Reverse();
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }

                            }
                            correct = true;
                        }
                        else if (sc.TubeSingleCircuit[0].RowPosition == sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition)
                        {
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    sc.TubeSingleCircuit.Reverse();
                                    correct = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    sc.TubeSingleCircuit.Reverse();
                                    correct = true;
                                }

                            }
                        }
                        else
                        {
                            // in questo caso non posso ordinare i circuiti correttamente quindi ne controllo l'ordine solo per i paramentri yinlet !
                            if (this.WpType.YInlet == 0)
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }
                            }
                            else
                            {
                                if (sc.TubeSingleCircuit[0].TubePosition < sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition)
                                {
                                    controlOrder = true;
                                }

                            }
                        }
                    }
                }
            }
            // controlOrder can be set even when this returns false, as in the branches that only
            // check the tube direction.
            return correct;
        }

        /// <summary>
        /// Genera una stringa contenente la descrizione delle coordinate dei tubi di un circuito.
        /// /*return {{ 1 , 3 }, { 2 , 3 }, { 3 , 3 } 
        /// ,{ ... } };
        /// </summary>
        /// <returns></returns>
        public List<string> GetStringCircuit()
        {
            // Gives one string per circuit as 1-based TubePosition, RowPosition pairs: tubes (1,3)
            // and (2,3) give "{{1 , 3} , {2 , 3}}", and an empty circuit gives "{}". A null
            // CircuitsData returns null.
            if (CircuitsData == null)
                return null;
            List<string> outputs = new List<string>();

            foreach (var circ in CircuitsData)
            {
                string results = "{";
                for (int j = 0; j < circ.TubeSingleCircuit.Count; j++)
                {
                    SingleTubeDAKAR tube = circ.TubeSingleCircuit[j];
                    results = results + "{" + (tube.TubePosition).ToString() + " , " + (tube.RowPosition).ToString() + "}";
                    if (j != (circ.TubeSingleCircuit.Count - 1))
                    {
                        results += " , ";
                    }
                }
                results += "}";
                outputs.Add(results);
            }
            return outputs;
        }

        /// <summary>
        /// Writes every circuit in CircuitsData as one C# assignment line, numbered from 0, e.g. "
        /// expectedResult[0] = new[,] {{1 , 3} , {2 , 3}} ;" followed by a newline.
        /// </summary>
        public List<string> GetStringCircuitForTest()
        {
            if (CircuitsData == null)
                return null;
            string result = "";
            List<string> outputs = new List<string>();

            for (int i = 0; i < CircuitsData.Count; i++)
            {
                var circ = CircuitsData[i];
                result = result + " expectedResult[" + i.ToString() + "] = new[,] {";
                for (int j = 0; j < circ.TubeSingleCircuit.Count; j++)
                {
                    SingleTubeDAKAR tube = circ.TubeSingleCircuit[j];
                    result = result + "{" + (tube.TubePosition).ToString() + " , " + (tube.RowPosition).ToString() + "}";
                    if (j != (circ.TubeSingleCircuit.Count - 1))
                    {
                        result += " , ";
                    }
                }
                result = result + "} ;" + Environment.NewLine;
            }

            // All lines are joined into one string, so the list holds one element, which is empty
            // when CircuitsData is empty.
            outputs.Add(result);
            return outputs;
        }

        /// <summary>
        /// Same output as the instance overload, built from the given list instead of CircuitsData.
        /// </summary>
        public static List<string> GetStringCircuitForTest(List<SingleCircuitDAKAR> circuits)
        {
            if (circuits == null)
                return null;
            string result = "";
            List<string> outputs = new List<string>();

            for (int i = 0; i < circuits.Count; i++)
            {
                var circ = circuits[i];
                result = result + " expectedResult[" + i.ToString() + "] = new[,] {";
                for (int j = 0; j < circ.TubeSingleCircuit.Count; j++)
                {
                    SingleTubeDAKAR tube = circ.TubeSingleCircuit[j];
                    result = result + "{" + (tube.TubePosition).ToString() + " , " + (tube.RowPosition).ToString() + "}";
                    if (j != (circ.TubeSingleCircuit.Count - 1))
                    {
                        result += " , ";
                    }
                }
                result = result + "} ;" + Environment.NewLine;
            }

            outputs.Add(result);
            return outputs;
        }

        /// <summary>
        /// A single circuit is always written as expectedResult[0].
        /// </summary>
        public static List<string> GetStringCircuitForTest(SingleCircuitDAKAR circuit)
        {
            if (circuit == null)
                return null;
            string result = "";
            List<string> outputs = new List<string>();

            int i = 0;
            var circ = circuit;
            result = result + " expectedResult[" + i.ToString() + "] = new[,] {";
            for (int j = 0; j < circ.TubeSingleCircuit.Count; j++)
            {
                SingleTubeDAKAR tube = circ.TubeSingleCircuit[j];
                result = result + "{" + (tube.TubePosition).ToString() + " , " + (tube.RowPosition).ToString() + "}";
                if (j != (circ.TubeSingleCircuit.Count - 1))
                {
                    result += " , ";
                }
            }
            result = result + "} ;" + Environment.NewLine;

            outputs.Add(result);
            return outputs;
        }
    }
}
