using System;
using System.Collections.Generic;
using Common.Utilities;

namespace Common.Extensions
{
    public static class ExifExtensions
    {
        /// <summary>
        /// The metadata of a photo that has no EXIF of its own (one the app drew or composed): taken
        /// now, upright. The same keys the platform's GetMetadata reads from a photo's EXIF.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetDefaultExifInfo()
        {
            var now = DateTime.UtcNow.ToCalbedexDateTimeString();
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("DateTime", now),
                new KeyValuePair<string, string>("DateTimeOriginal", now),
                new KeyValuePair<string, string>("Orientation", "1"),
            };
        }
    }
}
