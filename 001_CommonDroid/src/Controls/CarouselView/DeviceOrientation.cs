/*
 * Three orientation values, with Undefined first and therefore the default.
 */
namespace Common.Droid.Controls.CarouselView
{
    enum DeviceOrientation
    {
        Undefined,
        Landscape,
        Portrait
    }
}
