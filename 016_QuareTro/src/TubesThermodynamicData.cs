/*
 * Holds the tube-side operating inputs and calculated results of a heat exchanger, and derives
 * flow, density, enthalpy and capacity figures from them on demand. Stored values sit in fields
 * behind SetField-based properties. Three setters (input flow rate, its unit and the density
 * temperature) recompute MassFlowRate through GetMassFlowRate, which reads MonophaseLiquidDensity.
 * Derived properties ask InternalFluids about the selected fluid, and some fall back to
 * Thermodynamics, describing the mixture through GetMixtureFractionByMass and
 * GetMixturePercentageByVolume. Instances are built from HeatExchangerType defaults, from a data
 * row, or as a copy, and ToKeyValuePairs writes the persisted subset back under the column names
 * the row constructor reads.
 */
using AlvaNix;
using CyreLix;
using Renneren;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using static System.Math;
using static AlvaNix.Utils;

namespace QuareTro
{
    [Serializable]
    public sealed class TubesThermodynamicData : ObservableObject
    {
        /// <summary>
        /// These fields hold both user inputs and results set by the calculation. Only part of them
        /// is persisted by ToKeyValuePairs and restored by the data-row constructor. Vapor
        /// qualities, flow types, Reynolds numbers, totalPipingPressureDrop, dllOutputVelocity and
        /// intVectMassFlowRateIncr therefore start at their default values after loading.
        /// </summary>
        private InternalVector fluid; // inputs
        private double inletTemp;
        private double outletTempDesign;
        private double outletTempCurrent;
        private double pressureAtFluidInlet;
        private double maxPressureDrop;
        private double pressureDrop;
        private double massFlowRate;
        private double mixtureConcentration;
        private GlycolPercType glycolPercType;
        private bool flowRateBasedOnVelocity;
        private TubesFlowRateUnit flowRateInputUoM;
        private double inputUnitFlowRate;
        private InputType firstInputType;
        private InputType secondInputType;
        private double firstInput;
        private double secondInput;
        private double fouling;
        private double temperatureForDensity;
        /// <summary>
        /// Here this field is only copied and compared; it is neither read from nor written to the
        /// data row.
        /// </summary>
        private double intVectMassFlowRateIncr;
        private double inletVaporQuality;
        private double outletVaporQuality;
        /// <summary>
        /// Like intVectMassFlowRateIncr, this field is only copied and compared here and is not
        /// persisted.
        /// </summary>
        private double dllOutputVelocity;
        private double capillarsPressureDrop;
        private double distributorsPressureDrop;
        private double totalPipingPressureDrop;
        private double condensingPressure;
        private double condensingTemperature;
        private double evaporatingPressure;
        private double evaporatingTemperature;
        private double subcooling;
        private double superheating;
        private double tubesVaporVelocity;
        private double tubesLiquidVelocity;
        private double temperatureDrop;
        private double headerVaporVelocity;
        private InternalFlowType averageInternalFlowType;
        private InternalFlowType inletInternalFlowType;
        private InternalFlowType outletInternalFlowType;
        private double averageReynoldsNumber;
        private double inletReynoldsNumber;
        private double outletReynoldsNumber;
        private int circulationsCount;
        /// <summary>
        /// The copy constructor replaces this with a fresh copy, so clones never share it, unlike
        /// fluid and the three fluid states.
        /// </summary>
        private UserDefinedFluidProperties userDefinedFluidProperties;


