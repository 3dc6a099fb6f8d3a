/*
 * Narrows component catalogs and enum values to the choices that fit the current exchanger, runs
 * the thermodynamic solve and the additional working-point ratings, lists and renews the stock
 * items of every sub-assembly, infers starting parameters from temperatures, and expands the
 * exchanger into packing items. Each filter hands the candidate set and the exchanger's own
 * context (project creation date, type, norms, operating conditions) to HeComponentsFilters.
 * CalculationStatus is shared state: the background solves write it, and CancelAsyncCalculation
 * can overwrite it at any time. The async wrappers read it again after awaiting to decide whether
 * to publish results. Additional points are solved on an instance from CreateWorkingCopy, and only
 * a completed run's points are copied back.
 */
#pragma warning disable CS0618 // allow deprecated code to be compiled
using AlvaNix;
using Renneren;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTERIA.Interop;

namespace QuareTro

{
    public partial class HeatExchanger : ObservableObject
    {
        #region Methods: UI Lists Filters

        /// <summary>
        /// Candidates are all loaded geometries, narrowed only by the project type.
        /// </summary>
        public IEnumerable<Geometry> FilterGeometries()
            => HeComponentsFilters.FilterBy(Geometries.Values, ProjectType);

        /// <summary>
        /// Candidates come from Geometry.SupportedTubes, so only tubes of the currently selected
        /// geometry can appear.
        /// </summary>
        public IEnumerable<StockTube> FilterTubes(bool? hasBareTubes = null, Material material = null, double? thickness = null)
            => HeComponentsFilters.FilterBy(Geometry.SupportedTubes, Project.CreationDate, Type, NormsData, OperatingConditions, hasBareTubes, material, thickness);

        public IEnumerable<StockMetalSheet> FilterMetalSheets(Material tubesMaterial = null, MetalSheetUsabilities? usability = null,
                                                              Material material = null, double? thickness = null, CoverBoxType? coverBoxType = null)
            => HeComponentsFilters.FilterBy(MetalSheets.Values, Project.CreationDate, NormsData, OperatingConditions, tubesMaterial, usability,
                                            material, thickness, coverBoxType);

        /// <summary>
        /// Passes null where the tube and sheet filters pass NormsData, so fins are filtered
        /// without norms data.
        /// </summary>
        public IEnumerable<StockFin> FilterFins(Material tubesMaterial = null, bool? hasBareTubes = null, FinsShapes shape = FinsShapes.Unknown,
                                                double? finPitch = null, Material material = null, double? thickness = null)
            => HeComponentsFilters.FilterBy(Geometry.SupportedFins, Project.CreationDate, null, OperatingConditions, tubesMaterial, hasBareTubes,
                                            shape, finPitch, material, thickness);


        /// <summary>
        /// Iterator method: nothing runs until the result is enumerated, so ProjectType and Type
        /// are read at enumeration time.
        /// </summary>
        public IEnumerable<WorkingPosition> FilterWorkingPositions(bool? isTopInlet = null, bool? isCounterFlow = null,
                                                                   WorkingPositionType? workingPositionType = null, bool? hasInlets = null,
                                                                   WpHeadersOrientation? headersOrientation = null,
                                                                   bool? isForThermodynamics = null)
        {
            // There is no early return, so a price-list project gets UNDEFINED first and then
            // every filtered position as well.
            if (ProjectType == ProjectType.PriceList)
            {
                yield return WorkingPosition.UNDEFINED;
            }

            var result = HeComponentsFilters.FilterBy(WorkingPositions.Values, Type.Group, Type.Code,
                                   isTopInlet, isCounterFlow, workingPositionType, hasInlets, headersOrientation,
                                   isForThermodynamics);

            // Ordering by a bool descending puts counterflow positions (true) first; OrderBy is
            // stable, so the filter's order holds within each group.
            foreach (var wp in result.OrderByDescending(v => v.IsCounterflow))
            {
                yield return wp;
            }
        }

