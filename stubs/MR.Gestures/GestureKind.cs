// Part of the MR.Gestures stand-in: the gestures a GestureHandler recognizes.
namespace MR.Gestures
{
    public enum GestureKind
    {
        Down,
        Up,
        Tapping,
        Tapped,
        DoubleTapped,
        LongPressing,
        LongPressed,
        Panning,
        Panned,
        Pinching,
        Pinched,
        Rotating,
        Rotated,
        Swiped
    }
}
