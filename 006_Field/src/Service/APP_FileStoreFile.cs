/*
 * Describes one file store file revision and is reused by search, landing, dashboard and
 * updated-files lists. It holds IDs, names and texts, URLs, size, upload time, folder placement,
 * version and author.
 */
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FileStoreFile
	{
		#region Fields
		public int AreaFileID { get; set; }
		public int AreaFileRevisionID { get; set; }
		public string Filename { get; set; }
		public string Caption { get; set; }
		public string Description { get; set; }
		public string Detail { get; set; }
		public string DownloadURL3 { get; set; }
		public string ThumbnailURL { get; set; }
		public string SizeString { get; set; }
		/// <summary>
		/// FileSize is the raw byte count and SizeString is a separate display string; this class
		/// does not keep the two in step.
		/// </summary>
		public long FileSize { get; set; } // in bytes
		public DateTime Uploaded { get; set; }
		public int FolderID { get; set; }
		/// <summary>
		/// Null when the file has no drawing; ListID and ViewID below are likewise null when unset.
		/// </summary>
		public int? DrawingID { get; set; }
		public int Version { get; set; }
		public APP_FileStoreFolderTypeEnum FolderType { get; set; }
		public int? ListID { get; set; }
		public int? ViewID { get; set; }
		public string FolderPath { get; set; }
		public string Author { get; set; }
		#endregion
	}
}
