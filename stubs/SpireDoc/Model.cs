// Stand-in for Spire.Doc (not served): the in-memory document model with only the members
// 016_QuareTro's DocumentInspector calls. Reading and writing .docx hands on to the served
// DocumentFormat.OpenXml package (Docx.cs); .pdf is a plain rendering through PDFsharp (Pdf.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Interface;

namespace Spire.Doc.Interface
{
    public interface IDocumentObject
    {
        DocumentObject Owner { get; }
        DocumentObjectType DocumentObjectType { get; }
    }

    public interface ICompositeObject : IDocumentObject
    {
        DocumentObjectCollection ChildObjects { get; }
    }

    public interface ISection : ICompositeObject
    {
    }
}

namespace Spire.Doc.Documents
{
    public enum DocumentObjectType { Document, Section, Body, HeaderFooter, Paragraph, TextRange, Picture, Field, Table, TableRow, TableCell }

    public enum UnderlineStyle { None, Single, Double, Dotted }

    public enum HyperlinkType { None, WebLink, EMailLink, FileLink, Bookmark }

    public enum SectionBreakType { NoBreak, NewColumn, NewPage, EvenPage, OddPage }
}

namespace Spire.Doc
{
    /// <summary>
    /// A node of the document tree. Composite nodes hold their children in ChildObjects, whose
    /// Owner is set when they are added.
    /// </summary>
    public abstract class DocumentObject : ICompositeObject
    {
        protected DocumentObject()
        {
            ChildObjects = new DocumentObjectCollection(this);
        }

        public DocumentObject Owner { get; internal set; }

        public abstract DocumentObjectType DocumentObjectType { get; }

        public DocumentObjectCollection ChildObjects { get; }

        /// <summary>
        /// Deep copy without an owner.
        /// </summary>
        public DocumentObject Clone()
        {
            DocumentObject copy = CloneSelf();
            foreach (DocumentObject child in ChildObjects)
                copy.ChildObjects.Add(child.Clone());
            return copy;
        }

        protected abstract DocumentObject CloneSelf();

        internal IEnumerable<T> Descendants<T>() where T : DocumentObject
        {
            foreach (DocumentObject child in ChildObjects)
            {
                if (child is T t)
                    yield return t;
                foreach (T d in child.Descendants<T>())
                    yield return d;
            }
        }
    }

    public sealed class Body : DocumentObject
    {
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Body;
        public TableCollection Tables => new TableCollection(this);
        public ParagraphCollection Paragraphs => new ParagraphCollection(this);
        protected override DocumentObject CloneSelf() => new Body();
    }

    public sealed class Section : DocumentObject, ISection
    {
        public Section()
        {
            ChildObjects.Add(new Body());
        }

        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Section;
        public Body Body => ChildObjects.OfType<Body>().First();
        public TableCollection Tables => Body.Tables;
        public ParagraphCollection Paragraphs => Body.Paragraphs;
        public HeadersFooters HeadersFooters => new HeadersFooters(this);

        /// <summary>How the section starts; every section is written to start on a new page.</summary>
        public SectionBreakType BreakCode { get; set; } = SectionBreakType.NewPage;

        /// <summary>The section's page settings as read (w:sectPr without its header/footer references).</summary>
        internal string SectPrXml { get; set; }

        protected override DocumentObject CloneSelf()
        {
            Section copy = new Section { SectPrXml = SectPrXml };
            copy.ChildObjects.Clear();
            return copy;
        }
    }

    public enum HeaderFooterKind { Header, Footer, EvenHeader, EvenFooter, FirstPageHeader, FirstPageFooter }

    public sealed class HeaderFooter : DocumentObject
    {
        public HeaderFooter(HeaderFooterKind kind)
        {
            Kind = kind;
        }

        public HeaderFooterKind Kind { get; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.HeaderFooter;
        public TableCollection Tables => new TableCollection(this);
        public ParagraphCollection Paragraphs => new ParagraphCollection(this);
        protected override DocumentObject CloneSelf() => new HeaderFooter(Kind);
    }

    /// <summary>
    /// The header and footer variants of a section, held among the section's children; a
    /// variant the section does not have is null.
    /// </summary>
    public sealed class HeadersFooters
    {
        private readonly Section section;

        internal HeadersFooters(Section section)
        {
            this.section = section;
        }

        private HeaderFooter Get(HeaderFooterKind kind) => section.ChildObjects.OfType<HeaderFooter>().FirstOrDefault(v => v.Kind == kind);

        public HeaderFooter Header => Get(HeaderFooterKind.Header);
        public HeaderFooter Footer => Get(HeaderFooterKind.Footer);
        public HeaderFooter EvenHeader => Get(HeaderFooterKind.EvenHeader);
        public HeaderFooter EvenFooter => Get(HeaderFooterKind.EvenFooter);
        public HeaderFooter FirstPageHeader => Get(HeaderFooterKind.FirstPageHeader);
        public HeaderFooter FirstPageFooter => Get(HeaderFooterKind.FirstPageFooter);
    }

