using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	public class AppLinkStartTests
	{
		/// <summary>
		/// A notification pressed while the app was not running is kept by the platform until the
		/// app starts; the app then opens the notification's project instead of the last one.
		/// </summary>
		[Fact]
		public async Task NotificationPressedBeforeTheStartOpensItsProject()
		{
			var modules = new List<CalbedexFieldModuleEnum> { CalbedexFieldModuleEnum.Field };
			using var test = new FieldTestApp(p => p.Modules = modules);
			await UserCache.Instance.ProjectItemCache.SaveAsync(new ProjectItem { ID = 43, Name = "Quay", Modules = modules });
			// This version of the app ran before, and the user logged in; the last project was 42.
			CrashReporting.Start("");
			AppData.VersionNumber = VersionCheckBase.VersionNumber;
			AppData.SaveSettings();
			UserData.SaveSettings();
			DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, Files.TestSystemResources>();
			PushNotifications.NotificationReceived = null;
			PushNotifications.NotificationPressed(new Dictionary<string, string> { ["action"] = "open_outbox", ["project_id"] = "43" });

			var app = new App(Product.Field);

			Assert.IsType<ModulesTabbedPage>(app.MainPage);
			Assert.Equal(43, UserData.ProjectID);
			Assert.Equal(43, ProjectCache.Instance.ProjectID);
		}
	}
}
