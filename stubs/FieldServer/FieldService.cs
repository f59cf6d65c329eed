// Stands in for the app's service (Field.Service.FieldServiceMobileClient's server, EntryPoints/Mobile/
// FieldServiceMobile.aspx). Every command carries requestInfo (the session's auth), projectID and soldUnitID: the
// auth must be a session the server holds and the project one the user is a member of. The commands the app calls
// from login through the dashboard, the task list, sending a task and daily logs are served from ServerData (forms,
// plans and printing: FieldService.Forms.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Common.Utilities;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;

namespace FieldServer
{
	public partial class FieldService : RpcService
	{
		const uint InboxColor = 0xFFE53935;
		const uint OngoingColor = 0xFFFFB300;
		const uint ClosedColor = 0xFF43A047;

		readonly Func<string> serviceBaseUrl;

		ServerUser user;
		ServerProject project;
		ProjectMember member;
		int soldUnitID;

		public FieldService(ServerData data, Func<string> serviceBaseUrl) : base(data)
		{
			this.serviceBaseUrl = serviceBaseUrl;
		}

		protected override void BeginCommand(MethodInfo method, IReadOnlyDictionary<string, XElement> arguments)
		{
			var requestInfo = Read<BasicRequestInfo>(arguments, "requestInfo");
			user = Data.FindSession(requestInfo?.Session?.Auth) ?? throw new CommandFailure(UnknownAuthentication, "unrecognized auth");
			soldUnitID = Read<int>(arguments, "soldUnitID");
			project = null;
			member = null;
			if (method.GetCustomAttribute<AnyProjectAttribute>() != null)
				return;
			var projectID = Read<int>(arguments, "projectID");
			project = Data.FindProject(projectID);
			member = project?.Member(user);
			if (member == null)
				throw new CommandFailure(AccessViolation, "no access to project " + projectID);
		}

		#region Project

		public ResponseProject2 GetProject3()
		{
			return new ResponseProject2
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Project = ProjectItem(),
				UserLanguageID = user.Language,
				UseProjectLanguage = false,
				LanguageFile = LanguageFile(user.Language),
				TimeStamp = DateTime.UtcNow,
			};
		}

		/// <summary>
		/// The texts of a language: the app's own language file of it, with the help addresses (url:helpvideos,
		/// url:freebimsupport) at this server's help page.
		/// </summary>
		string LanguageFile(string languageID)
		{
			var help = serviceBaseUrl() + ServerHost.HelpPath;
			var texts = Language.GetEmbeddedResourceContent(typeof(FieldLanguageUtilities), "Field.Resources.LanguageFiles." + FieldLanguageUtilities.GetLanguageID(languageID) + ".txt");
			return "url:helpvideos\t" + help + "\nurl:freebimsupport\t" + help + "\n" + texts;
		}

		[AnyProject]
		public ResponseString GetProjectServiceBaseUrl(int requestedProjectID)
		{
			if (Data.FindProject(requestedProjectID)?.Member(user) == null)
				throw new CommandFailure(AccessViolation, "no access to project " + requestedProjectID);
			return new ResponseString { Result = RemoteResponseExecutionResultEnum.Success, Value = serviceBaseUrl() };
		}

