using System;
using System.Collections.Generic;
using System.IO;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Field.Caching;
using Field.Service;
using Field.Tests.CommonLibrary;
using Field.Tests.RPC;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Field.Tests.Files
{
	/// <summary>
	/// The databases of a test: one folder of its own, as the phone keeps them in its documents
	/// folder.
	/// </summary>
	public class TestSQLite : ISQLite
	{
		public static string Folder;

		public ExtendedSQLiteConnection GetConnection(string file) => new ExtendedSQLiteConnection(Path.Combine(GetDatabaseFolderPath(), file + ".db3"), true);

		public string GetDatabaseFolderPath() => Folder;
	}

	public class TestSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>
	/// Runs posted work on the thread pool, as no context would, but an exception thrown there
	/// (the end of an async void method) is kept instead of ending the process.
	/// </summary>
	sealed class BackgroundContext : System.Threading.SynchronizationContext
	{
		readonly System.Collections.Concurrent.ConcurrentQueue<Exception> errors;

		public BackgroundContext(System.Collections.Concurrent.ConcurrentQueue<Exception> errors) { this.errors = errors; }

		public override void Post(System.Threading.SendOrPostCallback d, object state) =>
			System.Threading.ThreadPool.UnsafeQueueUserWorkItem(_ => Run(d, state), null);

		public override void Send(System.Threading.SendOrPostCallback d, object state) => Run(d, state);

		public override System.Threading.SynchronizationContext CreateCopy() => this;

		void Run(System.Threading.SendOrPostCallback d, object state)
		{
			var previous = Current;
			SetSynchronizationContext(this);
			try
			{
				d(state);
			}
			catch (Exception e)
			{
				errors.Enqueue(e);
				Console.Error.WriteLine("Background work failed: " + e);
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
		}
	}

	/// <summary>
	/// A logged-in user with one cached project, set up as the app does after login
	/// (UserCache.SetUser, the project item saved, ProjectCache.SetProject), its service pointed
	/// at a loopback server.
	/// </summary>
	sealed class TestProject : IDisposable
	{
		public readonly LoopbackServer Server;
		public readonly ProjectItem Project;
		readonly List<Action> restore = new List<Action>();
		public readonly TestDevice AppUtils;
		public bool Online = true;
		public readonly System.Collections.Concurrent.ConcurrentQueue<Exception> Errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
		readonly string folder = Directory.CreateTempSubdirectory("field-files").FullName;

		public TestProject(Func<System.Xml.Linq.XElement, string> reply, Action<ProjectItem> configure = null)
		{
			// Pages start async void work (loads, alerts) the app never waits for; xunit's context
			// would wait for all of it at the end of the test. Without any context a throw in such
			// work after the test ended (its app state restored) would end the whole test run, so
			// it goes to the thread pool through a context that keeps such errors with the others.
			System.Threading.SynchronizationContext.SetSynchronizationContext(new BackgroundContext(Errors));
			TestAppSettings.Install();
			TestDevice.Use<ISystemResourcesProvider>(new TestSystemResources(), restore);
			var application = Application.Current;
			restore.Add(() => Application.Current = application);
			Application.Current = new Common.ExtendedApplication();
			TestSQLite.Folder = folder;
			TestDevice.Use<ISQLite>(new TestSQLite(), restore);
			Server = new LoopbackServer(reply);
			AppUtils = TestDevice.Register<IAppUtils>(restore);
			AppUtils.Answers["IsInternetAvailable"] = a => Online;
			AppUtils.Answers["GetConnection"] = a => Online ? ConnectionType.WiFi : ConnectionType.None;
			var report = Common.Utilities.CrashReporting.ReportExceptionFunction;
			restore.Add(() => Common.Utilities.CrashReporting.ReportExceptionFunction = report);
			Common.Utilities.CrashReporting.ReportExceptionFunction = (e, info) => Errors.Enqueue(e);

			Project = new ProjectItem
			{
				ID = 42,
				Name = "Harbour",
				LanguageID = "en",
				Modules = new List<CalbedexFieldModuleEnum> { CalbedexFieldModuleEnum.Field },
				ServiceBaseUrl = Server.Url,
			};
			configure?.Invoke(Project);

			UserData.Auth = "auth-1";
			UserData.Email = "worker@example.test";
			UserData.EndPoint = "";
			UserData.SetProject(Project.ID, Project.SoldUnitID);
			UserCache.SetUser(UserData.Email, UserData.EndPoint);
			UserCache.Instance.ProjectItemCache.SaveAsync(Project).Wait();
			ProjectCache.SetProject(UserData.Email, Project.ID, Project.SoldUnitID, Project.SiteRightsID, UserData.EndPoint, Project.ServiceBaseUrl);
		}

		public void Dispose()
		{
			Server.Dispose();
			UserData.Auth = null;
			UserData.SetProject(0, 0);
			restore.ForEach(r => r());
		}
	}
}
