using System;
using AlvaNix;
using CyreLix;
using Xunit;

// The property library keeps its state in statics (selected fluid, solver scratch), so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELTERIAZenvono.Tests
{
    public class ThermodynamicsTests
    {
        private const double P0 = 101.325; // kPa

        private static void Near(double expected, double actual, double relTol)
        {
            Assert.True(Math.Abs(actual - expected) <= relTol * Math.Abs(expected), $"expected {expected} ±{relTol:P1}, got {actual}");
        }

        // Water (glycol model at 0 %) and 30 % by volume propylene glycol at 20 °C:
        // IAPWS 998.2 kg/m3, 4184 J/kgK; ASHRAE PG 30 % vol 1026 kg/m3, 3860 J/kgK.
        [Theory]
        [InlineData(InternalVectorCode.EthilGlycol, 0.0, double.NaN, 998.2, 4184.0)]
        [InlineData(InternalVectorCode.PropilGlycol, 0.3, 30.0, 1026.0, 3860.0)]
        public void LiquidDensityAndHeatCapacity(InternalVectorCode fluid, double x, double volPerc, double rho, double cp)
        {
            Near(rho, Thermodynamics.GetFluidRhoL(fluid, 293.15, P0, x, volPerc), 0.005);
            Near(cp, Thermodynamics.GetFluidCpL(fluid, 293.15, P0, x, volPerc), 0.005);
        }

        // Thermal oils at 20 °C: viscosity in Pa·s like every other fluid (Therminol 66 about
        // 0.12 Pa·s, Therminol D12 about 1.5 mPa·s), so the Prandtl number stays that of a liquid.
        [Theory]
        [InlineData(InternalVectorCode.Therminol66, 0.12)]
        [InlineData(InternalVectorCode.TherminolD12, 0.0015)]
        public void ThermalOilViscosityIsInPascalSeconds(InternalVectorCode fluid, double mu)
        {
            Near(mu, Thermodynamics.GetFluidMuL(fluid, 293.15, P0, 0), 0.25);
            double pr = Thermodynamics.GetFluidPrL(fluid, 293.15, P0, 0);
            double expectedPr = mu * Thermodynamics.GetFluidCpL(fluid, 293.15, P0, 0) / Thermodynamics.GetFluidLamL(fluid, 293.15, P0, 0);
            Near(expectedPr, pr, 0.3);
            Assert.InRange(pr, 5.0, 5000.0);
        }

        // R410A at 0 °C (NIST tables): bubble pressure 798.7 kPa, dew 795.5 kPa, saturated liquid
        // 1170.7 kg/m3, latent heat 221 kJ/kg.
        [Fact]
        public void RefrigerantSaturation()
        {
            var r = InternalVectorCode.R410A;
            Near(798.7, Thermodynamics.GetFluidPb(r, 273.15, 0), 0.01);
            Near(795.5, Thermodynamics.GetFluidPd(r, 273.15, 0), 0.01);
            Assert.InRange(Thermodynamics.GetFluidTb(r, 798.7, 0), 272.9, 273.4);
            Near(1170.7, Thermodynamics.GetFluidRhoL(r, 273.15, 798.7, 0), 0.01);
            double hlg = Thermodynamics.GetFluidHG(r, 273.15, 798.7, 1) - Thermodynamics.GetFluidHL(r, 273.15, 798.7, 0);
            Near(221000.0, hlg, 0.02);
        }

        // Ammonia (TYPE_R717_CP.FittedPolynomials): saturation 429.4 kPa at 0 °C, liquid 638.6 kg/m3 and
        // 0.54 W/mK; the other copy of the class gave negative density and conductivity.
        [Fact]
        public void AmmoniaLiquid()
        {
            var a = InternalVectorCode.Ammonia;
            Near(429.4, Thermodynamics.GetFluidPb(a, 273.15, 0), 0.02);
            Near(638.6, Thermodynamics.GetFluidRhoL(a, 273.15, 430, 0), 0.01);
            Near(0.54, Thermodynamics.GetFluidLamL(a, 273.15, 430, 0), 0.1);
        }

        // Moist air at 101.325 kPa (psychrometric chart): 25 °C and 50 % give 9.88 g/kg;
        // h(25 °C, 10 g/kg) = 1006·25 + 0.01·(2501000 + 1860·25) = 50.6 kJ/kg; dew point of
        // 10 g/kg is 14.05 °C.
        [Fact]
        public void MoistAir()
        {
            var air = ExternalVectorCode.HumidAir;
            Near(0.00988, Thermodynamics.GetGasXofTPr(air, 298.15, P0, 0.5), 0.01);
            Near(50625.0, Thermodynamics.GetGasHG(air, 298.15, P0, 0.01), 0.005);
            Assert.InRange(Thermodynamics.GetGasTdp(air, P0, 0.01), 287.0, 287.4);
            Assert.InRange(Thermodynamics.GetGasTofhPX(air, 50625.0, P0, 0.01), 297.9, 298.4);
        }

        // Dry flue gas 80 % N2, 5 % O2, 15 % CO2 (molar) at 80 °C: molar cp 29.19, 29.77, 39.4
        // J/molK (NIST) give 30.75 J/molK over 30.61 g/mol = 1005 J/kgK.
        [Fact]
        public void FlueGasHeatCapacity()
        {
            Near(1005.0, Thermodynamics.GetGasCp(ExternalVectorCode.FlueGas, 353.15, P0, 0.0, 0.05, 0.80, 0.15, 0.1), 0.02);
            Assert.Throws<ArgumentException>(() => Thermodynamics.GetGasCp(ExternalVectorCode.FlueGas, 353.15, P0, 0.0));
        }

        // Ammonia-water at 1000 kPa and 50 % ammonia by mass (equilibrium solved by
        // SMinPack.hybrd1): bubble 336.4 K and dew 425.3 K by the Patek-Klomfar correlation; the
        // phases at 350 K and 1000 kPa hold 42 % and 98 % ammonia.
        [Fact]
        public void AmmoniaWaterEquilibrium()
        {
            var aw = InternalVectorCode.WaterAmmonia;
            Assert.InRange(Thermodynamics.GetFluidTb(aw, 1000, 0.5), 335.4, 337.4);
            Assert.InRange(Thermodynamics.GetFluidTd(aw, 1000, 0.5), 424.3, 426.8);
            double xl = Thermodynamics.GetFluidXL(aw, 350, 1000);
            Assert.InRange(xl, 0.40, 0.44);
            Assert.InRange(Thermodynamics.GetFluidXG(aw, 350, 1000), 0.96, 0.99);
            Assert.InRange(Thermodynamics.GetFluidPb(aw, 350, xl), 980.0, 1020.0);
        }

        // Ammonia-water entropies of a pure component (pure water liquid, pure ammonia vapour) are
        // the limits of a nearly pure mixture, as the mixing term x*ln(x) goes to zero.
        [Fact]
        public void AmmoniaWaterPureComponentEntropy()
        {
            var aw = InternalVectorCode.WaterAmmonia;
            Near(Thermodynamics.GetFluidSL(aw, 320, 1000, 1e-9), Thermodynamics.GetFluidSL(aw, 320, 1000, 0.0), 0.001);
            Near(Thermodynamics.GetFluidSG(aw, 320, 1000, 1.0 - 1e-9), Thermodynamics.GetFluidSG(aw, 320, 1000, 1.0), 0.001);
        }

        // A 2-row, 6-tube, 600 mm inline copper/aluminium coil heating 1000 kg/h of dry air at
        // 20 °C with 500 kg/h of water at 80 °C in two circuits.
        private static double[] CoilInput(int fluid = 1, int inletMode = -1)
        {
            double[] p = new double[100];
            p[0] = 25; p[1] = 21.65; p[2] = 1; p[3] = 1; p[5] = 9.52; p[6] = 0.35; p[8] = 0.12;
            p[13] = 390; p[14] = 200; p[17] = 1; p[18] = fluid; p[20] = 6; p[21] = 2.5; p[22] = 600;
            p[24] = 1; p[25] = 1000; p[26] = 20; p[28] = 80; p[30] = 1.01325; p[33] = 1;
            p[34] = 0.2; p[35] = -0.4; p[36] = 5; p[37] = 1.75; p[38] = 0.2; p[39] = -0.4; p[40] = 5; p[41] = 1.75;
            p[42] = 10; p[46] = 2; p[50] = inletMode;
            return p;
        }

        private static double[] CoilRun(double[] p, double[] o)
        {
            double[] v = { 2, 2, 500, 28, 22, 28, 22, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 178, 178, 178, 178, 178, 178, 1.3 };
            int[] c = { 0, 2, 0, 1, 1, 0, 0, 0, 0, 0, -1, 1, 1001, 2001, 2002, 1002, 1003, 2003, -2, 1, 2004, 1004, 1005, 2005, 2006, 1006 };
            c[0] = c.Length - 1;
            Thermodynamics.SetCalcCoil(p, v, c, o);
            return o;
        }

        [Fact]
        public void SetCalcCoilRatesWaterCoil()
        {
            double[] p = CoilInput();
            double[] o = CoilRun(p, new double[31]);

            Assert.Equal(1.0, p[99]);
            Assert.Equal(1.0, o[20]);
            double q = o[0];
            Assert.InRange(q, 3.0, 8.0);
            Assert.Equal(q, o[1], 6);                                   // dry air: all sensible
            Assert.InRange(o[2], 20.0, 80.0);
            // Energy balance: air 1000 kg/h at 1006 J/kgK, water 500 kg/h at 4193 J/kgK (75 °C).
            Near(q, 1000.0 / 3600.0 * 1006.0 * (o[2] - 20.0) / 1000.0, 0.01);
            Near(q, 500.0 / 3600.0 * 4193.0 * (80.0 - o[4]) / 1000.0, 0.01);
            Near(500.0, o[21] + o[26], 0.001);                          // circuit flows, kg/h
            Assert.Equal(0.0, o[18]);                                   // no condensate
        }

        [Fact]
        public void SetCalcCoilRejectsUnknownRefrigerantInletMode()
        {
            double[] p = CoilInput(fluid: 23, inletMode: 0);
            // SetCoil reports the refusal in input[99]; CalCoil still runs on the half-set coil.
            Assert.ThrowsAny<ArithmeticException>(() => CoilRun(p, new double[31]));

            Assert.Equal(984.0, p[99]);
        }
    }
}
