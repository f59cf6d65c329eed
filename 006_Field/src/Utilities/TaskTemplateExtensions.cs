/*
 * Formats a template label as its prefix in parentheses followed by its name, e.g. prefix "QA" and
 * name "Door" give "(QA) Door".
 */
using Field.Service;

namespace Field.Utilities
{
    public static class TaskTemplateExtensions
    {
        public static string GetTemplateNameWithPrefix(this APP_TaskTemplate taskTemplate)
        {
            return $"({taskTemplate.Prefix}) {taskTemplate.Name}";
        }
    }
}
