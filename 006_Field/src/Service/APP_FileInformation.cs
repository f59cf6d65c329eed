/*
 * Pairs one file store file record with its list of property values.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileInformation
	{
		#region Fields
		public APP_FileStoreFile File { get; set; }
		public List<PropertyValue> Properties { get; set; }
		#endregion
	}
}
