/*
 * Fills a Word template loaded through Spire.Doc and then saves, prints or merges it. Placeholder
 * text written as {name} is replaced with values or hyperlinks, pictures are swapped by
 * alternative text, table rows are generated from a template row, and regions bounded by a
 * repeated <id> marker are cut out. At construction the instance loads the document from a stream
 * and indexes titled tables from bodies, cells, headers and footers, so rows can later be added by
 * table title. Every method edits the one Document held by the instance, so call order matters:
 * leftover section markers are stripped by CleanSectionsPlaceHolders, and SaveAs (also used by
 * Print) closes the document, so it comes last.
 */
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using Spire.Doc.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuareTro
{
    /// <summary>
    /// Owns one Spire.Doc Document from construction to Dispose; every method edits that document
    /// in place.
    /// </summary>
    public sealed class DocumentInspector : IDisposable
    {
        #region Constants

        /// <summary>
        /// Extension without a leading dot; it matches the .docx format that SaveAs writes in Docx
        /// mode.
        /// </summary>
        public const string DEFAULT_DOC_EXTENSION = "docx";

        /// <summary>
        /// Braces mark value placeholders such as {name}; ReplacePlaceHolderText and
        /// SetPlaceHolderTableRows both build their markers from this pair.
        /// </summary>
        private const char LEFT_PLACEHOLDER_DELIMITER = '{';

        private const char RIGHT_PLACEHOLDER_DELIMITER = '}';

        /// <summary>
        /// Angle brackets mark section bounds such as &lt;id&gt;; RemoveSection needs two such
        /// markers, and CleanSectionsPlaceHolders strips any that are left.
        /// </summary>
        private const char LEFT_SECTION_DELIMITER = '<';

        private const char RIGHT_SECTION_DELIMITER = '>';

        #endregion

        #region Properties

        private readonly Document document;

        /// <summary>
        /// Tables keyed by Title, filled once in the constructor; InsertRowsInTable can reach only
        /// these, so tables brought in later, for example by Concat, are not in it.
        /// </summary>
        private readonly Dictionary<string, Table> tablesMap;


        /// <summary>
        /// Keywords, without braces, whose placeholder paragraph gets a yellow background. It
        /// starts empty and is read during ReplacePlaceHolderText, so it must be filled before
        /// those calls.
        /// </summary>
        public ISet<string> HighlightedValues { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Registers the library licence once per process, before the first instance loads a
        /// document.
        /// </summary>
        static DocumentInspector()
        {

            Spire.Doc.License.LicenseProvider.SetLicenseKey("YOUR_SPIRE_DOC_LICENSE_KEY");
            Spire.Doc.License.LicenseProvider.LoadLicense();
        }

        public DocumentInspector(Stream stream)
        {
            // FileFormat.Auto lets the library detect the format from the stream; the tables map
            // is built last because it reads the loaded document.
            this.document = new Document(stream, FileFormat.Auto);
            this.HighlightedValues = new HashSet<string>();
            this.tablesMap = this.BuildTablesMap();
        }

        #endregion

        /// <summary>
        /// Only the first match of {keyword} decides whether anything happens and which paragraph
        /// is highlighted or rebuilt; the plain-text branch then replaces every occurrence in the
        /// document, writing a null value as the text "null". Matching ignores case and word
        /// boundaries, so keyword "Name" also matches "{name}".
        /// </summary>
        internal void ReplacePlaceHolderText(string keyword, object value)
        {
            // https://stackoverflow.com/questions/10911063/floating-objects-inside-table-are-getting-removed

            string placeholder = $"{LEFT_PLACEHOLDER_DELIMITER}{keyword}{RIGHT_PLACEHOLDER_DELIMITER}";
            TextSelection matchedString = this.document.FindString(placeholder, false, false);

            if (matchedString != null)
            {
                TextRange range = matchedString.GetAsOneRange();
                // The highlight colours the whole owning paragraph, not just the placeholder run.
                Paragraph placeholderParagraph = range.OwnerParagraph;

                // si se ha seleccionado la palabra para resaltar, hay que resaltar el fondo
                if (this.HighlightedValues.Contains(keyword))
                    placeholderParagraph.Format.BackColor = Color.Yellow;

                // sustituimos la cadena pero no el párrafo procesado que contiene los *espacios invisibles* origen
                if (value is KeyValuePair<object, string>)
                {
                    // A KeyValuePair<object, string> becomes a web hyperlink: Value is the link
                    // target and Key's text is the shown text. Clearing the paragraph loses any
                    // other text that shares it with the placeholder, and other occurrences of the
                    // placeholder elsewhere stay untouched.
                    var hyperlinkData = (KeyValuePair<object, string>)value;

                    // get the style of the placeholder
                    var style = placeholderParagraph.GetStyle().CharacterFormat;
                    // Font and size are fixed at Arial 12 whatever the template uses; only colour
                    // and underline come from the paragraph style, and the link is always bold.
                    string fontName = "Arial";
                    float fontSize = 12;
                    Color foreColor = style.TextColor;
                    UnderlineStyle underlineStyle = style.UnderlineStyle;

                    // vaciamos el texto del párrafo del placeholder y colocamos el comentario
                    placeholderParagraph.Text = "";
                    var ph = placeholderParagraph.AppendHyperlink(hyperlinkData.Value, hyperlinkData.Key?.ToString(), HyperlinkType.WebLink);

                    // aplicamos los estilos
                    ph.CharacterFormat.FontName = fontName;
                    ph.CharacterFormat.FontSize = fontSize;
                    ph.CharacterFormat.TextColor = foreColor;
                    ph.CharacterFormat.UnderlineStyle = underlineStyle;
                    ph.CharacterFormat.Bold = true;
                }
                else
                    this.document.Replace(placeholder, value == null ? "null" : value.ToString(), false, false);
            }
        }

        /// <summary>
        /// Pairs are applied one at a time in enumeration order, so a value that itself contains
        /// another pair's {keyword} text can be replaced again by a later pair.
        /// </summary>
        internal void ReplacePlaceHolderTexts(IEnumerable<KeyValuePair<string, object>> keywordValuesPairs)
        {
            foreach (var keywordPair in keywordValuesPairs)
                this.ReplacePlaceHolderText(keywordPair.Key, keywordPair.Value);
        }

        /// <summary>
        /// Every picture at any depth whose alternative text equals imageTitle exactly, case
        /// included, gets the same image; if none matches, the document is unchanged.
        /// </summary>
        internal void ReplacePlaceHolderImage(string imageTitle, Image image)
        {
            var embededImages = new List<DocPicture>();
            this.GetDocumentObjects<DocPicture>(ref embededImages);

            var matchedImages = embededImages.Where(v => v.AlternativeText == imageTitle);

            foreach (var matchedImage in matchedImages)
            {
                // store the old sizes of the image placeholder
                float originalWidth = matchedImage.Width;
                // Width and height are read before the swap and written back afterwards, so the
                // new image fills the placeholder's box whatever its own pixel size.
                float originalHeight = matchedImage.Height;

                // The image is encoded as BMP in memory; 16384 is only the stream's starting
                // capacity, and the stream grows as needed.
                using (MemoryStream imageStream = new MemoryStream(16384))
                {
                    image.Save(imageStream, ImageFormat.Bmp);
                    matchedImage.ReplaceImage(imageStream.ToArray(), true);
                }

                // apply the old size to the image placeholder
                matchedImage.Width = originalWidth;
                matchedImage.Height = originalHeight;
            }
        }

        /// <summary>
        /// The row holding the first cell, in document order, that contains {tablePlaceholder} is
        /// the template. It is removed, and one copy per array in rowValues is inserted at its old
        /// position in the same order. An empty rowValues just deletes the template row; with no
        /// matching cell, nothing changes.
        /// </summary>
        internal void SetPlaceHolderTableRows(string tablePlaceholder, IEnumerable<object[]> rowValues)
        {
            var cellList = new List<TableCell>();
            var placeholder = $"{LEFT_PLACEHOLDER_DELIMITER}{tablePlaceholder}{RIGHT_PLACEHOLDER_DELIMITER}";

            this.GetDocumentObjects<TableCell>(ref cellList);
            cellList = cellList
                .Where(v => v.Paragraphs.Cast<Paragraph>().Any(v2 => v2.Text.Contains(placeholder)))
                .ToList();

            if (cellList.Count > 0)
            {
                var templateRow = cellList.First().OwnerRow;
                // The clone is taken before removal, and each generated row is cloned from it, so
                // every row starts from the untouched template text.
                var templateRowClone = templateRow.Clone();

                Table table = null;
                // i is the zero-based number of the row being generated. Any other paragraph in
                // the row whose whole text starts with '{' and ends with '}' gets i inserted
                // before the closing brace, so "{INDEX}" becomes "{INDEX0}", "{INDEX1}" and so on.
                int i = 0;
                int rowIndex = templateRow.GetRowIndex();

                // we search for the first owner table
                var o = templateRow.Owner;
                // Climbs Owner links to the first Table above the template row.
                while (true)
                {
                    if (o is Table)
                    {
                        table = o as Table;
                        break;
                    }

                    o = o.Owner;
                }

                // Removing the template before any insert makes rowIndex the slot it occupied, and
                // each insert then moves that index on by one.
                table.Rows.Remove(templateRow);

                foreach (var row in rowValues)
                {
                    templateRow = templateRowClone.Clone();

                    var cells = new List<TableCell>();
                    // Cells of the copy, including cells of nested tables, are gathered
                    // depth-first and their paragraphs flattened in that order; this order decides
                    // which value goes where.
                    this.GetDocumentObjects<TableCell>(ref cells, templateRow);

                    var currentRowParagraphs = cells
                        .Cast<TableCell>()
                        .SelectMany(v => v.Paragraphs.Cast<Paragraph>());

                    // j counts placeholder paragraphs in the current row, so the n-th one receives
                    // row[n]. Example: with three such paragraphs and row { "A", null }, they get
                    // "A", nothing (string.Replace with a null new value removes the text) and
                    // "null".
                    int j = 0;
                    foreach (var paragraph in currentRowParagraphs)
                    {
                        if (paragraph.Text.Contains(placeholder))
                        {
                            if (j < row.Length)
                            {
                                // Hyperlink values follow the same rules as in
                                // ReplacePlaceHolderText and also clear the whole paragraph.
                                if (row[j] is KeyValuePair<object, string>)
                                {
                                    var hyperlinkData = (KeyValuePair<object, string>)row[j];

                                    // get the style of the placeholder
                                    var style = paragraph.GetStyle().CharacterFormat;
                                    string fontName = "Arial";
                                    float fontSize = 12;
                                    Color foreColor = style.TextColor;
                                    UnderlineStyle underlineStyle = style.UnderlineStyle;

                                    // vaciamos el texto del párrafo del placeholder y colocamos el comentario
                                    paragraph.Text = "";
                                    var ph = paragraph.AppendHyperlink(hyperlinkData.Value, hyperlinkData.Key?.ToString(), HyperlinkType.WebLink);

                                    // aplicamos los estilos
                                    ph.CharacterFormat.FontName = fontName;
                                    ph.CharacterFormat.FontSize = fontSize;
                                    ph.CharacterFormat.TextColor = foreColor;
                                    ph.CharacterFormat.UnderlineStyle = underlineStyle;
                                    ph.CharacterFormat.Bold = true;
                                }
                                else
                                    paragraph.Text = paragraph.Text.Replace(placeholder, row[j]?.ToString());
                            }
                            else
                                paragraph.Text = paragraph.Text.Replace(placeholder, "null");

                            j++;
                        }

                        // Reemplazamos el placeholder INDEX por el valor actual
                        else if (paragraph.Text.IndexOf(LEFT_PLACEHOLDER_DELIMITER) == 0 && paragraph.Text.IndexOf(RIGHT_PLACEHOLDER_DELIMITER) == paragraph.Text.Length - 1)
                            paragraph.Text =
                                paragraph.Text.Substring(0, paragraph.Text.Length - 1) +
                                i.ToString() +
                                RIGHT_PLACEHOLDER_DELIMITER;
                    }

                    // insert the new row to the table
                    table.Rows.Insert(rowIndex, templateRow);
                    rowIndex++;

                    i++;
                }
            }
        }

        /// <summary>
        /// Looks the table up by Title in the map built at construction, and returns silently on an
        /// unknown name. The last row is the template when there are two or more rows, otherwise
        /// the only row, so a header above a sample row is kept.
        /// </summary>
        internal void InsertRowsInTable(string tableName, IEnumerable<object[]> rowsData, int? startIndex = null)
        {
            if (!this.tablesMap.TryGetValue(tableName, out Table table))
                return;

            int templateRowIndex = table.Rows.Count > 1 ? table.Rows.Count - 1 : 0;
            TableRow templateRow = table.Rows[templateRowIndex].Clone();
            int templateCellsCount = templateRow.Cells.Count;

            // Each template cell is reduced to exactly one paragraph holding one empty TextRange,
            // keeping the first run's formatting when there is one; the fill loop relies on this
            // shape when it casts ChildObjects[0].
            foreach (TableCell cell in templateRow.Cells)
            {
                while (cell.Paragraphs.Count == 0)
                    cell.AddParagraph();

                while (cell.Paragraphs.Count > 1)
                    cell.Paragraphs.RemoveAt(cell.Paragraphs.Count - 1);

                Paragraph paragraph = cell.Paragraphs[0];

                if (paragraph.ChildObjects.Count > 0 && paragraph.ChildObjects[0] is TextRange textRange)
                {
                    textRange.Text = string.Empty;

                    // Children are removed from the end so that lower indexes stay valid.
                    for (int i = paragraph.ChildObjects.Count - 1; i >= 1; i--)
                        paragraph.ChildObjects.RemoveAt(i);
                }
                else
                {
                    paragraph.ChildObjects.Clear();
                    paragraph.AppendText(string.Empty);
                }
            }

            // The template row is removed from the table; only its prepared clone is used from
            // here on.
            table.Rows.RemoveAt(templateRowIndex);

            // startIndex is clamped to the row count after removal. Example: with 4 rows before, 3
            // remain, so startIndex 10 gives 3 (append) and -2 gives 0; with no startIndex, rows
            // are appended.
            int insertIndex = startIndex.HasValue
                ? Math.Max(0, Math.Min(startIndex.Value, table.Rows.Count))
                : table.Rows.Count;

            foreach (object[] rowData in rowsData)
            {
                TableRow newRow = templateRow.Clone();

                // Columns follow the template's cell count: missing or null values give an empty
                // cell, and extra values in rowData are ignored.
                for (int columnIndex = 0; columnIndex < templateCellsCount; columnIndex++)
                {
                    var textRange = (TextRange)newRow.Cells[columnIndex].Paragraphs[0].ChildObjects[0];
                    textRange.Text = columnIndex < rowData.Length && rowData[columnIndex] != null
                        ? rowData[columnIndex].ToString()
                        : string.Empty;
                }

                table.Rows.Insert(insertIndex, newRow);
                insertIndex++;
            }
        }

        /// <summary>
        /// Remove all the elements between to placeholders(inclusive). The head bearcket (<) is assumed as the start
        /// </summary>
        /// <param name="sectionId"></param>
        internal void RemoveSection(string sectionId)
        {
            // The first and last matches of <sectionId> bound the region, and any matches between
            // them are removed with it. Matching ignores case, and fewer than two matches leave
            // the document unchanged.
            string placeholder = $"{LEFT_SECTION_DELIMITER}{sectionId}{RIGHT_SECTION_DELIMITER}";

            TextSelection[] matches = this.document.FindAllString(placeholder, false, false);

            // hay, como mínimo, dos coincidencias
            if (matches != null && matches.Length > 1)
            {
                TextRange firstRange = matches.First().GetAsOneRange();
                TextRange lastRange = matches.Last().GetAsOneRange();

                // A run's owner is its paragraph, and that paragraph's owner is a TableCell when
                // the marker sits in a table; otherwise these values are null.
                TableCell firstRangeTableCell = (firstRange.Owner?.Owner as TableCell);
                TableCell lastRangeTableCell = (lastRange.Owner?.Owner as TableCell);

                // let's cache the row if both ranges belongs to same row in table
                TableRow tableRow = (firstRangeTableCell?.Owner == lastRangeTableCell?.Owner)
                    ? (firstRangeTableCell?.Owner as TableRow) : null;

                // We Remove all elements between the two placeholders
                RemoveRange(firstRange, lastRange);

                // we remove the placeholders just in case they are not overwritten with the above sentence.
                firstRange.OwnerParagraph.ChildObjects.Remove(firstRange);
                // RemoveRange deletes only what lies between the two runs, so the marker runs
                // themselves are removed here.
                lastRange.OwnerParagraph.ChildObjects.Remove(lastRange);

                // if the placeholders are between different cells, we try to remove the entire row
                if (firstRangeTableCell != lastRangeTableCell)
                {
                    // Markers in different cells of one row drop the whole row. If the cells are
                    // in different rows, or only one marker is in a table, tableRow is null and
                    // nothing more is removed.
                    Table table = (tableRow?.Owner as Table);
                    table?.Rows.Remove(tableRow);
                }
            }
        }

        internal void CleanSectionsPlaceHolders()
        {
            // The lazy pattern removes each remaining <...> span on its own: in "<A> text <B>" it
            // removes "<A>" and "<B>" and keeps " text ". Any other angle-bracketed text is
            // removed too.
            this.document.Replace(new Regex($"{LEFT_SECTION_DELIMITER}.+?{RIGHT_SECTION_DELIMITER}"), "");
        }

        internal void SaveAs(string filePath, ReportExportMode exportMode)
        {
            // Docx writes the file as is, and Pdf keeps hyperlinks active. Either way the document
            // is closed afterwards, so edits and saves belong before this call; any other mode
            // throws before anything is saved or closed.
            switch (exportMode)
            {
                case ReportExportMode.Docx:
                    this.document.SaveToFile(filePath, FileFormat.Docx);
                    break;

                case ReportExportMode.Pdf:
                    var exportCfg = new ToPdfParameterList
                    {
                        DisableLink = false,
                        UsePSCoversion = true,
                    };

                    this.document.SaveToFile(filePath, exportCfg);
                    break;

                default:
                    throw new NotSupportedException(exportMode.ToString());
            }

            this.document.Close();
        }

        internal void Print(string printerName)
        {
            // A Docx copy goes into a fixed subfolder of the temp directory, named with the
            // current UTC file time so that successive prints differ. Process.Start may return
            // null under shell execute, hence the null-conditional wait, and the file is deleted
            // only after the handling program exits. Saving also closes this document.
            string tempDirPath = Path.GetTempPath();
            string tempFilePath = $"{tempDirPath}{Path.DirectorySeparatorChar}9222B68E-D2B0-4A80-A6FC-3EC016F8E267{Path.DirectorySeparatorChar}report_{DateTime.UtcNow.ToFileTimeUtc().ToString()}.docx";
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory($"{tempDirPath}{Path.DirectorySeparatorChar}9222B68E-D2B0-4A80-A6FC-3EC016F8E267{Path.DirectorySeparatorChar}");

            // guardamos el resultado en el fichero temporal
            this.SaveAs(tempFilePath, ReportExportMode.Docx);

            // Printing uses the shell "PrintTo" verb (or "Print" without a printer name) of the
            // program that handles .docx. Quotes are removed from the printer name so the argument
            // stays a single quoted value.
            ProcessStartInfo processInfo = new ProcessStartInfo(tempFilePath)
            {
                Arguments = "\"" + printerName?.Replace("\"", string.Empty) + "\"",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Minimized,
                UseShellExecute = true,
                Verb = string.IsNullOrEmpty(printerName) ? "Print" : "PrintTo",
            };

            // imprimimos el fichero temporal
            using (Process printProcess = Process.Start(processInfo))
                printProcess?.WaitForExit();

            // lo borramos
            File.Delete(tempFilePath);
		}

        /// <summary>
        /// Each inspector's sections are cloned and appended in enumeration order; the tables map
        /// of this instance is not updated with them.
        /// </summary>
        internal void Concat(IEnumerable<DocumentInspector> documents)
        {
            foreach(var instance in documents)
            {
                // The first section of the added document starts on a new page
                int firstAddedIndex = this.document.Sections.Count;

                // Append the sections of the added document to end of this instance
                foreach (Section section in instance.document.Sections)
                    this.document.Sections.Add(section.Clone() as ISection);

                // A document with no sections adds nothing, so the page break is set only when
                // something was appended.
                if (this.document.Sections.Count > firstAddedIndex)
                    this.document.Sections[firstAddedIndex].BreakCode = SectionBreakType.NewPage;
            }
        }

        #region Utility Methods
        /// <summary>
        /// Collects, depth-first in document order, every descendant of parent (the whole document
        /// by default) whose runtime type is exactly T, so subclasses of T are not matched. Results
        /// are appended to items, which is created if null.
        /// </summary>
        private void GetDocumentObjects<T>(ref List<T> items, DocumentObject parent = null) where T : IDocumentObject
        {
            if (parent == null)
                parent = this.document;

            if (items == null)
                items = new List<T>();

            var childs = parent.ChildObjects;

            foreach (IDocumentObject child in childs)
            {
                if (child.GetType() == typeof(T))
                    items.Add((T)child);

                if (child is DocumentObject)
                    this.GetDocumentObjects(ref items, (DocumentObject)child);
            }
        }

        /// <summary>
        /// Deletes everything strictly between start and end and leaves both in place. Example: for
        /// runs [start, a, b, end] in one paragraph, the first pass removes a and b and stops at
        /// end, making start the meeting node; the second pass finds start right before end and
        /// stops.
        /// </summary>
        private void RemoveRange(DocumentObject start, DocumentObject end)
        {
            // traverse from end object to the root and store its parents in a hashtable, so we can quickly 
            // check whether a specific node is its antecedent in the next traversing
            HashSet<DocumentObject> endParents = new HashSet<DocumentObject>();

            // endParents holds end and all its ancestors, so the first pass can tell when a
            // sibling leads to end.
            var nParent = end;
            while (nParent != null)
            {
                endParents.Add(nParent);
                nParent = nParent.Owner;
            }

            // traverse from start object to the root, delete all siblings after the node until meet the parent of end object,
            // and we get the nearest ancestor.
            var sParent = start.Owner;
            var sChild = start;

            //using start to assign value to sCommonAncestor variable for avoid get null value.
            DocumentObject sCommonAncestor = start;
            // At each level, siblings after the current node are removed until one is end or its
            // ancestor, and the current node becomes the meeting node. Example: start in P1 and
            // end in P3 of one body: P1 loses its runs after start, then P2 is removed and P3
            // stops the pass, so sCommonAncestor is P1.
            while (sParent != null)
            {
                var objColl = (sParent as ICompositeObject).ChildObjects;
                int index = objColl.IndexOf(sChild) + 1;

                while (objColl.Count > index)
                {
                    DocumentObject child = objColl[index];

                    if (endParents.Contains(child))
                    {
                        sParent = null; // end the traversal
                        sCommonAncestor = sChild;
                        break;
                    }
                    else
                        objColl.RemoveAt(index);
                }

                if (sParent != null)
                {
                    // The climb stops at the Body without entering the section, and the body's
                    // owner is then used as the meeting node.
                    if (sParent.DocumentObjectType == DocumentObjectType.Body)
                    {
                        sCommonAncestor = sParent.Owner; // body's wrapper
                        break;
                    }
                    else
                    {
                        sChild = sParent;
                        sParent = sParent.Owner;
                    }
                }
            }

            // traverse from end object to the root, delete all siblings before the node until meet nearCommonAncestor
            var eParent = end.Owner;
            var eChild = end;

            // Mirror pass from end: siblings before the current node are removed until the meeting
            // node appears, so in the example above P3 loses its runs before end and P1 then halts
            // the climb.
            while (eParent != null)
            {
                var objColl = (eParent as ICompositeObject).ChildObjects;

                int index = objColl.IndexOf(eChild) - 1;

                while (0 <= index)
                {
                    var child = objColl[index];

                    if (child == sCommonAncestor)
                    {
                        eParent = null; // end the traversal
                        break;
                    }
                    else
                        objColl.RemoveAt(index);

                    index--;
                }

                if (eParent != null)
                {
                    eChild = eParent;
                    eParent = eParent.Owner;
                }
            }
        }

        /// <summary>
        /// Indexes tables by Title from each section's body, its non-null headers and footers, and
        /// tables nested in their cells. Blank or whitespace titles are skipped; a title used twice
        /// makes Dictionary.Add throw, so construction fails. Keys are case-sensitive.
        /// </summary>
        private Dictionary<string, Table> BuildTablesMap()
        {
            var tablesMap = new Dictionary<string, Table>(16);

            foreach (Section section in this.document.Sections)
            {
                // check the body
                FindInTablesAndMap(tablesMap, section.Tables);

                // check the header and footers
                if (section.HeadersFooters != null)
                {
                    var sectionHeadersFooters = new[]
                    {
                        section.HeadersFooters.Header,
                        section.HeadersFooters.Footer,
                        section.HeadersFooters.EvenHeader,
                        section.HeadersFooters.EvenFooter,
                        section.HeadersFooters.FirstPageHeader,
                        section.HeadersFooters.FirstPageFooter,
                    }.Where(v => v != null);

                    foreach (HeaderFooter hf in sectionHeadersFooters)
                        FindInTablesAndMap(tablesMap, hf.Tables);
                }
            }

            return tablesMap;
        }

        /// <summary>
        /// Recurses through each cell's tables, so tables at any depth are mapped; a null or empty
        /// collection returns at once.
        /// </summary>
        private static void FindInTablesAndMap(Dictionary<string, Table> tablesMap, TableCollection tables)
        {
            if (tables == null || tables.Count == 0)
                return;

            // the current instere of tables in the range
            foreach (Table cTable in tables)
            {
                if (!string.IsNullOrWhiteSpace(cTable.Title))
                    tablesMap.Add(cTable.Title, cTable);

                // also iterate over all rows to see if there is a table on a cell
                foreach (TableRow row in cTable.Rows)
                {
                    foreach (TableCell cCell in row.Cells)
                    {
                        if (cCell.Tables != null && cCell.Tables.Count > 0)
                            FindInTablesAndMap(tablesMap, cCell.Tables);
                    }
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the document held since construction.
        /// </summary>
        public void Dispose() => this.document?.Dispose();
        #endregion
    }
}
