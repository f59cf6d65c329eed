/*
 * Landing-page QR payload for a 3D element: the project comes from segment 1, and the building
 * base, unique ID and name from segments 3 to 5. int.Parse throws on non-numeric IDs.
 */
using Common.Utilities;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.Models
{
    public class ElementGroupLandingPageQRObject : LandingPageQRObject
    {
        public int BuildingBaseID;
        public string ElementUniqueID;
        public string ElementName;

        public ElementGroupLandingPageQRObject(string[] split)
        {
            ProjectID = int.Parse(split[1]);
            BuildingBaseID = int.Parse(split[3]);
            ElementUniqueID = split[4];
            ElementName = split[5];
        }
    }
}
