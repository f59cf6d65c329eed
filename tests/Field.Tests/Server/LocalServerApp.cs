using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Tests.Views;
using Field.Services;
using Field.Utilities;
using Field.Views;
using Field.Views.Popups;
using FieldServer;
using RalsaRo.RPC;
using TileEngine.TileProvider;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using AlertDialog = Android.App.AlertDialog;
using LoginPage = Common.Views.LoginPage;

namespace Field.Tests.Server
{
	/// <summary>
	/// The app started as Android starts it (stubs/AndroidHost's path: the launcher activity through the Android
	/// stand-in, OnCreate(new Android.OS.Bundle()), OnResume(), in this process) with the program's own dependency services and
	/// renderers, against the server replacement (stubs/FieldServer) started in-process. The app's endpoint "local" is
	/// http://localhost:54799/, so the server takes that port (waiting while another test run holds it); the user service
	/// and the binary store are reached through BaseClient.AddressSettings. The app's data (home, files, preferences,
	/// databases) is in a fresh folder. There is no browser here: the login's browser step is LoginBrowser, which fills in
	/// the server's login page as the user would.
	/// </summary>
	sealed class LocalServerApp : IDisposable
	{
		public readonly ServerHost Server;
		public readonly Browser LoginBrowser = new Browser();
		readonly string folder = Directory.CreateTempSubdirectory("field-server").FullName;
		(string, string)[] settings = Array.Empty<(string, string)>();
		readonly Dictionary<string, string> environment = new[] { "HOME", "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_DOCUMENTS_DIR" }
			.ToDictionary(v => v, Environment.GetEnvironmentVariable);
		public readonly Instrumentation Instrumentation = new Instrumentation();
		readonly Xamarin.Forms.Internals.IPlatformServices testPlatform;
		readonly Xamarin.Forms.Internals.DeviceInfo testDevice;
		public Activity Activity { get; private set; }
		readonly string endPoint = WS.EndPoint;

		readonly Android.Content.Intent launch;

