/*
 * Queues a control plan registration and sends it later. The constructor copies the registration,
 * its item IDs, the planned item, the images and the location into fields that persist with the
 * action. Process uploads every photo that still holds bytes, swaps those bytes for the returned
 * binary store GUID, and then commits the registration. Success or failure is reported only
 * through the dispatch events. ControlPlanAuxiliaryData travels with the action and converts its
 * images to and from DocumentFile.
 */
using System;
using Field.Service;
using System.Collections.Generic;
using Common.Utilities;
using Field.Utilities;
using Common.Models;
using Field.ModuleFileStore.Utilities;
using Xamarin.Forms;
using System.Runtime.Serialization;
using System.Linq;
using RalsaRo.Util;
using System.IO;

namespace Field.Caching.Synchronization
{
	public class ControlPlanRegistrationAction : FieldSyncAction<APP_PostControlPlanRegistration, ControlPlanAuxiliaryData>
	{
		public string ItemIDs { get; set; }
		public string Detail { get; set; }
		public string Name { get; set; }
		public int ControlPlanID { get; set; }
		public string PlannedID { get; set; }
		public bool IsCreatedFromPlanned2D3DRegistration { get; set; }

		public override string ProcessingMessage => L.T("This registration can be accessed once it has been sent.");

		public ControlPlanRegistrationAction()
		{

		}

		public ControlPlanRegistrationAction(APP_PostControlPlanRegistration registration, int controlPlanID, PlannedItem plannedItem, int projectID, List<DocumentFile> auxFiles, List<string> zones, bool isCreatedFromPlanned2D3DRegistration)
		{
			Data = registration;
			ObjectID = registration.ID;
			ObjectGuid = registration.Guid;
			ProjectID = projectID;
			// Item IDs are stored as a single string. HasItemID and GetItemsIDs read that string
			// back through the same ControlPlanUtilities helpers, so all three must agree on the
			// format.
			ItemIDs = ControlPlanUtilities.GetStringItemIDs(registration.ItemIDs);
			ControlPlanID = controlPlanID;
			// plannedItem may be null, and PlannedID is then null too.
			PlannedID = plannedItem?.ID;
			IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration;
			// Assigning AuxiliaryData goes through the base setter, which also writes
			// SerializedAuxiliaryData. auxFiles must not be null, because Select is called on it.
			AuxiliaryData = new ControlPlanAuxiliaryData
			{
				Images = auxFiles.Select(x => ControlPlanAuxiliaryData.Image.FromDocumentFile(x)).ToList(),
				PlannedItem = plannedItem
			};

			// If registration.Location is null, the location fields keep their defaults. Zones are
			// joined with "|?" only when a location is present.
			SetLocation(registration.Location, zones);
		}

		public bool HasItemID(int itemID)
		{
			return ControlPlanUtilities.HasItemID(ItemIDs, itemID);
		}

		public List<int> GetItemsIDs()
		{
			return ControlPlanUtilities.GetItemIDs(ItemIDs);
		}

		/// <summary>
		/// This is async void, so no caller awaits it. Every failure from the uploads or the commit
		/// is caught below and turned into the failed event.
		/// </summary>
		public async override void Process()
		{
			try
			{
				// Requests the service client with a 180 second timeout.
				var service = GetFieldService(180);

				// Only photos whose Data is non-null and non-empty are uploaded. A photo cleared
				// by the callback below is skipped if Process runs again after a failed commit.
				var images = Data.Photos.Where(p => p.Data != null && p.Data.Any());
				// Path.GetExtension returns the extension with its dot. CommitAttachments trims
				// that dot before building the upload file name.
				await CommitAttachments(service, images, (image) => image.Data, (image) => Path.GetExtension(image.FileName), (image, binaryStoreGuid) =>
				{
					// The photo keeps the GUID of its uploaded binary. Its bytes are dropped so
					// they are not uploaded a second time.
					image.BinaryStoreGuid = binaryStoreGuid;
					image.Data = null;
				});

				// Runs only after CommitAttachments has completed for all selected photos.
				await service.CommitControlPlanRegistrationAsync(Data);

				DispatchProcessSucceededEvent();
				CalbedexUtil.AppRater.RegistrationSent();
			}
			catch (Exception ex)
			{
				DispatchProcessFailedEvent(ex);
			}
		}
	}

	public class ControlPlanAuxiliaryData
	{
		[DataMember(IsRequired = false)]
		public PlannedItem PlannedItem { get; set; }
		public List<Image> Images { get; set; }

		public ControlPlanAuxiliaryData()
		{

		}

		/// <summary>
		/// Never returns null. It returns an empty list when Images is null or empty.
		/// </summary>
		public List<DocumentFile> GetImages()
		{
			var images = new List<DocumentFile>();
			if (Images?.Any() == true)
			{
				images = Images.Select(x => Image.ToDocumentFile(x)).ToList();
			}
			return images;
		}

		public class Image
		{
			public string Caption { get; set; }
			public string Url { get; set; }
			public string Thumbnail { get; set; }
			public string Guid { get; set; }
			public int? UploadID { get; set; }
			[DataMember(IsRequired = false)]
			public int? AreaFileRevisionID { get; set; }
			public bool IsDeletable { get; set; }

			public Image()
			{

			}

			/// <summary>
			/// UploadID and AreaFileRevisionID are filled only when d.Data is a
			/// FileStoreAttachment. Otherwise both stay null.
			/// </summary>
			public static Image FromDocumentFile(DocumentFile d)
			{
				return new Image
				{
					Caption = d.Caption,
					Url = Common.Caching.DataCache.Instance.RemoveAuthFromUrl(d.OriginalPath),
					Thumbnail = d.ThumbnailPath,
					Guid = d.Guid,
					UploadID = (d.Data as FileStoreAttachment)?.UploadID,
					AreaFileRevisionID = (d.Data as FileStoreAttachment)?.AreaFileRevisionID,
					IsDeletable = d.IsDeletable
				};
			}

			public static DocumentFile ToDocumentFile(Image image)
			{
				// An image counts as a file store file if either ID is set. Only such images get
				// the gray file store overlay.
				bool isFileStoreFile = image.AreaFileRevisionID.HasValue || image.UploadID.HasValue;

				return new DocumentFile
				{
					Caption = image.Caption,
					OriginalPath = FieldUtilities.GetURL(image.Url),
					ThumbnailPath = image.Thumbnail,
					Data = FileStoreAttachment.From(image.AreaFileRevisionID, image.UploadID),
					OverlayImage = isFileStoreFile ? "FileStoreGray.png" : null,
					Guid = image.Guid,
					IsDeletable = image.IsDeletable
				};
			}
		}
	}
}
