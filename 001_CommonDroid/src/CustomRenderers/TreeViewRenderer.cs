/*
 * Lets the tree's ScrollDisabled property switch list scrolling off. While scrolling is disabled,
 * move touch events are swallowed and any gesture in progress is cancelled. Other touch events
 * still reach the list, so taps keep working.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.Tree.TreeView), typeof(Common.Droid.CustomRenderers.TreeViewRenderer))]

namespace Common.Droid.CustomRenderers {
	public class TreeViewRenderer : Xamarin.Forms.Platform.Android.ListViewRenderer {

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == "ScrollDisabled") {
				_isScrollingEnabled = !((Common.Controls.Tree.TreeView)sender).ScrollDisabled;
				if (!_isScrollingEnabled) {
					StopScrolling();
				}
			}
		}

		/// <summary>
		/// Returning true for Move marks the event handled without passing it to the list, so the
		/// list cannot scroll.
		/// </summary>
		public override bool DispatchTouchEvent(Android.Views.MotionEvent e) {
			if (_isScrollingEnabled) {
				return base.DispatchTouchEvent(e);
			} else {
				//Cancel touch events if we are not scrolling, seems to be the best when scrolling disabled
				return e.Action == Android.Views.MotionEventActions.Move || base.DispatchTouchEvent(e);
			}
		}

		private void StopScrolling() {
			if (Control != null) {
				// A synthetic Cancel event at time 0 and position 0,0 ends the current gesture;
				// Recycle returns it to the pool.
				var ev = Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Cancel, 0, 0, 0);
				Control.DispatchTouchEvent(ev);
				ev.Recycle();
			}
		}

		private bool _isScrollingEnabled = true;
	}
}
