using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A label that always stays on one line.
	/// </summary>
	public class SingleLineLabel : Label
	{
	}
}
