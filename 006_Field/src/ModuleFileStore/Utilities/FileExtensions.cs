/*
 * Extension methods for file-store files, folders and folder types. Most file methods forward to
 * FileStoreUtilities. UpdateDetail builds the display line itself from the file's size and upload
 * time. Folder names fall back to the localized root name of the folder type when the folder is
 * missing or sits at the root.
 */
using Common.Models;
using Common.Utilities;
using Field.Service;
using Xamarin.Forms;

namespace Field.ModuleFileStore.Utilities
{
    /// <summary>
    /// Pairs a file's download URL with the file name to keep for it.
    /// </summary>
    public class URLRequest
    {
        public string URL;
        public string OriginalFileName;
    }

    public static class FileExtensions
    {
        public static FileType GetFileType(this APP_FileStoreFile file) => FileStoreUtilities.GetFileType(file);
        public static FileClass GetFileClass(this APP_FileStoreFile file) => FileStoreUtilities.GetFileClass(file);
        public static string GetIcon(this APP_FileStoreFile file) => FileStoreUtilities.GetIcon(file);
        public static string GetURL(this APP_FileStoreFile file) => FileStoreUtilities.GetURL(file);
        public static URLRequest GetURLRequest(this APP_FileStoreFile file) => FileStoreUtilities.GetURLRequest(file);

        public static void UpdateDetail(this APP_FileStoreFile file)
        {
            // Detail becomes the size string and the formatted upload-time difference, joined by a
            // middle dot.
            var uploaded = file.Uploaded.FormatDateDifferenceDetailed();
            file.Detail = $"{file.SizeString} · {uploaded}";
        }
    }

    public static class FolderExtensions
    {
        public static string GetName(this APP_FileStoreFolder folder, APP_FileStoreFolderTypeEnum? fallbackFolderType = null)
        {
            // With no folder, the fallback type's root name is used, or the localized "Files" when
            // no fallback type is given.
            if (folder == null)
                return fallbackFolderType?.GetRootFolderName() ?? L.T("Files");

            // A null, zero or negative ParentID marks a root folder, so its type's name is shown
            // instead of its stored Name.
            if (folder.ParentID == null || folder.ParentID <= 0)
                return folder.FolderType.GetRootFolderName();

            return folder.Name;
        }
    }

    public static class FolderTypeExtensions
    {
        /// <summary>
        /// Only these three folder types count as file folders; any other value gives false.
        /// </summary>
        public static bool IsFileFolder(this APP_FileStoreFolderTypeEnum folderType) =>
            folderType == APP_FileStoreFolderTypeEnum.Files ||
            folderType == APP_FileStoreFolderTypeEnum.PublishedFiles ||
            folderType == APP_FileStoreFolderTypeEnum.SharedFiles;

        public static string GetRootFolderName(this APP_FileStoreFolderTypeEnum folderType)
        {
            switch (folderType)
            {
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                    return L.T("Published files");
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    return L.T("Shared files");
                case APP_FileStoreFolderTypeEnum.Files:
                // Any folder type not matched above also gets the "Files" name.
                default:
                    return L.T("Files");
            }
        }
    }
}
