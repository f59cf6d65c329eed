// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedFormFieldCollection: the fields of a loaded form. Removing a
// loaded field takes it (and its widgets) out of the document; an added new field is written on save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedFormFieldCollection : IEnumerable
    {
        private readonly List<PdfField> _fields;
        private readonly PdfLoadedDocument _document;

        internal PdfLoadedFormFieldCollection(PdfLoadedDocument document, List<PdfField> fields)
        {
            _document = document;
            _fields = fields;
        }

        public int Count => _fields.Count;

        public PdfField this[int index] => _fields[index];

        public PdfField this[string name] => _fields.FirstOrDefault(f => f.Name == name);

        internal IEnumerable<PdfField> Items => _fields;

        public int Add(PdfField field)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            _fields.Add(field);
            return _fields.Count - 1;
        }

        public void Remove(PdfField field)
        {
            if (!_fields.Remove(field))
                return;
            if (field is PdfLoadedField loaded)
                _document.RemoveFromDocument(loaded);
        }

        public void RemoveAt(int index)
        {
            Remove(_fields[index]);
        }

        public IEnumerator GetEnumerator()
        {
            return _fields.ToList().GetEnumerator();
        }
    }
}
