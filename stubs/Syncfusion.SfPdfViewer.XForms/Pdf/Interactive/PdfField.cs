// Stands in for Syncfusion.Pdf.Interactive's PdfField: a form field of a PDF document. Bounds are in points from
// the page's top-left corner. A field marked Flatten is drawn into the page as plain text when the document is
// saved, and is no longer a field after that.
using System.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public abstract class PdfField
    {
        public virtual string Name { get; internal set; }

        public virtual PdfPageBase Page { get; internal set; }

        public virtual RectangleF Bounds { get; set; }

        public virtual PdfFont Font { get; set; }

        public virtual bool Flatten { get; set; }

        public virtual bool ReadOnly { get; set; }

        /// <summary>The text the field shows, as it is drawn when flattened.</summary>
        internal abstract string DisplayText { get; }
    }
}
