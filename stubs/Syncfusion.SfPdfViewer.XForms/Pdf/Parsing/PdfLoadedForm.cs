// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedForm: the interactive form of a loaded document.
namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedForm
    {
        internal PdfLoadedForm(PdfLoadedFormFieldCollection fields)
        {
            Fields = fields;
        }

        public PdfLoadedFormFieldCollection Fields { get; }

        /// <summary>When set, every field of the saved document is read-only.</summary>
        public bool ReadOnly { get; set; }
    }
}
