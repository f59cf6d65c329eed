using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Common.DependencyServices;
using Common.Droid.DependencyServices;
using Common.Models;
using Field.Caching;
using Field.Tests.Server;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Field.Tests.Droid
{
	/// <summary>
	/// The Android head run in this process on the Android stand-in, as the host starts it (the launcher activity
	/// created and resumed on the main looper), against stubs/FieldServer through <see cref="LocalServerApp"/>: the
	/// user is logged in with a project cached and chosen, so the app opens on that project's modules page. The
	/// services of FieldApp.Droid are the app's own, but for the databases, files and connectivity that
	/// LocalServerApp gives. The platform services of the other tests are put back when it is disposed.
	/// </summary>
	sealed class DroidApp : IDisposable
	{
		public readonly LocalServerApp Local = new LocalServerApp();
		public readonly Instrumentation Instrumentation = new Instrumentation();
		public Activity Activity { get; private set; }
		readonly IPlatformServices platformServices = Device.PlatformServices;
		readonly DeviceInfo deviceInfo = Device.Info;
		ILocalNotificationService notificationService;

		public App App => (App)Application.Current;

		/// <summary>
		/// As for a user who has the app installed and started it once: the app is started and left, the user is
		/// logged in with the project cached and chosen, and the app started again; it opens on the modules page.
		/// </summary>
		public async Task<ModulesTabbedPage> StartInProject(int projectID)
		{
			// The app's own device services (FieldApp.Droid's [Dependency] types), where the test has none of its own.
			var register = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);
			var implementor = typeof(DependencyAttribute).GetProperty("Implementor", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			foreach (var dependency in typeof(FieldApp.Droid.MainActivity).Assembly.GetCustomAttributes<DependencyAttribute>())
				register.MakeGenericMethod((Type)implementor.GetValue(dependency)).Invoke(null, null);
			// Tests before may have left a double of the notification service registered: the app's own is used here.
			notificationService = DependencyService.Get<ILocalNotificationService>();
			DependencyService.RegisterSingleton<ILocalNotificationService>(new LocalNotificationService_Android());
			Start();
			Stop();
			await Local.LogIn();
			await UserCache.Instance.ProjectItemCache.LoadProjectItemAsync(projectID, 0);
			UserData.SetProject(projectID, 0);
			Start();
			await LocalServerApp.Until(() => Application.Current?.MainPage is ModulesTabbedPage, "the modules page");
			return (ModulesTabbedPage)Application.Current.MainPage;
		}

		/// <summary>The launcher activity created and resumed, as the host starts the app.</summary>
		void Start() => OnMain(() =>
		{
			Activity = new FieldApp.Droid.MainActivity();
			Instrumentation.CallActivityOnCreate(Activity, new Bundle());
			Instrumentation.CallActivityOnResume(Activity);
		});

		/// <summary>The activity left (paused) and destroyed.</summary>
		void Stop() => OnMain(() =>
		{
			Instrumentation.CallActivityOnPause(Activity);
			Instrumentation.CallActivityOnDestroy(Activity);
			(Application.Current?.MainPage as ModulesTabbedPage)?.Dispose();
		});

		/// <summary>Runs the action on the main looper and waits for it.</summary>
		public void OnMain(Action action) => Instrumentation.RunOnMainSync(action);

		public void Dispose()
		{
			if (Activity != null)
			{
				Stop();
				var notifications = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);
				notifications.CancelAll();
				var alarms = (AlarmManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AlarmService);
				foreach (var (operation, _) in alarms.Alarms)
					alarms.Cancel(operation);
			}
			if (notificationService != null)
				DependencyService.RegisterSingleton(notificationService);
			Device.PlatformServices = platformServices;
			Device.Info = deviceInfo;
			Local.Dispose();
		}
	}
}
