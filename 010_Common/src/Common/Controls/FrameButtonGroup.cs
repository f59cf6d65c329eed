using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A rounded white card that holds a group of buttons over a drawing or a view.
	/// </summary>
	public class FrameButtonGroup : Frame
	{
		public FrameButtonGroup()
		{
			BackgroundColor = CalbedexColors.White;
			CornerRadius = 8;
			Padding = new Thickness(4);
			Margin = new Thickness(10);
			HasShadow = true;
		}
	}
}
