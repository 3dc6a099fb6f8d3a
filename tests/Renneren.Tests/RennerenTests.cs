using System;
using System.Linq;
using AlvaNix;
using Renneren;
using Xunit;

public class RennerenTests
{
    private const double Atm = 101325.0;

    /// <summary>A 4-row, 20-tubes-per-row, 1 m coil with 10 circuits, as 016 builds it for the engine.</summary>
    private static ThermoInputs Coil(InternalFluidType fluid, double fraction, double tFluidIn, double massFlow, double tAirIn, double wAirIn)
    {
        var circs = CircuitRules.GetAllowableCircuitsCombinations(4, 20, 20, 1000, 1e9, true).ToArray();
        return new ThermoInputs
        {
            Configuration = TubesArrangement.Staggered, FlowDirection = FlowDirectionType.Counterflow,
            FinnedLength = 1.0, TubesPitch = 0.025, TubesPerRowCount = 20, RowsCount = 4, RowsPitch = 0.02165,
            PossibleCircs = circs, Circuit = circs.First(c => c.TotalCircuitsCount == 10),
            InletsCount = 1, OutletsCount = 1, InletsConnCount = 10, OutletsConnCount = 10,
            ADry = 0.18, BDry = -0.37, CDry = 5.0, DDry = 1.7, AWet = 0.15, BWet = -0.37, CWet = 6.0, DWet = 1.7,
            FinThickness = 0.00012, FinPitch = 0.0021, FinConductivity = 220, FinsShape = FinsShape.Corrugated, JFactorMethod = JFactorMethod.Model,
            TubeOD = 0.00995, TubeThickness = 0.00035, TubeConductivity = 390, TubeRugosity = 0.0015,
            BendThickness = 0.0004, BendRugosity = 0.0015, LegThickness = 0.0004, LegRugosity = 0.0015,
            InletHeaderOD = 0.035, InletHeaderThickness = 0.0012, InletHeaderConductivity = 390, InletHeaderRugosity = 0.0015, InletHeaderLength = 0.6, InletConnectionLength = 0.1,
            OutletHeaderOD = 0.035, OutletHeaderThickness = 0.0012, OutletHeaderConductivity = 390, OutletHeaderRugosity = 0.0015, OutletHeaderLength = 0.6, OutletConnectionLength = 0.1,
            CapillarsInfo = new[] { (6.0, 0.8), (5.0, 0.8) }, MinCapillarsLength = 500,
            ExternalFluid = ExternalFluidType.HumidAir, ExternalInletPressure = Atm, ExternalInletTemperature = tAirIn, ExternalInletHumidityRatio = wAirIn, ExternalDryMassFlowrate = 1.5,
            InternalFluid = fluid, InternalGlycolRatio = fraction, InternalInletPressure = 3e5, InternalInletTemperature = tFluidIn, InternalMassFlowrate = massFlow,
        };
    }

    /// <summary>Air-side capacity [kW] from the inlet and outlet enthalpies.</summary>
    private static double AirCapacity(ThermoInputs inputs, ThermoOutputs outputs)
        => inputs.ExternalDryMassFlowrate * (ExternalFluids.Get(ExternalFluidType.Air).GetEnthalpy(inputs.ExternalInletTemperature, inputs.ExternalInletHumidityRatio, Atm) - outputs.ExternalOutletEnthalpy) / 1000.0;

