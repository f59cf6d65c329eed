using Common.Constants;
using Common.Extensions;
using Common.Models;
using System;
using System.Collections.Generic;
using Common.Utilities;
using System.Linq;
using BimServer.Shared;
using Xamarin.Essentials;
using Field.Service;
using static Common.Extensions.CollectionsExtensions;
using Common;
using Field.Utilities;
using System.Runtime.Serialization;

namespace Field.Models
{
    /// <summary>
    /// For settings that are specific to a project
    /// </summary>
    public class ProjectSettings : SettingsBase
    {
        /// <summary>
        /// The SettingID must be (projectID underscore BaseUserEmailHash) because that is where the
        /// settings are stored in the db. It can't be changed.
        /// Within the xml filestorage the settings are prefixed by 
        /// (projectID underscore BaseUserEmailHash) which can be changed for security reasons.
        /// </summary>
        /// <param name="projectID"></param>
        public ProjectSettings(int projectID)
            : base(typeof(ProjectSettings))
        {
            // The prefix keys the stored settings per project and per user, so project 12 gives
            // "12", then the ID separator, then the email hash. The hash comes from
            // string.GetHashCode, which .NET does not promise to keep the same across runtimes.
            Prefix = projectID + Separators.ID + UserData.Email.GetHashCode();
            // don't save in constructor, as you don't always need to save the settings, and maybe this overwrites something
        }


        public int BuildingBaseID { get; set; }

        public string DrawingExternalID { get; set; }
        public string LevelExternalID { get; set; }

        public bool ShowMap { get; set; }
        public string MapTypeMatchName { get; set; }

        [IgnoreDataMember]
        public int TaskTypeID;

        [IgnoreDataMember]
        public ChecklistTypeIdentifier ChecklistTypeIdentifier;

        [IgnoreDataMember]
        public List<int> InspectionPlanItemIDs;

        [IgnoreDataMember]
        public List<int> TestPlanItemIDs;

        public RegistrationMode RegistrationMode { get; set; }

        /// <summary>
        /// Responsible "User" - RoleID
        /// </summary>
        public int ResponsibleRoleID { get; set; } = WebBimServerData.Responsible_Role_None;
        /// <summary>
        /// Deadline for checklists, tasks, etc
        /// All generic responsibility issues
        /// </summary>
        public DateTime? Deadline { get; set; }

        /// <summary>
        /// Capture Type setting on project.
        /// This is a enum, instead of a option id, due to the App can handle "unknown" Capture Types and still show corresponding icons etc.
        /// When saving Capture Types on Project Settings, the "unknown" Capture Types will be removed.
        /// But if a single Capture Type is selected, and if that capture type is "unknown", that capture type can be saved and shown as default if selected together with the relevant Calbedex Dig version.
        /// </summary>
        [IgnoreDataMember]
        public CaptureTypeEnum? CapturePhotoType;

        /// <summary>
        /// Task Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public TaskFilter TaskFilter;

        /// <summary>
        /// Checklist Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public ChecklistFilter ChecklistFilter;

        /// <summary>
        /// Test plan item Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public ControlPlanRegistrationFilter TestPlanRegistrationFilter;

        /// <summary>
        /// Test plan Checklist Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public ChecklistFilter TestPlanChecklistFilter;

        /// <summary>
        /// Inspection plan item Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public ControlPlanRegistrationFilter InspectionPlanRegistrationFilter;

        /// <summary>
        /// Inspection plan Checklist Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public ChecklistFilter InspectionPlanChecklistFilter;

        /// <summary>
        /// Site walk Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public SiteWalkFilter CaptureSiteWalkFilter;

        /// <summary>
        /// Check photo Filter settings for the current project
        /// </summary>
        [IgnoreDataMember]
        public CaptureFilter CapturePhotoFilter;

        /// <summary>
        /// Last time the user opened the announcement page
        /// </summary>
        public DateTime? LastTimeAnnouncementPageOpened { get; set; }

        /// <summary>
        /// Last time the user saw the vulkan deprecation message
        /// </summary>
        public DateTime? LastTimeVulkanDeprecationMessageShown { get; set; }



        ////////////////////////////////////////////////////////////////////
        /// Offline
        ////////////////////////////////////////////////////////////////////


