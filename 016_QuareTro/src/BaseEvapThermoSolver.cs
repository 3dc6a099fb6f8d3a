/*
 * Sizes and rates an evaporator or condenser coil by repeatedly running the coil engine and
 * changing the row and circuit counts until the result is accepted. CompleteInputs fills in the
 * missing saturation pressures or temperatures in bar, and it sets InletQuality, OutletQualityGoal
 * and MaxPressureDrop. TrySetCircuitData reads those three values, so CompleteInputs must run
 * first. InitializeInputs sets up flow, finned length, rows and circuits before
 * ComputeHeatExchanger starts its loop. Each new circuit choice rebuilds the gas circuits and
 * headers, and when the circuit total changes it also recomputes the finned length from the
 * overall length.
 */
namespace QuareTro
{
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using AlvaNix;
  using Renneren;

  internal abstract class BaseEvapThermoSolver : BaseThermoSolver
  {
    #region Properties

    /// <summary>
    /// Vapor quality at the tube inlet. For evaporators it comes from the evaporating and
    /// condensing pressures and the subcooling; otherwise it is 1.
    /// </summary>
    internal double InletQuality { get; set; }

    /// <summary>
    /// 1 for evaporators, except code SUIN, which uses the user's outlet vapor quality. 0 for the
    /// other groups.
    /// </summary>
    internal double OutletQualityGoal { get; set; }

    /// <summary>
    /// Allowed drop in pascals: the saturation pressure at the evaporating temperature plus the
    /// fluid's MaxTemperatureDropEvap, minus the evaporating pressure. Only evaporators assign it.
    /// </summary>
    internal double MaxPressureDrop { get; set; }

    #endregion Properties

    #region Constructors

    public BaseEvapThermoSolver(HeatExchanger he) : base(he)
    {
    }

    #endregion Constructors

    #region Methods

