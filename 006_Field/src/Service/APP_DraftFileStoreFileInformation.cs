/*
 * Record of one file attached to a draft: upload and revision IDs, the file name, and download and
 * thumbnail URL strings.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DraftFileStoreFileInformation
    {
        public int UploadID { get; set; }
        public int AreaFileRevisionID { get; set; }
        public string Filename { get; set; }
        public string DownloadURL3 { get; set; }
        public string ThumbnailURL { get; set; }
    }
}
