using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.Tests.Tasks
{
	/// <summary>
	/// What the app has besides the test app's project when task pages run: the application, the
	/// notification service, the app rater and every outbox the outbox badge counts.
	/// </summary>
	static class TaskScreens
	{
		static readonly System.Collections.Generic.List<System.Action> s_restore = new System.Collections.Generic.List<System.Action>();

		public static void Start()
		{
			DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, Files.TestSystemResources>();
			var application = Application.Current;
			s_restore.Add(() => Application.Current = application);
			Application.Current = new Common.ExtendedApplication();
			Files.TestDevice.Register<ILocalNotificationService>(s_restore);
			CalbedexUtil.AppRater = new FieldAppRater(new AppRaterData());
			var outbox = DependencyService.Get<ISQLite>().GetConnection("outbox");
			Outbox<CaptureAction>.Instance = new Outbox<CaptureAction>(outbox);
			Outbox<CaptureSiteWalkAction>.Instance = new Outbox<CaptureSiteWalkAction>(outbox);
			Outbox<QuickFieldAction>.Instance = new Outbox<QuickFieldAction>(outbox);
		}

		/// <summary>
		/// Lets a send the test started finish before the project's databases close.
		/// </summary>
		public static void Settle()
		{
			for (var i = 0; i < 100 && Outbox<TaskAction>.Instance.Updating; i++)
				System.Threading.Thread.Sleep(50);
		}

		public static void Stop()
		{
			Outbox<CaptureAction>.Instance = null;
			Outbox<CaptureSiteWalkAction>.Instance = null;
			Outbox<QuickFieldAction>.Instance = null;
			s_restore.ForEach(restore => restore());
			s_restore.Clear();
		}
	}
}
