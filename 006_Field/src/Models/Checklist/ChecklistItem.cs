/*
 * Converts a single checklist item between the server view, the post payload used for queued and
 * recovered checklists, and the editable field model. Both From overloads rebuild PhotoShapes from
 * stored photo annotations, and ToPostChecklistItem turns the shapes back into annotations, so
 * drawn annotations survive a round trip through the post form. The view path carries no file
 * bytes and marks the item unchanged, while the post path keeps the bytes, the change flag and the
 * deletion flags.
 */
using Common.Models;
using Common.Models.Checklist;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using DataType = Common.Models.Checklist.ChecklistItemDataType;

namespace Field.Models.Checklist
{
	public class ChecklistItem : ChecklistItemBase
	{
		/// <summary>
		/// Null for items from the server view; read from the post payload and written back to it.
		/// </summary>
		public string BinaryStoreGuid { get; set; }

		[Obsolete("Should only be used for recovery!")]
		public int? FileUploadID { get; set; }

		public int? AreaFileRevisionID { get; set; }
		/// <summary>
		/// Photo bytes without drawn annotations, kept beside Data and sent unchanged in the post.
		/// </summary>
		public byte[] DataWithoutAnnotations { get; set; }
		/// <summary>
		/// Set from the server's OriginalURL, or from cached outbox and recovery photos by
		/// Checklist.UpdatePhotos.
		/// </summary>
		public string ImagePathWithoutAnnotations { get; set; }
		public ObservableCollection<BaseShape> PhotoShapes { get; set; }

		/// <summary>
		/// ListSelectionValues keep only the keys of the server's selections. PreviewValue and the
		/// original image URL come from the server, while Data, Filetype, Metadata and
		/// BinaryStoreGuid are left null.
		/// </summary>
		public static ChecklistItemBase From(ViewChecklistItem i)
		{
			var photoShapes = FieldChecklistUtilities.GetPhotoShapes(i.photoAnnotation);
			
			return new ChecklistItem
			{
				ID = i.ID,
				Key = i.Key,
				Value = i.Value,
				PreviewValue = i.PreviewValue,
				DateValue = i.DateValue.ToDateTime(),
				DateTimeValue = i.DateTimeValue.ToDateTime(),
				Comment = i.Comment,
				Guid = i.Guid,
				Data = null,
				FileName = i.FileName,
				Filetype = null,
				Metadata = null,
				DataTypeEnum = i.DataTypeEnum.ToShared(),
				ListSelectionValues = i.ListSelectionValues?.Select(x => x.Key)?.ToList(),
				IsDeletedDynamicInstance = false,
				DynamicInstanceID = i.DynamicInstanceID,
				SafetyCountValue = i.SafetyCountValue?.ToShared(),
				BinaryStoreGuid = null,
				AreaFileRevisionID = i.AreaFileRevisionID,
				IsChanged = false,
				CreationDate = i.CreationDate,
				CreationDisplayDate = i.CreationDisplayDate,
				ImagePathWithoutAnnotations = i.OriginalURL,
				PhotoShapes = new ObservableCollection<BaseShape>(photoShapes)
			};
		}

		/// <summary>
		/// PreviewValue is always null here; the checklist lays it over the item later from cached
		/// photos when a photo with a matching Guid exists.
		/// </summary>
		public static ChecklistItemBase From(PostChecklistItem i)
		{
			var photoShapes = FieldChecklistUtilities.GetPhotoShapes(i.PhotoAnnotations);

			return new ChecklistItem
			{
				ID = i.ID,
				Key = i.Key,
				Value = i.Value,
				PreviewValue = null,
				DateValue = i.DateValue.ToDateTime(),
				DateTimeValue = i.DateTimeValue.ToDateTime(),
				Comment = i.Comment,
				Data = i.Data,
				DataWithoutAnnotations = i.DataWithoutAnnotations,
				Guid = i.Guid,
				FileName = i.Filename,
				Filetype = i.Filetype,
				Metadata = i.Metadata?.Select(x => new Common.Models.Checklist.KeyValue { Key = x.Key, Value = x.Value }).ToList(),
				DataTypeEnum = i.DataTypeEnum.ToShared(),
				IsDeletedDynamicInstance = i.IsDeletedDynamicInstance,
				IsChanged = i.IsChanged,
				ListSelectionValues = i.ListSelectionValues,
				DynamicInstanceID = i.DynamicInstanceID,
				SafetyCountValue = i.SafetyCountValue?.ToShared(),
				BinaryStoreGuid = i.BinaryStoreGuid,
				AreaFileRevisionID = i.AreaFileRevisionID,
				IsDeletedAttachment = i.IsDeletedAttachment,
				PhotoShapes = new ObservableCollection<BaseShape>(photoShapes)
			};
		}

		/// <summary>
		/// The shared data type is converted once and sent both as the int DataType and as
		/// DataTypeEnum. Dates are reduced to the post's simple date forms, and metadata is copied
		/// into KeyValueShared pairs, with null metadata staying null.
		/// </summary>
		public PostChecklistItem ToPostChecklistItem()
		{
			var postType = DataTypeEnum.ToPost();
			List<PhotoAnnotation> photoAnnotations = FieldChecklistUtilities.GetAnnotations(this.PhotoShapes);
			
			return new PostChecklistItem
			{
				ID = ID,
				Key = Key,
				Value = Value,
				DateValue = DateValue.ToSimpleDate(),
				DateTimeValue = DateTimeValue.ToSimpleDateTime(),
				Comment = Comment,
				DataType = (int)postType,
				Data = Data,
				DataWithoutAnnotations = DataWithoutAnnotations,
				PhotoAnnotations = photoAnnotations,
				Guid = Guid,
				Filename = FileName,
				Filetype = Filetype,
				Metadata = Metadata?.Select(x => new KeyValueShared { Key = x.Key, Value = x.Value }).ToList(),
				DataTypeEnum = postType,
				IsDeletedDynamicInstance = IsDeletedDynamicInstance,
				IsChanged = IsChanged,
				BinaryStoreGuid = BinaryStoreGuid,
				ListSelectionValues = ListSelectionValues,
				DynamicInstanceID = DynamicInstanceID,
				SafetyCountValue = SafetyCountValue?.ToPost(),
				AreaFileRevisionID = AreaFileRevisionID,
				IsDeletedAttachment = IsDeletedAttachment
			};
		}
	}
}
