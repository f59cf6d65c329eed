/*
 * Shows and edits a set of captured photos or 360 images tied to a location selection, with a
 * CaptureGalleryViewModel holding the data. Each constructor builds the view model from a
 * different source and hands it to SetupUI, which binds it, subscribes to its PhotoAlbumChanged,
 * Item360Changed and Saved events and then calls Initialize. The event handlers create the right
 * viewer inside ViewerContainer on first use: an ImageCollectionView for photos or a SphericalView
 * for 360 images. Menu actions, drawing pages and gallery pages write their results back into the
 * view model. Leaving goes through CancelHandler or the Saved event, and both end in Close360View,
 * which pops this page off the modal stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    public partial class CaptureGalleryPage : ExtendedContentPage, IComposePage
    {
        /// <summary>
        /// Set once in SetupUI and also used as the BindingContext, so XAML bindings and code read
        /// the same instance.
        /// </summary>
        private CaptureGalleryViewModel ViewModel { get; set; }
        /// <summary>
        /// Stays null until the first Item360Changed for an Image360 capture, so every use of it
        /// checks for null first.
        /// </summary>
        private SphericalView Image360View { get; set; }
        /// <summary>
        /// Created on the first PhotoAlbumChanged for a Photo capture and disposed in DisposePage.
        /// </summary>
        private ImageCollectionView ImageCollectionView { get; set; }
        /// <summary>
        /// Passed on to SelectRegistrationTypePage and invoked by ViewModel_Saved with the
        /// registration result.
        /// </summary>
        public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }

        public CaptureGalleryPage(APP_CaptureCompactItem captureCompactItem, CaptureTypeEnum captureType)
        {
            var viewModel = new CaptureGalleryViewModel(captureCompactItem, captureType);
            SetupUI(viewModel);
        }

        public CaptureGalleryPage(BimSelection selection, CaptureTypeEnum captureType, List<CapturePhotoFile> photoFiles = null)
        {
            var viewModel = new CaptureGalleryViewModel(selection, captureType, photoFiles);
            SetupUI(viewModel);
        }

        public CaptureGalleryPage(APP_PostCaptureLocationPoint postCaptureLocationPoint, CaptureTypeEnum captureType, List<CapturePhotoFile> capturePhotoFiles = null)
        {
            var viewModel = new CaptureGalleryViewModel(postCaptureLocationPoint, captureType, capturePhotoFiles);
            SetupUI(viewModel);
        }

        public CaptureGalleryPage(CaptureAction captureAction)
        {
            // Photos already stored on the action, converted from its binary items.
            var photoFiles = captureAction.GetBinaryItems<APP_PostCaptureItem>().Select(CaptureUtilities.ToCapturePhotoFile).ToList();
            // Photos still waiting in the action's auxiliary data. The null-conditional chain
            // leaves this null when there is no auxiliary data or no photo list.
            var pendingPhotos = captureAction.AuxiliaryData?.CapturePhotos?
                .Select(x => x.ToCapturePhotoFile())
                .ToList();

            // Pending photos go first, then stored ones. For example, 2 pending and 3 stored give
            // a list of 5 with the pending ones at indices 0 and 1.
            var combinedPhotos = new List<CapturePhotoFile>();
            if (pendingPhotos != null && pendingPhotos.Any())
            {
                combinedPhotos.AddRange(pendingPhotos);
            }

            if (photoFiles != null && photoFiles.Any())
            {
                combinedPhotos.AddRange(photoFiles);
            }
            
            // Unlike the other constructors, this one always passes a list, which is empty when
            // neither source has photos.
            var viewModel = new CaptureGalleryViewModel(captureAction.Data, captureAction.Type, combinedPhotos);
            SetupUI(viewModel);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Does nothing until a 360 viewer exists. Once one does, showing the page asks its
            // renderer to refresh.
            SetSphericalViewVisibility(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // On Android this hides the spherical renderer while the page is not shown.
            SetSphericalViewVisibility(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // The hardware back button goes through the same save-or-discard prompt as the close
            // button. Returning true stops the default pop, so the page leaves only through
            // Close360View.
            CancelHandler();
            return true;
        }

        protected override void DisposePage()
        {
            // Only the image collection viewer is disposed here. The spherical viewer is disposed
            // in Close360View.
            ImageCollectionView?.Dispose();
        }

        private void SetupUI(CaptureGalleryViewModel viewModel)
        {
            ViewModel = viewModel;
            // The binding context is set before InitializeComponent, so XAML bindings resolve
            // against the view model as soon as they are created.
            BindingContext = viewModel;
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            ViewModel.PhotoAlbumChanged += ViewModel_PhotoAlbumChanged;
            ViewModel.Item360Changed += ViewModel_Item360Changed;
            ViewModel.Saved += ViewModel_Saved;
            // Initialize runs after the event subscriptions, so any album or 360 events it raises
            // reach the handlers below.
            ViewModel.Initialize();
            // The title becomes tappable for changing the capture type only when the view model
            // allows it.
            if (ViewModel.CanChangeType)
            {
                TitleLabelStack.AddClickGesture(ToolbarTitleClicked);
            }   
        }
        
        private void ToolbarTitleClicked(Xamarin.Forms.VisualElement sender)
        {
            // ConfirmBeforeSelection takes the value of HasChanges at the moment of the tap. The
            // same sent-callback is handed on so the popup can report a result.
            var popup = new SelectRegistrationTypePage(null, null, ViewModel.CaptureType.ToRegistrationType(), ViewModel.Location,
                RegistrationSentCallback)
            {   ParentPage = this,
                ConfirmBeforeSelection = ViewModel.HasChanges()
            };
            Navigation.PushPopupAsyncFixed(popup);
        }
        
        private void ViewModel_PhotoAlbumChanged(object sender, EventArgs e)
        {
            // InitializeImageViewer
            if (ViewModel.CaptureType == CaptureTypeEnum.Photo && ImageCollectionView == null)
            {
                // The viewer is built once. Later album changes reach it through its bindings to
                // ImageCollectionItems and PhotosFooterText.
                InitializeImageViewer();
            }
        }

        private void ViewModel_Item360Changed(object sender, (byte[] BinaryData, Action OnCorruptedImage) image360Results)
        {
            // Events for photo captures are ignored, so a photo page never creates a spherical
            // view.
            if (ViewModel.CaptureType != CaptureTypeEnum.Image360)
            {
                return;
            }
            
            if (Image360View == null)
            {
                Initialize360Viewer();
            }
            
            var binaryData = image360Results.BinaryData;
            // On iOS versions older than 13, the bytes are recompressed through
            // CompressPhotoByResizing with 5000000 before they are used as the texture. Other
            // platforms pass them through unchanged.
            if (Device.RuntimePlatform == Device.iOS && !DependencyServiceFactory.AppUtils.IsiOS13OrNewer())
            {
                binaryData = DependencyService.Get<IPhotoUtil>().CompressPhotoByResizing(image360Results.BinaryData, 5000000);
            }
            
            // The corrupted-image callback from the event is passed on unchanged alongside the
            // bytes.
            SetSphericalViewImage(binaryData, image360Results.OnCorruptedImage);
        }

        private async void ViewModel_Saved(object sender, EventArgs e)
        {
            // The result carries the CapturePhotos mode, the current location and the capture type
            // mapped to a registration type.
            var registrationSentResult = new RegistrationSentResult
            {
                Mode = RegistrationMode.CapturePhotos,
                Selection = ViewModel.Location,
                Type = ViewModel.CaptureType.ToRegistrationType()
            };
            
            RegistrationSentCallback?.Invoke(registrationSentResult);
            // After the callback, the page closes itself through Close360View.
            Close360View();
        }

        private void SetSphericalViewImage(byte[] imageBytes, Action onCorruptedImageError = null)
        {
            // SetTexture is queued on the UI thread whatever thread raised the event, and it is
            // skipped if no viewer exists by then.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Image360View?.SetTexture(new System.IO.MemoryStream(imageBytes), onCorruptedImageError);
            });
        }

        private void SetSphericalViewVisibility(bool visible)
        {
            if (Image360View == null)
            {
                return;
            }
            
            // Only Android toggles renderer visibility, but on every platform becoming visible
            // triggers a refresh request.
            if (Device.RuntimePlatform == Device.Android)
            {
                Image360View.SetRendererVisibility(visible);
            }
            
            if (visible)
            {
                Image360View.Renderer.RequestRefresh();
            }
        }

        public void OnCloseClicked(object sender, EventArgs e)
        {
            CancelHandler();
        }

        public async void OnMoreClicked(object sender, EventArgs e)
        {
            // A missing location offers "Select location", an existing one "Change location". Both
            // go through L.T below.
            var changeLocationText = ViewModel.Location == null ? "Select location" : "Change location";
            var isCapture360 = ViewModel.CaptureType == CaptureTypeEnum.Image360;

            // The third argument is true for rename, camera and gallery when the user lacks write
            // access, and for delete when the current item cannot be deleted.
            var rename = new ActionSheetItem(L.T("Rename"), CalbedexUtil.OnPlatform("Pencil.png", "Compose.png"), !ViewModel.HasWriteAccess);
            var changeLocation = new ActionSheetItem(L.T(ViewModel.HasWriteAccess ? changeLocationText : "View location"), "LocationPin.png");
            var addFromCamera = new ActionSheetItem(isCapture360 ? L.T("Take 360 photo") : L.T("Take photo"), "Camera.png", !ViewModel.HasWriteAccess);
            var addFromPhotoGallery = new ActionSheetItem(L.T("Add from photo library"), "Photos.png", !ViewModel.HasWriteAccess);
            var deletePhoto = new ActionSheetItem(isCapture360 ? L.T("Delete current 360 photo") : L.T("Delete current photo"), "Trash.png", !ViewModel.CanDeleteCurrentItem);
            var showSupportedDevices = new ActionSheetItem(L.T("Supported cameras"), "Info.png");

            // Every capture type gets these four actions. Delete and Supported cameras are added
            // only for 360 captures, so those branches below can be reached only there.
            var actions = new List<ActionSheetItem> { addFromCamera, addFromPhotoGallery, rename, changeLocation };
            if (isCapture360)
            {
                actions.Add(deletePhoto);
                actions.Add(showSupportedDevices);
            }

            // Items are matched by reference. A result that matches none of them, for example a
            // dismissed sheet, does nothing.
            var selectedAction = await ActionSheet.Show(actions);
            if (selectedAction == rename)
            {
                ShowTextAlert();
            }
            else if (selectedAction == changeLocation)
            {
                ShowLocationPage();
            }
            else if (selectedAction == addFromCamera)
            {
                AddNewItem();
            }
            else if (selectedAction == deletePhoto)
            {
                DeleteCurrentPhoto();
            }
            else if (selectedAction == showSupportedDevices)
            {
                ShowSupportedDevices();
            }
            else if (selectedAction == addFromPhotoGallery)
            {
                AddPhotosFromGallery();
            }
        }

        private async void ShowSupportedDevices()
        {
            // The separator is also used as the prefix, so every camera gets its own bullet line.
            // Cameras A and B give "\n• A\n• B", and Android adds a tab before each bullet.
            var listStart = Device.RuntimePlatform == Device.Android ? "\n\t• " : "\n• ";
            var supportedDevices = listStart + Common.Utilities.CalbedexUtil.Join(listStart, Common.Models.SupportedCamera360.GetSupportedCamerasForPhoto().Select(x => x.DisplayName));
            var message = supportedDevices;
            // DisplayAlert returns true for the "Setup" button, which opens the 360 camera setup
            // popup. "OK" just closes the alert.
            if (await DisplayAlert(L.T("Supported cameras"), message, L.T("Setup"), L.T("OK")))
            {
                var popup = new Setup360CameraPopupPage();
                await Navigation.PushPopupAsyncFixed(popup);
            }
        }

        private void DeleteCurrentPhoto()
        {
            // Returns before tracking analytics when the view model says the current item cannot
            // be deleted.
            if (!ViewModel.CanDeleteCurrentItem)
            {
                return;
            }

            Analytics.TrackEvent("Capture", "Delete current photo", ViewModel.CaptureType.ToAnalyticLabel());
            ViewModel.DeleteCurrentCapture360Item();
        }

        private void ShowTextAlert()
        {
            // The callback ignores a null result and text that equals the current name. The
            // comparison uses the untrimmed text, so entering "A " when the name is "A" marks a
            // change and then stores "A".
            var textAlert = new TextAlert(L.T("Location name"), ViewModel.LocationPointName, 200, tex =>
            {
                if (tex == null || ViewModel.LocationPointName == tex.Text)
                {
                    return;
                }

                Analytics.TrackEvent("Capture", "Rename", ViewModel.CaptureType.ToAnalyticLabel());
                ViewModel.IsChanged = true;
                ViewModel.LocationPointName = tex.Text?.Trim();
            });
            textAlert.Display();
        }

        private async void ShowLocationPage()
        {
            // Write access decides between selecting and viewing, and the mode's enum name becomes
            // the analytics action.
            var mode = ViewModel.HasWriteAccess ? Mode.SelectLocation : Mode.ViewLocation;
            Analytics.TrackEvent("Capture", Enum.GetName(typeof(Mode), mode), ViewModel.CaptureType.ToAnalyticLabel());

            // Starts from a clone of the current location, or from a selection built from the
            // project settings when there is none.
            var page = new DrawingPage(ViewModel.Location?.Clone() ?? BimSelection.From(ProjectCache.Instance.Settings), mode, canChangeLocation: ViewModel.HasWriteAccess);
            page.LocationSelected += DrawingPage_OnLocationSelected;
            // The Popped handler removes both subscriptions once the drawing page leaves the
            // stack.
            page.Popped += DrawingPage_OnPopped;
            await Navigation.PushAsyncFixed(page);
        }

        private void DrawingPage_OnPopped(object sender, EventArgs e)
        {
            var page = (DrawingPage)sender;
            page.LocationSelected -= DrawingPage_OnLocationSelected;
            page.Popped -= DrawingPage_OnPopped;
        }

        private async void DrawingPage_OnLocationSelected(object sender, BimSelection selection)
        {
            // The change flag is set together with the new location. The drawing page is then
            // popped from here rather than by itself.
            ViewModel.LocationChanged = true;
            ViewModel.Location = selection;
            await Navigation.PopAsyncFixed();
        }
        
        private void AddNewItem()
        {
            // Capture types other than Photo and Image360 fall through without doing anything.
            switch (ViewModel.CaptureType)
            {
                case CaptureTypeEnum.Photo:
                    AddCameraPhoto();
                    break;
                case CaptureTypeEnum.Image360:
                    Add360Photo();
                    break;
            }
        }

        private async void AddCameraPhoto()
        {
            // Without camera permission the page shows the denied alert and never opens the photo
            // page.
            var hasCameraPermission = await PermissionUtil.RequestPermission(Permission.Camera);
            if (!hasCameraPermission)
            {
                PermissionUtil.ShowPermissionDeniedAlert(Permission.Camera);
                return;
            }
            
            var photoPage = new AddPhotoPage();
            // The handlers are declared as null variables first, so the local CloseAddPhotoPage
            // can unsubscribe these exact delegates.
            EventHandler<List<PhotoFile>> onFinished = null;
            EventHandler OnCancelled = null;
            OnCancelled = (s, args) =>
            {
                CloseAddPhotoPage();
            };
            onFinished = async (s1, photos) =>
            {
                Analytics.TrackEvent("Capture", "Add photo", ViewModel.CaptureType.ToAnalyticLabel());
                // The modal is closed before the photos are added to the view model.
                await CloseAddPhotoPage();
                ViewModel.AddCapturePhotoItems(photos);
            };

            photoPage.Finished += onFinished;
            photoPage.Cancelled += OnCancelled;

            async Task CloseAddPhotoPage()
            {
                photoPage.Finished -= onFinished;
                photoPage.Cancelled -= OnCancelled;
                await Navigation.PopModalAsyncFixed();
            }

            await Navigation.PushModalAsyncFixed(photoPage);
        }

        private void AddPhotosFromGallery()
        {
            Analytics.TrackEvent("Capture", "Add from gallery", ViewModel.CaptureType.ToAnalyticLabel());
            if (ViewModel.CaptureType == CaptureTypeEnum.Image360)
            {
                // 360 picks go to Add360PhotosFromGallery. Every other type uses
                // AddCapturePhotoItems, the same method that receives camera photos.
                DependencyServiceFactory.PhotoUtil.Show360PhotoPicker(ViewModel.Add360PhotosFromGallery);
            }
            else
            {
                DependencyServiceFactory.PhotoUtil.ShowPhotoPicker(ViewModel.AddCapturePhotoItems);
            }
        }
        
        private async void Add360Photo()
        {
            var item = await new Photo360Manager(this).TakePicture();
            // A null item means no picture came back, so nothing is tracked or added.
            if (item == null)
            {
                return;
            }
            
            Analytics.TrackEvent("Capture", "Add photo", ViewModel.CaptureType.ToAnalyticLabel());
            ViewModel.AddCapture360Item(item.ImageFilePath, item.CreatedUTC);
        }

        private async void CancelHandler()
        {
            // With no changes, recovery data is cleared and the page closes without asking.
            if (!ViewModel.HasChanges())
            {
                CaptureDataRecovery.Clear();
                Close360View();
                return;
            }

            // The answer is compared with localized button texts. "Cancel" or a dismissed sheet
            // leaves the page open.
            var action = await this.DisplayActionSheetFixed(L.T("Do you want to save the changes?"), L.T("Cancel"), L.T("Discard changes"), L.T("Save changes"));
            if (action == L.T("Discard changes"))
            {
                CaptureDataRecovery.Clear();
                Close360View();
            }
            else if (action == L.T("Save changes"))
            {
                // Saving does not close the page here. ViewModel_Saved does that once the view
                // model raises Saved.
                ViewModel.Save();
            }
        }

        public void PageStatusIndicator_ButtonClicked(object sender, EventArgs e)
        {
            // The status button adds an item for a new capture, calls Update(false) when there are
            // no items, and otherwise calls SetupItem(null).
            if (ViewModel.IsNew)
            {
                AddNewItem();
            }
            else if (!ViewModel.HasItems)
            {
                ViewModel.Update(false);
            }
            else
            {
                ViewModel.SetupItem(null);
            }
        }
        
        private void Initialize360Viewer()
        {
            // Replaces whatever ViewerContainer held with a black, non-livestream spherical view.
            Image360View = new SphericalView
            {
                BackgroundColor = CalbedexColors.Black,
                IsLivestream = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            
            ViewerContainer.Content = Image360View;
        }
        
        private void InitializeImageViewer()
        {
            // The scroll area is padded at the top by FakeNavigationBarHeight. Taps and long
            // presses are routed to the handlers below.
            ImageCollectionView = new ImageCollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ScrollViewPadding = new Thickness(0, FieldUtilities.FakeNavigationBarHeight, 0, 0),
                ItemTappedCommand = new ClickCommand(ImageCollectionView_OnItemTapped),
                ItemLongPressedCommand = new ClickCommand(ImageCollectionView_OnItemLongPressed)
            };
            // Bindings are set by property name against the page's BindingContext, which is the
            // view model.
            ImageCollectionView.SetBinding(ImageCollectionView.ItemsProperty, nameof(ViewModel.ImageCollectionItems));
            ImageCollectionView.SetBinding(ImageCollectionView.FooterTextProperty, nameof(ViewModel.PhotosFooterText));

            ViewerContainer.Content = ImageCollectionView;
        }
        
        private async void ImageCollectionView_OnItemLongPressed(object arg)
        {
            AppUtils.PerformHapticFeedback();

            var item = (ImageCollectionItem)arg;
            // Each item's Data is cast to CapturePhotoFile. Any other kind of Data would throw
            // here.
            var photo = (CapturePhotoFile)item.Data;
            
            var open = new ActionSheetItem(L.T("Show"), "Photo.png");
            var delete = new ActionSheetItem(L.T("Delete"), "Trash.png");
            var options = new List<ActionSheetItem> { open };
            // Only photos marked new get a Delete option. Existing photos can only be shown.
            if (photo.IsNew)
            {
                options.Add(delete);
            }

            var selectedItem = await ActionSheet.Show(options);
            if (selectedItem == open)
            {
                ShowGalleryPage(item);
            }
            else if (selectedItem == delete)
            {
                var confirmDelete = await DisplayAlert(L.T("Are you sure you want to delete this photo?"),
                    null, L.T("Delete"), L.T("Cancel"));
                
                if (confirmDelete)
                {
                    ViewModel.RemoveItem(photo);
                }
            }
        }

        private void ImageCollectionView_OnItemTapped(object arg)
        {
            ShowGalleryPage((ImageCollectionItem)arg);
        }

        private async void ShowGalleryPage(ImageCollectionItem item)
        {
            // The trash button appears when any photo in the view model is new, not just the one
            // shown. GalleryPage_DeletePhotoClicked turns away photos with a stored ID.
            var trashItem = new ToolbarItem
            {
                Icon = "Trash.png",
                Command = new ClickCommand(GalleryPage_DeletePhotoClicked)
            };
            var options = new List<ToolbarItem>();
            var anyNewPhotos = ViewModel.Items.Any(x => x.IsNew);
            if (anyNewPhotos)
            {
                options.Add(trashItem);
            }

            var selectedPhoto = (CapturePhotoFile)item.Data;
            // The gallery gets every collection item and opens at the tapped photo's URL.
            var galleryItems = ViewModel.ImageCollectionItems.Select(CaptureUtilities.ToGalleryItem).ToList();
            
            var galleryPage = new GalleryPage(selectedPhoto.ImageURL.GetURL(), galleryItems, options, PageStyle.Modal, CloseStyle.Cross);
            galleryPage.Closed += GalleryPage_CloseHandler;
            // Android shows the gallery modally and other platforms push it. CloseGalleryPage pops
            // it the same way.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Navigation.PushModalAsyncFixed(galleryPage);
            }
            else
            {
                await Navigation.PushAsyncFixed(galleryPage);
            }
        }

        private void GalleryPage_CloseHandler(object sender, EventArgs e)
        {
            CloseGalleryPage((GalleryPage)sender);
        }

        private async void Close360View()
        {
            // The spherical view is disposed and the container emptied before the short delay and
            // the modal pop.
            Image360View?.Dispose();
            ViewerContainer.Content = null;
            await Task.Delay(10);
            await Navigation.PopModalAsyncFixed();
        }
        
        private void CloseGalleryPage(GalleryPage galleryPage)
        {
            // Unsubscribes first and then pops with the same navigation kind that ShowGalleryPage
            // used on this platform.
            galleryPage.Closed -= GalleryPage_CloseHandler;
            if (Device.RuntimePlatform == Device.Android)
            {
                galleryPage.Navigation.PopModalAsyncFixed();
            }
            else
            {
                galleryPage.Navigation.PopAsyncFixed();
            }
        }

        private async void GalleryPage_DeletePhotoClicked(object obj)
        {
            var galleryPage = (GalleryPage)obj;
            var galleryItem = galleryPage.CurrentItem;
            var photo = (CapturePhotoFile)galleryItem.Data;
            // A nonzero ID marks a photo that is already stored. Those photos cannot be deleted,
            // and the user is told so.
            if (photo.ID != 0)
            {
                await DisplayAlert(L.T("Only new photos can be deleted"), null, L.T("OK"));
                return;
            }

            var confirmDelete = await DisplayAlert(L.T("Are you sure you want to delete this photo?"),
                null, L.T("Delete"), L.T("Cancel"));
                
            if (confirmDelete)
            {
                ViewModel.RemoveItem(photo);
                // When the last photo is removed, the gallery closes instead of removing an item
                // from an empty list.
                if (ViewModel.Items.Any())
                {
                    galleryPage.RemoveItem(galleryItem);
                }
                else
                {
                    CloseGalleryPage(galleryPage);
                }
            }
        }
        
        public void SetIsChanged()
        {
            // Sets the same IsChanged flag that the rename callback sets.
            ViewModel.IsChanged = true;
        }
    }
}
