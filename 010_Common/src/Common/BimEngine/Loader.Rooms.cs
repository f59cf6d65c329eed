using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BimServer.Shared.Lucene.Model;
using BIMProxy;

namespace Common.BimEngine
{
    public static partial class Loader
    {
        /// <summary>
        /// Downloads the rooms of all levels of the building into its rooms folder, replacing any
        /// earlier download. False when the server could not be reached.
        /// </summary>
        public static async Task<bool> DownloadRoomsAsync(ProxyClient client, int buildingBaseID)
        {
            List<ResponseRoom> levels;
            string tag;
            try
            {
                levels = await client.RoomGetForBuildingAsync(buildingBaseID);
                tag = await client.RoomCacheTagGetAsync(buildingBaseID);
            }
            catch (Exception)
            {
                return false;
            }

            var root = new XElement("Rooms", new XAttribute("Tag", tag ?? string.Empty));
            foreach (var room in (levels ?? new List<ResponseRoom>()).SelectMany(l => l?.Rooms ?? new List<ViewRoom>()))
            {
                root.Add(new XElement("Room",
                    new XAttribute("UniqueID", room.UniqueID ?? string.Empty),
                    new XAttribute("Name", room.Name ?? string.Empty),
                    new XAttribute("Number", room.RoomNumber ?? string.Empty),
                    new XAttribute("MinElevation", room.MinElevation.ToString("R", CultureInfo.InvariantCulture)),
                    new XAttribute("MaxElevation", room.MaxElevation.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement("Triangles", room.Triangles ?? string.Empty),
                    (room.Parameters ?? new List<ViewElementParameter>()).Select(p => new XElement("Parameter",
                        new XAttribute("Name", p.Name ?? string.Empty),
                        new XAttribute("Value", p.Value ?? string.Empty)))));
            }

            var dir = Path.Combine(BuildingPath(buildingBaseID), RoomsFolder);
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, RoomsFile);
            // Downloads of the same building may run at once (each drawing view loads its rooms):
            // each writes its own file and puts it in place in one step, so a reader finds the old
            // rooms or the new ones, never none or half.
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            root.Save(temp);
            File.Move(temp, path, true);
            return true;
        }

        /// <summary>
        /// Whether the downloaded rooms are the server's latest. False when none are downloaded
        /// or the server cannot be asked.
        /// </summary>
        public static async Task<bool> HasLatestRooms(ProxyClient client, int buildingBaseID)
        {
            var path = Path.Combine(BuildingPath(buildingBaseID), RoomsFolder, RoomsFile);
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                var local = (string)XElement.Load(path).Attribute("Tag");
                var server = await client.RoomCacheTagGetAsync(buildingBaseID);
                return local == server;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether room properties are available locally, downloading them first when they are
        /// missing (or, with refresh, out of date).
        /// </summary>
        public static async Task<bool> CheckOrDownloadRoomProperties(int buildingBaseID, ProxyClient client, bool refresh)
        {
            var path = Path.Combine(BuildingPath(buildingBaseID), RoomsFolder, RoomsFile);
            if (File.Exists(path) && (!refresh || await HasLatestRooms(client, buildingBaseID)))
            {
                return true;
            }
            var downloaded = await DownloadRoomsAsync(client, buildingBaseID);
            return downloaded || File.Exists(path);
        }

        /// <summary>
        /// The downloaded rooms of a building; empty when none are downloaded.
        /// </summary>
        public static List<LuceneRoom> LoadRooms(int buildingBaseID)
        {
            var path = Path.Combine(BuildingPath(buildingBaseID), RoomsFolder, RoomsFile);
            if (!File.Exists(path))
            {
                return new List<LuceneRoom>();
            }
            return XElement.Load(path).Elements("Room").Select(xe =>
            {
                var room = new LuceneRoom
                {
                    UniqueID = (string)xe.Attribute("UniqueID"),
                    Name = (string)xe.Attribute("Name"),
                    Number = (string)xe.Attribute("Number"),
                    MinElevation = double.Parse((string)xe.Attribute("MinElevation") ?? "0", CultureInfo.InvariantCulture),
                    MaxElevation = double.Parse((string)xe.Attribute("MaxElevation") ?? "0", CultureInfo.InvariantCulture),
                    Triangles = (string)xe.Element("Triangles")
                };
                foreach (var parameter in xe.Elements("Parameter"))
                {
                    room.Parameters[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Value");
                }
                return room;
            }).ToList();
        }
    }
}
