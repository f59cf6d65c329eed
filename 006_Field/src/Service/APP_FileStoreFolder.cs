/*
 * Folder node in the file store tree. ParentID links to the parent folder and is null when there
 * is none, and the node also carries read/write flags, a file count, a size and a folder type.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreFolder
	{
		#region Fields
		public int ID { get; set; }
		public string Name { get; set; }
		public string Detail { get; set; }
		public int? ParentID { get; set; }
		public bool CanReadFiles { get; set; }
		public bool CanWriteFiles { get; set; }
		public int FileCount { get; set; }
		public double Size { get; set; }
		public bool ContainsFiles { get; set; }
		public APP_FileStoreFolderTypeEnum FolderType { get; set; }
		#endregion
	}
}
