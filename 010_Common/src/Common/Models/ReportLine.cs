using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// One key and value of a report; a link opens what it stands for, a circle colour shows a
    /// status dot.
    /// </summary>
    public class ReportLine
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsLink { get; set; }
        public Color? CircleColor { get; set; }
        public Color TextColor { get; set; } = Color.Default;
    }
}
