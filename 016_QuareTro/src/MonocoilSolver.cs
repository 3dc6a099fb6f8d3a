/*
 * Solver base for mono-coil heat exchangers with one inlet and one outlet header. The constructor
 * turns the tube-side inputs into design values and sizes tubes and finned length by the
 * dimensioning type. The solve cycle then runs through these steps. ComputeThermodynamicInputs
 * sets velocity and flow limits, AcceptSolution tests each candidate, and
 * ComputeThermodynamicOutputs fills the design results from the accepted state. Header resizing
 * swaps the header pipe and its matching connection in place. Those same header objects feed the
 * parameter arrays and the results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaNix;
using CyreLix;
using System.Threading;

namespace QuareTro
{
    public abstract class MonocoilSolver : HeatExchangerSolver
    {
        #region Constants

        protected const double OPTIMAL_VELOCITY_FOR_MONO = 0.7d;

        #endregion Constants

        #region Members

        protected double tubesMassFlowRateStart;

        #endregion Members

        #region Properties

        public HeaderData InletHeader { get; }

        public int InletHeadersCount { get; protected set; }

        public bool NeedsHighEffCircuit { get; protected set; }

        #endregion Properties

        #region Constructor & Initialization

        public MonocoilSolver(CancellationToken token, int numFiniteVolumes, int startRow, int endRow, int equivalentHesCount, HeatExchanger he) :
            base(token, numFiniteVolumes, startRow, endRow, equivalentHesCount, he)
        {
            // First() throws when no header matches, so the exchanger must list at least one inlet
            // and one outlet header.
            InletHeader = he.HeadersData.Where(h => h.IsInlet).First();
            OutletHeader = he.HeadersData.Where(h => !h.IsInlet).First();
            InletHeadersCount = he.InletsCount;
            OutletHeadersCount = he.OutletsCount;

            // special handling since the mass flow rate is fixed to zero, but the design inlet temperature is fixed a value
            if (he.Type.Code != HeatExchangerCode.MonoPrivate)
            {
                // When the first input is the inlet temperature, FirstInput is overwritten here.
                // Otherwise an outlet-temperature input becomes the design outlet temperature,
                // from either input slot.
                switch (TubesTherm.FirstInputType)
                {
                    case InputType.InletTemp:
                        // The recovery system solver sets the coil's inlet temperature itself on
                        // each turn, so that value is the first input.
                        TubesTherm.FirstInput = TubesTherm.InletTemp;
                        break;

                    case InputType.OutletTemp:
                        TubesTherm.OutletTempDesign = TubesTherm.FirstInput;
                        break;
                }

                switch (TubesTherm.SecondInputType)
                {
                    case InputType.OutletTemp:
                        TubesTherm.OutletTempDesign = TubesTherm.SecondInput;
                        break;

                    case InputType.FlowRate:
                    case InputType.UnitFlowRate:
                        TubesTherm.InputUnitFlowRate = TubesTherm.SecondInput;
                        break;
                }

                // Fluid density is taken at the inlet temperature when it is given, and otherwise
                // at the design outlet temperature.
                if (TubesTherm.FirstInputType == InputType.InletTemp)
                {
                    TubesTherm.TemperatureForDensity = TubesTherm.InletTemp;
                }
                else
                {
                    TubesTherm.TemperatureForDensity = TubesTherm.OutletTempDesign;
                }
            }

            // A fixed inlet pressure. ComputeThermodynamicOutputs later scales it by 100 and
            // subtracts MaxPressureDrop to get the pressure for the liquid heat capacity.
            TubesTherm.PressureAtFluidInlet = 4.0d;

            switch (DimensioningType)
            {
                case DimensioningType.FinnedLengthHeight:
                    TubesCount = he.TubesPerRowCount;
                    FinnedLength = he.FinnedLength;
                    break;

                // Height and the length left after the standard header and cover/tray allowances
                // set the tube count. Finned length stays NaN, since SetFinnedLength can derive it
                // from the overall length.
                case DimensioningType.OverallLengthHeight:
                    TubesCount = FrameRules.GetTubesNumber(OverallDimensions.Height, OverallDimensions.Length - StdHeaderHeightSize - ExtraCoversTraySize,
                        Geometry.TubePitch, he.Weight, he.FrameData.DripTrayType);
                    FinnedLength = double.NaN;
                    break;

                case DimensioningType.OverallLengthOnly:
                    TubesCount = he.TubesPerRowCount;
                    FinnedLength = double.NaN;
                    break;

                case DimensioningType.OverallHeightOnly:
                    FinnedLength = he.FinnedLength;
                    TubesCount = FrameRules.GetTubesNumber(OverallDimensions.Height, FinnedLength,
                        Geometry.TubePitch, he.Weight, he.FrameData.DripTrayType);
                    break;
            }
        }

        /// <summary>
        /// Returns null when fins data, geometry, WpType or tube is missing. Otherwise it returns a
        /// 100-slot array. The common values are written first, then the header and connection
        /// material types go in slots 9 to 12, the tube inlet temperature in slot 28 and -1 in slot
        /// 50.
        /// </summary>
        public override double[] GetFixedParameters(FinsCoeff finsCoeffSet)
        {
            if (FinsTherm == null
                || Geometry == null
                || WpType == null
                || Tube == null)
            {
                return null;
            }

            double[] p = new double[100];

            SetFixedCommonParameters(p, finsCoeffSet);

            p[9] = (double)InletHeader.Header.Material.Type;
            p[10] = (double)InletHeader.ConnectionData.Connection.Item.Material.Type;
            p[11] = (double)OutletHeader.Header.Material.Type;
            p[12] = (double)OutletHeader.ConnectionData.Connection.Item.Material.Type;
            p[28] = TubesTherm.InletTemp;
            p[50] = -1.0d;

            return p;
        }

        /// <summary>
        /// The common values are written first. Every slot assigned after that call takes
        /// precedence in any slot both write. Slots 17 to 22 hold 150 plus the header OD, for
        /// example 150 + 42.4 = 192.4 for a 42.4 header.
        /// </summary>
        public override double[] GetVariableParameters(double rowsNum, double circsNum)
        {
            double[] p = new double[24];

            SetVariableCommonParameters(p, rowsNum, circsNum);
            p[7] = InletHeadersCount;

            p[3] = InletHeader.Header.OD;
            p[4] = InletHeader.ConnectionData.Connection.Item.OD;
            p[11] = InletHeader.Header.Thickness;
            p[13] = InletHeader.ConnectionData.Count;
            p[16] = InletHeader.ConnectionData.Connection.Item.Thickness;
            p[17] = 150d + InletHeader.Header.OD;
            p[18] = 150d + InletHeader.Header.OD;
            p[19] = 150d + InletHeader.Header.OD;

            p[5] = OutletHeader.Header.OD;
            p[6] = OutletHeader.ConnectionData.Connection.Item.OD;
            p[8] = OutletHeadersCount;
            p[9] = 1d;
            p[10] = 1d;
            p[12] = OutletHeader.Header.Thickness;
            p[14] = OutletHeader.ConnectionData.Count;
            p[15] = OutletHeader.ConnectionData.Connection.Item.Thickness;
            p[20] = 150d + OutletHeader.Header.OD;
            p[21] = 150d + OutletHeader.Header.OD;
            p[22] = 150d + OutletHeader.Header.OD;

            p[23] = 1.3;

            return p;
        }

        #endregion Constructor & Initialization

        #region Protected Methods

        protected override void SetMinMaxIntFluidSectionVelocities()
        {
            // Fixed limits for this coil type. The header ceiling of 2.5 lies above the tube
            // ceiling of 2.0.
            TubeVelocityMax = 2.0d;
            TubeVelocityMin = 0.01d;
            HeaderVelocityMax = 2.5d;
        }

        protected override void ComputeThermodynamicInputs(bool needsHeOldZeller)
        {
            NeedsHighEffCircuit = needsHeOldZeller;

            FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;
            SetExtVectorOutletTempGuess();
            SetXoutMax();

            // A given flow rate collapses the mass flow search range to that single value.
            if (TubesTherm.SecondInputType.IsFlowRate())
            {
                MassFlowRateMax = MassFlowRateMin = TubesTherm.MassFlowRate;
            }
            SetMinMaxIntFluidSectionVelocities();
            // The mass-flow-or-temperature range is computed unless the flow rate is given and the
            // first input is not an outlet temperature.
            if ((TubesTherm.SecondInputType.IsFlowRate() && TubesTherm.FirstInputType != InputType.OutletTemp) == false)
            {
                SetMinMaxIntVectMassFlowRateOrTemp();                
            }
        }

        /// <summary>
        /// The satisfaction flags and the balance increment are reset on each call. A pressure-drop
        /// failure rejects at once and clears circuitsValidator. The internal-vector result does
        /// not short-circuit, so the external check still runs and updates circuitsValidator. The
        /// balance is tested only when both vectors pass.
        /// </summary>
        protected override bool AcceptSolution()
        {
            intVectMassFlowRateIncrBalance = 0.0d;
            isIntVectSatisfied = false;
            isExtVectSatisfied = false;
            isPresDropSatisfied = false;

            if (IsPressureDropSatisfied())
            {
                isPresDropSatisfied = true;
            }
            else
            {
                circuitsValidator = 0;
                return false;
            }

            if (IsIntVectorSatisfied())
            {
                isIntVectSatisfied = true;
            }
            if (IsExtVectorSatisfied(FinsTherm.CapacityCurrent, FinsTherm.OutletTempCurrent))
            {
                circuitsValidator = 0;
                isExtVectSatisfied = true;
            }
            else
            {
                ++circuitsValidator;
            }

            if (!isExtVectSatisfied || !isIntVectSatisfied)
            {
                return false;
            }

            return IsBalanceSatisfied();
        }

        public void ComputeThermodynamicOutputs()
        {
            double XOutBalance = 0.0d;

            if (accepted)
            {
                // Skipped when condensate is about zero, which also avoids dividing by it.
                // Otherwise it is the air enthalpy drop beyond the reported capacity, per unit of
                // condensate, floored at 0. For example, dry air 3600 with an enthalpy drop of
                // 2000 gives 2000; capacity 1.5 gives 1500; condensate 36 gives 0.01; so
                // XOutBalance is 500 / 0.01 = 50000.
                if (!Utils.AreSimilar(FinsTherm.CondensateCurrent, 0.0d, 0.00001d, true, true))
                {
                    XOutBalance = Math.Max(0, (FinsTherm.DryAirFlowRate / 3600.0 * (FinsTherm.HIn - FinsTherm.HOutCurrent) -
                        Math.Abs(FinsTherm.CapacityCurrent) * 1000.0) / (FinsTherm.CondensateCurrent / 3600.0));
                }

                switch (FinsTherm.CalcGoal)
                {
                    case HeCalculationGoal.Temperature:
                        // Design capacity is the negated air enthalpy drop plus XOutBalance times
                        // the moisture drop, taken to the capacity scale by /3600/1000.
                        FinsTherm.CapacityDesign = -FinsTherm.DryAirFlowRate * (FinsTherm.HIn - ThermodynamicData.HOutDesign + XOutBalance * (FinsTherm.XIn - ThermodynamicData.XOutDesign)) / 3600.0 / 1000.0;
                        break;

                    case HeCalculationGoal.Capacity:
                        // The gas temperature from design enthalpy and humidity comes back
                        // absolute, so KELVIN is subtracted.
                        FinsTherm.OutletTempDesign = Thermodynamics.GetGasTofhPX(FinsTherm.Fluid.Id, ThermodynamicData.HOutDesign, 0.0, ThermodynamicData.XOutDesign,
                            FinsTherm.Fluid.MolarFractionO2, FinsTherm.Fluid.MolarFractionN2, FinsTherm.Fluid.MolarFractionCO2, FinsTherm.Fluid.MolarFractionH2O) - Constants.KELVIN;
                        FinsTherm.CapacitySensibleDesign = -FinsTherm.DryAirFlowRate * (FinsTherm.HIn - ThermodynamicData.HOutDesign) / 3600.0 / 1000.0;
                        break;

                    case HeCalculationGoal.Rating:
                        FinsTherm.CapacityDesign = FinsTherm.CapacityCurrent;
                        FinsTherm.CapacitySensibleDesign = FinsTherm.CapacitySensibleCurrent;
                        TubesTherm.OutletTempDesign = TubesTherm.OutletTempCurrent;
                        FinsTherm.OutletTempDesign = FinsTherm.OutletTempCurrent;
                        break;
                }

                // Condensate is reported as zero when there is no dry air flow or the dry mass
                // flow has not converged.
                FinsTherm.CondensateDesign = (FinsTherm.DryAirFlowRate == 0.0d || !FinsTherm.HasDryMassFlowRateConverged ? 0.0d : (FinsTherm.XIn - ThermodynamicData.XOutDesign) * FinsTherm.DryAirFlowRate);

                if (ShowUserDesignPoint) // sensible line for - select type (overrides the computations for capacities and outputs)
                {
                    FinsTherm.CapacityDesign = -FinsTherm.DryAirFlowRate * (FinsTherm.HIn - ThermodynamicData.HOutDesign + XOutBalance * (FinsTherm.XIn - ThermodynamicData.XOutDesign)) / 3600.0 / 1000.0;
                    if (TubesTherm.FirstInputType != InputType.OutletTemp && TubesTherm.SecondInputType != InputType.OutletTemp)
                    {
                        // Tube outlet enthalpy follows from giving the fins-side design capacity
                        // to the tube mass flow.
                        double HOut = TubesTherm.HIn - FinsTherm.CapacityDesign * 1000.0 * 3600.0 / TubesTherm.MassFlowRate;
                        double TOut = TubesTherm.InletTemp;
                        double CpL;
                        double HDiff = 0.0d;
                        // Fixed-point search for the outlet temperature. Starting from the inlet
                        // temperature, each pass evaluates liquid Cp at the current guess and sets
                        // TOut to HOut / Cp. It stops once TOut·Cp is within 0.1 of HOut, or after
                        // 5000 passes.
                        for (int i = 0; Math.Abs(HDiff - HOut) > 0.1d && i < 5000; ++i)
                        {
                            CpL = Thermodynamics.GetFluidCpL(TubesTherm.Fluid.Id, TOut + Constants.KELVIN, TubesTherm.PressureAtFluidInlet * 100.0d - TubesTherm.MaxPressureDrop, TubesTherm.GetMixtureFractionByMass(), TubesTherm.GetMixturePercentageByVolume());
                            HDiff = TOut * CpL;
                            TOut = HOut / CpL;
                        }

                        TubesTherm.OutletTempDesign = TOut;
                    }
                }
            }
            else
            {
                // Without an accepted solution, every design and current output is reported as
                // zero.
                FinsTherm.CapacityDesign = 0.0d;
                FinsTherm.OutletTempDesign = 0.0d;
                FinsTherm.CapacitySensibleDesign = 0.0d;
                FinsTherm.CapacityDesign = 0.0d;
                FinsTherm.CapacitySensibleDesign = 0.0d;
                TubesTherm.OutletTempDesign = 0.0d;
                FinsTherm.OutletTempDesign = 0.0d;
                FinsTherm.CapacityCurrent = 0.0d;
                FinsTherm.CapacitySensibleCurrent = 0.0d;
                TubesTherm.OutletTempCurrent = 0.0d;
                FinsTherm.OutletTempCurrent = 0.0d;
            }
        }

        protected override void SetInletsDiameter()
        {
            // The inlet header pipe and count are replaced in place. The connection is then
            // re-matched to the new pipe and may become null.
            var (bestHeader, bestHeadersCount) = GetMinFlowRateHeaders(InletHeader.Header);
            InletHeadersCount = bestHeadersCount;
            InletHeader.Header = bestHeader;
            InletHeader.ConnectionData.Connection = SetConnection(InletHeader.Header);
        }

        protected override void SetOutletsDiameter()
        {
            var (bestHeader, bestHeadersCount) = GetMinFlowRateHeaders(OutletHeader.Header);
            OutletHeadersCount = bestHeadersCount;
            OutletHeader.Header = bestHeader;
            OutletHeader.ConnectionData.Connection = SetConnection(OutletHeader.Header);
        }

        /// <summary>
        /// Picks the connection whose OD and thickness equal the header's; yields null when none
        /// matches. It searches the supported list of the given header.
        /// </summary>
        private JointedItem<StockPipe> SetConnection(StockPipe header)
        {
            return header.SupportedConnections.Where(v => v.Item.OD == header.OD && v.Item.Thickness == header.Thickness).FirstOrDefault();
        }

        protected override void CheckManualDiameter(bool throwOnTooSmallHeader)
        {
            if (HeatExchangersCount == 1)
            {
                ICollection<ValidationOutcome> errors = new List<ValidationOutcome>();
                // The header rule class comes from the density temperature: 110 or more is MonoHP,
                // 50 or more is MonoMP, and lower is Mono. For example, 80 gives MonoMP.
                var he = TubesTherm.TemperatureForDensity >= 110.0d ? HeatExchangerCode.MonoHP : (TubesTherm.TemperatureForDensity >= 50.0d ? HeatExchangerCode.MonoMP : HeatExchangerCode.Mono);
                // Candidates are the distinct inner bores (OD minus twice the thickness) in
                // ascending order. The flow passed is the volume flow, mass flow divided by liquid
                // density.
                bool success = HeaderRules.TryGetMinimumHeaderID(AvailableHeaders.SelectDistinct(v => v.OD - 2.0d * v.Thickness).OrderBy(v => v), he,
                    InletHeader.Header.MaterialType, 1, TubesTherm.MassFlowRate / TubesTherm.MonophaseLiquidDensity, TubesTherm.Fluid.SpecificGravity,
                    false, out double minHeaderID, out int numCircuitsRequired);
                var numMin = Math.Min(InletHeadersCount, OutletHeadersCount);
                // Fails when no size fits, when more circuits are required than the smaller
                // header count, or when either header bore is below the minimum.
                if (throwOnTooSmallHeader && (!success || numCircuitsRequired > numMin || InletHeader.Header.OD - 2.0d * InletHeader.Header.Thickness < minHeaderID
                    || OutletHeader.Header.OD - 2.0d * OutletHeader.Header.Thickness < minHeaderID))
                {
                    // Only an absolute flow-rate input raises ThermodynamicException with a
                    // validation entry. A unit flow rate or other inputs raise
                    // HeatExchangerException.
                    if (TubesTherm.SecondInputType == InputType.FlowRate)
                    {
                        errors.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationHeaderSelectedSmall", "RecSys"));
                        throw new ThermodynamicException("ThermoHeadersTooSmall", errors);
                    }
                    else
                    {
                        throw new HeatExchangerException("ThermoHeadersTooSmall");
                    }
                }
            }
        }

        protected override void SetInletsOutlets(SolverResults res)
        {
            res.InletsCount = InletHeadersCount;
            res.OutletsCount = OutletHeadersCount;
            res.HeaderInlets = InletHeader.Header;
            res.HeaderOutlets = OutletHeader.Header;
        }

        protected override void SetFinnedLength()
        {
            // The larger header OD sets the extra space. Each exchanger loses that rounded space
            // plus the cover/tray allowance from the overall length. For example, 2000 − 2 × (120
            // + 30) = 1700.
            double wallMax = Math.Max(InletHeader.Header.OD, OutletHeader.Header.OD);
            var stdHeight = Geometry.DefaultBends[Tube].StdHeight;
            double finnedLengthQuant = Math.Round(FrameRules.GetExtraSpaceLength(wallMax, 0.0d, false, false, IsHighEfficiencyCircuitation, StdHeaderHeightSize, WpType.HasOppositeHeaders,
                stdHeight, false, CircuitsCount <= 1));
            finnedLengthQuant += ExtraCoversTraySize;
            FinnedLength = OverallDimensions.Length - HeatExchangersCount * finnedLengthQuant;
        }

        protected virtual IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount)
        {
            // Limits fed lines to 4 and leaves the next bound unlimited.
            return base.GetAllowableCircuitsCombinations(rowsCount, maxFedLinesCount: 4, double.PositiveInfinity, false);
        }

        #endregion Protected Methods
    }
}
