/*
 * Rates a single coil with a fixed row count by finding a circuit combination and the tube mass
 * flow rate or inlet temperature that meet the tube outlet conditions, then reports the thermal
 * data. The constructor pins StartRow and EndRow to the exchanger's row count, so GetConfiguration
 * loops only over circuit combinations, optionally filtered to a given circuit count. Each
 * combination gets a first CallFortranCalculation and an AcceptSolution check, then repeated steps
 * from ComputeIntVectFlowRateIncrement until it is accepted or leaves the allowed range. There is
 * no capacity target: IsExtVectorSatisfied always passes, and the overrides share bounds, the
 * starting flow and the secant error fields with that loop.
 */
using DBMCommon.Algorithms;
using DBMDAO.Structures;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AlvaNix;
using CyreLix;

namespace QuareTro
{
	/// <summary>
	/// Solver MonoCoil class to determine rows and circuitation in Rating pattern
	/// </summary>
	public class TREXMonoRatingSolver : MonocoilSolver
	{
		/// <summary>
		/// True when circuits are fixed by input. It waives the pressure-drop limit, narrows the
		/// flow bounds and turns an unaccepted combination into an error instead of a skip.
		/// </summary>
		readonly bool isCircuitsGiven;

		public TREXMonoRatingSolver(CancellationToken token, int numFiniteVolumes, int equivalentHesCount, HeatExchanger he)
			: base(token, numFiniteVolumes, he.RowsCount, he.RowsCount, equivalentHesCount, he)
		{
			// Read after base construction, so a nonzero CircuitsCount set there marks the
			// circuits as given.
			isCircuitsGiven = CircuitsCount != 0;
		}

		protected override void SetExtVectorOutletTempGuess()
		{
			// Rating has no capacity target, so the design capacities are NaN and the fin outlet
			// starts equal to the inlet.
			FinsTherm.CapacityDesign = FinsTherm.CapacitySensibleDesign = double.NaN;

			FinsTherm.OutletTempCurrent = FinsTherm.InletTemp;
			FinsTherm.OutletTempDesign = FinsTherm.InletTemp;
		}

		protected override void SetMinMaxIntVectMassFlowRateOrTemp()
		{
			if (TubesTherm.FirstInputType == InputType.OutletTemp)
			{
				// Only one inlet temperature bound is set for each direction: 10% above the tube
				// outlet design when fins are heated, 10% below otherwise, so a design of 50 gives
				// 55 or 45.
				if (ThermodynamicData.IsFinHeated)
					InletTempMin = TubesTherm.OutletTempDesign * 1.1;
				else
					InletTempMax = TubesTherm.OutletTempDesign * 0.9;
			}
			else
			{
				TubesTherm.FlowRateBasedOnVelocity = true;

				// to compute optimal velocity
				var innerRadius = (Geometry.TubeOD - 2 * Tube.Thickness) / 1000 / 2;
				// The starting flow uses the optimal velocity across all circuits, times 3600 for
				// a per-hour value.
				tubesMassFlowRateStart = CircuitsCount * Math.PI * innerRadius * innerRadius *
					TubesTherm.MonophaseLiquidDensity * OPTIMAL_VELOCITY_FOR_MONO * 3600; // Mass flow [kg/h]

				if (isCircuitsGiven) // in this case, when provided by the user, we know max and min circuits count
				{
					MassFlowRateMax = CircuitsCount * Math.PI * innerRadius * innerRadius *
						TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600; // Mass flow [kg/h]

					MassFlowRateMin = CircuitsCount * Math.PI * innerRadius * innerRadius *
						TubesTherm.MonophaseLiquidDensity * TubeVelocityMin * 3600; // Mass flow [kg/h]
				}
				else
				{
					// Without a given circuit count, the range runs from one circuit at minimum
					// velocity up to five circuits at maximum velocity.
					MassFlowRateMax = 5 * Math.PI * innerRadius * innerRadius *
						TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600; // Mass flow [kg/h]

					MassFlowRateMin = Math.PI * innerRadius * innerRadius *
						TubesTherm.MonophaseLiquidDensity * TubeVelocityMin * 3600; // Mass flow [kg/h]
				}
			}
		}

		protected override bool IsExtVectorSatisfied(double capacityCurrent, double outTempCurrent)
		{
			// No capacity target in rating, so the capacity side never blocks acceptance.
			return true;
		}

