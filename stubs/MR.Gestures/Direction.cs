// Stands in for MR.Gestures' Direction: which way a swipe went.
namespace MR.Gestures
{
    public enum Direction
    {
        NotClear,
        Left,
        Right,
        Up,
        Down
    }
}
