using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A view cell the app's lists use.
	/// </summary>
	public class ExtendedViewCell : ViewCell
	{
	}
}
