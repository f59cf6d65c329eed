// Stands in for the app's service: announcements, the project's user groups (listing, adding users), a role's
// responsible people, the user's profile, diagnostic files sent from the More page (BackupFile2), and the viewer
// product's (FreeBim) users, invitations, promotion and trial requests.
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class FieldService
	{
		#region Announcements

		public ResponseAPP_Announcement GetAnnouncement(int announcementID)
		{
			var announcement = project.Announcements.FirstOrDefault(a => a.ID == announcementID) ?? throw new CommandFailure(InvalidInput, "unknown announcement " + announcementID);
			return new ResponseAPP_Announcement { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = announcement };
		}

		public ResponseListAPP_Announcement GetActiveAnnouncements()
		{
			return new ResponseListAPP_Announcement
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = project.Announcements.Where(a => a.IsActive).OrderByDescending(a => a.CreatedDate).ToList(),
			};
		}

		#endregion

		#region Groups

		public ResponseListAPP_Group GetGroups()
		{
			return new ResponseListAPP_Group { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.Groups.Select(AppGroup).ToList() };
		}

		/// <summary>
		/// Adds project members to a group the caller is an admin of. No one here needs a licence bought first.
		/// </summary>
		public ResponseAddUserResult AddGroupUsers(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
		{
			return new ResponseAddUserResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_GroupAddUserResult { Group = AddToGroup(siteUserIDs, groupID, groupType), UsersRequiredLicenses = new List<int>() },
			};
		}

		public ResponseAPP_Group AddGroupUsersWithLicenses(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
		{
			return new ResponseAPP_Group { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = AddToGroup(siteUserIDs, groupID, groupType) };
		}

		APP_Group AddToGroup(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
		{
			var group = project.Groups.FirstOrDefault(g => g.ID == groupID && g.Type == groupType) ?? throw new CommandFailure(InvalidInput, "unknown group " + groupID);
			if (!group.Admins.Contains(member))
				throw new CommandFailure(AccessViolation, "not an admin of " + group.Name);
			foreach (var id in siteUserIDs ?? new List<int>())
			{
				var added = project.Members.FirstOrDefault(m => m.SiteUserID == id) ?? throw new CommandFailure(InvalidInput, "unknown site user " + id);
				if (!group.Members.Contains(added))
					group.Members.Add(added);
			}
			return AppGroup(group);
		}

		APP_Group AppGroup(ServerGroup group)
		{
			return new APP_Group
			{
				ID = group.ID,
				Name = group.Name,
				Type = group.Type,
				Users2 = group.Members.Select(m => AddressBookUser(m, group.Admins.Contains(m))).ToList(),
				CanAddUsers = group.Admins.Contains(member),
				IsGroupAdmin = group.Admins.Contains(member),
				GroupAdminSiteUserIDs = group.Admins.Select(m => m.SiteUserID).ToList(),
			};
		}

		static APP_AddressBookUser AddressBookUser(ProjectMember member, bool admin)
		{
			return new APP_AddressBookUser
			{
				UserGuid = member.User.Guid,
				SiteUserID = member.SiteUserID,
				IsAdmin = admin,
				Name = member.User.DisplayName,
				Email = member.User.Email,
				Phone = member.User.Phone,
				Company = member.User.Company?.Name,
				Active = true,
			};
		}

		/// <summary>
		/// The people on a role: the members on it, and the groups they are in.
		/// </summary>
		public ResponseAPP_ResponsibleDetails GetResponsibleDetails(int roleID)
		{
			var role = project.Role(roleID) ?? throw new CommandFailure(InvalidInput, "unknown role " + roleID);
			var onRole = project.Members.Where(m => m.Role == role).ToList();
			APP_ResponsibleDetailsUser Person(ProjectMember m) => new APP_ResponsibleDetailsUser
			{
				SiteUserID = m.SiteUserID,
				Name = m.User.DisplayName,
				Company = m.User.Company?.Name,
				Email = m.User.Email,
				Phone = m.User.Phone,
				IsConfirmed = true,
				IsResponsible = m == onRole[0],
			};
			return new ResponseAPP_ResponsibleDetails
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ResponsibleDetails
				{
					Groups = project.Groups.Where(g => g.Members.Any(onRole.Contains))
						.Select(g => new APP_ResponsibleDetailsGroup { ID = g.ID, Name = g.Name, Users = g.Members.Where(onRole.Contains).Select(Person).ToList() }).ToList(),
					Users = onRole.Select(Person).ToList(),
				},
			};
		}

		#endregion

		#region Profile

		public ResponseUserProfileData GetUserProfile()
		{
			var settings = user.Profile;
			return new ResponseUserProfileData
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new UserProfileData
				{
					FirstName = user.FirstName,
					LastName = user.LastName,
					Company = user.CompanyName ?? user.Company?.Name,
					Phone = user.Phone ?? "",
					PhoneRequired = true,
					Language = user.Language,
					LanguagePerProject = settings.LanguagePerProject,
					ProjectLanguage = project.LanguageID,
					Languages = Data.Languages.ToList(),
					NewTaskEmail = settings.NewTaskEmail,
					DailyTaskSummaryEmail = settings.DailyTaskSummaryEmail,
					BoxFileChangesSummaryEmail = settings.BoxFileChangesSummaryEmail,
					MarketingConsent = settings.MarketingConsent,
					MarketingConsentBody = "News about the product by e-mail.",
					AvailableModules = project.Modules.ToList(),
				},
			};
		}

		/// <summary>
		/// Keeps the profile: the name and phone are required, the language one the service offers.
		/// </summary>
		public RemoteResponse CommitUserProfile(UserProfileData data)
		{
			if (data == null)
				throw new CommandFailure(InvalidInput, "no profile");
			if (string.IsNullOrWhiteSpace(data.FirstName) || string.IsNullOrWhiteSpace(data.LastName) || string.IsNullOrWhiteSpace(data.Phone))
				throw new CommandFailure(InvalidInput, "the first name, last name and phone are required");
			if (!string.IsNullOrEmpty(data.Language) && !Data.Languages.Any(l => l.LanguageID == data.Language))
				throw new CommandFailure(InvalidInput, "unknown language " + data.Language);
			user.FirstName = data.FirstName.Trim();
			user.LastName = data.LastName.Trim();
			user.Phone = data.Phone.Trim();
			user.CompanyName = data.Company;
			if (!string.IsNullOrEmpty(data.Language))
				user.Language = data.Language;
			user.Profile.LanguagePerProject = data.LanguagePerProject;
			user.Profile.NewTaskEmail = data.NewTaskEmail;
			user.Profile.DailyTaskSummaryEmail = data.DailyTaskSummaryEmail;
			user.Profile.BoxFileChangesSummaryEmail = data.BoxFileChangesSummaryEmail;
			user.Profile.MarketingConsent = data.MarketingConsent;
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		#endregion

		#region Diagnostics

		/// <summary>
		/// Keeps a file the app sends as diagnostic data (logs, databases, the outbox) under the folder it names.
		/// </summary>
		[AnyProject]
		public RemoteResponse BackupFile2(string folderName, string fileName, byte[] fileBytes)
		{
			if (string.IsNullOrWhiteSpace(fileName) || fileBytes == null)
				throw new CommandFailure(InvalidInput, "no file");
			Data.Backups.Add(new ServerBackup { User = user, FolderName = folderName, FileName = fileName, Data = fileBytes, Received = DateTime.UtcNow });
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		#endregion

		#region Viewer product (FreeBim)

		/// <summary>
		/// The project's users (those in the Administrator group as its admins) and the people invited who have not
		/// joined yet (not active).
		/// </summary>
		public ResponseListAPP_AddressBookUser GetFreeBimProjectUsers2()
		{
			var admins = project.Groups.Where(g => g.Type == GroupsTypeEnum.Administrator).SelectMany(g => g.Members).ToList();
			var users = project.Members.Select(m => AddressBookUser(m, admins.Contains(m))).ToList();
			foreach (var listed in users)
				listed.IsProjectResponsible = listed.SiteUserID == project.Members[0].SiteUserID;
			users.AddRange(project.Invitations.Select(email => new APP_AddressBookUser { Name = email, Email = email, Active = false }));
			return new ResponseListAPP_AddressBookUser { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = users };
		}

		public RemoteResponse InviteFreeBimUser(string invitationEmail)
		{
			var email = invitationEmail?.Trim();
			if (string.IsNullOrEmpty(email) || !email.Contains('@'))
				throw new CommandFailure(InvalidInput, "not an e-mail address: " + invitationEmail);
			if (project.Members.Any(m => string.Equals(m.User.Email, email, StringComparison.OrdinalIgnoreCase)))
				throw new CommandFailure(InvalidInput, email + " is already on the project");
			if (!project.Invitations.Contains(email, StringComparer.OrdinalIgnoreCase))
				project.Invitations.Add(email);
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		public ResponseAPP_FreeBimPromotion GetFreeBimPromotion()
		{
			return new ResponseAPP_FreeBimPromotion { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = Data.Promotion };
		}

		public ResponseListString GetCountriesForTrialRequest()
		{
			return new ResponseListString { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = Data.TrialCountries.ToList() };
		}

		public RemoteResponse SendFreeBimPromotionRequest(APP_FreeBimPromotionRequest request)
		{
			if (string.IsNullOrWhiteSpace(request?.Email))
				throw new CommandFailure(InvalidInput, "no e-mail address");
			if (!string.IsNullOrEmpty(request.Country) && !Data.TrialCountries.Contains(request.Country))
				throw new CommandFailure(InvalidInput, "unknown country " + request.Country);
			Data.PromotionRequests.Add(request);
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		#endregion
	}
}
