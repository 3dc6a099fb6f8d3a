using System;
using System.IO;
using System.Reflection;
using AlvaNix;
using Newtonsoft.Json.Linq;
using QuareTro;
using Xunit;

namespace DalneMex.Tests
{
    /// <summary>
    /// The commands of the engine's front door, through DalneMex.ExecuteRequest as a COM client
    /// calls it. The numbers in the requests are the engine's enum values.
    /// </summary>
    public partial class CommandTests
    {
        internal static readonly string InDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DalneMexTests")).FullName;

        internal static JObject Run(string request, out int rc, string inDir = null)
        {
            string outStr = null;
            rc = new DalneMex().ExecuteRequest(request, ref outStr, inDir ?? InDir);
            return JObject.Parse(outStr);
        }

        internal static JObject Run(JObject request)
        {
            var reply = Run(request.ToString(), out int rc);
            Assert.True(rc == 0, reply.ToString());
            return reply;
        }

        /// <summary>INIT with the built-in demo customer.</summary>
        internal static void Init() => Run(new JObject { ["I_Command"] = "INIT" });

        internal static string N(Enum value) => Convert.ToInt32(value).ToString();

        /// <summary>The built-in demo customer's records, as DalneMex hands them on.</summary>
        internal static string DemoCustomers => (string)typeof(DalneMex).GetField("JsonCustomersData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>The coil fields PRICELIST and COMPUTE_PRICE read: a hot water coil of the shipped geometry.</summary>
        internal static JObject WaterCoil(string command) => new JObject
        {
            ["I_Command"] = command,
            ["I_GeometryType"] = N(GeometryType.P40),
            ["I_HeatExchangerType"] = N(HeatExchangerCode.AIR_HTD_COIL),
            ["I_InternalFluidCode"] = N(InternalVectorCode.Water),
            ["I_WorkingPositionType"] = N(WorkingPositionType.Ver),
            ["I_HeadersOrientation"] = N(WpHeadersOrientation.RightStraight),
            ["I_RowsCount"] = "4",
            ["I_CircuitsCount"] = "8",
            ["I_FinnedLength"] = "1000",
            ["I_FinnedHeight"] = "500",
            ["I_TubesMaterialType"] = N(MaterialType.Copper),
            ["I_TubesThickness"] = "0.35",
            ["I_FinsMaterialType"] = N(MaterialType.Aluminum),
            ["I_FinsShape"] = N(FinsShapes.WAVE),
            ["I_FinsThickness"] = "0.12",
            ["I_FinsPitch"] = "2.5",
            ["I_FrameMaterialType"] = N(MaterialType.GalvanizedSteel),
            ["I_HeadersMaterialType"] = N(MaterialType.Copper),
            ["I_ConnectionEndMaterialType"] = N(MaterialType.UNDEFINED),
            ["I_InletsOD"] = "35",
            ["I_OutletsOD"] = "35",
            ["I_InletsThickness"] = "0",
            ["I_OutletsThickness"] = "0",
            ["I_UseDefaultConnectionEnd"] = "1",
            ["I_CounterFlangeType"] = N(ConnectionEndType.NO_COUNTERFLANGE),
        };

        [Fact]
        public void PriceListPricesTheCoilFromItsSize()
        {
            Init();
            var small = Run(WaterCoil("PRICELIST"));
            var large = WaterCoil("PRICELIST");
            large["I_FinnedLength"] = "1500";
            var largeReply = Run(large);

            Assert.True((decimal)small["totalPrice"] > 0, small.ToString());
            Assert.True((decimal)largeReply["totalPrice"] > (decimal)small["totalPrice"]);
            Assert.Equal(1000.0, (double)small["output"][0]["finnedLength"], 1);
            Assert.True((double)largeReply["output"][0]["weight"] > (double)small["output"][0]["weight"]);
            Assert.Equal(Path.Combine(InDir, "ELTERIA_PriceList_Test.t1k"), (string)small["exportPath"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ComputePricePricesTheCoilFromItsRows(bool dx)
        {
            Init();
            JObject Coil(int rows)
            {
                var request = WaterCoil("COMPUTE_PRICE");
                request["I_RowsCount"] = rows.ToString();
                if (dx)
                {
                    // R410A fed through a distributor; the evaporating pressure (bar) is the
                    // refrigerant state the outputs' header velocities are read at, and one coil
                    // is priced without it.
                    request["I_HeatExchangerType"] = N(HeatExchangerCode.DX_CLG_COIL_A);
                    request["I_InternalFluidCode"] = N(InternalVectorCode.R410A);
                    request["I_InletsCount"] = "0";
                    request["I_OutletsOD"] = "22";
                    request["I_GasCircuitsCount"] = "1";
                    request["I_MaxOperatingPressure"] = "42";
                    if (rows > 4) request["I_TubesEvaporatingPressure"] = "9.3";
                }
                return Run(request);
            }
            var fewRows = Coil(4);
            var moreRows = Coil(6);

            Assert.Equal(6, (int)moreRows["output"][0]["rowsCount"]);
            Assert.True((decimal)fewRows["totalPrice"] > 0, fewRows.ToString());
            Assert.True((decimal)moreRows["totalPrice"] > (decimal)fewRows["totalPrice"]);
            Assert.True((double)moreRows["output"][0]["innerVolume"] > (double)fewRows["output"][0]["innerVolume"]);
            Assert.Null(moreRows["exportPath"]);
            Assert.Equal(dx ? 1 : 0, (int)moreRows["output"][0]["gasCircuitsCount"]);
        }

        /// <summary>A run-around recovery coil, glycol on the tubes side, of the flat-finned R27
        /// geometry whose fin data the recovery solver holds.</summary>
        internal static JObject RecoveryCoil(double airFlowRate, double airInletTemp) => new JObject
        {
            ["I_GeometryType"] = N(GeometryType.R27),
            ["I_HeatExchangerType"] = N(HeatExchangerCode.ACQUA),
            ["I_InternalFluidCode"] = N(InternalVectorCode.EthilGlycol),
            ["I_ExternalFluidCode"] = N(ExternalVectorCode.Air),
            ["I_WorkingPositionType"] = N(WorkingPositionType.Ver),
            ["I_HeadersOrientation"] = N(WpHeadersOrientation.RightStraight),
            ["I_RowsCount"] = "6",
            ["I_CircuitsCount"] = "12",
            ["I_FinnedLength"] = "1000",
            ["I_FinnedHeight"] = "600",
            ["I_TubesMaterialType"] = N(MaterialType.Copper),
            ["I_TubesThickness"] = "0.35",
            ["I_FinsMaterialType"] = N(MaterialType.Aluminum),
            ["I_FinsShape"] = N(FinsShapes.Parallel),
            ["I_FinsThickness"] = "0.12",
            ["I_FinsPitch"] = "2.5",
            ["I_FrameMaterialType"] = N(MaterialType.GalvanizedSteel),
            ["I_HeadersMaterialType"] = N(MaterialType.Copper),
            ["I_InletsOD"] = "35",
            ["I_OutletsOD"] = "35",
            ["I_InletsThickness"] = "0",
            ["I_OutletsThickness"] = "0",
            ["I_CounterFlangeType"] = N(ConnectionEndType.NO_COUNTERFLANGE),
            ["I_FinsCalcGoal"] = N(HeCalculationGoal.Rating),
            ["I_FinsDryAirFlowRateUnit"] = N(AirFlowRateUnit.CubeMeterPerHour),
            ["I_FinsDryAirFlowRate"] = airFlowRate.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["I_FinsVolumTempCondition"] = N(VolumTemperatureCondition.Standard),
            ["I_FinsInletTemp"] = airInletTemp.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["I_FinsInletHumidityType"] = N(HumidityInputType.RelHumidity),
            ["I_FinsInletHumidity"] = "50",
            ["I_FinsWorkPressureUnit"] = N(AirPressureUnit.kPa),
            ["I_TubesFirstInputType"] = N(InputType.InletTemp),
            ["I_TubesSecondInputType"] = N(InputType.FlowRate),
            ["I_TubesGlycolPercType"] = N(GlycolPercType.ByMass),
            ["I_TubesMixtureConcentration"] = "30",
            ["I_TubesFlowRateUnit"] = N(TubesFlowRateUnit.KgPerHour),
            ["I_TubesFlowRate"] = "2500",
        };

        internal static JObject RecoverySystem(double supplyAirFlowRate) => new JObject
        {
            ["I_Command"] = "RECOVERY_SYSTEM",
            ["I_CalculationGoal"] = N(RsCalculationGoal.Rating),
            ["I_EfficiencyType"] = N(EfficiencyType.Sensibile),
            ["I_MinimumEfficiency"] = "0",
            ["I_Supplies"] = new JArray(RecoveryCoil(supplyAirFlowRate, -5)),
            ["I_Exhausts"] = new JArray(RecoveryCoil(3000, 22)),
        };

        [Fact]
        public void RecoverySystemRatesTheCoilsFromTheAir()
        {
            Init();
            var balanced = Run(RecoverySystem(3000));
            var moreSupplyAir = Run(RecoverySystem(4500));

            double efficiency = (double)balanced["efficiency"];
            Assert.True(efficiency > 0 && efficiency < 100, balanced.ToString());
            Assert.True((decimal)balanced["totalPrice"] > 0);
            // Outside air warmed by the exhaust: the supply coil leaves it warmer than it came.
            Assert.True((double)balanced["supplies"][0]["finsOutletTemp"] > -5);
            Assert.True((double)balanced["exhausts"][0]["finsOutletTemp"] < 22);
            // The glycol loop closes: what the exhaust air gives up the supply air takes (kW).
            Assert.InRange(-(double)balanced["exhausts"][0]["finsCapacity"] / (double)balanced["supplies"][0]["finsCapacity"], 0.98, 1.02);
            // More supply air over the same coils takes up more heat but warms each part less.
            Assert.True((double)moreSupplyAir["supplies"][0]["finsCapacity"] > (double)balanced["supplies"][0]["finsCapacity"]);
            Assert.True((double)moreSupplyAir["supplies"][0]["finsOutletTemp"] < (double)balanced["supplies"][0]["finsOutletTemp"]);
            Assert.True((double)moreSupplyAir["efficiency"] < efficiency);
        }

        [Fact]
        public void ExportProjectWritesTheLastProject()
        {
            Init();
            var priced = Run(WaterCoil("COMPUTE_PRICE"));
            string path = Path.Combine(InDir, "export-test.t1k");
            File.Delete(path);

            var reply = Run(new JObject { ["I_Command"] = "EXPORT_PROJECT", ["I_ExportProjectPath"] = path });

            Assert.Equal(path, (string)reply["exportPath"]);
            // The engine reads its customers from <common documents>/<id>/customers.json; Mono has
            // no common documents folder, so the path is relative to the working folder.
            string home = Directory.CreateDirectory(Path.Combine(InDir, "readback", "9222B68E-D2B0-4A80-A6FC-3EC016F8E267")).Parent.FullName;
            File.WriteAllText(Path.Combine(home, "9222B68E-D2B0-4A80-A6FC-3EC016F8E267", "customers.json"), DemoCustomers);
            string cwd = Directory.GetCurrentDirectory();
            SerializedDataManager manager;
            IDataProvider provider;
            Directory.SetCurrentDirectory(home);
            try
            {
                manager = new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]);
                provider = manager.LoadImmutableData(null);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            var project = manager.LoadProjectFromFile(path, new UserData("a", "b", "c", "t", new Version(1, 0)), provider, true, true, true);
            var he = Assert.Single(project.HeatExchangers.Values);
            Assert.Equal((string)priced["output"][0]["sign"], he.Sign);
            Assert.Equal((decimal)priced["totalPrice"], project.TotalCost);
        }

        [Theory]
        [InlineData("{\"I_Command\": \"FROBNICATE\"}", true, 4)]
        [InlineData("{\"I_Command\": \"INIT\"}", false, 2)]
        public void UnknownCommandsAndFoldersAreRefused(string request, bool goodDir, int code)
        {
            var reply = Run(request, out int rc, goodDir ? InDir : Path.Combine(InDir, "missing"));
            Assert.Equal(1, rc);
            Assert.Equal(code.ToString(), (string)reply["critical_code"]);
        }

        [Fact]
        public void AlteredCustomerIsRefusedAndLeavesTheEngineUninitialized()
        {
            string demo = DemoCustomers;
            // A better cost factor than the one signed.
            string altered = demo.Replace("\"CostFactor\": 3.000", "\"CostFactor\": 1.000");
            Assert.NotEqual(demo, altered);

            var init = Run(new JObject { ["I_Command"] = "INIT", ["I_CustomersJsonData"] = altered }.ToString(), out int rc);
            Assert.Equal(1, rc);
            Assert.Equal("10", (string)init["critical_code"]);
            Assert.Contains("InvalidCustomerCertificate", (string)init["critical_error"]);

            var price = Run(WaterCoil("PRICELIST").ToString(), out rc);
            Assert.Equal(1, rc);
            Assert.Equal("11", (string)price["critical_code"]);

            Init();
            Run(WaterCoil("PRICELIST").ToString(), out rc);
            Assert.Equal(0, rc);

            // Refused records don't price; the signed one stays, and an unknown id is not found.
            decimal Price() { ELTERIA.Interop.Managed.ComputePrice(new[] { TestCoils.WaterCoil() }, out decimal p); return p; }
            decimal signed = Price();
            Assert.Throws<T1000Exception>(() => ELTERIA.Interop.Managed.Initialize("a", "b", "c", "1", altered));
            Assert.Equal(signed, Price());
            Assert.Throws<T1000Exception>(() => ELTERIA.Interop.Managed.SetCustomerDataLocal("1", altered));
            Assert.Equal(signed, Price());
            Assert.Equal("CustomerNotFound", Assert.Throws<T1000Exception>(() => ELTERIA.Interop.Managed.SetCustomerDataLocal("2", demo)).Message);
        }
    }
}
