/*
 * Records one commit-log entry: its ID, the user's Guid and name, and the time both as DateTime
 * and as a display string.
 */
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewCommitLog
    {
        public int ID { get; set; }
        public string UserGuid { get; set; }
        public string UserDisplayName { get; set; }
        public string DisplayDate { get; set; }
        public DateTime DateTime { get; set; }
    }
}