    [Theory]
    [InlineData(InternalFluidType.Water, 0, 7.0, 27.0, 0.0112)]          // chilled water, dehumidifying
    [InlineData(InternalFluidType.WaterEthylene, 30, 70.0, 5.0, 0.003)]  // heating with 30 % ethylene glycol
    public void MonoCoilEngine_RatesLiquidCoil_WithEnergyBalance(InternalFluidType fluid, double fraction, double tIn, double tAir, double w)
    {
        var inputs = Coil(fluid, fraction, tIn, 1.2, tAir, w);
        var outputs = new MonoCoilEngine(inputs, 20, false).Solve();

        double air = AirCapacity(inputs, outputs);
        Assert.Equal(Math.Abs(air), Math.Abs(outputs.Capacity), 3);
        Assert.InRange(Math.Abs(outputs.CapacityTubesSH / air), 0.97, 1.03);
        Assert.InRange(outputs.InternalOutletTemperature, Math.Min(tIn, tAir), Math.Max(tIn, tAir));
        Assert.InRange(outputs.ExternalOutletTemperature, Math.Min(tIn, tAir), Math.Max(tIn, tAir));
        Assert.Equal(tAir > tIn, outputs.ExternalCondensateRate > 0);
        Assert.True(outputs.InternalTotalPressureDrop > 0);
    }

    [Fact]
    public void MonoCoilEngine_TryOptimizeCircuitNumber_FindsFirstCircuitWithinLimit()
    {
        var engine = new MonoCoilEngine(Coil(InternalFluidType.Water, 0, 7, 1.2, 27, 0.0112), 10, false);
        engine.Solve();
        CircuitCombination solution = null;
        Assert.True(engine.TryOptimizeCircuitNumber(40000, ref solution));
        Assert.InRange(engine.GetInternalPressureDrop(solution), 0, 40000);
        Assert.False(engine.TryOptimizeCircuitNumber(1, ref solution));
    }

    [Fact]
    public void ThermoUtilities_MassFlowMoistAirAndFreezingPoint()
    {
        Assert.Equal(0.5, ThermoUtilities.GetTubesMassflowFromCapacityMono(10450, 7, 12, 4180), 6);
        Assert.Equal(0.1, ThermoUtilities.GetTubesMassflowFromCapacityEvap(19250, 0.25, 1, 250000, 5, 1000), 6);
        Assert.Equal(101.42, ThermoUtilities.GetMoistAirPSat_inKpa(373.15), 1);
        Assert.Equal(0.0, ThermoUtilities.GetFreezingPointWaterGlycol(0, InternalVectorCode.Water));
        Assert.InRange(ThermoUtilities.GetFreezingPointWaterGlycol(30, InternalVectorCode.WatEth), -16, -11);
        Assert.True(double.IsNaN(ThermoUtilities.GetFreezingPointWaterGlycol(30, InternalVectorCode.R32)));
        // The glycol fluid's lowest temperature is its freezing point.
        Assert.Equal(ThermoUtilities.GetFreezingPointWaterGlycol(30, InternalVectorCode.WatEth), InternalFluids.Get(InternalVectorCode.EthilGlycol, 30).MinTemperature, 9);
    }

    [Theory]
    [InlineData(10.0, 0.007659)]   // saturated air at 10 C (ASHRAE table)
    [InlineData(-5.0, 0.002485)]   // over ice
    public void WetAir_DewPointAndHumidityRatio_RoundTrip(double dewPoint, double chartHumidityRatio)
    {
        var air = ExternalFluids.Get(ExternalVectorCode.HumidAir);
        double w = air.GetHumRatioFromDewPointTemp(dewPoint, Atm);
        Assert.InRange(w / chartHumidityRatio, 0.99, 1.01);
        Assert.Equal(dewPoint, air.GetDewPointTemperature(25, w, Atm), 3);
        // 25 C, 50 % gives a 17.9 C wet bulb on the chart; back to 50 %.
        double w50 = air.GetHumRatioFromRelHumidity(25, 0.5, Atm);
        Assert.Equal(17.9, air.GetWetBulbTemperature(25, w50, Atm), 1);
        Assert.Equal(0.5, air.GetRelativeHumidity(25, w50, Atm), 6);
    }

