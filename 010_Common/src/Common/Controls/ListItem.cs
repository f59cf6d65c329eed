using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// One row of the select-item lists: name and details, an icon, whether it is checked, and the
	/// data the caller gets back. <see cref="MatchName"/> and <see cref="SearchString"/> take part in
	/// searches and matching beside the name.
	/// </summary>
	public class ListItem : BindableViewModel
	{
		int _ID;
		public int ID
		{
			get { return _ID; }
			set { _ID = value; OnPropertyChanged(); }
		}

		string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; OnPropertyChanged(); }
		}

		string _Detail;
		public string Detail
		{
			get { return _Detail; }
			set { _Detail = value; OnPropertyChanged(); }
		}

		string _VerticalDetail;
		/// <summary>
		/// A detail drawn under the name instead of beside it.
		/// </summary>
		public string VerticalDetail
		{
			get { return _VerticalDetail; }
			set { _VerticalDetail = value; OnPropertyChanged(); }
		}

		string _Image;
		public string Image
		{
			get { return _Image; }
			set { _Image = value; OnPropertyChanged(); }
		}

		Color _ImageTintColor = Color.Default;
		public Color ImageTintColor
		{
			get { return _ImageTintColor; }
			set { _ImageTintColor = value; OnPropertyChanged(); }
		}

		bool _Checked;
		public bool Checked
		{
			get { return _Checked; }
			set
			{
				if (_Checked == value)
					return;
				_Checked = value;
				OnPropertyChanged();
			}
		}

		bool _IsEnabled = true;
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set { _IsEnabled = value; OnPropertyChanged(); }
		}

		bool _Navigate;
		/// <summary>
		/// Whether choosing the row opens something (drawn with a disclosure arrow).
		/// </summary>
		public bool Navigate
		{
			get { return _Navigate; }
			set { _Navigate = value; OnPropertyChanged(); }
		}

		bool _ShowMoreButton;
		public bool ShowMoreButton
		{
			get { return _ShowMoreButton; }
			set { _ShowMoreButton = value; OnPropertyChanged(); }
		}

		string _AccessoryImage;
		public string AccessoryImage
		{
			get { return _AccessoryImage; }
			set { _AccessoryImage = value; OnPropertyChanged(); }
		}

		bool _ShowAccessory;
		public bool ShowAccessory
		{
			get { return _ShowAccessory; }
			set { _ShowAccessory = value; OnPropertyChanged(); }
		}

		FontAttributes _FontAttribute = FontAttributes.None;
		public FontAttributes FontAttribute
		{
			get { return _FontAttribute; }
			set { _FontAttribute = value; OnPropertyChanged(); }
		}

		public object Data { get; set; }

		/// <summary>
		/// A key the item is matched by when a selection is restored (names may repeat or be translated).
		/// </summary>
		public string MatchName { get; set; }

		/// <summary>
		/// More text a search finds the item by.
		/// </summary>
		public string SearchString { get; set; }

		/// <summary>
		/// Told when the row's more button is tapped.
		/// </summary>
		public Action<ListItem> MoreButtonClicked { get; set; }

		/// <summary>
		/// Why a disabled row can't be chosen (title and message), shown when it is tapped.
		/// </summary>
		public Func<(string title, string message)> DisabledMessageFunc { get; set; }

		public void InvokeMoreButtonClicked()
		{
			MoreButtonClicked?.Invoke(this);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
