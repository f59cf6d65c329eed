// Stands in for Syncfusion.Pdf.Interactive's PdfComboBoxField: a new drop-down field; Editable lets the user type
// a value that is not in the list.
namespace Syncfusion.Pdf.Interactive
{
    public class PdfComboBoxField : PdfListField
    {
        public PdfComboBoxField(PdfPageBase page, string name) : base(page, name)
        {
        }

        public bool Editable { get; set; }
    }
}
