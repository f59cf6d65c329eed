// Namespaces that files of assembly Common import without taking a type from them (GUIDE §3).

namespace RalsaRo.RPC.Definition
{
}

namespace Common.Services.Auth
{
}

namespace Common.Services.Authentication
{
}

namespace Common.Service.Requests
{
}

namespace Common.Models.SiteWalk
{
}

namespace Common.Models.Responses
{
}

namespace Common.Models.Property
{
}

namespace Common.Models.MachineControl
{
}

namespace Common.Models.Interfaces
{
}

namespace Common.Models.InputFields
{
}

namespace Common.Models.Attributes
{
}

namespace Common.Model
{
}

namespace Common.DependencyServices.Offline
{
}

namespace Common.DependencyServices.FileServices
{
}

namespace Common.Caching.Synchronizeables
{
}

namespace Common.Caching.Repositories
{
}

namespace Common.Caching.Outbox
{
}

namespace Common.Storage
{
}

namespace Common.Repositories
{
}

namespace Common.DataAccess
{
}

namespace Common.Managers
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

namespace BimServer.Rendering.Base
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

namespace BimServer.Rendering.PointClouds.Loading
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

namespace Common.Cameras
{
}

namespace Common.Filter
{
}

namespace Common.RenderingEngine.TiledBackground
{
}

namespace Common.Rooms
{
}

namespace TileEngine.Model
{
}

namespace Common.CommonViews
{
}

namespace Common.Services.Popup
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

namespace Common.Controls.OSC
{
}

namespace Common.Controls.Maps
{
}

namespace Common.Controls.FAB
{
}

namespace Common.Controls.ContextMenu
{
}

namespace Common.Controls.Buttons
{
}

namespace Common.Controls.BottomSheetSelection
{
}

namespace Common.Controls.BboxInformation
{
}

namespace Common.Controls.Base
{
}

namespace Common.Controls.Form.Column
{
}
