/*
 * Keeps a selection of items for a popup that can list choices or include everything. Subclasses
 * supply the displayed list items and a string ID, and selection checks and removals compare by
 * that ID. IncludeAll and ShowList are kept opposite, and an emptied selection can become null
 * when AllowNone is false.
 */
using System.Collections.Generic;
using System.Linq;

using Common.ViewModels;

namespace Field.ViewModels.Popups
{
    /// <summary>
    /// T is the selectable item type and G the type of entries in the displayed list.
    /// </summary>
    public abstract class MultiSelectViewModel<T, G> : ViewModelBase
    {
        bool _IncludeAll;
        bool _ShowList;

        public abstract List<G> GetListItems();
        public List<T> SelectedItems { get; protected set; }
        public bool IncludeAll
        {
            get => _IncludeAll;
            set
            {
                _IncludeAll = value;
                // Choosing all items hides the list, and clearing it shows the list again.
                ShowList = !value;
                OnPropertyChanged(nameof(IncludeAll));
            }
        }
        public bool ShowList
        {
            get => _ShowList;
            set
            {
                _ShowList = value;
                OnPropertyChanged(nameof(ShowList));
            }
        }
        public bool AllowNone { get; set; } // only applicable when IncludeAll = false

        public bool ItemIsSelected(T item)
        {
            if (SelectedItems == null)
            {
                return false;
            }

            // Matches by GetID, so a different instance with the same ID counts as selected.
            return SelectedItems.FirstOrDefault(x => GetID(x).Equals(GetID(item))) != null;
        }

        public void AddItem(T item)
        {
            if (SelectedItems == null)
            {
                SelectedItems = new List<T>();
            }

            // No duplicate check is done here, so adding an already selected item adds it again.
            SelectedItems.Add(item);
        }

        public void RemoveItem(T item)
        {
            SelectedItems.RemoveAll(x => GetID(x) == GetID(item));
            // With AllowNone false, an emptied selection is set back to null.
            if (!AllowNone && !SelectedItems.Any())
            {
                // not allowed to deselect last item
                SelectedItems = null;
            }
        }

        public void Update(T item, bool add)
        {
            if (add)
            {
                AddItem(item);
            }
            else
            {
                RemoveItem(item);
            }
        }

        public abstract string GetID(T item);
    }
}
