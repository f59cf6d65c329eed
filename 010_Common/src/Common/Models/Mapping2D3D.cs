using System;
using BIMProxy;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;

namespace Common.Models
{
    /// <summary>
    /// Maps a drawing point (u, v) to the site and back: site = Origin + u * UVec + v * VVec.
    /// </summary>
    public class Mapping2D3D
    {
        public Double3 Origin { get; }
        public Double3 UVec { get; }
        public Double3 VVec { get; }

        public Mapping2D3D(ViewUVTransformation transformation)
        {
            Origin = ToDouble3(transformation?.Origin);
            UVec = ToDouble3(transformation?.UVec);
            VVec = ToDouble3(transformation?.VVec);
        }

        static Double3 ToDouble3(ViewUVTransformationVec3 v)
        {
            return v == null ? Double3.Zero : new Double3(v.X, v.Y, v.Z);
        }

        public Double3 To3D(Double2 point)
        {
            return Origin + UVec * point.X + VVec * point.Y;
        }

        /// <summary>
        /// The drawing point whose site position is nearest to the given one (the site point is
        /// projected onto the drawing plane).
        /// </summary>
        public Double2 To2D(Double3 point)
        {
            return ToPlane(point - Origin);
        }

        /// <summary>
        /// The direction on the drawing of a site direction, in degrees counter-clockwise from the
        /// drawing's u axis.
        /// </summary>
        public double To2DHeading(Double3 direction)
        {
            var d = ToPlane(direction);
            return Math.Atan2(d.Y, d.X) * 180.0 / Math.PI;
        }

        Double2 ToPlane(Double3 d)
        {
            double uu = Double3.Dot(UVec, UVec), uv = Double3.Dot(UVec, VVec), vv = Double3.Dot(VVec, VVec);
            double du = Double3.Dot(UVec, d), dv = Double3.Dot(VVec, d);
            double det = uu * vv - uv * uv;
            if (Math.Abs(det) < 1e-20)
                return new Double2(uu > 0 ? du / uu : 0, vv > 0 ? dv / vv : 0);
            return new Double2((du * vv - dv * uv) / det, (dv * uu - du * uv) / det);
        }
    }
}
