using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Field.Tests.Server;
using FieldServer;
using Xunit;

namespace Field.Tests.Files
{
	/// <summary>
	/// School Extension's Drawings folder with a subfolder Old drawings holding the ground-floor plan, on the server
	/// replacement.
	/// </summary>
	public class OfflineFolderTests
	{
		const int Project = 1002;

		[Fact]
		public async Task AFolderKeptOfflineDownloadsTheFilesOfItsSubfoldersUntilReleased()
		{
			using var app = new LocalServerApp();
			var project = app.Server.Data.FindProject(Project);
			var old = new ServerFolder { ID = 10029, Name = "Old drawings", Parent = project.Folders.Single(f => f.ID == 10022) };
			project.Folders.Add(old);
			var plan = project.Files.Single(f => f.FileName == "ground-floor.pdf");
			plan.Folder = old;
			await app.OpenProject(Project);
			await ProjectCache.Instance.FileStoreFolder.Update(false, true);
			// The manager lives as long as the process and belongs to the project it first served; each app here starts
			// with none.
			typeof(FileOfflineManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			// The plan as the app has it once the manager has listed it.
			APP_FileStoreFile section = null;
			OfflineStatus Status() => (section ??= ProjectCache.Instance.GetFileStoreFileCache(Project).GetFilesFromFolders(new System.Collections.Generic.List<int> { old.ID }, APP_FileStoreFolderTypeEnum.Files).SingleOrDefault()) == null
				? OfflineStatus.None : FileOfflineManager.Instance.GetStatus(section);

			var drawings = new FolderViewModel(APP_FileStoreFolderTypeEnum.Files, 10022);
			var oldDrawings = new FolderViewModel(APP_FileStoreFolderTypeEnum.Files, old.ID);
			Assert.True(drawings.ShowOfflineButton && drawings.ChangeOfflineStatusEnabled && !drawings.IsSelectedForOffline);
			drawings.ToggleOffline();
			// Fired as a pull to refresh fires it, again whenever a pass that began before the choice ends.
			await LocalServerApp.Until(() =>
			{
				var done = Status() == OfflineStatus.Done && !FileOfflineManager.Instance.IsBusy;
				if (!done && !FileOfflineManager.Instance.IsBusy)
					FileOfflineManager.Instance.Fire(true);
				return done;
			}, "the plan kept offline");

			Assert.True(drawings.IsSelectedForOffline);
			Assert.True(oldDrawings.IsSelectedForOffline);
			Assert.False(oldDrawings.ChangeOfflineStatusEnabled);

			drawings.ToggleOffline();

			Assert.False(drawings.IsSelectedForOffline);
			Assert.False(oldDrawings.IsSelectedForOffline);
			Assert.Equal(OfflineStatus.None, Status());
		}
	}
}
