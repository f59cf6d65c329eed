/*
 * Gathers the pending actions of five outboxes (tasks, checklists, control plan registrations,
 * captures and site walks) into named groups for a searchable outbox list, and lets the user
 * delete an item, move a task back to drafts or open an item's editing page. The constructor
 * builds the list, subscribes to every outbox's Changed2 event and only then asks all outboxes to
 * send. Each Changed2 event rebuilds the whole list through UpdateList, while site-walk progress
 * updates one existing item in place on the main thread. Item objects copy their action's state
 * when built, with most status rules shared through SetDetails. DisposeViewModel must remove
 * exactly the handlers the constructor adds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Annotations;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using Common.DependencyServices;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Field.ViewModels
{
	/// <summary>
	/// The three overrides below supply the base class with the search text and the sort keys for
	/// each OutboxItem.
	/// </summary>
	public class OutboxViewModel : ViewModelSearchable<OutboxViewModel.OutboxItem>
	{
		#region PROPERTIES

		/// <summary>
		/// Set to null by UpdateList when auto-send is not disabled and no item is busy.
		/// </summary>
		private string _StatusBarMessage;

		public string StatusBarMessage
		{
			get { return _StatusBarMessage; }
			set
			{
				_StatusBarMessage = value;
				OnPropertyChanged();
			}
		}

		#endregion

		#region CTOR & METHODS

		public OutboxViewModel()
		{
			PageTitle = L.T("Outbox");
			// Newest first, using the CreatedDate that GetOrderByDate returns.
			OrderBy = SortType.DateDescending;
			PullToRefreshCommand = new Command(ExecutePullToRefresh);
			// The list and empty state are built before any handler is attached, so the page has
			// content even if no outbox event ever arrives.
			UpdateList();
			UpdateStatus();

			// Register for outbox changes, so we can update the UI when something changes
			Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 += ChecklistOutbox_Changed;
			Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += ControlPlanRegistrationOutbox_Changed;
			Outbox<CaptureAction>.Instance.Changed2 += CaptureOutbox_Changed;
			Outbox<CaptureSiteWalkAction>.Instance.Changed2 += CaptureSitewalkOutbox_Changed;
			// Only the site-walk outbox reports progress; it updates one item instead of
			// rebuilding the list.
			Outbox<CaptureSiteWalkAction>.Instance.ProgressChanged += CaptureSitewalkOutbox_ProgressChanged;
			// Sent only once subscribed: a send that ends while the list is read would go unheard.
			Fire();
		}

		/// <summary>
		/// IsPullingToRefresh is set back to false by Update once the list is rebuilt.
		/// </summary>
		private void ExecutePullToRefresh()
		{
			IsPullingToRefresh = true;
			Update();
		}

		/// <summary>
		/// Sending is started before the rebuild, so items an outbox has already begun processing
		/// can show as sending.
		/// </summary>
		public void Update()
		{
			Fire();
			UpdateList();
			IsPullingToRefresh = false;
		}

		protected void UpdateList()
		{
			IsBusy = false;
			// Drafts and daily logs are kept out of the Tasks group. The index from Select counts
			// within each filtered sequence, so every group has its own item 0. For example,
			// offline with three queued tasks, only the first shows "Waiting for internet..." and
			// the others show "In queue".
			IEnumerable<OutboxItem> taskItems = Outbox<TaskAction>.Instance.GetProjectActions().Where(x => x.IsDraft == false && x.IsDailyLog == false).Select((action, index) => new TaskOutboxItem(action, index));
			IEnumerable<OutboxItem> checklistItems = Outbox<ChecklistAction>.Instance.GetProjectActions().Select((action, index) => new ChecklistOutboxItem(action, index));
			IEnumerable<OutboxItem> controlPlanRegistrationItems = Outbox<ControlPlanRegistrationAction>.Instance.GetProjectActions().Select((action, index) => new ControlPlanRegistrationOutboxItem(action, index));
			IEnumerable<OutboxItem> captureItems = Outbox<CaptureAction>.Instance.GetProjectActions().Select((action, index) => new CaptureOutboxItem(action, index));
			IEnumerable<OutboxItem> captureSiteWalkItems = Outbox<CaptureSiteWalkAction>.Instance.GetProjectActions().Select((action, index) => new CaptureSiteWalkOutboxItem(action, index));
			// The task outbox is read a second time, so daily logs get their own group and their
			// own index numbering.
			IEnumerable<OutboxItem> dailyLogItems = Outbox<TaskAction>.Instance.GetProjectActions().Where(x => x.IsDailyLog).Select((action, index) => new TaskOutboxItem(action, index));

			ItemGroup tasksGroup = new ItemGroup(taskItems) {Name = L.T("Tasks")};
			ItemGroup dailyLogGroup = new ItemGroup(dailyLogItems) {Name = L.T("Daily logs")};
			ItemGroup checklistsGroup = new ItemGroup(checklistItems) {Name = L.T("Checklists")};
			ItemGroup registrationsGroup = new ItemGroup(controlPlanRegistrationItems) {Name = L.T("Registrations")};
			ItemGroup photosGroup = new ItemGroup(captureItems) {Name = L.T("Photos")};
			ItemGroup sitewalksGroup = new ItemGroup(captureSiteWalkItems) {Name = L.T("SiteWalks")};
			// This list fixes the on-screen group order.
			List<ItemGroup> items = new List<ItemGroup> {tasksGroup, dailyLogGroup, checklistsGroup, registrationsGroup, photosGroup, sitewalksGroup};
			// Empty groups are dropped so no header appears without rows.
			items.RemoveAll(l => !l.Any());
			
			// The auto-send setting takes precedence; otherwise "Sending ..." shows if any item in
			// any group is busy.
			StatusBarMessage = CalbedexUtil.DisableOutboxAutoSendSetting ? L.T("Super-Admin Setting: Auto-send turned off") : items.Any(group => group.Any(outboxItem => outboxItem.IsBusy)) ? L.T("Sending ...") : null;
			
			SetCollectionFromList(items);
			UpdateStatus();
		}

		/// <summary>
		/// Finds the row by the action's ObjectGuid. If the row is missing, for example because a
		/// rebuild has just removed it, nothing happens. Progress is truncated, not rounded: 0.456
		/// becomes (int)45.6 = 45, giving "Sending... 45%".
		/// </summary>
		protected void UpdateItem<T, K>(FieldSyncAction<T, K> outboxAction) where T : new() where K : new()
		{
			ItemGroup itemGroup = GroupedItems.ToList().FirstOrDefault(itemGroup => itemGroup.FirstOrDefault(item => item.Guid == outboxAction.ObjectGuid) != null);
			OutboxItem item = itemGroup?.FirstOrDefault(item => item.Guid == outboxAction.ObjectGuid);
			if (item != null)
			{
				// Image, busy flag and bar message change only while the action is processing, but
				// the status text below is written in either case.
				if (outboxAction.IsProcessing)
				{
					item.Image = "RegistrationSending.png";
					item.IsBusy = true;
					StatusBarMessage = L.T("Sending...");
				}

				if (outboxAction.Progress != null)
				{
					item.Status = string.Format(L.T("Sending... {0}%"), (int) (outboxAction.Progress * 100));
				}
				else
				{
					item.Status = L.T("Sending...");
				}
			}
		}

		protected void Fire()
		{
			RegistrationUtilities.FireAllOutboxes(true);
		}

		/// <summary>
		/// GetItemCount decides the empty state. DisableDeviceAutolock(false) is queued on the main
		/// thread only when the list is empty.
		/// </summary>
		protected void UpdateStatus()
		{
			NoDataText = L.T("Outbox is empty");
			NoData = GetItemCount() == 0;
			IsBusy = false;

			if (NoData)
			{
				Device.BeginInvokeOnMainThread(() => { AppUtils.DisableDeviceAutolock(false); });
			}

			SetStatusChanged();
		}

		protected override bool IncludeItem(string searchString, OutboxItem item)
		{
			// An item matches on its name, status or error text.
			return CalbedexUtil.ContainsWords(searchString, item.Name, item.Status, item.Error);
		}

		protected override string GetOrderByString(OutboxItem item)
		{
			return item.Name;
		}

		protected override DateTime? GetOrderByDate(OutboxItem item)
		{
			return item.CreatedDate;
		}

		/// <summary>
		/// Routes the item by its runtime type to one of the private overloads. A null page means
		/// the item cannot be opened, and the two strings carry a title and message for the caller.
		/// Any other OutboxItem subtype throws.
		/// </summary>
		public (Page page, string title, string message) GetPage(OutboxItem item)
		{
			switch (item)
			{
				case TaskOutboxItem taskItem:
					return GetPage(taskItem);
				case ChecklistOutboxItem checklistItem:
					return GetPage(checklistItem);
				case ControlPlanRegistrationOutboxItem registrationItem:
					return GetPage(registrationItem);
				case CaptureOutboxItem captureItem:
					return GetPage(captureItem);
				case CaptureSiteWalkOutboxItem captureSitewalkItem:
					return GetPage(captureSitewalkItem);
				default:
					throw new Exception("Unrecognized outbox type");
			}
		}

		/// <summary>
		/// The outbox instances hold references to these handlers; without removing them, this view
		/// model would stay reachable and keep rebuilding on every change.
		/// </summary>
		protected override void DisposeViewModel()
		{
			Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistOutbox_Changed;
			Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= ControlPlanRegistrationOutbox_Changed;
			Outbox<CaptureAction>.Instance.Changed2 -= CaptureOutbox_Changed;
			Outbox<CaptureSiteWalkAction>.Instance.Changed2 -= CaptureSitewalkOutbox_Changed;
			Outbox<CaptureSiteWalkAction>.Instance.ProgressChanged -= CaptureSitewalkOutbox_ProgressChanged;
		}

		/// <summary>
		/// The action is deleted together with its folder, then the row is removed directly rather
		/// than waiting for an outbox event, followed by any group this left empty, the empty state
		/// and the module tab badge.
		/// </summary>
		private void DeleteItem(OutboxItem item)
		{
			item.DeleteAction(true);
			RemoveItem(item);
			RemoveEmptyGroups();
			UpdateStatus();
			ModulesTabbedPage.UpdateModuleTabBadge();
		}

		/// <summary>
		/// The action is locked while the sheet is open. It is unlocked here only when the sheet
		/// closes with neither choice, because Delete removes the action and MoveToDrafts re-adds
		/// it with IsLocked false.
		/// </summary>
		public async void PerformOutboxAction(OutboxItem item)
		{
			if (item == null)
				return;

			item.LockAction();

			ActionSheetItem deleteItem = new ActionSheetItem(L.T("Delete"), "Trash.png");
			ActionSheetItem moveToDraft = new ActionSheetItem(L.T("Move to drafts"), "Undo.png");

			// Only task items that ExcludeDrafts does not rule out get the "Move to drafts"
			// button.
			List<ActionSheetItem> buttons = (item is TaskOutboxItem taskItem && ExcludeDrafts(taskItem) == false)
				? new List<ActionSheetItem>() {deleteItem, moveToDraft}
				: new List<ActionSheetItem> {deleteItem};

			var result = await ActionSheet.Show(buttons, item.Name);

			if (result == deleteItem)
				DeleteItem(item);
			else if (result == moveToDraft)
				MoveToDrafts(item);
			else
				item.UnlockAction();
		}

		private bool ExcludeDrafts(TaskOutboxItem taskOutboxItem)
		{
			// Daily logs, tasks that send a checklist, punchlist projects and a SoldUnitID above
			// zero all rule out the draft option.
			return taskOutboxItem.IsDailyLog || UserCache.Instance.ProjectItemCache.CurrentProject.IsFieldPunchlist || taskOutboxItem.IsSendChecklist || UserData.SoldUnitID > 0;
		}

		private (Page, string, string) GetPage(ChecklistOutboxItem item)
		{
			var action = Outbox<ChecklistAction>.Instance.GetAction(item.Guid);
			// Without the action or its Data there is no page, only the generic error title.
			if (action?.Data != null)
			{
				var templateInfo = FieldChecklistUtilities.IsChecklistTemplateAvailable(item.TypeIdentifier.TypeID);
				var templateValid = templateInfo.IsAvailable;
				var message = templateInfo.ErrorTitle;
				var detailedMessage = templateInfo.ErrorMessage;

				// The template's error title and message are returned even when the page is built,
				// so the caller can still show a warning.
				var page = templateValid ? FieldChecklistUtilities.GetComposeChecklistPage(action) : null;
				return (page, message, detailedMessage);
			}

			return (null, L.T("Error"), null);
		}

		private (Page, string, string) GetPage(TaskOutboxItem item)
		{
			var action = Outbox<TaskAction>.Instance.GetAction(item.Guid);
			// Page choice and messages for tasks come entirely from TaskUtilities.
			return TaskUtilities.GetTaskActionPage(action);
		}

		private async Task MoveToDrafts(OutboxItem item)
		{
			// The row is removed before the lookup, so it leaves the list even when the alert
			// below is shown.
			RemoveItem(item);
			var action = Outbox<TaskAction>.Instance.GetAction(item.Guid);
			if (action == null)
			{
				await Navigation.DisplayAlert(L.T("Could not move task to drafts"), L.T("The task does not exist in the outbox anymore."), L.T("OK"));
				return;
			}

			((IOutbox)Outbox<TaskAction>.Instance).DeleteAction(item.Guid, false);
			action.IsDraft = true;
			action.IsLocked = false;
			action.IsProcessing = false;
			action.Data.SaveAsDraft = true;
			action.ResetSerialized();
			// Once re-added with IsDraft set, the action no longer passes the Tasks filter in
			// UpdateList.
			Outbox<TaskAction>.Instance.AddAction(action);
			((IOutbox)Outbox<TaskAction>.Instance).Fire(false);
		}

		private (Page, string, string) GetPage(ControlPlanRegistrationOutboxItem item)
		{
			var action = Outbox<ControlPlanRegistrationAction>.Instance.GetAction(item.Guid);
			if (action == null)
			{
				// A missing action is taken to mean the registration has already been sent.
				return (null, L.T("Error"), L.T("The registration has been sent."));
			}

			var editable = ControlPlanUtilities.CanEditControlPlanRegistration(item.ControlPlanItemIDs);
			// The page is withheld only when both of the first two flags are false; Item3 and
			// Item4 are passed on as title and message in either case.
			if (editable.Item1 == false && editable.Item2 == false)
			{
				return (null, editable.Item3, editable.Item4);
			}

			return (new ComposeControlPlanRegistrationPage(action), editable.Item3, editable.Item4);
		}

		private (Page, string, string) GetPage(CaptureOutboxItem item)
		{
			// The capture page is built straight from the action lookup, with no title or message.
			return (new CaptureGalleryPage(Outbox<CaptureAction>.Instance.GetAction(item.Guid)), "", "");
		}

		private (Page, string, string) GetPage(CaptureSiteWalkOutboxItem item)
		{
			// The site-walk page is built the same way, with true passed as a second argument.
			return (new CaptureSiteWalkPage(Outbox<CaptureSiteWalkAction>.Instance.GetAction(item.Guid), true), 
				"", "");
		}

		private void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
		{
			// Each Changed2 handler ignores its event args and rebuilds every group.
			UpdateList();
		}

		private void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
		{
			UpdateList();
		}

		private void ControlPlanRegistrationOutbox_Changed(object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
		{
			UpdateList();
		}

		private void CaptureOutbox_Changed(object sender, ActionStateChangedEventArgs<CaptureAction> e)
		{
			UpdateList();
		}

		private void CaptureSitewalkOutbox_Changed(object sender, ActionStateChangedEventArgs<CaptureSiteWalkAction> e)
		{
			UpdateList();
		}

		private void CaptureSitewalkOutbox_ProgressChanged(object sender, CaptureSiteWalkAction siteWalkAction)
		{
			// UpdateItem changes bound item properties and StatusBarMessage, so the work is queued
			// on the main thread.
			Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
			{
				UpdateItem(siteWalkAction);
			});
		}
		
		#endregion

		#region HELPERS

		/// <summary>
		/// Applies the status rules shared by all item types except tasks. Failure beats
		/// processing, and either one overrides the DisableProcessing message. For example, an
		/// action that is processing and has an error reads "Failed to send — Retrying...". An
		/// action offline at index 0 that is neither failed nor processing reads "Waiting for
		/// internet..." with the gray image.
		/// </summary>
		public static void SetDetails<T, K>(OutboxItem item, string name, FieldSyncAction<T, K> action, bool isProcessing, int index) where T : new() where K : new()
		{
			bool busy = false;
			string status = DependencyServiceFactory.AppUtils.IsInternetAvailable() == false && index == 0 ? L.T("Waiting for internet...") : L.T("In queue");
			string statusImage = DependencyServiceFactory.AppUtils.IsInternetAvailable() ? "RegistrationPending.png" : "RegistrationPendingGray.png";
			string error = action.GetErrorMessage();
			// A connectivity error is hidden only while the device is offline, since the status
			// already says the item is waiting.
			bool errorIsConnectionError = CalbedexUtil.IsInternetConnectivityError(error) && DependencyServiceFactory.AppUtils.IsInternetAvailable() == false;

			if (action.DisableProcessing)
			{
				status = action.DisableProcessingMessage;
				statusImage = "RegistrationFailed.png";
			}

			if (action.Failed)
			{
				status = L.T("Failed to send");
				statusImage = "RegistrationFailed.png";
			}
			else if (isProcessing)
			{
				if (string.IsNullOrEmpty(error))
				{
					if (action.Progress != null)
					{
						status = string.Format(L.T("Sending... {0}%"), (int) (action.Progress * 100));
					}
					else
					{
						status = L.T("Sending...");
					}
				}
				else
				{
					status = L.T("Failed to send") + " — " + L.T("Retrying...");
				}

				statusImage = "RegistrationSending.png";
				busy = true;
			}

			item.Guid = action.ObjectGuid;
			item.Name = name;
			item.Status = status;
			// An empty string, not null, stands for a hidden connectivity error.
			item.Error = errorIsConnectionError ? "" : error;
			item.Image = statusImage;
			item.IsBusy = busy;
			item.Date = DateUtilities.FormatDateDifference(action.Created);
			item.CreatedDate = action.Created;
		}

		#endregion

		#region ITEM CLASSES

		/// <summary>
		/// Base row type. Status, Image, IsBusy and IsProcessing raise change notifications so
		/// in-place updates reach the UI. Name, Error, Date and the other plain properties are
		/// meant to be set once, at construction.
		/// </summary>
		public abstract class OutboxItem : INotifyPropertyChanged
		{
			#region PROPERTIES

			private string _Status;
			private string _Image;
			private bool _IsBusy;
			private bool _IsProcessing;

			public string Name { get; set; }
			public string Error { get; set; }
			public string Guid { get; set; }
			public string Date { get; set; }
			public DateTime CreatedDate { get; set; }
			public string ProcessingMessage { get; protected set; }

			public string Status
			{
				get { return _Status; }
				set
				{
					_Status = value;
					OnPropertyChanged();
				}
			}

			public string Image
			{
				get { return _Image; }
				set
				{
					_Image = value;
					OnPropertyChanged();
				}
			}

			public bool IsBusy
			{
				get { return _IsBusy; }
				set
				{
					_IsBusy = value;
					OnPropertyChanged();
				}
			}

			public bool IsProcessing
			{
				get { return _IsProcessing; }
				set
				{
					_IsProcessing = value;
					OnPropertyChanged();
				}
			}

			[NotifyPropertyChangedInvocator]
			protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
			}

			#endregion

			#region METHODS

			/// <summary>
			/// Each subtype names its own outbox, so delete, lock and unlock reach the right queue
			/// by Guid.
			/// </summary>
			protected abstract IOutbox RegistrationOutbox { get; }

			public void DeleteAction(bool deleteActionFolder)
			{
				RegistrationOutbox.DeleteAction(Guid, deleteActionFolder);
			}

			#endregion

			#region EVENTS

			public event PropertyChangedEventHandler PropertyChanged;

			#endregion

		#region CTOR

			public void LockAction()
			{
				RegistrationOutbox.LockAction(Guid);
			}

			public void UnlockAction()
			{
				RegistrationOutbox.UnlockAction(Guid);
			}

			protected OutboxItem()
			{
			}

			#endregion
		}

		/// <summary>
		/// Computes its status itself instead of calling SetDetails: it has no DisableProcessing
		/// branch and no progress percentage. For example, IdentificationField "T-12" and Title
		/// "Crack" give "T-12 Crack", or "T-12 Crack (draft)" for a draft.
		/// </summary>
		private class TaskOutboxItem : OutboxItem
		{
			#region PROPERTIES

			public bool IsControlPlanTask { get; }
			public bool IsDailyLog {get;}
			public bool IsSendChecklist { get; }

			#endregion

			#region METHODS

			protected override IOutbox RegistrationOutbox => Outbox<TaskAction>.Instance;

			#endregion

			public TaskOutboxItem(TaskAction action, int index)
			{
				IsProcessing = action.IsProcessing;
				string status = DependencyServiceFactory.AppUtils.IsInternetAvailable() == false && index == 0 ? L.T("Waiting for internet...") : L.T("In queue");
				string statusImage = DependencyServiceFactory.AppUtils.IsInternetAvailable() ? "RegistrationPending.png" : "RegistrationPendingGray.png";
				string taskNameWithID = action.Title;
				bool busy = false;
				string error = action.GetErrorMessage();
				bool errorIsConnectionError = CalbedexUtil.IsInternetConnectivityError(error) && DependencyServiceFactory.AppUtils.IsInternetAvailable() == false;


				if (string.IsNullOrEmpty(action.IdentificationField) == false)
					taskNameWithID = action.IdentificationField + " " + taskNameWithID;

				if (action.Failed)
				{
					status = L.T("Failed to send");
					statusImage = "RegistrationFailed.png";
				}
				else if (IsProcessing)
				{
					if (string.IsNullOrEmpty(error))
					{
						status = L.T("Sending...");
					}
					else
					{
						status = L.T("Failed to send") + " — " + L.T("Retrying...");
					}

					statusImage = "RegistrationSending.png";
					busy = true;
				}

				// An empty title replaces the whole name, identification prefix included.
				if (string.IsNullOrEmpty(action.Title))
				{
					taskNameWithID = action.IsDraft ? L.T("Untitled draft") : L.T("Untitled task");
				}
				else if (action.IsDraft)
				{
					taskNameWithID += " (" + L.T("draft") + ")";
				}

				Name = taskNameWithID;
				Status = status;
				Error = errorIsConnectionError ? "" : error;
				Guid = action.ObjectGuid;
				Image = statusImage;
				IsBusy = busy;
				Date = DateUtilities.FormatDateDifference(action.Created);
				CreatedDate = action.Created;
				ProcessingMessage = action.ProcessingMessage;
				IsControlPlanTask = action.IsControlPlanTask;
				IsDailyLog = action.IsDailyLog;
				IsSendChecklist = action.IsSendChecklist;
			}
		}

		/// <summary>
		/// TypeIdentifier is what GetPage uses to check that the checklist template is available.
		/// </summary>
		public class ChecklistOutboxItem : OutboxItem
		{
			#region PROPERTIES

			public ChecklistTypeIdentifier TypeIdentifier { get; set; }

			#endregion

			#region METHODS

			protected override IOutbox RegistrationOutbox => Outbox<ChecklistAction>.Instance;

			#endregion

			public ChecklistOutboxItem(ChecklistAction action, int index)
			{
				TypeIdentifier = action.GetIdentifier();
				ChecklistTemplate template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(action.TypeID);

				string checklistNameWithID = L.T("New checklist");
				// A new checklist (ObjectID 0) is named by its template's prefix and name, keeping
				// "New checklist" if no template is found. An existing checklist uses its
				// IdentificationField.
				if (action.ObjectID == 0)
				{
					if (template != null)
						checklistNameWithID = template.Prefix + " " + template.Name;
				}
				else
				{
					checklistNameWithID = action.IdentificationField;
				}

				IsProcessing = action.IsProcessing;
				ProcessingMessage = action.ProcessingMessage;

				SetDetails(this, checklistNameWithID, action, IsProcessing, index);
			}
		}

		public class ControlPlanRegistrationOutboxItem : OutboxItem
		{
			#region PROPERTIES

			public int ControlPlanID { get; set; }
			/// <summary>
			/// GetPage checks these item IDs to decide whether the registration can still be
			/// edited.
			/// </summary>
			public List<int> ControlPlanItemIDs { get; set; }

			#endregion

			#region METHODS

			protected override IOutbox RegistrationOutbox => Outbox<ControlPlanRegistrationAction>.Instance;

			#endregion

			public ControlPlanRegistrationOutboxItem(ControlPlanRegistrationAction action, int index)
			{
				ControlPlanID = action.ControlPlanID;
				ControlPlanItemIDs = action.GetItemsIDs();

				string checklistName = action.Name;
				IsProcessing = action.IsProcessing;
				ProcessingMessage = action.ProcessingMessage;

				SetDetails(this, checklistName, action, IsProcessing, index);
			}
		}

		public class CaptureOutboxItem : OutboxItem
		{
			#region METHODS

			protected override IOutbox RegistrationOutbox => Outbox<CaptureAction>.Instance;

			#endregion

			public CaptureOutboxItem(CaptureAction action, int index)
			{
				// The capture's row name is taken from its Data.
				string captureName = action.Data.Name;
				IsProcessing = action.IsProcessing;
				ProcessingMessage = action.ProcessingMessage;

				SetDetails(this, captureName, action, IsProcessing, index);
			}
		}

		public class CaptureSiteWalkOutboxItem : OutboxItem
		{
			#region METHODS

			protected override IOutbox RegistrationOutbox => Outbox<CaptureSiteWalkAction>.Instance;

			#endregion

			public CaptureSiteWalkOutboxItem(CaptureSiteWalkAction action, int index)
			{
				// Every site walk shows the same fixed name.
				string name = L.T("SiteWalk");
				IsProcessing = action.IsProcessing;
				ProcessingMessage = action.ProcessingMessage;

				SetDetails(this, name, action, IsProcessing, index);
			}
		}
		
		#endregion
	}
}
