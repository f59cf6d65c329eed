/*
 * Tests the site walk navigator view model on a walk stored on the local server, with four points
 * along the X axis. Each point's photo is cached, so textures load without the network.
 * InitializeAsync adds the walk before opening the project, then fills the site walk point cache
 * and the data cache under the URLs the server's points use. Open moves the view model to a point
 * and blocks until its CurrentPathIndexLoaded event delivers the textured point. The tests check
 * that point's position, photo bytes and neighbours, and the navigation buttons at both ends of
 * the walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Caching;
using Field.Caching;
using Field.Service;
using Field.Tests.Server;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using RalsaRo.Geometry3D;
using Xunit;

namespace Field.Tests.Capture
{
	/// <summary>
	/// A site walk of School Extension on the server replacement, its four points at x = 0, 3, 8 and 30 m, each point's
	/// 360° photo in the app's cache.
	/// </summary>
	public class SiteWalkNavigatorTests : IAsyncLifetime
	{
		const int Project = 1002;
		const int PathID = 9;
		/// <summary>
		/// X positions of the points in metres. Each point's ID is its index plus one.
		/// </summary>
		static readonly double[] s_positions = { 0, 3, 8, 30 };

		readonly LocalServerApp app = new LocalServerApp();

		public async System.Threading.Tasks.Task InitializeAsync()
		{
			var walk = new FieldServer.ServerSiteWalk { ID = PathID, Guid = Guid.NewGuid().ToString(), Created = new DateTime(2024, 3, 5) };
			// Points get IDs 1 to 4 in order, all at world Y 1.6 and Z 2. Their photos are
			// expected from the data cache filled below.
			walk.Path.AddRange(s_positions.Select((x, i) => new FieldServer.ServerCapturePoint
			{
				ID = i + 1, Name = "Walk", Type = CaptureTypeEnum.Image360, SiteWalkPathParentID = PathID,
				Location = new APP_PostLocation { WorldX = x, WorldY = 1.6, WorldZ = 2 },
				Items = { new APP_CaptureItem { ID = 101 + i, ImageURL = "http://127.0.0.1:1/sitewalk/" + (i + 1) + ".jpg" } },
			}));
			walk.Start = walk.Path[0].Location;
			walk.End = walk.Path[^1].Location;
			// The walk is added before the project is opened, so it is already on the server when
			// the project opens.
			app.Server.Data.FindProject(Project).SiteWalks.Add(walk);
			await app.OpenProject(Project);
			var cache = ProjectCache.Instance.GetSiteWalkPointCache(Project);
			for (var id = 1; id <= s_positions.Length; id++)
			{
				var url = "http://127.0.0.1:1/sitewalk/" + id + ".jpg";
				await cache.SaveCaptureLocationPoint(new APP_CaptureLocationPoint
				{
					ID = id,
					Location2 = new APP_ViewLocation(),
					Items = new List<APP_CaptureItem> { new APP_CaptureItem { ID = 100 + id, ImageURL = url, CreationDate = DateTime.UtcNow.ToSimpleDateTime() } },
				});
				// The cache file's folder is created first so that Add can write the photo into
				// it.
				Directory.CreateDirectory(Path.GetDirectoryName(DataCache.Instance.GetLocalFilePath(url)));
				// Each photo is one byte equal to its point ID, so a test can tell which photo was
				// loaded.
				DataCache.Instance.Add(url, new byte[] { (byte)id });
			}
		}

		public System.Threading.Tasks.Task DisposeAsync()
		{
			app.Dispose();
			return System.Threading.Tasks.Task.CompletedTask;
		}

		static SiteWalkTexturedPoint Open(SiteWalkNavigatorViewViewModel viewModel, int locationPointID)
		{
			SiteWalkTexturedPoint loaded = null;
			EventHandler<SiteWalkTexturedPoint> handler = (s, point) => loaded = point;
			viewModel.CurrentPathIndexLoaded += handler;
			// The compact item names the point and its walk, and loading it raises
			// CurrentPathIndexLoaded.
			viewModel.UpdateFromCaptureItem(new APP_CaptureCompactItem { ID = locationPointID, SiteWalkPathParentID = PathID, Modified = new DateTime(2024, 3, 5) });
			LocalServerApp.Until(() => loaded != null, "the point").Wait();
			// The handler is removed so a later Open on the same view model does not write into
			// this call's local.
			viewModel.CurrentPathIndexLoaded -= handler;
			return loaded;
		}

		[Fact]
		public void PointOpensWithItsPhotoTurnAndTheNearbyPointsOfTheWalk()
		{
			var viewModel = new SiteWalkNavigatorViewViewModel();

			var loaded = Open(viewModel, 2);

			Assert.Equal(2, loaded.Point.LocationPointID);
			// Y comes out 0 although the server placed the point at 1.6.
			Assert.Equal(new Double3(3, 0, 2), loaded.Point.Point);
			Assert.Equal(new byte[] { 2 }, ((MemoryStream)loaded.TextureStream).ToArray());
			// Nearest first, only those closer than 10 m.
			Assert.Equal(new int?[] { 1, 3 }, loaded.VisiblePathPoints.Select(p => p.LocationPointID));
			// PathPoints still holds the whole walk. The visible list above keeps points 1 and 3
			// at 3 m and 5 m from x = 3, and drops point 4 at 27 m and the point itself.
			Assert.Equal(4, viewModel.PathPoints.Count);
			Assert.Equal(5, viewModel.CurrentPathCreationDay);
		}

		[Fact]
		public void StepsAlongTheWalkStopAtItsEnds()
		{
			var viewModel = new SiteWalkNavigatorViewViewModel();
			Open(viewModel, 1);
			Assert.False(viewModel.NavigateFirstButtonEnabled);
			Assert.False(viewModel.NavigatePreviousButtonEnabled);
			Assert.True(viewModel.NavigateNextButtonEnabled);
			// At the first point, stepping back gives the same point and not nothing.
			Assert.Equal(1, viewModel.GetPreviousPoint().LocationPointID);
			Assert.Equal(2, viewModel.GetNextPoint().LocationPointID);

			Open(viewModel, 3);
			viewModel.IsPlaying = true;
			Assert.Equal(4, viewModel.GetNextPoint().LocationPointID);
			// Playing stops on reaching the last point.
			Assert.False(viewModel.IsPlaying);

			Open(viewModel, 4);
			Assert.False(viewModel.NavigateLastButtonEnabled);
			Assert.False(viewModel.NavigateNextButtonEnabled);
			Assert.Equal(4, viewModel.GetLastPoint().LocationPointID);
		}
	}
}
