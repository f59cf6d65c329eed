using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The app's search bar (the platform draws it without its frame).
	/// </summary>
	public class ExtendedSearchBar : SearchBar
	{
	}
}
