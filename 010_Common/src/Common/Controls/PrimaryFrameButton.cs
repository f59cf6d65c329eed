using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The main action of a screen: a green button with white text.
	/// </summary>
	public class PrimaryFrameButton : FrameButton
	{
		public PrimaryFrameButton()
		{
			BackgroundColor = CalbedexColors.CalbedexGreen;
			TitleColor = CalbedexColors.White;
			TintColor = CalbedexColors.White;
			CornerRadius = 20;
			Orientation = StackOrientation.Horizontal;
			InnerPadding = new Thickness(15, 10);
		}
	}
}