    protected override void CompleteInputs()
    {
      // Extra length for cover plates, a cover box and a drip tray. Only the OverallLengthHeight
      // case below subtracts it.
      double extraCoversSize = FrameRules.GetExtraCoversSize(HeatExchanger.FrameData.HasInletSideCoverPlate || HeatExchanger.FrameData.HasOutletSideCoverPlate,
                                                             (HeatExchanger.FrameData.CoverBoxType != CoverBoxType.NotUsed), HeatExchanger.FrameData.DripTrayType != DripTrayType.NoTray);
      // When finned length will later be derived from overall length, it is cleared to NaN. When a
      // height is given, the tubes per row are derived from it.
      switch (HeatExchanger.DimensioningType)
      {
        case DimensioningType.OverallLengthOnly :
          HeatExchanger.FinnedLength = Double.NaN;
          break;
        case DimensioningType.OverallLengthHeight :
          HeatExchanger.TubesPerRowCount = FrameRules.GetTubesNumber(HeatExchanger.OverallDimensions.Height, HeatExchanger.OverallDimensions.Length - HeatExchanger.HeadersHeight - extraCoversSize, HeatExchanger.Geometry.TubePitch, HeatExchanger.Weight, HeatExchanger.FrameData.DripTrayType, false, 0);
          HeatExchanger.FinnedLength = Double.NaN;
          break;
        case DimensioningType.OverallHeightOnly:
          HeatExchanger.TubesPerRowCount = FrameRules.GetTubesNumber(HeatExchanger.OverallDimensions.Height, HeatExchanger.FinnedLength, HeatExchanger.Geometry.TubePitch, HeatExchanger.Weight, HeatExchanger.FrameData.DripTrayType, false, 0);
          break;
        case DimensioningType.FinnedLengthHeight :
          break;
      }

      // The cast requires a two-phase fluid. Pressures are stored in bar but the fluid works in
      // pascals, hence the BAR_TO_PA conversions.
      var fluid = (BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties);
      if (TubesTherm.FirstInputType == InputType.EvapCondTemp)
      {
        // Only evaporators get an evaporating pressure; other groups get 0. The condensing side is
        // always derived.
        TubesTherm.EvaporatingPressure = HeatExchanger.Type.Group == HeatExchangerGroup.Evaporator ? fluid.GetVaporSatPressure(TubesTherm.EvaporatingTemperature) / Utils.BAR_TO_PA : 0;
        TubesTherm.CondensingPressure = fluid.GetLiquidSatPressure(TubesTherm.CondensingTemperature) / Utils.BAR_TO_PA;
      }
      else if (TubesTherm.FirstInputType == InputType.EvapCondPress)
      {
        TubesTherm.EvaporatingTemperature = HeatExchanger.Type.Group == HeatExchangerGroup.Evaporator ? fluid.GetVaporSatTemperature(TubesTherm.EvaporatingPressure * Utils.BAR_TO_PA) : 0;
        TubesTherm.CondensingTemperature = fluid.GetLiquidSatTemperature(TubesTherm.CondensingPressure * Utils.BAR_TO_PA);
      }

      if (HeatExchanger.Type.Group == HeatExchangerGroup.Evaporator)
      {
        TubesTherm.TemperatureForDensity = TubesTherm.EvaporatingTemperature;
        // Example: saturation pressure of 320000 Pa at the raised temperature and an evaporating
        // pressure of 3 bar (300000 Pa) give 20000 Pa.
        MaxPressureDrop = fluid.GetVaporSatPressure(TubesTherm.EvaporatingTemperature + TubesTherm.Fluid.MaxTemperatureDropEvap) - (TubesTherm.EvaporatingPressure * Utils.BAR_TO_PA);
        InletQuality = fluid.CalculateInletQuality(TubesTherm.EvaporatingPressure * Utils.BAR_TO_PA, TubesTherm.CondensingPressure * Utils.BAR_TO_PA, TubesTherm.Subcooling);
        OutletQualityGoal = HeatExchanger.Type.Code == HeatExchangerCode.SUIN ? TubesTherm.OutletVaporQuality : 1;
      }
      else
      {
        TubesTherm.TemperatureForDensity = TubesTherm.CondensingTemperature;
        InletQuality = 1;
        OutletQualityGoal = 0;
      }

      // Holds bar, not pascals. It is 0 for non-evaporators when temperatures were the input.
      TubesTherm.PressureAtFluidInlet = TubesTherm.EvaporatingPressure;
    }

    /// <summary>
    /// Computation of the thermodynamic performance with iterations on the number of row of the evaporator and the number of circuits
    /// </summary>
    protected override ThermoOutputs ComputeHeatExchanger()
    {
      ThermoOutputs outputs = null;
      SolverActions action;
      int iteration = 0;

      // Must run before the loop so that rows, circuits and finned length exist for the first
      // engine call.
      InitializeInputs();

      while (iteration < BaseThermoSolver.MAX_SOLVER_ITERATIONS)
      {
        try
        {
          // A fresh engine is built from the current exchanger state each pass, so row and circuit
          // changes made below take effect on the next pass.
          outputs = new EvapCoilEngine(HeatExchanger.ToThermodynamicInputs(), FiniteVolumesCount, false).Solve();
        }
        catch (Exception ex)
        {
          // In case of too much pressure drop, add 1 row and recompute
          if (ShouldIncreaseRowsAfterCoreException(ex))
          {
            HeatExchanger.RowsCount++;
            _ = TrySetCircuitData();
            iteration++;
            continue;
          }

          // Any other failure propagates with its original stack trace.
          throw;
        }

        action = this.AcceptSolution(outputs);
        if (action == SolverActions.AcceptSolution)
        {
          break;
        }

        // Checked only after a rejected solution. Beyond 36 rows the required capacity is treated
        // as unreachable.
        if (outputs.RowsCount > 36)
        {
          throw new SolutionNotFoundException("CapacityTooHigh");
        }

        // A row increase takes precedence. The other adjustments are tried only when it is not
        // requested.
        if (action.HasFlag(SolverActions.IncreaseRows))
        {
          HeatExchanger.RowsCount++;
          _ = TrySetCircuitData();
          iteration++;
        }
        else
        {
          if (action.HasFlag(SolverActions.AdjustFluidMassFlow))
          {
            // The adjusted result is checked again right away. It either ends the loop or, if more
            // rows are wanted, restarts the loop with one more row.
            outputs = this.AdjustFluidMassFlowAction(outputs);

            action = this.AcceptSolution(outputs);
            if (action == SolverActions.AcceptSolution)
            {
              break;
            }

            if (action.HasFlag(SolverActions.IncreaseRows))
            {
              HeatExchanger.RowsCount++;
              _ = TrySetCircuitData();
              continue; 
            }
          }

          // This is an equality test, not HasFlag, so it runs only when AdjustDesingInput is the
          // sole requested action.
          if (action == SolverActions.AdjustDesingInput)
          {
            outputs = this.AdjustDesingInputAction(outputs);

            action = this.AcceptSolution(outputs);
            if (action == SolverActions.AcceptSolution)
            {
              break;
            }
          }

          iteration++;
        }
      }
      
      if (iteration >= BaseThermoSolver.MAX_SOLVER_ITERATIONS)
      {
        // Reached only when the loop ran out of iterations without accepting a solution.
        ThrowIfSolverDidNotConverge(iteration);
      }

      return outputs;
    }

