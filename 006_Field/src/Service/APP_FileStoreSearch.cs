/*
 * Search result that holds the matching file store files as one list.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreSearch
	{
		#region Fields
		public List<APP_FileStoreFile> Files { get; set; }
		#endregion
	}
}
