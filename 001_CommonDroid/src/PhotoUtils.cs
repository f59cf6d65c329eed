/*
 * Writes camera or gallery bitmaps to app storage as resized photos and thumbnails, works out
 * rotation from content or EXIF data, and copies finished images into the device's public picture
 * gallery. CreatePhotoFile drives the storage path. It calls SaveResizedImage and
 * SaveThumbnailImage, which both go through SaveResizedBitmap and GetScaledSize, and then makes
 * the edited and temporary copies. GetMatrix combines the media-store orientation with the EXIF
 * tag. SaveToAlbum checks storage permission and then uses either MediaStore or a direct file
 * write, depending on the Android version.
 */
using System;
using System.IO;
using ExifLib;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Essentials;
using Common.Models;
using Common.DependencyServices;


namespace Common.Droid
{
    public class PhotoUtils
    {
        public static byte[] SaveResizedImage(Bitmap originalImage, string targetPath, ImageQuality imageQuality = ImageQuality.High)
        {
            SaveResizedBitmap(originalImage, targetPath, PhotoFileConfiguration.GetQuadraticPhotoSideLength(imageQuality), imageQuality);
            // Returns the bytes read back from the file just written, meaning the compressed
            // output rather than the bitmap's pixels.
            return File.ReadAllBytes(targetPath);
        }

        public static void SaveThumbnailImage(Bitmap originalImage, string targetPath, ImageQuality imageQuality)
        {
            // The thumbnail side length is given in dp and converted to pixels for the current
            // screen density.
            SaveResizedBitmap(originalImage, targetPath, Utils.PixelsFromDp(PhotoFileConfiguration.QuadraticThumbnailSideLength), imageQuality);
        }

        public static PhotoFile CreatePhotoFile(Bitmap bitmap, FileType imageType = FileType.Jpg, bool useDefaultExif = false, ImageQuality imageQuality = ImageQuality.High, 
            Bitmap bitmapOriginal = null)
        {
            // Creates the photo record under the app's personal folder; the folder is created, if
            // missing, before any file is written.
            var photoFile = PhotoFile.CreateEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal), imageType);
            
            if (!Directory.Exists(photoFile.PhotoFolderPath))
            {
                Directory.CreateDirectory(photoFile.PhotoFolderPath);
            }

            photoFile.ImageQuality = imageQuality;
            photoFile.FileBytes = SaveResizedImage(bitmap, photoFile.OriginalPath, imageQuality);
            SaveThumbnailImage(bitmap, photoFile.ThumbnailPath, imageQuality);

            // The edited and temporary copies are made before the optional overwrite below. They
            // therefore hold the version made from bitmap, while OriginalPath can end up holding
            // bitmapOriginal.
            File.Copy(photoFile.ThumbnailPath, photoFile.ThumbnailImagePathTemp, true);
            File.Copy(photoFile.OriginalPath, photoFile.EditedImagePath, true);
            File.Copy(photoFile.OriginalPath, photoFile.EditedImagePathTemp, true);

            if (bitmapOriginal != null)
            {
                //Save one more original if this isnt taken with limited canvas
                SaveResizedImage(bitmapOriginal, photoFile.OriginalPath, imageQuality);
            }

            // Metadata comes either from the defaults or from the saved bytes of bitmap, never
            // from bitmapOriginal.
            photoFile.Metadata = useDefaultExif ? ExifExtensions.GetDefaultExifInfo() : DependencyServiceFactory.PhotoUtil.GetMetadata(new MemoryStream(photoFile.FileBytes));

            //Clearing
            bitmap.Dispose();
            // Both input bitmaps are disposed by this method, so callers must not use them after
            // the call.
            bitmapOriginal?.Dispose();
            GC.Collect();

