namespace Common.Controls.Form
{
	/// <summary>
	/// How a tree selection page is shown and whether the user may switch between picking one leaf
	/// and picking several.
	/// </summary>
	public class SelectItemTreePageConfiguration
	{
		public PresentationStyle PresentationStyle { get; set; } = PresentationStyle.FullScreen;
		public bool AllowToggleBetweenMultiSingleLeafSelection { get; set; }
	}
}
