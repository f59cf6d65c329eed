using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.DependencyServices;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using RalsaRo.Xml;
using Xamarin.Forms;
using Xunit;
using static Field.Tests.Files.FileStoreTests;

namespace Field.Tests.Files
{
	public class OfflineFolderTests
	{
		readonly List<APP_FileStoreUpdatedFilesData> asked = new List<APP_FileStoreUpdatedFilesData>();

		class Folders : IFileSystem
		{
			readonly string root = Directory.CreateTempSubdirectory("field-offline").FullName;
			public override string RootFolderPath => root;
			public override string CacheFolderPath => Path.Combine(root, "cache");
			public override string PersistentCacheFolderPath => Path.Combine(root, "persistent");
		}

		public OfflineFolderTests()
		{
			Views.FormsTestPlatform.Init();
			if (DependencyService.Get<IFileSystem>() == null)
				DependencyService.RegisterSingleton<IFileSystem>(new Folders());
		}

		APP_FileStoreFile Section => new APP_FileStoreFile
		{
			AreaFileID = 31, AreaFileRevisionID = 32, Filename = "section.dwg", FolderID = 4,
			FolderType = APP_FileStoreFolderTypeEnum.Files, DownloadURL3 = "http://127.0.0.1:1/files/section.dwg",
		};

		[Fact]
		public void AFolderKeptOfflineAsksForTheFilesOfItsSubfoldersUntilReleased()
		{
			var section = Section;
			using var project = new TestProject(c =>
			{
				switch ((string)c.Attribute("Name"))
				{
					case "FileStoreGetLatestLogID":
						return Reply(new ResponseInt { Value = 5 });
					case "FileStoreGetUpdatedFiles4":
						var data = new Serializer().Deserialize<APP_FileStoreUpdatedFilesData>(c.Elements("Argument").Single(a => (string)a.Attribute("Name") == "data"));
						lock (asked)
							asked.Add(data);
						var updated = data.FolderIDs?.Contains(section.FolderID) == true ? new List<APP_FileStoreFile> { section } : new List<APP_FileStoreFile>();
						return Reply(new ResponseAPP_FileStoreUpdatedFiles { Value = new APP_FileStoreUpdatedFiles { UpdatedFiles = updated } });
					default:
						return FileStoreTests.Answer(c);
				}
			}, p => { p.Modules.Add(CalbedexFieldModuleEnum.FileStore); p.FilesEnabled = true; });
			ProjectCache.Instance.FileStoreFolder.Update(false, true).Wait();
			// The manager lives as long as the app and belongs to the project it first served; a
			// test's app starts with none.
			typeof(FileOfflineManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

			var drawings = new FolderViewModel(APP_FileStoreFolderTypeEnum.Files, 2);
			var old = new FolderViewModel(APP_FileStoreFolderTypeEnum.Files, 4);
			Assert.True(drawings.ShowOfflineButton && drawings.ChangeOfflineStatusEnabled && !drawings.IsSelectedForOffline);
			drawings.ToggleOffline();
			// Fired as a pull to refresh fires it, again whenever a pass that began before the choice
			// ends: such a pass (the pages' own, at their start) has already taken the latest log ID,
			// and a pass without reset asks again only for a newer one.
			WaitFor(() =>
			{
				var done = FileOfflineManager.Instance.IsFailed(section.AreaFileRevisionID) && !FileOfflineManager.Instance.IsBusy;
				if (!done)
					FileOfflineManager.Instance.Fire(true);
				return done;
			});

			lock (asked)
				Assert.Equal(new[] { 2, 4 }, asked.Last().FolderIDs.OrderBy(i => i));
			Assert.True(drawings.IsSelectedForOffline);
			Assert.True(old.IsSelectedForOffline);
			Assert.False(old.ChangeOfflineStatusEnabled);
			// The file was asked for (the address here has no server, so it failed).
			Assert.Equal(OfflineStatus.Failed, FileOfflineManager.Instance.GetStatus(section));

			drawings.ToggleOffline();

			Assert.False(drawings.IsSelectedForOffline);
			Assert.False(old.IsSelectedForOffline);
			Assert.Equal(OfflineStatus.None, FileOfflineManager.Instance.GetStatus(section));
		}
	}
}
