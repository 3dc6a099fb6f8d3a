/*
 * Searches the rows and circuit layouts of a single coil for one that delivers a required
 * capacity, then reports its thermal data. GetConfiguration walks rows from StartRow to EndRow
 * and, in each row, every allowable circuit combination in order. For each one it builds the
 * circuit, runs CallFortranCalculation and tests AcceptSolution. If the tube-side target is
 * missed, it repeatedly shifts the tube mass flow rate or inlet temperature by the step from
 * ComputeIntVectFlowRateIncrement and recalculates. The other overrides set the bounds, targets
 * and tests that this loop reads, and they share the inherited FinsTherm, TubesTherm, flow and
 * temperature bounds and the previous-error fields that the secant step uses.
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
	/// Solver MonoCoil class to determine rows and circuitation in Capacity pattern
	/// </summary>
	public class TREXMonoCapacitySolver : MonocoilSolver
    {

		/// <summary>
		/// Passes everything to the base solver; startRow and endRow bound the row search in
		/// GetConfiguration.
		/// </summary>
		public TREXMonoCapacitySolver(CancellationToken token, int numFiniteVolumes, int startRow, int endRow, int equivalentHesCount, HeatExchanger he) : base(token, numFiniteVolumes, startRow, endRow,
			equivalentHesCount, he)
        {

		}

		protected override void SetExtVectorOutletTempGuess()
		{
			// Reset first, so a design value left from an earlier setup does not survive when the
			// volume temperature condition is not the outlet.
			FinsTherm.OutletTempDesign = 0;

			if (FinsTherm.VolumTempCondition == VolumTemperatureCondition.Outlet)
			{
				FinsTherm.OutletTempCurrent = FinsTherm.InletTemp;
				FinsTherm.OutletTempDesign = FinsTherm.InletTemp;
			}
		}

		protected override void SetMinMaxIntVectMassFlowRateOrTemp()
		{
			// Cleared here and set again only in the velocity branch; GetConfiguration reads it to
			// choose a flow cap ratio of 1 instead of 1.6.
			TubesTherm.FlowRateBasedOnVelocity = false;

			if (TubesTherm.FirstInputType == InputType.OutletTemp)
			{
				// Min and max take the same value, so the inlet temperature range collapses to the
				// single temperature that GetIntVectInletTempForCapacity returns for this
				// capacity.
				RequiredCapacityMin = RequiredCapacityMax = FinsTherm.CapacityDesign * 1000 * 3600; // Watts

				var tfinInBat = GetIntVectInletTempForCapacity(RequiredCapacityMin);

				InletTempMin = tfinInBat;
				InletTempMax = tfinInBat;
			}
			else if (TubesTherm.SecondInputType == InputType.OutletTemp)
			{
				// The flow that carries the design capacity across the design enthalpy drop, with
				// min and max then fixed to it. Math.Abs makes it positive for heating and cooling
				// alike. Example: CapacityDesign 10 and HIn - HOutDesign = -20 give
				// |10*1000/-20*3600| = 1,800,000.
				TubesTherm.MassFlowRate = Math.Abs(FinsTherm.CapacityDesign * 1000 / (TubesTherm.HIn - TubesTherm.HOutDesign) * 3600);
				MassFlowRateMax = MassFlowRateMin = TubesTherm.MassFlowRate;
			}
			else
			{
				// With no tube outlet target, the flow range comes from the allowed tube
				// velocities.
				TubesTherm.FlowRateBasedOnVelocity = true;
				// Inner diameter halved after dividing by 1000; OD 10 and thickness 0.5 give (10 -
				// 1)/1000/2 = 0.0045.
				var innerRadius = (Geometry.TubeOD - 2 * Tube.Thickness) / 1000 / 2;

				// Circuits times the inner cross-section times density times velocity gives mass
				// per second, and 3600 turns it into mass per hour.
				MassFlowRateMax = CircuitsCount * Math.PI * innerRadius * innerRadius *
					TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600; // Mass flow [kg/h]

				MassFlowRateMin = CircuitsCount * Math.PI * innerRadius * innerRadius *
					TubesTherm.MonophaseLiquidDensity * TubeVelocityMin * 3600; // Mass flow [kg/h]
			}
		}

		protected override bool IsExtVectorSatisfied(double capacityCurrent, double outTempCurrent)
		{
			// The absolute value makes the sign of the computed capacity irrelevant, and a
			// shortfall of up to 0.001 below the design still passes.
			return Math.Abs(capacityCurrent) >= FinsTherm.CapacityDesign - 0.001;
		}

		protected override bool IsIntVectorSatisfied()
		{
			if (TubesTherm.FirstInputType == InputType.OutletTemp && EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
			{
				return true; // let the int vector satisfied since we loop on ext vec stuff
			}

			// The allowed side depends on direction: with heated fins the tube outlet may exceed
			// its design by at most 0.001, otherwise it may fall below it by at most 0.001.
			if (ThermodynamicData.IsFinHeated)
			{
				if (TubesTherm.OutletTempCurrent > TubesTherm.OutletTempDesign + 0.001)
					return false;
			}
			else
			{
				if (TubesTherm.OutletTempCurrent < TubesTherm.OutletTempDesign - 0.001)
					return false;
			}

			return true;
		}

		protected override bool IsPressureDropSatisfied()
		{
			return TubesTherm.PressureDrop <= TubesTherm.MaxPressureDrop;
		}

		protected override void ComputeIntVectFlowRateIncrement()
		{
			// Both increments start at zero, so a branch that sets only one never leaves a stale
			// value in the other.
			FinsTherm.IntVectMassFlowRateIncr = 0;
			TubesTherm.IntVectMassFlowRateIncr = 0;

			if (TubesTherm.FirstInputType == InputType.OutletTemp)
			{
				if (!isExtVectSatisfied)
				{
					// Liquid heat capacity at the tube inlet temperature in kelvin, at the inlet
					// pressure times 100 less the allowed pressure drop; it is computed only while
					// capacity is unmet.
					double currCp = CyreLix.Thermodynamics.GetFluidCpL(TubesTherm.Fluid.Id,
						TubesTherm.InletTemp + Constants.KELVIN,
						TubesTherm.PressureAtFluidInlet * 100 - TubesTherm.MaxPressureDrop,
						TubesTherm.GetMixtureFractionByMass(), TubesTherm.GetMixturePercentageByVolume());
					// The step is the capacity shortfall divided by the per-second mass flow times
					// cp. Example: a shortfall of 2, MassFlowRate 3600 and cp 4 give 2*1000/(1*4)
					// = 500.
					FinsTherm.IntVectMassFlowRateIncr = (FinsTherm.CapacityDesign - FinsTherm.CapacityCurrent) * 1000 /
																						(TubesTherm.MassFlowRate / 3600 * currCp);
				}
				// Returning here keeps the tube-side increment at zero.
				return;
			}

			double intVectFlowRateIncr;
			if (ThermodynamicData.IsFinHeated)
			{
				// Fin-heated case: the capacity shortfall, scaled by 1000 and 3600 as in the
				// capacity bounds, divided by the design enthalpy drop gives the fin-side flow
				// step.
				intVectFlowRateIncr = (Math.Abs(FinsTherm.CapacityDesign) - FinsTherm.CapacityCurrent) * 1000 * 3600;
				FinsTherm.IntVectMassFlowRateIncr = intVectFlowRateIncr / (TubesTherm.HIn - TubesTherm.HOutDesign);

				if (TubesTherm.SecondInputType == InputType.OutletTemp || TubesTherm.FirstInputType == InputType.OutletTemp)
				{
					// With a tube outlet target, the tube step is the current flow scaled by the
					// outlet enthalpy error relative to the design enthalpy drop. When the second
					// input is not a flow rate, GetConfiguration abandons the row if this step and
					// the fin step differ in sign.
					intVectFlowRateIncr = TubesTherm.MassFlowRate * (TubesTherm.HOutDesign - TubesTherm.HOutCurrent);
					TubesTherm.IntVectMassFlowRateIncr = intVectFlowRateIncr / (TubesTherm.HIn - TubesTherm.HOutDesign);
				}
				else
					TubesTherm.IntVectMassFlowRateIncr = 0;
			}
			else
			{
				// Not fin heated: a secant step on the fin outlet temperature error, falling back
				// to half the flow range while PreviousTemperatureError is 0, which
				// GetConfiguration sets for each combination.
				var massFlowRateStep = (MassFlowRateMax - MassFlowRateMin) / 2;

				var temperatureError = FinsTherm.OutletTempCurrent - FinsTherm.OutletTempDesign;

				if (PreviousTemperatureError != 0
					&& PreviousTubesMassFlowForError != TubesTherm.MassFlowRate)
				{
					Debug.Assert(Math.Abs(PreviousTubesMassFlowForError - TubesTherm.MassFlowRate) > Utils.FlowRatePrecision, "Both mass flow rates are equal");
					// Slope of the error against mass flow between the previous run and this one.
					// Example: an error of 4 at 1000, then 2 at 1500, gives S = (4-2)/(1000-1500)
					// = -0.004 and a step of -2/-0.004 = 500.
					double S = (PreviousTemperatureError - temperatureError) /
						(PreviousTubesMassFlowForError - TubesTherm.MassFlowRate);
					Debug.Assert(!double.IsInfinity(S));

					// The secant step replaces the half-range default only when its size is below
					// 10^4; log10(500) is about 2.7, so 500 is used, while 20000 would not be.
					if (Math.Log10(Math.Abs(-temperatureError / S)) < 4)
					{
						massFlowRateStep = -temperatureError / S;
					}
				}

				FinsTherm.IntVectMassFlowRateIncr = massFlowRateStep;
				TubesTherm.IntVectMassFlowRateIncr = 0;
				// Stored so the next call can form the secant slope.
				PreviousTemperatureError = temperatureError;
				PreviousTubesMassFlowForError = TubesTherm.MassFlowRate;
			}
		}

		protected override bool IsBalanceSatisfied()
		{
			// This override never sets a balance increment, and both of its paths return true.
			intVectMassFlowRateIncrBalance = 0;
			isBalanceSatisfied = false;
			if (!this.ToBeCheckedForThermDesign)
			{
				isBalanceSatisfied = true;
				return true;
			}

			// When the design must be checked, the fins take the tube design capacity. The fin
			// outlet design temperature comes from the design enthalpy and humidity, converted
			// from kelvin.
			FinsTherm.CapacityTubesDesign = TubesTherm.CapacityDesign;
			FinsTherm.OutletTempDesign = CyreLix.Thermodynamics.GetGasTofhPX(FinsTherm.Fluid.Id,
				ThermodynamicData.HOutDesign, 0, ThermodynamicData.XOutDesign,
					FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O) - Constants.KELVIN;

			isBalanceSatisfied = true;
			return true;
		}

		public override SolverResults GetConfiguration(CircuitData heOld, bool throwOnTooSmallHeader = true)
		{
			ComputeThermodynamicInputs(heOld.Zeller);

			var innerRadius = (Geometry.TubeOD - 2 * Tube.Thickness) / 1000 / 2;


			// Cap multiplier on MassFlowRateMax during the search: 1.6 normally, or 1 when the
			// flow range already comes from tube velocities.
			double TubeVelocityRatio = 1.6;

			if (TubesTherm.FlowRateBasedOnVelocity) TubeVelocityRatio = 1;

			bool solutionFound = false;

			for (int currRow = StartRow; currRow <= EndRow; currRow++)
			{
				// Each row gets a fresh list of allowable circuit combinations, tried in order
				// until one is accepted.
				var circuitsCombinations = GetAllowableCircuitsCombinations(currRow).ToList();

				// Reset for each row; once it reaches 3, the rest of the row's combinations are
				// skipped.
				circuitsValidator = 0;

				for (int i = 0; i < circuitsCombinations.Count; i++)
				{

					var circuitsCombination = circuitsCombinations[i];
					try
					{
						RowsCount = currRow;
						CircuitsCount = circuitsCombination.TotalCircuitsCount;

						FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;

						// Secant state is reset so the first increment for each combination uses
						// the default step.
						PreviousTemperatureError = 0;
						PreviousTubesMassFlowForError = 0;
						accepted = false;

						if (circuitsValidator >= 3)
						{
							break;
						}

						heOld.Zeller = NeedsHighEffCircuit;
						heOld.SetGeometryForCircuitation(Geometry, RowsCount, TubesCount, CircuitsCount, NeedsHighEffCircuit);

						if (CircuitLogic.CalcTubesInCircuits(heOld))
						{
							// A different resulting circuit count, or fewer type-1 tubes than half
							// the rows (integer division, so 5 rows need 2), skips the rest of
							// this row rather than just this combination.
							if (heOld.CircuitsNumber != CircuitsCount)
								break;

							if (heOld.TubesCircuitsType1 < RowsCount / 2)
								break;

							int[] circuit;

							// A failed circuit build skips only this combination.
							if (!GetCircuit(heOld, out circuit, NeedsHighEffCircuit))
								continue;

							if (TubesTherm.SecondInputType == InputType.OutletTemp) // need to compute flow rate according to velocity
							{
								var massFlowRateMin = CircuitsCount * Math.PI * innerRadius * innerRadius *
									TubesTherm.MonophaseLiquidDensity * TubeVelocityMin * 3600; // Mass flow [kg/h]

								// The starting flow is the larger of the flow needed for the
								// design capacity and the flow at minimum tube velocity.
								var massFlowRateDesign = FinsTherm.CapacityDesign * 1000 / Math.Abs((TubesTherm.HIn - TubesTherm.HOutDesign)) * 3600;

								MassFlowRateMin = Math.Max(massFlowRateDesign, massFlowRateMin);// compute min flow rate
								TubesTherm.MassFlowRate = MassFlowRateMin;
							}

							if (TubesTherm.FirstInputType == InputType.OutletTemp)
							{
								TubesTherm.InletTemp = InletTempMin;
							}

							CallFortranCalculation(circuit, RowsCount, CircuitsCount, (throwOnTooSmallHeader));
							// First evaluation at the starting point; an accepted result ends both
							// loops.
							accepted = AcceptSolution();
							if (accepted)
							{
								solutionFound = true;
								break;
							}

							// If pressure drop is already over the limit at the starting point,
							// the combination is dropped without iterating.
							if (!IsPressureDropSatisfied())
								continue;

							// With both outlet temperature and flow rate given there is nothing to
							// iterate, so the capacity test alone decides.
							if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType) && TubesTherm.FirstInputType == InputType.OutletTemp)
							{
								// nothing to do, tries with the next circuit configuration
								if (!IsExtVectorSatisfied(FinsTherm.CapacityCurrent, FinsTherm.OutletTempCurrent))
									continue;

								solutionFound = true;
								break;
							}

							// A combination that meets the tube target but is not accepted falls
							// through to the next combination.
							if (!IsIntVectorSatisfied())
							{
								ComputeIntVectFlowRateIncrement();

								if (!EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
								{
									// Probes the top of the flow range: the lower of the capped
									// MassFlowRateMax and the flow at maximum velocity. If
									// capacity still falls short there, more flow cannot help.
									TubesTherm.MassFlowRate = Math.Min(MassFlowRateMax * TubeVelocityRatio, CircuitsCount * Math.PI * innerRadius * innerRadius *
										 TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600); // Mass flow [kg/h]

									var variablesAtMax = CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);

									if (!IsExtVectorSatisfied(variablesAtMax[0], variablesAtMax[2]))
									{
										var massFlowRateMax = CircuitsCount * Math.PI * innerRadius * innerRadius *
														TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600; // Mass flow [kg/h]

										// When the velocity limit is at least the cap, the cap
										// bounded the probe and the row is abandoned; otherwise
										// the velocity bound it and another circuitation may still
										// fit.
										if (massFlowRateMax >= MassFlowRateMax * TubeVelocityRatio)
										{
											break; // it is impossible to satisfy design request
										}
										continue; // tries with another circuitation
									}

									// After a successful probe, temperature inputs restart from
									// the minimum flow, 10% lower when fins are not heated.
									if (EnumsHelper.IsTemperature(TubesTherm.SecondInputType))
										TubesTherm.MassFlowRate = MassFlowRateMin * (ThermodynamicData.IsFinHeated ? 1 : 0.9);
								}

								accepted = false;
								var isRowAbandoned = false;
								int iterationsCount = 0;

								// Iterates while the flow stays under the cap with pressure drop
								// allowed, or while the inlet temperature is not above
								// InletTempMax; more than 1000 rounds throws.
								while (!accepted &&
									((MassFlowRateMax * TubeVelocityRatio > TubesTherm.MassFlowRate && IsPressureDropSatisfied())
									 || TubesTherm.InletTemp <= InletTempMax))
								{
									if (iterationsCount > 1000)
										throw new SolutionNotFoundException("TooManyEngineIterations");

									FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;

									// The step has the larger magnitude of the two increments and
									// the fin increment's sign; fin -3 and tube 5 give -5, and a
									// fin increment of 0 gives no step.
									var largestIncrement = Math.Sign(FinsTherm.IntVectMassFlowRateIncr) *
										Math.Max(Math.Abs(FinsTherm.IntVectMassFlowRateIncr), Math.Abs(TubesTherm.IntVectMassFlowRateIncr));

									if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
									{
										if (isIntVectSatisfied && isExtVectSatisfied)
											TubesTherm.InletTemp += intVectMassFlowRateIncrBalance;
										else
											TubesTherm.InletTemp += largestIncrement;
									}
									else if (ThermodynamicData.IsFinHeated)
									{
										// Fin-heated flow changes need both steps to agree in sign
										// or one of them to be zero. Opposite signs end the row,
										// keeping a solution only if both targets were already
										// met.
										if (FinsTherm.IntVectMassFlowRateIncr * TubesTherm.IntVectMassFlowRateIncr >= 0)
											TubesTherm.MassFlowRate += largestIncrement;
										else
										{
											// increments point in opposite directions: stop searching on this row
											solutionFound = isExtVectSatisfied && isIntVectSatisfied;
											isRowAbandoned = true;
											break;
										}
									}
									else if (isIntVectSatisfied && isExtVectSatisfied)
										TubesTherm.MassFlowRate += intVectMassFlowRateIncrBalance;
									else
										TubesTherm.MassFlowRate += largestIncrement;

									CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);
									accepted = AcceptSolution();

									// Iteration stops as soon as pressure drop or the tube target
									// fails, or as soon as a balance step is pending while
									// capacity is unmet.
									if (!isPresDropSatisfied || !isIntVectSatisfied || (intVectMassFlowRateIncrBalance != 0 && !isExtVectSatisfied))
										break;

									// A new step is computed only for a further round; an accepted
									// run keeps its state for the outputs.
									if (!accepted)
										ComputeIntVectFlowRateIncrement();

									iterationsCount++;
								}

								if (accepted)
									solutionFound = true;

								if (solutionFound || isRowAbandoned)
									break;
							}
						}
					}
					catch (Exception e)
					{
						// Cancellation always propagates.
						if (e is OperationCanceledException) throw; // cascade stop computation

						// A ThermodynamicException becomes SolutionNotFoundException only on the
						// last combination of the last row; any other failure is swallowed and the
						// search moves on.
						if (e is ThermodynamicException
							&& currRow == EndRow && i == circuitsCombinations.Count - 1)
							throw new SolutionNotFoundException(e.Message, new SortedSet<ValidationOutcome>());
					}
				}

				if (solutionFound)
					break;
			}

			// Outputs come from the last evaluated state whether or not a solution was found.
			ComputeThermodynamicOutputs();

			return GetThermalData();
		}
    }
}
