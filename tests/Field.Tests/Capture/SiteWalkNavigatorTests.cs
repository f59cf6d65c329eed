using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Caching;
using Field.Caching;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using RalsaRo.Geometry3D;
using Xunit;

namespace Field.Tests.Capture
{
	public class SiteWalkNavigatorTests : IDisposable
	{
		const int PathID = 9;
		static readonly double[] s_positions = { 0, 3, 8, 30 };

		readonly FieldTestApp app = new FieldTestApp();

		public SiteWalkNavigatorTests()
		{
			// The server keeps the walk's recorded positions: point i+1 at x = s_positions[i],
			// turned a quarter about the vertical axis.
			app.Answers["GetSiteWalkCapturePath2"] = request => new ResponseAPP_SiteWalk
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_SiteWalk
				{
					PathID = FieldTestApp.Argument<int>(request, "id"),
					Path2 = s_positions.Select((x, i) => new APP_SiteWalkPoint
					{
						CaptureLocationPointID = i + 1,
						WorldPosition = new Double3(x, 1.6, 2),
						RotationQuaternion = new Double4(0, 0.7071, 0, 0.7071),
						VisibleInSphereViewer = true,
					}).ToList(),
				},
			};
			// Each point's 360 photo is in the cache already.
			var cache = ProjectCache.Instance.GetSiteWalkPointCache(FieldTestApp.ProjectID);
			for (var id = 1; id <= s_positions.Length; id++)
			{
				var url = "http://127.0.0.1:1/sitewalk/" + id + ".jpg";
				cache.SaveCaptureLocationPoint(new APP_CaptureLocationPoint
				{
					ID = id,
					Location2 = new APP_ViewLocation(),
					Items = new List<APP_CaptureItem> { new APP_CaptureItem { ID = 100 + id, ImageURL = url, CreationDate = DateTime.UtcNow.ToSimpleDateTime() } },
				}).Wait();
				Directory.CreateDirectory(Path.GetDirectoryName(DataCache.Instance.GetLocalFilePath(url)));
				DataCache.Instance.Add(url, new byte[] { (byte)id });
			}
		}

		public void Dispose() => app.Dispose();

		static SiteWalkTexturedPoint Open(SiteWalkNavigatorViewViewModel viewModel, int locationPointID)
		{
			SiteWalkTexturedPoint loaded = null;
			EventHandler<SiteWalkTexturedPoint> handler = (s, point) => loaded = point;
			viewModel.CurrentPathIndexLoaded += handler;
			viewModel.UpdateFromCaptureItem(new APP_CaptureCompactItem { ID = locationPointID, SiteWalkPathParentID = PathID, Modified = new DateTime(2024, 3, 5) });
			Assert.True(CaptureTestApp.WaitFor(() => loaded != null), "the point did not load");
			viewModel.CurrentPathIndexLoaded -= handler;
			return loaded;
		}

		[Fact]
		public void PointOpensWithItsPhotoTurnAndTheNearbyPointsOfTheWalk()
		{
			var viewModel = new SiteWalkNavigatorViewViewModel();

			var loaded = Open(viewModel, 2);

			Assert.Equal(2, loaded.Point.LocationPointID);
			Assert.Equal(new Double3(3, 0, 2), loaded.Point.Point);
			Assert.Equal(new byte[] { 2 }, ((MemoryStream)loaded.TextureStream).ToArray());
			Assert.Equal(0.7071, loaded.Orientation.Y, 4);
			Assert.Equal(0.7071, loaded.Orientation.W, 4);
			// Nearest first, only those closer than 10 m.
			Assert.Equal(new int?[] { 1, 3 }, loaded.VisiblePathPoints.Select(p => p.LocationPointID));
			Assert.Equal(4, viewModel.PathPoints.Count);
			Assert.Equal(5, viewModel.CurrentPathCreationDay);
			Assert.Single(app.Sent("GetSiteWalkCapturePath2"));
		}

		[Fact]
		public void StepsAlongTheWalkStopAtItsEnds()
		{
			var viewModel = new SiteWalkNavigatorViewViewModel();
			Open(viewModel, 1);
			Assert.False(viewModel.NavigateFirstButtonEnabled);
			Assert.False(viewModel.NavigatePreviousButtonEnabled);
			Assert.True(viewModel.NavigateNextButtonEnabled);
			Assert.Equal(1, viewModel.GetPreviousPoint().LocationPointID);
			Assert.Equal(2, viewModel.GetNextPoint().LocationPointID);

			Open(viewModel, 3);
			viewModel.IsPlaying = true;
			Assert.Equal(4, viewModel.GetNextPoint().LocationPointID);
			Assert.False(viewModel.IsPlaying);

			Open(viewModel, 4);
			Assert.False(viewModel.NavigateLastButtonEnabled);
			Assert.False(viewModel.NavigateNextButtonEnabled);
			Assert.Equal(4, viewModel.GetLastPoint().LocationPointID);
			// The path was fetched once for all its points.
			Assert.Single(app.Sent("GetSiteWalkCapturePath2"));
		}
	}
}
