using System.Collections.Generic;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    /// <summary>
    /// Round markers of a fixed screen size at map positions, each with a fill and a border colour.
    /// </summary>
    public class ColoredCircleOverlayElement : OverlayElementBase
    {
        public class Circle
        {
            public Double2 Position { get; set; }
            public uint Color { get; set; }
            public uint BorderColor { get; set; }
        }

        /// <summary>
        /// Diameter in screen pixels.
        /// </summary>
        public double Diameter { get; set; } = 12;

        public List<Circle> Circles { get; } = new List<Circle>();

        public object TriangleMesh { get; set; }

        public ColoredCircleOverlayElement(TileProviderBase tileProvider) : base(tileProvider)
        {
        }

        public void AddCircle(Double2 position, uint color, uint borderColor)
        {
            Circles.Add(new Circle { Position = position, Color = color, BorderColor = borderColor });
            IsDirty = true;
        }
    }
}
