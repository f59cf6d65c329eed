// Stands in for the app's servers: a project: its members and roles, the task types it offers, its announcements,
// tasks, drafts and daily logs.
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class ServerProject
	{
		public int ID;
		public string Name;
		public string Number;
		public string LanguageID = "en";
		public DateTime Created;
		public List<CalbedexFieldModuleEnum> Modules = new List<CalbedexFieldModuleEnum>();
		public List<ServerRole> Roles = new List<ServerRole>();
		public List<ProjectMember> Members = new List<ProjectMember>();
		public List<APP_TaskTemplate> TaskTemplates = new List<APP_TaskTemplate>();
		public List<APP_Announcement> Announcements = new List<APP_Announcement>();
		public List<ServerTask> Tasks = new List<ServerTask>();
		public List<ServerDraft> Drafts = new List<ServerDraft>();
		public List<ServerDailyLog> DailyLogs = new List<ServerDailyLog>();

		public ProjectMember Member(ServerUser user) => Members.FirstOrDefault(m => m.User == user);

		public ServerRole Role(int roleID) => Roles.FirstOrDefault(r => r.ID == roleID);
	}
}
