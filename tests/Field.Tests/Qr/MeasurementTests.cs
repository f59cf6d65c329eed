using System;
using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using Common.BitmapFont;
using Common.DependencyServices;
using Common.Overlay;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Qr
{
	public class MeasurementTests : IDisposable
	{
		/// <summary>
		/// An area is labelled in the unit of the open project's site: a project is open (its site not loaded, so metric).
		/// </summary>
		readonly CommonLibrary.TestProjectCache project = new CommonLibrary.TestProjectCache("measure@example.test");

		public void Dispose() => project.Dispose();

		/// <summary>
		/// The drawing view the measurement draws on, with its overlays and font in reach.
		/// </summary>
		sealed class MeasureView : TileMapView
		{
			public MeasureView() { TileProvider = new ZoomifyTileProvider("https://tiles.test", 1000, 1000, 256); }
			public TextRenderer Font => font;
			public IReadOnlyList<OverlayElementBase> Overlays => tileRender.OverlayElements;
		}

		static BimSelection Drawing(double? scale, ViewUVTransformation drawing2Site = null)
		{
			var selection = BimSelection.From(new APP_FileStoreFile());
			selection.BimDrawing = new BimDrawing(new ViewDrawing { Scale = scale, Geometry = new ViewDrawingGeoInfo { Drawing2Site = drawing2Site } });
			return selection;
		}

		static readonly List<Double2> ThreeCorners = new List<Double2> { new Double2(0, 0), new Double2(3, 0), new Double2(3, 2) };

		/// <summary>
		/// Measuring an area as the drawing view does while the target is dragged: the outline
		/// with the target as its last corner is filled and labelled with its area.
		/// </summary>
		[Theory]
		// A drawing with a scale: 6 drawing units² at scale 2.
		[InlineData(2.0, "24.00 m²")]
		// No scale: the drawing is mapped to the site (here one to one).
		[InlineData(null, "6.00 m²")]
		public void AreaOfTheOutlineIsShownInSquareMetres(double? scale, string label)
		{
			var view = new MeasureView();
			var measurement = new DrawingAreaMeasurement(view.TileProvider, view.Font, view, Drawing(scale));

			measurement.UpdateAreaPolygon(ThreeCorners, new Double2(0, 2));
			measurement.UpdateAreaMeasurement();

			Assert.Single(view.Overlays.OfType<PolygonOverlayElement>());
			Assert.Equal(label, view.Overlays.OfType<TextSignOverlayElement>().Single().Signs.Single().Text);
		}

		[Theory]
		// The outline crosses itself.
		[InlineData(0, 0, 2, 2, 2, 0, 0, 2)]
		// A corner taken twice.
		[InlineData(0, 0, 2, 0, 2, 0, 0, 2)]
		public void OutlineThatIsNoPolygonHasNoArea(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			var view = new MeasureView();
			var measurement = new DrawingAreaMeasurement(view.TileProvider, view.Font, view, Drawing(1));

			measurement.UpdateAreaPolygon(new List<Double2> { new Double2(x1, y1), new Double2(x2, y2), new Double2(x3, y3) }, new Double2(x4, y4));
			measurement.UpdateAreaMeasurement();

			Assert.Empty(view.Overlays);
		}

		[Fact]
		public void TargetBackOnTheFirstCornerClosesTheOutline()
		{
			var view = new MeasureView();
			var measurement = new DrawingAreaMeasurement(view.TileProvider, view.Font, view, Drawing(1));

			measurement.UpdateAreaPolygon(ThreeCorners.Append(new Double2(0, 2)).ToList(), new Double2(0, 0));
			measurement.UpdateAreaMeasurement();

			Assert.Equal("6.00 m²", view.Overlays.OfType<TextSignOverlayElement>().Single().Signs.Single().Text);
		}

		/// <summary>
		/// The length between two measure points: a drawing's own scale wins over its mapping to
		/// the site, which is used when there is no scale.
		/// </summary>
		[Theory]
		[InlineData(0.05, 0.5)]
		[InlineData(null, 20)]
		public void DistanceUsesTheScaleElseTheSiteMapping(double? scale, double expected)
		{
			var mapping = new ViewUVTransformation
			{
				Origin = new ViewUVTransformationVec3(),
				UVec = new ViewUVTransformationVec3 { X = 2 },
				VVec = new ViewUVTransformationVec3 { Z = -2 },
			};

			Assert.Equal(expected, BimUtilities.GetDistance(Drawing(scale, mapping), new Double2(0, 0), new Double2(10, 0)), 9);
		}
	}
}
