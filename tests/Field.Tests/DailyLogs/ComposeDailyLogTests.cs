/*
 * Drives composing daily logs of project 1002, whose logs hold weather entries, against the local
 * server run by LocalServerApp. Open may change the server's project and then opens the app. Build
 * keeps the server's data locked while a page is constructed, so its loads answer only once the
 * view model has been read. Tests read the view model through reflection, set values, send or save
 * drafts, then check the server's stored logs, the task outbox, the alerts gathered from every
 * page alert, or the daily log recovery copy. Dispose removes the alert subscription and, for
 * tests that opened the app, the recovery copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using Field.Tests.Server;
using Field.Tests.Views;
using Field.Views;
using FieldServer;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// A new instance runs for every test, so alerts and the opened flag start empty each time.
	/// </summary>
	public class ComposeDailyLogTests : IDisposable
	{
		const int Project = 1002;
		/// <summary>
		/// Worked values: the date master is 1002 * 10 + 9 = 10029, and the work package's role is
		/// 1002 * 10 + 2 = 10022.
		/// </summary>
		const int DateMasterID = Project * 10 + 9;
		const int WeatherTypeID = ServerData.WeatherTypeID;
		const int NoteMasterID = ServerData.WeatherNoteMasterID;
		const int RainfallMasterID = ServerData.WeatherRainfallMasterID;
		const int WorkPackageRoleID = Project * 10 + 2;

		/// <summary>
		/// Only the alert message is kept, since the assertions here look for item lines such as "•
		/// Note".
		/// </summary>
		readonly List<string> pageAlerts = new List<string>();
		bool opened;

		public ComposeDailyLogTests()
		{
			FormsTestPlatform.Init();
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Message);
				alert.SetResult(false);
			});
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			if (opened)
				DailyLogDataRecovery.Clear();
		}

		/// <summary>
		/// The app against the server replacement with School Extension open (its daily logs hold weather entries: the
		/// rainfall shows only when the sky is "rain", the note is required; one work package); the server's data can be
		/// changed first.
		/// </summary>
		async Task<LocalServerApp> Open(Action<ServerProject> change = null)
		{
			var app = new LocalServerApp();
			// The recovery copies are kept in the files folder the app is given first.
			DailyLogDataRecovery.Clear();
			opened = true;
			change?.Invoke(app.Server.Data.FindProject(Project));
			await app.OpenProject(Project);
			return app;
		}

		static ComposeDailyLogViewModel ViewModelOf(ComposeDailyLogPage page)
		{
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			// The page keeps its view model in a non-public field, so it is read through
			// reflection.
			return (ComposeDailyLogViewModel)typeof(ComposeDailyLogPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
		}

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// Builds a page with the server's answers held back until it is built (the server answers one command at a time,
		/// holding its data): on the phone the page's loads go on on the main thread, so their data never reaches a page
		/// half made.
		/// </summary>
		static ComposeDailyLogViewModel Build(LocalServerApp app, Func<Page> make)
		{
			// The lock is held until the view model has been read, then released; server answers
			// waiting on the same object only then go on.
			lock (app.Server.Data)
				return ViewModelOf((ComposeDailyLogPage)make());
		}

		/// <summary>
		/// The page the dashboard card's footer opens, once its template has loaded.
		/// </summary>
		static async Task<(ComposeDailyLogPage, ComposeDailyLogViewModel)> OpenNewLog(LocalServerApp app)
		{
			ComposeDailyLogPage page = null;
			// The page is captured from the lambda, so it can be returned along with its view
			// model.
			var viewModel = Build(app, () => page = new ComposeDailyLogPage());
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log template did not load");
			return (page, viewModel);
		}

		/// <summary>
		/// The server's own list, so reads see logs posted after the call.
		/// </summary>
		static List<ServerDailyLog> Stored(LocalServerApp app) => app.Server.Data.FindProject(Project).DailyLogs;

		/// <summary>
		/// Searches the visible entry IDs first, then the log's stored values, so a hidden entry
		/// such as the rainfall is still found; First throws when no instance has the master ID.
		/// </summary>
		static string InstanceOf(ComposeDailyLogViewModel viewModel, int masterID) =>
			viewModel.VisibleEntryInstanceIDs.Concat(viewModel.NewDailyLog.PropertyValues.Select(p => p.InstanceID))
				.First(id => id != null && DailyLogUtilities.ParseInstanceID(id).viewPropertyMasterID == masterID);

		[Fact]
		public async Task ComposedLogIsPostedWithItsDateWorkPackageAndShownEntries()
		{
			using var app = await Open();
			var (page, viewModel) = await OpenNewLog(app);
			var sky = viewModel.Template.TypeTemplates[0].Properties[0];
			var note = viewModel.Template.TypeTemplates[0].Properties[1];
			// The rainfall sits under the sky's first child, which is how it shows only for that
			// sky option.
			var rainfall = sky.Children[0].Children[0];

			// A new log defaults to the work package's role, 10022, since the project has one work
			// package.
			Assert.Equal(WorkPackageRoleID, viewModel.NewTask.ResponsibleRoleID);
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			viewModel.SetPropertyValue("Windy", note, InstanceOf(viewModel, NoteMasterID));
			var rainfallID = InstanceOf(viewModel, RainfallMasterID);
			// The rainfall ID came from the stored values, as it is not visible while no rain is
			// chosen.
			Assert.DoesNotContain(rainfallID, viewModel.VisibleEntryInstanceIDs);
			viewModel.SetPropertyValue("12 mm", rainfall, rainfallID);

			viewModel.SendCommand.Execute(null);
			await Until(() => Stored(app).Any() && Outbox<TaskAction>.Instance.GetActions().Count == 0, "the daily log was not sent");

			var log = Stored(app).Single();
			Assert.Equal((DailyLogStateEnum.SubmittedDailyLog, WorkPackageRoleID, new DateTime(2026, 3, 4)), (log.State, log.ResponsibleRole.ID, log.EntryDate));
			Assert.Equal("Windy", log.Properties.Single(p => p.MasterID == NoteMasterID).StoredValue);
			// The rainfall was given a value while hidden, and it must not be posted.
			Assert.DoesNotContain(log.Properties, p => p.MasterID == RainfallMasterID);
			Assert.Empty(pageAlerts);
		}

		/// <summary>
		/// The dashboard card's Create new entry: the sky's segments are on the row's platform view; a second tap on the
		/// chosen Rain clears it, so the rainfall it showed goes away and no sky is kept.
		/// </summary>
		[Fact]
		public async Task SecondTapOnTheChosenSkyClearsIt()
		{
			using var app = await Open();
			app.PressTab("Home");
			await Until(() => LocalServerApp.Descendants(LocalServerApp.Top).Any(e => e is Button b && b.Text == "Create new entry"), "the daily log card");
			app.Tap("Create new entry");
			await Until(() => LocalServerApp.Top is ComposeDailyLogPage, "the new daily log");
			var viewModel = ViewModelOf((ComposeDailyLogPage)LocalServerApp.Top);
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log template did not load");
			// The renderer of the first form view, whose native views hold the sky's segments.
			var form = Xamarin.Forms.Platform.Android.Platform.GetRenderer(LocalServerApp.Descendants(LocalServerApp.Top).OfType<Common.Controls.Form.FormView>().First());
			// Lists a native view and all its descendants, depth first.
			static IEnumerable<Android.Views.View> Views(Android.Views.View v) =>
				new[] { v }.Concat(v is Android.Views.ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Views(g.GetChildAt(i))) : Enumerable.Empty<Android.Views.View>());
			// Looked up again on each call, because the row's native views may be replaced after a
			// change.
			Common.Droid.Controls.SegmentButton Rain() => Views(form.View).OfType<Common.Droid.Controls.SegmentButton>().FirstOrDefault(b => b.Text == "Rain");
			await Until(() => Rain() != null, "the sky's segments");
			var rainfallID = InstanceOf(viewModel, RainfallMasterID);
			var sky = viewModel.Template.TypeTemplates[0].Properties[0];

			app.OnMain(() => Rain().PerformClick());
			await Until(() => viewModel.VisibleEntryInstanceIDs.Contains(rainfallID), "rain did not show the rainfall");
			// The second click hits the already chosen Rain.
			app.OnMain(() => Rain().PerformClick());

			await Until(() => !viewModel.VisibleEntryInstanceIDs.Contains(rainfallID), "the rainfall stayed");
			// Clearing leaves no sky selection at all, not an empty choice.
			Assert.Null(viewModel.GetInstancePropertyValue(InstanceOf(viewModel, sky.MasterID)).ListSelectionValues);
		}

		[Theory]
		[InlineData(false, true, "• Note")]
		[InlineData(true, true, null)]
		[InlineData(true, false, "• Date")]
		public async Task SendingNeedsTheRequiredFieldsAndADraftOnlyTheDate(bool draft, bool withDate, string missing)
		{
			using var app = await Open();
			var (page, viewModel) = await OpenNewLog(app);
			if (withDate)
				viewModel.SubmittedDate = new DateTime(2026, 3, 4);

			if (draft)
				await viewModel.SaveAsDraft();
			else
				await viewModel.ValidateAndSend();

			if (missing != null)
			{
				var alert = Assert.Single(pageAlerts);
				Assert.Contains(missing, alert);
				// Only sending checks the entries, so the "1 Weather:" heading appears only for a
				// send and never for a draft.
				Assert.Equal(!draft, alert.Contains("1 Weather:"));
				// A short pause lets a send that was wrongly queued show up in the outbox or on
				// the server before both are checked empty.
				await Task.Delay(300);
				Assert.Empty(Outbox<TaskAction>.Instance.GetActions());
				Assert.Empty(Stored(app));
			}
			else
			{
				await Until(() => Stored(app).Any(), "the draft was not sent");
				// A draft with a date is saved even though the required note is empty.
				Assert.Equal(DailyLogStateEnum.DraftDailyLog, Stored(app).Single().State);
				Assert.Empty(pageAlerts);
			}
		}

		/// <summary>
		/// A draft refused for its missing date leaves the log as it was: opened from the dashboard's card, filled in
		/// and sent, it is submitted.
		/// </summary>
		[Fact]
		public async Task LogSentAfterARefusedDraftIsSubmitted()
		{
			using var app = await Open();
			app.PressTab("Home");
			await LocalServerApp.Until(() => LocalServerApp.Top is DashboardPage, "the dashboard");
			// SendClicked on the card's button raises its Clicked as a tap would.
			app.OnMain(() => ((IButtonController)LocalServerApp.Descendants(LocalServerApp.Descendants(LocalServerApp.Top).OfType<global::Field.Controls.Dashboard.DashboardDailyLogCardView>().Single())
				.OfType<Button>().Single(b => b.Text == "Create new entry")).SendClicked());
			await LocalServerApp.Until(() => LocalServerApp.Top is ComposeDailyLogPage page && page.ToolbarItems.Any(t => t.Text == "Save draft"), "the new daily log");
			var viewModel = (ComposeDailyLogViewModel)typeof(ComposeDailyLogPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LocalServerApp.Top);
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log template did not load");

			app.PressToolbar("Save draft");
			// The draft is refused for the missing date with one alert.
			await Until(() => pageAlerts.Count == 1, "the missing date was not reported");
			// Values are set on the main thread, like edits from the page.
			app.OnMain(() =>
			{
				viewModel.SubmittedDate = new DateTime(2026, 3, 4);
				viewModel.SetPropertyValue("Windy", viewModel.Template.TypeTemplates[0].Properties[1], InstanceOf(viewModel, NoteMasterID));
			});
			app.PressToolbar("Send.png");
			await Until(() => Stored(app).Any() && Outbox<TaskAction>.Instance.GetActions().Count == 0, "the daily log was not sent");

			// Submitted, not Draft: the refused draft did not change the log's state.
			Assert.Equal(DailyLogStateEnum.SubmittedDailyLog, Stored(app).Single().State);
		}

		[Fact]
		public async Task UnsentLogIsRecoveredAndSentFromTheRecoveryCopy()
		{
			using var app = await Open();
			var (page, viewModel) = await OpenNewLog(app);
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			viewModel.SetPropertyValue("Windy", viewModel.Template.TypeTemplates[0].Properties[1], InstanceOf(viewModel, NoteMasterID));
			// The date and note alone must produce a recovery copy holding the note.
			var recovery = await LocalServerApp.Recovered(() => DailyLogDataRecovery.HasData, DailyLogDataRecovery.Get);
			Assert.Contains(recovery.DailyLog.PropertyValues, p => p.StoredValue == "Windy");

			var again = Build(app, () => new ComposeDailyLogPage(recovery));
			await Until(() => again.Template != null && !again.IsBusy, "the recovered log did not load");
			// A page from a recovery copy counts as changed, so its values are treated as unsaved.
			Assert.True(again.IsChanged);
			Assert.Equal(new DateTime(2026, 3, 4), again.SubmittedDate);
			Assert.Equal(WorkPackageRoleID, again.NewTask.ResponsibleRoleID);
			again.SendCommand.Execute(null);

			await Until(() => Stored(app).Any(), "the recovered log was not sent");
			var log = Stored(app).Single();
			// The GUID of the first view model's task shows the recovered log was sent as the same
			// log.
			Assert.Equal(("Windy", viewModel.NewTask.Guid), (log.Properties.Single(p => p.MasterID == NoteMasterID).StoredValue, log.Guid));
			await Until(() => !DailyLogDataRecovery.HasData, "the recovery copy stayed after sending");
		}

		[Fact]
		public async Task DashboardOffersTheRecoveryCopyAndDeletesItWhenAsked()
		{
			using var app = await Open();
			var (page, viewModel) = await OpenNewLog(app);
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			Assert.NotNull(await LocalServerApp.Recovered(() => DailyLogDataRecovery.HasData, DailyLogDataRecovery.Get));

			// Clears the task copies so that the only question asked is about the daily log.
			TaskDataRecovery.Clear();
			// Not awaited yet, because it waits for the dialog's answer, which is pressed below.
			var check = DataRecovery.CheckRecoveryData();
			await Until(() => LocalServerApp.Dialogs.Any(d => d.Message?.Contains("daily log") == true), "no recovery question was asked");
			app.PressDialog("Delete data");
			await check;

			// Answering "Delete data" removes the daily log recovery copy.
			Assert.False(DailyLogDataRecovery.HasData);
		}

		/// <summary>
		/// A log of the work package on 2 March with a calm weather entry with 3 mm of rain, as the server holds it.
		/// </summary>
		static ServerDailyLog Existing(ServerProject project, DailyLogStateEnum state)
		{
			// Weather instance IDs share one fixed suffix; the duplicate test rebuilds the note's
			// ID from the same parts.
			string Instance(int masterID) => DailyLogUtilities.GetInstanceID(WeatherTypeID, masterID, "20260302080000-0a0b0c0d");
			var author = project.Members[0];
			// Log 77 belongs to the work package's role and is dated 2 March; the date value has
			// no instance ID, while the two weather values do.
			var log = new ServerDailyLog
			{
				ID = 77, Guid = "log-77", Author = author.User, CreatorRole = author.Role, ResponsibleRole = project.Role(WorkPackageRoleID), State = state, EntryDate = new DateTime(2026, 3, 2),
				Properties = new List<PropertyValue>
				{
					new PropertyValue { MasterID = DateMasterID, DateValue = new SimpleDate { Year = 2026, Month = 3, Day = 2 } },
					new PropertyValue { MasterID = NoteMasterID, InstanceID = Instance(NoteMasterID), StoredValue = "Calm" },
					new PropertyValue { MasterID = RainfallMasterID, InstanceID = Instance(RainfallMasterID), StoredValue = "3 mm" },
				},
			};
			project.DailyLogs.Add(log);
			return log;
		}

		static async Task<ComposeDailyLogViewModel> OpenExisting(LocalServerApp app, int logID, bool duplicate = false)
		{
			// duplicate asks for a new log copied from log 77 instead of log 77 itself.
			var viewModel = Build(app, () => DailyLogUtilities.GetDailyLogComposePage(logID, duplicate));
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log did not load");
			return viewModel;
		}

		[Theory]
		[InlineData(DailyLogStateEnum.DraftDailyLog, false, true)]
		[InlineData(DailyLogStateEnum.RejectedDailyLog, false, true)]
		[InlineData(DailyLogStateEnum.SubmittedDailyLog, true, true)]
		[InlineData(DailyLogStateEnum.ApprovedDailyLog, true, false)]
		public async Task ExistingLogCanBeChangedOnlyWhileNotSubmittedOrApproved(DailyLogStateEnum state, bool readOnly, bool canMoveToDrafts)
		{
			using var app = await Open(project => Existing(project, state));

			var viewModel = await OpenExisting(app, 77);

			// Drafts and rejected logs stay editable; submitted and approved ones open read-only,
			// with sending off.
			Assert.Equal(readOnly, viewModel.IsReadOnlyDailyLog);
			Assert.Equal(!readOnly, viewModel.SendButtonEnabled);
			// Only a submitted log may move back to drafts; an approved one may not.
			Assert.Equal(canMoveToDrafts, viewModel.CanCreateDrafts);
			// The loaded task keeps the server's log ID, so a save updates log 77.
			Assert.Equal(77, viewModel.NewTask.TaskID);
		}

		[Fact]
		public async Task SubmittedLogMovedToDraftsKeepsEveryValue()
		{
			ServerDailyLog log = null;
			using var app = await Open(project => log = Existing(project, DailyLogStateEnum.SubmittedDailyLog));
			var viewModel = await OpenExisting(app, 77);

			// On a read-only submitted log, SaveAsDraft moves it back to drafts.
			await viewModel.SaveAsDraft();

			await Until(() => log.State == DailyLogStateEnum.DraftDailyLog, "the log was not moved to drafts");
			Assert.Single(Stored(app));
			// Both weather values and the date survive the move; the expected IDs are in ascending
			// order because the actual list is sorted.
			Assert.Equal(new[] { NoteMasterID, RainfallMasterID, DateMasterID }, log.Properties.Select(p => p.MasterID).OrderBy(x => x));
		}

		[Fact]
		public async Task DuplicateIsANewLogWithoutDateOrRejection()
		{
			using var app = await Open(project => Existing(project, DailyLogStateEnum.ApprovedDailyLog));

			var viewModel = await OpenExisting(app, 77, duplicate: true);

			// The duplicate is new, editable and without a date or rejection text, and it is sent
			// with the submit action.
			Assert.True(viewModel.IsNew);
			Assert.True(viewModel.IsNewDailyLog);
			Assert.False(viewModel.IsReadOnlyDailyLog);
			Assert.Null(viewModel.SubmittedDate);
			Assert.Equal("", viewModel.NewDailyLog.RejectedDescription);
			Assert.Equal(TaskActionEnum.SubmitDailyLog, viewModel.NewTask.Action);
			// The weather note is copied under the original's instance ID, so entry values carry
			// over.
			Assert.Equal("Calm", viewModel.GetInstancePropertyValue(DailyLogUtilities.GetInstanceID(WeatherTypeID, NoteMasterID, "20260302080000-0a0b0c0d")).StoredValue);
		}
	}
}
