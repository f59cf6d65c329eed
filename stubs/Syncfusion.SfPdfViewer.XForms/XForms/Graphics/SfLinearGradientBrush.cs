// Stands in for Syncfusion.XForms.Graphics' SfLinearGradientBrush: a gradient along the line StartPoint-EndPoint
// (relative to the view's size).
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public class SfLinearGradientBrush : LinearGradientBrush
    {
    }
}
