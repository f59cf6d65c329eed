using System.Collections.Generic;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// Shows a help text, and, when there is one, a button that opens the help document in the PDF
	/// viewer.
	/// </summary>
	public class HelpTextPopupPage : CalbedexPopup
	{
		/// <summary>
		/// A document that belongs to a help text.
		/// </summary>
		public class HelpDocument
		{
			public string FileName { get; }

			public string Url { get; }

			public HelpDocument(string fileName, string url)
			{
				FileName = fileName;
				Url = url;
			}
		}

		readonly Page _senderPage;
		readonly HelpDocument _document;

		public HelpTextPopupPage(Page senderPage, HelpDocument document, string description)
		{
			_senderPage = senderPage;
			_document = document;
			CloseWhenBackgroundIsClicked = true;
			TitleText = L.T("Help");
			MainContent = new ScrollView
			{
				Content = new Label { Text = description },
			};

			var buttons = new List<PopupButton>
			{
				new PopupButton
				{
					Title = L.T("Close"),
					ClickedCommand = new Command(async () => await PopupNavigation.Instance.RemovePageAsync(this)),
				},
			};
			if (document != null)
			{
				buttons.Add(new PopupButton
				{
					IsPrimary = true,
					Title = document.FileName ?? L.T("Open document"),
					ClickedCommand = new Command(OpenDocument),
				});
			}
			Buttons = buttons;
		}

		async void OpenDocument()
		{
			await PopupNavigation.Instance.RemovePageAsync(this);
			var page = PDFViewerPage.GetPage(_document.Url, _document.FileName, true);
			await _senderPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		/// <summary>
		/// Shows the help text (and its document, when given) over the sender page.
		/// </summary>
		public static void ShowHelpTextAndDocumentPage(Page senderPage, HelpDocument helpDocument, string description)
		{
			var popup = new HelpTextPopupPage(senderPage, helpDocument, description);
			Device.BeginInvokeOnMainThread(() => senderPage.Navigation.PushPopupAsyncFixed(popup));
		}
	}
}
