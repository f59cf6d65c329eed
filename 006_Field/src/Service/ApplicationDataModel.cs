/*
 * Defines the data classes that carry project, activity, daily log, capture, control plan,
 * checklist and dashboard information for the field service. Each class holds only auto-properties
 * and has no logic, so nothing is validated, derived or kept in sync between fields. Classes nest
 * to build larger payloads. An activity overview gathers its location, roadblocks, control-plan
 * counts, files and base data. A control plan branches through types, groups, items and zones. A
 * checklist configuration holds templates whose items form a tree. No property has an initializer,
 * so lists and object references start as null and numbers and flags start as zero or false until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DXAPIService.Shared.Model;

namespace Field.Service
{
    /// <summary>
    /// Minimal identifier-and-name pair for one project. ID reads 0 and Name reads null until set.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ProjectItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public partial class APP_Zone
    {
        /// <summary>
        /// Adds one flag to APP_Zone. It defaults to false, so a zone whose flag was never set
        /// reads as having no activities.
        /// </summary>
        public bool HasActivities { get; set; }
    }

    /// <summary>
    /// Full detail for one activity: scalar descriptors plus nested Location, BaseData and three
    /// lists. The planned dates are strings rather than DateTime, so any sorting or comparison by
    /// date must parse them first; this class fixes no format.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityOverview
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        /// <summary>
        /// ZoneName and Floor also exist on BaseData. The two copies are separate properties and
        /// are set independently.
        /// </summary>
        public string ZoneName { get; set; }
        public string Floor { get; set; }
        public APP_ActivityLocation Location { get; set; }
        public string Title { get; set; }
        public string PlannedStartDate { get; set; }
        public string PlannedFinishDate { get; set; }
        public ActivityStatusEnum Status { get; set; }
        public string Description { get; set; }
        public string ControlPlanName { get; set; }
        /// <summary>
        /// Plain count that starts at 0. Nothing here ties it to any list of messages.
        /// </summary>
        public int NumberOfUnreadMessages { get; set; }

        /// <summary>
        /// These lists are null until assigned. Readers must tell "not sent" (null) apart from
        /// "none" (empty) before iterating.
        /// </summary>
        public List<APP_ActivityRoadBlockItem> RoadBlockItems { get; set; }
        /// <summary>
        /// Items share the donut-segment and percentage-text shape of APP_ControlPlanItemExtent, so
        /// the same rendering code can serve both.
        /// </summary>
        public List<APP_ActivityControlPlanItem> SelectedControlItemCounts { get; set; }
        public List<APP_ActivityFile> Files { get; set; }
        public APP_ActivityBaseData BaseData { get; set; }
    }

    /// <summary>
    /// One roadblock on an activity. ProjectLevelID is a separate integer key from the item's own
    /// ID.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityRoadBlockItem
    {
        public int ID { get; set; }
        public int ProjectLevelID { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// Per control-plan-item summary attached to an activity. PercentageText arrives as ready text;
    /// no percentage is computed from the segments here.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityControlPlanItem
    {
        public int ControlPlanItemID { get; set; }
        public int ChecklistTypeID { get; set; }
        public string Name { get; set; }
        public List<APP_ExtentDonutSegment> DonutSegments { get; set; }
        public string PercentageText { get; set; }
    }

    /// <summary>
    /// A file linked to an activity. It can be referenced by URL and ThumbnailURL, carried inline
    /// as bytes in Data, or both. Delete is only a flag travelling with the record; the class
    /// removes nothing itself.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityFile
    {
        public int ID { get; set; }
        public string URL { get; set; }
        public string ThumbnailURL { get; set; }
        public string FileName { get; set; }
        public string Guid { get; set; }
        public string Extension { get; set; }
        public byte[] Data { get; set; }
        /// <summary>
        /// Nullable and marked IsRequired = false, so a serializer that honors DataMember accepts
        /// payloads that omit it. It then stays null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? AreaFileRevisionID { get; set; }

        public bool Delete { get; set; }
    }

    /// <summary>
    /// Descriptive base data for an activity, combining textual names with the numeric ProjectID
    /// and ZoneID.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityBaseData
    {
        public int ProjectID { get; set; }
        public string ActivityType { get; set; }
        public string ZoneName { get; set; }
        public int ZoneID { get; set; }
        public string Floor { get; set; }
        /// <summary>
        /// Enum-typed, so an unset value is the enum's zero member.
        /// </summary>
        public ActivityConditionEnum Condition { get; set; }
        public string WorkPackage { get; set; }
        public string Workflow { get; set; }
    }

    /// <summary>
    /// Zoom box for an activity. The four nullable coordinates stay null when no box is known.
    /// Extent is computed by the reader: MinX 10 and MaxX 30 give a width of 20. Nothing enforces
    /// Min ≤ Max, and any null coordinate leaves that side undefined.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityLocation
    {
        public double? ZoomBoundingBoxMinX { get; set; }
        public double? ZoomBoundingBoxMinY { get; set; }
        public double? ZoomBoundingBoxMaxX { get; set; }
        public double? ZoomBoundingBoxMaxY { get; set; }
        /// <summary>
        /// Second location form, using the same APP_ViewLocation type as capture points and control
        /// plan registrations.
        /// </summary>
        public APP_ViewLocation Location2 { get; set; }
    }

    /// <summary>
    /// Criteria for filtering an administration project list: four enum choices and two flags.
    /// Unset enums take their zero member and unset flags are false.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class AdministrationProjectViewFilter
    {
        public AdministrationProjectViewFilterLifecycleEnum ProjectLifecycle { get; set; }
        public AdministrationProjectViewFilterActivityEnum ProjectActivity { get; set; }
        public bool IsUserOwned { get; set; }
        public bool IsRestrictToUserCountry { get; set; }
        public AdministrationProjectViewFilterStatusEnum ProjectStatus { get; set; }
        public AdministrationProjectViewFilterLicenseEnum LicenseStatus { get; set; }
    }

    /// <summary>
    /// Address book payload with users and companies kept in two independent lists.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_AddressBook
    {
        /// <summary>
        /// A user names its company as a string, not by ID. Linking a user to
        /// APP_AddressBookCompany therefore means matching that string against Name.
        /// </summary>
        public List<APP_AddressBookUser> Users { get; set; }
        public List<APP_AddressBookCompany> Companies { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_AddressBookCompany
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_AddressBookUser
    {
        /// <summary>
        /// Two distinct identifiers for the same user: a string Guid and an integer SiteUserID.
        /// </summary>
        public string UserGuid { get; set; }
        public int SiteUserID { get; set; }
        public bool IsAdmin { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Role flags are independent booleans, so a single user may have several set at once.
        /// </summary>
        public bool IsProjectResponsible { get; set; }
        public bool IsConstructionManagement { get; set; }
    }

    /// <summary>
    /// Template data used to set up a daily log entry. MinimumDate and MaximumDate bound the
    /// allowed range, but the class does not check that a date falls inside it or that Minimum ≤
    /// Maximum.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLogTemplate
    {
        /// <summary>
        /// Each association pairs one EntryDate with the work package IDs for that date. Nothing
        /// prevents two entries for the same date.
        /// </summary>
        public List<APP_DailyLogEntryWorkPackageAssociation> DailyLogEntryWorkPackageAssociation { get; set; }
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }
        public ViewPropertyDefinition EntryDateViewPropertyDefinition { get; set; }

        /// <summary>
        /// Type templates flagged IsDeleted still arrive in this list, so readers filter them out
        /// where only live types are wanted.
        /// </summary>
        public List<APP_DailyLogTypeTemplate> TypeTemplates { get; set; }
        public List<APP_DailyLogSubordinate> Subordinates { get; set; }
        public int TypeID { get; set; }
    }

    /// <summary>
    /// Daily logs split into four lists by state. The class does not prevent the same log from
    /// appearing in more than one list.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLogList
    {
        public List<APP_CompactDailyLog> SubmittedDailyLogs { get; set; }
        public List<APP_CompactDailyLog> ApprovedDailyLogs { get; set; }
        public List<APP_CompactDailyLog> RejectedDailyLogs { get; set; }
        public List<APP_CompactDailyLog> DraftDailyLogs { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CompactDailyLog
    {
        public int ID { get; set; }
        public int? CreatorRoleID { get; set; }
        /// <summary>
        /// Color stored as an unsigned 32-bit number, passed through without conversion.
        /// </summary>
        public uint StatusColor { get; set; }
        public string StatusText { get; set; }
        public string WorkPackageText { get; set; }
        public DateTime EntryDate { get; set; }
    }

    /// <summary>
    /// Wraps an APP_Subordinate with two per-log flags. Both default to false, meaning inactive and
    /// read-only until set.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLogSubordinate
    {
        public bool IsActive { get; set; }
        public bool WritePermission { get; set; }

        public APP_Subordinate Subordinate { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLogEntryWorkPackageAssociation
    {
        public DateTime EntryDate { get; set; }

        public List<int> WorkPackageIDs { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLogTypeTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsMultiEntry { get; set; }
        public bool AddByDefault { get; set; }
        public List<ViewPropertyDefinition> Properties { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// One daily log's content. Entered values sit in PropertyValues, and attachments reuse the
    /// task report attachment type.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DailyLog
    {
        public DailyLogStateEnum DailyLogState { get; set; }
        public List<PropertyValue> PropertyValues { get; set; }
        public List<APP_TaskReportEntryAttachment> Attachments { get; set; }

        public int ResponsibleRoleID { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Kept apart from Description, so a rejection note does not overwrite the log's own text.
        /// </summary>
        public string RejectedDescription { get; set; }

    }

    /// <summary>
    /// Compact list form of an activity. A single HasRoadblock flag replaces the roadblock list
    /// found on APP_ActivityOverview.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string ZoneName { get; set; }
        public string PlannedStartDate { get; set; }
        public string PlannedFinishDate { get; set; }
        public bool HasRoadblock { get; set; }
    }

    /// <summary>
    /// Activities grouped under one zone name. The class does not enforce that each item's ZoneName
    /// matches the group's.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityItemsForZone
    {
        public string ZoneName { get; set; }
        public List<APP_ActivityItem> Activities { get; set; }
    }

    /// <summary>
    /// Candidate notification recipients, split into previous crews, next crews and management.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityItemNotificationData
    {
        public List<APP_ActivityItemNotificationItem> PreviousCrews { get; set; }
        public List<APP_ActivityItemNotificationItem> NextCrews { get; set; }
        public List<APP_ActivityItemNotificationItem> Management { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ActivityItemNotificationItem
    {
        public int RoleID { get; set; }
        public int GroupID { get; set; }
        /// <summary>
        /// Order is a plain integer for sorting recipients. The class does not sort, and duplicate
        /// values are possible.
        /// </summary>
        public int Order { get; set; }
        public string Name { get; set; }
        public string ResponsibleName { get; set; }
        public string UserNames { get; set; }
        /// <summary>
        /// Selection state travels with each item, so a client can send the same list back with its
        /// choices marked.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Settings for a custom base map: its source, tile-grid geometry and projection. Values are
    /// stored as given and nothing derives one from another.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CustomMapType
    {
        public int ID { get; set; }
        public string DataURL { get; set; }
        public string Name { get; set; }
        public string ThumbnailURL { get; set; }
        public CustomMapProviderTypeEnum ProviderType { get; set; }
        public bool IsDefaultMap { get; set; }

        public double TopLeftX { get; set; }
        public double TopLeftY { get; set; }
        /// <summary>
        /// TileSize is an integer, while TileWidth and TileHeight are doubles, so the three are
        /// held independently.
        /// </summary>
        public int TileSize { get; set; }
        public double TileWidth { get; set; }
        public double TileHeight { get; set; }
        public double PixelSizeLevel0 { get; set; }
        public ProjectionTypeEnum ProjectionType { get; set; }
        public int Zone { get; set; }
    }

    /// <summary>
    /// CreatedString and CreatedDate both describe creation time and are set separately. Display
    /// text is not derived from the date here.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_Announcement
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string CreatedString { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A named location point grouping capture items. Modified uses DateTime, while items inside
    /// carry a SimpleDateTime creation date.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CaptureLocationPoint
    {
        public int ID { get; set; }
        public string Guid { get; set; }
        public string Name { get; set; }
        public APP_ViewLocation Location2 { get; set; }
        public List<APP_CaptureItem> Items { get; set; }
        public System.DateTime Modified { get; set; }
    }

    /// <summary>
    /// Compact capture entry for lists. CountString is preformatted text, not a number.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CaptureCompactItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public CaptureTypeEnum Type { get; set; }
        public LocationCompactItem Location { get; set; }
        public System.DateTime Modified { get; set; }
        public string ThumbnailUrl { get; set; }
        public string CountString { get; set; }

        /// <summary>
        /// Non-nullable, so 0 is what readers see when no parent was set.
        /// </summary>
        public int SiteWalkPathParentID { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CaptureItem
    {
        public int ID { get; set; }
        public string Guid { get; set; }
        public CaptureTypeEnum Type { get; set; }
        public string ImageURL { get; set; }
        public string ThumbnailURL { get; set; }
        public SimpleDateTime CreationDate { get; set; }
    }

    /// <summary>
    /// One piece of a site-walk file, identified by FileName.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CaptureSiteWalkFilePart
    {
        public string FileName { get; set; }
        public byte[] FilePart { get; set; }

        /// <summary>
        /// Length is a separate long beside the byte array and is optional on the wire. Readers
        /// cannot assume it equals FilePart.Length.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long FilePartLength { get; set; }
    }

    /// <summary>
    /// Two-dimensional point with single-precision coordinates.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class AnnotationPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    /// <summary>
    /// Container for a set of control plans.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanConfiguration
    {
        public List<APP_ControlPlan> ControlPlans { get; set; }
    }

    /// <summary>
    /// Root of the control plan hierarchy, which branches through Types, Groups, Items and then
    /// Zones. Each level's list can be null.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlan
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public ControlPlanTypeEnum PlanType { get; set; }
        /// <summary>
        /// These three describe an optional reflected checklist. A null ID means no link for that
        /// field.
        /// </summary>
        public int? ReflectedChecklistTypeID { get; set; }
        public int? ReflectedChecklistTemplateID { get; set; }
        public string ReflectedChecklistPrefix { get; set; }
        public List<APP_ControlPlanType> Types { get; set; }
        public int? WorkPackageID { get; set; }
        public string WorkPackageName { get; set; }
        public int? DisciplineID { get; set; }
        public bool CanCreateRegistrations { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Extent data for one control-plan item: a merged total plus per-zone extents in Extents.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanItemExtentData
    {
        public int ControlPlanItemID { get; set; }
        public APP_ControlPlanItemExtent MergedExtent { get; set; }
        public List<APP_ControlPlanItemExtent> Extents { get; set; }
    }

    /// <summary>
    /// Counts for one item in one zone. The class does not enforce TotalCount = ClosedCount +
    /// OpenCount or any other sum, so each count is read as sent.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanItemExtent
    {
        public int ControlPlanItemID { get; set; }
        public string ZoneName { get; set; }
        public int TotalCount { get; set; }
        public int PlannedCount { get; set; }
        public int ClosedCount { get; set; }
        public int OpenCount { get; set; }
        public List<APP_ExtentDonutSegment> DonutSegments { get; set; }
        public string PercentageText { get; set; }
        /// <summary>
        /// Flags an extent that lies outside its zone. Defaults to false.
        /// </summary>
        public bool IsOutOfZone { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanType
    {
        public string Name { get; set; }
        public List<APP_ControlPlanGroup> Groups { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanGroup
    {
        public string Name { get; set; }
        public List<APP_ControlPlanItem> Items { get; set; }
    }

    /// <summary>
    /// One row of a control plan. Subject, Method, Extent, Time, AcceptCriterion and Documentation
    /// are free text.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanItem
    {
        public int ID { get; set; }
        public ChecklistTypeIdentifier AttachedChecklistTypeIdentifier { get; set; }
        public string ItemNumber { get; set; }
        public string Subject { get; set; }
        public string Method { get; set; }
        public string Extent { get; set; }
        public string Time { get; set; }
        public string AcceptCriterion { get; set; }
        public string Documentation { get; set; }
        public int? AttachedChecklistTemplateID { get; set; }
        /// <summary>
        /// Both flags are optional on the wire and default to false when absent.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool PhotoRequired { get; set; }
        [DataMember(IsRequired = false)]
        public bool LocationRequired { get; set; }

        public List<APP_ControlPlanItemZone> Zones { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanItemZone
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A registration made against a control plan. It combines the posted data with context: plan
    /// ID, group and type names, photos, location, modification time and planned item.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanRegistration
    {
        public APP_PostControlPlanRegistration PostData { get; set; }
        public int ControlPlanID { get; set; }
        public string GroupName { get; set; }
        public string TypeName { get; set; }
        public string IdentificationField { get; set; }
        public List<APP_ControlPlanRegistrationPhoto> Photos { get; set; }
        public APP_ViewLocation Location2 { get; set; }
        public System.DateTime Modified { get; set; }

        public PlannedItem PlannedItem { get; set; }

    }

    /// <summary>
    /// Photo on a registration, referenced by Guid, thumbnail and URL. The revision ID stays null
    /// when none applies.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ControlPlanRegistrationPhoto
    {
        public string Guid { get; set; }
        public string Thumbnail { get; set; }
        public string Url { get; set; }

        public int? AreaFileRevisionID { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// Checklist configuration payload: templates, work descriptions and hold-point roles as three
    /// independent lists.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistConfiguration
    {
        public List<APP_ChecklistTemplate> Templates { get; set; }
        public List<ViewWorkDescription> WorkDescriptions { get; set; }
        public List<APP_ChecklistHoldPointRole> HoldPointRoles { get; set; }
    }

    /// <summary>
    /// A checklist template. Its fields cover identity, location rules, a PDF template URL, a tree
    /// of items, hold points, work packages and plan item IDs.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistTemplate
    {
        public int TypeID { get; set; }
        public int ID { get; set; }
        public TemplateTypeEnum Type { get; set; }
        public string Name { get; set; }
        public string Prefix { get; set; }
        public bool IsActive { get; set; }
        public bool IsLocationRequired { get; set; }
        public bool IsLocationActive { get; set; }
        public LocationLinkTypeEnum LocationLinkType { get; set; }
        public int? ZoneLayerID { get; set; }
        public string ChecklistPdfTemplateUrl { get; set; }
        public List<APP_ChecklistTemplateItem> Items { get; set; }
        public bool HasWriteChecklistAccess { get; set; }
        /// <summary>
        /// Optional on the wire. A payload without it yields false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsSafetyChecklist { get; set; }

        
        /// <summary>
        /// Flag and hold point list are separate properties. The class does not require HoldPoints
        /// to be filled when the flag is true.
        /// </summary>
        public bool IsHoldPointsChecklist { get; set; }
        public List<APP_ChecklistHoldPoint> HoldPoints { get; set; }

        public List<APP_WorkPackage> WorkPackages { get; set; }

        public List<int> PlanItemIDs { get; set; }
    }

    /// <summary>
    /// One field or section of a checklist template. Children holds nested items of the same type,
    /// so the structure is a tree and full traversal must recurse.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistTemplateItem
    {
        public TemplateItemTypeEnum Type { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public TemplateValueTypeEnum ValueType { get; set; }

        public List<APP_ChecklistListItem> ListItems { get; set; }
        public bool IsRequired { get; set; }
        public List<RemoteDescriptionFile> DescriptionFiles { get; set; }
        /// <summary>
        /// List of values tied to this item, held as strings regardless of ValueType.
        /// </summary>
        public List<string> ConditionValues { get; set; }
        public List<APP_ChecklistTemplateItem> Children { get; set; }
        public string BimPropertyName { get; set; }

        public bool ShowPdfFieldInList { get; set; }
        public APP_AutoFillPDFDataTypeEnum AutoFillPdfFieldDataType { get; set; }
        public APP_AutoFillPDFFieldModeEnum AutoFillPdfFieldMode { get; set; }
        public bool ImageIsRequired { get; set; }
        /// <summary>
        /// Null when the item belongs to no hold point.
        /// </summary>
        public int? HoldPointID { get; set; }
        [DataMember(IsRequired = false)]
        public int? SafetyCategoryID { get; set; }
        /// <summary>
        /// Expression kept as text and not evaluated by this class.
        /// </summary>
        public string CalculationExpression { get; set; }
        public bool IsPDFListType { get; set; }
        public bool OnlyAllowListValues { get; set; }
        public bool AddSubtractButtons { get; set; }
    }

    /// <summary>
    /// One choice in a list-type template item: a key and its display value, with an optional task
    /// template ID.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistListItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public int? TaskTemplateID { get; set; }
    }

    /// <summary>
    /// Folder listing made of ordinary folders and custom filter folders.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistFolderResult
    {
        public List<APP_ChecklistFolder> Folders { get; set; }
        public List<APP_CustomChecklistFilterFolder> CustomFilterFolders { get; set; }
    }

    /// <summary>
    /// Folder node in a tree through Children. Count and Completed are raw numbers: Count 10 with
    /// Completed 4 can be shown as 4 of 10. A ratio needs a guard when Count is 0.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistFolder
    {
        public string Name { get; set; }
        public int? ChecklistTypeID { get; set; }
        public int? WorkPackageID { get; set; }
        public int? WorkflowID { get; set; }
        public int Count { get; set; }
        public int Completed { get; set; }
        public APP_ChecklistFolderTypeEnum Type { get; set; }
        public List<APP_ChecklistFolder> Children { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistHoldPoint
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsApproval { get; set; }
        public bool IsDefault { get; set; }
        public string ConditionalValuesReferenceKey { get; set; }
    }

    /// <summary>
    /// Checklist record submission: raw record data, attachments, and either PDF bytes or a
    /// working-copy Guid. Both PDF fields are optional on the wire.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_PostChecklistRecord
    {
        public ChecklistRecordPost RawData { get; set; }
        public List<RemoteFile> Attachments { get; set; }

        [DataMember(IsRequired = false)]
        public byte[] PDFBytes { get; set; }
        [DataMember(IsRequired = false)]
        public string PDFRemoteWorkingCopyGuid { get; set; }
    }


    /// <summary>
    /// Site-walk result identified by Guid, with its attachments.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_SiteWalkResult
    {
        public string Guid { get; set; }
        public List<RemoteFile> Attachments { get; set; }
    }

    /// <summary>
    /// Named groups of custom filters for checklists; task filters follow the same shape without
    /// counts.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CustomChecklistFilterFolder
    {
        public string Name { get; set; }
        public List<APP_CustomChecklistFilter> Filters { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CustomTaskFilterFolder
    {
        public string Name { get; set; }
        public List<APP_CustomTaskFilter> Filters { get; set; }
    }

    /// <summary>
    /// A saved filter view for checklists. Count and Completed are sent as numbers rather than
    /// computed here.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CustomChecklistFilter
    {
        public string Name { get; set; }
        public int ViewID { get; set; }
        public int Count { get; set; }
        public int Completed { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_CustomTaskFilter
    {
        public string Name { get; set; }
        public int ViewID { get; set; }
    }

    /// <summary>
    /// Dashboard inbox card. BadgeCount is a separate value, not derived from the length of Tasks.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DashboardInboxCard
    {
        public List<TaskCompactItem> Tasks { get; set; }
        public int BadgeCount { get; set; }
    }

    /// <summary>
    /// Announcement card with its own BadgeCount, set independently of the list.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DashboardAnnouncementCard
    {
        public List<APP_Announcement> Announcements { get; set; }
        public int BadgeCount { get; set; }
    }

    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DashboardDailyLogCard
    {
        public List<APP_CompactDailyLog> Logs { get; set; }
    }

    /// <summary>
    /// Activities card. As with the other cards, the badge count and the list are filled
    /// separately.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_DashboardActivitiesCard
    {
        public List<APP_ActivityItem> Activities { get; set; }
        public int BadgeCount { get; set; }
    }

    /// <summary>
    /// Links a role to a hold point within a checklist type, work package and discipline. All IDs
    /// are non-nullable, so an unset one reads as 0.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
    public class APP_ChecklistHoldPointRole
    {
        public int RoleID { get; set; }
        public int ChecklistTypeID { get; set; }
        public int HoldPointID { get; set; }
        public int WorkPackageID { get; set; }
        public int DisciplineID { get; set; }
        
        public bool IsSuperVisorRole { get; set; }
        public bool IsUserOnRole { get; set; }
        /// <summary>
        /// Marks the last role in the hold point sequence. Defaults to false when not sent.
        /// </summary>
        public bool IsLastHoldPointRole { get; set; }
        public string WorkPackageName { get; set; }
    }
}
