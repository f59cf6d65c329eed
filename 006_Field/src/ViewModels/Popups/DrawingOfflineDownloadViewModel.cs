using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.ViewModels;
using Common.Caching;
using Common.Extensions;
using Common.Utilities;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;

namespace Field.ViewModels.Popups
{
    /// <summary>
    /// Popup viewmodel that shows the download progress of all registrations related to a drawing for offline.
    /// </summary>
    public class DrawingOfflineDownloadViewModel : ActivityPopupViewModelBase
    {
        private const int Concurrency = 5;

        private double progress;
        private List<TaskOfflineItem> tasks;
        private int tasksDownloaded;
        private int tasksTotal;
        private int tasksFailed;
        private List<ChecklistOfflineItem> checklists;
        private int checklistsDownloaded;
        private int checklistsTotal;
        private int checklistsFailed;
        private List<ChecklistOfflineItem> controlPlanRegistrations;
        private int controlPlanRegistrationsDownloaded;
        private int controlPlanRegistrationsTotal;
        private int controlPlanRegistrationsFailed;
        private List<APP_Draft> drafts;
        private int draftsDownloaded;
        private int draftsTotal;
        private int draftsFailed;
        private BimDrawing drawing;
        private bool drawingDownloaded;

        /// <summary>
        /// List of task compact items that should be downloaded.
        /// </summary>
        public List<TaskOfflineItem> Tasks
        {
            set
            {
                tasks = value;
                // Setting the list also sets the total used by Start; DownloadTasks later replaces
                // it with the count that still needs downloading.
                tasksTotal = tasks?.Count ?? 0;
            }
        }

        /// <summary>
        /// List of checklist compact items that should be downloaded.
        /// </summary>
        public List<ChecklistOfflineItem> Checklists
        {
            set
            {
                checklists = value;
                checklistsTotal = checklists?.Count ?? 0;
            }
        }

        /// <summary>
        /// List of control plan registration compact items that should be downloaded.
        /// </summary>
        public List<ChecklistOfflineItem> ControlPlanRegistrations
        {
            set
            {
                controlPlanRegistrations = value;
                controlPlanRegistrationsTotal = controlPlanRegistrations?.Count ?? 0;
            }
        }

        /// <summary>
        /// List of draft compact items that should be downloaded.
        /// </summary>
        public List<APP_Draft> Drafts
        {
            set
            {
                drafts = value;
                draftsTotal = drafts?.Count ?? 0;
            }
        }

        /// <summary>
        /// Drawing that should be downloaded.
        /// </summary>
        public BimDrawing Drawing
        {
            set => drawing = value;
        }

        public override void Start()
        {
            // With nothing to download the popup shows an error instead of starting, because
            // progress would stay at zero.
            if (drawing == null && tasksTotal == 0 && checklistsTotal == 0 && controlPlanRegistrationsTotal == 0 && draftsTotal == 0)
            {
                ShowErrorMessage(L.T("No registrations selected"));
                return;
            }

            ButtonLabel = L.T("Cancel");
            HeaderLabel = L.T("Downloading");
            IsBusy = true;
            ShowProgress = true;

            DownloadNext();
        }

        /// <summary>
        /// Downloads the next not yet downloaded registration type.
        /// </summary>
        private async void DownloadNext()
        {
            UpdateProgress();

            // The chain stops silently when the popup was cancelled, there is no connection, or
            // the cached project has changed since the popup opened, so nothing is stored under
            // another project.
            if (!IsBusy || !HasInternetConnection() || ProjectCache.Instance.ProjectID != ProjectID)
            {
                return;
            }

            // The steps run one after another so HeaderLabel and Label describe one registration
            // type at a time; each step checks IsBusy again so a cancel stops the chain between
            // types.
            await DownloadDrawing();
            await DownloadTasks();
            await DownloadChecklists();
            await DownloadControlPlanRegistrations();
            await DownloadDrafts();

            // Runs even after a cancel, but SetComplete returns early when IsBusy is already
            // false.
            SetComplete();
        }

