using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using DalviLio;
using DalviLio.OpenHVAC.MediaPadEvaporative;
using Xunit;

namespace DalviLio.Tests
{
    // One class: the TextData.txt test changes the working folder.
    public class DalviLioTests : IDisposable
    {
        private static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fisaircalcva.txt");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "DalviLioTests_" + Guid.NewGuid().ToString("N"));

        public DalviLioTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        private static void Main(params string[] args)
        {
            typeof(DataOutV2).Assembly.GetType("DalviLio.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        private string Write(object o, string name)
        {
            var path = Path.Combine(_dir, name);
            using (var fs = File.Create(path)) new XmlSerializer(o.GetType()).Serialize(fs, o);
            return path;
        }

        private static T Read<T>(string path)
        {
            using (var fs = File.OpenRead(path)) return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
        }

        private static DataIn Hef2(double airFlow = 2500) => new DataIn
        {
            Model = "HEF2E", PadThickness = 75, AvailableWidth = 700, AvailableHeight = 700,
            AirFlow = airFlow, DryBulbTemperature = 30, RelativeHumidity = 30
        };

        private static double Pws(double t) => 610.94 * Math.Exp(17.625 * t / (t + 243.04));

        [Fact]
        public void Hef2_SizesModuleFromArguments()
        {
            var outPath = Path.Combine(_dir, "out.xml");
            Main("pwd", DataFile, Write(Hef2(), "in.xml"), outPath, "CalculateHef2E");

            var o = Read<DataOutV2>(outPath);
            Assert.Equal(0, o.ErrorCode);
            // Adiabatic: the wet-bulb temperature holds, the air cools towards it and takes up water.
            Assert.Equal(o.InWetBulbTemp, o.OutWetBulbTemp, 1);
            Assert.Equal(30 - o.EfficiencySat * (30 - o.InWetBulbTemp), o.OutDryBulbTemp, 6);
            Assert.True(o.OutAbsoluteHumidity > o.InAbsoluteHumidity);
            var pw = 101325 * (o.OutAbsoluteHumidity / 1000) / (0.621945 + o.OutAbsoluteHumidity / 1000);
            Assert.Equal(100 * pw / Pws(o.OutDryBulbTemp), o.OutRelativeHumidity, 3);
            // Energy balance: the enthalpy rises only by that of the water evaporated at the wet bulb.
            var h = new Func<double, double, double>((t, w) => 1.006 * t + w / 1000 * (2501 + 1.86 * t));
            var water = (o.OutAbsoluteHumidity - o.InAbsoluteHumidity) / 1000 * 4.186 * o.InWetBulbTemp;
            Assert.Equal(h(30, o.InAbsoluteHumidity) + water, h(o.OutDryBulbTemp, o.OutAbsoluteHumidity), 2);
            // Pads fit the available size and carry the air flow.
            // Pads 300 mm wide: their faces make up the effective surface.
            Assert.Equal(o.EffectiveSurface, (300 * o.N300 + 400 * o.N400 + 500 * o.N500 + 600 * o.N600) * 0.3 / 1000, 9);
            Assert.True(o.CassettesHeight < o.AvailableHeight && o.EffectiveSurface < 0.7 * 0.7);
            Assert.Equal(2500 / 3600.0 / o.EffectiveSurface, o.FaceVelocity, 6);
            Assert.Equal(o.PanelPressureDrop + o.DropletEliminatorPressureDrop, o.TotalPressureDrop, 6);
            Assert.True(o.IncludeDropletEliminator);
        }

        [Fact]
        public void Hef2_RunsFromTextDataWithoutArguments()
        {
            Write(Hef2(), "in.xml");
            File.WriteAllLines(Path.Combine(_dir, "TextData.txt"), new[] { "pwd", DataFile, "in.xml", "out.xml", " calculatehef2e " });
            var cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = _dir;
                Main();
            }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.Equal(0, Read<DataOutV2>(Path.Combine(_dir, "out.xml")).ErrorCode);
        }

        [Theory]
        [InlineData("<MustBeVDI>1</MustBeVDI>", true)]
        [InlineData("<MustBeVDI>yes</MustBeVDI>\n<MustBeVDI>1</MustBeVDI>", true)]
        [InlineData("<MustBeVDI>0</MustBeVDI>", false)]
        [InlineData("", false)]
        public void Hef2_MustBeVdiIsReadFromTheRawLines(string line, bool vdi)
        {
            var inPath = Write(Hef2(), "in.xml");
            File.WriteAllText(inPath, File.ReadAllText(inPath).Replace("</DataIn>", line + "\n</DataIn>"));
            Main("pwd", DataFile, inPath, Path.Combine(_dir, "out.xml"), "CALCULATEHEF2E");
            var o = Read<DataOutV2>(Path.Combine(_dir, "out.xml"));
            Assert.Equal(vdi, o.IsVDI);
            Assert.Equal(vdi, o.ProductCode.EndsWith("V"));
            Assert.Equal(vdi ? 1 : 0, o.Ac011);
        }

        [Fact]
        public void Hef2_ErrorPaths()
        {
            var inPath = Write(Hef2(), "in.xml");
            var outPath = Path.Combine(_dir, "out.xml");
            Main("pwd", DataFile, inPath, outPath, "NOSUCHMODE");
            Assert.False(File.Exists(outPath));

            Main("pwd", Path.Combine(_dir, "missing.txt"), inPath, outPath, "CALCULATEHEF2E");
            Assert.Contains("missing.txt", Read<DataOut>(outPath).ErrorDescription);

            Main("pwd", DataFile, Write(Hef2(airFlow: 10000), "big.xml"), outPath, "CALCULATEHEF2E");
            Assert.Equal(5, Read<DataOutV2>(outPath).ErrorCode);

            var small = Hef2();
            small.AvailableHeight = 450;
            Main("pwd", DataFile, Write(small, "small.xml"), outPath, "CALCULATEHEF2E");
            Assert.Equal(4, Read<DataOutV2>(outPath).ErrorCode);
        }

        private static T Steam<T>(T d) where T : DiphusairDataInBase
        {
            d.Airflow = 2000;
            d.InletDryBulbTemp = 20;
            d.UseInletAbsoluteHumidity = true;
            d.InletAbsoluteHumidity = 5;
            d.LoadCalculationMode = "OutputAbsoluteHumidity";
            d.TargetAbsoluteHumidity = 8;
            d.AvailableWidth = 1200;
            d.AvailableHeight = 1000;
            return d;
        }

        // Dry air flow at sea level times the humidity ratio rise, kg/h.
        private static readonly double HandLoad = 2.0 * 101325 / (287.042 * 293.15 * (1 + 1.607858 * 0.005)) * 0.003 * 3600;

        private T Run<T>(object dataIn, string mode)
        {
            var outPath = Path.Combine(_dir, "steam.xml");
            Main("pwd", DataFile, Write(dataIn, "steamIn.xml"), outPath, mode);
            return Read<T>(outPath);
        }

        [Fact]
        public void Boiler_SizesDistributorAndValve()
        {
            var o = Run<DiphusairDataOutBoiler>(Steam(new DiphusairDataInBoiler { OptionFc = 1 }), "CALCULATEDIPHUSAIRBOILER");
            Assert.Equal(0, o.ErrorCode);
            Assert.Equal(HandLoad, o.LoadValueKgph, 6);
            Assert.Equal(8, o.OutletAbsoluteHumidity, 6);
            Assert.Equal("MT2", o.DiphusairType);
            // Kv = 26.5 kg/h / (12 * 3.01 bar abs) = 0.73: the smallest flanged kit.
            Assert.Equal("VKF016E", o.ValveKitCode);
            Assert.Equal(2, o.SteamPressure);
            Assert.True(o.AbsorptionDistance <= 2000 && o.TemperatureIncrease > 0);
            Assert.Equal(420 + 60 * 4 + 690 + 620, o.TotalPrice, 6);
        }

        [Fact]
        public void Electric_SelectsGeneratorForLoadWithCondensates()
        {
            var o = Run<DiphusairDataOutElectric>(Steam(new DiphusairDataInElectric { CompensateForDispersionLosses = true, SteamHoseLength = 3 }), "CALCULATEDIPHUSAIRELECTRIC");
            Assert.Equal(0, o.ErrorCode);
            Assert.Equal(HandLoad * 1.05, o.LoadValueKgph, 6);
            Assert.Equal(0.3, o.SteamHoseCondensateKgph, 6);
            Assert.True(o.LoadValueWithCondensatesKgph > o.LoadValueKgph + 0.3);
            Assert.Equal("EB45", o.SteamGeneratorModel);
            Assert.Equal(1, o.SteamGeneratorQuantity);
            Assert.Equal(2, o.SteamInletsNumber);
            Assert.Equal("-", o.SteamGeneratorFanUnitWallMounted);
        }

        [Fact]
        public void HeatExchanger_SizesPrimaryWaterFlow()
        {
            var o = Run<DiphusairDataOutHeatExchanger>(Steam(new DiphusairDataInHeatExchanger()), "CALCULATEDIPHUSAIRHEATEXCHANGER");
            Assert.Equal(0, o.ErrorCode);
            Assert.Equal(HandLoad, o.LoadValueKgph, 6);
            var kw = o.LoadValueWithCondensatesKgph * (2676 - 4.186 * 10) / 3600;
            Assert.Equal("HXA040C", o.HeatExchangerProductCode);
            Assert.Equal((int)Math.Round(kw / (4.186 * 20) * 60), o.AscQintLperMin);
            Assert.Equal(125, o.AscWorkingTemp);
        }

        [Theory]
        [InlineData("Boiler", 3)]
        [InlineData("Electric", 4)]
        [InlineData("HeatExchanger", 5)]
        [InlineData("UnknownMode", 1)]
        [InlineData("UnknownModel", 2)]
        [InlineData("MissingDataFile", -1)]
        public void Steam_InputThatCannotBeSized(string which, int code)
        {
            DiphusairDataInBase d = Steam(new DiphusairDataInBoiler());
            if (which == "Boiler") d.AvailableWidth = d.AvailableHeight = 400;
            if (which == "Electric") { d = Steam(new DiphusairDataInElectric()); d.TargetAbsoluteHumidity = 17; }
            if (which == "HeatExchanger") d = Steam(new DiphusairDataInHeatExchanger { AscWorkingTemp = 95 });
            if (which == "UnknownMode") d.LoadCalculationMode = "Other";
            if (which == "UnknownModel") d.HumidifierModel = "MT9";
            var mode = "CALCULATEDIPHUSAIR" + d.GetType().Name.Substring("DiphusairDataIn".Length).ToUpper();
            var outPath = Path.Combine(_dir, "steam.xml");
            Main("pwd", which == "MissingDataFile" ? Path.Combine(_dir, "missing.txt") : DataFile, Write(d, "steamIn.xml"), outPath, mode);
            var o = (DiphusairDataOutBase)new XmlSerializer(d is DiphusairDataInBoiler ? typeof(DiphusairDataOutBoiler) : d is DiphusairDataInElectric ? typeof(DiphusairDataOutElectric) : typeof(DiphusairDataOutHeatExchanger)).Deserialize(new StringReader(File.ReadAllText(outPath)));
            Assert.Equal(code, o.ErrorCode);
            Assert.True(o.HasError());
        }
    }
}
