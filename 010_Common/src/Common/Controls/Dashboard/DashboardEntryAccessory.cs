namespace Common.Controls.Dashboard
{
	/// <summary>
	/// What a dashboard entry shows at its end: nothing, an arrow, or a more button.
	/// </summary>
	public enum DashboardEntryAccessory
	{
		None,
		DisclosureIndicator,
		More
	}
}
