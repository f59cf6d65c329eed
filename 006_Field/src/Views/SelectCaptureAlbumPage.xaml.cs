/*
 * Shows capture albums in a grid whose column count follows the device width. Tapping an album
 * opens the photo picker for it and passes on the callback that receives the chosen files. The
 * view model is bound before InitializeComponent and starts loading in the constructor. Pressing a
 * cell dims it until release, and on iOS a close button dismisses the modal page.
 */
using System;
using System.Collections.Generic;
using Field.Service;
using Field.ViewModels;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Ex=Common.Extensions;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;

namespace Field.Views
{
    public partial class SelectCaptureAlbumPage: ExtendedContentPage
    {
        private readonly SelectCaptureAlbumViewModel ViewModel;
        /// <summary>
        /// The cell image size is 180 on tablets and 150 elsewhere; SetNumberOfColumns reads it.
        /// </summary>
        public static double ImageSize = Device.Idiom==TargetIdiom.Tablet ? 180 : 150;
        private readonly Action<List<DocumentFile>> OnPhotosSelected;
        private readonly ItemClickManager ClickManager = new ItemClickManager();
        public SelectCaptureAlbumPage(Action<List<DocumentFile>> onPhotosSelected)
        {
            ViewModel = new SelectCaptureAlbumViewModel();
            BindingContext = ViewModel;
            OnPhotosSelected = onPhotosSelected;
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            
            SetNumberOfColumns();
            SetupToolbarItems();

            ViewModel.Update(true);
        }

        private async void TabGrid_OnTapped(object sender, TapEventArgs e)
        {
            // Taps that ClickManager refuses are dropped before any page is created.
            if (!ClickManager.CanClick())
                return;
            // The tapped cell's binding context is the album; any other context is ignored.
            APP_CaptureCompactItem album = GetAlbum(sender);
            if (album == null)
                return;
            SelectCapturePhotosPage selectCapturePhotosPage = new SelectCapturePhotosPage(album,OnPhotosSelected);
            await Navigation.PushAsyncFixed(selectCapturePhotosPage);
        }

        private void TabGrid_OnDown(object sender, DownUpEventArgs e)
        {
            ((Xamarin.Forms.Grid) sender).Opacity = 0.5;
        }

        private void TabGrid_OnUp(object sender, DownUpEventArgs e)
        {
            ((Xamarin.Forms.Grid) sender).Opacity = 1;
        }
        
        private APP_CaptureCompactItem GetAlbum(object sender)
        {
            return ((BindableObject) sender).BindingContext as APP_CaptureCompactItem;
        }
        
        private void SetupToolbarItems()
        {
            // Only iOS gets a close button; on other platforms this page adds no toolbar items.
            if (Device.RuntimePlatform==Device.iOS)
            {
                ExtendedToolbarItem closeButton = Ex.ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler), true, true);
                SetToolbarItems(closeButton);
            }
        }

        private async void CancelHandler()
        {
            await Navigation.PopModalAsyncFixed();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Columns are recomputed on each size change, such as rotation, but from the device
            // dimensions rather than the width passed in.
            SetNumberOfColumns();
        }

        private void SetNumberOfColumns()
        {
            Size deviceDimensions = DependencyServiceFactory.AppUtils.GetDeviceDimensions();
            // Each cell takes the image size plus 20. Example: a width of 375 on a phone gives
            // 375/170 = 2.2, floored to 2. A width of 1024 on a tablet gives 1024/200 = 5.12, so
            // 5. Fewer than 2 is raised to 2.
            double viewWidth = ImageSize+20;
            double columns = Math.Floor(deviceDimensions.Width / viewWidth);
            GridItemsLayout.Span = (int)columns<2 ? 2 : (int)columns;
        }
    }
}
