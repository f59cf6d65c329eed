// Stands in for Syncfusion.SfPdfViewer.XForms' Toolbar settings of the viewer.
namespace Syncfusion.SfPdfViewer.XForms
{
    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }
}
