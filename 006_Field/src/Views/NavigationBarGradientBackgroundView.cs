/*
 * Paints a vertical gradient from translucent black to transparent as a navigation bar backdrop,
 * with each subclass fixing which edge is dark.
 */
using Syncfusion.XForms.Graphics;
using Xamarin.Forms;

namespace Field.Views
{
	public class NavigationBarBackgroundViewTop : NavigationBarGradientBackgroundView	
	{
		public NavigationBarBackgroundViewTop():base (false)
		{
		}
	}
	
	public class NavigationBarBackgroundViewBottom : NavigationBarGradientBackgroundView	
	{
		public NavigationBarBackgroundViewBottom():base (true)
		{
		}
	}

	public class NavigationBarGradientBackgroundView : SfGradientView
	{
		public NavigationBarGradientBackgroundView(bool isBottomNavigationBar)
		{
			// These are ARGB hex colors: translucent black at the dark edge and fully transparent
			// at the far edge.
			var color1 = Color.FromHex("#3B000000");
			var color2 = Color.FromHex("#00000000");

			// X stays 0.5, so the gradient runs straight up or down; for a bottom bar, Y goes from
			// 1 to 0 and the shade fades upward.
			var linearGradientBrush = new SfLinearGradientBrush
			{

				StartPoint = new Point(0.5F, isBottomNavigationBar ? 1F : 0F),
				EndPoint = new Point(0.5F, isBottomNavigationBar ? 0F : 1F),
				GradientStops = new GradientStopCollection
				{
					new SfGradientStop { Color = color1, Offset = 0.0F },
					new SfGradientStop { Color = color2, Offset = 1.0F }
				}
			};

			BackgroundBrush = linearGradientBrush;
		}
	}
}
