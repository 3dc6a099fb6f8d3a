using Newtonsoft.Json.Linq;
using Xunit;

namespace MiviRia.Tests
{
    public class MiviRiaTests
    {
        private static JObject Run(bool combi, double exhaustIn)
        {
            var m = new MiviRia
            {
                Combi = combi, si = true, plateDistance = 3, packageWidth = 600, airPressure = 101325,
                airVolume_supplyIn = 2000, airVolume_exhaustIn = 2000,
                temperature_supplyIn = -5, relHumidity_supplyIn = 80,
                temperature_exhaustIn = exhaustIn, absHumidity_exhaustIn = 6,
            };
            string outStr = "";
            Assert.Equal(0, m.ExecuteRequest("", ref outStr));
            return JObject.Parse(outStr);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Request_CarriesInputsAndOutletsFollowingFromThem(bool combi)
        {
            JObject cool = Run(combi, 18), warm = Run(combi, 24);

            Assert.Equal(600.0, (double)warm["packageWidth"]);
            Assert.Equal(24.0, (double)warm["temperature_exhaustIn"]);
            Assert.Equal(6.0, (double)warm["absHumidity_exhaustIn"]);
            // warmer exhaust -> warmer supply out; supply and exhaust stay between the inlet temperatures
            Assert.True((double)warm["temperature_supplyOut"] > (double)cool["temperature_supplyOut"]);
            Assert.InRange((double)warm["temperature_supplyOut"], -5.0, 24.0);
            Assert.InRange((double)warm["temperature_exhaustOut"], -5.0, 24.0);
            // the plates pass no moisture to the supply air
            Assert.Equal((double)warm["absHumidity_supplyIn"], (double)warm["absHumidity_supplyOut"], 9);
        }
    }
}
