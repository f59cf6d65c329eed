using System;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// What the scene and point renderers need of a camera: where the eye is, its field of view
    /// and clip distances, the size of what it renders to, and the view and projection matrices.
    /// Matrices work on row vectors (view times projection); the camera looks along its -Z axis.
    /// </summary>
    public abstract class Camera
    {
        public virtual Double3 EyePos { get; set; }

        public double Near { get; set; } = 0.05;
        public double Far { get; set; } = 1000;
        public double FieldOfViewY { get; set; } = Math.PI / 3;

        /// <summary>
        /// Size of the render target in pixels, and of the view in layout units.
        /// </summary>
        public Double2 ScreenResolution { get; set; }
        public Double2 ViewSize { get; set; }

        /// <summary>
        /// The aspect to project with when none is given: the view's, else the render target's.
        /// </summary>
        protected virtual double DefaultAspect => ViewSize.Y > 0 ? ViewSize.X / ViewSize.Y : ScreenResolution.Y > 0 ? ScreenResolution.X / ScreenResolution.Y : 1;

        public abstract Double4x4 GetViewMatrix();

        public Double4x4 GetProjectionMatrix()
        {
            return GetProjectionMatrix(DefaultAspect);
        }

        public Double4x4 GetProjectionMatrix(double aspect)
        {
            return Viewing.ProjectionFOV(FieldOfViewY, aspect, Near, Far);
        }

        /// <summary>
        /// The unit direction the camera looks in, in world space.
        /// </summary>
        public Double3 GetViewDirection()
        {
            var view2World = Double4x4.Invert(GetViewMatrix());
            return (view2World.TransformCoordinate(new Double3(0, 0, -1)) - view2World.TransformCoordinate(Double3.Zero)).Normalize();
        }
    }
}
