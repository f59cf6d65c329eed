namespace Common.DependencyServices
{
    /// <summary>
    /// A marker put into the renderer's command stream; Wait blocks until the GPU has passed it.
    /// </summary>
    public interface IQuery
    {
        void Wait();
    }
}
