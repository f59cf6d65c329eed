// Stands in for FFImageLoading.Work's LoadingResult: where a loaded image came from.
namespace FFImageLoading.Work
{
    public enum LoadingResult
    {
        NotFound = -1,
        MemoryCache = 1,
        DiskCache = 2,
        Internet = 3,
        Disk = 4,
        CompiledResource = 5,
        ApplicationBundle = 6,
        Stream = 7,
        Failed = -2,
        Canceled = -3
    }
}
