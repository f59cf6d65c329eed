using DotSpatial.Projections;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// Building positions are reprojected from the project's proj4 system: the stand-in must give
	/// ProjNET's results, both ways.
	/// </summary>
	public class ProjectionStubTests
	{
		[Fact]
		public void ReprojectsWgs84ToUtmAndBack()
		{
			var wgs84 = ProjectionInfo.FromProj4String("+proj=longlat +datum=WGS84 +no_defs");
			var utm32 = ProjectionInfo.FromProj4String("+proj=utm +zone=32 +ellps=GRS80 +units=m +no_defs");
			var xy = new[] { 9.0, 10.0, 12.5683, 55.6761 };

			Reproject.ReprojectPoints(xy, null, wgs84, utm32, 0, 2);

			Assert.Equal(500000, xy[0], 3);
			Assert.Equal(1105412.49, xy[1], 1);
			Assert.InRange(xy[2], 720000, 730000);

			Reproject.ReprojectPoints(xy, null, utm32, wgs84, 1, 1);

			Assert.Equal(500000, xy[0], 3);
			Assert.Equal(12.5683, xy[2], 6);
			Assert.Equal(55.6761, xy[3], 6);
		}
	}
}
