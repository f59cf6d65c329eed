/*
 * Holds one project's settings as a flat set of properties: identifiers, feature switches, access
 * levels, dates and several lists. Each property is a plain get/set over its own private field. No
 * member reads another, so the class enforces no relation between its flags, and properties can be
 * assigned in any order. Many properties carry DataMemberAttribute with IsRequired=false, which
 * marks them optional. Anything left unassigned keeps its type's default, so false, 0, null or
 * DateTime.MinValue may mean "not supplied" rather than a deliberate setting.
 */
namespace Field.Service
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	/// <summary>
	/// The class derives directly from object and declares no constructor. A new instance therefore
	/// starts with every field at its default and every list null. Assign a list before adding to
	/// it through a getter.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class ProjectItem : object
	{

		/// <summary>
		/// Default is 0. The ID setter accepts any int, including 0 and negatives, without a check.
		/// </summary>
		private int iDField;

		/// <summary>
		/// An int rather than a nullable, so 0 is the only way absence shows here. The nullable
		/// date fields further down can be null instead.
		/// </summary>
		private int soldUnitIDField;

		private int siteRightsIDField;

		/// <summary>
		/// The BIM tag text and the drawing-area id below are stored independently. Nothing ties a
		/// non-null tag to a non-zero area id.
		/// </summary>
		private string bimTagField;

		private int bimDrawingAreaIDField;

		private string nameField;

		private string projectNumberField;

		/// <summary>
		/// The language id is a string, unlike the int IDs around it. It is stored unchanged with
		/// no format check, so null and empty are both possible.
		/// </summary>
		private string languageIDField;

		private bool dRofusActiveField;

		/// <summary>
		/// Non-nullable DateTime: if never assigned it reads DateTime.MinValue, not null, unlike
		/// EndDate.
		/// </summary>
		private System.DateTime createdField;

		/// <summary>
		/// Null until assigned. DRofusActive is a separate bool that is never checked against this
		/// object, so DRofusActive true with a null settings object can be represented.
		/// </summary>
		private ViewDRofusSettings dRofusSettingsField;

		private int paymentAgreementIDField;

		/// <summary>
		/// Only stored. No member of this class reads Blocked, so setting it true changes nothing
		/// else the object returns.
		/// </summary>
		private bool blockedField;

		private bool hasModuleFreeBimField;

		/// <summary>
		/// Stored and returned by reference, so mutating the list obtained from Modules changes
		/// this instance's state. Duplicate entries are not filtered out.
		/// </summary>
		private System.Collections.Generic.List<CalbedexFieldModuleEnum> modulesField;

		private bool isFavoritedField;

		private int siteUserIDField;

		private bool hasTangoField;

		private bool hasTasksField;

		private bool hasInboxField;

		private bool distributionListsEnabledField;

		private bool versionSetsEnabledField;

		private bool publishedFilesEnabledField;

		private bool filesEnabledField;

		private bool sharedFilesEnabledField;

		private bool canCreateChecklistsField;

		private bool canCreateTasksField;

		private bool isInfrastructureField;

		private bool phoneRequiredField;

		private bool enableLocationPlacementField;

		private bool approvalFlowEnabledField;

		private bool formsEnabledField;

		/// <summary>
		/// Base address text kept verbatim, with no parsing or slash handling. Joining it with a
		/// path is left to whoever reads it.
		/// </summary>
		private string serviceBaseUrlField;

		/// <summary>
		/// Nullable: HasValue false means no end date was supplied. IsTrial is tracked separately
		/// and is not derived from this value.
		/// </summary>
		private System.Nullable<System.DateTime> endDateField;

		private bool isTrialField;

		/// <summary>
		/// The 360 capture, photo album and site walk access levels share one enum type. Each
		/// defaults to the enum's zero value when not assigned.
		/// </summary>
		private APP_CaptureAccessLevelEnum capture360AccessLevelField;

		private APP_CaptureAccessLevelEnum capturePhotoAlbumAccessLevelField;

		private bool testPlansEnabledField;

		private bool inspectionPlansEnabledField;

		private bool planningEnabledField;

		private bool isConstructionManagementField;

		/// <summary>
		/// The three EnableRepetitionField flags (photo and document attachment, task attachment,
		/// comment) are independent booleans. Any combination, including all false, can be stored.
		/// </summary>
		private bool enableRepetitionFieldAttachmentPhotoAndDocumentField;

		private bool enableRepetitionFieldAttachmentTaskField;

		private bool enableRepetitionFieldCommentField;

		private bool isFieldPunchlistField;

		/// <summary>
		/// Plain int, 0 when unset. It is kept regardless of IsFieldPunchlist, so a non-zero id can
		/// sit beside a false flag.
		/// </summary>
		private int punchlistTaskTemplateTypeIDField;

		/// <summary>
		/// Stored independently of canCreateSafetyObservationsField. Nothing here stops
		/// CanOnlyCreateSafetyObservation being true while CanCreateSafetyObservations is false.
		/// </summary>
		private bool canOnlyCreateSafetyObservationField;

		private bool canCreateSafetyObservationsField;

		private APP_CaptureAccessLevelEnum siteWalkAccessLevelField;

		/// <summary>
		/// The Android and iOS app-review switches are separate, so one platform can be enabled
		/// without the other.
		/// </summary>
		private bool appReviewAndroidEnabledField;

		private bool appReviewIOSEnabledField;

		private bool hasAnnouncementsField;

		/// <summary>
		/// Create and read rights for daily logs are separate flags, so create true with read false
		/// can be stored.
		/// </summary>
		private bool canCreateDailyLogsField;

		private bool canReadDailyLogsField;

		private bool isSoldUnitProjectField;

		private bool canCreateSoldUnitIssuesField;

		/// <summary>
		/// The start and deadline are both nullable and independent: either can be null. The class
		/// does not check that the start comes before the deadline, so a start later than the
		/// deadline is stored as given.
		/// </summary>
		private System.Nullable<System.DateTime> soldUnitSubmissionsStartTimeField;

		private System.Nullable<System.DateTime> soldUnitSubmissionsDeadlineField;

		private bool canWriteBoxFilesField;

		/// <summary>
		/// The three hardware lists hold plain strings. An entry may appear in both the supported
		/// and the unsupported Vulkan lists, since nothing cross-checks them. All three are null
		/// rather than empty until assigned.
		/// </summary>
		private System.Collections.Generic.List<string> unsupportedDC2HardwareListField;

		private System.Collections.Generic.List<string> unsupportedVulkanHardwareListField;

		private System.Collections.Generic.List<string> supportedVulkanHardwareListField;

		private bool mapEnabledField;

		/// <summary>
		/// A percentage held as an int with no clamp. Assigning 150 or -10 stores exactly that, and
		/// 0 is both the default and a legal value.
		/// </summary>
		private int dalsavexDownSampleRatePercentField;

		private bool isSafetyReportOnDashboardEnabledField;

		private bool canUploadBoxFilesField;

		/// <summary>
		/// Manufacturer names as strings. Any matching against them, including case handling, is
		/// done by callers.
		/// </summary>
		private System.Collections.Generic.List<string> unsupportedAutoCameraConnectionManufacturerListField;

		/// <summary>
		/// Role ids as ints. Null, empty and a list with repeated ids are all accepted, and no link
		/// to CanCreateDailyLogs is enforced.
		/// </summary>
		private System.Collections.Generic.List<int> dailyLogCreatorRoleIDsField;

		/// <summary>
		/// ID carries no DataMember marking, unlike many properties further down.
		/// </summary>
		public int ID
		{
			get
			{
				return this.iDField;
			}
			set
			{
				this.iDField = value;
			}
		}

		/// <summary>
		/// Marked optional through IsRequired=false. If nothing assigns it, SoldUnitID reads 0.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public int SoldUnitID
		{
			get
			{
				return this.soldUnitIDField;
			}
			set
			{
				this.soldUnitIDField = value;
			}
		}

		public int SiteRightsID
		{
			get
			{
				return this.siteRightsIDField;
			}
			set
			{
				this.siteRightsIDField = value;
			}
		}

		public string BimTag
		{
			get
			{
				return this.bimTagField;
			}
			set
			{
				this.bimTagField = value;
			}
		}

		public int BimDrawingAreaID
		{
			get
			{
				return this.bimDrawingAreaIDField;
			}
			set
			{
				this.bimDrawingAreaIDField = value;
			}
		}

		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		public string ProjectNumber
		{
			get
			{
				return this.projectNumberField;
			}
			set
			{
				this.projectNumberField = value;
			}
		}

		public string LanguageID
		{
			get
			{
				return this.languageIDField;
			}
			set
			{
				this.languageIDField = value;
			}
		}

		public bool DRofusActive
		{
			get
			{
				return this.dRofusActiveField;
			}
			set
			{
				this.dRofusActiveField = value;
			}
		}

		public System.DateTime Created
		{
			get
			{
				return this.createdField;
			}
			set
			{
				this.createdField = value;
			}
		}

		public ViewDRofusSettings DRofusSettings
		{
			get
			{
				return this.dRofusSettingsField;
			}
			set
			{
				this.dRofusSettingsField = value;
			}
		}

		public int PaymentAgreementID
		{
			get
			{
				return this.paymentAgreementIDField;
			}
			set
			{
				this.paymentAgreementIDField = value;
			}
		}

		public bool Blocked
		{
			get
			{
				return this.blockedField;
			}
			set
			{
				this.blockedField = value;
			}
		}

		public bool HasModuleFreeBim
		{
			get
			{
				return this.hasModuleFreeBimField;
			}
			set
			{
				this.hasModuleFreeBimField = value;
			}
		}

		/// <summary>
		/// Returns the backing list itself, not a copy. While it is null, calling Modules.Add
		/// throws NullReferenceException.
		/// </summary>
		public System.Collections.Generic.List<CalbedexFieldModuleEnum> Modules
		{
			get
			{
				return this.modulesField;
			}
			set
			{
				this.modulesField = value;
			}
		}

		/// <summary>
		/// A plain per-instance flag with no change notification. Changing it on one ProjectItem
		/// does not affect other instances that hold the same ID.
		/// </summary>
		public bool IsFavorited
		{
			get
			{
				return this.isFavoritedField;
			}
			set
			{
				this.isFavoritedField = value;
			}
		}

		public int SiteUserID
		{
			get
			{
				return this.siteUserIDField;
			}
			set
			{
				this.siteUserIDField = value;
			}
		}

		public bool HasTango
		{
			get
			{
				return this.hasTangoField;
			}
			set
			{
				this.hasTangoField = value;
			}
		}

		/// <summary>
		/// HasTasks and CanCreateTasks are stored apart. HasTasks is marked optional and falls back
		/// to false, while CanCreateTasks has no DataMember marking.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool HasTasks
		{
			get
			{
				return this.hasTasksField;
			}
			set
			{
				this.hasTasksField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool HasInbox
		{
			get
			{
				return this.hasInboxField;
			}
			set
			{
				this.hasInboxField = value;
			}
		}

		public bool DistributionListsEnabled
		{
			get
			{
				return this.distributionListsEnabledField;
			}
			set
			{
				this.distributionListsEnabledField = value;
			}
		}

		public bool VersionSetsEnabled
		{
			get
			{
				return this.versionSetsEnabledField;
			}
			set
			{
				this.versionSetsEnabledField = value;
			}
		}

		public bool PublishedFilesEnabled
		{
			get
			{
				return this.publishedFilesEnabledField;
			}
			set
			{
				this.publishedFilesEnabledField = value;
			}
		}

		public bool FilesEnabled
		{
			get
			{
				return this.filesEnabledField;
			}
			set
			{
				this.filesEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool SharedFilesEnabled
		{
			get
			{
				return this.sharedFilesEnabledField;
			}
			set
			{
				this.sharedFilesEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanCreateChecklists
		{
			get
			{
				return this.canCreateChecklistsField;
			}
			set
			{
				this.canCreateChecklistsField = value;
			}
		}

		public bool CanCreateTasks
		{
			get
			{
				return this.canCreateTasksField;
			}
			set
			{
				this.canCreateTasksField = value;
			}
		}

		public bool IsInfrastructure
		{
			get
			{
				return this.isInfrastructureField;
			}
			set
			{
				this.isInfrastructureField = value;
			}
		}

		public bool PhoneRequired
		{
			get
			{
				return this.phoneRequiredField;
			}
			set
			{
				this.phoneRequiredField = value;
			}
		}

		public bool EnableLocationPlacement
		{
			get
			{
				return this.enableLocationPlacementField;
			}
			set
			{
				this.enableLocationPlacementField = value;
			}
		}

		public bool ApprovalFlowEnabled
		{
			get
			{
				return this.approvalFlowEnabledField;
			}
			set
			{
				this.approvalFlowEnabledField = value;
			}
		}

		public bool FormsEnabled
		{
			get
			{
				return this.formsEnabledField;
			}
			set
			{
				this.formsEnabledField = value;
			}
		}

		public string ServiceBaseUrl
		{
			get
			{
				return this.serviceBaseUrlField;
			}
			set
			{
				this.serviceBaseUrlField = value;
			}
		}

		/// <summary>
		/// Returns the Nullable unchanged. Reading .Value while HasValue is false throws
		/// InvalidOperationException, so check HasValue or use GetValueOrDefault.
		/// </summary>
		public System.Nullable<System.DateTime> EndDate
		{
			get
			{
				return this.endDateField;
			}
			set
			{
				this.endDateField = value;
			}
		}

		public bool IsTrial
		{
			get
			{
				return this.isTrialField;
			}
			set
			{
				this.isTrialField = value;
			}
		}

		public APP_CaptureAccessLevelEnum Capture360AccessLevel
		{
			get
			{
				return this.capture360AccessLevelField;
			}
			set
			{
				this.capture360AccessLevelField = value;
			}
		}

		public APP_CaptureAccessLevelEnum CapturePhotoAlbumAccessLevel
		{
			get
			{
				return this.capturePhotoAlbumAccessLevelField;
			}
			set
			{
				this.capturePhotoAlbumAccessLevelField = value;
			}
		}

		public bool TestPlansEnabled
		{
			get
			{
				return this.testPlansEnabledField;
			}
			set
			{
				this.testPlansEnabledField = value;
			}
		}

		public bool InspectionPlansEnabled
		{
			get
			{
				return this.inspectionPlansEnabledField;
			}
			set
			{
				this.inspectionPlansEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool PlanningEnabled
		{
			get
			{
				return this.planningEnabledField;
			}
			set
			{
				this.planningEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool IsConstructionManagement
		{
			get
			{
				return this.isConstructionManagementField;
			}
			set
			{
				this.isConstructionManagementField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool EnableRepetitionFieldAttachmentPhotoAndDocument
		{
			get
			{
				return this.enableRepetitionFieldAttachmentPhotoAndDocumentField;
			}
			set
			{
				this.enableRepetitionFieldAttachmentPhotoAndDocumentField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool EnableRepetitionFieldAttachmentTask
		{
			get
			{
				return this.enableRepetitionFieldAttachmentTaskField;
			}
			set
			{
				this.enableRepetitionFieldAttachmentTaskField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool EnableRepetitionFieldComment
		{
			get
			{
				return this.enableRepetitionFieldCommentField;
			}
			set
			{
				this.enableRepetitionFieldCommentField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool IsFieldPunchlist
		{
			get
			{
				return this.isFieldPunchlistField;
			}
			set
			{
				this.isFieldPunchlistField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public int PunchlistTaskTemplateTypeID
		{
			get
			{
				return this.punchlistTaskTemplateTypeIDField;
			}
			set
			{
				this.punchlistTaskTemplateTypeIDField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanOnlyCreateSafetyObservation
		{
			get
			{
				return this.canOnlyCreateSafetyObservationField;
			}
			set
			{
				this.canOnlyCreateSafetyObservationField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanCreateSafetyObservations
		{
			get
			{
				return this.canCreateSafetyObservationsField;
			}
			set
			{
				this.canCreateSafetyObservationsField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public APP_CaptureAccessLevelEnum SiteWalkAccessLevel
		{
			get
			{
				return this.siteWalkAccessLevelField;
			}
			set
			{
				this.siteWalkAccessLevelField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool AppReviewAndroidEnabled
		{
			get
			{
				return this.appReviewAndroidEnabledField;
			}
			set
			{
				this.appReviewAndroidEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool AppReviewIOSEnabled
		{
			get
			{
				return this.appReviewIOSEnabledField;
			}
			set
			{
				this.appReviewIOSEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool HasAnnouncements
		{
			get
			{
				return this.hasAnnouncementsField;
			}
			set
			{
				this.hasAnnouncementsField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanCreateDailyLogs
		{
			get
			{
				return this.canCreateDailyLogsField;
			}
			set
			{
				this.canCreateDailyLogsField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanReadDailyLogs
		{
			get
			{
				return this.canReadDailyLogsField;
			}
			set
			{
				this.canReadDailyLogsField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool IsSoldUnitProject
		{
			get
			{
				return this.isSoldUnitProjectField;
			}
			set
			{
				this.isSoldUnitProjectField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanCreateSoldUnitIssues
		{
			get
			{
				return this.canCreateSoldUnitIssuesField;
			}
			set
			{
				this.canCreateSoldUnitIssuesField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Nullable<System.DateTime> SoldUnitSubmissionsStartTime
		{
			get
			{
				return this.soldUnitSubmissionsStartTimeField;
			}
			set
			{
				this.soldUnitSubmissionsStartTimeField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Nullable<System.DateTime> SoldUnitSubmissionsDeadline
		{
			get
			{
				return this.soldUnitSubmissionsDeadlineField;
			}
			set
			{
				this.soldUnitSubmissionsDeadlineField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanWriteBoxFiles
		{
			get
			{
				return this.canWriteBoxFilesField;
			}
			set
			{
				this.canWriteBoxFilesField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Collections.Generic.List<string> UnsupportedDC2HardwareList
		{
			get
			{
				return this.unsupportedDC2HardwareListField;
			}
			set
			{
				this.unsupportedDC2HardwareListField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Collections.Generic.List<string> UnsupportedVulkanHardwareList
		{
			get
			{
				return this.unsupportedVulkanHardwareListField;
			}
			set
			{
				this.unsupportedVulkanHardwareListField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Collections.Generic.List<string> SupportedVulkanHardwareList
		{
			get
			{
				return this.supportedVulkanHardwareListField;
			}
			set
			{
				this.supportedVulkanHardwareListField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool MapEnabled
		{
			get
			{
				return this.mapEnabledField;
			}
			set
			{
				this.mapEnabledField = value;
			}
		}

		/// <summary>
		/// Getter and setter pass the int through untouched, so any range rule has to be applied by
		/// whoever assigns or reads it.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public int DalsavexDownSampleRatePercent
		{
			get
			{
				return this.dalsavexDownSampleRatePercentField;
			}
			set
			{
				this.dalsavexDownSampleRatePercentField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool IsSafetyReportOnDashboardEnabled
		{
			get
			{
				return this.isSafetyReportOnDashboardEnabledField;
			}
			set
			{
				this.isSafetyReportOnDashboardEnabledField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public bool CanUploadBoxFiles
		{
			get
			{
				return this.canUploadBoxFilesField;
			}
			set
			{
				this.canUploadBoxFilesField = value;
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Collections.Generic.List<string> UnsupportedAutoCameraConnectionManufacturerList
		{
			get
			{
				return this.unsupportedAutoCameraConnectionManufacturerListField;
			}
			set
			{
				this.unsupportedAutoCameraConnectionManufacturerListField = value;
			}
		}

		/// <summary>
		/// Returns the stored list reference. Adding role ids through it modifies this instance,
		/// and it throws while the list is null.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
		public System.Collections.Generic.List<int> DailyLogCreatorRoleIDs
		{
			get
			{
				return this.dailyLogCreatorRoleIDsField;
			}
			set
			{
				this.dailyLogCreatorRoleIDsField = value;
			}
		}
	}
}
