namespace Common.Models
{
    /// <summary>
    /// The drawing images (far, close) and the 3D image of a registration's place.
    /// </summary>
    public class ReportLocation2D3D : IReportGroupItem
    {
        public string Image2DFarURL { get; set; }
        public string Image2DCloseURL { get; set; }
        public string Image3DURL { get; set; }
    }
}
