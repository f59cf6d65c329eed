/*
 * A report group item listing linked tasks; the collection starts out empty.
 */
using System.Collections.ObjectModel;
using Common.Controls.Form;

namespace Common.Models
{
    public class ReportLinkedTasks : IReportGroupItem
    {
        public ObservableCollection<TaskAttachmentData> LinkedTasks { get; set; } = new ObservableCollection<TaskAttachmentData>();
    }
}
