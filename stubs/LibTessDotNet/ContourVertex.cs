// Stands in for LibTessDotNet's ContourVertex: a contour point with the caller's own data.
namespace LibTessDotNet
{
    public struct ContourVertex
    {
        public Vec3 Position;
        public object Data;

        public ContourVertex(Vec3 position)
        {
            Position = position;
            Data = null;
        }

        public ContourVertex(Vec3 position, object data)
        {
            Position = position;
            Data = data;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", Position, Data);
        }
    }
}
