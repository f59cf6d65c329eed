using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A page that is one form: <see cref="GetListItems"/> gives the sections, <see cref="SetListItems"/>
	/// draws them in <see cref="Table"/>. Optional: a status bar on top, pull to refresh, a footer
	/// text, and Cancel/accept toolbar buttons (<see cref="AddOKCancelButtons"/>).
	/// </summary>
	public class TablePage : ExtendedContentPage
	{
		public FormView Table { get; }
		public PageStatusBar TopStatusBar { get; }
		public PageStatusIndicator PageStatusIndicator { get; }
		public ExtendedToolbarItem AcceptButton { get; set; }
		public ExtendedToolbarItem CancelButton { get; set; }

		readonly RefreshView RefreshView;
		readonly Label FooterLabel;

		bool _TopStatusBarEnabled;
		public bool TopStatusBarEnabled
		{
			get { return _TopStatusBarEnabled; }
			set
			{
				_TopStatusBarEnabled = value;
				TopStatusBar.IsEnabled = value;
			}
		}

		public bool EnablePullToRefresh
		{
			get { return RefreshView.IsEnabled; }
			set { RefreshView.IsEnabled = value; }
		}

		/// <summary>
		/// Text under the form; none when empty.
		/// </summary>
		public string TableFooterText
		{
			get { return FooterLabel.Text; }
			set
			{
				FooterLabel.Text = value;
				Table.Footer = string.IsNullOrEmpty(value) ? null : FooterLabel;
				Table.NotifyItemsChanged();
			}
		}

		public TablePage()
		{
			BackgroundColor = CalbedexColors.TablePageBackgroundColor;

			Table = new FormView { Intent = TableIntent.Form };
			TopStatusBar = new PageStatusBar { IsEnabled = false };
			FooterLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 10, 15, 30) };

			PageStatusIndicator = new PageStatusIndicator();
			PageStatusIndicator.SetBinding(PageStatusIndicator.ShowActivityIndicatorProperty, nameof(ViewModelBase.ShowActivityIndicator));
			PageStatusIndicator.SetBinding(PageStatusIndicator.ShowTextProperty, nameof(ViewModelBase.ShowNoData));
			PageStatusIndicator.SetBinding(PageStatusIndicator.TitleProperty, nameof(ViewModelBase.NoDataText));
			PageStatusIndicator.SetBinding(PageStatusIndicator.DetailProperty, nameof(ViewModelBase.NoDataDetail));
			PageStatusIndicator.SetBinding(PageStatusIndicator.ButtonCommandProperty, nameof(ViewModelBase.RefreshCommand));

			RefreshView = new RefreshView { Content = Table, IsEnabled = false };
			RefreshView.SetBinding(RefreshView.CommandProperty, nameof(ViewModelBase.PullToRefreshCommand));
			RefreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(ViewModelBase.IsPullingToRefresh));

			var grid = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } } };
			grid.Children.Add(TopStatusBar, 0, 0);
			grid.Children.Add(RefreshView, 0, 1);
			grid.Children.Add(PageStatusIndicator, 0, 1);
			Content = grid;
		}

		/// <summary>
		/// The form's sections; derived pages build them here.
		/// </summary>
		protected virtual List<FormSection> GetListItems()
		{
			return new List<FormSection>();
		}

		/// <summary>
		/// Builds the sections again and shows them.
		/// </summary>
		public void SetListItems()
		{
			Table.Items = GetListItems();
		}

		/// <summary>
		/// A page that shows no sections yet (derived pages build them from what their own
		/// constructor set up) shows them when it appears.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (!Table.Items.Any())
				SetListItems();
		}

		/// <summary>
		/// A Cancel button (asking <see cref="CanCancel"/> first) and an accept button with the given
		/// text ("OK" when none) that runs <see cref="AcceptHandler"/>.
		/// </summary>
		public void AddOKCancelButtons(string acceptText = null)
		{
			CancelButton = new ExtendedToolbarItem { Text = L.T("Cancel"), Priority = -1, Command = new ClickCommand(CancelHandler) };
			AcceptButton = new ExtendedToolbarItem { Text = acceptText ?? L.T("OK"), Command = new ClickCommand(AcceptHandler) };
			SetToolbarItems(new[] { CancelButton, AcceptButton });
		}

		/// <summary>
		/// The accept button; derived pages save or send here.
		/// </summary>
		protected virtual void AcceptHandler()
		{
		}

		/// <summary>
		/// Whether the page may close without accepting; derived pages ask about unsaved changes.
		/// </summary>
		protected virtual Task<bool> CanCancel()
		{
			return Task.FromResult(true);
		}

		async void CancelHandler()
		{
			if (!await CanCancel())
				return;

			if (Navigation.ModalStack.Count > 0)
				await Navigation.PopModalAsync();
			else if (Navigation.NavigationStack.Count > 1)
				await Navigation.PopAsync();
		}
	}
}
