// Stands in for the app's servers: a folder of a project's file store (under a parent, or a root), and who may write in it.
namespace FieldServer
{
	public class ServerFolder
	{
		public int ID;
		public string Name;
		public ServerFolder Parent;
		public bool CanWrite = true;
	}
}
