using System;
using RalsaRo.Geometry2D;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// Pans the map with one finger and zooms it with two, around the pinch centre. Disabled, it
    /// leaves the gestures to others (e.g. a measuring gizmo being dragged).
    /// </summary>
    public class TileMapTouchHandler
    {
        readonly TileMapView _view;

        public bool Disabled { get; set; }

        public TileMapTouchHandler(TileMapView view, MR.Gestures.ContentView gestureView)
        {
            _view = view;
            gestureView.Panning += (s, e) =>
            {
                if (!Disabled)
                {
                    Pan(e.DeltaDistance.X, e.DeltaDistance.Y);
                }
            };
            gestureView.Pinching += (s, e) =>
            {
                if (!Disabled)
                {
                    Pinch(e.DeltaScale, e.Center);
                }
            };
        }

        /// <summary>
        /// Moves the map with the finger: dx, dy in layout units.
        /// </summary>
        public void Pan(double dx, double dy)
        {
            var before = _view.PixelToMapSpace(new Xamarin.Forms.Point(0, 0));
            var after = _view.PixelToMapSpace(new Xamarin.Forms.Point(dx, dy));
            _view.Center -= after - before;
        }

        /// <summary>
        /// Zooms by scale, keeping the map point under center in place.
        /// </summary>
        public void Pinch(double scale, Xamarin.Forms.Point center)
        {
            if (scale <= 0 || double.IsNaN(scale))
            {
                return;
            }
            var anchor = _view.PixelToMapSpace(center);
            _view.ZoomLevel += Math.Log(scale, 2);
            var moved = _view.PixelToMapSpace(center);
            _view.Center += anchor - moved;
        }
    }
}
