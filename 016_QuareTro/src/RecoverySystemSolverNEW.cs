/*
 * Sizes and rates a heat recovery loop in which a liquid circulates between a supply-air and an
 * exhaust-air heat exchanger. The constructor turns the calculation goal and required efficiency
 * into an air outlet temperature and a capacity target for the side being calculated.
 * GetConfiguration works on clones: it steps rows and liquid flow, with circuits count reset to
 * zero, until that side meets the target. It then validates the other side with the same flow and
 * writes the chosen rows, circuits and flow back to Supply and Exhaust. ConvergenceOnWaterTemp
 * closes the liquid loop, and other public methods report efficiencies, search an anti-freezing
 * air temperature or split an exchanger into sections.
 */
#undef SOLVER_TRACE_ALL
#define SOLVER_TRACE_FAIL
#define SOLVER_TRACE_EXCEPTION

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlvaNix;
using Renneren;
using Utils = AlvaNix.Utils;

namespace QuareTro
{
    /// <summary>
    /// Class to calculate for Recovery System according to the Efficiency, Temperature gliding o thermodynamic rating
    /// based on UTA solver.
    /// </summary>
    public class RecoverySystemSolverNEW
    {
        /// <summary>
        /// Under any ERP efficiency type the constructor uses these two values in place of the real
        /// air inlets, so the two sides always span 20 K. For example, 60% required gives a supply
        /// air outlet target of 5 + 0.6·20 = 17.
        /// </summary>
        public const double INLET_TEMP_FOR_ERP_SUPPLY = 5.0;    // default inlet temperature for supply
        public const double INLET_TEMP_FOR_ERP_EXHAUST = 25.0;  // default inlet temperature for exhaust
        /// <summary>
        /// It is the floor for each flow increment in GetIncrementForMassFlowRate. It also
        /// multiplies MaxPressureDrop in the pressure passed to every internal fluid state lookup
        /// in this class.
        /// </summary>
        public const double MIN_STEP_FOR_MASS_FLOWRATE = 100.0; // minimum step for mass flowrate increase
        /// <summary>
        /// Every row loop runs only while the count stays below this value, so 24 is the highest
        /// row count any optimization tries.
        /// </summary>
        public const int END_ROWS = 25;                         // max HE row count for calculation
        public const double DELTA_TEMP_TUBES = 2.0;             // delta temperature for tubes for every iteration for efficiency convergence
        /// <summary>
        /// Because the field is static, a non-zero value set anywhere overrides the multiplier
        /// passed to GetParametersForEff for every solver instance. Zero leaves each caller's own
        /// multiplier in use.
        /// </summary>
        public static double MULTIPLIER_FOR_TUBES_FLOWRATE = 0.0; // multiplier to vary the tubes flowrate in optimization. If not setted and needed disabled in GetParametersForEff function.

        private readonly CancellationToken token;   // Cancellation Token

        /// <summary>
        /// Supplies heat exchanger
        /// </summary>
        public HeatExchanger Supply
        {
            get;
        }

        /// <summary>
        /// Exhausts heat exchanger
        /// </summary>
        public HeatExchanger Exhaust
        {
            get;
        }

        /// <summary>
        /// Supply heat exchanger applied efficiency ERP. Null if not needed
        /// </summary>
        public HeatExchanger ERPSupply
        {
            // Set only by GetConfigurationsForEfficiency, and only while IsERPEfficiency holds. It
            // then refers to the working clone solved at the ERP inlet temperatures, not to Supply
            // itself, so it stays null for non-ERP runs.
            get;
            private set;
        }

        /// <summary>
        /// Exhaust heat exchanger applied efficiency ERP. Null if not needed
        /// </summary>
        public HeatExchanger ERPExhaust
        {
            // Same rule as ERPSupply: it holds the exhaust working clone after an ERP
            // configuration run and is null otherwise.
            get;
            private set;
        }

        /// <summary>
        /// Calculation goal for Recovery System
        /// </summary>
        public RsCalculationGoal CalcGoal
        {
            get;
        }

        /// <summary>
        /// Keep the circuits count instead of letting each HE choose its own circuitation
        /// </summary>
        private bool KeepCircuitsNumber
        {
            // Read only in the Rating branch of GetConfigurationsForEfficiency. When it is false,
            // both working clones have their circuits count reset to zero there.
            get;
        }

        /// <summary>
        /// Root parallels count for Supply.
        /// </summary>
        private readonly int rootSuppliesCount;

        /// <summary>
        /// Root parallels count for Exhaust.
        /// </summary>
        private readonly int rootExhaustsCount;

        /// <summary>
        /// Required RS Efficiency, for ERP efficiency this is the ERP required efficiency
        /// </summary>
        public double RequiredEfficiency
        {
            get;
        }

        /// <summary>
        /// Efficiency type for which solver will run the solution optimization 
        /// </summary>
        private readonly EfficiencyType effType;

        /// <summary>
        /// Flag from outside to let us know if is an ERP Efficiency run or not
        /// </summary>
        public bool IsERPEfficiency => effType != EfficiencyType.None;

        /// <summary>
        /// Temperature forced on Supply for efficiency
        /// </summary>
        public double TempInSupplyForEff { get; }

        /// <summary>
        /// Outlet temperature for reaching the required Efficiency
        /// </summary>
        public double TempOutForEfficiency
        {
            // Stays 0 under the Rating goal because the constructor returns before computing it.
            // Under the Temperature goal it is the outTemp argument as given, NaN by default.
            get;
        }

        /// <summary>
        /// Inlet temperature of the currently processed heat exchanger
        /// </summary>
        public double TempInForEfficiency { get; }

        /// <summary>
        /// Temperature forced on exhaust for efficiency
        /// </summary>
        public double TempInExhaustForEff { get; }

        /// <summary>
        /// Capacity at Temperature out for efficiency
        /// </summary>
        public double CapacityForEfficiency { get; }

        /// <summary>
        /// Mass flow rate witch gives the required efficiency
        /// </summary>
        public double TubesMassFlowRateForEff { get; private set; }

        /// <summary>
        /// Returns true if calculation is on Velocity (winter mode)
        /// </summary>
        public bool IsWinterMode => (Supply.ThermodynamicData.FinsSide.InletTemp < Exhaust.ThermodynamicData.FinsSide.InletTemp);

        /// <summary>
        /// Gets the circuits count for efficiency target on supply.
        /// </summary>
        /// <value>The circuits count for efficiency supply.</value>
        public int CircsCountForEffSupply
        {
            // These four row and circuit counts stay zero until GetConfigurationsForEfficiency
            // fills them. GetConfiguration then copies them into Supply and Exhaust.
            get; private set;
        }

        /// <summary>
        /// Gets the circuits count for efficiency on exhaust.
        /// </summary>
        /// <value>The circuits count for efficiency exhaust.</value>
        public int CircsCountForEffExhaust
        {
            get; private set;
        }

        /// <summary>
        /// Gets the Rows count for efficiency on supply.
        /// </summary>
        /// <value>The rows count for efficiency supply.</value>
        public int RowsCountForEffSupply
        {
            get; private set;
        }

        /// <summary>
        /// Gets the Rows count for efficiency on exhaust.
        /// </summary>
        /// <value>The rows count for efficiency exhaust.</value>
        public int RowsCountForEffExhaust
        {
            get; private set;
        }

