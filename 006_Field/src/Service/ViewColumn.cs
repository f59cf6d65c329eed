/*
 * Describes one column of a view: the attribute it shows, its SortOrder and an optional Width.
 */
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewColumn
    {
        public ViewAttribute Attribute { get; set; }
        public int SortOrder { get; set; }
        public int? Width { get; set; }
    }
}
