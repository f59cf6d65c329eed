/*
 * Gives each kind of view content a fixed number, grouped into numeric bands: Standard = 1, PM
 * entries in 101–167, a single entry at 201 and another at 301, Mobile entries in 503–544, BP_
 * entries in 601–604, budget and expense entries in 700–703, EN_ entries in 800–807, and small
 * groups from 900 up to 1203. Source order does not follow numeric order, so the explicit values,
 * not position, identify each member. Each member also carries a JsonProperty name, which for most
 * members equals the member name.
 */
using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Used to determine what type of contents the view should show.
    /// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum ViewContentTypeEnum
    {
        /// <summary>
        /// No member has value 0, so a field of this type left at its default holds 0, which
        /// matches no named member; Standard = 1 is the lowest value.
        /// </summary>
        [JsonProperty("Standard")]
        Standard = 1,

        /// <summary>
        /// PM members are scattered over 101–167 in source order; PMAll is 121 while
        /// PMAllForAllUsers, declared next, is 164. Values 105–112, 115 and 116 are unused in this
        /// band.
        /// </summary>
        [JsonProperty("PMAll")]
        PMAll = 121,
        [JsonProperty("PMAllForAllUsers")]
        PMAllForAllUsers = 164,
        [JsonProperty("PMCompleted")]
        PMCompleted = 113,
        [JsonProperty("PMRejected")]
        PMRejected = 114,

        /// <summary>
        /// PMMy and PMMySection entries take values between 101 and 163 out of order, e.g.
        /// PMMyWorkOrders = 101 followed by PMMyNewHelpDesk = 119, so finding a free number means
        /// checking the whole band, not just the last member declared.
        /// </summary>
        [JsonProperty("PMMyWorkOrders")]
        PMMyWorkOrders = 101,
        [JsonProperty("PMMyNewHelpDesk")]
        PMMyNewHelpDesk = 119,
        [JsonProperty("PMMyStarted")]
        PMMyStarted = 120,
        [JsonProperty("PMMyTimeConsumption")]
        PMMyTimeConsumption = 139,
        [JsonProperty("PMMySectionTimeConsumption")]
        PMMySectionTimeConsumption = 140,
        [JsonProperty("PMMySectionWorkOrders")]
        PMMySectionWorkOrders = 102,
        [JsonProperty("PMMySectionExternalWorkOrders")]
        PMMySectionExternalWorkOrders = 138,
        [JsonProperty("PMMySecondarySectionHelpDeskEntries")]
        PMMySecondarySectionHelpDeskEntries = 162,
        [JsonProperty("PMMySectionOverdue")]
        PMMySectionOverdue = 159,
        [JsonProperty("PMMySectionNew")]
        PMMySectionNew = 117,
        [JsonProperty("PMMySectionStarted")]
        PMMySectionStarted = 118,
        [JsonProperty("PMMySectionHelpDesk")]
        PMMySectionHelpDesk = 153,
        [JsonProperty("PMMySecondarySectionTasks")]
        PMMySecondarySectionTasks = 161,
        [JsonProperty("PMMySectionHelpDeskAll")]
        PMMySectionHelpDeskAll = 163,

        /// <summary>
        /// The plan entries use 103 and 104, then 122 to 125, with the Active and Inactive pairs
        /// split across the two runs.
        /// </summary>
        [JsonProperty("PMMyActivePlans")]
        PMMyActivePlans = 103,
        [JsonProperty("PMActivePlans")]
        PMActivePlans = 104,
        [JsonProperty("PMMyInactivePlans")]
        PMMyInactivePlans = 122,
        [JsonProperty("PMInactivePlans")]
        PMInactivePlans = 123,
        [JsonProperty("PMMyPlans")]
        PMMyPlans = 124,
        [JsonProperty("PMMySectionPlans")]
        PMMySectionPlans = 125,

        /// <summary>
        /// The invoice entries run 126 to 129; InvoiceIncorrectData has no PM prefix and sits at
        /// 160, in the same band.
        /// </summary>
        [JsonProperty("PMMyUnpaidInvoices")]
        PMMyUnpaidInvoices = 126,
        [JsonProperty("PMMySectionUnpaidInvoices")]
        PMMySectionUnpaidInvoices = 127,
        [JsonProperty("PMMySectionPaidInvoices")]
        PMMySectionPaidInvoices = 128,
        [JsonProperty("PMMySectionRejectedInvoices")]
        PMMySectionRejectedInvoices = 129,
        [JsonProperty("InvoiceIncorrectData")]
        InvoiceIncorrectData = 160,

        [JsonProperty("PMMyServiceAgreements")]
        PMMyServiceAgreements = 130,
        [JsonProperty("PMTeamServiceAgreements")]
        PMTeamServiceAgreements = 131,

        /// <summary>
        /// The company entries use 132 and 133 for active and inactive, then 141 and 142 for all
        /// and supplier portal.
        /// </summary>
        [JsonProperty("PMActiveCompanies")]
        PMActiveCompanies = 132,
        [JsonProperty("PMInactiveCompanies")]
        PMInactiveCompanies = 133,
        [JsonProperty("PMAllCompanies")]
        PMAllCompanies = 141,
        [JsonProperty("PMSupplierPortalCompanies")]        
        PMSupplierPortalCompanies = 142,

        /// <summary>
        /// The PMExternalMy entries use 134–137, 143–145, 154, 155, 158, 165 and 166; most of their
        /// suffixes recur in the PMExternalCompany group below, e.g. PMExternalMyNewUnapproved =
        /// 134 against PMExternalCompanyNewUnapproved = 147.
        /// </summary>
        [JsonProperty("PMExternalMyAll")]
        PMExternalMyAll = 145,
        [JsonProperty("PMExternalMyInbox")]
        PMExternalMyInbox = 165,
        [JsonProperty("PMExternalMyNewUnapproved")]
        PMExternalMyNewUnapproved = 134,
        [JsonProperty("PMExternalMyApproved")]
        PMExternalMyApproved = 135,
        [JsonProperty("PMExternalMyCompletedUnapproved")]
        PMExternalMyCompletedUnapproved = 136,
        [JsonProperty("PMExternalMyEmployeeCompletedAwaitingDispatcher")]
        PMExternalMyEmployeeCompletedAwaitingDispatcher = 154,
        [JsonProperty("PMExternalMyEmployeeCompletionRejected")]
        PMExternalMyEmployeeCompletionRejected = 155,
        [JsonProperty("PMExternalMyCompletionRejected")]
        PMExternalMyCompletionRejected = 137,
        [JsonProperty("PMExternalMyCompletedApproved")]
        PMExternalMyCompletedApproved = 143,
        [JsonProperty("PMExternalMyRejectedBySupplier")]
        PMExternalMyRejectedBySupplier = 144,
        [JsonProperty("PMExternalMyRejectedByCustomerAndSupplier")]
        PMExternalMyRejectedByCustomerAndSupplier = 166,
        [JsonProperty("PMExternalMyCompletedAwaitingDispatcherAndCustomer")]
        PMExternalMyCompletedAwaitingDispatcherAndCustomer = 158,

        /// <summary>
        /// The PMExternalCompany entries use 146–152, 156, 157 and 167; the group has no Inbox
        /// entry and no AwaitingDispatcherAndCustomer entry, unlike the PMExternalMy group.
        /// </summary>
        [JsonProperty("PMExternalCompanyAll")]
        PMExternalCompanyAll = 146,
        [JsonProperty("PMExternalCompanyNewUnapproved")]
        PMExternalCompanyNewUnapproved = 147,
        [JsonProperty("PMExternalCompanyApproved")]
        PMExternalCompanyApproved = 148,
        [JsonProperty("PMExternalCompanyCompletedUnapproved")]
        PMExternalCompanyCompletedUnapproved = 149,
        [JsonProperty("PMExternalCompanyEmployeeCompletedAwaitingDispatcher")]
        PMExternalCompanyEmployeeCompletedAwaitingDispatcher = 156,
        [JsonProperty("PMExternalCompanyEmployeeCompletionRejected")]
        PMExternalCompanyEmployeeCompletionRejected = 157,
        [JsonProperty("PMExternalCompanyCompletionRejected")]
        PMExternalCompanyCompletionRejected = 150,
        [JsonProperty("PMExternalCompanyCompletedApproved")]
        PMExternalCompanyCompletedApproved = 151,
        [JsonProperty("PMExternalCompanyRejectedBySupplier")]
        PMExternalCompanyRejectedBySupplier = 152,
        [JsonProperty("PMExternalCompanyRejectedByCustomerAndSupplier")]
        PMExternalCompanyRejectedByCustomerAndSupplier = 167,

        /// <summary>
        /// UserManagementDeletedUsers = 201 and LeaseContractprTenant = 301 each sit alone in their
        /// hundreds band.
        /// </summary>
        [JsonProperty("UserManagementDeletedUsers")]
        UserManagementDeletedUsers = 201,

        [JsonProperty("LeaseContractprTenant")]
        LeaseContractprTenant = 301,

        /// <summary>
        /// Mobile entries fill 503–544 with only 504 and 507 unused; MobileMyWorkOrders = 534 is
        /// declared first, while MobileMySectionStarted = 503 is the lowest.
        /// </summary>
        [JsonProperty("MobileMyWorkOrders")]
        MobileMyWorkOrders = 534,
        [JsonProperty("MobileMySectionWorkOrders")]
        MobileMySectionWorkOrders = 535,
        [JsonProperty("MobileMySectionOverdue")]
        MobileMySectionOverdue = 536,
        [JsonProperty("MobileMySectionExternalWorkOrders")]
        MobileMySectionExternalWorkOrders = 537,
        [JsonProperty("MobileMySectionAll")]
        MobileMySectionAll = 538,
        [JsonProperty("MobileMyNewHelpdeskEntries")]
        MobileMyNewHelpdeskEntries = 517,
        [JsonProperty("MobileSecondarySectionHelpDeskEntries")]
        MobileSecondarySectionHelpDeskEntries = 544,
        [JsonProperty("MobileMyNewWorkOrders")]
        MobileMyNewWorkOrders = 518,
        [JsonProperty("MobileMySectionNewHelpdeskEntries")]
        MobileMySectionNewHelpdeskEntries = 519,
        [JsonProperty("MobileMySectionNewWorkOrders")]
        MobileMySectionNewWorkOrders = 520,
        [JsonProperty("MobileMySectionStarted")]
        MobileMySectionStarted = 503,
        [JsonProperty("MobileMySectionCompleted")]
        MobileMySectionCompleted = 505,
        [JsonProperty("MobileSecondarySectionTasks")]
        MobileSecondarySectionTasks = 543,
        [JsonProperty("MobileMyStarted")]
        MobileMyStarted = 506,
        [JsonProperty("MobileAssignedExternal")]
        MobileAssignedExternal = 508,
        [JsonProperty("MobileCompletedByExternal")]
        MobileCompletedByExternal = 509,
        [JsonProperty("MobileAcceptedByInternal")]
        MobileAcceptedByInternal = 510,
        [JsonProperty("MobileMySectionRejected")]
        MobileMySectionRejected = 511,
        [JsonProperty("MobileMySectionExternalNewAwaitingOrder")]
        MobileMySectionExternalNewAwaitingOrder = 521,
        [JsonProperty("MobileMySectionExternalOrderedAwaitingExternal")]
        MobileMySectionExternalOrderedAwaitingExternal = 522,
        [JsonProperty("MobileMySectionExternalOrderedApprovedByExternal")]
        MobileMySectionExternalOrderedApprovedByExternal = 523,
        [JsonProperty("MobileMySectionExternalRejectedByExternal")]
        MobileMySectionExternalRejectedByExternal = 524,
        [JsonProperty("MobileMySectionExternalWaitingForApproval")]
        MobileMySectionExternalWaitingForApproval = 525,
        [JsonProperty("MobileMySectionExternalCompletionRejected")]
        MobileMySectionExternalCompletionRejected = 526,

        /// <summary>
        /// MobileExternalMy and MobileExternalCompany entries come in pairs with matching suffixes,
        /// e.g. MobileExternalMyNewUnapproved = 512 against MobileExternalCompanyNewUnapproved =
        /// 528.
        /// </summary>
        [JsonProperty("MobileExternalMyNewUnapproved")]
        MobileExternalMyNewUnapproved = 512,
        [JsonProperty("MobileExternalMyApproved")]
        MobileExternalMyApproved = 513,
        [JsonProperty("MobileExternalMyCompletedUnapproved")]
        MobileExternalMyCompletedUnapproved = 514,
        [JsonProperty("MobileExternalMyEmployeeCompletedAwaitingDispatcher")]
        MobileExternalMyEmployeeCompletedAwaitingDispatcher = 539,
        [JsonProperty("MobileExternalMyEmployeeCompletionRejected")]
        MobileExternalMyEmployeeCompletionRejected = 540,
        [JsonProperty("MobileExternalMyCompletionRejected")]
        MobileExternalMyCompletionRejected = 515,
        [JsonProperty("MobileExternalMyCompletedApproved")]
        MobileExternalMyCompletedApproved = 516,
        [JsonProperty("MobileExternalMyRejectedBySupplier")]
        MobileExternalMyRejectedBySupplier = 527,
        [JsonProperty("MobileExternalCompanyNewUnapproved")]
        MobileExternalCompanyNewUnapproved = 528,
        [JsonProperty("MobileExternalCompanyApproved")]
        MobileExternalCompanyApproved = 529,
        [JsonProperty("MobileExternalCompanyCompletedUnapproved")]
        MobileExternalCompanyCompletedUnapproved = 530,
        [JsonProperty("MobileExternalCompanyEmployeeCompletedAwaitingDispatcher")]
        MobileExternalCompanyEmployeeCompletedAwaitingDispatcher = 541,
        [JsonProperty("MobileExternalCompanyEmployeeCompletionRejected")]
        MobileExternalCompanyEmployeeCompletionRejected = 542,
        [JsonProperty("MobileExternalCompanyCompletionRejected")]
        MobileExternalCompanyCompletionRejected = 531,
        [JsonProperty("MobileExternalCompanyCompletedApproved")]
        MobileExternalCompanyCompletedApproved = 532,
        [JsonProperty("MobileExternalCompanyRejectedBySupplier")]
        MobileExternalCompanyRejectedBySupplier = 533,

        /// <summary>
        /// Member names here start with BP_ while their JsonProperty names start with Bp_, so the
        /// two spellings differ only in case for these four entries, numbered 601 to 604.
        /// </summary>
        [JsonProperty("Bp_Bim_AssetsToBeCreated")]
        BP_Bim_AssetsToBeCreated = 601,
        [JsonProperty("Bp_Bim_AssetsToBeDeleted")]
        BP_Bim_AssetsToBeDeleted = 602,
        [JsonProperty("Bp_Bim_BimInstancesToBeDeleted")]
        BP_Bim_BimInstancesToBeDeleted = 603,
        [JsonProperty("Bp_BuildingPartsWarrantyExpiring")]
        BP_BuildingPartsWarrantyExpiring = 604,

        /// <summary>
        /// BudgetAreaEntryAll = 700, BudgetAreaEntry = 701, FutureExpenseEstate = 702 and
        /// BudgetAreaEntryNotInBudget = 703 share the 700 band, declared in a different order from
        /// their values.
        /// </summary>
        [JsonProperty("BudgetAreaEntryAll")]
        BudgetAreaEntryAll = 700,
        [JsonProperty("BudgetAreaEntryNotInBudget")]
        BudgetAreaEntryNotInBudget = 703,
        [JsonProperty("BudgetAreaEntry")]
        BudgetAreaEntry = 701,

        [JsonProperty("FutureExpenseEstate")]
        FutureExpenseEstate = 702,

        /// <summary>
        /// The EN_ entries are contiguous from 800 to 807 and are declared in numeric order.
        /// </summary>
        [JsonProperty("EN_HighestElectricityConsumption")]
        EN_HighestElectricityConsumption = 800,
        [JsonProperty("EN_HighestWaterConsumption")]
        EN_HighestWaterConsumption = 801,
        [JsonProperty("EN_HighestHeatConsumption")]
        EN_HighestHeatConsumption = 802,
        [JsonProperty("EN_WaterReadings")]
        EN_WaterReadings = 803,
        [JsonProperty("EN_ElectricityReadings")]
        EN_ElectricityReadings = 804,
        [JsonProperty("EN_HeatReadings")]
        EN_HeatReadings = 805,
        [JsonProperty("EN_ActiveMeters")]
        EN_ActiveMeters = 806,
        [JsonProperty("EN_InactiveMeters")]
        EN_InactiveMeters = 807,

        /// <summary>
        /// DocumentsForSingleObjects = 900, StoreRoom = 1000, the two cost item entries at 1001 and
        /// 1002, and Dashboard = 1100 each open a band of their own.
        /// </summary>
        [JsonProperty("DocumentsForSingleObjects")]
        DocumentsForSingleObjects = 900,

        [JsonProperty("StoreRoom")]
        StoreRoom = 1000,

        [JsonProperty("MySectionCostItems")]
        MySectionCostItems = 1001,
        [JsonProperty("AllCostItems")]
        AllCostItems = 1002,

        [JsonProperty("Dashboard")]
        Dashboard = 1100,

        /// <summary>
        /// AllChecklistInstances = 1200 and ChecklistForTemplates = 1201 start the last band.
        /// </summary>
        [JsonProperty("AllChecklistInstances")]
        AllChecklistInstances = 1200,
        [JsonProperty("ChecklistForTemplates")]
        ChecklistForTemplates = 1201,

        /// <summary>
        /// PMMyMessages = 1202 and PMMySectionMessages = 1203 carry the PM prefix but sit in the
        /// 1200 band, not in 101–167 with the other PM entries.
        /// </summary>
        [JsonProperty("PMMyMessages")]
        PMMyMessages=1202,
        [JsonProperty("PMMySectionMessages")]
        PMMySectionMessages=1203
    }
}
