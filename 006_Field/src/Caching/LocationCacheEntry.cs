/*
 * Base entry for cached items that also carry a location, stored as flat string columns filled
 * from a LocationCompactItem.
 */
using Field.Service;
using Common.Caching;
using System.Linq;

namespace Field.Caching
{
    public class LocationCacheEntry<T> : CacheEntry<T>
        where T : new()
    {
        public string RoomExternalID { get; set; }

        public string ElementUniqueID { get; set; }

        public string Zones { get; set; }

        public void SetLocation(LocationCompactItem locationCompactItem) 
        {
            RoomExternalID = locationCompactItem?.RoomExternalID;
            ElementUniqueID = locationCompactItem?.ElementUniqueID;
            // Zones are joined with "|?" into one string. A null item clears all three fields,
            // while a null zone list clears only Zones.
            Zones = locationCompactItem?.Zones != null ? string.Join("|?", locationCompactItem.Zones) : null;
        }
    }
}
