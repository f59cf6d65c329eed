/*
 * Holds one task's report: title, type, identifier, last revision, three image strings, two
 * property columns plus two custom property columns, dated entries and linked tasks.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskReport
    {
        public string Title { get; set; }

        public string TypeName { get; set; }

        public string IdentificationField { get; set; }

        public int LastRevisionID { get; set; }

        public string Image3D { get; set; }

        public string Image2DNear { get; set; }

        public string Image2DFar { get; set; }

        /// <summary>
        /// ColumnA, ColumnB and their custom counterparts are separate lists with no size rule
        /// between them, so one column may be longer than the other.
        /// </summary>
        public List<APP_TaskReportProperty> ColumnA { get; set; }

        public List<APP_TaskReportProperty> ColumnB { get; set; }

        public List<APP_TaskReportProperty> CustomPropertiesColumnA { get; set; }

        public List<APP_TaskReportProperty> CustomPropertiesColumnB { get; set; }

        public List<APP_TaskReportEntry> Entries { get; set; }

        public List<APP_TaskReportLinkedTaskItem> LinkedTasks { get; set; }
    }
}
