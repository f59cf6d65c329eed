using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The entry of the login fields (the platform turns off autofill hints it can't use).
	/// </summary>
	public class CustomLoginEntry : Entry
	{
	}
}
