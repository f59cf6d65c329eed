/*
 * Treats a direction as vertical when it lies almost along the Y axis.
 */
using System;
using MiraTro.Shared;
using RalsaRo.Geometry3D;

namespace MiraTro.Shared.Utilities
{
    public class FieldSharedDrawingUtilities
    {
        public static bool IsVerticalDrawing2Site(double x, double y, double z)
        {
            // The absolute dot product with unit Y is the cosine of the angle to that axis. A
            // value above 0.98 means within about 11.5 degrees of +Y or -Y. For example, (0, 1,
            // 0.1) gives about 0.995 and counts as vertical.
            var shift = Math.Abs(Double3.Dot(new Double3(0, 1, 0), new Double3(x, y, z).Normalize()));
            return shift > 0.98;
        }

    }
}
