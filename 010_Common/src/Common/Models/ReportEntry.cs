using System.Collections.Generic;

namespace Common.Models
{
    /// <summary>
    /// One entry of a report's history: date and title, its lines and attachments.
    /// </summary>
    public class ReportEntry : IReportGroupItem
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public RowFormatting Formatting { get; set; } = RowFormatting.Automatic;
        public List<ReportLine> Lines { get; set; } = new List<ReportLine>();
        public List<ReportAttachment> Attachments { get; set; }
    }
}
