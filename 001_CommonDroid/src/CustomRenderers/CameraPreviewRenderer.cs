/*
 * Shows a camera preview inside a Xamarin.Forms CameraPreview on Android. The renderer builds one
 * CameraPreview_Android and links it to the element in both directions: the element's flash and
 * take-photo events go to the control, and the surface's PhotoSaved goes back to the element. The
 * control stacks the preview surface, a black scrim that masks the longer sides down to a centred
 * square, a fading zoom label and a black overlay that flashes on capture. Detach runs before a
 * new element is wired and again on dispose, so handlers are never added twice and the preview is
 * stopped.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Common.Models;
using Common.Utilities;
using Java.Lang;
using Math = System.Math;
using TextView = Android.Widget.TextView;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.CameraPreview), typeof(Common.Droid.CustomRenderers.CameraPreviewRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CameraPreviewRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<CameraPreview, CameraPreview_Android>
	{
		bool IsDisposed;
		CameraPreview_Android CurrentControl;
		CameraPreview CurrentElement;

		public CameraPreviewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<CameraPreview> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				// Clears the previous element's subscriptions before new ones are added. Detach
				// does nothing until both a control and an element have been set.
				Detach();
				CurrentElement = e.NewElement;
				if (Control == null)
				{
					// The native control is built only once per renderer, using the image quality
					// of the first element it receives.
					CurrentControl = new CameraPreview_Android(Context, e.NewElement.ImageQuality);
					SetNativeControl(CurrentControl);
				}

				CurrentElement.FlashOnOffHandler += CurrentControl.OnTurnFlashOnOff;
				CurrentElement.TakePhotoHandler += CurrentControl.OnTakePhoto;
				CurrentControl.Preview.PhotoSaved += CurrentElement.OnPhotoSaved;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The flag turns any later Dispose call into a no-op, so Detach and base disposal each
			// run only once.
			if (IsDisposed)
			{
				return;
			}

			IsDisposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			if (CurrentControl != null && CurrentElement != null)
			{
				CurrentControl.Preview.PhotoSaved -= CurrentElement.OnPhotoSaved;
				// Stops the preview whenever an element is replaced or the renderer is disposed.
				CurrentControl.Stop();
				CurrentElement.FlashOnOffHandler -= CurrentControl.OnTurnFlashOnOff;
				CurrentElement.TakePhotoHandler -= CurrentControl.OnTakePhoto;
			}
		}
	}

	public class CameraPreview_Android : FrameLayout
	{
		public CameraPreviewSurface Preview;
		CameraScrimView ScrimView;
		View ScreenFlashView;
		TextView ZoomLabel;

		public CameraPreview_Android(Context context, ImageQuality imageQuality) : base(context)
		{
			init(imageQuality);
		}

		public CameraPreview_Android(Context context, ImageQuality imageQuality, IAttributeSet attrs) : base(context, attrs)
		{
			init(imageQuality);
		}

		public CameraPreview_Android(Context context, ImageQuality imageQuality, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init(imageQuality);
		}

		void init(ImageQuality imageQuality)
		{
			// Inflates the layout into this frame. The preview goes in at index 0 of
			// surface_container, so other views in that container draw above it.
			Inflate(Context, Resource.Layout.camera_preview, this);

			SetBackgroundColor(CalbedexColors.Black.ToAndroid());

			RelativeLayout surfaceContainer = FindViewById<RelativeLayout>(Resource.Id.surface_container);

			Preview = new CameraPreviewSurface(Context, false, imageQuality);
			Preview.ZoomChanged += Preview_OnZoomChanged;

			Preview.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			surfaceContainer.AddView(Preview, 0);

			ScrimView = new CameraScrimView(Context);
			ScrimView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			// The scrim and then the zoom label are added after the inflated layout, so both draw
			// over the preview and the label is on top.
			AddView(ScrimView);

			ZoomLabel = new TextView(Context);
			ZoomLabel.SetTextColor(CalbedexColors.White.ToAndroid());
			ZoomLabel.SetTextSize(ComplexUnitType.Sp, 18);
			ZoomLabel.SetBackgroundColor(Color.Transparent);
			ZoomLabel.Alpha = 0f;
			ZoomLabel.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
			{
				Gravity = GravityFlags.Center
			};
			AddView(ZoomLabel);
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			// For a 1080×1920 view this is |1080−1920|/2 = 420, so the scrim draws 420 px bars at
			// the top and bottom and leaves a 1080×1080 square in the middle.
			ScrimView.ScrimSize = Math.Abs(w - h) / 2;
			HideZoomLabel();
		}

		public void OnTakePhoto(object sender, EventArgs e)
		{
			// FlashScreen is passed to the surface's TakePicture as a callback.
			Preview?.TakePicture(FlashScreen);
		}

		public void OnTurnFlashOnOff(object sender, EventArgs e)
		{
			Preview?.ToggleFlash();
		}

		public void Stop()
		{
			Preview?.Stop();
		}

		void FlashScreen()
		{
			// The overlay is created on first use and added last, so it covers every other child.
			if (ScreenFlashView == null)
			{
				ScreenFlashView = new View(Context) { Clickable = false };
				ScreenFlashView.SetBackgroundColor(CalbedexColors.Black.ToAndroid());
				AddView(ScreenFlashView);
			}
			ScreenFlashView.Alpha = 0f;
			// Fades the overlay to opaque black over 100 ms, then back to clear over another 100
			// ms.
			ScreenFlashView.Animate().Alpha(1f).SetDuration(100).WithEndAction(new Runnable(() => ScreenFlashView.Animate().Alpha(0f).SetDuration(100))).Start();
		}

		void Preview_OnZoomChanged(object sender, float zoomFactor)
		{
			ShowZoomLabel(zoomFactor);
		}

		void ShowZoomLabel(float zoomFactor)
		{
			var layoutParams = (LayoutParams)ZoomLabel.LayoutParameters;
			// With centre gravity, the top margin moves the label down from the middle by half the
			// shorter side minus its own height. For example, 1080 wide and a 50 px label give
			// 540−50 = 490 px.
			layoutParams.TopMargin = Math.Min(Height, Width) / 2 - ZoomLabel.Height;
			ZoomLabel.LayoutParameters = layoutParams;
			// Always formats with one decimal and a point, whatever the locale: 2.0f gives "x2.0"
			// and 1.5f gives "x1.5".
			var zoomFactorStr = $"x{zoomFactor.ToString("0.0", new NumberFormatInfo { NumberDecimalSeparator = "." })}";

			ZoomLabel.SetText(zoomFactorStr, TextView.BufferType.Normal);
			ZoomLabel.ClearAnimation();
			// Resets the label to fully visible, so each new zoom event restarts the full cycle:
			// 1000 ms visible, then a 500 ms fade.
			ZoomLabel.Alpha = 1f;
			ZoomLabel.Animate().Alpha(0f).SetStartDelay(1000).SetDuration(500);
		}

		void HideZoomLabel()
		{
			ZoomLabel.ClearAnimation();
			ZoomLabel.Alpha = 0f;
		}
	}

	public class CameraScrimView : View
	{
		private Paint paint;
		private int scrimSize;

		public int ScrimSize
		{
			get { return scrimSize; }
			set
			{
				scrimSize = value;
				// Redraws the bars as soon as the size changes.
				Invalidate();
			}
		}

		public CameraScrimView(Context context) : base(context)
		{
			paint = new Paint();
			paint.AntiAlias = true;
			paint.Dither = true;
			paint.Color = CalbedexColors.Black.ToAndroid();
			paint.SetStyle(Paint.Style.Fill);
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// In portrait the bars cover the top and bottom; in landscape they cover the left and
			// right, so the unmasked area is a centred square either way.
			if (Height > Width)
			{
				canvas.DrawRect(0, 0, Width, ScrimSize, paint);
				canvas.DrawRect(0, Height - scrimSize, Width, Height, paint);
			}
			else
			{
				canvas.DrawRect(0, 0, ScrimSize, Height, paint);
				canvas.DrawRect(Width - ScrimSize, 0, Width, Height, paint);
			}
		}
	}
}
