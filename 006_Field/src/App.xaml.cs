/*
 * Starts the application: it registers shared settings, analytics, crash reporting and version
 * checks, runs the version migration, and then chooses the first page. From the constructor,
 * control either goes through a migration page, whose Finished event leads back into
 * InitializeMainPage, or goes straight there. InitializeMainPage shows the modules page for a
 * cached project or the login page. App links from URLs and push notifications wait in
 * CurrentAppLink, which the login, project list and modules pages read and which AppLinkCleanUp
 * clears once a modules page is built. Lifecycle overrides and connectivity changes restart
 * version checks and re-fire the outboxes.
 */
using NLog;
using Xamarin.Forms;
using System;
using Common;
using Common.Views;
using Common.Utilities;
using Common.DependencyServices;
using Field.Views;
using System.Threading.Tasks;
using Common.Models;
using Field.Utilities;
using RalsaRo.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using MR.Gestures;
using System.Collections.Generic;
using Field.Models;
using Common.Views.Popups;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Common.Controls.Form;
using Common.Extensions;
using Rg.Plugins.Popup.Pages;
using Field.ViewModels;
using Calbedex.Geometry;
using Field.Views.Popups;
using Common.Enums;
using Common.Controls;
using Field.Controls;
using Common.Controls.Form.Column;
using Field.Service;
using System.Diagnostics.CodeAnalysis;

namespace Field
{
	public class App : ExtendedApplication
	{

		#region Statics

		private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Read once by ResolvePendingAppLink inside the constructor, so it must be set before App
		/// is constructed to be picked up at startup.
		/// </summary>
		public static string PendingFileURL;

		#endregion

		#region Fields

		/// <summary>
		/// The app link still waiting to be handled, where null means none. It is set by
		/// ResolvePendingAppLink, AppLinkHandler and OpenAppLinkInAssociatedProject, and cleared by
		/// AppLinkCleanUp.
		/// </summary>
		private Models.AppLink CurrentAppLink;
		private readonly OutboxListener OutboxListener;
		private bool HasPendingAppLink => CurrentAppLink != null;
		/// <summary>
		/// Null unless MainPage is an ExtendedNavigationPage whose current page is a LoginPage.
		/// </summary>
		private LoginPage CurrentLoginPage => (MainPage as ExtendedNavigationPage)?.CurrentPage as LoginPage;
		/// <summary>
		/// Set only while the discontinuation alert is awaited, so a call from OnStart or OnResume
		/// during that time returns early instead of stacking a second alert.
		/// </summary>
		private bool IsShowingFreeBIMDiscontinuationAlert;

		#endregion

		/// <summary>
		/// The order matters: user settings load before analytics reads UserData.Guid, and
		/// ResolvePendingAppLink runs before the first page is chosen so that page can see a
		/// pending link.
		/// </summary>
		public App(Models.Product product)
		{
			ProductSettings.Product = product;

			SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

			// Assign applicable implementations
			CalbedexUtil.AppRater = new FieldAppRater(new AppRaterData());

			// The returned flag (first launch after update or install) is what later decides
			// whether a migration page may be shown.
			var isAppFirstLaunchAfterUpdateOrInstall = CrashReporting.Start(CrashReportingUtilities.GetAppSecret(product));

			Settings.MsUntilTapped = 220;

			FormView.HasShadow = false;

			AppData.LoadSettings();

			UserData.LoadSettings();
			UserData.IsDemoUserFunc = FreeBIMUtilities.IsDemoUser;
			FieldAnalytics.Initialize(UserData.Guid);
			// VersionCheck receives LogOut so it can end the session itself; Dispose clears this
			// callback again.
			VersionCheck.Initialize(product, LogOut);

			CrashReporting.ReportExceptionFunction = CrashReportingUtilities.ReportException;

			UrlUtilities.GetUrlFunction = FieldUtilities.GetURL;

			var (hasDoneValidMigration, migrationData) = VersionMigration.Run(isAppFirstLaunchAfterUpdateOrInstall);

			ResolvePendingAppLink();

			// If we're migrating, show migration page initially
			var shouldMigrate = !isAppFirstLaunchAfterUpdateOrInstall && hasDoneValidMigration && migrationData.CanMigrate;
			if (shouldMigrate && DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				var migrationPage = new MigrationPage(migrationData);
				migrationPage.Finished += MigrationPage_OnFinished;
				MainPage = new ExtendedNavigationPage(migrationPage);
			}
			else
			{
				// Without a connection the migration is skipped for this launch and only tracked,
				// and normal startup continues.
				if (shouldMigrate && (!DependencyServiceFactory.AppUtils.IsInternetAvailable()))
					Analytics.TrackEvent("AppUpdateMigration", "Internet not available", VersionCheck.VersionNumber);
				InitializeMainPage();
			}
			// OutboxListener is detached and this handler removed again in Dispose.
			ConnectivityUtilities.ConnectivityChanged += Current_ConnectivityChanged;
			OutboxListener = new OutboxListener();
		}

