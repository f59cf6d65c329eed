using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.CommonLibrary;
using Field.Tests.Views;
using Xamarin.Forms;

namespace Field.Tests.Capture
{
	/// <summary>
	/// What the capture pages find on a phone: a files folder, the SQLite databases, a logged-in
	/// user with a current project (its cache and outboxes).
	/// </summary>
	static class CaptureTestApp
	{
		public const int ProjectID = 4711;

		static readonly object s_lock = new object();
		static readonly object s_alertSubscriber = new object();
		static (IFileSystem files, ISQLite databases, IAppUtils utils) s_previous;
		static string s_documents;
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "capture-tests-" + Guid.NewGuid());

		static CaptureTestApp()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) =>
			{
				try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			};
		}

		/// <summary>
		/// The alerts the app showed (title, message), since Init.
		/// </summary>
		public static readonly List<(string title, string message)> Alerts = new List<(string, string)>();

		/// <summary>
		/// Registers the services, logs the user in and opens the project; the camera outboxes
		/// start empty.
		/// </summary>
		public static void Init(APP_CaptureAccessLevelEnum accessLevel = APP_CaptureAccessLevelEnum.WriteAccess)
		{
			lock (s_lock)
			{
				TestAppSettings.Install();
				Directory.CreateDirectory(Root);
				s_previous = (DependencyService.Get<IFileSystem>(), DependencyService.Get<ISQLite>(), DependencyService.Get<IAppUtils>());
				DependencyService.RegisterSingleton<IFileSystem>(new TestFileSystem());
				// The data recovery keeps the file system it found first; where the app ran before, that is the
				// phone's, whose files folder is the Personal folder: here, this test folder.
				s_documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Root);
				DependencyService.RegisterSingleton<ISQLite>(new TestSQLite());
				TestAppUtils.Online = false;
				DependencyService.RegisterSingleton(DispatchProxy.Create<IAppUtils, TestAppUtils>());
				Alerts.Clear();
				// A page's alert is answered with its cancel button, until End.
				MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(s_alertSubscriber, Page.AlertSignalName);
				MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(s_alertSubscriber, Page.AlertSignalName, (page, alert) =>
				{
					lock (Alerts)
						Alerts.Add((alert.Title, alert.Message));
					alert.SetResult(false);
				});

				UserData.Email = "capture@example.test";
				UserData.Auth = "auth";
				UserData.UserID = 7;
				UserData.ProjectID = ProjectID;
				UserData.SoldUnitID = 0;
				UserData.IsSuperAdmin = false;

				UserCache.SetUser(UserData.Email, "");
				UserCache.Instance.ProjectItemCache.SaveAsync(new ProjectItem
				{
					ID = ProjectID,
					Capture360AccessLevel = accessLevel,
					CapturePhotoAlbumAccessLevel = accessLevel,
					SiteWalkAccessLevel = accessLevel,
				}).Wait();
				ProjectCache.SetProject(UserData.Email, ProjectID, 0, 0, "", "http://127.0.0.1:1/");

				Outbox<CaptureAction>.Instance = new Outbox<CaptureAction>(new TestSQLite().GetConnection("capture-outbox-" + Guid.NewGuid()));
				Outbox<CaptureSiteWalkAction>.Instance = new Outbox<CaptureSiteWalkAction>(new TestSQLite().GetConnection("sitewalk-outbox-" + Guid.NewGuid()));
			}
		}

		/// <summary>
		/// Leaves the app to the next test: page alerts are no longer answered here, no popup stays
		/// open.
		/// </summary>
		public static void End()
		{
			// The services found before Init are given back; where there were none, the phone goes
			// online.
			TestAppUtils.Online = true;
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", s_documents);
			if (s_previous.files != null)
				DependencyService.RegisterSingleton(s_previous.files);
			if (s_previous.databases != null)
				DependencyService.RegisterSingleton(s_previous.databases);
			if (s_previous.utils != null)
				DependencyService.RegisterSingleton(s_previous.utils);
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(s_alertSubscriber, Page.AlertSignalName);
			Task.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsyncFixed(false)).Wait();
		}

		/// <summary>
		/// The page as the platform shows it: its alerts go out (and are answered) at once.
		/// </summary>
		public static T Shown<T>(T page) where T : Page
		{
			typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, true);
			return page;
		}

		/// <summary>
		/// Waits (at most 10 s) until the condition holds, for work the app runs in the background.
		/// </summary>
		public static bool WaitFor(Func<bool> condition)
		{
			var end = DateTime.UtcNow.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				Thread.Sleep(20);
			}
			return true;
		}

		/// <summary>
		/// A file with the given bytes in the test folder.
		/// </summary>
		public static string WriteFile(string name, byte[] bytes)
		{
			var path = Path.Combine(Root, name);
			File.WriteAllBytes(path, bytes);
			return path;
		}
	}

	public class TestFileSystem : IFileSystem
	{
		public override string RootFolderPath => CaptureTestApp.Root;
		public override string CacheFolderPath => Path.Combine(CaptureTestApp.Root, "Cache");
		public override string PersistentCacheFolderPath => Directory.CreateDirectory(Path.Combine(CaptureTestApp.Root, "PersistentCache")).FullName;
	}

	/// <summary>
	/// The phone's app utilities: offline (during a capture test), alerts noted in CaptureTestApp.Alerts, everything else
	/// answers nothing.
	/// </summary>
	public class TestAppUtils : DispatchProxy
	{
		public static bool Online;

		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			if (targetMethod.Name == nameof(IAppUtils.IsInternetAvailable))
			{
				return Online;
			}
			if (targetMethod.Name == nameof(IAppUtils.DisplayAlert))
			{
				lock (CaptureTestApp.Alerts)
					CaptureTestApp.Alerts.Add(((string)args[0], (string)args[1]));
				return null;
			}
			var type = targetMethod.ReturnType;
			return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
		}
	}

	public class TestSQLite : ISQLite
	{
		public ExtendedSQLiteConnection GetConnection(string file) => new ExtendedSQLiteConnection(Path.Combine(GetDatabaseFolderPath(), file + ".db3"), true);
		public string GetDatabaseFolderPath() => CaptureTestApp.Root;
	}
}
