/*
 * Holds the air-side inputs and results of a finned coil and turns them into the quantities a coil
 * calculation needs. Inlet temperature and humidity, in one of several input forms, become
 * humidity ratio, relative humidity, wet bulb, dew point and enthalpy through the CyreLix gas
 * functions and a shared SI psychrometrics helper. Working pressure and dry air flow rate are kept
 * in the user's unit and converted to kPa and kg/h on demand. Any volume-based flow conversion
 * depends on the air density at the state chosen by VolumTempCondition. Property setters go
 * through SetField, while the three constructors write fields directly. One constructor loads a
 * database row, and ToKeyValuePairs writes the matching columns back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaNix;
using CyreLix;
using static CyreLix.Thermodynamics;
using Renneren;

namespace QuareTro
{
    [Serializable]
    public sealed class FinsThermodynamicData : ObservableObject
    {
        #region Consts.
        /// <summary>
        /// One psychrometrics instance in SI units is shared by every object of this class. Its
        /// methods take temperatures in °C and pressures in Pa, so callers multiply WorkPressure by
        /// 1000.
        /// </summary>
        private static readonly Psychrometrics psychro = new Psychrometrics(UnitSystem.SI);
        #endregion
        #region Fields.
        /// <summary>
        /// The air-side fluid whose Id and molar fractions feed every gas property call. Nearly
        /// every derived property dereferences it, so it must be set before they are read.
        /// </summary>
        private ExternalVector fluid;

        private double inletTemp;
        private double inletHumidity;
        private double outletTempDesign;
        private double rHOutCurrent;

        /// <summary>
        /// Held in Pa, while WorkPressure is in kPa, so the code divides it by 1000 wherever the
        /// two are combined.
        /// </summary>
        private double pressureDrop;
        private double intVectMassFlowRateIncr;
        private double safetyOnSurface;
        private double fouling;
        private double capacityCurrent;
        private double capacityDesign;
        private HumidityInputType inletHumidityType;
        private double hOutCurrent;
        private double xOutCurrent;
        private double outletTempCurrent;
        private bool hasDryMassFlowRateConverged;
        private HeCalculationGoal calcGoal;
        private double capacityTolerance;
        private double temperatureTolerance;
        private double capacityTubesDesign;
        private double tSatIn;
        /// <summary>
        /// Held in kg/h for the inputs; the unit chosen by the user is kept separately in
        /// dryAirFlowRateUnit and applied by the conversion methods.
        /// </summary>
        private double dryAirFlowRate;
        private VolumTemperatureCondition volumTempCondition;
        private AirFlowRateUnit dryAirFlowRateUnit;
        private double capacitySensibleCurrent;
        /// <summary>
        /// Held in the unit given by workPressureUnit, not in kPa; WorkPressure converts it on each
        /// read.
        /// </summary>
        private double workPressureInput;
        private AirPressureUnit workPressureUnit;
        private CapacityUnit capacityUnit;
        private double condensateCurrent;
        private double pressureDropDry;
        private double capacitySensibleDesign;
        private double condensateDesign;
        private double xoutMax;
        private double safetyOnCapacity;
        private double dropElimPressDrop;
        #endregion

        #region Properties.
        /// <summary>Fins coil inlet air (entering air) temperature (DB) [°C]. </summary>
        public double InletTemp
        {
            get { return inletTemp; }
            set { SetField(ref inletTemp, value); }
        }
        /// <summary>Fins coil inlet air (entering air) humidity. It's the numeric value of the conventional input. It should be understood as relative humidity [%], humidity ratio [g/kg of air], dew point temperature [°Celsius], wet bulb temperature[°Celsius], ...</summary>
        public double InletHumidity
        {
            get { return inletHumidity; }
            set { SetField(ref inletHumidity, value); }
        }

        public double TSatIn
        {
            get { return tSatIn; }
            set { SetField(ref tSatIn, value); }
        }

        /// <summary>The type of thermodynamic variable used as Fins coil inlet air conditions.</summary>
        public HumidityInputType InletHumidityType
        {
            get { return inletHumidityType; }
            set { SetField(ref inletHumidityType, value); }
        }
        /// <summary>
        /// Relative humidity of the inlet air in percent, computed from whichever form
        /// InletHumidity was entered in.
        /// </summary>
        public double RHIn
        {
            get
            {
                switch (InletHumidityType)
                {
                    case HumidityInputType.RelHumidity:
                        return InletHumidity;
                    case HumidityInputType.HumidityRatio:
                        // InletHumidity is in g/kg here, so it is divided by 1000 to get kg/kg.
                        // The gas function returns a fraction, and multiplying by 100 gives
                        // percent; for example, a result of 0.5 becomes 50 %.
                        return GetGasRofTPX(Fluid.Id, InletTemp + Constants.KELVIN, WorkPressure, InletHumidity / 1000.0, double.NaN, double.NaN, double.NaN, double.NaN) * 100.0;
                    case HumidityInputType.DewPointTemp:
                    case HumidityInputType.WetBulbTemp:
                        // These two forms have no direct relative-humidity route, so XIn first
                        // turns them into a humidity ratio and the same fraction-to-percent path
                        // is used.
                        return GetGasRofTPX(Fluid.Id, InletTemp + Constants.KELVIN, WorkPressure, XIn, double.NaN, double.NaN, double.NaN, double.NaN) * 100.0;
                    default:
                        return double.NaN;
                }
            }
        }
        /// <summary>Fins coil inlet air humidity ratio [kg/kg].</summary>
        public double XIn
        {
            get
            {
                // Each case yields kg of water per kg of dry air; an unknown input type gives NaN,
                // which GetFaceActualVelocity checks for.
                switch (InletHumidityType)
                {
                    case HumidityInputType.RelHumidity:
                        // InletHumidity arrives in percent and the gas function expects a 0–1
                        // fraction, so 60 % is passed as 0.6.
                        return GetGasProp(ExtVectPropertyId.XBH, Fluid.Id, InletTemp + Constants.KELVIN, WorkPressure, double.NaN, InletHumidity / 100.0, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
                    case HumidityInputType.HumidityRatio:
                        return InletHumidity / 1000.0;
                    case HumidityInputType.DewPointTemp: // From Tdew [°C] to x [-].
                        // The humidity ratio of air at its dew point equals the saturated ratio at
                        // that temperature, hence InletHumidity is used as the temperature and
                        // relative humidity is fixed at 1.0.
                        return GetGasProp(ExtVectPropertyId.XBH, Fluid.Id, InletHumidity + Constants.KELVIN, WorkPressure, double.NaN, 1.0, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
                    case HumidityInputType.WetBulbTemp:
                        double twet = InletHumidity;
                        double twet_K = InletHumidity + Constants.KELVIN;
                        double tin_degC = InletTemp;
                        // Water liquid specific heat at the wet bulb temperature times the wet
                        // bulb temperature in °C, used as the enthalpy term of the liquid water in
                        // the balance below.
                        double fIn = GetFluidProp(IntVectPropertyId.CpL, InternalVectorCode.Water, twet_K, WorkPressure) * InletHumidity;
                        double xin_MaxAtTwet = GetGasProp(ExtVectPropertyId.XBH, Fluid.Id, twet_K, WorkPressure, double.NaN, 1.0, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
                        double cp = 1006;
                        double cplv = 1850;
                        double gv0 = 2501000;
                        // Solves the adiabatic saturation energy balance for the inlet humidity
                        // ratio from dry bulb, wet bulb and the saturated ratio at the wet bulb,
                        // using the cp, cplv and gv0 constants above. When wet bulb equals dry
                        // bulb, the first term vanishes and the fraction reduces to xin_MaxAtTwet,
                        // i.e. saturated air.
                        return (cp * (twet - tin_degC) + xin_MaxAtTwet * (cplv * twet + gv0 - fIn)) / (cplv * tin_degC + gv0 - fIn);
                    default:
                        return double.NaN;
                }
            }
        }
        /// <summary>Fins coil inlet air wet bulb temperature [°C].</summary>
        public double TWetBulbIn
        {
            get
            {
                switch (InletHumidityType)
                {
                    case HumidityInputType.RelHumidity:
                        // Every psychrometrics call here takes pressure in Pa, so the kPa
                        // WorkPressure is scaled by 1000; relative humidity and humidity ratio are
                        // passed as fractions and kg/kg.
                        return psychro.GetTWetBulbFromRelHum(InletTemp, InletHumidity / 100.0, WorkPressure * 1000.0);
                    case HumidityInputType.HumidityRatio:
                        return psychro.GetTWetBulbFromHumRatio(InletTemp, InletHumidity / 1000.0, WorkPressure * 1000.0);
                    case HumidityInputType.DewPointTemp:
                        return psychro.GetTWetBulbFromTDewPoint(InletTemp, InletHumidity, WorkPressure * 1000.0);
                    case HumidityInputType.WetBulbTemp:
                        return InletHumidity;
                    default:
                        return double.NaN;
                }
            }
        }
        /// <summary>Fins coil inlet air dew point temperature [°C].</summary>
        public double TDewPointIn
        {
            get
            {
                switch (InletHumidityType)
                {
                    case HumidityInputType.RelHumidity:
                        // Unlike the other branches, this call takes no pressure argument, so the
                        // dew point from relative humidity does not change with WorkPressureUnit
                        // or WorkPressureInput.
                        return psychro.GetTDewPointFromRelHum(InletTemp, InletHumidity / 100.0);
                    case HumidityInputType.HumidityRatio:
                        return psychro.GetTDewPointFromHumRatio(InletTemp, InletHumidity / 1000.0, WorkPressure * 1000.0);
                    case HumidityInputType.DewPointTemp:
                        return InletHumidity;
                    case HumidityInputType.WetBulbTemp:
                        return psychro.GetTDewPointFromTWetBulb(InletTemp, InletHumidity, WorkPressure * 1000.0);
                    default:
                        return double.NaN;
                }
            }
        }
        /// <summary>Fins coil inlet air enthalpy [J/kgda].</summary>
        public double HIn
        {
            // Specific enthalpy of the moist inlet air from the inlet temperature in kelvin and
            // XIn, so it changes whenever InletHumidityType or InletHumidity changes.
            get { return GetGasHG(Fluid.Id, InletTemp + Constants.KELVIN, WorkPressureInput, XIn, Fluid.MolarFractionO2, Fluid.MolarFractionN2, Fluid.MolarFractionCO2, Fluid.MolarFractionH2O); }
        }
        /// <summary>The Fins coil air working pressure in the right UoM [kPa].</summary>
        public double WorkPressure
        {
            // Converted on every read, so changing WorkPressureUnit without changing
            // WorkPressureInput changes this value; an unlisted unit throws from the converter.
            get { return ConvertWorkPressureToKiloPa(WorkPressureInput); }
        }
        /// <summary>The Fins coil air working pressure in the user input UoM [air unit].</summary>
        public double WorkPressureInput
        {
            get { return workPressureInput; }
            set { SetField(ref workPressureInput, value); }
        }
        public AirPressureUnit WorkPressureUnit
        {
            get { return workPressureUnit; }
            set { SetField(ref workPressureUnit, value); }
        }
        public double OutletTempDesign
        {
            get { return outletTempDesign; }
            set { SetField(ref outletTempDesign, value); }
        }
        public double XoutMax
        {
            get { return xoutMax; }
            set { SetField(ref xoutMax, value); }
        }
        public double CondensateDesign
        {
            get { return condensateDesign; }
            set { SetField(ref condensateDesign, value); }
        }
        /// <summary>
        /// Design-point slope of the air process line: enthalpy change in kJ/kg divided by
        /// humidity-ratio change in g/kg, built from the tube design capacity and the design outlet
        /// temperature.
        /// </summary>
        public double SlopeDes
        {
            get
            {
                // CapacityTubesDesign in kW times 1000 gives W; dividing by DryAirFlowRate in kg/h
                // and multiplying by 3600 gives J/kg. For example, 10 kW over 3600 kg/h adds 10000
                // J/kg to HIn. A zero flow rate makes this term infinite.
                double sat_hw_condensero = HIn + CapacityTubesDesign * 1000.0 / DryAirFlowRate * 3600.0; // From B129 [J/kg].
                // Saturated humidity ratio at the design outlet temperature and outlet pressure;
                // PressureDrop in Pa is divided by 1000 to subtract it from the kPa working
                // pressure.
                double xb_sat_condensero = GetGasProp(ExtVectPropertyId.XBHSat, Fluid.Id, OutletTempDesign + Constants.KELVIN, WorkPressure - PressureDrop / 1000.0, double.NaN, double.NaN, sat_hw_condensero, Fluid.MolarFractionO2, Fluid.MolarFractionN2, Fluid.MolarFractionCO2, Fluid.MolarFractionH2O);
                // Both differences are scaled to kJ/kg and g/kg before dividing, so the slope is
                // kJ per g of water, the same scaling used by SlopeCurrent.
                return (HIn - sat_hw_condensero) / 1000.0 / (XIn * 1000.0 - xb_sat_condensero * 1000.0);
            }
        }
        /// <summary>Fins coil outlet air relative humidity [%].</summary>
        public double RHOutCurrent
        {
            get { return rHOutCurrent; }
            set { SetField(ref rHOutCurrent, value); }
        }
        /// <summary>Fins coil outlet air humidity ratio [kg/kg].</summary>
        public double XOutCurrent
        {
            get { return xOutCurrent; }
            set { SetField(ref xOutCurrent, value); }
        }
        /// <summary>Fins coil outlet air wet bulb temperature [°C].</summary>
        public double TWetBulbOutCurrent
        {
            // The outlet pressure is built in Pa: WorkPressure times 1000 minus PressureDrop,
            // which is already in Pa. For example, 101.325 kPa with a 250 Pa drop gives 101075 Pa.
            get { return psychro.GetTWetBulbFromRelHum(OutletTempCurrent, RHOutCurrent / 100.0, WorkPressure * 1000.0 - PressureDrop); }
        }
        /// <summary>Fins coil outlet air dew point temperature [°C].</summary>
        public double TDewPointOutCurrent
        {
            // Derived only from the stored outlet temperature and relative humidity, so it is only
            // as current as the last values written by the calculation.
            get { return psychro.GetTDewPointFromRelHum(OutletTempCurrent, RHOutCurrent / 100.0); }
        }
        /// <summary>Fins coil outlet air enthalpy [J/kg].</summary>
        public double HOutCurrent
        {
            get { return hOutCurrent; }
            set { SetField(ref hOutCurrent, value); }
        }
        /// <summary>Fins coil outlet air temperature [°C].</summary>
        public double OutletTempCurrent
        {
            get { return outletTempCurrent; }
            // The density at the old outlet state is read before the field changes, and the flow
            // rate is then scaled by new density over old. The density only depends on the outlet
            // temperature when VolumTempCondition is Outlet; otherwise the ratio is 1 and the flow
            // rate is unchanged. For example, with density dropping from 1.2 to 1.1, a flow rate
            // of 1200 becomes 1100.
            set { double oldValDenAir = DensityAirAtCondition; SetField(ref outletTempCurrent, value); DryAirFlowRate = DryAirFlowRate / oldValDenAir * DensityAirAtCondition; }
        }
        /// <summary>Fins coil air pressure drop [Pa].</summary>
        public double PressureDrop
        {
            get { return pressureDrop; }
            set { SetField(ref pressureDrop, value); }
        }
        public double PressureDropDry
        {
            get { return pressureDropDry; }
            set { SetField(ref pressureDropDry, value); }
        }
        public double DropElimPressDrop
        {
            get { return dropElimPressDrop; }
            set { SetField(ref dropElimPressDrop, value); }
        }
        /// <summary>Fins coil air slope [J/(kg_w·kg)].</summary>
        public double SlopeCurrent
        {
            // Actual process-line slope in kJ/kg per g/kg. For example, HIn 50000 J/kg and
            // HOutCurrent 30000 J/kg give 20; XIn 0.010 and XOutCurrent 0.008 give 2; the slope is
            // 10. Equal humidity ratios make the denominator zero.
            get { return (HIn - HOutCurrent) / 1000.0 / (XIn * 1000.0 - XOutCurrent * 1000.0); }
        }
        public double CondensateCurrent
        {
            get { return condensateCurrent; }
            set { SetField(ref condensateCurrent, value); }
        }
        /// <summary>Fins coil capacity (consider sensible and latent) [kW].</summary>
        public double CapacityCurrent
        {
            get { return capacityCurrent; }
            set { SetField(ref capacityCurrent, value); }
        }

        /// <summary>Fins coil sensible capacity [kW].</summary>
        public double CapacitySensibleCurrent
        {
            get { return capacitySensibleCurrent; }
            set { SetField(ref capacitySensibleCurrent, value); }
        }
        /// <summary>Fins coil capacity (consider sensible and latent). It's expressed in [kcal/h].</summary>
        public double CapacityDesignKCalPerHour
        {
            // CapacityDesign in kW times 1000 gives W, and 0.8598 converts W to kcal/h, so 10 kW
            // reads as 8598 kcal/h.
            get { return CapacityDesign * 1000 * 0.8598; }
        }

        /// <summary>Fins coil capacity (consider sensible and latent) [kW].</summary>
        public double CapacityDesign
        {
            get { return capacityDesign; }
            set { SetField(ref capacityDesign, value); }
        }
        public double CapacitySensibleDesign
        {
            get { return capacitySensibleDesign; }
            set { SetField(ref capacitySensibleDesign, value); }
        }
        public double CapacityTubesDesign
        {
            get { return capacityTubesDesign; }
            set { SetField(ref capacityTubesDesign, value); }
        }
        public CapacityUnit CapacityUnit
        {
            get { return capacityUnit; }
            set { SetField(ref capacityUnit, value); }
        }
        public double SensibleHeatRatio
        {
            get
            {
                // Sensible over total current capacity; the zero check returns 0.0 instead of
                // dividing by zero. For example, 8 kW sensible of 10 kW total gives 0.8.
                if (CapacityCurrent != 0.0) return CapacitySensibleCurrent / CapacityCurrent;
                return 0.0;
            }
        }
        /// <summary>The volume thermodynamic condition [e.g., inlet].</summary>
        public VolumTemperatureCondition VolumTempCondition
        {
            get { return volumTempCondition; }
            set { SetField(ref volumTempCondition, value); }
        }
        /// <summary>The air dry mass flow rate unit of measure.</summary>
        public AirFlowRateUnit DryAirFlowRateUnit
        {
            get { return dryAirFlowRateUnit; }
            set { SetField(ref dryAirFlowRateUnit, value); }
        }
        /// <summary>Fins coil air dry mass flow rate in the right UoM [kg_d/h].</summary>
        public double DryAirFlowRate
        {
            get { return dryAirFlowRate; }
            set { SetField(ref dryAirFlowRate, value); }
        }
        public bool IsDryMassFlowRateAvailable
        {
            // With the Outlet condition, the density used for volume conversions depends on
            // OutletTempCurrent, PressureDrop and XOutCurrent, which are only known after a
            // calculation. For every other condition, the mass flow rate can be derived from the
            // inputs.
            get { return VolumTempCondition != VolumTemperatureCondition.Outlet; }
        }
        /// <summary>Flag indicating a successfull matching between new flow conditions and previous ones. This is mainly done duting design calculation whether air flow rate and velocity changes.</summary>
        public bool HasDryMassFlowRateConverged
        {
            get { return hasDryMassFlowRateConverged; }
            set { SetField(ref hasDryMassFlowRateConverged, value); }
        }
        /// <summary>Fins coil integration over mass flow rate increasement. </summary>
        public double IntVectMassFlowRateIncr
        {
            get { return intVectMassFlowRateIncr; }
            set { SetField(ref intVectMassFlowRateIncr, value); }
        }
        /// <summary>Fins coil safety factor. <para>[%]</para></summary>
        public double SafetyOnSurface
        {
            get { return safetyOnSurface; }
            set { SetField(ref safetyOnSurface, value); }
        }
        public double SafetyOnCapacity
        {
            get { return safetyOnCapacity; }
            set { SetField(ref safetyOnCapacity, value); }
        }
        /// <summary>Fins coil fouling factor. <para>[m2.K/kW]</para></summary>
        public double Fouling
        {
            get { return fouling; }
            set { SetField(ref fouling, value); }
        }
        /// <summary>Heat exchanger system calculation goal.</summary>
        public HeCalculationGoal CalcGoal
        {
            get { return calcGoal; }
            set { SetField(ref calcGoal, value); }
        }
        /// <summary>Heat exchanger calculation capacity tolerance under assigned DRY air flow rate.</summary>
        public double CapacityTolerance
        {
            get { return capacityTolerance; }
            set { SetField(ref capacityTolerance, value); }
        }
        /// <summary>Heat exchanger calculation temperature tolerance under assigned DRY air flow rate.</summary>
        public double TemperatureTolerance
        {
            get { return temperatureTolerance; }
            set { SetField(ref temperatureTolerance, value); }
        }
        /// <summary>The Fins coils air external drawn fluid.</summary>
        public ExternalVector Fluid
        {
            get { return fluid; }
            set { SetField(ref fluid, value); }
        }
        #endregion

        public ExternalFluidState AirInlet { get; set; }
        public ExternalFluidState AirAverage { get; set; }
        public ExternalFluidState AirOutlet { get; set; }

        #region Constructors.
        /// <summary>Builds a new instance of the <see cref="FinsThermodynamicData"/> class.</summary>
        public FinsThermodynamicData(ExternalVector fluid)
        {
            Fluid = fluid;
            // Defaults to atmospheric pressure in kPa; the unit is set right after so WorkPressure
            // returns 101.325 without conversion.
            WorkPressureInput = 101.325;
            WorkPressureUnit = AirPressureUnit.kPa;
            // Tolerances are written to the fields directly and start as NaN, meaning no tolerance
            // has been assigned.
            temperatureTolerance = double.NaN;
            capacityTolerance = double.NaN;
        }
        /// <summary>
        /// Builds an instance of this class from a row data of a database table.
        /// </summary>
        /// <param name="dataProvider">Data provider instance.</param>
        /// <param name="reader">Input data reader.</param>
        public FinsThermodynamicData(IDataProvider dataProvider, IDataReader reader)
        {
            // Recovery projects keep design and current results apart; other project types get the
            // current values copied from the design ones below.
            bool recSys = Utils.ConvertTo<ProjectType>(reader["ProjectType"]) == ProjectType.Recovery;

            // Every value is written to the backing field, so no change notification fires. In
            // particular, the OutletTempCurrent setter's flow-rate rescaling does not run during
            // loading.
            fluid = dataProvider.ExternalFluids[Utils.ConvertTo<ExternalVectorCode>(reader["IdExternalFluid"])];
            inletTemp = Utils.ConvertTo<double>(reader["FinsInletTemp"]);
            inletHumidity = Utils.ConvertTo<double>(reader["FinsInletHumidity"]);
            workPressureInput = Utils.ConvertTo<double>(reader["FinsWorkPressure"]);
            workPressureUnit = Utils.ConvertTo<AirPressureUnit>(reader["FinsUnitWorkPressure"]);
            outletTempDesign = Utils.ConvertTo<double>(reader["FinsOutletTemp"]);
            capacityDesign = Utils.ConvertTo<double>(reader["FinsCapacityDeclared"]);
            dryAirFlowRate = Utils.ConvertTo<double>(reader["FinsDryAirFlowRate"]);
            safetyOnSurface = Utils.ConvertTo<double>(reader["FinsSafetyOnSurface"]);
            safetyOnCapacity = Utils.ConvertTo<double>(reader["FinsSafetyOnCapacity"]);
            fouling = Utils.ConvertTo<double>(reader["FinsFouling"]);
            inletHumidityType = Utils.ConvertTo<HumidityInputType>(reader["FinsInletHumidityType"]);
            volumTempCondition = Utils.ConvertTo<VolumTemperatureCondition>(reader["FinsVolumTempCondition"]);
            dryAirFlowRateUnit = Utils.ConvertTo<AirFlowRateUnit>(reader["FinsDryAirFlowRateUnit"]);
            capacityUnit = Utils.ConvertTo<CapacityUnit>(reader["FinsCapacityUnit"]);
            calcGoal = Utils.ConvertTo<HeCalculationGoal>(reader["FinsCalcGoal"]);
            capacityTolerance = Utils.ConvertTo<double>(reader["FinsCapacityTolerance"]);
            temperatureTolerance = Utils.ConvertTo<double>(reader["FinsTemperatureTolerance"]);
            capacityCurrent = Utils.ConvertTo<double>(reader["OutputFinsCapacity"]);
            capacitySensibleCurrent = Utils.ConvertTo<double>(reader["OutputFinsCapacitySensible"]);
            // Kept in a local because it becomes outletTempCurrent only for non-recovery projects;
            // for recovery projects, outletTempCurrent stays at its default.
            double outletTempSaved = Utils.ConvertTo<double>(reader["OutputFinsOutletTemp"]);
            rHOutCurrent = Utils.ConvertTo<double>(reader["OutputFinsOutletHumidity"]);
            xOutCurrent = Utils.ConvertTo<double>(reader["OutputFinsXOutCurrent"]);
            pressureDrop = Utils.ConvertTo<double>(reader["OutputFinsPressureDrop"]);
            pressureDropDry = Utils.ConvertTo<double>(reader["OutputFinsPressureDropDry"]);
            dropElimPressDrop = Utils.ConvertTo<double>(reader["OutputFinsDropElPressDrop"]);
            condensateDesign = Utils.ConvertTo<double>(reader["OutputFinsCondensate"]);

            // Logica per migrazione:
            if (!recSys)
            {
                // Quando valore salvato nel vecchio campo !=0, allora valore salvato in vecchio campo assegnato a design e a current
                if (capacityDesign != 0) capacityCurrent = capacityDesign;
                if (capacitySensibleDesign != 0) capacitySensibleCurrent = capacitySensibleDesign;
                // For non-recovery projects, the saved outlet temperature and condensate serve as
                // the current state, matching ToKeyValuePairs, which writes the current values to
                // these columns for such projects.
                outletTempCurrent = outletTempSaved;
                condensateCurrent = condensateDesign;
            }
            // A loaded design capacity that differs from zero by more than 1E-2 is taken as a flow
            // rate that already converged; a zero capacity leaves the flag false.
            hasDryMassFlowRateConverged = !Utils.AreSimilar(capacityDesign, 0, 1E-2);
        }
        /// <summary>Builds a copy of the input <see cref="FinsThermodynamicData"/> instance.</summary>
        /// <param name="other">The instance to be copied.</param>
        public FinsThermodynamicData(FinsThermodynamicData other)
        {
            // Fields are assigned directly, so the copy raises no change notifications and does
            // not trigger the flow-rate rescaling in the OutletTempCurrent setter. Every backing
            // field, including tSatIn, hOutCurrent and xoutMax, is carried over.
            this.fluid = other.fluid;
            this.inletTemp = other.inletTemp;
            this.inletHumidity = other.inletHumidity;
            this.outletTempDesign = other.outletTempDesign;
            this.rHOutCurrent = other.rHOutCurrent;
            this.pressureDrop = other.pressureDrop;
            this.intVectMassFlowRateIncr = other.intVectMassFlowRateIncr;
            this.safetyOnSurface = other.safetyOnSurface;
            this.safetyOnCapacity = other.safetyOnCapacity;
            this.fouling = other.fouling;
            this.capacityCurrent = other.capacityCurrent;
            this.capacityDesign = other.capacityDesign;
            this.inletHumidityType = other.inletHumidityType;
            this.hOutCurrent = other.hOutCurrent;
            this.xOutCurrent = other.xOutCurrent;
            this.outletTempCurrent = other.outletTempCurrent;
            this.hasDryMassFlowRateConverged = other.hasDryMassFlowRateConverged;
            this.calcGoal = other.calcGoal;
            this.capacityTolerance = other.capacityTolerance;
            this.temperatureTolerance = other.temperatureTolerance;
            this.capacityTubesDesign = other.capacityTubesDesign;
            this.tSatIn = other.tSatIn;
            this.dryAirFlowRate = other.dryAirFlowRate;
            this.volumTempCondition = other.volumTempCondition;
            this.dryAirFlowRateUnit = other.dryAirFlowRateUnit;
            this.capacitySensibleCurrent = other.capacitySensibleCurrent;
            this.workPressureInput = other.workPressureInput;
            this.workPressureUnit = other.workPressureUnit;
            this.capacityUnit = other.capacityUnit;
            this.condensateCurrent = other.condensateCurrent;
            this.pressureDropDry = other.pressureDropDry;
            this.dropElimPressDrop = other.dropElimPressDrop;
            this.capacitySensibleDesign = other.capacitySensibleDesign;
            this.condensateDesign = other.condensateDesign;
            this.xoutMax = other.xoutMax;
            // The three air states are assigned from the source instance as they are, in addition
            // to the backing fields above.
            AirInlet = other.AirInlet;
            AirOutlet = other.AirOutlet;
            AirAverage = other.AirAverage;
        }
        #endregion

        #region Methods.
        /// <summary>Overrides the base implementation returning a custom string representation.</summary>
        public override string ToString()
        {
            // Shows the fluid's Sign; the null-conditional operator returns null when no fluid is
            // set, instead of throwing.
            return Fluid?.Sign;
        }
        public override bool Equals(object obj)
        {
            if (obj is FinsThermodynamicData othr)
            {
                // Enums and the fluid must match exactly, while every double only has to agree
                // within 1E-2, so values such as 20.001 and 20.009 compare equal. AirInlet,
                // AirAverage and AirOutlet take no part in the comparison.
                return object.ReferenceEquals(this, obj) ||

                       this.WorkPressureUnit == othr.WorkPressureUnit &&
                       this.inletHumidityType == othr.inletHumidityType &&
                       this.volumTempCondition == othr.volumTempCondition &&
                       this.dryAirFlowRateUnit == othr.dryAirFlowRateUnit &&
                       this.hasDryMassFlowRateConverged == othr.hasDryMassFlowRateConverged &&
                       this.calcGoal == othr.calcGoal &&
                       object.Equals(this.fluid, othr.fluid) &&
                       this.capacityUnit == othr.capacityUnit &&

                       Utils.AreSimilar(this.inletTemp, othr.inletTemp, 1E-2) &&
                       Utils.AreSimilar(this.inletHumidity, othr.inletHumidity, 1E-2) &&
                       Utils.AreSimilar(this.tSatIn, othr.tSatIn, 1E-2) &&
                       Utils.AreSimilar(this.workPressureInput, othr.workPressureInput, 1E-2) &&
                       Utils.AreSimilar(this.outletTempDesign, othr.outletTempDesign, 1E-2) &&
                       Utils.AreSimilar(this.rHOutCurrent, othr.rHOutCurrent, 1E-2) &&
                       Utils.AreSimilar(this.hOutCurrent, othr.hOutCurrent, 1E-2) &&
                       Utils.AreSimilar(this.xOutCurrent, othr.xOutCurrent, 1E-2) &&
                       Utils.AreSimilar(this.outletTempCurrent, othr.outletTempCurrent, 1E-2) &&
                       Utils.AreSimilar(this.pressureDrop, othr.pressureDrop, 1E-2) &&
                       Utils.AreSimilar(this.capacityCurrent, othr.capacityCurrent, 1E-2) &&
                       Utils.AreSimilar(this.capacitySensibleCurrent, othr.capacitySensibleCurrent, 1E-2) &&
                       Utils.AreSimilar(this.capacityDesign, othr.capacityDesign, 1E-2) &&
                       Utils.AreSimilar(this.capacitySensibleDesign, othr.capacitySensibleDesign, 1E-2) &&
                       Utils.AreSimilar(this.capacityTubesDesign, othr.capacityTubesDesign, 1E-2) &&
                       Utils.AreSimilar(this.dryAirFlowRate, othr.dryAirFlowRate, 1E-2) &&
                       Utils.AreSimilar(this.intVectMassFlowRateIncr, othr.intVectMassFlowRateIncr, 1E-2) &&
                       Utils.AreSimilar(this.safetyOnSurface, othr.safetyOnSurface, 1E-2) &&
                       Utils.AreSimilar(this.fouling, othr.fouling, 1E-2) &&
                       Utils.AreSimilar(this.pressureDropDry, othr.pressureDropDry, 1E-2) &&
                       Utils.AreSimilar(this.condensateDesign, othr.condensateDesign, 1E-2) &&
                       Utils.AreSimilar(this.condensateCurrent, othr.condensateCurrent, 1E-2) &&
                       Utils.AreSimilar(this.xoutMax, othr.xoutMax, 1E-2) &&
                       Utils.AreSimilar(this.safetyOnCapacity, othr.safetyOnCapacity, 1E-2) &&
                       Utils.AreSimilar(this.dropElimPressDrop, othr.dropElimPressDrop, 1E-2) &&
                       Utils.AreSimilar(this.capacityTolerance, othr.capacityTolerance, 1E-2) &&
                       Utils.AreSimilar(this.temperatureTolerance, othr.temperatureTolerance, 1E-2);
            }
            return false;
        }
        public override int GetHashCode()
        {
            // A constant hash keeps instances that Equals accepts as equal within its tolerance in
            // the same hash bucket, since the hash of a rounded field value could differ for two
            // values within 1E-2.
            return 0;
        }
        /// <summary>
        /// Gets an enumerable that iterates over all fields to be stored on the database.
        /// </summary>
        /// <returns>An enumerable that iterates over all fields to be stored on the database.</returns>
        public IEnumerable<(Type Type, string Key, object Value)> ToKeyValuePairs(bool isRecoverySystem)
        {
            // Column names match those read by the database constructor, so a written row can be
            // read back. Enums and the fluid Id are stored as int; a null Fluid throws here when
            // enumerated.
            yield return (typeof(int), "IdExternalFluid", (int)Fluid.Id);
            yield return (typeof(double), "FinsInletTemp", InletTemp);
            yield return (typeof(double), "FinsInletHumidity", InletHumidity);
            yield return (typeof(double), "FinsWorkPressure", WorkPressureInput);
            yield return (typeof(int), "FinsUnitWorkPressure", (int)WorkPressureUnit);
            yield return (typeof(double), "FinsOutletTemp", OutletTempDesign);
            yield return (typeof(double), "FinsCapacityDeclared", CapacityDesign);
            yield return (typeof(double), "FinsDryAirFlowRate", DryAirFlowRate);
            yield return (typeof(double), "FinsSafetyOnSurface", SafetyOnSurface);
            yield return (typeof(double), "FinsSafetyOnCapacity", SafetyOnCapacity);
            yield return (typeof(double), "FinsFouling", Fouling);
            yield return (typeof(int), "FinsInletHumidityType", (int)InletHumidityType);
            yield return (typeof(int), "FinsVolumTempCondition", (int)VolumTempCondition);
            yield return (typeof(int), "FinsDryAirFlowRateUnit", (int)DryAirFlowRateUnit);
            yield return (typeof(int), "FinsCapacityUnit", (int)CapacityUnit);
            yield return (typeof(int), "FinsCalcGoal", (int)CalcGoal);
            yield return (typeof(double), "FinsCapacityTolerance", CapacityTolerance);
            yield return (typeof(double), "FinsTemperatureTolerance", TemperatureTolerance);
            // Recovery systems store the design values in the Output columns; other systems store
            // the current ones, which the loading constructor then treats as both design and
            // current.
            yield return (typeof(double), "OutputFinsCapacity", isRecoverySystem ? CapacityDesign : CapacityCurrent);
            yield return (typeof(double), "OutputFinsCapacitySensible", isRecoverySystem ? CapacitySensibleDesign : CapacitySensibleCurrent);
            yield return (typeof(double), "OutputFinsOutletTemp", isRecoverySystem ? OutletTempDesign : OutletTempCurrent);
            // TSatIn, HOutCurrent, CapacityTubesDesign, CapacitySensibleDesign, XoutMax and
            // IntVectMassFlowRateIncr are not written, so after a save and reload they start from
            // their defaults.
            yield return (typeof(double), "OutputFinsOutletHumidity", RHOutCurrent);
            yield return (typeof(double), "OutputFinsXOutCurrent", XOutCurrent);
            yield return (typeof(double), "OutputFinsPressureDrop", PressureDrop);
            yield return (typeof(double), "OutputFinsPressureDropDry", PressureDropDry);
            yield return (typeof(double), "OutputFinsDropElPressDrop", DropElimPressDrop);
            yield return (typeof(double), "OutputFinsCondensate", isRecoverySystem ? CondensateDesign : CondensateCurrent);
        }
        /// <summary>Gets the face mass air velocity by dividing the air dry flow rate by the fins coil area.</summary>
        /// <param name="finnedLength">The fins coil finned length.</param>
        /// <param name="finnedHeight">The fins coil finned height.</param>
        /// <returns>The face mass air velocity in m/sec.</returns>
        /// <remarks><see cref="XIn"/> and <see cref="DryAirFlowRate"/> must be updated upstream this function call.</remarks>
        internal double GetFaceActualVelocity(double finnedLength, double finnedHeight)
        {
            // NaN comes from XIn when InletHumidityType matches no case; returning early skips the
            // density call with an undefined humidity ratio.
            if (double.IsNaN(XIn)) return double.NaN;
            // The density is taken at the inlet state: inlet temperature in kelvin, working
            // pressure in kPa and inlet humidity ratio.
            double T = inletTemp + Constants.KELVIN;
            double P = WorkPressure; // [kPa]
            double x = XIn; // [kg/kg]
            double rho = GetGasRho(Fluid.Id, T, P, x, Fluid.MolarFractionO2, Fluid.MolarFractionN2, Fluid.MolarFractionCO2, Fluid.MolarFractionH2O);
            // Mass flow in kg/h divided by density and by the face area gives m/s; the 1E-6 turns
            // the length times height product from mm² to m², and 3600 turns hours to seconds. For
            // example, 3600 kg/h at 1.2 kg/m³ through 1000 by 500 mm gives 3600 / (1.2 × 0.5 ×
            // 3600) ≈ 1.67 m/s.
            return DryAirFlowRate / (rho * finnedHeight * finnedLength * 1E-6 * 3600);
        }
        /// <summary>Converts the <see cref="FinsThermodynamicData.DryAirFlowRate"/> value from the current unit of measure to [kg/h].</summary>
        /// <param name="dryAirFlowRate">The air dry mass flow rate value.</param>
        /// <param name="finnedLength">The coil finned length.</param>
        /// <param name="finnedHeight">The coil finned height.</param>
        /// <returns>The air dry mass flor rate value in [kg/h].</returns>
        public double UoMDryFlowRateToMass(double dryAirFlowRate, double finnedLength, double finnedHeight)
        {
            double appValue = 0.0;

            // Volume units are first scaled to m³/h and then multiplied by DensityAirAtCondition;
            // mass units only need a time scale. An unit with no case leaves appValue at 0.
            switch (DryAirFlowRateUnit)
            {
                case AirFlowRateUnit.CubeMeterPerHour:
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate);
                    break;
                case AirFlowRateUnit.KgPerHour:
                    appValue = dryAirFlowRate;
                    break;
                case AirFlowRateUnit.CubeFeetPerHour:
                    // Cubic feet are divided by the 35.15 factor to get cubic metres before the
                    // density is applied; the reverse method multiplies by the same factor.
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate / 35.15);
                    break;
                case AirFlowRateUnit.CubeMeterPerSec:
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate * 3600);
                    break;
                case AirFlowRateUnit.KgPerSec:
                    appValue = dryAirFlowRate * 3600.0;
                    break;
                case AirFlowRateUnit.CubeFeetPerSec:
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate / 35.15 * 3600.0);
                    break;
                case AirFlowRateUnit.CubeMeterPerMin:
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate * 60);
                    break;
                case AirFlowRateUnit.CubeFeetPerMin:
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate / 35.15 * 60.0);
                    break;
                case AirFlowRateUnit.MeterPerSec:
                    // A face velocity is turned into m³/h by multiplying by 3600 and by the face
                    // area, with the 1E6 divisor converting mm² to m². For example, 2 m/s over
                    // 1000 by 500 mm gives 3600 m³/h before the density is applied.
                    appValue = VolumeDryAirFlowRateToMass(dryAirFlowRate * 3600.0 * finnedLength * finnedHeight / 1E6);
                    break;
            }
            // The result is rounded to 5 decimals, so a conversion to mass and back through
            // MassDryFlowRateToUoM can differ from the starting value in the last digits.
            return Math.Round(appValue, 5);
        }
        /// <summary>Converts the input mass flow rate value from [kg/h] to the required unit of measure.</summary>
        /// <param name="dryAirFlowRate">The air dry mass flow rate value in [kg/h].</param>
        /// <param name="outputFlowRateUnit">The required UoM of the output value.</param>
        /// <param name="finnedLength">The fins coil finned length.</param>
        /// <param name="finnedHeight">The fins coil finned height.</param>
        /// <returns>The air dry flor rate value in the required UoM.</returns>
        public double MassDryFlowRateToUoM(double dryAirFlowRate, AirFlowRateUnit outputFlowRateUnit, double finnedLength, double finnedHeight)
        {
            double appValue = 0.0;

            switch (outputFlowRateUnit)
            {
                case AirFlowRateUnit.CubeMeterPerHour:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate);
                    break;
                case AirFlowRateUnit.KgPerHour:
                    appValue = dryAirFlowRate;
                    break;
                case AirFlowRateUnit.CubeFeetPerHour:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate * 35.15);
                    break;
                case AirFlowRateUnit.CubeMeterPerSec:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate / 3600.0);
                    break;
                case AirFlowRateUnit.KgPerSec:
                    appValue = dryAirFlowRate / 3600.0;
                    break;
                case AirFlowRateUnit.CubeFeetPerSec:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate * 35.15 / 3600.0);
                    break;
                case AirFlowRateUnit.CubeMeterPerMin:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate / 60.0);
                    break;
                case AirFlowRateUnit.CubeFeetPerMin:
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate * 35.15 / 60.0);
                    break;
                case AirFlowRateUnit.MeterPerSec:
                    // Mirrors the MeterPerSec case of UoMDryFlowRateToMass: kg/h becomes kg/s, is
                    // divided by the face area in m², and is then divided by the density to give
                    // m/s. A zero finned length or height divides by zero.
                    appValue = MassDryAirFlowRateToVolume(dryAirFlowRate / 3600.0 / finnedLength / finnedHeight * 1E6);
                    break;
            }
            // Rounded to 5 decimals like the forward conversion.
            return Math.Round(appValue, 5);
        }
        /// <summary>Converts from a volume dry air flow rate value to a mass one.</summary>
        /// <param name="volFlowRate">The input volume dry air flow rate value.</param>
        /// <remarks>It considers the fluid thermodynamic conditions, too.</remarks>
        private double VolumeDryAirFlowRateToMass(double volFlowRate)
        {
            // The density is read at the state selected by VolumTempCondition on every call, so
            // the same volume converts to different masses under different conditions.
            return volFlowRate * DensityAirAtCondition;
        }
        /// <summary>Converts from a mass dry air flow rate value to a volume one.</summary>
        /// <param name="massFlowRate">The input mass dry air flow rate value.</param>
        /// <remarks>It considers the fluid thermodynamic conditions, too.</remarks>
        private double MassDryAirFlowRateToVolume(double massFlowRate)
        {
            return massFlowRate / DensityAirAtCondition;
        }
        internal double DensityAirAtCondition
        {
            get
            {
                double T = 0.0;         // [°K].
                double P = 0.0;         // [KPa].
                double x = 0.0;         // [kg/kg].

                // The branch picks the temperature in kelvin, pressure in kPa and humidity ratio
                // at which the volume is measured; the reference states use dry air.
                switch (volumTempCondition)
                {
                    case VolumTemperatureCondition.Standard:
                        // The Standard condition is dry air at 293.15 K and 101.325 kPa; Normal
                        // differs only in using Constants.KELVIN as the temperature.
                        T = 293.15;
                        P = 101.325;
                        x = 0.0;
                        break;
                    case VolumTemperatureCondition.Normal:
                        T = Constants.KELVIN;
                        P = 101.325;
                        x = 0.0;
                        break;
                    case VolumTemperatureCondition.Effective:
                        T = InletTemp + Constants.KELVIN;
                        P = WorkPressure;
                        x = XIn;
                        break;
                    case VolumTemperatureCondition.Outlet:
                        T = OutletTempCurrent + Constants.KELVIN;
                        // The outlet pressure is the working pressure minus the coil drop, with
                        // PressureDrop converted from Pa to kPa; 101.325 kPa with a 250 Pa drop
                        // gives 101.075 kPa.
                        P = WorkPressure - PressureDrop / 1000.0;
                        x = XOutCurrent;
                        break;
                    default:
                        // Any other condition returns 1, so volume and mass conversions then
                        // return the input number unchanged.
                        return 1;
                }
                // The density uses the fluid's own molar fractions, so the same state gives
                // different densities for different fluids.
                return GetGasRho(Fluid.Id, T, P, x, Fluid.MolarFractionO2, Fluid.MolarFractionN2, Fluid.MolarFractionCO2, Fluid.MolarFractionH2O);
            }
        }
        /// <summary>Converts input pressure in a specific UoM to [KPa] if it is PSI, kgcm², ....</summary>
        /// <param name="pressure">The input pressure value.</param>
        /// <returns>The <paramref name="pressure"/> value in [kPa].</returns>
        /// <exception cref="Exception">Air pressure UoM not available!</exception>
        private double ConvertWorkPressureToKiloPa(double pressure)
        {
            double convWorkPres = 0.0;

            // Each case scales the raw input to kPa. For example, 1 bar gives 100 kPa, 2 atm gives
            // 202.65 kPa, and 14.7 PSI gives about 101.35 kPa.
            switch (WorkPressureUnit)
            {
                case AirPressureUnit.Pa:
                    convWorkPres = pressure / 1000;
                    break;
                case AirPressureUnit.mbar:
                    convWorkPres = pressure / 10;
                    break;
                case AirPressureUnit.bar:
                    convWorkPres = pressure * 100;
                    break;
                case AirPressureUnit.atm:
                    convWorkPres = pressure * 101.325;
                    break;
                case AirPressureUnit.kPa:
                    convWorkPres = pressure;
                    break;
                case AirPressureUnit.kgPerSquareCm:
                    convWorkPres = pressure * 98.0665;
                    break;
                case AirPressureUnit.mmHg:
                    convWorkPres = pressure * 0.1333224;
                    break;
                case AirPressureUnit.mmH2O:
                    convWorkPres = pressure * 0.009806;
                    break;
                case AirPressureUnit.mtslm:
                    // This case is not a linear scale: the input goes into an exponential decay
                    // from 101.325 kPa. An input of 1000 gives exp(-0.12) × 101.325 ≈ 89.87 kPa,
                    // and an input of 0 gives 101.325.
                    convWorkPres = Math.Exp(-0.00012 * pressure) * 101.325;
                    break;
                case AirPressureUnit.PSI:
                    convWorkPres = pressure * 6.8947573;
                    break;
                default:
                    // Any unit with no case stops the conversion here. Because WorkPressure calls
                    // this method on every read, every property that uses WorkPressure throws as
                    // well.
                    throw new Exception("Air pressure UoM not available!");
            }
            return convWorkPres;
        }
        #endregion
    }
}