		#region MigrationPage

		/// <summary>
		/// Unsubscribing first keeps the main page from being initialised a second time if the
		/// event fires again.
		/// </summary>
		private void MigrationPage_OnFinished(object sender, EventArgs e)
		{
			((MigrationPage)sender).Finished -= MigrationPage_OnFinished;
			InitializeMainPage();
		}

		#endregion

		#region MainPage

		/// <summary>
		/// For a logged-in user without a matching cached project (the link's project IDs, when one
		/// is pending), the session is ended and the login page shown. MainPage is set
		/// synchronously here, not posted to the main thread.
		/// </summary>
		private void InitializeMainPage()
		{
			if (UserData.IsLoggedIn)
			{
				RegistrationUtilities.ResetAllActionStatuses();
				UserCache.SetUser(UserData.Email, UserData.EndPoint);
				if (ModulesTabbedPage.TryGetProjectFromCache(out var project, CurrentAppLink?.ProjectID, CurrentAppLink?.SoldUnitID))
				{
					ShowModulesTabbedPage(project, runOnMainThread: false);
					CalbedexUtil.AppRater.AppLaunched();
				}
				else
				{
					LoginUtilities.LogOut();
					ShowLoginPage();
					FieldPushNotifications.Stop();
				}
			}
			else
			{
				ShowLoginPage();
			}
		}

		private void ShowLoginPage()
		{
			FieldLanguageUtilities.LoadLanguageForDevice();
			// The login page is built after the device language is loaded; a pending link adds an
			// alert asking the user to log in first.
			MainPage = GetLoginPage(initializingMainPage: true);
			if (HasPendingAppLink)
				ShowAppLinkLoginAlert();
		}

		/// <summary>
		/// The current modules page is disposed before logout; the new login page is posted to the
		/// main thread, so this can be called from any thread.
		/// </summary>
		public void LogOut()
		{
			(MainPage as ModulesTabbedPage)?.Dispose();
			LoginUtilities.LogOut();
			Device.BeginInvokeOnMainThread(() =>
			{
				MainPage = GetLoginPage();
			});
			FieldPushNotifications.Stop();
		}

		#endregion

		#region LoginPage

		private Page GetLoginPage(bool initializingMainPage = false)
		{
			var loginViewModel = new LoginViewModel();
			var loginPage = new LoginPage(loginViewModel);
			// Captures initializingMainPage and loginPage. After login, a pending link goes
			// straight to the modules page; otherwise the project list popup opens over the login
			// page.
			void callback(object sender, EventArgs args)
			{
				Analytics.TrackEvent("User", "Log in");

				CalbedexUtil.AppRater.AppLaunched();

				if (initializingMainPage)
					RegistrationUtilities.ResetAllActionStatuses();

				if (HasPendingAppLink)
					TryShowModulesTabbedPage();
				else
					ShowProjectListPage(loginPage);
			}
			loginViewModel.LoginComplete += callback;
			NavigationPage.SetHasNavigationBar(loginPage, false);
			return new ExtendedNavigationPage(loginPage);
		}

		#endregion

		#region ProjectListPage

