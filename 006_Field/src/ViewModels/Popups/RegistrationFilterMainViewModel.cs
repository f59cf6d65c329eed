/*
 * Exposes the filter settings of a RegistrationManager to a filter popup as bindable properties
 * that write straight into the manager's filter objects and then raise change notifications for
 * the display strings that depend on them. The current RegistrationMode decides which filter
 * object the mode-dependent properties use, and it is passed to the manager on each access.
 * Setting the mode also stores it in the project settings and saves them, so the constructor's
 * assignment persists the manager's mode. The Clear methods reset one filter family at a time,
 * mostly through the same properties so their notifications fire. GetChecklistFolderNodes builds a
 * recursive tree of checklist folders whose selection comes from the checklist filter.
 */
using Common.Controls.Tree;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    internal class RegistrationFilterMainViewModel : ViewModelBase
    {
        #region Properties
        public RegistrationManager Manager { get; set; }

        public TaskFilter TaskFilter => Manager.TaskFilter;

        /// <summary>
        /// These getters pass the current RegistrationMode on every read, so after a mode change
        /// they return that mode's filter objects.
        /// </summary>
        public ChecklistFilter ChecklistFilter => Manager.GetChecklistFilter(RegistrationMode);
        public ControlPlanRegistrationFilter ControlPlanRegistrationFilter => Manager.GetControlPlanFilter(RegistrationMode);

        public CaptureFilter CaptureFilter => Manager.GetCaptureFilter(RegistrationMode);

        public SiteWalkFilter SiteWalkFilter => Manager.GetSiteWalkFilter(RegistrationMode);

        public BimSelection Selection => Manager.Selection;

        /// <summary>
        /// When the current project is a sold-unit project, ShowZone, ShowType and ShowRoom all
        /// return false.
        /// </summary>
        public bool RemoveFiltersForApartments => UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject;

        #region Task

        public List<APP_WorkPackage> WorkPackages
        {
            get => TaskFilter.WorkPackages;
            set
            {
                // Both display names are refreshed after either list changes, so the labels bound
                // to WorkPackageName and WorkflowName show whatever TaskFilter now reports for
                // each.
                TaskFilter.SetWorkPackages(value);
                OnPropertyChanged(nameof(WorkPackageName));
                OnPropertyChanged(nameof(WorkflowName));
            }
        }

        public List<APP_Workflow> Workflows
        {
            get => TaskFilter.Workflows;
            set
            {
                TaskFilter.SetWorkflows(value);
                OnPropertyChanged(nameof(WorkflowName));
                OnPropertyChanged(nameof(WorkPackageName));
            }
        }

        public List<APP_AddressBookUser> Responsible
        {
            get => TaskFilter.Responsible;
            set
            {
                TaskFilter.Responsible = value;
                OnPropertyChanged(nameof(ResponsibleName));
            }
        }

        public List<FilterTaskTemplate> TaskTemplates
        {
            get => TaskFilter.Templates;
            set
            {
                TaskFilter.Templates = value;
                OnPropertyChanged(nameof(TaskTypeName));
            }
        }

        public List<APP_AddressBookUser> ChecklistCreatedBy
        {
            get => ChecklistFilter.CreatedBy;
            set { ChecklistFilter.CreatedBy = value; OnPropertyChanged(nameof(ChecklistCreatedByNames)); }
        }

        public List<APP_AddressBookUser> ChecklistModifiedBy
        {
            get => ChecklistFilter.ModifiedBy;
            set { ChecklistFilter.ModifiedBy = value; OnPropertyChanged(nameof(ChecklistModifiedByNames)); }
        }

        public List<string> Zones
        {
            // Zones and Rooms go through RegistrationFilter, so they read and write the filter of
            // the current mode, not only the task filter, and throw in a mode that
            // RegistrationFilter does not map.
            get => RegistrationFilter.Zones;
            set { RegistrationFilter.Zones = value; OnPropertyChanged(nameof(ZoneNames)); }
        }

        public List<FilterRoomItem> Rooms
        {
            get => RegistrationFilter.Rooms;
            set { RegistrationFilter.Rooms = value; OnPropertyChanged(nameof(RoomNames)); }
        }

        /// <summary>
        /// Unlike the other task lists, this setter raises no change notification.
        /// </summary>
        public List<FolderFilterKindEnum> TaskFolders
        {
            get => TaskFilter.Filters;
            set => TaskFilter.Filters = value;
        }

        #endregion Task

        #region SiteWalk
        public System.DateTime? SiteWalkFromDate { get => SiteWalkFilter.FromDate; set { SiteWalkFilter.FromDate = value; OnPropertyChanged(nameof(SiteWalkFromDate)); } }

        public System.DateTime? SiteWalkToDate { get => SiteWalkFilter.ToDate; set { SiteWalkFilter.ToDate = value; OnPropertyChanged(nameof(SiteWalkToDate)); } }
        #endregion

        public bool ShowDrafts
        {
            get => TaskFilter.IncludeDrafts;
            set { TaskFilter.IncludeDrafts = value; }
        }

        public string TaskSearchText
        {
            get => TaskFilter.SearchText;
            set { TaskFilter.SearchText = value; OnPropertyChanged(nameof(TaskSearchText)); }
        }

        public string FormSearchText
        {
            get => ChecklistFilter.SearchText;
            set { ChecklistFilter.SearchText = value; OnPropertyChanged(nameof(FormSearchText)); }
        }

        public List<ChecklistTypeIdentifier> ChecklistIdentifiers
        {
            // When there is no checklist filter, the getter returns null and assignments are
            // dropped.
            get => ChecklistFilter?.Identifiers;
            set { if (ChecklistFilter != null) { ChecklistFilter.Identifiers = value; } }
        }

        public List<int> ControlPlanItemIDs
        {
            get => ControlPlanRegistrationFilter?.ItemIDs;
            set
            {
                if (ControlPlanRegistrationFilter != null)
                {
                    ControlPlanRegistrationFilter.ItemIDs = value;
                }
                // The count label is refreshed even when no control plan filter exists, and in
                // that case it reports "All".
                OnPropertyChanged(nameof(ControlPlanItemsCount));
            }
        }

        public int? ControlPlanID
        {
            get => ControlPlanRegistrationFilter?.PlanID;
            set
            {
                if (ControlPlanRegistrationFilter != null)
                {
                    ControlPlanRegistrationFilter.PlanID = value;
                }
            }
        }

        /// <summary>
        /// Returns "All" when no plan ID is set, when the plan is not in the project cache, or when
        /// the selected count equals the plan's total. It returns "None" for zero selected and the
        /// number otherwise. Example: for a 12-item plan, 12 selected gives "All" and 5 gives "5".
        /// A null item list counts as 0, so it gives "None", except for a plan with 0 items, where
        /// 0 == 0 gives "All".
        /// </summary>
        public string ControlPlanItemsCount
        {
            get
            {
                if (!ControlPlanID.HasValue)
                {
                    return L.T(@"All");
                }
                var plan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(ControlPlanID.Value);
                if (plan == null)
                {
                    return L.T(@"All");
                }
                int planItemCount = plan.GetAllItemIDs().Count;
                int itemCount = ControlPlanItemIDs?.Count ?? 0;
                if (itemCount == planItemCount)
                {
                    return L.T(@"All");
                }
                if (itemCount == 0)
                {
                    return L.T(@"None");
                }
                return itemCount.ToString();
            }
        }

        public List<ControlPlanRegistrationTypeEnum> RegistrationType
        {
            // Unlike ControlPlanID and ControlPlanItemIDs, this has no null check and throws when
            // the manager returns no control plan filter.
            get => ControlPlanRegistrationFilter.SelectedControlPlanRegistrationTypes;
            set
            {
                ControlPlanRegistrationFilter.SelectedControlPlanRegistrationTypes = value;
                OnPropertyChanged(nameof(RegistrationTypeNames));
            }
        }

        public FormattedString RegistrationTypeNames => CalbedexUtil.GetDefaultValueFormattedString(
            FieldUtilities.GetListLabel(ControlPlanRegistrationFilter.SelectedControlPlanRegistrationTypes, RegistrationUtilities.ControlPlanRegistrationTypeToString)
        );

        public FormattedString WorkPackageName => CalbedexUtil.GetDefaultValueFormattedString(TaskFilter.WorkPackageName);
        public FormattedString WorkflowName => CalbedexUtil.GetDefaultValueFormattedString(TaskFilter.WorkflowName);
        public FormattedString ResponsibleName => CalbedexUtil.GetDefaultValueFormattedString(TaskFilter.ResponsibleName);
        public FormattedString TaskTypeName => CalbedexUtil.GetDefaultValueFormattedString(TaskFilter.TypeName);

        public FormattedString ChecklistCreatedByNames => CalbedexUtil.GetDefaultValueFormattedString(ChecklistFilter.CreatedByNames);
        public FormattedString ChecklistModifiedByNames => CalbedexUtil.GetDefaultValueFormattedString(ChecklistFilter.ModifiedByNames);

        /// <summary>
        /// InspectionPlan and TestPlan share the control plan filter, and CapturePhotos and
        /// CaptureSiteWalk share the capture filter. Any other mode reaches the
        /// NotImplementedException, which names the mode.
        /// </summary>
        public RegistrationFilterBase RegistrationFilter
        {
            get
            {
                switch (RegistrationMode)
                {
                    case RegistrationMode.Task: return TaskFilter;
                    case RegistrationMode.Form: return ChecklistFilter;
                    case RegistrationMode.InspectionPlan:
                    case RegistrationMode.TestPlan:
                        {
                            return ControlPlanRegistrationFilter;
                        }
                    case RegistrationMode.CapturePhotos:
                    case RegistrationMode.CaptureSiteWalk:
                        {
                            return CaptureFilter;
                        }
                }
                throw new System.NotImplementedException($"{nameof(RegistrationFilterMainViewModel)}.{nameof(RegistrationFilter)} needs to implement {System.Enum.GetName(typeof(RegistrationMode), RegistrationMode)}");
            }
        }

        public FormattedString ZoneNames => CalbedexUtil.GetDefaultValueFormattedString(RegistrationFilter.ZoneNames);

        public FormattedString RoomNames => CalbedexUtil.GetDefaultValueFormattedString(RegistrationFilter.RoomNames);

        private RegistrationMode _RegistrationMode = RegistrationMode.Task;
        public RegistrationMode RegistrationMode
        {
            get => _RegistrationMode;
            set
            {
                _RegistrationMode = value;
                // Every assignment writes the project settings and saves them at once, including
                // the one made in the constructor.
                ProjectCache.Instance.Settings.RegistrationMode = value;
                ProjectCache.Instance.Settings.Save();
            }
        }

        public bool ShowStartedChecklists
        {
            get => ChecklistFilter.IncludeStarted;
            set { ChecklistFilter.IncludeStarted = value; OnPropertyChanged(nameof(ShowStartedChecklists)); }
        }

        public bool ShowCompletedChecklists
        {
            get => ChecklistFilter.IncludeCompleted;
            set { ChecklistFilter.IncludeCompleted = value; OnPropertyChanged(nameof(ShowCompletedChecklists)); }
        }

        /// <summary>
        /// Reading this has side effects. When exactly one checklist type is selected and its
        /// template links to rooms or zone layers, it forces both started and completed on, raising
        /// their notifications, and returns false to hide the status options. Otherwise it returns
        /// true.
        /// </summary>
        public bool ShowChecklistStatus
        {
            get
            {
                if (ChecklistIdentifiers?.Count == 1)
                {
                    ChecklistTemplate checklistTemplate = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(ChecklistIdentifiers.First().TypeID);
                    if (checklistTemplate?.LocationLinkType == LocationLinkTypeEnum.Room || checklistTemplate?.LocationLinkType == LocationLinkTypeEnum.ZoneLayer)
                    {
                        ShowStartedChecklists = true;
                        ShowCompletedChecklists = true;
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Same pattern as ShowChecklistStatus. With exactly one control plan item selected and a
        /// room or zone-layer link type, reading this clears SelectedStatus and returns false.
        /// </summary>
        public bool ShowControlPlanRegistrationStatus
        {
            get
            {
                if (ControlPlanRegistrationFilter?.ItemIDs?.Count == 1)
                {
                    var locationLinkType = FieldChecklistUtilities.GetLocationLinkType(ControlPlanRegistrationFilter).LinkType;
                    if (locationLinkType is LocationLinkTypeEnum.Room or LocationLinkTypeEnum.ZoneLayer)
                    {
                        ControlPlanRegistrationFilter.SelectedStatus = null;
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The backing field keeps the last assigned value, and UpdateCaptureFilter uses it to
        /// choose between adding and removing; the getter reports what the capture filter actually
        /// contains.
        /// </summary>
        private bool _IsPhotoAlbumSelected;
        public bool IsPhotoAlbumSelected
        {
            get => CaptureFilter?.Contains(CaptureTypeEnum.Photo) ?? false;
            set
            {
                _IsPhotoAlbumSelected = value;
                UpdateCaptureFilter(CaptureTypeEnum.Photo);
            }
        }

        private bool _IsImage360Selected;
        public bool IsImage360Selected
        {
            get => CaptureFilter?.Contains(CaptureTypeEnum.Image360) ?? false;
            set
            {
                _IsImage360Selected = value;
                UpdateCaptureFilter(CaptureTypeEnum.Image360);
            }
        }

        /// <summary>
        /// True whenever the selection is a room. Otherwise it needs an infrastructure project with
        /// at least one zone layer that is not a sold-unit project.
        /// </summary>
        public bool ShowZone => Selection?.LocationType == LocationType.Room ||
            (UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure &&
            ProjectCache.Instance.ProjectConfiguration.ZoneLayers?.Any() == true &&
            !RemoveFiltersForApartments);

        public bool ShowType => TaskUtilities.MoreThanOneTemplateAvailable() &&
            !RemoveFiltersForApartments;
        /// <summary>
        /// Needs a building selection whose building has rooms in the BIM data.
        /// </summary>
        public bool ShowRoom => Selection != null && Selection.LocationType == LocationType.Building &&
            ProjectCache.Instance.Bim.BuildingHasRooms(Selection.Building.BaseID) &&
            !RemoveFiltersForApartments;
        #endregion

        public RegistrationFilterMainViewModel(RegistrationManager manager)
        {
            PageTitle = L.T(@"Filter");
            Manager = manager;
            // Assigned through the property, so constructing the view model saves the manager's
            // mode into the project settings.
            RegistrationMode = manager.Mode;
        }

        #region Task
        /// <summary>
        /// The selection types are reset to ShowAll first, then the lists are cleared through their
        /// properties so their display names notify. Building and Level are set directly and raise
        /// nothing. Zones and Rooms follow RegistrationFilter, so outside Task mode they clear the
        /// current mode's filter instead.
        /// </summary>
        public void ClearTaskFilter()
        {
            TaskFilter.BuildingSelectionType = FilterSelectionType.ShowAll;
            TaskFilter.LevelSelectionType = FilterSelectionType.ShowAll;
            TaskFilter.ZoneSelectionType = FilterSelectionType.ShowAll;
            TaskFilter.RoomSelectionType = FilterSelectionType.ShowAll;

            // Folders become an empty list rather than null.
            TaskFolders = new List<FolderFilterKindEnum>();
            TaskSearchText = null;
            WorkPackages = null;
            Workflows = null;
            Responsible = null;
            TaskTemplates = null;
            Zones = null;
            TaskFilter.Building = null;
            TaskFilter.Level = null;
            Rooms = null;
        }
        #endregion

        #region Capture

        private void UpdateCaptureFilter(CaptureTypeEnum type)
        {
            // Chooses the backing field that matches the type: true adds the type and false
            // removes it. With no capture filter, nothing happens.
            if (type == CaptureTypeEnum.Photo ? _IsPhotoAlbumSelected : _IsImage360Selected)
            {
                CaptureFilter?.AddType(type);
                return;
            }
            CaptureFilter?.RemoveType(type);
        }

        public void ClearCaptureFilter()
        {
            CaptureFilter.ZoneSelectionType = FilterSelectionType.ShowAll;
            CaptureFilter.RoomSelectionType = FilterSelectionType.ShowAll;
            // Resetting selects both capture types, so all captures are shown.
            CaptureFilter.CapturePhotoTypes = new List<CaptureTypeEnum>() { CaptureTypeEnum.Image360, CaptureTypeEnum.Photo };
            Zones = null;
            Rooms = null;
        }

        public void ClearSiteWalkFilter()
        {
            // Goes through the properties so bound date labels refresh.
            SiteWalkFromDate = null;
            SiteWalkToDate = null;
        }
        #endregion

        public List<ExtendedTreeNode> GetChecklistFolderNodes()
        {
            // Returns null when the cache has no folder list. Only non-null nodes are kept.
            return ProjectCache.Instance.ChecklistFolder.ChecklistFolders?
                .Select((folder) => GetChecklistNode(folder))
                .Where((node) => node != null)
                .ToList();
        }

        /// <summary>
        /// Builds one node and then recurses into its children. Only Checklist-type folders are
        /// selectable, and their selection comes from whether ChecklistIdentifiers contains the
        /// folder's identifier.
        /// </summary>
        private ExtendedTreeNode GetChecklistNode(APP_ChecklistFolder folder)
        {
            bool isSelected = false;
            ChecklistTemplate template = null;
            if (folder.Type == APP_ChecklistFolderTypeEnum.Checklist)
            {
                isSelected = ChecklistIdentifiers.ContainsIdentifier(folder.GetIdentifier());
            }
            ExtendedTreeNode node = new ExtendedTreeNode
            {
                Title = folder.Name,
                IsSelectable = (folder.Type == APP_ChecklistFolderTypeEnum.Checklist),
                DataObject = folder,
                IsSelected = isSelected
            };

            if (folder.Type == APP_ChecklistFolderTypeEnum.Checklist)
            {
                // A folder without a type ID is looked up as ID 0.
                template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(folder.ChecklistTypeID.GetValueOrDefault());
                if (template != null)
                {
                    bool isZone = template.LocationLinkType == LocationLinkTypeEnum.ZoneLayer;
                    bool isRoom = template.LocationLinkType == LocationLinkTypeEnum.Room;
                    if (isRoom || isZone)
                    {
                        string message = "";
                        // Checklists linked to rooms or zones are disabled entirely while a floor
                        // is selected. Otherwise they may only be selected alone. The message
                        // keeps a {0} that the func below fills with the template name.
                        if (Selection?.LocationType == LocationType.Floor)
                        {
                            node.IsEnabled = false;
                            node.IsSelectable = false;
                            message = (isRoom ? L.T("{0} is associated with rooms and cannot be used as a filter on the map.") : L.T("{0} is associated with zones and cannot be used as a filter on the map."));
                        }
                        else
                        {
                            node.AllowSingleSelectionOnly = true;
                            message = (isRoom ? L.T("{0} is associated with rooms and can only be individually selected.") : L.T("{0} is associated with zones and can only be individually selected."));
                        }
                        node.DisabledMessageFunc = (TreeNode treeNode) => (L.T("The checklist cannot be selected"), string.Format(message, template.Name));
                    }
                }
            }

            // For non-checklist folders the template is still null here.
            node.IconFileName = FieldChecklistUtilities.GetIcon(folder, template);

            // Children are added depth-first in their original order.
            folder.Children?.ForEach((APP_ChecklistFolder f) =>
            {
                var n = GetChecklistNode(f);
                if (n != null)
                {
                    node.AddChild(n);
                }
            });

            return node;
        }

        #region RegistrationMode
        /// <summary>
        /// Form and the two control-plan modes reset their own fields. Every mode then clears Zones
        /// and Rooms through RegistrationFilter, which throws for unmapped modes.
        /// </summary>
        public void ClearRegistrationFilter()
        {
            switch (RegistrationMode)
            {
                case RegistrationMode.Form:
                    ChecklistFilter.ZoneSelectionType = FilterSelectionType.ShowAll;
                    ChecklistFilter.RoomSelectionType = FilterSelectionType.ShowAll;
                    FormSearchText = null;
                    // Both set to true means checklists in either state are included.
                    ShowCompletedChecklists = true;
                    ShowStartedChecklists = true;
                    ChecklistIdentifiers = new List<ChecklistTypeIdentifier>();
                    ChecklistCreatedBy = null;
                    ChecklistModifiedBy = null;
                    break;
                case RegistrationMode.InspectionPlan:
                case RegistrationMode.TestPlan:
                    ControlPlanRegistrationFilter.ZoneSelectionType = FilterSelectionType.ShowAll;
                    ControlPlanRegistrationFilter.RoomSelectionType = FilterSelectionType.ShowAll;
                    ControlPlanRegistrationFilter.SelectedStatus = null;
                    // ControlPlanID is cleared before ControlPlanItemIDs, so the count
                    // notification raised by the item setter finds no plan and shows "All".
                    ControlPlanID = null;
                    ControlPlanItemIDs = null;
                    break;
            }

            Zones = null;
            Rooms = null;
        }

        public void ClearErrorMessage()
        {
            // NoDataText is left as it was; only the flag is cleared.
            NoData = false;
            SetStatusChanged();
        }

        public void SetErrorMessage(string noDataText)
        {
            // Flag and text are set before SetStatusChanged so it sees both.
            NoData = true;
            NoDataText = noDataText;
            SetStatusChanged();
        }

        #endregion
    }
}
