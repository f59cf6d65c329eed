using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A tabbed page whose tabs carry badges and may refuse to be selected
	/// (<see cref="ShouldSelectTab"/>). The platform bar listens to <see cref="PagesReset"/>,
	/// <see cref="CurrentPageSet"/> and <see cref="TabBadgeUpdated"/>.
	/// </summary>
	public class ExtendedTabbedPage : TabbedPage
	{
		public event EventHandler PagesReset;
		public event EventHandler CurrentPageSet;
		public event EventHandler<int> TabBadgeUpdated;

		readonly Dictionary<int, string> Badges = new Dictionary<int, string>();

		/// <summary>
		/// The tab shown when the requested one is not there.
		/// </summary>
		public int DefaultTabIndex { get; set; }

		/// <summary>
		/// The index of the current page among the tabs.
		/// </summary>
		public int CurrentTab
		{
			get
			{
				var index = Children.IndexOf(CurrentPage);
				return index >= 0 ? index : DefaultTabIndex;
			}
		}

		/// <summary>
		/// Whether the user may switch to this tab now; a page that says no switches later itself.
		/// </summary>
		public virtual bool ShouldSelectTab(int newTabIndex)
		{
			return true;
		}

		/// <summary>
		/// Replaces the tabs; their badges are cleared.
		/// </summary>
		public void SetChildren(IEnumerable<Page> pages)
		{
			Badges.Clear();
			Children.Clear();
			foreach (var page in pages)
				Children.Add(page);
			PagesReset?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the tab at this index, or the default tab when there is no such tab.
		/// </summary>
		public void SetCurrentPage(int tabIndex)
		{
			if (Children.Count == 0)
				return;
			if (tabIndex < 0 || tabIndex >= Children.Count)
				tabIndex = DefaultTabIndex >= 0 && DefaultTabIndex < Children.Count ? DefaultTabIndex : 0;

			CurrentPage = Children[tabIndex];
			CurrentPageSet?.Invoke(this, EventArgs.Empty);
		}

		public void SetBadge(int tabIndex, string badge)
		{
			if (string.IsNullOrEmpty(badge))
				Badges.Remove(tabIndex);
			else
				Badges[tabIndex] = badge;
			TabBadgeUpdated?.Invoke(this, tabIndex);
		}

		public string GetBadge(int tabIndex)
		{
			return Badges.TryGetValue(tabIndex, out var badge) ? badge : null;
		}

		/// <summary>
		/// Tells every tab (and the pages of tabs that are navigation pages) that it is gone.
		/// </summary>
		public void DisposeChildren()
		{
			foreach (var page in Children.ToList())
				ExtendedNavigationPage.NotifyPopped(page);
		}
	}
}
