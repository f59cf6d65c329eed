using System.Collections.Generic;
using System.Globalization;
using BIMProxy;
using BimServer.Shared.Lucene.Model;
using Common.Models;
using Field.Models;
using Field.Utilities;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Qr
{
	public class RoomTapTests
	{
		static Mapping2D3D Scaled(double scale) => new Mapping2D3D(new ViewUVTransformation
		{
			Origin = new ViewUVTransformationVec3(),
			UVec = new ViewUVTransformationVec3 { X = scale },
			VVec = new ViewUVTransformationVec3 { Z = -scale },
		});

		/// <summary>
		/// A room as the BIM data gives it: a square of two triangles in the room's own
		/// coordinates (site metres here).
		/// </summary>
		static RoomDrawingPolygon Room(string id, double from, double to)
		{
			string c(double v) => v.ToString(CultureInfo.InvariantCulture);
			var room = new LuceneRoom
			{
				UniqueID = id,
				Triangles = $"<Mesh coords=\"{c(from)} {c(from)} {c(to)} {c(from)} {c(to)} {c(to)} {c(from)} {c(to)}\" indices=\"0 1 2 0 2 3\"/>",
			};
			// The drawing is at 1:2: one drawing unit is two metres on the site.
			return new RoomDrawingPolygon(room, null, Scaled(2), Scaled(1));
		}

		/// <summary>
		/// A tap on the drawing selects the room under it, placed from the site onto the drawing;
		/// of nested rooms the smallest wins.
		/// </summary>
		[Theory]
		[InlineData(2, 2, "office")]
		[InlineData(4, 4, "hall")]
		[InlineData(6, 6, null)]
		public void TapSelectsTheSmallestRoomUnderIt(double x, double y, string expected)
		{
			var rooms = new List<RoomDrawingPolygon> { Room("hall", 0, 10), Room("office", 2, 6) };

			Assert.Equal(expected, new Double2(x, y).GetRoom(rooms, 1)?.ExternalID);
		}
	}
}
