/*
 * Places text at the last touched point. TouchDown and TouchMove both set Center, so dragging
 * moves the text; the shape is valid only once Text is non-empty.
 */
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A text centred on Center.
    /// </summary>
    public class TextShape : BaseShape
    {
        public Point Center;
        public string Text;

        public override EditMode ShapeType => EditMode.Text;

        public override bool IsValid => !string.IsNullOrEmpty(Text);

        public override void TouchDown(Point point)
        {
            Center = point;
        }

        public override void TouchMove(Point point)
        {
            Center = point;
        }
    }
}
