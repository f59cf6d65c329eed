using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A popup that is one form in a framed card of <see cref="HeightPercent"/> of the screen, with
	/// an optional header and footer and close button.
	/// </summary>
	public class TablePopupPage : ExtendedPopupPage
	{
		public FormView Table { get; }
		public PageStatusIndicator PageStatusIndicator { get; }

		/// <summary>
		/// The grid inside the card that holds the form and the status; views added here (a
		/// floating button) lie over the form.
		/// </summary>
		protected Grid MainGrid { get; }

		readonly PopupFrame Frame;
		readonly StackLayout Buttons;
		readonly Label FooterLabel;

		/// <summary>
		/// The card's height as a percentage of the screen.
		/// </summary>
		public double HeightPercent
		{
			get { return Frame.PercentHeight; }
			set { Frame.PercentHeight = value; }
		}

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

		public TablePopupPage()
		{
			Table = new FormView { Intent = TableIntent.Form, HasMargin = false, VerticalOptions = LayoutOptions.FillAndExpand };
			FooterLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 10) };
			Buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, IsVisible = false };

			Frame = new PopupFrame
			{
				PercentWidth = 90,
				PercentHeight = 70,
				Padding = 0,
				Content = new StackLayout { Spacing = 0, Children = { Table, Buttons } }
			};
			PageStatusIndicator = new PageStatusIndicator();
			MainGrid = new Grid { Children = { Frame.Content, PageStatusIndicator } };
			Frame.Content = MainGrid;
			Content = Frame;
		}

		protected virtual List<FormSection> GetListItems()
		{
			return new List<FormSection>();
		}

		public void SetListItems()
		{
			listItemsSet = true;
			Table.Items = GetListItems();
		}

		bool listItemsSet;

		/// <summary>
		/// A form its page has not filled yet (with SetListItems) is filled from GetListItems when it
		/// first appears, once the page's own constructor has run.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (!listItemsSet)
			{
				SetListItems();
			}
		}

		/// <summary>
		/// The view above the entries, made from <paramref name="template"/>; bound to
		/// <paramref name="bindingContext"/> when one is given, else to the page's.
		/// </summary>
		public void SetHeaderTemplate(DataTemplate template, object bindingContext = null)
		{
			Table.HeaderTemplate = template;
			Table.Header = template?.CreateContent();
			if (bindingContext != null && Table.Header is BindableObject header)
				header.BindingContext = bindingContext;
			Table.NotifyItemsChanged();
		}

		public void SetFooterTemplate(DataTemplate template)
		{
			Table.FooterTemplate = template;
			Table.Footer = template?.CreateContent();
			Table.NotifyItemsChanged();
		}

		/// <summary>
		/// A button under the form that closes the popup; <paramref name="isPrimary"/> draws it in the
		/// app's colour.
		/// </summary>
		public void AddCloseButton(string text, bool isPrimary = false)
		{
			var button = new Button
			{
				Text = L.T(text),
				BackgroundColor = Color.Transparent,
				TextColor = isPrimary ? CalbedexColors.CalbedexGreen : CalbedexColors.Gray,
				FontAttributes = isPrimary ? FontAttributes.Bold : FontAttributes.None
			};
			button.Clicked += async (s, e) =>
			{
				if (PopupNavigation.Instance.PopupStack.Contains(this))
					await PopupNavigation.Instance.RemovePageAsync(this);
			};
			Buttons.Children.Add(button);
			Buttons.IsVisible = true;
		}
	}
}
