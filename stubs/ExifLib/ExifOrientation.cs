// Stands in for ExifLib's ExifOrientation: the EXIF orientation tag (1-8).
namespace ExifLib
{
    public enum ExifOrientation
    {
        Undefined = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8
    }
}
