// Stands in for the app's servers: everything the server holds, in memory: companies, users, their sessions and
// logins in progress, projects with their roles, members, task types, announcements and tasks, uploaded files. Seed() gives the
// small start every run and test begins with.
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;
using Field.Utilities;

namespace FieldServer
{
	public partial class ServerData
	{
		/// <summary>The seed's user and the password the login page takes for them.</summary>
		public const string UserEmail = "jane@example.test";
		public const string UserPassword = "site-password";

		public readonly List<ServerCompany> Companies = new List<ServerCompany>();
		public readonly List<ServerUser> Users = new List<ServerUser>();
		public readonly List<ServerProject> Projects = new List<ServerProject>();
		/// <summary>Session auth → user.</summary>
		public readonly Dictionary<string, ServerUser> Sessions = new Dictionary<string, ServerUser>();
		/// <summary>Temporary session token → login in progress.</summary>
		public readonly Dictionary<string, LoginRequest> LoginRequests = new Dictionary<string, LoginRequest>();
		/// <summary>Binary store slot Guid → slot (and the file uploaded into it).</summary>
		public readonly Dictionary<string, UploadSlot> UploadSlots = new Dictionary<string, UploadSlot>();

		int nextTaskID = 5000;
		int nextDraftID = 700;

		public ServerUser FindUser(string email)
		{
			return Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		public ServerUser FindSession(string auth)
		{
			return auth != null && Sessions.TryGetValue(auth, out var user) ? user : null;
		}

		public string OpenSession(ServerUser user)
		{
			var auth = "auth-" + Guid.NewGuid().ToString("N");
			Sessions[auth] = user;
			return auth;
		}

		public ServerProject FindProject(int projectID) => Projects.FirstOrDefault(p => p.ID == projectID);

		public IEnumerable<ServerProject> ProjectsOf(ServerUser user) => Projects.Where(p => p.Member(user) != null);

		public int NextTaskID() => ++nextTaskID;

		public int NextDraftID() => ++nextDraftID;

		/// <summary>
		/// One company; the user Jane (UserEmail / UserPassword) on two projects; the demo user, whose session is the
		/// app's demo auth, on the second project only. Each project has a site-management role (the members') and a
		/// subcontractor's role (the daily logs' work package, with the electrician Erik), one task type and one announcement.
		/// </summary>
		public static ServerData Seed()
		{
			var data = new ServerData();
			var created = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);

			var company = new ServerCompany { ID = 1, Name = "Example Builders" };
			var subcontractor = new ServerCompany { ID = 2, Name = "Example Electric" };
			data.Companies.Add(company);
			data.Companies.Add(subcontractor);

			var jane = new ServerUser { ID = 101, Guid = "9f1c2d3e-0000-4000-8000-000000000101", Email = UserEmail, FirstName = "Jane", LastName = "Builder", Phone = "+45 1234 5678", Company = company, Created = created };
			jane.SetPassword(UserPassword);
			var demo = new ServerUser { ID = FreeBIMUtilities.DemoUserID, Guid = "9f1c2d3e-0000-4000-8000-000000013405", Email = FreeBIMUtilities.DemoUserEmail, FirstName = "Demo", LastName = "User", Company = company, Created = created };
			var electrician = new ServerUser { ID = 102, Guid = "9f1c2d3e-0000-4000-8000-000000000102", Email = "erik@electric.example.test", FirstName = "Erik", LastName = "Volt", Phone = "+45 2345 6789", Company = subcontractor, Created = created };
			data.Users.Add(jane);
			data.Users.Add(demo);
			data.Users.Add(electrician);
			// The demo user logs in without the user service: the app sends its demo auth straight away.
			data.Sessions[FreeBIMUtilities.DemoUserAuth] = demo;

			data.Projects.Add(SeedProject(1001, "Harbour Offices", "HO-01", company, subcontractor, created, electrician, jane));
			data.Projects.Add(SeedProject(1002, "School Extension", "SE-02", company, subcontractor, created, electrician, jane, demo));
			SeedLocations(data);
			SeedForms(data);
			SeedFiles(data);
			SeedCaptures(data);
			SeedElementFilters(data);
			return data;
		}

		// Each area of the server adds its part of the seed in a file of its own.
		static partial void SeedLocations(ServerData data);
		static partial void SeedForms(ServerData data);
		static partial void SeedFiles(ServerData data);
		static partial void SeedCaptures(ServerData data);
		static partial void SeedElementFilters(ServerData data);

		static ServerProject SeedProject(int id, string name, string number, ServerCompany company, ServerCompany subcontractor, DateTime created, ServerUser electrician, params ServerUser[] members)
		{
			var project = new ServerProject { ID = id, Name = name, Number = number, Created = created };
			project.Modules.Add(CalbedexFieldModuleEnum.Field);
			project.Modules.Add(CalbedexFieldModuleEnum.QualityAssurance);
			project.Modules.Add(CalbedexFieldModuleEnum.DailyLog);
			var management = new ServerRole { ID = id * 10 + 1, Name = "Site management", Company = company };
			var electric = new ServerRole { ID = id * 10 + 2, Name = "Electrical works", Company = subcontractor };
			project.Roles.Add(management);
			project.Roles.Add(electric);
			int siteUserID = id * 100;
			foreach (var user in members)
				project.Members.Add(new ProjectMember { User = user, SiteUserID = ++siteUserID, Role = management });
			project.Members.Add(new ProjectMember { User = electrician, SiteUserID = ++siteUserID, Role = electric });
			project.TaskTemplates.Add(new APP_TaskTemplate
			{
				ID = id * 10 + 1,
				TypeID = 1,
				Name = "Defect",
				Prefix = "DEF",
				IsActive = true,
				HasLocation = true,
				HasDeadline = true,
				DeadlineMinDays = 0,
				DefaultDescription = "",
			});
			project.Announcements.Add(new APP_Announcement
			{
				ID = id * 10 + 1,
				Title = "Welcome to " + name,
				Description = "Site induction every Monday at 7:30.",
				CreatedDate = created,
				CreatedString = created.ToString("yyyy-MM-dd"),
				IsActive = true,
			});
			return project;
		}
	}
}
