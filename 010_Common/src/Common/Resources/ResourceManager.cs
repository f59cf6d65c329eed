using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Resources
{
    /// <summary>
    /// Names and sizes of the images and textures the viewers draw (markers, spots, the
    /// screenshot and back-buffer textures, ...). A texture's name is its source: the renderers
    /// tell textures apart by it.
    /// </summary>
    public class ResourceManager
    {
        public enum Type
        {
            Placeholder,
            Texture,
            Screenshot,
            GlBackBuffer,
            BackbufferToTexture,
            rectangle_png,
            Grid,
            WhiteAndGridTexture,
            Tile,
            MapTile,
            Dot,
            Spot,
            Spot3D,
            SpotSelection,
            SpotStartLocation,
            ClearSpot,
            Marker,
            StartMarker,
            EndMarker,
            MeasurePoint,
            MeasureTarget,
            Location,
            LocationEnd,
            CenterOnUser,
            CameraPosition,
            CameraDirection,
            Target,
            UserLocation,
            Mobile_Icon,
            SiteWalkStart,
            SiteWalkEnd,
            Above,
            Chevron,
        }

        /// <summary>
        /// Prefix of the embedded image resources of the Common assembly.
        /// </summary>
        public const string ResourcePrefix = "Common.Resources.Images.";

        /// <summary>
        /// On-screen size (pixels, before scaling by density) of the spot textures; others 32.
        /// </summary>
        private static readonly Dictionary<Type, int> s_textureSizes = new Dictionary<Type, int>
        {
            { Type.Dot, 16 },
            { Type.MeasurePoint, 24 },
            { Type.MeasureTarget, 48 },
            { Type.Marker, 40 },
            { Type.StartMarker, 40 },
            { Type.EndMarker, 40 },
            { Type.Spot, 40 },
            { Type.Spot3D, 40 },
            { Type.SpotSelection, 48 },
            { Type.SpotStartLocation, 40 },
            { Type.MapTile, 128 },
            { Type.CameraDirection, 64 },
            { Type.CameraPosition, 32 },
            { Type.Target, 48 },
            { Type.UserLocation, 32 },
            { Type.Location, 32 },
            { Type.LocationEnd, 32 },
            { Type.Mobile_Icon, 48 },
            { Type.SiteWalkStart, 32 },
            { Type.SiteWalkEnd, 32 },
        };

        private static ResourceManager s_instance;

        public static ResourceManager Instance => s_instance ?? (s_instance = new ResourceManager());

        /// <summary>
        /// The name of the resource: the embedded image "Common.Resources.Images.&lt;type&gt;.png"
        /// (rectangle_png is "rectangle.png"). Textures drawn at run time (screenshot, back buffer,
        /// placeholder) carry the same form of name so that they too can be told apart.
        /// </summary>
        public static string GetResource(Type type)
        {
            var name = type == Type.rectangle_png ? "rectangle" : type.ToString();
            return ResourcePrefix + name + ".png";
        }

        public static int GetTextureSize(Type type)
        {
            return s_textureSizes.TryGetValue(type, out var size) ? size : 32;
        }

        /// <summary>
        /// The resource as an image source name tinted in <paramref name="tintColor"/>:
        /// "&lt;resource&gt;?tint=AARRGGBB".
        /// </summary>
        public string GetResourceUri(Type type, Color tintColor)
        {
            var argb = Common.Utilities.CalbedexColors.ColorToUInt(tintColor);
            return GetResource(type) + "?tint=" + argb.ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
