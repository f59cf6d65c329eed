/*
 * Prepares a local file for upload to the file store. At construction it checks the connection,
 * reads the file bytes and timestamp, and asks the service for the upload info: folders, the
 * default and allowed asset types, and whether the type can be changed. It then selects the
 * requested folder and raises DataReady. Setup is async void, so the data is not ready when the
 * constructor returns, and callers wait for DataReady. Upload sends the collected data and returns
 * null on success or the error message. GetFolderNodes turns the flat folder list into a selection
 * tree.
 */
using Common.Utilities;
using Common.ViewModels;
using Field.Service;
using Field.ModuleFileStore.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Models;
using Field.Services;
using Xamarin.Forms.Internals;

namespace Field.ModuleFileStore.ViewModels
{
    internal class UploadFileViewModel : ViewModelBase
    {
        private string _FileName;
        private APP_FileStoreFolder _Folder;
        private AssetTypeEnum _AssetType;

        /// <summary>
        /// Raised only after Setup succeeds, never on failure or when there is no connection.
        /// </summary>
        public event EventHandler DataReady;

        public List<APP_FileStoreFolder> Folders { get; private set; }

        public string FileName
        {
            get => _FileName;
            set
            {
                _FileName = value;
                OnPropertyChanged(nameof(FileName));
                OnPropertyChanged(nameof(UploadEnabled));
            }
        }
        /// <summary>
        /// Falls back to "Files" until a folder is selected.
        /// </summary>
        public string FolderName => Folder?.Name ?? L.T("Files");

        public APP_FileStoreFolder Folder
        {
            get => _Folder;
            private set
            {
                _Folder = value;
                OnPropertyChanged(nameof(Folder));
                OnPropertyChanged(nameof(FolderName));
                OnPropertyChanged(nameof(UploadEnabled));
            }
        }

        public string FilePath { get; private set; }
        public byte[] FileBytes { get; private set; }
        public DateTime Modified { get; private set; }

        public string AssetTypeName => ConvertAndTranslateAssetType(_AssetType);
        public AssetTypeEnum AssetType
        {
            get => _AssetType;
            set
            {
                _AssetType = value;
                OnPropertyChanged(nameof(AssetType));
                OnPropertyChanged(nameof(AssetTypeName));
            }
        }

        public List<AssetTypeEnum> ValidAssetTypes { get; set; }

        public bool CanChangeAssetType { get; set; }

        public int? FolderID
        {
            get => Folder?.ID;
            // Requires Folders, which Setup fills before assigning FolderID. A null value picks
            // the first root folder (no ParentID). An unknown ID leaves Folder null, which
            // disables upload.
            set => Folder = Folders.FirstOrDefault(f => value == null ? f.ParentID == null : f.ID == value);
        }

        /// <summary>
        /// The name must be longer than four characters; for example, "a.pdf" (five) passes and
        /// "a.pd" (four) fails.
        /// </summary>
        public bool UploadEnabled => FileName != null && FileName.Length > 4 && Folder != null;

        public UploadFileViewModel(string filePath, int? folderID)
        {
            Setup(filePath, folderID);
        }

        private async void Setup(string filePath, int? folderID)
        {
            // Without a connection nothing is read, and only the no-connection message is set.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                NoDataText = L.T("No connection");
                NoDataDetail = L.T("Make sure you have an internet connection and try again.");
                NoData = true;
                SetStatusChanged();
                return;
            }

            IsBusy = true;
            NoData = true;
            SetStatusChanged();

            try
            {
                FileBytes = File.ReadAllBytes(filePath);
                Modified = File.GetLastWriteTime(filePath);

                // The name is set before the service call because the upload info is requested for
                // this file name.
                FileName = Path.GetFileName(filePath);
                var info = await Field.Services.WS.Field.FileStoreGetUploadInfo3Async(FileName);
                
                NoData = false;

                Folders = info.Value.Folders2;
                AssetType = info.Value.DefaultType;
                ValidAssetTypes = info.Value.ValidTypes;
                CanChangeAssetType = info.Value.IsEditable;
                // This must come after Folders is assigned, since the setter searches Folders.
                FolderID = folderID;
                FilePath = filePath;

                IsBusy = false;

                DataReady?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                NoData = true;

                // Invalid-input errors show only their message, while other errors appear under a
                // generic title.
                if (CalbedexUtil.IsInvalidUserInputException(ex, out var message))
                {
                    UpdateNoData(noDataText: "", noDataDetail: message);
                }
                else
                {
                    UpdateNoData(noDataText: L.T("An error occurred"), noDataDetail: ex.Message);
                }
            }

            // Runs after both success and failure so the view picks up the final state.
            SetStatusChanged();
        }

        /// <summary>
        /// Expects Folder to be set, as UploadEnabled requires. Any exception is returned as its
        /// message instead of being thrown.
        /// </summary>
        public async Task<string> Upload()
        {
            try
            {
                var data = new APP_FileUploadData()
                {
                    FileData = FileBytes,
                    FileName = !FileName.IsNormalized() ? FileName.Normalize() : FileName,
                    FolderID = Folder.ID,
                    Modified = Modified,
                    Type = AssetType,
                    Properties = new List<APP_FileUploadProperty>()
                };

                await Field.Services.WS.Field.FileStoreUploadAsync(data);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }

        public List<ExtendedTreeNode> GetFolderNodes(List<APP_FileStoreFolder> folders = null)
        {
            // The top-level call with no argument starts from the root folders. If Folders was
            // never loaded, the result is empty.
            folders = folders ?? Folders?.Where(f => !f.ParentID.HasValue).ToList() ?? new List<APP_FileStoreFolder>();

            var nodes = new List<ExtendedTreeNode>();

            foreach (var folder in folders)
            {
                var node = new ExtendedTreeNode
                {
                    Title = folder.Name,
                    IconFileName = "FolderSelected.png",
                    IsSelectable = true,
                    DataObject = folder,
                    IsSelected = FolderID == folder.ID
                };

                var subFolders = Folders?.Where(f => f.ParentID == folder.ID).ToList();
                // Each node gets its children through a recursive call, so the tree depth matches
                // the depth of the folder hierarchy.
                GetFolderNodes(subFolders)?.ForEach(c => node.AddChild(c));

                nodes.Add(node);
            }

            return nodes;
        }

        public string ConvertAndTranslateAssetType(AssetTypeEnum type)
        {
            switch (type)
            {
                case AssetTypeEnum.Document:
                    return L.T("Document");

                case AssetTypeEnum.Drawing:
                    return L.T("Drawing");

                case AssetTypeEnum.Model:
                    return L.T("Model");

                // Asset types other than these three get an empty name.
                default:
                    return "";
            }
        }
    }
}
