// Stand-in for Microsoft.Office.Interop.Word, Word's automation library: Word is a host program and
// no registry here serves the interop assembly. It holds only the types and members that the program
// calls. A document keeps the text typed into it, and SaveAs2 writes that text to the file; styles,
// fonts, page breaks and tables of contents are not laid out.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        void Quit(ref object saveChanges, ref object format, ref object routeDocument);
    }

    public class Application : _Application
    {
        public Documents Documents { get; } = new Documents();
        public bool Visible { get; set; }
        /// <summary>The selection of the document added last.</summary>
        public Selection Selection { get { return Documents.active.selection; } }
        public Document ActiveDocument { get { return Documents.active; } }

        /// <summary>
        /// Does nothing here, while Word's Quit ends the Word process.
        /// </summary>
        public void Quit(ref object saveChanges, ref object format, ref object routeDocument)
        {
        }
    }

    public class Documents
    {
        internal Document active;

        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            active = new Document();
            return active;
        }
    }

    public interface _Document
    {
        void Close(ref object saveChanges, ref object format, ref object routeDocument);
    }

    public class Document : _Document
    {
        internal readonly StringBuilder text = new StringBuilder();
        internal readonly Selection selection;

        public Document()
        {
            selection = new Selection(this);
        }

        public TablesOfContents TablesOfContents { get; } = new TablesOfContents();

        public Range Range()
        {
            return new Range();
        }

        /// <summary>
        /// fileFormat is ignored and plain text is written even for wdFormatPDF, where Word writes
        /// a document of that format.
        /// </summary>
        public void SaveAs2(object fileName, object fileFormat)
        {
            File.WriteAllText(fileName.ToString(), text.ToString());
        }

        public void Close(ref object saveChanges, ref object format, ref object routeDocument)
        {
        }
    }

    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public Font Font { get; } = new Font();
        public Range Range { get { return new Range(); } }

        public void TypeText(string text)
        {
            document.text.Append(text);
        }

        public void TypeParagraph()
        {
            document.text.Append('\n');
        }

        public void InsertBreak(WdBreakType type)
        {
            document.text.Append('\f');
        }

        public void set_Style(ref object style)
        {
        }
    }

    public class Font
    {
        public float Size { get; set; }
    }

    public class Range
    {
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
    }

    public class ParagraphFormat
    {
        public float SpaceAfter { get; set; }
    }

    public class TablesOfContents
    {
        private readonly List<TableOfContents> tables = new List<TableOfContents>();

        public TableOfContents Add(Range range, object a1, object a2, object a3, object a4, object a5, object a6, object a7, object a8, object a9, object a10, object a11)
        {
            tables.Add(new TableOfContents());
            return tables[tables.Count - 1];
        }

        public TableOfContents this[int index] { get { return tables[index - 1]; } }
    }

    public class TableOfContents
    {
        public void Update()
        {
        }
    }

    /// <summary>
    /// These enums start at 0 here; in Word wdStyleHeading1 is -2, wdPageBreak 7,
    /// wdFormatXMLDocument 12 and wdFormatPDF 17.
    /// </summary>
    public enum WdBuiltinStyle { wdStyleHeading1 }
    public enum WdBreakType { wdPageBreak }
    public enum WdSaveFormat { wdFormatXMLDocument, wdFormatPDF }
}
