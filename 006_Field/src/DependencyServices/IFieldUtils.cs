namespace Field.DependencyServices
{
    /// <summary>
    /// Platform-specific utilities of the Field app, registered per platform as a dependency
    /// service; no caller asks it for anything yet.
    /// </summary>
    public interface IFieldUtils
    {
    }
}
