/*
 * Whenever the page appears with a view model assigned, logs and asks that view model to check
 * location and Bluetooth, then runs the base page's appearing logic.
 */
using Field.ViewModels;
using Xamarin.Forms;
using Field.Interfaces;
using Common.Model;
using Common.Controls;
using Field.Utilities;
using Xamarin.Essentials;
using NLog;
using MR.Gestures;
using Calbedex.GIS.Mobile;
using NordeBex.ClientLib.Model;
using Field.Services;
using Common.Utilities;
using static Common.Controls.ExtendedContentPage;
using Common.Controls.CarouselView;
using Common.Extensions;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    public partial class CaptureSiteWalkPage : ExtendedContentPage, IComposePage
    {
        /// <summary>
        /// Read in OnAppearing; while it is null the location and Bluetooth check is skipped, but
        /// the base appearing logic still runs.
        /// </summary>
        CaptureSiteWalkViewModel viewModel;

        bool firstLoad;
        GridLength originalLabelHeightRequest;

        private static LogFactory logFactory = LogManager.LogFactory;
        private ILogger logger = logFactory.GetCurrentClassLogger();

        protected override void OnAppearing()
        {
            if (viewModel != null)
            {
                logger.Info("Checking if BLE is allowed and enabled");
                viewModel.CheckLocationBluetooth();
            }
            base.OnAppearing();
        }
    }
}
