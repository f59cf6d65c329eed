using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the gallery page: the images and the one shown now.
	/// </summary>
	public class GalleryViewModel : ViewModelBase
	{
		public ObservableCollection<GalleryItem> Items { get; }

		GalleryItem _CurrentItem;
		public GalleryItem CurrentItem
		{
			get { return _CurrentItem; }
			set
			{
				_CurrentItem = value;
				OnPropertyChanged();
				PageTitle = value?.Title;
				OnPropertyChanged(nameof(PositionText));
			}
		}

		/// <summary>
		/// "n / count" of the image shown (empty for a single image).
		/// </summary>
		public string PositionText => Items.Count > 1 && CurrentItem != null ? $"{Items.IndexOf(CurrentItem) + 1} / {Items.Count}" : "";

		/// <summary>
		/// Shows the items, starting at the one whose URL is <paramref name="currentURL"/> (the first
		/// when none matches).
		/// </summary>
		public GalleryViewModel(string currentURL, IEnumerable<GalleryItem> items)
		{
			Items = new ObservableCollection<GalleryItem>((items ?? Enumerable.Empty<GalleryItem>()).Where(item => item != null));
			CurrentItem = Items.FirstOrDefault(item => item.ImageURL == currentURL) ?? Items.FirstOrDefault();
		}

		/// <summary>
		/// Takes an item out; when it was the one shown, the next (or else the previous) is shown.
		/// </summary>
		public void RemoveItem(GalleryItem item)
		{
			var index = Items.IndexOf(item);
			if (index < 0)
			{
				return;
			}
			Items.RemoveAt(index);
			if (CurrentItem == item)
			{
				CurrentItem = Items.Count == 0 ? null : Items[System.Math.Min(index, Items.Count - 1)];
			}
			OnPropertyChanged(nameof(PositionText));
		}
	}
}
