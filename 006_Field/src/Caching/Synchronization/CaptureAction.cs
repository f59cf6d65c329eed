/*
 * Uploads a photo or 360-photo capture point as a queued sync action. The constructor copies the
 * point's identity, project, location and already-remote photos into the action. Process runs
 * Commit, which uploads each item's local file, then posts the point, then stores the server's
 * result in the project's capture list cache. After that it raises the success or failure event.
 */
namespace Field.Caching.Synchronization
{
	using Common.Utilities;
	using Field.Service;
	using Field.Utilities;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;

	public class CaptureAction : FieldSyncAction<APP_PostCaptureLocationPoint, CaptureAuxiliaryData>
	{
		/// <summary>
		/// Only `CaptureTypeEnum.Photo` gets the album message; every other type gets the 360-photo
		/// message.
		/// </summary>
		public override string ProcessingMessage => CaptureType == CaptureTypeEnum.Photo ? L.T("This photo album can be accessed once it has been sent.") : L.T("This 360 photo can be accessed once it has been sent.");
		[SQLite.IgnoreAttribute]
		public APP_CaptureCompactItem ActionResultItem { get; set; }
		public CaptureTypeEnum CaptureType { get; set; }
		[SQLite.IgnoreAttribute]
		public CaptureTypeEnum Type => CaptureType == default(CaptureTypeEnum) ? Data.Items.First().Type : CaptureType;

		public CaptureAction()
		{

		}

		public CaptureAction(int projectID, APP_PostCaptureLocationPoint postItem, CaptureTypeEnum captureType, List<CapturePhotoFile> capturePhotoFiles)
		{
			Data = postItem;
			ObjectID = postItem.ID;
			ObjectGuid = postItem.Guid;
			ProjectID = projectID;
			CaptureType = captureType;

			// Only photos already on the server are kept; a null list leaves `CapturePhotos` null.
			AuxiliaryData = new CaptureAuxiliaryData
			{
				CapturePhotos = capturePhotoFiles?.Where(photo => photo.IsRemoteFile).Select(CaptureAuxiliaryData.Photo.FromCapturePhotoFile).ToList()
			};
			SetLocation(postItem.Location);
		}

		/// <summary>
		/// Any exception from Commit, including a service failure, goes to the failed event, and
		/// the app rater is told only after success.
		/// </summary>
		public override async void Process()
		{
			try
			{
				await Commit();
				DispatchProcessSucceededEvent();
				CalbedexUtil.AppRater.RegistrationSent();
			}
			catch (Exception ex)
			{
				DispatchProcessFailedEvent(ex);
			}
		}

		private async Task Commit()
		{
			var service = GetFieldService(180);
			// The post items are rebuilt from the binary items and mapped to their local file
			// paths; `ToDictionary` throws if two binary items share a post object.
			Dictionary<APP_PostCaptureItem, string> dict = GetBinaryItems<APP_PostCaptureItem>().ToDictionary(x => x.PostObject, y => y.LocalFilePath);
			Data.Items = dict.Keys.ToList();

			await CommitAttachments(service, Data.Items,
				(item) => File.ReadAllBytes(dict[item]),
				(item) => "jpg",
				(item, binaryStoreGuid) =>
				{
					item.BinaryStoreGuid = binaryStoreGuid;
					// Clearing the bytes after upload makes the point posted below carry only the
					// binary store reference.
					item.ImageBytes = null;
				}
			);

			var response = await service.CommitCaptureLocationPoint2Async(Data);
			ActionResultItem = response.Value;

			ProjectCache.Instance.GetCaptureListCache(ProjectID).UpdateItem(ActionResultItem);
		}
	}
}
