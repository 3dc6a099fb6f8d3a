/*
 * Computes refrigerant-side pressure drops for a condenser coil and picks a circuit combination.
 * Either constructor copies the coil geometry and total mass flow into read-only properties; the
 * first derives internal diameters and sections from outer diameter and thickness.
 * TryOptimizeCircuitNumber scans the candidate combinations for one whose tube vapor velocity is
 * under a limit. Solve then fills the four pressure-drop properties: first the tubes and bends of
 * one circuit, then the headers and connections. TotalPressureDrop reads those properties, so it
 * stays zero until Solve or its two steps have run.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renneren
{
  public class CondPressureDropSolver
  {
    #region Properties

    internal double MassFlowRate { get; }

    internal double RowsPitch { get; }

    internal double RowsCount { get; }

    internal double TubeID { get; }

    internal double TubeLength { get; }

    internal double InletsCount { get; }

    internal double OutletsCount { get; }

    internal double InletsConnCount { get; }

    internal double OutletsConnCount { get; }

    internal double InletHeaderInternalSection { get; }

    internal double InletHeaderID { get; }

    internal double InletHeaderLength { get; }

    internal double InletHeaderRugosity { get; }

    internal double InletConnectionID { get; }

    internal double InletConnectionLength { get; }

    internal double InletConnectionRugosity { get; }

    internal double OutletHeaderInternalSection { get; }

    internal double OutletHeaderID { get; }

    internal double OutletHeaderLength { get; }

    internal double OutletHeaderRugosity { get; }

    internal double OutletConnectionID { get; }

    internal double OutletConnectionLength { get; }

    internal double OutletConnectionRugosity { get; }

    internal IEnumerable<CircuitCombination> PossibleCircs { get; }

    internal double TubesPressureDrop { get; private set; }

    internal double BendsPressureDrop { get; private set; }

    internal double HeadersPressureDrop { get; private set; }

    internal double ConnectionsPressureDrop { get; private set; }

    internal double TotalPressureDrop => TubesPressureDrop + BendsPressureDrop + HeadersPressureDrop + ConnectionsPressureDrop;

    #endregion Properties

    #region Constructors

    public CondPressureDropSolver(IEnumerable<CircuitCombination> possibleCircs, ThermoInputs ti)
    {
      // Internal diameter is outer diameter minus both walls, e.g. OD 0.012 and thickness 0.001
      // give 0.010.
      Func<double, double, double> ID = (od, th) => od - 2 * th;
      // Circular flow section from a diameter, e.g. 0.010 gives about 7.854e-5.
      Func<double, double> Area = (id) => Math.PI * id * id / 4.0;

      PossibleCircs = possibleCircs;
      MassFlowRate = ti.InternalMassFlowrate;
      RowsPitch = ti.RowsPitch;
      RowsCount = ti.RowsCount;
      TubeID = ti.TubeOD - 2 * ti.TubeThickness;
      TubeLength = ti.FinnedLength;
      InletsCount = ti.InletsCount;
      OutletsCount = ti.OutletsCount;
      InletsConnCount = ti.InletsConnCount;
      OutletsConnCount = ti.OutletsConnCount;

      InletHeaderRugosity = ti.InletHeaderRugosity;
      InletHeaderID = ID(ti.InletHeaderOD, ti.InletHeaderThickness);
      InletHeaderInternalSection = Area(InletHeaderID);
      InletHeaderLength = ti.InletHeaderLength;

      OutletHeaderRugosity = ti.OutletHeaderRugosity;
      OutletHeaderID = ID(ti.OutletHeaderOD, ti.OutletHeaderThickness);
      OutletHeaderInternalSection = Area(OutletHeaderID);
      OutletHeaderLength = ti.OutletHeaderLength;

      InletConnectionLength = ti.InletConnectionLength;
      InletConnectionID = ID(ti.InletHeaderOD, ti.InletHeaderThickness);
      InletConnectionRugosity = ti.InletHeaderRugosity;
      OutletConnectionLength = ti.OutletConnectionLength;
      OutletConnectionID = ID(ti.OutletHeaderOD, ti.OutletHeaderThickness);
      OutletConnectionRugosity = ti.OutletHeaderRugosity;
    }

    /// <summary>
    /// Copies already computed internal diameters, sections, lengths and rugosities straight from
    /// the geometry, with no derivation.
    /// </summary>
    internal CondPressureDropSolver(GeometryCoil geometry, double massFlowRate)
    {
      PossibleCircs = geometry.PossibleCircs;
      MassFlowRate = massFlowRate;
      RowsPitch = geometry.RowsPitch;
      RowsCount = geometry.RowsCount;
      TubeID = geometry.Tube.ID;
      TubeLength = geometry.Tube.Length;
      InletsCount = geometry.InletsCount;
      OutletsCount = geometry.OutletsCount;
      InletsConnCount = geometry.InletsConnCount;
      OutletsConnCount = geometry.OutletsConnCount;

      InletHeaderInternalSection = geometry.InletHeader.InternalSection;
      InletHeaderID = geometry.InletHeader.ID;
      InletHeaderLength = geometry.InletHeader.Length;
      InletHeaderRugosity = geometry.InletHeader.Rugosity;
      InletConnectionID = geometry.InletConnection.ID;
      InletConnectionLength = geometry.InletConnection.Length;
      InletConnectionRugosity = geometry.InletConnection.Rugosity;

      OutletHeaderInternalSection = geometry.OutletHeader.InternalSection;
      OutletHeaderID = geometry.OutletHeader.ID;
      OutletHeaderLength = geometry.OutletHeader.Length;
      OutletHeaderRugosity = geometry.OutletHeader.Rugosity;
      OutletConnectionID = geometry.OutletConnection.ID;
      OutletConnectionLength = geometry.OutletConnection.Length;
      OutletConnectionRugosity = geometry.OutletConnection.Rugosity;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Candidates are tried in the enumeration order of PossibleCircs, and the first whose velocity
    /// is below the limit wins. For example, a flow of 0.1 over 10 circuits gives 0.01 per tube;
    /// with vapor density 50 and a 0.010 tube ID (area 7.854e-5) the velocity is about 2.55, so it
    /// is accepted when the limit is above that.
    /// </summary>
    public bool TryOptimizeCircuitNumber(double maxVaporVelocity, InternalFluidState refrigerantState,
      out CircuitCombination solution)
    {
      foreach (var circ in PossibleCircs)
      {
        var circuitMassFlowrate = MassFlowRate / circ.TotalCircuitsCount;
        var areaTube = Math.PI * TubeID * TubeID / 4.0;
        var vaporVelocity = circuitMassFlowrate / refrigerantState.VaporDensity / areaTube;
        if (vaporVelocity < maxVaporVelocity)
        {
          solution = circ;
          return true;
        }
      }
      // When no candidate meets the limit, the last one is returned with false; an empty sequence
      // gives the default value.
      solution = PossibleCircs.LastOrDefault();
      return false;
    }

    /// <summary>
    /// Sets TubesPressureDrop and BendsPressureDrop as side effects besides returning their sum.
    /// The total flow is split evenly across all circuits, and only the Type1 tube count sets the
    /// circuit length.
    /// </summary>
    private double ComputeCircuitPressureDrop(InternalFluidState refrState, CircuitCombination circuit)
    {
      var flowInTube = MassFlowRate / circuit.TotalCircuitsCount;
      // A circuit of n tubes in series has n - 1 return bends, e.g. 6 tubes give 5 bends.
      var numOfBends = circuit.Type1CircuitTubesCount - 1;
      TubesPressureDrop = Correlations.ComputePressDropTubeMullerSteinhagenHeck(refrState,
        flowInTube, refrState.Quality, TubeID, TubeLength * circuit.Type1CircuitTubesCount);
      BendsPressureDrop = Correlations.CalculateTwoPhaseBendPressureDrop
        (refrState, flowInTube, refrState.Quality, TubeID, RowsPitch / 2) * numOfBends;
      return TubesPressureDrop + BendsPressureDrop;
    }

    /// <summary>
    /// Both steps are needed for TotalPressureDrop, because each fills a different pair of
    /// properties.
    /// </summary>
    internal void Solve(InternalFluidState refrState, CircuitCombination circuit)
    {
      ComputeCircuitPressureDrop(refrState, circuit);
      SolvePiping(refrState);
    }

    /// <summary>
    /// The inlet side is all vapor and the outlet side all liquid, so each side uses that phase's
    /// density and viscosity.
    /// </summary>
    internal void SolvePiping(InternalFluidState refrState)
    {
      // The whole mass flow is divided over the header section times the inlet connection count to
      // give one velocity.
      var velVainInlet = MassFlowRate / refrState.VaporDensity /
        (InletHeaderInternalSection * InletsConnCount);
      // Reynolds number is density times velocity times header ID over dynamic viscosity.
      var vainRe = refrState.VaporDensity * velVainInlet * InletHeaderID / refrState.VaporDynamicViscosity;
      var vainInHeadPD = Correlations.ComputeStraightTubePressureDrop(InletsCount,
        InletHeaderLength, InletHeaderID, InletHeaderRugosity, velVainInlet, vainRe,
        refrState.VaporDensity);
      // The connection drop reuses the header's velocity and Reynolds number rather than its own.
      var vainInConnPD = Correlations.ComputeBranchConnection(InletsConnCount,
        InletConnectionLength, InletConnectionID, InletConnectionRugosity, velVainInlet, vainRe,
        refrState.VaporDensity);

      var velLiqOutlet = MassFlowRate / refrState.LiquidDensity /
       (OutletHeaderInternalSection * OutletsConnCount);
      var liqRe = refrState.LiquidDensity * velLiqOutlet * OutletHeaderID / refrState.LiquidDynamicViscosity;
      var liqOutLinePD = Correlations.ComputeStraightTubePressureDrop(OutletsCount,
       OutletHeaderLength, OutletHeaderID, OutletHeaderRugosity, velLiqOutlet, liqRe,
       refrState.LiquidDensity);
      var llOutConnPD = Correlations.ComputeBranchConnection(OutletsConnCount,
        OutletConnectionLength, OutletConnectionID,
        OutletConnectionRugosity, velLiqOutlet, liqRe, refrState.LiquidDensity);

      // Header drops from both sides are summed into one value, and the connection drops into
      // another.
      HeadersPressureDrop = vainInHeadPD + liqOutLinePD;
      ConnectionsPressureDrop = vainInConnPD + llOutConnPD;
    }
  }

  #endregion Methods
}
