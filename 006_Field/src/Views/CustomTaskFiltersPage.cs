/*
 * Shows the user's saved task filters and opens a task list for the filter the user picks. The
 * constructor does the first load of the view model from the cache, with sparse off. Each later
 * appearance reloads without the cache and with sparse on. The justCreated flag skips the first
 * OnAppearing, since the constructor has just loaded the data.
 */
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Controls;
using Field.Controls.Cells;
using Field.Utilities;
using Field.ViewModels;
using Field.Service;
using NLog;
using System;
using Xamarin.Forms;

namespace Field.Views
{
    class CustomTaskFiltersPage : SelectItemPage
    {
        CustomTaskFiltersViewModel ViewModel => base.ViewModel as CustomTaskFiltersViewModel;

        private Boolean justCreated = true;

        public CustomTaskFiltersPage() : base(L.T("Saved filters"), new CustomTaskFiltersViewModel())
        {
            BindingContext = ViewModel;
            TopStatusBarEnabled = true;

            ViewModel.Update(loadFromCache: true, sparse: false);
        }

        protected override void OnItemSelected(ListItem selectedItem)
        {
            // A null selection, or an item whose data is not a saved filter, does nothing.
            if (selectedItem?.Data is APP_CustomTaskFilter filter)
            {
                Navigation.PushAsyncFixed(new TaskListPage(filter));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This is true only for the first appearance after construction, so that appearance
            // does not reload data the constructor already fetched.
            if (!justCreated)
            {
                ViewModel?.Update(false, true);
            }

            justCreated = false;
        }
    }
}
