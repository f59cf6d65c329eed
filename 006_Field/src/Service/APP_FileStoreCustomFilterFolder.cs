/*
 * Named folder of custom file store filters; the folder result's CustomFilterFolders list holds
 * these.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreCustomFilterFolder
	{
		#region Fields
		public string Name { get; set; }
		public List<APP_FileStoreCustomFilter> Filters { get; set; }
		#endregion
	}
}
