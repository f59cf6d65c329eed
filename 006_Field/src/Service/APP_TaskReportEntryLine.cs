/*
 * Holds one key-value line of a report entry, with a flag marking description lines.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReportEntryLine
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public bool IsDescription { get; set; }
    }
}
