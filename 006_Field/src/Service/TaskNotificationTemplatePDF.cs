using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// A front page PDF made by the print service for a task reminder; the app passes it back
    /// unchanged when it notifies the task users.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class TaskNotificationTemplatePDF
    {
    }
}
