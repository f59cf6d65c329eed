// Stands in for the app's servers: a user's own draft of a task on a project (SaveDraft3), kept until it is sent as a
// task or deleted.
using System;
using Field.Service;

namespace FieldServer
{
	public class ServerDraft
	{
		public int ID;
		public string Guid;
		public ServerUser Owner;
		public ServerProject Project;
		public APP_PostTask Task;
		public DateTime Modified;
	}
}
