// Stand-in for Spire.Doc (not served): paragraphs, text runs, pictures, formats and the
// Document itself, with only the members 016_QuareTro's DocumentInspector calls. Loading and
// saving hand on to Docx.cs (DocumentFormat.OpenXml) and Pdf.cs (PDFsharp).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Formatting;

namespace Spire.Doc.Formatting
{
    public sealed class CharacterFormat
    {
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public Color TextColor { get; set; } = Color.Black;
        public UnderlineStyle UnderlineStyle { get; set; }
        public bool Bold { get; set; }
        internal bool Italic { get; set; }

        internal CharacterFormat Copy() => (CharacterFormat)MemberwiseClone();
    }

    public sealed class ParagraphFormat
    {
        public Color BackColor { get; set; } = Color.Empty;

        internal ParagraphFormat Copy() => (ParagraphFormat)MemberwiseClone();
    }
}

namespace Spire.Doc.Fields
{
    public class TextRange : DocumentObject
    {
        public string Text { get; set; } = string.Empty;
        public CharacterFormat CharacterFormat { get; internal set; } = new CharacterFormat();
        public Paragraph OwnerParagraph => Owner as Paragraph;
        /// <summary>The run properties as read, less those CharacterFormat holds.</summary>
        internal string RPrXml { get; set; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.TextRange;
        protected override DocumentObject CloneSelf() => new TextRange { Text = Text, CharacterFormat = CharacterFormat.Copy(), RPrXml = RPrXml };
    }

    /// <summary>
    /// A hyperlink: its shown text with the address it points at.
    /// </summary>
    public sealed class Field : TextRange
    {
        public string Link { get; set; }
        public HyperlinkType Type { get; set; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Field;
        protected override DocumentObject CloneSelf() => new Field { Text = Text, Link = Link, Type = Type, CharacterFormat = CharacterFormat.Copy(), RPrXml = RPrXml };
    }

    public sealed class DocPicture : DocumentObject
    {
        public string AlternativeText { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public byte[] ImageBytes { get; internal set; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Picture;

        /// <summary>
        /// Takes the new image; with scale, the picture takes the image's own size in points.
        /// </summary>
        public void ReplaceImage(byte[] imageBytes, bool scale)
        {
            ImageBytes = imageBytes;
            if (scale)
            {
                using (Image image = Image.FromStream(new MemoryStream(imageBytes)))
                {
                    Width = image.Width * 72f / Math.Max(1f, image.HorizontalResolution);
                    Height = image.Height * 72f / Math.Max(1f, image.VerticalResolution);
                }
            }
        }

        protected override DocumentObject CloneSelf() => new DocPicture { AlternativeText = AlternativeText, Width = Width, Height = Height, ImageBytes = ImageBytes };
    }
}

namespace Spire.Doc.Documents
{
    public sealed class ParagraphStyle
    {
        public CharacterFormat CharacterFormat { get; internal set; } = new CharacterFormat();
    }

    public sealed class Paragraph : DocumentObject
    {
        public ParagraphFormat Format { get; private set; } = new ParagraphFormat();
        internal ParagraphStyle Style { get; set; } = new ParagraphStyle();
        /// <summary>The paragraph properties as read (w:pPr without a section break).</summary>
        internal string PPrXml { get; set; }
        internal SectionBreakType BreakAfter { get; set; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Paragraph;

        /// <summary>
        /// The text of the paragraph's runs; setting it replaces every child with one run.
        /// </summary>
        public string Text
        {
            get => string.Concat(ChildObjects.OfType<TextRange>().Select(v => v.Text));
            set
            {
                ChildObjects.Clear();
                if (!string.IsNullOrEmpty(value))
                    AppendText(value);
            }
        }

        public ParagraphStyle GetStyle() => Style;

        public TextRange AppendText(string text)
        {
            TextRange range = new TextRange { Text = text, CharacterFormat = Style.CharacterFormat.Copy() };
            ChildObjects.Add(range);
            return range;
        }

        public Field AppendHyperlink(string link, string text, HyperlinkType type)
        {
            Field field = new Field { Link = link, Text = text, Type = type, CharacterFormat = Style.CharacterFormat.Copy() };
            ChildObjects.Add(field);
            return field;
        }

        /// <summary>
        /// Starts a new section after this paragraph's section; the paragraphs and tables that
        /// follow this one move to it.
        /// </summary>
        public Section InsertSectionBreak(SectionBreakType breakType)
        {
            Section section = Owner?.Owner as Section ?? throw new InvalidOperationException("The paragraph is not in a section body.");
            Section next = new Section();
            DocumentObject body = Owner;
            int index = body.ChildObjects.IndexOf(this);
            while (body.ChildObjects.Count > index + 1)
                next.Body.ChildObjects.Add(body.ChildObjects[index + 1]);
            section.Owner.ChildObjects.Insert(section.Owner.ChildObjects.IndexOf(section) + 1, next);
            BreakAfter = breakType;
            return next;
        }

        protected override DocumentObject CloneSelf() => new Paragraph { Format = Format.Copy(), Style = new ParagraphStyle { CharacterFormat = Style.CharacterFormat.Copy() }, BreakAfter = BreakAfter, PPrXml = PPrXml };

        /// <summary>
        /// Makes the characters [start, start + length) of the paragraph text one run of their
        /// own (with the format of the run they start in) and returns it.
        /// </summary>
        internal TextRange Isolate(int start, int length)
        {
            List<TextRange> runs = ChildObjects.OfType<TextRange>().ToList();
            int offset = 0;
            TextRange first = null;
            int firstOffset = 0;
            List<TextRange> covered = new List<TextRange>();
            foreach (TextRange run in runs)
            {
                int end = offset + run.Text.Length;
                if (end > start && offset < start + length)
                {
                    if (first == null)
                    {
                        first = run;
                        firstOffset = offset;
                    }
                    covered.Add(run);
                }
                offset = end;
            }

            // Join the covered runs into the first one, then split off what lies before and after.
            first.Text = string.Concat(covered.Select(v => v.Text));
            foreach (TextRange run in covered.Skip(1))
                ChildObjects.Remove(run);

            int localStart = start - firstOffset;
            string before = first.Text.Substring(0, localStart);
            string after = first.Text.Substring(localStart + length);
            first.Text = first.Text.Substring(localStart, length);
            int index = ChildObjects.IndexOf(first);
            if (before.Length > 0)
            {
                TextRange r = (TextRange)first.Clone();
                r.Text = before;
                ChildObjects.Insert(index++, r);
            }
            if (after.Length > 0)
            {
                TextRange r = (TextRange)first.Clone();
                r.Text = after;
                ChildObjects.Insert(index + 1, r);
            }
            return first;
        }
    }

