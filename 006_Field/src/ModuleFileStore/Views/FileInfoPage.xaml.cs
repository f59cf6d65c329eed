/*
 * Shows a file's details from a FileInfoViewModel as a two-column grid of name/value rows, and
 * offers open-URL, offline-toggle and export actions. Both constructors build the view model and
 * go through Init. Init binds the page, builds the grid and subscribes to InfoChanged, so the grid
 * is rebuilt on the main thread whenever the view model reports new information. Export shares the
 * cached local copy at once if the cache holds the file's URL. Otherwise it shows a download popup
 * and opens the share sheet only after the popup succeeds and a second cache check passes.
 */
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.ModuleFileStore.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileInfoPage : ExtendedContentPage
    {
        /// <summary>
        /// Tag handed to CachedImage.DisposeImagesWithTag in DisposePage; images carrying this tag
        /// are the ones released when the page is disposed.
        /// </summary>
        public static readonly string DisposeInfoImageTag = "dispose_info_image_tag";

        private FileInfoViewModel ViewModel;

        /// <summary>
        /// modal defaults to true, which adds an OK toolbar item that pops the page off the modal
        /// stack.
        /// </summary>
        public FileInfoPage(APP_FileStoreFile file, bool modal = true)
        {
            var viewModel = new FileInfoViewModel(file);
            Init(viewModel, modal);
        }

        /// <summary>
        /// Pages opened by file ID always get the OK close button, because Init is called with
        /// modal set to true.
        /// </summary>
        public FileInfoPage(int fileID, bool usesDeprecatedUploadID = false)
        {
            var viewModel = new FileInfoViewModel(fileID, usesDeprecatedUploadID);
            Init(viewModel, true);
        }

        /// <summary>
        /// BindingContext is set before InitializeComponent so XAML bindings resolve against the
        /// view model. InitializeComponent must run before SetPropertyItems and the ThumbnailImage
        /// setup, since both use named XAML elements.
        /// </summary>
        private void Init(FileInfoViewModel viewModel, bool modal)
        {
            ViewModel = viewModel;
            BindingContext = ViewModel;

            InitializeComponent();
            ViewModel.InfoChanged += ViewModel_InfoChanged;

            SetPropertyItems();

            if (modal)
            {
                AddCloseButton();
            }

            // The rounded border is sized by the UI scale; for example, a scale of 2 gives a
            // corner radius of 4 and a border width of 1.
            if (!ViewModel.ShowFileTypeName)
            {
                var scale = DependencyServiceFactory.AppUtils.GetUIScale();
                ThumbnailImage.Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation>() { new FFImageLoading.Transformations.RoundedTransformation(2 * scale, 0, 0, 0.5 * scale, "#AAAAAA") };
            }
        }

        private void AddCloseButton()
        {
            var item = new ToolbarItem { Text = L.T("OK"), Priority = 1, Order = ToolbarItemOrder.Primary, Command = new ClickCommand(Ok_Clicked) };
            ToolbarItems.Add(item);
        }

        private void ViewModel_InfoChanged(object sender, EventArgs e)
        {
            // InfoChanged may be raised off the UI thread, so the grid rebuild is marshalled to
            // the main thread.
            Device.BeginInvokeOnMainThread(SetPropertyItems);
        }

        private void SetPropertyItems()
        {
            var properties = ViewModel.GetProperties();
            // A null or empty list returns early and leaves the previously built rows on screen
            // instead of blanking the grid.
            if (properties == null || !properties.Any())
            {
                return;
            }

            // The grid is rebuilt from scratch each time, so children, rows and columns are
            // cleared first; otherwise repeated InfoChanged events would stack duplicate rows.
            PropertiesGrid.Children.Clear();
            PropertiesGrid.RowDefinitions.Clear();
            PropertiesGrid.ColumnDefinitions.Clear();
            // Star weights of 0.4 and 0.6 give property names 40% of the width and values 60%.
            PropertiesGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.4, GridUnitType.Star)
            });
            PropertiesGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.6, GridUnitType.Star)
            });

            // Row i holds property i: its right-aligned gray name in column 0 and its value in
            // column 1.
            for (int i = 0; i < properties.Count; i++)
            {
                PropertiesGrid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });

                var property = properties[i];
                var labelView = new Label
                {
                    Text = property.Name,
                    TextColor = CalbedexColors.Gray,
                    HorizontalTextAlignment = TextAlignment.End,
                };

                var valueLabelView = new Label
                {
                    Text = property.Value,
                    TextColor = CalbedexColors.Black,
                };
                View valueView;

                // With an icon, the icon and value text sit side by side, and SetRotate receives
                // IsBusy so the icon follows the property's busy state.
                if (property.ValueIcon != null)
                {
                    var imageView = new Image
                    {
                        Source = property.ValueIcon,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    imageView.SetRotate(property.IsBusy);

                    var stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            imageView,
                            valueLabelView
                        }
                    };
                    valueView = stackLayout;
                }
                else
                {
                    valueView = valueLabelView;
                }

                PropertiesGrid.AddChild(labelView, i, 0, 1, 1);
                PropertiesGrid.AddChild(valueView, i, 1, 1, 1);
            }
        }

        private void Ok_Clicked()
        {
            Navigation.PopModalAsyncFixed(true);
        }

        private void OpenUrl_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("File", "Open url", "FileInfoPage");

            UrlUtilities.OpenUrl(ViewModel.File.GetURL());
        }

        private async void Offline_Clicked(object sender, EventArgs e)
        {
            await ViewModel.ChangeAvailableForOfflineStatus();
        }

        private void Export_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("File", "Export clicked", "FileInfoPage");

            // A cache hit skips the download popup and shares the local file directly.
            if (DataCache.Instance.Contains(ViewModel.File.GetURL()))
            {
                OpenShareSheet(ViewModel.File);
                return;
            }

            FileInfoDownloadViewModel viewModel = new FileInfoDownloadViewModel(ViewModel.File);
            var downloadPage = new ActivityPopupPage(viewModel, true);
            // Each handler unsubscribes both events, so whichever fires first detaches the page
            // from the popup and the other handler cannot run afterwards.
            downloadPage.Closed += DownloadPage_Closed;
            downloadPage.Succeeded += DownloadPage_Succeeded;
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushPopupAsyncFixed(downloadPage, true);
            });
        }

        protected override void DisposePage()
        {
            CachedImage.DisposeImagesWithTag(DisposeInfoImageTag);
        }

        private void DownloadPage_Succeeded(object sender, EventArgs e)
        {
            ((ActivityPopupPage)sender).Closed -= DownloadPage_Closed;
            ((ActivityPopupPage)sender).Succeeded -= DownloadPage_Succeeded;
            // Popups are closed first; the cache is then checked again, and a missing file is
            // reported and shown as an error instead of opening an empty share.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAllPopupAsyncFixed(true);
                if (!DataCache.Instance.Contains(ViewModel.File.GetURL()))
                {
                    CrashReporting.ReportError(new Exception("DownloadPage_Succeeded: file does not exists"), ViewModel.File.DownloadURL3);
                    await DisplayAlert(L.T("Error"), L.T("An error occurred while preparing the file."), L.T("OK"));
                }
                else
                {
                    OpenShareSheet(ViewModel.File);
                }
            });
        }

        private void DownloadPage_Closed(object sender, ActivityPopupViewModelBase.ClosedEvent args)
        {
            ((ActivityPopupPage)sender).Closed -= DownloadPage_Closed;
            ((ActivityPopupPage)sender).Succeeded -= DownloadPage_Succeeded;

            Device.BeginInvokeOnMainThread(() =>
            {
                // A closed download just dismisses the popup without sharing.
                Navigation.PopAllPopupAsyncFixed(true);
            });
        }

        private void OpenShareSheet(APP_FileStoreFile file)
        {
            // The local path is looked up by URL, so callers only reach this after
            // DataCache.Instance.Contains has confirmed that URL.
            var filePath = DataCache.Instance.GetLocalFilePath(file.GetURL());
            AppUtils.OpenShareSheet(file.Filename, filePath, false);
        }
    }
}
