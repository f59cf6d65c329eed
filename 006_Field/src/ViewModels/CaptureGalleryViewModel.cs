/*
 * Edits one capture location point, which is either a photo album or a series of 360 photos,
 * together with its name, BIM location and photo files. It is built in one of three ways: from a
 * compact cached item, from a fresh selection as a new point with ID 0, or from an outbox post,
 * which stays locked until the view model is disposed. Initialize sets up new and outbox points
 * directly, and loads saved points through Update, which tries the cache first and then the
 * network. The Items setter is the hub: every add or remove replaces the list, the displayed
 * collection is rebuilt, change notices are raised and recovery data is written. Save validates,
 * queues a CaptureAction in the outbox with the local files attached, raises Saved, and clears
 * recovery data. For 360 photos, Current360Item picks the image to show; its bytes come from disk
 * or DataCache and reach the view through Item360Changed.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Field.ViewModels
{
    public class CaptureGalleryViewModel : Common.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Editable post payload that the name, location and LocationChanged setters write through
        /// to; the LocationPointName and LocationChanged setters dereference it without a null
        /// check.
        /// </summary>
        private APP_PostCaptureLocationPoint PostLocationPoint;
        /// <summary>
        /// Set only by Update, from the point loaded from cache or network.
        /// </summary>
        private APP_CaptureLocationPoint LocationPoint;
        /// <summary>
        /// Must be an element of Items for IndexOfCurrentItem and the page indicator to be
        /// meaningful.
        /// </summary>
        public CapturePhotoFile Current360Item;
        public CaptureTypeEnum CaptureType;
        private List<CapturePhotoFile> _Items = new List<CapturePhotoFile>();

        /// <summary>
        /// Set by adding or removing items, and by the new-point constructor when it is given
        /// photos; together with LocationChanged it gates recovery writes and HasChanges.
        /// </summary>
        public bool IsChanged;
        public BimSelection _Location;
        private bool _LocationChanged;
        private string _PageIndicator;
        private string _Caption;
        private bool _PreviousEnabled;
        private bool _NextEnabled;
        private bool _HasWriteAccess;

        public ICommand SaveCommand { get; private set; }
        public ICommand ShowNextCommand { get; private set; }
        public ICommand ShowPreviousCommand { get; private set; }

        public event EventHandler Saved;
        public event EventHandler PhotoAlbumChanged;
        /// <summary>
        /// Payload is the image bytes plus an optional callback that a listener can invoke when the
        /// bytes turn out to be unusable.
        /// </summary>
        public event EventHandler<(byte[], Action)> Item360Changed;
        public int LocationPointID { get; }
        public bool IsOutboxItem { get; }
        public ObservableCollection<ImageCollectionItem> ImageCollectionItems { get; set; }
        /// <summary>
        /// Linear search that returns -1 when Current360Item is null or not in the list.
        /// </summary>
        private int IndexOfCurrentItem => Items.IndexOf(Current360Item);
        public bool IsNew => LocationPointID == 0;
        public bool HasItems => Items?.Any() == true;
        public bool SaveEnabled => HasItems;
        /// <summary>
        /// Only items that are not yet saved may be deleted.
        /// </summary>
        public bool CanDeleteCurrentItem => Current360Item != null && Current360Item.IsNew;
        public bool ShowBottomNavigationBar => CaptureType == CaptureTypeEnum.Image360 && HasItems;
        public string PhotosFooterText => GetFooterText();

        /// <summary>
        /// Assign a new list rather than mutating this one, because only the setter rebuilds the
        /// display and writes recovery data.
        /// </summary>
        public List<CapturePhotoFile> Items
        {
            get => _Items;
            set
            {
                _Items = value;

                // The display is sorted newest first while Items keeps its own order: files
                // created at 10:00 and then 11:00 show the 11:00 file first, yet
                // Items.LastOrDefault() returns the 11:00 file only because it was added last.
                var orderedItems = Items.OrderByDescending(x => x.CreationDate).Select(x => {
                    var url = x.HasThumbnail ? x.ThumbnailURL : x.ImageURL.GetURL();
                    return new ImageCollectionItem(url) { Data = x };
                });
                ImageCollectionItems = new ObservableCollection<ImageCollectionItem>(orderedItems);

                OnPropertyChanged(nameof(Items));
                OnPropertyChanged(nameof(ImageCollectionItems));
                OnPropertyChanged(nameof(PhotosFooterText));
                // Passes true because the photo list itself changed; nothing is written unless
                // IsChanged or LocationChanged is already set.
                SaveRecoveryData(true);
            }
        }

        public BimSelection Location
        {
            get => _Location;
            set
            {
                _Location = value;

                // Each constructor assigns PostLocationPoint before Location, so the selection is
                // copied into the post and not just kept in _Location.
                if (value != null && PostLocationPoint != null)
                {
                    // A default name is generated only when the name is blank, so a user-chosen
                    // name survives location changes; assigning it also updates PageTitle.
                    if (string.IsNullOrWhiteSpace(LocationPointName))
                    {
                        LocationPointName = CaptureUtilities.GetLocationPointDefaultName(value, CaptureType);
                    }

                    PostLocationPoint.Location = LocationUtilities.ToPostLocation(value);
                    SaveRecoveryData();
                }
            }
        }

        public string LocationPointName
        {
            get => PostLocationPoint?.Name;
            set
            {
                PostLocationPoint.Name = value;
                var defaultString = CaptureType == CaptureTypeEnum.Image360 ? L.T("360 photo") : L.T("Photo album");
                // With a blank name, the title falls back to a localized label that depends on the
                // capture type.
                PageTitle = string.IsNullOrWhiteSpace(value) ? defaultString : value;
                SaveRecoveryData();
            }
        }

        public bool LocationChanged
        {
            get => _LocationChanged;
            // The chained assignment gives the view model flag and the post flag the same value.
            set => _LocationChanged = PostLocationPoint.LocationChanged = value;
        }

        public string PageIndicator
        {
            get { return _PageIndicator; }
            set
            {
                _PageIndicator = value;
                OnPropertyChanged(nameof(PageIndicator));
            }
        }

        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        public bool PreviousEnabled
        {
            get { return _PreviousEnabled; }
            set
            {
                _PreviousEnabled = value;
                OnPropertyChanged(nameof(PreviousEnabled));
            }
        }

        public bool NextEnabled
        {
            get { return _NextEnabled; }
            set
            {
                _NextEnabled = value;
                OnPropertyChanged(nameof(NextEnabled));
            }
        }

        public bool HasWriteAccess
        {
            get { return _HasWriteAccess; }
            set
            {
                _HasWriteAccess = value;
                OnPropertyChanged(nameof(HasWriteAccess));
            }
        }

        public string StatusIndicatorButtonTitle => IsNew ? L.T("Add") : L.T("Update");
        public bool CanChangeType => IsNew && !IsOutboxItem;

        private CaptureGalleryViewModel(CaptureTypeEnum captureType)
        {
            SaveCommand = new ClickCommand(Save);
            ShowNextCommand = new ClickCommand(ShowNextItem);
            ShowPreviousCommand = new ClickCommand(ShowPreviousItem);

            // Uses the parameter, because CaptureType is assigned on the next line.
            HasWriteAccess = CaptureUtilities.GetAccessLevel(captureType) == APP_CaptureAccessLevelEnum.WriteAccess;
            CaptureType = captureType;
        }

        public CaptureGalleryViewModel(APP_CaptureCompactItem captureCompactItem, CaptureTypeEnum captureType) : this(captureType)
        {
            LocationPointID = captureCompactItem.ID;
            PostLocationPoint = captureCompactItem.From();
            Location = BimSelection.From(PostLocationPoint.Location);
            // No items are set here; for a saved point they arrive later through Initialize and
            // Update.
            LocationPointName = PostLocationPoint.Name;
        }

        public CaptureGalleryViewModel(BimSelection selection, CaptureTypeEnum captureType, List<CapturePhotoFile> photoFiles) : this(captureType)
        {
            // An ID of 0 makes IsNew true, so Initialize never tries to load this point.
            LocationPointID = 0;
            PostLocationPoint = CaptureUtilities.CreateEmptyPost(selection, captureType);
            Location = selection;

            if (photoFiles != null && photoFiles.Any())
            {
                // Setting IsChanged before Items lets the Items setter write recovery data, photos
                // included, straight away.
                IsChanged = true;
                Items = photoFiles;
            }
        }

        public CaptureGalleryViewModel(APP_PostCaptureLocationPoint postLocationPoint, CaptureTypeEnum captureType, List<CapturePhotoFile> capturePhotoFiles = null) : this(captureType)
        {
            // Locks the outbox action with this GUID for the lifetime of the view model;
            // DisposeViewModel releases it.
            Outbox<CaptureAction>.Instance.LockAction(postLocationPoint.Guid);
            IsOutboxItem = true;
            LocationPointID = postLocationPoint.ID;
            PostLocationPoint = postLocationPoint;
            // Explicitly passed files take precedence over files converted from the post's own
            // items; IsChanged is still false here, so no recovery data is written.
            Items = capturePhotoFiles ?? postLocationPoint.Items.Select(x => x.ToCapturePhotoFile()).ToList();
            Location = BimSelection.From(postLocationPoint.Location);
        }

        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();

            Outbox<CaptureAction>.Instance.UnlockAction(PostLocationPoint?.Guid);
        }

        public void Initialize()
        {
            // New and outbox points already hold all their data locally, while a saved point must
            // be loaded first.
            if (IsOutboxItem || IsNew)
            {
                Setup();
            }
            else
            {
                Update(true);
            }
        }

        /// <summary>
        /// Being async void, it returns to the caller before loading finishes, and the caller
        /// cannot observe exceptions raised outside the try block. The cache is read only when
        /// getFromCache is true; the network is used only if nothing was found there and the device
        /// is online.
        /// </summary>
        public async void Update(bool getFromCache)
        {
            var cache = ProjectCache.Instance.GetCaptureLocationPointCache(ProjectID);
            APP_CaptureLocationPoint locationPoint = null;
            var errorTitle = L.T("An error occurred");
            string errorMessage = null;
            var isConnectivityError = false;

            NoData = true;
            UpdateNoData(false, true);
            try
            {
                if (getFromCache)
                {
                    await CaptureUtilities.DeleteIfOutdated(ProjectID, LocationPointID);
                    locationPoint = await cache.GetCaptureLocationPoint(LocationPointID);
                }

                if (locationPoint == null && DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    locationPoint = await cache.LoadCaptureLocationPointAsync(LocationPointID);
                }
            }
            catch (Exception e)
            {
                // Every exception is caught; the message only decides whether the offline wording
                // is used below.
                isConnectivityError = CalbedexUtil.IsInternetConnectivityError(e.Message);
            }

            // With no internet, or a connectivity failure, the title and message become the
            // offline variants; otherwise the generic title is kept with a null message.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable() || isConnectivityError)
            {
                errorTitle = L.T("No connection");
                errorMessage = CaptureType == CaptureTypeEnum.Image360 ? L.T("You can still add new 360 photos and save.") : L.T("You can still add new photos and save.");
            }

            // When nothing loaded, the existing PostLocationPoint, name and location stay
            // untouched.
            NoData = locationPoint == null;
            UpdateNoData(false, false, errorTitle, errorMessage, false);
            if (locationPoint != null)
            {
                LocationPoint = locationPoint;
                // Order matters: the new post must exist before Location copies the selection into
                // it, and Items must be filled before Setup picks the last item.
                PostLocationPoint = locationPoint.ToPostLocationPoint();
                Location = BimSelection.From(locationPoint.Location2);
                Items = locationPoint.Items.Select(x => x.ToCapturePhotoFile()).ToList();
                Setup();
            }
        }

        private void Setup()
        {
            LocationPointName = PostLocationPoint.Name;

            if (CaptureType == CaptureTypeEnum.Photo)
            {
                OnPhotoAlbumChanged();
            }
            else if (CaptureType == CaptureTypeEnum.Image360)
            {
                // Shows the last element of Items; with an empty list the current item is null and
                // only the status is refreshed.
                SetCurrent360Item(Items.LastOrDefault());
            }
        }


        /// <summary>
        /// Recomputes the no-data text and raises notices for the derived properties; it runs after
        /// every list change and every displayed 360 image.
        /// </summary>
        private void UpdateStatus()
        {
            NoDataText = null;
            NoData = !HasItems;

            if (!HasItems)
            {
                NoDataText = CaptureType == CaptureTypeEnum.Image360 ? L.T("No 360 photos") : L.T("No photos");
            }

            OnPropertyChanged(nameof(StatusIndicatorButtonTitle));
            OnPropertyChanged(nameof(HasItems));
            OnPropertyChanged(nameof(ShowBottomNavigationBar));
            OnPropertyChanged(nameof(SaveEnabled));
            SetStatusChanged();
        }

        public void SetupItem(Action onCorruptImageError = null)
        {
            // With nothing to show, it returns without touching the caption, the buttons or the
            // status.
            if (Current360Item == null) return;

            Caption = DateUtilities.FormatDate(Current360Item.CreationDate.ToLocalTime(), withTime: true);
            // The index is zero-based, so the second of three items reads "2 of 3".
            PageIndicator = string.Format(L.T("{0} of {1}"), IndexOfCurrentItem + 1, Items.Count);
            UpdatePreviousNextButtons();

            if (Current360Item.IsRemoteFile)
            {
                DownloadImage();
            }
            else
            {
                // Local files are read synchronously from the path held in ImageURL.
                var image360 = System.IO.File.ReadAllBytes(Current360Item.ImageURL);
                InvokeItem360Changed(image360, onCorruptImageError);
            }
        }

        private async void DownloadImage()
        {
            byte[] result = null;
            var fail = false;
            string errorMessage = null;

            NoData = true;
            UpdateNoData(false, true);
            try
            {
                var imageUrl = Current360Item.ImageURL;
                // Runs on the thread pool and checks the in-memory cache before downloading.
                result = await Task.Run(async () =>
                {
                    byte[] image360 = DataCache.Instance.Get(imageUrl);
                    if (image360 == null)
                    {
                        var response = await DataCache.Instance.GetOrDownload(imageUrl);
                        image360 = response.GetBytes();
                    }
                    return image360;
                });

                // If the user moved to another item during the download, the old bytes are not
                // shown, although the no-data state below is still updated.
                if (string.Equals(imageUrl, Current360Item.ImageURL))
                {
                    InvokeItem360Changed(result);
                }
            }
            catch (Exception e)
            {
                fail = true;
                errorMessage = e.Message;
            }

            NoData = result == null;
            UpdateNoData(fail, false, L.T("An error occurred"), "", true, errorMessage);
        }

        public void Save()
        {
            if (!CanSave()) return;

            // Only local files are attached as binaries; remote files travel only inside the Items
            // list passed to the action.
            var actionBinaryItems = Items
                .Where(x => !x.IsRemoteFile)
                .Select(x => new ActionBinaryItem<APP_PostCaptureItem>(x.ToPostCaptureLocationPointItem(), x.ImageURL))
                .ToList();

            PostLocationPoint.Items = null; // Reset items if location point contain any.
            var action = new CaptureAction(ProjectCache.Instance.ProjectID, PostLocationPoint, CaptureType, Items);
            action.AddBinaryItems(actionBinaryItems, true);
            // The action is committed to the outbox before Saved is raised, so listeners see it
            // queued.
            Outbox<CaptureAction>.Instance.CommitAction(action);
            InvokeSaved();

            CaptureUtilities.DeleteOutdatedItem(ProjectID, PostLocationPoint.ID);
            // Remembers the capture mode and type in the project settings.
            ProjectCache.Instance.Settings.RegistrationMode = RegistrationMode.CapturePhotos;
            ProjectCache.Instance.Settings.CapturePhotoType = CaptureType;
            ProjectCache.Instance.Settings.Save();
            CaptureDataRecovery.Clear();
        }

        /// <summary>
        /// Editing only the name sets neither flag, so a rename alone reports no changes.
        /// </summary>
        public bool HasChanges()
        {
            if (LocationChanged)
            {
                return true;
            }

            if (IsChanged)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rules are checked in order and only the first failure is shown: with no items and no
        /// name, the user sees just the missing-photos alert.
        /// </summary>
        private bool CanSave()
        {
            (string title, string message)? alert = null;
            if (!HasItems)
            {
                if (CaptureType == CaptureTypeEnum.Image360)
                {
                    alert = (L.T("No 360 photos"), L.T("Please add at least one 360 photo in order to proceed."));
                }
                else
                {
                    alert = (L.T("No photos"), L.T("Please add at least one photo in order to proceed."));
                }
            }
            else if (PostLocationPoint.Location == null)
            {
                alert = (L.T("Location is required"), L.T("Please select a location on a drawing or in 3D."));
            }
            else if (string.IsNullOrWhiteSpace(PostLocationPoint.Name))
            {
                alert = (L.T("Name is required"), L.T("Please specify a name in order to proceed."));
            }
            else if ((PostLocationPoint.Name?.Length ?? 0) > CaptureUtilities.LOCATION_POINT_NAME_MAX_LENGTH)
            {
                alert = (L.T("Name is too long"), string.Format(L.T("The name cannot be more than {0} characters."), CaptureUtilities.LOCATION_POINT_NAME_MAX_LENGTH));
            }

            if (alert != null)
            {
                AppUtils.DisplayAlert(alert.Value.title, alert.Value.message);
                return false;
            }

            return true;
        }

        private void ShowNextItem()
        {
            // The flag set by UpdatePreviousNextButtons keeps the index within bounds.
            if (NextEnabled == false) return;

            var newItem = Items[IndexOfCurrentItem + 1];
            SetCurrent360Item(newItem);
        }

        private void ShowPreviousItem()
        {
            if (PreviousEnabled == false) return;

            var newItem = Items[IndexOfCurrentItem - 1];
            SetCurrent360Item(newItem);
        }

        /// <summary>
        /// At index 0 of 3, Previous is off and Next is on; at index 2 of 3, Next is off. An index
        /// of -1 leaves Next on for any non-empty list.
        /// </summary>
        public void UpdatePreviousNextButtons()
        {
            var items = Items;
            var indexOfItem = IndexOfCurrentItem;
            PreviousEnabled = indexOfItem > 0;
            NextEnabled = indexOfItem < items.Count - 1;
        }

        public void AddCapture360Item(string filePath, DateTime createdUTC)
        {
            var newItem = new CapturePhotoFile { CreationDate = createdUTC, ImageURL = filePath, Type = CaptureType };
            AddItem(newItem);
            // The callback lets a listener remove a freshly captured file whose bytes cannot be
            // used.
            SetCurrent360Item(newItem, onCorruptImageError: () => OnImageCorruptError(newItem));
        }

        private void OnImageCorruptError(CapturePhotoFile corruptedCapturePhotoFile)
        {
            AppUtils.DisplayAlert(null, L.T("Something went wrong during the image transfer process. Please retake the image."));
            RemoveItem(corruptedCapturePhotoFile);
            // After the removal, the last remaining item is shown, or just the empty status if
            // none is left.
            SetCurrent360Item(Items.LastOrDefault());
        }

        /// <summary>
        /// An empty list still sets IsChanged, and then shows nothing because LastOrDefault returns
        /// null.
        /// </summary>
        public void Add360PhotosFromGallery(List<Photo360> photoBytes)
        {
            var newItems = photoBytes.Select(photo => new CapturePhotoFile
            {
                CreationDate = photo.CreatedUTC,
                ImageURL = photo.ImageFilePath,
                Type = CaptureType
            }).ToList();

            AddItems(newItems);
            SetCurrent360Item(newItems.LastOrDefault());
        }

        /// <summary>
        /// Album path: there is no current item; listeners are told through PhotoAlbumChanged and
        /// the status is refreshed.
        /// </summary>
        public void AddCapturePhotoItems(List<PhotoFile> photos)
        {
            var items = photos.Select(x => x.ToCapturePhotoFile()).ToList();
            AddItems(items);
            OnPhotoAlbumChanged();
        }

        public void DeleteCurrentCapture360Item()
        {
            RemoveItem(Current360Item);
            SetCurrent360Item(Items.LastOrDefault());
        }

        /// <summary>
        /// A non-null item reaches UpdateStatus through SetupItem; for a remote file, that happens
        /// only after the download completes and only if the item is still current.
        /// </summary>
        private void SetCurrent360Item(CapturePhotoFile item, Action onCorruptImageError = null)
        {
            Current360Item = item;

            if (Current360Item != null)
            {
                SetupItem(onCorruptImageError);
            }
            else
            {
                UpdateStatus();
            }
        }

        public void AddItem(CapturePhotoFile item)
        {
            AddItems(new List<CapturePhotoFile> { item });
        }

        public void AddItems(List<CapturePhotoFile> items)
        {
            // Copies the list and then appends, so duplicates are kept; IsChanged is set before
            // the Items assignment so the setter writes recovery data with photos.
            var newItems = Items.ToList().Concat(items).ToList();
            IsChanged = true;
            Items = newItems;
            UpdateStatus();
        }

        public void RemoveItem(CapturePhotoFile item)
        {
            // Removes the first matching occurrence. IsChanged is set after the Items assignment,
            // so the recovery write inside the setter sees the flag as it was before this removal.
            var items = Items.ToList();
            items.Remove(item);
            Items = items;
            IsChanged = true;
            UpdateStatus();
        }

        private void OnPhotoAlbumChanged()
        {
            PhotoAlbumChanged?.Invoke(this, EventArgs.Empty);
            UpdateStatus();
        }

        private void InvokeItem360Changed(byte[] imageBytes, Action onCorruptImageError = null)
        {
            Item360Changed?.Invoke(this, (imageBytes, onCorruptImageError));
            UpdateStatus();
        }

        private void InvokeSaved()
        {
            Saved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts the displayed collection: none gives null, one gives "1 photo", and three give "3
        /// photos".
        /// </summary>
        private string GetFooterText()
        {
            if (ImageCollectionItems?.Any() != true)
            {
                return null;
            }

            int count = ImageCollectionItems.Count;

            if (count == 1)
            {
                return L.T("1 photo");
            }

            return string.Format(L.T("{0} photos"), count);
        }

        /// <summary>
        /// Does nothing until something has changed; savePhotos controls whether the photo files
        /// are included in the write.
        /// </summary>
        public void SaveRecoveryData(bool savePhotos = false)
        {
            if (IsChanged || LocationChanged)
            {
                CaptureDataRecovery.Save(PostLocationPoint, Items, savePhotos, CaptureType);
            }
        }
    }
}
