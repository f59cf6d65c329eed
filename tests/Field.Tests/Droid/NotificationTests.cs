using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Droid.DependencyServices;
using Common.Models;
using Field.Caching.Synchronization;
using Field.Tests.Server;
using Field.Utilities;
using Field.Views;
using Firebase.Messaging;
using Xunit;

namespace Field.Tests.Droid
{
	public class NotificationTests
	{
		const int Project = 1002;

		static NotificationManager Notifications => (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

		/// <summary>
		/// The user turns push notifications on from the dashboard's card; the app registers the
		/// device's push token with the hub under the user's, project's and endpoint's tags, and no error is reported.
		/// A visible push reaches the app's messaging service, which shows it under the app's package (from its
		/// manifest); the tap hands its data to the running launcher activity as a new intent, which opens the outbox
		/// of the project it names.
		/// </summary>
		[Fact]
		public async Task APushIsShownAndItsTapOpensTheOutbox()
		{
			// The hub's stand-in writes out each registration it takes.
			var console = Console.Out;
			var written = new System.IO.StringWriter();
			Console.SetOut(System.IO.TextWriter.Synchronized(written));
			try
			{
				var started = DateTimeOffset.Now;
				using var app = new LocalServerApp();
				await app.OpenProject(Project, demo: true);
				app.PressTab("Home");
				await LocalServerApp.Until(() => LocalServerApp.Top is DashboardPage, "the dashboard");
				app.Tap("Turn on");
				string[] Registrations() => written.ToString().Split('\n').Where(l => l.StartsWith("Notification hub ")).Select(l => l.Trim()).ToArray();
				await LocalServerApp.Until(() => Registrations().Any(), "the registration with the hub");

				var tags = $"\"userid_{UserData.Email}\", \"userid_{UserData.Email}_{UserData.Guid}\", \"projectid_{Project}\", \"endpoint_{UserData.EndPoint}\"";
				Assert.Matches("^Notification hub CalbedexFieldApp: registered [^ ]+ with tags " + System.Text.RegularExpressions.Regex.Escape(tags) + "$", Assert.Single(Registrations()));
				Assert.Empty(Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.Where(e => e.AppErrorTime >= started));
				var page = (ModulesTabbedPage)LocalServerApp.MainPage;

				new FCMService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string>
				{
					["title"] = "Outbox", ["body"] = "Registrations are waiting", ["action"] = "open_outbox", ["project_id"] = Project.ToString(),
					// The activity takes a tapped notification's data only with this marker, which the app's notifications carry.
					["DLXNOTIFICATION"] = "DLXNOTIFICATION",
				}));

				var shown = Assert.Single(Notifications.GetActiveNotifications());
				Assert.Equal(("air.dk.calbedex.daluxqa", "Outbox", "Registrations are waiting"), (shown.PackageName, shown.Notification.Title, shown.Notification.Text));
				Assert.True(Notifications.Tap(shown.Id));
				await LocalServerApp.Until(() => page.Navigation.ModalStack.LastOrDefault() is ExtendedNavigationPage { CurrentPage: OutboxPage }, "the outbox");
				Assert.Empty(Notifications.GetActiveNotifications());
			}
			finally
			{
				Console.SetOut(console);
			}
		}

		/// <summary>
		/// Left with an unsent registration, the app on going to sleep sets the outbox reminder; when it is due it
		/// is shown under the app's package.
		/// </summary>
		[Fact]
		public async Task SleepingWithAnUnsentRegistrationShowsTheOutboxReminder()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project, demo: true);
			FieldPushNotifications.NotificationsEnabled = true;
			Outbox<TaskAction>.Instance.AddAction(new TaskAction { ProjectID = Project, Title = "Cable tray loose", TypeID = 1 });

			app.OnMain(() => app.Instrumentation.CallActivityOnPause(app.Activity));
			var alarms = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
			Assert.Empty(Notifications.GetActiveNotifications());
			alarms.Elapse(TimeSpan.FromMinutes(15));
			await LocalServerApp.Until(() => Notifications.GetActiveNotifications().Any(), "the outbox reminder");

			var shown = Assert.Single(Notifications.GetActiveNotifications());
			Assert.Equal(FieldPushNotifications.OutboxNotificationID, shown.Id);
			Assert.Equal(("air.dk.calbedex.daluxqa", "Outbox", "You have 1 unsent registration in your outbox."), (shown.PackageName, shown.Notification.Title, shown.Notification.Text));
		}
	}
}
