// Stands in for Syncfusion.SfPdfViewer.XForms' settings of one context-menu entry.
namespace Syncfusion.SfPdfViewer.XForms
{
    public class MenuItemSettings
    {
        public bool IsVisible { get; set; } = true;
    }
}
