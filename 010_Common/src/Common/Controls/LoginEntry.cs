using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// Measures shared by the login fields: the text's inset from the left edge, and the size and
	/// padding of the icon button at the right end of a 50 high field.
	/// </summary>
	public static class LoginEntry
	{
		public static double SidePadding = 15;
		public static double ImageHeight = 24;
		public static Thickness ImagePadding = new Thickness(13);
	}
}
