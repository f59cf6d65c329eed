/*
 * Builds and shows the zone filter popup from the cached project configuration's zone layers. It
 * also decides whether a zone belongs to a BIM selection, and resolves a zone name to a view
 * location and a bounding box. The popup offers a "Without zone" entry plus the zone names, either
 * as one flat list or grouped by layer. The caller's callback and the shared FilterUtilities
 * handlers receive the choice.
 */
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Resources;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using RalsaRo.Geometry2D;
using Field.Caching;
using Field.Models;
using Field.Services;
using Field.Service;
using Field.Views.GlobalSearch;
using FilterResult = Field.Utilities.FilterSelectionResult<string>;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.Utilities
{
    class ZoneUtilities
    {
        /// <summary>
        /// MatchName of the "Without zone" entry, which keeps it apart from real zone names in the
        /// selection result.
        /// </summary>
        public const string SELECT_NONE = "select_none";

        public static void ShowSelectZonePage(List<string> selectedZones, FilterSelectionType zoneSelectionType, Action<FilterResult> callback, Action closed = null)
        {
            var config = ProjectCache.Instance.ProjectConfiguration;
            string title = L.T("Select zone");
            FilterPopupPage<string> filterPage;

            var popupConfig = new SelectItemPopupPage.Configuration
            {
                OrderBy = SortType.Ascending,
                AllowToggleBetweenMultiSingleSelection = true,
                ShowClearButton = true
            };

            // With no zones, the popup is still created, wired and pushed, but empty and showing
            // an error status, so the callback stays attached.
            bool hasZones = config?.GetAllZones()?.Any() == true;
            if (!hasZones)
            {
                filterPage = new FilterPopupPage<string>(title, new List<ListItem>(), popupConfig);
                filterPage.ShowErrorStatus(L.T("No zones"), L.T("Ask the project administrator to add zones via the web interface."));
            }
            else
            {
                // Pre-checked only when the current filter is ShowAllWithout.
                var withoutItem = new ListItem() { Name = L.T("Without zone"), MatchName = SELECT_NONE, Checked = zoneSelectionType == FilterSelectionType.ShowAllWithout };
                // A single layer with no name is shown as a flat list instead of one nameless
                // group.
                if (config.ZoneLayers.Count == 1 && string.IsNullOrEmpty(config.ZoneLayers.FirstOrDefault()?.Name))
                {
                    var zoneLayerItems = GetZoneItems(config.ZoneLayers.FirstOrDefault(), selectedZones);
                    zoneLayerItems.Insert(0, withoutItem);
                    filterPage = new FilterPopupPage<string>(title, zoneLayerItems, popupConfig);
                }
                else
                {
                    // Layers without zones are dropped. The rest are ordered by their Pad10 form
                    // of the name, and each becomes a named group.
                    var zoneLayerGroups = config.ZoneLayers
                        .Where(layer => (layer.Zones?.Any()).GetValueOrDefault())
                        .OrderBy(layer => layer.Name.Pad10())
                        .Select(layer => GetZoneLayerGroup(layer, selectedZones))
                        .ToList();
                    // The "Without zone" entry sits in its own unnamed group at the top.
                    zoneLayerGroups.Insert(0, new ViewModelSearchable<ListItem>.ItemGroup() { withoutItem });
                    filterPage = new FilterPopupPage<string>(title, zoneLayerGroups, popupConfig);
                }
            }
            filterPage.Callback = callback;
            filterPage.Closed = closed;
            filterPage.ItemsSelected += FilterUtilities.FilterPopupPage_ItemsSelected<string>;
            filterPage.Popped += FilterUtilities.FilterPopupPage_Popped<string>;
            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(filterPage, true);
        }

        private static List<ListItem> GetZoneItems(APP_ZoneLayer layer, List<string> selectedZones)
        {
            // Names are sorted, then de-duplicated, so zones sharing a name in one layer appear
            // once. The name serves as display text, match key and data. With a null
            // selectedZones, nothing starts checked.
            return layer.Zones.OrderBy(zone => zone.Name.Pad10())
                .Select(zone => zone.Name)
                .Distinct()
                .Select(zone => new ListItem() { Name = zone, MatchName = zone, Checked = selectedZones?.Contains(zone) ?? false, Data = zone })
                .ToList();
        }
        private static ViewModelSearchable<ListItem>.ItemGroup GetZoneLayerGroup(APP_ZoneLayer layer, List<string> selectedZones)
        {
            return new ViewModelSearchable<ListItem>.ItemGroup(GetZoneItems(layer, selectedZones)) { Name = layer.Name };
        }

        public static APP_Zone GetZone(List<string> zoneNames, APP_ZoneLayer layer)
        {
            // Returns the first zone in the layer whose name is in zoneNames, or null when layer
            // or its zones are null.
            return layer?.Zones?.FirstOrDefault(z => zoneNames.Contains(z.Name));
        }

        /// <summary>
        /// The order of checks matters. A world-coordinate selection matches any zone with a
        /// lat/lon mesh, even in another building. Otherwise the building must match, and then one
        /// of three tests must hold: a matching non-blank drawing ID, a matching non-blank level ID
        /// on a placed level, or a roads building with a placed level and a zone with a world mesh.
        /// </summary>
        public static bool ZoneIsOnDrawing(BimSelection selection, APP_Zone zoneArea)
        {
            if (selection.LocationType == LocationType.WorldCoordinates && zoneArea.LatLonZoneMesh?.Positions?.Any() == true)
            {
                return true;
            }
            if (selection.BuildingBaseID != zoneArea.BuildingBaseID)
            {
                return false;
            }
            if (selection.DrawingExternalID == zoneArea.DrawingExternalID && !string.IsNullOrWhiteSpace(zoneArea.DrawingExternalID))
            {
                return true;
            }
            if (selection.Level?.IsPlaced() == true && selection.LevelExternalID == zoneArea.LevelExternalID && !string.IsNullOrWhiteSpace(zoneArea.LevelExternalID))
            {
                return true;
            }
            if (selection.Level?.IsPlaced() == true && selection.Building?.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Roads && zoneArea.WorldZoneMesh?.Positions?.Any() == true)
            {
                return true;
            }
            return false;
        }

        public static (APP_ViewLocation loc, AABS aabs) GetLocationForZone(string zoneName)
        {
            // All zones with this name are collected. The first one fixes the building, level and
            // drawing.
            var zones = ProjectCache.Instance.ProjectConfiguration.GetAllZones().Where(z => z.Name == zoneName).ToList();
            APP_Zone zone = zones.FirstOrDefault();
            if (zone == null)
                return (null, null);

            // Only same-name zones on the first zone's level stay, so the bounding box covers that
            // level alone.
            zones = zones.Where(z => z.LevelExternalID == zone.LevelExternalID).ToList();
            var buildData = ProjectCache.Instance.Bim.GetBuildingData(zone.BuildingBaseID);
            if (buildData == null)
                return (null, null);
            var building = buildData.Building;
            BIMProxy.ViewLevel level = null;
            BIMProxy.ViewDrawing drawing;
            // A zone without a level uses its own drawing. Otherwise the level is looked up, and
            // the drawing falls back to the level's default drawing when the zone has none.
            if (String.IsNullOrWhiteSpace(zone.LevelExternalID))
            {
                drawing = ProjectCache.Instance.Bim.GetDrawing(zone.DrawingExternalID);
            }
            else
            {
                level = buildData.GetLevel(zone.LevelExternalID);
                drawing = ProjectCache.Instance.Bim.GetDrawing(zone.DrawingExternalID ?? level?.DefaultDrawingExternalID);
            }
            // LevelExternalID falls back to the drawing's level when no level was resolved.
            APP_ViewLocation loc = new APP_ViewLocation()
            {
                LocationTypeID = LocationType.FormDrawing.ToLocationType(),
                BuildingBaseID = zone.BuildingBaseID,
                BuildingID = building.ID,
                BuildingName = building.Name,
                LevelName = level?.Name,
                LevelExternalID = level?.ExternalID ?? drawing?.LevelExternalID,
                DrawingID = drawing?.ID,
                DrawingName = drawing?.Name,
                DrawingExternalID = drawing?.ExternalID,
                ZoneName = zoneName
            };
            var aabs = LocationUtilities.GetBoundingBoxForZone(drawing, level, zones);
            return (loc, aabs);
        }
    }
}
