using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// Helpers of the bottom sheets.
	/// </summary>
	public static class BottomSheetUtilities
	{
		/// <summary>
		/// Whether two heights are the same within <paramref name="tolerance"/>.
		/// </summary>
		public static bool Equals(double a, double b, double tolerance)
		{
			return Math.Abs(a - b) <= tolerance;
		}

		/// <summary>
		/// Fades a view in (and shows it) or out (and then hides it).
		/// </summary>
		public static async Task FadeToVisible(this VisualElement view, bool visible, uint length = 150)
		{
			if (view == null)
				return;

			if (visible)
			{
				if (!view.IsVisible)
				{
					view.Opacity = 0;
					view.IsVisible = true;
				}
				await view.FadeTo(1, length);
			}
			else if (view.IsVisible)
			{
				await view.FadeTo(0, length);
				view.IsVisible = false;
			}
		}
	}
}
