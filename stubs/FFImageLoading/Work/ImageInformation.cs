// Stands in for FFImageLoading.Work's ImageInformation: the size and key of a loaded image.
namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int OriginalWidth { get; internal set; }
        public int OriginalHeight { get; internal set; }
        public int CurrentWidth { get; internal set; }
        public int CurrentHeight { get; internal set; }
        public string Path { get; internal set; }
        public string CacheKey { get; internal set; }
        public ImageSource Source { get; internal set; }
    }
}
