/*
 * Lets the user send a checklist back to one of the earlier hold points, with a return message.
 * The constructor picks the starting hold point and builds the header and footer templates.
 * GetListItems builds two sections: a tappable hold-point row and a multi-line message box.
 * Tapping the row opens a selection popup, and the user's choice replaces SelectedHoldPoint and
 * the row's text. Send checks the message, then raises SendClicked with the message and the chosen
 * hold point's ID. Cancel simply pops the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Field.Views.Popups
{
	public class HoldPointReturnPopup : TablePopupPage
	{
		private TextMultiLineFormEntry MessageEntry;
		private NavigateFormEntry HoldPointEntry;

		private readonly List<APP_ChecklistHoldPoint> PreviousHoldPoints;
		private APP_ChecklistHoldPoint SelectedHoldPoint;
		private readonly string ExistingReturnMessage;

		public event EventHandler<(string message, int holdPointID)> SendClicked;

		public HoldPointReturnPopup(List<APP_ChecklistHoldPoint> previousHoldPoints, int? selectedHoldPointID, string existingReturnMessage)
		{
			PreviousHoldPoints = previousHoldPoints;
			// If selectedHoldPointID is null or matches no entry, the last hold point is chosen.
			// Last throws on an empty list, so the list must hold at least one entry.
			SelectedHoldPoint = previousHoldPoints.FirstOrDefault(x => x.ID == selectedHoldPointID) ?? PreviousHoldPoints.Last();
			ExistingReturnMessage = existingReturnMessage;

			HeightPercent = 55;

			SetHeaderTemplate(GetTitleHeaderTemplate(L.T("Return to")));
			SetFooterTemplate(GetFooterTemplate());

			SetListItems();
		}

		protected override List<FormSection> GetListItems()
		{
			var list = new List<FormSection>();

			// The entry is kept in HoldPointEntry so a later selection can update the text it
			// shows.
			list.Add(new FormSection
			{
				Children = new List<FormEntry>
				{
					(HoldPointEntry = new NavigateFormEntry(L.T("Hold point"), SelectedHoldPoint.Name)
					{
						Orientation = Device.Idiom == TargetIdiom.Tablet ? NavigateFormEntry.CellOrientation.Horizontal : NavigateFormEntry.CellOrientation.Vertical,
						CellAccessory = AccessoryType.DisclosureIndicator,
						Clicked = NavigateEntryClicked
					})
				}
			});

			// The entry is kept in MessageEntry so Send can read it. It is prefilled with any
			// existing return message.
			list.Add(new FormSection
			{
				Children = new List<FormEntry>
				{
					(MessageEntry = new TextMultiLineFormEntry
					{
						Label = L.T("Message"),
						MinimumLines = 8,
						Value = ExistingReturnMessage
					})
				}
			});

			return list;
		}

		private void NavigateEntryClicked()
		{
			var popup = new SelectItemPopupPage(L.T("Select hold point"), GetPreviousHoldPoints(), new SelectItemPopupPage.Configuration
			{
				ShowSearchBar = false,
				OrderBy = SortType.NoOrder
			});

			// Both handlers are removed again in SelectHoldPointPopup_Popped, so each tap attaches
			// them to a fresh popup.
			popup.ItemsSelected += SelectHoldPointPopup_ItemSelected;
			popup.Popped += SelectHoldPointPopup_Popped;

			PopupNavigation.Instance.PushAsyncFixed(popup);
		}

		private List<ListItem> GetPreviousHoldPoints()
		{
			// Checked marks the current choice. Data carries the hold point itself so the
			// selection handler can cast it back without a lookup.
			return PreviousHoldPoints.Select(holdPoint => new ListItem
			{
				Name = holdPoint.Name,
				ID = holdPoint.ID,
				Checked = holdPoint.ID == SelectedHoldPoint.ID,
				Data = holdPoint
			}).ToList();
		}

		private void SelectHoldPointPopup_ItemSelected(object sender, List<ListItem> item)
		{
			// Only the first selected item is used. First throws if the list arrives empty.
			var listItem = item.First();

			SelectedHoldPoint = (APP_ChecklistHoldPoint)listItem.Data;
			HoldPointEntry.Value = SelectedHoldPoint.Name;

			PopupNavigation.Instance.PopAsyncFixed();
		}

		private void SelectHoldPointPopup_Popped(object sender, EventArgs e)
		{
			var popup = (SelectItemPopupPage)sender;

			popup.ItemsSelected -= SelectHoldPointPopup_ItemSelected;
			popup.Popped -= SelectHoldPointPopup_Popped;
		}

		private DataTemplate GetTitleHeaderTemplate(string title)
		{
			var headerLabel = new Label
			{
				Text = title,
				TextColor = CalbedexColors.Black,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			var contentview = new ContentView
			{
				Padding = new Thickness(10, 20, 10, CalbedexUtil.OnPlatform(20, 10, 20)),
				Content = headerLabel
			};

			// The template returns the same ContentView instance every time it is invoked.
			return new DataTemplate(() => contentview);
		}

		private DataTemplate GetFooterTemplate()
		{
			var layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 10, 0, 15)
			};

			var cancelButton = new PopupFrameButton(L.T("Cancel"), true);
			var sendButton = new PopupFrameButton(L.T("Send"), false);

			// Auto width sizes each button's column to its content, so the two buttons sit side by
			// side in the centred row.
			cancelButton.GridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			sendButton.GridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			cancelButton.ButtonClicked += CancelButton_ButtonClicked;
			sendButton.ButtonClicked += SendButton_ButtonClicked;

			layout.Children.Add(cancelButton);
			layout.Children.Add(sendButton);

			return new DataTemplate(() => layout);
		}

		private void CancelButton_ButtonClicked(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsyncFixed();
		}

		private void SendButton_ButtonClicked(object sender, EventArgs e)
		{
			// Null, empty or whitespace-only messages are rejected with an alert, and SendClicked
			// is not raised.
			if (string.IsNullOrWhiteSpace(MessageEntry.Value))
			{
				DisplayAlert(null, L.T("Return message cannot be empty."), L.T("OK"));
				return;
			}

			// The popup is not closed here. Closing it is left to whoever handles SendClicked.
			SendClicked?.Invoke(this, (MessageEntry.Value, SelectedHoldPoint.ID));
		}
	}
}
