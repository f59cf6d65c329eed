/*
 * Loads one task report through a task cache, turns the cached report, task item and
 * send-checklist data into a Report made of display groups, and hands it to listeners through
 * ReportReady. The private constructor subscribes to the cache's change and failure events and to
 * the task and checklist outboxes, and DisposeViewModel removes those same subscriptions. Outbox
 * changes can poke or refresh the cache and re-evaluate a status banner, which shows one message
 * chosen by a fixed priority. The class also opens the right checklist page for a send-checklist
 * item and checks whether another task may be linked to this one.
 */
using Common.Caching.Synchronization;
using Common.Controls.Form;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls.ChecklistCommentAndAttachmentsEditor;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.Views;
using Field.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Field.ViewModels
{
	public class ReportViewModel : Common.ViewModels.ViewModelBase
	{
		// Public events
		public event EventHandler<Report> ReportReady;
		public event EventHandler ReplyClicked;
		public event EventHandler MoreClicked;
		public event EventHandler OKClicked;

		// Commands
		public ICommand ReplyCommand { get; private set; }

		// View properties
		bool _IsModal;
		public bool IsModal
		{
			get => _IsModal;
			set { _IsModal = value; OnPropertyChanged(nameof(IsModal)); }
		}
		
		bool _ShowReviewStatus;
		public bool ShowReviewStatus
		{
			get => _ShowReviewStatus;
			set { _ShowReviewStatus = value; OnPropertyChanged(nameof(ShowReviewStatus)); }
		}

		bool _ShowMessage;
		public bool ShowMessage
		{
			get => _ShowMessage;
			set { _ShowMessage = value; OnPropertyChanged(nameof(ShowMessage)); }
		}

		bool _IsReplyEnabled;
		public bool IsReplyEnabled
		{
			get => _IsReplyEnabled;
			set { _IsReplyEnabled = value; OnPropertyChanged(nameof(IsReplyEnabled)); }
		}

		string _Message;
		public string Message
		{
			get => _Message;
			set { _Message = value; OnPropertyChanged(nameof(Message)); }
		}

		/// <summary>
		/// These defaults are the same pair ShowInfoMessage uses, so the banner starts in the info
		/// style.
		/// </summary>
		Color _MessageColor = CalbedexColors.Blue;
		public Color MessageColor
		{
			get => _MessageColor;
			set { _MessageColor = value; OnPropertyChanged(nameof(MessageColor)); }
		}

		Color _MessageTextColor = CalbedexColors.White;
		public Color MessageTextColor
		{
			get => _MessageTextColor;
			set { _MessageTextColor = value; OnPropertyChanged(nameof(MessageTextColor)); }
		}

		TaskCompactItem _Task;
		public TaskCompactItem Task
		{
			get => _Task;
			// ShowReplyButton is notified here because it reads Task.IsManagedHoldPointsChecklist.
			private set { _Task = value; BreadcrumbUtilities.UpdateBreadcrumb(); OnPropertyChanged(nameof(ShowReplyButton)); }
		}

		bool _IsMoreButtonEnabled;
		public bool IsMoreButtonEnabled {
			get => _IsMoreButtonEnabled;
			set { _IsMoreButtonEnabled = value; OnPropertyChanged(nameof(IsMoreButtonEnabled)); }
		}

		public TaskCache Cache { get; }
		/// <summary>
		/// Falls back to 0 when there is no cache or report. UpdateMessage compares the task's
		/// LatestRevisionID against this value.
		/// </summary>
		public int ReportLastRevisionID => Cache?.Report?.LastRevisionID ?? 0;

		// Properties
		public int TaskID => Task.TaskID;
		public BimSelection Selection => BimSelection.From(Cache.Task?.Locations?.FirstOrDefault());
		/// <summary>
		/// For example, with ShowReviewStatus false and IsManagedHoldPointsChecklist null or false,
		/// the button shows. It hides when reviewing or when the value is true.
		/// </summary>
		public bool ShowReplyButton => !ShowReviewStatus && Task?.IsManagedHoldPointsChecklist != true;

		/// <summary>
		/// Both public constructors chain here first. The cache is obtained for ProjectID before
		/// any TaskID is known, and each public constructor assigns Cache.TaskID afterwards and
		/// recomputes the message.
		/// </summary>
		ReportViewModel()
		{
			PullToRefreshCommand = new Command(PullToRefresh);
			RefreshCommand = new ClickCommand(() => Update());

			ReplyCommand = new ClickCommand(() => ReplyClicked?.Invoke(this, EventArgs.Empty));
			Message = L.T("The task has an update in the outbox.");

			Cache = ProjectCache.Instance.GetTaskCache(ProjectID);
			Cache.CacheChanged += Cache_CacheChanged;
			Cache.Failed += Cache_Failed;

			Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 += ChecklistOutbox_Changed;

			UpdateMessage();
		}

		/// <summary>
		/// Setting Task right away makes TaskID and the page title available before the cache has
		/// loaded anything.
		/// </summary>
		public ReportViewModel(TaskCompactItem item) : this()
		{
			Task = item;
			Cache.TaskID = item.TaskID;

			PageTitle = item.IdentificationField;
			UpdateMessage();
		}

		/// <summary>
		/// Task stays null on this path until Cache_CacheChanged reads it from the cache.
		/// </summary>
		public ReportViewModel(int taskID) : this()
		{
			Cache.TaskID = taskID;

			UpdateMessage();
		}

		/// <summary>
		/// The Reply and More buttons are enabled only if a report is already cached. The cache
		/// update then reports back through Cache_CacheChanged or Cache_Failed, and the task outbox
		/// is fired after it.
		/// </summary>
		protected void LoadReport(bool loadFromCache = false)
		{
			IsReplyEnabled = IsMoreButtonEnabled = Cache.Report != null;
			Cache.Update(loadFromCache, true);
			Outbox<TaskAction>.Instance.Fire();
		}
		
		/// <summary>
		/// NoData follows whether a report exists, and "No report" is the text UpdateNoData is
		/// given for the empty state.
		/// </summary>
		protected void UpdateBusy()
		{
			NoData = Cache.Report == null;
			UpdateNoData(Cache, false, L.T("No report"));
		}

		/// <summary>
		/// Returns null when no task is known. Otherwise it asks the print service for a PDF of
		/// this task and turns the response value into a URL.
		/// </summary>
		public async Task<string> GetPDFReportURL(PrintTaskSettings settings)
		{
			if(Task == null)
			{
				return null;
			}

			var service = await WS.GetPrintService();
			var response = await service.PrintPdfReportAsync(Task.TaskID, settings.IncludeAttachments, settings.ExtraLargeImages);
			return FieldUtilities.GetURL(response.Value);
		}

		#region Update utilities

		/// <summary>
		/// Draft actions never affect this view. An action that targets this task, or links to it,
		/// pokes the cache. A linking action also triggers a full Update, so an action on another
		/// task whose LinkedTaskID equals this TaskID runs both.
		/// </summary>
		void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
		{
			if(e.Action.IsDraft)
			{
				// ignore draft task
				return;
			}

			if (e.Action.ObjectID == Cache.TaskID || e.Action.LinkedTaskID == Cache.TaskID)
			{
				// Local update or remote update of this report or other report that links to this report
				Cache.Poke(false, true);
			}
			if (e.Action.LinkedTaskID == Cache.TaskID)
			{
				// Did update another report that links to this report - need to update server and run poke afterwards
				Update();
			}
			UpdateMessage();
		}

		/// <summary>
		/// Without a send checklist there is nothing to match, so even the banner is left as it is.
		/// </summary>
		void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
		{
			if(Cache?.SendChecklist == null)
			{
				// No checklist, no need to update
				return;
			}

			UpdateMessage();

			// Only successful actions refresh the cache, and only when the action's ID matches a
			// checklist instance ID or its GUID matches an outline InstanceGuid.
			if (e.ActionState == ActionState.Success)
			{
				var ids = Cache.SendChecklist?.Checklists?.Select(c => c?.Instance?.ID).Where(id => id != null).ToList();
				var guids = Cache.SendChecklist?.Checklists?.Select(c => c?.Outline?.InstanceGuid).Where(g => !string.IsNullOrWhiteSpace(g)).ToList();

				if(ids?.Contains(e.Action.ObjectID) == true || guids?.Contains(e.Action.ObjectGuid) == true)
				{
					Cache.Update();
				}
			}
		}

		/// <summary>
		/// Task is assigned before the report is built because ConvertToReport reads
		/// Task.StatusColor, and UpdateMessage reads Task.LatestRevisionID afterwards.
		/// </summary>
		void Cache_CacheChanged(object sender, object e)
		{
			IsBusy = false;
			// The buttons are enabled here without checking the report, unlike in LoadReport.
			IsReplyEnabled = IsMoreButtonEnabled = true;
			UpdateBusy();

			Task = Cache.GetItem();
			DispatchReportReady(ConvertToReport(Cache.Report, Task, Cache.SendChecklist));

			PageTitle = Task?.IdentificationField;
			UpdateMessage();
		}

		/// <summary>
		/// On failure only the no-data state is refreshed. IsBusy and the buttons are left
		/// unchanged.
		/// </summary>
		void Cache_Failed(object sender, object e)
		{
			UpdateBusy();
		}

		#endregion

		#region Utilities

		/// <summary>
		/// A null item counts as Normal. Normal, SafetyIssue, SafetyObservation and
		/// SoldUnitObservation get the full task layout, and Checklist gets the checklist layout.
		/// Any other usage yields a Report with only its header fields and no groups.
		/// </summary>
		Report ConvertToReport(APP_TaskReport report, TaskCompactItem item, APP_SendChecklistTask sendChecklist)
		{
			var usage = item?.TypeUsage ?? CommentTypeUsageEnum.Normal;
			bool isNormal = usage switch
			{
				CommentTypeUsageEnum.Normal => true,
				CommentTypeUsageEnum.SafetyIssue => true,
				CommentTypeUsageEnum.SafetyObservation => true,
				CommentTypeUsageEnum.SoldUnitObservation => true,
				_ => false
			};

			bool isSoldUnit = usage == CommentTypeUsageEnum.SoldUnitObservation;

			// Sold unit observations hide TypeName. Non-normal usages get a null Color, and normal
			// ones fall back to 0 when Task is null.
			var r = new Report {
				Number = report.IdentificationField,
				Title = report.Title,
				TypeName = isSoldUnit ? null : report.TypeName,
				Color = isNormal ? (Task?.StatusColor ?? 0u) : (uint?)null,
				FooterText = Common.Utilities.CalbedexUtil.GetUpdatedText(Cache.LastUpdated)
			};

			// Groups are added in display order: linked tasks if any, header columns, a location
			// image group by location type, custom properties if any, then one group per report
			// entry.
			if (isNormal)
			{
				var linkedTasks = ToTaskAttachmentData(report.LinkedTasks);
				if (linkedTasks.Any())
				{
					r.Groups.Add(new ReportLinkedTasks {
						LinkedTasks = linkedTasks
					});
				}

				r.Groups.Add(new ReportColumn()
				{
					Formatting = RowFormatting.Header,
					ColumnA =  ToReportLines(report.ColumnA),
					ColumnB = ToReportLines(report.ColumnB)
				});
				LocationType locationType = LocationUtilities.ToLocationType(item?.Location?.LocationTypeID);
				// 2D and coordinate-system locations get near and far 2D images, and 3D adds a 3D
				// image. Any other location type adds no location group.
				if (locationType == LocationType._2D || locationType == LocationType.CoordinateSystem)
				{
					r.Groups.Add(new ReportLocation2D {
						ImageCloseURL = LocationUtilities.LocationImage2DNear(report),
						ImageFarURL = LocationUtilities.LocationImage2DFar(report)
					});
				}
				else if (locationType == LocationType._3D)
				{
					r.Groups.Add(new ReportLocation2D3D() {
						Image2DCloseURL = LocationUtilities.LocationImage2DNear(report),
						Image2DFarURL = LocationUtilities.LocationImage2DFar(report),
						Image3DURL = LocationUtilities.LocationImage3D(report)
					});
				}
				if (report.CustomPropertiesColumnA != null && report.CustomPropertiesColumnA.Any())
				{
					r.Groups.Add(new ReportColumn()
					{
						Formatting = RowFormatting.Normal,
						ColumnA = ToReportLines(report.CustomPropertiesColumnA),
						ColumnB = ToReportLines(report.CustomPropertiesColumnB)
					});
				}
				foreach (var e in report.Entries)
				{
					var entry = new ReportEntry
					{
						Header1 = e.DateString,
						Header2 = e.Title,
						Lines = e.Lines?.Select(ToReportLine).ToList()
					};

					// Entries without attachments keep whatever default Attachments the
					// ReportEntry has.
					if (e.Attachments != null && e.Attachments.Any())
					{
						entry.Attachments = e.Attachments.Select(x => new ReportAttachment()
						{
							Title = x.Caption,
							FileURL = FieldUtilities.GetURL(x.RemoteFileUrl),
							ThumbnailURL = UrlUtilities.HTTPSify(GetThumbnailURL(x)),
							FileStoreAreaFileRevisionID = x.AreaFileRevisionID,
							NewVersionAvailable = x.NewVersionAvailable,
							NewVersionFileURL = FieldUtilities.GetURL(x.NewVersionFileURL),
						}).ToList();
					}

					r.Groups.Add(entry);
				}
			}
			else if (usage == CommentTypeUsageEnum.Checklist)
			{
				// The layout is Status header, status group, Checklist header, and one item per
				// checklist. The Comments header appears only when the audit trail has entries,
				// but the audits group is always added.
				r.Groups.Add(new ReportHeader {
					Title = L.T("Status")
				});
				r.Groups.Add(new SendChecklistStatus(sendChecklist));

				r.Groups.Add(new ReportHeader {
					Title = L.T("Checklist")
				});

				foreach (var checklist in sendChecklist.Checklists)
				{
					r.Groups.Add(new SendChecklistItem(checklist, sendChecklist.ChecklistTypeID, sendChecklist.ChecklistTypeName));
				}

				if (sendChecklist.AuditTrail.Any())
				{
					r.Groups.Add(new ReportHeader {
						Title = L.T("Comments")
					});
				}
				r.Groups.Add(new SendChecklistAudits(sendChecklist.AuditTrail));
			}

			return r;
		}

		/// <summary>
		/// A null list maps to null, not to an empty list, so a missing column stays missing.
		/// </summary>
		List<ReportLine> ToReportLines(List<APP_TaskReportProperty> properties)
		{
			if (properties == null)
			{
				return null;
			}

			return properties.Select(ToReportLine).ToList();
		}

		ReportLine ToReportLine(APP_TaskReportProperty property)
		{	
			// Lines that point to a checklist or a reflected checklist become links. OR-ing
			// 0xFF000000 forces full alpha, so a stored 0x00FF00 becomes 0xFF00FF00, which is
			// opaque green.
			var line = new TaskReportLine {
				IsLink = property.ChecklistID != null || property.ReflectedChecklistID != null,
				Key = property.Key,
				Value = property.Value,
				CircleColor = property.Color != null ? Color.FromUint((uint)(property.Color | 0xFF000000u)) : (Color?)null,
				ChecklistID = property.ChecklistID,
				ChecklistTypeID = property.ChecklistTypeID,
				ReflectedChecklistID = property.ReflectedChecklistID
			};
			// Lines with a direct checklist link never show a circle, even when a colour is
			// present.
			if (property.ChecklistID != null)
			{
				line.CircleColor = null;
			}
			return line;
		}

		/// <summary>
		/// Entry lines are plain key and value pairs and are never links.
		/// </summary>
		ReportLine ToReportLine(APP_TaskReportEntryLine line)
		{
			return new ReportLine {
				IsLink = false,
				Key = line.Key,
				Value = line.Value
			};
		}

		/// <summary>
		/// The server thumbnail wins. Without one, files other than images or PDFs get the bundled
		/// document image, and images and PDFs use their own file URL as the thumbnail.
		/// </summary>
		string GetThumbnailURL(APP_TaskReportEntryAttachment attachment)
		{
			if (!string.IsNullOrEmpty(attachment.ThumbnailUrl))
			{
				return attachment.ThumbnailUrl;
			}

			var type = FileUtilities.GetFileType(attachment.RemoteFileUrl);
			if (type != FileType.Image && type != FileType.Pdf)
			{
				return "DocumentThumbnail.png";
			}
			return attachment.RemoteFileUrl;
		}
		

		#region Local data

		/// <summary>
		/// Pending outbox actions that link to this task come first, with the unsent colour read
		/// through L.T and its "0x" prefix changed to "#". Server-linked tasks follow.
		/// </summary>
		ObservableCollection<TaskAttachmentData> ToTaskAttachmentData(List<APP_TaskReportLinkedTaskItem> linkedTasks)
		{
			var result = new ObservableCollection<TaskAttachmentData>();
			var localLinks = Outbox<TaskAction>.Instance.GetActions(x => x.LinkedTaskID == Cache.TaskID);
			if (localLinks != null && localLinks.Any())
			{
				foreach (var linkedTask in localLinks)
				{
					result.Add(new TaskAttachmentData {
						IdentificationField = linkedTask.IdentificationField + " " + linkedTask.Title,
						TaskID = linkedTask.ObjectID,
						IconColor = Color.FromHex(L.T("#RegistrationUnsent").Replace("0x", "#")),
						StrokeColor = CalbedexColors.GrayLighter,
						Guid = linkedTask.ObjectGuid
					});
				}
			}

			if (linkedTasks != null && linkedTasks.Any())
			{
				foreach (var linkedTask in linkedTasks)
				{
					result.Add(new TaskAttachmentData {
						TaskID = linkedTask.TaskID,
						StrokeColor = CalbedexColors.GrayLighter,
						IconColor = Color.FromHex($"{linkedTask.StatusColor:X}"),
						IdentificationField = linkedTask.IdentificationField + " " + linkedTask.Title
					});
				}
			}

			return result;
		}
		
		#endregion

		#endregion

		/// <summary>
		/// Returns the page to push, or null after showing an alert or when nothing can be opened.
		/// When the type is known, template availability is checked first and also decides between
		/// PDF and normal compose pages.
		/// </summary>
		public Page GetSendChecklistPage(SendChecklistItem item)
		{
			var isPDFType = false;

			if (item.TypeID != null)
			{
				var (template, isAvailable, title, body) = FieldChecklistUtilities.IsChecklistTemplateAvailable(item.TypeID.Value);
				isPDFType = template is not null && FieldChecklistUtilities.IsChecklistPDFType(template);
				if (!isAvailable)
				{
					// Can't open the checklist, so show alert
					Navigation.DisplayAlert(title, body, L.T("OK"));
					return null;
				}
			}

			// Editable
			if (item.ChecklistID != null)
			{
				var hasWriteAccess = item.HasWriteAccess;
				var id = item.ChecklistID.Value;
				// Show outgoing checklist
				if (Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(id, out var action))
				{
					// Edit
					return isPDFType
						? new ComposeChecklistPDFPage(action)
						: new ComposeChecklistPage(action);
				}
				// Show from checklist
				if (action == null)
				{
					// Without write access a PDF-type checklist opens read-only, and a normal one
					// opens as a printed PDF in the viewer. With write access both open for
					// editing.
					return isPDFType
						? new ComposeChecklistPDFPage(id, item.IdentificationNumber, !hasWriteAccess)
						: hasWriteAccess
							? new ComposeChecklistPage(id)
							: PDFViewerPage.GetPage(
								async () => await System.Threading.Tasks.Task.Run(async () => (await (await WS.GetPrintService()).PrintChecklistAsync(id, new ChecklistExportSettings())).Value),
								item.IdentificationNumber,
								true);
				}
			}

			// Instantiate template
			if (item.TypeID != null)
			{
				// Reaching this branch is reported as a non-fatal error before the code continues.
				CrashReporting.ReportError(" ReportViewModel: ChecklistID is null, remove this paragraph if it never happens");
				if (!Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(item.InstanceGuid, out var action))
				{
					// When the outbox lookup by instance GUID fails, no page is returned.
					return default;
				}

				if (action != null)
				{
					// Edit pending outgoing checklist
					return isPDFType ? new ComposeChecklistPDFPage(action) : new ComposeChecklistPage(action);
				}
				// Instantiate type
				var typeID = item.TypeID.Value;
				// A new checklist is created from the type only when FieldChecklistUtilities
				// allows it. Otherwise the returned title and body are shown as an alert.
				var (checklist, canCreateChecklist, title, body) = FieldChecklistUtilities.CanCreateChecklist(typeID);
				if (!canCreateChecklist)
				{
					// Can't instantiate type, so show alert
					Navigation.DisplayAlert(title, body, L.T("OK"));
					return null;
				}
				// Ties the new checklist to the send-checklist instance GUID and to this task.
				// TaskID needs Task to be set here.
				checklist.Guid = item.InstanceGuid;
				checklist.ManagedByCommentID = TaskID;
				var typeIdentifier = new ChecklistTypeIdentifier { TypeID = typeID };
				return isPDFType
					? new ComposeChecklistPDFPage(checklist, typeIdentifier)
					: new ComposeChecklistPage(checklist, typeIdentifier);
			}
			// No checklist nor type, so can't do anything
			return null;
		}
		
		/// <summary>
		/// Rules are checked in order and the first match gives the message. With no match the
		/// result is (true, ""). For example, a SafetyObservation task linking to a Normal task
		/// returns false with the safety observation message. Task and Cache.Report must be
		/// non-null.
		/// </summary>
		public (bool, string) CanLinkToTask(TaskCompactItem linkToTask)
		{
			var message = "";
			// Only server-side links are checked for duplicates.
			var links = Cache.Report.LinkedTasks?.Select(t => t.TaskID).ToList() ?? new List<int>();
			if (Task.TypeUsage == CommentTypeUsageEnum.SafetyObservation && linkToTask.TypeUsage != CommentTypeUsageEnum.SafetyIssue)
			{
				message = L.T("Safety observations can only be linked to safety issues.");
			}
			else if (Task.TypeUsage == CommentTypeUsageEnum.Normal && linkToTask.TypeUsage == CommentTypeUsageEnum.SafetyObservation)
			{
				message = L.T("Only safety issues can be linked to safety observations.");
			}
			else if (Task.TaskID == linkToTask.TaskID)
			{
				message = L.T("The task cannot be linked to itself.");
			}
			else if (links.Contains(linkToTask.TaskID))
			{
				message = L.T("This task is already linked.");
			}
			return (string.IsNullOrEmpty(message), message);
		}

		void PullToRefresh()
		{
			// The pull flag is set before Update so the refresh is shown as a pull.
			IsPullingToRefresh = true;
			Update();
		}

		public void DispatchReportReady(Report report)
		{
			ReportReady?.Invoke(this, report);
		}

		/// <summary>
		/// The cache load comes first, and then the no-data state is refreshed from whatever report
		/// is cached at that moment.
		/// </summary>
		public void Update(bool loadFromCache = false)
		{
			LoadReport(loadFromCache);
			UpdateBusy();
		}

		/// <summary>
		/// Messages in order of priority are review status, sending a task update, pending task
		/// update (rejected, offline or unsent), saving a checklist, pending checklist, outdated
		/// report, and otherwise hidden. Only the first checklist instance ID and the first
		/// non-blank GUID are checked.
		/// </summary>
		void UpdateMessage()
		{
			int? checklistID = Cache?.SendChecklist?.Checklists?.Select(c => c.Instance?.ID).FirstOrDefault(id => id != null);
			string checklistGuid = Cache?.SendChecklist?.Checklists?.Select(c => c.Outline?.InstanceGuid).FirstOrDefault(g => !string.IsNullOrWhiteSpace(g));

			var hasReport = Cache?.Report != null;
			var hasTaskAction = Outbox<TaskAction>.Instance.ContainsAction(Cache.TaskID);
			var hasChecklistAction = (checklistID != null && Outbox<ChecklistAction>.Instance.ContainsAction(checklistID.Value)) || (!string.IsNullOrEmpty(checklistGuid) && Outbox<ChecklistAction>.Instance.ContainsAction(checklistGuid));
			var isProcessingTaskAction = Outbox<TaskAction>.Instance.IsProcessing(Cache.TaskID);
			var isProcessingChecklistAction = (checklistID != null && Outbox<ChecklistAction>.Instance.IsProcessing(checklistID.Value)) || (!string.IsNullOrEmpty(checklistGuid) && Outbox<ChecklistAction>.Instance.IsProcessing(checklistGuid));
			var isOffline = !DependencyServiceFactory.AppUtils.IsInternetAvailable();
			// With LatestRevisionID 12, a cached report at revision 10 counts as outdated. A null
			// LatestRevisionID compares as false, and so does a missing report.
			var hasNewerReportFromServer = Task?.LatestRevisionID > ReportLastRevisionID && hasReport;
			if (ShowReviewStatus)
			{
				if (hasNewerReportFromServer)
				{
					ShowInfoMessage(L.T("Update the report and review the changes."));
				}
				else
				{
					ShowInfoMessage(L.T("Review the changes and send again if necessary."));
				}
			}
			else if (isProcessingTaskAction)
			{
				ShowInfoMessage(L.T("Sending..."));
			}
			else if (hasTaskAction)
			{
				if (Outbox<TaskAction>.Instance.IsRejected(Cache.TaskID))
				{
					ShowWarningMessage(L.T("Your update could not be sent."));
				}
				else if (isOffline)
				{
					ShowOfflineMessage(L.T("Offline. Your update will be sent when you are online again."));
				}
				else
				{
					ShowInfoMessage(L.T("Your update has not been sent yet."));
				}
			}
			// ChecklistAction
			else if (isProcessingChecklistAction)
			{
				ShowInfoMessage(L.T("Saving checklist") + "...");
			}
			else if (hasChecklistAction)
			{
				// Any checklist action that is pending and not processing is shown with the
				// offline text, whatever the connection state.
				ShowOfflineMessage(L.T("Offline. Your checklist will be saved when you are online again."));
			}
			else if (hasNewerReportFromServer)
			{
				ShowWarningMessage(L.T("The report is outdated. Update to get the newest data."));
			}
			else
			{
				ShowMessage = false;
			}
		}

		public void ShowInfoMessage(string message)
		{
			ShowStatusMessage(message, CalbedexColors.Blue, CalbedexColors.White);
		}

		public void ShowWarningMessage(string message)
		{
			ShowStatusMessage(message, CalbedexColors.Yellow, CalbedexColors.GrayDark);
		}

		public void ShowOfflineMessage(string message)
		{
			ShowStatusMessage(message, CalbedexColors.Gray, CalbedexColors.White);
		}

		/// <summary>
		/// The shared setter for the three banner styles. It shows the banner and sets its text and
		/// both colours.
		/// </summary>
		void ShowStatusMessage(string message, Color messageColor, Color messageTextColor)
		{
			ShowMessage = true;
			Message = message;
			MessageColor = messageColor;
			MessageTextColor = messageTextColor;
		}

		/// <summary>
		/// Removes exactly the four handlers added in the constructor, so the cache and outbox
		/// instances stop calling into this view model after disposal.
		/// </summary>
		protected override void DisposeViewModel()
		{
			Cache.CacheChanged -= Cache_CacheChanged;
			Cache.Failed -= Cache_Failed;

			Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistOutbox_Changed;
		}

		public override string ToString()
		{
			// Uses null-safe access, so it works before Task is set.
			return $"TaskID={Task?.TaskID} IdentificationField={Task?.IdentificationField} Title={Task?.TaskTitle}";
		}
	}
}
