/*
 * Sizes and rates a supply coil and an exhaust coil joined by one closed liquid loop, so that the
 * checked air side reaches a required efficiency or outlet temperature, or so that both coils are
 * simply rated. The constructor turns the goal into a target air outlet temperature and a target
 * capacity. GetConfiguration then searches rows, circuits and tube mass flow on clones, copies the
 * values it finds onto Supply and Exhaust, and iterates the loop until the tube temperatures
 * agree. Most methods modify the HeatExchanger objects passed to them. Other public methods derive
 * efficiencies from stored results, share an equivalent result among parallel coils, find the
 * anti-freezing point and split deep coils into sections in series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyreLix;
using AlvaNix;

namespace QuareTro
{
    /// <summary>
    /// Call the constructor first, then GetConfiguration. GetRecoverySystemEfficiency and the ERP
    /// getters read ResultSupply, ResultExhaust and the ERP results, which stay null until
    /// GetConfiguration has run; the ERP results are filled only in ERP mode.
    /// </summary>
    public class RecoverySystemSolver
    {
        #region General constants definition
        /// <summary>
        /// With an ERP efficiency type, the constructor uses these two fixed values in place of the
        /// coils' real air inlet temperatures, which gives a 20 K span for the target calculation.
        /// </summary>
        public const double INLET_TEMP_FOR_ERP_SUPPLY = 5;              // [°C]
        public const double INLET_TEMP_FOR_ERP_EXHAUST = 25;            // [°C]
        /// <summary>
        /// Lower bound for each tube mass flow step in GetIncrementForMassFlowRate. The step is at
        /// least the larger of this value and 5% of the trial flow.
        /// </summary>
        public const double MIN_STEP_FOR_MASS_FLOWRATE = 100;           // [kg/h]
        /// <summary>
        /// Upward row searches run while the row count is below this value, so 24 is the deepest
        /// coil tried, and the iteration at 24 is flagged as the last one.
        /// </summary>
        public const int END_ROWS = 25;
        public const double DELTA_TEMP_TUBES = 2;                       // [°C]
        /// <summary>
        /// Added to a coil's SafetyOnSurface before a solve. SystemConvergenceOnWaterTemp,
        /// SplitParellelResult and GetResultTemperatureInTemp take it off again afterwards. Because
        /// the field is static, a change affects every instance.
        /// </summary>
        public static double MARGIN_FOR_TOLERANCE_ON_EFFICIENCY = 0.0;
        /// <summary>
        /// When nonzero, it overrides the multDeltaTemp argument of GetParametersForEff, which
        /// callers pass as 0.95; zero keeps the argument.
        /// </summary>
        public static double MULTIPLIER_FOR_TUBES_FLOWRATE = 0.0;
        #endregion


        #region Private members

        /// <summary>
        /// Passed to every HESolverFactory.Create call, so cancellation reaches each coil rating.
        /// OptimizationCycleCircs rethrows OperationCanceledException rather than swallowing it.
        /// </summary>
        private readonly CancellationToken token;
        /// <summary>
        /// Passed as the count argument when ConvergenceOnWaterTemp and the row searches build
        /// solvers for the supply coil; rootExhaustsCount does the same for the exhaust coil.
        /// </summary>
        private readonly int rootSuppliesCount;
        private readonly int rootExhaustsCount;
        /// <summary>
        /// The constructor resets this to None for the Temperature goal, so IsERPEfficiency is
        /// false in that mode whatever value was passed in.
        /// </summary>
        private readonly EfficiencyType effType;
        #endregion

        #region Properties

        /// <summary>
        /// With Rating, the constructor returns before the targets are computed.
        /// RequiredEfficiency, TempOutForEfficiency and CapacityForEfficiency then keep their
        /// default of 0.
        /// </summary>
        public RsCalculationGoal CalcGoal { get; }

        // Heat exchanger properties
        public double RequiredEfficiency { get; }

        // Gettin bool for application
        public bool NeedHighEfficiencyCircuitation { get; }

        /// <summary>
        /// True for every type except None. It switches on the fixed 5 °C and 25 °C inlets, dry
        /// air, and the area-based choice of the checked side.
        /// </summary>
        public bool IsERPEfficiency { get => effType != EfficiencyType.None; }

        public double TempInSupplyForEff { get; }

        public double TempOutForEfficiency { get; }

        public double TempInForEfficiency { get; }

        public double TempInExhaustForEff { get; }

        /// <summary>
        /// Target duty in kW. Its sign follows the enthalpy difference of the checked side, and
        /// every comparison against it uses absolute values.
        /// </summary>
        public double CapacityForEfficiency { get; }

        /// <summary>
        /// Set from the supply solver after the loop convergence in GetConfigurationsForEfficiency.
        /// GetConfiguration then gives it to both coils, because one liquid stream passes through
        /// both.
        /// </summary>
        public double TubesMassFlowRateForEff { get; private set; }

        public int CircsCountForEffSupply { get; private set; }

        public int CircsCountForEffExhaust { get; private set; }

        public int RowsCountForEffSupply { get; private set; }

        public int RowsCountForEffExhaust { get; private set; }

        /// <summary>
        /// Uses the coils' real air inlet temperatures, even in ERP mode. Supply 5 °C with exhaust
        /// 22 °C gives winter; supply 30 °C with exhaust 24 °C gives summer.
        /// </summary>
        public bool IsWinterMode { get => Supply.ThermodynamicData.FinsSide.InletTemp < Exhaust.ThermodynamicData.FinsSide.InletTemp; }

        // Instead of having a winter flag, we check whether the calculation is ERP or not.
        // If it's ERP, we compute which heat exchanger has to be checked.
        public bool IsCalculationOnSupply
        {
            get
            {
                // Height and width are taken per DimensioningType. A type not listed leaves both
                // at 0, which makes that side's product 0 in the comparison below.
                double supplyH = 0; double supplyW = 0; double exhaustH = 0; double exhaustW = 0;

                switch (Supply.DimensioningType)
                {
                    case DimensioningType.FinnedLengthHeight:
                        supplyH = Supply.FinnedHeight;
                        supplyW = Supply.FinnedLength;
                        break;
                    case DimensioningType.OverallLengthHeight:
                        supplyH = Supply.OverallHeight;
                        supplyW = Supply.OverallLength;
                        break;
                    case DimensioningType.OverallLengthOnly:
                        supplyH = Supply.FinnedHeight;
                        supplyW = Supply.OverallLength;
                        break;
                    case DimensioningType.OverallHeightOnly:
                        supplyH = Supply.OverallHeight;
                        supplyW = Supply.FinnedLength;
                        break;
                    default:
                        break;
                }

                switch (Exhaust.DimensioningType)
                {
                    case DimensioningType.FinnedLengthHeight:
                        exhaustH = Exhaust.FinnedHeight;
                        exhaustW = Exhaust.FinnedLength;
                        break;
                    case DimensioningType.OverallLengthHeight:
                        exhaustH = Exhaust.OverallHeight;
                        exhaustW = Exhaust.OverallLength;
                        break;
                    case DimensioningType.OverallLengthOnly:
                        exhaustH = Exhaust.FinnedHeight;
                        exhaustW = Exhaust.OverallLength;
                        break;
                    case DimensioningType.OverallHeightOnly:
                        exhaustH = Exhaust.OverallHeight;
                        exhaustW = Exhaust.FinnedLength;
                        break;
                    default:
                        break;
                }


                // In ERP mode, the side with the smaller value of face area divided by fin pitch,
                // times dry air flow, is checked, and ties go to supply. For example, equal coils
                // with flows of 1000 and 1200 pick supply. Otherwise, winter picks supply and
                // summer picks exhaust.
                return IsERPEfficiency ? (supplyW * supplyH / Supply.FinsData.FinPitch) * Supply.ThermodynamicData.FinsSide.DryAirFlowRate <=
                    (exhaustW * exhaustH / Exhaust.FinsData.FinPitch) * Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate : IsWinterMode;
            }
        }

        /// <summary>
        /// When false, Rating mode sets both circuit counts to 0 so the solver chooses them.
        /// ConvergenceOnWaterTemp then keeps whatever count the first solve returns.
        /// </summary>
        private bool KeepCircuitsNumber { get; }

        public HeatExchanger Supply { get; }

        public HeatExchanger Exhaust { get; }

        /// <summary>
        /// Filled by GetConfiguration from the final loop convergence on Supply and Exhaust. The
        /// ERP results come from the search on the clones instead.
        /// </summary>
        public SolverResults ResultSupply { get; private set; }

        public SolverResults ResultExhaust { get; private set; }

        public SolverResults ERPResultSupply { get; private set; }

        public SolverResults ERPResultExhaust { get; private set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Same as the next constructor, but with no cancellation token.
        /// </summary>
        public RecoverySystemSolver(HeatExchanger supply, HeatExchanger exhaust, int rootSuppliesCount, int rootExhaustsCount,
            RsCalculationGoal calcGoal, double minEff = 0, double outTemp = double.NaN, EfficiencyType effTYPE = EfficiencyType.None, bool needHighEffCirc = true, bool keepCirsNr = false)
              : this(default(CancellationToken), supply, exhaust, rootSuppliesCount, rootExhaustsCount, calcGoal, minEff, outTemp, effTYPE, needHighEffCirc, keepCirsNr)
        {
        }

        /// <summary>
        /// Stores the inputs and, unless the goal is Rating, derives the target air outlet
        /// temperature and the target capacity. minEff is a percentage, and outTemp is used only by
        /// the Temperature goal. A TBD goal, an unexpected efficiency type, or an ERP_EN13053 air
        /// flow ratio out of range throws HeatExchangerException.
        /// </summary>
        public RecoverySystemSolver(CancellationToken token, HeatExchanger supply, HeatExchanger exhaust, int rootSuppliesCount, int rootExhaustsCount,
            RsCalculationGoal calcGoal, double minEff = 0, double outTemp = double.NaN, EfficiencyType effType = EfficiencyType.None,
            bool needHighEffCirc = true, bool keepCirsNr = false)
        {
            this.token = token;
            this.CalcGoal = calcGoal;
            this.Supply = supply;
            this.Exhaust = exhaust;
            this.rootSuppliesCount = rootSuppliesCount;
            this.rootExhaustsCount = rootExhaustsCount;
            this.effType = effType;
            this.NeedHighEfficiencyCircuitation = needHighEffCirc;
            this.KeepCircuitsNumber = keepCirsNr;

            #region Efficiency calculation

            double hin, hout;

            FinsThermodynamicData svfd = Supply.ThermodynamicData.FinsSide;
            FinsThermodynamicData exfd = Exhaust.ThermodynamicData.FinsSide;

            // ERP ratings use the fixed 5 °C supply and 25 °C exhaust inlets; all other ratings
            // use the coils' own air inlet temperatures.
            if (IsERPEfficiency)
            {
                TempInSupplyForEff = INLET_TEMP_FOR_ERP_SUPPLY;
                TempInExhaustForEff = INLET_TEMP_FOR_ERP_EXHAUST;
            }
            else
            {
                TempInSupplyForEff = supply.ThermodynamicData.FinsSide.InletTemp;
                TempInExhaustForEff = exhaust.ThermodynamicData.FinsSide.InletTemp;
            }

            switch (calcGoal)
            {
                case RsCalculationGoal.TBD:
                    throw new HeatExchangerException("CalcGoalNotSet");
                case RsCalculationGoal.Efficiency:
                    switch (effType)
                    {
                        // In reference to minEff which is the min required efficency in the RS and is calcoled on the inlet temperatures 
                        // and on the required capacity
                        case EfficiencyType.ERP:
                            RequiredEfficiency = minEff;
                            break;
                        //In this case the minEff is calculated from the required efficiency on EN REY
                        case EfficiencyType.ERP_EN13053:
                            // A supply-to-exhaust dry air flow ratio r between 1 and 1.5 divides
                            // minEff by (1 + r) / 2; for example, minEff 73 with r 1.2 gives 73 /
                            // 1.1 ≈ 66.4. A ratio between 0.67 and 1 keeps minEff. A ratio of
                            // exactly 1 gives the same value through either branch.
                            if (Utils.IsBetween(supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate, 1, 1.5, 0.001))
                            {
                                RequiredEfficiency = minEff / ((1 + (supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate)) / 2);
                            }
                            else if (Utils.IsBetween(supply.ThermodynamicData.FinsSide.DryAirFlowRate / exhaust.ThermodynamicData.FinsSide.DryAirFlowRate, 0.67, 1, 0.001))
                            {
                                RequiredEfficiency = minEff;
                            }
                            else
                            {
                                throw new HeatExchangerException("AirFlowNotInErpRange");
                            }
							break;
                        // Default case isn't erp
                        case EfficiencyType.None:
                            RequiredEfficiency = minEff;
                            break;
                        default:
                            throw new HeatExchangerException("EfficiencyTypeNotExpected");
                    }
                    break;
                // In this case the outTemp is the required outlet temperature of the HRV
                case RsCalculationGoal.Temperature:
                    // RequiredEfficiency stays 0 here, so GuessRowsCount and the first estimate in
                    // ConvergenceOnWaterTemp work from a zero efficiency.
                    TempOutForEfficiency = outTemp;
                    this.effType = EfficiencyType.None;
                    break;
                case RsCalculationGoal.Rating:
                    // Rating leaves every efficiency target at its default, so
                    // IsEfficiencySatisfied would accept any capacity.
                    return;
                default:
                    // Any other goal value falls through to the target computation with
                    // RequiredEfficiency at 0.
                    break;
            }

            FinsThermodynamicData svfdFounded;
            double Xintemp = 0, XOuttemp = 0;
            // The target outlet temperature and the humidity ratios come from the checked side.
            // svfdFounded records which side supplies the pressure and fluid data for the
            // enthalpies.
            if (IsCalculationOnSupply)
            {
                if (calcGoal != RsCalculationGoal.Temperature)
                    TempOutForEfficiency = GetOutletTempForEfficiency(TempInSupplyForEff, TempInSupplyForEff, TempInExhaustForEff, RequiredEfficiency);

                // ERP rates dry air, so both humidity ratios stay 0, matching the zero humidity
                // that GetConfigurationsForEfficiency sets on the clones.
                if (!IsERPEfficiency)
                {
                    Xintemp = svfd.XIn; //Only Supply!
                    XOuttemp = IsWinterMode ? Xintemp : Xintemp * 0.9; //Since Supply is the coldest, X is lower, so if is summer op is higher.
                }
                this.TempInForEfficiency = TempInSupplyForEff;
                svfdFounded = svfd;
            }

            else
            {
                if (calcGoal != RsCalculationGoal.Temperature)
                    TempOutForEfficiency = GetOutletTempForEfficiency(TempInExhaustForEff, -TempInSupplyForEff, -TempInExhaustForEff, RequiredEfficiency);

                if (!IsERPEfficiency)
                {
                    Xintemp = exfd.XIn;
                    XOuttemp = !IsWinterMode ? Xintemp * 0.9 : Xintemp;
                }
                this.TempInForEfficiency = TempInExhaustForEff;
                svfdFounded = exfd;
            }
            //Only exhaust H, depending if is erp or not, the heat capacity is lower or higher
            hin = Thermodynamics.GetGasHG(exfd.Fluid.Id, TempInForEfficiency + Constants.KELVIN, svfdFounded.WorkPressure - svfdFounded.PressureDrop / 1000,
                Xintemp, svfdFounded.Fluid.MolarFractionO2, svfdFounded.Fluid.MolarFractionN2, svfdFounded.Fluid.MolarFractionCO2, svfdFounded.Fluid.MolarFractionH2O);
            hout = Thermodynamics.GetGasHG(exfd.Fluid.Id, TempOutForEfficiency + Constants.KELVIN, svfdFounded.WorkPressure - svfdFounded.PressureDrop / 1000,
                XOuttemp, svfdFounded.Fluid.MolarFractionO2, svfdFounded.Fluid.MolarFractionN2, svfdFounded.Fluid.MolarFractionCO2, svfdFounded.Fluid.MolarFractionH2O);
            // Both enthalpies use the exhaust coil's fluid id, temperatures in kelvin, and the
            // checked side's pressure less its fin pressure drop divided by 1000. The difference
            // is scaled by the supply coil's dry air flow; for example, flow 3600 and a difference
            // of 14000 give 3600 × 14 / 3600 = 14.
            this.CapacityForEfficiency = svfd.DryAirFlowRate * ((hout - hin) / 1000) / 3600; //[kW] Capacity air
            #endregion
        }
        #endregion

        /// <summary>
        /// Function that compute the parameters (massflow rate) for the heat exchanger given that will be used to reach the required efficiency.
        /// </summary>
        /// <param name="heForEff"></param>
        /// <returns></returns>
        private double GetParametersForEff(HeatExchanger heForEff, double multDeltaTemp)
        {
            multDeltaTemp = MULTIPLIER_FOR_TUBES_FLOWRATE == 0 ? multDeltaTemp : MULTIPLIER_FOR_TUBES_FLOWRATE;

            double temporaryDesignInTemp; double temporaryDesignOutTemp; double deltaTempFromTheEff;
            // Places the two tube temperatures between the air inlets, each moved inward by half
            // the factor times the gap between the opposite inlet and the target outlet. On the
            // supply side, with inlets 5 and 25, target 19 and factor 0.95, delta is 0.95 × 6 / 2
            // = 2.85, giving a tube outlet design of 7.85 and a tube inlet of 22.15 °C. The
            // exhaust side with target 11 °C gives delta −2.85 and the same pair.
            if (this.IsCalculationOnSupply)
            {
                deltaTempFromTheEff = multDeltaTemp * (TempInExhaustForEff - this.TempOutForEfficiency) / 2;
                temporaryDesignInTemp = TempInSupplyForEff + deltaTempFromTheEff;
                temporaryDesignOutTemp = TempInExhaustForEff - deltaTempFromTheEff;

            }
            else
            {
                deltaTempFromTheEff = multDeltaTemp * (TempInSupplyForEff - this.TempOutForEfficiency) / 2;
                temporaryDesignInTemp = TempInSupplyForEff - deltaTempFromTheEff;
                temporaryDesignOutTemp = TempInExhaustForEff + deltaTempFromTheEff;
            }
            heForEff.ThermodynamicData.TubesSide.OutletTempDesign = temporaryDesignInTemp;
            heForEff.ThermodynamicData.TubesSide.InletTemp = temporaryDesignOutTemp;
            double warmValue, coldValue;
            TubesThermodynamicData fcp = heForEff.ThermodynamicData.TubesSide;
            // Each value is a temperature times the liquid cp at that temperature; the pressure is
            // the inlet pressure times 100 less the allowed drop. Both values are taken before the
            // shift below, so the returned flow depends on the unshifted pair.
            if (IsCalculationOnSupply)
            {
                coldValue = fcp.InletTemp * Thermodynamics.GetFluidCpL(fcp.Fluid.Id,
                    fcp.InletTemp + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
                warmValue = fcp.OutletTempDesign * Thermodynamics.GetFluidCpL(fcp.Fluid.Id,
                    fcp.OutletTempDesign + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
            }
            else
            {
                warmValue = fcp.InletTemp * Thermodynamics.GetFluidCpL(fcp.Fluid.Id,
                   fcp.InletTemp + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
                coldValue = fcp.OutletTempDesign * Thermodynamics.GetFluidCpL(fcp.Fluid.Id,
                    fcp.OutletTempDesign + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
            }

            double maxdesignTemp = Math.Max(heForEff.ThermodynamicData.TubesSide.OutletTempDesign, heForEff.ThermodynamicData.TubesSide.InletTemp);
            double mindesignTemp = Math.Min(heForEff.ThermodynamicData.TubesSide.OutletTempDesign, heForEff.ThermodynamicData.TubesSide.InletTemp);

            //the multipliers give the porzion of the TBD that is transfered to the inlet temperature of the next heat exchanger in the Roow Recovery
            double multHE = (2 + Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate) / 3;
            double avgTemp; double difTemp;

            // The pair keeps its span and moves by avg / multHE − avg, capped 1.5 K below the
            // exhaust inlet. With a flow ratio of 1.2, multHE is 3.2 / 3 ≈ 1.067, so the 7.85 /
            // 22.15 pair (avg 15) drops by 0.94 to 6.91 / 21.21. A ratio of 1 leaves the pair
            // unchanged unless the cap applies.
            avgTemp = (maxdesignTemp + mindesignTemp) / 2;
            difTemp = maxdesignTemp - mindesignTemp;

            double ratio = avgTemp / multHE;

            maxdesignTemp = Math.Min(maxdesignTemp + (ratio - avgTemp), TempInExhaustForEff - 1.5);
            mindesignTemp = maxdesignTemp - difTemp;

            // Writes the shifted values back into the coil's tube data; they do not affect the
            // returned flow.
            temporaryDesignInTemp = temporaryDesignInTemp > temporaryDesignOutTemp ? maxdesignTemp : mindesignTemp;
            temporaryDesignOutTemp = temporaryDesignInTemp > temporaryDesignOutTemp ? mindesignTemp : maxdesignTemp;

            heForEff.ThermodynamicData.TubesSide.OutletTempDesign = temporaryDesignInTemp;
            heForEff.ThermodynamicData.TubesSide.InletTemp = temporaryDesignOutTemp;

            // Flow is the duty over the enthalpy difference. For example, 14 kW with a cp of 4200
            // and a span of 14.3 gives 14 × 1000 × 3600 / (4200 × 14.3) ≈ 839.
            return CapacityForEfficiency * 1000 * 3600 / (coldValue - warmValue);
        }

        //Function that given a massflow rate and the fluid, it select the switch between SetByInlet or SetByOutletTemp
        //It's a validation function
        private (double, double) SetWaterTempFromMassFlowrate(TubesThermodynamicData tspd, double massFlowRate)
        {
            // Target enthalpy difference per unit of liquid flow, in the same temperature × cp
            // terms used below; for example, 14 kW at a flow of 839 gives about 60070.
            double tbdQTemp = CapacityForEfficiency * 1000 * 3600 / massFlowRate;
            double deltaTempFromThe3600 = 0.1;
            double warmValue; double coldValue; double deltaTemp; double multHE;
            double HInDes, HOutDes;
            int counterError = 0; double tollerance = 20;

            multHE = Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate;

            // Moves the liquid temperatures inward from the air inlets in steps of 0.001 of the
            // factor until their temperature × cp difference matches the target within the
            // tolerance. The shift is factor × |in − out| / 3; with a target span of 14, the first
            // pass shifts by 0.1 × 14 / 3 ≈ 0.47, giving 5.47 and 24.53 °C in winter.
            do
            {
                #region Summer Mode
                deltaTempFromThe3600 += 0.001;
                double QtempFromTheEff = deltaTempFromThe3600 * Math.Abs(this.TempInForEfficiency - this.TempOutForEfficiency) / 2 * 2.0 / 3.0;
                if (!this.IsWinterMode)
                {
                    warmValue = TempInSupplyForEff + QtempFromTheEff;
                    coldValue = TempInExhaustForEff - QtempFromTheEff;
                    HInDes = warmValue * Thermodynamics.GetFluidCpL(tspd.Fluid.Id,
                        warmValue + Constants.KELVIN, tspd.PressureAtFluidInlet * 100 - tspd.MaxPressureDrop, tspd.GetMixtureFractionByMass(), tspd.GetMixturePercentageByVolume());
                    HOutDes = coldValue * Thermodynamics.GetFluidCpL(tspd.Fluid.Id,
                        coldValue + Constants.KELVIN, tspd.PressureAtFluidInlet * 100 - tspd.MaxPressureDrop, tspd.GetMixtureFractionByMass(), tspd.GetMixturePercentageByVolume());
                }
                #endregion
                #region Winter Mode
                else
                {
                    warmValue = TempInExhaustForEff - QtempFromTheEff;
                    coldValue = TempInSupplyForEff + QtempFromTheEff;
                    HInDes = warmValue * Thermodynamics.GetFluidCpL(tspd.Fluid.Id,
                        warmValue + Constants.KELVIN, tspd.PressureAtFluidInlet * 100 - tspd.MaxPressureDrop, tspd.GetMixtureFractionByMass(), tspd.GetMixturePercentageByVolume());
                    HOutDes = coldValue * Thermodynamics.GetFluidCpL(tspd.Fluid.Id,
                        coldValue + Constants.KELVIN, tspd.PressureAtFluidInlet * 100 - tspd.MaxPressureDrop, tspd.GetMixtureFractionByMass(), tspd.GetMixturePercentageByVolume());
                }
                #endregion

                deltaTemp = Math.Abs(tbdQTemp) - Math.Abs(HOutDes - HInDes);
                counterError++;
                // After 10000 unmatched steps, the factor restarts at 0.1 and the tolerance
                // triples (20, 60, 180 …), so the loop ends even when no pair fits the target.
                if (counterError > 10000)
                {
                    deltaTempFromThe3600 = 0.1;
                    tollerance *= 3;
                    counterError = 0;
                }
            }
            while (Math.Abs(deltaTemp) > tollerance);

            double warm = Math.Max(warmValue, coldValue);
            double cold = Math.Min(warmValue, coldValue);

            // Outside ERP, the pair is shifted as in GetParametersForEff, but by avg / r − avg,
            // where r is the plain supply-to-exhaust flow ratio, capped 1.5 K below the exhaust
            // inlet.
            if (!this.IsERPEfficiency)
            {
                double avgTemp = (warm + cold) / 2;
                double difTemp = warm - cold;

                double ratio = avgTemp / multHE;

                warm = Math.Min(warm + (ratio - avgTemp), this.TempInExhaustForEff - 1.5);
                cold = warm - difTemp;
            }

            // Callers take Math.Max and Math.Min of the returned pair, or an absolute difference,
            // so the order of the pair does not matter to them.
            warmValue = warmValue > coldValue ? warm : cold;
            coldValue = warmValue > coldValue ? cold : warm;

            return (warmValue, coldValue);
        }

        /// <summary>
        /// Is the main function that we are going to use to solve the recovery in both cross and parallel Re.
        /// </summary>
        public void GetConfiguration()
        {
            // The search runs on clones, so Supply and Exhaust keep their inputs until the rows,
            // circuits and flow that were found are copied onto them below.
            HeatExchanger supplyForEff = this.Supply.Clone();
            HeatExchanger exhaustForEff = this.Exhaust.Clone();
            //By the functions soon, the supplyforeff and the exhausteffwill be changed depending to which site has to be computed the rows and air flowrate.
            GetConfigurationsForEfficiency(supplyForEff, exhaustForEff);
            // Both coils are then rated with a fixed inlet temperature and the same tube mass
            // flow, since one liquid stream passes through both.
            Supply.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            Supply.RowsCount = this.RowsCountForEffSupply; Supply.CircuitsCount = this.CircsCountForEffSupply;
            Supply.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            Supply.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            Supply.ThermodynamicData.TubesSide.MassFlowRate = this.TubesMassFlowRateForEff;
            Supply.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
            Exhaust.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            Exhaust.RowsCount = this.RowsCountForEffExhaust; Exhaust.CircuitsCount = this.CircsCountForEffExhaust;
            Exhaust.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            Exhaust.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            Exhaust.ThermodynamicData.TubesSide.MassFlowRate = this.TubesMassFlowRateForEff;
            Exhaust.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;

            // The final loop convergence runs on the real coils with a tolerance of 0.005 K;
            // circuit counts left at 0 are filled from the first solve.
            ConvergenceOnWaterTemp(out HeatExchangerSolver supplySolver, out HeatExchangerSolver exhaustSolver, Supply, Exhaust, false, 0.005);
            // Throws when the liquid's freezing point lies above either the supply coil's tube
            // inlet or its current tube outlet.
            if (supplySolver.TubesTherm.FluidFreezingPoint > supplySolver.TubesTherm.InletTemp || supplySolver.TubesTherm.FluidFreezingPoint > supplySolver.TubesTherm.OutletTempCurrent)
                throw new InvalidSolutionException("FluidTempBelowFreezingPoint");
            ResultSupply = supplySolver.GetThermalData();
            ResultExhaust = exhaustSolver.GetThermalData();
        }

        /// <summary>
        /// exhaustHEForEff holds the clone of the side chosen by IsCalculationOnSupply and
        /// supplyHEForEff holds the other clone. Each gets the matching root count, and its air
        /// inlet is set to the temperature used for the target.
        /// </summary>
        private void GetConfigurationsForEfficiency(HeatExchanger supplyForEff, HeatExchanger exhaustForEff)
        {
            SolverResults sr;
            int nrRowsGuess = GuessRowsCount();
            int nrCirGuess = GuessCircuitsCount();
            HeatExchanger exhaustHEForEff; HeatExchanger supplyHEForEff;
            int exhaustHECount; int supplyHECount;
            SolverResults fincalculationML;

            if (IsCalculationOnSupply)
            {
                exhaustHEForEff = supplyForEff; exhaustHEForEff.ThermodynamicData.FinsSide.InletTemp = TempInSupplyForEff; exhaustHECount = rootSuppliesCount;
                supplyHEForEff = exhaustForEff; supplyHEForEff.ThermodynamicData.FinsSide.InletTemp = TempInExhaustForEff; supplyHECount = rootExhaustsCount;
            }
            else
            {
                exhaustHEForEff = exhaustForEff; exhaustHEForEff.ThermodynamicData.FinsSide.InletTemp = TempInExhaustForEff; exhaustHECount = rootExhaustsCount;
                supplyHEForEff = supplyForEff; supplyHEForEff.ThermodynamicData.FinsSide.InletTemp = TempInSupplyForEff; supplyHECount = rootSuppliesCount;
            }

            if (IsERPEfficiency)
            {
                // ERP rates dry air, so absolute humidity is set to 0 on both clones.
                exhaustHEForEff.ThermodynamicData.FinsSide.InletHumidity = supplyHEForEff.ThermodynamicData.FinsSide.InletHumidity = 0;
                exhaustHEForEff.ThermodynamicData.FinsSide.InletHumidityType = supplyHEForEff.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.AbsHumidity;
            }

            // Liquid density is taken at the mean of the two air inlets; for example, (5 + 25) / 2
            // = 15 °C.
            exhaustHEForEff.ThermodynamicData.TubesSide.TemperatureForDensity = supplyHEForEff.ThermodynamicData.TubesSide.TemperatureForDensity = (TempInSupplyForEff + TempInExhaustForEff) / 2.0;
            exhaustHEForEff.ThermodynamicData.TubesSide.FirstInputType = supplyHEForEff.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            exhaustHEForEff.ThermodynamicData.FinsSide.CalcGoal = supplyHEForEff.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            exhaustHEForEff.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
            supplyHEForEff.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;

            //The two differnt cases with respect of calculation goal.
            switch (CalcGoal)
            {
                case RsCalculationGoal.Rating:
                    // Rating keeps the liquid flow read from the checked-side clone and gives it
                    // to both clones.
                    var temporaryMassFlowRate = exhaustHEForEff.ThermodynamicData.TubesSide.MassFlowRate;
                    exhaustHEForEff.ThermodynamicData.TubesSide.SecondInputType = supplyHEForEff.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
                    double tin; double tout;
                    // Tube inlet guesses sit 1.5 K inside the air inlets; winter inlets of 5 and
                    // 25 give 6.5 and 23.5 °C. In both branches, the supply clone gets the warmer
                    // value and the exhaust clone the cooler one.
                    if (IsWinterMode)
                    {
                        tin = TempInSupplyForEff + 1.5;
                        tout = TempInExhaustForEff - 1.5;
                    }
                    else
                    {
                        tin = TempInSupplyForEff - 1.5;
                        tout = TempInExhaustForEff + 1.5;
                    }
                    if (IsCalculationOnSupply)
                    {
                        exhaustHEForEff.ThermodynamicData.TubesSide.InletTemp = Math.Max(tin, tout);
                        supplyHEForEff.ThermodynamicData.TubesSide.InletTemp = Math.Min(tin, tout);
                    }
                    else
                    {
                        supplyHEForEff.ThermodynamicData.TubesSide.InletTemp = Math.Max(tin, tout);
                        exhaustHEForEff.ThermodynamicData.TubesSide.InletTemp = Math.Min(tin, tout);
                    }
                    exhaustHEForEff.ThermodynamicData.TubesSide.MassFlowRate = supplyHEForEff.ThermodynamicData.TubesSide.MassFlowRate = temporaryMassFlowRate;
                    // Without KeepCircuitsNumber, both circuit counts go to 0 so that the loop
                    // convergence lets the solver choose them.
                    if (!this.KeepCircuitsNumber)
                    {
                        exhaustHEForEff.CircuitsCount = supplyHEForEff.CircuitsCount = 0;
                    }
                    break;
                case RsCalculationGoal.Efficiency:
                case RsCalculationGoal.Temperature:
                    // Sizing starts from the guessed rows and one circuit, with
                    // MassFlowRateFromTemp as the second tube input on both clones.
                    exhaustHEForEff.RowsCount = nrRowsGuess;
                    exhaustHEForEff.CircuitsCount = nrCirGuess;

                    exhaustHEForEff.ThermodynamicData.TubesSide.SecondInputType = supplyHEForEff.ThermodynamicData.TubesSide.SecondInputType = InputType.MassFlowRateFromTemp;
                    //FIRST: Convergence on the non critical heat exchanger
                    sr = OptimizationCalculationRows(exhaustHEForEff, exhaustHECount);
                    // The checked-side result feeds the other coil: it gets the same rows and the
                    // same liquid flow, and the checked side's tube outlet temperature becomes its
                    // tube inlet.
                    supplyHEForEff.RowsCount = sr.RowsCount;
                    supplyHEForEff.ThermodynamicData.TubesSide.MassFlowRate = sr.TubesTherm.MassFlowRate;
                    supplyHEForEff.ThermodynamicData.TubesSide.InletTemp = sr.TubesTherm.OutletTempCurrent;
                    //We set supplyforeff circs equal to exhausteff circs only if exhaustforeff and supplyforeff are approximatly equal.
                    supplyHEForEff.CircuitsCount = AreSupplyExhaustEquals(exhaustHEForEff, supplyHEForEff) ? sr.CircuitsCount : 0;

                    //SECOND: Optimization on the required heat exchanger
                    fincalculationML = OptimizationValidationRows(supplyHEForEff, supplyHECount);
                    // Copies of the solved tube data replace the clones' tube data before the loop
                    // convergence below.
                    exhaustHEForEff.ThermodynamicData.TubesSide = new TubesThermodynamicData(sr.TubesTherm);
                    supplyHEForEff.ThermodynamicData.TubesSide = new TubesThermodynamicData(fincalculationML.TubesTherm);
                    break;
                case RsCalculationGoal.TBD:
                    throw new InvalidOperationException("Calculation goal not selected");
            }

            // Converges on supplyForEff and exhaustForEff, the clone variables named by side, so
            // supplySolver always rates the supply clone.
            ConvergenceOnWaterTemp(out HeatExchangerSolver supplySolver, out HeatExchangerSolver exhaustSolver, supplyForEff, exhaustForEff, false, 0.005);
            this.TubesMassFlowRateForEff = supplySolver.TubesTherm.MassFlowRate;

            // Both branches assign the supply solver's rows and circuits to the supply fields and
            // the exhaust solver's rows and circuits to the exhaust fields. Only the order of the
            // GetThermalData calls differs.
            if (this.IsCalculationOnSupply)
            {
                sr = supplySolver.GetThermalData(); fincalculationML = exhaustSolver.GetThermalData();
                if (IsERPEfficiency) { this.ERPResultSupply = sr; this.ERPResultExhaust = fincalculationML; }
                this.RowsCountForEffSupply = sr.RowsCount; this.RowsCountForEffExhaust = fincalculationML.RowsCount;
                this.CircsCountForEffSupply = sr.CircuitsCount; this.CircsCountForEffExhaust = fincalculationML.CircuitsCount;

            }
            else
            {
                fincalculationML = exhaustSolver.GetThermalData(); sr = supplySolver.GetThermalData();
                if (IsERPEfficiency) { this.ERPResultExhaust = fincalculationML; this.ERPResultSupply = sr; }
                this.RowsCountForEffSupply = sr.RowsCount; this.RowsCountForEffExhaust = fincalculationML.RowsCount;
                this.CircsCountForEffSupply = sr.CircuitsCount; this.CircsCountForEffExhaust = fincalculationML.CircuitsCount;
            }
        }
        /// <summary>
        /// This function is used to compute the optimal heat exchanger features given in inout the rows number of an heat exchanger.
        /// </summary>
        /// <param name="heForEff"></param>
        /// <param name="heCount"></param>
        /// <returns></returns>
        private SolverResults OptimizationCalculationRows(HeatExchanger heForEff, int heCount)
        {
            // Tries depths from GuessRowsCount up to 24. The start is at most 8, so the loop
            // always runs and res is set.
            int startRows = GuessRowsCount();
            SolverResults res = null; int counterRows = startRows;

            for (; counterRows < END_ROWS; counterRows++)
            {
                heForEff.RowsCount = counterRows;

                // Each depth restarts from the flow that GetParametersForEff derives with factor
                // 0.95. On the exhaust branch, the tube inlet is moved to the computed outlet
                // design temperature.
                heForEff.ThermodynamicData.TubesSide.MassFlowRate = this.GetParametersForEff(heForEff, 0.95);
                switch (IsCalculationOnSupply)
                {
                    case true:
                        heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.InletTemp;
                        break;
                    case false:
                        heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.OutletTempDesign;
                        break;
                }

                // Depth 24 is marked as last, so a ThermodynamicException there becomes a
                // SolutionNotFoundException.
                res = OptimizationCycleCircs(counterRows, heForEff, true, heCount, counterRows == END_ROWS - 1);
                if (IsEfficiencySatisfied(res.FinsTherm.CapacityCurrent)) break;
            }

            if (IsEfficiencySatisfied(res.FinsTherm.CapacityCurrent)) return res;

            string errorName;
            // The error is NoHeaderFound when either real coil uses manual header selection,
            // otherwise SolutionNotFound.
            if (this.Supply.IsManualHeadersSelection || this.Exhaust.IsManualHeadersSelection) errorName = "NoHeaderFound";
            else errorName = "SolutionNotFound";
            throw new SolutionNotFoundException(errorName);
        }

        private SolverResults OptimizationValidationRows(HeatExchanger heForEffVal, int heCount)
        {
            SolverResults valutationResult = this.ValutationCycleRows(heForEffVal, heCount);
            if (IsEfficiencySatisfied(valutationResult.FinsTherm.CapacityCurrent)) return valutationResult;

            string errorName;
            if (this.Supply.IsManualHeadersSelection || this.Exhaust.IsManualHeadersSelection) errorName = "NoHeaderFound";
            else errorName = "SolutionNotFound";
            throw new SolutionNotFoundException(errorName);
        }


        /// <summary>
        /// Rates the coil at its current depth with the given flow. If it falls short of the
        /// target, it deepens the coil up to 24 rows through OptimizationCycleCircs without
        /// changing the flow. If the target is already met, it makes the coil shallower, down to 1
        /// row, until a depth fails; it then restores the last passing result and rates it again.
        /// If every depth down to 1 passes, the 1-row result is returned.
        /// </summary>
        private SolverResults ValutationCycleRows(HeatExchanger heForEff, int heCount)
        {
            int startRows = heForEff.RowsCount;
            //Single Row solution, Solving the he validation, the water in the inlet is managed in runner
            HeatExchangerSolver heSolver = HESolverFactory.Create(this.token, heForEff, startRows, 1, heCount, 40);
            SolverResults solution1 = heSolver.GetConfiguration(heForEff.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);

            SolverResults sr;
            if (!IsEfficiencySatisfied(solution1.FinsTherm.CapacityCurrent))
            {
                for (int counterRows = startRows; counterRows < END_ROWS; counterRows++)
                {
                    solution1 = this.OptimizationCycleCircs(counterRows, heForEff, false, heCount, counterRows == END_ROWS - 1);
                    if (IsEfficiencySatisfied(solution1.FinsTherm.CapacityCurrent)) return solution1;
                }
            }
            else
            {
                for (int counterRows = startRows; counterRows > 0; counterRows--)
                {
                    sr = solution1;
                    solution1 = this.OptimizationCycleCircs(counterRows, heForEff, false, heCount, counterRows == 1);
                    if (!IsEfficiencySatisfied(solution1.FinsTherm.CapacityCurrent))
                    {
                        // The stored data is restored from the last passing result before it is
                        // rated again, because OptimizationCycleCircs changed the coil's rows and
                        // circuits.
                        heForEff.SetSolverResultData(sr);
                        heSolver = HESolverFactory.Create(token, heForEff, startRows, 1, heCount, 40);
                        return heSolver.GetConfiguration(heForEff.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                    }
                }
            }

            // Reached when deepening never met the target, which leaves the last result for
            // OptimizationValidationRows to reject, or when every shallower depth passed.
            return solution1;
        }

        /// <summary>
        /// Tries circuit counts at a fixed depth and returns the first result that meets the target
        /// within the pressure drop limit. canChangeMassflow lets it raise the liquid flow step by
        /// step; without it, the fourth combination that passes the pressure check is returned
        /// regardless of capacity.
        /// </summary>
        private SolverResults OptimizationCycleCircs(int rows, HeatExchanger heForEff, bool canChangeMassflow, int heCount, bool isLastRowIteration)
        {
            double capacityDiff = 0; int microDoneCount = 0, counterMicroLoop = 0, tubesCount = 0; SolverResults solution, solutionOut = null;
           
            #region Geometry Manager
            // Tubes per row come from the coil when its finned height is fixed; otherwise they
            // come from the overall size less the header height, and from the tube pitch.
            if (EnumsHelper.HasFinnedHeight(heForEff.DimensioningType))
                tubesCount = heForEff.TubesPerRowCount;
            else
            {
                double headerHeight = FrameRules.GetHeaderHeightSizeWithoutOD(heForEff.HeadersHeight, heForEff.FrameData.HasCoverPlates, heForEff.FrameData.CoverBoxType != CoverBoxType.None, heForEff.FrameData.DripTrayType != DripTrayType.None);
                tubesCount = FrameRules.GetTubesNumber(heForEff.OverallDimensions.Height, heForEff.OverallDimensions.Length - headerHeight, heForEff.Geometry.TubePitch, heForEff.Weight, heForEff.FrameData.DripTrayType);
            }
            #endregion

            #region Select the circuits combination of interest
            //Function to get all the combinations and its value given the number of rows and the tups per row count, also other input are required in the rules project.
            var combinationOfInterest = CircuitRules.GetAllowableCircuitsCombinations(rows, tubesCount, 4, EnumsHelper.HasOverallLength(heForEff.DimensioningType) ? heForEff.OverallLength : heForEff.FinnedLength, double.PositiveInfinity, !heForEff.WorkingPosition.HasOppositeHeaders).ToList();

            //The result of CircuitRules.GetAllowableCircuitsCombinations Doesn't changes over the while cicle.
            var availableCircuitsCombinations = combinationOfInterest.DistinctBy<CircuitCombination, int>(v => v.TotalCircuitsCount).ToList();
            HeatExchangerSolver heSolver = null;
            #endregion

            // Each distinct total circuit count is rated once, in the order CircuitRules returns
            // them; DistinctBy keeps the first combination for each count.
            for (int i = 0; i < availableCircuitsCombinations.Count; i++)
            {
                CircuitCombination combination = availableCircuitsCombinations[i];
                try
                {
                    // The micro loop restarts for each combination, while microDoneCount carries
                    // over from one combination to the next.
                    counterMicroLoop = 0; capacityDiff = 0;
                    heForEff.CircuitsCount = combination.TotalCircuitsCount;
                    heForEff.RowsCount = rows;

                    if (canChangeMassflow)
                    {
                        heForEff.ThermodynamicData.TubesSide.MassFlowRate = this.GetParametersForEff(heForEff, 0.95);
                        switch (IsCalculationOnSupply)
                        {
                            case true:
                                heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.InletTemp;
                                break;
                            case false:
                                heForEff.ThermodynamicData.TubesSide.InletTemp = heForEff.ThermodynamicData.TubesSide.OutletTempDesign;
                                break;
                        }
                    }

                    heSolver = HESolverFactory.Create(this.token, heForEff, rows, 1, heCount, 40);
                    // solutionOut keeps a copy of this first rating, taken before any flow
                    // increase, to fall back on.
                    solution = heSolver.GetConfiguration(heForEff.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true); solutionOut = new SolverResults(solution);
                    // A drop above the allowed maximum, or one close to 0 within 0.01, skips this
                    // count. When flow changes are allowed, a refused increase returns this rating
                    // as it is.
                    if (heSolver.TubesTherm.PressureDrop > heForEff.ThermodynamicData.TubesSide.MaxPressureDrop || Utils.AreSimilar(heSolver.TubesTherm.PressureDrop, 0, 0.01, true, true))
                    {
                        if (canChangeMassflow && !this.GetIncrementForMassFlowRate(solution, heForEff)) return solution;
                        continue;
                    }

                    if (canChangeMassflow)
                    {
                        // Raises the flow up to four times while the capacity does not fall.
                        // capacityDiff holds the previous capacity, so a drop from, say, 12 to
                        // 11.8 kW ends the loop. A refused step sets both counters to 99, which
                        // makes the check below return solutionOut.
                        while (Math.Abs(capacityDiff) <= Math.Abs(heSolver.FinsTherm.CapacityCurrent) && counterMicroLoop < 4)
                        {
                            capacityDiff = heSolver.FinsTherm.CapacityCurrent;

                            if (!GetIncrementForMassFlowRate(solution, heForEff))
                            {
                                counterMicroLoop = 99; microDoneCount = 99;
                                break;
                            }

                            heSolver = HESolverFactory.Create(this.token, heForEff, rows, 1, heCount, 40);
                            solution = heSolver.GetConfiguration(heForEff.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);

                            // When the drop limit is exceeded, the pre-increase copy is returned
                            // only if it met the target below the limit; otherwise the loop stops
                            // and the checks below decide.
                            if (solution.TubesTherm.PressureDrop > heForEff.ThermodynamicData.TubesSide.MaxPressureDrop)
                            {
                                if (IsEfficiencySatisfied(solutionOut.FinsTherm.CapacityCurrent) && solutionOut.TubesTherm.PressureDrop < heForEff.ThermodynamicData.TubesSide.MaxPressureDrop) return solutionOut;
                                break;
                            }

                            // When both meet the target, the pre-increase copy is preferred over
                            // the raised-flow result.
                            if (IsEfficiencySatisfied(solutionOut.FinsTherm.CapacityCurrent)) return solutionOut;
                            if (IsEfficiencySatisfied(solution.FinsTherm.CapacityCurrent)) return solution;

                            counterMicroLoop++;
                        }

                        // A fall in capacity counts as one failed attempt. After more than two
                        // failed attempts, or after four increases, the pre-increase copy is
                        // returned.
                        if (Math.Abs(capacityDiff) > Math.Abs(heSolver.FinsTherm.CapacityCurrent))
                        {
                            microDoneCount++;
                            capacityDiff = 0;
                        }

                        if (microDoneCount > 2 || counterMicroLoop >= 4) return solutionOut;
                    }
                    else
                    {
                        // Without flow changes, this counts the combinations that got past the
                        // drop check; the fourth one is returned as it is.
                        if (microDoneCount > 2) return solution;
                        microDoneCount++;
                    }

                    // Meeting the target below the drop limit ends the search with this count.
                    if (IsEfficiencySatisfied(heSolver.FinsTherm.CapacityCurrent) && heSolver.TubesTherm.PressureDrop < heForEff.ThermodynamicData.TubesSide.MaxPressureDrop)
                        return solution;
                }
                catch (Exception ex)
                {
                    // A ThermodynamicException moves on to the next count, except on the last
                    // depth or the last count, where it becomes a SolutionNotFoundException.
                    // Cancellation and InvalidOperationException propagate; other exceptions are
                    // swallowed.
                    if (ex is ThermodynamicException)
                    {
                        
                        if (isLastRowIteration || i == availableCircuitsCombinations.Count - 1)
                        {
                            throw new SolutionNotFoundException(ex.Message);
                        }                            
                    }

                    if (ex is OperationCanceledException || ex is InvalidOperationException)
                        throw;
                }
            }

            // Null when no count got as far as a rating; otherwise the copy of the first rating
            // from the last count that completed one.
            return solutionOut;
        }


        //This function is the one that control.
        //Increment the mass flowrate while approching at the target efficiency.
        private bool GetIncrementForMassFlowRate(SolverResults result, HeatExchanger he)
        {
            // The shortfall in target duty, scaled by 1000 × 3600 into flow × enthalpy units; a
            // surplus makes it negative.
            double incr = (Math.Abs(CapacityForEfficiency) - Math.Abs(result.FinsTherm.CapacityCurrent)) * 1000 * 3600;
            TubesThermodynamicData fcp = he.ThermodynamicData.TubesSide;

            double warmerValue;
            double colderValue;
            double massFlowRate;
            // First estimate of the flow step: the shortfall over the tube enthalpy difference of
            // the last rating.
            double warmPoint = result.TubesTherm.HIn; double coldPoint = result.TubesTherm.HOutCurrent; double deltaQ = incr / Math.Abs(warmPoint - coldPoint); double deltaTemp;
            // Refines the step: tries the current flow plus the step, derives the liquid
            // temperatures for that flow, and recomputes the temperature × cp difference and a new
            // step. It repeats until two successive steps differ by at most 1%.
            do
            {
                massFlowRate = he.ThermodynamicData.TubesSide.MassFlowRate;
                massFlowRate += deltaQ;
                (warmerValue, colderValue) = this.SetWaterTempFromMassFlowrate(fcp, massFlowRate); warmPoint = warmerValue * Thermodynamics.GetFluidCpL(fcp.Fluid.Id, warmerValue + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
                coldPoint = colderValue * Thermodynamics.GetFluidCpL(fcp.Fluid.Id, colderValue + Constants.KELVIN, fcp.PressureAtFluidInlet * 100 - fcp.MaxPressureDrop, fcp.GetMixtureFractionByMass(), fcp.GetMixturePercentageByVolume());
                deltaTemp = deltaQ;
                deltaQ = incr / Math.Abs(warmPoint - coldPoint);
            }
            while ((Math.Abs(deltaTemp - deltaQ) / deltaQ) > 0.01);

            // The step is at least the larger of 5% of the trial flow and 100; for example, a flow
            // of 2000 with a step of 80 gives max(80, 104, 100) = 104. A step above half the
            // current flow is refused, and nothing changes.
            deltaQ = Math.Max(deltaQ, Math.Max(massFlowRate * 0.05, MIN_STEP_FOR_MASS_FLOWRATE));
            if (deltaQ > he.ThermodynamicData.TubesSide.MassFlowRate * 0.5) return false;
            he.ThermodynamicData.TubesSide.MassFlowRate += deltaQ;

            (warmerValue, colderValue) = this.SetWaterTempFromMassFlowrate(fcp, he.ThermodynamicData.TubesSide.MassFlowRate);
            // The new tube inlet is the warmer value of the derived pair when supply is checked,
            // and the cooler value otherwise.
            if (this.IsCalculationOnSupply)
                he.ThermodynamicData.TubesSide.InletTemp = Math.Max(warmerValue, colderValue);
            else he.ThermodynamicData.TubesSide.InletTemp = Math.Min(warmerValue, colderValue);

            return true;
        }


        /// <summary>
        /// Fixed starting value of one circuit; OptimizationCycleCircs later sets each allowed
        /// count in turn.
        /// </summary>
        private int GuessCircuitsCount()
        {
            return 1;
        }

        /// <summary>
        /// Starting depth from RequiredEfficiency in percent: up to 50 gives 1 row, 50 to 65 gives
        /// 6, and anything else gives 8 (for example, 60 gives 6). Both bands use a tolerance of
        /// 0.01, and the first match wins at 50.
        /// </summary>
        private int GuessRowsCount()
        {
            //Amendment in rows for non XFHC equipment with different efficiency thresholds and scarce ERP Efficiency.
            if (Utils.IsBetween(this.RequiredEfficiency, 0.0, 50, 10e-3)) return 1;
            else if (Utils.IsBetween(this.RequiredEfficiency, 50, 65, 10e-3)) return 6;
            else return 8;
        }
        /// <summary>
        /// Compares magnitudes, so heating and cooling duties are treated alike, and a target of 0
        /// accepts any capacity.
        /// </summary>
        private bool IsEfficiencySatisfied(double capacity)
        {
            return Math.Abs(capacity) >= Math.Abs(this.CapacityForEfficiency);
        }

        /// <summary>
        /// Alternately rates the supply and exhaust coils with the loop closed. The supply tube
        /// outlet becomes the exhaust tube inlet, and the exhaust tube outlet becomes the next
        /// supply tube inlet. It stops when the inlet just used and the new one differ by no more
        /// than toll, or after 50 turns, without an error if the loop has not settled. Both coils
        /// are modified; isAccurate replaces the returned solvers with new ones built with other
        /// settings.
        /// </summary>
        public void ConvergenceOnWaterTemp(out HeatExchangerSolver supplySolver, out HeatExchangerSolver exhaustSolver,
           HeatExchanger supply, HeatExchanger exhaust, bool isAccurate = true, double toll = 0.005)
        {
            SolverResults solution;
            SolverResults solutionAux;
            double inTemp;
            int solverTurns;

            #region Calculation of first estimate
            if (this.CalcGoal != RsCalculationGoal.Rating)
            {
                // The first guess lies halfway between the exhaust air inlet and the target
                // outlet; inlets of 5 and 25 at 70% give target 19, delta 3 and a tube inlet of 22
                // °C. Rating starts 1.5 K inside the exhaust air inlet, for example 23.5 °C in
                // winter.
                double temporaryTempOut = GetOutletTempForEfficiency(supply.ThermodynamicData.FinsSide.InletTemp, supply.ThermodynamicData.FinsSide.InletTemp,
                    exhaust.ThermodynamicData.FinsSide.InletTemp, this.RequiredEfficiency);
                double delta = (exhaust.ThermodynamicData.FinsSide.InletTemp - temporaryTempOut) / 2;
                inTemp = exhaust.ThermodynamicData.FinsSide.InletTemp - delta;
            }
            else
            {
                inTemp = exhaust.ThermodynamicData.FinsSide.InletTemp + (IsWinterMode ? -1.5 : 1.5);
            }
            #endregion
            solverTurns = 0;
            do
            {
                #region In &rarr; OUT
                solverTurns++;

                supply.ThermodynamicData.TubesSide.InletTemp = inTemp;
                // A ThermodynamicException leads to one retry with the inlet temperature nudged; a
                // second failure propagates to the caller.
                try
                {
                    supplySolver = HESolverFactory.Create(this.token, supply, 1, 1, rootSuppliesCount, 40);
                    solution = supplySolver.GetConfiguration(supply.GenerateCircuit(NeedHighEfficiencyCircuitation, supplySolver.TubesCount), false);
                }
                catch (ThermodynamicException)
                {
                    supply.ThermodynamicData.TubesSide.InletTemp *= 1.01; //Percentuale temporanea
                    supplySolver = HESolverFactory.Create(this.token, supply, 1, 1, rootSuppliesCount, 40);
                    solution = supplySolver.GetConfiguration(supply.GenerateCircuit(NeedHighEfficiencyCircuitation, supplySolver.TubesCount), false);
                }
                // A circuit count of 0 is filled from the first solve, so later turns keep that
                // count.
                supply.CircuitsCount = supply.CircuitsCount == 0 ? solution.CircuitsCount : supply.CircuitsCount;
                #endregion

                #region Out &rarr; IN
                exhaust.ThermodynamicData.TubesSide.InletTemp = solution.TubesTherm.OutletTempCurrent;
                try
                {
                    exhaustSolver = HESolverFactory.Create(this.token, exhaust, 1, 1, rootExhaustsCount, 40);
                    solutionAux = exhaustSolver.GetConfiguration(exhaust.GenerateCircuit(NeedHighEfficiencyCircuitation, exhaustSolver.TubesCount), false);
                }
                catch (ThermodynamicException)
                {
                    exhaust.ThermodynamicData.TubesSide.InletTemp += 1.01; //Percentuale temporanea
                    exhaustSolver = HESolverFactory.Create(this.token, exhaust, 1, 1, rootExhaustsCount, 40);
                    solutionAux = exhaustSolver.GetConfiguration(exhaust.GenerateCircuit(NeedHighEfficiencyCircuitation, exhaustSolver.TubesCount), false);
                }
                exhaust.CircuitsCount = exhaust.CircuitsCount == 0 ? solutionAux.CircuitsCount : exhaust.CircuitsCount;
                #endregion

                // This is the next supply tube inlet; the loop condition compares it with the one
                // just used.
                inTemp = solutionAux.TubesTherm.OutletTempCurrent;
            } while (Math.Abs(supply.ThermodynamicData.TubesSide.InletTemp - inTemp) > toll && solverTurns < 50);
            #region SO-MC-MR Requirement
            if (isAccurate)
            {
                supplySolver = HESolverFactory.Create(this.token, supply, 1, 10, rootSuppliesCount, 40);
                exhaustSolver = HESolverFactory.Create(this.token, exhaust, 1, 10, rootExhaustsCount, 40);
            }
            #endregion
        }

        /// <summary>
        /// Closes the loop for several supply and exhaust coils working in parallel on one liquid
        /// stream, mixing their tube outlets by flow weight. Every weight divides by the total
        /// supply coil flow, so exhaust coils are weighted against that total as well. Each coil's
        /// result is stored on that coil.
        /// </summary>
        public void SystemConvergenceOnWaterTemp(IEnumerable<HeatExchanger> supplies, IEnumerable<HeatExchanger> exhausts, double toll = 0.005)
        {
            SolverResults resultEX = null, resultSU = null; HeatExchangerSolver heSolver;
            double totalWaterFlowRate = supplies.Sum(v => v.ThermodynamicData.TubesSide.MassFlowRate);
            // Flow-weighted mixing: for example, two coils of 1000 and 3000 with outlets of 10 and
            // 14 °C give (10 × 1000 + 14 × 3000) / 4000 = 13 °C.
            double outTempEX = exhausts.Sum(v => (v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate));
            double inTempSU = supplies.Sum(v => (v.ThermodynamicData.TubesSide.InletTemp * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate));

            double outTempSU = 0;
            double inTempEX = supplies.Sum(v => (v.ThermodynamicData.TubesSide.OutletTempCurrent * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate));
            double inTempEXTemp = exhausts.Sum(v => (v.ThermodynamicData.TubesSide.InletTemp * v.ThermodynamicData.TubesSide.MassFlowRate / totalWaterFlowRate));

            int solverTurns = 0;
            // Runs until the supply inlet matches the mixed exhaust outlet, for at most 50 turns.
            // inTempEX and inTempEXTemp are both set to 0 inside the loop, so after the first
            // check only the supply condition matters.
            while ((Math.Abs(inTempSU - outTempEX) > toll || Math.Abs(inTempEX - inTempEXTemp) > toll) && solverTurns < 50)
            {
                solverTurns++;
                inTempEX = inTempEXTemp = 0;

                #region In -> Out
                foreach (var he in supplies)
                {
                    // Every supply coil receives the mixed exhaust outlet, and inTempSU records it
                    // for the exit test.
                    he.ThermodynamicData.TubesSide.InletTemp = inTempSU = outTempEX;
                    // The margin is added for the solve and removed once the result is stored on
                    // the coil.
                    he.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
                    try
                    {
                        heSolver = HESolverFactory.Create(this.token, he, 1, 1, 1, 40);
                        resultSU = heSolver.GetConfiguration(he.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                    }
                    catch (ThermodynamicException)
                    {
                        he.ThermodynamicData.TubesSide.InletTemp *= 1.01; //Percentuale temporanea
                        heSolver = HESolverFactory.Create(this.token, he, 1, 1, 1, 40);
                        resultSU = heSolver.GetConfiguration(he.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                    }
                    he.SetSolverResultData(resultSU);
                    he.ThermodynamicData.FinsSide.SafetyOnSurface -= MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
                    outTempSU += (resultSU.TubesTherm.OutletTempCurrent * resultSU.TubesTherm.MassFlowRate / totalWaterFlowRate);
                }
                #endregion
                #region Out -> In
                outTempEX = 0;
                foreach (var he in exhausts)
                {
                    he.ThermodynamicData.TubesSide.InletTemp = outTempSU;
                    he.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
                    try
                    {
                        heSolver = HESolverFactory.Create(this.token, he, 1, 1, 1, 40);
                        resultEX = heSolver.GetConfiguration(he.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                    }
                    catch (ThermodynamicException)
                    {
                        he.ThermodynamicData.TubesSide.InletTemp *= 1.01; //Percentuale temporanea
                        heSolver = HESolverFactory.Create(this.token, he, 1, 1, 1, 40);
                        resultEX = heSolver.GetConfiguration(he.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                    }
                    he.SetSolverResultData(resultEX);
                    he.ThermodynamicData.FinsSide.SafetyOnSurface -= MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
                    outTempEX += (resultEX.TubesTherm.OutletTempCurrent * resultEX.TubesTherm.MassFlowRate / totalWaterFlowRate);
                }
                #endregion

                // Reset so that the next turn sums the supply outlets from zero.
                outTempSU = 0;
            }
        }

        /// <summary>
        /// Treats the coils as alike when their Geometry compares equal, their fin pitch is
        /// identical, and their face areas (from overall or finned sizes per dimensioning type)
        /// agree within 0.01, as Utils.AreSimilar applies it.
        /// </summary>
        private bool AreSupplyExhaustEquals(HeatExchanger supplyForEff, HeatExchanger exhaustForEff)
        {
            if (supplyForEff.Geometry == exhaustForEff.Geometry && supplyForEff.FinsData.FinPitch == exhaustForEff.FinsData.FinPitch)
            {
                double supplyLength = EnumsHelper.HasOverallLength(supplyForEff.DimensioningType) ? supplyForEff.OverallLength : supplyForEff.FinnedLength;
                double supplyHeight = EnumsHelper.HasOverallHeight(supplyForEff.DimensioningType) ? supplyForEff.OverallHeight : supplyForEff.FinnedHeight;

                double exhaustLength = EnumsHelper.HasOverallLength(exhaustForEff.DimensioningType) ? exhaustForEff.OverallLength : exhaustForEff.FinnedLength;
                double exhaustHeight = EnumsHelper.HasOverallHeight(exhaustForEff.DimensioningType) ? exhaustForEff.OverallHeight : exhaustForEff.FinnedHeight;

                return Utils.AreSimilar((supplyLength * supplyHeight), (exhaustLength * exhaustHeight), 0.01, true, true);
            }
            else return false;
        }

        private double GetOutletTempForEfficiency(double inletTemp, double inletTempSupply, double inletTempExhaust, double efficiency)
        {
            // The efficiency arrives in percent and is turned into a fraction before scaling the
            // air temperature span. Example: efficiency 70, inlet 5,
            // supply 5, exhaust 25 gives 0.7 * (25 - 5) + 5 = 19 °C.
            return (efficiency / 100.0) * (inletTempExhaust - inletTempSupply) + inletTemp;
        }

        /// <summary>
        /// Computation of the heat exchanger efficiency with the solver results.
        /// </summary>
        /// <returns></returns>
        public double GetRecoverySystemEfficiency()
        {
            // Needs GetConfiguration to have run first. The result is a fraction such as 0.7,
            // while RequiredEfficiency is a percentage.
            return CalculateEfficiency(this.ResultSupply, this.ResultExhaust);
        }
        /// <summary>
        /// Computation of the ERP efficiency, corrected by the ratio of the air flow rates.
        /// </summary>
        /// <returns></returns>
        public double GetRecoverySystemERPEfficiency()
        {
            // With a supply-to-exhaust flow ratio r, the unbalanced value is scaled by (1 + r) / 2
            // only when that factor exceeds 1. For example, r 1.2 turns 0.66 into 0.726, and r 0.8
            // leaves it unchanged.
            var multiplier = (1 + Supply.ThermodynamicData.FinsSide.DryAirFlowRate / Exhaust.ThermodynamicData.FinsSide.DryAirFlowRate) / 2;
            return GetRecoverySystemERPUnblanacedEfficiency() * (multiplier > 1 ? multiplier : 1);
        }

        public double GetRecoverySystemERPUnblanacedEfficiency()
        {
            // Uses the results that the search stores only in ERP mode; in other modes they stay
            // null.
            return CalculateEfficiency(ERPResultSupply, ERPResultExhaust);
        }
        public double CalculateEfficiency(SolverResults resultsSU, SolverResults resultEX)
        {
            // The supply air temperature rise over the span between the two air inlets. For
            // example, supply rising from 5 to 19 °C with an exhaust inlet of 25 gives 14 / 20 =
            // 0.7.
            return (resultsSU.FinsTherm.OutletTempCurrent - resultsSU.FinsTherm.InletTemp) /
                (resultEX.FinsTherm.InletTemp - resultsSU.FinsTherm.InletTemp);
        }
        /// <summary>
        /// Split a modified heat exchanger with the solver results of the modified heat exchanger. Used in the same function
        /// and in the calcolation of the antifreezingpoint
        /// </summary>
        /// <param name="hes">the key is the original the value is the modified heat exchanger</param>
        /// <param name="equivalentResult">Central-virtual result todistribute to splitted heat exchanger</param>
        /// <param name="keepCircsNr"></param>

        public void SplitParellelResult(IEnumerable<KeyValuePair<HeatExchanger, RsGraphData>> hes, SolverResults equivalentResult, bool keepCircsNr, bool isForAntiFreezing = false)
        {
            SolverResults result;
            foreach (KeyValuePair<HeatExchanger, RsGraphData> item in hes)
            {
                // Except in Rating, each coil takes the equivalent depth. A single coil also takes
                // the equivalent circuit count; with several coils the count goes to 0 so the
                // solver chooses, unless keepCircsNr is set.
                HeatExchanger he = item.Key;
                if (this.CalcGoal != RsCalculationGoal.Rating)
                    he.RowsCount = equivalentResult.RowsCount;
                if (hes.Count() == 1) he.CircuitsCount = equivalentResult.CircuitsCount;
                else if (!keepCircsNr)
                    he.CircuitsCount = 0;

                he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
                if (isForAntiFreezing)
                {
                    // For the anti-freezing case, the air inlet temperature and humidity come from
                    // the equivalent result.
                    he.ThermodynamicData.FinsSide.InletTemp = equivalentResult.FinsTherm.InletTemp;
                    he.ThermodynamicData.FinsSide.InletHumidity = equivalentResult.FinsTherm.InletHumidity;
                }
                he.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
                he.ThermodynamicData.TubesSide.InletTemp = equivalentResult.TubesTherm.InletTemp;
                he.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
                he.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;

                // Each coil's liquid share is its air duty over the equivalent duty, both
                // expressed as air flow × enthalpy drop; a single coil takes 1.
                double ratio = hes.Count() == 1 ? 1.0 : (he.ThermodynamicData.FinsSide.DryAirFlowRate * (he.ThermodynamicData.FinsSide.HIn - equivalentResult.FinsTherm.HOutCurrent) / (equivalentResult.FinsTherm.DryAirFlowRate * (equivalentResult.FinsTherm.HIn - equivalentResult.FinsTherm.HOutCurrent)));
                // For example, a share of 1.3 becomes 0.9 and a share of −0.2 becomes 0.1, while
                // 0.4 is kept.
                he.ThermodynamicData.TubesSide.MassFlowRate = equivalentResult.TubesTherm.MassFlowRate * (ratio > 0 && ratio <= 1 ? ratio : Math.Min(0.9, Math.Max(0.1, ratio))); //Rough definition of tubes massflow, the last correction only if exceed the acceptable limits (from 10% to 90%)

                HeatExchangerSolver heSolver = HESolverFactory.Create(token, he, 1, 1, 1, 40);
                try
                {
                    result = heSolver.GetConfiguration(he.GenerateCircuit(this.NeedHighEfficiencyCircuitation, heSolver.TubesCount), true);
                }
                catch (ThermodynamicException ex)
                {
                    // Tags the failure with the graph item's Id, either by repeating the first
                    // outcome or by building an error outcome from the message, and then rethrows.
                    if (ex.Outcomes.Count() > 0)
                    {
                        var firstOutcome = ex.Outcomes.First();
                        ex.Outcomes.Add(new ValidationOutcome(firstOutcome.Outcome, firstOutcome.OutcomeCode, item.Value.Id, firstOutcome.Parameters));
                    }
                    else ex.Outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, ex.Message, item.Value.Id));
                    throw;
                }

                he.SetSolverResultData(result);
                he.ThermodynamicData.FinsSide.SafetyOnSurface -= MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
            }
        }

        /// <summary>
        /// Lowers the supply air inlet until the exhaust air leaves at 1.5 °C, then returns the
        /// efficiency at that point as a fraction. It works on the objects returned by
        /// Duplicate(0).
        /// </summary>
        public double CalculateAntiFreezingPoint(out SolverResults suRes, out SolverResults exRes)
        {
            HeatExchanger supply = this.Supply.Duplicate(0); HeatExchanger exhaust = this.Exhaust.Duplicate(0);
            HeatExchangerSolver heSolver;
            // The search gives up below the lower of the operating minimum and the liquid freezing
            // point.
            double minInletTemp = Math.Min(this.Supply.OperatingConditions.MinTemp, Supply.ThermodynamicData.TubesSide.FluidFreezingPoint);
            supply.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            supply.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            supply.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            supply.ThermodynamicData.FinsSide.InletTemp = -5;
            exhaust.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            exhaust.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            exhaust.ThermodynamicData.TubesSide.SecondInputType = InputType.FlowRate;
            int turn = 0;
            do
            {
                turn++;
                this.ConvergenceOnWaterTemp(out _, out heSolver, supply, exhaust, false, 0.1);
                // Moves the supply inlet by twice the distance of the exhaust outlet from 1.5 °C;
                // for example, an outlet of 3.5 °C takes the inlet from −5 to −9 °C.
                supply.ThermodynamicData.FinsSide.InletTemp -= 2 * (heSolver.FinsTherm.OutletTempCurrent - 1.5);
                if (supply.ThermodynamicData.FinsSide.InletTemp < minInletTemp)
                {
                    // Below the limit, both results are null and NaN is returned.
                    suRes = null; exRes = null; return double.NaN;
                }
            } while (Math.Abs(heSolver.FinsTherm.OutletTempCurrent - 1.5) > 0.01 && turn < 100);

            // Final convergence at 0.005 K on the inlet reached, which may be the value after 100
            // turns without settling.
            this.ConvergenceOnWaterTemp(out HeatExchangerSolver supplySolver, out heSolver, supply, exhaust, false, 0.005);
            suRes = supplySolver.GetThermalData(); exRes = heSolver.GetThermalData();
            return this.CalculateEfficiency(suRes, exRes);
        }

        /// <summary>
        /// Splits a deep coil into sections in series along the air path, each rated with the
        /// previous section's air outlet. With heCount 0, it takes as many sections as the
        /// geometry's row limit needs; for example, 14 rows with a limit of 8 give 2. A given
        /// heCount sets the limit to rows / heCount rounded up; for example, 14 rows over 3
        /// sections gives 5.
        /// </summary>
        public List<HeatExchanger> SplitSeriesHeatExchanger(HeatExchanger he, bool needHighEffCirc, int heCount = 0)
        {
            int rows; int countBack = 0, maxAcceptableRows, heCountLoc; bool isWithinTolerance = false;
            if (heCount == 0)
            {
                maxAcceptableRows = he.Geometry.GetMaxVDIAllowableRows(he.FinsData.FinPitch);
                heCountLoc = (int)Math.Ceiling((decimal)he.RowsCount / maxAcceptableRows);
            }
            else
            {
                heCountLoc = heCount;
                maxAcceptableRows = (int)Math.Ceiling((decimal)he.RowsCount / heCountLoc);
            }

            double pressureDropHE; List<HeatExchanger> heSequential = new List<HeatExchanger>(heCountLoc);
            double createdTemp = he.ThermodynamicData.FinsSide.OutletTempCurrent;
            double tubesInTemp = he.ThermodynamicData.TubesSide.InletTemp;
            double tubesOutTemp = 0;

            // A coil within the limit is returned itself.
            if (he.RowsCount <= maxAcceptableRows) heSequential.Add(he);
            else
            {
                // Makes at most two attempts; the second adds heCountLoc rows to the total and 1
                // row to each section's share.
                while (!isWithinTolerance && countBack < 2)
                {
                    double ratingOutTemp;
                    HeatExchanger heClone = he.Clone();
                    heClone.ResetVersion(heClone.VersionNumber);
                    int remainingRows = heClone.RowsCount + (countBack * heCountLoc);
                    // The allowed tube pressure drop is split evenly across the sections.
                    heSequential = new List<HeatExchanger>(heSequential.Count()); pressureDropHE = he.ThermodynamicData.TubesSide.MaxPressureDrop / heCountLoc;

                    for (int i = 0; i < heCountLoc; i++)
                    {
                        heClone.DimensioningType = DimensioningType.FinnedLengthHeight;
                        heClone.IsManualHeadersSelection = true;
                        heClone.ThermodynamicData.TubesSide.MaxPressureDrop = pressureDropHE;
                        // heClone carries over between sections. From the second section on, its
                        // air inlet and relative humidity are its own previous outlet, and the
                        // water outlet it must reach is its previous tube inlet, so the liquid
                        // runs against the air through the sections.
                        if (i != 0)
                        {
                            heClone.ThermodynamicData.FinsSide.InletTemp = heClone.ThermodynamicData.FinsSide.OutletTempCurrent;
                            heClone.ThermodynamicData.FinsSide.InletHumidity = heClone.ThermodynamicData.FinsSide.RHOutCurrent;
                            heClone.ThermodynamicData.FinsSide.InletHumidityType = HumidityInputType.RelHumidity;
                            ratingOutTemp = heClone.ThermodynamicData.TubesSide.InletTemp;
                        }
                        else ratingOutTemp = he.ThermodynamicData.TubesSide.OutletTempCurrent;

                        if (i != heCountLoc - 1)
                        {
                            // Each section gets the rounded share of the remaining rows plus
                            // countBack, capped at the limit. Decimal Math.Round rounds halves to
                            // even, so 7.5 gives 8 and 6.5 gives 6. A capped share lowers
                            // remainingRows by the excess.
                            rows = Math.Min(maxAcceptableRows, (int)Math.Round((decimal)remainingRows / (heCountLoc - i)) + countBack);
                            if ((int)Math.Round(((decimal)remainingRows / (heCountLoc - i))) + countBack > maxAcceptableRows)
                                remainingRows -= (int)Math.Round((decimal)remainingRows / (heCountLoc - i)) + countBack - maxAcceptableRows;

                            heClone.SetSolverResultData(GetResultFromRatingOutTemp(heClone, rows, needHighEffCirc, ratingOutTemp));
                            tubesOutTemp = heClone.ThermodynamicData.TubesSide.InletTemp;
                        }
                        else
                        {
                            // The last section takes the remaining rows and is sized to reach the
                            // whole coil's air outlet from the original tube inlet, with the
                            // previous section's tube inlet as its outlet design.
                            rows = Math.Min(maxAcceptableRows, remainingRows);
                            heClone.SetSolverResultData(
                                GetResultTemperatureInTemp(heClone, rows, tubesInTemp, createdTemp, tubesOutTemp, needHighEffCirc));
                        }

                        heClone.DimensioningType = he.DimensioningType;
                        heClone.IsManualHeadersSelection = he.IsManualHeadersSelection;

                        // A clone of each section is stored, so heClone can continue as the next
                        // section.
                        heClone.ComputeSign(); heSequential.Add(heClone.Clone());

                        remainingRows -= rows;
                    }

                    // Every row must be assigned, otherwise HeatExchangerException is thrown.
                    if (remainingRows != 0) throw new HeatExchangerException("HeRowsProblems");
                    // Accepted when the last section's air outlet is less than 5% below the
                    // target, relative to the target; for example, 20 °C wanted and 19.2 reached
                    // gives 0.04. An outlet above the target gives a negative value and is
                    // accepted.
                    isWithinTolerance = (createdTemp - heClone.ThermodynamicData.FinsSide.OutletTempCurrent) / createdTemp < 0.05;
                    countBack++;
                }
            }

            // ResetVersion is applied to every returned coil.
            foreach (HeatExchanger heSeq in heSequential) heSeq.ResetVersion(heSeq.VersionNumber);
            return heSequential;
        }


        /// <summary>
        /// Series split in which the first section is handled separately. Its air inlet and
        /// humidity come from other, and its result is solved on other for first's design air
        /// outlet and other's tube outlet temperature. The remaining rows of other are then shared
        /// among the next heCount − 1 sections as in SplitSeriesHeatExchanger, with at most two
        /// attempts.
        /// </summary>
        public List<HeatExchanger> SplitHEFirstSectionGivenTOBECHECKED(HeatExchanger first, HeatExchanger other, int heCount, bool needHighEffCirc)
        {
            int rows = 0; int countBack = 0, remainingRows, maxSectionRows; bool isWithinTolerance = false;

            double createdTempTube = other.ThermodynamicData.FinsSide.OutletTempCurrent;
            double initialWaterTempTube = other.ThermodynamicData.TubesSide.InletTemp;
            double suppUnitWaterOutTemp = other.ThermodynamicData.TubesSide.OutletTempCurrent;
            double exhaustUnitAirTemp = first.ThermodynamicData.FinsSide.OutletTempDesign;

            List<HeatExchanger> heSequential = new List<HeatExchanger>(heCount);
            while (!isWithinTolerance && countBack < 2)
            {
                remainingRows = other.RowsCount + (countBack * heCount);
                heSequential = new List<HeatExchanger>(heSequential.Count());
                first.ThermodynamicData.FinsSide.InletTemp = other.ThermodynamicData.FinsSide.InletTemp;
                first.ThermodynamicData.FinsSide.InletHumidity = other.ThermodynamicData.FinsSide.InletHumidity;
                first.SetSolverResultData(GetResultTemperatureOutTemp(other, rows, suppUnitWaterOutTemp, exhaustUnitAirTemp, needHighEffCirc));
                heSequential.Add(first);
                remainingRows -= first.RowsCount;
                // The section limit is the remaining rows over heCount, rounded up; for example,
                // 10 rows and heCount 3 give 4.
                maxSectionRows = (int)Math.Ceiling((decimal)remainingRows / heCount);

                HeatExchanger heClone = other.Duplicate(0); heClone.ThermodynamicData.FinsSide.InletTemp = first.ThermodynamicData.FinsSide.OutletTempCurrent;
                heClone.ThermodynamicData.FinsSide.InletHumidity = first.ThermodynamicData.FinsSide.RHOutCurrent;

                double tubesOutTemp = first.ThermodynamicData.TubesSide.InletTemp;
                for (int i = 1; i < heCount; i++)
                {
                    heClone.DimensioningType = DimensioningType.FinnedLengthHeight;
                    heClone.IsManualHeadersSelection = true;
                    if (i != heCount - 1)
                    {
                        rows = Math.Min(maxSectionRows, (int)Math.Round((decimal)remainingRows / (heCount - i)) + countBack);
                        if ((int)Math.Round((decimal)remainingRows / (heCount - i)) + countBack > maxSectionRows)
                            remainingRows -= (int)Math.Round((decimal)remainingRows / (heCount - i)) + countBack - maxSectionRows;

                        heClone.SetSolverResultData(GetResultFromRatingOutTemp(heClone, rows, needHighEffCirc, tubesOutTemp));
                        suppUnitWaterOutTemp = heClone.ThermodynamicData.TubesSide.InletTemp;
                    }
                    else
                    {
                        rows = Math.Min(maxSectionRows, remainingRows);
                        heClone.SetSolverResultData(
                            GetResultTemperatureInTemp(heClone, rows, initialWaterTempTube, createdTempTube, suppUnitWaterOutTemp, needHighEffCirc));
                    }
                    heClone.ComputeSign(); heClone.DimensioningType = other.DimensioningType;
                    heClone.IsManualHeadersSelection = other.IsManualHeadersSelection;
                    heSequential.Add(heClone.Clone());
                    remainingRows -= rows; heClone.ThermodynamicData.FinsSide.InletTemp = heClone.ThermodynamicData.FinsSide.OutletTempCurrent;
                    heClone.ThermodynamicData.FinsSide.InletHumidity = heClone.ThermodynamicData.FinsSide.RHOutCurrent;
                    tubesOutTemp = heClone.ThermodynamicData.TubesSide.InletTemp;
                }

                if (remainingRows != 0) throw new HeatExchangerException("HeRowsProblems");
                // Same 5% acceptance test as in SplitSeriesHeatExchanger, measured against other's
                // air outlet read at the start.
                isWithinTolerance = (createdTempTube - heClone.ThermodynamicData.FinsSide.OutletTempCurrent) / createdTempTube < 0.05;
                countBack++;
            }

            return heSequential;
        }

        /// <summary>
        /// Rates a section at a fixed depth, with the solver choosing the circuits and the tube
        /// outlet temperature given as the first input.
        /// </summary>
        private SolverResults GetResultFromRatingOutTemp(HeatExchanger he, int startHERows, bool needHighEffCirc, double firstInputTemp)
        {
            he.RowsCount = startHERows; he.CircuitsCount = 0; he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Rating;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.OutletTemp;
            he.ThermodynamicData.TubesSide.FirstInput = firstInputTemp; he.ThermodynamicData.TubesSide.OutletTempDesign = firstInputTemp;

            HeatExchangerSolver heSolver = HESolverFactory.Create(token, he, startHERows, 1, 1, 40);
            return heSolver.GetConfiguration(he.GenerateCircuit(needHighEffCirc, heSolver.TubesCount), true);
        }

        /// <summary>
        /// Sizes a section with the Temperature goal: the air must reach designOutTempAir with the
        /// given tube inlet and tube outlet design temperatures. The margin is added for the solve
        /// and then taken off both the result and the coil.
        /// </summary>
        private SolverResults GetResultTemperatureInTemp(HeatExchanger he, int startHERows, double designInTempWater,
            double designOutTempAir, double designOutTempWater, bool needHighEffCirc)
        {
            he.RowsCount = 0; he.CircuitsCount = 0;
            he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Temperature;
            he.ThermodynamicData.FinsSide.OutletTempDesign = designOutTempAir;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.InletTemp;
            he.ThermodynamicData.TubesSide.InletTemp = designInTempWater;
            he.ThermodynamicData.TubesSide.FirstInput = designInTempWater;
            he.ThermodynamicData.TubesSide.OutletTempDesign = designOutTempWater;
            he.ThermodynamicData.FinsSide.SafetyOnSurface += MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;

            HeatExchangerSolver heSolver = HESolverFactory.Create(token, he, startHERows - 2, 1, startHERows, 40);
            SolverResults res = heSolver.GetConfiguration(he.GenerateCircuit(needHighEffCirc, heSolver.TubesCount), true);
            res.FinsTherm.SafetyOnSurface -= MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;
            he.ThermodynamicData.FinsSide.SafetyOnSurface -= MARGIN_FOR_TOLERANCE_ON_EFFICIENCY;

            return res;
        }

        /// <summary>
        /// Sizes with the Temperature goal to reach designOutTempAir, with OutletTemp as the tube
        /// first input type and designOutTempWater written to the tube inlet temperature.
        /// </summary>
        private SolverResults GetResultTemperatureOutTemp(HeatExchanger he, int startHERows, double designOutTempWater,
            double designOutTempAir, bool needHighEffCirc)
        {
            he.RowsCount = 0; he.CircuitsCount = 0;
            he.ThermodynamicData.FinsSide.CalcGoal = HeCalculationGoal.Temperature;
            he.ThermodynamicData.FinsSide.OutletTempDesign = designOutTempAir;
            he.ThermodynamicData.TubesSide.FirstInputType = InputType.OutletTemp;
            he.ThermodynamicData.TubesSide.InletTemp = designOutTempWater;

            HeatExchangerSolver heSolver = HESolverFactory.Create(token, he, 1, 1, startHERows, 40);
            return heSolver.GetConfiguration(he.GenerateCircuit(needHighEffCirc, heSolver.TubesCount), true);
        }
    }
}
