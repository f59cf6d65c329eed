/*
 * Popup view model that makes one file-store file ready on the device. Start awaits GetOrDownload
 * on the project's file cache and raises the succeeded event when it finishes. On any exception it
 * shows an error and relabels the button from Cancel to OK.
 */
using System;
using Common.Caching;
using Common.DependencyServices;
using Common.ViewModels;
using Common.Utilities;

namespace Field.ModuleFileStore.ViewModels
{
    public class FileInfoDownloadViewModel : ActivityPopupViewModelBase
    {
        public Service.APP_FileStoreFile File;

        public FileInfoDownloadViewModel(Service.APP_FileStoreFile file)
        {
            File = file;

            HeaderLabel = L.T("Preparing file");
            Label = L.T("Please wait...");
            ButtonLabel = L.T("Cancel");
        }

        /// <summary>
        /// This is async void, so exceptions cannot reach the caller; the catch below is the only
        /// place a failed download is reported.
        /// </summary>
        public override async void Start()
        {
            IsBusy = true;

            try
            {
                await Field.Caching.ProjectCache.Instance.GetFileStoreFileCache(ProjectID).GetOrDownload(File);

                IsBusy = false;

                DispatchSucceededEvent();
            }
            catch (Exception)
            {
                IsBusy = false;

                ShowErrorMessage(L.T("An error occurred while preparing the file."));
                ButtonLabel = L.T("OK");
            }
        }
    }
} 
