/*
 * Collects photos for a chat attachment. On Finished, the photo list goes to the action given to
 * the constructor and the modal is popped. On Cancelled, the modal is popped without calling the
 * action.
 */
using System;
using System.Collections.Generic;
using Common.Extensions;
using Common.Models;
using Common.Views;
using Field.Models;
using Xamarin.Forms;

namespace Field.Views
{
    public class AddChatAttachmentPhotoPage : AddPhotoPage
    {
        private readonly Action<List<PhotoFile>> PhotoTakenAction;

        public AddChatAttachmentPhotoPage(Action<List<PhotoFile>> action) : base(null, 0, ImageQuality.Normal, false, int.MaxValue)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            PhotoTakenAction = action;

            Finished += AddPhotoPage_Finished;
            Cancelled += AddPhotoPage_Cancelled;
        }

        private void AddPhotoPage_Cancelled(object sender, EventArgs e)
        {
            DetachEventHandlers();
            Navigation.PopModalAsyncFixed(true);
        }

        private void AddPhotoPage_Finished(object sender, List<PhotoFile> photos)
        {
            // The action runs before detaching and popping, so if it throws, this page stays open
            // and still subscribed.
            PhotoTakenAction(photos);

            DetachEventHandlers();
            Navigation.PopModalAsyncFixed(true);
        }

        private void DetachEventHandlers()
        {
            Finished -= AddPhotoPage_Finished;
            Cancelled -= AddPhotoPage_Cancelled;
        }
    }
}
