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
    /// Prices a rated water coil as Managed.ComputeCost does and reads the office hours of its bill
    /// of materials.
    /// </summary>
    public class OfficeTimeTests
    {
        static OfficeTimeTests()
        {
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
        }

        private static readonly Lazy<IDataProvider> Provider = new Lazy<IDataProvider>(() =>
            new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData());

        private static double TechnicalOfficeTime(bool constructionAsPerSample)
        {
            var inputs = new HeatExchangerInputs
            {
                HeatExchangerType = HeatExchangerCode.AIR_HTD_COIL, GeometryType = GeometryType.P40, InternalFluidCode = InternalVectorCode.Water, ExternalFluidCode = ExternalVectorCode.Air,
                WorkingPositionType = WorkingPositionType.Vertical_Lyinglength, HeadersOrientation = WpHeadersOrientation.Horizontal,
                DimensioningType = DimensioningType.FinnedLengthHeight, RowsCount = 4, CircuitsCount = 8, FinnedLength = 1000, FinnedHeight = 500,
                TubesMaterialType = MaterialType.Copper, TubesThickness = 0.35, FinsMaterialType = MaterialType.Aluminum, FinsShape = FinsShapes.WAVE,
                FinsThickness = 0.12, FinsPitch = 2.5, FrameMaterialType = MaterialType.GalvanizedSteel, HeadersMaterialType = MaterialType.Copper,
                ConnectionEndMaterialType = MaterialType.UNDEFINED, DripTrayMaterialType = MaterialType.UNDEFINED, CoverBoxMaterialType = MaterialType.UNDEFINED,
                HorizontalTraySupportsMaterialType = MaterialType.UNDEFINED, VerticalSupportsMaterialType = MaterialType.UNDEFINED,
                DropEliminatorBladesMaterialType = MaterialType.UNDEFINED, DropEliminatorFrameMaterialType = MaterialType.UNDEFINED,
                InletsCount = 1, OutletsCount = 1, InletsOD = 35, OutletsOD = 35,
                FinsCalcGoal = HeCalculationGoal.Rating, FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour, FinsDryAirFlowRate = 3000,
                FinsInletTemp = 5, FinsInletHumidity = 50, FinsInletHumidityType = HumidityInputType.RelHumidity,
                FinsWorkPressure = 101.325, FinsWorkPressureUnit = AirPressureUnit.kPa, TubesMaxPressureDrop = 100,
                TubesFirstInputType = InputType.InletTemp, TubesInletTemp = 70,
                TubesSecondInputType = InputType.FlowRate, TubesFlowRate = 2000, TubesFlowRateUnit = TubesFlowRateUnit.KgPerHour,
                BatchCount = 4, IsConstructionAsPerSample = constructionAsPerSample,
            };
            var project = new ProjectData("T", new UserData("a", "b", "c", "QuareTro", new Version(1, 0)), Provider.Value, CustomerData.DUMMY, "T", null, 1, 0);
            HeatExchanger he = OptimizerFactory.Create(project, inputs, OptimizationType.OptimizeNone).Optimize(true);
            he.OrderLineId = 1;
            Assert.True(he.Validate(new List<ValidationOutcome>()));
            he.ComputeCost();
            return he.BillOfMaterialsData.Manufacturing.Single(v => v.Phase == ManufacturingPhaseType.TechnicalOfficeHours).LaborTime;
        }

        [Fact]
        public void SampleConstructionTimeIsSpreadOverTheBatch()
        {
            // The 3 hours of a construction as per sample are shared by the 4 pieces of the batch (s).
            Assert.Equal(3 * 60 * 60 / 4.0, TechnicalOfficeTime(true) - TechnicalOfficeTime(false), 6);
        }
    }
}
