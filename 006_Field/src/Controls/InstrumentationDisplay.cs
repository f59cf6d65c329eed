/*
 * Holds three 2D render timing values as public fields; since this is a struct, assigning it
 * copies all three, and changing a copy leaves the source unchanged.
 */
using BimServer.Mobile.Model;
using BimServer.Shared.Model;
using BimServer.Shared.Model.Enum;
using BimServer.Shared.Model.Item3D;
using BimServer.Shared.Model.Method;
using BimServer.Shared.Model.Rendering;
using BimServer.Shared.Service;
using Common.Utilities;
using Common;
using Common.Resources.Translator;
using Common.Services;
using Common.Services.Auth;

namespace Field.Controls
{
    public struct InstrumentationDisplay
    {
        public double LastRenderTime2d;
        public double MedianRenderTime2d;
        public double RenderTime992d;
    }

}
