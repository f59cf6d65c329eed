/*
 * Splits activity items into four lists: ready, started, upcoming and finished. Each list is null
 * until assigned, and nothing here keeps an item out of two lists.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_UserActivities
    {
        public List<APP_ActivityItem> ReadyActivityItemsGroup { get; set; }

        public List<APP_ActivityItem> StartedActivityItemsGroup { get; set; }

        public List<APP_ActivityItem> UpcomingActivityItemsGroup { get; set; }

        public List<APP_ActivityItem> FinishedActivityItemsGroup { get; set; }

    }
}
