// Stands in for Syncfusion.XForms.Graphics' SfGradientView: a view filled with its BackgroundBrush, which it
// hands on to Xamarin.Forms' own Background so that the platform draws it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public class SfGradientView : View
    {
        public static readonly BindableProperty BackgroundBrushProperty = BindableProperty.Create(nameof(BackgroundBrush), typeof(Brush), typeof(SfGradientView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfGradientView)bindable).Background = (Brush)newValue);

        public Brush BackgroundBrush
        {
            get => (Brush)GetValue(BackgroundBrushProperty);
            set => SetValue(BackgroundBrushProperty, value);
        }
    }
}
