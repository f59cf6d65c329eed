// Stands in for the app's servers: a file in a project's file store: its folder, name and caption, latest revision,
// who uploaded it when, and its bytes (served at files/<guid>, as the binary store's files are).
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerFile
	{
		public int ID;
		public int RevisionID;
		public int Version = 1;
		public ServerFolder Folder;
		public string FileName;
		public string Caption;
		public string Description;
		public AssetTypeEnum Type = AssetTypeEnum.Document;
		public ServerUser Author;
		/// <summary>The sold unit the file was handed over with, or null.</summary>
		public int? SoldUnitID;
		public DateTime Uploaded;
		/// <summary>The slot in ServerData.UploadSlots that holds the bytes.</summary>
		public UploadSlot Content;
		/// <summary>The log entry of the last change (FileStoreGetLatestLogID).</summary>
		public int LogID;
		public List<APP_FileUploadProperty> Properties = new List<APP_FileUploadProperty>();
	}
}
