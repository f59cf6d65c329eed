namespace Common.Views
{
	/// <summary>
	/// Orientation a page was last laid out in; NotSpecified (also called Unknown) until the first
	/// layout.
	/// </summary>
	public enum ScreenOrientation
	{
		NotSpecified = 0,
		Unknown = NotSpecified,
		Portrait,
		Landscape,
	}
}
