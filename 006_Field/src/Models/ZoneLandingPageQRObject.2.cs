/*
 * Builds a zone landing-page object from a split QR string, reading the project ID at index 1 and
 * the zone name at index 3.
 */
using System;
namespace Field.Models
{
    public class ZoneLandingPageQRObject : LandingPageQRObject
    {
        public String ZoneName;
        public ZoneLandingPageQRObject(string[] split)
        {
            ProjectID = int.Parse(split[1]);
            ZoneName = split[3];
        }
    }
}
