// Stands in for the app's servers: the seed and stored state of planning, the file store, groups, profiles,
// diagnostics and the viewer product: School Extension (1002) gets planning's activities (with a chat), the
// FileStore module with a folder tree of small generated files (one PDF), and two groups; Jane also has the viewer
// project Riverside Homes (1003).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Field.Service;
using Field.Utilities;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace FieldServer
{
	public partial class ServerData
	{
		/// <summary>Files the app sent as diagnostic data (BackupFile2).</summary>
		public readonly List<ServerBackup> Backups = new List<ServerBackup>();
		/// <summary>Trial requests sent from the viewer product (SendFreeBimPromotionRequest).</summary>
		public readonly List<APP_FreeBimPromotionRequest> PromotionRequests = new List<APP_FreeBimPromotionRequest>();
		/// <summary>The languages a profile can choose.</summary>
		public readonly List<Translation> Languages = new List<Translation>();
		/// <summary>The countries a trial request can name.</summary>
		public readonly List<string> TrialCountries = new List<string>();
		public APP_FreeBimPromotion Promotion;

		int nextFileID = 8000;
		int nextCommentID = 600;

		public int NextFileID() => ++nextFileID;

		public int NextCommentID() => ++nextCommentID;

		/// <summary>
		/// Keeps a file's bytes where files/&lt;guid&gt; serves them.
		/// </summary>
		public UploadSlot StoreFile(ServerUser owner, string fileName, byte[] bytes)
		{
			var slot = new UploadSlot { Guid = Guid.NewGuid().ToString(), Owner = owner, FileName = fileName, Data = bytes };
			UploadSlots[slot.Guid] = slot;
			return slot;
		}

		static partial void SeedFiles(ServerData data)
		{
			data.Languages.Add(new Translation { LanguageID = "en", LanguageName = "English", CountryKey = "GB" });
			data.Languages.Add(new Translation { LanguageID = "da", LanguageName = "Dansk", CountryKey = "DK" });
			data.Languages.Add(new Translation { LanguageID = "de", LanguageName = "Deutsch", CountryKey = "DE" });
			data.TrialCountries.AddRange(new[] { "Denmark", "Germany", "Norway", "Sweden", "United Kingdom" });
			APP_FreeBimPromotionPage Page(string section, params string[] features) => new APP_FreeBimPromotionPage
			{
				Sections = new List<APP_FreeBimPromotionSection> { new APP_FreeBimPromotionSection { Name = section, Features = features.Select(f => new APP_FreeBimPromotionFeature { Name = f }).ToList() } },
			};
			data.Promotion = new APP_FreeBimPromotion
			{
				Version = 1,
				DesignPage = Page("Design", "Model checking", "Clash reports"),
				ConstructionPage = Page("Construction", "Tasks and checklists", "Daily logs"),
				FacilityManagementPage = Page("Facility management", "Handover documents"),
			};

			var project = data.FindProject(1002);
			var jane = data.FindUser(UserEmail);
			var demo = data.FindUser(FreeBIMUtilities.DemoUserEmail);
			var management = project.Roles[0];
			var electric = project.Roles[1];
			var day = new DateTime(2026, 3, 2, 7, 0, 0, DateTimeKind.Utc);

			project.Modules.Add(CalbedexFieldModuleEnum.FileStore);
			ServerFolder Folder(int id, string name, ServerFolder parent, bool canWrite = true)
			{
				var folder = new ServerFolder { ID = id, Name = name, Parent = parent, CanWrite = canWrite };
				project.Folders.Add(folder);
				return folder;
			}
			void File(ServerFolder folder, string name, string caption, byte[] bytes, AssetTypeEnum type = AssetTypeEnum.Document)
			{
				project.Files.Add(new ServerFile
				{
					ID = data.NextFileID(),
					RevisionID = data.NextFileID(),
					Folder = folder,
					FileName = name,
					Caption = caption,
					Type = type,
					Author = jane,
					Uploaded = day,
					Content = data.StoreFile(jane, name, bytes),
					LogID = ++project.FileLogID,
				});
			}
			var root = Folder(10021, "Files", null);
			var drawings = Folder(10022, "Drawings", root);
			Folder(10023, "Photos", root);
			var reports = Folder(10024, "Reports", root, canWrite: false);
			File(root, "site-rules.txt", "Site rules", Encoding.UTF8.GetBytes("Hard hats and vests at all times. Deliveries through the north gate before 9:00.\n"));
			File(drawings, "ground-floor.pdf", "Ground floor plan", FloorPlan(), AssetTypeEnum.Drawing);
			File(reports, "inspection-notes.txt", "Inspection notes", Encoding.UTF8.GetBytes("Scaffold inspected on level 1; guard rail missing at the stair core.\n"));

			ServerActivity Activity(int id, string title, string zone, int dayOffset, ActivityStatusEnum status, ActivityConditionEnum condition, ServerRole workPackage)
			{
				var activity = new ServerActivity
				{
					ID = id,
					Title = title,
					ActivityType = "Installation",
					Description = title + " in " + zone + ".",
					ZoneID = project.ID * 10 + dayOffset % 3 + 1,
					ZoneName = zone,
					Floor = zone,
					PlannedStart = day.AddDays(dayOffset),
					PlannedFinish = day.AddDays(dayOffset + 5),
					Status = status,
					Condition = condition,
					WorkPackage = workPackage,
					Workflow = "Standard",
				};
				project.Activities.Add(activity);
				return activity;
			}
			var trays = Activity(3101, "Install cable trays", "Level 1", 0, ActivityStatusEnum.Started, ActivityConditionEnum.Ready, electric);
			trays.Comments.Add(new ServerActivityComment { ID = data.NextCommentID(), Type = APP_ActivityCommentTypeEnum.Change, Content = ActivityStatusEnum.Started.ToString(), Author = jane, Created = day.AddHours(1) });
			trays.Comments.Add(new ServerActivityComment { ID = data.NextCommentID(), Type = APP_ActivityCommentTypeEnum.Comment, Content = "Trays for the east wing are delivered.", Author = demo, Created = day.AddHours(3) });
			Activity(3102, "Pour ground slab", "Ground floor", 2, ActivityStatusEnum.Planned, ActivityConditionEnum.Ready, management);
			Activity(3103, "Roof membrane", "Roof", 7, ActivityStatusEnum.Planned, ActivityConditionEnum.Draft, management);
			Activity(3104, "Site set-up", "Ground floor", -10, ActivityStatusEnum.Finished, ActivityConditionEnum.Ready, management);

			var janeMember = project.Member(jane);
			var demoMember = project.Member(demo);
			project.Groups.Add(new ServerGroup { ID = 4101, Name = "Project managers", Type = GroupsTypeEnum.ProjectManager, Members = { janeMember }, Admins = { janeMember } });
			project.Groups.Add(new ServerGroup { ID = 4102, Name = "Site crew", Type = GroupsTypeEnum.User, Members = { demoMember }, Admins = { janeMember } });

			// A viewer-product project (the FreeBim module alone, as sign-up makes one) with Jane as its administrator.
			var viewer = new ServerProject { ID = 1003, Name = "Riverside Homes", Number = "RH-03", Created = project.Created };
			viewer.Modules.Add(CalbedexFieldModuleEnum.FreeBim);
			var viewerRole = new ServerRole { ID = viewer.ID * 10 + 1, Name = "Site management", Company = jane.Company };
			viewer.Roles.Add(viewerRole);
			var viewerAdmin = new ProjectMember { User = jane, SiteUserID = viewer.ID * 100 + 1, Role = viewerRole };
			viewer.Members.Add(viewerAdmin);
			viewer.Groups.Add(new ServerGroup { ID = 4103, Name = "Administrators", Type = GroupsTypeEnum.Administrator, Members = { viewerAdmin }, Admins = { viewerAdmin } });
			data.Projects.Add(viewer);
		}

		/// <summary>
		/// A one-page PDF: a floor plan's outline and its rooms, drawn with PDFsharp.
		/// </summary>
		static byte[] FloorPlan()
		{
			using var document = new PdfDocument();
			var page = document.AddPage();
			using (var graphics = XGraphics.FromPdfPage(page))
			{
				var pen = new XPen(XColors.Black, 2);
				graphics.DrawRectangle(pen, 60, 80, 460, 300);
				graphics.DrawLine(pen, 260, 80, 260, 380);
				graphics.DrawLine(pen, 260, 230, 520, 230);
			}
			using var stream = new MemoryStream();
			document.Save(stream, false);
			return stream.ToArray();
		}
	}
}
