/*
 * Searches row counts and circuit combinations for a coil configuration that meets a temperature
 * target, filling in the fin-side (gas) and tube-side (liquid) checks, capacity bounds and step
 * rules that the MonocoilSolver base calls. GetConfiguration walks row counts from StartRow to
 * EndRow and, within each, the allowable circuit combinations. For each candidate it lays out the
 * circuit on the supplied CircuitData and runs CallFortranCalculation. It then iterates either the
 * tube mass flow rate or the tube inlet temperature, using the increments that
 * ComputeIntVectFlowRateIncrement writes into FinsTherm and TubesTherm, until AcceptSolution
 * accepts or a check rejects the candidate. Heated and cooled fins branch on
 * ThermodynamicData.IsFinHeated throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMCommon.Algorithms;
using DBMDAO.Structures;
using AlvaNix;
using CyreLix;
using Renneren;

namespace QuareTro
{
    /// <summary>
    /// Declares no fields of its own; every property and flag it reads or writes (FinsTherm,
    /// TubesTherm, bounds, satisfaction flags, secant history) belongs to MonocoilSolver.
    /// </summary>
    public class TREXMonoTemperatureSolver : MonocoilSolver
    {
        public TREXMonoTemperatureSolver(System.Threading.CancellationToken token, int numFiniteVolumes, int startRow,
            int endRow, int equivalentHesCount, HeatExchanger he) : base(token, numFiniteVolumes, startRow, endRow,
            equivalentHesCount, he)
        {
        }
        /// <summary>
        /// Sets the fin outlet guess to the design outlet temperature and zeroes both the design
        /// capacity and the sensible design capacity.
        /// </summary>
        protected override void SetExtVectorOutletTempGuess()
        {
            FinsTherm.OutletTempCurrent = FinsTherm.OutletTempDesign;
            FinsTherm.CapacityDesign = FinsTherm.CapacitySensibleDesign = 0;
        }

        /// <summary>
        /// Derives the range of fin-side required capacity and turns it into either a tube
        /// inlet-temperature range or a tube mass-flow range. GetConfiguration later uses these
        /// bounds to seed and limit its iteration.
        /// </summary>
        protected override void SetMinMaxIntVectMassFlowRateOrTemp()
        {
            var fInAbs = FinsTherm.OutletTempDesign + Constants.KELVIN; // gas temperature, out, in K
            var fIn = FinsTherm.OutletTempDesign; // gas temperature in °C
            var tIn = FinsTherm.InletTemp + Constants.KELVIN; // gas temperature, in, in K
            TubesTherm.FlowRateBasedOnVelocity = false;
            if (ThermodynamicData.IsFinHeated)
            {
                // Heated fins have a single target outlet enthalpy, taken at the design outlet
                // temperature with XoutMax, so the minimum and maximum capacities coincide.
                HOutMax = HOutMin = Thermodynamics.GetGasProp(ExtVectPropertyId.Enthalpy, FinsTherm.Fluid.Id, fInAbs, double.NaN, FinsTherm.XoutMax);
                RequiredCapacityMin = RequiredCapacityMax = FinsTherm.DryAirFlowRate * (HOutMax - FinsTherm.HIn);
                // This branch chooses by whether the second input is a flow rate, whereas the
                // cooled branch below chooses by FirstInputType == OutletTemp.
                if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
                {
                    // One inlet temperature serves as both bounds because the two capacities are
                    // equal.
                    InletTempMin = GetIntVectInletTempForCapacity(RequiredCapacityMin);
                    InletTempMax = InletTempMin;
                }
                else
                {
                    // Example: capacity 20000 with tube HIn 90000 and HOutDesign 50000 gives 20000
                    // / 40000 = 0.5; Math.Abs makes the result independent of which tube enthalpy
                    // is larger.
                    MassFlowRateMax = RequiredCapacityMax / Math.Abs(TubesTherm.HIn - TubesTherm.HOutDesign);
                    MassFlowRateMin = MassFlowRateMax;
                }
            }
            else
            {
                double xOut;
                // A relative humidity within 0.01 of zero counts as dry. XoutMax and xOut both
                // become XIn, so HOutMax equals HOutMin, the HL terms below are multiplied by
                // zero, and the two required capacities come out equal.
                if (Utils.AreSimilar(FinsTherm.RHIn, 0, .01, true, true))
                {
                    xOut = FinsTherm.XoutMax = FinsTherm.XIn; // dry case
                }
                else
                {
                    // Partial vapour pressure is the saturation pressure at the inlet gas
                    // temperature (Kelvin) scaled by RHIn percent, so RHIn 50 halves it. TSatIn is
                    // the temperature that saturates at that pressure and is later used for HLMax.
                    var pSat = ThermoUtilities.GetMoistAirPSat_inKpa(tIn) * FinsTherm.RHIn / 100;
                    FinsTherm.TSatIn = ThermoUtilities.GetMoisAirTsatCelsius(pSat);
                    // In outlet-temperature mode the tube inlet temperature ends up equal to the
                    // tube outlet design temperature, and the humidity, enthalpy and cp calls
                    // below evaluate at that value.
                    if (TubesTherm.FirstInputType == InputType.OutletTemp)
                    {
                        TubesTherm.InletTemp = OperatingCond.MinTemp;
                        TubesTherm.InletTemp = TubesTherm.OutletTempDesign;
                    }

                    var xTSat = Thermodynamics.GetGasXofTPr(FinsTherm.Fluid.Id, TubesTherm.InletTemp + Constants.KELVIN, FinsTherm.WorkPressure, 1, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    var hUnsaturatedAtTSat = Thermodynamics.GetGasProp(ExtVectPropertyId.Enthalpy, FinsTherm.Fluid.Id, TubesTherm.InletTemp + Constants.KELVIN, double.NaN, xTSat);
                    var hFgInTSat = Thermodynamics.GetGasHfg(FinsTherm.Fluid.Id, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    var cpATSat = Thermodynamics.GetGasCp(FinsTherm.Fluid.Id, TubesTherm.InletTemp + Constants.KELVIN, FinsTherm.WorkPressure, 0, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    // Because fIn equals OutletTempDesign, dividing by that temperature and
                    // multiplying back cancels. hGInTSat therefore reduces to the GetGasHG value
                    // at the design outlet, with pressure lowered by PressureDrop/1000, minus
                    // cpATSat times the outlet temperature.
                    var hGInTSat = (Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, FinsTherm.OutletTempDesign + Constants.KELVIN,
                                        FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000d, 1, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2,
                                        FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O)
                                    - cpATSat * FinsTherm.OutletTempDesign - hFgInTSat) / FinsTherm.OutletTempDesign
                                * fIn + hFgInTSat;
                    // ratio weights xTSat against XIn, and the next line mixes them linearly. For
                    // example, ratio 0.25 with xTSat 0.012 and XIn 0.008 gives xOut = 0.003 +
                    // 0.006 = 0.009.
                    var ratio = (FinsTherm.HIn - cpATSat * fIn - FinsTherm.XIn * hGInTSat) / ((xTSat - FinsTherm.XIn) * hGInTSat + FinsTherm.HIn - hUnsaturatedAtTSat);
                    // x for air wetted at T
                    xOut = ratio * xTSat + (1 - ratio) * FinsTherm.XIn;
                    if (FinsTherm.XoutMax < xOut) xOut = FinsTherm.XoutMax; // min of x
                }

                // Both outlet enthalpies use the design outlet temperature and differ only in
                // humidity: XoutMax for HOutMax and xOut for HOutMin.
                HOutMax = Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, fInAbs, double.NaN, FinsTherm.XoutMax,
                    FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2,
                    FinsTherm.Fluid.MolarFractionH2O); // max Hout J/kg
                HOutMin = Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, fInAbs, double.NaN, xOut,
                    FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2,
                    FinsTherm.Fluid.MolarFractionH2O);
                // Liquid enthalpy is taken as cp times the temperature in °C, which is zero at 0
                // °C. HLMin uses the tube inlet temperature and HLMax uses TSatIn; each multiplies
                // the humidity change XIn minus the outlet humidity in the capacities below.
                HLMin = Thermodynamics.GetFluidCpL(InternalVectorCode.MonophaseLiquid, TubesTherm.InletTemp + Constants.KELVIN, 0, 0, double.NaN) *
                    TubesTherm.InletTemp;
                HLMax = Thermodynamics.GetFluidCpL(InternalVectorCode.MonophaseLiquid, FinsTherm.TSatIn + Constants.KELVIN, 0, 0, double.NaN) *
                    FinsTherm.TSatIn;

                // Capacity is positive when the gas loses enthalpy. Min pairs HOutMax with XoutMax
                // and HLMax; Max pairs HOutMin with xOut and HLMin.
                RequiredCapacityMin = FinsTherm.DryAirFlowRate * (FinsTherm.HIn - HOutMax -
                    HLMax * (FinsTherm.XIn - FinsTherm.XoutMax));
                RequiredCapacityMax = FinsTherm.DryAirFlowRate * (FinsTherm.HIn - HOutMin - HLMin * (FinsTherm.XIn - xOut));
                // The bounds are crossed: the larger capacity sets InletTempMin and the smaller
                // sets InletTempMax.
                if (TubesTherm.FirstInputType == InputType.OutletTemp)
                {
                    InletTempMin = GetIntVectInletTempForCapacity(RequiredCapacityMax);
                    InletTempMax = GetIntVectInletTempForCapacity(RequiredCapacityMin);
                }
                else
                {
                    // This is the same division by the tube enthalpy change as in the heated
                    // branch, but here it yields a real range because the two capacities can
                    // differ.
                    MassFlowRateMax = RequiredCapacityMax / Math.Abs(TubesTherm.HIn - TubesTherm.HOutDesign);
                    MassFlowRateMin = RequiredCapacityMin / Math.Abs(TubesTherm.HIn - TubesTherm.HOutDesign);
                }
            }
        }
        /// <summary>
        /// Heated fins pass when the outlet is at most 0.0001 below design, so design 35 with
        /// outlet 34.99995 passes. Cooled fins pass when the outlet, rounded to four decimals, does
        /// not exceed design.
        /// </summary>
        protected override bool IsExtVectorSatisfied(double capacityCurrent, double outTempCurrent)
        {
            if (ThermodynamicData.IsFinHeated)
            {
                if (outTempCurrent < FinsTherm.OutletTempDesign - .0001) //Capacity shall be >= capacityDesign
                {
                    return false;
                }
            }
            else
            {
                if (Math.Round(outTempCurrent, 4) > FinsTherm.OutletTempDesign)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// A flow-rate second input with FirstInputType 0 passes without looking at the tube
        /// outlet. Otherwise, heated fins need the tube outlet no more than 0.001 above design, and
        /// cooled fins need it not below design.
        /// </summary>
        protected override bool IsIntVectorSatisfied()
        {
            if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType) && TubesTherm.FirstInputType == 0)
            {
                return true; //no control of fluid outlet temp
            }

            if (ThermodynamicData.IsFinHeated)
            {
                if (TubesTherm.OutletTempCurrent > TubesTherm.OutletTempDesign + .001)
                {
                    return false;
                }
            }
            else
            {
                if (TubesTherm.OutletTempCurrent < TubesTherm.OutletTempDesign)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// A pressure drop exactly equal to the maximum passes.
        /// </summary>
        protected override bool IsPressureDropSatisfied()
        {
            return TubesTherm.PressureDrop <= TubesTherm.MaxPressureDrop;
        }
        /// <summary>
        /// Writes the step sizes that GetConfiguration's loop applies; both are zeroed first, so a
        /// branch that sets only one leaves the other at 0. In flow-rate mode the loop adds these
        /// values to TubesTherm.InletTemp, so there the mass-flow increment acts as a temperature
        /// step.
        /// </summary>
        protected override void ComputeIntVectFlowRateIncrement()
        {
            FinsTherm.IntVectMassFlowRateIncr = 0;
            TubesTherm.IntVectMassFlowRateIncr = 0;
            if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
            {
                // A step is computed only when the fin side fails. Otherwise both increments stay
                // 0, and unless a balance increment applies, the loop's Math.Sign(0) step leaves
                // InletTemp unchanged.
                if (!isExtVectSatisfied) 
                {
                    // hLOut holds GetFluidCpL's result at the tube inlet temperature, with the
                    // pressure argument PressureAtFluidInlet × 100 minus MaxPressureDrop.
                    var hLOut = Thermodynamics.GetFluidCpL(TubesTherm.Fluid.Id, TubesTherm.InletTemp + Constants.KELVIN,
                        TubesTherm.PressureAtFluidInlet * 100d - TubesTherm.MaxPressureDrop,
                        TubesTherm.GetMixtureFractionByMass(), TubesTherm.GetMixturePercentageByVolume());
                    var hFg = Thermodynamics.GetGasHfg(FinsTherm.Fluid.Id, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2,
                                    FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    var cpAMoyG = Thermodynamics.GetGasCp(FinsTherm.Fluid.Id, TubesTherm.InletTemp + Constants.KELVIN, FinsTherm.WorkPressure, 0,
                        FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    // As in SetMinMaxIntVectMassFlowRateOrTemp, dividing by OutletTempDesign and
                    // multiplying back cancels, leaving the GetGasHG value minus cpAMoyG times the
                    // design outlet temperature.
                    var hGMoy = (Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, FinsTherm.OutletTempDesign + Constants.KELVIN,
                                        FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000d, 1, FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2,
                                        FinsTherm.Fluid.MolarFractionCO2,
                                        FinsTherm.Fluid.MolarFractionH2O) - cpAMoyG * FinsTherm.OutletTempDesign -
                                    hFg) / FinsTherm.OutletTempDesign *
                                FinsTherm.OutletTempDesign + hFg;
                    var hGOut = cpAMoyG * FinsTherm.OutletTempDesign + FinsTherm.XOutCurrent * hGMoy;
                    // hGOut is the gas enthalpy at the design outlet temperature with the current
                    // outlet humidity. The step's sign follows whether HOutCurrent lies below or
                    // above that target.
                    FinsTherm.IntVectMassFlowRateIncr = FinsTherm.DryAirFlowRate / (TubesTherm.MassFlowRate * hLOut) * (hGOut - FinsTherm.HOutCurrent);
                }
            }
            else
            {
                double capaT;
                if (ThermodynamicData.IsFinHeated)
                {
                    // The fin capacity gap divided by the tube enthalpy drop gives the step, with
                    // no Math.Abs here, so the gap's sign sets the direction. For example, dry air
                    // 1000 with an enthalpy gap of 5 gives 5000, and over a drop of 50000 the step
                    // is 0.1.
                    capaT = FinsTherm.DryAirFlowRate * (ThermodynamicData.HOutDesign - FinsTherm.HOutCurrent);
                    FinsTherm.IntVectMassFlowRateIncr = capaT / (TubesTherm.HIn - TubesTherm.HOutDesign);
                    // With an outlet-temperature input the tube side gets its own step from its
                    // outlet enthalpy gap. GetConfiguration steps only while the two increments
                    // share a sign and otherwise ends the row.
                    if (TubesTherm.SecondInputType == InputType.OutletTemp || TubesTherm.FirstInputType == InputType.OutletTemp)
                    {
                        capaT = TubesTherm.MassFlowRate * (TubesTherm.HOutDesign - TubesTherm.HOutCurrent);
                        TubesTherm.IntVectMassFlowRateIncr = capaT / (TubesTherm.HIn - TubesTherm.HOutDesign);
                    }
                    else
                    {
                        TubesTherm.IntVectMassFlowRateIncr = 0;
                    }
                }
                else
                {
                    // Cooled fins use a secant step on the outlet-temperature error. The default
                    // is half the mass-flow range but at least 5, so a range of 4 to 30 gives 13.
                    var x = Math.Max(5, (MassFlowRateMax - MassFlowRateMin) / 2);
                    var deltaT = FinsTherm.OutletTempCurrent - FinsTherm.OutletTempDesign;
                    // The secant needs a nonzero recorded error and a changed mass flow.
                    // GetConfiguration zeroes both history fields for each candidate, so the first
                    // call takes the default step.
                    if (PreviousTemperatureError != 0 && PreviousTubesMassFlowForError != TubesTherm.MassFlowRate)
                    {
                        // Example: an error of 2 at mass flow 100, then 1 at 110, gives slope
                        // (2−1)/(100−110) = −0.1 and step −1/−0.1 = 10, so the next flow is 120.
                        // Steps of 10^4 or more, including the infinite step from a zero slope,
                        // keep the default; a zero error gives step 0.
                        var newtonA = (PreviousTemperatureError - deltaT) / (PreviousTubesMassFlowForError - TubesTherm.MassFlowRate);
                        if (Math.Log10(Math.Abs(-deltaT / newtonA)) < 4)
                        {
                            x = -deltaT / newtonA;
                        }
                    }

                    FinsTherm.IntVectMassFlowRateIncr = x;
                    TubesTherm.IntVectMassFlowRateIncr = 0;
                    // Stored after the step so that the next call can form the secant from this
                    // evaluation.
                    PreviousTemperatureError = deltaT;
                    PreviousTubesMassFlowForError = TubesTherm.MassFlowRate;
                }
            }
        }
        /// <summary>
        /// Clears the balance increment and flag, copies the tube design capacity to the fin side,
        /// and passes at once when ToBeCheckedForThermDesign is false. A nonzero
        /// intVectMassFlowRateIncrBalance left by this method is what GetConfiguration adds when
        /// both sides are satisfied.
        /// </summary>
        protected override bool IsBalanceSatisfied()
        {
            intVectMassFlowRateIncrBalance = 0;
            isBalanceSatisfied = false;
            FinsTherm.CapacityTubesDesign = TubesTherm.CapacityDesign;

            if (!ToBeCheckedForThermDesign)
            {
                isBalanceSatisfied = true;
                return true;
            }

            //From here - balance check
            if (ThermodynamicData.IsFinHeated)
            {
                if (TubesTherm.FirstInputType == InputType.OutletTemp || TubesTherm.SecondInputType == InputType.OutletTemp)
                {
                    if (isExtVectSatisfied && isIntVectSatisfied) return true;
                    return false;
                }
                else
                {
                    // This is the outlet enthalpy implied by the tube design capacity, evaluated
                    // left to right. For example, capacity 10 with dry air flow 3600 adds 10 ×
                    // 1000 / 3600 × 3600 = 10000.
                    var hOut = FinsTherm.HIn + TubesTherm.CapacityDesign * 1000 / FinsTherm.DryAirFlowRate * 3600;
                    // Converts that enthalpy to a temperature at the outlet pressure and inlet
                    // humidity, in °C rounded to 2 decimals. The balance holds when this matches
                    // the design outlet to the hundredth.
                    var t = Math.Round(Thermodynamics.GetGasTofhPX(FinsTherm.Fluid.Id, hOut,
                                FinsTherm.WorkPressure -
                                FinsTherm.PressureDrop / 1000d, FinsTherm.XIn,
                                FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2,
                                FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O) - Constants.KELVIN,
                        2); //°C
                    if (Math.Round(t, 2) == Math.Round(FinsTherm.OutletTempDesign, 2))
                    {
                        isBalanceSatisfied = true;
                        return true;
                    }
                    // Otherwise, the enthalpy gap to HOutDesign divided by the tube enthalpy drop
                    // becomes the balance increment, and the check fails.
                    var capaT = FinsTherm.DryAirFlowRate * (ThermodynamicData.HOutDesign - hOut);
                    intVectMassFlowRateIncrBalance = capaT / (TubesTherm.HIn - TubesTherm.HOutDesign);

                    return false;
                }
            }
            else
            {
                if (!ThermodynamicData.IsFinHeated)
                {
                    // Estimates the humidity at the design outlet temperature by linear
                    // interpolation on temperature between the inlet and the current outlet. For
                    // example, XIn 0.010, XOutCurrent 0.008, inlet 30, current outlet 20 and
                    // design 15 give a factor of (15−30)/(20−30) = 1.5 and a humidity of 0.010 −
                    // 0.002 × 1.5 = 0.007.
                    var outMoy = FinsTherm.XIn + (FinsTherm.XOutCurrent - FinsTherm.XIn) * (FinsTherm.OutletTempDesign - FinsTherm.InletTemp) / (FinsTherm.OutletTempCurrent - FinsTherm.InletTemp);
                    var hGInTSat = Thermodynamics.GetGasHG(FinsTherm.Fluid.Id, FinsTherm.OutletTempDesign + Constants.KELVIN,
                        FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000d, outMoy,
                        FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2,
                        FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O);
                    // This is the tube mass flow that carries the fin enthalpy change to that
                    // outlet state; with fins not heated, the sign factor is −1.
                    var newMassFlow = FinsTherm.DryAirFlowRate * (hGInTSat - FinsTherm.HIn) / (TubesTherm.HOutDesign - TubesTherm.HIn) * (ThermodynamicData.IsFinHeated ? 1 : -1);
                    // A difference of more than 1 is written directly into
                    // TubesTherm.MassFlowRate, not through an increment, and the balance fails;
                    // within 1 the balance holds.
                    if (Math.Abs(TubesTherm.MassFlowRate - newMassFlow) > 1)
                    {
                        TubesTherm.MassFlowRate = newMassFlow;
                        return false;
                    }
                }
            }

            isBalanceSatisfied = true; //thermally OK
            return true;
        }

        public override SolverResults GetConfiguration(CircuitData heOld, bool throwOnTooSmallHeader = true)
        {
            ComputeThermodynamicInputs(heOld.Zeller);
            // Subtracts two wall thicknesses from the OD, divides by 1000 and halves it; the
            // result is the radius in π·r² below. For example, OD 10 and thickness 0.5 give 9 /
            // 1000 / 2 = 0.0045.
            var tubeId = (Geometry.TubeOD - 2 * Tube.Thickness) / 1000 / 2;
            List<CircuitCombination> tentativeCircuitsCombinations;
            // Both branches give 1.6, and only FlowRateBasedOnVelocity changes it, to 1.
            // minVelocity scales MassFlowRateMax to form the upper mass-flow bound of the search.
            var minVelocity =
                ThermodynamicData.IsFinHeated
                    ? 1.6
                    : 1.6; //for fin heated - same as 7-8-10 but shall be similar as in 9
            if (TubesTherm.FlowRateBasedOnVelocity)
            {
                minVelocity = 1;
            }

            var stopSearch = false;
            
            // Row counts are tried in increasing order; the first row that gives an accepted
            // candidate or sets stopSearch ends the search.
            for (var rowsCount = StartRow; rowsCount <= EndRow; rowsCount++)
            {
                tentativeCircuitsCombinations = GetAllowableCircuitsCombinations(rowsCount).ToList();
                // Reset for each row; once it reaches 3, the rest of that row's combinations are
                // skipped.
                circuitsValidator = 0;
                for (var i = 0; i < tentativeCircuitsCombinations.Count; i++)
                {
                    var circuitsCombination = tentativeCircuitsCombinations[i];
                    try
                    {
                        RowsCount = rowsCount;
                        CircuitsCount = circuitsCombination.TotalCircuitsCount;

                        // Each combination starts with fresh convergence, secant history and
                        // acceptance state, so its first step does not depend on the previous
                        // candidate.
                        FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;
                        PreviousTemperatureError = 0; // previous error for linear regression (is 0 if not initializedd)
                        PreviousTubesMassFlowForError = 0; // the corresponding previous tube mass flow rate (to differentiate)
                        accepted = false;

                        if (circuitsValidator >= 3) //trap to early exit the loop
                        {
                            break;
                        }
                        
                        //Estimate circuits count closest to 5K
                        heOld.Zeller = NeedsHighEffCircuit;
                        // The tube layout is computed on heOld; when no layout is found, only this
                        // combination is skipped.
                        heOld.SetGeometryForCircuitation(Geometry, RowsCount, TubesCount, CircuitsCount, NeedsHighEffCircuit);
                        var isSolutionFound = CircuitLogic.CalcTubesInCircuits(heOld);

                        if (!isSolutionFound)
                        {
                            continue;
                        }

                        // A circuit count other than the one requested, or type-1 circuits with
                        // fewer tubes than half the rows, ends the whole row rather than just this
                        // combination.
                        if (heOld.CircuitsNumber != CircuitsCount)
                        {
                            break;
                        }

                        if (heOld.TubesCircuitsType1 < RowsCount / 2) //number of tubes in circuit too small
                        {
                            break;
                        }

                        if (!GetCircuit(heOld, out var circuit, NeedsHighEffCircuit)) //circuit not possible 
                        {
                            continue;
                        }

                        //generate ThermoData for start, depending if it is capacity driven (mass flow first guess) or temp driven (temp first guess)
                        if (!EnumsHelper.IsFlowRate(TubesTherm.SecondInputType))
                        {
                            // Mass-flow mode starts at MassFlowRateMin, scaled by 0.9 when fins
                            // are not heated, so a minimum of 50 gives 45.
                            TubesTherm.MassFlowRate = MassFlowRateMin *
                                                      (ThermodynamicData.IsFinHeated
                                                          ? 1
                                                          : .90); //For air heated, we start as low as possible, for water heated, with the min bc
                        }
                        else
                        {
                            //start with min temp or mflowrate for FirstInput Type, no need to test the boundaries as they are already tested before.
                            if (TubesTherm.FirstInputType == InputType.OutletTemp)
                            {
                                // Temperature mode starts from the lowest allowed inlet
                                // temperature.
                                TubesTherm.InletTemp = InletTempMin;
                            }
                        }

                        // First evaluation at the starting guess; if it is accepted, the
                        // combination loop ends, and the check after it ends the row loop too.
                        CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);
                        accepted = AcceptSolution();

                        if (accepted)
                        {
                            break;
                        }

                        if (!IsPressureDropSatisfied())
                        {
                            continue; //Solution immediately rejected
                        }

                        // With both flows fixed there is nothing to iterate. The fin check alone
                        // decides, and a pass sets stopSearch so the row loop also ends, even
                        // though accepted stays false.
                        if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType) &&
                            TubesTherm.FirstInputType == 0) //fin flow fixed, tube flow based
                        {
                            if (!IsExtVectorSatisfied(FinsTherm.CapacityCurrent, FinsTherm.OutletTempCurrent))
                            {
                                continue; //capacity first or temp tube check fails
                            }

                            stopSearch = true;
                            break; //accept solution and exit loop
                        }
                        else
                        {
                            // Otherwise, the tube outlet must pass before any stepping, and
                            // ComputeIntVectFlowRateIncrement primes the increments for the first
                            // loop pass.
                            if (!IsIntVectorSatisfied())
                            {
                                continue; //outside temp check fails
                            }

                            ComputeIntVectFlowRateIncrement();

                            double[] recTubesValue;
                            //inlet&outlet temperature are imposed && inlet&outlet massflow rate changes.
                            if (TubesTherm.FirstInputType != InputType.OutletTemp)
                            {
                                //Estimate Mass Flow range
                                TubesTherm.MassFlowRate =
                                    Math.Min(MassFlowRateMax * minVelocity,
                                        CircuitsCount * Math.PI * Math.Pow(tubeId, 2) *
                                        TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600);

                                //Compute for limit case
                                recTubesValue = CallFortranCalculation(circuit, RowsCount, CircuitsCount,
                                    throwOnTooSmallHeader);

                                // Mass-flow mode first probes the upper end: the smaller of
                                // MassFlowRateMax × minVelocity and the flow at TubeVelocityMax
                                // (circuits × π r² × density × velocity × 3600). recTubesValue[0]
                                // and [2] are checked as capacity and outlet temperature.
                                if (!IsExtVectorSatisfied(recTubesValue[0], recTubesValue[2]))
                                {

                                    //Velocity constraint passed! So move to next case
                                    if (CircuitsCount * Math.PI * Math.Pow(tubeId, 2) * TubesTherm.MonophaseLiquidDensity * TubeVelocityMax * 3600 >= MassFlowRateMax * minVelocity)
                                    {
                                        //We already passed the case with temp
                                        break; //OK, we can accept none can't work.
                                    }

                                    // If the velocity limit set the probe's flow, this candidate
                                    // could not reach the bound, so the next combination is tried.
                                    // If the bound itself was probed and failed, the row ends.
                                    continue;
                                }
                                else
                                {
                                    // When the probe passes and the second input is a temperature,
                                    // the flow returns to the starting guess, so the loop works
                                    // upward from there.
                                    if (EnumsHelper.IsTemperature(TubesTherm.SecondInputType))
                                    {
                                        //Reset to the most severe case.
                                        TubesTherm.MassFlowRate = MassFlowRateMin *
                                                                  (ThermodynamicData.IsFinHeated
                                                                      ? 1
                                                                      : .90); //For air heated, we start as low as possible, for water heated, with the min bc
                                    }
                                }
                            }

                            accepted = false;
                            var loopCount = 0;
                            var leaveRow = false;
                            
                            // Because && binds tighter than ||, the loop runs while nothing is
                            // accepted and either the mass flow is below the bound with the
                            // pressure drop satisfied, or the inlet temperature has not passed
                            // InletTempMax.
                            while (!accepted &&
                                   (MassFlowRateMax * minVelocity > TubesTherm.MassFlowRate &&
                                    IsPressureDropSatisfied() || TubesTherm.InletTemp <= InletTempMax))
                            {
                                // The throw happens inside the try, so the catch below handles it
                                // like any other failure of this candidate.
                                if (loopCount > 1000)
                                {
                                    throw new SolutionNotFoundException("TooManyEngineIterations");
                                }

                                FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;
                                // In temperature mode, the inlet temperature moves by the balance
                                // increment when both sides already pass. Otherwise it moves by
                                // the larger increment magnitude with the fin increment's sign;
                                // Math.Sign(0) makes that step 0.
                                if (EnumsHelper.IsFlowRate(TubesTherm.SecondInputType)) //Similar to the other ELTERIA
                                {
                                    if (isIntVectSatisfied && isExtVectSatisfied) //balance found
                                    {
                                        TubesTherm.InletTemp += intVectMassFlowRateIncrBalance; //adjust temperature
                                    }
                                    else
                                    {
                                        TubesTherm.InletTemp +=
                                            Math.Sign(FinsTherm.IntVectMassFlowRateIncr) *
                                            Math.Max(Math.Abs(FinsTherm.IntVectMassFlowRateIncr), Math.Abs(TubesTherm.IntVectMassFlowRateIncr));
                                    }
                                }
                                else
                                {
                                    if (ThermodynamicData.IsFinHeated) //Air Heated
                                    {
                                        // With heated fins the mass flow steps only while the two
                                        // increments agree in sign, where a zero counts as
                                        // agreeing. Opposite signs end the row, and stopSearch
                                        // records whether both sides passed at that point.
                                        if (FinsTherm.IntVectMassFlowRateIncr * TubesTherm.IntVectMassFlowRateIncr >= 0)
                                        {
                                            TubesTherm.MassFlowRate +=
                                                Math.Sign(FinsTherm.IntVectMassFlowRateIncr) *
                                                Math.Max(Math.Abs(FinsTherm.IntVectMassFlowRateIncr), Math.Abs(TubesTherm.IntVectMassFlowRateIncr));
                                        }
                                        else
                                        {
                                            stopSearch = isExtVectSatisfied && isIntVectSatisfied;
                                            leaveRow = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // With cooled fins the stepping rule is the same as in
                                        // temperature mode, applied to the mass flow.
                                        if (isIntVectSatisfied && isExtVectSatisfied) //balance found
                                        {
                                            TubesTherm.MassFlowRate += intVectMassFlowRateIncrBalance; //adjust temp
                                        }
                                        else
                                        {
                                            TubesTherm.MassFlowRate +=
                                                Math.Sign(FinsTherm.IntVectMassFlowRateIncr) *
                                                Math.Max(Math.Abs(FinsTherm.IntVectMassFlowRateIncr), Math.Abs(TubesTherm.IntVectMassFlowRateIncr));
                                        }
                                    }
                                }

                                // Re-evaluates the coil with the stepped value.
                                CallFortranCalculation(circuit, RowsCount, CircuitsCount, throwOnTooSmallHeader);
                                accepted = AcceptSolution();

                                // Leaves the loop when the pressure drop or the tube outlet fails,
                                // or when a pending balance increment comes with a failing fin
                                // side. The check after the loop ends the row only if this
                                // evaluation was accepted.
                                if (!isPresDropSatisfied || !isIntVectSatisfied ||
                                    (intVectMassFlowRateIncrBalance != 0 && !isExtVectSatisfied))
                                {
                                    break; //we exit the check as a betrter solution has been found.
                                }

                                // New increments are computed only after a rejected result, from
                                // the state just evaluated.
                                if (!accepted)
                                {
                                    ComputeIntVectFlowRateIncrement();
                                }

                                loopCount++;
                            }

                            // Without acceptance or leaveRow, the for loop moves on to the next
                            // combination.
                            if (accepted || leaveRow)
                            {
                                break;
                                //accepted or rejected is already managed in the while!!, so exit this loop once found
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Cancellation is rethrown; any other failure abandons only this
                        // combination.
                        if (ex is OperationCanceledException) //We do not continue if calculation was cancelled by user
                        {
                            throw;
                        }

                        //One refrigerant computation failed. Try another circuit.
                        if (ex is ThermodynamicException && rowsCount == EndRow && i == tentativeCircuitsCombinations.Count - 1)
                        {
                            // A ThermodynamicException on the last combination of the last row
                            // becomes a SolutionNotFoundException with its message and an empty
                            // outcome set; earlier ones are swallowed.
                            throw new SolutionNotFoundException(ex.Message, new SortedSet<ValidationOutcome>()); //transform it to keep going until the end of tests
                        }
                    }
                }

                // A row that ends through leaveRow with stopSearch false lets the search continue
                // with the next row count.
                if (accepted || stopSearch)
                    break; //no need to do another row
            }

            //Compute thermodynamic outputs
            ComputeThermodynamicOutputs();

            // Outputs are computed and returned even when no candidate was accepted.
            return GetThermalData();
        }
    }
}