		public ResponseAPP_ProjectConfiguration GetProjectConfiguration()
		{
			return new ResponseAPP_ProjectConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ProjectConfiguration
				{
					Project = ProjectItem(),
					LanguageID = project.LanguageID,
					UserLanguageID = user.Language,
					UseProjectLanguage = false,
					ZoneLayers = project.ZoneLayers,
					WhitelistedProperties = new APP_PropertyWhitelist { RoomProperties = new List<string>(), ElementProperties = new List<string>() },
					UserProfileData = new UserProfileData { FirstName = user.FirstName, LastName = user.LastName, Company = user.Company?.Name, Phone = user.Phone },
					AddressBook2 = new APP_AddressBook
					{
						Users = project.Members.Select(m => new APP_AddressBookUser
						{
							UserGuid = m.User.Guid,
							SiteUserID = m.SiteUserID,
							Name = m.User.DisplayName,
							Email = m.User.Email,
							Phone = m.User.Phone,
							Company = m.User.Company?.Name,
							Active = true,
						}).ToList(),
						Companies = project.Roles.Select(r => r.Company).Distinct().Select(c => new APP_AddressBookCompany { ID = c.ID, Name = c.Name }).ToList(),
					},
				},
			};
		}

		// Each area of the server sets its part of the project item in a file of its own.
		partial void SetLocationFlags(ProjectItem item);
		partial void SetFormFlags(ProjectItem item);
		partial void SetFileFlags(ProjectItem item);
		partial void SetCaptureFlags(ProjectItem item);

		ProjectItem ProjectItem()
		{
			var item = new ProjectItem
			{
				ID = project.ID,
				SoldUnitID = soldUnitID,
				SiteRightsID = project.ID,
				Name = project.Name,
				ProjectNumber = project.Number,
				LanguageID = project.LanguageID,
				Created = project.Created,
				Modules = project.Modules.ToList(),
				HasModuleFreeBim = project.Modules.Contains(CalbedexFieldModuleEnum.FreeBim),
				SiteUserID = member.SiteUserID,
				HasTasks = project.Modules.Contains(CalbedexFieldModuleEnum.Field),
				CanCreateTasks = project.Modules.Contains(CalbedexFieldModuleEnum.Field),
				FormsEnabled = project.Modules.Contains(CalbedexFieldModuleEnum.QualityAssurance),
				CanCreateChecklists = project.Modules.Contains(CalbedexFieldModuleEnum.QualityAssurance),
				HasAnnouncements = project.Announcements.Count > 0,
				ServiceBaseUrl = serviceBaseUrl(),
				UnsupportedDC2HardwareList = new List<string>(),
				UnsupportedVulkanHardwareList = new List<string>(),
				SupportedVulkanHardwareList = new List<string>(),
				UnsupportedAutoCameraConnectionManufacturerList = new List<string>(),
				CanReadDailyLogs = project.Modules.Contains(CalbedexFieldModuleEnum.DailyLog),
				CanCreateDailyLogs = project.Modules.Contains(CalbedexFieldModuleEnum.DailyLog),
				DailyLogCreatorRoleIDs = project.Modules.Contains(CalbedexFieldModuleEnum.DailyLog) ? new List<int> { member.Role.ID } : new List<int>(),
			};
			SetLocationFlags(item);
			SetFormFlags(item);
			SetFileFlags(item);
			SetCaptureFlags(item);
			return item;
		}

		/// <summary>
		/// The files that hold the given drawings (each drawing's upload, ServerDrawing.AreaFileID).
		/// </summary>
		public ResponseListDrawingFileMapping FileStoreGetDrawingFileMappings(List<int> drawingIDs)
		{
			return new ResponseListDrawingFileMapping { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.Drawings.Where(d => drawingIDs?.Contains(d.Drawing.ID) == true)
				.Select(d => new DrawingFileMapping { DrawingID = d.Drawing.ID, AreaFileID = d.AreaFileID, AreaFileRevisionID = d.AreaFileRevisionID }).ToList() };
		}

		#endregion

		#region Configuration

		public ResponseAPP_TaskConfiguration GetTaskConfiguration()
		{
			var roles = project.Roles.Select(AppRole).ToList();
			return new ResponseAPP_TaskConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_TaskConfiguration
				{
					Roles = roles,
					Subordinates = roles.Where(r => r.ParentID != 0).Select(r => new APP_Subordinate { Role = r }).ToList(),
					Templates = project.TaskTemplates.ToList(),
					WorkPackages = new List<APP_WorkPackage>(),
					QuickFields = new List<ViewQuickField>(),
					TaskTypePermissionsList = project.TaskTemplates.Select(t => new TaskTypePermissions { TaskTypeID = t.TypeID, SiteUserCreateAllowed = true, ProjectWideDisabledDisciplines = new List<int>() }).ToList(),
					PropertyDefinitions = new List<ViewPropertyDefinition>(),
					RolePropertyDefinitionsRfi = new List<APP_RolePropertyDefinitions>(),
				},
			};
		}

		/// <summary>
		/// The member's role is the root the other roles hang under; only it may create tasks.
		/// </summary>
		APP_Role AppRole(ServerRole role)
		{
			var root = member.Role;
			return new APP_Role
			{
				RoleID = role.ID,
				ParentID = role == root ? 0 : root.ID,
				RootRoleID = root.ID,
				RoleType = RoleTypeEnum.Task,
				AllowCreateTask = role == root,
				UserOnRole = project.Members.Any(m => m.User == user && m.Role == role),
				DisplayName = role.Name,
				DisplayDetail = role.Company?.Name,
				WorkPackageID = project.WorkPackageOf(role)?.ID,
				WorkPackageName = project.WorkPackageOf(role)?.Name,
			};
		}

		#endregion

		#region Dashboard

		public ResponseAPP_DashboardAnnouncementCard GetDashboardAnnouncementCard()
		{
			var announcements = project.Announcements.Where(a => a.IsActive).OrderByDescending(a => a.CreatedDate).ToList();
			return new ResponseAPP_DashboardAnnouncementCard
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DashboardAnnouncementCard { Announcements = announcements, BadgeCount = announcements.Count },
			};
		}

		public ResponseAPP_DashboardInboxCard GetDashboardInboxCard()
		{
			var inbox = VisibleTasks().Where(t => FolderOf(t) == FolderFilterKindEnum.Inbox).OrderByDescending(t => t.Modified).Select(CompactItem).ToList();
			return new ResponseAPP_DashboardInboxCard
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DashboardInboxCard { Tasks = inbox, BadgeCount = inbox.Count },
			};
		}

		public ResponseAPP_DashboardActivitiesCard GetDashboardActivitiesCard()
		{
			return new ResponseAPP_DashboardActivitiesCard
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DashboardActivitiesCard { Activities = DashboardActivities(), BadgeCount = DashboardActivities().Count },
			};
		}

		public ResponseAPP_DashboardDailyLogCard GetDashboardDailyLogCard()
		{
			return new ResponseAPP_DashboardDailyLogCard
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DashboardDailyLogCard { Logs = project.DailyLogs.Where(l => l.State != DailyLogStateEnum.DraftDailyLog).OrderByDescending(l => l.EntryDate).Select(CompactDailyLog).ToList() },
			};
		}

		/// <summary>
		/// The project's latest files in the file store.
		/// </summary>
		public ResponseAPP_DashboardLatestFilesCard GetDashboardLatestFilesCard(bool isBoxOnlyProject)
		{
			return new ResponseAPP_DashboardLatestFilesCard
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DashboardLatestFilesCard { LatestFilesList = StoreFolders(APP_FileStoreFolderTypeEnum.Files).SelectMany(f => project.Files.Where(file => file.Folder == f)).OrderByDescending(f => f.LogID).Take(5).Select(AppFile).ToList() },
			};
		}

		#endregion

		#region Tasks

		public ResponseAPP_TaskFolderResult GetTaskFolders2()
		{
			var tasks = VisibleTasks().ToList();
			APP_TaskFolder Folder(string name, APP_TaskFolderTypeEnum type, FolderFilterKindEnum filter) => new APP_TaskFolder
			{
				Name = name,
				FolderType = type,
				Filters = new List<FolderFilterKindEnum> { filter },
				Count = tasks.Count(t => Matches(t, filter)),
			};
			return new ResponseAPP_TaskFolderResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_TaskFolderResult
				{
					Folders = new List<APP_TaskFolder>
					{
						Folder("Inbox", APP_TaskFolderTypeEnum.Inbox, FolderFilterKindEnum.Inbox),
						Folder("Ongoing", APP_TaskFolderTypeEnum.Ongoing, FolderFilterKindEnum.Ongoing),
						Folder("Closed", APP_TaskFolderTypeEnum.Closed, FolderFilterKindEnum.Approved),
						Folder("All", APP_TaskFolderTypeEnum.All, FolderFilterKindEnum.All),
					},
					CustomFilterFolders = new List<APP_CustomTaskFilterFolder>(),
					DraftCount = MyDrafts().Count(),
					HasDrafts = MyDrafts().Any(),
				},
			};
		}

		/// <summary>
		/// The tasks in any of the folders the filters name (all of them for All or no filter).
		/// </summary>
		public ResponseListTaskCompactItem GetTaskCompactItems4(List<FolderFilterKindEnum> filters)
		{
			var tasks = VisibleTasks().Where(t => filters == null || filters.Count == 0 || filters.Any(f => Matches(t, f)));
			return TaskList(tasks);
		}

		public ResponseListTaskCompactItem GetTaskCompactItemsByTaskIDs(List<int> taskIDs)
		{
			return TaskList(VisibleTasks().Where(t => taskIDs?.Contains(t.ID) == true));
		}

		public ResponseListAPP_Task GetTasks(List<int> taskIDs)
		{
			return new ResponseListAPP_Task
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = VisibleTasks().Where(t => taskIDs?.Contains(t.ID) == true).Select(AppTask).ToList(),
			};
		}

		/// <summary>
		/// A new task (TaskID 0) is created for the member's role and given to the responsible role; a task with the
		/// same Guid is not created twice (a resent outbox action gets the task back). A later post acts on the task
		/// named by TaskID, on its latest revision.
		/// </summary>
		public ResponseAPP_Task CommitTask5(APP_PostTask task)
		{
			if (task == null)
				throw new CommandFailure(InvalidInput, "no task");
			if (task.ProjectID != 0 && task.ProjectID != project.ID)
				throw new CommandFailure(AccessViolation, "the task belongs to project " + task.ProjectID);
			if (task.IsDailyLog)
				return CommitDailyLog(task);

			var existing = task.TaskID != 0
				? project.Tasks.FirstOrDefault(t => t.ID == task.TaskID)
				: project.Tasks.FirstOrDefault(t => task.Guid != null && t.Guid == task.Guid);
			if (task.TaskID != 0 && existing == null)
				throw new CommandFailure(InvalidInput, "unknown task " + task.TaskID);
			if (existing != null && task.TaskID == 0)
				return TaskResponse(existing);
			if (existing != null && task.LastRevisionID != 0 && task.LastRevisionID != existing.RevisionID)
				throw new CommandFailure(InvalidInput, "the task has changed since revision " + task.LastRevisionID);

			var responsible = project.Role(task.ResponsibleRoleID);
			if (responsible == null && (existing == null || task.Action == TaskActionEnum.Assign))
				throw new CommandFailure(InvalidInput, "unknown responsible role " + task.ResponsibleRoleID);

			var attachments = Attachments(task.Photos);
			var now = DateTime.UtcNow;
			if (existing == null)
			{
				var template = project.TaskTemplates.FirstOrDefault(t => t.TypeID == task.TypeID && t.IsActive)
					?? throw new CommandFailure(InvalidInput, "unknown task type " + task.TypeID);
				existing = new ServerTask
				{
					ID = Data.NextTaskID(),
					Project = project,
					Guid = task.Guid ?? Guid.NewGuid().ToString(),
					Template = template,
					Prefix = template.Prefix,
					Number = project.Tasks.Count(t => t.Template == template) + 1,
					CreatedForRole = project.Role(task.CreatedForRoleID ?? 0) ?? member.Role,
					Created = now,
					SoldUnitID = task.SoldUnitID,
				};
				project.Tasks.Add(existing);
			}

			if (!string.IsNullOrWhiteSpace(task.Title))
				existing.Title = task.Title;
			if (task.Description != null)
				existing.Description = task.Description;
			existing.Deadline = existing.Template.HasDeadline ? task.Deadline : null;
			if (task.Locations != null && (task.LocationChanged || existing.RevisionID == 0))
				existing.Locations = task.Locations;
			if (task.Properties != null)
				existing.Properties = task.Properties;
			switch (task.Action)
			{
				case TaskActionEnum.Reject:
					existing.ResponsibleRole = existing.CreatedForRole;
					break;
				case TaskActionEnum.ApproveClose:
				case TaskActionEnum.DiscontinuedClose:
					break;
				default:
					existing.ResponsibleRole = responsible ?? existing.ResponsibleRole;
					break;
			}
			if (task.DraftGuid != null)
				project.Drafts.RemoveAll(d => d.Owner == user && d.Guid == task.DraftGuid);
			existing.LastAction = task.Action;
			existing.RevisionID++;
			existing.Modified = now;
			existing.Entries.Add(new APP_TaskReportEntry
			{
				Title = task.Action + " by " + user.DisplayName + " (" + member.Role.Name + ")",
				DateString = now.ToString("yyyy-MM-dd HH:mm"),
				Lines = string.IsNullOrWhiteSpace(task.Description) ? new List<APP_TaskReportEntryLine>()
					: new List<APP_TaskReportEntryLine> { new APP_TaskReportEntryLine { Key = "Description", Value = task.Description, IsDescription = true } },
				Attachments = attachments,
			});
			return TaskResponse(existing);
		}

		/// <summary>
		/// Empty slots in the binary store for the caller to upload files into (binaryupload.aspx, Upload3).
		/// </summary>
		[AnyProject]
		public ResponseListString CreateBinaryStoreUploadSlots2(int numberOfSlots)
		{
			if (numberOfSlots < 1 || numberOfSlots > 100)
				throw new CommandFailure(InvalidInput, "cannot hand out " + numberOfSlots + " upload slots");
			var guids = new List<string>();
			for (int i = 0; i < numberOfSlots; i++)
			{
				var slot = new UploadSlot { Guid = Guid.NewGuid().ToString(), Owner = user };
				Data.UploadSlots[slot.Guid] = slot;
				guids.Add(slot.Guid);
			}
			return new ResponseListString { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = guids };
		}

		/// <summary>
		/// The posted photos that were uploaded (their slot filled by this user), as the revision's attachments.
		/// </summary>
		List<APP_TaskReportEntryAttachment> Attachments(List<PostTaskPhoto> photos)
		{
			var attachments = new List<APP_TaskReportEntryAttachment>();
			foreach (var photo in photos ?? new List<PostTaskPhoto>())
			{
				if (photo.BinaryStoreGuid == null)
					continue;
				if (!Data.UploadSlots.TryGetValue(photo.BinaryStoreGuid, out var slot) || slot.Owner != user || slot.Data == null)
					throw new CommandFailure(InvalidInput, "no uploaded file " + photo.BinaryStoreGuid);
				attachments.Add(new APP_TaskReportEntryAttachment
				{
					ID = attachments.Count + 1,
					DataUrl = serviceBaseUrl() + "files/" + slot.Guid,
					RemoteFileUrl = serviceBaseUrl() + "files/" + slot.Guid,
					ThumbnailUrl = serviceBaseUrl() + "files/" + slot.Guid,
					Caption = photo.FileName ?? slot.FileName,
				});
			}
			return attachments;
		}

		#endregion

		#region Drafts

		/// <summary>
		/// Keeps the user's draft (a new one, or the one with the same DraftGuid).
		/// </summary>
		public ResponseAPP_Draft SaveDraft3(APP_PostTask draft)
		{
			if (draft == null)
				throw new CommandFailure(InvalidInput, "no draft");
			var saved = MyDrafts().FirstOrDefault(d => draft.DraftGuid != null && d.Guid == draft.DraftGuid);
			if (saved == null)
			{
				saved = new ServerDraft { ID = Data.NextDraftID(), Guid = draft.DraftGuid ?? Guid.NewGuid().ToString(), Owner = user, Project = project };
				project.Drafts.Add(saved);
			}
			draft.DraftGuid = saved.Guid;
			draft.ProjectID = project.ID;
			saved.Task = draft;
			saved.Modified = DateTime.UtcNow;
			return new ResponseAPP_Draft { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = AppDraft(saved) };
		}

		public ResponseListAPP_Draft GetDrafts2()
		{
			return new ResponseListAPP_Draft { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = MyDrafts().OrderByDescending(d => d.Modified).Select(AppDraft).ToList() };
		}

		public ResponseData GetDraft(int draftID)
		{
			var draft = MyDrafts().FirstOrDefault(d => d.ID == draftID) ?? throw new CommandFailure(InvalidInput, "unknown draft " + draftID);
			return new ResponseData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = DraftData(draft) };
		}

		public ResponseListData GetDraftsData(List<int> draftIDs)
		{
			return new ResponseListData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = MyDrafts().Where(d => draftIDs?.Contains(d.ID) == true).Select(DraftData).ToList() };
		}

		public RemoteResponse DeleteDraft(string draftGuid)
		{
			var draft = MyDrafts().FirstOrDefault(d => d.Guid == draftGuid) ?? throw new CommandFailure(InvalidInput, "unknown draft " + draftGuid);
			project.Drafts.Remove(draft);
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		IEnumerable<ServerDraft> MyDrafts() => project.Drafts.Where(d => d.Owner == user);

		APP_Draft AppDraft(ServerDraft draft)
		{
			return new APP_Draft
			{
				DraftID = draft.ID,
				TaskID = draft.Task.TaskID,
				DraftGuid = draft.Guid,
				Title = draft.Task.Title,
				Detail = project.TaskTemplates.FirstOrDefault(t => t.TypeID == draft.Task.TypeID)?.Name,
				Modified = draft.Modified,
				Location = CompactLocation(draft.Task.Locations),
				IsPersonal = true,
				TypeID = draft.Task.TypeID,
			};
		}

		static APP_DraftData DraftData(ServerDraft draft)
		{
			return new APP_DraftData { DraftID = draft.ID, DraftGuid = draft.Guid, Modified = draft.Modified, Task2 = draft.Task, FileStoreFileData = new List<APP_DraftFileStoreFileInformation>() };
		}

		#endregion

		#region Daily logs

		const int DailyLogTypeID = 900;
		const uint DraftColor = 0xFF9E9E9E;

		/// <summary>
		/// The daily log form: the entry date (a project-wide property), the work packages (the roles under the
		/// member's) a log can be written for, and the dates each already has a log on.
		/// </summary>
		public ResponseAPP_DailyLogTemplate GetDailyLogTemplate()
		{
			var today = DateTime.UtcNow.Date;
			return new ResponseAPP_DailyLogTemplate
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DailyLogTemplate
				{
					TypeID = DailyLogTypeID,
					MinimumDate = project.Created.Date,
					MaximumDate = today,
					EntryDateViewPropertyDefinition = EntryDateDefinition(),
					TypeTemplates = project.DailyLogTypeTemplates.ToList(),
					Subordinates = WorkPackages().Select(r => new APP_DailyLogSubordinate
					{
						IsActive = true,
						WritePermission = true,
						Subordinate = new APP_Subordinate { Role = AppRole(r) },
					}).ToList(),
					DailyLogEntryWorkPackageAssociation = project.DailyLogs.GroupBy(l => l.EntryDate.Date).Select(g => new APP_DailyLogEntryWorkPackageAssociation
					{
						EntryDate = g.Key,
						WorkPackageIDs = g.Select(l => project.WorkPackageOf(l.ResponsibleRole)?.ID ?? 0).Distinct().ToList(),
					}).ToList(),
				},
			};
		}

		/// <summary>
		/// The project's daily logs by state; drafts only the author's own.
		/// </summary>
		public ResponseAPP_DailyLogList GetDailyLogList()
		{
			var logs = project.DailyLogs.Where(l => l.State != DailyLogStateEnum.DraftDailyLog || l.Author == user).ToList();
			List<APP_CompactDailyLog> In(DailyLogStateEnum state) => logs.Where(l => l.State == state).OrderByDescending(l => l.EntryDate).Select(CompactDailyLog).ToList();
			return new ResponseAPP_DailyLogList
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DailyLogList
				{
					SubmittedDailyLogs = In(DailyLogStateEnum.SubmittedDailyLog),
					ApprovedDailyLogs = In(DailyLogStateEnum.ApprovedDailyLog),
					RejectedDailyLogs = In(DailyLogStateEnum.RejectedDailyLog),
					DraftDailyLogs = In(DailyLogStateEnum.DraftDailyLog),
				},
			};
		}

		public ResponseAPP_DailyLog GetDailyLog(int taskID)
		{
			var log = project.DailyLogs.FirstOrDefault(l => l.ID == taskID && (l.State != DailyLogStateEnum.DraftDailyLog || l.Author == user))
				?? throw new CommandFailure(InvalidInput, "unknown daily log " + taskID);
			return new ResponseAPP_DailyLog
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DailyLog
				{
					DailyLogState = log.State,
					PropertyValues = log.Properties,
					Attachments = log.Attachments,
					ResponsibleRoleID = log.ResponsibleRole.ID,
					Description = log.Description,
					RejectedDescription = "",
				},
			};
		}

		/// <summary>
		/// A daily log posted through CommitTask5: for a work package of the member's, with an entry date; one log per
		/// work package and date. Saved as a draft (SaveDraftDailyLog) it stays the author's until submitted. A resent
		/// outbox action (same Guid) is not stored twice.
		/// </summary>
		ResponseAPP_Task CommitDailyLog(APP_PostTask task)
		{
			if (!project.Modules.Contains(CalbedexFieldModuleEnum.DailyLog))
				throw new CommandFailure(AccessViolation, "project " + project.ID + " has no daily logs");
			var reply = new ResponseAPP_Task { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new APP_Task() };
			var existing = task.TaskID != 0
				? project.DailyLogs.FirstOrDefault(l => l.ID == task.TaskID)
				: project.DailyLogs.FirstOrDefault(l => task.Guid != null && l.Guid == task.Guid);
			if (task.TaskID != 0 && (existing == null || existing.State == DailyLogStateEnum.DraftDailyLog && existing.Author != user))
				throw new CommandFailure(InvalidInput, "unknown daily log " + task.TaskID);
			if (existing != null && task.TaskID == 0)
				return reply;
			if (existing != null && existing.State == DailyLogStateEnum.ApprovedDailyLog)
				throw new CommandFailure(AccessViolation, "the daily log is approved");

			var workPackage = WorkPackages().FirstOrDefault(r => r.ID == task.ResponsibleRoleID)
				?? throw new CommandFailure(InvalidInput, "unknown work package " + task.ResponsibleRoleID);
			var entryDate = task.Properties?.FirstOrDefault(p => p.MasterID == EntryDateDefinition().MasterID && string.IsNullOrEmpty(p.InstanceID))?.DateValue?.ToDateTime()
				?? throw new CommandFailure(InvalidInput, "the daily log has no date");
			if (project.DailyLogs.Any(l => l != existing && l.ResponsibleRole == workPackage && l.EntryDate.Date == entryDate.Date))
				throw new CommandFailure(InvalidInput, "there is a daily log for " + workPackage.Name + " on " + entryDate.ToString("yyyy-MM-dd"));

			if (existing == null)
			{
				existing = new ServerDailyLog { ID = Data.NextTaskID(), Guid = task.Guid ?? Guid.NewGuid().ToString(), Author = user, CreatorRole = member.Role };
				project.DailyLogs.Add(existing);
			}
			existing.ResponsibleRole = workPackage;
			existing.EntryDate = entryDate.Date;
			existing.Description = task.Description;
			existing.Properties = task.Properties;
			existing.Attachments.AddRange(Attachments(task.Photos));
			existing.State = task.Action == TaskActionEnum.SaveDraftDailyLog ? DailyLogStateEnum.DraftDailyLog : DailyLogStateEnum.SubmittedDailyLog;
			existing.Modified = DateTime.UtcNow;
			return reply;
		}

		/// <summary>The roles under the member's: the work packages daily logs are written for.</summary>
		IEnumerable<ServerRole> WorkPackages() => project.Roles.Where(r => r != member.Role);

		ViewPropertyDefinition EntryDateDefinition()
		{
			return new ViewPropertyDefinition { MasterID = project.ID * 10 + 9, Name = "Date", ValueType = PropertyTypeEnum.Date, IsActive = true, IsRequired = true };
		}

		/// <summary>A daily log's state as the user reads it, in the words of the app's daily log list (Submitted, Approved, ...).</summary>
		static string StateText(DailyLogStateEnum state) => state switch
		{
			DailyLogStateEnum.DraftDailyLog => "Draft",
			DailyLogStateEnum.SubmittedDailyLog => "Submitted",
			DailyLogStateEnum.RejectedDailyLog => "Rejected",
			DailyLogStateEnum.ApprovedDailyLog => "Approved",
			_ => "New",
		};

		APP_CompactDailyLog CompactDailyLog(ServerDailyLog log)
		{
			var draft = log.State == DailyLogStateEnum.DraftDailyLog;
			return new APP_CompactDailyLog
			{
				ID = log.ID,
				CreatorRoleID = log.CreatorRole.ID,
				StatusColor = draft ? DraftColor : log.State == DailyLogStateEnum.ApprovedDailyLog ? ClosedColor : OngoingColor,
				StatusText = StateText(log.State),
				WorkPackageText = log.ResponsibleRole.Name,
				EntryDate = log.EntryDate,
			};
		}

		#endregion

		#region Task replies

		ResponseAPP_Task TaskResponse(ServerTask task)
		{
			return new ResponseAPP_Task { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = AppTask(task) };
		}

		ResponseListTaskCompactItem TaskList(IEnumerable<ServerTask> tasks)
		{
			return new ResponseListTaskCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = tasks.OrderByDescending(t => t.Modified).Select(CompactItem).ToList(),
			};
		}

		/// <summary>
		/// The tasks of the project (or of the client's sold unit, when it names one).
		/// </summary>
		IEnumerable<ServerTask> VisibleTasks()
		{
			return project.Tasks.Where(t => soldUnitID == 0 || t.SoldUnitID == soldUnitID);
		}

		/// <summary>
		/// Closed tasks are in Approved; open ones are in the Inbox of the role they are with, and Ongoing for the
		/// others.
		/// </summary>
		FolderFilterKindEnum FolderOf(ServerTask task)
		{
			if (task.IsClosed)
				return FolderFilterKindEnum.Approved;
			return task.ResponsibleRole == member.Role ? FolderFilterKindEnum.Inbox : FolderFilterKindEnum.Ongoing;
		}

		bool Matches(ServerTask task, FolderFilterKindEnum filter)
		{
			var folder = FolderOf(task);
			switch (filter)
			{
				case FolderFilterKindEnum.All:
					return true;
				case FolderFilterKindEnum.UnifiedInbox:
					return folder == FolderFilterKindEnum.Inbox;
				case FolderFilterKindEnum.UnifiedClosed:
				case FolderFilterKindEnum.Completed:
					return folder == FolderFilterKindEnum.Approved;
				default:
					return folder == filter;
			}
		}

		TaskCompactItem CompactItem(ServerTask task)
		{
			var folder = FolderOf(task);
			return new TaskCompactItem
			{
				TaskID = task.ID,
				TypeID = task.Template.TypeID,
				TypeUsage = CommentTypeUsageEnum.Normal,
				Folder = folder,
				IdentificationField = task.IdentificationField,
				TaskTitle = task.Title,
				DescriptionHistory = task.Description,
				CreatedDate = task.Created,
				ModifiedDate = task.Modified,
				Deadline = task.Deadline,
				StatusColor = folder == FolderFilterKindEnum.Approved ? ClosedColor : folder == FolderFilterKindEnum.Inbox ? InboxColor : OngoingColor,
				CombinedCheckStatusColor = 0,
				Location = CompactLocation(task.Locations),
				LatestRevisionID = task.RevisionID,
				CreatedForRoleID = task.CreatedForRole.ID,
				RecentUserRoleID = member.Role.ID,
				AssignedToRoleID = task.ResponsibleRole?.ID,
				ResponsibleName = task.ResponsibleRole?.Name,
				ResponsibleCompany = task.ResponsibleRole?.Company?.Name,
			};
		}

		APP_Task AppTask(ServerTask task)
		{
			return new APP_Task
			{
				Item = CompactItem(task),
				Report = new APP_TaskReport
				{
					Title = task.Title,
					TypeName = task.Template.Name,
					IdentificationField = task.IdentificationField,
					LastRevisionID = task.RevisionID,
					ColumnA = new List<APP_TaskReportProperty>
					{
						new APP_TaskReportProperty { Key = "Responsible", Value = task.ResponsibleRole?.Name },
						new APP_TaskReportProperty { Key = "Created for", Value = task.CreatedForRole.Name },
					},
					ColumnB = new List<APP_TaskReportProperty>
					{
						new APP_TaskReportProperty { Key = "Deadline", Value = task.Deadline?.ToString("yyyy-MM-dd") ?? "" },
					},
					CustomPropertiesColumnA = new List<APP_TaskReportProperty>(),
					CustomPropertiesColumnB = new List<APP_TaskReportProperty>(),
					Entries = task.Entries.ToList(),
					LinkedTasks = new List<APP_TaskReportLinkedTaskItem>(),
				},
				Task2 = new APP_PostTask
				{
					ProjectID = project.ID,
					Title = task.Title,
					Guid = task.Guid,
					TaskID = task.ID,
					Action = TaskActionEnum.Update,
					TypeID = task.Template.TypeID,
					Locations = task.Locations,
					ResponsibleRoleID = task.ResponsibleRole?.ID ?? 0,
					Deadline = task.Deadline,
					LastRevisionID = task.RevisionID,
					Description = task.Description,
					CreatedForRoleID = task.CreatedForRole.ID,
					RecentUserRoleID = member.Role.ID,
					Properties = task.Properties,
					Photos = new List<PostTaskPhoto>(),
					SoldUnitID = task.SoldUnitID,
				},
			};
		}

		#endregion
	}
}
