/*
 * Holds one key-value report property with optional checklist, checklist type, reflected checklist
 * and color values, each of which is null when not given.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReportProperty
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public int? ChecklistID { get; set; }

        public int? ChecklistTypeID { get; set; }

        public int? ReflectedChecklistID { get; set; }

        public int? Color { get; set; }
    }
}
