using System;
using System.Linq;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A dialog asking for one line of text. The callback gets what was entered, or null when the
	/// dialog was cancelled (Cancelled is raised then too). The platform's IAlertView shows it;
	/// without one the current page's prompt is used.
	/// </summary>
	public class TextAlert
	{
		readonly Action<TextAlertArgs> _callback;
		readonly Action _cancelled;

		public string Title { get; set; }

		public string Text { get; set; }

		public string Placeholder { get; set; }

		public int? MaximumLength { get; set; }

		public string PrimaryButton { get; set; } = L.T("OK");

		public string CancelButton { get; set; } = L.T("Cancel");

		/// <summary>
		/// Whether the platform dialog reports a cancel (it always ends in the callback here).
		/// </summary>
		public bool FireCallbackOnCancel { get; set; } = true;

		public TextAlert(string title, string text, int? maximumLength, Action<TextAlertArgs> callback, Action cancelled = null)
		{
			Title = title;
			Text = text;
			MaximumLength = maximumLength;
			_callback = callback;
			_cancelled = cancelled;
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		public void Display()
		{
			var alertView = DependencyService.Get<IAlertView>();
			if (alertView != null)
			{
				alertView.DisplayTextAlert(this);
				return;
			}

			Device.BeginInvokeOnMainThread(async () =>
			{
				var page = Application.Current?.MainPage;
				while (page?.Navigation?.ModalStack?.LastOrDefault() is Page modal && modal != page)
				{
					page = modal;
				}
				if (page == null)
				{
					OnClosed(new TextAlertArgs { Button = CancelButton });
					return;
				}
				var text = await page.DisplayPromptAsync(Title, null, PrimaryButton, CancelButton, Placeholder, MaximumLength ?? -1, Keyboard.Default, Text ?? "");
				OnClosed(text == null
					? new TextAlertArgs { Button = CancelButton }
					: new TextAlertArgs { Button = PrimaryButton, Text = text });
			});
		}

		/// <summary>
		/// The dialog was closed: the entered text goes to the callback, a cancel gives null.
		/// </summary>
		public void OnClosed(TextAlertArgs args)
		{
			if (args == null || args.Button == CancelButton)
			{
				_callback?.Invoke(null);
				_cancelled?.Invoke();
				return;
			}
			_callback?.Invoke(args);
		}
	}
}
