// Stands in for Java.IO.File of Mono.Android: a path on this machine's file system.
using System;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/File", DoNotGenerateAcw = true)]
	public class File : Java.Lang.Object
	{
		public File (string pathname)
		{
			Path = pathname;
		}

		public File (File parent, string child)
			: this (System.IO.Path.Combine (parent.Path, child))
		{
		}

		public File (string parent, string child)
			: this (System.IO.Path.Combine (parent, child))
		{
		}

		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath (Path);
		public string CanonicalPath => AbsolutePath;
		public string Name => System.IO.Path.GetFileName (Path);
		public string Parent => System.IO.Path.GetDirectoryName (Path);
		public File ParentFile => Parent == null ? null : new File (Parent);
		public bool IsDirectory => System.IO.Directory.Exists (Path);
		public bool IsFile => System.IO.File.Exists (Path);

		/// <summary>The bytes free for this app on the file system of the path.</summary>
		public long UsableSpace {
			get {
				try {
					return new System.IO.DriveInfo (System.IO.Path.GetPathRoot (AbsolutePath)).AvailableFreeSpace;
				} catch (Exception) {
					return 0;
				}
			}
		}

		public bool Exists () => System.IO.File.Exists (Path) || System.IO.Directory.Exists (Path);

		public long Length () => System.IO.File.Exists (Path) ? new System.IO.FileInfo (Path).Length : 0;

		public bool Mkdirs ()
		{
			if (System.IO.Directory.Exists (Path))
				return false;
			System.IO.Directory.CreateDirectory (Path);
			return true;
		}

		public bool Delete ()
		{
			if (System.IO.File.Exists (Path)) {
				System.IO.File.Delete (Path);
				return true;
			}
			if (System.IO.Directory.Exists (Path)) {
				System.IO.Directory.Delete (Path);
				return true;
			}
			return false;
		}

		/// <summary>On this machine the files of the app are readable by the user already; readable by all is granted through the file's mode.</summary>
		public bool SetReadable (bool readable, bool ownerOnly)
		{
			if (!Exists ())
				return false;
			if (!OperatingSystem.IsWindows ()) {
				var mode = System.IO.File.GetUnixFileMode (Path);
				var others = System.IO.UnixFileMode.GroupRead | System.IO.UnixFileMode.OtherRead;
				mode = readable ? (ownerOnly ? mode | System.IO.UnixFileMode.UserRead : mode | System.IO.UnixFileMode.UserRead | others) : mode & ~(System.IO.UnixFileMode.UserRead | others);
				System.IO.File.SetUnixFileMode (Path, mode);
			}
			return true;
		}

		public bool SetReadable (bool readable) => SetReadable (readable, true);

		public override string ToString () => Path;
	}
}
