using System.Collections.Generic;

namespace Common.Models
{
    /// <summary>
    /// Report lines in two columns (A and B) under an optional title.
    /// </summary>
    public class ReportColumn : IReportGroupItem
    {
        public string Title { get; set; }
        public RowFormatting Formatting { get; set; } = RowFormatting.Automatic;
        public List<ReportLine> ColumnA { get; set; } = new List<ReportLine>();
        public List<ReportLine> ColumnB { get; set; } = new List<ReportLine>();
    }
}
