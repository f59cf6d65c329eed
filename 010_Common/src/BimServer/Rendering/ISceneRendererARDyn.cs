namespace BimServer.Rendering
{
    /// <summary>
    /// A scene renderer that draws the model over the camera image in augmented reality.
    /// </summary>
    public interface ISceneRendererARDyn
    {
    }
}
