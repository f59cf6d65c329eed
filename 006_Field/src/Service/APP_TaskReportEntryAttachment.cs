/*
 * Describes one attachment of a report entry by its ID, data and file URLs, thumbnail, caption,
 * version details and an optional creation date.
 */
using System;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReportEntryAttachment
    {
        public string DataUrl { get; set; }

        public int ID { get; set; }

        public string RemoteFileUrl { get; set; }

        public string ThumbnailUrl { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// NewVersionFileURL belongs with this flag, but nothing here checks that the URL is set
        /// when the flag is true.
        /// </summary>
        public bool NewVersionAvailable { get; set; }

        public string NewVersionFileURL { get; set; }

        public int? AreaFileRevisionID { get; set; }

        public DateTime? CreationDate { get; set; }
    }
}
