using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A scroll view whose scrolling can be turned off.
	/// </summary>
	public class ExtendedScrollView : ScrollView
	{
		public static readonly BindableProperty ScrollingEnabledProperty = BindableProperty.Create(nameof(ScrollingEnabled), typeof(bool), typeof(ExtendedScrollView), true);

		public bool ScrollingEnabled { get { return (bool)GetValue(ScrollingEnabledProperty); } set { SetValue(ScrollingEnabledProperty, value); } }
	}
}
