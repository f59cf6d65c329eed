/*
 * A draggable handle on a DrawingTileMapView, driven by touch events from a gesture view. A
 * one-finger press on the handle starts a move. Panning then shifts Position by the pan delta, and
 * lifting the finger reports Add. Each event goes to the callback as a GizmoAction. Other touches
 * report None or set RetakeScreenShot.
 */
using Xamarin.Forms;
using MR.Gestures;
using Common.Resources;
using RalsaRo.Geometry2D;

namespace Field.Controls
{
    class Measure2DGizmo
	{
		private DrawingTileMapView tileView;
		public bool IsVisible = false;
		public bool RetakeScreenShot = false;

		//SharedCoordinate space
		public Double2 Position { get; set; }
		/// <summary>
		/// The handle sits above Position by twice the height of the Above spot in map space. A
		/// spot height of 10 puts it 20 units up, at negative Y.
		/// </summary>
		public Double2 HandlePosition => Position + GetHandleOffset();
		public bool ActiveTouchMovement { get; private set; } = false;

		private System.Action<Measure2DGizmo, GizmoAction> handler;

		public Measure2DGizmo(DrawingTileMapView tileView, MR.Gestures.ContentView view, System.Action<Measure2DGizmo, GizmoAction> moved)
		{
			handler = moved;
			this.tileView = tileView;

			view.Down += (o, e) =>
			{
				// While a drag is active, an extra finger landing is ignored, so the move is not
				// cancelled.
				if (ActiveTouchMovement && e.NumberOfTouches > 1) return;

				ActiveTouchMovement = false;

				if (e.NumberOfTouches != 1)
				{
					handler(this, GizmoAction.None);
					return;
				}

				if (Intersect(e.Center))
				{
					ActiveTouchMovement = true;
					handler(this, GizmoAction.StartMove);
				}
			};

			view.Up += (o, e) =>
			{
				if (ActiveTouchMovement && e.NumberOfTouches == 1)
				{
					ActiveTouchMovement = false;
					handler(this, GizmoAction.Add);
				}
				else
				{
					handler(this, GizmoAction.None);
				}
			};

			view.Panning += (o, e) =>
			{
				if (ActiveTouchMovement)
				{
					Move(new Double2(e.DeltaDistance.X, e.DeltaDistance.Y));
					handler(this, GizmoAction.Move);
				}
				else
				{
					// A pan that isn't dragging the gizmo only sets RetakeScreenShot for the owner
					// to read.
					RetakeScreenShot = true;
				}
			};

			view.Pinching += (o, e) => 
			{
				if (IsVisible)
				{
					handler(this, GizmoAction.None);
					RetakeScreenShot = true; 
				}
			};
		}

		public enum GizmoAction
		{
			Add,
			None,
			Move,
			StartMove
		}

		private Double2 GetHandleOffset()
		{
			Double2 spotSize = tileView.SpotSizeInMapSpace(ResourceManager.Type.Above);
			return new Double2(0, -2 * spotSize.Y);
		}

		private void Move(Double2 offset)
		{
			// The delta is scaled by PixelScale and added to Position's canvas-space location, and
			// the sum is mapped back to map space.
			offset *= tileView.PixelScale();
			Position = tileView.CanvasToMapSpace(tileView.MapToCanvasSpace(Position) + offset);
		}

		//p in renderer coordinate space
		private bool Intersect(Xamarin.Forms.Point p)
		{
			Double2 spotSize = tileView.SpotSizeInMapSpace(ResourceManager.Type.Spot);
			Double2 dot = HandlePosition;
			Double2 min = dot - spotSize * 0.5;
			Double2 max = dot + spotSize * 0.5;

			Double2 pos = tileView.PixelToMapSpace(p);

			// The comparisons are strict, so a touch exactly on the edge of the Spot-sized box
			// centred on HandlePosition is not a hit.
			return pos.X > min.X && pos.X < max.X && pos.Y > min.Y && pos.Y < max.Y;
		}
    }
}
