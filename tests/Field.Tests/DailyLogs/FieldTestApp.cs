using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Models;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Tests.CommonLibrary;
using Field.Tests.RPC;
using Field.Tests.Views;
using RalsaRo.Xml;
using Xamarin.Forms;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// The app as the dashboard has it after login, on this machine: a logged-in user, the current
	/// project in the user cache, the project cache and the outboxes on SQLite files in a fresh
	/// folder, and the service client pointed at a loopback server.
	/// </summary>
	sealed class FieldTestApp : IDisposable
	{
		public const int ProjectID = 42;
		public const string Email = "daily@example.test";

		public readonly string Folder = Path.Combine(Path.GetTempPath(), "field-daily-" + Guid.NewGuid().ToString("N"));
		public readonly LoopbackServer Server;
		public readonly Dictionary<string, Func<XElement, object>> Answers = new Dictionary<string, Func<XElement, object>>();
		public static readonly AppUtils Utils = (AppUtils)(object)DispatchProxy.Create<IAppUtils, AppUtils>();

		/// <summary>
		/// The app's files folder; the data recovery keeps the first one it is given.
		/// </summary>
		static readonly Files s_files = new Files(Path.Combine(Path.GetTempPath(), "field-daily-files-" + Environment.ProcessId));

		/// <summary>
		/// Work the tests leave running may still write after a test ended, so the folders go when
		/// the test run ends.
		/// </summary>
		static readonly List<string> s_folders = new List<string>();

		static FieldTestApp()
		{
			AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
			{
				foreach (var folder in s_folders.Append(s_files.RootFolderPath))
					try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			};
		}

		readonly List<ExtendedSQLiteConnection> connections = new List<ExtendedSQLiteConnection>();

		public FieldTestApp(Action<ProjectItem> project = null)
		{
			FormsTestPlatform.Init();
			TestAppSettings.Install();
			Directory.CreateDirectory(Folder);
			lock (s_folders)
				s_folders.Add(Folder);
			DependencyService.RegisterSingleton<ISQLite>(new Databases(this));
			DependencyService.RegisterSingleton<IFileSystem>(s_files);
			DependencyService.RegisterSingleton<IAppUtils>((IAppUtils)Utils);
			Utils.Online = true;
			Utils.Alerts.Clear();

			Server = new LoopbackServer(Reply);
			UserData.Email = Email;
			UserData.Auth = "auth-daily";
			UserData.UserID = 7;
			UserData.ProjectID = ProjectID;
			UserData.SoldUnitID = 0;

			UserCache.SetUser(Email, "");
			var item = new ProjectItem { ID = ProjectID, Name = "Site", CanCreateDailyLogs = true, CanReadDailyLogs = true };
			project?.Invoke(item);
			UserCache.Instance.ProjectItemCache.SaveAsync(item).Wait();
			ProjectCache.SetProject(Email, ProjectID, 0, 0, "", Server.Url);

			var outbox = DependencyService.Get<ISQLite>().GetConnection("outbox");
			Outbox<TaskAction>.Instance = new Outbox<TaskAction>(outbox);
			Outbox<ChecklistAction>.Instance = new Outbox<ChecklistAction>(outbox);
			Outbox<ControlPlanRegistrationAction>.Instance = new Outbox<ControlPlanRegistrationAction>(outbox);
		}

		/// <summary>
		/// The commands the client sent, by name.
		/// </summary>
		public List<XElement> Sent(string command)
		{
			var list = new List<XElement>();
			foreach (var request in Server.Requests)
				if ((string)request.Attribute("Name") == command)
					list.Add(request);
			return list;
		}

		/// <summary>
		/// A command's argument read back into the type the client sent.
		/// </summary>
		public static T Argument<T>(XElement command, string name)
		{
			foreach (var argument in command.Elements("Argument"))
				if ((string)argument.Attribute("Name") == name)
					return new Serializer().Deserialize<T>(argument);
			throw new KeyNotFoundException(name);
		}

		/// <summary>
		/// Builds a page with the server's answers held back until it is built: on the phone the
		/// page's loads go on on the main thread, so their data never reaches a page half made.
		/// </summary>
		public T Build<T>(Func<T> make) where T : Page
		{
			answering.Reset();
			try
			{
				var page = make();
				typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
				return page;
			}
			finally
			{
				answering.Set();
			}
		}

		/// <summary>
		/// The recovery copy once the saves begun in the background are written (reading it while
		/// one is written would find it broken, and a broken copy is thrown away).
		/// </summary>
		public static async System.Threading.Tasks.Task<T> Recovered<T>(Func<bool> hasData, Func<T> get)
		{
			for (var i = 0; i < 200 && !hasData(); i++)
				await System.Threading.Tasks.Task.Delay(50);
			await System.Threading.Tasks.Task.Delay(1000);
			return get();
		}

		readonly System.Threading.ManualResetEventSlim answering = new System.Threading.ManualResetEventSlim(true);

		string Reply(XElement request)
		{
			answering.Wait(TimeSpan.FromSeconds(10));
			var name = (string)request.Attribute("Name");
			if (!Answers.TryGetValue(name, out var answer))
				return "<Response Result=\"InvalidInput\" Message=\"no " + name + " here\"/>";
			var value = answer(request);
			var response = new XElement("Response", new XAttribute("Result", "Success"));
			if (value != null)
				response.Add(new Serializer().Serialize("Value", value, value.GetType()));
			return response.ToString(SaveOptions.DisableFormatting);
		}

		public void Dispose()
		{
			Server.Dispose();
			Outbox<TaskAction>.Instance = null;
			Outbox<ChecklistAction>.Instance = null;
			Outbox<ControlPlanRegistrationAction>.Instance = null;
			// Work still running in the background may open a database meanwhile.
			lock (connections)
				foreach (var connection in connections)
					connection.CloseConnection();
			try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		sealed class Databases : ISQLite
		{
			readonly FieldTestApp app;
			public Databases(FieldTestApp app) { this.app = app; }
			public ExtendedSQLiteConnection GetConnection(string file)
			{
				// A cache made lazily after the test ended still gets a folder.
				Directory.CreateDirectory(app.Folder);
				var connection = new ExtendedSQLiteConnection(Path.Combine(app.Folder, file + ".db3"), true);
				lock (app.connections)
					app.connections.Add(connection);
				return connection;
			}
			public string GetDatabaseFolderPath() => app.Folder;
		}

		sealed class Files : IFileSystem
		{
			readonly string root;
			public Files(string root) { this.root = root; }
			public override string RootFolderPath => root;
			public override string CacheFolderPath => root;
			public override string PersistentCacheFolderPath => root;
		}

		/// <summary>
		/// The device's utilities: online unless told otherwise, alerts kept; every other member
		/// answers its type's default.
		/// </summary>
		public class AppUtils : DispatchProxy
		{
			public bool Online = true;
			public readonly List<string> Alerts = new List<string>();
			public AlertButton[] LastButtons;

			protected override object Invoke(MethodInfo targetMethod, object[] args)
			{
				switch (targetMethod.Name)
				{
					case nameof(IAppUtils.IsInternetAvailable):
						return Online;
					case nameof(IAppUtils.DisplayAlert):
						lock (Alerts)
							Alerts.Add((string)args[0]);
						LastButtons = (AlertButton[])args[2];
						return null;
				}
				var type = targetMethod.ReturnType;
				return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
			}
		}
	}
}
