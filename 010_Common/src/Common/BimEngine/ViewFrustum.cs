/*
 * Holds a view and a projection matrix and rebuilds six clip planes from their product whenever
 * either changes, so the setters may be called in any order. BBoxIntersecting then tests boxes
 * against those planes. A new instance uses identity for both, which bounds the cube from -1 to 1
 * on every axis.
 */
using System;
using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// The part of space a camera sees, for culling: six planes taken from the view and
    /// projection matrices (row vectors: clip = point * view * projection). A box is inside,
    /// outside, or intersecting.
    /// </summary>
    public class ViewFrustum
    {
        public enum IntersectStatus
        {
            INSIDE,
            OUTSIDE,
            INTERSECT
        }

        Double4x4 _view = Double4x4.Identity;
        Double4x4 _projection = Double4x4.Identity;
        readonly Double4[] _planes = new Double4[6];

        public ViewFrustum()
        {
            UpdatePlanes();
        }

        public void SetFrustum(Double4x4 projection)
        {
            _projection = projection;
            UpdatePlanes();
        }

        /// <summary>
        /// A frustum from its near-plane rectangle and clip distances; orthographic when ortho.
        /// </summary>
        public void SetFrustum(double left, double right, double bottom, double top, double near, double far, bool ortho)
        {
            // Builds the matrix laid out for row vectors, looking down -Z with depth mapped to
            // -1..1. Example: near 1 and far 3 give d = 2, M33 = -2 and M43 = -3, so z = -1 maps
            // to -1 and z = -3 maps to 1.
            double w = right - left, h = top - bottom, d = far - near;
            _projection = ortho
                ? new Double4x4(
                    2 / w, 0, 0, 0,
                    0, 2 / h, 0, 0,
                    0, 0, -2 / d, 0,
                    -(right + left) / w, -(top + bottom) / h, -(far + near) / d, 1)
                : new Double4x4(
                    2 * near / w, 0, 0, 0,
                    0, 2 * near / h, 0, 0,
                    (right + left) / w, (top + bottom) / h, -(far + near) / d, -1,
                    0, 0, -2 * far * near / d, 0);
            UpdatePlanes();
        }

        public void SetView(Double4x4 view)
        {
            _view = view;
            UpdatePlanes();
        }

        public void SetView(Double3 eye, Double3 target, Double3 up)
        {
            SetView(Viewing.LookAt(eye, target, up));
        }

        void UpdatePlanes()
        {
            // Each clip coordinate is the point dotted with a column of the product, so c1 to c4
            // are the columns. A point is inside when w+x, w-x, w+y, w-y, w+z and w-z are all
            // non-negative, giving the left, right, bottom, top, near and far planes. The planes
            // are not normalized, since only signs are tested.
            var m = _view * _projection;
            var c1 = new Double4(m.M11, m.M21, m.M31, m.M41);
            var c2 = new Double4(m.M12, m.M22, m.M32, m.M42);
            var c3 = new Double4(m.M13, m.M23, m.M33, m.M43);
            var c4 = new Double4(m.M14, m.M24, m.M34, m.M44);
            _planes[0] = Add(c4, c1);
            _planes[1] = Sub(c4, c1);
            _planes[2] = Add(c4, c2);
            _planes[3] = Sub(c4, c2);
            _planes[4] = Add(c4, c3);
            _planes[5] = Sub(c4, c3);
        }

        static Double4 Add(Double4 a, Double4 b) => new Double4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        static Double4 Sub(Double4 a, Double4 b) => new Double4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);

        public IntersectStatus BBoxIntersecting(AABB box)
        {
            if (box == null)
            {
                // A missing box is treated as not visible.
                return IntersectStatus.OUTSIDE;
            }
            var result = IntersectStatus.INSIDE;
            foreach (var p in _planes)
            {
                // The corner furthest along the plane's normal, and the one furthest against it.
                var far = new Double3(p.X >= 0 ? box.Max.X : box.Min.X, p.Y >= 0 ? box.Max.Y : box.Min.Y, p.Z >= 0 ? box.Max.Z : box.Min.Z);
                var near = new Double3(p.X >= 0 ? box.Min.X : box.Max.X, p.Y >= 0 ? box.Min.Y : box.Max.Y, p.Z >= 0 ? box.Min.Z : box.Max.Z);
                // If even the corner furthest along the normal is behind a plane, the whole box is
                // outside and the loop stops.
                if (p.X * far.X + p.Y * far.Y + p.Z * far.Z + p.W < 0)
                {
                    return IntersectStatus.OUTSIDE;
                }
                // Otherwise, a corner behind the plane means the box straddles it, and the loop
                // keeps going because another plane may still reject it. Example with the identity
                // frustum and a box from (0.5,0,0) to (2,0.5,0.5): the right plane (-1,0,0,1)
                // gives 0.5 at x = 0.5 and -1 at x = 2, so the result is INTERSECT.
                if (p.X * near.X + p.Y * near.Y + p.Z * near.Z + p.W < 0)
                {
                    result = IntersectStatus.INTERSECT;
                }
            }
            return result;
        }
    }
}
