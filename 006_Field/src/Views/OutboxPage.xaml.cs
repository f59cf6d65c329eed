/*
 * Shows the outbox list page and sends item taps and "more" button clicks to the view model,
 * unless the item is still processing, in which case an alert is shown instead. Tapping an item
 * asks the view model for a page to open modally; when it returns no page, its alert title and
 * message are shown. The device autolock is disabled while the page is visible and re-enabled when
 * it disappears. Each appearance refreshes the view model except the first one after construction.
 * When opened as a modal, one toolbar button closes the page.
 */
using System;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    public partial class OutboxPage : ExtendedContentPage
    {
        OutboxViewModel ViewModel;
        /// <summary>
        /// Skips the refresh on the first OnAppearing, because the constructor has only just built
        /// the view model; OnAppearing clears it after the first call.
        /// </summary>
        private bool justCreated = true;
        private readonly bool IsOutboxModal;
        
        public OutboxPage(bool isOutboxModal= false)
        {
            IsOutboxModal = isOutboxModal;
            ViewModel = new OutboxViewModel();
            this.SetViewModel(ViewModel);
            
            InitializeComponent();

            SetupToolbarItems();
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var itemSelected = (sender as ListView)?.SelectedItem as OutboxViewModel.OutboxItem;

            if (itemSelected == null)
                return;

            // A busy item gets an alert and its selection is cleared, so the same row can raise
            // the selection event again later.
            if(IsOutBoxItemProcessing(itemSelected))
            {
                if (OutboxView != null)
                    OutboxView.SelectedItem = null;
                return;
            }

            // When page is null, the returned title and message feed the alert in the else branch.
            var (page, alertTitle, alertMessage) = this.ViewModel.GetPage(itemSelected);

            if (page != null)
            {
                this.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
                return;
            }
            else
            {
                if (OutboxView != null)
                    OutboxView.SelectedItem = null;
                this.DisplayAlert(alertTitle, alertMessage, L.T("OK"));
            }
        }

        void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            ViewModel.PerformSearch(args.NewTextValue);
        }

        void SearchButtonPressed(object sender, EventArgs e)
        {
            (sender as SearchBar)?.Unfocus();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppUtils.DisableDeviceAutolock(true);

            // Clears the selection left over from a tap, so that row can be selected again after a
            // pushed modal page closes.
            if (OutboxView != null)
                OutboxView.SelectedItem = null;

            if (!justCreated)
            {
                ViewModel?.Update();
            }
            justCreated = false;
            FieldPushNotifications.ClearScheduledOrDeliveredOutboxNotification();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            AppUtils.DisableDeviceAutolock(false);
        }

        protected override void DisposePage()
        {
            StatusBar?.Dispose();
        }

        private void SetupToolbarItems()
        {
            // Only the modal variant gets the OK button, which pops the modal page.
            if (IsOutboxModal)
            {
                this.SetToolbarItems(new System.Collections.Generic.List<ExtendedToolbarItem>()
                {
                    new ExtendedToolbarItem
                    {
                        Text = L.T("OK"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new ClickCommand(() =>
                            {
                                Navigation.PopModalAsyncFixed();
                            })
                    }
                });
            }
        }

        private void OutboxViewCell_OnMoreButtonClicked(object sender, object selectedItem)
        {
            // The direct cast lets a null item through, and the null check below then skips it;
            // any other type throws.
            OutboxViewModel.OutboxItem outboxItem = (OutboxViewModel.OutboxItem)selectedItem;

            if (outboxItem != null && !IsOutBoxItemProcessing(outboxItem))
            {
                ViewModel.PerformOutboxAction(outboxItem);
            }
        }

        /// <summary>
        /// Returns true after showing the item's ProcessingMessage, and both callers then stop
        /// without acting on the item.
        /// </summary>
        bool IsOutBoxItemProcessing(OutboxViewModel.OutboxItem item)
        {
            if (item.IsProcessing)
            {
                this.DisplayAlert(L.T("Sending..."), item.ProcessingMessage, L.T("OK"));
                return true;
            }
            return false;
        }
    }
}
