/*
 * Shows a modal landing list for a zone, room or 3D element, split into info, registrations, test
 * plans, inspection plans and files groups. Subclasses fill the fields and call SetLandingData,
 * which copies counts and IDs from the landing data, builds the groups with GetGroups and hands
 * them to the view model. A tap goes through OnItemSelected to a navigation helper chosen by the
 * item's type or its Data. The connectivity event is subscribed in the constructor and the control
 * plan cache event in SetLandingData, and DisposePage removes both. The helpers near the end read
 * counts from list caches and add pending outbox actions to landing data before it is shown.
 */
using Common.Caching.Synchronization;
using Common.CommonViews;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Views
{
    /// <summary>
    /// Subclasses supply ShowElementInfo, ShowControlPlan and Update; Update is the reload that
    /// both a regained connection and a repeat appearance call.
    /// </summary>
    public abstract class LandingPage : SelectItemPage
    {
        /// <summary>
        /// Set from the landing data; when null, no Files group is built.
        /// </summary>
        protected List<APP_FileStoreFile> Files;
        protected List<APP_ControlPlan> ControlPlans;
        protected List<ControlPlanItemIDsTuple> ControlPlanItemIDs;
        /// <summary>
        /// Only read by the connectivity handler, where null makes a regained connection call
        /// Update.
        /// </summary>
        protected List<APP_PropertyGroup> Properties;

        /// <summary>
        /// Built in GetGroups with ToDictionary, which throws on a duplicate control plan ID;
        /// GetControlPlanItemIDs and GetControlPlanItemIDsInOutbox both group by that ID, so each
        /// produces one tuple per plan.
        /// </summary>
        protected Dictionary<int, List<int>> ControlPlanToItemIDs;

        /// <summary>
        /// Both lists are created once and changed in place by GetGroups across refreshes;
        /// InfoItems is filled only while it is still empty.
        /// </summary>
        protected List<ListItem> InfoItems = new List<ListItem>();
        protected List<ListItem> RegistrationItems = new List<ListItem>();
        /// <summary>
        /// Replaced as a whole on each rebuild and on each control plan cache change.
        /// </summary>
        protected List<ListItem> InspectionPlanItems;
        protected List<ListItem> TestPlanItems;

        /// <summary>
        /// Tasks and checklist counts shown as the registration rows' detail text.
        /// </summary>
        protected int TaskCount;
        protected int ChecklistCount;
        protected int ChecklistCompletedCount;

        protected APP_ViewLocation Location;

        /// <summary>
        /// Stays null unless the landing data gives both min and max X, and keeps its old value if
        /// later data has none.
        /// </summary>
        protected RalsaRo.Geometry2D.Double2? ZoomBoundingBoxMin;
        protected RalsaRo.Geometry2D.Double2? ZoomBoundingBoxMax;

        protected string DRofusURL;

        protected bool ShowProperties;
        protected string InfoSectionName;
        protected bool ShowRegistrations;
        protected bool OpenedWithQR;

        /// <summary>
        /// Keeps the first OnAppearing from calling Update, and decides whether
        /// HandleLoadRemoteDataException shows the generic error.
        /// </summary>
        protected bool IsFirstLoad = true;

        protected abstract void ShowElementInfo();
        protected abstract void ShowControlPlan(APP_ControlPlan controlPlan);
        protected abstract void Update();

        /// <summary>
        /// Wires the selection and connectivity handlers and a toolbar OK button that closes the
        /// modal page.
        /// </summary>
        protected LandingPage(string title, bool showRegistrations, bool openedWithQRCode) : base(title)
        {
            OpenedWithQR = openedWithQRCode;
            ShowRegistrations = showRegistrations;

            TopStatusBarEnabled = true;

            IsPresentationStyleModal = true;

            // Every row tap is dispatched by OnItemSelected.
            ItemSelected += OnItemSelected;

            // A static event, so the page stays subscribed until DisposePage removes the handler.
            ConnectivityUtilities.ConnectivityChanged += Current_ConnectivityChanged;

            // The page is shown modally, so OK pops the modal stack rather than the navigation
            // stack.
            SetToolbarItems(new ExtendedToolbarItem[]
            {
                new ExtendedToolbarItem()
                {
                    Text = L.T("OK"),
                    Priority = 1,
                    Order = ToolbarItemOrder.Primary,
                    Command = new ClickCommand(() =>
                    {
                        Navigation.PopModalAsyncFixed(true);
                    })
                }
            });
        }

        /// <summary>
        /// async void: callers cannot await it, and it returns early without touching the fields
        /// when the cache is not ready. In that case "No data" is shown only when offline; online,
        /// the error status gets null.
        /// </summary>
        protected virtual async void SetLandingData(APP_LandingData landingData)
        {
            var connected = await ProjectCache.Instance.Bim.IsCacheDataReady();
            if (connected == false)
            {
                IPlatformInfo appUtils = DependencyServiceFactory.AppUtils;
                bool internet = appUtils.IsInternetAvailable();
                ShowErrorStatus(internet ? null : L.T("No data"));
                return;
            }
            // Each assignment replaces the previous value, so a reload with fresh landing data
            // overwrites all counts and lists.
            Location = landingData.Location2;
            TaskCount = landingData.TaskCount;
            ChecklistCount = landingData.ChecklistCount;
            ChecklistCompletedCount = landingData.ChecklistCompletedCount;
            ControlPlanItemIDs = landingData.ControlPlanItemIDs;
            Files = landingData.Files;

            if (landingData.ZoomBoundingBoxMinX.HasValue && landingData.ZoomBoundingBoxMaxX.HasValue)
            {
                ZoomBoundingBoxMin = new RalsaRo.Geometry2D.Double2(landingData.ZoomBoundingBoxMinX.Value, landingData.ZoomBoundingBoxMinY.Value);
                ZoomBoundingBoxMax = new RalsaRo.Geometry2D.Double2(landingData.ZoomBoundingBoxMaxX.Value, landingData.ZoomBoundingBoxMaxY.Value);
            }

            // UpdateStatus runs after the collection is set, and an empty group list then shows
            // "No data".
            var groups = GetGroups();

            ViewModel.SetCollectionFromList(groups);

            UpdateStatus();
            if (groups.Count == 0)
            {
                ShowErrorStatus(L.T("No data"));
            }

            // SetLandingData can run more than once on a page, so the handler is removed before
            // being added again; without the removal each reload would add one more subscription
            // and one more refresh per cache change.
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged -= ControlPlanConfiguration_CacheChanged;
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged += ControlPlanConfiguration_CacheChanged;
        }

        /// <summary>
        /// Reloads only once properties are still missing and the internet is back; after a
        /// successful load Properties is set and later connectivity changes do nothing.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable() && Properties == null)
            {
                Update();
            }
        }

        /// <summary>
        /// Returns groups in a fixed order: info, registrations, test plans, inspection plans,
        /// files; a group is added only when its list has items. For example TaskCount 3,
        /// ChecklistCount 5 and ChecklistCompletedCount 2 give a Registrations group with Tasks "3"
        /// and Checklists "2/5".
        /// </summary>
        protected List<ViewModelSearchable<ListItem>.ItemGroup> GetGroups()
        {
            //Info
            if (!InfoItems.Any())
            {
                // The dRofus row needs both the active flag and a non-empty URL, because
                // ShowDRofusReport does nothing without the URL.
                if (DRofusUtilities.IsDRofusActive && !string.IsNullOrEmpty(DRofusURL))
                {
                    InfoItems.Add(new DrofusItem
                    {
                        Name = L.T("dRofus report"),
                        Navigate = true
                    });
                }

                if (ShowProperties)
                {
                    InfoItems.Add(new ElementInfoItem
                    {
                        Name = L.T("Properties"),
                        Navigate = true
                    });
                }

                // The location row is offered only for pages opened with a QR code that have a
                // location.
                if (OpenedWithQR && Location != null)
                {
                    InfoItems.Add(new LocationItem
                    {
                        Name = L.T("Location"),
                        Navigate = true
                    });
                }
            }

            // The Tasks row is kept in step with TaskCount: added when missing and positive,
            // detail updated when present and positive, removed when present and zero. Missing
            // with zero changes nothing.
            if (ShowRegistrations)
            {
                var existingTasksItem = RegistrationItems.FirstOrDefault(x => x is TaskRegistrationItem);
                if (existingTasksItem == null && TaskCount > 0)
                {
                    RegistrationItems.Add(new TaskRegistrationItem
                    {
                        Name = L.T("Tasks"),
                        Detail = TaskCount.ToString(),
                        Navigate = true
                    });
                }
                else if (existingTasksItem != null && TaskCount > 0)
                {
                    existingTasksItem.Detail = TaskCount.ToString();
                }
                else if (existingTasksItem != null && TaskCount == 0)
                {
                    RegistrationItems.Remove(existingTasksItem);
                }
            }

            // Same three cases for the Checklists row, with "completed/total" as detail, e.g. 0 of
            // 4 gives "0/4".
            if (ShowRegistrations)
            {
                var existingChecklistsItem = RegistrationItems.FirstOrDefault(x => x is ChecklistRegistrationItem);
                if (existingChecklistsItem == null && ChecklistCount > 0)
                {
                    RegistrationItems.Add(new ChecklistRegistrationItem
                    {
                        Name = L.T("Checklists"),
                        Detail = $"{ChecklistCompletedCount}/{ChecklistCount}",
                        Navigate = true
                    });
                }
                else if (existingChecklistsItem != null && ChecklistCount > 0)
                {
                    existingChecklistsItem.Detail = $"{ChecklistCompletedCount}/{ChecklistCount}";
                }
                else if (existingChecklistsItem != null && ChecklistCount == 0)
                {
                    RegistrationItems.Remove(existingChecklistsItem);
                }
            }

            //Control plans
            if (ShowRegistrations && ControlPlanItemIDs != null)
            {
                ControlPlanToItemIDs = ControlPlanItemIDs.ToDictionary(tuple => tuple.ControlPlanID, tuple => tuple.ControlPlanItemIDs);

                // Plans the configuration cache cannot find are dropped, so a row exists only for
                // plans known locally.
                ControlPlans = ControlPlanItemIDs
                    .Select(tuple => ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(tuple.ControlPlanID))
                    .Where(controlPlan => controlPlan != null)
                    .ToList();

                // Test and inspection plans are split by PlanType and sorted by name; plans of any
                // other type are shown in neither group.
                TestPlanItems = ControlPlans?
                    .Where(controlPlan => controlPlan.PlanType == ControlPlanTypeEnum.TestPlan)
                    .OrderBy(controlPlan => controlPlan.Name)
                    .Select(ToListItem)
                    .ToList();

                InspectionPlanItems = ControlPlans?
                    .Where(controlPlan => controlPlan.PlanType == ControlPlanTypeEnum.InspectionPlan)
                    .OrderBy(controlPlan => controlPlan.Name)
                    .Select(ToListItem)
                    .ToList();
            }

            //File Store files
            var filesItems = Files?
                .OrderBy(file => file.Filename)
                .Select(ToListItem)
                .ToList();

            //Create groups
            List<ViewModelSearchable<ListItem>.ItemGroup> groups = new List<ViewModelSearchable<ListItem>.ItemGroup>();
            // The info group takes its heading from InfoSectionName, which subclasses set.
            if (InfoItems?.Any() == true)
            {
                groups.Add(new ViewModelSearchable<ListItem>.ItemGroup(InfoItems)
                {
                    Name = InfoSectionName
                });
            }

            if (RegistrationItems?.Any() == true)
            {
                groups.Add(new ViewModelSearchable<ListItem>.ItemGroup(RegistrationItems)
                {
                    Name = L.T("Registrations")
                });
            }

            if (TestPlanItems?.Any() == true)
            {
                groups.Add(new ViewModelSearchable<ListItem>.ItemGroup(TestPlanItems)
                {
                    Name = L.T("Test plans")
                });
            }

            if (InspectionPlanItems?.Any() == true)
            {
                groups.Add(new ViewModelSearchable<ListItem>.ItemGroup(InspectionPlanItems)
                {
                    Name = L.T("Inspection plans")
                });
            }

            if (filesItems?.Any() == true)
            {
                groups.Add(new ViewModelSearchable<ListItem>.ItemGroup(filesItems)
                {
                    Name = L.T("Files")
                });
            }

            return groups;
        }

        /// <summary>
        /// Data carries the file itself so OnItemSelected can open it by type.
        /// </summary>
        protected static ListItem ToListItem(APP_FileStoreFile fileStoreFile)
        {
            return new ListItem
            {
                Name = fileStoreFile.Filename,
                Detail = fileStoreFile.Detail,
                Navigate = true,
                Data = fileStoreFile
            };
        }

        /// <summary>
        /// Control plan rows have an empty detail; Data carries the plan for ShowControlPlan.
        /// </summary>
        protected static ListItem ToListItem(APP_ControlPlan controlPlan)
        {
            return new ListItem
            {
                Name = controlPlan.Name,
                Detail = string.Empty,
                Navigate = true,
                Data = controlPlan
            };
        }

        /// <summary>
        /// Marker item types are matched first; any other item falls through to its Data, where a
        /// file or control plan is opened and any other value is ignored.
        /// </summary>
        private void OnItemSelected(object sender, ListItem listItem)
        {
            switch (listItem)
            {
                case null:
                    return;
                case DrofusItem _:
                    ShowDRofusReport();
                    return;
                case ElementInfoItem _:
                    ShowElementInfo();
                    return;
                case LocationItem _:
                    ShowLocation();
                    return;
                case TaskRegistrationItem _:
                    ShowTaskRegistrations();
                    return;
                case ChecklistRegistrationItem _:
                    ShowChecklistRegistrations();
                    return;
                default:
                    switch (listItem.Data)
                    {
                        case APP_FileStoreFile file:
                            ShowFile(file);
                            break;
                        case APP_ControlPlan controlPlan:
                            ShowControlPlan(controlPlan);
                            break;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// The zoom box is copied onto the selection as is, so it stays null when the landing data
        /// had none; the drawing page opens with the location locked.
        /// </summary>
        private async void ShowLocation()
        {
            BimSelection selection = BimSelection.From(Location);
            selection.ZoomBoundingBoxMin = ZoomBoundingBoxMin;
            selection.ZoomBoundingBoxMax = ZoomBoundingBoxMax;
            await Navigation.PushAsyncFixed(new DrawingPage(selection, Mode.ViewRegistrations, canChangeLocation: false));
        }
        
        /// <summary>
        /// Returns quietly without a URL. new Uri throws UriFormatException for a malformed
        /// address, which turns into an alert; the launch runs on the main thread and is not
        /// awaited here, so the selection is cleared at once.
        /// </summary>
        private void ShowDRofusReport()
        {
            if (string.IsNullOrEmpty(DRofusURL))
                return;

            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(DRofusURL));
                }
                catch (UriFormatException)
                {
                    await DisplayAlert(L.T("Error"), L.T("The dRofus report format is invalid. Please contact your project administrator."), L.T("OK"));
                }
            });

            if (SelectedItem != null)
            {
                SelectedItem = null;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        private async void ShowTaskRegistrations()
        {
            // Switches on the page's own concrete type; a landing page of any other type does
            // nothing on this tap.
            switch (this)
            {
                case ZoneLandingPage zoneLandingPage:
                    // If no zone matches the name, the ID is null and 0 is passed on.
                    int? buildingBaseID = ProjectCache.Instance.ProjectConfiguration.GetZoneByName(zoneLandingPage.ZoneName)?.BuildingBaseID;
                    await Navigation.PushAsyncFixed(TaskListPage.CreateForZone(ViewModel.PageTitle, zoneLandingPage.ZoneName, buildingBaseID.GetValueOrDefault()));
                    break;
                case RoomLandingPage roomLandingPage:
                    await Navigation.PushAsyncFixed(TaskListPage.CreateForRoom(ViewModel.PageTitle, roomLandingPage.RoomName, roomLandingPage.RoomExternalID, roomLandingPage.BuildingBaseID));
                    break;
                case Element3DLandingPage element3DLandingPage:
                    await Navigation.PushAsyncFixed(TaskListPage.CreateForElement3D(ViewModel.PageTitle, element3DLandingPage.ElementUniqueID, element3DLandingPage.BuildingBaseID));
                    break;
            }
        }

        private async void ShowChecklistRegistrations()
        {
            switch (this)
            {
                case ZoneLandingPage zoneLandingPage:
                    {
                        var zone = ProjectCache.Instance.ProjectConfiguration.GetZoneByName(zoneLandingPage.ZoneName);
                        int? buildingBaseID = zone?.BuildingBaseID;
                        // hasMesh is true only when the zone exists and its mesh has at least one
                        // position.
                        var hasMesh = zone?.LatLonZoneMesh?.Positions.Any() == true;
                        await Navigation.PushAsyncFixed(ChecklistListPage.CreateForZone(ViewModel.ProjectID, ViewModel.PageTitle, zoneLandingPage.ZoneName, buildingBaseID.GetValueOrDefault(), hasMesh));
                        break;
                    }
                case RoomLandingPage roomLandingPage:
                    await Navigation.PushAsyncFixed(ChecklistListPage.CreateForRoom(ViewModel.ProjectID, ViewModel.PageTitle, roomLandingPage.RoomName, roomLandingPage.RoomExternalID, roomLandingPage.BuildingBaseID));
                    break;
                case Element3DLandingPage element3DLandingPage:
                    await Navigation.PushAsyncFixed(ChecklistListPage.CreateForElement3D(ViewModel.ProjectID, ViewModel.PageTitle, element3DLandingPage.ElementUniqueID, element3DLandingPage.BuildingBaseID));
                    break;
            }
        }

        /// <summary>
        /// A gallery page gets a Closed handler so that closing it also pops it from the navigation
        /// stack.
        /// </summary>
        private async void ShowFile(APP_FileStoreFile file)
        {
            Page page = file.GetFilePage();
            if (page is GalleryPage galleryPage)
            {
                galleryPage.Closed += GalleryPage_Closed;
            }
            await Navigation.PushAsyncFixed(page);
        }

        /// <summary>
        /// Unsubscribes before popping so the handler runs once per gallery page; the cast throws
        /// if the sender is not a GalleryPage.
        /// </summary>
        private void GalleryPage_Closed(object sender, EventArgs e)
        {
            GalleryPage galleryPage = (GalleryPage)sender;
            galleryPage.Closed -= GalleryPage_Closed;
            Navigation.PopAsyncFixed();
        }

        /// <summary>
        /// For subclasses to attach to an ElementInfoPage's Popped event; it detaches itself and
        /// clears the selected row.
        /// </summary>
        protected void OnElementInfoPopped(object sender, EventArgs e)
        {
            ElementInfoPage popupPage = (ElementInfoPage)sender;
            popupPage.Popped -= OnElementInfoPopped;

            if (SelectedItem != null)
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Rebuilds the plan items from the stored IDs and refills the Test plans and Inspection
        /// plans groups found by heading. A group absent from the current list is not found, so its
        /// new items are not added here.
        /// </summary>
        private void ControlPlanConfiguration_CacheChanged(object sender, EventArgs e)
        {
            var returnList = ViewModel.GroupedItems;

            if (ControlPlanItemIDs != null)
            {
                ControlPlans = ControlPlanItemIDs
                    .Select(tuple => ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(tuple.ControlPlanID))
                    .Where(controlPlan => controlPlan != null)
                    .ToList();
            }

            TestPlanItems = ControlPlans?
                .Where(controlPlan => controlPlan.PlanType == ControlPlanTypeEnum.TestPlan)
                .OrderBy(controlPlan => controlPlan.Name)
                .Select(ToListItem)
                .ToList();

            InspectionPlanItems = ControlPlans?
                .Where(controlPlan => controlPlan.PlanType == ControlPlanTypeEnum.InspectionPlan)
                .OrderBy(controlPlan => controlPlan.Name)
                .Select(ToListItem)
                .ToList();

            if (TestPlanItems != null)
            {

                // The lookup uses the same heading text as GetGroups; if the two differ, the group
                // is not found and stays unchanged.
                var groupTest = returnList.FirstOrDefault(x => x.Name == L.T("Test plans"));
                groupTest?.Clear();
                foreach (ListItem item in TestPlanItems)
                {
                    groupTest?.Add(item);
                }
            }

            if (InspectionPlanItems != null)
            {
                var groupInspection = returnList.FirstOrDefault(x => x.Name == L.T("Inspection plans"));
                groupInspection?.Clear();
                foreach (ListItem item in InspectionPlanItems)
                {
                    groupInspection?.Add(item);
                }
            }

            // The existing grouped collection is passed back so the view model refreshes with the
            // refilled groups.
            ViewModel.SetCollectionFromList(returnList);
        }
        
        /// <summary>
        /// Poke(false) runs before the count is read, and a null task list counts as 0.
        /// </summary>
        protected async Task<int> GetTaskCount(TaskListCache taskListCache)
        {
            await taskListCache.Poke(false);
            return taskListCache.Tasks?.Count ?? 0;
        }

        /// <summary>
        /// Returns (total, completed), e.g. 6 checklists with 4 Completed give (6, 4); a null list
        /// gives (0, 0).
        /// </summary>
        protected async Task<(int, int)> GetChecklistCounts(ChecklistListCache checklistListCache)
        {
            await checklistListCache.Poke(false);
            int count = checklistListCache.Checklists?.Count ?? 0;
            int completedCount = checklistListCache.Checklists?.Count(checklist => checklist.Status == ChecklistStatusEnum.Completed) ?? 0;
            return (count, completedCount);
        }

        /// <summary>
        /// Drops registrations with ControlPlanID 0, then merges item IDs per plan without
        /// duplicates. For example, plan 7 with items [1,2] and plan 7 with [2,3] give one tuple 7
        /// → [1,2,3].
        /// </summary>
        protected async Task<List<ControlPlanItemIDsTuple>> GetControlPlanItemIDs(ControlPlanRegistrationListCache controlPlanRegistrationListCache)
        {
            await controlPlanRegistrationListCache.Poke(false);
            return (controlPlanRegistrationListCache.Registrations ?? new List<ControlPlanRegistrationCompactItem>())
                .Where(item => item.ControlPlanID != 0)
                .GroupBy(item => item.ControlPlanID)
                .Select(grouping => new ControlPlanItemIDsTuple
                {
                    ControlPlanID = grouping.Key,
                    ControlPlanItemIDs = grouping.SelectMany(x => x.ControlPlanItemIDs).Distinct().ToList()
                })
                .ToList();
        }

        /// <summary>
        /// Adds outbox actions with ObjectID 0 that match the predicate to the counts and plan IDs.
        /// For example, TaskCount 4 and two such task actions give 6.
        /// </summary>
        protected void AddOutboxItemsToLandingData(APP_LandingData landingData, Func<IFieldSyncAction, bool> predicate)
        {
            int taskAddedCountDifference = Outbox<TaskAction>.Instance.GetActions(action => action.ObjectID == 0 && predicate.Invoke(action)).Count;

            (int checklistAddedCountDifference, int checklistCompletedAddedCountDifference) = GetOutboxChecklistCounts(predicate);

            List<ControlPlanItemIDsTuple> controlPlanItemIDsToAdd = GetControlPlanItemIDsInOutbox(predicate);

            landingData.TaskCount += taskAddedCountDifference;
            landingData.ChecklistCompletedCount += checklistCompletedAddedCountDifference;
            landingData.ChecklistCount += checklistAddedCountDifference;

            // Existing plans get the new IDs appended and deduplicated, and new plans are
            // appended. For example, {7:[1,2]} plus {7:[2,5], 9:[4]} gives {7:[1,2,5], 9:[4]}. A
            // null or empty list is replaced by the outbox tuples.
            if (landingData.ControlPlanItemIDs?.Count > 0)
            {
                foreach (var tuple in controlPlanItemIDsToAdd)
                {
                    var item = landingData.ControlPlanItemIDs.FirstOrDefault(t => t.ControlPlanID == tuple.ControlPlanID);
                    if (item != null)
                    {
                        item.ControlPlanItemIDs.AddRange(tuple.ControlPlanItemIDs);
                        item.ControlPlanItemIDs = item.ControlPlanItemIDs.Distinct().ToList();
                    }
                    else
                    {
                        landingData.ControlPlanItemIDs.Add(tuple);
                    }
                }
            }
            else
            {
                landingData.ControlPlanItemIDs = controlPlanItemIDsToAdd;
            }
        }

        /// <summary>
        /// Counts only checklist actions with ControlPlanItemID 0; actions that name a plan item go
        /// to GetControlPlanItemIDsInOutbox. Closed actions count toward both values.
        /// </summary>
        private (int itemAddedCount, int completedAddedCount) GetOutboxChecklistCounts(Func<IFieldSyncAction, bool> predicate)
        {
            int checklistAddedCountDifference = Outbox<ChecklistAction>.Instance.GetActions(action => action.ObjectID == 0
                                                                                                       && action.ControlPlanItemID == 0
                                                                                                       && predicate.Invoke(action)).Count;

            int checklistCompletedAddedCountDifference = Outbox<ChecklistAction>.Instance.GetActions(action => action.ObjectID == 0
                                                                                                                && action.ControlPlanItemID == 0
                                                                                                                && action.Closed
                                                                                                                && predicate.Invoke(action)).Count;

            return (checklistAddedCountDifference, checklistCompletedAddedCountDifference);
        }

        /// <summary>
        /// Combines two outbox sources into plan → item ID tuples: checklist actions with a
        /// positive ControlPlanItemID, mapped to their plan through the configuration cache, and
        /// registration actions, which carry the plan ID and their item IDs.
        /// </summary>
        private List<ControlPlanItemIDsTuple> GetControlPlanItemIDsInOutbox(Func<IFieldSyncAction, bool> predicate)
        {
            //Retrieving control plan item IDs from outbox checklist actions
            IEnumerable<(int ControlPlanID, int ItemID)> actionItemIDs = Outbox<ChecklistAction>.Instance
                .GetActions(action => action.ObjectID == 0 && action.ControlPlanItemID > 0 && predicate.Invoke(action))
                .Select(action =>
                {
                    int controlPlanID = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(action.ControlPlanItemID).ID;
                    return (controlPlanID, action.ControlPlanItemID);
                });

            //Retrieving control plan item IDs from outbox registration actions
            var registrationActions = Outbox<ControlPlanRegistrationAction>.Instance
                .GetActions(action => action.ObjectID == 0 && predicate.Invoke(action))
                .ToList();

            IEnumerable<(int ControlPlanID, int ItemID)> registrationItemIDs = registrationActions
                .SelectMany(a => a.GetItemsIDs().Select(itemID => (a.ControlPlanID, itemID)));

            //Converting to control plan - item ID list, where control plan items are grouped by their control plan
            return actionItemIDs.Concat(registrationItemIDs)
                .GroupBy(tuple => tuple.ControlPlanID, tuple => tuple.ItemID)
                .Select(grouping => new ControlPlanItemIDsTuple
                {
                    ControlPlanID = grouping.Key,
                    ControlPlanItemIDs = grouping.SelectMany(itemID => YieldExtension.LYield(itemID)).Distinct().ToList()
                })
                .ToList();
        }

        /// <summary>
        /// Removes both handlers; the connectivity event is static and would otherwise keep this
        /// page alive and calling Update.
        /// </summary>
        protected override void DisposePage()
        {
            base.DisposePage();
            
            ConnectivityUtilities.ConnectivityChanged -= Current_ConnectivityChanged;
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged -= ControlPlanConfiguration_CacheChanged;
        }

        /// <summary>
        /// Update runs each time the page appears again, e.g. after a pushed page is popped, but
        /// not on the first appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!IsFirstLoad)
            {
                Update();
            }
            IsFirstLoad = false;
        }

        /// <summary>
        /// Invalid-input errors show their own message. Other errors show the generic status only
        /// on the first load, so later failures keep the content already shown, and every such
        /// error is reported.
        /// </summary>
        protected void HandleLoadRemoteDataException(Exception ex)
        {
            if (CalbedexUtil.IsInvalidUserInputException(ex, out string message))
            {
                ShowErrorStatus(null, message);
            }
            else
            {
                if (IsFirstLoad)
                {
                    ShowErrorStatus();
                }
                CrashReporting.ReportError(ex);
            }
        }
    }
}
