// Stands in for FFImageLoading.Work's ITransformation: changes the pixels of a loaded image.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        /// <summary>Part of the cache key: the same source with other transformations is another image.</summary>
        string Key { get; }

        BitmapData Transform(BitmapData bitmap, string path, ImageSource source, bool isPlaceholder, string key);
    }
}
