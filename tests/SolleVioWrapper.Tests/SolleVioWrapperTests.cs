using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolleVioWrapper.Tests
{
    public class SolleVioWrapperTests
    {
        static readonly string Examples = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/SolleVio"));

        static string Request(string name, params (string key, string value)[] changes)
        {
            JObject request = JObject.Parse(File.ReadAllText(Path.Combine(Examples, name + ".json")));
            foreach (var (key, value) in changes)
            {
                if (value == null) request.Remove(key); else request[key] = value;
            }
            return request.ToString();
        }

        static (int code, JToken output) Run(string json)
        {
            string output = "";
            int code = new SolleVioWrapper().ExecuteRequest(json, ref output);
            return (code, JToken.Parse(output));
        }

        static double D(JToken token) => double.Parse(token.ToString().Split(' ')[0], CultureInfo.InvariantCulture);

        /// <summary>Capacity equals the air-side and the water-side heat flow.</summary>
        static JToken CheckBalance(JToken output, double airFlow, double airIn, double waterIn, double waterDensity, double waterCp, bool cooler)
        {
            JToken coil = output["results"][0];
            double capacity = D(coil["capacity"]);
            double water = D(coil["water_flow_rate_m3h"]) / 3600 * waterDensity * waterCp * Math.Abs(D(coil["outlet_water_temperature"]) - waterIn);
            Assert.InRange(water, capacity * 0.95, capacity * 1.05);
            if (!cooler)
            {
                double air = airFlow / 3600 * 1.2 * 1.005 * (D(coil["outlet_air_temperature"]) - airIn);
                Assert.InRange(air, capacity * 0.97, capacity * 1.03);
            }
            else
            {
                Assert.True(D(coil["outlet_air_temperature"]) < airIn && D(coil["wc_water_condensate"]) > 0);
            }
            return coil;
        }

        [Fact]
        public void HeaterFindOptimalBalancesEnergy()
        {
            var (code, output) = Run(Request("heater"));
            Assert.Equal(0, code);
            JToken coil = CheckBalance(output, 3000, -10, 80, 977, 4.19, false);
            Assert.Equal(20.0, D(coil["outlet_air_temperature"]), 1);
            Assert.Equal(0.0, D(coil["price"]));
        }

        [Fact]
        public void CoolerWithGlycolBalancesEnergy()
        {
            var (code, output) = Run(Request("cooler"));
            Assert.Equal(0, code);
            // 30 % ethylene glycol at about 10 °C: 1044 kg/m³, 3.67 kJ/(kg·K).
            JToken coil = CheckBalance(output, 3000, 28, 7, 1044, 3.67, true);
            Assert.StartsWith("H-WQ-", (string)coil["model"]);
        }

        [Fact]
        public void SelectCompactCalculatesCatalogueModel()
        {
            var (code, output) = Run(Request("select_compact"));
            Assert.Equal(0, code);
            JToken coil = CheckBalance(output, 3000, -10, 80, 977, 4.19, false);
            Assert.Equal("H-WH-1095-603-70-01-18-19-02-RT2-ZN-DN15-X", (string)coil["model"]);
        }

        [Fact]
        public void FindAllReturnsEveryCandidate()
        {
            var (code, output) = Run(Request("findall"));
            Assert.Equal(0, code);
            Assert.True((int)output["found_coil_count"] > 1);
            Assert.Equal((int)output["found_coil_count"], ((JArray)output["results"]).Count);
        }

        [Fact]
        public void GetVersionGetFlowCyclesAndTubePosition()
        {
            Assert.Equal("1.0.0.0", (string)Run(Request("getversion")).output["version"]);

            var (code, cycles) = Run(Request("getflowcycles"));
            Assert.Equal(0, code);
            Assert.Contains(5, cycles.ToObject<int[]>());

            var (tubeCode, tubes) = Run(Request("gettubeposition"));
            Assert.Equal(0, tubeCode);
            Assert.Equal(1000, (int)tubes["inner_length"]);
            Assert.Equal(5, (int)tubes["flowcycles"]);
        }

        [Fact]
        public void ExecuteRequestWithFolderUsesThatFolder()
        {
            string output = "";
            int code = new SolleVioWrapper().ExecuteRequestWithFolder(AppDomain.CurrentDomain.BaseDirectory, Request("select_cooler_model"), ref output);
            Assert.Equal(0, code);
            CheckBalance(JToken.Parse(output), 3000, 28, 7, 1044, 3.67, true);

            Assert.Equal(12, new SolleVioWrapper().ExecuteRequestWithFolder("/nonexistent-folder", "{}", ref output));
        }

        [Fact]
        public void CoolerModelByWaterTemperatureWithoutAirTarget()
        {
            var (code, output) = Run(Request("select_cooler_model", ("desired_air_temperature", null)));
            Assert.Equal(0, code);
            // The air target defaults to the inlet air temperature minus 10.
            Assert.Equal(18.0, D(output["results"][0]["outlet_air_temperature"]), 1);
        }

        [Theory]
        [InlineData("air_flow_rate", null, 304)]
        [InlineData("action", "size", 200)]
        [InlineData("model", "H-WHX-1095-603-70-01-18-19-02-RT2-ZN-DN15-X", 410)]
        public void ValidationErrorsAreReturnedAsCodes(string key, string value, int expected)
        {
            var changes = key == "model" ? new[] { ("action", "select"), (key, value) } : new[] { (key, value) };
            var (code, output) = Run(Request("heater", changes));
            Assert.Equal(expected, code);
            Assert.False(string.IsNullOrEmpty((string)output["error"]));
        }

        [Theory]
        [InlineData("{")]
        [InlineData("null")]
        public void UnreadableRequestIsReturnedAsErrorCode(string json)
        {
            var (code, output) = Run(json);
            Assert.Equal(-1, code);
            Assert.False(string.IsNullOrEmpty((string)output["error"]));
        }

        [Fact]
        public void PriceOnlyForKnownUser()
        {
            string database = Path.Combine(Path.GetTempPath(), "sollevio-price-" + Guid.NewGuid().ToString("N") + ".sqlite");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "coils.sqlite"), database);
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                var insert = new SQLiteCommand("INSERT INTO PriceMultipliers VALUES (@user, @code, 9, 5, 4, 4.5, 0.2, 5, 12, 1.1, 1.2, 1.3, 2, 3, 1, 10, 20)", connection);
                insert.Parameters.AddWithValue("@user", "tester");
                insert.Parameters.AddWithValue("@code", BradeRio.Utils.CreateMD5("secret"));
                insert.ExecuteNonQuery();
            }
            try
            {
                var known = Run(Request("select_compact", ("database_path", database), ("username", "tester"), ("user_code", "secret")));
                Assert.True(D(known.output["results"][0]["price"]) > 0);
                var unknown = Run(Request("select_compact", ("database_path", database), ("username", "tester"), ("user_code", "wrong")));
                Assert.Equal(0.0, D(unknown.output["results"][0]["price"]));
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(database);
            }
        }
    }
}