        /// <summary>
        /// Offline task folders (used for offline tasks)
        /// (Task folders was previously an array of strings)
        /// </summary>
        public List<int> OfflineTaskFolders2 { get; set; }

        /// <summary>
        /// Offline checklist TypeIDs (used for offline checklists)
        /// </summary>
        public List<int> _OfflineChecklistTypeIDs { get; private set; }
        public List<int> _OfflineChecklistWorkPackageIDs { get; private set; }
        public List<int> _OfflineChecklistWorkFlowIDs { get; private set; }

        [IgnoreDataMember]
        public List<ChecklistTypeIdentifier> OfflineChecklistIdentifiers
        {
            get
            {
                // Returns null when the three parallel lists differ in length, so a partly written
                // or mismatched set never yields misaligned identifiers. Two null lists count as
                // equal, and the Zip below then also gives null.
                if (_OfflineChecklistTypeIDs?.Count != _OfflineChecklistWorkPackageIDs?.Count
                    || _OfflineChecklistTypeIDs?.Count != _OfflineChecklistWorkFlowIDs?.Count)
                    return null;

                // Element i of each list belongs to the same identifier. A stored zero means no
                // work package or work flow and is turned back into null, mirroring the setter.
                return _OfflineChecklistTypeIDs?.Zip(_OfflineChecklistWorkPackageIDs, _OfflineChecklistWorkFlowIDs,
                    (tid, wpid, wfid) =>
                        new ChecklistTypeIdentifier
                        {
                            TypeID = tid,
                            WorkPackageID = NumberUtilities.ZeroToNull(wpid),
                            WorkFlowID = NumberUtilities.ZeroToNull(wfid)
                        }
                ).ToList();
            }
            set
            {
                // Null IDs are stored as zero because the lists hold plain ints, so a real ID of
                // zero cannot be told apart from no ID.
                _OfflineChecklistTypeIDs = value?.Select((id) => id.TypeID).ToList();
                _OfflineChecklistWorkPackageIDs =
                    value?.Select((id) => id.WorkPackageID.GetValueOrDefault()).ToList();
                _OfflineChecklistWorkFlowIDs =
                    value?.Select((id) => id.WorkFlowID.GetValueOrDefault()).ToList();
            }
        }


        public List<int> OfflineBuildings { get; set; }
        public bool Offline3D { get; set; }

        public List<int> OfflineFileStoreAreaFileIDs { get; set; }
        public List<int> OfflineFileStoreFolderIDs { get; set; }


        public List<int> OfflineFileStorePublishedAreaFileIDs { get; set; }
        public List<int> OfflineFileStoreSharedAreaFileIDs { get; set; }

        public List<int> OfflineFileStorePublishedFolderIDs { get; set; }
        public List<int> OfflineFileStoreSharedFolderIDs { get; set; }
        public List<int> OfflineFileStoreDistributionListFiles { get; set; }

        public List<int> OfflineFileStoreVersionSetFiles { get; set; }

        public List<string> FileStoreSearchHistory { get; set; }

        public int FreeBimPromotionVersion { get; set; }

        public BimSelection GetSelection()
        {
            return BimSelection.From(this);
        }

        public void Clear()
        {
            BuildingBaseID = 0;
            DrawingExternalID = string.Empty;
            LevelExternalID = string.Empty;
            ShowMap = false;
            MapTypeMatchName = string.Empty;

            OfflineFileStoreAreaFileIDs = new List<int>();
            OfflineFileStoreFolderIDs = new List<int>();
            OfflineFileStorePublishedAreaFileIDs = new List<int>();
            OfflineFileStorePublishedFolderIDs = new List<int>();
            OfflineFileStoreDistributionListFiles = new List<int>();
            OfflineFileStoreVersionSetFiles = new List<int>();
            OfflineFileStoreSharedAreaFileIDs = new List<int>();
            OfflineFileStoreSharedFolderIDs = new List<int>();
            FileStoreSearchHistory = new List<string>();
        }

