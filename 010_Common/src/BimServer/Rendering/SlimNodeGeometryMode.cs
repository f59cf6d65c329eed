namespace BimServer.Rendering
{
    /// <summary>
    /// How a node's indices are drawn.
    /// </summary>
    public enum SlimNodeGeometryMode
    {
        Trianglestrip,
        Lines
    }
}
