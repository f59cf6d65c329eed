// Stands in for the app's servers: a file the app sent as diagnostic data (BackupFile2): the folder and name it gave,
// who sent it and its bytes.
using System;

namespace FieldServer
{
	public class ServerBackup
	{
		public ServerUser User;
		public string FolderName;
		public string FileName;
		public byte[] Data;
		public DateTime Received;
	}
}
