using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The dashboard button that reports an observation on a sold unit.
	/// </summary>
	public class SoldUnitObservationFrameButton : FrameButton
	{
		public SoldUnitObservationFrameButton()
		{
			BackgroundColor = CalbedexColors.White;
			TitleColor = CalbedexColors.CalbedexBlue;
			TintColor = CalbedexColors.CalbedexBlue;
			Image = "SoldUnitObservation.png";
			Orientation = StackOrientation.Horizontal;
			CornerRadius = 5;
			InnerPadding = new Thickness(10);
		}
	}
}
