/*
 * Sets up and drives a heat exchanger coil calculation: the abstract HeatExchangerSolver holds the
 * exchanger's geometry, fin and operating data, and derived solvers supply the parameter arrays,
 * header sizing and acceptance checks. CallFortranCalculation builds fin coefficients from the
 * static FINS_COEFFICIENTS table, asks the derived class for header diameters and the fixed and
 * variable parameter arrays, calls CyreLix.Thermodynamics.SetCalcCoil, and copies its results into
 * the shared ThermodynamicData through FinsTherm and TubesTherm. It repeats this until the dry air
 * flow rate stops changing at three decimals. The integer circuit layout it needs comes from
 * GetCircuit, which builds it with GetCircuitsConfiguration and keeps it in the static
 * CIRCUITS_CACHE. SetFixedCommonParameters and SetVariableCommonParameters fill the slots shared
 * by every derived parameter layout.
 */
using DBMCommon.Algorithms;
using AlvaNix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace QuareTro
{
    /// <summary>
    /// Base for solvers that size or rate a finned coil. Derived classes implement the abstract
    /// steps, such as header diameters, parameter arrays and satisfaction tests, while this class
    /// owns the calculation loop, the circuit encoding and the lookup tables. Most state lives in
    /// ThermodynamicData and in the protected-set properties, which both this class and its
    /// subclasses change between calls.
    /// </summary>
    public abstract class HeatExchangerSolver
    {
        /// <summary>
        /// Per-criterion result flags for derived solvers, next to the matching abstract
        /// Is...Satisfied checks; this class declares them but never sets or reads them itself.
        /// </summary>
        protected bool isIntVectSatisfied;
        protected bool isExtVectSatisfied;
        protected bool isPresDropSatisfied;
        protected bool isBalanceSatisfied;
        protected int circuitsValidator;
        protected double intVectMassFlowRateIncrBalance;
        protected const double optimalVelocityForEvap = 0.2; //[m/sec]
        protected bool accepted;
        /// <summary>
        /// Candidate fin pitches, filled once in the constructor: every pitch the geometry offers
        /// for the fin that is not below the starting FinPitch when auto pitch is on, otherwise
        /// just the configured pitch.
        /// </summary>
        protected double[] availableFinsPitches;
        /// <summary>
        /// Checked once per pass of the loop in CallFortranCalculation, so a cancellation stops the
        /// calculation between two SetCalcCoil calls and raises OperationCanceledException.
        /// </summary>
        protected readonly CancellationToken token;

        /// <summary>
        /// Steps that each derived solver must supply. GetFixedParameters and GetVariableParameters
        /// build the arrays passed to SetCalcCoil, and the header and finned-length setters run
        /// inside the calculation loop before those arrays are built.
        /// </summary>
        public abstract SolverResults GetConfiguration(CircuitData heOld, bool throwOnTooSmallHeader = true);
        public abstract double[] GetFixedParameters(FinsCoeff finsCoeffSet);
        public abstract double[] GetVariableParameters(double rowsNum, double circsNum);
        protected abstract void SetMinMaxIntVectMassFlowRateOrTemp();
        protected abstract void SetMinMaxIntFluidSectionVelocities();
        protected abstract void ComputeThermodynamicInputs(bool needsHeOldZeller);
        protected abstract void SetExtVectorOutletTempGuess();
        protected abstract void ComputeIntVectFlowRateIncrement();
        protected abstract bool AcceptSolution();
        protected abstract bool IsExtVectorSatisfied(double capacityCurrent, double outTempCurrent);
        protected abstract bool IsIntVectorSatisfied();
        protected abstract bool IsBalanceSatisfied();
        protected abstract void SetInletsDiameter();
        protected abstract void SetOutletsDiameter();
        protected abstract void CheckManualDiameter(bool throwOnTooSmallHeader);
        protected abstract void SetFinnedLength();
        protected abstract void SetInletsOutlets(SolverResults res);

        /// <summary>
        /// Looks up the eight dry and wet fin coefficients for a geometry, row count, fin pitch and
        /// fin shape. The pitch becomes an integer key in hundredths, so only pitches present in
        /// FINS_COEFFICIENTS resolve.
        /// </summary>
        private static (double, double, double, double, double, double, double, double) GetFinsCoefficients(GeometryType geometry, int rowsNum, double finsPitch, FinsShapes finsShape)
        {
            // Rounds the pitch to a whole number of hundredths, with ties away from zero. For
            // example, 2.5 becomes 250 and 2.4 becomes 240, which matches the table keys. A pitch
            // of 2.555 gives 256 and has no entry.
            int finsPitchCm = (int)Math.Round(finsPitch * 100, MidpointRounding.AwayFromZero);
            // The dictionary indexer throws KeyNotFoundException for any combination not listed,
            // for example a row count above 6 or a shape without entries for that geometry.
            // Callers pass Math.Min(6, RowsCount) for that reason.
            return FINS_COEFFICIENTS[(geometry, rowsNum, finsPitchCm, finsShape)];
        }

        /// <summary>
        /// Shared working state for both fluids. CallFortranCalculation writes each pass's results
        /// into it through FinsTherm and TubesTherm, and GetThermalData hands it to SolverResults.
        /// </summary>
        public ThermodynamicData ThermodynamicData { get; }
        public Geometry Geometry { get; }
        /// <summary>
        /// The row, circuit and tube counts and the finned length have protected setters, so
        /// derived solvers can change the exchanger between calculation passes. GetCircuit and the
        /// parameter builders always read the current values.
        /// </summary>
        public int RowsCount { get; protected set; }
        public int CircuitsCount { get; protected set; }
        public int TubesCount { get; protected set; }
        public double FinnedLength { get; protected set; }
        public double FinPitch { get; protected set; }
        public FinsShapes FinsShape { get; protected set; }
        public StockTube Tube { get; }
        public IEnumerable<StockPipe> AvailableHeaders { get; }
        /// <summary>
        /// Taken from the constructor's equivalentHesCount argument.
        /// </summary>
        protected int HeatExchangersCount { get; }
        public double ShouldersThickness { get; }
        public object Metadata { get; }
        public FinsCoeff FinsCoeff { get; set; }
        public int StartRow { get; }
        public int EndRow { get; }
        public OperatingConditions OperatingCond { get; }
        /// <summary>
        /// Comes from he.WorkingPosition, or from the WorkingPositions entry with key "01110111"
        /// when the heat exchanger's position is UNDEFINED.
        /// </summary>
        public WorkingPosition WpType { get; } //01110111
        public int IdTransferModel { get; }
        public int NumFiniteVolumes { get; }
        public double FinThickness { get; }
        public MaterialType FinMaterialId { get; }
        public double FinMaterialCond { get; }
        public FinCollarTypes FinsCollar { get; }
        /// <summary>
        /// Values from the previous iteration, kept for derived solvers; this class does not read
        /// them.
        /// </summary>
        protected double PreviousTemperatureError { get; set; }
        protected double PreviousVaporQualityError { get; set; }
        protected double PreviousTubesMassFlowForError { get; set; }
        public bool IsHighEfficiencyCircuitation { get; protected set; }
        public HeaderData OutletHeader { get; protected set; }
        public int OutletHeadersCount { get; protected set; }
        public bool IsManualHeadersSelection { get; }
        public DimensioningType DimensioningType { get; }
        public Dimension OverallDimensions { get; }
        public double StdHeaderHeightSize { get; }
        public double ExtraCoversTraySize { get; }
        /// <summary>
        /// Flow, temperature, capacity, velocity and enthalpy bounds that the derived solvers'
        /// min/max setters fill; this class only stores them.
        /// </summary>
        protected double MassFlowRateMax { get; set; }
        protected double MassFlowRateMin { get; set; }
        public double InletTempMin { get; set; }
        public double InletTempMax { get; set; }
        public double RequiredCapacityMin { get; set; }
        public double RequiredCapacityMax { get; set; }
        public double TubeVelocityMax { get; set; }
        public double TubeVelocityMin { get; set; }
        public double HeaderVelocityMax { get; set; }
        public double HLMin { get; set; }
        public double HLMax { get; set; }
        public double HOutMin { get; set; }
        public double HOutMax { get; set; }
        public DllOutputInfo DllInfo { get; protected set; }
        /// <summary>
        /// Shortcuts to the two sides of ThermodynamicData; reads and writes through them change
        /// the same object.
        /// </summary>
        public FinsThermodynamicData FinsTherm => ThermodynamicData.FinsSide;
        public TubesThermodynamicData TubesTherm => ThermodynamicData.TubesSide;

        /// <summary>
        /// Says whether a result must still be checked against the thermal design targets. Both
        /// rules below return false, and any other case returns true.
        /// </summary>
        public bool ToBeCheckedForThermDesign
        {
            get
            {
                // A fixed dry-air flow together with a tube side given by inlet temperature and a
                // flow rate leaves nothing to check, so the answer is false.
                if (FinsTherm.IsDryMassFlowRateAvailable && TubesTherm.FirstInputType == InputType.InletTemp && TubesTherm.SecondInputType.IsFlowRate())
                {
                    //the dry air is fixed and the fluid mass flow rate is variable
                    return false;
                }

                // A rating calculation only evaluates the given coil, so it is never checked
                // against design targets.
                if (FinsTherm.CalcGoal == HeCalculationGoal.Rating)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True when either tube-side input is an outlet temperature, or when the fin side is not
        /// doing a rating. Only a rating with no outlet temperature on the tube side hides the user
        /// design point.
        /// </summary>
        public bool ShowUserDesignPoint
        {
            get
            {
                if (TubesTherm.SecondInputType == InputType.OutletTemp || TubesTherm.FirstInputType == InputType.OutletTemp)
                {
                    return true;
                }
                if (FinsTherm.CalcGoal != HeCalculationGoal.Rating)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Copies the heat exchanger's data into the solver. Bare tubes are stored as no fin shape,
        /// zero fin thickness and conductivity, and an undefined fin material. The zero
        /// conductivity is what later sends SetFixedCommonParameters down its bare-tube branch.
        /// </summary>
        public HeatExchangerSolver(CancellationToken token, int numFiniteVolumes, int startRow, int endRow, int equivalentHesCount, HeatExchanger he)
        {
            // Bare tubes have no collar. Otherwise the geometry is asked which collar type suits
            // this fin and pitch.
            FinCollarTypes collarType = he.FinsData.HasBareTubes ? FinCollarTypes.None : he.Geometry.GetSupportedCollarTypes(he.FinsData.Fin, he.FinsData.FinPitch);

            // The extra size depends on three things: whether there is a cover plate on either
            // side, whether there is a cover box, and whether there is a drip tray.
            // GetAllowableCircuitsCombinations subtracts it from the overall length.
            double extraCoversSize = FrameRules.GetExtraCoversSize(he.FrameData.HasInletSideCoverPlate
                                                                   || he.FrameData.HasOutletSideCoverPlate, he.FrameData.CoverBoxType != CoverBoxType.NONE, he.FrameData.DripTrayType != DripTrayType.NONE);

            this.token = token;
            this.ThermodynamicData = new ThermodynamicData(he.ThermodynamicData);
            this.Geometry = he.Geometry;
            this.RowsCount = he.RowsCount;
            this.CircuitsCount = he.CircuitsCount;
            this.Tube = he.TubesData.Tube;
            this.ShouldersThickness = he.FrameData.Shoulders.Thickness;
            this.Metadata = he.Metadata;
            this.OperatingCond = new OperatingConditions(he.OperatingConditions);
            // An UNDEFINED working position falls back to the entry stored in WorkingPositions
            // under the shown key, so WpType always holds a concrete position.
            this.WpType = he.WorkingPosition == WorkingPosition.UNDEFINED ? he.WorkingPositions["01110111"] : he.WorkingPosition;
            this.IdTransferModel = 1;
            this.NumFiniteVolumes = numFiniteVolumes;
            this.FinPitch = he.FinsData.FinPitch;
            this.FinsShape = he.FinsData.HasBareTubes ? FinsShapes.None : he.FinsData.Fin.Shape;
            this.FinThickness = he.FinsData.HasBareTubes ? 0 : he.FinsData.Fin.Thickness;
            this.FinMaterialId = he.FinsData.HasBareTubes ? MaterialType.Undefined : he.FinsData.Fin.MaterialType;
            this.FinMaterialCond = he.FinsData.HasBareTubes ? 0 : he.FinsData.Fin.Material.Conductivity;
            // A sinusoidal collar is stored as plain, so the value written to the parameter array
            // is never the sinusoidal code.
            this.FinsCollar = collarType == FinCollarTypes.Sinusoidal ? FinCollarTypes.Plain : collarType;
            // Headers are filtered by type, norms, operating conditions and the material of the
            // first configured header. HeadersData therefore needs at least one entry, or First
            // throws. The Select is never materialized, so the filter runs again each time
            // AvailableHeaders is enumerated.
            this.AvailableHeaders = he.TubesData.FilterHeaders(he.Type, he.NormsData, he.OperatingConditions, he.HeadersData.First().Header.Material).Select(v => v.Item);
            this.StartRow = startRow;
            this.EndRow = endRow;
            this.IsManualHeadersSelection = he.IsManualHeadersSelection;
            this.DimensioningType = he.DimensioningType;
            this.HeatExchangersCount = equivalentHesCount;

            // Sets which overall dimensions are fixed. Finned sizing keeps no overall dimensions,
            // and any axis not given is NaN. A dimensioning type not listed also leaves
            // OverallDimensions null.
            switch (this.DimensioningType)
            {
                case DimensioningType.FinnedLengthHeight:
                    this.OverallDimensions = null;
                    break;

                case DimensioningType.OverallLengthHeight:
                    this.OverallDimensions = new Dimension(he.OverallDimensions);
                    break;

                case DimensioningType.OverallLengthOnly:
                    this.OverallDimensions = new Dimension(he.OverallDimensions.Length, double.NaN, double.NaN);
                    break;

                case DimensioningType.OverallHeightOnly:
                    this.OverallDimensions = new Dimension(double.NaN, he.OverallDimensions.Height, double.NaN);
                    break;
            }

            this.StdHeaderHeightSize = he.HeadersHeight;
            this.ExtraCoversTraySize = extraCoversSize;
            // With auto pitch the candidates start at the configured pitch. For example, with
            // pitches 2.0, 2.5 and 3.0 available and FinPitch 2.5, the array holds 2.5 and 3.0.
            this.availableFinsPitches = he.FinsData.IsAutoFinsPitch ? he.Geometry.GetFinPitchesForFin(he.FinsData.Fin, ProjectType.ThermCalc).Where(v => v >= FinPitch).ToArray() : new[] { he.FinsData.FinPitch };
            // Starts with zero execution time, iterations and exit code, so GetThermalData has a
            // value even before any calculation has run.
            this.DllInfo = new DllOutputInfo(0, 0, 0);
        }

        /// <summary>
        /// Runs the coil calculation for a given circuit encoding, row count and circuit count.
        /// Before the loop, HasDryMassFlowRateConverged is set to whether the dry flow is known;
        /// after the loop it is set to true. Each pass sizes the headers, rebuilds both parameter
        /// arrays, calls SetCalcCoil and stores its results. The raw results array is returned and
        /// its values are also stored in FinsTherm, TubesTherm and DllInfo.
        /// </summary>
        public double[] CallFortranCalculation(int[] fortranCirc, double rowsNum, double circsNum, bool throwOnTooSmallHeader)
        {
            //force the invalidation of the result precedent solution saitsfaying the thermal design
            FinsTherm.HasDryMassFlowRateConverged = FinsTherm.IsDryMassFlowRateAvailable;

            // These allocations are replaced on every pass by the arrays that the derived
            // GetFixedParameters and GetVariableParameters return.
            double[] fixedParams = new double[100];
            double[] variableParams = new double[31];
            // SetCalcCoil fills this array, whose length grows with the circuit count as 5 *
            // circsNum + 21. For example, three circuits give 20 + 10 + 5 + 1 = 36 slots. circsNum
            // is truncated to int first.
            double[] results = new double[20 + ((int)circsNum - 1) * 5 + 5 + 1];

            #region Calculation of fin coeffs
            // The coefficient table only covers one to six rows, so deeper coils use the six-row
            // coefficients. SetFixedCommonParameters then rescales the C terms for the real row
            // count.
            int finsTubesRows = Math.Min(6, RowsCount);
            var (adry, bdry, cdry, ddry, awet, bwet, cwet, dwet) = GetFinsCoefficients(Geometry.Code, finsTubesRows, FinPitch, FinsShape);
            FinsCoeff fc = new FinsCoeff(Geometry.Code, finsTubesRows, FinPitch, FinsShape, adry, bdry, cdry, ddry, awet, bwet, cwet, dwet); //12/12/2017. Added the fin pitch to match the xls values

            // User-supplied coefficients override the table one by one. Any that are NaN keep the
            // table value, so a partly filled FinsCoeff still gives a full set.
            if (FinsCoeff != null)
            {
                fc = fc.CreateWith(Adry: double.IsNaN(FinsCoeff.Adry) ? fc.Adry : FinsCoeff.Adry,
                                   Bdry: double.IsNaN(FinsCoeff.Bdry) ? fc.Bdry : FinsCoeff.Bdry,
                                   Cdry: double.IsNaN(FinsCoeff.Cdry) ? fc.Cdry : FinsCoeff.Cdry,
                                   Ddry: double.IsNaN(FinsCoeff.Ddry) ? fc.Ddry : FinsCoeff.Ddry,
                                   Awet: double.IsNaN(FinsCoeff.Awet) ? fc.Awet : FinsCoeff.Awet,
                                   Bwet: double.IsNaN(FinsCoeff.Bwet) ? fc.Bwet : FinsCoeff.Bwet,
                                   Cwet: double.IsNaN(FinsCoeff.Cwet) ? fc.Cwet : FinsCoeff.Cwet,
                                   Dwet: double.IsNaN(FinsCoeff.Dwet) ? fc.Dwet : FinsCoeff.Dwet); //we verified that from xml file only nan is NOT possible. Perhaps a different extraction method must used
            }
            #endregion

            #region Set Initial Outlet Temperatures
            //necessary to determine the outlet relative humidity from external fluid at column 28 of varPars (isal HA2W)
            if (!FinsTherm.IsDryMassFlowRateAvailable)
            {
                // Seeds the fin-side outlet temperature before the first call when the dry air
                // flow is not known. A heated fin aiming at a temperature starts from its design
                // outlet temperature, and every other case starts from the inlet temperature.
                if (FinsTherm.CalcGoal == HeCalculationGoal.Temperature && ThermodynamicData.IsFinHeated)
                {
                    FinsTherm.OutletTempCurrent = FinsTherm.OutletTempDesign;
                }
                else
                { //prima HA2W
                    FinsTherm.OutletTempCurrent = FinsTherm.InletTemp;
                }
            }
            #endregion

            // The flow before the first pass. The loop averages each new flow with this one and
            // uses it as its convergence reference.
            double previousDryMassFlowRate = FinsTherm.DryAirFlowRate;
            do
            {
                // Checked before any work in a pass, so a cancelled token never starts a new
                // SetCalcCoil call.
                token.ThrowIfCancellationRequested();

                //Set Inlet And Outlet DN
                if (!IsManualHeadersSelection)
                {
                    // Header diameters are recomputed on every pass because the flows may have
                    // changed. With manual selection, the chosen headers are only checked, and
                    // throwOnTooSmallHeader decides whether an undersized header throws.
                    SetInletsDiameter(); //Existing inlet diameter is correct only if we are going from bigger to smaller size convergence. The other way around must follow outlet logic
                    SetOutletsDiameter();
                }
                else
                {
                    CheckManualDiameter(throwOnTooSmallHeader);
                }

                //Finned Length can change as fallout of total width/Total height solution
                if (this.DimensioningType == DimensioningType.OverallLengthHeight || this.DimensioningType == DimensioningType.OverallLengthOnly)
                {
                    // Only the overall-length dimensioning modes derive the finned length, so it
                    // must be set before the parameter arrays that carry it are built.
                    SetFinnedLength();
                }

                #region Set input variables and parameters
                // The fin coefficients fc, with any overrides applied, go into the fixed
                // parameters.
                fixedParams = GetFixedParameters(fc);
                variableParams = GetVariableParameters(rowsNum, circsNum);
                #endregion
                // Overwrites the dry air flow in the fixed parameters with the midpoint of the
                // previous and current flows. For example, a previous flow of 1.0 and a current
                // flow of 1.2 send 1.1, which damps swings between passes.
                fixedParams[25] = previousDryMassFlowRate + (FinsTherm.DryAirFlowRate - previousDryMassFlowRate) / 2; //use an average of current and previous to smooth convergence
                // The current flow is captured before the call. The loop condition then compares
                // it with the flow after the results are stored, so a pass in which nothing
                // changes the flow ends the loop.
                previousDryMassFlowRate = FinsTherm.DryAirFlowRate;

                #region Fortran Call
                // The measured time becomes DllInfo's execution time in seconds, e.g. 1500 ms
                // gives 1.5.
                Stopwatch sw = Stopwatch.StartNew();
                CyreLix.Thermodynamics.SetCalcCoil(fixedParams, variableParams, fortranCirc, results);
                sw.Stop();
                var secs = sw.ElapsedMilliseconds / 1000d;
                #endregion

                #region Set Results
                // Writes a trace line only when the capacity is a number and the exit code in slot
                // 20 equals 1.
                if (!double.IsNaN(results[0]) && results[20] == 1)
                {
                    Debug.WriteLine(results[0] * results[1]);
                }

                // Results are read by fixed slot: capacities, outlet temperatures, relative
                // humidity, pressure drops, tube velocity, outlet vapor quality and condensate.
                // Slots 19 and 20 carry the iteration count and exit code.
                FinsTherm.CapacityCurrent = results[0];
                FinsTherm.CapacitySensibleCurrent = results[1];
                FinsTherm.OutletTempCurrent = results[2];
                FinsTherm.RHOutCurrent = results[3];
                TubesTherm.OutletTempCurrent = results[4];
                FinsTherm.PressureDrop = results[5];
                // The tube-side pressure drop is stored 10% above the value returned, e.g. 20
                // becomes 22.
                TubesTherm.PressureDrop = results[6] * 1.1;
                FinsTherm.PressureDropDry = results[7];
                TubesTherm.DllOutputVelocity = results[8];
                TubesTherm.OutletVaporQuality = results[12];
                FinsTherm.CondensateCurrent = results[18];
                // The outlet humidity ratio is the inlet ratio less condensate per unit of dry
                // air. For example, XIn 0.010 with condensate 0.002 and dry air 1.0 gives 0.008. A
                // zero dry air flow would divide by zero here.
                FinsTherm.XOutCurrent = FinsTherm.XIn - (results[18] / FinsTherm.DryAirFlowRate); //Set out Humidity Ratio consequently to condensate

                // Replaced on every pass, so after the loop it describes only the last call.
                DllInfo = new DllOutputInfo(executionTime: secs, iterationsCount: (int)results[19], exitCode: (int)results[20]);

                // The outlet enthalpy of the fin-side gas is taken at the outlet temperature in
                // kelvin and at the working pressure less the fin pressure drop divided by 1000. A
                // heated fin keeps the inlet humidity ratio, since no condensate forms. Otherwise
                // the reduced XOutCurrent is used.
                if (this.ThermodynamicData.IsFinHeated)
                {
                    FinsTherm.HOutCurrent = CyreLix.Thermodynamics.GetGasHG(FinsTherm.Fluid.Id,
                                                                            (FinsTherm.OutletTempCurrent + Constants.KELVIN),
                                                                            (FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000),
                                                                            FinsTherm.XIn,
                                                                            FinsTherm.Fluid.MolarFractionO2,
                                                                            FinsTherm.Fluid.MolarFractionN2,
                                                                            FinsTherm.Fluid.MolarFractionCO2,
                                                                            FinsTherm.Fluid.MolarFractionH2O); //prima HA1W 
                }
                else
                {
                    FinsTherm.HOutCurrent = CyreLix.Thermodynamics.GetGasHG(FinsTherm.Fluid.Id,
                                                                            (FinsTherm.OutletTempCurrent + Constants.KELVIN),
                                                                            FinsTherm.WorkPressure - FinsTherm.PressureDrop / 1000,
                                                                            FinsTherm.XOutCurrent,
                                                                            FinsTherm.Fluid.MolarFractionO2,
                                                                            FinsTherm.Fluid.MolarFractionN2,
                                                                            FinsTherm.Fluid.MolarFractionCO2,
                                                                            FinsTherm.Fluid.MolarFractionH2O);
                }
                #endregion

            } while (Math.Round(FinsTherm.DryAirFlowRate, 3) != Math.Round(previousDryMassFlowRate, 3));

            // Reached only after the flow matched at three decimals, so the converged flag is
            // raised just once the loop has finished.
            FinsTherm.HasDryMassFlowRateConverged = true;

            return results;
        }

        /// <summary>
        /// Writes the slots of the fixed parameter array that every solver shares: geometry, tube
        /// and fin data, fluids, air inlet state and fin coefficients. The array must hold at least
        /// 63 entries, since the highest slot written is 62. Slots not written here are left to the
        /// derived class.
        /// </summary>
        public void SetFixedCommonParameters(double[] input, FinsCoeff finsCoeffSet)
        {
            input[0] = Geometry.TubePitch; //10/10/2017
            input[1] = Geometry.RowPitch; //10/10 17
            input[2] = Geometry.IsLinear ? 1 : 0;
            input[3] = WpType.IsCounterflow ? 1 : 2; //10/10/2017
            input[4] = (int)Tube.Material.Type; //Tube Material
            // Zero fin conductivity means bare tubes, as set in the constructor. The tube outer
            // diameter is then used as is, the fin slots get -1, and slot 45 is 1. Finned tubes
            // use the diameter after expansion, the real fin data, and the collar code in slot 45.
            if (FinMaterialCond == 0)
            {
                input[5] = Tube.OD;
                input[7] = -1;
                input[8] = -1;
                input[14] = -1;
                input[21] = -1;
                input[44] = -1;
                input[45] = 1;
            }
            else
            {
                input[5] = Tube.ODAfterExpansion;
                input[7] = (int)FinMaterialId;
                input[8] = FinThickness;
                input[14] = FinMaterialCond;
                input[21] = FinPitch;
                input[44] = 0;
                input[45] = (int)FinsCollar;
            }
            input[6] = Tube.Thickness;
            input[13] = Tube.Material.Conductivity;
            input[15] = TubesTherm.Fouling;
            input[16] = FinsTherm.Fouling;
            // With no external fluid id, slot 17 is chosen by humidity: 1 for dry inlet air (RHIn
            // of zero) and 2 otherwise. A known fluid sends its own id.
            if (FinsTherm.Fluid.Id == ExternalVectorCode._undefined)
            {
                if (FinsTherm.RHIn == 0)
                {
                    input[17] = 1;
                }
                else
                {
                    input[17] = 2;
                }
            }
            else
            {
                input[17] = (int)FinsTherm.Fluid.Id;
            }

            input[18] = TubesTherm.Fluid.IdFluidForCalculations;
            // The surface safety margin is sent negated, e.g. 10 becomes -10.
            input[19] = FinsTherm.SafetyOnSurface * -1;
            input[20] = TubesCount;
            input[22] = FinnedLength;
            // Slots 23 and 24 are 1 when XAir and the inlet coordinate are both zero or both
            // nonzero, and 0 when exactly one of them is zero.
            input[23] = ((WpType.XAir == 0 && WpType.XInlet == 0) || (WpType.XAir != 0 && WpType.XInlet != 0)) ? 1 : 0;
            input[24] = ((WpType.XAir == 0 && WpType.YInlet == 0) || (WpType.XAir != 0 && WpType.YInlet != 0)) ? 1 : 0;
            input[25] = FinsTherm.DryAirFlowRate; //31/7/18
            input[26] = FinsTherm.InletTemp;
            input[27] = FinsTherm.RHIn;
            input[29] = 0.0; //safetyToDewPoint
            // The working pressure is divided by 100 here, while the enthalpy call in
            // CallFortranCalculation uses it unscaled.
            input[30] = FinsTherm.WorkPressure / 100;
            input[31] = 0;
            input[32] = TubesTherm.MixtureConcentrationByVol;
            input[62] = 0.0;
            input[49] = TubesTherm.Fluid.IdGlycolForCalculations;
            input[33] = IdTransferModel;
            input[34] = finsCoeffSet.Adry;
            input[35] = finsCoeffSet.Bdry;
            // The C coefficients come from the table row for at most six rows and are scaled by
            // RowsCount / min(6, RowsCount). Eight rows give a factor of 8 / 6 ≈ 1.333, while four
            // rows give 1, leaving them unchanged.
            input[36] = RowsCount / (double)Math.Min(6, RowsCount) * finsCoeffSet.Cdry;
            input[37] = finsCoeffSet.Ddry;
            input[38] = finsCoeffSet.Awet;
            input[39] = finsCoeffSet.Bwet;
            input[40] = RowsCount / (double)Math.Min(6, RowsCount) * finsCoeffSet.Cwet;
            input[41] = finsCoeffSet.Dwet;
            // The finite volume count comes from the constructor; slot 43 then marks rifled tubes
            // with 1.
            input[42] = NumFiniteVolumes;
            input[43] = Tube.IsRifled ? 1 : 0;
            input[46] = TubesTherm.PressureAtFluidInlet;
            input[47] = 0;
            input[48] = 0;
            input[60] = TubesTherm.CondensingPressure;
            input[61] = TubesTherm.Subcooling;
        }

        /// <summary>
        /// Fills the first three variable slots (rows, circuits and tube-side mass flow). The rest
        /// of the array is left to the derived class.
        /// </summary>
        public void SetVariableCommonParameters(double[] input, double rowsNum, double circsNum)
        {
            input[0] = rowsNum;
            input[1] = circsNum;
            input[2] = TubesTherm.MassFlowRate;
        }

        /// <summary>
        /// Encodes the circuits as a flat integer array. Slot 0 holds how many entries follow.
        /// Slots 1 to 9 form a header: the circuit count, a tube-position flag, then fixed values.
        /// Then, for each circuit, come its negated 1-based index, its header id and one code per
        /// tube. The length allows two slots per circuit plus one per tube of both circuit types,
        /// so the circuit data must not exceed those counts.
        /// </summary>
        public int[] GetCircuitsConfiguration(CircuitData heOld)
        {
            // For example, 2 circuits of type 1 with 4 tubes each and no type 2 give 10 + 4 + 8 =
            // 22 slots.
            int[] fortranCircs = new int[10 + 2 * CircuitsCount + heOld.CircuitsType1 * heOld.TubesCircuitsType1 + heOld.CircuitsType2 * heOld.TubesCircuitsType2];
            // Writing starts at 1 because slot 0 is filled last with the entry count.
            int sum = 1;

            //Circuits number = CircuitsType1 + CircuitsType2.
            fortranCircs[sum] = CircuitsCount;
            sum += 1;

            // Linear geometry always sends 0. Otherwise the flag depends on tube positions in the
            // first row, or in the last row when XAir is nonzero, matching GetRowNumber's
            // reversal.
            if (Geometry.IsLinear)
            {
                fortranCircs[sum] = 0;
            }
            else
            {
                if (WpType.XAir == 0) //requestq8 part 2
                {
                    // Gives 1 when the first tube's Y is at least the finned height minus the last
                    // tube's Y, and 0 otherwise. It reads Tubes[TubesCount - 1, ...], so the tube
                    // grid must have TubesCount rows.
                    fortranCircs[sum] = !(heOld.Tubes[0, 0].Y < heOld.FinnedHeigth - heOld.Tubes[TubesCount - 1, 0].Y) ? 1 : 0;
                }
                else
                {
                    fortranCircs[sum] = !(heOld.Tubes[0, RowsCount - 1].Y < heOld.FinnedHeigth - heOld.Tubes[TubesCount - 1, RowsCount - 1].Y) ? 1 : 0;
                }
            }
            sum += 1;

            // Slots 3 and 4 are always 1 and slots 5 to 9 always 0; only the first two header
            // slots depend on the coil.
            fortranCircs[sum] = 1;
            sum += 1;

            fortranCircs[sum] = 1;
            sum += 1;

            fortranCircs[sum] = 0;
            sum += 1;

            fortranCircs[sum] = 0;
            sum += 1;

            fortranCircs[sum] = 0;
            sum += 1;

            fortranCircs[sum] = 0;
            sum += 1;

            fortranCircs[sum] = 0;
            sum += 1;

            // Loops over circuits in list order, so the negated markers are -1, -2 and so on, and
            // they separate the circuits in the flat array.
            for (int wsCircuit = 0; wsCircuit < heOld.CircuitsData.Count; wsCircuit++)
            {
                fortranCircs[sum] = -(wsCircuit + 1);
                sum += 1;

                // A header id of 0 is sent as 1, so every circuit names a header of at least 1.
                fortranCircs[sum] = heOld.CircuitsData[wsCircuit].IdHeader == 0 ? 1 : heOld.CircuitsData[wsCircuit].IdHeader;
                sum += 1;

                foreach (TubeDetails wsTubePosition in heOld.CircuitsData[wsCircuit].TubesData)
                {
                    // Each tube is coded as row * 1000 + tube position, with the row converted by
                    // GetRowNumber. For example, visual row 1 of 4 with XAir nonzero becomes row
                    // 4, and tube 12 gives 4012. Tube positions must stay below 1000 to keep the
                    // row readable.
                    fortranCircs[sum] = GetRowNumber(WpType, RowsCount, wsTubePosition.RowPosition) * 1000 + wsTubePosition.TubePosition; //Visual
                    sum += 1;
                }
            }

            // sum is the next free index, so sum - 1 is the number of entries written after slot
            // 0.
            fortranCircs[0] = sum - 1;

            return fortranCircs;
        }

        /// <summary>
        /// Converts a visual row position to the row number used in the circuit encoding. When XAir
        /// is nonzero the order is reversed: with 4 rows, visual row 1 becomes 4 and visual row 4
        /// becomes 1. Otherwise the visual row is returned unchanged.
        /// </summary>
        public int GetRowNumber(WorkingPosition wpType, int rowsNumber, int tubeVisualRowPosition)
        {
            if (wpType.XAir != 0) //y
            {
                return rowsNumber + 1 - tubeVisualRowPosition;
            }
            else //x
            {
                return tubeVisualRowPosition;
            }
        }

        /// <summary>
        /// Finds the tube-side inlet temperature that gives the required capacity at the current
        /// mass flow. It sets the inlet enthalpy as the design outlet enthalpy plus or minus
        /// capacity / flow, then solves T = H / cp(T) by fixed-point iteration, starting from the
        /// design outlet temperature.
        /// </summary>
        protected double GetIntVectInletTempForCapacity(double requiredCapacity)
        {
            //extracted from the function IntVectTempFunction
            double calcEnthalpyDelta = (ThermodynamicData.IsFinHeated ? 1 : -1) * requiredCapacity / TubesTherm.MassFlowRate;
            // A heated fin side means the tube fluid gives up heat, so its inlet enthalpy lies
            // above the outlet. For example, 10 kW at 0.5 kg/s adds 20 to HOutDesign; a cooled fin
            // subtracts it.
            double Hin = TubesTherm.HOutDesign + calcEnthalpyDelta;

            double cpAverage;
            double previousTempInTubes;
            // The liquid cp is evaluated at the newest temperature in kelvin, at the inlet
            // pressure times 100, with the mixture fractions. The loop stops once two successive
            // temperatures differ by no more than 0.0001.
            double newTempInTubes = TubesTherm.OutletTempDesign;
            do
            {
                previousTempInTubes = newTempInTubes;
                cpAverage = CyreLix.Thermodynamics.GetFluidCpL(TubesTherm.Fluid.Id, newTempInTubes + Constants.KELVIN, TubesTherm.PressureAtFluidInlet * 100, TubesTherm.GetMixtureFractionByMass(), TubesTherm.GetMixturePercentageByVolume());
                newTempInTubes = Hin / cpAverage;
            } while (Math.Abs(newTempInTubes - previousTempInTubes) > 0.0001);

            return newTempInTubes;
        }

        /// <summary>
        /// Sets the highest outlet humidity ratio the air can reach and also stores it as the
        /// current outlet ratio. If the design outlet temperature is NaN, it returns early and
        /// leaves both values unchanged. A heated fin, or air with nearly no moisture (XIn within
        /// 0.001 of zero), keeps the inlet ratio.
        /// </summary>
        protected void SetXoutMax()
        {
            if (double.IsNaN(FinsTherm.OutletTempDesign))
            {
                return;
            }

            double xInOut = FinsTherm.XIn;

            double temperatureExtOutHHFromUserData = FinsTherm.OutletTempDesign + Constants.KELVIN;
            double temperatureExtInKLCT = FinsTherm.InletTemp + Constants.KELVIN;

            // Only cooling of moist air can lower the ratio. The dew point of the inlet air comes
            // from the saturation pressure at the inlet temperature times RHIn / 100.
            if (!ThermodynamicData.IsFinHeated && FinsTherm.XIn.AreSimilar(0, 0.001) == false)
            {
                var saturationPressureAtExtOutTemp = ThermoUtilities.GetMoistAirPSat_inKpa(temperatureExtOutHHFromUserData);
                var tempSat = ThermoUtilities.GetMoisAirTsatCelsius(ThermoUtilities.GetMoistAirPSat_inKpa(temperatureExtInKLCT) * FinsTherm.RHIn / 100);
                // && binds tighter than ||, so this is true when the dew point is above the tube
                // inlet temperature (inlet-temperature input) or above the tube design outlet
                // temperature (outlet-temperature input). In that case the coil surface can
                // condense moisture.
                if (TubesTherm.FirstInputType == InputType.InletTemp && tempSat > TubesTherm.InletTemp || TubesTherm.FirstInputType == InputType.OutletTemp && tempSat > TubesTherm.OutletTempDesign)
                {
                    // The humidity ratio of saturated air at the design outlet temperature, from
                    // the standard psychrometric relation with 0.62198 and the working pressure
                    // less the saturation pressure.
                    xInOut = 0.62198 * saturationPressureAtExtOutTemp / (FinsTherm.WorkPressure - saturationPressureAtExtOutTemp);
                }

                // Caps the result at the inlet ratio, since the outlet air cannot hold more water
                // than it brought in.
                if (xInOut > FinsTherm.XIn)
                {
                    xInOut = FinsTherm.XIn;
                }
            }

            FinsTherm.XOutCurrent = FinsTherm.XoutMax = xInOut;
        }

        /// <summary>
        /// Default for solvers without a pressure-drop limit: always satisfied. Derived classes may
        /// override it.
        /// </summary>
        protected virtual bool IsPressureDropSatisfied()
        {
            return true;
        }

        /// <summary>
        /// Wraps the current state in a SolverResults, including the last DllInfo. It then lets the
        /// derived class add inlet and outlet data, so the result reflects whatever the last
        /// calculation left behind.
        /// </summary>
        public SolverResults GetThermalData()
        {
            SolverResults res = new SolverResults(this.ThermodynamicData, this.FinPitch, this.FinnedLength, this.TubesCount, this.RowsCount, this.CircuitsCount, this.IsHighEfficiencyCircuitation, this.DllInfo);

            SetInletsOutlets(res);

            return res;
        }

        /// <summary>
        /// Lists the circuit layouts the rules allow for the given rows and limits, using the
        /// current TubesCount and working position. It materializes them with ToArray, so the rules
        /// run once per call.
        /// </summary>
        protected virtual IEnumerable<CircuitCombination> GetAllowableCircuitsCombinations(int rowsCount, int maxFedLinesCount, double maxCircuitLength, bool isBalancedCircuitsOnly)
        {
            // Uses the finned length when it is set. Otherwise it derives it from the overall
            // length, e.g. 2.0 - 0.15 header height - 0.05 covers gives 1.8. In that case
            // OverallDimensions must be non-null, which the constructor ensures only for the
            // overall-length modes.
            double finnedHeightM = !double.IsNaN(this.FinnedLength) ? FinnedLength : OverallDimensions.Length - StdHeaderHeightSize - ExtraCoversTraySize;

            // The flag passed to the rules is the negation of HasOppositeHeaders.
            return CircuitRules.GetAllowableCircuitsCombinations(rowsCount, TubesCount, maxFedLinesCount, finnedHeightM, maxCircuitLength, !WpType.HasOppositeHeaders, isBalancedCircuitsOnly).ToArray();
        }
       
        /// <summary>
        /// Picks the smallest header that can carry the tube flow. It returns the header together
        /// with the stock header count that the minimum-diameter rule reports. It throws when no
        /// header fits or no minimum diameter is found.
        /// </summary>
        protected (StockPipe header, int numStockHeadersForEvap) GetMinFlowRateHeaders(StockPipe header)
        {
            // The header class follows the fluid temperature used for density: 110 and above is
            // Industrial, 50 up to 110 is Residential, and below 50 is Commercial.
            HeatExchangerCode heClass = TubesTherm.TemperatureForDensity >= 110 ? HeatExchangerCode.Industrial
                                      : TubesTherm.TemperatureForDensity >= 50 ? HeatExchangerCode.Residential : HeatExchangerCode.Commercial;
            double minDiam;
            // The candidate inner diameters (OD minus twice the wall) are deduplicated and sorted
            // ascending. The volumetric flow passed in is mass flow divided by liquid density.
            bool isMinDiamFound = HeaderRules.TryGetMinimumHeaderID(Utilities.SelectDistinct(AvailableHeaders, v => v.OD - 2 * v.Thickness, null).OrderBy(v => v), heClass, header.MaterialType, 1, TubesTherm.MassFlowRate / TubesTherm.MonophaseLiquidDensity, TubesTherm.Fluid.SpecificGravity, false, out minDiam, out int numStockHeadersForEvap);

            // Sorting by OD, then wall thickness, makes FirstOrDefault return the smallest,
            // thinnest header of the same material that meets every condition. Those conditions
            // are: not oil-press usage, at least 0.75 inch unless there is a single circuit, an
            // inner diameter no smaller than minDiam, and an OD not within 0.01 of 54 or 80.
            StockPipe result = AvailableHeaders.OrderBy(h => h.OD)
                                      .ThenBy(h => h.Thickness)
                                      .FirstOrDefault(h => h.Material == header.Material
                                                           && h.HETypeUsage != PipeHETypeUsage.OilPress
                                                           && (CircuitsCount == 1 || h.ODInch >= 0.75) //reason on RND due to high Ksi-o experience
                                                           && h.OD - 2 * h.Thickness >= minDiam //reason is different from 6 row
                                                           && !h.OD.AreSimilar(54.0, 0.01)
                                                           && !h.OD.AreSimilar(80.0, 0.01)
                                                           ); //reason: line interdirection and HYdraulics

            // The exception type depends on the input: a given flow rate raises
            // SolutionNotFoundException, and any other second input raises HeatExchangerException.
            if (result == null || !isMinDiamFound) //reason: Optimally Velocity has an upper limit MAXHVEL
            {
                if (TubesTherm.SecondInputType == InputType.FlowRate)
                {
                    throw new SolutionNotFoundException("NoHeadersFoundForFlowrate");
                }
                else
                {
                    throw new HeatExchangerException("ThermoHeadersTooSmall");
                }
            }

            return (result, numStockHeadersForEvap);
        }

        /// <summary>
        /// Gets the circuit encoding for the current rows, tubes and circuits, going through
        /// CIRCUITS_CACHE. It also updates IsHighEfficiencyCircuitation from circuitation.Zeller.
        /// For the listed combinations it returns false with a null circuit and leaves both the
        /// cache and circuitation untouched.
        /// </summary>
        public bool GetCircuit(CircuitData circuitation, out int[] circuit, bool needsHighEff = false)
        {
            // Writes the three counts to the console on every call, before the combination check.
            System.Console.WriteLine($"ROWS: {RowsCount} TUBES: {TubesCount} CIRCS: {CircuitsCount}");
            // Each line is one RowsCount, TubesCount and CircuitsCount triple. A match on all
            // three gives false with no circuit.
            if ((RowsCount == 16 && TubesCount == 33 && CircuitsCount == 17)
                || (RowsCount == 18 && TubesCount == 45 && CircuitsCount == 23)
                || (RowsCount == 14 && TubesCount == 53 && CircuitsCount == 27)
                || (RowsCount == 16 && TubesCount == 46 && CircuitsCount == 24)
                || (RowsCount == 17 && TubesCount == 45 && CircuitsCount == 24)
                || (RowsCount == 16 && TubesCount == 45 && CircuitsCount == 23)
                || (RowsCount == 19 && TubesCount == 20 && CircuitsCount == 19)
                || (RowsCount == 20 && TubesCount == 20 && CircuitsCount == 22)
                || (RowsCount == 22 && TubesCount == 20 && CircuitsCount == 37)
                || (RowsCount == 24 && TubesCount == 15 && CircuitsCount == 15)
                || (RowsCount == 14 && TubesCount == 46 && CircuitsCount == 24)
                || (RowsCount == 24 && TubesCount == 15 && CircuitsCount == 18)
                || (RowsCount == 24 && TubesCount == 15 && CircuitsCount == 22)
                || (RowsCount == 18 && TubesCount == 15 && CircuitsCount == 16)
                || (RowsCount == 18 && TubesCount == 15 && CircuitsCount == 22)
                || (RowsCount == 14 && TubesCount == 27 && CircuitsCount == 31)
                || (RowsCount == 13 && TubesCount == 27 && CircuitsCount == 44)
                || (RowsCount == 16 && TubesCount == 27 && CircuitsCount == 31)
                || (RowsCount == 16 && TubesCount == 59 && CircuitsCount == 30)
                || (RowsCount == 9 && TubesCount == 27 && CircuitsCount == 41)
                || (RowsCount == 8 && TubesCount == 50 && CircuitsCount == 67)
                || (RowsCount == 13 && TubesCount == 50 && CircuitsCount == 54)
                || (RowsCount == 15 && TubesCount == 50 && CircuitsCount == 75)
                || (RowsCount == 15 && TubesCount == 50 && CircuitsCount == 46)
				|| (RowsCount == 16 && TubesCount == 50 && CircuitsCount == 26)
				|| (RowsCount == 5 && TubesCount == 50 && CircuitsCount == 63)
				|| (RowsCount == 15 && TubesCount == 56 && CircuitsCount == 35)
				|| (RowsCount == 16 && TubesCount == 56 && CircuitsCount == 29)
				|| (RowsCount == 9 && TubesCount == 9 && CircuitsCount == 14)
                || (RowsCount == 12 && TubesCount == 9 && CircuitsCount == 10)
                || (RowsCount == 10 && TubesCount == 33 && CircuitsCount == 42)
                || (RowsCount == 10 && TubesCount == 9 && CircuitsCount == 11)
                || (RowsCount == 12 && TubesCount == 33 && CircuitsCount == 40)
				|| (RowsCount == 16 && TubesCount == 33 && CircuitsCount == 17)
                || (RowsCount == 16 && TubesCount == 51 && CircuitsCount == 26)
                || (RowsCount == 18 && TubesCount == 51 && CircuitsCount == 26)
                || (RowsCount == 12 && TubesCount == 59 && CircuitsCount == 71)
                || (RowsCount == 14 && TubesCount == 59 && CircuitsCount == 68)
                || (RowsCount == 6 && TubesCount == 59 && CircuitsCount == 89)
                || (RowsCount == 18 && TubesCount == 59 && CircuitsCount == 30)
                || (RowsCount == 16 && TubesCount == 59 && CircuitsCount == 30)
                || (RowsCount == 14 && TubesCount == 33 && CircuitsCount == 38)
                || (RowsCount == 16 && TubesCount == 33 && CircuitsCount == 17)
                || (RowsCount == 14 && TubesCount == 31 && CircuitsCount == 16)
                || (RowsCount == 14 && TubesCount == 45 && CircuitsCount == 52)
                || (RowsCount == 14 && TubesCount == 44 && CircuitsCount == 52)
                || (RowsCount == 18 && TubesCount == 43 && CircuitsCount == 22)
                || (RowsCount == 12 && TubesCount == 62 && CircuitsCount == 74)
                || (RowsCount == 20 && TubesCount == 62 && CircuitsCount == 88)
                || (RowsCount == 20 && TubesCount == 62 && CircuitsCount == 89)
                || (RowsCount == 18 && TubesCount == 62 && CircuitsCount == 32)
                || (RowsCount == 20 && TubesCount == 60 && CircuitsCount == 67)
                || (RowsCount == 14 && TubesCount == 46 && CircuitsCount == 24)
                || (RowsCount == 14 && TubesCount == 51 && CircuitsCount == 59)
                || (RowsCount == 14 && TubesCount == 63 && CircuitsCount == 73)
                || (RowsCount == 15 && TubesCount == 32 && CircuitsCount == 20)
                || (RowsCount == 22 && TubesCount == 51 && CircuitsCount == 26)
                || (RowsCount == 28 && TubesCount == 30 && CircuitsCount == 32)
                || (RowsCount == 30 && TubesCount == 42 && CircuitsCount == 53)
                || (RowsCount == 30 && TubesCount == 42 && CircuitsCount == 53)
                || (RowsCount == 8 && TubesCount == 20 && CircuitsCount == 27)
                || (RowsCount == 16 && TubesCount == 20 && CircuitsCount == 23)
                || (RowsCount == 13 && TubesCount == 20 && CircuitsCount == 33)
                || (RowsCount == 15 && TubesCount == 48 && CircuitsCount == 30)
                || (RowsCount == 16 && TubesCount == 48 && CircuitsCount == 25)
                || (RowsCount == 14 && TubesCount == 21 && CircuitsCount == 29)
                || (RowsCount == 12 && TubesCount == 21 && CircuitsCount == 25)
                || (RowsCount == 15 && TubesCount == 19 && CircuitsCount == 20)
                || (RowsCount == 18 && TubesCount == 21 && CircuitsCount == 24)
                || (RowsCount == 18 && TubesCount == 42 && CircuitsCount == 47)
                || (RowsCount == 10 && TubesCount == 7 && CircuitsCount == 12)
                || (RowsCount == 16 && TubesCount == 35 && CircuitsCount == 18)
                || (RowsCount == 16 && TubesCount == 43 && CircuitsCount == 22)
                || (RowsCount == 14 && TubesCount == 41 && CircuitsCount == 21)
                || (RowsCount == 18 && TubesCount == 41 && CircuitsCount == 21)
                || (RowsCount == 10 && TubesCount == 38 && CircuitsCount == 64)
                || (RowsCount == 12 && TubesCount == 39 && CircuitsCount == 47)
                || (RowsCount == 10 && TubesCount == 55 && CircuitsCount == 92)
                || (RowsCount == 16 && TubesCount == 49 && CircuitsCount == 25)
                || (RowsCount == 16 && TubesCount == 58 && CircuitsCount == 58)
                || (RowsCount == 18 && TubesCount == 58 && CircuitsCount == 30)
                || (RowsCount == 20 && TubesCount == 58 && CircuitsCount == 58)
                || (RowsCount == 12 && TubesCount == 36 && CircuitsCount == 7)
                || (RowsCount == 7 && TubesCount == 38 && CircuitsCount == 44)
                || (RowsCount == 20 && TubesCount == 50 && CircuitsCount == 50)
				|| (RowsCount == 20 && TubesCount == 50 && CircuitsCount == 56)
				|| (RowsCount == 20 && TubesCount == 50 && CircuitsCount == 83)
				|| (RowsCount == 20 && TubesCount == 47 && CircuitsCount == 52)
				|| (RowsCount == 17 && TubesCount == 60 && CircuitsCount == 28)
				|| (RowsCount == 18 && TubesCount == 60 && CircuitsCount == 31)
				|| (RowsCount == 18 && TubesCount == 53 && CircuitsCount == 24)
				|| (RowsCount == 17 && TubesCount == 43 && CircuitsCount == 23)
				|| (RowsCount == 16 && TubesCount == 43 && CircuitsCount == 14)
				|| (RowsCount == 16 && TubesCount == 43 && CircuitsCount == 15)
				|| (RowsCount == 17 && TubesCount == 49 && CircuitsCount == 10)
				|| (RowsCount == 17 && TubesCount == 49 && CircuitsCount == 25)
				|| (RowsCount == 18 && TubesCount == 49 && CircuitsCount == 25)
				|| (RowsCount == 17 && TubesCount == 49 && CircuitsCount == 26)
				|| (RowsCount == 12 && TubesCount == 35 && CircuitsCount == 12)
				|| (RowsCount == 12 && TubesCount == 35 && CircuitsCount == 17)
				|| (RowsCount == 14 && TubesCount == 43 && CircuitsCount == 22)
				|| (RowsCount == 14 && TubesCount == 44 && CircuitsCount == 23)
				|| (RowsCount == 7 && TubesCount == 50 && CircuitsCount == 58)
				|| (RowsCount == 14 && TubesCount == 50 && CircuitsCount == 26)
				|| (RowsCount == 14 && TubesCount == 35 && CircuitsCount == 18)
				|| (RowsCount == 14 && TubesCount == 70 && CircuitsCount == 37)
				|| (RowsCount == 20 && TubesCount == 71 && CircuitsCount == 36)
				|| (RowsCount == 18 && TubesCount == 71 && CircuitsCount == 36)
				|| (RowsCount == 22 && TubesCount == 71 && CircuitsCount == 36)
				|| (RowsCount == 16 && TubesCount == 52 && CircuitsCount == 27)
				|| (RowsCount == 22 && TubesCount == 52 && CircuitsCount == 27)
				|| (RowsCount == 23 && TubesCount == 52 && CircuitsCount == 27)
				|| (RowsCount == 14 && TubesCount == 61 && CircuitsCount == 31)
				|| (RowsCount == 14 && TubesCount == 61 && CircuitsCount == 32)
				|| (RowsCount == 14 && TubesCount == 45 && CircuitsCount == 23)
				|| (RowsCount == 12 && TubesCount == 57 && CircuitsCount == 85)
				|| (RowsCount == 12 && TubesCount == 34 && CircuitsCount == 41)
				|| (RowsCount == 12 && TubesCount == 24 && CircuitsCount == 29)
				|| (RowsCount == 15 && TubesCount == 24 && CircuitsCount == 15)
				|| (RowsCount == 16 && TubesCount == 24 && CircuitsCount == 22)
				|| (RowsCount == 19 && TubesCount == 24 && CircuitsCount == 14)
				|| (RowsCount == 20 && TubesCount == 30 && CircuitsCount == 33)
				|| (RowsCount == 20 && TubesCount == 30 && CircuitsCount == 34)
				|| (RowsCount == 17 && TubesCount == 24 && CircuitsCount == 41)
				|| (RowsCount == 16 && TubesCount == 61 && CircuitsCount == 31)
				|| (RowsCount == 18 && TubesCount == 61 && CircuitsCount == 31)
				)
            {
                circuit = null;
                return false;
            }

            // The cache key holds the working position code, the three counts, the geometry code
            // and the high-efficiency request. Two calls that agree on these share one entry,
            // whatever else circuitation contains.
            CacheCircuitKey key = new CacheCircuitKey(WpType.Code, RowsCount, TubesCount, CircuitsCount, Geometry.Code, needsHighEff);
            // Builds the entry. It applies the circuitation with the high-efficiency request,
            // records Zeller as this solver's high-efficiency state, and pairs circuitation's own
            // high-efficiency flag with the encoded array.
            var computFunc = new Func<CacheCircuitKey, (bool valid, int[] circuit)>(k =>
            {
                circuitation.SetCircuitation(needsHighEff);
                this.IsHighEfficiencyCircuitation = circuitation.Zeller;
                return (circuitation.IsHighEfficiencyCircuitation, this.GetCircuitsConfiguration(circuitation));
            });

            // The factory stores the computed pair and reports success only when circuitation
            // ended up with at least one circuit.
            var wasAlreadyCached = CIRCUITS_CACHE.TryGetValue(key, out var fromCache, (CacheCircuitKey k, out (bool valid, int[] circuit) v) =>
            {
                var newValue = computFunc(k);

                v = newValue;

                //success
                return circuitation.CircuitsData.Count > 0;
            });

            // The circuit comes from the returned pair, and the stored valid flag is not consulted
            // here.
            circuit = fromCache.circuit;
            // Repeated outside the factory so the property follows circuitation.Zeller whether or
            // not the factory ran in this call.
            this.IsHighEfficiencyCircuitation = circuitation.Zeller;

            // Returns the boolean from CIRCUITS_CACHE.TryGetValue unchanged.
            return wasAlreadyCached;
        }

        /// <summary>
        /// Fin heat-transfer coefficients keyed by geometry, row count from one to six, fin pitch
        /// in hundredths and fin shape. Each value gives four dry terms, then four wet terms, in
        /// the order GetFinsCoefficients unpacks them. Missing combinations make the lookup throw.
        /// </summary>
        private static readonly Dictionary<(GeometryType, int, int, FinsShapes), (double, double, double, double, double, double, double, double)> FINS_COEFFICIENTS = new Dictionary<(GeometryType, int, int, FinsShapes), (double, double, double, double, double, double, double, double)>
        {
            { (GeometryType.R27, 6, 200, FinsShapes.Parallel), (0.116, -0.285, 8.9, 1.683, 0.056, -0.105, 13.25, 1.788) },
            { (GeometryType.R27, 6, 250, FinsShapes.Parallel), (0.106, -0.275, 7.736, 1.627, 0.061, -0.13, 11.264, 1.733) },
            { (GeometryType.R27, 6, 300, FinsShapes.Parallel), (0.086, -0.25, 7.124, 1.613, 0.051, -0.115, 11.137, 1.701) },
            { (GeometryType.R27, 6, 400, FinsShapes.Parallel), (0.086, -0.25, 6.038, 1.559, 0.091, -0.195, 10.312, 1.606) },
            { (GeometryType.R27, 6, 500, FinsShapes.Parallel), (0.076, -0.235, 5.817, 1.511, 0.116, -0.23, 10.125, 1.564) },

            { (GeometryType.R27, 5, 200, FinsShapes.Parallel), (0.116, -0.285, 7.532, 1.684, 0.061, -0.11, 11.309, 1.793) },
            { (GeometryType.R27, 5, 250, FinsShapes.Parallel), (0.091, -0.255, 6.459, 1.65, 0.051, -0.105, 9.549, 1.74) },
            { (GeometryType.R27, 5, 300, FinsShapes.Parallel), (0.091, -0.255, 5.987, 1.616, 0.061, -0.135, 9.418, 1.698) },
            { (GeometryType.R27, 5, 400, FinsShapes.Parallel), (0.086, -0.25, 5.113, 1.571, 0.071, -0.16, 8.786, 1.613) },
            { (GeometryType.R27, 5, 500, FinsShapes.Parallel), (0.086, -0.25, 4.872, 1.534, 0.096, -0.205, 8.613, 1.572) },

            { (GeometryType.R27, 4, 200, FinsShapes.Parallel), (0.091, -0.255, 5.997, 1.689, 0.061, -0.105, 9.315, 1.798) },
            { (GeometryType.R27, 4, 250, FinsShapes.Parallel), (0.081, -0.24, 5.177, 1.661, 0.056, -0.11, 7.84, 1.716) },
            { (GeometryType.R27, 4, 300, FinsShapes.Parallel), (0.081, -0.24, 4.833, 1.629, 0.051, -0.105, 7.532, 1.694) },
            { (GeometryType.R27, 4, 400, FinsShapes.Parallel), (0.091, -0.255, 4.218, 1.589, 0.066, -0.15, 7.02, 1.612) },
            { (GeometryType.R27, 4, 500, FinsShapes.Parallel), (0.091, -0.255, 3.993, 1.55, 0.076, -0.17, 6.911, 1.569) },

            { (GeometryType.R27, 3, 200, FinsShapes.Parallel), (0.151, -0.315, 4.553, 1.699, 0.066, -0.105, 7.218, 1.794) },
            { (GeometryType.R27, 3, 250, FinsShapes.Parallel), (0.151, -0.315, 3.875, 1.674, 0.056, -0.105, 6.021, 1.733) },
            { (GeometryType.R27, 3, 300, FinsShapes.Parallel), (0.151, -0.315, 3.662, 1.64, 0.076, -0.15, 5.735, 1.712) },
            { (GeometryType.R27, 3, 400, FinsShapes.Parallel), (0.151, -0.315, 3.228, 1.592, 0.156, -0.25, 5.348, 1.627) },
            { (GeometryType.R27, 3, 500, FinsShapes.Parallel), (0.151, -0.315, 3.081, 1.555, 0.156, -0.25, 5.197, 1.580) },

            { (GeometryType.R27, 2, 200, FinsShapes.Parallel), (0.191, -0.34, 3.132, 1.703, 0.076, -0.11, 5.116, 1.787) },
            { (GeometryType.R27, 2, 250, FinsShapes.Parallel), (0.191, -0.34, 2.891, 1.695, 0.091, -0.15, 4.367, 1.748) },
            { (GeometryType.R27, 2, 300, FinsShapes.Parallel), (0.186, -0.335, 2.551, 1.692, 0.151, -0.225, 4.151, 1.724) },
            { (GeometryType.R27, 2, 400, FinsShapes.Parallel), (0.191, -0.34, 2.357, 1.641, 0.196, -0.27, 4.067, 1.668) },
            { (GeometryType.R27, 2, 500, FinsShapes.Parallel), (0.186, -0.335, 2.209, 1.616, 0.191, -0.275, 4.003, 1.632) },

            { (GeometryType.R27, 1, 200, FinsShapes.Parallel), (0.345, -0.405, 1.580, 1.723, 0.090, -0.115, 2.944, 1.797) },
            { (GeometryType.R27, 1, 250, FinsShapes.Parallel), (0.380, -0.415, 1.526, 1.713, 0.240, -0.26, 2.773, 1.784) },
            { (GeometryType.R27, 1, 300, FinsShapes.Parallel), (0.380, -0.415, 1.462, 1.699, 0.410, -0.34, 2.648, 1.763) },
            { (GeometryType.R27, 1, 400, FinsShapes.Parallel), (0.365, -0.410, 1.312, 1.666, 0.540, -0.39, 2.445, 1.724) },
            { (GeometryType.R27, 1, 500, FinsShapes.Parallel), (0.340, -0.400, 1.230, 1.624, 0.545, -0.400, 2.379, 1.656) },

            { (GeometryType.R27, 6, 240, FinsShapes.Parallel), (0.108, -0.277, 79.688, 16.382, 0.060, -0.125, 116.612, 1.744) },
            { (GeometryType.R27, 5, 240, FinsShapes.Parallel), (0.110, -0.280, 78.584, 16.298, 0.063, -0.133, 112.894, 17.394) },
            { (GeometryType.R27, 4, 240, FinsShapes.Parallel), (0.096, -0.261, 66.736, 16.568, 0.053, -0.106, 9.901, 17.506) },
            { (GeometryType.R27, 3, 240, FinsShapes.Parallel), (0.083, -0.243, 5.341, 16.666, 0.057, -0.109, 8.135, 17.324) },
            { (GeometryType.R27, 2, 240, FinsShapes.Parallel), (0.191, -0.340, 29.392, 16.966, 0.088, -0.142, 45.168, 17.558) },
            { (GeometryType.R27, 1, 240, FinsShapes.Parallel), (0.373, -0.413, 15.368, 1.715, 0.210, -0.231, 28.072, 17.866) },

            { (GeometryType.R27, 6, 280, FinsShapes.Parallel), (0.094, -0.260, 73.688, 16.186, 0.055, -0.121, 111.878, 17.138) },
            { (GeometryType.R27, 5, 280, FinsShapes.Parallel), (0.091, -0.255, 61.758, 16.296, 0.057, -0.123, 94.704, 17.148) },
            { (GeometryType.R27, 4, 280, FinsShapes.Parallel), (0.081, -0.240, 49.706, 16.418, 0.053, -0.107, 76.552, 17.028) },
            { (GeometryType.R27, 3, 280, FinsShapes.Parallel), (0.151, -0.315, 37.472, 16.536, 0.068, -0.132, 58.494, 17.204) },
            { (GeometryType.R27, 2, 280, FinsShapes.Parallel), (0.188, -0.337, 2.687, 16.932, 0.127, -0.195, 42.374, 17.336) },
            { (GeometryType.R27, 1, 280, FinsShapes.Parallel), (0.380, -0.415, 14.876, 17.046, 0.342, -0.308, 2.698, 17.714) },

            { (GeometryType.R27, 6, 330, FinsShapes.Parallel), (0.086, -0.250, 67.982, 15.968, 0.063, -0.139, 108.895, 16.725) },
            { (GeometryType.R27, 5, 330, FinsShapes.Parallel), (0.0895, -0.2535, 57.248, 16.025, 0.064, -0.1425, 92.284, 16.725) },
            { (GeometryType.R27, 4, 330, FinsShapes.Parallel), (0.084, -0.2445, 46.485, 1.617, 0.0555, -0.1185, 73.784, 16.694) },
            { (GeometryType.R27, 3, 330, FinsShapes.Parallel), (0.151, -0.315, 35.318, 16.256, 0.100, -0.180, 56.189, 16.865) },
            { (GeometryType.R27, 2, 330, FinsShapes.Parallel), (0.1875, -0.3365, 24.928, 16.767, 0.1645, -0.2385, 41.258, 17.072) },
            { (GeometryType.R27, 1, 330, FinsShapes.Parallel), (0.383, -0.416, 1.492, 17.056, 0.384, -0.33, 26.886, 17.708) },

            { (GeometryType.R70, 6, 200, FinsShapes.Parallel), (0.081, -0.230, 13.085, 1.400, 0.076, -0.110, 27.207, 1.201) },
            { (GeometryType.R70, 6, 250, FinsShapes.Parallel), (0.076, -0.225, 12.224, 1.324, 0.071, -0.120, 24.553, 1.159) },
            { (GeometryType.R70, 6, 300, FinsShapes.Parallel), (0.076, -0.225, 11.211, 1.285, 0.061, -0.115, 22.530, 1.128) },
            { (GeometryType.R70, 6, 400, FinsShapes.Parallel), (0.076, -0.225, 10.675, 1.204, 0.076, -0.155, 17.922, 1.107) },
            { (GeometryType.R70, 6, 500, FinsShapes.Parallel), (0.061, -0.200, 9.909, 1.197, 0.091, -0.185, 16.688, 1.087) },

            { (GeometryType.R70, 5, 200, FinsShapes.Parallel), (0.066, -0.205, 10.945, 1.400, 0.076, -0.105, 22.851, 1.210) },
            { (GeometryType.R70, 5, 250, FinsShapes.Parallel), (0.071, -0.215, 10.226, 1.334, 0.066, -0.105, 20.663, 1.168) },
            { (GeometryType.R70, 5, 300, FinsShapes.Parallel), (0.066, -0.205, 9.405, 1.284, 0.061, -0.110, 19.097, 1.126) },
            { (GeometryType.R70, 5, 400, FinsShapes.Parallel), (0.051, -0.175, 8.945, 1.218, 0.076, -0.150, 15.154, 1.114) },
            { (GeometryType.R70, 5, 500, FinsShapes.Parallel), (0.071, -0.215, 8.475, 1.207, 0.086, -0.175, 13.945, 1.096) },

            { (GeometryType.R70, 4, 200, FinsShapes.Parallel), (0.061, -0.195, 8.706, 1.401, 0.081, -0.110, 18.392, 1.209) },
            { (GeometryType.R70, 4, 250, FinsShapes.Parallel), (0.061, -0.195, 8.187, 1.332, 0.066, -0.105, 16.706, 1.167) },
            { (GeometryType.R70, 4, 300, FinsShapes.Parallel), (0.061, -0.195, 7.490, 1.285, 0.061, -0.110, 15.369, 1.134) },
            { (GeometryType.R70, 4, 400, FinsShapes.Parallel), (0.056, -0.185, 7.241, 1.227, 0.066, -0.130, 12.509, 1.123) },
            { (GeometryType.R70, 4, 500, FinsShapes.Parallel), (0.071, -0.215, 6.886, 1.205, 0.091, -0.180, 11.229, 1.104) },

            { (GeometryType.R70, 3, 200, FinsShapes.Parallel), (0.086, -0.235, 6.551, 1.406, 0.096, -0.105, 14.036, 1.217) },
            { (GeometryType.R70, 3, 250, FinsShapes.Parallel), (0.106, -0.260, 6.226, 1.355, 0.081, -0.110, 12.818, 1.174) },
            { (GeometryType.R70, 3, 300, FinsShapes.Parallel), (0.101, -0.255, 5.803, 1.296, 0.071, -0.105, 11.607, 1.144) },
            { (GeometryType.R70, 3, 400, FinsShapes.Parallel), (0.101, -0.255, 5.454, 1.235, 0.061, -0.105, 10.035, 1.108) },
            { (GeometryType.R70, 3, 500, FinsShapes.Parallel), (0.096, -0.250, 5.218, 1.215, 0.076, -0.145, 8.580, 1.114) },

            { (GeometryType.R70, 2, 200, FinsShapes.Parallel), (0.156, -0.3, 4.339, 1.396, 0.101, -0.105, 9.512, 1.222) },
            { (GeometryType.R70, 2, 250, FinsShapes.Parallel), (0.161, -0.305, 4.155, 1.353, 0.091, -0.12, 8.752, 1.191) },
            { (GeometryType.R70, 2, 300, FinsShapes.Parallel), (0.161, -0.305, 3.881, 1.309, 0.166, -0.210, 7.798, 1.142) },
            { (GeometryType.R70, 2, 400, FinsShapes.Parallel), (0.181, -0.320, 3.653, 1.259, 0.196, -0.25, 6.629, 1.151) },
            { (GeometryType.R70, 2, 500, FinsShapes.Parallel), (0.196, -0.330, 3.512, 1.227, 0.196, -0.26, 5.880, 1.109) },

            { (GeometryType.R70, 1, 200, FinsShapes.Parallel), (0.400, -0.410, 2.698, 1.219, 0.405, -0.265, 4.122, 1.499) },
            { (GeometryType.R70, 1, 250, FinsShapes.Parallel), (0.405, -0.410, 2.119, 1.243, 0.410, -0.295, 3.750, 1.452) },
            { (GeometryType.R70, 1, 300, FinsShapes.Parallel), (0.405, -0.410, 2.008, 1.220, 0.415, -0.315, 3.497, 1.421) },
            { (GeometryType.R70, 1, 400, FinsShapes.Parallel), (0.405, -0.410, 1.899, 1.192, 0.545, -0.370, 3.263, 1.407) },
            { (GeometryType.R70, 1, 500, FinsShapes.Parallel), (0.405, -0.410, 1.811, 1.185, 0.530, -0.380, 3.057, 1.385) },

            { (GeometryType.R70, 6, 260, FinsShapes.Parallel), (0.076, -0.225, 12.0214, 1.3162, 0.069, -0.119, 24.1484, 1.1528) },
            { (GeometryType.R70, 5, 260, FinsShapes.Parallel), (0.07, -0.213, 10.0618, 1.324, 0.065, -0.106, 20.3498, 1.1596) },
            { (GeometryType.R70, 4, 260, FinsShapes.Parallel), (0.061, -0.195, 8.0476, 1.3226, 0.065, -0.106, 16.4386, 1.1604) },
            { (GeometryType.R70, 3, 260, FinsShapes.Parallel), (0.105, -0.259, 6.1414, 1.3432, 0.079, -0.109, 12.5758, 1.168) },
            { (GeometryType.R70, 2, 260, FinsShapes.Parallel), (0.161, -0.305, 4.1002, 1.3442, 0.106, -0.138, 8.5612, 1.1812) },
            { (GeometryType.R70, 1, 260, FinsShapes.Parallel), (0.405, -0.410, 2.0968, 1.2384, 0.411, -0.299, 3.6994, 1.4458) },

            { (GeometryType.R70, 6, 310, FinsShapes.Parallel), (0.076, -0.225, 11.1574, 1.2769, 0.0625, -0.119, 22.0692, 1.1259) },
            { (GeometryType.R70, 5, 310, FinsShapes.Parallel), (0.0645, -0.202, 9.359, 1.2774, 0.0625, -0.114, 18.7027, 1.1248) },
            { (GeometryType.R70, 4, 310, FinsShapes.Parallel), (0.0605, -0.194, 7.4651, 1.2792, 0.0615, -0.112, 15.0830, 1.1329) },
            { (GeometryType.R70, 3, 310, FinsShapes.Parallel), (0.101, -0.255, 5.7681, 1.2899, 0.070, -0.105, 11.4498, 1.1404) },
            { (GeometryType.R70, 2, 310, FinsShapes.Parallel), (0.163, -0.3065, 3.8582, 1.3040, 0.169, -0.214, 7.6811, 1.1429) },
            { (GeometryType.R70, 1, 310, FinsShapes.Parallel), (0.405, -0.410, 1.9971, 1.2172, 0.428, -0.3205, 3.4736, 1.4196) },

            { (GeometryType.R70, 6, 360, FinsShapes.Parallel), (0.076, -0.225, 10.8894, 1.2364, 0.070, -0.139, 19.7652, 1.1154) },
            { (GeometryType.R70, 5, 360, FinsShapes.Parallel), (0.057, -0.187, 9.129, 1.2444, 0.070, -0.134, 16.7312, 1.1188) },
            { (GeometryType.R70, 4, 360, FinsShapes.Parallel), (0.058, -0.189, 7.3406, 1.2502, 0.064, -0.122, 13.653, 1.1274) },
            { (GeometryType.R70, 3, 360, FinsShapes.Parallel), (0.101, -0.255, 5.5936, 1.2594, 0.065, -0.105, 10.6638, 1.1224) },
            { (GeometryType.R70, 2, 360, FinsShapes.Parallel), (0.173, -0.314, 3.7442, 1.2790, 0.184, -0.234, 7.0966, 1.1474) },
            { (GeometryType.R70, 1, 360, FinsShapes.Parallel), (0.405, -0.410, 1.9426, 1.2032, 0.493, -0.348, 3.3566, 1.4126) },

            { (GeometryType.R39, 1, 200, FinsShapes.Parallel), (0.051, -0.205, 1.015890856, 1.806221619, 0.071, -0.34, 2.858704381, 1.617500026) },
            { (GeometryType.R39, 1, 250, FinsShapes.Parallel), (0.061, -0.230, 0.940321495, 1.789038058, 0.071, -0.33, 2.731388137, 1.593005993) },
            { (GeometryType.R39, 1, 300, FinsShapes.Parallel), (0.071, -0.250, 0.798857082, 1.769311893, 0.171, -0.43, 2.408741514, 1.558633026) },
            { (GeometryType.R39, 1, 400, FinsShapes.Parallel), (0.071, -0.255, 0.616915323, 1.767460909, 0.071, -0.31, 1.639073997, 1.521838626) },

            { (GeometryType.R39, 2, 200, FinsShapes.Parallel), (0.161, -0.335, 2.05989791, 1.761373552, 0.051, -0.27, 5.10785323, 1.603513) },
            { (GeometryType.R39, 2, 250, FinsShapes.Parallel), (0.171, -0.340, 1.754204307, 1.781297344, 0.081, -0.33, 4.763282631, 1.58368916) },
            { (GeometryType.R39, 2, 300, FinsShapes.Parallel), (0.171, -0.340, 1.565646962, 1.774326469, 0.101, -0.36, 3.845341008, 1.542286702) },
            { (GeometryType.R39, 2, 400, FinsShapes.Parallel), (0.186, -0.350, 1.184542873, 1.757286586, 0.091, -0.34, 2.683628016, 1.523943665) },

            { (GeometryType.R39, 3, 200, FinsShapes.Parallel), (0.111, -0.290, 3.105109208, 1.774797729, 0.051, -0.120, 7.555283247, 1.597602205) },
            { (GeometryType.R39, 3, 250, FinsShapes.Parallel), (0.106, -0.285, 2.654368812, 1.775098541, 0.051, -0.150, 6.465792843, 1.586520151) },
            { (GeometryType.R39, 3, 300, FinsShapes.Parallel), (0.101, -0.280, 2.380302631, 1.761051238, 0.041, -0.14, 5.612275519, 1.576125055) },
            { (GeometryType.R39, 3, 400, FinsShapes.Parallel), (0.116, -0.300, 1.811529138, 1.750918592, 0.031, -0.120, 4.131869474, 1.545904156) },

            { (GeometryType.R39, 4, 200, FinsShapes.Parallel), (0.071, -0.240, 4.277658837, 1.74124444, 0.046, -0.11, 9.504393057, 1.583290779) },
            { (GeometryType.R39, 4, 250, FinsShapes.Parallel), (0.076, -0.250, 3.592202937, 1.766989286, 0.041, -0.11, 7.944365789, 1.603074671) },
            { (GeometryType.R39, 4, 300, FinsShapes.Parallel), (0.081, -0.260, 3.205373777, 1.748847832, 0.041, -0.115, 6.889091005, 1.571072584) },
            { (GeometryType.R39, 4, 400, FinsShapes.Parallel), (0.081, -0.260, 2.435103731, 1.770737481, 0.036, -0.105, 4.854652947, 1.588365090) },

            { (GeometryType.R39, 5, 200, FinsShapes.Parallel), (0.076, -0.245, 5.30720153, 1.732401145, 0.041, -0.105, 11.03174921, 1.577158187) },
            { (GeometryType.R39, 5, 250, FinsShapes.Parallel), (0.076, -0.250, 4.591805366, 1.76971708, 0.041, -0.115, 9.053418689, 1.600687320) },
            { (GeometryType.R39, 5, 300, FinsShapes.Parallel), (0.076, -0.250, 4.144942914, 1.752246212, 0.036, -0.105, 7.882199121, 1.562272549) },
            { (GeometryType.R39, 5, 400, FinsShapes.Parallel), (0.081, -0.260, 3.085563984, 1.766894924, 0.036, -0.110, 5.621073934, 1.590821193) },

            { (GeometryType.R39, 6, 200, FinsShapes.Parallel), (0.096, -0.275, 6.536976846, 1.738102093, 0.041, -0.110, 12.43544023, 1.569179598) },
            { (GeometryType.R39, 6, 250, FinsShapes.Parallel), (0.081, -0.255, 5.51486203, 1.761470387, 0.036, -0.105, 10.21892288, 1.597781615) },
            { (GeometryType.R39, 6, 300, FinsShapes.Parallel), (0.096, -0.280, 5.138436547, 1.716922384, 0.036, -0.11, 8.896342397, 1.565894936) },
            { (GeometryType.R39, 6, 400, FinsShapes.Parallel), (0.081, -0.260, 3.675250559, 1.753043149, 0.036, -0.115, 6.229847496, 1.614134494) },

            { (GeometryType.R39, 1, 250, FinsShapes.Sinusoidal), (0.066, -0.25,   0.890830890, 1.789038058, 0.081, -0.295, 3.277665765, 1.593005993) },
            { (GeometryType.R39, 2, 250, FinsShapes.Sinusoidal), (0.066, -0.24,   1.661877764, 1.781297344, 0.081, -0.2675, 5.715939158, 1.583689160) },
            { (GeometryType.R39, 3, 250, FinsShapes.Sinusoidal), (0.066, -0.21,   2.514665190, 1.775098541, 0.081, -0.23375, 7.758951412, 1.586520151) },
            { (GeometryType.R39, 4, 250, FinsShapes.Sinusoidal), (0.066, -0.18,   3.403139625, 1.766989286, 0.081, -0.2, 9.533238947, 1.603074671) },
            { (GeometryType.R39, 5, 250, FinsShapes.Sinusoidal), (0.066, -0.1775, 4.350131399, 1.769717080, 0.081, -0.2, 10.864102430, 1.600687320) },
            { (GeometryType.R39, 6, 250, FinsShapes.Sinusoidal), (0.071, -0.270,  5.224606134, 1.761470387, 0.071, -0.270, 12.262707460, 1.597781615) },

            { (GeometryType.R39, 6, 300, FinsShapes.Sinusoidal), (0.071, -0.270, 5.224606134, 1.761470387, 0.071, -0.270, 12.262707460, 1.597781615) },
        };

        /// <summary>
        /// Static, so every solver instance in the process shares these circuit encodings, keyed by
        /// CacheCircuitKey.
        /// </summary>
        public static readonly CacheManager<CacheCircuitKey, (bool valid, int[] circuit)> CIRCUITS_CACHE = new CacheManager<CacheCircuitKey, (bool valid, int[] circuit)>("DakarCircuitsCache", 100000, true);
    }
}
