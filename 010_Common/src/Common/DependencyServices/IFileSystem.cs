using System.IO;

namespace Common.DependencyServices
{
    /// <summary>
    /// The app's storage folders on the device.
    /// </summary>
    public abstract class IFileSystem
    {
        /// <summary>
        /// The app's private documents folder.
        /// </summary>
        public abstract string RootFolderPath { get; }

        /// <summary>
        /// A folder the system may clear when storage runs low.
        /// </summary>
        public abstract string CacheFolderPath { get; }

        /// <summary>
        /// A cache folder that stays until the app removes it.
        /// </summary>
        public abstract string PersistentCacheFolderPath { get; }

        /// <summary>
        /// Writes the rest of the stream into the file at path (replacing it), creating its folder
        /// when needed.
        /// </summary>
        public virtual void WriteStream(string path, Stream stream)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                stream.CopyTo(file);
        }
    }
}