        public UserDefinedFluidProperties UserDefinedFluidProperties { get => userDefinedFluidProperties; set => SetField(ref userDefinedFluidProperties, value); }
        public double InletTemp { get => inletTemp; set => SetField(ref inletTemp, value); }
        public double OutletTempDesign { get => outletTempDesign; set => SetField(ref outletTempDesign, value); }
        public double OutletTempCurrent { get => outletTempCurrent; set => SetField(ref outletTempCurrent, value); }
        public double PressureAtFluidInlet { get => pressureAtFluidInlet; set => SetField(ref pressureAtFluidInlet, value); }
        /// <summary>
        /// Scales by 1e6, so a stored 0.3 gives 300000. The Thermodynamics calls below pass
        /// PressureAtFluidInlet * 100 instead and do not use this property.
        /// </summary>
        public double PressureAtFluidInletInPa => PressureAtFluidInlet * 1e6;
        public double PressureDrop { get => pressureDrop; set => SetField(ref pressureDrop, value); }
        public double MaxPressureDrop { get => maxPressureDrop; set => SetField(ref maxPressureDrop, value); }
        public double InputUnitFlowRate
        {
            get => inputUnitFlowRate;
            // When a calculation fluid is selected, setting the input flow rate re-derives
            // MassFlowRate, so Fluid must be non-null here. The reverse never happens: assigning
            // MassFlowRate leaves InputUnitFlowRate unchanged.
            set
            {
                SetField(ref inputUnitFlowRate, value);
                if(Fluid.IdFluidForCalculations != (int)InternalVectorCode.None)
                    MassFlowRate = GetMassFlowRate();
            }
        }
        /// <summary>
        /// Converts InputUnitFlowRate, read in FlowRateInputUoM, to a mass flow per hour. Volume
        /// units become cubic metres (1000 dm3, 35.315 ft3 or 264.1721768 gallons each) and are
        /// multiplied by MonophaseLiquidDensity. Per-second and per-minute units are multiplied by
        /// 3600 or 60. Example: 10 dm3/h at density 1000 gives 10 / 1000 * 1000 = 10, and 2 kg/s
        /// gives 7200. A unit without a case leaves 0.
        /// </summary>
        public double GetMassFlowRate()
        {
            double massFlowRate = 0;
            var flowRate = InputUnitFlowRate;
            // The density is read before the switch, even for the mass units that do not use it,
            // so the fluid lookup must succeed for every unit.
            var dens = MonophaseLiquidDensity;
            switch (FlowRateInputUoM)
            {
                case TubesFlowRateUnit.KgPerHour:
                    massFlowRate = flowRate;
                    break;
                case TubesFlowRateUnit.KgPerSec:
                    massFlowRate = flowRate * 3600;
                    break;
                case TubesFlowRateUnit.CubeDecimeterPerHour:
                    massFlowRate = flowRate / 1000 * dens;
                    break;
                case TubesFlowRateUnit.CubeDecimeterPerSec:
                    massFlowRate = flowRate / 1000 * 3600 * dens;
                    break;
                case TubesFlowRateUnit.CubeFeetPerHour:
                    massFlowRate = flowRate / 35.315 * dens;
                    break;
                case TubesFlowRateUnit.CubeFeetPerMin:
                    massFlowRate = flowRate / 35.315 * 60 * dens;
                    break;
                case TubesFlowRateUnit.GallonPerHour:
                    massFlowRate = flowRate / 264.1721768 * dens;
                    break;
                case TubesFlowRateUnit.GallonPerMin:
                    massFlowRate = flowRate / 264.1721768 * 60 * dens;
                    break;
            }

            return massFlowRate;
        }
        public double MassFlowRate { get => massFlowRate; set => SetField(ref massFlowRate, value); }
        public TubesFlowRateUnit FlowRateInputUoM
        {
            get => flowRateInputUoM;
            // Changing the unit reinterprets the same InputUnitFlowRate number. For example, a
            // value of 10 switched from kg/h to kg/s turns MassFlowRate from 10 into 36000.
            set
            {
                SetField(ref flowRateInputUoM, value);
                if(Fluid.IdFluidForCalculations != (int)InternalVectorCode.None)
                    MassFlowRate = GetMassFlowRate();
            }
        }
        public bool FlowRateBasedOnVelocity { get => flowRateBasedOnVelocity; set => SetField(ref flowRateBasedOnVelocity, value); }
        public InputType FirstInputType { get => firstInputType; set => SetField(ref firstInputType, value); }
        public InputType SecondInputType { get => secondInputType; set => SetField(ref secondInputType, value); }
        public double FirstInput { get => firstInput; set => SetField(ref firstInput, value); }
        public double SecondInput { get => secondInput; set => SetField(ref secondInput, value); }
        public double Fouling { get => fouling; set => SetField(ref fouling, value); }
        public double DllOutputVelocity { get => dllOutputVelocity; set => SetField(ref dllOutputVelocity, value); }
        /// <summary>
        /// Liquid density at TemperatureForDensity, taken from InternalFluids with the by-mass
        /// concentration. Only a NotImplementedException from that fluid triggers the fallback to
        /// Thermodynamics.GetFluidRhoL, which takes the temperature in kelvin and the mixture as a
        /// fraction by mass or a percentage by volume. Other exceptions propagate.
        /// </summary>
        internal double MonophaseLiquidDensity
        {
            get
            {
                try
                {
                    return InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties).GetDensity(double.NaN, TemperatureForDensity, 0);
                }
                catch (NotImplementedException)
                {
                    return Thermodynamics.GetFluidRhoL(Fluid.Id, TemperatureForDensity + Constants.KELVIN, PressureAtFluidInlet * 100, GetMixtureFractionByMass(), GetMixturePercentageByVolume());
                }
            }
        }
        /// <summary>
        /// The cast works only for fluids that InternalFluids returns as BiphaseInternalFluid; any
        /// other fluid throws InvalidCastException. This call differs from the liquid density only
        /// in its last argument, 1 instead of 0.
        /// </summary>
        internal double MonophaseVaporDensity
        {
            get
            {
                return ((BiphaseInternalFluid)InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties)).GetDensity(double.NaN, TemperatureForDensity, 1);
            }
        }
        /// <summary>
        /// TemperatureForDensity feeds GetMassFlowRate through MonophaseLiquidDensity, so changing
        /// it recomputes MassFlowRate, which changes the result for volume units.
        /// </summary>
        public double TemperatureForDensity { get => temperatureForDensity; set { SetField(ref temperatureForDensity, value); if(Fluid.IdFluidForCalculations != (int)InternalVectorCode.None) MassFlowRate = GetMassFlowRate(); } }
        /// <summary>
        /// HIn and HOutCurrent take enthalpy from the InternalFluids model. HInCurrent and
        /// HOutDesign instead multiply the liquid specific heat from Thermodynamics (evaluated in
        /// kelvin) by the temperature as stored. HOutDesign evaluates it at inlet pressure * 100
        /// minus MaxPressureDrop.
        /// </summary>
        public double HIn { get => InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties).GetEnthalpy(double.NaN, InletTemp, 1); }
        public double HInCurrent { get => Thermodynamics.GetFluidCpL(Fluid.Id, InletTemp + Constants.KELVIN, PressureAtFluidInlet * 100, GetMixtureFractionByMass(), GetMixturePercentageByVolume()) * InletTemp; }
        public double HOutDesign { get => Thermodynamics.GetFluidCpL(Fluid.Id, OutletTempDesign + Constants.KELVIN, PressureAtFluidInlet * 100 - MaxPressureDrop, GetMixtureFractionByMass(), GetMixturePercentageByVolume()) * OutletTempDesign; }
        public double HOutCurrent { get => InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties).GetEnthalpy(double.NaN, OutletTempCurrent, 1); }
        public GlycolPercType GlycolPercType { get => glycolPercType; set => SetField(ref glycolPercType, value); }
        public double IntVectMassFlowRateIncr { get => intVectMassFlowRateIncr; set => SetField(ref intVectMassFlowRateIncr, value); }
        public double MixtureConcentration { get => mixtureConcentration; set => SetField(ref mixtureConcentration, value); }
        /// <summary>
        /// Returns the stored value when it is already by volume. Otherwise it converts with
        /// Fluid.SpecificGravity; for example, 30 with gravity 1.2 gives 100 * 30 / (30 + 70 * 1.2)
        /// = 26.3. A value similar to zero returns 0.
        /// </summary>
        public double MixtureConcentrationByVol
        {
            get
            {
                if (GlycolPercType == GlycolPercType.ByVolume)
                    return mixtureConcentration;
                if (!AlvaNix.Utils.AreSimilar(mixtureConcentration, 0))
                    return 100 * mixtureConcentration / (mixtureConcentration + (100 - mixtureConcentration) * Fluid.SpecificGravity);
                else
                    return 0;
            }
        }
        /// <summary>
        /// Inverse of the by-volume conversion. For example, 30 with gravity 1.2 gives 100 * 30 *
        /// 1.2 / (100 + 30 * 0.2) = 33.96. Converting 26.3 back this way gives about 30, so the two
        /// getters agree.
        /// </summary>
        public double MixtureConcentrationByMass
        {
            get
            {
                if (GlycolPercType == GlycolPercType.ByMass)
                    return mixtureConcentration;
                if (!AlvaNix.Utils.AreSimilar(mixtureConcentration, 0))
                    return 100 * mixtureConcentration * Fluid.SpecificGravity / (100 + mixtureConcentration * (Fluid.SpecificGravity - 1));
                else
                    return 0;
            }
        }

        /// <summary>
        /// Ratio of the design enthalpy change to the current one. It is computed only when either
        /// input type is OutletTemp and is 1 otherwise. Example: HIn 100, HOutDesign 60 and
        /// HOutCurrent 80 give -40 / -20 = 2.
        /// </summary>
        public double Oversizing
        {
            get
            {
                if (SecondInputType == InputType.OutletTemp || FirstInputType == InputType.OutletTemp)
                {
                    return (HOutDesign - HIn) / (HOutCurrent - HIn);
                }
                return 1;
            }
        }
        public double CapacityCurrent
        {
            get
            {
                // Mass flow per hour times the enthalpy difference, divided by 1000 and by 3600,
                // which turns the hourly flow into a per-second figure.
                if (Fluid.IsMonoPhase)
                    return MassFlowRate * (HIn - HOutCurrent) / 1000 / 3600;
                else
                {
                    // An outlet quality below 0.01 selects the condensing saturation point;
                    // anything else selects the evaporating one. The pressure is scaled by 100000
                    // before the lookup.
                    var isLiquid = OutletVaporQuality < 0.01;
                    double temp;
                    double pressure;
                    if (isLiquid)
                    {
                        temp = CondensingTemperature;
                        pressure = CondensingPressure * 100000;
                    }
                    else
                    {
                        temp = EvaporatingTemperature;
                        pressure = EvaporatingPressure * 100000;
                    }
                    var biphaseFluid = (BiphaseInternalFluid)InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties);
                    var outStateLiq = biphaseFluid.GetStateFromPressTempQual(pressure, temp, 0);
                    var outStateVap = biphaseFluid.GetStateFromPressTempQual(pressure, temp, 1);
                    // Both enthalpies lie on the line from the saturated vapour value (weight 0)
                    // to the liquid value (weight 1). With vapour 400, liquid 200, inlet quality
                    // 0.2 and outlet quality 1, enthalpyOut is 360 and enthalpyIn is 200, so the
                    // result is MassFlowRate * (200 - 360) / 3600000.
                    var enthalpyOut = outStateVap.Enthalpy - (outStateVap.Enthalpy - outStateLiq.Enthalpy) * InletVaporQuality;
                    var enthalpyIn = outStateVap.Enthalpy - (outStateVap.Enthalpy - outStateLiq.Enthalpy) * OutletVaporQuality;
                    return MassFlowRate * (enthalpyIn - enthalpyOut) / 1000 / 3600;
                }
            }
        }
        /// <summary>
        /// Uses the monophase formula with HOutDesign whatever the fluid phase.
        /// </summary>
        public double CapacityDesign { get => MassFlowRate * (HIn - HOutDesign) / 1000 / 3600; }
        public InternalVector Fluid { get => fluid; set => SetField(ref fluid, value); }
        /// <summary>
        /// Freezing point from the by-mass concentration and the fluid id.
        /// </summary>
        public double FluidFreezingPoint => ThermoUtilities.GetFreezingPointWaterGlycol(MixtureConcentrationByMass, Fluid.Id);
        public double InletVaporQuality { get => inletVaporQuality; set => SetField(ref inletVaporQuality, value); }
        public double OutletVaporQuality { get => outletVaporQuality; set => SetField(ref outletVaporQuality, value); }
        public double DistributorsPressureDrop { get => distributorsPressureDrop; set => SetField(ref distributorsPressureDrop, value); }
        public double CapillarsPressureDrop { get => capillarsPressureDrop; set => SetField(ref capillarsPressureDrop, value); }
        public double CondensingPressure { get => condensingPressure; set => SetField(ref condensingPressure, value); }
        public double CondensingTemperature { get => condensingTemperature; set => SetField(ref condensingTemperature, value); }
        public double EvaporatingPressure { get => evaporatingPressure; set => SetField(ref evaporatingPressure, value); }
        public double EvaporatingTemperature { get => evaporatingTemperature; set => SetField(ref evaporatingTemperature, value); }
        public double TemperatureDrop { get => temperatureDrop; set => SetField(ref temperatureDrop, value); }
        public double Subcooling { get => subcooling; set => SetField(ref subcooling, value); }
        public double Superheating { get => superheating; set => SetField(ref superheating, value); }
        public double TubesVaporVelocity { get => tubesVaporVelocity; set => SetField(ref tubesVaporVelocity, value); }
        public double TubesLiquidVelocity { get => tubesLiquidVelocity; set => SetField(ref tubesLiquidVelocity, value); }
        public double HeaderVaporVelocity { get => headerVaporVelocity; set => SetField(ref headerVaporVelocity, value); }
        public int CirculationsCount { get => circulationsCount; set => SetField(ref circulationsCount, value); }
        public double TotalPipingPressureDrop { get => totalPipingPressureDrop; set => SetField(ref totalPipingPressureDrop, value); }
        public InternalFlowType AverageInternalFlowType { get => averageInternalFlowType; set => SetField(ref averageInternalFlowType, value); }
        public InternalFlowType InletInternalFlowType { get => inletInternalFlowType; set => SetField(ref inletInternalFlowType, value); }
        public InternalFlowType OutletInternalFlowType { get => outletInternalFlowType; set => SetField(ref outletInternalFlowType, value); }
        public double AverageReynoldsNumber { get => averageReynoldsNumber; set => SetField(ref averageReynoldsNumber, value); }
        public double InletReynoldsNumber { get => inletReynoldsNumber; set => SetField(ref inletReynoldsNumber, value); }
        public double OutletReynoldsNumber { get => outletReynoldsNumber; set => SetField(ref outletReynoldsNumber, value); }
        /// <summary>
        /// These three state objects are not persisted, not compared in Equals, and shared by
        /// reference with copies.
        /// </summary>
        public InternalFluidState FluidInlet { get; set; }
        public InternalFluidState FluidAverage { get; set; }
        public InternalFluidState FluidOutlet { get; set; }
        /// <summary>
        /// The exchanger type supplies the fluid and the maximum pressure drop, and the
        /// user-defined properties start blank with zero values. Every other field keeps its
        /// default value. Fields are assigned directly, so no notifications are raised and
        /// MassFlowRate is not derived.
        /// </summary>
        public TubesThermodynamicData(HeatExchangerType type)
        {
            fluid = type.DefaultIntFluid;
            maxPressureDrop = type.TubesMaxPdrop;
            userDefinedFluidProperties = new UserDefinedFluidProperties("", 0, 0, 0, 0, 0);
        }
        /// <summary>
        /// Fills fields straight from row columns, bypassing SetField. Nothing is notified, and the
        /// stored TubesMassFlowRate is kept rather than recomputed from the input flow rate.
        /// </summary>
        public TubesThermodynamicData(IDataProvider dataProvider, IDataReader reader)
        {
            // The project type only decides, at the end, whether outletTempCurrent is filled.
            var isRecoverySystem = Utils.ConvertTo<ProjectType>(reader["ProjectType"]) == ProjectType.Recovery;
            fluid = dataProvider.InternalFluids[Utils.ConvertTo<InternalVectorCode>(reader["IdInternalFluid"])];
            var tubesSubcooling = Utils.ConvertTo<double>(reader["TubesSubcooling"]);
            var tubesSuperheating = Utils.ConvertTo<double>(reader["TubesSuperheating"]);

            // These keys must match the JSON that ToKeyValuePairs stores in the same
            // UserDefinedFluidProperties column.
            var userDef = JObject.Parse(Utils.ConvertTo(reader["UserDefinedFluidProperties"], "{}"));
            string sign = Utils.ConvertTo(userDef["Sign"], "");
            double refTemp = Utils.ConvertTo(userDef["ReferenceTemperature"], 0.0);
            double density = Utils.ConvertTo(userDef["Density"], 0.0);
            double dynamicViscosity = Utils.ConvertTo(userDef["DynamicViscosity"], 0.0);
            double specificHeat = Utils.ConvertTo(userDef["SpecificHeat"], 0.0);
            double thermalConductivity = Utils.ConvertTo(userDef["ThermalConductivity"], 0.0);

            flowRateInputUoM = Utils.ConvertTo<TubesFlowRateUnit>(reader["TubesFlowRateUnit"]);
            firstInputType = Utils.ConvertTo<InputType>(reader["TubesFirstInputType"]);
            secondInputType = Utils.ConvertTo<InputType>(reader["TubesSecondInputType"]);
            glycolPercType = Utils.ConvertTo<GlycolPercType>(reader["TubesGlycolPercType"]);
            flowRateBasedOnVelocity = Utils.ConvertTo<bool>(reader["TubesFlowRateBasedOnVelocity"]);
            maxPressureDrop = Utils.ConvertTo<double>(reader["TubesMaxPressureDrop"]);
            inletTemp = Utils.ConvertTo<double>(reader["TubesInletTemp"]);
            outletTempDesign = Utils.ConvertTo<double>(reader["TubesOutletTemp"]);
            pressureAtFluidInlet = Utils.ConvertTo<double>(reader["TubesPressureAtFluidInlet"]);
            inputUnitFlowRate = Utils.ConvertTo<double>(reader["TubesInputUnitFlowRate"]);
            massFlowRate = Utils.ConvertTo<double>(reader["TubesMassFlowRate"]);
            firstInput = Utils.ConvertTo<double>(reader["TubesFirstInput"]);
            secondInput = Utils.ConvertTo<double>(reader["TubesSecondInput"]);
            fouling = Utils.ConvertTo<double>(reader["TubesFouling"]);
            capillarsPressureDrop = Utils.ConvertTo<double>(reader["TubesCapillarsPressureDrop"]);
            distributorsPressureDrop = Utils.ConvertTo<double>(reader["TubesDistributorsPressureDrop"]);
            temperatureForDensity = Utils.ConvertTo<double>(reader["TubesTemperatureForDensity"]);
            mixtureConcentration = Utils.ConvertTo<double>(reader["TubesMixtureConcentration"]);
            condensingTemperature = Utils.ConvertTo<double>(reader["TubesCondensingTemperature"]);
            evaporatingTemperature = Utils.ConvertTo<double>(reader["TubesEvaporatingTemperature"]);
            condensingPressure = Utils.ConvertTo<double>(reader["TubesCondensingPressure"]);
            evaporatingPressure = Utils.ConvertTo<double>(reader["TubesEvaporatingPressure"]);
            circulationsCount = Utils.ConvertTo<int>(reader["TubesCirculationsCount"]);
            // A NaN subcooling or superheating from the row is stored as 0.
            subcooling = Double.IsNaN(tubesSubcooling) ? 0 : tubesSubcooling;
            superheating = Double.IsNaN(tubesSuperheating) ? 0 : tubesSuperheating;

            pressureDrop = Utils.ConvertTo<double>(reader["OutputTubesPressureDrop"]);
            tubesVaporVelocity = Utils.ConvertTo<double>(reader["OutputTubesVaporVelocity"]);
            tubesLiquidVelocity = Utils.ConvertTo<double>(reader["OutputTubesLiquidVelocity"]);
            // temperatureDrop is read from OutputFreonPressureDropInC and written back to that
            // same column.
            temperatureDrop = Utils.ConvertTo<double>(reader["OutputFreonPressureDropInC"]);
            headerVaporVelocity = Utils.ConvertTo<double>(reader["OutputHeaderVaporVelocity"]);
            userDefinedFluidProperties = new UserDefinedFluidProperties(sign, refTemp, density, dynamicViscosity, specificHeat, thermalConductivity);
            // For non-recovery projects the current outlet equals the design outlet, while
            // recovery projects leave it at 0. ToKeyValuePairs writes the design value for
            // recovery and the current value otherwise, so the single TubesOutletTemp column
            // round-trips both ways.
            if (!isRecoverySystem)
            {
                outletTempCurrent = outletTempDesign;
            }

        }


        /// <summary>
        /// Value fields are copied. fluid and the three fluid states are shared references, and
        /// user-defined properties get a new copy. CirculationsCount alone goes through its
        /// property setter, so it passes through SetField.
        /// </summary>
        public TubesThermodynamicData(TubesThermodynamicData other)
        {
            fluid = other.fluid;
            inletTemp = other.inletTemp;
            outletTempDesign = other.outletTempDesign;
            outletTempCurrent = other.outletTempCurrent;
            pressureAtFluidInlet = other.pressureAtFluidInlet;
            maxPressureDrop = other.maxPressureDrop;
            pressureDrop = other.pressureDrop;
            massFlowRate = other.massFlowRate;
            flowRateBasedOnVelocity = other.flowRateBasedOnVelocity;
            mixtureConcentration = other.mixtureConcentration;
            firstInputType = other.firstInputType;
            secondInputType = other.secondInputType;
            firstInput = other.firstInput;
            secondInput = other.secondInput;
            fouling = other.fouling;
            intVectMassFlowRateIncr = other.intVectMassFlowRateIncr;
            glycolPercType = other.glycolPercType;
            flowRateInputUoM = other.flowRateInputUoM;
            inputUnitFlowRate = other.inputUnitFlowRate;
            temperatureForDensity = other.temperatureForDensity;
            outletVaporQuality = other.outletVaporQuality;
            dllOutputVelocity = other.dllOutputVelocity;
            inletVaporQuality = other.inletVaporQuality;
            outletVaporQuality = other.outletVaporQuality;
            capillarsPressureDrop = other.capillarsPressureDrop;
            distributorsPressureDrop = other.distributorsPressureDrop;
            totalPipingPressureDrop = other.totalPipingPressureDrop;
            condensingPressure = other.condensingPressure;
            evaporatingPressure = other.evaporatingPressure;
            condensingTemperature = other.condensingTemperature;
            evaporatingTemperature = other.evaporatingTemperature;
            subcooling = other.subcooling;
            superheating = other.superheating;
            tubesVaporVelocity = other.tubesVaporVelocity;
            tubesLiquidVelocity = other.tubesLiquidVelocity;
            temperatureDrop = other.temperatureDrop;
            headerVaporVelocity = other.headerVaporVelocity;
            averageInternalFlowType = other.averageInternalFlowType;
            inletInternalFlowType = other.inletInternalFlowType;
            outletInternalFlowType = other.outletInternalFlowType;
            averageReynoldsNumber = other.averageReynoldsNumber;
            inletReynoldsNumber = other.inletReynoldsNumber;
            outletReynoldsNumber = other.outletReynoldsNumber;
            FluidInlet = other.FluidInlet;
            FluidAverage = other.FluidAverage;
            FluidOutlet = other.FluidOutlet;
            CirculationsCount = other.CirculationsCount;
            userDefinedFluidProperties = new UserDefinedFluidProperties(other.userDefinedFluidProperties);
        }
        /// <summary>
        /// Returns an empty string without a fluid and the enum name for built-in fluids. Only
        /// user-defined fluids include their property text.
        /// </summary>
        public override string ToString()
        {
            if (fluid == null)
                return "";
            if (fluid.Id != InternalVectorCode.UserDefined)
                return fluid.Id.ToString();
            return $"{InternalVectorCode.UserDefined} ({userDefinedFluidProperties})";
        }
        /// <summary>
        /// Returns true for the same reference. Otherwise it compares the discrete settings as one
        /// tuple, every double with Utils.AreSimilar, and the user-defined properties through their
        /// own Equals. The fluid states are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TubesThermodynamicData other)
            {
                if (!ReferenceEquals(this, other))
                    return (fluid, flowRateBasedOnVelocity, firstInputType, secondInputType, glycolPercType, flowRateInputUoM, averageInternalFlowType, inletInternalFlowType, outletInternalFlowType, CirculationsCount).Equals((other.fluid, other.flowRateBasedOnVelocity, other.firstInputType, other.secondInputType, other.glycolPercType, other.flowRateInputUoM, other.averageInternalFlowType, other.inletInternalFlowType, other.outletInternalFlowType, other.CirculationsCount))
                        && Utils.AreSimilar(inletTemp, other.inletTemp) && Utils.AreSimilar(outletTempDesign, other.outletTempDesign) && Utils.AreSimilar(outletTempCurrent, other.outletTempCurrent)
                        && Utils.AreSimilar(pressureAtFluidInlet, other.pressureAtFluidInlet) && Utils.AreSimilar(maxPressureDrop, other.maxPressureDrop) && Utils.AreSimilar(pressureDrop, other.pressureDrop)
                        && Utils.AreSimilar(inputUnitFlowRate, other.inputUnitFlowRate)
                        && Utils.AreSimilar(massFlowRate, other.massFlowRate) && Utils.AreSimilar(firstInput, other.firstInput)
                        && Utils.AreSimilar(secondInput, other.secondInput) && Utils.AreSimilar(fouling, other.fouling)
                        && Utils.AreSimilar(temperatureForDensity, other.temperatureForDensity)
                        && Utils.AreSimilar(intVectMassFlowRateIncr, other.intVectMassFlowRateIncr)
                        && Utils.AreSimilar(mixtureConcentration, other.mixtureConcentration) && Utils.AreSimilar(inletVaporQuality, other.inletVaporQuality) && Utils.AreSimilar(outletVaporQuality, other.outletVaporQuality) && Utils.AreSimilar(dllOutputVelocity, other.dllOutputVelocity) && Utils.AreSimilar(capillarsPressureDrop, other.capillarsPressureDrop) && Utils.AreSimilar(distributorsPressureDrop, other.distributorsPressureDrop) && Utils.AreSimilar(totalPipingPressureDrop, other.totalPipingPressureDrop) && Utils.AreSimilar(condensingPressure, other.condensingPressure) && Utils.AreSimilar(evaporatingPressure, other.evaporatingPressure) && Utils.AreSimilar(condensingTemperature, other.condensingTemperature) && Utils.AreSimilar(evaporatingTemperature, other.evaporatingTemperature) && Utils.AreSimilar(subcooling, other.subcooling) && Utils.AreSimilar(superheating, other.superheating)
                        && Utils.AreSimilar(tubesVaporVelocity, other.tubesVaporVelocity) && Utils.AreSimilar(tubesLiquidVelocity, other.tubesLiquidVelocity) && Utils.AreSimilar(temperatureDrop, other.temperatureDrop) && Utils.AreSimilar(headerVaporVelocity, other.headerVaporVelocity) && Utils.AreSimilar(averageReynoldsNumber, other.averageReynoldsNumber) && Utils.AreSimilar(inletReynoldsNumber, other.inletReynoldsNumber) && Utils.AreSimilar(outletReynoldsNumber, other.outletReynoldsNumber) && userDefinedFluidProperties.Equals(other.userDefinedFluidProperties);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A constant keeps equal objects on equal hashes even though Equals matches doubles by
        /// similarity rather than exactly.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
        /// <summary>
        /// Yields column type, name and value for saving. Names match those read by the row
        /// constructor, and enums are written as int. isRecoverySystem chooses which outlet
        /// temperature fills TubesOutletTemp.
        /// </summary>
        public IEnumerable<(Type, string, object)> ToKeyValuePairs(bool isRecoverySystem)
        {
            yield return (typeof(int), "IdInternalFluid", (int)Fluid.Id);
            yield return (typeof(double), "TubesInletTemp", InletTemp);
            yield return (typeof(double), "TubesOutletTemp", isRecoverySystem ? OutletTempDesign : OutletTempCurrent);
            yield return (typeof(double), "TubesPressureAtFluidInlet", PressureAtFluidInlet);
            yield return (typeof(double), "TubesMaxPressureDrop", MaxPressureDrop);
            yield return (typeof(double), "TubesInputUnitFlowRate", InputUnitFlowRate);
            yield return (typeof(double), "TubesMassFlowRate", MassFlowRate);
            yield return (typeof(double), "TubesFirstInput", FirstInput);
            yield return (typeof(double), "TubesSecondInput", SecondInput);
            yield return (typeof(double), "TubesFouling", Fouling);
            yield return (typeof(double), "TubesTemperatureForDensity", TemperatureForDensity);
            yield return (typeof(double), "TubesMixtureConcentration", MixtureConcentration);
            yield return (typeof(bool), "TubesFlowRateBasedOnVelocity", FlowRateBasedOnVelocity);
            yield return (typeof(int), "TubesFlowRateUnit", (int)FlowRateInputUoM);
            yield return (typeof(int), "TubesFirstInputType", (int)FirstInputType);
            yield return (typeof(int), "TubesSecondInputType", (int)SecondInputType);
            yield return (typeof(int), "TubesGlycolPercType", (int)GlycolPercType);
            yield return (typeof(double), "TubesCapillarsPressureDrop", CapillarsPressureDrop);
            yield return (typeof(double), "TubesDistributorsPressureDrop", DistributorsPressureDrop);
            yield return (typeof(double), "TubesCondensingTemperature", CondensingTemperature);
            yield return (typeof(double), "TubesEvaporatingTemperature", EvaporatingTemperature);
            yield return (typeof(double), "TubesCondensingPressure", CondensingPressure);
            yield return (typeof(double), "TubesEvaporatingPressure", EvaporatingPressure);
            yield return (typeof(int), "TubesCirculationsCount", CirculationsCount);
            yield return (typeof(double), "TubesSubcooling", Subcooling);
            yield return (typeof(double), "TubesSuperheating", Superheating);

            yield return (typeof(double), "OutputTubesPressureDrop", PressureDrop);
            yield return (typeof(double), "OutputTubesVaporVelocity", TubesVaporVelocity);
            yield return (typeof(double), "OutputTubesLiquidVelocity", TubesLiquidVelocity);
            yield return (typeof(double), "OutputFreonPressureDropInC", TemperatureDrop);
            yield return (typeof(double), "OutputHeaderVaporVelocity", HeaderVaporVelocity);
            yield return (typeof(string), "UserDefinedFluidProperties", UserDefinedFluidProperties.ToJsonString());
        }

        /// <summary>
        /// Gives Thermodynamics the mass fraction for fluids mixed by mass (a concentration of 30
        /// gives 0.3) and 0 for any other mixing type.
        /// </summary>
        public double GetMixtureFractionByMass()
        {
            if (Fluid.MixingType != MixingType.ByMass)
                return 0;
            return this.MixtureConcentrationByMass / 100;
        }

        /// <summary>
        /// Gives the percentage itself, not a fraction, for fluids mixed by volume, and NaN
        /// otherwise. Together with the mass fraction this hands Thermodynamics one mixture
        /// description.
        /// </summary>
        public double GetMixturePercentageByVolume()
        {
            if (Fluid.MixingType != MixingType.ByVolume)
                return Double.NaN;
            return this.MixtureConcentrationByVol;
        }

        /// <summary>
        /// Mean velocity per circuit, with the flow split evenly over circs tubes of inner diameter
        /// diamInMm. Example: 3600 kg/h, density 1000, 10 circuits and 20 mm give an area of π *
        /// 0.01² = 3.14e-4 and a velocity of 3600 / 3600 / 1000 / 10 / 3.14e-4 ≈ 0.32. Unlike
        /// MonophaseLiquidDensity, any exception triggers the Thermodynamics fallback, and the
        /// density uses the temperature argument rather than TemperatureForDensity.
        /// </summary>
        public double GetTubesActualVelocity(int circs, double diamInMm, double massFlowRate, double temperature)
        {
            double T = Constants.KELVIN + temperature;
            double dens = 0;
            try
            {
                dens = InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties).GetDensity(double.NaN, temperature, 0);
            }
            catch
            {
                dens = Thermodynamics.GetFluidRhoL(Fluid.Id, T, PressureAtFluidInlet * 100, GetMixtureFractionByMass(), GetMixturePercentageByVolume());
            }
            double areaTotCircInlet = PI * (diamInMm / 1000D / 2d) * (diamInMm / 1000D / 2d);
            return massFlowRate / 3600D / dens / circs / areaTotCircInlet;
        }

        /// <summary>
        /// Monophase coils return the liquid density at TemperatureForDensity. Other types need a
        /// biphase fluid for the cast and take saturated density at quality 1 or 0. The pressure is
        /// the evaporating one when the type has distributors (checked first) or the condensing one
        /// for condensing coils, scaled by 100000. Any other type returns 0.
        /// </summary>
        public double GetFluidDensity(HeatExchangerType heType, bool isVaporPhase)
        {
            if (heType.IsMonoPhaseCoil)
                return MonophaseLiquidDensity;
            var biphaseFluid = (BiphaseInternalFluid)InternalFluids.Get(Fluid.Id, MixtureConcentrationByMass, UserDefinedFluidProperties);
            InternalFluidState inFluid = null;
            if (heType.HasDistributors)
            {
                if (isVaporPhase)
                    inFluid = biphaseFluid.GetStateFromPressQuality(EvaporatingPressure * 100000, 1);
                else
                    inFluid = biphaseFluid.GetStateFromPressQuality(EvaporatingPressure * 100000, 0);
            }
            else if (heType.IsCondensingCoil)
            {
                if (isVaporPhase)
                    inFluid = biphaseFluid.GetStateFromPressQuality(CondensingPressure * 100000, 1);
                else
                    inFluid = biphaseFluid.GetStateFromPressQuality(CondensingPressure * 100000, 0);
            }
            else
                return 0;
            return inFluid.Density;
        }
    }
}