        /// <summary>
        /// Enum.GetValues yields every declared value, so the filter always starts from the full
        /// enum.
        /// </summary>
        public IEnumerable<DripTrayType> FilterDripTrayTypes(bool? isDuctExecution = null)
            => HeComponentsFilters.FilterBy((DripTrayType[])Enum.GetValues(typeof(DripTrayType)), isDuctExecution);

        public IEnumerable<CoverBoxType> FilterCoverBoxTypes()
            => HeComponentsFilters.FilterBy((CoverBoxType[])Enum.GetValues(typeof(CoverBoxType)));

        public IEnumerable<DropEliminatorType> FilterDropEliminatorTypes()
            => HeComponentsFilters.FilterBy((DropEliminatorType[])Enum.GetValues(typeof(DropEliminatorType)));

        public IEnumerable<StockDropEliminator> FilterDropEliminators(DropEliminatorType? type = null, Material material = null, double? pitch = null, int? folders = null)
            => HeComponentsFilters.FilterBy(DropEliminators.Values, Project.CreationDate, type, material, pitch, folders);

        public IEnumerable<StockMetalSheet> FilterDropEliminatorFrames(DropEliminatorType? type = null, Material bladesMaterial = null)
            => HeComponentsFilters.FilterBy(MetalSheets.Values, Project.CreationDate, type, bladesMaterial);

        public IEnumerable<StockDefrostResistor> FilterDefrostResistors(double? finnedLength = null, double? finThickness = null, double? finPitch = null)
            => HeComponentsFilters.FilterBy(DefrostResistors.Values, Project.CreationDate, finnedLength, finThickness, finPitch);
        public IEnumerable<InternalVector> FilterInternalFluids(HeatExchangerGroup? heGroup = null, HeatExchangerCode? heCode = null)
            => HeComponentsFilters.FilterBy(InternalFluids.Values, heGroup, heCode);

        public IEnumerable<ExternalVector> FilterExternalFluids(bool isGroupByFlueGas, PedApplication? pedApplication = null, bool? isFlueGas = null)
            => HeComponentsFilters.FilterBy(ExternalFluids.Values, isGroupByFlueGas, pedApplication, isFlueGas);

        /// <summary>
        /// Testing methods depend on the exchanger group and the current test pressure, so this
        /// list changes whenever OperatingConditions.TestPressure does.
        /// </summary>
        public IEnumerable<TestingMethod> FilterTestingMethods()
                    => HeComponentsFilters.FilterBy((TestingMethod[])Enum.GetValues(typeof(TestingMethod)), Type.Group, OperatingConditions.TestPressure);

        public IEnumerable<PicklingTypes> FilterPicklingTypes(MaterialGroupType? tubesMaterialGroup = null,
                                                              MaterialGroupType? frameMaterialGroup = null,
                                                              bool? isFullStainlessSteel = null)
        {
            return HeComponentsFilters.FilterBy((PicklingTypes[])Enum.GetValues(typeof(PicklingTypes)),
                                                tubesMaterialGroup, frameMaterialGroup, isFullStainlessSteel);
        }

        public IEnumerable<Coating> FilterCoatings(CoatingType preCoating = CoatingType.Unknown, bool? isMetallic = null,
                                           Dimension overallDimensions = null, double? weight = null, double? finDepth = null, double? finPitch = null)
        {
            // Unknown gets an empty-string key, so it sorts ahead of every coating with a
            // non-empty sign; the others follow in Sign order.
            return HeComponentsFilters.FilterBy(Coatings.Values, OperatingConditions, preCoating, isMetallic, overallDimensions, weight, finDepth, finPitch)
                                      .OrderBy(v => v.Code == CoatingType.Unknown ? "" : v.Sign); // Sort by name
        }


