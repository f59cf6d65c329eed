/*
 * Named custom filter in the file store, which refers to a view by ViewID.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreCustomFilter
	{
		#region Fields
		public string Name { get; set; }
		public int ViewID { get; set; }
		#endregion
	}
}
