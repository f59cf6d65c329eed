/*
 * Stores the capture photos that are already on the server with the action, and converts them to
 * and from `CapturePhotoFile`.
 */
namespace Field.Caching.Synchronization
{
	using Common.Caching;
	using Field.Service;
	using Field.Utilities;
	using System;
	using System.Collections.Generic;

	public class CaptureAuxiliaryData
	{
		public List<Photo> CapturePhotos { get; set; }

		public class Photo
		{
			public string Guid { get; set; }
			public int ID { get; set; }
			public CaptureTypeEnum Type { get; set; }
			public string ImageURL { get; set; }
			public string ThumbnailURL { get; set; }
			public DateTime CreationDateUTC { get; set; }

			/// <summary>
			/// Auth is removed from the image URL but the thumbnail URL is copied unchanged.
			/// ToCapturePhotoFile rebuilds the image URL through `FieldUtilities.GetURL`, so a
			/// round trip need not return the original image URL.
			/// </summary>
			public static Photo FromCapturePhotoFile(CapturePhotoFile capturePhotoFile)
			{
				return new Photo
				{
					Guid = capturePhotoFile.Guid,
					ID = capturePhotoFile.ID,
					Type = capturePhotoFile.Type,
					ImageURL = DataCache.Instance.RemoveAuthFromUrl(capturePhotoFile.ImageURL),
					ThumbnailURL = capturePhotoFile.ThumbnailURL,
					CreationDateUTC = capturePhotoFile.CreationDate
				};
			}

			public CapturePhotoFile ToCapturePhotoFile()
			{
				return new CapturePhotoFile
				{
					Guid = Guid,
					ID = ID,
					Type = Type,
					ImageURL = FieldUtilities.GetURL(ImageURL),
					ThumbnailURL = ThumbnailURL,
					CreationDate = CreationDateUTC
				};
			}
		}
	}
}
