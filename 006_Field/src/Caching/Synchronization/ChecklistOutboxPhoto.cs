/*
 * Describes one checklist photo kept in the outbox for display.
 */
namespace Field.Caching.Synchronization
{
    public class ChecklistOutboxPhoto
    {
        public string Guid { get; set; }

        public string ImagePathWithoutAnnotations { get; set; }

        public string PreviewValue { get; set; }
    }
}
