/*
 * Carries the parameters of one request for view data: project, agreement and view IDs, the object
 * type and module asked for, and optional filter objects for many areas (forms, tasks, captures,
 * files, tenders, handover, dashboards and more). Most properties matter only to one kind of view,
 * so a caller fills the few that apply and leaves the rest at their defaults. Nullable IDs let a
 * filter stay unset as null rather than 0, and members with DataMember(IsRequired = false) are
 * marked optional for data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewRequest
    {
        public int ProjectID { get; set; }
        public int AgreementID { get; set; }
        public int ViewID { get; set; }
        public ObjectTypeFieldEnum ObjectType { get; set; }

        /// <summary>
        /// Drawing and Level are given as DeferredSelection objects rather than IDs, while the
        /// building is given by both BuildingID and BuildingBaseID.
        /// </summary>
        public DeferredSelection Drawing { get; set; }

        public DeferredSelection Level { get; set; }
        public int BuildingID { get; set; }
        public int BuildingBaseID { get; set; }
        public string DrawingExternalID { get; set; }
        public bool WithoutCaching { get; set; }
        public int? CheckListTypeID { get; set; }
        public Forms Forms { get; set; }
        public CalbedexFieldModuleEnum Module { get; set; }
        [DataMember(IsRequired = false)]
        public Captures Captures { get; set; }
        [DataMember(IsRequired = false)]
        public CombinedChecks CombinedChecks { get; set; }
        public Tasks Tasks { get; set; }
        [DataMember(IsRequired = false)]
        public Drafts Drafts { get; set; }
        [DataMember(IsRequired = false)]
        public FieldInsight FieldInsight { get; set; }
        [DataMember(IsRequired = false)]
        public SafetyDashboard SafetyDashboard { get; set; }
        public ControlPlans Plans { get; set; }
        public Attachments Attachments { get; set; }
        public QrCodes QrCodes { get; set; }
        public Boolean GetChecklistTypeSetting { get; set; }
        public TemplateTypeEnum TemplateType { get; set; }
        //For DailyLog
        public int DailyLogTypeID { get; set; }
        [DataMember(IsRequired = false)]
        public List<string> DailyLogEntryIdStrings { get; set; }

        [DataMember(IsRequired = false)]
        public int? AreaFileID { get; set; }
        public bool isFieldBasicProject { get; set; }

        [DataMember(IsRequired = false)]
        public List<DateTime> WeatherDates { get; set; }
        public EnterpriseCompany Companies { get; set; }

        //Boundary Management
        public bool ShowDiscontinuedWorkTypes { get; set; }
        public bool FilterDefaultViewSettings { get; set; }


        public bool PrimeWithDefaultLocationFilters { get; set; }

        //Commands
        public string BimElementUniqueID{ get; set; }
        //Agenda
        public int? AgendaTypeID { get; set; }
        public bool IsMyPage { get; set; }
        public bool IsOverduePage { get; set; }
        /// <summary>
        /// Get allowed agenda types
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<int> AccessibleAgendaTypeIDs { get; set; }
        public bool InLocation { get; set; }

        public bool IsInfrastructure { get; set; }

        public int? ContractID { get; set; }
        //File
        public int FolderID { get; set; }
        public bool PublishedArea { get; set; }
        public bool SharedFiles { get; set; }
        public int? AreaID { get; set; }
        public int? DistributionListID { get; set; }
        public int? VersionSetID { get; set; }
        public int? BoxPrintJobID { get; set; }
        [DataMember(IsRequired = false)]
        public int? FileDeliveryGroupID { get; set; }
        public int? PackageID { get; set; }
        public bool OnReviewPackgeFileComment { get; set; }
        public int? PackageGroupID { get; set; }
        public int? ApprovalFlowID { get; set; }
        public bool AddFileFoldersToView { get; set; }
        public bool OnlyDistributable { get; set; }
        public bool ArchivedApprovalInstances { get; set; }
        /// <summary>
        /// PublishedDistributionLists, SharedDistributionLists, FilesArea and AuthorizationBit are
        /// three-state bools, so null must be told apart from false when read.
        /// </summary>
        public bool? PublishedDistributionLists { get; set; }
        public bool? SharedDistributionLists { get; set; }

        public bool? FilesArea { get; set; }
        public int? FileApproval { get; set; }
        public bool? AuthorizationBit { get; set; }

        /// <summary>
        /// ReleaseSetID defaults to 0 rather than null, unlike TenderID, TenderBidderID and
        /// TenderAdministratorSiteUserID, which are nullable.
        /// </summary>
        public int ReleaseSetID { get; set; }
        public int? TenderID { get; set; }
        public int? TenderBidderID { get; set; }

        public int? Distance { get; set; }
        public int? TenderAdministratorSiteUserID { get; set; }

        public String LocationZoneName { get; set; }

        public QuantitiesData QuantitiesData { get; set; }
        public Boolean UseProjectLanguage { get; set; }

        /// <summary>
        /// ExcludeCADModels, OnlyPDFFileType, ExcludeFilesOnBuilding and ExcludeDocuments are
        /// separate optional flags, each false unless set.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool ExcludeCADModels { get; set; }
        [DataMember(IsRequired = false)]
        public bool OnlyPDFFileType { get; set; }

        [DataMember(IsRequired = false)]
        public bool ExcludeFilesOnBuilding { get; set; }

        [DataMember(IsRequired = false)]
        public bool ExcludeDocuments { get; set; }

        /// <summary>
        /// The handover, domain, sold-unit and administration filters are separate optional
        /// objects, each null unless set, and more than one may be set on the same request.
        /// </summary>
        [DataMember(IsRequired = false)]
        public HandoverFieldExport FieldExport { get; set; }

        [DataMember(IsRequired = false)]
        public DomainManagement DomainManagement { get; set; }

        [DataMember(IsRequired = false)]
        public SoldUnitPortalFilter SoldUnitPortalFilter { get; set; }

        [DataMember(IsRequired = false)]
        public AdministrationProjectViewFilter AdministrationProjectViewFilter { get; set; }

        [DataMember(IsRequired = false)]
        public HandoverProductViewFilter HandoverProductViewFilter { get; set; }
        [DataMember(IsRequired = false)]
        public HandoverCompanyViewFilter HandoverCompanyViewFilter { get; set; }
        [DataMember(IsRequired = false)]
        public HandoverBuildingPartViewFilter HandoverBuildingPartViewFilter { get; set; }
        
        //Task
        [DataMember(IsRequired = false)]
        public bool IsHandoverDashboardTaskList { get; set; }
        [DataMember(IsRequired = false)]
        public bool IsHandoverDashboardAssetList { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsForExport { get; set; }

        /// <summary>
        /// DashboardMode is only a flag, while DashboardRequest carries the dashboard details;
        /// either can be set without the other.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool DashboardMode { get; set; }

        [DataMember(IsRequired = false)]
        public DashboardRequest DashboardRequest { get; set; }

        [DataMember(IsRequired = false)]
        public List<int> ExcludedBoxComments { get; set; }

        public int? QuantityTakeoffID { get; set; }
        public int? SubmittalPackageID { get; set; }
        /// <summary>
        /// SubmittalFolderType is a non-nullable enum, so it always holds a value and defaults to
        /// the enum value 0.
        /// </summary>
        public SubmittalFolderTypeEnum SubmittalFolderType { get; set; }
        [DataMember(IsRequired = false)]
        public bool NewFileVersion { get; set; }
        public int? TransmittalID { get; set; }

    }
}
