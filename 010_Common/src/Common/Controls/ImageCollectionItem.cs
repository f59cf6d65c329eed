using Common.ViewModels;

namespace Common.Controls
{
	/// <summary>
	/// One image of an <see cref="ImageCollectionView"/>: where it loads from, whether it is
	/// selected, and the caller's data.
	/// </summary>
	public class ImageCollectionItem : BindableViewModel
	{
		public string Url { get; }
		public object Data { get; set; }

		bool _IsSelected;
		public bool IsSelected
		{
			get { return _IsSelected; }
			set
			{
				if (_IsSelected == value)
					return;
				_IsSelected = value;
				OnPropertyChanged();
			}
		}

		public ImageCollectionItem(string url)
		{
			Url = url;
		}
	}
}
