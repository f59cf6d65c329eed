/*
 * Checks that DataCache matches stored files by URL regardless of the auth query parameter and of
 * parameter order. It also checks that entries persist in the folder, so a new instance finds them
 * and still misses a different path.
 */
using System;
using System.IO;
using Common.Caching;
using Xunit;

namespace Field.Tests.Caching
{
    public class DataCacheTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "datacache-tests-" + Guid.NewGuid());

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void FileStoredUnderOneSessionIsFoundUnderAnotherAndSurvivesRestart()
        {
            var cache = new DataCache(folder);
            cache.Add("https://files.example.test/photo.jpg?auth=first-session&w=1", new byte[] { 1, 2, 3 });

            // A second instance on the same folder stands in for a restart, so the lookup must be
            // served from disk.
            var restarted = new DataCache(folder);
            Assert.True(restarted.Contains("https://files.example.test/photo.jpg?w=1&auth=second-session"));
            Assert.Equal(new byte[] { 1, 2, 3 }, restarted.Get("https://files.example.test/photo.jpg?w=1&auth=second-session"));
            Assert.False(restarted.Contains("https://files.example.test/other.jpg?w=1"));
        }
    }
}
