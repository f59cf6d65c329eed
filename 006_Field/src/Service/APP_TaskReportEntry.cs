/*
 * Holds one report entry with a title, its date as preformatted text rather than a DateTime,
 * key-value lines and attachments.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReportEntry
    {
        public string Title { get; set; }

        public string DateString { get; set; }

        public List<APP_TaskReportEntryLine> Lines { get; set; }

        public List<APP_TaskReportEntryAttachment> Attachments { get; set; }
    }
}
