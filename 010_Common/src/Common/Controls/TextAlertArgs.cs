namespace Common.Controls
{
	/// <summary>
	/// How a text alert was closed: the button pressed and the text entered.
	/// </summary>
	public class TextAlertArgs
	{
		public string Button { get; set; }

		public string Text { get; set; }
	}
}
