/*
 * Hosts a photo-taking step for a BIM selection. When the base page raises Finished, the photos
 * become capture photo files and this page is replaced by a CaptureGalleryPage for the same
 * selection. The registration callback is passed on to that gallery page. On Cancelled the modal
 * is popped instead. Both handlers unsubscribe first, so neither runs again for this page
 * instance.
 */
using System;
using System.Linq;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.Views
{
    public class AddCapturePhotosPage : AddPhotoPage, IComposePage
    {
        private readonly BimSelection Location;

        public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }

        public AddCapturePhotosPage(BimSelection selection) : base(null, 0, ImageQuality.High, false, int.MaxValue)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            Location = selection;

            // Whichever handler runs first removes both subscriptions through DetachEventHandlers.
            Finished += AddPhotoPage_Finished;
            Cancelled += AddPhotoPage_Cancelled;
        }

        private void AddPhotoPage_Cancelled(object sender, EventArgs e)
        {
            DetachEventHandlers();
            Navigation.PopModalAsyncFixed(true);
        }

        private void AddPhotoPage_Finished(object sender, System.Collections.Generic.List<PhotoFile> photos)
        {
            DetachEventHandlers();

            var capturePhotos = photos.Select(g => g.ToCapturePhotoFile()).ToList();

            // The callback is read at this moment, so it must be set before Finished fires;
            // assigning it later does not reach the gallery page.
            CaptureGalleryPage page = new CaptureGalleryPage(Location, CaptureTypeEnum.Photo, capturePhotos)
            {
                RegistrationSentCallback = RegistrationSentCallback
            };
            Navigation.ReplacePage(this, page);
        }

        private void DetachEventHandlers()
        {
            Finished -= AddPhotoPage_Finished;
            Cancelled -= AddPhotoPage_Cancelled;
        }
    }
}
