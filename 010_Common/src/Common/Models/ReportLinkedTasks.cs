using System.Collections.Generic;
using Common.Controls.Form;

namespace Common.Models
{
    public class ReportLinkedTasks : IReportGroupItem
    {
        public List<TaskAttachmentData> LinkedTasks { get; set; } = new List<TaskAttachmentData>();
    }
}
