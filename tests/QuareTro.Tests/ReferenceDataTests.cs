using System;
using System.Data;
using System.IO;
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
