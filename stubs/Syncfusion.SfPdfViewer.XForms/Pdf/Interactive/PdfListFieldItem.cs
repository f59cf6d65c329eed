// Stands in for Syncfusion.Pdf.Interactive's PdfListFieldItem: one entry of a list or combo box (shown text and
// exported value).
namespace Syncfusion.Pdf.Interactive
{
    public class PdfListFieldItem
    {
        public PdfListFieldItem()
        {
        }

        public PdfListFieldItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
    }
}