    protected virtual bool ShouldIncreaseRowsAfterCoreException(Exception ex)
    {
      // With a manual circuit count, any engine exception leads to an extra row, not only a
      // pressure-drop one.
      return IsPressureDropTooHighException(ex) || IsManualCircuitsCount;
    }

    protected override bool TrySetCircuitData()
    {
      // Kept to detect whether the new combination changes the circuit total.
      int prevCircuitsCount = HeatExchanger.CircuitsCount;
      // State at the mean of inlet and goal quality. For example, 0.25 and 1 give 0.625.
      var fluidOutletState = ((BiphaseInternalFluid)InternalFluids.Get(TubesTherm.Fluid.Id, TubesTherm.MixtureConcentrationByMass, TubesTherm.UserDefinedFluidProperties))
                                     .GetStateFromPressQuality(TubesTherm.EvaporatingPressure * Utils.BAR_TO_PA, (InletQuality + OutletQualityGoal) / 2);

      var thermoInputs = HeatExchanger.ToThermodynamicInputs();
      var solver = new EvapPressureDropSolver(GetAllowableCircuitsCombinations(HeatExchanger.RowsCount).ToList(), thermoInputs,
                                              TubesTherm.EvaporatingPressure, TubesTherm.CondensingPressure);

      // Chooses among the allowed combinations within MaxPressureDrop. The combination it returns
      // is applied even when success is false.
      var success = solver.TryOptimizeCircuitNumber(thermoInputs.CapillarsInfo, MaxPressureDrop,
                                                    thermoInputs.MinCapillarsLength, InletQuality, fluidOutletState, out var combination,
                                                    hasCapillaries: HeatExchanger.Type.HasDistributors);

      HeatExchanger.SetCircuit(combination);
      // Headers and gas circuits depend on the circuit count, so they are rebuilt after every
      // circuit change.
      SetHeadersGasCircuits();

      if (prevCircuitsCount != combination.TotalCircuitsCount)
      {
        // Distributor sizes feed the extra-space length, so the finned length is recomputed only
        // when the circuit total changes.
        SetFinnedLength();
      }

      // A manual circuit count always counts as success.
      return success || HeatExchanger.IsManualCircuitsCount;
    }

    /// <summary>
    /// Finalize the initialization of inputs related to the overall size (the height) of the HE.
    /// </summary>
    protected override void InitializeInputs()
    {
      SetInternalMassFlowRate();
      SetFinnedLength();

      SetRowsNumber();

      // Circuit selection uses RowsCount, so SetRowsNumber has to come first. The result is
      // ignored here.
      TrySetCircuitData();
      FinalizeOverallGeometryInputs();
    }

