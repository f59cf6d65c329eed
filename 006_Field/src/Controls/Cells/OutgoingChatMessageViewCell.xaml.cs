/*
 * A chat message cell that opens a tapped attachment according to its file type and shows its
 * attachment list only when the bound message has files. PDFs open in a modal viewer page, and
 * images and videos open in a modal gallery. Any other type is handed to the platform launcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Controls.Cells
{
	public partial class OutgoingChatMessageViewCell : ActivityMessageViewCell
    {
		public OutgoingChatMessageViewCell()
		{
			InitializeComponent();
		}

		private async void Grid_OnTapped(object sender, TapEventArgs e)
		{
			MR.Gestures.Grid grid = sender as MR.Gestures.Grid;
			// Taps on a grid whose binding context is not an attachment file are ignored.
			if (!(grid?.BindingContext is APP_ActivityFile file))
			{
				return;
			}
				var url = file.URL.GetURL();
				switch (file.Extension.GetFileTypeFromExtension())
				{
					case FileType.PDF:
						await CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(PDFViewerPage.GetPage(url, file.FileName, true)));
						break;
					case FileType.ImageFile:
					case FileType.Video:
						var page = new GalleryPage(url, new List<GalleryItem> { new GalleryItem(url, file.FileName) });
						// The gallery closes itself through this handler, which pops the modal
						// page.
						page.Closed += GalleryPage_CloseHandler;
						await CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed(page);
						break;
					default:
						try
						{
							await Launcher.OpenAsync(new Uri(url));
						}
						catch (Exception)
						{
							// The address could not be parsed or no app can open it; the tap is ignored.
						}
						break;
				}
		}

		private void GalleryPage_CloseHandler(object sender, EventArgs e)
		{
			var page = (GalleryPage)sender;
			// The handler unsubscribes before popping, so it runs only once for each gallery page.
			page.Closed -= GalleryPage_CloseHandler;
			page.Navigation.PopModalAsyncFixed();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Any other binding context leaves the list's visibility as it was.
			if (BindingContext is ChatListItem chatListItem)
				AttachmentList.IsVisible = chatListItem.Comment.Files.Any();
		}
	}
}
