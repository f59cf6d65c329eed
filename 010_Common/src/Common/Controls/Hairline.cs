using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A line one device pixel thick, horizontal by default.
	/// </summary>
	public class Hairline : BoxView
	{
		public static readonly BindableProperty IsHorizontalHairLineProperty =
			BindableProperty.Create(nameof(IsHorizontalHairLine), typeof(bool), typeof(Hairline), true, propertyChanged: (b, o, n) => ((Hairline)b).UpdateSize());

		/// <summary>
		/// Screen pixels per unit, so the line is one pixel thick.
		/// </summary>
		readonly double Scale;

		public bool IsHorizontalHairLine { get { return (bool)GetValue(IsHorizontalHairLineProperty); } set { SetValue(IsHorizontalHairLineProperty, value); } }

		public Hairline() : this(1)
		{
		}

		public Hairline(double scale)
		{
			Scale = scale > 0 ? scale : 1;
			Color = CalbedexColors.Separator;
			UpdateSize();
		}

		void UpdateSize()
		{
			var thickness = 1d / (Scale > 0 ? Scale : 1);
			if (IsHorizontalHairLine)
			{
				HeightRequest = thickness;
				WidthRequest = -1;
				HorizontalOptions = LayoutOptions.FillAndExpand;
			}
			else
			{
				WidthRequest = thickness;
				HeightRequest = -1;
				VerticalOptions = LayoutOptions.FillAndExpand;
			}
		}
	}
}
