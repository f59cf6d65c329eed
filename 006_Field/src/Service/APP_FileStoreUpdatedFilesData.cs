/*
 * Request for changed files. It carries three enable flags (plain, published, shared), the file
 * revisions the sender already has, and per-category folder and file ID lists, plus per-list ID
 * groups for distribution lists and version sets. Its categories mirror the lists in
 * APP_FileStoreUpdatedFiles.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// File store updated files data.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreUpdatedFilesData
    {
        #region Fields
        /// <summary>
        /// Members marked IsRequired false fall back to false or null when a sender leaves them
        /// out.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool FilesEnabled { get; set; }
        [DataMember(IsRequired = false)]
        public bool PublishedFilesEnabled { get; set; }
        [DataMember(IsRequired = false)]
        public bool SharedFilesEnabled { get; set; }
        public List<APP_FileStoreFileReference> ExistingFiles { get; set; }
        public List<int> FolderIDs { get; set; }
        [DataMember(IsRequired = false)]
        public List<int> AreaFileIDs { get; set; }
        public List<int> PublishedFolderIDs { get; set; }
        [DataMember(IsRequired = false)]
        public List<int> PublishedAreaFileIDs { get; set; }
        [DataMember(IsRequired = false)]
        public List<int> SharedFolderIDs { get; set; }
        [DataMember(IsRequired = false)]
        public List<int> SharedAreaFileIDs { get; set; }
        /// <summary>
        /// Each entry pairs one ListID with the AreaFileIDs for that list.
        /// </summary>
        public List<APP_FileStoreUpdatedFilesFileList> DistributionListFiles { get; set; }
        public List<APP_FileStoreUpdatedFilesFileList> VersionSetFiles { get; set; }
        #endregion
    }
}
