/*
 * Assigns the tubes of a rectangular tube grid to circuits. CircuitsAutoGenMain picks a generator
 * from the working-position type. Some cases are generated in this solver's own frame. Fin/Air and
 * asymmetric-inlet cases are generated on a second solver prepared by GenHeatExchangerSupport, and
 * its tubes are mapped back into this grid with the row order reversed. CircuitsAutoGenRectangDx
 * resets allocation, builds diagonal tube chains, decides how many circuits of each tube count to
 * lay and in what order, and hands each batch to SetCurrentTypeOfCircuits; EvaluatePrank then
 * judges the leftover tubes. On failure the main method retries with avoidance flags set,
 * otherwise it raises PrankCircuitGenerated; PrankCircuitsAutoGen lays circuits with a simpler
 * per-type loop.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Runtime.ExceptionServices;

namespace QuareTro
{
  public partial class BaseCircuitSolver
  {
    /// <summary>
    /// On .NET Framework these attributes let the catch below also receive corrupted-state
    /// exceptions such as access violations. The method returns whatever list was assigned before a
    /// failure, with PrankCircuitGenerated set. For the direct generator paths that list is still
    /// empty, because the assignment never completed.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    private List<SingleCircuitDAKAR> CircuitsAutoGenMain()
    {
      List<SingleCircuitDAKAR> list = new List<SingleCircuitDAKAR>();
      // A second solver built from the same parameters; its results are read only after
      // GenHeatExchangerSupport(solver) returns true.
      BaseCircuitSolver solver = new BaseCircuitSolver(Geometry, HeType, WpType, FrameMetalSheet, Signature, HeadersNumber, RowsNumber, TubesNumber, CircuitsNumber, Counterflow, FrameHeight, FrameWidth, FrameShift, FinnedLength);
      bool solverGenerates = false;
      // Reset on every entry, including the recursive retries below, so flags from an earlier run
      // do not carry into this one.
      PrankCircuitGenerated = false;
      MirrorFail = false;
      try
      {
        if (WpType.Type == WorkingPositionType.Par || WpType.Type == WorkingPositionType.Dry)
        {
          list = CircuitsAutoGenOrizzontalHe();
        }
        else if (WpType.Type == WorkingPositionType.Fin || WpType.Type == WorkingPositionType.Air)
        {
          // For Fin/Air the horizontal generator runs in the support solver's frame, and each tube
          // is translated back into this solver's grid.
          if (GenHeatExchangerSupport(solver))
          {
            solverGenerates = true;
            solver.CircuitsData = solver.CircuitsAutoGenOrizzontalHe();
            foreach (SingleCircuitDAKAR item3 in solver.CircuitsData)
            {
              SingleCircuitDAKAR singleCircuitDAKAR = new SingleCircuitDAKAR();
              singleCircuitDAKAR.TubeSingleCircuit = new List<SingleTubeDAKAR>();
              foreach (SingleTubeDAKAR item4 in item3.TubeSingleCircuit)
              {
                // Support-solver tube (p, r) maps to this grid at [p-1, RowsNumber-r], reversing
                // row order. With 4 rows, row 1 becomes column 3 and row 4 becomes column 0. The
                // mapped tube is marked allocated so this grid's state matches the circuits
                // returned.
                singleCircuitDAKAR.TubeSingleCircuit.Add(HePrimarySettings.Tubes[item4.TubePosition - 1, RowsNumber - item4.RowPosition]);
                singleCircuitDAKAR.TubeSingleCircuit.Last().IsAllocated = true;
              }
              list.Add(singleCircuitDAKAR);
            }
          }
          else
          {
            // Thrown into the catch below, so an unsupported Fin/Air setup goes through the retry
            // and prank handling.
            throw new HeatExchangerException("InvalidCircuit");
          }
        }
        else if (WpType.XInlet == WpType.YInlet || (HeType.Sign == "REV" && WpType.Type == WorkingPositionType.Ver))
        {
          list = CircuitsAutoGenRectangDx();
        }
        else if (GenHeatExchangerSupport(solver))
        {
          // Records that the support solver ran, so the catch takes its constraint flags rather
          // than this solver's.
          solverGenerates = true;
          solver.CircuitsData = solver.CircuitsAutoGenRectangDx();
          foreach (SingleCircuitDAKAR item5 in solver.CircuitsData)
          {
            SingleCircuitDAKAR singleCircuitDAKAR2 = new SingleCircuitDAKAR();
            singleCircuitDAKAR2.TubeSingleCircuit = new List<SingleTubeDAKAR>();
            foreach (SingleTubeDAKAR item6 in item5.TubeSingleCircuit)
            {
              singleCircuitDAKAR2.TubeSingleCircuit.Add(HePrimarySettings.Tubes[item6.TubePosition - 1, RowsNumber - item6.RowPosition]);
              singleCircuitDAKAR2.TubeSingleCircuit.Last().IsAllocated = true;
            }
            list.Add(singleCircuitDAKAR2);
          }
        }
      }
      catch (Exception ex)
      {
        // A prank result is final: no retry is attempted and the list is returned with the flag
        // set.
        if (ex is GeneratePrankException)
        {
          PrankCircuitGenerated = true;
          return list;
        }
        // For a non-symmetric inlet whose failed generation the support solver ran, the
        // constraint flags come from that solver.
        if (WpType.XInlet != WpType.YInlet && solverGenerates)
        {
          SuperSuperActivated = solver.SuperSuperActivated;
          AvoidSuperSuper = solver.AvoidSuperSuper;
        }
        // The retry ladder starts here. AvoidSuperSuper is set before the nested call so that
        // call's own failure handling sees it. Because the nested call catches its own exceptions
        // and returns a list, its result is returned as is.
        if (SuperSuperActivated && !AvoidSuperSuper)
        {
          AvoidSuperSuper = true;
          try
          {
            return CircuitsAutoGenMain();
          }
          catch (Exception)
          {
            if (!AvoidSuper && !AvoidSuperSuper)
            {
              AvoidSuperSuper = true;
              AvoidSuper = true;
              AvoidMirrorCompletely = true;
              try
              {
                return CircuitsAutoGenMain();
              }
              catch (Exception)
              {
                PrankCircuitGenerated = true;
              }
              PrankCircuitGenerated = true;
            }
          }
        }
        // Every failure that reaches this point is reported only through PrankCircuitGenerated;
        // the caller still gets a list, which may be empty.
        PrankCircuitGenerated = true;
      }
      return list;
    }

    /// <summary>
    /// Builds the circuits in this solver's own frame. Order matters: it syncs Closed flags, clears
    /// allocation, checks mirroring, builds the diagonal chains, optionally runs dynamic type
    /// selection, then either sector circuits or ordered batches. It ends by calling EvaluatePrank
    /// and throws GeneratePrankException when that sets the flag.
    /// </summary>
    public List<SingleCircuitDAKAR> CircuitsAutoGenRectangDx()
    {
      // Snapshots the closed tubes from TubesList and copies Closed onto grid cells with the same
      // tube and row position, so both views agree before mirroring is checked. The cost is grid
      // cells times closed tubes.
      List<SingleTubeDAKAR> lst = HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => td.Closed);
      List<SingleCircuitDAKAR> result = new List<SingleCircuitDAKAR>();
      SingleTubeDAKAR[,] tubes = HePrimarySettings.Tubes;
      int upperBound = tubes.GetUpperBound(0);
      int upperBound2 = tubes.GetUpperBound(1);
      for (int i = tubes.GetLowerBound(0); i <= upperBound; i++)
      {
        for (int j = tubes.GetLowerBound(1); j <= upperBound2; j++)
        {
          SingleTubeDAKAR singleTubeDAKAR = tubes[i, j];
          foreach (SingleTubeDAKAR item in lst)
          {
            if (singleTubeDAKAR.TubePosition == item.TubePosition && singleTubeDAKAR.RowPosition == item.RowPosition)
            {
              singleTubeDAKAR.Closed = item.Closed;
            }
          }
        }
      }
      tubes = HePrimarySettings.Tubes;
      upperBound = tubes.GetUpperBound(0);
      upperBound2 = tubes.GetUpperBound(1);
      for (int k = tubes.GetLowerBound(0); k <= upperBound; k++)
      {
        for (int l = tubes.GetLowerBound(1); l <= upperBound2; l++)
        {
          tubes[k, l].IsAllocated = false;
        }
      }
      // IsMirrorAllowed may already set MirrorFail. If it does not, every closed tube with Y
      // strictly between NotNourishedMinY and NotNourishedMaxY must have a closed mirror; the
      // first open mirror sets MirrorFail.
      IsMirrorAllowed();
      if (!MirrorFail)
      {
        foreach (SingleTubeDAKAR item2 in lst)
        {
          if (item2.Y > NotNourishedMinY && item2.Y < NotNourishedMaxY)
          {
            GetMirrorPosition(item2, out var mirrorJ, out var mirrorK);
            if (!HePrimarySettings.Tubes[mirrorJ, mirrorK].Closed)
            {
              MirrorFail = true;
              break;
            }
          }
        }
      }
      result = new List<SingleCircuitDAKAR>();
      // Tubes left out of all circuits, counted as total minus planned. Example: 4 rows × 12 tubes
      // = 48; 5 circuits of 8 plus 1 of 6 use 46, leaving 2.
      HePrimarySettings.TubesExcludedNotNurished = RowsNumber * TubesNumber - (TubesCircuitsType1 * CircuitsType1 + TubesCircuitsType2 * CircuitsType2);
      int num = -1;
      int num2 = -1;
      int num3 = 0;
      int num4 = -1;
      bool flag = false;
      // The start cursor is the free tube with the lowest Y, ties broken by X, giving row index
      // num3 and tube index num4. Indexing [0] throws when no tube is free, and
      // CircuitsAutoGenMain's catch handles that.
      SingleTubeDAKAR singleTubeDAKAR3 = HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated).OrderBy((SingleTubeDAKAR td) => td.Y).ThenBy((SingleTubeDAKAR td) => td.X).ToList()[0];
      num3 = singleTubeDAKAR3.RowPosition - 1;
      num4 = singleTubeDAKAR3.TubePosition - 1;
      LastCircuitsToBeDeleted = 0;
      int num5 = 1;
      int num6 = 1;
      // Sized TubesNumber+1, but only indexes 0..TubesNumber-1 are filled by the loop below.
      Diagonals = new List<SingleTubeDAKAR>[TubesNumber + 1];
      foreach (SingleTubeDAKAR tubes2 in HePrimarySettings.TubesList)
      {
        tubes2.IsAllocated = false;
        tubes2.Diagonal = null;
      }
      // Called only for an even row count. Any Diagonal it sets on a tube reached by the chains
      // below is replaced there.
      if (RowsNumber % 2 == 0)
      {
        DakarStraitDiags();
      }
      double halfTubePitch = Geometry.TubePitch / 2.0;
      // One chain starts at each tube of grid column 0. Each next link is the tube at exactly X +
      // RowPitch and Y + half a tube pitch. The chain stops at the first position with no exact
      // match. Every tube on a chain references the same list object.
      for (int m = 0; m < TubesNumber; m++)
      {
        List<SingleTubeDAKAR> list = new List<SingleTubeDAKAR>();
        SingleTubeDAKAR singleTubeDAKAR4 = HePrimarySettings.Tubes[m, 0];
        singleTubeDAKAR4.Diagonal = list;
        while (singleTubeDAKAR4 != null)
        {
          list.Add(singleTubeDAKAR4);
          singleTubeDAKAR4 = HePrimarySettings.TubesList.Find((SingleTubeDAKAR td) => td.Y == singleTubeDAKAR4.Y + halfTubePitch && td.X == singleTubeDAKAR4.X + Geometry.RowPitch);
          if (singleTubeDAKAR4 != null)
          {
            singleTubeDAKAR4.Diagonal = list;
            continue;
          }
          break;
        }
        Diagonals[m] = list;
      }
      // Further chains start at Tubes[0, n], beginning at index 2 with HighRow and 1 otherwise,
      // stepping 1 for linear geometry and 2 otherwise. With 6 rows, non-linear and no HighRow,
      // they start at 1, 3 and 5. These chains are attached to tubes but are not stored in
      // Diagonals.
      int num7 = (HighRow ? 2 : 1);
      int num8 = (Geometry.IsLinear ? 1 : 2);
      for (int n = num7; n < RowsNumber; n += num8)
      {
        List<SingleTubeDAKAR> list2 = new List<SingleTubeDAKAR>();
        SingleTubeDAKAR singleTubeDAKAR5 = HePrimarySettings.Tubes[0, n];
        singleTubeDAKAR5.Diagonal = list2;
        while (singleTubeDAKAR5 != null)
        {
          list2.Add(singleTubeDAKAR5);
          singleTubeDAKAR5 = HePrimarySettings.TubesList.Find((SingleTubeDAKAR td) => td.Y == singleTubeDAKAR5.Y + halfTubePitch && td.X == singleTubeDAKAR5.X + Geometry.RowPitch);
          if (singleTubeDAKAR5 != null)
          {
            singleTubeDAKAR5.Diagonal = list2;
            continue;
          }
          break;
        }
      }
      CriticalDiag = null;
      // A critical diagonal is built only when circuits number at least 1.5 × tubes per row and
      // the circuit length is shorter than the row count. The length used is type 2 when any
      // type-2 circuit exists, else type 1. With 12 tubes per row, that needs 18 or more circuits.
      // The diagonal starts at Tubes[TubesNumber-1, 0], and each later row takes the tube half a
      // pitch lower in Y.
      int num9 = ((CircuitsType2 <= 0) ? TubesCircuitsType1 : TubesCircuitsType2);
      if (CircuitsNumber >= (double)TubesNumber * 1.5 && num9 < RowsNumber)
      {
        CriticalDiag = new List<SingleTubeDAKAR> { HePrimarySettings.Tubes[TubesNumber - 1, 0] };
        for (int num10 = 1; num10 < RowsNumber; num10++)
        {
          CriticalDiag.Add(HePrimarySettings.TubesList.Find((SingleTubeDAKAR td) => td.RowPosition == num10 + 1 && td.Y == CriticalDiag[num10 - 1].Y - Geometry.HalfTubePitch));
        }
      }
      moreShortCircuits = false;
      // Example: with 5 rows, ceil(5/2) = 3, so one type-2 circuit plus type-1 circuits of at most
      // 3 tubes sets moreShortCircuits.
      if (CircuitsType2 == 1 && (double)TubesCircuitsType1 <= Math.Ceiling((double)RowsNumber / 2.0))
      {
        moreShortCircuits = true;
      }
      int num11 = 0;
      DynamicTypeSelection = false;
      // Dynamic selection applies only when type-2 circuits span every row. Each pass lays one
      // circuit of a type chosen from what is still missing. num12 is integer division, so 7
      // type-1 over 2 type-2 gives 3.
      if (CircuitsType2 > 0 && TubesCircuitsType2 == RowsNumber)
      {
        DiagonalEndOfSector = DiagonAlley(HePrimarySettings.Tubes[0, 0]);
        TubeEndOfSector = HePrimarySettings.Tubes[DiagonalEndOfSector[DiagonalEndOfSector.GetLength(0) - 1, 1], DiagonalEndOfSector[DiagonalEndOfSector.GetLength(0) - 1, 0]];
        try
        {
          DynamicTypeSelection = true;
          int num12 = CircuitsType1 / CircuitsType2;
          while (result.Count < CircuitsNumber)
          {
            int num13 = 1;
            int num14 = result.FindAll((SingleCircuitDAKAR sc) => sc.TubeSingleCircuit.Count == TubesCircuitsType1).Count;
            int num15 = result.FindAll((SingleCircuitDAKAR sc) => sc.TubeSingleCircuit.Count == TubesCircuitsType2).Count;
            CurrentLastTubeDynamicSelection = null;
            // Once one type is complete, every later circuit is of the other type.
            if (num14 == CircuitsType1)
            {
              num13 = 2;
            }
            else if (num15 == CircuitsType2)
            {
              num13 = 1;
            }
            else
            {
              double upperFreeOutTubeY = 0.0;
              List<SingleTubeDAKAR> list3 = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.RowPosition == RowsNumber)
                                             orderby td.Y
                                             select td).ToList();
              // The outlet reference is the lowest-Y free tube of the last row, falling back to
              // the two rows before it. If none is free, the throw goes to the catch below and
              // this mode is abandoned.
              if (list3 == null || list3.Count == 0)
              {
                list3 = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.RowPosition == RowsNumber - 1)
                         orderby td.Y
                         select td).ToList();
              }
              if (list3 == null || list3.Count == 0)
              {
                list3 = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.RowPosition == RowsNumber - 2)
                         orderby td.Y
                         select td).ToList();
              }
              if (list3 == null || list3.Count == 0)
              {
                throw new Exception();
              }
              List<SingleTubeDAKAR> list4 = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated)
                                             orderby td.Y, td.X
                                             select td).ToList();
              double upperFreeInTubeX = 0.0;
              if (list4 != null || list4.Count > 0)
              {
                upperFreeInTubeX = list4[0].X;
              }
              upperFreeOutTubeY = list3[0].Y;
              // Type 2 is chosen only if three things hold: the free region below the outlet tube
              // and right of the inlet divides evenly into type-1 circuits, more than one type-1
              // circuit's worth of tubes lie above the outlet, and (type1 done + 1) / type2 done
              // exceeds num12. With no type-2 circuit yet, the double division gives infinity, so
              // the ratio test passes. Example: ratio 3, with 3 and 1 done, 4/1 > 3 selects type
              // 2.
              if (HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.Y <= upperFreeOutTubeY && td.X >= upperFreeInTubeX).Count % TubesCircuitsType1 == 0 && num14 < CircuitsType1)
              {
                if (HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.Y < upperFreeOutTubeY).Count > TubesCircuitsType1 && num15 < CircuitsType2 && (double)(num14 + 1) / (double)num15 > (double)num12)
                {
                  num13 = 2;
                  CurrentLastTubeDynamicSelection = list3[0];
                }
                else
                {
                  num13 = 1;
                }
              }
              else if (HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated && td.Y < upperFreeOutTubeY).Count < TubesCircuitsType1 && num14 < CircuitsType1)
              {
                num13 = 1;
              }
              else if (result.FindAll((SingleCircuitDAKAR sc) => sc.TubeSingleCircuit.Count == TubesCircuitsType2).Count < CircuitsType2)
              {
                num13 = 2;
              }
            }
            // Lays exactly one circuit. The cursor variables are passed by reference, so the next
            // pass continues where this one stopped.
            SetCurrentTypeOfCircuits((num13 != 1) ? TubesCircuitsType2 : TubesCircuitsType1, 1, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, true, flag, false);
          }
          return result;
        }
        catch (Exception ex)
        {
          // A prank result is passed up unchanged. Any other failure frees all tubes and discards
          // the circuits, so the sector and batch logic below starts from a clean grid.
          if (ex is GeneratePrankException)
          {
            throw;
          }
          foreach (SingleTubeDAKAR tubes3 in HePrimarySettings.TubesList)
          {
            tubes3.IsAllocated = false;
          }
          result = new List<SingleCircuitDAKAR>();
        }
      }
      // Sector mode uses CircuitForSector: [0,0] and [1,0] hold counts, and [0,1] and [1,1] give
      // the grid start cell. It is skipped under mirror priority or startWithType2. Math.Min
      // clamps the end tube's index to the last tube.
      if (CircuitForSector != null && CircuitForSector[0, 0] + CircuitForSector[1, 0] > 0 && !MirrorPriority && !startWithType2)
      {
        DiagonalEndOfSector = DiagonAlley(HePrimarySettings.Tubes[CircuitForSector[0, 1], CircuitForSector[1, 1]]);
        TubeEndOfSector = HePrimarySettings.Tubes[Math.Min(TubesNumber - 1, DiagonalEndOfSector[DiagonalEndOfSector.GetLength(0) - 1, 1]), DiagonalEndOfSector[DiagonalEndOfSector.GetLength(0) - 1, 0]];
        // Sector circuits are laid only for long type-1 circuits. The threshold uses integer
        // division: 6 rows need more than 5 tubes. Type-1 sector circuits are skipped when only
        // one type-1 circuit exists.
        if (TubesCircuitsType1 > RowsNumber / 2 + 2)
        {
          int[] array = new int[4]
          {
            CircuitForSector[0, 0],
            TubesCircuitsType1,
            CircuitForSector[1, 0],
            TubesCircuitsType2
          };
          if (array[0] > 0 && CircuitsType1 > 1)
          {
            SetCurrentTypeOfCircuits(array[1], array[0], ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, true, flag, false);
          }
          if (array[2] > 0)
          {
            SetCurrentTypeOfCircuits(array[3], array[2], ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, true, flag, false);
          }
        }
      }
      else
      {
        DiagonalEndOfSector = null;
        // Without a sector, the end of sector is the last tube on the chain that starts at
        // Tubes[0,0].
        TubeEndOfSector = HePrimarySettings.Tubes[0, 0].Diagonal.Last();
      }
      if (CircuitsNumber - result.Count > 0)
      {
        int currentTubeNum = 0;
        int num17 = 0;
        int nextTubeNum = 0;
        int num18 = 0;
        // Chooses which circuit length is laid first (currentTubeNum) and how many of each type
        // are missing, counting circuits by their tube count.
        if (moreShortCircuits || startWithType2)
        {
          currentTubeNum = TubesCircuitsType2;
          num17 = CircuitsType2 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == currentTubeNum).Count;
          nextTubeNum = TubesCircuitsType1;
          num18 = CircuitsType1 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == nextTubeNum).Count;
        }
        else if (TubesCircuitsType1 < RowsNumber - 1)
        {
          currentTubeNum = TubesCircuitsType1;
          num17 = CircuitsType1 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == currentTubeNum).Count;
          nextTubeNum = TubesCircuitsType2;
          num18 = CircuitsType2 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == nextTubeNum).Count;
        }
        else
        {
          int num19 = CircuitsType1 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType1).Count;
          int num20 = 0;
          if (CircuitsType2 > 0)
          {
            num20 = CircuitsType2 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType2).Count;
          }
          // In the last case the type with more missing circuits goes first, and ties favour type
          // 1.
          currentTubeNum = ((num19 >= num20) ? TubesCircuitsType1 : TubesCircuitsType2);
          num17 = ((num19 >= num20) ? num19 : num20);
          nextTubeNum = ((num19 >= num20) ? TubesCircuitsType2 : TubesCircuitsType1);
          num18 = ((num19 >= num20) ? num20 : num19);
        }
        // For mirroring, only even counts are laid here: 5 missing become 4, leaving the odd
        // circuit to the later calls. The missing count of the second type is recomputed between
        // calls, since the first call may have laid circuits of that length.
        if (!AvoidMirrorCompletely && MirrorPriority && RowsNumber % 2 == 0 && !MirrorFail && CircuitsType2 > 0)
        {
          int num21 = ((num17 % 2 == 0) ? num17 : (num17 - 1));
          if (num21 > 0)
          {
            SetCurrentTypeOfCircuits(currentTubeNum, num21, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, false, flag, false);
          }
          if (nextTubeNum == TubesCircuitsType1)
          {
            num18 = CircuitsType1 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType1).Count;
          }
          else
          {
            num18 = CircuitsType2 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType2).Count;
          }
          num21 = ((num18 % 2 == 0) ? num18 : (num18 - 1));
          if (num18 > 0 && num21 > 0)
          {
            SetCurrentTypeOfCircuits(nextTubeNum, num21, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, false, flag, false);
          }
        }
        // Recounted because the mirror branch may have added circuits of this length.
        if (currentTubeNum == TubesCircuitsType1)
        {
          num17 = CircuitsType1 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType1).Count;
        }
        else
        {
          num17 = CircuitsType2 - result.FindAll((SingleCircuitDAKAR scd) => scd.TubeSingleCircuit.Count == TubesCircuitsType2).Count;
        }
        if (num17 > 0)
        {
          SetCurrentTypeOfCircuits(currentTubeNum, num17, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, false, flag, false);
        }
        // From here the fill is by total rather than by type: the next type takes whatever is
        // still short of CircuitsNumber, and the first type takes any remainder after that.
        num18 = CircuitsNumber - result.Count;
        if (num18 > 0)
        {
          SetCurrentTypeOfCircuits(nextTubeNum, num18, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, false, flag, false);
        }
        num18 = CircuitsNumber - result.Count;
        if (num18 > 0)
        {
          SetCurrentTypeOfCircuits(currentTubeNum, num18, ref num, ref num2, ref num3, ref num4, num5, num6, result, ref num11, false, flag, false);
        }
      }
      // The prank check runs on the finished list. A positive result becomes an exception that
      // CircuitsAutoGenMain turns into PrankCircuitGenerated.
      EvaluatePrank(result);
      if (PrankCircuitGenerated)
      {
        throw new GeneratePrankException();
      }
      return result;
    }

    /// <summary>
    /// Picks CurrentLastTube from the free tubes. num is the number of circuits still to lay.
    /// </summary>
    private void SetLastTubes(List<SingleCircuitDAKAR> circs)
    {
      int num = CircuitsNumber - circs.Count;
      List<SingleTubeDAKAR> lst = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated)
                                   orderby td.X
                                   select td).ToList();
      // Keeps free tubes whose preceding tube in the same row is not free, that is, the first tube
      // of each free run, ordered by X.
      lst = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !lst.Exists((SingleTubeDAKAR td2) => td2.TubePosition == td.TubePosition - 1 && td2.RowPosition == td.RowPosition) && !td.IsAllocated)
             orderby td.X
             select td).ToList();
      // If there are fewer run starts than circuits left, allocated tubes below position
      // TubesNumber-1 are released and every free tube becomes a candidate.
      if (lst.Count - num < 0)
      {
        foreach (SingleTubeDAKAR item in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => td.IsAllocated && td.TubePosition < TubesNumber - 1))
        {
          item.IsAllocated = false;
        }
        lst = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated)
               orderby td.X
               select td).ToList();
      }
      SingleTubeDAKAR singleTubeDAKAR = null;
      // The critical diagonal can override the default pick when the circuits left plus one reach
      // its free tube count. When they are equal, the diagonal's last tube is used directly.
      if (CriticalDiag != null)
      {
        SingleTubeDAKAR criticalDiagLast = CriticalDiag.Last();
        int num2 = CriticalDiag.FindAll((SingleTubeDAKAR sc) => !sc.IsAllocated).Count;
        if (num + 1 >= num2)
        {
          if (num + 1 == num2)
          {
            singleTubeDAKAR = CriticalDiag[CriticalDiag.Count - 1];
          }
          else
          {
            // The needed count gets one extra when type-1 circuits exceed half the rows, rounded
            // up. num4 is how far that need exceeds the free critical tubes.
            int num3 = TubesCircuitsType1 > Math.Ceiling((double)RowsNumber / 2.0) ? (num + 1) : num;
            int num4 = num3 - num2;
            if (num4 > 0)
            {
              if (singleTubeDAKAR != null && singleTubeDAKAR.RowPosition == RowsNumber - 1)
              {
                singleTubeDAKAR = null;
              }
              // Candidates are row-1 tubes beyond the last critical tube by more than half a
              // pitch, highest Y first. The pick is list[num4-1], or list[num4-2] if that index
              // does not fit.
              List<SingleTubeDAKAR> list = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => td.Y > criticalDiagLast.Y + Geometry.HalfTubePitch && td.RowPosition == 1)
                                            orderby td.Y descending
                                            select td).ToList();
              if (HePrimarySettings.TubesList.Find((SingleTubeDAKAR td) => td.Y > CriticalDiag[CriticalDiag.Count - 1].Y + Geometry.HalfTubePitch && td.RowPosition == 1 && CircuitsNumber - circs.Count == 1) != null)
              {
                if (list.Count - 1 >= num4 - 1 && num4 - 1 > 0)
                {
                  singleTubeDAKAR = list[num4 - 1];
                }
                else if (list.Count - 1 >= num4 - 2 && num4 - 2 > 0)
                {
                  singleTubeDAKAR = list[num4 - 2];
                }
              }
            }
          }
        }
      }
      // The override is taken only if three things hold: its Y is below the default pick's, the
      // diagonal's last tube is still free, and at least two circuits remain. Otherwise the
      // default is the num-th candidate from the end of the X order; with 10 candidates and 3
      // circuits left, that is index 7.
      if (singleTubeDAKAR != null && singleTubeDAKAR.Y < lst[lst.Count - num].Y && !CriticalDiag.Last().IsAllocated && circs.Count < CircuitsNumber - 1)
      {
        CurrentLastTube = singleTubeDAKAR;
        CriticalDiagActivated = true;
      }
      else
      {
        CriticalDiagActivated = false;
        CurrentLastTube = lst[lst.Count - num];
      }
    }

    /// <summary>
    /// Flags a prank result when free tubes plus closed tubes exceed the tubes the plan leaves out.
    /// Example: 48 tubes with 46 planned allow 2, so 1 free plus 2 closed gives 3 &gt; 2 and sets
    /// the flag. A null list is always flagged.
    /// </summary>
    private void EvaluatePrank(List<SingleCircuitDAKAR> result)
    {
      if (result != null)
      {
        int num = RowsNumber * TubesNumber - CircuitsType1 * TubesCircuitsType1 - CircuitsType2 * TubesCircuitsType2;
        if (HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated).Count + HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => td.Closed).Count > num)
        {
          PrankCircuitGenerated = true;
        }
        else
        {
          PrankCircuitGenerated = false;
        }
      }
      else
      {
        PrankCircuitGenerated = true;
      }
    }

    /// <summary>
    /// Lays every type-1 circuit and then every type-2 circuit, one call per circuit, with no
    /// mirror or sector logic. The Zeller setting selects PrankCircuitZeller; otherwise
    /// PrankCircuit is used.
    /// </summary>
    public List<SingleCircuitDAKAR> PrankCircuitsAutoGen()
    {
      List<SingleCircuitDAKAR> list = new List<SingleCircuitDAKAR>();
      if (HePrimarySettings.Zeller)
      {
        _ = TubesCircuitsType1 / RowsNumber;
        _ = TubesCircuitsType2 / RowsNumber;
        SingleTubeDAKAR singleTubeDAKAR = (from td in HePrimarySettings.TubesList.FindAll((SingleTubeDAKAR td) => !td.IsAllocated)
                                           orderby td.Y, td.X
                                           select td).ToList()[0];
        _ = singleTubeDAKAR.TubePosition;
        _ = singleTubeDAKAR.RowPosition;
        for (int i = 0; i < CircuitsType1; i++)
        {
          PrankCircuitZeller(list, TubesCircuitsType1);
        }
        for (int j = 0; j < CircuitsType2; j++)
        {
          PrankCircuitZeller(list, TubesCircuitsType2);
        }
      }
      else
      {
        // rowPos, num and num2 are cursors shared by reference across all PrankCircuit calls. The
        // offset starts at -1, or -2 with HighRow, and the step is 2. Linear geometry or a single
        // row forces -1 and 1.
        int rowPos = 0;
        int num = -1;
        int num2 = 2;
        if (HighRow)
        {
          num = -2;
        }
        if (Geometry.IsLinear || RowsNumber == 1)
        {
          num = -1;
          num2 = 1;
        }
        for (int k = 0; k < CircuitsType1; k++)
        {
          PrankCircuit(list, ref rowPos, ref num, ref num2, TubesCircuitsType1);
        }
        for (int l = 0; l < CircuitsType2; l++)
        {
          PrankCircuit(list, ref rowPos, ref num, ref num2, TubesCircuitsType2);
        }
      }
      return list;
    }
  }
}
