/*
 * Shows the result of a scanned drawing QR code. It gives the file name and latest upload date,
 * and whether the drawing is the latest version, with a matching title, text, image and tint.
 * Close pops all popups. The primary button first checks project access. If the drawing's project
 * differs from the cached current project, it asks the user to confirm. Only then does it pop all
 * popups and invoke the accept callback.
 */
using Xamarin.Forms.Xaml;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.Views.Popups;
using Field.Caching;
using Field.Service;
using System;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQRResultPopup : CalbedexPopup
    {
        private readonly Action AcceptAction;

        private readonly APP_DrawingQRInfo ScanQRResult;

        public ScanQRResultPopup(APP_DrawingQRInfo scanQrResult, Action acceptAction)
        {
            AcceptAction = acceptAction;
            ScanQRResult = scanQrResult;
            InitializeComponent();
            CloseWhenBackgroundIsClicked = true;
            // IsLatest decides the title, message, image, tint colour and the primary button's
            // label.
            var isUpToDate = scanQrResult.IsLatest;

            ResultInfoName.Text = scanQrResult.FileName;
            ResultInfoDate.Text = scanQrResult.LatestUploadDate.ToString(Common.Utilities.L.T("dateformat", "MMM d yyyy, h:mm tt"));
            TitleText = isUpToDate ? L.T("Up-to-date") : L.T("Expired");
            ResultInfoLabel.Text = isUpToDate ? L.T("This drawing is up to date.") : L.T("There is an update for this drawing.");

            ResultImage.Source = isUpToDate ? "ARCheckmark.png" : "ExclamationMarkLargeSelected.png";
            ResultImage.SetTintColor(isUpToDate ? CalbedexColors.CalbedexGreen : Xamarin.Forms.Color.Orange);
            // The image is 70% of the device width, capped at 300: a width of 360 gives 252, while
            // 500 gives 350 and is capped to 300.
            ResultImage.WidthRequest = Math.Min(300, DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width * 0.7);

            SetupButtons(isUpToDate: isUpToDate);
        }

        private void SetupButtons(bool isUpToDate)
        {
            var buttons = new System.Collections.Generic.List<Common.Views.Popups.PopupButton>()
            {
                new PopupButton
                {
                    Title = L.T("Close"),
                    ClickedCommand = new ClickCommand(async () => await Navigation.PopAllPopupAsyncFixed(true)),
                },
                new PopupButton
                {
                    IsPrimary = true,
                    Title = isUpToDate ? L.T("Show file") : L.T("Show latest"),
                    ClickedCommand = new ClickCommand(ShowButtonClicked),
                },
            };

            Buttons = buttons;
        }

        /// <summary>
        /// async void click handler. It leaves the popup open when access is missing or the user
        /// cancels opening the other project.
        /// </summary>
        private async void ShowButtonClicked()
        {
            if (!ScanQRResult.HasProjectAccess)
            {
                await DisplayAlert(null, L.T("This drawing is in a project that you do not have access to."), L.T("OK"));
                return;
            }

            // When the drawing is in the current cached project, no confirmation is asked.
            if (ScanQRResult.ProjectID != ProjectCache.Instance.ProjectID)
            {
                var shouldOpenProject = await DisplayAlert(L.T("This drawing is in another project"), L.T("Do you want to open the project in order to see the latest drawing?"), L.T("Open"), L.T("Cancel"));
                if (!shouldOpenProject)
                {
                    return;
                }
            }

            // The dismissal is awaited, so AcceptAction runs only after the popups are gone; a
            // null action is skipped.
            await Navigation.PopAllPopupAsyncFixed(true);
            AcceptAction?.Invoke();
        }
    }
}
