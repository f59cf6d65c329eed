// Stands in for Xamarin.Forms.Platform.Android.VisualElementTracker: follows an element's layout for its renderer.
using System;

namespace Xamarin.Forms.Platform.Android
{
	public class VisualElementTracker : IDisposable
	{
		public VisualElementTracker (IVisualElementRenderer renderer)
		{
			Renderer = renderer;
		}

		public IVisualElementRenderer Renderer { get; private set; }

		/// <summary>Lays the renderer's view out at the element's bounds, in pixels.</summary>
		public void UpdateLayout ()
		{
			var element = Renderer?.Element;
			var view = Renderer?.View;
			if (element == null || view == null)
				return;
			var density = view.Resources.DisplayMetrics.Density;
			var bounds = element.Bounds;
			var left = (int) Math.Round (bounds.X * density);
			var top = (int) Math.Round (bounds.Y * density);
			view.Layout (left, top, left + (int) Math.Round (bounds.Width * density), top + (int) Math.Round (bounds.Height * density));
		}

		public void Dispose () => Renderer = null;
	}
}