        public IEnumerable<CoatingApplicability> FilterCoatingApplicabilities(Coating coating = null)
            => HeComponentsFilters.FilterBy((CoatingApplicability[])Enum.GetValues(typeof(CoatingApplicability)), coating);

        #endregion

        #region Methods: Computation

        public void CancelAsyncCalculation()
        {
            // Only the status changes here; the token is not touched. A phase-2 run becomes
            // Suspended, and every other unfinished state becomes Canceled. The async wrappers
            // then see the new status after their await and skip publishing results.
            if (!IsCalculationDone)
                CalculationStatus = CalculationStatus == CalculationStatus.RunningPhase2 ? CalculationStatus.Suspended : CalculationStatus.Canceled;
        }

        public async Task AsyncSolveThermodynamics(CancellationToken token)
        {
            // Set before the task starts, so observers see phase 1 at once.
            CalculationStatus = CalculationStatus.RunningPhase1;
            // Passing the token to Task.Run cancels the task only if cancellation comes before it
            // starts. Cancellation during the solve is caught inside SolveThermodynamics, which
            // sets Canceled and returns normally.
            var task = Task.Run(() => SolveThermodynamics(token), token);
            try
            {
                // A failure in SolveThermodynamics is rethrown there and propagates out of this
                // await, because only TaskCanceledException is caught below.
                await task;
                // A Completed status already excludes Canceled, so this effectively means a
                // completed run with no cancellation requested on the token. Only then is the sign
                // computed.
                if (!(CalculationStatus == CalculationStatus.Canceled || token.IsCancellationRequested) && CalculationStatus == CalculationStatus.Completed)
                    ComputeSign();
            }
            catch (TaskCanceledException)
            {
                // Reached only when the task never started because the token was already
                // cancelled.
                CalculationStatus = CalculationStatus.Canceled;
            }
        }

        public async Task<CalculationStatus> AsyncSolveAdditionalCalculations(CancellationToken token)
        {
            // This instance shows phase 2 while the work runs on the copy made next.
            CalculationStatus = CalculationStatus.RunningPhase2;

            // The solve runs on this copy, and only its AdditionalWorkingPoints are read back, so
            // this instance's points are replaced only after a successful run.
            HeatExchanger workingCopy = CreateWorkingCopy(Guid.Empty, Project, ProjectType, Purpose);

            try
            {
                // TaskCanceledException is swallowed. Any other exception still runs the finally
                // block and then propagates to the caller.
                await Task.Run(() => workingCopy.SolveAdditionalCalculations(token), token);
            }
            catch (TaskCanceledException) { }
            finally
            {
                // If CancelAsyncCalculation set Canceled or Suspended, or the token was cancelled,
                // the copy's outcome is discarded and this instance keeps that status.
                if (!(CalculationStatus == CalculationStatus.Canceled || CalculationStatus == CalculationStatus.Suspended || token.IsCancellationRequested))
                {
                    if (workingCopy.CalculationStatus == CalculationStatus.Completed)
                        GetAdditionalResultsFromWorkingCopy(workingCopy);
                    // The status mirrors the copy's final status whether or not results were
                    // copied.
                    CalculationStatus = workingCopy.CalculationStatus;
                }
            }
            // Returns this instance's status, which may be the Canceled or Suspended value left by
            // CancelAsyncCalculation.
            return CalculationStatus;
        }

        private void GetAdditionalResultsFromWorkingCopy(HeatExchanger workingCopy)
        {
            // Clearing and refilling changes the existing collection in place instead of swapping
            // in a new one. Points the copy removed as failing are gone here too.
            AdditionalWorkingPoints.Clear();
            foreach (var wp in workingCopy.AdditionalWorkingPoints)
            {
                AdditionalWorkingPoints.Add(wp);
            }
        }