		protected override bool IsIntVectorSatisfied()
		{
			switch (TubesTherm.SecondInputType)
			{
				case InputType.OutletTemp:
					// The tube outlet must match its design within the 0.01 tolerance passed to
					// AreSimilar.
					if (AlvaNix.Utils.AreSimilar(TubesTherm.OutletTempCurrent, TubesTherm.OutletTempDesign,
						0.01, true, true)) // /!\ need to be equal for rating TREX mono
						return true;

					break;
				case InputType.MassFlowRate:
				case InputType.VolumetricFlowRate:
					// A flow with a given inlet leaves nothing to control on the tubes side, as in
					// the temperature solver; an outlet input has to be met.
					if (TubesTherm.FirstInputType == InputType.InletTemp)
					{
						return true;
					}
					else
					{
						if (AlvaNix.Utils.AreSimilar(TubesTherm.OutletTempCurrent, TubesTherm.OutletTempDesign,
						0.01, true, true)) // /!\ need to be equal for rating TREX mono
							return true;
					}
					break;
			}

			// Any other second input type never satisfies the tube side.
			return false;
		}

		protected override bool IsPressureDropSatisfied()
		{
			// Given circuits skip the pressure-drop limit, so it neither rejects them nor stops
			// iteration.
			if (isCircuitsGiven)
				return true;

			return TubesTherm.PressureDrop <= TubesTherm.MaxPressureDrop;
		}

		protected override void ComputeIntVectFlowRateIncrement()
		{
			FinsTherm.IntVectMassFlowRateIncr = 0;
			TubesTherm.IntVectMassFlowRateIncr = 0;

			// The inlet shifts by the outlet error here and both increments stay zero, so the
			// loop's inlet step then adds nothing. Example: a design of 40 and a current outlet of
			// 38 raise the inlet by 2.
			if (TubesTherm.FirstInputType == InputType.OutletTemp)
			{
				// Basically fix the inlet temp for the outlet temp design to be reached
				TubesTherm.InletTemp += (TubesTherm.OutletTempDesign - TubesTherm.OutletTempCurrent);
				return;
			}

			double intVectFlowRateIncr;
			if (ThermodynamicData.IsFinHeated)
			{
				// Fin-heated case: only the tube side moves, by the flow scaled with the outlet
				// enthalpy error relative to the design enthalpy drop.
				FinsTherm.IntVectMassFlowRateIncr = 0;
				if (TubesTherm.SecondInputType == InputType.OutletTemp || TubesTherm.FirstInputType == InputType.OutletTemp)
				{
					intVectFlowRateIncr = TubesTherm.MassFlowRate * (TubesTherm.HOutDesign - TubesTherm.HOutCurrent);
					TubesTherm.IntVectMassFlowRateIncr = intVectFlowRateIncr / (TubesTherm.HIn - TubesTherm.HOutDesign);
				}
				else
					TubesTherm.IntVectMassFlowRateIncr = 0;
			}
			else
			{
				double massFlowRateStep;
				double temperatureError;
				// Without a tube outlet target the fin outlet error drives the step, which
				// defaults to half the flow range; with one, the tube outlet error drives it and
				// the default is MassFlowRateMin.
				if (TubesTherm.SecondInputType != InputType.OutletTemp)
				{
					massFlowRateStep = (MassFlowRateMax - MassFlowRateMin) / 2;
					temperatureError = FinsTherm.OutletTempCurrent - FinsTherm.OutletTempDesign;
				}
				else
				{
					massFlowRateStep = MassFlowRateMin;
					temperatureError = TubesTherm.OutletTempCurrent - TubesTherm.OutletTempDesign;
				}

				if (PreviousTemperatureError != 0
					&& PreviousTubesMassFlowForError != TubesTherm.MassFlowRate)
				{
					Debug.Assert(Math.Abs(PreviousTubesMassFlowForError - TubesTherm.MassFlowRate) > Utils.FlowRatePrecision, "Both mass flow rates are equal");
					// Secant slope of error against flow; errors of 4 then 2 at flows of 1000 then
					// 1500 give S = -0.004 and a step of 500.
					double S = (PreviousTemperatureError - temperatureError) /
																	(PreviousTubesMassFlowForError - TubesTherm.MassFlowRate);
					Debug.Assert(!double.IsInfinity(S));

					// The secant step is used only when its size is below that of MassFlowRateMax,
					// compared on a log scale; a step of 500 against a maximum of 2000 passes.
					if (Math.Log10(Math.Abs(-temperatureError / S)) < Math.Log10(Math.Abs(MassFlowRateMax)))
					{
						massFlowRateStep = -temperatureError / S;
					}
				}

				// The step goes to the fins when the fin outlet error drove it and to the tubes
				// otherwise; GetConfiguration's flow update adds the tube increment.
				if (TubesTherm.SecondInputType != InputType.OutletTemp)
				{
					FinsTherm.IntVectMassFlowRateIncr = massFlowRateStep;
					TubesTherm.IntVectMassFlowRateIncr = 0;
				}
				else
				{
					TubesTherm.IntVectMassFlowRateIncr = massFlowRateStep;
					FinsTherm.IntVectMassFlowRateIncr = 0;
				}

				// Stored for the next secant slope.
				PreviousTemperatureError = temperatureError;
				PreviousTubesMassFlowForError = TubesTherm.MassFlowRate;
			}
		}

