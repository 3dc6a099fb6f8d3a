/*
 * Builds the tube sequence of one circuit by a greedy walk over tube columns. The circuit is first
 * cut back to its first tube. Each further pick comes from the lowest-Y candidates of the current
 * column and is chosen by its row distance from the circuit's last tube. If that pick lies too far
 * away, nearby cells of the shared HePrimarySettings grid are tried instead. Every chosen tube is
 * appended, marked allocated and removed from the caller's list, and possible branch points may be
 * pushed onto criticalChoices so that a later call can take the other branch.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace QuareTro
{

    public partial class BaseCircuitSolver
    {
        private void SuperWonderfulDrawing(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, int indexCurrentCircuit, List<SingleTubeDAKAR> tubes, ref List<SingleTubeDAKAR> criticalChoices, bool addCriticalChoice, bool criticalJump)
        {
            // Keeps only the first tube, marking it allocated and releasing the rest, so every
            // call starts from the same seed; the list must hold at least one tube or the next
            // statement throws.
            if (sc.TubeSingleCircuit.Count > 1)
            {
                sc.TubeSingleCircuit[0].IsAllocated = true;
                for (int i = 1; i < sc.TubeSingleCircuit.Count; i++)
                {
                    sc.TubeSingleCircuit[i].IsAllocated = false;
                }

                sc.TubeSingleCircuit.RemoveRange(1, sc.TubeSingleCircuit.Count - 1);
            }



            // Starts one column before the seed's column; the index only advances when no
            // candidate is left in the current column, so one column is used until it is empty.
            int progressiveTubePos = sc.TubeSingleCircuit[0].TubePosition - 1;
            // Takes the largest Y among the candidates; an empty tubes list throws here.
            var minY = (tubes.OrderByDescending(td => td.Y).ToList())[0].Y;
            #region Try a smart circuitation..

            // One pick per iteration because the seed is already placed, so a 4-tube circuit runs
            // 3 iterations unless it returns or throws early.
            for (int i = 0; i < currentNumberTubesCircuit - 1; i++)
            {
                var temp = tubes.FindAll(td => td.TubePosition == progressiveTubePos);

                //jump column if no tube..
                while (temp.Count == 0 && progressiveTubePos < TubesNumber)
                {
                    // Stops at TubesNumber; if that column is also empty, temp stays empty and
                    // this iteration adds nothing.
                    progressiveTubePos++;
                    temp = tubes.FindAll(td => td.TubePosition == progressiveTubePos);
                }



                if (temp != null && temp.Count > 0)
                {
                    // Ascending Y puts the lowest tube of the column at temp[0].
                    temp = temp.OrderBy(td => td.Y).ToList();
                    if (i != currentNumberTubesCircuit - 2)
                    {
                        // Outside the final iteration, CurrentLastTube is taken out of the column
                        // candidates, so it can only be picked from the column on the last pick.
                        temp.Remove(CurrentLastTube);
                    }

                    // With a single lowest tube, no tie-breaking is needed and it becomes the
                    // pick.
                    var tubesWithMinY = temp.FindAll(td => td.Y == temp[0].Y);
                    if (tubesWithMinY.Count > 1)
                    {
                        // The last tube matches the latest recorded critical choice, so the other
                        // branch is taken by using the second tie.
                        if (criticalChoices.Count > 0 && criticalChoices.Last() == sc.TubeSingleCircuit.Last())
                        {
                            tubesWithMinY[0] = tubesWithMinY[1];
                        }
                        else if (tubesWithMinY.Find(td => Math.Abs(td.RowPosition - sc.TubeSingleCircuit.Last().RowPosition) == 0) != null)
                        {
                            // A tie sits in the last tube's row, so ties more than one row away
                            // are dropped and the first remaining one, in column order, is picked.
                            tubesWithMinY.RemoveAll(td => Math.Abs(td.RowPosition - sc.TubeSingleCircuit.Last().RowPosition) > 1);
                        }
                        else if (tubesWithMinY.Find(td => Math.Abs(td.RowPosition - sc.TubeSingleCircuit.Last().RowPosition) == 1) == null)
                        {
                            // No tie is exactly one row away, so ties within two rows are kept; in
                            // CurrentLastTube's column the lowest row comes first, otherwise the
                            // highest. This can leave the list empty, which the fallback test
                            // below catches.
                            tubesWithMinY.RemoveAll(td => Math.Abs(td.RowPosition - sc.TubeSingleCircuit.Last().RowPosition) > 2);
                            if (progressiveTubePos == CurrentLastTube.TubePosition)
                            {
                                tubesWithMinY = tubesWithMinY.OrderBy(td => td.RowPosition).ToList();
                            }
                            else
                            {
                                tubesWithMinY = tubesWithMinY.OrderByDescending(td => td.RowPosition).ToList();
                            }
                        }
                        else if (tubesWithMinY.FindAll(td => td.RowPosition > sc.TubeSingleCircuit.Last().RowPosition).Count == tubesWithMinY.Count)
                        {
                            // All ties lie in higher rows, so the nearest one comes first: last
                            // row 3 and ties in rows 5 and 7 pick row 5.
                            tubesWithMinY = tubesWithMinY.OrderBy(td => td.RowPosition).ToList();
                        }
                        else if (tubesWithMinY.FindAll(td => td.RowPosition < sc.TubeSingleCircuit.Last().RowPosition).Count == tubesWithMinY.Count)
                        {
                            // All ties lie in lower rows, so descending order puts the nearest one
                            // first.
                            tubesWithMinY = tubesWithMinY.OrderByDescending(td => td.RowPosition).ToList();
                        }
                        else
                        {
                            // Ties lie on both sides; the highest row is the default pick, and the
                            // checks below apply only while more than one pick remains.
                            tubesWithMinY = tubesWithMinY.OrderByDescending(td => td.RowPosition).ToList();

                            if (sc.TubeSingleCircuit.Count != currentNumberTubesCircuit - 1)
                            {
                                if (sc.TubeSingleCircuit.Count == currentNumberTubesCircuit - 2)
                                {
                                    // With exactly two picks left, the second-highest row is
                                    // taken.
                                    tubesWithMinY[0] = tubesWithMinY[1];
                                }
                                else
                                {
                                    // Looks for some other candidate within two rows of the second
                                    // tie; if none exists, the second tie is taken.
                                    var temp2 = tubes.Find(td => td != tubesWithMinY[1] && td != tubesWithMinY[0] && Math.Abs(td.RowPosition - tubesWithMinY[1].RowPosition) <= 2);
                                    if (temp2 == null)
                                    {
                                        tubesWithMinY[0] = tubesWithMinY[1];
                                    }
                                    else
                                    {
                                        var temp3 = tubes.Find(td => td != tubesWithMinY[1] && td != tubesWithMinY[0] && Math.Abs(td.RowPosition - tubesWithMinY[0].RowPosition) <= 2);
                                        // Exactly two ties, each with a nearby follow-up tube,
                                        // make this a real branch, so the last tube is recorded.
                                        // With criticalJump it is recorded only if its Y is more
                                        // than half a pitch above the seed.
                                        if (tubesWithMinY.Count == 2 && temp3 != null)
                                        {
                                            if (addCriticalChoice)
                                            {
                                                if (!criticalJump || sc.TubeSingleCircuit.Last().Y > sc.TubeSingleCircuit[0].Y + Geometry.HalfTubePitch)
                                                {
                                                    criticalChoices.Add(sc.TubeSingleCircuit.Last());
                                                }

                                            }
                                        }



                                        // On the last circuit this two-way case keeps the highest
                                        // row. Otherwise, with three or more ties and the second
                                        // above the last tube's row, the lowest-row tie (last
                                        // after the descending sort) is taken.
                                        if (!(indexCurrentCircuit == CircuitsNumber - 1 && tubesWithMinY.Count == 2 && tubes.Find(td => td != tubesWithMinY[1] && td != tubesWithMinY[0] && Math.Abs(td.RowPosition - tubesWithMinY[0].RowPosition) <= 2) != null))
                                        {
                                            if (tubesWithMinY.Count > 2)
                                            {
                                                if (tubesWithMinY[1].RowPosition > sc.TubeSingleCircuit.Last().RowPosition)
                                                {
                                                    tubesWithMinY[0] = tubesWithMinY[tubesWithMinY.Count - 1];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // Applies on the second-to-last iteration of a short circuit when a
                        // different critical choice exists and the pick is at least one pitch away
                        // in Y. Example: RowsNumber 5 allows circuits of up to ceil(2.5)+1 = 4
                        // tubes. The pick is then swapped for its unallocated diagonal one row
                        // lower.
                        if (criticalChoices.Count > 0 && criticalChoices.Last() != sc.TubeSingleCircuit.Last() && currentNumberTubesCircuit <= Math.Ceiling(RowsNumber / 2d) + 1 && i == currentNumberTubesCircuit - 3 && tubesWithMinY[0].Y - sc.TubeSingleCircuit.Last().Y >= Geometry.TubePitch)
                        {
                            var temp4 = tubesWithMinY[0].Diagonal.Find(td => td.RowPosition == tubesWithMinY[0].RowPosition - 1);
                            if (temp4 != null && !temp4.IsAllocated)
                            {
                                tubesWithMinY[0] = temp4;
                            }
                        }
                    }

                    // Rejects the pick when there is none, when it is more than one row away and
                    // higher in Y, or when it is off-row and more than two rows or one pitch away.
                    if (tubesWithMinY.Count == 0 || ((Math.Abs(tubesWithMinY[0].RowPosition - sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].RowPosition) > 1 && tubesWithMinY[0].Y > sc.TubeSingleCircuit[sc.TubeSingleCircuit.Count - 1].Y) || ((Math.Abs(tubesWithMinY[0].RowPosition - sc.TubeSingleCircuit.Last().RowPosition) > 2 || Math.Abs(tubesWithMinY[0].Y - sc.TubeSingleCircuit.Last().Y) > Geometry.TubePitch) && (Math.Abs(tubesWithMinY[0].RowPosition - sc.TubeSingleCircuit.Last().RowPosition) >= 1))))
                    {
                        // If only one unallocated tube remains anywhere, the method stops and the
                        // circuit stays shorter.
                        if (HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated).Count == 1)
                        {
                            return;
                        }

                        var diagonals = sc.TubeSingleCircuit.Last().Diagonal;
                        // The grid is indexed [column, row] with TubePosition converted to a
                        // zero-based column; tdTemp is the last tube's own cell, and t is its
                        // diagonal one row up.
                        var tdTemp = HePrimarySettings.Tubes[sc.TubeSingleCircuit.Last().TubePosition - 1, sc.TubeSingleCircuit.Last().RowPosition];
                        var t = diagonals.Find(td => td.RowPosition == sc.TubeSingleCircuit.Last().RowPosition + 1);
                        SingleTubeDAKAR t2 = null;


                        var t3_2 = ((tubes.OrderByDescending(td => td.Y).ThenByDescending(td => tdTemp.X)).ToList())[0];

                        if (t3_2 != null && t3_2.RowPosition <= RowsNumber - 1)
                        {
                            // t2 is the tube dropped from the candidates, without being allocated,
                            // whenever a fallback succeeds.
                            t2 = tubes.FindAll(td => temp.Count > 0 && td.Y > temp[0].Y).OrderBy(td => td.X).ThenBy(td => td.Y).FirstOrDefault();


                        }
                        else
                        {
                            t2 = (tubes.OrderByDescending(td => td.Y).ThenBy(td => td.X).ToList())[0];


                        }

                        if (t != null && tdTemp == t)
                        {
                            // When the diagonal and the grid cell coincide, t becomes the nearest
                            // free tube at or beyond the last tube in both X and Y, lowest Y
                            // first.
                            var t4 = (HePrimarySettings.TubesList.FindAll(td => !td.IsAllocated && td.X >= sc.TubeSingleCircuit.Last().X && td.Y >= sc.TubeSingleCircuit.Last().Y).OrderBy(td => td.Y).ThenBy(td => td.X).ToList());
                            if (t4 != null && t4.Count > 0)
                            {
                                t = t4[0];
                            }
                        }
                        // Gives index 0 a slot so the fallback can overwrite it.
                        if (tubesWithMinY.Count == 0)
                        {
                            tubesWithMinY.Add(tdTemp);
                        }

                        // Fallbacks are tried in order: the grid cell, the diagonal, the next
                        // column one row lower, then the same column two rows lower.
                        if (!tdTemp.IsAllocated)
                        {
                            tubesWithMinY[0] = tdTemp;
                            tubes.Remove(t2);
                        }
                        else if (t != null && !t.IsAllocated)
                        {
                            tubesWithMinY[0] = t;
                            tubes.Remove(t2);
                        }
                        else
                        {
                            // The next-column cell is only read when the last tube is not in the
                            // final column and its row minus one is positive.
                            if (sc.TubeSingleCircuit.Last().TubePosition < TubesNumber && sc.TubeSingleCircuit.Last().RowPosition - 1 > 0)
                            {
                                t = HePrimarySettings.Tubes[sc.TubeSingleCircuit.Last().TubePosition, sc.TubeSingleCircuit.Last().RowPosition - 1];
                            }
                            else if (sc.TubeSingleCircuit.Last().RowPosition - 2 > 0)
                            {
                                t = HePrimarySettings.Tubes[sc.TubeSingleCircuit.Last().TubePosition - 1, sc.TubeSingleCircuit.Last().RowPosition - 2];
                            }


                            if (t != null && !t.IsAllocated)
                            {
                                tubesWithMinY[0] = t;
                                tubes.Remove(t2);
                            }
                            else
                            {
                                // Retries the two-rows-lower cell of the same column when the
                                // previous fallback was taken or allocated.
                                if (sc.TubeSingleCircuit.Last().RowPosition - 2 > 0)
                                {
                                    t = HePrimarySettings.Tubes[sc.TubeSingleCircuit.Last().TubePosition - 1, sc.TubeSingleCircuit.Last().RowPosition - 2];
                                }

                                if (t != null && !t.IsAllocated)
                                {
                                    tubesWithMinY[0] = t;
                                    tubes.Remove(t2);
                                }
                                else
                                {
                                    // With no free fallback, the circuit's tubes are released and
                                    // the exception goes to the caller. Tubes already removed from
                                    // the tubes list are not put back.
                                    foreach (var fqs in sc.TubeSingleCircuit)
                                    {
                                        fqs.IsAllocated = false;
                                    }

                                    throw new Exception("superwonderful not allowed jump");


                                }
                            }

                        }
                    }

                    // Commits the pick; removing it from tubes keeps later iterations and circuits
                    // from choosing it again.
                    sc.TubeSingleCircuit.Add(tubesWithMinY[0]);
                    tubesWithMinY[0].IsAllocated = true;
                    tubes.Remove(tubesWithMinY[0]);

                }
            }
            #endregion  
        }
    }
}
