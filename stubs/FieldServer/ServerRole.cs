// Stands in for the app's servers: a role on a project (a company's part in it); tasks are created for one role and
// given to another.
namespace FieldServer
{
	public class ServerRole
	{
		public int ID;
		public string Name;
		public ServerCompany Company;
	}
}
