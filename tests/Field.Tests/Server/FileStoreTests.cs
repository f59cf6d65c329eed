using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Service;
using FieldServer;
using Xunit;

namespace Field.Tests.Server
{
	public class FileStoreTests
	{
		const int Project = 1002;

		static FolderViewModelBase Browse(FolderPage page, string footer)
		{
			var folder = (FolderViewModelBase)page.BindingContext;
			var shown = LocalServerApp.Until(() => folder.FooterText == footer, "the folder: " + footer);
			Assert.True(((IAsyncResult)shown).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(25)) && shown.IsCompletedSuccessfully, folder.FooterText + " / " + folder.NoDataText);
			return folder;
		}

		/// <summary>
		/// The folder the Box tab shows, pressed on the bottom bar.
		/// </summary>
		static FolderPage Box(LocalServerApp app)
		{
			app.PressTab("Box");
			return (FolderPage)LocalServerApp.Shown;
		}

		/// <summary>
		/// Taps the folder's row with the text, as the user does; returns the page the app pushes for it.
		/// </summary>
		static async Task<FolderPage> Tap(LocalServerApp app, FolderPage page, string text)
		{
			var groups = ((FolderViewModelBase)page.BindingContext).GroupedItems;
			var group = Enumerable.Range(0, groups.Count).First(g => groups[g].Any(i => i.Text == text));
			app.OnMain(() => Views.FormsTestPlatform.Find<Xamarin.Forms.ListView>(page).NotifyRowTapped(group, groups[group].ToList().FindIndex(i => i.Text == text), null));
			await LocalServerApp.Until(() => LocalServerApp.Shown != page, "the page for " + text);
			return (FolderPage)LocalServerApp.Shown;
		}

