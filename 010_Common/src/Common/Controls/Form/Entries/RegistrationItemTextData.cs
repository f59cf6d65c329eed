namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// Text typed into a registration item: the new text and whether the user finished typing it.
	/// </summary>
	public class RegistrationItemTextData
	{
		public string NewTextValue { get; set; }
		public bool TextIsCompleted { get; set; }
	}
}