    [Fact]
    public void Errors_AreReported()
    {
        Assert.Throws<InvalidOperationException>(() => InternalFluids.Get(InternalVectorCode.VOID));
        Assert.Throws<NotSupportedException>(() => ExternalFluids.Get(ExternalFluidType.Nitrogen));
        Assert.Throws<InvalidCastException>(() => ExternalFluids.Get(ExternalVectorCode.Exhaust));
        // A coil fed at 0.05 bar loses more than 90 % of it in one volume.
        var inputs = Coil(InternalFluidType.Water, 0, 7, 3.0, 27, 0.0112);
        inputs.InternalInletPressure = 5000;
        var ex = Assert.Throws<ThermoException>(() => new MonoCoilEngine(inputs, 20, false).Solve());
        Assert.Equal(1, ex.HResult);
        // The capillary pressure drop iteration gives up after maxIterations.
        Assert.Throws<Exception>(() => ThermoUtilities.CalculatePressureDrop(1.0, 8, 20, 0.3, 0.05, 4, 0.0015, 2e-4, 1.2e-5, 0.3, 1200, 30, 0.01, 1e-15, 2));
    }

    [Fact]
    public void EvapCoilEngine_RatesDxEvaporator_WithSuperheat()
    {
        var fluid = (BiphaseInternalFluid)InternalFluids.Get(InternalVectorCode.R410A);
        var inputs = Coil(InternalFluidType.R410A, 0, 0, 0.07, 27, 0.0112);
        inputs.InternalEvaporatingPressure = fluid.GetVaporSatPressure(5);
        inputs.InternalCondensingPressure = fluid.GetLiquidSatPressure(45);
        inputs.InternalSubcooling = 3;
        inputs.InternalSuperHeating = 5;
        var outputs = new EvapCoilEngine(inputs, 20, false).Solve();

        double air = AirCapacity(inputs, outputs);
        Assert.True(air > 0);
        Assert.InRange(outputs.CapacityTubesEN / air, 0.95, 1.05);
        Assert.Equal(1.0, outputs.InternalOutletQuality);
        Assert.True(outputs.InternalSuperHeating > 0);
        Assert.True(outputs.InternalOutletTemperature > fluid.GetVaporSatTemperature(outputs.InternalOutletPressure));
    }

    [Fact]
    public void CondCoilEngine_RatesCondenser_WithSubcooling()
    {
        // R410A fed at 70 C and condensing at 48 C: the inlet lies above the fluid's saturation range.
        var fluid = (BiphaseInternalFluid)InternalFluids.Get(InternalFluidType.R410A, 0);
        var inputs = Coil(InternalFluidType.R410A, 0, 0, 0.04, 30, 0.008);
        inputs.InternalCondensingPressure = fluid.GetLiquidSatPressure(48);
        inputs.InternalSuperHeating = 70 - fluid.GetVaporSatTemperature(inputs.InternalCondensingPressure);
        var outputs = new CondCoilEngine(inputs, 20, false).Solve();

        double air = AirCapacity(inputs, outputs);
        Assert.True(air < 0);
        Assert.InRange(outputs.CapacityTubesEN / air, 0.93, 1.07);
        Assert.Equal(0.0, outputs.InternalOutletQuality);
        Assert.True(outputs.InternalSubCooling > 0);
    }

