using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Service;
using RalsaRo.Xml;
using Xunit;

namespace Field.Tests.Files
{
	public class FileStoreTests
	{
		static readonly Serializer s_serializer = new Serializer();

		public static string Reply<T>(T value) => "<Response Result=\"Success\">" + s_serializer.Serialize("Value", value, typeof(T)).ToString(SaveOptions.DisableFormatting) + "</Response>";
		public const string Unknown = "<Response Result=\"InvalidInput\" Message=\"unknown command\"/>";

		public static string Argument(XElement command, string name) => command.Elements("Argument").First(a => (string)a.Attribute("Name") == name).Value;

		public static void WaitFor(Func<bool> done, int seconds = 20, Func<string> state = null)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < until)
				Thread.Sleep(20);
			Assert.True(done(), state?.Invoke());
		}

		static APP_FileStoreFolder Folder(int id, string name, int? parent) =>
			new APP_FileStoreFolder { ID = id, Name = name, ParentID = parent, CanReadFiles = true, CanWriteFiles = true, FolderType = APP_FileStoreFolderTypeEnum.Files };

		static readonly List<APP_FileStoreFolder> s_folders = new List<APP_FileStoreFolder>
		{
			Folder(1, "Files", null), Folder(2, "Drawings", 1), Folder(3, "Photos", 1), Folder(4, "Old drawings", 2),
		};

		public static string Answer(XElement command)
		{
			switch ((string)command.Attribute("Name"))
			{
				case "FileStoreGetFolders2":
					return Reply(new ResponseResult { Value = new APP_FileStoreFolderResult { Folders = s_folders, LatestLogID = 7 } });
				case "FileStoreGetFiles2":
					var folderID = int.Parse(Argument(command, "folderID"));
					return Reply(new ResponseListAPP_FileStoreFile { Value = folderID == 1
						? new List<APP_FileStoreFile> { new APP_FileStoreFile { AreaFileID = 11, AreaFileRevisionID = 12, Filename = "plan.pdf", Caption = "Site plan", FolderID = 1, FolderType = APP_FileStoreFolderTypeEnum.Files } }
						: new List<APP_FileStoreFile>() });
				default:
					return Unknown;
			}
		}

		static TestProject LoadedStore(Func<XElement, string> search = null)
		{
			var project = new TestProject(c => (string)c.Attribute("Name") == "FileStoreSearch3" && search != null ? search(c) : Answer(c),
				p => p.Modules.Add(CalbedexFieldModuleEnum.FileStore));
			var folders = global::Field.Caching.ProjectCache.Instance.FileStoreFolder;
			folders.Update(false, true).Wait();
			global::Field.Caching.ProjectCache.Instance.GetFileStoreFileCache(project.Project.ID, folders.GetFolder(1)).Update(false, true).Wait();
			return project;
		}

		static void Search(FileSearchViewModel search)
		{
			search.StartSearch();
			search.UpdateSearch();
			WaitFor(() => !search.IsBusy);
		}

		[Theory]
		[InlineData("draw", false, 1, "Drawings|Old drawings", "2 folders")]
		[InlineData("draw", true, 2, "Old drawings", "1 folder")]
		[InlineData("\"SITE\"", false, 2, "plan.pdf", "1 file")]
		[InlineData("site", true, 2, "", "No results")]
		[InlineData("photo", false, 1, "Photos", "1 folder")]
		public void OfflineSearchFindsCachedFilesAndFoldersInTheChosenScope(string query, bool thisFolder, int containerID, string expected, string footer)
		{
			using var project = LoadedStore();
			project.Online = false;

			var search = new FileSearchViewModel(APP_FileStoreFolderTypeEnum.Files, containerID, "Files") { Query = query, Mode = thisFolder ? FileSearchViewModel.FolderMode.ThisFolder : FileSearchViewModel.FolderMode.AllFolders };
			Search(search);

			Assert.Equal(expected, string.Join("|", search.Results.Select(r => r.Text)));
			Assert.Equal(footer, search.FooterText);
			Assert.NotNull(search.FooterDetailText);
		}

		[Fact]
		public void FailedOnlineSearchSaysSoAndShortQueriesShowTheSearchHistory()
		{
			using var project = LoadedStore(c => "<Response Result=\"Error\" Message=\"down\"/>");
			var search = new FileSearchViewModel(APP_FileStoreFolderTypeEnum.Files, 1, "Files") { Query = "plans" };
			Search(search);
			Assert.Equal("An error occurred", search.FooterText);

			search.SaveToSearchHistory();
			search.Query = " Plans ";
			search.SaveToSearchHistory();
			search.Query = "roof";
			search.SaveToSearchHistory();

			search.Query = "pl";
			Search(search);
			Assert.Equal(new[] { "Plans" }, search.Results.Select(r => r.Text));
			search.Query = "";
			Search(search);
			Assert.Equal(new[] { "roof", "Plans" }, search.Results.Select(r => r.Text));
		}
	
		/// <summary>
		/// A file the server can't give shows its error over the file-info page, which covers the share and
		/// open-in-browser buttons that have no file to act on.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task FileInfoErrorShowsOverTheButtons()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);

			var page = new FileInfoPage(999999);
			var status = Views.FormsTestPlatform.Find<Common.Controls.PageStatusIndicator>(page);
			await Server.LocalServerApp.Until(() => !((FileInfoViewModel)page.BindingContext).IsBusy && status.Title != null, "the file's error");

			Assert.True(status.ShowText);
			Assert.False(status.InputTransparent);
		}
	
		/// <summary>
		/// A folder row's drop-down on a folder page offers that folder's actions.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task FolderRowsDropDownOffersTheFolder()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);
			var page = new FolderPage(new APP_DistributionList { ID = -1, Name = "Handover" });
			var main = Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(page);
			typeof(Xamarin.Forms.VisualElement).GetProperty(nameof(Xamarin.Forms.VisualElement.IsPlatformEnabled)).SetValue(main, true);
			string offered = null;
			Xamarin.Forms.MessagingCenter.Subscribe<Xamarin.Forms.Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Xamarin.Forms.Page.ActionSheetSignalName, (p, sheet) =>
			{
				offered = sheet.Title;
				sheet.SetResult(sheet.Cancel);
			});
			try
			{
				var cell = (Common.Controls.Cells.FileStoreCell)Views.FormsTestPlatform.Find<Xamarin.Forms.ListView>(page).ItemTemplate.CreateContent();
				cell.InvokeMoreButtonClicked(FileStoreListItem.From(new APP_FileStoreFolder { ID = 7, Name = "Drawings", FolderType = APP_FileStoreFolderTypeEnum.Files }, APP_FileStoreFolderTypeEnum.Files));

				await Server.LocalServerApp.Until(() => offered != null, "the folder's actions");
				Assert.Equal("Drawings", offered);
			}
			finally
			{
				Xamarin.Forms.MessagingCenter.Unsubscribe<Xamarin.Forms.Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Xamarin.Forms.Page.ActionSheetSignalName);
			}
		}
	}
}
