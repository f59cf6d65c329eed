// Stands in for Syncfusion.XForms.Graphics' SfGradientStop: a colour at an offset of a gradient.
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public class SfGradientStop : GradientStop
    {
    }
}
