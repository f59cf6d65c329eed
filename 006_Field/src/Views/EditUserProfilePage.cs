/*
 * Shows a form for editing the user's profile and raises Saved with the edited data once saving
 * succeeds. The constructor binds the view model and the toolbar, but the form itself is built
 * only when the view model raises DataLoaded, because the form reads that loaded data. Each form
 * entry is bound to a view model property by name. The autosave and push-notification toggles ask
 * for OS permissions and switch themselves back off if permission is refused. Cancel and the
 * hardware back button both go through CancelHandler, which asks whether to save or discard when
 * there are unsaved edits.
 */
using Common.BimEngine;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using BIMProxy;
using BimServer.Shared.Lucene;
using static Common.Utilities.CalbedexUtil;

namespace Field.Views
{
	public class EditUserProfilePage : TablePage
	{
		readonly EditUserProfileViewModel ViewModel;

		/// <summary>
		/// Raised only when ViewModel.Save returns true, and it carries ViewModel.Data.
		/// </summary>
		public event EventHandler<UserProfileData> Saved;

		public EditUserProfilePage()
		{
			ViewModel = new EditUserProfileViewModel();
			this.SetViewModel(ViewModel);
			// The form is not built here because SetupListItems reads ViewModel.Data
			// (PhoneRequired, AvailableModules), which exists only after loading. DisposePage
			// removes this handler.
			ViewModel.DataLoaded += OnDataIsLoadedAndSetupView;
			SetupToolbarItems();
		}

		void SetupToolbarItems()
		{
			var toolbarItems = new List<ExtendedToolbarItem>();
			// Only iOS gets an explicit close button; on other platforms the back button reaches
			// the same CancelHandler through OnBackButtonPressed.
			if (Device.RuntimePlatform == Device.iOS)
			{
				//Add close button on iOS
				var cancelButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler), true, true);
				toolbarItems.Add(cancelButton);
			}

