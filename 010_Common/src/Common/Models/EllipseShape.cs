namespace Common.Models
{
    /// <summary>
    /// An oval filling the rectangle between P1 and P2.
    /// </summary>
    public class EllipseShape : BoxShape
    {
        public override EditMode ShapeType => EditMode.Ellipse;
    }
}
