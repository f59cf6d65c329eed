using System;
using Common.Views;
using Field.Models;
using Field.Tests.CommonLibrary;
using Field.Views;
using Xunit;

namespace Field.Tests.Qr
{
	public class GenericQRParserTests
	{
		/// <summary>
		/// The More page's scan: the scanner page reads a code, hands it to the parser and raises
		/// what it made of it, once.
		/// </summary>
		[Fact]
		public void ScannedZoneCodeIsRaisedOnce()
		{
			TestAppSettings.Install();
			var page = new ScanQRPage(GenericQRParser.ParseQR);
			var scanned = new System.Collections.Generic.List<object>();
			page.QRScanned += (s, qr) => scanned.Add(qr);
			var scanner = Views.FormsTestPlatform.Find<Common.Controls.QrScannerView>(page);

			scanner.OnQrScanResult(scanner, "LandingPage|?12|?Zone|?North wing|?4|?7|?Z-1");
			// The page stops reading once a code is understood.
			scanner.OnQrScanResult(scanner, "LandingPage|?12|?Zone|?South wing|?4|?8|?Z-2");

			var zone = Assert.IsType<ZoneLandingPageQRObject>(Assert.Single(scanned));
			Assert.Equal(12, zone.ProjectID);
			Assert.Equal("North wing", zone.ZoneName);
			Assert.Equal(4, zone.ZoneLayerID);
			Assert.Equal(7, zone.ZoneDetailID);
			Assert.Equal("Z-1", zone.ZoneExternalID);
		}

		[Fact]
		public void RoomAndElementCodesGiveTheirItems()
		{
			var room = Assert.IsType<RoomLandingPageQRObject>(GenericQRParser.ParseQR("LandingPage|?12|?Room|?300|?R-101|?Room 101"));
			var element = Assert.IsType<ElementGroupLandingPageQRObject>(GenericQRParser.ParseQR("LandingPage|?13|?Element3D|?301|?E-9|?Door"));

			Assert.Equal((12, 300, "R-101", "Room 101"), (room.ProjectID, room.BuildingBaseID, room.RoomExternalID, room.RoomDisplayName));
			Assert.Equal((13, 301, "E-9", "Door"), (element.ProjectID, element.BuildingBaseID, element.ElementUniqueID, element.ElementName));
		}

		[Fact]
		public void UnknownLandingPageTypeThrows()
		{
			Assert.Throws<ArgumentException>(() => GenericQRParser.ParseQR("LandingPage|?12|?Spaceship|?300"));
		}

		[Theory]
		// Too few parts for a room.
		[InlineData("LandingPage|?12|?Room|?300", typeof(IndexOutOfRangeException))]
		// A project that is not a number.
		[InlineData("LandingPage|?x|?Zone|?North|?4|?7|?Z-1", typeof(FormatException))]
		public void MalformedLandingPageTextThrows(string text, Type exception)
		{
			Assert.Throws(exception, () => GenericQRParser.ParseQR(text));
		}

		[Theory]
		[InlineData("https://field.example.test/drawing/check?id=5", true)]
		[InlineData("no code of ours", false)]
		// A landing-page type with no page of its own falls through to the URL check.
		[InlineData("LandingPage|?12|?Asset2D|?300", false)]
		public void AnyOtherTextIsADrawingCheckOnlyWhenItIsAUrl(string text, bool isDrawing)
		{
			var qr = GenericQRParser.ParseQR(text);

			if (isDrawing)
				Assert.Equal(text, Assert.IsType<DrawingQRObject>(qr).DrawingCheckURL);
			else
				Assert.Null(qr);
		}
	}
}
