using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A list view whose scrolling or scroll bar can be turned off and whose row highlight can be
	/// left out on Android.
	/// </summary>
	public class ExtendedListView : ListView
	{
		public static readonly BindableProperty DisableScrollingProperty = BindableProperty.Create(nameof(DisableScrolling), typeof(bool), typeof(ExtendedListView), false);
		public static readonly BindableProperty DisableScrollBarProperty = BindableProperty.Create(nameof(DisableScrollBar), typeof(bool), typeof(ExtendedListView), false);
		public static readonly BindableProperty DisableHighlightingAndroidProperty = BindableProperty.Create(nameof(DisableHighlightingAndroid), typeof(bool), typeof(ExtendedListView), false);

		public bool DisableScrolling { get { return (bool)GetValue(DisableScrollingProperty); } set { SetValue(DisableScrollingProperty, value); } }
		public bool DisableScrollBar { get { return (bool)GetValue(DisableScrollBarProperty); } set { SetValue(DisableScrollBarProperty, value); } }
		public bool DisableHighlightingAndroid { get { return (bool)GetValue(DisableHighlightingAndroidProperty); } set { SetValue(DisableHighlightingAndroidProperty, value); } }

		public ExtendedListView()
		{
		}

		public ExtendedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
		{
		}

		/// <summary>
		/// Clears the highlighted row, so the same row can be chosen again.
		/// </summary>
		public void DeselectItem()
		{
			SelectedItem = null;
		}
	}
}
