/*
 * Hosts a QR scanner in a Xamarin.Forms QrScannerView on Android. The renderer creates one
 * low-quality QrScannerView_Android, forwards the element's flash toggle to it and passes its scan
 * results back to the element. The links are removed before rewiring and on dispose, and disposal
 * also stops the scanner.
 */
using Android.Content;
using Common.Controls;
using Common.Droid.Controls;
using Common.Droid.Controls.QrScanner;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.QrScannerView), typeof(Common.Droid.CustomRenderers.QrScannerViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class QrScannerViewRenderer : ViewRenderer<QrScannerView, QrScannerView_Android>
	{
		QrScannerView_Android CurrentControl;
		QrScannerView CurrentElement;
		bool IsDisposed;

		public QrScannerViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<QrScannerView> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				// Unsubscribes the previous element so flash toggles and scan results are not
				// delivered twice.
				Detach();
				CurrentElement = e.NewElement;
				if (Control == null)
				{
					// The native scanner is created only once per renderer, always at low image
					// quality.
					CurrentControl = new QrScannerView_Android(Context, Common.Models.ImageQuality.Low);
					SetNativeControl(CurrentControl);
				}

				CurrentElement.FlashOnOffHandler += CurrentControl.OnTurnFlashOnOff;
				CurrentControl.QrScanResult += CurrentElement.OnQrScanResult;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			// The flag means the unsubscribe and Stop run only once.
			IsDisposed = true;

			if (disposing)
			{
				Detach();
				((QrScannerView_Android)Control).Stop();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			// Both references must be set, because each link joins the element and the control.
			if (CurrentControl != null && CurrentElement != null)
			{
				CurrentElement.FlashOnOffHandler -= CurrentControl.OnTurnFlashOnOff;
				CurrentControl.QrScanResult -= CurrentElement.OnQrScanResult;
			}
		}
	}
}
