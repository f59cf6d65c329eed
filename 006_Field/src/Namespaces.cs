// Namespaces that files of assembly Field import without taking a type from them.

namespace RalsaRo.Serialization
{
}

namespace RalsaRo.Geometry3D.Transformations
{
}

namespace RalsaRo.Logging
{
}

namespace RalsaRo.Utilities
{
}

namespace RalsaRo.Ext
{
}

namespace RalsaRo.Enums
{
}

namespace RalsaRo.Helpers.GisTransform.WGS84Local
{
}

namespace RalsaRoNetStandard.Util
{
}

// Outside libraries' namespaces that files import but take nothing from (their stand-ins hold no type there).
namespace Plugin.Toast
{
}

namespace Syncfusion.Compression
{
}

namespace Syncfusion.Linq
{
}

namespace Syncfusion.PdfViewer.Parser.CMap
{
}

namespace Syncfusion.PdfViewer.Parser.Functions
{
}

namespace Syncfusion.XForms.PdfViewer
{
}

// The maker's namespaces (shared library and others) that files of Field import but take nothing from. They are
// declared here, not in 010_Common/src/Namespaces.cs: an empty namespace of another assembly is not seen.

namespace BIM
{
}

namespace BIM.Commands
{
}

namespace BIM.WPF.Commands
{
}

namespace BimServer.BimServerData
{
}

namespace BimServer.ClientAPI
{
}

namespace BimServer.ClientAPI.Interfaces
{
}

namespace BimServer.Domain.Model
{
}

namespace BimServer.Mobile.Model
{
}

namespace BimServer.Model
{
}

namespace BimServer.Model.Item
{
}

namespace BimServer.Rendering.BitmapFont
{
}

namespace BimServer.Rendering.CC2
{
}

namespace BimServer.Rendering.CC2.LOD
{
}

namespace BimServer.Rendering.Collections
{
}

namespace BimServer.Rendering.SceneElements
{
}

namespace BimServer.Shared.LUCENEINDEXMODELLib
{
}

namespace BimServer.Shared.Model
{
}

namespace BimServer.Shared.Model.Enum
{
}

namespace BimServer.Shared.Model.Item3D
{
}

namespace BimServer.Shared.Model.Method
{
}

namespace BimServer.Shared.Model.Rendering
{
}

namespace BimServer.Shared.Models
{
}

namespace BimServer.Shared.Service
{
}

namespace BimServer.Shared.Services
{
}

namespace BimServer.Shared.Types
{
}

namespace BimServer.Shared.ViewModels
{
}

namespace BimServer_Xamarin_Api.Models
{
}

namespace Calbedex.BLL.Task
{
}

namespace Calbedex.Common
{
}

namespace Calbedex.EnumApp.TaskList.Task
{
}

namespace Calbedex.GIS.Generic
{
}

namespace Calbedex.GIS.Mobile
{
}

namespace Calbedex.GIS.Mobile.OfflineMaps
{
}

namespace Calbedex.GIS.ReadModels
{
}

namespace Calbedex.GIS.Tiling
{
}

namespace Calbedex.Geometry
{
}

namespace Calbedex.Graphics.Rendering
{
}

namespace Calbedex.Map
{
}

namespace Calbedex.Mobile.Common
{
}

namespace Common.AR
{
}

namespace Common.Ballooning
{
}

namespace Common.BimEngine.Basics
{
}

namespace Common.BimEngine.Events
{
}

namespace Common.BimEngine.Model
{
}

namespace Common.BimEngine.Viewer
{
}

namespace Common.Caching.Outbox
{
}

namespace Common.Caching.Repositories
{
}

namespace Common.Caching.Synchronizeables
{
}

namespace Common.Cameras
{
}

namespace Common.Classes.Tracking
{
}

namespace Common.ClientServicesAPI
{
}

namespace Common.Collections
{
}

namespace Common.CommonViews
{
}

namespace Common.Communication
{
}

namespace Common.Controls.Base
{
}

namespace Common.Controls.BboxInformation
{
}

namespace Common.Controls.BottomSheetSelection
{
}

namespace Common.Controls.Buttons
{
}

namespace Common.Controls.ContextMenu
{
}

namespace Common.Controls.FAB
{
}

namespace Common.Controls.Form.Column
{
}

namespace Common.Controls.Maps
{
}

namespace Common.Controls.OSC
{
}

namespace Common.DataAccess
{
}

namespace Common.Delegates
{
}

namespace Common.DependencyServices.FileServices
{
}

namespace Common.DependencyServices.Offline
{
}

namespace Common.Enums
{
}

namespace Common.Event
{
}

namespace Common.FieldHelpers
{
}

namespace Common.Filter
{
}

namespace Common.Foundation.Utilities
{
}

namespace Common.HelperFunctions
{
}

namespace Common.Helpers
{
}

