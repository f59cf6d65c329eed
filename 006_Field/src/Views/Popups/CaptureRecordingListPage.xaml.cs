/*
 * A popup lists a 360 camera's recordings and lets the user check rows by tapping, check or
 * uncheck all of them at once, delete the checked ones, and retry loading. The constructor creates
 * the view model from the camera and sets it as the binding context before InitializeComponent,
 * then subscribes to list and view-model events. Each action that changes checked items ends in
 * UpdateSelectAllButton, which keeps the select-all title and the delete button in step.
 * DisposePage removes those subscriptions and releases the thumbnails cached under the shared tag.
 */
using System;
using System.Linq;
using Common.Controls;
using Common.ViewModels;
using Common.Utilities;
using Xamarin.Forms;
using Common.Models;
using Common.Views;
using Field.ViewModels;
using Xamarin.Forms.Xaml;
using Common.DependencyServices;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Field.Controls.Cells;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureRecordingListPage : ExtendedPopupPage
    {
        /// <summary>
        /// Images cached under this tag are released together in DisposePage.
        /// </summary>
        public static readonly string DisposeThumbnailTag = "dispose_thumbnail_tag";

        CaptureRecordingListViewModel ViewModel = null;
        /// <summary>
        /// Kept so Retry can reset the view model to the camera given at construction.
        /// </summary>
        Camera360 SelectedCamera360;

        public CaptureRecordingListPage(Camera360 selectedCamera360)
        {
            SelectedCamera360 = selectedCamera360;

            ViewModel = new CaptureRecordingListViewModel(selectedCamera360);
            BindingContext = ViewModel;

            InitializeComponent();

            ViewModel.ExceptionOccurred += ViewModel_ExceptionOccurred;
            ViewModel.DeleteVideoException += ViewModel_DeleteVideoException;
            ItemsListView.ItemSelected += OnItemSelected;
            ItemsListView.ItemTemplate = new DataTemplate(() => new CaptureRecordingListItemCell());

            SetupUI();
        }

        void SetupUI()
        {
            SelectAllButton.TitleFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            SelectAllButton.ButtonCommand = new ClickCommand(SelectAllClicked);
            UpdateSelectAllButton();

            DeleteButton.Title = L.T("Delete");
            DeleteButton.TitleFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            DeleteButton.ButtonCommand = new ClickCommand(async () => await DeleteClicked());
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var ItemTapped = e.SelectedItem as CaptureRecordingListItem;

            if (ItemTapped != null)
            {
                ItemTapped.Checked = !ItemTapped.Checked;
            }

            // Clearing the selection lets a second tap on the same row raise ItemSelected again.
            // Setting it to null raises the event once more with a null item, which the check
            // above ignores.
            ItemsListView.SelectedItem = null;
            UpdateSelectAllButton();
        }

        void UpdateSelectAllButton()
        {
            // For example, with two items that are both checked the title is "Deselect all". An
            // empty or null list gives "Select all", because a null Count compared with 0 is
            // false.
            SelectAllButton.Title = (ViewModel.UngroupedItems?.Count > 0
                && ViewModel.UngroupedItems?.All(item => item.Checked) == true) ? L.T("Deselect all") : L.T("Select all");

            ViewModel.UpdateDeleteButton();
        }

        void SelectAllClicked()
        {
            ViewModel.ToggleSelectedItems();
            UpdateSelectAllButton();
        }

        async Task DeleteClicked()
        {
            await ViewModel.DeleteSelectedItems();

            UpdateSelectAllButton();
        }

        async void Retry_OnButtonClicked(object sender, System.EventArgs e)
        {
            // Resets the camera before reloading, so a retry always targets the camera this page
            // was opened with.
            ViewModel.SelectedCamera360 = SelectedCamera360;
            await ViewModel.LoadCamera360Videos();
        }

        void ViewModel_ExceptionOccurred(object sender, Exception e)
        {
            // The handler shows UI, so it runs on the main thread whichever thread raised the
            // event.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                AddOscPhotoPage.UnableToConnectHandler(this, e);
            });
        }

        void ViewModel_DeleteVideoException(object sender, EventArgs e)
        {
            AppUtils.DisplayAlert(L.T("An error occurred"), L.T("The selected files could not be deleted"));
        }

        protected override void DisposePage()
        {
            ViewModel.ExceptionOccurred -= ViewModel_ExceptionOccurred;
            ViewModel.DeleteVideoException -= ViewModel_DeleteVideoException;
            ItemsListView.ItemSelected -= OnItemSelected;

            // Runs after the handlers are detached, so no callback from this page can use the
            // released thumbnails.
            CachedImage.DisposeImagesWithTag(DisposeThumbnailTag);
            base.DisposePage();
        }
    }
}
