/*
 * Landing-page QR payload for a zone: the project comes from segment 1, then name, layer ID,
 * detail ID and external ID from segments 3 to 6. Convert.ToInt32 throws on non-numeric text.
 */
using System;

namespace Field.Models
{
    public class ZoneLandingPageQRObject : LandingPageQRObject
    {
        public string ZoneName;

        public int ZoneLayerID;

        public int ZoneDetailID;

        public string ZoneExternalID;

        public ZoneLandingPageQRObject(string[] split)
        {
            ProjectID = Convert.ToInt32(split[1]);
            ZoneName = split[3];
            ZoneLayerID = Convert.ToInt32(split[4]);
            ZoneDetailID = Convert.ToInt32(split[5]);
            ZoneExternalID = split[6];
        }

    }
}
