using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A mark drawn on a photo, in the photo's own coordinates. It is built from touches: down,
    /// moves, up.
    /// </summary>
    public abstract class BaseShape
    {
        public abstract EditMode ShapeType { get; }

        /// <summary>
        /// True once the shape has enough points to be drawn.
        /// </summary>
        public abstract bool IsValid { get; }

        public abstract void TouchDown(Point point);

        public abstract void TouchMove(Point point);

        public virtual void TouchUp()
        {
        }
    }
}
