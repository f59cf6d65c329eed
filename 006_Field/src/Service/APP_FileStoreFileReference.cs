/*
 * Minimal reference to a file revision by AreaFileID and AreaFileRevisionID; the updated-files
 * request sends these in its ExistingFiles list.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreFileReference
	{
        #region Fields
        [DataMember(IsRequired = false)]
		public int AreaFileID { get; set; }
        [DataMember(IsRequired = false)]
		public int AreaFileRevisionID { get; set; }
		#endregion
	}
}
