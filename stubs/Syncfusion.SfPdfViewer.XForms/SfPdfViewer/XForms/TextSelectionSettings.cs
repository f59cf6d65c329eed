// Stands in for Syncfusion.SfPdfViewer.XForms' TextSelectionSettings: colours and menu of text selection.
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class TextSelectionSettings
    {
        public bool ShowContextMenu { get; set; } = true;
        public Color TextSelectionColor { get; set; } = Color.Default;
        public Color TextSelectionHandleColor { get; set; } = Color.Default;
        public TextSelectionMenuOptions MenuOptions { get; } = new TextSelectionMenuOptions();
    }
}
