// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedDocument: opens a PDF (through PDFsharp), gives its form fields
// and writes the changed document back: new fields are added, fields marked Flatten are drawn into their pages
// as text and removed, the form's read-only state is applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfReference = PdfSharp.Pdf.Advanced.PdfReference;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument : IDisposable
    {
        private readonly PdfDocument _document;
        private readonly List<PdfLoadedPage> _pages;
        private PdfLoadedForm _form;

        public PdfLoadedDocument(Stream file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            if (file.CanSeek)
                file.Position = 0;
            // PDFsharp reads the whole stream; the caller keeps its stream.
            var copy = new MemoryStream();
            file.CopyTo(copy);
            copy.Position = 0;
            _document = PdfReader.Open(copy, PdfDocumentOpenMode.Modify);
            _pages = _document.Pages.Cast<PdfPage>().Select(p => new PdfLoadedPage(p)).ToList();
        }

        public PdfLoadedPage[] Pages => _pages.ToArray();

        public PdfLoadedForm Form => _form ?? (_form = new PdfLoadedForm(new PdfLoadedFormFieldCollection(this, ReadFields())));

        internal PdfDocument Document => _document;

        /// <summary>New fields already written into the document by an earlier save.</summary>
        internal HashSet<PdfField> WrittenFields { get; } = new HashSet<PdfField>();

        public void Save(Stream stream)
        {
            if (_form != null)
                PdfFormWriter.Apply(this, _form);
            _document.Save(stream, false);
        }

        public void Close(bool completely)
        {
            _document.Close();
            if (completely)
                _document.Dispose();
        }

        public void Dispose()
        {
            _document.Dispose();
        }

        internal PdfLoadedPage PageOfWidget(PdfDictionary widget)
        {
            var p = widget.Elements.GetDictionary("/P");
            if (p != null)
            {
                var page = _pages.FirstOrDefault(pg => ReferenceEquals(pg.Page, p) || pg.Page.Reference != null && pg.Page.Reference == p.Reference);
                if (page != null)
                    return page;
            }
            foreach (var page in _pages)
            {
                var annots = page.Page.Elements.GetArray("/Annots");
                if (annots == null)
                    continue;
                for (int i = 0; i < annots.Elements.Count; i++)
                {
                    if (ReferenceEquals(Deref(annots.Elements[i]), widget))
                        return page;
                }
            }
            return _pages.FirstOrDefault();
        }

        internal PdfLoadedPage PageOf(PdfPageBase page)
        {
            return _pages.FirstOrDefault(p => ReferenceEquals(p, page) || ReferenceEquals(p.Page, page?.Page));
        }

        /// <summary>Takes the field out of the form's field tree and its widgets out of the pages.</summary>
        internal void RemoveFromDocument(PdfLoadedField field)
        {
            var parent = field.Dictionary.Elements.GetDictionary("/Parent");
            var owner = parent != null ? parent.Elements.GetArray("/Kids") : _document.AcroForm?.Elements.GetArray("/Fields");
            RemoveItem(owner, field.Dictionary);
            foreach (var widget in field.Widgets.Concat(new[] { field.Dictionary }))
            {
                foreach (var page in _pages)
                    RemoveItem(page.Page.Elements.GetArray("/Annots"), widget);
            }
        }

        internal static PdfObject Deref(PdfItem item)
        {
            return item is PdfReference reference ? reference.Value : item as PdfObject;
        }

        private static void RemoveItem(PdfArray array, PdfDictionary dictionary)
        {
            if (array == null)
                return;
            for (int i = array.Elements.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(Deref(array.Elements[i]), dictionary))
                    array.Elements.RemoveAt(i);
            }
        }

        private List<PdfField> ReadFields()
        {
            var fields = new List<PdfField>();
            var roots = _document.AcroForm?.Elements.GetArray("/Fields");
            if (roots == null)
                return fields;
            foreach (var item in roots.Elements)
            {
                if (Deref(item) is PdfDictionary dictionary)
                    ReadField(dictionary, null, fields, 0);
            }
            return fields;
        }

        private void ReadField(PdfDictionary dictionary, string parentName, List<PdfField> fields, int depth)
        {
            if (depth > 32)
                return;
            var partial = dictionary.Elements.GetString("/T");
            var name = string.IsNullOrEmpty(parentName) ? partial : string.IsNullOrEmpty(partial) ? parentName : parentName + "." + partial;

            var kids = dictionary.Elements.GetArray("/Kids");
            var kidDictionaries = kids?.Elements.Select(Deref).OfType<PdfDictionary>().ToList() ?? new List<PdfDictionary>();
            // Kids with their own names are fields; kids without are the widgets of this field.
            if (kidDictionaries.Any(k => k.Elements.ContainsKey("/T")))
            {
                foreach (var kid in kidDictionaries)
                    ReadField(kid, name, fields, depth + 1);
                return;
            }

            var widgets = kidDictionaries.Count > 0 ? kidDictionaries : new List<PdfDictionary> { dictionary };
            var probe = new PdfLoadedField(dictionary, name, widgets, this);
            switch (probe.FieldType)
            {
                case "/Tx":
                    fields.Add(new PdfLoadedTextBoxField(dictionary, name, widgets, this));
                    break;
                case "/Ch" when (probe.Flags & PdfFormWriter.ComboFlag) != 0:
                    fields.Add(new PdfLoadedComboBoxField(dictionary, name, widgets, this));
                    break;
                // Check boxes, radio buttons, list boxes, buttons and signature fields all end up
                // as plain PdfLoadedField here, where the library gives each its own loaded field
                // type.
                default:
                    fields.Add(probe);
                    break;
            }
        }
    }
}
