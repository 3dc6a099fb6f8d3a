/*
 * Builds report documents for single heat exchangers, whole projects, recovery systems and loose
 * items, then saves, previews or prints them. Each generator loads an embedded .docx template
 * through LocalizeTexts, which fills the localized label placeholders first. The generator then
 * fills header values, table rows and images, removes template sections that have nothing to show,
 * and returns a DocumentInspector. Project reports build several such documents in a fixed order
 * and append them to the first one; the company logo is set once on the result. The class keeps no
 * state: every method is static and shares data only through parameters. The Async variants run
 * the same synchronous work on the thread pool, and preview mode writes a temporary PDF and opens
 * it in Edge.
 */
using AlvaNix;
using CyreLix;
using Newtonsoft.Json.Linq;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using SerializedPair = System.Collections.Generic.KeyValuePair<object, string>;

namespace QuareTro
{
    /// <summary>
    /// Static entry point for report output with no fields. Each call builds fresh documents from
    /// the embedded templates and the data passed in.
    /// </summary>
    public static class ReportsExporter
    {
        #region Public Methods
        /// <summary>
        /// Exports the ELTERIA report.
        /// </summary>
        /// <param name="he">The HE to report.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="path">The path where to generate the report.</param>
        /// <param name="isDetailedReportExport">Indicate if the report is to be generated in detailed report mode.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="isPrintDrawings">Indicate if the 2D drawings for this he are to be added to the report.</param>
        public static void Export(HeatExchanger he,
                                  CultureInfo culture,
                                  ReportExportMode exportMode,
                                  IDictionary<string, string> texts,
                                  string path,
                                  bool isDetailedReportExport,
                                  bool isGeneratePackingList,
                                  bool isPrintDrawings,
                                  IDictionary<Guid, Image> he2DPreviews,
                                  IDictionary<Guid, Image> tempGraphs)
            => SaveOrPreview(GenerateSingleReport(he, culture, texts, isGeneratePackingList, isPrintDrawings, he2DPreviews, tempGraphs), path, exportMode);

        /// <summary>
        /// Runs Export on a thread-pool thread through Task.Run, so template loading and rendering
        /// stay off the calling thread. An exception thrown by Export is captured in the returned
        /// task and is seen when that task is awaited. The image dictionaries are read from the
        /// worker thread, so the caller should leave those images untouched until the task
        /// completes.
        /// </summary>
        public static Task ExportAsync(HeatExchanger he,
                                      CultureInfo culture,
                                      ReportExportMode exportMode,
                                      IDictionary<string, string> texts,
                                      string path,
                                      bool isDetailedReportExport,
                                      bool isGeneratePackingList,
                                      bool isPrintDrawings,
                                      IDictionary<Guid, Image> he2DPreviews,
                                      IDictionary<Guid, Image> tempGraphs)
            => Task.Run(() => Export(he,
                                     culture,
                                     exportMode,
                                     texts,
                                     path,
                                     isDetailedReportExport,
                                     isGeneratePackingList,
                                     isPrintDrawings,
                                     he2DPreviews,
                                     tempGraphs));

        /// <summary>
        /// Prints the ELTERIA report.
        /// </summary>
        /// <param name="he">The HE to report.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="printerName">Name of the printer used to print the report.</param>
        /// <param name="isDetailedReportExport">Indicate if the report is to be generated in detailed report mode.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="isPrintDrawings">Indicate if the 2D drawings for this he are to be added to the report.</param>
        public static void Print(HeatExchanger he,
                                 CultureInfo culture,
                                 IDictionary<string, string> texts,
                                 string printerName,
                                 bool isDetailedReportExport,
                                 bool isGeneratePackingList,
                                 bool isPrintDrawings,
                                 IDictionary<Guid, Image> he2DPreviews,
                                 IDictionary<Guid, Image> tempGraphs)
            => GenerateSingleReport(he, culture, texts, isGeneratePackingList, isPrintDrawings, he2DPreviews, tempGraphs).Print(printerName);

        /// <summary>
        /// The same thread-pool wrapper as ExportAsync, placed around Print. The printer name is
        /// passed through unchanged, and exceptions surface when the returned task is awaited.
        /// </summary>
        public static Task PrintAsync(HeatExchanger he,
                                      CultureInfo culture,
                                      IDictionary<string, string> texts,
                                      string printerName,
                                      bool isDetailedReportExport,
                                      bool isGeneratePackingList,
                                      bool isPrintDrawings,
                                      IDictionary<Guid, Image> he2DPreviews,
                                      IDictionary<Guid, Image> tempGraphs)
            => Task.Run(() => Print(he,
                                    culture,
                                    texts,
                                    printerName,
                                    isDetailedReportExport,
                                    isGeneratePackingList,
                                    isPrintDrawings,
                                    he2DPreviews,
                                    tempGraphs));

        /// <summary>
        /// Exports the ELTERIA report.
        /// </summary>
        /// <param name="pd">The project data to report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="path">The path where to generate the report.</param>
        /// <param name="selectedRecoverySystem">The Recovery System to report.</param>
        /// <param name="isDetailedReportExport">Indicate if the report is to be generated in detailed report mode.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="isPrintDrawings">Indicate if the 2D drawings for this he are to be added to the report.</param>
        /// <param name="recSys2DPreviews">A dictionary containing the Recovery System IDs and the corresponding Images generated.</param>
        /// <param name="he2DPreviews">A dictionary containing the He IDs and the corresponding Images generated.</param>
        /// <param name="tempGraphs">A dictionary containing the He IDs and the corresponding Images of the temperature graph generated.</param>
        public static void Export(ProjectData pd,
                                  CultureInfo culture,
                                  ReportExportMode exportMode,
                                  IDictionary<string, string> texts,
                                  string path,
                                  RecoverySystem selectedRecoverySystem,
                                  bool isDetailedReportExport,
                                  bool isGeneratePackingList,
                                  bool isPrintDrawings,
                                  IDictionary<Guid, Image> recSys2DPreviews,
                                  IDictionary<Guid, Image> he2DPreviews,
                                  IDictionary<Guid, Image> tempGraphs)
            => SaveOrPreview(GenerateReport(pd, culture, texts, selectedRecoverySystem, isDetailedReportExport, isGeneratePackingList, isPrintDrawings, recSys2DPreviews, he2DPreviews, tempGraphs), path, exportMode);

        /// <summary>
        /// Thread-pool wrapper for the project Export. When nothing in the project can be reported,
        /// GenerateReport returns null, SaveOrPreview writes nothing, and the task still completes
        /// normally.
        /// </summary>
        public static Task ExportAsync(ProjectData pd,
                                      CultureInfo culture,
                                      ReportExportMode exportMode,
                                      IDictionary<string, string> texts,
                                      string path,
                                      RecoverySystem selectedRecoverySystem,
                                      bool isDetailedReportExport,
                                      bool isGeneratePackingList,
                                      bool isPrintDrawings,
                                      IDictionary<Guid, Image> recSys2DPreviews,
                                      IDictionary<Guid, Image> he2DPreviews,
                                      IDictionary<Guid, Image> tempGraphs)
            => Task.Run(() => Export(pd,
                                    culture,
                                    exportMode,
                                    texts,
                                    path,
                                    selectedRecoverySystem,
                                    isDetailedReportExport,
                                    isGeneratePackingList,
                                    isPrintDrawings,
                                    recSys2DPreviews,
                                    he2DPreviews,
                                    tempGraphs));

        /// <summary>
        /// Prints the ELTERIA report.
        /// </summary>
        /// <param name="pd">The project data to report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="printerName">Name of the printer of the report.</param>
        /// <param name="selectedRecoverySystem">The Recovery System to report.</param>
        /// <param name="isDetailedReportExport">Indicate if the report is to be generated in detailed report mode.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="isPrintDrawings">Indicate if the 2D drawings for this he are to be added to the report.</param>
        /// <param name="recSys2DPreviews">A dictionary containing the Recovery System IDs and the corresponding Images generated.</param>
        /// <param name="he2DPreviews">A dictionary containing the He IDs and the corresponding Images generated.</param>
        /// <param name="tempGraphs">A dictionary containing the He IDs and the corresponding Images of the temperature graph generated.</param>
        public static void Print(ProjectData pd,
                                 CultureInfo culture,
                                 IDictionary<string, string> texts,
                                 string printerName,
                                 RecoverySystem selectedRecoverySystem,
                                 bool isDetailedReportExport,
                                 bool isGeneratePackingList,
                                 bool isPrintDrawings,
                                 IDictionary<Guid, Image> recSys2DPreviews,
                                 IDictionary<Guid, Image> he2DPreviews,
                                 IDictionary<Guid, Image> tempGraphs)
            => GenerateReport(pd, culture, texts, selectedRecoverySystem, isDetailedReportExport, isGeneratePackingList, isPrintDrawings, recSys2DPreviews, he2DPreviews, tempGraphs)?.Print(printerName);

        /// <summary>
        /// Thread-pool wrapper for the project Print. Print calls into the document through a
        /// null-conditional call, so a project with nothing to report completes without printing
        /// anything.
        /// </summary>
        public static Task PrintAsync(ProjectData pd,
                                      CultureInfo culture,
                                      IDictionary<string, string> texts,
                                      string printerName,
                                      RecoverySystem selectedRecoverySystem,
                                      bool isDetailedReportExport,
                                      bool isGeneratePackingList,
                                      bool isPrintDrawings,
                                      IDictionary<Guid, Image> recSys2DPreviews,
                                      IDictionary<Guid, Image> he2DPreviews,
                                      IDictionary<Guid, Image> tempGraphs)
            => Task.Run(() => Print(pd,
                                    culture,
                                    texts,
                                    printerName,
                                    selectedRecoverySystem,
                                    isDetailedReportExport,
                                    isGeneratePackingList,
                                    isPrintDrawings,
                                    recSys2DPreviews,
                                    he2DPreviews,
                                    tempGraphs));
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the document for one exchanger and picks the template by its project type. Unlike
        /// GenerateReport, it never returns null, so the single-exchanger Print calls Print on the
        /// result directly without a null check.
        /// </summary>
        private static DocumentInspector GenerateSingleReport(HeatExchanger he,
                                                              CultureInfo culture,
                                                              IDictionary<string, string> texts,
                                                              bool isGeneratePackingList,
                                                              bool isPrintDrawings,
                                                              IDictionary<Guid, Image> he2DPreviews,
                                                              IDictionary<Guid, Image> tempGraphs)
        {
            DocumentInspector rdi;
            // Price-list exchangers use the detailed quotation template, with the exchanger's own
            // project supplying the header data. Every other project type uses the thermal
            // data-sheet template.
            if (he.ProjectType == ProjectType.PriceList)
            {
                // Passing he as singleHe limits the detailed quotation to this one exchanger. When
                // a packing list is requested, it also covers only this exchanger.
                rdi = GenerateDetailedHeatExchangersReport(he.Project, he, culture, texts, isGeneratePackingList, he2DPreviews);
            }
            else
            {
                // The false argument renders the normal sheet. For condensing units the reversible
                // condensing mode is added just below as a second sheet.
                rdi = GenerateTherminatorHeatExchangersReport(he, false, culture, texts, isPrintDrawings, he2DPreviews, tempGraphs);
                if (he.Type.Group == HeatExchangerGroup.CondensingUnit)
                {
                    // Condensing units get their condensing-mode sheet appended to rdi, so the
                    // returned document holds both sheets in that order. This matches the
                    // per-exchanger handling in GenerateReport.
                    rdi.Concat(new[] { GenerateTherminatorHeatExchangersReport(he, true, culture, texts, isPrintDrawings, he2DPreviews, tempGraphs) });
                }
            }

            // The logo step runs once, on the assembled document, after every part is in place,
            // just as GenerateReport does it.
            ReplaceCompanyLogo(rdi, texts);

            return rdi;
        }

        /// <summary>
        /// Sends a finished document either to a file or to a preview. Any mode other than Preview
        /// goes to SaveAs together with the caller's path, so that path must suit the chosen mode.
        /// Preview ignores the path and always renders a PDF into the temp folder.
        /// </summary>
        private static void SaveOrPreview(DocumentInspector doc, string path, ReportExportMode exportMode)
        {
            // A null document comes from GenerateReport when the project produced no report parts.
            // Returning here means no file is written and no error is raised.
            if (doc == null)
            {
                return;
            }
            if (exportMode != ReportExportMode.Preview)
            {
                doc.SaveAs(path, exportMode);
            }
            else
            {
                // The N format gives 32 hex digits without hyphens. Each preview therefore gets a
                // fresh file name in the user's temp folder, and repeated or concurrent previews
                // do not overwrite each other's PDFs.
                var pdfPath = Path.Combine(Path.GetTempPath(),
                    $"ELTERIA_Report_Preview_{Guid.NewGuid():N}.pdf");

                // Preview always saves as PDF, whatever the requested mode, because the viewer
                // launched next is handed a PDF file URI.
                doc.SaveAs(pdfPath, ReportExportMode.Pdf);
                OpenPdfPreview(pdfPath);
            }
        }

        /// <summary>
        /// Opens the saved PDF in a separate Microsoft Edge window. The file path is turned into a
        /// file URI and passed with the Chromium --new-window and --app switches, which show the
        /// page in its own window.
        /// </summary>
        static void OpenPdfPreview(string pdfPath)
        {
            var edgePath = FindEdgePath();

            var uri = new Uri(pdfPath).AbsoluteUri;

            // When FindEdgePath found a full path, the executable is started directly. When it
            // fell back to the bare name msedge.exe, the path is not rooted, so UseShellExecute
            // becomes true and the Windows shell resolves the name. If the program cannot be found
            // either way, Process.Start throws.
            Process.Start(new ProcessStartInfo {
                FileName = edgePath,
                Arguments = "--new-window --app=\"" + uri + "\"",
                UseShellExecute = !Path.IsPathRooted(edgePath)
            });
        }

        /// <summary>
        /// Looks for msedge.exe in the standard Edge install folder, first under Program Files,
        /// then under Program Files (x86). It returns the first candidate that exists on disk.
        /// </summary>
        static string FindEdgePath()
        {
            var pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            var candidates = new[]
            {
                Path.Combine(pf!,   "Microsoft","Edge","Application","msedge.exe"),
                Path.Combine(pf86!, "Microsoft","Edge","Application","msedge.exe")
            };

            // The loop stops at the first existing candidate, so the Program Files copy wins when
            // both exist.
            foreach (var p in candidates) if (File.Exists(p)) return p;

            // No installed copy was found at the known locations. The bare executable name is
            // returned, and OpenPdfPreview then switches to shell execution to resolve it.
            return "msedge.exe";
        }

        /// <summary>
        /// Generates the ELTERIA report of all the heat exchangers.
        /// </summary>
        /// <param name="pd">The project data to report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="selectedRecoverySystem">The Recovery System to report.</param>
        /// <param name="isDetailedReportExport">Indicate if the report is to be generated in detailed report mode.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="isPrintDrawings">Indicate if the 2D drawings for this he are to be added to the report.</param>
        /// <param name="recSys2DPreviews">A dictionary containing the Recovery System IDs and the corresponding Images generated.</param>
        /// <param name="he2DPreviews">A dictionary containing the He IDs and the corresponding Images generated.</param>
        /// <param name="tempGraphs">A dictionary containing the He IDs and the corresponding Images of the temperature graph generated.</param>
        /// <returns>A DocumentInspector containing the project exported.</returns>
        private static DocumentInspector GenerateReport(ProjectData pd,
                                                        CultureInfo culture,
                                                        IDictionary<string, string> texts,
                                                        RecoverySystem selectedRecoverySystem,
                                                        bool isDetailedReportExport,
                                                        bool isGeneratePackingList,
                                                        bool isPrintDrawings,
                                                        IDictionary<Guid, Image> recSys2DPreviews,
                                                        IDictionary<Guid, Image> he2DPreviews,
                                                        IDictionary<Guid, Image> tempGraphs)
        {
            // A selected recovery system means only that system is reported; otherwise every
            // system of the project is a candidate. The completed-status filter is applied later,
            // so a selected system that has not completed produces no recovery page.
            var rss = selectedRecoverySystem == null ? (pd == null ? Enumerable.Empty<RecoverySystem>() : pd.RecoverySystems.Values) : Enumerable.Repeat(selectedRecoverySystem, 1);
            var resDocs = new List<DocumentInspector>();

            // Only validated, non-deprecated exchangers count. They are then split by project
            // type, and exchangers of any other type land in neither list.
            var outputHes = pd.HeatExchangers.Values.Where(v => v.IsValidated && !v.IsDeprecated).ToList();
            var pHes = outputHes.Where(v => v.ProjectType == ProjectType.PriceList).ToList();
            var thHes = outputHes.Where(v => v.ProjectType == ProjectType.ThermCalc).ToList();

            // Price-list exchangers get one combined quotation document, detailed or summary
            // depending on isDetailedReportExport. The null single-exchanger argument makes each
            // generator read all qualifying exchangers from pd itself.
            if (pHes.Count > 0)
            {
                if (isDetailedReportExport)
                {
                    resDocs.Add(GenerateDetailedHeatExchangersReport(pd, null, culture, texts, isGeneratePackingList, he2DPreviews));
                }
                else
                {
                    resDocs.Add(GenerateHeatExchangersReport(pd, null, culture, texts, isGeneratePackingList, he2DPreviews));
                }
            }

            // Thermally calculated exchangers get a summary quotation first, followed by one data
            // sheet per exchanger in list order.
            if (thHes.Count > 0)
            {
                // The summary template selects both ThermCalc and PriceList exchangers from pd,
                // not only those in thHes, so this page lists every validated exchanger of both
                // kinds.
                resDocs.Add(GenerateHeatExchangersReport(pd, null, culture, texts, isGeneratePackingList, he2DPreviews));
                foreach (var he in thHes)
                {
                    resDocs.Add(GenerateTherminatorHeatExchangersReport(he, false, culture, texts, isPrintDrawings, he2DPreviews, tempGraphs));
                    // Each condensing unit gets a second data sheet in condensing mode, placed
                    // right after its normal sheet, as in GenerateSingleReport.
                    if (he.Type.Group == HeatExchangerGroup.CondensingUnit)
                    {
                        resDocs.Add(GenerateTherminatorHeatExchangersReport(he, true, culture, texts, isPrintDrawings, he2DPreviews, tempGraphs));
                    }
                }
            }

            // Only systems whose calculation completed are reported, oldest first by CreationDate,
            // so the page order stays stable across runs.
            foreach (var rs in rss.Where(v => v.CalculationStatus == CalculationStatus.Completed).OrderBy(v => v.CreationDate))
            {
                Image rs2dp = null;
                // recSys2DPreviews must not be null, since TryGetValue is called on it directly. A
                // system without an entry gets a null image, which is passed on to the GraphImg
                // placeholder.
                if (recSys2DPreviews.TryGetValue(rs.Id, out var res))
                {
                    rs2dp = res;
                }

                resDocs.Add(GenerateRecoverySystemReport(rs, culture, texts, rs2dp));
            }

            // Loose items use the same validated, non-deprecated filter as the exchangers. Their
            // page is added only when at least one such item exists, and it always comes last.
            if (pd.LooseItems.Values.Any(v => v.IsValidated && !v.IsDeprecated))
            {
                resDocs.Add(GenerateLooseItemsReport(pd, culture, texts));
            }

            // The first generated document becomes the container, and the rest are appended to it
            // in order. With nothing generated, doc is null, Concat and the logo step are skipped,
            // and null is returned.
            var doc = resDocs.FirstOrDefault();

            doc?.Concat(resDocs.Skip(1));

            if (doc != null)
            {
                ReplaceCompanyLogo(doc, texts);
            }

            return doc;
        }

