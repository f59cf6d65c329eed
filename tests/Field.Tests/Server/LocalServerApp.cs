using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Services;
using Field.Tests.CommonLibrary;
using Field.Tests.Views;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using FieldServer;
using RalsaRo.RPC;
using TileEngine.TileProvider;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Field.Tests.Server
{
	/// <summary>
	/// The app on this machine against the server replacement (stubs/FieldServer) started in-process. The app's
	/// endpoint "local" is http://localhost:54799/, so the server takes that port (waiting while another test run
	/// holds it); the user service and the binary store are reached through BaseClient.AddressSettings. Databases and files go
	/// to a fresh folder; the device is online; the browser of the login is a stand-in that fills in the login page.
	/// </summary>
	sealed class LocalServerApp : IDisposable
	{
		public readonly ServerHost Server;
		public readonly Browser LoginBrowser = new Browser();
		readonly string folder = Directory.CreateTempSubdirectory("field-server").FullName;
		readonly (string, string)[] settings;
		readonly string endPoint = WS.EndPoint;
		ModulesTabbedPage modulesPage;

		public LocalServerApp()
		{
			FormsTestPlatform.Init();
			TestAppSettings.Install();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			Application.Current = new ExtendedApplication();
			DependencyService.RegisterSingleton<ISQLite>(new Databases(folder));
			DependencyService.RegisterSingleton<IFileSystem>(new Files(folder));
			DependencyService.RegisterSingleton<IAppUtils>(DispatchProxy.Create<IAppUtils, OnlineDevice>());
			DependencyService.RegisterSingleton<ILoginAuthenticator>(LoginBrowser);
			ResetOutboxes();
			UserData.Auth = null;
			UserData.Email = null;
			UserData.SetProject(0, 0);

			var deadline = DateTime.UtcNow.AddMinutes(2);
			while (true)
			{
				try
				{
					Server = ServerHost.Start(ServerHost.LocalPort);
					break;
				}
				catch (HttpListenerException) when (DateTime.UtcNow < deadline)
				{
					Thread.Sleep(500);
				}
			}
			// The user service and the binary store have fixed addresses in the app (WS); they are served here.
			WS.SetEndPoint("local");
			settings = new[] { (WS.IDEndpoint, Server.UserServiceUrl), (WS.BinaryStoreEndpoint, Server.BinaryUploadUrl) };
			foreach (var (address, setting) in settings)
				BaseClient.AddressSettings[address] = setting;
			// The app fetches the server's files (drawing tiles) over https (HTTPSify); they are served here over http.
			DataCache.AddressSettings[Server.BaseUrl.HTTPSify()] = Server.BaseUrl;
			DataCache.Instance = null;
			TileCache.Instance = null;
		}

		static void ResetOutboxes()
		{
			Outbox<TaskAction>.Instance = null;
			Outbox<ChecklistAction>.Instance = null;
			Outbox<ControlPlanRegistrationAction>.Instance = null;
			Outbox<QuickFieldAction>.Instance = null;
			Outbox<CaptureAction>.Instance = null;
			Outbox<CaptureSiteWalkAction>.Instance = null;
		}

		/// <summary>
		/// Logs in as the login page does it: the seed's user with their password, or the demo.
		/// </summary>
		public async Task LogIn(bool demo = false)
		{
			LoginBrowser.Password = ServerData.UserPassword;
			var viewModel = new LoginViewModel { Email = "local/" + (demo ? "visitor" : ServerData.UserEmail) };
			if (demo)
				viewModel.TryDemoCommand.Execute(null);
			else
				await viewModel.PerformLogin();
			if (UserData.Auth == null)
				throw new InvalidOperationException("not logged in: " + viewModel.ErrorMessage);
		}

		/// <summary>
		/// Logs in and opens the project as the app does once it is chosen in the list: the project fetched and
		/// cached, found in the cache and shown on the modules page, which points the project cache at it and
		/// updates its caches. Returns when the task configuration, the task folders and the site's BIM data are in.
		/// </summary>
		public async Task<ModulesTabbedPage> OpenProject(int projectID)
		{
			await LogIn();
			await UserCache.Instance.ProjectItemCache.LoadProjectItemAsync(projectID, 0);
			UserData.SetProject(projectID, 0);
			if (!ModulesTabbedPage.TryGetProjectFromCache(out var project, projectID, 0))
				throw new InvalidOperationException("project " + projectID + " is not cached");
			var page = modulesPage = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.Dashboard, project, null);
			await Until(() => ProjectCache.Instance.TaskConfiguration.DataLoaded && ProjectCache.Instance.TaskFolder.Folders != null
				&& ProjectCache.Instance.Bim.DataLoaded && !ProjectCache.Instance.Bim.Updating, "the project's caches");
			await Settle();
			return page;
		}

		/// <summary>
		/// Waits until the work the app runs in the background (cache updates, outbox sends) is done, so none of it
		/// reaches into the next test.
		/// </summary>
		static Task Settle()
		{
			bool Busy(ICache cache) => cache?.Updating == true;
			return Until(() =>
			{
				var project = ProjectCache.Instance;
				return !RegistrationUtilities.GetAllOutboxes().OfType<ICache>().Any(Busy)
					&& !Busy(UserCache.Instance?.ProjectItemCache)
					&& (project == null || !new ICache[] { project.ProjectConfiguration, project.TaskConfiguration, project.ChecklistConfiguration,
						project.ControlPlanConfiguration, project.TaskFolder, project.ChecklistFolder, project.Bim }.Any(Busy));
			}, "the app's background work");
		}

		/// <summary>
		/// Waits for a condition that the app reaches on its own threads.
		/// </summary>
		public static async Task Until(Func<bool> condition, string what)
		{
			var deadline = DateTime.UtcNow.AddSeconds(20);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					throw new TimeoutException(what);
				await Task.Delay(50);
			}
		}

		public void Dispose()
		{
			// As the app does on logging out: the modules page lets go of the caches' events.
			modulesPage?.Dispose();
			Settle().Wait();
			Server.Dispose();
			foreach (var (address, _) in settings)
				BaseClient.AddressSettings.TryRemove(address, out _);
			DataCache.AddressSettings.TryRemove(Server.BaseUrl.HTTPSify(), out _);
			DataCache.Instance = null;
			TileCache.Instance = null;
			WS.SetEndPoint(endPoint);
			UserData.EndPoint = "";
			ResetOutboxes();
			UserData.Auth = null;
			UserData.SetProject(0, 0);
			try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		/// <summary>
		/// The browser the login opens: it shows the login page and, with a password, posts it as the user would.
		/// The user comes back to the app by the address the page sends them to; when the page sends them nowhere
		/// they come back without it (the login is cancelled, as Android reports it). Forge comes back on the
		/// callback address without logging in.
		/// </summary>
		public sealed class Browser : ILoginAuthenticator
		{
			public string Password;
			public bool Forge;
			public HttpStatusCode? LastStatus;

			public async Task<LoginAuthenticatorResult> AuthenticateAsync(string url)
			{
				using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
				var page = await client.GetAsync(url);
				LastStatus = page.StatusCode;
				var token = new Uri(url).Query.Split("token=")[1];
				if (Forge)
					return new LoginAuthenticatorResult(new Uri("calbedex://login?token=" + token));
				if (Password == null || page.StatusCode != HttpStatusCode.OK)
					throw new TaskCanceledException();
				var answer = await client.PostAsync(url.Split('?')[0], new FormUrlEncodedContent(new[]
				{
					new System.Collections.Generic.KeyValuePair<string, string>("token", token),
					new System.Collections.Generic.KeyValuePair<string, string>("password", Password),
				}));
				LastStatus = answer.StatusCode;
				if (answer.Headers.Location == null)
					throw new TaskCanceledException();
				return new LoginAuthenticatorResult(answer.Headers.Location);
			}
		}

		sealed class Databases : ISQLite
		{
			readonly string folder;
			public Databases(string folder) { this.folder = folder; }
			public ExtendedSQLiteConnection GetConnection(string file) => new ExtendedSQLiteConnection(Path.Combine(folder, file + ".db3"), true);
			public string GetDatabaseFolderPath() => folder;
		}

		sealed class Files : IFileSystem
		{
			readonly string root;
			public Files(string root) { this.root = root; }
			public override string RootFolderPath => root;
			public override string CacheFolderPath => root;
			public override string PersistentCacheFolderPath => root;
		}

		sealed class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		/// <summary>
		/// The device's utilities: online; hashes as the Android device does (MD5, base 64: drawings' tile folders);
		/// every other member answers its type's default.
		/// </summary>
		public class OnlineDevice : DispatchProxy
		{
			protected override object Invoke(MethodInfo targetMethod, object[] args)
			{
				if (targetMethod.Name == nameof(IAppUtils.IsInternetAvailable))
					return true;
				if (targetMethod.Name == nameof(IAppUtils.HashMD5))
					return Convert.ToBase64String(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes((string)args[0])));
				var type = targetMethod.ReturnType;
				return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
			}
		}
	}
}
