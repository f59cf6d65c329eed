namespace Common.DependencyServices
{
    /// <summary>
    /// A screen rectangle (x1, y1)-(x2, y2) with the texture coordinates of its corners.
    /// </summary>
    public struct TexturedQuad
    {
        public float x1, y1, x2, y2;
        public float u1, v1, u2, v2;
        public Texture texture;
    }
}
