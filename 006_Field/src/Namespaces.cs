// Namespaces that files of assembly Field import without taking a type from them (GUIDE §3).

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
