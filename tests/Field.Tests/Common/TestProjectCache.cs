using System;
using System.IO;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Field.Caching;
using Xamarin.Forms;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// A project open in the caches without the app (its data not loaded), for a test of what reads the open project; its
	/// databases in a folder of the test's own. Dispose gives back the user and databases there were.
	/// </summary>
	public sealed class TestProjectCache : IDisposable
	{
		readonly ISQLite databases;
		readonly string email = UserData.Email;

		public TestProjectCache(string userEmail)
		{
			TestAppSettings.Install();
			databases = DependencyService.Get<ISQLite>();
			DependencyService.RegisterSingleton<ISQLite>(new TestSQLite());
			UserData.Email = userEmail;
			ProjectCache.SetProject(UserData.Email, 1, 0, 0, "", "http://127.0.0.1:1/");
		}

		public void Dispose()
		{
			UserData.Email = email;
			if (databases != null)
				DependencyService.RegisterSingleton(databases);
		}

		class TestSQLite : ISQLite
		{
			static readonly string s_root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "field-tests-" + Guid.NewGuid())).FullName;

			public ExtendedSQLiteConnection GetConnection(string file) => new ExtendedSQLiteConnection(Path.Combine(GetDatabaseFolderPath(), file + ".db3"), true);

			public string GetDatabaseFolderPath() => s_root;
		}
	}
}
