/*
 * Builds, filters and ranks heat exchanger design candidates for a chosen optimization type. The
 * general optimizer expands the original inputs into every allowed geometry and fin
 * thickness/pitch combination. It builds and validates each candidate in parallel and keeps only
 * the validated ones. It then picks one by stock availability, the chosen criterion, rows, fin
 * pitch and cost. The no-op optimizer returns the original inputs as the single candidate, and the
 * factory chooses between the two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renneren;
using AlvaNix;
using ELTERIA.Interop;

namespace QuareTro
{
  internal sealed class GeneralPurposeOptimizer : BaseOptimizer
  {
    #region Constructors

    internal GeneralPurposeOptimizer(ProjectData projectData, HeatExchangerInputs heatExchangerInputs, OptimizationType optimizationType) : base(projectData, heatExchangerInputs, optimizationType)
    {
    }

    #endregion Constructors

    #region Methods
    
    protected override HeatExchanger ChooseBestOptimization(IList<HeatExchanger> heCandidates)
    {
      IOrderedEnumerable<HeatExchanger> sorted;
      // With no criterion, candidates are ranked by fewest rows, then by the fin pitch and cost
      // tie-breakers below.
      if (OptimizationType == OptimizationType.OptimizeNone)
      {
        sorted = heCandidates.OrderBy(v => v.RowsCount);
      }
      else
      {
        // Candidates are first ordered by how many of their stock items are on stock, descending,
        // and only then by the chosen criterion.
        sorted = heCandidates.OrderByDescending(v => v.GetStockItems().Count(s => s.IsOnStock));

        switch (OptimizationType)
        {
          case OptimizationType.OptimizeByPrice:
            sorted = sorted.ThenBy(v => v.TotalCost);
            break;
          case OptimizationType.OptimizeBySize:
            sorted = sorted.ThenBy(v => v.OverallDepth);
            break;
          case OptimizationType.OptimizeByAirPressureDrop:
            sorted = sorted.ThenBy(v => v.ThermodynamicData.FinsSide.PressureDropDry);
            break;
          case OptimizationType.OptimizeByWeight:
            sorted = sorted.ThenBy(v => v.Weight);
            break;
          case OptimizationType.OptimizeByInternalVolume:
            sorted = sorted.ThenBy(v => v.InnerVolume);
            break;
          default:
            // Optimization types without a sorting rule fail here.
            throw new System.NotImplementedException(OptimizationType.ToString());
        }

        sorted = sorted.ThenBy(v => v.RowsCount);
      }

      // Ties go to the larger fin pitch, then the lower cost. An empty list yields null.
      return sorted.ThenByDescending(v => v.FinsData.FinPitch).ThenBy(v => v.TotalCost).FirstOrDefault();
    }

    protected override IList<HeatExchanger> GetOptimizationCandidates()
    {
      var oi = OriginalInputs;
      var materials = DataProvider.Materials;
      var inputs = new List<HeatExchangerInputs>(128);
      // A geometry type of -1 means none was chosen, so three round geometries are all tried.
      var geometryTypes = (oi.GeometryType == (GeometryType)(-1))
        ? new[] { GeometryType.Smooth_Round_19, GeometryType.Smooth_Round_38, GeometryType.Smooth_Round_51 }
        : new[] { oi.GeometryType };
      var operatingConditions = new OperatingConditions(oi.MinOperatingTemperature, oi.MaxOperatingTemperature, oi.MaxOperatingPressure, oi.MaxOperatingPressure, false, TestingMethod.Norm);

      foreach (GeometryType geometryType in geometryTypes)
      {
        // Supported fins are filtered by the current date, operating conditions, materials,
        // bare-tube flag and shape. They are then expanded into distinct (thickness, pitch) pairs.
        Geometry geometry = DataProvider.Geometries[geometryType];
        (double Thickness, double Pitch)[] finsCombinations = geometry.SupportedFins
          .FilterBy(DateTime.Now, null, operatingConditions, materials[oi.TubesMaterialType], oi.HasBareTubes, oi.FinsShape, null, materials[oi.FinsMaterialType])
          .SelectMany(fin => geometry.GetFinPitchesForFin(fin, ProjectType.ThermCalc).Select(pitch => (fin.Thickness, pitch)))
          .Distinct()
          .ToArray();

        (double Thickness, double Pitch)[] combinations = finsCombinations
          .Where(v => oi.IsAutoFinsPitch ? v.Pitch >= oi.FinsPitch : v.Pitch.AreSimilar(oi.FinsPitch))
          .OrderBy(v => v)
          .ToArray();

        // With auto pitch, pitches at or above the input pitch are kept; otherwise only a similar
        // pitch is kept. A thickness of 0 accepts every thickness.
        foreach (var comb in combinations.Where(f => oi.FinsThickness == 0 || f.Thickness.AreSimilar(oi.FinsThickness)))
        {
          double thickness = comb.Thickness;
          double pitch = comb.Pitch;

          // Each combination gets its own clone with a fixed pitch. The auto-pitch flag is
          // restored on the built candidate below.
          HeatExchangerInputs input = (HeatExchangerInputs)oi.Clone();
          input.GeometryType = geometryType;
          input.FinsThickness = thickness;
          input.FinsPitch = pitch;
          input.IsAutoFinsPitch = false;
          inputs.Add(input);
        }
      }

      HeatExchanger[] candidates = new HeatExchanger[inputs.Count];
      // Each index writes only its own array slot, so the parallel workers do not share entries.
      System.Threading.Tasks.Parallel.ForEach(System.Linq.Enumerable.Range(0, inputs.Count), (i) =>
      {
        try
        {
          // Construction or validation failures are swallowed and leave the slot null, which the
          // final filter drops.
          candidates[i] = new HeatExchanger(Project, DataProvider, inputs[i], ProjectType.ThermCalc);
          candidates[i].FinsData.IsAutoFinsPitch = oi.IsAutoFinsPitch;
          candidates[i].Validate(outcomes: new List<ValidationOutcome>());
        }
        catch (System.Exception) { }
      });

      return candidates.Where(v => v?.IsValidated ?? false).ToArray();
    }
    #endregion Methods
  }

  internal sealed class NoOpOptimizer : BaseOptimizer
  {
    internal NoOpOptimizer(ProjectData projectData, HeatExchangerInputs heatExchangerInputs) : base(projectData, heatExchangerInputs, OptimizationType.OptimizeNone)
    {

    }
    protected override IList<HeatExchanger> GetOptimizationCandidates() {
      // The candidate is not validated here.
      var candidate = new HeatExchanger(this.Project, this.DataProvider, this.OriginalInputs, ProjectType.ThermCalc);
      return new[] { candidate };
    }
    protected override HeatExchanger ChooseBestOptimization(IList<HeatExchanger> heCandidates)
    {
      return heCandidates.FirstOrDefault();
    }
  }

  public static class OptimizerFactory
  {
    public static BaseOptimizer Create(ProjectData project, HeatExchangerInputs hei, OptimizationType optimization)
    {
      switch (optimization)
      {
        case OptimizationType.OptimizeNone:
          // Even without a criterion, the general optimizer is needed when the fin pitch is
          // automatic or no geometry was chosen.
          if (hei.IsAutoFinsPitch || hei.GeometryType == (GeometryType)(-1))
            return new GeneralPurposeOptimizer(project, hei, optimization);
          else
            return new NoOpOptimizer(project, hei);
        case OptimizationType.OptimizeBySize:
        case OptimizationType.OptimizeByPrice:
        case OptimizationType.OptimizeByAirPressureDrop:
        case OptimizationType.OptimizeByWeight:
        case OptimizationType.OptimizeByInternalVolume:
          return new GeneralPurposeOptimizer(project, hei, optimization);
        default:
          throw new System.NotImplementedException(optimization.ToString());
      }
    }
  }
}
