/*
 * Supports the capture features (photo albums, 360 images, site walks): settings stored in
 * AppSettings, conversions between server, post and CapturePhotoFile models, default naming,
 * access-level lookup and device checks. QuickAdd either appends a 360 image to a pending
 * CaptureAction found by the callout's Guid, or commits a new action to the outbox. It then
 * removes the cached location point. Outdated checks compare the Modified value of the
 * location-point cache with that of the local capture list through RegistrationUtilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities.ExtensionMethods;
using MiraTro.Shared;
using Syncfusion.Linq;
using Xamarin.Essentials;

namespace Field.Utilities
{
    public static class CaptureUtilities
    {
        public static bool HasRequestedPermissionFromSitewalk
        {
            // Persisted under a fixed settings key.
            get => AppSettings.GetBoolean("HasRequestedPermissionFromSitewalk");
            set => AppSettings.SetBoolean("HasRequestedPermissionFromSitewalk", value);
        }

        public static List<string> UnsupportedAutoCameraConnectionManufacturerList
        {
            get
            {
                List<string> list = null;
                try
                {
                    // The list is stored as one '|'-separated string; a read error is reported and
                    // null is returned.
                    list = AppSettings.GetList("UnsupportedAutoCameraConnectionManufacturerList", s => s, '|');
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex);
                }

                return list;
            }
            set
            {
                try
                {
                    // A write error is reported and swallowed, so the setting may stay unchanged.
                    AppSettings.SetList("UnsupportedAutoCameraConnectionManufacturerList", value, '|');
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex);
                }
            }
        }

        public const int LOCATION_POINT_NAME_MAX_LENGTH = 200;

        public static APP_PostCaptureLocationPoint CreateEmptyPost(BimSelection selection, CaptureTypeEnum captureType)
        {
            // ID 0 and a fresh Guid mark a new point; Location is null when there is no selection,
            // and Items starts empty.
            return new APP_PostCaptureLocationPoint
            {
                ID = 0,
                Guid = Guid.NewGuid().ToString(),
                Name = GetLocationPointDefaultName(selection, captureType),
                Location = selection == null ? null : selection.ToPostLocation(),
                Items = new List<APP_PostCaptureItem>(),
                LocationChanged = false
            };
        }

        public static APP_PostCaptureLocationPoint ToPostLocationPoint(this APP_CaptureLocationPoint locationPoint)
        {
            // The server ID is kept, and a null or empty Guid is replaced, so the post always
            // carries one.
            return new APP_PostCaptureLocationPoint
            {
                ID = locationPoint.ID,
                Guid = string.IsNullOrEmpty(locationPoint.Guid) ? Guid.NewGuid().ToString() : locationPoint.Guid,
                Name = locationPoint.Name,
                Location = LocationUtilities.ToPostLocation(locationPoint.Location2),
                Items = new List<APP_PostCaptureItem>(),
                LocationChanged = false
            };
        }

        public static APP_PostCaptureLocationPoint From(this APP_CaptureCompactItem compactItem)
        {
            // The ID comes from the compact item, but each call makes a new Guid.
            return new APP_PostCaptureLocationPoint
            {
                ID = compactItem.ID,
                Guid = Guid.NewGuid().ToString(),
                Name = compactItem.Name,
                Location = compactItem.Location.ToPostLocation(),
                Items = new List<APP_PostCaptureItem>(),
                LocationChanged = false
            };
        }

        public static string GetLocationPointDefaultName(BimSelection selection, CaptureTypeEnum captureType)
        {
            // The name comes from the room name with its number (joined by a space), else the
            // level name, else the drawing name, and may be null when none exist. For example, a
            // room "Kitchen" numbered "1.02" gives "Kitchen 1.02".
            string spaceName = selection?.Room?.Name?.Trim();
            string spaceNumber = selection?.Room?.Number?.Trim();
            string levelName = selection?.Level?.Name?.Trim();
            string drawingName = selection?.Drawing?.Name?.Trim();

            string defaultName;
            if (!string.IsNullOrWhiteSpace(spaceName))
            {
                defaultName = CalbedexUtil.Join(" ", spaceName, spaceNumber);
            }
            else if (!string.IsNullOrWhiteSpace(levelName))
            {
                defaultName = levelName;
            }
            else
            {
                defaultName = drawingName;
            }

            // Only photos get the local "dd-MM-yyyy HH:mm" time appended after " - "; 360 images
            // keep the plain name.
            if (captureType == CaptureTypeEnum.Photo)
            {
                defaultName = CalbedexUtil.Join(" - ", defaultName, DateTime.Now.ToString("dd-MM-yyyy HH:mm"));
            }

            return defaultName;
        }

        public static CapturePhotoFile ToCapturePhotoFile(this APP_CaptureItem item)
        {
            // The creation date conversion must yield a value, since .Value on an empty nullable
            // throws.
            return new CapturePhotoFile
            {
                ID = item.ID,
                Guid = item.Guid,
                Type = item.Type,
                ImageURL = item.ImageURL,
                ThumbnailURL = item.ThumbnailURL,
                CreationDate = item.CreationDate.ToDateTime().Value
            };
        }

        public static CapturePhotoFile ToCapturePhotoFile(this APP_PostCaptureItem item)
        {
            // The same temporary file path serves as both image and thumbnail.
            string path = Photo360.CreateTemporary360PhotoFile(item.ImageBytes);

            return new CapturePhotoFile
            {
                ID = item.ID,
                Guid = item.Guid,
                Type = item.Type,
                CreationDate = item.CreationDate.ToDateTime().Value,
                ImageURL = path,
                ThumbnailURL = path
            };
        }

        public static CapturePhotoFile ToCapturePhotoFile(this ActionBinaryItem<APP_PostCaptureItem> actionBinaryItem)
        {
            var item = actionBinaryItem.PostObject;
            // Built from the outbox item's local file path instead of in-memory bytes; image and
            // thumbnail again share one path.
            string path = Photo360.CreateTemporary360PhotoFile(actionBinaryItem.LocalFilePath);

            return new CapturePhotoFile
            {
                ID = item.ID,
                Guid = item.Guid,
                Type = item.Type,
                CreationDate = item.CreationDate.ToDateTime().Value,
                ImageURL = path,
                ThumbnailURL = path
            };
        }

        internal static APP_PostCaptureItem ToPostCaptureLocationPointItem(this CapturePhotoFile photo)
        {
            // Only ID, Guid, type and date are copied; no image data travels with this item.
            return new APP_PostCaptureItem
            {
                ID = photo.ID,
                Guid = photo.Guid,
                Type = photo.Type,
                CreationDate = photo.CreationDate.ToSimpleDateTime()
            };
        }

        internal static CapturePhotoFile ToCapturePhotoFile(this PhotoFile photoFile)
        {
            // A local device photo gets ID 0 so it counts as new. The creation time falls back to
            // the current UTC time when no original date exists, and the type is always Photo.
            return new CapturePhotoFile
            {
                ID = 0,
                Guid = photoFile.Guid,
                CreationDate = photoFile.OriginalDateTimeUTC ?? DateTime.UtcNow,
                Type = CaptureTypeEnum.Photo,
                ImageURL = photoFile.OriginalPath,
                ThumbnailURL = photoFile.ThumbnailPath
            };
        }

        public static RegistrationType ToRegistrationType(this CaptureTypeEnum captureType)
        {
            // SiteWalk and any other type throw.
            return captureType switch
            {
                CaptureTypeEnum.Photo => RegistrationType.CapturePhotoAlbum,
                CaptureTypeEnum.Image360 => RegistrationType.Capture360,
                _ => throw new ArgumentOutOfRangeException(nameof(captureType), captureType, null)
            };
        }

        public static GalleryItem ToGalleryItem(this ImageCollectionItem item)
        {
            // Data must hold a CapturePhotoFile. The date is shown in local time, and items with
            // ID 0 get a translated "(new)" suffix.
            var captureImage = item.Data as CapturePhotoFile;
            var date = DateUtilities.FormatDate(captureImage.CreationDate.ToLocalTime(), true);
            if (captureImage.ID == 0)
            {
                date = $"{date} ({L.T("new")})";
            }
            return new GalleryItem(FieldUtilities.GetURL(captureImage.ImageURL), date) { Data = captureImage };
        }

        public static string ToAnalyticLabel(this CaptureTypeEnum captureType)
        {
            // Types without a label give null.
            return captureType switch
            {
                CaptureTypeEnum.Photo => "CapturePhotoAlbum",
                CaptureTypeEnum.Image360 => "CaptureImage360",
                _ => null
            };
        }

        #region Add overview capture items

        public static void QuickAdd(int projectID, CaptureDrawingCalloutItem calloutItem, string filePath, DateTime createdUTC)
        {
            // A blank callout Guid skips the outbox lookup and always leads to a new action.
            CaptureAction action = string.IsNullOrWhiteSpace(calloutItem.Guid)
                ? null
                : Outbox<CaptureAction>.Instance.GetAction(calloutItem.Guid);

            // Each quick-added image is a new 360 item with ID 0 and its own Guid.
            var postItem = new APP_PostCaptureItem
            {
                ID = 0,
                Guid = Guid.NewGuid().ToString(),
                Type = CaptureTypeEnum.Image360,
                CreationDate = createdUTC.ToSimpleDateTime()
            };

            var actionBinaryItem = new ActionBinaryItem<APP_PostCaptureItem>(postItem, filePath);

            APP_PostCaptureLocationPoint postLocationPoint;
            // A pending action keeps its location point and just gains the binary item. Otherwise
            // a point is built from the compact item, wrapped in a new Image360 action and
            // committed to the outbox.
            if (action != null)
            {
                postLocationPoint = action.Data;
                action.AddBinaryItems(actionBinaryItem.LYield());
            }
            else
            {
                postLocationPoint = From(calloutItem.CompactItem);
                var newAction = new CaptureAction(projectID, postLocationPoint, CaptureTypeEnum.Image360, null);
                newAction.AddBinaryItems(actionBinaryItem.LYield(), true);
                Outbox<CaptureAction>.Instance.CommitAction(newAction);
            }

            // Removes the cached server copy of the point; new points with ID 0 are left alone.
            DeleteOutdatedItem(projectID, postLocationPoint.ID);
        }

        /// <summary>
        /// Being async void, this returns to QuickAdd before the delete finishes, and its
        /// exceptions cannot reach the caller.
        /// </summary>
        public static async void DeleteOutdatedItem(int projectID, int id)
        {
            if (id > 0)
            {
                await ProjectCache.Instance.GetCaptureLocationPointCache(projectID).Delete(id);
            }
        }

        #endregion

        #region Cached item checks

        public static async Task DeleteIfOutdated(int projectID, int locationPointID)
        {
            // A point missing from the cache also counts as outdated here, so it is deleted.
            if (await IsOutdated(projectID, locationPointID, true))
            {
                await ProjectCache.Instance.GetCaptureLocationPointCache(projectID).Delete(locationPointID);
            }
        }

        public static async Task<bool> IsOutdated(int projectID, int locationPointID, bool nonExistingIsOutdated = false)
        {
            // Either lookup may give null, which passes a null Modified value to the comparison.
            var locationPointOnServer = await ProjectCache.Instance.GetCaptureLocationPointCache(projectID).GetCaptureLocationPoint(locationPointID);
            var localCompactItem = ProjectCache.Instance.GetCaptureListCache(projectID).Get(locationPointID);

            return RegistrationUtilities.IsOutdated(locationPointOnServer?.Modified, localCompactItem?.Modified, nonExistingIsOutdated);
        }

        #endregion

        public static DateTime GetExifDateOrDefault(byte[] imageBytes)
        {
            // Only the "DateTimeOriginal" tag is read; when it is missing, a null string goes to
            // the conversion.
            var exif = DependencyServiceFactory.PhotoUtil.GetMetadata(new System.IO.MemoryStream(imageBytes));
            string exifDateTime = exif.FirstOrDefault(x => x.Key == "DateTimeOriginal").Value;
            return exifDateTime.ConvertExifDateTimeToDateTimeUTC();
        }

        public static APP_CaptureAccessLevelEnum GetAccessLevel(CaptureTypeEnum captureType)
        {
            // With no current project, every known type gets NoAccess; an unknown type throws.
            ProjectItem p = UserCache.Instance.ProjectItemCache.CurrentProject;
            return captureType switch
            {
                CaptureTypeEnum.Photo => p?.CapturePhotoAlbumAccessLevel ?? APP_CaptureAccessLevelEnum.NoAccess,
                CaptureTypeEnum.Image360 => p?.Capture360AccessLevel ?? APP_CaptureAccessLevelEnum.NoAccess,
                CaptureTypeEnum.SiteWalk => p?.SiteWalkAccessLevel ?? APP_CaptureAccessLevelEnum.NoAccess,
                _ => throw new ArgumentOutOfRangeException(nameof(captureType), captureType, null)
            };
        }

        public static bool IsSupportedDevice()
        {
            try
            {
                // An unset or empty list, or any exception, treats the device as supported.
                if (UnsupportedAutoCameraConnectionManufacturerList is not { Count: > 0 })
                {
                    return true;
                }

                return !IsAutoCameraConnectionBlacklisted();
            }
            catch (Exception ex)
            {
                CrashReporting.ReportError(ex);
            }

            return true;
        }

        private static bool IsAutoCameraConnectionBlacklisted()
        {
            // Matches the whole manufacturer string through List.Contains.
            string deviceManufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer;
            return UnsupportedAutoCameraConnectionManufacturerList.Contains(deviceManufacturer);
        }

        public static bool ShouldProcessVideo(this int videoFps)
        {
            // A translated setting of zero or less turns processing off entirely; otherwise only
            // rates above 30 qualify, so 60 gives true and 30 gives false.
            if (double.Parse(L.T("calbedex_app_sitewalk_recording_fps", "0.0")) <= 0)
            {
                return false;
            }

            return videoFps > 30;
        }

        public static SiteWalkMetadata GetMetadata(this APP_PostCaptureSiteWalk postSiteWalk)
        {
            // The JSON form is used when present; otherwise metadata is built from the key/value
            // list.
            if (string.IsNullOrEmpty(postSiteWalk.MetadataJson))
            {
                return SiteWalkMetadata.FromKeyValue(postSiteWalk.Metadata.Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value)).ToList());
            }
            return SiteWalkMetadata.FromJson(postSiteWalk.MetadataJson);
        }
    }
}
