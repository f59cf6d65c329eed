/*
 * Places registrations (tasks, drafts, checklists, control plan registrations, captures, site
 * walks and drawing links) on the drawing, level or map that a BimSelection currently shows, and
 * handles taps on them. IncludeOnDrawing decides whether a stored location belongs to the shown
 * view, and GetMapPosition turns that location into a 2D map position. The GetSigns overloads
 * merge cached items with pending outbox actions into RegistrationSign lists. An outbox action
 * hides the cached item it matches. The GetNearestRegistrations overloads hit-test a tap against
 * the same positions to build callout items, and NavigateFromCalloutItem opens the page for a
 * chosen callout. Task counts per drawing hierarchy item are cached in static state shared by all
 * callers, guarded by CountLocker and emptied by SetTasksChanged or by a change of task filter.
 */
using Common.Caching.Synchronization;
using Common.Caching.Synchronizeables;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Overlay;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.ViewModels;
using Field.Views;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Every member is static, so the task count cache and the last filter hash are shared by every
    /// caller in the process rather than by one drawing view.
    /// </summary>
    public class DrawingUtilities
    {
        /// <summary>
        /// Names of the property files kept inside a local drawing folder. LocalDrawingExists
        /// treats the presence of MAP_PROPERTIES as the sign that a drawing's tiles are stored
        /// locally.
        /// </summary>
        public const string MAP_PROPERTIES = "MapProperties.xml";
        public const string IMAGE_PROPERTIES = "ImageProperties.xml";
        public const string HEIGHT_MAP_PROPERTIES = "HeightMapProperties.xml";

        public const int DefaultMapZoomLevel = 17;
        /// <summary>
        /// Guards reads of DrawingHierarchyItemToTaskCount and the swap of that dictionary for a
        /// new one. The counting itself runs outside the lock.
        /// </summary>
        private static readonly object CountLocker = new object();
        /// <summary>
        /// Cache of task counts keyed by hierarchy item, filled lazily by the TaskFilter overload
        /// of GetCount. It is never cleared in place: SetTasksChanged replaces the whole
        /// dictionary.
        /// </summary>
        private static Dictionary<BIMProxy.DrawingHierarchyItem, int> DrawingHierarchyItemToTaskCount = new Dictionary<BIMProxy.DrawingHierarchyItem, int>();
        /// <summary>
        /// Hash code of the TaskFilter used by the last task count. When a call arrives with a
        /// different hash, the count cache is emptied before it is consulted.
        /// </summary>
        private static int s_latestFilterHash = 0;

        #region GetMapPositions

        /// <summary>
        /// A null draft or draft location gives null rather than an empty list. When a position is
        /// found, the list holds exactly one entry.
        /// </summary>
        public static List<Double2> GetMapPositions(BimSelection selection, APP_Draft draft)
        {
            return ToMapPositionList(GetMapPosition(selection, draft?.Location));
        }

        /// <summary>
        /// The link's own U and V are used as the map position. The selection's own drawing and
        /// level IDs are passed as the registration IDs, so the same-drawing test in GetMapPosition
        /// always matches. With no target or latitude/longitude given, any non-null selection
        /// yields the U,V pair.
        /// </summary>
        public static List<Double2> GetMapPositions(BimSelection selection, APP_DrawingLink drawingLink)
        {
            Double2 map = new Double2(drawingLink.U, drawingLink.V);
            return ToMapPositionList(GetMapPosition(selection, selection.DrawingExternalID, selection.LevelExternalID, map, null, null));
        }

        /// <summary>
        /// Sync actions carry the same location parts as stored items: map position,
        /// latitude/longitude and target. No world position is passed, so only the target can be
        /// projected onto a drawing.
        /// </summary>
        public static List<Double2> GetMapPositions<T>(BimSelection selection, T action) where T : IFieldSyncAction
        {
            return ToMapPositionList(GetMapPosition(selection, action.DrawingExternalID, action.LevelExternalID, action.GetMap(), action.GetLatitudeLongitude(), action.GetTarget()));
        }

        /// <summary>
        /// Returns null for a null location instead of calling into the resolver.
        /// </summary>
        public static Double2? GetMapPosition(BimSelection selection, APP_PostLocation location)
        {
            return location == null ? null : GetMapPosition(selection, location.DrawingExternalID, location.LevelExternalID, location.GetMap(), location.GetLatitudeLongitude(), location.GetTarget());
        }

        /// <summary>
        /// Uses every location of the checklist, so one checklist can produce several positions and
        /// therefore several signs or hits.
        /// </summary>
        public static List<Double2> GetMapPositions(BimSelection selection, ChecklistCompactItem c)
        {
            return GetMapPositions(selection, c?.Locations);
        }

        public static List<Double2> GetMapPositions(BimSelection selection, ControlPlanRegistrationCompactItem c)
        {
            return GetMapPositions(selection, c?.Location.LYield());
        }

        public static List<Double2> GetMapPosition(BimSelection selection, TaskCompactItem t)
        {
            return ToMapPositionList(GetMapPosition(selection, t?.Location));
        }

        public static List<Double2> GetMapPositions(BimSelection selection, APP_CaptureCompactItem item)
        {
            return ToMapPositionList(GetMapPosition(selection, item?.Location));
        }

        /// <summary>
        /// Locations that resolve to no position are dropped, so the result can be shorter than the
        /// input. A null list gives null, and an empty list gives an empty list.
        /// </summary>
        public static List<Double2> GetMapPositions(BimSelection selection, List<LocationCompactItem> locations)
        {
            return locations?.Select(l => GetMapPosition(selection, l)).Where(l => l != null).Select(x => x.Value).ToList();
        }

        /// <summary>
        /// The only overloads that also pass a world position are this one and the APP_ViewLocation
        /// one. It is used when no target is set.
        /// </summary>
        public static Double2? GetMapPosition(BimSelection selection, LocationCompactItem l)
        {
            return l == null ? null : GetMapPosition(selection, l.DrawingExternalID, l.LevelExternalID, l.GetMap(), l.GetLatitudeLongitude(), l.GetTarget(), l.GetWorldPosition());
        }

        public static Double2? GetMapPosition(BimSelection selection, APP_ViewLocation l)
        {
            return GetMapPosition(selection, l.DrawingExternalID, l.LevelExternalID, l.GetMap(), l.GetLatitudeLongitude(), l.GetTarget(), l.GetWorldPosition());
        }

        /// <summary>
        /// Resolves one registration location to a map position by trying its sources in a fixed
        /// order. For a map-type selection it returns the geographic or map value as given. For a
        /// drawing it first tries a 3D point projected through the selection's mapping. Last, it
        /// uses the stored map coordinates, but only when they were recorded on the same level or
        /// drawing. Otherwise it returns null.
        /// </summary>
        public static Double2? GetMapPosition(BimSelection selection, string registrationDrawingExternalID, string registrationLevelExternalID, Double2? map = null, Double2? latitudeLongitude = null, Double3? target = null, Double3? worldPosition = null)
        {
            // Without a selection there is no mapping to project with, so nothing can be placed.
            if (selection == null)
                return null;

            // On a map the position is geographic. Latitude/longitude is preferred, and the stored
            // map value is the fallback with no same-drawing check. If neither is set, the result
            // is null.
            if (selection.LocationType == LocationType.MapType)
            {
                return latitudeLongitude ?? map;
            }

            // The target outranks the world position when both are set.
            Double3? worldPoint = target ?? worldPosition;
            // Latitude/longitude is converted to a world point only when no 3D point exists and
            // the selection has a GIS transform. Without a transform the value is ignored here.
            if (!worldPoint.HasValue && latitudeLongitude.HasValue && selection.GisTransform != null)
            {
                worldPoint = selection.GisTransform.LatLongToWorld(latitudeLongitude.Value);
            }
            // A world point is projected only if its X coordinate is farther than 1e-7 from zero,
            // the mapping's U vector is longer than 1e-7, and the selected level is placed. A
            // point whose X is 0 therefore falls through to the stored map position even if Y and
            // Z are set.
            if (worldPoint != null && Math.Abs(worldPoint.Value.X) > 1e-7 && selection.Mapping.UVec.Length() > 1e-7 && selection.Level?.IsPlaced() == true)
            {
                var point2D = selection.Mapping.To2D(worldPoint.Value);
                return point2D;
            }

            // Either a level match or a drawing match is enough. C# string equality treats two
            // nulls as equal, so a registration without a level ID matches a selection whose
            // LevelExternalID is also null.
            bool sameDrawing = registrationLevelExternalID == selection.LevelExternalID || registrationDrawingExternalID == selection.DrawingExternalID;
            if (map.HasValue && sameDrawing)
            {
                return map.Value;
            }

            return null;
        }

        /// <summary>
        /// Wraps one optional position into a one-element list. Callers test the list for null, not
        /// for emptiness.
        /// </summary>
        private static List<Double2> ToMapPositionList(Double2? position)
        {
            if (position != null)
                return new List<Double2>() { position.Value };
            return null;
        }

        #endregion

        #region IncludeOnDrawing

        /// <summary>
        /// Sync actions are judged by their Location alone. The same includeLevel rule as for
        /// stored items applies.
        /// </summary>
        public static bool IncludeOnDrawing<T, K>(BimSelection selection, FieldSyncAction<T, K> action, bool includeLevel = true)
            where T : new()
            where K : new()
        {
            return IncludeOnDrawing(selection, action.Location, includeLevel);
        }

        public static bool IncludeOnDrawing(BimSelection selection, TaskCompactItem task, bool includeLevel = true)
        {
            return IncludeOnDrawing(selection, task.Location, includeLevel);
        }

        /// <summary>
        /// A site walk is judged by its first capture point only. An empty path gives a null
        /// location, which is never included.
        /// </summary>
        public static bool IncludeOnDrawing(BimSelection selection, APP_SiteWalkCompactItem siteWalk, bool includeLevel = true)
        {
            return IncludeOnDrawing(selection, siteWalk.PathCapturePoints.FirstOrDefault()?.Location, includeLevel);
        }

        /// <summary>
        /// Only the first location decides whether the checklist is shown, although GetMapPositions
        /// later places a sign for every one of its locations.
        /// </summary>
        public static bool IncludeOnDrawing(BimSelection selection, ChecklistCompactItem checklist, bool includeLevel = true)
        {
            var firstLocation = checklist.Locations?.FirstOrDefault();
            return IncludeOnDrawing(selection, firstLocation, includeLevel);
        }

        public static bool IncludeOnDrawing(BimSelection selection, ControlPlanRegistrationCompactItem checklist, bool includeLevel = true)
        {
            var firstLocation = checklist.Location;
            return IncludeOnDrawing(selection, firstLocation, includeLevel);
        }

        public static bool IncludeOnDrawing(BimSelection selection, APP_CaptureCompactItem captureItem, bool includeLevel = true)
        {
            return IncludeOnDrawing(selection, captureItem.Location, includeLevel);
        }

        /// <summary>
        /// Hierarchy items are checked as a non-map location type. The two map shortcuts in the
        /// string-based overload therefore never apply, and only drawing and level ID matches
        /// count.
        /// </summary>
        public static bool IncludeOnDrawing(BIMProxy.DrawingHierarchyItem hierarchyItem, LocationCompactItem location, bool includeLevel = true)
        {
            return IncludeOnDrawing(hierarchyItem.Drawing?.ExternalID, hierarchyItem.LevelExternalID, LocationType.IPadAREType, location, includeLevel);
        }

        /// <summary>
        /// A placed level in a stacking building shows every location from the same building, and
        /// every map-type location, without comparing drawing or level IDs. All other cases go
        /// through the ID-based overload.
        /// </summary>
        public static bool IncludeOnDrawing(BimSelection selection, LocationCompactItem location, bool includeLevel = true)
        {

            if (selection?.Building?.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Stacking && selection?.Level?.IsPlaced() == true)
            {
                if (location?.BuildingBaseID == selection.BuildingBaseID || location != null && LocationExtensions.GetLocationType(location) == LocationType.MapType)
                {
                    return true;
                }
            }
            // The level ID takes part in the match only when the selected level is placed.
            // Otherwise only a drawing ID match can include the registration.
            string levelExternalID = selection?.Level?.IsPlaced() == true ? selection?.BimDrawing?.LevelExternalID : null;

            // A null selection passes null IDs and LocationType.None, so the registration is
            // always excluded.
            return IncludeOnDrawing(selection?.BimDrawing?.DrawingExternalID, levelExternalID, selection?.LocationType ?? LocationType.None, location, includeLevel);
        }

        /// <summary>
        /// Decides membership by a fixed order of checks. Map rules come first, then an exact
        /// drawing ID match, then a level ID match restricted by includeLevel. An empty
        /// registration drawing ID never matches a drawing, because empty IDs are skipped before
        /// comparing.
        /// </summary>
        public static bool IncludeOnDrawing(string drawingExternalID, string levelExternalID, LocationType locationType, LocationCompactItem registration, bool includeLevel = true)
        {
            if (registration == null)
                return false;

            // On a map view, map-type registrations and any registration with latitude/longitude
            // are shown. This holds even if the registration also names a drawing.
            if (locationType == LocationType.MapType && LocationExtensions.GetLocationType(registration) == LocationType.MapType)
                return true;

            if (locationType == LocationType.MapType && registration.GetLatitudeLongitude().HasValue)
            {
                return true;
            }

            // A non-map view without drawing and level IDs cannot match anything.
            if (string.IsNullOrEmpty(drawingExternalID) && string.IsNullOrEmpty(levelExternalID))
                return false;

            if (!string.IsNullOrEmpty(registration.DrawingExternalID) && drawingExternalID == registration.DrawingExternalID)
                return true;

            // With includeLevel false, a level match counts only for a registration that has a
            // level ID but no drawing ID. For example, a registration on drawing "A" and level
            // "L1" is hidden on drawing "B" of level "L1", but shown if its drawing ID is empty.
            bool placedOn2DDrawing = includeLevel || (string.IsNullOrEmpty(registration.DrawingExternalID) && !string.IsNullOrEmpty(registration.LevelExternalID));
            if (placedOn2DDrawing && !string.IsNullOrEmpty(registration.LevelExternalID) && levelExternalID == registration.LevelExternalID)
                return true;

            return false;
        }

        /// <summary>
        /// A map hierarchy item counts a location only if it has latitude/longitude. A location
        /// with map coordinates alone is not counted.
        /// </summary>
        private static bool IncludeOnMap(BIMProxy.DrawingHierarchyItem item, LocationCompactItem location)
        {
            return item.Type == BIMProxy.DrawingHierarchyTypeEnum.Map && location.GetLatitudeLongitude().HasValue;
        }

        #endregion

        #region GetSigns

        /// <summary>
        /// Builds task signs from three sources: cached tasks, pending task actions in the outbox
        /// and, when ShowDrafts is set, drafts. Returns null when there are no folder filters and
        /// drafts are not requested, so callers must handle a missing result. An outbox action
        /// replaces the cached task it refers to, so one task never appears twice.
        /// </summary>
        public static TaskSignResult GetSigns(TaskFilter taskFilter, List<TaskCompactItem> allTasks, List<APP_Draft> allDrafts, BimSelection selection, bool includeOutbox = true)
        {
            if (taskFilter?.Filters?.Any() != true && taskFilter?.IncludeDrafts != true)
                return null;

            var signs = new List<RegistrationSign>();
            // Outbox actions are read once, before filtering, so the exclusion below sees every
            // pending action in the project.
            var outboxItems = includeOutbox ? Outbox<Field.Caching.Synchronization.TaskAction>.Instance.GetProjectActions().ToList() : new List<Caching.Synchronization.TaskAction>();
            // A cached task is dropped when any outbox action has its ObjectID. This is checked
            // against the unfiltered outbox, so the task stays hidden even if its action is
            // filtered out in the next step. tasks is null when allTasks is null.
            var tasks = allTasks?
                .Where(task => taskFilter.IncludeItem(task) && DrawingUtilities.IncludeOnDrawing(selection, task) && outboxItems.All(x => x.ObjectID != task.TaskID))
                .ToList();

            // Outbox actions are limited to the shown drawing. Draft actions are kept only when
            // drafts are shown. The task filter's IncludeItem is not applied to them.
            outboxItems = outboxItems
                .Where(action => DrawingUtilities.IncludeOnDrawing(selection, action) && (taskFilter.ShowDrafts || !action.IsDraft))
                .ToList();

            foreach (TaskCompactItem task in tasks ?? new List<TaskCompactItem>())
            {
                // A task has one location, so it gives at most one sign. Tasks whose location
                // cannot be resolved are left out silently.
                var positionOpt = GetMapPosition(selection, task.Location);
                if (positionOpt != null)
                    signs.Add(ToSign(task, positionOpt.Value));
            }

            foreach (var action in outboxItems)
            {
                // Only the first resolved position of an action becomes a sign.
                var positions = GetMapPositions(selection, action);
                if (positions == null)
                    continue;

                signs.Add(ToSign(action, positions.FirstOrDefault()));
            }

            // Stays an empty list when drafts are hidden. It becomes null when drafts are shown
            // but allDrafts is null.
            List<APP_Draft> drafts = new List<APP_Draft>();
            if (taskFilter.ShowDrafts)
            {
                // Drafts are excluded by DraftGuid against the already filtered outbox list,
                // unlike tasks, which are checked against the full outbox.
                drafts = allDrafts?
                    .Where(draft => taskFilter.IncludeItem(draft) && DrawingUtilities.IncludeOnDrawing(selection, draft.Location) && outboxItems.All(x => x.DraftGuid != draft.DraftGuid))
                    .ToList();

                foreach (APP_Draft draft in drafts ?? new List<APP_Draft>())
                {
                    var positions = GetMapPositions(selection, draft);
                    if (positions == null)
                        continue;

                    signs.Add(ToSign(draft, positions.FirstOrDefault()));
                }
            }

            return new TaskSignResult { Drafts = drafts, Signs = signs, Tasks = tasks, OutboxTasks = outboxItems };
        }

        /// <summary>
        /// Checklist signs from cached checklists and pending checklist actions. Returns null when
        /// the filter has no identifiers. Cached checklists get one sign per resolved location,
        /// while outbox actions get only one.
        /// </summary>
        public static ChecklistSignResult GetSigns(ChecklistFilter filter, List<ChecklistCompactItem> allChecklists, BimSelection selection, bool includeOutbox = true)
        {
            if (filter?.Identifiers?.Any() != true)
                return null;

            var signs = new List<RegistrationSign>();
            var outboxItems = includeOutbox ? Outbox<ChecklistAction>.Instance.GetProjectActions().ToList() : new List<ChecklistAction>();
            // InOutbox matches planned checklists by PlannedID and others by ID. An outbox edit
            // therefore hides the cached checklist, including its planned placeholder.
            var checklists = allChecklists?
                .Where(checklist => filter.IncludeItem(checklist) && DrawingUtilities.IncludeOnDrawing(selection, checklist) && !InOutbox(checklist, outboxItems))
                .ToList();

            // Unlike task actions, checklist actions must also pass the filter's IncludeItem.
            outboxItems = outboxItems
                .Where(action => filter.IncludeItem(action) && DrawingUtilities.IncludeOnDrawing(selection, action))
                .ToList();

            foreach (var checklist in checklists ?? new List<ChecklistCompactItem>())
            {
                // A checklist with three resolvable locations yields three signs with the same
                // text.
                GetMapPositions(selection, checklist)?.ForEach(p => signs.Add(ToSign(checklist, p)));
            }

            foreach (ChecklistAction action in outboxItems)
            {
                var positions = GetMapPositions(selection, action);
                if (positions == null)
                    continue;

                signs.Add(ToSign(action, positions.FirstOrDefault()));
            }

            return new ChecklistSignResult { Checklists = checklists, OutboxChecklists = outboxItems, Signs = signs };
        }

        /// <summary>
        /// Control plan registration signs. The pending actions come from RegistrationUtilities for
        /// the filter's item IDs, with the inspection flag set when the plan type is
        /// InspectionPlan. Returns null when the filter has no item IDs.
        /// </summary>
        public static ControlPlanRegistrationSignResult GetSigns(ControlPlanRegistrationFilter filter, List<ControlPlanRegistrationCompactItem> allItems, BimSelection selection, bool includeOutbox = true)
        {
            if (filter?.ItemIDs?.Any() != true)
                return null;
            var signs = new List<RegistrationSign>();
            var outboxItems = includeOutbox ? RegistrationUtilities.GetAllTypeRegistrationActionsFromItemIDs(filter.ItemIDs, filter.PlanType == ControlPlanTypeEnum.InspectionPlan) : new List<RegistrationAction>();
            // Cached registrations are dropped when InOutbox finds a pending action by PlannedID
            // or ID. This is checked before the actions are limited to the drawing.
            var registrations = allItems?
                .Where(item => filter.IncludeItem(item) && DrawingUtilities.IncludeOnDrawing(selection, item) && !InOutbox(item, outboxItems))
                .ToList();
            foreach (var registration in registrations ?? new List<ControlPlanRegistrationCompactItem>())
            {
                GetMapPositions(selection, registration)?.ForEach(p => signs.Add(ToSign(registration, p)));
            }
            // Each action is converted to ControlPlanRegistrationCompactItem so that the
            // compact-item drawing check can be applied to it.
            outboxItems = outboxItems
                .Where(a => DrawingUtilities.IncludeOnDrawing(selection, (ControlPlanRegistrationCompactItem)a))
                .ToList();

            foreach (RegistrationAction action in outboxItems)
            {
                // The position comes from the wrapped inner action, not from the
                // RegistrationAction itself.
                var positions = GetMapPositions(selection, action.Action);
                if (positions == null)
                    continue;
                signs.Add(ToSign(action, positions.FirstOrDefault()));
            }

            return new ControlPlanRegistrationSignResult { Registrations = registrations, OutboxRegistrations = outboxItems, Signs = signs };
        }

        /// <summary>
        /// Capture signs. Unlike the other overloads, there is no early null return and the filter
        /// is used without a null check. The returned CaptureItems is never null.
        /// </summary>
        public static CaptureSignResult GetSigns(CaptureFilter filter, List<APP_CaptureCompactItem> allItems, BimSelection selection, bool includeOutbox = true)
        {
            var signs = new List<RegistrationSign>();
            var outboxItems = includeOutbox ? Outbox<CaptureAction>.Instance.GetProjectActions().ToList() : new List<CaptureAction>();
            var items = allItems?
                    .Where(item => filter.IncludeItem(item) && DrawingUtilities.IncludeOnDrawing(selection, item) && outboxItems.All(x => x.ObjectID != item.ID))
                    .ToList() ?? new List<APP_CaptureCompactItem>();

            outboxItems = outboxItems
                .Where(action => filter.IncludeItem(action) && DrawingUtilities.IncludeOnDrawing(selection, action))
                .ToList();

            foreach (var item in items)
            {
                GetMapPositions(selection, item)?.ForEach(p => signs.Add(ToSign(item, p)));
            }

            foreach (CaptureAction action in outboxItems)
            {
                var positions = GetMapPositions(selection, action);

                if (positions == null)
                    continue;

                signs.Add(ToSign(action, positions.FirstOrDefault()));
            }
            return new CaptureSignResult { CaptureItems = items, OutboxCaptureItems = outboxItems, Signs = signs };
        }

        /// <summary>
        /// Linearly blends the minimum and maximum path colors by where the walk's date falls
        /// between the two dates. For example, with dates ten days apart and a walk five days after
        /// the minimum, t is 0.5 and each channel is the average of the two colors. Equal minimum
        /// and maximum dates give t of 1, the maximum color. t is not clamped.
        /// </summary>
        public static Color GetSiteWalkPathColor(DateTime minDate, DateTime maxDate, DateTime siteWalkDate)
        {
            Color minDatePathColor = FieldColors.SiteWalkMinimumDatePathColor;
            Color maxDatePathColor = FieldColors.SiteWalkMaximumDatePathColor;
            double t = minDate.Equals(maxDate) ? 1 : (siteWalkDate - minDate).TotalDays / (maxDate - minDate).TotalDays;
            // A NaN ratio is mapped to the minimum color.
            if (double.IsNaN(t))
                t = 0;

            var r = maxDatePathColor.R * t + (minDatePathColor.R * (1 - t));
            var g = maxDatePathColor.G * t + (minDatePathColor.G * (1 - t));
            var b = maxDatePathColor.B * t + (minDatePathColor.B * (1 - t));

            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Builds one colored line per site walk that passes the drawing check and the filter.
        /// Colors run from oldest to newest creation date among the included walks. A walk whose
        /// capture points all fail to resolve still gets an entry with an empty Positions list.
        /// </summary>
        public static List<CaptureSiteWalkLineResult> GetSiteWalkLines(SiteWalkFilter filter, List<APP_SiteWalkCompactItem> allItems, BimSelection selection)
        {
            var items = allItems?
                .Where(item => DrawingUtilities.IncludeOnDrawing(selection, item) && filter.IncludeItem(item))
                .ToList() ?? new List<APP_SiteWalkCompactItem>();

            var result = new List<CaptureSiteWalkLineResult>();

            // Returning early also avoids calling Min and Max on an empty sequence, which would
            // throw InvalidOperationException.
            if (!items.Any())
                return result;

            DateTime minDate = items.Min(x => x.CreationDate);
            DateTime maxDate = items.Max(x => x.CreationDate);

            foreach (var item in items)
            {
                var positions = new List<Double2>();

                // Capture points keep path order. Points that cannot be placed are skipped, so the
                // line joins the remaining points directly.
                foreach (var captureItem in item.PathCapturePoints)
                {
                    var position = GetMapPosition(selection, captureItem.Location);
                    if (position != null)
                        positions.Add(position.Value);
                }

                var result2D3D = new CaptureSiteWalkLineResult
                {
                    LineColor = GetSiteWalkPathColor(minDate, maxDate, item.CreationDate),
                    Positions = positions
                };

                result.Add(result2D3D);
            }

            return result;

        }

        #endregion

        #region ToSign

        /// <summary>
        /// ORing with 0xff000000 forces the alpha byte to fully opaque whatever StatusColor holds.
        /// Only planned checklists get a border. A BorderColor of 0 means no border color is set.
        /// </summary>
        private static RegistrationSign ToSign(ChecklistCompactItem checklist, Double2 position)
        {
            uint color = checklist.StatusColor | 0xff000000;
            uint borderColor = checklist.Status == ChecklistStatusEnum.Planned ? 0xFF0055D4 : 0;
            string text = GetSignText(checklist);
            return new RegistrationSign { Text = text, Color = color, BorderColor = borderColor, Position = position };
        }

        /// <summary>
        /// Every pending outbox action, whatever its kind, is drawn in the same fixed dark blue.
        /// Only the text tells them apart.
        /// </summary>
        private static RegistrationSign ToSign(ChecklistAction action, Double2 position)
        {
            uint color = CalbedexColors.BlueDark.ColorToUInt() | 0xff000000;
            string text = GetSignText(action);
            return new RegistrationSign { Text = text, Color = color, Position = position };
        }

        /// <summary>
        /// Same status and border rule as for checklists, using the combined check status.
        /// </summary>
        private static RegistrationSign ToSign(ControlPlanRegistrationCompactItem checklist, Double2 position)
        {
            uint color = checklist.StatusColor | 0xff000000;
            uint borderColor = checklist.Status == CombinedCheckStatusEnum.Planned ? 0xFF0055D4 : 0;
            string text = GetSignText(checklist);
            return new RegistrationSign { Text = text, Color = color, BorderColor = borderColor, Position = position };
        }

        /// <summary>
        /// The isInspectionTask flag switches the color to the combined check status color. No call
        /// in this class sets it.
        /// </summary>
        private static RegistrationSign ToSign(TaskCompactItem task, Double2 position, bool isInspectionTask = false)
        {
            uint color = (isInspectionTask ? task.CombinedCheckStatusColor : task.StatusColor) | 0xff000000;
            string text = GetSignText(task);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        /// <summary>
        /// Drafts use a fixed light gray instead of a status color.
        /// </summary>
        private static RegistrationSign ToSign(APP_Draft draft, Double2 position)
        {
            uint color = CalbedexColors.GrayLighter.ColorToUInt() | 0xff000000;
            string text = GetSignText(draft);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        private static RegistrationSign ToSign(Caching.Synchronization.TaskAction action, Double2 position)
        {
            uint color = CalbedexColors.BlueDark.ColorToUInt() | 0xff000000;
            string text = GetSignText(action);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        /// <summary>
        /// Stored captures use a fixed green. Their pending actions use the shared outbox blue.
        /// </summary>
        private static RegistrationSign ToSign(APP_CaptureCompactItem item, Double2 position)
        {
            uint color = CalbedexColors.Green.ColorToUInt() | 0xff000000;
            string text = GetSignText(item);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        private static RegistrationSign ToSign(CaptureAction action, Double2 position)
        {
            uint color = CalbedexColors.BlueDark.ColorToUInt() | 0xff000000;
            string text = GetSignText(action);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        private static RegistrationSign ToSign(RegistrationAction action, Double2 position)
        {
            uint color = CalbedexColors.BlueDark.ColorToUInt() | 0xff000000;
            string text = GetSignText(action);

            return new RegistrationSign
            {
                Text = text,
                Color = color,
                Position = position
            };
        }

        /// <summary>
        /// Picks the label shown on a sign and used to size its hit area, by runtime type. Outbox
        /// actions with ObjectID 0 get a localized "(new)" suffix. In projects marked as sold-unit
        /// projects, tasks show a localized "Deficiency" instead of their identifier. Drawing links
        /// return null, so they get no text. Any other type throws ArgumentOutOfRangeException, so
        /// every type hit-tested in GetNearestRegistrationsAndDistances must have a case here.
        /// </summary>
        public static string GetSignText(object compactItemOrAction)
        {
            string identifier;
            switch (compactItemOrAction)
            {
                case TaskCompactItem c:
                    return UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject ? L.T("Deficiency") : c.IdentificationField;
                case Caching.Synchronization.TaskAction c:
                    identifier = UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject ? L.T("Deficiency") : c.IdentificationField;
                    if (c.ObjectID == 0)
                        identifier += " (" + L.T("new") + ")";
                    return identifier;
                case ChecklistCompactItem c:
                    return c.Title;
                case ChecklistAction c:
                    identifier = c.IdentificationField;
                    if (c.ObjectID == 0)
                        identifier += " (" + L.T("new") + ")";
                    return identifier;
                // A draft with an empty or null title shows a localized placeholder instead of a
                // blank sign.
                case APP_Draft c:
                    if (string.IsNullOrEmpty(c.Title))
                        return L.T("Untitled draft");
                    return c.Title;
                case RegistrationAction action:
                    return action.Title;
                case ControlPlanRegistrationCompactItem registrationItem:
                    return registrationItem.Title;
                case ControlPlanRegistrationAction action:
                    identifier = action.Name;
                    if (action.ObjectID == 0)
                        identifier += " (" + L.T("new") + ")";
                    return identifier;
                case APP_CaptureCompactItem c:
                    // Captures without a name show a localized "untitled" label.
                    return string.IsNullOrEmpty(c.Name) ? L.T("untitled") : c.Name;
                case CaptureAction c:
                    identifier = c.Data.Name;
                    if (c.ObjectID == 0)
                        identifier += " (" + L.T("new") + ")";
                    return identifier;
                // Null text makes the hit test fall back to plain point distance, because no text
                // size is measured.
                case APP_DrawingLink _:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException("GetSignText must implement '" + compactItemOrAction.GetType().Name + "'");
            }
        }

        #endregion

        #region Outbox items

        /// <summary>
        /// Planned checklists are matched on PlannedID. All others are matched on ObjectID equal to
        /// the item's ID. An empty outbox list gives false.
        /// </summary>
        public static bool InOutbox(ChecklistCompactItem item, List<ChecklistAction> outboxItems)
        {
            if (item.Status == ChecklistStatusEnum.Planned)
                return outboxItems.Any((ChecklistAction action) => action.PlannedID == item.PlannedID);
            else
                return outboxItems.Any((ChecklistAction action) => action.ObjectID == item.ID);
        }

        /// <summary>
        /// Same matching rule as for checklists, applied to control plan registrations and their
        /// wrapped actions.
        /// </summary>
        public static bool InOutbox(ControlPlanRegistrationCompactItem item, List<RegistrationAction> outboxItems)
        {
            if (item.Status == CombinedCheckStatusEnum.Planned)
                return outboxItems.Any((RegistrationAction action) => action.PlannedID == item.PlannedID);
            else
                return outboxItems.Any((RegistrationAction action) => action.ObjectID == item.ID);
        }

        #endregion

        #region GetNearestRegistrations

        /// <summary>
        /// Hit-tests cached tasks and pending task actions and wraps them as callouts. The result
        /// is the cached hits followed by the outbox hits, each part sorted by distance but not
        /// merged, so callers that want one order must sort the tuples themselves.
        /// </summary>
        public static IEnumerable<(double, DrawingCalloutItem)> GetNearestRegistrations(
            List<TaskCompactItem> tasks,
            List<Caching.Synchronization.TaskAction> outboxTasks,
            Double2 tapPosition,
            DrawingTileMapView tileMapView,
            BimSelection selection,
            Func<DrawingCalloutItem, System.Windows.Input.ICommand> moreCommand)
        {
            // Tasks go through the single-location GetMapPosition overload, which returns a list
            // despite its name.
            var registrations = GetNearestRegistrationsAndDistances(tasks, tapPosition, tileMapView, selection, (selection, task) => GetMapPosition(selection, task));
            var outboxRegistrations = GetNearestRegistrationsAndDistances(outboxTasks, tapPosition, tileMapView, selection);
            var tasksMapped = registrations.Select(t => (t.Item1, (DrawingCalloutItem)new TaskDrawingCalloutItem(t.Item2, moreCommand)));
            var outboxMapped = outboxRegistrations.Select(t => (t.Item1, (DrawingCalloutItem)new TaskOutboxDrawingCalloutItem(t.Item2)));

            return tasksMapped.Concat(outboxMapped);
        }

        public static IEnumerable<(double, DrawingCalloutItem)> GetNearestRegistrations(
            List<ChecklistCompactItem> checklists,
            List<ChecklistAction> outboxChecklists,
            Double2 tapPosition,
            DrawingTileMapView tileMapView,
            BimSelection selection)
        {
            // Checklists use every location, so one checklist can appear once per nearby position.
            var registrations = GetNearestRegistrationsAndDistances(checklists, tapPosition, tileMapView, selection, (selection, registration) => GetMapPositions(selection, registration));
            var outboxRegistrations = GetNearestRegistrationsAndDistances(outboxChecklists, tapPosition, tileMapView, selection);

            var registrationsMapped = registrations.Select(t => (t.Item1, (DrawingCalloutItem)new ChecklistDrawingCalloutItem(t.Item2))); ;
            var outboxMapped = outboxRegistrations.Select(t => (t.Item1, (DrawingCalloutItem)new ChecklistDrawingCalloutItem(t.Item2)));

            return registrationsMapped.Concat(outboxMapped);
        }

        public static IEnumerable<(double, DrawingCalloutItem)> GetNearestRegistrations(
            List<ControlPlanRegistrationCompactItem> registration,
            List<RegistrationAction> actions,
            Double2 tapPosition,
            DrawingTileMapView tileMapView,
            BimSelection selection)
        {
            // Cached registrations become ControlPlanRegistrationDrawingCalloutItem. The outbox
            // hits already come back as callouts from the RegistrationAction overload.
            var registrations = GetNearestRegistrationsAndDistances(registration, tapPosition, tileMapView, selection, (selection, registration) => GetMapPositions(selection, registration));
            var outboxRegistrations = GetNearestRegistrationsAndDistances(actions, tapPosition, tileMapView, selection);

            var registrationsMapped = registrations.Select(t => (t.Item1, (DrawingCalloutItem)new ControlPlanRegistrationDrawingCalloutItem(t.Item2)));
            return registrationsMapped.Concat(outboxRegistrations);
        }

        /// <summary>
        /// Splits RegistrationActions by the type of their wrapped action and hit-tests each group
        /// separately. Wrapped actions of any other type are ignored. The result is task hits, then
        /// checklist hits, then registration hits, each group sorted on its own.
        /// </summary>
        public static IEnumerable<(double, DrawingCalloutItem)> GetNearestRegistrationsAndDistances(List<RegistrationAction> actions, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection)
        {
            if (actions?.Any() != true)
                return new List<(double, DrawingCalloutItem)>();

            List<Caching.Synchronization.TaskAction> taskActions = new List<Caching.Synchronization.TaskAction>();
            List<ChecklistAction> checklistActions = new List<ChecklistAction>();
            List<ControlPlanRegistrationAction> registrationActions = new List<ControlPlanRegistrationAction>();

            foreach (var action in actions)
            {
                switch (action.Action)
                {
                    case Caching.Synchronization.TaskAction ta:
                        taskActions.Add(ta);
                        break;
                    case ChecklistAction ca:
                        checklistActions.Add(ca);
                        break;
                    case ControlPlanRegistrationAction ra:
                        registrationActions.Add(ra);
                        break;
                }
            }

            var taskRegistrations = GetNearestRegistrationsAndDistances(taskActions, tapPosition, tileMapView, selection);
            var checklistRegistrations = GetNearestRegistrationsAndDistances(checklistActions, tapPosition, tileMapView, selection);
            var registrationRegistrations = GetNearestRegistrationsAndDistances(registrationActions, tapPosition, tileMapView, selection);

            // Task actions become outbox callouts. Checklist and registration actions use the same
            // callout types as their cached counterparts.
            var tasksMapped = taskRegistrations.Select(t => (t.Item1, (DrawingCalloutItem)new TaskOutboxDrawingCalloutItem(t.Item2)));
            var checklistsMapped = checklistRegistrations.Select(t => (t.Item1, (DrawingCalloutItem)new ChecklistDrawingCalloutItem(t.Item2)));
            var registrationMapped = registrationRegistrations.Select(t => (t.Item1, (DrawingCalloutItem)new ControlPlanRegistrationDrawingCalloutItem(t.Item2)));
            return tasksMapped.Concat(checklistsMapped).Concat(registrationMapped);
        }

        /// <summary>
        /// Returns only the drawing links, nearest first, without their distances. A link with a
        /// size can be hit anywhere near its rectangle.
        /// </summary>
        public static List<APP_DrawingLink> GetNearestRegistrations(List<APP_DrawingLink> drawingLinks, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection)
        {
            return GetNearestRegistrations(drawingLinks, tapPosition, tileMapView, selection, (selection, task) => GetMapPositions(selection, task));
        }

        /// <summary>
        /// Sync actions are placed through GetMapPositions, so only their first position is a
        /// problem only for signs. Here every resolved position is tested.
        /// </summary>
        public static List<(double, T)> GetNearestRegistrationsAndDistances<T>(List<T> actions, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection)
            where T : IFieldSyncAction, new()
        {
            return GetNearestRegistrationsAndDistances(actions, tapPosition, tileMapView, selection, (selection, task) => GetMapPositions(selection, task));
        }

        public static IEnumerable<(double, DrawingCalloutItem)> GetNearestRegistrations(List<APP_Draft> drafts, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection)
        {
            var items = GetNearestRegistrationsAndDistances(drafts, tapPosition, tileMapView, selection, (selection, draft) => GetMapPositions(selection, draft));
            return items.Select(item => (item.Item1, (DrawingCalloutItem)new DraftDrawingCalloutItem(item.Item2)));
        }

        /// <summary>
        /// Unlike the task and checklist overloads, cached and outbox captures are merged into one
        /// list and sorted by distance together. List.Sort is not stable, so hits at equal distance
        /// may come out in either order.
        /// </summary>
        public static List<DrawingCalloutItem> GetNearestRegistrations(List<APP_CaptureCompactItem> captureItems, List<CaptureAction> outboxCaptureItems, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection, Func<DrawingCalloutItem, System.Windows.Input.ICommand> moreCommand)
        {
            var registrations = GetNearestRegistrationsAndDistances(captureItems, tapPosition, tileMapView, selection, (selection, item) => GetMapPositions(selection, item));
            var outboxRegistrations = GetNearestRegistrationsAndDistances(outboxCaptureItems, tapPosition, tileMapView, selection);

            var registrationsMapped = registrations.Select(t => (t.Item1, new CaptureDrawingCalloutItem(t.Item2, moreCommand)));
            var outboxMapped = outboxRegistrations.Select(t => (t.Item1, new CaptureDrawingCalloutItem(t.Item2, moreCommand)));

            List<(double, CaptureDrawingCalloutItem)> result = new List<(double, CaptureDrawingCalloutItem)>();
            result.AddRange(registrationsMapped);
            result.AddRange(outboxMapped);
            result.Sort((x, y) => x.Item1.CompareTo(y.Item1));

            return result.Select(t => (DrawingCalloutItem)t.Item2).ToList();
        }

        /// <summary>
        /// Same as the capture overload but for site walk capture points, with no outbox part and
        /// no more-command.
        /// </summary>
        public static List<DrawingCalloutItem> GetNearestSiteWalkRegistrations(List<APP_CaptureCompactItem> captureItems, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection)
        {
            var registrations = GetNearestRegistrationsAndDistances(captureItems, tapPosition, tileMapView, selection, (selection, item) => GetMapPositions(selection, item));
            var registrationsMapped = registrations.Select(t => (t.Item1, new CaptureSiteWalkDrawingCalloutItem(t.Item2)));
            List<(double, CaptureSiteWalkDrawingCalloutItem)> result = new List<(double, CaptureSiteWalkDrawingCalloutItem)>();
            result.AddRange(registrationsMapped);
            result.Sort((x, y) => x.Item1.CompareTo(y.Item1));

            return result.Select(t => (DrawingCalloutItem)t.Item2).ToList();
        }

        /// <summary>
        /// Core hit test. Every resolved position of every item is converted to canvas space and
        /// scaled. Its distance to the tap is measured either to a drawing link's rectangle or to
        /// the sign. Hits closer than 30 are kept, sorted ascending. An item with several positions
        /// near the tap appears once per such position.
        /// </summary>
        private static List<(double, T)> GetNearestRegistrationsAndDistances<T>(List<T> list, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection, Func<BimSelection, T, List<Double2>> getMapPositions)
        {
            // A null list gives an empty result. The other list overloads rely on this when they
            // pass null lists.
            if (list == null)
                return new List<(double, T)>();

            // Canvas positions are multiplied by the inverse of the view's pixel scale before they
            // are compared with tapPosition, so the tap must be given in the same scaled units. A
            // pixel scale of 2 halves every canvas coordinate.
            double signMapToDeviceScale = 1 / tileMapView.PixelScale();

            var result = new List<(double, T)>();

            foreach (var task in list)
            {
                var positionsOpt = getMapPositions(selection, task);
                if (positionsOpt == null)
                    continue;

                string text = GetSignText(task);
                // Empty text and a missing signs renderer both end up as a zero text size after
                // GetValueOrDefault. GetDistanceToRegistrationSign treats a zero size as having no
                // text.
                Int2? textSizeOpt = string.IsNullOrEmpty(text) ? default(Int2) : tileMapView.signs?.GetSignTextSize(text);

                var selectionPortion2d = Double2.Zero;

                // Only drawing links with a non-zero width get a rectangular hit area, and only
                // when ZoomLevel minus 1 is at least ZoomThreshold. Below that zoom they are hit
                // like a point sign.
                if (task is APP_DrawingLink link && link.W != 0 && !(tileMapView.ZoomLevel - 1 < tileMapView.ZoomThreshold))
                {
                    double x = link.U;
                    double y = link.V;
                    double halfWidth = 0.5 * link.W;
                    double halfHeight = 0.5 * link.H;
                    var maxPosition = tileMapView.MapToCanvasSpace(new Double2(x + halfWidth, y + halfHeight));
                    var minPosition = tileMapView.MapToCanvasSpace(new Double2(x - halfWidth, y - halfHeight));

                    // The full rectangle size in canvas space is scaled and halved to give half
                    // extents. A scaled size of 40 by 20 gives half extents of 20 by 10.
                    selectionPortion2d = (maxPosition - minPosition) * signMapToDeviceScale / 2d;
                }

                foreach (var position in positionsOpt)
                {
                    var point = tileMapView.MapToCanvasSpace(position) * signMapToDeviceScale;
                    double distance;
                    var zero = Double2.Zero;

                    if (selectionPortion2d != zero)
                    {
                        // Two opposite corners are built from the half extents, with the X and Y
                        // offsets in opposite directions, and passed as the corner pair to the
                        // rectangle distance.
                        var maxPoint = point + new Double2(-selectionPortion2d.X, selectionPortion2d.Y);
                        var minPoint = point + new Double2(selectionPortion2d.X, -selectionPortion2d.Y);
                        // Adding 15 means a tap inside the rectangle scores 15. It ranks behind
                        // any sign hit closer than 15, and the rectangle only counts within 15
                        // units of its edge under the threshold of 30.
                        distance = Tools2D.GetDistanceFromPointToAxisAlignedRectangle(tapPosition, maxPoint, minPoint) + 15;
                    }
                    else
                        distance = GetDistanceToRegistrationSign(tileMapView, tapPosition, point, textSizeOpt.GetValueOrDefault());

                    // The threshold of 30 is in the same scaled units as the tap. Anything at 30
                    // or farther is not a hit.
                    if (distance < 30)
                        result.Add((distance, task));
                }
            }

            result.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            return result;
        }

        private static List<T> GetNearestRegistrations<T>(List<T> list, Double2 tapPosition, DrawingTileMapView tileMapView, BimSelection selection, Func<BimSelection, T, List<Double2>> getMapPositions)
        {
            var result = GetNearestRegistrationsAndDistances(list, tapPosition, tileMapView, selection, getMapPositions);
            return result.Select(x => x.Item2).ToList();
        }

        /// <summary>
        /// Measures a tap against one sign. With no text, or a zero text size, it uses the plain
        /// distance to the sign's position. In lollipop mode it uses the distance to a horizontal
        /// segment through the sign that is sized from its text. In any other drawing mode with
        /// text, the result stays double.MaxValue, which is never under the hit threshold.
        /// </summary>
        private static double GetDistanceToRegistrationSign(DrawingTileMapView tileMapView, Double2 tapPosition, Double2 compactItemPosition, Int2 textSize)
        {
            double distance = double.MaxValue;
            bool noText = !(tileMapView.signs is null) && tileMapView.signs.DrawingMode == TextDrawingMode.NoText;
            bool hasValidTextSize = textSize.X != 0 || textSize.Y != 0;

            if (noText || !hasValidTextSize)
            {
                // Keep it simple, fallback to the classic method hot spot to attach with.
                distance = tapPosition.Dist(compactItemPosition);
            }
            else if (!(tileMapView.signs is null) && tileMapView.signs.DrawingMode == TextDrawingMode.Lollipop)
            {
                // Fractions of the text width and height used to size the lollipop hot spot.
                const float lollipopTailCumPaddingW = 0.5f;
                const float lollipopTailCumPaddingH = 0.65f / 2f;

                // Calculate hot spot / offset to use for tap
                var hotSpotWidth = (float)textSize.X * lollipopTailCumPaddingW;
                var hotSpotHeight = (float)textSize.Y * lollipopTailCumPaddingH;

                // Half the segment length, despite the variable's name. With a text size of 100 by
                // 20, hotSpotWidth is 50, hotSpotHeight is 6.5 and the half length is 21.75. A
                // tall, narrow text gives a negative value, which only swaps the two endpoints.
                var halfHeight = (hotSpotWidth - hotSpotHeight) / 2f;

                var box2Offset = new Double2(halfHeight, 0);

                Double2 box2Up = compactItemPosition - box2Offset;
                Double2 box2Down = compactItemPosition + box2Offset;

                // The tap is scored by its distance to the segment from x minus 21.75 to x plus
                // 21.75 on the sign's own row. A tap anywhere along the label's width can
                // therefore hit.
                distance = Tools2D.DistanceToLineSegment(box2Up, box2Down, tapPosition);
            }

            return distance;
        }
        #endregion

        #region Breadcrumb

        /// <summary>
        /// Builds the single-span label naming what the drawing view shows. A map selection shows
        /// the selected map item's name, and a missing or separate drawing shows a localized
        /// "Select drawing". A drawing inside a stacking building shows the drawing's name.
        /// Otherwise it shows the level name, falling back to the drawing name.
        /// </summary>
        public static FormattedString GetFormattedDrawingBreadCrumb(BimSelection selection)
        {
            if (selection?.LocationType == LocationType.MapType)
                return GetFormattedBreadCrumbLabel(selection.SelectedMapTypeItem.Name);
            if (selection?.BimDrawing == null || selection?.IsSeparate == true)
                return GetFormattedBreadCrumbLabel(L.T("Select drawing"));

            string levelName = selection.Level?.Name;
            if (selection.Building != null && selection.Building.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Stacking)
            {
                if (selection.BimDrawing?.IsDrawing == true)
                    levelName = selection.BimDrawing?.Name;
            }

            return GetFormattedBreadCrumbLabel(levelName ?? selection.BimDrawing?.Name);
        }

        /// <summary>
        /// Null labels are skipped, so passing only nulls yields an empty FormattedString with no
        /// spans.
        /// </summary>
        private static FormattedString GetFormattedBreadCrumbLabel(params string[] labels)
        {
            var breadCrumbLabel = new FormattedString();

            foreach (var label in labels.Where(x => x != null))
            {
                breadCrumbLabel.Spans.Add(new Span
                {
                    Text = label,
                    ForegroundColor = CalbedexColors.GrayDark,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
                });
            }

            return breadCrumbLabel;
        }
        #endregion

        #region Tiles

        /// <summary>
        /// A drawing's tile folder is derived from its geometry cache path. A level's tile folder
        /// is derived from the level's cache path.
        /// </summary>
        public static string GetLocalDrawingPath(BimDrawing drawing)
        {
            return GetLocalDrawingPath(drawing.Geometry.CachePath);
        }

        public static string GetLocalDrawingPath(BIMProxy.ViewLevel level)
        {
            return GetLocalDrawingPath(level.CachePath);
        }

        /// <summary>
        /// The cache path is not used as a folder name directly. It is passed through
        /// AppUtils.HashMD5 and SanitizePath, and the result is placed under the project's tile
        /// folder.
        /// </summary>
        public static string GetLocalDrawingPath(string cachePath)
        {
            string folderName = Common.DependencyServices.DependencyServiceFactory.AppUtils.HashMD5(cachePath);
            return Path.Combine(GetLocalTilePath(), folderName.SanitizePath());
        }

        /// <summary>
        /// A folder without the map properties file counts as missing, even if other files are
        /// present.
        /// </summary>
        public static bool LocalDrawingExists(BimDrawing drawing)
        {
            string drawingPath = GetLocalDrawingPath(drawing);
            return Directory.Exists(drawingPath) && File.Exists(Path.Combine(drawingPath, MAP_PROPERTIES));
        }

        /// <summary>
        /// Tiles are stored per project under the persistent cache folder, using the current
        /// ProjectCache project ID. Switching projects therefore switches folders.
        /// </summary>
        public static string GetLocalTilePath()
        {
            return Path.Combine(Common.DependencyServices.DependencyServiceFactory.FileSystem.PersistentCacheFolderPath, ProjectCache.Instance.ProjectID.ToString(), "Tiles");
        }

        /// <summary>
        /// Only builds the two paths. Nothing is created or checked on disk.
        /// </summary>
        public static (string localFolderPath, string localEPSGFilePath) GetLocalEPSGPath()
        {
            string localFolderPath = Path.Combine(GetLocalTilePath(), "EPSG");
            string localEPSGFilePath = Path.Combine(localFolderPath, "EPSG.zip");
            return (localFolderPath, localEPSGFilePath);
        }
        #endregion

        #region Default filters
        /// <summary>
        /// Returns the saved task filter, or builds and stores a default one. Passing
        /// useSavedFilter false replaces the saved filter in the project settings with the default,
        /// so later calls that use the saved filter get the default too. Sold-unit projects default
        /// to the Ongoing, Approved and AnswerRequired folders. Other projects default to Inbox,
        /// Rejected, Completed and Ongoing.
        /// </summary>
        public static TaskFilter GetDefaultTaskFilter(bool useSavedFilter = true)
        {
            ProjectSettings settings = ProjectCache.Instance.Settings;
            if (!useSavedFilter || settings.TaskFilter == null)
            {
                var defaultSetting = new TaskFilter();
                if (UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
                {
                    defaultSetting.AddFilter(FolderFilterKindEnum.Ongoing);
                    defaultSetting.AddFilter(FolderFilterKindEnum.Approved);
                    defaultSetting.AddFilter(FolderFilterKindEnum.AnswerRequired);
                }
                else
                {
                    defaultSetting.AddFilter(FolderFilterKindEnum.Inbox);
                    defaultSetting.AddFilter(FolderFilterKindEnum.Rejected);
                    defaultSetting.AddFilter(FolderFilterKindEnum.Completed);
                    defaultSetting.AddFilter(FolderFilterKindEnum.Ongoing);
                }
                // The default is written back into the settings object, so the filter returned
                // later is the same instance.
                settings.TaskFilter = defaultSetting;
            }

            return settings.TaskFilter;
        }

        public static ChecklistFilter GetDefaultChecklistFilter(RegistrationMode mode)
        {
            ProjectSettings settings = ProjectCache.Instance.Settings;
            return settings.GetChecklistFilter(mode);
        }

        public static ControlPlanRegistrationFilter GetDefaultControlPlanRegistrationFilter(ControlPlanTypeEnum planType)
        {
            ProjectSettings settings = ProjectCache.Instance.Settings;
            return settings.GetControlPlanRegistrationFilter(planType);
        }

        public static CaptureFilter GetDefaultCapturePhotosFilter()
        {
            ProjectSettings settings = ProjectCache.Instance.Settings;
            // Created once and stored in the settings. Later calls return the stored filter,
            // including any changes made to it.
            return settings.CapturePhotoFilter ??= new CaptureFilter(new List<CaptureTypeEnum> { CaptureTypeEnum.Photo, CaptureTypeEnum.Image360 });
        }

        public static SiteWalkFilter GetDefaultCaptureSiteWalkFilter()
        {
            ProjectSettings settings = ProjectCache.Instance.Settings;
            // Same lazy create-and-store pattern as for the photo filter.
            return settings.CaptureSiteWalkFilter ?? (settings.CaptureSiteWalkFilter = new SiteWalkFilter());
        }

        #endregion

        #region Show Drawing From PlannedItem
        /// <summary>
        /// Chooses how a DrawingPage opens for a planned item's type. Zone counts open with a
        /// registration filter limited to that zone, and total counts open in location selection.
        /// Element groups open in view mode after switching the passed selection to model location.
        /// 2D assets open in plain view mode. An unknown type throws ArgumentOutOfRangeException.
        /// </summary>
        public static DrawingPage GetDrawingPageForPlannedItem(BimSelection clonedLocation, PlannedItem plannedItem, ControlPlanTypeEnum planType = ControlPlanTypeEnum.TestPlan, bool isModal = false)
        {
            DrawingPage drawingView;
            switch (plannedItem.Type)
            {
                case PlannedItemTypeEnum.Total:
                    drawingView = new DrawingPage(clonedLocation, Mode.SelectLocation, true, false, isModal);
                    break;
                case PlannedItemTypeEnum.CountOnZone:
                    List<string> zones = new List<string> { plannedItem.ZoneName };
                    drawingView = new DrawingPage(new ControlPlanRegistrationFilter(planType) { Zones = zones, ZoneSelectionType = FilterSelectionType.ShowSelectedItems },
                                                    clonedLocation, Mode.SelectLocation, true, isModal, plannedItem.ZoneName);
                    break;
                case PlannedItemTypeEnum.ElementGroup:
                    // This changes the passed selection itself, so callers should hand in a copy
                    // they do not reuse.
                    clonedLocation.LocationType = LocationType.ModelLocation;
                    drawingView = new DrawingPage(clonedLocation, Mode.ViewLocation, false, true, isModal);
                    break;
                case PlannedItemTypeEnum.Asset2D:
                    drawingView = new DrawingPage(clonedLocation, Mode.ViewLocation, false, false, isModal);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(plannedItem.Type));
            }

            return drawingView;
        }

        /// <summary>
        /// If ZoneUtilities finds no location for the zone, it falls back to the selection saved in
        /// the project settings, without zoom bounds. Otherwise the selection zooms to the zone's
        /// bounds.
        /// </summary>
        public static BimSelection GetZoneSelectionForPlannedItem(string zoneName)
        {
            var (location, zoomBounds) = ZoneUtilities.GetLocationForZone(zoneName);
            if (location == null)
            {
                return BimSelection.From(ProjectCache.Instance.Settings);
            }
            else
            {
                var selection = BimSelection.From(location);
                selection.ZoomBoundingBoxMin = zoomBounds.Min;
                selection.ZoomBoundingBoxMax = zoomBounds.Max;
                return selection;
            }
        }

        #endregion

        #region TaskCount

        /// <summary>
        /// Replacing the dictionary instead of clearing it means a reader that already holds the
        /// old instance is unaffected. All task counts are recomputed lazily on their next request.
        /// </summary>
        public static void SetTasksChanged()
        {
            lock (CountLocker)
            {
                DrawingHierarchyItemToTaskCount = new Dictionary<BIMProxy.DrawingHierarchyItem, int>();
            }
        }

        /// <summary>
        /// Without a filter, each checklist is counted by the first entry of Locations. With a
        /// filter, the Location property is used instead, together with the filter's IncludeItem.
        /// None of these non-task counts are cached.
        /// </summary>
        public static int GetCount(IEnumerable<ChecklistCompactItem> checklists, BIMProxy.DrawingHierarchyItem item, IItemFilter<ChecklistCompactItem> filter = null)
        {
            if (filter == null)
            {
                return GetCount(checklists?.Select(x => x.Locations?.FirstOrDefault()), item);
            }
            else
            {
                if (checklists == null)
                    return 0;

                // A null checklist list counts as 0. Each checklist is counted at most once per
                // hierarchy item.
                return checklists.Count(t => filter.IncludeItem(t) && IncludeOnItem(t.Location, item));
            }
        }
        public static int GetCount(IEnumerable<ControlPlanRegistrationCompactItem> controlPlanRegistrations, BIMProxy.DrawingHierarchyItem item, IItemFilter<ControlPlanRegistrationCompactItem> filter = null)
        {
            if (filter == null)
            {
                return GetCount(controlPlanRegistrations?.Select(x => x.Location), item);
            }
            else
            {
                if (controlPlanRegistrations == null)
                    return 0;

                return controlPlanRegistrations.Count(t => filter.IncludeItem(t) && IncludeOnItem(t.Location, item));
            }
        }

        public static int GetCount(IEnumerable<APP_CaptureCompactItem> captureItems, BIMProxy.DrawingHierarchyItem item, CaptureFilter filter = null)
        {
            if (filter == null)
            {
                return GetCount(captureItems?.Select(x => x.Location), item);
            }
            else
            {
                if (captureItems == null)
                    return 0;

                return captureItems.Count(t => filter.IncludeItem(t) && IncludeOnItem(t.Location, item));
            }
        }

        public static int GetCount(IEnumerable<APP_SiteWalkCompactItem> siteWalkItems, BIMProxy.DrawingHierarchyItem item, SiteWalkFilter filter = null)
        {
            if (filter == null)
            {
                // Site walks are counted by their first capture point; an empty path gives a null
                // location, which is not counted.
                return GetCount(siteWalkItems?.Select(x => x.PathCapturePoints.FirstOrDefault()?.Location), item);
            }
            else
            {
                if (siteWalkItems == null)
                    return 0;

                return siteWalkItems.Count(t => filter.IncludeItem(t) && IncludeOnItem(t.PathCapturePoints.FirstOrDefault()?.Location, item));
            }
        }

        /// <summary>
        /// Null locations are never counted, so items without a location add nothing.
        /// </summary>
        public static int GetCount(IEnumerable<LocationCompactItem> locations, BIMProxy.DrawingHierarchyItem item)
        {
            if (locations == null)
                return 0;

            return locations.Count(l => IncludeOnItem(l, item));
        }

        /// <summary>
        /// Task counts per hierarchy item are cached. The key is the item alone, so a different
        /// task list with the same filter returns the cached count until SetTasksChanged is called.
        /// A null filter always counts 0.
        /// </summary>
        public static int GetCount(IEnumerable<TaskCompactItem> tasks, BIMProxy.DrawingHierarchyItem item, TaskFilter filter)
        {
            if (filter == null)
                return 0;

            int filterHash = filter.GetHashCode();
            // A different filter hash empties the cache before it is read. Equality of hash codes
            // is what decides, so two filters with the same hash share cached counts.
            if (s_latestFilterHash != filterHash)
            {
                SetTasksChanged();
                s_latestFilterHash = filterHash;
            }

            int count;
            lock (CountLocker)
            {
                if (DrawingHierarchyItemToTaskCount.TryGetValue(item, out count))
                {
                    return count;
                }
            }

            // Counted outside the lock so that filtering does not hold it. Two callers may both
            // count the same item, and the later store overwrites the earlier one.
            count = tasks?.Count(t => filter.IncludeItem(t) && IncludeOnItem(t.Location, item)) ?? 0;

            lock (CountLocker)
            {
                DrawingHierarchyItemToTaskCount[item] = count;
            }

            return count;
        }

        /// <summary>
        /// Decides whether a location counts toward a hierarchy item. Map items need
        /// latitude/longitude. Items with a drawing or a level ID use the drawing check, with level
        /// matching only for building items. Any other item is a grouping node and counts the
        /// location if any of its descendants does.
        /// </summary>
        private static bool IncludeOnItem(LocationCompactItem location, BIMProxy.DrawingHierarchyItem item)
        {
            if (location == null)
                return false;

            if (item.Type == BIMProxy.DrawingHierarchyTypeEnum.Map)
            {
                return IncludeOnMap(item, location);
            }
            else if (item.Drawing != null || !string.IsNullOrEmpty(item.LevelExternalID))
            {
                return IncludeOnDrawing(item, location, item.Type == BIMProxy.DrawingHierarchyTypeEnum.Buildings);
            }
            else
            {
                // Recursion stops at the first matching child. A node with no children counts
                // nothing.
                foreach (var child in item.Children ?? new List<BIMProxy.DrawingHierarchyItem>())
                {
                    if (IncludeOnItem(location, child))
                        return true;
                }
                return false;
            }
        }
        #endregion

        #region OnItemTapped
        /// <summary>
        /// Opens the page for a tapped callout and reports whether the tap was handled. It returns
        /// true when a page is opened or an alert is shown instead. It returns false when a needed
        /// outbox action can no longer be read, when creating a planned registration is not
        /// permitted, or when no page applies. Navigation is posted to the main thread. Most pages
        /// are pushed modally inside an ExtendedNavigationPage.
        /// </summary>
        public static bool NavigateFromCalloutItem(Page opener, DrawingCalloutItem item, Mode mode, BimSelection selection)
        {
            var navigation = opener.Navigation;
            bool result = true;
            Page page = null;

            switch (item)
            {
                case TaskDrawingCalloutItem task:
                    // Tasks are shown through TaskUtilities and return at once, bypassing the
                    // modal push at the end.
                    Device.BeginInvokeOnMainThread(() => TaskUtilities.ShowTask(opener, task.Task));
                    return result;
                case TaskOutboxDrawingCalloutItem outboxTask:
                    // The pending action is looked up again by its Guid, because the callout only
                    // keeps the Guid.
                    if (!Outbox<Caching.Synchronization.TaskAction>.Instance.TryGetActionIfAvailable(outboxTask.Guid, out var taskAction))
                    {
                        return false; // Could not get sync action
                    }

                    page = new ComposeTaskPage(taskAction.Data, null, false, taskAction);
                    break;
                case DraftDrawingCalloutItem draft:
                    // A draft whose type cannot be edited only shows the reason. This still counts
                    // as handled.
                    var (canEditDraft, editTitle, editMessage) = TaskUtilities.CanEdit(draft.TypeID);
                    if (!canEditDraft)
                    {
                        opener.DisplayAlert(editTitle, editMessage, L.T("OK"));
                        return result;
                    }
                    page = new ComposeTaskPage(draft.Draft);
                    break;
                case ChecklistDrawingCalloutItem checklist:
                    if (checklist.IsOutboxItem)
                    {
                        if (!Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(checklist.Guid, out ChecklistAction checklistAction))
                        {
                            return false; // Could not get sync action
                        }
                        page = FieldChecklistUtilities.GetComposeChecklistPage(checklistAction);
                    }
                    else
                    {
                        var (checklistPage, canShow, title, message) = GetChecklistPage(checklist.ID, checklist.TypeID, checklist.PlannedID, checklist.Text, checklist.IsCreatedFromPlanned2D3DRegistration, selection);
                        if (!canShow)
                        {
                            opener.DisplayAlert(title, message, L.T("OK"));
                            return result;
                        }
                        else
                        {
                            page = checklistPage;
                        }
                    }
                    break;
                case ControlPlanRegistrationDrawingCalloutItem controlPlanRegistration:
                    // Task-type registrations open a report page pushed onto the stack rather than
                    // modally.
                    if (controlPlanRegistration.RegistrationType == ControlPlanRegistrationTypeEnum.Task)
                    {
                        page = new Field.Views.ReportPage(new ReportViewModel(item.ID));
                        Device.BeginInvokeOnMainThread(() => navigation.PushAsyncFixed(page));
                        return result;
                    }
                    else
                    {
                        // Create permission is checked before edit permission, because an
                        // unplanned registration can still be viewed as a printed document without
                        // create permission.
                        var (canEditRegistration, canCreateRegistration, title, message) = ControlPlanUtilities.CanEditControlPlanRegistration(controlPlanRegistration.ControlPlanItemIDs);

                        if (!canCreateRegistration)
                        {
                            // A planned registration has no document yet, so without create
                            // permission there is nothing to show.
                            if (controlPlanRegistration.IsPlanned)
                            {
                                opener.DisplayAlert(null, L.T("You do not have permission to create this registration."), L.T("OK"));
                                return false;
                            }
                            else
                            {
                                // The PDF viewer gets a factory that fetches the print service and
                                // prints the checklist with default export settings on a worker
                                // thread. The page is then pushed modally like the others.
                                page = Common.Views.PDFViewerPage.GetPage(() => Task.Run(async () => (await (await Field.Services.WS.GetPrintService()).PrintChecklistAsync(item.ID, new ChecklistExportSettings())).Value), item.Text, true);
                                break;
                            }
                        }

                        if (!canEditRegistration)
                        {
                            opener.DisplayAlert(title, message, L.T("OK"));
                            return result;
                        }

                        // Checklist-type registrations share the template and permission checks
                        // used for plain checklists.
                        if (controlPlanRegistration.RegistrationType == ControlPlanRegistrationTypeEnum.Checklist)
                        {
                            var (pageToNavigate, canShowRegistration, titleNew, messageNew) = GetChecklistPage(controlPlanRegistration.ID, controlPlanRegistration.TypeID, controlPlanRegistration.PlannedID, controlPlanRegistration.Text, controlPlanRegistration.IsCreatedFromPlanned2D3DRegistration, selection);
                            if (!canShowRegistration)
                            {
                                opener.DisplayAlert(titleNew, messageNew, L.T("OK"));
                                return result;
                            }
                            else
                            {
                                page = pageToNavigate;
                            }
                        }
                        else
                        {
                            if (controlPlanRegistration.IsOutboxItem)
                            {
                                if (!Outbox<ControlPlanRegistrationAction>.Instance.TryGetActionIfAvailable(item.Guid, out ControlPlanRegistrationAction action))
                                {
                                    return false; // Could not get sync action
                                }
                                page = new ComposeControlPlanRegistrationPage(action);
                            }
                            else
                            {
                                // Planned registrations open a new composition seeded with the
                                // planned ID and selection. Existing ones open by ID.
                                page = controlPlanRegistration.IsPlanned ? new ComposeControlPlanRegistrationPage(controlPlanRegistration.PlannedID, controlPlanRegistration.Text, selection) : new ComposeControlPlanRegistrationPage(item.ID, item.Text, controlPlanRegistration.IsCreatedFromPlanned2D3DRegistration);
                            }
                        }
                    }
                    break;
                case ZoneDrawingCalloutItem zone:
                    // The landing page's editable flag is false only when the drawing is in
                    // location selection or view mode.
                    page = new ZoneLandingPage(zone.Zone.Name, !(mode == Mode.SelectLocation || mode == Mode.ViewLocation), false);
                    break;
                case RoomDrawingCalloutItem roomItem:
                    page = new RoomLandingPage(roomItem.Selection.BuildingBaseID, roomItem.Selection.Room.UniqueID, RoomUtilities.GetDisplayName(roomItem.Selection.Room), !(mode == Mode.SelectLocation || mode == Mode.ViewLocation), false);
                    break;
                case CaptureDrawingCalloutItem capture:
                    if (capture.IsOutboxItem)
                    {
                        if (!Outbox<CaptureAction>.Instance.TryGetActionIfAvailable(capture.Guid, out CaptureAction captureAction))
                        {
                            return false; // Could not get sync action
                        }
                        page = new CaptureGalleryPage(captureAction);
                    }
                    else
                    {
                        page = new CaptureGalleryPage(capture.CompactItem, capture.CaptureType);
                    }
                    break;
                case CaptureSiteWalkDrawingCalloutItem siteWalk:
                    (opener as DrawingPage)?.OpenSiteWalk(siteWalk.CompactItem);
                    return true;
                case GisDrawingCalloutItem gis:
                    // GIS elements show their group attributes in a popup instead of a page.
                    Device.BeginInvokeOnMainThread(() => navigation.PushPopupAsyncFixed(new Field.Views.Popups.ElementInfoPage(gis.GisGroupData.Group.Attributes)));
                    return true;
                default:
                    break;
            }

            if (page != null)
            {
                Device.BeginInvokeOnMainThread(() => navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page)));
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Resolves the page for a checklist callout. A missing template yields its own title and
        /// message. A planned checklist also needs permission to create from the template and then
        /// opens a new composition. An existing checklist opens by ID. On success, the title and
        /// message are empty strings.
        /// </summary>
        private static (Page pageToNavigate, bool canShowRegistration, string title, string message) GetChecklistPage(int checklistID, int typeID, string plannedID, string itemTitle, bool isCreatedFromPlanned2D3DRegistration, BimSelection selection)
        {
            var (template, isTemplateAvailable, templateTitle, templateMessage) = FieldChecklistUtilities.IsChecklistTemplateAvailable(typeID);
            if (!isTemplateAvailable)
            {
                return (null, false, templateTitle, templateMessage);
            }
            else
            {
                Page page;
                if (!string.IsNullOrEmpty(plannedID))
                {
                    var (canCreate, title, message) = FieldChecklistUtilities.CanCreateChecklistFromTemplate(template, false);
                    if (!canCreate)
                    {
                        return (null, false, title, message);
                    }
                    else
                    {
                        page = FieldChecklistUtilities.GetComposeChecklistPage(typeID, plannedID, itemTitle, selection);
                    }
                }
                else
                {
                    page = FieldChecklistUtilities.GetChecklistPage(typeID, checklistID, itemTitle, isCreatedFromPlanned2D3DRegistration);
                }
                return (page, true, string.Empty, string.Empty);
            }
        }

        #endregion

        #region Get drawings

        /// <summary>
        /// Collects the ViewDrawings of the hierarchy depth-first, each parent before its children.
        /// A null hierarchy gives an empty list.
        /// </summary>
        public static List<BIMProxy.ViewDrawing> GetDrawings(List<BIMProxy.DrawingHierarchyItem> drawingHierarchy)
        {
            var result = new List<BIMProxy.ViewDrawing>();

            if (drawingHierarchy == null)
                return result;

            return GetDrawingsRecursively(drawingHierarchy, result);
        }

        private static List<BIMProxy.ViewDrawing> GetDrawingsRecursively(List<BIMProxy.DrawingHierarchyItem> items, List<BIMProxy.ViewDrawing> result)
        {
            foreach (var item in items ?? new List<BIMProxy.DrawingHierarchyItem>())
            {
                if (item.Drawing != null)
                    result.Add(item.Drawing);
                GetDrawingsRecursively(item.Children, result);
            }

            return result;
        }

        /// <summary>
        /// Unlike GetDrawings, a null hierarchy gives null. Besides real drawings, building nodes
        /// add their level as a BimDrawing when that level exists in the cached building data and
        /// is placed.
        /// </summary>
        public static List<BimDrawing> GetBimDrawings(List<BIMProxy.DrawingHierarchyItem> drawingHierarchy)
        {
            if (drawingHierarchy == null)
                return null;

            var result = new List<BimDrawing>();
            return GetBimDrawingsRecursively(drawingHierarchy, result);
        }

        private static List<BimDrawing> GetBimDrawingsRecursively(List<BIMProxy.DrawingHierarchyItem> items, List<BimDrawing> result)
        {
            foreach (var item in items ?? new List<BIMProxy.DrawingHierarchyItem>())
            {
                if (item.Drawing != null)
                {
                    result.Add(new BimDrawing(item.Drawing));
                }
                else if (item.Type == BIMProxy.DrawingHierarchyTypeEnum.Buildings)
                {
                    var level = ProjectCache.Instance.Bim.GetBuildingData(item.BuildingBaseID)?.GetLevel(item.LevelExternalID);
                    if (level != null && level.IsPlaced())
                        result.Add(new BimDrawing(level));
                }
                GetBimDrawingsRecursively(item.Children, result);
            }

            return result;
        }

        /// <summary>
        /// Sort comparer for hierarchy items. Buildings come first, then sites. Within a group,
        /// items with an elevation come before items without one, and higher elevations come before
        /// lower ones, so 10 sorts before 3. Ties are ordered by their labels after
        /// StringExtensions.Pad10.
        /// </summary>
        public static int CompareDrawingHierarchyItems(BIMProxy.DrawingHierarchyItem item1, BIMProxy.DrawingHierarchyItem item2)
        {
            // A building and a site compare as building first, because the building check runs
            // before the site check.
            if (item1.Type == BIMProxy.DrawingHierarchyTypeEnum.Buildings && item2.Type != BIMProxy.DrawingHierarchyTypeEnum.Buildings)
            {
                return -1;
            }

            if (item1.Type != BIMProxy.DrawingHierarchyTypeEnum.Buildings && item2.Type == BIMProxy.DrawingHierarchyTypeEnum.Buildings)
            {
                return 1;
            }

            if (item1.Type == BIMProxy.DrawingHierarchyTypeEnum.Sites && item2.Type != BIMProxy.DrawingHierarchyTypeEnum.Sites)
            {
                return -1;
            }

            if (item1.Type != BIMProxy.DrawingHierarchyTypeEnum.Sites && item2.Type == BIMProxy.DrawingHierarchyTypeEnum.Sites)
            {
                return 1;
            }

            if (item1.Elevation.HasValue && !item2.Elevation.HasValue)
            {
                return -1;
            }

            if (!item1.Elevation.HasValue && item2.Elevation.HasValue)
            {
                return 1;
            }

            if (item1.Elevation.HasValue && item2.Elevation.HasValue)
            {
                // Equal elevations fall through to the label comparison.
                if (item1.Elevation > item2.Elevation)
                {
                    return -1;
                }
                else if (item1.Elevation < item2.Elevation)
                {
                    return 1;
                }
            }

            return StringExtensions.Pad10(item1.Label).CompareTo(StringExtensions.Pad10(item2.Label));
        }

        /// <summary>
        /// Compares a cached drawing with the latest one. The second value is false only when the
        /// latest drawing has a higher ID, and then the first value is true. Otherwise the first
        /// value is true if the cache path, any of the nine Drawing2Site origin, U or V components,
        /// or the scale differs. A Drawing2Site missing on only one side counts as a change.
        /// </summary>
        public static (bool, bool) HasDrawingChanged(BIMProxy.ViewDrawing currentDrawing, BIMProxy.ViewDrawing latestDrawing)
        {
            // A higher latest ID short-circuits, without comparing geometry or scale.
            if (currentDrawing.ID < latestDrawing.ID)
                return (true, false);

            bool pathChanged = currentDrawing.Geometry.CachePath != latestDrawing.Geometry.CachePath;
            bool UVTransformationChanged = currentDrawing.Geometry.Drawing2Site?.Origin.X != latestDrawing.Geometry.Drawing2Site?.Origin.X
                                            || currentDrawing.Geometry.Drawing2Site?.Origin.Y != latestDrawing.Geometry.Drawing2Site?.Origin.Y
                                            || currentDrawing.Geometry.Drawing2Site?.Origin.Z != latestDrawing.Geometry.Drawing2Site?.Origin.Z
                                            || currentDrawing.Geometry.Drawing2Site?.UVec.X != latestDrawing.Geometry.Drawing2Site?.UVec.X
                                            || currentDrawing.Geometry.Drawing2Site?.UVec.Y != latestDrawing.Geometry.Drawing2Site?.UVec.Y
                                            || currentDrawing.Geometry.Drawing2Site?.UVec.Z != latestDrawing.Geometry.Drawing2Site?.UVec.Z
                                            || currentDrawing.Geometry.Drawing2Site?.VVec.X != latestDrawing.Geometry.Drawing2Site?.VVec.X
                                            || currentDrawing.Geometry.Drawing2Site?.VVec.Y != latestDrawing.Geometry.Drawing2Site?.VVec.Y
                                            || currentDrawing.Geometry.Drawing2Site?.VVec.Z != latestDrawing.Geometry.Drawing2Site?.VVec.Z;
            bool scaleChanged = currentDrawing.Scale != latestDrawing.Scale;

            return (pathChanged || UVTransformationChanged || scaleChanged, true);

        }
        #endregion
    }
}
