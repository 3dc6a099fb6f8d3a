// Stand-in for Spire.Doc (not served): its PDF output. Spire lays a document out as Word does; this
// is a plain rendering through PDFsharp 6.2.4: each section starts a new A4 page, paragraphs are
// wrapped text (font size and bold of their first run), pictures are drawn at their size (scaled
// down to the width), tables are ruled grids with the column widths of their w:tblGrid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

namespace Spire.Doc
{
    internal sealed class PdfWriter
    {
        private const double PageWidth = 595.28, PageHeight = 841.89, Margin = 40, CellPadding = 2;

        private readonly PdfDocument pdf = new PdfDocument();
        private XGraphics gfx;
        private double y;

        public static void Write(Document document, string fileName)
        {
            SystemFontResolver.Install();
            PdfWriter writer = new PdfWriter();
            foreach (Section section in document.Sections)
            {
                if (section.Body.ChildObjects.Count == 0 && writer.gfx != null)
                    continue;
                writer.NewPage();
                IEnumerable<DocumentObject> headers = section.ChildObjects.OfType<HeaderFooter>().Where(v => v.Kind == HeaderFooterKind.Header).SelectMany(v => v.ChildObjects.Cast<DocumentObject>());
                IEnumerable<DocumentObject> footers = section.ChildObjects.OfType<HeaderFooter>().Where(v => v.Kind == HeaderFooterKind.Footer).SelectMany(v => v.ChildObjects.Cast<DocumentObject>());
                foreach (DocumentObject block in headers.Concat(section.Body.ChildObjects.Cast<DocumentObject>()).Concat(footers))
                    writer.WriteBodyBlock(block);
            }
            if (writer.gfx == null)
                writer.NewPage();
            writer.gfx.Dispose();
            writer.pdf.Info.Creator = "Spire.Doc stand-in (PDFsharp)";
            writer.pdf.Save(fileName);
        }

        private void NewPage()
        {
            gfx?.Dispose();
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(PageWidth);
            page.Height = XUnit.FromPoint(PageHeight);
            gfx = XGraphics.FromPdfPage(page);
            y = Margin;
        }

        private double ContentWidth => PageWidth - 2 * Margin;

        /// <summary>
        /// A body block: a page break is made before a paragraph line, a picture or a table row that
        /// does not fit on the rest of the page.
        /// </summary>
        private void WriteBodyBlock(DocumentObject block)
        {
            if (block is Table table)
            {
                double[] widths = ColumnWidths(table, ContentWidth);
                foreach (TableRow row in table.Rows)
                {
                    double h = RowHeight(row, widths);
                    if (y + h > PageHeight - Margin && y > Margin)
                        NewPage();
                    DrawRow(row, widths, Margin, y);
                    y += h;
                }
                y += 4;
            }
            else if (block is Paragraph paragraph)
            {
                foreach ((double height, Action<double, double> draw) in ParagraphItems(paragraph, ContentWidth))
                {
                    if (y + height > PageHeight - Margin && y > Margin)
                        NewPage();
                    draw(Margin, y);
                    y += height;
                }
            }
        }