    /// <summary>
    /// One match of a search: a span of one paragraph's text.
    /// </summary>
    public sealed class TextSelection
    {
        private readonly Paragraph paragraph;
        private readonly int start;
        private readonly int length;
        private TextRange range;

        internal TextSelection(Paragraph paragraph, int start, int length)
        {
            this.paragraph = paragraph;
            this.start = start;
            this.length = length;
        }

        public string SelectedText => range?.Text ?? paragraph.Text.Substring(start, length);

        public TextRange GetAsOneRange() => range ??= paragraph.Isolate(start, length);
    }
}

namespace Spire.Doc
{
    public sealed class Document : DocumentObject, IDisposable
    {
        public Document()
        {
        }

        public Document(Stream stream, FileFormat fileFormat)
        {
            LoadFromStream(stream, fileFormat);
        }

        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Document;

        public SectionCollection Sections => new SectionCollection(this);

        public Paragraph LastParagraph => Descendants<Section>().LastOrDefault()?.Body.ChildObjects.OfType<Paragraph>().LastOrDefault();

        /// <summary>The styles part of the loaded package, written again on save.</summary>
        internal string StylesXml { get; set; }

        /// <summary>
        /// Reads a .docx package (Auto and Docx); the old binary .doc is not read.
        /// </summary>
        public void LoadFromStream(Stream stream, FileFormat fileFormat)
        {
            if (fileFormat != FileFormat.Auto && fileFormat != FileFormat.Docx)
                throw new NotSupportedException(fileFormat.ToString());
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            ChildObjects.Clear();
            DocxReader.Read(this, stream);
        }

        public void SaveToFile(string fileName, FileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case FileFormat.Docx:
                    DocxWriter.Write(this, fileName);
                    break;
                case FileFormat.Pdf:
                    PdfWriter.Write(this, fileName);
                    break;
                default:
                    throw new NotSupportedException(fileFormat.ToString());
            }
        }

        /// <summary>
        /// A plain PDF: the text, tables and pictures laid out page by page (no Word layout engine).
        /// </summary>
        public void SaveToFile(string fileName, ToPdfParameterList parameters) => PdfWriter.Write(this, fileName);

        public void Close()
        {
            ChildObjects.Clear();
        }

        public void Dispose() => Close();

        private static Regex ToRegex(string matchString, bool caseSensitive, bool wholeWord) =>
            new Regex((wholeWord ? @"\b" : "") + Regex.Escape(matchString) + (wholeWord ? @"\b" : ""), caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

        private IEnumerable<TextSelection> Find(Regex regex) =>
            Descendants<Paragraph>().ToList().SelectMany(p => regex.Matches(p.Text).Cast<Match>().Where(m => m.Length > 0).Select(m => new TextSelection(p, m.Index, m.Length)).ToList());

        public TextSelection FindString(string matchString, bool caseSensitive, bool wholeWord) => Find(ToRegex(matchString, caseSensitive, wholeWord)).FirstOrDefault();

        public TextSelection[] FindAllString(string matchString, bool caseSensitive, bool wholeWord)
        {
            TextSelection[] found = Find(ToRegex(matchString, caseSensitive, wholeWord)).ToArray();
            return found.Length == 0 ? null : found;
        }

        public int Replace(string matchString, string newValue, bool caseSensitive, bool wholeWord) => Replace(ToRegex(matchString, caseSensitive, wholeWord), newValue);

        /// <summary>
        /// Replaces every match, paragraph by paragraph, keeping the format of the run where the
        /// match starts. Returns how many were replaced.
        /// </summary>
        public int Replace(Regex pattern, string replace)
        {
            int count = 0;
            foreach (Paragraph paragraph in Descendants<Paragraph>().ToList())
            {
                // Matches are replaced from the last one so earlier offsets stay valid.
                foreach (Match match in pattern.Matches(paragraph.Text).Cast<Match>().Where(m => m.Length > 0).Reverse())
                {
                    paragraph.Isolate(match.Index, match.Length).Text = replace;
                    count++;
                }
            }
            return count;
        }

        protected override DocumentObject CloneSelf() => new Document();
    }
}
