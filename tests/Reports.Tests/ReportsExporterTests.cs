using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using AlvaNix;
using DocumentFormat.OpenXml.Packaging;
using ELTERIA.Interop;
using QuareTro;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace Reports.Tests
{
    /// <summary>
    /// The project reports: the last project computed through Managed, exported by
    /// Managed.ExportLastProjectReport, and the PDF through ReportsExporter.Export on a project
    /// built with QuareTro's own classes; shipped data, built-in demo customer.
    /// </summary>
    public class ReportsExporterTests
    {
        private const string CustomersJson = "{\"CustomersData\": [{\"IdCustomer\": \"1\",\"CustomerName\": \"DBM RnD Test\",\"ReferenceCompanies\": \"2\",\"PaymentType\": \"62\",\"WarrantyType\": \"24 months\",\"IdPackingType\": 17,\"PackingPressurizationType\": 0,\"IsPackingHeatTreated\": \"False\",\"CostFactor\": 3.000,\"CostReduction\": 0.000,\"OfferValidity\": \"30 giorni\",\"GoodsRendered\": \"126\",\"Delivery\": \"TBD\",\"Reference\": \"DBM RnD Test\",\"Notes\": \"DBM RnD Test Customer. To be used only for demostrative purposes.\",\"IsCEE\": \"True\",\"PriceExpirationDate\": \"9999/12/31\",\"ValidityExpirationDate\": \"9999/12/31\",\"CertificateSign\": \"EObgD6GFcAXlW6rWcZ+kkHSYdrR47Kmp/qiv0B58qBJcl8+0Q8fSjPAHK7A6yiatjMtkpvr9fJo1N4a3xYIDBqw2WeuPm2sxxTUvkc3mAtL8k/GnZKYg7fx29qj25olGRkApbkZISi3clf0UVtqmRXf3gsdP1PQmRFgfJ5yibRHTXYnOLi9v/lHsh6X79aCJuEkmGhQ+yx7U2InNvpG0luMq9z4igHXOsh20yc4g6TBOrFbO2jLMxYAUj4wBCMW+T1+cRFDv4KzVHO8h4TjA7WNo4ofekvcepc2mMa/561hycUZkFPyZWVdVnJ2k9gTGgMRpVL2ClqmGZRjDgIK3PA==\"}]}";

        private static readonly Lazy<(IDataProvider provider, CustomerData customer, UserData user)> Data = new Lazy<(IDataProvider, CustomerData, UserData)>(() =>
        {
            BaseDataManager.CurrencyRatesUrl = "http://127.0.0.1:1/";
            var manager = new SerializedDataManager(false, ApplicationTypes.Ipc, "Resources", "ELTERIA.db", new string[0]);
            var provider = manager.LoadImmutableData();
            var reader = Utilities.GetCustomerDataReader(CustomersJson);
            reader.Read();
            var customer = new CustomerData(reader, provider.PackingTypes as IDictionary<PackingCode, PackingType>, manager.HeImporterPlugins as IDictionary<string, BaseHeImporterPlugin>, enableSignCheck: true);
            return (provider, customer, new UserData("John", "Doe", "jd@company.example", provider.SystemData.SoftwareName, provider.SystemData.DllVersion));
        });

        private static readonly string OutDir = Path.Combine(Path.GetTempPath(), "Reports.Tests");

        private static ProjectData NewProject() =>
            new ProjectData("P-42", Data.Value.user, Data.Value.provider, Data.Value.customer, "Offer 42", null, Data.Value.customer.CostFactor, Data.Value.customer.CostReduction);

        /// <summary>
        /// A 1000 x 600 mm, 4-row hot water coil (type 2 of the data), validated with its PED
        /// category computed (not priced).
        /// </summary>
        private static HeatExchanger AddWaterCoil(ProjectData project, ProjectType projectType)
        {
            var he = new HeatExchanger(project, Guid.Empty, Data.Value.provider, projectType, type: (HeatExchangerCode)2);
            project.AddHeatExchanger(he);
            he.OrderLineId = 1;
            he.Reference = "AHU1";
            he.RowsCount = 4;
            he.FinnedLength = 1000;
            he.FinnedHeight = 600;
            he.CircuitsCount = 8;
            he.WorkingPosition = he.FilterWorkingPositions().First();
            he.ThermodynamicData.FinsSide.DryAirFlowRate = 5000;
            he.ComputePed();
            he.NormsData.PedCategory = he.NormsData.PedClassification.Category;
            Assert.True(he.Validate(new SortedSet<ValidationOutcome>()));
            return he;
        }

        /// <summary>
        /// The caller's additional texts: the company logo.
        /// </summary>
        private static Dictionary<string, string> CallerTexts()
        {
            Directory.CreateDirectory(OutDir);
            string logo = Path.Combine(OutDir, "logo.png");
            using (var bitmap = new Bitmap(40, 20))
                bitmap.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            return new Dictionary<string, string> { ["CompanyLogoPathValue"] = logo };
        }

        /// <summary>The engine's texts with the caller's, as Managed.ExportLastProjectReport joins them.</summary>
        private static IDictionary<string, string> Texts()
        {
            var texts = QuareTro.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true)
                .Cast<DictionaryEntry>().ToDictionary(r => r.Key.ToString(), r => r.Value.ToString());
            foreach (var text in CallerTexts())
                texts[text.Key] = text.Value;
            return texts;
        }

        private static (string text, List<string> pictures) ReadDocx(string path)
        {
            using (var doc = WordprocessingDocument.Open(path, false))
            {
                var main = doc.MainDocumentPart;
                var roots = new DocumentFormat.OpenXml.OpenXmlElement[] { main.Document.Body }.Concat(main.HeaderParts.Select(v => v.Header));
                string text = string.Join("\n", roots.SelectMany(r => r.Descendants<W.Paragraph>()).Select(p => string.Concat(p.Descendants<W.Text>().Select(t => t.Text))));
                // Pictures that hold an image part of their own.
                var pictures = roots.SelectMany(r => r.Descendants<W.Drawing>())
                    .Where(d => d.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Any())
                    .Select(d => d.Descendants<DW.DocProperties>().First().Description?.Value).ToList();
                return (text, pictures);
            }
        }


        /// <summary>
        /// The last project computed through Managed, reported by Managed: a priced coil as the
        /// detailed or the short quotation, a rated coil as the overview and its thermal sheet
        /// with the 2D drawing Managed renders.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(false, false)]
        [InlineData(true, false)]
        public void ManagedExportsTheLastProjectAsDocx(bool rated, bool detailed)
        {
            Managed.Initialize("John", "Doe", "jd@company.example", "1", CustomersJson);
            decimal price;
            var coil = (rated ? Managed.ComputeThermodynamics(new[] { TestCoils.WaterCoil() }, out price) : Managed.ComputePrice(new[] { TestCoils.WaterCoil() }, out price)).Single();
            string path = Path.Combine(OutDir, $"managed_{rated}_{detailed}.docx");

            Assert.True(Managed.ExportLastProjectReport(path, "", detailed, false, CallerTexts()));

            var (text, pictures) = ReadDocx(path);
            var culture = CultureInfo.InvariantCulture;
            Assert.Contains("DBM RnD Test", text);
            Assert.True(price > 0);
            Assert.Contains(price.ToString("N2", culture), text);
            // The rated capacity, or the inner volume (detailed) or weight (short) the price rests on.
            Assert.Contains((rated ? coil.FinsCapacity : detailed ? coil.InnerVolume : coil.Weight).ToString("0.00", culture), text);
            // The thermal sheet writes the air working pressure in kPa.
            if (rated) Assert.Contains("101.325 kPa", text);
            Assert.DoesNotContain("{", text);
            Assert.Contains(rated ? "HePreview2D" : "CompanyLogo", pictures);
        }

        [Fact]
        public void ThermalSheetWithTheDrawingIsWrittenAsPdf()
        {
            var project = NewProject();
            var he = AddWaterCoil(project, ProjectType.ThermCalc);
            var renderer = new HeRenderer2D();
            renderer.Render(He2DRenderInputs.Create(he));
            var drawings = new Dictionary<Guid, Image> { [he.Id] = renderer.ToBitmap() };
            string pdf = Path.Combine(OutDir, "thermal.pdf");

            ReportsExporter.Export(project, CultureInfo.InvariantCulture, ReportExportMode.Pdf, Texts(), pdf, null, false, false, true,
                new Dictionary<Guid, Image>(), drawings, new Dictionary<Guid, Image>());

            using (var read = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                string text = string.Join(" ", read.GetPages().Select(p => p.Text));
                Assert.Contains("DBMRnDTest", text.Replace(" ", ""));
                Assert.Contains("AHU1", text);
                Assert.Contains(read.GetPages(), p => p.GetImages().Any());
            }
        }

        /// <summary>
        /// Exhaust nodes sit above the pump (and the merger) and supply nodes below the pump, with two
        /// roots and with three.
        /// </summary>
        [Fact]
        public void RecoveryGraphKeepsExhaustAbovePumpAboveSupply()
        {
            var rs = new RecoverySystem(NewProject(), Data.Value.provider, 0);
            var builder = new RecoverySystemGraphBuilder(rs, "Arial", 24);
            string Kind(Microsoft.Msagl.Drawing.Node n) => n.UserData is RsGraphId id ? (id.isSupply ? "S" : "E") : n.Id;
            string Layers() => string.Join(" ", builder.Graph.LayerConstraints.UpDownConstraints.Select(c => Kind(c.upper) + ">" + Kind(c.lower)).Distinct().OrderBy(v => v, StringComparer.Ordinal));

            Assert.Equal("E>Pump Pump>S", Layers());
            rs.AddParallelHeatExchanger(rs.Supplies.First().Key);
            builder.RebuildGraph();
            Assert.Equal("E>Merger E>Pump Pump>S", Layers());
        }

        /// <summary>A run-around recovery coil of the shipped recovery geometry, glycol on the tubes side.</summary>
        private static HeatExchangerInputs RecoveryCoil(double airInletTemp)
        {
            var coil = TestCoils.WaterCoil();
            coil.GeometryType = GeometryType.R27;
            coil.HeatExchangerType = HeatExchangerCode.ACQUA;
            coil.InternalFluidCode = InternalVectorCode.EthilGlycol;
            coil.FinsShape = FinsShapes.Parallel;
            coil.RowsCount = 6;
            coil.CircuitsCount = 12;
            coil.FinnedHeight = 600;
            coil.DimensioningType = DimensioningType.Automatic;
            coil.FinsInletTemp = airInletTemp;
            coil.TubesSecondInputType = InputType.FlowRate;
            coil.TubesGlycolPercType = GlycolPercType.ByMass;
            coil.TubesMixtureConcentration = 30;
            coil.TubesFlowRateUnit = TubesFlowRateUnit.KgPerHour;
            coil.TubesFlowRate = 2500;
            coil.TubesMaxPressureDrop = 120;
            return coil;
        }

        [Fact]
        public void ManagedExportsTheLastRecoverySystemWithItsGraph()
        {
            Managed.Initialize("John", "Doe", "jd@company.example", "1", CustomersJson);
            var rs = Managed.ComputeRecoverySystems(new[] { new RecoverySystemInputs { CalculationGoal = RsCalculationGoal.Rating, MinimumEfficiency = 0,
                Supplies = new[] { RecoveryCoil(-5) }, Exhausts = new[] { RecoveryCoil(22) } } }, out _).Single();
            string path = Path.Combine(OutDir, "managed_rs.docx");

            Assert.True(Managed.ExportLastProjectReport(path, "", false, false, CallerTexts()));

            var (text, pictures) = ReadDocx(path);
            var supply = rs.Supplies.Single();
            Assert.Contains("DBM RnD Test", text);
            Assert.Contains(rs.Efficiency.ToString("0") + " %", text);
            Assert.Contains($"[LxHxP] {supply.OverallLength}x{supply.OverallHeight}x{supply.OverallDepth}", text);
            // Drawn by Managed for the completed recovery system.
            Assert.Contains("GraphImg", pictures);
        }
    }
}
