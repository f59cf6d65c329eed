/*
 * A RefreshView exposed under two other property names. Each change of IsPullToRefreshEnabled is
 * copied to IsEnabled, and each change of RefreshCommand is copied to Command.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A layout whose content refreshes when pulled down (while pull to refresh is enabled).
	/// </summary>
	public class PullToRefreshLayout : RefreshView
	{
		/// <summary>
		/// The callback runs only on a change, so IsEnabled keeps its own value until this property
		/// is first changed. Setting IsEnabled directly is never reflected back into this property.
		/// </summary>
		public static readonly BindableProperty IsPullToRefreshEnabledProperty =
			BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true, propertyChanged: (b, o, n) => ((PullToRefreshLayout)b).IsEnabled = (bool)n);

		public static readonly BindableProperty RefreshCommandProperty =
			BindableProperty.Create(nameof(RefreshCommand), typeof(System.Windows.Input.ICommand), typeof(PullToRefreshLayout), null, propertyChanged: (b, o, n) => ((PullToRefreshLayout)b).Command = (System.Windows.Input.ICommand)n);

		public bool IsPullToRefreshEnabled { get { return (bool)GetValue(IsPullToRefreshEnabledProperty); } set { SetValue(IsPullToRefreshEnabledProperty, value); } }
		public System.Windows.Input.ICommand RefreshCommand { get { return (System.Windows.Input.ICommand)GetValue(RefreshCommandProperty); } set { SetValue(RefreshCommandProperty, value); } }
	}
}
