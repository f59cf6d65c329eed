/*
 * A report group item that carries only a heading title.
 */
namespace Common.Models
{
    public class ReportHeader : IReportGroupItem
    {
        public string Title { get; set; }
    }
}
