/*
 * Client-side enumerations for registration modes and types, sorting, app link origins and kinds,
 * element filters, notification checklist kinds, product, construction type and QR code kinds. All
 * except QrCodeType take implicit values from zero in declaration order, so inserting a member
 * shifts the values of later ones.
 */
namespace Field.Models
{
    /// <summary>
    /// RegistrationMode and RegistrationType hold different members, so the same number means
    /// different things: 2 is Form here but Checklist in RegistrationType.
    /// </summary>
    public enum RegistrationMode
    {
        None,
        Task,
        Form,
        InspectionPlan,
        TestPlan,
        CapturePhotos,
        CaptureSiteWalk
    }

    public enum RegistrationType
    {
        None,
        Task,
        Checklist,
        ControlPlanRegistration,
        Capture360,
        CapturePhotoAlbum,
        CaptureSiteWalk
    }

    public enum TaskSorting
    {
        SortByLastChange,
        SortByDeadline,
        SortByCreatedDate
    }

    public enum RegistrationSorting
    {
        SortByLastChange,
        SortByCreatedDate
    }

    public enum AppLinkOrigin
    {
        AppLink,
        PushNotification,
        Share,
        InternalAppLink,
        LocalNotification
    }

    public enum AppLinkTypeEnum
    {
        OpenTask,
        OpenAsset,
        OpenFile,
        OpenPreferences,
        OpenDrawing,
        OpenOutbox,
        OpenAnnouncement,
        OpenChecklist,
        OpenActivity,
        OpenProductItem,
        OpenLandingPage,
        OpenAsset2,
        OpenControlplan,
        OpenFolder
    }

    public enum ElementFilterType
    {
        Property,
        Personal,
        Shared,
        Group,
        WorkPackage,
        Activity
    }

    public enum NotificationChecklistType
    {
        Checklist,
        ReflectedChecklist
    }

    public enum Product
    {
        Field,
        FreeBim
    }

    public enum ProjectConstructionType
    {
        OnlyBuildings,
        OnlyInfrastructure,
        Both
    }

    public enum QrCodeType
    {
        Zone = 1,
        Room = 2,
        Element3D = 3,
        Asset2D = 4
    }
}
