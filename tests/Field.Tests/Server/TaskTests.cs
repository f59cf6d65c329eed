using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.ViewModels;
using Xunit;

namespace Field.Tests.Server
{
	public class TaskTests
	{
		const int Project = 1001;

		[Fact]
		public async Task DashboardCardsAndTaskFoldersComeFromTheProject()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);

			var cards = ProjectCache.Instance.GetDashboardCaches(Project);
			foreach (var card in cards)
				await card.Update(loadFromCache: false, remote: true, overrideCooldown: true);

			var announcements = cards.OfType<DashboardAnnouncementCardCache>().Single().CardData;
			Assert.Equal("Welcome to Harbour Offices", Assert.Single(announcements.Announcements).Title);
			Assert.Empty(cards.OfType<DashboardInboxCardCache>().Single().CardData.Tasks);
			Assert.Equal("Defect", Assert.Single(ProjectCache.Instance.TaskConfiguration.Templates).Name);
			Assert.Equal(new[] { FolderFilterKindEnum.Inbox }, ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Inbox).Filters);
		}

		/// <summary>
		/// The compose page's view model sends a new task with a photo through the task outbox: the photo goes to the
		/// binary store, the server stores the task for the responsible role, and the Ongoing folder's list has it.
		/// </summary>
		[Fact]
		public async Task ComposedTaskIsSentThroughTheOutboxAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var outbox = Outbox<TaskAction>.Instance;
			using var finished = new SemaphoreSlim(0);
			outbox.Finished += (s, e) => finished.Release();

			var compose = new ComposeTaskViewModel((BimSelection)null);
			compose.NewTask.TypeID = 1;
			Assert.Equal("DEF", compose.Template?.Prefix);
			compose.Title = "Cable tray loose";
			compose.Description = "Level 2, grid C4";
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
			var photo = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
			compose.Photos = new ObservableCollection<DocumentFile> { new DocumentFile { OriginalPath = "photo.jpg", FileBytes = photo } };
			await compose.ValidateAndSend();

			await LocalServerApp.Until(() => outbox.GetActions().Count == 0, "the outbox to send the task");
			var stored = Assert.Single(app.Server.Data.FindProject(Project).Tasks);
			Assert.Equal("Cable tray loose", stored.Title);
			Assert.Equal("Electrical works", stored.ResponsibleRole.Name);
			var attachment = Assert.Single(stored.Entries.Single().Attachments);
			Assert.Equal(photo, app.Server.Data.UploadSlots.Values.Single(slot => attachment.DataUrl.EndsWith(slot.Guid)).Data);

			var ongoing = ProjectCache.Instance.GetTaskListCache(Project, ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Ongoing).Filters);
			await ongoing.Update(loadFromCache: false, remote: true, overrideCooldown: true);
			var listed = Assert.Single(ongoing.Tasks);
			Assert.Equal((stored.ID, "DEF1", "Cable tray loose"), (listed.TaskID, listed.IdentificationField, listed.TaskTitle));
		}

		/// <summary>
		/// Saved as a draft, the task goes through the outbox to the user's drafts on the server, which the task
		/// folders count and the draft list shows.
		/// </summary>
		[Fact]
		public async Task DraftIsKeptOnTheServerAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var compose = new ComposeTaskViewModel((BimSelection)null);
			compose.NewTask.TypeID = 1;
			compose.Title = "Check fire door";

			compose.SaveAsDraft();

			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the draft");
			await ProjectCache.Instance.TaskFolder.Update(loadFromCache: false, remote: true, overrideCooldown: true);
			await ProjectCache.Instance.DraftList.Update(loadFromCache: false, remote: true, overrideCooldown: true);
			Assert.Equal(1, ProjectCache.Instance.TaskFolder.DraftCount);
			Assert.Equal("Check fire door", Assert.Single(ProjectCache.Instance.DraftList.Drafts).Title);
			Assert.Empty(app.Server.Data.FindProject(Project).Tasks);
		}

		/// <summary>
		/// The user left the project after composing the task: the server refuses it, nothing is stored, and the
		/// action stays in the outbox marked failed with the server's message.
		/// </summary>
		[Fact]
		public async Task TaskForAProjectTheUserLeftStaysInTheOutboxAsFailed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var compose = new ComposeTaskViewModel((BimSelection)null);
			compose.NewTask.TypeID = 1;
			compose.Title = "Missing guard rail";
			compose.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single();
			app.Server.Data.FindProject(Project).Members.Clear();

			await compose.ValidateAndSend();

			await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().SingleOrDefault()?.Failed == true, "the outbox to fail the task");
			Assert.Equal("no access to project 1001", Outbox<TaskAction>.Instance.GetActions().Single().ErrorMessage);
			Assert.Empty(app.Server.Data.FindProject(Project).Tasks);
		}
	}
}
