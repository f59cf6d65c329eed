using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BIMProxy;
using Common.Utilities;
using RalsaRo.Geometry3D;
using StbImageSharp;

namespace BimServer.Shared
{
    /// <summary>
    /// The terrain of an infrastructure level: a greyscale image laid over the site's X/Z plane,
    /// whose grey value (0..255, scaled between MINHEIGHT and MAXHEIGHT) is the ground height
    /// there. The level's HeightMapProperties.xml names the image (IMAGE), the area it covers
    /// (MINX, MINZ, MAXX, MAXZ, image row 0 at MINZ) and the height range.
    /// </summary>
    public class InfrastructureHeightMap
    {
        /// <summary>
        /// Thrown when a height is asked for but the height map image is not there or can't be
        /// read.
        /// </summary>
        public class HeightMapNullException : Exception
        {
            public HeightMapNullException(string message, Exception inner = null) : base(message, inner)
            {
            }
        }

        readonly object _lock = new object();
        string _localPath;
        ImageResult _image;

        public InfrastructureHeightMap(XElement properties)
        {
            ImageName = (string)Find(properties, "IMAGE") ?? "HeightMap.png";
            MinX = ReadDouble(properties, "MINX");
            MinZ = ReadDouble(properties, "MINZ");
            MaxX = ReadDouble(properties, "MAXX");
            MaxZ = ReadDouble(properties, "MAXZ");
            MinHeight = ReadDouble(properties, "MINHEIGHT");
            MaxHeight = ReadDouble(properties, "MAXHEIGHT");
        }

        /// <summary>
        /// A height map whose image lies in the level's local folder.
        /// </summary>
        public InfrastructureHeightMap(XElement properties, string localFolder) : this(properties)
        {
            LocalPath = string.IsNullOrEmpty(localFolder) ? null : Path.Combine(localFolder, ImageName);
        }

        public string ImageName { get; }
        public double MinX { get; }
        public double MinZ { get; }
        public double MaxX { get; }
        public double MaxZ { get; }
        public double MinHeight { get; }
        public double MaxHeight { get; }

        /// <summary>
        /// The height map image on this device.
        /// </summary>
        public string LocalPath
        {
            get => _localPath;
            set
            {
                lock (_lock)
                {
                    _localPath = value;
                    _image = null;
                }
            }
        }

        /// <summary>
        /// Where the level's height map image is downloaded from.
        /// </summary>
        public string GetHeightMapUrl(ViewLevel level)
        {
            return (level?.CachePath).HTTPSify() + "/" + ImageName + "?client=true";
        }

        /// <summary>
        /// The position moved onto the terrain: its Y becomes the ground height at its X and Z
        /// (between the nearest pixels; outside the map, the height at its edge).
        /// </summary>
        public Double3 GetPosition(Double3 position)
        {
            var image = LoadImage();
            double u = MaxX == MinX ? 0 : (position.X - MinX) / (MaxX - MinX) * (image.Width - 1);
            double v = MaxZ == MinZ ? 0 : (position.Z - MinZ) / (MaxZ - MinZ) * (image.Height - 1);
            u = Math.Max(0, Math.Min(image.Width - 1, u));
            v = Math.Max(0, Math.Min(image.Height - 1, v));
            int x0 = (int)Math.Floor(u), y0 = (int)Math.Floor(v);
            int x1 = Math.Min(x0 + 1, image.Width - 1), y1 = Math.Min(y0 + 1, image.Height - 1);
            double fx = u - x0, fy = v - y0;
            double Grey(int x, int y) => image.Data[y * image.Width + x];
            double grey = (Grey(x0, y0) * (1 - fx) + Grey(x1, y0) * fx) * (1 - fy) + (Grey(x0, y1) * (1 - fx) + Grey(x1, y1) * fx) * fy;
            return new Double3(position.X, MinHeight + grey / 255 * (MaxHeight - MinHeight), position.Z);
        }

        ImageResult LoadImage()
        {
            lock (_lock)
            {
                if (_image != null)
                {
                    return _image;
                }
                if (string.IsNullOrEmpty(_localPath) || !File.Exists(_localPath))
                {
                    throw new HeightMapNullException($"The height map image is missing: {_localPath ?? "no path"}");
                }
                try
                {
                    using (var stream = File.OpenRead(_localPath))
                    {
                        _image = ImageResult.FromStream(stream, ColorComponents.Grey);
                    }
                }
                catch (Exception e)
                {
                    throw new HeightMapNullException($"The height map image can't be read: {_localPath}", e);
                }
                return _image;
            }
        }

        static XAttribute Find(XElement element, string name)
        {
            return element?.DescendantsAndSelf().Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        static double ReadDouble(XElement element, string name)
        {
            var attribute = Find(element, name);
            return attribute == null ? 0 : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }
    }
}
