using System;
using System.Threading.Tasks;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// Reads QR codes with the camera. Each code read is handed to the parser; the first one it
	/// understands is raised with QRScanned (the parser's result) and the page stops reading. Codes
	/// it can't understand are reported and the page goes on reading. Closed is raised by the close
	/// button; the caller takes the page off the screen.
	/// </summary>
	public class ScanQRPage : ExtendedContentPage
	{
		public event EventHandler<object> QRScanned;

		public event EventHandler Closed;

		readonly Func<string, object> _parser;
		readonly QrScannerView _scanner;
		bool _scanned;
		bool _showingError;

		public ScanQRPage(Func<string, object> parser)
		{
			_parser = parser;
			Title = L.T("Scan QR code");
			BackgroundColor = Color.Black;

			_scanner = new QrScannerView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			_scanner.QrScanned += Scanner_QrScanned;

			var flash = new Button { Text = L.T("Flash"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			flash.Clicked += (s, e) => _scanner.TurnFlashOnOff();
			var close = new Button { Text = L.T("Close"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			close.Clicked += (s, e) => Closed?.Invoke(this, EventArgs.Empty);

			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto },
				},
			};
			grid.Children.Add(_scanner, 0, 0);
			grid.Children.Add(new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(16),
				Children = { close, flash },
			}, 0, 1);
			Content = grid;
		}

		/// <summary>
		/// Whether the app may use the camera (asked for when not decided yet).
		/// </summary>
		public static Task<bool> HasCameraPermission()
		{
			return DependencyServiceFactory.PhotoUtil.HasCameraPermission();
		}

		void Scanner_QrScanned(object sender, string text)
		{
			Device.BeginInvokeOnMainThread(() => OnCodeRead(text));
		}

		/// <summary>
		/// Hands a read code to the parser and raises QRScanned with what it makes of it.
		/// </summary>
		async void OnCodeRead(string text)
		{
			if (_scanned || _showingError)
			{
				return;
			}

			object result = null;
			try
			{
				result = _parser(text);
			}
			catch (Exception e)
			{
				CrashReporting.ReportError(e);
			}

			if (result == null)
			{
				_showingError = true;
				try
				{
					await DisplayAlert(L.T("Unknown QR code"), L.T("The QR code could not be read by the app."), L.T("OK"));
				}
				catch (Exception e)
				{
					// Nothing awaits this handler, so a failing alert must not end the app.
					CrashReporting.ReportError(e);
				}
				_showingError = false;
				return;
			}

			_scanned = true;
			QRScanned?.Invoke(this, result);
		}

		protected override bool OnBackButtonPressed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
			return true;
		}

		protected override void DisposePage()
		{
			_scanner.QrScanned -= Scanner_QrScanned;
			base.DisposePage();
		}
	}
}
