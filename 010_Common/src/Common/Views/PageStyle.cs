namespace Common.Views
{
	/// <summary>
	/// How a page is shown: pushed on the navigation stack, or modal (dark bar, close button).
	/// </summary>
	public enum PageStyle
	{
		Normal,
		Modal,
	}
}
