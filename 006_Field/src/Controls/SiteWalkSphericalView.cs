using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Utilities;
using Field.ViewModels;
using MR.Gestures;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Controls
{
	public class SiteWalkSphericalView : SphericalView
	{
		public static double CameraElevation = 1.93; //meters
		private static int AnimationDurationMS = 1500; //ms
		private static int SphereScaleMultiplier = 4; //arbitrary value. Currently, we want a fixed amount of pixels, in relation to the distance between the spheres, that the closest sphere is rendered in

		public event EventHandler<SiteWalkPathPoint> DispatchPointClicked; //Used to set to this image in the minimap if the BIM engine is not loaded
		public event EventHandler<TapEventArgs> RenderViewTapped;
		public event EventHandler<SiteWalkPathPoint> HasAnimatedToUntexturedPoint;
			
		public event EventHandler<SiteWalkPathPoint> HasRenderedAndAnimated;

		private List<SiteWalkPathPoint> VisibleSiteWalkPoints;

		private MovementAnimation CurrentAnimation;

		/// <summary>
		/// A finished animation counts as HasAnimated, not IsAnimating, until the swap sets it to
		/// null.
		/// </summary>
		public bool IsAnimating => CurrentAnimation != null && !CurrentAnimation.IsMovementDone();
		private bool HasAnimated => CurrentAnimation != null && CurrentAnimation.IsMovementDone();

		//The previous and the next sphere
		private TexturedSphere NextSphere;

		private TexturedSphere CurrentSphere;

		//Used to avoid overhead of calling dispose
		private bool SwitchToNextSphere;

		//Position from which the scene will be rendered from
		//If the animation has ended it will be elevated to the camera height, if not, when the user is standing still
		//Will be equal to the spheres position
		private Double3 CameraPosition
		{
			get
			{
				var position = CurrentSphere?.Position ?? Double3.Zero;
				// During and after a move, the camera follows the animated position, raised to
				// CameraElevation.
				if (IsAnimating || HasAnimated)
					position = ElevateToCameraHeight(CurrentAnimation.GetCurrentPosition());
				return position;
			}
		}

		//Used to verify if the user has tapped the render area or not
		private const double MinimumPointClickDistance = 0.2; 

		public SiteWalkSphericalView()
		{
			controller.HeadingOffset = -Math.PI / 2;
			rendererView.Tapped += RendererViewOnTapped;
		}

		public (double, double) GetSize()
		{
			return (rendererView.Width, rendererView.Height);
		}

		//We don't recive taps on the spheres via the GestureView, since the touch region is bigger than the points rendered.
		//Instead, we use project the points and see which point has the closest distance to the tap, with a maximum.
		private void RendererViewOnTapped(object sender, TapEventArgs e)
		{
			//Convert coordinates in GestureView-space, to clipspace
			var tappedCoordinates = new Double2(
				e.Center.X * 2 / rendererView.Width - 1,
				1 - e.Center.Y * 2 / rendererView.Height);

			var closestdistance = double.MaxValue;
			SiteWalkPathPoint closestPoint = null;

			//We need to know the distance from the tap position, to the actual point
			//To do this, we project all of the points into clipspace, and we then calculate their distance
			foreach (var point in VisibleSiteWalkPoints ?? new List<SiteWalkPathPoint>())
			{
				//Project each point in space
				var projectedPoint = GetCurrentViewProjection(CameraPosition).Transform(new Double4(point.Point.XYZ, 1.0)); //In clipspace
				// Dividing by W gives normalized device coordinates in -1..1, the same space the
				// tap was converted into, so the two can be compared directly.
				var projectedCoordinates = new Double2(projectedPoint.X / projectedPoint.W, projectedPoint.Y / projectedPoint.W);

				//Get the distance between the tapped coordinates, and the projected coordinates in clipspace
				var distance = tappedCoordinates.Dist(projectedCoordinates);

				if (distance < closestdistance)
				{
					closestdistance = distance;
					closestPoint = point;
				}
			}

			//Nothing is close to the point that we tapped. Propagate the event.
			if (closestdistance >= MinimumPointClickDistance)
			{
				// The sender is passed as null, as with the other events of this view.
				RenderViewTapped?.Invoke(null, e);
				return;
			}

			PointClickedInScene(closestPoint);
		}

		private void PointClickedInScene(SiteWalkPathPoint point)
		{
			BeginAnimatingToPoint(point);
			DispatchPointClicked?.Invoke(null, point);
		}

		public void BeginAnimatingToPoint(SiteWalkPathPoint point)
		{
			if (NextSphere != CurrentSphere)
				NextSphere?.Dispose();
			NextSphere = new TexturedSphere(point, true);
			// Example: spheres 3 m apart give a scale of 12; at 0.1 m apart, 0.4 is raised to the
			// minimum of 1. CurrentSphere must already be set, or this line throws.
			NextSphere.Scale = Math.Max(1, CurrentSphere.Position.Dist(NextSphere.Position) * SphereScaleMultiplier);
			// Both spheres get the same scale so the crossfade between them lines up.
			CurrentSphere.Scale = NextSphere.Scale;
			CurrentAnimation = CurrentSphere.AnimateToSphere(NextSphere, AnimationDurationMS);

			RequestRefresh();
		}

		//Called by the isomap rendering algorithm to make sure that we know what points are visible
		//Also, sets the sphere texture if it is ready yet
		public void SiteWalkPointLoaded(SiteWalkTexturedPoint point)
		{
			VisibleSiteWalkPoints = point.VisiblePathPoints;
			
			//Check to see if we can reuse previous spheres
			TexturedSphere sphereToUse = null;
			var switchSphere = true;
			// The null check stops a match when NextSphere is null and the loaded ID is also null.
			if (point.Point.LocationPointID == NextSphere?.SiteWalkPoint.LocationPointID && NextSphere != null)
			{
				sphereToUse = NextSphere;
			}
			else if (point.Point.LocationPointID == CurrentSphere?.SiteWalkPoint.LocationPointID && CurrentSphere != null)
			{
				HasRenderedAndAnimated?.Invoke(null, point.Point);
				sphereToUse = CurrentSphere;
			}
			else
			{
				switchSphere = false;
			}
			
			// When a known sphere is reused and a current sphere exists, nothing is disposed or
			// reassigned; only its texture and orientation are updated.
			if (CurrentSphere == null || !switchSphere)
			{
				if (sphereToUse == null)
					sphereToUse = new TexturedSphere(point.Point, true);

				//If we couldn't use the sphere already created, clean up to avoid overuse of memory
				if (!switchSphere)
				{
					if (!IsAnimating)
						CurrentSphere?.Dispose();
					NextSphere?.Dispose();
				}

				//This could be the last used sphere. Then, use it as the current sphere
				//Just quickly change it to the next sphere, because then we avoid animating to the previously used sphere
				if (IsAnimating)
					NextSphere = sphereToUse;
				else
					CurrentSphere = sphereToUse;
			}

			//Add render and update orientation
			if (sphereToUse != null)
			{
				sphereToUse.Orientation = point.Orientation;
				// A new Guid gives each texture a distinct name, so reloading a point never reuses
				// an earlier name.
				sphereToUse.Texture = Renderer.CreateTexture(point.TextureStream, Guid.NewGuid() + ".jpg");
			}

			RequestRefresh();
			ControllerDirectionChanged?.Invoke(null, controller.GetViewDirection());
		}

		public new void Dispose()
		{
			rendererView.Tapped -= RendererViewOnTapped;
			CurrentSphere?.Dispose();
			NextSphere?.Dispose();
			base.Dispose();
		}

		protected override void OnDisplay(Rectangle rect)
		{
			if (Renderer == null || connectionFailed)
				return;

			controller.ScreenResolution = new Double2(rect.Width, rect.Height);

			//Animation progress, and the position from which the spheres will be rendered from
			var progress = 1 - CurrentAnimation?.GetCurrentProgress();
			// With no animation, progress is null, so the current sphere is fully shown (1) and
			// the next is hidden (0). At animation progress 0.25 the current sphere gets 0.75 and
			// the next gets 0.25.
			var currentSphereProgress = progress ?? 1;
			var nextSphereProgress = 1 - currentSphereProgress;

			if (NextSphere?.ReadySet != null)
				nextSphereProgress = CurrentAnimation?.GetCurrentProgress(NextSphere.ReadySet + TimeSpan.FromMilliseconds(1000)) ?? nextSphereProgress;

			// The disks are drawn from the origin, with each point shifted by the camera position.
			var viewProj = GetCurrentViewProjection(Double3.Zero);
			lock (rendererView)
			{
				ClearScene(FieldColors.SiteWalkViewerRenderBackgroundColor);

				// After the move ends, only the next sphere is drawn, until the swap.
				if (!HasAnimated)
					CurrentSphere?.RenderSphereIfReady(Renderer, GetCurrentViewProjection(CameraPosition - CurrentSphere.Position), currentSphereProgress);

				if (IsAnimating || HasAnimated)
					NextSphere?.RenderSphereIfReady(Renderer, GetCurrentViewProjection(CameraPosition - NextSphere.Position), nextSphereProgress);

				//Render all the sitewalk points
				var shownPoints = VisibleSiteWalkPoints?.Where(x => x.VisibleInSphereViewer).Select(x => x.Point - CameraPosition).ToList();
				if (shownPoints == null)
					shownPoints = new List<Double3>();
				Renderer.Render3DDisks(viewProj, shownPoints, MinimumPointClickDistance, FieldColors.SiteWalkPointDefaultColor);

				panner.Tick();
			}

			//A screenshot has been requested
			if (takeScreenshot)
			{
				takeScreenshot = false;
				
				//Write all pixels to a jpeg, and send it to the subscriber of the event
				var screenShotData = Renderer.BackbufferToJpeg();
				if (screenShotData == null)
					CrashReporting.ReportError(new Exception("Sitewalk screenshot - BackBufferToJpeg returned a null jpeg"));

				onScreenshotTaken?.Invoke(screenShotData);
			}

			// This runs one frame after HasAnimated first becomes true, so the final position is
			// drawn once before the swap.
			if (SwitchToNextSphere)
				MakeCurrentSphereNextSphere();

			//We have ended our animation, next round of animation will be the last to the same sphere currently being in the next
			//This is the only time we set swapanimations to true.
			if (HasAnimated)
				SwitchToNextSphere = true;

			// Keep drawing frames until the swap clears CurrentAnimation; after that, refreshes
			// come only from requests.
			if (IsAnimating || HasAnimated)
				RequestRefresh();
		}

		private void MakeCurrentSphereNextSphere()
		{
			//If we have animated in to an untextured point, dispatch that it happened
			if (!NextSphere.Ready)
				HasAnimatedToUntexturedPoint?.Invoke(null, NextSphere.SiteWalkPoint);
			
			var oldSphere = CurrentSphere;
			// The current sphere is reassigned before the old one is disposed, so rendering never
			// picks up a disposed sphere through CurrentSphere.
			CurrentSphere = NextSphere;
			oldSphere?.Dispose();
			CurrentAnimation = null;
			SwitchToNextSphere = false;

			//If we have animated to a textured point, dispatch that event
			if (CurrentSphere.Ready)
				HasRenderedAndAnimated?.Invoke(null, NextSphere.SiteWalkPoint);

			RequestRefresh();
		}

		private Double3 ElevateToCameraHeight(Double3 position)
		{
			return new Double3(position.X, CameraElevation, position.Z);
		}
	}
}
