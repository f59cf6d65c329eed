/*
 * Four mesh kinds, Lines, Faces, Glyphs and Textures, valued 0 to 3.
 */
namespace Common.Droid.VKRenderer
{
    public enum DC2MeshType
    {
        Lines,
        Faces,
        Glyphs,
        Textures
    }
}
