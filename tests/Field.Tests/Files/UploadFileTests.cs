using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Tests.Server;
using Xunit;

namespace Field.Tests.Files
{
	public class UploadFileTests
	{
		const int Project = 1002;

		/// <summary>
		/// The Photos folder turned read-only on the server while the upload page is open: the upload gives the
		/// server's message and nothing is stored; in airplane mode the page reads nothing and says so.
		/// </summary>
		[Fact]
		public async Task AFailedUploadGivesTheServersMessageAndOfflineNothingIsRead()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var file = Path.Combine(Directory.CreateTempSubdirectory("field-upload").FullName, "Façade.pdf");
			File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70 });
			var upload = (UploadFileViewModel)new UploadFilePage(file, 10023).BindingContext;
			await LocalServerApp.Until(() => !upload.IsBusy && upload.Folders != null, "the upload's folders");
			var photos = app.Server.Data.FindProject(Project).Folders.Single(f => f.ID == 10023);
			photos.CanWrite = false;

			Assert.Contains("no write access to Photos", await upload.Upload());
			Assert.DoesNotContain(app.Server.Data.FindProject(Project).Files, f => f.Folder == photos);

			Android.Net.ConnectivityManager.AirplaneMode = true;
			var offline = new UploadFileViewModel(file, null);
			Assert.True(offline.NoData);
			Assert.Equal("No connection", offline.NoDataText);
			Assert.Null(offline.FileBytes);
			Directory.Delete(Path.GetDirectoryName(file), true);
		}

		/// <summary>
		/// The Box tab's folder Files: its "+" opens Android's document picker, the file the user picks comes to the
		/// upload page, and "Upload" stores it in Files on the server.
		/// </summary>
		[Fact]
		public async Task ThePlusOfAFolderUploadsAPickedFile()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(Project);
			var file = Path.Combine(Directory.CreateTempSubdirectory("field-pick").FullName, "gate-keys.txt");
			File.WriteAllText(file, "Gate keys are at the site office.");
			Android.Provider.DocumentsContract.PickedDocument = file;
			var files = tabs.Children.Select(c => ((Xamarin.Forms.NavigationPage)c).RootPage).OfType<FolderPage>().Single();
			Xamarin.Forms.ToolbarItem plus = null;
			await LocalServerApp.Until(() => (plus = files.ToolbarItems.FirstOrDefault(t => t.IconImageSource is Xamarin.Forms.FileImageSource f && f.File == "Plus.png")) != null, "the folder's +");

			app.OnMain(() => plus.Command.Execute(null));
			UploadFilePage upload = null;
			await LocalServerApp.Until(() => (upload = tabs.Navigation.ModalStack.OfType<Xamarin.Forms.NavigationPage>().Select(n => n.CurrentPage).OfType<UploadFilePage>().FirstOrDefault()) != null, "the upload page");
			await LocalServerApp.Until(() => !((UploadFileViewModel)upload.BindingContext).IsBusy, "the upload page's folders");
			app.OnMain(() => upload.ToolbarItems.Single(t => t.Text == "Upload").Command.Execute(null));

			var project = app.Server.Data.FindProject(Project);
			await LocalServerApp.Until(() => project.Files.Any(f => f.FileName == "gate-keys.txt"), "the file on the server");
			Assert.Equal("Files", project.Files.Single(f => f.FileName == "gate-keys.txt").Folder.Name);
			Directory.Delete(Path.GetDirectoryName(file), true);
		}

		/// <summary>
		/// Another app shares a PDF to the app while it is not running and no one is logged in: after the login and the
		/// project's choice the upload page has the file's name, and Upload stores it on the server.
		/// </summary>
		[Fact]
		public async Task AFileSharedAtAColdStartIsUploadedAfterLogin()
		{
			var file = Path.Combine(Directory.CreateTempSubdirectory("field-share").FullName, "level-2-plan.pdf");
			File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70 });
			var uri = Android.Net.Uri.FromFile(new Java.IO.File(file));
			var share = new Android.Content.Intent(Android.Content.Intent.ActionSend);
			share.SetType("application/pdf");
			share.PutExtra(Android.Content.Intent.ExtraStream, uri);
			share.ClipData = new Android.Content.ClipData("", new[] { "application/pdf" }, new Android.Content.ClipData.Item(uri));
			using var app = new LocalServerApp(share);
			await LocalServerApp.Until(() => LocalServerApp.Dialogs.Any(), "the request to log in");
			app.PressDialog("OK");
			await app.OpenProject(Project);

			await LocalServerApp.Until(() => LocalServerApp.Top is UploadFilePage page && page.ToolbarItems.Single(t => t.Text == "Upload").IsEnabled, "the upload page");
			Assert.Equal("level-2-plan.pdf", ((UploadFileViewModel)LocalServerApp.Top.BindingContext).FileName);
			app.PressToolbar("Upload");
			await LocalServerApp.Until(() => app.Server.Data.FindProject(Project).Files.Any(f => f.FileName == "level-2-plan.pdf"), "the shared file on the server");
			Directory.Delete(Path.GetDirectoryName(file), true);
		}
	}
}
