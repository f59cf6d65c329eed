// Stands in for the app's servers: a user group of a project: its type, members and admins.
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerGroup
	{
		public int ID;
		public string Name;
		public GroupsTypeEnum Type;
		public List<ProjectMember> Members = new List<ProjectMember>();
		public List<ProjectMember> Admins = new List<ProjectMember>();
	}
}
