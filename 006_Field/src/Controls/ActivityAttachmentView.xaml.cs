/*
 * Shows one activity file as a tappable thumbnail tile: an image previews its own thumbnail or its
 * full URL, and any other file shows a document thumbnail with a file-type icon and its name.
 * SetUpUI fills the child views, and it runs whenever ActivityFile is set to a non-null value
 * (through OnPropertyChanged) and once more from the two-argument constructor. A tap opens a PDF
 * in a modal viewer, an image or GIF in a one-item modal gallery, and anything else through
 * OpenUrl. A long press offers a Delete action sheet only when CanDelete is true, and raises
 * Deleted if that entry is picked.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Field.Service;
using Field.Utilities;
using MR.Gestures;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Common.Controls.ActionSheet;

namespace Field.Controls
{
    using VisualElement = Xamarin.Forms.VisualElement;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityAttachmentView : MR.Gestures.Grid
    {
        public static readonly BindableProperty ActivityFileProperty = BindableProperty.Create(nameof(ActivityFile), typeof(APP_ActivityFile), typeof(ActivityAttachmentView), null, BindingMode.TwoWay);
        public APP_ActivityFile ActivityFile
        {
            get => (APP_ActivityFile)GetValue(ActivityFileProperty);
            set { SetValue(ActivityFileProperty, value); }
        }

        public static readonly BindableProperty CanDeleteProperty = BindableProperty.Create(nameof(CanDelete), typeof(bool), typeof(ActivityAttachmentView), null, BindingMode.TwoWay);
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            private set { SetValue(CanDeleteProperty, value); }
        }

        /// <summary>
        /// Raised only after the user picks Delete in the long-press action sheet; removing the
        /// file is left to the subscriber.
        /// </summary>
        public event EventHandler Deleted;

        /// <summary>
        /// Set on the first SetUpUI run so the click and long-press handlers are attached once,
        /// even though SetUpUI runs again on every ActivityFile change.
        /// </summary>
        bool gestureAdded;

        public ActivityAttachmentView()
        {
            InitializeComponent();
            // Without a file the tile defaults to 100 by 100.
            HeightRequest = WidthRequest = 100;
        }

        public ActivityAttachmentView(APP_ActivityFile file, double heightRequest)
        {
            InitializeComponent();
            // Setting the property already runs SetUpUI through OnPropertyChanged when file is
            // non-null, so the call below is a second run, and gestureAdded keeps it from
            // attaching handlers twice.
            ActivityFile = file;
            SetUpUI();
            Margin = new Thickness(0, 0, 0, 10);
            HeightRequest = heightRequest;
        }

        void SetUpUI()
        {
            var type = ActivityFile.URL.GetFileType();
            if (type.GetFileClass() == FileClass.Image)
            {
                //preview thumbnail
                thumbnail.SourceUrl = !string.IsNullOrWhiteSpace(ActivityFile.ThumbnailURL) ? ActivityFile.ThumbnailURL : ActivityFile.URL;
            }
            else
            {
                //Image/filename download label
                thumbnail.SourceUrl = string.IsNullOrWhiteSpace(ActivityFile.ThumbnailURL) ? "DocumentThumbnail.png" : ActivityFile.ThumbnailURL;

                if (!string.IsNullOrWhiteSpace(ActivityFile.FileName))
                {
                    label.Text = ActivityFile.FileName;
                    // The negating converter hides the file name while the thumbnail's
                    // ImageLoading is true and shows it once loading ends.
                    label.SetBinding(IsVisibleProperty, "ImageLoading", converter: new Common.Converters.NegateBooleanConverter());
                    label.BindingContext = thumbnail;
                }

                //fileTypeicon
                fileTypeIcon.Source = type.GetFileIcon();
                fileTypeIcon.SetBinding(IsVisibleProperty, "ImageLoading", converter: new Common.Converters.NegateBooleanConverter());
                fileTypeIcon.BindingContext = thumbnail;
                fileTypeIcon.IsVisible = true;
            }
            // Decodes the thumbnail at a height of 100 and to the view's size rather than at the
            // source image's full size.
            thumbnail.DownsampleHeight = 100;
            thumbnail.DownsampleToViewSize = true;

            // The spinner runs exactly while the thumbnail reports ImageLoading, the inverse of
            // the label and icon bindings.
            indicator.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "ImageLoading");
            indicator.BindingContext = thumbnail;

            // The gesture is added only on the first call, so repeated ActivityFile changes do not
            // add more handlers.
            if (!gestureAdded)
            {
                gestureAdded = true;
                this.AddClickGesture(Grid_Clicked, Grid_LongPressed);
            }
        }

        async void Grid_Clicked(VisualElement a)
        {
            var type = ActivityFile.URL.GetFileType();
            var url = ActivityFile.URL.GetURL();
            // The modal is pushed on the navigation of whatever page is current, not on a page
            // that owns this view.
            var n = Common.Utilities.CalbedexUtil.GetCurrentPage().Navigation;
            if (type == FileType.Pdf)
            {
                await n.PushModalAsyncFixed(new ExtendedNavigationPage(PDFViewerPage.GetPage(url, ActivityFile.FileName, true)));
            }
            else if (type == FileType.Image || type == FileType.Gif)
            {
                // The gallery holds only this one file, opened at its own URL.
                var galleryPage = new GalleryPage(url, new List<GalleryItem>() { new GalleryItem(url, ActivityFile.FileName) });
                // Unsubscribed again in GalleryPage_CloseHandler, which also pops the modal.
                galleryPage.Closed += GalleryPage_CloseHandler;
                await n.PushModalAsyncFixed(new ExtendedNavigationPage(galleryPage));
            }
            else
            {
                url.OpenUrl();
            }
        }

        async void Grid_LongPressed(VisualElement a)
        {
            // Long press is ignored entirely unless CanDelete is true.
            if (!CanDelete)
                return;
            AppUtils.PerformHapticFeedback(HapticFeedbackLevel.Selection);
            var deleteFile = new ActionSheetItem(L.T("Delete"), "Trash.png", false);
            var result = await Show(new List<ActionSheetItem> { deleteFile });
            // Compared by reference to the item built above, so only picking that Delete entry
            // raises Deleted.
            if (result == deleteFile)
                Deleted?.Invoke(this, EventArgs.Empty);
        }

        void GalleryPage_CloseHandler(object sender, EventArgs e)
        {
            GalleryPage galleryPage = (GalleryPage)sender;
            // Detaching the handler lets the closed gallery page drop its reference to this view.
            galleryPage.Closed -= GalleryPage_CloseHandler;
            // Pops the gallery's modal without awaiting it.
            galleryPage.Navigation.PopModalAsyncFixed(true);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Rebuilds the UI on each non-null ActivityFile assignment; a null value leaves the
            // previous content in place.
            if (propertyName == nameof(ActivityFile) && ActivityFile != null)
                SetUpUI();
        }
    }
}
