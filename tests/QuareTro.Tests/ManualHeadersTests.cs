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
    /// Coils whose headers the user picked by hand are rated with them, as long as the headers
    /// carry the flow.
    /// </summary>
    public class ManualHeadersTests
    {
        static ManualHeadersTests()
        {
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
        }

        [Fact]
        public void RecoverySystemIsRatedWithTwoManualInletAndOutletHeaders()
        {
            var provider = new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData();
            var project = new ProjectData("T", new UserData("a", "b", "c", "QuareTro", new Version(1, 0)), provider, CustomerData.DUMMY, "T", null, 1, 0);
            var rs = new RecoverySystem(project, provider, minEfficiency: 0.0) { CalcGoal = RsCalculationGoal.Rating, EfficiencyType = EfficiencyType.Sensibile };
            HeatExchanger supply = rs.Supplies.First().Key, exhaust = rs.Exhausts.First().Key;
            project.AddRecoverySystem(rs);
            HeatExchanger Add(double airInletTemp, OperationalPurpose purpose, HeatExchanger sibling)
            {
                var inputs = new HeatExchangerInputs
                {
                    HeatExchangerType = HeatExchangerCode.ACQUA, GeometryType = GeometryType.R27, InternalFluidCode = InternalVectorCode.EthilGlycol, ExternalFluidCode = ExternalVectorCode.Air,
                    WorkingPositionType = WorkingPositionType.Vertical_Lyinglength, HeadersOrientation = WpHeadersOrientation.Horizontal,
                    DimensioningType = DimensioningType.FinnedLengthHeight, RowsCount = 4, CircuitsCount = 8, FinnedLength = 1000, FinnedHeight = 500,
                    TubesMaterialType = MaterialType.Copper, TubesThickness = 0.35, FinsMaterialType = MaterialType.Aluminum, FinsShape = FinsShapes.Parallel,
                    FinsThickness = 0.12, FinsPitch = 2.5, FrameMaterialType = MaterialType.GalvanizedSteel, HeadersMaterialType = MaterialType.Copper,
                    ConnectionEndMaterialType = MaterialType.UNDEFINED, DripTrayMaterialType = MaterialType.UNDEFINED, CoverBoxMaterialType = MaterialType.UNDEFINED,
                    HorizontalTraySupportsMaterialType = MaterialType.UNDEFINED, VerticalSupportsMaterialType = MaterialType.UNDEFINED,
                    DropEliminatorBladesMaterialType = MaterialType.UNDEFINED, DropEliminatorFrameMaterialType = MaterialType.UNDEFINED,
                    IsManualHeadersSelection = true, InletsCount = 2, OutletsCount = 2, InletsOD = 35, OutletsOD = 35,
                    FinsCalcGoal = HeCalculationGoal.Rating, FinsDryAirFlowRateUnit = AirFlowRateUnit.CubeMeterPerHour, FinsDryAirFlowRate = 3000,
                    FinsInletTemp = airInletTemp, FinsInletHumidity = 50, FinsInletHumidityType = HumidityInputType.RelHumidity,
                    FinsWorkPressure = 101.325, FinsWorkPressureUnit = AirPressureUnit.kPa, TubesMaxPressureDrop = 100, TubesMixtureConcentration = 25,
                    TubesFirstInputType = InputType.InletTemp, TubesInletTemp = 10,
                    TubesSecondInputType = InputType.FlowRate, TubesFlowRate = 2000, TubesFlowRateUnit = TubesFlowRateUnit.KgPerHour,
                };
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

            // 2000 kg/h of glycol needs one 35 mm header; two on each side are more than enough.
            rs.SolveThermodynamics(false, System.Threading.CancellationToken.None);

            Assert.Equal(2, heating.InletsCount);
            Assert.True(heating.ThermodynamicData.FinsSide.OutletTempCurrent > heating.ThermodynamicData.FinsSide.InletTemp);
            Assert.InRange(-regeneration.ThermodynamicData.FinsSide.CapacityCurrent / heating.ThermodynamicData.FinsSide.CapacityCurrent, 0.98, 1.02);
        }
    }
}
