/*
 * Shows one report attachment as a tappable thumbnail and opens it in a viewer that depends on its
 * file type. The constructor with arguments loads the XAML and then configures the child controls,
 * binding the title label, icons and spinner to the thumbnail's ImageLoading state. A tap may
 * first ask which version of the file to show, then opens a PDF page, an image gallery, or the URL
 * itself. The gallery page is closed by a handler that detaches itself and pops the modal.
 */
using Common.Controls;
using Common.Converters;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Report
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AttachmentView : ContentView
	{
		public AttachmentView()
		{
		}

		public AttachmentView(ReportAttachment att, List<ReportAttachment> galleryImages, double downsampleHeight, string disposeTag)
		{
			InitializeComponent();
			SetupUI(att, galleryImages, downsampleHeight, disposeTag);
		}

		private void SetupUI(ReportAttachment att, List<ReportAttachment> galleryImages, double downsampleHeight, string disposeTag)
		{
			var fileType = FileUtilities.GetFileType(att.FileURL);
			var fileClass = FileUtilities.GetFileClass(fileType);
			// The choice between versions is offered only when the attachment is an IsBoxFile
			// attachment that also reports a new version.
			var newVersionAvailable = att.IsBoxFile && att.NewVersionAvailable;

			thumbnail.SourceUrl = att.ThumbnailURL;
			thumbnail.AutomationId = fileClass == FileClass.PDF ? "PDFThumbnail" : "ImageThumbnail";
			thumbnail.DownsampleHeight = downsampleHeight;
			thumbnail.DownsampleToViewSize = true;
			thumbnail.DisposeTag = disposeTag;

			if (!string.IsNullOrWhiteSpace(att.Title))
			{
				label.Text = att.Title;
				// The binding context is the thumbnail, so "ImageLoading" resolves on it, and the
				// negation hides the title while the image loads and shows it once loading ends.
				label.SetBinding(IsVisibleProperty, "ImageLoading", converter: new NegateBooleanConverter());
				label.BindingContext = thumbnail;
			}

			indicator.SetBinding(ActivityIndicator.IsRunningProperty, "ImageLoading");
			indicator.BindingContext = thumbnail;

			if (fileClass != FileClass.Image)
			{
				fileTypeIcon.Source = FileUtilities.GetFileIcon(fileType);
				fileTypeIcon.SetBinding(IsVisibleProperty, "ImageLoading", converter: new NegateBooleanConverter());
				fileTypeIcon.BindingContext = thumbnail;
				fileTypeIcon.IsVisible = true;
			}
			if (newVersionAvailable)
			{
				newVersionIcon.SetBinding(IsVisibleProperty, "ImageLoading", converter: new NegateBooleanConverter());
				newVersionIcon.BindingContext = thumbnail;
				newVersionIcon.IsVisible = true;
			}

			// Pressing dims the grid to 60% opacity and releasing restores it, giving touch
			// feedback.
			grid.DownCommand = new ClickCommand(() =>
			{
				grid.Opacity = .6;
			});
			grid.UpCommand = new ClickCommand(() =>
			{
				grid.Opacity = 1;
			});
			grid.TappingCommand = new ClickCommand(async () =>
			{
				var useLatest = false;

				if (newVersionAvailable)
				{
					var latest = L.T("Show latest");
					var original = L.T("Show original");
					var cancel = L.T("Cancel");
					var choice = await Application.Current.MainPage.DisplayActionSheet(L.T("There is a newer version of this file"), cancel, null, latest, original);
					// A null result means the sheet was dismissed, and in that case, as with
					// Cancel, nothing is opened.
					if (choice == null || choice == cancel)
					{
						return;
					}
					useLatest = choice == latest;
				}

				var fileURL = useLatest ? att.NewVersionFileURL : att.FileURL;

				if (fileType == FileType.PDF)
				{
					await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(PDFViewerPage.GetPage(fileURL, att.Title, true)));
				}
				else if (fileType == FileType.Image || fileType == FileType.AnimatedImage)
				{
					List<GalleryItem > galleryItems;
					// The latest version is shown alone because the gallery items are built from
					// the original URLs of the other attachments.
					if (useLatest)
					{
						galleryItems = new List<GalleryItem> { new GalleryItem(fileURL, att.Title) };
					}
					else
					{
						galleryItems = GetGalleryItems(galleryImages);
					}
					var page = new Common.Views.GalleryPage(fileURL, galleryItems);
					page.Closed += GalleryPage_CloseHandler;
					await Navigation.PushModalAsyncFixed(page);
				}
				else
				{
					// Any type that is neither a PDF nor an image is handed to OpenUrl.
					Common.Utilities.UrlUtilities.OpenUrl(fileURL);
				}
			});
		}

		void GalleryPage_CloseHandler(object sender, EventArgs e)
		{
			var page = (Common.Views.GalleryPage)sender;
			// Detaching the handler before popping stops this view from handling that page's
			// Closed event again.
			page.Closed -= GalleryPage_CloseHandler;
			page.Navigation.PopModalAsyncFixed();
		}

		static List<GalleryItem> GetGalleryItems(List<ReportAttachment> galleryImages)
		{
			// Only attachments whose URL classifies as an image are kept, so three attachments
			// that include one PDF give a gallery of two items.
			return galleryImages.Where(x => FileUtilities.GetFileClass(x.FileURL) == FileClass.Image).Select(x => new GalleryItem(x.FileURL, x.Title)).ToList();
		}
	}
}
