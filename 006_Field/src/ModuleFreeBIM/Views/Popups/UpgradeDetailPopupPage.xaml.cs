/*
 * Shows a popup with a title and a square area that plays a video or shows an image, chosen by the
 * file class of the given source. The constructor sizes both media views from the device's shorter
 * side and sets a source only on the matching view. The tap and swipe handlers both pop the popup.
 * On disappearing, the cached images under the shared tag are released.
 */
using Common.DependencyServices;
using Common.Utilities;
using Common.Extensions;
using Field.Controls;
using MR.Gestures;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.ModuleFreeBIM.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UpgradeDetailPopupPage : PopupPage
	{
        /// <summary>
        /// This is the tag passed to DisposeImagesWithTag when the popup disappears, so only images
        /// registered under it are released.
        /// </summary>
        public static readonly string DisposeUpgradeImage = "dispose_upgrade_image_tag";

        public UpgradeDetailPopupPage (string source, string title)
		{
			InitializeComponent ();

            // get min side of idevice
            var size = DependencyServiceFactory.AppUtils.GetDeviceDimensions();
            var minSize = Math.Min(size.Width, size.Height);

            // workaround for setting size to square without using aspectratio
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the square shrinks to 80% of the short side, so 1024 becomes 819.2.
                minSize = minSize * 0.8;
            }
            

            TitleLabel.Text = title;
            Video.WidthRequest = minSize;
            Video.HeightRequest = minSize;

            Image.WidthRequest = minSize;
            Image.HeightRequest = minSize;

            // Only spaces are percent-encoded, so "a b.mp4" becomes "a%20b.mp4". The file class is
            // then judged from the encoded string.
            source = source.Replace(" ", "%20");
            var fileType = FileUtilities.GetFileClass(source);

            
            // Any other file class sets no source and makes neither view visible here.
            switch (fileType)
            {
                case FileClass.Image:
                    Image.SourceUrl = source;
                    Image.IsVisible = true;
                    break;

                case FileClass.Video:
                    var mediaSource = VideoSource.FromUri(source);
                    Video.Source = mediaSource;
                    Video.IsVisible = true;
                    break;
            }

        }

        void Grid_OnTapped(object sender, TapEventArgs e)
        {
            Navigation.PopPopupAsyncFixed();
        }

        void Grid_OnSwiped(object sender, SwipeEventArgs e)
        {
            Navigation.PopPopupAsyncFixed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Common.Controls.CachedImage.DisposeImagesWithTag(DisposeUpgradeImage);
        }
    }
}
