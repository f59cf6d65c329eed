using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Extent donut segment.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ExtentDonutSegment
	{
		#region Fields
		/// <summary>
		/// Height, as a percentage.
		/// </summary>
		/// <value>The percentage.</value>
		public int Percentage { get; set; }
		/// <summary>
		/// The color (hex value).
		/// </summary>
		/// <value>The color.</value>
		public string Color { get; set; }
		/// <summary>
		/// Is final segment and needs to be closed.
		/// </summary>
		/// <value><c>true</c> if this instance is closed segment; otherwise, <c>false</c>.</value>
		public bool IsClosedSegment { get; set; }
		#endregion
	}
}
