using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace RalsaRo.Geometry2D.Clipper
{
	/// <summary>
	/// A set of polygons for boolean operations, on the Clipper2 library (even-odd fill,
	/// coordinates kept to 6 decimals).
	/// </summary>
	public class ClipperWrapper
	{
		const int Precision = 6;

		readonly PathsD _paths;

		public ClipperWrapper(IEnumerable<Double2> polygon)
		{
			_paths = new PathsD { new PathD(polygon.Select(p => new PointD(p.X, p.Y))) };
		}

		ClipperWrapper(PathsD paths)
		{
			_paths = paths;
		}

		/// <summary>
		/// What is left of subject once this set is cut away from it (this is the clip).
		/// </summary>
		public ClipperWrapper Difference(ClipperWrapper subject)
		{
			return new ClipperWrapper(Clipper2Lib.Clipper.Difference(subject._paths, _paths, FillRule.EvenOdd, Precision));
		}

		/// <summary>
		/// One point list per resulting ring (outer rings and holes alike).
		/// </summary>
		public List<List<Double2>> ToDouble2()
		{
			return _paths.Select(path => path.Select(p => new Double2(p.x, p.y)).ToList()).ToList();
		}
	}
}