        private void UpdateProgress()
        {
            var total = tasksTotal + checklistsTotal + controlPlanRegistrationsTotal;
            var downloaded = tasksDownloaded + checklistsDownloaded + controlPlanRegistrationsDownloaded;

            // Include drawing if not downloaded to given the drawing at least some impact on the progress.
            if (drawing != null && !drawingDownloaded)
            {
                // The drawing counts as extra weight of about a tenth of the item total, at least
                // 1 and at most Concurrency. Example: 40 items add min(5, 4 + 1) = 5, so progress
                // stays below 40/45 until the drawing is done; with no items the drawing alone
                // weighs 1. Drafts are not counted in total or downloaded.
                total += Math.Min(Concurrency, (int)(total * 0.1) + 1);
            }

            var newProgress = total == 0 ? 0 : (double)downloaded / total;

            // Ignore NaNs
            if (double.IsNaN(newProgress))
            {
                newProgress = 0;
            }

            // Only update if progress if increased
            // Some differences in the counters (e.g. more failed then downloaded) could
            // lead to a reduced progress, which in turn would be very confusing.
            progress = Math.Max(newProgress, progress);
            SetProgress(progress);
        }

        private async Task DownloadDrawing()
        {
            if (!IsBusy)
            {
                return;
            }

            if (drawing == null)
            {
                return;
            }

            try
            {
                var success = true;
                await Task.Run(async () =>
                {
                    // Download the drawing
                    var localDrawingExists = DrawingUtilities.LocalDrawingExists(drawing);
                    if (!localDrawingExists)
                    {
                        await OfflineUtilities.DownloadDrawingAsync(drawing);
                    }

                    // Download its rooms
                    success = await OfflineUtilities.DownloadDrawingRoomsAsync(drawing.ExternalID);
                });

                // The drawing file may already exist locally, but the rooms are fetched every
                // time; a failed room download is reported as a drawing failure and
                // drawingDownloaded stays false.
                if (!success)
                {
                    throw new Exception(L.T("Rooms could not be downloaded."));
                }

                drawingDownloaded = true;
            }
            catch (Exception e)
            {
                // Failure here only shows a message; it is not counted in any failed counter, so
                // it does not appear in the final summary.
                lock (this)
                {
                    ShowErrorMessage(L.T("Could not download drawing."), null, e, true);
                }
            }

            UpdateProgress();
        }

        private async Task DownloadTasks()
        {
            if (!IsBusy)
            {
                return;
            }

            HeaderLabel = L.T("Downloading tasks");

            var taskIDs = new List<int>();
            await Task.Run(() =>
            {
                taskIDs = OfflineUtilities.GetOutdatedOrIncomplete(ProjectID, tasks).ToList();
                // The total becomes the number of outdated or incomplete tasks, which can be lower
                // than the selected count; zero means every task is current and the help documents
                // and thumbnails are skipped too.
                tasksTotal = taskIDs.Count;
            });

            if (tasksTotal == 0)
            {
                return;
            }

            await DownloadTaskHelpDocuments();
            await DownloadTaskThumbnails();

            await taskIDs.BatchForEachAsync(Concurrency, () => IsBusy, async ids =>
            {
                // Before the first batch finishes the counter is zero, so the label shows 1 rather
                // than 0 of N.
                Label = string.Format(L.T("Downloading task {0} of {1}"), tasksDownloaded == 0 ? 1 : tasksDownloaded, tasksTotal);

                try
                {
                    // Load tasks and get their photos
                    var taskReports = await ProjectCache.Instance.GetTaskCache(ProjectID).LoadReportsAsync(ids);
                    var photos = OfflineUtilities.GetPhotos(taskReports?.Select(r => r.Item1));

                    try
                    {
                        // Download photos
                        await OfflineUtilities.DownloadPhotosAsync(photos);
                    }
                    catch (Exception)
                    {
                        // Delete all tasks, because they are existing in a non-loaded state
                        ProjectCache.Instance.GetTaskCache(ProjectID).DeleteTasks(ids);

                        tasksFailed += ids.Count;
                    }
                }
                catch (Exception)
                {
                    tasksFailed += ids.Count;
                }
                finally
                {
                    // Counted as processed whether it succeeded or failed, so progress reaches the
                    // end even when batches fail.
                    tasksDownloaded += ids.Count;
                    UpdateProgress();
                }
            });
        }

        private async Task DownloadTaskHelpDocuments()
        {
            if (tasks == null || !tasks.Any())
            {
                return;
            }

            await Task.Run(async () =>
            {
                // Get html for help documents for all property definitions in all task view definitions
                try
                {
                    var files = tasks
                        // Use the stored task type for each task
                        .Select(t => t.TypeID)
                        .Distinct()
                        .ToList()

                        // Get property definitions
                        .SelectMany(id => ProjectCache.Instance.TaskConfiguration.GetPropertyDefinitions(id))

                        // Pick out files from definitions that has documents
                        .Where((pd) => pd.DescriptionFiles?.Any() == true)

                        // Get help document from file url
                        .SelectMany(pd => pd.DescriptionFiles.Select(f =>FieldChecklistUtilities.GetFileUrl(f)))
                        .Distinct()

                        // Filter cached files
                        .Where(file => !DataCache.Instance.Contains(file))
                        .ToList();

                    if (files.Any())
                    {
                        await DataCache.Instance.DownloadAndAddAsync(files, 10);
                    }
                }
                catch
                {
                    // A failure of the shared help documents marks every selected task as failed,
                    // not just the outdated ones, so tasksFailed can exceed tasksTotal.
                    tasksFailed += tasks.Count;
                }
            });
        }