		protected override bool IsBalanceSatisfied()
		{
			// The balance increment is cleared, and this override never sets another value.
			intVectMassFlowRateIncrBalance = 0;
			isBalanceSatisfied = false;
			if (!this.ToBeCheckedForThermDesign)
			{
				// Without a design check, the fin outlet design simply follows the computed
				// outlet.
				FinsTherm.OutletTempDesign = FinsTherm.OutletTempCurrent;
				isBalanceSatisfied = true;
				return true;
			}

			FinsTherm.CapacityTubesDesign = TubesTherm.CapacityDesign;

			// For unheated fins, the outlet humidity at the design outlet temperature is
			// interpolated linearly between the inlet and the current outlet. Example: XIn 0.010,
			// XOutCurrent 0.008, inlet 30, current outlet 20 and design outlet 25 give 0.010 +
			// (-0.002)(-5)/(-10) = 0.009.
			if (ThermodynamicData.IsFinHeated == false)
			{
				/* Comparing the air flow rate computed with the one used in the calculation guarantees the energy balance*/
				var outAirHumidity = FinsTherm.XIn + (FinsTherm.XOutCurrent - FinsTherm.XIn) *
					(FinsTherm.OutletTempDesign - FinsTherm.InletTemp) / (FinsTherm.OutletTempCurrent - FinsTherm.InletTemp);
				// Air enthalpy at that humidity and the design outlet temperature in kelvin, at
				// the work pressure less the fin pressure drop divided by 1000.
				double airHG = CyreLix.Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, FinsTherm.OutletTempDesign + Constants.KELVIN, FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000, outAirHumidity,
					FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
				var airDeltaHG = airHG - FinsTherm.HIn;
				var waterDeltaH = TubesTherm.HOutDesign - TubesTherm.HIn;

				// The tube flow that balances the air enthalpy change against the water enthalpy
				// change; inside this branch the sign factor is always -1.
				var massFlowRate = FinsTherm.DryAirFlowRate * airDeltaHG / waterDeltaH
					* (ThermodynamicData.IsFinHeated ? 1 : -1);

				// A mismatch of more than 1 replaces the tube flow with the balanced value and
				// reports the balance as unmet.
				if (Math.Abs(TubesTherm.MassFlowRate - massFlowRate) > 1)
				{
					TubesTherm.MassFlowRate = massFlowRate;
					return false;
				}
			}

			isBalanceSatisfied = true;
			return true;
		}

