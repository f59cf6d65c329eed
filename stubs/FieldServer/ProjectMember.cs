// Stands in for the app's servers: a user's place on a project: the site user the project knows them as, and their role.
namespace FieldServer
{
	public class ProjectMember
	{
		public ServerUser User;
		public int SiteUserID;
		public ServerRole Role;
	}
}
