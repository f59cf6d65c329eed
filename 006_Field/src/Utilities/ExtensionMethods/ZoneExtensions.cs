/*
 * Orders zones by LayerID, then by descending ZIndex within each layer. Null input returns null.
 */
using Field.Service;
using System.Collections.Generic;
using System.Linq;

namespace Field.Utilities.ExtensionMethods
{
    public static class ZoneExtensions
    {
        public static List<APP_Zone> SortZones(this IEnumerable<APP_Zone> zones) => zones?.OrderBy(zone => zone.LayerID).ThenByDescending(z => z.ZIndex).ToList();
    }
}
