/*
 * Supplies folder paths through the Xamarin.Forms dependency service: the personal root folder,
 * the app cache folder, and a persistent cache folder under the root that is created the first
 * time it is read.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Common.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(Common.iOS.DependencyServices.FileSystem))]
namespace Common.iOS.DependencyServices
{
	[Xamarin.Forms.Internals.Preserve]
	public class FileSystem : IFileSystem
	{
		static readonly object fileSystemLock = new object();

		public override string RootFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		public override string CacheFolderPath => Android.App.Application.Context.CacheDir.AbsolutePath;
		public override string PersistentCacheFolderPath
		{
			get
			{
				// The lock keeps concurrent readers from racing between the existence check and
				// directory creation, so every read returns the same path.
				lock (fileSystemLock)
				{
					var root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					var persistentCachePath = Path.Combine(root, "PersistentCache");
					if (!System.IO.Directory.Exists(persistentCachePath))
						System.IO.Directory.CreateDirectory(persistentCachePath);
					return persistentCachePath;
				}
			}
		}
	}
}
