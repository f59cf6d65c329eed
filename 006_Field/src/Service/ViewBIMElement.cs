using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// BIM element a location is attached to.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBIMElement
    {
        public int ElementID { get; set; }

        public string ElementUniqueID { get; set; }

        public string ElementName { get; set; }

        public string ElementCategory { get; set; }
    }
}
