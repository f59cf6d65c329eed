/*
 * Drives the file store against the local server replacement: offline search over cached folders
 * and files, an online search that fails, search history for short queries, the file-info page's
 * error state, and a folder row's action menu. LoadedStore opens the project and fills the folder
 * cache and the file cache of folder 10021, which the offline searches then read. Search starts a
 * search, updates it and waits until it is no longer busy.
 */
using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Service;
using Field.Tests.Server;
using Xunit;

namespace Field.Tests.Files
{
	/// <summary>
	/// School Extension's file store (Files: Drawings, Photos, Reports and site-rules.txt) on the server replacement.
	/// </summary>
	public class FileStoreTests
	{
		const int Project = 1002;

		/// <summary>
		/// The app with the file store's folders and the root's files loaded into its caches.
		/// </summary>
		static async Task<LocalServerApp> LoadedStore()
		{
			var app = new LocalServerApp();
			await app.OpenProject(Project);
			var folders = ProjectCache.Instance.FileStoreFolder;
			await folders.Update(false, true);
			await ProjectCache.Instance.GetFileStoreFileCache(Project, folders.GetFolder(10021)).Update(false, true);
			return app;
		}

		static Task Search(FileSearchViewModel search)
		{
			search.StartSearch();
			search.UpdateSearch();
			return LocalServerApp.Until(() => !search.IsBusy, "the search");
		}

		[Theory]
		[InlineData("draw", false, 10021, "Drawings", "1 folder")]
		[InlineData("\"SITE\"", false, 10022, "site-rules.txt", "1 file")]
		[InlineData("site", true, 10022, "", "No results")]
		public async Task OfflineSearchFindsCachedFilesAndFoldersInTheChosenScope(string query, bool thisFolder, int containerID, string expected, string footer)
		{
			using var app = await LoadedStore();
			// Airplane mode forces the search onto the caches that LoadedStore filled.
			Android.Net.ConnectivityManager.AirplaneMode = true;

			var search = new FileSearchViewModel(APP_FileStoreFolderTypeEnum.Files, containerID, "Files") { Query = query, Mode = thisFolder ? FileSearchViewModel.FolderMode.ThisFolder : FileSearchViewModel.FolderMode.AllFolders };
			await Search(search);

			// The result texts are joined with | for comparison. Searched from anywhere, "draw"
			// finds the Drawings folder and the quoted "SITE" matches site-rules.txt despite its
			// case, while "site" limited to folder 10022 finds nothing.
			Assert.Equal(expected, string.Join("|", search.Results.Select(r => r.Text)));
			Assert.Equal(footer, search.FooterText);
			Assert.NotNull(search.FooterDetailText);
		}

		[Fact]
		public async Task FailedOnlineSearchSaysSoAndShortQueriesShowTheSearchHistory()
		{
			using var app = await LoadedStore();
			app.Server.Dispose();
			var search = new FileSearchViewModel(APP_FileStoreFolderTypeEnum.Files, 10021, "Files") { Query = "plans" };
			await Search(search);
			Assert.Equal("An error occurred", search.FooterText);

			// Saving "plans", " Plans " and "roof" leaves two entries, because the history trims
			// and ignores case and keeps the later spelling, Plans.
			search.SaveToSearchHistory();
			search.Query = " Plans ";
			search.SaveToSearchHistory();
			search.Query = "roof";
			search.SaveToSearchHistory();

			// A two-letter query shows the history entries that begin with it, and an empty query
			// shows all of them, newest first.
			search.Query = "pl";
			await Search(search);
			Assert.Equal(new[] { "Plans" }, search.Results.Select(r => r.Text));
			search.Query = "";
			await Search(search);
			Assert.Equal(new[] { "roof", "Plans" }, search.Results.Select(r => r.Text));
		}

		/// <summary>
		/// A file the server can't give shows its error over the file-info page, which covers the share and
		/// open-in-browser buttons that have no file to act on.
		/// </summary>
		[Fact]
		public async Task FileInfoErrorShowsOverTheButtons()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);

			// No file has ID 999999, so loading fails and the status indicator gets the error's
			// title.
			var page = new FileInfoPage(999999);
			var status = Views.FormsTestPlatform.Find<Common.Controls.PageStatusIndicator>(page);
			await Server.LocalServerApp.Until(() => !((FileInfoViewModel)page.BindingContext).IsBusy && status.Title != null, "the file's error");

			// A shown, non-transparent indicator takes the touches that would otherwise reach the
			// buttons beneath it.
			Assert.True(status.ShowText);
			Assert.False(status.InputTransparent);
		}
	
		/// <summary>
		/// A folder row's drop-down on a folder page offers that folder's actions.
		/// </summary>
		[Fact]
		public async Task FolderRowsDropDownOffersTheFolder()
		{
			using var app = new Server.LocalServerApp();
			await app.OpenProject(1002);
			var page = new FolderPage(new APP_DistributionList { ID = -1, Name = "Handover" });
			var main = Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(page);
			// IsPlatformEnabled has no public setter, so reflection turns it on, because a page
			// without it holds its action sheets back instead of sending them.
			typeof(Xamarin.Forms.VisualElement).GetProperty(nameof(Xamarin.Forms.VisualElement.IsPlatformEnabled)).SetValue(main, true);
			string offered = null;
			// The subscriber acts as the platform: it records the sheet's title and answers
			// Cancel, so the awaited sheet completes.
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
				// MessagingCenter is static, so the subscription is dropped even when the test
				// fails, which keeps later tests' action sheets from landing here.
				Xamarin.Forms.MessagingCenter.Unsubscribe<Xamarin.Forms.Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Xamarin.Forms.Page.ActionSheetSignalName);
			}
		}
	}
}
