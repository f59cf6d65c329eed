namespace Common.Controls
{
	/// <summary>
	/// How a page is presented: as a popup over the current page or as a full screen page.
	/// </summary>
	public enum PresentationStyle
	{
		FullScreen,
		Popup
	}
}
