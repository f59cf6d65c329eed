namespace Common.Models
{
    /// <summary>
    /// A block of a report (header, columns, entry, images ...), drawn in the order of
    /// Report.Groups.
    /// </summary>
    public interface IReportGroupItem
    {
    }
}
