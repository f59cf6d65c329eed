/*
 * Pairs an Instance reference and an Outline plan for one checklist with a HasWriteAccess flag,
 * which defaults to false.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_SendChecklistTaskChecklist
    {
        public bool HasWriteAccess { get; set; }

        public SendChecklistTaskChecklistReference Instance { get; set; }

        public SendChecklistTaskChecklistPlan Outline { get; set; }
    }
}
