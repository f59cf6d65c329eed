using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Models;
using Field.Caching;
using Field.Tests.Server;
using Field.Views;
using Xunit;

namespace Field.Tests.Qr
{
	public class AppLinkStartTests
	{
		/// <summary>
		/// A notification pressed while the app was not running is kept by the platform until the app starts; the app
		/// then opens the notification's project (School Extension, opened before) instead of the last one (Harbour
		/// Offices).
		/// </summary>
		[Fact]
		public async Task NotificationPressedBeforeTheStartOpensItsProject()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(1002);
			app.OnMain(() => ModulesTabbedPage.ShowProjectListPage(tabs));
			app.TapProject(await LocalServerApp.ProjectList(), "Harbour Offices");
			await LocalServerApp.Until(() => ProjectCache.Instance?.ProjectID == 1001 && UserData.ProjectID == 1001, "Harbour Offices: " + UserData.ProjectID);
			app.OnMain(() =>
			{
				PushNotifications.NotificationReceived = null;
				PushNotifications.NotificationPressed(new Dictionary<string, string> { ["action"] = "open_outbox", ["project_id"] = "1002" });
			});

			app.Restart();

			await LocalServerApp.Until(() => LocalServerApp.MainPage is ModulesTabbedPage && ProjectCache.Instance?.ProjectID == 1002, "School Extension's modules page");
			Assert.Equal(1002, UserData.ProjectID);
		}
	}
}
