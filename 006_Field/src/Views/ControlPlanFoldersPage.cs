/*
 * Lists control plans of one type and opens the plan a user taps. When the user may create plans
 * of that type, a plus button starts a new registration. The constructor builds the view model and
 * runs its first Update, and ItemsChanged rebuilds the toolbar. OnAppearing refreshes the data on
 * each return after the first showing.
 */
using System;
using Common.Controls;
using Common.Extensions;
using Common.Kits;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.Views
{
	class ControlPlanFoldersPage : SelectItemPage
	{
		ControlPlanFoldersViewModel ViewModel => base.ViewModel as ControlPlanFoldersViewModel;

		/// <summary>
		/// Cleared by the first OnAppearing, so the refresh there is skipped once, because the
		/// constructor has already called Update.
		/// </summary>
		bool justCreated = true;

		public ControlPlanFoldersPage(ControlPlanTypeEnum type) 
			: base(new ControlPlanFoldersViewModel(type), null)
		{
			BindingContext = ViewModel;
			TopStatusBarEnabled = true;

			ViewModel.ItemsChanged += ViewModel_ItemsChanged;
            ViewModel.Update(true, false);

			SetupToolbarItems();
		}

		protected override void DisposePage()
		{
			// Detaches the handler so the view model no longer calls back into a disposed page.
			ViewModel.ItemsChanged -= ViewModel_ItemsChanged;

			base.DisposePage();
		}

		void SetupToolbarItems()
		{
			// The plus button is added only when creating plans of this type is allowed.
			if (RegistrationUtilities.CanCreateControlPlans(ViewModel.Type))
			{
				ExtendedToolbarItem button = new ExtendedToolbarItem
				{
					IconImageSource = ImageSource.FromFile("Plus.png"),
					Order = ToolbarItemOrder.Primary,
					Command = new ClickCommand(Compose_OnClicked)
				};

				SetToolbarItems(button);
			}
		}

		protected override void OnItemSelected(ListItem selectedItem)
		{
			// Rows whose data is not a control plan are ignored.
			if (selectedItem?.Data is APP_ControlPlan controlPlan)
			{
				Navigation.PushAsyncFixed(new ControlPlanPage(controlPlan.ID));
			}
		}

		void ViewModel_ItemsChanged(object sender, EventArgs e)
		{
			// Toolbar changes are moved to the main thread whichever thread raised the event.
			Device.BeginInvokeOnMainThread(SetupToolbarItems);
		}

		async void Compose_OnClicked()
		{
			Analytics.TrackEvent("Registration", "New", "ControlPlanFoldersPage");

			Page newRegistrationPage = await RegistrationUtilities.GetNewRegistrationPage(ControlPlanUtilities.ControlPlanTypeToRegistrationMode(ViewModel.Type).Value);

			if (newRegistrationPage != null)
			{
				((IComposePage)newRegistrationPage).RegistrationSentCallback = GoToDrawingAfterRegistration;

				await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(newRegistrationPage));
			}
		}

		void GoToDrawingAfterRegistration(RegistrationSentResult result)
		{
			DrawingPage drawingPage = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
			if (drawingPage != null)
			{
				Navigation.PushAsyncFixed(drawingPage);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (!justCreated)
			{
				ViewModel?.Update(false, true);
			}

			justCreated = false;
		}

		public override string ToString()
		{
			return $"{base.ToString()} Type={ViewModel.Type}";
		}
	}
}
