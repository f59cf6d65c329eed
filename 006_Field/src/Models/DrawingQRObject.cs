/*
 * Wraps a scanned QR string as a drawing-check URL if it is a valid URL; otherwise Parse returns
 * null, also when validation throws.
 */
using System;
using Common.Utilities;

namespace Field.Models
{
	public class DrawingQRObject
	{
        public string DrawingCheckURL;

		public static DrawingQRObject Parse(string qrString)
        {
			DrawingQRObject drawingQr = null;
			try
			{
				if (UrlUtilities.IsValidUrl(qrString))
				{
					drawingQr = new DrawingQRObject
					{
                        DrawingCheckURL = qrString
					};
				}
			}
			catch (Exception)
			{
			}
			return drawingQr;
		}
	}
}
