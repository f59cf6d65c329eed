/*
 * Lists activities and opens a detail page for the chosen one, refreshing the list when that page
 * reports a change. Each opened ActivityPage gets two handlers, which its Popped handler removes
 * once the page closes.
 */
using System;
using Common.Controls;
using Common.Extensions;
using Common.ViewModels;
using Common.Views;
using BimServer.Shared.Types;
using Common.Controls.Base;
using Field.Views;
using Field.Controls;
using Field.ViewModels;
using Xamarin.Forms;



namespace Field.Views
{
    public class ActivityListPage : SelectItemPage
    {
        /// <summary>
        /// Yields null if the base view model is not an ActivityListViewModel, which the change
        /// handler checks before updating.
        /// </summary>
        ActivityListViewModel ViewModel => base.ViewModel as ActivityListViewModel;

        public ActivityListPage () : base(new ActivityListViewModel(), null)
        {
            TopStatusBarEnabled = true;
        }

        protected override void OnItemSelected(ListItem selectedItem)
        {
            var id = selectedItem?.Data;
            // Items whose data is null or not an int are ignored, so no page opens.
            if (id is int) 
            {
                int newActId = (int)id;
                var actPage = new ActivityPage(newActId, selectedItem.Name, false);
                actPage.ActivityChanged += ActivityPage_ActivityChanged;
                actPage.Popped += ActivityPage_Popped;
                Navigation.PushAsyncFixed(actPage, true);
            }
        }

        private void ActivityPage_Popped(object sender, EventArgs e)
        {
            var page = (ActivityPage)sender;
            // Unsubscribing stops the closed page's events from keeping a reference to this list.
            page.ActivityChanged -= ActivityPage_ActivityChanged;
            page.Popped -= ActivityPage_Popped;
        }

        private async void ActivityPage_ActivityChanged(object sender, System.EventArgs e)
        {
            if (ViewModel != null)
            {
                await ViewModel.Update();
            }
        }
    }
}
