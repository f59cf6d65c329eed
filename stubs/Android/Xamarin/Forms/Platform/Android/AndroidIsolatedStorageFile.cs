// Part of the Xamarin.Forms.Platform.Android stand-in: the app's isolated storage, a folder under its data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
	{
		readonly string root;

		public AndroidIsolatedStorageFile (string dataDir)
		{
			root = Path.Combine (dataDir, "isolated");
			Directory.CreateDirectory (root);
		}

		string Full (string path) => Path.Combine (root, path);

		public Task CreateDirectoryAsync (string path)
		{
			Directory.CreateDirectory (Full (path));
			return Task.CompletedTask;
		}

		public Task<bool> GetDirectoryExistsAsync (string path) => Task.FromResult (Directory.Exists (Full (path)));

		public Task<bool> GetFileExistsAsync (string path) => Task.FromResult (File.Exists (Full (path)));

		public Task<DateTimeOffset> GetLastWriteTimeAsync (string path) => Task.FromResult (new DateTimeOffset (File.GetLastWriteTimeUtc (Full (path))));

		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access) => Task.FromResult<Stream> (new FileStream (Full (path), mode, access));

		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream> (new FileStream (Full (path), mode, access, share));
	}
}
