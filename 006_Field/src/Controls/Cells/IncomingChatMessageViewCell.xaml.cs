/*
 * Opens a tapped attachment from an incoming chat message and shows the attachment list only when
 * the bound comment has files. A tap reads the activity file from the tapped grid's binding
 * context, builds its address, then picks a viewer by file type. Documents open in a modal PDF
 * viewer, photos and vectors in a modal gallery, and any other type is handed to the system
 * launcher. The gallery's close handler unsubscribes itself and pops the modal.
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
using Field.Utilities;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Cells
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class IncomingChatMessageViewCell : ActivityMessageViewCell
	{
		public IncomingChatMessageViewCell ()
		{
			InitializeComponent ();
		}

		async void Grid_OnTapped(object sender, TapEventArgs e)
		{
			var file = (sender as MR.Gestures.Grid)?.BindingContext as Service.APP_ActivityFile;
			// Taps on grids bound to anything other than an activity file are ignored.
			if (file == null) return;
			
			string url = FieldUtilities.GetURL(file.URL);

			var type = FileUtilities.GetFileType(file.FileName);

			if (type == FileType.Document)
			{
				await CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed (new ExtendedNavigationPage (PDFViewerPage.GetPage (url: url, fileName: file.FileName)), true);
				return;
			}

			if (type == FileType.Photo || type == FileType.Vector)
			{
				var galleryPage = new GalleryPage(url,
					new List<GalleryItem> { new GalleryItem(url, file.FileName) }, null, PageStyle.Modal, CloseStyle.Default);

				galleryPage.Closed += GalleryPage_CloseHandler;
				await CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed(galleryPage, true);

				return;
			}

			// If the file type is unknown, simply try to launch it
			try
			{
				await Launcher.OpenAsync(new Uri(url));
			}
			catch (Exception)
			{
				// The address could not be parsed or no app can open it; the tap is ignored.
			}
		}

		private void GalleryPage_CloseHandler (object sender, EventArgs e)
		{
			var galleryPage = sender as GalleryPage;
			galleryPage.Closed -= this.GalleryPage_CloseHandler;
			galleryPage.Navigation.PopModalAsyncFixed (true);
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();

			if (BindingContext is ChatListItem chatListItem) {
				// Set on each binding change, so a cell rebound to a comment without files hides
				// the list.
				AttachmentList.IsVisible = chatListItem.Comment.Files.Any ();
			}
		}
	}
}
