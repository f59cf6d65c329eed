namespace Common.Models
{
    /// <summary>
    /// The drawing images of a registration's place: far and close.
    /// </summary>
    public class ReportLocation2D : IReportGroupItem
    {
        public string ImageFarURL { get; set; }
        public string ImageCloseURL { get; set; }
    }
}
