using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The dashboard button that reports a safety observation.
	/// </summary>
	public class SafetyObservationFrameButton : FrameButton
	{
		public SafetyObservationFrameButton()
		{
			BackgroundColor = CalbedexColors.White;
			TitleColor = CalbedexColors.Orange;
			TintColor = CalbedexColors.Orange;
			Image = "SafetyObservation.png";
			Orientation = StackOrientation.Horizontal;
			CornerRadius = 5;
			InnerPadding = new Thickness(10);
		}
	}
}
