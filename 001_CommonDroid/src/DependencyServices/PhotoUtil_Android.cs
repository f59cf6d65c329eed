/*
 * Android side of the shared photo utilities: it turns byte arrays, picked gallery images and
 * bitmaps into PhotoFile or Photo360 objects, reads EXIF metadata and shrinks oversized JPEGs.
 * Picking runs ShowPhotoPicker or Show360PhotoPicker into ShowPhotoPickerInternal. That method
 * requests gallery permission, launches the picker, shows a loading popup and collects URIs on a
 * background task. The per-URI converters then decode each image, and ValidatePhotos runs on the
 * main thread to report failures before calling the caller's handler. Most PhotoFile creation is
 * delegated to PhotoUtils.CreatePhotoFile, and metadata is read back through
 * DependencyServiceFactory.PhotoUtil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Models;
using Common.Utilities;
using Android.Graphics;
using Android.Media;
using Xamarin.Forms;
using Android.Content;
using Android.Net;
using Common.Extensions;
using Xamarin.Essentials;
using Common.Views.Popups;
using System.Threading.Tasks;
using ExifLib;
using Android.OS;
using Common.Views;
using Android.Content.Res;
using static Common.Droid.PhotoUtils;
using System.Linq;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.PhotoUtil_Android))]
namespace Common.Droid.DependencyServices
{
    public class PhotoUtil_Android : IPhotoUtil
    {
        /// <summary>
        /// With exactly one screenshot it is used as is. With both, they are combined: stacked
        /// vertically by default, or side by side when isScreenHorizontalLayout is true. Example:
        /// tile 1000x600 and cube 800x400 give a 1000x1000 canvas with the cube at (0,600)
        /// vertically, or 1800x600 with the cube at (1000,0) horizontally.
        /// </summary>
        public PhotoFile Create2D3DDrawingPhotoFile(byte[] tileViewScreenshotBytes, byte[] cubeViewScreenshotBytes, bool isScreenHorizontalLayout)
        {
            Bitmap newImage;
            if (tileViewScreenshotBytes != null && cubeViewScreenshotBytes == null)
            {
                newImage = BitmapFactory.DecodeByteArray(tileViewScreenshotBytes, 0, tileViewScreenshotBytes.Length);
            }
            else if (tileViewScreenshotBytes == null && cubeViewScreenshotBytes != null)
            {
                newImage = BitmapFactory.DecodeByteArray(cubeViewScreenshotBytes, 0, cubeViewScreenshotBytes.Length);
            }
            else
            {
                Bitmap tileViewScreenshot = BitmapFactory.DecodeByteArray(tileViewScreenshotBytes, 0, tileViewScreenshotBytes.Length);
                Bitmap cubeViewScreenshot = BitmapFactory.DecodeByteArray(cubeViewScreenshotBytes, 0, cubeViewScreenshotBytes.Length);

                // In the vertical layout the canvas width follows the tile screenshot only, so the
                // cube image is drawn within that width.
                int width = tileViewScreenshot.Width;
                int height = tileViewScreenshot.Height + cubeViewScreenshot.Height;
                float secondImageX = 0;
                float secondImageY = tileViewScreenshot.Height;

                if (isScreenHorizontalLayout)
                {
                    width = tileViewScreenshot.Width + cubeViewScreenshot.Width;
                    height = Math.Max(tileViewScreenshot.Height, cubeViewScreenshot.Height);
                    secondImageX = tileViewScreenshot.Width;
                    secondImageY = 0;
                }

                // The new bitmap is sized with the device display metrics; any area that neither
                // screenshot covers keeps the bitmap's initial pixels.
                newImage = Bitmap.CreateBitmap(global::Android.App.Application.Context.Resources.DisplayMetrics, width, height, Bitmap.Config.Argb8888);
                var canvas = new Canvas(newImage);
                canvas.DrawBitmap(tileViewScreenshot, 0, 0, null);
                canvas.DrawBitmap(cubeViewScreenshot, secondImageX, secondImageY, null);
            }

            return PhotoUtils.CreatePhotoFile(newImage, FileType.Jpeg);
        }

        public PhotoFile CreateTransparentPhotoFile(int width, int height)
        {
            // A freshly created ARGB bitmap of the requested size, saved as PNG so the alpha
            // channel survives; JPEG has none.
            var image = Bitmap.CreateBitmap(global::Android.App.Application.Context.Resources.DisplayMetrics, width, height, Bitmap.Config.Argb8888);
            return PhotoUtils.CreatePhotoFile(image, FileType.Png);
        }

        /// <summary>
        /// Creates a new PhotoFile from the given image bytes
        /// </summary>
        /// <param name="imageBytes">image data of the photo</param>
        /// <param name="imageFormat">file format of the created photo</param>
        /// <param name="imageBytesOriginal">optional image data of the original photo</param>
        /// <returns>new PhotoFile, or null if the image data could not be decoded</returns>
        public PhotoFile CreatePhotoFile(byte[] imageBytes, FileType imageFormat = FileType.Jpeg, byte[] imageBytesOriginal = null)
        {
            // imageBytes must be non-null; bytes that do not decode give a null bitmap and so a
            // null result.
            var image = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            if (image == null)
            {
                return null;
            }

            Bitmap imageBytesOriginalBitmap = null;
            // The original is optional, but if it is supplied and cannot be decoded, the whole
            // call returns null rather than dropping it.
            if (imageBytesOriginal != null)
            {
                imageBytesOriginalBitmap = BitmapFactory.DecodeByteArray(imageBytesOriginal, 0, imageBytesOriginal.Length);
                if (imageBytesOriginalBitmap == null)
                {
                    return null;
                }
            }

            // The quality passed on is always ImageQuality.Low, whatever format was requested.
            var photoFile = PhotoUtils.CreatePhotoFile(image, imageFormat, false, ImageQuality.Low, imageBytesOriginalBitmap);

            return photoFile;
        }

        public void ShowPhotoPicker(Action<List<PhotoFile>> completeHandler, ImageQuality imageQuality = ImageQuality.Low, int selectionLimit = 20)
        {
            // Decoding runs inside the picker callback on a background task. URIs that fail to
            // convert are dropped, and only the count of failures is kept for the alert.
            ShowPhotoPickerInternal(photoUriList =>
            {
                var photoFiles = new List<PhotoFile>();
                foreach (var uri in photoUriList)
                {
                    var photoFile = GetPhotoFromUri(uri, imageQuality);
                    if (photoFile != null)
                    {
                        photoFiles.Add(photoFile);
                    }
                }

                // Example: 5 picked URIs with 3 converted gives 2 missing, so the plural alert "2
                // photos could not be opened" is shown before the handler runs.
                var nMissingPhotos = photoUriList.Count - photoFiles.Count;

                // Alerts and the caller's handler are moved to the main thread because this code
                // runs inside Task.Run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ValidatePhotos(nMissingPhotos, () =>
                    {
                        completeHandler(photoFiles);
                    });
                });
            });
        }

        public void Show360PhotoPicker(Action<List<Photo360>> completeHandler)
        {
            // Same flow as ShowPhotoPicker, but each URI is decoded at full size and written to a
            // temporary JPEG as a Photo360.
            ShowPhotoPickerInternal(photoUriList =>
            {
                var photos = new List<Photo360>();
                foreach (var uri in photoUriList)
                {
                    var photoFile = GetPhoto360FromUri(uri, ImageQuality.Low);
                    if (photoFile != null)
                    {
                        photos.Add(photoFile);
                    }
                }

                // Full-size decodes leave large bitmaps behind, so a collection is forced before
                // the handler gets the results.
                GC.Collect(); // Free memory to avoid out of memory exception

                var nMissingPhotos = photoUriList.Count - photos.Count;
                Device.BeginInvokeOnMainThread(() =>
                {
                    ValidatePhotos(nMissingPhotos, () =>
                    {
                        completeHandler(photos);
                    });
                });
            });
        }

        /// <summary>
        /// With no failures the handler runs at once. With several failures it runs after the
        /// alert; with exactly one the alert is passed no callback and the handler runs right away.
        /// </summary>
        private static void ValidatePhotos(int nMissingPhotos, Action completeHandler)
        {
            if (nMissingPhotos == 0)
            {
                completeHandler();
                return;
            }

            var isAlertInsteadOfToast = nMissingPhotos == 1;
            // For several failures the count goes into the localized format string, so 3 gives "3
            // photos could not be opened".
            var alertTitle = isAlertInsteadOfToast ? L.T("The photo could not be opened") : string.Format(L.T("{0} photos could not be opened"), nMissingPhotos);
            var alertMessage = isAlertInsteadOfToast ? L.T("Make sure the photo is available on your device.") : L.T("Make sure the photos are available on your device.");
            AppUtils.DisplayAlert(alertTitle, alertMessage, isAlertInsteadOfToast ? null : completeHandler);
            if (isAlertInsteadOfToast)
            {
                completeHandler();
            }
        }

        /// <summary>
        /// Because this is async void, the caller gets no completion signal. When permission is
        /// denied it only shows the denied alert, and the handler runs only if at least one URI was
        /// returned.
        /// </summary>
        private async void ShowPhotoPickerInternal(Action<List<Android.Net.Uri>> completeHandler)
        {
            var granted = await PermissionUtil.RequestPermission(Permission.PhotoGallery);

            if (!granted)
            {
                PermissionUtil.ShowPermissionDeniedAlert(Permission.PhotoGallery);
                return;
            }

            try
            {
                var intent = new Intent(Intent.ActionPick);
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                intent.SetAction(Intent.ActionGetContent);

                // The main page is captured before the picker opens so that the popup is pushed
                // and later popped on the same navigation stack.
                var mainPage = Xamarin.Forms.Application.Current.MainPage;
                var activity = (ExtentedFormsAppCompatActivity)Xamarin.Essentials.Platform.CurrentActivity;
                activity.StartActivity(intent, async (requestCode, resultCode, intent) =>
                {
                    if (intent != null)
                    {
                        // Wait a bit, so the photo picker has closed and will close the popup
                        await Task.Delay(500);

                        await mainPage.Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Loading") + "..."));

                        // The URI collection and the caller's conversion work run on a thread-pool
                        // thread; the loading popup stays up until that task finishes.
                        await Task.Run(() =>
                        {
                            var clipData = intent.ClipData;

                            List<Android.Net.Uri> uris = new List<Android.Net.Uri>();
                            // A multi-selection comes back in ClipData; a single pick may set only
                            // Data, so ClipData is checked first and Data is the fallback.
                            if (clipData != null)
                            {
                                for (int i = 0; i < clipData.ItemCount; ++i)
                                {
                                    var item = clipData.GetItemAt(i);
                                    uris.Add(item.Uri);
                                }
                            }
                            else if (intent.Data != null)
                            {
                                uris.Add(intent.Data);
                            }

                            if (uris.Any())
                            {
                                completeHandler(uris);
                            }
                        });

                        // The popup is removed whether or not any URI was found.
                        await mainPage.Navigation.PopAllPopupAsyncFixed();
                    }
                });
            }
            catch (ActivityNotFoundException e)
            {
                CrashReporting.ReportError(e);
            }
        }

        private static PhotoFile GetPhotoFromUri(Android.Net.Uri uri, ImageQuality imageQuality = ImageQuality.Low)
        {
            try
            {
                // First pass only reads the image dimensions; each later read opens a new stream
                // from the content resolver because the earlier one has been consumed.
                var opts = new BitmapFactory.Options();
                opts.InJustDecodeBounds = true;
                BitmapFactory.DecodeStream(Android.App.Application.Context.ContentResolver.OpenInputStream(uri), null, opts);

                // The sample size divides the shorter side by the quality's side length. For
                // example, with a side length of 1000 and a 4000x3000 image, the width is larger,
                // so 3000/1000 = 3. Images within the limit on both sides keep 1, which means no
                // downsampling.
                int inSampleSize = 1;
                if (opts.OutHeight > PhotoFileConfiguration.GetQuadraticPhotoSideLength(imageQuality)
                    || opts.OutWidth > PhotoFileConfiguration.GetQuadraticPhotoSideLength(imageQuality))
                {
                    inSampleSize = opts.OutWidth > opts.OutHeight
                        ? opts.OutHeight / PhotoFileConfiguration.GetQuadraticPhotoSideLength(imageQuality)
                        : opts.OutWidth / PhotoFileConfiguration.GetQuadraticPhotoSideLength(imageQuality);
                }

                opts.InSampleSize = inSampleSize;
                opts.InJustDecodeBounds = false;

                var image = BitmapFactory.DecodeStream(Android.App.Application.Context.ContentResolver.OpenInputStream(uri), null, opts);
                // The decoded bitmap is redrawn through the matrix GetMatrix builds for this URI,
                // with filtering on.
                image = Bitmap.CreateBitmap(image, 0, 0, image.Width, image.Height, GetMatrix(uri), true);

                var photoFile = PhotoUtils.CreatePhotoFile(image, FileType.Jpeg, true, imageQuality);
                // Metadata comes from a third fresh stream and goes through the dependency service
                // rather than a direct call to GetMetadata.
                photoFile.Metadata = DependencyServiceFactory.PhotoUtil.GetMetadata(Android.App.Application.Context.ContentResolver.OpenInputStream(uri));

                return photoFile;
            }
            catch (Exception e)
            {
                // Any failure, such as an unreadable URI or a null bitmap, is reported and returns
                // null, which the picker counts as a missing photo.
                CrashReporting.ReportError(e);
                return null;
            }
        }

        private static Photo360 GetPhoto360FromUri(Android.Net.Uri uri, ImageQuality imageQuality = ImageQuality.Low)
        {
            try
            {
                // No bounds pass or sample size here, so the image is decoded at full resolution.
                var image = BitmapFactory.DecodeStream(Android.App.Application.Context.ContentResolver.OpenInputStream(uri), null, null);

                image = Bitmap.CreateBitmap(image, 0, 0, image.Width, image.Height, GetMatrix(uri), true);

                var filePath = DocumentFileUtilities.GetTemporaryDocumentFilePath(".jpg");

                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    // The JPEG quality comes from the configuration for the given image quality,
                    // cast to int.
                    image.Compress(Bitmap.CompressFormat.Jpeg, (int)PhotoFileConfiguration.GetJpegCompression(imageQuality), stream);
                }

                var metadata = DependencyServiceFactory.PhotoUtil.GetMetadata(Android.App.Application.Context.ContentResolver.OpenInputStream(uri));
                // If no DateTimeOriginal entry exists, FirstOrDefault yields a default pair whose
                // Value is null.
                var photoDateTimeString = metadata.FirstOrDefault(x => x.Key == "DateTimeOriginal").Value;

                // When the parse yields null, the current UTC time is used as the photo's date.
                DateTime photoDateTime = photoDateTimeString.ParseCalbedexDateTimeString(false) ?? DateTime.UtcNow;

                var photoFile = new Photo360(filePath, photoDateTime);

                return photoFile;
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                return null;
            }
        }

        /// <summary>
        /// Always returns exactly three pairs in this order: DateTime, DateTimeOriginal,
        /// Orientation. Values are whatever the conversions give and may be null. API 24 (N) and
        /// above read EXIF from the stream with ExifInterface; older versions use ExifLib's
        /// ExifReader.
        /// </summary>
        public List<KeyValuePair<string, string>> GetMetadata(Stream photoStream)
        {
            string dateTime;
            string dateTimeOriginal;
            string orientation;

            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.N)
            {
                var exif = new ExifInterface(photoStream);
                dateTime = exif.GetAttribute(ExifInterface.TagDatetime).ConvertExifDateTimeToCalbedexDateTimeStringUTC();
                dateTimeOriginal = exif.GetAttribute(ExifInterface.TagDatetimeOriginal).ConvertExifDateTimeToCalbedexDateTimeStringUTC();
                orientation = exif.GetAttribute(ExifInterface.TagOrientation);
            }
            else
            {
                var jpegInfo = ExifReader.ReadJpeg(photoStream);
                dateTime = jpegInfo.DateTime.ConvertExifDateTimeToCalbedexDateTimeStringUTC();
                dateTimeOriginal = jpegInfo.DateTimeOriginal.ConvertExifDateTimeToCalbedexDateTimeStringUTC();
                orientation = jpegInfo.Orientation.ToString();
            }

            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("DateTime", dateTime),
                new KeyValuePair<string, string>("DateTimeOriginal", dateTimeOriginal),
                new KeyValuePair<string, string>("Orientation", orientation),
            };
        }

        /// <summary>
        /// Reports true without checking anything, wrapped in a started task.
        /// </summary>
        public Task<bool> HasCameraPermission()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// Like HasCameraPermission, always true.
        /// </summary>
        public Task<bool> HasPhotoGalleryPermission()
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                return true;
            });
        }

        public string GetApplicationSettingsURL()
        {
            throw new NotImplementedException();
        }

        public string GetImagePath(byte[] bytes)
        {
            string root = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string guid = Guid.NewGuid().ToString();
            // The file name is the local time as yyyyMMdd_HHmmss, an underscore, the first six
            // characters of a new GUID and ".jpg", placed in the personal folder.
            string _myDir = System.IO.Path.Combine(root, DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + guid.Substring(0, 6) + ".jpg");

            var bitMap =  BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            using (FileStream stream = new FileStream(_myDir, FileMode.Create))
            {
                // Re-encodes the decoded bytes as JPEG at quality 100 and returns the path of the
                // file just written.
                bitMap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                return _myDir;
            }
        }

        public bool IsCameraAvailableForDevice()
        {
            return global::Android.App.Application.Context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCamera);
        }

        public Xamarin.Forms.Color GetPixelColor(object heightBitmap, int x, int y)
        {
            // heightBitmap must be an Android Bitmap, as GetHeightMap returns. The packed ARGB int
            // is split into bytes: for example 0x80FF0000 gives alpha 128, red 255, green 0, blue
            // 0, and the masks keep each value in 0–255 even when the signed pixel is negative.
            var bmp = (Bitmap)heightBitmap;
            var pixel = bmp.GetPixel(x, y);
            var alpha = (pixel >> 24) & 0xff;
            var red = (pixel >> 16) & 0xff;
            var green = (pixel >> 8) & 0xff;
            var blue = (pixel) & 0xff;
            return Xamarin.Forms.Color.FromRgba(red, green, blue, alpha);

        }

        public object GetHeightMap(string filePath)
        {
           // The bitmap goes back as object so shared code can hold it and pass it to
           // GetPixelColor without Android types; BitmapFactory returns null when the file cannot
           // be decoded.
           return BitmapFactory.DecodeFile(filePath, new BitmapFactory.Options());
        }

        public byte[] CompressPhotoByResizing(byte[] bytes, int maxBytes)
        {
            // Only inputs strictly smaller than maxBytes come back unchanged; an input exactly at
            // the limit is still processed.
            if (bytes.Length < maxBytes)
            {
                return bytes;
            }

            try
            {
                var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                var newWidth = bitmap.Width;
                var newHeight = bitmap.Height;
                const double magicNumber = 1.25;
                // Halving repeats until the pixel count fits maxBytes × 1.25. Example: maxBytes
                // 100000 gives 125000. A 4000x3000 image goes to 2000x1500, 1000x750, 500x375
                // (187500), then 250x187 (46750), where the halving stops.
                var maxPixel = (int)(maxBytes * magicNumber);

                while (newWidth * newHeight > maxPixel)
                {
                    newWidth /= 2;
                    newHeight /= 2;
                }

                var resizedBytes = bytes;

                // Each round encodes the scaled bitmap as JPEG at quality 100 and halves the size
                // again until the bytes fit. If the size reaches zero, CreateScaledBitmap throws
                // and the catch returns the original bytes.
                while (resizedBytes.Length > maxBytes)
                {
                    var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
                    var stream = new MemoryStream();
                    scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    resizedBytes = stream.ToArray();
                    newWidth /= 2;
                    newHeight /= 2;
                }

                return resizedBytes;
            }
            catch
            {
                // Any failure, including bytes that do not decode, returns the input unchanged.
                return bytes;
            }
        }
    }
}