        /// <summary>
        /// A paragraph as drawable items, one per text line and one per picture, each with its
        /// height and a draw action taking the top-left corner.
        /// </summary>
        private List<(double, Action<double, double>)> ParagraphItems(Paragraph paragraph, double width)
        {
            var items = new List<(double, Action<double, double>)>();
            TextRange first = paragraph.ChildObjects.OfType<TextRange>().FirstOrDefault();
            Formatting.CharacterFormat format = first?.CharacterFormat ?? paragraph.GetStyle().CharacterFormat;
            XFont font = new XFont(SystemFontResolver.Family, format.FontSize > 0 ? format.FontSize : 10, format.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
            double lineHeight = font.GetHeight();
            XColor back = paragraph.Format.BackColor.IsEmpty ? XColor.Empty : XColor.FromArgb(paragraph.Format.BackColor.ToArgb());

            string text = paragraph.Text.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\t', ' ');
            if (text.Length > 0 || !paragraph.ChildObjects.OfType<DocPicture>().Any())
            {
                foreach (string line in Wrap(text, font, width))
                {
                    items.Add((lineHeight, (x, top) =>
                    {
                        if (!back.IsEmpty)
                            gfx.DrawRectangle(new XSolidBrush(back), x, top, width, lineHeight);
                        if (line.Length > 0)
                            gfx.DrawString(line, font, XBrushes.Black, new XRect(x, top, width, lineHeight), XStringFormats.TopLeft);
                    }));
                }
            }

            foreach (DocPicture picture in paragraph.ChildObjects.OfType<DocPicture>().Where(v => v.ImageBytes != null))
            {
                byte[] bytes = ImageBytes.AsPngOrJpeg(picture.ImageBytes, out _);
                XImage image = XImage.FromStream(new MemoryStream(bytes));
                double w = picture.Width > 0 ? picture.Width : image.PointWidth;
                double h = picture.Height > 0 ? picture.Height : image.PointHeight;
                double scale = Math.Min(1, Math.Min(width / w, (PageHeight - 2 * Margin) / h));
                w *= scale;
                h *= scale;
                items.Add((h + 2, (x, top) => gfx.DrawImage(image, x, top + 1, w, h)));
            }
            return items;
        }

        private IEnumerable<string> Wrap(string text, XFont font, double width)
        {
            foreach (string hardLine in text.Split('\n'))
            {
                string line = "";
                foreach (string word in hardLine.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && gfx.MeasureString(candidate, font).Width > width)
                    {
                        yield return line;
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                yield return line;
            }
        }

        private static double[] ColumnWidths(Table table, double width)
        {
            int columns = table.Rows.Cast<TableRow>().Select(v => v.Cells.Count).DefaultIfEmpty(1).Max();
            double[] grid = null;
            if (table.TblGridXml != null)
            {
                grid = new DocumentFormat.OpenXml.Wordprocessing.TableGrid(table.TblGridXml)
                    .Elements<DocumentFormat.OpenXml.Wordprocessing.GridColumn>()
                    .Select(v => double.TryParse(v.Width?.Value, out double w) ? w : 0).ToArray();
            }
            if (grid == null || grid.Length < columns || grid.Sum() <= 0)
                grid = Enumerable.Repeat(1d, Math.Max(1, columns)).ToArray();
            double total = grid.Sum();
            return grid.Select(v => v / total * width).ToArray();
        }

        private double CellHeight(TableCell cell, double width)
        {
            double h = 0;
            foreach (DocumentObject block in cell.ChildObjects)
            {
                if (block is Paragraph p)
                    h += ParagraphItems(p, width - 2 * CellPadding).Sum(v => v.Item1);
                else if (block is Table t)
                {
                    double[] widths = ColumnWidths(t, width - 2 * CellPadding);
                    h += t.Rows.Cast<TableRow>().Sum(r => RowHeight(r, widths));
                }
            }
            return h + 2 * CellPadding;
        }

        private double RowHeight(TableRow row, double[] widths)
        {
            List<TableCell> cells = row.Cells.Cast<TableCell>().ToList();
            return cells.Select((c, i) => CellHeight(c, i < widths.Length ? widths[i] : widths.Last())).DefaultIfEmpty(0).Max();
        }

        private void DrawRow(TableRow row, double[] widths, double x, double top)
        {
            double height = RowHeight(row, widths);
            int i = 0;
            foreach (TableCell cell in row.Cells)
            {
                double w = i < widths.Length ? widths[i] : widths.Last();
                gfx.DrawRectangle(new XPen(XColors.Gray, 0.5), x, top, w, height);
                double cy = top + CellPadding;
                foreach (DocumentObject block in cell.ChildObjects)
                {
                    if (block is Paragraph p)
                    {
                        foreach ((double h, Action<double, double> draw) in ParagraphItems(p, w - 2 * CellPadding))
                        {
                            draw(x + CellPadding, cy);
                            cy += h;
                        }
                    }
                    else if (block is Table t)
                    {
                        double[] inner = ColumnWidths(t, w - 2 * CellPadding);
                        foreach (TableRow r in t.Rows)
                        {
                            DrawRow(r, inner, x + CellPadding, cy);
                            cy += RowHeight(r, inner);
                        }
                    }
                }
                x += w;
                i++;
            }
        }
    }

    /// <summary>
    /// PDFsharp needs the font files themselves: DejaVu Sans (Debian's fonts-dejavu-core, which
    /// Mono's fontconfig brings) or Arial on Windows, else the first TrueType font found.
    /// </summary>
    internal sealed class SystemFontResolver : IFontResolver
    {
        public const string Family = "Report Sans";
        private static readonly object Lock = new object();
        private static string regular, bold;

        public static void Install()
        {
            lock (Lock)
            {
                if (GlobalFontSettings.FontResolver != null)
                    return;
                string[] roots = { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
                List<string> files = roots.Where(v => !string.IsNullOrEmpty(v) && Directory.Exists(v))
                    .SelectMany(v => Directory.GetFiles(v, "*.ttf", SearchOption.AllDirectories)).ToList();
                string Find(params string[] names) => names.Select(n => files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), n, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(v => v != null);
                regular = Find("DejaVuSans.ttf", "arial.ttf", "LiberationSans-Regular.ttf") ?? files.FirstOrDefault()
                    ?? throw new FileNotFoundException("No TrueType font found for the PDF output (install fonts-dejavu-core).");
                bold = Find("DejaVuSans-Bold.ttf", "arialbd.ttf", "LiberationSans-Bold.ttf") ?? regular;
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo(isBold ? "bold" : "regular");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName == "bold" ? bold : regular);
    }
}
