// Stands in for the app's service: forms (checklists), inspection and test plans and their registrations, and printing,
// from the project's seed (ServerProject.Forms) and what the app sent. A print is a PDF made from the stored data
// (PDFsharp), kept as a file of the server (files/<guid>) and answered with its address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Field.Service;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace FieldServer
{
	public partial class FieldService
	{
		partial void SetFormFlags(ProjectItem item)
		{
			item.InspectionPlansEnabled = project.ControlPlans.Any(p => p.PlanType == ControlPlanTypeEnum.InspectionPlan);
			item.TestPlansEnabled = project.ControlPlans.Any(p => p.PlanType == ControlPlanTypeEnum.TestPlan);
		}

		#region Forms

		public ResponseAPP_ChecklistConfiguration GetChecklistConfiguration()
		{
			return new ResponseAPP_ChecklistConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ChecklistConfiguration
				{
					Templates = project.ChecklistTemplates.ToList(),
					WorkDescriptions = new List<ViewWorkDescription>(),
					HoldPointRoles = new List<APP_ChecklistHoldPointRole>(),
				},
			};
		}

		public ResponseListAPP_ChecklistTemplate GetChecklistTemplates(List<int> templateIDs)
		{
			return new ResponseListAPP_ChecklistTemplate { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.ChecklistTemplates.Where(t => templateIDs?.Contains(t.ID) == true).ToList() };
		}

		/// <summary>
		/// The project's folder tree; a folder of a checklist type counts the checklists of that type and the completed ones.
		/// </summary>
		public ResponseAPP_ChecklistFolderResult GetChecklistFolders3()
		{
			APP_ChecklistFolder Counted(APP_ChecklistFolder folder) => new APP_ChecklistFolder
			{
				Name = folder.Name,
				ChecklistTypeID = folder.ChecklistTypeID,
				Type = folder.Type,
				Count = project.Checklists.Count(c => c.Template.TypeID == folder.ChecklistTypeID),
				Completed = project.Checklists.Count(c => c.Template.TypeID == folder.ChecklistTypeID && c.Closed),
				Children = folder.Children.Select(Counted).ToList(),
			};
			return new ResponseAPP_ChecklistFolderResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ChecklistFolderResult { Folders = project.ChecklistFolders.Select(Counted).ToList(), CustomFilterFolders = new List<APP_CustomChecklistFilterFolder>() },
			};
		}

		/// <summary>
		/// The checklists in any of the lists named: of an inspection point, or of a type (and work package and workflow).
		/// </summary>
		public ResponseListChecklistCompactItem GetChecklistCompactItems5(List<ChecklistTypeIdentifier> identifiers)
		{
			bool In(ServerChecklist c, ChecklistTypeIdentifier i) => i.ControlPlanItemID.HasValue
				? c.ControlPlanItemID == i.ControlPlanItemID
				: c.Template.TypeID == i.TypeID && c.WorkPackageID == i.WorkPackageID && c.WorkflowID == i.WorkFlowID;
			return new ResponseListChecklistCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = project.Checklists.Where(c => identifiers?.Any(i => In(c, i)) == true).OrderByDescending(c => c.Modified).Select(ChecklistItem).ToList(),
			};
		}

		/// <summary>
		/// A new checklist (ID 0) of an active template the user may write; a resent outbox action (same Guid) changes the
		/// one already stored. The items sent replace those with the same key. A completed checklist needs every required item.
		/// </summary>
		public ResponseChecklistCompactItem CommitChecklist7(APP_PostChecklist checklist, bool isHoldPointsChecklist)
		{
			if (checklist == null)
				throw new CommandFailure(InvalidInput, "no checklist");
			var stored = checklist.ID != 0
				? project.Checklists.FirstOrDefault(c => c.ID == checklist.ID)
				: project.Checklists.FirstOrDefault(c => checklist.Guid != null && c.Guid == checklist.Guid);
			if (checklist.ID != 0 && stored == null)
				throw new CommandFailure(InvalidInput, "unknown checklist " + checklist.ID);
			var template = stored?.Template ?? project.ChecklistTemplates.FirstOrDefault(t => t.ID == checklist.TemplateID)
				?? throw new CommandFailure(InvalidInput, "unknown checklist template " + checklist.TemplateID);
			if (!template.IsActive || !template.HasWriteChecklistAccess)
				throw new CommandFailure(AccessViolation, "the template " + template.Name + " takes no checklists");

			var items = (stored?.Items ?? new List<PostChecklistItem>()).Where(i => checklist.Items?.Any(p => p.Key == i.Key) != true).Concat(checklist.Items ?? new List<PostChecklistItem>()).ToList();
			var closed = checklist.IgnoreClosed && stored != null ? stored.Closed : checklist.Closed;
			var missing = template.Items.Where(t => t.IsRequired && t.Type == TemplateItemTypeEnum.Body && items.All(i => i.Key != t.Key || string.IsNullOrWhiteSpace(i.Value) && i.DateValue == null && i.DateTimeValue == null)).Select(t => t.Name).ToList();
			if (closed && missing.Any())
				throw new CommandFailure(InvalidInput, "required items are empty: " + string.Join(", ", missing));

			var now = DateTime.UtcNow;
			if (stored == null)
			{
				stored = new ServerChecklist
				{
					ID = Data.NextTaskID(),
					Guid = checklist.Guid ?? Guid.NewGuid().ToString(),
					Template = template,
					Number = project.Checklists.Count(c => c.Template.TypeID == template.TypeID) + 1,
					ControlPlanItemID = checklist.ControlPlanItemID,
					WorkPackageID = checklist.ContractID,
					WorkflowID = checklist.DisciplineID,
					Author = member,
					Created = now,
				};
				project.Checklists.Add(stored);
			}
			stored.Items = items;
			stored.Closed = closed;
			stored.LastEditor = member;
			stored.CommitLogID++;
			stored.Modified = now;
			return new ResponseChecklistCompactItem { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = now, Value = ChecklistItem(stored) };
		}

		public ResponseAPP_ViewChecklist GetChecklist2(int checklistID)
		{
			var checklist = project.Checklists.FirstOrDefault(c => c.ID == checklistID) ?? throw new CommandFailure(InvalidInput, "unknown checklist " + checklistID);
			return new ResponseAPP_ViewChecklist { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = ViewChecklist(checklist) };
		}

		public ResponseListAPP_ViewChecklist GetChecklists2(List<int> checklistIDs)
		{
			return new ResponseListAPP_ViewChecklist { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.Checklists.Where(c => checklistIDs?.Contains(c.ID) == true).Select(ViewChecklist).ToList() };
		}

		/// <summary>
		/// Checklists planned on drawings or models; the seed plans none, so none of the IDs is known.
		/// </summary>
		public ResponseListAPP_PlannedChecklist GetPlannedChecklists(List<string> plannedChecklistIDs)
		{
			return new ResponseListAPP_PlannedChecklist { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new List<APP_PlannedChecklist>() };
		}

		ChecklistCompactItem ChecklistItem(ServerChecklist checklist)
		{
			return new ChecklistCompactItem
			{
				ID = checklist.ID,
				TypeID = checklist.Template.TypeID,
				Title = checklist.Title,
				Detail = checklist.Template.Name,
				Created = checklist.Created,
				Modified = checklist.Modified,
				ModifiedString = checklist.Modified.ToString("yyyy-MM-dd HH:mm"),
				StatusColor = checklist.Closed ? ClosedColor : OngoingColor,
				Status = checklist.Closed ? ChecklistStatusEnum.Completed : ChecklistStatusEnum.Started,
				Location = new LocationCompactItem { Zones = new List<string>() },
				Locations = new List<LocationCompactItem>(),
				ControlPlanItemIDs = checklist.ControlPlanItemID.HasValue ? new List<int> { checklist.ControlPlanItemID.Value } : new List<int>(),
				CreatedBySiteUserID = checklist.Author.SiteUserID,
				ModifiedBySiteUserID = checklist.LastEditor.SiteUserID,
				WorkPackageID = checklist.WorkPackageID,
				WorkFlowID = checklist.WorkflowID,
			};
		}

		APP_ViewChecklist ViewChecklist(ServerChecklist checklist)
		{
			return new APP_ViewChecklist
			{
				ID = checklist.ID,
				Guid = checklist.Guid,
				CommitLogID = checklist.CommitLogID,
				IdentificationField = checklist.Title,
				Closed = checklist.Closed,
				TemplateID = checklist.Template.ID,
				TypeID = checklist.Template.TypeID,
				ContractID = checklist.WorkPackageID ?? 0,
				DisciplineID = checklist.WorkflowID ?? 0,
				ControlPlanItemID = checklist.ControlPlanItemID ?? 0,
				ValueItems = checklist.Items.Select((item, index) => new ViewChecklistItem
				{
					ID = index + 1,
					CommitLogID = checklist.CommitLogID,
					DataType = item.DataType,
					DataTypeEnum = item.DataTypeEnum,
					Key = item.Key,
					Value = item.Value,
					Comment = item.Comment,
					Guid = item.Guid,
					DateValue = item.DateValue,
					DateTimeValue = item.DateTimeValue,
					CreationDate = checklist.Modified,
				}).ToList(),
				Tasks = new List<ViewChecklistTask>(),
				LogLast = new ViewCommitLog { ID = checklist.CommitLogID, UserGuid = checklist.LastEditor.User.Guid, UserDisplayName = checklist.LastEditor.User.DisplayName, DateTime = checklist.Modified, DisplayDate = checklist.Modified.ToString("yyyy-MM-dd HH:mm") },
			};
		}

		#endregion

		#region Inspection and test plans

		public ResponseAPP_ControlPlanConfiguration GetControlPlanConfiguration()
		{
			return new ResponseAPP_ControlPlanConfiguration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ControlPlanConfiguration { ControlPlans = project.ControlPlans.ToList() },
			};
		}

		/// <summary>
		/// A registration on points of one active plan; a resent outbox action (same Guid) is not stored twice.
		/// </summary>
		public RemoteResponse CommitControlPlanRegistration(APP_PostControlPlanRegistration controlPlanRegistration)
		{
			var post = controlPlanRegistration ?? throw new CommandFailure(InvalidInput, "no registration");
			var plan = project.ControlPlans.FirstOrDefault(p => p.ID == post.ControlPlanID) ?? throw new CommandFailure(InvalidInput, "unknown plan " + post.ControlPlanID);
			if (!plan.IsActive || !plan.CanCreateRegistrations)
				throw new CommandFailure(AccessViolation, "the plan " + plan.Name + " takes no registrations");
			if (post.ItemIDs == null || post.ItemIDs.Count == 0 || post.ItemIDs.Any(id => project.PlanItems(plan).All(i => i.ID != id)))
				throw new CommandFailure(InvalidInput, "the registration names no points of " + plan.Name);
			if (string.IsNullOrWhiteSpace(post.Comment) && post.Photos?.Any() != true)
				throw new CommandFailure(InvalidInput, "the registration has neither comment nor photo");
			foreach (var photo in post.Photos ?? new List<PostControlPlanImage>())
				if (photo.BinaryStoreGuid == null || !Data.UploadSlots.TryGetValue(photo.BinaryStoreGuid, out var slot) || slot.Owner != user || slot.Data == null)
					throw new CommandFailure(InvalidInput, "no uploaded file " + photo.BinaryStoreGuid);

			var stored = post.ID != 0
				? project.ControlPlanRegistrations.FirstOrDefault(r => r.ID == post.ID)
				: project.ControlPlanRegistrations.FirstOrDefault(r => post.Guid != null && r.Post.Guid == post.Guid);
			if (post.ID != 0 && stored == null)
				throw new CommandFailure(InvalidInput, "unknown registration " + post.ID);
			if (stored != null && post.ID == 0)
				return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
			var now = DateTime.UtcNow;
			if (stored == null)
			{
				stored = new ServerControlPlanRegistration { ID = Data.NextTaskID(), Plan = plan, Number = project.ControlPlanRegistrations.Count(r => r.Plan == plan) + 1, Author = member, Created = now };
				project.ControlPlanRegistrations.Add(stored);
			}
			post.ID = stored.ID;
			post.Guid ??= Guid.NewGuid().ToString();
			stored.Post = post;
			stored.Modified = now;
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = now };
		}

		/// <summary>
		/// The registrations on any of the points, and the checklists made on them; each with its Checklist data, which the
		/// app reads for every registration.
		/// </summary>
		public ResponseListControlPlanRegistrationCompactItem GetControlPlanRegistrationCompactItem(List<int> planItemIds)
		{
			var registrations = project.ControlPlanRegistrations.Where(r => r.Post.ItemIDs.Any(id => planItemIds?.Contains(id) == true)).Select(r => new ControlPlanRegistrationCompactItem
			{
				ID = r.ID,
				TypeID = r.Plan.ReflectedChecklistTypeID ?? 0,
				ControlPlanID = r.Plan.ID,
				ControlPlanItemIDs = r.Post.ItemIDs.ToList(),
				Type = ControlPlanRegistrationTypeEnum.Simple,
				Title = r.Title,
				Detail = r.Post.Comment,
				CreatedDate = r.Created,
				ModifiedDate = r.Modified,
				ModifiedString = r.Modified.ToString("yyyy-MM-dd HH:mm"),
				StatusColor = ClosedColor,
				Status = CombinedCheckStatusEnum.Closed,
				Location = new LocationCompactItem { Zones = new List<string>() },
				Checklist = new ChecklistData(),
			});
			var checklists = project.Checklists.Where(c => c.ControlPlanItemID.HasValue && planItemIds?.Contains(c.ControlPlanItemID.Value) == true).Select(c => new ControlPlanRegistrationCompactItem
			{
				ID = c.ID,
				TypeID = c.Template.TypeID,
				ControlPlanID = project.ControlPlans.FirstOrDefault(p => project.PlanItems(p).Any(i => i.ID == c.ControlPlanItemID))?.ID ?? 0,
				ControlPlanItemIDs = new List<int> { c.ControlPlanItemID.Value },
				Type = ControlPlanRegistrationTypeEnum.Checklist,
				Title = c.Title,
				Detail = c.Template.Name,
				CreatedDate = c.Created,
				ModifiedDate = c.Modified,
				ModifiedString = c.Modified.ToString("yyyy-MM-dd HH:mm"),
				StatusColor = c.Closed ? ClosedColor : OngoingColor,
				Status = c.Closed ? CombinedCheckStatusEnum.Closed : CombinedCheckStatusEnum.Open,
				Location = new LocationCompactItem { Zones = new List<string>() },
				Checklist = new ChecklistData { WorkPackageID = c.WorkPackageID, WorkFlowID = c.WorkflowID },
			});
			return new ResponseListControlPlanRegistrationCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = registrations.Concat(checklists).OrderByDescending(r => r.ModifiedDate).ToList(),
			};
		}

		/// <summary>
		/// The registrations by the IDs of the checklists they are reflected in, as they were sent.
		/// </summary>
		public ResponseListAPP_ControlPlanRegistration GetControlPlanRegistrations(List<int> reflectedChecklistIDs)
		{
			return new ResponseListAPP_ControlPlanRegistration
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = project.ControlPlanRegistrations.Where(r => reflectedChecklistIDs?.Contains(r.ID) == true).Select(r => new APP_ControlPlanRegistration
				{
					PostData = r.Post,
					ControlPlanID = r.Plan.ID,
					TypeName = r.Plan.Types.First(t => t.Groups.Any(g => g.Items.Any(i => r.Post.ItemIDs.Contains(i.ID)))).Name,
					GroupName = r.Plan.Types.SelectMany(t => t.Groups).First(g => g.Items.Any(i => r.Post.ItemIDs.Contains(i.ID))).Name,
					IdentificationField = r.Title,
					Photos = (r.Post.Photos ?? new List<PostControlPlanImage>()).Select(p => new APP_ControlPlanRegistrationPhoto
					{
						Guid = p.Guid,
						FileName = p.FileName,
						Url = serviceBaseUrl() + ServerHost.FilesPath + p.BinaryStoreGuid,
						Thumbnail = serviceBaseUrl() + ServerHost.FilesPath + p.BinaryStoreGuid,
					}).ToList(),
					Modified = r.Modified,
				}).ToList(),
			};
		}

		/// <summary>
		/// Registrations planned on drawings or models; the seed plans none.
		/// </summary>
		public ResponseListAPP_ControlPlanRegistration GetPlannedControlPlanRegistrations(List<string> plannedIDs)
		{
			return new ResponseListAPP_ControlPlanRegistration { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new List<APP_ControlPlanRegistration>() };
		}

		/// <summary>
		/// The plan points an activity covers; the seed's projects have no activities, so an activity covers none.
		/// </summary>
		public ResponseListAPP_ActivityControlPlanItem GetControlPlanItems(int activityID)
		{
			return new ResponseListAPP_ActivityControlPlanItem { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new List<APP_ActivityControlPlanItem>() };
		}

		/// <summary>
		/// How far each point is registered: per zone of the point, closed once a registration or a completed checklist is
		/// on the point; the merged extent adds the zones up.
		/// </summary>
		public ResponseListAPP_ControlPlanItemExtentData GetControlPlanItemExtentData(List<int> controlPlanItemID)
		{
			var items = project.ControlPlans.SelectMany(project.PlanItems).Where(i => controlPlanItemID?.Contains(i.ID) == true);
			APP_ControlPlanItemExtent Extent(int itemID, string zone, int total, int closed) => new APP_ControlPlanItemExtent
			{
				ControlPlanItemID = itemID,
				ZoneName = zone,
				TotalCount = total,
				ClosedCount = closed,
				OpenCount = total - closed,
				PercentageText = (total == 0 ? 0 : closed * 100 / total) + "%",
				DonutSegments = new List<APP_ExtentDonutSegment>
				{
					new APP_ExtentDonutSegment { Percentage = total == 0 ? 0 : closed * 100 / total, Color = "#43A047" },
					new APP_ExtentDonutSegment { Percentage = total == 0 ? 100 : 100 - closed * 100 / total, Color = "#E0E0E0" },
				},
			};
			return new ResponseListAPP_ControlPlanItemExtentData
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = items.Select(item =>
				{
					var done = project.ControlPlanRegistrations.Any(r => r.Post.ItemIDs.Contains(item.ID)) || project.Checklists.Any(c => c.ControlPlanItemID == item.ID && c.Closed) ? 1 : 0;
					var extents = item.Zones.Select(z => Extent(item.ID, z.Name, 1, done)).ToList();
					return new APP_ControlPlanItemExtentData { ControlPlanItemID = item.ID, Extents = extents, MergedExtent = Extent(item.ID, null, extents.Count, extents.Sum(e => e.ClosedCount)) };
				}).ToList(),
			};
		}

		#endregion

		#region Printing

		/// <summary>The print service is this server.</summary>
		public ResponseString GetPrintServiceAddress()
		{
			return new ResponseString { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = serviceBaseUrl() };
		}

		/// <summary>
		/// A checklist, or a registration on a plan (by the checklist it is reflected in), as a PDF: its items and values.
		/// </summary>
		public ResponseString PrintChecklist(int checklistID, ChecklistExportSettings settings)
		{
			var checklist = project.Checklists.FirstOrDefault(c => c.ID == checklistID);
			var registration = project.ControlPlanRegistrations.FirstOrDefault(r => r.ID == checklistID);
			List<(string, string)> lines;
			string title;
			if (checklist != null)
			{
				title = checklist.Title + " " + checklist.Template.Name + (checklist.Closed ? " (completed)" : "");
				lines = checklist.Template.Items.Where(t => t.Type == TemplateItemTypeEnum.Body)
					.Select(t => (t.Name, checklist.Items.FirstOrDefault(i => i.Key == t.Key)?.Value ?? "")).ToList();
			}
			else if (registration != null)
			{
				title = registration.Title + " " + registration.Plan.Name;
				lines = project.PlanItems(registration.Plan).Where(i => registration.Post.ItemIDs.Contains(i.ID)).Select(i => (i.ItemNumber + " " + i.Subject, "registered")).ToList();
				lines.Add(("Comment", registration.Post.Comment ?? ""));
			}
			else
				throw new CommandFailure(InvalidInput, "unknown checklist " + checklistID);
			return Printed(title + ".pdf", title, lines);
		}

		/// <summary>
		/// A task or daily log report as a PDF: its title, values and entries.
		/// </summary>
		public ResponseString PrintPdfReport(int taskID, bool includeAttachments, bool largeImages)
		{
			var task = VisibleTasks().FirstOrDefault(t => t.ID == taskID);
			var log = project.DailyLogs.FirstOrDefault(l => l.ID == taskID && (l.State != DailyLogStateEnum.DraftDailyLog || l.Author == user));
			if (task != null)
			{
				var lines = new List<(string, string)> { ("Type", task.Template.Name), ("Responsible", task.ResponsibleRole?.Name ?? ""), ("Deadline", task.Deadline?.ToString("yyyy-MM-dd") ?? ""), ("Description", task.Description ?? "") };
				lines.AddRange(task.Entries.Select(e => (e.DateString + " " + e.Title, string.Join("; ", (e.Lines ?? new List<APP_TaskReportEntryLine>()).Select(l => l.Key + " " + l.Value)))));
				if (includeAttachments)
					lines.AddRange(task.Entries.SelectMany(e => e.Attachments ?? new List<APP_TaskReportEntryAttachment>()).Select(a => ("Attachment", a.Caption ?? a.DataUrl)));
				return Printed(task.IdentificationField + ".pdf", task.IdentificationField + " " + task.Title, lines);
			}
			if (log != null)
			{
				var lines = new List<(string, string)> { ("Work package", log.ResponsibleRole.Name), ("Date", log.EntryDate.ToString("yyyy-MM-dd")), ("State", log.State.ToString()), ("Description", log.Description ?? "") };
				if (includeAttachments)
					lines.AddRange(log.Attachments.Select(a => ("Attachment", a.Caption ?? a.DataUrl)));
				return Printed("Daily log " + log.EntryDate.ToString("yyyy-MM-dd") + ".pdf", "Daily log " + log.ResponsibleRole.Name + " " + log.EntryDate.ToString("yyyy-MM-dd"), lines);
			}
			throw new CommandFailure(InvalidInput, "unknown task " + taskID);
		}

		/// <summary>
		/// Writes the lines on A4 pages and keeps the PDF as a file of the server; answers its address.
		/// </summary>
		ResponseString Printed(string fileName, string title, List<(string Label, string Value)> lines)
		{
			GlobalFontSettings.FontResolver ??= new ServerFontResolver();
			using var document = new PdfDocument();
			document.Info.Title = title;
			var font = new XFont(ServerFontResolver.Family, 10);
			var bold = new XFont(ServerFontResolver.Family, 10, XFontStyleEx.Bold);
			XGraphics page = null;
			double y = 0;
			void Line(string text, XFont lineFont)
			{
				if (page == null || y > 800)
				{
					page?.Dispose();
					page = XGraphics.FromPdfPage(document.AddPage());
					y = 50;
				}
				page.DrawString(text, lineFont, XBrushes.Black, new XPoint(50, y));
				y += 16;
			}
			Line(project.Name + " (" + project.Number + ")", font);
			Line(title, bold);
			y += 8;
			foreach (var (label, value) in lines)
				Line(label + ": " + value, font);
			page.Dispose();
			using var stream = new MemoryStream();
			document.Save(stream, false);

			var slot = Data.StoreFile(user, fileName, stream.ToArray());
			return new ResponseString { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = serviceBaseUrl() + ServerHost.FilesPath + slot.Guid };
		}

		#endregion
	}
}
