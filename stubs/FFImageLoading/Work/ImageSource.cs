// Stands in for FFImageLoading.Work's ImageSource: where an image was loaded from.
namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Filepath,
        Url,
        CompiledResource,
        ApplicationBundle,
        Stream,
        EmbeddedResource
    }
}
