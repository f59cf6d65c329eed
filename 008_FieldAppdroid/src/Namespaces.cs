// Namespaces the files of this assembly import but take nothing from.
namespace Java.Util
{
}

namespace Java.Security
{
}

namespace Javax.Security.Auth
{
}

namespace Android.Systems
{
}

namespace Android.Renderscripts
{
}

namespace Android.Text.Format
{
}

namespace Android.Media.Session
{
}

namespace Android.Animation
{
}

namespace ZXing.Mobile
{
}

namespace Android.Graphics.Drawables.Shapes
{
}

namespace RalsaRo.DraftVisionFormats.BaramVision.Mesh
{
}

namespace Vulkan.Xlib
{
}

namespace XamVK.Binding
{
}

namespace BimServer.Rendering.Base
{
}

namespace OpenTK.Graphics
{
}

namespace Common.Droid.VKRenderer.DVkCore.PipelineObjects
{
}

namespace SharpFormsMintComponents
{
}

namespace Common.Droid.Activities
{
}

namespace Common.Droid.Fragments
{
}

namespace Common.Droid.Helpers
{
}

namespace Common.Droid.Controls.ArGallery
{
}

namespace Common.Presentation
{
}

namespace Common.States
{
}

namespace Common.Utilities.Extensions
{
}

namespace Field.Controls.FormEntries
{
}
