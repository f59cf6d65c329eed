/*
 * Compares edited donut data with an item's merged extent, and picks the extent for the first
 * matching zone from an ordered list of zone names.
 */
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace Field.Utilities
{
    public static class ControlPlanItemExtentDataUtilities
    {
        public static bool HasDonutDataChanged(List<APP_ExtentDonutSegment> donutSegments, string percentageText, APP_ControlPlanItemExtentData extentData)
        {
            // A change in either the segments or the percentage text counts as changed.
            return !donutSegments.CompareValues(extentData.MergedExtent.DonutSegments) || percentageText != extentData.MergedExtent.PercentageText;
        }
    }

    public static class ControlPlanItemExtentDataExtension
    {
        public static APP_ControlPlanItemExtent GetExtentForZones(this APP_ControlPlanItemExtentData itemExtent, List<string> zoneNames)
        {
            // Zone order sets priority: the first name with a matching extent wins, and null comes
            // back when none match or the list is empty.
            foreach (var zoneName in zoneNames)
            {
                var extentData = itemExtent.Extents.FirstOrDefault(extent => extent.ZoneName == zoneName);
                if (extentData != null)
                {
                    return extentData;
                }
            }

            return null;
        }
    }
}