        /// <summary>
        /// Unlike the help documents this runs on the calling context and has no null check for
        /// tasks, but it is only reached when at least one task is outdated.
        /// </summary>
        private async Task DownloadTaskThumbnails()
        {
            try
            {
                // Get photos
                var photos = OfflineUtilities.GetThumbnails(tasks);
                if (photos.Any())
                {
                    // Download photos
                    await DataCache.Instance.DownloadAndAddAsync(photos, 10);
                }
            }
            catch
            {
                tasksFailed += tasks.Count;
            }
        }

        private async Task DownloadChecklists()
        {
            if (!IsBusy)
            {
                return;
            }

            HeaderLabel = L.T("Downloading checklists");

            // Split checklists into already planned ones and remote/local ones.
            (var plannedItems, var nonPlannedItems) = await Task.Run(() => FieldChecklistUtilities.GetOutdatedOrMissing(ProjectID, this.checklists));
            // The total is the outdated or missing checklists, which can be fewer than selected.
            checklistsTotal = plannedItems.Count + nonPlannedItems.Count;

            // Download checklist templates and help documents first. Even if checklist items
            // where included in the checklist list since they are missing the check if outdated
            // of missing here will fail and nothing else will download.
            await DownloadPDFChecklistTemplatesAndHelpDocuments();

            if (checklistsTotal == 0)
            {
                return;
            }

            await DownloadPlannedChecklists(plannedItems);
            await DownloadNonPlannedChecklists(nonPlannedItems);
        }

        private async Task DownloadPlannedChecklists(List<ChecklistOfflineItem> plannedItems)
        {
            // These items are already planned, so just load them to create them locally
            await plannedItems.Select(x => x.PlannedID).ToList().BatchForEachAsync(Concurrency, () => IsBusy, async ids =>
            {
                UpdateChecklistsProgress();
                try
                {
                    await ProjectCache.Instance.GetChecklistCache(ProjectID).LoadChecklistsAsync(ids);
                }
                catch (Exception)
                {
                    OnChecklistsFailed(ids.Count);
                }
                finally
                {
                    OnChecklistsDownloaded(ids.Count);
                }
            });
        }

        private async Task DownloadNonPlannedChecklists(List<ChecklistOfflineItem> nonPlannedItems)
        {
            // These items are fetched remote/local and need to be planned after downloaded
            await nonPlannedItems.Select(x => x.ID).ToList().BatchForEachAsync(Concurrency, () => IsBusy, async ids =>
            {
                UpdateChecklistsProgress();

                try
                {
                    // Load checklists
                    var checklists = await ProjectCache.Instance.GetChecklistCache(ProjectID).LoadChecklistsAsync(ids);
                    var photos = OfflineUtilities.GetPhotos(checklists);

                    try
                    {
                        // Get PDF documents/files and download them as well
                        var files = OfflineUtilities.GetFiles(await ProjectCache.Instance.ChecklistConfiguration.LoadTemplatesAsync(checklists));

                        // Download photos and files (help documents/instructions)
                        await OfflineUtilities.DownloadPhotosAsync(photos.Concat(files).ToList());
                    }
                    catch (Exception)
                    {
                        // Checklists whose photos or files failed are removed from the cache so
                        // none are kept half loaded.
                        ids.ForEach(id => ProjectCache.Instance.GetChecklistCache(ProjectID).Delete(id));

                        // Current batch failed
                        checklistsFailed += ids.Count;
                    }
                }
                catch (Exception)
                {
                    OnChecklistsFailed(ids.Count);
                }
                finally
                {
                    OnChecklistsDownloaded(ids.Count);
                }
            });
        }

        private void UpdateChecklistsProgress()
        {
            // Before the first batch finishes the counter is zero, so the label shows 1 rather
            // than 0 of N.
            Label = string.Format(L.T("Downloading checklist {0} of {1}"), checklistsDownloaded == 0 ? 1 : checklistsDownloaded,
                checklistsTotal);
        }

        private void OnChecklistsDownloaded(int downloadedCount)
        {
            checklistsDownloaded += downloadedCount;
            UpdateProgress();
        }