    [Fact]
    public void TwoPhasePressureDropSolvers_PickFirstCircuitWithinLimit()
    {
        var fluid = (BiphaseInternalFluid)InternalFluids.Get(InternalVectorCode.R410A);
        var inputs = Coil(InternalFluidType.R410A, 0, 0, 0.07, 27, 0.0112);
        double evap = fluid.GetVaporSatPressure(5), cond = fluid.GetLiquidSatPressure(45);
        var circuits = inputs.PossibleCircs.ToList();

        var evapSolver = new EvapPressureDropSolver(circuits, inputs, evap / 1e5, cond / 1e5);
        var evapState = fluid.GetStateFromPressQuality(evap, 0.6);
        Assert.True(evapSolver.TryOptimizeCircuitNumber(new[] { (4.0, 0.9) }, 1e9, 500, 0.25, evapState, out var evapCircuit, false));
        Assert.Equal(circuits.First(), evapCircuit);
        // A single 80-tube circuit drops more than 50 kPa, so more circuits are taken.
        Assert.True(evapSolver.TryOptimizeCircuitNumber(new[] { (4.0, 0.9) }, 50000, 500, 0.25, evapState, out evapCircuit, false));
        Assert.True(evapCircuit.TotalCircuitsCount > 1);

        var condSolver = new CondPressureDropSolver(circuits, inputs);
        var condState = fluid.GetStateFromPressQuality(cond, 0.5);
        Assert.True(condSolver.TryOptimizeCircuitNumber(5.0, condState, out var condCircuit));
        double velocity = inputs.InternalMassFlowrate / condCircuit.TotalCircuitsCount / condState.VaporDensity / (Math.PI * Math.Pow(inputs.TubeOD - 2 * inputs.TubeThickness, 2) / 4);
        Assert.True(velocity < 5.0);
        Assert.False(condSolver.TryOptimizeCircuitNumber(0.01, condState, out _));
    }

    [Fact]
    public void ThermoUtilities_TryOptimizeCapillars_SizesWithinPressureDropWindow()
    {
        var fluid = (BiphaseInternalFluid)InternalFluids.Get(InternalVectorCode.R410A);
        double evap = fluid.GetVaporSatPressure(5) / 1e5, cond = fluid.GetLiquidSatPressure(45) / 1e5;
        Assert.True(ThermoUtilities.TryOptimizeCapillars(InternalVectorCode.R410A, evap, cond, 0.3, 500, 700, 0.07, 10, 0.25,
            new[] { (4.0, 0.9), (3.0, 0.7) }, out double length, out double od, out _, out double drop), $"{length} {od} {drop}");
        Assert.InRange(length, 500, 700);
        Assert.InRange(drop, 0.9, 1.5);
        Assert.Contains(od, new[] { 4.0, 3.0 });
    }

    /// <summary>Saturated states against published reference data (NIST REFPROP / IAPWS values).</summary>
    [Theory]
    [InlineData(InternalVectorCode.R134A, 0.0, 292.8e3, 1294.8, 14.43)]
    [InlineData(InternalVectorCode.R410A, 0.0, 798.7e3, 1170.0, 30.5)]
    [InlineData(InternalVectorCode.Ammonia, 0.0, 429.4e3, 638.6, 3.457)]
    [InlineData(InternalVectorCode.R32, 40.0, 2478.3e3, 893.0, 73.3)]
    [InlineData(InternalVectorCode.R290, 40.0, 1369.4e3, 467.0, 30.2)]
    public void Refrigerants_SaturationAndPhaseProperties_MatchReference(InternalVectorCode code, double t, double psat, double rhoL, double rhoV)
    {
        var fluid = (BiphaseInternalFluid)InternalFluids.Get(code);
        double p = fluid.GetLiquidSatPressure(t);
        Assert.InRange(p / psat, 0.97, 1.03);
        Assert.Equal(t, fluid.GetLiquidSatTemperature(p), 3);
        var state = fluid.GetStateFromPressQuality(p, 0.0);
        Assert.InRange(state.LiquidDensity / rhoL, 0.97, 1.03);
        Assert.InRange(state.VaporDensity / rhoV, 0.95, 1.05);
        Assert.True(state.VaporLatentHeat > 0);
    }

