/*
 * Transfers site-walk items from capture devices. The constructor wires up the view-model events
 * and starts ProcessActions on a background task. ProcessActions groups the pending items by
 * device, checks each device's connection and downloads each item's file parts through the view
 * model. Progress, close, done and retry events come back from the view model; the page forwards
 * close and done to its own subscribers and reruns processing on retry. One cancellation source,
 * replaced on each run, is shared by the download calls and the close button. Device autolock
 * stays off from construction until DisposePage.
 */
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Utilities;
using Field.ViewModels;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Utilities;
using Xamarin.Essentials;

namespace Field.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferSiteWalkPage : ExtendedContentPage
    {
        private readonly TransferSiteWalkViewModel ViewModel;
        /// <summary>
        /// Recreated at the start of every ProcessActions run, so the close button cancels only the
        /// run in progress; it may still be null if the user closes before the first run starts.
        /// </summary>
        private CancellationTokenSource _downloadCancellationTokenSource;

        public event EventHandler CloseTransferPage;

        public event EventHandler TransferDone;

        public TransferSiteWalkPage(string siteWalkBatchGuid, bool isFromOutbox)
        {
            ViewModel = new TransferSiteWalkViewModel(siteWalkBatchGuid);
            this.SetViewModel(ViewModel);
            ViewModel.FileProcessingProgressUpdated += ViewModel_FileProcessingProgressUpdated;
            ViewModel.CloseTransferPage += ViewModel_CloseTransferPage;
            ViewModel.TransferDone += ViewModel_TransferDone;
            ViewModel.TryConnect += ViewModel_TryConnect;
            InitializeComponent();
            AppUtils.DisableDeviceAutolock(true);
            ViewModel.IsFromOutbox = isFromOutbox;
            // Not awaited, so construction finishes while processing runs on the thread pool.
            Task.Run(ProcessActions);
        }

        public async Task ProcessActions()
        {
            _downloadCancellationTokenSource = new CancellationTokenSource();

            // Only items flagged DisableProcessing take part, and grouping by device name lets one
            // connection check cover all items of that device.
            var cameragroup = ViewModel.ActionItems
                .Where(actionItem => actionItem.Action.DisableProcessing)
                .GroupBy(actionItem => actionItem.Action.DeviceName);

            // Holds the items still unaccounted for; items that end with binary items are removed,
            // and anything left afterwards is reported as an error.
            var actionList = ViewModel.ActionItems
                .Where(actionItem => actionItem.Action.DisableProcessing)
                .ToList();

            // Sums the file sizes of the same items; for example, items of 100 and 250 bytes give
            // 350.
            ViewModel.TotalBytesToDownload = ViewModel.ActionItems
                .Where(actionItem => actionItem.Action.DisableProcessing)
                .Sum(actionItem => actionItem.Action.FileSizeInBytes);

            foreach (var item in cameragroup)
            {
                // Only the group's first action is used to check the device connection.
                var connected = await ViewModel.CheckConnection(item.First().Action, _downloadCancellationTokenSource);
                await Task.Delay(500);
                // A device that fails the check is skipped, so its items stay in actionList and
                // lead to the final error.
                if (connected)
                {
                    foreach (var actionItem in item)
                    {
                        await ProcessOutgoingSiteWalk(actionItem);
                        if (actionItem.Action.HasBinaryitems())
                        {
                            actionList.Remove(actionItem);
                        }
                    }

                    // Checked across all items after each device, so a fixable error stops the
                    // remaining devices from being processed.
                    var errorOccurred = ViewModel.ActionItems.Any(actionItem => actionItem.HasErrorThatNeedsFixing);
                    if (errorOccurred)
                    {
                        ViewModel.SetValidationErrorOccurred();
                        return;
                    }
                }
            }

            // Only the first leftover item gets the error; if items A and B both remain, only A is
            // passed to SetErrorOccurred.
            if (actionList.Any())
            {
                ViewModel.SetErrorOccurred(actionList.First());
            }
        }

        /// <summary>
        /// The view model can raise this from background work, so the animation is marshalled to
        /// the main thread. Item1 is the target progress and Item2 the animation length in
        /// milliseconds.
        /// </summary>
        private void ViewModel_FileProcessingProgressUpdated(object sender, (double, uint) e)
        {
            MainThread.InvokeOnMainThreadAsync(() =>
				{
					ProgressBar.ProgressTo(e.Item1, e.Item2, Easing.Linear);
				});
        }

        public async Task ProcessOutgoingSiteWalk(SiteWalkActionItem actionItem)
        {
            var action = actionItem.Action;

            try
            {
                await ViewModel.CreateAndSetFileParts(actionItem, _downloadCancellationTokenSource);
            }
            catch (Exception e)
            {
                // Resets the bar to zero with a zero-length animation before the failure is
                // classified.
                ViewModel_FileProcessingProgressUpdated(this, (0, 0));
                // Connectivity failures and cancellation, including a cancel from the close
                // button, are both recorded as connection errors.
                if (e.IsInternetConnectivityError() || e is OperationCanceledException)
                {
                    action.ErrorType = CaptureSiteWalkError.Connection;
                    action.DisableProcessingMessage = "Video not transferred.".T();
                    ViewModel.SetErrorOccurred(actionItem);
                }

                if (e.IsDiskFullException())
                {
                    action.ErrorType = CaptureSiteWalkError.Storage;
                    action.DisableProcessingMessage = "Device storage full, please clear some space.".T();
                    ViewModel.SetErrorOccurred(actionItem);
                }

                // A disposed-object failure ends here without crash reporting, after any error
                // state set above.
                if (e is ObjectDisposedException)
                {
                    return;
                }

                if (!e.IsInternetConnectivityError())
                {
                    CrashReporting.ReportError(e);
                }
            }
        }

        private void ViewModel_CloseTransferPage(object sender, EventArgs e)
        {
            CloseTransferPage?.Invoke(this, e);
        }

        private void ViewModel_TransferDone(object sender, EventArgs e)
        {
            TransferDone?.Invoke(this, e);
        }

        /// <summary>
        /// Retry path: resets the UI, then reruns the whole pass, which replaces the cancellation
        /// source.
        /// </summary>
        private async void ViewModel_TryConnect(object sender, EventArgs e)
        {
            ViewModel.InitializeUI();
            await ProcessActions();
        }

        /// <summary>
        /// Undoes the constructor: restores autolock and detaches all four view-model handlers so
        /// the view model no longer calls into this page.
        /// </summary>
        protected override void DisposePage()
        {
            AppUtils.DisableDeviceAutolock(false);
            ViewModel.FileProcessingProgressUpdated -= ViewModel_FileProcessingProgressUpdated;
            ViewModel.CloseTransferPage -= ViewModel_CloseTransferPage;
            ViewModel.TransferDone -= ViewModel_TransferDone;
            ViewModel.TryConnect -= ViewModel_TryConnect;
            base.DisposePage();
        }

        private async void CloseButton_OnClicked(object sender, EventArgs e)
        {
            if (!ViewModel.FinishedDownloadingAllFiles)
            {
                // The action sheet returns the chosen button's text, so the answer is compared
                // against the same translated string.
                var answer = await this.DisplayActionSheetFixed("Do you want to transfer later?".T(), "Cancel".T(), "Transfer later".T());
                if (answer == "Transfer later".T())
                {
                    // Downloads that observe the token and throw OperationCanceledException end up
                    // flagged as connection errors. The page then reports done rather than close.
                    _downloadCancellationTokenSource?.Cancel();
                    ViewModel_TransferDone(this, null);
                }
            }
            else
            {
                ViewModel_CloseTransferPage(this, null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            CloseButton_OnClicked(this, null);
            // The close handler is async and is not awaited; returning true keeps the page open so
            // the close handler decides whether to leave once the user answers the prompt.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page appears, so if any item still needs fixing, the failed
            // actions are reloaded.
            var errorOccurred = ViewModel.ActionItems.Any(actionItem => actionItem.HasErrorThatNeedsFixing);
            if (errorOccurred)
            {
                ViewModel.ReloadFailedActions();
            }
        }

        private async void SiteWalkActionListItemView_OnSiteWalkActionTapped(object sender, SiteWalkActionItem e)
        {
            // Opens the tapped item's capture page modally, inside its own navigation page.
            var page = new CaptureSiteWalkPage(e.Action, false);
            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }
    }
}
