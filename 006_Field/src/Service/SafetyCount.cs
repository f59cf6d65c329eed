using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Red and green counts of a safety counter item.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SafetyCount
    {
        public int Red { get; set; }

        public int Green { get; set; }
    }
}
