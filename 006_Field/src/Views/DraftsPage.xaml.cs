/*
 * Runs a screen listing drafts: it creates and binds its view model, starts a background refresh,
 * passes search text to the view model, opens a compose page for a chosen draft, shows an offline
 * download popup and deletes drafts from an action sheet. Choosing a draft checks the outbox
 * first, so a draft that is already queued for upload is opened from its queued data instead.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Field.ViewModels;
using Field.Caching.Synchronization;
using Field.Service;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Views;
using L = Common.Utilities.L;
using Common.Views.Popups;
using Common.Extensions;
using Common.Utilities;
using Field.Utilities;

namespace Field.Views
{
    public partial class DraftsPage : ExtendedContentPage
    {
        public DraftsViewModel ViewModel;

        public DraftsPage()
        {
            ViewModel = new DraftsViewModel();
            this.SetViewModel(ViewModel);

            // The refresh runs on a worker thread; only a faulted task goes to crash reporting.
            Task.Run(() => ViewModel.Update(true)).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);

            InitializeComponent();

        }

        private void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            ViewModel.PerformSearch(args.NewTextValue);
        }

        private void SearchButtonPressed(object sender, EventArgs e)
        {
            (sender as SearchBar)?.Unfocus();
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(DraftView.SelectedItem is DraftsViewModel.CompactItem compactItem))
                return;

            // Looks up any outbox action for this draft's Guid; altAction is filled even when that
            // action is not currently processing.
            var altProcessing = Outbox<TaskAction>.Instance.IsDraftActionProcessing(compactItem.Draft.DraftGuid, out var altAction);
            var (editable, altTitle, altMessage) = TaskUtilities.CanEdit(compactItem.Draft.TypeID);

            Page page = null;

            // Edit permission is checked before outbox state, and clearing the selection lets the
            // same row be tapped again.
            if (!editable)
            {
                await DisplayAlert(altTitle, altMessage, L.T(L.Action.OK));
                DraftView.SelectedItem = null;
                return;
            }

            //draft is uploaded
            if(altAction != null)
            {
                // While the queued action is processing, page stays null and nothing opens; a
                // waiting action is edited from its queued data and passed on as the associated
                // action.
                if(!altProcessing)
                {
                    //draft is waiting
                    page = new ComposeTaskPage(((SyncAction<APP_PostTask>)altAction).Data, associatedAction: altAction);
                }
            }
            else
            {
                // No queued action exists, so the stored draft itself is edited.
                page = new ComposeTaskPage(compactItem.Draft);
            }

            if(page != null)
                await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }


        private async void Download_OnClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Registration", "Download", "DraftsPage");
            var popup = new ActivityPopupPage(ViewModel.GetOfflineDownloadViewModel(), true);
            // Unsubscribed again in OfflineDownloadClosed, so each popup holds the handler only
            // once.
            popup.Closed += OfflineDownloadClosed;
            await Navigation.PushPopupAsyncFixed(popup);
        }

        private void OfflineDownloadClosed(object sender, Common.ViewModels.ActivityPopupViewModelBase.ClosedEvent args)
        {
            // Unsubscribing and popping every popup run on the main thread, since both touch the
            // UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                (sender as ActivityPopupPage).Closed -= OfflineDownloadClosed;
                Navigation.PopAllPopupAsyncFixed();
            });
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            _justCreated = false;
            // Clearing the selection lets a draft that was just opened be chosen again after
            // returning here.
            DraftView.SelectedItem = null;
        }

        protected override void DisposePage()
        {
            StatusBar?.Dispose();
        }

        private bool _justCreated = true;

        private async void TaskViewCell_OnMoreButtonClicked(object sender, object selectedItem)
        {
            var item = (DraftsViewModel.CompactItem)selectedItem;
            var deleteDraft = new ActionSheetItem(L.T(L.Action.DeleteDraft), "Trash.png");
            var aResult = await Common.Controls.ActionSheet.Show(new System.Collections.Generic.List<ActionSheetItem> { deleteDraft }, item.Title);
            // The cast to object makes this a reference comparison with the one item offered, so
            // any other result, including a dismissed sheet, does nothing.
            if ((object)aResult == deleteDraft)
            {
                // A loading popup covers the delete and is removed once DeleteItem completes.
                await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T(L.Action.DeletingDraft)));
                await ViewModel.DeleteItem(item);
                await Navigation.PopPopupAsyncFixed();
            }
        }
    }
}
