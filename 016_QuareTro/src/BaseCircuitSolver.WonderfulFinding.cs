/*
 * Chooses which unallocated tubes of the grid join the circuit whose first tube is
 * sc.TubeSingleCircuit[0]. It fills a list until that list holds currentNumberTubesCircuit - 1
 * tubes, and the first tube makes up the rest. SuperWonderfulFinding gathers tubes diagonal by
 * diagonal: first from the rows above the first tube, then column by column, capped by a last
 * allowed tube. GetHorizontalTubes walks down a column two rows at a time, steps onto a diagonal
 * neighbour when blocked, and hands back the last tube it took. SuperSuperWonderfulFinding grows a
 * given list from a last tube by walking that tube's diagonals back up the grid. All three read
 * the shared HePrimarySettings.Tubes grid, indexed by zero-based column then row, along with
 * CurrentLastTube and CurrentLastTubeDynamicSelection; the IsAllocated flags are only read here,
 * never set.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
  public partial class BaseCircuitSolver
  {
    /// <summary>
    /// Appends tubes to the caller's list, starting from lastTubeAdded, and stops once the list
    /// holds currentNumberTubesCircuit - 1 tubes or the walk leaves the grid. A tube qualifies only
    /// if it is unallocated and not already listed. With criticalJump, it must also differ from
    /// criticalTube and lie at an X no smaller than criticalTube's.
    /// </summary>
    private void SuperSuperWonderfulFinding(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, int indexCurrentCircuit, ref List<SingleTubeDAKAR> tubes, SingleTubeDAKAR lastTubeAdded, List <SingleTubeDAKAR> tubesToBeExcluded, bool criticalJump)
    {
      // The cutoff for the diagonal walk is CurrentLastTube unless a dynamic selection overrides
      // it. Tubes are accepted only if they come no later than this one, comparing Y first and
      // then X.
      var lastTrial = this.CurrentLastTube;

      if (this.CurrentLastTubeDynamicSelection != null)
      {
        lastTrial = this.CurrentLastTubeDynamicSelection;
      }

      // Zero-based grid indices of lastTubeAdded; yIndex drives the upward walk below.
      int yIndex = lastTubeAdded.RowPosition - 1;
      int xIndex = lastTubeAdded.TubePosition - 1;

      // Placeholder that stands when criticalJump is false; in that case no branch below reads
      // criticalTube.
      SingleTubeDAKAR criticalTube = new SingleTubeDAKAR();
      SingleTubeDAKAR lastHorTube = tubes.Count == 0 ? sc.TubeSingleCircuit[0] : tubes.Last();

      criticalTube.TubePosition = -1;


      if (criticalJump)
      {
        // The critical tube sits one row above the last listed tube (or above the circuit's first
        // tube when the list is empty), offset in Y by half the tube pitch. Find returns null when
        // no tube matches.
        criticalTube = this.HePrimarySettings.TubesList.Find(td => td.RowPosition == lastHorTube.RowPosition - 1 && td.Y == lastHorTube.Y + this.Geometry.HalfTubePitch);
      }

      // Only when a row two further down exists. [TubePosition - 1, RowPosition + 1] addresses the
      // tube two rows on in the same column. Its diagonal is scanned first, in ascending Y,
      // limited to tubes between lastTubeAdded.Y and CurrentLastTube.Y.
      if (lastTubeAdded.RowPosition + 2 <= this.RowsNumber)
      {
        var tempDiag = this.HePrimarySettings.Tubes[lastTubeAdded.TubePosition - 1, lastTubeAdded.RowPosition + 1].Diagonal.FindAll(td => td.Y >= lastTubeAdded.Y && !td.IsAllocated && td.Y <= this.CurrentLastTube.Y).OrderBy(td => td.Y).ToList();

        for (int k = 0; k < tempDiag.Count; k++)
        {
          // Stops filling once the list is one short of the circuit size.
          if (tubes.Count == currentNumberTubesCircuit - 1) break;

          if (criticalJump)
          {
            if (tempDiag[k] != criticalTube && tempDiag[k].X >= criticalTube.X)
            {
              if (tubes.Count == 0 || !tubes.Contains(tempDiag[k]))
              {
                tubes.Add(tempDiag[k]); 
              }
            }
          }
          else
          {
            if (tubes.Count == 0 || !tubes.Contains(tempDiag[k]))
            {
              tubes.Add(tempDiag[k]);
            }
          }
        }
      }

      // -1 means no diagonal tube has been taken yet. It is set to that tube's Y on the first
      // match and afterwards only compared against -1, so the look-ahead below runs at most once
      // per call.
      double baseK = -1;

      // Each pass scans the current tube's diagonal from its last entry to its first, then moves
      // two rows up. The loop also ends when the column index runs past TubesNumber.
      while (tubes.Count < currentNumberTubesCircuit - 1)
      {
        for (int i = lastTubeAdded.Diagonal.Count - 1; i >= 0; i--)
        {
          if (tubes.Count >= currentNumberTubesCircuit - 1) break;

          if (!lastTubeAdded.Diagonal[i].IsAllocated)
          {
            // Takes only tubes that come no later than lastTrial in Y-then-X order and lie beyond
            // the circuit's first tube in Y.
            if (lastTubeAdded.Diagonal[i].Y < lastTrial.Y || (lastTubeAdded.Diagonal[i].Y == lastTrial.Y && lastTubeAdded.Diagonal[i].X <= lastTrial.X))
            {
              if (lastTubeAdded.Diagonal[i].Y > sc.TubeSingleCircuit[0].Y)
              {
                // Both first-match branches perform the same look-ahead. This one is taken when
                // TubesCircuitsType1 is at most half the row count plus one; for example, 4 rows
                // allow values up to 3.
                if (this.TubesCircuitsType1 <= this.RowsNumber / 2.0 + 1 && yIndex == lastTubeAdded.RowPosition - 1 &&  baseK == -1)
                {
                  baseK = lastTubeAdded.Diagonal[i].Y;

                  SingleTubeDAKAR td = lastTubeAdded.Diagonal[i];

                  // Look-ahead on the tube two rows on from the first diagonal tube, in the same
                  // column. It is added only if it is unallocated and is exactly CurrentLastTube.
                  // The diagonal tube's own diagonal must also hold the circuit's first tube or a
                  // free tube level with it. Its free tubes up to CurrentLastTube.Y must still
                  // fit: with 3 such tubes and 2 listed, 3 + 2 + 2 = 7, so a size of 7 passes and
                  // 6 fails.
                  if (td.RowPosition + 2 <= this.RowsNumber)
                  {
                    SingleTubeDAKAR tempTube = this.HePrimarySettings.Tubes[td.TubePosition - 1, td.RowPosition + 1];

                    if (!tubes.Contains(tempTube))
                    {
                      if (criticalJump)
                      {
                        if (tempTube != criticalTube && tempTube.X >= criticalTube.X)
                        {
                          if (!tempTube.IsAllocated && tempTube == this.CurrentLastTube)
                          {
                            if (td.Diagonal.Find(tempTD => tempTD == sc.TubeSingleCircuit[0] || (!tempTD.IsAllocated && tempTD.Y == sc.TubeSingleCircuit[0].Y)) != null)
                            {
                              if (td.Diagonal.FindAll(tempTD => !tempTD.IsAllocated && tempTD.Y <= this.CurrentLastTube.Y).Count + tubes.Count + 2 <=
                                  currentNumberTubesCircuit)
                              {
                                tubes.Add(tempTube);
                              }
                            }
                          }
                        }
                      }
                      else
                      {
                        if (!tempTube.IsAllocated && tempTube == this.CurrentLastTube)
                        {
                          if (td.Diagonal.Find(tempTD => tempTD == sc.TubeSingleCircuit[0] || (!tempTD.IsAllocated && tempTD.Y == sc.TubeSingleCircuit[0].Y)) != null)
                          {
                            if (td.Diagonal.FindAll(tempTD => !tempTD.IsAllocated && tempTD.Y <= this.CurrentLastTube.Y).Count + tubes.Count + 2 <=
                                currentNumberTubesCircuit)
                            {
                              tubes.Add(tempTube);
                            }
                          }
                        }
                      }
                    }
                  }

                  // The diagonal tube itself is appended after the look-ahead tube, so when both
                  // qualify the list gains them in that order.
                  if (criticalJump)
                  {
                    if (lastTubeAdded.Diagonal[i] != criticalTube && lastTubeAdded.Diagonal[i].X >= criticalTube.X)
                    {
                      if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                      {
                        tubes.Add(lastTubeAdded.Diagonal[i]);
                      }
                    }
                  }
                  else
                  {
                    if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                    {
                      tubes.Add(lastTubeAdded.Diagonal[i]);
                    }
                  }
                }
                else if (yIndex == lastTubeAdded.RowPosition - 1 &&  baseK == -1)
                {
                  baseK = lastTubeAdded.Diagonal[i].Y;

                  SingleTubeDAKAR td = lastTubeAdded.Diagonal[i];

                  if (td.RowPosition + 2 <= this.RowsNumber)
                  {
                    SingleTubeDAKAR tempTube = this.HePrimarySettings.Tubes[td.TubePosition - 1, td.RowPosition + 1];

                    if (!tubes.Contains(tempTube))
                    {
                      if (!tempTube.IsAllocated && tempTube == this.CurrentLastTube)
                      {
                        if (td.Diagonal.Find(tempTD => tempTD == sc.TubeSingleCircuit[0] || (!tempTD.IsAllocated && tempTD.Y == sc.TubeSingleCircuit[0].Y)) != null)
                        {
                          if (td.Diagonal.FindAll(tempTD => !tempTD.IsAllocated && tempTD.Y <= this.CurrentLastTube.Y).Count + tubes.Count + 2 <= currentNumberTubesCircuit)
                          {
                            if (criticalJump)
                            {
                              if (tempTube != criticalTube && tempTube.X >= criticalTube.X)
                              {
                                tubes.Add(tempTube);
                              }
                            }
                            else
                            {
                              tubes.Add(tempTube);
                            }
                          }
                        }
                      }
                    }
                  }

                  if (criticalJump)
                  {
                    if (criticalTube == null || (lastTubeAdded.Diagonal[i] != criticalTube && lastTubeAdded.Diagonal[i].X >= criticalTube.X))
                    {
                      if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                      {
                        tubes.Add(lastTubeAdded.Diagonal[i]);
                      }
                    }
                  }
                  else
                  {
                    if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                    {
                      tubes.Add(lastTubeAdded.Diagonal[i]);
                    }
                  }
                }
                else
                {
                  // After the first match, every further qualifying diagonal tube is appended
                  // without any look-ahead.
                  if (criticalJump)
                  {
                    if (criticalTube == null || (lastTubeAdded.Diagonal[i] != criticalTube && lastTubeAdded.Diagonal[i].X >= criticalTube.X))
                    {
                      if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                      {
                        tubes.Add(lastTubeAdded.Diagonal[i]);
                      }
                    }
                  }
                  else
                  {
                    if (tubes.Count == 0 || !tubes.Contains(lastTubeAdded.Diagonal[i]))
                    {
                      tubes.Add(lastTubeAdded.Diagonal[i]);
                    }
                  }
                }
              }
            }
          }
        }
        // Moves two rows up in the same column. For example, a walk from row index 4 visits 2 and
        // then 0; the next step to -2 is clamped to 0 and the column changes.
        yIndex -= 2;
        if (yIndex < 0)
        {
          yIndex = 0;

          // From the top row, the walk restarts at column 0 when all of these hold: the circuit
          // starts in TubePosition 1, HighRow is false, there is more than one row, and the
          // diagonal's first tube lies below row 1. Otherwise it moves to the column after that
          // tube, because the tube's one-based TubePosition is used directly as a zero-based
          // index.
          if (sc.TubeSingleCircuit[0].TubePosition == 1 && !this.HighRow && this.RowsNumber > 1 && lastTubeAdded.Diagonal[0].RowPosition > 1)
          {
            xIndex = 0;
          }
          else
          {
            xIndex = lastTubeAdded.Diagonal[0].TubePosition;
          }
        }

        // Leaving the grid sideways ends the search even if the list is still short.
        if (xIndex >= this.TubesNumber) break;

        lastTubeAdded = this.HePrimarySettings.Tubes[xIndex, yIndex];
      }
    }
    
    /// <summary>
    /// Replaces tubes with a new list, which is why it is passed by ref, and walks from the
    /// circuit's first tube down its column two rows at a time. It returns through lastTubeAdded
    /// the last tube taken, or the first tube when none was taken.
    /// </summary>
    private void GetHorizontalTubes(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, SingleTubeDAKAR lastTrial, ref List<SingleTubeDAKAR> tubes, ref SingleTubeDAKAR lastTubeAdded)
    {
      tubes = new List<SingleTubeDAKAR>();
      // Zero-based index two rows after the first tube, since RowPosition is one-based.
      int yIndex = sc.TubeSingleCircuit[0].RowPosition + 1;

      while (tubes.Count < currentNumberTubesCircuit - 1)
      {
        SingleTubeDAKAR td;
        SingleTubeDAKAR last = sc.TubeSingleCircuit[0];

        if (tubes.Count > 0)
        {
          last = tubes.Last();
        }

        // The step is blocked when it runs past the last row or when the same-column tube is
        // taken. In that case the walk tries the unallocated diagonal neighbour of the last tube
        // in the next row.
        if (yIndex >= this.RowsNumber || this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].IsAllocated)
        {
          td = null;

          if (tubes.Count == 0)
          {
            td = sc.TubeSingleCircuit[0].Diagonal.Find(ttd => ttd.RowPosition == sc.TubeSingleCircuit[0].RowPosition + 1 && !ttd.IsAllocated);
          }
          else
          {
            td = last.Diagonal.Find(ttd => ttd.RowPosition == last.RowPosition + 1 && !ttd.IsAllocated);
          }


          // The neighbour must exist and come no later than CurrentLastTube in Y-then-X order;
          // otherwise the walk ends short.
          if ((td == null) || !(td.Y < this.CurrentLastTube.Y || (td.Y == this.CurrentLastTube.Y && td.X <= this.CurrentLastTube.X)))
          {
            break;
          }
          else
          {
            tubes.Add(td);
            // Continues two rows after the neighbour, now in the neighbour's column.
            yIndex = tubes.Last().RowPosition + 1;
          }
        }
        else
        {
          // A tube past lastTrial is skipped rather than ending the walk, while one within
          // lastTrial but past CurrentLastTube ends it. In both cases the index advances two rows,
          // so a run of skipped tubes ends in the blocked branch at the bottom of the grid.
          if (this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].Y < lastTrial.Y || (this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].Y == lastTrial.Y && this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].X <= lastTrial.X))
          {
            if ((this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].Y < this.CurrentLastTube.Y || (this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].Y == this.CurrentLastTube.Y && this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex].X <= this.CurrentLastTube.X)))
            {
              tubes.Add(this.HePrimarySettings.Tubes[last.TubePosition - 1, yIndex]);
            }
            else
            {
              break;
            }
          }

          yIndex += 2;
        }
      }


      lastTubeAdded = sc.TubeSingleCircuit[0];
      if (tubes.Count > 0)
      {
        lastTubeAdded = tubes.Last();
      }
      
    }

    /// <summary>
    /// Builds and returns a circuit's tube list from unallocated tubes that have a Y no greater
    /// than the cap and are not in tubesToBeExcluded, stopping at currentNumberTubesCircuit - 1
    /// tubes. It first drains diagonals from the rows above the first tube. It then takes diagonals
    /// column by column, starting at the column of the first tube's first diagonal neighbour.
    /// </summary>
    private List<SingleTubeDAKAR> SuperWonderfulFinding(SingleCircuitDAKAR sc, int currentNumberTubesCircuit, int indexCurrentCircuit, List <SingleTubeDAKAR> tubesToBeExcluded)
    {
      var tubes = new List<SingleTubeDAKAR>();
      // Zero-based column of the first diagonal neighbour; it is incremented once per pass of the
      // main loop.
      int xIndex = sc.TubeSingleCircuit[0].Diagonal[0].TubePosition - 1;

      List<List<SingleTubeDAKAR>> progressiveDiagRetro = null;

      var lastTrial = this.CurrentLastTube;
      
      if (this.CurrentLastTubeDynamicSelection != null)
      {
        lastTrial = this.CurrentLastTubeDynamicSelection;
      }
      
      
      // When the cap tube is already allocated, a new cap is picked from free tubes in the last
      // row. When there are more circuits than tubes per row, free tubes in the row before it are
      // also candidates.
      if (lastTrial.IsAllocated )
      {
        var tdList = new List<SingleTubeDAKAR>();
        if (this.CircuitsNumber <= this.TubesNumber )
        {
          // Skips allocated tubes from the highest column downward, takes the first free one, then
          // collects the contiguous run of free tubes toward lower columns.
          int yTube = this.TubesNumber - 1;
          while (this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1].IsAllocated && yTube > 0)
          {
            yTube--;
          }

          tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1]);
          yTube--;
          while (!this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1].IsAllocated && yTube > 0)
          {
            tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1]);
            yTube--;
          }
        }
        else
        {
          int yTube = this.TubesNumber - 1;
          while (this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1].IsAllocated && yTube > 0)
          {
            yTube--;
          }

          tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1]);

          if (!this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 2].IsAllocated)
          {
            tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 2]);
          }

          yTube--;
          while (!this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1].IsAllocated && yTube > 0)
          {
            tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 1]);
            if (!this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 2].IsAllocated)
            {
              tdList.Add(this.HePrimarySettings.Tubes[yTube, this.RowsNumber - 2]);
            }
            yTube--;
          }
        }
        // After sorting by column, the cap is counted from the end by the number of circuits from
        // this one onward. For example, 5 candidates, 4 circuits and indexCurrentCircuit 1 give
        // index 5 - 3 = 2, the third candidate.
        tdList = tdList.OrderBy(td => td.TubePosition).ToList();
        lastTrial = tdList[tdList.Count - (this.CircuitsNumber - indexCurrentCircuit)];
      }
      
      while (tubes.Count < currentNumberTubesCircuit - 1)
      {
        // Runs only on the first pass, because the list is non-null afterwards. If the row above
        // has no tube at TubePosition Tubes.GetLength(0) - 1, the loop ends and the empty list is
        // returned.
        if (progressiveDiagRetro == null)
        {
          progressiveDiagRetro = new List<List<SingleTubeDAKAR>>();
          
          // Starts one row above the first tube at the second-to-last one-based column. It then
          // climbs row by row to the tube at TubePosition 1, keeping each diagonal that still has
          // a free tube and stopping at the first one that has none.
          SingleTubeDAKAR tdPreviousDiag = this.HePrimarySettings.TubesList.Find(td => td.RowPosition == sc.TubeSingleCircuit[0].RowPosition - 1 && td.TubePosition == this.HePrimarySettings.Tubes.GetLength(0) - 1);
          if (tdPreviousDiag != null)
          {
            while (tdPreviousDiag != null)
            {
              if (tdPreviousDiag.Diagonal.Find(td => !td.IsAllocated) != null)
              {
                progressiveDiagRetro.Add(tdPreviousDiag.Diagonal);
                // The predicate reads the current value of tdPreviousDiag, so each Find looks one
                // row above the previous match.
                tdPreviousDiag = this.HePrimarySettings.TubesList.Find(td => td.RowPosition == tdPreviousDiag.RowPosition - 1 && td.TubePosition == 1);
              }
              else
              {
                break;
              }
            }

            // Diagonals are taken from the highest row reached back down to the one nearest the
            // first tube, each from its last entry to its first.
            int previousDiagCounter = progressiveDiagRetro.Count - 1;

            if (progressiveDiagRetro != null && progressiveDiagRetro.Count > 0)
            {
              while (previousDiagCounter >= 0 && tubes.Count < currentNumberTubesCircuit - 1)
              {
                for (int j = progressiveDiagRetro[previousDiagCounter].Count - 1; j >= 0; j--)
                {
                  if(tubes.Count >= currentNumberTubesCircuit - 1) break;
                  
                  if (!progressiveDiagRetro[previousDiagCounter][j].IsAllocated && progressiveDiagRetro[previousDiagCounter][j].Y <= lastTrial.Y &&
                      tubesToBeExcluded.Find(td => td == progressiveDiagRetro[previousDiagCounter][j]) == null)
                  {
                    tubes.Add(progressiveDiagRetro[previousDiagCounter][j]);
                  }
                }

                previousDiagCounter--;
              }
            }
          }
          else
          {
            break;
          }
        }

        // After the upper diagonals, one column's diagonal is consumed per pass until the list is
        // full.
        if (tubes.Count != currentNumberTubesCircuit - 1)
        {
            // At the column stored in DiagonalCouple[0, 1], and only if the first diagonal
            // neighbour is not listed yet, the first tube's own diagonal is scanned forward
            // instead of backward.
            if (xIndex == sc.DiagonalCouple[0, 1] && tubes.Find(td => td == sc.TubeSingleCircuit[0].Diagonal[0]) == null)
            {
                for (int i = 0; i < sc.TubeSingleCircuit[0].Diagonal.Count; i++)
                {
                    if (!sc.TubeSingleCircuit[0].Diagonal[i].IsAllocated && sc.TubeSingleCircuit[0].Diagonal[i].Y <= lastTrial.Y &&
                        tubesToBeExcluded.Find(td => td == sc.TubeSingleCircuit[0].Diagonal[i]) == null)
                    {
                        // CurrentLastTube is held back when it lies above the last row and occurs
                        // exactly once in TubesList. The continue also skips the fullness check,
                        // which runs again after the next added tube.
                        if (sc.TubeSingleCircuit[0].Diagonal[i] == this.CurrentLastTube &&
                            this.CurrentLastTube.RowPosition < this.RowsNumber &&
                            this.HePrimarySettings.TubesList.FindAll(td => td == sc.TubeSingleCircuit[0].Diagonal[i]).Count == 1)  continue;

                        tubes.Add(sc.TubeSingleCircuit[0].Diagonal[i]);
                    }

                    if (tubes.Count == currentNumberTubesCircuit - 1) break;
                }
            }
            else
            {
                List<SingleTubeDAKAR> tempDiag = sc.TubeSingleCircuit[0].Diagonal;

                // On the starting column the first tube's own diagonal is used; later columns take
                // their diagonal from Diagonals, and a null entry ends the search.
                if (xIndex != sc.TubeSingleCircuit[0].Diagonal[0].TubePosition - 1)
                {
                    tempDiag = this.Diagonals[xIndex];
                }

                if (tempDiag == null) break;

                for (int j = tempDiag.Count - 1; j >= 0; j--)
                {
                    if (!tempDiag[j].IsAllocated && tempDiag[j].Y <= lastTrial.Y)
                    {
                        if (tubesToBeExcluded.Find(td => td == tempDiag[j]) == null)
                        {
                            if (tempDiag[j] == this.CurrentLastTube &&
                                this.CurrentLastTube.RowPosition < this.RowsNumber &&
                                this.HePrimarySettings.TubesList.FindAll(td => td == tempDiag[j]).Count == 1) continue;

                            tubes.Add(tempDiag[j]);
                        }
                    }

                    if (tubes.Count == currentNumberTubesCircuit - 1) break;
                }
            }
        }

        else break;
        
        xIndex++;
      }
      
      
      return tubes;
    }
  }
}
