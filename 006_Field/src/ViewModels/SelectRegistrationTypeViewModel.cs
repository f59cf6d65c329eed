/*
 * Builds the selectable tree for choosing what kind of registration to create: task templates,
 * checklist folders, inspection or test plans, photo capture types, or a SiteWalk. The constructor
 * works out from the current project and the cache state which registration modes are allowed and
 * restores the last used one. Setting RegistrationMode stores the choice in project settings,
 * rebuilds the tree through GetFolderItems, which dispatches to one Get*Root builder, and raises
 * ItemsChanged. Handlers on four ProjectCache status events rebuild the tree on the main thread,
 * but only when the current mode reads that cache, and DisposeViewModel removes those same
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Controls.Tree;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels
{
	/// <summary>
	/// View Model for registration type selection.
	/// </summary>
	public class SelectRegistrationTypeViewModel : ViewModelBase
	{
		#region Fields

		private RegistrationMode _RegistrationMode;

		private ExtendedTreeNode _RegistrationTypesTreeRoot;

		/// <summary>
		/// Its meaning depends on PreviouslySelectedType: for ControlPlanRegistration it is a
		/// control plan item ID, and for Task it is compared with a template's TypeID.
		/// </summary>
		public readonly int? PreviouslySelectedID;

		public readonly RegistrationType PreviouslySelectedType;

		public readonly int? PreviouslySelectedInspectionPlanItemID;

		public readonly ChecklistTypeIdentifier PreviouslySelectedChecklistTypeIdentifier;

		public readonly int? PredefinedSafetyCategoryID;

		public readonly bool PreviouslyIsCreatedFromSiteWalk;

		/// <summary>
		/// When not null, this list replaces the cache's allowed templates in GetTaskRoot; an empty
		/// list then leads to the busy or no-data state.
		/// </summary>
		public List<APP_TaskTemplate> FilteredTasks;

		/// <summary>
		/// Computed once in the constructor and not recomputed when the caches finish loading
		/// later.
		/// </summary>
		public readonly List<RegistrationModeItem> AllowedRegistrationModes;

		private List<string> _ZonesForStatistics;

		private APP_ControlPlan _ControlPlan;

		#endregion Fields

		#region Events

		public event EventHandler ItemsChanged;

		#endregion Events

		#region Properties

		/// <summary>
		/// Gets or sets the current registration mode.
		/// </summary>
		public RegistrationMode RegistrationMode
		{
			get
			{
				return _RegistrationMode;
			}

			set
			{
				_RegistrationMode = value;
				// Persisting the mode here is what lets the constructor read it back as the last
				// used mode; a fallback choice made in the constructor is therefore persisted too.
				ProjectCache.Instance.Settings.RegistrationMode = value;

				// Rebuilding inside the setter means every mode switch refreshes the tree before
				// listeners are told through ItemsChanged.
				RegistrationTypesTreeRoot = GetFolderItems();
				ItemsChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the registration types tree root node.
		/// </summary>
		public ExtendedTreeNode RegistrationTypesTreeRoot
		{
			get
			{
				return _RegistrationTypesTreeRoot;
			}

			set
			{
				_RegistrationTypesTreeRoot = value;
				OnPropertyChanged("RegistrationTypesTreeRoot");
			}
		}

		/// <summary>
		/// Gets or sets IsLinkedToNewTask.
		/// </summary>
		public bool IsLinkedToNewTask { get; set; }

		/// <summary>
		/// Gets the current project.
		/// </summary>
		public ProjectItem CurrentProject
		{
			get
			{
				return UserCache.Instance.ProjectItemCache.CurrentProject;
			}
		}

		/// <summary>
		/// Gets or sets ZonesForStatistics.
		/// </summary>
		public List<string> ZonesForStatistics
		{
			get
			{
				return _ZonesForStatistics;
			}

			set
			{
				_ZonesForStatistics = value;
				OnPropertyChanged("ZonesForStatistics");
			}
		}

		/// <summary>
		/// Gets ControlPlan.
		/// </summary>
		public APP_ControlPlan ControlPlan
		{
			get
			{
				return _ControlPlan;
			}

			set
			{
				_ControlPlan = value;
				OnPropertyChanged("ControlPlan");
				// ShowControlPlan, ControlPlanName and SelectedControlPlanItems all derive from
				// ControlPlan, so bindings to them are refreshed here as well.
				OnPropertyChanged("ShowControlPlan");
				OnPropertyChanged("ControlPlanName");
				OnPropertyChanged("SelectedControlPlanItems");
			}
		}

		/// <summary>
		/// Gets a value indicating whether ShowControlPlan.
		/// </summary>
		public bool ShowControlPlan
		{
			get
			{
				return ControlPlan != null;
			}
		}

		/// <summary>
		/// Gets ControlPlanName.
		/// </summary>
		public string ControlPlanName
		{
			get
			{
				return ControlPlan?.Name;
			}
		}

		/// <summary>
		/// Gets SelectedControlPlanItems.
		/// </summary>
		public List<APP_ControlPlanItem> SelectedControlPlanItems
		{
			get
			{
				// Null unless there was a previous selection and a control plan is set; the item
				// is the fourth element of the tuple returned by the control plan cache.
				if (!PreviouslySelectedID.HasValue || ControlPlan == null)
				{
					return null;
				}

				switch (PreviouslySelectedType)
				{
					case RegistrationType.ControlPlanRegistration:
					{
						var item = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(PreviouslySelectedID.Value).Item4;
						if (item == null)
						{
							return null;
						}

						return new List<APP_ControlPlanItem> { item };
					}

					case RegistrationType.Checklist:
					{
						// For a checklist, the control plan item ID comes from the checklist
						// identifier, and 0 is passed when it has none.
						var item = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(PreviouslySelectedChecklistTypeIdentifier.ControlPlanItemID ?? 0).Item4;
						if (item == null)
						{
							return null;
						}

						return new List<APP_ControlPlanItem> { item };
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the selection.
		/// </summary>
		public BimSelection Selection { get; }

		/// <summary>
		/// Gets a value indicating whether we are creating registrations directly with a location.
		/// </summary>
		public bool CreatingRegistrationWithLocation
		{
			get
			{
				return Selection != null;
			}
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectRegistrationTypeViewModel" /> class.
		/// </summary>
		/// <param name="previouslySelectedID">Id of previously selected</param>
		/// <param name="previouslySelectedChecklistTypeIdentifier">The ChecklistTypeIdentifier for the previously selected checklist</param>
		/// <param name="previouslySelectedType">Previously selected type</param>
		/// <param name="selection">The selection.</param>
		/// <param name="showOnlyTasks">Show only tasks.</param>
		/// <param name="isLinkedToNewTask">Whether this registration is created with Link new task button</param>
		/// <param name="isCreatedFromSiteWalk">Whether this registration is created from site walk</param>
		public SelectRegistrationTypeViewModel(int? previouslySelectedID, ChecklistTypeIdentifier previouslySelectedChecklistTypeIdentifier, RegistrationType previouslySelectedType, BimSelection selection, bool showOnlyTasks, List<APP_TaskTemplate> filteredTasks, int? predefinedSafetyCategoryID, int? previouslySelectedInspectionPlanItemID, bool isLinkedToNewTask = false, bool isCreatedFromSiteWalk = false)
		{
			PageTitle = L.T("Select type");

			PreviouslySelectedID = previouslySelectedID;
			PreviouslySelectedInspectionPlanItemID = previouslySelectedInspectionPlanItemID;
			PreviouslySelectedType = previouslySelectedType;
			Selection = selection;
			PreviouslySelectedChecklistTypeIdentifier = previouslySelectedChecklistTypeIdentifier;
			PredefinedSafetyCategoryID = predefinedSafetyCategoryID;
			PreviouslyIsCreatedFromSiteWalk = isCreatedFromSiteWalk;
			FilteredTasks = filteredTasks;

			IsLinkedToNewTask = isLinkedToNewTask;

			var project = CurrentProject;
			// Computed even when showOnlyTasks is true; all the other flags stay false in that
			// case.
			bool projectContainsTasks = ProjectContainsTasks(project);
			bool projectContainsChecklists = false;
			bool projectContainsTestPlans = false;
			bool projectContainsInspectionPlans = false;
			bool projectContainsCapture360 = false;
			bool projectContainCapturePhotoAlbum = false;
			bool projectContainsSitewalk = false;
			if (!showOnlyTasks)
			{
				projectContainsChecklists = project?.CanCreateChecklists ?? false;
				// Comparing with true makes a null project count as having no test plans; the
				// inspection plan line below works the same way.
				projectContainsTestPlans = project?.TestPlansEnabled == true && ProjectContainsControlPlans(ControlPlanTypeEnum.TestPlan);
				projectContainsInspectionPlans = project?.InspectionPlansEnabled == true && ProjectContainsControlPlans(ControlPlanTypeEnum.InspectionPlan);
				projectContainsCapture360 = project?.Capture360AccessLevel == APP_CaptureAccessLevelEnum.WriteAccess;
				projectContainCapturePhotoAlbum = project?.CapturePhotoAlbumAccessLevel == APP_CaptureAccessLevelEnum.WriteAccess;
				// With a null project each comparison with false yields false, so SiteWalk is not
				// offered.
				projectContainsSitewalk = project?.IsFieldPunchlist == false && project?.IsSoldUnitProject == false && project?.SiteWalkAccessLevel == APP_CaptureAccessLevelEnum.WriteAccess;
			}

			AllowedRegistrationModes = RegistrationUtilities.GetAllowedRegistrationModes(
				projectContainsTasks,
				projectContainsChecklists,
				projectContainsCapture360,
				projectContainCapturePhotoAlbum,
				projectContainsTestPlans,
				projectContainsInspectionPlans,
				projectContainsSitewalk);

			// Use the registration mode that was last used in this project.
			// If it is not available i.e., permissions have changed, pick the first available registration mode.
			var lastUsedRegistrationMode = ProjectCache.Instance.Settings.RegistrationMode;
			// Example: if Form was last used but the project no longer allows checklists, Form is
			// missing from the list and the first allowed mode is used instead.
			if (AllowedRegistrationModes.Any(x => x.Mode == lastUsedRegistrationMode))
			{
				RegistrationMode = lastUsedRegistrationMode;
			}
			else
			{
				// Task is the mode used when no registration mode is allowed at all.
				RegistrationMode = (RegistrationMode)(AllowedRegistrationModes.FirstOrDefault()?.Mode ?? RegistrationMode.Task);
			}

			// In this class ControlPlan is assigned only here, so it reflects the starting mode
			// and is not updated when the user switches modes later.
			if (RegistrationMode == RegistrationMode.InspectionPlan || RegistrationMode == RegistrationMode.TestPlan)
			{
				// For test and inspection plans, we need to select the corresponding control plan for the already selected item, if any.
				if (previouslySelectedID.HasValue)
				{
					if (previouslySelectedType == RegistrationType.ControlPlanRegistration)
					{
						ControlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(previouslySelectedID.Value);
					}
					else if (previouslySelectedType == RegistrationType.Checklist)
					{
						ControlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(previouslySelectedChecklistTypeIdentifier.ControlPlanItemID ?? 0);
					}
				}
			}

			// Attach listeners so we can update the view when the caches complete loading.
			ProjectCache.Instance.TaskConfiguration.StatusChanged += TaskConfiguration_CacheStatusChanged;
			// The form tree reads both checklist templates and checklist folders, so both caches
			// share one handler.
			ProjectCache.Instance.ChecklistConfiguration.StatusChanged += ChecklistConfiguration_CacheStatusChanged;
			ProjectCache.Instance.ChecklistFolder.StatusChanged += ChecklistConfiguration_CacheStatusChanged;
			ProjectCache.Instance.ControlPlanConfiguration.StatusChanged += ControlPlanConfiguration_CacheStatusChanged;
		}

		#region Tree Root creation

		/// <summary>
		/// Resets ShowNoData, then returns the tree for the current mode; a mode with no case here
		/// yields null.
		/// </summary>
		private ExtendedTreeNode GetFolderItems()
		{
			ShowNoData = false;
			switch (RegistrationMode)
			{
				case RegistrationMode.Task:
					return GetTaskRoot();
				case RegistrationMode.Form:
					return GetChecklistRoot();
				case RegistrationMode.InspectionPlan:
					return GetControlPlanPlanRoot(ControlPlanTypeEnum.InspectionPlan);
				case RegistrationMode.TestPlan:
					return GetControlPlanPlanRoot(ControlPlanTypeEnum.TestPlan);
				case RegistrationMode.CapturePhotos:
					return GetCapturePhotoRoot();
				case RegistrationMode.CaptureSiteWalk:
					return GetCaptureVideoWalkRoot();
			}

			return null;
		}

		// If we don't know whether the project contains tasks, show the folders as clickable
		private bool ProjectContainsTasks(ProjectItem project)
		{
			var cache = ProjectCache.Instance.TaskConfiguration;
			// The project's CanCreateTasks flag is trusted only after the task cache has loaded
			// and is no longer updating.
			if (cache.DataLoaded && !cache.Updating)
			{
				return project?.CanCreateTasks ?? false;
			}

			return true;
		}

		private ExtendedTreeNode GetTaskRoot()
		{
			var cache = ProjectCache.Instance.TaskConfiguration;

			var root = new ExtendedTreeNode()
			{
				IsExpanded = true,
			};

			// When FilteredTasks is set it is used as is; otherwise the cache's allowed templates
			// are used, with null treated as an empty list.
			var taskTemplates = FilteredTasks != null ? (FilteredTasks ?? new List<APP_TaskTemplate>()) : (cache.GetTaskTemplatesAllowed() ?? new List<APP_TaskTemplate>());

			// An empty list during an update shows the busy state; the status handler rebuilds the
			// tree once the cache changes.
			if (!taskTemplates.Any() && cache.Updating)
			{
				IsBusy = true;
				return new ExtendedTreeNode();
			}

			IsBusy = false;

			if (!taskTemplates.Any())
			{
				// The cache's UpdateFailed flag decides whether the message reports an error or
				// only an empty list.
				SetErrorMessage(cache.UpdateFailed);
				return new ExtendedTreeNode();
			}

			// Recent entries are skipped when the registration is created through the
			// link-new-task button.
			if (!IsLinkedToNewTask)
			{
				var latestEntries = GetLatest(taskTemplates).ToList();
				if (latestEntries.Any())
				{
					var latestNode = new ExtendedTreeNode
					{
						Title = L.T("Recent entries"),
						IconFileName = "History.png",
					};

					latestEntries.ForEach(l =>
					{
						// These nodes carry a LatestTasksEntry as DataObject, not an
						// APP_TaskTemplate, so the selection handler receives either type.
						latestNode.AddChild(new ExtendedTreeNode
						{
							Title = string.IsNullOrWhiteSpace(l.Title) ? L.T("Unnamed") : l.Title,
							IsSelectable = true,
							DataObject = l,
							IconFileName = "FileStoreTextDocument.png",
						});
					});

					root.AddChild(latestNode);
				}
			}

			// Display safety observation templates on top, and then alphabetically by the template name
			var safetyTemplates = taskTemplates.Where(t => t.IsSafetyObservation && t.IsActive)
				.OrderBy(t => t.Prefix.Pad10(), StringComparer.InvariantCultureIgnoreCase)
				.ThenBy(t => t.Name.Pad10(), StringComparer.InvariantCultureIgnoreCase)
				.ToList();
			// Safety observation templates above were kept only when active; regular templates are
			// kept whatever their IsActive value.
			var regularTemplates = taskTemplates.Where(t => !t.IsSafetyObservation)
				.OrderBy(t => t.Prefix.Pad10(), StringComparer.InvariantCultureIgnoreCase)
				.ThenBy(t => t.Name.Pad10(), StringComparer.InvariantCultureIgnoreCase)
				.ToList();
			taskTemplates = safetyTemplates.Concat(regularTemplates).ToList();

			// Example title: a template with Prefix "SO" and Name "Fall hazard" becomes "(SO) Fall
			// hazard"; a blank name uses the unnamed-template text without the prefix.
			taskTemplates.ForEach(t =>
			{
				root.AddChild(new ExtendedTreeNode()
				{
					Title = string.IsNullOrWhiteSpace(t.Name) ? L.T("Unnamed template") : "(" + t.Prefix + ") " + t.Name,
					IsSelectable = true,
					DataObject = t,
					IsSelected = PreviouslySelectedType == RegistrationType.Task && PreviouslySelectedID == t.TypeID,
					IconFileName = TaskUtilities.GetTaskTemplateIconFileName(t),
				});
			});

			return root;
		}

		/// <summary>
		/// Keeps the order of the cache's recent entries and drops any whose TypeID matches no
		/// allowed template.
		/// </summary>
		public IEnumerable<LatestTasksEntry> GetLatest(List<APP_TaskTemplate> allowedTaskTemplates) => ProjectCache.Instance.LatestTasks.GetEntries().Where(x => allowedTaskTemplates.Any(y => y.TypeID == x.TypeID));

		private ExtendedTreeNode GetChecklistRoot()
		{
			bool projectContainsChecklists = CurrentProject?.CanCreateChecklists ?? false;

			var cache = ProjectCache.Instance.ChecklistConfiguration;
			// IsBusy stays true while the cache loads; the tree is still built from whatever
			// folders are already cached.
			IsBusy = cache.LoadingLocalData || cache.Updating;
			// Without checklist permission and while the cache is busy, an empty node is returned
			// and no no-data message is set.
			if (!projectContainsChecklists && IsBusy)
			{
				return new ExtendedTreeNode();
			}

			var nodes = GetChecklistNodes(ProjectCache.Instance.ChecklistFolder.ChecklistFolders);
			if (!nodes.Any())
			{
				SetErrorMessage(failed: false);
				return new ExtendedTreeNode();
			}

			var root = new ExtendedTreeNode()
			{
				IsExpanded = true,
			};

			root.AddChildren(nodes);
			return root;
		}

		/// <summary>
		/// Recurses with GetChecklistNode and sorts folders before checklists, then by title; the
		/// cast holds because GetChecklistNode builds every node as an ExtendedTreeNode holding an
		/// APP_ChecklistFolder.
		/// </summary>
		private List<TreeNode> GetChecklistNodes(List<APP_ChecklistFolder> folders)
		{
			var nodes = new List<TreeNode>();
			foreach (var folder in folders ?? new List<APP_ChecklistFolder>())
			{
				var node = GetChecklistNode(folder);
				if (node != null)
				{
					nodes.Add(node);
				}
			}

			return nodes
				.OrderBy(t => ((APP_ChecklistFolder)((ExtendedTreeNode)t).DataObject).Type == APP_ChecklistFolderTypeEnum.Folder ? 0 : 1)
				.ThenBy(t => t.Title.Pad10(), StringComparer.InvariantCultureIgnoreCase)
				.ToList();
		}

		/// <summary>
		/// Builds the children first so that empty folders can be pruned. Example: folder A holds
		/// only folder B, whose one checklist has an inactive template; B returns null, so A has no
		/// children and returns null too.
		/// </summary>
		private TreeNode GetChecklistNode(APP_ChecklistFolder folder)
		{
			var childNodes = GetChecklistNodes(folder.Children);

			var isLocationEnabled = true;

			var title = folder.Name;
			ChecklistTemplate template = null;

			if (folder.Type == APP_ChecklistFolderTypeEnum.Folder && !childNodes.Any())
			{
				return null;
			}

			// A checklist entry without a ChecklistTypeID keeps the folder name as title and a
			// null template, and stays in the tree.
			if (folder.Type == APP_ChecklistFolderTypeEnum.Checklist)
			{
				if (folder.ChecklistTypeID.HasValue)
				{
					template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(folder.ChecklistTypeID ?? -1);
					// The entry is hidden when its template is missing or inactive, or when new
					// checklists of that type cannot be created in this folder.
					if (template == null || !template.IsActive || !FieldChecklistUtilities.CanCreateNewChecklists(template, folder.GetIdentifier()))
					{
						return null;
					}

					// When a location is already selected, a template with location turned off is
					// shown but disabled rather than hidden.
					if (CreatingRegistrationWithLocation && !template.IsLocationActive)
					{
						isLocationEnabled = false;
					}

					title = "(" + template.Prefix + ") " + template.Name;
				}
			}

			// When you come back to this page, pre-select the previously selected checklist if it is in the list
			bool isPreviouslySelected = PreviouslySelectedType == RegistrationType.Checklist
				&& folder.Type == APP_ChecklistFolderTypeEnum.Checklist
				&& folder.GetIdentifier().IsEqual(PreviouslySelectedChecklistTypeIdentifier);

			var node = new ExtendedTreeNode()
			{
				Title = title,
				IsSelectable = folder.Type == APP_ChecklistFolderTypeEnum.Checklist,
				DataObject = folder,
				IconFileName = FieldChecklistUtilities.GetIcon(folder, template),
				IsSelected = isPreviouslySelected,
				IsEnabled = template?.IsLinked() != true && isLocationEnabled,
				DisabledMessageFunc = treeNode =>
				{
					if (FieldChecklistUtilities.IsAttachedToLinkedChecklist(template, false, out string linkedTitle, out string linkedMessage))
					{
						return (linkedTitle, linkedMessage);
					}

					if (!isLocationEnabled)
					{
						return (L.T("Location has been disabled for this checklist type"), L.T("This checklist type cannot be created with a location but should instead be created through Forms on Home page."));
					}

					return default;
				},
			};

			node.AddChildren(childNodes);
			// Because children are built first, a preselected checklist expands each of its
			// ancestor folders in turn.
			node.IsExpanded = node.Children?.Any(x => ((ExtendedTreeNode)x).IsSelected || x.IsExpanded) ?? false;

			return node;
		}

		private bool ProjectContainsControlPlans(ControlPlanTypeEnum type)
		{
			var cache = ProjectCache.Instance.ControlPlanConfiguration;

			// Only plans that allow creating registrations and have items count; the result is
			// used only once the cache has loaded.
			bool? hasPlans = cache.GetActiveControlPlans(type)?.Any(p => p.CanCreateRegistrations && p.HasItems());
			if (cache.DataLoaded && !cache.Updating)
			{
				return hasPlans == true;
			}

			// We don't know whether the project contains control plans; show them as clickable
			return true;
		}

		private ExtendedTreeNode GetControlPlanPlanRoot(ControlPlanTypeEnum type)
		{
			// These single-item lists tell the control plan tree builder which entry to preselect,
			// depending on the previously selected type.
			var previouslySelectedControlPlanItems = (PreviouslySelectedID.HasValue && PreviouslySelectedType == RegistrationType.ControlPlanRegistration) ? new List<int> { PreviouslySelectedID.Value } : new List<int>();
			var previouslySelectedChecklistControlPlanItems = (PreviouslySelectedID.HasValue && PreviouslySelectedType == RegistrationType.Checklist) ? new List<int> { PreviouslySelectedID.Value } : new List<int>();

			var cache = ProjectCache.Instance.ControlPlanConfiguration;
			// Busy only while loading with no cached plans of this type, so plans already cached
			// stay visible during a refresh.
			IsBusy = (cache.LoadingLocalData || cache.Updating) && cache.ControlPlans?.Any(x => x.PlanType == type) != true;

			var filteredNodes = ControlPlanUtilities.GetControlPlanPlanTreeNodes(type, previouslySelectedControlPlanItems, previouslySelectedChecklistControlPlanItems)?.Select(n => (TreeNode)n).ToList();

			if (filteredNodes?.Any() != true)
			{
				SetErrorMessage(failed: false);
				return new ExtendedTreeNode();
			}

			var root = new ExtendedTreeNode()
			{
				IsExpanded = true,
			};

			root.AddChildren(filteredNodes);
			return root;
		}

		/// <summary>
		/// Each capture node is added only with write access; its CaptureTypeEnum DataObject tells
		/// the caller what to capture, and an empty root sets no no-data message.
		/// </summary>
		private ExtendedTreeNode GetCapturePhotoRoot()
		{
			var root = new ExtendedTreeNode()
			{
				IsExpanded = true,
			};

			if (CurrentProject?.Capture360AccessLevel == APP_CaptureAccessLevelEnum.WriteAccess)
			{
				// New 360 photo
				var take360PhotoNode = new ExtendedTreeNode()
				{
					Title = L.T("New 360 photo"),
					IconFileName = "Photo360.png",
					TintColor = CalbedexColors.Gray,
					IsSelectable = true,
					DataObject = CaptureTypeEnum.Image360,
				};

				root.AddChild(take360PhotoNode);
			}

			if (CurrentProject?.CapturePhotoAlbumAccessLevel == APP_CaptureAccessLevelEnum.WriteAccess)
			{
				// New photo album
				var takePhotoNode = new ExtendedTreeNode()
				{
					Title = L.T("New photo album"),
					IconFileName = CalbedexUtil.OnPlatform("PhotoSelected.png", "Photo.png"),
					TintColor = CalbedexColors.Gray,
					IsSelectable = true,
					DataObject = CaptureTypeEnum.Photo,
				};

				root.AddChild(takePhotoNode);
			}

			return root;
		}

		private ExtendedTreeNode GetCaptureVideoWalkRoot()
		{
			var root = new ExtendedTreeNode()
			{
				IsExpanded = true,
			};

			// The node is always added but disabled when the selected location is not valid for a
			// SiteWalk; messageTitle is captured and passed to L.T only when the message is shown.
			bool validLocationForSiteWalk = SiteWalkLocationUtilities.ValidLocationForSiteWalk(Selection, out string messageTitle);

			var takeVideoWalkNode = new ExtendedTreeNode()
			{
				Title = L.T("New SiteWalk"),
				IconFileName = "Camera.png",
				TintColor = CalbedexColors.Gray,
				IsSelectable = true,
				DataObject = CaptureTypeEnum.SiteWalk,
				IsEnabled = validLocationForSiteWalk,
				DisabledMessageFunc = treeNode => (L.T(messageTitle), null),
			};

			root.AddChild(takeVideoWalkNode);

			return root;
		}

		#endregion Tree Root creation

		#region Callbacks

		// Set a specific error message depending on the current mode
		private void SetErrorMessage(bool failed)
		{
			NoData = true;

			// No connection takes priority over the failed flag, and the mode-specific empty text
			// is used only when neither applies.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				NoDataText = L.T("No connection");
			}
			else if (failed)
			{
				NoDataText = L.T("An error occurred");
			}
			else
			{
				switch (RegistrationMode)
				{
					case RegistrationMode.InspectionPlan:
					case RegistrationMode.TestPlan:
						NoDataText = L.T("No plans");
						break;
					default:
						NoDataText = L.T("No templates");
						break;
				}
			}

			SetStatusChanged();
		}

		// Whenever the template loading has changed, we update the tasks, in case the list
		// has been updated in the meantime, easier than to wait for pull to refresh
		void TaskConfiguration_CacheStatusChanged(object sender, bool e)
		{
			if (RegistrationMode == RegistrationMode.Task)
			{
				CacheStatusChanged();
			}
		}

		// Whenever the template loading has changed, we update the forms, in case the list
		// has been updated in the meantime, easier than to wait for pull to refresh
		void ChecklistConfiguration_CacheStatusChanged(object sender, bool e)
		{
			if (RegistrationMode == RegistrationMode.Form)
			{
				CacheStatusChanged();
			}
		}

		// Whenever the plan loading has changed, we update the plans, in case the list
		// has been updated in the meantime, easier than to wait for pull to refresh
		void ControlPlanConfiguration_CacheStatusChanged(object sender, bool e)
		{
			if (RegistrationMode == RegistrationMode.TestPlan || RegistrationMode == RegistrationMode.InspectionPlan)
			{
				CacheStatusChanged();
			}
		}

		/// <summary>
		/// Shared callback when any of the caches update.
		/// </summary>
		private void CacheStatusChanged()
		{
			// Cache status events may arrive on another thread, so the tree property and
			// ItemsChanged are updated on the main thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				RegistrationTypesTreeRoot = GetFolderItems();

				ItemsChanged?.Invoke(this, EventArgs.Empty);
			});
		}

		#endregion Callbacks

		#region DisposeViewModel

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();

			// Removes exactly the handlers added in the constructor, so the shared cache instances
			// no longer reference this view model or rebuild its tree.
			ProjectCache.Instance.TaskConfiguration.StatusChanged -= TaskConfiguration_CacheStatusChanged;
			ProjectCache.Instance.ChecklistConfiguration.StatusChanged -= ChecklistConfiguration_CacheStatusChanged;
			ProjectCache.Instance.ChecklistFolder.StatusChanged -= ChecklistConfiguration_CacheStatusChanged;
			ProjectCache.Instance.ControlPlanConfiguration.StatusChanged -= ControlPlanConfiguration_CacheStatusChanged;
		}

		#endregion DisposeViewModel
	}
}
