/*
 * Builds a popup form in which a user asks to be contacted about a module upgrade, then sends the
 * request through the view model. The constructor connects the view model and builds the header
 * and footer templates, and the form sections come from GetListItems. The entry and switch fields
 * are assigned while these parts are built, and Send and CanSendRequest later read them. The send
 * button is added only after the view model reports that its data has loaded. A successful send
 * raises TrialRequestSent; a failed send shows an alert.
 */
using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Controls.FAB;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.ModuleFreeBIM.ViewModels;
using Field.Service;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.ModuleFreeBIM.Views.Popups
{
	public class UpgradeRequestPopupPage : TablePopupPage
	{
		/// <summary>
		/// Holds the selected role, the country list and the requested module, and performs the
		/// send; the page keeps only display values in its own controls.
		/// </summary>
		readonly UpgradeRequestPopupViewModel ViewModel;
		TextFormEntry EmailEntry, PhoneNumberEntry;
		NavigateFormEntry RoleEntry, CountryEntry;
		Switch ContactSwitch;
		Switch NewsletterSwitch;
		TextMultiLineFormEntry MessageEntry;

		/// <summary>
		/// Raised only after ViewModel.SendRequest reports success, once the loading popup has been
		/// closed.
		/// </summary>
		public event EventHandler TrialRequestSent;

		public UpgradeRequestPopupPage(APP_FreeBimPromotionRequestModuleEnum module)
		{
			ViewModel = new UpgradeRequestPopupViewModel();

			this.SetViewModel(ViewModel);
			// Subscribed before Module is assigned and before the templates are built; DisposePage
			// removes this handler again.
			ViewModel.DataLoaded += DataLoaded;
			ViewModel.Module = module;

			SetHeaderTemplate(GetHeaderTemplate());
			// Building the footer here creates ContactSwitch and NewsletterSwitch, which
			// CanSendRequest and Send read without a null check.
			SetFooterTemplate(GetFooterTemplate());

			Table.HasFab = true;
			PageStatusIndicator.BackgroundColor = CalbedexColors.TablePageBackgroundColor;
		}

		/// <summary>
		/// The button floats over the bottom-right corner of MainGrid, pulled 15 units in from each
		/// edge, and runs Send when tapped.
		/// </summary>
		void SetSendButton()
		{
			MainGrid.Children.Add(new FloatingActionButton
			{
				Source = CalbedexUtil.OnPlatform<string>("SendFAB.png", "Send.png"),
				NormalColor = CalbedexColors.CalbedexGreen,
				RippleColor = CalbedexColors.Gray,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.End,
				TranslationX = -15,
				TranslationY = -15,
				Command = new ClickCommand(Send)
			});
		}

		/// <summary>
		/// Until the data has loaded, the status indicator shows its text and no send button
		/// exists, so nothing can be sent.
		/// </summary>
		private void DataLoaded(object sender, bool isDataLoaded)
		{
			if (isDataLoaded)
			{
				SetSendButton();
			}

			PageStatusIndicator.ShowText = !isDataLoaded;
		}

		protected override List<FormSection> GetListItems()
		{
			var items = new List<FormSection>();

			// Each entry is assigned to its field inside the initializer so the validation and
			// send code can read its value later. Demo users start with empty email and phone
			// fields instead of the stored account data.
			var personalInformationSection = new FormSection
			{
				Title = L.T("Your information"),
				Children = new List<FormEntry>
				{
					(EmailEntry = new TextFormEntry
					{
						Label = L.T("Email"),
						Value = UserData.IsDemoUser ? null : UserData.Email,
						CellAccessory = AccessoryType.None,
						Keyboard = Keyboard.Email,
						AutoCorrect = false,
						IsRequired = true
					}),
					(PhoneNumberEntry = new TextFormEntry
					{
						Label = L.T("Phone number"),
						Value = UserData.IsDemoUser ? null : UserData.PhoneNumber,
						Keyboard = Keyboard.Telephone,
						IsRequired = true
					}),
					(RoleEntry = new NavigateFormEntry
					{
						Label = L.T("Role"),
						Clicked = SelectRole,
						IsRequired = true
					}),
					(CountryEntry = new NavigateFormEntry
					{
						Label = L.T("Country"),
						Clicked = SelectCountry,
						IsRequired = true
					})
				}
			};

			items.Add(personalInformationSection);

			var messageSection = new FormSection
			{
				Title = L.T("Message"),
				Children = new List<FormEntry>
				{
					(MessageEntry = new TextMultiLineFormEntry
					{
						MinimumLines = 3
					})
				}
			};
			items.Add(messageSection);

			return items;
		}

		async void Send()
		{
			// Validation shows its own alert, so this method simply stops when the form is not
			// ready.
			if (!CanSendRequest())
			{
				return;
			}

			await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending...")));

			// Role falls back to Other if no role is set, although CanSendRequest has already
			// required one. Language is taken from the device, not from the form.
			var request = new APP_FreeBimPromotionRequest
			{
				Email = EmailEntry.Value,
				Phone = PhoneNumberEntry.Value,
				UserRole = (APP_FreeBimPromotionRequestRoleEnum?)ViewModel.Role ?? APP_FreeBimPromotionRequestRoleEnum.Other,
				Language = DependencyServiceFactory.AppUtils.GetDeviceLanguageDisplayName(),
				Message = MessageEntry.Value,
				ReceiveNewsletters = NewsletterSwitch.IsToggled,
				RequestedModule = ViewModel.Module,
				Country = CountryEntry.Value
			};

			var succeeded = await ViewModel.SendRequest(request);

			// The loading popup is closed whether the send succeeded or failed, before any alert
			// or event follows.
			await Navigation.PopPopupAsyncFixed();

			if (succeeded)
			{
				TrialRequestSent?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				await DisplayAlert(L.T("Error"), L.T("Unable to send your request. Please try again later."), L.T("OK"));
			}
		}

		/// <summary>
		/// Checks run in a fixed order and only the first failure is reported. For example, with a
		/// valid email but an empty phone field, the user sees only the phone message, even if the
		/// role and country are also missing. The internet check comes first and shows its own
		/// titled alert.
		/// </summary>
		bool CanSendRequest()
		{
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				DisplayAlert(L.T("No internet connection"), L.T("You must be online to send your request."), L.T("OK"));
				return false;
			}

			string errorMessage = null;

			if (!CalbedexUtil.IsValidEmailAddress(EmailEntry.Value))
			{
				errorMessage = L.T("Please enter a valid email address.");
			}
			else if (string.IsNullOrWhiteSpace(PhoneNumberEntry.Value?.Trim()))
			{
				errorMessage = L.T("Please enter your phone number.");
			}
			else if (!ViewModel.Role.HasValue)
			{
				errorMessage = L.T("Please select your role in the company.");
			}
			else if (string.IsNullOrWhiteSpace(CountryEntry.Value))
			{
				errorMessage = L.T("Please select your country.");
			}
			else if (!ContactSwitch.IsToggled)
			{
				errorMessage = L.T("Please accept that Calbedex may contact you by phone or email.");
			}

			if (errorMessage != null)
			{
				// No title on error because there's not enough space
				DisplayAlert(null, errorMessage, L.T("OK"));
				return false;
			}

			return true;
		}

		private async void SelectRole()
		{
			var item = await ActionSheet.Show(new List<ActionSheetItem>
			{
				new ActionSheetItem(L.T("Contractor"), data: APP_FreeBimPromotionRequestRoleEnum.Contractor),
				new ActionSheetItem(L.T("Advisor"), data: APP_FreeBimPromotionRequestRoleEnum.Advisor),
				new ActionSheetItem(L.T("Building owner"), data: APP_FreeBimPromotionRequestRoleEnum.BuildingOwner),
				new ActionSheetItem(L.T("Other (role)", "Other"), data: APP_FreeBimPromotionRequestRoleEnum.Other)
			}, L.T("Select role"));

			// A null item means the sheet was dismissed, so the earlier role and label stay as
			// they were.
			if (item != null)
			{
				// The enum goes to the view model and the visible label goes to the entry, so the
				// two stay in step.
				ViewModel.Role = (APP_FreeBimPromotionRequestRoleEnum)item.Data;
				RoleEntry.Value = item.Label;
			}
		}

		private void SelectCountry()
		{
			var page = new SelectItemPopupPage(L.T("Country"), ViewModel.Countries, new SelectItemPopupPage.Configuration
			{
				MultiSelect = false
			});

			// Both handlers are declared as null first so that Cleanup and each lambda can refer
			// to them before they are assigned.
			EventHandler<ListItem> itemSelectedHandler = null;
			EventHandler cancelled = null;

			void Cleanup()
			{
				page.ItemSelected -= itemSelectedHandler;
				page.Cancelled -= cancelled;
			}

			// On cancel the handlers are only detached; the selection page is not popped from this
			// code.
			cancelled = (o, e) => { Cleanup(); };
			itemSelectedHandler = (o, item) =>
			{
				Cleanup();

				// The country is stored as the selected item's display name, and Send copies this
				// text into the request.
				CountryEntry.Value = item.Name;

				Navigation.PopPopupAsyncFixed();
			};

			page.Cancelled += cancelled;
			page.ItemSelected += itemSelectedHandler;

			Navigation.PushPopupAsyncFixed(page);
		}

		private DataTemplate GetHeaderTemplate()
		{
			var title = new Label
			{
				Text = L.T("Contact me"),
				TextColor = CalbedexColors.Gray,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			var description = new Label
			{
				Text = L.T("Fill out the form and we will contact you shortly."),
				TextColor = CalbedexColors.Gray,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			var layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(10, 20, 10, CalbedexUtil.OnPlatform(0, 5, 5)),
				Children = { title, description }
			};

			// The template returns the same layout instance each time it is used, not a new one.
			return new DataTemplate(() => layout);
		}

		private DataTemplate GetFooterTemplate()
		{
			var grid = new Grid
			{
				Padding = new Thickness(16, 8, 16, CalbedexUtil.OnPlatform<int>(80, 60)),
				RowSpacing = 16,
				ColumnSpacing = 16
			};

			// Column 0 sizes to fit the switches and column 1 gives the remaining width to the
			// wrapping labels.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			ContactSwitch = new Switch
			{
				// Margins to make switches align with text (which is just readable with different font sizes on iOS and Android
				Margin = new Thickness(0, 4, 0, 0),

				VerticalOptions = LayoutOptions.Start,
			};

			NewsletterSwitch = new Switch
			{
				// Margins to make switches align with text (which is just readable with different font sizes on iOS and Android
				Margin = new Thickness(0, 4, 0, 0),

				VerticalOptions = LayoutOptions.Start,
			};

			var contactMeLabel = new Label
			{
				Text = L.T("Calbedex may contact me by email or phone."),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};

			var newsletterLabel = new Label
			{
				Text = L.T("I would like to receive emails from Calbedex about the latest developments, industry best practices, upcoming events and invitations to webinars. You may unsubscribe at any time."),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
			};

			// Each switch is placed in the same grid line as its label, so the contact switch sits
			// beside the contact text and the newsletter switch sits beside the newsletter text.
			grid.AddChild(ContactSwitch, 0, 0);
			grid.AddChild(NewsletterSwitch, 1, 0);
			grid.AddChild(contactMeLabel, 0, 1);
			grid.AddChild(newsletterLabel, 1, 1);

			return new DataTemplate(() => grid);
		}

		protected override void DisposePage()
		{
			// Removing the handler stops the view model from calling back into a page that has
			// been disposed.
			ViewModel.DataLoaded -= DataLoaded;

			base.DisposePage();
		}
	}
}
