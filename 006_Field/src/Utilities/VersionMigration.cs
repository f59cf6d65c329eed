/*
 * Runs at start-up to handle an app version change. It saves the previous version details and
 * clears user, project and language caches on a major or minor release change or when forced. On
 * iOS it also rewrites stored 3D model and room paths, and then it stores the current version. Run
 * returns whether caches were deleted, together with login and project details captured before
 * anything was cleared. Separate helpers list and delete cache database files, and on iOS they
 * wipe offline caches when the user has set a flag in settings.
 */
using Common.DependencyServices;
using Common.Models;
using Common.Repositories;
using Common.Utilities;
using Field.Caching;
using Field.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class VersionMigration
    {
        private const string PROJECT_CACHE_POSTFIX = "Project";
        private const string USER_CACHE_POSTFIX = "User";
        private const string APARTMENT_CACHE_POSTFIX = "Apartment";
        private const string CLEAR_CACHE_KEY = "clear_cache_settings_bundle";

        /// <summary>
        /// Kept in app settings and set to the current time on each version change.
        /// </summary>
        public static DateTime? AppUpdatedDateTime
        {
            get => AppSettings.GetDateTime("AppUpdatedDateTime");
            set => AppSettings.SetDateTime("AppUpdatedDateTime", value);
        }

        public static string PreviousVersionNumber
        {
            get => AppSettings.GetString("PreviousVersionNumber");
            private set => AppSettings.SetString("PreviousVersionNumber", value);
        }

        public static string PreviousVersionCode
        {
            get => AppSettings.GetString("PreviousVersionCode");
            private set => AppSettings.SetString("PreviousVersionCode", value);
        }

        /// <summary>
        /// Runs required actions depending on version update, e.g. to clear local caches
        /// </summary>
        /// <returns>True if migration ended up deleting caches</returns>
        public static (bool, MigrationData) Run(bool forceDeleteCaches = false)
        {
            // Captured before ClearSettings can run, so the caller still has the endpoint, auth
            // and project needed to restore the session.
            var migrationData = new MigrationData
            {
                FieldEndPoint = UserData.EndPoint,
                Auth = UserData.Auth,
                ProjectID = UserData.ProjectID,
                SoldUnitID = UserData.SoldUnitID,
            };

            var didDeleteCaches = false;
            var newVersionNumber = VersionCheckBase.VersionNumber;
            var savedVersionNumber = AppData.VersionNumber;
            var newVersionCode = DependencyService.Get<IAppUtils>().GetAppVersionCode();
            var savedVersionCode = AppData.VersionCode;
            // Any difference counts as an update, including a first start where nothing was saved
            // yet.
            var hasUpdatedVersion = savedVersionNumber != newVersionNumber;

            if (hasUpdatedVersion)
            {
                // These must be written before AppData is overwritten at the end, or the old
                // values are lost.
                PreviousVersionNumber = savedVersionNumber;
                PreviousVersionCode = savedVersionCode;
                AppUpdatedDateTime = DateTime.Now;
            }

            /*
             * Deletes local caches if needed due to version change
             */
            if (hasUpdatedVersion || forceDeleteCaches)
            {
                Analytics.TrackEvent("App", "Version updated", savedVersionNumber + " -> " + newVersionNumber);

                try
                {
                    // Example: 4.2.1 to 4.3.0 is a release update, while 4.2.1 to 4.2.2 is not.
                    var isReleaseUpdate = IsReleaseUpdate(savedVersionNumber, newVersionNumber);

                    if (isReleaseUpdate)
                    {
                        //Delete user enabled settings because default values might have changed
                        DC2Utilities.IsDC2UserEnabled = null;
                        VulkanUtilities.IsVulkanUserEnabled = null;
                    }

                    // A forced call clears caches even for a patch update. The user-enabled
                    // settings above are reset only on a release update.
                    if (isReleaseUpdate || forceDeleteCaches)
                    {
                        ClearCaches();
                        UserData.ClearSettings();
                        didDeleteCaches = true;
                    }

                    // Runs on every version change, release or not, and does nothing off iOS.
                    UpdatePathsInModelsAndRoomsFilesiOS();
                }
                catch (Exception e)
                {
                    // Failures are only reported. The new version is still saved below, so the
                    // migration is not attempted again on the next start.
                    CrashReporting.ReportError(e);
                }
            }

            AppData.VersionNumber = newVersionNumber;
            AppData.VersionCode = newVersionCode;
            AppData.SaveSettings();

            return (didDeleteCaches, migrationData);
        }

        /// <summary>
        /// Null is treated as empty, and an empty saved version, as on a first start, counts as a
        /// release. Otherwise both strings must parse with System.Version, or the result is false.
        /// Then a higher major or a higher minor number counts, e.g. 1.9 to 2.0 via major and 2.3
        /// to 2.4 via minor, while 2.3 to 2.3.5 does not.
        /// </summary>
        private static bool IsReleaseUpdate(string savedVersion, string currentVersion)
        {
            savedVersion ??= "";
            currentVersion ??= "";

            if (savedVersion == currentVersion)
                return false;

            if (savedVersion == "")
                return true;

            return Version.TryParse(savedVersion, out var savedSemanticVersion)
                   && Version.TryParse(currentVersion, out var currentSemanticVersion)
                   && (
                       savedSemanticVersion.Major < currentSemanticVersion.Major
                       || savedSemanticVersion.Minor < currentSemanticVersion.Minor
                   );
        }

        /// <summary>
        /// Deletes each listed file in turn, and an exception on one file stops the rest.
        /// </summary>
        public static void DeleteUserAndProjectCaches()
        {
            foreach (var file in GetUserAndProjectCacheFiles())
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Scans only the top level of the root folder, or of ../Library beside it on iOS. It keeps
        /// files whose name without extension ends in Project, User or Apartment, e.g.
        /// 42Project.db, and the match is case-sensitive.
        /// </summary>
        public static List<string> GetUserAndProjectCacheFiles()
        {
            var relevantDBPostfixes = new List<string> { PROJECT_CACHE_POSTFIX, USER_CACHE_POSTFIX, APARTMENT_CACHE_POSTFIX };
            var cachesLocation = DependencyService.Get<IFileSystem>().RootFolderPath;
            if (Device.RuntimePlatform == Device.iOS)
                cachesLocation = Path.Combine(cachesLocation, "..", "Library");
            var filesList = Directory.GetFiles(cachesLocation);
            var userAndProjectCacheFiles = new List<string>();

            foreach (var file in filesList)
            {
                var filename = Path.GetFileNameWithoutExtension(file);
                if (relevantDBPostfixes.Any(db => filename.EndsWith(db)))
                    userAndProjectCacheFiles.Add(file);
            }

            return userAndProjectCacheFiles;
        }

        /// <summary>
        /// Offline caching exists both on iOS and Android, but only on iOS does the deletion of this much storage occur as it seems to
        /// really throttle the system
        /// </summary>
        public static void ClearOfflineCacheIfRequestedByUseriOS(bool forceLogout = true)
        {
            // Only iOS acts, and only when the clear-cache flag in app settings is true.
            if (Device.RuntimePlatform != Device.iOS)
                return;

            if (!DependencyServiceFactory.AppSettings.GetBool(CLEAR_CACHE_KEY))
                return;

            try
            {
                if (forceLogout)
                    Views.ModulesTabbedPage.LogOut();

                DeleteUserAndProjectCaches();
                // Removes the whole persistent cache folder recursively, including any b3d model
                // data.
                Directory.Delete(DependencyServiceFactory.FileSystem.PersistentCacheFolderPath, true);
                DeleteCachedFolderFiles();
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
            }

            // The flag is cleared even when a deletion failed, so the wipe runs at most once per
            // request.
            DependencyServiceFactory.AppSettings.SetBool(CLEAR_CACHE_KEY, false);
        }

        /// <summary>
        /// Deletes every subfolder of the cache folder, then any remaining files found recursively.
        /// The folder itself stays in place.
        /// </summary>
        private static void DeleteCachedFolderFiles()
        {
            var cacheDirectories = Directory.GetDirectories(DependencyServiceFactory.FileSystem.CacheFolderPath);

            foreach (var directory in cacheDirectories)
            {
                Directory.Delete(directory, true);
            }

            foreach (var file in FileUtilities.GetFilesRecursively(DependencyServiceFactory.FileSystem.CacheFolderPath))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// For each subfolder of b3d in the persistent cache, rewrites the ElementsDirName
        /// attribute in models.xml and every RoomsPropertiesDirName under RoomDataList in rooms.xml
        /// so they start at the current persistent cache path. Each file that exists is written
        /// back even when nothing changed.
        /// </summary>
        private static void UpdatePathsInModelsAndRoomsFilesiOS()
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            var newFS = DependencyServiceFactory.FileSystem;
            var b3dDir = Path.Combine(newFS.PersistentCacheFolderPath, "b3d");

            if (!Directory.Exists(b3dDir))
                return;

            var directories = Directory.GetDirectories(b3dDir);

            foreach (var directory in directories)
            {
                string modelsPath = Path.Combine(directory, "models.xml");

                if (File.Exists(modelsPath))
                {
                    var modelsRoot = XElement.Parse(File.ReadAllText(modelsPath));
                    var rootAttributes = modelsRoot.Attributes();
                    var elementsDirectory = rootAttributes.FirstOrDefault(attribute => attribute.Name == "ElementsDirName");
                    var oldElementsDir = elementsDirectory?.Value;

                    if (!string.IsNullOrWhiteSpace(oldElementsDir))
                    {
                        elementsDirectory.Value = GetUpdatedPersistentCachePath(oldElementsDir, newFS);
                    }

                    var updatedModelsContent = modelsRoot.ToString();
                    File.WriteAllText(modelsPath, updatedModelsContent);
                }

                string roomsPath = Path.Combine(directory, "rooms.xml");

                if (File.Exists(roomsPath))
                {
                    var roomsRoot = XElement.Parse(File.ReadAllText(roomsPath));
                    var roomDataListElement = roomsRoot.Elements().FirstOrDefault(element => element.Name == "RoomDataList");

                    if (roomDataListElement != null)
                    {
                        foreach (var childElement in roomDataListElement.Elements())
                        {
                            var roomAttributes = childElement.Attributes();
                            var roomsPropertiesDirectory = roomAttributes.FirstOrDefault(attribute => attribute.Name == "RoomsPropertiesDirName");
                            var oldRoomsPropertiesDir = roomsPropertiesDirectory?.Value;

                            if (!string.IsNullOrWhiteSpace(oldRoomsPropertiesDir))
                            {
                                roomsPropertiesDirectory.Value = GetUpdatedPersistentCachePath(oldRoomsPropertiesDir, newFS);
                            }
                        }
                    }

                    var updatedRoomsContent = roomsRoot.ToString();
                    File.WriteAllText(roomsPath, updatedRoomsContent);
                }
            }
        }

        /// <summary>
        /// Takes everything before the first "/b3d/" as the old root and swaps in the current path.
        /// For example, "/old/Caches/b3d/12/elements" with a current root of "/new/Caches" becomes
        /// "/new/Caches/b3d/12/elements". The path must contain "/b3d/", and Replace swaps every
        /// occurrence of the old root.
        /// </summary>
        private static string GetUpdatedPersistentCachePath(string oldDirectory, IFileSystem fs)
        {
            int subFolderStartPos = oldDirectory.IndexOf("/b3d/", StringComparison.InvariantCulture);
            string oldPathRoot = oldDirectory.Substring(0, subFolderStartPos);
            string updatedDirectory = oldDirectory.Replace(oldPathRoot, fs.PersistentCacheFolderPath);

            return updatedDirectory;
        }

        /// <summary>
        /// Called by Run on release updates or forced runs. It also removes cached language files.
        /// </summary>
        public static void ClearCaches()
        {
            DeleteUserAndProjectCaches();
            Language.ClearCachedLanguageFiles();
        }
    }
    public class MigrationData
    {
        public string FieldEndPoint;
        public string Auth;
        public int ProjectID;
        public int SoldUnitID;

        /// <summary>
        /// True only for non-blank auth, a positive project ID and a user that is not a demo user.
        /// </summary>
        public bool CanMigrate => !string.IsNullOrWhiteSpace(Auth) && ProjectID > 0 && !FreeBIMUtilities.IsDemoUser(Auth);
    }
}
