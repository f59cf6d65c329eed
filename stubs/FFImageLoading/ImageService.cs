// Stands in for FFImageLoading's ImageService: loads an image's bytes (file, URL, stream), decodes them and
// keeps the decoded, transformed result in a memory cache under the source's key plus the transformations' keys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;
using StbImageSharp;
using XImageSource = Xamarin.Forms.ImageSource;

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly Lazy<ImageService> s_instance = new Lazy<ImageService>(() => new ImageService());
        private static readonly HttpClient s_httpClient = new HttpClient();

        /// <summary>
        /// Decoded images are cached only in memory here. FFImageLoading also keeps what it
        /// downloads in a disk cache, but here an image whose memory entry is gone is always read
        /// again from its file, URL or stream.
        /// </summary>
        private readonly ConcurrentDictionary<string, (BitmapData Bitmap, ImageInformation Information)> _memoryCache =
            new ConcurrentDictionary<string, (BitmapData, ImageInformation)>();

        public static ImageService Instance => s_instance.Value;

        public void InvalidateMemoryCache()
        {
            _memoryCache.Clear();
        }

        /// <summary>
        /// This takes only a key and clears only the memory cache. It always removes the entries
        /// for the key with transformation keys appended after a semicolon. FFImageLoading's
        /// InvalidateCacheEntryAsync also takes the cache type to clear, and it removes such
        /// similar entries only when its removeSimilar argument is true.
        /// </summary>
        public Task InvalidateCacheEntryAsync(string key)
        {
            foreach (var cacheKey in _memoryCache.Keys.Where(k => k == key || k.StartsWith(key + ";", StringComparison.Ordinal)).ToList())
                _memoryCache.TryRemove(cacheKey, out _);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads, decodes and transforms the source, or takes it from the memory cache. Returns null
        /// for a null source; throws when the source can't be read or decoded.
        /// </summary>
        public async Task<(BitmapData Bitmap, ImageInformation Information, LoadingResult Result)> LoadAsync(
            XImageSource source, IList<ITransformation> transformations, CancellationToken token)
        {
            var (key, path, kind) = Describe(source);
            if (key == null)
                return (null, null, LoadingResult.NotFound);

            var transformationKeys = transformations?.Where(t => t != null).Select(t => t.Key).ToList() ?? new List<string>();
            var cacheKey = transformationKeys.Count == 0 ? key : key + ";" + string.Join(";", transformationKeys);
            if (kind != Work.ImageSource.Stream && _memoryCache.TryGetValue(cacheKey, out var cached))
                return (cached.Bitmap, cached.Information, LoadingResult.MemoryCache);

            var (bytes, result) = await ReadBytesAsync(source, token).ConfigureAwait(false);
            token.ThrowIfCancellationRequested();

            var decoded = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            var bitmap = new BitmapData(decoded.Width, decoded.Height, decoded.Data);
            var information = new ImageInformation
            {
                OriginalWidth = decoded.Width,
                OriginalHeight = decoded.Height,
                Path = path,
                CacheKey = cacheKey,
                Source = kind
            };
            foreach (var transformation in transformations ?? new List<ITransformation>())
            {
                if (transformation != null)
                    bitmap = transformation.Transform(bitmap, path, kind, false, cacheKey) ?? bitmap;
            }
            information.CurrentWidth = bitmap.Width;
            information.CurrentHeight = bitmap.Height;

            if (kind != Work.ImageSource.Stream)
                _memoryCache[cacheKey] = (bitmap, information);
            return (bitmap, information, result);
        }

        private static (string Key, string Path, Work.ImageSource Kind) Describe(XImageSource source)
        {
            switch (source)
            {
                case Xamarin.Forms.FileImageSource file when !string.IsNullOrEmpty(file.File):
                    return (file.File, file.File, Path.IsPathRooted(file.File) ? Work.ImageSource.Filepath : Work.ImageSource.ApplicationBundle);
                case Xamarin.Forms.UriImageSource uri when uri.Uri != null:
                    return (uri.Uri.ToString(), uri.Uri.ToString(), Work.ImageSource.Url);
                case Xamarin.Forms.StreamImageSource stream when stream.Stream != null:
                    return ("Stream" + stream.GetHashCode(), null, Work.ImageSource.Stream);
                default:
                    return (null, null, Work.ImageSource.Filepath);
            }
        }

        private static async Task<(byte[], LoadingResult)> ReadBytesAsync(XImageSource source, CancellationToken token)
        {
            switch (source)
            {
                case Xamarin.Forms.FileImageSource file:
                    var path = file.File;
                    if (!Path.IsPathRooted(path))
                        path = Path.Combine(AppContext.BaseDirectory, path);
                    return (await File.ReadAllBytesAsync(path, token).ConfigureAwait(false), LoadingResult.Disk);
                case Xamarin.Forms.UriImageSource uri:
                    return (await s_httpClient.GetByteArrayAsync(uri.Uri, token).ConfigureAwait(false), LoadingResult.Internet);
                case Xamarin.Forms.StreamImageSource streamSource:
                    using (var stream = await streamSource.Stream(token).ConfigureAwait(false))
                    using (var memory = new MemoryStream())
                    {
                        await stream.CopyToAsync(memory, 81920, token).ConfigureAwait(false);
                        return (memory.ToArray(), LoadingResult.Stream);
                    }
                default:
                    throw new NotSupportedException("Unsupported image source " + source?.GetType().Name);
            }
        }
    }
}
