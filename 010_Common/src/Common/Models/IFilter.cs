namespace Common.Models
{
    /// <summary>
    /// A filter over registrations (tasks, checklists, ...) of a list or drawing.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// True when the filter leaves anything out.
        /// </summary>
        bool IsFiltering();
    }
}
