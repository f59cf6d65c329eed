/*
 * Wraps one task in four optional parts: a report, a compact item, the posted task data and
 * send-checklist data. Nothing here requires any of them to be set.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Task
    {
        public APP_TaskReport Report { get; set; }

        public TaskCompactItem Item { get; set; }

        public APP_PostTask Task2 { get; set; }

        public APP_SendChecklistTask SendChecklist2 { get; set; }
    }
}
