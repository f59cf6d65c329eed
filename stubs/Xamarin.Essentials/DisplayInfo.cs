// Stands in for Xamarin.Essentials' DisplayInfo: size (pixels), density and orientation of a screen.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo : IEquatable<DisplayInfo>
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
            : this(width, height, density, orientation, rotation, 0)
        {
        }

        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation, float rate)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
            RefreshRate = rate;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }
        public float RefreshRate { get; }

        public bool Equals(DisplayInfo other) =>
            Width.Equals(other.Width) && Height.Equals(other.Height) && Density.Equals(other.Density) &&
            Orientation == other.Orientation && Rotation == other.Rotation;

        public override bool Equals(object obj) => obj is DisplayInfo other && Equals(other);
        public override int GetHashCode() => (Width, Height, Density, Orientation, Rotation).GetHashCode();
        public static bool operator ==(DisplayInfo left, DisplayInfo right) => left.Equals(right);
        public static bool operator !=(DisplayInfo left, DisplayInfo right) => !left.Equals(right);

        public override string ToString() =>
            $"{nameof(Height)}: {Height}, {nameof(Width)}: {Width}, {nameof(Density)}: {Density}, {nameof(Orientation)}: {Orientation}, {nameof(Rotation)}: {Rotation}";
    }
}
