using System.Collections.Generic;

namespace Common.Models
{
    /// <summary>
    /// A registration's report as shown on its page: title line, then the groups in order, then
    /// the footer.
    /// </summary>
    public class Report
    {
        public string Number { get; set; }
        public string Title { get; set; }
        public string TypeName { get; set; }

        /// <summary>
        /// The status colour (ARGB) shown beside the title; null for none.
        /// </summary>
        public uint? Color { get; set; }

        public string FooterText { get; set; }
        public List<IReportGroupItem> Groups { get; set; } = new List<IReportGroupItem>();
    }
}
