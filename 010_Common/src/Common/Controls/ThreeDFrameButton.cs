using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A round button over the 3D view.
	/// </summary>
	public class ThreeDFrameButton : FrameButton
	{
		public ThreeDFrameButton()
		{
			BackgroundColor = CalbedexColors.Status3DBackgroundColor;
			TitleColor = CalbedexColors.White;
			TintColor = CalbedexColors.White;
			CornerRadius = 20;
			WidthRequest = HeightRequest = 40;
			InnerPadding = new Thickness(8);
		}
	}
}
