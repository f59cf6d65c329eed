using System.Linq;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The app's navigation page. It tells its pages when they leave: popped one by one, popped to
	/// the root, or closed together when the navigation page itself leaves the modal stack.
	/// </summary>
	public class ExtendedNavigationPage : NavigationPage
	{
		static bool s_ModalPoppedAttached;

		public ExtendedNavigationPage(Page root) : base(root)
		{
			Popped += (s, e) => NotifyPopped(e.Page);
			PoppedToRoot += (s, e) =>
			{
				if (e is PoppedToRootEventArgs args)
				{
					foreach (var page in args.PoppedPages)
						NotifyPopped(page);
				}
			};

			if (!s_ModalPoppedAttached && Application.Current != null)
			{
				s_ModalPoppedAttached = true;
				Application.Current.ModalPopped += (s, e) => NotifyPopped(e.Modal);
			}
		}

		/// <summary>
		/// Tells a page (or every page of a navigation page) that it left the navigation.
		/// </summary>
		public static void NotifyPopped(Page page)
		{
			switch (page)
			{
				case ExtendedContentPage contentPage:
					contentPage.InvokePopped();
					break;
				case NavigationPage navigationPage:
					foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
						NotifyPopped(child);
					break;
				case TabbedPage tabbedPage:
					foreach (var child in tabbedPage.Children)
						NotifyPopped(child);
					break;
			}
		}
	}
}
