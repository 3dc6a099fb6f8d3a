/*
 * Simulates a finned or bare-tube coil by splitting it into finite volumes and solving each one
 * for heat exchanged, air outlet state, condensate and tube-side pressure drop. The constructor
 * builds the shared geometry, both fluids and an empty volume array from ThermoInputs. Derived
 * engines implement Solve, which fills the array and calls ComputeFiniteVolume on each volume.
 * ComputeFiniteVolume picks the bare, fine or coarse routine, and each of these calls virtual
 * hooks at fixed points: tube-side coefficient, then capacities and effectiveness, then tube-side
 * outlet last. ToThermoOutputs sums or picks values from the solved volumes into one result, and
 * SolveRefined adds one retry with twice as many volumes for counter flow.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.ExceptionServices;
using AlvaNix;
using Renneren.Utilities;
using Utils = Renneren.MathUtils;

namespace Renneren
{
	/// <summary>
	/// Derived engines supply Solve and SetPressureDropToOutput. The per-volume routines here call
	/// the virtual hooks (ComputeCi, ComputeCMin, ComputeEffectiveness,
	/// GetInternalTemperatureForCapacity, UpdateOutletQualityGuess, InitializeSpecificInputs and
	/// the two tube-side methods) in a fixed order, so an override changes a result without
	/// changing the sequence around it.
	/// </summary>
	public abstract class BaseCoilEngine
	{
		/// <summary>
		/// Caps the outer pass of both finned routines and the humidity loops of the fine, coarse
		/// and bare routines. A loop that does not settle stops after 10 passes and keeps its last
		/// values; nothing is thrown.
		/// </summary>
		protected const int MAX_INTERNAL_ITER = 10;

		internal GeometryCoil Geometry { get; }
		/// <summary>
		/// Sized by the constructor's volumesCount, with every entry starting as null. Its Length
		/// also divides each volume's air pressure drop and sets the tube-side share in
		/// ComputeTubesSideHeatTransferCoeff.
		/// </summary>
		internal FiniteVolume[] FiniteVolumes { get; }

		protected BaseExternalFluid ExternalFluid { get; }
		protected BaseInternalFluid InternalFluid { get; }
		protected double InternalMassFlowRate { get; }
		protected bool IsFineCalculation { get; }
		protected bool IsAdvancedMode { get; }
		private double SafetyOnsurface { get; }

		public BaseCoilEngine(ThermoInputs inputs, int volumesCount, bool isFine)
		{
			// The last argument is true when the runtime instance is a BiCoilEngine or derives
			// from it. The type test works here, in the base constructor, because `is` checks the
			// object's actual type, not the declared type.
			Geometry = new GeometryCoil(inputs.Configuration, inputs.FlowDirection, inputs.FinnedLength,
				inputs.TubeOD, inputs.TubesPitch, inputs.TubesPerRowCount, inputs.RowsPitch, inputs.RowsCount,
				inputs.Circuit, inputs.PossibleCircs, inputs.IsHighEfficiencyCircuit, inputs.InletsCount, inputs.OutletsCount, inputs.InletsConnCount, inputs.OutletsConnCount,
				inputs.HasCollar, inputs.IsBareTubes, inputs.FinThickness,
				inputs.FinPitch, inputs.FinConductivity, inputs.FinsShape, inputs.TubeThickness,
				inputs.TubeConductivity, inputs.TubeRugosity, inputs.BendThickness, inputs.BendRugosity,
				inputs.LegThickness, inputs.LegRugosity, inputs.InletHeaderOD, inputs.InletHeaderThickness,
				inputs.InletHeaderConductivity, inputs.InletHeaderRugosity, inputs.InletHeaderLength, inputs.InletConnectionLength,
				inputs.OutletHeaderOD, inputs.OutletHeaderThickness, inputs.OutletHeaderConductivity, inputs.OutletHeaderRugosity, inputs.OutletHeaderLength, inputs.OutletConnectionLength,
				inputs.CapillarsInfo, inputs.MinCapillarsLength,
				inputs.JFactorMethod, inputs.ADry, inputs.BDry, inputs.CDry, inputs.DDry, inputs.AWet, inputs.BWet, inputs.CWet, inputs.DWet,
				inputs.ExternalFoulingFactor, inputs.InternalFoulingFactor,
				this is BiCoilEngine);

			ExternalFluid = ExternalFluids.Get(inputs.ExternalFluid);
			// The internal fluid is resolved with the glycol ratio and the user-defined properties
			// from the inputs. The external fluid needs only its type.
			InternalFluid = InternalFluids.Get(inputs.InternalFluid, inputs.InternalGlycolRatio, inputs.InternalUserDefFluidProp);

			InternalMassFlowRate = inputs.InternalMassFlowrate;
			FiniteVolumes = new FiniteVolume[volumesCount];
			IsFineCalculation = isFine;

			// Stored as a negated fraction. An input of 10 becomes -0.1, so every UA and KA below
			// is multiplied by 1 + (-0.1) = 0.9. An input of 0 leaves them unchanged, and a
			// negative input raises them.
			SafetyOnsurface = -inputs.SafetyOnsurface / 100;
			IsAdvancedMode = inputs.IsAdvancedMode;
		}

		public abstract ThermoOutputs Solve();
		/// <summary>
		/// Called by ToThermoOutputs after the object initializer has run, so any field it writes
		/// replaces the value set there.
		/// </summary>
		internal abstract void SetPressureDropToOutput(ThermoOutputs outputs);

		/// <summary>
		/// Solves the coil with the requested finite volume count. For counter flow, when the core does not
		/// converge, the solve is retried once with twice as many volumes; if that also fails to converge,
		/// the original failure is rethrown.
		/// </summary>
		public static (TEngine engine, ThermoOutputs outputs) SolveRefined<TEngine>(Func<int, TEngine> createEngine,
			int volumesCount)
			where TEngine : BaseCoilEngine
		{
			// The engine is built outside the try, so a failure while constructing the first
			// engine propagates unchanged, even a non-convergence failure.
			TEngine initialEngine = createEngine(volumesCount);
			try
			{
				return (initialEngine, initialEngine.Solve());
			}
			catch (Exception ex) when (IsCoreNotConvergent(ex) && initialEngine.Geometry.FlowDirection == FlowDirectionType.Counter)
			{
				// Only a non-convergence failure in counter flow reaches here. Any other
				// exception, and any failure in parallel or cross flow, leaves SolveRefined
				// untouched by the filter.
				try
				{
					// The doubling is checked: 20 volumes become 40, but a count above
					// int.MaxValue / 2 throws OverflowException. The filter below does not match
					// that exception, so it propagates.
					TEngine fallbackEngine = createEngine(checked(volumesCount * 2));
					return (fallbackEngine, fallbackEngine.Solve());
				}
				catch (Exception retryEx) when (IsCoreNotConvergent(retryEx))
				{
					// Rethrows the first failure with its original stack trace, so the caller sees
					// the failure at the requested volume count rather than at the doubled one.
					// Retry failures other than non-convergence propagate as they are.
					ExceptionDispatchInfo.Capture(ex).Throw();
					// The compiler does not treat Throw() as ending the block, so this statement
					// gives the catch a terminating path. It does not run.
					throw;
				}
			}
		}

		private static bool IsCoreNotConvergent(Exception failure)
		{
			// Recognises failures by message text with an ordinal comparison. An exact "Core not
			// convergent" or any text beginning "Core not convergent:" matches, but text that
			// continues without the colon does not.
			return failure.Message == "Core not convergent" ||
				failure.Message.StartsWith("Core not convergent:", StringComparison.Ordinal);
		}

		/// <summary>
		/// Averages only the non-NaN values. For {2, NaN, 4} it returns 3. An empty sequence, or
		/// one that is all NaN, returns NaN instead of dividing by zero.
		/// </summary>
		private double SafeAverage(IEnumerable<double> values)
		{
			double sum = 0f;
			int count = 0;
			foreach (double v in values)
			{
				if (!double.IsNaN(v))
				{
					sum += v;
					count++;
				}
			}

			return count == 0 ? double.NaN : sum / count;
		}

		internal virtual double GetInternalTemperatureForCapacity(FiniteVolume volume)
		{
			// Sets the driving temperature of every capacity in this class: the dry capacity uses
			// it minus the air inlet temperature, and the wet capacity uses the saturated-air
			// enthalpy at it. The base uses the fluid inlet temperature.
			return volume.FluidInlet.Temperature;
		}

		internal virtual void ComputeTubesSideHeatTransferCoeff(FiniteVolume volume)
		{
			// The average fluid state supplies density, viscosity, specific heat and conductivity
			// for velocity, Nusselt and Reynolds, so these all describe the same state.
			InternalFluidState fluid = volume.FluidAverage;
			Pipe tube = Geometry.Tube;
			double tubeID = tube.ID;

			// The velocity splits the volume's internal mass flow over all circuits at the average
			// density. The Nusselt, Reynolds and pressure-drop correlations below all reuse it.
			volume.VelocityLiquidInternal =
				Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, fluid.Density, Geometry.Circuit.TotalCircuitsCount);

			(volume.Nusselt, volume.InternalFlowType) = Correlations.ComputeNusselt(tubeID, volume.VelocityLiquidInternal,
				fluid.Density, fluid.DynamicViscosity, fluid.SpecificHeat, fluid.ThermalConductivity, volume.FinnedLength, tube.Rugosity);
			volume.ReynoldsInternal = Correlations.ComputeReynoldsInternal(fluid.Density, volume.VelocityLiquidInternal, tubeID, fluid.DynamicViscosity);

			// Dividing by RowsCount and then by stepCount equals dividing by the volume count. For
			// 24 volumes and 4 rows, stepCount is 6 and each drop is divided by 4 × 6 = 24. With
			// an empty array, stepCount is 1 and only RowsCount divides.
			double stepCount = FiniteVolumes.Length == 0 ? 1 : FiniteVolumes.Length / (double)Geometry.RowsCount;
			// Uses the tube count of whichever circuit type is more numerous. On a tie, the Type1
			// tube count is used.
			int tubesPerCircuitRow = Geometry.Circuit.Type1CircuitsCount >= Geometry.Circuit.Type2CircuitsCount ? Geometry.Circuit.Type1CircuitTubesCount : Geometry.Circuit.Type2CircuitTubesCount;

			volume.TubesPressureDrop = Correlations.ComputeStraightTubePressureDrop(tubesPerCircuitRow, Geometry.Tube.Length,
				Geometry.Tube.ID, Geometry.Tube.Rugosity, volume.VelocityLiquidInternal, volume.ReynoldsInternal,
				volume.FluidAverage.Density) / Geometry.RowsCount / stepCount;

			// One fewer bend than tubes per circuit row: 8 tubes give 7 bends.
			volume.BendsPressureDrop = Correlations.ComputeBendPressureDrop(tubesPerCircuitRow - 1, Geometry.TubesPitch,
				Geometry.Tube.OD, Geometry.Bend.Length, Geometry.Bend.ID, Geometry.Bend.Thickness,
				Geometry.Bend.Rugosity, volume.FluidAverage.Density, volume.VelocityLiquidInternal, volume.ReynoldsInternal) / Geometry.RowsCount / stepCount;

			// 2 legs for each 180° bend
			volume.LegsPressureDrop = Correlations.ComputeBranchConnection(2, Geometry.Leg.Length, Geometry.Tube.ID,
				Geometry.Leg.Rugosity, volume.VelocityLiquidInternal, volume.ReynoldsInternal, volume.FluidAverage.Density) / Geometry.RowsCount / stepCount;

			// Rejects a volume whose internal pressure drop is more than 90% of its inlet
			// pressure. At 200 kPa inlet the limit is 180 kPa. The exception carries the key
			// "PressureDropTooHigh".
			if (volume.InternalPressureDrop > volume.FluidInlet.Pressure * 0.9)
				throw new ThermoException("PressureDropTooHigh");

			// Converts the Nusselt number into a film coefficient using the inlet state's
			// conductivity and the tube inner diameter.
			volume.InternalHeatTransfCoeff =
				Correlations.ComputeInternalHeatTransfCoeff(volume.Nusselt, volume.FluidInlet.ThermalConductivity, tubeID);
		}

		internal virtual void ComputeTubesSideOutput(FiniteVolume volume)
		{
			// The velocity is recomputed from the average-state density before the outlet state is
			// formed.
			volume.VelocityLiquidInternal = Geometry.ComputeInternalVelocity(volume.MassFlowRateInternal, volume.FluidAverage.Density, Geometry.Circuit.TotalCircuitsCount);

			// Outlet temperature follows from the volume's capacity, internal mass flow, inlet
			// temperature and average specific heat.
			double outTemp = Correlations.ComputeInternalOutletTemp(volume.MassFlowRateInternal, volume.Capacity,
				volume.FluidInlet.Temperature, volume.FluidAverage.SpecificHeat);
			// The outlet pressure is the inlet pressure minus this volume's internal drop: 300 kPa
			// less 12 kPa gives 288 kPa.
			volume.FluidOutlet = InternalFluid.GetStateFromPressTemp(volume.FluidInlet.Pressure - volume.InternalPressureDrop, outTemp);
		}

		internal virtual double ComputeEffectiveness(FiniteVolume volume, ExternalParameters param)
		{
			// Uses the capacity ratio CMin/CMax. With CMin 500 and CMax 2000 the ratio passed in
			// is 0.25.
			return Correlations.ComputeEffectiveness(param.NTU, param.CMin / param.CMax);
		}

		internal virtual double ComputeCMin(FiniteVolume volume, ExternalParameters param, double dh_ds = 1.0)
		{
			// The base ignores dh_ds and returns the smaller of the two capacity rates. Wet-zone
			// callers pass the saturation-enthalpy slope, while dry-zone callers leave the default
			// 1.0.
			return Math.Min(param.Co, param.Ci);
		}

		internal virtual bool UpdateOutletQualityGuess(FiniteVolume volume)
		{
			// Returning true ends the finned routines' outer loop after its first pass. An
			// override returning false repeats the pass, up to MAX_INTERNAL_ITER times.
			return true;
		}

		internal virtual double ComputeCi(FiniteVolume volume)
		{
			// Capacity rate of the internal stream from the inlet state: 0.5 kg/s × 4180 J/(kg·K)
			// gives 2090 W/K.
			return volume.MassFlowRateInternal * volume.FluidInlet.SpecificHeat;
		}

		/// <summary>
		/// Empty in the base. Each routine calls it once per volume, after the air-side setup and
		/// before the first tube-side computation.
		/// </summary>
		internal virtual void InitializeSpecificInputs(FiniteVolume volume)
		{
		}

		internal void ComputeFiniteVolume(FiniteVolume volume)
		{
			// Bare tubes take precedence, so IsFineCalculation only chooses between the two finned
			// routines.
			if (Geometry.IsBareTubes)
			{
				ComputeBareFiniteVolume(volume);
			}
			else if (IsFineCalculation)
			{
				ComputeFinnedFiniteVolume(volume);
			}
			else
			{
				ComputeFinnedFiniteVolumeCoarse(volume);
			}
		}

		private void ComputeFinnedFiniteVolume(FiniteVolume volume)
		{
			// These locals carry values from one wet-loop pass to the next for the convergence
			// test. enthaplyExternalOutlet also survives across outer passes and is used in the
			// blend after the wet branch.
			int iterHumidity = 0;
			double prevTempBase = 0;
			double prevWetZoneCapacity = 0;
			double prevWetZoneFinParam = 0;
			double enthaplyExternalOutlet = 0;
			// The minimum free-flow area depends on the frost layer, and the external Reynolds
			// number and mass velocity are taken over that area.
			volume.AreaMin = Geometry.ComputeAreaMin(volume.FrostLayer);
			volume.ReynoldsExternal = Correlations.ComputeReynoldsExternal(volume.MassFlowRateExternalWet, volume.AreaMin, Geometry.TubeDc, volume.AirAverage.DynamicViscosity);
			// The j-factor method is fixed to Empirical here, whatever method the geometry was
			// built with.
			JFactor.ComputeJFactors(JFactorMethod.Empirical, Geometry, volume.ReynoldsExternal, out double jFactorDry, out double jFactorWet);
			volume.DryZoneParam.JFactor = jFactorDry;
			volume.WetZoneParam.JFactor = jFactorWet;
			double frontVelocity = volume.MassFlowRateExternalWet / volume.AreaMin;

			// The dry air pressure drop from the fin coefficients is divided by the volume count,
			// so each volume carries an equal share of the correlation's result.
			volume.DryZoneParam.PressureDrop = Correlations.ComputeAirPressureDropFullyEmpiric(frontVelocity,
				volume.AirInlet.Density, Geometry.FinsCoeff.CDry, Geometry.FinsCoeff.DDry, Geometry.RowsCount) / FiniteVolumes.Length;
			volume.DryZoneParam.Co = volume.MassFlowRateExternalWet * volume.AirInlet.SpecificHeat;
			volume.DryZoneParam.HeatTransfCoeff = Correlations.ComputeDryExternalHeatTransfCoeff(jFactorDry, volume.AirAverage.SpecificHeat,
				frontVelocity, volume.AirAverage.PrandtlNumber);

			volume.DryZoneParam.FinParameter = FinSolver.ComputeDryFinParameter(volume.DryZoneParam.HeatTransfCoeff, Geometry.Fin.Conductivity,
				Geometry.Fin.Thickness);
			// Fin efficiency uses half of Geometry.TubeDc as the inner radius and
			// Geometry.FinEquivalentRadius as the outer one.
			volume.DryZoneParam.FinEfficiency = FinSolver.CalculateFinEfficiency(FinEfficiencyMethod.Analytical, volume.DryZoneParam.FinParameter,
				Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius);

			// Weights the fin efficiency by the fins' share of external area. With fins at 90% of
			// the area and fin efficiency 0.8: 1 − 0.9 × 0.2 = 0.82.
			volume.DryZoneParam.FinSurfaceEfficiency = 1 - volume.AreaFins / volume.AreaExchangeExternal * (1 - volume.DryZoneParam.FinEfficiency);
			volume.UAo = volume.DryZoneParam.FinSurfaceEfficiency * volume.DryZoneParam.HeatTransfCoeff * volume.AreaExchangeExternal;
			volume.VelocityExternal = volume.MassFlowRateExternalWet / volume.AirInlet.SpecificHeat / volume.AreaFins;
			// The false argument marks finned tubes; the bare routine passes true.
			double tubeRes = Geometry.ComputeTubeResistance(volume.AreaTubes, false);

			InitializeSpecificInputs(volume);

			for (int iter = 0; iter < MAX_INTERNAL_ITER; iter++)
			{
				#region Tubes

				// Runs first in each pass because UAi below needs the internal coefficient it
				// sets, and it also updates the tube-side pressure drops.
				ComputeTubesSideHeatTransferCoeff(volume);

				volume.DryZoneParam.Ci = ComputeCi(volume);

				volume.DryZoneParam.CMin = ComputeCMin(volume, volume.DryZoneParam);
				volume.DryZoneParam.CMax = Math.Max(volume.DryZoneParam.Co, volume.DryZoneParam.Ci);
				// The internal coefficient is scaled by the ratio of tube ID to Geometry.TubeDc,
				// for example 9/10 = 0.9.
				volume.UAi = volume.InternalHeatTransfCoeff * volume.AreaTubes * Geometry.Tube.ID / Geometry.TubeDc;
				// Series resistances, inverted and then scaled by the safety factor. With 1/UAo =
				// 0.002, tube 0.0005, 1/UAi = 0.001 and no fouling, the sum is 0.0035, UA is about
				// 285.7 W/K, and with a factor of 0.9 it is about 257 W/K.
				volume.UA = Utils.FastPow(1.0f / volume.UAo + tubeRes + 1.0f / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal + Geometry.InternalFoulingFactor / volume.AreaExchangeInternal, -1) * (1 + SafetyOnsurface);

				volume.DryZoneParam.NTU = volume.UA / volume.DryZoneParam.CMin;

				volume.DryZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.DryZoneParam);
				// The sign follows the temperature difference: positive when the internal fluid is
				// warmer than the incoming air, negative when it cools the air.
				volume.DryZoneParam.Capacity = Geometry.CircuitFactor * volume.DryZoneParam.Effectiveness * volume.DryZoneParam.CMin *
											   (GetInternalTemperatureForCapacity(volume) - volume.AirInlet.Temperature);

				double fluidTemp = volume.FluidAverage.Temperature;
				double fluidResistances = 1 / volume.UAi + tubeRes;
				// The fin base temperature comes from the average fluid temperature, this capacity
				// and the internal film plus tube resistance. It is the starting point for the fin
				// temperature profile.
				double finBaseTemp = FinSolver.ComputeFinBaseTemperature(fluidTemp, volume.DryZoneParam.Capacity, fluidResistances);
				// The final flag is true only when the inlet air holds moisture, so dry air never
				// yields a wet portion.
				volume.DryZoneParam.FinTemperature =
					FinSolver.ComputeTempDistributionDry(Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius, volume.DryZoneParam.FinParameter,
						volume.AirAverage.Temperature, finBaseTemp, volume.AirAverage.DewTemperature, (volume.AirInlet.HumidityRatio > 0));

				#endregion

				#region Fins
				// A positive wet ratio means part of the fin lies below the dew point, and the
				// enthalpy-based wet solution is iterated.
				if (volume.DryZoneParam.FinTemperature.WetZoneRatio > 0)
				{
					// The condensate is reset so that the first wet coefficient is computed with
					// no water film.
					volume.CondensateRate = volume.CondensateLayer = 0;
					// The wet profile starts as a copy of the dry one, and the loop refines it.
					volume.WetZoneParam.FinTemperature = new FinTempState(volume.DryZoneParam.FinTemperature);
					double wetSectionFinTemp = finBaseTemp;
					iterHumidity = 0;
					do
					{
						volume.WetZoneParam.HeatTransfCoeff = Correlations.ComputeWetExternalHeatTransfCoeff(jFactorWet, volume.AirAverage.SpecificHeat,
							frontVelocity, volume.AirAverage.PrandtlNumber, volume.CondensateLayer);

						// Snapshots taken before this pass, compared in the loop condition.
						prevWetZoneFinParam = volume.WetZoneParam.FinParameter;
						prevTempBase = wetSectionFinTemp;
						prevWetZoneCapacity = volume.WetZoneParam.Capacity;

						// The wet fin parameter depends on the current base temperature and the
						// air pressure, so it moves as the base temperature is updated.
						volume.WetZoneParam.FinParameter = FinSolver.ComputeWetFinParameter(volume.WetZoneParam.HeatTransfCoeff, Geometry.Fin.Conductivity, Geometry.Fin.Thickness, this.ExternalFluid, wetSectionFinTemp, volume.AirAverage.Pressure);

						double dewAccurate = AirUtils.GetSatHumRatio(volume.AirAverage.DewTemperature, volume.AirAverage.Pressure);
						double satAccurate = AirUtils.GetSatHumRatio(wetSectionFinTemp, volume.AirAverage.Pressure);

						volume.WetZoneParam.FinTemperature = FinSolver.ComputeTempDistributionWet(Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius,
								volume.DryZoneParam.FinParameter,
								volume.AirAverage.Temperature, wetSectionFinTemp, true, volume.AirAverage.HumidityRatio, satAccurate, dewAccurate, volume.AirAverage.DewTemperature, 2.5e6);

						volume.WetZoneParam.FinEfficiency = FinSolver.CalculateFinEfficiency(FinEfficiencyMethod.Analytical, volume.WetZoneParam.FinParameter,
							Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius);
						volume.WetZoneParam.FinSurfaceEfficiency = 1 - volume.AreaFins / volume.AreaExchangeExternal * (1 - volume.WetZoneParam.FinEfficiency);

						volume.WetZoneParam.Co = volume.MassFlowRateExternalWet;
						// The saturated-air enthalpy slope is evaluated at the midpoint between
						// the fin base temperature and the average fluid temperature.
						double avgFluidTempDry = (wetSectionFinTemp + volume.FluidAverage.Temperature) / 2;
						//compute lewis factor to avoid issue
						double humidityLimit = this.ExternalFluid.GetSaturationHumidity(avgFluidTempDry - 0.01, volume.AirAverage.Pressure);
						double enthalpyLimit = this.ExternalFluid.GetEnthalpy(avgFluidTempDry - 0.01, humidityLimit, volume.AirAverage.Pressure);
						humidityLimit = this.ExternalFluid.GetSaturationHumidity(avgFluidTempDry + 0.01, volume.AirAverage.Pressure);
						// A central difference: the saturated enthalpy at T + 0.01 minus that at T
						// − 0.01, divided by 0.02, gives dh/dT in enthalpy per kelvin.
						double tempLimit = (this.ExternalFluid.GetEnthalpy(avgFluidTempDry + 0.01, humidityLimit, volume.AirAverage.Pressure) - enthalpyLimit) / 0.02;
						// Dividing the internal rate m·cp by the slope puts the fluid on the same
						// enthalpy basis as the air side, whose rate is the plain mass flow.
						volume.WetZoneParam.Ci = volume.MassFlowRateInternal * volume.FluidInlet.SpecificHeat / tempLimit;

						volume.WetZoneParam.CMin = ComputeCMin(volume, volume.WetZoneParam, tempLimit);
						volume.WetZoneParam.CMax = Math.Max(volume.WetZoneParam.Co, volume.WetZoneParam.Ci);
						// Dividing by the air specific heat turns the air-side conductance into an
						// enthalpy-driven one.
						volume.KAo = volume.WetZoneParam.FinSurfaceEfficiency * volume.WetZoneParam.HeatTransfCoeff *
									 volume.AreaExchangeExternal / volume.AirAverage.SpecificHeat;
						// The slope multiplies the tube, internal film and fouling resistances to
						// move them onto the enthalpy basis before the series sum is inverted.
						volume.KA = Utils.FastPow((1.0f / volume.KAo + tempLimit * (tubeRes + 1.0f / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal + Geometry.InternalFoulingFactor / volume.AreaExchangeInternal)), -1)*(1 + SafetyOnsurface);

						volume.WetZoneParam.NTU = volume.KA / volume.WetZoneParam.CMin;

						volume.WetZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.WetZoneParam);
						// The wet capacity is driven by the saturated-air enthalpy at the internal
						// driving temperature minus the inlet air enthalpy.
						double humSatAtIntInlet = ExternalFluid.GetSaturationHumidity(GetInternalTemperatureForCapacity(volume), volume.AirInlet.Pressure);
						double enthSatAtIntInlet = ExternalFluid.GetEnthalpy(GetInternalTemperatureForCapacity(volume), humSatAtIntInlet, volume.AirInlet.Pressure);
						volume.WetZoneParam.Capacity = Geometry.CircuitFactor * volume.WetZoneParam.Effectiveness * volume.WetZoneParam.CMin *
														 (enthSatAtIntInlet - volume.AirInlet.Enthalpy);
						// The new base temperature feeds the next pass's fin parameter and slope,
						// and the loop condition tests it.
						wetSectionFinTemp = FinSolver.ComputeFinBaseTemperature(volume.FluidAverage.Temperature, volume.WetZoneParam.Capacity, fluidResistances);

						volume.FinTemperature = FinSolver.ComputeAverageFinTempDistribution(volume.DryZoneParam.FinTemperature, volume.WetZoneParam.FinTemperature);

						volume.WetZoneParam.PressureDrop = Correlations.ComputeAirPressureDropFullyEmpiric(frontVelocity, volume.AirInlet.Density, Geometry.FinsCoeff.CWet, Geometry.FinsCoeff.DWet, Geometry.RowsCount) / FiniteVolumes.Length;
						// The 0.9999 factor keeps the target humidity just below saturation at the
						// fin base.
						double exitSectionHumiditySaturation = ExternalFluid.GetSaturationHumidity(volume.FinTemperature.TempBase, volume.AirAverage.Pressure) * 0.9999;
						double wetOutHumRatio = Correlations.ComputeOutletHumRatioFinnedSurface(volume.AirInlet.HumidityRatio, exitSectionHumiditySaturation, volume.WetZoneParam.HeatTransfCoeff,
							volume.MassFlowRateExternalWet, volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes);
						// Condensate is formed only when the correlation predicts drier air at the
						// outlet. Otherwise the rate and layer stay zero.
						if (volume.AirInlet.HumidityRatio - wetOutHumRatio > 0)
						{
							// The condensate rate is the humidity fall times the dry-air mass
							// flow. The film thickness is that rate divided by water density and
							// fin area.
							volume.CondensateRate = (volume.AirInlet.HumidityRatio - wetOutHumRatio) * volume.MassFlowRateExternalDry;
							double condensateTemp = (volume.AirInlet.DewTemperature + volume.FinTemperature.TempAverage) / 2;
							BaseInternalFluid water = InternalFluids.Get(InternalFluidType.Water, 0, null);
							double condensateDensity = water.GetDensity(volume.AirAverage.Pressure, condensateTemp, double.NaN);

							double condensateCpMean = water.GetSpecificHeat(volume.AirAverage.Pressure, condensateTemp, double.NaN);
							volume.CondensateLayer = volume.CondensateRate / (condensateDensity) / (volume.AreaFins);
							// The wet coefficient is recomputed with the new film thickness, so
							// the next pass sees the thicker layer.
							volume.WetZoneParam.HeatTransfCoeff = Correlations.ComputeWetExternalHeatTransfCoeff(jFactorWet, volume.AirAverage.SpecificHeat,
								frontVelocity, volume.AirAverage.PrandtlNumber, volume.CondensateLayer);

							//Handle energy balance
							volume.CapacityCondensate = volume.CondensateRate * condensateCpMean * (condensateTemp - volume.FinTemperature.TempAverage);
							// volume.ZoneCapacityCondensate is added to the wet capacity after the
							// film has been accounted for.
							volume.WetZoneParam.Capacity += volume.ZoneCapacityCondensate;

						}

						// The outlet enthalpy is the inlet enthalpy plus the wet capacity per unit
						// dry-air mass flow.
						enthaplyExternalOutlet =
							(volume.WetZoneParam.Capacity / volume.MassFlowRateExternalDry) + volume.AirInlet.Enthalpy;
						iterHumidity++;

						// Leaves the loop after 10 passes, even when the convergence tests below
						// still fail.
						if (iterHumidity >= MAX_INTERNAL_ITER)
							break;
					}
					// The loop repeats while AreSimilar reports a change in the fin parameter
					// (tolerance 0.1), the base temperature (0.1) or the capacity (10).
					while (!prevWetZoneFinParam.AreSimilar(volume.WetZoneParam.FinParameter, 0.1, true)
					       || !wetSectionFinTemp.AreSimilar(prevTempBase, 0.1, true)
					       || !volume.WetZoneParam.Capacity.AreSimilar(prevWetZoneCapacity, 10, true));
				}
				else
				{
					// Clear empties the wet parameters, then the wet j-factor is set again so
					// WetZoneParam keeps the value computed above.
					volume.WetZoneParam.Clear();
					volume.WetZoneParam.JFactor = jFactorWet;
					volume.FinTemperature = new FinTempState(volume.DryZoneParam.FinTemperature);
				}
				#endregion


				// Weights the two zones by the wet ratio. With a ratio of 0.3: 0.3 × wet + 0.7 ×
				// dry.
				volume.Capacity = volume.WetZoneParam.Capacity * volume.FinTemperature.WetZoneRatio +
								  volume.DryZoneParam.Capacity * (1 - volume.FinTemperature.WetZoneRatio);
				// The outlet enthalpy is blended the same way. The dry part adds the dry capacity
				// per unit dry-air mass flow to the inlet enthalpy.
				double enthalpyExternalOutlet = enthaplyExternalOutlet * volume.FinTemperature.WetZoneRatio +
										 (volume.DryZoneParam.Capacity / volume.MassFlowRateExternalDry + volume.AirInlet.Enthalpy) * (1 - volume.FinTemperature.WetZoneRatio);

				double enthalpyExternalOutletSat = Correlations.ComputeSatEnthaplyFinnedSurface(volume.AirInlet.Enthalpy, enthalpyExternalOutlet,
					volume.WetZoneParam.HeatTransfCoeff, volume.MassFlowRateExternalWet,
					volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes);

				// Both humidity results are capped at the inlet humidity with Math.Min, so air
				// never gains moisture across a volume.
				double satOutHumRatio = Math.Min(volume.AirInlet.HumidityRatio, AirUtils.GetHumRatioSatFromEnthalpy(enthalpyExternalOutletSat,
					volume.AirAverage.Pressure, volume.AirInlet.Temperature - 5, 0.001));
				double outHumRatio = Math.Min(volume.AirInlet.HumidityRatio, Correlations.ComputeOutletHumRatioFinnedSurface(
					volume.AirInlet.HumidityRatio, satOutHumRatio, volume.WetZoneParam.HeatTransfCoeff, volume.MassFlowRateExternalWet,
					volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes));
				// The wet pressure drop is used whenever it is positive; otherwise the dry one is
				// used.
				double pressureDrop = volume.WetZoneParam.PressureDrop > 0 ? volume.WetZoneParam.PressureDrop : volume.DryZoneParam.PressureDrop;
				volume.AirOutlet = ExternalFluid.GetStateFromEnthalpyHumRatio(enthalpyExternalOutlet, outHumRatio,
					volume.AirInlet.Pressure - pressureDrop);

				// The condensate is recomputed from the humidity change to volume.ZoneAirOutlet,
				// replacing any per-pass value.
				volume.CondensateRate = (volume.AirInlet.HumidityRatio - volume.ZoneAirOutlet.HumidityRatio) *
										volume.MassFlowRateExternalDry;

				if (UpdateOutletQualityGuess(volume))
					break;
			}

			// The tube-side outlet is formed once, after the loop, from the final capacity.
			ComputeTubesSideOutput(volume);
		}

		/// <summary>
		/// Follows the same sequence as the fine routine, with these differences: a volume-based
		/// external mass flow, the PerrotinClodic dry efficiency, a wet loop that iterates only fin
		/// parameter and base temperature, and the wet profile and condensate computed once after
		/// that loop.
		/// </summary>
		private void ComputeFinnedFiniteVolumeCoarse(FiniteVolume volume)
		{
			double outHumRatio = volume.AirInlet.HumidityRatio;
			int iterHumidity = 0;
			double temp = 0;
			double prevWetZoneFinParam = 0;
			double prevFinBaseTemperature = 0;
			double enthaplyExternalOutlet = 0;

			#region Air side

			volume.AreaMin = Geometry.ComputeAreaMin(volume.FrostLayer);
			// Reynolds number and mass velocity use MassFlowRateExternalWetVolume, where the fine
			// routine uses MassFlowRateExternalWet.
			volume.ReynoldsExternal = Correlations.ComputeReynoldsExternal(volume.MassFlowRateExternalWetVolume, volume.AreaMin, Geometry.TubeDc, volume.AirAverage.DynamicViscosity);
			JFactor.ComputeJFactors(JFactorMethod.Empirical, Geometry, volume.ReynoldsExternal, out double jFactorDry, out double jFactorWet);
			volume.DryZoneParam.JFactor = jFactorDry;
			volume.WetZoneParam.JFactor = jFactorWet;

			double frontVelocity = volume.MassFlowRateExternalWetVolume / volume.AreaMin;

			volume.DryZoneParam.PressureDrop = Correlations.ComputeAirPressureDropFullyEmpiric(frontVelocity, volume.AirInlet.Density,
				Geometry.FinsCoeff.CDry, Geometry.FinsCoeff.DDry, Geometry.RowsCount) / FiniteVolumes.Length;

			#endregion

			#region Fins

			volume.DryZoneParam.Co = volume.MassFlowRateExternalWet * volume.AirInlet.SpecificHeat;
			volume.DryZoneParam.HeatTransfCoeff = Correlations.ComputeDryExternalHeatTransfCoeff(jFactorDry, volume.AirAverage.SpecificHeat,
				frontVelocity, volume.AirAverage.PrandtlNumber);
			volume.DryZoneParam.FinParameter = FinSolver.ComputeDryFinParameter(volume.DryZoneParam.HeatTransfCoeff, Geometry.Fin.Conductivity, Geometry.Fin.Thickness);
			// The dry fin efficiency uses the PerrotinClodic method; the wet loop below keeps the
			// Analytical method.
			volume.DryZoneParam.FinEfficiency = FinSolver.CalculateFinEfficiency(FinEfficiencyMethod.PerrotinClodic, volume.DryZoneParam.FinParameter,
				Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius);
			volume.DryZoneParam.FinSurfaceEfficiency = 1 - volume.AreaFins / volume.AreaExchangeExternal * (1 - volume.DryZoneParam.FinEfficiency);
			volume.UAo = volume.DryZoneParam.FinSurfaceEfficiency * volume.DryZoneParam.HeatTransfCoeff * volume.AreaExchangeExternal;
			volume.VelocityExternal = volume.MassFlowRateExternalWet / volume.AirInlet.SpecificHeat / volume.AreaFins;
			double tubeResistance = Geometry.ComputeTubeResistance(volume.AreaTubes, false);

			#endregion
			InitializeSpecificInputs(volume);

			for (int iter = 0; iter < MAX_INTERNAL_ITER; iter++)
			{
				#region Internal Fluid

				ComputeTubesSideHeatTransferCoeff(volume);

				#endregion

				#region Exchange

				volume.DryZoneParam.Ci = ComputeCi(volume);

				volume.DryZoneParam.CMin = ComputeCMin(volume, volume.DryZoneParam);
				volume.DryZoneParam.CMax = Math.Max(volume.DryZoneParam.Co, volume.DryZoneParam.Ci);
				volume.UAi = volume.InternalHeatTransfCoeff * volume.AreaTubes * Geometry.Tube.ID / Geometry.TubeDc;
				volume.UA = (1 / (1 / volume.UAo + tubeResistance + 1 / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal +
				                  Geometry.InternalFoulingFactor / volume.AreaExchangeInternal)) * (1 + SafetyOnsurface);

				volume.DryZoneParam.NTU = volume.UA / volume.DryZoneParam.CMin;

				volume.DryZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.DryZoneParam);
				volume.DryZoneParam.Capacity = Geometry.CircuitFactor * volume.DryZoneParam.Effectiveness * volume.DryZoneParam.CMin *
				                  (GetInternalTemperatureForCapacity(volume) - volume.AirInlet.Temperature);

				double fluidTemp = volume.FluidAverage.Temperature;
				double finBaseTemp = FinSolver.ComputeFinBaseTemperature(fluidTemp, volume.DryZoneParam.Capacity, 1 / volume.UAi + tubeResistance);

				volume.DryZoneParam.FinTemperature=
					FinSolver.ComputeTempDistributionDry(Geometry.TubeDc*0.5, Geometry.FinEquivalentRadius, volume.DryZoneParam.FinParameter,
						volume.AirAverage.Temperature, finBaseTemp, volume.AirAverage.DewTemperature, (volume.AirInlet.HumidityRatio > 0));
				//Wet zone computation
				if (volume.DryZoneParam.FinTemperature.WetZoneRatio > 0)
				{
					volume.CondensateRate = volume.CondensateLayer = 0;

					volume.WetZoneParam.FinTemperature = new FinTempState(volume.DryZoneParam.FinTemperature);

					temp = finBaseTemp;
					// The wet coefficient is set once before the loop with a zero film and is
					// updated only after condensate is found.
					volume.WetZoneParam.HeatTransfCoeff = Correlations.ComputeWetExternalHeatTransfCoeff(jFactorWet, volume.AirAverage.SpecificHeat,
								frontVelocity, volume.AirAverage.PrandtlNumber, volume.CondensateLayer);

					iterHumidity = 0;
					do
					{
						// Same central-difference slope as the fine routine, evaluated at the
						// midpoint of the current base temperature and the average fluid
						// temperature.
						double tempLimit = (temp + volume.FluidAverage.Temperature) / 2;
						//compute lewis factor to avoid issue
						double humidityLimit = this.ExternalFluid.GetSaturationHumidity(tempLimit - 0.01, volume.AirAverage.Pressure);
						double enthalpyLimit = this.ExternalFluid.GetEnthalpy(tempLimit - 0.01, humidityLimit, volume.AirAverage.Pressure);
						humidityLimit = this.ExternalFluid.GetSaturationHumidity(tempLimit + 0.01, volume.AirAverage.Pressure);
						double lewisLimit = (this.ExternalFluid.GetEnthalpy(tempLimit + 0.01, humidityLimit, volume.AirAverage.Pressure) - enthalpyLimit) / 0.02;

						prevWetZoneFinParam = volume.WetZoneParam.FinParameter;
						prevFinBaseTemperature = temp;

						volume.WetZoneParam.FinParameter = FinSolver.ComputeWetFinParameter(volume.WetZoneParam.HeatTransfCoeff, Geometry.Fin.Conductivity, Geometry.Fin.Thickness, this.ExternalFluid, temp, volume.AirAverage.Pressure);
						volume.WetZoneParam.FinEfficiency = FinSolver.CalculateFinEfficiency(FinEfficiencyMethod.Analytical, volume.WetZoneParam.FinParameter,
							Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius);
						volume.WetZoneParam.FinSurfaceEfficiency = 1 - volume.AreaFins / volume.AreaExchangeExternal * (1 - volume.WetZoneParam.FinEfficiency);

						volume.WetZoneParam.Co = volume.MassFlowRateExternalWet;
						volume.WetZoneParam.Ci = volume.MassFlowRateInternal * volume.FluidInlet.SpecificHeat / lewisLimit;

						volume.WetZoneParam.CMin = ComputeCMin(volume, volume.WetZoneParam, lewisLimit);
						volume.WetZoneParam.CMax = Math.Max(volume.WetZoneParam.Co, volume.WetZoneParam.Ci);
						volume.KAo = volume.WetZoneParam.FinSurfaceEfficiency * volume.WetZoneParam.HeatTransfCoeff *
						             volume.AreaExchangeExternal / volume.AirAverage.SpecificHeat;
						volume.KA = Utils.FastPow((1 / volume.KAo + lewisLimit * (tubeResistance + 1 / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal +
							Geometry.InternalFoulingFactor / volume.AreaExchangeInternal)), -1) * (1 + SafetyOnsurface);

						volume.WetZoneParam.NTU = volume.KA / volume.WetZoneParam.CMin;

						volume.WetZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.WetZoneParam);
						double humSatAtIntInlet = ExternalFluid.GetSaturationHumidity(GetInternalTemperatureForCapacity(volume), volume.AirInlet.Pressure);
						double enthSatAtIntInlet = ExternalFluid.GetEnthalpy(GetInternalTemperatureForCapacity(volume), humSatAtIntInlet, volume.AirInlet.Pressure);
						volume.WetZoneParam.Capacity = Geometry.CircuitFactor * volume.WetZoneParam.Effectiveness * volume.WetZoneParam.CMin *
													   (enthSatAtIntInlet - volume.AirInlet.Enthalpy);

						temp = FinSolver.ComputeFinBaseTemperature(volume.FluidAverage.Temperature, volume.WetZoneParam.Capacity, 1 / volume.UAi + tubeResistance);
						iterHumidity++;
					}
					while (iterHumidity < MAX_INTERNAL_ITER && (!prevWetZoneFinParam.AreSimilar(volume.WetZoneParam.FinParameter, 0.5, true) || !temp.AreSimilar(prevFinBaseTemperature, 0.5, true)));

					// The wet temperature profile and the averaged profile are built once, from
					// the converged base temperature.
					double dewAccurate = AirUtils.GetSatHumRatio(volume.AirAverage.DewTemperature, volume.AirAverage.Pressure);
					double satAccurate = AirUtils.GetSatHumRatio(temp, volume.AirAverage.Pressure);
					volume.WetZoneParam.FinTemperature = FinSolver.ComputeTempDistributionWet(Geometry.TubeDc * 0.5, Geometry.FinEquivalentRadius, volume.DryZoneParam.FinParameter,
						volume.AirAverage.Temperature, temp, true, volume.AirAverage.HumidityRatio, satAccurate, dewAccurate, volume.AirAverage.DewTemperature, 2.5e6);
					volume.FinTemperature = FinSolver.ComputeAverageFinTempDistribution(volume.DryZoneParam.FinTemperature, volume.WetZoneParam.FinTemperature);

					//Compute water rate nd condensates
					volume.WetZoneParam.PressureDrop = Correlations.ComputeAirPressureDropFullyEmpiric(frontVelocity, volume.AirInlet.Density, Geometry.FinsCoeff.CWet,
						Geometry.FinsCoeff.DWet, Geometry.RowsCount) / FiniteVolumes.Length;
					// The condensate, film thickness and coefficient update are done once per
					// outer pass instead of on each humidity pass.
					double exitSectionHumiditySaturation = ExternalFluid.GetSaturationHumidity(volume.FinTemperature.TempBase, volume.AirAverage.Pressure) * 0.9999;
					outHumRatio = Correlations.ComputeOutletHumRatioFinnedSurface(volume.AirInlet.HumidityRatio, exitSectionHumiditySaturation, volume.WetZoneParam.HeatTransfCoeff,
						volume.MassFlowRateExternalWet, volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes);

					if (volume.AirInlet.HumidityRatio - outHumRatio > 0)
					{
						volume.CondensateRate = (volume.AirInlet.HumidityRatio - outHumRatio) * volume.MassFlowRateExternalDry;
						double condensateTemp = (volume.AirInlet.DewTemperature + volume.FinTemperature.TempAverage) / 2;
						BaseInternalFluid water = InternalFluids.Get(InternalFluidType.Water, 0, null);
						double condensateDensity = water.GetDensity(volume.AirAverage.Pressure, condensateTemp, double.NaN);

						double condensateCpMean = water.GetSpecificHeat(volume.AirAverage.Pressure, condensateTemp, double.NaN);

						volume.CondensateLayer = volume.CondensateRate /
												 (condensateDensity) / (volume.AreaFins);
						volume.WetZoneParam.HeatTransfCoeff = Correlations.ComputeWetExternalHeatTransfCoeff(jFactorWet, volume.AirAverage.SpecificHeat,
								frontVelocity, volume.AirAverage.PrandtlNumber, volume.CondensateLayer);

						//Handle energy balance
						volume.CapacityCondensate = volume.CondensateRate * condensateCpMean * (condensateTemp - volume.FinTemperature.TempAverage);
						volume.WetZoneParam.Capacity += volume.ZoneCapacityCondensate;
					}

					// The wet outlet enthalpy includes any condensate term added just above.
					enthaplyExternalOutlet = (volume.WetZoneParam.Capacity / volume.MassFlowRateExternalDry) + volume.AirInlet.Enthalpy;
				}
				else
				{
					volume.WetZoneParam.Clear();
					volume.WetZoneParam.JFactor = jFactorWet;
					volume.FinTemperature = new FinTempState(volume.DryZoneParam.FinTemperature);
				}

				#endregion
				volume.Capacity = volume.WetZoneParam.Capacity * volume.FinTemperature.WetZoneRatio +
				                  volume.DryZoneParam.Capacity * (1 - volume.FinTemperature.WetZoneRatio);
				double enthalpyExternalOutlet = enthaplyExternalOutlet * volume.FinTemperature.WetZoneRatio +
				                                    (volume.DryZoneParam.Capacity / volume.MassFlowRateExternalDry + volume.AirInlet.Enthalpy) * (1 - volume.FinTemperature.WetZoneRatio);

				double enthalpyExternalOutletSat = Correlations.ComputeSatEnthaplyFinnedSurface(volume.AirInlet.Enthalpy, enthalpyExternalOutlet,
					volume.WetZoneParam.HeatTransfCoeff, volume.MassFlowRateExternalWet,
					volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes);

				double satOutHumRatio =  Math.Min(volume.AirInlet.HumidityRatio, AirUtils.GetHumRatioSatFromEnthalpy(enthalpyExternalOutletSat,
					volume.AirAverage.Pressure, volume.AirInlet.Temperature - 5, 0.001));
				outHumRatio = Math.Min(volume.AirInlet.HumidityRatio, Correlations.ComputeOutletHumRatioFinnedSurface(
					volume.AirInlet.HumidityRatio, satOutHumRatio, volume.WetZoneParam.HeatTransfCoeff, volume.MassFlowRateExternalWet,
					volume.AirAverage.SpecificHeat, volume.AreaFins + volume.AreaTubes));
				double pressureDrop = volume.WetZoneParam.PressureDrop > 0 ? volume.WetZoneParam.PressureDrop : volume.DryZoneParam.PressureDrop;
				volume.AirOutlet = ExternalFluid.GetStateFromEnthalpyHumRatio(enthalpyExternalOutlet, outHumRatio,
					volume.AirInlet.Pressure - pressureDrop);

				volume.CondensateRate = (volume.AirInlet.HumidityRatio - volume.ZoneAirOutlet.HumidityRatio) *
										volume.MassFlowRateExternalDry;

				if (UpdateOutletQualityGuess(volume))
					break;
			}

			ComputeTubesSideOutput(volume);
		}

		private void ComputeBareFiniteVolume(FiniteVolume volume)
		{
			int iterHumidity = 0;
			double prevTempBase = 0;
			double prevWetZoneCapacity = 0;
			double enthaplyExternalOutlet = 0;

			#region Air side

			// Bare tubes have no minimum free-flow area or external Reynolds number in this
			// routine, so both are stored as zero.
			volume.AreaMin = 0;
			volume.ReynoldsExternal = 0;

			#endregion

			#region Fins

			volume.DryZoneParam.Co = volume.MassFlowRateExternalWet * volume.AirInlet.SpecificHeat;
			// The bare-tube correlation takes tube OD, both pitches, row count, tubes per row and
			// arrangement, where finned volumes use a j-factor.
			volume.DryZoneParam.HeatTransfCoeff = Correlations.ComputeBareExternalHeatTransfCoeff(Geometry.Tube.OD, Geometry.TubesPitch,
							Geometry.RowsPitch, Geometry.Configuration == TubesArrangement.Inline, Geometry.RowsCount,
							Geometry.TubesPerRowCount, volume.FinnedLength, volume.MassFlowRateExternalWet,
							volume.AirAverage.PrandtlNumber, volume.AirAverage.Density, volume.AirAverage.Conductivity, volume.AirAverage.DynamicViscosity);
			// With no fins, the external conductance is the film coefficient times the tube area,
			// with no surface efficiency.
			volume.UAo = volume.DryZoneParam.HeatTransfCoeff * volume.AreaTubes;
			volume.VelocityExternal = volume.MassFlowRateExternalWet / volume.AirInlet.SpecificHeat / (volume.FinnedLength * Geometry.TubesPerRowCount * Geometry.TubesPitch);
			// The true argument marks bare tubes for the tube resistance.
			double tubeRes = Geometry.ComputeTubeResistance(volume.AreaTubes, true);

			#endregion
			InitializeSpecificInputs(volume);

			#region Internal Fluid

			// Called once, with no outer iteration loop, so the volume is solved in a single pass.
			ComputeTubesSideHeatTransferCoeff(volume);

			#endregion

			#region Dry zone

			volume.DryZoneParam.Ci = ComputeCi(volume);
			volume.DryZoneParam.CMin = ComputeCMin(volume, volume.DryZoneParam);
			volume.DryZoneParam.CMax = Math.Max(volume.DryZoneParam.Co, volume.DryZoneParam.Ci);
			volume.UAi = volume.InternalHeatTransfCoeff * volume.AreaTubes * Geometry.Tube.ID / Geometry.TubeDc;
			volume.UA = Utils.FastPow((1.0f / volume.UAo + tubeRes + 1.0f / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal + Geometry.InternalFoulingFactor / volume.AreaExchangeInternal), -1) * (1 + SafetyOnsurface);

			volume.DryZoneParam.NTU = volume.UA / volume.DryZoneParam.CMin;

			volume.DryZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.DryZoneParam);
			volume.DryZoneParam.Capacity = Geometry.CircuitFactor * volume.DryZoneParam.Effectiveness * volume.DryZoneParam.CMin *
			                (GetInternalTemperatureForCapacity(volume) - volume.AirInlet.Temperature);

			// The dry outlet enthalpy is set first, so it is already available when the volume
			// stays dry.
			enthaplyExternalOutlet = (volume.DryZoneParam.Capacity / volume.MassFlowRateExternalDry) + volume.AirInlet.Enthalpy;
			double fluidTemp = volume.FluidAverage.Temperature;
			double finBaseTemper = FinSolver.ComputeFinBaseTemperature(fluidTemp, volume.DryZoneParam.Capacity, 1 / volume.UAi + tubeRes);
			double baseTemperature = finBaseTemper;

			#endregion

			//Wet zone computation
			if (finBaseTemper < volume.AirAverage.DewTemperature && volume.AirInlet.HumidityRatio > 0)
			{
				// The wet branch runs when the base temperature is below the dew point of the
				// average air and the inlet air holds moisture.
				double outHumRatio = volume.AirInlet.HumidityRatio;
				volume.CondensateRate = volume.CondensateLayer = 0;
				double prevTemp = finBaseTemper;

				do
				{
					// Each pass resets the wet coefficient to 80% of the dry one, so the film
					// thickness computed below does not change it in this routine.
					volume.WetZoneParam.HeatTransfCoeff = volume.DryZoneParam.HeatTransfCoeff * 0.8;
					prevTempBase = prevTemp;
					prevWetZoneCapacity = volume.WetZoneParam.Capacity;

					volume.WetZoneParam.Co = volume.MassFlowRateExternalWet;

					// The saturated-enthalpy slope is taken at the midpoint of the previous base
					// temperature and the average fluid temperature, as in the finned routines.
					double tempAvg = (prevTemp + volume.FluidAverage.Temperature) / 2;
					//compute lewis factor to avoid issue
					double humidityLimit = this.ExternalFluid.GetSaturationHumidity(tempAvg - 0.01, volume.AirAverage.Pressure);
					double enthalpyLimit = this.ExternalFluid.GetEnthalpy(tempAvg - 0.01, humidityLimit, volume.AirAverage.Pressure);
					humidityLimit = this.ExternalFluid.GetSaturationHumidity(tempAvg + 0.01, volume.AirAverage.Pressure);
					double tempLimitBulbPsychro = (this.ExternalFluid.GetEnthalpy(tempAvg + 0.01, humidityLimit, volume.AirAverage.Pressure) - enthalpyLimit) / 0.02;

					volume.WetZoneParam.Ci = volume.MassFlowRateInternal * volume.FluidInlet.SpecificHeat / tempLimitBulbPsychro;
					volume.WetZoneParam.CMin = ComputeCMin(volume, volume.WetZoneParam, tempLimitBulbPsychro);
					volume.WetZoneParam.CMax = Math.Max(volume.WetZoneParam.Co, volume.WetZoneParam.Ci);
					// The wet conductance uses the tube area alone, divided by the air specific
					// heat.
					volume.KAo = volume.WetZoneParam.HeatTransfCoeff * volume.AreaTubes /
								 volume.AirAverage.SpecificHeat;
					volume.KA = Utils.FastPow((1 / volume.KAo + tempLimitBulbPsychro * (tubeRes + 1 / volume.UAi + Geometry.ExternalFoulingFactor / volume.AreaExchangeExternal +
						Geometry.InternalFoulingFactor / volume.AreaExchangeInternal)), -1)*(1 + SafetyOnsurface);

					volume.WetZoneParam.NTU = volume.KA / volume.WetZoneParam.CMin;

					volume.WetZoneParam.Effectiveness = ComputeEffectiveness(volume, volume.WetZoneParam);
					double humSatAtIntInlet = ExternalFluid.GetSaturationHumidity(GetInternalTemperatureForCapacity(volume), volume.AirInlet.Pressure);
					double enthSatAtIntInlet = ExternalFluid.GetEnthalpy(GetInternalTemperatureForCapacity(volume), humSatAtIntInlet, volume.AirInlet.Pressure);
					volume.WetZoneParam.Capacity = Geometry.CircuitFactor * volume.WetZoneParam.Effectiveness * volume.WetZoneParam.CMin *
												   (enthSatAtIntInlet - volume.AirInlet.Enthalpy);

					prevTemp = FinSolver.ComputeFinBaseTemperature(volume.FluidAverage.Temperature, volume.WetZoneParam.Capacity, 1 / volume.UAi + tubeRes);
					// The wet pressure drop stays zero inside the loop and is set after the
					// air-side drop is known.
					volume.WetZoneParam.PressureDrop = 0;

					double exitSectionHumiditySaturation = ExternalFluid.GetSaturationHumidity(prevTemp, volume.AirAverage.Pressure) * 0.9999;
					// Uses the tube area only, since there is no fin area.
					outHumRatio = Correlations.ComputeOutletHumRatioFinnedSurface(volume.AirInlet.HumidityRatio, exitSectionHumiditySaturation, volume.WetZoneParam.HeatTransfCoeff,
						volume.MassFlowRateExternalWet, volume.AirAverage.SpecificHeat, volume.AreaTubes);

					if (volume.AirInlet.HumidityRatio - outHumRatio > 0)
					{
						volume.CondensateRate = (volume.AirInlet.HumidityRatio - outHumRatio) * volume.MassFlowRateExternalDry;
						BaseInternalFluid water = InternalFluids.Get(InternalFluidType.Water, 0, null);
						double condensateDensity = water.GetDensity(volume.AirAverage.Pressure, prevTemp, double.NaN);
						double condensateCpMean = water.GetSpecificHeat(volume.AirAverage.Pressure, prevTemp, double.NaN);

						volume.CondensateLayer = volume.CondensateRate /
												 (condensateDensity) / (volume.AreaTubes);

						//Handle energy balance
						double condensateTemp = (volume.AirInlet.DewTemperature + prevTemp) / 2;
						// Water properties are read at the base temperature, and the condensate
						// temperature is the mean of dew point and base temperature.
						volume.CapacityCondensate = volume.CondensateRate * condensateCpMean * (condensateTemp - prevTemp);
						volume.WetZoneParam.Capacity += volume.ZoneCapacityCondensate;
					}

					enthaplyExternalOutlet = (volume.WetZoneParam.Capacity / volume.MassFlowRateExternalDry) + volume.AirInlet.Enthalpy;
					// Tracks the last base temperature for the saturated outlet enthalpy and the
					// wall-viscosity evaluation below.
					baseTemperature = prevTemp;

					iterHumidity++;
				}
				while (iterHumidity < MAX_INTERNAL_ITER && (!prevTemp.AreSimilar(prevTempBase, 0.1, true) || !volume.WetZoneParam.Capacity.AreSimilar(prevWetZoneCapacity, 10, true)));

				// In the wet branch the whole volume is treated as wet, with no wet-ratio
				// blending.
				volume.Capacity = volume.WetZoneParam.Capacity;

				// The saturated outlet enthalpy comes directly from the base temperature rather
				// than from a finned-surface correlation.
				double enthalpyExternalOutletSat = AirUtils.GetSatAirEnthalpy(baseTemperature, volume.AirAverage.Pressure);
				double satOutHumRatio = Math.Min(volume.AirInlet.HumidityRatio, AirUtils.GetHumRatioSatFromEnthalpy(enthalpyExternalOutletSat, volume.AirAverage.Pressure, volume.AirInlet.Temperature - 5, 0.001));
				outHumRatio = Math.Min(volume.AirInlet.HumidityRatio, Correlations.ComputeOutletHumRatioFinnedSurface(volume.AirInlet.HumidityRatio, satOutHumRatio, volume.WetZoneParam.HeatTransfCoeff, volume.MassFlowRateExternalWet, volume.AirAverage.SpecificHeat, volume.AreaTubes));

				// This outlet state uses the wet drop, which is still zero here. It is rebuilt
				// after the pressure drop is computed.
				volume.AirOutlet = ExternalFluid.GetStateFromEnthalpyHumRatio(enthaplyExternalOutlet, outHumRatio, volume.AirInlet.Pressure - volume.WetZoneParam.PressureDrop);
				volume.CondensateRate = (volume.AirInlet.HumidityRatio - volume.ZoneAirOutlet.HumidityRatio) * volume.MassFlowRateExternalDry;
			}
			else
			{
				// Dry volume: the capacity is the dry capacity, and the outlet humidity equals the
				// inlet humidity.
				volume.WetZoneParam.Clear();
				volume.Capacity = volume.DryZoneParam.Capacity;
				enthaplyExternalOutlet = (volume.Capacity / volume.MassFlowRateExternalDry) + volume.AirInlet.Enthalpy;

				volume.AirOutlet = ExternalFluid.GetStateFromEnthalpyHumRatio(enthaplyExternalOutlet, volume.AirInlet.HumidityRatio, volume.AirInlet.Pressure - volume.DryZoneParam.PressureDrop);

				volume.CondensateRate = (volume.AirInlet.HumidityRatio - volume.ZoneAirOutlet.HumidityRatio) * volume.MassFlowRateExternalDry;
			}

			// Mean air velocity through the frontal area: tubes per row × tube pitch × finned
			// length.
			double vAverage = volume.MassFlowRateExternalWet / volume.AirAverage.Density / (Geometry.TubesPerRowCount * Geometry.TubesPitch * volume.FinnedLength);
			// The viscosity at the base temperature, with zero humidity, is passed alongside the
			// bulk viscosity to the bare-tube pressure-drop correlation.
			double airVAverageDynVisc =
				ExternalFluid.GetStateFromTemperature(baseTemperature, 0, volume.AirInlet.Pressure).DynamicViscosity;
			// Divided by the volume count, so each volume carries an equal share.
			volume.DryZoneParam.PressureDrop = Correlations.ComputeBareTubesInternalPressureDrop(Geometry.TubesPitch, Geometry.RowsPitch, Geometry.Tube.OD,
								 Geometry.RowsCount, Geometry.Configuration == TubesArrangement.Inline, vAverage, volume.AirAverage.Density, volume.AirAverage.DynamicViscosity, airVAverageDynVisc) / FiniteVolumes.Length;

			if (finBaseTemper < volume.AirAverage.DewTemperature && volume.AirInlet.HumidityRatio > 0)
			{
				// The wet drop is 1.5 times the dry one, under the same condition that selected
				// the wet branch.
				volume.WetZoneParam.PressureDrop = volume.DryZoneParam.PressureDrop * 1.5;
			}

			double pressureDrop = volume.WetZoneParam.PressureDrop > 0 ? volume.WetZoneParam.PressureDrop : volume.DryZoneParam.PressureDrop;
			// The outlet is rebuilt from volume.ZoneAirOutlet's enthalpy and humidity at the inlet
			// pressure minus the drop just computed, because the earlier outlet states were built
			// before this drop was known.
			volume.AirOutlet = ExternalFluid.GetStateFromEnthalpyHumRatio(volume.ZoneAirOutlet.Enthalpy, volume.ZoneAirOutlet.HumidityRatio, volume.AirInlet.Pressure - pressureDrop);

			#region Internal Fluid

			// The tube-side outlet comes last, from the final capacity.
			ComputeTubesSideOutput(volume);

			#endregion
		}

		internal ThermoOutputs ToThermoOutputs()
		{
			// These pick the volumes that hold the air outlet, the internal outlet and the
			// internal inlet. Which array end each comes from depends on the flow direction.
			FiniteVolume lastVolume = null;
			FiniteVolume firstVolume = null;
			FiniteVolume firstVolumeOfInternalCircuit = null;
			switch (Geometry.FlowDirection)
			{
				// Parallel: the air outlet and the internal outlet come from the last volume, and
				// the internal inlet from the first.
				case FlowDirectionType.Parallel:
					lastVolume = FiniteVolumes.Last();
					firstVolume = FiniteVolumes.Last();
					firstVolumeOfInternalCircuit = FiniteVolumes.First();
					break;
				// Counter and cross flow: the air outlet comes from the last volume, the internal
				// outlet from the first, and the internal inlet from the last.
				case FlowDirectionType.Counter:
				case FlowDirectionType.CrossFlow:
					lastVolume = FiniteVolumes.Last();
					firstVolume = FiniteVolumes.First();
					firstVolumeOfInternalCircuit = FiniteVolumes.Last();
					break;
			}

			ExternalFluidState finalECFluid = lastVolume.AirOutlet;
			InternalFluidState finalICFluid = firstVolumeOfInternalCircuit.FluidInlet;
			InternalFluidState internalOutFluid = firstVolume.FluidOutlet;
			// Capacities are summed and divided by 1000, and the finned length is multiplied by
			// 1000. Condensate rates from the volumes and from any monophase zones are summed,
			// with a missing zone counted as zero, and scaled by 3600, as is the mass flow. Each
			// volume's air drop is its wet drop unless that is zero. The average flow type is the
			// most frequent one, with ties going to the smallest key. AverageReynoldsNumber
			// averages only the internal inlet and outlet volumes.
			var outputs = new ThermoOutputs
			{
				FinnedLength = Geometry.FinnedLength * 1000,
				TubesPerRowCount = Geometry.TubesPerRowCount,
				RowsCount= Geometry.RowsCount,
				CircuitsCount = Geometry.Circuit.TotalCircuitsCount,
				Capacity = FiniteVolumes.Sum(v => v.Capacity) / 1000.0,
				CapacityRating = FiniteVolumes.Sum(v => v.Capacity) / 1000.0,
				CapacityLatent = FiniteVolumes.Sum(v => v.CapacityLatent) / 1000.0,
				ExternalOutletPressure = finalECFluid.Pressure,
				ExternalOutletTemperature = finalECFluid.Temperature,
				ExternalOutletHumidityRatio = finalECFluid.HumidityRatio,
				ExternalOutletRelHumidity = Math.Min(1.0, AirUtils.GetRelHumFromHumRatio(finalECFluid.Temperature, finalECFluid.HumidityRatio, finalECFluid.Pressure)),
				ExternalOutletEnthalpy = finalECFluid.Enthalpy,
				ExternalPressureDrop = FiniteVolumes.Sum(v=> v.WetZoneParam.PressureDrop == 0 ? v.DryZoneParam.PressureDrop : v.WetZoneParam.PressureDrop),
				ExternalPressureDropDry = FiniteVolumes.Sum(v=> v.DryZoneParam.PressureDrop),
				ExternalCondensateRate = FiniteVolumes.Sum(v => v.CondensateRate + (v.InletMonophaseZone?.CondensateRate ?? 0f) + (v.OutletMonophaseZone?.CondensateRate ?? 0f)) * 3600,

				InternalInletTemperature = finalICFluid.Temperature,
				InternalInletEnthalpy = finalICFluid.Enthalpy,
				InternalOutletPressure = internalOutFluid.Pressure,
				InternalOutletTemperature = internalOutFluid.Temperature,
				InternalOutletEnthalpy = internalOutFluid.Enthalpy,
				InternalAvgLiquidSpecificHeat = FiniteVolumes.Average(v => v.FluidAverage.SpecificHeat),
				InternalMassFlowRate = InternalMassFlowRate * 3600,
				TubesPressureDrop = (FiniteVolumes.Sum(v => v.TubesPressureDrop)
					+ FiniteVolumes.Where(w => w.OutletMonophaseZone != null).Sum(w => w.OutletMonophaseZone.TubesPressureDrop)
					+ FiniteVolumes.Where(w => w.InletMonophaseZone != null).Sum(w => w.InletMonophaseZone.TubesPressureDrop)) / 1000,
				BendsPressureDrop = (FiniteVolumes.Sum(v => v.BendsPressureDrop)
					+ FiniteVolumes.Where(w => w.OutletMonophaseZone != null).Sum(w => w.OutletMonophaseZone.BendsPressureDrop)
					+ FiniteVolumes.Where(w => w.InletMonophaseZone != null).Sum(w => w.InletMonophaseZone.BendsPressureDrop)) / 1000,
				LegsPressureDrop = (FiniteVolumes.Sum(v => v.LegsPressureDrop)
					+ FiniteVolumes.Where(w => w.OutletMonophaseZone != null).Sum(w => w.OutletMonophaseZone.LegsPressureDrop)
					+ FiniteVolumes.Where(w => w.InletMonophaseZone != null).Sum(w => w.InletMonophaseZone.LegsPressureDrop)) / 1000,
				InternalOutletQuality = internalOutFluid.Quality,
				InternalInletQuality = finalICFluid.Quality,
				InternalSuperHeating = FiniteVolumes.Sum(v => v.SuperHeating),
				InternalSubCooling = FiniteVolumes.Sum(v => v.SubCooling),
				AverageInternalFlowType = FiniteVolumes.GroupBy(v => v.InternalFlowType).OrderByDescending(g => g.Count())
					.ThenBy(g => g.Key).Select(g => g.Key).FirstOrDefault(),
				InletInternalFlowType = firstVolumeOfInternalCircuit.InternalFlowType,
				OutletInternalFlowType = firstVolume.InternalFlowType,
				InletReynoldsNumber = firstVolumeOfInternalCircuit.ReynoldsInternal,
				OutletReynoldsNumber = firstVolume.ReynoldsInternal,
				AverageReynoldsNumber = (firstVolumeOfInternalCircuit.ReynoldsInternal + firstVolume.ReynoldsInternal) * 0.5f,
				InternalLiquidVelocityTubes = SafeAverage(FiniteVolumes.Select(v => v.VelocityLiquidInternal)),
				InternalVaporVelocityTubes = SafeAverage(FiniteVolumes.Select(v => v.VelocityVaporInternal)),
				InternalTotalTemperatureDrop = FiniteVolumes.Sum(v => v.TemperatureDropInternal),
				CircuitFactor = Geometry.CircuitFactor,
				FiniteVolumesOutputs = new List<FiniteVolumeOutputs>()
			};

			// Runs after the initializer, so values the derived engine writes here replace those
			// set above.
			SetPressureDropToOutput(outputs);

			// Per-volume outputs are added in array order.
			foreach (FiniteVolume volume in FiniteVolumes)
			{
				outputs.FiniteVolumesOutputs.Add(new FiniteVolumeOutputs(volume));
			}

			return outputs;
		}
	}
}
