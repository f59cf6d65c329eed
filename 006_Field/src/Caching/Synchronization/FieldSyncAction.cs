/*
 * Base class for queued field sync actions. It keeps project, location and auxiliary data as flat
 * properties. AuxiliaryData itself is marked Ignore and persists only through its serialized
 * string. Subclasses use GetFieldService, CommitAttachments and GetErrorMessage from their Process
 * and error handling. Binary items live on disk in a folder named after ObjectGuid under the
 * outbox folder, with one subfolder per item holding a serialized post object and a file.
 * AddBinaryItems writes these folders, GetBinaryItems reads them back, and OnDeleted can remove
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using RalsaRo.Xml;
using RalsaRo.Util;
using Field.Service;
using Field.Services;
using Field.Utilities;
using SQLite;
using AccessToken = BimServer.Shared.Xamarin.Model.AccessToken;

namespace Field.Caching.Synchronization
{
    public abstract class FieldSyncAction<T, K> : SyncAction<T>, IFieldSyncAction where T : new() where K : new()
    {

        #region Properties

        public int ProjectID { get; set; }
        public int SoldUnitID { get; set; }
        public string DrawingExternalID { get; set; }
        public string LevelExternalID { get; set; }
        public int BaseBuildingID { get; set; }
        public double View2U { get; set; }
        public double View2V { get; set; }
        public double View3X { get; set; }
        public double View3Y { get; set; }
        public double View3Z { get; set; }
        public double? Target3X { get; set; }
        public double? Target3Y { get; set; }
        public double? Target3Z { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public LocationType LocationType { get; set; }
        public string RoomExternalID { get; set; }
        /// <summary>
        /// All zones are stored as one string joined by "|?". Location splits that string back into
        /// a list.
        /// </summary>
        public string Zones { get; set; }
        public string ElementUniqueID { get; set; }
        public string SerializedAuxiliaryData { get; set; }
        K _auxiliaryData = default(K);
        [Ignore]
        public K AuxiliaryData
        {
            get
            {
                // Deserializes lazily on the first read, and only when nothing is cached yet and a
                // serialized string exists.
                if (_auxiliaryData == null && !string.IsNullOrWhiteSpace(SerializedAuxiliaryData))
                {
                    _auxiliaryData = new Serializer().Deserialize<K>(SerializedAuxiliaryData);
                }

                // With nothing stored, this returns default(K), which is null for a class type.
                // Callers must handle that.
                if (_auxiliaryData == null)
                {
                    return default(K);
                }

                return _auxiliaryData;
            }
            set
            {
                // The cached object and the persisted string are written together, so the two stay
                // in sync.
                _auxiliaryData = value;
                SerializedAuxiliaryData = new Serializer().SerializeToString(_auxiliaryData);
            }
        }

        protected FieldServiceMobileClient GetFieldService(int? timeOutSeconds = null)
        {
            // Uses the action's own stored Auth, ProjectID and SoldUnitID.
            return WS.GetFieldService(Auth, ProjectID, SoldUnitID, timeOutSeconds);
        }

        public LocationCompactItem Location
        {
            get
            {
                // A new object is built on every read, so changes to it are not written back.
                // Zones "A|?B" gives ["A","B"], empty entries are removed, and null Zones stays
                // null.
                return new LocationCompactItem
                {
                    LevelExternalID = LevelExternalID,
                    DrawingExternalID = DrawingExternalID,
                    BuildingBaseID = BaseBuildingID,
                    LocationTypeID = LocationType.ToLocationType(),
                    Target3X = Target3X,
                    Target3Y = Target3Y,
                    Target3Z = Target3Z,
                    View3X = View3X,
                    View3Y = View3Y,
                    View3Z = View3Z,
                    View2U = View2U,
                    View2V = View2V,
                    Latitude = Latitude,
                    Longitude = Longitude,
                    RoomExternalID = RoomExternalID,
                    Zones = Zones?.Split(new string[] { "|?" }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                    ElementUniqueID = ElementUniqueID
                };
            }
        }

        /// <summary>
        /// A null location leaves every field unchanged. The View3 fields are not set by this
        /// overload.
        /// </summary>
        public void SetLocation(APP_PostLocation location, List<string> zones = null)
        {
            if(location != null)
            {
				DrawingExternalID = location.DrawingExternalID;
				LevelExternalID = location.LevelExternalID;
				BaseBuildingID = location.BuildingBaseID;
				View2U = location.MapU;
				View2V = location.MapV;
				Target3X = location.TargetX;
				Target3Y = location.TargetY;
				Target3Z = location.TargetZ;
                LocationType = location.GetLocationType();
				Latitude = location.Latitude;
				Longitude = location.Longitude;
				RoomExternalID = location.RoomExternalID;
                // Zones come from the argument, not from the location. For example, ["A","B"] is
                // stored as "A|?B".
                Zones = zones == null ? null : string.Join("|?", zones);
                // Keeps only the first BIM element's unique ID, or null if there are no elements.
                ElementUniqueID = location.BIMElements?.FirstOrDefault()?.ElementUniqueID;
                // When the location has no target, the World coordinates are used as the target
                // instead.
                if (location.GetTarget() == null)
                {
                    Target3X = location.WorldX;
                    Target3Y = location.WorldY;
                    Target3Z = location.WorldZ;
                }
			}
		}

        /// <summary>
        /// A null location leaves every field unchanged. View3 is read here only as a fallback
        /// target; the View3 properties of this action are not assigned.
        /// </summary>
        public void SetLocation(LocationCompactItem location)
        {
            if(location != null)
            {
                DrawingExternalID = location.DrawingExternalID;
                LevelExternalID = location.LevelExternalID;
                BaseBuildingID = location.BuildingBaseID;
                View2U = location.View2U;
                View2V = location.View2V;
                Target3X = location.Target3X;
                Target3Y = location.Target3Y;
                Target3Z = location.Target3Z;
                LocationType = location.GetLocationType();
                Latitude = location.Latitude;
                Longitude = location.Longitude;
                RoomExternalID = location.RoomExternalID;
                Zones = location.Zones == null ? null : string.Join("|?", location.Zones);
                ElementUniqueID = location.ElementUniqueID;

                // When the location has no target, its View3 point becomes the target.
                if (location.GetTarget() == null)
                {
                    Target3X = location.View3X;
                    Target3Y = location.View3Y;
                    Target3Z = location.View3Z;
                }
            }
        }

        /// <summary>
        /// The documents are materialized once, and an empty set returns at once. Each attachment
        /// becomes a job that uploads under a new file name and then calls onAttachmentCommitted.
        /// The jobs are passed to RunConcurrently with 5, so the callback runs inside Task.Run for
        /// each attachment.
        /// </summary>
        protected static async Task CommitAttachments<U>(FieldServiceMobileClient service, IEnumerable<U> documents, Func<U, byte[]> getData, Func<U, string> getExtensionWithoutDot, Action<U, string> onAttachmentCommitted)
        {
            var attachments = documents.ToList();
            if (!attachments.Any())
            {
                return;
            }

            await attachments.Select(attachment => (Func<Task>)(() => Task.Run(async () =>
            {
                // Trimming dots means "jpg" and ".jpg" both give "<new guid>.jpg".
                var fileName = Guid.NewGuid().ToString() + "." + getExtensionWithoutDot(attachment).Trim('.');

                var fileData = getData(attachment);
                var binaryStoreGuid = await UploadAsyncWithRetries(service, fileData, fileName, 3);

                onAttachmentCommitted(attachment, binaryStoreGuid);
            }))).ToList().RunConcurrently(5);
        }

        /// <summary>
        /// Each attempt requests a fresh upload slot. Starting with 3 retries allows up to four
        /// attempts, and the last exception is rethrown.
        /// </summary>
        static async Task<string> UploadAsyncWithRetries(FieldServiceMobileClient service, byte[] fileData, string fileName, int retries)
        {
            try
            {
                var binaryStoreGuidList = await service.CreateBinaryStoreUploadSlots2Async(1);

                // Exactly one slot is requested, so its first GUID is the one used.
                var binaryStoreGuid = binaryStoreGuidList.Value.First();
                // A URL-safe SHA-256 hash of the bytes is sent along with the upload.
                var sha256 = SHA256Tool.UrlSafeSHA256(fileData);
                await WS.BinaryUpload.Upload3Async(fileData, fileName, binaryStoreGuid, sha256);
                return binaryStoreGuid;
            }
            catch (Exception)
            {
                if (retries > 0)
                {
                    return await UploadAsyncWithRetries(service, fileData, fileName, retries - 1);
                }

                throw;
            }
        }



        #endregion

        #region General


        public string GetErrorMessage()
        {
            // Only these two exact messages are shown as a credentials error.
            if (ErrorMessage == "Unrecognized auth" || ErrorMessage == "Unrecognized user/password")
            {
                return L.T("Wrong password or email");
            }
            if (CalbedexUtil.IsInternetConnectivityError(ErrorMessage))
            {
                return L.T("Please check your internet connection.");
            }
            switch (ErrorCode)
            {
                case "InvalidInput":
                case "InvalidUserInput":
                    // Input validation messages are shown in full, with their newlines fixed.
                    return Language.FixNewLines(ErrorMessage);
                default:
                    // Any other message longer than 100 characters is cut to its first 100. A null
                    // message stays null.
                    if (ErrorMessage?.Length > 100)
                    {
                        return ErrorMessage.Substring(0, 100);
                    }
                    else
                    {
                        return ErrorMessage;
                    }
            }

        }


        public void DeleteActionFolder()
        {
            if (Directory.Exists(ActionFolderPath))
            {
                Directory.Delete(ActionFolderPath, true);
            }
        }
        #endregion

        #region Binaries Handling



        /// <summary>
        /// This is a lazy iterator that yields nothing when the binaries folder is missing.
        /// Subfolders are ordered by the Pad10 form of their paths.
        /// </summary>
        public IEnumerable<ActionBinaryItem<T1>> GetBinaryItems<T1>() where T1 : new()
        {
            var binariesFolder = ActionBinaryFolderPath;
            if (!Directory.Exists(binariesFolder))
                yield break;

            var binaryFolders = Directory.GetDirectories(binariesFolder).OrderBy(x => x.Pad10());

            foreach (var folder in binaryFolders)
            {
                var files = Directory.GetFiles(folder);
                var dataPath = files.FirstOrDefault(x => Path.GetFileName(x) == POST_DATA_NAME);
                // The file is found by its name without extension, because its extension varies
                // per item.
                var filePath = files.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == POST_FILE_NAME_WITHOUT_EXTENSION);
                // Every subfolder must contain postdata.xml. Otherwise dataPath is null and
                // reading it throws.
                var postData = new Serializer().Deserialize<T1>(File.ReadAllText(dataPath));
                yield return new ActionBinaryItem<T1>(postData, filePath);
            }
        }

        /// <summary>
        /// Returns true whenever the folder exists, even if it holds no items.
        /// </summary>
        public bool HasBinaryitems()
        {
            return Directory.Exists(ActionBinaryFolderPath);
        }

        const string POST_DATA_NAME = "postdata.xml";
        const string POST_FILE_NAME_WITHOUT_EXTENSION = "postfile"; //because we may get different extensions in one post, e.g. jpg, png, mp4, heic etc. Thus, we should figure out the extension from the path for the file

        /// <summary>
        /// A null or empty list returns early and leaves any existing folder untouched. With
        /// clearFolder false, new subfolders are added next to the old ones. Indexes restart at 0,
        /// so the GUID suffix keeps the names apart.
        /// </summary>
        public void AddBinaryItems<T1>(List<ActionBinaryItem<T1>> binaries, bool clearFolder = true) where T1 : new()
        {
            if (binaries?.Any() != true)
            {
                return;
            }

            var binariesFolder = ActionBinaryFolderPath;

            if (Directory.Exists(binariesFolder) && clearFolder)
            {
                Directory.Delete(binariesFolder, true);
            }

            Directory.CreateDirectory(binariesFolder);

            for (int i = 0; i < binaries.Count; i++)
            {
                var content = binaries[i];

                var serializedPostObject = new Serializer().SerializeToString(content.PostObject);
                // Names look like "0_<guid>" and "1_<guid>", so the list index is kept in the
                // folder name.
                var uniqueFolderName = i.ToString() + "_" + Guid.NewGuid().ToString();
                var folderPath = Path.Combine(binariesFolder, uniqueFolderName);
                var dataPath = Path.Combine(folderPath, POST_DATA_NAME);
                var filePath = Path.Combine(folderPath, POST_FILE_NAME_WITHOUT_EXTENSION + content.FileExtensionWithDot);

                Directory.CreateDirectory(folderPath);
                File.WriteAllText(dataPath, serializedPostObject);
                // Items built from bytes are written directly. Items built from a path are copied
                // from that file.
                if (content.FileBytes == null)
                {
                    File.Copy(content.LocalFilePath, filePath);
                }
                else
                {
                    File.WriteAllBytes(filePath, content.FileBytes);
                }
            }
        }

        /// <summary>
        /// The path depends on ObjectGuid, so it must be set before any binary or folder method is
        /// used.
        /// </summary>
        public string ActionFolderPath => Path.Combine(OutboxExtensions.OutboxBinaryFolderPath, ObjectGuid);

        public string ActionBinaryFolderPath => Path.Combine(ActionFolderPath, "Binaries");

        /// <summary>
        /// Runs the base deletion first. Failures while removing the folder are reported to crash
        /// reporting, not thrown.
        /// </summary>
        public override void OnDeleted(bool deleteActionFolder)
        {
            base.OnDeleted(deleteActionFolder);
            try
            {
                if (deleteActionFolder)
                {
                    DeleteActionFolder();
                }
            }
            catch (Exception ex)
            {
                CrashReporting.ReportError(ex);
            }
        }
        #endregion
    }



    /// <summary>
    /// One constructor sets LocalFilePath and the other sets FileBytes. AddBinaryItems chooses
    /// between them by checking whether FileBytes is null.
    /// </summary>
    public class ActionBinaryItem<T> where T : new()
    {
        public T PostObject { get; }
        public string LocalFilePath { get; }
        public byte[] FileBytes { get; }
        public string FileExtensionWithDot { get; }

        public ActionBinaryItem(T postObject, string localFilePath)
        {
            PostObject = postObject;
            LocalFilePath = localFilePath;
            // The extension comes from the local path and includes its dot, for example ".jpg".
            FileExtensionWithDot = Path.GetExtension(localFilePath);
        }

        public ActionBinaryItem(T postObject, byte[] fileBytes, string fileExtensionWithDot)
        {
            PostObject = postObject;
            FileBytes = fileBytes;
            FileExtensionWithDot = fileExtensionWithDot;
        }
    }

}
