using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Services.Navigation
{
	/// <summary>
	/// What a view model may do with the page that shows it: show alerts and close modal pages.
	/// The page hands itself in when it takes the view model (PageExtensions.SetViewModel).
	/// </summary>
	public class NavigationService
	{
		readonly Page _page;

		public NavigationService(Page page)
		{
			_page = page;
		}

		/// <summary>
		/// Number of pages on the navigation stack the page belongs to (0 when the page is not shown
		/// in a navigation page).
		/// </summary>
		public int NavigationStackCount => _page?.Navigation?.NavigationStack?.Count ?? 0;

		public Task DisplayAlert(string title, string message, string cancel)
		{
			if (_page == null)
			{
				return Task.CompletedTask;
			}
			return Device.InvokeOnMainThreadAsync(() => _page.DisplayAlert(title, message, cancel));
		}

		public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			if (_page == null)
			{
				return Task.FromResult(false);
			}
			return Device.InvokeOnMainThreadAsync(() => _page.DisplayAlert(title, message, accept, cancel));
		}

		public Task PushModalAsync(Page page) => _page?.Navigation.PushModalAsync(page) ?? Task.CompletedTask;

		public Task<Page> PopModalAsync() => _page?.Navigation.PopModalAsync() ?? Task.FromResult<Page>(null);
	}
}
