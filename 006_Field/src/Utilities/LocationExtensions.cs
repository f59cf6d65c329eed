/*
 * Reads positional fields from four location record types (APP_PostLocation, APP_ViewLocation,
 * LocationCompactItem and IFieldSyncAction) as nullable vectors, so callers can treat each shape
 * the same way. Most vector getters hand their raw components to LocationUtilities.GetZeroAsNull,
 * and the type getters go through LocationUtilities.ToLocationType. Latitude and longitude are
 * checked inline and give null unless both parts are present and at least one is non-zero.
 * GetCenter builds on the other getters: it prefers the 3D world position projected through a
 * Mapping2D3D and falls back to the stored 2D map point.
 */
using RalsaRo.Ext;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching.Synchronization;
using Field.Service;
using Common.Models;
using Common.Utilities;

namespace Field.Utilities
{
    /// <summary>
    /// Not every record type gets every getter: LocationCompactItem has no click or camera
    /// direction, and IFieldSyncAction has no location type, world position, click or camera
    /// direction.
    /// </summary>
    public static class LocationExtensions
    {
        // APP_PostLocation

        public static LocationType GetLocationType(this APP_PostLocation location) =>
            LocationUtilities.ToLocationType(location?.LocationType);

        /// <summary>
        /// GetLocationType passes a null location on to ToLocationType through ?., but this getter
        /// and the others after it read members of location directly, so they need a non-null
        /// record.
        /// </summary>
        public static Double2? GetMap(this APP_PostLocation location) =>
            LocationUtilities.GetZeroAsNull(location.MapU, location.MapV);

        public static Double3? GetTarget(this APP_PostLocation location) =>
            LocationUtilities.GetZeroAsNull(location.TargetX, location.TargetY, location.TargetZ);

        /// <summary>
        /// The latitude and longitude if set, otherwise null
        /// </summary>
        public static Double2? GetLatitudeLongitude(this APP_PostLocation location) =>
            location.Latitude.HasValue && location.Longitude.HasValue && (location.Latitude != 0 || location.Longitude != 0)
                ? new(location.Latitude.Value, location.Longitude.Value)
                : null;

        public static Double3? GetClickDirection(this APP_PostLocation location) =>
            LocationUtilities.GetZeroAsNull(location.ClickX, location.ClickY, location.ClickZ);

        public static Double3? GetWorldPosition(this APP_PostLocation location) =>
            LocationUtilities.GetZeroAsNull(location.WorldX, location.WorldY, location.WorldZ);

        public static Double3? GetCameraDirection(this APP_PostLocation location) =>
            LocationUtilities.GetZeroAsNull(location.CamX, location.CamY, location.CamZ);

        /// <summary>
        /// The world position is used whenever one is returned, and it is projected with
        /// mapping.To2D. In that branch a null mapping makes the result null rather than falling
        /// back to the map point. GetMap is used only when there is no world position.
        /// </summary>
        public static Double2? GetCenter(this APP_PostLocation location, Mapping2D3D mapping) =>
            GetWorldPosition(location) is var worldPos && worldPos.HasValue
                ? mapping?.To2D(worldPos.Value)
                : GetMap(location);

        // APP_ViewLocation

        public static LocationType GetLocationType(this APP_ViewLocation location) =>
            LocationUtilities.ToLocationType(location?.LocationTypeID);

        public static Double2? GetMap(this APP_ViewLocation location) =>
            LocationUtilities.GetZeroAsNull(location.MapU, location.MapV);

        public static Double3? GetTarget(this APP_ViewLocation location) =>
            LocationUtilities.GetZeroAsNull(location.Target3X, location.Target3Y, location.Target3Z);

        /// <summary>
        /// This follows the same rule as the APP_PostLocation version: latitude 0 with longitude
        /// 12.5 still counts as set and returns (0, 12.5), and only both zero, or either one
        /// missing, gives null.
        /// </summary>
        public static Double2? GetLatitudeLongitude(this APP_ViewLocation location) =>
            location.Latitude.HasValue && location.Longitude.HasValue && (location.Latitude != 0 || location.Longitude != 0)
                ? new(location.Latitude.Value, location.Longitude.Value)
                : null;

        public static Double3? GetClickDirection(this APP_ViewLocation location) =>
            LocationUtilities.GetZeroAsNull(location.Click3X, location.Click3Y, location.Click3Z);

        public static Double3? GetWorldPosition(this APP_ViewLocation location) =>
            LocationUtilities.GetZeroAsNull(location.View3X, location.View3Y, location.View3Z);

        public static Double3? GetCameraDirection(this APP_ViewLocation location) =>
            LocationUtilities.GetZeroAsNull(location.Dir3X, location.Dir3Y, location.Dir3Z);

        /// <summary>
        /// Like the APP_PostLocation overload, this goes through the mapping with the world
        /// position first and uses the map point only when there is no world position.
        /// </summary>
        public static Double2? GetCenter(this APP_ViewLocation location, Mapping2D3D mapping) =>
            location.GetWorldPosition() is var worldPos && worldPos.HasValue
                ? mapping?.To2D(worldPos.Value)
                : GetMap(location);

        // LocationCompactItem

        public static LocationType GetLocationType(this LocationCompactItem location) =>
            LocationUtilities.ToLocationType(location?.LocationTypeID);

        /// <summary>
        /// For this record type the map point is read from View2U and View2V rather than MapU and
        /// MapV.
        /// </summary>
        public static Double2? GetMap(this LocationCompactItem location) =>
            LocationUtilities.GetZeroAsNull(location.View2U, location.View2V);

        public static Double3? GetTarget(this LocationCompactItem location) =>
            LocationUtilities.GetZeroAsNull(location.Target3X, location.Target3Y, location.Target3Z);

        public static Double2? GetLatitudeLongitude(this LocationCompactItem location) =>
            location.Latitude.HasValue && location.Longitude.HasValue && (location.Latitude != 0 || location.Longitude != 0)
                ? new(location.Latitude.Value, location.Longitude.Value)
                : null;

        public static Double3? GetWorldPosition(this LocationCompactItem location) =>
            LocationUtilities.GetZeroAsNull(location.View3X, location.View3Y, location.View3Z);

        // IFieldSyncAction

        public static Double2? GetMap(this IFieldSyncAction location) =>
            LocationUtilities.GetZeroAsNull(location.View2U, location.View2V);

        /// <summary>
        /// A sync action offers only the map point, target and latitude/longitude, with no world
        /// position to build a center from.
        /// </summary>
        public static Double3? GetTarget(this IFieldSyncAction location) =>
            LocationUtilities.GetZeroAsNull(location.Target3X, location.Target3Y, location.Target3Z);

        public static Double2? GetLatitudeLongitude(this IFieldSyncAction action) =>
            action.Latitude.HasValue && action.Longitude.HasValue && (action.Latitude != 0 || action.Longitude != 0)
                ? new(action.Latitude.Value, action.Longitude.Value)
                : null;
    }
}
