namespace Common.Controls
{
	/// <summary>
	/// Which close button a page shows: the platform's default, a back arrow, or an X/cross.
	/// </summary>
	public enum CloseStyle
	{
		Default,
		Backwards,
		X,
		Cross,
	}
}
