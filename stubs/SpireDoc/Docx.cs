// Stand-in for Spire.Doc (not served): reading and writing .docx packages for the in-memory model
// (Model.cs, Text.cs), handing on to the served DocumentFormat.OpenXml package. Paragraphs, runs,
// line breaks, hyperlinks, inline pictures, tables (with their caption as Title), sections and
// their headers and footers are kept; their raw properties (pPr, rPr, tblPr, tcPr, sectPr) and the
// styles part are written back as read.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    internal static class DocxReader
    {
        private const double EmuPerPoint = 12700d;

        public static void Read(Document document, Stream stream)
        {
            // OpenXml needs a seekable stream; a manifest resource stream is one, others are copied.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;

            using (WordprocessingDocument package = WordprocessingDocument.Open(copy, false))
            {
                MainDocumentPart main = package.MainDocumentPart;
                document.StylesXml = main.StyleDefinitionsPart?.Styles?.OuterXml;

                Section section = new Section();
                document.ChildObjects.Add(section);
                foreach (OpenXmlElement element in main.Document.Body.ChildElements)
                {
                    if (element is W.SectionProperties finalSectPr)
                    {
                        ReadSectionProperties(section, finalSectPr, main);
                    }
                    else if (element is W.Paragraph p && p.ParagraphProperties?.SectionProperties != null)
                    {
                        // A paragraph carrying a w:sectPr closes its section.
                        section.Body.ChildObjects.Add(ReadParagraph(p, main));
                        ReadSectionProperties(section, p.ParagraphProperties.SectionProperties, main);
                        section = new Section();
                        document.ChildObjects.Add(section);
                    }
                    else
                    {
                        ReadBlock(section.Body, element, main);
                    }
                }
            }
        }

        private static void ReadSectionProperties(Section section, W.SectionProperties sectPr, MainDocumentPart main)
        {
            foreach (W.HeaderReference reference in sectPr.Elements<W.HeaderReference>())
            {
                HeaderFooterKind kind = reference.Type?.Value == W.HeaderFooterValues.Even ? HeaderFooterKind.EvenHeader : reference.Type?.Value == W.HeaderFooterValues.First ? HeaderFooterKind.FirstPageHeader : HeaderFooterKind.Header;
                ReadHeaderFooter(section, kind, ((HeaderPart)main.GetPartById(reference.Id)).Header, main.GetPartById(reference.Id));
            }
            foreach (W.FooterReference reference in sectPr.Elements<W.FooterReference>())
            {
                HeaderFooterKind kind = reference.Type?.Value == W.HeaderFooterValues.Even ? HeaderFooterKind.EvenFooter : reference.Type?.Value == W.HeaderFooterValues.First ? HeaderFooterKind.FirstPageFooter : HeaderFooterKind.Footer;
                ReadHeaderFooter(section, kind, ((FooterPart)main.GetPartById(reference.Id)).Footer, main.GetPartById(reference.Id));
            }

            W.SectionProperties plain = (W.SectionProperties)sectPr.CloneNode(true);
            plain.RemoveAllChildren<W.HeaderReference>();
            plain.RemoveAllChildren<W.FooterReference>();
            section.SectPrXml = plain.OuterXml;
        }

        private static void ReadHeaderFooter(Section section, HeaderFooterKind kind, OpenXmlElement root, OpenXmlPart part)
        {
            HeaderFooter hf = new HeaderFooter(kind);
            foreach (OpenXmlElement element in root.ChildElements)
                ReadBlock(hf, element, part);
            section.ChildObjects.Add(hf);
        }

        /// <summary>
        /// Block-level content: paragraphs and tables; other containers (content controls) are read
        /// through.
        /// </summary>
        private static void ReadBlock(DocumentObject owner, OpenXmlElement element, OpenXmlPart part)
        {
            switch (element)
            {
                case W.Paragraph p:
                    owner.ChildObjects.Add(ReadParagraph(p, part));
                    break;
                case W.Table t:
                    owner.ChildObjects.Add(ReadTable(t, part));
                    break;
                case W.SectionProperties _:
                case W.TableProperties _:
                case W.TableGrid _:
                    break;
                default:
                    foreach (OpenXmlElement child in element.ChildElements)
                        ReadBlock(owner, child, part);
                    break;
            }
        }

        private static Table ReadTable(W.Table t, OpenXmlPart part)
        {
            Table table = new Table
            {
                Title = t.GetFirstChild<W.TableProperties>()?.GetFirstChild<W.TableCaption>()?.Val?.Value,
                TblPrXml = t.GetFirstChild<W.TableProperties>()?.OuterXml,
                TblGridXml = t.GetFirstChild<W.TableGrid>()?.OuterXml,
            };
            foreach (W.TableRow tr in t.Elements<W.TableRow>())
            {
                TableRow row = new TableRow { TrPrXml = tr.TableRowProperties?.OuterXml };
                foreach (W.TableCell tc in tr.Elements<W.TableCell>())
                {
                    TableCell cell = new TableCell { TcPrXml = tc.TableCellProperties?.OuterXml };
                    foreach (OpenXmlElement element in tc.ChildElements)
                    {
                        if (!(element is W.TableCellProperties))
                            ReadBlock(cell, element, part);
                    }
                    row.ChildObjects.Add(cell);
                }
                table.ChildObjects.Add(row);
            }
            return table;
        }

        private static Paragraph ReadParagraph(W.Paragraph p, OpenXmlPart part)
        {
            Paragraph paragraph = new Paragraph();
            if (p.ParagraphProperties != null)
            {
                W.ParagraphProperties pPr = (W.ParagraphProperties)p.ParagraphProperties.CloneNode(true);
                pPr.RemoveAllChildren<W.SectionProperties>();
                paragraph.PPrXml = pPr.OuterXml;
                // The paragraph mark's run format is what new text in the paragraph takes.
                if (pPr.ParagraphMarkRunProperties != null)
                    ReadCharacterFormat(paragraph.Style.CharacterFormat, pPr.ParagraphMarkRunProperties);
                string fill = pPr.Shading?.Fill?.Value;
                if (fill != null && fill != "auto" && fill.Length == 6)
                    paragraph.Format.BackColor = ColorTranslator.FromHtml("#" + fill);
            }
            ReadInlines(paragraph, p, part, null);
            return paragraph;
        }

        private static void ReadInlines(Paragraph paragraph, OpenXmlElement container, OpenXmlPart part, Field hyperlink)
        {
            foreach (OpenXmlElement element in container.ChildElements)
            {
                switch (element)
                {
                    case W.ParagraphProperties _:
                        break;
                    case W.Run run:
                        ReadRun(paragraph, run, part, hyperlink);
                        break;
                    case W.Hyperlink link:
                        Field field = new Field { Type = HyperlinkType.WebLink };
                        if (link.Id?.Value != null)
                            field.Link = part.HyperlinkRelationships.FirstOrDefault(v => v.Id == link.Id.Value)?.Uri.ToString();
                        else
                        {
                            field.Link = link.Anchor?.Value;
                            field.Type = HyperlinkType.Bookmark;
                        }
                        ReadInlines(paragraph, link, part, field);
                        break;
                    default:
                        if (element.HasChildren)
                            ReadInlines(paragraph, element, part, hyperlink);
                        break;
                }
            }
        }

        private static void ReadRun(Paragraph paragraph, W.Run run, OpenXmlPart part, Field hyperlink)
        {
            CharacterFormat format = new CharacterFormat();
            string rPrXml = null;
            if (run.RunProperties != null)
            {
                ReadCharacterFormat(format, run.RunProperties);
                rPrXml = run.RunProperties.OuterXml;
            }

            string text = "";
            void Flush()
            {
                if (text.Length == 0)
                    return;
                TextRange range;
                if (hyperlink != null)
                    range = new Field { Link = hyperlink.Link, Type = hyperlink.Type };
                else
                    range = new TextRange();
                range.Text = text;
                range.CharacterFormat = format.Copy();
                range.RPrXml = rPrXml;
                paragraph.ChildObjects.Add(range);
                text = "";
            }

            foreach (OpenXmlElement element in run.ChildElements)
            {
                switch (element)
                {
                    case W.Text t:
                        text += t.Text;
                        break;
                    case W.TabChar _:
                        text += "\t";
                        break;
                    case W.Break _:
                    case W.CarriageReturn _:
                        text += "\n";
                        break;
                    case W.Drawing drawing:
                        Flush();
                        paragraph.ChildObjects.Add(ReadPicture(drawing, part));
                        break;
                }
            }
            Flush();
        }

        private static DocPicture ReadPicture(W.Drawing drawing, OpenXmlPart part)
        {
            DW.DocProperties docPr = drawing.Descendants<DW.DocProperties>().FirstOrDefault();
            DW.Extent extent = drawing.Descendants<DW.Extent>().FirstOrDefault();
            A.Blip blip = drawing.Descendants<A.Blip>().FirstOrDefault();
            DocPicture picture = new DocPicture
            {
                AlternativeText = docPr?.Description?.Value ?? docPr?.Title?.Value,
                Width = extent == null ? 0f : (float)(extent.Cx.Value / EmuPerPoint),
                Height = extent == null ? 0f : (float)(extent.Cy.Value / EmuPerPoint),
            };
            if (blip?.Embed?.Value != null && part.GetPartById(blip.Embed.Value) is ImagePart imagePart)
            {
                using (Stream s = imagePart.GetStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    picture.ImageBytes = ms.ToArray();
                }
            }
            return picture;
        }

        private static void ReadCharacterFormat(CharacterFormat format, OpenXmlElement rPr)
        {
            W.Bold bold = rPr.GetFirstChild<W.Bold>();
            format.Bold = bold != null && (bold.Val == null || bold.Val.Value);
            W.Italic italic = rPr.GetFirstChild<W.Italic>();
            format.Italic = italic != null && (italic.Val == null || italic.Val.Value);
            W.FontSize size = rPr.GetFirstChild<W.FontSize>();
            if (size?.Val?.Value != null && float.TryParse(size.Val.Value, out float halfPoints))
                format.FontSize = halfPoints / 2f;
            W.RunFonts fonts = rPr.GetFirstChild<W.RunFonts>();
            if (fonts?.Ascii?.Value != null)
                format.FontName = fonts.Ascii.Value;
            W.Color color = rPr.GetFirstChild<W.Color>();
            if (color?.Val?.Value != null && color.Val.Value.Length == 6)
                format.TextColor = ColorTranslator.FromHtml("#" + color.Val.Value);
            W.Underline underline = rPr.GetFirstChild<W.Underline>();
            if (underline?.Val != null)
            {
                W.UnderlineValues u = underline.Val.Value;
                format.UnderlineStyle = u == W.UnderlineValues.Single ? UnderlineStyle.Single : u == W.UnderlineValues.Double ? UnderlineStyle.Double : u == W.UnderlineValues.Dotted ? UnderlineStyle.Dotted : UnderlineStyle.None;
            }
        }
    }

    internal static class DocxWriter
    {
        private const long EmuPerPoint = 12700L;

        public static void Write(Document document, string fileName)
        {
            using (WordprocessingDocument package = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = package.AddMainDocumentPart();
                if (document.StylesXml != null)
                {
                    StyleDefinitionsPart stylesPart = main.AddNewPart<StyleDefinitionsPart>();
                    stylesPart.Styles = new W.Styles(document.StylesXml);
                }

                W.Body body = new W.Body();
                main.Document = new W.Document(body);
                int pictureId = 1;

                // A section left with no content (as a section break at the very end leaves) is not
                // written, so it makes no blank page.
                List<Section> sections = document.Sections.Cast<Section>().ToList();
                List<Section> written = sections.Where(v => v.Body.ChildObjects.Count > 0).ToList();
                if (written.Count == 0)
                    written = sections.Take(1).ToList();

                for (int i = 0; i < written.Count; i++)
                {
                    Section section = written[i];
                    foreach (DocumentObject child in section.Body.ChildObjects)
                        body.AppendChild(WriteBlock(child, main, ref pictureId));

                    W.SectionProperties sectPr = WriteSectionProperties(section, main, ref pictureId);
                    if (i == written.Count - 1)
                    {
                        body.AppendChild(sectPr);
                    }
                    else
                    {
                        // Every section but the last closes with a paragraph carrying its w:sectPr.
                        W.Paragraph last = body.LastChild as W.Paragraph;
                        if (last == null)
                            last = body.AppendChild(new W.Paragraph());
                        (last.ParagraphProperties ?? last.PrependChild(new W.ParagraphProperties())).AppendChild(sectPr);
                    }
                }
                main.Document.Save();
            }
        }

        private static W.SectionProperties WriteSectionProperties(Section section, MainDocumentPart main, ref int pictureId)
        {
            W.SectionProperties sectPr = section.SectPrXml != null ? new W.SectionProperties(section.SectPrXml) : new W.SectionProperties(
                new W.PageSize { Width = 11906U, Height = 16838U },
                new W.PageMargin { Top = 1134, Bottom = 1134, Left = 1134U, Right = 1134U, Header = 567U, Footer = 567U, Gutter = 0U });
            sectPr.RemoveAllChildren<W.SectionType>();
            sectPr.PrependChild(new W.SectionType { Val = W.SectionMarkValues.NextPage });

            foreach (HeaderFooter hf in section.ChildObjects.OfType<HeaderFooter>())
            {
                bool isHeader = hf.Kind == HeaderFooterKind.Header || hf.Kind == HeaderFooterKind.EvenHeader || hf.Kind == HeaderFooterKind.FirstPageHeader;
                W.HeaderFooterValues type = hf.Kind == HeaderFooterKind.EvenHeader || hf.Kind == HeaderFooterKind.EvenFooter ? W.HeaderFooterValues.Even
                    : hf.Kind == HeaderFooterKind.FirstPageHeader || hf.Kind == HeaderFooterKind.FirstPageFooter ? W.HeaderFooterValues.First : W.HeaderFooterValues.Default;
                if (isHeader)
                {
                    HeaderPart part = main.AddNewPart<HeaderPart>();
                    W.Header header = new W.Header();
                    foreach (DocumentObject child in hf.ChildObjects)
                        header.AppendChild(WriteBlock(child, part, ref pictureId));
                    if (!header.HasChildren)
                        header.AppendChild(new W.Paragraph());
                    part.Header = header;
                    sectPr.PrependChild(new W.HeaderReference { Type = type, Id = main.GetIdOfPart(part) });
                }
                else
                {
                    FooterPart part = main.AddNewPart<FooterPart>();
                    W.Footer footer = new W.Footer();
                    foreach (DocumentObject child in hf.ChildObjects)
                        footer.AppendChild(WriteBlock(child, part, ref pictureId));
                    if (!footer.HasChildren)
                        footer.AppendChild(new W.Paragraph());
                    part.Footer = footer;
                    sectPr.PrependChild(new W.FooterReference { Type = type, Id = main.GetIdOfPart(part) });
                }
            }
            return sectPr;
        }

        private static OpenXmlElement WriteBlock(DocumentObject obj, OpenXmlPart part, ref int pictureId)
        {
            switch (obj)
            {
                case Paragraph paragraph:
                    return WriteParagraph(paragraph, part, ref pictureId);
                case Table table:
                    return WriteTable(table, part, ref pictureId);
                default:
                    throw new NotSupportedException(obj.GetType().Name);
            }
        }

        private static W.Table WriteTable(Table table, OpenXmlPart part, ref int pictureId)
        {
            W.TableProperties tblPr = table.TblPrXml != null ? new W.TableProperties(table.TblPrXml) : new W.TableProperties(
                new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct },
                new W.TableBorders(new W.TopBorder { Val = W.BorderValues.Single, Size = 4U }, new W.LeftBorder { Val = W.BorderValues.Single, Size = 4U },
                                   new W.BottomBorder { Val = W.BorderValues.Single, Size = 4U }, new W.RightBorder { Val = W.BorderValues.Single, Size = 4U },
                                   new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4U }, new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4U }));
            tblPr.RemoveAllChildren<W.TableCaption>();
            if (!string.IsNullOrEmpty(table.Title))
            {
                // w:tblCaption sits before w:tblDescription, the last of w:tblPr's children.
                W.TableCaption caption = new W.TableCaption { Val = table.Title };
                W.TableDescription description = tblPr.GetFirstChild<W.TableDescription>();
                if (description != null)
                    tblPr.InsertBefore(caption, description);
                else
                    tblPr.AppendChild(caption);
            }

            W.Table t = new W.Table(tblPr);
            List<TableRow> rows = table.Rows.Cast<TableRow>().ToList();
            int columns = rows.Select(v => v.Cells.Count).DefaultIfEmpty(1).Max();
            t.AppendChild(table.TblGridXml != null ? new W.TableGrid(table.TblGridXml) : new W.TableGrid(Enumerable.Range(0, Math.Max(1, columns)).Select(v => new W.GridColumn { Width = (9638 / Math.Max(1, columns)).ToString() })));
            foreach (TableRow row in rows)
            {
                W.TableRow tr = new W.TableRow();
                if (row.TrPrXml != null)
                    tr.AppendChild(new W.TableRowProperties(row.TrPrXml));
                foreach (TableCell cell in row.Cells)
                {
                    W.TableCell tc = new W.TableCell();
                    if (cell.TcPrXml != null)
                        tc.AppendChild(new W.TableCellProperties(cell.TcPrXml));
                    foreach (DocumentObject child in cell.ChildObjects)
                        tc.AppendChild(WriteBlock(child, part, ref pictureId));
                    // A cell must end with a paragraph.
                    if (!(tc.LastChild is W.Paragraph))
                        tc.AppendChild(new W.Paragraph());
                    tr.AppendChild(tc);
                }
                t.AppendChild(tr);
            }
            return t;
        }

        private static W.Paragraph WriteParagraph(Paragraph paragraph, OpenXmlPart part, ref int pictureId)
        {
            W.Paragraph p = new W.Paragraph();
            W.ParagraphProperties pPr = paragraph.PPrXml != null ? new W.ParagraphProperties(paragraph.PPrXml) : null;
            if (!paragraph.Format.BackColor.IsEmpty)
            {
                pPr ??= new W.ParagraphProperties();
                pPr.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = ToHex(paragraph.Format.BackColor) };
            }
            if (pPr != null)
                p.AppendChild(pPr);

            foreach (DocumentObject child in paragraph.ChildObjects)
            {
                switch (child)
                {
                    case Field field:
                        W.Hyperlink link = new W.Hyperlink(WriteRun(field));
                        if (field.Type == HyperlinkType.Bookmark)
                            link.Anchor = field.Link;
                        else if (!string.IsNullOrEmpty(field.Link) && Uri.TryCreate(field.Link, UriKind.RelativeOrAbsolute, out Uri uri))
                            link.Id = part.AddHyperlinkRelationship(uri, true).Id;
                        p.AppendChild(link);
                        break;
                    case TextRange range:
                        p.AppendChild(WriteRun(range));
                        break;
                    case DocPicture picture:
                        if (picture.ImageBytes != null)
                            p.AppendChild(new W.Run(WritePicture(picture, part, pictureId++)));
                        break;
                }
            }
            return p;
        }

        private static W.Run WriteRun(TextRange range)
        {
            W.Run run = new W.Run();
            W.RunProperties rPr = range.RPrXml != null ? new W.RunProperties(range.RPrXml) : new W.RunProperties();
            // The format CharacterFormat holds replaces what the run had for it, in schema order.
            CharacterFormat format = range.CharacterFormat;
            rPr.RemoveAllChildren<W.RunFonts>();
            rPr.RemoveAllChildren<W.Bold>();
            rPr.RemoveAllChildren<W.Italic>();
            rPr.RemoveAllChildren<W.Color>();
            rPr.RemoveAllChildren<W.FontSize>();
            rPr.RemoveAllChildren<W.Underline>();
            if (!string.IsNullOrEmpty(format.FontName))
                rPr.RunFonts = new W.RunFonts { Ascii = format.FontName, HighAnsi = format.FontName, ComplexScript = format.FontName };
            if (format.Bold)
                rPr.Bold = new W.Bold();
            if (format.Italic)
                rPr.Italic = new W.Italic();
            if (format.TextColor.ToArgb() != Color.Black.ToArgb() && !format.TextColor.IsEmpty)
                rPr.Color = new W.Color { Val = ToHex(format.TextColor) };
            if (format.FontSize > 0)
                rPr.FontSize = new W.FontSize { Val = ((int)Math.Round(format.FontSize * 2)).ToString() };
            if (format.UnderlineStyle != UnderlineStyle.None)
                rPr.Underline = new W.Underline { Val = format.UnderlineStyle == UnderlineStyle.Double ? W.UnderlineValues.Double : format.UnderlineStyle == UnderlineStyle.Dotted ? W.UnderlineValues.Dotted : W.UnderlineValues.Single };
            if (rPr.HasChildren)
                run.AppendChild(rPr);

            // Line breaks and tabs in the text become w:br and w:tab.
            string[] lines = (range.Text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    run.AppendChild(new W.Break());
                string[] parts = lines[i].Split('\t');
                for (int j = 0; j < parts.Length; j++)
                {
                    if (j > 0)
                        run.AppendChild(new W.TabChar());
                    if (parts[j].Length > 0)
                        run.AppendChild(new W.Text(parts[j]) { Space = SpaceProcessingModeValues.Preserve });
                }
            }
            return run;
        }

        private static W.Drawing WritePicture(DocPicture picture, OpenXmlPart part, int id)
        {
            byte[] bytes = ImageBytes.AsPngOrJpeg(picture.ImageBytes, out bool isJpeg);
            ImagePart imagePart = part is HeaderPart hp ? hp.AddImagePart(isJpeg ? ImagePartType.Jpeg : ImagePartType.Png)
                : part is FooterPart fp ? fp.AddImagePart(isJpeg ? ImagePartType.Jpeg : ImagePartType.Png)
                : ((MainDocumentPart)part).AddImagePart(isJpeg ? ImagePartType.Jpeg : ImagePartType.Png);
            using (MemoryStream ms = new MemoryStream(bytes))
                imagePart.FeedData(ms);
            string relId = part.GetIdOfPart(imagePart);

            float width = picture.Width, height = picture.Height;
            if (width <= 0 || height <= 0)
            {
                using (Image image = Image.FromStream(new MemoryStream(bytes)))
                {
                    width = image.Width * 72f / Math.Max(1f, image.HorizontalResolution);
                    height = image.Height * 72f / Math.Max(1f, image.VerticalResolution);
                }
            }
            long cx = (long)(width * EmuPerPoint), cy = (long)(height * EmuPerPoint);
            string name = "Picture " + id;

            return new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties { Id = (UInt32Value)(uint)id, Name = name, Description = picture.AlternativeText },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties { Id = 0U, Name = name + (isJpeg ? ".jpg" : ".png"), Description = picture.AlternativeText },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip { Embed = relId },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                        { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                {
                    DistanceFromTop = 0U,
                    DistanceFromBottom = 0U,
                    DistanceFromLeft = 0U,
                    DistanceFromRight = 0U,
                });
        }

        private static string ToHex(Color color) => $"{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    internal static class ImageBytes
    {
        /// <summary>
        /// PNG and JPEG pass as they are; other formats (DocumentInspector hands over BMP) are
        /// converted to PNG.
        /// </summary>
        public static byte[] AsPngOrJpeg(byte[] bytes, out bool isJpeg)
        {
            isJpeg = bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8;
            bool isPng = bytes.Length > 4 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47;
            if (isJpeg || isPng)
                return bytes;
            using (Image image = Image.FromStream(new MemoryStream(bytes)))
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
