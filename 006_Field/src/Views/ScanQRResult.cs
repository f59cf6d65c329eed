/*
 * Parses scanned QR text of the form id|name|date into a drawing ID, a name and an unparsed date
 * string.
 */
using Field.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Field.Utilities;

namespace Field.Views
{
    public class ScanQRResult
    {
        public int DrawingID;
        public string DrawingName;
        public string LastModifiedDate;

        public static bool TryParse(string qrText, out ScanQRResult result)
        {
            try
            {
                // Any failure returns false with a null result, such as null text, fewer than
                // three parts or a non-integer first part. Parts past the third are ignored.
                // Example: "42|Level 2|x" gives ID 42.
                string[] parts = qrText.Split('|');
                result = new ScanQRResult
                {
                    DrawingID = int.Parse(parts[0]),
                    DrawingName = parts[1],
                    LastModifiedDate = parts[2],
                };
            }
            catch (Exception e)
            {
                result = null;
                return false;
            }
            return true;
        }
    }
}
