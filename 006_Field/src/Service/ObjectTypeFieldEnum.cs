/*
 * Gives each object type a fixed integer, written out for every member, from Checklist = 1 up to
 * TaskSubmissionStatistics = 99967. Because every value is explicit, the number rather than the
 * declaration order identifies a type, and several numbers in the range are skipped. Several
 * summary comments give a different name for a number than the member that holds it.
 */
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum ObjectTypeFieldEnum
    {
        /// <summary>
        /// No member has value 0, so a field of this type left at its default holds 0 and matches
        /// none of them.
        /// </summary>
        Checklist = 1,
        /// <summary>
        /// SuperAdminProject = 2
        /// </summary>
        SuperAdminProjectList = 2,
        QualityAssurance = 3,
        /// <summary>
        /// File = 4
        /// </summary>
        AreaFile = 4,
        /// <summary>
        /// DistributionListFile = 5
        /// </summary>
        DistributionListFiles = 5,
        Tasklist = 6,
        FmBuildingPart = 7,
        /// <summary>
        /// Company = 8
        /// </summary>
        HandoverCompany = 8,
        /// <summary>
        /// Drawing = 9,
        /// </summary>
        BimDrawing = 9,
        /// <summary>
        /// BuildingModel = 10
        /// </summary>
        BimBuildingModel = 10,
        /// <summary>
        /// Compartment = 11
        /// </summary>
        Room = 11,
        /// <summary>
        /// Element3D = 12
        /// </summary>
        Component = 12,
        /// <summary>
        /// DistributionSystem = 13
        /// </summary>
        System = 13,
        /// <summary>
        /// DrawingVersion = 14
        /// </summary>
        VersionSet = 14,
        /// <summary>
        /// BoxLog = 15
        /// </summary>
        FileStoreLog = 15,
        /// <summary>
        /// CheckList = 17,
        /// </summary>
        AllChecklists = 17,
        /// <summary>
        /// Value 18 is skipped here, just as 16 is skipped before AllChecklists = 17.
        /// </summary>
        ControlPlans = 19,
        EnterpriseTask = 20,
        EnterpriseProject = 21,
        License = 22,
        WorkTypes = 23,
        QuickFields = 24,
        /// <summary>
        /// DistributionList = 25
        /// </summary>
        DistributionLists = 25,
        EnterpriseCompany = 26,
        Contact = 27,
        /// <summary>
        /// BoxPrintHistory = 28
        /// </summary>
        BoxPrintSetHistory = 28,
        /// <summary>
        /// BoxFolder = 29
        /// </summary>
        FileStoreFolder = 29,
        AdministratorContact = 30,
        MailLog = 31,
        /// <summary>
        /// Values 32 and 34 are skipped on either side of DailyLogWeather, and 36 and 37 are
        /// skipped before ReviewPackageUsers = 38.
        /// </summary>
        DailyLogWeather = 33,
        DomainSettings = 35,
        ReviewPackageUsers = 38,
        ActiveDirectoryUsers = 39,
        MRRLog = 40,
        UploadLog = 41,
        TenderQuestionAndAnswer = 42,
        TenderMessage = 43,
        BoxComment = 44,
        QrCodes = 45,
        FieldUserGroups = 46,
        ReviewPackageMessages = 47,
        BuildDocumentation = 48,
        PlanningAllActivites = 49,
        MailArchive = 50,
        /// <summary>
        /// PackageDelivery = 51
        /// </summary>
        FileDeliveries = 51,
        OwnersPortal = 52,
        BuildAttachmentData = 53,
        TestPlans = 54,
        /// <summary>
        /// SingleRegistrationHistory = 55
        /// </summary>
        MrrLogChanges = 55,
        InspectionPlans = 56,
        PlannedChecklist = 57,
        EnterpriseContacts = 58,
        /// <summary>
        /// BoxReviewPackage = 59
        /// </summary>
        BoxReviewPackageFile = 59,
        CaptureItem = 60,
        Zone = 61,
        CaptureLocationPoint = 62,
        CaptureElement = 63,
        CaptureGroup = 64,
        MailArchiveOverview = 65,
        /// <summary>
        /// Value 66 is skipped, so Planner follows MailArchiveOverview = 65 at 67.
        /// </summary>
        Planner = 67,
        BuildingSetup = 68,
        ProjectTaskVersions = 69,
        SoldUnit = 70,
        SoldUnitFiles = 71,
        SoldUnitMessages = 72,
        MailAlertHistory = 73,
        SoldUnitObservations = 74,
        CombinedChecks = 75,
        PlansOverviewMatrix = 76,
        UserSalesCountries = 77,
        Sitewalk = 78,
        Log = 79,
        SoldUnitMeetings = 80,
        Submittals = 81,
        Meetings = 82,
        DailyLogEntry = 83,
        EnterpriseAnnouncements = 84,
        TenderBidderList = 85,
        SoldUnitMeetingTypes = 86,
        HandoverProduct = 87,
        EnterpriseChecklist = 88,
        ApprovalFile = 89,
        Transmittals = 90,
        ProjectFileVersions = 91,
        ChecklistAssociation = 92,
        VersionSetFile = 93,
        SuperAdminLicenceAdjustments = 94,
        IntegrityCheck = 95,
        SiteWalkDataProcessing = 96,
        BimOperationRequest = 97,
        Quantities = 98,
        EnterpriseChecklistAssociation = 99,
        CDEIntegrationLog = 100,
        MeetingItems = 101,
        ReleaseSetFile = 102,
        FreemiumUsers = 103,
        RetryableTransaction = 104,
        DailyIntegrityCheck = 105,
        FileVersions = 106,
        QuantityTakeoffFiles = 107,
        AutoDrawings = 108,
        MRRLogCombinedEvents = 109,
        /// <summary>
        /// Value 110 is skipped between MRRLogCombinedEvents = 109 and QuantityTakeoffFilter = 111.
        /// </summary>
        QuantityTakeoffFilter = 111,
        SubmittalPackages = 112,
        SafetyReport = 113,
        InfraFieldSetup = 114,
        TransmittalFiles = 115,
        CurrencyExchangeRates = 116,
        SubmittalFiles = 117,
        SubmittalReviews = 118,

        /// <summary>
        /// BIMElement stands apart at 400, well past the run that ends at SubmittalReviews = 118. A
        /// member added after SubmittalReviews without an explicit value would take 119, the
        /// previous value plus one.
        /// </summary>
        BIMElement = 400,

        /// <summary>
        /// 99967 is the largest value here; it fits the default int underlying type, whose maximum
        /// is 2,147,483,647.
        /// </summary>
        TaskSubmissionStatistics = 99967
    }
}