		/// <summary>
		/// The Files tab lists the root's folders and files, and a folder's link opens that folder with its files.
		/// </summary>
		[Fact]
		public async Task TheFilesTabAndAFoldersLinkListTheServersFoldersAndFiles()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);

			var box = Box(app);
			var root = Browse(box, "3 folders, 1 file");
			Assert.Equal(new[] { "Drawings", "Photos", "Reports" }, root.GroupedItems[0].Select(i => i.Text));
			Assert.Equal("site-rules.txt", Assert.Single(root.GroupedItems[1]).Text);

			var drawings = Browse(await Tap(app, box, "Drawings"), "1 file");
			Assert.Equal("ground-floor.pdf", Assert.Single(drawings.GroupedItems.SelectMany(g => g)).Text);
		}

		/// <summary>
		/// Searching finds files by caption and, in documents, by their text, in all folders or in the chosen one and
		/// those under it; each result names its folder.
		/// </summary>
		[Theory]
		[InlineData("floor plan", false, 10021, "ground-floor.pdf", "Drawings")]
		[InlineData("guard rail", false, 10021, "inspection-notes.txt", "Reports")]
		[InlineData("guard rail", true, 10022, null, null)]
		public async Task SearchFindsFilesByCaptionOrTextAndNamesTheirFolders(string query, bool thisFolder, int containerID, string file, string folder)
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			Browse(Box(app), "3 folders, 1 file");

			var search = new FileSearchViewModel(APP_FileStoreFolderTypeEnum.Files, containerID, "Files")
			{
				Query = query,
				Mode = thisFolder ? FileSearchViewModel.FolderMode.ThisFolder : FileSearchViewModel.FolderMode.AllFolders,
			};
			search.StartSearch();
			search.UpdateSearch();
			await LocalServerApp.Until(() => !search.IsBusy && search.FooterText != "Searching...", "the search");

			Assert.Equal(file == null ? "" : file + " in " + folder, string.Join("|", search.Results.Select(r => r.Text + " in " + r.Detail)));
		}

		/// <summary>
		/// A file's link opens its information from the server, and its share button downloads the file (the app asks
		/// for it over https, DataCache.AddressSettings points that at the server here) and hands the server's bytes on.
		/// </summary>
		[Fact]
		public async Task AFilesLinkOpensItsInformationAndSharingItHandsOnTheServersFile()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var plan = app.Server.Data.FindProject(Project).Files.Single(f => f.FileName == "ground-floor.pdf");

			var page = new FileInfoPage(plan.RevisionID);
			var info = (FileInfoViewModel)page.BindingContext;
			await LocalServerApp.Until(() => info.File != null && !info.IsBusy, "the file's information");
			Assert.Equal(("ground-floor.pdf", "Ground floor plan", "Jane Builder"), (info.File.Filename, info.File.Caption, info.File.Author));

			var shared = Path.Combine(Common.DependencyServices.DependencyServiceFactory.FileSystem.CacheFolderPath, "ShareSheet", "ground-floor.pdf");
			app.OnMain(() => Views.FormsTestPlatform.Find<RoundFrameButton>(page).OnTapped());
			await LocalServerApp.Until(() => File.Exists(shared), "the share sheet");
			Assert.Equal(plan.Content.Data, File.ReadAllBytes(shared));
		}

		/// <summary>
		/// A PDF opened from the Box tab's folder is checked against the server's latest revision of the file: a newer one
		/// uploaded since the folder was listed replaces it in the viewer.
		/// </summary>
		[Fact]
		public async Task APdfOpenedFromTheBoxTabIsSwappedForItsNewerRevision()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			app.PressTab("Box");
			await LocalServerApp.Until(() => LocalServerApp.Top is FolderPage && LocalServerApp.Rows().OfType<FileStoreListItem>().Any(r => r.Text == "Drawings"), "the Box tab's folders");
			app.TapRow(row => ((FileStoreListItem)row).Text == "Drawings");
			await LocalServerApp.Until(() => LocalServerApp.Top is FolderPage && LocalServerApp.Rows().OfType<FileStoreListItem>().Any(r => r.Text == "ground-floor.pdf"), "the Drawings folder");

			var plan = app.Server.Data.FindProject(Project).Files.Single(f => f.FileName == "ground-floor.pdf");
			plan.RevisionID = app.Server.Data.NextFileID();
			plan.Version++;
			app.TapRow(row => ((FileStoreListItem)row).Text == "ground-floor.pdf");

			await LocalServerApp.Until(() => LocalServerApp.Top?.BindingContext is FileStorePDFViewerViewModel, "the PDF viewer");
			var viewer = (FileStorePDFViewerViewModel)LocalServerApp.Top.BindingContext;
			await LocalServerApp.Until(() => viewer.File.Version == plan.Version, "the newer revision");
			Assert.Equal(plan.RevisionID, viewer.File.AreaFileRevisionID);
		}

		/// <summary>
		/// A file opened in the app is uploaded to the folder chosen from those the server offers, and is listed there.
		/// </summary>
		[Fact]
		public async Task AnUploadedFileIsStoredInTheChosenFolderAndListedThere()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var file = Path.Combine(Directory.CreateTempSubdirectory("field-upload").FullName, "Façade.jpg");
			File.WriteAllBytes(file, new byte[] { 255, 216, 255 });

			var upload = (UploadFileViewModel)new UploadFilePage(file, 10023).BindingContext;
			await LocalServerApp.Until(() => !upload.IsBusy && upload.Folders != null, "the upload's folders");
			Assert.Equal("Photos", upload.FolderName);
			Assert.DoesNotContain("Reports", upload.Folders.Select(f => f.Name));
			Assert.Null(await upload.Upload());
			Directory.Delete(Path.GetDirectoryName(file), true);

			var stored = app.Server.Data.FindProject(Project).Files.Single(f => f.Folder.Name == "Photos");
			Assert.Equal(("Façade.jpg".Normalize(), ServerData.UserEmail), (stored.FileName, stored.Author.Email));
			Assert.Equal(new byte[] { 255, 216, 255 }, stored.Content.Data);
			var box = Box(app);
			Browse(box, "3 folders, 1 file");
			var photos = Browse(await Tap(app, box, "Photos"), "1 file");
			Assert.Equal("Façade.jpg".Normalize(), Assert.Single(photos.GroupedItems.SelectMany(g => g)).Text);
		}

		/// <summary>
		/// With no folder given the upload goes to the root; a folder the server does not offer turns upload off.
		/// </summary>
		[Theory]
		[InlineData(null, "Files", true)]
		[InlineData(99, "Files", false)]
		public async Task WithoutAKnownFolderTheRootIsChosenOrUploadIsOff(int? folderID, string folderName, bool enabled)
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var file = Path.Combine(Directory.CreateTempSubdirectory("field-upload").FullName, "notes.txt");
			File.WriteAllText(file, "notes");

			var upload = (UploadFileViewModel)new UploadFilePage(file, folderID).BindingContext;
			await LocalServerApp.Until(() => !upload.IsBusy && upload.Folders != null, "the upload's folders");
			Directory.Delete(Path.GetDirectoryName(file), true);

			Assert.Equal((folderName, enabled), (upload.FolderName, upload.UploadEnabled));
		}
	}
}
