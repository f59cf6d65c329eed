using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Tests.CommonLibrary;
using Field.Utilities;
using Xunit;

namespace Field.Tests.Files
{
	public class VersionMigrationTests : IDisposable
	{
		readonly string folder = Directory.CreateTempSubdirectory("field-migration").FullName;
		readonly string languageFolder = Language.LanguageFolder;
		readonly List<Action> restore = new List<Action>();
		static readonly string[] s_files = { "site_42_Project.db3", "site_User.db3", "site_42_7_Apartment.db3", "outbox.db3" };

		class Folders : IFileSystem
		{
			readonly string root;
			public Folders(string root) { this.root = root; }
			public override string RootFolderPath => root;
			public override string CacheFolderPath => Path.Combine(root, "cache");
			public override string PersistentCacheFolderPath => Path.Combine(root, "persistent");
		}

		public void Dispose()
		{
			Language.LanguageFolder = languageFolder;
			restore.ForEach(r => r());
			UserData.Auth = null;
			// With no other file system to put back the folder stays the device's, so only what
			// the test made goes.
			foreach (var file in Directory.GetFiles(folder))
				File.Delete(file);
		}

		[Theory]
		[InlineData("3.4.2", "field-3.5.0", false, true, "3.4.2")]
		[InlineData("3.9.1", "field-4.0.0", false, true, "3.9.1")]
		[InlineData("", "field-3.5.0", false, true, "")]
		[InlineData("3.4.1", "field-3.4.2", false, false, "3.4.1")]
		[InlineData("3.5.0", "field-3.5.0", false, false, "")]
		[InlineData("3.5.0", "field-3.5.0", true, true, "")]
		public void AReleaseUpdateOrAForcedRunClearsTheCachesAndTheUser(string saved, string installed, bool force, bool clears, string previous)
		{
			var settings = TestAppSettings.Install();
			foreach (var key in settings.Values.Keys.Where(k => k.Contains("PreviousVersion") || k.Contains("AppUpdatedDateTime")).ToList())
				settings.Values.Remove(key);
			var appUtils = TestDevice.Register<IAppUtils>(restore);
			appUtils.Answers["GetAppVersion"] = a => installed;
			appUtils.Answers["GetAppVersionCode"] = a => "77";
			TestDevice.Use<IFileSystem>(new Folders(folder), restore);
			foreach (var file in s_files)
				File.WriteAllText(Path.Combine(folder, file), "");
			Language.LanguageFolder = Path.Combine(folder, "LanguageFiles");
			Directory.CreateDirectory(Language.LanguageFolder);
			AppData.VersionNumber = saved;
			AppData.SaveSettings();
			UserData.Auth = "auth-1";
			UserData.SetProject(42, 7);

			var (deleted, migration) = VersionMigration.Run(force);

			Assert.Equal(clears, deleted);
			Assert.Equal(clears ? new[] { "outbox.db3" } : s_files.OrderBy(f => f), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Equal(!clears, Directory.Exists(Language.LanguageFolder));
			Assert.Equal(!clears, UserData.IsLoggedIn);
			Assert.Equal(previous, VersionMigration.PreviousVersionNumber);
			Assert.True(migration.CanMigrate);
			Assert.Equal((42, 7), (migration.ProjectID, migration.SoldUnitID));
			AppData.LoadSettings();
			Assert.Equal(installed.Substring("field-".Length), AppData.VersionNumber);
			Assert.Equal("77", AppData.VersionCode);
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