        public void CalibrateFinsCoeff(FinsCoeff finsCoeff)
        {
            // Assigned before the solver is created from this instance, so the solve uses this
            // calibration.
            FinsCoeffsCalibration = finsCoeff;
            try
            {
                var solver = Renneren.ThermoSolverFactory.Create(this);
                solver.Solve();
                // Recomputes with the exchanger's current overall dimensions after solving.
                ComputeConstructiveVariables(OverallLength, OverallHeight, OverallDepth);
            }
            catch (Exception)
            {
                // Any exception is absorbed and reported only through the status, unlike
                // SolveThermodynamics, which rethrows.
                CalculationStatus = CalculationStatus.Failed;
            }
        }

        public void SolveThermodynamics(CancellationToken token, OptimizationType optimizationType = OptimizationType.OptimizeNone)
        {
            try
            {
                // Cancellation is checked only between steps, before and after the optimizer; a
                // running Optimize call is not interrupted here.
                var heInputs = ToHeatExchangerInputs();
                token.ThrowIfCancellationRequested();
                var result = OptimizerFactory.Create(Project, heInputs, optimizationType).Optimize(false);
                token.ThrowIfCancellationRequested();
                // Results are copied only after the second cancellation check, so a run cancelled
                // during optimization leaves earlier results unchanged.
                CopySolverResultsFrom(result);
                CalculationStatus = CalculationStatus.Completed;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not rethrown, so callers see a normal return with a Canceled
                // status.
                CalculationStatus = CalculationStatus.Canceled;
            }
            catch (Exception)
            {
                CalculationStatus = CalculationStatus.Failed;
                // Marks Failed and then rethrows, so AsyncSolveThermodynamics and the per-point
                // loop below both see the failure.
                throw;
            }

        }

