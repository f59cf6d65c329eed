namespace Common.Models
{
    /// <summary>
    /// A file attached to a report entry. A file from the file store keeps its revision ID and
    /// may have a newer version.
    /// </summary>
    public class ReportAttachment
    {
        public string Title { get; set; }
        public string FileURL { get; set; }
        public string ThumbnailURL { get; set; }
        public int? FileStoreAreaFileRevisionID { get; set; }
        public bool NewVersionAvailable { get; set; }
        public string NewVersionFileURL { get; set; }

        /// <summary>
        /// True for a file that comes from the file store.
        /// </summary>
        public bool IsBoxFile => FileStoreAreaFileRevisionID.HasValue;
    }
}
