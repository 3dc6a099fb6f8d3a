/*
 * Builds the ordered list of tube circuits for the tube grid one circuit length at a time, and
 * pairs each built circuit with a partner at the reflected tube positions when the row layout
 * allows it. SetCurrentTypeOfCircuits runs the loop. It calls SetCircuit and ManageChangeType to
 * grow a circuit, checks where the circuit ended, discards and rebuilds it when the mirror or
 * sector rules are broken, and calls AddMirror after each pass. When a build throws, Rifa steps
 * back through earlier non-mirrored circuits until one can be rerouted, and a recursive call
 * rebuilds the circuits Rifa dropped. The methods share state through CurrentCircuit, the tubes'
 * IsAllocated flags and the MirrorFail, AvoidMirrorCompletely, RifaInProgress and LastCircuits
 * fields. IsMirrorAllowed overwrites MirrorFail, so calling it during building would clear a
 * failure that AddMirror recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        /// <summary>
        /// Adds circuits of length TubesCircuitTypeCurrent to circs until CircuitsTypeCurrent more
        /// exist, until that length's quota is met, or until the list holds CircuitsNumber entries.
        /// The position arguments are passed by ref into SetCircuit and ManageChangeType, so the
        /// caller and the next call see whatever cursor they leave. sectorCircuitsAlreadyDone goes
        /// down by one each time a sector circuit is discarded. The recursive calls in the Rifa
        /// fallback pass the rerouted list and false for both MirrorPrec and thirdRowActivated.
        /// </summary>
        private void
            SetCurrentTypeOfCircuits(int TubesCircuitTypeCurrent, int CircuitsTypeCurrent, ref int rowPosPrec,
                ref int tubePosPrec, ref int rowPos, ref int tubePos, int rowIncr, int tubeIncr,
                List<SingleCircuitDAKAR> circs,
                ref int sectorCircuitsAlreadyDone, bool drawingCircuitInSector, bool MirrorPrec, bool thirdRowActivated)
        {
            // created is recounted from circs at the top and the end of each pass. The +1 and -1
            // adjustments made inside a pass therefore only last until the next recount.
            int created = 0;
            // Counts the circuits of this length already present when the call starts. The loop
            // bound adds this count, so CircuitsTypeCurrent counts only new circuits. Example:
            // with 3 present and CircuitsTypeCurrent 2, the loop runs while fewer than 5 exist.
            int currentTubesCircuits = Math.Max(0,
                circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);

            // A leftover circuit shorter than the first type has every tube but the first
            // released, so only its first tube stays allocated.
            if (CurrentCircuit != null && CurrentCircuit.TubeSingleCircuit != null &&
                CurrentCircuit.TubeSingleCircuit.Count < TubesCircuitsType1)
            {
                for (int j = 1; j < CurrentCircuit.TubeSingleCircuit.Count; j++)
                {
                    CurrentCircuit.TubeSingleCircuit[j].IsAllocated = false;
                }
            }

            // This is the length whose quota AddMirror checks. It changes only in the exception
            // path, when CurrentCircuit turns out to have the other type's length.
            int effectiveTubeType = TubesCircuitTypeCurrent;

            while (created < (CircuitsTypeCurrent + currentTubesCircuits))
            {
                // The quota check is independent of the loop bound. Meeting CircuitsType1 for type
                // 1, or a nonzero CircuitsType2 for any other length, ends the method.
                created = Math.Max(0,
                    circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);
                if (TubesCircuitTypeCurrent == TubesCircuitsType1)
                {
                    if (created == CircuitsType1)
                    {
                        return;
                    }
                }
                else if (CircuitsType2 > 0 && created == CircuitsType2)
                {
                    break;
                }

                // These are per-pass flags. rifaActivated is set when a rerouted circuit ends
                // before the last rows. mirrorProblem is set when the newest circuit must be
                // discarded and built again.
                bool rifaActivated = false;
                bool mirrorProblem = false;

                CurrentCircuit = null;

                bool isLast = false;

                // With an even number of rows, the last original circuit (the partner of the last
                // entry if that entry is a mirror) is passed to DakarStrait. Each time DakarStrait
                // returns true, that circuit and its mirror are removed, rebuilt with the same
                // length and mirrored again. This repeats until DakarStrait returns false.
                if (circs.Count >= 1 && this.RowsNumber % 2 == 0)
                {
                    CurrentCircuit = circs.Last();
                    if (CurrentCircuit.CreatedByMirror)
                    {
                        CurrentCircuit = CurrentCircuit.AssociatedCircuit;
                    }

                    while (DakarStrait(CurrentCircuit, circs))
                    {
                        // DakarStraitActivated is true only while these rebuilds run; it is reset
                        // right after the loop.
                        this.DakarStraitActivated = true;

                        if (CurrentCircuit.AssociatedCircuit != null)
                        {
                            foreach (var tube in CurrentCircuit.AssociatedCircuit.TubeSingleCircuit)
                            {
                                tube.IsAllocated = false;
                            }

                            // The mirror's tubes are freed before the mirror is removed, so they
                            // are free again for the rebuilt circuit and its new mirror.
                            circs.Remove(CurrentCircuit.AssociatedCircuit);
                        }

                        // The original leaves the list but stays in CurrentCircuit. Its tube count
                        // sets the length of the rebuild, not TubesCircuitTypeCurrent.
                        circs.Remove(CurrentCircuit);

                        this.DakarStraitActivated = true;

                        SetCircuit(CurrentCircuit.TubeSingleCircuit.Count, ref rowPosPrec, ref tubePosPrec,
                            ref rowPos, ref tubePos,
                            rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector,
                            ref isLast);

                        // AddMirror mirrors whatever CurrentCircuit holds after SetCircuit, and it
                        // may add one to created.
                        AddMirror(circs, drawingCircuitInSector, ref MirrorPrec, ref created, effectiveTubeType);
                    }

                    // Both values are reset, so the normal build below starts with no current
                    // circuit.
                    CurrentCircuit = null;
                    this.DakarStraitActivated = false;
                }

                // A new circuit is built here when mirroring cannot supply one: a third row is
                // active, the list is empty, mirroring is off or has failed, or the newest entry
                // is already a mirror and so already paired. Otherwise the else branch at the end
                // makes the newest circuit CurrentCircuit so that it gets mirrored.
                if (thirdRowActivated || circs.Count == 0 || this.AvoidMirrorCompletely || this.MirrorFail ||
                    (circs.Last().CreatedByMirror || (circs.Last().CreatedByMirror && !this.MirrorPriority)))
                {
                    try
                    {
                        this.SetCircuit(TubesCircuitTypeCurrent, ref rowPosPrec, ref tubePosPrec, ref rowPos,
                            ref tubePos,
                            rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector, ref isLast);

                        // When ManageChangeType returns true, created goes down by one; when it
                        // returns false, created goes up by one. The recount at the end of the
                        // pass overwrites both.
                        if (ManageChangeType(TubesCircuitTypeCurrent, ref rowPosPrec, ref tubePosPrec, ref rowPos,
                            ref tubePos,
                            rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector,
                            MirrorPrec, ref isLast))
                        {
                            created -= 1;
                        }
                        else
                        {
                            created += 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        {
                            // Any failure of the first build falls back to Rifa, which reroutes an
                            // earlier circuit. Any failure inside the fallback itself comes out as
                            // GeneratePrankException.
                            try
                            {
                                // Rifa returns a copy of circs without the circuits it stepped
                                // back over. An empty copy leaves nothing to rebuild on, so the
                                // method gives up.
                                List<SingleCircuitDAKAR> rifaList = Rifa(circs, TubesCircuitTypeCurrent);

                                if (rifaList.Count == 0)
                                {
                                    throw new GeneratePrankException();
                                }

                                // circs1 and circs2 count how many circuits of each length the
                                // copy lacks. Example: circs with 6 type-1 and 2 type-2 circuits
                                // and a copy with 4 and 2 gives circs1 = 2 and circs2 = 0, so two
                                // type-1 circuits are rebuilt.
                                int circs1 = circs.FindAll(scT => scT.TubeSingleCircuit.Count == this.TubesCircuitsType1)
                                                 .Count -
                                             rifaList.FindAll(scT => scT.TubeSingleCircuit.Count ==
                                                                     this.TubesCircuitsType1).Count;

                                int circs2 = circs.FindAll(scT => scT.TubeSingleCircuit.Count == this.TubesCircuitsType2)
                                                 .Count -
                                             rifaList.FindAll(scT => scT.TubeSingleCircuit.Count ==
                                                                     this.TubesCircuitsType2).Count;

                                if (circs1 > 0)
                                {
                                    // This recursive call rebuilds the missing circuits directly
                                    // on rifaList, starting from the cursor the failed build left.
                                    SetCurrentTypeOfCircuits(this.TubesCircuitsType1, circs1, ref rowPosPrec,
                                        ref tubePosPrec, ref rowPos, ref tubePos,
                                        rowIncr, tubeIncr, rifaList, ref sectorCircuitsAlreadyDone,
                                        drawingCircuitInSector, false, false);
                                }

                                if (circs2 > 0)
                                {
                                    SetCurrentTypeOfCircuits(this.TubesCircuitsType2, circs2, ref rowPosPrec,
                                        ref tubePosPrec, ref rowPos, ref tubePos,
                                        rowIncr, tubeIncr, rifaList, ref sectorCircuitsAlreadyDone,
                                        drawingCircuitInSector, false, false);
                                }

                                // circs is refilled in place instead of being reassigned, so the
                                // caller's list object holds the rebuilt circuits.
                                circs.Clear();
                                circs.AddRange(rifaList);
                            }
                            catch (Exception ex1)
                            {
                                throw new GeneratePrankException();
                            }
                        }

                        // After the fallback, a full-length CurrentCircuit whose last tube lies
                        // before row RowsNumber - 1 has ended too early. With a non-default
                        // AlgorithmEnum it is marked for rebuilding; otherwise
                        // CircuitBadlyClosedException leaves the method. Example: with RowsNumber
                        // 4 and the last tube in row 2, 2 < 3 triggers this.
                        if (this.CurrentCircuit != null &&
                            this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitTypeCurrent &&
                            this.CurrentCircuit.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition <
                            this.RowsNumber - 1)
                        {
                            // LastCircuitsDeleted is reset so the count of deletions starts again.
                            this.LastCircuitsDeleted = 0;
                            rifaActivated = true;
                            if (this.CurrentCircuit.AlgorithmEnum != default(CircuitGenType))
                            {
                                mirrorProblem = true;
                            }
                            else
                            {
                                throw new CircuitBadlyClosedException();
                            }
                        }

                        // Example: type 1 has 6 tubes, type 2 has 4, CircuitsType2 > 0, and
                        // CurrentCircuit has 4 tubes while 6-tube circuits are being built.
                        // effectiveTubeType becomes 4, so the short-circuit test and AddMirror's
                        // quota use the type-2 numbers.
                        effectiveTubeType = TubesCircuitTypeCurrent;

                        if (this.CircuitsType2 > 0 && this.CurrentCircuit != null)
                        {
                            if (this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType1 ||
                                this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType2)
                            {
                                effectiveTubeType = this.CurrentCircuit.TubeSingleCircuit.Count;
                            }
                        }

                        // While fewer circuits have been deleted than LastCircuitsToBeDeleted asks
                        // for, the newest circuits are removed and the pass is marked for
                        // rebuilding.
                        if (LastCircuitsToBeDeleted > 0 && LastCircuitsToBeDeleted > LastCircuitsDeleted)
                        {
                            mirrorProblem = true;
                            // With a single pending deletion and a CurrentCircuit shorter than the
                            // current type, only that circuit is released and removed.
                            if (LastCircuitsToBeDeleted == 1 && CurrentCircuit != null &&
                                CurrentCircuit.TubeSingleCircuit.Count < TubesCircuitTypeCurrent)
                            {
                                foreach (var tube in this.CurrentCircuit.TubeSingleCircuit)
                                {
                                    tube.IsAllocated = false;
                                }

                                circs.Remove(this.CurrentCircuit);
                                LastCircuitsDeleted++;
                            }
                            else
                            {
                                // Otherwise the method takes the last LastCircuitsToBeDeleted
                                // non-mirrored circuits, capped at how many exist. Example: with 5
                                // originals and 2 to delete, GetRange(3, 2) picks the fourth and
                                // fifth.
                                List<SingleCircuitDAKAR> notSpecularCircs =
                                    circs.FindAll(cd => cd.CreatedByMirror == false);
                                List<SingleCircuitDAKAR> tempCirc = new List<SingleCircuitDAKAR>();

                                if (notSpecularCircs != null && notSpecularCircs.Count > 0)
                                {
                                    tempCirc.AddRange(notSpecularCircs.GetRange(
                                        Math.Max(0, notSpecularCircs.Count - LastCircuitsToBeDeleted),
                                        Math.Min(LastCircuitsToBeDeleted, notSpecularCircs.Count)));

                                    // Each original is removed together with its mirror and has
                                    // its tubes freed. The sector count drops by one when drawing
                                    // in a sector, and LastCircuitsDeleted grows by one per
                                    // original.
                                    foreach (var c in tempCirc)
                                    {
                                        if (c.AssociatedCircuit != null)
                                        {

                                            foreach (var tube in c.AssociatedCircuit.TubeSingleCircuit)
                                            {
                                                tube.IsAllocated = false;
                                            }

                                            circs.Remove(c.AssociatedCircuit);
                                        }


                                        foreach (var tube in c.TubeSingleCircuit)
                                        {
                                            tube.IsAllocated = false;
                                        }

                                        if (drawingCircuitInSector)
                                        {
                                            sectorCircuitsAlreadyDone -= 1;
                                        }

                                        LastCircuitsDeleted++;

                                        circs.Remove(c);
                                    }
                                }

                                // CurrentCircuit becomes the earliest removed circuit, or null
                                // when none was removed. The checks below test this value.
                                if (tempCirc.Count > 0)
                                {
                                    this.CurrentCircuit = tempCirc[0];
                                }
                                else
                                {
                                    this.CurrentCircuit = null;
                                }
                            }
                        }
                        else
                        {
                            // These checks run only while no problem is flagged. A circuit shorter
                            // than effectiveTubeType, a list not yet full, or pending deletions
                            // start the mirror and sector checks.
                            if (!mirrorProblem && this.CurrentCircuit != null)
                            {
                                if (this.CurrentCircuit.TubeSingleCircuit.Count < effectiveTubeType ||
                                    circs.Count < this.CircuitsNumber || LastCircuitsToBeDeleted > 0)
                                {
                                    // j and i stay -1 unless the circuit has the full current
                                    // length, and -1 skips the collision test below.
                                    int j, i;

                                    j = i = -1;
                                    // This mirror collision test runs only for even row counts,
                                    // outside Rifa, and with no deletions pending.
                                    if (!rifaActivated && this.RowsNumber % 2 == 0 &&
                                        LastCircuitsToBeDeleted == 0)
                                    {
                                        if (this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitTypeCurrent)
                                        {
                                            // j and i are the tube and row indices that
                                            // GetMirrorPosition gives for the circuit's last tube
                                            // in an even-row layout, which is where the mirrored
                                            // partner's first tube would go. Example: with 12
                                            // tubes and 6 rows, a last tube at position 4 in row 5
                                            // maps to Tubes[8, 1].
                                            j = TubesNumber -
                                                this.CurrentCircuit.TubeSingleCircuit[TubesCircuitTypeCurrent - 1]
                                                    .TubePosition;
                                            i = RowsNumber -
                                                this.CurrentCircuit.TubeSingleCircuit[TubesCircuitTypeCurrent - 1]
                                                    .RowPosition;
                                        }

                                        // That position is a problem when it is already allocated,
                                        // is not this circuit's own first tube, and no circuit
                                        // starts or ends there, meaning it lies inside another
                                        // circuit. With an empty list, any allocation there counts
                                        // as a problem.
                                        if (j >= 0 && i >= 0 &&
                                            (HePrimarySettings.Tubes[j, i].IsAllocated) &&
                                            (HePrimarySettings.Tubes[j, i] !=
                                             CurrentCircuit.TubeSingleCircuit[0]))
                                        {
                                            if (circs != null && circs.Count > 0)
                                            {
                                                if (circs.FindIndex((specular) =>
                                                {
                                                    return
                                                        specular.TubeSingleCircuit[0] ==
                                                        HePrimarySettings.Tubes[j, i];
                                                }) < 0 && circs.FindIndex((specular) =>
                                                    {
                                                        return specular.TubeSingleCircuit[
                                                                   specular.TubeSingleCircuit.Count - 1] ==
                                                               HePrimarySettings.Tubes[j, i];
                                                    }) < 0)
                                                {
                                                    mirrorProblem = true;
                                                }
                                            }
                                            else
                                            {
                                                mirrorProblem = true;
                                            }
                                        }

                                        // This sector rule applies only while drawing in a sector
                                        // with a nonzero sector quota and no problem flagged. It
                                        // fires when a type's tube count exceeds its
                                        // CircuitForSector entry and either SectorPriority is set
                                        // or that count divides evenly by RowsNumber. Because &&
                                        // binds tighter than ||, the type-1 test and the type-2
                                        // test (used only when TubesCircuitsType2 is nonzero) are
                                        // alternatives.
                                        if ((TubesCircuitsType1 - CircuitForSector[0, 0] > 0
                                             && (this.SectorPriority ||
                                                 TubesCircuitsType1 % this.RowsNumber == 0) ||
                                             (TubesCircuitsType2 != 0 &&
                                              TubesCircuitsType2 - CircuitForSector[1, 0] > 0
                                              && (this.SectorPriority ||
                                                  TubesCircuitsType2 % this.RowsNumber == 0))) &&
                                            !mirrorProblem &&
                                            drawingCircuitInSector &&
                                            (CircuitForSector[0, 0] + CircuitForSector[1, 0] > 0))
                                        {
                                            // Counts the circuits of each length whose first tube
                                            // lies before the sector's end tube.
                                            int circs1 = circs.FindAll(sc =>
                                                sc.TubeSingleCircuit.Count == TubesCircuitsType1 &&
                                                sc.TubeSingleCircuit[0].TubePosition <
                                                TubeEndOfSector.TubePosition).Count;
                                            int circs2 = circs.FindAll(sc =>
                                                sc.TubeSingleCircuit.Count == TubesCircuitsType2 &&
                                                sc.TubeSingleCircuit[0].TubePosition <
                                                TubeEndOfSector.TubePosition).Count;

                                            // When both counts equal the sector quotas, the
                                            // current circuit must start or end exactly on
                                            // TubeEndOfSector, matching both row and tube
                                            // position; otherwise it is flagged.
                                            if (circs1 == CircuitForSector[0, 0] &&
                                                circs2 == CircuitForSector[1, 0])
                                            {
                                                if (CurrentCircuit.TubeSingleCircuit[
                                                        TubesCircuitTypeCurrent -
                                                        1].TubePosition ==
                                                    this.TubeEndOfSector.TubePosition &&
                                                    CurrentCircuit.TubeSingleCircuit[
                                                        TubesCircuitTypeCurrent - 1].RowPosition ==
                                                    this.TubeEndOfSector.RowPosition)
                                                {
                                                    mirrorProblem = false;
                                                }
                                                else if (CurrentCircuit.TubeSingleCircuit[0].TubePosition ==
                                                         this.TubeEndOfSector.TubePosition &&
                                                         CurrentCircuit.TubeSingleCircuit[0].RowPosition ==
                                                         this.TubeEndOfSector.RowPosition)
                                                {
                                                    mirrorProblem = false;
                                                }
                                                else
                                                {
                                                    mirrorProblem = true;
                                                }
                                            }
                                            else
                                            {
                                                // While the quotas are not yet met, the current
                                                // circuit must not pass through TubeEndOfSector at
                                                // any tube.
                                                if (CurrentCircuit.TubeSingleCircuit.Find(tdtemp =>
                                                        tdtemp.RowPosition == this.TubeEndOfSector.RowPosition
                                                        && tdtemp.TubePosition ==
                                                        this.TubeEndOfSector.TubePosition) == null)
                                                {
                                                    mirrorProblem = false;
                                                }
                                                else
                                                {
                                                    mirrorProblem = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The newest circuit is discarded and rebuilt when a problem was flagged,
                        // when it is shorter than effectiveTubeType, or when its last tube lies
                        // past CurrentLastTube: a larger Y, or the same Y in a later row.
                        if ((mirrorProblem ||
                             circs.Last().TubeSingleCircuit.Count < effectiveTubeType ||
                             circs.Last().TubeSingleCircuit.Last().Y >
                             CurrentLastTube.Y ||
                             circs.Last().TubeSingleCircuit.Last().Y ==
                             CurrentLastTube.Y &&
                             circs.Last().TubeSingleCircuit.Last().RowPosition >
                             CurrentLastTube.RowPosition)
                        )
                        {
                            // When LastCircuitsToBeDeleted is not -1, the newest entry is removed
                            // only if it is an original and no batch deletion was requested. When
                            // it is -1, CurrentCircuit keeps only its first tube allocated.
                            if (LastCircuitsToBeDeleted != -1)
                            {
                                if (circs.Count > 0 && !circs[circs.Count - 1].CreatedByMirror &&
                                    LastCircuitsToBeDeleted == 0)
                                {
                                    foreach (var tube in circs[circs.Count - 1].TubeSingleCircuit)
                                    {
                                        tube.IsAllocated = false;
                                    }

                                    if (drawingCircuitInSector)
                                    {
                                        sectorCircuitsAlreadyDone -= 1;
                                    }

                                    circs.RemoveAt(circs.Count - 1);
                                }
                            }
                            else if (LastCircuitsToBeDeleted == -1 && CurrentCircuit != null)
                            {
                                for (int j = 1; j < CurrentCircuit.TubeSingleCircuit.Count; j++)
                                {
                                    CurrentCircuit.TubeSingleCircuit[j].IsAllocated = false;
                                }
                            }

                            try
                            {
                                // isLast is reset before the retry so a value left by the failed
                                // build is not reused.
                                isLast = false;
                                SetCircuit(TubesCircuitTypeCurrent, ref rowPosPrec, ref tubePosPrec, ref rowPos,
                                    ref tubePos,
                                    rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector,
                                    ref isLast);

                                // The retried circuit is tagged by appending "_ST" to its
                                // Algorithm.
                                circs.Last().Algorithm += "_ST";

                                if (ManageChangeType(TubesCircuitTypeCurrent, ref rowPosPrec, ref tubePosPrec,
                                    ref rowPos, ref tubePos,
                                    rowIncr, tubeIncr, circs, ref sectorCircuitsAlreadyDone, drawingCircuitInSector,
                                    MirrorPrec, ref isLast))
                                {
                                    created -= 1;
                                }
                                else
                                {
                                    created += 1;
                                }

                                // A retried circuit that still ends before row RowsNumber - 1
                                // throws CircuitBadlyClosedException, and the catch below turns
                                // that into a Rifa fallback.
                                if (this.CurrentCircuit != null &&
                                    this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitTypeCurrent &&
                                    this.CurrentCircuit.TubeSingleCircuit[TubesCircuitTypeCurrent - 1].RowPosition <
                                    this.RowsNumber - 1)
                                {
                                    this.LastCircuitsDeleted = 0;
                                    rifaActivated = true;

                                    throw new CircuitBadlyClosedException();
                                }

                                effectiveTubeType = TubesCircuitTypeCurrent;

                                if (this.CircuitsType2 > 0 && this.CurrentCircuit != null)
                                {
                                    if (this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType1 ||
                                        this.CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType2)
                                    {
                                        effectiveTubeType = this.CurrentCircuit.TubeSingleCircuit.Count;
                                    }
                                }

                                // A retried circuit shorter than effectiveTubeType throws
                                // CircuitNotClosedException, which the same catch handles.
                                if (circs.Last().TubeSingleCircuit.Count <
                                    effectiveTubeType)
                                {
                                    throw new CircuitNotClosedException();
                                }
                            }
                            catch (Exception ex1)
                            {
                                // This is the same fallback as the first catch: reroute with Rifa,
                                // rebuild the dropped circuits recursively, and refill circs in
                                // place.
                                try
                                {
                                    List<SingleCircuitDAKAR> rifaList = Rifa(circs, TubesCircuitTypeCurrent);

                                    if (rifaList.Count == 0)
                                    {
                                        throw new GeneratePrankException();
                                    }

                                    int circs1 = circs
                                            .FindAll(scT => scT.TubeSingleCircuit.Count == this.TubesCircuitsType1)
                                            .Count -
                                        rifaList.FindAll(scT => scT.TubeSingleCircuit.Count ==
                                                                this.TubesCircuitsType1).Count;

                                    int circs2 = circs
                                            .FindAll(scT => scT.TubeSingleCircuit.Count == this.TubesCircuitsType2)
                                            .Count -
                                        rifaList.FindAll(scT => scT.TubeSingleCircuit.Count ==
                                                                this.TubesCircuitsType2).Count;

                                    if (circs1 > 0)
                                    {
                                        SetCurrentTypeOfCircuits(this.TubesCircuitsType1, circs1, ref rowPosPrec,
                                            ref tubePosPrec, ref rowPos, ref tubePos,
                                            rowIncr, tubeIncr, rifaList, ref sectorCircuitsAlreadyDone,
                                            drawingCircuitInSector, false, false);
                                    }

                                    if (circs2 > 0)
                                    {
                                        SetCurrentTypeOfCircuits(this.TubesCircuitsType2, circs2, ref rowPosPrec,
                                            ref tubePosPrec, ref rowPos, ref tubePos,
                                            rowIncr, tubeIncr, rifaList, ref sectorCircuitsAlreadyDone,
                                            drawingCircuitInSector, false, false);
                                    }

                                    circs.Clear();
                                    circs.AddRange(rifaList);
                                }
                                catch (Exception ex2)
                                {
                                    throw new GeneratePrankException();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Mirroring is possible and the newest entry is an original, so no new circuit
                    // is built; AddMirror below mirrors this one.
                    CurrentCircuit = circs.Last();
                }

                // AddMirror runs after every pass and may add one mirror. CurrentCircuit is then
                // cleared so the next pass starts without one.
                AddMirror(circs, drawingCircuitInSector, ref MirrorPrec, ref created, effectiveTubeType);
                CurrentCircuit = null;

                // Reaching CircuitsNumber entries in total, counting both lengths and mirrors,
                // ends the method. Otherwise created is recounted for the loop test.
                if (circs.Count == CircuitsNumber)
                {
                    break;
                }
                else
                {
                    created = Math.Max(0,
                        circs.FindAll(c => c.TubeSingleCircuit.Count == TubesCircuitTypeCurrent).Count);
                }
            }
        }

        /// <summary>
        /// Sets MirrorFail from row parity alone and clears any failure recorded earlier. With
        /// unnourished rows at the top or bottom, mirroring is allowed when both counts share
        /// parity and RowsNumber is even, or when their parities differ and RowsNumber is odd.
        /// Without such rows, it is allowed only for an even RowsNumber. Example: 1 top row, 2
        /// bottom rows and 7 rows in all give different parities and an odd total, so mirroring is
        /// allowed.
        /// </summary>
        public void
            IsMirrorAllowed()
        {
            this.MirrorFail = false;
            if (NotNourishedTopRowsNumber + NotNourishedBottomRowsNumber > 0)
            {
                if ((NotNourishedTopRowsNumber % 2 == 0 && NotNourishedBottomRowsNumber % 2 == 0) ||
                    ((NotNourishedTopRowsNumber % 2 != 0 && NotNourishedBottomRowsNumber % 2 != 0)))
                {
                    if (this.RowsNumber % 2 == 0)
                    {
                        this.MirrorFail = false;
                        return;
                    }

                    this.MirrorFail = true;
                    return;
                }
                else
                {
                    if (this.RowsNumber % 2 == 0)
                    {
                        this.MirrorFail = true;
                        return;
                    }
                    else
                    {
                        this.MirrorFail = false;
                        return;
                    }
                }
            }

            if (this.RowsNumber % 2 == 0)
            {
                this.MirrorFail = false;
                return;
            }

            this.MirrorFail = true;
        }

        /// <summary>
        /// Builds the partner of toBeMirrored by mapping each tube through GetMirrorPosition. It
        /// walks the original backwards, so the partner's first tube mirrors the original's last:
        /// tubes A, B, C give m(C), m(B), m(A). MirrorPrec is true only after a full success. No
        /// tube is allocated here; AddMirror does that. On success the two circuits point to each
        /// other through AssociatedCircuit.
        /// </summary>
        private SingleCircuitDAKAR MirrorCircuit(SingleCircuitDAKAR toBeMirrored, List<SingleCircuitDAKAR> circs,
            ref bool MirrorPrec)
        {
            MirrorPrec = false;
            SingleCircuitDAKAR mirrorCircuit = new SingleCircuitDAKAR()
            {
                TubeSingleCircuit = new List<SingleTubeDAKAR>(),
            };

            for (int i = toBeMirrored.TubeSingleCircuit.Count - 1; i > -1; i--)
            {
                SingleTubeDAKAR t = toBeMirrored.TubeSingleCircuit[i];
                int x, y;
                GetMirrorPosition(t, out x, out y);

                // A partner tube already in use aborts the whole mirror. Tubes mapped before it
                // were never allocated, so nothing needs undoing.
                if (this.HePrimarySettings.Tubes[x, y].IsAllocated)
                {
                    throw new Exception("mirror allocated");
                }

                mirrorCircuit.TubeSingleCircuit.Add(this.HePrimarySettings.Tubes[x, y]);
            }

            MirrorPrec = true;
            
            mirrorCircuit.AssociatedCircuit = toBeMirrored;
            toBeMirrored.AssociatedCircuit = mirrorCircuit;
            return mirrorCircuit;
        }

        /// <summary>
        /// Mirrors CurrentCircuit and appends the partner to circs when all of these hold:
        /// mirroring is on, CurrentCircuit has at least TubesCircuitsType1 tubes, the layout
        /// excludes unnourished tubes or has an even row count, the list is not full, and the
        /// effective length's quota is not met. A collision or a met quota sets MirrorFail. Until
        /// IsMirrorAllowed resets MirrorFail, it blocks every later mirror and makes
        /// SetCurrentTypeOfCircuits build each remaining circuit itself.
        /// </summary>
        private void AddMirror(List<SingleCircuitDAKAR> circs, bool drawingCircuitInSector, ref bool MirrorPrec,
            ref int created, int effectiveTubeType)
        {
            if (!this.AvoidMirrorCompletely && !this.MirrorFail && CurrentCircuit != null &&
                CurrentCircuit.TubeSingleCircuit.Count >= TubesCircuitsType1)
            {
                if (HePrimarySettings.TubesExcludedNotNurished > 0 || RowsNumber % 2 == 0)
                {
                    if (circs.Count != CircuitsNumber)
                    {
                        SingleCircuitDAKAR specularCircuit = new SingleCircuitDAKAR();

                        // The quota is CircuitsType1 when effectiveTubeType equals
                        // TubesCircuitsType1 and CircuitsType2 for any other length. Example: with
                        // 3 six-tube circuits and CircuitsType1 4, a mirror is added and the count
                        // becomes 4.
                        if (Math.Max(0,
                                circs.FindAll(c => c.TubeSingleCircuit.Count == effectiveTubeType)
                                    .Count) <
                            (effectiveTubeType == TubesCircuitsType1 ? CircuitsType1 : CircuitsType2))
                        {
                            try
                            {
                                specularCircuit = MirrorCircuit(CurrentCircuit, circs, ref MirrorPrec);
                                specularCircuit.CreatedByMirror = true;
                                // When drawing in a sector, created is not raised here. The
                                // recount at the end of the pass still includes the mirror when it
                                // has the current length.
                                if (!drawingCircuitInSector)
                                {
                                    created += 1;
                                }

                                // The partner is added before its tubes are flagged as allocated.
                                // It copies the original's AlgorithmEnum, and its Algorithm is set
                                // to "MIRR".
                                circs.Add(specularCircuit);
                                specularCircuit.AlgorithmEnum = CurrentCircuit.AlgorithmEnum;
                                specularCircuit.Algorithm = "MIRR";
                                foreach (var t1 in specularCircuit.TubeSingleCircuit)
                                {
                                    t1.IsAllocated = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception from MirrorCircuit, including the allocated-tube
                                // collision, turns mirroring off through MirrorFail.
                                MirrorFail = true;
                            }
                        }
                        else
                        {
                            MirrorFail = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a tube to the tube index i and row index j of its reflected position, in the order
        /// HePrimarySettings.Tubes[i, j] takes them. The row index is always RowsNumber -
        /// RowPosition; the tube index depends on the layout. Example: with 6 rows and 12 tubes,
        /// tube 4 in row 2 maps to (8, 4).
        /// </summary>
        public void
            GetMirrorPosition(SingleTubeDAKAR t, out int i, out int j)
        {
            i = 0;
            j = RowsNumber - t.RowPosition;
            // For a tube that is not Closed in a layout with unnourished rows, the index is
            // counted from the far end. Tubes at or above NotNourishedMaxY in row RowsNumber -
            // RowPosition + 1 are left out, and so are tubes at or below NotNourishedMinY in the
            // tube's own row. Example: with 10 tubes, position 3, one tube under and two over, i =
            // 10 - 2 - (3 - 1) = 6.
            if (!t.Closed && (this.NotNourishedBottomRowsNumber + this.NotNourishedTopRowsNumber) > 0)
            {
                var tempOver1 = this.HePrimarySettings.TubesList.FindAll(td =>
                        td.RowPosition == RowsNumber - t.RowPosition + 1
                        && td.Y >= this.NotNourishedMaxY)
                    .Count;
                var tempUnder1 = this.HePrimarySettings.TubesList.FindAll(td => td.RowPosition == t.RowPosition &&
                                                                                td.Y <= this.NotNourishedMinY)
                    .Count;
                i = TubesNumber - tempOver1 -
                    (t.TubePosition - tempUnder1);
                return;
            }

            // With an even row count, positions reflect directly. With an odd count, tubes in even
            // rows shift by one. Example: with 5 rows and 12 tubes, tube 4 in row 2 gives (9, 3),
            // and tube 4 in row 3 gives (8, 2).
            if (this.RowsNumber % 2 == 0)
            {
                i = TubesNumber - t.TubePosition;
            }
            else if (t.RowPosition % 2 == 0)
            {
                i = TubesNumber - t.TubePosition + 1;
            }
            else
            {
                i = TubesNumber - t.TubePosition;
            }
        }

        /// <summary>
        /// Works on a copy of currentList. It takes the newest non-mirrored circuit, drops it and
        /// its mirror, and runs SetCircuit and ManageChangeType again starting one step back from
        /// the circuit's first tube. If that gives a different circuit that reaches the last rows,
        /// the copy is returned. Otherwise the attempt is dropped and the previous original is
        /// tried with its own length. The copy lacks every circuit the method stepped back over,
        /// and the caller rebuilds those. A nested call while one is running throws
        /// GeneratePrankException.
        /// </summary>
        private List<SingleCircuitDAKAR> Rifa(List<SingleCircuitDAKAR> currentList, int currentTubesNumber)
        {
            List<SingleCircuitDAKAR> tempList = new List<SingleCircuitDAKAR>();

            tempList.AddRange(currentList);

            // With AvoidMirrorInRifa set, mirroring is turned off through MirrorFail before any
            // rerouting.
            if (this.AvoidMirrorInRifa)
            {
                this.MirrorFail = true;
            }

            List<SingleCircuitDAKAR> suspendsCircs = currentList.FindAll(sc => !sc.CreatedByMirror);

            int currentSuspendedIndex = suspendsCircs.Count - 1;

            // A CurrentCircuit that is neither the newest original nor a mirror is added as the
            // newest suspended circuit, so it is rerouted first.
            if (CurrentCircuit != null && !ReferenceEquals(CurrentCircuit, suspendsCircs[currentSuspendedIndex]) &&
                !CurrentCircuit.CreatedByMirror)
            {
                suspendsCircs.Add(CurrentCircuit);
                currentSuspendedIndex++;
            }

            bool circuitFoundWithSuspends = false;
            int currentTubesNumberRifa = currentTubesNumber;
            
            // RifaInProgress is cleared before every return and before the throw near the bottom.
            // So a Rifa call made while this one runs fails, but a later call does not.
            if (this.RifaInProgress)
            {
                throw new GeneratePrankException();
            }

            this.RifaInProgress = true;

            while (!circuitFoundWithSuspends)
            {
                // The snapshot of the circuit's tubes is compared after the rebuild to tell
                // whether a different route was found.
                SingleCircuitDAKAR currentCircuitChangedRifa = new SingleCircuitDAKAR();

                currentCircuitChangedRifa.TubeSingleCircuit.AddRange(suspendsCircs[currentSuspendedIndex]
                    .TubeSingleCircuit);

                // The mirror is removed from the copy and its tubes are freed, because a rerouted
                // circuit needs a new partner.
                if (suspendsCircs[currentSuspendedIndex].AssociatedCircuit != null)
                {
                    tempList.Remove(suspendsCircs[currentSuspendedIndex].AssociatedCircuit);

                    foreach (var tube in suspendsCircs[currentSuspendedIndex].AssociatedCircuit.TubeSingleCircuit)
                    {
                        tube.IsAllocated = false;
                    }
                }

                this.CurrentCircuit = suspendsCircs[currentSuspendedIndex];
                tempList.Remove(CurrentCircuit);

                int rowPos, tubePos, rowPosPrec, tubePosPrec, sectorCircuitsAlreadyDone;
                // The cursor is set one row and one tube before the circuit's first tube, with
                // increments of 1 and sector drawing off.
                rowPosPrec = this.CurrentCircuit.TubeSingleCircuit[0].RowPosition - 1;
                tubePosPrec = this.CurrentCircuit.TubeSingleCircuit[0].TubePosition - 1;
                rowPos = tubePos = sectorCircuitsAlreadyDone = 0;
                bool isLast = false;
                try
                {
                    SetCircuit(currentTubesNumberRifa, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos, 1, 1,
                        tempList, ref sectorCircuitsAlreadyDone, false, ref isLast);
                    ManageChangeType(currentTubesNumberRifa, ref rowPosPrec, ref tubePosPrec, ref rowPos, ref tubePos,
                        1, 1, tempList, ref sectorCircuitsAlreadyDone, false, false, ref isLast);
                }
                catch (Exception ex)
                {
                    // A failed rebuild is removed from the copy and its tubes are freed, so that
                    // attempt counts as not found.
                    if (CurrentCircuit != null)
                    {
                        tempList.Remove(CurrentCircuit);
                        foreach (var t in CurrentCircuit.TubeSingleCircuit)
                        {
                            t.IsAllocated = false;
                        }
                    }

                    circuitFoundWithSuspends = false;
                }

                // Success requires ending on row RowsNumber - 1 or later, and having the target
                // length unless SetCircuit reported isLast.
                if (CurrentCircuit != null && CurrentCircuit.TubeSingleCircuit[CurrentCircuit.TubeSingleCircuit.Count - 1]
                    .RowPosition <
                    RowsNumber - 1)
                {
                    circuitFoundWithSuspends = false;
                }
                else if (CurrentCircuit == null || (CurrentCircuit.TubeSingleCircuit.Count != currentTubesNumberRifa &&
                                                    !isLast))
                {
                    circuitFoundWithSuspends = false;
                }
                else
                {
                    // A switch between the two lengths counts as a new route. Otherwise any tube
                    // that differs from the snapshot at the same index does. Example: snapshot
                    // a,b,c,d and rebuild a,b,e,f differ at index 2, so a route is found.
                    if (currentCircuitChangedRifa.TubeSingleCircuit.Count == TubesCircuitsType1 &&
                        CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType2)
                    {
                        circuitFoundWithSuspends = true;
                        break;
                    }

                    if (currentCircuitChangedRifa.TubeSingleCircuit.Count == TubesCircuitsType2 &&
                        CurrentCircuit.TubeSingleCircuit.Count == TubesCircuitsType1)
                    {
                        circuitFoundWithSuspends = true;
                        break;
                    }

                    for (int j = 0; j < currentCircuitChangedRifa.TubeSingleCircuit.Count; j++)
                    {
                        if (currentCircuitChangedRifa.TubeSingleCircuit[j] !=
                            CurrentCircuit.TubeSingleCircuit[j])
                        {
                            circuitFoundWithSuspends = true;
                            break;
                        }
                    }
                }

                if (!circuitFoundWithSuspends)
                {
                    // With one circuit or none left in the copy, the copy is returned after
                    // AvoidMirrorCompletely is set, so the caller's rebuild runs without mirrors.
                    // If mirrors were already off, GeneratePrankException ends the fallback
                    // instead.
                    if (tempList.Count <= 1)
                    {
                        this.RifaInProgress = false;
                        if (this.AvoidMirrorCompletely || this.AvoidMirrorInRifa)
                        {
                            throw new GeneratePrankException();
                        }

                        this.AvoidMirrorCompletely = true;
                        return tempList;
                    }

                    // Otherwise the failed attempt is removed and freed, and the previous original
                    // is tried next with its own tube count. Running out of originals leaves the
                    // loop, and the copy is returned as it stands.
                    if (this.CurrentCircuit != null)
                    {
                        tempList.Remove(this.CurrentCircuit);
                        foreach (var t in this.CurrentCircuit.TubeSingleCircuit)
                        {
                            t.IsAllocated = false;
                        }
                    }

                    currentSuspendedIndex -= 1;
                    if (currentSuspendedIndex < 0)
                    {
                        break;
                    }
                    else
                    {
                        currentTubesNumberRifa = suspendsCircs[currentSuspendedIndex].TubeSingleCircuit.Count;
                    }
                }
                else
                {
                    // The newest circuit in the returned copy is tagged by appending "_R" to its
                    // Algorithm.
                    if (tempList.Count > 0)
                    {
                        tempList.Last().Algorithm += "_R";
                    }

                    RifaInProgress = false;
                    return tempList;
                }
            }

            if (tempList.Count > 0)
            {
                tempList.Last().Algorithm += "_R";
            }

            RifaInProgress = false;
            return tempList;
        }

        /// <summary>
        /// Scores a circuit by where its end tubes lie. It subtracts points for ends that are not
        /// on a boundary row, adds a bonus when there are more circuits than tubes, and subtracts
        /// 100 when an inner-row end falls strictly inside a forbidden band of tube positions.
        /// </summary>
        private double CircuitScore(SingleCircuitDAKAR sc)
        {
            double score = 0;

            bool isForbidden = false;
            // By default the band runs from 30% to 60% of TubesNumber. When CircuitsNumber exceeds
            // TubesNumber, half the surplus narrows it. Example: 20 tubes and 26 circuits give a
            // surplus of 6 and a half of 3, so min = max(6, 3) = 6 and max = min(12, 17) = 12,
            // which forbids positions 7 to 11.
            double prohibitedHighMin = 0.3 * TubesNumber;
            double prohibitedHighMax = 0.6 * TubesNumber;

            // forEachRow is the surplus of circuits over tubes. A zero or negative value neither
            // narrows the band nor adds a bonus.
            int forEachRow = CircuitsNumber - TubesNumber;
            if (CircuitsNumber > TubesNumber)
            {
                double forEachRowS = (forEachRow / 2d);
                prohibitedHighMin = Math.Max(prohibitedHighMin, Math.Ceiling(forEachRowS));
                prohibitedHighMax = Math.Min(prohibitedHighMax, TubesNumber - Math.Floor(forEachRowS));
            }

            // Each pass of the loop tests the first and last tubes rather than the tube at
            // tubeIndex, so each end penalty is counted once per tube. Example: a 4-tube circuit
            // whose first tube is in an inner row and whose last tube is in row RowsNumber scores
            // -4 here.
            for (int tubeIndex = 0; tubeIndex < sc.TubeSingleCircuit.Count; tubeIndex++)
            {
                if (sc.TubeSingleCircuit[0].RowPosition != 1 && sc.TubeSingleCircuit[0].RowPosition != RowsNumber)
                {
                    score += -1;
                    if (sc.TubeSingleCircuit[0].TubePosition > prohibitedHighMin &&
                        sc.TubeSingleCircuit[0].TubePosition < prohibitedHighMax)
                    {
                        isForbidden = true;
                    }
                }

                // The last tube counts as being on a boundary in row 0 or in row RowsNumber.
                if (sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition != 0 &&
                    sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition != RowsNumber)
                {
                    score += -1;
                    if (sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition >
                        prohibitedHighMin &&
                        sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].TubePosition <
                        prohibitedHighMax)
                    {
                        isForbidden = true;
                    }
                }
            }


            // Continuing the example: a surplus of 6 adds 12, which gives 8. If the first tube sat
            // at position 8, inside the band, the forbidden penalty makes it -92.
            if (forEachRow > 0)
            {
                score += 2 * forEachRow;
            }

            if (isForbidden)
            {
                score += -100;
            }

            return score;
        }
    }
}
