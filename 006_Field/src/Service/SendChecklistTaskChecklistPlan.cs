using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// A planned checklist of a checklist task, not yet created.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SendChecklistTaskChecklistPlan
    {
        public string InstanceGuid { get; set; }
    }
}
