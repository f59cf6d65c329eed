// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedTextBoxField: a text field read from a document.
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedTextBoxField : PdfLoadedField
    {
        internal PdfLoadedTextBoxField(PdfDictionary dictionary, string fullName, List<PdfDictionary> widgets, PdfLoadedDocument document)
            : base(dictionary, fullName, widgets, document)
        {
        }

        public string Text
        {
            get => Value ?? string.Empty;
            set => Value = value ?? string.Empty;
        }
    }
}
