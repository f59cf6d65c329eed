/*
 * Runs a dashboard screen that binds a view model, gathers the card views and alert cards declared
 * in XAML, and refreshes them together. The constructor subscribes to the view model's update
 * event and the project item cache's change event, builds the toolbar, then runs a first card
 * update with loadFromCache set to true. Each time a card's busy state changes, the page
 * recomputes the pull-to-refresh flag, the footer text and the dashboard tab badge. DisposePage
 * removes the handlers this page attached and disposes the cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Field.Controls;
using Field.Controls.Dashboard;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Controls;
using Common.Controls.Dashboard;
using System.Threading.Tasks;
using Field.Caching;
using Field.Caching.Synchronization;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardPage : ExtendedContentPage
	{
		private DashboardViewModel       ViewModel;
		private List<DashboardCardView>  Cards;
		private List<AlertCard>          AlertCards;

		/// <summary>
		/// Stays true only until the first OnAppearing, so that first appearance skips
		/// ViewModel.Update because the constructor has already updated the cards.
		/// </summary>
		private bool JustCreated = true;

		public DashboardPage()
		{
			ViewModel = new DashboardViewModel();

			// The view model becomes the binding context before InitializeComponent builds the
			// XAML elements.
			BindingContext = ViewModel;
			InitializeComponent();

			BackgroundColor = DependencyServiceFactory.AppUtils.TableViewBackgroundColor;

			ViewModel.OnUpdate += ViewModel_OnUpdate;

			UserCache.Instance.ProjectItemCache.CacheChanged += ProjectItemCacheChanged;

			SetupToolbarItems();
			// Must come after InitializeComponent because SetupCards reads the card fields that
			// the XAML creates.
			SetupCards();
		}

		void SetupToolbarItems()
		{
			// This also runs again whenever the project cache changes, so the else branch clears a
			// "New registration" item added by an earlier call.
			if (RegistrationUtilities.CanCreateRegistrations())
			{
				SetToolbarItems(new ExtendedToolbarItem
				{
					Text = "New registration".T(),
					Order = ToolbarItemOrder.Secondary,
					Priority = 2,
					Command = new ClickCommand(ShowComposePage),
					IconImageSource = "Plus.png",
					AutomationId = "CreateNewRegistration",
				});
			}
			else
			{
				ClearToolbarItems();
			}

			// With no current project, an empty name is passed instead.
			ViewModel.PageTitle = ModulesUtilities.GetNameWithEndPoint(UserCache.Instance.ProjectItemCache.CurrentProject?.Name ?? "");

			this.SetToolbarTitleCommand(new ClickCommand(() =>
			{
				ModulesTabbedPage.ShowProjectListPage(this);
			}));
		}

		private void SetupCards()
		{
			Cards = new List<DashboardCardView>
			{
				DashboardInboxCardView,
				DashboardAnnouncementCardView,
				DashboardActivitiesCardView,
				DailyLogCardView,
				LatestFilesCardView
			};

			AlertCards = new List<AlertCard>
			{
				AppRaterCard,
				NotificationPermissionCard
			};

			// Only these cards report busy state; the alert cards below only get visibility
			// updates.
			Cards.ForEach(card =>
			{
				card.IsBusyChanged += CardOnIsBusyChanged;
			});

			UpdateCards(true);
		}

		private void CardOnIsBusyChanged(object sender, EventArgs e)
		{
			// If there's no card busy, then update should be finished
			if (!Cards.Exists(card => card.IsBusy))
				ViewModel.IsPullingToRefresh = false;

			// Set page label text for loading or for last updated
			bool isBusy = Cards.Exists(cache => cache.IsBusy);
			// Takes the oldest timestamp, so the footer reflects the stalest card: cards updated
			// at 10:00 and 10:05 give 10:00. It is null if no card has been updated.
			DateTime? lastUpdated = Cards.Where(x => x.LastUpdated != null).OrderBy(x => x.LastUpdated).FirstOrDefault()?.LastUpdated;

			ViewModel.FooterText = CalbedexUtil.GetUpdatedText(isBusy, lastUpdated);

			// Update badge count
			int? adBadgeNr = Cards.Sum(vm => vm.BadgeValue);
			// Sum skips null badge values, and a total of zero is passed as null so the tab shows
			// no badge.
			ModulesTabbedPage.SetModuleBadge(ModulesTabbedPage.FieldTab.Dashboard, adBadgeNr == 0 ? null : adBadgeNr);
		}

		void ViewModel_OnUpdate(object sender, bool loadFromCache)
		{
			UpdateCards(loadFromCache);
		}

		private void UpdateCards(bool loadFromCache)
		{
			Cards.ForEach(card =>
			{
				card.Update(loadFromCache);
			});

			AlertCards.ForEach(alertCard =>
			{
				alertCard.UpdateVisibility();
			});
		}

		void ProjectItemCacheChanged(object sender, EventArgs e)
		{
			// The toolbar is rebuilt on the main thread because the rebuild changes UI state.
			Device.BeginInvokeOnMainThread(SetupToolbarItems);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (!JustCreated)
			{
				ViewModel?.Update(false);
			}

			JustCreated = false;

			await CheckRecovery();
		}

		private static async Task CheckRecovery()
		{
			// The static flag limits the check to once across page instances; it is set only after
			// the await finishes, so if the check throws, the next appearance tries again.
			if (!DataRecovery.HasCheckedRecovery)
			{
				await DataRecovery.CheckRecoveryData();
				DataRecovery.HasCheckedRecovery = true;
			}
		}

		void CardViewForms_OnHeaderClicked(object sender, EventArgs e)
		{
			Navigation.PushAsyncFixed(new ChecklistFoldersPage());
		}

		void CardViewInspectionPlans_OnHeaderClicked(object sender, EventArgs e)
		{
			Navigation.PushAsyncFixed(new ControlPlanFoldersPage(ControlPlanTypeEnum.InspectionPlan));
		}

		void CardViewTestPlans_OnHeaderClicked(object sender, EventArgs e)
		{
			Navigation.PushAsyncFixed(new ControlPlanFoldersPage(ControlPlanTypeEnum.TestPlan));
		}

		void CardViewTasks_OnHeaderClicked(object sender, EventArgs e)
		{
			Navigation.PushAsyncFixed(new TaskFoldersPage());
		}

		async void ShowComposePage()
		{
			Analytics.TrackEvent("Registration", "New", "DashboardPage");

			Page page = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.None);

			// A null page means no compose page is opened.
			if (page != null)
			{
				((IComposePage)page).RegistrationSentCallback = GoToDrawingAfterRegistration;
				// The callback is attached before the push so that a sent registration can lead on
				// to a drawing page.
				await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
			}
		}

		private void GoToDrawingAfterRegistration(RegistrationSentResult result)
		{
			var page = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);

			if (page != null)
			{
				Navigation.PushAsyncFixed(page);
			}
		}

		void SafetyObservationButton_OnButtonClicked(object sender, EventArgs e)
		{
			var item = TaskUtilities.CreateTask();

			// Picks the first active safety observation template; if none exists, the user gets an
			// alert that depends on connectivity and no page opens.
			var type = ProjectCache.Instance.TaskConfiguration.GetTemplates()
						.FirstOrDefault(x => x.IsSafetyObservation && x.IsActive)?.TypeID;
						
			if (type == null)
			{
				if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
				{
					AppUtils.DisplayAlert("Loading...".T(), "Please try again later.".T());
				}
				else
				{
					AppUtils.DisplayAlert("No connection".T());
				}
				
				return;
			}
	
			item.TypeID = type.Value;
			item.Action = TaskActionEnum.New;
			Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(new ComposeTaskPage(item)));
		}

		void SoldUnitObservationButton_OnButtonClicked(object sender, EventArgs e)
		{
			// Opens the same general registration flow as the toolbar item.
			ShowComposePage();
		}

		protected override void DisposePage()
		{
			// The cache is a shared singleton, so this handler must be removed or the cache keeps
			// calling into this page.
			UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemCacheChanged;
			ViewModel.OnUpdate -= ViewModel_OnUpdate;

			Cards.ForEach(card =>
			{
				card.IsBusyChanged -= CardOnIsBusyChanged;
				card.Dispose();
			});
			StatusBar?.Dispose();

			base.DisposePage();
		}
	}
}