			AcceptButton = new ExtendedToolbarItem
			{
				Text = L.T("Save"),
				Priority = 1,
				Order = ToolbarItemOrder.Primary,
				Command = new ClickCommand(AcceptHandler),
			};
			// The Save button is enabled or disabled by the view model's AcceptEnabled property,
			// matched by its name as a string.
			AcceptButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, "AcceptEnabled");
			toolbarItems.Add(AcceptButton);

			SetToolbarItems(toolbarItems);
		}

		public void OnDataIsLoadedAndSetupView(object sender, EventArgs e)
		{
			SetupListItems();
		}

		/// <summary>
		/// Returns null because the sections are assigned directly to Table.Items in SetupListItems
		/// once the data has loaded.
		/// </summary>
		protected override List<FormSection> GetListItems()
		{
			return null;
		}

		protected void SetupListItems()
		{
			// A SoldUnitID above zero marks an impersonal invitation, which hides the Company
			// field and the cellular-download toggle.
			bool isImpersonalInvitation = UserData.SoldUnitID > 0;

			var sections = new List<FormSection>
			{
				new FormSection
				{
					// Each entry binds by a property-name string, so the string must match a view
					// model property exactly.
					Children = new List<FormEntry>
					{
						new TextFormEntry(ViewModel, "FirstName")
						{
							Label = L.T("First name"),
							IsRequired = true,
							AutoCorrect = false
						},
						new TextFormEntry(ViewModel, "LastName")
						{
							Label = L.T("Last name"),
							IsRequired = true,
							AutoCorrect = false
						},
						new TextFormEntry(ViewModel, "Company")
						{
							Label = L.T("Company"),
							AutoCorrect = false,
							Visible = !isImpersonalInvitation,
						},
						new TextFormEntry(ViewModel, "Phone")
						{
							Label = L.T("Phone"),
							Keyboard = Keyboard.Telephone,
							IsRequired = ViewModel.Data.PhoneRequired,
						},
					}
				},
				new FormSection
				{
					Children = new List<FormEntry>
					{
						new NavigateFormEntry(ViewModel, nameof(ViewModel.LanguageName))
						{
							Label = L.T("Language"),
							CellAccessory = AccessoryType.None,
							Clicked = ChangeLanguage,
						},
					}
				}
			};

			//------------------
			// Email notifications
			//------------------
			bool fieldAvailable = ViewModel.Data.AvailableModules.Contains(CalbedexFieldModuleEnum.Field);
			bool boxAvailable = ViewModel.Data.AvailableModules.Contains(CalbedexFieldModuleEnum.FileStore);
			// New-task and daily-summary mails show only when the Field module is available, and
			// the changed-files summary only when FileStore is available.
			var emailSection = new FormSection { Title = L.T("Email notifications"), Children = new List<FormEntry>() };
			// New tasks
			emailSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.NewTaskEmail))
			{
				Label = L.T("New tasks"),
				Visible = fieldAvailable
			});

			// Daily task summary
			emailSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.DailySummaryEmail))
			{
				Label = L.T("Daily task summary"),
				Visible = fieldAvailable,
			});
			// Box ChangedfileSummary
			emailSection.Children.Add(new NavigateFormEntry(ViewModel, nameof(ViewModel.BoxFilesChangesSummaryEmailLabel))
			{
				Label = L.T("Changed files summary"),
				Clicked = OnBoxChangedFilesSettingsClicked,
				Visible = boxAvailable
			});

			// The newsletter toggle has no module condition, so it is always visible.
			emailSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.MarketingConsent))
			{
				Label = L.T("Newsletter"),
				Detail = ViewModel.MarketingConsentBody
			});
			sections.Add(emailSection);

			//------------------
			// Device
			//------------------
			var deviceSection = new FormSection { Title = L.T("Device settings"), Children = new List<FormEntry>() };
			// The order of this section matters: entries 0 and 1 are fetched by index further down
			// to attach permission handlers.
			deviceSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.AutoSaveToAlbumEnabled))
			{
				Label = L.T("Autosave photos"),
				Visible = DependencyServiceFactory.PhotoUtil.IsCameraAvailableForDevice() && !ProductSettings.IsFreeBIM
			});
			deviceSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.NotificationsEnabled))
			{
				Label = L.T("Enable push notifications"),
				Visible = !ProductSettings.IsFreeBIM
			});
			deviceSection.Children.Add(new BoolFormEntry(ViewModel, nameof(ViewModel.MobileDataDownloadEnabled))
			{
				Label = L.T("Allow download using cellular"),
				Visible = !ProductSettings.IsFreeBIM && !isImpersonalInvitation
			});
			sections.Add(deviceSection);

			//------------------
			// Delete account
			//------------------
			var deleteSection = new FormSection { Children = new List<FormEntry>() };
			deleteSection.Children.Add(new ButtonFormEntry
			{
				Value = L.T("Delete account"),
				Clicked = () => SupportUtilities.DeleteAccount(SupportUtilities.GetSupportProduct()),
				TextColor = Color.Red,
				Visible = !UserData.IsImpersonator,
			});
			sections.Add(deleteSection);

			//------
			// AutoSave
			//------
			var autoSaveFormEntry = deviceSection.Children[0] as BoolFormEntry;
			autoSaveFormEntry.ValueChanged += AutoSaveFormEntry_ValueChanged;

			//------
			// Notifications
			//------
			var notificationEntry = deviceSection.Children[1] as BoolFormEntry;
			notificationEntry.ValueChanged += NotificationFormEntry_ValueChanged;

			Table.Items = sections;
			// Clears the change flag after the form is built, so CancelHandler's save prompt
			// reflects only edits made from this point on.
			ViewModel.IsChanged = false;
		}

		//------
		// AutoSave
		//------
		async void AutoSaveFormEntry_ValueChanged(object sender, bool enabled)
		{
			// Android asks for external-storage write permission and other platforms ask for
			// Photos. If permission is refused, the toggle is turned back off on the main thread.
			if (enabled &&
				!await PermissionUtil.RequestPermission(Device.RuntimePlatform == Device.Android ? Permission.ExternalStorageWrite : Permission.Photos))
			{
				Device.BeginInvokeOnMainThread(() => ViewModel.AutoSaveToAlbumEnabled = false);
				PermissionUtil.ShowPermissionDeniedAlert(
					Permission.ExternalStorageWrite, 
					L.T("Allow the app to access your external storage in order to autosave photos. " +
					"Change permission in Settings and try again."));
			}
		}

		//----
		// Notification
		//----
		async void NotificationFormEntry_ValueChanged(object sender, bool enabled)
		{
			// The request is made only when the check fails, so a permission that is already
			// granted skips the prompt. The toggle is turned off only when both the check and the
			// request fail.
			if (enabled &&
				!await PermissionUtil.CheckPermission(Permission.Notifications) &&
				!await PermissionUtil.RequestPermission(Permission.Notifications))
			{
				PermissionUtil.ShowPermissionDeniedAlert(Permission.Notifications);
				Device.BeginInvokeOnMainThread(() => ViewModel.NotificationsEnabled = false);
			}
		}


		async void OnBoxChangedFilesSettingsClicked()
		{
			// The option labels come from the view model's converter, and the chosen value is
			// recovered by comparing the returned string with these labels.
			string never = ViewModel.ConvertMailSpanEnumToString(AutoMailMaximumTimeSpanEnum.NoEmail), 
				   everyThreeHours = ViewModel.ConvertMailSpanEnumToString(AutoMailMaximumTimeSpanEnum.Maximum3Hours), 
				   daily = ViewModel.ConvertMailSpanEnumToString(AutoMailMaximumTimeSpanEnum.Maximum24Hours), 
				   weekly = ViewModel.ConvertMailSpanEnumToString(AutoMailMaximumTimeSpanEnum.Maximum168Hours), 
				   cancel = L.T("Cancel");

			

			// Cancel, or dismissing the sheet, matches none of the labels, so the current setting
			// stays unchanged.
			string result = await DisplayActionSheet(null, cancel, null, never, everyThreeHours, daily, weekly);
			if (result == never)
				ViewModel.BoxFilesChangesSummaryEmail = AutoMailMaximumTimeSpanEnum.NoEmail;
			else if (result == everyThreeHours)
				ViewModel.BoxFilesChangesSummaryEmail = AutoMailMaximumTimeSpanEnum.Maximum3Hours;
			else if (result == daily)
				ViewModel.BoxFilesChangesSummaryEmail = AutoMailMaximumTimeSpanEnum.Maximum24Hours;
			else if (result == weekly)
				ViewModel.BoxFilesChangesSummaryEmail = AutoMailMaximumTimeSpanEnum.Maximum168Hours;
		}

		private void ChangeLanguage()
		{
			var languages = ViewModel.GetLanguageListItems();

			//Soldunit-projects do not offer the project language
			if (UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject == true) {
				// Removes the project-language entry, matched by ViewModel.PROJECTLANG in the
				// item's Data.
				languages.RemoveAll(lang => lang.Data as string == this.ViewModel.PROJECTLANG);
			}

			var config = new SelectItemPopupPage.Configuration { OrderBy = SortType.Revert };
			var page = new SelectItemPopupPage(L.T("Select language"), languages, config);

			Navigation.PushPopupAsyncFixed(page);
			// The handler is declared as null first so the lambda can refer to itself and
			// unsubscribe, which makes it fire at most once per popup.
			EventHandler<ListItem> onItemSelected = null;
			onItemSelected = (o, item) =>
			{
				page.ItemSelected -= onItemSelected;

				// Picking the project entry sets only UseProjectLanguage and leaves LanguageID as
				// it was; any other choice clears that flag and stores the item's MatchName as
				// LanguageID.
				if (item.Data as string == this.ViewModel.PROJECTLANG)
				{
					this.ViewModel.UseProjectLanguage = true;
				}
				else
				{
					this.ViewModel.UseProjectLanguage = false;
					this.ViewModel.LanguageID = item.MatchName;
				}

				Navigation.PopPopupAsyncFixed(true);
			};
			page.ItemSelected += onItemSelected;
		}

		/// <summary>
		/// The loading popup covers the save, and it is popped whether Save returns true or false.
		/// </summary>
		protected override async void AcceptHandler()
		{
			base.AcceptHandler();
			await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Saving...")));
			if (await ViewModel.Save())
				Saved?.Invoke(this, ViewModel.Data);
			await Navigation.PopPopupAsyncFixed();
		}

		async void CancelHandler()
		{
			// With no unsaved changes the modal closes at once. Otherwise, choosing Cancel or
			// dismissing the sheet keeps the page open.
			if (ViewModel.IsChanged)
			{
				const string noAnswer = null;
				string message = L.T("Do you want to save the changes?");
				string discardChanges = L.T("Discard changes");
				string saveChanges = L.T("Save changes");
				string cancel = L.T("Cancel");

				string result = await DisplayActionSheet(message, cancel, noAnswer, saveChanges, discardChanges);
				if (result == saveChanges)
					AcceptHandler();
				else if (result == discardChanges)
					Navigation.PopModalAsyncFixed();
			}
			else
				Navigation.PopModalAsyncFixed();
		}

		/// <summary>
		/// Returning true consumes the back press, so the page closes only through CancelHandler.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			CancelHandler();
			return true;
		}

		protected override void DisposePage()
		{
			ViewModel.DataLoaded -= OnDataIsLoadedAndSetupView;
			base.DisposePage();
		}
	}
}