        /// <summary>
        /// Calculation on supply or exhaust depend if ERP or not
        /// </summary>
        public bool IsCalculationOnSupply
        {
            get
            {
                // Each switch picks overall or finned dimensions by dimensioning type. A type
                // outside the four listed cases leaves both values at zero, which makes that
                // side's product below zero.
                double finnedHeightSupply = 0;
                double finnedLengthSupply = 0;
                double finnedHeightExhaust = 0;
                double finnedLengthExhaust = 0;

                switch (Supply.DimensioningType)
                {
                    case DimensioningType.FinnedLengthHeight:
                        finnedHeightSupply = Supply.FinnedHeight;
                        finnedLengthSupply = Supply.FinnedLength;
                        break;
                    case DimensioningType.OverallLengthHeight:
                        finnedHeightSupply = Supply.OverallHeight;
                        finnedLengthSupply = Supply.OverallLength;
                        break;
                    case DimensioningType.OverallLengthOnly:
                        finnedHeightSupply = Supply.FinnedHeight;
                        finnedLengthSupply = Supply.OverallLength;
                        break;
                    case DimensioningType.OverallHeightOnly:
                        finnedHeightSupply = Supply.OverallHeight;
                        finnedLengthSupply = Supply.FinnedLength;
                        break;
                }
                switch (Exhaust.DimensioningType)
                {
                    case DimensioningType.FinnedLengthHeight:
                        finnedHeightExhaust = Exhaust.FinnedHeight;
                        finnedLengthExhaust = Exhaust.FinnedLength;
                            break;
                    case DimensioningType.OverallLengthHeight:
                        finnedHeightExhaust = Exhaust.OverallHeight;
                        finnedLengthExhaust = Exhaust.OverallLength;
                            break;
                    case DimensioningType.OverallLengthOnly:
                        finnedHeightExhaust = Exhaust.FinnedHeight;
                        finnedLengthExhaust = Exhaust.OverallLength;
                            break;
                    case DimensioningType.OverallHeightOnly:
                        finnedHeightExhaust = Exhaust.OverallHeight;
                        finnedLengthExhaust = Exhaust.FinnedLength;
                            break;
                }

                // Under ERP the side with the smaller value of length·height / fin pitch · dry air
                // flow is calculated, and a tie goes to supply. Example: a supply at
                // 1.2·0.8/2.0·5000 = 2400 against an exhaust at 1.2·0.8/2.5·5000 = 1920 gives
                // false, so the exhaust is calculated.
                if (IsERPEfficiency)
                {
                    return finnedLengthSupply * finnedHeightSupply / Supply.FinsData.FinPitch * Supply.ThermodynamicData.FinsSide.DryAirFlowRate
                           <= finnedLengthExhaust * finnedHeightExhaust / Exhaust.FinsData.FinPitch * Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate;
                }
                else
                {
                    // Outside ERP the supply is calculated only in winter mode, that is when
                    // supply air enters colder than exhaust air.
                    return IsWinterMode;
                }
            }
        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="supply">Supply Heat Exchanger</param>
        /// <param name="exhaust">Exhaust Heat Exchanger</param>
        /// <param name="rootSuppliesCount">Count for supply RS</param>
        /// <param name="rootExhaustsCount">count for exhaust RS</param>
        /// <param name="calcGoal">Calculation Goal for RS</param>
        /// <param name="minEff">Minimum efficiency required</param>
        /// <param name="outTemp">Temperature required for the step</param>
        /// <param name="effTYPE">The current efficiency type</param>
        /// <param name="needHighEffCirc">Ignore any circuitation constraint</param>
        /// <param name="keepCirsNr">Ignore any circuitation constraint on total number of circuits</param>
        public RecoverySystemSolverNEW(HeatExchanger supply, HeatExchanger exhaust, int rootSuppliesCount,
            int rootExhaustsCount, RsCalculationGoal calcGoal, double minEff = 0, double outTemp = double.NaN,
            EfficiencyType effTYPE = EfficiencyType.None, bool needHighEffCirc = true, bool keepCirsNr = false) : this(new CancellationToken(), supply,
            exhaust, rootSuppliesCount, rootExhaustsCount, calcGoal, minEff, outTemp, effTYPE, needHighEffCirc, keepCirsNr)
        {
        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <param name="supply">Supply Heat Exchanger</param>
        /// <param name="exhaust">Exhaust Heat Exchanger</param>
        /// <param name="rootSuppliesCount">Count for supply RS</param>
        /// <param name="rootExhaustsCount">count for exhaust RS</param>
        /// <param name="calcGoal">Calculation Goal for RS</param>
        /// <param name="minEff">Minimum efficiency required</param>
        /// <param name="outTemp">Temperature required for the step</param>
        /// <param name="effType">The current efficiency type</param>
        /// <param name="needHighEffCirc">Ignore any circuitation constraint</param>
        /// <param name="keepCirsNr">Ignore any circuitation constraint on total number of circuits</param>
        public RecoverySystemSolverNEW(CancellationToken token, HeatExchanger supply, HeatExchanger exhaust, int rootSuppliesCount,
            int rootExhaustsCount, RsCalculationGoal calcGoal, double minEff = 0, double outTemp = double.NaN,
            EfficiencyType effType = EfficiencyType.None, bool needHighEffCirc = true, bool keepCirsNr = false)
        {
            // The shorter constructor passes a default CancellationToken here.
            this.token = token;

            CalcGoal = calcGoal;
            Supply = supply;
            Exhaust = exhaust;
            this.rootSuppliesCount = rootSuppliesCount;
            this.rootExhaustsCount = rootExhaustsCount;
            // The ERP check just below reads this stored type. The Temperature branch later
            // overwrites it with None, but the 5 and 25 inlet temperatures already chosen stay in
            // place.
            this.effType = effType;
            KeepCircuitsNumber = keepCirsNr;

            // iniziall temp and efficiency computations.
            double deltaH, deltaHRequired;
            var supplyData = Supply.ThermodynamicData.FinsSide;
            var exhaustData = Exhaust.ThermodynamicData.FinsSide;

            // This writes to the exchangers the caller passed in, so it changes them for the
            // caller as well.
            supply.CircuitData.IsHighEfficiencyCircuitation = needHighEffCirc;
            exhaust.CircuitData.IsHighEfficiencyCircuitation = needHighEffCirc;

            if (IsERPEfficiency)    // Efficiency ERP in winter mode
            {
                TempInSupplyForEff = INLET_TEMP_FOR_ERP_SUPPLY;
                TempInExhaustForEff = INLET_TEMP_FOR_ERP_EXHAUST;
            }
            else
            {
                TempInSupplyForEff = supply.ThermodynamicData.FinsSide.InletTemp;
                TempInExhaustForEff = exhaust.ThermodynamicData.FinsSide.InletTemp;
            }

            // get outlet temperature
            switch (calcGoal) {
                // An unset goal stops construction, so no instance exists without a chosen goal.
                case RsCalculationGoal.TBD:
                    throw new HeatExchangerException("CalcGoalNotSet");
                case RsCalculationGoal.Efficiency:
                    switch (effType)
                    {
                        case EfficiencyType.ERP:    // Nothing special to do here.
                            RequiredEfficiency = minEff;
                            break;
                        // The supply/exhaust dry air flow ratio picks the case. From 1 to 1.5 the
                        // required efficiency is divided by (1 + ratio)/2; for example, ratio 1.2
                        // and minEff 66 give 66 / 1.1 = 60. From 0.67 to 1 minEff is kept, and any
                        // other ratio throws. A ratio of exactly 1 falls in the first range, but
                        // its divisor is 1.
                        case EfficiencyType.ERP_EN13053: // Unbalanced or balanced are now calculated after de the solver has satisfied the unbalanced efficiency requirements
                            if (AlvaNix.Utils.IsBetween(supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate, 1D, 1.5D, 0.001))  // Unbalaced AF
                                RequiredEfficiency = minEff / ((1 + supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate) / 2.0);
                            else if (AlvaNix.Utils.IsBetween(supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate,
                                0.67, 1D, 0.001))    // Balanced AF
                                RequiredEfficiency = minEff;
                            else
                                throw new HeatExchangerException("AirFlowNotInErpRange");
                            break;
                        case EfficiencyType.None:   // Nothing special to do here.
                            RequiredEfficiency = minEff;
                            break;
                        // Any efficiency type other than the three listed aborts construction.
                        default:
                            throw new HeatExchangerException("EfficiencyTypeNotExpected");
                    }
                    break;
                case RsCalculationGoal.Temperature:
                    // RequiredEfficiency stays 0 here. Clearing effType makes IsERPEfficiency
                    // false from now on, so IsCalculationOnSupply follows winter mode.
                    TempOutForEfficiency = outTemp;
                    this.effType = EfficiencyType.None;
                    break;
                // Rating needs no target. TempOutForEfficiency, TempInForEfficiency,
                // CapacityForEfficiency and RequiredEfficiency are left at 0.
                case RsCalculationGoal.Rating:
                    return;
            }

            // initialize the efficiency loop
            FinsThermodynamicData fstd;
            // These two values stay 0 under ERP, which matches the zero absolute inlet humidity
            // that GetConfigurationsForEfficiency later sets for ERP runs.
            double xin = 0.0, xOut = 0.0;
            if (IsCalculationOnSupply)
            {
                if (calcGoal != RsCalculationGoal.Temperature)
                    TempOutForEfficiency = GetOutletTempForEfficiency(TempInSupplyForEff, TempInSupplyForEff, TempInExhaustForEff, RequiredEfficiency);
                if (!IsERPEfficiency)
                {
                    xin = supplyData.XIn;
                    // The outlet value equals the inlet one in winter mode and is taken as 90% of
                    // it otherwise.
                    xOut = IsWinterMode ? xin : xin * 0.9;
                }
                TempInForEfficiency = TempInSupplyForEff;
                fstd = supplyData;
            }
            else
            {
                if (calcGoal != RsCalculationGoal.Temperature)
                    TempOutForEfficiency = GetOutletTempForEfficiency(TempInExhaustForEff, -TempInSupplyForEff, -TempInExhaustForEff, RequiredEfficiency);
                if (!IsERPEfficiency)
                {
                    xin = exhaustData.XIn;
                    xOut = IsWinterMode ? xin : xin * 0.9;
                }
                TempInForEfficiency = TempInExhaustForEff;
                fstd = exhaustData;
            }

            // Both enthalpies use the exhaust fluid's Id but the pressure of the selected side:
            // work pressure minus pressure drop divided by 1000.
            deltaH = ExternalFluids.Get(exhaustData.Fluid.Id).GetStateFromTemperature(TempInForEfficiency, xin, fstd.WorkPressure - fstd.PressureDrop / 1000.0).Enthalpy;
            // The capacity target multiplies supply dry air flow by the enthalpy change and
            // divides by 1000 and by 3600. It is negative when the calculated air cools, as on the
            // exhaust side, so IsEfficiencySatisfied and the flow search compare absolute values.
            deltaHRequired = ExternalFluids.Get(exhaustData.Fluid.Id).GetStateFromTemperature(TempOutForEfficiency, xOut, fstd.WorkPressure - fstd.PressureDrop / 1000.0).Enthalpy;

            // Efficiency
            CapacityForEfficiency = supplyData.DryAirFlowRate * (deltaHRequired - deltaH) / 1000 / 3600;
        }


        /// <summary>
        /// Get the parameters for Efficiency for heat exchanger passed
        /// </summary>
        /// <param name="heForEff">Heat Exchanger ON WILL RUN UTA SOLVER ON</param>
        /// <param name="multDeltaTemp">Multiplier to increase flowrate</param>
        /// <returns>Water flowrate</returns>
        private double GetParametersForEff(HeatExchanger heForEff, double multDeltaTemp)
        {
            // A non-zero static multiplier replaces the argument here.
            multDeltaTemp = RecoverySystemSolverNEW.MULTIPLIER_FOR_TUBES_FLOWRATE == 0.0 ? multDeltaTemp : RecoverySystemSolverNEW.MULTIPLIER_FOR_TUBES_FLOWRATE;

            // Each water temperature sits deltaTemp inside the air inlets. Example: exhaust inlet
            // 25, outlet target 17 and multiplier 0.95 give 0.95·8/2 = 3.8, so water enters at 5 +
            // 3.8 = 8.8 and leaves at 25 − 3.8 = 21.2.
            double deltaTemp = multDeltaTemp * (TempInExhaustForEff - TempOutForEfficiency) / 2.0;    // for both Supply and Exhaust
            double tubesInTemp = TempInSupplyForEff + deltaTemp;    // water inlet
            double tubesOutTemp = TempInExhaustForEff - deltaTemp;  // water outlet

            // The tube temperatures are written before tspd is read, because cp1 and cp2 below are
            // taken from tspd.InletTemp and tspd.OutletTempCurrent.
            heForEff.ThermodynamicData.TubesSide.OutletTempCurrent = tubesOutTemp;
            heForEff.ThermodynamicData.TubesSide.InletTemp = tubesInTemp;

            double cp1, cp2;
            var tspd = heForEff.ThermodynamicData.TubesSide;
            if (IsCalculationOnSupply)
            {
                // cp1 and cp2 are temperature times specific heat, not specific heats alone. Their
                // difference divides the capacity at the return. The exhaust branch swaps which
                // end feeds cp1.
                cp1 = tspd.InletTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.InletTemp).SpecificHeat;
                cp2 = tspd.OutletTempCurrent * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.OutletTempCurrent).SpecificHeat;
            }
            else
            {
                cp2 = tspd.InletTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.InletTemp).SpecificHeat;
                cp1 = tspd.OutletTempCurrent * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.OutletTempCurrent).SpecificHeat;
            }