    public sealed class Table : DocumentObject
    {
        public string Title { get; set; }
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.Table;
        public RowCollection Rows => new RowCollection(this);
        internal string TblPrXml { get; set; }
        internal string TblGridXml { get; set; }
        protected override DocumentObject CloneSelf() => new Table { Title = Title, TblPrXml = TblPrXml, TblGridXml = TblGridXml };
    }

    public sealed class TableRow : DocumentObject
    {
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.TableRow;
        public CellCollection Cells => new CellCollection(this);
        public new TableRow Clone() => (TableRow)base.Clone();
        public int GetRowIndex() => Owner == null ? -1 : Owner.ChildObjects.IndexOf(this);
        internal string TrPrXml { get; set; }
        protected override DocumentObject CloneSelf() => new TableRow { TrPrXml = TrPrXml };
    }

    public sealed class TableCell : DocumentObject
    {
        public override DocumentObjectType DocumentObjectType => DocumentObjectType.TableCell;
        public ParagraphCollection Paragraphs => new ParagraphCollection(this);
        public TableCollection Tables => new TableCollection(this);
        public TableRow OwnerRow => Owner as TableRow;

        public Paragraph AddParagraph()
        {
            Paragraph paragraph = new Paragraph();
            ChildObjects.Add(paragraph);
            return paragraph;
        }

        internal string TcPrXml { get; set; }
        protected override DocumentObject CloneSelf() => new TableCell { TcPrXml = TcPrXml };
    }

    public enum FileFormat { Auto, Doc, Docx, Pdf }

    public sealed class ToPdfParameterList
    {
        public bool DisableLink { get; set; }
        public bool UsePSCoversion { get; set; }
    }

    namespace License
    {
        /// <summary>
        /// The stand-in needs no licence and accepts none: the key is only recorded.
        /// </summary>
        public static class LicenseProvider
        {
            public static void SetLicenseKey(string key) { }

            public static void LoadLicense() { }
        }
    }
}

namespace Spire.Doc.Collections
{
    /// <summary>
    /// The children of one node; adding a child sets its Owner.
    /// </summary>
    public class DocumentObjectCollection : IEnumerable
    {
        private readonly List<DocumentObject> items = new List<DocumentObject>();
        private readonly DocumentObject owner;

        internal DocumentObjectCollection(DocumentObject owner)
        {
            this.owner = owner;
        }

        public int Count => items.Count;
        public DocumentObject this[int index] => items[index];
        public int IndexOf(IDocumentObject item) => items.IndexOf(item as DocumentObject);

        public int Add(IDocumentObject item)
        {
            Insert(items.Count, item);
            return items.Count - 1;
        }

        public void Insert(int index, IDocumentObject item)
        {
            DocumentObject obj = (DocumentObject)item;
            obj.Owner?.ChildObjects.Remove(obj);
            obj.Owner = owner;
            items.Insert(index, obj);
        }

        public void Remove(IDocumentObject item)
        {
            if (items.Remove(item as DocumentObject))
                ((DocumentObject)item).Owner = null;
        }

        public void RemoveAt(int index)
        {
            items[index].Owner = null;
            items.RemoveAt(index);
        }

        public void Clear()
        {
            foreach (DocumentObject item in items)
                item.Owner = null;
            items.Clear();
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    /// <summary>
    /// A typed view over the children of one node that are of type T: indexes count only those.
    /// </summary>
    public abstract class TypedCollection<T> : IEnumerable where T : DocumentObject
    {
        protected TypedCollection(DocumentObject owner)
        {
            Owner = owner;
        }

        protected DocumentObject Owner { get; }
        private List<T> Items => Owner.ChildObjects.OfType<T>().ToList();

        public int Count => Items.Count;
        public T this[int index] => Items[index];

        public void Add(T item) => Owner.ChildObjects.Add(item);

        public void Insert(int index, T item)
        {
            List<T> list = Items;
            int at = index < list.Count ? Owner.ChildObjects.IndexOf(list[index]) : (list.Count == 0 ? Owner.ChildObjects.Count : Owner.ChildObjects.IndexOf(list[list.Count - 1]) + 1);
            Owner.ChildObjects.Insert(at, item);
        }

        public void Remove(T item) => Owner.ChildObjects.Remove(item);

        public void RemoveAt(int index) => Owner.ChildObjects.Remove(Items[index]);

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class TableCollection : TypedCollection<Table>
    {
        internal TableCollection(DocumentObject owner) : base(owner) { }
    }

    public class RowCollection : TypedCollection<TableRow>
    {
        internal RowCollection(DocumentObject owner) : base(owner) { }
    }

    public class CellCollection : TypedCollection<TableCell>
    {
        internal CellCollection(DocumentObject owner) : base(owner) { }
    }

    public class ParagraphCollection : TypedCollection<Paragraph>
    {
        internal ParagraphCollection(DocumentObject owner) : base(owner) { }
    }

    public class SectionCollection : TypedCollection<Section>
    {
        internal SectionCollection(DocumentObject owner) : base(owner) { }

        public void Add(ISection section) => Owner.ChildObjects.Add(section);
    }
}
