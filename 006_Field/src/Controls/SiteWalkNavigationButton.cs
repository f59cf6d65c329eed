/*
 * Styles a FrameButton as a small, centred, white navigation button with gray tint and title,
 * sized and padded per platform through CalbedexUtil.OnPlatform.
 */
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;
using static Common.Utilities.CalbedexColors;

namespace Field.Controls
{
    public class SiteWalkNavigationButton : FrameButton
    {
        public SiteWalkNavigationButton() 
        {
            InnerPadding = 0;
            BackgroundColor = White;
            TintColor = Gray;
            TitleColor = Gray;
            // Width and height share one platform-dependent value, so the button stays square.
            WidthRequest = HeightRequest = CalbedexUtil.OnPlatform(20, 35, 0);
            Padding = CalbedexUtil.OnPlatform(new Thickness(5, 5), new Thickness(0), 0);
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            SetButtonDetailLabelPadding(new Thickness(0, -2, 0, 0));
        }
    }
}