            return photoFile;
        }

        public static void SaveResizedBitmap(Bitmap srcBitmap, string targetPath, int maxSideLength, ImageQuality imageQuality)
        {
            Bitmap bitmap;
            bitmap = srcBitmap;
            var quadraticBitmpaSize = GetScaledSize(srcBitmap.Width, srcBitmap.Height, maxSideLength);

            // A new bitmap is created only when the size changes; otherwise the source is
            // compressed as it is.
            if (srcBitmap.Width != quadraticBitmpaSize.Width || srcBitmap.Height != quadraticBitmpaSize.Height)
            {
                bitmap = Bitmap.CreateScaledBitmap(srcBitmap, quadraticBitmpaSize.Width, quadraticBitmpaSize.Height, true);
            }

            // FileMode.Create overwrites any existing file at the target path.
            using (var stream = new FileStream(targetPath, FileMode.Create))
            {
                var imageType = FileUtilities.GetFileType(targetPath);

                // The format follows the target path's file type: PNG for .png files and JPEG for
                // every other type. Android ignores the quality value for PNG.
                Bitmap.CompressFormat compressFormat = imageType == FileType.Png ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg;
                bitmap.Compress(compressFormat, PhotoFileConfiguration.GetJpegCompression(imageQuality), stream);
            }

        }

        public static System.Drawing.Size GetScaledSize(int srcWidth, int srcHeight, int maxSideLength)
        {
            int width;
            int height;
            // The longer side is clamped to maxSideLength, and the other side is scaled by the
            // aspect ratio and truncated. For example, 4000 x 3000 with a limit of 1000 gives 1000
            // x 750; a square image takes this first branch. Images already within the limit keep
            // their size, so nothing is enlarged.
            if (srcHeight >= srcWidth && srcHeight > maxSideLength)
            {
                var widthIsLonger = (float)srcWidth / srcHeight;
                height = maxSideLength;
                width = (int)(height * widthIsLonger);
            }
            else if (srcWidth > srcHeight && srcWidth > maxSideLength)
            {
                var heightIsLonger = (float)srcHeight / srcWidth;
                width = maxSideLength;
                height = (int)(width * heightIsLonger);
            }
            else
            {
                width = srcWidth;
                height = srcHeight;
            }

            return new System.Drawing.Size(width, height);
        }

        public static Matrix GetMatrix(Android.Net.Uri photoUri)
        {
            // A nonzero media-store orientation is used directly as degrees; otherwise the EXIF
            // tag decides.
            var orientation = GetOrientationForContent(photoUri);
            if (orientation != 0)
            {
                var degreesMatrix = new Matrix();
                degreesMatrix.PreRotate(orientation);
                return degreesMatrix;
            }

            return GetMatrix(GetOrientation(photoUri));
        }

        public static Matrix GetMatrix(int orientationInt)
        {
            var matrix = new Matrix();

            // Only the three rotation codes and the listed flip or neutral codes are handled
            // explicitly. Flips yield an identity matrix, and any other value falls to default and
            // rotates 90 degrees.
            switch ((Orientation)orientationInt)
            {
                case Orientation.Rotate180:
                    matrix.PreRotate(180);
                    break;
                case Orientation.Rotate90:
                    matrix.PreRotate(90); //Rotate is same as pre rotate when old.
                    break;
                case Orientation.Rotate270:
                    matrix.PreRotate(270); //Rotate is same as pre rotate when old.
                    break;
                case Orientation.Undefined:
                    break;
                case Orientation.Normal:
                    break;
                case Orientation.FlipHorizontal:
                    break;
                case Orientation.FlipVertical:
                    break;
                case Orientation.Transpose:
                    break;
                case Orientation.Transverse:
                    break;
                default:
                    matrix.PreRotate(90);
                    break;
            }

            return matrix;
        }

        public static int GetOrientationForContent(Android.Net.Uri photoUri)
        {
            ICursor cursor = null;
            try
            {
                // A missing row, a null cursor or any query failure all give 0, and the cursor is
                // closed in every case.
                cursor = Application.Context.ContentResolver.Query(photoUri, new string[] { "orientation" }, null, null, null);
                if (cursor.MoveToFirst())
                {
                    return cursor.GetInt(0);
                }
                return 0;
            }
            catch
            {
                return 0;
            }

            finally
            {
                cursor?.Close();
            }
        }

        static int GetOrientation(Android.Net.Uri uri)
        {
            try
            {
                var iStream = Application.Context.ContentResolver.OpenInputStream(uri);
                var exif = new ExifInterface(iStream);
                // A missing tag reads as Normal; any failure while opening or parsing the stream
                // returns 0.
                var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                return orientation;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the image into into the specified album in the device gallery.
        /// Stores the image to the Android Picture Gallery
        /// </summary>
        static bool SaveToAlbum(string imagePath, string fileName, string subFolder)
        {
            // Used on API 29 and newer: inserts a MediaStore row under Pictures/subFolder, then
            // writes the file's bytes through the URI that comes back.
            var resolver = Platform.CurrentActivity.ContentResolver;
            if (resolver == null)
                return false;

            string specificRelativeLocation = Android.OS.Environment.DirectoryPictures + "/" + subFolder;
            var contentValues = new ContentValues();
            contentValues.Put(MediaStore.MediaColumns.Title, fileName);
            contentValues.Put(MediaStore.MediaColumns.DisplayName, fileName);
            contentValues.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
            contentValues.Put(MediaStore.MediaColumns.RelativePath, specificRelativeLocation);
            Android.Net.Uri uri = null;
            Stream imageOutStream = null;

            try
            {
                uri = resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
                var bytes = File.ReadAllBytes(imagePath);
                imageOutStream = resolver.OpenOutputStream(uri);
                imageOutStream.Write(bytes);
            }
            catch (Exception ex)
            {
                // Deletes the inserted row on failure so that no empty gallery entry is left
                // behind.
                if (uri != null)
                {
                    resolver.Delete(uri, null, null);
                }
                ex.ReportError();
                return false;
            }
            finally
            {
                imageOutStream?.Close();
            }
            return true;
        }


        /// <summary>
        /// Because this method is async void, it returns to the caller at the permission await, and
        /// results reach callers only through the callbacks.
        /// </summary>
        public static async void SaveToAlbum(PhotoFile photoFile, Action onSaveSucceeded = null, Action onSaveFailed = null)
        {
            // Without storage permission only the failure callback runs, and nothing is written.
            var haveAccess = await PermissionUtil.RequestPermission(Common.DependencyServices.Permission.Storage);

            if (!haveAccess)
            {
                onSaveFailed?.Invoke();
                return;
            }

            // The name is a fixed prefix, a local timestamp down to milliseconds, and the edited
            // image's extension.
            var fileName = "Calbedex_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(photoFile.EditedImagePathTemp);
            
            // API level 29 and above use the MediaStore insert; older versions write directly into
            // the public Pictures folder.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
            {
                // The file saved is EditedImagePathTemp, the current working copy of the edit.
                var saveSuccess = SaveToAlbum(photoFile.EditedImagePathTemp, fileName, "Calbedex");
                if (saveSuccess)
                {
                    onSaveSucceeded?.Invoke();
                }
                else
                {
                    onSaveFailed?.Invoke();
                }
            }
            else
            {
                var path = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "Calbedex");

                if (!path.Exists())
                {
                    path.Mkdirs();
                }

                var file = new Java.IO.File(path, fileName);
                var fullSavePath = file.AbsolutePath;

                try
                {
                    //Local save
                    var bytes = File.ReadAllBytes(photoFile.EditedImagePathTemp);
                    File.WriteAllBytes(fullSavePath, bytes);

                    // The scan broadcast asks the media scanner to index the new file so that it
                    // shows up in the gallery.
                    var intent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                    intent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(fullSavePath)));
                    Platform.CurrentActivity.SendBroadcast(intent);
                    onSaveSucceeded?.Invoke();
                }
                catch (Exception ex)
                {
                    onSaveFailed?.Invoke();
                    ex.ReportError();
                }
            }
        }
    }
}
