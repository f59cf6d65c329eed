/*
 * Shows a registration filter popup for the drawing, where the user picks a registration mode in a
 * segmented button group and then edits filters specific to that mode in a form view. The
 * constructor builds the view model, sets up the mode buttons and OK toolbar item, and then
 * renders the current mode's sections. Each mode change or reset rebuilds the sections through
 * GetListItems, which also replaces the entry fields that the toggle handlers use. Edits reach the
 * view model through bound entries, ValueChanged handlers, or selection pages whose callbacks
 * write back their SelectedItems. OK and the hardware back button both run OKHandler, which can
 * warn about an empty filter, saves the filters to the project settings, and then raises
 * FilterSelected with the chosen mode.
 */
using Common;
using Common.Caching;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    public partial class RegistrationFilterMainPage : ExtendedContentPage
    {
        /// <summary>
        /// Holds all filter state for the page. The constructor also sets it as the BindingContext,
        /// and the bound form entries and section builders read and write it.
        /// </summary>
        RegistrationFilterMainViewModel ViewModel;

        /// <summary>
        /// Task folder section from the most recent task-mode build. ClearTaskFilter walks its
        /// children to reset the folder toggles.
        /// </summary>
        FormSection taskFolderSection;

        /// <summary>
        /// Maps each task folder toggle, including the All toggle but not the drafts toggle, to its
        /// folder kind. The toggle handlers use it to find the All entry and to switch the other
        /// folders off. It is rebuilt together with taskFolderSection.
        /// </summary>
        Dictionary<BoolFormEntry, FolderFilterKindEnum> formEntryToFilter;

        /// <summary>
        /// Pairs each control plan ID with its list entry, so that SelectControlPlan can move the
        /// checkmark to the chosen plan without rebuilding the sections.
        /// </summary>
        List<(int controlPlanID, NavigateFormEntry controlPlanEntry)> controlPlanEntries;
        /// <summary>
        /// Drafts toggle, created only for projects that are not sold-unit projects, so it can be
        /// null. Both task folder handlers check it before use.
        /// </summary>
        BoolFormEntry DraftsFormEntry;
        /// <summary>
        /// Capture-type entries built by GetCaptureItems and kept here so that
        /// SetSelectedCaptureType can update their checkmarks in place.
        /// </summary>
        NavigateFormEntry PhotoAlbumEntry;
        NavigateFormEntry Image360Entry;

        /// <summary>
        /// Status toggles for the current control plan build. It is assigned only when
        /// ShowControlPlanRegistrationStatus is true.
        /// </summary>
        FormSection ControlPlanRegistrationStatusEntries;

        /// <summary>
        /// Raised by OKHandler after the settings are saved. It carries the registration mode the
        /// user settled on.
        /// </summary>
        public event EventHandler<RegistrationMode> FilterSelected;

        /// <summary>
        /// BindingContext is set before InitializeComponent so the XAML bindings resolve against
        /// the view model. SetupUI must follow InitializeComponent because it uses the button group
        /// and row definition that the XAML creates.
        /// </summary>
        public RegistrationFilterMainPage(RegistrationManager manager)
        {
            ViewModel = new RegistrationFilterMainViewModel(manager);
            BindingContext = ViewModel;

            InitializeComponent();

            SetupUI();
            SetListItems();
        }

        /// <summary>
        /// Returning true consumes the back press. The page runs the same validation and save path
        /// as the OK button instead of simply closing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OKHandler();
            return true;
        }

        /// <summary>
        /// Offers only the registration modes the project and the user's capture access allow. If
        /// only one mode is left, the button row is hidden.
        /// </summary>
        void SetupUI()
        {
            // Segmented control:
            // Only show drawing modes for which we have access (form without Forms enabled for project; photo without access)
            var project = UserCache.Instance.ProjectItemCache.CurrentProject;
            var isFormsEnabled = project?.FormsEnabled == true;
            var hasImage360Access = CaptureUtilities.GetAccessLevel(CaptureTypeEnum.Image360) != APP_CaptureAccessLevelEnum.NoAccess;
            var hasPhotoAccess = CaptureUtilities.GetAccessLevel(CaptureTypeEnum.Photo) != APP_CaptureAccessLevelEnum.NoAccess;
            var isTestPlanEnabled = project?.TestPlansEnabled == true;
            var isInspectionPlanEnabled = project?.InspectionPlansEnabled == true;
            var hasSiteWalkAccess = CaptureUtilities.GetAccessLevel(CaptureTypeEnum.SiteWalk) != APP_CaptureAccessLevelEnum.NoAccess;
            // The button list is built from the access checks above, with tasks always included.
            var options = RegistrationUtilities.GetSegmentedControlOptions(includeTasks: true, isFormsEnabled, hasImage360Access, hasPhotoAccess, isTestPlanEnabled, isInspectionPlanEnabled, hasSiteWalkAccess);
            // With a single option there is nothing to switch between, so the row height is set to
            // 0 and its container is hidden.
            if (options.Count > 1)
            {
                ScrollableButtonGroupControl.Buttons = options.Select(x => new GroupButtonItem { ID = x.ID, Text = x.Text, DataObject = x.Data }).ToList();

                ScrollableButtonGroupControl.ButtonClicked += ScrollableButtonGroupControl_ButtonClicked;
                // Button IDs are matched against RegistrationMode.ToString(), and
                // ToRegistrationType turns the selected ID back into a mode, so the IDs and the
                // enum names must correspond.
                ScrollableButtonGroupControl.SelectedButtonID = ViewModel.RegistrationMode.ToString();
            }
            else
            {
                RegistrationTypeRowDefinition.Height = 0;
                RegistrationTypeScrollableButtonGroupControlContainer.IsVisible = false;
            }

            // The OK button runs the same OKHandler as the back button.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = L.T("OK"),
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                Command = new ClickCommand(OKHandler)
            });
        }

        /// <summary>
        /// Reads the mode from SelectedButtonID rather than from the event argument, then rebuilds
        /// the sections for the new mode.
        /// </summary>
        void ScrollableButtonGroupControl_ButtonClicked(object sender, GroupButtonItem e)
        {
            ViewModel.RegistrationMode = RegistrationUtilities.ToRegistrationType(ScrollableButtonGroupControl.SelectedButtonID);
            SetListItems();
        }

        /// <summary>
        /// Clears any earlier error and rebuilds the sections.
        /// </summary>
        void SetListItems()
        {
            ViewModel.ClearErrorMessage();
            // The sections are built inside the main-thread callback, so fields such as
            // taskFolderSection and controlPlanEntries are replaced when that callback runs, not
            // when SetListItems returns.
            Device.BeginInvokeOnMainThread(() => MyFormView.Items = GetListItems());
        }

        /// <summary>
        /// Chooses the section builder for the current mode. InspectionPlan and TestPlan share one
        /// builder.
        /// </summary>
        List<FormSection> GetListItems()
        {
            switch (ViewModel.RegistrationMode)
            {
                case RegistrationMode.Task:
                    return GetTaskListItems();
                case RegistrationMode.Form:
                    return GetChecklistItems();
                case RegistrationMode.InspectionPlan:
                case RegistrationMode.TestPlan:
                    return GetControlPlanRegistrationItems();
                case RegistrationMode.CapturePhotos:
                    return GetCaptureItems();
                case RegistrationMode.CaptureSiteWalk:
                    return GetSiteWalkCaptureItems();
                default:
                    // Any mode without a case here, such as a newly added enum value, throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the task-mode sections and rebuilds the folder toggles and formEntryToFilter from
        /// scratch.
        /// </summary>
        List<FormSection> GetTaskListItems()
        {
            taskFolderSection = new FormSection();

            formEntryToFilter = new Dictionary<BoolFormEntry, FolderFilterKindEnum>();
            // All and ApprovedClosedRfi are skipped in this loop. ApprovedClosedRfi has no toggle
            // of its own and is switched along with Approved in the handler, and All is appended
            // after the drafts toggle so it ends up last.
            foreach (var folder in TaskFolderTypeUtilities.GetFilterFolders())
            {
                switch (folder)
                {
                    case FolderFilterKindEnum.All:
                    case FolderFilterKindEnum.ApprovedClosedRfi:
                        break;
                    default:
                        var formEntry = CreateTaskFilterEntry(folder);
                        formEntryToFilter.Add(formEntry, folder);
                        taskFolderSection.Children.Add(formEntry);
                        break;
                }
            }

            // Drafts are offered only for projects that are not sold-unit projects. CurrentProject
            // is dereferenced here without a null check.
            if (!UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
            {
                DraftsFormEntry = CreateDraftFilterEntry();
                taskFolderSection.Children.Add(DraftsFormEntry);
            }

            // The All toggle is added to the map too, because both handlers look it up with First
            // and would throw if it were missing.
            var allTasksFormEntry = CreateTaskFilterEntry(FolderFilterKindEnum.All);
            formEntryToFilter.Add(allTasksFormEntry, FolderFilterKindEnum.All);
            taskFolderSection.Children.Add(allTasksFormEntry);

            // Section order is search text, property filters, folder toggles, and finally the
            // reset button.
            var items = new List<FormSection>
            {
                GetSearchTextFormEntry("TaskSearchText"),
                new FormSection
                {
                    Children =
                    {
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.WorkPackageName))
                        {
                            // Work packages, workflow and responsible are hidden when
                            // RemoveFiltersForApartments is set. The remaining entries pass a
                            // second view model property name, such as ShowType, ShowRoom or
                            // ShowZone.
                            Label = L.T("Work packages"),
                            Clicked = SelectWorkPackage,
                            Visible = !ViewModel.RemoveFiltersForApartments
                        },
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.WorkflowName))
                        {
                            Label = L.T("Workflow"),
                            Clicked = SelectWorkflow,
                            Visible = !ViewModel.RemoveFiltersForApartments
                        },
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ResponsibleName))
                        {
                            Label = L.T("Responsible"),
                            Clicked = SelectResponsible,
                            Visible = !ViewModel.RemoveFiltersForApartments
                        },
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.TaskTypeName), nameof(RegistrationFilterMainViewModel.ShowType))
                        {
                            Label = L.T("Task types"),
                            Clicked = SelectTaskType,
                        },
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.RoomNames), nameof(RegistrationFilterMainViewModel.ShowRoom))
                        {
                            Label = L.T("Room"),
                            Clicked = SelectRoom
                        },
                        new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ZoneNames), nameof(RegistrationFilterMainViewModel.ShowZone))
                        {
                            Label = L.T("Zone"),
                            Clicked = SelectZone
                        }
                    }
                },
                taskFolderSection,
                GetClearFilterRegistrationSection(ClearTaskFilter)
            };
            return items;
        }

        /// <summary>
        /// Opens the work package picker with the current selection and stores the picked items in
        /// the view model when the picker reports back.
        /// </summary>
        void SelectWorkPackage()
        {
            TaskUtilities.ShowSelectWorkPackagePage(ViewModel.TaskFilter.WorkPackages, filterResultWorkPackages =>
            {
                ViewModel.WorkPackages = filterResultWorkPackages.SelectedItems;
            });
        }

        void SelectWorkflow()
        {
            TaskUtilities.ShowWorkflowFilterPage(ViewModel.TaskFilter, filterResultWorkflows =>
            {
                ViewModel.Workflows = filterResultWorkflows.SelectedItems;
            });
        }

        void SelectResponsible()
        {
            // The responsible choices are limited to the distinct responsible IDs that the manager
            // reports.
            TaskUtilities.ShowResponsibleFilterPage(ViewModel.Manager.GetDistinctResponsibleIDs(), ViewModel.TaskFilter, filterResultResponsible =>
            {
                ViewModel.Responsible = filterResultResponsible.SelectedItems;
            });
        }

        void SelectTaskType()
        {
            TaskUtilities.ShowSelectTaskTypePage(ViewModel.TaskTemplates, filterResultTemplates =>
            {
                ViewModel.TaskTemplates = filterResultTemplates.SelectedItems;
            });
        }

        /// <summary>
        /// Shared by the task, form, capture and control plan sections. The picker gets the current
        /// rooms, the building and level from the selection, and the current room selection type.
        /// </summary>
        void SelectRoom()
        {
            var filter = ViewModel.RegistrationFilter;
            FilterUtilities.ShowSelectRoomPage(ViewModel.Rooms, ViewModel.Selection.Building, filter.RoomSelectionType, ViewModel.Selection.Level, filterResultRooms =>
            {
                // In the control plan modes the room selection type is written to both
                // RegistrationFilter and ControlPlanRegistrationFilter. In every other mode it
                // goes only to RegistrationFilter.
                switch (ViewModel.RegistrationMode)
                {
                    case RegistrationMode.InspectionPlan:
                    case RegistrationMode.TestPlan:
                        filter.RoomSelectionType = filterResultRooms.FilterSelectionType;
                        ViewModel.ControlPlanRegistrationFilter.RoomSelectionType = filterResultRooms.FilterSelectionType;
                        break;
                    default:
                        filter.RoomSelectionType = filterResultRooms.FilterSelectionType;
                        break;
                }
                ViewModel.Rooms = filterResultRooms.SelectedItems;
            });
        }

        /// <summary>
        /// Resets the view model's task filter, then puts the toggles back to their defaults. A
        /// folder toggle is switched on if the Inbox folder's filters contain it or if it is
        /// Ongoing or Approved. For example, Ongoing always ends up on, and All is on only when the
        /// Inbox filters include All. The drafts toggle, which has no DataObject, is switched off.
        /// </summary>
        void ClearTaskFilter()
        {
            ViewModel.ClearTaskFilter();
            // The empty-list fallback makes the loop a no-op when Children is null.
            foreach (var child in taskFolderSection.Children ?? new List<FormEntry>())
            {
                var entry = child as BoolFormEntry;
                if (entry != null && entry.DataObject != null)
                {
                    var filter = formEntryToFilter[entry];
                    entry.Value = (ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Inbox)?.Filters.Contains(filter) ?? false) || filter == FolderFilterKindEnum.Ongoing || filter == FolderFilterKindEnum.Approved;
                }
                else if (entry != null)
                {
                    entry.Value = false;
                }
            }
        }

        /// <summary>
        /// The toggle starts from whether ViewModel.TaskFolders already contains the folder.
        /// DataObject carries the folder kind that TaskFolderBoolFormEntry_ValueChanged casts back.
        /// </summary>
        BoolFormEntry CreateTaskFilterEntry(FolderFilterKindEnum filter)
        {
            var enabled = ViewModel.TaskFolders.Contains(filter);

            var formEntry = new BoolFormEntry
            {
                Label = TaskFolderTypeUtilities.ToPrettyName(filter),
                Image = RegistrationUtilities.FolderToImage(filter),
                ImageTintColor = RegistrationUtilities.IconColor(filter),
                Value = enabled,
                DataObject = filter
            };

            formEntry.ValueChanged += TaskFolderBoolFormEntry_ValueChanged;

            return formEntry;
        }

        /// <summary>
        /// No DataObject is set here, and ClearTaskFilter relies on that to tell the drafts toggle
        /// apart from the folder toggles.
        /// </summary>
        BoolFormEntry CreateDraftFilterEntry()
        {
            var formEntry = new BoolFormEntry
            {
                Label = L.T("Drafts"),
                Image = "TaskDrafts.png",
                Value = ViewModel.ShowDrafts
            };

            formEntry.ValueChanged += DraftsBoolFormEntry_ValueChanged;

            return formEntry;
        }

        /// <summary>
        /// Keeps All mutually exclusive with the specific folders and with drafts, then applies the
        /// change to TaskFilter. For example, checking Ongoing while All is on switches All off and
        /// calls UpdateFilters(true, [Ongoing]). Checking All switches drafts and every other
        /// folder off. Unchecking a toggle only updates the filter.
        /// </summary>
        void TaskFolderBoolFormEntry_ValueChanged(object sender, bool enable)
        {
            var filter = (FolderFilterKindEnum)((FormEntry)sender).DataObject;
            var filters = new List<FolderFilterKindEnum>() { filter };
            // ApprovedClosedRfi has no toggle of its own, so it follows the Approved toggle.
            if (filter == FolderFilterKindEnum.Approved)
            {
                filters.Add(FolderFilterKindEnum.ApprovedClosedRfi);
            }
            if (filter == FolderFilterKindEnum.All)
            {
                if (enable)
                {
                    if (DraftsFormEntry != null)
                    {
                        DraftsFormEntry.Value = false;
                    }

                    foreach (var kv in formEntryToFilter.Where(kv => kv.Value != FolderFilterKindEnum.All))
                    {
                        kv.Key.Value = false;
                    }
                }
            }
            else
            {
                if (enable)
                {
                    var allFilterEntry = formEntryToFilter.First(kv => kv.Value == FolderFilterKindEnum.All).Key;
                    if (allFilterEntry.Value)
                    {
                        allFilterEntry.Value = false;
                    }
                }
            }

            ViewModel.TaskFilter.UpdateFilters(enable, filters);
        }

        /// <summary>
        /// Enabling drafts switches All off, as a specific folder does. Disabling only clears
        /// IncludeDrafts.
        /// </summary>
        void DraftsBoolFormEntry_ValueChanged(object sender, bool enable)
        {
            if (enable)
            {
                var allFilterEntry = formEntryToFilter.First(kv => kv.Value == FolderFilterKindEnum.All).Key;
                if (allFilterEntry.Value)
                {
                    allFilterEntry.Value = false;
                }
            }

            ViewModel.TaskFilter.IncludeDrafts = enable;
        }

        /// <summary>
        /// Form mode shows search text, the chosen forms, created-by and modified-by filters, room
        /// and zone, checklist statuses and the reset button.
        /// </summary>
        List<FormSection> GetChecklistItems()
        {
            var formSections = new List<FormSection>
            {
                GetSearchTextFormEntry("FormSearchText"),
                GetSelectedFormsSection(),
                GetFormFilterSection(),
                GetZoneAndRoomFilterSection(),
                GetChecklistStatusSection(),
                GetClearFilterRegistrationSection(ClearRegistrationFilterHandler)
            };

            return formSections;
        }

        /// <summary>
        /// Lists the currently chosen forms as checked toggles, followed by a button that opens the
        /// form picker.
        /// </summary>
        FormSection GetSelectedFormsSection()
        {
            var formSection = new FormSection();

            // When ChecklistIdentifiers is null, the helper returns null and only the button is
            // added.
            GetSelectedChecklistFormEntries()?.ForEach(formSection.Children.Add);

            formSection.Children.Add(new ButtonFormEntry
            {
                Value = L.T("Select forms"),
                TextColor = CalbedexColors.CalbedexGreen,
                Clicked = SelectForms
            });

            return formSection;
        }

        FormSection GetFormFilterSection()
        {
            return new FormSection
            {
                Children =
                {
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ChecklistCreatedByNames))
                    {
                        Label = L.T("Created by"),
                        Clicked = SelectCreatedBy
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ChecklistModifiedByNames))
                    {
                        Label = L.T("Modified by"),
                        Clicked = SelectModifiedBy
                    }
                }
            };
        }

        /// <summary>
        /// Before opening the picker, it checks the checklist configuration in order. While it is
        /// updating, only an alert is shown. After a failed update, an alert is shown and a remote
        /// update with the cooldown overridden is started without being awaited. With no templates,
        /// an alert is shown. None of these alerts are awaited.
        /// </summary>
        void SelectForms()
        {
            if (ProjectCache.Instance.ChecklistConfiguration.Updating)
            {
                DisplayAlert(L.T("Project configuration is updating"), L.T("Please try again later."), L.T("OK"));
                return;
            }

            if (ProjectCache.Instance.ChecklistConfiguration.UpdateFailed)
            {
                DisplayAlert(L.T("Could not retrieve forms"), L.T("Please try again later."), L.T("OK"));
                var task = ProjectCache.Instance.ChecklistConfiguration.Update(loadFromCache: false, remote: true, overrideCooldown: true);
                return;
            }

            if (ProjectCache.Instance.ChecklistConfiguration.Templates == null || !ProjectCache.Instance.ChecklistConfiguration.Templates.Any())
            {
                DisplayAlert(L.T("This project has no forms"), L.T("Ask the project administrator to add forms via the web interface."), L.T("OK"));
                return;
            }

            var configuration = new SelectItemTreePageConfiguration
            {
                PresentationStyle = PresentationStyle.FullScreen,
                AllowToggleBetweenMultiSingleLeafSelection = true,
            };
            // The tree nodes come from the view model's checklist folders. The configuration lets
            // the user toggle between multiple and single leaf selection.
            var page = new SelectItemTreePage(
                L.T("Select forms"),
                ViewModel.GetChecklistFolderNodes(),
                configuration);

            // Both handlers are removed again in Forms_Popped, so each picker page is subscribed
            // only while it is shown.
            page.ItemsSelected += Forms_ItemsSelected;
            page.Popped += Forms_Popped;
            Navigation.PushPopupAsyncFixed(page);
        }

        /// <summary>
        /// Detaches both handlers when the picker closes.
        /// </summary>
        void Forms_Popped(object sender, EventArgs e)
        {
            var page = sender as SelectItemTreePage;
            page.ItemsSelected -= Forms_ItemsSelected;
            page.Popped -= Forms_Popped;
        }

        /// <summary>
        /// Replaces the whole form selection with the picked nodes. A node counts only if its
        /// DataObject is a checklist-type folder with a ChecklistTypeID, and other folders are
        /// skipped. The sections are then rebuilt so the new forms appear as toggles, and the
        /// picker is popped.
        /// </summary>
        void Forms_ItemsSelected(object sender, List<ExtendedTreeNode> nodes)
        {
            ViewModel.ChecklistIdentifiers = new List<ChecklistTypeIdentifier>();

            foreach (var node in nodes)
            {
                var folder = node?.DataObject as APP_ChecklistFolder;
                if (folder?.Type != APP_ChecklistFolderTypeEnum.Checklist)
                {
                    continue;
                }

                if (!folder.ChecklistTypeID.HasValue)
                {
                    continue;
                }

                ViewModel.ChecklistIdentifiers.Add(folder.GetIdentifier());
            }

            SetListItems();
            Navigation.PopPopupAsyncFixed();
        }

        /// <summary>
        /// Turns each chosen identifier into a checked toggle showing the template name plus the
        /// work package and workflow names. An identifier whose template is no longer found yields
        /// null and is filtered out, so it stays in the view model list but is not shown.
        /// </summary>
        List<BoolFormEntry> GetSelectedChecklistFormEntries()
        {
            var entries = ViewModel.ChecklistIdentifiers?.Select(identifier =>
            {
                var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(identifier.TypeID);
                if (template == null)
                {
                    return null;
                }

                var workPackage = template.WorkPackages.SingleOrDefault(wp => wp.ID == identifier.WorkPackageID);
                var workflow = workPackage?.Workflows.SingleOrDefault(wf => wf.ID == identifier.WorkFlowID);

                var entry = new BoolFormEntry
                {
                    Image = "Checklist.png",
                    Detail = CalbedexUtil.Join(" ∙ ", new[] { workPackage?.Name, workflow?.Name }),
                    Label = template.Name,
                    Value = true,
                    DataObject = identifier
                };

                // Unchecking a toggle removes the identifier from the view model right away. The
                // section is not rebuilt, so the unchecked toggle stays visible and can be checked
                // again.
                entry.ValueChanged += BoolFormEntry_ValueChanged;

                return entry;
            });
            return entries?.Where(x => x != null).ToList();
        }

        /// <summary>
        /// DataObject holds the same identifier instance that is in ChecklistIdentifiers, so Remove
        /// finds it by reference.
        /// </summary>
        void BoolFormEntry_ValueChanged(object sender, bool value)
        {
            var identifier = (ChecklistTypeIdentifier)((FormEntry)sender).DataObject;

            if (value)
            {
                ViewModel.ChecklistIdentifiers.Add(identifier);
            }
            else
            {
                ViewModel.ChecklistIdentifiers.Remove(identifier);
            }
        }

        /// <summary>
        /// Opens the user picker with the current created-by users and stores the picked users.
        /// SelectModifiedBy works the same way for modified-by.
        /// </summary>
        void SelectCreatedBy()
        {
            FilterUtilities.ShowSelectUserPage(L.T("Created by"), ViewModel.ChecklistCreatedBy, filterResultusers =>
            {
                ViewModel.ChecklistCreatedBy = filterResultusers.SelectedItems;
            });
        }

        void SelectModifiedBy()
        {
            FilterUtilities.ShowSelectUserPage(L.T("Modified by"), ViewModel.ChecklistModifiedBy, filterResultusers =>
            {
                ViewModel.ChecklistModifiedBy = filterResultusers.SelectedItems;
            });
        }

        /// <summary>
        /// Control plan modes show the plan list, then points, type, room and zone, then statuses
        /// and reset. There is no search section in these modes.
        /// </summary>
        List<FormSection> GetControlPlanRegistrationItems()
        {
            var formSections = new List<FormSection>
            {
                GetControlPlansSection(),
                GetSelectedControlPlanFilterSection(),
                GetRegistrationStatusSection(),
                GetClearFilterRegistrationSection(ClearRegistrationFilterHandler)
            };

            return formSections;
        }

        /// <summary>
        /// Lists the active plans for the filter's plan type, ordered by Pad10 of each name. The
        /// plan matching ViewModel.ControlPlanID gets the checkmark. controlPlanEntries is reset on
        /// each build so it matches the entries shown.
        /// </summary>
        FormSection GetControlPlansSection()
        {
            controlPlanEntries = new List<(int controlPlanID, NavigateFormEntry controlPlanEntry)>();
            var formSection = new FormSection();
            foreach (var plan in ProjectCache.Instance.ControlPlanConfiguration.GetActiveControlPlans(ViewModel.ControlPlanRegistrationFilter.PlanType).OrderBy(plan => plan.Name.Pad10()))
            {
                var controlPlanEntry = new NavigateFormEntry
                {
                    Label = plan.Name,
                    CellAccessory = ViewModel.ControlPlanID == plan.ID ? AccessoryType.Checkmark : AccessoryType.None
                };

                controlPlanEntries.Add((plan.ID, controlPlanEntry));

                // Each loop iteration has its own plan variable, so each entry's lambda selects
                // its own plan.
                controlPlanEntry.Clicked = () => SelectControlPlan(plan);

                formSection.Children.Add(controlPlanEntry);
            }
            return formSection;
        }

        /// <summary>
        /// Stores the chosen plan, moves the checkmark to its entry in place, and selects every
        /// item of the plan, because null is passed for the item IDs.
        /// </summary>
        void SelectControlPlan(APP_ControlPlan plan)
        {
            if (controlPlanEntries == null)
            {
                return;
            }

            ViewModel.ControlPlanID = plan.ID;

            foreach (var (controlPlanID, controlPlanEntry) in controlPlanEntries)
            {
                controlPlanEntry.CellAccessory = controlPlanID == plan.ID ? AccessoryType.Checkmark : AccessoryType.None;
            }

            SelectControlPlanItemsAndChecklists(plan, null);
        }

        /// <summary>
        /// The points entry is bound to ControlPlanItemsCount. The type, room and zone entries open
        /// their pickers.
        /// </summary>
        FormSection GetSelectedControlPlanFilterSection()
        {
            var formSection = new FormSection
            {
                Children =
                {
                    new NavigateFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ControlPlanItemsCount))
                    {
                        Label = L.T("Inspection points"),
                        Clicked = SelectControlPlanItems
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.RegistrationTypeNames))
                    {
                        Label = L.T("Type"),
                        Clicked = SelectType
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.RoomNames), nameof(RegistrationFilterMainViewModel.ShowRoom))
                    {
                        Label = L.T("Room"),
                        Clicked = SelectRoom
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ZoneNames), nameof(RegistrationFilterMainViewModel.ShowZone))
                    {
                        Label = L.T("Zone"),
                        Clicked = SelectZone
                    }
                }
            };
            return formSection;
        }

        /// <summary>
        /// Opens the item picker for the chosen plan, preselecting the plan items whose IDs are in
        /// ControlPlanItemIDs. If no plan is chosen or it cannot be found, it shows an alert worded
        /// for inspection or test plans instead.
        /// </summary>
        void SelectControlPlanItems()
        {
            var plan = ViewModel.ControlPlanID.HasValue ? ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(ViewModel.ControlPlanID.Value) : null;

            if (plan != null)
            {
                var selectedItems = plan.GetAllItems().Where(item => ViewModel.ControlPlanItemIDs.Contains(item.ID)).ToList();
                var page = new SelectControlPlanItemsPage(plan.ID, plan.Name, selectedItems, SelectControlPlanItemsPage.SelectionMode.SelectFilter);
                page.Popped += SelectControlPlanItemsPage_Popped;
                Navigation.PushAsyncFixed(page);
                return;
            }

            var label = ViewModel.RegistrationMode == RegistrationMode.InspectionPlan ? L.T("Please choose an inspection plan first") : L.T("Please choose a test plan first");
            DisplayAlert(label, null, L.T("OK"));
        }

        /// <summary>
        /// Unsubscribes, then stores the picked item IDs. If none were picked, it falls back to
        /// every item of the plan. The sections are rebuilt afterwards so the counts refresh.
        /// </summary>
        void SelectControlPlanItemsPage_Popped(object sender, EventArgs e)
        {
            var selectedControlPlanItems = (SelectControlPlanItemsPage)sender;
            selectedControlPlanItems.Popped -= SelectControlPlanItemsPage_Popped;

            if (selectedControlPlanItems.SelectedControlPlanItemIDs?.Count > 0)
            {
                SelectControlPlanItemsAndChecklists(selectedControlPlanItems.ViewModel.ControlPlan, selectedControlPlanItems.SelectedControlPlanItemIDs);
            }
            else
            {
                SelectControlPlanItemsAndChecklists(selectedControlPlanItems.ViewModel.ControlPlan);
            }

            SetListItems();
        }

        /// <summary>
        /// Sets ControlPlanItemIDs to the given IDs, or to all of the plan's item IDs when null is
        /// passed. For example, for a plan with items 1, 2 and 3, null gives [1, 2, 3] and [2]
        /// gives [2].
        /// </summary>
        void SelectControlPlanItemsAndChecklists(APP_ControlPlan plan, List<int> selectedControlPlanItemIDs = null)
        {
            var controlPlanItemIDs = plan.GetAllItems().Select(item => item.ID).ToList();
            ViewModel.ControlPlanItemIDs = selectedControlPlanItemIDs ?? controlPlanItemIDs;
        }

        /// <summary>
        /// The picker offers the task type only when the plan type is InspectionPlan.
        /// </summary>
        void SelectType()
        {
            FilterUtilities.ShowSelectRegistrationTypePage(ViewModel.RegistrationType, result =>
            {
                ViewModel.RegistrationType = result.SelectedItems;
            }, showTaskType: ViewModel.ControlPlanRegistrationFilter.PlanType == ControlPlanTypeEnum.InspectionPlan);
        }

        /// <summary>
        /// Site walk mode shows a From and a To date. Each entry is also given the other date's
        /// property name. The bounds come from the current values, so From cannot pass the To date
        /// and To cannot precede the From date as they stood when the section was built.
        /// </summary>
        List<FormSection> GetSiteWalkCaptureItems()
        {
            var formSections = new List<FormSection>
            {
                new FormSection
                {
                    Children =
                    {
                        new SiteWalkDateFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.SiteWalkFromDate), toDatePropertyName: nameof(RegistrationFilterMainViewModel.SiteWalkToDate))
                        {
                            Label = L.T("From"),
                            MaximumDate = ViewModel.SiteWalkToDate
                        },
                        new SiteWalkDateFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.SiteWalkToDate), fromDatePropertyName: nameof(RegistrationFilterMainViewModel.SiteWalkFromDate))
                        {
                            Label = L.T("To"),
                            MinimumDate = ViewModel.SiteWalkFromDate
                        }
                    }
                },
                GetClearFilterRegistrationSection(ViewModel.ClearSiteWalkFilter)
            };
            return formSections;
        }

        /// <summary>
        /// Builds the capture-type entries, keeps them in fields for in-place checkmark updates,
        /// and adds room, zone and reset.
        /// </summary>
        List<FormSection> GetCaptureItems()
        {
            PhotoAlbumEntry = new NavigateFormEntry
            {
                Label = L.T("Photo album"),
                CellAccessory = ViewModel.IsPhotoAlbumSelected ? AccessoryType.Checkmark : AccessoryType.None,
                Image = "Photo.png",
                ImageTintColor = CalbedexColors.Gray,
                Clicked = () => SetSelectedCaptureType(CaptureTypeEnum.Photo)
            };

            Image360Entry = new NavigateFormEntry
            {
                Label = L.T("360 photo"),
                Image = "Photo360.png",
                ImageTintColor = CalbedexColors.Gray,
                CellAccessory = ViewModel.IsImage360Selected ? AccessoryType.Checkmark : AccessoryType.None,
                Clicked = () => SetSelectedCaptureType(CaptureTypeEnum.Image360)
            };

            var formSections = new List<FormSection>
            {
                new FormSection
                {
                    Children =
                    {
                        Image360Entry,
                        PhotoAlbumEntry
                    }
                },
                GetZoneAndRoomFilterSection(),
                GetClearFilterRegistrationSection(ClearCaptureFilter)
            };
            return formSections;
        }

        /// <summary>
        /// Flips one capture type and updates only that entry's checkmark. The new value is true
        /// when CaptureFilter is null or its CapturePhotoTypes lack the type. For example, if Photo
        /// is in the list, IsPhotoAlbumSelected becomes false and the checkmark is removed.
        /// </summary>
        void SetSelectedCaptureType(CaptureTypeEnum type)
        {
            if (type == CaptureTypeEnum.Photo)
            {
                ViewModel.IsPhotoAlbumSelected = ViewModel.CaptureFilter?.CapturePhotoTypes.Contains(type) != true;
                PhotoAlbumEntry.CellAccessory = ViewModel.IsPhotoAlbumSelected ? AccessoryType.Checkmark : AccessoryType.None;
                return;
            }
            ViewModel.IsImage360Selected = ViewModel.CaptureFilter?.CapturePhotoTypes.Contains(type) != true;
            Image360Entry.CellAccessory = ViewModel.IsImage360Selected ? AccessoryType.Checkmark : AccessoryType.None;
        }

        /// <summary>
        /// Resets the capture filter and rebuilds the sections so the checkmarks show the cleared
        /// state.
        /// </summary>
        void ClearCaptureFilter()
        {
            ViewModel.ClearCaptureFilter();
            SetListItems();
        }

        /// <summary>
        /// Binds the search box to the named view model property, which is TaskSearchText for tasks
        /// and FormSearchText for forms.
        /// </summary>
        FormSection GetSearchTextFormEntry(string searchTextPropertyName)
        {
            var formSection = new FormSection
            {
                Children =
                {
                    new TextFormEntry(ViewModel, searchTextPropertyName)
                    {
                        Label = L.T("Enter search terms"),
                        IsTitle = true,
                        ShowClearButton = true,
                        AutoCorrect = false
                    }
                }
            };
            return formSection;
        }

        /// <summary>
        /// The section is built with the ShowChecklistStatus property name. Its two toggles are
        /// bound directly to the started and completed flags that HasStatusFilter checks.
        /// </summary>
        FormSection GetChecklistStatusSection()
        {
            var formSection = new FormSection(ViewModel, nameof(RegistrationFilterMainViewModel.ShowChecklistStatus))
            {
                Children =
                {
                    new BoolFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ShowStartedChecklists))
                    {
                        Label = L.T("Include started (checklists)", "Include started"),
                        Image = "RegistrationDot.png",
                        ImageTintColor = CalbedexColors.Orange
                    },
                    new BoolFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ShowCompletedChecklists))
                    {
                        Label = L.T("Include completed (checklists)", "Include completed"),
                        Image = "RegistrationDot.png",
                        ImageTintColor = CalbedexColors.Green
                    }
                }
            };
            return formSection;
        }

        /// <summary>
        /// Returns an empty section when statuses are not shown, leaving
        /// ControlPlanRegistrationStatusEntries as it was. Otherwise it makes one toggle per
        /// default status for the plan type, switched on when the filter already contains that
        /// status.
        /// </summary>
        FormSection GetRegistrationStatusSection()
        {
            if (!ViewModel.ShowControlPlanRegistrationStatus)
            {
                return new FormSection();
            }

            ControlPlanRegistrationStatusEntries = new FormSection();

            foreach (var status in RegistrationUtilities.GetDefaultCombinedCheckStatusFilter(ViewModel.ControlPlanRegistrationFilter.PlanType))
            {
                var enabled = ViewModel.ControlPlanRegistrationFilter.Contains(status);

                var formEntry = new BoolFormEntry
                {
                    Label = RegistrationUtilities.CombinedCheckToStringWithIncludeText(status),
                    Image = "RegistrationDot.png",
                    ImageTintColor = RegistrationUtilities.IconColor(status),
                    Value = enabled,
                    DataObject = status
                };

                ControlPlanRegistrationStatusEntries.Children.Add(formEntry);
                formEntry.ValueChanged += ControlPlanStatusBoolFormEntry_ValueChanged;
            }
            return ControlPlanRegistrationStatusEntries;
        }

        /// <summary>
        /// DataObject holds the status, and the filter is updated for that status alone.
        /// </summary>
        void ControlPlanStatusBoolFormEntry_ValueChanged(object sender, bool enable)
        {
            var filter = (CombinedCheckStatusEnum)((FormEntry)sender).DataObject;
            ViewModel.ControlPlanRegistrationFilter.UpdateFilter(enable, filter);
        }

        /// <summary>
        /// Room and zone entries, shared by the form and capture sections.
        /// </summary>
        FormSection GetZoneAndRoomFilterSection()
        {
            return new FormSection
            {
                Children =
                {
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.RoomNames), nameof(RegistrationFilterMainViewModel.ShowRoom))
                    {
                        Label = L.T("Room"),
                        Clicked = SelectRoom
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(RegistrationFilterMainViewModel.ZoneNames), nameof(RegistrationFilterMainViewModel.ShowZone))
                    {
                        Label = L.T("Zone"),
                        Clicked = SelectZone
                    }
                }
            };
        }

        /// <summary>
        /// Every mode ends with this reset button. The action passed in decides which filter it
        /// clears and whether the sections are rebuilt.
        /// </summary>
        FormSection GetClearFilterRegistrationSection(Action clear)
        {
            return new FormSection
            {
                Children =
                {
                    new ButtonFormEntry
                    {
                        Value = L.T("Reset filter"),
                        TextColor = Color.Red,
                        Clicked = clear
                    }
                }
            };
        }

        /// <summary>
        /// Used by both the form and control plan modes. It rebuilds the sections after clearing so
        /// the entries show the reset values.
        /// </summary>
        void ClearRegistrationFilterHandler()
        {
            ViewModel.ClearRegistrationFilter();
            SetListItems();
        }

        /// <summary>
        /// The picker's initial selection type always comes from RegistrationFilter. The result is
        /// written to the filter that matches the mode: ChecklistFilter for forms,
        /// ControlPlanRegistrationFilter for inspection and test plans, and RegistrationFilter
        /// otherwise.
        /// </summary>
        void SelectZone()
        {
            var selectionType = ViewModel.RegistrationFilter.ZoneSelectionType;
            ZoneUtilities.ShowSelectZonePage(ViewModel.Zones, selectionType, filterResultZones =>
            {
                switch (ViewModel.RegistrationMode)
                {
                    case RegistrationMode.Form:
                        ViewModel.ChecklistFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
                        break;
                    case RegistrationMode.InspectionPlan:
                    case RegistrationMode.TestPlan:
                        ViewModel.ControlPlanRegistrationFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
                        break;
                    default:
                        ViewModel.RegistrationFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
                        break;
                }
                ViewModel.Zones = filterResultZones.SelectedItems;
            });
        }

        /// <summary>
        /// Writes the mode and the checklist, control plan, capture and site walk filters to the
        /// project settings, then saves them in one call.
        /// </summary>
        void SaveSettings()
        {
            ProjectCache.Instance.Settings.RegistrationMode = ViewModel.RegistrationMode;
            ProjectCache.Instance.Settings.SetChecklistFilter(ViewModel.ChecklistFilter);
            ProjectCache.Instance.Settings.SetControlPlanRegistrationFilter(ViewModel.ControlPlanRegistrationFilter);
            ProjectCache.Instance.Settings.SetCaptureFilter(ViewModel.CaptureFilter);
            ProjectCache.Instance.Settings.SetSiteWalkFilter(ViewModel.SiteWalkFilter);
            ProjectCache.Instance.Settings.Save();
        }

        /// <summary>
        /// Only the checklist flags count here, so this check is meaningful only in form mode.
        /// </summary>
        bool HasStatusFilter()
        {
            return ViewModel.ShowStartedChecklists || ViewModel.ShowCompletedChecklists;
        }

        /// <summary>
        /// Works out at most one warning for the current mode and asks the user to continue or
        /// cancel. It returns false only when the user cancels, and true when there is nothing to
        /// warn about or the user continues.
        /// </summary>
        async Task<bool> CanProceed()
        {
            var message = default(string);

            var hasForms = ViewModel.ChecklistIdentifiers?.Any() == true;
            var hasControlPlanItems = ViewModel.ControlPlanItemIDs?.Any() == true;

            var hasStatusFilter = false;

            switch (ViewModel.RegistrationMode)
            {
                case RegistrationMode.Task:
                    if (!ViewModel.TaskFilter.Filters.Any() && !ViewModel.TaskFilter.IncludeDrafts)
                    {
                        message = L.T("Select one or more folders to show tasks on the drawing.");
                    }
                    break;
                case RegistrationMode.Form:
                    // Only form mode also requires a status. A missing status overrides the
                    // missing-forms message, so with no forms and no statuses the user sees the
                    // status warning.
                    hasStatusFilter = true;
                    if (!hasForms)
                    {
                        message = L.T("Select one or more forms to show them on the drawing.");
                    }
                    break;
                case RegistrationMode.InspectionPlan:
                    if (!hasControlPlanItems)
                    {
                        message = L.T("Select an inspection plan to show it on the drawing.");
                    }
                    break;
                case RegistrationMode.TestPlan:
                    if (!hasControlPlanItems)
                    {
                        message = L.T("Select one or more test plan types to show them on the drawing.");
                    }
                    break;
                case RegistrationMode.CapturePhotos:
                    if (!ViewModel.IsImage360Selected && !ViewModel.IsPhotoAlbumSelected)
                    {
                        message = L.T("Select one or more photo types to show them on the drawing.");
                    }
                    break;
                // Site walk mode never warns.
                case RegistrationMode.CaptureSiteWalk:
                    break;
                default:
                    // Any mode without a case here throws, naming the mode.
                    throw new NotImplementedException($"RegistrationFilterMainPage.CanProceed() needs to implement {Enum.GetName(typeof(RegistrationMode), ViewModel.RegistrationMode)}");
            }

            if (hasStatusFilter && !HasStatusFilter())
            {
                message = L.T("Select one or more statuses to show them on the drawing.");
            }

            // With no message, no dialog is shown and the method returns true.
            if (!string.IsNullOrWhiteSpace(message))
            {
                var ok = await DisplayAlert(L.T("Continue without a filter?"), message, L.T("Continue without filter"), L.T("Cancel"));
                if (!ok)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validation runs first, then settings are saved, and only then is FilterSelected raised,
        /// so listeners see the saved settings. Being async void, any exception here cannot be
        /// observed by the toolbar command or the back button that call it.
        /// </summary>
        async void OKHandler()
        {
            var canProceed = await CanProceed();
            if (!canProceed)
            {
                return;
            }

            SaveSettings();
            FilterSelected?.Invoke(this, ViewModel.RegistrationMode);
        }
    }
}
