/*
 * Fills a room landing-page object from a split QR string, reading each field by its fixed
 * position.
 */
using System;
namespace Field.Models
{
    public class RoomLandingPageQRObject : LandingPageQRObject
    {
        public int BuildingBaseID;
        public String RoomExternalID;
        public String RoomDisplayName;

        public RoomLandingPageQRObject(string[] split)
        {
            // Index 2 is not read, and int.Parse throws on non-numeric text.
            ProjectID = int.Parse(split[1]);
            BuildingBaseID = int.Parse(split[3]);
            RoomExternalID = split[4];
            RoomDisplayName = split[5];
        }
    }
}
