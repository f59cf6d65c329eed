/*
 * Android view that hosts a full-size camera preview and turns its frames into QR scan results.
 * Each preview frame is handed to a QrAnalyzer, and any code the analyzer finds is raised again as
 * QrScanResult with this view as the sender. Stop and OnTurnFlashOnOff only forward to the
 * preview.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Droid.Controls.QrScanner;
using Common.Models;
using Common.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls
{
	public class QrScannerView_Android : FrameLayout
	{
		QrAnalyzer Analyzer;
		public CameraPreviewSurface Preview;
		public event EventHandler<string> QrScanResult;

		public QrScannerView_Android(Context context, ImageQuality imageQuality) : base(context)
		{
			Init(imageQuality);
		}

		public QrScannerView_Android(Context context, IAttributeSet attrs, ImageQuality imageQuality) : base(context, attrs)
		{
			Init(imageQuality);
		}

		public QrScannerView_Android(Context context, IAttributeSet attrs, int defStyleAttr, ImageQuality imageQuality) : base(context, attrs, defStyleAttr)
		{
			Init(imageQuality);
		}

		private void Init(ImageQuality imageQuality)
		{
			SetBackgroundColor(CalbedexColors.Black.ToAndroid());

			var container = new RelativeLayout(Context)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
			};

			AddView(container);

			// The preview must exist before the analyzer, because the analyzer's constructor reads
			// the preview's camera parameters.
			Preview = new CameraPreviewSurface(this.Context, true, imageQuality);
			Preview.PreviewFrameReady += OnPreviewFrameReady;
			Preview.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			// Index 0 places the preview beneath any other child of the container.
			container.AddView(Preview, 0);
			
			Analyzer = new QrAnalyzer(Preview);
			Analyzer.QrCodeFound += QrCodeFound;
		}

		void QrCodeFound(object sender, string result)
		{
			// Raised on the analyzer's background thread, so subscribers that update the UI must
			// switch to the main thread.
			QrScanResult?.Invoke(this, result);
		}

		void OnPreviewFrameReady(object sender, ApxLabs.FastAndroidCamera.FastJavaByteArray e)
		{
			// Every frame is forwarded; throttling and skipping happen inside the analyzer.
			Analyzer.HandleOnPreviewFrameReady(e);
		}


		public void Stop()
		{
			Preview?.Stop();
		}

		public void OnTurnFlashOnOff(object sender, EventArgs e)
		{
			Preview?.ToggleFlash();
		}
	}
}
