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

        [Fact]
        public void ComputeThermodynamicsRatesFromTheWaterTemperature()
        {
            Init();
            var warm = Managed.ComputeThermodynamics(new[] { TestCoils.WaterCoil(60) }, out decimal warmPrice).Single();
            var hot = Managed.ComputeThermodynamics(new[] { TestCoils.WaterCoil(80) }, out _).Single();

            Assert.True(warm.FinsCapacity > 0 && warmPrice > 0);
            Assert.True(hot.FinsCapacity > warm.FinsCapacity);
            Assert.True(hot.FinsOutletTemp > warm.FinsOutletTemp && warm.FinsOutletTemp > 5);
            Assert.All(Managed.GetLastProjectValidationOutcomes().Single(), v => Assert.NotEqual(ValidationOutcomeCode.Error, v.Outcome));
        }

        [Fact]
        public void ComputeThermodynamicsTakesTheTypeDefaultsForUnsetOperatingLimits()
        {
            Init();
            var coil = TestCoils.WaterCoil();
            // Unset limits (NaN) are the type's defaults, for the optimizer's fin choice too.
            coil.MinOperatingTemperature = coil.MaxOperatingTemperature = coil.MaxOperatingPressure = double.NaN;

            var rated = Managed.ComputeThermodynamics(new[] { coil }, out decimal price).Single();

            Assert.True(rated.FinsCapacity > 0 && price > 0);
        }

        /// <summary>A wizard request sized by its finned length and height for an air outlet temperature.</summary>
        private static WizardInputs Wizard(double length, double height, double airInletTemp, double airOutletTemp) => new WizardInputs
        {
            OptimizationType = OptimizationType.OptimizeBySize,
            DimensioningType = DimensioningType.FinnedLengthHeight,
            Length = length,
            Height = height,
            TubesMaterialType = MaterialType.Copper,
            FinsMaterialType = MaterialType.Aluminum,
            FrameMaterialType = MaterialType.GalvanizedSteel,
            FinsCalcGoal = HeCalculationGoal.Temperature,
            FinsInletTemp = airInletTemp,
            FinsOutletTemp = airOutletTemp,
            FinsInletHumidityType = HumidityInputType.RelHumidity,
            FinsInletHumidity = 50,
            FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour,
            FinsDryAirFlowRate = 3000,
            MinimumFinsPitch = 2.0,
        };

        [Fact]
        public void ComputeThermodynamicsWizardSizesForTheAskedAirTemperature()
        {
            Init();
            var wizard = Wizard(1000, 500, 5, 25);
            wizard.InternalFluidCode = InternalVectorCode.Water;
            wizard.TubesInletTemp = 70;
            wizard.TubesOutletTemp = 50;
            wizard.TubesMaxPressureDrop = 50;

            var sized = Managed.ComputeThermodynamicsWizard(new[] { wizard }, out decimal price).Single();

            Assert.True(price > 0);
            // 3000 m³/h of air heated from 5 to 25 °C asks about 20 kW (1.2 kg/m³, 1.005 kJ/kg K).
            Assert.True(sized.FinsCapacity >= 3000 / 3600.0 * 1.2 * 1.005 * 20 * 0.97, sized.FinsCapacity.ToString());
            Assert.True(sized.FinsOutletTemp >= 25 - 0.5, sized.FinsOutletTemp.ToString());
            Assert.True(sized.RowsCount > 0);
        }

        [Fact]
        public void ComputeThermodynamicsWizardSizesADxCoolingCoil()
        {
            Init();
            var wizard = Wizard(1200, 700, 27, 15);
            wizard.InternalFluidCode = InternalVectorCode.R410A;
            wizard.TubesInletTemp = 5;
            wizard.TubesOutletTemp = 10;
            wizard.TubesMaxPressureDrop = 100;

            // The capillaries take at least three times the coil's drop: this coil needs a
            // smaller bore than the 6.35 mm one.
            var sized = Managed.ComputeThermodynamicsWizard(new[] { wizard }, out decimal price).Single();

            Assert.True(price > 0);
            Assert.InRange(sized.FinsOutletTemp, 14.5, 15.5);
        }
    }
}
