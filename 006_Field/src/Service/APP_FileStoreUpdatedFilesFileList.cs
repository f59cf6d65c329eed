/*
 * Groups the AreaFileIDs that belong to one list, identified by ListID; the updated-files request
 * uses it for its distribution list and version set entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// File store updated files file list.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreUpdatedFilesFileList
	{
        #region Properties
        [DataMember(IsRequired = false)]
		public List<int> AreaFileIDs { get; set; }
		public int ListID { get; set; }
		#endregion
	}
}
