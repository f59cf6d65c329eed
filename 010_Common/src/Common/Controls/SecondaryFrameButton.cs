using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A secondary action beside a <see cref="PrimaryFrameButton"/>: white with an outline.
	/// </summary>
	public class SecondaryFrameButton : FrameButton
	{
		public SecondaryFrameButton()
		{
			BackgroundColor = CalbedexColors.White;
			BorderColor = CalbedexColors.GrayLight;
			TitleColor = CalbedexColors.GrayDark;
			TintColor = CalbedexColors.GrayDark;
			CornerRadius = 20;
			InnerPadding = new Thickness(10);
		}
	}
}
