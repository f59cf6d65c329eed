using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A round white button over the drawing.
	/// </summary>
	public class DrawingFrameButton : FrameButton
	{
		public DrawingFrameButton()
		{
			BackgroundColor = CalbedexColors.White;
			TitleColor = CalbedexColors.GrayDark;
			TintColor = CalbedexColors.GrayDark;
			CornerRadius = 20;
			WidthRequest = HeightRequest = 40;
			InnerPadding = new Thickness(8);
			HasShadow = true;
		}
	}
}