        private void OnChecklistsFailed(int failedCount)
        {
            checklistsFailed += failedCount;
        }

        private async Task DownloadPDFChecklistTemplatesAndHelpDocuments()
        {
            if (checklists == null || !checklists.Any())
            {
                return;
            }

            await Task.Run(async () =>
            {
                // Get PDF templates and help documents for all checklist types in calendar
                var files = OfflineUtilities.GetFiles(checklists
                    // Use the stored checklist type for each checklist (compact items have a TypeID)
                    .Select(c => c.TypeID)
                    .Distinct()
                    .ToList()
                    .Select((id) => ProjectCache.Instance.ChecklistConfiguration.GetTemplate(id))
                    .ToList());

                try
                {
                    // Get PDFs from files
                    if (files.Any())
                    {
                        // Download PDFs
                        await DataCache.Instance.GetOrDownload(files);
                    }
                }
                catch (Exception)
                {
                    // Current batch failed
                    checklistsFailed += checklists.Count;
                }
            });
        }

        private async Task DownloadControlPlanRegistrations()
        {
            if (!IsBusy)
            {
                return;
            }

            HeaderLabel = L.T("Downloading registrations");

            // Split registrations into already planned ones and remote/local ones.
            (var plannedItems, var nonPlannedItems) = await Task.Run(() => ControlPlanUtilities.GetOutdatedOrMissing(ProjectID, this.controlPlanRegistrations));

            // The total is the outdated or missing registrations; zero skips both batches.
            controlPlanRegistrationsTotal = plannedItems.Count + nonPlannedItems.Count;

            if (controlPlanRegistrationsTotal == 0)
            {
                return;
            }

            await DownloadPlannedRegistrations(plannedItems);
            await DownloadNonPlannedRegistrations(nonPlannedItems);
        }

        private async Task DownloadPlannedRegistrations(List<ChecklistOfflineItem> checklistCompactItems)
        {
            // These items are already planned, so just load them to create them locally
            await checklistCompactItems.Select(x => x.PlannedID).ToList().BatchForEachAsync(Concurrency, () => IsBusy, async items =>
            {
                UpdateControlPlanRegistrationsProgress();
                try
                {
                    await ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID).LoadAsync(items);
                }
                catch (Exception)
                {
                    OnControlPlanRegistrationsFailed(items.Count);
                }
                finally
                {
                    OnControlPlanRegistrationsDownloaded(items.Count);
                }
            });
        }

