using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class LccWrapperTests
{
    // A year of 365 days (by default a constant 0 °C and 80 % RH; night is hours 0-5 and 18-23), in the caller's <path>/Locations/<Location> layout.
    private static string Folder(float t = 0, float rh = 80, float nightT = 0, float nightRh = 80)
    {
        var dir = Path.Combine(Path.GetTempPath(), "lcc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Locations"));
        var temp = new JArray();
        var humidity = new JArray();
        for (int m = 1; m <= 12; m++)
        {
            var days = Enumerable.Range(0, DateTime.DaysInMonth(2001, m));
            temp.Add(new JArray(days.Select(_ => new JArray(Enumerable.Range(0, 24).Select(h => h < 6 || h > 17 ? nightT : t)))));
            humidity.Add(new JArray(days.Select(_ => new JArray(Enumerable.Range(0, 24).Select(h => h < 6 || h > 17 ? nightRh : rh)))));
        }
        File.WriteAllText(Path.Combine(dir, "Locations", "Testville"),
            new JObject { ["location"] = "Testville", ["temp"] = temp, ["humidity"] = humidity }.ToString());
        return dir;
    }

    private static JObject Run(string request, string path)
    {
        string output = null;
        Assert.Equal(0, new LccWrapper.LccWrapper().ExecuteRequest(request, ref output, path));
        return JObject.Parse(output);
    }

    private const string Prices = "\"phEfficiency\": 100, \"elPrice\": 0.1, \"Hh\": 40000, \"fuelPrice\": 0.05, \"disPrice\": 0.08, \"phCoolingEf\": 300";

    private static string Request(string period, string averages = "") => @"{ ""Location"": ""Testville"", " + averages + @" ""items"": [
        { ""id"": ""preheating"", ""sectionid"": 1, ""period"": """ + period + @""", " + Prices + @",
          ""obj"": { ""tsaMin"": 16, ""tsaMax"": 20, ""tMax"": 10, ""tea"": 20, ""snt"": 0, ""qv"": 1, ""nVAV"": 1, ""topD"": 4380, ""topN"": 4380 } },
        { ""id"": ""heating"", ""sectionid"": 2, ""system"": ""district"", ""coilType"": ""water"", ""qvCoil"": 0.5, ""pCoil"": 10, ""pDistr"": 20, ""nPump"": 50, ""period"": """ + period + @""", " + Prices + @",
          ""obj"": { ""tsaMin"": 18, ""tsaMax"": 22, ""tMax"": 15, ""tea"": 21, ""snt"": 60, ""qv"": 2, ""nVAV"": 1, ""topD"": 3000, ""topN"": 1000 } },
        { ""id"": ""cooling"", ""sectionid"": 3, ""system"": ""compression"", ""heatSystem"": ""electric"", ""coilType"": ""directexpansion"", ""period"": """ + period + @""", " + Prices + @",
          ""obj"": { ""tMin"": 15, ""tMax"": 30, ""tsaMin"": 16, ""tsaMax"": 18, ""teaMin"": 22, ""teaMax"": 26, ""humsa"": 50, ""qv"": 2, ""nVAV"": 1, ""snt"": 50, ""snx"": 0, ""operationMode"": true, ""topD"": 3000, ""topN"": 1000 } },
        { ""id"": ""humidification"", ""sectionid"": 4, ""system"": ""electric"", ""period"": """ + period + @""", ""PEL"": 1, " + Prices + @",
          ""obj"": { ""xsa"": 0.007, ""tsaMin"": 18, ""tsaMax"": 20, ""tMin"": -20, ""tMax"": 10, ""qv"": 2, ""nVAV"": 1, ""snx"": 0, ""topD"": 3000, ""topN"": 1000 } },
        { ""id"": ""fans"", ""sectionid"": 5, " + Prices + @",
          ""obj"": { ""qv"": 2, ""ne"": 50, ""Pin"": 300, ""Pout"": 200, ""nVAV"": 1, ""top"": 4000 } } ] }";

    [Fact]
    public void ComputesEverySectionOfTheRequest()
    {
        var output = Run(Request("hour"), Folder());

        Assert.Null((string)output["errorMsg"]);
        var items = JArray.Parse((string)output["outputArray"]);
        Assert.Equal(new[] { "PreHeating", "Heating", "Cooling", "Humidification", "Fans" }, items.Select(i => (string)i["name"]));
        // Fans: 2 m3/s * (300 + 200) Pa / (0.5 * 1000) = 2 kW for 4000 h = 8000 kWh at 0.1 per kWh.
        Assert.Equal(8000f, (float)items[4]["kW"], 1);
        Assert.Equal(800f, (float)items[4]["price"], 1);
        // Preheating: at 0 °C the supply is 18 °C, so 1.005 * 1.29228 kg/m3 * 1 m3/s * 17 K = 22.079 kW, all 8760 hours.
        Assert.Equal(22.079f * 8760, (float)items[0]["kW"], 0.001f * 22.079f * 8760);
        Assert.Equal((float)items[0]["kW"] * 0.1f, (float)items[0]["price"], 1f);
        // Cooling never runs below its tMin; humidification runs every hour.
        Assert.Equal(0f, (float)items[2]["kW"]);
        Assert.True((float)items[3]["kW"] > 0);
        Assert.Equal(24, items[0]["priceArray"][0][0].Count());
    }

    [Theory]
    [InlineData("day", 365)]
    [InlineData("week", 53)]
    [InlineData("month", 12)]
    public void SumsThePricesPerPeriod(string period, int sums)
    {
        var items = JArray.Parse((string)Run(Request(period), Folder())["outputArray"]);

        var preheating = items[0]["periodArray"].Select(v => (float)v).ToArray();
        Assert.Equal(sums, preheating.Length);
        Assert.Null(items[0]["priceArray"]);
        if (period != "week")
            Assert.Equal((float)items[0]["price"], preheating.Sum(), (float)items[0]["price"] * 0.001f);
    }

    [Fact]
    public void CustomAveragesReplaceTheWeatherForEveryDayOfTheYear()
    {
        var output = Run(Request("day", @"""AverageTemp"": ""5"", ""AverageHumidity"": ""60"","), Folder());

        Assert.Null((string)output["errorMsg"]);
        var items = JArray.Parse((string)output["outputArray"]);
        Assert.Equal(365, items[0]["periodArray"].Count());
        Assert.Equal("5", (string)JObject.Parse((string)output["inputJSON"])["AverageTemp"]);
    }

    [Fact]
    public void CoolingTakesEachHoursOwnHumidityAndTheMagnusDewPoint()
    {
        // Days 32 °C / 60 % RH, nights 26 °C / 95 % RH; the coil cools to the supply dew point (Magnus, 237.3) + 0.5 K.
        // Price per hour = kW * 0.1 / 3, kW weighted by topD or topN / 4380: day 13.086 sensible + 71.339 latent kW, night 5.518 + 27.247 kW (its own humidity).
        var hours = JArray.Parse((string)Run(Request("hour"), Folder(32, 60, 26, 95))["outputArray"])[2]["priceArray"][0][0];

        Assert.Equal(2.8142f, (float)hours[6], 0.001f);
        Assert.Equal(1.0922f, (float)hours[18], 0.001f);
    }

    [Fact]
    public void CoolingSumsTheReheatOverEveryDayAndNightHour()
    {
        // 20 °C / 80 % RH all year: tsa = 18 - 5/15 * 2 = 17.333, supply dew point (Magnus, humsa 50) 9.2695,
        // air 1.20412 kg/m3, so reheat = 1.20412 * 2 * (17.333 - 1 - 9.2695 + 0.5) = 18.215 kW an hour, weighted by topD or topN / 4380.
        var year = Enumerable.Range(1, 12).Select(m => Enumerable.Range(0, DateTime.DaysInMonth(2001, m)).Select(_ => Enumerable.Repeat(20f, 24).ToArray()).ToArray()).ToArray();
        var cool = new LCC_Calculations.Cooling(new LCC_Calculations.WeatherNorm(year, year.Select(m => m.Select(d => d.Select(_ => 80f).ToArray()).ToArray()).ToArray()))
            { tMin = 15, tMax = 30, tsaMin = 16, tsaMax = 18, teaMin = 22, teaMax = 26, humsa = 50, qv = 2, nVAV = 1, operationMode = true, topD = 3000, topN = 1000 };
        cool.Calculate();

        Assert.Equal(3000 * 18.215f, cool.phreD, 3000 * 18.215f * 0.001f);
        Assert.Equal(1000 * 18.215f, cool.phreN, 1000 * 18.215f * 0.001f);
        Assert.Equal(4000 * 18.215f, cool.phreTotal, 4000 * 18.215f * 0.001f);
    }

    [Fact]
    public void AnItemWithoutSectionIdIsStillComputed()
    {
        var output = Run(Request("hour").Replace(@"""sectionid"": 5, ", ""), Folder());

        Assert.Null((string)output["errorMsg"]);
        var fans = JArray.Parse((string)output["outputArray"])[4];
        Assert.Equal(-1, (int)fans["sectionid"]);
        Assert.Equal(8000f, (float)fans["kW"], 1);
    }

    [Theory]
    [InlineData("Nowhere")]
    [InlineData("")]
    public void AnUnknownOrEmptyLocationAnswersWithAnError(string location)
    {
        var output = Run(Request("hour").Replace("Testville", location), Folder());

        Assert.Equal("No Location found", (string)output["errorMsg"]);
    }
}
