/*
 * Enumerations used by the Field.Service types. Most take implicit values counted from zero in
 * declaration order, so inserting or reordering a member changes the number of every later one.
 * Enums with explicit values keep them in any order. Several leave gaps or start at one, so a
 * default-initialized 0 there matches no member. HandoverProductPageContextShownProductsEnum mixes
 * single-bit values with named sums of them.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_ActivityCommentTypeEnum {
        Change,
        Comment,
        Roadblock,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_AutoFillPDFDataTypeEnum {
        None,
        ProjectName,
        ProjectNumber,
        BuildingName,
        RoomName,
        Level,
        Drawing,
        LastModifiedByUser,
        LastModifiedByCompany,
        LastModifiedDate,
        CreatedByUser,
        CreatedByCompany,
        CreatedDate,
        CompletedByUser,
        CompletedByCompany,
        CompletedDate,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_AutoFillPDFFieldModeEnum {
        None,
        OnCreate,
        OnEdit,
        OnCompletion,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_CaptureAccessLevelEnum {
        NoAccess,
        ReadAccess,
        WriteAccess,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_ChecklistFolderTypeEnum {
        Folder,
        Checklist,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_FreeBimPromotionRequestModuleEnum {
        Design,
        Construction,
        FacilityManagement,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_FreeBimPromotionRequestRoleEnum {
        Contractor,
        Advisor,
        BuildingOwner,
        Other,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_FileStoreFolderTypeEnum {
        Undefined,
        Files,
        PublishedFiles,
        DistributionList,
        VersionSet,
        SharedFiles,
        Incoming,
        BIM,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum APP_TaskFolderTypeEnum {
        Inbox,
        Ongoing,
        Closed,
        AwaitingApproval,
        ApprovedFollowup,
        All,
        UnifiedInboxAttachedFilter,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ActivityConditionEnum {
        Draft,
        Ready,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ActivityStatusEnum {
        Planned,
        Started,
        Finished,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AdministrationProjectViewFilterActivityEnum {
        All,
        Active,
        Inactive,
        Billing,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AdministrationProjectViewFilterLicenseEnum {
        All,
        Upcoming,
        Overdue,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AdministrationProjectViewFilterLifecycleEnum {
        All,
        Expired,
        Ongoing,
        Concluding,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AdministrationProjectViewFilterStatusEnum {
        All,
        Trial,
        Active,
        Freemium,
        FieldBasic,
        BimViewer,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AggregationTypeEnum {
        Count,
        Sum,
        AvgValues,
        AvgWithMissing,
        Latest,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AssetTypeEnum {
        Document = 1,
        Drawing = 2,
        Model = 3,
        Building = 4,
        Area = 5,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum AutoMailMaximumTimeSpanEnum {
        Unknown,
        NoEmail,
        Maximum3Hours,
        Maximum24Hours,
        Maximum168Hours,
        Maximum15Minutes,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum BooleanOperatorEnum {
        Unknown,
        And,
        Or,
        AndNot,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum BuildAttachmentDataSourceEnum {
        Checklist,
        Task,
        ProgressPhoto,
        InspectionPlan,
        TestPlan,
        AttachedTasksAndForms,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum BuildMarkupShapeTypeEnum {
        Cloud = 1,
        Rectangle = 2,
        Circle = 3,
        Triangle = 4,
        Line = 5,
        Arrow = 6,
        TwoHeadedArrow = 7,
        Pen = 8,
        Highlight = 9,
        Text = 10,
        LineMeasurement = 12,
        Stamp = 13,
        Polygon = 14,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CaptureTypeEnum {
        Photo = 1,
        Image360 = 2,
        SiteWalk = 3,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CellValuesSortTypeEnum {
        Pad10,
        None,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ChecklistExportChecklistTaskPrintTypeEnum {
        SingleReport,
        CorrespondanceReport,
        OverviewDrawing,
        StatusReport,
        CorrespondanceReportSimple,
        SingleReportLargeImages,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ChecklistItemDataTypeEnum {
        Unknown,
        Header,
        Body,
        Attachment,
        Signature,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ChecklistStatusEnum {
        Started,
        Completed,
        Planned,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CombinedCheckStatusEnum {
        Planned = 1,
        Open = 2,
        Closed = 3,
        Discontinued = 4,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CommentBimElementTypeEnum {
        Selection = 1,
        Isolation = 2,
        Color = 3,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CommentTypeUsageEnum {
        Undefined,
        Normal,
        Checklist,
        BoxReview,
        BoxApproval,
        Handover,
        SafetyObservation,
        SafetyIssue,
        SoldUnitObservation,
        BoxReviewBCF,
        GlobalFlowReview,
        DailyLog,
        SafetyGoodPractice,
        BoxFile,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ControlPlanRegistrationTypeEnum {
        Undefined,
        Simple,
        Checklist,
        Task,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ControlPlanTypeEnum {
        None,
        InspectionPlan,
        TestPlan,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CustomMapProviderTypeEnum {
        Mapbox = 1,
        WMTS = 2,
        WMS = 3,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum DailyLogStateEnum {
        NewDailyLog,
        SubmittedDailyLog,
        RejectedDailyLog,
        ApprovedDailyLog,
        DraftDailyLog,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum CalbedexFieldModuleEnum : int {
        Unknown = 0,
        Field = 1,
        QualityAssurance = 2,
        FileStore = 3,
        Handover = 4,
        Safety = 5,
        FreeBim = 6,
        SuperAdmin = 7,
        Enterprise = 8,
        Tender = 9,
        ProjectDashboard = 10,
        DailyLog = 11,
        OwnersPortal = 12,
        Location = 13,
        EmbeddedModule = 14,
        Settings = 15,
        ProductInfo = 16,
        FmPromotion = 17,
        ProjectExpired = 18,
        SoldUnitsPortal = 19,
        ProjectPartner = 20,
        FieldBasic = 21,
        FieldStandardOrganisation = 22,
        ModelValidation = 23,
        CompanyBlocked = 24,
        FieldStandard = 25,
        Design = 26,
        All = 100,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum DataTypeEnum {
        Text = 1,
        Notes = 2,
        Integer = 3,
        Float = 4,
        Enum = 5,
        Tree = 6,
        Boolean = 7,
        Date = 8,
        Building = 9,
        BuildingPart = 10,
        Estate = 11,
        Room = 12,
        URL = 13,
        FileExtension = 14,
        DateTime = 15,
        DocumentContent = 16,
        Long = 17,
        Percentage = 18,
        MultiSelect = 19,
        Hyperlink = 20,
        Color = 21,
        Unknown = 0,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum DraftTypeEnum {
        User = 1,
        Colleague = 2,
        All = 3,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum EnterpriseCompanyTypeEnum {
        ProjectCompany = 1,
        CompanyCatalogueCompany = 2,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ExtentItemTypeEnum {
        Unknown,
        PlanItem,
        Zone,
        OutsideOfZone,
        Plan,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum FeatureEnum {
        DeprecatedFiles = 9,
        bimElementsOnHandoverDrawing = 11,
        droneStuff = 47,
        ExcludeSiteUsersInChecklistTemplateItems = 48,
        ExcludeCompaniesInChecklistTemplateItems = 53,
        FieldStandard = 57,
        AutodeskIntegration = 58,
        BuildingPartBIMPropertyType = 64,
        FieldStandardOrganisation = 69,
        OwnersPortalSimpleItemsOnly = 71,
        ReleaseSet = 72,
        GoodPractice = 74,
        DailyLogDraft = 76,
        MultiPagePdfUploadedAsDrawing = 77,
        HandoverCategoriesOnProducts = 78,
        ProductLocation = 79,
        MapSettings = 80,
        MultiPagePdfBimUpload = 81,
        Submittals = 82,
        DesignModule = 83,
        TaskMessages = 84,
        GetMergedZonesForProject = 85,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum FieldSettingDateGroupEnum {
        Unknown,
        Week,
        Month,
        Quarter,
        Year,
        Day,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum FilterModeEnum {
        Standard = 1,
        Advanced = 2,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum FilterOperatorTypeEnum {
        Equals = 0,
        EqualsNot = 1,
        Contains = 2,
        ContainsNot = 3,
        IsEmpty = 4,
        NotEmpty = 5,
        LessThan = 6,
        LessEqualThan = 7,
        GreaterThan = 8,
        GreaterEqualThan = 9,
        StartsWith = 10,
        EndsWith = 11,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum FolderFilterKindEnum {
        Undefined = 0,
        ParentView = 1,
        UnifiedInbox = 5,
        Inbox = 10,
        Ongoing = 20,
        Rejected = 30,
        AwaitingApproval = 40,
        Completed = 50,
        ApprovedFollowup = 60,
        Approved = 65,
        UnifiedClosed = 70,
        Discontinued = 80,
        All = 100,
        SafetyIssue = 200,
        SafetyObservation = 210,
        SafetyGoodPractice = 220,
        ParentViewRfi = 1001,
        InboxRfi = 1010,
        OngoingRfi = 1020,
        RejectedClosedRfi = 1060,
        ApprovedClosedRfi = 1070,
        DiscontinuedRfi = 1080,
        Archived = 1090,
        AnswerRequired = 1100,
        AllRfi = 1000,
        CustomFolder = 10000,
        MyFilters = 11000,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum GroupsTypeEnum {
        None = 0,
        User = 1,
        ProjectManager = 2,
        PackageManager = 3,
        HandoverAdmin = 4,
        SafetyManager = 5,
        Administrator = 7,
        ConstructionManagement = 8,
        Observers = 9,
        SoldUnitsPortalManager = 10,
        SolibriUnassignedGroup = 11,
        HandoverObserver = 12,
        HandoverOwner = 13,
        FieldAdministrator = 14,
        TenderResponsible = 15,
        TenderDocumentResponsible = 16,
        TenderObserver = 17,
        TenderSubcontractor = 18,
        TenderBidObserver = 19,
        TenderBidResponsible = 20,
        CompanyProjectTemplate = 21,
        SubmittalManager = 22,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum HandoverFieldExportSelectionTypeEnum {
        Undefined,
        Task,
        Checklist,
        InspectionPlan,
        TestPlan,
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum HandoverProductPageContextShownProductsEnum {
        None = 0,
        ContractSingle = 1,
        ContractMultiple = 2,
        ProjectNoContract = 4,
        ImportFromEnterprise = 8,
        Enterprise = 16,
        ImportFromProject = 32,
        ProjectAndSingleContract = 5,
        AllOnProject = 6,
        AllOnProjectAndImport = 14,
    }
}
