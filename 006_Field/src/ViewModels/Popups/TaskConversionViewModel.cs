/*
 * Builds a new task linked to an existing one and shows the work as a progress popup. The new task
 * is either a safety issue made from a safety observation, or a task of a chosen type. Start runs
 * GetOrDownloadTask on the calling thread, which blocks on the async loads. That method gets the
 * report from TaskCache or the service, downloads the report photos, then fills in title,
 * description, attachments, location and properties. Every failure goes through HasFailed, which
 * shows an error and returns false, so the succeeded event is raised only after SetResult stores a
 * non-null task; callers then read the outcome with GetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BimServer.Rendering.Collections;
using Common.Caching;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;

namespace Field.ViewModels.Popups
{
    public class TaskConversionViewModel : Common.ViewModels.ActivityPopupViewModelBase
    {
        /// <summary>
        /// Compact item for the task being converted. Its TaskID keys the report lookups, and its
        /// TypeUsage and TypeID choose the conversion path.
        /// </summary>
        private readonly TaskCompactItem OriginalTask;
        private readonly int? NewTaskTypeID; // used for non safety issue conversions

        private TaskCache Cache;

        private APP_PostTask NewTask;
        private BimSelection Location;
        private int? SafetyCategoryID;
        private IEnumerable<DocumentFile> Attachments;

        /// <summary>
        /// Decides the whole path: the safety issue template, the safety category, the observation
        /// wording and the description prefix all depend on it.
        /// </summary>
        private bool IsSafetyObservation => OriginalTask.TypeUsage == CommentTypeUsageEnum.SafetyObservation;

        public TaskConversionViewModel(TaskCache cache, TaskCompactItem originalTask, int? newTaskTypeID = null)
        {
            OriginalTask = originalTask;

            Cache = cache;
            NewTaskTypeID = newTaskTypeID;
        }

        /// <summary>
        /// Any exception while building, including one from the blocking loads, is caught here,
        /// shown as the generic error and reported.
        /// </summary>
        public override void Start()
        {
            IsBusy = true;
            ShowProgress = true;
            HeaderLabel = IsSafetyObservation ? L.T("Creating safety issue") : L.T("Creating task template");

            try
            {
                if (GetOrDownloadTask())
                {
                    DispatchSucceededEvent();
                }
            }
            catch (Exception e)
            {
                HasFailed();
                CrashReporting.ReportError(e);
            }
        }

        /// <summary>
        /// The fields keep their defaults until SetResult runs, so the tuple is meaningful only
        /// after the succeeded event.
        /// </summary>
        public (APP_PostTask NewTask, BimSelection Location, int? SafetyCategoryID, IEnumerable<DocumentFile> Attachments) GetResult()
        {
            return (NewTask, Location, SafetyCategoryID, Attachments);
        }

        /// <summary>
        /// Stores all four values even when newTask is null; the returned bool is what Start uses
        /// to decide success.
        /// </summary>
        private bool SetResult(APP_PostTask newTask, BimSelection location, int? safetyCategoryID, IEnumerable<DocumentFile> attachments)
        {
            NewTask = newTask;
            Location = location;
            SafetyCategoryID = safetyCategoryID;
            Attachments = attachments;

            return newTask != null;
        }

        private bool GetOrDownloadTask()
        {
            int? safetyCategoryID = null;

            var newTask = TaskUtilities.CreateTask();
            newTask.LinkToTaskID = OriginalTask.TaskID;
            // Set to 0 when no type was given; the safety path overwrites it with the safety issue
            // template's type.
            newTask.TypeID = NewTaskTypeID ?? 0;

            SetProgress(L.T("Getting report"), 0.2);
            var (report, originalTask, checklist) = Cache.GetReport(OriginalTask.TaskID);

            var conversionError = IsSafetyObservation ? L.T("Unable to convert observation") : L.T("Unable to convert the report");
            // Offline with nothing cached fails at once with a connectivity message. Online, a
            // missing report or task falls through to the service load below.
            if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable() && (report == null || originalTask == null))
            {
                return HasFailed(
                    conversionError,
                    L.T("Please make sure that you are connected to the internet or have downloaded the task for offline usage."));
            }

            if (report == null || originalTask == null)
            {
                try
                {
                    // Blocks on the async load because this method is synchronous; the load asks
                    // the service, bypassing the cache that just came up empty.
                    var result = Cache.LoadReportAsync(OriginalTask.TaskID).Result;
                    report = result.Item1;
                    originalTask = result.Item2;

                    if (report == null || originalTask == null)
                    {
                        return HasFailed();
                    }
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                    return HasFailed();
                }
            }

            // Handling safety issue conversion
            if (IsSafetyObservation)
            {
                // The first template flagged as a safety issue is used, and a TypeID of 0 counts
                // as no valid template.
                var safetyIssueTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplates().FirstOrDefault(x => x.IsSafetyIssue);
                if (safetyIssueTemplate == null || safetyIssueTemplate.TypeID == 0)
                {
                    return HasFailed(conversionError, L.T("The project does not contain a valid safety issue template"));
                }

                newTask.TypeID = safetyIssueTemplate.TypeID;
                (newTask, safetyCategoryID) = GetAndSetSafetyIssue(newTask, originalTask);

                // A null task comes back only when the observation has properties but its own
                // template is missing.
                if (newTask == null)
                {
                    return HasFailed();
                }
            }

            // Runs on both paths. Photos need internet even when the report came from the cache,
            // and a single file whose bytes are null after GetOrDownload fails the whole
            // conversion.
            var photoPaths = OfflineUtilities.GetSafetyObservationToIssuePhotos(report);

            if (photoPaths.Any())
            {
                if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    return HasFailed(conversionError,
                    L.T("Please make sure that you are connected to the internet or have downloaded the task for offline usage."));
                }

                var getFilesSucceeded = DataCache.Instance.GetOrDownload(photoPaths).Result;
                if (getFilesSucceeded.Exists(result => result.GetBytes() == null))
                {
                    return HasFailed();
                }
            }

            // Handling general task conversion
            var attachments = GetDocumentFiles(report);
            var location = GetLocation(report);

            SetProgress(IsSafetyObservation ? L.T("Loading observation info") : L.T("Loading information"), 0.7);

            newTask.Description = GetDescriptions(report);
            newTask.Title = report.Title;

            // NewTaskTypeID is null on the safety path, and null never equals an int, so safety
            // issues always take the name-matching branch below when the observation has
            // properties. A same-type conversion assigns the original Properties as they are.
            if (NewTaskTypeID == OriginalTask.TypeID)
            {
                newTask.Properties = originalTask.Properties;
            }
            else if(originalTask.Properties.Any())
            {
                newTask.Properties = GetIdenticalPropertyValues(newTask, originalTask);
            }

            return SetResult(newTask, location, safetyCategoryID, attachments);
        }

        /// <summary>
        /// Marks the new task as created from the observation, with its observations archived, and
        /// tries to carry over a safety category. The category comes from the observation property
        /// whose MasterID matches the first SafetyCategory definition of the observation's own
        /// template. It is returned only when exactly one value is selected, that value equals one
        /// of the definition's keys, and it parses as an int. A single selection "3" that is a
        /// listed key gives 3; two selections or "x" give null, and the task is still returned.
        /// </summary>
        private (APP_PostTask NewTask, int? SafetyCategoryID) GetAndSetSafetyIssue(APP_PostTask newTask, APP_PostTask observationTask)
        {
            newTask.Action = TaskActionEnum.CreateSafetyIssueFromObservation;
            newTask.ArchiveAssociatedObservations = true;

            if (observationTask.Properties.Any())
            {
                var postTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplate(OriginalTask.TypeID);
                if (postTemplate == null)
                {
                    return (null, null);
                }

                var safetyCategoryViewPropertyDefinition
                    = ProjectCache.Instance.TaskConfiguration.GetPropertyDefinitions(postTemplate.TypeID)
                    .FirstOrDefault(p => p.ValueType == PropertyTypeEnum.SafetyCategory);

                if (safetyCategoryViewPropertyDefinition != null)
                {
                    var validCategoryIds =
                        safetyCategoryViewPropertyDefinition.EnumListItemsSafety.Select(safetyItem => safetyItem.Key).ToList();

                    var matchingCategory = observationTask.Properties.FirstOrDefault(p => p.MasterID.Equals(safetyCategoryViewPropertyDefinition.MasterID));
                    if (matchingCategory?.ListSelectionValues.Count == 1 &&
                        validCategoryIds.Exists(cid => cid.Equals(matchingCategory.ListSelectionValues.First())) &&
                       int.TryParse(matchingCategory.ListSelectionValues.First(), out var intKey))
                    {
                        return (newTask, intKey);
                    }
                }
            }

            return (newTask, null);
        }

        /// <summary>
        /// Always returns false, so callers can write return HasFailed(...). With no title and no
        /// message it shows the generic try-again error and passes true as the last argument;
        /// otherwise it shows the given title and message and passes false.
        /// </summary>
        private bool HasFailed(string errorTitle = null, string errorMessage = null)
        {
            if (errorTitle == null && errorMessage == null) // Generic error
            {
                ShowErrorMessage(L.T("Please try again"), L.T("An error occurred"), null, true);
            }
            else // Setting error message.
            {
                ShowErrorMessage(errorMessage, errorTitle, null, false);
            }

            return false;
        }

        /// <summary>
        /// Sets the popup label before the fraction. This class reports 0.2 while getting the
        /// report and 0.7 while loading the details.
        /// </summary>
        private void SetProgress(string message, double percentage)
        {
            Label = message;
            SetProgress(percentage);
        }

        /// <summary>
        /// The attachments of all report entries, in entry order, become one list of document
        /// files.
        /// </summary>
        private IEnumerable<DocumentFile> GetDocumentFiles(APP_TaskReport report)
        {
            return TaskUtilities.ConvertReportAttachmentsToDocumentFiles(
                report.Entries.SelectMany(reportEntry => reportEntry.Attachments).ToList());
        }

        /// <summary>
        /// Takes the first description line of each entry and joins them with newlines. For a
        /// non-safety conversion with a non-blank result, a first line is put before it. That line
        /// is made from the L.T text for Copied from, the report's identification field and its
        /// title, and ends in a colon.
        /// </summary>
        private string GetDescriptions(APP_TaskReport report)
        {
            var description = CalbedexUtil.Join("\n", report.Entries
                .Select(entry => entry.Lines.FirstOrDefault(line => line.IsDescription)?.Value).ToList());

            if (IsSafetyObservation || string.IsNullOrWhiteSpace(description))
            {
                return description;
            }

            var copiedFromLine = L.T("Copied from") + " " + report.IdentificationField + " " + report.Title + ":";
            return CalbedexUtil.Join("\n", copiedFromLine, description);
        }

        /// <summary>
        /// The location comes from the compact original task, not the report; the report only
        /// supplies the 3D image key. For a DwgTask location without screenshot bytes, the bytes
        /// are read from DataCache. A null location skips this step and is returned unchanged.
        /// </summary>
        private BimSelection GetLocation(APP_TaskReport report)
        {
            var location = BimSelection.From(
                LocationUtilities.ToPostLocation(
                    OriginalTask.Location));

            if (location?.LocationType == LocationType.DwgTask && location.CubeViewScreenshotBytes == null)
            {
                location.CubeViewScreenshotBytes = DataCache.Instance.Get(LocationUtilities.LocationImage3D(report));
            }

            return location;
        }

        /// <summary>
        /// Carries property values across task types by name. A source definition qualifies when
        /// the task has a value for it and the new type has an identical definition, as tested by
        /// IsIdenticalProperties. Each new definition with a matching name gets that value with its
        /// MasterID changed to the new definition's, which changes the PropertyValue objects taken
        /// from the source task. For example, a source Text property Floor with MasterID 10 and a
        /// new Text definition Floor with MasterID 25 give Floor with MasterID 25.
        /// </summary>
        private List<PropertyValue> GetIdenticalPropertyValues(APP_PostTask newTask, APP_PostTask linkedFromTask)
        {
            var newTaskProperties = GetPropertyDefinitions(newTask.TypeID);
            var linkedFromTaskPropertiesDefinitions = GetPropertyDefinitions(linkedFromTask.TypeID);

            // ToDictionary throws on two source values with the same MasterID, and the Name-keyed
            // dictionary below likewise throws on repeated qualifying names.
            var linkedFromTaskPropertiesDist = linkedFromTask.Properties.ToDictionary(x => x.MasterID, x => x);

            var masterPropertyDictionary = linkedFromTaskPropertiesDefinitions
                .Where(vp1 => linkedFromTaskPropertiesDist.ContainsKey(vp1.MasterID) &&
                              newTaskProperties.Any(vp2 => IsIdenticalProperties(vp1, vp2)))
                .Select(vp => new {vp.Name, Property = linkedFromTaskPropertiesDist[vp.MasterID]}).ToDictionary(x => x.Name, x => x);

            if (!masterPropertyDictionary.Any())
            {
                return new List<PropertyValue>();
            }

            var matchedPropertyValues = new List<PropertyValue>();
            foreach (var viewPropertyDefinition in newTaskProperties)
            {
                if (masterPropertyDictionary.TryGetValue(viewPropertyDefinition.Name, out var propertyDictionary))
                {
                    propertyDictionary.Property.MasterID = viewPropertyDefinition.MasterID;
                    matchedPropertyValues.Add(propertyDictionary.Property);
                }
            }

            return matchedPropertyValues;
        }

        /// <summary>
        /// The definitions for a type, passed through TaskUtilities.GetChildrenRecursively and
        /// turned into a list because the matching loops enumerate them many times.
        /// </summary>
        private List<ViewPropertyDefinition> GetPropertyDefinitions(int typeID)
        {
            return TaskUtilities.GetChildrenRecursively(ProjectCache.Instance.TaskConfiguration.GetPropertyDefinitions(typeID)).ToList();
        }

        /// <summary>
        /// Name and value type must match, and for BIM element, room and zone properties the
        /// ValueDefinition must also be equal. Two Text definitions named Notes match whatever
        /// their ValueDefinition; two RoomProperty definitions named Area match only if their
        /// ValueDefinitions compare equal.
        /// </summary>
        private bool IsIdenticalProperties(ViewPropertyDefinition vp1, ViewPropertyDefinition vp2)
        {
            return vp1.Name == vp2.Name &&
                   vp1.ValueType == vp2.ValueType &&
                   (!(vp1.ValueType == PropertyTypeEnum.BimElementProperty ||
                      vp1.ValueType == PropertyTypeEnum.RoomProperty ||
                      vp1.ValueType == PropertyTypeEnum.ZoneProperty) ||
                    vp1.ValueDefinition == vp2.ValueDefinition);
        }
    }
}
