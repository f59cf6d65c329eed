/*
 * Runs the More tab's QR scan against the local server replacement: it opens the scanner, feeds it
 * a link to the project's first drawing and expects an up-to-date result popup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Service;
using Field.Tests.Files;
using Field.Utilities;
using Field.Views;
using Field.Views.Popups;
using Field.Tests.Server;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	/// <summary>
	/// Tests in this collection run one at a time, because they share the static popup stack.
	/// </summary>
	[Collection("PopupStack")]
	public class DrawingCheckTests
	{
		const int Project = 1002;

		/// <summary>
		/// Polls every 50 ms for up to ten seconds and throws a TimeoutException named after T if
		/// nothing turns up.
		/// </summary>
		static async Task<T> Until<T>(Func<T> find) where T : class
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			T found;
			while ((found = find()) == null && DateTime.UtcNow < deadline)
				await Task.Delay(50);
			return found ?? throw new TimeoutException(typeof(T).Name);
		}

		/// <summary>
		/// "Scan QR code" on the More tab: a drawing's code is a link, which the service checks; the answer tells
		/// whether the printed drawing is the latest (School Extension's own drawing, up to date).
		/// </summary>
		[Fact]
		public async Task ScannedDrawingCodeIsCheckedWithTheService()
		{
			using var app = new LocalServerApp();
			var tabs = await app.OpenProject(Project);
			var drawing = app.Server.Data.FindProject(Project).Drawings.First();
			var more = tabs.Children.Select(c => ((NavigationPage)c).RootPage).OfType<MorePage>().Single();
			// SendAppearing runs the page's appearing handling on the main thread before its table
			// is searched for the scan entry.
			app.OnMain(more.SendAppearing);

			var scan = more.Table.Items.SelectMany(s => s.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "Scan QR code");
			app.OnMain(scan.Clicked);
			var scanner = await Until(() => tabs.Navigation.ModalStack.OfType<ScanQRPage>().FirstOrDefault());
			app.OnMain(() => Views.FormsTestPlatform.Find<QrScannerView>(scanner).OnQrScanResult(null, "https://field.example.test/qr/drawing?code=" + drawing.AreaFileRevisionID));

			var result = await Until(() => PopupNavigation.Instance.PopupStack.OfType<ScanQRResultPopup>().FirstOrDefault());
			Assert.Equal("Up-to-date", result.TitleText);
			// The scanner has left the modal stack once the result shows, and popping every popup
			// leaves the stack empty for the next test.
			Assert.Empty(tabs.Navigation.ModalStack);
			await PopupNavigation.Instance.PopAllAsync(false);
		}
	}
}
