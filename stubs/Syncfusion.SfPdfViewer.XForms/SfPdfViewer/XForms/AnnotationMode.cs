// Stands in for Syncfusion.SfPdfViewer.XForms' AnnotationMode: which annotation a touch draws.
namespace Syncfusion.SfPdfViewer.XForms
{
    public enum AnnotationMode
    {
        None,
        Highlight,
        Underline,
        Strikethrough,
        Ink,
        FreeText,
        Shape,
        HandwrittenSignature,
        Stamp
    }
}
