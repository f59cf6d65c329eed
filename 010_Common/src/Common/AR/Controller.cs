using System;
using Common.BimEngine;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;

namespace Common.AR
{
    /// <summary>
    /// The camera of an AR or point-cloud view: its pose (position and orientation, as the AR
    /// tracking reports it), its field of view and clip distances, and the matrices made from
    /// them. Matrices work on row vectors (view times projection). Angles are in radians.
    /// </summary>
    public class Controller : Camera
    {
        Double3 _apiTranslation;

        public Controller()
        {
            APIQuaternion = new Double4(0, 0, 0, 1);
        }

        /// <summary>
        /// The camera position the tracking reported; it moves the eye with it.
        /// </summary>
        public Double3 APITranslation
        {
            get => _apiTranslation;
            set
            {
                _apiTranslation = value;
                EyePos = value;
            }
        }

        /// <summary>
        /// The camera orientation the tracking reported, as a quaternion (x, y, z, w).
        /// </summary>
        public Double4 APIQuaternion { get; set; }

        /// <summary>
        /// The camera image's fields of view and width/height aspect, as the tracking reports them.
        /// </summary>
        public double BaseHFOV { get; set; } = Math.PI / 2;
        public double BaseVFOV { get; set; } = Math.PI / 3;
        public double CamAspect { get; set; } = 1;

        public UIRotation UIRotation { get; set; }

        public Controller Clone()
        {
            return (Controller)MemberwiseClone();
        }

        /// <summary>
        /// The camera's orientation and position: from phone space to world space.
        /// </summary>
        public Double4x4 Phone2World()
        {
            return RotationFromQuaternion(APIQuaternion) * Double4x4.CreateTranslation(EyePos);
        }

        public override Double4x4 GetViewMatrix()
        {
            return Double4x4.Invert(Phone2World());
        }

        protected override double DefaultAspect => ViewSize.Y > 0 || ScreenResolution.Y > 0 ? base.DefaultAspect : CamAspect;

        /// <summary>
        /// Fits the camera image to a target of width x height pixels so it fills the target
        /// (cropping the rest) and sets the vertical field of view to match. Returns the size of the
        /// scaled camera image in pixels.
        /// </summary>
        public Double2 UpdateFOV(int width, int height)
        {
            bool turned = UIRotation == UIRotation.CW90 || UIRotation == UIRotation.CW270;
            double imageAspect = turned ? 1 / CamAspect : CamAspect;
            double targetAspect = height > 0 ? (double)width / height : imageAspect;
            double vfov = turned ? BaseHFOV : BaseVFOV;

            Double2 imageSize;
            if (targetAspect > imageAspect)
            {
                // The image is scaled to the target's width; its top and bottom are cropped.
                imageSize = new Double2(width, width / imageAspect);
                FieldOfViewY = 2 * Math.Atan(Math.Tan(vfov / 2) * height / imageSize.Y);
            }
            else
            {
                imageSize = new Double2(height * imageAspect, height);
                FieldOfViewY = vfov;
            }
            return imageSize;
        }

        /// <summary>
        /// The turn of the user interface, about the view axis.
        /// </summary>
        public Double4x4 GetUIRotation()
        {
            return Double4x4.CreateAxisRotation(-(int)UIRotation * Math.PI / 180, new Double3(0, 0, 1));
        }

        static Double4x4 RotationFromQuaternion(Double4 q)
        {
            double x = q.X, y = q.Y, z = q.Z, w = q.W;
            double n = Math.Sqrt(x * x + y * y + z * z + w * w);
            if (n == 0)
            {
                return Double4x4.Identity;
            }
            x /= n; y /= n; z /= n; w /= n;
            return new Double4x4(
                1 - 2 * (y * y + z * z), 2 * (x * y + z * w), 2 * (x * z - y * w), 0,
                2 * (x * y - z * w), 1 - 2 * (x * x + z * z), 2 * (y * z + x * w), 0,
                2 * (x * z + y * w), 2 * (y * z - x * w), 1 - 2 * (x * x + y * y), 0,
                0, 0, 0, 1);
        }
    }
}
