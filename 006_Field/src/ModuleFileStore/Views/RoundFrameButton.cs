/*
 * Configures a button as a fixed-size filled circle with set background and tint colours whenever
 * it is constructed.
 */
using Common.Controls;
using Common.Utilities;

namespace Field.ModuleFileStore.Views
{
    public class RoundFrameButton : FrameButton
    {
        public RoundFrameButton()
        {
            double radius = 50;
            // Half the 50-unit side gives a 25 corner radius, which turns the square into a full
            // circle.
            CornerRadius = (float)radius / 2;
            WidthRequest = HeightRequest = radius;
            BackgroundColor = CalbedexColors.CalbedexGreen;
            TintColor = CalbedexColors.White;
        }
    }
}
