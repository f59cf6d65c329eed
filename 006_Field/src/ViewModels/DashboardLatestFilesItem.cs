/*
 * Row model for the latest files card: the file record, its icon, and whether it is linked to a
 * drawing.
 */
using Common.ViewModels;
using Field.Service;

namespace Field.ViewModels
{
    public class DashboardLatestFilesItem : DashboardItem
    {
        public bool IsDrawing { get; set; }
        public string Icon { get; set; }

        public APP_FileStoreFile File { get; set; }
    }
}
