/*
 * Answer to an updated-files request. It has one file list per source (plain, published,
 * distribution list, version set), lists of updated files, removed files and removed folders, and
 * a cache flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreUpdatedFiles
	{
		#region Fields
        public List<APP_FileStoreFile> Files { get; set; }
		public List<APP_FileStoreFile> PublishedFiles { get; set; }
		public List<APP_FileStoreFile> DistributionListFiles { get; set; }
		public List<APP_FileStoreFile> VersionSetFiles { get; set; }
        /// <summary>
        /// These last four members are not required, so a payload that omits them leaves null lists
        /// and a false MustUpdateProjectCache.
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<APP_FileStoreFile> UpdatedFiles { get; set; }
        [DataMember(IsRequired = false)]
        public List<APP_FileStoreFile> RemovedFiles { get; set; }
        [DataMember(IsRequired = false)]
        public List<APP_FileStoreFolder> RemovedFolders { get; set; }
        [DataMember(IsRequired = false)]
        public bool MustUpdateProjectCache { get; set; }
		#endregion
	}
}
