namespace Field.ViewModels
{
	/// <summary>
	/// Mode describes what state selection mode is.
	/// </summary>
	public enum SelectionMode
	{
		/// <summary>
		/// Normal is first and therefore the default.
		/// </summary>
		Normal,
		StartLocation,
		EndLocation
	}
}