		private void ShowProjectListPage(Page senderPage)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var popup = new ProjectListPopupPage(
					CurrentAppLink?.ProjectID, CurrentAppLink?.SoldUnitID, HasPendingAppLink, false);
				popup.ProjectSelected += OnProjectSelected;
				popup.PageClosed += OnProjectListPageClosed;
				// On Android a background tap does not close the popup, so the user must pick a
				// project or close it.
				if (Device.RuntimePlatform == Device.Android)
				{
					popup.CloseWhenBackgroundIsClicked = false;
				}
				senderPage.Navigation.PushPopupAsyncFixed(popup);
			});
		}

		private void OnProjectSelected(object sender, (int projectID, int soldUnitID) projectIDs)
		{
			var popup = (ProjectListPopupPage)sender;
			// Both handlers are removed first, so selection and close each run at most once per
			// popup.
			popup.ProjectSelected -= OnProjectSelected;
			popup.PageClosed -= OnProjectListPageClosed;

			// The chosen project is stored before the cache lookup, even when the lookup then
			// fails.
			UserData.SetProject(projectIDs.projectID, projectIDs.soldUnitID);

			if (ModulesTabbedPage.TryGetProjectFromCache(out var project, projectIDs.projectID, projectIDs.soldUnitID))
			{
				// A pending link survives only if it targets this project or carries a file URL.
				// Example: a link for project 5 with no FileUrl, user picks 7, so the link is
				// dropped and the modules page opens without it.
				if (CurrentAppLink != null && CurrentAppLink.ProjectID != project.ID && CurrentAppLink.FileUrl == null)
					AppLinkCleanUp();
				ShowModulesTabbedPage(project);
			}
			else
			{
				// An uncached project drops the link and the popup closes, leaving the login page.
				AppLinkCleanUp();
			}

			popup.Navigation.PopAllPopupAsyncFixed();
		}

		/// <summary>
		/// Closing without a selection resets the login page and stops push notifications.
		/// </summary>
		private void OnProjectListPageClosed(object sender, EventArgs e)
		{
			var popup = (ProjectListPopupPage)sender;
			popup.ProjectSelected -= OnProjectSelected;
			popup.PageClosed -= OnProjectListPageClosed;
			CurrentLoginPage?.Reset();
			FieldPushNotifications.Stop();
		}

		#endregion

		#region ModulesTabbedPage

		private void TryShowModulesTabbedPage(bool runOnMainThread = true)
		{
			// Without a cached project for the link, the project list popup is pushed over the
			// current MainPage instead.
			if (!ModulesTabbedPage.TryGetProjectFromCache(out var project, CurrentAppLink?.ProjectID, CurrentAppLink?.SoldUnitID))
			{
				ShowProjectListPage(MainPage);
				return;
			}
			ShowModulesTabbedPage(project, runOnMainThread);
		}

		private void ShowModulesTabbedPage(ProjectItem project, bool runOnMainThread = true)
		{
			// Currently no other app links than files link need a specific initial drawer page.
			ModulesTabbedPage.FieldTab initialPage =
				HasPendingAppLink && (
					CurrentAppLink.Type == AppLinkTypeEnum.OpenAsset ||
					CurrentAppLink.Type == AppLinkTypeEnum.OpenAsset2) ?
				ModulesTabbedPage.FieldTab.Locations : ModulesTabbedPage.FieldTab.Modules;

			var page = new ModulesTabbedPage(initialPage, project, CurrentAppLink);

			Action action = () => { MainPage = page; };
			if (runOnMainThread)
				Device.BeginInvokeOnMainThread(action);
			else
				action();

			// The link is cleared after being handed to the new page, so the page alone is left to
			// act on it.
			AppLinkCleanUp();
		}

		#endregion

		#region AppLinkRequests

		protected override void OnAppLinkRequestReceived(Uri uri)
		{
			base.OnAppLinkRequestReceived(uri);
			s_logger.Debug("Received URI - {0}", uri.ToString());
			AppLink currentAppLink;
			// Only URIs that parse into an app link are handled; others are just logged.
			if (Models.AppLink.TryCreateFromURL(uri.ToString(), out currentAppLink)) AppLinkHandler(currentAppLink);
		}

		private void PushNotifications_NotificationReceived(Dictionary<string, string> notificationData)
		{
			var appLink = Models.AppLink.CreateFromNotificationData(notificationData);
			if (appLink == null) return;
			s_logger.Debug("Migration ongoing - {0}", IsMigrationPageCurrentlyShown);
			AppLinkHandler(appLink);
		}

		private bool IsMigrationPageCurrentlyShown =>
			MainPage is ExtendedNavigationPage navigationPage &&
			navigationPage.RootPage is MigrationPage;

		private void PushNotifications_SilentNotificationReceived(Dictionary<string, string> data)
		{
			var notification = FieldPushNotifications.FieldSilentNotification.From(data);
			if (notification == null)
				return;

			// When caching the notification returns true, nothing further happens here; a missing
			// ProjectCache instance also means nothing to refresh.
			if (FieldPushNotifications.FieldSilentNotificationCache.CacheSilentNotification(notification))
				return;

			if (ProjectCache.Instance == null)
				return;

			// Each matching cache type forces a remote refresh that ignores the cooldown; the
			// checklist type refreshes both configuration and folder.
			if (notification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskConfigurationCache))
				ProjectCache.Instance.TaskConfiguration.Update(loadFromCache: false, remote: true, overrideCooldown: true);

			if (notification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ChecklistConfigurationCache))
			{
				ProjectCache.Instance.ChecklistConfiguration.Update(loadFromCache: false, remote: true, overrideCooldown: true);
				ProjectCache.Instance.ChecklistFolder.Update(loadFromCache: false, remote: true, overrideCooldown: true);
			}

			if (notification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ControlPlanConfigurationCache))
				ProjectCache.Instance.ControlPlanConfiguration.Update(loadFromCache: false, remote: true, overrideCooldown: true);
		}

		public void AppLinkHandler(AppLink currentAppLink)
		{
			if (currentAppLink == null) return;
			// The link is stored before the migration check, so it stays pending and
			// InitializeMainPage picks it up after migration.
			CurrentAppLink = currentAppLink;
			if (IsMigrationPageCurrentlyShown) return;
			// An open modules page for a fitting project takes the link directly; a logged-in user
			// in another project gets the page rebuilt; otherwise the login alert is shown.
			if (MainPage is ModulesTabbedPage modulesTabbedPage && UserData.IsLoggedIn && CanOpenCurrentProjectForAppLink(CurrentAppLink))
			{
				modulesTabbedPage.HandleApplinkDelayed(CurrentAppLink);
				AppLinkCleanUp();
				return;
			}
			else if (UserData.IsLoggedIn)
			{
				OpenAppLinkInAssociatedProject();
				return;
			}
			ShowAppLinkLoginAlert();
		}

		/// <summary>
		/// File links always fit. Otherwise the project must match and, only when the link has a
		/// positive sold unit ID, so must the sold unit. Example: link project 10 unit null, user
		/// in 10 unit 3 is true; link unit 4 is false.
		/// </summary>
		public static bool CanOpenCurrentProjectForAppLink(AppLink appLink) =>
			appLink.Type == AppLinkTypeEnum.OpenFile ||
			(UserData.ProjectID == appLink.ProjectID &&
			(!(appLink.SoldUnitID > 0) || UserData.SoldUnitID == appLink.SoldUnitID.Value));

		public void OpenAppLinkInAssociatedProject(AppLink appLink = null)
		{
			if (appLink != null) CurrentAppLink = appLink;
			(MainPage as Views.ModulesTabbedPage)?.Dispose();
			TryShowModulesTabbedPage();
		}

		private void AppLinkCleanUp()
			=> CurrentAppLink = null;

		private async void ShowFreeBIMDiscontinuationAlert()
		{
			// Nothing happens without an update timestamp or within 24 hours of it. Example:
			// updated 10 hours ago returns at once.
			if (!(VersionMigration.AppUpdatedDateTime is DateTime appUpdatedDateTime) ||
				(DateTime.Now - appUpdatedDateTime).TotalHours < 24 ||
				IsShowingFreeBIMDiscontinuationAlert)
			{
				return;
			}

			var applink = $"calbedex:";
			// Without a usable project the link opens the Calbedex app without a target item.
			if (UserData.ProjectID > 0 && UserData.ProjectID != 2887)
			{
				applink += string.Format("openproductitem/{0}", UserData.ProjectID);
			}
			// Whether the link can be opened decides both the button text and, after the alert is
			// dismissed, which target is launched.
			bool isCalbedexAppInstalled = await Launcher.CanOpenAsync(applink);

			var title = L.T("This app is discontinued");
			var message = L.T("You can access your projects in the Calbedex app.");
			var accept = isCalbedexAppInstalled ? L.T("Open the Calbedex app") : L.T("Get the Calbedex app");
			await Task.Delay(1000);
			IsShowingFreeBIMDiscontinuationAlert = true;
			await CalbedexUtil.GetCurrentPage().DisplayAlert(title, message, accept);
			IsShowingFreeBIMDiscontinuationAlert = false;

			// If the Calbedex app cannot be opened, the store page is launched instead.
			if (!isCalbedexAppInstalled)
			{
				applink = UrlUtilities.GetCalbedexFieldAppStoreURL();
			}

			await Launcher.OpenAsync(applink);
		}

		private void ShowAppLinkLoginAlert()
		{
			string message = L.T("You must log in before you can continue.");
			// Drawing, outbox and a null link keep the generic message.
			switch (CurrentAppLink?.Type)
			{
				case AppLinkTypeEnum.OpenDrawing:
					break;
				case AppLinkTypeEnum.OpenFile:
					message = L.T("You must log in before the file can be uploaded.");
					break;
				case AppLinkTypeEnum.OpenTask:
					message = L.T("You must log in before the task can be opened.");
					break;
				case AppLinkTypeEnum.OpenPreferences:
					message = L.T("You must log in before you can change your preferences.");
					break;
				case AppLinkTypeEnum.OpenOutbox:
					break;
				case AppLinkTypeEnum.OpenAnnouncement:
					message = L.T("You must log in before you can see the announcement details.");
					break;
				case AppLinkTypeEnum.OpenAsset:
				case AppLinkTypeEnum.OpenAsset2:
					message = L.T("You must log in before the file can be opened.");
					break;
			}
			// The alert waits 1000 ms on Android and 250 ms elsewhere. ContinueWith runs off the
			// main thread, so the alert is posted back to it.
			Task.Delay(Device.RuntimePlatform == Device.Android ? 1000 : 250)
				.ContinueWith((t) =>
					Device.BeginInvokeOnMainThread(() =>
						MainPage?.DisplayAlert(
							L.T("Log in"),
							message,
							L.T("OK")
						)
					)
				);
		}

		private void ResolvePendingAppLink()
		{
			// A cached notification takes priority; PendingFileURL is only tried when there is
			// none. A notification that yields no link leaves nothing pending.
			if (PushNotifications.TryConsumeCachedNotification(out var data))
			{
				CurrentAppLink = Models.AppLink.CreateFromNotificationData(data);
				return;
			}

			if (Models.AppLink.TryCreateFromURL(PendingFileURL, out var fileAppLink))
			{
				CurrentAppLink = fileAppLink;
			}
		}

		#endregion

		private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			// Only regaining the internet acts here. Outboxes are re-fired with their errors and
			// locks kept, offline files are sent, and version checks restart.
			if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				RegistrationUtilities.FireAllOutboxes(clearErrorsAndLocks: false);
				FileOfflineManager.Instance.Fire();
				VersionCheck.Instance.Start();
			}
		}

		#region LifeCycle

		protected override void OnStart()
		{
			Analytics.TrackEvent("App", "OnStart");

			VersionCheck.Instance.Start();

			// Assigned rather than added, so these replace any earlier handlers; Dispose sets them
			// back to null.
			PushNotifications.NotificationReceived = PushNotifications_NotificationReceived;
			PushNotifications.SilentNotificationReceived = PushNotifications_SilentNotificationReceived;

			FieldPushNotifications.ClearScheduledOrDeliveredOutboxNotification();
			FieldPushNotifications.ClearScheduledSiteWalkNotification();

			if (ProductSettings.Product == Models.Product.FreeBim)
				ShowFreeBIMDiscontinuationAlert();

			base.OnStart();
		}

		protected override void OnSleep()
		{
			// Autolock handling is switched back before the app goes to the background, and queued
			// analytics are dispatched.
			AppUtils.DisableDeviceAutolock(false);
			Analytics.TrackEvent("App", "OnSleep");
			VersionCheck.Instance.Stop();

			// Scheduled while asleep and cleared again by OnStart and OnResume.
			FieldPushNotifications.SetOutboxNotificationIfNeeded();

			Analytics.Dispatch();
			base.OnSleep();
		}

		protected override void OnResume()
		{
			Analytics.TrackEvent("App", "OnResume");
			VersionCheck.Instance.Start();
			FieldAnalytics.SetTrackUser(false);
			if (CalbedexUtil.GetCurrentPage() is MorePage morePage)
				morePage.UpdateAnnouncementBadgeNumber();
			RegistrationUtilities.FireAllOutboxes(clearErrorsAndLocks: false);
			if (UserData.IsLoggedIn)
			{
				// Only for a logged-in user is the BIM cache refreshed from remote.
				ProjectCache.Instance?.Bim?.Update(loadFromCache: false, remote: true);
				CalbedexUtil.AppRater.AppLaunched();
			}

			FieldPushNotifications.ClearScheduledOrDeliveredOutboxNotification();
			FieldPushNotifications.ClearScheduledSiteWalkNotification();

			if (ProductSettings.Product == Models.Product.FreeBim)
				ShowFreeBIMDiscontinuationAlert();

			ConnectivityUtilities.ForceCheckConnectivity();
			base.OnResume();
		}

		/// <summary>
		/// Reverses the wiring made in the constructor and OnStart.
		/// </summary>
		public void Dispose()
		{
			ConnectivityUtilities.ConnectivityChanged -= Current_ConnectivityChanged;
			PushNotifications.NotificationReceived = null;
			PushNotifications.SilentNotificationReceived = null;
			OutboxListener.Detach();
			if (VersionCheck.Instance?.LogOut != null)
				VersionCheck.Instance.LogOut = null;
		}

		#endregion
	}

}