    private void FinalizeOverallGeometryInputs()
    {
      // Input length can have been adjusted by FinalizeInputsMapping(),
      // so less tube rows will be found, update finned length accordingly
      if (EnumsHelper.HasOverallLength(HeatExchanger.DimensioningType))
      {
        double initialFinnedLength = HeatExchanger.FinnedLength;
        SetFinnedLength();
        // The NaN set by CompleteInputs counts as a change, so circuits are always recomputed on
        // the first pass in length-driven modes.
        if (Double.IsNaN(initialFinnedLength) || !initialFinnedLength.AreSimilar(HeatExchanger.FinnedLength))
        {
          _ = TrySetCircuitData();

          // Call again SetLength() to take into account the new tube rows number.
          SetFinnedLength();
        }
      }
    }

    /// <summary>
    /// Set the gas end circuits
    /// </summary>
    /// <param name="densityInlet">Density at headers inlet</param>
    /// <param name="densityOutlet">Density at headers outlet</param>
    protected void SetHeadersGasCircuits(double densityInlet, double densityOutlet, double minHeader = 0.0)
    {
      // Gas circuits are split first because their count sets the minimum number of header inlets
      // and outlets.
      SetGasCircuits();

      // Example: 3 gas circuits with manual headers of 2 inlets and 4 outlets gives 4. Without
      // manual headers it gives 3.
      int inletsCount = Math.Max(HeatExchanger.GasCircuitsCount, HeatExchanger.IsManualHeadersSelection ? Math.Max(HeatExchanger.InletsCount, HeatExchanger.OutletsCount) : 1);
      SetHeaders(densityInlet, densityOutlet, true, false, inletsCount, inletsCount, minHeader);

      // When more headers were needed than gas circuits exist, a manual gas-circuit count cannot
      // be raised. Otherwise the split is redone with one gas circuit per header.
      if (HeatExchanger.GasCircuitsCount < HeatExchanger.HeadersData.Count())
      {
        if (HeatExchanger.IsManualGasCircuitsCount)
        {
          throw new SolutionNotFoundException("NoHeadersFoundForFlowrate");
        }
        else
        {
          SetGasCircuits(HeatExchanger.HeadersData.Count());
        }
      }
    }

    /// <summary>
    /// Set the gas end circuits
    /// </summary>
    private void SetGasCircuits(int headersCount = 0)
    {
      int count;
      if (headersCount == 0)
      {
        // By default there is one gas circuit per 50 circuits, rounded up. For example, 120
        // circuits give 3.
        count = HeatExchanger.IsManualGasCircuitsCount ? HeatExchanger.GasCircuitsCount : (int)Math.Ceiling(HeatExchanger.CircuitsCount / 50.0);
      }
      else
      {
        count = headersCount;
      }

      int circuitsRemainder, circuitsPerGasCircuit;
      // The remainder goes one extra circuit at a time to the first gas circuits. For example, 101
      // circuits over 3 gives 34, 34 and 33.
      circuitsPerGasCircuit = Math.DivRem(HeatExchanger.CircuitsCount, count, out circuitsRemainder);

      // The first existing entry is the template. It is changed on each pass and handed to a new
      // GasCircuitData, so the list must not be empty.
      var prevCircuitData = HeatExchanger.GasCircuitsData.First();
      HeatExchanger.GasCircuitsData.Clear();
      for (int i = 0; i < count; i++)
      {
        prevCircuitData.FedCircuitsCount = circuitsPerGasCircuit + (circuitsRemainder > 0 ? 1 : 0);
        circuitsRemainder--;
        var gasCircuitDistributors = prevCircuitData.FindDistributorsPair(HeatExchanger.NormsData, HeatExchanger.OperatingConditions,
                                                                             prevCircuitData.Capillar?.OD ?? 0, prevCircuitData.FedCircuitsCount);

        prevCircuitData.Distributor1 = gasCircuitDistributors.Item1;
        prevCircuitData.Distributor2 = gasCircuitDistributors.Item2;
        HeatExchanger.GasCircuitsData.Add(new GasCircuitData(prevCircuitData, HeatExchanger.TubesData));
      }
    }

