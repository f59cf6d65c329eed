namespace Common.Models.Checklist
{
    /// <summary>
    /// A file that explains a checklist template item.
    /// </summary>
    public class DescriptionFileBase
    {
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// The URL to fetch the file from.
        /// </summary>
        public virtual string GetFileUrl()
        {
            return FileUrl;
        }
    }
}
