/*
 * Row model for an inbox task: the compact task, its display colour, modified-time text, and the
 * thumbnail URL with the dispose tag of its image batch.
 */
using Common.ViewModels;
using Field.Service;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class DashboardTaskItem : DashboardItem
    {
        public Color TaskColor { get; set; }
        public TaskCompactItem Task { get; set; }
        public string ModifiedString { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ThumbnailDisposeTag { get; set; }
    }
}
