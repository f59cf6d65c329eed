// Stands in for Syncfusion.Pdf's PdfPageBase: a page of a PDF document (here a PDFsharp page).
using PdfSharp.Pdf;

namespace Syncfusion.Pdf
{
    public abstract class PdfPageBase
    {
        internal PdfPageBase(PdfPage page)
        {
            Page = page;
        }

        internal PdfPage Page { get; }

        /// <summary>Page height in points, for turning PDF coordinates (y up) into top-left ones (y down).</summary>
        internal double Top => Page.MediaBox.Y2;
    }
}
