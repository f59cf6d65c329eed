/*
 * Drives picker pages through the test platform's Find and simulated taps. A tree page reports the
 * tapped selectable node, and the scan page raises QRScanned only for the first code its parser
 * accepts.
 */
using System.Collections.Generic;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Tree;
using Common.Models;
using Common.Views;
using Xunit;

namespace Field.Tests.Views
{
	public class PickerPageTests
	{
		public PickerPageTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public void TreePageReturnsTheTappedSelectableNode()
		{
			var folder = new ExtendedTreeNode { Title = "Folder", IsSelectable = true };
			var other = new ExtendedTreeNode { Title = "Other", IsSelectable = true };
			var page = new SelectItemTreePage("Select", new List<ExtendedTreeNode> { other, folder },
				new SelectItemTreePageConfiguration { PresentationStyle = PresentationStyle.Popup });
			List<ExtendedTreeNode> selected = null;
			page.ItemsSelected += (s, nodes) => selected = nodes;

			// Row 1 is Folder, because the rows follow the order of the given list.
			FormsTestPlatform.Find<TreeView>(page).NotifyRowTapped(1);

			Assert.Equal(new[] { folder }, selected);
		}

		[Fact]
		public void ScanPageRaisesTheFirstCodeItsParserUnderstandsOnce()
		{
			var page = new ScanQRPage(text => text.StartsWith("LandingPage") ? text.Split('?')[1] : null);
			var scanned = new List<object>();
			page.QRScanned += (s, result) => scanned.Add(result);
			var scanner = FormsTestPlatform.Find<QrScannerView>(page);

			scanner.OnQrScanResult(null, "LandingPage|?12");
			// A second accepted code is ignored, so only 12 is raised.
			scanner.OnQrScanResult(null, "LandingPage|?13");

			Assert.Equal(new object[] { "12" }, scanned);
		}
	}
}
