/*
 * Turns a scanned QR string into a payload object, then maps that payload to the page that shows
 * it. A first segment of LandingPage picks a room, zone or 3D-element payload by the type name in
 * segment 2. Any other string is tried as a drawing URL. GetQRLandingPage builds the matching
 * page, flagged as opened by QR code, and returns null for drawing payloads and anything else.
 */
using System;
using Field.Views;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Models
{
    public class GenericQRParser
    {
        private const string UNIQUE_SEPARATOR = "|?";

        private const string LANDING_PAGE = "LandingPage";

        public static object ParseQR(string qrValue)
        {
            // Empty segments are dropped, so an empty field shifts every later index that the
            // payload constructors read.
            var split = qrValue.Split(new string[] { UNIQUE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

            if (split[0] == LANDING_PAGE)
            {
                // An unknown type name makes Enum.Parse throw. A parsed type with no case below
                // falls through to the drawing-URL check.
                var type = (QrCodeType)Enum.Parse(typeof(QrCodeType), split[2]);
                switch (type)
                {
                    case QrCodeType.Room:

                        return new RoomLandingPageQRObject(split);

                    case QrCodeType.Zone:

                        return new ZoneLandingPageQRObject(split);

                    case QrCodeType.Element3D:

                        return new ElementGroupLandingPageQRObject(split);

                }
            }

            return DrawingQRObject.Parse(qrValue);
        }

        public static Page GetQRLandingPage(object qrObject)
        {
            Page page = null;
            if (qrObject is RoomLandingPageQRObject roomlandingqr)
            {
                page = new RoomLandingPage(roomlandingqr.BuildingBaseID, roomlandingqr.RoomExternalID, roomlandingqr.RoomDisplayName, openedWithQRCode: true);

            }
            else if (qrObject is ZoneLandingPageQRObject zonelandingqr)
            {
                page = new ZoneLandingPage(zonelandingqr.ZoneName, openedWithQRCode: true);
            }
            else if (qrObject is ElementGroupLandingPageQRObject elementlandingqr)
            {
                page = new Element3DLandingPage(elementlandingqr.BuildingBaseID, elementlandingqr.ElementUniqueID, elementlandingqr.ElementName, openedWithQRCode: true);
            }

            return page;
        }
    }
}
