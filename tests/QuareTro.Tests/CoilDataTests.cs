using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using ELTERIA.Interop;
using QuareTro;
using Xunit;

namespace QuareTro.Tests
{
    /// <summary>
    /// Builds coils from the shipped data, without solving them, and checks values the coil data
    /// works out from plain inputs.
    /// </summary>
    public class CoilDataTests
    {
        static CoilDataTests()
        {
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
        }

        private static readonly Lazy<IDataProvider> Provider = new Lazy<IDataProvider>(() =>
            new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData());

        private static HeatExchanger Build(Action<HeatExchangerInputs> setUp)
        {
            var inputs = new HeatExchangerInputs
            {
                HeatExchangerType = HeatExchangerCode.DX_CLG_COIL_A, GeometryType = GeometryType.P40, InternalFluidCode = InternalVectorCode.R410A, ExternalFluidCode = ExternalVectorCode.Air,
                WorkingPositionType = WorkingPositionType.Vertical_Lyinglength, HeadersOrientation = WpHeadersOrientation.Horizontal,
                DimensioningType = DimensioningType.FinnedLengthHeight, RowsCount = 4, CircuitsCount = 8, FinnedLength = 1000, FinnedHeight = 600,
                TubesMaterialType = MaterialType.Copper, TubesThickness = 0.35, FinsMaterialType = MaterialType.Aluminum, FinsShape = FinsShapes.WAVE,
                FinsThickness = 0.12, FinsPitch = 2.5, FrameMaterialType = MaterialType.GalvanizedSteel, HeadersMaterialType = MaterialType.Copper,
                ConnectionEndMaterialType = MaterialType.UNDEFINED, DripTrayMaterialType = MaterialType.UNDEFINED, CoverBoxMaterialType = MaterialType.UNDEFINED,
                HorizontalTraySupportsMaterialType = MaterialType.UNDEFINED, VerticalSupportsMaterialType = MaterialType.UNDEFINED,
                DropEliminatorBladesMaterialType = MaterialType.UNDEFINED, DropEliminatorFrameMaterialType = MaterialType.UNDEFINED,
                InletsCount = 0, OutletsCount = 1, OutletsOD = 35, GasCircuitsCount = 1, CapillarsOD = 6.35,
                FinsCalcGoal = HeCalculationGoal.Rating, FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour, FinsDryAirFlowRate = 3000,
                FinsInletTemp = 27, FinsInletHumidity = 50, FinsInletHumidityType = HumidityInputType.RelHumidity,
                FinsWorkPressure = 101.325, FinsWorkPressureUnit = AirPressureUnit.kPa, TubesMaxPressureDrop = 100,
                TubesFirstInputType = InputType.EvapCondTemp, TubesEvaporatingTemperature = 5, TubesCondensingTemperature = 40,
                TubesSuperheating = 5, TubesSubcooling = 3,
            };
            setUp(inputs);
            var project = new ProjectData("T", new UserData("a", "b", "c", "QuareTro", new Version(1, 0)), Provider.Value, CustomerData.DUMMY, "T", null, 1, 0);
            return new HeatExchanger(project, Provider.Value, inputs, ProjectType.ThermCalc);
        }

        [Fact]
        public void AirPressureInMillimetresOfWaterIsTakenInKiloPascals()
        {
            // 10332 mmH2O is one standard atmosphere.
            var he = Build(v => { v.FinsWorkPressure = 10332; v.FinsWorkPressureUnit = AirPressureUnit.mmH2O; });

            Assert.InRange(he.ThermodynamicData.FinsSide.WorkPressure, 101.0, 101.6);
        }

        [Fact]
        public void DistributorIsPricedWithItsWaste()
        {
            var he = Build(v => { });
            var circuit = he.GasCircuitsData.First();
            var distributor = circuit.Distributor1.Item;

            Assert.Equal(1, circuit.DistributorsCount);
            Assert.True(distributor.Waste < 1);
            // The waste is charged on top of the price, so the distributor costs more than its price.
            Assert.Equal(distributor.Cost!.Value * (1m + (decimal)distributor.Waste), circuit.GetDistributorsCost());
        }

        [Fact]
        public void RegeneratedTubeGridIsTheListTheCircuitGeneratorsRead()
        {
            var he = Build(v => { });
            var settings = CircuitSolversFactory.Create(he).HePrimarySettings;

            // Rebuilt with every tube closed: the list the generators search must hold the new tubes.
            Assert.True(settings.GenerateGeometry(he.Geometry, true, true));
            Assert.All(settings.TubesList, tube => Assert.True(tube.Closed));
        }

        [Fact]
        public void Type3DripTrayGrowsWithTheOverallLength()
        {
            var frame = Build(v => { }).FrameData;
            frame.DripTrayType = DripTrayType.Type3;
            frame.DripTray = frame.Plates;

            // The folded blank runs along the overall length: 100 mm more adds a 100 mm strip of it.
            Assert.Equal(frame.GetDripTrayPartWeight(new Dimension(100, 300 - 60 + 114)),
                frame.GetDripTrayWeight(1200, 300, 1000, 600) - frame.GetDripTrayWeight(1100, 300, 1000, 600), 9);
        }

        [Fact]
        public void SignThicknessesAndDepthAreReadWithADotUnderACommaCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
            try
            {
                var inputs = SignImporterFunctions.ImportHeatExchangersFromCalc98String("CU AL FEZN P27AR 4R 20T 1000L 2,5PA 8C 35MM;AHU;0.35;0.12;1.5;120.5").Single();

                Assert.Equal(new[] { 0.35, 0.12, 1.5, 120.5 }, new[] { inputs.TubesThickness, inputs.FinsThickness, inputs.FrameThickness, inputs.FrameDepth });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EmptyPackageIsNotComputed()
        {
            var package = new Package(Provider.Value.PackingTypes.Values.First());
            var outcomes = new List<ValidationOutcome>();

            Assert.False(package.Compute(outcomes));
            Assert.Contains(outcomes, v => v.Outcome == ValidationOutcomeCode.Error);
        }
    }
}