		/// <summary>
		/// The app started as the launcher does, or (launch) by another app's intent: a cold start.
		/// </summary>
		public LocalServerApp(Android.Content.Intent launch = null)
		{
			this.launch = launch;
			FormsTestPlatform.Init();
			testPlatform = Device.PlatformServices;
			testDevice = Device.Info;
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
			try
			{
				Start();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		void Start()
		{
			// The user service and the binary store have fixed addresses in the app (WS); they are served here.
			WS.SetEndPoint("local");
			settings = new[] { (WS.IDEndpoint, Server.UserServiceUrl), (WS.BinaryStoreEndpoint, Server.BinaryUploadUrl) };
			foreach (var (address, setting) in settings)
				BaseClient.AddressSettings[address] = setting;
			// The app fetches the server's files (drawing tiles) over https (HTTPSify); they are served here over http.
			DataCache.AddressSettings[Server.BaseUrl.HTTPSify()] = Server.BaseUrl;
			DataCache.Instance = null;
			TileCache.Instance = null;

			// A fresh install: the app's home and data folders are the test's own.
			Environment.SetEnvironmentVariable("HOME", folder);
			Directory.CreateDirectory(Path.Combine(folder, ".local", "share"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			var launcher = Assembly.Load("FieldApp.Droid").GetTypes()
				.Single(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			// As Android does, the app's Personal folder is its files folder (stubs/AndroidHost does the same).
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Android.App.Application.Context.FilesDir.AbsolutePath);
			RegisterDependencies(launcher.Assembly);
			DependencyService.RegisterSingleton<ILoginAuthenticator>(LoginBrowser);
			ClosePopups();
			foreach (var dialog in Dialog.Showing)
				dialog.Dismiss();
			ResetOutboxes();
			UserData.Auth = null;
			UserData.Email = null;
			UserData.ProjectID = UserData.SoldUnitID = 0;

			OnMain(() =>
			{
				// A new process: no application yet while the activity reads its intent.
				Xamarin.Forms.Application.Current = null;
				Activity = (Activity)Activator.CreateInstance(launcher);
				if (launch != null)
					Activity.Intent = launch;
				Instrumentation.CallActivityOnCreate(Activity, new Android.OS.Bundle());
				Instrumentation.CallActivityOnResume(Activity);
			});
			OnMain(() => { });
		}

		/// <summary>
		/// The app closed and started again from its launcher, as Android does when the user opens it anew (its data,
		/// preferences and the process's state are kept).
		/// </summary>
		public void Restart()
		{
			OnMain(() =>
			{
				Instrumentation.CallActivityOnPause(Activity);
				Instrumentation.CallActivityOnDestroy(Activity);
				Activity = (Activity)Activator.CreateInstance(Activity.GetType());
				Instrumentation.CallActivityOnCreate(Activity, new Android.OS.Bundle());
				Instrumentation.CallActivityOnResume(Activity);
			});
			OnMain(() => { });
		}

		/// <summary>
		/// The dependency services the program declares ([assembly: Dependency]), registered for the interfaces and
		/// base classes they implement as Xamarin.Forms finds them, over those earlier tests registered.
		/// </summary>
		static void RegisterDependencies(Assembly program)
		{
			var register = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 2);
			foreach (var implementor in program.CustomAttributes.Where(a => a.AttributeType == typeof(DependencyAttribute)).Select(a => (Type)a.ConstructorArguments[0].Value))
				for (var type = implementor; type != typeof(object) && type != typeof(Java.Lang.Object); type = type.BaseType)
					foreach (var service in type.GetInterfaces().Where(i => i.Assembly != typeof(Java.Lang.Object).Assembly).Append(type))
						register.MakeGenericMethod(service, implementor).Invoke(null, null);
		}

		static void ClosePopups()
		{
			if (PopupNavigation.Instance.PopupStack.Count > 0)
				PopupNavigation.Instance.PopAllAsync(false).Wait();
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
		/// Runs the action on the app's main thread and waits for it, as a user's touch runs there.
		/// </summary>
		public void OnMain(Action action) => Instrumentation.RunOnMainSync(action);

		public static Page MainPage => Xamarin.Forms.Application.Current?.MainPage;

		/// <summary>
		/// The page the app shows: the top of a navigation page, the current tab of a tabbed page.
		/// </summary>
		public static Page Shown
		{
			get
			{
				var page = MainPage;
				while (page is IPageContainer<Page> container && container.CurrentPage != null)
					page = container.CurrentPage;
				return page;
			}
		}

		/// <summary>
		/// Logs in on the login page the app shows, as the user does: the seed's user with their password (the browser
		/// step), or a name and Try demo.
		/// </summary>
		public async Task LogIn(bool demo = false)
		{
			LoginBrowser.Password = ServerData.UserPassword;
			await Until(() => Shown is LoginPage, "the login page");
			var page = (LoginPage)Shown;
			OnMain(() =>
			{
				page.ViewModel.Email = "local/" + (demo ? "visitor" : ServerData.UserEmail);
				Press(page, demo ? page.ViewModel.TryDemoCommand : page.ViewModel.LoginCommand);
			});
			await Until(() => UserData.Auth != null || page.ViewModel.ErrorMessage?.Length > 0 && !page.ViewModel.IsBusy, "the login");
			if (UserData.Auth == null)
				throw new InvalidOperationException("not logged in: " + page.ViewModel.ErrorMessage);
		}

		/// <summary>
		/// Presses the page's button bound to the command.
		/// </summary>
		static void Press(Element root, System.Windows.Input.ICommand command)
		{
			var button = ((IElementController)root).LogicalChildren.SelectMany(Descendants).OfType<Button>().First(b => b.Command == command);
			((IButtonController)button).SendClicked();
		}

		internal static IEnumerable<Element> Descendants(Element element) =>
			new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

		/// <summary>
		/// The page on the screen: the top popup, or the top modal page's shown page, or else the main page's.
		/// </summary>
		public static Page Top
		{
			get
			{
				var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
				if (popup != null)
					return popup;
				var modal = MainPage?.Navigation.ModalStack.LastOrDefault();
				var page = modal ?? MainPage;
				while (page is IPageContainer<Page> container && container.CurrentPage != null)
					page = container.CurrentPage;
				return page;
			}
		}

		/// <summary>
		/// Taps what shows the text on the page on the screen, as the user does: a form row, a button, a view with a tap
		/// gesture or a list's row (the first of them holding a label with the text).
		/// </summary>
		public void Tap(string text)
		{
			OnMain(() =>
			{
				var page = Top;
				var clicked = Descendants(page).OfType<Common.Controls.Form.FormView>().SelectMany(f => f.Items ?? new List<Common.Controls.Form.FormSection>())
					.SelectMany(s => s.Children).Where(e => e.Label == text).Select(e => e.GetType().GetProperty("Clicked")?.GetValue(e)).OfType<Action>().FirstOrDefault();
				if (clicked != null)
				{
					clicked();
					return;
				}
				for (Element x = Descendants(page).First(e => e is Label l && l.Text == text || e is Button b && b.Text == text); x != null; x = x.Parent)
				{
					switch (x)
					{
						case Button button:
							((IButtonController)button).SendClicked();
							return;
						case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
							view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
							return;
					}
				}
				throw new InvalidOperationException("nothing to tap shows " + text);
			});
		}

		/// <summary>
		/// The items of the rows the list of the page on the screen shows (of all its groups); none before it has any.
		/// </summary>
		public static List<object> Rows()
		{
			var list = Descendants(Top).OfType<ListView>().FirstOrDefault();
			var items = list?.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
			return (list?.IsGroupingEnabled == true ? items.SelectMany(g => ((System.Collections.IEnumerable)g).Cast<object>()) : items).ToList();
		}

		/// <summary>
		/// Taps the row that shows the item in the list of the page on the screen, as the user does.
		/// </summary>
		public void TapRow(Func<object, bool> item)
		{
			OnMain(() =>
			{
				var list = Descendants(Top).OfType<ListView>().First();
				var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<System.Collections.IEnumerable>().Select(g => g.Cast<object>().ToList()).ToList()
					: new List<List<object>> { list.ItemsSource.Cast<object>().ToList() };
				var group = groups.FindIndex(g => g.Any(item));
				if (list.IsGroupingEnabled)
					list.NotifyRowTapped(group, groups[group].FindIndex(i => item(i)), null);
				else
					list.NotifyRowTapped(groups[0].FindIndex(i => item(i)), null);
			});
		}

		/// <summary>
		/// Logs in and chooses the project in the project list the app shows after login; returns the modules page the
		/// app then shows, once the project's task configuration, task folders and BIM data are in.
		/// </summary>
		public async Task<ModulesTabbedPage> OpenProject(int projectID, bool demo = false)
		{
			await LogIn(demo);
			TapProject(await ProjectList(), Server.Data.FindProject(projectID).Name);
			await Until(() => MainPage is ModulesTabbedPage, "the modules page");
			await Until(() => ProjectCache.Instance.TaskConfiguration.DataLoaded && ProjectCache.Instance.TaskFolder.Folders != null
				&& ProjectCache.Instance.Bim.DataLoaded && !ProjectCache.Instance.Bim.Updating, "the project's caches");
			await Settle();
			return (ModulesTabbedPage)MainPage;
		}

		/// <summary>
		/// The project list the app shows after login, once it lists the user's projects.
		/// </summary>
		public static async Task<ProjectListPopupPage> ProjectList()
		{
			ProjectListPopupPage popup = null;
			await Until(() => (popup = PopupNavigation.Instance.PopupStack.OfType<ProjectListPopupPage>().LastOrDefault()) != null
				&& popup.ViewModel.SearchedItems?.Cast<ListItem>().Any() == true, "the project list");
			return popup;
		}

		/// <summary>
		/// Taps the project in the list, as the user does.
		/// </summary>
		public void TapProject(ProjectListPopupPage popup, string name)
		{
			var items = popup.ViewModel.SearchedItems.Cast<ListItem>().ToList();
			OnMain(() => FormsTestPlatform.Find<ListView>(popup).NotifyRowTapped(items.FindIndex(i => i.Name == name), null));
		}

		/// <summary>
		/// Presses the tab's item on the bottom bar that the tabbed page's renderer shows, as the user does.
		/// </summary>
		public void PressTab(string title) => OnMain(() =>
		{
			var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(MainPage).ViewGroup;
			var bar = Enumerable.Range(0, renderer.ChildCount).Select(renderer.GetChildAt).OfType<Google.Android.Material.Navigation.NavigationBarView>().Single();
			bar.SelectedItemId = Enumerable.Range(0, bar.Menu.Size()).Select(bar.Menu.GetItem).Single(i => i.TitleFormatted?.ToString() == title).ItemId;
		});

		/// <summary>
		/// Presses the toolbar item of the top page that has the text (or icon file), as the toolbar does.
		/// </summary>
		public void PressToolbar(string text)
		{
			var item = Top.ToolbarItems.First(t => t.Text == text || (t.IconImageSource as FileImageSource)?.File == text);
			OnMain(() => ((IMenuItemController)item).Activate());
		}

		/// <summary>
		/// Another app starts the implicit intent (a link): the Android stand-in hands it to the app's activity.
		/// </summary>
		public void StartIntent(Android.Content.Intent intent)
		{
			intent.AddFlags(Android.Content.ActivityFlags.NewTask);
			OnMain(() => Android.App.Application.Context.StartActivity(intent));
		}

		/// <summary>
		/// The dialogs the app shows now (alerts, action sheets, prompts).
		/// </summary>
		public static IEnumerable<AlertDialog> Dialogs => Dialog.Showing.OfType<AlertDialog>();

		/// <summary>
		/// Presses the button or list item of an open dialog that has the text, as the user does.
		/// </summary>
		public void PressDialog(string text)
		{
			var dialog = Dialogs.Last(d => d.ButtonTexts.Values.Contains(text) || d.Items?.Contains(text) == true);
			OnMain(() =>
			{
				if (dialog.Items?.Contains(text) == true)
					dialog.PerformItemClick(Array.IndexOf(dialog.Items, text));
				else
					dialog.PerformButtonClick(dialog.ButtonTexts.First(b => b.Value == text).Key);
			});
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
		/// Waits for a condition that the app reaches on its own threads. The condition is read on the main thread
		/// between two of its steps, as a user sees the app: a step that sets several values is seen done or not begun.
		/// </summary>
		public static async Task Until(Func<bool> condition, string what)
		{
			// Timed on the monotonic clock: a jump of the machine's wall clock doesn't end the wait.
			var waited = System.Diagnostics.Stopwatch.StartNew();
			var limit = TimeSpan.FromSeconds(20);
			while (!await ReadOnMain(condition, limit - waited.Elapsed))
			{
				if (waited.Elapsed > limit)
					throw new TimeoutException(what);
				await Task.Delay(50);
			}
		}

		/// <summary>
		/// The condition read on the main thread; false when the main thread is still busy at the deadline.
		/// </summary>
		static async Task<bool> ReadOnMain(Func<bool> condition, TimeSpan left)
		{
			var read = Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(condition);
			return await Task.WhenAny(read, Task.Delay(left > TimeSpan.Zero ? left : TimeSpan.Zero)) == read && await read;
		}

		/// <summary>
		/// The recovery copy once the saves begun in the background are written (reading it while one is written would
		/// find it broken, and a broken copy is thrown away).
		/// </summary>
		public static async Task<T> Recovered<T>(Func<bool> hasData, Func<T> get)
		{
			await Until(hasData, "the recovery copy");
			await Task.Delay(1000);
			return get();
		}

		public void Dispose()
		{
			if (Activity != null)
			{
				// As the app does on logging out: the modules page lets go of the caches' events.
				OnMain(() => (MainPage as ModulesTabbedPage)?.Dispose());
				Settle().Wait();
				OnMain(() =>
				{
					foreach (var dialog in Dialogs)
						dialog.Cancel();
					Instrumentation.CallActivityOnPause(Activity);
					Instrumentation.CallActivityOnDestroy(Activity);
				});
				// What the app posted to the device's notifications and alarms goes with it.
				var context = Android.App.Application.Context;
				((NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService)).CancelAll();
				var alarms = (AlarmManager)context.GetSystemService(Android.Content.Context.AlarmService);
				foreach (var (operation, _) in alarms.Alarms)
					alarms.Cancel(operation);
			}
			ClosePopups();
			Android.Net.ConnectivityManager.AirplaneMode = false;
			// The phone leaves the networks it joined; none is in reach.
			Android.Net.Wifi.WifiManager.ReachableNetworks.Clear();
			Android.Net.Wifi.WifiManager.ConnectedSsid = null;
			Android.Net.Wifi.WifiManager.Supports5GHz = false;
			// Nothing in front of the camera, no file to pick.
			Android.Hardware.Camera.Scene = null;
			Android.Provider.DocumentsContract.PickedDocument = null;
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
			UserData.ProjectID = UserData.SoldUnitID = 0;
			// A file shared at the start is the process's, which ends here.
			global::Field.App.PendingFileURL = null;
			foreach (var (name, value) in environment)
				Environment.SetEnvironmentVariable(name, value);
			// The tests that build pages without the app run on the test platform.
			Device.PlatformServices = testPlatform;
			Device.Info = testDevice;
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
					new KeyValuePair<string, string>("token", token),
					new KeyValuePair<string, string>("password", Password),
				}));
				LastStatus = answer.StatusCode;
				if (answer.Headers.Location == null)
					throw new TaskCanceledException();
				return new LoginAuthenticatorResult(answer.Headers.Location);
			}
		}
	}
}
