/*
 * Sets up a frame button that wraps its title across lines, centres it, uses the platform's small
 * label font, has a transparent background and aligns to the top.
 */
using Common.Controls;
using Xamarin.Forms;

namespace Field.ModuleFreeBIM.Views
{
    internal class ModuleFrameButton : FrameButton
    {
        public ModuleFrameButton()
        {
            LineBreakMode = LineBreakMode.WordWrap;
            TitleFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            BackgroundColor = Color.Transparent;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalOptions = LayoutOptions.Start;
        }
    }
}