namespace Common.Helpers.Json
{
}

namespace Common.Helpers.Network
{
}

namespace Common.ID.Extensions
{
}

namespace Common.Interfaces
{
}

namespace Common.Kits
{
}

namespace Common.Localization
{
}

namespace Common.Logging
{
}

namespace Common.Managers
{
}

namespace Common.Messages
{
}

namespace Common.Messenger
{
}

namespace Common.Model
{
}

namespace Common.Models.Attributes
{
}

namespace Common.Models.InputFields
{
}

namespace Common.Models.Interfaces
{
}

namespace Common.Models.MachineControl
{
}

namespace Common.Models.Property
{
}

namespace Common.Models.Responses
{
}

namespace Common.Models.SiteWalk
{
}

namespace Common.Netwerk
{
}

namespace Common.Notify
{
}

namespace Common.Queries
{
}

namespace Common.RegistrationMethods
{
}

namespace Common.RenderingEngine.TiledBackground
{
}

namespace Common.Repositories
{
}

namespace Common.Resources.Translator
{
}

namespace Common.Rooms
{
}

namespace Common.Service
{
}

namespace Common.Service.Requests
{
}

namespace Common.Services.Auth
{
}

namespace Common.Services.Authentication
{
}

namespace Common.Services.Popup
{
}

namespace Common.Shared
{
}

namespace Common.Storage
{
}

namespace Common.Strings
{
}

namespace Common.Styles
{
}

namespace Common.Toast
{
}

namespace Common.Translations
{
}

namespace Common.UI
{
}

namespace Common.Util
{
}

namespace Common.Utilities.BIM
{
}

namespace Common.Utilities.Error
{
}

namespace Common.Utilities.ExtensionMethods
{
}

namespace Common.Utilities.Sorting
{
}

namespace Common.ViewModels.Authentication
{
}

namespace Common.ViewModels.Base
{
}

namespace Common.ViewModels.DataOverlays
{
}

namespace Common.Views.Checklist
{
}

namespace Common.Views.CommandBar
{
}

namespace Common.Views.Lists
{
}

namespace Common.Views.Profile.Settings.General
{
}

namespace Common.Views.Registration
{
}

namespace Common.Web
{
}

namespace FieldServiceCL
{
}

namespace MiraTro.Shared.Model
{
}

namespace MiraTro.Shared.Utils
{
}

namespace Model
{
}

namespace NordeBex.ClientLib.Endpoints
{
}

namespace NordeBex.ClientLib.Endpoints.Account.Data
{
}

namespace NordeBex.ClientLib.Endpoints.Account.Properties
{
}

namespace NordeBex.ClientLib.Model
{
}

namespace NordeBexClientLib.Model
{
}

namespace NordeBexLib.Domain
{
}

namespace TileEngine.Model
{
}

namespace com.calbedex.app.external
{
}

// Field namespaces that files import but take nothing from. Names that the code also uses as a
// plain identifier (Navigation, Settings, Resources, Checklist, ...) are not declared: inside
// namespace Field.* they would capture those names; their stale using lines were dropped instead.
namespace Field.ARCore
{
}

namespace Field.Chat
{
}

namespace Field.Chat.Threads
{
}

namespace Field.Classes
{
}

namespace Field.ClientRegistrations
{
}

namespace Field.Communication
{
}

namespace Field.Controllers
{
}

namespace Field.Controls.CheckListTable
{
}

namespace Field.Controls.ChecklistCommentAndAttachmentsEditor
{
}

namespace Field.Controls.ControlPlanPicker
{
}

namespace Field.Controls.FormEntries
{
}

namespace Field.Controls.ListForms
{
}

namespace Field.CustomRendererClasses
{
}

namespace Field.DataProviders
{
}

namespace Field.Definitions
{
}

namespace Field.DesignAbstractions
{
}

namespace Field.HttpRestApi
{
}

namespace Field.Interfaces
{
}

namespace Field.Managers
{
}

namespace Field.Models.GisModels
{
}

namespace Field.Models.Owned
{
}

namespace Field.Models.TaskDefectSafety
{
}

namespace Field.OutboxWork
{
}

namespace Field.Repositories
{
}

namespace Field.Resx
{
}

namespace Field.Service.ApiDevInteraction
{
}

namespace Field.Utilities.FieldChallenge
{
}

namespace Field.Utilities.FieldModuleConfiguration
{
}

namespace Field.Utilities.FieldWorkspaceUtilities
{
}

namespace Field.Utilities.Versioning
{
}

namespace Field.UtilityVariables
{
}

namespace Field.ViewModels.Reporting
{
}

namespace Field.Views.BackupViews
{
}

namespace Field.Views.GlobalSearch
{
}

namespace Field.Views.Observations
{
}

namespace Field.Views.Reports
{
}

namespace Field.Views.Topics
{
}