    /// <summary>
    /// Superheated vapour is read at (p, t), not as the saturated vapour of t: R134a against the
    /// published superheat table (1 MPa, 50 C: v = 0.02185 m3/kg, cp from h about 1.08 kJ/(kg K)),
    /// R32 of the corresponding-states model at 1 atm and 100 C, above its saturation range, against
    /// the ideal-gas density (M = 52.02) and cp (about 0.93 kJ/(kg K)).
    /// </summary>
    [Theory]
    [InlineData(InternalFluidType.R134A, 1e6, 50.0, 45.77, 1080)]
    [InlineData(InternalFluidType.R32, 101325.0, 100.0, 1.699, 930)]
    public void Refrigerants_SuperheatedVapourIsReadAtPressureAndTemperature(InternalFluidType type, double p, double t, double rho, double cp)
    {
        var state = ((BiphaseInternalFluid)InternalFluids.Get(type, 0)).GetStateFromPressTemp(p, t);
        Assert.Equal(1.0, state.Quality);
        Assert.InRange(state.Density / rho, 0.99, 1.02);
        Assert.InRange(state.SpecificHeat / cp, 0.95, 1.05);
        Assert.InRange(state.ThermalConductivity, 0.01, 0.03);
        Assert.InRange(state.DynamicViscosity, 1e-5, 2e-5);
    }

    /// <summary>
    /// Therminol 54 at 40 C: its fit gives the viscosity in Pa s (about 0.016, a liquid's), so the
    /// Prandtl number stays that of an oil.
    /// </summary>
    [Fact]
    public void Therminol54_ViscosityIsInPascalSeconds()
    {
        var oil = InternalFluids.Get(InternalFluidType.Therminol54, 0);
        Assert.InRange(oil.GetDynamicViscosity(Atm, 40, 0), 0.01, 0.025);
        Assert.InRange(oil.GetPrandtlNumber(Atm, 40, 0), 50, 500);
    }

    [Fact]
    public void Steam_FollowsIapwsSaturationAndLatentHeat()
    {
        var steam = (BiphaseInternalFluid)InternalFluids.Get(InternalFluidType.Steam, 0);
        Assert.Equal(101418, steam.GetVaporSatPressure(100), 0);
        var state = steam.GetStateFromPressQuality(101418, 1.0);
        Assert.Equal(100.0, state.Temperature, 3);
        Assert.InRange(state.VaporLatentHeat / 2256.5e3, 0.97, 1.03);
        Assert.InRange(state.LiquidEnthalpy / 419.1e3, 0.99, 1.01);
        Assert.InRange(state.VaporDensity / 0.5977, 0.95, 1.05);
    }

    [Fact]
    public void R515B_SinglePhaseTablesContinueTheSaturatedState()
    {
        var r515b = (BiphaseInternalFluid)InternalFluids.Get(InternalFluidType.R515B, 0);
        double p = r515b.GetVaporSatPressure(20);
        var saturated = r515b.GetStateFromPressQuality(p, 1.0);
        var superheated = r515b.GetStateFromPressTemp(p, 40);
        Assert.Equal(1.0, superheated.Quality);
        Assert.InRange(superheated.Density / saturated.VaporDensity, 0.85, 0.97);
        Assert.InRange(superheated.SpecificHeat / saturated.VaporSpecificHeat, 1.0, 1.1);
        // Subcooled liquid takes the saturated liquid of its temperature.
        Assert.Equal(r515b.GetStateFromPressQuality(r515b.GetLiquidSatPressure(10), 0).LiquidDensity, r515b.GetDensity(p, 10, 0), 0);
        Assert.Throws<ArgumentOutOfRangeException>(() => r515b.GetDensity(p, 100, 1));
    }

    [Fact]
    public void Refrigerants_ReportStatesOutsideTheirRange()
    {
        var r32 = (BiphaseInternalFluid)InternalFluids.Get(InternalFluidType.R32, 0);
        Assert.Throws<ArgumentOutOfRangeException>(() => r32.GetLiquidSatPressure(120));
        Assert.Throws<ArgumentOutOfRangeException>(() => r32.GetVaporSatTemperature(6e6));
        // CyreLix's fluids answer NaN, as the engine reads them: no saturation pressure above the
        // critical point, no state at the 0 Pa of a pressure not given.
        var r134a = (BiphaseInternalFluid)InternalFluids.Get(InternalVectorCode.R134A);
        Assert.True(double.IsNaN(r134a.GetLiquidSatPressure(150)));
        Assert.True(double.IsNaN(r134a.GetStateFromPressQuality(0, 1).Density));
    }
}
