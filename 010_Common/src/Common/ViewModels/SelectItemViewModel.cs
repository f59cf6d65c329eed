using System;
using Common.Controls;
using Common.Utilities;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the select-item pages and popups: a searchable list of ListItems, searched by
	/// their search text or name and ordered by name.
	/// </summary>
	public class SelectItemViewModel : ViewModelSearchable<ListItem>
	{
		bool _IsPullToRefreshEnabled;
		public bool IsPullToRefreshEnabled
		{
			get { return _IsPullToRefreshEnabled; }
			set
			{
				_IsPullToRefreshEnabled = value;
				OnPropertyChanged();
			}
		}

		string _TableFooterText;
		/// <summary>
		/// Text under the list (e.g. when the data was last updated).
		/// </summary>
		public string TableFooterText
		{
			get { return _TableFooterText; }
			set
			{
				_TableFooterText = value;
				OnPropertyChanged();
			}
		}

		protected override bool IncludeItem(string searchString, ListItem item)
		{
			var text = string.IsNullOrEmpty(item?.SearchString) ? $"{item?.Name} {item?.Detail}" : item.SearchString;
			return CalbedexUtil.ContainsWords(searchString, new[] { text });
		}

		protected override string GetOrderByString(ListItem item)
		{
			return item?.Name;
		}
	}
}
