// Stands in for LibTessDotNet's ContourOrientation: how AddContour orients a contour.
namespace LibTessDotNet
{
    public enum ContourOrientation
    {
        Original,
        Clockwise,
        CounterClockwise
    }
}
