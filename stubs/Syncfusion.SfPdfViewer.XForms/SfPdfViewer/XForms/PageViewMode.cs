// Stands in for Syncfusion.SfPdfViewer.XForms' PageViewMode: pages scroll on or show one at a time.
namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        Continuous,
        PageByPage
    }
}
