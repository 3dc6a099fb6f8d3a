using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using ELTERIA.Interop;
using QuareTro;
using Xunit;

// The engines keep their state in static fields (ELTERIAZenvono's Common), so coils are rated one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuareTro.Tests
{
    /// <summary>
    /// Rates coils from the shipped data as Managed.ComputeThermodynamics does: the optimizer builds
    /// the heat exchanger and runs its thermal solver; then it is validated and priced.
    /// </summary>
    public class RatingTests
    {
        static RatingTests()
        {
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
        }

        private static readonly Lazy<IDataProvider> Provider = new Lazy<IDataProvider>(() =>
            new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData());

        private static HeatExchangerInputs Coil(HeatExchangerCode type, InternalVectorCode fluid, double airInletTemp) => new HeatExchangerInputs
        {
            HeatExchangerType = type, GeometryType = GeometryType.P40, InternalFluidCode = fluid, ExternalFluidCode = ExternalVectorCode.Air,
            WorkingPositionType = WorkingPositionType.Vertical_Lyinglength, HeadersOrientation = WpHeadersOrientation.Horizontal,
            DimensioningType = DimensioningType.FinnedLengthHeight, RowsCount = 4, CircuitsCount = 8, FinnedLength = 1000, FinnedHeight = 500,
            TubesMaterialType = MaterialType.Copper, TubesThickness = 0.35, FinsMaterialType = MaterialType.Aluminum, FinsShape = FinsShapes.WAVE,
            FinsThickness = 0.12, FinsPitch = 2.5, FrameMaterialType = MaterialType.GalvanizedSteel, HeadersMaterialType = MaterialType.Copper,
            ConnectionEndMaterialType = MaterialType.UNDEFINED, DripTrayMaterialType = MaterialType.UNDEFINED, CoverBoxMaterialType = MaterialType.UNDEFINED,
            HorizontalTraySupportsMaterialType = MaterialType.UNDEFINED, VerticalSupportsMaterialType = MaterialType.UNDEFINED,
            DropEliminatorBladesMaterialType = MaterialType.UNDEFINED, DropEliminatorFrameMaterialType = MaterialType.UNDEFINED,
            InletsCount = 1, OutletsCount = 1, InletsOD = 35, OutletsOD = 35,
            FinsCalcGoal = HeCalculationGoal.Rating, FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour, FinsDryAirFlowRate = 3000,
            FinsInletTemp = airInletTemp, FinsInletHumidity = 50, FinsInletHumidityType = HumidityInputType.RelHumidity,
            FinsWorkPressure = 101.325, FinsWorkPressureUnit = AirPressureUnit.kPa, TubesMaxPressureDrop = 100,
        };

        private static HeatExchanger RateAndPrice(HeatExchangerInputs inputs)
        {
            var project = new ProjectData("T", new UserData("a", "b", "c", "QuareTro", new Version(1, 0)), Provider.Value, CustomerData.DUMMY, "T", null, 1, 0);
            HeatExchanger he = OptimizerFactory.Create(project, inputs, OptimizationType.OptimizeNone).Optimize(true);
            he.OrderLineId = 1;
            var outcomes = new List<ValidationOutcome>();
            Assert.True(he.Validate(outcomes), string.Join(", ", outcomes));
            he.ComputeCost();
            // Priced from the bill of materials, not the 0.1 placeholder of an unpriced coil.
            Assert.True(he.TotalCost > 1m);
            return he;
        }

        [Fact]
        public void WaterCoilIsRatedWithItsEnergyBalance()
        {
            var inputs = Coil(HeatExchangerCode.AIR_HTD_COIL, InternalVectorCode.Water, 5);
            inputs.TubesFirstInputType = InputType.InletTemp; inputs.TubesInletTemp = 70;
            inputs.TubesSecondInputType = InputType.FlowRate; inputs.TubesFlowRate = 2000; inputs.TubesFlowRateUnit = TubesFlowRateUnit.KgPerHour;

            var he = RateAndPrice(inputs);
            var air = he.ThermodynamicData.FinsSide;
            var water = he.ThermodynamicData.TubesSide;

            // The given inlet and flow are kept; the water gives up what the air takes (kW).
            Assert.Equal(70, water.InletTemp, 6);
            double waterDuty = 2000 / 3600.0 * 4.19 * (water.InletTemp - water.OutletTempCurrent);
            double airDuty = air.DryAirFlowRate / 3600.0 * 1.01 * (air.OutletTempCurrent - air.InletTemp);
            Assert.InRange(air.CapacityCurrent, 20, 70);
            Assert.Equal(1, waterDuty / air.CapacityCurrent, 2);
            Assert.Equal(1, airDuty / air.CapacityCurrent, 1);
        }

        [Theory]
        [InlineData(InternalVectorCode.R410A)]
        [InlineData(InternalVectorCode.R134A)]
        public void DxCoilIsRatedWithItsEnergyBalance(InternalVectorCode fluid)
        {
            var inputs = Coil(HeatExchangerCode.DX_CLG_COIL_A, fluid, 27);
            // 1000 x 600 mm, air at standard conditions: R134a's second trial flow leaves the 12-volume
            // counter-flow core unconverged, and the search retries it with 24 volumes.
            inputs.FinnedHeight = 600; inputs.FinsVolumTempCondition = VolumTemperatureCondition.Standard;
            inputs.TubesFirstInputType = InputType.EvapCondTemp; inputs.TubesEvaporatingTemperature = 5; inputs.TubesCondensingTemperature = 40;
            inputs.TubesSuperheating = 5; inputs.TubesSubcooling = 3;
            inputs.InletsCount = 0; inputs.GasCircuitsCount = 1; inputs.CapillarsOD = 6.35;

            var he = RateAndPrice(inputs);
            var air = he.ThermodynamicData.FinsSide;
            var refrigerant = he.ThermodynamicData.TubesSide;

            // The refrigerant mass flow is found for the superheat asked; the air is cooled and
            // dried, and the refrigerant takes what the air gives up.
            Assert.InRange(refrigerant.OutletTempCurrent - refrigerant.EvaporatingTemperature, 4.8, 5.2);
            Assert.True(air.OutletTempCurrent < air.InletTemp && air.XOutCurrent < air.XIn);
            Assert.InRange(air.CapacityCurrent, 10, 50);
            Assert.InRange(-refrigerant.CapacityCurrent / air.CapacityCurrent, 0.95, 1.05);
        }

        [Fact]
        public void CondenserIsRatedWithItsEnergyBalance()
        {
            var inputs = Coil(HeatExchangerCode.Cond, InternalVectorCode.R410A, 30);
            inputs.TubesFirstInputType = InputType.EvapCondTemp; inputs.TubesCondensingTemperature = 48;
            inputs.TubesSuperheating = 22; inputs.TubesSubcooling = 3;

            var he = RateAndPrice(inputs);
            var air = he.ThermodynamicData.FinsSide;
            var refrigerant = he.ThermodynamicData.TubesSide;

            // Fed at 70 C, the refrigerant mass flow is found for the subcooling asked; the
            // refrigerant gives up (kW) what the air takes.
            var fluid = (Renneren.BiphaseInternalFluid)Renneren.InternalFluids.Get(InternalVectorCode.R410A);
            double p = refrigerant.CondensingPressure * 1e5;
            Assert.Equal(70, refrigerant.InletTemp, 1);
            Assert.InRange(48 - refrigerant.OutletTempCurrent, 2.8, 3.2);
            double refrigerantDuty = refrigerant.MassFlowRate / 3600 * (fluid.GetEnthalpy(p, refrigerant.InletTemp, 1) - fluid.GetEnthalpy(p, refrigerant.OutletTempCurrent, 0)) / 1000;
            Assert.True(air.OutletTempCurrent > air.InletTemp);
            Assert.InRange(air.CapacityCurrent, 5, 50);
            Assert.InRange(refrigerantDuty / air.CapacityCurrent, 0.97, 1.03);
        }

        [Fact]
        public void CondenserIsSizedForTheAskedAirOutletTemperature()
        {
            var inputs = Coil(HeatExchangerCode.Cond, InternalVectorCode.R410A, 25);
            inputs.FinsCalcGoal = HeCalculationGoal.Temperature; inputs.FinsOutletTemp = 35;
            inputs.TubesFirstInputType = InputType.EvapCondTemp; inputs.TubesCondensingTemperature = 45;
            inputs.TubesSuperheating = 20; inputs.TubesSubcooling = 3;

            var he = RateAndPrice(inputs);
            var air = he.ThermodynamicData.FinsSide;

            // Started from one row, the coil grows until it meets the asked 10 K rise (kW).
            Assert.InRange(air.OutletTempCurrent, 34.7, 35.3);
            Assert.InRange(he.RowsCount, 2, 4);
            Assert.Equal(1, air.DryAirFlowRate / 3600 * 1.01 * (air.OutletTempCurrent - air.InletTemp) / air.CapacityCurrent, 1);
        }

        [Fact]
        public void RecoverySystemIsRatedWithAClosedWaterLoop()
        {
            var provider = Provider.Value;
            var project = new ProjectData("T", new UserData("a", "b", "c", "QuareTro", new Version(1, 0)), provider, CustomerData.DUMMY, "T", null, 1, 0);
            var rs = new RecoverySystem(project, provider, minEfficiency: 0.0) { CalcGoal = RsCalculationGoal.Rating, EfficiencyType = EfficiencyType.Sensibile };
            HeatExchanger supply = rs.Supplies.First().Key, exhaust = rs.Exhausts.First().Key;
            project.AddRecoverySystem(rs);
            // As Managed.ComputeRecoverySystems: the coils go in parallel to the system's first ones,
            // which are then removed.
            HeatExchanger Add(double airInletTemp, OperationalPurpose purpose, HeatExchanger sibling)
            {
                var inputs = Coil(HeatExchangerCode.ACQUA, InternalVectorCode.EthilGlycol, airInletTemp);
                inputs.GeometryType = GeometryType.R27; inputs.FinsShape = FinsShapes.Parallel; inputs.TubesMixtureConcentration = 25;
                inputs.TubesFirstInputType = InputType.InletTemp; inputs.TubesInletTemp = 10;
                inputs.TubesSecondInputType = InputType.FlowRate; inputs.TubesFlowRate = 2000; inputs.TubesFlowRateUnit = TubesFlowRateUnit.KgPerHour;
                var he = new HeatExchanger(project, provider, inputs, ProjectType.Recovery) { Purpose = purpose };
                rs.AddParallelHeatExchanger(he, sibling);
                rs.Graph[he].GroupRowsCount = he.RowsCount;
                rs.Graph[he].SectionsCount = 1;
                return he;
            }
            HeatExchanger heating = Add(-5, OperationalPurpose.Heating, supply), regeneration = Add(22, OperationalPurpose.Regeneration, exhaust);
            rs.RemoveParallelHeatExchanger(supply);
            rs.RemoveParallelHeatExchanger(exhaust);
            Assert.True(rs.Validate(new List<ValidationOutcome>()));

            rs.SolveThermodynamics(false, System.Threading.CancellationToken.None);
            rs.ComputeCost();

            var supplyAir = heating.ThermodynamicData.FinsSide; var exhaustAir = regeneration.ThermodynamicData.FinsSide;
            // The glycol leaving the exhaust coil feeds the supply coil, and what the exhaust air
            // gives up heats the supply air.
            Assert.Equal(heating.ThermodynamicData.TubesSide.InletTemp, regeneration.ThermodynamicData.TubesSide.OutletTempCurrent, 1);
            Assert.True(supplyAir.OutletTempCurrent > supplyAir.InletTemp && exhaustAir.OutletTempCurrent < exhaustAir.InletTemp);
            Assert.InRange(-exhaustAir.CapacityCurrent / supplyAir.CapacityCurrent, 0.98, 1.02);
            Assert.InRange(rs.Efficiency, 10, 90);
            Assert.True(rs.TotalCost > 1m);
        }
    }
}