        public void SolveAdditionalCalculations(CancellationToken token)
        {
            try
            {
                CalculationStatus = CalculationStatus.RunningPhase2;
                // One copy is reused for every point. Each pass overwrites the inputs it needs,
                // and any input not set in a pass keeps its value from the last.
                HeatExchanger workingCopy = CreateWorkingCopy(Guid.Empty, Project, ProjectType, Purpose);

                // ToList takes a snapshot because failing points are removed from
                // AdditionalWorkingPoints inside the loop. RevMode points are skipped and stay in
                // the list untouched.
                foreach (var wp in AdditionalWorkingPoints.Where(v => v.Type != WorkingPointType.RevMode).ToList())
                {
                    // Puts the copy in rating mode with manual headers, a manual gas circuit
                    // count, a fixed fin pitch and no surface safety, so only the point's own
                    // inputs vary between solves.
                    workingCopy.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
                    workingCopy.IsManualHeadersSelection = true;
                    workingCopy.IsManualGasCircuitsCount = true;
                    workingCopy.FinsData.IsAutoFinsPitch = false;
                    workingCopy.ThermodynamicData.FinsSide.SafetyOnSurface = 0;
                    workingCopy.ThermodynamicData.FinsSide.InletTemp = wp.InletTemperature;
                    workingCopy.ThermodynamicData.FinsSide.InletHumidity = wp.InletRelHumidity;
                    workingCopy.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;
                    // A positive flow is taken as given in the display unit and turned into a mass
                    // flow using the finned length and height. Zero or below means the point
                    // adopts this exchanger's own dry air flow.
                    if(wp.DryAirFlowRate > 0)
                    {
                        workingCopy.ThermodynamicData.FinsSide.DryAirFlowRate = ThermodynamicData.FinsSide.UoMDryFlowRateToMass(wp.DryAirFlowRate, FinnedLength, FinnedHeight);
                    }
                    else
                    {
                        workingCopy.ThermodynamicData.FinsSide.DryAirFlowRate = ThermodynamicData.FinsSide.DryAirFlowRate;
                        // Writes the adopted flow back onto the point in its display unit, so the
                        // point records the flow it was actually rated with.
                        wp.DryAirFlowRate = ThermodynamicData.FinsSide.MassDryFlowRateToUoM(ThermodynamicData.FinsSide.DryAirFlowRate, ThermodynamicData.FinsSide.DryAirFlowRateUnit, FinnedLength, FinnedHeight);
                    }
                    // Only liquid types get tube-side inputs from the point; steam, evaporator,
                    // condenser and cross-flow keep the copy's inputs. Any other code throws
                    // NotImplementedException, which the catches below do not handle, so it leaves
                    // the method.
                    switch (workingCopy.Type.Code)
                    {
                        case HeatExchangerCode.SENSIBLE_HEATER:
                        case HeatExchangerCode.COIL:
                        case HeatExchangerCode.PREHEATER:
                        case HeatExchangerCode.DRY_COOLER:
                            workingCopy.ThermodynamicData.TubesSide.FirstInput = wp.LiquidInletTemp;
                            workingCopy.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
                            // The inlet temperature is always the first input. The second is
                            // either the outlet temperature or a flow rate with its unit; any
                            // other input type throws.
                            switch (wp.LiquidInputType)
                            {
                                case InputType.OutletTemp:
                                    workingCopy.ThermodynamicData.TubesSide.SecondInput = wp.LiquidOutletTemp;
                                    workingCopy.ThermodynamicData.TubesSide.SecondInputType = InputType.OutletTemp;
                                    break;
                                case InputType.FlowRate:
                                    workingCopy.ThermodynamicData.TubesSide.SecondInput = wp.LiquidFlowRate;
                                    workingCopy.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
                                    workingCopy.ThermodynamicData.TubesSide.FlowRateInputUoM = wp.LiquidFlowRateUnit;
                                    break;
                                default:
                                    throw new NotImplementedException();
                            }
                            break;
                        case HeatExchangerCode.STEAM_COIL:
                        case HeatExchangerCode.EVAPORATOR:
                        case HeatExchangerCode.CONDENSER:
                        case HeatExchangerCode.CROSS_FLOW:
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    try
                    {
                        // Cancellation inside this call is absorbed by SolveThermodynamics, which
                        // sets the copy's status and returns. Other failures are rethrown and
                        // caught just below.
                        workingCopy.SolveThermodynamics(token);
                    }
                    catch (Exception ex)
                    {
                        // A failing point is removed from this list. Only a Custom point
                        // aborts the whole run with a user-facing exception; generated points are
                        // dropped silently.
                        AdditionalWorkingPoints.Remove(wp);
                        // A Custom point ends the whole loop with the solver's message; the points
                        // handled before it keep their results.
                        if (wp.Type == WorkingPointType.Custom)
                            throw new WorkingPointNotComputableException(ex.Message);
                        continue;
                    }
                    // Stores the copy's fins-side and tubes-side data on the point; the next pass
                    // overwrites the copy.
                    wp.SetResults(workingCopy.ThermodynamicData.FinsSide, workingCopy.ThermodynamicData.TubesSide);
                }
            }
            catch (OperationCanceledException)
            { }
            catch (ThermodynamicException)
            {
                // Completed is set even though the exception is rethrown, so the status does not
                // stay at RunningPhase2.
                CalculationStatus = CalculationStatus.Completed;
                throw;
            }

            // Also reached after a swallowed OperationCanceledException, so a cancelled run also
            // ends as Completed here.
            CalculationStatus = CalculationStatus.Completed;
        }

        #endregion

        #region Methods: Revisions





        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a new number is given for a validated version 0,
        /// for any version other than the latest, or for a validated or deprecated latest version
        /// marked NewRevision. Example: version 3 with a maximum of 3, validated and NewRevision,
        /// gives 4; the same version unvalidated keeps 3; version 1 with a maximum of 3 gives 4.
        /// </summary>
        private int GetNewVersionNumber() => VersionNumber == 0 && IsValidated || VersionNumber != MaxVersionNumber || (IsValidated || IsDeprecated)
                                             && DirtyStatus == DirtyStatus.NewRevision
                                            ? MaxVersionNumber + 1
                                            : VersionNumber;

        /// <summary>
        /// Lazy and not de-duplicated: items come in the order fins, tubes, frame, drop eliminator,
        /// defrost resistors, headers, gas circuits. The frame needs the fins data and the selected
        /// tube.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems()
        {
            foreach (var si in FinsData.GetStockItems())
                yield return si;
            foreach (var si in TubesData.GetStockItems())
                yield return si;
            foreach (var si in FrameData.GetStockItems(FinsData, TubesData.Tube))
                yield return si;
            foreach (var si in DropEliminatorData.GetStockItems())
                yield return si;
            foreach (var si in DefrostResistorsData.GetStockItems())
                yield return si;
            foreach (var si in HeadersData.SelectMany(hd => hd.GetStockItems()))
                yield return si;
            foreach (var si in GasCircuitsData.SelectMany(gcd => gcd.GetStockItems()))
                yield return si;
        }

        /// <summary>
        /// Iterator: replacement runs only as the caller enumerates, so a result that is never
        /// enumerated replaces nothing. The project date is read once, when enumeration starts.
        /// </summary>
        public IEnumerable<(StockItem, StockItem)> ReplaceExpiredStockItems()
        {
            DateTime prjDate = Project.CreationDate;

            foreach (var si in FinsData.ReplaceExpiredStockItems(prjDate))
                yield return si;
            foreach (var si in TubesData.ReplaceExpiredStockItems(prjDate))
                yield return si;
            foreach (var si in FrameData.ReplaceExpiredStockItems(prjDate))
                yield return si;
            foreach (var si in DropEliminatorData.ReplaceExpiredStockItems(prjDate))
                yield return si;
            foreach (var si in DefrostResistorsData.ReplaceExpiredStockItems(prjDate))
                yield return si;
            foreach (var si in HeadersData.SelectMany(hd => hd.ReplaceExpiredStockItems(prjDate)))
                yield return si;
            foreach (var si in GasCircuitsData.SelectMany(gcd => gcd.ReplaceExpiredStockItems(prjDate)))
                yield return si;
        }

        #endregion

        #region Methods: Other



        public static void InferParameters(IReadOnlyDictionary<GeometryType, Geometry> geometries, IReadOnlyDictionary<HeatExchangerCode, HeatExchangerType> heTypes, 
                                           IReadOnlyDictionary<string, WorkingPosition> workingPositions,
                                           HeCalculationGoal calcGoal, double airInletTemp, double airOutletTemp, double tubesInletTemp, double tubesOutletTemp,
                                           InternalVector internalFluid,
                                           out OperatingConditions inferredOpConds, out HeatExchangerType inferredHeType, out WorkingPosition inferredWp)
        {
            // Hotter or colder is decided from the two inlet temperatures only.
            var isTubesFluidHotter = tubesInletTemp > airInletTemp;
            var isHighTemperaturePreheater = isTubesFluidHotter && tubesInletTemp > 110;
            // A null fluid counts as not monophase and not CO2, so it takes the evaporator or
            // condenser branch.
            var isMonophase = internalFluid?.IsMonoPhase ?? false;
            var isCO2 = internalFluid is InternalVector ev && ev.Id == InternalVectorCode.CO2;

            var minGeometryComponentstemperature = geometries.Values.Min(v => v.MinComponentsTemperature);
            var maxGeometryComponentsTemperature = geometries.Values.Max(v => v.MaxComponentsTemperature);
            var maxGeometryComponentsPressure = geometries.Values.Max(v => v.MaxComponentsPressure);
            double evaporationMinTemp = 0.0;

            // Example: monophase fluid, air at 20 and tubes at 130 gives PREHEATER; tubes at 60
            // give COIL; tubes at 5 give SENSIBLE_HEATER. Otherwise a hotter tube fluid gives
            // EVAPORATOR, and a colder one gives CONDENSER.
            if (isMonophase)
            {
                inferredHeType = heTypes[isHighTemperaturePreheater ? HeatExchangerCode.PREHEATER :
                                         isTubesFluidHotter ? HeatExchangerCode.COIL : HeatExchangerCode.SENSIBLE_HEATER];
            }
            else
            {
                inferredHeType = heTypes[isTubesFluidHotter ? HeatExchangerCode.EVAPORATOR : HeatExchangerCode.CONDENSER];
            }

            var defaults = inferredHeType.DefaultsForInternalFluid[internalFluid];
            if (!isMonophase && internalFluid is InternalVector ev1)
            {
                // Despite its name, this holds the saturation pressure at the tubes inlet
                // temperature, converted from pascals to bar. It stays 0 for monophase fluids.
                evaporationMinTemp = ((BiphaseInternalFluid)Renneren.InternalFluids.Get(ev1.Id)).GetVaporSatPressure(tubesInletTemp) / Utils.BAR_TO_PA;
            }

            // A long positional list: swapping arguments of the same type still compiles, so keep
            // this order in step with GetOperatingConditionsFromInputs. The out flags are not used
            // further here.
            var ocTuple = OperatingConditionsRules.GetOperatingConditionsFromInputs(defaults.MinTemp, defaults.MaxTemp, defaults.MaxAllowedPressure,
                                                             minGeometryComponentstemperature, maxGeometryComponentsTemperature, maxGeometryComponentsPressure,
                                                             calcGoal == HeCalculationGoal.Temperature, airInletTemp, airOutletTemp, isMonophase, tubesInletTemp,
                                                             isMonophase, tubesOutletTemp, !isMonophase, tubesInletTemp, tubesInletTemp, isCO2, evaporationMinTemp,
                                                             out bool isMinTempMaxOperatingTemp, out bool isMaxTempMaxOperatingTemp, out bool isMaxPresMaxOperatingPressure);

            double operatingMinTemperature = ocTuple.minTemp, operatingMaxTemperature = ocTuple.maxTemp, operatingMaxPressure = ocTuple.maxPress;

            // The minimum test pressure is derived from the inferred maximum operating pressure.
            inferredOpConds = new OperatingConditions(operatingMinTemperature, operatingMaxTemperature, operatingMaxPressure,
                                                      OperatingConditionsRules.GetMinimumTestingPressure(operatingMaxPressure), true, default);

            // Determiniamo la working position: a seconda del tipo di scambiatore quella corrispondente alla migliore per la termodinamica
            HeatExchangerGroup heGroup = inferredHeType.Group;
            // First throws InvalidOperationException if no vertical counterflow thermodynamic
            // position without opposite headers exists for the inferred group.
            inferredWp = workingPositions.Values.Where(v => v.IsForThermodynamics && v.HeatExchangerGroup == heGroup
                                                         && v.Type == WorkingPositionType.GeometryVertical && v.IsCounterflow && !v.HasOppositeHeaders)
                                                .First();
        }
        #endregion

        #region Methods: Data exchange interfacce: Proxy methods

        /// <summary>
        /// One packing item per unit in the batch; an empty batch yields nothing.
        /// </summary>
        public IEnumerable<ItemToPack> AsItemsToPack()
        {
            for (int i = 0; i < batchCount; i++)
            {
                var item = new ItemToPack(id: 100 * orderLineId + i, length: OverallLength, height: OverallHeight, depth: OverallDepth, weight: Weight, isSinglePacking: IsSinglePacking,
                                          packingGroup: 0, packingCode: PackingType.Type, type: Type.Code, connectionsOrientation: HeadersData.First().ConnectionData.Orientation,
                                          useEuroPallet: false, useLoweredSkid: false, hasExternalTreatment: PolymericCoating != Coating.NONE, PackingStackingMode.None);
                yield return item;
            }
        }

        #endregion



    }
}
