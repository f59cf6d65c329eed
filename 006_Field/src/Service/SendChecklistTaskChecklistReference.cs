using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// An existing checklist of a checklist task.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SendChecklistTaskChecklistReference
    {
        public int ID { get; set; }

        public string Identification { get; set; }

        public bool Closed { get; set; }
    }
}