		public override SolverResults GetConfiguration(CircuitData heOld, bool throwOnTooSmallHeader = true)
		{
			// Validation outcomes carried by the exceptions thrown for a disallowed or unaccepted
			// given circuitation.
			ICollection<ValidationOutcome> collectedValidations = new List<ValidationOutcome>();
			var innerRadius = (Geometry.TubeOD - 2 * Tube.Thickness) / 1000 / 2;

			ComputeThermodynamicInputs(heOld.Zeller);

			// Only StartRow is used, which equals the exchanger's row count.
			var circuitsCombinations = GetAllowableCircuitsCombinations(StartRow).ToList();
			if (isCircuitsGiven)
			{
				circuitsCombinations = circuitsCombinations.Where(v => v.TotalCircuitsCount == CircuitsCount).ToList();

				// A given circuit count with no allowable combination fails at once; this throw
				// sits outside the per-combination try, so it is not converted.
				if (circuitsCombinations.Count() == 0)
				{
					//Error
					collectedValidations.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCircuitationNotAllowed", ""));
					throw new ThermodynamicException("InvalidCircuit", collectedValidations);
				}
			}

			// Cap multiplier on MassFlowRateMax during the search: 1.6, or 1 when the flow range
			// already comes from tube velocities.
			double TubeVelocityRatio = 1.6;

			if (TubesTherm.FlowRateBasedOnVelocity) TubeVelocityRatio = 1;

			// NOTE : TREX Mono in rating only loops over circuits count, not over header design
			for (int i = 0; i < circuitsCombinations.Count; i++)
			{
				var circuitsCombination = circuitsCombinations[i];
				try
				{
					CircuitsCount = circuitsCombination.TotalCircuitsCount;

					FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;

					// Secant state is reset so each combination's first step uses the default.
					PreviousTemperatureError = 0;
					PreviousTubesMassFlowForError = 0;
					accepted = false;

					heOld.Zeller = NeedsHighEffCircuit;
					heOld.SetGeometryForCircuitation(Geometry, RowsCount, TubesCount, CircuitsCount, NeedsHighEffCircuit);

					// iterate circuit to find one convenient with this header design
					if (CircuitLogic.CalcTubesInCircuits(heOld))
					{
						//CircuitLogic.CalcTubesInCircuits resets heOld.Zeller to false if TubesCircuitsType1 <= 0
						//so set it again to NeedsHighEffCircuit here
						heOld.Zeller = NeedsHighEffCircuit;
						heOld.SetGeometryForCircuitation(Geometry, RowsCount, TubesCount, CircuitsCount, NeedsHighEffCircuit);

						// The second CalcTubesInCircuits run, after Zeller is restored, decides
						// whether the combination is usable.
						if (!CircuitLogic.CalcTubesInCircuits(heOld))
							continue;

						if (!GetCircuit(heOld, out var circuit, NeedsHighEffCircuit))
							continue;

						// Unless the flow is given, the search starts from the optimal-velocity
						// flow, 10% lower when fins are not heated.
						if (!EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
							TubesTherm.MassFlowRate = tubesMassFlowRateStart * (ThermodynamicData.IsFinHeated ? 1 : 0.9);

						// The starting inlet temperature is the one bound that
						// SetMinMaxIntVectMassFlowRateOrTemp set for this direction.
						if (TubesTherm.FirstInputType == InputType.OutletTemp)
						{
							if (ThermodynamicData.IsFinHeated)
							{
								TubesTherm.InletTemp = InletTempMin;
							}
							else
							{
								TubesTherm.InletTemp = InletTempMax;
							}
						}

						// we compute flow rate increment according to this circuitation. If ok, output these variables
						CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);
						accepted = AcceptSolution();
						if (accepted) break;

						// Pressure drop over the limit at the start skips this combination; with
						// given circuits this test always passes.
						if (!IsPressureDropSatisfied())
							continue;

						// Outlet temperature with a given flow leaves nothing to iterate, so the
						// search ends on the first result, accepted or not.
						if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType) && TubesTherm.FirstInputType == InputType.OutletTemp)
							break;

						ComputeIntVectFlowRateIncrement();

						accepted = false;
						int iterationsCount = 0;

						// Continues while under the flow cap with pressure drop allowed, or while
						// the inlet is not above InletTempMax; more than 1000 rounds throws.
						while (!accepted &&
							((MassFlowRateMax * TubeVelocityRatio > TubesTherm.MassFlowRate && IsPressureDropSatisfied())
							 || TubesTherm.InletTemp <= InletTempMax))
						{
							if (iterationsCount > 1000)
								throw new SolutionNotFoundException("TooManyEngineIterations");

							FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;

							// Outlet-temperature inputs move the inlet by the signed larger
							// increment, which is zero because ComputeIntVectFlowRateIncrement
							// already shifted the inlet. Other inputs add only the tube-side
							// increment to the flow.
							if (TubesTherm.FirstInputType == InputType.OutletTemp)
								TubesTherm.InletTemp += Math.Sign(FinsTherm.IntVectMassFlowRateIncr) *
									Math.Max(Math.Abs(FinsTherm.IntVectMassFlowRateIncr), Math.Abs(TubesTherm.IntVectMassFlowRateIncr));
							else
								TubesTherm.MassFlowRate += TubesTherm.IntVectMassFlowRateIncr;

							CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);
							accepted = AcceptSolution();

							if (!accepted)
								ComputeIntVectFlowRateIncrement();

							iterationsCount++;
						}

						if (accepted)
							break;

						// Given circuits have no alternative, so an unaccepted result is an error;
						// the catch below turns it into SolutionNotFoundException with the same
						// message.
						if (isCircuitsGiven)
						{
							collectedValidations.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "VelocityTooHigh", ""));
							throw new ThermodynamicException("ThermoHeadersVelocityTooHigh", collectedValidations);
						}
					}
				}
				catch (Exception e)
				{
					// Cancellation always propagates.
					if (e is OperationCanceledException) throw; // cascade stop computation
					// A ThermodynamicException is converted when circuits are given or on the last
					// combination. InvalidOperationException always rethrows, and other exceptions
					// rethrow under the same condition and are otherwise skipped.
					if (e is ThermodynamicException
						&& (isCircuitsGiven || (i == circuitsCombinations.Count - 1)))
						throw new SolutionNotFoundException(e.Message, new SortedSet<ValidationOutcome>());

					if (e is System.InvalidOperationException)
						throw;

					if (isCircuitsGiven || (i == circuitsCombinations.Count - 1))
						throw;
				}
			}

			// Outputs come from the last evaluated state whether or not any combination was
			// accepted.
			ComputeThermodynamicOutputs();

			return GetThermalData();
		}
	}
}
