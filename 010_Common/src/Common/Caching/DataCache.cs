using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.DependencyServices;

namespace Common.Caching
{
    /// <summary>
    /// Files downloaded from URLs (photos, attachments, templates, drawings), kept on disk so they
    /// can be used offline. A file is stored under the hash of its URL without the "auth" query
    /// value, so the same file fetched in another session is found again.
    /// </summary>
    public class DataCache
    {
        static DataCache s_instance;
        static readonly object s_instanceLock = new object();

        public static DataCache Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    if (s_instance == null)
                        s_instance = new DataCache(Path.Combine(DependencyServiceFactory.FileSystem.PersistentCacheFolderPath, "DataCache"));
                    return s_instance;
                }
            }
            set
            {
                lock (s_instanceLock)
                    s_instance = value;
            }
        }

        static readonly HttpClient s_httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        /// <summary>
        /// Server addresses as the app names them (scheme, host and port, e.g.
        /// "https://localhost:54799/") → where they are fetched from instead; a setting, so runs can
        /// point them at this machine. A file stays cached under the URL the app named.
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> AddressSettings = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static string FetchAddress(string url)
        {
            foreach (var setting in AddressSettings)
                if (url.StartsWith(setting.Key, StringComparison.OrdinalIgnoreCase))
                    return setting.Value + url.Substring(setting.Key.Length);
            return url;
        }

        readonly ConcurrentDictionary<string, SemaphoreSlim> downloadLocks = new ConcurrentDictionary<string, SemaphoreSlim>();

        public string FolderPath { get; }

        public DataCache(string folderPath)
        {
            FolderPath = folderPath;
            Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// A cached file opened for reading; Stream is null when the file could not be had.
        /// </summary>
        public class StreamResult : IDisposable
        {
            public string Url { get; }
            public string LocalPath { get; }
            public Stream Stream { get; }

            public StreamResult(string url, string localPath, Stream stream)
            {
                Url = url;
                LocalPath = localPath;
                Stream = stream;
            }

            /// <summary>
            /// The whole content, or null when the file could not be had.
            /// </summary>
            public byte[] GetBytes()
            {
                if (Stream == null)
                    return null;
                if (Stream.CanSeek)
                    Stream.Position = 0;
                using (var memory = new MemoryStream())
                {
                    Stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }

            public void Dispose()
            {
                Stream?.Dispose();
            }
        }

        /// <summary>
        /// The URL without its "auth" query value, e.g. "https://h/f.jpg?auth=x&amp;w=1" gives
        /// "https://h/f.jpg?w=1".
        /// </summary>
        public string RemoveAuthFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            int query = url.IndexOf('?');
            if (query < 0)
                return url;
            var fragmentIndex = url.IndexOf('#', query);
            var fragment = fragmentIndex < 0 ? "" : url.Substring(fragmentIndex);
            var queryText = fragmentIndex < 0 ? url.Substring(query + 1) : url.Substring(query + 1, fragmentIndex - query - 1);
            var kept = queryText.Split('&').Where(p => p.Length > 0 && !p.StartsWith("auth=", StringComparison.OrdinalIgnoreCase) && !string.Equals(p, "auth", StringComparison.OrdinalIgnoreCase)).ToList();
            return url.Substring(0, query) + (kept.Any() ? "?" + string.Join("&", kept) : "") + fragment;
        }

        /// <summary>
        /// Where the file of url is (or would be) kept.
        /// </summary>
        public string GetLocalFilePath(string url)
        {
            var key = RemoveAuthFromUrl(url) ?? "";
            string hash;
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("x2")));
            var path = key;
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
                path = path.Substring(0, cut);
            var extension = Path.GetExtension(path);
            if (extension.Length > 10 || extension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                extension = "";
            return Path.Combine(FolderPath, hash + extension);
        }

        public bool Contains(string url)
        {
            return !string.IsNullOrEmpty(url) && File.Exists(GetLocalFilePath(url));
        }

        /// <summary>
        /// The cached content of url, or null when it is not cached.
        /// </summary>
        public byte[] Get(string url)
        {
            if (!Contains(url))
                return null;
            try
            {
                return File.ReadAllBytes(GetLocalFilePath(url));
            }
            catch (IOException)
            {
                return null;
            }
        }

        public void Add(string url, byte[] data)
        {
            var path = GetLocalFilePath(url);
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".part";
            File.WriteAllBytes(temp, data);
            File.Copy(temp, path, true);
            File.Delete(temp);
        }

        public void Remove(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            var path = GetLocalFilePath(url);
            if (File.Exists(path))
                File.Delete(path);
        }

        public void RemoveAll()
        {
            foreach (var file in Directory.GetFiles(FolderPath))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Opens the cached file of url, downloading it first when it is not cached. Throws when
        /// it can be neither found nor downloaded.
        /// </summary>
        public virtual async Task<StreamResult> GetOrDownload(string url)
        {
            if (!Contains(url))
                await Download(url, false);
            var path = GetLocalFilePath(url);
            return new StreamResult(url, path, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        /// <summary>
        /// GetOrDownload for each URL; a URL that could not be had gives a result without stream.
        /// </summary>
        public virtual async Task<List<StreamResult>> GetOrDownload(List<string> urls, int maxParallel = 5)
        {
            var results = new StreamResult[urls.Count];
            using (var gate = new SemaphoreSlim(Math.Max(1, maxParallel)))
            {
                await Task.WhenAll(urls.Select(async (url, i) =>
                {
                    await gate.WaitAsync();
                    try
                    {
                        results[i] = await GetOrDownload(url);
                    }
                    catch (Exception)
                    {
                        results[i] = new StreamResult(url, GetLocalFilePath(url), null);
                    }
                    finally
                    {
                        gate.Release();
                    }
                }));
            }
            return results.ToList();
        }

        /// <summary>
        /// Gets the URLs not cached yet; success gets the URLs, error the first failure.
        /// </summary>
        public void GetOrDownload(List<string> urls, Action<Exception> error, Action<List<string>> success)
        {
            Task.Run(async () =>
            {
                try
                {
                    await DownloadAll(urls.Where(u => !Contains(u)).ToList(), 5);
                    success?.Invoke(urls);
                }
                catch (Exception e)
                {
                    error?.Invoke(e);
                }
            });
        }

        /// <summary>
        /// Downloads url (again) and stores it.
        /// </summary>
        public Task DownloadAndAddAsync(string url)
        {
            return Download(url, true);
        }

        /// <summary>
        /// Downloads every URL (again), at most maxParallel at once; throws the first failure
        /// after all were tried.
        /// </summary>
        public Task DownloadAndAddAsync(List<string> urls, int maxParallel)
        {
            return DownloadAll(urls, maxParallel);
        }

        public void DownloadAndAdd(List<string> urls, Action<Exception> error, Action<List<string>> success, int maxParallel)
        {
            Task.Run(async () =>
            {
                try
                {
                    await DownloadAll(urls, maxParallel);
                    success?.Invoke(urls);
                }
                catch (Exception e)
                {
                    error?.Invoke(e);
                }
            });
        }

        /// <summary>
        /// True when the server answers the URL with success.
        /// </summary>
        public async Task<bool> CanAccessRemoteFile(string url)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Head, FetchAddress(url)))
                using (var response = await s_httpClient.SendAsync(request))
                    return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        async Task DownloadAll(List<string> urls, int maxParallel)
        {
            Exception first = null;
            using (var gate = new SemaphoreSlim(Math.Max(1, maxParallel)))
            {
                await Task.WhenAll(urls.Distinct().Select(async url =>
                {
                    await gate.WaitAsync();
                    try
                    {
                        await Download(url, true);
                    }
                    catch (Exception e)
                    {
                        Interlocked.CompareExchange(ref first, e, null);
                    }
                    finally
                    {
                        gate.Release();
                    }
                }));
            }
            if (first != null)
                throw first;
        }

        /// <summary>
        /// Fetches url into the cache; downloads of the same file wait for each other, and with
        /// force false a file another download just stored is kept.
        /// </summary>
        protected async Task Download(string url, bool force)
        {
            var path = GetLocalFilePath(url);
            var gate = downloadLocks.GetOrAdd(path, _ => new SemaphoreSlim(1));
            await gate.WaitAsync();
            try
            {
                if (!force && File.Exists(path))
                    return;
                var data = await s_httpClient.GetByteArrayAsync(FetchAddress(url));
                Add(url, data);
            }
            finally
            {
                gate.Release();
            }
        }
    }
}
