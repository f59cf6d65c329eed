// Stands in for Syncfusion.Pdf.Parsing's PdfLoadedPage: a page of a loaded document.
using PdfSharp.Pdf;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedPage : PdfPageBase
    {
        internal PdfLoadedPage(PdfPage page) : base(page)
        {
        }
    }
}