        public List<int> GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum type)
        {
            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                    // Lazily creates and stores the list, so callers can mutate the returned list
                    // in place and the change stays in these settings.
                    return OfflineFileStoreAreaFileIDs ?? (OfflineFileStoreAreaFileIDs = new List<int>());
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                    return OfflineFileStorePublishedAreaFileIDs ?? (OfflineFileStorePublishedAreaFileIDs = new List<int>());
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    return OfflineFileStoreSharedAreaFileIDs ?? (OfflineFileStoreSharedAreaFileIDs = new List<int>());
            }
            // DistributionList and VersionSet are kept as pairs and have to go through
            // GetOfflineFileStoreListFiles instead.
            throw new ArgumentOutOfRangeException($"type: {type}");
        }

        public List<int> GetOfflineFileStoreFolderIDs(APP_FileStoreFolderTypeEnum type)
        {
            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                    return OfflineFileStoreFolderIDs ?? (OfflineFileStoreFolderIDs = new List<int>());
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                    return OfflineFileStorePublishedFolderIDs ?? (OfflineFileStorePublishedFolderIDs = new List<int>());
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    return OfflineFileStoreSharedFolderIDs ?? (OfflineFileStoreSharedFolderIDs = new List<int>());
            }
            throw new ArgumentOutOfRangeException($"type: {type}");
        }

        public void RemoveOfflineFile(APP_FileStoreFile file)
        {
            switch (file.FolderType)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    var ids = GetOfflineFileStoreAreaFileIDs(file.FolderType);
                    // Removes every copy, because AddOfflineFile does not check for duplicates.
                    ids.RemoveAll(x => x == file.AreaFileID);
                    break;

                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    if (file.ListID == null)
                    {
                        // List-based files are stored as (list, file) pairs, so a file without a
                        // ListID cannot be located.
                        throw new ArgumentOutOfRangeException();
                    }

                    // This works on a copy built from the flat list, so it has to be written back
                    // through SetOfflineFileStoreListFiles or the change is lost.
                    var offlineFilesInList = GetOfflineFileStoreListFiles(file.FolderType);
                    offlineFilesInList.RemoveAll(f => f.listID == file.ListID && f.areaFileID == file.AreaFileID);
                    SetOfflineFileStoreListFiles(offlineFilesInList, file.FolderType);
                    break;
            }
        }

        public void AddOfflineFile(APP_FileStoreFile file)
        {
            switch (file.FolderType)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    // No duplicate check is made, so adding the same file twice stores it twice.
                    GetOfflineFileStoreAreaFileIDs(file.FolderType).Add(file.AreaFileID);
                    break;
                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    if (file.ListID == null)
                    {
                        throw new ArgumentOutOfRangeException();
                    }

                    var offlineFilesInList = GetOfflineFileStoreListFiles(file.FolderType);
                    offlineFilesInList.Add((file.ListID.GetValueOrDefault(), file.AreaFileID));
                    SetOfflineFileStoreListFiles(offlineFilesInList, file.FolderType);
                    break;
            }
        }

        public void AddOfflineFiles(List<APP_FileStoreFile> files)
        {
            // Only the first file decides the folder type and the target list. An empty list
            // matches no case and does nothing.
            switch (files.FirstOrDefault()?.FolderType) // All should have the same folder datatype
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    GetOfflineFileStoreAreaFileIDs((APP_FileStoreFolderTypeEnum)files.FirstOrDefault()?.FolderType).AddRange(
                        files.Select(f => f.AreaFileID));
                    break;
                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    // Only the first file's ListID is checked. A later file with a null ListID is
                    // stored with listID zero.
                    var listID = files.First().ListID;
                    if (listID == null)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                    var offlineFilesInList = GetOfflineFileStoreListFiles((APP_FileStoreFolderTypeEnum)files.FirstOrDefault()?.FolderType);
                    offlineFilesInList.AddRange(files.Select(f => (f.ListID.GetValueOrDefault(), f.AreaFileID)));
                    SetOfflineFileStoreListFiles(
                        offlineFilesInList,
                        (APP_FileStoreFolderTypeEnum)files.FirstOrDefault()?.FolderType
                    );
                    break;
            }
        }

        public bool ContainsOfflineFile(APP_FileStoreFile file)
        {
            if (file == null) return false;
            switch (file.FolderType)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    return GetOfflineFileStoreAreaFileIDs(file.FolderType).Contains(file.AreaFileID);

                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    // The ListID comparison is nullable, so a file without a ListID never matches,
                    // and no exception is thrown here, unlike in Add and Remove.
                    return GetOfflineFileStoreListFiles(file.FolderType)
                        .Any(f => f.listID == file.ListID && f.areaFileID == file.AreaFileID);
            }
            // Folder types outside the handled cases are treated as not offline.
            return false;
        }

        /// <returns>Tuple of list of (ListID:AreaFileID)</returns>
        public List<(int listID, int areaFileID)> GetOfflineFileStoreListFiles(APP_FileStoreFolderTypeEnum type)
        {
            List<int> offlineListFiles;
            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.DistributionList:
                    offlineListFiles = OfflineFileStoreDistributionListFiles;
                    break;
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    offlineListFiles = OfflineFileStoreVersionSetFiles;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
            var list = new List<(int listID, int areaFileID)>();

            if (offlineListFiles == null) return list;
            // The stored list is flat, with pairs laid out as listID, areaFileID, listID,
            // areaFileID. An odd count means the pairing is broken, so nothing is returned rather
            // than pairs that are shifted by one.
            if (offlineListFiles.Count % 2 != 0) return list; // error in list, they are in pairs

            // Convert to tuple
            for (int i = 0; i < offlineListFiles.Count; i += 2)
            {
                list.Add((offlineListFiles[i], offlineListFiles[i + 1]));
            }
            return list;
        }

        /// <summary>
        /// For backend convenience
        /// </summary>
        private void SetOfflineFileStoreListFiles(List<(int listID, int areaFileID)> files,
            APP_FileStoreFolderTypeEnum type)
        {
            // Flattens each tuple into two ints in listID-then-areaFileID order, which is the
            // order GetOfflineFileStoreListFiles reads back. For example (7, 42) and (7, 43)
            // become [7, 42, 7, 43].
            var list = new List<int>();
            foreach (var file in files)
            {
                list.Add(file.listID);
                list.Add(file.areaFileID);
            }

            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.DistributionList:
                    OfflineFileStoreDistributionListFiles = list;
                    break;
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    OfflineFileStoreVersionSetFiles = list;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        /// <summary>
        /// Set Checklist filter.
        /// Only applies to filters for registration mode form.
        /// </summary>
        /// <param name="filter"></param>
        public void SetChecklistFilter(ChecklistFilter filter)
        {
            // Filters for any mode other than Form are ignored, because only one checklist filter
            // slot exists.
            if (filter == null || filter.Mode != RegistrationMode.Form) return;
            ChecklistFilter = filter;
        }

        /// <summary>
        /// Get checklist filter for the source in the registration process.
        /// If no checklist filter is saved, new is created.
        /// Only retrieves for registration mode form.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public ChecklistFilter GetChecklistFilter(RegistrationMode mode)
        {
            if (mode == RegistrationMode.Form)
            {
                // Creates and keeps a Form filter on first access, so later callers get the same
                // instance.
                return ChecklistFilter ?? (ChecklistFilter = new ChecklistFilter { Mode = mode });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Update checklist registration settings
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="planType"></param>
        public void UpdateChecklistRegistrationSettings(ChecklistTypeIdentifier identifier, ControlPlanTypeEnum? planType = null)
        {
            // A missing plan type, or one that does not map to a mode, falls back to Form.
            var mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(planType) ?? RegistrationMode.Form;
            switch (mode)
            {
                case RegistrationMode.TestPlan:
                    // Throws if the identifier has no ControlPlanItemID in test plan or inspection
                    // plan mode.
                    TestPlanItemIDs = identifier.ControlPlanItemID.Value.LYield();
                    break;
                case RegistrationMode.InspectionPlan:
                    InspectionPlanItemIDs = identifier.ControlPlanItemID.Value.LYield();
                    break;
                case RegistrationMode.Form:
                    ChecklistTypeIdentifier = identifier;
                    break;
            }
            this.Save();
        }

        /// <summary>
        /// Update checklist project setting (ChecklistTypeID), if the checklist being edited is no longer the same as in the checklist filter.
        /// Should be done if the checklist is updated / created with different source than the checklist filter.
        /// </summary>
        public void UpdateChecklistFromFilter()
        {
            var checklistFilter = GetChecklistFilter(RegistrationMode.Form);
            // GetChecklistFilter with Form never returns null, so checklistFilter can be
            // dereferenced here.
            var tI = checklistFilter.TypeIdentifier;
            if (!checklistFilter.Contains(ChecklistTypeIdentifier))
            {
                // The identifier is replaced only when the current one is outside the filter. A
                // clone is stored so later edits to the filter do not change the setting.
                ChecklistTypeIdentifier = tI?.Clone(true);
            }
        }

        /// <summary>
        /// Sets the control registration filter to the given PlanType
        /// </summary>
        /// <param name="filter"></param>
        public void SetControlPlanRegistrationFilter(ControlPlanRegistrationFilter filter)
        {
            if (filter == null) return;
            switch (filter.PlanType)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    InspectionPlanRegistrationFilter = filter;
                    break;
                case ControlPlanTypeEnum.TestPlan:
                    TestPlanRegistrationFilter = filter;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("PlanType");
            }
        }

        /// <summary>
        /// Get control registration filter for ControlPlanRegistration process.
        /// If no filter is saved, new is created.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ControlPlanRegistrationFilter GetControlPlanRegistrationFilter(ControlPlanTypeEnum type)
        {
            switch (type)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    return InspectionPlanRegistrationFilter ?? (InspectionPlanRegistrationFilter = new ControlPlanRegistrationFilter(type));
                case ControlPlanTypeEnum.TestPlan:
                    return TestPlanRegistrationFilter ?? (TestPlanRegistrationFilter = new ControlPlanRegistrationFilter(type));
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        public ControlPlanRegistrationFilter GetControlPlanRegistrationFilter(RegistrationMode mode)
        {
            switch (mode)
            {
                case RegistrationMode.InspectionPlan:
                    return GetControlPlanRegistrationFilter(ControlPlanTypeEnum.InspectionPlan);
                case RegistrationMode.TestPlan:
                    return GetControlPlanRegistrationFilter(ControlPlanTypeEnum.TestPlan);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Updates control plan registration settings
        /// </summary>
        /// <param name="itemIDs"></param>
        /// <param name="planType"></param>
        public void UpdateControlPlanRegistrationSettings(List<int> itemIDs, ControlPlanTypeEnum planType)
        {
            switch (planType)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    InspectionPlanItemIDs = itemIDs;
                    break;
                case ControlPlanTypeEnum.TestPlan:
                    TestPlanItemIDs = itemIDs;
                    break;
            }
            // Saves even when planType is not handled and nothing changed.
            this.Save();
        }

        /// <summary>
        /// Set capture filter
        /// </summary>
        /// <param name="filter"></param>
        public void SetCaptureFilter(CaptureFilter filter)
        {
            if (filter == null) return;
            CapturePhotoFilter = filter;
            // Only a single-type selection is remembered. Anything else clears the default type.
            if (RegistrationMode == RegistrationMode.CapturePhotos && filter.IsSingleTypeSelection)
                CapturePhotoType = filter.CapturePhotoTypes.First();
            else
                CapturePhotoType = null;
        }

        /// <summary>
        /// Set site walk filter
        /// </summary>
        /// <param name="filter"></param>
        public void SetSiteWalkFilter(SiteWalkFilter filter)
        {
            if (filter == null) return;
            CaptureSiteWalkFilter = filter;
            if (RegistrationMode == RegistrationMode.CaptureSiteWalk)
            {
                CapturePhotoType = CaptureTypeEnum.SiteWalk;
            }
            else
                CapturePhotoType = null;
        }

        /// <summary>
        /// Indicates if project settings has by done the clear project settings step after the update bringing the new box stages
        /// functionality.
        /// </summary>
        public bool HasClearedProjectSettingsAfterUpdateDueToBoxStages { get; set; } = false;

        /// <summary>
        /// This method checks if a clear of Project Settings is needed after the update where BoxStages were introduced.
        /// It's called during startup of the app and will have effect on existing users.
        /// </summary>
        public void ClearProjectSettingsIfNeededDueToBoxStages()
        {
            // Runs at most once per settings instance. Setting the flag and saving keeps a later
            // startup from clearing again.
            if (HasClearedProjectSettingsAfterUpdateDueToBoxStages)
                return;

            // Clear resets the selection and the offline file lists, but not the checklist or task
            // filters.
            Clear();
            HasClearedProjectSettingsAfterUpdateDueToBoxStages = true;

            Save();
        }
    }
}
