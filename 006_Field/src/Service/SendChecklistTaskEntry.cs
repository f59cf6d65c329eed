using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// One entry of a checklist task's audit trail.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SendChecklistTaskEntry
    {
        public SimpleDateTime Timestamp { get; set; }

        public SendChecklistTaskPerson Author { get; set; }

        public string Description { get; set; }
    }
}
