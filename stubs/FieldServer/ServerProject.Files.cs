// Stands in for the app's servers: what a project adds for planning, the file store, groups and the viewer product:
// its activities, file store folders and files (and the file store's log), user groups and open invitations.
using System.Collections.Generic;

namespace FieldServer
{
	public partial class ServerProject
	{
		public List<ServerActivity> Activities = new List<ServerActivity>();
		public List<ServerFolder> Folders = new List<ServerFolder>();
		public List<ServerFile> Files = new List<ServerFile>();
		/// <summary>The file store's latest log entry; each change to a file is one more.</summary>
		public int FileLogID;
		public List<ServerGroup> Groups = new List<ServerGroup>();
		/// <summary>E-mail addresses invited to the project (InviteFreeBimUser) who have not joined.</summary>
		public List<string> Invitations = new List<string>();
	}
}
