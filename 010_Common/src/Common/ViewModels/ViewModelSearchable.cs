using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Caching;
using Common.Models;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of a list that can be searched, filtered and ordered. The list is set either as
	/// plain items or as named groups (SetCollectionFromList); the page binds to SearchedItems,
	/// which holds what passes the search text and the filter, in the chosen order.
	/// </summary>
	public class ViewModelSearchable<T> : ViewModelBase
	{
		/// <summary>
		/// A named group of items, shown under its name as header.
		/// </summary>
		public class ItemGroup : List<T>
		{
			public string Name { get; set; }

			public ItemGroup()
			{
			}

			public ItemGroup(IEnumerable<T> items) : base(items ?? Enumerable.Empty<T>())
			{
			}
		}

		public enum SortDirection
		{
			Ascending,
			Descending,
		}

		#region Source lists

		ObservableCollection<T> _UngroupedItems;
		/// <summary>
		/// The plain list; setting one shows it (not grouped) and searches it again.
		/// </summary>
		public ObservableCollection<T> UngroupedItems
		{
			get { return _UngroupedItems; }
			set
			{
				_UngroupedItems = value;
				OnPropertyChanged();
				if (value != null)
				{
					GroupItems = false;
				}
				PerformFilter();
			}
		}

		ObservableCollection<ItemGroup> _GroupedItems;
		/// <summary>
		/// The groups; setting them shows them (grouped) and searches them again.
		/// </summary>
		public ObservableCollection<ItemGroup> GroupedItems
		{
			get { return _GroupedItems; }
			set
			{
				_GroupedItems = value;
				OnPropertyChanged();
				if (value != null)
				{
					GroupItems = true;
				}
				PerformFilter();
			}
		}

		bool _GroupItems;
		/// <summary>
		/// True when the list is shown in groups (GroupedItems), false for plain items (UngroupedItems).
		/// </summary>
		public bool GroupItems
		{
			get { return _GroupItems; }
			set
			{
				_GroupItems = value;
				OnPropertyChanged();
			}
		}

		#endregion

		#region Searched lists

		List<T> _SearchedUngroupedItems;
		public List<T> SearchedUngroupedItems
		{
			get { return _SearchedUngroupedItems; }
			private set
			{
				_SearchedUngroupedItems = value;
				OnPropertyChanged();
			}
		}

		List<ItemGroup> _SearchedGroupedItems;
		public List<ItemGroup> SearchedGroupedItems
		{
			get { return _SearchedGroupedItems; }
			private set
			{
				_SearchedGroupedItems = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// What the list shows: the searched groups or the searched items.
		/// </summary>
		public IEnumerable SearchedItems => GroupItems ? (IEnumerable)SearchedGroupedItems : SearchedUngroupedItems;

		#endregion

		#region Search, filter and order

		/// <summary>
		/// The last search text (null or empty: no search).
		/// </summary>
		public string SearchText { get; private set; }

		IFilter _Filter;
		/// <summary>
		/// The filter the items are passed through; items are tested with it when it is an
		/// IItemFilter of the item type.
		/// </summary>
		public IFilter Filter
		{
			get { return _Filter; }
			set
			{
				_Filter = value;
				OnPropertyChanged();
				PerformFilter();
			}
		}

		SortType _OrderBy = SortType.None;
		public SortType OrderBy
		{
			get { return _OrderBy; }
			set
			{
				_OrderBy = value;
				OnPropertyChanged();
			}
		}

		SortDirection _OrderDirection = SortDirection.Ascending;
		public SortDirection OrderDirection
		{
			get { return _OrderDirection; }
			set
			{
				_OrderDirection = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Sets the order and orders the shown list again.
		/// </summary>
		public void SetOrderBy(SortType orderBy)
		{
			OrderBy = orderBy;
			PerformFilter();
		}

		/// <summary>
		/// Shows the given items as a plain list.
		/// </summary>
		public void SetCollectionFromList(IEnumerable<T> items)
		{
			_GroupedItems = null;
			UngroupedItems = new ObservableCollection<T>(items ?? Enumerable.Empty<T>());
		}

		/// <summary>
		/// Shows the given groups.
		/// </summary>
		public void SetCollectionFromList(IEnumerable<ItemGroup> groups)
		{
			_UngroupedItems = null;
			GroupedItems = new ObservableCollection<ItemGroup>(groups ?? Enumerable.Empty<ItemGroup>());
		}

		/// <summary>
		/// Keeps the items whose texts contain every word of the search text, then filters and
		/// orders them.
		/// </summary>
		public void PerformSearch(string searchText)
		{
			SearchText = searchText;
			PerformFilter();
		}

		/// <summary>
		/// Builds the searched lists again from the source lists with the current search text,
		/// filter and order.
		/// </summary>
		public void PerformFilter()
		{
			if (GroupItems)
			{
				SearchedGroupedItems = GroupedItems?
					.Select(group => new ItemGroup(Sort(group.Where(Include))) { Name = group.Name })
					.Where(group => group.Any() || string.IsNullOrEmpty(SearchText))
					.ToList();
				SearchedUngroupedItems = null;
			}
			else
			{
				SearchedUngroupedItems = UngroupedItems == null ? null : Sort(UngroupedItems.Where(Include)).ToList();
				SearchedGroupedItems = null;
			}
			OnPropertyChanged(nameof(SearchedItems));
		}

		bool Include(T item)
		{
			if (!string.IsNullOrWhiteSpace(SearchText) && !IncludeItem(SearchText, item))
			{
				return false;
			}
			if (Filter is IItemFilter<T> itemFilter && !itemFilter.IncludeItem(item))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Whether an item matches the search text; by default its order text contains every word.
		/// </summary>
		protected virtual bool IncludeItem(string searchString, T item)
		{
			var text = GetOrderByString(item) ?? "";
			return searchString
				.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.All(word => text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}

		/// <summary>
		/// The text the item is ordered (and by default searched) by.
		/// </summary>
		protected virtual string GetOrderByString(T item)
		{
			return item?.ToString();
		}

		/// <summary>
		/// The date the item is ordered by for the date orders.
		/// </summary>
		protected virtual DateTime? GetOrderByDate(T item)
		{
			return null;
		}

		/// <summary>
		/// Deadline and last change the item is ordered by for the deadline orders.
		/// </summary>
		protected virtual (DateTime? deadline, DateTime modified) GetOrderByDeadline(T item)
		{
			return (null, GetOrderByDate(item) ?? DateTime.MinValue);
		}

		IEnumerable<T> Sort(IEnumerable<T> items)
		{
			switch (OrderBy)
			{
				case SortType.Revert:
					return items.Reverse();

				case SortType.Default:
				case SortType.Name:
				case SortType.Alphabetical:
				case SortType.Ascending:
					return items.OrderBy(GetOrderByString, StringComparer.CurrentCultureIgnoreCase);

				case SortType.Descending:
					return items.OrderByDescending(GetOrderByString, StringComparer.CurrentCultureIgnoreCase);

				case SortType.Ordinal:
					return items.OrderBy(GetOrderByString, StringComparer.Ordinal);

				case SortType.NumberMarkup:
				case SortType.Checklists:
					return items.OrderBy(item => PadNumbers(GetOrderByString(item)), StringComparer.CurrentCultureIgnoreCase);

				case SortType.Date:
				case SortType.CreatedDate:
				case SortType.EditedDate:
				case SortType.Modified:
				case SortType.TaskModified:
				case SortType.ByLastModified:
					return OrderDirection == SortDirection.Descending
						? items.OrderByDescending(GetOrderByDate)
						: items.OrderBy(GetOrderByDate);

				case SortType.DateDescending:
					return items.OrderByDescending(GetOrderByDate);

				case SortType.TaskDeadline:
				case SortType.ByDeadLine:
					return items
						.Select(item => (item, order: GetOrderByDeadline(item)))
						.OrderBy(x => x.order.deadline == null)
						.ThenBy(x => x.order.deadline)
						.ThenByDescending(x => x.order.modified)
						.Select(x => x.item);

				default:
					return items;
			}
		}

		static string PadNumbers(string text)
		{
			return text == null ? "" : Regex.Replace(text, @"\d+", m => m.Value.PadLeft(10, '0'));
		}

		#endregion

		/// <summary>
		/// Number of items the list shows now (after search and filter).
		/// </summary>
		public int GetItemCount()
		{
			return GroupItems
				? SearchedGroupedItems?.Sum(group => group.Count) ?? 0
				: SearchedUngroupedItems?.Count ?? 0;
		}

		/// <summary>
		/// Takes an item out of the list (and out of its group).
		/// </summary>
		public void RemoveItem(T item)
		{
			UngroupedItems?.Remove(item);
			if (GroupedItems != null)
			{
				foreach (var group in GroupedItems)
				{
					group.Remove(item);
				}
			}
			PerformFilter();
			NoData = GetItemCount() == 0;
		}

		/// <summary>
		/// Runs the action on every item of the list (in every group).
		/// </summary>
		public void UpdateItems(Action<T> action)
		{
			var items = GroupItems
				? GroupedItems?.SelectMany(group => group) ?? Enumerable.Empty<T>()
				: UngroupedItems ?? Enumerable.Empty<T>();
			foreach (var item in items.ToList())
			{
				action(item);
			}
		}

		/// <summary>
		/// Drops the groups that have no items left.
		/// </summary>
		protected void RemoveEmptyGroups()
		{
			if (GroupedItems != null)
			{
				foreach (var group in GroupedItems.Where(group => !group.Any()).ToList())
				{
					GroupedItems.Remove(group);
				}
			}
			PerformFilter();
		}

		/// <summary>
		/// Shows the no-data text (or, for a paged list, the empty-group state) only when the list
		/// has no item: NoData follows the shown item count, then the cache's state decides the
		/// texts and the busy state.
		/// </summary>
		public void UpdateNoDataWithDefaultBehaviour(ICache cache, string noDataMessage = null, string noDataDescription = null, bool allowToasts = false)
		{
			NoData = GetItemCount() == 0;
			UpdateNoData(cache, false, noDataMessage, noDataDescription, allowToasts);
		}

		/// <summary>
		/// Sets NoData and its texts without touching the busy state.
		/// </summary>
		public void UpdateNoData(bool noData, string noDataText = null, string noDataDetail = null)
		{
			UpdateNoData(noDataText, noDataDetail, noData);
		}
	}
}
