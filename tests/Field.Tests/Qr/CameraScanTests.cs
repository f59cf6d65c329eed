using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls.Form;
using Field.Tests.Server;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	[Collection("PopupStack")]
	public class CameraScanTests
	{
		const int Project = 1002;

		/// <summary>
		/// "Scan QR code" on the More tab with the room Classroom's code in front of the phone's back camera: the scanner
		/// reads it from the camera's preview frames and opens the room's landing page.
		/// </summary>
		[Fact]
		public async Task TheRoomsCodeInFrontOfTheCameraOpensItsLandingPage()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(Project);
			var folder = Directory.CreateTempSubdirectory("field-scene").FullName;
			Android.Hardware.Camera.Scene = QrPicture("LandingPage|?1002|?Room|?10020|?R001-1002|?Classroom", Path.Combine(folder, "classroom.png"));
			var more = tabs.Children.Select(c => ((NavigationPage)c).RootPage).OfType<MorePage>().Single();
			app.OnMain(more.SendAppearing);

			var scan = more.Table.Items.SelectMany(s => s.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "Scan QR code");
			app.OnMain(scan.Clicked);

			RoomLandingPage room = null;
			await LocalServerApp.Until(() => (room = tabs.Navigation.ModalStack.OfType<NavigationPage>().Select(n => n.CurrentPage).OfType<RoomLandingPage>().FirstOrDefault()) != null, "the room's landing page");
			Assert.Equal("Classroom", room.Title);
			Directory.Delete(folder, true);
		}

		/// <summary>A printed QR code of the text (ZXing.Net's writer), as a PNG.</summary>
		static string QrPicture(string text, string path)
		{
			var data = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 4 } }.Write(text);
			using (var file = File.Create(path))
				new StbImageWriteSharp.ImageWriter().WritePng(data.Pixels, data.Width, data.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, file);
			return path;
		}
	}
}
