/*
 * Lets the user step through the capture points of a site walk path and loads what the viewer
 * needs for each point. UpdateFromCaptureItem and UpdateFromLocationPointID set
 * CurrentLocationPointID and call Update. Update fetches the path from the web service only when
 * the path ID changes, then gets the point's data from the per-project SiteWalkPointCache. After
 * its awaits, Update applies a result only if that point is still current, so a newer navigation
 * wins over an older one. On success it raises CurrentPathIndexLoaded.
 * GetNext/Previous/First/LastPoint choose the next target from PathPoints, and UpdateButtons
 * refreshes the bound enabled flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Common.Utilities;
using Common.ViewModels;
using RalsaRo.Geometry3D;
using Xamarin.Forms;
using Field.Caching;
using Field.Service;
using Field.Services;

namespace Field.ViewModels
{
	public class SiteWalkNavigatorViewViewModel : ViewModelBase
	{
		public APP_ViewLocation CurrentLocation;
		public APP_SiteWalk SiteWalk;
		public SiteWalkPointCache Cache;

		public event EventHandler<SiteWalkTexturedPoint> CurrentPathIndexLoaded;

		public int CurrentLocationPointID { get; set; }
		public int PathID { get; set; }
		public List<SiteWalkPathPoint> PathPoints { get; set; }
		public List<APP_CaptureCompactItem> NearestLocationPoints { get; set; }

		public APP_CaptureLocationPoint CurrentLocationPointData;

		bool HasPath => PathPoints != null;

		public bool NavigateFirstButtonEnabled => HasPath && !IsBusy && CurrentLocationPointID != PathPoints?.First()?.LocationPointID;
		/// <summary>
		/// Previous is enabled exactly when First is, and Next exactly when Last is, because each
		/// reuses the other's condition.
		/// </summary>
		public bool NavigatePreviousButtonEnabled => HasPath && NavigateFirstButtonEnabled;
		public bool NavigatePlayButtonEnabled => !IsBusy && HasPath;
		public bool NavigateNextButtonEnabled => HasPath && NavigateLastButtonEnabled;
		public bool NavigateLastButtonEnabled => HasPath && !IsBusy && CurrentLocationPointID != PathPoints?.Last()?.LocationPointID;
		public bool CalenderButtonEnabled => !IsBusy && !IsPlaying;

		public int CurrentPathCreationDay { get; set; }
		public string CurrentPathCreationMonth { get; set; }

		bool _IsPlaying;

		public bool IsPlaying
		{
			get { return _IsPlaying; }
			set
			{
				_IsPlaying = value;
				// Notifies the properties derived from the playing state, since they have no
				// setters that could raise it.
				OnPropertyChanged(nameof(PlayButtonIcon));
				OnPropertyChanged(nameof(CalenderButtonEnabled));
			}
		}

		public ImageSource PlayButtonIcon => IsPlaying ? "NavigatePause.png" : "NavigatePlay.png";

		public void UpdateFromCaptureItem(APP_CaptureCompactItem captureCompactItem)
		{
			// Selecting the point that is already current does nothing, so no reload happens.
			if (captureCompactItem.ID == CurrentLocationPointID)
				return;

			NearestLocationPoints = null;
			CurrentPathCreationDay = captureCompactItem.Modified.Day;
			CurrentPathCreationMonth = captureCompactItem.Modified.ToStringUserCulture("MMM");
			CurrentLocationPointID = captureCompactItem.ID;
			PathID = captureCompactItem.SiteWalkPathParentID;
			// Unlike UpdateFromLocationPointID, this also takes the path ID from the item, so
			// choosing an item from another walk loads that walk's path.
			Update(captureCompactItem.ID, captureCompactItem.SiteWalkPathParentID, true);

		}

		public bool IsBusyLoadingPoint(SiteWalkPathPoint point)
		{
			// A path point without a location ID is never reported as loading.
			if (point.LocationPointID.HasValue)
				return Cache.IsLoadingCaptureLocationPoint(point.LocationPointID.Value);
			return false;
		}

		public void UpdateFromLocationPointID(int? locationPointID, bool animatingToPoint = false)
		{
			// Both a null ID and the current ID are ignored; the lifted int? comparison is false
			// for null.
			if (!locationPointID.HasValue || CurrentLocationPointID == locationPointID)
				return;

			NearestLocationPoints = null;
			CurrentLocationPointID = locationPointID.Value;
			// Keeps the current PathID. While animating towards a point, the loading state is not
			// shown.
			Update(locationPointID.Value, PathID, !animatingToPoint);

		}

		public void UpdateCurrentPoint()
		{
			Update(CurrentLocationPointID, PathID, true);
		}

		public async void Update(int locationPointID, int pathID, bool showLoading = false)
		{
			// The cache is taken lazily for ProjectID on the first Update, so PreloadPoints
			// depends on an earlier Update.
			Cache = Cache ?? ProjectCache.Instance.GetSiteWalkPointCache(ProjectID);

			SiteWalkPointData pointData = null;
			var errorTitle = L.T("An error occurred");
			var isConnectivityError = false;
			var pathChanged = false;
			// NoData is set pessimistically while loading and recomputed once the awaits finish.
			NoData = true;
			if (showLoading)
				UpdateNoData();
			UpdateButtons();
			var siteWalk = SiteWalk;
			try
			{
				// The path is fetched again only when none is loaded or a different path is asked
				// for; otherwise SiteWalk and PathPoints are reused.
				if (SiteWalk == null || SiteWalk.PathID != pathID)
				{
					siteWalk = (await Services.WS.Field.GetSiteWalkCapturePath2Async(pathID)).Value;

					SiteWalk = siteWalk;
					pathChanged = true;
				}
				pointData = await Cache.GetSiteWalkPointDataAsync(locationPointID);
			}
			catch(Exception e)
			{
				IsBusy = false;
				// The exception message becomes the shown error title, unless it is a connectivity
				// error or the device is offline.
				isConnectivityError = e.Message.IsInternetConnectivityError();
				errorTitle = e.Message;
			}

			if(!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable() || isConnectivityError)
			{
				errorTitle = L.T("No connection");
			}

			// The point has data only if its data loaded and, when a new path was requested, that
			// path is not null.
			NoData = pointData == null || (pathChanged && siteWalk == null);
			if (pointData != null)
			{
				// Results for a point that is no longer current are dropped, because the user
				// navigated on during the await.
				if (CurrentLocationPointID == locationPointID)
					CurrentLocationPointData = pointData.CaptureLocationPoint;
				var pathPoints = pathChanged ? (siteWalk == null ? null : GetPathPoints(siteWalk)) : PathPoints;

				var orientation = GetOrientation(siteWalk, locationPointID);
				// A stored all-zero rotation has length squared 0 and becomes the identity
				// (0,0,0,1), so the viewer never gets a degenerate orientation.
				orientation = orientation.LengthSquared() == 0 ? Quaternion.Identity : orientation;
				var point = pathPoints?.FirstOrDefault(siteWalkPathPoint => siteWalkPathPoint.LocationPointID == locationPointID);

				if (CurrentLocationPointID == locationPointID)
				{
					if (point == null)
					{
						// The point is missing from the path, so the error title is shown instead
						// of raising the event.
						ShowErrorStatus(errorTitle);
					}
					else
					{
						// PathPoints is only replaced here, when the current point is found in the
						// new path.
						PathPoints = pathPoints;
						CurrentLocation = pointData.CaptureLocationPoint.Location2;
						// A new MemoryStream over the image bytes is created for each event.
						CurrentPathIndexLoaded?.Invoke(this, new SiteWalkTexturedPoint
						{
							Orientation = new Double4(orientation.X, orientation.Y, orientation.Z, orientation.W),
							Point = point,
							TextureStream = new MemoryStream(pointData.ImageData),
							VisiblePathPoints = GetVisiblePathPoints(point, PathPoints)
						});
					}

					UpdateNoData(false, false, errorTitle, null, false);
					UpdateButtons();
				}
			}

			// IsBusy is cleared here only when no point data arrived.
			if(pointData == null)
				IsBusy = false;

			if (showLoading)
				SetStatusChanged();
		}

		void UpdateButtons()
		{
			OnPropertyChanged(nameof(NavigateFirstButtonEnabled));
			OnPropertyChanged(nameof(NavigateLastButtonEnabled));
			OnPropertyChanged(nameof(NavigateNextButtonEnabled));
			OnPropertyChanged(nameof(NavigatePlayButtonEnabled));
			OnPropertyChanged(nameof(NavigatePreviousButtonEnabled));
			OnPropertyChanged(nameof(CalenderButtonEnabled));
			OnPropertyChanged(nameof(CurrentPathCreationDay));
			OnPropertyChanged(nameof(CurrentPathCreationMonth));
		}

		/// <summary>
		/// Needs Cache, which the first Update assigns.
		/// </summary>
		public void PreloadPoints(List<int> locationPoints)
		{
			Cache.PreloadPoints(locationPoints);
		}

		/// <summary>
		/// Drops the current point and points hidden in the sphere viewer, sorts the rest by
		/// distance, and stops at the first one at maxRange or beyond, then caps the count.
		/// Example: distances 2, 4, 9 and 12 with defaults 10 and 5 give the points at 2, 4 and 9.
		/// </summary>
		List<SiteWalkPathPoint> GetVisiblePathPoints(SiteWalkPathPoint currentPosition, List<SiteWalkPathPoint> pathPoints,
			double maxRange = 10, int maxPoints = 5)
		{
			if (currentPosition == null)
				return new List<SiteWalkPathPoint>();

			return pathPoints
					.Where(x => x.LocationPointID != currentPosition.LocationPointID && x.VisibleInSphereViewer)
					.OrderBy(x => x.Point.Dist(currentPosition.Point))
					.TakeWhile(x => x.Point.Dist(currentPosition.Point) < maxRange)
					.Take(maxPoints)
					.ToList();
			
		}

		List<SiteWalkPathPoint> GetPathPoints(APP_SiteWalk capturePath)
		{
			return capturePath.Path2
				.Select(entry => new SiteWalkPathPoint
				{
					LocationPointID = entry.CaptureLocationPointID,
					Point = new Double3(entry.WorldPosition.X, 0, entry.WorldPosition.Z),
					VisibleInSphereViewer = entry.VisibleInSphereViewer
				})
				.ToList();
		}

		/// <summary>
		/// Returns the identity when no path is loaded or the point is not on it. The stored
		/// components are narrowed to float.
		/// </summary>
		private System.Numerics.Quaternion GetOrientation(APP_SiteWalk siteWalk, int locationPointID)
		{
			var point = siteWalk?.Path2.FirstOrDefault(x => x.CaptureLocationPointID == locationPointID);

			return point == null
				? Quaternion.Identity
				: new Quaternion((float) point.RotationQuaternion.X,(float) point.RotationQuaternion.Y,(float) point.RotationQuaternion.Z,(float) point.RotationQuaternion.W);
		}

		/// <summary>
		/// Wraps to the first point after the last. During playback, playing stops when the step
		/// lands on the last point, and that point is still returned. Example: with 4 points and
		/// current index 2, next is 3, which equals Count-1, so IsPlaying becomes false and point 3
		/// is returned.
		/// </summary>
		public SiteWalkPathPoint GetNextPoint()
		{
			var index = PathPoints?.FirstOrDefault(x => x.LocationPointID == CurrentLocationPointID);
			if (index == null)
				return null;

			var nextPointIndex = PathPoints.IndexOf(index) + 1;

			if (IsPlaying && nextPointIndex == PathPoints.Count - 1)
			{
				IsPlaying = false;
			}

			return nextPointIndex <= PathPoints.Count - 1 ? PathPoints[nextPointIndex] : PathPoints.First();
		}
		public SiteWalkPathPoint GetPreviousPoint()
		{
			var index = PathPoints?.FirstOrDefault(x => x.LocationPointID == CurrentLocationPointID);
			if (index == null)
				return null;

			var nextPointIndex = PathPoints.IndexOf(index) - 1;

			// At index 0 this yields -1 and returns the first point again, so backwards stepping
			// does not wrap.
			return nextPointIndex >= 0 ? PathPoints[nextPointIndex] : PathPoints.First();
		}

		public SiteWalkPathPoint GetLastPoint()
		{
			return PathPoints?.Last();
		}

		public SiteWalkPathPoint GetFirstPoint()
		{
			return PathPoints?.First();
		}
	}

	/// <summary>
	/// Payload of CurrentPathIndexLoaded, built by Update.
	/// </summary>
	public class SiteWalkTexturedPoint
	{
		public List<SiteWalkPathPoint> VisiblePathPoints { get; set; }
		public SiteWalkPathPoint Point { get; set; }
		public Double4 Orientation { get; set; }
		public Stream TextureStream { get; set; }
	}

	public class SiteWalkPathPoint
	{
		public Double3 Point { get; set; }
		public int? LocationPointID { get; set; }
		public bool VisibleInSphereViewer { get; set; }
	}
}