    protected void SetHeadersGasCircuits()
    {
      SetHeadersGasCircuits(TubesTherm.MonophaseLiquidDensity, TubesTherm.MonophaseVaporDensity, minHeader: 0);
    }

    protected virtual IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
    {
      int maxFedLines = HeaderRules.GetMaximumFedLines(HeatExchanger.TubesData.Tube?.MaterialGroup ?? MaterialGroupType.SteelCopper, false, HeatExchanger.WorkingPosition.HasOppositeHeaders);

      // Manual Circuits -> stop optmization and use the user number of circuit
      if (IsManualCircuitsCount)
      {
        // With a manual count, the combination built from the user's circuit count is the only
        // candidate. The try result is not checked.
        _ = CircuitRules.TryComputeCircuitData(rowsCount, HeatExchanger.TubesPerRowCount, HeatExchanger.CircuitsCount,
                                             maxFedLines, HeatExchanger.FinnedLength, Double.PositiveInfinity, isSameSideHeaders: !HeatExchanger.WorkingPosition.HasOppositeHeaders, true, out CircuitCombination circuitCombination);
        return new[] { circuitCombination };
      }
      else
      {
        return GetAllowableCircuitsCombinations(rowsCount, maxFedLines, Double.PositiveInfinity, true);
      }
    }

    protected override void SetFinnedLength()
    {
      if (EnumsHelper.HasOverallLength(HeatExchanger.DimensioningType))
      {
        // Largest header outer diameter present, or 0 when no header is set.
        double headersizemin = HeatExchanger.HeadersData.Where(h => h.Header != null)
                                                        .Select(h => h.Header.OD)
                                                        .DefaultIfEmpty(0)
                                                        .Max();

        // Uses the explicit bend if set. Otherwise it takes the cheapest supported bend whose
        // joint and size match the tube joint and pitch, falling back to the geometry's default
        // bend for the tube.
        var bend = HeatExchanger.TubesData.Bend ?? HeatExchanger.TubesData.Tube.SupportedBends
                                                       .OrderBy(v => v.Item.Cost)
                                                       .FirstOrDefault(v => v.Joint == HeatExchanger.TubesData.BendTubeJoint
                                                                            && HeatExchanger.Geometry.TubePitch.AreSimilar(v.Item.Size))
                                                       .Item ?? HeatExchanger.Geometry.DefaultBends[HeatExchanger.TubesData.Tube];

        StockBend bendmin = bend;

        // Largest distributor outer diameter across all gas circuits, or 0 when there are none.
        double distributormax = HeatExchanger.GasCircuitsData.SelectMany(gc => new[] { gc.Distributor1.Item, gc.Distributor2.Item }).Where(d => d != null).OrderByDescending(d => d.OD).FirstOrDefault()?.OD ?? 0;

        double additionalLength = Math.Round(FrameRules.GetExtraSpaceLength(headersizemin, distributormax, false, false, HeatExchanger.CircuitData.IsHighEfficiencyCircuitation, HeatExchanger.HeadersHeight, HeatExchanger.WorkingPosition.HasOppositeHeaders, bendmin.StdHeight, false, HeatExchanger.CircuitsCount <= 1));
        additionalLength += ExtraCoversTraySize;

        // Example: an overall length of 2000 with 150 of rounded extra space plus covers and tray
        // leaves a finned length of 1850.
        HeatExchanger.FinnedLength = HeatExchanger.OverallDimensions.Length - additionalLength;
      }
    }

    protected override PipeHETypeUsage GetExcludedHETypeUsageForHeader()
    {
      return PipeHETypeUsage.None;
    }

    protected override IReadOnlyCollection<double> GetExcludedHeaderDiameters()
    {
      // Three header diameters handed to the base class through this override.
      return new[] { 60, 88.9, 48.0 };
    }

    #endregion Methods
  }
}
