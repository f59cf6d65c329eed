/*
 * Loads and presents the details of one file-store file, starting either from a file object or
 * from a numeric ID that is a legacy upload ID or an area file revision ID. Each public
 * constructor chains to the private one, which wires the refresh command and the offline-change
 * handler. Each then calls Update, which fetches file information from the web service, replaces
 * File and the extra properties, and raises InfoChanged or InfoFailed. GetProperties builds the
 * displayed rows. Offline state is read from and written to FileOfflineManager, whose Changed
 * event is filtered to this file's area file ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Services;
using Field.Utilities;
using static RalsaRo.RPC.BaseClient;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
    class FileInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// The ID constructor sets exactly one of these two; the file constructor sets only
        /// AreaFileRevisionID, taken from the file.
        /// </summary>
        private readonly int? UploadID;
        private readonly int? AreaFileRevisionID;

        public event EventHandler InfoChanged;
        public event EventHandler InfoFailed;

        /// <summary>
        /// Extra properties from the last successful Update; null until then.
        /// </summary>
        public List<PropertyValue> FilePropertyValues;

        public bool HasSelectedAvailableForOffline => FileOfflineManager.Instance.IsSelected(File);

        public APP_FileStoreFolderTypeEnum FolderType => File?.FolderType ?? APP_FileStoreFolderTypeEnum.Undefined;

        private bool UsesDeprecatedUploadID => UploadID.HasValue;

        private APP_FileStoreFile _File;
        /// <summary>
        /// Setting File also recomputes the title, file type name and thumbnail. The value and its
        /// Filename must be non-null, because both are dereferenced here.
        /// </summary>
        public APP_FileStoreFile File
        {
            get => _File;
            set
            {
                _File = value;

                PageTitle = _File.Filename;

                // For example "Plan.PDF" gives "pdf"; a name without an extension gives an empty
                // string.
                FileTypeName = System.IO.Path.GetExtension(File.Filename).Replace(".", "").ToLower();

                // The server thumbnail is dropped only when the offline status icon has no image
                // and there is no internet connection.
                bool detailsMissingOrOffline = string.IsNullOrEmpty(FileOfflineManager.Instance.GetStatusDetails(File).Icon.Image) && !DependencyServiceFactory.AppUtils.IsInternetAvailable();

                // An empty value makes the ThumbnailImageSource setter fall back to the bundled
                // document image.
                ThumbnailImageSource = detailsMissingOrOffline ? "" : _File.ThumbnailURL;
            }
        }

        private string _ThumbnailImageSource;
        public string ThumbnailImageSource
        {
            get => _ThumbnailImageSource;
            set
            {
                // Empty or whitespace values switch to the bundled document image and turn on
                // ShowFileTypeName; any real URL turns it off.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThumbnailImageSource = "DocumentThumbnail.png";
                    ShowFileTypeName = true;
                }
                else
                {
                    _ThumbnailImageSource = value;
                    ShowFileTypeName = false;
                }

                OnPropertyChanged();
            }
        }

        private string _FilePropertyUpdateLabel;
        public string FilePropertyUpdateLabel
        {
            get => _FilePropertyUpdateLabel;
            set
            {
                _FilePropertyUpdateLabel = value;
                OnPropertyChanged();
            }
        }

        private string _FileTypeName;
        public string FileTypeName
        {
            get => _FileTypeName;
            set
            {
                _FileTypeName = value;
                OnPropertyChanged();
            }
        }

        private bool _ShowFileTypeName;
        public bool ShowFileTypeName
        {
            get => _ShowFileTypeName;
            set
            {
                _ShowFileTypeName = value;
                OnPropertyChanged();
            }
        }

        public string OpenUrlButtonText => L.T("open in browser");
        
        public string ShareButtonText => L.T("share");

        public string OfflineButtonText => HasSelectedAvailableForOffline ? L.T("remove from device") : L.T("make available offline");

        public ImageSource OfflineButtonImage => HasSelectedAvailableForOffline ? (ImageSource)"RemoveFromDevice.png" : "CloudDownload.png";
        
        public ImageSource ShareButtonImage => (ImageSource)"Share.png";

        public ImageSource OpenUrlButtonImage => (ImageSource)"OpenInBrowser.png";

        public bool OfflineButtonEnabled => File != null && FolderType != APP_FileStoreFolderTypeEnum.Undefined && !FileOfflineManager.IsTransitivelySelectedForOffline(File);

        public bool ShowOfflineButton => !UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject;

        public FileInfoViewModel(APP_FileStoreFile file) : this()
        {
            File = file;
            // Keeps the revision ID so that Update, and later refreshes, use the revision
            // endpoint.
            AreaFileRevisionID = file.AreaFileRevisionID;

            Update();
        }

        /// <summary>
        /// With no File yet, FolderType is Undefined and no ListID is sent on the first request;
        /// both then come from the file the service returns.
        /// </summary>
        public FileInfoViewModel(int fileID, bool usesDeprecatedUploadID) : this()
        {
            if (usesDeprecatedUploadID)
            {
                UploadID = fileID;
            }
            else
            {
                AreaFileRevisionID = fileID;
            }

            Update();
        }

        /// <summary>
        /// Subscribes before Fire(false) is called, so a Changed event raised by that call reaches
        /// this instance.
        /// </summary>
        private FileInfoViewModel()
        {
            RefreshCommand = new ClickCommand(Update);

            FileOfflineManager.Instance.Changed += FileStoreOffline_Changed;
            FileOfflineManager.Instance.Fire(false);
        }

        /// <summary>
        /// Ignores notifications for other files. A null ID passes only while File is null or has
        /// no area file ID.
        /// </summary>
        private void FileStoreOffline_Changed(object sender, int? areaFileID)
        {
            if (File?.AreaFileID != areaFileID)
            {
                return;
            }

            InfoChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is async void, so all failures are handled inside. When offline, an already loaded
        /// file is left as it is and only the loading label is cleared. When there is no file yet,
        /// it shows a No connection error and raises InfoFailed.
        /// </summary>
        private async void Update()
        {
            OnPropertyChanged(nameof(OfflineButtonEnabled));
            OnPropertyChanged(nameof(ShowOfflineButton));

            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowLoading(false);

                if (File == null)
                {
                    ShowError(L.T("No connection"), File == null);

                    InfoFailed?.Invoke(this, EventArgs.Empty);
                }

                return;
            }

            ShowLoading(true);

            try
            {
                // The endpoint is chosen by which ID was set. The result replaces File through its
                // setter, which recomputes the title and thumbnail.
                var fileInfo = (await (UsesDeprecatedUploadID ? Services.WS.Field.FileStoreGetFileInformation3Async(UploadID.Value, FolderType, File?.ListID) : Services.WS.Field.FileStoreGetFileInformation4Async(AreaFileRevisionID.Value, FolderType, File?.ListID))).Value;

                ShowLoading(false);

                File = fileInfo.File;
                FilePropertyValues = fileInfo.Properties;

                InfoChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // Access violations and invalid input show the server's message, and any other
                // error shows a generic text. Without internet, "No connection" replaces both. A
                // permission error or a missing File switches the page to the full no-data state;
                // otherwise the message goes into the update label below the existing details.
                var isFilePermissionError = (e as ServerException)?.ResultCode == "AccessViolation";
                var isInvalidRequestInputError = (e as ServerException)?.ResultCode == "InvalidInput";

                string msg = isFilePermissionError || isInvalidRequestInputError 
                    ? e.Message 
                    : "Additional properties could not be retrieved";

                string errorText = DependencyServiceFactory.AppUtils.IsInternetAvailable() ? L.T(msg) : L.T("No connection");

                ShowError(errorText, File == null || isFilePermissionError);

                InfoFailed?.Invoke(this, EventArgs.Empty);
            }

            // Raised after both success and failure, so the offline button reflects the current
            // File and selection.
            OnPropertyChanged(nameof(OfflineButtonEnabled));
            OnPropertyChanged(nameof(OfflineButtonText));
            OnPropertyChanged(nameof(OfflineButtonImage));
        }

        public void RemoveAvailableForOffline()
        {
            FileOfflineManager.Instance.Remove(File, false);
            FileOfflineManager.Instance.Fire(false);
        }

        public async Task ChangeAvailableForOfflineStatus()
        {
            // An undefined folder type has no analytics category or offline action, so the call
            // returns without change.
            if (FolderType == APP_FileStoreFolderTypeEnum.Undefined)
            {
                return;    
            }

            string category = FieldAnalytics.Category.GetCategoryForFileStoreFolderTypeFile(FolderType);

            if (!HasSelectedAvailableForOffline)
            {
                await FileStoreUtilities.MakeAvailableForOffline(File);
                Analytics.TrackEvent(category, "Download", "FileInfoPage");
            }
            else
            {
               // Removal is synchronous here, while adding is awaited above.
               RemoveAvailableForOffline();
               Analytics.TrackEvent(category, "RemoveFromDevice", "FileInfoPage");
            }
            

            // Text and image depend on HasSelectedAvailableForOffline, which is read fresh from
            // FileOfflineManager on each access.
            OnPropertyChanged(nameof(OfflineButtonText));
            OnPropertyChanged(nameof(OfflineButtonImage));
        }

        /// <summary>
        /// Row order is the offline status (skipped for sold-unit projects), then size and version,
        /// then server properties with a non-empty display value, then the two author rows, and
        /// finally the folder path if it is not blank. Returns null when no file is loaded.
        /// </summary>
        public List<FileInfoPropertyValue> GetProperties()
        {
            if (File == null) return null;

            var filePropertyValues = new List<FileInfoPropertyValue>();

            if (!UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
            {
                filePropertyValues.Add(GetOfflineProperty());
            }

            FileInfoPropertyValue[] baseValues =
            {
                new FileInfoPropertyValue{Name = L.T("Size"), Value = File.SizeString},
                new FileInfoPropertyValue{Name = L.T("Version"), Value = File.Version.ToString()}
            };

            filePropertyValues.AddRange(baseValues);

            if (FilePropertyValues?.Any() == true)
            {
                filePropertyValues.AddRange(FilePropertyValues.Where(x => !string.IsNullOrEmpty(x.DisplayValue)).Select(x => new FileInfoPropertyValue(x)));
            }

            var authorValues = GetAuthorPropertyValues(FolderType);

            filePropertyValues.AddRange(authorValues);

            if (!string.IsNullOrWhiteSpace(File.FolderPath))
            {
                filePropertyValues.Add(new FileInfoPropertyValue
                {
                    Name = L.T("Path"),
                    Value = File.FolderPath
                });
            }

            return filePropertyValues;
        }

        /// <summary>
        /// Returns "-" when there is no file or the folder type is undefined. Otherwise it copies
        /// the text, icon and busy flag from FileOfflineManager's status, leaving ValueIcon null
        /// when the status has no image.
        /// </summary>
        public FileInfoPropertyValue GetOfflineProperty()
        {
            var res = new FileInfoPropertyValue
            {
                Name = L.T("Offline status")
            };

            if (File == null || FolderType == APP_FileStoreFolderTypeEnum.Undefined)
            {
                res.Value = "-";
                return res;
            }

            OfflineStatusResult result = FileOfflineManager.Instance.GetStatusDetails(File);

            var img = result.Icon.Image;

            if (!string.IsNullOrEmpty(img))
            {
                res.ValueIcon = img;
            }

            res.Value = result.Text;
            res.IsBusy = result.Icon.IsBusy;

            return res;
        }

        /// <summary>
        /// Published and shared files get their own labels. Every other type, including Undefined,
        /// uses the uploaded wording. The upload time is converted to local time before formatting.
        /// </summary>
        private List<FileInfoPropertyValue> GetAuthorPropertyValues(APP_FileStoreFolderTypeEnum folderType)
        {
            string authorDateText;
            string authorText;

            switch (folderType)
            {
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                    authorDateText = L.T("Published date (added)");
                    authorText = L.T("Published date (by)");
                    break;

                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    authorDateText = L.T("Shared date (added)");
                    authorText = L.T("Shared date (by)");
                    break;

                default:
                    authorDateText = L.T("Uploaded date (added)");
                    authorText = L.T("Uploaded date (by)");
                    break;
            }

            return new List<FileInfoPropertyValue>
            {
                new FileInfoPropertyValue { Name = authorDateText, Value = DateUtilities.FormatDate(File.Uploaded.ToLocalTime()) },
                new FileInfoPropertyValue { Name = authorText, Value = File.Author },
            };
        }
        
        /// <summary>
        /// With no file yet, the whole page shows the loading state. Once a file is shown, only the
        /// small update label changes, so the details stay visible during a refresh.
        /// </summary>
        private void ShowLoading(bool isLoading)
        {
            if (File == null)
            {
                NoData = IsBusy = isLoading;
                
                SetStatusChanged();
            }
            else
            {
                FilePropertyUpdateLabel = isLoading ? L.T("Updating") + "..." : "";
            }
        }

        /// <summary>
        /// Unavailable files replace the page with the no-data message and clear the busy state.
        /// Otherwise the message only appears in the update label.
        /// </summary>
        private void ShowError(string msg, bool isFileUnavailable)
        {
            if (isFileUnavailable)
            {
                NoData    = true;
                IsBusy    = false;
                NoDataText = msg;

                SetStatusChanged();
            }
            else
            {
                FilePropertyUpdateLabel = msg;
            }
        }

        /// <summary>
        /// Unhooks from FileOfflineManager; the handler was added in the private constructor.
        /// </summary>
        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();

            FileOfflineManager.Instance.Changed -= FileStoreOffline_Changed;
        }
    }

    /// <summary>
    /// One name and value row on the info page, with an optional icon and busy flag. The
    /// PropertyValue constructor copies the name and display value.
    /// </summary>
    public class FileInfoPropertyValue
    {
        public string Name;
        public string Value;
        public ImageSource ValueIcon;
        public bool IsBusy;

        public FileInfoPropertyValue()
        { }

        public FileInfoPropertyValue(PropertyValue v, ImageSource valueIcon = null)
        {
            Name = v.Name;
            Value = v.DisplayValue;
            ValueIcon = valueIcon;
        }
    }
}
