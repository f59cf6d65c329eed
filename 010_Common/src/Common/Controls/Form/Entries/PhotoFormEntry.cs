using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A strip of photos bound to a collection of the view model, with buttons to add more through
	/// the <see cref="PhotoManagerBase"/> and a menu on each photo to delete it.
	/// </summary>
	public class PhotoFormEntry : FormEntry<ObservableCollection<DocumentFile>>
	{
		readonly Page Page;
		readonly PhotoManagerBase PhotoManager;

		public string SecondaryLabel { get; set; } = L.T("Photo library");
		public string SecondaryIcon { get; set; } = "Photos";

		/// <summary>
		/// The camera button.
		/// </summary>
		public Action AddFromCamera { get; set; }

		/// <summary>
		/// The library button (false) or a tap on the strip (true, which offers every source).
		/// </summary>
		public Action<bool> AddImage { get; set; }

		public Action<DocumentFile> PhotoClicked { get; set; }

		/// <summary>
		/// Told of each photo the user deleted, after it left the collection.
		/// </summary>
		public Action<DocumentFile> ItemDeleted { get; set; }

		public PhotoFormEntry(Page page, PhotoManagerBase photoManager, BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
			Page = page;
			PhotoManager = photoManager ?? new PhotoManagerBase();
			Label = L.T("Take photo");
			AddFromCamera = () => PickPhotos();
			AddImage = showAllSources => { if (showAllSources) ShowSources(); else PickPhotos(); };
		}

		void PickPhotos()
		{
			if (IsReadOnly)
				return;
			PhotoManager.PickPhotos(Value?.Count ?? 0, AddPhotos);
		}

		async void ShowSources()
		{
			if (IsReadOnly)
				return;

			var library = new ActionSheetItem(SecondaryLabel, SecondaryIcon);
			var items = new List<ActionSheetItem> { library };
			var additional = PhotoManager.GetAdditionalActions();
			if (additional != null)
				items.AddRange(additional);

			var result = await ActionSheet.Show(items);
			if (result == null)
				return;
			if (result == library)
				PickPhotos();
			else
				PhotoManager.AdditionalActionClicked?.Invoke(result, AddPhotos, AddPhotos);
		}

		/// <summary>
		/// Adds the photos that still fit under the manager's maximum, in a new collection (the view
		/// model's setter sees the change and saves the photos for recovery).
		/// </summary>
		public void AddPhotos(List<DocumentFile> photos)
		{
			if (photos == null || photos.Count == 0)
				return;

			var collection = new ObservableCollection<DocumentFile>(Value ?? Enumerable.Empty<DocumentFile>());
			foreach (var photo in photos.Take(PhotoManager.RemainingCount(collection.Count)))
				collection.Add(photo);
			Value = collection;
		}

		/// <summary>
		/// Removes the photo (a new collection, as AddPhotos) and tells <see cref="ItemDeleted"/>.
		/// </summary>
		public void DeletePhoto(DocumentFile photo)
		{
			if (Value == null || !Value.Contains(photo))
				return;
			Value = new ObservableCollection<DocumentFile>(Value.Where(p => p != photo));
			ItemDeleted?.Invoke(photo);
		}

		public Task Image_LongPressed(DocumentFile photo)
		{
			return More_Tapped(photo);
		}

		/// <summary>
		/// The photo's menu: delete, when the entry may be changed and the photo may be deleted.
		/// </summary>
		public async Task More_Tapped(DocumentFile photo)
		{
			if (IsReadOnly || photo == null || !photo.IsDeletable)
				return;

			var delete = new ActionSheetItem(L.T("Delete"), "Trash.png");
			if (await ActionSheet.Show(new List<ActionSheetItem> { delete }) == delete)
				DeletePhoto(photo);
		}
	}
}
