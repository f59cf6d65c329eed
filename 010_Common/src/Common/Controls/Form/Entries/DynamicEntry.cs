namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// The heading row of a repeating group: tapping it (its plus accessory) adds an instance of the
	/// group.
	/// </summary>
	public class DynamicEntry : NavigateFormEntry
	{
	}
}
