using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BimServer.Shared.Lucene.Model;
using BIMProxy;
using Common.BimEngine;

namespace Common.Utilities
{
    /// <summary>
    /// The rooms of a downloaded building (see <see cref="Loader.LoadRooms"/>), found by ID or by
    /// level, and their names and properties as the pages show them.
    /// </summary>
    public static class RoomUtilities
    {
        /// <summary>
        /// A level's elevation may lie this far (metres) below a room's floor and still hold it.
        /// </summary>
        private const double ElevationTolerance = 0.01;

        /// <summary>
        /// The downloaded rooms of the building; without <paramref name="includeParameters"/> or
        /// <paramref name="includeTriangles"/> the rooms come without those (lighter lists).
        /// </summary>
        public static List<LuceneRoom> GetAllLuceneRoom(int buildingBaseID, bool includeParameters = false, bool includeTriangles = true)
        {
            var rooms = Loader.LoadRooms(buildingBaseID);
            foreach (var room in rooms)
            {
                if (!includeParameters)
                    room.Parameters = new Dictionary<string, string>();
                if (!includeTriangles)
                    room.Triangles = null;
            }
            return rooms;
        }

        /// <summary>
        /// The rooms of the level at <paramref name="elevation"/> (see <see cref="Intersect"/>).
        /// </summary>
        public static List<LuceneRoom> GetAllLuceneRoomForLevel(int buildingBaseID, double elevation, bool includeParameters = false, bool includeTriangles = true)
        {
            return GetAllLuceneRoom(buildingBaseID, includeParameters, includeTriangles).Where(room => Intersect(room, elevation)).ToList();
        }

        /// <summary>
        /// The room with the unique ID, with its parameters; null when it isn't downloaded.
        /// </summary>
        public static LuceneRoom GetLuceneRoom(int buildingBaseID, string uniqueID)
        {
            if (string.IsNullOrEmpty(uniqueID))
                return null;
            return GetAllLuceneRoom(buildingBaseID, true, true).FirstOrDefault(room => room.UniqueID == uniqueID);
        }

        /// <summary>
        /// True when the level elevation lies within the room's height: from its floor (less a
        /// centimetre) up to, not including, its top. False without a room or an elevation.
        /// </summary>
        public static bool Intersect(LuceneRoom room, double? elevation)
        {
            if (room == null || !elevation.HasValue)
                return false;
            return elevation.Value >= room.MinElevation - ElevationTolerance && elevation.Value < room.MaxElevation;
        }

        /// <summary>
        /// "Number Name" (e.g. "1.04 Kitchen"), or whichever of the two the room has; else its ID.
        /// </summary>
        public static string GetDisplayName(this LuceneRoom room)
        {
            if (room == null)
                return null;
            var name = string.Join(" ", new[] { room.Number, room.Name }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
            return string.IsNullOrEmpty(name) ? room.UniqueID : name;
        }

        /// <summary>
        /// The room's own properties: name, number and elevations (metres).
        /// </summary>
        public static List<KeyValuePair<string, string>> GetNativeProperties(LuceneRoom room)
        {
            var properties = new List<KeyValuePair<string, string>>();
            if (room == null)
                return properties;
            properties.Add(new KeyValuePair<string, string>(L.T("Name"), room.Name ?? string.Empty));
            properties.Add(new KeyValuePair<string, string>(L.T("Number"), room.Number ?? string.Empty));
            properties.Add(new KeyValuePair<string, string>(L.T("Bottom elevation"), room.MinElevation.ToCalbedexDoubleString()));
            properties.Add(new KeyValuePair<string, string>(L.T("Top elevation"), room.MaxElevation.ToCalbedexDoubleString()));
            return properties;
        }

        /// <summary>
        /// The room's parameters from the model, by name.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetParameters(LuceneRoom room)
        {
            return room?.Parameters?.OrderBy(p => p.Key, StringComparer.CurrentCulture).ToList() ?? new List<KeyValuePair<string, string>>();
        }

        public static List<KeyValuePair<string, string>> GetAllPropertiesForRoom(LuceneRoom room, bool includeNativeProperties, bool includeParameters)
        {
            var properties = new List<KeyValuePair<string, string>>();
            if (includeNativeProperties)
                properties.AddRange(GetNativeProperties(room));
            if (includeParameters)
                properties.AddRange(GetParameters(room));
            return properties;
        }

        public static LuceneRoom ToLuceneRoom(ViewRoom viewRoom)
        {
            if (viewRoom == null)
                return null;
            var room = new LuceneRoom
            {
                UniqueID = viewRoom.UniqueID,
                Name = viewRoom.Name,
                Number = viewRoom.RoomNumber,
                MinElevation = viewRoom.MinElevation,
                MaxElevation = viewRoom.MaxElevation,
                Triangles = viewRoom.Triangles,
            };
            foreach (var parameter in viewRoom.Parameters ?? new List<ViewElementParameter>())
            {
                if (parameter?.Name != null)
                    room.Parameters[parameter.Name] = parameter.Value;
            }
            return room;
        }

        public static ViewRoom ToViewRoom(LuceneRoom room)
        {
            if (room == null)
                return null;
            return new ViewRoom
            {
                UniqueID = room.UniqueID,
                Name = room.Name,
                RoomNumber = room.Number,
                MinElevation = room.MinElevation,
                MaxElevation = room.MaxElevation,
                Triangles = room.Triangles,
                Parameters = room.Parameters?.Select(p => new ViewElementParameter { Name = p.Key, Value = p.Value }).ToList(),
            };
        }
    }
}