            // Scambio totale. Correzione per evitare che il delta temperature dell'acqua diventi troppo grande o piccolo 
            // servirà meno scambio termico 
            var hotterTemp = Math.Max(heForEff.ThermodynamicData.TubesSide.OutletTempCurrent, heForEff.ThermodynamicData.TubesSide.InletTemp);
            // The correction shifts the mean water temperature by the air flow ratio and keeps the
            // water temperature spread unchanged.
            var colderTemp = Math.Min(heForEff.ThermodynamicData.TubesSide.OutletTempCurrent, heForEff.ThermodynamicData.TubesSide.InletTemp);
            // The flow ratio is damped to a third of its weight. Balanced flow gives 1 and no
            // shift. A ratio of 1.3 gives 1.1, so a mean of 15 becomes 13.64 and both ends drop by
            // 1.36.
            var ratio = (2.0 + Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate) / 3.0;
            var average = (hotterTemp + colderTemp) / 2.0;
            var delta = hotterTemp - colderTemp;
            var newAverage = average / ratio;

            // The hotter end is also capped 1.5 K below the exhaust air inlet. With an exhaust
            // inlet of 25, no end goes above 23.5.
            hotterTemp = Math.Min(hotterTemp + (newAverage - average), TempInExhaustForEff - 1.5);
            colderTemp = hotterTemp - delta;
            // The corrected pair is reassigned so that water keeps flowing in the same direction
            // as before the correction.
            if (tubesOutTemp > tubesInTemp)
            {
                tubesOutTemp = hotterTemp;
                tubesInTemp = colderTemp;
            }
            else
            {
                tubesOutTemp = colderTemp;
                tubesInTemp = hotterTemp;
            }

            // The corrected temperatures are stored on the exchanger. The flow returned below
            // still uses cp1 and cp2 from before the correction, and the factor 3600000 reverses
            // the /1000/3600 scaling of CapacityForEfficiency.
            heForEff.ThermodynamicData.TubesSide.OutletTempCurrent = tubesOutTemp;
            heForEff.ThermodynamicData.TubesSide.InletTemp = tubesInTemp;

