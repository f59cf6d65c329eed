using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Utilities;
using Common.Droid.Controls;
using Common.Droid.DependencyServices;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using Field.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Server
{
	/// <summary>
	/// Registrations and task pages of the app against the server replacement: the type picker, the compose page with
	/// photos from the Android stand-in's gallery (through the Android head's photo picker), the task page.
	/// </summary>
	public class TaskPageTests
	{
		const int Project = 1001;

		public TaskPageTests()
		{
			Views.FormsTestPlatform.Init();
		}

		static ComposeTaskViewModel ViewModelOf(ComposeTaskPage page) =>
			(ComposeTaskViewModel)typeof(ComposeTaskPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		/// <summary>
		/// The first registration of a session: New registration opens the empty compose page, whose type picker
		/// gives "(DEF) Defect"; two photos come from the gallery; the task is sent as a Defect with its subject,
		/// description and photos, and the Ongoing folder lists it.
		/// </summary>
		[Fact]
		public async Task RegistrationWithPickedPhotosIsSentWithItsTypeAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			Xamarin.Essentials.Platform.Init(new ExtentedFormsAppCompatActivity(), null);
			try
			{
				// A new session remembers no type (the setting is not stored).
				ProjectCache.Instance.Settings.TaskTypeID = 0;
				var empty = Assert.IsType<ComposeTaskPage>(await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task));
				var navigation = new ExtendedNavigationPage(empty);
				Application.Current.MainPage = navigation;
				typeof(ComposeTaskPage).GetMethod("ToolbarTitleClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(empty, null);
				await LocalServerApp.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker");
				var picker = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Last();
				var defect = picker.ViewModel.RegistrationTypesTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().Single(t => t.Title == "(DEF) Defect");
				defect.OnClicked();

				await LocalServerApp.Until(() => navigation.CurrentPage is ComposeTaskPage page && page != empty && ViewModelOf(page).IsReady
					&& ((FormView)page.FindByName("EditView")).Items?.SelectMany(s => s.Children).OfType<PhotoFormEntry>().Any() == true, "the Defect's compose page");
				var compose = (ComposeTaskPage)navigation.CurrentPage;
				var viewModel = ViewModelOf(compose);
				var photos = ((FormView)compose.FindByName("EditView")).Items.SelectMany(s => s.Children).OfType<PhotoFormEntry>().Single();
				photos.AddImage(false);
				await LocalServerApp.Until(() => viewModel.Photos?.Count == 1, "the first photo");
				photos.AddImage(false);
				await LocalServerApp.Until(() => viewModel.Photos?.Count == 2, "the second photo");
				viewModel.Title = "Cracked tile";
				viewModel.Description = "Entrance hall, by the lift";
				viewModel.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
				await viewModel.ValidateAndSend();

				await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");
				var stored = Assert.Single(app.Server.Data.FindProject(Project).Tasks);
				Assert.Equal(("DEF", "Cracked tile"), (stored.Template.Prefix, stored.Title));
				var entry = stored.Entries.Single();
				Assert.Equal("Entrance hall, by the lift", entry.Lines.Single(l => l.IsDescription).Value);
				Assert.All(entry.Attachments, a => Assert.Equal(new byte[] { 0xFF, 0xD8 }, app.Server.Data.UploadSlots.Values.Single(s => a.DataUrl.EndsWith(s.Guid)).Data.Take(2)));
				Assert.Equal(2, entry.Attachments.Count);

				var ongoing = new TaskListViewModel(ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Ongoing));
				ongoing.Update();
				await LocalServerApp.Until(() => Listed(ongoing).Any(), "the Ongoing list");
				Assert.Equal("DEF1", Listed(ongoing).Single().IdentificationField);
			}
			finally
			{
				if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any())
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
				Xamarin.Essentials.Platform.Init(null, null);
			}
		}

		/// <summary>
		/// The task page of a sent task shows its Reply button, which offers the task's actions; the creator adds
		/// information, and the server keeps it as the task's next entry with its description line.
		/// </summary>
		[Fact]
		public async Task ReplyIsSentFromTheTaskPage()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var task = await Send(app, "Loose handrail");
			string[] offered = null;
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
			{
				offered = sheet.Buttons.ToArray();
				sheet.SetResult("Add information");
			});
			try
			{
				CalbedexUtil.AppRater = new FieldAppRater(new Common.Models.AppRaterData());
				var report = new ReportPage(new ReportViewModel(task.ID));
				var navigation = new ExtendedNavigationPage(report);
				typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(navigation, true);
				Application.Current.MainPage = navigation;
				var reply = ((Grid)report.Content).Children.OfType<Button>().Single();
				await LocalServerApp.Until(() => reply.IsVisible && report.ViewModel.Task != null, "the task page's Reply button");

				reply.Command.Execute(null);

				await LocalServerApp.Until(() => navigation.Navigation.ModalStack.LastOrDefault() is NavigationPage modal && modal.CurrentPage is ComposeTaskPage page && ViewModelOf(page).IsReady, "the reply's compose page (offered: " + string.Join(", ", offered ?? new string[0]) + ")");
				var answer = ViewModelOf((ComposeTaskPage)((NavigationPage)navigation.Navigation.ModalStack.Last()).CurrentPage);
				answer.Description = "Fixed with two new brackets";
				await answer.ValidateAndSend();
				await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0 && task.Entries.Count == 2, "the outbox to send the reply");
				Assert.Equal("Fixed with two new brackets", task.Entries[1].Lines.Single(l => l.IsDescription).Value);
			}
			finally
			{
				MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
			}
		}

		/// <summary>
		/// The task page's reminder names the task and the project's members; it is not sent before someone is chosen,
		/// and one sent to a member is logged to the task with its message.
		/// </summary>
		[Fact]
		public async Task ReminderIsLoggedToTheTask()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var task = await Send(app, "Missing fire sign");
			var reminder = new TaskReminderViewModel(task.ID);
			bool? logged = null;
			reminder.TaskReminderSent += (s, l) => logged = l;
			reminder.Update();
			await LocalServerApp.Until(() => reminder.ShowSendButton, "the reminder");
			Assert.Equal("DEF1 Missing fire sign", reminder.TaskName);
			(string, string)? failure = null;
			reminder.Failed += (s, f) => failure = f;
			await reminder.Send();
			Assert.Equal("Recipients", failure?.Item2);
			Assert.Single(task.Entries);
			reminder.SelectedRecipientSiteUserIDs = new System.Collections.Generic.List<int> { reminder.Recipients.First(r => r.Name == "Jane Builder").SiteUserID };
			reminder.Message = "Please fix this week";

			await reminder.Send();

			Assert.True(logged);
			Assert.Equal("Please fix this week", task.Entries.Last().Lines.Single(l => l.IsDescription).Value);
		}

		/// <summary>
		/// Prepare for offline, opened from the More tab, with the Ongoing and Closed folders chosen and Download
		/// pressed, runs every stage to its end and leaves the tasks of both folders downloaded.
		/// </summary>
		[Fact]
		public async Task OfflinePreparationDownloadsTheChosenFolders()
		{
			using var app = new LocalServerApp();
			var modules = await app.OpenProject(Project);
			var open = await Send(app, "Socket missing cover");
			var closed = await Send(app, "Door closer adjusted");
			closed.LastAction = TaskActionEnum.ApproveClose;
			await ProjectCache.Instance.TaskFolder.Update(loadFromCache: false, remote: true, overrideCooldown: true);

			await PrepareForOffline(app, modules, choice => choice.TaskFolders = new[] { APP_TaskFolderTypeEnum.Ongoing, APP_TaskFolderTypeEnum.Closed }
				.Select(ProjectCache.Instance.TaskFolder.GetTaskFolder).ToList());

			var tasks = ProjectCache.Instance.GetTaskCache(Project);
			Assert.False(tasks.IsOutdatedOrIncomplete(open.ID, open.RevisionID));
			Assert.False(tasks.IsOutdatedOrIncomplete(closed.ID, closed.RevisionID));
		}

		/// <summary>
		/// Prepare for offline right after the project opened (the building info unchanged since) ends.
		/// </summary>
		[Fact]
		public async Task OfflinePreparationEndsWhenNothingChanged()
		{
			using var app = new LocalServerApp();
			var modules = await app.OpenProject(1002, demo: true);

			await PrepareForOffline(app, modules, choice => { });
		}

		/// <summary>
		/// The user opens Prepare for offline from the More tab, chooses, presses Download and waits for the download's
		/// end: it must end done.
		/// </summary>
		static async Task PrepareForOffline(LocalServerApp app, ModulesTabbedPage modules, Action<OfflineMainViewModel> choose)
		{
			app.OnMain(() => Tab(modules, "More"));
			var more = (MorePage)LocalServerApp.Shown;
			var rows = (System.Collections.Generic.List<FormSection>)typeof(MorePage).GetMethod("GetListItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(more, null);
			app.OnMain(() => rows.SelectMany(r => r.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "Prepare for offline").Clicked());
			await LocalServerApp.Until(() => LocalServerApp.Shown.Navigation.ModalStack.LastOrDefault() is NavigationPage { RootPage: OfflineMainPage }, "the offline page");
			var page = (OfflineMainPage)((NavigationPage)LocalServerApp.Shown.Navigation.ModalStack.Last()).RootPage;
			choose((OfflineMainViewModel)typeof(OfflineMainPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page));

			app.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Download")).Activate());

			await LocalServerApp.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<Common.Views.ActivityPopupPage>().Any(), "the download popup");
			var download = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<Common.Views.ActivityPopupPage>().Single().ViewModel;
			try
			{
				var finished = LocalServerApp.Until(() => !download.IsBusy && download.HeaderLabel != null, "offline preparation to finish");
				await Task.WhenAny(finished);
				Assert.True(finished.IsCompletedSuccessfully, "still at: " + download.HeaderLabel);
				Assert.Equal(("Done", false), (download.HeaderLabel, download.Failed));
			}
			finally
			{
				await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
			}
		}

		/// <summary>
		/// The user presses the tab's item on the bottom bar of the tabbed page's renderer.
		/// </summary>
		static void Tab(TabbedPage tabbed, string title)
		{
			var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(tabbed);
			var bar = (Google.Android.Material.BottomNavigation.BottomNavigationView)typeof(Common.Droid.CustomRenderers.ExtendedTabbedPageRenderer)
				.GetField("CurrentBottomBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer);
			bar.SelectedItemId = Enumerable.Range(0, bar.Menu.Size()).Select(bar.Menu.GetItem).Single(i => i.TitleFormatted?.ToString() == title).ItemId;
		}

		/// <summary>
		/// A task closed on the server is counted in the Closed folder and listed there.
		/// </summary>
		[Fact]
		public async Task ClosedFolderListsTheClosedTasks()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var task = await Send(app, "Paint touch-up in stairwell");
			task.LastAction = TaskActionEnum.ApproveClose;

			var folders = new TaskFoldersViewModel();
			folders.Update();
			await LocalServerApp.Until(() => ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Closed)?.Count == 1, "the Closed folder's count");
			var list = new TaskListViewModel(ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Closed));
			list.Update();

			await LocalServerApp.Until(() => Listed(list).Any(), "the Closed list");
			Assert.Equal(task.ID, Listed(list).Single().TaskID);
		}

		/// <summary>
		/// A Defect for the electrical role, sent through the compose page's view model and the outbox; the server's copy.
		/// </summary>
		static async Task<FieldServer.ServerTask> Send(LocalServerApp app, string title)
		{
			var compose = new ComposeTaskViewModel((BimSelection)null);
			compose.NewTask.TypeID = 1;
			compose.Title = title;
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
			await compose.ValidateAndSend();
			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");
			return app.Server.Data.FindProject(Project).Tasks.Single(t => t.Title == title);
		}

		/// <summary>
		/// What a task list page shows, grouped or not.
		/// </summary>
		static TaskCompactItem[] Listed(TaskListViewModel list) =>
			list.SearchedItems?.Cast<object>().SelectMany(o => o as System.Collections.Generic.IEnumerable<TaskCompactItem> ?? new[] { (TaskCompactItem)o }).ToArray()
			?? Array.Empty<TaskCompactItem>();
	}
}
