using AlvaNix;
using ELTERIA.Interop;
using QuareTro;

/// <summary>Test inputs shared by the DalneMex and report tests.</summary>
internal static class TestCoils
{
    /// <summary>
    /// A 1000 x 500 mm, 4-row hot water coil of the shipped geometry, as a caller prices or
    /// rates it: 3000 m3/h of air at 5 °C, water in at waterInletTemp and out 20 K cooler.
    /// </summary>
    internal static HeatExchangerInputs WaterCoil(double waterInletTemp = 70) => new HeatExchangerInputs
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
}
