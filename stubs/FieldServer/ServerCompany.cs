// Stands in for the app's servers: a company the server holds (users and roles belong to one).
namespace FieldServer
{
	public class ServerCompany
	{
		public int ID;
		public string Name;
	}
}
