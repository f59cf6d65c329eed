/*
 * Shows a searchable list of sold-unit files backed by SoldUnitFilesViewModel, and opens a viewer
 * page from FileStoreUtilities.GetFilePage when an entry is picked. Gallery and drawing pages get
 * handlers attached before being pushed, and those handlers detach themselves when the page closes
 * or pops. A drawing update refreshes the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Field.Views;
using System.Linq;

namespace Field.ModuleFileStore.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoldUnitFilesPage
    {
        private readonly SoldUnitFilesViewModel ViewModel;

        public SoldUnitFilesPage()
        {
            // The view model becomes BindingContext before InitializeComponent, so bindings built
            // from XAML already have their source.
            ViewModel = new SoldUnitFilesViewModel();
            BindingContext = ViewModel;
            InitializeComponent();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection in OnAppearing raises this event again with no item, and this
            // check ignores that case.
            if (SoldUnitFileList.SelectedItem == null)
                return;

            var page = FileStoreUtilities.GetFilePage((SoldUnitFileList.SelectedItem as FileStoreListItem)?.Data as APP_FileStoreFile, false, null);

            if (page is GalleryPage g) g.Closed += GalleryPage_Closed;

            if (page is DrawingPage dp)
            {
                dp.Popped += DrawingPage_Popped;
                dp.DrawingUpdated += DrawingPage_DrawingUpdated;
            }

            await Navigation.PushAsyncFixed(page);
        }

        private void DrawingPage_Popped(object sender, System.EventArgs e)
        {
            // Both handlers attached in OnItemSelected are removed together, so each push
            // subscribes only once.
            if (!(sender is DrawingPage dp)) return;
            dp.Popped -= DrawingPage_Popped;
            dp.DrawingUpdated -= DrawingPage_DrawingUpdated;
        }

        private void DrawingPage_DrawingUpdated(object sender, System.EventArgs e)
        {
            ViewModel.Update();
        }

        private void GalleryPage_Closed(object sender, System.EventArgs e)
        {
            ((GalleryPage)sender).Closed -= GalleryPage_Closed;
            // Closing the gallery also pops the top page from the navigation stack.
            Navigation.PopAsyncFixed(true);
        }

        void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            // Each text change re-runs the search with the full current text.
            ViewModel.PerformSearch(args.NewTextValue);
        }

        void SearchButtonPressed(object sender, System.EventArgs e)
        {
            (sender as SearchBar)?.Unfocus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            //Reset the list selection, because the back button on the android device when the search
            //bar in being used can trigger the list to become unselected. This then prevents the user
            //from reselecting an item afterwards.
            SoldUnitFileList.SelectedItem = null;
        }
    }
}
