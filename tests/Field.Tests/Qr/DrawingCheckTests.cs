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
using RalsaRo.Xml;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	[Collection("PopupStack")]
	public class DrawingCheckTests
	{
		const string DrawingUrl = "https://field.example.test/qr/drawing?code=AB12";

		static string Reply(XElement request)
		{
			if ((string)request.Attribute("Name") != "GetQRDrawingInfo")
				return "<Response Result=\"InvalidInput\" Message=\"unknown command\"/>";
			var info = new ResponseAPP_DrawingQRInfo
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_DrawingQRInfo { FileName = "A-101 Ground floor.pdf", IsLatest = false, LatestDrawingID = 9, ProjectID = 42, HasProjectAccess = true, LatestUploadDate = new DateTime(2026, 3, 4) },
			};
			return new XElement("Response", new XAttribute("Result", "Success"), new Serializer().Serialize("Value", info, info.GetType())).ToString(SaveOptions.DisableFormatting);
		}

		static async Task<T> Until<T>(Func<T> find) where T : class
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			T found;
			while ((found = find()) == null && DateTime.UtcNow < deadline)
				await Task.Delay(50);
			return found ?? throw new TimeoutException(typeof(T).Name);
		}

		/// <summary>
		/// "Scan QR code" on the More tab: a drawing's code is a link, which the service checks;
		/// the answer tells whether the printed drawing is the latest.
		/// </summary>
		[Fact]
		public async Task ScannedDrawingCodeIsCheckedWithTheService()
		{
			using var project = new TestProject(Reply);
			TestDevice.Register<IPhotoUtil>().Answers["HasCameraPermission"] = a => Task.FromResult(true);
			CalbedexUtil.AppRater = new FieldAppRater(new AppRaterData());
			var tabs = new ModulesTabbedPage(ModulesTabbedPage.FieldTab.Modules, project.Project, null);
			Application.Current.MainPage = tabs;
			var more = tabs.Children.Select(c => ((NavigationPage)c).RootPage).OfType<MorePage>().Single();
			more.SendAppearing();

			var scan = more.Table.Items.SelectMany(s => s.Children).OfType<NavigateFormEntry>().Single(e => e.Label == "Scan QR code");
			scan.Clicked();
			var scanner = await Until(() => tabs.Navigation.ModalStack.OfType<ScanQRPage>().FirstOrDefault());
			Views.FormsTestPlatform.Find<QrScannerView>(scanner).OnQrScanResult(null, DrawingUrl);

			var result = await Until(() => PopupNavigation.Instance.PopupStack.OfType<ScanQRResultPopup>().FirstOrDefault());
			var request = project.Server.Requests.Single(r => (string)r.Attribute("Name") == "GetQRDrawingInfo");
			Assert.Equal(DrawingUrl, new Serializer().Deserialize<string>(request.Elements("Argument").Single(a => (string)a.Attribute("Name") == "url")));
			Assert.Equal("Expired", result.TitleText);
			Assert.Empty(tabs.Navigation.ModalStack);
			await PopupNavigation.Instance.PopAllAsync(false);
		}
	}
}
