/*
 * Describes one point along a path: position, view direction, rotation, the capture item and
 * location point it refers to, image and thumbnail URLs, and a viewer visibility flag.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_SiteWalkPoint
    {
        public RalsaRo.Geometry3D.Double3 WorldPosition { get; set; }

        public RalsaRo.Geometry3D.Double3 ViewDir { get; set; }

        /// <summary>
        /// Uses Double4 because a quaternion has four values, while the position and direction
        /// above use Double3.
        /// </summary>
        public RalsaRo.Geometry3D.Double4 RotationQuaternion { get; set; }

        public int CaptureItemID { get; set; }

        public int CaptureLocationPointID { get; set; }

        public string ImageUrl { get; set; }

        public string ThumbnailUrl { get; set; }

        public bool VisibleInSphereViewer { get; set; }
    }
}
