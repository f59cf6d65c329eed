// Namespaces the files of this assembly import but take nothing from (GUIDE §3).
namespace Java.Util
{
}

namespace RalsaRo.DraftVisionFormats.BaramVision.Mesh
{
}
