namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A row showing a property of the zone (or room) a registration is placed in; its value follows
	/// the location.
	/// </summary>
	public class ZonePropertyEntry : NavigateFormEntry
	{
	}
}
