/*
 * Declares what a sync action must carry: a project ID and a location. The location is given by
 * drawing, level, room, zone and element IDs, 2D view coordinates, an optional 3D target, optional
 * latitude and longitude, and a location type. CaptureSiteWalkError lists the kinds of site-walk
 * capture failure.
 */
using Common.Models;

namespace Field.Caching.Synchronization
{
    public enum CaptureSiteWalkError
    {
        Storage,
        Connection,
        IMU,
        WrongCamera
    }


    public interface IFieldSyncAction
    {
        int ProjectID { get; set; }

        #region FieldSyncAction Location 
        string DrawingExternalID { get; set; }

        string LevelExternalID { get; set; }

        string RoomExternalID { get; set; }

        string Zones { get; set; }

        string ElementUniqueID { get; set; }

        double View2U { get; set; }

        double View2V { get; set; }

        double? Target3X { get; set; }

        double? Target3Y { get; set; }

        double? Target3Z { get; set; }

        double? Latitude { get; set; }

        double? Longitude { get; set; }

        LocationType LocationType { get; set; }
        #endregion
    }
}
