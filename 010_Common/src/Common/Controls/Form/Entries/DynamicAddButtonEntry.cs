namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// The button row under a repeating group that adds one more instance of it.
	/// </summary>
	public class DynamicAddButtonEntry : ButtonFormEntry
	{
	}
}
