/*
 * Turns a heat exchanger's inputs into a thermodynamic solution and writes it back onto the
 * exchanger. The constructor stores the exchanger and runs the derived CompleteInputs. Solve calls
 * the derived ComputeHeatExchanger, and ApplyResults then copies the outputs into the tube-side
 * and fin-side data, reselects headers, caps, connections and capillaries, and builds per-depth
 * profiles. SetHeaders sizes the headers through ComputeAndSetFlowRateHeader and
 * ComputeMinFlowRateHeaders. Along the way it sets the shared isHeaderValidated flag, which
 * ApplyResults checks later, so SetHeaders must have run before results are applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using Renneren;

namespace QuareTro
{
	/// <summary>
	/// Derived solvers supply the abstract steps (inputs, rows, circuits, mass flow, acceptance),
	/// while this class holds the result handling and header sizing that all of them share.
	/// </summary>
	internal abstract class BaseThermoSolver
	{
		#region Constants

		/// <summary>The maximum number of rows. (Don't know why, original value, most likely because of protected tubes)</summary>
		internal const int MAX_ROWS = 36;
		internal const int MAX_SOLVER_ITERATIONS = 1000;

		#endregion

		#region Private Fields

		/// <summary>
		/// Written only by ComputeAndSetFlowRateHeader and false until then, so ApplyResults throws
		/// unless SetHeaders found a passing header or the exchanger is in advanced mode.
		/// </summary>
		private bool isHeaderValidated;

		#endregion

		#region Properties

		/// <summary>
		/// Represents a maximum of finite volumes to be considered during the compution (used as a maximum cap)
		/// </summary>
		internal virtual int FiniteVolumesCount => Math.Max(HeatExchanger.RowsCount, 12);

		/// <summary>
		/// Assigned once in the constructor; every other property and helper reads and writes state
		/// through this object, so the solver keeps no copy of the exchanger's data.
		/// </summary>
		protected HeatExchanger HeatExchanger { get; }

		protected TubesThermodynamicData TubesTherm => HeatExchanger.ThermodynamicData.TubesSide;

		protected FinsThermodynamicData FinsTherm => HeatExchanger.ThermodynamicData.FinsSide;

		/// <summary>
		/// Extra length taken by cover plates, cover box and drip tray; it is subtracted from the
		/// overall length both in SetFinnedLength and in the fallback of
		/// GetAllowableCircuitsCombinations.
		/// </summary>
		protected double ExtraCoversTraySize
		{
			get
			{
				// Three flags are passed: either side cover plate present, a non-zero cover box
				// type, and a non-zero drip tray type.
				return FrameRules.GetExtraCoversSize(HeatExchanger.FrameData.HasInletSideCoverPlate || HeatExchanger.FrameData.HasOutletSideCoverPlate,
					(uint)HeatExchanger.FrameData.CoverBoxType != 0, (uint)HeatExchanger.FrameData.DripTrayType != 0);
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// CompleteInputs is a virtual call made from the base constructor, so the override runs
		/// before the derived constructor body and must not rely on anything that body sets.
		/// </summary>
		internal BaseThermoSolver(HeatExchanger he)
		{
			HeatExchanger = he;
			CompleteInputs();
		}

		#endregion

		#region Public Properties

		internal bool IsManualCircuitsCount => HeatExchanger.IsManualCircuitsCount;

		#endregion

		#region Actions

		/// <summary>
		/// Steps each concrete solver must provide; AcceptSolution returns the SolverActions that
		/// decide which of the Adjust actions is taken next.
		/// </summary>
		protected abstract Renneren.ThermoOutputs ComputeHeatExchanger();
		protected abstract void InitializeInputs();
		protected abstract void CompleteInputs();
		protected abstract Renneren.ThermoOutputs AdjustFluidMassFlowAction(Renneren.ThermoOutputs outputs);
		// Only the solvers whose AcceptSolution asks for these two steps take them: the biphase
		// solvers never adjust the fluid inlet temperature, and the rating solvers never adjust
		// the design input.
		protected virtual Renneren.ThermoOutputs AdjustFluidInletTempAction(Renneren.ThermoOutputs outputs) => throw new NotSupportedException($"{GetType().Name} does not adjust the fluid inlet temperature.");
		/// <summary>
		/// Like the fluid inlet temperature action, this throws unless a derived solver overrides
		/// it.
		/// </summary>
		protected virtual Renneren.ThermoOutputs AdjustDesingInputAction(Renneren.ThermoOutputs outputs) => throw new NotSupportedException($"{GetType().Name} does not adjust the design input.");
		protected abstract void SetRowsNumber();
		protected abstract void SetInternalMassFlowRate();
		protected abstract bool TrySetCircuitData();
		protected abstract SolverActions AcceptSolution(Renneren.ThermoOutputs outputs);
		protected abstract PipeHETypeUsage GetExcludedHETypeUsageForHeader();

		#endregion

		#region Solver

		/// <summary>
		/// Default single pass with no iteration; derived solvers can override it to loop over the
		/// Adjust actions before applying the results.
		/// </summary>
		internal virtual void Solve()
		{
			var outputs = ComputeHeatExchanger();
			ApplyResults(outputs);
		}

		/// <summary>
		/// Validation runs first so that the First, Last and middle-index reads of
		/// FiniteVolumesOutputs below cannot fail on an empty list.
		/// </summary>
		protected void ApplyResults(Renneren.ThermoOutputs outputs)
		{
			ValidateOutputs(outputs);

			HeatExchanger.FinnedLength = outputs.FinnedLength;
			HeatExchanger.TubesPerRowCount = outputs.TubesPerRowCount;
			HeatExchanger.RowsCount = outputs.RowsCount;
			HeatExchanger.CircuitsCount = outputs.CircuitsCount;
			// Capacities are stored as absolute values, so the sign of the solver's outputs is
			// dropped.
			FinsTherm.CapacityCurrent = Math.Abs(outputs.Capacity);
			FinsTherm.CapacitySensibleCurrent = Math.Abs(outputs.CapacitySensible);
			// With the Capacity goal the design capacity is an input and is kept; for any other
			// goal the computed capacity becomes the design value too.
			if (FinsTherm.CalcGoal != HeCalculationGoal.Capacity)
			{
				FinsTherm.CapacityDesign = Math.Abs(outputs.Capacity);
				FinsTherm.CapacitySensibleDesign = Math.Abs(outputs.CapacitySensible);
			}
			var ratingCapacity = Math.Abs(outputs.CapacityRating);
			var currentCapacity = Math.Abs(outputs.Capacity);
			var maxCapacity = Math.Max(ratingCapacity, currentCapacity);
			// Signed relative gap between rating and current capacity: rating 110 and current 100
			// give (1 - 100/110) * 1 ≈ 0.091, while rating 90 and current 100 give (1 - 0.9) * -1
			// = -0.1. A maximum within 0.01 of zero yields 0 and avoids dividing by zero.
			HeatExchanger.ThermodynamicData.CapacityReserve = Utils.AreSimilar(maxCapacity, 0, 0.01) ? (double)0 :
				(1 - Math.Min(ratingCapacity, currentCapacity) / maxCapacity) * (ratingCapacity > currentCapacity ? 1 : -1);
			FinsTherm.OutletTempCurrent = outputs.ExternalOutletTemperature;
			FinsTherm.XOutCurrent = outputs.ExternalOutletHumidityRatio;
			// The output is a fraction and is stored as a percentage.
			FinsTherm.RHOutCurrent = outputs.ExternalOutletRelHumidity * 100;
			FinsTherm.PressureDrop = outputs.ExternalPressureDrop;
			FinsTherm.PressureDropDry = outputs.ExternalPressureDropDry;
			FinsTherm.CondensateCurrent = outputs.ExternalCondensateRate;
			// Inlet comes from the first finite volume, outlet from the last and average from the
			// middle one at index Count / 2, e.g. index 6 of 12.
			FinsTherm.AirInlet = outputs.FiniteVolumesOutputs.First().AirInlet;
			FinsTherm.AirOutlet = outputs.FiniteVolumesOutputs.Last().AirOutlet;
			FinsTherm.AirAverage = outputs.FiniteVolumesOutputs[outputs.FiniteVolumesOutputs.Count / 2].AirAverage;
			TubesTherm.InletTemp = outputs.InternalInletTemperature;
			TubesTherm.MassFlowRate = outputs.InternalMassFlowRate;
			TubesTherm.OutletTempCurrent = outputs.InternalOutletTemperature;
			TubesTherm.PressureDrop = outputs.InternalTotalPressureDrop;
			TubesTherm.TemperatureDrop = outputs.InternalTotalTemperatureDrop;
			TubesTherm.AverageInternalFlowType = outputs.AverageInternalFlowType;
			TubesTherm.InletInternalFlowType = outputs.InletInternalFlowType;
			TubesTherm.OutletInternalFlowType = outputs.OutletInternalFlowType;
			TubesTherm.AverageReynoldsNumber = outputs.AverageReynoldsNumber;
			TubesTherm.InletReynoldsNumber = outputs.InletReynoldsNumber;
			TubesTherm.OutletReynoldsNumber = outputs.OutletReynoldsNumber;
			TubesTherm.InletVaporQuality = outputs.InternalInletQuality;
			TubesTherm.OutletVaporQuality = outputs.InternalOutletQuality;
			TubesTherm.TubesLiquidVelocity = outputs.InternalLiquidVelocityTubes;
			TubesTherm.TubesVaporVelocity = outputs.InternalVaporVelocityTubes;
			TubesTherm.CapillarsPressureDrop = outputs.CapillarsPressureDrop;
			TubesTherm.TotalPipingPressureDrop = outputs.TotalPipingPressureDrop;
			TubesTherm.FluidInlet = outputs.FiniteVolumesOutputs.First().FluidInlet;
			TubesTherm.FluidOutlet = outputs.FiniteVolumesOutputs.Last().FluidOutlet;
			TubesTherm.FluidAverage = outputs.FiniteVolumesOutputs[outputs.FiniteVolumesOutputs.Count / 2].FluidAverage;

			// The check comes after the thermodynamic values are copied, so those values stay on
			// the exchanger even when this throws.
			if (!isHeaderValidated && !HeatExchanger.ThermodynamicData.IsAdvancedMode)
				throw new SolutionNotFoundException(nameof(Languages.Phrases.NoHeadersFoundForFlowrate));

			DoubleJointedItem<StockPipe> headerItem;
			JointedItem<StockPipe> connectionJi;
			JointedItem<StockCap> capJi;
			JointedItem<StockConnectionEnd> connEndNu;
			IEnumerable<JointedItem<StockConnectionEnd>> filteredConnEnds;
			// For each outlet header, picks the first stock header matching the current material,
			// OD, thickness and circuit count, and fits the cheapest supported cap (by joint cost)
			// at both ends.
			if (HeatExchanger.OutletsCount > 0)
			{
				foreach (var headerData in HeatExchanger.OutletsData)
				{
					var header = headerData.Header;
					var outletConnEndJi = headerData.ConnectionData.ConnectionEnd;
					headerItem = HeatExchanger.TubesData.FilterHeaders(HeatExchanger.Type, HeatExchanger.NormsData,
						HeatExchanger.OperatingConditions, header.Material, null, HeatExchanger.CircuitsCount, header.OD, header.Thickness).FirstOrDefault();
					if (headerItem == default)
						throw new SolutionNotFoundException(nameof(Languages.Phrases.InvalidHeaderMaterial));
					capJi = headerItem.Item.SupportedCaps.OrderBy(c => c.Joint.Cost).FirstOrDefault();
					// The norm is read from the previous header before it is replaced on the next
					// line, so these two steps must keep this order.
					headerData.Norm = headerData.Header.Norms.FirstOrDefault();
					headerData.Header = headerItem.Item;
					headerData.BottomCap = capJi;
					headerData.TopCap = capJi;
					connectionJi = headerData.FilterConnections(HeatExchanger.NormsData, HeatExchanger.OperatingConditions, headerData.Norm,
						headerItem.Item.OD, headerItem.Item.Thickness).First();
					headerData.ConnectionData.Connection = connectionJi;
					// An existing connection end is kept at the same PN when the filtered list has
					// one; otherwise the first filtered end is used.
					if (outletConnEndJi.HasItem)
					{
						filteredConnEnds = headerData.ConnectionData.FilterFinalConnectionEnds(HeatExchanger.NormsData, HeatExchanger.OperatingConditions,
							null, outletConnEndJi.Item.Type, outletConnEndJi.Item.Material, null, null);
						connEndNu = filteredConnEnds.FirstOrDefault(v => v.Item.PN == outletConnEndJi.Item.PN);
						if (!connEndNu.HasItem)
							connEndNu = filteredConnEnds.FirstOrDefault();
						headerData.ConnectionData.ConnectionEnd = connEndNu;
					}
				}
			}
			// Same reselection as for the outlets, applied to every inlet header.
			if (HeatExchanger.InletsCount > 0)
			{
				foreach (var headerData in HeatExchanger.InletsData)
				{
					var header = headerData.Header;
					var inletConnEndJi = headerData.ConnectionData.ConnectionEnd;
					headerItem = HeatExchanger.TubesData.FilterHeaders(HeatExchanger.Type, HeatExchanger.NormsData,
						HeatExchanger.OperatingConditions, header.Material, null, HeatExchanger.CircuitsCount, header.OD, header.Thickness).FirstOrDefault();
					if (headerItem == default)
						throw new SolutionNotFoundException(nameof(Languages.Phrases.InvalidHeaderMaterial)); // Should not happen, looking for headers above ensures that it will be found here, but let's keep it.
					capJi = headerItem.Item.SupportedCaps.OrderBy(c => c.Joint.Cost).FirstOrDefault();
					headerData.Norm = headerData.Header.Norms.FirstOrDefault();
					headerData.Header = headerItem.Item;
					headerData.BottomCap = capJi;
					headerData.TopCap = capJi;
					connectionJi = headerData.FilterConnections(HeatExchanger.NormsData, HeatExchanger.OperatingConditions, headerData.Norm,
						headerItem.Item.OD, headerItem.Item.Thickness).First();
					headerData.ConnectionData.Connection = connectionJi;
					if (inletConnEndJi.HasItem)
					{
						filteredConnEnds = headerData.ConnectionData.FilterFinalConnectionEnds(HeatExchanger.NormsData, HeatExchanger.OperatingConditions,
							null, inletConnEndJi.Item.Type, inletConnEndJi.Item.Material, null, null);
						connEndNu = filteredConnEnds.FirstOrDefault(v => v.Item.PN == inletConnEndJi.Item.PN);
						if (!connEndNu.HasItem)
							connEndNu = filteredConnEnds.FirstOrDefault();
						headerData.ConnectionData.ConnectionEnd = connEndNu;
					}
				}
			}

			// Capillaries are set only when the solver returned a non-zero capillary OD; each gas
			// circuit then gets the same length and the first stock capillary matching that OD and
			// thickness.
			if (!Utils.AreSimilar(outputs.CapillarsOD, 0))
			{
				foreach (var circuitData in HeatExchanger.GasCircuitsData)
				{
					circuitData.CapillarsLength = outputs.CapillarsLength;
					circuitData.Capillar = HeatExchanger.TubesData.FilterCapillars(HeatExchanger.NormsData, HeatExchanger.OperatingConditions,
						null, outputs.CapillarsOD, outputs.CapillarsThk).First().Item;
				}
			}
			HeatExchanger.CalculationStatus = Models.CalculationStatus.Completed;

			HeatExchanger.ThermodynamicData.CapacityOnDepthValues = new (double, double, double)[outputs.FiniteVolumesOutputs.Count()];
			HeatExchanger.ThermodynamicData.TemperaturesOnDepthValues = new (double, double, double)[outputs.FiniteVolumesOutputs.Count()];
			HeatExchanger.ThermodynamicData.QualityOnDepthValues = new (double, double, double)[outputs.FiniteVolumesOutputs.Count()];
			// Depth of each finite volume's far edge: 4 rows at 25 mm pitch over 8 volumes gives
			// 12.5 mm per step, so the first volume sits at 12.5 mm and the last at 100 mm.
			double depthOffset = HeatExchanger.RowsCount * HeatExchanger.Geometry.RowPitch / outputs.FiniteVolumesOutputs.Count(); // Rows count and pitch must be in MM
			int index = 0;
			foreach (var fvOutputs in outputs.FiniteVolumesOutputs)
			{
				var depth = depthOffset * (1 + index);
				// Whichever of subcooling or superheating is larger is used as the single
				// single-phase fraction in the quality profile.
				var maxSubCoolingSuperHeatingFraction = Math.Max(fvOutputs.SubCoolingFraction, fvOutputs.SuperHeatingFraction);
				// Individual elements value in kW.
				HeatExchanger.ThermodynamicData.CapacityOnDepthValues[index] = (depth, Math.Abs(fvOutputs.CapacitySensible / 1000), Math.Abs(fvOutputs.CapacityLatent / 1000));
				HeatExchanger.ThermodynamicData.TemperaturesOnDepthValues[index] = (depth, fvOutputs.AirAverage.Temperature, fvOutputs.FluidAverage.Temperature);
				// Quality is the mean of the volume's fluid inlet and outlet quality.
				HeatExchanger.ThermodynamicData.QualityOnDepthValues[index] = (depth, (fvOutputs.FluidInlet.Quality + fvOutputs.FluidOutlet.Quality) / 2, maxSubCoolingSuperHeatingFraction);
				index++;
			}
		}

		/// <summary>
		/// Always throws; it only names the loop "solver" in the message.
		/// </summary>
		protected void ThrowIfSolverDidNotConverge(int iterations)
		{
			ThrowIfSolverLoopDidNotConverge("solver", iterations);
		}

		protected void ThrowIfSolverLoopDidNotConverge(string loopName, int iterations)
		{
			// The message starts with the phrase key's name rather than translated text, followed
			// by the loop name and the iteration count.
			throw new ThermoException($"{nameof(Languages.Phrases.ConvergenceMethodFailed)}: {loopName} reached maximum iterations ({iterations}).");
		}

		/// <summary>
		/// Walks the whole InnerException chain and compares each message exactly, without regard
		/// to culture, with the phrase key's name, so wrapped exceptions are also recognised.
		/// </summary>
		protected bool IsPressureDropTooHighException(Exception ex)
		{
			for (var currentEx = ex; currentEx != null; currentEx = currentEx.InnerException)
			{
				if (string.Equals(currentEx.Message, nameof(Languages.Phrases.PressureDropTooHigh), StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Rejects null outputs and an empty or null finite-volume list, both of which ApplyResults
		/// indexes into.
		/// </summary>
		private void ValidateOutputs(Renneren.ThermoOutputs outputs)
		{
			if (outputs == null)
				throw new ThermoException("Thermodynamic solver returned null outputs.");
			if (outputs.FiniteVolumesOutputs == null || !outputs.FiniteVolumesOutputs.Any())
				throw new ThermoException("Thermodynamic solver returned no finite volume outputs.");
		}


		#endregion

		#region Helper methods

		/// <summary>
		/// Acts only for dimensioning types with a fixed overall length; the finned length is
		/// whatever is left after the header, bend and cover/tray allowances.
		/// </summary>
		protected virtual void SetFinnedLength()
		{
			if (EnumsHelper.HasOverallLength(HeatExchanger.DimensioningType))
			{
				var maxHeaderDiam = HeatExchanger.HeadersData.Max(h => h.Header.OD);
				// Uses the explicit bend first, then the cheapest supported bend with the tube's
				// bend joint and a size close to the tube pitch, and finally the geometry's
				// default bend for the tube.
				var stdBend = HeatExchanger.TubesData.Bend
					?? HeatExchanger.TubesData.Tube.SupportedBends.OrderBy(v => v.Item.Cost)
						.FirstOrDefault(v => v.Joint == HeatExchanger.TubesData.BendTubeJoint
							&& Utils.AreSimilar(HeatExchanger.Geometry.TubePitch, v.Item.Size)).Item
					?? HeatExchanger.Geometry.DefaultBends[HeatExchanger.TubesData.Tube];
				// The rounded extra space depends on the largest header OD and the bend height;
				// with one circuit or fewer no allowance for several connections is made.
				var extraLength = Math.Round(FrameRules.GetExtraSpaceLength(maxHeaderDiam, 0.0, false, false,
					HeatExchanger.CircuitData.IsHighEfficiencyCircuitation, HeatExchanger.HeadersHeight,
					HeatExchanger.WorkingPosition.HasOppositeHeaders, stdBend.StdHeight, hasTray: false,
					isSingleCircuit: HeatExchanger.CircuitsCount <= 1)); // In case of single circuit, no adjust for multiple connections needed.
				extraLength += ExtraCoversTraySize;

				// Update the FinnedLength.
				HeatExchanger.FinnedLength = HeatExchanger.OverallDimensions.Length - extraLength;
			}
		}

		/// <summary>
		/// Sizes outlet headers first, then inlet headers, then resizes the outlets if a
		/// non-condenser needs more inlets than outlets. It rebuilds HeadersData with maxNumber
		/// outlet copies followed by oldCircuitsCount inlet copies, and recomputes the finned
		/// length when the largest header OD has changed.
		/// </summary>
		protected void SetHeaders(double densityInlet, double densityOutlet, bool usePressureForOutlet, bool usePressureForInlet, int minInletsCount, int minOutletsCount, double minHeader = 0)
		{
			// For the dual-feed reverse evaporator the presence of inlets depends on the inlet
			// count rather than on the type's inlet-header flag.
			var hasInlet = (HeatExchanger.Type.Code == HeatExchangerCode.DUAL_FEED_REVERSE_EVAPORATOR ? HeatExchanger.InletsCount > 0 : HeatExchanger.Type.HasInletHeaders);
			var hasOutlet = HeatExchanger.OutletsCount > 0;
			var inletHeaderData = (hasInlet) ? HeatExchanger.InletsData.First() : null;
			var outletHeaderData = (hasOutlet) ? HeatExchanger.OutletsData.First() : null;
			var thermTubesSide = HeatExchanger.ThermodynamicData.TubesSide;
			var oldCircuitsCount = 0;
			var maxNumber = 0;
			// The outlet header's norm takes precedence over the inlet's; with neither present,
			// headers are filtered without a norm.
			var norm = hasOutlet ? outletHeaderData.Header.Norms.FirstOrDefault() : (hasInlet ? inletHeaderData.Header.Norms.FirstOrDefault() : null);
			// Candidate headers share the material of the first existing header and must have an
			// OD strictly greater than minHeader.
			var headerInfos = HeatExchanger.TubesData.FilterHeaders(HeatExchanger.Type, HeatExchanger.NormsData, HeatExchanger.OperatingConditions, HeatExchanger.HeadersData.First().Header.Material, norm)
				.Select(v => v.Item).Where(h => h.OD > minHeader);
			var operatingPress = HeatExchanger.OperatingConditions.MaxPressure;
			// Captured before HeadersData is cleared, so the comparison at the end can tell
			// whether the largest OD changed.
			var oldMaxHeaderDiam = HeatExchanger.HeadersData?.Max(h => h.Header.OD) ?? 0;
			if (hasOutlet)
			{
				var maxConnectionsRequired = HeatExchanger.OutletsCount * HeatExchanger.OutletsData.Max(h => h.ConnectionData.Count); ;
				// The outlet carries vapor unless the exchanger is a condenser; the inlet below
				// uses the opposite rule.
				var isVapor = !(HeatExchanger.Type.Group == HeatExchangerGroup.Condenser);
				(_, maxNumber) = ComputeAndSetFlowRateHeader(outletHeaderData, headerInfos, minOutletsCount,
					thermTubesSide.MassFlowRate, thermTubesSide.Fluid.SpecificGravity, densityOutlet, usePressureForOutlet, isVapor, operatingPress, maxConnectionsRequired);
			}
			if (hasInlet)
			{
				var isVapor = HeatExchanger.Type.Group == HeatExchangerGroup.Condenser;
				// The inlet must allow at least as many connections as the outlet's connection
				// data, the outlet header count just computed, and the current inlet connections.
				var maxConnectionsRequired = Math.Max(outletHeaderData?.ConnectionData.Count ?? 0, Math.Max(maxNumber, HeatExchanger.InletsCount * HeatExchanger.InletsData.Max(h => h.ConnectionData.Count)));
				(_, oldCircuitsCount) = ComputeAndSetFlowRateHeader(inletHeaderData, headerInfos, minInletsCount,
					thermTubesSide.MassFlowRate, thermTubesSide.Fluid.SpecificGravity, densityInlet, usePressureForInlet, isVapor, operatingPress, maxConnectionsRequired);

				// If more inlet than outlet headers are needed (not a condenser), recalculate the outlet headers
				if (HeatExchanger.Type.Group != HeatExchangerGroup.Condenser && maxNumber > 0 && oldCircuitsCount > maxNumber)
				{
					var maxOutletConnectionsRequired = HeatExchanger.OutletsCount * HeatExchanger.OutletsData.Max(h => h.ConnectionData.Count); ;
					var isOutletVapor = !(HeatExchanger.Type.Group == HeatExchangerGroup.Condenser);
					(_, maxNumber) = ComputeAndSetFlowRateHeader(outletHeaderData, headerInfos, oldCircuitsCount,
						thermTubesSide.MassFlowRate, thermTubesSide.Fluid.SpecificGravity, densityOutlet, usePressureForOutlet, isOutletVapor, operatingPress, maxOutletConnectionsRequired);
				}
			}

			// Update header data
			HeatExchanger.HeadersData.Clear();
			for (var i = 0; i < maxNumber; i++)
				HeatExchanger.HeadersData.Add(new HeaderData(outletHeaderData, HeatExchanger.TubesData));
			for (var i = 0; i < oldCircuitsCount; i++)
				HeatExchanger.HeadersData.Add(new HeaderData(inletHeaderData, HeatExchanger.TubesData));

			if (!Utils.AreSimilar(HeatExchanger.HeadersData?.Max(h => h.Header.OD) ?? 0, oldMaxHeaderDiam))
			{
				// Update the FinnedLength.
				SetFinnedLength();
			}
		}

		/// <summary>
		/// In manual selection the existing header is only checked against the flow-rate minimum,
		/// which sets isHeaderValidated, and it is returned with minHeadersCount unchanged.
		/// Otherwise the header is replaced by the minimum one and its connection count is set.
		/// </summary>
		private (StockPipe header, int count) ComputeAndSetFlowRateHeader(HeaderData headerData, IEnumerable<StockPipe> availableHeaders, int minHeadersCount,
			double massFlowRate, double specificGravity, double density, bool usePressure, bool isVapor, double operatingPress, int currentConnectionsCount)
		{
			StockPipe minFlowRateHeader;
			int minFlowRateHeadersCount;
			// In manual mode the current connection count, not the requested minimum, is what the
			// header must serve.
			var requiredCount = HeatExchanger.IsManualHeadersSelection ? currentConnectionsCount : minHeadersCount;
			// Only the pressure-based variant passes the vapor flag and operating pressure; the
			// other treats the fluid as non-vapor and leaves the pressure as NaN.
			if (usePressure)
			{
				(minFlowRateHeader, minFlowRateHeadersCount) = ComputeMinFlowRateHeaders(availableHeaders, requiredCount,
					massFlowRate, specificGravity, density, isVapor, operatingPress);
			}
			else
			{
				(minFlowRateHeader, minFlowRateHeadersCount) = ComputeMinFlowRateHeaders(availableHeaders, requiredCount,
					massFlowRate, specificGravity, density, false);
			}
			// Update header data
			if (HeatExchanger.IsManualHeadersSelection)
			{
				if (headerData.Header.OD < minFlowRateHeader.OD || currentConnectionsCount < minFlowRateHeadersCount)
				{
					isHeaderValidated = false;
				}
				else
				{
					isHeaderValidated = true;
				}
				return (headerData.Header, minHeadersCount);
			}
			isHeaderValidated = true;
			headerData.Header = minFlowRateHeader;
			// For types with a single-header height limit and a finned height below it, the
			// computed count becomes the connections of one header, and the returned count is
			// capped at 1 (3 becomes 1, 0 stays 0).
			if (HeaderRules.MAX_SINGLE_HEADER_HEIGTH.TryGetValue(HeatExchanger.Type.Code, out var singleHeaderMaxHeight))
			{
				if (HeatExchanger.FinnedHeight < singleHeaderMaxHeight)
				{
					//gestisco il caso del single header in cui viene spaccato dal metodo
					headerData.ConnectionData.Count = Math.Max(1, minFlowRateHeadersCount);
					minFlowRateHeadersCount = Math.Min(1, minFlowRateHeadersCount);
				}
				else
				{
					headerData.ConnectionData.Count = 1;
				}
			}
			else //tutti gli heat diversi dallo SHOC
				headerData.ConnectionData.Count = 1;
			return (minFlowRateHeader, minFlowRateHeadersCount);
		}

		/// <summary>
		/// Defaults to no exclusions; overrides supply ODs that header selection must skip.
		/// </summary>
		protected virtual IReadOnlyCollection<double> GetExcludedHeaderDiameters()
		{
			return Array.Empty<double>();
		}

		/// <summary>
		/// Compares with tolerance, so an OD close to a listed value is excluded too.
		/// </summary>
		protected virtual bool IsExcludedDiameter(double od)
		{
			return GetExcludedHeaderDiameters().Any(d => Utils.AreSimilar(od, d));
		}

		/// <summary>
		/// Inner diameters are OD minus twice the thickness, made distinct and sorted ascending.
		/// The volumetric flow is mass flow over density. The chosen header is the smallest OD,
		/// then the thinnest wall, that meets material, usage, fed-line and minimum-ID rules; when
		/// none does, SolutionNotFoundException is thrown. An empty list makes First throw
		/// InvalidOperationException before that.
		/// </summary>
		protected (StockPipe header, int count) ComputeMinFlowRateHeaders(IEnumerable<StockPipe> availableHeaders, int minHeadersCount, double massFlowrate, double fluidSpecificGravity,
			double density, bool isVapor, double vaporPressure = double.NaN)
		{
			var headerMaterial = availableHeaders.Select(h => h.Material).First();
			var availableIds = availableHeaders.Select(h => h.OD - 2 * h.Thickness).Distinct().OrderBy(v => v);
			// We assume that the mass/volumetric flowrate is equally distributed on the headers/nozzles, but taking care of spare headers/nozzles, i.e., used only by circuits that do not have enough tubes to fill them.
			double maxFlowrate = massFlowrate / density;
			HeaderRules.TryGetMinimumHeaderID(availableIds, HeatExchanger.Type.Code, headerMaterial.Type, minHeadersCount, maxFlowrate, fluidSpecificGravity, isVapor, out var minDiam, out var count, density, vaporPressure);
			// Fed lines are circuits per tube in a row, rounded up: 10 circuits over 4 tubes per
			// row gives 3.
			var minDiamInches = HeaderRules.GetMinDiameterForFedLines(headerMaterial.GroupType, (int)Math.Ceiling((double)HeatExchanger.CircuitsCount / (double)HeatExchanger.TubesPerRowCount));
			// A single circuit skips the 20 mm OD floor and the inch minimum; every other header
			// must meet both.
			var headerInfo = availableHeaders.OrderBy(h => h.OD).ThenBy(h => h.Thickness)
			// The matching with the idFromTable is not needed anymore, because here we lose the precision, whereas in the pipe table we must put the exact value.
				.FirstOrDefault(h => h.Material == headerMaterial &&
					h.HETypeUsage != GetExcludedHETypeUsageForHeader() &&
					(HeatExchanger.CircuitsCount == 1 || (h.OD >= 20 && h.ODInch >= minDiamInches)) &&
					h.OD - 2 * h.Thickness >= minDiam &&
					!IsExcludedDiameter(h.OD))
				?? throw new SolutionNotFoundException(nameof(Languages.Phrases.NoHeadersFoundForFlowrate));
			return (headerInfo, count);
		}

		/// <summary>
		/// Without a finned length the maximum is assumed: overall length minus header height and
		/// the cover/tray allowance. The result is materialised with ToArray so callers can
		/// enumerate it repeatedly.
		/// </summary>
		protected IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount, int maxFedLinesCount, double maxCircuitLength, bool isBalancedCircuitsOnly)
		{
			// If the length was not set, then we consider the maximum available length.
			var finnedLength = double.IsNaN(HeatExchanger.FinnedLength) ? (HeatExchanger.OverallDimensions.Length - HeatExchanger.HeadersHeight - ExtraCoversTraySize) : HeatExchanger.FinnedLength;
			return CircuitRules.GetAllowableCircuitsCombinations(rowsCount, HeatExchanger.TubesPerRowCount, maxFedLinesCount,
				finnedLength, maxCircuitLength, !HeatExchanger.WorkingPosition.HasOppositeHeaders, isBalancedCircuitsOnly).ToArray();
		}

		#endregion
	}
}