        /// <summary>
        /// Generates a Detailed ELTERIA report containing a single exchanger of a given project.
        /// </summary>
        /// <param name="project">The project data to report.</param>
        /// <param name="singleHe">The selected exchanger to report.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="he2DPreviews">A dictionary containing the He IDs and the corresponding Images generated.</param>
        /// <returns>A DocumentInspector containing the project exported.</returns>
        private static DocumentInspector GenerateDetailedHeatExchangersReport(ProjectData project,
                                                                              HeatExchanger singleHe,
                                                                              CultureInfo culture,
                                                                              IDictionary<string, string> texts,
                                                                              bool isGeneratePackingList,
                                                                              IDictionary<Guid, Image> he2DPreviews)
        {
            // When singleHe is given, only that exchanger is reported, without the validation
            // filter. Otherwise the project's validated, non-deprecated price-list exchangers are
            // used. The result is a lazy query that is enumerated again by the row loop, by the
            // numbered-placeholder loop and by the packing list. All three see the same order as
            // long as the project's dictionary is not changed in between.
            var heatExchangers = singleHe == null ? (project == null ? Array.Empty<HeatExchanger>() : project.HeatExchangers.Values.Where(v => v.ProjectType == ProjectType.PriceList && !v.IsDeprecated && v.IsValidated)) : Enumerable.Repeat(singleHe, 1);

            // LocalizeTexts loads the embedded template and resolves its localized label
            // placeholders first. The project-specific replacements below therefore act on a
            // template whose labels are already filled.
            var rdi = LocalizeTexts(texts, "DetailedHeatExchangerTemplate.docx");

            var data = new List<object[]>(project.HeatExchangers.Count);

            int totalPieces = 0;
            decimal totalAmount = 0;

            // The header fields need a project. GoodsRendValue looks up a key made of GR plus the
            // customer's GoodsRendered value and falls back to the TBDSign text when that key is
            // absent. DelValue also shows TBDSign when no default delivery date is set.
            if (project != null)
            {
                rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
                rdi.ReplacePlaceHolderText("SecretCode", GenerateSecretCode(project));
                rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
                rdi.ReplacePlaceHolderText("CustomerValue", project.Customer.CustomerName);
                rdi.ReplacePlaceHolderText("FAOValue", project.Customer.Reference ?? "");
                rdi.ReplacePlaceHolderText("RefValue", project.Description);
                rdi.ReplacePlaceHolderText("ProjectIdValue", project.Id);
                rdi.ReplacePlaceHolderText("ContValue", project.Creator);
                rdi.ReplacePlaceHolderText("EmailValue", project.CurrentUser.Email);
                rdi.ReplacePlaceHolderText("GoodsRendValue", texts.TryGetValue("GR" + project.Customer.GoodsRendered, out var gr) ? gr : texts["TBDSign"]);
                // Packing has no fallback: texts must contain a key equal to the packing value's
                // ToString. For a Dictionary, a missing key throws KeyNotFoundException.
                rdi.ReplacePlaceHolderText("PackValue", texts[project.Customer.Packing.ToString()]);
                rdi.ReplacePlaceHolderText("PaymValue", texts["AsUsual"]);
                rdi.ReplacePlaceHolderText("OffValValue", project.Customer.OfferValidity);
                rdi.ReplacePlaceHolderText("DelValue", !project.DefaultDeliveryDate.HasValue ? texts["TBDSign"] : project.DefaultDeliveryDate.Value.ToShortDateString());
            }

            // Adds one quotation row per exchanger and accumulates the piece count and the
            // batch-weighted amount used in the totals below.
            foreach (var he in heatExchangers)
            {
                string pressure;
                string uStampString;
                // The exchanger is encoded on its own with Utilities.EncodeHesToBase64Url and
                // paired with its Sign to form the second cell of the row.
                var base64 = Utilities.EncodeHesToBase64Url(new[] { he });
                // TotalCost acts as a per-piece price, since the line total is TotalCost times
                // BatchCount. For example, BatchCount 3 and TotalCost 1250.50 add 3 pieces and
                // 3751.50 to the running totals.
                totalPieces += he.BatchCount;
                totalAmount += he.TotalCost * he.BatchCount;

                // Test pressure is printed only for exchangers that are not ASME and are below PED
                // Category2; all others show the TBA text. For example, 31.6 with an en-US culture
                // prints as 32 followed by the BarG text, because N0 rounds to a whole number with
                // group separators.
                if (he.NormsData.IsAsme || he.NormsData.PedClassification.Category >= PedCategory.Category2)
                {
                    pressure = texts["TBA"];
                }
                else
                {
                    pressure = he.OperatingConditions.TestPressure.ToString("N0", culture) + texts["BarG"];
                }
                // The U-stamp label is added to the design-code line only when the flag is set.
                // Otherwise an empty string takes its place and the rest of the line is unchanged.
                if (he.NormsData.IsUStamp)
                {
                    uStampString = texts["Ustamp"];
                }
                else
                {
                    uStampString = "";
                }

                string notesBox = he.CustomerNotes;
                var divLabel = "";
                if (he.CoilSectionsCount > 1)
                {
                    if (he.CoilSectionId > 0)
                    {
                        divLabel = $"{texts["CoilDivided"]} {he.CoilSectionId}/{he.CoilSectionsCount}.";
                    }
                    else
                    {
                        divLabel = $"{texts["CoilToBeDivided"]} {he.CoilSectionsCount} {texts["Sections"].ToLower()}.";
                    }
                    notesBox = divLabel + Environment.NewLine + notesBox;
                }

                // Each row has eight cells in template order: the reference line, the sign/Base64
                // pair, the PED and operating-limits line, the design code with weight, volume and
                // surface, an empty cell, the piece count, the unit price and the line total. For
                // Reference A12, OrderLineId 0 and VersionNumber 3, the first cell reads Ref text,
                // dot, A12, five spaces, RevisionShort text, dot, 03. Math.Round rounds halves to
                // even, so a weight of 12.5 prints as 12.
                data.Add(new object[]
                {
                    $"{texts["Ref"]}.{he.Reference}" + "   " + (he.OrderLineId == 0 ? "" : texts["OrderRow"] + " " + he.OrderLineId) + "  " + texts["RevisionShort"] + ". " + $"{he.VersionNumber:00}",
                    new SerializedPair(he.Sign, base64),
                    $"{texts["Ped"]}: {texts[he.NormsData.PedClassification.Category.ToString()]} | {he.OperatingConditions.MinTemp}{texts["CelsiusSign"]} / {he.OperatingConditions.MaxTemp}{texts["CelsiusSign"]} | {texts[he.ThermodynamicData.TubesSide.Fluid.ToString()]} @{he.OperatingConditions.MaxPressure}{texts["BarG"]} - {texts["Test"]} @{pressure}",
                    $"{texts["Code"]}: {texts[he.NormsData.DesignCode.ToString()]} {uStampString} | {texts["EmptyWeight"]}: {(Math.Round(he.Weight))}{texts["KgSign"]} | {texts["InnerVolume"]}: {he.InnerVolume:0.00}{texts["CubeDecimeterSign"]} | {texts["ExchSurface"]}: {he.ExchangeSurface.ToString("0.00")}{texts["SquareMeter"]}", "",
                    he.BatchCount, he.TotalCost.ToString("N2", culture)!, (he.TotalCost * he.BatchCount).ToString("N2", culture)!
                });
            }

            // The three project-level extras are added once, after all exchanger lines. For
            // example, lines totalling 3751.50 with packing 120, transport 80 and extra 0 give an
            // AmountValue of 3951.50.
            totalAmount += (project.ExtraPackingCost + project.ExtraTransportCost + project.ExtraCost);

            // Each extra cost either fills its placeholder or, when it is exactly zero, has its
            // template section removed, so a zero extra leaves no empty cost line in the report.
            if (project.ExtraPackingCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("PackingCostValue", project.ExtraPackingCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("PkgCostSection");
            }

            if (project.ExtraTransportCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("TransportCostValue", project.ExtraTransportCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("TransportCostSection");
            }

            if (project.ExtraCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("ExtraCostValue", project.ExtraCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("ExtraCostSection");
            }

            rdi.ReplacePlaceHolderText("TotalPiecesValue", totalPieces);

            // The amount is formatted with the report culture: 3951.50 prints as 3,951.50 in en-US
            // and as 3.951,50 in it-IT.
            rdi.ReplacePlaceHolderText("AmountValue", totalAmount.ToString("N2", culture));
            rdi.ReplacePlaceHolderText("TransportCostValue", project.ExtraTransportCost.ToString("N2", culture));
            rdi.ReplacePlaceHolderText("PackingCostValue", project.ExtraPackingCost.ToString("N2", culture));

            // All exchanger rows go into the HED table in a single call, in the same order as
            // heatExchangers.
            rdi.SetPlaceHolderTableRows($"HED", data);

            // The index ties each exchanger to its own numbered placeholders in the template
            // (HEMATS0, HEACC0, and so on). The template must provide a block per index, in the
            // same order as heatExchangers.
            int i = 0;
            // Each exchanger fills four numbered tables: materials, accessories and info,
            // miscellaneous checks, and brazing. The helper generators that supply these rows are
            // iterators, so they build their rows only when enumerated.
            foreach (var he in heatExchangers)
            {
                rdi.SetPlaceHolderTableRows($"HEMATS{i}", GenerateDetailedMaterialsList(he, texts));
                rdi.SetPlaceHolderTableRows($"HEACC{i}", GenerateDetailedInfoList(he, texts));
                rdi.SetPlaceHolderTableRows($"HEMISC{i}", GenerateDetailedMiscList(he, texts));
                rdi.SetPlaceHolderTableRows($"HEBRAZ{i}", GenerateDetailedBrazingList(he, texts));
                var hoodString = "";
                // Duct execution adds one line stating airtightness. No cover box or a plain hood
                // counts as not airtight; any other cover-box type counts as airtight.
                if (he.FrameData.IsDuctExecution)
                {
                    if (he.FrameData.CoverBoxType == CoverBoxType.None || he.FrameData.CoverBoxType == CoverBoxType.Hood)
                    {
                        hoodString = texts["DuctExecNotAirtight"] + "\n";
                    }
                    else
                    {
                        hoodString = texts["DuctExecAirtight"] + "\n";
                    }
                }
                var paintingString = "";
                // The no-painting warning appears only when there is no polymeric coating and the
                // metallic coating is not JacoCor. At least one part must also be copper: fins
                // (unless bare tubes), tubes, plates, shoulders, any header, any capillary, or an
                // optional frame part that exists. Null optional parts are skipped.
                // GenerateAccessoriesList repeats this test with a comma ending, so both must be
                // kept in step.
                if (he.PolymericCoating.Code == CoatingType.None && he.MetallicCoating.Code != CoatingType.JacoCor)
                {
                    if ((!he.FinsData.HasBareTubes && he.FinsData.Fin.MaterialType == MaterialType.Copper) ||
                        he.TubesData.Tube.MaterialType == MaterialType.Copper ||
                        he.FrameData.Plates.MaterialType == MaterialType.Copper ||
                        he.FrameData.Shoulders.MaterialType == MaterialType.Copper ||
                        (he.FrameData.CoverPlate != null && he.FrameData.CoverPlate.MaterialType == MaterialType.Copper) ||
                        (he.FrameData.CoverBox != null && he.FrameData.CoverBox.MaterialType == MaterialType.Copper) ||
                        (he.FrameData.IntermediateTray != null && he.FrameData.IntermediateTray.MaterialType == MaterialType.Copper) ||
                        (he.FrameData.HorizontalSupport != null && he.FrameData.HorizontalSupport.MaterialType == MaterialType.Copper) ||
                        (he.FrameData.VerticalSupport != null && he.FrameData.VerticalSupport.MaterialType == MaterialType.Copper) ||
                        he.HeadersData.Any(v => v.Header.MaterialType == MaterialType.Copper) ||
                        he.GasCircuitsData.Any(v => v.Capillar.MaterialType == MaterialType.Copper) ||
                        (he.FrameData.CornerStiffener != null && he.FrameData.CornerStiffener.MaterialType == MaterialType.Copper))
                    {
                        paintingString = texts["NoPaintingWarning"] + "\n";
                    }
                }
                // Execution notes begin with the frame assembly type. Each of these then follows
                // on its own line when it applies: the duct line, the painting warning,
                // construction as per sample, continuous fin, and floating frame.
                var notesTitle = texts["Frame"] + " " + texts["AssemblyType"].ToLower() + ": " + texts[he.FrameData.AssemblyType.ToString()] + "\n" + hoodString + paintingString + (he.ExtraData.IsConstructionAsPerSample ? texts["ConstructionAsPerSample"] + "\n" : "") + (he.FinsData.IsContinuousFin ? texts["ContinousFin"] + "\n" : "") + (he.FrameData.IsFrameFloating ? texts["FloatingFrame"] + "\n": "");
                // The ExecutionNotes heading and a colon go on their own line above the assembled
                // notes whenever the assembled text is not blank.
                notesTitle = string.IsNullOrWhiteSpace(notesTitle) ? "" : texts["ExecutionNotes"] + ":\n" + notesTitle;

                // Customer notes become a Notes block that ends in a newline. The next line then
                // adds a separating newline after the execution notes, but only when this block
                // exists.
                var notesDesc = string.IsNullOrWhiteSpace(he.CustomerNotes) ? "" : (texts["Notes"] + ":\n" + he.CustomerNotes + "\n");
                notesTitle += string.IsNullOrWhiteSpace(notesDesc) ? "" : "\n";
                // Drops the trailing newline of the Notes block so the cell does not end with an
                // empty line. For example, notes of Handle with care give the Notes text, a colon,
                // a newline and Handle with care, with no final newline.
                if (notesDesc.Length > 2)
                {
                    notesDesc = notesDesc.Substring(0, notesDesc.Length - 1);
                }
                var notes = (!string.IsNullOrWhiteSpace(notesTitle) ? notesTitle : "") + (!string.IsNullOrWhiteSpace(notesDesc) ? notesDesc : "");

                string notesBox = "";
                // Split coils put their section note before everything else. CoilSectionsCount 3
                // with CoilSectionId 2 gives the CoilDivided text followed by 2/3. An Id of 0
                // gives the CoilToBeDivided text, 3 and the lower-cased Sections text. A
                // single-section coil adds nothing.
                if (he.CoilSectionsCount > 1)
                {
                    if (he.CoilSectionId > 0)
                    {
                        notesBox = $"{texts["CoilDivided"]} {he.CoilSectionId}/{he.CoilSectionsCount}.";
                    }
                    else
                    {
                        notesBox = $"{texts["CoilToBeDivided"]} {he.CoilSectionsCount} {texts["Sections"].ToLower()}.";
                    }
                    notes = notesBox + Environment.NewLine + notes;
                }

                // The notes go to the placeholder numbered like this exchanger's tables, and i
                // then moves on to the next exchanger's block.
                rdi.ReplacePlaceHolderText($"HENOTES{i}", notes);
                i++;
            }

            // Without a packing list the PkgList section is removed. With one, the packing rows
            // and total are built from the same exchangers that the quotation shows.
            if (!isGeneratePackingList)
            {
                rdi.RemoveSection("PkgList");
            }
            else
            {
                // PackingTypes and TransportTypes come from the project's DataProvider. totalCost
                // receives the sum of the package costs computed in GeneratePackingListTableData.
                var plData = GeneratePackingListTableData(texts, project, project.DataProvider.PackingTypes, project.DataProvider.TransportTypes, heatExchangers, out var totalCost);
                rdi.SetPlaceHolderTableRows("PLD", plData);
                // This total uses the 0 format and the current thread culture, so 1234.56 prints
                // as 1235. The summary report formats the same figure with N2 and the report
                // culture.
                rdi.ReplacePlaceHolderText("PkgTotCost", totalCost.ToString("0"));
            }
            rdi.CleanSectionsPlaceHolders();

            return rdi;
        }

        /// <summary>
        /// Generates a ELTERIA report containing a single exchanger of a given project.
        /// </summary>
        /// <param name="project">The project data to report.</param>
        /// <param name="singleHe">The exchanger to report.</param>
        /// <param name="culture">The culture to use to apply number formats in the report.</param>
        /// <param name="texts">dictionary of texts localized.</param>
        /// <param name="isGeneratePackingList">Indicate if a packing list is to be added to the report.</param>
        /// <param name="he2DPreviews">A dictionary containing the He IDs and the corresponding Images generated.</param>
        /// <returns>A DocumentInspector containing the project exported.</returns>
        private static DocumentInspector GenerateHeatExchangersReport(ProjectData project,
                                                                      HeatExchanger singleHe,
                                                                      CultureInfo culture,
                                                                      IDictionary<string, string> texts,
                                                                      bool isGeneratePackingList,
                                                                      IDictionary<Guid, Image> he2DPreviews)
        {
            // When no single exchanger is given, this selects both ThermCalc and PriceList
            // exchangers. GenerateReport always passes null, so the summary covers every
            // validated, non-deprecated exchanger of either type.
            var heatExchangers = singleHe == null ? (project == null ? Array.Empty<HeatExchanger>() : project.HeatExchangers.Values.Where(v => (v.ProjectType == ProjectType.ThermCalc || v.ProjectType == ProjectType.PriceList) && !v.IsDeprecated && v.IsValidated)) : Enumerable.Repeat(singleHe, 1);

            var rdi = LocalizeTexts(texts, "HeatExchangersTemplate.docx");

            var data = new List<object[]>(project.HeatExchangers.Count);

            int totalPieces = 0;
            decimal totalAmount = 0;

            // This is the same header block as the detailed report, filled from the same project
            // fields with the same TBDSign fallbacks for goods rendered and delivery date.
            if (project != null)
            {
                rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
                rdi.ReplacePlaceHolderText("SecretCode", GenerateSecretCode(project));
                rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
                rdi.ReplacePlaceHolderText("CustomerValue", project.Customer.CustomerName);
                rdi.ReplacePlaceHolderText("FAOValue", project.Customer.Reference ?? "");
                rdi.ReplacePlaceHolderText("RefValue", project.Description);
                rdi.ReplacePlaceHolderText("ProjectIdValue", project.Id);
                rdi.ReplacePlaceHolderText("ContValue", project.Creator);
                rdi.ReplacePlaceHolderText("EmailValue", project.CurrentUser.Email);
                rdi.ReplacePlaceHolderText("GoodsRendValue", texts.TryGetValue("GR" + project.Customer.GoodsRendered, out var gr) ? gr : texts["TBDSign"]);
                rdi.ReplacePlaceHolderText("PackValue", texts[project.Customer.Packing.ToString()]);
                rdi.ReplacePlaceHolderText("PaymValue", texts["AsUsual"]);
                rdi.ReplacePlaceHolderText("OffValValue", project.Customer.OfferValidity);
                rdi.ReplacePlaceHolderText("DelValue", !project.DefaultDeliveryDate.HasValue ? texts["TBDSign"] : project.DefaultDeliveryDate.Value.ToShortDateString());
            }

            // Each exchanger becomes one row whose third cell is a multi-line text of sections,
            // each introduced by an upper-cased label. Materials always come first; the other
            // sections appear only when their text is not blank.
            foreach (var he in heatExchangers)
            {
                totalPieces += he.BatchCount;
                totalAmount += he.TotalCost * he.BatchCount;

                var base64 = Utilities.EncodeHesToBase64Url(new[] { he });

                var materials = new StringBuilder(256);

                // Every section text is generated before any of them is appended.
                // GenerateMaterialsList and GenerateDesignConditionsList always return text, while
                // the others may return an empty string and are then left out.
                var materialsList = GenerateMaterialsList(he, texts);
                var connectionsEndList = GenerateConnectionEndsList(he, texts);
                var accessories = GenerateAccessoriesList(he, texts);
                var documents = GenerateDocumentsList(he, texts);
                var designConditions = GenerateDesignConditionsList(he, texts);
                var notes = GenerateNotes(he, texts);

                // The cell starts with the upper-cased Materials label, a colon and a space, then
                // the materials text. Every further section starts on a new line in the same
                // label-colon-text form.
                materials.Append(texts["Materials"].ToUpper()).Append(": ").Append(materialsList);

                if (!string.IsNullOrWhiteSpace(connectionsEndList))
                {
                    materials.AppendLine().Append(texts["ConnectionsEnd"].ToUpper()).Append(": ").Append(connectionsEndList);
                }
                if (!string.IsNullOrWhiteSpace(accessories))
                {
                    materials.AppendLine().Append(texts["Accessories"].ToUpper()).Append(": ").Append(accessories);
                }
                if (!string.IsNullOrWhiteSpace(documents))
                {
                    materials.AppendLine().Append(texts["Documents"].ToUpper()).Append(": ").Append(documents);
                }
                if (!string.IsNullOrWhiteSpace(designConditions))
                {
                    materials.AppendLine().Append(texts["DesignConditions"].ToUpper()).Append(": ").Append(designConditions);
                }
                if (!string.IsNullOrWhiteSpace(notes))
                {
                    materials.AppendLine().Append(texts["Notes"].ToUpper() + ": ").Append(notes);
                }

                // The row has six cells. The first is the reference line, ending with the weight
                // to two decimals and the Kg text. Then come the sign/Base64 pair, the section
                // text, the piece count, the unit price and the line total, with both prices in N2
                // using the report culture.
                data.Add(new object[]
                {
                    $"{texts["Ref"]}.{he.Reference}" + "   " + (he.OrderLineId == 0 ? "" : texts["OrderRow"] + " " + he.OrderLineId) + "  " + texts["RevisionShort"] + ". " + $"{he.VersionNumber:00}" + " - " + $"{he.Weight:0.00}" + texts["KgSign"],
                    new SerializedPair(he.Sign, base64),
                    materials.ToString(),
                    he.BatchCount, he.TotalCost.ToString("N2", culture)!, (he.TotalCost * he.BatchCount).ToString("N2", culture)!
                });
            }

            rdi.SetPlaceHolderTableRows($"HED", data);

            // Project extras are added once, after the exchanger lines. Each non-zero extra then
            // fills its value, and each zero extra has its section removed, as in the detailed
            // report.
            totalAmount += (project.ExtraPackingCost + project.ExtraTransportCost + project.ExtraCost);

            if (project.ExtraPackingCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("PackingCostValue", project.ExtraPackingCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("PkgCostSection");
            }

            if (project.ExtraTransportCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("TransportCostValue", project.ExtraTransportCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("TransportCostSection");
            }

            if (project.ExtraCost != decimal.Zero)
            {
                rdi.ReplacePlaceHolderText("ExtraCostValue", project.ExtraCost.ToString("N2", culture));
            }
            else
            {
                rdi.RemoveSection("ExtraCostSection");
            }

            rdi.ReplacePlaceHolderText("TotalPiecesValue", totalPieces);

            rdi.ReplacePlaceHolderText("AmountValue", totalAmount.ToString("N2", culture));

            // The summary template names its packing section PkgListSection, while the detailed
            // template uses PkgList, so each call must match its own template.
            if (!isGeneratePackingList)
            {
                rdi.RemoveSection("PkgListSection");
            }
            else
            {
                var plData = GeneratePackingListTableData(texts, project, project.DataProvider.PackingTypes, project.DataProvider.TransportTypes, heatExchangers, out var totalCost);
                rdi.SetPlaceHolderTableRows("PLD", plData);
                // Here the packing total uses N2 with the report culture, so 1234.5 becomes
                // 1,234.50 in en-US.
                rdi.ReplacePlaceHolderText("PkgTotCost", totalCost.ToString("N2", culture));
            }
            rdi.CleanSectionsPlaceHolders();
            return rdi;
        }

        /// <summary>
        /// Builds the thermal data sheet for one exchanger. When printRevCondensingMode is set, a
        /// condensing unit is shown at its reversible working point. In that mode the fin-side
        /// values and the circuit table come from ReversibleWorkingPoint, and the stored flow
        /// direction is inverted. Project header fields fall back to empty strings when the
        /// exchanger has no project.
        /// </summary>
        private static DocumentInspector GenerateTherminatorHeatExchangersReport(HeatExchanger he,
                                                                                 bool printRevCondensingMode,
                                                                                 CultureInfo culture,
                                                                                 IDictionary<string, string> texts,
                                                                                 bool isPrintDrawings,
                                                                                 IDictionary<Guid, Image> he2DPreviews,
                                                                                 IDictionary<Guid, Image> tempGraphs)
        {
            var project = he.Project;
            var rdi = LocalizeTexts(texts, "TherminatorHeatExchangerTemplate.docx");

            // The HighlightedValues metadata is parsed as JSON, so its string form must be a JSON
            // object or JObject.Parse throws.
            JObject hlValues = JObject.Parse(he.Metadata.HighlightedValues.ToString());

            var ttd = he.ThermodynamicData.TubesSide;
            var fluidDensity = (he.ThermodynamicData.TubesSide.InletTemp + he.ThermodynamicData.TubesSide.OutletTempDesign) / 2.0;
            // The actual tube velocity is computed from the circuit count, the expanded inner
            // diameter and the mass flow rate. It is shown with two decimals in the monophase
            // table.
            var tubesVelocityValue = ttd.GetTubesActualVelocity(he.CircuitsCount, he.TubesData.Tube.InnerDiamAfterExpansion, he.ThermodynamicData.TubesSide.MassFlowRate, fluidDensity);
            var tubesVelocity = tubesVelocityValue.ToString("0.00");

            var ftf = he.ThermodynamicData.FinsSide;

            var fluidDensityNom = ttd.MonophaseLiquidDensity;

            // This volumetric tube flow is used in the monophase table unless the user entered a
            // flow rate directly. For example, MassFlowRate 3600 with MonophaseLiquidDensity 1000
            // gives 3600 / 1000 × 1000 = 3600, labelled with the dm³/h unit set on the next line.
            var tubesFlowRate = ttd.MassFlowRate / fluidDensityNom * 1000.0;
            var tubesFlowRateUoM = TubesFlowRateUnit.CubeDecimeterPerHour;

            // Air flow is shown in the user's unit when that unit is volumetric; a mass unit is
            // replaced by m³/h. MassDryFlowRateToUoM converts the dry-air flow using the finned
            // length and height.
            var finsFlowRateUoM = ftf.DryAirFlowRateUnit.IsVolumetric() ? ftf.DryAirFlowRateUnit : AirFlowRateUnit.CubeMeterPerHour;
            var finsFlowRate = ftf.MassDryFlowRateToUoM(ftf.DryAirFlowRate, finsFlowRateUoM, he.FinnedLength, he.FinnedHeight);

            // Only exchanger types with distributors and at least one gas circuit show the first
            // circuit's capillary size. For example, OD 6 and thickness 1 give a dash, the
            // DiameterSign text, 6x1 and the MillimetersSign text. All other exchangers get an
            // empty string.
            var distString = he.Type.HasDistributors && he.GasCircuitsCount > 0 ? "- " + texts["DiameterSign"] + he.GasCircuitsData.First().Capillar.OD + "x" + he.GasCircuitsData.First().Capillar.Thickness + texts["MillimetersSign"] : "";
            // The one-letter condition sign and the humidity sign are prefixed to the air-flow
            // unit label and the humidity label. For example, the Standard condition puts S before
            // the unit text.
            var finsRef = GetTempCondSign(ftf.VolumTempCondition);
            var finsHumiRef = GetHumiditySign(ftf.InletHumidityType);
            // Pure fluids show no concentration. Mixtures append the concentration as a whole
            // percent followed by the localized glycol type, for example 35% and that text.
            var internalFluidConcentration = ttd.Fluid.MixingType == MixingType.Pure ? "" : $" {ttd.MixtureConcentration:0}% {texts[ttd.GlycolPercType.ToString()]}";
            // The number of decimals follows the user's original unit, not the displayed one.
            // Per-hour units print whole numbers and other units two decimals, so 1234.567 becomes
            // 1235 or 1234.57.
            var finsFlowRateString = finsFlowRate.ToString(ftf.DryAirFlowRateUnit.IsByHour() ? "0" : "0.00");
            // Condensing units add the CondMode or EvapMode text to the coil caption, depending on
            // which working mode this sheet shows.
            var revCondenseString = he.Type.Group == HeatExchangerGroup.CondensingUnit ? $" - {texts[(printRevCondensingMode ? "CondMode" : "EvapMode")]}" : "";
            // A fouling factor is shown only when it is positive, with up to six decimals and no
            // trailing zeros. For example, 0.000172 prints as 0.000172 and 0.00010 prints as
            // 0.0001.
            var finsCoilFoulingString = he.ThermodynamicData.FinsSide.Fouling > 0 ? $", {texts["FoulingFactor"]}: {he.ThermodynamicData.FinsSide.Fouling:0.######} {texts["SquareMeterKelvinPerWatt"]}" : "";
            var tubesCoilFoulingString = he.ThermodynamicData.TubesSide.Fouling > 0 ? $", {texts["FoulingFactor"]}: {he.ThermodynamicData.TubesSide.Fouling:0.######} {texts["SquareMeterKelvinPerWatt"]}" : "";

            var wp = he.ReversibleWorkingPoint;

            // In condensing mode the printed flow direction is the opposite of the stored one, so
            // a counterflow exchanger shows as parallel flow on its condensing sheet.
            bool counterflow = printRevCondensingMode ? !he.WorkingPosition.IsCounterflow : he.WorkingPosition.IsCounterflow;

            var batchCountLabel = he.BatchCount.ToString("N0");
            // isRevCond marks the condensing sheet of a condensing unit, and isNotRevCond marks
            // that unit's normal sheet. Both are false for every other group.
            var isRevCond = he.Type.Group == HeatExchangerGroup.CondensingUnit && printRevCondensingMode;
            var isNotRevCond = he.Type.Group == HeatExchangerGroup.CondensingUnit && !printRevCondensingMode;
            // The additional working-point table is shown only when the exchanger has at least one
            // custom working point.
            var drawAdditionalWp = he.CustomWorkingPoints.Any();

            string outletRh = "";
            // Outlet humidity is given in the unit the user chose for the inlet. The humidity
            // ratio is multiplied by 1000 and shown without decimals, so 0.0123 becomes 12. An
            // input type not listed here leaves the value empty.
            switch (ftf.InletHumidityType)
            {
                case HumidityInputType.RelHumidity:
                    outletRh = ftf.RHOutCurrent.ToString("N2");
                    break;
                case HumidityInputType.HumidityRatio:
                    outletRh = (ftf.XOutCurrent * 1000).ToString("N0");
                    break;
                case HumidityInputType.DewPointTemp:
                    outletRh = ftf.TDewPointOutCurrent.ToString("N2");
                    break;
                case HumidityInputType.WetBulbTemp:
                    outletRh = ftf.TWetBulbOutCurrent.ToString("N2");
                    break;
            }

            // Only properties whose JSON value is the boolean true are kept. For example, Capacity
            // true, Weight false and Note holding a string give a set that contains only Capacity.
            rdi.HighlightedValues = hlValues.Properties()
                        .Where(p => p.Value.Type == JTokenType.Boolean && p.Value.Value<bool>())
                        .Select(p => p.Name)
                        .ToImmutableHashSet();
            

            rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
            rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
            // Each project-dependent header field falls back to an empty string when the exchanger
            // has no project. RefValue shows the exchanger reference, not a project description.
            rdi.ReplacePlaceHolderText("SecretCode", project == null ? "" : GenerateSecretCode(project));
            rdi.ReplacePlaceHolderText("CustomerValue", project == null ? "" : project.Customer.CustomerName);
            rdi.ReplacePlaceHolderText("RefValue", project == null ? "" : he.Reference);
            rdi.ReplacePlaceHolderText("ProjectIdValue", project == null ? "" : project.Id);
            // ProjectInfo always comes from the exchanger itself. For example, OrderLineId 7 and
            // VersionNumber 2 give the OrderLine text, 7, the RevisionShort text and 02.
            rdi.ReplacePlaceHolderText("ProjectInfo", $"{texts["OrderLine"]} {he.OrderLineId} {texts["RevisionShort"]} {he.VersionNumber.ToString("00")}");
            rdi.ReplacePlaceHolderText("ContValue", project == null ? "" : project.Creator);
            rdi.ReplacePlaceHolderText("EmailValue", project == null ? "" : project.CurrentUser.Email);
            rdi.ReplacePlaceHolderText("ReferenceValue", he.Reference);
            rdi.ReplacePlaceHolderText("CustomerNotesValue", string.IsNullOrWhiteSpace(he.CustomerNotes) ? "" : texts["Notes"] + ": " + he.CustomerNotes);
            rdi.ReplacePlaceHolderText("FlowTypeValue", counterflow ? texts["Counterflow"] : texts["Parallelflow"]);
            rdi.ReplacePlaceHolderText("ExternalFluidValue", texts[ftf.Fluid.ToString()].ToUpperInvariant());
            rdi.ReplacePlaceHolderText("ExtFluidFouling", finsCoilFoulingString);
            rdi.ReplacePlaceHolderText("WorkPressValue", ftf.WorkPressure.ToString("0.000"));
            rdi.ReplacePlaceHolderText("FlowRateVolValue", finsFlowRateString);
            // The unit label is the condition sign joined to the localized unit name, which is
            // looked up by the enum value's name.
            rdi.ReplacePlaceHolderText("FRVUom", finsRef + texts[finsFlowRateUoM.ToString()]);
            rdi.ReplacePlaceHolderText("IHU", texts["UoM" + ftf.InletHumidityType.ToString()]);
            rdi.ReplacePlaceHolderText("IHT", finsHumiRef);
            rdi.ReplacePlaceHolderText("FinsActualVelValue", he.FinsSideFaceVelocity.ToString("0.00"));
            rdi.ReplacePlaceHolderText("FlowRateMassValue", ftf.DryAirFlowRate.ToString("0"));

            // The condensing sheet removes NotRevSection and takes its air-side results from the
            // reversible working point. It prints the sensible heat ratio as the fixed value 1.
            if (isRevCond)
            {
                rdi.RemoveSection("NotRevSection");

                rdi.ReplacePlaceHolderText("FinsInletTempValue", wp.InletTemperature.ToString("0.00"));
                rdi.ReplacePlaceHolderText("InletHumValue", wp.InletRelHumidity.ToString("0.00"));
                rdi.ReplacePlaceHolderText("CondensateValue", wp.AirCondensate.ToString("0.00"));
                rdi.ReplacePlaceHolderText("FinsOutletTempValue", wp.OutletAirTemp.ToString("0.00"));
                rdi.ReplacePlaceHolderText("OutletHumValue", wp.OutletRelHumidity.ToString("0.00"));
                rdi.ReplacePlaceHolderText("FinsPressureDropWetDryValue", $"{wp.AirPressureDrop:0}/{wp.AirPressureDropDry:0}");
                rdi.ReplacePlaceHolderText("CapacityValue", wp.Capacity.ToString("N2"));
                rdi.ReplacePlaceHolderText("SHRValue", 1d);

                // The piece count in the coil caption reads 0 on the condensing sheet, so only the
                // normal sheet shows the ordered quantity.
                batchCountLabel = "0";
            }
            else
            {
                // The normal sheet reads the current fin-side results. Outlet humidity uses the
                // value prepared by the switch above.
                rdi.ReplacePlaceHolderText("FinsInletTempValue", ftf.InletTemp.ToString("0.00"));
                rdi.ReplacePlaceHolderText("InletHumValue", ftf.InletHumidity.ToString("0.00"));
                rdi.ReplacePlaceHolderText("CondensateValue", ftf.CondensateCurrent.ToString("0.00"));
                rdi.ReplacePlaceHolderText("FinsOutletTempValue", ftf.OutletTempCurrent.ToString("0.00"));
                rdi.ReplacePlaceHolderText("OutletHumValue", outletRh);
                rdi.ReplacePlaceHolderText("FinsPressureDropWetDryValue", $"{ftf.PressureDrop:0}/{ftf.PressureDropDry:0}");
                rdi.ReplacePlaceHolderText("CapacityValue", ftf.CapacityCurrent.ToString("N2"));
                rdi.ReplacePlaceHolderText("SHRValue", ftf.SensibleHeatRatio.ToString("N2"));
            }
            // The caption text, for example n° 3 followed by the sign, the capillary string and
            // the mode suffix, is paired with the exchanger's Base64 encoding, as in the quotation
            // rows.
            rdi.ReplacePlaceHolderText("CoilInfoSign", new SerializedPair($"n° {batchCountLabel} {he.Sign}{distString}{revCondenseString}", Utilities.EncodeHesToBase64Url(new[] { he })));

            rdi.ReplacePlaceHolderText("InternalFluidValue", texts[ttd.Fluid.ToString()].ToUpperInvariant() + internalFluidConcentration);
            rdi.ReplacePlaceHolderText("IntFluidFouling", tubesCoilFoulingString);

            // Single-phase coils get a three-row table of temperatures, flows, velocity and
            // pressure drop. Two-phase coils get a four-row table chosen by exchanger group and
            // sheet mode. Every row has seven cells: a label, value and unit, an empty spacer,
            // then a second label, value and unit.
            if (he.Type.IsMonoPhaseCoil)
            {
                // If either input on the tube side was a flow rate, the user's own value and unit
                // replace the computed dm³/h figure.
                if (ttd.SecondInputType.IsFlowRate() || ttd.FirstInputType.IsFlowRate())
                {
                    tubesFlowRate = ttd.InputUnitFlowRate;
                    tubesFlowRateUoM = ttd.FlowRateInputUoM;
                }

                rdi.InsertRowsInTable("InternalFluidTable", new[] { new object[] { texts["InletTemperature"], ttd.InletTemp.ToString("0.00"), texts["CelsiusSign"], "", texts["OutletTemperature"], ttd.OutletTempCurrent.ToString("0.00"), texts["CelsiusSign"] },
                                                                    new object[] { texts["FlowRateVol"], tubesFlowRate.ToString("0.00"), texts[tubesFlowRateUoM.ToString()], "", texts["Velocity"], tubesVelocity, texts["MeterPerSec"] },
                                                                    new object[] { texts["FlowRateMass"], ttd.MassFlowRate.ToString("0.00"), texts["KgPerHour"], "", texts["PressureDrop"], ttd.PressureDrop.ToString("0.00"), texts["KiloPascalSign"] }});
            }
            else
            {
                // Air-cooled units, and condensing units on their normal sheet, show evaporator
                // rows. Air-heated units show condenser rows from the current data, and the
                // condensing sheet shows condenser rows from the reversible working point. Any
                // other group inserts no circuit rows.
                if ((he.Type.Group == HeatExchangerGroup.AirCooled) || isNotRevCond)
                {
                    rdi.InsertRowsInTable("InternalFluidTable", new[] { new object[] { texts["FlowRateMass"], ttd.MassFlowRate.ToString("0.00"), texts["KgPerHour"], "", texts["InletTitle"], ttd.InletVaporQuality.ToString("0.00"), "" },
                                                                    new object[] { texts["EvapTemperature"], ttd.EvaporatingTemperature.ToString("0.0"), texts["CelsiusSign"], "", texts["EvapPressure"], ttd.EvaporatingPressure.ToString("0.00"), texts["barA"] },
                                                                    new object[] { texts["Superheating"], ttd.Superheating.ToString("0.0"), texts["KelvinSign"], "", texts["CapillarsPressureDrop"], ttd.CapillarsPressureDrop.ToString("0.00"), texts["KiloPascalSign"] },
                                                                    new object[] { texts["ThermSummaryPressureDropGlide"], ttd.TemperatureDrop.ToString("0.00"), texts["KelvinSign"], "", texts["CircuitPressureDrop"], ttd.PressureDrop.ToString("0.00"), texts["KiloPascalSign"] }});
                }
                else if (he.Type.Group == HeatExchangerGroup.AirHeated)
                {
                    rdi.InsertRowsInTable("InternalFluidTable", new[] { new object[] { texts["FlowRateMass"], ttd.MassFlowRate.ToString("0.00"), texts["KgPerHour"], "", texts["VaporTubeVelocity"], ttd.TubesVaporVelocity.ToString("0.00"), texts["MeterPerSec"] },
                                                                    new object[] { texts["CondTemperature"], ttd.CondensingTemperature.ToString("0.0"), texts["CelsiusSign"], "", texts["CondPressure"], ttd.CondensingPressure.ToString("0.00"), texts["barA"] },
                                                                    new object[] { texts["Superheating"], ttd.Superheating.ToString("0.0"), texts["KelvinSign"], "", texts["Subcooling"], ttd.Subcooling.ToString("0.0"), texts["KelvinSign"] },
                                                                    new object[] { texts["ThermSummaryPressureDropGlide"], ttd.TemperatureDrop.ToString("0.00"), texts["KelvinSign"], "", texts["CircuitPressureDrop"], ttd.PressureDrop.ToString("0.00"), texts["KiloPascalSign"] }});
                }
                else if (isRevCond)
                {
                    rdi.InsertRowsInTable("InternalFluidTable", new[] { new object[] { texts["FlowRateMass"], wp.LiquidFlowRate.ToString("0.00"), texts["KgPerHour"], "", texts["VaporTubeVelocity"], wp.TubesVaporVelocity.ToString("0.00"), texts["MeterPerSec"] },
                                                                    new object[] { texts["CondTemperature"], wp.LiquidCondTemp.ToString("0.0"), texts["CelsiusSign"], "", texts["CondPressure"], wp.LiquidCondPress.ToString("0.00"), texts["barA"] },
                                                                    new object[] { texts["Superheating"], wp.LiquidSuperheating.ToString("0.0"), texts["KelvinSign"], "", texts["Subcooling"], wp.LiquidSubcooling.ToString("0.0"), texts["KelvinSign"] },
                                                                    new object[] { texts["ThermSummaryPressureDropGlide"], wp.LiquidTemperatureDrop.ToString("0.00"), texts["KelvinSign"], "", texts["CircuitPressureDrop"], wp.LiquidPressureDrop.ToString("0.00"), texts["KiloPascalSign"] }});
                }
            }

            // The materials and accessories rows come from iterator helpers. Threaded connection
            // ends are listed by the accessories helper and left out by the materials helper.
            rdi.InsertRowsInTable("MaterialsTable", GenerateTherminatorMaterialsList(he, texts));
            rdi.InsertRowsInTable("AccessoriesTable", GenerateTherminatorAccessoriesList(he, texts));

            rdi.ReplacePlaceHolderText("WeightValue", $"{he.Weight:0.00} {texts["KgSign"]}");
            rdi.ReplacePlaceHolderText("InnerVolValue", $"{he.InnerVolume:0.00} {texts["Dm3Sign"]}");
            rdi.ReplacePlaceHolderText("PedValue", $"{texts[he.NormsData.PedClassification.Category.ToString()]}");
            rdi.ReplacePlaceHolderText("MinMaxTempValue", $"{he.OperatingConditions.MinTemp}{texts["CelsiusSign"]} / {he.OperatingConditions.MaxTemp}{texts["CelsiusSign"]}");
            rdi.ReplacePlaceHolderText("MaxPressValue", $"{he.OperatingConditions.MaxPressure} {texts["BarG"]}");
            // Surface safety is printed only when it is positive, as a whole percent. For example,
            // 10 shows the Safety text followed by 10%.
            rdi.ReplacePlaceHolderText("SafetySurfValue", ftf.SafetyOnSurface > 0d ? $"{texts["Safety"]} {ftf.SafetyOnSurface:N0}%" : "");
            rdi.ReplacePlaceHolderText("ExchSurfaceValue", $"{he.ExchangeSurface.ToString("0.00")} {texts["SquareMeter"]}");

            // Without custom working points the whole WorkingPointsSection is removed instead.
            if (drawAdditionalWp)
            {
                var rows = new List<object[]>();
                string tableId, sectionId;

                // Only the table for the coil's phase is filled; the other section is removed.
                // Monophase coils use MonoWPTable and remove BFWPSection, while two-phase coils
                // use BFWPTable and remove MonoWPSection. Each custom point gives one row of
                // fourteen cells.
                if (he.Type.IsMonoPhaseCoil)
                {
                    tableId = "MonoWPTable";
                    sectionId = "BFWPSection";
                }
                else
                {
                    tableId = "BFWPTable";
                    sectionId = "MonoWPSection";
                }
                rdi.RemoveSection(sectionId);

                foreach (var wps in he.CustomWorkingPoints)
                {
                    rows.Add(new object[] { wps.Capacity.ToString("0.00"),
                                            wps.SensibleHeatRatio.ToString("0.00"),
                                            wps.DryAirFlowRate.ToString("0"),
                                            wps.InletTemperature.ToString("0.00"),
                                            wps.InletRelHumidity.ToString("0.00"),
                                            wps.OutletAirTemp.ToString("0.00"),
                                            wps.OutletRelHumidity.ToString("0.00"),
                                            wps.AirPressureDrop.ToString("0.00"),
                                            wps.AirCondensate.ToString("0.00"),
                                            wps.LiquidFlowRate.ToString("0"),
                                            wps.LiquidInletTemp.ToString("0.00"),
                                            wps.LiquidOutletTemp.ToString("0.00"),
                                            wps.TubesLiquidVelocity.ToString("0.00"),
                                            wps.LiquidPressureDrop.ToString("0.00")});
                }
                rdi.InsertRowsInTable(tableId, rows);
            }
            else
            {
                rdi.RemoveSection("WorkingPointsSection");
            }

            // The temperature graph goes only on the normal sheet, and only if the caller supplied
            // one for this exchanger's Id. Both image dictionaries may be null at this point.
            if (!printRevCondensingMode && tempGraphs != null && tempGraphs.TryGetValue(he.Id, out var tempGraph))
            {
                rdi.ReplacePlaceHolderImage("TempGraph", tempGraph);
            }

            // The 2D drawing is placed only when drawings were requested and an image exists for
            // this exchanger's Id.
            if (isPrintDrawings && he2DPreviews != null && he2DPreviews.TryGetValue(he.Id, out var he2dp))
            {
                rdi.ReplacePlaceHolderImage("HePreview2D", he2dp);
            }

            rdi.CleanSectionsPlaceHolders();
            return rdi;
        }

        /// <summary>
        /// Builds the loose-items page from the project's validated, non-deprecated items. Each
        /// item becomes one row with reference, description, notes, quantity and unit price.
        /// </summary>
        private static DocumentInspector GenerateLooseItemsReport(ProjectData project, CultureInfo culture, IDictionary<string, string> texts)
        {
            var rdi = LocalizeTexts(texts, "LooseItemsTemplate.docx");

            var data = new List<object[]>();

            // li is a lazy query and is enumerated twice: once for the total and once for the
            // rows.
            var li = project.LooseItems.Values.Where(v => v.IsValidated && !v.IsDeprecated);

            // The total skips items flagged IsInvalid, although those items still get a row.
            // Quantity is cast to decimal before the multiplication, so 3 × 10.00 and 1 × 5.50
            // give 35.50.
            var totalCost = li.Where(v => !v.IsDeprecated && !v.IsInvalid && v.IsValidated).Sum(v => v.UnitPrice * (decimal)v.Quantity);

            foreach (var item in li)
            {
                // The unit price uses the 0.00 format with the current thread culture, not the
                // culture parameter.
                data.Add(new object[]
                {
                    item.Reference, item.Info.Description, item.Notes, item.Quantity, $"{item.UnitPrice:0.00}"
                });
            }

            rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
            rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
            rdi.ReplacePlaceHolderText("CustomerValue", project.Customer.CustomerName);
            rdi.ReplacePlaceHolderText("FAOValue", project.Customer.Reference ?? "");
            rdi.ReplacePlaceHolderText("RefValue", project.Description);
            rdi.ReplacePlaceHolderText("ProjectIdValue", project.Id);
            rdi.ReplacePlaceHolderText("ContValue", project.Creator);
            rdi.ReplacePlaceHolderText("EmailValue", project.CurrentUser.Email);

            rdi.InsertRowsInTable("LooseItemsTable", data);

            rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
            rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
            // The total is printed with two decimals, so 35.5 appears as 35.50.
            rdi.ReplacePlaceHolderText("LiTotCost", $"{totalCost:0.00}");

            return rdi;
        }

        /// <summary>
        /// Builds the recovery-system page in this order: project header, efficiency and compliance
        /// values, a thermal table per exchanger, an exchanger detail table, then the fixed,
        /// anti-freezing and custom working-point tables. Sections with nothing to show are removed
        /// at the end. The system needs at least one supply and one graph entry, because several
        /// values are read from the first of each.
        /// </summary>
        private static DocumentInspector GenerateRecoverySystemReport(RecoverySystem rs, CultureInfo culture, IDictionary<string, string> texts, Image recSys2DPreview)
        {
            var rdi = LocalizeTexts(texts, "RecoverySystemTemplate.docx");
            var pd = rs.Project;

            // The header fields need the owning project. GoodsRendValue falls back to the literal
            // TBD here, and PaymValue is the literal TBA rather than a localized text.
            if (pd != null)
            {
                rdi.ReplacePlaceHolderText("DateOfTheDay", DateTime.Now.ToShortDateString());
                rdi.ReplacePlaceHolderText("SecretCode", GenerateSecretCode(pd));
                rdi.ReplacePlaceHolderText("ReleaseInfo", GenerateVersionString());
                rdi.ReplacePlaceHolderText("CustomerValue", pd.Customer.CustomerName);
                rdi.ReplacePlaceHolderText("FAOValue", pd.Customer.Reference ?? "");
                rdi.ReplacePlaceHolderText("RefValue", rs.Description);
                rdi.ReplacePlaceHolderText("OfferValue", pd.Id);
                rdi.ReplacePlaceHolderText("RevValue", $"{rs.VersionNumber:00}");
                rdi.ReplacePlaceHolderText("ContValue", pd.Creator);
                rdi.ReplacePlaceHolderText("GoodsRendValue", texts.TryGetValue("GR" + pd.Customer.GoodsRendered, out var gr) ? gr : "TBD");
                rdi.ReplacePlaceHolderText("PackValue", texts[pd.Customer.Packing.ToString()]);
                rdi.ReplacePlaceHolderText("PaymValue", "TBA");
                rdi.ReplacePlaceHolderText("OffValValue", pd.Customer.OfferValidity);
                rdi.ReplacePlaceHolderText("DelValue", !pd.DefaultDeliveryDate.HasValue ? texts["TBDSign"] : pd.DefaultDeliveryDate.Value.ToShortDateString());
            }

            rdi.ReplacePlaceHolderImage("GraphImg", recSys2DPreview);
            rdi.ReplacePlaceHolderText("EffDesValue", rs.Efficiency.ToString("0"));
            // The ERP efficiency is filled for any efficiency type other than None, and the
            // unbalanced value only for ERP_EN13053. The matching template sections are removed
            // near the end.
            if (rs.EfficiencyType != EfficiencyType.None)
            {
                rdi.ReplacePlaceHolderText("EffERPValue", rs.ERPEfficiency.ToString("0"));
            }
            if (rs.EfficiencyType == EfficiencyType.ERP_EN13053)
            {
                rdi.ReplacePlaceHolderText("EffERPUnbValue", rs.ERPUnbalancedEfficiency.ToString("0"));
            }
            rdi.ReplacePlaceHolderText("CapacityValue", rs.TotalCapacity.ToString("0.00"));

            // The compliance text joins the ERP label and the VDI label, with a dash between them
            // when both apply. The ERP label is used when the type is not None and the ERP
            // efficiency rounds to at least 68. Math.Round rounds halves to even, so 67.5
            // qualifies and 67.4 does not. With neither label the text becomes a spaced slash;
            // concatenation treats the null starting value as empty.
            string ernvdiString = null;
            if (rs.EfficiencyType != EfficiencyType.None && Math.Round(rs.ERPEfficiency, 0) >= 68)
            {
                ernvdiString += texts["ERP"];
            }
            if (rs.EfficiencyType != EfficiencyType.None && Math.Round(rs.ERPEfficiency, 0) >= 68 && rs.IsVDI)
            {
                ernvdiString += " - ";
            }
            if (rs.IsVDI)
            {
                ernvdiString += texts["VDI"];
            }
            if (ernvdiString == null)
            {
                ernvdiString += " / ";
            }
            rdi.ReplacePlaceHolderText("ComplValue", ernvdiString);

            // Fluid, glycol share and freezing point come from the first supply exchanger's tube
            // side. The flow rate shown is the system total with the kg/h label.
            rdi.ReplacePlaceHolderText("FluidValue", texts[rs.Supplies.First().Key.ThermodynamicData.TubesSide.Fluid.ToString()]);
            string glycolString = (rs.Supplies.First().Key.ThermodynamicData.TubesSide.Fluid.MixingType != MixingType.Pure) ? $"{rs.Supplies.First().Key.ThermodynamicData.TubesSide.MixtureConcentration:0}% {texts[rs.Supplies.First().Key.ThermodynamicData.TubesSide.GlycolPercType.ToString()]}" : "";
            rdi.ReplacePlaceHolderText("GlycolPercentage", glycolString);
            rdi.ReplacePlaceHolderText("TubesFlowRate", rs.TotalFluidMassFlowRate.ToString("0"));
            rdi.ReplacePlaceHolderText("FlowRateUnit", texts["KgPerHour"]);
            rdi.ReplacePlaceHolderText("FreezPointValue", $"{rs.Supplies.First().Key.ThermodynamicData.TubesSide.FluidFreezingPoint:0.00}{texts["CelsiusSign"]}");

            var data = new List<object[]>();
            FinsThermodynamicData ftf = null;
            TubesThermodynamicData ttf = null;
            string cond = "";
            string ihs = "";
            string ihus = "";
            // The condition sign and the humidity type come from the first graph entry and apply
            // to the whole thermal table. This mapping is the same one GetTempCondSign uses.
            switch (rs.Graph.First().Key.ThermodynamicData.FinsSide.VolumTempCondition)
            {
                case VolumTemperatureCondition.Standard:
                    cond = "S";
                    break;
                case VolumTemperatureCondition.Normal:
                    cond = "N";
                    break;
                case VolumTemperatureCondition.Effective:
                    cond = "E";
                    break;
                case VolumTemperatureCondition.Outlet:
                    cond = "X";
                    break;
                case VolumTemperatureCondition.None:
                    cond = "";
                    break;
            }
            rdi.ReplacePlaceHolderText("TCS", cond);
            // Besides the sign, this switch picks the unit label. The sign also decides which
            // inlet value each row prints in the loop below.
            switch (rs.Graph.First().Key.ThermodynamicData.FinsSide.InletHumidityType)
            {
                case HumidityInputType.RelHumidity:
                    ihs = "RH";
                    ihus = texts["UoMRelHumidity"];
                    break;
                case HumidityInputType.HumidityRatio:
                    ihs = "HR";
                    ihus = texts["UoMHumidityRatio"];
                    break;
                case HumidityInputType.DewPointTemp:
                    ihs = "TDP";
                    ihus = texts["UoMDewPointTemp"];
                    break;
                case HumidityInputType.WetBulbTemp:
                    ihs = "TWB";
                    ihus = texts["UoMWetBulbTemp"];
                    break;
            }
            rdi.ReplacePlaceHolderText("IHT", ihs);
            rdi.ReplacePlaceHolderText("IHU", ihus);
            double i = 0;
            // Entries not flagged IsExhaust come first, then the rest, each ordered by graph node
            // Id. The detail table below uses the same order, so the rows of the two tables line
            // up.
            foreach (var rgd in rs.Graph.OrderBy(v => v.Key.IsExhaust).ThenBy(v => v.Value.Id))
            {
                var he = rgd.Key;
                ftf = he.ThermodynamicData.FinsSide;
                ttf = he.ThermodynamicData.TubesSide;

                // The sign chosen above selects the matching fin-side inlet property for this
                // exchanger.
                switch (ihs)
                {
                    case "RH":
                        i = ftf.RHIn;
                        break;
                    case "HR":
                        i = ftf.XIn;
                        break;
                    case "TDP":
                        i = ftf.TDewPointIn;
                        break;
                    case "TWB":
                        i = ftf.TWetBulbIn;
                        break;
                }

                string ihi, ihf;
                // Values within a 0.01 tolerance of 100, judged by Utils.AreSimilar, print without
                // decimals; all others print with two. For example, 99.995 prints as 100 and
                // 55.123 as 55.12.
                if (Utils.AreSimilar(i, 100, 0.01))
                {
                    ihi = i.ToString("0");
                }
                else
                {
                    ihi = i.ToString("0.00");
                }
                // Outlet relative humidity is capped at 100 before formatting, so 101.2 prints as
                // 100.
                if (Utils.AreSimilar(Math.Min(100, ftf.RHOutCurrent), 100, 0.01))
                {
                    ihf = Math.Min(100, ftf.RHOutCurrent).ToString("0");
                }
                else
                {
                    ihf = Math.Min(100, ftf.RHOutCurrent).ToString("0.00");
                }

                // Each row has sixteen cells. Capacity is shown as an absolute value, with two
                // decimals below 1000 and one decimal from 1000 up, so 850.456 gives 850.46 and
                // 1250.44 gives 1250.4. Air flow is converted to m³/h. The sensible ratio is the
                // current sensible capacity divided by the design capacity.
                data.Add(new[]{
                                rgd.Value.Id + " " + rgd.Key.Reference,
                                (Math.Abs(ftf.CapacityDesign) < 1000) ? Math.Abs(ftf.CapacityDesign).ToString("0.00") : Math.Abs(ftf.CapacityDesign).ToString("0.0"),
                                ftf.MassDryFlowRateToUoM(ftf.DryAirFlowRate, AirFlowRateUnit.CubeMeterPerHour, he.FinnedLength, he.FinnedHeight).ToString("0"),
                                ftf.InletTemp.ToString("0.00"),
                                ihi,
                                ftf.OutletTempDesign.ToString("0.00"),
                                ihf,
                                he.FinsSideFaceVelocity.ToString("0.00"),
                                ftf.PressureDrop.ToString("0"),
                                ftf.PressureDropDry.ToString("0"),
                                (ftf.CapacitySensibleCurrent / ftf.CapacityDesign).ToString("0.00"),
                                ttf.MassFlowRate.ToString("0"),
                                ttf.InletTemp.ToString("0.00"),
                                ttf.OutletTempDesign.ToString("0.00"),
                                he.TubesSideVelocity.ToString("0.00"),
                                ttf.PressureDrop.ToString("0.0")});
            }

            rdi.SetPlaceHolderTableRows("ThermicDesign", data);

            data = new List<object[]>();
            string signString = null;
            string sizeAndWeight = null;
            string notesCh = null;
            string safetyNotes;
            string capacitySafety;
            // A second pass, in the same order, builds one detail row per exchanger. Each row
            // holds the graph Id and reference on two lines, the quantity and sign paired with the
            // Base64 encoding, a multi-line description, and the rounded total cost.
            foreach (var rgd in rs.Graph.OrderBy(v => v.Key.IsExhaust).ThenBy(v => v.Value.Id))
            {
                var he = rgd.Key;
                var exName = rgd.Value.Id + "\n" + he.Reference;
                // Safety notes are added only when they are non-zero according to
                // Utils.AreSimilar, printed as whole percents. For example, 5 gives the
                // SafetyOnSurface text followed by 5%.
                if (!Utils.AreSimilar(he.ThermodynamicData.FinsSide.SafetyOnSurface, 0))
                {
                    safetyNotes = $"{texts["SafetyOnSurface"]}: {he.ThermodynamicData.FinsSide.SafetyOnSurface:0}%";
                }
                else
                {
                    safetyNotes = "";
                }
                if (!Utils.AreSimilar(he.ThermodynamicData.FinsSide.SafetyOnCapacity, 0))
                {
                    capacitySafety = $"{texts["SafetyOnCapacity"]}: {he.ThermodynamicData.FinsSide.SafetyOnCapacity:0}%";
                }
                else
                {
                    capacitySafety = "";
                }
                var quantity = he.BatchCount;
                signString = $"{quantity}x {he.Sign}";
                // The first line of the description lists the tube, fin and shoulder materials.
                // The second gives the overall dimensions, empty weight, inner volume and any
                // safety notes.
                sizeAndWeight = $"{texts["Tubes"]} {he.TubesData.Tube} / {texts["Fins"]} {he.FinsData.Fin} / {texts["Frame"]} {he.FrameData.Shoulders}\n{texts["Overall"]} [LxHxP] {he.OverallDimensions} - {texts["EmptyWeight"]}: {he.Weight:0.00}{texts["KgSign"]} - {texts["InnerVolume"]}: {he.InnerVolume:0.00}{texts["Dm3Sign"]} - {safetyNotes}{capacitySafety}";
                // Connection, accessory, test and document information is added on its own line,
                // but only when that list is not empty.
                string additionalSizes = GenerateAdditionalInfoList(he, texts);
                if (additionalSizes.Length > 0)
                {
                    sizeAndWeight += "\n" + additionalSizes;
                }
                // Customer notes are added after a newline, with CRLF pairs reduced to LF, so
                // every break inside the cell is a single LF.
                if (he.CustomerNotes != "")
                {
                    notesCh = he.CustomerNotes.Replace("\r\n", "\n");
                    sizeAndWeight += "\n" + notesCh;
                }

                var base64 = Utilities.EncodeHesToBase64Url(new[] { he });

                data.Add(new object[]
                {
                    exName,
                    new SerializedPair(signString, base64),
                    sizeAndWeight,
                    (Math.Round(he.TotalCost)).ToString("0")
                });
            }

            rdi.SetPlaceHolderTableRows("HEDet", data);

            // Each root graph entry's Key supplies IsSupply, the additional working points and the
            // thermodynamic data. Value.Id is the label printed in the working-point tables.
            var heGroups = rs.FindRootsGraphData();

            //WORKING POINTS
            //fixed
            data = new List<object[]>();
            // Five slots per series feed the five value columns of each fixed-point row. Fixed
            // points fill them in GroupId order, with the first point in slot 0.
            var inDesign = new double[5];
            var outDesign = new double[5];
            var capacityDesign = new double[5];
            var efficiencyDesign = new double[5];

            // Each supply group, ordered by Id, adds three rows: inlet temperature labelled with
            // the group Id, then outlet temperature, then capacity.
            foreach (var heGroup in heGroups.Where(v => v.Key.IsSupply).OrderBy(v => v.Value.Id))
            {
                var wpSorted = heGroup.Key.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Fixed).OrderBy(v => v.GroupId);
                int i2 = 0;
                foreach (var wp in wpSorted)
                {
                    inDesign[i2] = wp.InletTemperature;
                    outDesign[i2] = wp.OutletAirTemp;
                    capacityDesign[i2] = wp.Capacity;
                    efficiencyDesign[i2] = wp.Efficiency;
                    i2++;
                }
                data.Add(new object[] { heGroup.Value.Id + ": " + texts["TInShort"], $"{inDesign[0]:0}{texts["CelsiusSign"]}", $"{inDesign[1]:0}{texts["CelsiusSign"]}", $"{inDesign[2]:0}{texts["CelsiusSign"]}", $"{inDesign[3]:0}{texts["CelsiusSign"]}", $"{inDesign[4]:0}{texts["CelsiusSign"]}" });
                data.Add(new object[] { texts["TOut"], $"{outDesign[0]:0.00}{texts["CelsiusSign"]}", $"{outDesign[1]:0.00}{texts["CelsiusSign"]}", $"{outDesign[2]:0.00}{texts["CelsiusSign"]}", $"{outDesign[3]:0.00}{texts["CelsiusSign"]}", $"{outDesign[4]:0.00}{texts["CelsiusSign"]}" });
                data.Add(new object[] { texts["Capacity"], $"{capacityDesign[0]:0.00}{texts["KiloWatt"]}", $"{capacityDesign[1]:0.00}{texts["KiloWatt"]}", $"{capacityDesign[2]:0.00}{texts["KiloWatt"]}", $"{capacityDesign[3]:0.00}{texts["KiloWatt"]}", $"{capacityDesign[4]:0.00}{texts["KiloWatt"]}" });
            }
            // A single efficiency row follows all groups. It uses the values the arrays hold after
            // the last group has been processed.
            data.Add(new object[] { texts["EffShort"], $"{efficiencyDesign[0]:0.00}%", $"{efficiencyDesign[1]:0.00}%", $"{efficiencyDesign[2]:0.00}%", $"{efficiencyDesign[3]:0.00}%", $"{efficiencyDesign[4]:0.00}%" });

            rdi.SetPlaceHolderTableRows("FixedWP", data);

            //anti-freezing
            var heWithAf = heGroups.First(v => v.Key.IsSupply);
            // The anti-freezing reference is the first AntiFreezing point of the first supply
            // group. Without such a point, the anti-freezing texts and table are skipped.
            var afWp = heWithAf.Key.AdditionalWorkingPoints.FirstOrDefault(v => v.Type == WorkingPointType.AntiFreezing);

            if (afWp != null)
            {
                var noteText = texts["AntifreezText"];
                var antifreezeText = texts["AntifreezeText2"];
                var afSelectedTemperature = afWp.InletTemperature;
                var powerAdded = 0d;
                var powerAddedPartial = 0d;
                var powerAddedHighest = 0d;
                string tempInfo = afSelectedTemperature.ToString("0.00") + texts["CelsiusSign"];
                var exName = "";
                foreach (var he in heGroups.Where(v => v.Key.IsSupply))
                {
                    var ftfLocal = he.Key.ThermodynamicData.FinsSide;
                    // A heating figure is computed only for supply groups whose design inlet
                    // temperature is below the anti-freezing temperature.
                    if (afSelectedTemperature > ftfLocal.InletTemp)
                    {
                        // Thermodynamics.GetGasProp is asked for ExtVectPropertyId.DensityDry at
                        // the design inlet temperature and working pressure, with the inlet
                        // humidity divided by 100, so 80 becomes 0.8. Constants.KELVIN converts
                        // the Celsius temperature to an absolute one.
                        powerAddedHighest = Thermodynamics.GetGasProp(ExtVectPropertyId.DensityDry, ftfLocal.Fluid.Id, ftfLocal.InletTemp + Constants.KELVIN, ftfLocal.WorkPressure, double.NaN,
                               ftfLocal.InletHumidity / 100, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
                        // That value is passed to Thermodynamics.GetGasHG at the anti-freezing
                        // temperature, together with the fluid's molar fractions. The result is
                        // then compared with the design inlet value HIn.
                        powerAdded = Thermodynamics.GetGasHG(ftfLocal.Fluid.Id, afSelectedTemperature + Constants.KELVIN, ftfLocal.WorkPressureInput, powerAddedHighest, ftfLocal.Fluid.MolarFractionO2, ftfLocal.Fluid.MolarFractionN2, ftfLocal.Fluid.MolarFractionCO2, ftfLocal.Fluid.MolarFractionH2O);
                        // The difference times the dry-air flow, divided by 3600 and then by 1000,
                        // is the figure printed with the kW suffix. For example, a flow of 3600
                        // and a difference of 5000 give 3600 × 5000 / 3600 / 1000 = 5.00.
                        powerAddedPartial = ftfLocal.DryAirFlowRate * (powerAdded - ftfLocal.HIn) / 3600.0 / 1000.0;

                        // Entries build up as the group Id, an arrow and the value with the kW
                        // suffix, each followed by a semicolon and a space.
                        exName = exName + he.Value.Id + " -> " + powerAddedPartial.ToString("0.00") + "kW; ";
                    }
                }
                // YYY in the second sentence is replaced by the list of entries. When no group
                // needs heating, the second sentence is left blank.
                if (exName != "")
                {
                    // Removes the final semicolon and space and adds a period. For example, A1 ->
                    // 2.50kW; B1 -> 1.75kW; becomes A1 -> 2.50kW; B1 -> 1.75kW.
                    exName = exName.Remove(exName.Length - 2, 2) + ".";
                    antifreezeText = antifreezeText.Replace("YYY", exName);
                }
                else
                {
                    antifreezeText = "";
                }
                // XXX in the first sentence becomes the anti-freezing temperature with two
                // decimals and the Celsius sign.
                noteText = noteText.Replace("XXX", tempInfo);
                rdi.ReplacePlaceHolderText("AntifreezePhrase", noteText);
                rdi.ReplacePlaceHolderText("AntifreezePhrase2", antifreezeText);

                data = new List<object[]>();
                // The anti-freezing table lists every root group, supply or not, ordered by Id.
                // Each point adds three rows: outlet temperature, capacity and efficiency.
                foreach (var he in heGroups.OrderBy(v => v.Value.Id))
                {
                    var wpSorted = he.Key.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.AntiFreezing).OrderBy(v => v.GroupId);
                    foreach (var wp in wpSorted)
                    {
                        data.Add(new object[] { he.Value.Id + ": " + texts["TOut"], $"{wp.OutletAirTemp:0.00}{texts["CelsiusSign"]}" });
                        data.Add(new object[] { texts["Capacity"], $"{wp.Capacity:0.00}{texts["KiloWatt"]}" });
                        data.Add(new object[] { texts["EffShort"], $"{wp.Efficiency:0.00}%" });
                    }
                }
                rdi.SetPlaceHolderTableRows("AntiFrWP", data);
            }

            //custom
            data = new List<object[]>();
            // The custom working points are taken from the first root group. Each one is then
            // matched in every group by GroupId, and First throws if a group has no point with
            // that GroupId.
            var wpRef = heGroups.First().Key.AdditionalWorkingPoints.Where(v => v.Type == WorkingPointType.Custom);

            foreach (var wpR in wpRef)
            {
                // For each custom point, groups not flagged IsExhaust come first and then the
                // rest, each ordered by Id. Each group adds one row of fifteen cells.
                foreach (var he in heGroups.OrderBy(v => v.Key.IsExhaust).ThenBy(v => v.Value.Id))
                {
                    var wp = he.Key.AdditionalWorkingPoints.First(v => v.GroupId == wpR.GroupId);
                    ftf = he.Key.ThermodynamicData.FinsSide;
                    ttf = he.Key.ThermodynamicData.TubesSide;

                    string ihiw, ihfw;
                    // The same rule as in the thermal table applies here: values near 100 print
                    // without decimals. It is applied to the working point's inlet and outlet
                    // relative humidity.
                    if (Utils.AreSimilar(wp.InletRelHumidity, 100, 0.01))
                    {
                        ihiw = wp.InletRelHumidity.ToString("0");
                    }
                    else
                    {
                        ihiw = wp.InletRelHumidity.ToString("0.00");
                    }
                    if (Utils.AreSimilar(wp.OutletRelHumidity, 100, 0.01))
                    {
                        ihfw = wp.OutletRelHumidity.ToString("0");
                    }
                    else
                    {
                        ihfw = wp.OutletRelHumidity.ToString("0.00");
                    }
                    // Air flow and the face and tube velocities come from the group's design data.
                    // Temperatures, capacity, humidities, pressure drops and liquid flow come from
                    // the working point. The ratio is the sensible capacity divided by the point's
                    // total capacity.
                    data.Add(new[]{
                                    he.Value.Id,
                                    Math.Abs(wp.Capacity).ToString("0.00"),
                                    ftf.MassDryFlowRateToUoM(ftf.DryAirFlowRate, AirFlowRateUnit.CubeMeterPerHour, he.Key.FinnedLength, he.Key.FinnedHeight).ToString("0"),
                                    wp.InletTemperature.ToString("0.00"),
                                    ihiw,
                                    wp.OutletAirTemp.ToString("0.00"),
                                    ihfw,
                                    he.Key.FinsSideFaceVelocity.ToString("0.00"),
                                    wp.AirPressureDrop.ToString("0.0"),
                                    (wp.CapacitySens / wp.Capacity).ToString("0.00"),
                                    wp.LiquidFlowRate.ToString("0"),
                                    wp.LiquidInletTemp.ToString("0.00"),
                                    wp.LiquidOutletTemp.ToString("0.00"),
                                    he.Key.TubesSideVelocity.ToString("0.00"),
                                    wp.LiquidPressureDrop.ToString("0.0")});
                }
            }
            rdi.SetPlaceHolderTableRows("WPTherm", data);

            //Not Available
            var fixedWp = rs.Supplies.First().Key.AdditionalWorkingPoints.Count(v => v.Type == WorkingPointType.Fixed && v.IsCalculated);
            var afWp2 = rs.Supplies.First().Key.AdditionalWorkingPoints.Count(v => v.Type == WorkingPointType.AntiFreezing && v.IsCalculated);
            var customWp = rs.Supplies.First().Key.CustomWorkingPoints.Count(v => v.IsCalculated);
            // The counts of calculated points on the first supply decide which sections stay. With
            // none of any kind, the whole WPSection is removed; otherwise, each kind with zero
            // calculated points loses only its own section.
            if (fixedWp + afWp2 + customWp == 0)
            {
                rdi.RemoveSection("WPSection");
            }
            else
            {
                if (fixedWp == 0)
                {
                    rdi.RemoveSection("FixedWPSection");
                }
                if (afWp2 == 0)
                {
                    rdi.RemoveSection("AntiFreezingWPSection");
                }
                if (customWp == 0)
                {
                    rdi.RemoveSection("CustomWPSection");
                }
            }

            // None removes the ERP section, and ERP_EN16442 removes only the unbalanced ERP
            // section. Every other type keeps both sections.
            switch (rs.EfficiencyType)
            {
                case EfficiencyType.None:
                    rdi.RemoveSection("ERPSection");
                    break;
                case EfficiencyType.ERP_EN16442:
                    rdi.RemoveSection("ERPUNBSection");
                    break;
            }

            rdi.CleanSectionsPlaceHolders();
            return rdi;
        }

        /// <summary>
        /// Builds the one-line materials text for the summary report: tubes, fins unless the tubes
        /// are bare, frame, and the first header's material, separated by dashes.
        /// </summary>
        private static string GenerateMaterialsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var tubeMat = he.TubesData.Tube;
            var finMat = he.FinsData.Fin;
            var shoulMat = he.FrameData.Shoulders;
            var plateMat = he.FrameData.Plates;
            // Only the first header is described, so HeadersData must not be empty.
            var headerMat = he.HeadersData.First().Header;

            var ex = texts["Frame"];
            var material = plateMat.Material.ToString();
            var frameThickness = plateMat.Thickness.ToString();

            var sb = new StringBuilder(128);
            sb.Append(texts["Tubes"]).Append(' ').Append(tubeMat.Material).Append(' ').Append(tubeMat.Thickness).Append(texts["MillimetersSign"]).Append(" - ");
            if (!he.FinsData.HasBareTubes)
            {
                sb.Append(texts["Fins"]).Append(' ').Append(finMat.Material).Append(' ').Append(finMat.Thickness).Append(texts["MillimetersSign"]).Append(" - ");
            }

            // Plates and shoulders share one entry. If their materials or thicknesses differ, the
            // label becomes Plates/Shoulders and the differing value shows both parts. For
            // example, the same material with thicknesses 1.5 and 2 gives that label, the
            // material, then 1.5/2 and the mm sign.
            if (plateMat.Material != shoulMat.Material)
            {
                ex = $"{texts["Plates"]}/{texts["Shoulders"]}";
                material += $"/{shoulMat.Material}";
            }
            if (plateMat.Thickness != shoulMat.Thickness)
            {
                ex = $"{texts["Plates"]}/{texts["Shoulders"]}";
                frameThickness += $"/{shoulMat.Thickness}";
            }

            sb.Append(ex).Append(' ').Append(material).Append(' ').Append(frameThickness).Append(texts["MillimetersSign"]).Append(" - ");
            sb.Append(texts["Headers"]).Append(' ').Append(headerMat.Material);

            return sb.ToString();
        }

        /// <summary>
        /// Gives the design limits as minimum and maximum temperature, maximum pressure and PED
        /// category, for example -20/120°C @ 16 barG - PED followed by the category text. The °C
        /// and barG parts are fixed strings, not localized texts.
        /// </summary>
        private static string GenerateDesignConditionsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var op = he.OperatingConditions;

            var sb = new StringBuilder(64);
            sb.Append(op.MinTemp).Append('/').Append(op.MaxTemp).Append("°C @ ").Append(op.MaxPressure).Append(" barG - PED ").Append(texts[he.NormsData.PedClassification.Category.ToString()]);

            return sb.ToString();
        }

        /// <summary>
        /// Returns the coil-section note, then the customer notes on the next line. For a
        /// single-section coil only the notes remain; when they are empty, the summary leaves out
        /// its Notes block.
        /// </summary>
        private static string GenerateNotes(HeatExchanger he, IDictionary<string, string> texts)
        {
            var sb = new StringBuilder();
            if (he.CoilSectionsCount > 1)
            {
                if (he.CoilSectionId > 0)
                {
                    sb.Append($"{texts["CoilDivided"]} {he.CoilSectionId}/{he.CoilSectionsCount}.");
                }
                else
                {
                    sb.Append($"{texts["CoilToBeDivided"]} {he.CoilSectionsCount} {texts["Sections"].ToLower()}.");
                }
                sb.Append(Environment.NewLine);
            }
            sb.Append(he.CustomerNotes);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the connection-end text for the first header only. A catalogue item gives its
        /// localized material, type and norm, while a fake or custom item gives only its type. A
        /// counter flange adds its material and the CounterFlanges label.
        /// </summary>
        private static string GenerateConnectionEndsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var h = he.HeadersData.First();
            var sb = new StringBuilder(64);

            var connGroup = h.ConnectionData.ConnectionEnd.Item;
            if (connGroup != null)
            {
                if (!connGroup.IsFake && !connGroup.IsCustom)
                {
                    sb.Append(texts[connGroup.MaterialType.ToString()]).Append(", ").Append(texts[connGroup.Type.ToString()]);
                    sb.Append(' ').Append(h.ConnectionData.ConnectionEndNorm);
                }
                else
                {
                    sb.Append(texts[connGroup.Type.ToString()]);
                }
            }

            var counterFlange = h.ConnectionData.CounterFlange;
            if (counterFlange != null)
            {
                sb.Append(", ").Append(texts[counterFlange.MaterialType.ToString()]).Append(", ").Append(texts["CounterFlanges"]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds a comma-terminated accessories line in a fixed order: gaskets, bolts, supports,
        /// stiffeners, trays, drip tray, cover plates and boxes, duct and painting notes, frame and
        /// fin flags, resistors, drop eliminators, coatings and pickling. Each entry ends with a
        /// comma and a space, and the result is returned untrimmed. GenerateAdditionalInfoList
        /// trims the final separator when it includes this text.
        /// </summary>
        private static string GenerateAccessoriesList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var sb = new StringBuilder(256);
            var hoodString = "";
            if (he.FrameData.IsDuctExecution)
            {
                if (he.FrameData.CoverBoxType == CoverBoxType.None || he.FrameData.CoverBoxType == CoverBoxType.Hood)
                {
                    hoodString = texts["DuctExecNotAirtight"] + ", ";
                }
                else
                {
                    hoodString = texts["DuctExecAirtight"] + ", ";
                }
            }
            var paintingString = "";
            // This is the same copper test as in the detailed report's notes, here ending with a
            // comma instead of a newline.
            if (he.PolymericCoating.Code == CoatingType.None && he.MetallicCoating.Code != CoatingType.JacoCor)
            {
                if ((!he.FinsData.HasBareTubes && he.FinsData.Fin.MaterialType == MaterialType.Copper) ||
                    he.TubesData.Tube.MaterialType == MaterialType.Copper ||
                    he.FrameData.Plates.MaterialType == MaterialType.Copper ||
                    he.FrameData.Shoulders.MaterialType == MaterialType.Copper ||
                    (he.FrameData.CoverPlate != null && he.FrameData.CoverPlate.MaterialType == MaterialType.Copper) ||
                    (he.FrameData.CoverBox != null && he.FrameData.CoverBox.MaterialType == MaterialType.Copper) ||
                    (he.FrameData.IntermediateTray != null && he.FrameData.IntermediateTray.MaterialType == MaterialType.Copper) ||
                    (he.FrameData.HorizontalSupport != null && he.FrameData.HorizontalSupport.MaterialType == MaterialType.Copper) ||
                    (he.FrameData.VerticalSupport != null && he.FrameData.VerticalSupport.MaterialType == MaterialType.Copper) ||
                    he.HeadersData.Any(v => v.Header.MaterialType == MaterialType.Copper) ||
                    he.GasCircuitsData.Any(v => v.Capillar.MaterialType == MaterialType.Copper) ||
                    (he.FrameData.CornerStiffener != null && he.FrameData.CornerStiffener.MaterialType == MaterialType.Copper))
                {
                    paintingString = texts["NoPaintingWarning"] + ", ";
                }
            }

            // Gaskets and bolts are each listed once if any header has them.
            sb.Append(he.HeadersData.Any(v => v.ConnectionData.HasGasket) ? texts["Gaskets"] + ", " : "");
            sb.Append(he.HeadersData.Any(v => v.ConnectionData.HasBolts) ? texts["Bolts"] + ", " : "");
            sb.Append(he.FrameData.HorizontalSupportsCount > 0 ? texts["HorizontalSupports"] + ", " : "");
            sb.Append(he.FrameData.VerticalSupportsCount > 0 ? texts["VerticalSupports"] + ", " : "");
            sb.Append(he.FrameData.CornerStiffenersCount > 0 ? texts["CornerSupports"] + ", " : "");
            // The intermediate-tray entry shows the count, for example 2x, then the tray label and
            // material. The tray object is read only when the count is positive.
            sb.Append(he.FrameData.IntermediateTraysCount > 0 ? (he.FrameData.IntermediateTraysCount.ToString() + "x" + texts["IntermediateTrays"] + " " + he.FrameData.IntermediateTray.Material + ", ") : "");
            sb.Append(he.FrameData.DripTrayType == DripTrayType.None ? "" : texts["DripTray"] + " " + texts[he.FrameData.DripTrayType.ToString()] + " " + he.FrameData.DripTray.Material + ", ");
            sb.Append(he.FrameData.HasInletSideCoverPlate || he.FrameData.HasOutletSideCoverPlate ? texts["CoverPlates"] + ", " : "");
            sb.Append(he.FrameData.CoverBoxType == CoverBoxType.None ? "" : texts["CoverBoxes"] + " " + texts[he.FrameData.CoverBoxType.ToString()] + ", ");
            sb.Append(hoodString);
            sb.Append(paintingString);
            sb.Append(he.FrameData.IsFrameFloating ? texts["FloatingFrame"] + ", " : "");
            sb.Append(he.FinsData.IsContinuousFin ? texts["ContinousFin"] + ", " : "");
            sb.Append(he.DefrostResistorsData.HasResistors ? (texts["DefrostResistors"] + ", ") : "");
            sb.Append(he.DropEliminatorData.Type == DropEliminatorType.None ? "" : (texts["DropEliminators"] + ": " + texts[he.DropEliminatorData.Type.ToString()].ToLower() + " " + texts["With"].ToLower() + " " + texts[he.DropEliminatorData.DropEliminator.MaterialType.ToString()] + " " + texts["Blades"] + ", "));
            // A coating other than Coating.NONE is named by its localized Sign. The polymeric
            // entry also adds the coated parts, plus an Included note when its cost is positive.
            sb.Append(he.MetallicCoating != Coating.NONE ? texts[he.MetallicCoating.Sign] + ", " : "");
            sb.Append(he.PolymericCoating != Coating.NONE ? (texts[he.PolymericCoating.Sign] + " " + texts["On"] + " " + texts[he.PolymericCoatedParts.ToString()] + (he.PolymericCoatingCost > decimal.Zero ? " (" + texts["Included"] + ")" : "") + ", ") : "");
            // Pickling is listed whenever it is available. Its cost is shown as included, for
            // example 200 with the Euro sign, only when the type carries the ServiceTubesSurface
            // flag.
            sb.Append(he.IsPicklingAvailable ? (texts["Pickling"] + ": " + texts[he.PicklingType.ToString()] + (he.PicklingType.HasFlag(PicklingTypes.ServiceTubesSurface) ? (" (" + he.PicklingCost.ToString("0") + texts["EuroSign"] + " " + texts["Included"] + ")") : "") + ", ") : "");

            return sb.ToString();
        }

        /// <summary>
        /// Builds a comma-separated list of the requested documents in a fixed order, with no
        /// trailing separator.
        /// </summary>
        private static string GenerateDocumentsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var sb = new StringBuilder(64);

            // Helper function to append items with a check for empty or null strings
            void AppendItem(bool condition, string value)
            {
                // Blank localized texts are skipped, so no empty entry ever appears between two
                // commas.
                if (condition && !string.IsNullOrWhiteSpace(value))
                {
                    sb.Append(value).Append(", ");
                }
            }

            // Append each document item based on the provided conditions
            AppendItem(he.ExtraData.HasMaterialCertification, texts["MaterialCertification"]);
            AppendItem(he.ExtraData.HasMechanicalCalculations, texts["MechanicalCalculations"]);
            AppendItem(he.ExtraData.HasDrawing2D, texts["Drawing2D"]);
            AppendItem(he.ExtraData.HasDrawing3D, texts["Drawing3D"]);
            AppendItem(he.ExtraData.HasAHRI410Certification, texts["AHRI410Certification"]);
            AppendItem(he.ExtraData.HasOperatingManual, texts["OperatingManual"]);
            AppendItem(he.ExtraData.HasWeldingBook, texts["WeldingBook"]);
            AppendItem(he.ExtraData.HasQCP, texts["QCP"]);
            AppendItem(he.ExtraData.HasOriginCertification, texts["OriginCertification"]);
            AppendItem(he.ExtraData.HasOtherProcedures, texts["OtherProcedures"]);

            // Remove the trailing comma and space if they exist at the end of the result
            if (sb.Length > 2)
            {
                sb.Length -= 2; // Remove the last two characters (comma and space)
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the additional-info line for the recovery-system detail table. It joins, with
        /// commas, the circuit note, one connection-end description, the accessories list, the test
        /// percentages and the documents.
        /// </summary>
        private static string GenerateAdditionalInfoList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var sb = new StringBuilder(128);
            var notesChain = "";
            sb.Append(he.CircuitData.IsHighEfficiencyCircuitation ? (texts["AlverioCircuitation"] + ", ") : "");

            // The loop skips headers without a connection end and stops after the first one that
            // has one, so at most one connection description is ever added.
            foreach (var h in he.HeadersData)
            {
                var connType = h.ConnectionData.ConnectionEnd;
                if (connType.Item == null)
                {
                    continue;
                }
                switch (connType.Item.Group)
                {
                    case ConnectionEndGroup.Group1:
                        notesChain = notesChain + texts[connType.Item.Type.ToString()] + h.ConnectionData.ConnectionEndNorm;
                        // Ratings up to 40 print as the PN text followed by the number, for
                        // example 16. Higher ratings print the number followed by the LB text, for
                        // example 150.
                        if (connType.Item.PN <= 40)
                        {
                            notesChain = notesChain + texts["PN"] + connType.Item.PN.ToString();
                        }
                        else
                        {
                            notesChain = notesChain + connType.Item.PN + texts["LB"];
                        }
                        if (h.ConnectionData.HasCounterFlange)
                        {
                            notesChain = notesChain + ", " + texts["CounterFlanges"] + ": " + texts[h.ConnectionData.CounterFlange.Type.ToString()] + " " + h.ConnectionData.CounterFlange.MaterialType;
                        }
                        sb.Append(notesChain).Append(", ");
                        break;
                    case ConnectionEndGroup.Group2:
                    case ConnectionEndGroup.Group3:
                    case ConnectionEndGroup.Group4:
                        // Groups 2 to 4 print the OD through Utilities.FormatODWithUOM, using the
                        // first norm's design code. Then come the millimetre OD and thickness when
                        // ODmm is non-zero, then the material and type, then any thread standard.
                        notesChain = notesChain + Utilities.FormatODWithUOM(connType.Item.Type, connType.Item.Group, connType.Item.Norms.FirstOrDefault()!.DesignCode, connType.Item.Norms.FirstOrDefault()!, connType.Item.OD);
                        if (connType.Item.ODmm != 0)
                        {
                            notesChain += " (" + connType.Item.ODmm + "x" + connType.Item.Thickness + texts["MillimetersSign"] + ") ";
                        }
                        notesChain = notesChain + connType.Item.Material + " " + texts[connType.Item.Type.ToString()];
                        if (connType.Item.ThreadStandard != ThreadStandard.None)
                        {
                            notesChain = notesChain + " " + connType.Item.ThreadStandard;
                        }
                        sb.Append(notesChain).Append(", ");
                        break;
                }
                break;
            }

            sb.Append(GenerateAccessoriesList(he, texts));
            sb.Append(he.ExtraData.Vt > 0 ? (texts["VT"] + ": " + he.ExtraData.Vt + "%, ") : "");
            sb.Append(he.ExtraData.Pt > 0 ? (texts["PT"] + ": " + he.ExtraData.Pt + "%, ") : "");
            sb.Append(he.ExtraData.Rt > 0 ? (texts["RT"] + ": " + he.ExtraData.Rt + " " + texts["Joints"] + ", ") : "");
            sb.Append(he.ExtraData.InspectionDays > 0 ? (he.ExtraData.InspectionDays + " " + texts["InspectionDays"] + ", ") : "");
            sb.Append(he.ExtraData.HasMaterialCertification ? (texts["MaterialCertification"] + ", ") : "");
            sb.Append(he.ExtraData.HasMechanicalCalculations ? (texts["MechanicalCalculations"] + ", ") : "");
            sb.Append(he.ExtraData.HasDrawing2D ? (texts["Drawing2D"] + ", ") : "");
            sb.Append(he.ExtraData.HasDrawing3D ? (texts["Drawing3D"] + ", ") : "");
            sb.Append(he.ExtraData.HasAHRI410Certification ? (texts["AHRI410Certification"] + ", ") : "");
            sb.Append(he.ExtraData.HasOperatingManual ? (texts["OperatingManual"] + ", ") : "");
            sb.Append(he.ExtraData.HasWeldingBook ? (texts["WeldingBook"] + ", ") : "");
            sb.Append(he.ExtraData.HasQCP ? (texts["QCP"] + ", ") : "");
            sb.Append(he.ExtraData.HasOriginCertification ? (texts["OriginCertification"] + ", ") : "");
            sb.Append(he.ExtraData.HasOtherProcedures ? (texts["OtherProcedures"] + ", ") : "");
            sb.Append(he.ExtraData.HasStainlessSteelLabel ? (texts["CustomStainlessSteelLabel"] + ", ") : "");
            sb.Append(he.ExtraData.IsConstructionAsPerSample ? (texts["ConstructionAsPerSample"] + ", ") : "");
            sb.Append(he.ExtraData.HasInspectionSocket ? (texts["InspectionSocket"] + ", ") : "");

            // Removes the final comma and space only when the text really ends with one, so an
            // empty list stays empty.
            if (sb.Length > 2 && sb[sb.Length - 2].Equals(','))
            {
                sb.Length -= 2;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the materials table for the thermal sheet: tubes, fins (a blank row when the
        /// tubes are bare) and frame shoulders. Then come the first header, its connection end
        /// unless it is threaded, and distributor and capillary rows for types with distributors.
        /// </summary>
        private static IEnumerable<object[]> GenerateTherminatorMaterialsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var hasBareTubes = he.FinsData.HasBareTubes;
            var res = new[]
            {
                new object[] { texts["Tubes"], $"{he.TubesData.Tube.Material} {he.TubesData.Tube.Thickness} {texts["MillimetersSign"]}" },
                new object[] { !hasBareTubes ? texts["Fins"] : "", !hasBareTubes ? $"{he.FinsData.Fin.Material} {he.FinsData.Fin.Thickness} {texts["MillimetersSign"]}" : "" },
                new object[] { texts["Frame"], $"{he.FrameData.Shoulders.Material} {he.FrameData.Shoulders.Thickness} {texts["MillimetersSign"]}" },
            };

            if (he.HeadersData.Count > 0)
            {
                var h = he.HeadersData[0];
                // Union compares object arrays by reference, so each new row array is kept and
                // this call simply appends it. The array is rebuilt at each step.
                res = res.Union(new[] { new object[] { texts["Headers"], $"{h.Header.Material} {h.Header.Thickness} {texts["MillimetersSign"]}" } }).ToArray();

                if (h.ConnectionData.HasConnectionEnd)
                {
                    // Threaded connection ends are left out here because
                    // GenerateTherminatorAccessoriesList shows them as threaded flanges.
                    if (h.ConnectionData.ConnectionEnd.Item.Type != ConnectionEndType.Threaded)
                    {
                        var ce = h.ConnectionData.ConnectionEnd.Item;
                        res = res.Union(new[] { new object[] { texts["ConnectionEnds"], $"{ce.Material} {texts[ce.Type.ToString()]}" } }).ToArray();
                    }
                }
            }

            if (he.Type.HasDistributors && he.GasCircuitsCount > 0)
            {
                res = res.Union(new[] { new object[] { texts["DistributorOD"], $"{he.GasCircuitsData[0].Distributor1.Item.ODconn} {texts["MillimetersSign"]}" },
                                        new object[] { texts["Capillars"], $"{texts["DiameterSign"]} {he.GasCircuitsData[0].Capillar.OD}x{he.GasCircuitsData[0].Capillar.Thickness} - {texts["Length"]} {he.GasCircuitsData[0].CapillarsLength} {texts["MillimetersSign"]}" } }).ToArray();
            }
            return res;
        }

        /// <summary>
        /// Builds the accessories table for the thermal sheet as an iterator, so rows are produced
        /// only when the caller enumerates it. At least one header must exist for the First call.
        /// </summary>
        private static IEnumerable<object[]> GenerateTherminatorAccessoriesList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var h = he.HeadersData.First();

            var connType = h.ConnectionData.ConnectionEnd.Item;
            // A threaded connection end is shown as a threaded flange with its material type, norm
            // and pressure rating, using the same PN/LB rule as elsewhere.
            if (connType != null && connType.Type == ConnectionEndType.Threaded)
            {
                var thString = $"{h.ConnectionData.ConnectionEnd.Item.MaterialType} {h.ConnectionData.ConnectionEndNorm}";

                if (h.ConnectionData.ConnectionEnd.Item.PN <= 40)
                {
                    thString += " - " + texts["PN"] + h.ConnectionData.ConnectionEnd.Item.PN;
                }
                else
                {
                    thString += " - " + h.ConnectionData.ConnectionEnd.Item.PN + texts["LB"];
                }

                yield return new object[] { texts["ThreadedFlange"], thString };
            }

            if (h.ConnectionData.CounterFlange != null)
            {
                var cfString = $"{texts[h.ConnectionData.CounterFlange.Type.ToString()]} {h.ConnectionData.CounterFlange.MaterialType}";
                if (h.ConnectionData.CounterFlange.PN <= 40)
                {
                    cfString += " - " + texts["PN"] + h.ConnectionData.CounterFlange.PN;
                }
                else
                {
                    cfString += " - " + h.ConnectionData.CounterFlange.PN + texts["LB"];
                }

                yield return new object[] { texts["CounterFlanges"], cfString };
            }

            if (he.FrameData.DripTrayType != DripTrayType.None)
            {
                yield return new object[] { texts["DripTray"], new StringBuilder().Append(texts[he.FrameData.DripTrayType.ToString()]).Append(" - ").Append(he.FrameData.DripTray.Material).Append(" - ").Append(he.FrameData.DripTray.Thickness).Append(texts["MillimetersSign"])};
            }
            if (he.FrameData.IntermediateTraysCount > 0)
            {
                yield return new object[] { texts["IntermediateTrays"], new StringBuilder().Append(he.FrameData.IntermediateTraysCount).Append(texts["Pcs"]).Append(" - ").Append(he.FrameData.IntermediateTray.Material).Append(" - ").Append(he.FrameData.IntermediateTray.Thickness).Append(texts["MillimetersSign"]) };
            }
            // Cover plates list the sides they cover, inlet first and then outlet.
            if (he.FrameData.CoverPlatesCount > 0)
            {
                yield return new object[] { texts["CoverPlates"], new StringBuilder().Append(he.FrameData.HasInletSideCoverPlate ? (texts["AirInletSide"] + " ") : "").Append(he.FrameData.HasOutletSideCoverPlate ? texts["AirOutletSide"] : "") };
            }
            if (he.FrameData.CoverBoxType != CoverBoxType.None)
            {
                yield return new object[] { texts["CoverBoxes"], new StringBuilder().Append(texts[he.FrameData.CoverBoxType.ToString()]).Append(" - ").Append(he.FrameData.CoverBox.Material).Append(" - ").Append(he.FrameData.CoverBox.Thickness).Append(texts["MillimetersSign"]) };
            }
            if (he.DefrostResistorsData.HasResistors)
            {
                yield return new object[] { texts["DefrostResistors"], new StringBuilder().Append(he.DefrostResistorsData.ResistorsCount).Append(" ").Append(texts["Pcs"]).Append(" ").Append(he.DefrostResistorsPowerConsumption.ToString("0.00")).Append(texts["KiloWatt"]).Append(" ").Append(he.DefrostResistorsData.DefrostResistor.Description) };
            }
            if (he.DropEliminatorData.Type != DropEliminatorType.None)
            {
                yield return new object[] { texts["DropEliminators"], texts[he.DropEliminatorData.Type.ToString()] };
            }
            if (he.ExtraData.HasStainlessSteelLabel)
            {
                yield return new object[] { texts["CustomLabel"], texts["CustomStainlessSteelLabel"] };
            }
            if (he.ExtraData.HasInspectionSocket)
            {
                yield return new object[] { texts["InspectionSocket"], "" };
            }
            // When both coatings exist, the polymeric one is shown. The metallic coating and its
            // coated parts are used only if the polymeric coating is null or NONE. In both cases
            // the Included note depends on the polymeric coating cost.
            if (he.PolymericCoating != Coating.NONE || he.MetallicCoating != Coating.NONE)
            {
                var coa = he.PolymericCoating;
                var coaSpec = he.PolymericCoatedParts.ToString();
                if (he.PolymericCoating == null || he.PolymericCoating == Coating.NONE)
                {
                    coa = he.MetallicCoating;
                    coaSpec = he.MetallicCoatedParts.ToString();
                }
                yield return new object[] { texts["Coating"], texts[coa.Code.ToString()] + " " + texts["On"] + " " + texts[coaSpec] + (he.PolymericCoatingCost > decimal.Zero ? (" (" + texts["Included"] + ")") : "") };
            }

            if (he.IsPicklingAvailable)
            {
                yield return new object[] { texts["Pickling"], texts[he.PicklingType.ToString()] };
            }
        }

        /// <summary>
        /// Builds the detailed materials rows: tubes, fins, frame and headers, plus distributors
        /// and capillaries when gas circuits exist.
        /// </summary>
        private static IEnumerable<object[]> GenerateDetailedMaterialsList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var shoulMat = he.FrameData.Shoulders;
            var plateMat = he.FrameData.Plates;
            var tubeMat = he.TubesData.Tube;
            var finMat = he.FinsData.Fin;
            var material = plateMat.Material.ToString();
            var frameThickness = plateMat.Thickness.ToString();
            if (plateMat.Material != shoulMat.Material)
            {
                material = material + "/" + shoulMat.Material;
            }
            if (plateMat.Thickness != shoulMat.Thickness)
            {
                frameThickness = frameThickness + "/" + shoulMat.Thickness;
            }

            // Phosphor tubes get a lower-cased tinning note right after the tube norm.
            var headTech = he.TubesData.Tube.MaterialType == MaterialType.Phosphor ?  "- " + texts["Tinning"].ToLower() : "";

            // Bare-tube exchangers show the tube OD, and finned ones the OD after expansion,
            // followed by the thickness, for example 12.7x0.4 and the mm sign.
            yield return new object[] { texts["Tubes"], new StringBuilder().Append(he.TubesData.Norm).Append(headTech).Append(" - ").Append(he.FinsData.HasBareTubes ? tubeMat.OD : tubeMat.ODAfterExpansion).Append("x").Append(tubeMat.Thickness).Append(texts["MillimetersSign"])};
            yield return new object[] { texts["Fins"], he.FinsData.HasBareTubes ? texts["NotAvailableSign"] : new StringBuilder().Append(finMat.Material).Append(' ').Append(finMat.Thickness).Append(texts["MillimetersSign"]).ToString() };
            yield return new object[] { texts["Frame"], new StringBuilder().Append(he.FrameData.Norm).Append(" - ").Append(frameThickness).Append(texts["MillimetersSign"]) };
            // Produces one line per distinct header norm and size, so identical headers collapse
            // into a single line.
            yield return new object[] { texts["Headers"], new StringBuilder().Append(string.Join(Environment.NewLine, he.HeadersData.Select(h => $"{h.Norm} - {h.Header.OD}x{h.Header.Thickness}{texts["MillimetersSign"]}").Distinct())) };
            if (he.GasCircuitsCount > 0)
            {
                // The distributor count is summed over all gas circuits. The material and the
                // capillary size come from the first circuit.
                var distributorsCount = he.GasCircuitsData.Sum(v => v.DistributorsCount);
                var cap = he.GasCircuitsData.First().Capillar;
                var capLength = he.GasCircuitsData.First().CapillarsLength;

                yield return new object[] { texts["Distributors"], new StringBuilder().Append(distributorsCount).Append("x ").Append(he.GasCircuitsData.First().Distributor1.Item.Material) };
                yield return new object[] { texts["Capillars"], new StringBuilder().Append(cap.Material).Append(" - ").Append(texts["DiameterSign"]).Append(' ').Append(cap.OD).Append(texts["MillimetersSign"]).Append(" - ").Append(texts["Length"]).Append(": ").Append(capLength).Append(texts["MillimetersSign"]) };
            }
        }

        /// <summary>
        /// Builds the detailed accessories and info rows: the circuit note and the first header's
        /// connection end, then frame, resistor, drop-eliminator, label, socket, coating and
        /// pickling rows as they apply.
        /// </summary>
        private static IEnumerable<object[]> GenerateDetailedInfoList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var dropEliminator = he.DropEliminatorData;
            if (he.CircuitData.IsHighEfficiencyCircuitation)
            {
                // For example, 5 rows give ceil(2.5) - 1 = 2 pieces, and 4 rows give ceil(2) - 1 =
                // 1 piece.
                int tubesN = (int)(Math.Ceiling(he.RowsCount / 2.0) - 1);
                yield return new object[] { texts["AlverioCircuitation"], tubesN + texts["Pcs"] };
            }

            string notesChain = "";
            // Only the first header's connection end is reported.
            var h = he.HeadersData.First();

            var connType = h.ConnectionData.ConnectionEnd;
            if (connType.Item != null)
            {
                switch (connType.Item.Group)
                {
                    case ConnectionEndGroup.Group1:
                        notesChain = notesChain + texts[connType.Item.Type.ToString()] + " - " + h.ConnectionData.ConnectionEndNorm;
                        if (connType.Item.PN <= 40)
                        {
                            notesChain = notesChain + "- " + (texts["PN"] + connType.Item.PN.ToString());
                        }
                        else
                        {
                            notesChain = notesChain + "- " + connType.Item.PN + texts["LB"];
                        }
                        if (h.ConnectionData.HasCounterFlange)
                        {
                            notesChain = notesChain + ", " + texts["CounterFlanges"] + ": " + texts[h.ConnectionData.CounterFlange.Type.ToString()] + " " + h.ConnectionData.CounterFlange.MaterialType;
                        }
                        yield return new object[] { texts["ConnectionsEnd"], notesChain };
                        break;
                    case ConnectionEndGroup.Group2:
                    case ConnectionEndGroup.Group3:
                    case ConnectionEndGroup.Group4:
                        // Groups 2 to 4 print the formatted OD, the optional millimetre size, the
                        // norm and the localized type. The pressure rating is not shown for these
                        // groups.
                        notesChain = notesChain + Utilities.FormatODWithUOM(connType.Item.Type, connType.Item.Group, connType.Item.Norms.FirstOrDefault()!.DesignCode, connType.Item.Norms.FirstOrDefault()!, connType.Item.OD) + " - ";
                        if (connType.Item.ODmm != 0)
                        {
                            notesChain += " (" + connType.Item.ODmm + "x" + connType.Item.Thickness + texts["MillimetersSign"] + ") ";
                        }
                        notesChain = notesChain + h.ConnectionData.ConnectionEndNorm + " " + texts[connType.Item.Type.ToString()];
                        yield return new object[] { texts["ConnectionsEnd"], notesChain };
                        break;
                }
            }

            if (he.FrameData.CornerStiffenersCount > 0)
            {
                yield return new object[] { texts["CornerSupports"], new StringBuilder().Append(he.FrameData.CornerStiffenersCount).Append(" ").Append(texts["Pcs"]) };
            }

            if (he.FrameData.DripTrayType != DripTrayType.None)
            {
                yield return new object[] { texts["DripTray"], new StringBuilder().Append(texts[he.FrameData.DripTrayType.ToString()]).Append(" - ").Append(he.FrameData.DripTray.Material).Append(" - ").Append(he.FrameData.DripTray.Thickness).Append(texts["MillimetersSign"])};
            }
            if (he.FrameData.IntermediateTraysCount > 0)
            {
                yield return new object[] { texts["IntermediateTrays"], new StringBuilder().Append(he.FrameData.IntermediateTraysCount).Append(texts["Pcs"]).Append(" - ").Append(he.FrameData.IntermediateTray.Material).Append(" - ").Append(he.FrameData.IntermediateTray.Thickness).Append(texts["MillimetersSign"]) };
            }
            if (he.FrameData.CoverPlatesCount > 0)
            {
                yield return new object[] { texts["CoverPlates"], new StringBuilder().Append(he.FrameData.HasInletSideCoverPlate ? (texts["Inlet"] + " ") : "").Append(he.FrameData.HasOutletSideCoverPlate ? texts["Outlet"] : "") };
            }
            if (he.FrameData.CoverBoxType != CoverBoxType.None)
            {
                yield return new object[] { texts["CoverBoxes"], new StringBuilder().Append(texts[he.FrameData.CoverBoxType.ToString()]).Append(" - ").Append(he.FrameData.CoverBox.Material).Append(" - ").Append(he.FrameData.CoverBox.Thickness).Append(texts["MillimetersSign"]) };
            }
            if (he.DefrostResistorsData.HasResistors)
            {
                yield return new object[] { texts["DefrostResistors"], new StringBuilder().Append(he.DefrostResistorsData.ResistorsCount).Append(" ").Append(texts["Pcs"]).Append(" - ").Append(he.DefrostResistorsPowerConsumption).Append(texts["KiloWatt"]).Append(" - ").Append(he.DefrostResistorsData.DefrostResistor.Description) };
            }
            if (he.DropEliminatorData.Type != DropEliminatorType.None)
            {
                yield return new object[] { texts["DropEliminators"], new StringBuilder().Append(texts[he.DropEliminatorData.Type.ToString()]).Append(" - ").Append(dropEliminator.DropEliminator.Material).Append(" - ").Append(dropEliminator.DropEliminator.Pitch).Append(texts["MillimetersSign"]).Append(' ').Append(texts["Folders"]).Append(": ").Append(dropEliminator.DropEliminator.Folders).Append(" - ").Append(dropEliminator.Frame != null ? (texts["Frame"] + ": " + dropEliminator.Frame.Material) : "") };
            }
            if (he.ExtraData.HasStainlessSteelLabel)
            {
                yield return new object[] { texts["CustomLabel"], texts["CustomStainlessSteelLabel"] };
            }
            if (he.ExtraData.HasInspectionSocket)
            {
                yield return new object[] { texts["InspectionSocket"], "" };
            }
            if (he.PolymericCoating != Coating.NONE || he.MetallicCoating != Coating.NONE)
            {
                var coa = he.PolymericCoating;
                var coaSpec = he.PolymericCoatedParts.ToString();
                if (he.PolymericCoating == null || he.PolymericCoating == Coating.NONE)
                {
                    coa = he.MetallicCoating;
                    coaSpec = he.MetallicCoatedParts.ToString();
                }
                yield return new object[] { texts["Coating"], texts[coa.Code.ToString()] + " " + texts["On"] + " " + texts[coaSpec] + (he.PolymericCoatingCost > decimal.Zero ? (" (" + texts["Included"] + ")") : "") };
            }
            if (he.IsPicklingAvailable)
            {
                // The pickling cost shown is multiplied by the expected profit factor from
                // PriceRules. For example, a factor of 1.3 and a cost of 200 print 260 with the
                // Euro sign and the Included text. Without the ServiceTubesSurface flag, only the
                // pickling type is printed.
                var margin = AlvaNix.PriceRules.GetExpectedProfitFactor(he.Project.CustomerCostFactor, he.FinnedLength, he.TubesData.Tube.Material.GroupType, he.NormsData.PedClassification.Category);
                yield return new object[] { texts["Pickling"], texts[he.PicklingType.ToString()] + (he.PicklingType.HasFlag(PicklingTypes.ServiceTubesSurface) ? (" (" + (margin * he.PicklingCost).ToString("0") + texts["EuroSign"] + " " + texts["Included"] + ")") : "") };
            }
        }

        /// <summary>
        /// Builds the miscellaneous rows in a fixed order: test percentages, inspection days and
        /// the requested documents. Document rows carry a single space as their value.
        /// </summary>
        private static IEnumerable<object[]> GenerateDetailedMiscList(HeatExchanger he, IDictionary<string, string> texts)
        {
            if (he.ExtraData.Vt > 0)
            {
                yield return new object[] { texts["VT"], he.ExtraData.Vt + "%" };
            }
            if (he.ExtraData.Pt > 0)
            {
                yield return new object[] { texts["PT"], he.ExtraData.Pt + "%" };
            }
            if (he.ExtraData.Rt > 0)
            {
                yield return new object[] { texts["RT"], he.ExtraData.Rt + " " + texts["Joints"] };
            }
            if (he.ExtraData.InspectionDays > 0)
            {
                yield return new object[] { texts["InspectionDays"], he.ExtraData.InspectionDays };
            }
            if (he.ExtraData.HasMaterialCertification)
            {
                yield return new object[] { texts["MaterialCertification"], texts["MaterialCertificationNorm"] };
            }
            if (he.ExtraData.HasMechanicalCalculations)
            {
                yield return new object[] { texts["MechanicalCalculations"], " " };
            }
            if (he.ExtraData.HasDrawing3D)
            {
                yield return new object[] { texts["Drawing3D"], " " };
            }
            if (he.ExtraData.HasDrawing2D)
            {
                yield return new object[] { texts["Drawing2D"], " " };
            }
            if (he.ExtraData.HasAHRI410Certification)
            {
                yield return new object[] { texts["AHRI410Certification"], " " };
            }
            if (he.ExtraData.HasOperatingManual)
            {
                yield return new object[] { texts["OperatingManual"], " " };
            }
            if (he.ExtraData.HasWeldingBook)
            {
                yield return new object[] { texts["WeldingBook"], " " };
            }
            if (he.ExtraData.HasQCP)
            {
                yield return new object[] { texts["QCP"], " " };
            }
            if (he.ExtraData.HasOriginCertification)
            {
                yield return new object[] { texts["OriginCertification"], " " };
            }
            if (he.ExtraData.HasOtherProcedures)
            {
                yield return new object[] { texts["OtherProcedures"], " " };
            }
        }

        /// <summary>
        /// Builds the brazing rows: the header connection joint and the bottom-cap joint of the
        /// first outlet, when an outlet exists, then whichever tube bend, leg-header and tube-leg
        /// joints are set. Each line gives the welding norm of the joint's first norm, then its
        /// description, technology, filler metal and WpsBps.
        /// </summary>
        private static IEnumerable<object[]> GenerateDetailedBrazingList(HeatExchanger he, IDictionary<string, string> texts)
        {
            var headData = he.OutletsData.FirstOrDefault();

            if (headData != null)
            {
                var connection = headData.ConnectionData.Connection.Joint;
                yield return new object[] { $"{texts["Headers"]} - {texts["Connection"]}", $"{connection.Norms.First().WeldingNorm} - {connection.Description} - {connection.Technology} - {connection.FillerMetal.Description} - {connection.WpsBps}" };

                var capJoint = headData.BottomCap.Joint;
                yield return new object[] { $"{texts["HeadersParts"]}", $"{capJoint.Norms.First().WeldingNorm} - {capJoint.Description} - {capJoint.Technology} - {capJoint.FillerMetal.Description} - {capJoint.WpsBps}"};
            }

            var bendsLegsJoint = he.TubesData.BendTubeJoint;
            var legsHeadersJoint = he.TubesData.LegTubeJoint;
            var tubesHeadersJoint = he.TubesData.LegHeaderJoint;

            if (bendsLegsJoint != null)
            {
                yield return new object[] { texts["Tubes"] + " - " + texts["Bends"], $"{bendsLegsJoint.Norms.First().WeldingNorm} - {bendsLegsJoint.Description} - {bendsLegsJoint.Technology} - {bendsLegsJoint.FillerMetal.Description} - {bendsLegsJoint.WpsBps}" };
            }
            if (tubesHeadersJoint != null)
            {
                yield return new object[] { texts["Legs"] + " - " + texts["Headers"], $"{tubesHeadersJoint.Norms.First().WeldingNorm} - {tubesHeadersJoint.Description} - {tubesHeadersJoint.Technology} - {tubesHeadersJoint.FillerMetal.Description} - {tubesHeadersJoint.WpsBps}" };
            }
            if (legsHeadersJoint != null)
            {
                yield return new object[] { texts["Tubes"] + " - " + texts["Legs"], $"{legsHeadersJoint.Norms.First().WeldingNorm} - {legsHeadersJoint.Description} - {legsHeadersJoint.Technology} - {legsHeadersJoint?.FillerMetal.Description} - {legsHeadersJoint.WpsBps}" };
            }
        }

        /// <summary>
        /// Builds the packing-list rows for the given exchangers and returns the total package cost
        /// through totalCost.
        /// </summary>
        private static IEnumerable<object[]> GeneratePackingListTableData(IDictionary<string, string> texts, ProjectData project, IReadOnlyDictionary<PackingCode, PackingType> packingTypes, IReadOnlyDictionary<TransportCode, TransportType> transportTypes, IEnumerable<HeatExchanger> heatExchangers, out decimal totalCost)
        {
            var projectName = project.Description;
            var toPack = new List<ItemToPack>();
            // Exchangers with packing code GP are left out. Every other exchanger contributes the
            // items returned by AsItemsToPack.
            toPack.AddRange(heatExchangers.Where(v => v.PackingType.Type != PackingCode.GP).SelectMany(v => v.AsItemsToPack()));

            // Compute must run before Packages is read, because the rows and the total below both
            // come from it.
            var pl = new PackingList(projectName, toPack, project.DataProvider.PackingTypes);
            ICollection<ValidationOutcome> packingOutcomes = new HashSet<ValidationOutcome>();
            pl.Compute(packingOutcomes);

            // Each package gives one row: the localized packing type, the comma-joined item Ids,
            // the external length x height x width, the total weight to two decimals, and the cost
            // in N2. Both numbers use the current thread culture.
            var res = pl.Packages.Select(v =>
                 new object[]
                {
                    texts[v.PackingType.ToString()], string.Join(",", v.Items.Select(s => s.Id)), $"{v.ExternalLength}x{v.ExternalHeight}x{v.ExternalWidth}", $"{v.TotalWeight:0.00}", $"{v.Cost:N2}"
                }).ToList();
            totalCost = pl.Packages.Sum(v => v.Cost);

            return res;
        }

        /// <summary>
        /// Builds the code line for the header: customer name, today's short date, the project's
        /// cost-factor code, and a BOM suffix when ExcelInterop.USE_EXCEL_PRICE is false.
        /// </summary>
        private static string GenerateSecretCode(ProjectData project)
            => project.Customer.CustomerName + " " + DateTime.Now.ToShortDateString() + " " + project.GetCostFactorCode() + (!ExcelInterop.USE_EXCEL_PRICE ? " BOM" : "");

        /// <summary>
        /// Places the company logo when texts holds a non-blank CompanyLogoPathValue. The key
        /// itself must exist in texts, because it is read with the indexer.
        /// </summary>
        private static void ReplaceCompanyLogo(DocumentInspector rdi, IDictionary<string, string> texts)
        {
            // optional add pictures
            if (!string.IsNullOrWhiteSpace(texts["CompanyLogoPathValue"]))
            {
                var logoPath = texts["CompanyLogoPathValue"];
                try
                {
                    // Any failure while opening or decoding the file is swallowed, so a bad path
                    // still produces a report, just without a logo. The stream stays open while
                    // the image is in use, as Image.FromStream requires, and both are disposed
                    // once ReplacePlaceHolderImage returns.
                    using (var archiveStream = new FileStream(logoPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var image = Image.FromStream(archiveStream, true, true))
                    {
                        rdi.ReplacePlaceHolderImage("CompanyLogo", image);
                    }
                }
                catch { }
            }
        }


        // Miscellaneous
        private static DocumentInspector LocalizeTexts(IDictionary<string, string> texts, string templateFileName)
        {
            // Templates are embedded resources named QuareTro.Resources.Templates followed by the
            // file name. GetManifestResourceStream returns null for a name that does not exist.
            var fileName = $"QuareTro.Resources.Templates.{templateFileName}";
            var rdi = new DocumentInspector(typeof(ReportsExporter).Assembly.GetManifestResourceStream(fileName));

            // Every localized text is offered as a placeholder value under its text key, before
            // any generator fills its report-specific values.
            rdi.ReplacePlaceHolderTexts(texts.Select(v => new KeyValuePair<string, object>(v.Key, v.Value)));
            return rdi;
        }

        private static string GenerateVersionString()
        {
            // Reads the file version of the executing assembly from its location on disk and
            // appends it after ELTERIA v.
            var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return $"ELTERIA v{fvi.FileVersion}";
        }

        /// <summary>
        /// Maps the volumetric temperature condition to its one-letter sign. None and any other
        /// value give an empty string.
        /// </summary>
        private static string GetTempCondSign(VolumTemperatureCondition condition)
        {
            switch (condition)
            {
                case VolumTemperatureCondition.Standard:
                    return "S";
                case VolumTemperatureCondition.Normal:
                    return "N";
                case VolumTemperatureCondition.Effective:
                    return "E";
                case VolumTemperatureCondition.Outlet:
                    return "X";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps the inlet humidity input type to its short sign. Any other value gives an empty
        /// string.
        /// </summary>
        private static string GetHumiditySign(HumidityInputType humidity)
        {
            switch (humidity)
            {
                case HumidityInputType.RelHumidity:
                    return "RH";
                case HumidityInputType.HumidityRatio:
                    return "HR";
                case HumidityInputType.DewPointTemp:
                    return "TDP";
                case HumidityInputType.WetBulbTemp:
                    return "TWB";
                default:
                    return "";
            }
        }

        #endregion
    }
}
