using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using AlvaNix;
using DocumentFormat.OpenXml.Packaging;
using QuareTro;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace Reports.Tests
{
    /// <summary>
    /// The project reports through ReportsExporter.Export, on a project built with QuareTro's own
    /// classes from the shipped data and the built-in demo customer.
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
        /// category computed. Its cost stays at the engine's placeholder: ComputeCost needs data
        /// the shipped ELTERIA.sql does not hold yet.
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
        /// The engine's texts as Managed.ExportLastProjectReport reads them, with the caller's
        /// additional texts: the logo, and texts for names the shipped data and enums produce that
        /// Resources.resx has no entry for.
        /// </summary>
        private static IDictionary<string, string> Texts()
        {
            var texts = QuareTro.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true)
                .Cast<DictionaryEntry>().ToDictionary(r => r.Key.ToString(), r => r.Value.ToString());
            Directory.CreateDirectory(OutDir);
            string logo = Path.Combine(OutDir, "logo.png");
            using (var bitmap = new Bitmap(40, 20))
                bitmap.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            texts["CompanyLogoPathValue"] = logo;
            foreach (var name in new[] { "STANDARD", "II", "H2O", "AIR", "WithFolders", "GAS_ISO_228_G1", "MEG" })
                texts[name] = name;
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

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PriceListReportIsWrittenAsDocx(bool detailed)
        {
            var project = NewProject();
            var he = AddWaterCoil(project, ProjectType.PriceList);
            string path = Path.Combine(OutDir, $"pricelist_{detailed}.docx");
            var culture = CultureInfo.InvariantCulture;

            ReportsExporter.Export(project, culture, ReportExportMode.Docx, Texts(), path, null, detailed, false, true,
                new Dictionary<Guid, Image>(), new Dictionary<Guid, Image>(), new Dictionary<Guid, Image>());

            var (text, pictures) = ReadDocx(path);
            Assert.Contains("DBM RnD Test", text);
            Assert.Contains("Offer 42", text);
            // The unit price, and the coil's sign with its computed tubes and circuits.
            Assert.Contains(he.TotalCost.ToString("N2", culture), text);
            Assert.Contains(he.Sign.Trim(), text);
            Assert.Contains("24T", he.Sign);
            Assert.DoesNotContain("{", text);
            Assert.DoesNotContain("<PkgCostSection>", text);
            Assert.Contains("CompanyLogo", pictures);
        }

        [Fact]
        public void ThermalSheetWithTheDrawingIsWrittenAsPdf()
        {
            var project = NewProject();
            var he = AddWaterCoil(project, ProjectType.ThermCalc);
            var renderer = new HeRenderer2D();
            renderer.Render(He2DRenderInputs.Create(he));
            var drawings = new Dictionary<Guid, Image> { [he.Id] = renderer.ToBitmap() };
            string docx = Path.Combine(OutDir, "thermal.docx"), pdf = Path.Combine(OutDir, "thermal.pdf");

            ReportsExporter.Export(project, CultureInfo.InvariantCulture, ReportExportMode.Docx, Texts(), docx, null, false, false, true,
                new Dictionary<Guid, Image>(), drawings, new Dictionary<Guid, Image>());
            ReportsExporter.Export(project, CultureInfo.InvariantCulture, ReportExportMode.Pdf, Texts(), pdf, null, false, false, true,
                new Dictionary<Guid, Image>(), drawings, new Dictionary<Guid, Image>());

            Assert.Contains("HePreview2D", ReadDocx(docx).pictures);
            using (var read = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                string text = string.Join(" ", read.GetPages().Select(p => p.Text));
                Assert.Contains("DBMRnDTest", text.Replace(" ", ""));
                Assert.Contains("AHU1", text);
                Assert.Contains(read.GetPages(), p => p.GetImages().Any());
            }
        }

        [Fact]
        public void RecoverySystemReportHoldsItsGraph()
        {
            var project = NewProject();
            var rs = new RecoverySystem(project, Data.Value.provider, 0) { Description = "RS-7" };
            project.AddRecoverySystem(rs);
            // Reported only once its calculation has completed (the status the solver sets).
            foreach (var he in rs.Graph.Keys)
                he.CalculationStatus = CalculationStatus.Completed;
            var graphs = RsRenderer2D.RenderRecoverySystemsGraph(rs);
            string path = Path.Combine(OutDir, "rs.docx");

            ReportsExporter.Export(project, CultureInfo.InvariantCulture, ReportExportMode.Docx, Texts(), path, rs, false, false, true,
                graphs, new Dictionary<Guid, Image>(), new Dictionary<Guid, Image>());

            var (text, pictures) = ReadDocx(path);
            Assert.Contains("RS-7", text);
            Assert.Contains("S-01", text);
            Assert.Contains("E-01", text);
            Assert.Contains("GraphImg", pictures);
        }
    }
}
