// Stands in for LibTessDotNet's ElementType: what Tessellate puts into Elements.
namespace LibTessDotNet
{
    public enum ElementType
    {
        Polygons,
        ConnectedPolygons,
        BoundaryContours
    }
}
