/*
 * Shared helpers for the file store module. They classify files, build gallery items and the page
 * that opens a file, and show the action sheets that switch a file or folder's offline
 * availability. They also move offline selections when a project's enabled file areas change,
 * build a picker for attaching files, and wipe every file-store cache. Offline changes go through
 * FileOfflineManager.Instance with Add or Remove; Fire follows each Add and each migration. Before
 * an Add over a non-WiFi connection, the user may be asked to allow cellular downloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Xamarin.Forms;

namespace Field.ModuleFileStore.Utilities
{
    static class FileStoreUtilities
    {
        public static FileType GetFileType(APP_FileStoreFile file) { return file.Filename.GetFileType(); }
        public static FileClass GetFileClass(APP_FileStoreFile file)
        {
            var fileClass = GetFileType(file).GetFileClass();
            // A type whose class is Unknown is treated as a document, so every file gets a usable
            // class.
            return fileClass != FileClass.Unknown ? fileClass : FileClass.Document;
        }
        public static string GetURL(APP_FileStoreFile file) { return FieldUtilities.GetURL(file.DownloadURL3); }
        public static URLRequest GetURLRequest(APP_FileStoreFile file) => 
            new URLRequest { URL = file.GetURL(), OriginalFileName = file.Filename };
        public static GalleryItem GetGalleryItem(this APP_FileStoreFile imageFile) =>
            new GalleryItem(imageFile.GetURL(), imageFile.Caption) { Data = imageFile };
        public static List<GalleryItem> GetGalleryItems(FileCache cache) => GetGalleryItems(cache?.Files);
        /// <summary>
        /// Only images that are not drawings become gallery items; a null cache or list gives an
        /// empty list rather than null.
        /// </summary>
        public static List<GalleryItem> GetGalleryItems(List<APP_FileStoreFile> files) =>
            files?.Where(x => x.GetFileClass() == FileClass.Image && x.DrawingID == null)
                ?.Select(GetGalleryItem)?.ToList() ?? new List<GalleryItem>();
        public static string GetIcon(APP_FileStoreFile file) => file.GetFileType().GetFileIcon();
        /// <summary>
        /// Every folder shows the same icon regardless of its type or state.
        /// </summary>
        public static string GetIcon(APP_FileStoreFolder folder) => "FolderSelected.png";
        public static string GetFilterIcon() => "FilterFolderSelected.png";
        public static Color GetFilterIconTintColor() => Color.FromHex("F6C324");

        /// <summary>
        /// The file action sheet always offers file or drawing information. Outside selection mode
        /// it adds one offline toggle: "Make available offline" when the offline status is None,
        /// otherwise "Remove from device".
        /// </summary>
        public static async Task HandleDropDownTap(APP_FileStoreFile item, INavigation navigation, bool isSelectionMode = false)
        {
            var offlineStatus = FileOfflineManager.Instance.GetStatus(item);
            var icon = GetIcon(item);
            var isTransitivelySelected = FileOfflineManager.IsTransitivelySelectedForOffline(item);
            var isDrawing = item.DrawingID != null;

            var fileInfo = new ActionSheetItem(
                (isDrawing ? L.T("Drawing information") : L.T("File information")), 
                "Info.png");
            var makeAvailableOffline = new ActionSheetItem(L.T("Make available offline"),
                "CloudDownload.png", isTransitivelySelected);
            var removeFromDevice = new ActionSheetItem(L.T("Remove from device"), "RemoveFromDevice.png",
                isTransitivelySelected);

            var choices = new List<ActionSheetItem> { fileInfo };
            if (!isSelectionMode)
                choices.Add(offlineStatus == OfflineStatus.None ? makeAvailableOffline : removeFromDevice);

            // The chosen item is compared by reference with the three items built above; any other
            // result does nothing.
            var result = await ActionSheet.Show(choices, item.Filename, icon);
            var category = FieldAnalytics.Category.GetCategoryForFileStoreFolderTypeFile(item.FolderType);

            if (result == makeAvailableOffline)
            {
                // The download event is tracked only after MakeAvailableForOffline finishes, which
                // includes any cellular prompt.
                await MakeAvailableForOffline(item);
                Analytics.TrackEvent(category, "Download", "FolderPage");
            }
            else if (result == removeFromDevice)
            {
                FileOfflineManager.Instance.Remove(item);
                Analytics.TrackEvent(category, "RemoveFromDevice", "FolderPage");
            }
            else if (result == fileInfo)
            {
                await navigation.PushAsyncFixed(new FileInfoPage(item, false));
            }
        }

        /// <summary>
        /// Folders have no information entry, so in selection mode the sheet is shown with no
        /// choices.
        /// </summary>
        public static async Task HandleDropDownTap(APP_FileStoreFolder item, bool isSelectionMode = false)
        {
            var offlineStatus = FileOfflineManager.Instance.GetStatus(item);
            var icon = GetIcon(item);
            var isTransitivelySelected = FileOfflineManager.IsTransitivelySelectedForOffline(item);

            var makeAvailableOffline = new ActionSheetItem(L.T("Make available offline"),
                "CloudDownload.png", isTransitivelySelected);
            var removeFromDevice = new ActionSheetItem(L.T("Remove from device"), "RemoveFromDevice.png",
                isTransitivelySelected);

            var choices = new List<ActionSheetItem>();
            if (!isSelectionMode)
                choices.Add(offlineStatus == OfflineStatus.None ? makeAvailableOffline : removeFromDevice);

            var folderCache = ProjectCache.Instance.GetFileStoreFolderCache(item.FolderType);
            // The size shown is the sum of Size over the folders returned by GetSubFolders for
            // this folder, not the folder's own Size.
            double selectedTotalSize = folderCache.GetSubFolders(item.ID, true, true).Sum(f => f.Size);
            // No size line is shown when the folder's own Size is below 1; for example, a Size of
            // 0 passes null.
            var result = await ActionSheet.Show(choices, item.Name, icon, item.Size < 1 ? null : selectedTotalSize.FormatFileSize());
            var category = FieldAnalytics.Category.GetCategoryForFileStoreFolderTypeFolder(item.FolderType);

            if (result == makeAvailableOffline)
            {
                var appUtils = DependencyServiceFactory.AppUtils;
                // The cellular prompt appears only when all of these hold: the device is online
                // but not on WiFi, mobile-data downloads are still off, the folder contains files,
                // and it is not already offline.
                if (appUtils.IsInternetAvailable() && appUtils.GetConnection() != ConnectionType.WiFi &&
                    !FileOfflineManager.MobileDataDownloadEnabled && item.ContainsFiles &&
                    !FileOfflineManager.Instance.HasFolder(item))
                {
                    await ShowCellularDownloadOption(item);
                }

                // The folder is added whatever the user answers; declining only leaves mobile-data
                // downloads off. Fire comes after Add so the change is acted on.
                FileOfflineManager.Instance.Add(item);
                FileOfflineManager.Instance.Fire();

                CalbedexUtil.AppRater.BoxActionPerformed();
                Analytics.TrackEvent(category, "Download", "FolderPage");
            }
            else if (result == removeFromDevice)
            {
                FileOfflineManager.Instance.Remove(item);
                Analytics.TrackEvent(category, "RemoveFromDevice", "FolderPage");
            }
        }

        public static async Task MakeAvailableForOffline(APP_FileStoreFile item)
        {
            var appUtils = DependencyServiceFactory.AppUtils;
            // Same prompt conditions as for folders, except there is no contains-files check and
            // the test is whether this file is already held.
            if (appUtils.IsInternetAvailable() && appUtils.GetConnection() != ConnectionType.WiFi &&
                !FileOfflineManager.MobileDataDownloadEnabled &&
                !FileOfflineManager.Instance.HasFile(item))
                await ShowCellularDownloadOption(item);
            FileOfflineManager.Instance.Add(item);
            FileOfflineManager.Instance.Fire();
            CalbedexUtil.AppRater.BoxActionPerformed();
        }

        public static async Task ShowCellularDownloadOption<T>(T item)
        {
            // Any type other than a file-store file or folder returns without asking.
            if (!(item is APP_FileStoreFile || item is APP_FileStoreFolder))
                return;

            var title = L.T("Allow cellular download");
            var message = L.T("This setting can be changed in your profile page.");

            // True means "Always allow" was tapped. The setting is only ever switched on here;
            // "Don't allow" leaves it as it was, so the prompt can appear again.
            if (await CalbedexUtil.GetCurrentPage().DisplayAlert(title, message, L.T("Always allow"), L.T("Don't allow")))
            {
                FileOfflineManager.MobileDataDownloadEnabled = true;
            }
        }

        /// <summary>
        /// Chooses the page in order of precedence: drawing, then image, then PDF, then the
        /// information page. For example, an image file with a DrawingID opens a DrawingPage, not
        /// the gallery.
        /// </summary>
        public static Page GetFilePage(this APP_FileStoreFile file, bool modal = true, List<GalleryItem> relatedGalleryItems = null)
        {
            var fileClass = file.GetFileClass();
            var fileType = file.GetFileType();

            if (file.DrawingID != null)
                return new DrawingPage(new Field.Models.TaskFilter(), file.DrawingID.Value, false, false, file, false);

            if (fileClass == FileClass.Image)
                return GetGalleryPage(file, modal, relatedGalleryItems ?? new List<GalleryItem>() { GetGalleryItem(file) });
            if (fileType == FileType.Pdf)
                return GetPDFPage(file, modal);

            return new FileInfoPage(file, modal);
        }

        static Page GetGalleryPage(APP_FileStoreFile file, bool modal, List<GalleryItem> galleryItems)
        {
            // Modal pages get an X close, a white info icon and light status-bar content.
            // Non-modal pages get a back close, a black icon and dark content.
            var pageStyle = modal ? PageStyle.Modal : PageStyle.Normal;
            var closeStyle = modal ? CloseStyle.X : CloseStyle.Backwards;
            var infoToolbarItem = new ToolbarItem
            {
                Icon = modal ? "InfoWhite.png" : "InfoBlack.png",
                Command = new ClickCommand(InfoClicked)
            };

            var toolbarItems = new List<ToolbarItem> { infoToolbarItem };

            var page = new GalleryPage(file.GetURL(), galleryItems, toolbarItems, pageStyle, closeStyle);
            page.SetStatusBarStyleiOS(pageStyle == PageStyle.Modal
                ? ContentPageExtensions.StatusBarStyleiOSEnum.LightContent
                : ContentPageExtensions.StatusBarStyleiOSEnum.DarkContent);
            return page;
        }

        static void InfoClicked(object sender)
        {
            // Information is taken from the gallery's current item, so it matches the image the
            // user has moved to, not the one the gallery opened with.
            var viewModel = (GalleryViewModel)((GalleryPage)sender).BindingContext;
            InfoClicked(viewModel.CurrentItem.Data as APP_FileStoreFile);
        }

        static void InfoClicked(APP_FileStoreFile file)
        {
            var page = new FileInfoPage(file, true) as Page;
            // The information page is wrapped in a navigation page and pushed modally over
            // whatever page is current.
            Common.Utilities.CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }

        static Page GetPDFPage(APP_FileStoreFile file, bool modal) =>
            new PDFViewerPage(new FileStorePDFViewerViewModel(file), modal, new ExtendedToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                Icon = "Info.png",
                Command = new ClickCommand(() => InfoClicked(file)),
            });


        /// <summary>
        /// The mode tuple holds the Files, Published and Shared flags; it is true only when Files
        /// alone is on, e.g. (true,false,false).
        /// </summary>
        internal static bool IsFilesOnlyMode(ValueTuple<bool, bool, bool> mode) => mode.Item1 && !mode.Item2 && !mode.Item3;

        public static void MigrateOfflineFiles(ProjectItem oldProject, ProjectItem newProject)
        {
            if (oldProject == null || newProject == null)
                return;

            var settings = ProjectCache.Instance.Settings;
            var oldMode = (oldProject.FilesEnabled, oldProject.PublishedFilesEnabled, oldProject.SharedFilesEnabled);
            var newMode = (newProject.FilesEnabled, newProject.PublishedFilesEnabled, newProject.SharedFilesEnabled);

            // Lists are moved only when the mode leaves or enters files-only. For example,
            // (true,false,false) to (true,true,false) moves the Files selections into the
            // Published lists and empties the Files lists, leaving the Shared lists as they are.
            // Other changes, such as (true,true,false) to (true,true,true), move nothing but still
            // save and fire.
            if (oldMode != newMode)
            {
                if (IsFilesOnlyMode(oldMode))
                {
                    var fileIDs = settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.Files);
                    settings.OfflineFileStorePublishedAreaFileIDs = fileIDs;
                    settings.OfflineFileStoreAreaFileIDs = new List<int>();

                    var folderIDs = settings.GetOfflineFileStoreFolderIDs(APP_FileStoreFolderTypeEnum.Files);
                    settings.OfflineFileStorePublishedFolderIDs = folderIDs;
                    settings.OfflineFileStoreFolderIDs = new List<int>();
                }
                else if (IsFilesOnlyMode(newMode))
                {
                    var fileIDs = new List<int>();
                    fileIDs.AddRange(settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.Files));
                    fileIDs.AddRange(settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.PublishedFiles));
                    fileIDs.AddRange(settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.SharedFiles));
                    // Distinct keeps an ID that was selected in several areas only once after the
                    // merge.
                    fileIDs = fileIDs.Distinct().ToList();

                    settings.OfflineFileStoreAreaFileIDs = fileIDs;
                    settings.OfflineFileStorePublishedAreaFileIDs = new List<int>();
                    settings.OfflineFileStoreSharedAreaFileIDs = new List<int>();

                    var folderIDs = new List<int>();
                    folderIDs.AddRange(settings.GetOfflineFileStoreFolderIDs(APP_FileStoreFolderTypeEnum.Files));
                    folderIDs.AddRange(settings.GetOfflineFileStoreFolderIDs(APP_FileStoreFolderTypeEnum.PublishedFiles));
                    folderIDs.AddRange(settings.GetOfflineFileStoreFolderIDs(APP_FileStoreFolderTypeEnum.SharedFiles));
                    folderIDs = folderIDs.Distinct().ToList();

                    settings.OfflineFileStoreFolderIDs = folderIDs;
                    settings.OfflineFileStorePublishedFolderIDs = new List<int>();
                    settings.OfflineFileStoreSharedFolderIDs = new List<int>();
                }

                // Settings are saved before Fire so the change works from the stored selections.
                settings.Save();
                FileOfflineManager.Instance.Fire();
            }
        }

        public static FolderPage GetFileStoreFilePickerPage(IEnumerable<DocumentFile> attachments, Action<List<DocumentFile>> finish)
        {
            // Only attachments that already come from the file store are checked; other
            // attachments are ignored.
            var areaFileRevisionIDs = attachments
                .Where(f => f.Data is FileStoreAttachment)
                .Select(f => ((FileStoreAttachment)f.Data).AreaFileRevisionID)
                .ToList();

            // Filter is handed to the picker page. A revision that is already attached raises an
            // alert and returns false. Otherwise it passes one new read-only, deletable
            // DocumentFile to finish and returns true.
            bool Filter(APP_FileStoreFile file)
            {
                // The ID list is captured once when the page is built, so it reflects the
                // attachments passed in at that point.
                if (areaFileRevisionIDs.Any(r => r == file.AreaFileRevisionID))
                {
                    AppUtils.DisplayAlert("",
                        Common.Utilities.L.T("The file has already been attached to this registration."));
                    return false;
                }

                var doc = new DocumentFile
                {
                    Caption = file.Filename,
                    OriginalPath = file.GetURL(),
                    ThumbnailPath = file.ThumbnailURL,
                    IsDeletable = true,
                    IsEditable = false,
                    Data = FileStoreAttachment.From(file.AreaFileRevisionID),
                    OverlayImage = "FileStoreGray.png",
                };

                finish(new[] { doc }.ToList());

                return true;
            }

            // The picker always opens in the Files area.
            return new FolderPage(APP_FileStoreFolderTypeEnum.Files, null, Filter);
        }

        public static void ResetBox(int projectID)
        {
            // clear caches
            ProjectCache.Instance.FileStoreFolder.Clear();
            // Folder caches for all three areas are cleared, along with distribution lists and
            // version sets.
            ProjectCache.Instance.FileStorePublishedFolder.Clear();
            ProjectCache.Instance.FileStoreSharedFolder.Clear();
            ProjectCache.Instance.FileStoreDistributionLists.Clear();
            ProjectCache.Instance.FileStoreVersionSets.Clear();
            // The file cache is looked up by the given project ID, while the other caches come
            // straight from ProjectCache.
            ProjectCache.Instance.GetFileStoreFileCache(projectID).Clear();

            DataCache.Instance.RemoveAll();
            TileEngine.TileProvider.TileCache.Instance.RemoveAll();
            Common.Utilities.ParallelDownloader.CleanTempFiles(true);
            // Any exception from deleting the tile folder is swallowed, for example when the
            // folder does not exist, so the remaining cleanup still runs.
            try { System.IO.Directory.Delete(DrawingUtilities.GetLocalTilePath(), true); }
            catch (Exception) { }

            // BIM cache deletion errors are swallowed in the same way, so ResetBox itself does not
            // throw from this step.
            try { Common.BimEngine.Loader.DeleteAllCache(); }
            catch (Exception) { }
        }
    }
}
