/*
 * Keeps one filter per registration mode (tasks, forms, test plans, inspection plans, capture
 * photos, site walks) and attaches the list cache that matches the current Mode. Setting Mode runs
 * SetMode, which swaps in a cache when the filter asks for different content. Cache events and the
 * four outbox singletons funnel into RegistrationsChanged and IsBusyChanged. GetRegistrationItems,
 * or GetSiteWalkItems in site walk mode, also stores the filtered lists that
 * GetNearestRegistrations and GetNearestSiteWalkPathPoints read, so one of them must run before a
 * tap lookup. Dispose detaches every handler attached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using RalsaRo.Geometry2D;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;
using Point = RalsaRo.Geometry2D.Double2;

namespace Field.Models
{
	public class RegistrationManager
	{
		/// <summary>
		/// Passed to every ProjectCache cache lookup; it is set only by the constructor, so all
		/// caches attached by this manager belong to one project.
		/// </summary>
		public int ProjectID { get; private set; }
    
		public TaskFilter TaskFilter { get; set; }
		/// <summary>
		/// Backs ChecklistFilter in Form mode, but HasFilter and GetChecklistRegistrationItems read
		/// it directly whatever the mode.
		/// </summary>
		public ChecklistFilter FormsChecklistFilter;
		public ControlPlanRegistrationFilter TestPlanRegistrationFilter;
		public ControlPlanRegistrationFilter InspectionPlanRegistrationFilter;
		public CaptureFilter CapturePhotoFilter;
		public SiteWalkFilter CaptureSiteWalkFilter;

		/// <summary>
		/// The getter returns FormsChecklistFilter only in Form mode and null otherwise; the setter
		/// ignores null and otherwise always replaces FormsChecklistFilter.
		/// </summary>
		public ChecklistFilter ChecklistFilter
		{
			get { return GetChecklistFilter(Mode); }
			set { SetChecklistFilter(value); }
		}

		/// <summary>
		/// The getter picks the inspection or test filter by Mode and returns null in every other
		/// mode. The setter routes by the filter's own PlanType, not by Mode, and also writes it
		/// into the project settings.
		/// </summary>
		public ControlPlanRegistrationFilter ControlPlanRegistrationFilter
		{
			get { return GetControlPlanFilter(Mode); }
			set { SetControlPlanFilter(value); }
		}

		/// <summary>
		/// Non-null only in CapturePhotos mode. The setter ignores null and stores into
		/// CapturePhotoFilter whatever the mode.
		/// </summary>
		public CaptureFilter CaptureFilter
		{
			get { return GetCaptureFilter(Mode); }
			set
			{
				if (value != null)
				{
					CapturePhotoFilter = value;
				}
			}
		}

		/// <summary>
		/// Drafts, Tasks, Checklists and ControlPlanRegistrations hold the filtered items from the
		/// last GetRegistrationItems call; the nearest-item lookups read these snapshots rather
		/// than the caches.
		/// </summary>
		public List<APP_Draft> Drafts;
		public List<TaskCompactItem> Tasks { get; private set; }
		public List<ChecklistCompactItem> Checklists { get; private set; }
		public List<ControlPlanRegistrationCompactItem> ControlPlanRegistrations { get; private set; }

		/// <summary>
		/// These outbox lists are filled alongside the signs and handed to
		/// DrawingUtilities.GetNearestRegistrations together with the matching item list.
		/// </summary>
		private List<TaskAction> outboxTasks;
		private List<ChecklistAction> outboxChecklists;
		public List<RegistrationAction> outboxRegistrations;
		/// <summary>
		/// Shared by both capture modes: GetCaptureRegistrationItems fills it in CapturePhotos mode
		/// and GetSiteWalkItems fills it with path points in site walk mode, so each overwrites the
		/// other's result.
		/// </summary>
		private List<APP_CaptureCompactItem> captureItems;
		private List<CaptureAction> outboxCaptureItems;

		/// <summary>
		/// Each non-null cache has this manager's CacheChanged and StatusChanged handlers attached
		/// until its Dispose method clears them.
		/// </summary>
		private DraftListCache DraftCache;
		private TaskListCache TaskCache;
		private ChecklistListCache ChecklistCache;
		private ControlPlanRegistrationListCache ControlPlanRegistrationCache;
		private CaptureListCache CaptureCache;
		private CaptureSiteWalkListCache SiteWalkCache;

		private RegistrationMode _Mode;
		/// <summary>
		/// Inclusive limit compared with Dist between world positions: a point 1.5 away is joined,
		/// 2.5 is not, and exactly 2 is joined.
		/// </summary>
		private const double SITEWALK_POINT_DISTANCE_THRESHOLD = 2;

		public bool HasFilter
		{
			get
			{
				// The task and forms filters count in every mode. The control-plan filter counts
				// only in a plan mode, because its getter returns null elsewhere.
				var noTaskFilter = TaskFilter?.Filters?.Count > 0;
				var noChecklistFilter = FormsChecklistFilter?.IsFiltering() == true;
				var noControlPlanFilter = ControlPlanRegistrationFilter?.ItemIDs?.Any() == true;
				return noTaskFilter ||
				       noChecklistFilter ||
				       noControlPlanFilter ||
				       Mode == RegistrationMode.CapturePhotos;
			}
		}

		public event EventHandler RegistrationsChanged;
		public event EventHandler IsBusyChanged;

		public bool IsBusy
		{
			get
			{
				// A null cache yields a null flag, and Any(x == true) skips nulls, so only
				// attached caches that are updating or loading local data make this true.
				var states = new List<bool?>
				{
					DraftCache?.Updating,
					DraftCache?.LoadingLocalData,
					TaskCache?.Updating,
					TaskCache?.LoadingLocalData,
					ChecklistCache?.Updating,
					ChecklistCache?.LoadingLocalData,
					ControlPlanRegistrationCache?.Updating,
					ControlPlanRegistrationCache?.LoadingLocalData,
					CaptureCache?.Updating,
					CaptureCache?.LoadingLocalData,
					SiteWalkCache?.Updating,
					SiteWalkCache?.LoadingLocalData
				};
				return states.Any(x => x == true);
			}
		}

		public RegistrationMode Mode
		{
			get { return _Mode; }
			// SetMode runs even when the same mode is assigned again, so reassigning rebuilds or
			// keeps caches per the current filters and usually raises RegistrationsChanged.
			set
			{
				_Mode = value;
				SetMode();
			}
		}

		public BimSelection Selection { get; set; }

		public RegistrationManager(int projectID, BimSelection selection, RegistrationMode registrationMode)
		{
			ProjectID = projectID;
			TaskFilter = DrawingUtilities.GetDefaultTaskFilter();
			FormsChecklistFilter = DrawingUtilities.GetDefaultChecklistFilter(RegistrationMode.Form);
			TestPlanRegistrationFilter = DrawingUtilities.GetDefaultControlPlanRegistrationFilter(ControlPlanTypeEnum.TestPlan);
			InspectionPlanRegistrationFilter = DrawingUtilities.GetDefaultControlPlanRegistrationFilter(ControlPlanTypeEnum.InspectionPlan);
			CapturePhotoFilter = DrawingUtilities.GetDefaultCapturePhotosFilter();
			CaptureSiteWalkFilter = DrawingUtilities.GetDefaultCaptureSiteWalkFilter();
			Selection = selection;
			// The filters above must already exist because SetMode reads them. No handler can be
			// attached yet, so the dispatch it makes does nothing.
			Mode = registrationMode;

			// These subscriptions go to process-wide singletons and keep this manager reachable
			// until Dispose removes them.
			Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 += ChecklistOutbox_Changed;
			Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += ControlPlanRegistrationOutbox_Changed;
			Outbox<CaptureAction>.Instance.Changed2 += CaptureOutbox_Changed;
		}

		private void SetMode()
		{
			// Only the new mode's cache is set up; caches from earlier modes stay attached, keep
			// raising events and still count in IsBusy.
			switch (Mode)
			{
				case RegistrationMode.Task:
					SetupTaskFilter();
					break;
				case RegistrationMode.Form:
					SetupChecklistFilter();
					break;
				case RegistrationMode.TestPlan:
				case RegistrationMode.InspectionPlan:
					SetupControlPlanRegistrationFilter();
					break;
				case RegistrationMode.CapturePhotos:
					SetupCaptureFilter();
					break;
				case RegistrationMode.CaptureSiteWalk:
					SetupCaptureSiteWalkFilter();
					break;
			}
		}

		public int GetCount(BIMProxy.DrawingHierarchyItem item)
		{
			// A null cache passes null item lists to DrawingUtilities.GetCount; an unhandled mode
			// counts 0.
			switch (Mode)
			{
				case RegistrationMode.Task:
					return DrawingUtilities.GetCount(TaskCache?.Tasks, item, TaskFilter);
				case RegistrationMode.Form:
					return DrawingUtilities.GetCount(ChecklistCache?.Checklists, item, ChecklistFilter);
				case RegistrationMode.TestPlan:
				case RegistrationMode.InspectionPlan:
					return DrawingUtilities.GetCount(ControlPlanRegistrationCache?.Registrations, item, ControlPlanRegistrationFilter);
				case RegistrationMode.CapturePhotos:
					return DrawingUtilities.GetCount(CaptureCache?.CaptureItems, item, CaptureFilter);
				case RegistrationMode.CaptureSiteWalk:
					return DrawingUtilities.GetCount(SiteWalkCache?.CaptureItems, item, CaptureSiteWalkFilter);
				default:
					return 0;
			}
		}

		public List<RegistrationSign> GetRegistrationItems()
		{
			// Besides returning signs, each branch refreshes the snapshot lists that the tap
			// lookups use. Site walk mode returns an empty list; its data comes from
			// GetSiteWalkItems.
			switch (Mode)
			{
				case RegistrationMode.Task:
					return GetTaskRegistrationItems();
				case RegistrationMode.Form:
					return GetChecklistRegistrationItems();
				case RegistrationMode.InspectionPlan:
				case RegistrationMode.TestPlan:
					return GetControlPlanRegistrationItems();
				case RegistrationMode.CapturePhotos:
					return GetCaptureRegistrationItems();
				default:
					return new List<RegistrationSign>();
			}
		}
		
		public List<CaptureSiteWalkLineResult> GetSiteWalkItems()
		{
			// Flattens the path capture points of every site walk the filter includes.
			// SiteWalkCache is dereferenced directly, so site walk mode must have been set first.
			var siteWalkItems = SiteWalkCache.CaptureItems?.Where(x => CaptureSiteWalkFilter.IncludeItem(x)).SelectMany(x => x.PathCapturePoints) ?? new List<APP_CaptureCompactItem>();
			// Only points shown on the current drawing selection are kept in captureItems, which
			// both site walk lookups then search.
			captureItems = siteWalkItems.Where(item => DrawingUtilities.IncludeOnDrawing(Selection, item)).ToList();
			// The lines are built from the full cache list with the filter passed along, not from
			// the filtered points above.
			return DrawingUtilities.GetSiteWalkLines(CaptureSiteWalkFilter, SiteWalkCache.CaptureItems, Selection);
		}

		public void Update()
		{
			// Task mode refreshes drafts together with tasks, since task signs include both.
			switch (Mode)
			{
				case RegistrationMode.Task:
					DraftCache?.Update();
					TaskCache?.Update();
					break;
				case RegistrationMode.Form:
					ChecklistCache?.Update();
					break;
				case RegistrationMode.InspectionPlan:
				case RegistrationMode.TestPlan:
					ControlPlanRegistrationCache?.Update();
					break;
				case RegistrationMode.CapturePhotos:
					CaptureCache?.Update();
					break;
				case RegistrationMode.CaptureSiteWalk:
					SiteWalkCache?.Update();
					break;
			}
		}

		public void Poke(bool canUpdate = true, bool forceCacheLoad = false)
		{
			// Arguments pass through unchanged to the current mode's caches; any mode not listed
			// pokes nothing.
			switch (Mode)
			{
				case RegistrationMode.Task:
					DraftCache?.Poke(canUpdate, forceCacheLoad);
					TaskCache?.Poke(canUpdate, forceCacheLoad);
					break;
				case RegistrationMode.Form:
					ChecklistCache?.Poke(canUpdate, forceCacheLoad);
					break;
				case RegistrationMode.InspectionPlan:
				case RegistrationMode.TestPlan:
					ControlPlanRegistrationCache?.Poke(canUpdate, forceCacheLoad);
					break;
				case RegistrationMode.CapturePhotos:
					CaptureCache?.Poke(canUpdate, forceCacheLoad);
					break;
			}
		}

		public void UpdateRegistrations(List<int> IDs, int? typeID = null)
		{
			// Null or empty IDs return at once without starting background work.
			if (IDs?.Any() != true)
			{
				return;
			}
			// Runs on the thread pool, so Mode is read when the work runs, not when this is
			// called; faults go only to CrashReporting.
			Task.Run(() =>
			{
				switch (Mode)
				{
					case RegistrationMode.Task:
						TaskCache?.UpdateRemoteItems(IDs);
						break;
					case RegistrationMode.Form:
						// Form mode refreshes only when a type ID is given and the attached cache
						// holds that type; otherwise nothing is updated.
						if (typeID.HasValue)
						{
							if (ChecklistCache?.ContainsTypeID(typeID.Value) == true)
							{
								ChecklistCache?.UpdateChecklists(IDs, typeID.Value);
							}
						}
						break;
					case RegistrationMode.TestPlan:
					case RegistrationMode.InspectionPlan:
						if (ControlPlanRegistrationFilter?.Contains(IDs) == true)
						{
							ControlPlanRegistrationCache?.UpdateRegistrations(IDs);
						}
						break;
				}
			}).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
		}

		public void RemoveZoneFromFilters()
		{
			// The task filter is always cleared; the other getters return null outside their own
			// mode, so only the current mode's filter is cleared alongside it.
			TaskFilter?.RemoveLocationFiltering(true);
			ChecklistFilter?.RemoveLocationFiltering(true);
			ControlPlanRegistrationFilter?.RemoveLocationFiltering(true);
			CaptureFilter?.RemoveLocationFiltering(true);
			DispatchRegistrationChanged();
		}

		public List<string> GetZones()
		{
			// Returns the filter's own list, so changes to the result reach the filter. Site walk
			// mode and unknown modes get null.
			switch (Mode)
			{
				case RegistrationMode.Task:
					return TaskFilter.Zones;
				case RegistrationMode.Form:
					return ChecklistFilter.Zones;
				case RegistrationMode.TestPlan:
				case RegistrationMode.InspectionPlan:
					return GetControlPlanFilter(Mode).Zones;
				case RegistrationMode.CapturePhotos:
					return CaptureFilter.Zones;
				default:
					return null;
			}
		}

		public List<FilterRoomItem> GetRooms()
		{
			// Same mode routing as GetZones; site walk mode and unknown modes return null.
			switch (Mode)
			{
				case RegistrationMode.Task:
					return TaskFilter.Rooms;
				case RegistrationMode.Form:
					return ChecklistFilter.Rooms;
				case RegistrationMode.TestPlan:
				case RegistrationMode.InspectionPlan:
					return GetControlPlanFilter(Mode).Rooms;
				case RegistrationMode.CapturePhotos:
					return CaptureFilter.Rooms;
				default:
					return null;
			}
		}

		public void UpdateAfterRegistrationSent(RegistrationSentResult result)
		{
			// Only the filter fields change here. Caches are not rebuilt until Mode is assigned
			// again and SetMode runs.
			switch (result.Type)
			{
				case RegistrationType.Task:
					// In inspection mode with a control plan, the filter is replaced by one for
					// that plan unless the current filter already contains the sent item IDs.
					if (Mode == RegistrationMode.InspectionPlan && result.ControlPlanID != null)
					{
						var controlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(result.ControlPlanID.Value);
						if (ControlPlanRegistrationFilter?.Contains(result.ControlPlanRegistrationItemIDs) != true)
						{
							ControlPlanRegistrationFilter = new ControlPlanRegistrationFilter(controlPlan);
						}
					}
					else if (Mode != RegistrationMode.Task)
					{
						// Outside Task mode, the task filter becomes the union of the Inbox and
						// Ongoing folder filters from the project's task folders.
						var filter = new TaskFilter();
						ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Inbox).Filters.ForEach(filter.AddFilter);
						ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Ongoing).Filters.ForEach(filter.AddFilter);
						TaskFilter = filter;
					}
					else if (TaskFilter?.Filters?.Contains(FolderFilterKindEnum.Ongoing) == false && TaskFilter?.Filters?.Contains(FolderFilterKindEnum.All) == false)
					{
						TaskFilter.AddFilter(FolderFilterKindEnum.Ongoing);
					}
					break;
				case RegistrationType.Checklist:
					if (result.ControlPlanID != null)
					{
						// Targets the sent plan. ItemIDs becomes a one-element sequence of the
						// control plan item ID, or null when the sent result has none.
						var planFilter = new ControlPlanRegistrationFilter(result.PlanType.Value)
						{
							PlanID = result.ControlPlanID,
							ItemIDs = result.TypeIdentifier.ControlPlanItemID != null ? result.TypeIdentifier.ControlPlanItemID.GetValueOrDefault().LYield() : null
						};
						ControlPlanRegistrationFilter = planFilter;
					}
					else
					{
						// Goes through the ChecklistFilter setter, which replaces
						// FormsChecklistFilter whatever the current mode.
						ChecklistFilter = new ChecklistFilter
						{
							TypeIdentifier = result.TypeIdentifier
						};
					}
					break;
				case RegistrationType.ControlPlanRegistration:
					ControlPlanRegistrationFilter = new ControlPlanRegistrationFilter(result.PlanType.Value)
					{
						PlanID = result.ControlPlanID,
						ItemIDs = result.ControlPlanRegistrationItemIDs
					};
					break;
				case RegistrationType.Capture360:
					UpdateCaptureFilter(CaptureTypeEnum.Image360);
					break;
				case RegistrationType.CapturePhotoAlbum:
					UpdateCaptureFilter(CaptureTypeEnum.Photo);
					break;
				case RegistrationType.CaptureSiteWalk:
					// An existing site walk filter is kept; only a missing one is replaced by a
					// default SiteWalkFilter.
					if (CaptureSiteWalkFilter == null)
					{
						CaptureSiteWalkFilter = new SiteWalkFilter();
					}
					break;
			}
		}

		private void UpdateCaptureFilter(CaptureTypeEnum type)
		{
			// The getter is null outside CapturePhotos mode, so there a fresh single-type filter
			// replaces CapturePhotoFilter through the setter.
			if (CaptureFilter == null)
			{
				CaptureFilter = new CaptureFilter(type);
				return;
			}
			// Narrows to the sent type when the filter lacks it or IsSingleTypeSelection is false.
			// For example, a filter holding only Image360 becomes Photo-only after a photo album
			// is sent.
			if (CaptureFilter.Contains(type) == false || CaptureFilter.IsSingleTypeSelection == false)
			{
				CaptureFilter.CapturePhotoTypes = type.LYield();
			}
		}

		/// <summary>
		/// Reads captureItems as stored by the last GetSiteWalkItems call and keeps at most one
		/// point per other path: the nearest within SITEWALK_POINT_DISTANCE_THRESHOLD. For example,
		/// path 7 points at 1.8 and then 0.9 leave only the 0.9 point, and a point at 2.4 is
		/// skipped.
		/// </summary>
		public List<APP_CaptureCompactItem> GetNearestSiteWalkPathPoints(APP_CaptureLocationPoint currentLocationPointData, int currentPathID)
		{
			var currentEventLocation = currentLocationPointData;
			// Any mode other than site walk, or a missing location, returns an empty list instead
			// of searching.
			if (Mode != RegistrationMode.CaptureSiteWalk || currentEventLocation.IsNull())
			{
				return new List<APP_CaptureCompactItem>();
			}
			var centre = currentEventLocation.Location2.GetWorldPosition();
			List<(double distance, APP_CaptureCompactItem item)> woofer = new List<(double, APP_CaptureCompactItem)>();
			foreach (var item in captureItems)
			{
				if (item.SiteWalkPathParentID == currentPathID) //Ignoring points generated off the current path
				{
					continue;
				}
				var focus = item.Location.GetWorldPosition();
				var dist = centre.Value.Dist(focus.Value);
				var inRange = dist <= SITEWALK_POINT_DISTANCE_THRESHOLD; //This is the distance from event circle at which point other site walk paths will be joined
				// The first in-range point of a path is added as is.
				if (inRange && woofer.All(x => x.item.SiteWalkPathParentID != item.SiteWalkPathParentID))
				{
					woofer.Add((dist, item));
				}
				else if (inRange && woofer.Any(x => x.item.SiteWalkPathParentID == item.SiteWalkPathParentID && x.distance > dist))
				{
					woofer.RemoveAll(x => x.item.SiteWalkPathParentID == item.SiteWalkPathParentID);
					woofer.Add((dist, item));
				}
			}
			return woofer.Select(x => x.item).ToList();
		}

		//================ get filtered registrations

		public (List<DrawingCalloutItem> Drawings, List<DrawingCalloutItem> PlannedDrawings) GetNearestRegistrations(Point tapPosition, DrawingTileMapView tileMapView, Func<DrawingCalloutItem, ICommand> moreCommand)
		{
			// Exactly one branch below runs for a given Mode; PlannedDrawings is filled only in
			// the two plan modes.
			var registrations = new List<DrawingCalloutItem>();
			var plannedRegistrations = new List<DrawingCalloutItem>();

			if (Mode == RegistrationMode.Task)
			{
				var taskDraft = GetNearestTasksAndDraft(tapPosition, tileMapView, moreCommand);
				registrations.AddRange(taskDraft);
			}

			if (Mode == RegistrationMode.Form)
			{
				var checklists = GetNearestChecklists(tapPosition, tileMapView, moreCommand);
				registrations.AddRange(checklists);
			}
			if (Mode == RegistrationMode.InspectionPlan || Mode == RegistrationMode.TestPlan)
			{
				var checklistsPlans = GetNearestChecklistsAndControlPlans(tapPosition, tileMapView, moreCommand);
				var checklists = checklistsPlans.Checklists;
				var controlPlans = checklistsPlans.ControlPlans;
				registrations.AddRange(checklists);
				plannedRegistrations.AddRange(controlPlans);
			}
			if (Mode == RegistrationMode.CapturePhotos)
			{
				var captureItems = GetNearestCaptureItems(tapPosition, tileMapView, moreCommand);
				registrations.AddRange(captureItems);
			}
			if (Mode == RegistrationMode.CaptureSiteWalk)
			{
				var captureItems = GetNearestSiteWalkCaptureItems(tapPosition, tileMapView);
				registrations.AddRange(captureItems);
			}
			return (registrations, plannedRegistrations);
		}

		private List<DrawingCalloutItem> GetNearestChecklists(Point tapPosition, DrawingTileMapView tileMapView, Func<DrawingCalloutItem, ICommand> moreCommand)
		{
			// Item1 is the distance from the tap, so nearer checklists come first. Linked
			// checklists from FieldChecklistUtilities are appended, and duplicate IDs are then
			// dropped.
			var registrations = DrawingUtilities.GetNearestRegistrations(Checklists, outboxChecklists, tapPosition, tileMapView, Selection).OrderBy(t => t.Item1).Select(t => t.Item2).ToList();
			var linkedChecklists = FieldChecklistUtilities.GetLinkedChecklists(Checklists, ChecklistFilter, Selection).LinkedChecklists;
			registrations.AddRange(linkedChecklists.Select(c => new ChecklistDrawingCalloutItem(c)));

			return registrations.DistinctBy(c => c.ID).ToList();
		}

		private (List<DrawingCalloutItem> Checklists, List<DrawingCalloutItem> ControlPlans) GetNearestChecklistsAndControlPlans(Point tapPosition, DrawingTileMapView tileMapView, Func<DrawingCalloutItem, ICommand> moreCommand)
		{
			// Items that are not ControlPlanRegistrationDrawingCalloutItem count as unplanned.
			bool IsPlanned(DrawingCalloutItem calloutItem) => (calloutItem as ControlPlanRegistrationDrawingCalloutItem)?.IsPlanned ?? false;

			var nearestRegistrations = DrawingUtilities.GetNearestRegistrations(ControlPlanRegistrations, outboxRegistrations, tapPosition, tileMapView, Selection).ToList();
			// Both lists come from one nearest query and are each sorted by distance, so each
			// planned and unplanned entry keeps its own order.
			var plannedRegistrations = nearestRegistrations.Where(item => IsPlanned(item.Item2)).OrderBy(t => t.Item1).Select(t => t.Item2).ToList();
			var registrations = nearestRegistrations.Where(item => IsPlanned(item.Item2) == false).OrderBy(t => t.Item1).Select(t => t.Item2).ToList();
			
			return (registrations.ToList(), plannedRegistrations);
		}

		private List<DrawingCalloutItem> GetNearestTasksAndDraft(Point tapPosition, DrawingTileMapView tileMapView, Func<DrawingCalloutItem, ICommand> moreCommand)
		{
			var nearestTasks = DrawingUtilities.GetNearestRegistrations(Tasks, outboxTasks, tapPosition, tileMapView, Selection, moreCommand);
			var nearestDrafts = DrawingUtilities.GetNearestRegistrations(Drafts, tapPosition, tileMapView, Selection);
			// Tasks and drafts are merged before sorting, so a draft nearer the tap comes before a
			// farther task.
			var registrations = nearestTasks.Concat(nearestDrafts).OrderBy(t => t.Item1).Select(t => t.Item2).ToList();

			return registrations;
		}

		//================ task stuff

		private void SetupTaskFilter()
		{
			// Called on every task mode setup, before any cache decision is made.
			DrawingUtilities.SetTasksChanged();
			// The cache is rebuilt only when the filter's folder kinds differ from the cache's,
			// ignoring order; a null Filters list also counts as different.
			if (TaskFilter.Filters?.UnorderedEqual(TaskCache?.Filters) != true)
			{
				// Computed before the old cache is disposed. It is true only when the filter asks
				// for Ongoing and an attached cache lacks it; with no cache, the null comparison
				// makes it false.
				var dontCareIf = TaskFilter?.Filters?.Contains(FolderFilterKindEnum.Ongoing) == true && TaskCache?.Filters?.Contains(FolderFilterKindEnum.Ongoing) == false;
				DisposeTaskCache();
				TaskCache = ProjectCache.Instance.GetTaskListCache(ProjectID, TaskFilter);
				TaskCache.CacheChanged += TaskCacheCacheChanged;
				TaskCache.StatusChanged += TaskCacheStatusChanged;
				if (dontCareIf)
				{
					// A background Poke(false) on the new cache follows only in that Ongoing case.
					Task.Run(() => TaskCache?.Poke(false));
				}
			}
			else if (TaskFilter.NoFolders)
			{
				DisposeTaskCache();
			}

			// The draft cache is the shared ProjectCache.DraftList. It is attached once while
			// drafts are shown and only detached, never disposed, by DisposeDraftCache.
			if (TaskFilter.ShowDrafts && DraftCache == null)
			{
				DisposeDraftCache();
				DraftCache = ProjectCache.Instance.DraftList;
				DraftCache.CacheChanged += DraftCacheChanged;
				DraftCache.StatusChanged += DraftCacheStatusChanged;
			}
			else if (TaskFilter.ShowDrafts == false)
			{
				DisposeDraftCache();
			}

			DispatchRegistrationChanged();
		}

		private List<RegistrationSign> GetTaskRegistrationItems()
		{
			// A null result clears all three snapshots to null and returns an empty sign list.
			var taskResult = DrawingUtilities.GetSigns(TaskFilter, TaskCache?.Tasks, DraftCache?.Drafts, Selection);
			Tasks = taskResult?.Tasks;
			outboxTasks = taskResult?.OutboxTasks;
			Drafts = taskResult?.Drafts;

			return taskResult?.Signs ?? new List<RegistrationSign>();
		}

		/// <summary>
		/// Handles task outbox events only in Task and inspection modes. The dispatches at the end
		/// run for every state, including failures, and only after any awaited update.
		/// </summary>
		private async void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
		{
			if (Mode != RegistrationMode.Task && Mode != RegistrationMode.InspectionPlan)
			{
				return;
			}
			if (e.ActionState == ActionState.Succeeded && e.Action.IsDraft == false && e.Action.IsDailyLog == false)
			{
				// When observations are archived, a full task refresh is awaited first, before the
				// mode-specific refresh below.
				if (e.Action.ArchiveAssociatedObservations && TaskCache != null)
				{
					await TaskCache.Update(false);
				}
				if (Mode == RegistrationMode.InspectionPlan && ControlPlanRegistrationCache != null)
				{
					await ControlPlanRegistrationCache.Update(false);
				}
				else if (Mode == RegistrationMode.Task && TaskCache != null && e.Action.ActionResultItem != null)
				{
					// With a result item in Task mode, only that task is reloaded from the
					// database instead of refreshing the whole cache.
					TaskCache.UpdateItemFromDatabase(e.Action.ActionResultItem.TaskID);

				}
				else
				{
					// This fallback refresh is not awaited, so the events below may fire before it
					// finishes.
					TaskCache?.Update(false);
				}
			}
			DispatchRegistrationChanged();
			DispatchIsBusyChanged();
		}

		private void TaskCacheCacheChanged(object sender, EventArgs e)
		{
			DispatchRegistrationChanged();
		}

		private void TaskCacheStatusChanged(object sender, bool e)
		{
			DispatchIsBusyChanged();
		}

		private void DraftCacheChanged(object sender, EventArgs e)
		{
			DispatchRegistrationChanged();
		}

		private void DraftCacheStatusChanged(object sender, bool e)
		{
			DispatchIsBusyChanged();
		}

		private void DisposeTaskCache()
		{
			// Handlers are removed before Dispose, so the manager gets no further events from a
			// cache it no longer holds.
			if (TaskCache != null)
			{
				TaskCache.CacheChanged -= TaskCacheCacheChanged;
				TaskCache.StatusChanged -= TaskCacheStatusChanged;
				TaskCache.Dispose();
			}
			TaskCache = null;
		}

		private void DisposeDraftCache()
		{
			if (DraftCache != null)
			{
				DraftCache.CacheChanged -= DraftCacheChanged;
				DraftCache.StatusChanged -= DraftCacheStatusChanged;
			}
			DraftCache = null;
		}

		public List<int> GetDistinctResponsibleIDs()
		{
			// Returns null when no task cache or task list is loaded; tasks are filtered by
			// building and level before taking IDs.
			return TaskCache?.Tasks?.Where(x => TaskFilter.IncludeItemWithBuildingAndLevel(x)).GetDistinctResponsibleIDs();
		}

		//================ checklist stuff
		private void SetupChecklistFilter()
		{
			// A cache is fetched for the filter's identifiers on every call, but it replaces the
			// attached one only when none is attached, the counts differ or an identifier is
			// missing. For example, {A,B} to {A,C} has equal counts, but C is absent, so the cache
			// is replaced.
			var cache = ProjectCache.Instance.GetChecklistListCache(ProjectID, ChecklistFilter.Identifiers);
			if (ChecklistCache == null || cache.Identifiers?.Count != ChecklistCache.Identifiers?.Count ||
			    cache.Identifiers?.All(ChecklistCache.Contains) != true)
			{
				DisposeChecklistCache();
				ChecklistCache = cache;
				ChecklistCache.CacheChanged += ChecklistCacheCacheChanged;
				ChecklistCache.StatusChanged += ChecklistCacheStatusChanged;
			}
			else if (ChecklistFilter.NoIdentifiers)
			{
				DisposeChecklistCache();
			}
			DispatchRegistrationChanged();
		}

		private List<RegistrationSign> GetChecklistRegistrationItems()
		{
			// Reads FormsChecklistFilter directly, not the mode-dependent ChecklistFilter.
			var checklistResult = DrawingUtilities.GetSigns(FormsChecklistFilter, ChecklistCache?.Checklists, Selection);
			Checklists = checklistResult?.Checklists;
			outboxChecklists = checklistResult?.OutboxChecklists;
			var registrationSigns = new List<RegistrationSign>();
			if (checklistResult?.Signs != null)
			{
				registrationSigns.AddRange(checklistResult.Signs);
			}

			return registrationSigns;
		}

		private void ChecklistCacheCacheChanged(object sender, object e)
		{
			DispatchRegistrationChanged();
		}

		private void ChecklistCacheStatusChanged(object sender, bool failed)
		{
			DispatchIsBusyChanged();
		}

		private void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
		{
			// Task mode reacts only to hold-points checklists, using the task cache; other mode
			// combinations return without raising any event.
			FieldAsyncProgramCacheBase cache;
			if (e.Action.IsHoldPointsChecklist && Mode == RegistrationMode.Task)
			{
				cache = TaskCache;
			}
			else if (Mode == RegistrationMode.Form)
			{
				cache = ChecklistCache;
			}
			else if (Mode == RegistrationMode.InspectionPlan || Mode == RegistrationMode.TestPlan)
			{
				cache = ControlPlanRegistrationCache;
			}
			else
			{
				return;
			}

			if (e.ActionState == ActionState.Succeeded)
			{
				// In Form mode with loaded checklists and a result item, only that checklist is
				// reloaded; every other success refreshes the chosen cache fully without awaiting.
				if (Mode == RegistrationMode.Form && ChecklistCache?.Checklists != null && e.Action.ActionResultItem != null)
				{
					ChecklistCache?.UpdateItemFromDatabase(e.Action.ActionResultItem.ID);
				}
				else
				{
					cache?.Update(false);
				}
			}
			DispatchRegistrationChanged();
		}

		private void DisposeChecklistCache()
		{
			if (ChecklistCache != null)
			{
				ChecklistCache.CacheChanged -= ChecklistCacheCacheChanged;
				ChecklistCache.StatusChanged -= ChecklistCacheStatusChanged;
			}
			ChecklistCache = null;
		}

		//================ control plan registration stuff
		private List<RegistrationSign> GetControlPlanRegistrationItems()
		{
			var planResult = DrawingUtilities.GetSigns(ControlPlanRegistrationFilter, ControlPlanRegistrationCache?.Registrations, Selection);
			ControlPlanRegistrations = planResult?.Registrations;
			outboxRegistrations = planResult?.OutboxRegistrations;
			var registrationSigns = new List<RegistrationSign>();
			if (planResult?.Signs != null)
			{
				registrationSigns.AddRange(planResult.Signs);
			}

			return registrationSigns;
		}

		private void SetupControlPlanRegistrationFilter()
		{
			// An unattached cache compares against an empty ID list.
			var controlPlanIDs = ControlPlanRegistrationCache?.ControlPlanItemIDs ?? new List<int>();
			var cache = ProjectCache.Instance.GetControlPlanRegistrationListCache(ProjectID, ControlPlanRegistrationFilter.ItemIDs);
			// A null ID list on the fetched cache makes the count check true, so it is attached.
			// For example, attached [3,5] and fetched [5,3] match in count and content, so the
			// attached cache is kept.
			if (ControlPlanRegistrationCache == null || cache.ControlPlanItemIDs?.Count != controlPlanIDs.Count || cache.ControlPlanItemIDs?.All(controlPlanIDs.Contains) == false)
			{
				// Unlike the other setups, this one raises no RegistrationsChanged itself.
				DisposeControlPlanRegistrationCache();
				ControlPlanRegistrationCache = cache;
				ControlPlanRegistrationCache.CacheChanged += ControlPlanRegistrationCache_CacheChanged;
				ControlPlanRegistrationCache.StatusChanged += ControlPlanRegistrationCache_StatusChanged;
			}
			else if (ControlPlanRegistrationFilter.NoItemIDs)
			{
				DisposeControlPlanRegistrationCache();
			}
		}

		private void ControlPlanRegistrationCache_CacheChanged(object sender, object e)
		{
			DispatchRegistrationChanged();
		}

		private void ControlPlanRegistrationCache_StatusChanged(object sender, bool failed)
		{
			DispatchRegistrationChanged();
		}

		private void ControlPlanRegistrationOutbox_Changed(object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
		{
			if (Mode != RegistrationMode.InspectionPlan && Mode != RegistrationMode.TestPlan)
			{
				return;
			}
			// Any successful registration triggers a full, unawaited refresh of the plan cache;
			// other states only raise RegistrationsChanged.
			if (e.ActionState == ActionState.Succeeded)
			{
				ControlPlanRegistrationCache?.Update(false);
			}
			DispatchRegistrationChanged();
		}

		private void DisposeControlPlanRegistrationCache()
		{
			if (ControlPlanRegistrationCache != null)
			{
				ControlPlanRegistrationCache.CacheChanged -= ControlPlanRegistrationCache_CacheChanged;
				ControlPlanRegistrationCache.StatusChanged -= ControlPlanRegistrationCache_StatusChanged;
			}
			ControlPlanRegistrationCache = null;
		}

		private List<DrawingCalloutItem> GetNearestCaptureItems(Point tapPosition, DrawingTileMapView tileMapView, Func<DrawingCalloutItem, ICommand> moreCommand)
		{
			// Uses the capture items and outbox entries stored by GetCaptureRegistrationItems.
			var nearestTasks = DrawingUtilities.GetNearestRegistrations(captureItems, outboxCaptureItems, tapPosition, tileMapView, Selection, moreCommand);
			return nearestTasks;
		}

		private List<DrawingCalloutItem> GetNearestSiteWalkCaptureItems(Point tapPosition, DrawingTileMapView tileMapView)
		{
			// Keeps the first hit for each site walk path, then orders those by newest
			// ModifiedDateTime, not by distance.
			return DrawingUtilities.GetNearestSiteWalkRegistrations(captureItems, tapPosition, tileMapView, Selection)
				.GroupBy(item => item.SiteWalkPathParentID)
				.Select(x => x.First())
				.OrderByDescending(x => x.ModifiedDateTime)
				.ToList();
		}

		//================ capture stuff

		private void SetupCaptureFilter()
		{
			// The cache is attached only once and then reused, even though it is fetched from
			// ProjectCache on every setup.
			var cache = ProjectCache.Instance.GetCaptureListCache(ProjectID);
			if (CaptureCache == null)
			{
				CaptureCache = cache;
				CaptureCache.CacheChanged += CaptureCacheCacheChanged;
				CaptureCache.StatusChanged += CacheStatusChanged;
			}
			DispatchRegistrationChanged();
		}
		
		private void SetupCaptureSiteWalkFilter()
		{
			// Attached once; CacheStatusChanged is shared with the photo cache, so both report
			// only through IsBusyChanged.
			if (SiteWalkCache == null)
			{
				SiteWalkCache = ProjectCache.Instance.GetCaptureSiteWalkListCache(ProjectID);
				SiteWalkCache.CacheChanged += SiteWalkCacheCacheChanged;
				SiteWalkCache.StatusChanged += CacheStatusChanged;
			}
			DispatchRegistrationChanged();
		}

		private List<RegistrationSign> GetCaptureRegistrationItems()
		{
			var captureResult = DrawingUtilities.GetSigns(CaptureFilter, CaptureCache?.CaptureItems, Selection);
			// Overwrites any site walk points that GetSiteWalkItems left in the shared
			// captureItems field.
			captureItems = captureResult?.CaptureItems;
			outboxCaptureItems = captureResult?.OutboxCaptureItems;
			return captureResult?.Signs ?? new List<RegistrationSign>();
		}

		private void CacheStatusChanged(object sender, bool failed)
		{
			DispatchIsBusyChanged();
		}

		private void CaptureCacheCacheChanged(object sender, EventArgs e)
		{
			DispatchRegistrationChanged();
		}

		private void SiteWalkCacheCacheChanged(object sender, EventArgs e)
		{
			DispatchRegistrationChanged();
		}

		private void CaptureOutbox_Changed(object sender, ActionStateChangedEventArgs<CaptureAction> e)
		{
			if (Mode != RegistrationMode.CapturePhotos)
			{
				return;
			}

			// A successful capture reloads only its result item from the database, by ID.
			if (e.ActionState == ActionState.Succeeded)
			{
				CaptureCache?.UpdateItemFromDatabase(e.Action.ActionResultItem.ID);
			}

			DispatchRegistrationChanged();
		}

		private void DisposeCaptureCache()
		{
			if (CaptureCache != null)
			{
				CaptureCache.CacheChanged -= CaptureCacheCacheChanged;
				CaptureCache.StatusChanged -= CacheStatusChanged;
			}
		}

		private void DisposeSiteWalkCache()
		{
			if (SiteWalkCache != null)
			{
				SiteWalkCache.CacheChanged -= SiteWalkCacheCacheChanged;
				SiteWalkCache.StatusChanged -= CacheStatusChanged;
			}
		}

		//================ crap filter stuff

		public ControlPlanRegistrationFilter GetControlPlanFilter(RegistrationMode mode)
		{
			switch (mode)
			{
				case RegistrationMode.InspectionPlan:
					return InspectionPlanRegistrationFilter;
				case RegistrationMode.TestPlan:
					return TestPlanRegistrationFilter;
				default:
					return null;
			}
		}

		/// <summary>
		/// Null is ignored. The filter is stored in its field and in ProjectCache settings, so the
		/// choice is recorded beyond this manager; other plan types change nothing.
		/// </summary>
		private void SetControlPlanFilter(ControlPlanRegistrationFilter filter)
		{
			if (filter == null)
			{
				return;
			}
			var settings = ProjectCache.Instance.Settings;
			switch (filter.PlanType)
			{
				case ControlPlanTypeEnum.InspectionPlan:
					InspectionPlanRegistrationFilter = filter;
					settings.InspectionPlanRegistrationFilter = filter;
					break;
				case ControlPlanTypeEnum.TestPlan:
					TestPlanRegistrationFilter = filter;
					settings.TestPlanRegistrationFilter = filter;
					break;
			}
		}

		public ChecklistFilter GetChecklistFilter(RegistrationMode mode)
		{
			switch (mode)
			{
				case RegistrationMode.Form:
					return FormsChecklistFilter;
				default:
					return null;
			}
		}

		private void SetChecklistFilter(ChecklistFilter filter)
		{
			// Null is ignored, unlike SetSiteWalkFilter, which stores whatever it is given.
			if (filter == null)
			{
				return;
			}
			FormsChecklistFilter = filter;
		}

		public CaptureFilter GetCaptureFilter(RegistrationMode mode)
		{
			switch (mode)
			{
				case RegistrationMode.CapturePhotos:
					return CapturePhotoFilter;
				default:
					return null;
			}
		}
		
		public SiteWalkFilter GetSiteWalkFilter(RegistrationMode mode)
		{
			switch (mode)
			{
				case RegistrationMode.CaptureSiteWalk:
					return CaptureSiteWalkFilter;
				default:
					return null;
			}
		}

		public void SetSiteWalkFilter(SiteWalkFilter filter) => CaptureSiteWalkFilter = filter;

		//================ stuffs

		private void DispatchRegistrationChanged()
		{
			// Handlers run synchronously on the thread that raised the underlying cache or outbox
			// event.
			RegistrationsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void DispatchIsBusyChanged()
		{
			IsBusyChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			// Each per-cache step only detaches the handlers it attached; task cache teardown also
			// calls Dispose on that cache.
			DisposeTaskCache();
			DisposeDraftCache();
			DisposeChecklistCache();
			DisposeControlPlanRegistrationCache();
			DisposeCaptureCache();
			DisposeSiteWalkCache();
			// Mirrors the constructor's outbox subscriptions, releasing the singletons' hold on
			// this manager.
			Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
			Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistOutbox_Changed;
			Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= ControlPlanRegistrationOutbox_Changed;
			Outbox<CaptureAction>.Instance.Changed2 -= CaptureOutbox_Changed;
		}
	}
}
