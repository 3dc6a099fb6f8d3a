using System;
using System.Data;
using System.IO;
using System.Linq;
using AlvaNix;
using QuareTro;
using Xunit;

namespace QuareTro.Tests
{
    public class ReferenceDataTests
    {
        static ReferenceDataTests()
        {
            // The daily currency rates are not fetched in tests.
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
        }

        /// <summary>
        /// Exposes the data manager's parameterised query calls.
        /// </summary>
        private sealed class ProbeManager : SerializedDataManager
        {
            public ProbeManager() : base(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]) { }

            public object Scalar(string query, params (Type, string, object)[] namedParams) => ExecScalar(query, namedParams);

            public IDataReader Query(string query, params (Type, string, object)[] namedParams) => ExecQuery(query, namedParams);
        }

        [Fact]
        public void ShippedDataLoadsTheProvider()
        {
            var provider = new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData();

            // The demo customer's packing type: it is read as 17, which CustomerData then takes
            // as NoInspectionDocument.
            Assert.True(provider.PackingTypes.ContainsKey((PackingCode)17));
            Assert.True(provider.PackingTypes.ContainsKey(PackingCode.NoInspectionDocument));
            Geometry geometry = provider.Geometries[GeometryType.P40];
            Assert.NotNull(geometry.DefaultFin);
            Assert.NotNull(geometry.DefaultTube);
            Assert.Same(geometry.DefaultTube.DefaultFrameMetalSheet, provider.MetalSheets[geometry.DefaultTube.DefaultFrameMetalSheet.StockCode]);
            Assert.True(provider.InternalFluids[InternalVectorCode.Water].IsMonoPhase);
            Assert.False(provider.InternalFluids[InternalVectorCode.R410A].IsMonoPhase);
            Assert.Equal("1.0.0.0", provider.SystemData.DbVersion.ToString());
        }

        private static readonly InternalVectorCode[] WaterAndGlycols = { InternalVectorCode.Water, InternalVectorCode.EthilGlycol, InternalVectorCode.PropilGlycol };
        private static readonly InternalVectorCode[] ThermalOils = { InternalVectorCode.Therminol54, InternalVectorCode.Therminol66, InternalVectorCode.TherminolD12 };
        private static readonly InternalVectorCode[] Refrigerants = { InternalVectorCode.R410A, InternalVectorCode.R407C, InternalVectorCode.R134A,
            InternalVectorCode.R404A, InternalVectorCode.R407F, InternalVectorCode.Ammonia, InternalVectorCode.R744, InternalVectorCode.R32, InternalVectorCode.R290,
            InternalVectorCode.R448A, InternalVectorCode.R449A, InternalVectorCode.R507, InternalVectorCode.R513A, InternalVectorCode.R1234YF, InternalVectorCode.R1234ZEe };

        /// <summary>
        /// Every coil type the thermal solvers rate takes the fluids Renneren computes for it: the
        /// fluid is in the data (else InvalidInternalFluid), the type has its defaults for it and
        /// working positions of its group (else WorkingPositionNotFound), and the fluid's sign is a
        /// text key of the reports.
        /// </summary>
        [Theory]
        [InlineData(HeatExchangerCode.ACQUA, false, false)]
        [InlineData(HeatExchangerCode.AIR_CHW_COIL, false, false)]
        [InlineData(HeatExchangerCode.AIR_HTD_COIL, true, false)]
        [InlineData(HeatExchangerCode.AIR_HGW_COIL, true, false)]
        [InlineData(HeatExchangerCode.DX_CLG_COIL_A, false, true)]
        [InlineData(HeatExchangerCode.DX_HTD_COIL_A, false, true)]
        [InlineData(HeatExchangerCode.DX_HTD_COIL_B, false, true)]
        [InlineData(HeatExchangerCode.REVERSIBLE_HP, false, true)]
        public void RatedTypesTakeTheirFluids(HeatExchangerCode code, bool takesThermalOils, bool isRefrigerantCoil)
        {
            var provider = new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]).LoadImmutableData();
            HeatExchangerType type = provider.HeatExchangerTypes[code];
            var fluids = isRefrigerantCoil ? Refrigerants : takesThermalOils ? WaterAndGlycols.Concat(ThermalOils) : WaterAndGlycols;

            foreach (var fluid in fluids.Select(v => provider.InternalFluids[v]))
            {
                Assert.Contains(fluid, type.SupportedInternalFluids);
                Assert.NotNull(QuareTro.Properties.Resources.ResourceManager.GetString(fluid.Sign));
            }
            Assert.Contains(type.DefaultIntFluid, type.SupportedInternalFluids);
            Assert.Contains(provider.WokingPositions.Values, v => v.HeatExchangerGroup == type.Group && v.IsCounterflow);
            // The reversible coil's condensing side works at its position with the inlet and the flow reversed.
            if (type.IsReversibleCoil)
                foreach (var wp in provider.WokingPositions.Values.Where(v => v.HeatExchangerGroup == type.Group))
                    Assert.Contains(provider.WokingPositions.Values, v => v.HeatExchangerGroup == provider.HeatExchangerTypes[HeatExchangerCode.CondReversible].Group
                        && v.Type == wp.Type && v.HeadersOrientation == wp.HeadersOrientation && v.IsTopInlet != wp.IsTopInlet && !v.IsCounterflow);
        }

        [Fact]
        public void QueryParametersRoundTrip()
        {
            var manager = new ProbeManager();

            Assert.Equal("S01CU9535", manager.Scalar("SELECT StockCode FROM STOCK_TUBES_VIEW WHERE OD = @OD AND MaterialType = @Material",
                (typeof(double), "OD", 9.52), (typeof(int), "@Material", (int)MaterialType.Copper)));
            Assert.Null(manager.Scalar("SELECT StockCode FROM STOCK_TUBES_VIEW WHERE OD = @OD", (typeof(double), "OD", 12.0)));
            using (IDataReader reader = manager.Query("SELECT @Text AS Echo", (typeof(string), "Text", "it's")))
            {
                Assert.True(reader.Read());
                Assert.Equal("it's", reader["Echo"]);
            }
        }

        [Fact]
        public void MissingDataFileIsReported()
        {
            var e = Assert.Throws<FileNotFoundException>(() => new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "Missing.db", new string[0]));
            Assert.EndsWith("Missing.db", e.FileName);
        }
    }
}
