// Stands in for LibTessDotNet's CombineCallback: makes the data of a vertex created where edges cross.
namespace LibTessDotNet
{
    public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);
}
