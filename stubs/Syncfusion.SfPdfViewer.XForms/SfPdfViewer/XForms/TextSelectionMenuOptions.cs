// Stands in for Syncfusion.SfPdfViewer.XForms' entries of the text-selection context menu.
namespace Syncfusion.SfPdfViewer.XForms
{
    public class TextSelectionMenuOptions
    {
        public MenuItemSettings Copy { get; } = new MenuItemSettings();
        public MenuItemSettings Highlight { get; } = new MenuItemSettings();
        public MenuItemSettings Strikethrough { get; } = new MenuItemSettings();
        public MenuItemSettings Underline { get; } = new MenuItemSettings();
    }
}
