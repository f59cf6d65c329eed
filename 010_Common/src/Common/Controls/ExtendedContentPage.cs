using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// Base of the app's pages. When the page leaves the navigation for good (popped, or closed with
	/// the modal stack it sits in), <see cref="Popped"/> is raised once and <see cref="DisposePage"/>
	/// runs, where pages let go of their handlers and caches.
	/// </summary>
	public class ExtendedContentPage : ContentPage
	{
		public event EventHandler Popped;

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Whether the page is on screen (between appearing and disappearing).
		/// </summary>
		public bool IsShown { get; private set; }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			IsShown = true;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			IsShown = false;
		}

		/// <summary>
		/// Called by the navigation when the page was removed; raises <see cref="Popped"/> and
		/// disposes the page, the first time only.
		/// </summary>
		public void InvokePopped()
		{
			if (IsDisposed)
				return;
			IsDisposed = true;
			Popped?.Invoke(this, EventArgs.Empty);
			DisposePage();
		}

		/// <summary>
		/// Lets go of what the page holds; derived pages call the base.
		/// </summary>
		protected virtual void DisposePage()
		{
			if (BindingContext is IDisposable disposable)
				disposable.Dispose();
		}

		public virtual void SetToolbarItems(IEnumerable<ToolbarItem> items)
		{
			ToolbarItems.Clear();
			foreach (var item in items ?? Enumerable.Empty<ToolbarItem>())
				ToolbarItems.Add(item);
		}

		public void SetToolbarItems(params ToolbarItem[] items)
		{
			SetToolbarItems((IEnumerable<ToolbarItem>)items);
		}

		public void ClearToolbarItems()
		{
			ToolbarItems.Clear();
		}

		/// <summary>
		/// Removes the pages above this one from its navigation stack, so this page is on top again.
		/// </summary>
		public void ClearNavigation()
		{
			var stack = Navigation?.NavigationStack?.ToList();
			var index = stack?.IndexOf(this) ?? -1;
			if (index < 0)
				return;

			foreach (var page in stack.Skip(index + 1).Reverse().Skip(1))
				Navigation.RemovePage(page);
			if (stack.Count > index + 1)
				Navigation.PopAsync(false);
		}

		/// <summary>
		/// The page's action sheet, shown from the main thread (<see cref="Extensions.PageExtensions.DisplayActionSheetFixed"/>).
		/// </summary>
		public Task<string> DisplayActionSheetFixed(string title, string cancel, string destruction, params string[] buttons)
		{
			return Extensions.PageExtensions.DisplayActionSheetFixed(this, title, cancel, destruction, buttons);
		}

		/// <summary>
		/// Whether a popup is open over the app.
		/// </summary>
		public bool IsShowingPopup()
		{
			return PopupNavigation.Instance.PopupStack.Count > 0;
		}
	}
}
