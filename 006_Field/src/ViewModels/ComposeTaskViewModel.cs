using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Field.ViewModels
{
	/// <summary>
	/// View model behind the compose screen for a new task, an update to an existing task, a draft
	/// or a recovered task. Each constructor fills NewTask first and then waits for the caches
	/// asynchronously. IsReady and DataIsReady mark the point where the form data can be used.
	/// </summary>
	class ComposeTaskViewModel : Common.ViewModels.ViewModelBase
	{
		#region Event declarations
		/// <summary>
		/// Raised after the action has been committed to the outbox, for both a send and a draft
		/// save.
		/// </summary>
		public event EventHandler TaskSent;

		/// <summary>
		/// Raised once the asynchronous load has finished and IsReady is true. It is not raised
		/// when a required cache fails to become ready.
		/// </summary>
		public event EventHandler DataIsReady;
		#endregion

		#region Command declarations
		/// <summary>
		/// Gets the send command.
		/// </summary>
		/// <value>The send command.</value>
		public ICommand SendCommand { get; private set; }

		private ICommand _InspectionPlanDetailsCommand;

		/// <summary>
		/// Gets or sets the inspection plan details command.
		/// </summary>
		/// <value>The inspection plan details command.</value>
		public ICommand InspectionPlanDetailsCommand
		{
			get
			{
				return _InspectionPlanDetailsCommand;
			}
			set
			{
				_InspectionPlanDetailsCommand = value;
				OnPropertyChanged(nameof(InspectionPlanDetailsCommand));
			}
		}
		#endregion

		#region Public fields
		public ViewPropertyDefinition SafetyCategoryPropertyDefinition;

		public ViewPropertyDefinition SafetySubCategoryPropertyDefinition;

		public ViewPropertyDefinition SafetySeverityPropertyDefinition;

		/// <summary>
		/// Set by the Deadline setter. It decides whether Send stores the deadline as the next
		/// default and whether ValidateForm checks the minimum date on an existing task.
		/// </summary>
		public bool UserChangedDeadline;

		/// <summary>
		/// While this is false, choosing a safety category or subcategory overwrites Title with its
		/// display value.
		/// </summary>
		public bool UserChangedTitle;

		public ChecklistTypeIdentifier AttachedToChecklistTypeIdentifier;

		public bool IsReady;
		#endregion

		#region Public properties
		#region Nullable properties
		/// <summary>
		/// Gets a value indicating whether this instance is safety issue.
		/// </summary>
		/// <value><c>true</c> if this instance is safety issue; otherwise, <c>false</c>.</value>
		public bool IsSafetyIssue => Template?.IsSafetyIssue ?? false;

		/// <summary>
		/// Gets a value indicating whether this instance is safety observation.
		/// </summary>
		/// <value><c>true</c> if this instance is safety observation; otherwise, <c>false</c>.</value>
		public bool IsSafetyObservation => Template?.IsSafetyObservation ?? false;

		/// <summary>
		/// The value of the predefined safety category that the task is created from, null if none.
		/// </summary>
		public int? PredefinedSafetyCategoryID;

		/// <summary>
		/// Gets a value indicating whether this instance is created from safety observation.
		/// </summary>
		/// <value><c>true</c> if this instance is created from safety observation; otherwise, <c>false</c>.</value>
		public bool IsCreatedFromSafetyObservation
		{
			get
			{
				// Both checks run before any cache lookup, so a task with no link, or a
				// non-safety-issue task, never touches the task cache.
				if (NewTask?.LinkToTaskID == null || !IsSafetyIssue)
				{
					return false;
				}

				// Item2 of the returned tuple is the linked report. It is null when that report is
				// not in the task cache, and then the result is false.
				var linkedReport = ProjectCache.Instance.GetTaskCache(ProjectID).GetReport(NewTask.LinkToTaskID.Value).Item2;
				if (linkedReport == null)
				{
					return false;
				}

				return ProjectCache.Instance.TaskConfiguration.GetTemplate(linkedReport.TypeID)?.IsSafetyObservation ?? false;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is created from site walk.
		/// </summary>
		/// <value><c>true</c> if this instance is created from site walk; otherwise, <c>false</c>.</value>
		public bool IsCreatedFromSiteWalk { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is analyis note.
		/// </summary>
		/// <value><c>true</c> if this instance is analyis note; otherwise, <c>false</c>.</value>
		public bool IsRfi => Template?.IsRfi ?? false;

		/// <summary>
		/// Gets or sets a value indicating whether [archive associated safety observation].
		/// </summary>
		/// <value><c>true</c> if [archive associated safety observation]; otherwise, <c>false</c>.</value>
		public bool ArchiveAssociatedSafetyObservation
		{
			// Reads as false before NewTask exists. The setter has no such null guard.
			get { return NewTask?.ArchiveAssociatedObservations ?? false; }
			set
			{
				NewTask.ArchiveAssociatedObservations = value;
				OnPropertyChanged(nameof(ArchiveAssociatedSafetyObservation));
			}
		}

		/// <summary>
		/// Gets a value indicating whether [show discontinue associated task button].
		/// </summary>
		/// <value><c>true</c> if [show discontinue associated task button]; otherwise, <c>false</c>.</value>
		public bool ShowDiscontinueLinkedTaskButton => NewTask.LinkToTaskID != null && TaskUtilities.CanDiscontinueTasks(LinkedTask);

		/// <summary>
		/// Gets a value indicating whether [attached to checklist].
		/// </summary>
		/// <value><c>true</c> if [attached to checklist]; otherwise, <c>false</c>.</value>
		public bool AttachedToChecklist => NewTask?.ChecklistTemplateID > 0;

		/// <summary>
		/// Gets a value indicating whether [attached to control plan registration].
		/// </summary>
		/// <value><c>true</c> if [attached to control plan registration]; otherwise, <c>false</c>.</value>
		public bool AttachedToControlPlanRegistration => NewTask.PlanRegistrationID > 0;

		/// <summary>
		/// Gets a value indicating whether [creating inspection note].
		/// </summary>
		/// <value><c>true</c> if [creating inspection note]; otherwise, <c>false</c>.</value>
		public bool CreatingInspectionNote => NewTask.Action == TaskActionEnum.New && (Template?.AllowCreateClose ?? false);

		/// <summary>
		/// Gets a value indicating whether this instance has creator rights.
		/// </summary>
		/// <value><c>true</c> if this instance has creator rights; otherwise, <c>false</c>.</value>
		public bool HasCreatorRights
		{
			get
			{
				// On a construction-management project the user counts as creator whatever the
				// roles are.
				var clientAdmin = UserCache.Instance.ProjectItemCache.CurrentProject.IsConstructionManagement;
				var rootRole = ProjectCache.Instance.TaskConfiguration.GetRootRoleForRole(NewTask.RecentUserRoleID);

				// Creator rights come from the task's creating role matching the user's current
				// role, a root role the user sits on, or the project flag above.
				return NewTask.CreatedForRoleID == NewTask.RecentUserRoleID || rootRole?.UserOnRole == true || clientAdmin;
			}
		}
		#endregion

		/// <summary>
		/// Gets a value indicating whether [save enabled].
		/// </summary>
		/// <value><c>true</c> if [save enabled]; otherwise, <c>false</c>.</value>
		public bool SaveEnabled => Template != null && HasSufficientTaskData;

		/// <summary>
		/// Gets a value indicating whether [saved as draft].
		/// </summary>
		/// <value><c>true</c> if [saved as draft]; otherwise, <c>false</c>.</value>
		public bool IsDraft => NewTask.SaveAsDraft;

		/// <summary>
		/// Gets the prefix. This is used as a label next to the title for the item in the list.
		/// </summary>
		/// <value>The prefix.</value>
		public string Prefix => Template?.Prefix;

		/// <summary>
		/// Gets the name of the template.
		/// </summary>
		/// <value>The name of the template.</value>
		public string TemplateName => Template?.Name;

		/// <summary>
		/// Gets a value indicating whether the task type needs inspection plan
		/// </summary>
		/// <value><c>true</c> if has inspection plan; otherwise, <c>false</c>.</value>
		public bool HasInspectionPlan => (Template?.HasInspectionPlan == true) && (UserCache.Instance.ProjectItemCache.CurrentProject?.InspectionPlansEnabled == true);

		/// <summary>
		/// Gets a value indicating whether inspection plan is set.
		/// </summary>
		/// <value><c>true</c> if this instance has inspection plan inspection point; otherwise, <c>false</c>.</value>
		public bool IsInspectionPlanSet => NewTask.InspectionPlanItemID > 0;

		/// <summary>
		/// Gets a value indicating whether the task type has a deadline
		/// </summary>
		/// <value><c>true</c> if has deadline; otherwise, <c>false</c>.</value>
		public bool HasDeadline => Template?.HasDeadline == true;

		/// <summary>
		/// Gets a value indicating whether this instance has type selection.
		/// </summary>
		/// <value><c>true</c> if this instance has type selection; otherwise, <c>false</c>.</value>
		public bool HasType => Template?.TypeID > 0;

		/// <summary>
		/// Gets a value indicating whether project is a field punchlist.
		/// </summary>
		/// <value><c>true</c> if this instance is field punchlist; otherwise, <c>false</c>.</value>
		public bool IsFieldPunchlist => UserCache.Instance.ProjectItemCache.CurrentProject?.IsFieldPunchlist == true;

		/// <summary>
		/// Gets or sets the new task.
		/// </summary>
		/// <value>The new task.</value>
		public APP_PostTask NewTask { get; set; }

		/// <summary>
		/// Gets the linked task report.
		/// </summary>
		/// <value>The linked task report.</value>
		public TaskCompactItem LinkedTask
		{
			get
			{
				if (NewTask.LinkToTaskID == null)
				{
					return null;
				}

				return TaskListCache.GetItem(NewTask.LinkToTaskID.Value);
			}
		}

		/// <summary>
		/// Gets or sets the inspection point.
		/// </summary>
		/// <value>The inspection point.</value>
		public APP_ControlPlanItem InspectionPoint { get; set; }
		#endregion

		#region Private members
		private string _SendLabel = L.T("Send");
		/// <summary>
		/// Reset in Init. Send reports the time since then, in whole seconds, to analytics.
		/// </summary>
		private DateTime composeStarted = DateTime.Now;
		/// <summary>
		/// Written only by the load paths and by UpdateErrorStatus. It drives SaveEnabled and
		/// NoData.
		/// </summary>
		private bool HasSufficientTaskData;
		#endregion

		#region Public readonly properties

		/// <summary>
		/// Gets a value indicating whether this instance is new.
		/// </summary>
		/// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
		public bool IsNew => NewTask.TaskID == 0;

		/// <summary>
		/// Gets a value indicating whether this instance is an observation for a sold unit.
		/// </summary>
		public bool IsSoldUnitObservation => Template?.IsSoldUnitObservation ?? false;

		/// <summary>
		/// Gets a value indicating whether this task linked to the Project plan.
		/// </summary>
		public bool IsPlanned => ControlPlanTaskContainer?.PlannedItem != null;
		#endregion

		#region Properties
		/// <summary>
		/// Sticky flag. Once true, setters that assign IsChanged = false cannot clear it. Only
		/// direct writes to the field (SetDefaultDescription, draft load) reset it.
		/// </summary>
		private bool _IsChanged;

		/// <summary>
		/// Gets or sets a value indicating whether user has changed something since rendering the view. Can only be set true and not reset.
		/// </summary>
		/// <value><c>true</c> if this instance is changed; otherwise, <c>false</c>.</value>
		public bool IsChanged
		{
			get { return _IsChanged; }
			set
			{
				// A true value is never overwritten here. A false assignment only has effect while
				// the flag is already false, so it changes nothing.
				if (!IsChanged)
				{
					_IsChanged = value;
				}
			}
		}

		/// <summary>
		/// Cache for Template. It is resolved again whenever NewTask.TypeID no longer matches it.
		/// </summary>
		Field.Service.APP_TaskTemplate _Template;

		/// <summary>
		/// Gets or sets the template.
		/// </summary>
		/// <value>The template.</value>
		public Field.Service.APP_TaskTemplate Template
		{
			get
			{
				// Until the task configuration is loaded, the getter returns the previous template
				// (or null) and has no side effects.
				if (ProjectCache.Instance.TaskConfiguration.DataLoaded)
				{
					if (NewTask?.TypeID > 0)
					{
						// This getter has side effects. The first read after TypeID changes
						// reloads the template and refreshes titles, visibility, the default
						// description and the responsible. Any property that reads Template can
						// trigger this.
						if (_Template == null || _Template.TypeID != NewTask.TypeID)
						{
							// A new task may only use a type from the allowed list. Existing tasks
							// look the type up directly, so a type that is no longer allowed still
							// resolves for them.
							if (NewTask.Action == TaskActionEnum.New)
							{
								_Template = ProjectCache.Instance.TaskConfiguration.GetTaskTemplatesAllowed()
									.FirstOrDefault(x => x.TypeID == NewTask.TypeID);
							}
							else
							{
								_Template = ProjectCache.Instance.TaskConfiguration.GetTemplate(NewTask.TypeID);
							}

							// If the type cannot be resolved, TypeID becomes 0. The next read then
							// skips the lookup and returns null, which HasType and SaveEnabled
							// report as no type.
							NewTask.TypeID = _Template?.TypeID ?? 0;
							// Resolved here because GetListItems needs it to filter subcategories
							// by the selected category.
							SafetyCategoryPropertyDefinition = GetPropertyDefinitionsFlattened()
								.FirstOrDefault(x => x.ValueType == PropertyTypeEnum.SafetyCategory);
							SetPageTitle();
							SetSendLabel();
							// SetVisibility must run before SetResponsibleAndInspectionPlan,
							// because that method returns early when ShowResponsible is false.
							SetVisibility();
							SetDefaultDescription();
							SetResponsibleAndInspectionPlan();
							// Has no effect if the flag is already true (see IsChanged). The
							// default description written just above keeps the old flag through
							// its own save and restore.
							IsChanged = false;
							OnPropertyChanged(nameof(HasType));
							OnPropertyChanged(nameof(TypeName));
							OnPropertyChanged(nameof(LocationRequired));
						}
					}
				}

				return _Template;
			}
		}

		ObservableCollection<DocumentFile> _Photos;

		/// <summary>
		/// Gets or sets the photos.
		/// </summary>
		/// <value>The photos.</value>
		public ObservableCollection<DocumentFile> Photos
		{
			get
			{
				// A null backing field yields a fresh empty collection on every read, so items
				// added to the returned collection are lost. Assign Photos to keep them.
				return _Photos ?? new ObservableCollection<DocumentFile>();
			}
			set
			{
				// The form counts as changed when the photo count differs from the previous
				// collection, or when any incoming PhotoFile reports a change. The first
				// assignment, with a null backing field, only counts changed photos.
				if ((_Photos != null && _Photos.Count != value?.Count) ||
					(value != null && value.OfType<PhotoFile>().Any(p => p.IsChanged)))
				{
					IsChanged = true;
				}

				_Photos = value;
				OnPropertyChanged(nameof(Photos));
				// Photos are saved for recovery only from this setter. The other setters save
				// recovery data without photos.
				SaveRecoveryData(true);
			}
		}

		APP_Subordinate _Responsible;

		/// <summary>
		/// Gets or sets the responsible.
		/// </summary>
		/// <value>The responsible.</value>
		public APP_Subordinate Responsible
		{
			get { return _Responsible; }
			set
			{
				_Responsible = value;
				// Clearing the responsible writes 0 into both IDs. Validation treats a role ID of
				// 0 as missing.
				NewTask.ResponsibleRoleID = _Responsible?.Role?.RoleID ?? 0;
				NewTask.WorkDescriptionID = _Responsible?.WorkDescriptionID ?? 0;
				OnPropertyChanged(nameof(ResponsibleNameFormatted));
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return NewTask?.Description ?? ""; }
			set
			{
				// Only sets the flag, because IsChanged cannot be cleared. Description changes are
				// not saved to recovery data here, unlike Title.
				IsChanged = !CalbedexUtil.IsEqual(value, NewTask.Description);
				NewTask.Description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get { return NewTask?.Title; }
			set
			{
				// IsChanged is sticky, so after any earlier change the check below is true on
				// every later assignment, even if the title is the same.
				IsChanged = !CalbedexUtil.IsEqual(value, NewTask.Title);

				if (IsChanged)
				{
					if (!UserChangedTitle)
					{
						UserChangedTitle = true;
					}
				}

				NewTask.Title = value;
				OnPropertyChanged(nameof(Title));
				SaveRecoveryData();
			}
		}

		bool _ShowTitle;

		/// <summary>
		/// Gets a value indicating whether [show title].
		/// </summary>
		/// <value><c>true</c> if [show title]; otherwise, <c>false</c>.</value>
		public bool ShowTitle
		{
			get { return _ShowTitle; }
			set
			{
				_ShowTitle = value;
				OnPropertyChanged(nameof(ShowTitle));
			}
		}

		bool _ShowResponsible;

		/// <summary>
		/// Gets a value indicating whether [show responsible].
		/// </summary>
		/// <value><c>true</c> if [show responsible]; otherwise, <c>false</c>.</value>
		public bool ShowResponsible
		{
			get { return _ShowResponsible; }
			set
			{
				_ShowResponsible = value;
				OnPropertyChanged(nameof(ShowResponsible));
			}
		}

		bool _ShowPhotos;

		/// <summary>
		/// Gets a value indicating whether [show photos].
		/// </summary>
		/// <value><c>true</c> if [show photos]; otherwise, <c>false</c>.</value>
		public bool ShowPhotos
		{
			get { return _ShowPhotos; }
			set
			{
				_ShowPhotos = value;
				OnPropertyChanged(nameof(ShowPhotos));
			}
		}

		bool _ShowDeadline;

		/// <summary>
		/// Gets a value indicating whether [show deadline or not] .
		/// </summary>
		/// <value><c>true</c> if [show deadline]; otherwise, <c>false</c>.</value>
		public bool ShowDeadline
		{
			get { return _ShowDeadline; }
			set
			{
				_ShowDeadline = value;
				OnPropertyChanged(nameof(ShowDeadline));
			}
		}

		public DateTime DeadlineMinimumDate
		{
			get
			{
				// Without the template setting, the earliest deadline is today. For example, with
				// DeadlineMinDays 3 on the 10th, the earliest deadline is the 13th.
				if (Template?.DeadlineMinDaysEnabled != true) return DateTime.Today;
				return DateTime.Today.AddDays(Template.DeadlineMinDays);
			}
		}

		/// <summary>
		/// Gets or sets the deadline.
		/// </summary>
		/// <value>The deadline.</value>
		public DateTime? Deadline
		{
			get { return NewTask.Deadline; }
			set
			{
				// Assigning the current value again clears UserChangedDeadline. That removes the
				// deadline from the remembered defaults in Send.
				UserChangedDeadline = NewTask.Deadline != value;
				IsChanged = UserChangedDeadline;
				NewTask.Deadline = value;
				OnPropertyChanged(nameof(Deadline));
				SaveRecoveryData();
			}
		}

		/// <summary>
		/// Gets a value indicating if location is required.
		/// </summary>
		/// <value><c>true</c> if location is required; otherwise, <c>false</c>.</value>
		public bool LocationRequired => Template?.IsLocationRequired == true;

		BimSelection _Location;

		/// <summary>
		/// Gets the selection of the task.
		/// </summary>
		/// <value>The selection.</value>
		public BimSelection Location
		{
			get { return _Location; }
			set
			{
				_Location = value;
				// A placement that is already set wins over the selection's own text. The
				// selection text is used only while Placement is empty.
				NewTask.Placement = string.IsNullOrEmpty(NewTask.Placement) ? value?.PlacementText : NewTask.Placement;
				// Null clears the locations entirely. A selection is stored as a single-element
				// list.
				NewTask.Locations = _Location == null ? null : new List<APP_PostLocation>() { LocationUtilities.ToPostLocation(value) };
				// Always marks the location as changed, so ValidateForm checks it again.
				// Constructors that restore a location reset this flag afterwards.
				NewTask.LocationChanged = true;
				ScreenCaptureLocation = Location?.Clone();
				OnPropertyChanged(nameof(LocationTextFormatted));
				SaveRecoveryData();
			}
		}

		/// <summary>
		/// Gets or sets the location text (on model) or placement.
		/// </summary>
		/// <value>The placeholder.</value>
		public string Placement
		{
			get { return NewTask.Placement; }
			set
			{
				// Unchanged text does not set LocationChanged, so assigning the same placement
				// again does not force a location check.
				if (value != NewTask.Placement)
				{
					NewTask.Placement = value;
					NewTask.LocationChanged = true;
					OnPropertyChanged(nameof(Placement));
				}
			}
		}

		bool _ShowInspectionPlan;

		/// <summary>
		/// Gets a value indicating whether to show inspection plan.
		/// </summary>
		/// <value><c>true</c> if [show inspection plan]; otherwise, <c>false</c>.</value>
		public bool ShowInspectionPlan
		{
			get { return _ShowInspectionPlan; }
			set
			{
				_ShowInspectionPlan = value;
				OnPropertyChanged(nameof(ShowInspectionPlan));
			}
		}

		bool _ShowInspectionPlanDetailsButton;

		/// <summary>
		/// Gets a value indicating whether to show inspection plan.
		/// </summary>
		/// <value><c>true</c> if [show inspection plan]; otherwise, <c>false</c>.</value>
		public bool ShowInspectionPlanDetailsButton
		{
			get { return _ShowInspectionPlanDetailsButton; }
			set
			{
				_ShowInspectionPlanDetailsButton = value;
				OnPropertyChanged(nameof(ShowInspectionPlanDetailsButton));
			}
		}

		bool _ShowLocation;

		/// <summary>
		/// Gets a value indicating whether [show location].
		/// </summary>
		/// <value><c>true</c> if [show location]; otherwise, <c>false</c>.</value>
		public bool ShowLocation
		{
			get { return _ShowLocation; }
			set
			{
				_ShowLocation = value;
				OnPropertyChanged(nameof(ShowLocation));
			}
		}

		bool _ShowPlacement;
		
		/// <summary>
		/// Gets a value indicating whether [show area or location].
		/// </summary>
		/// <value><c>true</c> if [show area or location]; otherwise, <c>false</c>.</value>
		public bool ShowPlacement
		{
			get { return _ShowPlacement; }
			set
			{
				_ShowPlacement = value;
				OnPropertyChanged(nameof(ShowPlacement));
			}
		}

		bool _ShowProperties;

		/// <summary>
		/// Gets a value indicating whether [show properties].
		/// </summary>
		/// <value><c>true</c> if [show properties]; otherwise, <c>false</c>.</value>
		public bool ShowProperties
		{
			get { return _ShowProperties; }
			set
			{
				_ShowProperties = value;
				OnPropertyChanged(nameof(ShowProperties));
			}
		}

		string _CommitMessage;

		/// <summary>
		/// Gets or sets the commit message.
		/// </summary>
		/// <value>The commit message.</value>
		public string CommitMessage
		{
			get { return _CommitMessage; }
			set
			{
				_CommitMessage = value;
				OnPropertyChanged(nameof(CommitMessage));
			}
		}

		/// <summary>
		/// Gets a value indicating whether [show commit message].
		/// </summary>
		/// <value><c>true</c> if [show commit message]; otherwise, <c>false</c>.</value>
		public bool ShowCommitMessage => !string.IsNullOrEmpty(CommitMessage);

		/// <summary>
		/// Gets a value indicating whether to use thumbbutton to promote issue
		/// </summary>
		/// <value><c>true</c> if show control plan thumb buttons; otherwise, <c>false</c>.</value>
		public bool ShowControlPlanThumbButtons => ControlPlanTaskContainer != null;

		/// <summary>
		/// Gets or sets the send label.
		/// </summary>
		/// <value>The send label.</value>
		public string SendLabel
		{
			get { return _SendLabel; }
			set
			{
				_SendLabel = value;
				OnPropertyChanged(nameof(SendLabel));
			}
		}

		string _HeaderText;

		/// <summary>
		/// Gets or sets the header text.
		/// </summary>
		/// <value>The header text.</value>
		public string HeaderText
		{
			get { return _HeaderText; }
			set
			{
				_HeaderText = value;
				OnPropertyChanged(nameof(HeaderText));
			}
		}

		string _HeaderDetail;

		/// <summary>
		/// Gets or sets the header detail.
		/// </summary>
		/// <value>The header detail.</value>
		public string HeaderDetail
		{
			get { return _HeaderDetail; }
			set
			{
				_HeaderDetail = value;
				OnPropertyChanged(nameof(HeaderDetail));
			}
		}

		bool ReportViewed { get; set; }

		public TaskAction AssociatedAction { get; set; }

		public bool IsInOutbox => AssociatedAction != null;

		public BimSelection LocationClone => Location?.Clone();

		/// <summary>
		/// Built from the saved settings each time it is read, so it reflects the last selection
		/// stored there.
		/// </summary>
		public BimSelection PreviousSelection => BimSelection.From(ProjectCache.Instance.Settings);
		#endregion

		public bool IsSendChecklist { get; set; }

		public bool IsInspectionPointLocked { get; set; }

		public int? InspectionPlanWorkPackageID { get; set; }

		public int? InspectionPlanWorkflowID { get; set; }

		/// <summary>
		/// Drafts are not offered for checklist sends, sold-unit observations or field punchlist
		/// projects.
		/// </summary>
		public bool DraftEnable => !IsSendChecklist && !IsSoldUnitObservation && !IsFieldPunchlist;

		public bool ShowHeaderInspectionPlanDetailsButton { get; set; }

		public bool CreatedFromListItem { get; set; }

		public bool Recovered;

		public bool OverrideUnlockAction;

		public BimSelection ScreenCaptureLocation;

		TaskListCache _TaskListCache;

		public TaskListCache TaskListCache
		{
			get
			{
				if (_TaskListCache != null)
				{
					return _TaskListCache;
				}
				// Created on first use and kept for the view model's lifetime, so it stays bound
				// to the ProjectID of that first read.
				_TaskListCache = ProjectCache.Instance.GetTaskListCache(ProjectID);
				return _TaskListCache;
			}
		}

		string _InspectionPlanName;

		public string InspectionPlanName
		{
			get
			{
				return _InspectionPlanName;
			}
			set
			{
				_InspectionPlanName = value;
				OnPropertyChanged(nameof(InspectionPlanName));
			}
		}

		public string InspectionPlanDetailsLabel => L.T("Inspection plan details");

		string _InspectionPlanDescription;

		public string InspectionPlanDescription
		{
			get
			{
				return _InspectionPlanDescription;
			}
			set
			{
				_InspectionPlanDescription = value;
				OnPropertyChanged(nameof(InspectionPlanDescription));
			}
		}

		string _InspectionPlanHeaderText;

		public string InspectionPlanHeaderText
		{
			get
			{
				return _InspectionPlanHeaderText;
			}
			set
			{
				_InspectionPlanHeaderText = value;
				OnPropertyChanged(nameof(InspectionPlanHeaderText));
			}
		}

		string _InspectionPlanDetailsText;

		public string InspectionPlanDetailsText
		{
			get
			{
				return _InspectionPlanDetailsText;
			}
			set
			{
				_InspectionPlanDetailsText = value;
				OnPropertyChanged(nameof(InspectionPlanDetailsText));
			}
		}

		public string TypeName
		{
			get { return Template?.Name; }
		}

		public string DiscontinueLinkedTaskLabel => string.Format(L.T("Discontinue {0} (singular)"),
			"\"" + LinkedTask?.IdentificationField + " " + LinkedTask?.TaskTitle + "\"");

		public Xamarin.Forms.FormattedString ResponsibleNameFormatted
		{
			get
			{
				// Safety observations show a fixed label because SetResponsibleAndInspectionPlan
				// always clears their responsible.
				if (IsSafetyObservation)
				{
					return L.T("Safety managers");
				}

				return ResponsibleItem.GetSubordinateFormattedString(Responsible);
			}
		}

		public FormattedString LocationTextFormatted => Location?.ToLocationTextFormatted() ?? new FormattedString();

		/// <summary>
		/// Initializes a new instance of ComposeTaskViewModel.
		/// </summary>
		/// <param name="item">Task for which to create a new sub-task</param>
		/// <param name="action">The action to be associated to the compose view</param>
		public ComposeTaskViewModel(TaskCompactItem item, TaskActionEnum action)
		{
			// Sets NewTask before anything reads Template or other properties that use it without
			// a null guard.
			NewTask = TaskUtilities.CreateTask(item, action);
			IsSendChecklist = item.TypeUsage == CommentTypeUsageEnum.Checklist;
			RefreshCommand = new ClickCommand(UpdateTaskCompactItem);
			// Runs asynchronously. The constructor returns before data is ready, and DataIsReady
			// marks completion.
			UpdateTaskCompactItem();
		}

		/// <summary>
		/// Initialises a new instance of ComposeTaskViewModel.
		/// </summary>
		/// <param name="selection">A selected area on the model</param>
		public ComposeTaskViewModel(BimSelection selection)
		{
			// The selection constructor does not wait for caches. Template stays null until the
			// task configuration is loaded, and UpdateStatus(false) shows "No type selected" until
			// then.
			NewTask = TaskUtilities.CreateTask();
			if (selection != null)
			{
				// Assigned after NewTask exists because the Location setter writes into NewTask.
				Location = selection;
			}
			Init();
			UpdateStatus(false);
		}

		/// <summary>
		/// Initialises a new instance of ComposeTaskViewModel.
		/// </summary>
		/// <param name="draft">A task draft</param>
		public ComposeTaskViewModel(APP_Draft draft)
		{
			NewTask = TaskUtilities.CreateTask(draft);
			// A draft with TaskID 0 is treated as a new task. Any other draft updates an existing
			// task.
			NewTask.Action = draft.TaskID == 0 ? TaskActionEnum.New : TaskActionEnum.Update;
			RefreshCommand = new ClickCommand(() => UpdateDraft(draft));
			UpdateDraft(draft);
		}

		/// <summary>
		/// A recovered task reopens with its saved photos, inspection point, plan container and
		/// location. The previously selected type is not applied, so the recovered type stays.
		/// </summary>
		public ComposeTaskViewModel(TaskDataRecovery.TaskRecoveryDataContainer taskRecoveryContainer)
			: this(taskRecoveryContainer.Task, null, false, taskRecoveryContainer.GetDocumentFiles(), taskRecoveryContainer.InspectionPoint, true, null,
				   taskRecoveryContainer.GetControlPlanTaskContainer(), null, taskRecoveryContainer.CreatedFromListItem, taskRecoveryContainer.GetLocation(), false)
		{
		}

		/// <summary>
		/// Initialises a new instance of ComposeTaskViewModel.
		/// </summary>
		/// <param name="task">An APP_PostTask object</param>
		/// <param name="associatedAction">The action to be associated to the compose view</param>
		/// <param name="usePreviouslySelectedType">true if type should be perfilled</param>
		/// <param name="existingPhotos">Existing photos</param>
		/// <param name="controlPlanTaskContainer">The control plan group and control plan item to be attached or updated</param>
		/// <param name="recovered">Signifies that this task instance is a result of a recovery</param>
		/// <param name="predefinedSafetyCategoryId">Value of the predefined safety category, can be null</param>
		/// <param name="createdFromListItem">Boolean that signifies if this view model is created from a task or a list item</param>
		/// <param name="checklistTypeIdentifier">The checklist-type parameters to be used for filtering the task types</param>
		/// <param name="location">A background selection of the model for later</param>
		public ComposeTaskViewModel(APP_PostTask task, TaskAction associatedAction, bool usePreviouslySelectedType,
									ObservableCollection<DocumentFile> existingPhotos, APP_ControlPlanItem inspectionPoint,
									bool recovered, int? predefinedSafetyCategoryId, Field.Utilities.ControlPlanTaskContainer controlPlanTaskContainer,
									ChecklistTypeIdentifier checklistTypeIdentifier, bool createdFromListItem, BimSelection location, bool createdFromSiteWalk)
		{
			// Prevent outbox concurrent access while in this compose view
			Outbox<TaskAction>.Instance.LockAction(task.Guid);

			// Must come before the Location and Placement assignments below, which write into
			// NewTask.
			NewTask = task;
			if (inspectionPoint != null)
			{
				if (!inspectionPoint.AttachedChecklistTemplateID.HasValue && NewTask != null)
				{
					NewTask.Title = inspectionPoint?.GetSubjectWithNumber();
				}
			}
			if (location != null)
			{
				Location = location;
			}
			IsCreatedFromSiteWalk = createdFromSiteWalk;
			// Both the Location setter and this setter can set LocationChanged, so the flag is
			// reset right after. The restored location then does not count as a user edit.
			Placement = task.Placement;
			NewTask.LocationChanged = false;
			PredefinedSafetyCategoryID = predefinedSafetyCategoryId;
			// Arguments passed in take priority over data stored on the outbox action. The
			// property setter ignores null, so an absent container leaves the field null.
			ControlPlanTaskContainer = controlPlanTaskContainer ?? associatedAction?.GetControlPlanTaskContainer();
			InspectionPoint = inspectionPoint ?? associatedAction?.AuxiliaryData?.InspectionPoint;
			AttachedToChecklistTypeIdentifier = checklistTypeIdentifier ?? InspectionPoint?.AttachedChecklistTypeIdentifier;
			AssociatedAction = associatedAction;
			CreatedFromListItem = createdFromListItem;
			Recovered = recovered;

			RefreshCommand = new ClickCommand(() => Update(existingPhotos, usePreviouslySelectedType));
			// Runs asynchronously. RefreshCommand repeats the same load with the same photos and
			// flags.
			Update(existingPhotos, usePreviouslySelectedType);
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();

			// A caller that passes the outbox lock on sets OverrideUnlockAction, so disposing does
			// not release actions that are still in use.
			if (!OverrideUnlockAction)
			{
				Outbox<TaskAction>.Instance.UnlockAction(NewTask?.Guid);
				Outbox<ControlPlanRegistrationAction>.Instance.UnlockAction(ControlPlanTaskContainer?.ControlPlanRegistration?.Guid);
			}
		}

		/// <summary>
		/// Gets the list appropriate for the current task type and role.
		/// </summary>
		/// <returns>List of subordinate roles</returns>
		public List<APP_Subordinate> GetResponsibleList()
		{
			// The order matters: RFI rules, then safety-issue rules, then plan-registration
			// assignments, then the general task rules. The first match decides the list.
			if (IsRfi)
			{
				// Requesting info on an RFI goes upward, to the roles above the user, rather than
				// to subordinates.
				if (NewTask.Action == TaskActionEnum.RequestInfoRfi)
				{
					return TaskUtilities.GetRfiSuperiors(NewTask.RecentUserRoleID);
				}

				return TaskUtilities.GetRfiSubordinates(IsNew, NewTask.TypeID, NewTask.RecentUserRoleID);
			}

			if (IsSafetyIssue)
			{
				return TaskUtilities.GetSafetyIssueSubordinates(NewTask.TypeID, IsNew, NewTask.RecentUserRoleID);
			}

			if (AttachedToControlPlanRegistration && NewTask.Action == TaskActionEnum.Assign)
			{
				return ProjectCache.Instance.TaskConfiguration.GetSubordinatesWithParentRoleID(NewTask.RecentUserRoleID);
			}

			return TaskUtilities.GetTaskSubordinates(NewTask.TypeID, IsNew, NewTask.RecentUserRoleID, Template?.AllowFlowChange ?? false);
		}

		/// <summary>
		/// Initialize the view model.
		/// </summary>
		void Init()
		{
			// Init runs again after every load, so the analytics timer restarts at that point and
			// not when the view opens.
			composeStarted = DateTime.Now;
			NewTask.ProjectID = ProjectCache.Instance.ProjectID;
			if (UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
			{
				NewTask.SoldUnitID = UserCache.Instance.ProjectItemCache.CurrentProject.SoldUnitID;
			}
			SendCommand = new ClickCommand(() => ValidateAndSend());

			// The location stored on the task is used only when no selection was given or the
			// given one is unselected. Assigning it sets LocationChanged.
			if (NewTask.Locations?.Any() == true)
			{
				if (Location == null || Location.LocationType == LocationType.Unselected)
				{
					Location = BimSelection.From(NewTask.Locations.FirstOrDefault());
				}
			}

			SetPageTitle();
			SetSendLabel();
			SetVisibility();
			SetResponsibleAndInspectionPlan();

			// The action is derived from the template. If Template is still null, a new task gets
			// New. A later type change does not run Init again, so the action is not derived
			// again.
			if (IsNew)
			{
				if (IsRfi)
				{
					NewTask.Action = TaskActionEnum.ForwardRfi;
				}
				else if (IsSafetyObservation || IsSoldUnitObservation)
				{
					NewTask.Action = TaskActionEnum.CreateObservation;
				}
				else
				{
					NewTask.Action = TaskActionEnum.New;
				}
			}

			// The RFI variants replace the generic actions. Later checks such as
			// GetVisiblePropertyDefinitions and IsPropertyRequired compare against the RFI values.
			if (NewTask.Action == TaskActionEnum.Update && IsRfi)
			{
				NewTask.Action = TaskActionEnum.UpdateRfi;
			}

			if (NewTask.Action == TaskActionEnum.ApproveClose && IsRfi)
			{
				NewTask.Action = TaskActionEnum.ApproveCloseRfi;
			}
		}

		void SetPageTitle()
		{
			if (IsSoldUnitObservation)
			{
				PageTitle = L.T(IsNew ? "New issue" : "Deficiency");
			}
			else
			{
				PageTitle = Template?.Name ?? L.T("Select type");
			}
		}

		void SetSendLabel()
		{
			SendLabel = L.T("Send");
			HeaderText = "";

			if (NewTask == null)
			{
				return;
			}

			// An attached checklist takes priority in the header unless the inspection point is
			// locked. A locked inspection point uses the texts filled in by SetInspectionPlan.
			if (AttachedToChecklist && !IsInspectionPointLocked)
			{
				ChecklistTemplate attachedChecklist =
					ProjectCache.Instance.ChecklistConfiguration.GetTemplateByTemplateID(NewTask.ChecklistTemplateID);
				HeaderText = $"{L.T("Attached to checklist")}: {attachedChecklist?.Name}";
				HeaderDetail = attachedChecklist?.Items?.FirstOrDefault(t => t.Key == NewTask.ChecklistDataClassItemID)?.Name;
			}
			else if (IsInspectionPointLocked)
			{
				HeaderText = InspectionPlanHeaderText;
				HeaderDetail = InspectionPlanDetailsText;
			}
			else if(!IsNew)
			{
				if (IsSoldUnitObservation)
				{
					var report = TaskListCache.GetItem(NewTask.TaskID);
					// Uses the label of the first sold-unit action for the report's folder. Falls
					// back to "Send" when that label is null.
					HeaderText = TaskUtilities.GetActionLabelsForSoldUnitActions(report.Folder, NewTask.Action.LYield())
						.FirstOrDefault().Item2 ?? L.T("Send");
				}
				else
				{
					HeaderText = NewTask.Action.TaskActionEnumToString();
				}
			}
		}

		void SetDefaultDescription()
		{
			// Fills the template's default description only for a fresh, non-draft task that is
			// not in the outbox and has no description yet. User text is never overwritten.
			if (Template != null && IsNew && !NewTask.SaveAsDraft
				&& string.IsNullOrEmpty(NewTask.Description) && !IsInOutbox)
			{
				// The Description setter would mark the form as changed. The flag is saved and
				// restored so a default text does not count as a user edit.
				var isChanged = _IsChanged;
				Description = Template.DefaultDescription;
				_IsChanged = isChanged;
			}
		}

		void SetResponsibleAndInspectionPlan()
		{
			// Depends on SetVisibility having run. When the responsible is hidden, neither the
			// inspection plan nor the responsible is touched.
			if (!ShowResponsible)
			{
				return;
			}

			// A recovered task with a plan item but no responsible came from a locked inspection
			// point, so it is locked again. Otherwise the plan stays editable.
			if (InspectionPoint != null || (Recovered && NewTask.InspectionPlanItemID != 0 && NewTask.ResponsibleRoleID == 0))
			{
				SetInspectionPlan(InspectionPoint?.ID ?? NewTask.InspectionPlanItemID, lockInspectionPlan: true);
				ShowHeaderInspectionPlanDetailsButton = true;
			}
			else
			{
				SetInspectionPlan(NewTask.InspectionPlanItemID);
			}

			var subordinateslist = GetResponsibleList();
			// Assign keeps the current responsible even if it is not in the list.
			if (Responsible != null && Template != null && NewTask.Action != TaskActionEnum.Assign)
			{
				// Check the previously selected exist on the current list of possible roles
				// If not then we set it to null to force user to select a new one.
				if (!subordinateslist.Any(s => s.Role?.RoleID == NewTask.ResponsibleRoleID && s.WorkDescriptionID == NumberUtilities.ZeroToNull(NewTask.WorkDescriptionID)))
				{
					Responsible = null;
				}
			}
			else if (Responsible == null)
			{
				if (NewTask.ResponsibleRoleID > 0)
				{
					// When a work description is set, it selects the entry on its own and the role
					// is not compared. Otherwise the first entry with the role is used.
					Responsible = subordinateslist?.FirstOrDefault(x =>
						NewTask.WorkDescriptionID > 0
							? x.WorkDescriptionID == NewTask.WorkDescriptionID
							: x.Role.RoleID == NewTask.ResponsibleRoleID);
				}
				else
				{
					// With no stored responsible, the first role whose discipline matches the
					// inspection plan's workflow is preferred. A null workflow ID matches roles
					// whose discipline ID is null.
					var list = subordinateslist.Where(x => x.Role.DisciplineID == InspectionPlanWorkflowID)
						.ToList();
					if (list.Any())
					{
						Responsible = list.First();
					}
					else if (NewTask.RecentUserRoleID > 0 && NewTask.Action == TaskActionEnum.Assign && NewTask.TaskID != 0)
					{
						var subordinateRoles =
							subordinateslist.Where(s => s.Role.RoleID == NewTask.ModifiedForRoleID)
							.Where(s => NewTask.RecentUserRoleID == s.Role.ParentID);
						if (NewTask.WorkDescriptionID > 0)
						{
							subordinateRoles = subordinateRoles.Where(s => s.WorkDescriptionID == NewTask.WorkDescriptionID);
						}
						Responsible = subordinateRoles.FirstOrDefault();
					}
				}
				// A list with exactly one entry is selected automatically.
				if (Responsible == null && subordinateslist?.Count == 1)
				{
					Responsible = subordinateslist.FirstOrDefault();
				}
			}

			// Safety observations have no responsible. Validation exempts them from the
			// responsible check.
			if (IsSafetyObservation)
			{
				Responsible = null;
			}
		}

		/// <summary>
		/// Controls which components in the form are displayed depending on state
		/// </summary>
		void SetVisibility()
		{
			var action = NewTask.Action;

			// Solution manager may update or forward an analysis note
			var isRootRoleUpdatingRfi = action == TaskActionEnum.UpdateRfi && TaskUtilities.IsRootRole(NewTask.RecentUserRoleID);
			var isRootRoleForwardingRfi = action == TaskActionEnum.ForwardRfi && TaskUtilities.IsRootRole(NewTask.RecentUserRoleID);
			var canUpdate = (action == TaskActionEnum.Update || isRootRoleUpdatingRfi) && HasCreatorRights;
			var canAssign = (action == TaskActionEnum.Assign || isRootRoleForwardingRfi) && HasCreatorRights;
			// The user may just respond with a comment to an on him assigned task
			var isAssignedResponse = action == TaskActionEnum.Assign && !HasCreatorRights;
			var isNew = IsNew;
			// Any editing right, a new task, or creating an inspection note opens the main fields
			// for editing.
			var canEdit = canAssign || canUpdate || CreatingInspectionNote || isNew;

			ShowTitle = canEdit;
			// The responsible is also shown to an assignee who only responds, and for RFI request
			// and forward actions. It is never shown for sold-unit observations.
			ShowResponsible = (canAssign || isAssignedResponse || isNew || CreatingInspectionNote
				|| action == TaskActionEnum.RequestInfoRfi || action == TaskActionEnum.ForwardRfi) && !IsSoldUnitObservation;
			ShowDeadline = HasDeadline && canEdit;
			ShowInspectionPlan = HasInspectionPlan && !IsInspectionPointLocked && canEdit && !AttachedToControlPlanRegistration
				 && action != TaskActionEnum.Update
				 && action != TaskActionEnum.UpdateRfi;
			ShowLocation = canEdit && !AttachedToControlPlanRegistration;
			ShowPlacement = canEdit && UserCache.Instance.ProjectItemCache.CurrentProject?.EnableLocationPlacement == true;
			ShowProperties = canEdit || IsRfi;
			ShowPhotos = true;

			// Checklist sends hide the title, location, placement, inspection plan and photos,
			// whatever was decided above.
			ShowTitle = ShowTitle && !IsSendChecklist;
			ShowLocation = ShowLocation && !IsSendChecklist;
			ShowPlacement = ShowPlacement && !IsSendChecklist;
			ShowInspectionPlan = ShowInspectionPlan && !IsSendChecklist;
			ShowPhotos = ShowPhotos && !IsSendChecklist;

			if (UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
			{
				var isSoldUnitAction = action == TaskActionEnum.ApproveClose || action == TaskActionEnum.RequestInfoObservation;
				// Runs in the background and writes ShowLocation on the main thread after the
				// project configuration is ready. The result can replace ShowLocation after other
				// code has already read it, for example in ValidateForm or Send.
				Task.Run(async () =>
				{
					if (!await ProjectCache.Instance.ProjectConfiguration.IsCacheDataReady())
					{
						return;
					}

					await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() =>
					{
						var showLocation = ProjectCache.Instance.ProjectConfiguration.IsZoneAssignedToSoldUnit()
						                   && !isSoldUnitAction;
						ShowLocation = showLocation;
						return showLocation;
					});
				});
			}
		}

		/// <summary>
		/// Update visibility of elements depending on state of task and type and visibilities.
		/// </summary>
		void UpdateStatus(bool cachesUpdating)
		{
			string summaryLabel = null;
			string errorMessage = null;
			var showError = false;
			var showNoData = true;

			// NoData covers both a missing type and missing task data. The spinner is hidden only
			// when no type is selected.
			NoData = !HasType || !HasSufficientTaskData;
			if (!HasType)
			{
				showNoData = false;
				summaryLabel = L.T("No type selected");
			}
			else if (!HasSufficientTaskData)
			{
				// Without a connection the user is told to prepare for offline use. With a
				// connection the failure shows as a generic error.
				if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
				{
					summaryLabel = L.T("No connection");
					errorMessage = L.T("Use Prepare for offline or make sure that you have an internet connection.");
				}
				else
				{
					showError = true;
					summaryLabel = L.T("An error occurred");
				}
			}
			OnPropertyChanged(nameof(SaveEnabled));
			// We need to release the spinner if we cannot do anything with it :-/
			UpdateNoData(showError, cachesUpdating, summaryLabel, errorMessage, showNoData, "");
		}

		/// <summary>
		/// Determines whether [is task type allowed] [the specified task template type identifier].
		/// </summary>
		/// <param name="taskTemplateTypeID">Type of the task template type.</param>
		/// <param name="inspectionPoint">The inspection point.</param>
		/// <returns>Whether the task type is allowed</returns>
		bool IsTaskTypeAllowedOnChecklist(int taskTemplateTypeID, APP_ControlPlanItem inspectionPoint)
		{
			// Type ID 0 means nothing was remembered, so there is nothing to reject.
			if (taskTemplateTypeID == 0)
			{
				return true;
			}

			ChecklistTemplate checklistTemplate =
				ProjectCache.Instance.ChecklistConfiguration.GetTemplateByTemplateID(NewTask.ChecklistTemplateID);
			APP_TaskTemplate taskTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplate(taskTemplateTypeID);

			// Safety issues are allowed only on safety checklists. Safety observations are never
			// allowed on checklists.
			if (!checklistTemplate.IsSafetyChecklist && taskTemplate?.IsSafetyIssue == true)
			{
				return false;
			}

			if (taskTemplate?.IsSafetyObservation == true)
			{
				return false;
			}

			// With an inspection point, that point's allowed types decide. Otherwise the types
			// allowed for the checklist's work package and workflow decide.
			var isValid = (inspectionPoint != null
				? ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForInspectionPlan(inspectionPoint.ID)
				: ProjectCache.Instance.TaskConfiguration.GetAllowedTemplatesForAttachedChecklist(AttachedToChecklistTypeIdentifier?.WorkPackageID, AttachedToChecklistTypeIdentifier?.WorkFlowID))
			 .Any(t => t.TypeID == taskTemplateTypeID);

			return isValid;
		}

		/// <summary>
		/// Waits for the caches and updates the view model.
		/// </summary>
		/// <param name="existingPhotos">Existing photos</param>
		/// <param name="usePreviouslySelectedType">true if selected task type should be selected</param>
		public async void Update(ObservableCollection<DocumentFile> existingPhotos, bool usePreviouslySelectedType)
		{
			// Shows the spinner while the caches load. UpdateStatus(false) on every exit path
			// releases it again.
			UpdateStatus(true);

			var isValid = await CachesReady(NewTask, InspectionPoint);

			if (!isValid)
			{
				UpdateStatus(false);
				return;
			}

			// Evaluated again after the caches are ready because the task list item may not have
			// been available in the constructor.
			IsSendChecklist = NewTask.TaskID > 0 && TaskListCache.GetItem(NewTask.TaskID)?.TypeUsage == CommentTypeUsageEnum.Checklist;
			SetPhotos(NewTask, existingPhotos, outboxPhotos: AssociatedAction?.AuxiliaryData?.Photos);

			// Remembered defaults (type, responsible, deadline) apply only to a fresh task. They
			// never overwrite a draft, an outbox item or an existing task.
			if (IsNew && !NewTask.SaveAsDraft && !IsInOutbox)
			{
				var selected = ProjectCache.Instance.Settings;
				// A remembered type that is not allowed on the attached checklist is ignored.
				// Field punchlist projects never reuse the type.
				if (usePreviouslySelectedType && (!AttachedToChecklist ||
				                                  IsTaskTypeAllowedOnChecklist(selected.TaskTypeID, InspectionPoint)) &&
				    (!IsFieldPunchlist))
				{
					NewTask.TypeID = selected.TaskTypeID;
				}

				if (NewTask.ResponsibleRoleID == 0)
				{
					NewTask.ResponsibleRoleID = selected.ResponsibleRoleID;
				}

				// A remembered deadline already earlier than the minimum date is dropped. It would
				// only fail validation.
				if (NewTask.Deadline == null && selected.Deadline != null && selected.Deadline >= DeadlineMinimumDate)
				{
					NewTask.Deadline = selected.Deadline;
				}
			}

			if (AssociatedAction?.Failed == true)
			{
				CommitMessage = AssociatedAction.GetErrorMessage();
				OnPropertyChanged(nameof(ShowCommitMessage));
			}

			// Init must follow the defaults above. It derives the action from the template, which
			// now exists because TypeID may have just been set.
			Init();
			SetResponsibleAndInspectionPlan();

			// Set before UpdateStatus so the status clears NoData and enables saving.
			HasSufficientTaskData = true;
			IsReady = true;
			UpdateStatus(false);
			DataIsReady?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Waits for the caches and loads the task data when needed.
		/// </summary>
		private async void UpdateTaskCompactItem()
		{
			UpdateStatus(true);

			var isValid = await CachesReady(NewTask);

			if (!isValid)
			{
				UpdateStatus(false);
				return;
			}
			Init();

			// The full report is loaded only when properties will be shown or required-on-close
			// properties apply. GetData replaces NewTask with the server copy.
			if (ShowProperties || (HasRequiredOnCloseProperties() && ShowRequiredOnCloseProperties()))
			{
				// Stays false if GetData fails or there is no connection, which keeps saving
				// disabled.
				HasSufficientTaskData = false;
				await GetData();
			}
			else
			{
				HasSufficientTaskData = true;
			}

			IsReady = true; // This needs to be before setting form state below

			// We need to release the spinner if we cannot do anything with it :-/
			UpdateStatus(false);
			DataIsReady?.Invoke(this, EventArgs.Empty);
		}

		async void UpdateDraft(APP_Draft draft)
		{
			UpdateStatus(true);
			var draftListCacheReady = await ProjectCache.Instance.DraftList.IsCacheDataReady();
			if (!draftListCacheReady)
			{
				UpdateStatus(false);
				return;
			}

			Init();

			await GetData(draft);
			IsReady = true; // This needs to be before setting form state below

			// We need to release the spinner if we cannot do anything with it :-/
			UpdateStatus(false);
			DataIsReady?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Are caches ready for this compose view.
		/// </summary>
		/// <returns>An asynchronous operation of whether caches are ready.</returns>
		/// <param name="task">The task to start ComposeTaakview with</param>
		/// <param name="inspectionPoint">The inspection point to use with the task</param>
		async Task<bool> CachesReady(APP_PostTask task, APP_ControlPlanItem inspectionPoint = null)
		{
			List<AsyncProgramCacheBase> cachesToBeReady = new List<AsyncProgramCacheBase>
			{
				UserCache.Instance.ProjectItemCache,
				ProjectCache.Instance.ProjectConfiguration,
				ProjectCache.Instance.TaskConfiguration
			};

			// The control plan cache is needed only when an inspection point or plan item is
			// involved. The checklist cache is needed only for an attached checklist.
			if (inspectionPoint != null || NewTask.InspectionPlanItemID != 0)
			{
				cachesToBeReady.Add(ProjectCache.Instance.ControlPlanConfiguration);
			}

			if (task.ChecklistTemplateID > 0)
			{
				cachesToBeReady.Add(ProjectCache.Instance.ChecklistConfiguration);
			}

			return await WaitForCachesReady(cachesToBeReady);
		}

		/// <summary>
		/// Validate the form and send the task.
		/// </summary>
		public async Task ValidateAndSend()
		{
			// Cleared first so that ValidateForm runs the full checks. SaveAsDraft sets it to true
			// and goes to Send directly, without validation.
			NewTask.SaveAsDraft = false;

			// Kept so the action can be restored if validation fails after the action sheet
			// changed it.
			TaskActionEnum action = NewTask.Action;

			// A type that allows create-and-close asks which action to take. Cancelling the sheet
			// returns before anything is changed.
			if (NewTask.Action == TaskActionEnum.New && Template.AllowCreateClose)
			{
				List<TaskActionEnum> possibleActions = new List<TaskActionEnum>
				{
					TaskActionEnum.Assign,
					TaskActionEnum.ApproveClose
				};
				if (ProjectCache.Instance.ProjectConfiguration.HasApproveFollowUp)
				{
					possibleActions.Add(TaskActionEnum.ApproveFollowup);
				}

				var selected = await ActionSheet.Show(
					TaskUtilities.GetTaskActionLabelsForActions(possibleActions)
					.Select(t => new ActionSheetItem(t.Item2, data: t.Item1)).ToList());

				if (selected == null)
					return;

				NewTask.Action = (TaskActionEnum) selected.Data;
			}

			// Values for hidden properties, such as children of unfulfilled conditionals, are
			// removed before validation and sending, so they are not sent.
			var propertyIDs = GetVisiblePropertyDefinitions().Select(p => p.MasterID).ToList();
			NewTask.Properties = NewTask.Properties.Where(p => propertyIDs.Contains(p.MasterID)).ToList();

			// On failure the original action is restored, so a second attempt shows the action
			// sheet again.
			if (!await ValidateForm())
			{
				NewTask.Action = action;
				return;
			}

			// Types without a deadline never send one, even if a remembered default was filled in.
			if (!Template.HasDeadline)
			{
				NewTask.Deadline = null;
			}

			NewTask.SaveAsDraft = false;
			Send();
		}

		/// <summary>
		/// Commits the action to outbox.
		/// </summary>
		void Send()
		{
			Analytics.TrackEvent("Registration", "Send", "Task", Convert.ToInt32((DateTime.Now - composeStarted).TotalSeconds));

			// Always sends one location entry. Without a selection, an empty location carries only
			// the placement text.
			var postLocation = Location == null ? new APP_PostLocation() : LocationUtilities.ToPostLocation(Location);
			postLocation.LocationText = Placement;
			NewTask.Photos = Photos?.Select(x => x.ToPostPhoto()).ToList();
			NewTask.LastRevisionID = GetLastRevisionID();
			NewTask.Locations = new List<APP_PostLocation>() { postLocation };

			// Plans with 2D or 3D items always resend the location, because it is chosen per plan.
			if (ControlPlanTaskContainer?.PlannedItem?.Is2DOr3D() == true)
			{
				NewTask.LocationChanged = true;
			}

			TaskCompactItem taskItem = TaskListCache.GetItem(NewTask.TaskID);
			// An existing task keeps its identifier as prefix. A new task uses the template
			// prefix.
			var prefix = taskItem?.IdentificationField ?? Template.Prefix;

			TaskAction action = new TaskAction(NewTask, prefix, Location?.Zones, ControlPlanTaskContainer?.PlannedItem,
				InspectionPoint, ShowControlPlanThumbButtons, IsSendChecklist, Photos);
			// When the location field is hidden for an existing task, the action uses the location
			// already on the task item instead of the form's empty selection.
			if (!ShowLocation && taskItem != null && !IsNew)
			{
				action.SetLocation(taskItem.Location);
			}

			// The plan registration is removed from its outbox before the task action is
			// committed. The task action carries the planned item and inspection point.
			if (ControlPlanTaskContainer?.ControlPlanRegistration != null)
			{
				Outbox<ControlPlanRegistrationAction>.Instance.DeleteAction(ControlPlanTaskContainer.ControlPlanRegistration.Guid, false);
			}

			Outbox<TaskAction>.Instance.CommitAction(action);

			TaskSent?.Invoke(this, EventArgs.Empty);

			if (!AttachedToChecklist)
			{
				ProjectCache.Instance.Settings.RegistrationMode = RegistrationMode.Task;
			}

			// Only deadlines the user picked are remembered as the next default.
			if (UserChangedDeadline && Template.HasDeadline)
			{
				ProjectCache.Instance.Settings.Deadline = NewTask.Deadline;
			}

			// Type and responsible are remembered only for new tasks not tied to a locked
			// inspection point. Plan-driven values then do not become defaults.
			if (IsNew && !IsInspectionPointLocked)
			{
				ProjectCache.Instance.Settings.ResponsibleRoleID = NewTask.ResponsibleRoleID;
				ProjectCache.Instance.Settings.TaskTypeID = Template.TypeID;
			}

			ProjectCache.Instance.Settings.Save();

			// Runs in the background. Location-derived property values are cleared before the task
			// is stored among the latest tasks.
			Task.Run(() =>
			{
				if (IsNew)
				{
					PrunePropertiesForLatestTask();
					ProjectCache.Instance.LatestTasks.Add(NewTask);
				}
			});

			// Recovery data is cleared once the action is committed, so the task is not offered
			// again after a restart.
			TaskDataRecovery.Clear();
		}

		public void SaveAsDraft()
		{
			NewTask.SaveAsDraft = true;
			Send();
		}

		async Task<bool> ValidateForm()
		{
			// Location is validated even for drafts, but only when it changed or the task is new.
			if (NewTask.LocationChanged || IsNew)
			{
				if (!LocationUtilities.IsValidLocation(NewTask.Locations?.FirstOrDefault(), "Task"))
				{
					return false;
				}
			}

			if (NewTask.SaveAsDraft)
			{
				return true;
			}

			var missingPropertiesList = new List<string>();
			if (Template == null)
			{
				missingPropertiesList.Add(L.T("Type"));
			}
			else
			{
				// The limit is exclusive in wording but the check allows exactly 100 characters.
				if (ShowTitle && NewTask.Title?.Length > 100)
				{
					await Navigation.DisplayAlert(L.T("Title too long"),
						L.T("The task title must be less than 100 characters long."), L.T("OK"));
					return false;
				}
				// Checked only when the user could have changed the deadline. Existing tasks with
				// an untouched deadline earlier than the minimum are accepted.
				if (HasDeadline && (IsNew || UserChangedDeadline) && NewTask.Deadline != null && (NewTask.Deadline.Value - DeadlineMinimumDate).TotalDays < 0)
				{
					var date = DeadlineMinimumDate;
					var deadlineText = L.T("The deadline for this task type has to be after {0}.");
					// The message names the day before the minimum date. For example, with a
					// minimum of the 13th, it says "after the 12th".
					string notBefore = DateUtilities.FormatDate(date.AddDays(-1d));
					deadlineText = string.Format(deadlineText, notBefore);
					await Navigation.DisplayAlert(L.T("Invalid deadline"), deadlineText, L.T("OK"));
					return false;
				}
				if (ShowResponsible)
				{
					// Have a responsible
					if (NewTask.ResponsibleRoleID <= 0 && !IsSafetyObservation)
					{
						missingPropertiesList.Add(L.T("Responsible"));
					}
				}

				if (ShowTitle && string.IsNullOrWhiteSpace(NewTask.Title))
				{
					missingPropertiesList.Add(L.T("Subject"));
				}

				// A location with type 0 counts as no location.
				var hasLocation = NewTask.Locations?.Count > 0 && NewTask.Locations[0].LocationType != 0;
				if (ShowLocation && Template.IsLocationRequired && !hasLocation)
				{
					missingPropertiesList.Add(L.T("Location"));
				}

				if (ShowDeadline && Template.IsDeadlineRequired && NewTask.Deadline == null)
				{
					missingPropertiesList.Add(L.T("Deadline"));
				}

				if (IsNew && Template.IsDescriptionRequired && string.IsNullOrWhiteSpace(NewTask.Description))
				{
					missingPropertiesList.Add(L.T("Description"));
				}

				// Rejections always need a reason in the description, even when the description
				// field is not marked required.
				if (NewTask.Action == TaskActionEnum.Reject || NewTask.Action == TaskActionEnum.RejectCloseRfi)
				{
					// Description is mandatory when rejecting
					if (string.IsNullOrWhiteSpace(NewTask.Description))
					{
						missingPropertiesList.Add(L.T("Reason"));
					}
				}

				var showRequiredOnCloseProperties = ShowRequiredOnCloseProperties();
				if (ShowProperties || showRequiredOnCloseProperties)
				{
					foreach (var propertyDefinition in GetVisiblePropertyDefinitions())
					{
						// Inactive or deleted definitions are never required, even if flagged as
						// required.
						if (IsPropertyRequired(propertyDefinition, showRequiredOnCloseProperties)
						    && propertyDefinition.IsActive
						    && !propertyDefinition.IsDeleted)
						{
							var value = GetPropertyValue(propertyDefinition);
							// A property counts as filled when it has text, a date, a date-time or
							// at least one list selection.
							if (string.IsNullOrEmpty(value?.StoredValue) && value?.DateValue == null &&
								value?.DateTimeValue == null &&
								value?.ListSelectionValues?.Any() != true)
							{
								missingPropertiesList.Add(propertyDefinition.Name);
							}
						}
					}
				}
			}

			if (missingPropertiesList.Any())
			{
				var errorMessage = L.T("The following fields are required") + "\n\n• " +
								   string.Join("\n• ", missingPropertiesList);
				await Navigation.DisplayAlert(L.T("Missing fields"), errorMessage, L.T("OK"));
				return false;
			}

			// The last check. Saying no in the prompt cancels sending, just like a validation
			// failure.
			if (Location == null && !IsInOutbox && ShowLocation && BimUtilities.ProjectPotentiallyContainsBuildings())
			{
				// We do not have a location
				var answer = await Navigation.DisplayAlert(L.T("No location"),
					L.T("Are you sure you want to send the task without location?"),
					L.T("Send without location"),
					L.T("Cancel"));
				return answer;
			}

			return true;
		}

		public bool ShowRequiredOnCloseProperties()
		{
			var report = TaskListCache.GetItem(NewTask.TaskID);
			// Required-on-close properties apply when closing or approving, and also when updating
			// a task that is already in an approved folder.
			return (NewTask.Action == TaskActionEnum.ApproveFollowup)
				|| (NewTask.Action == TaskActionEnum.ApproveClose)
				|| (NewTask.Action == TaskActionEnum.ApproveCloseRfi)
				|| (NewTask.Action == TaskActionEnum.Update
				&& (report?.Folder == FolderFilterKindEnum.Approved
				|| report?.Folder == FolderFilterKindEnum.ApprovedClosedRfi
				|| report?.Folder == FolderFilterKindEnum.ApprovedFollowup));
		}

		bool HasRequiredOnCloseProperties()
		{
			var propertyDefinitions = GetPropertyDefinitionsFlattened();
			if (propertyDefinitions == null)
			{
				return false;
			}

			return propertyDefinitions.Any(p => p.IsRequiredOnClose);
		}

		void PrunePropertiesForLatestTask()
		{
			foreach (var propertyDefinition in GetPropertyDefinitionsFlattened())
			{
				// These values come from the model selection, so they are cleared before the task
				// is reused as a latest-task template.
				if (propertyDefinition.ValueType == PropertyTypeEnum.BimElementProperty
					|| propertyDefinition.ValueType == PropertyTypeEnum.RoomProperty
					|| propertyDefinition.ValueType == PropertyTypeEnum.ZoneProperty)
				{
					var propertyValue = GetPropertyValue(propertyDefinition);
					if (propertyValue != null)
					{
						propertyValue.StoredValue = string.Empty;
					}
				}
			}
		}

		public void SetLastRevisionID(int lastRevisionID)
		{
			// The revision ID never goes down, so an older revision cannot replace a newer one.
			NewTask.LastRevisionID = Math.Max(lastRevisionID, NewTask.LastRevisionID);
			ReportViewed = true;
			CommitMessage = null;
			OnPropertyChanged(nameof(ShowCommitMessage));
		}

		public int GetLastRevisionID()
		{
			// After the report has been viewed, the latest revision from the task cache and the
			// list is sent. This lets the server detect changes made in between.
			if (ReportViewed)
			{
				// We should query the report before adding photos
				TaskCache taskCache = ProjectCache.Instance.GetTaskCache(ProjectID);
				taskCache.TaskID = NewTask.TaskID;
				taskCache.Poke();
				var reportLastRevisionID = taskCache.Report?.LastRevisionID ?? 0;
				var taskItemLastRevisionID = (TaskListCache.GetItem(NewTask.TaskID)?.LatestRevisionID) ?? 0;
				return Math.Max(reportLastRevisionID, taskItemLastRevisionID);
			}
			return NewTask.LastRevisionID;
		}
		#region Properties related methods

		public void SetPropertyValue(string newValue, ViewPropertyDefinition propertyDefinition, bool saveRecoveryData = true)
		{
			var propertyValue = GetPropertyValue(propertyDefinition, true);
			// Changes to BIM element properties are set from the model and do not count as user
			// changes.
			if (propertyValue.StoredValue != newValue && propertyDefinition.ValueType != PropertyTypeEnum.BimElementProperty)
			{
				IsChanged = true;
			}
			propertyValue.StoredValue = newValue;
			if (saveRecoveryData)
			{
				SaveRecoveryData();
			}
		}

		public void SetListPropertyValue(string[] values, ViewPropertyDefinition propertyDefinition)
		{
			var propertyValue = GetPropertyValue(propertyDefinition, true);
			List<string> stringList = values?.ToList();

			bool isMultiSelect = TaskUtilities.IsMultiSelectList(propertyDefinition);
			if (!isMultiSelect)
			{
				// Single-select lists toggle. Choosing the value that is already selected, or a
				// blank value, clears the selection.
				string firstValue = stringList?.FirstOrDefault();
				bool propertyValueIsAlreadySelected = propertyValue.ListSelectionValues?.FirstOrDefault() == firstValue;
				stringList = string.IsNullOrWhiteSpace(firstValue) || propertyValueIsAlreadySelected ? null : new List<string> { firstValue };
			}

			if (!propertyValue.ListSelectionValues.UnorderedEqual(stringList))
			{
				IsChanged = true;
			}

			propertyValue.ListSelectionValues = stringList;
			// List properties store their value only in ListSelectionValues. StoredValue is
			// cleared so the two cannot disagree.
			propertyValue.StoredValue = null;

			if (propertyDefinition.ValueType == PropertyTypeEnum.SafetyCategory ||
				propertyDefinition.ValueType == PropertyTypeEnum.SafetySubcategory)
			{
				propertyValue.DisplayValue = GetPropertyDisplayValue(propertyDefinition);

				// An empty title is still filled from a category the user picks, even after the
				// user has edited the title.
				if (!UserChangedTitle || (string.IsNullOrEmpty(Title) && propertyDefinition.ValueType == PropertyTypeEnum.SafetyCategory))
				{
					var isTitleChanged = UserChangedTitle;
					Title = propertyValue.DisplayValue;
					// Restored because the Title setter would set it to true. That would stop
					// later category choices from updating the title.
					UserChangedTitle = isTitleChanged;
				}
			}

			SaveRecoveryData();
		}

		public void SetPropertyValue(bool boolean, ViewPropertyDefinition propertyDefinition)
		{
			SetPropertyValue(boolean.ToString(), propertyDefinition);
		}

		public void SetPropertyValue(DateTime? dateValue, ViewPropertyDefinition propertyDefinition)
		{
			var propertyValue = GetPropertyValue(propertyDefinition, true);

			if (propertyDefinition.ValueType == PropertyTypeEnum.Date)
			{
				if (!propertyValue.DateValue.IsEqual(dateValue))
				{
					IsChanged = true;
				}
				propertyValue.DateValue = dateValue.ToSimpleDate();
			}
			else
			{
				if (!propertyValue.DateTimeValue.IsEqual(dateValue))
				{
					IsChanged = true;
				}
				propertyValue.DateTimeValue = dateValue.ToSimpleDateTime();
			}

			SaveRecoveryData();
		}

		/// <summary>
		/// Returns every definition whose direct parent is a conditional, at any depth. Conditional
		/// nodes themselves and top-level entries are not included.
		/// </summary>
		public static IEnumerable<ViewPropertyDefinition> GetChildrenOfConditionalsRecursively(
			List<ViewPropertyDefinition> properties, ViewPropertyDefinition parent)
		{
			var childProperties = new List<ViewPropertyDefinition>();
			foreach (var property in properties ?? new List<ViewPropertyDefinition>())
			{
				if (parent?.ValueType == PropertyTypeEnum.Conditional)
				{
					childProperties.Add(property);
				}
				childProperties.AddRange(GetChildrenOfConditionalsRecursively(property.Children, property));
			}

			return childProperties;
		}

		public List<ViewPropertyDefinition> GetConditionalPropertyDefinitions()
		{
			List<ViewPropertyDefinition> viewPropertyDefinitions = ProjectCache.Instance.TaskConfiguration
				.GetPropertyDefinitions(NewTask.TypeID);
			var propertyFlattened = GetChildrenOfConditionalsRecursively(viewPropertyDefinitions, null);
			return propertyFlattened.ToList();
		}

		public List<ViewPropertyDefinition> GetPropertyDefinitionsFlattened()
		{
			List<ViewPropertyDefinition> viewPropertyDefinitions = ProjectCache.Instance.TaskConfiguration
				.GetPropertyDefinitions(NewTask.TypeID);
			var propertyFlattened = TaskUtilities.GetChildrenRecursively(viewPropertyDefinitions);
			return propertyFlattened.ToList();
		}

		/// <summary>
		/// Gets the visible property definitions including children from conditionals.
		/// </summary>
		/// <returns>The visible property definitions.</returns>
		public List<ViewPropertyDefinition> GetVisiblePropertyDefinitions()
		{
			List<ViewPropertyDefinition> viewPropertyDefinitions = new List<ViewPropertyDefinition>();
			List<ViewPropertyDefinition> propertyDefinitions;
			// For an RFI update, properties are shown only when the user sits on the responsible
			// role. Otherwise the list is empty.
			if (IsRfi)
			{
				if (NewTask.Action == TaskActionEnum.UpdateRfi)
				{
					APP_Role role = ProjectCache.Instance.TaskConfiguration.GetRole(NewTask.ResponsibleRoleID);
					if (role == null || !role.UserOnRole)
					{
						return viewPropertyDefinitions;
					}
				}
				// A new RFI uses the chosen responsible's parent role, so the property set depends
				// on who is responsible. Until one is chosen, null is passed.
				var roleParentId = IsNew ? Responsible?.Role?.ParentID : NewTask.RecentUserRoleID;
				propertyDefinitions = ProjectCache.Instance.TaskConfiguration.GetPropertyDefinitions(NewTask.TypeID, roleParentId);
			}
			else
			{
				propertyDefinitions = ProjectCache.Instance.TaskConfiguration.GetPropertyDefinitions(NewTask.TypeID);
			}

			foreach (var propertyDefinition in propertyDefinitions)
			{
				viewPropertyDefinitions.Add(propertyDefinition);
				viewPropertyDefinitions.AddRange(GetVisibleConditionalItems(propertyDefinition));
			}
			return viewPropertyDefinitions;
		}

		/// <summary>
		/// Conditional nodes are never returned themselves. Their descendants are included only
		/// when the condition matches the parent's current selection.
		/// </summary>
		List<ViewPropertyDefinition> GetVisibleConditionalItems(ViewPropertyDefinition propertyDefinition)
		{
			var conditionalItems = new List<ViewPropertyDefinition>();

			foreach (var child in propertyDefinition?.Children ?? new List<ViewPropertyDefinition>())
			{
				if (child.ValueType == PropertyTypeEnum.Conditional)
				{
					if (!IsConditionalFulfilled(propertyDefinition, child))
					{
						continue;
					}
				}
				else
				{
					conditionalItems.Add(child);
				}

				conditionalItems.AddRange(GetVisibleConditionalItems(child));
			}

			return conditionalItems;
		}

		bool IsConditionalFulfilled(ViewPropertyDefinition propertyDefinition, ViewPropertyDefinition child)
		{
			var selectionValues = new List<string>();

			// Only enum, severity and multi-select parents can fulfil a conditional. Other types
			// pass an empty selection.
			switch (propertyDefinition.ValueType)
			{
				case PropertyTypeEnum.Enum:
					string value = GetPropertySingleSelectListValueItem(propertyDefinition)?.Key;
					if (!string.IsNullOrWhiteSpace(value))
					{
						selectionValues.Add(value);
					}
					break;
				case PropertyTypeEnum.Severity:
					string safetyValue = GetPropertySingleSelectSafetyListValueItem(propertyDefinition)?.Key;
					if (!string.IsNullOrWhiteSpace(safetyValue))
					{
						selectionValues.Add(safetyValue);
					}
					break;
				case PropertyTypeEnum.MultiSelectList:
					List<string> values = GetPropertyMultiSelectListValueItems(propertyDefinition)?.Select(x => x.Key).ToList();
					if (values != null && values.Any())
					{
						selectionValues.AddRange(values);
					}
					break;
			}
			return TaskUtilities.IsChildConditionalFulfilled(selectionValues, child);
		}

		public string GetPropertyTextValue(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			return value?.StoredValue;
		}

		public bool GetPropertyBooleanValue(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			return Boolean.TryParse(value?.StoredValue, out var result) && result;
		}

		public string GetPropertyListValue(ViewPropertyDefinition propertyDefinition)
		{
			string listValue;
			if (TaskUtilities.IsMultiSelectList(propertyDefinition))
			{
				var list = GetPropertyMultiSelectListValueItems(propertyDefinition);
				listValue = CalbedexUtil.Join(" ∙ ", list?.Select(x => x.Value));
			}
			else
			{
				switch (propertyDefinition.ValueType)
				{
					case PropertyTypeEnum.Severity:
					case PropertyTypeEnum.SafetyCategory:
					case PropertyTypeEnum.SafetySubcategory:
						listValue = GetPropertySingleSelectSafetyListValueItem(propertyDefinition)?.Value ?? "";
						break;
					default:
						listValue = GetPropertySingleSelectListValueItem(propertyDefinition)?.Value ?? "";
						break;
				}
			}
			return listValue;
		}

		public DateTime? GetPropertyDateValue(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			if (propertyDefinition.ValueType == PropertyTypeEnum.Date)
			{
				return value?.DateValue.ToDateTime();
			}
			else
			{
				return value?.DateTimeValue.ToDateTime();
			}
		}

		public EnumerationItem GetPropertySingleSelectListValueItem(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			// Reading a property with no value but with a default adds that default to
			// NewTask.Properties as a side effect, so it is sent like a user choice.
			if (value == null && !string.IsNullOrWhiteSpace(propertyDefinition.DefaultValue))
			{
				var defaultEnumerationItem = propertyDefinition.EnumListItems.FirstOrDefault(
					x => x.Key == propertyDefinition.DefaultValue);
				if (defaultEnumerationItem != null)
				{
					var propertyValue = new PropertyValue()
					{
						StoredValue = defaultEnumerationItem.Key,
						MasterID = propertyDefinition.MasterID
					};
					propertyValue.ListSelectionValues = new List<string> { defaultEnumerationItem.Key };
					NewTask.Properties.Add(propertyValue);
					return defaultEnumerationItem;
				}
			}
			else if (value?.ListSelectionValues?.Any() == true)
			{
				// Selections take priority over StoredValue. For several selections, the first
				// item in list order wins.
				return propertyDefinition.EnumListItems.FirstOrDefault(x => value.ListSelectionValues.Contains(x.Key));
			}
			else if (!string.IsNullOrWhiteSpace(value?.StoredValue))
			{
				return propertyDefinition.EnumListItems.FirstOrDefault(x => x.Key == value.StoredValue);
			}
			return null;
		}

		public EnumerationItemSafety GetPropertySingleSelectSafetyListValueItem(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			if (value?.ListSelectionValues?.Any() == true)
			{
				return propertyDefinition.EnumListItemsSafety.FirstOrDefault(x => value.ListSelectionValues.Contains(x.Key));
			}
			return null;
		}

		public List<EnumerationItem> GetPropertyMultiSelectListValueItems(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			if (value?.ListSelectionValues?.Any() != true)
			{
				return null;
			}
			return propertyDefinition.EnumListItems.Where(x => value.ListSelectionValues.Contains(x.Key)).ToList();
		}

		/// <summary>
		/// Gets or creates a property value
		/// </summary>
		/// <returns>The property.</returns>
		/// <param name="propertyDefinition">the view definition of the property to add.</param>
		/// <param name="createNewIfNeeded">add property to Properties-list if missing, false by default</param>
		public PropertyValue GetPropertyValue(ViewPropertyDefinition propertyDefinition, bool createNewIfNeeded = false)
		{
			// Returns null when no value exists and createNewIfNeeded is false. Callers must
			// handle null.
			var value = NewTask.Properties.FirstOrDefault(x => x.MasterID == propertyDefinition.MasterID);
			if (value == null && createNewIfNeeded)
			{
				value = new PropertyValue() { MasterID = propertyDefinition.MasterID };
				NewTask.Properties.Add(value);
			}

			return value;
		}

		public List<ListItem> GetListItems(ViewPropertyDefinition propertyDefinition)
		{
			var value = GetPropertyValue(propertyDefinition);
			var matchNames = new List<string>();
			if (value?.ListSelectionValues?.Any() == true)
			{
				matchNames.AddRange(value.ListSelectionValues);
			}
			else if (!TaskUtilities.IsMultiSelectList(propertyDefinition))
			{
				if (!string.IsNullOrWhiteSpace(value?.StoredValue))
				{
					matchNames.Add(value.StoredValue);
				}
			}

			var items = new List<ListItem>();

			switch (propertyDefinition.ValueType)
			{
				case PropertyTypeEnum.SafetySubcategory:
				{
					var safetyCategoryId = GetPropertyValue(SafetyCategoryPropertyDefinition)?.ListSelectionValues?.FirstOrDefault();
					// Without a selected safety category, the subcategory list is empty.
					if (string.IsNullOrEmpty(safetyCategoryId))
					{
						break;
					}

					// Subcategories are linked to their category by comparing the parent ID as a
					// string with the stored category key.
					var subcategoryItems = propertyDefinition.EnumListItemsSafety.FindAll(x => x.ParentID.ToString().Equals(safetyCategoryId));
					items.AddRange(subcategoryItems.Select(x => new ListItem()
					{
						MatchName = x.Key,
						Name = x.Value,
						SearchString = x.Value,
						Checked = matchNames.Contains(x.Key)
					}));
					break;
				}
				case PropertyTypeEnum.Severity:
				case PropertyTypeEnum.SafetyCategory:
				{
					var setSeverityColor = propertyDefinition.ValueType == PropertyTypeEnum.Severity;
					items.AddRange(propertyDefinition.EnumListItemsSafety.Select(x => new ListItem()
					{
						MatchName = x.Key,
						Name = x.Value,
						SearchString = x.Value,
						Checked = matchNames.Contains(x.Key),
						Image = setSeverityColor ? "RegistrationDot.png" : null,
						ImageTintColor = setSeverityColor
							? TaskUtilities.GetSafetySeverityColor(x.SeverityLevel)
							: Color.Default
					}));
					break;
				}
				default:
				{
					items.AddRange(propertyDefinition.EnumListItems.Select(x => new ListItem()
					{
						MatchName = x.Key,
						Name = x.Value,
						SearchString = x.Value,
						Checked = matchNames.Contains(x.Key)
					}));
					break;
				}
			}

			return items;
		}

		public string GetPropertyDisplayValue(ViewPropertyDefinition viewPropertyDefinition)
		{
			var propertyValue = GetPropertyValue(viewPropertyDefinition);
			var value = propertyValue?.StoredValue;
			var outputValue = value;

			switch (viewPropertyDefinition.ValueType)
			{
				case PropertyTypeEnum.Text:
					outputValue = value;
					break;
				case PropertyTypeEnum.Integer:
					var valueInt = NumberUtilities.ParseInteger(value);
					outputValue = valueInt.HasValue ? valueInt.ToString() : null;
					break;
				case PropertyTypeEnum.Float:
					var valueDouble = NumberUtilities.ParseDouble(value);
					outputValue = NumberUtilities.ToCalbedexDoubleString(valueDouble);
					break;
				case PropertyTypeEnum.Color:
					outputValue = ColorRGYUtilities.DataStringToIcon(value);
					break;
				case PropertyTypeEnum.Date:
					outputValue = DateUtilities.FormatDate(propertyValue?.DateValue.ToDateTime());
					break;
				case PropertyTypeEnum.DateTime:
					outputValue = DateUtilities.FormatDate(propertyValue?.DateTimeValue.ToDateTime(), true);
					break;
				case PropertyTypeEnum.MultiSelectList:
				case PropertyTypeEnum.MultiSelectPerson:
					var list = GetPropertyMultiSelectListValueItems(viewPropertyDefinition);
					outputValue = CalbedexUtil.Join(" ∙ ", list?.Select(x => x.Value));
					break;
				case PropertyTypeEnum.Enum:
				case PropertyTypeEnum.Person:
				case PropertyTypeEnum.ProjectCompany:
					outputValue = GetPropertySingleSelectListValueItem(viewPropertyDefinition)?.Value;
					break;
				case PropertyTypeEnum.Severity:
				case PropertyTypeEnum.SafetyCategory:
				case PropertyTypeEnum.SafetySubcategory:
					outputValue = GetPropertySingleSelectSafetyListValueItem(viewPropertyDefinition)?.Value;
					break;
			}

			return outputValue;
		}

		public static List<SegmentedControlOption> GetSegmentedControlOptions(ViewPropertyDefinition viewPropertyDefinition)
		{
			switch (viewPropertyDefinition.ValueType)
			{
				case PropertyTypeEnum.Enum:
				case PropertyTypeEnum.Person:
				case PropertyTypeEnum.ProjectCompany:
					return viewPropertyDefinition.EnumListItems.Select(x => new SegmentedControlOption(x.Value)
					{
						Text = x.Value,
						Data = x.Key
					}).ToList();
				case PropertyTypeEnum.Color:
					return ColorRGYUtilities.GetColorSegmentedControlOptions(TemplateValueType.ColorRGYPickerValue);
				default:
					return new List<SegmentedControlOption>();
			}
		}

		#endregion Properties related methods

		internal void SetInspectionPlan(int inspectionPlanItemID, bool lockInspectionPlan = false)
		{
			// Clearing the plan, or setting it while the plan is hidden and not locked, stores the
			// ID but leaves the header texts and the lock flag as they were.
			if ((!lockInspectionPlan && !ShowInspectionPlan) || inspectionPlanItemID == 0)
			{
				NewTask.InspectionPlanItemID = inspectionPlanItemID;
				InspectionPlanName = null;
				InspectionPlanDescription = null;
				ShowInspectionPlanDetailsButton = false;
				return;
			}

			IsInspectionPointLocked = lockInspectionPlan;
			// Setting a locked plan never marks the form as changed.
			IsChanged = NewTask.InspectionPlanItemID != inspectionPlanItemID && !lockInspectionPlan;
			NewTask.InspectionPlanItemID = inspectionPlanItemID;
			var (controlPlan,controlPlanType, group, ipNumberAndName) = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(NewTask.InspectionPlanItemID);
			if(!lockInspectionPlan)
			{
				ShowInspectionPlanDetailsButton = ipNumberAndName != null;
			}
			else
			{
				ShowInspectionPlanDetailsButton = false;
			}

			if (controlPlan != null && controlPlanType != null && group != null)
			{
				InspectionPlanHeaderText = controlPlan.Name + "\n" + CalbedexUtil.Join(" · ", controlPlanType.Name, group.Name);
			}

			if (ipNumberAndName != null)
			{
				InspectionPlanDetailsText = ipNumberAndName.Subject;
			}

			if (controlPlan != null && ipNumberAndName != null)
			{
				InspectionPlanName = controlPlan.Name + " ► " + ipNumberAndName.Subject;
			}

			// A plan item that cannot be resolved turns off saving through the error status. The
			// lock and the ID set above remain.
			if (controlPlan == null)
			{
				UpdateErrorStatus();
				return;
			}

			if (IsInspectionPointLocked)
			{
				SetSendLabel();
			}

			InspectionPlanWorkPackageID = controlPlan.WorkPackageID;
			InspectionPlanWorkflowID = controlPlan.DisciplineID;
			// Visibility is computed again because the lock and the workflow ID change which
			// fields are shown.
			SetVisibility();
		}

		void SetPhotos(APP_PostTask task,
					   ObservableCollection<DocumentFile> existingPhotos = null,
					   APP_DraftData draftData = null,
					   List<TaskOutboxPhoto> outboxPhotos = null)
		{
			// Photos already known to the outbox are matched by file revision ID, so their outbox
			// state is reused.
			var outboxPhotoDict = outboxPhotos?.Where(x => x.AreaFileRevisionID.HasValue).ToDictionary(x => x.AreaFileRevisionID, x => x);
			List<DocumentFile> allPhotos = new List<DocumentFile>();
			if (task.Photos != null)
			{
				var photos = task.Photos.Select(p =>
				{
					if (p.AreaFileRevisionID.HasValue && outboxPhotoDict != null &&
					    outboxPhotoDict.TryGetValue(p.AreaFileRevisionID, out var outboxPhoto))
					{
						return p.ToPhotoFile(draftData, outboxPhoto);
					}
					return p.ToPhotoFile(draftData, null);
				}).ToList();
				// Photos that fail conversion are dropped and reported, so one bad photo does not
				// block the form.
				photos.RemoveAll(x => x == null);

				if (photos.Count != task.Photos.Count)
				{
					var originalCount = task.Photos.Count;
					var filteredCount = photos.Count;
					CrashReporting.ReportError(
						new NullReferenceException($"Some of the task photos were null. " +
							$"originalCount:{originalCount} - filteredCount:{filteredCount}"));
				}
				allPhotos.AddRange(photos);
			}

			if (existingPhotos != null)
			{
				allPhotos.AddRange(existingPhotos);
			}

			// Goes through the Photos setter, which may mark the form as changed and saves
			// recovery data.
			Photos = new ObservableCollection<DocumentFile>(allPhotos);
		}

		public void OnDocumentAttachmentDeleted(DocumentFile document)
		{
			IsChanged = true;
		}

		async Task GetData()
		{
			// Offline there is nothing to load. HasSufficientTaskData stays false and saving
			// remains disabled.
			if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				UpdateStatus(false);
				return;
			}

			IsBusy = true;

			TaskCache taskCache = ProjectCache.Instance.GetTaskCache(ProjectID);

			try
			{
				// A null result or an exception leaves the form in the error state instead of
				// showing partial data.
				var (_, result, _) = await taskCache.LoadReportAsync(NewTask.TaskID);

				if (result == null)
				{
					UpdateErrorStatus();
					return;
				}

				HasSufficientTaskData = true;
				// The server copy replaces NewTask but keeps the action chosen for this screen.
				// New GUIDs are set on the loaded task.
				var showViewModels = NewTask.Action;
				NewTask = result;
				NewTask.Action = showViewModels;
				NewTask.SetGuids();

				Init();
				Placement = result.Placement;
				// Init and the Placement setter mark the location as changed. The loaded location
				// is not a user edit, so the flag is reset.
				NewTask.LocationChanged = false;
			}
			catch (Exception)
			{
				UpdateErrorStatus();
			}
		}

		private void UpdateErrorStatus()
		{
			HasSufficientTaskData = false;
			UpdateStatus(false);
		}

		async Task GetData(APP_Draft draft)
		{
			APP_PostTask task = null;
			APP_DraftData draftData = null;

			try
			{
				// An outdated draft is deleted first. Its data then fails to load, and the form
				// stays empty with no data.
				await ProjectCache.Instance.DraftList.DeleteDraftIfOutdated(draft.DraftID);

				// No drafts are stored in the outbox for now
				draftData = await ProjectCache.Instance.Draft.GetDraftData(draft.DraftID, false);
				task = draftData?.Task2;
			}
			catch (Exception)
			{
				HasSufficientTaskData = false;
			}

			if (task != null)
			{
				var isValid = await CachesReady(task);

				if (!isValid)
				{
					UpdateStatus(false);
					return;
				}

				HasSufficientTaskData = true;
				NewTask = task;
				SetPhotos(task, draftData: draftData);
				Init();
				Placement = task.Placement;
				NewTask.LocationChanged = false;
				// The flag is written directly because the IsChanged setter cannot clear it.
				_IsChanged = false;
			}
		}

		Field.Utilities.ControlPlanTaskContainer _ControlPlanTaskContainer;
		public Field.Utilities.ControlPlanTaskContainer ControlPlanTaskContainer
		{
			get => _ControlPlanTaskContainer;
			set
			{
				// Null is ignored, so an existing container cannot be cleared through this setter.
				if (value == null)
				{
					return;
				}

				_ControlPlanTaskContainer = value;

				// Can only set the change flag, never clear it.
				IsChanged = ControlPlanTaskContainer.IsTaskChanged;
				OnPropertyChanged(nameof(ShowControlPlanThumbButtons));
			}
		}

		public void UpdateControlPlanTaskContainer()
		{
			// Photos are cleared on the task because the container's shared data carries them. The
			// task then does not send them again.
			NewTask.Photos = new List<PostTaskPhoto>();

			if (ControlPlanTaskContainer.ControlPlanRegistration == null)
			{
				ControlPlanTaskContainer.ControlPlanRegistration =
					ControlPlanUtilities.GetNewControlPlanRegistration(NewTask.InspectionPlanItemID);
			}

			ControlPlanTaskContainer.Task = NewTask;

			ControlPlanTaskContainer.IsControlPlanRegistrationChanged =
				ControlPlanTaskContainer.IsControlPlanRegistrationChanged || HasControlPlanTaskSharedData;

			// Shared photos or location count as a task change even when no field was edited.
			ControlPlanTaskContainer.IsTaskChanged = IsChanged || HasControlPlanTaskSharedData;

			TaskDataRecovery.Clear();
		}

		private bool HasControlPlanTaskSharedData
		{
			get
			{
				// We do not share attached location for 3d capable plans since we want the user
				// to re-select attached location per plan.
				return Photos.Any() || (Location != null && ControlPlanTaskContainer.PlannedItem?.Is2DOr3D() != true);
			}
		}

		public void SaveRecoveryData(bool savePhotos = false)
		{
			// Nothing is stored until the user has changed something, so opening and closing the
			// form leaves no recovery data.
			if (IsChanged)
			{
				TaskDataRecovery.Save(NewTask, Photos, Location, savePhotos, ShowControlPlanThumbButtons,
					ControlPlanTaskContainer?.PlannedItem, InspectionPoint, CreatedFromListItem);

			}
		}

		public string UpdatePropertyValue(ViewPropertyDefinition propertyDefinition, string propertyValue)
		{
			string currentValue = GetPropertyTextValue(propertyDefinition);

			// Null means read only. The current value is returned and nothing is written.
			if (propertyValue == null)
			{
				propertyValue = currentValue;
			}
			else
			{
				SetPropertyValue(propertyValue, propertyDefinition);
			}
			return propertyValue;
		}

		public bool IsPropertyRequired(ViewPropertyDefinition property, bool showRequiredOnCloseProperties)
		{
			// RFI request and update actions never require properties. Otherwise a property is
			// required either because it is shown and required, or because closing applies and it
			// is required on close.
			return NewTask.Action != TaskActionEnum.RequestInfoRfi && NewTask.Action != TaskActionEnum.UpdateRfi &&
				((ShowProperties && property.IsRequired) || (property.IsRequiredOnClose && showRequiredOnCloseProperties));
		}
	}
}
