using System;
using System.IO;
using System.Threading.Tasks;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// Shows a PDF document. The view model gets the file (from a URL, or from a function that makes
	/// the URL, such as a print request) when the page first appears; until then, and when it fails,
	/// the page shows its status. A modal page has a close button.
	/// </summary>
	public class PDFViewerPage : ExtendedContentPage
	{
		public PDFViewerViewModel ViewModel { get; }

		readonly bool _modal;
		readonly ContentView _viewerHost;
		SfPdfViewer _viewer;
		bool _loaded;

		public PDFViewerPage(PDFViewerViewModel viewModel, bool modal = false, ToolbarItem toolbarItem = null)
		{
			ViewModel = viewModel;
			_modal = modal;
			this.SetViewModel(viewModel);
			this.SetBinding(TitleProperty, nameof(PDFViewerViewModel.PageTitle));

			_viewerHost = new ContentView();
			var grid = new Grid();
			grid.Children.Add(_viewerHost);
			grid.Children.Add(SelectItemPage.CreateStatusView());
			Content = grid;

			if (modal)
			{
				ToolbarItems.Add(new ToolbarItem
				{
					Text = L.T("Close"),
					Order = ToolbarItemOrder.Primary,
					Priority = 0,
					Command = new Command(async () => await Navigation.PopModalAsyncFixed()),
				});
			}
			if (toolbarItem != null)
			{
				ToolbarItems.Add(toolbarItem);
			}

			ViewModel.FileReady += ViewModel_FileReady;
		}

		/// <summary>
		/// A viewer page for a document at a URL (or local path).
		/// </summary>
		public static PDFViewerPage GetPage(string url, string fileName, bool modal = false)
		{
			return new PDFViewerPage(new PDFViewerViewModel(url, fileName), modal);
		}

		/// <summary>
		/// A viewer page for a document whose URL is made when the page is shown (e.g. printed by the
		/// server).
		/// </summary>
		public static PDFViewerPage GetPage(Func<Task<string>> getUrl, string fileName, bool modal = false)
		{
			return new PDFViewerPage(new PDFViewerViewModel(getUrl, fileName), modal);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (!_loaded)
			{
				_loaded = true;
				ViewModel.Update();
			}
		}

		void ViewModel_FileReady(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => ShowDocument(ViewModel.FilePath));
		}

		/// <summary>
		/// Puts the document into the viewer.
		/// </summary>
		void ShowDocument(string filePath)
		{
			_viewer?.Unload();
			_viewer = new SfPdfViewer
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsTextSelectionEnabled = false,
				AnnotationMode = AnnotationMode.None,
				BookmarkPaneVisible = false,
			};
			_viewer.InputFileStream = new MemoryStream(File.ReadAllBytes(filePath));
			_viewerHost.Content = _viewer;
		}

		protected override void DisposePage()
		{
			ViewModel.FileReady -= ViewModel_FileReady;
			_viewer?.Unload();
			_viewerHost.Content = null;
			ViewModel.Dispose();
			base.DisposePage();
		}
	}
}
