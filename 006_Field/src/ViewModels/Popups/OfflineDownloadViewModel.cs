/*
 * Downloads everything a project needs for offline use and reports progress in a popup. Start sets
 * IsBusy and calls DownloadNext, which walks a fixed chain of steps from the top on every call.
 * Each step starts a cache update or background work and returns at once; its completion handler
 * sets a flag or advances a counter and calls DownloadNext again, so the first unfinished step is
 * resumed. A failing step shows an error and detaches its handlers, so nothing advances past it.
 * Drawing and 3D downloads run on background threads and share one lock over their queues and
 * counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using BIMProxy;
using Common.BimEngine;
using Common.Caching;
using Common.ViewModels;
using Common.Extensions;
using Common.Utilities;
using RalsaRoNetStandard.Util;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Services;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    class OfflineDownloadViewModel : ActivityPopupViewModelBase
    {
        /// <summary>
        /// Batch size for tasks and checklists: DownloadTasks and DownloadChecklists take this many
        /// IDs per call, so 12 IDs go out as batches of 5, 5 and 2.
        /// </summary>
        private const int Concurrency = 5;

        /// <summary>
        /// One HttpClient is shared by every drawing download this view model starts.
        /// </summary>
        private readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Guards the drawings queue, the drawing counters, the 3D queue and currentBuilding,
        /// because drawing and 3D completions run on thread-pool threads while DownloadNext also
        /// reads them.
        /// </summary>
        private readonly object downloadDrawingLock = new object();
        
        /// <summary>
        /// Highest progress fraction reported so far; UpdateProgress never lets the bar move
        /// backwards.
        /// </summary>
        private double progress;

        /// <summary>
        /// One flag per single-shot step, set only by that step's success handler; DownloadNext
        /// returns at the first flag still false, so these flags decide which step runs next.
        /// </summary>
        private bool dashboardDownloaded;
        private bool projectItemDownloaded;
        private bool projectConfigurationDownloaded;
        private bool taskConfigurationDownloaded;
        private bool checklistConfigurationDownloaded;
        private bool controlPlanConfigurationDownloaded;
        private bool taskFoldersDownloaded;
        private bool checklistFoldersDownloaded;
        private bool bimDownloaded;
        private bool taskListsDownloaded;
        /// <summary>
        /// Downloaded/total pairs for list steps; a step counts as finished once downloaded reaches
        /// total, and totals stay 0 until the list behind them is known.
        /// </summary>
        private int tasksDownloaded;
        private int tasksTotal;
        private int checklistListsDownloaded;
        private int checklistListsTotal;
        private int checklistsDownloaded;
        private int checklistsTotal;
        private int drawingsDownloaded;
        private int drawingsTotal;
        private int offlineBuildingsDownloaded;
        private int offlineBuildingsTotal;
        /// <summary>
        /// Failure counts handed to OfflineUtilities.GetErrorMessage when the chain completes;
        /// failed items are also counted as downloaded so the chain can still finish.
        /// </summary>
        private int checklistsFailed;
        private int tasksFailed;
        private int drawingsFailed;
        /// <summary>
        /// Drawing downloads in flight, kept below parallelDownloadMaxLimit by DownloadDrawings.
        /// </summary>
        private int drawingsCurrentlyDownloading;
        /// <summary>
        /// Building whose 3D model is being fetched, or null when none is; Download3D starts
        /// nothing while it is set, and WillCancel uses it to abort.
        /// </summary>
        private ViewBuilding currentBuilding;
        /// <summary>
        /// Folders whose checklist lists are still to fetch; DownloadChecklistLists takes one per
        /// call.
        /// </summary>
        private Queue<APP_ChecklistFolder> checklistFolders;
        /// <summary>
        /// Remaining task IDs. Null means the list has not been built yet, which makes task
        /// progress read 0; an empty list with tasksTotal 0 reads as complete.
        /// </summary>
        private List<int> tasks;
        /// <summary>
        /// Remaining checklist IDs; stays null until a matching checklist list has been processed.
        /// </summary>
        private List<int> checklists;
        /// <summary>
        /// The batch currently loading, used by the continue and error handlers to count the batch
        /// and delete its IDs on failure.
        /// </summary>
        private List<int> currentChecklistIDs;
        private List<int> currentTaskIDs;
        /// <summary>
        /// Drawings missing on disk for offline buildings, filled by SetDrawingsToDownload.
        /// </summary>
        private Queue<BimDrawing> drawings;
        /// <summary>
        /// Offline buildings with 3D content, queued only when the Offline3D setting is on.
        /// </summary>
        private Queue<ViewBuilding> offlineBuildings;

        /// <summary>
        /// When above zero, the drawing label gets a retrying suffix.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// False when there is no current project; when true, dashboard, task and checklist steps
        /// are skipped.
        /// </summary>
        private bool IsFreeBimProject => UserCache.Instance.ProjectItemCache.CurrentProject?.HasModuleFreeBim ?? false;
        
        /// <summary>
        /// Caches started by DownloadDashboard; the dashboard step finishes once none of them
        /// reports Updating.
        /// </summary>
        private List<FieldAsyncProgramCacheBase> DashboardCaches;
        /// <summary>
        /// Cap on concurrent drawing downloads, also passed to DataCache bulk downloads.
        /// </summary>
        private const int parallelDownloadMaxLimit = 10;
        
        public override void Start()
        {
            // IsBusy must be set before DownloadNext, because every step returns immediately while
            // it is false.
            IsBusy = true;
            ShowProgress = true;
            DownloadNext();
        }

        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// Called again by every completion handler, often from background threads. Steps already
        /// finished return at their guards, so each call does work only for the first step not yet
        /// done. The order matters: task folders decide whether tasks exist, checklist lists need
        /// the checklist configuration for their templates, and drawings and 3D need the BIM data.
        /// </summary>
        private void DownloadNext()
        {
            // Runs before the IsBusy check, so the bar is refreshed on every pass, including after
            // cancel.
            UpdateProgress();
            
            if (!IsBusy) return;
            // When HasInternetConnection returns false, the walk stops here without starting a
            // step.
            if (!HasInternetConnection()) return;
            
            DownloadProjectItem();
            // The step has only been started; its flag is still false, so this returns and waits
            // for the handler to call DownloadNext.
            if (!projectItemDownloaded) return;

            DownloadProjectConfiguration();
            if (!projectConfigurationDownloaded) return;

            // For free-BIM projects the task and checklist parts of UpdateProgress stay at 0, so
            // the bar ends at most at 0.55 (0.05 project + 0.1 BIM + 0.2 drawings + 0.2
            // buildings).
            if (!IsFreeBimProject)
            {
                DownloadDashboard();
                if (!dashboardDownloaded) return;

                DownloadControlPlanConfiguration();
                if (!controlPlanConfigurationDownloaded) return;

                DownloadTaskConfiguration();
                if (!taskConfigurationDownloaded) return;

                DownloadTaskFolders();
                if (!taskFoldersDownloaded) return;

                DownloadTaskLists();
                if (!taskListsDownloaded) return;
                DownloadTasks();
                // DownloadTasks handles one batch per call; each batch's completion calls
                // DownloadNext, which returns here until every task ID has been counted.
                if (tasksDownloaded < tasksTotal) return;

                DownloadChecklistFolders();
                if (!checklistFoldersDownloaded) return;

                DownloadChecklistConfiguration();
                if (!checklistConfigurationDownloaded) return;

                DownloadChecklistLists();
                // checklistListsTotal equals the number of queued folders, and each call starts
                // one folder, so this repeats once per folder before any checklist is loaded.
                if (checklistListsDownloaded < checklistListsTotal) return;
                DownloadChecklists();
                // With no offline checklists, both checklist counters stay 0 and the chain moves
                // on.
                if (checklistsDownloaded < checklistsTotal) return;
            }

            DownloadBim();
            if (!bimDownloaded) return;

            DownloadDrawings();
            if (drawingsDownloaded < drawingsTotal) return;

            // Offline buildings without 3D, or Offline3D off, leave offlineBuildingsTotal at 0, so
            // this step passes immediately.
            Download3D();
            if (offlineBuildingsDownloaded < offlineBuildingsTotal) return;

            // Reached only after every flag is set and every counter has reached its total.
            CheckComplete();
        }

        private void CheckComplete()
        {
            // Returns when the popup has already finished or been cancelled.
            if (!IsBusy) return;
            // DownloadNext may be running on a background thread here, so the UI changes are
            // posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
                ShowProgress = false;
                (HeaderLabel, Label) = OfflineUtilities.GetErrorMessage(tasksFailed, checklistsFailed, 0, 0, drawingsFailed);
                ShowButton = true;
                ShowCancelButton = false;
                ButtonLabel = L.T("OK");
            });
        }

        /// <summary>
        /// Weights sum to 1.0. Example: project, both folder steps and BIM done (0.2), checklists
        /// 10 of 10 (0.2), tasks list empty (0.2), 3D queue empty (0.2) and drawings 3 of 10 (0.06)
        /// give 0.86.
        /// </summary>
        private void UpdateProgress()
        {
            double projectDone = projectItemDownloaded && projectConfigurationDownloaded ? 1 : 0;
            double taskFoldersDone = taskFoldersDownloaded ? 1 : 0;
            double checklistFoldersDone = checklistFoldersDownloaded ? 1 : 0;
            double bimDone = bimDownloaded ? 1 : 0;
            double checklistsDone = GetListProgress(checklists, checklistsDownloaded, checklistsTotal);
            double tasksDone = GetListProgress(tasks, tasksDownloaded, tasksTotal);
            double offlineBuildingsDone = GetListProgress(offlineBuildings, offlineBuildingsDownloaded, offlineBuildingsTotal);
            // Unlike GetListProgress, zero drawings counts as 0 done, so with nothing to fetch
            // this term adds nothing.
            double drawingsDone = drawingsTotal == 0 ? 0 : (double) drawingsDownloaded / drawingsTotal;

            double progress =
                0.05 * projectDone + // Download project is 5% of total
                0.025 * taskFoldersDone + // Download task folders is 2.5% of total
                0.025 * checklistFoldersDone + // Download checklist folders is 2.5% of total
                0.1 * bimDone + // Download BIM is 10% of total
                0.2 * checklistsDone + // Download checklists is 20% of total
                0.2 * tasksDone + // Download tasks is 20% of total
                0.2 * offlineBuildingsDone + // Download buildings is 20% of total
                0.2 * drawingsDone; // Download drawings is 20% of total
            
            // Math.Max returns NaN when either argument is NaN, so a NaN here would otherwise
            // stick in the stored value for good.
            if(double.IsNaN(progress))
                progress = 0;
            
            // Totals can grow mid-run, for example checklistsTotal after another list is added: 5
            // of 5 drops to 5 of 15, and Max holds the bar where it was.
            this.progress = Math.Max(progress, this.progress);
                
            SetProgress(this.progress);
        }

        /// <summary>
        /// Returns 0 while the list is still null, 1 when nothing is left to do (total 0), else the
        /// done fraction, e.g. 3 of 12 gives 0.25.
        /// </summary>
        private double GetListProgress<T>(IEnumerable<T> list, int downloaded, int total)
        {
            if (list == null) return 0;
            if (total == 0) return 1;
            return (double) downloaded / total;
        }

        #region Dashboard
        /// <summary>
        /// Starts an update on every dashboard card cache and listens for each one to finish or
        /// fail; the step completes when the last card stops updating.
        /// </summary>
        private void DownloadDashboard()
        {
            if (!IsBusy || dashboardDownloaded)
                return;

            DashboardCaches = ProjectCache.Instance.GetDashboardCaches(ProjectID);
            DashboardCaches.ForEach(dashboardCardCache =>
            {
                dashboardCardCache.Update(false, false, true);
                dashboardCardCache.StatusChanged += DashboardCardCacheOnStatusChanged;
                dashboardCardCache.CacheChanged += DashboardCardCacheOnCacheChanged;
            });
        }

        /// <summary>
        /// Each card detaches itself as it finishes; only when no card in DashboardCaches is still
        /// Updating is the step marked done and the chain advanced.
        /// </summary>
        private void DashboardCardCacheOnCacheChanged(object sender, EventArgs e)
        {
            if (sender is FieldAsyncProgramCacheBase c)
            {
                c.CacheChanged -= DashboardCardCacheOnCacheChanged;
                c.StatusChanged -= DashboardCardCacheOnStatusChanged;
            }

            if (!IsDashboardDownloading())
            {
                dashboardDownloaded = true;
                DownloadNext();
            }
        }

        /// <summary>
        /// A failed card counts as finished, so dashboard failures never stop the chain, unlike
        /// every other step.
        /// </summary>
        private void DashboardCardCacheOnStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                if (sender is FieldAsyncProgramCacheBase c)
                {
                    c.CacheChanged -= DashboardCardCacheOnCacheChanged;
                    c.StatusChanged -= DashboardCardCacheOnStatusChanged;
                }

                if (!IsDashboardDownloading())
                {
                    dashboardDownloaded = true;
                    DownloadNext();
                }
            }
        }

        private bool IsDashboardDownloading()
        {
            return DashboardCaches.Any(cache => cache.Updating);
        }
        #endregion

        #region ProjectItem
        /// <summary>
        /// Starts the project item refresh; ProjectItemCache_CacheChanged advances the chain and
        /// ProjectItemCache_StatusChanged stops it on failure.
        /// </summary>
        private void DownloadProjectItem()
        {
            if (!IsBusy || projectItemDownloaded)
                return;
            
            HeaderLabel = L.T("Downloading project");
            UserCache.Instance.ProjectItemCache.Update(false, false, true);
            UserCache.Instance.ProjectItemCache.CacheChanged += ProjectItemCache_CacheChanged;
            UserCache.Instance.ProjectItemCache.StatusChanged += ProjectItemCache_StatusChanged;
        }

        /// <summary>
        /// Detaching both handlers keeps later refreshes of the shared cache from advancing the
        /// chain a second time.
        /// </summary>
        private void ProjectItemCache_CacheChanged(object sender, EventArgs e)
        {
            projectItemDownloaded = true;
            UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemCache_CacheChanged;
            UserCache.Instance.ProjectItemCache.StatusChanged -= ProjectItemCache_StatusChanged;

            DownloadNext();
        }

        /// <summary>
        /// The flag stays false on failure, so the chain stays stopped at this step after the
        /// error.
        /// </summary>
        private void ProjectItemCache_StatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download project."));
                UserCache.Instance.ProjectItemCache.CacheChanged -= ProjectItemCache_CacheChanged;
                UserCache.Instance.ProjectItemCache.StatusChanged -= ProjectItemCache_StatusChanged;
            }
        }
        #endregion
        #region ProjecConfiguration

        /// <summary>
        /// Same start/handler pattern as the project item, against the project configuration cache.
        /// </summary>
        private void DownloadProjectConfiguration()
        {
            if (!IsBusy || projectConfigurationDownloaded) 
                return;

            HeaderLabel = L.T("Downloading project");
            ProjectCache.Instance.ProjectConfiguration.Update(false, false, true);
            ProjectCache.Instance.ProjectConfiguration.CacheChanged += ProjectConfigurationChanged;
            ProjectCache.Instance.ProjectConfiguration.StatusChanged += ProjectConfigurationStatusChanged;
        }

        /// <summary>
        /// Marks the step done, detaches both handlers and resumes the chain.
        /// </summary>
        private void ProjectConfigurationChanged(object sender, object e)
        {
            projectConfigurationDownloaded = true;
            ProjectCache.Instance.ProjectConfiguration.CacheChanged -= ProjectConfigurationChanged;
            ProjectCache.Instance.ProjectConfiguration.StatusChanged -= ProjectConfigurationStatusChanged;

            DownloadNext();
        }

        /// <summary>
        /// On failure the handlers are detached and the flag stays false, halting the chain here.
        /// </summary>
        private void ProjectConfigurationStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download project."));
                ProjectCache.Instance.ProjectConfiguration.CacheChanged -= ProjectConfigurationChanged;
                ProjectCache.Instance.ProjectConfiguration.StatusChanged -= ProjectConfigurationStatusChanged;
            }
        }
        #endregion
        #region TaskFolders

        /// <summary>
        /// Handlers are attached before Update here, so a change raised during Update is still
        /// caught.
        /// </summary>
        private void DownloadTaskFolders()
        {
            if (!IsBusy || taskFoldersDownloaded)
                return;

            HeaderLabel = L.T("Downloading task folders");
            ProjectCache.Instance.TaskFolder.CacheChanged += TaskFolderChanged;
            ProjectCache.Instance.TaskFolder.StatusChanged += TaskFolderStatusChanged;
            ProjectCache.Instance.TaskFolder.Update(false, false, true);
        }

        /// <summary>
        /// Besides finishing the step, this decides whether tasks are downloaded at all.
        /// </summary>
        private void TaskFolderChanged(object sender, object e)
        {
            taskFoldersDownloaded = true;
            ProjectCache.Instance.TaskFolder.CacheChanged -= TaskFolderChanged;
            ProjectCache.Instance.TaskFolder.StatusChanged -= TaskFolderStatusChanged;
            bool tasksEnabled = ProjectCache.Instance.Settings.OfflineTaskFolders2?.Any() ?? false;

            // With no offline task folders, tasks becomes an empty list and the task-list step is
            // marked done, so both task steps are skipped and task progress reads 1; otherwise
            // tasks stays null until TaskListCache_CacheChanged builds it.
            tasks = tasksEnabled ? null : new List<int>();
            if (tasksEnabled == false)
                taskListsDownloaded = true;

            DownloadNext();
        }

        /// <summary>
        /// Failure shows the error and detaches both handlers, leaving the chain stopped here.
        /// </summary>
        private void TaskFolderStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download task folders."));
                ProjectCache.Instance.TaskFolder.CacheChanged -= TaskFolderChanged;
                ProjectCache.Instance.TaskFolder.StatusChanged -= TaskFolderStatusChanged;
            }
        }
        #endregion
        #region TaskConfiguration

        /// <summary>
        /// Starts the task configuration refresh; its change handler then fetches description files
        /// before the step counts as done.
        /// </summary>
        private void DownloadTaskConfiguration()
        {
            if (!IsBusy || taskConfigurationDownloaded)
                return;

            HeaderLabel = L.T("Downloading task configuration");
            ProjectCache.Instance.TaskConfiguration.Update(false, false, true);
            ProjectCache.Instance.TaskConfiguration.CacheChanged += TaskConfigurationChanged;
            ProjectCache.Instance.TaskConfiguration.StatusChanged += TaskConfigurationStatusChanged;
        }

        /// <summary>
        /// The step is marked done only after the description files are in DataCache, on a
        /// background thread; if anything throws, the error is shown and the flag stays false.
        /// </summary>
        private void TaskConfigurationChanged(object sender, object e)
        {
            ProjectCache.Instance.TaskConfiguration.CacheChanged -= TaskConfigurationChanged;
            ProjectCache.Instance.TaskConfiguration.StatusChanged -= TaskConfigurationStatusChanged;
            Task.Run(async () =>
            {
                try {
                    // Collects file URLs from the whole property definition tree, removes
                    // duplicates and drops files DataCache already holds. Example: A has f1,f2, B
                    // has f2,f3 and f1 is cached, giving [f2, f3].
                    List<string> files = ProjectCache.Instance.TaskConfiguration.PropertyDefinitions
                        .GetChildrenRecursively()
                        .Where(pd => pd.DescriptionFiles?.Any() ?? false)
                        .SelectMany(pd => pd.DescriptionFiles?.Select(f => f.GetFileUrl()))
                        .Distinct()
                        .Where(file => !DataCache.Instance.Contains(file)).ToList();

                    // Skips the bulk download when every file is already cached.
                    if (files.Any())
                        await DataCache.Instance.DownloadAndAddAsync(files, parallelDownloadMaxLimit);

                    // Set on the background thread, so this DownloadNext call runs off the main
                    // thread.
                    taskConfigurationDownloaded = true;
                    DownloadNext();
                } catch {
                    ShowErrorMessage(L.T("Could not download task configuration."));
                }
            });
        }
        
        /// <summary>
        /// On failure the handlers are detached and the step never completes.
        /// </summary>
        private void TaskConfigurationStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download task configuration."));
                ProjectCache.Instance.TaskConfiguration.CacheChanged -= TaskConfigurationChanged;
                ProjectCache.Instance.TaskConfiguration.StatusChanged -= TaskConfigurationStatusChanged;
            }
        }
        #endregion
        #region ChecklistFolders

        /// <summary>
        /// Clearing Label removes the task counter text left from the previous step.
        /// </summary>
        private void DownloadChecklistFolders()
        {
            if (!IsBusy || checklistFoldersDownloaded)
                return;

            HeaderLabel = L.T("Downloading checklist folders");
            Label = null;
            ProjectCache.Instance.ChecklistFolder.CacheChanged += ChecklistFolderChanged;
            ProjectCache.Instance.ChecklistFolder.StatusChanged += ChecklistFolderStatusChanged;
            ProjectCache.Instance.ChecklistFolder.Update(false, false, true);
        }

        /// <summary>
        /// Builds the queue of folders whose identifier is in OfflineChecklistIdentifiers; a null
        /// setting leaves the queue empty, so the checklist-list and checklist steps pass at once.
        /// </summary>
        private void ChecklistFolderChanged(object sender, object e)
        {
            checklistFoldersDownloaded = true;
            ProjectCache.Instance.ChecklistFolder.CacheChanged -= ChecklistFolderChanged;
            ProjectCache.Instance.ChecklistFolder.StatusChanged -= ChecklistFolderStatusChanged;

            checklistFolders = new Queue<APP_ChecklistFolder>();
            if (ProjectCache.Instance.Settings.OfflineChecklistIdentifiers != null)
            {
                var folders = ProjectCache.Instance.ChecklistFolder.GetChecklistFolders()
                    .Where(f => ProjectCache.Instance.Settings.OfflineChecklistIdentifiers.ContainsIdentifier(f.GetIdentifier()))
                    .ToList();

                checklistFolders.AddRange(folders);
            }

            // The folder count fixes how many list completions DownloadNext waits for.
            checklistListsTotal = checklistFolders.Count;

            DownloadNext();
        }

        /// <summary>
        /// Failure halts the chain at this step after detaching both handlers.
        /// </summary>
        private void ChecklistFolderStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download checklist folders."));
                ProjectCache.Instance.ChecklistFolder.CacheChanged -= ChecklistFolderChanged;
                ProjectCache.Instance.ChecklistFolder.StatusChanged -= ChecklistFolderStatusChanged;
            }
        }
        #endregion
        #region ChecklistConfiguration

        /// <summary>
        /// Must finish before DownloadChecklistLists, which asks this configuration for each
        /// folder's template.
        /// </summary>
        private void DownloadChecklistConfiguration()
        {
            if (!IsBusy || checklistConfigurationDownloaded)
                return;
            
            HeaderLabel = L.T("Downloading checklist configuration");
            ProjectCache.Instance.ChecklistConfiguration.Update(false, false, true);
            ProjectCache.Instance.ChecklistConfiguration.CacheChanged += ChecklistConfigurationChanged;
            ProjectCache.Instance.ChecklistConfiguration.StatusChanged += ChecklistConfigurationStatusChanged;
        }

        /// <summary>
        /// Marks the configuration done and advances the chain.
        /// </summary>
        private void ChecklistConfigurationChanged(object sender, object e)
        {
            checklistConfigurationDownloaded = true;
            ProjectCache.Instance.ChecklistConfiguration.CacheChanged -= ChecklistConfigurationChanged;
            ProjectCache.Instance.ChecklistConfiguration.StatusChanged -= ChecklistConfigurationStatusChanged;

            DownloadNext();
        }
        
        /// <summary>
        /// On failure the flag stays false, so checklist lists are never started.
        /// </summary>
        private void ChecklistConfigurationStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download checklist configuration."));
                ProjectCache.Instance.ChecklistConfiguration.CacheChanged -= ChecklistConfigurationChanged;
                ProjectCache.Instance.ChecklistConfiguration.StatusChanged -= ChecklistConfigurationStatusChanged;
            }
        }
        #endregion
        #region ControlPlanConfiguration

        /// <summary>
        /// Same start/handler pattern, for the control plan configuration.
        /// </summary>
        private void DownloadControlPlanConfiguration()
        {
            if (!IsBusy || controlPlanConfigurationDownloaded)
                return;
            
            HeaderLabel = L.T("Downloading control plan configuration");
            ProjectCache.Instance.ControlPlanConfiguration.Update(false, false, true);
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged += ControlPlanConfigurationChanged;
            ProjectCache.Instance.ControlPlanConfiguration.StatusChanged += ControlPlanConfigurationStatusChanged;
        }

        /// <summary>
        /// Marks the step done, detaches both handlers and advances the chain.
        /// </summary>
        private void ControlPlanConfigurationChanged(object sender, object e)
        {
            controlPlanConfigurationDownloaded = true;
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged -= ControlPlanConfigurationChanged;
            ProjectCache.Instance.ControlPlanConfiguration.StatusChanged -= ControlPlanConfigurationStatusChanged;

            DownloadNext();
        }
        
        /// <summary>
        /// Failure halts the chain at this step after detaching both handlers.
        /// </summary>
        private void ControlPlanConfigurationStatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download control plan configuration."));
                ProjectCache.Instance.ControlPlanConfiguration.CacheChanged -= ControlPlanConfigurationChanged;
                ProjectCache.Instance.ControlPlanConfiguration.StatusChanged -= ControlPlanConfigurationStatusChanged;
            }
        }
        #endregion

        #region BIM
        /// <summary>
        /// Requests BIM data for the offline building IDs; this cache reports failure through
        /// Failed rather than StatusChanged.
        /// </summary>
        private void DownloadBim()
        {
            if (!IsBusy || bimDownloaded)
                return;

            HeaderLabel = L.T("Downloading building info");
            Label = null;
            ProjectCache.Instance.Bim.GetBimData(ProjectCache.Instance.Settings.OfflineBuildings);
            ProjectCache.Instance.Bim.CacheChanged += BimChanged;
            ProjectCache.Instance.Bim.Failed += BimFailed;
        }

        /// <summary>
        /// The drawing and 3D queues are recreated before SetDrawingsToDownload fills them; if room
        /// data cannot be fetched, an error is shown and the chain is not advanced from here.
        /// </summary>
        private void BimChanged(object sender, object e)
        {
            bimDownloaded = true;
            ProjectCache.Instance.Bim.CacheChanged -= BimChanged;
            ProjectCache.Instance.Bim.Failed -= BimFailed;

            drawings = new Queue<BimDrawing>();
            offlineBuildings = new Queue<ViewBuilding>();

            if (!SetDrawingsToDownload())
            {
                ShowErrorMessage(L.T("Could not download building info."));
                return;
            }

            DownloadNext();
        }

        private void BimFailed(object sender, EventArgs e)
        {
            ShowErrorMessage(L.T("Could not download building info."));
            ProjectCache.Instance.Bim.CacheChanged -= BimChanged;
            ProjectCache.Instance.Bim.Failed -= BimFailed;
        }

        /// <summary>
        /// For each building: queues drawings missing on disk if the building is offline, deletes
        /// local drawing folders if it is not, downloads rooms for offline buildings and queues
        /// 3D-capable ones. Example: offline building with drawing a on disk and b missing queues
        /// only b; a non-offline building with a on disk has a's folder deleted.
        /// </summary>
        private bool SetDrawingsToDownload()
        {
            var offlineBuildingIds = ProjectCache.Instance.Settings.OfflineBuildings ?? new List<int>();
            foreach (BuildingData buildingData in ProjectCache.Instance.Bim.Buildings)
            {
                ViewBuilding building = buildingData.Building;
                bool isOffline = offlineBuildingIds.Contains(building.BaseID);
                foreach (BimDrawing drawing in buildingData.GetBimDrawings())
                {
                    bool drawingIsDownloaded = DrawingUtilities.LocalDrawingExists(drawing);
                    if (!drawingIsDownloaded && isOffline)
                        drawings.Enqueue(drawing);
                    else if (drawingIsDownloaded && !isOffline)
                        Directory.Delete(DrawingUtilities.GetLocalDrawingPath(drawing), true);
                }

                if (isOffline)
                {
                    // Blocks the calling thread until the rooms are fetched; any exception becomes
                    // false.
                    var success = Task.Run(async () =>
                    {
                        try
                        {
                            return await Loader.DownloadRoomsAsync(WS.Bim, building.BaseID);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }).Result;
                    // Returns at the first building whose rooms fail, leaving later buildings
                    // unprocessed and drawingsTotal unset.
                    if (!success)
                    {
                        return false;
                    }
                }

                if (ProjectCache.Instance.Settings.Offline3D && isOffline && building.Contains3D)
                {
                    offlineBuildings.Enqueue(building);
                    // Updated on every enqueue so the total matches the queue length.
                    offlineBuildingsTotal = offlineBuildings.Count;
                }
            }

            drawingsTotal = drawings.Count;
            return true;
        }
        #endregion
        #region ChecklistLists

        /// <summary>
        /// Handles one folder per call: first makes sure the template's files are in DataCache,
        /// then refreshes that folder's checklist list. The next folder is taken when DownloadNext
        /// runs again after this list finishes.
        /// </summary>
        private void DownloadChecklistLists()
        {
            // An empty queue returns here, which is also how the step is skipped once every folder
            // has been started.
            if (!IsBusy || checklistFolders.Count == 0)
                return;

            APP_ChecklistFolder folder = checklistFolders.Dequeue();

            HeaderLabel = L.T("Downloading checklists");
            List<string> urls = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(folder.ChecklistTypeID.Value).GetFiles();

            DataCache.Instance.GetOrDownload(urls, r => ShowErrorMessage(L.T("Could not download checklists.")), r =>
            {
                ChecklistListCache cache = ProjectCache.Instance.GetChecklistListCache(ProjectID, folder.GetIdentifier());
                cache.CacheChanged += ChecklistListCache_CacheChanged;
                cache.StatusChanged += ChecklistListCache_StatusChanged;
                cache.Update(false, false, true);
            });
        }

        /// <summary>
        /// Counts one finished list. For offline-enabled checklist types, the outdated or
        /// incomplete checklist IDs are appended on a background thread and the chain resumes on
        /// the main thread; other types advance at once.
        /// </summary>
        private void ChecklistListCache_CacheChanged(object sender, object e)
        {
            ChecklistListCache cache = sender as ChecklistListCache;
            checklistListsDownloaded++;
            cache.CacheChanged -= ChecklistListCache_CacheChanged;
            cache.StatusChanged -= ChecklistListCache_StatusChanged;

            if ((ProjectCache.Instance.Settings.OfflineChecklistIdentifiers ?? new List<ChecklistTypeIdentifier>()).ContainsIdentifier(cache.TypeIdentifier))
            {
                checklists = checklists ?? new List<int>();
                Task.Run(() =>
                {
                    checklists.AddRange(FieldChecklistUtilities.GetOutdatedOrIncomplete(ProjectID, cache.Checklists));
                    // No checklist is loaded until all lists are counted, so the list still holds
                    // every collected ID and this total covers all of them.
                    checklistsTotal = checklists.Count;
                    Device.BeginInvokeOnMainThread(DownloadNext);
                });
            }
            else
                DownloadNext();
        }

        /// <summary>
        /// Ignores success notices; failure shows an error and detaches, leaving
        /// checklistListsDownloaded short so the chain waits here.
        /// </summary>
        private void ChecklistListCache_StatusChanged(object sender, bool failed)
        {
            if (!failed) return;
            ShowErrorMessage(L.T("Could not download checklists."));
            (sender as ChecklistListCache).CacheChanged -= ChecklistListCache_CacheChanged;
            (sender as ChecklistListCache).StatusChanged -= ChecklistListCache_StatusChanged;
        }
        #endregion
        #region Checklists

        /// <summary>
        /// Loads one batch of up to Concurrency checklists, then their templates and photos; either
        /// error handler still continues the chain. Example: with 12 IDs, calls take 5, 5 and 2 and
        /// leave checklists empty.
        /// </summary>
        private void DownloadChecklists()
        {
            if (!IsBusy || checklists == null || checklists.Count == 0)
                return;

            HeaderLabel = L.T("Downloading checklists");
            // Shows 1 for the first batch, then the count done so far: with 12 IDs, 1 of 12, 5 of
            // 12, 10 of 12.
            Label = string.Format(L.T("Downloading checklist {0} of {1}"), checklistsDownloaded == 0 ? 1 : checklistsDownloaded, checklistsTotal);

            currentChecklistIDs = checklists.Take(Concurrency).ToList();
            checklists = checklists.Skip(Concurrency).ToList();

            ProjectCache.Instance.GetChecklistCache(ProjectID).LoadChecklists(currentChecklistIDs, chkLib =>
            {
                // Templates are loaded synchronously inside the callback before the combined photo
                // and template file list is downloaded.
                var templates = ProjectCache.Instance.ChecklistConfiguration.LoadTemplatesAsync(chkLib).RunSync();
                var photosList = chkLib.GetPhotos();
                var templateList = templates.GetFiles();
                var totalFiles = photosList.Concat(templateList).ToList();
                OfflineUtilities.DownloadPhotos(totalFiles, ContinueChecklistDownload, OnChecklistPhotoDownloadError);
            }, OnChecklistDownloadError);
        }

        private void ContinueChecklistDownload()
        {
            // Adds the whole batch size whether the batch succeeded or failed, so the total is
            // always reached.
            checklistsDownloaded += currentChecklistIDs.Count;
            DownloadNext();
        }

        /// <summary>
        /// Deletes every ID of the failed batch from the checklist cache, counts them as failed and
        /// moves on, so one bad batch does not stop the chain.
        /// </summary>
        private void OnChecklistDownloadError(Exception e, XElement xml)
        {
            ChecklistCache checklistCache = ProjectCache.Instance.GetChecklistCache(ProjectID);
            currentChecklistIDs.ForEach(id => checklistCache.Delete(id));
            checklistsFailed += currentChecklistIDs.Count;
            ContinueChecklistDownload();
        }
        
        /// <summary>
        /// A photo or template file failure fails the whole batch the same way as a load error.
        /// </summary>
        private void OnChecklistPhotoDownloadError(Exception e) 
        {
            ChecklistCache checklistCache = ProjectCache.Instance.GetChecklistCache(ProjectID);
            currentChecklistIDs.ForEach(id => checklistCache.Delete(id));
            checklistsFailed += currentChecklistIDs.Count;
            ContinueChecklistDownload();
        }
        #endregion
        #region TaskLists

        /// <summary>
        /// Reached only when TaskFolderChanged found offline task folders; one task list cache is
        /// built from the filters of all selected folder types.
        /// </summary>
        private void DownloadTaskLists()
        {
            if (!IsBusy || taskListsDownloaded)
                return;

            HeaderLabel = L.T("Downloading tasks");
            Label = null;

            var filters = ProjectCache.Instance.Settings.OfflineTaskFolders2.Select(t => (APP_TaskFolderTypeEnum)t)
                .SelectMany(f => ProjectCache.Instance.TaskFolder.GetTaskFolder(f).Filters).ToList();

            TaskListCache cache = ProjectCache.Instance.GetTaskListCache(ProjectID, filters);
            cache.CacheChanged += TaskListCache_CacheChanged;
            cache.StatusChanged += TaskListCache_StatusChanged;
            cache.Update(false, false, true);
        }

        /// <summary>
        /// Failure shows the error and detaches; taskListsDownloaded stays false, so the chain
        /// stops here.
        /// </summary>
        private void TaskListCache_StatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                ShowErrorMessage(L.T("Could not download tasks."));
                (sender as TaskListCache).CacheChanged -= TaskListCache_CacheChanged;
                (sender as TaskListCache).StatusChanged -= TaskListCache_StatusChanged;
            }
        }

        /// <summary>
        /// Keeps only tasks whose Folder is among the selected filters, downloads their thumbnails
        /// best-effort on a background thread, then reduces them to outdated or incomplete IDs and
        /// resumes on the main thread.
        /// </summary>
        private void TaskListCache_CacheChanged(object sender, object e)
        {
            TaskListCache cache = sender as TaskListCache;
            cache.CacheChanged -= TaskListCache_CacheChanged;
            cache.StatusChanged -= TaskListCache_StatusChanged;
            taskListsDownloaded = true;
            
            // Same filter list as DownloadTaskLists; a null setting yields no filters and so no
            // tasks.
            IEnumerable<FolderFilterKindEnum> selectedFilters = ((ProjectCache.Instance.Settings.OfflineTaskFolders2)
                ?.Select(t => (APP_TaskFolderTypeEnum)t) ?? new List<APP_TaskFolderTypeEnum>())
                .SelectMany(f => ProjectCache.Instance.TaskFolder.GetTaskFolder(f).Filters);

            tasks = tasks ?? new List<int>();
            var taskOfflineItems = cache.Tasks.Where(x => selectedFilters.Contains(x.Folder) ).Select(item => new TaskOfflineItem(item)).ToList();
            HeaderLabel = L.T("Downloading tasks");

            Task.Run(async () =>
            {
                try
                {
                    List<string> thumbnails = taskOfflineItems.GetThumbnails();
                    if (thumbnails.Any())
                        await DataCache.Instance.DownloadAndAddAsync(thumbnails, parallelDownloadMaxLimit);
                } catch { }
                
                tasks = OfflineUtilities.GetOutdatedOrIncomplete(ProjectID, taskOfflineItems);
                tasksTotal = tasks.Count;
                Device.BeginInvokeOnMainThread(DownloadNext);
            });
        }

        /// <summary>
        /// Same batching as checklists: up to Concurrency IDs per call, reports first, then the
        /// photos named in each tuple's first item.
        /// </summary>
        private void DownloadTasks()
        {
            if (!IsBusy || tasks == null || tasks.Count == 0)
                return;

            HeaderLabel = L.T("Downloading tasks");
            Label = string.Format(L.T("Downloading task {0} of {1}"), tasksDownloaded == 0 ? 1 : tasksDownloaded, tasksTotal);

            currentTaskIDs = tasks.Take(Concurrency).ToList();
            tasks = tasks.Skip(Concurrency).ToList();

            var taskCache = ProjectCache.Instance.GetTaskCache(ProjectID);
            
            taskCache.LoadReports(currentTaskIDs, reportsTuples =>
            {
                OfflineUtilities.DownloadPhotos(reportsTuples.Select(r => r.Item1).ToList(), ContinueTaskDownload, OnTaskPhotoDownloadError);
            }, OnTaskDownloadError, true);
        }

        /// <summary>
        /// Counts the batch whether it succeeded or failed, so tasksDownloaded always reaches
        /// tasksTotal.
        /// </summary>
        private void ContinueTaskDownload()
        {
            tasksDownloaded += currentTaskIDs.Count;
            DownloadNext();
        }

        /// <summary>
        /// Deletes the batch's tasks from the task cache, counts them as failed and continues with
        /// the next batch.
        /// </summary>
        private void OnTaskDownloadError(Exception e, XElement xml)
        {
            TaskCache taskCache = ProjectCache.Instance.GetTaskCache(ProjectID);
            currentTaskIDs.ForEach(id => taskCache.Delete(id));
            tasksFailed += currentTaskIDs.Count;
            ContinueTaskDownload();
        }

        /// <summary>
        /// A photo failure fails the whole task batch the same way.
        /// </summary>
        private void OnTaskPhotoDownloadError(Exception e)
        {
            TaskCache taskCache = ProjectCache.Instance.GetTaskCache(ProjectID);
            currentTaskIDs.ForEach(id => taskCache.Delete(id));
            tasksFailed += currentTaskIDs.Count;
            ContinueTaskDownload();
        }
        #endregion
        #region Drawings

        /// <summary>
        /// Starts background downloads until parallelDownloadMaxLimit are in flight or the queue is
        /// empty. Each finished download calls DownloadNext, which comes back here to refill the
        /// free slot. Example: 25 queued starts 10, and the other 15 follow one per completion.
        /// </summary>
        private void DownloadDrawings()
        {
            if (!IsBusy || drawings == null || drawings.Count == 0)
                return;

            HeaderLabel = L.T("Downloading drawings");
            UpdateDrawingDownloadProgress();

            bool canProceed()
            {
                lock (downloadDrawingLock)
                {
                    return drawings.Any() && drawingsCurrentlyDownloading < parallelDownloadMaxLimit;
                }
            }
            
            while (canProceed())
            {
                BimDrawing drawing;
                lock (downloadDrawingLock)
                {
                    // Checks the queue again under the lock, because another thread may have
                    // emptied it after canProceed returned.
                    drawing = drawings.Any() ? drawings.Dequeue() : null;
                    if (drawing != null) 
                        drawingsCurrentlyDownloading++;
                }  

                if (drawing == null) return;
                Task.Run(async () =>
                {
                    try
                    {
                        await OfflineUtilities.DownloadDrawingAsync(drawing, client);
                        lock (downloadDrawingLock) 
                        {
                            drawingsDownloaded++;
                            drawingsCurrentlyDownloading--;
                            UpdateDrawingDownloadProgress();
                        }
                    }
                    catch (Exception e)
                    {
                        CrashReporting.ReportError(e, $"Drawing name: {drawing.Name}", $"Drawing ID: {drawing.ID}",$"Drawing External ID: {drawing.ExternalID}", $"Cachepath: {drawing.Geometry?.CachePath}");
                        lock (downloadDrawingLock)
                        {
                            drawingsDownloaded++;
                            drawingsFailed++;
                            drawingsCurrentlyDownloading--;
                            UpdateDrawingDownloadProgress();
                        }
                    }
                    
                    // Runs on a thread-pool thread, which may start more drawings or move on to
                    // 3D.
                    DownloadNext();
                });
            }
        }

        /// <summary>
        /// Called under the lock from background threads, but the label and progress update itself
        /// is posted to the main thread.
        /// </summary>
        private void UpdateDrawingDownloadProgress()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!IsBusy) return;
            
                Label = string.Format(L.T("Drawing {0} of {1}"),drawingsDownloaded == 0 ? 1 : drawingsDownloaded, drawingsTotal);
                if (retryCount > 0)
                    Label += " (" + L.T("retrying") + ")";
            
                UpdateProgress();
            });
        }
        #endregion
        #region 3D

        /// <summary>
        /// Downloads one building's 3D model at a time; the currentBuilding check under the shared
        /// lock stops parallel calls to DownloadNext from starting a second one.
        /// </summary>
        private void Download3D()
        {
            ViewBuilding building;
            lock (downloadDrawingLock)
            {
                if (!IsBusy || offlineBuildings.Count == 0 || currentBuilding != null)
                    return;

                building = offlineBuildings.Dequeue();
                currentBuilding = building;
            }
            
            HeaderLabel = L.T("Downloading 3D models");
            Label = building.Name;
            
            // Progress reports arrive with done and total megabytes and are shown next to the
            // building name.
            var progress = new Progress<Loader.BimDownloadProgress>(report =>
            {
                Label = building.Name + " ∙ " + string.Format(L.T("{0} of {1}") + " MB", report.DoneMB, report.TotalMB);
            });

            var bimTag = UserCache.Instance.ProjectItemCache.CurrentProject.BimTag;

            // On success currentBuilding is cleared and the building counted before the chain
            // resumes on the main thread; on error the message is shown and currentBuilding stays
            // set, so no further 3D download starts.
            Loader.Download(WS.Bim, ProjectCache.Instance.Bim.Site.ID, building.BaseID, false, true, () =>
            {
                lock (downloadDrawingLock)
                {
                    currentBuilding = null;
                    offlineBuildingsDownloaded++;
                }
                Device.BeginInvokeOnMainThread(DownloadNext);
            }, e =>
            {
                ShowErrorMessage(e);
            }, progress, WS.BimSlowCall, BimUtilities.ElementFilterManager);
        }

        /// <summary>
        /// Only the 3D download in progress is aborted here, using the base ID recorded in
        /// currentBuilding.
        /// </summary>
        protected override void WillCancel()
        {
            if (currentBuilding != null)
            {
                Loader.RequestAbort(currentBuilding.BaseID);
            }
        }
        #endregion
    }
}
