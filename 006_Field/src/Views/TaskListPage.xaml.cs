/*
 * Shows a filterable task list driven by a TaskListViewModel, built from a folder, a custom
 * filter, or a room, zone or 3D-element scope. The constructor wires two cache events, builds the
 * toolbar and the filter bar, and then loads the list. Each filter-bar button opens a picker whose
 * callback writes into ViewModel.TaskFilter, after which RefreshFilter reapplies the filter and
 * rebuilds the buttons so their badges match. A tapped item raises ItemSelected in selection mode,
 * opens the task, or, for a queued outbox entry, opens its pending action page or shows an alert.
 * DisposePage removes the cache subscriptions made in the constructor.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    public partial class TaskListPage : ExtendedContentPage
    {
        /// <summary>
        /// Raised only in selection mode, when a non-outbox TaskCompactItem is tapped; the list
        /// selection is then cleared, and the resulting null selection passes through
        /// OnItemSelected without matching either type test.
        /// </summary>
        public event EventHandler<TaskCompactItem> ItemSelected;

        /// <summary>
        /// Member names double as GroupButtonItem IDs through nameof, and
        /// FilterButtonGroup_OnButtonClicked turns an ID back into a member with Enum.Parse, so
        /// every button ID must match a member name exactly.
        /// </summary>
        private enum FilterButtonType
        {
            Zone,
            WorkPackage,
            Workflow,
            Responsible,
            Type,
            Building,
            MoreFilters,
            Level,
            Room
        }

        public TaskListViewModel ViewModel;

        /// <summary>
        /// The template swap and the ShowMoreButton change both touch TaskView, so they must come
        /// after InitializeComponent; Update runs last, once the toolbar and filter bar exist.
        /// </summary>
        public TaskListPage(TaskListViewModel viewModel)
        {
            ViewModel = viewModel;
            this.SetViewModel(this.ViewModel);

            InitializeComponent();

            // Set data template if sold unit
            if (UserData.SoldUnitID > 0)
            {
                ChangeTaskViewDataTemplateToSoldUnitStyle();
            }

            // Both handlers are removed in DisposePage; without that, the long-lived ProjectCache
            // instance would keep referencing this page.
            ProjectCache.Instance.TaskConfiguration.StatusChanged += TaskConfiguration_StatusChanged;
            ProjectCache.Instance.Bim.CacheChanged += Bim_CacheChanged;

            if (ViewModel.IsSelectionMode)
            {
                // Setting the property on the item template affects every cell created from it, so
                // in selection mode a tap only picks an item. If the sold-unit template was chosen
                // above, that template is the one changed.
                TaskView.ItemTemplate.SetValue(TaskViewCell.ShowMoreButtonProperty, false);
            }

            SetupToolbarItems();
            SetupFilterButtonGroup();
            Update();
        }

        /// <summary>
        /// Convenience constructors that build the view model and then run the full setup in the
        /// main constructor.
        /// </summary>
        public TaskListPage(APP_TaskFolder folder) : this(new TaskListViewModel(folder))
        {
        }

        public TaskListPage(APP_CustomTaskFilter customFilter) : this(new TaskListViewModel(customFilter))
        {
        }

        /// <summary>
        /// The factory methods give the view model a fixed room, zone or element scope; everything
        /// else is the same as the folder case.
        /// </summary>
        public static TaskListPage CreateForRoom(string pageTitle, string roomName, string roomExternalID, int baseBuildingID)
        {
            return new TaskListPage(TaskListViewModel.CreateForRoom(pageTitle, roomName, roomExternalID, baseBuildingID));
        }

        public static TaskListPage CreateForZone(string pageTitle, string zoneName, int baseBuildingID)
        {
            return new TaskListPage(TaskListViewModel.CreateForZone(pageTitle, zoneName, baseBuildingID));
        }

        /// <summary>
        /// Return a TaskListPage for given elementUniqueID
        /// </summary>
        /// <param name="elementUniqueID">3D element in the current bim element cache</param>
        public static TaskListPage CreateForElement3D(string pageTitle, string elementUniqueID, int baseBuildingID)
        {
            return new TaskListPage(TaskListViewModel.CreateForElement3D(pageTitle, elementUniqueID, baseBuildingID));
        }

        private void Update()
        {
            ViewModel.Update(true, null);
        }

        private void SetupToolbarItems()
        {
            // The list is rebuilt from scratch on each call, so this method can run again whenever
            // the task configuration status changes. Each button appears only when its view model
            // flag is set.
            List<ExtendedToolbarItem> toolbarItems = new List<ExtendedToolbarItem>();

            if (ViewModel.ShowComposeButton)
            {
                toolbarItems.Add(new ExtendedToolbarItem
                {
                    IconImageSource = "Plus.png",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0,
                    Command = new ClickCommand(ShowComposePage)
                });
            }

            if (ViewModel.ShowDrawingButton)
            {
                toolbarItems.Add(new ExtendedToolbarItem
                {
                    Text = L.T("Show on drawing"),
                    Order = ToolbarItemOrder.Secondary,
                    Command = new ClickCommand(ShowOnDrawing)
                });
            }

            if (ViewModel.ShowPrepareForOfflineButton)
            {
                toolbarItems.Add(new ExtendedToolbarItem
                {
                    Text = L.T("Prepare for offline"),
                    Order = ToolbarItemOrder.Secondary,
                    Command = new ClickCommand(Download)
                });
            }

            if (ViewModel.ShowCancelButton)
            {
                // The cancel button pops the modal stack, which only makes sense when the page was
                // pushed modally.
                ExtendedToolbarItem cancelToolbarButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(() =>
                {
                    Navigation.PopModalAsyncFixed();
                    return;
                }));

                toolbarItems.Add(cancelToolbarButton);
            }

            this.SetToolbarItems(toolbarItems);
        }

        /// <summary>
        /// Use resources/templates from XAML to get data template to be used on each list item based on their IssueType     
        /// </summary>
        private void ChangeTaskViewDataTemplateToSoldUnitStyle()
        {
            TaskView.ItemTemplate = Resources["SoldUnitIssueDataTemplate"] as DataTemplate;
        }

        private void SetupFilterButtonGroup()
        {
            // Zero gives null instead of "0", so an unused filter carries no badge text; a count
            // of 3 gives "3".
            string CountToBadge(int count) => count == 0 ? null : count.ToString();

            // With filters disabled, the filter area and its hairline are hidden and no buttons
            // are built.
            if (!ViewModel.ShowFilters)
            {
                FilterContentView.IsVisible = false;
                FilterHairline.IsVisible = false;
                return;
            }

            // The first four buttons appear whenever filters are shown; "More filters" has only an
            // icon and opens the full filter page.
            List<GroupButtonItem> buttons = new List<GroupButtonItem>
            {
                new GroupButtonItem
                {
                    Image = "FilterSmall.png",
                    ID = nameof(FilterButtonType.MoreFilters),
                },
                new GroupButtonItem
                {
                    Text = L.T("Work package"),
                    ID = nameof(FilterButtonType.WorkPackage),
                    Badge = CountToBadge(ViewModel.TaskFilter.WorkPackageCount)
                },
                new GroupButtonItem
                {
                    Text = L.T("Workflow"),
                    ID = nameof(FilterButtonType.Workflow),
                    Badge = CountToBadge(ViewModel.TaskFilter.WorkflowCount)
                },
                new GroupButtonItem
                {
                    Text = L.T("Responsible"),
                    ID = nameof(FilterButtonType.Responsible),
                    Badge = CountToBadge(ViewModel.TaskFilter.ResponsibleCount)
                }
            };

            // Only show "Type"-filter if we have more than one report. 
            if (TaskUtilities.MoreThanOneTemplateAvailable())
            {
                buttons.Add(new GroupButtonItem
                {
                    Text = L.T("Type"),
                    ID = nameof(FilterButtonType.Type),
                    Badge = CountToBadge(ViewModel.TaskFilter.TypeCount)
                });
            }

            //Adding buildings
            if (!ViewModel.IsFilterZoneLocked)
            {
                // Buildings filter
                if (!ViewModel.IsFilterBuildingLocked && ProjectCache.Instance.Bim.Buildings?.Count() > 1)
                {
                    // Added only when the building filter isn't locked and the BIM cache has more
                    // than one building; a null Buildings list makes the comparison false. The
                    // badge is "1" for any selection type other than ShowAll, because the filter
                    // holds a single building.
                    buttons.Add(new GroupButtonItem()
                    {
                        Text = FilterUtilities.GetLocationBuildingOrAreaLabel(),
                        ID = nameof(FilterButtonType.Building),
                        Badge = ViewModel.TaskFilter.BuildingSelectionType != FilterSelectionType.ShowAll ? "1" : null,
                    });
                }

                // Zone filter
                if (ViewModel.TaskFilter.BuildingSelectionType != FilterSelectionType.ShowAllWithout)
                {
                    // The zone button is skipped when buildings are set to show-all-without. It is
                    // also skipped when the selected building is a map, unless the project is
                    // infrastructure, and it needs at least one configured zone layer.
                    if (!(ViewModel.TaskFilter.Building?.IsMap == true) ||
                        UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure)
                    {
                        if (ProjectCache.Instance.ProjectConfiguration.ZoneLayers?.Any() == true)
                        {
                            buttons.Add(
                                new GroupButtonItem()
                                {
                                    Text = L.T("Zone"),
                                    ID = nameof(FilterButtonType.Zone),
                                    Badge = CountToBadge(ViewModel.TaskFilter.ZoneCount)
                                }
                            );
                        }
                    }
                }

                //Adding levels
                if (ViewModel.TaskFilter.Building?.Building != null)
                {
                    //TaskFilter.LevelCount - indicator of selected items for the badge
                    buttons.Add(
                           new GroupButtonItem()
                           {
                               Text = L.T("Level"),
                               ID = nameof(FilterButtonType.Level),
                               Badge = CountToBadge(ViewModel.TaskFilter.LevelCount)
                           }
                           );

                    // The Level button (added just above) appears whenever a concrete building is
                    // selected. The Room button also needs a level selection type other than
                    // show-all-without and room data for that building.
                    if (ViewModel.TaskFilter.LevelSelectionType != FilterSelectionType.ShowAllWithout)
                    {
                        // True when some room entry of the building has rooms and is on the
                        // selected level, or on any level if none is selected. For example,
                        // selecting level 2 where only level 1 has rooms gives false, and the Room
                        // button is hidden. Null Rooms also gives false.
                        bool currentBuildingHasLevels =
                            ProjectCache.Instance.Bim.GetBuildingData(ViewModel.TaskFilter.Building.Building.BaseID).Rooms?
                                .Any(roomData =>
                                    (ViewModel.TaskFilter.Level == null || ViewModel.TaskFilter.Level.ID == roomData.LevelID) &&
                                    roomData?.HasRooms == true) == true;

                        if (currentBuildingHasLevels)
                        {
                            buttons.Add(
                                new GroupButtonItem()
                                {
                                    Text = L.T("Room"),
                                    ID = nameof(FilterButtonType.Room),
                                    Badge = CountToBadge(ViewModel.TaskFilter.RoomCount)
                                }
                            );
                        }
                    }
                }
            }

            // The whole button set is replaced, so the badges always reflect the filter at the
            // moment of the call.
            FilterButtonGroup.Buttons = buttons;
        }

        /// <summary>
        /// An async void command handler: a null page from GetNewRegistrationPage ends it silently.
        /// Otherwise the page gets a callback that may open a drawing once the registration is
        /// sent.
        /// </summary>
        private async void ShowComposePage()
        {
            Analytics.TrackEvent("Registration", "New", "TaskListPage");

            //Get page without BimSelection
            var composePage = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task, null);

            if (composePage != null)
            {
                ((IComposePage)composePage).RegistrationSentCallback = GoToDrawingAfterRegistration;

                await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composePage));
            }
        }

        private void GoToDrawingAfterRegistration(RegistrationSentResult result)
        {
            // When no drawing comes back for the sent registration, the user stays on the list.
            DrawingPage drawingPage = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
            if (drawingPage != null)
            {
                Navigation.PushAsyncFixed(drawingPage);
            }
        }

        private void ShowOnDrawing()
        {
            Analytics.TrackEvent("Registration", "Show on drawing", "TaskListPage");

            // The current filter is turned into a BimSelection for the tree page, together with
            // the view model's GetCount method.
            BimSelection selection = ViewModel.TaskFilter.GetSelection();
            var page = new DrawingSelectionTreePage(GotDrawing, selection, Mode.ViewRegistrations, ViewModel.GetCount);
            Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
        }

        /// <summary>
        /// Called by the tree page with the chosen selection. The tree modal is closed before the
        /// drawing is pushed onto the normal stack.
        /// </summary>
        private void GotDrawing(BimSelection selection)
        {
            Navigation.PopModalAsyncFixed();

            // A clone is used, so fitting the rooms to the selection's level and removing location
            // filtering affect only the drawing, not this list's filter.
            TaskFilter filter = (TaskFilter)ViewModel.TaskFilter.Clone();
            filter.UpdateRoomsFromLevel(selection);
            filter.RemoveLocationFiltering();
            DrawingPage page = new DrawingPage(filter, selection, true, true);
            Navigation.PushAsyncFixed(page);
        }

        private async void OpenFilter()
        {
            // The filter page gets a clone, so its edits reach the list only through
            // FilterSelected; a null Filter gives null here.
            TaskFilterMainPage filterPage = new TaskFilterMainPage(
                ViewModel.Filter?.Clone() as TaskFilter,
                ViewModel.Folder, ViewModel.IsFilterZoneLocked, ViewModel.IsFilterBuildingLocked,
                TaskUtilities.GetDistinctResponsibleIDs(ViewModel.UngroupedItems));

            filterPage.FilterSelected += TaskFilterMainPage_OnFilterSelected;
            filterPage.Popped += TaskFilterMainPage_OnPopped;

            await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(filterPage));
        }

        /// <summary>
        /// Detaches both handlers when the filter page is popped, so the closed page holds no
        /// references to this one.
        /// </summary>
        private void TaskFilterMainPage_OnPopped(object sender, EventArgs e)
        {
            var page = (TaskFilterMainPage)sender;
            page.FilterSelected -= TaskFilterMainPage_OnFilterSelected;
            page.Popped -= TaskFilterMainPage_OnPopped;
        }

        /// <summary>
        /// Applies the chosen filter, marks tasks as changed for drawings, rebuilds the badges, and
        /// then closes the filter modal.
        /// </summary>
        private void TaskFilterMainPage_OnFilterSelected(object sender, TaskFilter filter)
        {
            ViewModel.Filter = filter;
            DrawingUtilities.SetTasksChanged();
            SetupFilterButtonGroup();
            this.Navigation.PopModalAsyncFixed();
        }

        private void FilterButtonGroup_OnButtonClicked(object sender, GroupButtonItem item)
        {
            if (item == null)
            {
                return;
            }

            Analytics.TrackEvent("FilterBar", item.ID, "TaskListPage");
            // Clearing the selected ID makes each button act as a one-off action rather than a
            // toggle.
            FilterButtonGroup.SelectedButtonID = null;

            // Enum.Parse throws if the ID isn't a member name; the IDs built in
            // SetupFilterButtonGroup all come from nameof.
            switch ((FilterButtonType)Enum.Parse(typeof(FilterButtonType), item.ID))
            {
                case FilterButtonType.Zone:
                    // Each case follows the same pattern: pass the current values, write the
                    // picker result into TaskFilter in a callback, and pass RefreshFilter as the
                    // follow-up.
                    ZoneUtilities.ShowSelectZonePage(
                        ViewModel.TaskFilter.Zones, ViewModel.TaskFilter.ZoneSelectionType,
                        (filterResultZones) =>
                        {
                            ViewModel.TaskFilter.ZoneSelectionType = filterResultZones.FilterSelectionType;
                            ViewModel.TaskFilter.Zones = filterResultZones.SelectedItems;
                        }, RefreshFilter);
                    break;

                case FilterButtonType.WorkPackage:
                    TaskUtilities.ShowSelectWorkPackagePage(
                        ViewModel.TaskFilter.WorkPackages,
                        (filterResultWorkPackages) =>
                        {
                            ViewModel.TaskFilter.SetWorkPackages(filterResultWorkPackages.SelectedItems);
                        }, RefreshFilter);
                    break;

                case FilterButtonType.Workflow:
                    TaskUtilities.ShowWorkflowFilterPage(
                        ViewModel.TaskFilter,
                        (filterResultWorkflows) =>
                        {
                            ViewModel.TaskFilter.SetWorkflows(filterResultWorkflows.SelectedItems);
                        }, RefreshFilter);
                    break;

                case FilterButtonType.Responsible:
                    TaskUtilities.ShowResponsibleFilterPage(
                        TaskUtilities.GetDistinctResponsibleIDs(ViewModel.UngroupedItems), ViewModel.TaskFilter,
                        (filterResultResponsible) =>
                        {
                            ViewModel.TaskFilter.Responsible = filterResultResponsible.SelectedItems;
                        }, RefreshFilter);
                    break;

                case FilterButtonType.Type:
                    TaskUtilities.ShowSelectTaskTypePage(
                        ViewModel.TaskFilter.Templates,
                        (filterResultTemplates) =>
                        {
                            ViewModel.TaskFilter.Templates = filterResultTemplates.SelectedItems;
                        }, RefreshFilter);
                    break;

                case FilterButtonType.Building:
                    FilterUtilities.ShowSelectBuildingPage(ViewModel.TaskFilter.Building, ViewModel.TaskFilter.BuildingSelectionType, (filterResultBuildings) =>
                    {
                        ViewModel.TaskFilter.BuildingSelectionType = filterResultBuildings.FilterSelectionType;
                        // Only the first selected building is kept, and rooms are reset because
                        // they belonged to the previous building.
                        ViewModel.TaskFilter.Building = filterResultBuildings.SelectedItems?.FirstOrDefault();
                        ViewModel.TaskFilter.ResetRoom();
                    }, RefreshFilter);
                    break;

                case FilterButtonType.Level:
                    FilterUtilities.ShowSelectLevelPage(
                        ViewModel.TaskFilter.Level, ViewModel.TaskFilter.Building?.Building, ViewModel.TaskFilter.LevelSelectionType,
                        (filterResultLevel) =>
                        {
                            ViewModel.TaskFilter.LevelSelectionType = filterResultLevel.FilterSelectionType;
                            ViewModel.TaskFilter.Level = filterResultLevel.SelectedItems?.FirstOrDefault();
                            // A level change recalculates the room selection from the new level.
                            ViewModel.TaskFilter.UpdateRoomsFromLevel();
                        }, RefreshFilter);
                    break;

                case FilterButtonType.Room:
                    FilterUtilities.ShowSelectRoomPage(
                        ViewModel.TaskFilter.Rooms, ViewModel.TaskFilter.Building?.Building,
                        ViewModel.TaskFilter.RoomSelectionType, ViewModel.TaskFilter.Level,
                        (filterResultRooms) =>
                        {
                            ViewModel.TaskFilter.RoomSelectionType = filterResultRooms.FilterSelectionType;
                            ViewModel.TaskFilter.Rooms = filterResultRooms.SelectedItems;
                        }, RefreshFilter);
                    break;

                case FilterButtonType.MoreFilters:
                    OpenFilter();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Use this at the end of all filter methods to ensure that filter is reapplied to task items
        /// </summary>
        private void RefreshFilter()
        {
            // The self-assignment runs the Filter setter again after TaskFilter was changed in
            // place by a picker callback; dropping it as a no-op would skip that step.
            ViewModel.Filter = ViewModel.Filter;
            DrawingUtilities.SetTasksChanged();
            SetupFilterButtonGroup();
        }

        private async void Download()
        {
            Analytics.TrackEvent("Registration", "Download", "TaskListPage");

            // The popup is driven by the view model's offline download view model; its Closed
            // handler removes itself.
            ActivityPopupPage popup = new ActivityPopupPage(ViewModel.GetOfflineDownloadViewModel(), true);
            popup.Closed += OfflineDownloadClosed;
            await Navigation.PushPopupAsyncFixed(popup);
        }

        private void OfflineDownloadClosed(object sender, ActivityPopupViewModelBase.ClosedEvent args)
        {
            // The handler is detached and the popups are dismissed on the main thread, since UI
            // navigation must run there whatever thread raises Closed.
            Device.BeginInvokeOnMainThread(() =>
            {
                (sender as ActivityPopupPage).Closed -= OfflineDownloadClosed;
                Navigation.PopAllPopupAsyncFixed();
            });
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            // Every text change is passed to the view model, so the list filters as the user
            // types.
            ViewModel.SetSearchText(args.NewTextValue);
        }

        // Event handler for SerchButtonPressed
        private void SearchButtonPressed(object sender, EventArgs e)
        {
            (sender as SearchBar).Unfocus();
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Outbox entries are tested first, so an item matching both type tests takes the
            // outbox path.
            if (TaskView.SelectedItem is OutboxTaskCompactItem outboxTaskCompactItem)
            {
                (Page pageToAttempt, string title, string message) = TaskUtilities.GetTaskActionPage(Outbox<TaskAction>.Instance.GetAction(outboxTaskCompactItem.Guid));
                // GetTaskActionPage yields either a page that resumes the queued action or a title
                // and message to show instead.
                if (pageToAttempt != null)
                {
                    Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(pageToAttempt));
                }
                else
                {
                    DisplayAlert(title, message, L.T("OK"));
                }
            }
            else if (TaskView.SelectedItem is TaskCompactItem item)
            {
                if (ViewModel.IsSelectionMode)
                {
                    // Invoke event handler for selected item
                    ItemSelected?.Invoke(this, item);
                    // Deselect item in list
                    TaskView.SelectedItem = null;
                    return;
                }
                // Outside selection mode the task opens normally; the selection is cleared in
                // OnAppearing when the user returns.
                TaskUtilities.ShowTask(this, item);
            }
        }

        /// <summary>
        /// Cache events may arrive off the UI thread, so rebuilding is marshalled to the main
        /// thread. Toolbar buttons depend on the task configuration status.
        /// </summary>
        private void TaskConfiguration_StatusChanged(object sender, bool e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupToolbarItems();
            });
        }

        /// <summary>
        /// Building and zone data from the BIM cache decide which filter buttons exist, so a cache
        /// change rebuilds the filter bar.
        /// </summary>
        private void Bim_CacheChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupFilterButtonGroup();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same item be tapped again after coming back. Both
            // outboxes are then fired without forcing, to push any queued task and checklist
            // actions.
            TaskView.SelectedItem = null;
            Outbox<TaskAction>.Instance.Fire(forceNow: false);
            Outbox<ChecklistAction>.Instance.Fire(forceNow: false);
        }

        public override string ToString()
        {
            return $"{base.ToString()} Filter={ViewModel.TaskFilter}";
        }

        protected override void DisposePage()
        {
            // Mirrors the constructor's subscriptions; StatusBar may be null here.
            ProjectCache.Instance.TaskConfiguration.StatusChanged -= TaskConfiguration_StatusChanged;
            ProjectCache.Instance.Bim.CacheChanged -= Bim_CacheChanged;
            StatusBar?.Dispose();
        }

        private void TaskViewCell_OnMoreButtonClicked(object sender, object selectedItem)
        {
            // The cast throws if the cell passes anything other than a TaskCompactItem.
            TaskCompactItem item = (TaskCompactItem)selectedItem;
            TaskUtilities.PerformTaskAction(ViewModel.ProjectID, this, item);
        }
    }
}