            // calculate mass flow rate for the delta temp calculated
            return 3600000 * CapacityForEfficiency / (cp1 - cp2);
        }

        /// <summary>
        /// Set the inlet and outlet temp on water given a certain water flowrate
        /// </summary>
        /// <param name="tspd">Thermodynamic data for tubes side</param>
        /// <param name="massFlowRate">Water flowrate</param>
        private (double TubeIn, double TubeOut) SetWaterTempFromMassFlowrate(TubesThermodynamicData tspd, double massFlowRate)
        {
            double delta, Cp1, Cp2;
            // This is the difference of temperature·specific-heat products that the given flow
            // needs in order to carry CapacityForEfficiency.
            double deltaTemp = 3600000 * CapacityForEfficiency / massFlowRate;
            const double MIN_TOLLERANCE = 0.1;
            // The search starts just above 0.1 and grows by 0.001 per pass, so it moves the water
            // ends outward from the air inlets in small steps.
            double difference, step = MIN_TOLLERANCE;
            int breakIndex = 0;

            double maxTollerance = 20;
            double airRatio = Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate;
            do
            {
                step += 0.001;

                // Half the span times two thirds equals a third of the air temperature span. With
                // a span of 12 K and step 0.101, delta is about 0.40 K.
                delta = step * Math.Abs(TempInForEfficiency - TempOutForEfficiency) / 2.0 * 2.0 / 3.0; // for both Supply and Exhaust
                // Outside winter, the tube outlet is placed near the supply air inlet and the tube
                // inlet near the exhaust air inlet. In winter the roles swap.
                if (!IsWinterMode)
                {
                    tspd.OutletTempCurrent = TempInSupplyForEff + delta;
                    tspd.InletTemp = TempInExhaustForEff - delta;

                    Cp1 = tspd.OutletTempCurrent * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.OutletTempCurrent).SpecificHeat;
                    Cp2 = tspd.InletTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.InletTemp).SpecificHeat;
                }
                // inverse flow for winter mode
                else
                {
                    tspd.OutletTempCurrent = TempInExhaustForEff - delta;
                    tspd.InletTemp = TempInSupplyForEff + delta;

                    Cp1 = tspd.OutletTempCurrent * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.OutletTempCurrent).SpecificHeat;
                    Cp2 = tspd.InletTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, tspd.InletTemp).SpecificHeat;
                }
                // The loop ends once the product difference at the trial temperatures is within
                // maxTollerance of the needed one.
                difference = Math.Abs(deltaTemp) - Math.Abs(Cp2 - Cp1);
                breakIndex++;
                // After 10000 passes the step goes back to 0.1 and the tolerance triples, 20, 60,
                // 180 and so on, so each new sweep accepts a coarser match.
                if (breakIndex > 10000)
                {
                    step = MIN_TOLLERANCE;
                    maxTollerance *= 3;
                    breakIndex = 0;
                }
            } while (Math.Abs(difference) > maxTollerance);

            // Scambio totale. Correzione per evitare che il delta temperature dell'acqua diventi troppo grande o piccolo 
            // servirà meno scambio termico 
            var hotterTemp = Math.Max(tspd.OutletTempCurrent, tspd.InletTemp);
            var colderTemp = Math.Min(tspd.OutletTempCurrent, tspd.InletTemp);

            // Only non-ERP runs get the mean shift, and here it uses the raw air flow ratio, not
            // the damped (2 + ratio)/3 of GetParametersForEff. The same 1.5 K cap below the
            // exhaust inlet applies.
            if (!IsERPEfficiency)
            {
                var average = (hotterTemp + colderTemp) / 2.0;
                var delta1 = hotterTemp - colderTemp;
                var newAverage = average / airRatio;

                hotterTemp = Math.Min(hotterTemp + (newAverage - average), TempInExhaustForEff - 1.5);
                colderTemp = hotterTemp - delta1;
            }

            // The hotter and colder values go back to the same ends they held before the shift.
            if (tspd.OutletTempCurrent > tspd.InletTemp)
            {
                tspd.OutletTempCurrent = hotterTemp;
                tspd.InletTemp = colderTemp;
            }
            else
            {
                tspd.OutletTempCurrent = colderTemp;
                tspd.InletTemp = hotterTemp;
            }

            // The pair is returned as outlet first, inlet second. GetIncrementForMassFlowRate uses
            // only their absolute difference and their max and min, so the order does not change
            // its result.
            return (tspd.OutletTempCurrent, tspd.InletTemp);
        }
        /// <summary>
        /// Get proper RS configuration for Heat exchanger and Efficiency target
        /// </summary>
        public void GetConfiguration()
        {
            // Clones keep the search away from Supply and Exhaust. Those two receive only the
            // final rows, circuits and flow.
            var supplyForEff = Supply.Clone();
            var exhaustForEff = Exhaust.Clone();

            GetConfigurationsForEfficiency(supplyForEff, exhaustForEff);

            // Both real exchangers are switched to rating with inlet temperature and flow as
            // inputs. The values come from the counts and flow that GetConfigurationsForEfficiency
            // has just filled, so the order of these calls matters.
            Supply.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            Supply.RowsCount = RowsCountForEffSupply;
            Supply.CircuitsCount = CircsCountForEffSupply;
            Supply.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            Supply.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            Supply.ThermodynamicData.TubesSide.MassFlowRate = TubesMassFlowRateForEff;
            Supply.ThermodynamicData.TubesSide.SecondInput = TubesMassFlowRateForEff;

            Exhaust.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            Exhaust.RowsCount = RowsCountForEffExhaust;
            Exhaust.CircuitsCount = CircsCountForEffExhaust;
            Exhaust.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            Exhaust.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            Exhaust.ThermodynamicData.TubesSide.MassFlowRate = TubesMassFlowRateForEff;
            Exhaust.ThermodynamicData.TubesSide.SecondInput = TubesMassFlowRateForEff;

            // After the loop converges, a supply liquid temperature at either end below the fluid
            // freezing point rejects the whole configuration.
            ConvergenceOnWaterTemp(Supply, Exhaust, 0.005);
            if (Supply.ThermodynamicData.TubesSide.FluidFreezingPoint > Supply.ThermodynamicData.TubesSide.InletTemp
                || Supply.ThermodynamicData.TubesSide.FluidFreezingPoint > Supply.ThermodynamicData.TubesSide.OutletTempCurrent)
                throw new InvalidSolutionException("FluidTempBelowFreezingPoint");

        }
        /// <summary>
        /// Get configuration for efficiency
        /// </summary>
        private void GetConfigurationsForEfficiency(HeatExchanger supplyForEff, HeatExchanger exhaustForEff)
        {
            // The initial row count comes from RequiredEfficiency, which is 0 under the
            // Temperature and Rating goals, so those start at 1 row.
            var minRowsGuessCount = GuessRowsCount();
            double massFlowRate;

            HeatExchanger heForEff, heForEffVal;
            int rootHeForEff, rootHeForEffVal;
            // heForEff is the side the capacity target is solved on. heForEffVal is the other
            // side, which is only checked with the liquid conditions the first side produces.
            if (IsCalculationOnSupply)
            {
                heForEff = supplyForEff;
                heForEff.ThermodynamicData.FinsSide.InletTemp = TempInSupplyForEff;
                rootHeForEff = rootSuppliesCount;
                heForEffVal = exhaustForEff;
                heForEffVal.ThermodynamicData.FinsSide.InletTemp = TempInExhaustForEff;
                rootHeForEffVal = rootExhaustsCount;
            }
            else
            {
                heForEff = exhaustForEff;
                heForEff.ThermodynamicData.FinsSide.InletTemp = TempInExhaustForEff;
                rootHeForEff = rootExhaustsCount;
                heForEffVal = supplyForEff;
                heForEffVal.ThermodynamicData.FinsSide.InletTemp = TempInSupplyForEff;
                rootHeForEffVal = rootSuppliesCount;
            }

            // Both working clones get zero absolute inlet humidity, so ERP runs exchange dry air
            // only.
            if (IsERPEfficiency)
            {
                // Inlet Humidity for ERP are fixed to 0 and FTC for RS supply and exhaust.
                heForEff.ThermodynamicData.FinsSide.InletHumidity = heForEffVal.ThermodynamicData.FinsSide.InletHumidity = 0;
                heForEff.ThermodynamicData.FinsSide.InletHumidityType = heForEffVal.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.AbsoluteHumidity;
            }

            // Fluid density on both sides is taken at the mean of the two air inlet temperatures.
            heForEff.ThermodynamicData.TubesSide.TemperatureForDensity = heForEffVal.ThermodynamicData.TubesSide.TemperatureForDensity = (TempInSupplyForEff + TempInExhaustForEff) / 2.0;

            // Calculation goal here give us chances to make a first selection through a design mass flow rate and NOT TEMPERATURE.
            heForEff.ThermodynamicData.TubesSide.FirstInputType = heForEffVal.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            heForEffVal.ThermodynamicData.FinsSide.CalcGoal = heForEff.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            // Rating keeps the current liquid flow. Efficiency and Temperature search rows and
            // flow on heForEff and then validate heForEffVal.
            switch (CalcGoal)
            {
                case RsCalculationGoal.Rating:      // Nothing special the solution is unique for this calc goal.
                    massFlowRate = heForEff.ThermodynamicData.TubesSide.MassFlowRate;
                    heForEff.ThermodynamicData.TubesSide.SecondInputType = heForEffVal.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
                    double tubesInMaxTemp, tubesInMinTemp;
                    // The tube inlets are set 1.5 K inside the air inlets. Winter example: supply
                    // air 5 and exhaust air 25 give 6.5 and 23.5.
                    if (IsWinterMode)
                    {
                        tubesInMaxTemp = TempInSupplyForEff + 1.5;
                        tubesInMinTemp = TempInExhaustForEff - 1.5;
                    }
                    else
                    {
                        tubesInMaxTemp = TempInSupplyForEff - 1.5;
                        tubesInMinTemp = TempInExhaustForEff + 1.5;
                    }

                    // Both branches give the higher of the two values to the supply clone and the
                    // lower to the exhaust clone. In the winter example, water enters the supply
                    // at 23.5 and the exhaust at 6.5.
                    if (IsCalculationOnSupply)
                    {
                        heForEff.ThermodynamicData.TubesSide.InletTemp = Math.Max(tubesInMaxTemp, tubesInMinTemp);
                        heForEff.ThermodynamicData.TubesSide.FirstInput = Math.Max(tubesInMaxTemp, tubesInMinTemp);
                        heForEffVal.ThermodynamicData.TubesSide.InletTemp = Math.Min(tubesInMaxTemp, tubesInMinTemp);
                        heForEffVal.ThermodynamicData.TubesSide.FirstInput = Math.Min(tubesInMaxTemp, tubesInMinTemp);
                    }
                    else
                    {
                        heForEffVal.ThermodynamicData.TubesSide.InletTemp = Math.Max(tubesInMaxTemp, tubesInMinTemp);
                        heForEffVal.ThermodynamicData.TubesSide.FirstInput = Math.Max(tubesInMaxTemp, tubesInMinTemp);
                        heForEff.ThermodynamicData.TubesSide.InletTemp = Math.Min(tubesInMaxTemp, tubesInMinTemp);
                        heForEff.ThermodynamicData.TubesSide.FirstInput = Math.Min(tubesInMaxTemp, tubesInMinTemp);
                    }

                    // Both sides carry the flow already on the calculated side, so the loop has a
                    // single flow value.
                    heForEff.ThermodynamicData.TubesSide.MassFlowRate = heForEffVal.ThermodynamicData.TubesSide.MassFlowRate = massFlowRate;
                    heForEff.ThermodynamicData.TubesSide.SecondInput = heForEffVal.ThermodynamicData.TubesSide.SecondInput = massFlowRate;   // Mass flow rate fixed to avoid UTA errors
                    // Unless KeepCircuitsNumber is set, both circuit counts are zeroed.
                    if (!KeepCircuitsNumber)
                    {
                        heForEff.CircuitsCount = heForEffVal.CircuitsCount = 0;
                    }
                    break;
                case RsCalculationGoal.Efficiency:  // Efficiency and temperature require an optimization 
                case RsCalculationGoal.Temperature:
                    // The row search starts from the guess, with circuits zeroed and maximum
                    // pressure drop chosen as the second tube input.
                    heForEff.RowsCount = minRowsGuessCount;    // set an initial row count to start with
                    heForEff.CircuitsCount = 0; // each HE must goes with its best circuitation
                    heForEff.ThermodynamicData.TubesSide.SecondInputType = heForEffVal.ThermodynamicData.TubesSide.SecondInputType = InputType.MaxPressureDrop;

                    // This either leaves heForEff at a row count and flow that meet the capacity
                    // target or throws SolutionNotFoundException.
                    OptimizationCalculationRows(heForEff, rootHeForEff);

                    // The liquid is in series: the validation side takes the same rows and flow,
                    // and its tube inlet is the calculated side's tube outlet.
                    heForEffVal.RowsCount = heForEff.RowsCount;
                    heForEffVal.ThermodynamicData.TubesSide.MassFlowRate = heForEff.ThermodynamicData.TubesSide.MassFlowRate;
                    heForEffVal.ThermodynamicData.TubesSide.SecondInput = heForEff.ThermodynamicData.TubesSide.MassFlowRate;
                    heForEffVal.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent;
                    heForEffVal.ThermodynamicData.TubesSide.FirstInput = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent;
                    // Circuits are shared only when geometry, fin pitch and face area match.
                    // Otherwise the validation side starts from zero circuits.
                    if (AreSupplyExhaustEquals(heForEff, heForEffVal))
                    {
                        heForEffVal.CircuitsCount = heForEff.CircuitsCount;
                    }
                    else
                    {
                        heForEffVal.CircuitsCount = 0; // each HE must goes with best circuitation on Unbalanced AF
                    }

                    // This changes rows on heForEffVal until it also reaches the capacity, or
                    // throws.
                    OptimizationValidationRows(heForEffVal, rootHeForEffVal);

                    // Each side's TubesSide is replaced by a new TubesThermodynamicData built from
                    // the current one.
                    heForEff.ThermodynamicData.TubesSide = new TubesThermodynamicData(heForEff.ThermodynamicData.TubesSide);
                    heForEffVal.ThermodynamicData.TubesSide = new TubesThermodynamicData(heForEffVal.ThermodynamicData.TubesSide);
                    break;
                case RsCalculationGoal.TBD:
                    throw new InvalidOperationException("Calculation goal not selected");
            }
            // The loop is converged on the two clones before any results are read.
            ConvergenceOnWaterTemp(supplyForEff, exhaustForEff, 0.005);

            // The loop flow reported is the supply clone's flow.
            TubesMassFlowRateForEff = supplyForEff.ThermodynamicData.TubesSide.MassFlowRate;
            if (IsCalculationOnSupply)
            {
                // heForEff and heForEffVal are the same objects as the clones, so ERPSupply and
                // ERPExhaust keep the clones solved at ERP conditions.
                heForEff.CopySolverResultsFrom(supplyForEff);
                heForEffVal.CopySolverResultsFrom(exhaustForEff);

                if (IsERPEfficiency)
                {
                    ERPSupply = heForEff;
                    ERPExhaust = heForEffVal;
                }

                RowsCountForEffSupply = heForEff.RowsCount;
                RowsCountForEffExhaust = heForEffVal.RowsCount;
                CircsCountForEffSupply = heForEff.CircuitsCount;
                CircsCountForEffExhaust = heForEffVal.CircuitsCount;
            }
            else
            {
                heForEff.CopySolverResultsFrom(exhaustForEff);
                heForEffVal.CopySolverResultsFrom(supplyForEff);

                if (IsERPEfficiency)
                {
                    ERPExhaust = heForEff;
                    ERPSupply = heForEffVal;
                }

                // When the exhaust was calculated, the roles are mapped back so that the supply
                // counts come from heForEffVal.
                RowsCountForEffSupply = heForEffVal.RowsCount;
                RowsCountForEffExhaust = heForEff.RowsCount;
                CircsCountForEffSupply = heForEffVal.CircuitsCount;
                CircsCountForEffExhaust = heForEff.CircuitsCount;
            }
        }

        /// <summary>
        /// Optimization on cycle on rows.
        /// </summary>
        /// <param name="heForEff">Heat exchangher for efficienct results</param>
        /// <param name="heCount">count of heat exchangers.</param>
        /// <returns>Returns <tt>true</tt> if the calculated rows are ok, otherwise <tt>false</tt></returns>
        private bool OptimizationCalculationRows(HeatExchanger heForEff, int heCount)
        {
            // Rows are tried upward from the guess to 24. The first row count that
            // OptimizationCycleCircs accepts ends the search, and otherwise the method throws. It
            // never returns false.
            int minRowsGuessCount = GuessRowsCount();
            bool exitOptimization = false;
            
            // Optimization on cycle for select the row count. Then on this cycle find the optimal circuit to satisfy mass flowrate, pressure drop and version lenght contrains.
            int nr;
            for (nr = minRowsGuessCount; nr < END_ROWS; nr++)
            {
                heForEff.RowsCount = nr;

                // For Efficiency
                heForEff.ThermodynamicData.TubesSide.MassFlowRate = GetParametersForEff(heForEff, 0.95);
                heForEff.ThermodynamicData.TubesSide.SecondInput = heForEff.ThermodynamicData.TubesSide.MassFlowRate;

                // On the exhaust side the tube inlet becomes the outlet value that
                // GetParametersForEff computed.
                if (IsCalculationOnSupply)
                {
                    heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.InletTemp;
                    heForEff.ThermodynamicData.TubesSide.FirstInput = heForEff.ThermodynamicData.TubesSide.InletTemp;
                }
                else
                {
                    heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent;
                    heForEff.ThermodynamicData.TubesSide.FirstInput = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent;
                }

                // With canChangeMassflow true, OptimizationCycleCircs repeats this same flow and
                // inlet setup before solving.
                if ((exitOptimization = OptimizationCycleCircs(nr, heForEff, true, heCount, nr == END_ROWS - 1))) // true -> the optimization can change the mass flowrate (need for Efficiency calculations)
                    break;
            }

            if (exitOptimization)
                return exitOptimization;

            // The error code is NoHeaderFound when either real exchanger uses manual header
            // selection, and SolutionNotFound otherwise.
            throw new SolutionNotFoundException(Supply.IsManualHeadersSelection || Exhaust.IsManualHeadersSelection ? "NoHeaderFound" : "SolutionNotFound");
        }

        /// <summary>
        /// Optimization on cycle on rows.
        /// </summary>
        /// <param name="heForEffVal">Heat Exchanger for efficiency for validation</param>
        /// <param name="heCount">count of heat exchangers.</param>
        /// <returns>Returns <tt>true</tt> if the calculated rows are ok, otherwise <tt>false</tt></returns>
        private bool OptimizationValidationRows(HeatExchanger heForEffVal, int heCount)
        {
            // ValutationCycleRows either finds a row count for the validation side or this method
            // throws.
            bool exitOptimization;
            // Cycle for validation
            if ((exitOptimization = ValutationCycleRows(heForEffVal, heCount)))
                return exitOptimization;

            throw new SolutionNotFoundException(Supply.IsManualHeadersSelection || Exhaust.IsManualHeadersSelection ? "NoHeaderFound" : "SolutionNotFound");
        }

        private bool ValutationCycleRows(HeatExchanger heForEff, int heCount)
        {
            // The validation side is first solved at its inherited row count with circuits reset,
            // and its flow is never changed here.
            int rows = heForEff.RowsCount;
            heForEff.CircuitsCount = 0;

            ThermoSolverFactory.Create(heForEff).Solve();
            heForEff.ComputeConstructiveVariables(heForEff.OverallLength, heForEff.OverallHeight, heForEff.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);

            // If the capacity falls short, rows are increased up to 24 with the flow fixed, and
            // the first row count that reaches the target is accepted.
            if (!IsEfficiencySatisfied(heForEff.ThermodynamicData.FinsSide.CapacityCurrent))            // Efficiency not satisfied, increasing rows.
            {
                for (var nr = rows; nr < END_ROWS; nr++)
                {
                    if (OptimizationCycleCircs(nr, heForEff, false, heCount, nr == 24))
                        return true;
                }
            }
            else        // Try to get the minimum number of rows to satisfy the required efficiency
            {
                HeatExchanger he;

                // If the capacity is met, rows are reduced one at a time. At the first count that
                // fails, the count above it is solved again and kept. Example: 8, 7 and 6 pass, 5
                // fails, so 6 is solved again. If every count down to 1 passes, the exchanger is
                // left at 1 row.
                for (int nr = rows; nr > 0; nr--)
                {
                    he = heForEff.Clone();
                    if (!OptimizationCycleCircs(nr, heForEff, false, heCount, nr == 1))
                    {
                        OptimizationCycleCircs(nr + 1, heForEff, false, heCount, false);
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        private bool OptimizationCycleCircs(int rows, HeatExchanger heForEff, bool canChangeMassflow, int heCount, bool isLastRowIteration)
        {
            // The method returns true once the solved capacity reaches CapacityForEfficiency. With
            // canChangeMassflow it also raises the flow until capacity stops growing or a step is
            // refused.
            double capacityRif = 0;
            int iters = 0;

            HeatExchanger prevHeForEff = null;
            try
            {
                iters = 0;
                capacityRif = 0;

                // Circuits are reset so that each row count is solved with a fresh circuit choice.
                heForEff.CircuitsCount = 0;
                heForEff.RowsCount = rows;
                if (canChangeMassflow)
                {
                    heForEff.ThermodynamicData.TubesSide.MassFlowRate = GetParametersForEff(heForEff, 0.95);
                    heForEff.ThermodynamicData.TubesSide.SecondInput = heForEff.ThermodynamicData.TubesSide.MassFlowRate;

                    if (IsCalculationOnSupply)
                    {
                        heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.InletTemp;
                        heForEff.ThermodynamicData.TubesSide.FirstInput = heForEff.ThermodynamicData.TubesSide.InletTemp;
                    }
                    else
                    {
                        heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent;
                        heForEff.ThermodynamicData.TubesSide.FirstInput = heForEff.ThermodynamicData.TubesSide.OutletTempCurrent; // Set alway inlet temp from previous HE outlet
                    }
                }

                // Every solve is followed by the same ComputeConstructiveVariables call, with the
                // same fixed set of flags, used throughout this class.
                ThermoSolverFactory.Create(heForEff).Solve();
                heForEff.ComputeConstructiveVariables(heForEff.OverallLength, heForEff.OverallHeight, heForEff.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);

                // A snapshot is taken before any flow changes.
                prevHeForEff = heForEff.Clone();
                if (IsEfficiencySatisfied(heForEff.ThermodynamicData.FinsSide.CapacityCurrent))
                    return true;

                if (canChangeMassflow)
                {
                    // capacityRif starts at 0, so the first pass always runs. Later passes
                    // continue only while capacity keeps growing in magnitude.
                    while (Math.Abs(capacityRif) <= Math.Abs(heForEff.ThermodynamicData.FinsSide.CapacityCurrent))
                    {
                        capacityRif = heForEff.ThermodynamicData.FinsSide.CapacityCurrent;
                        // A refused increment sets iters to 99, which forces the false return just
                        // below.
                        if (!GetIncrementForMassFlowRate(heForEff))
                        {   // Step too small or problem due to flowrate increment
                            iters = 99;
                            break;
                        }

                        heForEff.CircuitsCount = 0;
                        ThermoSolverFactory.Create(heForEff).Solve();
                        heForEff.ComputeConstructiveVariables(heForEff.OverallLength, heForEff.OverallHeight, heForEff.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);

                        if (IsEfficiencySatisfied(heForEff.ThermodynamicData.FinsSide.CapacityCurrent))
                            return true;
                        iters++;
                    }

                    // Ten or more flow steps without reaching the target also count as failure for
                    // this row count.
                    if (iters >= 10)
                    {
                        heForEff = prevHeForEff;
                        return false;
                    }
                }
                else
                    return false;

                // Check again after flowrate modification
                if (IsEfficiencySatisfied(heForEff.ThermodynamicData.FinsSide.CapacityCurrent))
                    return true;
            }
            catch (Exception ex)
            {
                // Thermodynamic failures become SolutionNotFoundException, and cancellation and
                // invalid-operation errors propagate. Any other exception falls through to the
                // false return, so the caller just tries the next row count.
                switch (ex)
                {
                    case ThermodynamicException _:
                        throw new SolutionNotFoundException(ex.Message);
                    case OperationCanceledException _:
                    case InvalidOperationException _:
                        throw;  // Throw on Cancellation and Invalid Operation Exceptions
                }
            }

            heForEff = prevHeForEff;
            return false;
        }

        /// <summary>
        /// Gets the increment for mass flow rate.
        /// </summary>
        /// <returns><c>true</c>, if increment was gotten for mass flow rate, <c>false</c> otherwise.</returns>
        /// <param name="he">He.</param>
        private bool GetIncrementForMassFlowRate(HeatExchanger he)
        {
            // The shortfall is scaled by 1000·3600 back to the units used with the tube enthalpy
            // difference.
            double totalDeltaCapacityWatts = (Math.Abs(CapacityForEfficiency) - Math.Abs(he.ThermodynamicData.FinsSide.CapacityCurrent)) * 1000 * 3600;
            TubesThermodynamicData tspd = he.ThermodynamicData.TubesSide;

            double oldMassFlowrate, oldIncrement;
            // The first guess divides the shortfall by the current tube inlet/outlet enthalpy
            // difference.
            double massFlowrateIncrement_Kg_H = Math.Abs(he.ThermodynamicData.TubesSide.HIn - he.ThermodynamicData.TubesSide.HOutCurrent);    // Start increment is from HIn - HOut 
            massFlowrateIncrement_Kg_H = totalDeltaCapacityWatts / Math.Abs(massFlowrateIncrement_Kg_H);                                        // find the increment needed to satisfy the required efficiency

            double inTemp, outTemp;
            double prevHinIes = he.ThermodynamicData.TubesSide.HIn;
            double prevHoutIes = he.ThermodynamicData.TubesSide.HOutCurrent;
            // Each pass sets the water temperatures for the trial flow and recomputes the
            // temperature·specific-heat difference. It stops when the increment changes by 1% or
            // less between passes.
            do
            {
                oldMassFlowrate = he.ThermodynamicData.TubesSide.MassFlowRate;
                oldMassFlowrate += massFlowrateIncrement_Kg_H;
                (inTemp, outTemp) = SetWaterTempFromMassFlowrate(tspd, oldMassFlowrate);
                prevHinIes = inTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, inTemp).SpecificHeat;
                prevHoutIes = outTemp * InternalFluids.Get(tspd.Fluid.Id, tspd.MixtureConcentrationByMass).GetStateFromPressTemp(tspd.PressureAtFluidInletInPa - tspd.MaxPressureDrop * MIN_STEP_FOR_MASS_FLOWRATE, outTemp).SpecificHeat;
                oldIncrement = massFlowrateIncrement_Kg_H;

                massFlowrateIncrement_Kg_H = totalDeltaCapacityWatts / Math.Abs(prevHinIes - prevHoutIes);
            } while (Math.Abs(oldIncrement - massFlowrateIncrement_Kg_H) / massFlowrateIncrement_Kg_H > 0.01);   // Another 1% before taking a reasonable value for the flow rate

            // The increment is raised to at least 5% of the trial flow and at least 100. Example:
            // flow 2000 with a computed 300 and trial flow 2300 keeps 300, since 115 and 100 are
            // smaller.
            massFlowrateIncrement_Kg_H = Math.Max(massFlowrateIncrement_Kg_H, Math.Max(oldMassFlowrate * 0.05, MIN_STEP_FOR_MASS_FLOWRATE));
            // Steps above half the current flow are refused. Example: flow 150 with computed 20 is
            // raised to 100, which exceeds 75, so the method returns false.
            if (massFlowrateIncrement_Kg_H > he.ThermodynamicData.TubesSide.MassFlowRate * 0.5)
            {// Step too relevant (> 50%)
                return false;
            }

            he.ThermodynamicData.TubesSide.MassFlowRate += massFlowrateIncrement_Kg_H;      // final mass flow rate
            he.ThermodynamicData.TubesSide.SecondInput = he.ThermodynamicData.TubesSide.MassFlowRate;
            (inTemp, outTemp) = SetWaterTempFromMassFlowrate(tspd, he.ThermodynamicData.TubesSide.MassFlowRate);
            // The supply side takes the higher of the two water temperatures as its tube inlet and
            // the exhaust side the lower.
            if (IsCalculationOnSupply)
            {
                he.ThermodynamicData.TubesSide.InletTemp = Math.Max(inTemp, outTemp);
                he.ThermodynamicData.TubesSide.FirstInput = Math.Max(inTemp, outTemp);
            }
            else
            {
                he.ThermodynamicData.TubesSide.InletTemp = Math.Min(inTemp, outTemp);
                he.ThermodynamicData.TubesSide.FirstInput = Math.Min(inTemp, outTemp);
            }
            return true;
        }

        /// <summary>
        /// Guess row count
        /// </summary>
        /// <returns></returns>
        private int GuessRowsCount()
        {
            // Up to 50% one row is guessed, up to 65% six rows, and above that ten. Exactly 50
            // matches the first range, so it gives 1.
            if (AlvaNix.Utils.IsBetween(RequiredEfficiency, 0, 50, 0.01))
                return 1;
            if (AlvaNix.Utils.IsBetween(RequiredEfficiency, 50, 65, 0.01))
                return 6;
            return 10;
        }

        /// <summary>
        /// Is the efficiency checks
        /// </summary>
        /// <param name="capacity">The capacity to compare to required capacity</param>
        /// <returns></returns>
        private bool IsEfficiencySatisfied(double capacity)
        {
            // Absolute values let the same test work for heating and cooling targets, whose
            // capacities have opposite signs.
            return Math.Abs(capacity) >= Math.Abs(CapacityForEfficiency);
        }

        /// <summary>
        /// Convergence on water temp
        /// </summary>
        /// <param name="supply">The supply hes</param>
        /// <param name="exhaust">The exhaust hes</param>
        /// <param name="toll">The toll</param>
        public void ConvergenceOnWaterTemp(HeatExchanger supply, HeatExchanger exhaust, double toll = 0.005)
        {
            double inletTempWater, deltaTemp;
            int breakingIndex;
            // The first water inlet guess is the midpoint of the exhaust air inlet and the air
            // outlet target. With 5, 25 and 60%: target 17, so water 21. With RequiredEfficiency 0
            // the guess is the mean of the two air inlets, 15.
            if (CalcGoal != RsCalculationGoal.Rating)
            {
                double outletTempForEfficiency = GetOutletTempForEfficiency(supply.ThermodynamicData.FinsSide.InletTemp, supply.ThermodynamicData.FinsSide.InletTemp,
                    exhaust.ThermodynamicData.FinsSide.InletTemp, RequiredEfficiency);

                deltaTemp = (exhaust.ThermodynamicData.FinsSide.InletTemp - outletTempForEfficiency) / 2;
                inletTempWater = exhaust.ThermodynamicData.FinsSide.InletTemp - deltaTemp;
            }
            else
            {
                // For rating the guess is 1.5 K inside the exhaust air inlet: below it in winter,
                // above it otherwise.
                inletTempWater = exhaust.ThermodynamicData.FinsSide.InletTemp + (IsWinterMode ? -1.5 : 1.5);
            }
            breakingIndex = 0;
            do
            {

                breakingIndex++;
                // Supply tube inlet receives the current guess, which is the exhaust tube outlet
                // from the previous pass.
                supply.ThermodynamicData.TubesSide.InletTemp = inletTempWater;
                supply.ThermodynamicData.TubesSide.FirstInput = inletTempWater;
                try
                {
                    ThermoSolverFactory.Create(supply).Solve();
                    supply.ComputeConstructiveVariables(supply.OverallLength, supply.OverallHeight, supply.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                }
                catch (ThermodynamicException)
                {
                    // After a thermodynamic failure the supply inlet is scaled by 1.01 and solved
                    // once more. A second failure propagates.
                    supply.ThermodynamicData.TubesSide.InletTemp *= 1.01;
                    ThermoSolverFactory.Create(supply).Solve();
                    supply.ComputeConstructiveVariables(supply.OverallLength, supply.OverallHeight, supply.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                }
                // The supply tube outlet feeds the exhaust tube inlet, closing one half of the
                // loop.
                exhaust.ThermodynamicData.TubesSide.InletTemp = supply.ThermodynamicData.TubesSide.OutletTempCurrent;
                exhaust.ThermodynamicData.TubesSide.FirstInput = supply.ThermodynamicData.TubesSide.OutletTempCurrent;
                try
                {
                    ThermoSolverFactory.Create(exhaust).Solve();
                    exhaust.ComputeConstructiveVariables(exhaust.OverallLength, exhaust.OverallHeight, exhaust.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                }
                catch (ThermodynamicException)
                {
                    // Here the retry adds 1.01 to the exhaust inlet temperature, unlike the supply
                    // retry, which scales it.
                    exhaust.ThermodynamicData.TubesSide.InletTemp += 1.01;
                    ThermoSolverFactory.Create(exhaust).Solve();
                    exhaust.ComputeConstructiveVariables(exhaust.OverallLength, exhaust.OverallHeight, exhaust.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                }
                // The loop stops when the supply inlet and the new exhaust outlet agree within
                // toll, or after 50 passes. There is no error if it has not converged.
                inletTempWater = exhaust.ThermodynamicData.TubesSide.OutletTempCurrent;
            } while (Math.Abs(supply.ThermodynamicData.TubesSide.InletTemp - inletTempWater) > toll && breakingIndex < 50);
        }

        /// <summary>
        /// Convergence on wateron all Systems.
        /// </summary>
        /// <param name="supplies">Supply HEs array.</param>
        /// <param name="exhausts">Exhaust HEs array</param>
        /// <param name="toll">Maximum toll. Default is 0.005</param>
        public void SystemConvergenceOnWaterTemp(IEnumerable<HeatExchanger> supplies, IEnumerable<HeatExchanger> exhausts, double toll = 0.005)
        {
            // Every mixed temperature below is weighted by each exchanger's flow over the total
            // supply flow. Example: supplies at 600 and 400 with outlets 20 and 18 mix to 19.2.
            double totalWaterFlowRate = supplies.Sum(v => v.ThermodynamicData.TubesSide.MassFlowRate);
            double solarSiteOut = exhausts.Sum(v => v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate);

            double inletTempWater = supplies.Sum(v => v.ThermodynamicData.TubesSide.InletTemp * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate);
            double solarEstIn = supplies.Sum(v => v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate);
            double solarSiteIn = exhausts.Sum(v => v.ThermodynamicData.TubesSide.InletTemp * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate);
            int breakingIndex = 0;
            // The loop runs at most 50 passes.
            while ((Math.Abs(inletTempWater - solarSiteOut) > toll || Math.Abs(solarEstIn - solarSiteIn) > toll) && breakingIndex < 50)
            {
                breakingIndex++;

                solarEstIn = solarSiteIn = 0;
                foreach (var v in supplies)
                {
                    // Every supply gets the same inlet, the mixed exhaust outlet from the previous
                    // pass.
                    v.ThermodynamicData.TubesSide.InletTemp = inletTempWater = solarSiteOut;
                    v.ThermodynamicData.TubesSide.FirstInput = inletTempWater = solarSiteOut;
                    try
                    {
                        ThermoSolverFactory.Create(v).Solve();
                        v.ComputeConstructiveVariables(v.OverallLength, v.OverallHeight, v.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    catch (ThermodynamicException)
                    {
                        v.ThermodynamicData.TubesSide.InletTemp *= 1.01;
                        ThermoSolverFactory.Create(v).Solve();
                        v.ComputeConstructiveVariables(v.OverallLength, v.OverallHeight, v.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    // After all supplies are solved, solarEstIn holds their mixed outlet, which
                    // then feeds every exhaust.
                    solarEstIn += v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate;
                }

                solarSiteOut = 0;
                foreach (var v in exhausts)
                {
                    // Every exhaust gets the mixed supply outlet as its inlet, and solarSiteOut
                    // collects their mixed outlet for the next pass.
                    v.ThermodynamicData.TubesSide.InletTemp = solarEstIn;
                    v.ThermodynamicData.TubesSide.FirstInput = solarEstIn;
                    try
                    {
                        ThermoSolverFactory.Create(v).Solve();
                        v.ComputeConstructiveVariables(v.OverallLength, v.OverallHeight, v.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    catch (ThermodynamicException)
                    {
                        v.ThermodynamicData.TubesSide.InletTemp *= 1.01;

                        ThermoSolverFactory.Create(v).Solve();
                        v.ComputeConstructiveVariables(v.OverallLength, v.OverallHeight, v.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                    }
                    solarSiteOut += v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate;
                }
                // solarEstIn is zeroed here and solarSiteIn is not refilled inside the loop. From
                // the second test on, only the gap between inletTempWater and solarSiteOut decides
                // whether the loop goes on.
                solarEstIn = 0;
            }
        }

        /// <summary>
        /// Check if two heat exchangers are equals for Unbalaced Air Flow
        /// </summary>
        /// <param name="supplyForEff">The given Supply</param>
        /// <param name="exhaustForEff">The given Exhaust</param>
        /// <returns></returns>
        private bool AreSupplyExhaustEquals(HeatExchanger supplyForEff, HeatExchanger exhaustForEff)
        {
            // Geometry is compared with == and fin pitch exactly. Only if both match are face
            // areas compared.
            if (supplyForEff.Geometry == exhaustForEff.Geometry && supplyForEff.FinsData.FinPitch == exhaustForEff.FinsData.FinPitch)
            {
                double finnedLengthSupply = supplyForEff.DimensioningType.HasOverallLength() ? supplyForEff.OverallLength : supplyForEff.FinnedLength;
                double finnedHeightSupply = supplyForEff.DimensioningType.HasOverallHeight() ? supplyForEff.OverallHeight : supplyForEff.FinnedHeight;

                double finnedLengthExhaust = exhaustForEff.DimensioningType.HasOverallLength() ? exhaustForEff.OverallLength : exhaustForEff.FinnedLength;
                double finnedHeightExhaust = exhaustForEff.DimensioningType.HasOverallHeight() ? exhaustForEff.OverallHeight : exhaustForEff.FinnedHeight;

                // Face areas use overall dimensions where the dimensioning type has them and
                // finned ones otherwise. They must match within the 0.01 tolerance given to
                // AreSimilar.
                return AlvaNix.Utils.AreSimilar(finnedLengthSupply * finnedHeightSupply, finnedLengthExhaust * finnedHeightExhaust, 0.01, true, true);
            }
            return false;
        }

        /// <summary>
        /// Moves the given inlet by efficiency percent of the exhaust-minus-supply span. Example:
        /// (5, 5, 25, 60) gives 5 + 0.6·20 = 17.
        /// </summary>
        private double GetOutletTempForEfficiency(double inletTemp, double inletTempSupply, double inletTempExhaust, double efficiency)
        {
            // efficiency is a percentage here, while CalculateEfficiency returns a fraction.
            return efficiency / 100.0 * (inletTempExhaust - inletTempSupply) + inletTemp;
        }

        /// <summary>
        /// Gets the recovery system efficiency.
        /// </summary>
        public double GetRecoverySystemEfficiency()
        {
            return CalculateEfficiency(Supply, Exhaust);
        }

        /// <summary>
        /// Gets the recovery system ERP efficiency. ERP balanced!
        /// </summary>
        public double GetRecoverySystemERPEfficiency()
        {
            // kAF is the mean of 1 and the supply/exhaust flow ratio, and it only raises the
            // result. A ratio of 1.2 gives 1.1, so 0.62 becomes 0.682. A ratio of 0.9 gives 0.95,
            // so the factor stays 1.
            double kAF = (1.0 + Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate) / 2.0;
            return GetRecoverySystemERPUnblanacedEfficiency() * ( kAF > 1 ? kAF : 1.0);
        }

        /// <summary>
        /// Gets the recovery system ERP efficienct. ERP unbalaced!
        /// </summary>
        public double GetRecoverySystemERPUnblanacedEfficiency()
        {
            // ERPSupply and ERPExhaust exist only after GetConfiguration has run an ERP
            // configuration.
            return CalculateEfficiency(ERPSupply, ERPExhaust);
        }   

        /// <summary>
        /// Calculate the efficiency of the heat exchangers where the supply and exhausts have different inlet air temperatures
        /// </summary>
        /// <param name="supply">The supplies to calculate efficiency for</param>
        /// <param name="exhaust">The exhausts to calculate efficiency for</param>
        /// <returns>The efficiency</returns>
        public double CalculateEfficiency(HeatExchanger supply, HeatExchanger exhaust)
        {
            // Returns a fraction: supply air temperature rise over the inlet span. Example: supply
            // 5 to 17 with exhaust at 25 gives 12/20 = 0.6. Equal air inlets make the denominator
            // zero.
            return  (supply.ThermodynamicData.FinsSide.OutletTempCurrent - supply.ThermodynamicData.FinsSide.InletTemp) /
                    ( exhaust.ThermodynamicData.FinsSide.InletTemp - supply.ThermodynamicData.FinsSide.InletTemp);
        }

        /// <summary>
        /// Split "Normal" RS in order to buil the many Normal RS. Version Number needs to be updated in order to be consistent
        /// </summary>
        /// <param name="keepCircsNr">True if count of circuits needs to be keeped</param>
        /// <param name="equivalentHE">The equivalent he</param>
        /// <param name="hes">Hes</param>
        public void SplitParellelResult(IEnumerable<KeyValuePair<HeatExchanger, RsGraphData>> hes, HeatExchanger equivalentHE, bool keepCircsNr, bool isForAntiFreezing = false)
        {
            // Each parallel exchanger is solved as a rating at the equivalent's tube inlet
            // temperature, with a share of its flow.
            foreach (var pair in hes)
            {
                var he = pair.Key;

                he.CircuitData.IsHighEfficiencyCircuitation = equivalentHE.CircuitData.IsHighEfficiencyCircuitation;

                // Rows follow the equivalent unless the goal is Rating.
                if (CalcGoal != RsCalculationGoal.Rating)
                    he.RowsCount = equivalentHE.RowsCount;
                // A single exchanger takes the equivalent's circuits. With several, circuits are
                // zeroed unless keepCircsNr keeps each one's own.
                if (hes.Count() == 1)
                    he.CircuitsCount = equivalentHE.CircuitsCount;
                else if (!keepCircsNr)
                {
                    he.CircuitsCount = 0;
                }
                he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
                // The anti-freezing run copies the equivalent's air inlet temperature and humidity
                // onto each exchanger.
                if (isForAntiFreezing)
                {
                    he.ThermodynamicData.FinsSide.InletTemp = equivalentHE.ThermodynamicData.FinsSide.InletTemp;
                    he.ThermodynamicData.FinsSide.InletHumidity = equivalentHE.ThermodynamicData.FinsSide.InletHumidity;
                }

                he.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
                he.ThermodynamicData.TubesSide.InletTemp = equivalentHE.ThermodynamicData.TubesSide.InletTemp;
                he.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
                double factor;
                // With several exchangers, the flow share is this exchanger's air-side duty over
                // the equivalent's, both measured down to the equivalent's outlet enthalpy.
                if (hes.Count() == 1)
                    factor = 1.0;
                else
                    factor = he.ThermodynamicData.FinsSide.DryAirFlowRate * (he.ThermodynamicData.FinsSide.HIn - equivalentHE.ThermodynamicData.FinsSide.HOutCurrent) / (equivalentHE.ThermodynamicData.FinsSide.DryAirFlowRate * (equivalentHE.ThermodynamicData.FinsSide.HIn - equivalentHE.ThermodynamicData.FinsSide.HOutCurrent));

                // A share in (0, 1] is used as is. Other values are clamped to 0.1 to 0.9. Example
                // with 1000: share 0.4 gives 400, 1.3 gives 900, and −0.2 or 0 give 100.
                he.ThermodynamicData.TubesSide.MassFlowRate = equivalentHE.ThermodynamicData.TubesSide.MassFlowRate * (factor > 0.0 && factor <= 1.0 ? factor : Math.Min(0.9, Math.Max(0.1, factor)));
                he.ThermodynamicData.TubesSide.SecondInput = he.ThermodynamicData.TubesSide.MassFlowRate;

                try
                {
                    var solver = ThermoSolverFactory.Create(he);
                    solver.Solve();

                    he.ComputeConstructiveVariables(he.OverallLength, he.OverallHeight, he.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
                }
                catch (ThermodynamicException e)
                {
                    // The failure is tagged with this exchanger's graph Id, copying the first
                    // outcome if there is one, and then rethrown.
                    if (e.Outcomes.Count() > 0)
                    {
                        var outcome = e.Outcomes.First();
                        e.Outcomes.Add(new ValidationOutcome(outcome.Outcome, outcome.OutcomeCode, pair.Value.Id, outcome.Parameters));
                    }
                    else
                        e.Outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, e.Message, pair.Value.Id));
                    throw;
                }
            }
        }

        public double CalculateAntiFreezingPoint()
        {

            // The search runs on duplicates. Supply and Exhaust change only if a temperature is
            // found.
            var tryHE = Supply.Duplicate();
            var tryEx = Exhaust.Duplicate();
            // The search limit is the lower of the supply's minimum operating temperature and its
            // fluid freezing point.
            double freezingPoint = Math.Min(Supply.OperatingConditions.MinTemp, Supply.ThermodynamicData.TubesSide.FluidFreezingPoint);

            tryHE.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            tryHE.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            tryHE.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            // The search starts with supply air at −5.
            tryHE.ThermodynamicData.FinsSide.InletTemp = -5.0;

            tryEx.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            tryEx.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            tryEx.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;

            int breakingIndex = 0;
            do
            {
                breakingIndex++;
                ConvergenceOnWaterTemp(tryHE, tryEx, 0.1);
                // Supply air inlet moves by twice the exhaust air outlet's distance from 1.5. An
                // outlet of 3.0 moves −5 to −8, and an outlet of 0.5 moves it to −3. Falling below
                // the limit returns NaN.
                tryHE.ThermodynamicData.FinsSide.InletTemp -= 2.0 * (tryEx.ThermodynamicData.FinsSide.OutletTempCurrent - 1.5);
                if (tryHE.ThermodynamicData.FinsSide.InletTemp < freezingPoint)
                    return double.NaN;
            } while (Math.Abs(tryEx.ThermodynamicData.FinsSide.OutletTempCurrent - 1.5) > 0.01 && breakingIndex < 100);

            // After the 100-pass search, the loop is converged again with the default tolerance
            // before results are copied.
            ConvergenceOnWaterTemp(tryHE, tryEx);

            // The returned efficiency is computed on the real exchangers after they receive the
            // duplicates' results.
            Supply.CopySolverResultsFrom(tryHE);
            Exhaust.CopySolverResultsFrom(tryEx);

            return CalculateEfficiency(Supply, Exhaust); ;
        }

        /// <summary>
        /// Split into parcels an Heat Exchanger depending on Overall Length. Version Number needs to be updated in order to be consistent
        /// </summary>
        /// <param name="he">The input Heat Exchanger</param>
        /// <param name="needHighEffCirc">True if a circuit needs to be changed for high efficiency</param>
        /// <param name="heCount">The splitted supplies</param>
        public List<HeatExchanger> SplitSeriesHeatExchanger(HeatExchanger he, bool needHighEffCirc, int heCount = 0)
        {
            int heRowsCount;
            int rows, rowsLeft, heRows;
            double rowsRatio;
            int count = 0;

            bool validateHes = false;

            // Without a count, sections = rows / allowed rows per section, rounded up: 14 rows
            // with 6 allowed gives 3. With a count, the rows per section are the rows / count,
            // rounded up: 14 over 3 gives 5.
            if (heCount == 0)
            {
                heRowsCount = he.Geometry.GetMaxVDIAllowableRows(he.FinsData.FinPitch);
                rows = (int)Math.Ceiling(he.RowsCount / (double)heRowsCount);
            }
            else
            {
                rows = heCount;
                heRowsCount = (int)Math.Ceiling(he.RowsCount / (double)rows);
            }

            double maxPressureDrop;
            List<HeatExchanger> heList = new List<HeatExchanger>(rows);
            double dependantTemperature = he.ThermodynamicData.FinsSide.OutletTempCurrent;
            double firstInputTemp = he.ThermodynamicData.TubesSide.InletTemp;
            double tubesFirstTemp = 0;
            // An exchanger that already fits one section is returned in the list unsplit.
            if (he.RowsCount <= heRowsCount)
            {
                heList.Add(he);	// if the number of rows into HE is ok go wiht that.
                validateHes = true;
            }
            // At most two attempts run. The second adds one row per section to the rows to place,
            // giving the air more surface.
            while (!validateHes && count < 2)
            {
                var tryHE = he.Clone();
                tryHE.ResetVersion(tryHE.VersionNumber, false, false, false, false);
                // tryHE is reused across sections, so each section starts from the previous one's
                // solved state.
                rowsLeft = tryHE.RowsCount + count * rows;
                heList = new List<HeatExchanger>(heList.Count());

                // The maximum tube pressure drop is shared equally among the sections.
                maxPressureDrop = he.ThermodynamicData.TubesSide.MaxPressureDrop / rows;
                for (int i = 0; i < rows; i++)
                {
                    tryHE.DimensioningType = DimensioningType.FinnedLengthHeight;
                    tryHE.IsManualHeadersSelection = true;
                    tryHE.ThermodynamicData.TubesSide.MaxPressureDrop = maxPressureDrop;
                    double firstInputTempOut;

                    // Later sections take air from the previous outlet. Their tube outlet is the
                    // previous section's tube inlet, so the liquid runs against the air from
                    // section to section.
                    if (i != 0)
                    {
                        tryHE.ThermodynamicData.FinsSide.InletTemp = tryHE.ThermodynamicData.FinsSide.OutletTempCurrent;
                        tryHE.ThermodynamicData.FinsSide.InletHumidity = tryHE.ThermodynamicData.FinsSide.RHOutCurrent;
                        tryHE.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;
                        firstInputTempOut = tryHE.ThermodynamicData.TubesSide.InletTemp;
                    }
                    else
                        firstInputTempOut = he.ThermodynamicData.TubesSide.OutletTempCurrent;

                    // Since is an okkam equivalent we may get a not perfect result with UTA all Coils, so we need to recalculate a correct thermal solution.
                    if (i != rows - 1)
                    {
                        // Rows are the remaining rows over the remaining sections, rounded, plus
                        // the attempt count, capped per section. Example: 14 rows in 3 sections
                        // with a cap of 6 gives 5, then 9/2 = 4.5, which rounds to even 4, and the
                        // last section takes 5.
                        rowsRatio = rowsLeft / (double)(rows - i);
                        heRows = (int)Math.Min(heRowsCount, Math.Round(rowsRatio) + count);
                        if (Math.Round(rowsRatio) + count > heRowsCount)
                            rowsLeft -= (int)Math.Round(rowsRatio) + count - heRowsCount;

                        GetResultFromRatingOutTemp(tryHE, heRows, needHighEffCirc, firstInputTempOut);
                        tubesFirstTemp = tryHE.ThermodynamicData.TubesSide.InletTemp;
                    }
                    else
                    {
                        // The last section is solved for the original air outlet, with the
                        // original tube inlet and the previous section's tube inlet as its outlet.
                        heRows = Math.Min(heRowsCount, rowsLeft);
                        GetResultTemperatureInTemp(tryHE, heRows, firstInputTemp, dependantTemperature, tubesFirstTemp, needHighEffCirc);
                    }
                    tryHE.DimensioningType = he.DimensioningType;
                    tryHE.IsManualHeadersSelection = he.IsManualHeadersSelection;
                    tryHE.ComputeSign();
                    heList.Add(tryHE.Clone());

                    rowsLeft -= heRows;
                }
                // Rows that are not exactly used up stop the split with HeRowsProblems.
                if (rowsLeft != 0)
                    throw new HeatExchangerException("HeRowsProblems");

                // The gap is signed, so a last section that ends beyond a positive target also
                // passes. If both attempts fail, the last list is still returned.
                validateHes = (dependantTemperature - tryHE.ThermodynamicData.FinsSide.OutletTempCurrent) / dependantTemperature < 0.05; // check that deltaTair < 5% (pag.30 HP-final.pdf)

                count++;
            }
            
            // Every returned exchanger, including an unsplit one, gets its version reset.
            foreach(var hexchg in heList)
                hexchg.ResetVersion(hexchg.VersionNumber, false, false, false, false);

            return heList;
        }

        /// <summary>
        /// Split present heat exchanger into other heat exchanger given solution
        /// </summary>
        public List<HeatExchanger> SplitHEFirstSectionGivenTOBECHECKED(HeatExchanger first, HeatExchanger other, int heCount, bool needHighEffCirc)
        {
            // rows starts at 0 and is what the first GetResultTemperatureOutTemp call receives on
            // the first attempt.
            int rows = 0;
            int rowsLeft, rowsHE;
            int count = 0;
            bool validateHes = false;

            double dependantTemperature = other.ThermodynamicData.FinsSide.OutletTempCurrent;
            double firstInputTemp = other.ThermodynamicData.TubesSide.InletTemp;
            double tubesFirstTemp = other.ThermodynamicData.TubesSide.OutletTempCurrent;
            double outputTemp = first.ThermodynamicData.FinsSide.OutletTempCurrent;
            double rowsRatio;

            List<HeatExchanger> heList = new List<HeatExchanger>(heCount);

            // Equiped antifreeze at start first = air manager.
            while (!validateHes && count < 2)
            {
                // As in SplitSeriesHeatExchanger, the second attempt adds one row per section to
                // the rows to place.
                rowsLeft = other.RowsCount + count * heCount;
                heList = new List<HeatExchanger>(heList.Count());
                first.ThermodynamicData.FinsSide.InletTemp = other.ThermodynamicData.FinsSide.InletTemp;
                first.ThermodynamicData.FinsSide.InletHumidity = other.ThermodynamicData.FinsSide.InletHumidity;

                // other is solved for first's air outlet, with other's original tube outlet passed
                // as the water value. first is then listed as the first section.
                GetResultTemperatureOutTemp(other, rows, tubesFirstTemp, outputTemp, needHighEffCirc);
                heList.Add(first);

                rowsLeft -= first.RowsCount;
                // Rows per remaining section are the remaining rows over heCount, rounded up. The
                // loop below adds heCount − 1 more sections, so the list ends with heCount
                // entries.
                rowsHE = (int)Math.Ceiling(rowsLeft / (double)heCount);
                var tryHE = other.Duplicate();

                tryHE.ThermodynamicData.FinsSide.InletTemp = first.ThermodynamicData.FinsSide.OutletTempCurrent;
                tryHE.ThermodynamicData.FinsSide.InletHumidity = first.ThermodynamicData.FinsSide.RHOutCurrent;
                var firstInputTempOut = first.ThermodynamicData.TubesSide.InletTemp;

                // Each later section takes air and tube values from the one before it, and the
                // last one is solved for other's original air outlet.
                for (int i = 1; i < heCount; i++)
                {
                    tryHE.DimensioningType = DimensioningType.FinnedLengthHeight;
                    tryHE.IsManualHeadersSelection = true;

                    if (i != heCount - 1)
                    {
                        // Since is an okkam equivalent we may get a not perfect result with UTA all Coils, so we need to recalculate a correct thermal solution.
                        rowsRatio = rowsLeft / (double)(heCount - i);
                        rows = (int)Math.Min(rowsHE, Math.Round(rowsRatio) + count);
                        if (Math.Round(rowsRatio) + count > rowsHE)
                            rowsLeft -= (int)Math.Round(rowsRatio) + count - rowsHE;
                        GetResultFromRatingOutTemp(tryHE, rows, needHighEffCirc, firstInputTempOut);
                        tubesFirstTemp = tryHE.ThermodynamicData.TubesSide.InletTemp;
                    }
                    else
                    {
                        rows = Math.Min(rowsHE, rowsLeft);
                        GetResultTemperatureInTemp(tryHE, rows, firstInputTemp, dependantTemperature, tubesFirstTemp, needHighEffCirc);
                    }
                    tryHE.ComputeSign();

                    tryHE.DimensioningType = other.DimensioningType;
                    tryHE.IsManualHeadersSelection = other.IsManualHeadersSelection;

                    // A copy of tryHE is added for every section.
                    heList.Add(tryHE.Clone());
                    rowsLeft -= rows;
                    tryHE.ThermodynamicData.FinsSide.InletTemp = tryHE.ThermodynamicData.FinsSide.OutletTempCurrent;
                    tryHE.ThermodynamicData.FinsSide.InletHumidity = tryHE.ThermodynamicData.FinsSide.RHOutCurrent;
                    firstInputTempOut = tryHE.ThermodynamicData.TubesSide.InletTemp;
                }

                // Row bookkeeping and the 5% air check follow the same rules as in
                // SplitSeriesHeatExchanger.
                if (rowsLeft != 0)
                    throw new HeatExchangerException("HeRowsProblems");

                // Verifico la deltaTair non sia maggiore del 5%.
                validateHes = (dependantTemperature - tryHE.ThermodynamicData.FinsSide.OutletTempCurrent) / dependantTemperature < 0.05;

                count++;
            }
            return heList;
        }

        /// <summary>
        /// Gets HE result from Rating for firstInputTemp = OutTemp
        /// </summary>
        /// <param name="he">HE to be rated</param>
        /// <param name="startHERows">Rows count to set</param>
        /// <param name="needHighEffCirc">True if needs high efficiency circuitation</param>
        /// <param name="firstInputTemp">thhe first temp input</param>
        private void GetResultFromRatingOutTemp(HeatExchanger he, int startHERows, bool needHighEffCirc, double firstInputTemp)
        {
            // Rates a section with fixed rows and zero circuits, using the given temperature as
            // the tube outlet input.
            he.RowsCount = startHERows;
            he.CircuitsCount = 0;
            he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.OutletTemp;

            he.ThermodynamicData.TubesSide.FirstInput = firstInputTemp;

            he.ThermodynamicData.TubesSide.OutletTempCurrent = firstInputTemp;
            ThermoSolverFactory.Create(he).Solve();

            he.ComputeConstructiveVariables(he.OverallLength, he.OverallHeight, he.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
        }

        /// <summary>
        /// Gets HE result from Rating for firstInputTemp = InTemp
        /// </summary>
        /// <param name="he">HE to be rated</param>
        /// <param name="startHERows">Rows count to set</param>
        /// <param name="designInTempWater">Inlet temp for tubes</param>
        /// <param name="designOutTempAir">Outlet temp for fins</param>
        /// <param name="designOutTempWater">Outlet temp for tubes</param>
        /// <param name="needHighEffCirc">True if needs high efficiency circuitation</param>
        private void GetResultTemperatureInTemp(HeatExchanger he, int startHERows, double designInTempWater, double designOutTempAir, double designOutTempWater, bool needHighEffCirc)
        {
            // Row and circuit counts are zeroed, and the section is solved for the given air
            // outlet with the given tube inlet. The tube outlet value is seeded before the solve.
            he.RowsCount = 0;
            he.CircuitsCount = 0;
            he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Temperature;
            he.ThermodynamicData.FinsSide.OutletTempCurrent = designOutTempAir;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            he.ThermodynamicData.TubesSide.InletTemp = designInTempWater;
            he.ThermodynamicData.TubesSide.FirstInput = designInTempWater;
            he.ThermodynamicData.TubesSide.OutletTempCurrent = designOutTempWater;
            ThermoSolverFactory.Create(he).Solve();

            he.ComputeConstructiveVariables(he.OverallLength, he.OverallHeight, he.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
        }

        /// <summary>
        /// Gets HE result from Rating for firstInputTemp = OutTemp
        /// </summary>
        /// <param name="he">HE to be rated</param>
        /// <param name="startHERows">Rows count to set</param>
        /// <param name="designOutTempWater">Outlet temp for tubes</param>
        /// <param name="designOutTempAir">Outlet temp for fins</param>
        /// <param name="needHighEffCirc">True if needs high efficiency circuitation</param>
        private void GetResultTemperatureOutTemp(HeatExchanger he, int startHERows, double designOutTempWater, double designOutTempAir, bool needHighEffCirc)
        {
            // Row and circuit counts are zeroed, and the section is solved for the given air
            // outlet, with outlet temperature chosen as the first tube input type.
            he.RowsCount = 0;
            he.CircuitsCount = 0;
            he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Temperature;

            he.ThermodynamicData.FinsSide.OutletTempCurrent = designOutTempAir;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.OutletTemp;  // KO

            he.ThermodynamicData.TubesSide.InletTemp = designOutTempWater; // KO

            ThermoSolverFactory.Create(he).Solve();

            he.ComputeConstructiveVariables(he.OverallLength, he.OverallHeight, he.OverallDepth, false, false, false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
        }
    }
}
