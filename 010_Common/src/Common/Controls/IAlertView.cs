namespace Common.Controls
{
	/// <summary>
	/// The platform's text input dialog (Android: AlertView_Android).
	/// </summary>
	public interface IAlertView
	{
		void DisplayTextAlert(TextAlert textAlert);
	}
}
