using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Person named in a checklist task.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SendChecklistTaskPerson
    {
        public string NameAndCompany { get; set; }
    }
}
