/*
 * Shows a dashboard card, backed by its own view model, that lists the latest files and opens one
 * when its entry is tapped. Image files get a gallery item before their page is built; if that
 * page is a gallery page, its closing pops it off the navigation stack. The footer button switches
 * the main tabbed page to the file store tab.
 */
using System;
using System.Collections.Generic;
using Common.Controls.Dashboard;
using Common.Utilities;
using Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.ViewModels;
using Field.ModuleFileStore.Utilities;
using Field.ViewModels;
using Field.Views;

namespace Field.Controls.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardLatestFilesCardView : DashboardCardView
    {
        public DashboardLatestFilesCardView() :
            base(new DashboardLatestFilesCardViewModel())
        {
            InitializeComponent();
        }

        private void DashboardEntryView_OnDashboardLatestFilesEntryTapped(object sender, DashboardLatestFilesItem item)
        {
            if (item == null)
                return;

            var file = item.File;
            var fileClass = file.GetFileClass();
            var galleryItem = fileClass == FileClass.Image ? file.GetGalleryItem() : null;
            var page = file.GetFilePage(false, new List<GalleryItem> { galleryItem });
            // Only gallery pages are hooked to Closed, so only they get popped by this card's
            // handler.
            if (page is GalleryPage galleryPage)
                galleryPage.Closed += FolderPage_Closed;
            Navigation.PushAsyncFixed(page);
        }

        private void CardViewLatestFiles_OnFooterButtonClicked(object sender, EventArgs e)
        {
            // When the main page is not the tabbed modules page, the click does nothing.
            if (Application.Current.MainPage is ModulesTabbedPage modulesTabbedPage)
                modulesTabbedPage.SetCurrentTab(ModulesTabbedPage.FieldTab.FileStore);
        }

        private void FolderPage_Closed(object sender, EventArgs e)
        {
            (sender as GalleryPage).Closed -= FolderPage_Closed;
            Navigation.PopAsyncFixed();
        }
    }
}
