/*
 * Compares two donut segment lists element by element for equal closed flags, colors and
 * percentages.
 */
using System.Collections.Generic;
using Field.Service;

namespace Field.Utilities
{
    public static class ExtentDonutSegmentExtension
    {
        public static bool CompareValues(this List<APP_ExtentDonutSegment> segments, List<APP_ExtentDonutSegment> segmentsToCompare)
        {
            // Two null lists are equal; one null against a list fails the count check below and
            // gives false.
            if (segments == null && segmentsToCompare == null)
            {
                return true;
            }

            if (segments?.Count != segmentsToCompare?.Count)
            {
                return false;
            }

            // Pairs are compared by position, so the same segments in a different order count as
            // different; the first mismatch in closed flag, color or percentage returns false.
            for (var i = 0; i < segments.Count; i++)
            {
                if (segments[i].IsClosedSegment != segmentsToCompare[i].IsClosedSegment)
                {
                    return false;
                }
                else if (segments[i].Color != segmentsToCompare[i].Color)
                {
                    return false;
                }
                else if (segments[i].Percentage != segmentsToCompare[i].Percentage)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
