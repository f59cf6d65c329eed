/*
 * Provides the on-disk store that each recovery singleton builds on. It uses a folder under the
 * file system root, named by FolderName and the current user and project, which holds Recovery.xml
 * and a Photos subfolder of files named by Guid. To write, subclasses call
 * CreateCancellationToken, CreateDirectory and SaveRecoveryContainer in that order. They call Get
 * to read back and ClearFolder to cancel and delete. Lock is static, so every instance with the
 * same T shares it.
 */
using System;
using System.IO;
using System.Threading;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using RalsaRo.Xml;

namespace Field.Utilities
{
    public class DataRecoveryBase<T> where T : new()
    {
        private static readonly IFileSystem FS = DependencyServiceFactory.FileSystem;
        protected static readonly object Lock = new object();
        private readonly string FolderName;
        public CancellationTokenSource CancellationTokenSource;

        /// <summary>
        /// Recomputed on each access from UserData, so the paths follow the current user and
        /// project.
        /// </summary>
        protected string UserAndProjectFolder =>
            FolderName + "_" + UrlUtilities.Sanitize(UserData.UserID.ToString(), UserData.ProjectID.ToString());

        private string DataRecoveryFolder => Path.Combine(FS.RootFolderPath, UserAndProjectFolder);
        protected string DataRecoveryPhotoFolder => Path.Combine(DataRecoveryFolder, "Photos");
        private string DataRecoveryFile => Path.Combine(DataRecoveryFolder, "Recovery.xml");

        public bool HasRecoveryData => Directory.Exists(DataRecoveryFolder) && File.Exists(DataRecoveryFile);

        public DataRecoveryBase(string folderName)
        {
            FolderName = folderName;
        }

        /// <summary>
        /// Overwrites the whole file. The folder must already exist, so CreateDirectory has to run
        /// first.
        /// </summary>
        public void SaveRecoveryContainer(T dataContainer)
        {
            var xml = new Serializer().SerializeToString(dataContainer);
            File.WriteAllText(DataRecoveryFile, xml);
        }

        /// <summary>
        /// Returns true only if the top folder was missing. For example, on an empty root it
        /// returns true; if only Photos is later deleted, the next call recreates Photos and
        /// returns false.
        /// </summary>
        public bool CreateDirectory()
        {
            var createdDirectory = false;
            if (!Directory.Exists(DataRecoveryFolder))
            {
                Directory.CreateDirectory(DataRecoveryFolder);
                createdDirectory = true;
            }

            if (!Directory.Exists(DataRecoveryPhotoFolder))
            {
                Directory.CreateDirectory(DataRecoveryPhotoFolder);
            }

            return createdDirectory;
        }

        /// <summary>
        /// Any failure is reported with the XML read so far, which is empty if the read failed.
        /// That includes a missing file, bad XML or an exception from onSucceeded. The folder is
        /// then deleted and default is returned, which is null for a class T.
        /// </summary>
        public virtual T Get(Action<T> onSucceeded)
        {
            var xml = string.Empty;
            try
            {
                xml = File.ReadAllText(DataRecoveryFile);
                var result = new Serializer().Deserialize<T>(xml);
                onSucceeded?.Invoke(result);
                return result;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e, xml);
                ClearFolder();
                return default;
            }
        }

        public virtual T GetContainer()
        {
            return Get(null);
        }

        public void ClearFolder()
        {
            // Cancels a pending save first, so a save that checks its token after this point skips
            // the XML write.
            CancellationTokenSource?.Cancel();

            // Deletion errors are ignored, leaving whatever could not be removed.
            try
            {
                if (Directory.Exists(DataRecoveryFolder))
                {
                    Directory.Delete(DataRecoveryFolder, true);
                }
            }
            catch (Exception)
            {
            }
        }

        public void CopyFileToDestination(string photoFile, string destination, bool overwrite = true)
        {
            File.Copy(photoFile, destination, overwrite);
        }

        /// <summary>
        /// Cancels the previous source and replaces it, so at most one save per instance holds a
        /// live token.
        /// </summary>
        public CancellationToken CreateCancellationToken()
        {
            CancellationTokenSource?.Cancel();
            CancellationTokenSource = new CancellationTokenSource();
            return CancellationTokenSource.Token;
        }
    }
}
