using System;
using System.IO;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Caching
{
    /// <summary>
    /// Takes a 360 photo with the camera the phone is connected to and keeps it in a temporary
    /// file until the app stores it.
    /// </summary>
    public class Photo360Manager
    {
        readonly Page page;

        public Photo360Manager(Page page)
        {
            this.page = page;
        }

        /// <summary>
        /// The photo taken; null when no camera answered or the photo could not be fetched (the
        /// user is told).
        /// </summary>
        public async Task<Photo360> TakePicture()
        {
            using (var client = new SharedOscClient(Camera360.ThetaV))
            {
                if (!await client.Init(CaptureType.Photo))
                {
                    await page.DisplayAlert(L.T("No camera connected"), L.T("Connect the phone to the camera's Wi-Fi and try again."), L.T("OK"));
                    return null;
                }
                try
                {
                    var fileUrl = await client.TakePicture();
                    if (string.IsNullOrEmpty(fileUrl))
                        return null;
                    var path = DocumentFileUtilities.GetTemporaryDocumentFilePath(Path.GetExtension(fileUrl));
                    using (var stream = await client.GetFileStream(fileUrl))
                    using (var file = File.Create(path))
                        await stream.CopyToAsync(file);
                    return new Photo360(path, DateTime.UtcNow);
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                    await page.DisplayAlert(L.T("The photo could not be taken"), L.T("Please check the connection to the camera and try again."), L.T("OK"));
                    return null;
                }
            }
        }
    }
}