        private async Task DownloadNonPlannedRegistrations(List<ChecklistOfflineItem> checklistCompactItems)
        {
            // These items are fetched remote/local and need to be planned after downloaded
            await checklistCompactItems.Select(x => x.ID).ToList().BatchForEachAsync(Concurrency, () => IsBusy, async items =>
            {
                UpdateControlPlanRegistrationsProgress();
                try
                {
                    // Get registrations and their photos
                    var registrations = await ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID).LoadAsync(items);
                    var photos = OfflineUtilities.GetPhotos(registrations);

                    try
                    {
                        // Download photos
                        await OfflineUtilities.DownloadPhotosAsync(photos);
                    }
                    catch (Exception)
                    {
                        // Registrations whose photos failed are removed from the cache so none are
                        // kept half loaded.
                        items.ForEach(id => ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID).Delete(id));

                        // Current batch failed
                        OnControlPlanRegistrationsFailed(items.Count);
                    }
                }
                catch (Exception)
                {
                    OnControlPlanRegistrationsFailed(items.Count);
                }
                finally
                {
                    OnControlPlanRegistrationsDownloaded(items.Count);
                }
            });
        }

        private void UpdateControlPlanRegistrationsProgress()
        {
            Label = string.Format(L.T("Downloading registration {0} of {1}"), controlPlanRegistrationsDownloaded == 0 ? 1 : controlPlanRegistrationsDownloaded,
                controlPlanRegistrationsTotal);
        }

        private void OnControlPlanRegistrationsDownloaded(int downloadedCount)
        {
            controlPlanRegistrationsDownloaded += downloadedCount;
            UpdateProgress();
        }

        private void OnControlPlanRegistrationsFailed(int failedCount)
        {
            controlPlanRegistrationsFailed += failedCount;
        }

        private async Task DownloadDrafts()
        {
            if (!IsBusy)
            {
                return;
            }

            HeaderLabel = L.T("Downloading drafts");

            var draftIDs = new List<int>();
            await Task.Run(() =>
            {
                // We only need to load them if they have file attachments
                draftIDs = OfflineUtilities.GetOutdated(drafts);
                // The total becomes the number of outdated drafts; zero skips the download.
                draftsTotal = draftIDs.Count;
            });

            if (draftsTotal == 0)
            {
                return;
            }

            var draftCache = ProjectCache.Instance.Draft;
            await draftIDs.BatchForEachAsync(Concurrency, () => IsBusy, async ids =>
            {
                Label = string.Format(L.T("Downloading drafts {0} of {1}"), draftsDownloaded == 0 ? 1 : draftsDownloaded, draftsTotal);

                try
                {
                    var files = (await draftCache.LoadDraftsDataAsync(ids))
                        .Where(d => d.FileStoreFileData != null)
                        .SelectMany(GetFileUrls)
                        .ToList();

                    if (files.Any())
                    {
                        await DataCache.Instance.GetOrDownload(files);
                    }
                }
                catch (Exception)
                {
                    draftsFailed += ids.Count;
                    // A draft batch whose files failed is deleted from the cache so its drafts are
                    // not kept without their files.
                    await draftCache.Delete(ids);
                }
                finally
                {
                    // Counted as processed whether it succeeded or failed so the label keeps
                    // advancing.
                    draftsDownloaded += ids.Count;
                    UpdateProgress();
                }
            });
        }

        /// <summary>
        /// Get urls for all draft files, including full size images and transcoded images.
        /// Transcoding isn't handled offline anyway, so if they happen to get the thumbnails
        /// downloaded they will be used.
        /// </summary>
        /// <param name="draftData">Draft data including file attachments.</param>
        /// <returns>List of files that should be downloaded.</returns>
        private List<string> GetFileUrls(APP_DraftData draftData)
        {
            // Each attachment yields two urls, the full size file and its thumbnail, so a draft
            // with 3 files gives 6 urls.
            return draftData.FileStoreFileData.SelectMany(f => new List<string>
            {
                FieldUtilities.GetURL(f.DownloadURL3),
                f.ThumbnailURL
            }).ToList();
        }

        private void SetComplete()
        {
            // Returns when the popup was cancelled, so the cancel state is not replaced by the
            // summary.
            if (!IsBusy)
            {
                return;
            }

            IsBusy = false;
            ShowProgress = false;

            // The summary header and message come from the four failure counters; the drawing
            // failure is shown on its own when it happens.
            var (header, message) = OfflineUtilities.GetErrorMessage(tasksFailed, checklistsFailed, controlPlanRegistrationsFailed, draftsFailed, 0);
            HeaderLabel = header;
            Label = message;
            ShowButton = true;
            ShowCancelButton = false;
            ButtonLabel = L.T("OK");
        }
    }

    /// <summary>
    /// Compact snapshot of a task or control plan registration holding only what is needed to
    /// decide whether it is outdated and to fetch its thumbnail.
    /// </summary>
    public class TaskOfflineItem
    {
        public int TaskID;
        public int TypeID;
        public int LatestRevisionID;
        public string ThumbnailUrl;

        public TaskOfflineItem(TaskCompactItem task)
        {
            TaskID = task.TaskID;
            TypeID = task.TypeID;
            LatestRevisionID = task.LatestRevisionID;
            ThumbnailUrl = task.ThumbnailUrl;
        }

        public TaskOfflineItem(ControlPlanRegistrationCompactItem task)
        {
            TaskID = task.ID;
            TypeID = task.TypeID;
            // A registration takes its revision from its linked task, so that task must be set.
            LatestRevisionID = task.Task.LatestRevisionID;
            ThumbnailUrl = task.ThumbnailUrl;
        }
    }

    // Temporary class that is in charge of finding out what items should be downloaded from the compact items in the planner.
    // Helps to differentiate between checklists that do not exist and require to be planned.
    public class ChecklistOfflineItem
    {
        /// <summary>
        /// ID is used for checklists not yet planned and PlannedID for planned ones when loading.
        /// </summary>
        public int ID;
        public string PlannedID;
        public int TypeID;
        public bool IsPlanned;

        public ChecklistOfflineItem(ChecklistCompactItem checklist)
        {
            ID = checklist.ID;
            TypeID = checklist.TypeID;
            PlannedID = checklist.PlannedID;
            // IsPlanned is true only when the status is the planned value of the matching status
            // enum.
            IsPlanned = checklist.Status == ChecklistStatusEnum.Planned;
        }

        public ChecklistOfflineItem(ControlPlanRegistrationCompactItem registration)
        {
            ID = registration.ID;
            TypeID = registration.TypeID;
            PlannedID = registration.PlannedID;
            IsPlanned = registration.Status == CombinedCheckStatusEnum.Planned;
        }
    }
}
