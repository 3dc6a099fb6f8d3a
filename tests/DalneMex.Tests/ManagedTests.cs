using System.Linq;
using AlvaNix;
using ELTERIA.Interop;
using QuareTro;
using Xunit;

namespace DalneMex.Tests
{
    /// <summary>
    /// The Managed calls DalneMex doesn't make, after an INIT through the front door (one class
    /// with CommandTests, so the two never run side by side).
    /// </summary>
    public partial class CommandTests
    {
        private static HeatExchangerInputs RatedWaterCoil(double waterInletTemp) => new HeatExchangerInputs
        {
            HeatExchangerType = HeatExchangerCode.AIR_HTD_COIL,
            GeometryType = GeometryType.P40,
            InternalFluidCode = InternalVectorCode.Water,
            ExternalFluidCode = ExternalVectorCode.Air,
            MinOperatingTemperature = -10,
            MaxOperatingTemperature = 110,
            MaxOperatingPressure = 10,
            WorkingPositionType = WorkingPositionType.Ver,
            HeadersOrientation = WpHeadersOrientation.RightStraight,
            RowsCount = 4,
            CircuitsCount = 8,
            FinnedLength = 1000,
            FinnedHeight = 500,
            TubesMaterialType = MaterialType.Copper,
            TubesThickness = 0.35,
            FinsMaterialType = MaterialType.Aluminum,
            FinsShape = FinsShapes.WAVE,
            FinsThickness = 0.12,
            FinsPitch = 2.5,
            FrameMaterialType = MaterialType.GalvanizedSteel,
            HeadersMaterialType = MaterialType.Copper,
            InletsCount = 1,
            OutletsCount = 1,
            InletsOD = 35,
            OutletsOD = 35,
            CounterFlangeType = ConnectionEndType.NO_COUNTERFLANGE,
            FinsCalcGoal = HeCalculationGoal.Rating,
            FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour,
            FinsDryAirFlowRate = 3000,
            FinsInletTemp = 5,
            FinsInletHumidityType = HumidityInputType.RelHumidity,
            FinsInletHumidity = 50,
            FinsWorkPressure = 101.325,
            FinsWorkPressureUnit = AirPressureUnit.kPa,
            TubesFirstInputType = InputType.InletTemp,
            TubesInletTemp = waterInletTemp,
            TubesSecondInputType = InputType.OutletTemp,
            TubesOutletTemp = waterInletTemp - 20,
        };

        [Fact]
        public void ComputeThermodynamicsRatesFromTheWaterTemperature()
        {
            Init();
            var warm = Managed.ComputeThermodynamics(new[] { RatedWaterCoil(60) }, out decimal warmPrice).Single();
            var hot = Managed.ComputeThermodynamics(new[] { RatedWaterCoil(80) }, out _).Single();

            Assert.True(warm.FinsCapacity > 0 && warmPrice > 0);
            Assert.True(hot.FinsCapacity > warm.FinsCapacity);
            Assert.True(hot.FinsOutletTemp > warm.FinsOutletTemp && warm.FinsOutletTemp > 5);
            Assert.All(Managed.GetLastProjectValidationOutcomes().Single(), v => Assert.NotEqual(ValidationOutcomeCode.Error, v.Outcome));
        }

        [Fact]
        public void ComputeThermodynamicsWizardSizesForTheAskedAirTemperature()
        {
            Init();
            var wizard = new WizardInputs
            {
                OptimizationType = OptimizationType.OptimizeBySize,
                DimensioningType = DimensioningType.FinnedLengthHeight,
                Length = 1000,
                Height = 500,
                TubesMaterialType = MaterialType.Copper,
                FinsMaterialType = MaterialType.Aluminum,
                FrameMaterialType = MaterialType.GalvanizedSteel,
                FinsCalcGoal = HeCalculationGoal.Temperature,
                FinsInletTemp = 5,
                FinsOutletTemp = 25,
                FinsInletHumidityType = HumidityInputType.RelHumidity,
                FinsInletHumidity = 50,
                FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour,
                FinsDryAirFlowRate = 3000,
                MinimumFinsPitch = 2.0,
                InternalFluidCode = InternalVectorCode.Water,
                TubesInletTemp = 70,
                TubesOutletTemp = 50,
                TubesMaxPressureDrop = 50,
            };

            var sized = Managed.ComputeThermodynamicsWizard(new[] { wizard }, out decimal price).Single();

            Assert.True(price > 0);
            // 3000 m³/h of air heated from 5 to 25 °C asks about 20 kW (1.2 kg/m³, 1.005 kJ/kg K).
            Assert.True(sized.FinsCapacity >= 3000 / 3600.0 * 1.2 * 1.005 * 20 * 0.97, sized.FinsCapacity.ToString());
            Assert.True(sized.FinsOutletTemp >= 25 - 0.5, sized.FinsOutletTemp.ToString());
            Assert.True(sized.RowsCount > 0);
        }
    }
}
