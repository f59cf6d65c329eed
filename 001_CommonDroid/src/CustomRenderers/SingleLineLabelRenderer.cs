/*
 * Keeps a label's native Android text view on a single line. The setting is applied when the
 * element is attached, and again after every LineBreakMode change so that it is the last setting
 * written.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.SingleLineLabel), typeof(Common.Droid.CustomRenderers.SingleLineLabelRenderer))]

namespace Common.Droid.CustomRenderers {

	public class SingleLineLabelRenderer : LabelRenderer {

		public SingleLineLabelRenderer() {}

		/// <summary>
		/// Constructor used by the Xamarin.Android runtime when wrapping an existing Java instance.
		/// </summary>
		public SingleLineLabelRenderer(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) {
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e) {
			base.OnElementChanged(e);
			RefreshSingleLineProperty();
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == nameof(Xamarin.Forms.Label.LineBreakMode)) {
				RefreshSingleLineProperty();
			}
		}

		private void RefreshSingleLineProperty() {
			Control?.SetSingleLine(true);
		}

	}
}
