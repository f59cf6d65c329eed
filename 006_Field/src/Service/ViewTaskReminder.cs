/*
 * Gathers a task reminder's task names, recipient users and front-page template items, each a list
 * that is null until set.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewTaskReminder
    {
        public List<string> TaskNames { get; set; }
        public List<RecipientUser> Recipients { get; set; }
        public List<FrontPageTemplateItem> FrontPageTemplateItems { get; set; }
    }
}
