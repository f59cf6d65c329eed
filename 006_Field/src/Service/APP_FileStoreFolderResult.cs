/*
 * Folder listing result: regular folders, custom filter folders, and a LatestLogID integer
 * returned with them.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreFolderResult
	{
		#region Fields
		public int LatestLogID { get; set; }
		public List<APP_FileStoreFolder> Folders { get; set; }
		public List<APP_FileStoreCustomFilterFolder> CustomFilterFolders { get; set; }
		#endregion
	}
}
