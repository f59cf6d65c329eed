using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Role a checklist task is assigned to.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SendChecklistTaskRole
    {
        public SendChecklistTaskPerson Responsible { get; set; }
    }
}
