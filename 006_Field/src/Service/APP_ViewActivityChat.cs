/*
 * Holds an activity's comments, grouped by time stamp as APP_ViewActivityComments, together with
 * its notification data.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ViewActivityChat
    {

        public List<APP_ViewActivityComments> ActivityComments { get; set; }

        public APP_ActivityItemNotificationData NotificationData { get; set; }
    }
}
