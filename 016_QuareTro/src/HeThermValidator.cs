/*
 * Checks one heat exchanger's input data and writes every finding into a shared list of outcomes,
 * each an Error or a Warning under a message key. It first runs the base class checks. It then
 * checks operating limits, the calculation goal, fluid temperatures and pressures for each
 * exchanger group, air humidity, mixture concentration, the reversible working point and the test
 * method. A last block runs only for finished calculations and checks PED categories, frame,
 * velocities and headers. The result is false if the base check failed or if the collection holds
 * any Error, including errors that were already in it before the call.
 */
using AlvaNix;
using CyreLix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
	public sealed class HeThermValidator : BaseHeatExchangerValidator
	{
		/// <summary>
		/// Created on the first read of Instance and reused for every later read; the private
		/// constructor keeps other code from making more instances.
		/// </summary>
		private static HeThermValidator instance;

		public static HeThermValidator Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new HeThermValidator();
				}
				return instance;
			}
		}

		private HeThermValidator()
		{
		}

		public override bool Validate(HeatExchanger he, ICollection<ValidationOutcome> outcomes, Func<string> heIdentifierGetter)
		{
			// The base result is kept here and combined at the end. Every check below still runs
			// when it is false, so the caller gets all findings in one pass.
			bool isValid = base.Validate(he, outcomes, heIdentifierGetter);
			// Read once for most messages. Later sections call heIdentifierGetter again, so the
			// getter may run several times in one validation.
			string id = heIdentifierGetter?.Invoke();
			var tubesThermodynamic = he.ThermodynamicData.TubesSide;
			var finsThermodynamic = he.ThermodynamicData.FinsSide;
			// The three out flags mark design limits that could not be found. Each one turns its
			// check below into an Error, whatever the operating value is.
			double minDesignOpTemp, maxDesignOpTemp, maxDesignOpPressure;
			bool minOpTempUnknown, maxOpTempUnknown, maxOpPressureUnknown;
			(minDesignOpTemp, maxDesignOpTemp, maxDesignOpPressure) = 
				he.GetDesignOperatingConditions(out minOpTempUnknown, out maxOpTempUnknown, out maxOpPressureUnknown, false);

			#region NormsData

			// Two-level limit on minimum temperature. With a design minimum of -20, a MinTemp of
			// -15 gives a Warning. A MinTemp of -5 is more than 10 above it and gives an Error.
			if (minOpTempUnknown || he.OperatingConditions.MinTemp > minDesignOpTemp + 10)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "MinTempOutOfRange", id));
			}
			else if (he.OperatingConditions.MinTemp > minDesignOpTemp)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "MinTempOutOfRange", id));
			}
			// Mirror of the minimum check. MaxTemp may be up to 10 below the design maximum before
			// the Warning becomes an Error.
			if (maxOpTempUnknown || he.OperatingConditions.MaxTemp < maxDesignOpTemp - 10)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "MaxTempOutOfRange", id));
			}
			else if (he.OperatingConditions.MaxTemp < maxDesignOpTemp)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "MaxTempOutOfRange", id));
			}
			// Pressure has no warning band: any maximum pressure below the design value is an
			// Error.
			if (maxOpPressureUnknown || he.OperatingConditions.MaxPressure < maxDesignOpPressure)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "MaxPressOutOfRange", id));
			}
			#endregion

			#region el. 07a - DatiTermFluidiSec

			// What must already be known depends on the goal. Capacity needs a positive design
			// capacity, Rating needs rows and circuits, and Temperature needs nothing here.
			switch (finsThermodynamic.CalcGoal)
			{
				case HeCalculationGoal.Capacity:
					if (finsThermodynamic.CapacityDesign <= 0)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCapacityZero", id));
					}
					break;
				case HeCalculationGoal.Temperature:
					break;
				case HeCalculationGoal.Rating:
					if (he.RowsCount <= 0)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRowsZero", id));
					}
					if (he.CircuitsCount <= 0)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCircuitsZero", id));
					}
					break;
				default:
					break;
			}

			#endregion

			#region el. 07k - Tubi

			// Separate from the Rating check, so a manual count of zero under Rating adds
			// ValidationCircuitsZero twice.
			if (he.IsManualCircuitsCount)
			{
				if (he.CircuitsCount == 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCircuitsZero", id));
				}
			}

			#endregion

			#region el. 07f - DatiTermFluidiInt

			if (he.Type.Group == HeatExchangerGroup.ColdProduction)
			{
				#region el. 07f, 2

				// The first tube input must be a fluid temperature for this group. Flow rate and
				// evaporating or condensing inputs are rejected.
				switch (tubesThermodynamic.FirstInputType)
				{
					case InputType.InletTemp:
					case InputType.OutletTemp:
						if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature)
						{
							// Flags air whose design outlet goes past the fluid temperature.
							// Example: air 25 to 15 with FirstInput 7 passes, because 15 is not
							// below 7. With FirstInput 18 it is an Error, because 15 < 18.
							if (finsThermodynamic.InletTemp >= finsThermodynamic.OutletTempDesign && finsThermodynamic.OutletTempDesign < tubesThermodynamic.FirstInput ||
								finsThermodynamic.InletTemp <= finsThermodynamic.OutletTempDesign && finsThermodynamic.OutletTempDesign > tubesThermodynamic.FirstInput)
							{
								outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
							}
						}
						else if (tubesThermodynamic.FirstInputType == InputType.InletTemp && 
							he.ThermodynamicData.FinsSide.CapacityDesign > 0 && 
							he.ThermodynamicData.FinsSide.DryAirFlowRate > 0 && 
							finsThermodynamic.CalcGoal == HeCalculationGoal.Capacity)
						{
							// Runs only when the fins are heated or the inlet relative humidity is
							// zero within 1e-4.
							if (he.ThermodynamicData.IsFinHeated || Utils.AreSimilar(he.ThermodynamicData.FinsSide.RHIn, 0, 1e-4))
							{
								bool finHeated = he.ThermodynamicData.IsFinHeated;
								// scelta assurda di mantenere le unità di misura del precedente validator
								var outletEnthalpy = he.ThermodynamicData.FinsSide.HIn + (finHeated ? 1 : -1) * he.ThermodynamicData.FinsSide.CapacityDesign * 1e3 / (he.ThermodynamicData.FinsSide.DryAirFlowRate / 3.6e3);
								// Turns that outlet enthalpy back into an air temperature at the
								// inlet humidity ratio and work pressure. The fluid must exist in
								// ExternalFluids for this lookup to succeed.
								double T1 = ExternalFluids.Get(he.ThermodynamicData.FinsSide.Fluid.Id).
									GetStateFromEnthalpyHumRatio(outletEnthalpy, he.ThermodynamicData.FinsSide.XIn, he.ThermodynamicData.FinsSide.WorkPressure).Temperature;
								// Error if the capacity would push the air past the fluid's first
								// input temperature: above it when heating, below it when cooling.
								if (finHeated && T1 > tubesThermodynamic.FirstInput || !finHeated && T1 < tubesThermodynamic.FirstInput)
								{
									outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCapacityTooHigh", id));
								}
							}
						}
						// Applies to both InletTemp and OutletTemp first inputs. A value equal to
						// the freezing point also fails.
						if (tubesThermodynamic.FirstInput <= tubesThermodynamic.FluidFreezingPoint)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTempBelowFreezPoint", id));
						}
						break;
					case InputType.FlowRate:
					case InputType.FlowRateParent:
					case InputType.EvapCondTemp:
					case InputType.EvapCondPress:
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidFirstInputType", id));
						break;
					default:
						break;
				}
				switch (tubesThermodynamic.SecondInputType)
				{
					case InputType.FlowRate:
					case InputType.FlowRateParent:
						// A zero or negative flow rate can't be used, whether it is given directly
						// or taken from the parent.
						if (tubesThermodynamic.SecondInput <= 0)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationIntFluidFlowRateZero", id));
						}
						break;
					case InputType.OutletTemp:
						if (tubesThermodynamic.SecondInput <= tubesThermodynamic.FluidFreezingPoint)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTempBelowFreezPoint", id));
						}
						// The two fluid temperatures must differ by more than 3. For example, 7
						// and 12 pass, while 7 and 9 fail.
						if (Math.Abs(tubesThermodynamic.FirstInput - tubesThermodynamic.SecondInput) <= 3)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTubesTempTooClose", id));
						}
						// Falling fluid temperatures (first > second) need air entering below the
						// smaller one. Rising temperatures need air entering above the larger one.
						// Example: 45/40 with air at 35 passes, but with air at 42 it fails.
						if (tubesThermodynamic.FirstInput > tubesThermodynamic.SecondInput && finsThermodynamic.InletTemp >= Math.Min(tubesThermodynamic.FirstInput, tubesThermodynamic.SecondInput) ||
							tubesThermodynamic.FirstInput < tubesThermodynamic.SecondInput && finsThermodynamic.InletTemp <= Math.Max(tubesThermodynamic.FirstInput, tubesThermodynamic.SecondInput))
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
						}
						// Under the Temperature goal, air must move the opposite way to the fluid
						// and its design outlet must stay within the fluid's range. For a falling
						// fluid the air must warm and end no higher than the larger fluid
						// temperature; for a rising fluid it is the reverse.
						if (he.ThermodynamicData.FinsSide.CalcGoal == HeCalculationGoal.Temperature &&
							(tubesThermodynamic.FirstInput >= tubesThermodynamic.SecondInput &&
								(finsThermodynamic.InletTemp >= finsThermodynamic.OutletTempDesign ||
								finsThermodynamic.OutletTempDesign > Math.Max(tubesThermodynamic.FirstInput, tubesThermodynamic.SecondInput)) ||
							tubesThermodynamic.FirstInput <= tubesThermodynamic.SecondInput &&
								(finsThermodynamic.InletTemp <= finsThermodynamic.OutletTempDesign ||
								finsThermodynamic.OutletTempDesign < Math.Min(tubesThermodynamic.FirstInput, tubesThermodynamic.SecondInput))))
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
						}
						break;
					case InputType.InletTemp:
					case InputType.EvapCondTemp:
					case InputType.EvapCondPress:
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidSecondInputType", id));
						break;
					default:
						break;
				}
				// Here unequal inlet and outlet counts are an Error. The BareCondenser branch
				// reports the same key only as a Warning.
				if (he.OutletsCount != he.InletsCount)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InOutletCountNotConsistent", id));
				}

				// A user-defined tube fluid needs all four properties. Any property equal to zero
				// within 1e-12 counts as missing.
				if (he.ThermodynamicData.TubesSide.Fluid.Id == InternalVectorCode.UserDefFluid && (
						Utils.AreSimilar(he.ThermodynamicData.TubesSide.UserDefinedFluidProperties.Density, 0, 1e-12) ||
						Utils.AreSimilar(he.ThermodynamicData.TubesSide.UserDefinedFluidProperties.ThermalConductivity, 0, 1e-12) ||
						Utils.AreSimilar(he.ThermodynamicData.TubesSide.UserDefinedFluidProperties.SpecificHeat, 0, 1e-12) ||
						Utils.AreSimilar(he.ThermodynamicData.TubesSide.UserDefinedFluidProperties.DynamicViscosity, 0, 1e-12)
						))
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "UserDefFluidPropMissing", id));
				}
				#endregion
			}
			else if (he.Type.Group == HeatExchangerGroup.ChillerEvaporator)
			{
				#region el. 07f, 4

				// The chiller evaporator accepts only evaporating or condensing inputs as its
				// first tube input.
				switch (tubesThermodynamic.FirstInputType)
				{
					case InputType.InletTemp:
					case InputType.OutletTemp:
					case InputType.FlowRate:
					case InputType.FlowRateParent:
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidFirstInputType", id));
						break;
					default:
						break;
				}
				if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature)
				{
					// An evaporator must cool the air, so the design outlet must be strictly below
					// the inlet.
					if (finsThermodynamic.InletTemp <= finsThermodynamic.OutletTempDesign)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
					}
				}
				double evapTemp = tubesThermodynamic.EvaporatingTemperature;
				double condTemp = tubesThermodynamic.CondensingTemperature;
				// With pressure inputs, both temperatures come from saturation curves, with the
				// pressures multiplied by 1e5 first. The explicit cast throws InvalidCastException
				// if the fluid is not a BiphaseInternalFluid.
				if (tubesThermodynamic.FirstInputType == InputType.EvapCondPress)
				{
					evapTemp = ((BiphaseInternalFluid)InternalFluids.Get(tubesThermodynamic.Fluid.Id)).GetVaporSatTemperature(tubesThermodynamic.EvaporatingPressure * 1e5);
					condTemp = ((BiphaseInternalFluid)InternalFluids.Get(tubesThermodynamic.Fluid.Id)).GetLiquidSatTemperature(tubesThermodynamic.CondensingPressure * 1e5);
				}

				// Evaporating temperature plus superheating must stay at least 3 below the air
				// inlet. Example: evap 5, superheat 5 and air 12 give 10 > 9, which is an Error.
				if (evapTemp + tubesThermodynamic.Superheating > finsThermodynamic.InletTemp - 3)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapTempPress", id));
				}
				if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature && evapTemp >= finsThermodynamic.OutletTempDesign)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapTempPress", id));
				}
				if (condTemp <= evapTemp)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapCondTempPress", id));
				}
				// Both saturation temperatures are checked against the fluid's MinTemperature and
				// MaxTemperature; each bound can add its own outcome.
				if (condTemp < InternalFluids.Get(tubesThermodynamic.Fluid.Id).MinTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CondTempPressOutOfRange", id));
				}
				if (condTemp > InternalFluids.Get(tubesThermodynamic.Fluid.Id).MaxTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CondTempPressOutOfRange", id));
				}
				if (evapTemp < InternalFluids.Get(tubesThermodynamic.Fluid.Id).MinTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "EvapTempPressOutOfRange", id));
				}
				if (evapTemp > InternalFluids.Get(tubesThermodynamic.Fluid.Id).MaxTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "EvapTempPressOutOfRange", id));
				}
				// This pressure check covers only pressure inputs. The temperature form of the
				// same rule is the condTemp <= evapTemp check above.
				if (tubesThermodynamic.FirstInputType == InputType.EvapCondPress && tubesThermodynamic.CondensingPressure <= tubesThermodynamic.EvaporatingPressure)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapCondTempPress", id));
				}
				#endregion
			}
			else if (he.Type.Group == HeatExchangerGroup.BareCondenser)
			{
				#region el. 07f, 3

				switch (tubesThermodynamic.FirstInputType)
				{
					case InputType.InletTemp:
					case InputType.OutletTemp:
					case InputType.FlowRate:
					case InputType.FlowRateParent:
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidFirstInputType", id));
						break;
					default:
						break;
				}

				double condTemp = tubesThermodynamic.CondensingTemperature;
				if (tubesThermodynamic.FirstInputType == InputType.EvapCondPress)
				{
					// The condensing pressure is multiplied by 1e5 and converted through the
					// liquid saturation curve, the same way as in the evaporator branch.
					condTemp = ((BiphaseInternalFluid)InternalFluids.Get(tubesThermodynamic.Fluid.Id)).GetLiquidSatTemperature(tubesThermodynamic.CondensingPressure * 1e5);
				}
				if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature && finsThermodynamic.InletTemp >= finsThermodynamic.OutletTempDesign)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
				}
				// The condensing temperature minus subcooling must stay at least 3 above the air
				// inlet. Example: cond 45, subcooling 5 and air 35 give 40 >= 38, which passes.
				if (condTemp - tubesThermodynamic.Subcooling < finsThermodynamic.InletTemp + 3)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidCondTempPress", id));
				}
				if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature && condTemp <= finsThermodynamic.OutletTempDesign)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidCondTempPress", id));
				}
				if (condTemp < InternalFluids.Get(tubesThermodynamic.Fluid.Id).MinTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CondTempPressOutOfRange", id));
				}
				if (condTemp > InternalFluids.Get(tubesThermodynamic.Fluid.Id).MaxTemperature)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CondTempPressOutOfRange", id));
				}
				if (he.OutletsCount != he.InletsCount)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "InOutletCountNotConsistent", id));
				}
				#endregion
			}
			else if (he.Type.Group == HeatExchangerGroup.HeatPump)
			{
				#region el. 07f, 1

				// A zero inlet count skips this check; any other count must equal the outlet
				// count.
				if (he.InletsCount != 0 && he.InletsCount != he.OutletsCount)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InOutletCountNotConsistent", id));
				}
				#endregion
			}
			#endregion

			#region el. 08 - A. Condizioni aria, fase II
			if (finsThermodynamic.DryAirFlowRate <= 0)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirFlowRateZero", id));
			}
			#endregion

			#region el. 09 - B. Condizioni liquido, fase II
			// Only non-Rating ColdProduction coils need a positive allowed pressure drop.
			if (finsThermodynamic.CalcGoal != HeCalculationGoal.Rating && 
				he.Type.Group == HeatExchangerGroup.ColdProduction && tubesThermodynamic.MaxPressureDrop <= 0)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationIntFluidPressureDropZero", id));
			}
			#endregion

			// Heat pumps check these values in their own section below, where the reversible
			// working point is also tested.
			if (he.Type.Group == HeatExchangerGroup.ChillerEvaporator ||
				he.Type.Group == HeatExchangerGroup.BareCondenser)
			{
				if (tubesThermodynamic.Subcooling < 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidSubcooling", id));
				}
				if (tubesThermodynamic.Superheating < 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidSuperheating", id));
				}
			}

			#region el. 08 - E. Condizioni ricircolo aria, fase II

			#region aria in ingresso
			// Only a Warning. The wider of the inlet and design outlet must stay within -100 to
			// 200.
			if (Math.Max(finsThermodynamic.InletTemp, finsThermodynamic.OutletTempDesign) > 200 ||
				Math.Min(finsThermodynamic.InletTemp, finsThermodynamic.OutletTempDesign) < -100)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationAirTempOutOfRange", id));
			}
			// The relative humidity limit stays at 1.0 below an inlet of 87. From 87 up it comes
			// from an exponential in the inlet temperature plus Constants.KELVIN.
			var maxRh = 1.0;
			if (finsThermodynamic.InletTemp >= 87)
			{
				maxRh = 1.9055766E+4 * Math.Pow(9.732E-1, finsThermodynamic.InletTemp + Constants.KELVIN);
			}
			// wMax and Pv are computed for every humidity type, although each is used only by one
			// case below. wMax is scaled by Constants.ONE_THOUSAND before it is compared with the
			// humidity ratio.
			var wMax = Thermodynamics.GetGasXofTPr(finsThermodynamic.Fluid.Id,
				finsThermodynamic.InletTemp + Constants.KELVIN, finsThermodynamic.WorkPressure, maxRh) * Constants.ONE_THOUSAND;
			double Pv = Thermodynamics.GetGasXofTPr(finsThermodynamic.Fluid.Id,
				finsThermodynamic.InletTemp + Constants.KELVIN, finsThermodynamic.WorkPressure, 1E-2);
			switch (finsThermodynamic.InletHumidityType)
			{
				case HumidityInputType.RelHumidity:
					// maxRh is a fraction, so it is multiplied by 1E2 to match the input. The
					// tolerance is 1E-2.
					if (!Utils.IsBetween(finsThermodynamic.InletHumidity, 0, maxRh * 1E2, 1E-2))
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRelHumidityOutOfRange", id));
					}
					break;
				case HumidityInputType.HumidityRatio:
					if (!Utils.IsBetween(finsThermodynamic.InletHumidity, 0, wMax, 1E-1))
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAbsHumidityOutOfRange", id));
					}
					break;
				case HumidityInputType.DewPointTemp:
					// The dew point must lie between the value derived from Pv and the dry-bulb
					// inlet temperature.
					var minDewPoint = Thermodynamics.GetGasTdp(finsThermodynamic.Fluid.Id, finsThermodynamic.WorkPressure, Pv) - Constants.KELVIN;
					if (!Utils.IsBetween(finsThermodynamic.InletHumidity, minDewPoint, finsThermodynamic.InletTemp, 1E-2))
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationDewPointOutOfRange", id));
					}
					break;
				case HumidityInputType.WetBulbTemp:
					// The lower bound is the wet bulb at the inlet temperature with 1 as the
					// second argument; the upper bound is the inlet temperature. A humidity type
					// not listed here adds nothing.
					var minWetBulbPoint = ThermoUtilities.GetWetBulbTemperature(finsThermodynamic.InletTemp, 1);
					if (!Utils.IsBetween(finsThermodynamic.InletHumidity, minWetBulbPoint, finsThermodynamic.InletTemp, 1E-2))
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationWetBulbOutOfRange", id));
					}
					break;
			}
			#endregion

			#region fluido
			if (tubesThermodynamic.Fluid.MixingType != MixingType.Pure)
			{
				// isGlycol only picks the message key; the limits below are the same for glycol
				// and other mixtures.
				bool isGlycol = tubesThermodynamic.Fluid.IdGlycolForCalculations != (int)InternalVectorCode.NONE;
				// Checks run in order and only the first match reports. A zero is a Warning.
				// Ethylene glycol must be within 0..60, and any other mixture within 0..95.
				// Example: 70 is an Error for ethylene glycol but passes for another mixture.
				if (tubesThermodynamic.MixtureConcentration == 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, 
						isGlycol ? "ValidationGlycolPercZero" : "ValidationMixturePercZero", id));
				}
				else if (!Utils.IsBetween(tubesThermodynamic.MixtureConcentration, 0, 60) && tubesThermodynamic.Fluid.Id == InternalVectorCode.ETHYLENE_GLYCOL)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error,
						isGlycol ? "ValidationGlycolPercOutOfRange" : "ValidationMixturePercOutOfRange", id));
				}
				else if (!Utils.IsBetween(tubesThermodynamic.MixtureConcentration, 0, 95))
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error,
						isGlycol ? "ValidationGlycolPercOutOfRange" : "ValidationMixturePercOutOfRange", id));
				}
			}
			#endregion

			#region el. 08 E,1 - He Reversibile
			if (he.Type.Group == HeatExchangerGroup.HeatPump)
			{
				// The reversible working point holds the heat pump's second operating mode; its
				// goal is checked on its own, apart from the fins-side goal.
				var wp = he.ReversibleWorkingPoint;
				switch (wp.CalcGoal)
				{
					case HeCalculationGoal.Capacity:
						if (wp.Capacity <= 0)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationCapacityZero", id));
						}
						break;
					case HeCalculationGoal.Temperature:
						// In this mode the air must be heated, so the inlet must be strictly below
						// the outlet air temperature.
						if (wp.InletTemperature >= wp.OutletAirTemp)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperaturesConsistent", id));
						}
						break;
					case HeCalculationGoal.Rating:
						break;
				}
				if (!Utils.IsBetween(he.ReversibleWorkingPoint.InletRelHumidity, 0, 100))
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRelHumidityOutOfRange", id));
				}
				// The same first-input rule as the other two-phase groups, since the heat pump
				// group has none in the earlier section.
				switch (tubesThermodynamic.FirstInputType)
				{
					case InputType.InletTemp:
					case InputType.OutletTemp:
					case InputType.FlowRate:
					case InputType.FlowRateParent:
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidFirstInputType", id));
						break;
					default:
						break;
				}
				// The evaporating side is checked against the fins-side air. The condensing side
				// is checked against the reversible point's air, and the condensing temperature
				// must exceed the evaporating one.
				if (tubesThermodynamic.FirstInputType == InputType.EvapCondTemp)
				{
					if (tubesThermodynamic.EvaporatingTemperature >= finsThermodynamic.InletTemp)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapTempPress", id));
					}
					if (finsThermodynamic.CalcGoal == HeCalculationGoal.Temperature && tubesThermodynamic.EvaporatingTemperature >= finsThermodynamic.OutletTempDesign)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapTempPress", id));
					}
					if (wp.LiquidCondTemp <= wp.InletTemperature)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidCondTempPress", id));
					}
					if (wp.CalcGoal == HeCalculationGoal.Temperature && wp.LiquidCondTemp <= wp.OutletAirTemp)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidCondTempPress", id));
					}
					if (wp.LiquidCondTemp <= tubesThermodynamic.EvaporatingTemperature)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapCondTempPress", id));
					}
				}
				else if (tubesThermodynamic.FirstInputType == InputType.EvapCondPress)
				{
					if (wp.LiquidCondPress <= tubesThermodynamic.EvaporatingPressure)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidEvapCondTempPress", id));
					}
				}
				// A negative value on either the tube side or the reversible point is enough, and
				// each key is added at most once.
				if (tubesThermodynamic.Subcooling < 0 || wp.LiquidSubcooling < 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidSubcooling", id));
				}
				if (tubesThermodynamic.Superheating < 0 || wp.LiquidSuperheating < 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidSuperheating", id));
				}
			}
			#endregion

			#endregion

			#region el. 09 - Test

			if (he.OperatingConditions.TestingMethod == TestingMethod.AirPressure || he.OperatingConditions.TestingMethod == TestingMethod.Helium)
			{
				// Once the calculation is complete, overall dimensions replace finned ones for
				// each axis that the dimensioning type covers. Otherwise the finned sizes are
				// used.
				bool isCalculated = he.CalculationStatus == CalculationStatus.Completed;
				double width = isCalculated && 
					(he.DimensioningType == DimensioningType.OverallLengthHeight || he.DimensioningType == DimensioningType.OverallLengthOnly) ?
						he.OverallLength : he.FinnedLength;
				double height = isCalculated && 
					(he.DimensioningType == DimensioningType.OverallLengthHeight || he.DimensioningType == DimensioningType.OverallHeightOnly) ?
						he.OverallHeight : he.FinnedHeight;
				double depth = isCalculated && he.DimensioningType != DimensioningType.None ? 
					he.OverallDepth : he.FinnedDepth;
				int maxDimension;
				// A failed immersion-tank fit gives one Warning. A fit that still reports a
				// positive maxDimension gives another Warning carrying that value.
				if (!OperatingConditionsRules.CanUseImmersionTankTest(width, height, depth, out maxDimension))
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ImmersionTestSizeExceededWarning", heIdentifierGetter?.Invoke()));
				}
				else if (maxDimension > 0)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ImmersionTestSizeWarning", heIdentifierGetter?.Invoke(), maxDimension));
				}
			}
			else if (he.OperatingConditions.TestingMethod == TestingMethod.HydraulicPressure)
			{
				// Only the two-phase groups get this Warning for a hydraulic test.
				if (he.Type.Group == HeatExchangerGroup.BareCondenser || 
					he.Type.Group == HeatExchangerGroup.ChillerEvaporator ||
					he.Type.Group == HeatExchangerGroup.HeatPump)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "HydraulicTestOnExpCond", heIdentifierGetter?.Invoke()));
				}
			}
			#endregion

			#region el. 10 - Capacity e temperature tolerances
			// Both tolerances are symmetric. The capacity limit is ±0.15 and the temperature limit
			// ±1.5, and the bounds are passed with the message.
			if (Math.Abs(finsThermodynamic.CapacityTolerance) > 15E-2)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "CapacityToleranceOutOfRange", heIdentifierGetter?.Invoke(), -15E-2, 15E-2));
			}
			if (Math.Abs(finsThermodynamic.TemperatureTolerance) > 1.5)
			{
				outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "TemperatureToleranceOutOfRange", heIdentifierGetter?.Invoke(), -1.5, 1.5));
			}
			#endregion

			#region el. 11 - FineScambiatore
			// Every check from here on needs calculated results, so nothing below runs until the
			// status is Completed.
			if (he.CalculationStatus == CalculationStatus.Completed)
			{

				if (he.ThermodynamicData.TubesSide.Fluid.Id == InternalVectorCode.UserDefFluid)
				{
					// A user-defined fluid with any PED category set gets a Warning on top of the
					// category comparison below.
					if (he.NormsData.PedClassification.Category != PedCategory.Undefined)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "PedIsCalculatedManually", heIdentifierGetter?.Invoke()));
					}
				}
				// Enum values are compared by their order. Above Category2 on either side, a
				// mismatch is an Error; otherwise a mismatch is only a Warning.
				if (he.NormsData.PedClassification.Category > PedCategory.Category2 ||
					he.NormsData.PedCategory > PedCategory.Category2)
				{
					if (he.NormsData.PedCategory != he.NormsData.PedClassification.Category)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationPEDNotCorresponding", heIdentifierGetter?.Invoke()));
					}
				}
				else if (he.NormsData.PedCategory != he.NormsData.PedClassification.Category)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationPEDNotCorresponding", heIdentifierGetter?.Invoke()));
				}

				// The minimum thicknesses depend on tube material, weight, finned length and rows,
				// but they are enforced only when thickness is automatic.
				var (minShoulders, minPlates) = he.FrameData.GetMinimumFrameThickness(
					he.TubesData.Tube.Material.Type, he.Weight, he.FinnedLength, he.RowsCount);
				if (he.FrameData.IsFrameAutoThickness)
				{
					if (he.FrameData.Plates.Thickness < minPlates || 
						he.FrameData.Shoulders.Thickness < minShoulders)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "FrameThicknessTooSmallAuto", heIdentifierGetter?.Invoke()));
					}
				}
				if (!he.CircuitData.Circuit.IsStandardCircuit)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "NonStandardCircuitWarning", heIdentifierGetter?.Invoke()));
				}

				if (he.Type.Group == HeatExchangerGroup.ColdProduction)
				{
					if (he.ThermodynamicData.TubesSide.InletInternalFlowType == InternalFlowType.Laminar ||
						he.ThermodynamicData.TubesSide.AverageInternalFlowType == InternalFlowType.Laminar ||
						he.ThermodynamicData.TubesSide.OutletInternalFlowType == InternalFlowType.Laminar)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "InternalLaminarFlow", heIdentifierGetter?.Invoke()));
					}

					(double liquidMaxTubeVelocity, double vaporMaxTubeVelocity) maxTubeVelocities;
					// Skipped when the type code has no entry in the table or the fluid is
					// user-defined. CuFin tubes take the tuple's first limit and all other groups
					// the second, and both are compared with the liquid velocity.
					if (TubeRules.MAX_VELOCITY_TUBE_MONOCOIL.TryGetValue(he.Type.Code, out maxTubeVelocities) &&
						he.ThermodynamicData.TubesSide.Fluid.Id != InternalVectorCode.UserDefFluid)
					{
						double maxTubesLiquidVelocity = he.TubesData.Tube.MaterialGroup == MaterialGroupType.CuFin
							? maxTubeVelocities.liquidMaxTubeVelocity
							: maxTubeVelocities.vaporMaxTubeVelocity;
						if (he.ThermodynamicData.TubesSide.TubesLiquidVelocity > maxTubesLiquidVelocity)
						{
							outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "VelocityTooHigh", heIdentifierGetter?.Invoke()));
						}
					}
				}

				// The limit of 8 gas circuits is also passed as the message argument.
				if (he.GasCircuitsCount > 0 && he.GasCircuitsCount > 8)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "TooManyGasCircuits", heIdentifierGetter?.Invoke(),
						8));
				}

				if (he.Type.IsReversibleCoil)
				{
					// The reversible point's vapour velocity is checked against the fluid's
					// condensing limit, and that limit is attached to the Warning.
					if (he.ReversibleWorkingPoint.TubesVaporVelocity > he.ThermodynamicData.TubesSide.Fluid.MaxTubeVaporVelocityCond)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "CondLiquidVelocityOutOfRange",
							heIdentifierGetter?.Invoke(), he.ThermodynamicData.TubesSide.Fluid.MaxTubeVaporVelocityCond));
					}
					// Warns when the tube fluid's evaporation drop differs from the exchanger's
					// InternalFluids entry for the same id by more than 1e-2.
					if (!Utils.AreSimilar(he.ThermodynamicData.TubesSide.Fluid.MaxTemperatureDropEvap,
						he.InternalFluids[he.ThermodynamicData.TubesSide.Fluid.Id].MaxTemperatureDropEvap,
						1e-2))
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "EvapTemperatureDropOutOfRange",
							heIdentifierGetter?.Invoke()));
					}
				}
				if (he.Type.Group == HeatExchangerGroup.BareCondenser)
				{
					if (he.ThermodynamicData.TubesSide.TubesVaporVelocity > he.ThermodynamicData.TubesSide.Fluid.MaxTubeVaporVelocityCond)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "CondLiquidVelocityOutOfRange",
							heIdentifierGetter?.Invoke(), he.ThermodynamicData.TubesSide.Fluid.MaxTubeVaporVelocityCond));
					}
				}

				// Every header's norm must reach at least the exchanger's classified PED category.
				if (he.HeadersData.Any(v => v.Norm.PedCategory < he.NormsData.PedClassification.Category))
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "HeaderPedCategoryOutOfRange", heIdentifierGetter?.Invoke()));
				}
				// With vertical pipe orientations, circuits may hold only one tube and rows may
				// not exceed the fed-line limit times the inlets. Example: 2 fed lines and 2
				// inlets allow 4 rows, so 5 rows are an Error.
				int maxFedLines = HeaderRules.GetMaximumFedLines(he.TubesData.Tube.MaterialGroup,
					he.Type.Code == HeatExchangerCode.TAA, he.WorkingPosition.HasOppositeHeaders);
				if (he.WorkingPosition.HeadersOrientation == WpHeadersOrientation.PipesDown ||
					he.WorkingPosition.HeadersOrientation == WpHeadersOrientation.PipesUp)
				{
					if (he.TubesPerCircuitCount > 1 || he.RowsCount > maxFedLines * he.InletsCount)
					{
						outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "InvalidWorkingPosition", heIdentifierGetter?.Invoke()));
					}
				}



				// The face velocity must stay between 1.0 and 3.5 when the fins are heated, or 3.0
				// otherwise; both bounds go with the Warning.
				double maxFaceVelocity = he.ThermodynamicData.IsFinHeated ? 
					3.5 : 
					3.0;
				double faceVelocity = he.ThermodynamicData.FinsSide.GetFaceActualVelocity(he.FinnedLength, he.FinnedHeight);
				if (faceVelocity < 1.0 || faceVelocity > maxFaceVelocity)
				{
					outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "FaceAirVelocityOutOfRange", heIdentifierGetter?.Invoke(),
						1.0, maxFaceVelocity));
				}
			}
			#endregion

			// Only Errors make the result false; Warnings never do. Because All scans the whole
			// collection, outcomes added by the caller before this call count as well.
			if (isValid)
			{
				return outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
			}
			else
			{
				return false;
			}
		}
	}
}
