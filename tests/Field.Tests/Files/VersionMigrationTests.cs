using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Tests.CommonLibrary;
using Field.Utilities;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Files
{
	public class VersionMigrationTests : IDisposable
	{
		readonly string folder = Directory.CreateTempSubdirectory("field-migration").FullName;
		readonly string languageFolder = Language.LanguageFolder;

		public void Dispose()
		{
			Language.LanguageFolder = languageFolder;
			UserData.Auth = null;
			foreach (var file in Directory.GetFiles(folder))
				File.Delete(file);
		}

		/// <summary>
		/// The app started after an update from an older release (its record of its version as the older install left it):
		/// the start clears the user's and projects' caches and the login, keeping the version it updated from, and shows
		/// the migration page.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task AfterAReleaseUpdateTheStartClearsTheCachesAndShowsTheMigrationPage()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);
			var otherProject = Path.Combine(DependencyService.Get<IFileSystem>().RootFolderPath, "site_42_Project.db3");
			File.WriteAllText(otherProject, "");
			AppData.VersionNumber = "0.9.0";
			AppData.SaveSettings();

			app.Restart();

			Assert.IsType<global::Field.Views.MigrationPage>(Server.LocalServerApp.Shown);
			Assert.False(File.Exists(otherProject));
			Assert.Equal("0.9.0", VersionMigration.PreviousVersionNumber);
		}
	
		/// <summary>
		/// Started after an update (the older install's version in the app's settings), the app clears the caches and
		/// the login, logs in again on its migration page and then shows the project that was open.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task AfterAnUpdateTheAppLogsInAgainAndShowsTheProject()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);
			Language.LanguageFolder = Path.Combine(folder, "LanguageFiles");
			AppData.VersionNumber = "0.9.0";
			AppData.SaveSettings();

			app.Restart();

			Assert.IsType<global::Field.Views.MigrationPage>(Server.LocalServerApp.Shown);
			await Server.LocalServerApp.Until(() => !(Server.LocalServerApp.Shown is global::Field.Views.MigrationPage), "the page after the migration");
			Assert.IsType<global::Field.Views.ModulesTabbedPage>(Server.LocalServerApp.MainPage);
			Assert.Equal((1002, "School Extension"), (UserData.ProjectID, global::Field.Caching.UserCache.Instance.ProjectItemCache.CurrentProject.Name));
		}
	}
}
