using System;
using System.Linq;
using Common.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Common.Controls
{
	/// <summary>
	/// Base of the app's popups. When the popup is closed, <see cref="Popped"/> is raised once and
	/// <see cref="DisposePage"/> runs.
	/// </summary>
	public class ExtendedPopupPage : PopupPage
	{
		public event EventHandler Popped;

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Whether the back button closes the popup (the default). When false the press is taken and
		/// the popup stays open, so it closes only through its own buttons.
		/// </summary>
		public bool CloseWhenBackButtonIsClicked { get; set; } = true;

		/// <summary>
		/// The page's view model as the bindable base type.
		/// </summary>
		public BindableViewModel BindableViewModel
		{
			get { return BindingContext as BindableViewModel; }
		}

		public ExtendedPopupPage()
		{
			PopupNavigation.Instance.Popped += PopupNavigation_Popped;
		}

		void PopupNavigation_Popped(object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e)
		{
			if (e.Page == this)
				InvokePopped();
		}

		public void InvokePopped()
		{
			if (IsDisposed)
				return;
			IsDisposed = true;
			PopupNavigation.Instance.Popped -= PopupNavigation_Popped;
			Popped?.Invoke(this, EventArgs.Empty);
			DisposePage();
		}

		/// <summary>
		/// Closes the popup when <see cref="CloseWhenBackButtonIsClicked"/>; the press is always taken,
		/// so it never reaches the page below.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (CloseWhenBackButtonIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
				_ = PopupNavigation.Instance.RemovePageAsync(this);
			return true;
		}

		protected virtual void DisposePage()
		{
			if (BindingContext is IDisposable disposable)
				disposable.Dispose();
		}
	}
}
