using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using braretia.Eng.Renrorix;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SPROWrapper.Tests
{
    public class SPROWrapperTests
    {
        // The wrapper answers both commands in one status: the first JSON object for inStr, the second for outStr.
        private static JObject[] Run(string inStr, string outStr)
        {
            string status = "";
            Assert.Equal(0, new SPROWrapper().ExecuteRequest(ref inStr, ref outStr, ref status));
            var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(status)) { SupportMultipleContent = true };
            var list = new List<JObject>();
            while (reader.Read())
                list.Add(JObject.Load(reader));
            return list.ToArray();
        }

        private static string Startup(string key, string path) =>
            new JObject { ["CMD"] = "STARTUP", ["ProgKey"] = key, ["UserName"] = "u", ["Password"] = "", ["DataPath"] = path, ["Expert"] = -1 }.ToString();

        [Theory]
        [InlineData("", "ER0001")]                 // no key
        [InlineData("5A3C9F01B2E4D7", "ER0003")]   // data path missing
        [InlineData("5A3C9F01B2E4D7", "ER9999")]   // made-up key: not in the key's form
        public void Startup_is_refused_with_the_engines_code(string key, string code)
        {
            string path = code == "ER0003" ? "/no/such/folder" : Path.GetTempPath();
            var r = Run(Startup(key, path), "{ \"CMD\": \"GETVERSION\" }");
            Assert.Equal(code, (string)r[0]["RState"]);
            Assert.Equal("ER9101", (string)r[1]["RState"]);
        }

        [Theory]
        [InlineData("{ \"CMD\": \"GETVERSION\" }")]
        [InlineData("{ \"CMD\": \"GETFIELDS\", \"Mode\": \"ELH\" }")]
        [InlineData("{ \"CMD\": \"CALCULATE\", \"BatchMode\": 0, \"Family\": \"ELH\", \"V\": 3000, \"T1\": 5, \"T2\": 25 }")]
        [InlineData("{ \"CMD\": \"READRESULT\", \"Index\": 1 }")]
        [InlineData("{ \"CMD\": \"CLEARCACHE\" }")]
        public void Commands_behind_the_refused_startup_answer_ER9101(string command)
        {
            var r = Run(Startup("5A3C9F01B2E4D7", Path.GetTempPath()), command);
            Assert.Equal("ER9101", (string)r[1]["RState"]);
            Assert.Equal("STARTUP Not executed, please startup first the engine", (string)r[1]["RInfo"]);
        }

        [Fact]
        public void Getfields_lists_the_input_fields_by_their_real_names()
        {
            var fields = ((string)JObject.Parse(EngineHelper.GetFields(JObject.Parse("{ \"Mode\": \"elh\" }"), true))["SFields"]).Split(';');
            Assert.Contains("I_OptPTC", fields);
            Assert.DoesNotContain("I_OpPTC", fields);
            Assert.Equal("I_BMode", fields[0]);
            Assert.Equal("O_RArgs", fields[fields.Length - 1]);
            Assert.Equal("ER0007", (string)JObject.Parse(EngineHelper.GetFields(JObject.Parse("{ \"Mode\": \"EJS\" }"), true))["RState"]);
            Assert.Equal("ER0006", (string)JObject.Parse(EngineHelper.GetFields(JObject.Parse("{ \"Mode\": \"ELH\" }"), false))["RState"]);
        }

        [Fact]
        public void Shutdown_twice()
        {
            var r = Run("{ \"CMD\": \"SHUTDOWN\" }", "{ \"CMD\": \"SHUTDOWN\" }");
            Assert.Equal("ER9101", (string)r[0]["RState"]);
            Assert.Equal("ER9101", (string)r[1]["RState"]);
            Assert.Equal("OK", (string)JObject.Parse(EngineHelper.Shutdown())["RState"]);
            Assert.Equal("OK", (string)JObject.Parse(EngineHelper.Shutdown())["RState"]);
        }

        [Fact]
        public void Product_key_keeps_its_zero_padding()
        {
            Singleton.GetInstance().ParamRENRORIX = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase)
            {
                ["KEY_PROD_ELH"] = "ELH", ["KEY_CTRL"] = "NO;NV;TS", ["KEY_SUPP"] = "230V;400V", ["KEY_FRAMEMAT"] = "GA;SS",
                ["KEY_FRAMETP"] = "F1;F2", ["KEY_GLANDTP"] = "M20;M25", ["KEY_IPCLASS"] = "IP43;IP54", ["KEY_ICONSIDE"] = "L;R",
            };
            var worker = new WorkerELH();
            Assert.True(worker.Startup());
            var ds = new IDatasetELH
            {
                OProduct = "ELH", ICtrlType = 1, ODimWext = 850, ODimHext = 400, ODimDext = 95, OCap = 9, OSteps = 2, ISupID = 2,
                IOptPTC = 1, OOptTS = "T1", OFrameTp = 1, OFrameT = 5, OFrameB = 5, OFrameS = 7, ODimCB = 50, OHSink = 1,
                ORowsH = 10, ORowsD = 3, ONoElmA = 2, OCuElmA = 24, ONoElmB = 1, OCuElmB = 30, IGlPos = "A", IConSide = 1,
            };
            typeof(WorkerELH).GetMethod("CreateELHKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(worker, new object[] { ds });
            Assert.Equal("ELH NV 0850x0400x0095 09kW(S2)(P2) 400V PTC T1 GA-F1-05-05-07-050 1-10.3 2A24+1B30 M20 A IP43 R", ds.OPKey);
        }

        [Fact]
        public void Price_sheet_gets_the_frame_type_that_was_chosen()
        {
            string file = Path.Combine(Path.GetTempPath(), "ELHPrice" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                package.Workbook.Worksheets.Add("Interface").Cells["F3"].Formula = "1+1";
                package.SaveAs(new FileInfo(file));
            }
            var singleton = Singleton.GetInstance();
            singleton.PPriceELH = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.Open(file).Worksheets["Interface"];
            singleton.RebELH = new double[3];
            singleton.ParamRENRORIX = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase)
            {
                ["KEY_PROD_ELH"] = "ELH", ["KEY_CTRL"] = "NO;NV", ["KEY_FRAMETP"] = "F1;F2", ["KEY_FRAMEMAT"] = "GA;SS", ["KEY_BARMAT"] = "AL;SS",
                ["KEY_GLANDTP"] = "M20;M25", ["KEY_IPCLASS"] = "IP43;IP54", ["KEY_ICONSIDE"] = "L;R", ["TempOutRanges"] = "40;60",
            };
            var worker = new WorkerELH();
            Assert.True(worker.Startup());
            // Frame type 0 asks for the product's standard, which the selection set to frame type 2.
            var ds = new IDatasetELH { OFamily = "ELH", OProduct = "ELH", IFrameTp = 0, OFrameTp = 2 };
            Assert.True(worker.GetPriceAndWeight(ref ds));
            Assert.Equal("F2", singleton.PPriceELH.Cells["B19"].Value);
            Assert.Equal(2.0, ds.OPrice);
        }

        [Fact]
        public void First_fit_puts_two_cuts_and_their_gap_into_one_exact_bar()
        {
            // 45 + 10 + 45 fills a 100 bar exactly.
            var optimizer = new RowOptimizer { CutGap = 10, BinHeight = 100, Elements = new[] { 45, 45 }, Algorithm = RowOptimizer.BinPackingAlgorithm.FirstFit };
            optimizer.Go();
            Assert.Equal(new[] { new[] { 45, 45 } }, optimizer.Result);
        }

        [Theory]
        [InlineData(20, 0.5, 7.26)]     // chart values at 101.325 kPa, g/kg
        [InlineData(25, 0.5, 9.88)]
        [InlineData(30, 0.6, 16.04)]
        [InlineData(-10, 1.0, 1.60)]    // over ice
        public void Mollier_humidity_ratio_matches_the_chart(double t, double rh, double x)
        {
            double ratio = CMollier.HumidRatio(t, 101.325, 3, rh, CMollier.MOL_TEMPERATURE.molCelsius);
            Assert.InRange(ratio, x - 0.03, x + 0.03);
            Assert.InRange(CMollier.Humidity(t, 101.325, 5, ratio, CMollier.MOL_TEMPERATURE.molCelsius), rh - 0.001, rh + 0.001);
        }
    }
}
