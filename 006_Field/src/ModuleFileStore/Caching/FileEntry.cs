/*
 * Turns a file-store record into a cache entry with flattened fields, a container ID chosen by
 * folder type, and a lowercase search string, keeping the record itself as the entry's data.
 */
using System;
using Field.Service;

namespace Field.ModuleFileStore.Caching
{
	internal class FileEntry : Common.Caching.CacheEntry<APP_FileStoreFile>
	{
		public int							 ContainerID { get; set; }
		public int							 AreaFileID { get; set; }
		public int							 AreaFileRevisionsID { get; set; }
		public int?							 DrawingID { get; set; }
		public DateTime?					 LastTouched { get; set; }
		public int							 FolderType { get; set; }
		public string						 SearchString { get; set; }
		public string						 DownloadURL { get; set; }

		public FileEntry()
		{
		}

		public FileEntry(APP_FileStoreFile file)
		{
			switch (file.FolderType)
			{
				case APP_FileStoreFolderTypeEnum.Files:
				case APP_FileStoreFolderTypeEnum.PublishedFiles:
				case APP_FileStoreFolderTypeEnum.SharedFiles:
					ContainerID = file.FolderID;
					break;
				case APP_FileStoreFolderTypeEnum.DistributionList:
				case APP_FileStoreFolderTypeEnum.VersionSet:
					// A missing list ID becomes 0, the same value as an undefined folder type.
					ContainerID = file.ListID.GetValueOrDefault();
					break;
				case APP_FileStoreFolderTypeEnum.Undefined:
					ContainerID = 0;
					break;
				default:
					// A folder type not handled above stops construction instead of caching an
					// entry with no container.
					throw new ArgumentOutOfRangeException("FolderType");
			}

			AreaFileID = file.AreaFileID;
			AreaFileRevisionsID = file.AreaFileRevisionID;
			DrawingID = file.DrawingID;
			FolderType = (int)file.FolderType;
			// Null parts join as empty text, so a file named "A.pdf" with no description or
			// caption yields "a.pdf  ".
			SearchString = (file.Filename + " " + file.Description + " " + file.Caption).ToLower();
			DownloadURL = file.DownloadURL3;
			Data = file;
		}
	}
}
