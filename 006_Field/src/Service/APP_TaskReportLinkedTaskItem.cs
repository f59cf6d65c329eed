/*
 * Names a linked task by ID, title and identifier, and keeps its status color as an unsigned
 * 32-bit number.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReportLinkedTaskItem
    {
        public int TaskID { get; set; }

        public string Title { get; set; }

        public string IdentificationField { get; set; }

        public uint StatusColor { get; set; }
    }
}
