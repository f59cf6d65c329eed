/*
 * Lets a CustomListView ask the native Android ListView to jump to a row. The renderer subscribes
 * to the element's ScrollToRowEvent and turns each request into SetSelection. It unsubscribes
 * before resubscribing and on dispose.
 */
using System;
using Android.Content;
using Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.CustomListView), typeof(Common.Droid.CustomRenderers.CustomListViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomListViewRenderer : ListViewRenderer
	{
		bool IsDisposed;
		CustomListView CurrentElement;

		public CustomListViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				// Unsubscribes from the previous element, so each scroll request is handled only
				// once.
				Detach();

				CurrentElement = e.NewElement as CustomListView;
				CurrentElement.ScrollToRowEvent += OnScrollToRowEvent;
			}
		}

		private void OnScrollToRowEvent(object sender, int itemIndex)
		{
		    if (Control == null)
		        return;

            // The selected position is the requested index plus one, capped at the adapter count.
            // For example, index 4 selects position 5, but with 3 items index 5 selects position
            // 3.
            Control.SetSelection(Math.Min(itemIndex + 1, Control.Adapter.Count));
		}

	    protected override void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			// The flag means the handler is removed and base disposal runs only once.
			IsDisposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			if (CurrentElement != null)
			{
				CurrentElement.ScrollToRowEvent -= OnScrollToRowEvent;
			}
		}
	}
}
